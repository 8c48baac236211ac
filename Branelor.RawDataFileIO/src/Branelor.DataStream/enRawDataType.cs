namespace Branelor.DataStream
{
    /// <summary>
    /// type of the raw samples; the files spell each type in several ways, so the spellings are aliases of one value
    /// </summary>
    public enum enRawDataType
    {
        Int = 0,
        Int32 = Int,
        UInt = 1,
        UInt16 = UInt,
        UnsignedShort = UInt,
        Short = 2
    }
}
