namespace CardioPlots.IOPlot
{
    /// <summary>
    /// Kind of a recording; RecordingOverlay colours its traces by it.
    /// </summary>
    public enum enRecordingType { Control, Effect, Washout, DoseResponse }
}
