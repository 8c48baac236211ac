namespace Branelor.DataStream
{
    /// <summary>
    /// unit of a value: Type × 10^Exponent, e.g. s and -6 for µs
    /// </summary>
    public class InfoUnit
    {
        public enUnit Type { get; set; }

        public int Exponent { get; set; }
    }
}
