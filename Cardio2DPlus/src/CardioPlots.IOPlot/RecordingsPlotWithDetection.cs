using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace CardioPlots.IOPlot
{
    /// <summary>
    /// One row per recording: a check box, the dose and number of beats, and the average beat with
    /// its T marker, which the user can drag.
    /// </summary>
    public class RecordingsPlotWithDetection : RecordingRows<RecordingsPlotWithDetection.RowPlot>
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
        /// A row's plot: the average (X in ms) with the T marker as X cursor, and the row's info label.
        /// </summary>
        public class RowPlot : PanelIocomp
        {
            public readonly Label Info = new Label { Dock = DockStyle.Fill, TextAlign = ContentAlignment.MiddleLeft };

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

        public RecordingsPlotWithDetection() : base(70, 90)
        {
        }

        protected override RowPlot NewRow(int id, int row, CheckBox check)
        {
            check.Click += (s, e) =>
            {
                if (this.Notify)
                {
                    this.EvtRecordingSelectionChanged?.Invoke(this, new RecordingsSelectionChangedEventArgs());
                }
            };
            RowPlot plot = new RowPlot();
            plot.EvtCursorXChangedFinished += (s, e) =>
            {
                if (this.Notify)
                {
                    this.EvtQTIntervalManuallyChanged?.Invoke(this, new QTIntervalManuallyChangedEventArgs(id, (long)Math.Round(e.X)));
                }
            };
            this.table.Controls.Add(plot.Info, 1, row);
            return plot;
        }

        /// <summary>False suppresses both events.</summary>
        public bool Notify { get; set; } = true;

        /// <summary>µs per sample.</summary>
        public long Tick
        {
            get { return this.tick; }
            set { this.SetTick(value); }
        }

        public double ConversionFactor
        {
            get { return this.conversionFactor; }
            set { this.SetSignal(value); }
        }

        public void EnableRecording(int id, bool enable)
        {
            if (this.plots.ContainsKey(id))
            {
                this.checks[id].Enabled = enable;
                this.plots[id].Info.Enabled = enable;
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
            return this.RecordingIDs.Where(id => this.checks.ContainsKey(id) && this.checks[id].Checked).ToArray();
        }

        /// <summary>Shows dose and number of beats averaged in the row.</summary>
        public void SetRecordingInfo(int id, string dose, int samples)
        {
            if (this.plots.ContainsKey(id))
            {
                this.plots[id].Info.Text = dose + Environment.NewLine + "n = " + samples;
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
                this.plots[id].Info.Text = "";
            }
        }
    }
}
