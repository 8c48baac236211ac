using System.Drawing;

namespace CardioPlots.IOPlot
{
    /// <summary>
    /// One channel's average for each recording, coloured by the kind of recording.
    /// </summary>
    public class RecordingOverlay : PanelIocomp
    {
        public RecordingOverlay(PropertyPlotRawData prop) : base(prop)
        {
        }

        public int ChannelID { get; set; }

        public string ChannelName { get; set; }

        /// <summary>
        /// Creates or replaces the trace of recording recID: the average with its first sample at
        /// start (µs), averaged over samples beats.
        /// </summary>
        public void SetRecordingData(int recID, enRecordingType type, long start, long[] mean, int samples)
        {
            Color[] colors = { Color.Black, Color.Red, Color.Green, Color.Blue };
            this.AddTrace(recID, "Rec " + recID + " " + type, false, false, false);
            this.SetTraceLabel(recID, " (n=" + samples + ")", colors[(int)type]);
            this.AddSegment(recID, start, mean);
        }

        /// <summary>Shows ChannelName and ChannelID as the title.</summary>
        public void UpdateLabelChID()
        {
            this.pane.Title.Text = this.ChannelName + " (" + this.ChannelID + ")";
            this.pane.Title.IsVisible = true;
            this.Changed();
        }
    }
}
