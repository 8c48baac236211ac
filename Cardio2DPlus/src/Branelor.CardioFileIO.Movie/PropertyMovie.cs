using System;
using System.Xml;
using IxvoVex;

namespace Branelor.CardioFileIO.Movie
{
  /// <summary>Settings of a map movie: time range, step and the file it is recorded to.</summary>
  public class PropertyMovie
  {
    /// <summary>Name of the XML element that Write produces and Read expects.</summary>
    private const string name = "Movie";

    /// <summary>The first time stamp of the movie in µs.</summary>
    public long From { get; set; }
    /// <summary>The last time stamp of the movie in µs.</summary>
    public long To { get; set; }
    /// <summary>The time step between two frames in µs, a multiple of Tick.</summary>
    public long SampleInterval { get; set; } = 1000;
    /// <summary>The file the movie is recorded to.</summary>
    public string FileName { get; set; } = "";
    public enMovieType MovieType { get; set; } = enMovieType.AVI;
    public enMovieCompression Compression { get; set; } = enMovieCompression.Off;
    /// <summary>Frames per second of the recorded movie.</summary>
    public int FrameRate { get; set; } = 10;

    /// <summary>Write contents to XML writer.</summary>
    internal void Write(XmlWriter writer)
    {
      writer.WriteStartElement(name);
      writer.WriteElementString("SampleInterval", XmlConvert.ToString(SampleInterval));
      writer.WriteElementString("FileName", FileName);
      writer.WriteElementString("MovieType", MovieType.ToString());
      writer.WriteElementString("Compression", Compression.ToString());
      writer.WriteElementString("FrameRate", XmlConvert.ToString(FrameRate));
      writer.WriteEndElement(); // name
    }

    /// <summary>Read contents from XML reader placed on (or just before) the element.</summary>
    internal void Read(XmlReader reader)
    {
      if (!reader.IsStartElement(name)) {
        throw new System.FieldAccessException("Cannot read movie settings from settings file.");
      }
      while (reader.Read()) {
        if (reader.NodeType == XmlNodeType.EndElement && reader.Name == name) {
          break;
        }
        if (reader.NodeType == XmlNodeType.Element && !reader.IsEmptyElement) {
          switch (reader.Name) {
            case "SampleInterval": SampleInterval = XmlConvert.ToInt64(reader.ReadString()); break;
            case "FileName": FileName = reader.ReadString(); break;
            case "MovieType": MovieType = (enMovieType)Enum.Parse(typeof(enMovieType), reader.ReadString()); break;
            case "Compression": Compression = (enMovieCompression)Enum.Parse(typeof(enMovieCompression), reader.ReadString()); break;
            case "FrameRate": FrameRate = XmlConvert.ToInt32(reader.ReadString()); break;
          }
        }
      }
    }
  }
}
