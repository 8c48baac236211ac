namespace Branelor.DataStream
{
    /// <summary>
    /// kind of an analog stream
    /// </summary>
    public enum enAnalogSubType
    {
        MultiChannelData,
        Digital
    }
}
