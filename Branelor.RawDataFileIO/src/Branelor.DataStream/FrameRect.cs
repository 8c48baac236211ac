namespace Branelor.DataStream
{
    /// <summary>
    /// sensor range of a frame, all bounds inclusive
    /// </summary>
    public class FrameRect
    {
        public int Left { get; set; }

        public int Top { get; set; }

        public int Right { get; set; }

        public int Bottom { get; set; }
    }
}
