namespace CardioPlots.IOPlot
{
    /// <summary>
    /// The full recording of the displayed channel; the interval cursor is the ROI.
    /// </summary>
    public class RawDataROI : PanelIocomp
    {
        public RawDataROI(PropertyPlotRawData prop) : base(prop)
        {
            this.showCursorXInterval = true;
        }

        /// <summary>Hides the trace while it loads.</summary>
        public bool TraceVisible
        {
            get { return this.TracesShown; }
            set { this.TracesShown = value; }
        }
    }
}
