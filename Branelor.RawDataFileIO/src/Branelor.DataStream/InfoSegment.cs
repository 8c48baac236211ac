using System.Collections.Generic;

namespace Branelor.DataStream
{
    /// <summary>
    /// segments cut out of source channels around a trigger
    /// </summary>
    public class InfoSegment : InfoEntity
    {
        public string SegmentType { get; set; } = "";

        /// <summary>
        /// µs before the trigger
        /// </summary>
        public long PreInterval { get; set; }

        /// <summary>
        /// µs after the trigger
        /// </summary>
        public long PostInterval { get; set; }

        public Dictionary<int, InfoChannel> SourceChannels { get; } = new Dictionary<int, InfoChannel>();
    }
}
