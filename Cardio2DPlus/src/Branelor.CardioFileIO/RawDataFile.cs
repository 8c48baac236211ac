namespace Branelor.CardioFileIO
{
  /// <summary>The raw data file.</summary>
  public static class RawDataFile
  {
    /// <summary>The file extension, without the dot.</summary>
    public const string Extension = "c2d";
    /// <summary>The magic the file header starts with.</summary>
    public const string Magic = "Cardio2D";
  }
}
