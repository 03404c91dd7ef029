// Stand-in for CocosSharp's value types: points, sizes, rectangles and colours.
namespace CocosSharp
{
    public struct CCPoint
    {
        public float X, Y;

        public CCPoint(float x, float y)
        {
            X = x;
            Y = y;
        }

        public override string ToString() => $"({X:0.##}, {Y:0.##})";
    }

    public struct CCSize
    {
        public float Width, Height;

        public CCSize(float width, float height)
        {
            Width = width;
            Height = height;
        }
    }

    public struct CCSizeI
    {
        public int Width, Height;

        public CCSizeI(int width, int height)
        {
            Width = width;
            Height = height;
        }
    }

    public struct CCRect
    {
        public CCPoint Origin;
        public CCSize Size;

        public CCRect(float x, float y, float width, float height)
        {
            Origin = new CCPoint(x, y);
            Size = new CCSize(width, height);
        }

        public bool ContainsPoint(CCPoint point) =>
            point.X >= Origin.X && point.X <= Origin.X + Size.Width &&
            point.Y >= Origin.Y && point.Y <= Origin.Y + Size.Height;
    }

    public struct CCColor4B
    {
        public byte R, G, B, A;

        public CCColor4B(byte r, byte g, byte b, byte a = 255)
        {
            R = r;
            G = g;
            B = b;
            A = a;
        }

        public static readonly CCColor4B Black = new CCColor4B(0, 0, 0);
    }

    public enum CCViewResolutionPolicy
    {
        ShowAll
    }
}
