namespace Branelor.DataStream
{
    /// <summary>
    /// one occurrence of an event
    /// </summary>
    public class DataEvent<T>
    {
        public DataEvent(int id, long timeStamp, long duration, bool last, T[] data)
        {
            ID = id;
            TimeStamp = timeStamp;
            Duration = duration;
            Last = last;
            Data = data;
        }

        public int ID { get; }

        public long TimeStamp { get; }

        public long Duration { get; }

        /// <summary>
        /// the final event of the entity
        /// </summary>
        public bool Last { get; }

        public T[] Data { get; }
    }
}
