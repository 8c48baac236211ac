using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Branelor.CardioFileIO;
using Branelor.CardioTools;
using CardioInstruments;
using CardioPlots;
using CardioPlots.IOPlot;
using CardioPlots.MEA;
using RecordingStandIn;
using enRecordingType = Branelor.CardioFileIO.enRecordingType;
using Xunit;
using static Cardio2DPlus.Tests.StandInMainWindow;

namespace Cardio2DPlus.Tests
{
    /// <summary>The analysis, heartbeat, averager and QT jobs of the main window, on a stand-in recording.</summary>
    public class JobsAnalysisTests
    {
        /// <summary>The points (x, y as shown) of trace id of a plot.</summary>
        private static List<(long X, double Y)> Points(PanelIocomp plot, int id)
        {
            // Reads the plot's "traces" dictionary by reflection with the binding flags any and
            // takes the TraceData from the trace's public Data field, so the tests check the
            // plotted numbers themselves.
            object trace = ((IDictionary)typeof(PanelIocomp).GetField("traces", any).GetValue(plot))[id];
            return ((TraceData)trace.GetType().GetField("Data").GetValue(trace)).Points.ToList();
        }

        /// <summary>Picks item in the plot's own selector, as the user does.</summary>
        private static void Pick(PanelIocomp plot, string item)
        {
            // Looks only in ToolStrips placed directly on the plot; setting SelectedItem changes
            // the selection as a user's pick would, and First throws when no combo box lists item.
            plot.Controls.OfType<ToolStrip>().SelectMany(s => s.Items.OfType<ToolStripComboBox>()).First(c => c.Items.Contains(item)).SelectedItem = item;
        }

        private static int At(PropertyMEA mea, int column, int row)
        {
            // Grid column and row count from 0; the four corners have no electrode, so First
            // throws for them.
            return mea.Channels.Values.First(c => c.DisplayGridColumn == column && c.DisplayGridRow == row).ID;
        }

        /// <summary>A 4 × 4 stand-in experiment paced at grid 0,0 (1 ms per electrode distance), 3 s each
        /// without compound, with 1 nM and with 100 nM, opened in a shown main window; analysed first
        /// with the default parameters unless analyse is false.</summary>
        private static void Run(Action<MainForm, Control> job, bool analyse = true)
        {
            // Beat rate, velocity, tick and pacemaker keep the generator's defaults; 1 nM is 1000
            // pM and 100 nM is 100000 pM.
            var options = new Generator.Options
            {
                Columns = 4, Rows = 4, Duration = 3000000,
                Recordings = new List<Generator.Recording> { new Generator.Recording(enRecordingType.Control, 0), new Generator.Recording(enRecordingType.micro_gal, 1000), new Generator.Recording(enRecordingType.micro_gal, 100000) }
            };
            StandInMainWindow.Run(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString()), options, (form, control, file) =>
            {
                // The first test passes analyse false because it starts its own runs from the
                // dialog.
                if (analyse)
                {
                    Analyze(control, 30000);
                }
                job(form, control);
            });
        }

        [Fact]
        public void StopMidRunLeavesTheProgramUsableAndAChangedAveragingWindowTakesEffect()
        {
            Run((form, control) =>
            {
                using (DlgAnalyze dlg = new DlgAnalyze(control))
                {
                    dlg.Show();
                    bool stopped = false;
                    // the user presses Stop on the first heartbeat of the first of three recordings
                    control.Analyzer.EvtNaPeak += (s, e) =>
                    {
                        if (!stopped)
                        {
                            stopped = true;
                            // Invoke runs the press on the dialog's thread, whichever thread
                            // raises EvtNaPeak. The flag limits this to the first heartbeat,
                            // because the same button would start a new run on a second press.
                            dlg.Invoke(new Action(() => Handle(dlg, "OnButtonStartStopClick", EventArgs.Empty)));
                        }
                    };
                    Handle(dlg, "OnButtonStartStopClick", EventArgs.Empty);
                    Pump(() => control.GetTaskState(Control.enTask.ReAnalyze) == Control.enTaskState.Finished);
                    Pump(() => Field<Button>(dlg, "buttonClose").Enabled);
                    // Stopped inside recording 0, the results hold that recording alone and the
                    // progress bar is back at 0.
                    Assert.Equal(new List<int> { 0 }, control.Analyzer.Results.GetRecordingIDs());
                    Assert.Equal(0, Field<ProgressBar>(dlg, "progressBarAnalyze").Value);

                    // -50..300 ms instead of -50..500 ms for every recording, then a whole run
                    Field<NumericUpDown>(dlg, "upDownAveragerPostInterval").Value = 300;
                    Handle(dlg, "OnButtonAveragerApplyToAllClick", EventArgs.Empty);
                    Handle(dlg, "OnButtonStartStopClick", EventArgs.Empty);
                    Pump(() => control.GetTaskState(Control.enTask.ReAnalyze) == Control.enTaskState.Finished);
                    Assert.Equal(new List<int> { 0, 1, 2 }, control.Analyzer.Results.GetRecordingIDs());
                    // With -50..300 ms and a 100 µs tick, each average spans 350000 / 100 = 3500
                    // ticks, which gives 3501 samples. Checking all three recordings shows that
                    // Apply to all reached each of them.
                    foreach (int rec in new[] { 0, 1, 2 })
                        Assert.Equal(3501, control.Analyzer.Results.GetAverage(rec, control.Settings.MEA.ProcessDataChIDs[0]).Mean.Length);
                    Pump(() => Field<Button>(dlg, "buttonClose").Enabled);
                    Handle(dlg, "OnButtonCloseClick", EventArgs.Empty);
                }
                // closed from its title bar: a later run no longer reaches the disposed dialog
                var closed = new DlgAnalyze(control);
                closed.Show();
                closed.Close();
                Analyze(control);
            }, false);
        }

        [Fact]
        public void HeartbeatsStepAndPlayWithTheirLatencyMapRawDataCursorAndPath()
        {
            Run((form, control) =>
            {
                long map = -1;
                // Keeps the TimeStamp of the latest propagation map so the waits below can tell
                // which heartbeat is shown.
                control.MapCreatorPropagation.EvtNewMap += (s, e) => map = e.TimeStamp;
                List<NaPeak2D> beats = control.Analyzer.Results.GetNaPeaks2D(0);
                // At 60 per minute the beats start half an interval in, at 0.5 s plus travel time,
                // then 1.5 and 2.5 s; the next one, at 3.5 s, falls past the 3 s end.
                Assert.Equal(3, beats.Count);
                Action<RawDataNaPeaks.enCommand> press = c => Handle(form, "OnPanelTabHBNaPeaksEvtControl", new RawDataNaPeaks.ControlEventArgs(c));

                press(RawDataNaPeaks.enCommand.Next);
                Pump(() => map == beats[1].TimeStamp);
                Assert.Equal(1, form.DisplayNaPeak2DIndex);
                // the latencies, 0 next to the pacemaker to 2.6 ms at grid 3,2, lie on the propagation map's scale
                long[] latencies = beats[1].Latencies.Values.Concat(beats[1].InterpolatedLatencies.Values).ToArray();
                // Nearest the pacemaker are grid 1,0 and 0,1, 200 µm away and 1000 µs of travel.
                // The farthest are 3,2 and 2,3, at √13 · 200 ≈ 721 µm and about 3606 µs, so they
                // come about 2606 µs later, 2600 on the 100 µs tick.
                Assert.Equal(2600, latencies.Max());
                // Together the two range checks place both extremes inside the map's Min..Max and
                // at least 1 µs apart.
                Assert.InRange(latencies.Min(), control.Settings.MapPropagation.Min, latencies.Max() - 1);
                Assert.InRange(latencies.Max(), latencies.Min() + 1, control.Settings.MapPropagation.Max);
                press(RawDataNaPeaks.enCommand.Previous);
                Pump(() => map == beats[0].TimeStamp);
                // Play must move on from beat 0 to beat 1 with no further press; Pause must then
                // stop the form's playback timer.
                press(RawDataNaPeaks.enCommand.Play);
                Pump(() => map == beats[1].TimeStamp, 5000);
                press(RawDataNaPeaks.enCommand.Pause);
                Pump(() => !Field<System.Timers.Timer>(form, "timerPlayback").Enabled);

                // A single electrode's raw data around its detection, centred on the detection cursor.
                form.DisplayNaPeak2DIndex = 1;
                PropertyMEA mea = control.Settings.MEA;
                // Grid 1,1 is about 283 µm from the pacemaker, about 1414 µs of travel, so its
                // latency is about 400 µs.
                int ch = At(mea, 1, 1);
                long latency = beats[1].Latencies[ch], detection = beats[1].TimeStamp + latency;
                Handle(form, "OnPanelTabHBLatencyColorMapEvtShowChannel", new InteractivePictureBox.EnterPatchEventArgs(ch, beats[1].TimeStamp));
                RawDataWithDetection raw = Field<RawDataWithDetection>(form, "panelTabHBRawDataWithDetection");
                Assert.True(raw.HasTrace(ch));
                Assert.Equal(detection, Field<PropertyPlotRawData>(form, "propTabHBRawDataWithDetection").CursorXTimeStamp);
                Assert.Equal(detection - raw.XSpan / 2, raw.XMin);

                // Dragging the cursor 2 ms later moves that electrode's latency (to the tick).
                Handle(form, "OnPanelTabHBRawDataWithDetectionEvtCursorXChangedFinished", new PanelIocomp.CursorXChangedEventArgs(detection + 2049, new List<int> { ch }));
                Assert.Equal(latency + 2000, beats[1].Latencies[ch]);
                Assert.Equal(detection - latency, beats[1].TimeStamp);

                // A path along grid row 0 from column 1 to 2: 1 ms over 200 µm, 20 cm/s.
                Handle(form, "OnPanelTabHBLatencyColorMapEvtControl", new PanelColorMap.ControlEventArgs(PanelColorMap.enCommand.SelectPath));
                // Grid 1,0 and 2,0 are 200 and 400 µm from the pacemaker, 1000 and 2000 µs of
                // travel, so every beat plots 1 ms, and 200 µm / 1000 µs is 0.2 m/s, or 20 cm/s.
                Handle(form, "OnPanelTabHBLatencyColorMapEvtSelectPath", new InteractivePictureBox.MultiPatchEventArgs(new List<int> { At(mea, 1, 0), At(mea, 2, 0) }));
                OfflineParameter propagation = Field<OfflineParameter>(form, "panelTabHBPropagation");
                foreach (int rec in new[] { 0, 1, 2 })
                {
                    // Each recording gets its own trace with one point per heartbeat at its
                    // TimeStamp. The value is the same for every dose because the generator's dose
                    // changes only the T wave's timing.
                    Assert.Equal(control.Analyzer.Results.GetNaPeaks2D(rec).Select(b => b.TimeStamp), Points(propagation, rec).Select(p => p.X));
                    Assert.All(Points(propagation, rec), p => Assert.Equal(1, p.Y, 6));
                }
                Pick(propagation, "Velocity");
                Assert.All(Points(propagation, 2), p => Assert.Equal(20, p.Y, 6));
            });
        }

        [Fact]
        public void AveragesPerElectrodeAndRecordingAManualTMarkerAndTheDoseResponse()
        {
            Run((form, control) =>
            {
                ResultsIO results = control.Analyzer.Results;
                int ch = form.DisplaySingleChID;
                RecordingOverlay recordings = Field<RecordingOverlay>(form, "panelTabAveragerRecordingOverlay");
                // Every recording was averaged, so the overlay holds one trace per recording ID.
                Assert.True(new[] { 0, 1, 2 }.All(recordings.HasTrace));

                // Clicking an electrode of the averager's grid adds and removes its average.
                int other = control.Settings.MEA.ProcessDataChIDs.First(c => c != ch);
                RawDataAverage electrodes = Field<RawDataAverage>(form, "panelTabAveragerChannelOverlay");
                Handle(form, "OnPanelTabAveragerMEARawDataEvtChannelClicked", new PanelRawData.ChannelClickedEventArgs(other, PanelRawData.enState.Running));
                Assert.True(electrodes.HasTrace(other));
                Handle(form, "OnPanelTabAveragerMEARawDataEvtChannelClicked", new PanelRawData.ChannelClickedEventArgs(other, PanelRawData.enState.Stopped));
                Assert.False(electrodes.HasTrace(other));

                // T of 1 nM moved by hand to 350.049 ms: kept to the tick, with the average's value there.
                Handle(form, "OnPanelTabQTRecordingsPlotEvtQTIntervalManuallyChanged", new RecordingsPlotWithDetection.QTIntervalManuallyChangedEventArgs(1, 350049));
                // 350049 µs comes to 350000 on the tick. Because the average starts at -50 ms, the
                // T amplitude is sample (350000 + 50000) / 100 = 4000 of the mean.
                QTIntervalAve manual = results.GetQTFromAverage(1, ch);
                Assert.True(manual.ManuallyChanged);
                Assert.Equal(350000, manual.TTimeStamp);
                Assert.Equal(results.GetAverage(1, ch).Mean[4000], manual.TAmplitude);

                // Normalised to the first dose (1 nM), 100 nM is plotted in %; absolute, both doses in ms.
                long t100 = results.GetQTFromAverage(2, ch).TTimeStamp;
                OfflineParameter doseResponse = Field<OfflineParameter>(form, "panelTabQTDoseResponsePlot");
                var point = Assert.Single(Points(doseResponse, 0));
                Assert.Equal(100000, point.X);
                // Normalised, the first dose's 350 ms counts as 100 %, so only 100 nM plots, at
                // 100 · t100 / 350000.
                Assert.Equal(100.0 * t100 / 350000, point.Y, 6);
                // a single dose is shown a decade either side
                Assert.Equal((10000, 990000), (doseResponse.XMin, doseResponse.XSpan));
                Pick(doseResponse, "Absolute");
                // Absolute plots both doses, with QT in ms: 350000 µs / 1000 gives 350.
                Assert.Equal(new long[] { 1000, 100000 }, Points(doseResponse, 0).Select(p => p.X));
                Assert.Equal(350, Points(doseResponse, 0)[0].Y, 6);
                Assert.Equal(t100 / 1000.0, Points(doseResponse, 0)[1].Y, 6);
            });
        }

        [Fact]
        public void WithoutADosedRecordingTheOverlayAndQTPlotTakeTheShownRecordingsWindow()
        {
            // One 1 s control recording with no Analyze call, so there is no dose and no average.
            var options = new Generator.Options { Columns = 4, Rows = 4, Duration = 1000000, Recordings = new List<Generator.Recording> { new Generator.Recording(enRecordingType.Control, 0) } };
            StandInMainWindow.Run(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString()), options, (form, control, file) =>
            {
                RecordingOverlay overlay = Field<RecordingOverlay>(form, "panelTabAveragerRecordingOverlay");
                RecordingsPlotWithDetection qt = Field<RecordingsPlotWithDetection>(form, "panelTabQTRecordingsPlot");
                // An XMin of -50000 with a span of 550000 µs gives -50..500 ms, the window the
                // first test shortens.
                Assert.Equal((-50000L, 550000L), (overlay.XMin, overlay.XSpan));
                Assert.Equal((-50000L, 550000L), (qt.XMin, qt.XSpan));
            });
        }
    }
}
