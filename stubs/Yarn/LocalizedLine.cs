// Stand-in for Yarn Spinner's LocalizedLine, MarkupParseResult and LineCancellationToken (no Yarn
// here): the line a runner hands its presenters, and the tokens it cancels to hurry or end it.
using System.Threading;

namespace Yarn.Markup
{
    public readonly struct MarkupParseResult
    {
        public MarkupParseResult(string text)
        {
            Text = text;
        }

        public string Text { get; }

        public override string ToString() => Text;
    }
}

namespace Yarn.Unity
{
    public class LocalizedLine
    {
        public string TextID;
        public string RawText;
        /// <summary>The text before the line's first colon, or null when it has none.</summary>
        public string CharacterName;
        public Markup.MarkupParseResult Text;
        public Markup.MarkupParseResult TextWithoutCharacterName;
        /// <summary>The line's hashtags without '#', except its "line:" ID.</summary>
        public string[] Metadata;
    }

    public struct LineCancellationToken
    {
        public CancellationToken NextLineToken;
        public CancellationToken HurryUpToken;
    }
}
