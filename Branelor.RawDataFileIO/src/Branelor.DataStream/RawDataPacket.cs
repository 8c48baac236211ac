using System.Collections.Generic;

namespace Branelor.DataStream
{
    /// <summary>
    /// raw data of several entities over one time span
    /// </summary>
    public class RawDataPacket<T>
    {
        public RawDataPacket(long from, long to, Dictionary<int, DataChunk<T>> data)
        {
            From = from;
            To = to;
            Data = data;
        }

        /// <summary>
        /// µs
        /// </summary>
        public long From { get; }

        /// <summary>
        /// µs
        /// </summary>
        public long To { get; }

        /// <summary>
        /// chunks by channel ID (frames: numbered in the order read)
        /// </summary>
        public Dictionary<int, DataChunk<T>> Data { get; }
    }
}
