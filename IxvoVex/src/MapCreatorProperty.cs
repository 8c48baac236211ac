using System;
using System.Drawing;
using System.Xml;
using Branelor.MathTools;

namespace IxvoVex
{
  /// <summary>Settings of one colour map: scale, look, geometry and handling of missing data.</summary>
  public class MapCreatorProperty
  {
    /// <summary>Name of the XML element that Write produces and Read expects.</summary>
    private const string name = "Map";

    /// <summary>Raised when the settings are reloaded or a value that changes the map is set.</summary>
    public event Action<ResetEventArgs> EvtReset;
    /// <summary>Raised when MinAuto or MaxAuto is set.</summary>
    public event Action<MinMaxAutoEventArgs> EvtMinMaxAuto;

    public class ResetEventArgs : EventArgs
    {
      public MapCreatorProperty Property { get; }
      public ResetEventArgs(MapCreatorProperty property) { Property = property; }
    }

    public class MinMaxAutoEventArgs : EventArgs
    {
    }

    /// <summary>false holds back every event while several values are set.</summary>
    public bool Notify { get; set; } = true;

    private long min = -100000;
    /// <summary>The lower limit of the colour scale in map units.</summary>
    public long Min { get { return min; } set { min = value; NotifyReset(); } }

    private long max = 100000;
    /// <summary>The upper limit of the colour scale in map units.</summary>
    public long Max { get { return max; } set { max = value; NotifyReset(); } }

    private bool minAuto = true;
    /// <summary>true takes Min from the data shown.</summary>
    public bool MinAuto { get { return minAuto; } set { minAuto = value; MinMaxAutoChanged(); } }

    private bool maxAuto = true;
    /// <summary>true takes Max from the data shown.</summary>
    public bool MaxAuto { get { return maxAuto; } set { maxAuto = value; MinMaxAutoChanged(); } }

    /// <summary>The time stamp in µs of the field potential snapshot.</summary>
    public long SnapshotTimeStamp { get; set; }

    private Interpolate.enMissingData missingChannelInterpolation = Interpolate.enMissingData.interpolate;
    /// <summary>Channels not recorded or not processed: interpolated from their neighbours or masked.</summary>
    public Interpolate.enMissingData MissingChannelInterpolation
    {
      get { return missingChannelInterpolation; }
      set { missingChannelInterpolation = value; NotifyReset(); }
    }

    private Interpolate.enMissingData missingDataInterpolation = Interpolate.enMissingData.interpolate;
    /// <summary>Recorded channels without a value: interpolated from their neighbours or masked.</summary>
    public Interpolate.enMissingData MissingDataInterpolation
    {
      get { return missingDataInterpolation; }
      set { missingDataInterpolation = value; NotifyReset(); }
    }

    private enMapColor mapColor = enMapColor.Jet;
    public enMapColor MapColor { get { return mapColor; } set { mapColor = value; NotifyReset(); } }

    private enMapContour mapContour = enMapContour.Off;
    public enMapContour MapContour { get { return mapContour; } set { mapContour = value; NotifyReset(); } }

    private enMapArrow mapArrow = enMapArrow.Off;
    public enMapArrow MapArrow { get { return mapArrow; } set { mapArrow = value; NotifyReset(); } }

    private enShowTimeStamp showTimeStamp = enShowTimeStamp.Milliseconds;
    public enShowTimeStamp ShowTimeStamp { get { return showTimeStamp; } set { showTimeStamp = value; NotifyReset(); } }

    /// <summary>The number of electrode columns the map is drawn for.</summary>
    public int ElectrodeGridColumns { get; set; } = 8;
    /// <summary>Map pixels per electrode column.</summary>
    public int ScaleFactor { get; set; } = 40;
    /// <summary>The height of the map in pixels.</summary>
    public int MapHeight { get; set; } = 320;
    /// <summary>Half the width of an electrode patch in map pixels.</summary>
    public int ElectrodeDiameter { get; set; } = 10;
    /// <summary>
    /// The electrode grid in map pixels: X, Y is the centre of column 0, row 0, and Width / columns,
    /// Height / rows is the electrode pitch.
    /// </summary>
    public Rectangle ElectrodeGridCoordinates { get; set; } = new Rectangle(20, 20, 320, 320);

    /// <summary>Raises EvtReset (unless Notify is false), e.g. after the settings were reloaded.</summary>
    public void NotifyReset()
    {
      if (Notify)
        EvtReset?.Invoke(new ResetEventArgs(this));
    }


    /// <summary>Write the stored settings (scale, look, missing data) to an XML writer.</summary>
    public void Write(XmlWriter writer)
    {
      writer.WriteStartElement(name);
      writer.WriteElementString("MinAuto", XmlConvert.ToString(minAuto));
      writer.WriteElementString("MaxAuto", XmlConvert.ToString(maxAuto));
      writer.WriteElementString("Min", XmlConvert.ToString(min));
      writer.WriteElementString("Max", XmlConvert.ToString(max));
      writer.WriteElementString("MissingChannelInterpolation", missingChannelInterpolation.ToString());
      writer.WriteElementString("MissingDataInterpolation", missingDataInterpolation.ToString());
      writer.WriteElementString("MapColor", mapColor.ToString());
      writer.WriteElementString("MapContour", mapContour.ToString());
      writer.WriteElementString("MapArrow", mapArrow.ToString());
      writer.WriteElementString("ShowTimeStamp", showTimeStamp.ToString());
      writer.WriteEndElement(); // name
    }

    /// <summary>Read the stored settings from an XML reader placed on (or just before) the
    /// element, without raising events.</summary>
    public void Read(XmlReader reader)
    {
      if (!reader.IsStartElement(name)) {
        throw new System.FieldAccessException("Cannot read map settings from settings file.");
      }
      while (reader.Read()) {
        if (reader.NodeType == XmlNodeType.EndElement && reader.Name == name) {
          break;
        }
        if (reader.NodeType == XmlNodeType.Element && !reader.IsEmptyElement) {
          switch (reader.Name) {
            case "MinAuto": minAuto = XmlConvert.ToBoolean(reader.ReadString()); break;
            case "MaxAuto": maxAuto = XmlConvert.ToBoolean(reader.ReadString()); break;
            case "Min": min = XmlConvert.ToInt64(reader.ReadString()); break;
            case "Max": max = XmlConvert.ToInt64(reader.ReadString()); break;
            case "MissingChannelInterpolation": missingChannelInterpolation = (Interpolate.enMissingData)Enum.Parse(typeof(Interpolate.enMissingData), reader.ReadString()); break;
            case "MissingDataInterpolation": missingDataInterpolation = (Interpolate.enMissingData)Enum.Parse(typeof(Interpolate.enMissingData), reader.ReadString()); break;
            case "MapColor": mapColor = (enMapColor)Enum.Parse(typeof(enMapColor), reader.ReadString()); break;
            case "MapContour": mapContour = (enMapContour)Enum.Parse(typeof(enMapContour), reader.ReadString()); break;
            case "MapArrow": mapArrow = (enMapArrow)Enum.Parse(typeof(enMapArrow), reader.ReadString()); break;
            case "ShowTimeStamp": showTimeStamp = (enShowTimeStamp)Enum.Parse(typeof(enShowTimeStamp), reader.ReadString()); break;
          }
        }
      }
    }
    private void MinMaxAutoChanged()
    {
      if (Notify)
        EvtMinMaxAuto?.Invoke(new MinMaxAutoEventArgs());
    }
  }
}
