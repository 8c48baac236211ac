namespace Branelor.DataStream
{
    /// <summary>
    /// one block of samples of an entity
    /// </summary>
    public class DataChunk<T>
    {
        public DataChunk(int id, long timeStamp, bool last, T[] data)
        {
            ID = id;
            TimeStamp = timeStamp;
            Last = last;
            Data = data;
        }

        public int ID { get; }

        /// <summary>
        /// µs of Data[0]
        /// </summary>
        public long TimeStamp { get; }

        /// <summary>
        /// no further block of this entity follows
        /// </summary>
        public bool Last { get; private set; }

        public T[] Data { get; }

        public void SetLast()
        {
            Last = true;
        }
    }
}
