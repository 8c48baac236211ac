namespace Branelor.CardioFileIO
{
  /// <summary>The role of one recording in an experiment.</summary>
  public enum enRecordingType
  {
    Control,
    Agonist,
    Antagonist,
    Washout,
    micro_M,
    micro_gal,
    Long
  }
}
