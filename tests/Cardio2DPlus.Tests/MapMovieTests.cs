/*
 * Tests drawing electrode maps, filling a sample buffer, stepping a movie over a buffer and
 * writing an AVI file. NewMapCreator builds a map creator with four electrodes in row 3 of an 8 x
 * 8 grid, and Snapshot makes one map synchronously and catches the bitmap from EvtNewMap.
 * FilledBuffer fills channels 1 and 3 through the buffer's own EvtNeedUpdate handler, and the
 * movie tests draw their maps from it. Those tests wait, with timeouts, on events set from
 * EvtState and EvtNewMap handlers.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using Branelor.CardioFileIO.Movie;
using Branelor.MathTools;
using IxvoVex;
using Xunit;
using Buffer = Branelor.Tools.Buffer;

namespace Cardio2DPlus.Tests
{
    public class MapMovieTests
    {
        // Electrodes 1..4 in row 3 at columns 2, 4, 6 and 5 of the default 8 x 8 grid
        // (centre of column c, row r at 20 + 40 c, 20 + 40 r).
        private static MapCreator NewMapCreator(long min, long max)
        {
            var map = new MapCreator(new MapCreatorProperty { Min = min, Max = max, MapColor = enMapColor.Jet });
            // Each pair is (electrode ID, grid column). Electrode 4 sits at column 5, between
            // electrodes 2 and 3, so the missing-value test can look at a pixel surrounded by
            // known values.
            var channels = new[] { (1, 2), (2, 4), (3, 6), (4, 5) }
                .Select(c => new MapCreator.Channel { ID = c.Item1, Name = c.Item1.ToString(), GridColumn = c.Item2, GridRow = 3 }).ToList();
            map.SetChannelLayout(8, 8, channels, false);
            return map;
        }

        private static Bitmap Snapshot(MapCreator map, List<int> show, Dictionary<int, long> values)
        {
            Bitmap result = null;
            // Snapshot relies on Synchron so that EvtNewMap has set result by the time Create
            // returns; otherwise it could return null.
            map.Synchron = true;
            map.EvtNewMap += (s, e) => result = e.Map;
            map.Create(1000, show, values, new Dictionary<int, long>());
            return result;
        }

        [Fact]
        public void MapShowsTheScaleColoursAtTheElectrodes()
        {
            // On the 0..100 scale, 0, 50 and 100 are the bottom, middle and top of the Jet scale.
            // Electrode 1 at column 2 is drawn at x = 20 + 40 × 2 = 100, and row 3 is at y = 140.
            Bitmap map = Snapshot(NewMapCreator(0, 100), new List<int> { 1, 2, 3 }, new Dictionary<int, long> { { 1, 0 }, { 2, 50 }, { 3, 100 } });

            Assert.Equal(Color.FromArgb(0, 0, 128).ToArgb(), map.GetPixel(100, 140).ToArgb());   // Min: dark blue
            Assert.Equal(Color.FromArgb(128, 255, 128).ToArgb(), map.GetPixel(180, 140).ToArgb()); // middle: green
            Assert.Equal(Color.FromArgb(128, 0, 0).ToArgb(), map.GetPixel(260, 140).ToArgb());   // Max: dark red
        }

        [Theory]
        [InlineData(Interpolate.enMissingData.interpolate, true)]
        [InlineData(Interpolate.enMissingData.mask, false)]
        public void ShownChannelWithoutValueIsInterpolatedOrMasked(Interpolate.enMissingData missing, bool coloured)
        {
            MapCreator creator = NewMapCreator(0, 100);
            creator.Property.MissingChannelInterpolation = missing;
            Bitmap map = Snapshot(creator, new List<int> { 1, 2, 3, 4 }, new Dictionary<int, long> { { 1, 0 }, { 2, 50 }, { 3, 100 } });

            // Pixel (220, 140) is electrode 4 at column 5. With interpolation it gets a colour
            // from its neighbours. Masked, it stays white.
            Assert.Equal(coloured, map.GetPixel(220, 140).ToArgb() != Color.White.ToArgb());
        }

        [Fact]
        public void BufferAsksForWhatItLacksAndReportsOnce()
        {
            // A Tick of 100 makes 0..10000 hold 100 samples.
            var buffer = new Buffer { Tick = 100 };
            buffer.AddChannel(1);
            var asked = new List<long>();
            int finished = 0;
            // The source hands out at most 30 samples per request; sample value = time / 100.
            buffer.EvtNeedUpdate += (s, e) =>
            {
                asked.Add(e.From);
                buffer.AddData(1, e.From, Enumerable.Range((int)(e.From / 100), (int)Math.Min(30, (e.To - e.From) / 100)).ToArray());
            };
            buffer.EvtUpdateFinished += (s, e) => finished++;

            buffer.ResizeBuffer(0, 10000, true);
            // The handler gives at most 30 samples (3000 time units) per request, so the buffer
            // asks four times: 0, 3000, 6000 and 9000. The last request gets only 10 samples, yet
            // EvtUpdateFinished is raised once for the whole resize.
            Assert.Equal(new long[] { 0, 3000, 6000, 9000 }, asked);
            Assert.Equal(1, finished);
            Assert.Equal(Enumerable.Range(0, 100), buffer.Get(1));

            asked.Clear();
            // Only 10000..12000 is missing, so a single request brings 20 samples, values
            // 100..119. That gives Max 119 and value 77 at time 7700.
            buffer.ResizeBuffer(5000, 12000, false); // keeps 5000..10000, asks only for the rest
            Assert.Equal(new long[] { 10000 }, asked);
            Assert.Equal(2, finished);
            Assert.Equal(119, buffer.Max());
            Assert.Equal(77, buffer.Get(new List<int> { 1 }, 7700)[1]);
        }

        private static Buffer FilledBuffer()
        {
            var buffer = new Buffer { Tick = 100 };
            buffer.AddChannel(1);
            buffer.AddChannel(3);
            buffer.EvtNeedUpdate += (s, e) =>
            {
                foreach (int ch in buffer.ChIDs)
                {
                    // Values restart at 0 for each request, so they are sample indexes within that
                    // request.
                    buffer.AddData(ch, e.From, Enumerable.Range(0, (int)((e.To - e.From) / 100)).ToArray());
                }
            };
            buffer.ResizeBuffer(0, 100000, true);
            return buffer;
        }

        [Fact]
        public void MovieMakesOneMapPerStepAndEndsWithBothFinishedStates()
        {
            MapCreator map = NewMapCreator(0, 1000);
            var maps = new List<long>();
            // From 1000 to 5000 in steps of 1000 gives five maps, including both ends.
            map.EvtNewMap += (s, e) => maps.Add(e.TimeStamp); // before the movie's own handler
            var movie = new MovieCreator(FilledBuffer(), map, new PropertyMovie { From = 1000, To = 5000, SampleInterval = 1000 })
            {
                ProcessDataChIDs = new List<int> { 1, 3 },
                ShowChIDs = new List<int> { 1, 3 },
                ConversionFactor = 1,
            };
            var states = new List<(MovieCreator.enTask, MovieCreator.enTaskState)>();
            var done = new ManualResetEvent(false);
            movie.EvtState += (s, e) =>
            {
                states.Add((e.Task, e.TaskState));
                if (e.Task == MovieCreator.enTask.CreateMovie && e.TaskState == MovieCreator.enTaskState.Finished)
                {
                    done.Set();
                }
            };

            movie.StartMovie();
            Assert.True(done.WaitOne(10000));
            Assert.Equal(new long[] { 1000, 2000, 3000, 4000, 5000 }, maps);
            Assert.Contains((MovieCreator.enTask.MovieRun, MovieCreator.enTaskState.Finished), states);
            // The MovieRun Finished state must come before the last state, which must itself be
            // Finished.
            Assert.Equal(MovieCreator.enTaskState.Finished, states.Last().Item2);
        }

        [Fact]
        public void StoppingAPausedMovieEndsItEarly()
        {
            MapCreator map = NewMapCreator(0, 1000);
            MovieCreator movie = null;
            int maps = 0;
            var first = new ManualResetEvent(false);
            var runEnded = new ManualResetEvent(false);
            // Pausing inside the first map's handler holds the movie after one map. The movie
            // variable is assigned before StartMovie, so the closure sees it.
            map.EvtNewMap += (s, e) =>
            {
                movie.PauseMovie(true);
                maps++;
                first.Set();
            };
            // Unpaused, 0..90000 in steps of 100 would give 901 maps, so a count of one proves
            // that Stop ended the run.
            movie = new MovieCreator(FilledBuffer(), map, new PropertyMovie { From = 0, To = 90000, SampleInterval = 100 })
            {
                ProcessDataChIDs = new List<int> { 1 },
                ShowChIDs = new List<int> { 1 },
            };
            movie.EvtState += (s, e) =>
            {
                if (e.Task == MovieCreator.enTask.MovieRun && e.TaskState == MovieCreator.enTaskState.Finished)
                {
                    runEnded.Set();
                }
            };

            movie.StartMovie();
            Assert.True(first.WaitOne(10000));
            // The run must still be going after 300 ms, which shows a paused movie does not finish
            // on its own.
            Assert.False(runEnded.WaitOne(300));
            movie.StopMovie();
            Assert.True(runEnded.WaitOne(10000));
            Assert.Equal(1, maps);
        }

        [Theory]
        [InlineData(enMovieCompression.Off, "00db")]
        [InlineData(enMovieCompression.On, "00dc")]
        public void RecordedMovieIsAnAviWithOneFramePerMap(enMovieCompression compression, string chunk)
        {
            string file = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".avi");
            try
            {
                // Compression picks the chunk ID written for each frame: "00db" when off, "00dc"
                // when on.
                var recorder = new MovieRecorder(new PropertyMovie { Compression = compression });
                var states = new List<MovieRecorder.enTaskState>();
                recorder.EvtState += (s, e) => states.Add(e.TaskState);
                recorder.Start(file, 80, 60, true);
                recorder.AddLegend(new Bitmap(20, 60));
                for (int i = 0; i < 3; i++)
                {
                    recorder.AddMap(new Bitmap(320, 320));
                }
                recorder.Stop();
                // The second Stop must add no further state, which the two-entry state list
                // checks.
                recorder.Stop();

                byte[] avi = File.ReadAllBytes(file);
                string text = Encoding.ASCII.GetString(avi);
                Assert.StartsWith("RIFF", text);
                Assert.Equal("AVI ", text.Substring(8, 4));
                // The RIFF size field counts everything after the first 8 bytes.
                Assert.Equal(avi.Length - 8, BitConverter.ToInt32(avi, 4));
                // The avih data starts at byte 32, after RIFF (12), LIST hdrl (12) and the avih
                // chunk header (8). Total frames is its fifth DWORD, at 48, and width is its
                // ninth, at 64.
                Assert.Equal(3, BitConverter.ToInt32(avi, 48)); // avih total frames
                Assert.Equal(95, BitConverter.ToInt32(avi, 64)); // width: map 80 + legend 60 / 4
                int idx1 = text.LastIndexOf("idx1");
                // idx1 holds one 16-byte entry per frame, and each entry starts with the frame's
                // chunk ID.
                Assert.Equal(3 * 16, BitConverter.ToInt32(avi, idx1 + 4));
                Assert.Equal(3, Enumerable.Range(0, 3).Count(i => text.Substring(idx1 + 8 + 16 * i, 4) == chunk));
                Assert.Equal(new List<MovieRecorder.enTaskState> { MovieRecorder.enTaskState.Running, MovieRecorder.enTaskState.Finished }, states);
                Assert.False(recorder.IsRecording);
            }
            finally
            {
                File.Delete(file);
            }
        }
    }
}
