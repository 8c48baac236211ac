namespace CardioPlots.IOPlot
{
    /// <summary>
    /// Settings of a raw data plot. The cursors live here (time stamps in µs), so they are the
    /// store the caller reads.
    /// </summary>
    public class PropertyPlotRawData : PropertyPlot
    {
        /// <summary>Initial item of the X-span selector, e.g. "30 s".</summary>
        public string XSelection { get; set; }

        /// <summary>Initial item of the Y-range selector, e.g. "± 100 µV".</summary>
        public string YSelection { get; set; }

        public long CursorXTimeStamp { get; set; }
        public long CursorXIntervalTimeStamp1 { get; set; }
        public long CursorXIntervalTimeStamp2 { get; set; }

        /// <summary>The current X span in µs.</summary>
        public long XSpan
        {
            get { return this.PlotAxisXSpan; }
        }
    }
}
