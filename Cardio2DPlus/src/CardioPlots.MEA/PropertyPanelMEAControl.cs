namespace CardioPlots.MEA
{
    /// <summary>
    /// Settings of PanelMEAControl.
    /// </summary>
    public class PropertyPanelMEAControl
    {
    }
}
