namespace Branelor.DataStream
{
    /// <summary>
    /// one time stamp in µs with a tag; stored as Int64 and Int32
    /// </summary>
    public struct TimeStamp
    {
        public TimeStamp(long timestamp, int tag)
        {
            Timestamp = timestamp;
            Tag = tag;
        }

        public long Timestamp { get; }

        public int Tag { get; }
    }
}
