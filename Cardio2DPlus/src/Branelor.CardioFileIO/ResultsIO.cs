/*
 * Stores the analysis results on disk and exports them as CSV. Save holds the shared lock for its
 * whole run. It writes an XML file whose root holds the settings element and then one Recording
 * element per recording (its channels with their peaks and T wave, then its 2D beats), plus a
 * binary average file at the same base name. Read reverses this: it clears the results, reads the
 * settings into the shared SettingsMEA, and creates each recording before adding its peaks,
 * because the setters ignore recordings that do not exist. The exports read copies through the
 * Results getters, convert raw values and µs times to physical units, and pass per-row value
 * functions to one CSV writer.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml;
using Branelor.CardioTools;

namespace Branelor.CardioFileIO
{
  /// <summary>The results with their files: the results file (XML holding the settings, the raw data
  /// file's GUID and the results), the average file beside it, and the CSV exports.</summary>
  public class ResultsIO : Results
  {
    /// <summary>
    /// Root element name; Read and FileGUID reject any file whose root differs.
    /// </summary>
    private const string name = "Cardio2DPlus-Results";
    /// <summary>
    /// Leading string of the binary average file; Read throws when the file starts with anything
    /// else.
    /// </summary>
    private const string averageName = "Cardio2DPlus-Averages";
    /// <summary>
    /// Numbers are written and parsed with the invariant culture, so a file keeps its meaning on
    /// machines with any locale.
    /// </summary>
    private static readonly CultureInfo inv = CultureInfo.InvariantCulture;

    /// <summary>
    /// The SettingsMEA is shared with the rest of the program. Read fills it in place, and the
    /// exports read its data source, analysis, experiment and MEA sections at export time.
    /// </summary>
    private readonly SettingsMEA settings;

    public ResultsIO(SettingsMEA settings)
    {
      this.settings = settings;
    }

    /// <summary>Writes the results file and the average file beside it.</summary>
    public void Save(string fileName)
    {
      var xmlSettings = new XmlWriterSettings();
      xmlSettings.Indent = true;
      xmlSettings.IndentChars = ("    ");
      // Holding the lock through both files keeps the analyzer from adding results between the XML
      // and the average file.
      lock (sync)
      {
        using (var writer = XmlWriter.Create(fileName, xmlSettings))
        {
          writer.WriteStartElement(name);
          settings.Write(writer);
          foreach (KeyValuePair<int, Recording> rec in recordings)
          {
            writer.WriteStartElement("Recording");
            // Recordings come out in ascending ID order because the store is a SortedDictionary.
            writer.WriteElementString("ID", rec.Key.ToString(inv));
            foreach (int chID in rec.Value.ChIDs)
            {
              writer.WriteStartElement("Channel");
              writer.WriteElementString("ID", chID.ToString(inv));
              // One element per NaPeak: min time, min, max time, max, beat time, max slope.
              foreach (NaPeak p in rec.Value.NaPeaks[chID])
                writer.WriteElementString("NaPeak", string.Join(" ", p.MinimumTimeStamp, p.MinimumAmplitude, p.MaximumTimeStamp, p.MaximumAmplitude, p.TimeStamp, p.MaxSlope.ToString("R", inv)));
              // A T wave element is written only for channels that have one; ReadRecording treats
              // it as optional in the same way.
              if (rec.Value.QT.ContainsKey(chID))
              {
                QTIntervalAve qt = rec.Value.QT[chID];
                writer.WriteStartElement("QTIntervalAve");
                writer.WriteElementString("TTimeStamp", qt.TTimeStamp.ToString(inv));
                writer.WriteElementString("TAmplitude", qt.TAmplitude.ToString(inv));
                writer.WriteElementString("ManuallyChanged", qt.ManuallyChanged.ToString());
                writer.WriteEndElement();
              }
              writer.WriteEndElement();
            }
            // Latencies as "chID:µs" pairs.
            foreach (NaPeak2D n in rec.Value.NaPeaks2D)
            {
              writer.WriteStartElement("NaPeak2D");
              writer.WriteElementString("TimeStamp", n.TimeStamp.ToString(inv));
              // An empty dictionary gives an empty element, which ReadLatencies reads back as no
              // pairs.
              writer.WriteElementString("Latencies", string.Join(" ", n.Latencies.Select(l => l.Key + ":" + l.Value)));
              writer.WriteElementString("InterpolatedLatencies", string.Join(" ", n.InterpolatedLatencies.Select(l => l.Key + ":" + l.Value)));
              writer.WriteEndElement();
            }
            writer.WriteEndElement();
          }
          writer.WriteEndElement();
        }

        // File.Create overwrites an existing average file.
        using (var writer = new BinaryWriter(File.Create(AverageFileName(fileName))))
        {
          writer.Write(averageName);
          // Flattens the averages of all recordings into one list, each average paired with its
          // recording ID, so the count can be written first.
          var averages = recordings.SelectMany(r => r.Value.Averages.Values.Select(a => new { Rec = r.Key, Average = a })).ToList();
          writer.Write(averages.Count);
          foreach (var a in averages)
          {
            writer.Write(a.Rec);
            writer.Write(a.Average.ChID);
            writer.Write(a.Average.Samples);
            // Only Mean's length is stored, and Read reads that many values for Mean and then that
            // many for StdDev, so StdDev must have the same length.
            writer.Write(a.Average.Mean.Length);
            foreach (long x in a.Average.Mean.Concat(a.Average.StdDev))
              writer.Write(x);
          }
        }
      }
    }

    /// <summary>Reads a results file: the settings into the same SettingsMEA, then the results and
    /// the averages of the average file beside it (none when it is missing).</summary>
    public void Read(string fileName)
    {
      XmlDocument doc = new XmlDocument();
      // A malformed file throws here, and a wrong root throws on the next line, both before Clear,
      // so the current results stay untouched.
      doc.Load(fileName);
      if (doc.DocumentElement == null || doc.DocumentElement.Name != name)
        throw new FieldAccessException("Wrong results file.");
      // Raises EvtClear; from here on the earlier results are gone, whatever the rest of the file
      // holds.
      Clear();
      foreach (XmlElement e in doc.DocumentElement.ChildNodes.OfType<XmlElement>())
      {
        if (e.Name == "Recording")
          ReadRecording(e);
        else
        {
          // An XmlNodeReader starts before its node, so one Read puts it on e, where settings.Read
          // expects a start element. Any element other than Recording that is not the settings
          // element makes settings.Read throw.
          XmlReader reader = new XmlNodeReader(e);
          reader.Read();
          settings.Read(reader);
        }
      }

      string averageFile = AverageFileName(fileName);
      // A results file without its average file still loads, just with no averages.
      if (!File.Exists(averageFile))
        return;
      using (var reader = new BinaryReader(File.OpenRead(averageFile)))
      {
        if (reader.ReadString() != averageName)
          throw new FieldAccessException("Wrong average file.");
        // The record count comes from the file, and each record is rec, chID, samples and length,
        // then length means and length standard deviations.
        for (int count = reader.ReadInt32(); count > 0; count--)
        {
          int rec = reader.ReadInt32(), chID = reader.ReadInt32(), samples = reader.ReadInt32(), length = reader.ReadInt32();
          long[] mean = new long[length], sd = new long[length];
          for (int i = 0; i < length; i++)
            mean[i] = reader.ReadInt64();
          for (int i = 0; i < length; i++)
            sd[i] = reader.ReadInt64();
          // SetAverage drops averages of recordings that the XML did not create.
          SetAverage(rec, chID, new Average(chID, mean, sd, samples));
        }
      }
    }

    /// <summary>The GUID of the raw data file the results belong to (the one in their settings);
    /// empty when the file has none.</summary>
    public Guid FileGUID(string fileName)
    {
      using (var reader = XmlReader.Create(fileName))
      {
        // MoveToContent skips the declaration to the root. Save writes the settings, with GUID as
        // their first child, before any recording, so the first GUID descendant is the settings'
        // own.
        if (reader.MoveToContent() == XmlNodeType.Element && reader.Name == name && reader.ReadToDescendant("GUID"))
          return XmlConvert.ToGuid(reader.ReadElementContentAsString());
      }
      return Guid.Empty;
    }

    private void ReadRecording(XmlElement e)
    {
      int rec = int.Parse(e["ID"].InnerText, inv);
      // GetElementsByTagName searches all descendants, but only the channels of this recording are
      // named Channel.
      var channels = e.GetElementsByTagName("Channel").OfType<XmlElement>().ToList();
      // The recording must exist with all its channels before AddNaPeak and SetQTFromAverage,
      // which ignore unknown recordings and channels.
      AddRecording(rec, channels.Select(ch => int.Parse(ch["ID"].InnerText, inv)).ToList());
      foreach (XmlElement ch in channels)
      {
        int chID = int.Parse(ch["ID"].InnerText, inv);
        foreach (XmlElement p in ch.GetElementsByTagName("NaPeak"))
        {
          string[] v = p.InnerText.Split(' ');
          // The fields follow the order Save writes: min time, min, max time, max, beat time, max
          // slope.
          AddNaPeak(rec, chID, new NaPeak(long.Parse(v[0], inv), int.Parse(v[1], inv), long.Parse(v[2], inv), int.Parse(v[3], inv), long.Parse(v[4], inv), double.Parse(v[5], inv)));
        }
        XmlElement qt = ch["QTIntervalAve"];
        if (qt != null)
        {
          // Every stored T value is overwritten on the next lines, so only the constructor
          // argument's other effects remain.
          QTIntervalAve q = new QTIntervalAve(-1);
          q.TTimeStamp = long.Parse(qt["TTimeStamp"].InnerText, inv);
          q.TAmplitude = long.Parse(qt["TAmplitude"].InnerText, inv);
          q.ManuallyChanged = bool.Parse(qt["ManuallyChanged"].InnerText);
          SetQTFromAverage(rec, chID, q);
        }
      }
      List<NaPeak2D> naPeaks2D = new List<NaPeak2D>();
      foreach (XmlElement n in e.GetElementsByTagName("NaPeak2D"))
      {
        NaPeak2D naPeak2D = new NaPeak2D(long.Parse(n["TimeStamp"].InnerText, inv));
        ReadLatencies(n["Latencies"].InnerText, naPeak2D.Latencies);
        ReadLatencies(n["InterpolatedLatencies"].InnerText, naPeak2D.InterpolatedLatencies);
        naPeaks2D.Add(naPeak2D);
      }
      SetNaPeaks2D(rec, naPeaks2D);
    }

    private static void ReadLatencies(string text, Dictionary<int, long> latencies)
    {
      // RemoveEmptyEntries makes an empty element yield no pairs. For example, "3:1200 7:1550"
      // gives {3: 1200, 7: 1550}, and a repeated channel keeps its last value.
      foreach (string pair in text.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries))
      {
        string[] v = pair.Split(':');
        latencies[int.Parse(v[0], inv)] = long.Parse(v[1], inv);
      }
    }

    /// <summary>The averages file that belongs to the results file fileName.</summary>
    internal static string AverageFileName(string fileName)
    {
      // Replaces the extension with AverageFile.Extension, so the average file sits beside the
      // results file under the same base name.
      return System.IO.Path.ChangeExtension(fileName, AverageFile.Extension);
    }

    #region CSV exports

    /// <summary>One row per heartbeat of a channel: its time and the chosen measures.</summary>
    public void ExportHeartBeats(string fileName, int recordingID, int chID, bool max, bool min, bool amplitude, bool duration, bool slope, bool maxSlope, bool frequency, bool ibi)
    {
      List<NaPeak> p = GetNaPeaks(recordingID, chID);
      double uV = MicroVolt;
      // The gap to the previous beat in µs, NaN for the first beat. Beats at 1,000,000 and
      // 1,800,000 µs give 800,000, so 1.25 Hz and 800 ms, while the first row's cells stay empty.
      Func<int, double> interval = i => i > 0 ? p[i].TimeStamp - p[i - 1].TimeStamp : double.NaN;
      Export(fileName, p.Count,
        C(true, "Time Stamp [s]", i => p[i].TimeStamp / 1e6),
        C(max, "Maximum [µV]", i => p[i].MaximumAmplitude * uV),
        C(min, "Minimum [µV]", i => p[i].MinimumAmplitude * uV),
        C(amplitude, "Peak-to-Peak Amplitude [µV]", i => Amplitude(p[i]) * uV),
        C(duration, "Peak-to-Peak Duration [ms]", i => Duration(p[i]) / 1e3),
        C(slope, "Peak-to-Peak Slope [µV/ms]", i => Amplitude(p[i]) * uV / (Duration(p[i]) / 1e3)),
        C(maxSlope, "Max. Slope [µV/ms]", i => p[i].MaxSlope * uV * 1e3),
        C(frequency, "Frequency [Hz]", i => 1e6 / interval(i)),
        C(ibi, "Inter-Beat-Interval [ms]", i => interval(i) / 1e3));
    }

    /// <summary>One row per 2D heartbeat of a recording: its time, latency and velocity along the
    /// propagation path, the active electrodes and, for timeStamps, the latency of each channel.</summary>
    public void ExportHeartBeats2D(string fileName, int recordingID, bool latency, bool velocity, bool activeElectrodes, bool firstEl, bool lastEl, bool timeStamps)
    {
      List<NaPeak2D> n = GetNaPeaks2D(recordingID);
      // Each beat's path is computed once and shared by the latency, velocity and electrode
      // columns.
      List<NaPeak2DPath> path = n.Select(x => Path(recordingID, x)).ToList();
      var columns = new List<Tuple<bool, string, Func<int, object>>>
      {
        C(true, "Time Stamp [s]", i => n[i].TimeStamp / 1e6),
        C(latency, "Latency [ms]", i => path[i].Complete.Latency / 1e3),
        C(velocity, "Velocity [cm/s]", i => path[i].Complete.Velocity * 100),
        C(activeElectrodes, "Number of Active Electrodes", i => n[i].Latencies.Count),
        C(firstEl, "First Electrode", i => ChannelName(path[i].FirstChID)),
        C(lastEl, "Last Electrode", i => ChannelName(path[i].LastChID)),
      };
      // The foreach variable is new in each iteration, so each column keeps its own chID. All
      // channel columns switch on or off together, and a channel without a latency in a beat gets
      // an empty cell.
      foreach (int chID in GetChIDs(recordingID))
        columns.Add(C(timeStamps, ChannelName(chID) + " [ms]", i => n[i].Latencies.ContainsKey(chID) ? n[i].Latencies[chID] / 1e3 : double.NaN));
      Export(fileName, n.Count, columns.ToArray());
    }

    /// <summary>One row per sample of a channel's average, from AveragePreHBInterval before the beat.</summary>
    public void ExportAverage(string fileName, int recordingID, int chID, bool average, bool stdDev)
    {
      Average a = GetAverage(recordingID, chID);
      // Tick and AveragePreHBInterval are in µs. With a tick of 100 and pre of 5000, row 0 gives
      // -5 ms and row 50 gives 0 ms, the beat itself.
      long tick = settings.DataSource.Tick, pre = settings.Analyze.GetRecording(recordingID).AveragePreHBInterval;
      double uV = MicroVolt;
      // Without an average there are zero rows, so the value lambdas never dereference a null a.
      Export(fileName, a == null ? 0 : a.Mean.Length,
        C(true, "Time [ms]", i => (i * tick - pre) / 1e3),
        C(average, "Average [µV]", i => a.Mean[i] * uV),
        C(stdDev, "Std Dev [µV]", i => a.StdDev[i] * uV));
    }

    /// <summary>One row per recording with its dose and the channel's mean measures.</summary>
    public void ExportDoseResponse(string fileName, int chID, bool amplitude, bool duration, bool slope, bool maxSlope, bool ibi, bool beatRate, bool qt, bool qtAmp)
    {
      List<int> r = GetRecordingIDs();
      List<List<NaPeak>> p = r.Select(rec => GetNaPeaks(rec, chID)).ToList();
      List<QTIntervalAve> t = r.Select(rec => GetQTFromAverage(rec, chID)).ToList();
      double uV = MicroVolt;
      // The mean beat interval from the first and last beat: 5 beats from 0 to 4,000,000 µs give
      // 1,000,000 µs, that is 1000 ms and 60 beats/min. Fewer than two beats give NaN, so the cell
      // stays empty.
      Func<int, double> interval = i => p[i].Count > 1 ? (double)(p[i].Last().TimeStamp - p[i].First().TimeStamp) / (p[i].Count - 1) : double.NaN;
      Export(fileName, r.Count,
        C(true, "Recording", i => r[i]),
        C(true, "Dose [pM]", i => settings.Experiment.GetDose(r[i])),
        C(amplitude, "Peak-to-Peak Amplitude [µV]", i => Mean(p[i], x => Amplitude(x) * uV)),
        C(duration, "Peak-to-Peak Duration [ms]", i => Mean(p[i], x => Duration(x) / 1e3)),
        C(slope, "Peak-to-Peak Slope [µV/ms]", i => Mean(p[i], x => Amplitude(x) * uV / (Duration(x) / 1e3))),
        C(maxSlope, "Max. Slope [µV/ms]", i => Mean(p[i], x => x.MaxSlope * uV * 1e3)),
        C(ibi, "Inter-Beat-Interval [ms]", i => interval(i) / 1e3),
        C(beatRate, "Beat Rate [1/min]", i => 60e6 / interval(i)),
        C(qt, "Field Potential Duration [ms]", i => t[i] != null && t[i].TTimeStamp >= 0 ? t[i].TTimeStamp / 1e3 : double.NaN),
        C(qtAmp, "Repolarization Amplitude [µV]", i => t[i] != null && t[i].TTimeStamp >= 0 ? t[i].TAmplitude * uV : double.NaN));
    }

    /// <summary>One row per recording with its dose and the mean latency, velocity and number of
    /// active electrodes of its 2D heartbeats.</summary>
    public void ExportDoseResponse2D(string fileName, bool latency, bool velocity, bool activeElectrodes)
    {
      List<int> r = GetRecordingIDs();
      List<List<NaPeak2D>> n = r.Select(rec => GetNaPeaks2D(rec)).ToList();
      List<List<NaPeak2DPath>> path = r.Select((rec, i) => n[i].Select(x => Path(rec, x)).ToList()).ToList();
      Export(fileName, r.Count,
        C(true, "Recording", i => r[i]),
        C(true, "Dose [pM]", i => settings.Experiment.GetDose(r[i])),
        C(latency, "Latency [ms]", i => Mean(path[i], x => x.Complete.Latency / 1e3)),
        C(velocity, "Velocity [cm/s]", i => Mean(path[i].Where(x => !double.IsNaN(x.Complete.Velocity)), x => x.Complete.Velocity * 100)),
        C(activeElectrodes, "Number of Active Electrodes", i => Mean(n[i], x => x.Latencies.Count)));
    }

    /// <summary>Physical µV per raw value (ConversionFactor is nV per raw value).</summary>
    private double MicroVolt { get { return settings.DataSource.ConversionFactor / 1e3; } }

    private static double Amplitude(NaPeak p)
    {
      return p.MaximumAmplitude - p.MinimumAmplitude;
    }

    private static double Duration(NaPeak p)
    {
      // Abs because the minimum may come before or after the maximum.
      return Math.Abs(p.MaximumTimeStamp - p.MinimumTimeStamp);
    }

    private static double Mean<T>(IEnumerable<T> items, Func<T, double> value)
    {
      // Enumerable.Average throws on an empty sequence, so an empty sequence yields NaN, which
      // Export writes as an empty cell.
      return items.Any() ? items.Average(value) : double.NaN;
    }

    /// <summary>The propagation path of a 2D heartbeat with its recording's path settings.</summary>
    internal NaPeak2DPath Path(int recordingID, NaPeak2D naPeak2D)
    {
      // Every call builds a new path from the recording's own propagation path settings and the
      // current MEA.
      PropertyAnalyzeRecording p = settings.Analyze.GetRecording(recordingID);
      return new NaPeak2DPath(naPeak2D, p.PropagationPath, p.PropagationPathElectrodeIDs, settings.MEA);
    }

    internal string ChannelName(int chID)
    {
      // Falls back to the numeric ID when the current MEA has no channel with that ID.
      return settings.MEA.Channels.ContainsKey(chID) ? settings.MEA.Channels[chID].Name : chID.ToString(inv);
    }

    private static Tuple<bool, string, Func<int, object>> C(bool on, string title, Func<int, object> value)
    {
      return Tuple.Create(on, title, value);
    }

    /// <summary>Writes a CSV file with the switched-on columns; undefined numbers stay empty.</summary>
    private static void Export(string fileName, int rows, params Tuple<bool, string, Func<int, object>>[] columns)
    {
      // Only switched-on columns reach the file; the time or recording columns are always on.
      var used = columns.Where(c => c.Item1).ToList();
      // StreamWriter(string) creates or overwrites the file.
      using (var writer = new StreamWriter(fileName))
      {
        writer.WriteLine(string.Join(",", used.Select(c => c.Item2)));
        for (int i = 0; i < rows; i++)
        {
          writer.WriteLine(string.Join(",", used.Select(c =>
          {
            object v = c.Item3(i);
            // NaN and infinite doubles, such as a slope with zero duration, become empty cells.
            // Other values use the invariant culture, so decimals use a point and never a comma
            // that would split the cell.
            return v is double && (double.IsNaN((double)v) || double.IsInfinity((double)v)) ? "" : System.Convert.ToString(v, inv);
          })));
        }
      }
    }

    #endregion
  }
}
