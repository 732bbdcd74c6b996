// Stand-in for Camera_NET.Resolution (a video frame size).
namespace Camera_NET
{
    public class Resolution
    {
        public Resolution() { }

        public Resolution(int width, int height)
        {
            Width = width;
            Height = height;
        }

        public int Width { get; set; }
        public int Height { get; set; }

        public override string ToString() => Width + " x " + Height;
    }
}
