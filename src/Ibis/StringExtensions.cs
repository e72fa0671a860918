namespace Ibis
{
    public static class StringExtensions
    {
        /// <summary>
        /// True when the string has at least one character; whitespace counts as content.
        /// </summary>
        public static bool IsNotEmpty(this string value)
        {
            return !string.IsNullOrEmpty(value);
        }
    }
}
