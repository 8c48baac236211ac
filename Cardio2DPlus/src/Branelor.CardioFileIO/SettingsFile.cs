namespace Branelor.CardioFileIO
{
  /// <summary>The settings file beside each raw data file (XML).</summary>
  public static class SettingsFile
  {
    /// <summary>The file extension, without the dot.</summary>
    public const string Extension = "c2s";
  }
}
