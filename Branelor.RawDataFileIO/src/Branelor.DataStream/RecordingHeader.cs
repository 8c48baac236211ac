using System;
using System.Collections.Generic;

namespace Branelor.DataStream
{
    /// <summary>
    /// header of a recording: its streams and the file entity IDs of their entities
    /// </summary>
    public class RecordingHeader
    {
        public int RecordingID { get; set; }

        public string RecordingType { get; set; } = "";

        public long TimeStamp { get; set; }

        /// <summary>
        /// µs
        /// </summary>
        public long Duration { get; set; }

        public string Label { get; set; } = "";

        public string Comment { get; set; } = "";

        public Dictionary<Guid, InfoStream<InfoFrame, string>> FrameStreams { get; } = new Dictionary<Guid, InfoStream<InfoFrame, string>>();

        public Dictionary<Guid, InfoStreamAnalog> AnalogStreams { get; } = new Dictionary<Guid, InfoStreamAnalog>();

        public Dictionary<Guid, InfoStream<InfoEvent, string>> EventStreams { get; } = new Dictionary<Guid, InfoStream<InfoEvent, string>>();

        public Dictionary<Guid, InfoStream<InfoSegment, string>> SegmentStreams { get; } = new Dictionary<Guid, InfoStream<InfoSegment, string>>();

        public Dictionary<Guid, InfoStream<InfoTimeStamp, string>> TimeStampStreams { get; } = new Dictionary<Guid, InfoStream<InfoTimeStamp, string>>();

        /// <summary>
        /// stream → entity ID → entity ID in the file, unique in the recording
        /// </summary>
        public Dictionary<Guid, Dictionary<int, int>> entityIdToInt = new Dictionary<Guid, Dictionary<int, int>>();

        /// <summary>
        /// file entity ID → items written (samples for analog, stamps for time stamps, blocks otherwise)
        /// </summary>
        public Dictionary<int, long> entityItemCount = new Dictionary<int, long>();

        public void AddAnalogStream(Guid stream, Guid sourceStream, enAnalogSubType subType, string label)
        {
            AnalogStreams.Add(stream, new InfoStreamAnalog { Stream = stream, SourceStream = sourceStream, DataSubType = subType, Label = label });
        }

        /// <summary>
        /// adds a channel to an analog stream and gives it the next file entity ID
        /// </summary>
        public void AddAnalogStreamChannel(Guid stream, InfoChannel channel)
        {
            AnalogStreams[stream].Entities.Add(channel);
            AddEntity(stream, channel.ID, entityItemCount.Count);
        }

        internal void AddEntity(Guid stream, int id, int entityID)
        {
            if (!entityIdToInt.ContainsKey(stream))
                entityIdToInt.Add(stream, new Dictionary<int, int>());
            entityIdToInt[stream].Add(id, entityID);
            entityItemCount.Add(entityID, 0);
        }

        public enStreamType GetStreamType(Guid stream)
        {
            if (AnalogStreams.ContainsKey(stream))
                return enStreamType.Analog;
            if (FrameStreams.ContainsKey(stream))
                return enStreamType.Frame;
            if (EventStreams.ContainsKey(stream))
                return enStreamType.Event;
            if (SegmentStreams.ContainsKey(stream))
                return enStreamType.Segment;
            if (TimeStampStreams.ContainsKey(stream))
                return enStreamType.Timestamp;
            return enStreamType.Unknown;
        }
    }
}
