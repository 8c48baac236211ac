using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;

namespace Branelor.CardioFileIO
{
  /// <summary>The layout of the electrode array and which channels are recorded and analysed.</summary>
  public class PropertyMEA
  {
    /// <summary>Name of the XML element that Write produces and Read expects.</summary>
    private const string name = "MEA";

    public enum enValue { NumberOfColumns, NumberOfRows, ProcessData, ClusterID }

    public delegate void PropertyChangedEventHandler(object sender);
    /// <summary>Raised on the setter's thread; LastChangedValue tells what changed.</summary>
    public event PropertyChangedEventHandler EvtPropertyChanged;

    /// <summary>The value the last EvtPropertyChanged was about.</summary>
    public enValue LastChangedValue { get; private set; }

    private int gridColumns = 8;
    /// <summary>The number of columns of the display grid.</summary>
    public int GridColumns
    {
      get { return gridColumns; }
      set { gridColumns = value; Changed(enValue.NumberOfColumns); }
    }

    private int gridRows = 8;
    /// <summary>The number of rows of the display grid.</summary>
    public int GridRows
    {
      get { return gridRows; }
      set { gridRows = value; Changed(enValue.NumberOfRows); }
    }

    /// <summary>µm between neighbouring electrodes of the grid (the pitch); velocities are reckoned with it.</summary>
    public double ElectrodeDistance { get; set; } = 200;

    private Dictionary<int, PropertyChannel> channels = new Dictionary<int, PropertyChannel>();
    /// <summary>Every channel by its ID.</summary>
    public Dictionary<int, PropertyChannel> Channels { get { return channels; } }

    /// <summary>The IDs of every channel, sorted; a new list on each call.</summary>
    public List<int> ChIDs { get { return Select(ch => true); } }
    /// <summary>The IDs of the channels in the raw data, sorted; a new list on each call.</summary>
    public List<int> RecordDataChIDs { get { return Select(ch => ch.RecordData); } }
    /// <summary>The IDs of the recorded channels chosen for analysis, sorted; a new list on each call.</summary>
    public List<int> ProcessDataChIDs { get { return Select(ch => ch.RecordData && ch.ProcessData); } }
    /// <summary>The distinct cluster IDs of the analysed channels, sorted.</summary>
    public List<int> ClusterIDs
    {
      get { return channels.Values.Where(ch => ch.RecordData && ch.ProcessData).Select(ch => ch.ClusterID).Distinct().OrderBy(id => id).ToList(); }
    }

    /// <summary>The default MEA: an 8 × 8 grid of 60 electrodes without the corners, named column
    /// and row from 1 ("12" … "87"), every one recorded and analysed.</summary>
    public PropertyMEA()
    {
      int id = 0;
      for (int col = 0; col < 8; col++) {
        for (int row = 0; row < 8; row++) {
          if ((col == 0 || col == 7) && (row == 0 || row == 7))
            continue;
          AddChannel(new PropertyChannel(id++, (col + 1).ToString() + (row + 1).ToString(), col, row, true));
        }
      }
    }

    /// <summary>Adds a channel, or replaces the one with its ID.</summary>
    public void AddChannel(PropertyChannel channel)
    {
      channel.MEA = this;
      channels[channel.ID] = channel;
    }

    /// <summary>The recorded channel nearest the top left of the grid.</summary>
    public int GetTopLeftRecordChID()
    {
      return TopLeft(ch => ch.RecordData);
    }

    /// <summary>The recorded and analysed channel nearest the top left; failing that the top-left
    /// recorded channel, then the top-left channel; -1 when there is no channel at all.</summary>
    public int GetTopLeftRecordAndProcessChID()
    {
      return TopLeft(ch => ch.RecordData && ch.ProcessData);
    }

    /// <summary>The analysed channel nearest the top left, with the fallbacks of GetTopLeftRecordAndProcessChID.</summary>
    public int GetTopLeftProcessChID()
    {
      return TopLeft(ch => ch.RecordData && ch.ProcessData);
    }


    /// <summary>Write contents to XML writer.</summary>
    internal void Write(XmlWriter writer)
    {
      writer.WriteStartElement(name);
      writer.WriteElementString("GridColumns", XmlConvert.ToString(gridColumns));
      writer.WriteElementString("GridRows", XmlConvert.ToString(gridRows));
      writer.WriteElementString("ElectrodeDistance", XmlConvert.ToString(ElectrodeDistance));
      foreach (int id in ChIDs)
        channels[id].Write(writer);
      writer.WriteEndElement(); // name
    }

    /// <summary>Read contents from XML reader placed on the element; the channels read replace
    /// all others. No event is raised: SettingsMEA does that once everything is read.</summary>
    internal void Read(XmlReader reader)
    {
      if (!reader.IsStartElement(name)) {
        throw new System.FieldAccessException("Cannot read MEA from settings file.");
      }
      channels.Clear();
      while (reader.Read()) {
        if (reader.NodeType == XmlNodeType.EndElement && reader.Name == name) {
          break;
        }
        if (reader.NodeType == XmlNodeType.Element && !reader.IsEmptyElement) {
          if ("GridColumns" == reader.Name) {
            gridColumns = XmlConvert.ToInt32(reader.ReadString());
          }
          else if ("GridRows" == reader.Name) {
            gridRows = XmlConvert.ToInt32(reader.ReadString());
          }
          else if ("ElectrodeDistance" == reader.Name) {
            ElectrodeDistance = XmlConvert.ToDouble(reader.ReadString());
          }
          else if ("Channel" == reader.Name) {
            var channel = new PropertyChannel();
            channel.Read(reader);
            AddChannel(channel);
          }
        }
      }
    }
    internal void Changed(enValue value)
    {
      LastChangedValue = value;
      EvtPropertyChanged?.Invoke(this);
    }

    private List<int> Select(Func<PropertyChannel, bool> which)
    {
      return channels.Values.Where(which).Select(ch => ch.ID).OrderBy(id => id).ToList();
    }

    /// <summary>Top-left means the lowest row, then the lowest column.</summary>
    private int TopLeft(Func<PropertyChannel, bool> which)
    {
      foreach (Func<PropertyChannel, bool> w in new[] { which, ch => ch.RecordData, ch => true }) {
        PropertyChannel best = channels.Values.Where(w).OrderBy(ch => ch.DisplayGridRow).ThenBy(ch => ch.DisplayGridColumn).FirstOrDefault();
        if (best != null)
          return best.ID;
      }
      return -1;
    }
  }
}
