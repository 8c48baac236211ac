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
    public class RecordingsPlotWithSelection : PanelToolStrip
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

        private readonly TableLayoutPanel table = new TableLayoutPanel();
        private readonly ToolStripLabel labelChannel = new ToolStripLabel();
        private readonly Dictionary<int, CheckBox> checks = new Dictionary<int, CheckBox>();
        private readonly Dictionary<int, RawDataMultiROI> plots = new Dictionary<int, RawDataMultiROI>();
        private int[] recordingIDs = new int[0];
        private long tick = 1;
        private double factor = 1;
        private long xMin = 0, xSpan = 1000000;

        public RecordingsPlotWithSelection()
        {
            this.table.Dock = DockStyle.Fill;
            this.table.ColumnCount = 2;
            this.table.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 80));
            this.table.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100));
            this.Controls.Add(this.table);
            this.AddToolStripItem(this.AddToolStrip(DockStyle.Top, true), this.labelChannel, 0, 0);
        }

        /// <summary>The recordings shown; setting it rebuilds the rows.</summary>
        public int[] RecordingIDs
        {
            get { return this.recordingIDs; }
            set
            {
                this.recordingIDs = value;
                List<System.Windows.Forms.Control> old = this.table.Controls.Cast<System.Windows.Forms.Control>().ToList();
                this.table.Controls.Clear();
                old.ForEach(c => c.Dispose());
                this.table.RowStyles.Clear();
                this.table.RowCount = value.Length;
                this.checks.Clear();
                this.plots.Clear();
                for (int i = 0; i < value.Length; i++)
                {
                    int id = value[i];
                    CheckBox check = new CheckBox();
                    check.Text = "Rec " + id;
                    check.Dock = DockStyle.Fill;
                    check.Click += (s, e) => this.EvtRecordingSelectionChanged?.Invoke(this, new RecordingSelectionChangedEventArgs(id, check.Checked));
                    RawDataMultiROI plot = new RawDataMultiROI(new PropertyPlotRawData());
                    plot.ToolStripVisible(false);
                    plot.PlotLegend.Visible = false;
                    plot.ID = id;
                    plot.SetTick(this.tick);
                    plot.SetSignal(this.factor);
                    plot.XMin = this.xMin;
                    plot.XSpan = this.xSpan;
                    plot.AddTrace(id, check.Text, false, false, false);
                    plot.EvtCutOutsChanged += (s, e) => this.EvtCutOutsChanged?.Invoke(this, e);
                    this.checks[id] = check;
                    this.plots[id] = plot;
                    this.table.RowStyles.Add(new RowStyle(SizeType.Percent, 100f / value.Length));
                    this.table.Controls.Add(check, 0, i);
                    this.table.Controls.Add(plot, 1, i);
                }
            }
        }

        /// <summary>The displayed channel, shown as label.</summary>
        public int ChannelID
        {
            set { this.labelChannel.Text = "Channel " + value; }
        }

        public void SetTick(long tick)
        {
            this.tick = tick;
            this.plots.Values.ToList().ForEach(p => p.SetTick(tick));
        }

        public void SetSignal(double conversionFactor)
        {
            this.factor = conversionFactor;
            this.plots.Values.ToList().ForEach(p => p.SetSignal(conversionFactor));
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

        public void SetSelected(int recID, bool selected)
        {
            CheckBox check;
            if (this.checks.TryGetValue(recID, out check))
            {
                check.Checked = selected;
            }
        }

        public void SetSelected(int[] recIDs, bool selected)
        {
            foreach (int recID in recIDs)
            {
                this.SetSelected(recID, selected);
            }
        }

        /// <summary>X range of all rows in µs.</summary>
        public long XMin
        {
            set
            {
                this.xMin = value;
                this.plots.Values.ToList().ForEach(p => p.XMin = value);
            }
        }

        public long XSpan
        {
            set
            {
                this.xSpan = value;
                this.plots.Values.ToList().ForEach(p => p.XSpan = value);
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
