using System;
using System.Collections.Generic;
using System.Globalization;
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
  }
}
