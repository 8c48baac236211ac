namespace Branelor.DataStream
{
    /// <summary>
    /// an analog channel
    /// </summary>
    public class InfoChannel : InfoBaseAnalog
    {
        /// <summary>
        /// physical value = raw value × ConversionFactor
        /// </summary>
        public double ConversionFactor { get; set; }

        public int ElectrodeGroup { get; set; }
    }
}
