using System.Collections.Generic;

namespace CardioPlots.IOPlot
{
    /// <summary>
    /// Settings of a parameter plot with its selectable parameters.
    /// </summary>
    public class PropertyPlotOfflineParameter : PropertyPlot
    {
        /// <summary>Y values are multiplied by this when they are added. The default shows µs
        /// latencies in ms.</summary>
        public double PlotAxisYUnitFactor { get; set; } = 0.001;

        /// <summary>Items of the parameter selector.</summary>
        public List<string> PlotParameter { get; set; } = new List<string>();

        /// <summary>The selected item; the plot writes the user's choice here before it raises
        /// SelectionChanged.</summary>
        public string SelectedPlotParameter { get; set; }
    }
}
