namespace Branelor.CardioTools
{
  /// <summary>Where a heartbeat is time-stamped: at its extreme or at the threshold crossing.</summary>
  public enum enHBTimeStampType
  {
    MinMax, Threshold
  }
}
