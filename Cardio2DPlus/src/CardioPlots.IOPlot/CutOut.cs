namespace CardioPlots.IOPlot
{
    /// <summary>
    /// One interval cut out of a recording, in seconds (the plots' X values are µs).
    /// </summary>
    public class CutOut
    {
        public CutOut(double from, double to)
        {
            this.From = from;
            this.To = to;
        }

        /// <summary>Start in s.</summary>
        public double From { get; }

        /// <summary>End in s.</summary>
        public double To { get; }
    }
}
