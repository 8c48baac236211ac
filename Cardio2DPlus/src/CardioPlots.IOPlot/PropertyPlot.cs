using System.Windows.Forms;

namespace CardioPlots.IOPlot
{
    /// <summary>
    /// Settings shared by the plots. The panel keeps the reference and reads it live.
    /// </summary>
    public class PropertyPlot
    {
        /// <summary>Margin around the plot inside the panel.</summary>
        public Padding ViewPadding { get; set; } = new Padding(0);

        /// <summary>Margin around the plot area.</summary>
        public Padding PlotPadding { get; set; } = new Padding(5);

        /// <summary>Axis titles; "" shows none.</summary>
        public string PlotAxisXLabel { get; set; } = "";
        public string PlotAxisYLabel { get; set; } = "";

        /// <summary>X range in µs.</summary>
        public long PlotAxisXMin { get; set; } = 0;
        public long PlotAxisXSpan { get; set; } = 1000000;

        /// <summary>X is shown as µs × this factor; the default shows seconds.</summary>
        public double PlotAxisXUnitFactor { get; set; } = 0.000001;
    }
}
