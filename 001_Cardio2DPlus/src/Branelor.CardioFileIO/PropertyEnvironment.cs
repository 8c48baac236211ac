using System;
using System.Xml;

namespace Branelor.CardioFileIO
{
  /// <summary>The program that wrote the settings.</summary>
  public class PropertyEnvironment
  {
    /// <summary>Name of the XML element that Write produces and Read expects.</summary>
    private const string name = "Environment";

    public string ProgramName { get; set; } = "";
    public string ProgramVersion { get; set; } = "";
  }
}
