using System;
using System.Xml;

namespace Cardio2DPlus
{
  /// <summary>Properties holding the locations of the used files.</summary>
  internal class PropertyFileLocations
  {
    /// <summary>
    /// Name of the XML element that Write produces and Read expects.
    /// </summary>
    private const string name = "Location";

    private string rawDataPath = "";
    /// <summary>The path of the rawdata file.</summary>
    public string RawDataPath
    {
      get
      {
        return rawDataPath;
      }
      set
      {
        rawDataPath = value;
      }
    }

    private string resultsPath = "";
    /// <summary>The path of the results file (csv, xml, or hdf5).</summary>
    public string ResultsPath
    {
      get
      {
        return resultsPath;
      }
      set
      {
        resultsPath = value;
      }
    }

    private string logPath = "";
    /// <summary>The path of the log file (txt).</summary>
    public string LogPath
    {
      get
      {
        return logPath;
      }
      set
      {
        logPath = value;
      }
    }

    /// <summary>Write contents to XML writer.</summary>
    /// <param name="writer">The XML text writer.</param>
    internal void Write(XmlWriter writer)
    {
      writer.WriteStartElement(name);
      // Child element names must match those checked in Read, or values saved here are not loaded
      // back.
      writer.WriteElementString("RawData", rawDataPath);
      writer.WriteElementString("Results", resultsPath);
      writer.WriteElementString("LogFile", logPath);
      writer.WriteEndElement(); // name
    }

    /// <summary>Read contents from XML reader.</summary>
    /// <param name="reader">The XML text reader.</param>
    internal void Read(XmlReader reader)
    {
      // The reader must be placed just before the Location element; whitespace or any other node
      // here throws.
      reader.Read(); // name or an empty section
      // The return value is ignored; the name check below is what validates the element.
      reader.IsStartElement();
      if (name != reader.Name) {
        throw new System.FieldAccessException("Cannot read location info from settings file.");
      }

      while (reader.Read()) {
        // Stops at the end of the Location element, so the enclosing reader is left positioned on
        // it.
        if (reader.NodeType == XmlNodeType.EndElement && reader.Name == name) {
          break; // nothing more to do
        }

        if (reader.NodeType == XmlNodeType.Element) {
          // Empty elements are skipped, which keeps the previous path, "" by default.
          if (!reader.IsEmptyElement) {
            if ("RawData" == reader.Name) {
              RawDataPath = reader.ReadString();
            }
            if ("Results" == reader.Name) {
              ResultsPath = reader.ReadString();
            }
            if ("LogFile" == reader.Name) {
              LogPath = reader.ReadString();
            }
          }
        }
      }
    }
  }
}
