using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using Branelor.CardioTools;

namespace Branelor.CardioFileIO
{
  /// <summary>The analysis settings: global switches and the parameters of each recording.</summary>
  public class PropertyAnalyze
  {
    /// <summary>Name of the XML element that Write produces and Read expects.</summary>
    private const string name = "Analyze";

    public delegate void PropertyAnalyzeRecordingChangedEventHandler(object sender, PropertyAnalyzeRecordingChangedEventArgs e);

    public class PropertyAnalyzeRecordingChangedEventArgs : EventArgs
    {
      public int RecordingID { get; }
      public PropertyAnalyzeRecording.enValue ChangedValue { get; }
      public PropertyAnalyzeRecording PropertyAnalyzeRecording { get; }

      internal PropertyAnalyzeRecordingChangedEventArgs(PropertyAnalyzeRecording recording, PropertyAnalyzeRecording.enValue changedValue)
      {
        RecordingID = recording.RecordingID;
        ChangedValue = changedValue;
        PropertyAnalyzeRecording = recording;
      }
    }

    /// <summary>Raised on the setter's thread when a value of a recording changes, and with All
    /// for every recording after a read.</summary>
    public event PropertyAnalyzeRecordingChangedEventHandler EvtPropertyAnalyzeRecordingChanged;

    private SortedDictionary<int, PropertyAnalyzeRecording> recordings = new SortedDictionary<int, PropertyAnalyzeRecording>();
    /// <summary>Answers IDs that have no parameters, e.g. before a file is loaded.</summary>
    private PropertyAnalyzeRecording defaultRecording;

    public PropertyAnalyze()
    {
      defaultRecording = new PropertyAnalyzeRecording(this, -1);
    }

    /// <summary>The heartbeat averager is on.</summary>
    public bool AveragerOn { get; set; } = true;
    /// <summary>The QT analysis of the averages is on.</summary>
    public bool QTAnalyzerOn { get; set; } = false;

    /// <summary>Sets the propagation path of every recording.</summary>
    public enPropagationPath PropagationPath
    {
      set
      {
        defaultRecording.PropagationPath = value;
        foreach (PropertyAnalyzeRecording recording in recordings.Values)
          recording.PropagationPath = value;
      }
    }

    /// <summary>The parameters of a recording; an ID without parameters gets a default set that
    /// belongs to no recording.</summary>
    public PropertyAnalyzeRecording GetRecording(int recordingID)
    {
      PropertyAnalyzeRecording recording;
      return recordings.TryGetValue(recordingID, out recording) ? recording : defaultRecording;
    }

    /// <summary>The IDs of the recordings with parameters, sorted; a new list on each call.</summary>
    public List<int> GetRecordingIDs()
    {
      return recordings.Keys.ToList();
    }

    /// <summary>Gives each recording ID without parameters a default set.</summary>
    public void AddRecordings(List<int> recordingIDs)
    {
      foreach (int id in recordingIDs) {
        if (!recordings.ContainsKey(id))
          recordings.Add(id, new PropertyAnalyzeRecording(this, id));
      }
    }


    /// <summary>Write contents to XML writer.</summary>
    internal void Write(XmlWriter writer)
    {
      writer.WriteStartElement(name);
      writer.WriteElementString("AveragerOn", XmlConvert.ToString(AveragerOn));
      writer.WriteElementString("QTAnalyzerOn", XmlConvert.ToString(QTAnalyzerOn));
      foreach (PropertyAnalyzeRecording recording in recordings.Values)
        recording.Write(writer);
      writer.WriteEndElement(); // name
    }

    /// <summary>Read contents from XML reader placed on the element; the recordings read replace
    /// all others. No event is raised here: SettingsMEA raises All once everything is read.</summary>
    internal void Read(XmlReader reader)
    {
      if (!reader.IsStartElement(name)) {
        throw new System.FieldAccessException("Cannot read analysis settings from settings file.");
      }
      recordings.Clear();
      while (reader.Read()) {
        if (reader.NodeType == XmlNodeType.EndElement && reader.Name == name) {
          break;
        }
        if (reader.NodeType == XmlNodeType.Element && !reader.IsEmptyElement) {
          if ("AveragerOn" == reader.Name) {
            AveragerOn = XmlConvert.ToBoolean(reader.ReadString());
          }
          else if ("QTAnalyzerOn" == reader.Name) {
            QTAnalyzerOn = XmlConvert.ToBoolean(reader.ReadString());
          }
          else if ("Recording" == reader.Name) {
            var recording = new PropertyAnalyzeRecording(this, -1);
            recording.Read(reader);
            recordings[recording.RecordingID] = recording;
          }
        }
      }
    }

    /// <summary>Drops the parameters of every recording.</summary>
    internal void Clear()
    {
      recordings.Clear();
    }

    /// <summary>Raises the changed event with All for every recording.</summary>
    internal void NotifyAll()
    {
      foreach (PropertyAnalyzeRecording recording in recordings.Values)
        OnRecordingChanged(recording, PropertyAnalyzeRecording.enValue.All);
    }
    internal void OnRecordingChanged(PropertyAnalyzeRecording recording, PropertyAnalyzeRecording.enValue changedValue)
    {
      EvtPropertyAnalyzeRecordingChanged?.Invoke(this, new PropertyAnalyzeRecordingChangedEventArgs(recording, changedValue));
    }
  }
}
