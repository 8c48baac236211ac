namespace CardioPlots.IOPlot
{
    /// <summary>
    /// Averaged beats, one trace per channel.
    /// </summary>
    public class RawDataAverage : PanelIocomp
    {
        public RawDataAverage(PropertyPlotRawData prop) : base(prop)
        {
        }

        /// <summary>
        /// Shows the average of channel chID with its first sample at start (µs); samples is the
        /// number of beats averaged. The trace must have been added.
        /// </summary>
        public void NewAverage(int chID, long start, long[] mean, int samples)
        {
            this.ClearData(chID);
            this.AddSegment(chID, start, mean);
            this.SetTraceLabel(chID, " (n=" + samples + ")", null);
        }
    }
}
