namespace CardioPlots.MEA
{
    /// <summary>
    /// Settings of PanelColorMap.
    /// </summary>
    public class PropertyPanelColorMap
    {
    }
}
