using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;

namespace Branelor.CardioFileIO
{
  /// <summary>The experiment: its kind and the recordings of the raw data file.</summary>
  public class PropertyExperiment
  {
    /// <summary>Name of the XML element that Write produces and Read expects.</summary>
    private const string name = "Experiment";

    /// <summary>One recording of the experiment.</summary>
    public class InfoRecording
    {
      /// <summary>Name of the XML element that Write produces and Read expects.</summary>
      private const string name = "Recording";

      public int RecordingID { get; private set; }
      public enRecordingType RecordingType { get; private set; }
      /// <summary>The dose in pM.</summary>
      public long Dose { get; private set; }
      /// <summary>The compound given.</summary>
      public string Compound { get; private set; } = "";
      /// <summary>The length of the recording in µs.</summary>
      public long Duration { get; private set; }

      internal InfoRecording()
      {
      }

      public InfoRecording(int recordingID, enRecordingType recordingType, long dose, string compound, long duration)
      {
        RecordingID = recordingID;
        RecordingType = recordingType;
        Dose = dose;
        Compound = compound;
        Duration = duration;
      }

      /// <summary>Write contents to XML writer.</summary>
      internal void Write(XmlWriter writer)
      {
        writer.WriteStartElement(name);
        writer.WriteElementString("RecordingID", XmlConvert.ToString(RecordingID));
        writer.WriteElementString("RecordingType", RecordingType.ToString());
        writer.WriteElementString("Dose", XmlConvert.ToString(Dose));
        writer.WriteElementString("Compound", Compound);
        writer.WriteElementString("Duration", XmlConvert.ToString(Duration));
        writer.WriteEndElement(); // name
      }

      /// <summary>Read contents from XML reader placed on the element.</summary>
      internal void Read(XmlReader reader)
      {
        if (!reader.IsStartElement(name)) {
          throw new System.FieldAccessException("Cannot read recording info from settings file.");
        }
        while (reader.Read()) {
          if (reader.NodeType == XmlNodeType.EndElement && reader.Name == name) {
            break;
          }
          if (reader.NodeType == XmlNodeType.Element && !reader.IsEmptyElement) {
            switch (reader.Name) {
              case "RecordingID": RecordingID = XmlConvert.ToInt32(reader.ReadString()); break;
              case "RecordingType": RecordingType = (enRecordingType)Enum.Parse(typeof(enRecordingType), reader.ReadString()); break;
              case "Dose": Dose = XmlConvert.ToInt64(reader.ReadString()); break;
              case "Compound": Compound = reader.ReadString(); break;
              case "Duration": Duration = XmlConvert.ToInt64(reader.ReadString()); break;
            }
          }
        }
      }
    }

    public enExperiment Experiment { get; set; } = enExperiment.Repetitive;

    private List<InfoRecording> infoRecordings = new List<InfoRecording>();
    /// <summary>The recordings in the order of their IDs; callers index it by recording ID, so
    /// the IDs are expected to run 0 … n−1.</summary>
    public List<InfoRecording> InfoRecordings { get { return infoRecordings; } }

    /// <summary>The recording IDs; a new list on each call.</summary>
    public List<int> RecordingIDs { get { return infoRecordings.Select(r => r.RecordingID).ToList(); } }

    /// <summary>The dose in pM of a recording, 0 for an unknown ID.</summary>
    public long GetDose(int recordingID)
    {
      InfoRecording info = infoRecordings.Find(r => r.RecordingID == recordingID);
      return info == null ? 0 : info.Dose;
    }

    /// <summary>The type of a recording, Control for an unknown ID.</summary>
    public enRecordingType GetRecordingType(int recordingID)
    {
      InfoRecording info = infoRecordings.Find(r => r.RecordingID == recordingID);
      return info == null ? enRecordingType.Control : info.RecordingType;
    }

    /// <summary>Write contents to XML writer.</summary>
    internal void Write(XmlWriter writer)
    {
      writer.WriteStartElement(name);
      writer.WriteElementString("Type", Experiment.ToString());
      foreach (InfoRecording info in infoRecordings)
        info.Write(writer);
      writer.WriteEndElement(); // name
    }

    /// <summary>Read contents from XML reader placed on the element; the recordings read replace
    /// all others and are ordered by ID.</summary>
    internal void Read(XmlReader reader)
    {
      if (!reader.IsStartElement(name)) {
        throw new System.FieldAccessException("Cannot read experiment from settings file.");
      }
      infoRecordings.Clear();
      while (reader.Read()) {
        if (reader.NodeType == XmlNodeType.EndElement && reader.Name == name) {
          break;
        }
        if (reader.NodeType == XmlNodeType.Element && !reader.IsEmptyElement) {
          if ("Type" == reader.Name) {
            Experiment = (enExperiment)Enum.Parse(typeof(enExperiment), reader.ReadString());
          }
          else if ("Recording" == reader.Name) {
            var info = new InfoRecording();
            info.Read(reader);
            infoRecordings.Add(info);
          }
        }
      }
      infoRecordings.Sort((a, b) => a.RecordingID.CompareTo(b.RecordingID));
    }
  }
}
