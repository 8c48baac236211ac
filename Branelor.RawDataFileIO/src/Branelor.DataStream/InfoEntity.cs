namespace Branelor.DataStream
{
    /// <summary>
    /// an entity of a stream (channel, frame, event, segment or time stamp)
    /// </summary>
    public abstract class InfoEntity
    {
        /// <summary>
        /// ID within the stream
        /// </summary>
        public int ID { get; set; }

        public int GroupID { get; set; }

        public string Label { get; set; } = "";
    }
}
