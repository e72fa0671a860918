// Stand-in for UnityEngine.Sprite, Texture and Texture2D (engine stand-in; no Unity here): images
// are never loaded or drawn, so a sprite is its name, its texture, its rect and its pivot.
namespace UnityEngine
{
    public class Texture : Object
    {
        public int width { get; set; }
        public int height { get; set; }
    }

    public class Texture2D : Texture
    {
        public Texture2D(int width, int height)
        {
            this.width = width;
            this.height = height;
        }
    }

    public class Sprite : Object
    {
        private Sprite() { }

        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }
        public Vector2 pivot { get; private set; }

        /// <summary>As Unity's: pivot given as a fraction of the rect, stored in pixels.</summary>
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
            => new Sprite { texture = texture, rect = rect, pivot = Vector2.Scale(pivot, rect.size) };
    }
}
