/*
 * Records the name and version of the program that wrote a settings file, as two text elements
 * under Environment. Read fills them back by element name and leaves a value unchanged when its
 * element is missing or empty.
 */
using System;
using System.Xml;

namespace Branelor.CardioFileIO
{
  /// <summary>The program that wrote the settings.</summary>
  public class PropertyEnvironment
  {
    private const string name = "Environment";

    public string ProgramName { get; set; } = "";
    public string ProgramVersion { get; set; } = "";

    /// <summary>Write contents to XML writer.</summary>
    internal void Write(XmlWriter writer)
    {
      writer.WriteStartElement(name);
      writer.WriteElementString("ProgramName", ProgramName);
      writer.WriteElementString("ProgramVersion", ProgramVersion);
      writer.WriteEndElement(); // name
    }

    /// <summary>Read contents from XML reader placed on the element.</summary>
    internal void Read(XmlReader reader)
    {
      // The reader must sit on the Environment start element; otherwise a FieldAccessException is
      // thrown and nothing is read.
      if (!reader.IsStartElement(name)) {
        throw new System.FieldAccessException("Cannot read environment from settings file.");
      }
      while (reader.Read()) {
        if (reader.NodeType == XmlNodeType.EndElement && reader.Name == name) {
          break;
        }
        if (reader.NodeType == XmlNodeType.Element && !reader.IsEmptyElement) {
          if ("ProgramName" == reader.Name) {
            ProgramName = reader.ReadString();
          }
          if ("ProgramVersion" == reader.Name) {
            ProgramVersion = reader.ReadString();
          }
        }
      }
    }
  }
}
