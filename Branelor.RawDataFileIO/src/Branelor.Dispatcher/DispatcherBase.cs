using System;
using System.Collections.Generic;
using Branelor.DataStream;
using Branelor.RawDataFileIO;

namespace Branelor.Dispatcher
{
    /// <summary>
    /// opens a raw data file and replays its recordings as events; the events come from the replay's worker thread
    /// </summary>
    public abstract class DispatcherBase
    {
        #region nested types

        /// <summary>
        /// state of a replay; the spellings of one state are aliases
        /// </summary>
        public enum enState
        {
            NextRecording = 0,
            NewRecording = NextRecording,
            Run = NextRecording,
            NextROI = 1,
            NewROI = NextROI,
            FinishROI = 2,
            /// <summary>
            /// the replay of the recording is over
            /// </summary>
            FinishRecording = 3,
            Finished = FinishRecording,
            Sync = 4
        }

        /// <summary>
        /// a time range of a recording in µs
        /// </summary>
        public class RegionOfInterest
        {
            public long From { get; set; }

            public long To { get; set; }
        }

        public class StateEventArgs : EventArgs
        {
            public StateEventArgs(int recording, enState state)
            {
                Recording = recording;
                State = state;
            }

            /// <summary>
            /// recording ID
            /// </summary>
            public int Recording { get; }

            public enState State { get; }
        }

        #endregion nested types

        #region properties

        public bool IsFileOpen { get; protected set; }

        public FileHeader FileHeader { get; protected set; }

        /// <summary>
        /// headers by recording ID
        /// </summary>
        public Dictionary<int, RecordingHeader> RecordingHeader { get; protected set; } = new Dictionary<int, RecordingHeader>();

        public int Recording { get; protected set; } = -1;

        public int Recordings { get; protected set; } = -1;

        #endregion properties

        #region events

        public event EventHandler<StateEventArgs> EvtState;

        public event Action<Guid, RawDataPacket<int>> EvtRawDataInt32;

        public event Action<Guid, RawDataPacket<short>> EvtRawDataInt16;

        /// <summary>
        /// stream, from, to, time stamps by entity
        /// </summary>
        public event Action<Guid, long, long, Dictionary<int, DataTimeStamp>> EvtTimestamps;

        public event Action<Guid, long, long, Dictionary<int, List<DataSegment<int>>>> EvtSegments;

        public event Action<Guid, long, long, Dictionary<int, List<DataEvent<int>>>> EvtDataEvents;

        public event Action<Guid> EvtStreamFinished;

        protected void DispatchEvtState(int recording, enState state) => EvtState?.Invoke(this, new StateEventArgs(recording, state));

        protected void DispatchEvtDataInt32(Guid stream, RawDataPacket<int> packet) => EvtRawDataInt32?.Invoke(stream, packet);

        protected void DispatchEvtDataInt16(Guid stream, RawDataPacket<short> packet) => EvtRawDataInt16?.Invoke(stream, packet);

        protected void DispatchEvtTimestamps(Guid stream, long from, long to, Dictionary<int, DataTimeStamp> data) => EvtTimestamps?.Invoke(stream, from, to, data);

        protected void DispatchEvtSegments(Guid stream, long from, long to, Dictionary<int, List<DataSegment<int>>> data) => EvtSegments?.Invoke(stream, from, to, data);

        protected void DispatchEvtDataEvents(Guid stream, long from, long to, Dictionary<int, List<DataEvent<int>>> data) => EvtDataEvents?.Invoke(stream, from, to, data);

        protected void DispatchEvtStreamFinished(Guid stream) => EvtStreamFinished?.Invoke(stream);

        #endregion events

        /// <summary>
        /// recording IDs in file order
        /// </summary>
        public List<int> GetRecordingIDs()
        {
            return new List<int>(RecordingHeader.Keys);
        }

        /// <summary>
        /// Magic and Version of any file; no exception for a foreign file
        /// </summary>
        public abstract InfoFile GetFileInfo(string fileName);

        /// <summary>
        /// reads the headers; throws ExcFileIO if the file can not be read
        /// </summary>
        public abstract void FileOpen(string fileName);

        public abstract void FileClose();

        public abstract void Replay(int recording, List<(Guid streamID, List<int> entityIDs)> streams);

        public abstract void Replay(int recording, List<(Guid streamID, List<int> entityIDs)> streams, List<RegionOfInterest> rois);

        /// <summary>
        /// replays the whole recording on a worker thread and returns at once
        /// </summary>
        public abstract void Start(int recording, (Guid streamID, List<int> entityIDs) stream);

        public abstract void Start(int recording, (Guid streamID, List<int> entityIDs) stream, List<RegionOfInterest> rois, bool stopBeforeEof);

        public abstract void Start(int recording, List<(Guid streamID, List<int> entityIDs)> streams);

        public abstract void Start(int recording, List<(Guid streamID, List<int> entityIDs)> streams, List<RegionOfInterest> rois, bool stopBeforeEof);

        /// <summary>
        /// ends the replay; it then raises Finished
        /// </summary>
        public abstract void Stop();

        public abstract List<DataEvent<T>> GetEvents<T>(int recording, Guid stream, int id) where T : struct;

        /// <summary>
        /// all raw samples of a channel, under key 0
        /// </summary>
        public abstract Dictionary<long, T[]> GetChannelData<T>(int recording, Guid stream, int id) where T : struct;

        /// <summary>
        /// raw samples of a channel from from (µs) up to, not including, to, under key from
        /// </summary>
        public abstract Dictionary<long, T[]> GetChannelData<T>(int recording, Guid stream, int id, long from, long to) where T : struct;
    }
}
