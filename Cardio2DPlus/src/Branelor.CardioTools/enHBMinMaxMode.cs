namespace Branelor.CardioTools
{
  /// <summary>Which extreme of a heartbeat is searched for within the search interval.</summary>
  public enum enHBMinMaxMode
  {
    Min, Max
  }
}
