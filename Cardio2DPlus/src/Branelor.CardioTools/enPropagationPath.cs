namespace Branelor.CardioTools
{
  /// <summary>The path of the propagation analysis: every electrode of a beat, or one electrode after another.</summary>
  public enum enPropagationPath
  {
    Complete, OnePerElectrode
  }
}
