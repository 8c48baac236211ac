namespace Branelor.CardioTools
{
  /// <summary>Which extreme of the average marks the T wave.</summary>
  public enum enTDetectionTarget
  {
    Max, Min
  }
}
