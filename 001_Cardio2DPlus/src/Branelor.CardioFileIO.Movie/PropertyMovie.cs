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
  }
}
