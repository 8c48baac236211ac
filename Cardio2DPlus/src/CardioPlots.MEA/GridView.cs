using System.Drawing;
using System.Windows.Forms;

namespace CardioPlots.MEA
{
    /// <summary>
    /// The drawing surface of the MEA grids: Columns × Rows cells over the client area less
    /// Padding. The owners draw in Paint and hit-test in the mouse events.
    /// </summary>
    internal class GridView : System.Windows.Forms.Control
    {
        public GridView()
        {
            this.DoubleBuffered = true;
            this.ResizeRedraw = true;
            this.Dock = DockStyle.Fill;
        }

        public int Columns { get; set; } = 1;

        public int Rows { get; set; } = 1;

        /// <summary>The cell at 0-based column and row.</summary>
        public RectangleF Cell(int column, int row)
        {
            Rectangle r = this.ClientRectangle;
            float w = (r.Width - this.Padding.Horizontal) / (float)System.Math.Max(this.Columns, 1);
            float h = (r.Height - this.Padding.Vertical) / (float)System.Math.Max(this.Rows, 1);
            return new RectangleF(this.Padding.Left + column * w, this.Padding.Top + row * h, w, h);
        }
    }
}
