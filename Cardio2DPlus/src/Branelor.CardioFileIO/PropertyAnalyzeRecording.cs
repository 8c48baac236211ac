/*
 * Holds the analysis parameters of one recording, reads and writes them as XML, and works out
 * which spans of the recording to analyse. Each public setter goes through Set, which stores the
 * value and then tells the owning PropertyAnalyze which value changed, so that it can raise its
 * event. Read assigns the backing fields directly, so parsing a file raises no events. Several
 * times are kept as text with a unit and turned into numbers by Branelor.Tools.Convert each time
 * the numeric getter is called; the text is what gets written. GetROIToAnalyze combines
 * RawDataCutOuts with a tick and a duration.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml;
using Branelor.CardioTools;

namespace Branelor.CardioFileIO
{
  /// <summary>The analysis parameters of one recording; every time is in µs.</summary>
  public class PropertyAnalyzeRecording
  {
    /// <summary>
    /// PropertyAnalyze.Read looks for an element with this same literal name before calling Read,
    /// and Read checks it again, so both places must change together.
    /// </summary>
    private const string name = "Recording";

    /// <summary>
    /// Tells event handlers which value changed. Each setter reports its own member, and a text
    /// form and its numeric getter share one member, such as DetectMinRiseTime. All is used when
    /// the whole recording is reported at once.
    /// </summary>
    public enum enValue
    {
      All, AnalyzeThisRecording, RawDataCutOuts, DetectMinRiseTime, DetectMaxRiseTime, DetectDeadTime,
      DetectSearchInterval, DetectFixedThreshold, DetectStdDevFactor, HBDetectMode, HBMinMaxMode, HBTimeStampType,
      AveragePreHBInterval, AveragePostHBInterval, MinimumClusterChannels, PropagationTimeMax, PropagationPath,
      PropagationPathElectrodeIDs, TDetectorSearchStart, TDetectorDiffNeighbours, TDetectorDetectionMode
    }

    /// <summary>A span of the recording cut out of the analysis.</summary>
    public class CutOut
    {
      /// <summary>
      /// Read below matches each cut-out by this same name through its "CutOut" case.
      /// </summary>
      private const string name = "CutOut";

      /// <summary>
      /// Nothing here checks that Start is less than Stop; GetROIToAnalyze copes with overlapping
      /// or unsorted cut-outs.
      /// </summary>
      public long Start { get; set; }
      public long Stop { get; set; }

      /// <summary>Write contents to XML writer.</summary>
      internal void Write(XmlWriter writer)
      {
        writer.WriteStartElement(name);
        writer.WriteElementString("Start", XmlConvert.ToString(Start));
        writer.WriteElementString("Stop", XmlConvert.ToString(Stop));
        writer.WriteEndElement(); // name
      }

      /// <summary>Read contents from XML reader placed on the element.</summary>
      internal void Read(XmlReader reader)
      {
        // The reader must sit on the CutOut start element; otherwise nothing is read and a
        // FieldAccessException is thrown.
        if (!reader.IsStartElement(name)) {
          throw new System.FieldAccessException("Cannot read cut-out from settings file.");
        }
        while (reader.Read()) {
          if (reader.NodeType == XmlNodeType.EndElement && reader.Name == name) {
            break;
          }
          // Empty elements such as <Start/> are skipped, so their bound keeps its previous value
          // (0 on a new CutOut).
          if (reader.NodeType == XmlNodeType.Element && !reader.IsEmptyElement) {
            if ("Start" == reader.Name) {
              Start = XmlConvert.ToInt64(reader.ReadString());
            }
            if ("Stop" == reader.Name) {
              Stop = XmlConvert.ToInt64(reader.ReadString());
            }
          }
        }
      }
    }

    /// <summary>The analysis settings told of every change.</summary>
    private readonly PropertyAnalyze parent;

    /// <summary>
    /// Set only by the constructor and by Read. PropertyAnalyze.Read creates the instance with -1
    /// and keys its dictionary by the ID read here, so a Recording element without RecordingID ends
    /// up under -1.
    /// </summary>
    public int RecordingID { get; private set; }

    /// <summary>
    /// PropertyAnalyze passes itself as parent; it also uses -1 as the ID of its default set.
    /// </summary>
    internal PropertyAnalyzeRecording(PropertyAnalyze parent, int recordingID)
    {
      this.parent = parent;
      RecordingID = recordingID;
    }

    /// <summary>
    /// Has no equality check, so assigning an unchanged value still raises the event. A null parent
    /// only skips the notification.
    /// </summary>
    private void Set<T>(ref T field, T value, enValue changed)
    {
      field = value;
      parent?.OnRecordingChanged(this, changed);
    }

    private bool analyzeThisRecording = true;
    public bool AnalyzeThisRecording { get { return analyzeThisRecording; } set { Set(ref analyzeThisRecording, value, enValue.AnalyzeThisRecording); } }

    /// <summary>
    /// The list is handed out by reference: adding to it through the getter raises no event, and
    /// only assigning a new list through the setter does.
    /// </summary>
    private List<CutOut> rawDataCutOuts = new List<CutOut>();
    /// <summary>The spans, tick-aligned, that are left out of the analysis.</summary>
    public List<CutOut> RawDataCutOuts { get { return rawDataCutOuts; } set { Set(ref rawDataCutOuts, value, enValue.RawDataCutOuts); } }

    /// <summary>
    /// The setter stores any text without checking it. Conversion happens on every get of
    /// DetectMinRiseTime, so the text is not checked when it is set.
    /// </summary>
    private string detectMinRiseTimeAS = "100 µs";
    public string DetectMinRiseTimeAS { get { return detectMinRiseTimeAS; } set { Set(ref detectMinRiseTimeAS, value, enValue.DetectMinRiseTime); } }
    public long DetectMinRiseTime { get { return Branelor.Tools.Convert.Time(detectMinRiseTimeAS); } }

    private string detectMaxRiseTimeAS = "1 ms";
    public string DetectMaxRiseTimeAS { get { return detectMaxRiseTimeAS; } set { Set(ref detectMaxRiseTimeAS, value, enValue.DetectMaxRiseTime); } }
    public long DetectMaxRiseTime { get { return Branelor.Tools.Convert.Time(detectMaxRiseTimeAS); } }

    private string detectDeadTimeAS = "200 ms";
    /// <summary>No new heartbeat is detected on a channel for this time after one.</summary>
    public string DetectDeadTimeAS { get { return detectDeadTimeAS; } set { Set(ref detectDeadTimeAS, value, enValue.DetectDeadTime); } }
    public long DetectDeadTime { get { return Branelor.Tools.Convert.Time(detectDeadTimeAS); } }

    /// <summary>
    /// The "±" prefix is part of the text that DetectSearchInterval hands to Convert.Time.
    /// </summary>
    private string detectSearchIntervalAS = "± 5 ms";
    /// <summary>The extreme of a heartbeat is searched for this time before and after the threshold crossing.</summary>
    public string DetectSearchIntervalAS { get { return detectSearchIntervalAS; } set { Set(ref detectSearchIntervalAS, value, enValue.DetectSearchInterval); } }
    public long DetectSearchInterval { get { return Branelor.Tools.Convert.Time(detectSearchIntervalAS); } }

    private string detectFixedThresholdAS = "-50 µV";
    public string DetectFixedThresholdAS { get { return detectFixedThresholdAS; } set { Set(ref detectFixedThresholdAS, value, enValue.DetectFixedThreshold); } }
    /// <summary>The fixed threshold in nV, the unit of raw value × ConversionFactor.</summary>
    public long DetectFixedThreshold { get { return Branelor.Tools.Convert.Voltage(detectFixedThresholdAS); } }

    /// <summary>
    /// DetectStdDevFactor parses this with the invariant culture, so "-5" gives -5.0, a decimal
    /// point rather than a comma is expected, and text that is not a number throws FormatException.
    /// </summary>
    private string detectStdDevFactorAS = "-5";
    public string DetectStdDevFactorAS { get { return detectStdDevFactorAS; } set { Set(ref detectStdDevFactorAS, value, enValue.DetectStdDevFactor); } }
    /// <summary>The threshold as a multiple of the signal's standard deviation.</summary>
    public double DetectStdDevFactor { get { return double.Parse(detectStdDevFactorAS, CultureInfo.InvariantCulture); } }

    /// <summary>
    /// The enum values are written by name and read back with Enum.Parse, so renaming a member
    /// stops files that hold the old name from loading.
    /// </summary>
    private enHBDetectMode hbDetectMode = enHBDetectMode.SignalDependent;
    public enHBDetectMode HBDetectMode { get { return hbDetectMode; } set { Set(ref hbDetectMode, value, enValue.HBDetectMode); } }

    private enHBMinMaxMode hbMinMaxMode = enHBMinMaxMode.Min;
    public enHBMinMaxMode HBMinMaxMode { get { return hbMinMaxMode; } set { Set(ref hbMinMaxMode, value, enValue.HBMinMaxMode); } }

    private enHBTimeStampType hbTimeStampType = enHBTimeStampType.MinMax;
    public enHBTimeStampType HBTimeStampType { get { return hbTimeStampType; } set { Set(ref hbTimeStampType, value, enValue.HBTimeStampType); } }

    /// <summary>
    /// 50000 µs is 50 ms before the heartbeat; the default window after it is 500 ms.
    /// </summary>
    private long averagePreHBInterval = 50000;
    /// <summary>The averaging window before a heartbeat.</summary>
    public long AveragePreHBInterval { get { return averagePreHBInterval; } set { Set(ref averagePreHBInterval, value, enValue.AveragePreHBInterval); } }

    private long averagePostHBInterval = 500000;
    /// <summary>The averaging window after a heartbeat.</summary>
    public long AveragePostHBInterval { get { return averagePostHBInterval; } set { Set(ref averagePostHBInterval, value, enValue.AveragePostHBInterval); } }

    private int minimumClusterChannels = 3;
    /// <summary>The fewest channels of a cluster that make a 2D heartbeat.</summary>
    public int MinimumClusterChannels { get { return minimumClusterChannels; } set { Set(ref minimumClusterChannels, value, enValue.MinimumClusterChannels); } }

    /// <summary>
    /// The default 20000 µs is 20 ms.
    /// </summary>
    private long propagationTimeMax = 20000;
    /// <summary>The longest time one heartbeat takes across the array.</summary>
    public long PropagationTimeMax { get { return propagationTimeMax; } set { Set(ref propagationTimeMax, value, enValue.PropagationTimeMax); } }

    /// <summary>
    /// The setter is internal so that only PropertyAnalyze.PropagationPath changes it, raising one
    /// event for each recording.
    /// </summary>
    private enPropagationPath propagationPath = enPropagationPath.OnePerElectrode;
    /// <summary>Set for every recording through PropertyAnalyze.PropagationPath.</summary>
    public enPropagationPath PropagationPath { get { return propagationPath; } internal set { Set(ref propagationPath, value, enValue.PropagationPath); } }

    private List<int> propagationPathElectrodeIDs = new List<int>();
    /// <summary>The electrodes of the propagation path, in order.</summary>
    public List<int> PropagationPathElectrodeIDs { get { return propagationPathElectrodeIDs; } set { Set(ref propagationPathElectrodeIDs, value, enValue.PropagationPathElectrodeIDs); } }

    /// <summary>
    /// With the defaults, the T wave is searched from 100 ms to 500 ms after the heartbeat.
    /// </summary>
    private long tDetectorSearchStart = 100000;
    /// <summary>The T wave is searched from this time after the heartbeat to the end of AveragePostHBInterval.</summary>
    public long TDetectorSearchStart { get { return tDetectorSearchStart; } set { Set(ref tDetectorSearchStart, value, enValue.TDetectorSearchStart); } }

    private int tDetectorDiffNeighbours = 10;
    /// <summary>The slope is taken over this many samples before and after a sample.</summary>
    public int TDetectorDiffNeighbours { get { return tDetectorDiffNeighbours; } set { Set(ref tDetectorDiffNeighbours, value, enValue.TDetectorDiffNeighbours); } }

    private enTDetectionTarget tDetectorDetectionMode = enTDetectionTarget.Max;
    public enTDetectionTarget TDetectorDetectionMode { get { return tDetectorDetectionMode; } set { Set(ref tDetectorDetectionMode, value, enValue.TDetectorDetectionMode); } }


    /// <summary>Write contents to XML writer.</summary>
    internal void Write(XmlWriter writer)
    {
      // Read picks elements by name, so the order written here is not required when reading back.
      writer.WriteStartElement(name);
      writer.WriteElementString("RecordingID", XmlConvert.ToString(RecordingID));
      writer.WriteElementString("AnalyzeThisRecording", XmlConvert.ToString(analyzeThisRecording));
      // The cut-outs sit inside a RawDataCutOuts wrapper. Read has no case for the wrapper and
      // matches each CutOut child directly.
      writer.WriteStartElement("RawDataCutOuts");
      foreach (CutOut cutOut in rawDataCutOuts)
        cutOut.Write(writer);
      writer.WriteEndElement();
      // These are written as the text with its unit, not as numbers in µs.
      writer.WriteElementString("DetectMinRiseTime", detectMinRiseTimeAS);
      writer.WriteElementString("DetectMaxRiseTime", detectMaxRiseTimeAS);
      writer.WriteElementString("DetectDeadTime", detectDeadTimeAS);
      writer.WriteElementString("DetectSearchInterval", detectSearchIntervalAS);
      writer.WriteElementString("DetectFixedThreshold", detectFixedThresholdAS);
      writer.WriteElementString("DetectStdDevFactor", detectStdDevFactorAS);
      writer.WriteElementString("HBDetectMode", hbDetectMode.ToString());
      writer.WriteElementString("HBMinMaxMode", hbMinMaxMode.ToString());
      writer.WriteElementString("HBTimeStampType", hbTimeStampType.ToString());
      writer.WriteElementString("AveragePreHBInterval", XmlConvert.ToString(averagePreHBInterval));
      writer.WriteElementString("AveragePostHBInterval", XmlConvert.ToString(averagePostHBInterval));
      writer.WriteElementString("MinimumClusterChannels", XmlConvert.ToString(minimumClusterChannels));
      writer.WriteElementString("PropagationTimeMax", XmlConvert.ToString(propagationTimeMax));
      writer.WriteElementString("PropagationPath", propagationPath.ToString());
      // The electrode IDs are written in list order, and Read appends them in that same order.
      writer.WriteStartElement("PropagationPathElectrodeIDs");
      foreach (int id in propagationPathElectrodeIDs)
        writer.WriteElementString("ElectrodeID", XmlConvert.ToString(id));
      writer.WriteEndElement();
      writer.WriteElementString("TDetectorSearchStart", XmlConvert.ToString(tDetectorSearchStart));
      writer.WriteElementString("TDetectorDiffNeighbours", XmlConvert.ToString(tDetectorDiffNeighbours));
      writer.WriteElementString("TDetectorDetectionMode", tDetectorDetectionMode.ToString());
      writer.WriteEndElement(); // name
    }

    /// <summary>Read contents from XML reader placed on the element, without raising events.</summary>
    internal void Read(XmlReader reader)
    {
      // The reader must sit on the Recording start element; otherwise a FieldAccessException is
      // thrown.
      if (!reader.IsStartElement(name)) {
        throw new System.FieldAccessException("Cannot read analysis parameters from settings file.");
      }
      while (reader.Read()) {
        if (reader.NodeType == XmlNodeType.EndElement && reader.Name == name) {
          break;
        }
        // An empty element is skipped, so that field keeps its current value, which is the default
        // on a new instance.
        if (reader.NodeType == XmlNodeType.Element && !reader.IsEmptyElement) {
          switch (reader.Name) {
            case "RecordingID": RecordingID = XmlConvert.ToInt32(reader.ReadString()); break;
            case "AnalyzeThisRecording": analyzeThisRecording = XmlConvert.ToBoolean(reader.ReadString()); break;
            // Cut-outs and electrode IDs are appended and the lists are not cleared. Read
            // therefore expects a newly made instance, as PropertyAnalyze.Read supplies.
            case "CutOut":
              var cutOut = new CutOut();
              cutOut.Read(reader);
              rawDataCutOuts.Add(cutOut);
              break;
            // The text forms are stored unchecked, exactly as the setters store them.
            case "DetectMinRiseTime": detectMinRiseTimeAS = reader.ReadString(); break;
            case "DetectMaxRiseTime": detectMaxRiseTimeAS = reader.ReadString(); break;
            case "DetectDeadTime": detectDeadTimeAS = reader.ReadString(); break;
            case "DetectSearchInterval": detectSearchIntervalAS = reader.ReadString(); break;
            case "DetectFixedThreshold": detectFixedThresholdAS = reader.ReadString(); break;
            case "DetectStdDevFactor": detectStdDevFactorAS = reader.ReadString(); break;
            // Enum.Parse is case-sensitive and throws ArgumentException for a name the enum lacks.
            case "HBDetectMode": hbDetectMode = (enHBDetectMode)Enum.Parse(typeof(enHBDetectMode), reader.ReadString()); break;
            case "HBMinMaxMode": hbMinMaxMode = (enHBMinMaxMode)Enum.Parse(typeof(enHBMinMaxMode), reader.ReadString()); break;
            case "HBTimeStampType": hbTimeStampType = (enHBTimeStampType)Enum.Parse(typeof(enHBTimeStampType), reader.ReadString()); break;
            case "AveragePreHBInterval": averagePreHBInterval = XmlConvert.ToInt64(reader.ReadString()); break;
            case "AveragePostHBInterval": averagePostHBInterval = XmlConvert.ToInt64(reader.ReadString()); break;
            case "MinimumClusterChannels": minimumClusterChannels = XmlConvert.ToInt32(reader.ReadString()); break;
            case "PropagationTimeMax": propagationTimeMax = XmlConvert.ToInt64(reader.ReadString()); break;
            case "PropagationPath": propagationPath = (enPropagationPath)Enum.Parse(typeof(enPropagationPath), reader.ReadString()); break;
            case "ElectrodeID": propagationPathElectrodeIDs.Add(XmlConvert.ToInt32(reader.ReadString())); break;
            case "TDetectorSearchStart": tDetectorSearchStart = XmlConvert.ToInt64(reader.ReadString()); break;
            case "TDetectorDiffNeighbours": tDetectorDiffNeighbours = XmlConvert.ToInt32(reader.ReadString()); break;
            case "TDetectorDetectionMode": tDetectorDetectionMode = (enTDetectionTarget)Enum.Parse(typeof(enTDetectionTarget), reader.ReadString()); break;
          }
        }
      }
    }
    /// <summary>
    /// The spans of [0, duration] that are analysed: all of the recording but its cut-outs, with
    /// each span's bounds moved inwards to multiples of tick. Without cut-outs it is the whole
    /// recording.
    /// </summary>
    public List<CutOut> GetROIToAnalyze(long tick, long duration)
    {
      // Example with tick 100, duration 1000000 and cut-outs 250050–300020 and 280000–400000. The
      // first cut-out gives the span 0–250000 and sets from to 300020. The second gives 300100
      // against 280000, which is no span, and sets from to 400000. The tail then gives
      // 400000–1000000.
      var spans = new List<CutOut>();
      long from = 0;
      // Sorting by Start lets cut-outs be stored in any order. Math.Min clips a cut-out that
      // starts after the end of the recording.
      foreach (CutOut cut in rawDataCutOuts.OrderBy(c => c.Start)) {
        AddSpan(spans, from, Math.Min(cut.Start, duration), tick);
        // Math.Max stops from moving backwards when a cut-out lies inside an earlier one.
        from = Math.Max(from, cut.Stop);
      }
      // Adds the part after the last cut-out, or the whole recording when there are no cut-outs.
      AddSpan(spans, from, duration, tick);
      return spans;
    }

    /// <summary>
    /// Rounds from up and to down to multiples of tick, so a span stays inside its bounds. With
    /// tick 100, 150–1050 becomes 200–1000. Spans that end up empty or reversed are dropped, and a
    /// tick of 0 throws DivideByZeroException.
    /// </summary>
    private static void AddSpan(List<CutOut> spans, long from, long to, long tick)
    {
      from = (from + tick - 1) / tick * tick;
      to = to / tick * tick;
      if (from < to)
        spans.Add(new CutOut { Start = from, Stop = to });
    }
  }
}
