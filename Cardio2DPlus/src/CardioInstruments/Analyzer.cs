using System;
using System.Collections.Generic;
using System.Linq;
using Branelor.CardioFileIO;
using Branelor.CardioTools;
using Branelor.DataStream;

namespace CardioInstruments
{
  /// <summary>Analyses the raw data the dispatcher replays: heartbeats per channel, their averages and
  /// T waves, 2D heartbeats across the MEA and their propagation paths. The dispatcher calls in on its
  /// worker thread, so the events come from there; the forms' handlers Invoke.</summary>
  public class Analyzer
  {
    private readonly SettingsMEA settings;
    private int recordingID = -1;
    private readonly Dictionary<int, HBDetector> detectors = new Dictionary<int, HBDetector>();
    /// <summary>T waves set by hand, kept through a re-analysis (recording, channel).</summary>
    private readonly Dictionary<Tuple<int, int>, QTIntervalAve> manualQT = new Dictionary<Tuple<int, int>, QTIntervalAve>();
    private readonly Dictionary<enError, bool> errorEnabled = new Dictionary<enError, bool>();

    /// <summary>The results found, read by the forms and saved to the results file.</summary>
    public ResultsIO Results { get; }

    public Analyzer(SettingsMEA settings)
    {
      this.settings = settings;
      Results = new ResultsIO(settings);
    }

    #region Analysis

    /// <summary>Before a re-analysis: drops the tool box and the results, keeping T waves set by hand.</summary>
    public void Reset()
    {
      manualQT.Clear();
      foreach (int rec in Results.GetRecordingIDs())
      {
        foreach (int chID in Results.GetChIDs(rec))
        {
          QTIntervalAve qt = Results.GetQTFromAverage(rec, chID);
          if (qt != null && qt.ManuallyChanged)
            manualQT[Tuple.Create(rec, chID)] = qt;
        }
      }
      ClearCardioToolBox();
      Results.Clear();
    }

    /// <summary>Drops the detectors of the recording being analysed.</summary>
    public void ClearCardioToolBox()
    {
      detectors.Clear();
      recordingID = -1;
      EvtState?.Invoke(this, new StateEventArgs(enTask.Cut_in_NaPeaks_and_HBAverages, enTaskState.Finished));
    }

    /// <summary>Starts a recording: one detector per channel with the recording's parameters.</summary>
    public void SetNewRecording(int recordingID, List<int> chIDs)
    {
      this.recordingID = recordingID;
      detectors.Clear();
      PropertyAnalyzeRecording p = settings.Analyze.GetRecording(recordingID);
      foreach (int chID in chIDs)
      {
        detectors[chID] = new HBDetector(p, settings.DataSource.Tick, settings.DataSource.ConversionFactor, settings.Analyze.AveragerOn, naPeak =>
        {
          Results.AddNaPeak(recordingID, chID, naPeak);
          EvtNaPeak?.Invoke(this, new NaPeakEventArgs(recordingID, chID, naPeak));
        });
      }
    }

    /// <summary>A new region of interest starts after a gap: ends the search in the last one.</summary>
    public void SetNewROI()
    {
      foreach (HBDetector detector in detectors.Values)
        detector.Flush();
    }

    /// <summary>Takes a packet of the current region; beats found in it raise EvtNaPeak.</summary>
    public void NewRawData(RawDataPacket<int> packet)
    {
      foreach (KeyValuePair<int, DataChunk<int>> chunk in packet.Data)
      {
        if (detectors.ContainsKey(chunk.Key))
          detectors[chunk.Key].Add(chunk.Value.TimeStamp, chunk.Value.Data);
      }
    }

    /// <summary>Ends the recording: its averages and T waves, then its 2D heartbeats and paths.</summary>
    public void Finish()
    {
      if (recordingID < 0)
        return;
      int rec = recordingID;
      PropertyAnalyzeRecording p = settings.Analyze.GetRecording(rec);
      List<string> noBeats = new List<string>(), noT = new List<string>();
      foreach (KeyValuePair<int, HBDetector> detector in detectors)
      {
        int chID = detector.Key;
        detector.Value.Flush();
        if (detector.Value.Beats == 0)
          noBeats.Add(Results.ChannelName(chID));
        Results.Average average = detector.Value.GetAverage(chID);
        if (average == null)
          continue;
        Results.SetAverage(rec, chID, average);
        EvtHBAverage?.Invoke(this, new HBAverageEventArgs(rec, average));
        if (!settings.Analyze.QTAnalyzerOn)
          continue;
        QTIntervalAve qt;
        if (!manualQT.TryGetValue(Tuple.Create(rec, chID), out qt))
          qt = QTIntervalAve.Detect(average.Mean, settings.DataSource.Tick, p.AveragePreHBInterval, p.TDetectorSearchStart, p.TDetectorDiffNeighbours, p.TDetectorDetectionMode);
        else
        {
          long pos = (p.AveragePreHBInterval + qt.TTimeStamp) / settings.DataSource.Tick;
          if (pos >= 0 && pos < average.Mean.Length)
            qt.TAmplitude = average.Mean[pos];
        }
        if (qt.TTimeStamp < 0)
          noT.Add(Results.ChannelName(chID));
        Results.SetQTFromAverage(rec, chID, qt);
        EvtTDetectionInAverage?.Invoke(this, new QTDetectionInAverageEventArgs(rec, new TDetectionAverage(chID, qt)));
      }

      Dictionary<int, List<NaPeak>> naPeaks = detectors.Keys.ToDictionary(chID => chID, chID => Results.GetNaPeaks(rec, chID));
      List<NaPeak2D> naPeaks2D = NaPeak2D.Group(naPeaks, settings.MEA, p.PropagationTimeMax, p.MinimumClusterChannels);
      Results.SetNaPeaks2D(rec, naPeaks2D);
      foreach (NaPeak2D naPeak2D in naPeaks2D)
        EvtPath?.Invoke(this, new PathEventArgs(rec, Results.Path(rec, naPeak2D)));
      detectors.Clear();
      recordingID = -1;

      if (noBeats.Count > 0)
        Error(enError.NoHeartbeats, "Recording " + rec + ": no heartbeat found on electrode " + string.Join(", ", noBeats) + ".");
      if (noT.Count > 0)
        Error(enError.NoTWave, "Recording " + rec + ": no T wave found in the average of electrode " + string.Join(", ", noT) + ".");
    }

    /// <summary>Recomputes the propagation path of every stored 2D heartbeat with its recording's
    /// path settings: AnalyzePropagation Running, one EvtPath each, then Finished.</summary>
    public void AnalyzePath(bool all)
    {
      EvtState?.Invoke(this, new StateEventArgs(enTask.AnalyzePropagation, enTaskState.Running));
      foreach (int rec in Results.GetRecordingIDs())
      {
        foreach (NaPeak2D naPeak2D in Results.GetNaPeaks2D(rec))
          EvtPath?.Invoke(this, new PathEventArgs(rec, Results.Path(rec, naPeak2D)));
      }
      EvtState?.Invoke(this, new StateEventArgs(enTask.AnalyzePropagation, enTaskState.Finished));
    }

    #endregion

    #region Stored results

    /// <summary>Raises EvtNaPeak for every stored beat of a recording, then the paths of all recordings.</summary>
    public void DispatchNaPeak(int recordingID)
    {
      foreach (int chID in Results.GetChIDs(recordingID))
      {
        foreach (NaPeak naPeak in Results.GetNaPeaks(recordingID, chID))
          EvtNaPeak?.Invoke(this, new NaPeakEventArgs(recordingID, chID, naPeak));
      }
      AnalyzePath(true);
    }

    /// <summary>Raises EvtHBAverage and EvtTDetectionInAverage for a channel in every recording.</summary>
    public void DispatchHeartbeat(int chID)
    {
      foreach (int rec in Results.GetRecordingIDs())
      {
        Results.Average average = Results.GetAverage(rec, chID);
        if (average != null)
          EvtHBAverage?.Invoke(this, new HBAverageEventArgs(rec, average));
        QTIntervalAve qt = Results.GetQTFromAverage(rec, chID);
        if (qt != null)
          EvtTDetectionInAverage?.Invoke(this, new QTDetectionInAverageEventArgs(rec, new TDetectionAverage(chID, qt)));
      }
    }

    /// <summary>The index of the 2D heartbeat nearest timeStamp, -1 when the recording has none.</summary>
    public int GetNaPeak2DIndex(int recordingID, long timeStamp)
    {
      List<NaPeak2D> naPeaks2D = Results.GetNaPeaks2D(recordingID);
      int best = -1;
      for (int i = 0; i < naPeaks2D.Count; i++)
      {
        if (best < 0 || Math.Abs(naPeaks2D[i].TimeStamp - timeStamp) < Math.Abs(naPeaks2D[best].TimeStamp - timeStamp))
          best = i;
      }
      return best;
    }

    /// <summary>The stored 2D heartbeat (edits to it are saved), null when out of range.</summary>
    public NaPeak2D GetNaPeak2D(int recordingID, int index)
    {
      List<NaPeak2D> naPeaks2D = Results.GetNaPeaks2D(recordingID);
      return index >= 0 && index < naPeaks2D.Count ? naPeaks2D[index] : null;
    }

    public int GetNaPeak2DCount(int recordingID)
    {
      return Results.GetNaPeaks2D(recordingID).Count;
    }

    #endregion

    #region Errors

    public enum enError { NoHeartbeats, NoTWave }

    /// <summary>Switches a warning on or off; EvtError is raised only for warnings switched on.</summary>
    public void SendEvtError(enError error, bool enable)
    {
      errorEnabled[error] = enable;
    }

    private void Error(enError error, string message)
    {
      bool enabled;
      if (!errorEnabled.TryGetValue(error, out enabled) || enabled)
        EvtError?.Invoke(this, new ErrorEventArgs(error, message));
    }

    #endregion

    #region Events

    public enum enTask { Cut_in_NaPeaks_and_HBAverages, AnalyzePropagation }
    public enum enTaskState { Running, Finished }

    public delegate void ErrorEventHandler(object sender, ErrorEventArgs e);
    public delegate void HBAverageEventHandler(object sender, HBAverageEventArgs e);
    public delegate void NaPeakEventHandler(object sender, NaPeakEventArgs e);
    public delegate void PathEventHandler(object sender, PathEventArgs e);
    public delegate void StateEventHandler(object sender, StateEventArgs e);
    public delegate void QTDetectionInAverageEventHandler(object sender, QTDetectionInAverageEventArgs e);
    public delegate void QTDetectionInRawDataEventHandler(object sender, QTDetectionInRawDataEventArgs e);

    public event ErrorEventHandler EvtError;
    /// <summary>The average of a channel, once per channel at the end of a recording.</summary>
    public event HBAverageEventHandler EvtHBAverage;
    public event NaPeakEventHandler EvtNaPeak;
    public event PathEventHandler EvtPath;
    public event StateEventHandler EvtState;
    public event QTDetectionInAverageEventHandler EvtTDetectionInAverage;
    /// <summary>T waves are searched in the averages only, so this is never raised.</summary>
#pragma warning disable 0067
    public event QTDetectionInRawDataEventHandler EvtTDetectionInRawData;
#pragma warning restore 0067

    public class ErrorEventArgs : EventArgs
    {
      public enError Error { get; }
      public string Message { get; }
      public ErrorEventArgs(enError error, string message) { Error = error; Message = message; }
    }

    public class HBAverageEventArgs : EventArgs
    {
      public int RecordingID { get; }
      public Results.Average Average { get; }
      public HBAverageEventArgs(int recordingID, Results.Average average) { RecordingID = recordingID; Average = average; }
    }

    public class NaPeakEventArgs : EventArgs
    {
      public int RecordingID { get; }
      public int ChID { get; }
      public NaPeak NaPeak { get; }
      public NaPeakEventArgs(int recordingID, int chID, NaPeak naPeak) { RecordingID = recordingID; ChID = chID; NaPeak = naPeak; }
    }

    public class PathEventArgs : EventArgs
    {
      public int RecordingID { get; }
      public NaPeak2DPath Path { get; }
      public PathEventArgs(int recordingID, NaPeak2DPath path) { RecordingID = recordingID; Path = path; }
    }

    public class StateEventArgs : EventArgs
    {
      public enTask Task { get; }
      public enTaskState TaskState { get; }
      public StateEventArgs(enTask task, enTaskState taskState) { Task = task; TaskState = taskState; }
    }

    public class QTDetectionInAverageEventArgs : EventArgs
    {
      public int RecordingID { get; }
      public TDetectionAverage TDetection { get; }
      public QTDetectionInAverageEventArgs(int recordingID, TDetectionAverage tDetection) { RecordingID = recordingID; TDetection = tDetection; }
    }

    public class QTDetectionInRawDataEventArgs : EventArgs
    {
    }

    #endregion
  }
}
