/*
 * Draws each electrode as a circle in a columns × rows grid and turns mouse clicks on those
 * circles into two events. SetGridLayout empties the grid, so channels are added with AddChannel
 * after it. Each channel keeps its place, name, cluster and flags in one dictionary that painting,
 * hit testing and the context menu all read. A left click marks the electrode as shown and raises
 * EvtShowChannelData. A right click builds a menu whose items call Select, which updates the
 * channel, repaints and raises EvtSelectChannel.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace CardioPlots.MEA
{
    /// <summary>
    /// The electrodes of the MEA as a grid. A left click shows an electrode's data; the right-click
    /// menu switches its processing on or off and moves it to another cluster.
    /// </summary>
    public class PanelMEAControl : PanelToolStrip
    {
        public delegate void ShowChannelDataEventHandler(object sender, ShowChannelDataEventArgs e);
        public class ShowChannelDataEventArgs : EventArgs
        {
            public ShowChannelDataEventArgs(int chID)
            {
                this.ChID = chID;
            }
            public int ChID { get; }
        }
        /// <summary>Raised when the user picks the electrode to display.</summary>
        public event ShowChannelDataEventHandler EvtShowChannelData;

        public delegate void SelectChannelEventHandler(object sender, SelectChannelEventArgs e);
        public class SelectChannelEventArgs : EventArgs
        {
            public SelectChannelEventArgs(int chID, bool selected, int cluster)
            {
                this.ChID = chID;
                this.Selected = selected;
                this.Cluster = cluster;
            }
            public int ChID { get; }
            /// <summary>Process the channel's data.</summary>
            public bool Selected { get; }
            public int Cluster { get; }
        }
        /// <summary>Raised when the user switches processing or the cluster of an electrode.</summary>
        public event SelectChannelEventHandler EvtSelectChannel;

        /// <summary>
        /// Per-electrode state keyed by channel ID. Enabled starts true, so a newly added channel
        /// is drawn in colour and answers clicks until EnableChannel turns it off.
        /// </summary>
        private class Channel
        {
            public string Name;
            public int Column, Row, Cluster;
            public bool Process, Enabled = true;
        }

        /// <summary>
        /// Fill colour per cluster for processed channels. Clusters beyond the eighth wrap round,
        /// e.g. cluster 9 takes index 1.
        /// </summary>
        private static readonly Color[] clusterColors = { Color.LightGreen, Color.LightSkyBlue, Color.Khaki, Color.LightPink, Color.Plum, Color.PeachPuff, Color.Aquamarine, Color.Wheat };
        private static readonly StringFormat center = new StringFormat { Alignment = StringAlignment.Center, LineAlignment = StringAlignment.Center };
        private readonly GridView grid = new GridView();
        private readonly Dictionary<int, Channel> channels = new Dictionary<int, Channel>();
        /// <summary>
        /// Channel ID drawn with the thick black border; -1 after construction.
        /// </summary>
        private int shown = -1;
        /// <summary>
        /// One menu is reused for every right-click, and its items are rebuilt each time so they
        /// reflect the clicked channel.
        /// </summary>
        private readonly ContextMenuStrip menu = new ContextMenuStrip();

        public PanelMEAControl(PropertyPanelMEAControl prop)
        {
            this.grid.Paint += (s, e) => this.PaintGrid(e.Graphics);
            this.grid.MouseDown += (s, e) => this.GridMouseDown(e);
            this.Controls.Add(this.grid);
            // A width and height of 0 keep the Start button's own size.
            this.AddToolStripItem(this.AddToolStrip(DockStyle.Top, true), this.ButtonStartPause, 0, 0);
        }

        public ToolStripButton ButtonStartPause { get; } = new ToolStripButton("Start");

        /// <summary>Resets the grid to columns × rows without channels.</summary>
        public void SetGridLayout(int columns, int rows)
        {
            this.grid.Columns = columns;
            this.grid.Rows = rows;
            // Channels refer to cells of the old layout, so all are dropped and callers re-add
            // them with AddChannel.
            this.channels.Clear();
            this.grid.Invalidate();
        }

        /// <summary>Adds an electrode at 0-based column and row.</summary>
        public void AddChannel(int chID, string name, int column, int row, bool processData, int clusterID)
        {
            // An existing ID is replaced, which also sets Enabled back to true.
            this.channels[chID] = new Channel { Name = name, Column = column, Row = row, Process = processData, Cluster = clusterID };
            this.grid.Invalidate();
        }

        public void EnableChannel(int chID, bool enable)
        {
            // Unknown IDs are ignored.
            if (this.channels.ContainsKey(chID))
            {
                this.channels[chID].Enabled = enable;
                this.grid.Invalidate();
            }
        }

        /// <summary>Marks the displayed electrode, -1 for none; raises nothing.</summary>
        public int ShowChannelDataChID
        {
            set
            {
                this.shown = value;
                this.grid.Invalidate();
            }
        }

        private RectangleF CellOf(Channel channel)
        {
            // Shrinking by 2 px per side turns, say, a 40 × 40 cell into 36 × 36. Painting and hit
            // testing both use this rectangle, so a click counts only inside the drawn circle's
            // bounds.
            RectangleF r = this.grid.Cell(channel.Column, channel.Row);
            r.Inflate(-2, -2);
            return r;
        }

        private void GridMouseDown(MouseEventArgs e)
        {
            // Disabled channels never match. With no match, FirstOrDefault yields a pair whose
            // Value is null, which the next check catches.
            KeyValuePair<int, Channel> hit = this.channels.FirstOrDefault(c => c.Value.Enabled && this.CellOf(c.Value).Contains(e.Location));
            if (hit.Value == null)
            {
                return;
            }
            int id = hit.Key;
            Channel channel = hit.Value;
            if (e.Button == MouseButtons.Left)
            {
                // The mark is set before the event, so the panel shows the pick even when no
                // handler is attached.
                this.ShowChannelDataChID = id;
                this.EvtShowChannelData?.Invoke(this, new ShowChannelDataEventArgs(id));
            }
            else if (e.Button == MouseButtons.Right)
            {
                this.menu.Items.Clear();
                // The handler reads channel.Process when clicked, so it toggles whatever the state
                // is at that moment and keeps the current cluster.
                ToolStripMenuItem process = new ToolStripMenuItem("Process Data", null, (s, a) => this.Select(id, !channel.Process, channel.Cluster));
                process.Checked = channel.Process;
                ToolStripMenuItem cluster = new ToolStripMenuItem("Cluster");
                List<int> clusters = this.channels.Values.Select(c => c.Cluster).Distinct().OrderBy(c => c).ToList();
                // The list is never empty, because the clicked channel supplies its own cluster.
                // One more than the highest lets the user open a new cluster, e.g. clusters 0 and
                // 2 give menu items 0, 2 and 3.
                clusters.Add(clusters.Max() + 1);
                foreach (int c in clusters)
                {
                    // Each item captures its own c, so picking it moves the channel to that
                    // cluster without changing its processing flag.
                    ToolStripMenuItem item = new ToolStripMenuItem(c.ToString(), null, (s, a) => this.Select(id, channel.Process, c));
                    item.Checked = c == channel.Cluster;
                    cluster.DropDownItems.Add(item);
                }
                this.menu.Items.Add(process);
                this.menu.Items.Add(cluster);
                this.menu.Show(this.grid, e.Location);
            }
        }

        private void Select(int id, bool process, int cluster)
        {
            // Local state changes before the event, so a handler that reads or repaints the panel
            // sees the new values.
            this.channels[id].Process = process;
            this.channels[id].Cluster = cluster;
            this.grid.Invalidate();
            this.EvtSelectChannel?.Invoke(this, new SelectChannelEventArgs(id, process, cluster));
        }

        private void PaintGrid(Graphics g)
        {
            foreach (KeyValuePair<int, Channel> c in this.channels)
            {
                RectangleF r = this.CellOf(c.Value);
                // Disabled wins over everything and is grey. Otherwise processed channels take
                // their cluster colour and unprocessed ones stay white.
                Color fill = !c.Value.Enabled ? Color.LightGray : (c.Value.Process ? clusterColors[Math.Abs(c.Value.Cluster) % clusterColors.Length] : Color.White);
                // The shown channel gets a 3 px black outline, all others a 1 px grey one.
                using (Brush brush = new SolidBrush(fill))
                using (Pen pen = new Pen(c.Key == this.shown ? Color.Black : Color.Gray, c.Key == this.shown ? 3 : 1))
                {
                    g.FillEllipse(brush, r);
                    g.DrawEllipse(pen, r.X, r.Y, r.Width, r.Height);
                }
                // The name is centred in the circle and greyed for disabled channels.
                g.DrawString(c.Value.Name, this.Font, c.Value.Enabled ? Brushes.Black : Brushes.Gray, r, center);
            }
        }
    }
}
