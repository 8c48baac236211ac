using System.Collections.Generic;
using System.Linq;
using Branelor.CardioTools;

namespace Branelor.CardioFileIO
{
  /// <summary>The analysis results per recording and channel. The analyzer fills them on its worker
  /// thread while the forms read them, so every access locks; lists handed out are copies, their
  /// elements the stored objects.</summary>
  public class Results
  {
    /// <summary>The averaged heartbeat of one channel: raw values from AveragePreHBInterval before the
    /// beat to AveragePostHBInterval after it, one per Tick.</summary>
    public class Average
    {
      public int ChID { get; }
      public long[] Mean { get; }
      /// <summary>The same array as Mean.</summary>
      public long[] MeanHB { get { return Mean; } }
      public long[] StdDev { get; }
      /// <summary>The number of beats averaged.</summary>
      public int Samples { get; }

      public Average(int chID, long[] mean, long[] stdDev, int samples)
      {
        ChID = chID;
        Mean = mean;
        StdDev = stdDev;
        Samples = samples;
      }
    }

    protected class Recording
    {
      public List<int> ChIDs;
      public Dictionary<int, List<NaPeak>> NaPeaks = new Dictionary<int, List<NaPeak>>();
      public List<NaPeak2D> NaPeaks2D = new List<NaPeak2D>();
      public Dictionary<int, Average> Averages = new Dictionary<int, Average>();
      public Dictionary<int, QTIntervalAve> QT = new Dictionary<int, QTIntervalAve>();

      public Recording(List<int> chIDs)
      {
        ChIDs = new List<int>(chIDs);
        foreach (int chID in ChIDs)
          NaPeaks[chID] = new List<NaPeak>();
      }
    }

    protected readonly object sync = new object();
    protected readonly SortedDictionary<int, Recording> recordings = new SortedDictionary<int, Recording>();

    /// <summary>Raised by Clear, on the caller's thread.</summary>
    public event System.Action EvtClear;

    /// <summary>The recordings holding results, in order.</summary>
    public List<int> GetRecordingIDs()
    {
      lock (sync)
        return recordings.Keys.ToList();
    }

    /// <summary>Starts the results of a recording afresh with the given channels.</summary>
    public void AddRecording(int recordingID, List<int> chIDs)
    {
      lock (sync)
        recordings[recordingID] = new Recording(chIDs);
    }

    public List<int> GetChIDs(int recordingID)
    {
      lock (sync)
        return recordings.ContainsKey(recordingID) ? new List<int>(recordings[recordingID].ChIDs) : new List<int>();
    }

    public List<NaPeak> GetNaPeaks(int recordingID, int chID)
    {
      lock (sync)
        return recordings.ContainsKey(recordingID) && recordings[recordingID].NaPeaks.ContainsKey(chID)
          ? new List<NaPeak>(recordings[recordingID].NaPeaks[chID]) : new List<NaPeak>();
    }

    public List<NaPeak2D> GetNaPeaks2D(int recordingID)
    {
      lock (sync)
        return recordings.ContainsKey(recordingID) ? new List<NaPeak2D>(recordings[recordingID].NaPeaks2D) : new List<NaPeak2D>();
    }

    /// <summary>The average of a channel, null when there is none.</summary>
    public Average GetAverage(int recordingID, int chID)
    {
      lock (sync)
        return recordings.ContainsKey(recordingID) && recordings[recordingID].Averages.ContainsKey(chID) ? recordings[recordingID].Averages[chID] : null;
    }

    /// <summary>The T wave of a channel's average, null when there is none.</summary>
    public QTIntervalAve GetQTFromAverage(int recordingID, int chID)
    {
      lock (sync)
        return recordings.ContainsKey(recordingID) && recordings[recordingID].QT.ContainsKey(chID) ? recordings[recordingID].QT[chID] : null;
    }

    public void SetQTFromAverage(int recordingID, int chID, QTIntervalAve qt)
    {
      lock (sync)
        if (recordings.ContainsKey(recordingID))
          recordings[recordingID].QT[chID] = qt;
    }

    public void Clear()
    {
      lock (sync)
        recordings.Clear();
      EvtClear?.Invoke();
    }

    internal void AddNaPeak(int recordingID, int chID, NaPeak naPeak)
    {
      lock (sync)
        if (recordings.ContainsKey(recordingID) && recordings[recordingID].NaPeaks.ContainsKey(chID))
          recordings[recordingID].NaPeaks[chID].Add(naPeak);
    }

    internal void SetAverage(int recordingID, int chID, Average average)
    {
      lock (sync)
        if (recordings.ContainsKey(recordingID))
          recordings[recordingID].Averages[chID] = average;
    }

    internal void SetNaPeaks2D(int recordingID, List<NaPeak2D> naPeaks2D)
    {
      lock (sync)
        if (recordings.ContainsKey(recordingID))
          recordings[recordingID].NaPeaks2D = naPeaks2D;
    }
  }
}
