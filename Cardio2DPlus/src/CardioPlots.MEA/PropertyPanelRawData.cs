using System.Windows.Forms;

namespace CardioPlots.MEA
{
    /// <summary>
    /// Settings of PanelRawData.
    /// </summary>
    public class PropertyPanelRawData
    {
        /// <summary>Shows the Y-range selector in the tool strip.</summary>
        public bool ShowYAxisControl { get; set; }

        /// <summary>Margin around the grid.</summary>
        public Padding ViewPadding { get; set; } = new Padding(0);
    }
}
