using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace CardioPlots
{
    /// <summary>
    /// Base of the plot panels: a panel that fills its parent and holds tool strips.
    /// </summary>
    public class PanelToolStrip : Panel
    {
        protected static readonly Size defaultComboboxSize = new Size(100, 23);

        private readonly List<ToolStrip> toolStrips = new List<ToolStrip>();

        public PanelToolStrip()
        {
            this.Dock = DockStyle.Fill;
        }

        /// <summary>
        /// Adds a tool strip docked at dock and returns its index.
        /// </summary>
        protected int AddToolStrip(DockStyle dock, bool visible)
        {
            ToolStrip toolStrip = new ToolStrip();
            toolStrip.Dock = dock;
            toolStrip.GripStyle = ToolStripGripStyle.Hidden;
            // Items wrap onto a second row rather than into the overflow menu, which Mono leaves open.
            toolStrip.LayoutStyle = ToolStripLayoutStyle.Flow;
            toolStrip.Visible = visible;
            this.toolStrips.Add(toolStrip);
            this.Controls.Add(toolStrip);
            return this.toolStrips.Count - 1;
        }

        /// <summary>
        /// Adds item to tool strip strip; a width or height of 0 keeps the item's own size.
        /// </summary>
        protected void AddToolStripItem(int strip, ToolStripItem item, int width, int height)
        {
            if (width > 0 || height > 0)
            {
                item.AutoSize = false;
                item.Size = new Size(width > 0 ? width : item.Width, height > 0 ? height : item.Height);
            }
            this.toolStrips[strip].Items.Add(item);
        }

        protected void AddToolStripItem(int strip, ToolStripItem item, Size size)
        {
            this.AddToolStripItem(strip, item, size.Width, size.Height);
        }

        /// <summary>
        /// Shows or hides the tool strips.
        /// </summary>
        public void ToolStripVisible(bool visible)
        {
            foreach (ToolStrip toolStrip in this.toolStrips)
            {
                toolStrip.Visible = visible;
            }
        }
    }
}
