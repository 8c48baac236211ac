using System.Collections.Generic;

namespace Branelor.DataStream
{
    /// <summary>
    /// one segment: samples per channel from one trigger
    /// </summary>
    public class DataSegment<T>
    {
        public DataSegment(int id, long timeStamp, bool last, Dictionary<int, T[]> data, int tag)
        {
            ID = id;
            TimeStamp = timeStamp;
            Last = last;
            Data = data;
            Tag = tag;
        }

        public int ID { get; }

        public long TimeStamp { get; }

        /// <summary>
        /// the final segment of the entity
        /// </summary>
        public bool Last { get; }

        public Dictionary<int, T[]> Data { get; }

        public int Tag { get; }
    }
}
