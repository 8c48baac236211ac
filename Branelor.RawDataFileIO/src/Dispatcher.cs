/*
 * Replays recordings read through a Reader as timed packets of data, each packet tied to a time
 * window, for each selected stream and region of interest (ROI). There are two replay paths. Start
 * runs a worker thread that loops over the ROIs and handles analog, frame, timestamp, event and
 * segment streams. Replay drives only analog and frame streams from a one-shot timer that re-arms
 * itself and paces packets in real time. Both paths share the time and endTime window fields, read
 * by the per-type ReadAndDispatch methods. The volatile replayIsOver flag set by Stop ends either
 * loop.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using Branelor.DataStream;
using Branelor.Dispatcher;

namespace Branelor.RawDataFileIO
{
    /// <summary>
    /// Reads a MCRawData-file sequentially and replays all recordings from the start
    /// </summary>
    public class Dispatcher : DispatcherBase
    {
        /// <summary>
        /// Single reader kept for the whole lifetime of the dispatcher; FileOpen and FileClose open
        /// and release it, and every read and seek goes through it.
        /// </summary>
        private readonly Reader reader = new Reader();
        /// <summary>
        /// Measures how long one timer callback took, so the next callback can be delayed by only
        /// the rest of the packet's duration.
        /// </summary>
        private readonly Stopwatch stopWatch = new Stopwatch();

        /// <summary>
        /// Worker thread that runs dispatcher(); it is created anew by each accepted Start call.
        /// </summary>
        private Thread thread;
        /// <summary>
        /// ticks in us that should pass between calls to dispatch Timestamps
        /// </summary>
        public const long TimeStampDispatchInterval = 1000000;   // default

        /// <summary>
        /// ticks in us that should pass between calls to dispatch Segments
        /// </summary>
        public const long SegmentDispatchInterval = 1000000;   // default

        private const long dispatchInterval = 1000000;   // default

        // ticks in us read per call of the timer driven replay
        private long replayDispatchInterval = 100000;

        /// <summary>
        /// One-shot timer for the Replay path; each callback re-arms it with Change(delay, -1), so
        /// callbacks never overlap.
        /// </summary>
        private Timer dispatchTimer;

        /// <summary>
        /// Start of the active ROI window; samples and frames stamped earlier are trimmed or
        /// skipped by the processing methods.
        /// </summary>
        private long time = -1;

        /// <summary>
        /// End of the active ROI window; the processing methods cut data at this time and treat
        /// reaching it as the end of the stream.
        /// </summary>
        private long endTime = -1;

        // save all enabled streamIDs
        private List<(Guid streamID, List<int> entityIDs)> streamIDs = new List<(Guid streamID, List<int> entityIDs)>();

        /// <summary>
        /// Volatile because the worker thread or timer callback writes it while Start reads it from
        /// the caller's thread.
        /// </summary>
        private volatile bool replayIsRunning;
        /// <summary>
        /// Set by Stop, possibly from another thread; the thread loop checks it after each round
        /// over the streams, and the timer callback checks it on each tick.
        /// </summary>
        private volatile bool replayIsOver;

        /// <summary>
        /// Index into roi of the region the timer-driven Replay is playing now.
        /// </summary>
        private int currentRoI;
        /// <summary>
        /// Streams passed to the last accepted Start, looped over by the worker thread.
        /// </summary>
        private List<(Guid streamID, List<int> entityIDs)> roiStreams;
        /// <summary>
        /// Recording used by the worker thread path; Replay uses replayRecording instead.
        /// </summary>
        private int currentRecording = -1;
        private int replayRecording = -1;
        /// <summary>
        /// Regions to play in order; it holds the caller's list itself, not a copy.
        /// </summary>
        private List<RegionOfInterest> roi = new List<RegionOfInterest>();

        /// <summary>
        /// Per-stream time offset that adds up over the loops of a repeating Replay; it is null on
        /// the thread path, so no offset is applied there.
        /// </summary>
        private Dictionary<Guid, long> lastEndTime;
        /// <summary>
        /// Per-stream end time of the last analog packet dispatched, or -1 before the first packet;
        /// when a packet starts earlier than this value, the replay has looped back.
        /// </summary>
        private Dictionary<Guid, long> dataLastTime;

        /// <summary>
        /// Passed to the reader's timestamp, segment and event queries as their stopBeforeEof flag.
        /// </summary>
        private bool stopSmart;

        /// <summary>
        /// FileOpen accepts a file only when the magic read from its header equals this value
        /// exactly.
        /// </summary>
        public string FileMagic { get; set; }
        /// <summary>
        /// On false, the Replay ends after the last region of interest
        /// On true, the regions of interest are replayed again until Stop is called
        /// </summary>
        public bool ReplayUntilStop { get; set; }
        /// <summary>
        /// When true, analog packets on the Replay path are shifted by the time already played, so
        /// their times keep rising across endless loops.
        /// </summary>
        public bool IncrementTimeAfterEachLoop { get; set; }

        public Dispatcher()
        {
            FileMagic = "";
            ReplayUntilStop = true;
            IncrementTimeAfterEachLoop = false;
        }

        public override InfoFile GetFileInfo(string fileName)
        {
            return reader.GetFileInfo(fileName);
        }
        
        /// <summary>
        /// Any file already open is closed first, so a failed open leaves no file open. The new
        /// file must exist, match FileMagic and have a version of 5 or higher; otherwise an
        /// ExcFileIO is thrown and IsFileOpen stays false.
        /// </summary>
        public override void FileOpen(string fileName)
        {
            if (IsFileOpen)
                FileClose();

            if (File.Exists(fileName))
            {
                InfoFile infoFile = reader.GetFileInfo(fileName);

                if (infoFile.Magic == FileMagic)
                {
                    if (infoFile.Version >= 5)
                    {
                        // use the local Reader, to read the recording info
                        reader.FileOpen(fileName);
                        FileHeader = reader.FileHdr;
                    }
                    else
                        throw new ExcFileIO($"File {fileName} not supported. Files prior to 5.XX are not supported.");
                }
                else
                    throw new ExcFileIO($"File {fileName} not supported. Only .MCRecording files are supported .");
            }
            else
                throw new ExcFileIO($"File {fileName} not supported. File does not exist.");

            // Headers and the recording count are copied only after the reader has opened the
            // file, which happens in the accepted branch above.
            RecordingHeader = reader.RecordingHdr;

            Recordings = reader.Recordings.Count;

            IsFileOpen = true;  // now the user can read the data
        }
        /// <summary>
        /// Resets the recording counters to -1 and drops the headers, so later Start calls return
        /// early on the IsFileOpen check.
        /// </summary>
        public override void FileClose()
        {
            reader.FileClose();

            IsFileOpen = false;

            Recording = -1;
            Recordings = -1;

            FileHeader = null;

            RecordingHeader.Clear();
        }

        /// <summary>
        /// Replays the whole recording as a single region of interest.
        /// </summary>
        /// <param name="recording"></param>
        /// <param name="streams"></param>
        public override void Replay(int recording, List<(Guid streamID, List<int> entityIDs)> streams)
        {
            // Turns the whole recording into one region, from 0 to its Duration, and then uses the
            // ROI overload.
            var rois = new List<RegionOfInterest>();
            var region = new RegionOfInterest
            {
                From = 0,
                To = reader.RecordingHdr[recording].Duration
            };
            rois.Add(region);

            Replay(recording, streams, rois);
        }
        /// <summary>
        /// Timer-driven replay. It seeds per-stream loop bookkeeping, keeps only the analog and
        /// frame streams, seeks each kept stream to the first region's start and fires the first
        /// timer tick at once. Streams of other types are dropped without notice, and an empty rois
        /// list returns without starting anything.
        /// </summary>
        public override void Replay(int recording, List<(Guid streamID, List<int> entityIDs)> streams, List<RegionOfInterest> rois)
        {
            // store when the last timestamp of a data type ended
            lastEndTime = new Dictionary<Guid, long>();
            // keeps track of the last timestamp that was read
            dataLastTime = new Dictionary<Guid, long>();

            // Seeds each stream's offset at 0 and its last end at -1, so the first packet never
            // looks like a loop back. A duplicate streamID throws from Dictionary.Add.
            foreach (var stream in streams)
            {
                lastEndTime.Add(stream.streamID, 0);
                dataLastTime.Add(stream.streamID, -1);
            }
            
            // An unknown recording returns quietly, after the loop bookkeeping above has already
            // been reset.
            if (!reader.RecordingHdr.ContainsKey(recording))
                return;

            replayIsOver = false;

            replayRecording = recording;
            streamIDs.Clear();
            // save the current roi
            roi = rois;

            // Only analog and frame streams are kept, because DispatchTimerCallback reads only
            // those two types.
            foreach ((Guid streamID, List<int> entityIDs) in streams)
            {
                enStreamType streamType = reader.RecordingHdr[replayRecording].GetStreamType(streamID);
                if (streamType == enStreamType.Analog)
                    streamIDs.Add((streamID, entityIDs));
                else if (streamType == enStreamType.Frame)
                    streamIDs.Add((streamID, entityIDs));
            }

            if (roi.Count > 0)
            {
                time = roi[0].From;
                endTime = roi[0].To;

                currentRoI = 0;

                foreach ((Guid streamID, List<int> entityIDs) in streamIDs)
                {
                    // Each reader must be positioned at the region start before the first tick;
                    // otherwise reading continues wherever the reader last stopped.
                    reader.SetReaderPosition(replayRecording, streamID, entityIDs, time);
                }

                replayIsRunning = true;

                DispatchEvtState(replayRecording, enState.NextRecording);
                DispatchEvtState(replayRecording, enState.NextROI);

                // The due time 0 with period -1 makes a single immediate callback, which then sets
                // its own next due time.
                dispatchTimer = new Timer(DispatchTimerCallback);
                dispatchTimer.Change(0, -1);
            }
        }
        /// <summary>
        /// One replay tick. It reads one packet per kept stream and, when the read reports the end
        /// of the region, moves to the next region or loops back to the first. It finishes and
        /// disposes the timer when the replay is over, and otherwise re-arms the timer so that
        /// packets come out at about the rate at which they were recorded.
        /// </summary>
        private void DispatchTimerCallback(object o)
        {
            bool result = true;

            // The stopwatch is reset each tick, so the elapsed time below covers only this tick's
            // reading and dispatching.
            stopWatch.Reset();
            stopWatch.Start();

            // This stays -1 when no analog stream is read; the delay below then falls back to
            // replayDispatchInterval.
            long minEventTime = -1;
            if (!replayIsOver)
            {
                foreach ((Guid streamID, List<int> entityIDs) in streamIDs)
                {
                    if (reader.RecordingHdr[replayRecording].GetStreamType(streamID) == enStreamType.Analog)
                    {
                        // result is overwritten by each stream in turn, so after the loop it holds
                        // the end-of-region flag of the last stream read.
                        result = ReadAndDispatchAnalogNextPacket(replayRecording, streamID, entityIDs, out long minEventTimeT);

                        // Only the first analog stream sets the packet length, in microseconds,
                        // that paces the timer.
                        if (minEventTime == -1)
                            minEventTime = minEventTimeT;
                    }
                    else if (reader.RecordingHdr[replayRecording].GetStreamType(streamID) == enStreamType.Frame)
                    {
                        // Frame streams read replayDispatchInterval worth of frames; with 100000
                        // that is 100 ms of recording per tick.
                        result = ReadAndDispatchFrameNextPacket(replayRecording, streamID, replayDispatchInterval);
                    }
                }
            }


            // When result is false, the region is over. The readers seek to the next region's
            // From, or back to the first region when repeating, and a NextROI state is sent.
            if (!result)
            {
                DispatchEvtState(replayRecording, enState.FinishROI);

                // The regions are played in list order, and each one's From and To become the new
                // time window.
                if (currentRoI < roi.Count - 1)
                {
                    // Replay next roi
                    currentRoI++;
                    time = roi[currentRoI].From;
                    endTime = roi[currentRoI].To;

                    foreach ((Guid streamID, List<int> entityIDs) in streamIDs)
                    {
                        reader.SetReaderPosition(replayRecording, streamID, entityIDs, time);
                    }

                    DispatchEvtState(replayRecording, enState.NextROI);
                }
                else
                {
                    // Without ReplayUntilStop, finishing the last region sets replayIsOver, which
                    // the block below turns into FinishRecording.
                    if (!ReplayUntilStop)
                    {
                        // immediately finish Replay
                        replayIsOver = true;
                    }
                    else
                    {
                        // repeat rois endlessly
                        currentRoI = 0;
                        // Looping back makes each analog stream's next timestamp smaller than its
                        // dataLastTime, which triggers the offset logic when
                        // IncrementTimeAfterEachLoop is set.
                        time = roi[0].From;
                        endTime = roi[0].To;

                        foreach ((Guid streamID, List<int> entityIDs) in streamIDs)
                        {
                            reader.SetReaderPosition(replayRecording, streamID, entityIDs, time);
                        }

                        DispatchEvtState(replayRecording, enState.NextROI);
                    }
                }
            }

            // Reached either by the end of the last region or by Stop. The timer is disposed
            // before replayIsRunning is cleared, so no further tick runs.
            if (replayIsOver)
            {
                DispatchEvtState(replayRecording, enState.FinishRecording);

                dispatchTimer.Dispose();
                replayIsRunning = false;

                return;
            }

            stopWatch.Stop();
            // Elapsed time is in milliseconds, while the packet lengths below are in microseconds,
            // hence the divisions by 1000.
            long mS = stopWatch.ElapsedMilliseconds;

            long threadSleep = 0;
            if (minEventTime == -1)
            {       // no analogs
                // Example: replayDispatchInterval 100000 µs is 100 ms. If the tick took 30 ms, the
                // next tick is due in 70 ms; if it took 100 ms or more, it is due at once.
                if (mS < replayDispatchInterval / 1000)
                {
                    threadSleep = replayDispatchInterval / 1000 - mS;
                    dispatchTimer.Change(threadSleep, -1);
                    return;
                }
                else
                {
                    dispatchTimer.Change(0, -1);
                    return;
                }
            }
            else
            {       // at least 1 analog present
                // Example: an analog packet of 1000 samples at a Tick of 100 spans 100000, which
                // is 100 ms. If the tick took 40 ms, the timer waits 60 ms.
                if (mS < minEventTime / 1000)
                {
                    threadSleep = minEventTime / 1000 - mS;
                    dispatchTimer.Change(threadSleep, -1);
                    return;
                }
                else
                {
                    dispatchTimer.Change(0, -1);
                    return;
                }
            }
        }

        #region Dispatcher Logic
        /// <summary>
        /// Whole-recording convenience overload: one region from 0 to Duration, one stream, and
        /// stopBeforeEof false.
        /// </summary>
        public override void Start(int recording, (Guid streamID, List<int> entityIDs) stream)
        {
            var rois = new List<RegionOfInterest>();
            var region = new RegionOfInterest
            {
                From = 0,
                To = reader.RecordingHdr[recording].Duration
            };
            rois.Add(region);

            var s = new List<(Guid streamID, List<int> entityIDs)> { stream };
            Start(recording, s, rois, false);
        }
        public override void Start(int recording, (Guid streamID, List<int> entityIDs) stream, List<RegionOfInterest> rois, bool stopBeforeEof)
        {
            var s = new List<(Guid streamID, List<int> entityIDs)> { stream };
            Start(recording, s, rois, stopBeforeEof);
        }

        public override void Start(int recording, List<(Guid streamID, List<int> entityIDs)> streams)
        {
            var rois = new List<RegionOfInterest>();
            var region = new RegionOfInterest
            {
                From = 0,
                To = reader.RecordingHdr[recording].Duration
            };
            rois.Add(region);

            Start(recording, streams, rois, false);
        }
        /// <summary>
        /// Thread-driven replay of all stream types. A call is ignored while a replay runs, when no
        /// file is open or when the recording is unknown, and the caller gets no error. Otherwise
        /// it stores the streams, regions and stopBeforeEof flag and starts a new worker thread
        /// that runs dispatcher.
        /// </summary>
        public override void Start(int recording, List<(Guid streamID, List<int> entityIDs)> streams, List<RegionOfInterest> rois, bool stopBeforeEof)
        {
            if (replayIsRunning)
                return;

            if (!IsFileOpen)
                return;

            if (!reader.RecordingHdr.ContainsKey(recording))
                return;

            // This is cleared before the thread starts, so a Stop from an earlier run does not end
            // the new one at once.
            replayIsOver = false;

            stopSmart = stopBeforeEof;
            currentRecording = recording;
            roiStreams = streams;
            roi = rois;
            
            // set before the thread runs, so a second Start right after this one is ignored
            replayIsRunning = true;
            // The worker reads roiStreams, roi and currentRecording, so all of them are assigned
            // above before it starts.
            thread = new Thread(dispatcher);
            thread.Start();
        }

        /// <summary>
        /// Only sets the flag. The worker thread or timer finishes the current round or tick, then
        /// sends FinishROI and FinishRecording itself.
        /// </summary>
        public override void Stop()
        {
            replayIsOver = true;
        }

        public override List<DataEvent<T>> GetEvents<T>(int recording, Guid stream, int id)
        {
            return reader.GetEvents<T>(recording, stream, id);
        }

        public override Dictionary<long, T[]> GetChannelData<T>(int recording, Guid stream, int id)
        {
            // With no range given, the channel data runs from 0 to the recording's Duration.
            return GetChannelData<T>(recording, stream, id, 0, reader.RecordingHdr[recording].Duration);
        }

        public override Dictionary<long, T[]> GetChannelData<T>(int recording, Guid stream, int id, long from, long to)
        {
            return reader.GetChannelData<T>(recording, stream, id, from, to);
        }


        /// <summary>
        /// Worker-thread body. For each valid region it seeks every stream to the region start. It
        /// then reads streams round-robin, one packet per stream per round, until every stream
        /// reports its end or Stop is called. Each stream that ends sends StreamFinished once; the
        /// region then sends FinishROI, and the whole run ends with FinishRecording.
        /// </summary>
        private void dispatcher()
        {
            bool res = true;

            // store the last endTime of a data type
            lastEndTime = null;
            // keeps track of the last timestamp that was read
            dataLastTime = null;

            // Per-stream flag that stays true while the stream still has data in the current
            // region. It is set to true again for every stream at the start of each region.
            Dictionary<Guid, bool> currEnabled = new Dictionary<Guid, bool>();

            // store the start time of the next interval of a data type
            Dictionary<Guid, long> tsLastEndTime = new Dictionary<Guid, long>();
            // The timestamp, segment and event maps hold where each stream's next query window
            // starts. Each is advanced by a fixed interval after every read; analog and frame
            // streams track position in the reader instead.
            Dictionary<Guid, long> segLastEndTime = new Dictionary<Guid, long>();
            Dictionary<Guid, long> evLastEndTime = new Dictionary<Guid, long>();

            replayIsRunning = true;
            DispatchEvtState(currentRecording, enState.NextRecording);

            // Example: the regions [0,500000] and [2000000,1000000]. The second one has From
            // greater than To, so it is skipped with no NextROI or FinishROI.
            foreach (RegionOfInterest region in roi)
            {
                time = region.From;
                endTime = region.To;
                if (time < 0 || time > endTime)
                    continue;

                DispatchEvtState(currentRecording, enState.NextROI);

                // A null entity list means all entities of the stream, through the reader
                // overloads that take no IDs.
                foreach ((Guid streamID, List<int> entityIDs) in roiStreams)
                {
                    if (entityIDs == null)
                        reader.SetReaderPosition(currentRecording, streamID, time);
                    else
                        reader.SetReaderPosition(currentRecording, streamID, entityIDs, time);

                    currEnabled[streamID] = true;

                    // The window for timestamp, segment and event streams starts at the region's
                    // From. For example, with From=3000000 the first timestamp query covers
                    // [3000000, 4000000).
                    enStreamType streamType = reader.RecordingHdr[currentRecording].GetStreamType(streamID);
                    switch (streamType)
                    {
                        case enStreamType.Timestamp:
                            tsLastEndTime[streamID] = time;
                            break;
                        case enStreamType.Segment:
                            segLastEndTime[streamID] = time;
                            break;
                        case enStreamType.Event:
                            evLastEndTime[streamID] = time;
                            break;
                        case enStreamType.Analog:
                            break;
                        case enStreamType.Frame:
                            break;
                    }
                }
                // One pass of this loop gives every still-enabled stream one read. Stop is checked
                // only between passes, so a pass in progress always completes.
                while (true)
                {
                    foreach ((Guid streamID, List<int> entityIDs) in roiStreams)
                    {
                        // A finished stream is skipped, so it produces no more packets or
                        // StreamFinished events in this region.
                        if (currEnabled[streamID])
                        {
                            enStreamType streamType = reader.RecordingHdr[currentRecording].GetStreamType(streamID);
                            switch (streamType)
                            {
                                case enStreamType.Analog:
                                    if (entityIDs == null)
                                    {
                                        res = ReadAndDispatchAnalogNextPacket(currentRecording, streamID, out long minEventTime);
                                    }
                                    else
                                    {
                                        res = ReadAndDispatchAnalogNextPacket(currentRecording, streamID, entityIDs, out long minEventTime);
                                    }
                                    break;

                                case enStreamType.Frame:
                                    // On the thread path, frame streams always read 100000 µs
                                    // worth of frames per pass.
                                    res = ReadAndDispatchFrameNextPacket(currentRecording, streamID, 100000);
                                    break;

                                case enStreamType.Timestamp:
                                    if (entityIDs == null)
                                    {
                                        res = ReadAndDispatchTimestampNextPacket(currentRecording, streamID, tsLastEndTime[streamID]);
                                    }
                                    else
                                    {
                                        res = ReadAndDispatchTimestampNextPacket(currentRecording, streamID, entityIDs, tsLastEndTime[streamID]);
                                    }
                                    // The window moves ahead by 1000000 µs whether or not any
                                    // stamps were found. Event streams below use the same
                                    // TimeStampDispatchInterval.
                                    tsLastEndTime[streamID] += TimeStampDispatchInterval;
                                    break;

                                case enStreamType.Event:
                                    if (entityIDs == null)
                                    {
                                        res = ReadAndDispatchEventNextPacket(currentRecording, streamID, evLastEndTime[streamID]);
                                    }
                                    else
                                    {
                                        res = ReadAndDispatchEventNextPacket(currentRecording, streamID, entityIDs, evLastEndTime[streamID]);
                                    }
                                    evLastEndTime[streamID] += TimeStampDispatchInterval;
                                    break;

                                case enStreamType.Segment:
                                    if (entityIDs == null)
                                    {
                                        res = ReadAndDispatchSegmentNextPacket(currentRecording, streamID, segLastEndTime[streamID]);
                                    }
                                    else
                                    {
                                        res = ReadAndDispatchSegmentNextPacket(currentRecording, streamID, entityIDs, segLastEndTime[streamID]);
                                    }
                                    segLastEndTime[streamID] += SegmentDispatchInterval;
                                    break;

                                // A stream type outside the five handled ones ends the whole
                                // replay at once, with FinishROI and FinishRecording and without
                                // per-stream StreamFinished events.
                                default:
                                    // source stream does not exist or is unknown...abort
                                    replayIsRunning = false;
                                    DispatchEvtState(currentRecording, enState.FinishROI);
                                    DispatchEvtState(currentRecording, enState.FinishRecording);
                                    return;
                            }

                            // The first false result from a stream disables it and sends
                            // StreamFinished, so the event fires only once per stream per region.
                            if (currEnabled[streamID] && !res)
                            {
                                currEnabled[streamID] = false;
                                DispatchEvtStreamFinished(streamID);
                            }
                        }
                    }
                    // The region ends once every flag in currEnabled is false, or when Stop was
                    // called.
                    if (!currEnabled.Any(item => item.Value) || replayIsOver)
                        break;
                }   // end current roi

                // Streams still enabled here were cut short by Stop; they get StreamFinished too,
                // so each stream gets exactly one per region.
                foreach ((Guid streamID, List<int> entityIDs) in roiStreams)
                {
                    if (currEnabled[streamID])
                    {
                        DispatchEvtStreamFinished(streamID);
                    }
                }

                DispatchEvtState(currentRecording, enState.FinishROI);

                if (replayIsOver)
                    break;
            }

            replayIsRunning = false;
            DispatchEvtState(currentRecording, enState.FinishRecording);

            return;
        }

        /// <summary>
        /// Reads one packet from every entity of the analog stream, then dispatches it as one Int32
        /// packet whose window runs from the first entity's timestamp for the length of the last
        /// entity's chunk. It returns false once any entity is exhausted or reaches endTime, and
        /// outputs that length in minEventTime for pacing.
        /// </summary>
        private bool ReadAndDispatchAnalogNextPacket(int recording, Guid streamID, out long minEventTime)
        {
            Dictionary<int, DataChunk<int>> dataChunks = new Dictionary<int, DataChunk<int>>();

            // save the beginning of the next dispatchInterval for all channels
            // save the last unread timestamp (if an eof occurs and no rois are defined)
            long newTimeStamp = -1;
            long dispatchInterval = -1;
            // All entity IDs in the stream header are read, in the order GetIDs returns them.
            List<int> entityIDs = reader.RecordingHdr[recording].AnalogStreams[streamID].Entities.GetIDs();

            // accept data until time exceeds 'time + dispatchInterval'
            bool analyzedDataState = ProcessRawAnalog(recording, streamID, entityIDs, ref newTimeStamp, ref dispatchInterval, dataChunks);

            // A packet that starts before the previous packet's end means the Replay path looped
            // back. That end is added to the stream's offset. Example: region [0,1000000]; after
            // the last packet dataLastTime is 1000000, the new packet starts at 0, so lastEndTime
            // becomes 1000000.
            if (lastEndTime != null && dataLastTime != null && dataLastTime[streamID] > newTimeStamp)
            {
                lastEndTime[streamID] += dataLastTime[streamID];
                dataLastTime[streamID] = -1;
            }

            // Continuing the example: with IncrementTimeAfterEachLoop, the looped packet is sent
            // as [1000000, 1000000 + length] instead of [0, length]. On the thread path both maps
            // are null, so the raw timestamps are sent.
            if (lastEndTime != null && dataLastTime != null && IncrementTimeAfterEachLoop)
                DispatchEvtDataInt32(streamID, new RawDataPacket<int>(lastEndTime[streamID] + newTimeStamp, lastEndTime[streamID] + newTimeStamp + dispatchInterval, dataChunks));
            else
                DispatchEvtDataInt32(streamID, new RawDataPacket<int>(newTimeStamp, newTimeStamp + dispatchInterval, dataChunks));

            // Stores this packet's unshifted end, which the next call compares against to detect a
            // loop back.
            if (dataLastTime != null)
                dataLastTime[streamID] = newTimeStamp + dispatchInterval;

            // This is the packet span in recording time; the timer callback treats it as
            // microseconds and divides it by 1000 to get milliseconds.
            minEventTime = dispatchInterval;

            return analyzedDataState;

        }
        /// <summary>
        /// Same as the overload above, but it reads only the given channel IDs instead of every
        /// entity in the stream header.
        /// </summary>
        private bool ReadAndDispatchAnalogNextPacket(int recording, Guid streamID, List<int> channelIDs, out long minEventTime)
        {
            Dictionary<int, DataChunk<int>> dataChunks = new Dictionary<int, DataChunk<int>>();

            // save the beginning of the next dispatchInterval for all channels
            // save the last unread timestamp (if an eof occurs and no rois are defined)
            long newTimeStamp = -1;
            long dispatchInterval = -1;

            bool analyzedDataState = ProcessRawAnalog(recording, streamID, channelIDs, ref newTimeStamp, ref dispatchInterval, dataChunks);

            if (lastEndTime != null && dataLastTime != null && dataLastTime[streamID] > newTimeStamp)
            {
                lastEndTime[streamID] += dataLastTime[streamID];
                dataLastTime[streamID] = -1;
            }

            if (lastEndTime != null && dataLastTime != null && IncrementTimeAfterEachLoop)
                DispatchEvtDataInt32(streamID, new RawDataPacket<int>(lastEndTime[streamID] + newTimeStamp, lastEndTime[streamID] + newTimeStamp + dispatchInterval, dataChunks));
            else
                DispatchEvtDataInt32(streamID, new RawDataPacket<int>(newTimeStamp, newTimeStamp + dispatchInterval, dataChunks));
            
            if (dataLastTime != null)
                dataLastTime[streamID] = newTimeStamp + dispatchInterval;

            minEventTime = dispatchInterval;

            return analyzedDataState;

        }
        /// <summary>
        /// Reads the next chunk for each listed entity, widens it to int, trims it to the [time,
        /// endTime] window and adds it to dataChunks keyed by the entity ID. newTimeStamp takes the
        /// first chunk's start, and dispatchInterval takes the span of the last chunk read. It
        /// returns false if any entity had no data or reached the window's end.
        /// </summary>
        private bool ProcessRawAnalog(int recording, Guid streamID, List<int> entityIDs, ref long newTimeStamp, ref long dispatchInterval, Dictionary<int, DataChunk<int>> dataChunks)
        {
            // save if all channels no longer have data
            bool analyzedDataState = true;

            // iterate all channels
            foreach (int id in entityIDs)
            {
                // The entity's info supplies the raw type, byte size, Tick and ADZero used for
                // reading, conversion and trimming.
                InfoChannel info = reader.RecordingHdr[recording].AnalogStreams[streamID].Entities.GetItem(id);

                // raw data can be of different type
                DataChunk<int> data = null;

                // Int data is read as int directly. Other types are converted to int below. Any
                // other RawDataType leaves data null, which counts as the entity being exhausted.
                if (info.RawDataType == enRawDataType.Int)
                {
                    data = reader.ReadNextAnalog<int>(streamID, id, info.RawDataBytes);
                }
                else if (info.RawDataType == enRawDataType.UInt)
                {
                    // Unsigned samples are centred by subtracting ADZero. For example, with ADZero
                    // 32768 a raw 32770 becomes 2 and a raw 0 becomes -32768.
                    DataChunk<ushort> d = reader.ReadNextAnalog<ushort>(streamID, id, info.RawDataBytes);
                    if (d != null)
                        data = new DataChunk<int>(d.ID, d.TimeStamp, d.Last, Array.ConvertAll<ushort, int>(d.Data, delegate (ushort x) { return x - info.ADZero; }));
                }
                else if (info.RawDataType == enRawDataType.Short)
                {
                    // Signed 16-bit samples are widened to int unchanged.
                    DataChunk<short> d = reader.ReadNextAnalog<short>(streamID, id, info.RawDataBytes);
                    if (d != null)
                        data = new DataChunk<int>(d.ID, d.TimeStamp, d.Last, Array.ConvertAll(d.Data, Convert.ToInt32));
                }


                // A chunk found here is trimmed to the region window and added to the packet; a
                // null chunk only marks the stream as ending.
                if (data != null)
                {
                    // data read okay
                    if (data.TimeStamp < time)
                    {
                        // cut it back
                        long cut_samples = (time - data.TimeStamp) / info.Tick;
                        // Example of the lower cut: time=1000, chunk start 600, Tick 100. Four
                        // samples are dropped, leaving 6 of 10, and the chunk is restamped at
                        // 1000, so no sample before the region start is sent.
                        long cut_length = data.Data.Length - cut_samples;
                        int[] res1 = new int[cut_length];
                        Array.Copy(data.Data, cut_samples, res1, 0, cut_length);
                        data = new DataChunk<int>(data.ID, time, data.Last, res1);
                    }
                    // check limits upper limit
                    if (data.TimeStamp + data.Data.Length * info.Tick > endTime && endTime - data.TimeStamp >= 0)
                    {
                        // cut upper limit
                        long cut_length2 = (endTime - data.TimeStamp) / info.Tick;
                        // Example of the upper cut: endTime=1500, start 1000, 6 samples at Tick
                        // 100 reach 1600. (1500-1000)/100 = 5 samples are kept. The cut runs only
                        // when endTime is at or after the chunk start.
                        int[] res2 = new int[cut_length2];
                        Array.Copy(data.Data, 0, res2, 0, cut_length2);
                        data = new DataChunk<int>(data.ID, data.TimeStamp, data.Last, res2);
                    }

                    // Only the first entity with data sets the packet start, so later entities do
                    // not move it.
                    if (newTimeStamp == -1)
                        newTimeStamp = data.TimeStamp;

                    // Keyed by entity ID; Dictionary.Add throws if the same ID is listed twice.
                    dataChunks.Add(info.ID, data);

                    // Continuing the example: the 5 kept samples at Tick 100 give a span of 500,
                    // overwritten by each later entity.
                    dispatchInterval = data.Data.Length * info.Tick;
                    // 1000 + 500 + 100 >= 1500, so this is the final chunk. SetLast marks it so
                    // that receivers see the end, and the method returns false.
                    if (data.Last || data.TimeStamp + dispatchInterval + info.Tick >= endTime)
                    {
                        // this entity is finished, because there are no more datapackets to read
                        analyzedDataState = false;
                        data.SetLast();
                    }
                }
                else
                {
                    // no more data, but still continue reading from others
                    analyzedDataState = false;
                }
            }
            return analyzedDataState;
        }


        /// <summary>
        /// Reads up to dispatchInterval / Tick frames for each frame entity. It keeps the frames
        /// inside [time, endTime] and dispatches all of them as one Int16 packet spanning from a
        /// first-read frame to the last kept frame. It returns false when an entity runs out of
        /// frames or passes endTime.
        /// </summary>
        private bool ReadAndDispatchFrameNextPacket(int recording, Guid streamID, long dispatchInterval)
        {
            bool hasNextPacket = true;
            Dictionary<int, DataChunk<short>> dataChunks = new Dictionary<int, DataChunk<short>>();

            long tBegin = -1;
            long tEnd = -1;

            foreach (int id in reader.RecordingHdr[recording].FrameStreams[streamID].Entities.GetIDs())
            {
                InfoFrame info = reader.RecordingHdr[recording].FrameStreams[streamID].Entities.GetItem(id);
                // Only Short frame data is handled; any other type ends the frame stream at once,
                // and nothing is dispatched.
                if (info.RawDataType != enRawDataType.Short)
                    return false;

                // Example: dispatchInterval 100000 with Tick 20000 reads 5 frames per entity. A
                // Tick larger than the interval gives 0 frames and an empty call.
                int frameSteps = (int)(dispatchInterval / info.Tick);
                for (int i = 0; i < frameSteps; i++)
                {
                    DataChunk<short> data = reader.ReadNextFrame<short>(streamID, id, info.RawDataBytes);
                    if (data != null)
                    {
                        // tBegin is overwritten at the first frame read for each entity, so the
                        // last entity with data sets the packet start. That frame may lie before
                        // time.
                        if (i == 0)
                            tBegin = data.TimeStamp;

                        // Frames before the region start are read and discarded, which moves the
                        // reader forward until it reaches the window.
                        if (data.TimeStamp < time)
                        {
                            // do nothing
                        }
                        else if (data.TimeStamp > endTime)
                        {
                            // A frame past endTime stops reading this entity. The frame is not
                            // sent, and the stream reports that it has finished.
                            hasNextPacket = false;
                            break;
                        }
                        else
                        {
                            tEnd = data.TimeStamp;
                            // Chunks are numbered in the order read, entity after entity, so
                            // every entity's frames find a key; each chunk's ID names its entity.
                            dataChunks.Add(dataChunks.Count, data);
                        }
                    }
                    else
                        hasNextPacket = false;
                }
            }

            // Nothing is dispatched when no frame fell inside the window, so empty frame packets
            // are never sent.
            if (dataChunks.Count > 0)
                DispatchEvtDataInt16(streamID, new RawDataPacket<short>(tBegin, tEnd, dataChunks));

            return hasNextPacket;
        }


        /// <summary>
        /// Queries every timestamp entity of the stream for the window [time, time + 1000000),
        /// bounded by endTime. It dispatches the results as one packet, even an empty one, and
        /// returns true while any entity returned stamps not marked Last.
        /// </summary>
        private bool ReadAndDispatchTimestampNextPacket(int recording, Guid streamID, long time)
        {
            bool hasNextPacket = false;
            {
                List<int> entityIDs = reader.RecordingHdr[recording].TimeStampStreams[streamID].Entities.GetIDs();

                Dictionary<int, DataTimeStamp> dataTimeStamps = new Dictionary<int, DataTimeStamp>();
                foreach (int entityID in entityIDs)
                {
                    // endTime and stopSmart are passed through, so the reader decides where the
                    // region or stream ends.
                    DataTimeStamp dataStamps = reader.GetDataTimeStamp(recording, streamID, entityID, time, time + TimeStampDispatchInterval, endTime, stopSmart);
                    hasNextPacket = TestDispatchTimestamps(dataStamps, dataTimeStamps, entityID, hasNextPacket);
                }

                // send as yet unreleased hits in the next interval
                DispatchEvtTimestamps(streamID, time, time + TimeStampDispatchInterval, dataTimeStamps);

            }

            return hasNextPacket;
        }
        /// <summary>
        /// Adds a non-null result under its entity ID and sets the continue flag when the result is
        /// not marked Last. A null result leaves the flag as it was, so a stream where all entities
        /// return null reports that it has finished.
        /// </summary>
        private bool TestDispatchTimestamps(DataTimeStamp dataStamps,
            Dictionary<int, DataTimeStamp> dataTimeStamps,
            int entityID, bool hasNextPacket)
        {
            bool ret = hasNextPacket;
            if (dataStamps != null)
            {
                dataTimeStamps.Add(entityID, dataStamps);
                if (!dataStamps.Last)
                    ret = true;
            }
            return ret;
        }


        /// <summary>
        /// Same window query and dispatch as the overload above, limited to the given entity IDs.
        /// </summary>
        private bool ReadAndDispatchTimestampNextPacket(int recording, Guid streamID, List<int> entityIDs, long time)
        {
            bool hasNextPacket = false;
            {
                Dictionary<int, DataTimeStamp> dataTimeStamps = new Dictionary<int, DataTimeStamp>();
                foreach (int entityID in entityIDs)
                {
                    DataTimeStamp dataStamps = reader.GetDataTimeStamp(recording, streamID, entityID, time, time + TimeStampDispatchInterval, endTime, stopSmart);
                    hasNextPacket = TestDispatchTimestamps(dataStamps, dataTimeStamps, entityID, hasNextPacket);
                }

                // send as yet unreleased hits in the next interval
                DispatchEvtTimestamps(streamID, time, time + TimeStampDispatchInterval, dataTimeStamps);

            }

            return hasNextPacket;
        }


        /// <summary>
        /// Queries every segment entity for the window [time, time + SegmentDispatchInterval),
        /// dispatches the non-empty results as one packet and returns whether the stream should go
        /// on. The reader returns a flag, a segment list and a thrown out-value that together
        /// decide the result.
        /// </summary>
        private bool ReadAndDispatchSegmentNextPacket(int recording, Guid streamID, long time)
        {
            bool hasNextPacket = false;
            {
                List<int> entityIDs = reader.RecordingHdr[recording].SegmentStreams[streamID].Entities.GetIDs();

                bool hasMoreData;
                Dictionary<int, List<DataSegment<int>>> dataSegments = new Dictionary<int, List<DataSegment<int>>>();
                foreach (int entityID in entityIDs)
                {
                    (bool, List<DataSegment<int>>) samplesStamps = reader.GetDataSegment(recording, streamID, entityID, time, time + SegmentDispatchInterval, endTime, stopSmart, out bool thrown);

                    // With stopSmart, a true first flag ends the stream unless a later entity sets
                    // it again; otherwise thrown keeps it going. Without stopSmart, only thrown is
                    // considered.
                    if (stopSmart)
                    {
                        hasNextPacket = samplesStamps.Item1 ? false : thrown ? true : hasNextPacket;
                    }
                    else
                    {
                        hasNextPacket = thrown ? true : hasNextPacket;
                    }

                    // Null or empty lists are left out of the packet but have already counted
                    // towards the continue flag above.
                    if (samplesStamps.Item2 == null || samplesStamps.Item2.Count <= 0)
                        continue;

                    dataSegments.Add(entityID, samplesStamps.Item2);
                    // If the last segment returned is not marked Last, the stream has more data
                    // and continues.
                    hasMoreData = samplesStamps.Item2.Last().Last ? false : true;

                    if (hasMoreData)
                        hasNextPacket = true;
                }

                // Dispatched every call with the window bounds, even when no entity returned
                // segments.
                DispatchEvtSegments(streamID, time, time + SegmentDispatchInterval, dataSegments);

            }

            return hasNextPacket;
        }


        /// <summary>
        /// Entity-list form of the segment read. It always applies the first-flag rule, whatever
        /// stopSmart is, and counts a non-Last final segment as more data only when that flag is
        /// false.
        /// </summary>
        private bool ReadAndDispatchSegmentNextPacket(int recording, Guid streamID, List<int> entityIDs, long time)
        {
            bool hasNextPacket = false;
            {
                bool hasMoreData;
                Dictionary<int, List<DataSegment<int>>> dataSegments = new Dictionary<int, List<DataSegment<int>>>();
                foreach (int entityID in entityIDs)
                {
                    (bool, List<DataSegment<int>>) dataChunk = reader.GetDataSegment(recording, streamID, entityID, time, time + SegmentDispatchInterval, endTime, stopSmart, out bool thrown);

                    // Example: first flag true gives false. First flag false with thrown true
                    // gives true. Both false keep the value from earlier entities.
                    hasNextPacket = dataChunk.Item1 ? false : thrown ? true : hasNextPacket;

                    if (dataChunk.Item2 == null || dataChunk.Item2.Count <= 0)
                        continue;

                    dataSegments.Add(entityID, dataChunk.Item2);
                    hasMoreData = !dataChunk.Item1 && !dataChunk.Item2.Last().Last;

                    if (hasMoreData)
                        hasNextPacket = true;
                }

                DispatchEvtSegments(streamID, time, time + SegmentDispatchInterval, dataSegments);

            }

            return hasNextPacket;
        }


        /// <summary>
        /// Resolves all event entity IDs from the header, then uses the list overload.
        /// </summary>
        private bool ReadAndDispatchEventNextPacket(int recording, Guid streamID, long time)
        {
            var entityIDs = reader.RecordingHdr[recording].EventStreams[streamID].Entities.GetIDs();

            return ReadAndDispatchEventNextPacket(recording, streamID, entityIDs, time);
        }


        /// <summary>
        /// Queries each entity's events for the window [time, time + TimeStampDispatchInterval),
        /// bounded by endTime and stopSmart. It dispatches them as one packet and returns true
        /// while any entity may still have events.
        /// </summary>
        private bool ReadAndDispatchEventNextPacket(int recording, Guid streamID, List<int> entityIDs, long time)
        {
            bool hasNextPacket = false;
            {
                Dictionary<int, List<DataEvent<int>>> dataEvents = new Dictionary<int, List<DataEvent<int>>>();
                foreach (int entityID in entityIDs)
                {
                    // Each entity's event list goes through TestDispatchEvents, which records it
                    // and updates the continue flag.
                    List<DataEvent<int>> eventsStamps = reader.GetDataEvents(recording, streamID, entityID, time, time + TimeStampDispatchInterval, endTime, stopSmart);
                    hasNextPacket = TestDispatchEvents(eventsStamps, dataEvents, entityID, hasNextPacket);
                }

                // send as yet unreleased hits in the next interval
                DispatchEvtDataEvents(streamID, time, time + TimeStampDispatchInterval, dataEvents);
            }

            return hasNextPacket;
        }
        /// <summary>
        /// Adds any non-null list, even an empty one, under its entity ID. An empty list or one
        /// whose last event is not marked Last keeps the stream going; null leaves the flag
        /// unchanged.
        /// </summary>
        private bool TestDispatchEvents(List<DataEvent<int>> eventsStamps,
            Dictionary<int, List<DataEvent<int>>> dataEvents,
            int entityID, bool hasNextPacket)
        {
            bool ret = hasNextPacket;
            if (eventsStamps != null)
            {
                dataEvents.Add(entityID, eventsStamps);
                // An empty window does not mean the end: the stream continues until a returned
                // event is marked Last or every entity returns null.
                if (!eventsStamps.Any())
                {
                    ret = true;
                }
                else if (!eventsStamps.Last().Last)
                {
                    ret = true;
                }
            }
            return ret;
        }
        #endregion
    }
}
