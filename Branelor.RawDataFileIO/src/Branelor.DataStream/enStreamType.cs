namespace Branelor.DataStream
{
    /// <summary>
    /// kind of a stream; Unknown for a stream that is not in a recording
    /// </summary>
    public enum enStreamType
    {
        Unknown,
        Analog,
        Frame,
        Event,
        Segment,
        Timestamp
    }
}
