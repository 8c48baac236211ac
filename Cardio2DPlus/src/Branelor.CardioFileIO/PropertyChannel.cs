using System;
using System.Xml;

namespace Branelor.CardioFileIO
{
  /// <summary>One electrode of the MEA: its place in the grid and whether it is recorded and analysed.</summary>
  public class PropertyChannel
  {
    /// <summary>Name of the XML element that Write produces and Read expects.</summary>
    private const string name = "Channel";

    /// <summary>The MEA told when ProcessData or ClusterID changes.</summary>
    internal PropertyMEA MEA { get; set; }

    /// <summary>The channel ID, also its key in PropertyMEA.Channels.</summary>
    public int ID { get; private set; }
    /// <summary>The electrode label, e.g. "12".</summary>
    public string Name { get; private set; } = "";
    /// <summary>The grid column, counted from 0 at the left.</summary>
    public int DisplayGridColumn { get; private set; }
    /// <summary>The grid row, counted from 0 at the top.</summary>
    public int DisplayGridRow { get; private set; }
    /// <summary>true when the raw data holds this channel.</summary>
    public bool RecordData { get; private set; }

    private bool processData;
    /// <summary>true when the channel is chosen for analysis.</summary>
    public bool ProcessData
    {
      get { return processData; }
      set { processData = value; MEA?.Changed(PropertyMEA.enValue.ProcessData); }
    }

    private int clusterID;
    /// <summary>The cluster the channel belongs to.</summary>
    public int ClusterID
    {
      get { return clusterID; }
      set { clusterID = value; MEA?.Changed(PropertyMEA.enValue.ClusterID); }
    }

    internal PropertyChannel()
    {
    }

    /// <summary>A channel of cluster 0, processed when it is recorded.</summary>
    public PropertyChannel(int id, string name, int displayGridColumn, int displayGridRow, bool recordData)
    {
      ID = id;
      Name = name;
      DisplayGridColumn = displayGridColumn;
      DisplayGridRow = displayGridRow;
      RecordData = recordData;
      processData = recordData;
    }

    /// <summary>Write contents to XML writer.</summary>
    internal void Write(XmlWriter writer)
    {
      writer.WriteStartElement(name);
      writer.WriteElementString("ID", XmlConvert.ToString(ID));
      writer.WriteElementString("Name", Name);
      writer.WriteElementString("DisplayGridColumn", XmlConvert.ToString(DisplayGridColumn));
      writer.WriteElementString("DisplayGridRow", XmlConvert.ToString(DisplayGridRow));
      writer.WriteElementString("RecordData", XmlConvert.ToString(RecordData));
      writer.WriteElementString("ProcessData", XmlConvert.ToString(processData));
      writer.WriteElementString("ClusterID", XmlConvert.ToString(clusterID));
      writer.WriteEndElement(); // name
    }

    /// <summary>Read contents from XML reader placed on the element.</summary>
    internal void Read(XmlReader reader)
    {
      if (!reader.IsStartElement(name)) {
        throw new System.FieldAccessException("Cannot read channel from settings file.");
      }
      while (reader.Read()) {
        if (reader.NodeType == XmlNodeType.EndElement && reader.Name == name) {
          break;
        }
        if (reader.NodeType == XmlNodeType.Element && !reader.IsEmptyElement) {
          switch (reader.Name) {
            case "ID": ID = XmlConvert.ToInt32(reader.ReadString()); break;
            case "Name": Name = reader.ReadString(); break;
            case "DisplayGridColumn": DisplayGridColumn = XmlConvert.ToInt32(reader.ReadString()); break;
            case "DisplayGridRow": DisplayGridRow = XmlConvert.ToInt32(reader.ReadString()); break;
            case "RecordData": RecordData = XmlConvert.ToBoolean(reader.ReadString()); break;
            case "ProcessData": processData = XmlConvert.ToBoolean(reader.ReadString()); break;
            case "ClusterID": clusterID = XmlConvert.ToInt32(reader.ReadString()); break;
          }
        }
      }
    }
  }
}
