using System.Collections.Generic;

namespace Branelor.DataStream
{
    /// <summary>
    /// an event detected on source channels
    /// </summary>
    public class InfoEvent : InfoEntity
    {
        public enRawDataType RawDataType { get; set; }

        public Dictionary<int, InfoChannel> SourceChannels { get; } = new Dictionary<int, InfoChannel>();
    }
}
