namespace Branelor.DataStream
{
    /// <summary>
    /// the time stamps of an entity in a window
    /// </summary>
    public class DataTimeStamp
    {
        public DataTimeStamp(int id, long from, long to, bool last, TimeStamp[] timeStamps)
        {
            ID = id;
            From = from;
            To = to;
            Last = last;
            TimeStamps = timeStamps;
        }

        public int ID { get; }

        public long From { get; }

        public long To { get; }

        /// <summary>
        /// no stamp follows the window
        /// </summary>
        public bool Last { get; }

        public TimeStamp[] TimeStamps { get; }
    }
}
