namespace Branelor.DataStream
{
    /// <summary>
    /// physical unit of a value, scaled by InfoUnit.Exponent
    /// </summary>
    public enum enUnit
    {
        None,
        s,
        V
    }
}
