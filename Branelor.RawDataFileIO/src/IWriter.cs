/*
 * Declares the write side of the format that Reader parses; each data method addresses an entity
 * by its stream Guid and its ID within that stream, and generic payloads come with their typeSize.
 */
using System;
using System.Collections.Generic;
using Branelor.DataStream;

namespace Branelor.RawDataFileIO
{
    /// <summary>
    /// writes a raw data file: the file header, then per recording its header, data and FinishRecording
    /// </summary>
    public interface IWriter
    {
        void Open(string fileName);

        void Close();

        void WriteFileHdr(FileHeader hdr);

        void WriteRecordingHdr(RecordingHeader hdr);

        void FinishRecording(long duration);

        /// <summary>
        /// typeSize is bytes per element; Reader turns a block of size bytes back into size /
        /// typeSize samples, e.g. 400 bytes with typeSize 4 give 100 int samples.
        /// </summary>
        void WriteAnalog<T>(Guid stream, int id, long timeStamp, T[] data, int typeSize) where T : struct;

        void WriteFrame<T>(Guid stream, int id, long timeStamp, T[] data, int typeSize) where T : struct;

        void WriteSegment<T>(Guid stream, int id, long timeStamp, Dictionary<int, T[]> data, int typeSize, int tag = -1) where T : struct;

        void WriteEvent<T>(Guid stream, int id, long timeStamp, long duration, T[] data, int typeSize) where T : struct;

        void WriteTimeStamp(Guid stream, int id, long from, long to, TimeStamp[] data);

        void WriteAverage<T>(Guid stream, int id, long from, long to, T[] mean, T[] stddev, int samples, int typeSize) where T : struct;
    }
}
