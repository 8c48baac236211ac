namespace Branelor.DataStream
{
    /// <summary>
    /// sampled entity: raw samples, their type and sample interval
    /// </summary>
    public abstract class InfoBaseAnalog : InfoEntity
    {
        public enRawDataType RawDataType { get; set; }

        /// <summary>
        /// bytes per sample
        /// </summary>
        public int RawDataBytes => RawDataType == enRawDataType.Int ? 4 : 2;

        /// <summary>
        /// raw value of 0 V for unsigned samples
        /// </summary>
        public int ADZero { get; set; }

        public int ADCBits { get; set; }

        public InfoUnit Unit { get; set; } = new InfoUnit();

        /// <summary>
        /// µs per sample
        /// </summary>
        public long Tick { get; set; }

        public string HighPassFilterType { get; set; } = "";

        public int HighPassFilterOrder { get; set; }

        public double HighPassFilterCutOffFrequency { get; set; }

        public string LowPassFilterType { get; set; } = "";

        public int LowPassFilterOrder { get; set; }

        public double LowPassFilterCutOffFrequency { get; set; }
    }
}
