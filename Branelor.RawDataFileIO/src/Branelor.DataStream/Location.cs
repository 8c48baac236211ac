namespace Branelor.DataStream
{
    /// <summary>
    /// position of a sensor in a frame
    /// </summary>
    public struct Location
    {
        public Location(int x, int y)
        {
            X = x;
            Y = y;
        }

        public int X { get; }

        public int Y { get; }
    }
}
