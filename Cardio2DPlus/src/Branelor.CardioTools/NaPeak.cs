namespace Branelor.CardioTools
{
  /// <summary>A heartbeat found on one channel: the minimum and maximum of its fast (sodium) spike.
  /// Times are µs within the recording, amplitudes raw values.</summary>
  public class NaPeak
  {
    public long MinimumTimeStamp { get; }
    public int MinimumAmplitude { get; }
    public long MaximumTimeStamp { get; }
    public int MaximumAmplitude { get; }
    /// <summary>The time of the beat as chosen by enHBTimeStampType; averages and 2D beats use it.</summary>
    public long TimeStamp { get; }
    /// <summary>The steepest step between minimum and maximum in raw values per µs.</summary>
    public double MaxSlope { get; }

    public NaPeak(long minimumTimeStamp, int minimumAmplitude, long maximumTimeStamp, int maximumAmplitude, long timeStamp, double maxSlope)
    {
      MinimumTimeStamp = minimumTimeStamp;
      MinimumAmplitude = minimumAmplitude;
      MaximumTimeStamp = maximumTimeStamp;
      MaximumAmplitude = maximumAmplitude;
      TimeStamp = timeStamp;
      MaxSlope = maxSlope;
    }
  }
}
