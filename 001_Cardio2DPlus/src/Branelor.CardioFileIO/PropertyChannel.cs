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
  }
}
