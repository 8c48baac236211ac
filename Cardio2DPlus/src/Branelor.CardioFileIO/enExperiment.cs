namespace Branelor.CardioFileIO
{
  /// <summary>The kind of experiment a raw data file holds.</summary>
  public enum enExperiment
  {
    Repetitive,
    DoseResponse,
    /// <summary>The same experiment as DoseResponse, under the name the result export uses.</summary>
    ExperimentDoseResponse = DoseResponse,
    CumulativeDoseResponse
  }
}
