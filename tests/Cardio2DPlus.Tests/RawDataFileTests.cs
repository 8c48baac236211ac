/*
 * Writes a small raw data file per test with Writer, opens it with Dispatcher and checks headers,
 * ranged channel reads, replay of regions with its state events, frame streams, and refusal of
 * files with another magic or an older version. Sample makes each value encode its recording,
 * channel and sample index, and Samples gives the values expected for a time range, so a shifted,
 * missing or misplaced sample fails the comparisons. The constructor writes the file under a fresh
 * temporary name and Dispose deletes it; xUnit builds one instance per test, so tests never share
 * a file. Replay tests record the raised events and wait at most 10 s for Finished.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using Branelor.DataStream;
using Branelor.Dispatcher;
using Branelor.RawDataFileIO;
using Xunit;

namespace Cardio2DPlus.Tests
{
    /// <summary>
    /// A file written with Writer: recordings 3 (30 blocks) and 7 (5 blocks), one analog stream with
    /// channels 11, 12, 13 of int samples, Tick 100 µs, 50 samples per block.
    /// </summary>
    public class RawDataFileTests : IDisposable
    {
        private const long tick = 100;
        private const int blockSamples = 50;
        private static readonly int[] channels = { 11, 12, 13 };
        private readonly string file = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".raw");
        private readonly Guid fileGuid = Guid.NewGuid();
        private readonly Guid stream = Guid.NewGuid();

        public RawDataFileTests()
        {
            Write(file, "Cardio2D", "5.1");
        }

        public void Dispose()
        {
            File.Delete(file);
        }

        /// <summary>
        /// Recording, channel and sample index occupy separate decimal ranges: recording 3, channel
        /// 12, index 234 gives 3,000,000 + 120,000 + 234 = 3,120,234. The ranges stay apart because
        /// no recording here has more than 1500 samples.
        /// </summary>
        private static int Sample(int recording, int channel, long i) => recording * 1000000 + channel * 10000 + (int)i;

        /// <summary>
        /// the written samples at times in [from, to)
        /// </summary>
        private static int[] Samples(int recording, int channel, long from, long to)
        {
            long first = (from + tick - 1) / tick;
            // Returns the indices of samples whose time i × 100 lies in [from, to), with both ends
            // rounded up to whole ticks. For 23450 to 61000, the first index is (23450 + 99) / 100
            // = 235 and the end is (61000 + 99) / 100 = 610, which gives 375 samples at 23,500 to
            // 60,900 µs.
            return Enumerable.Range((int)first, (int)((to + tick - 1) / tick - first)).Select(i => Sample(recording, channel, i)).ToArray();
        }

        private void Write(string fileName, string magic, string version)
        {
            Writer writer = new Writer { Magic = magic };
            writer.Open(fileName);
            writer.WriteFileHdr(new FileHeader { ProgramVersion = version, Guid = fileGuid });
            foreach ((int recording, int blocks) in new[] { (3, 30), (7, 5) })
            {
                RecordingHeader hdr = new RecordingHeader { RecordingID = recording };
                hdr.AddAnalogStream(stream, Guid.Empty, enAnalogSubType.MultiChannelData, "Electrode Raw Data");
                foreach (int ch in channels)
                    hdr.AddAnalogStreamChannel(stream, new InfoChannel { ID = ch, Label = "µ" + ch, RawDataType = enRawDataType.Int32, Tick = tick, ConversionFactor = 0.5 });
                writer.WriteRecordingHdr(hdr);
                // Each block starts at b × 50 × 100 = b × 5000 µs. All three channels are written
                // for one block before the next, each with the 50 samples of that block's time
                // range.
                for (long b = 0; b < blocks; b++)
                {
                    foreach (int ch in channels)
                        writer.WriteAnalog(stream, ch, b * blockSamples * tick, Samples(recording, ch, b * blockSamples * tick, (b + 1) * blockSamples * tick), 4);
                }
                // The duration is blocks × 5000 µs: 150,000 for recording 3, as asserted below,
                // and 25,000 for recording 7.
                writer.FinishRecording(blocks * blockSamples * tick);
            }
            writer.Close();
        }

        private Dispatcher Open()
        {
            Dispatcher dispatcher = new Dispatcher { FileMagic = "Cardio2D" };
            dispatcher.FileOpen(file);
            return dispatcher;
        }

        [Fact]
        public void WrittenFileOpensWithItsHeadersAndGuids()
        {
            Dispatcher dispatcher = Open();

            Assert.True(dispatcher.IsFileOpen);
            Assert.Equal(fileGuid, dispatcher.FileHeader.Guid);
            Assert.Equal(new List<int> { 3, 7 }, dispatcher.GetRecordingIDs());
            Assert.Equal(150000, dispatcher.RecordingHeader[3].Duration);
            InfoStreamAnalog analog = dispatcher.RecordingHeader[7].AnalogStreams[stream];
            Assert.Equal(enAnalogSubType.MultiChannelData, analog.DataSubType);
            Assert.Equal(channels.ToList(), analog.Entities.GetIDs());
            InfoChannel channel = analog.Entities.GetItems().Values.First();
            // Channels written as Int32 are expected to come back with the RawDataType Int.
            Assert.Equal(enRawDataType.Int, channel.RawDataType);
            Assert.Equal(tick, channel.Tick);
            Assert.Equal("µ11", channel.Label);
            Assert.Equal(0.5, channel.ConversionFactor);
            dispatcher.FileClose();
        }

        [Fact]
        public void GetChannelDataGivesTheWrittenSamplesOfARange()
        {
            Dispatcher dispatcher = Open();

            // crosses block borders and the location table entry of block 10
            Dictionary<long, int[]> data = dispatcher.GetChannelData<int>(3, stream, 12, 23450, 61000);
            // The range comes back as one array keyed by the requested start 23450, not by the
            // first sample time 23500.
            Assert.Equal(23450, data.Single().Key);
            Assert.Equal(Samples(3, 12, 23450, 61000), data[23450]);

            // Without a range the whole of recording 7 is read, 5 blocks from 0 to 25,000 µs, into
            // one array.
            Dictionary<long, int[]> all = dispatcher.GetChannelData<int>(7, stream, 13);
            Assert.Equal(Samples(7, 13, 0, 25000), all.Single().Value);
            dispatcher.FileClose();
        }

        [Fact]
        public void StartReplaysTwoRegionsAsPacketsWithStatesInOrder()
        {
            Dispatcher dispatcher = Open();
            var states = new List<(int recording, DispatcherBase.enState state)>();
            var received = new Dictionary<int, List<int>>[] { new Dictionary<int, List<int>>(), new Dictionary<int, List<int>>() };
            var froms = new List<long>();
            var finished = new ManualResetEventSlim();
            dispatcher.EvtState += (sender, e) =>
            {
                states.Add((e.Recording, e.State));
                if (e.State == DispatcherBase.enState.Finished)
                    finished.Set();
            };
            dispatcher.EvtRawDataInt32 += (s, packet) =>
            {
                // Records each packet's From for the analog stream, and -1 for any other sender.
                froms.Add(s == stream ? packet.From : -1);
                // Packets go to the region whose NewROI state was seen last, which relies on
                // NewROI being raised before its region's packets; a packet arriving before any
                // NewROI would index -1 and throw.
                Dictionary<int, List<int>> region = received[states.Count(x => x.state == DispatcherBase.enState.NewROI) - 1];
                foreach (KeyValuePair<int, DataChunk<int>> chunk in packet.Data)
                {
                    if (!region.ContainsKey(chunk.Key))
                        region.Add(chunk.Key, new List<int>());
                    // Chunks are appended in arrival order, so the comparison below also catches
                    // gaps, repeats or misordering across packets.
                    region[chunk.Key].AddRange(chunk.Value.Data);
                }
            };
            var rois = new List<DispatcherBase.RegionOfInterest>
            {
                new DispatcherBase.RegionOfInterest { From = 20000, To = 47000 },
                new DispatcherBase.RegionOfInterest { From = 100000, To = 120000 }
            };

            dispatcher.Start(3, new ValueTuple<Guid, List<int>>(stream, channels.ToList()), rois, false);

            Assert.True(finished.Wait(10000));
            Assert.Equal(new[] { DispatcherBase.enState.NewRecording, DispatcherBase.enState.NewROI, DispatcherBase.enState.FinishROI, DispatcherBase.enState.NewROI, DispatcherBase.enState.FinishROI, DispatcherBase.enState.Finished }, states.Select(x => x.state).ToArray());
            Assert.All(states, x => Assert.Equal(3, x.recording));
            // The first packet of each region must start at that region's From.
            Assert.Contains(20000L, froms);
            Assert.Contains(100000L, froms);
            for (int r = 0; r < rois.Count; r++)
            {
                foreach (int ch in channels)
                    Assert.Equal(Samples(3, ch, rois[r].From, rois[r].To), received[r][ch]);
            }
            dispatcher.FileClose();
        }

        [Fact]
        public void AStartDuringAReplayLeavesItsRegionsAndReplayReportsTheReplayedRecording()
        {
            Dispatcher dispatcher = Open();
            var states = new List<(int recording, DispatcherBase.enState state)>();
            // The handler blocks in each NewROI until the gate is set, for up to 10 s, which holds
            // the replay inside the first region while the second Start is issued.
            var gate = new ManualResetEventSlim();
            // An auto-reset event, because Finished is awaited twice and each wait must see a new
            // Finished.
            var finished = new AutoResetEvent(false);
            dispatcher.EvtState += (sender, e) =>
            {
                states.Add((e.Recording, e.State));
                if (e.State == DispatcherBase.enState.NewROI)
                    gate.Wait(10000);
                if (e.State == DispatcherBase.enState.Finished)
                    finished.Set();
            };
            var rois = new List<DispatcherBase.RegionOfInterest>
            {
                new DispatcherBase.RegionOfInterest { From = 20000, To = 47000 },
                new DispatcherBase.RegionOfInterest { From = 100000, To = 120000 }
            };
            var streams = new List<(Guid streamID, List<int> entityIDs)> { (stream, channels.ToList()) };

            // the short Start comes while the thread waits in the first region; it is ignored
            dispatcher.Start(3, streams, rois, false);
            dispatcher.Start(3, streams);
            gate.Set();
            Assert.True(finished.WaitOne(10000));
            // Both regions of the first Start were replayed, so the short Start did not replace
            // them.
            Assert.Equal(2, states.Count(x => x.state == DispatcherBase.enState.NewROI));
            // The caller's region objects keep their From values after the replay.
            Assert.Equal(new long[] { 20000, 100000 }, rois.Select(r => r.From));

            // the timer driven Replay reports its own recording, not the one of the Start before
            states.Clear();
            // With ReplayUntilStop off, the replay of recording 7 ends and raises Finished, which
            // the wait below needs.
            dispatcher.ReplayUntilStop = false;
            dispatcher.Replay(7, streams);
            Assert.True(finished.WaitOne(10000));
            Assert.Equal(new[] { DispatcherBase.enState.NewRecording, DispatcherBase.enState.NewROI, DispatcherBase.enState.FinishROI, DispatcherBase.enState.Finished }, states.Select(x => x.state).ToArray());
            Assert.All(states, x => Assert.Equal(7, x.recording));
            dispatcher.FileClose();
        }

        [Fact]
        public void AFrameStreamOfTwoEntitiesReplaysTheFramesOfBoth()
        {
            string other = file + ".frames";
            Guid frames = Guid.NewGuid();
            try
            {
                Writer writer = new Writer { Magic = "Cardio2D" };
                writer.Open(other);
                writer.WriteFileHdr(new FileHeader { ProgramVersion = "5.1", Guid = fileGuid });
                RecordingHeader hdr = new RecordingHeader { RecordingID = 1, Duration = 3000 };
                hdr.FrameStreams.Add(frames, new InfoStream<InfoFrame, string> { Stream = frames, StreamType = enStreamType.Frame, DataSubType = "" });
                // Entity IDs 1 and 2 map to indices 0 and 1, which is why entityItemCount is
                // indexed by id - 1 below.
                hdr.entityIdToInt[frames] = new Dictionary<int, int> { { 1, 0 }, { 2, 1 } };
                foreach (int id in new[] { 1, 2 })
                {
                    InfoFrame frame = new InfoFrame { ID = id, RawDataType = enRawDataType.Short, Tick = 1000 };
                    frame.SensorConversionFactors[(0, 0)] = 1;
                    hdr.FrameStreams[frames].Entities.Add(frame);
                    hdr.entityItemCount[id - 1] = 0;
                }
                writer.WriteRecordingHdr(hdr);
                for (short t = 0; t < 3; t++)
                {
                    foreach (short id in new short[] { 1, 2 })
                        writer.WriteFrame(frames, id, t * 1000, new short[] { id, t }, 2);
                }
                writer.FinishRecording(3000);
                writer.Close();

                Dispatcher dispatcher = new Dispatcher { FileMagic = "Cardio2D" };
                dispatcher.FileOpen(other);
                var received = new List<(int, long, short, short)>();
                var finished = new ManualResetEventSlim();
                dispatcher.EvtRawDataInt16 += (s, packet) => received.AddRange(packet.Data.Values.Select(c => (c.ID, c.TimeStamp, c.Data[0], c.Data[1])));
                dispatcher.EvtState += (sender, e) =>
                {
                    if (e.State == DispatcherBase.enState.Finished)
                        finished.Set();
                };

                // Passes a null entity list with the frame stream; the expected result holds the
                // frames of both entities.
                dispatcher.Start(1, (frames, null));

                Assert.True(finished.Wait(10000));
                // Received frames are sorted before the comparison, so the order in which the two
                // entities' frames arrive does not matter.
                Assert.Equal(new[] { 1, 2 }.SelectMany(id => new[] { 0, 1, 2 }.Select(t => (id, t * 1000L, (short)id, (short)t))), received.OrderBy(x => x));
                dispatcher.FileClose();
            }
            finally
            {
                File.Delete(other);
            }
        }

        [Fact]
        public void FilesOfAnotherMagicOrPriorTo5AreRefused()
        {
            string other = file + ".other";
            try
            {
                Write(other, "Other", "5.1");
                // The written magic differs from the dispatcher's FileMagic, so opening throws
                // ExcFileIO.
                Assert.Throws<ExcFileIO>(() => new Dispatcher { FileMagic = "Cardio2D" }.FileOpen(other));

                // the version is the major number of ProgramVersion; older files go to RawDataDispatcher, which refuses them
                Write(other, "Cardio2D", "4.9");
                // GetFileInfo works on a dispatcher without FileMagic set and reports the file's
                // own magic with the major version.
                InfoFile info = new Dispatcher().GetFileInfo(other);
                Assert.Equal(("Cardio2D", 4), (info.Magic, info.Version));
                Assert.Throws<ExcFileIO>(() => new RawDataDispatcher().FileOpen(other));

                // a foreign file has no magic and does not throw
                File.WriteAllText(other, "no raw data");
                Assert.Equal("", new RawDataDispatcher().GetFileInfo(other).Magic);
            }
            finally
            {
                File.Delete(other);
            }
        }
    }
}
