using System.Collections.Generic;

namespace Branelor.DataStream
{
    /// <summary>
    /// a frame of sensors, sampled as a whole
    /// </summary>
    public class InfoFrame : InfoBaseAnalog
    {
        public FrameRect ReferenceFrame { get; set; } = new FrameRect();

        public FrameRect Frame { get; set; } = new FrameRect();

        public List<Location> SelectedSensors { get; } = new List<Location>();

        /// <summary>
        /// conversion factor per sensor (x, y) of Frame
        /// </summary>
        public Dictionary<(int x, int y), double> SensorConversionFactors { get; } = new Dictionary<(int x, int y), double>();

        public List<Location> GetSelectedSensors()
        {
            return new List<Location>(SelectedSensors);
        }

        public double GetSensorConversionFactor(int x, int y)
        {
            return SensorConversionFactors[(x, y)];
        }
    }
}
