using System;
using System.Collections.Generic;
using Branelor.CardioFileIO;

namespace Branelor.CardioTools
{
  /// <summary>Finds the heartbeats (NaPeaks) of one channel in the raw data packets of a recording and
  /// sums the raw data around each beat for the average. Data is buffered across packets; a new
  /// region of interest starts after Flush. A beat is time-stamped at the extreme that
  /// enHBMinMaxMode searches (MinMax) or at the threshold crossing (Threshold).</summary>
  internal class HBDetector
  {
    private readonly long tick, minRise, maxRise, deadTime, search, pre, post;
    private readonly bool minMode, thresholdStamp, fixedMode, averagerOn;
    /// <summary>The threshold in raw values (FixedAmplitude) or the factor of the noise SD.</summary>
    private readonly double threshold;
    private readonly Action<NaPeak> found;

    private readonly List<int> buffer = new List<int>();
    private long bufferStart, next = long.MinValue, deadUntil = long.MinValue;
    private readonly Queue<long> pending = new Queue<long>();
    private double noiseSum, noiseSumSq;
    private long noiseCount;
    private double[] sum, sumSq;
    private int count;

    /// <summary>The number of beats found so far.</summary>
    public int Beats { get; private set; }

    public HBDetector(PropertyAnalyzeRecording p, long tick, long conversionFactor, bool averagerOn, Action<NaPeak> found)
    {
      this.tick = tick;
      minRise = p.DetectMinRiseTime;
      maxRise = p.DetectMaxRiseTime;
      deadTime = p.DetectDeadTime;
      search = p.DetectSearchInterval;
      pre = p.AveragePreHBInterval;
      post = p.AveragePostHBInterval;
      minMode = p.HBMinMaxMode == enHBMinMaxMode.Min;
      thresholdStamp = p.HBTimeStampType == enHBTimeStampType.Threshold;
      fixedMode = p.HBDetectMode == enHBDetectMode.FixedAmplitude;
      // nV → raw values; the SD factor is a plain number such as -5.
      threshold = fixedMode ? (double)p.DetectFixedThreshold / conversionFactor : p.DetectStdDevFactor;
      this.averagerOn = averagerOn;
      this.found = found;
    }

    /// <summary>Takes the next block of samples; timeStamp is the µs of data[0].</summary>
    public void Add(long timeStamp, int[] data)
    {
      if (buffer.Count == 0)
      {
        bufferStart = timeStamp;
        next = Math.Max(next, timeStamp + tick);
      }
      foreach (int x in data)
      {
        noiseSum += x;
        noiseSumSq += (double)x * x;
      }
      noiseCount += data.Length;
      buffer.AddRange(data);
      Process(false);
    }

    /// <summary>Ends the region: searches up to its last sample, drops beats whose averaging window
    /// runs past it, and empties the buffer.</summary>
    public void Flush()
    {
      if (buffer.Count > 0)
        Process(true);
      buffer.Clear();
      pending.Clear();
    }

    /// <summary>The mean and SD of the windows summed so far, null without any.</summary>
    public Results.Average GetAverage(int chID)
    {
      if (count == 0)
        return null;
      long[] mean = new long[sum.Length], sd = new long[sum.Length];
      for (int i = 0; i < sum.Length; i++)
      {
        double m = sum[i] / count;
        mean[i] = (long)Math.Round(m);
        sd[i] = (long)Math.Round(Math.Sqrt(Math.Max(0, sumSq[i] / count - m * m)));
      }
      return new Results.Average(chID, mean, sd, count);
    }

    private void Process(bool final)
    {
      long end = bufferStart + buffer.Count * tick;
      // A crossing is judged once the data reaches two search intervals beyond it (the extreme
      // may lie one interval away, its partner one more).
      long limit = final ? end : end - 2 * search;
      double thr = threshold;
      if (!fixedMode)
      {
        double mean = noiseSum / noiseCount;
        thr = threshold * Math.Sqrt(Math.Max(0, noiseSumSq / noiseCount - mean * mean));
      }
      for (; next < limit; next += tick)
      {
        int i = Index(next);
        if (next >= deadUntil && buffer[i - 1] >= thr && buffer[i] < thr)
          Candidate(next, end);
      }
      while (pending.Count > 0 && pending.Peek() + post < end)
        AddWindow(pending.Dequeue());

      // Keep what later crossings and waiting averaging windows still need.
      long keep = next - Math.Max(2 * search, search + pre) - tick;
      if (pending.Count > 0)
        keep = Math.Min(keep, pending.Peek() - pre);
      int drop = (int)Math.Min(buffer.Count, Math.Max(0, (keep - bufferStart) / tick));
      buffer.RemoveRange(0, drop);
      bufferStart += drop * tick;
    }

    /// <summary>Searches the extreme chosen by enHBMinMaxMode within ± the search interval of the
    /// crossing, then the opposite extreme within ± the search interval of it, and keeps the beat
    /// if the time between the two lies within the rise-time bounds.</summary>
    private void Candidate(long crossing, long end)
    {
      long a = Extreme(crossing - search, crossing + search, end, minMode);
      long b = Extreme(a - search, a + search, end, !minMode);
      long rise = Math.Abs(b - a);
      if (rise < minRise || rise > maxRise)
        return;
      long min = minMode ? a : b, max = minMode ? b : a;
      double slope = 0;
      for (long t = Math.Min(min, max); t < Math.Max(min, max); t += tick)
        slope = Math.Max(slope, Math.Abs(buffer[Index(t) + 1] - buffer[Index(t)]));
      long timeStamp = thresholdStamp ? crossing : a;
      deadUntil = crossing + deadTime;
      Beats++;
      if (averagerOn)
        pending.Enqueue(timeStamp);
      found(new NaPeak(min, buffer[Index(min)], max, buffer[Index(max)], timeStamp, slope / tick));
    }

    private long Extreme(long from, long to, long end, bool minimum)
    {
      from = Math.Max(from, bufferStart);
      to = Math.Min(to, end - tick);
      long best = from;
      for (long t = from; t <= to; t += tick)
      {
        int x = buffer[Index(t)], y = buffer[Index(best)];
        if (minimum ? x < y : x > y)
          best = t;
      }
      return best;
    }

    private void AddWindow(long timeStamp)
    {
      // A beat too close to the start of its region has no full window.
      if (timeStamp - pre < bufferStart)
        return;
      int start = Index(timeStamp - pre), n = (int)((pre + post) / tick) + 1;
      if (sum == null)
      {
        sum = new double[n];
        sumSq = new double[n];
      }
      for (int i = 0; i < n; i++)
      {
        double x = buffer[start + i];
        sum[i] += x;
        sumSq[i] += x * x;
      }
      count++;
    }

    private int Index(long timeStamp)
    {
      return (int)((timeStamp - bufferStart) / tick);
    }
  }
}
