namespace Branelor.CardioFileIO
{
  /// <summary>The file of averaged heartbeats beside a results file.</summary>
  public static class AverageFile
  {
    /// <summary>The file extension, without the dot.</summary>
    public const string Extension = "c2a";
  }
}
