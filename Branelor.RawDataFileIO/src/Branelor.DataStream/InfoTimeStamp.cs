using System.Collections.Generic;

namespace Branelor.DataStream
{
    /// <summary>
    /// time stamps found on source channels
    /// </summary>
    public class InfoTimeStamp : InfoEntity
    {
        public InfoUnit Unit { get; set; } = new InfoUnit();

        public Dictionary<int, InfoChannel> SourceChannels { get; } = new Dictionary<int, InfoChannel>();
    }
}
