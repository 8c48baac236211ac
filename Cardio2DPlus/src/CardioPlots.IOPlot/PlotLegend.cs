/*
 * Wraps a ZedGraph legend so callers can show or hide it; setting Visible also redraws the control
 * that owns it.
 */
namespace CardioPlots.IOPlot
{
    /// <summary>
    /// The legend of a plot (the trace names and colours).
    /// </summary>
    public class PlotLegend
    {
        private readonly ZedGraph.Legend legend;
        private readonly System.Windows.Forms.Control graph;

        internal PlotLegend(ZedGraph.Legend legend, System.Windows.Forms.Control graph)
        {
            this.legend = legend;
            this.graph = graph;
        }

        public bool Visible
        {
            get { return this.legend.IsVisible; }
            set
            {
                this.legend.IsVisible = value;
                // Without Invalidate the change shows only at the control's next repaint.
                this.graph.Invalidate();
            }
        }
    }
}
