namespace Branelor.CardioTools
{
  /// <summary>How heartbeats are detected: against a fixed threshold or a multiple of the signal's standard deviation.</summary>
  public enum enHBDetectMode
  {
    FixedAmplitude, SignalDependent
  }
}
