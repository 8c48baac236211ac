/*
 * Tests the analysis end to end with synthetic data. Signal builds raw samples of a beat shape at
 * known times, and Analyze feeds them to an Analyzer packet by packet for each region of interest.
 * The tests then compare detected Na peaks, latencies, averages, QT, saved and re-read results and
 * CSV exports with values that follow from those known times. One test instead runs a Generator
 * recording through StandInMainWindow and checks the rate, conduction delays and QT the generator
 * built in. Every noise source is a seeded Random, so each run sees the same samples.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Branelor.CardioFileIO;
using Branelor.CardioTools;
using Branelor.DataStream;
using CardioInstruments;
using RecordingStandIn;
using Xunit;

namespace Cardio2DPlus.Tests
{
    public class AnalyzerTests
    {
        /// <summary>
        /// tick is the sample period in µs; qt is the T-wave offset Signal uses by default, which
        /// the averages and the dose-response export measure back as about 300 ms.
        /// </summary>
        private const long tick = 100, interval = 700000, qt = 300000;
        /// <summary>Beats every 700 ms from 100 ms; two regions of interest with a gap between.</summary>
        private static readonly long[][] rois = { new long[] { 0, 3000000 }, new long[] { 4000000, 6000000 } };
        /// <summary>
        /// The beats follow the 700 ms interval, but 3.6 s falls in the gap between the two regions
        /// and is left out, so the first region holds five beats and the second three.
        /// </summary>
        private static readonly long[] beats = { 100000, 800000, 1500000, 2200000, 2900000, 4300000, 5000000, 5700000 };

        /// <summary>Settings with one recording, 0.1 µV per raw value, fixed threshold -200 µV and QT on.</summary>
        private static SettingsMEA Settings()
        {
            SettingsMEA settings = new SettingsMEA();
            // The one recording has ID 0, dose 1000 pM and a 6 s length; ExportDoseResponse later
            // prints this dose.
            settings.Experiment.InfoRecordings.Add(new PropertyExperiment.InfoRecording(0, enRecordingType.Control, 1000, "", 6000000));
            // At 100 nV per raw value, raw 1000 is 100 µV, so Signal's spike from +1000 to -4000
            // raw crosses the -200 µV threshold.
            settings.DataSource.ConversionFactor = 100;
            settings.Analyze.AddRecordings(new List<int> { 0 });
            settings.Analyze.QTAnalyzerOn = true;
            settings.Analyze.GetRecording(0).HBDetectMode = enHBDetectMode.FixedAmplitude;
            settings.Analyze.GetRecording(0).DetectFixedThresholdAS = "-200 µV";
            return settings;
        }

        /// <summary>The electrodes of grid row 1, columns 1 to 4; beats reach column c after c-1 ms.</summary>
        private static List<int> Channels(SettingsMEA settings)
        {
            // The IDs are returned in column order, so index i is column i+1, which Analyze delays
            // by i ms.
            return Enumerable.Range(1, 4).Select(col => settings.MEA.Channels.Values.First(ch => ch.DisplayGridColumn == col && ch.DisplayGridRow == 1).ID).ToList();
        }

        /// <summary>Raw value at t of a channel whose beats come latency µs late: a fast spike from
        /// +100 to -400 µV (minimum at the beat) and a T wave of +60 µV peaking qt after it, plus noise.</summary>
        private static int Signal(long t, long latency, Random noise, long[] beatTimes, long qtInterval, long rise = 400)
        {
            // Uniform noise of -30 to 30 raw (±3 µV), drawn once per sample, so a spike's
            // peak-to-peak of 5000 raw stays within 4940 to 5060.
            double x = noise.Next(-30, 31);
            foreach (long beat in beatTimes)
            {
                // d is the time relative to this channel's copy of the beat; each beat adds its T
                // wave, and the beat whose spike window holds t also adds spike samples.
                long d = t - beat - latency;
                // Linear ramp from +1000 at d = -rise to -4000 at d = 0, so the minimum lies
                // exactly on the beat; after it the value recovers linearly over 2 ms.
                if (d >= -rise && d <= 0)
                    x += 1000 - 5000.0 * (d + rise) / rise;
                else if (d > 0 && d < 2000)
                    x += -4000 * (1 - d / 2000.0);
                // Gaussian T wave of 600 raw peaking qtInterval after the beat, with a 30 ms width
                // parameter.
                x += 600 * Math.Exp(-Math.Pow((d - qtInterval) / 30000.0, 2));
            }
            return (int)Math.Round(x);
        }

        /// <summary>Feeds a recording the way Control does: new recording, then per region a new ROI
        /// and packets of 37 ms (so beats straddle packets), then Finish.</summary>
        private static void Analyze(Analyzer analyzer, SettingsMEA settings, int recordingID, long qtInterval = qt)
        {
            List<int> chIDs = Channels(settings);
            analyzer.Results.AddRecording(recordingID, chIDs);
            analyzer.SetNewRecording(recordingID, chIDs);
            // One seeded Random serves every channel and packet, so the noise depends on the
            // packet order and size.
            Random noise = new Random(1);
            foreach (long[] roi in rois)
            {
                analyzer.SetNewROI();
                // Packets of 370 samples; the last one of a region is cut at its end, e.g. 2997 to
                // 3000 ms gives 30 samples.
                for (long from = roi[0]; from < roi[1]; from += 37000)
                {
                    long to = Math.Min(from + 37000, roi[1]);
                    var data = new Dictionary<int, DataChunk<int>>();
                    for (int i = 0; i < chIDs.Count; i++)
                    {
                        int[] samples = new int[(to - from) / tick];
                        for (int s = 0; s < samples.Length; s++)
                            samples[s] = Signal(from + s * tick, i * 1000, noise, beats, qtInterval);
                        data.Add(chIDs[i], new DataChunk<int>(chIDs[i], from, false, samples));
                    }
                    analyzer.NewRawData(new RawDataPacket<int>(from, to, data));
                }
            }
            analyzer.Finish();
        }

        /// <summary>What the stand-in run does not reach: two regions with a gap, beats straddling packets,
        /// the spike's maximum, interpolated latencies and averaging windows that must fit their region.</summary>
        [Fact]
        public void RegionsPacketsMaximaInterpolationAndAveragingWindows()
        {
            SettingsMEA settings = Settings();
            Analyzer analyzer = new Analyzer(settings);
            int averages = 0;
            analyzer.EvtHBAverage += (s, e) => averages++;
            Analyze(analyzer, settings, 0);

            List<int> chIDs = Channels(settings);
            for (int i = 0; i < chIDs.Count; i++)
                Assert.Equal(beats.Select(b => b + i * 1000), analyzer.Results.GetNaPeaks(0, chIDs[i]).Select(p => p.MinimumTimeStamp));
            NaPeak first = analyzer.Results.GetNaPeaks(0, chIDs[0])[0];
            // The maximum is Signal's +1000 point, 400 µs (the default rise) before the minimum at
            // 100000.
            Assert.Equal(99600, first.MaximumTimeStamp);
            Assert.InRange(first.MaximumAmplitude - first.MinimumAmplitude, 4940, 5060);

            // Column 5 of the same row lies beyond column 4, so it gets nearly its latency.
            NaPeak2D naPeak2D = analyzer.Results.GetNaPeaks2D(0)[3];
            int col5 = settings.MEA.Channels.Values.First(ch => ch.DisplayGridColumn == 5 && ch.DisplayGridRow == 1).ID;
            Assert.InRange(naPeak2D.InterpolatedLatencies[col5], 2000, 3000);
            Assert.Equal(56, naPeak2D.InterpolatedLatencies.Count);

            // Windows of -50..500 ms that fit a region: 4 in the first, 2 in the second.
            Results.Average average = analyzer.Results.GetAverage(0, chIDs[2]);
            // Windows run from 50 ms before to 500 ms after a beat: in 0 to 3 s the beats at 0.1,
            // 0.8, 1.5 and 2.2 s fit while 2.9 s would end at 3.4 s; in 4 to 6 s, 4.3 and 5.0 s
            // fit while 5.7 s would end at 6.2 s; 6 in all.
            Assert.Equal(6, average.Samples);
            // 550 ms at 0.1 ms per sample, plus the first sample, gives 5501 points.
            Assert.Equal(5501, average.Mean.Length);
            // Index 500 is 50 ms into the window, the beat itself, where each averaged beat sits
            // at -4000 raw plus noise.
            Assert.InRange(average.Mean[500], -4030, -3970);
            Assert.Equal(4, averages);
        }

        /// <summary>A 4 × 4 stand-in recording, 3 s at 60 beats/min paced at grid 0,0 with 0.2 m/s, without
        /// and with compound, opened and re-analysed through MainForm's Control with the default parameters.</summary>
        [Fact]
        public void AStandInRecordingReAnalysedThroughControlGivesItsRateLatenciesAndQT()
        {
            var options = new Generator.Options
            {
                Columns = 4, Rows = 4, Duration = 3000000,
                Recordings = new List<Generator.Recording> { new Generator.Recording(enRecordingType.Control, 0), new Generator.Recording(enRecordingType.micro_gal, 100000) }
            };
            // Run gets a new folder under the temporary path, so no files from earlier runs are
            // found there.
            StandInMainWindow.Run(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString()), options, (form, control, file) =>
            {
                StandInMainWindow.Analyze(control);

                ResultsIO results = control.Analyzer.Results;
                PropertyMEA mea = control.Settings.MEA;
                // 1 ms per electrode distance from the pacemaker, at the nearest sample
                Func<int, long> delay = ch => 100 * (long)Math.Round(Math.Sqrt(Math.Pow(mea.Channels[ch].DisplayGridColumn, 2) + Math.Pow(mea.Channels[ch].DisplayGridRow, 2)) * 10);
                // Each recording's dose is its index times 100000 pM: 0 and 100 nM, where
                // Generator.QT gives 300000 and about 409091 µs.
                Assert.Equal(new List<int> { 0, 1 }, results.GetRecordingIDs());
                // At 60 beats/min the generator puts the first beat at half the 1 s interval plus
                // delay; e.g. the electrode at column 1, row 1 lies √2 pitches away, 1.414 ms,
                // rounded to 1400 µs.
                foreach (int recordingID in new[] { 0, 1 })
                    foreach (int ch in mea.ProcessDataChIDs)
                        Assert.Equal(new[] { 500000, 1500000, 2500000 }.Select(t => t + delay(ch)), results.GetNaPeaks(recordingID, ch).Select(p => p.TimeStamp));
                // The second beat of recording 1; with the corners missing, the electrodes nearest
                // grid 0,0 are one pitch away, so the beat is stamped 1500000 + 1000.
                NaPeak2D beat = results.GetNaPeaks2D(1)[1];
                Assert.Equal(1501000, beat.TimeStamp);
                // Latencies count from that earliest electrode, hence delay minus 1000.
                Assert.Equal(mea.ProcessDataChIDs.Select(ch => delay(ch) - 1000), mea.ProcessDataChIDs.Select(ch => beat.Latencies[ch]));
                // Along grid row 0 from column 1 to 2: one electrode distance in 1 ms.
                List<int> row0 = new[] { 1, 2 }.Select(col => mea.Channels.Values.First(c => c.DisplayGridColumn == col && c.DisplayGridRow == 0).ID).ToList();
                // 200 µm over 1000 µs is 0.2 µm/µs, i.e. 0.2 m/s, compared to 6 decimals.
                Assert.Equal(0.2, new NaPeak2DPath(beat, enPropagationPath.Complete, row0, mea).Complete.Velocity, 6);
                // 300 ms without compound, 409 ms with 100 nM; the T peak of an average of two noisy beats within 5 ms
                foreach (int recordingID in new[] { 0, 1 })
                    foreach (int ch in mea.ProcessDataChIDs)
                        Assert.InRange(results.GetQTFromAverage(recordingID, ch).TTimeStamp, Generator.QT(recordingID * 100000) - 5000, Generator.QT(recordingID * 100000) + 5000);
            });
        }

        /// <summary>
        /// The two Signal calls are summed sample by sample, so each sample carries two noise draws
        /// and the T waves of all four beats.
        /// </summary>
        [Fact]
        public void RiseTimeDeadTimeAndNoiseThresholdDecideABeat()
        {
            SettingsMEA settings = Settings();
            PropertyAnalyzeRecording p = settings.Analyze.GetRecording(0);
            p.HBDetectMode = enHBDetectMode.SignalDependent;
            Analyzer analyzer = new Analyzer(settings);
            analyzer.Results.AddRecording(0, new List<int> { 1 });
            analyzer.SetNewRecording(0, new List<int> { 1 });
            analyzer.SetNewROI();
            Random noise = new Random(2);
            // A beat, one 50 ms later (within the 200 ms dead time), one rising over 3 ms (beyond
            // the 1 ms maximum), then a good one.
            int[] data = Enumerable.Range(0, 20000).Select(s => Signal(s * tick, 0, noise, new long[] { 100000, 150000, 1600000 }, qt)
                + Signal(s * tick, 0, noise, new long[] { 800000 }, qt, 3000)).ToArray();
            // All 20000 samples (2 s) arrive as one packet starting at 0.
            analyzer.NewRawData(new RawDataPacket<int>(0, 2000000, new Dictionary<int, DataChunk<int>> { { 1, new DataChunk<int>(1, 0, true, data) } }));
            analyzer.Finish();
            Assert.Equal(new long[] { 100000, 1600000 }, analyzer.Results.GetNaPeaks(0, 1).Select(n => n.TimeStamp));
        }

        [Fact]
        public void SavedResultsReadBackAndAManualQTSurvivesReAnalysis()
        {
            // a folder whose name holds the extension: the average file goes beside the results file, not elsewhere
            string folder = Path.Combine(Path.GetTempPath(), ResultsFile.Extension + Guid.NewGuid());
            string file = Path.Combine(folder, "results." + ResultsFile.Extension);
            try
            {
                Directory.CreateDirectory(folder);
                SettingsMEA settings = Settings();
                settings.GUID = Guid.NewGuid();
                // A non-default electrode distance, checked after reading to show the MEA settings
                // travel with the results.
                settings.MEA.ElectrodeDistance = 100;
                Analyzer analyzer = new Analyzer(settings);
                Analyze(analyzer, settings, 0);
                int ch = Channels(settings)[1];
                // A hand-set T point 250 ms after the beat; ManuallyChanged marks it to be kept by
                // re-analysis.
                QTIntervalAve manual = new QTIntervalAve(-9) { TTimeStamp = 250000, TAmplitude = 7, ManuallyChanged = true };
                analyzer.Results.SetQTFromAverage(0, ch, manual);
                // A latency edited on beat 2, which must come back from the file unchanged.
                analyzer.GetNaPeak2D(0, 2).Latencies[ch] = 1500;
                analyzer.Results.Save(file);

                SettingsMEA readSettings = new SettingsMEA();
                Analyzer read = new Analyzer(readSettings);
                // FileGUID reads the GUID from the file before Read loads anything.
                Assert.Equal(settings.GUID, read.Results.FileGUID(file));
                read.Results.Read(file);
                // Read also fills the settings the new Analyzer holds: GUID, threshold and
                // electrode distance.
                Assert.Equal(settings.GUID, readSettings.GUID);
                Assert.Equal("-200 µV", readSettings.Analyze.GetRecording(0).DetectFixedThresholdAS);
                Assert.Equal(100, readSettings.MEA.ElectrodeDistance);
                Assert.Equal(new List<int> { 0 }, read.Results.GetRecordingIDs());
                Assert.Equal(analyzer.Results.GetNaPeaks(0, ch).Select(p => p.MaxSlope), read.Results.GetNaPeaks(0, ch).Select(p => p.MaxSlope));
                Assert.Equal(analyzer.Results.GetNaPeaks(0, ch).Select(p => p.MinimumTimeStamp), read.Results.GetNaPeaks(0, ch).Select(p => p.MinimumTimeStamp));
                Assert.Equal(1500, read.GetNaPeak2D(0, 2).Latencies[ch]);
                Assert.Equal(analyzer.GetNaPeak2D(0, 5).InterpolatedLatencies, read.GetNaPeak2D(0, 5).InterpolatedLatencies);
                Assert.Equal(analyzer.Results.GetAverage(0, ch).StdDev, read.Results.GetAverage(0, ch).StdDev);
                Assert.Equal(6, read.Results.GetAverage(0, ch).Samples);
                Assert.True(read.Results.GetQTFromAverage(0, ch).ManuallyChanged);

                // Re-analysing the same data must keep the manual T time while taking its
                // amplitude anew.
                read.Reset();
                Analyze(read, readSettings, 0);
                Assert.Equal(250000, read.Results.GetQTFromAverage(0, ch).TTimeStamp);
                // Average index 3000 lies 300 ms after the window's -50 ms start, i.e. 250 ms
                // after the beat, at the manual T time.
                Assert.Equal(read.Results.GetAverage(0, ch).Mean[3000], read.Results.GetQTFromAverage(0, ch).TAmplitude);
                // Column 1's QT was never edited, so it stays automatic.
                Assert.False(read.Results.GetQTFromAverage(0, Channels(settings)[0]).ManuallyChanged);
            }
            finally
            {
                // Removes the folder with the results file and the average file beside it.
                Directory.Delete(folder, true);
            }
        }

        [Fact]
        public void ExportsWriteTheChosenColumns()
        {
            string file = Path.GetTempFileName();
            try
            {
                SettingsMEA settings = Settings();
                Analyzer analyzer = new Analyzer(settings);
                Analyze(analyzer, settings, 0);
                int ch = Channels(settings)[0];

                analyzer.Results.ExportHeartBeats(file, 0, ch, true, false, false, false, false, false, false, true);
                string[] lines = File.ReadAllLines(file);
                Assert.Equal("Time Stamp [s],Maximum [µV],Inter-Beat-Interval [ms]", lines[0]);
                // The maximum (column 1) is noisy and skipped; the first beat at 0.1 s has no
                // interval before it, the next comes 700 ms later.
                Assert.Equal(new[] { "0.1", "", "0.8", "700" }, lines.Skip(1).Take(2).SelectMany(l => l.Split(',').Where((v, i) => i != 1)));
                // The header plus one line for each of the 8 beats.
                Assert.Equal(9, lines.Length);

                analyzer.Results.ExportDoseResponse(file, ch, false, false, false, false, false, false, true, false);
                lines = File.ReadAllLines(file);
                Assert.Equal("Recording,Dose [pM],Field Potential Duration [ms]", lines[0]);
                // Recording 0 with the 1000 pM dose from Settings; the duration should be near the
                // 300 ms qt Signal builds in.
                Assert.StartsWith("0,1000,", lines[1]);
                Assert.InRange(double.Parse(lines[1].Split(',')[2], System.Globalization.CultureInfo.InvariantCulture), 299, 301);

                analyzer.Results.ExportHeartBeats2D(file, 0, true, false, true, true, true, false);
                lines = File.ReadAllLines(file);
                Assert.Equal("Time Stamp [s],Latency [ms],Number of Active Electrodes,First Electrode,Last Electrode", lines[0]);
                // First beat at 0.1 s, a 3 ms spread from column 1 to column 4, 4 active
                // electrodes, and the electrodes of columns 1 and 4 as first and last.
                Assert.Equal("0.1,3,4,22,52", lines[1]);
            }
            finally
            {
                // GetTempFileName created the file, so it is removed even when an assertion fails.
                File.Delete(file);
            }
        }
    }
}
