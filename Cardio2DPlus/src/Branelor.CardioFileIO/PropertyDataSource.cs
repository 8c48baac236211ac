using System;
using System.Xml;

namespace Branelor.CardioFileIO
{
  /// <summary>How the raw data was sampled and how a raw value becomes a physical one.</summary>
  public class PropertyDataSource
  {
    /// <summary>Name of the XML element that Write produces and Read expects.</summary>
    private const string name = "DataSource";

    /// <summary>The sample interval in µs.</summary>
    public long Tick { get; set; } = 100;
    /// <summary>nV per raw value: a raw value times ConversionFactor is the voltage in nV.</summary>
    public long ConversionFactor { get; set; } = 1000;

    /// <summary>Write contents to XML writer.</summary>
    internal void Write(XmlWriter writer)
    {
      writer.WriteStartElement(name);
      writer.WriteElementString("Tick", XmlConvert.ToString(Tick));
      writer.WriteElementString("ConversionFactor", XmlConvert.ToString(ConversionFactor));
      writer.WriteEndElement(); // name
    }

    /// <summary>Read contents from XML reader placed on the element.</summary>
    internal void Read(XmlReader reader)
    {
      if (!reader.IsStartElement(name)) {
        throw new System.FieldAccessException("Cannot read data source from settings file.");
      }
      while (reader.Read()) {
        if (reader.NodeType == XmlNodeType.EndElement && reader.Name == name) {
          break;
        }
        if (reader.NodeType == XmlNodeType.Element && !reader.IsEmptyElement) {
          if ("Tick" == reader.Name) {
            Tick = XmlConvert.ToInt64(reader.ReadString());
          }
          if ("ConversionFactor" == reader.Name) {
            ConversionFactor = XmlConvert.ToInt64(reader.ReadString());
          }
        }
      }
    }
  }
}
