// Stand-in for Camera_NET.Resolution (a video frame size).
namespace Camera_NET
{
    public class Resolution
    {
        public Resolution(int width, int height)
        {
            Width = width;
            Height = height;
        }

        public int Width { get; }
        public int Height { get; }

        public override string ToString() => Width + " x " + Height;
    }
}
