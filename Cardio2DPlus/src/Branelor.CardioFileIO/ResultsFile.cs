namespace Branelor.CardioFileIO
{
  /// <summary>The results file (XML).</summary>
  public static class ResultsFile
  {
    /// <summary>The file extension, without the dot.</summary>
    public const string Extension = "c2r";
  }
}
