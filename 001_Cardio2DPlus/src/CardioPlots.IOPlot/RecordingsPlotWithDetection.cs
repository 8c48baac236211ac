using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace CardioPlots.IOPlot
{
    /// <summary>
    /// One row per recording: a check box, the dose and number of beats, and the average beat with
    /// its T marker, which the user can drag.
    /// </summary>
    public class RecordingsPlotWithDetection : PanelToolStrip
    {
        public delegate void QTIntervalManuallyChangedEventHandler(object sender, QTIntervalManuallyChangedEventArgs e);
        public class QTIntervalManuallyChangedEventArgs : EventArgs
        {
            public QTIntervalManuallyChangedEventArgs(int recordingID, long qtInterval)
            {
                this.RecordingID = recordingID;
                this.QTInterval = qtInterval;
            }
            public int RecordingID { get; }
            /// <summary>The dragged T marker in µs from the beat.</summary>
            public long QTInterval { get; }
        }
        /// <summary>Raised on mouse-up after the user dragged a T marker.</summary>
        public event QTIntervalManuallyChangedEventHandler EvtQTIntervalManuallyChanged;

        public delegate void RecordingSelectionChangedEventHandler(object sender, RecordingsSelectionChangedEventArgs e);
        public class RecordingsSelectionChangedEventArgs : EventArgs
        {
        }
        /// <summary>Raised when the user ticks or unticks a row.</summary>
        public event RecordingSelectionChangedEventHandler EvtRecordingSelectionChanged;

        /// <summary>
        /// A row's plot: the average (X in ms) with the T marker as X cursor.
        /// </summary>
        private class RowPlot : PanelIocomp
        {
            public RowPlot() : base(new PropertyPlotRawData { PlotAxisXUnitFactor = 0.001 })
            {
                this.ToolStripVisible(false);
                this.PlotLegend.Visible = false;
                this.LimitMinLower = false;
            }

            public void SetData(int id, long[] mean, long start)
            {
                this.SetSingleTrace(id, "", false, false, false);
                this.AddSegment(id, start, mean);
            }

            public void SetMarker(long? t, bool manual)
            {
                this.showCursorX = t.HasValue;
                this.cursorXColor = manual ? Color.DarkOrange : Color.Red;
                this.SetCursorX(t ?? 0, false);
            }
        }

        private readonly TableLayoutPanel table = new TableLayoutPanel();
        private readonly Dictionary<int, CheckBox> checks = new Dictionary<int, CheckBox>();
        private readonly Dictionary<int, Label> labels = new Dictionary<int, Label>();
        private readonly Dictionary<int, RowPlot> plots = new Dictionary<int, RowPlot>();
        private int[] recordingIDs = new int[0];
        private long tick = 1, xMin = 0, xSpan = 1000000;
        private double conversionFactor = 1;

        public RecordingsPlotWithDetection()
        {
            this.table.Dock = DockStyle.Fill;
            this.table.ColumnCount = 3;
            this.table.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 70));
            this.table.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 90));
            this.table.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100));
            this.Controls.Add(this.table);
        }

        /// <summary>False suppresses both events.</summary>
        public bool Notify { get; set; } = true;

        /// <summary>µs per sample.</summary>
        public long Tick
        {
            get { return this.tick; }
            set
            {
                this.tick = value;
                this.plots.Values.ToList().ForEach(p => p.SetTick(value));
            }
        }

        public double ConversionFactor
        {
            get { return this.conversionFactor; }
            set
            {
                this.conversionFactor = value;
                this.plots.Values.ToList().ForEach(p => p.SetSignal(value));
            }
        }

        /// <summary>X range of all rows in µs.</summary>
        public long XMin
        {
            get { return this.xMin; }
            set
            {
                this.xMin = value;
                this.plots.Values.ToList().ForEach(p => p.XMin = value);
            }
        }

        public long XSpan
        {
            get { return this.xSpan; }
            set
            {
                this.xSpan = value;
                this.plots.Values.ToList().ForEach(p => p.XSpan = value);
            }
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
                this.labels.Clear();
                this.plots.Clear();
                for (int i = 0; i < value.Length; i++)
                {
                    int id = value[i];
                    CheckBox check = new CheckBox();
                    check.Text = "Rec " + id;
                    check.Dock = DockStyle.Fill;
                    check.Click += (s, e) =>
                    {
                        if (this.Notify)
                        {
                            this.EvtRecordingSelectionChanged?.Invoke(this, new RecordingsSelectionChangedEventArgs());
                        }
                    };
                    Label label = new Label();
                    label.Dock = DockStyle.Fill;
                    label.TextAlign = ContentAlignment.MiddleLeft;
                    RowPlot plot = new RowPlot();
                    plot.SetTick(this.tick);
                    plot.SetSignal(this.conversionFactor);
                    plot.XMin = this.xMin;
                    plot.XSpan = this.xSpan;
                    plot.EvtCursorXChangedFinished += (s, e) =>
                    {
                        if (this.Notify)
                        {
                            this.EvtQTIntervalManuallyChanged?.Invoke(this, new QTIntervalManuallyChangedEventArgs(id, (long)Math.Round(e.X)));
                        }
                    };
                    this.checks[id] = check;
                    this.labels[id] = label;
                    this.plots[id] = plot;
                    this.table.RowStyles.Add(new RowStyle(SizeType.Percent, 100f / value.Length));
                    this.table.Controls.Add(check, 0, i);
                    this.table.Controls.Add(label, 1, i);
                    this.table.Controls.Add(plot, 2, i);
                }
            }
        }

        public void SetSelected(int id, bool selected)
        {
            CheckBox check;
            if (this.checks.TryGetValue(id, out check))
            {
                check.Checked = selected;
            }
        }

        public void SetSelected(int[] ids, bool selected)
        {
            foreach (int id in ids)
            {
                this.SetSelected(id, selected);
            }
        }

        public void EnableRecording(int id, bool enable)
        {
            if (this.plots.ContainsKey(id))
            {
                this.checks[id].Enabled = enable;
                this.labels[id].Enabled = enable;
                this.plots[id].Enabled = enable;
            }
        }

        public void EnableRecordings(int[] ids, bool enable)
        {
            foreach (int id in ids)
            {
                this.EnableRecording(id, enable);
            }
        }

        /// <summary>The ticked rows in RecordingIDs order.</summary>
        public int[] GetSelectedRecordingIDs()
        {
            return this.recordingIDs.Where(id => this.checks.ContainsKey(id) && this.checks[id].Checked).ToArray();
        }

        /// <summary>Shows dose and number of beats averaged in the row.</summary>
        public void SetRecordingInfo(int id, string dose, int samples)
        {
            if (this.labels.ContainsKey(id))
            {
                this.labels[id].Text = dose + Environment.NewLine + "n = " + samples;
            }
        }

        /// <summary>The average of recording id; its first sample lies preHBInterval µs before the beat.</summary>
        public void SetData(int id, long[] mean, long preHBInterval)
        {
            if (this.plots.ContainsKey(id) && mean != null)
            {
                this.plots[id].SetData(id, mean, -preHBInterval);
            }
        }

        /// <summary>Puts the T marker at tTimeStamp (µs from the beat), without an event.</summary>
        public void SetQTInterval(int id, long tTimeStamp, bool manuallyChanged)
        {
            if (this.plots.ContainsKey(id))
            {
                this.plots[id].SetMarker(tTimeStamp, manuallyChanged);
            }
        }

        /// <summary>Clears data, markers and infos, keeping the rows.</summary>
        public void ClearDisplays()
        {
            foreach (int id in this.plots.Keys)
            {
                this.plots[id].RemoveTraces();
                this.plots[id].SetMarker(null, false);
                this.labels[id].Text = "";
            }
        }
    }
}
