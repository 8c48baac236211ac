using System;
using System.Xml;
using Branelor.CardioFileIO.Movie;
using IxvoVex;

namespace Branelor.CardioFileIO
{
  /// <summary>
  /// The settings of a recording: MEA layout, experiment, data source and analysis parameters,
  /// plus the map and movie settings. The sections are created once and read in place, so holders
  /// of a section keep it for the life of the program.
  /// </summary>
  public class SettingsMEA
  {
    /// <summary>Written as the root element and checked on read to recognise the file.</summary>
    private const string name = "Cardio2D-Settings";

    /// <summary>The GUID of the raw data file the settings belong to.</summary>
    public Guid GUID { get; set; } = Guid.Empty;

    public PropertyEnvironment Environment { get; } = new PropertyEnvironment();
    public PropertyDataSource DataSource { get; } = new PropertyDataSource();
    public PropertyMEA MEA { get; } = new PropertyMEA();
    public PropertyExperiment Experiment { get; } = new PropertyExperiment();
    public PropertyAnalyze Analyze { get; } = new PropertyAnalyze();
    public MapCreatorProperty MapFieldPotential { get; } = new MapCreatorProperty();
    /// <summary>Latency maps keep the fixed scale of 0 to 20 ms that Control draws the layout map with.</summary>
    public MapCreatorProperty MapPropagation { get; } = new MapCreatorProperty { MinAuto = false, MaxAuto = false, Min = 0, Max = 20000 };
    public PropertyMovie MovieFieldPotential { get; } = new PropertyMovie();
    public PropertyMovie MoviePropagation { get; } = new PropertyMovie();

    /// <summary>Writes the complete settings file; false when the file name is empty.</summary>
    public bool Write(string fileName)
    {
      if (fileName.Length == 0)
        return false;

      var settings = new XmlWriterSettings();
      settings.Indent = true;
      settings.IndentChars = ("    ");
      using (var writer = XmlWriter.Create(fileName, settings))
      {
        Write(writer);
        writer.Flush();
      }
      return true;
    }

    /// <summary>
    /// Reads a settings file into the sections in place, then raises their events (see
    /// Read(XmlReader)). A file of another kind throws FieldAccessException and changes nothing.
    /// </summary>
    public bool Read(string fileName)
    {
      using (var reader = XmlReader.Create(fileName, new XmlReaderSettings()))
      {
        reader.Read();
        if (reader.IsStartElement() && name == reader.Name)
          Read(reader);
        else
          throw new System.FieldAccessException("Wrong settings file.");
      }
      return true;
    }

    /// <summary>The GUID stored in a settings file, Guid.Empty if it holds none; the settings
    /// loaded are not touched.</summary>
    public Guid FileGUID(string fileName)
    {
      using (var reader = XmlReader.Create(fileName, new XmlReaderSettings()))
      {
        reader.Read();
        if (!(reader.IsStartElement() && name == reader.Name))
          throw new System.FieldAccessException("Wrong settings file.");
        while (reader.Read()) {
          if (reader.NodeType == XmlNodeType.Element && reader.Name == "GUID")
            return XmlConvert.ToGuid(reader.ReadString());
        }
      }
      return Guid.Empty;
    }

    /// <summary>Write the settings as one element, e.g. into a results file.</summary>
    internal void Write(XmlWriter writer)
    {
      writer.WriteStartElement(name);
      writer.WriteElementString("GUID", XmlConvert.ToString(GUID));
      Environment.Write(writer);
      DataSource.Write(writer);
      MEA.Write(writer);
      Experiment.Write(writer);
      Analyze.Write(writer);
      WriteSection(writer, "MapFieldPotential", MapFieldPotential.Write);
      WriteSection(writer, "MapPropagation", MapPropagation.Write);
      WriteSection(writer, "MovieFieldPotential", MovieFieldPotential.Write);
      WriteSection(writer, "MoviePropagation", MoviePropagation.Write);
      writer.WriteEndElement(); // name
    }

    /// <summary>
    /// Read the settings element the reader is placed on (or just before), leaving the reader on
    /// its end element. Sections missing from the file keep their values, except the analysis
    /// parameters: every recording of the experiment gets its own, default ones if the file holds
    /// none. Then MEA.EvtPropertyChanged (NumberOfColumns), EvtReset of both maps and the analysis
    /// event with All for every recording are raised.
    /// </summary>
    internal void Read(XmlReader reader)
    {
      if (!reader.IsStartElement(name)) {
        throw new System.FieldAccessException("Cannot read settings.");
      }
      Analyze.Clear();
      while (reader.Read()) {
        if (reader.NodeType == XmlNodeType.EndElement && reader.Name == name) {
          break;
        }
        if (reader.NodeType == XmlNodeType.Element && !reader.IsEmptyElement) {
          switch (reader.Name) {
            case "GUID": GUID = XmlConvert.ToGuid(reader.ReadString()); break;
            case "Environment": Environment.Read(reader); break;
            case "DataSource": DataSource.Read(reader); break;
            case "MEA": MEA.Read(reader); break;
            case "Experiment": Experiment.Read(reader); break;
            case "Analyze": Analyze.Read(reader); break;
            // The map and movie elements are wrapped in one naming their use.
            case "MapFieldPotential": reader.Read(); MapFieldPotential.Read(reader); break;
            case "MapPropagation": reader.Read(); MapPropagation.Read(reader); break;
            case "MovieFieldPotential": reader.Read(); MovieFieldPotential.Read(reader); break;
            case "MoviePropagation": reader.Read(); MoviePropagation.Read(reader); break;
          }
        }
      }
      Analyze.AddRecordings(Experiment.RecordingIDs);

      // Columns stand for the whole layout: that is the change that makes holders rebuild it.
      MEA.Changed(PropertyMEA.enValue.NumberOfColumns);
      MapFieldPotential.NotifyReset();
      MapPropagation.NotifyReset();
      Analyze.NotifyAll();
    }

    private static void WriteSection(XmlWriter writer, string section, Action<XmlWriter> write)
    {
      writer.WriteStartElement(section);
      write(writer);
      writer.WriteEndElement();
    }
  }
}
