using System;

namespace Branelor.CardioTools
{
  /// <summary>The T wave found in an averaged heartbeat: its time after the beat (the QT interval)
  /// and its amplitude.</summary>
  public class QTIntervalAve
  {
    /// <summary>µs after the beat; negative when no T wave was found.</summary>
    public long TTimeStamp { get; set; }
    /// <summary>The raw value of the average at TTimeStamp.</summary>
    public long TAmplitude { get; set; }
    /// <summary>true when the user has set the T wave by hand; re-analysis keeps it.</summary>
    public bool ManuallyChanged { get; set; }

    public QTIntervalAve(int tTimeStamp)
    {
      TTimeStamp = tTimeStamp;
    }

    /// <summary>Finds the T wave in an average that starts preHBInterval before the beat. From
    /// searchStart after the beat to the end of the average, the slope over ± neighbours samples
    /// changes sign at each peak (Max) or trough (Min); of these, the one where the average over the
    /// same samples is highest (lowest) is T.</summary>
    public static QTIntervalAve Detect(long[] mean, long tick, long preHBInterval, long searchStart, int neighbours, enTDetectionTarget target)
    {
      int n = neighbours < 1 ? 1 : neighbours, best = -1, sign = target == enTDetectionTarget.Max ? 1 : -1;
      long bestSum = 0;
      for (int i = Math.Max((int)((preHBInterval + searchStart) / tick), n + 1); i < mean.Length - n; i++)
      {
        long before = sign * (mean[i - 1 + n] - mean[i - 1 - n]), after = sign * (mean[i + n] - mean[i - n]);
        if (before <= 0 || after > 0)
          continue;
        long sum = 0;
        for (int k = i - n; k <= i + n; k++)
          sum += sign * mean[k];
        if (best < 0 || sum > bestSum)
        {
          best = i;
          bestSum = sum;
        }
      }
      QTIntervalAve qt = new QTIntervalAve(-1);
      if (best >= 0)
      {
        qt.TTimeStamp = best * tick - preHBInterval;
        qt.TAmplitude = mean[best];
      }
      return qt;
    }
  }
}
