using System;
using System.Collections.Generic;
using Branelor.DataStream;
using Branelor.RawDataFileIO;

namespace Branelor.Dispatcher
{
    /// <summary>
    /// dispatcher for files prior to version 5. No file of the project describes their layout, so
    /// such a file is refused with ExcFileIO and no file is ever open here.
    /// </summary>
    public class RawDataDispatcher : DispatcherBase
    {
        private const string notSupported = "Files prior to 5.XX are not supported.";

        private readonly Reader reader = new Reader();

        public override InfoFile GetFileInfo(string fileName)
        {
            return reader.GetFileInfo(fileName);
        }

        public override void FileOpen(string fileName)
        {
            throw new ExcFileIO($"File {fileName} not supported. " + notSupported);
        }

        public override void FileClose()
        {
            IsFileOpen = false;
            Recording = -1;
            Recordings = -1;
            FileHeader = null;
            RecordingHeader.Clear();
        }

        // As in Dispatcher, replays are ignored while no file is open, which is always the case here.
        public override void Replay(int recording, List<(Guid streamID, List<int> entityIDs)> streams) { }

        public override void Replay(int recording, List<(Guid streamID, List<int> entityIDs)> streams, List<RegionOfInterest> rois) { }

        public override void Start(int recording, (Guid streamID, List<int> entityIDs) stream) { }

        public override void Start(int recording, (Guid streamID, List<int> entityIDs) stream, List<RegionOfInterest> rois, bool stopBeforeEof) { }

        public override void Start(int recording, List<(Guid streamID, List<int> entityIDs)> streams) { }

        public override void Start(int recording, List<(Guid streamID, List<int> entityIDs)> streams, List<RegionOfInterest> rois, bool stopBeforeEof) { }

        public override void Stop() { }

        public override List<DataEvent<T>> GetEvents<T>(int recording, Guid stream, int id)
        {
            throw new ExcFileIO(notSupported);
        }

        public override Dictionary<long, T[]> GetChannelData<T>(int recording, Guid stream, int id)
        {
            throw new ExcFileIO(notSupported);
        }

        public override Dictionary<long, T[]> GetChannelData<T>(int recording, Guid stream, int id, long from, long to)
        {
            throw new ExcFileIO(notSupported);
        }
    }
}
