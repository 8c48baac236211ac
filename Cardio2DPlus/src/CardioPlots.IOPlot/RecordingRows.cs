using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace CardioPlots.IOPlot
{
    /// <summary>
    /// One row per recording: a check box in the first column and the recording's plot in the last,
    /// both built anew when RecordingIDs is set. Tick, conversion factor and X range reach every row.
    /// </summary>
    public abstract class RecordingRows<TPlot> : PanelToolStrip where TPlot : PanelIocomp
    {
        protected readonly TableLayoutPanel table = new TableLayoutPanel();
        protected readonly Dictionary<int, CheckBox> checks = new Dictionary<int, CheckBox>();
        protected readonly Dictionary<int, TPlot> plots = new Dictionary<int, TPlot>();
        private int[] recordingIDs = new int[0];
        protected long tick = 1;
        protected double conversionFactor = 1;
        private long xMin = 0, xSpan = 1000000;

        /// <summary>The widths of the columns before the plot's, which takes the rest.</summary>
        protected RecordingRows(params float[] columnWidths)
        {
            this.table.Dock = DockStyle.Fill;
            this.table.ColumnCount = columnWidths.Length + 1;
            foreach (float width in columnWidths)
            {
                this.table.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, width));
            }
            this.table.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100));
            this.Controls.Add(this.table);
        }

        /// <summary>
        /// Makes the plot of recording id and wires it and its check box; what stands between them
        /// goes into the table's row itself.
        /// </summary>
        protected abstract TPlot NewRow(int id, int row, CheckBox check);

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
                    this.table.RowStyles.Add(new RowStyle(SizeType.Percent, 100f / value.Length));
                    this.table.Controls.Add(check, 0, i);
                    TPlot plot = this.NewRow(id, i, check);
                    plot.SetTick(this.tick);
                    plot.SetSignal(this.conversionFactor);
                    plot.XMin = this.xMin;
                    plot.XSpan = this.xSpan;
                    this.checks[id] = check;
                    this.plots[id] = plot;
                    this.table.Controls.Add(plot, this.table.ColumnCount - 1, i);
                }
            }
        }

        /// <summary>µs per sample.</summary>
        public void SetTick(long tick)
        {
            this.tick = tick;
            this.plots.Values.ToList().ForEach(p => p.SetTick(tick));
        }

        public void SetSignal(double conversionFactor)
        {
            this.conversionFactor = conversionFactor;
            this.plots.Values.ToList().ForEach(p => p.SetSignal(conversionFactor));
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
    }
}
