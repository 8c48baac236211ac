using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace CardioPlots.IOPlot
{
    /// <summary>
    /// One row per recording: a check box that selects the recording for analysis and a
    /// RawDataMultiROI with the recording's raw data and cut-outs.
    /// </summary>
    public class RecordingsPlotWithSelection : RecordingRows<RawDataMultiROI>
    {
        public delegate void RecordingSelectionChangedEventHandler(object sender, RecordingSelectionChangedEventArgs e);
        public class RecordingSelectionChangedEventArgs : EventArgs
        {
            public RecordingSelectionChangedEventArgs(int recordingID, bool isSelected)
            {
                this.RecordingID = recordingID;
                this.IsSelected = isSelected;
            }
            public int RecordingID { get; }
            public bool IsSelected { get; }
        }
        /// <summary>Raised when the user ticks or unticks a row.</summary>
        public event RecordingSelectionChangedEventHandler EvtRecordingSelectionChanged;

        /// <summary>Raised when the user adds, moves or removes a cut-out of a row.</summary>
        public event RawDataMultiROI.CutOutsChangedEventHandler EvtCutOutsChanged;

        private readonly ToolStripLabel labelChannel = new ToolStripLabel();

        public RecordingsPlotWithSelection() : base(80)
        {
            this.AddToolStripItem(this.AddToolStrip(DockStyle.Top, true), this.labelChannel, 0, 0);
        }

        protected override RawDataMultiROI NewRow(int id, int row, CheckBox check)
        {
            check.Click += (s, e) => this.EvtRecordingSelectionChanged?.Invoke(this, new RecordingSelectionChangedEventArgs(id, check.Checked));
            RawDataMultiROI plot = new RawDataMultiROI(new PropertyPlotRawData());
            plot.ToolStripVisible(false);
            plot.PlotLegend.Visible = false;
            plot.ID = id;
            plot.AddTrace(id, check.Text, false, false, false);
            plot.EvtCutOutsChanged += (s, e) => this.EvtCutOutsChanged?.Invoke(this, e);
            return plot;
        }

        /// <summary>The displayed channel, shown as label.</summary>
        public int ChannelID
        {
            set { this.labelChannel.Text = "Channel " + value; }
        }

        /// <summary>The whole recording recID, from 0 µs.</summary>
        public void LoadData(int recID, int[] data)
        {
            RawDataMultiROI plot;
            if (this.plots.TryGetValue(recID, out plot))
            {
                plot.NewRawDataSegment(recID, 0, data);
            }
        }

        /// <summary>Shows the cut-outs (in s) of recording recID, without an event.</summary>
        public void LoadROI(int recID, List<CutOut> cutOuts)
        {
            RawDataMultiROI plot;
            if (this.plots.TryGetValue(recID, out plot))
            {
                plot.SetCutOuts(cutOuts);
            }
        }

        public bool TracesVisible
        {
            set { this.plots.Values.ToList().ForEach(p => p.TracesShown = value); }
        }

        /// <summary>One X range over the data of all rows.</summary>
        public void ZoomToFitXIdentical()
        {
            long min = long.MaxValue, max = long.MinValue;
            foreach (RawDataMultiROI plot in this.plots.Values)
            {
                plot.ZoomToFitX();
                min = Math.Min(min, plot.XMin);
                max = Math.Max(max, plot.XMin + plot.XSpan);
            }
            if (max > min)
            {
                this.XMin = min;
                this.XSpan = max - min;
            }
        }

        /// <summary>One Y range over the data of all rows.</summary>
        public void ZoomToFitYIdentical()
        {
            double min = double.MaxValue, max = double.MinValue;
            bool found = false;
            foreach (RawDataMultiROI plot in this.plots.Values)
            {
                found |= plot.RangeY(ref min, ref max);
            }
            if (found)
            {
                double margin = max > min ? (max - min) * 0.05 : 1;
                this.plots.Values.ToList().ForEach(p => p.SetY(min - margin, max - min + 2 * margin));
            }
        }

        /// <summary>Drops the raw data.</summary>
        public void ClearData()
        {
            this.plots.Values.ToList().ForEach(p => p.ClearData());
        }

        /// <summary>Drops the cut-outs.</summary>
        public void ClearROI()
        {
            this.plots.Values.ToList().ForEach(p => p.SetCutOuts(new CutOut[0]));
        }

        public void ClearDisplays()
        {
            this.ClearData();
            this.ClearROI();
        }
    }
}
