namespace Branelor.MathTools
{
  /// <summary>One value of a channel at its position in the electrode grid.</summary>
  public class DataXY
  {
    /// <summary>The channel ID.</summary>
    public int ChID { get; set; }
    /// <summary>The grid column of the channel.</summary>
    public int X { get; set; }
    /// <summary>The grid row of the channel.</summary>
    public int Y { get; set; }
    /// <summary>The value, e.g. a field potential or a latency in µs.</summary>
    public long Value { get; set; }
  }
}
