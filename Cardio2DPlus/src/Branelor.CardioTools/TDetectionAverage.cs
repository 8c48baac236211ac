namespace Branelor.CardioTools
{
  /// <summary>The T wave found in the average of one channel, as the analyzer reports it.</summary>
  public class TDetectionAverage
  {
    public int ChID { get; }
    public TPoint TDetection { get; }

    public TDetectionAverage(int chID, QTIntervalAve qt)
    {
      ChID = chID;
      TDetection = new TPoint(qt.TTimeStamp, qt.TAmplitude);
    }

    /// <summary>A point of the average: µs after the beat (negative = none) and raw value.</summary>
    public class TPoint
    {
      public long TimeStamp { get; }
      public long Amplitude { get; }

      public TPoint(long timeStamp, long amplitude)
      {
        TimeStamp = timeStamp;
        Amplitude = amplitude;
      }
    }
  }
}
