/*
 * Shows one small trace per channel in a columns × rows grid and lets the user select cells with
 * the left mouse button. Each channel holds its samples in its own TraceData, and
 * NewRawDataSegment replaces them, anchored at the current XMin. Every paint decimates them with
 * the shared tick, conversion factor and X window, passing the cell width in pixels. The Y range
 * comes from the tool-strip combo box or, at 0, from each cell's own data. Selection changes go
 * through SetSelected, which raises EvtChannelClicked for user clicks and outside calls alike.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using CardioPlots.IOPlot;

namespace CardioPlots.MEA
{
    /// <summary>
    /// A small raw trace per electrode, laid out as the MEA, all over one X range (µs). Clicking a
    /// cell selects or deselects it.
    /// </summary>
    public class PanelRawData : PanelToolStrip
    {
        public enum enState { Running, Stopped }

        public delegate void ChannelClickedEventHandler(object sender, ChannelClickedEventArgs e);
        public class ChannelClickedEventArgs : EventArgs
        {
            public ChannelClickedEventArgs(int chID, enState state)
            {
                this.ChID = chID;
                this.State = state;
            }
            public int ChID { get; }
            /// <summary>Running: the channel is now selected; Stopped: deselected.</summary>
            public enState State { get; }
        }
        public event ChannelClickedEventHandler EvtChannelClicked;

        /// <summary>
        /// Per-cell state. Data is created with the channel and afterwards only cleared and
        /// refilled, never swapped.
        /// </summary>
        private class Channel
        {
            public string Name;
            public int Column, Row;
            public bool Selected;
            public readonly TraceData Data = new TraceData();
        }

        private readonly GridView grid = new GridView();
        private readonly Dictionary<int, Channel> channels = new Dictionary<int, Channel>();
        /// <summary>
        /// Sample interval in µs, passed to Decimate together with factor on every paint.
        /// </summary>
        private long tick = 1;
        private double factor = 1;
        /// <summary>
        /// Visible X window in µs, from xMin to xMin + xSpan; by default the first second.
        /// </summary>
        private long xMin = 0, xSpan = 1000000;
        /// <summary>Half the Y range shown; 0 fits each cell to its data.</summary>
        private long yHalfRange = 0;

        public PanelRawData(PropertyPanelRawData prop)
        {
            this.grid.Padding = prop.ViewPadding;
            this.grid.Paint += (s, e) => this.PaintGrid(e.Graphics);
            this.grid.MouseDown += (s, e) => this.GridMouseDown(e);
            this.Controls.Add(this.grid);
            ToolStripComboBox comboY = new ToolStripComboBox();
            comboY.DropDownStyle = ComboBoxStyle.DropDownList;
            comboY.ToolTipText = "Y range";
            comboY.Items.AddRange(PanelIocomp.yItems);
            // The index is set before the handler is attached, so this initial choice does not run
            // it and yHalfRange stays 0 until the user picks an item.
            comboY.SelectedIndex = 0;
            comboY.SelectedIndexChanged += (s, e) =>
            {
                this.yHalfRange = PanelIocomp.HalfRange(comboY.SelectedItem.ToString());
                this.grid.Invalidate();
            };
            // The strip stays hidden unless the settings ask for the Y-range selector.
            this.AddToolStripItem(this.AddToolStrip(DockStyle.Top, prop.ShowYAxisControl), comboY, defaultComboboxSize);
        }

        /// <summary>Several cells can be selected at once.</summary>
        public bool MultibleSelection { get; set; }

        /// <summary>Resets the grid to columns × rows without channels.</summary>
        public void SetGridLayout(int columns, int rows)
        {
            this.grid.Columns = columns;
            this.grid.Rows = rows;
            // Old channels belong to the previous layout and are dropped; callers re-add them.
            this.channels.Clear();
            this.grid.Invalidate();
        }

        /// <summary>Adds a channel at 0-based column and row.</summary>
        public void AddChannel(int chID, string name, int column, int row)
        {
            // Re-adding an ID replaces the channel and discards its data and selection.
            this.channels[chID] = new Channel { Name = name, Column = column, Row = row };
            this.grid.Invalidate();
        }

        /// <summary>µs per sample.</summary>
        public void SetTick(long tick)
        {
            this.tick = tick;
            this.grid.Invalidate();
        }

        public void SetSignal(double conversionFactor)
        {
            this.factor = conversionFactor;
            this.grid.Invalidate();
        }

        /// <summary>Selects or deselects the cell and raises EvtChannelClicked with the new state.</summary>
        public void SetSelected(int chID, bool selected)
        {
            Channel channel;
            // Unknown IDs are ignored. For known ones the event fires even if the state did not
            // change.
            if (this.channels.TryGetValue(chID, out channel))
            {
                channel.Selected = selected;
                this.grid.Invalidate();
                this.EvtChannelClicked?.Invoke(this, new ChannelClickedEventArgs(chID, selected ? enState.Running : enState.Stopped));
            }
        }

        /// <summary>X range in µs; the first sample of each segment sits at XMin.</summary>
        public long XMin
        {
            get { return this.xMin; }
            set
            {
                this.xMin = value;
                this.grid.Invalidate();
            }
        }

        public long XSpan
        {
            get { return this.xSpan; }
            set
            {
                this.xSpan = value;
                this.grid.Invalidate();
            }
        }

        /// <summary>Replaces the channel's samples; sample 0 sits at XMin.</summary>
        public void NewRawDataSegment(int chID, int[] data)
        {
            this.SetData(chID, data);
        }

        public void NewRawDataSegment(int chID, long[] data)
        {
            this.SetData(chID, data);
        }

        private void SetData(int chID, Array data)
        {
            Channel channel;
            // Null data and unknown channels leave everything as it was. Otherwise the old samples
            // are dropped and the new ones are placed at XMin as it is at this call.
            if (data != null && this.channels.TryGetValue(chID, out channel))
            {
                channel.Data.Clear();
                channel.Data.AddSegment(this.xMin, data);
                this.grid.Invalidate();
            }
        }

        public void ClearData()
        {
            foreach (Channel channel in this.channels.Values)
            {
                channel.Data.Clear();
            }
            this.grid.Invalidate();
        }

        public void ClearData(int chID)
        {
            if (this.channels.ContainsKey(chID))
            {
                this.channels[chID].Data.Clear();
                this.grid.Invalidate();
            }
        }

        private void GridMouseDown(MouseEventArgs e)
        {
            // A click outside every cell gives -1. The hit test uses the full cell, while painting
            // shrinks it by 1 px.
            int id = this.channels.Where(c => this.grid.Cell(c.Value.Column, c.Value.Row).Contains(e.Location)).Select(c => c.Key).DefaultIfEmpty(-1).First();
            if (e.Button != MouseButtons.Left || id == -1)
            {
                return;
            }
            // Clicking a selected cell deselects it; clicking an unselected one selects it.
            bool select = !this.channels[id].Selected;
            // In single-selection mode every other selected cell is deselected first, so handlers
            // get the Stopped events before the Running one.
            if (select && !this.MultibleSelection)
            {
                foreach (int other in this.channels.Where(c => c.Value.Selected).Select(c => c.Key).ToList())
                {
                    this.SetSelected(other, false);
                }
            }
            this.SetSelected(id, select);
        }

        private void PaintGrid(Graphics g)
        {
            foreach (Channel channel in this.channels.Values)
            {
                RectangleF r = this.grid.Cell(channel.Column, channel.Row);
                // The 1 px inset keeps the borders of neighbouring cells from overlapping.
                r.Inflate(-1, -1);
                using (Pen pen = new Pen(channel.Selected ? Color.Blue : Color.LightGray, channel.Selected ? 2 : 1))
                {
                    g.DrawRectangle(pen, r.X, r.Y, r.Width, r.Height);
                }
                g.DrawString(channel.Name, this.Font, Brushes.Gray, r.Location);
                // Points cover the window xMin to xMin + xSpan. The cell width in whole pixels,
                // never below 1, is passed as the last argument.
                List<(double X, double Y)> points = channel.Data.Decimate(this.tick, this.factor, this.xMin, this.xMin + this.xSpan, Math.Max((int)r.Width, 1));
                // DrawLines needs at least two points, and a cell under 2 px leaves no room to
                // draw.
                if (points.Count < 2 || r.Width < 2 || r.Height < 2)
                {
                    continue;
                }
                // A fixed range is symmetric around zero; otherwise the cell fits its own minimum
                // and maximum.
                double min = this.yHalfRange > 0 ? -this.yHalfRange : points.Min(p => p.Y);
                double max = this.yHalfRange > 0 ? this.yHalfRange : points.Max(p => p.Y);
                // Example: half range 100 and cell height 50 give min -100, max 100 and yScale
                // 0.25, so Y 0 lands 25 px above the bottom, mid-cell. Flat data in fit mode gives
                // max = min and yScale 0, and the extra r.Height/2 term then draws it through the
                // middle.
                double yScale = max > min ? r.Height / (max - min) : 0;
                // X maps linearly into the cell, so p.X = xMin + xSpan/2 lands at the horizontal
                // centre. Y is clamped to the cell, so out-of-range samples run along its top or
                // bottom edge.
                PointF[] line = points.Select(p => new PointF(
                    r.X + (float)((p.X - this.xMin) * r.Width / this.xSpan),
                    (float)Math.Max(r.Top, Math.Min(r.Bottom, r.Bottom - (p.Y - min) * yScale - (yScale == 0 ? r.Height / 2 : 0))))).ToArray();
                // The clip keeps the trace inside its own cell, and ResetClip restores the full
                // area for the next cell.
                g.SetClip(r);
                g.DrawLines(channel.Selected ? Pens.Blue : Pens.Black, line);
                g.ResetClip();
            }
        }
    }
}
