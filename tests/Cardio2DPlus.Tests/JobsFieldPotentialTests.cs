using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Branelor.CardioFileIO;
using CardioInstruments;
using CardioPlots.IOPlot;
using CardioPlots.MEA;
using IxvoVex;
using RecordingStandIn;
using enRecordingType = Branelor.CardioFileIO.enRecordingType;
using Xunit;
using static Cardio2DPlus.Tests.StandInMainWindow;

namespace Cardio2DPlus.Tests
{
    /// <summary>The field-potential and ROE jobs of the main window, on a stand-in recording.</summary>
    public class JobsFieldPotentialTests
    {
        private const long tick = 100;

        private static ToolStripItem Button(System.Windows.Forms.Control panel, string text)
        {
            return All<ToolStrip>(panel).SelectMany(s => s.Items.Cast<ToolStripItem>()).First(i => i.Text == text);
        }

        /// <summary>A 4 × 4 stand-in experiment, 3 s without compound and 3 s with 10 nM, opened in a
        /// shown main window; returns once the first ROI (0..1 s) is buffered.</summary>
        private static void Run(Action<MainForm, Control, string> job)
        {
            var options = new Generator.Options
            {
                Columns = 4, Rows = 4, Duration = 3000000,
                Recordings = new List<Generator.Recording> { new Generator.Recording(enRecordingType.Control, 0), new Generator.Recording(enRecordingType.micro_gal, 10000) }
            };
            StandInMainWindow.Run(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString()), options, (form, control, file) =>
            {
                Pump(() => control.GetTaskState(Control.enTask.UpdateRawDataROI) == Control.enTaskState.Finished);
                job(form, control, Path.GetDirectoryName(file));
            });
        }

        /// <summary>The raw values of recording rec, electrode ch, from..to µs, as the file holds them.</summary>
        private static int[] Raw(Control control, int rec, int ch, long from, long to)
        {
            // the stand-in writes UInt16 samples around an AD zero of 32768
            return control.BranelorDispatcher.GetChannelData<ushort>(rec, control.GetAnalogStreamGuid(rec), ch, from, to).First().Value.Select(v => v - 32768).ToArray();
        }

        /// <summary>The raw values a plot's trace or an MEA grid's cell id holds from..to µs.</summary>
        private static int[] Held(object panel, int id, long from, long to)
        {
            bool plot = panel is PanelIocomp;
            var entries = (System.Collections.IDictionary)(plot ? typeof(PanelIocomp) : panel.GetType()).GetField(plot ? "traces" : "channels", any).GetValue(panel);
            if (!entries.Contains(id))
            {
                return new int[0];
            }
            TraceData data = (TraceData)entries[id].GetType().GetField("Data").GetValue(entries[id]);
            return data.Decimate(tick, 1, from, to, int.MaxValue).Where(p => p.X >= from && p.X < to).Select(p => (int)p.Y).ToArray();
        }

        /// <summary>A left click in the cell of electrode ch of an MEA grid.</summary>
        private static void Click(PanelRawData grid, PropertyChannel ch)
        {
            GridView view = Field<GridView>(grid, "grid");
            RectangleF cell = view.Cell(ch.DisplayGridColumn, ch.DisplayGridRow);
            typeof(System.Windows.Forms.Control).GetMethod("OnMouseDown", any).Invoke(view, new object[] { new MouseEventArgs(MouseButtons.Left, 1, (int)(cell.X + cell.Width / 2), (int)(cell.Y + cell.Height / 2), 0) });
        }

        /// <summary>The ROI fills the grid and the zoomed trace; a clicked electrode is zoomed and
        /// clicked again removed; another electrode or recording changes the traces.</summary>
        [Fact]
        public void TheROIFillsGridAndZoomAClickTogglesAZoomedTraceAndSwitchesChangeTheTraces()
        {
            Run((form, control, folder) =>
            {
                RawDataROI roi = Field<RawDataROI>(form, "panelTabFPRawDataTrace");
                PanelRawData grid = Field<PanelRawData>(form, "panelTabFPMEARawData");
                RawDataROIZoom zoom = Field<RawDataROIZoom>(form, "panelTabFPZoomedRawData");
                int first = control.Settings.MEA.GetTopLeftRecordAndProcessChID();
                PropertyChannel other = control.Settings.MEA.Channels.Values.Last();

                // the ROI moved past the zoomed view (0..1 s) takes the cursor (0.5 s) and the movie
                // interval (0.4..0.6 s) to their place in the new view
                PanelColorMap map = Field<PanelColorMap>(form, "panelTabFPColorMap");
                roi.SetCursorXInterval(2000000, 3000000, true);
                Pump(() => control.GetTaskState(Control.enTask.UpdateRawDataROI) == Control.enTaskState.Finished);
                Pump(() => map.InteractivePictureBox.TimeStamp == 2500000);
                long frame = -1;
                control.MapCreatorFP.EvtNewMap += (s, e) => Interlocked.CompareExchange(ref frame, e.TimeStamp, -1);
                Button(zoom, "Start Movie").PerformClick();
                Pump(() => Interlocked.Read(ref frame) >= 0);
                Button(zoom, "Stop").PerformClick();
                Pump(() => control.GetTaskState(Control.enTask.CreateFPMovie) == Control.enTaskState.Finished);
                Assert.InRange(frame, 2400000, 2600000);

                // the ROI widened to the left keeps the cursor and the interval that lie inside it
                PropertyPlotRawData zoomed = Field<PropertyPlotRawData>(form, "propTabFPZoomedRawData");
                roi.SetCursorXInterval(1000000, 3000000, true);
                Pump(() => control.GetTaskState(Control.enTask.UpdateRawDataROI) == Control.enTaskState.Finished);
                Assert.Equal((2500000L, 2400000L, 2600000L), (zoomed.CursorXTimeStamp, zoomed.CursorXIntervalTimeStamp1, zoomed.CursorXIntervalTimeStamp2));

                // the end of the user's drag of the ROI edges (PlotGestureTests drags one)
                roi.SetCursorXInterval(500000, 2000000, true);
                Pump(() => control.GetTaskState(Control.enTask.UpdateRawDataROI) == Control.enTaskState.Finished);
                Assert.Equal((500000L, 1500000L), (grid.XMin, grid.XSpan));
                Assert.Equal(Raw(control, 0, other.ID, 500000, 2000000), Held(grid, other.ID, 500000, 2000000));
                Assert.Equal(Raw(control, 0, first, 500000, 2000000), Held(zoom, first, 500000, 2000000));

                Click(grid, other);
                Assert.Equal(Raw(control, 0, other.ID, 500000, 2000000), Held(zoom, other.ID, 500000, 2000000));
                Click(grid, other);
                Assert.False(zoom.HasTrace(other.ID));

                Handle(form, "OnPanelMEAControlEvtShowChannelData", new PanelMEAControl.ShowChannelDataEventArgs(other.ID));
                Assert.Equal(Raw(control, 0, other.ID, 0, 3000000), Held(roi, other.ID, 0, 3000000));
                Handle(form, "OnPanelRecordingControlEvtRecording", new PanelRecordingControlWithTable.RecordingEventArgs(1));
                Pump(() => control.GetTaskState(Control.enTask.UpdateRawDataROI) == Control.enTaskState.Finished);
                Assert.Equal(Raw(control, 1, other.ID, 0, 3000000), Held(roi, other.ID, 0, 3000000));
                Assert.Equal(Raw(control, 1, first, 500000, 2000000), Held(zoom, first, 500000, 2000000));
                Assert.NotEqual(Raw(control, 0, first, 500000, 2000000), Raw(control, 1, first, 500000, 2000000));
            });
        }

        /// <summary>The map at the cursor, redrawn by its settings dialog; the movie over the
        /// interval started, paused, resumed and stopped while it is recorded to an AVI.</summary>
        [Fact]
        public void TheMapFollowsCursorAndSettingsAndARecordedMoviePausesResumesAndStops()
        {
            Run((form, control, folder) =>
            {
                RawDataROIZoom zoom = Field<RawDataROIZoom>(form, "panelTabFPZoomedRawData");
                PanelColorMap map = Field<PanelColorMap>(form, "panelTabFPColorMap");
                // the lowest buffered sample: on the automatic scale its electrode gets the bottom colour
                Branelor.Tools.Buffer buffer = control.Buffer;
                int low = buffer.ChIDs.OrderBy(ch => buffer.Get(ch).Min()).First();
                long t = buffer.From + Array.IndexOf(buffer.Get(low), buffer.Get(low).Min()) * tick;
                MapCreatorProperty p = control.Settings.MapFieldPotential;
                PropertyChannel ch = control.Settings.MEA.Channels[low];
                Rectangle g = p.ElectrodeGridCoordinates;
                Func<int> pixel = () => ((Bitmap)map.InteractivePictureBox.Image).GetPixel(
                    g.X + g.Width / control.Settings.MEA.GridColumns * ch.DisplayGridColumn, g.Y + g.Height / control.Settings.MEA.GridRows * ch.DisplayGridRow).ToArgb();

                zoom.SetCursorX(t, true);
                Pump(() => map.InteractivePictureBox.TimeStamp == t);
                Assert.Equal(Color.FromArgb(0, 0, 128).ToArgb(), pixel());
                Button(map, "Map Settings").PerformClick();
                Form dialog = Application.OpenForms.Cast<Form>().Single(f => f.Text == "Field Potential Map");
                All<ComboBox>(dialog).First().SelectedItem = enMapColor.Gray;
                Pump(() => pixel() == Color.Black.ToArgb());
                dialog.Close();

                zoom.SetCursorXInterval(0, 900000, true);
                All<ToolStrip>(zoom).SelectMany(s => s.Items.OfType<ToolStripComboBox>()).Last().SelectedItem = "10 ms";
                string avi = Path.Combine(folder, "fp.avi");
                Answer("Record Field Potential Movie", recorder =>
                {
                    Field<TextBox>(recorder, "textBoxFileName").Text = avi;
                    All<System.Windows.Forms.Button>(recorder).Single(b => b.Text == "OK").PerformClick();
                }, () => Button(map, "Record Movie").PerformClick());
                Assert.True(control.MovieRecorderFP.IsRecording);

                int maps = 0;
                long last = -1;
                // counted while the recorder records: a map in flight when Stop ends the recording may be its last frame
                control.MapCreatorFP.EvtNewMap += (s, e) => { last = e.TimeStamp; if (control.MovieRecorderFP.IsRecording) Interlocked.Increment(ref maps); };
                Button(zoom, "Start Movie").PerformClick();
                Button(zoom, "Pause").PerformClick();
                int held = maps;
                var watch = System.Diagnostics.Stopwatch.StartNew();
                Pump(() => watch.ElapsedMilliseconds > 600);
                // only the maps already in flight when Pause came (one drawn, one queued) still land
                Assert.InRange(maps, held, held + 2);
                held = maps;
                Button(zoom, "Resume").PerformClick();
                Pump(() => maps > held + 3);
                Button(zoom, "Stop").PerformClick();
                Pump(() => control.GetTaskState(Control.enTask.CreateFPMovie) == Control.enTaskState.Finished && !control.MovieRecorderFP.IsRecording);
                Assert.InRange(last, 0, 880000);
                Assert.Equal(0, last % 10000);

                byte[] bytes = File.ReadAllBytes(avi);
                Assert.Equal("RIFF", System.Text.Encoding.ASCII.GetString(bytes, 0, 4));
                Assert.InRange(BitConverter.ToInt32(bytes, 48), maps, maps + 1); // avih total frames
            });
        }

        /// <summary>An unticked recording is not analysed and a cut-out region yields no beats.</summary>
        [Fact]
        public void AnUntickedRecordingGetsNoResultsAndACutOutNoBeats()
        {
            Run((form, control, folder) =>
            {
                RecordingsPlotWithSelection roe = Field<RecordingsPlotWithSelection>(form, "panelTabROESelection");
                typeof(CheckBox).GetMethod("OnClick", any).Invoke(All<CheckBox>(roe).Single(c => c.Text == "Rec 1"), new object[] { EventArgs.Empty });
                // the end of a drag over 1.2..1.8 s of recording 0 (PlotGestureTests drags one)
                Handle(form, "OnPanelTabROESelectionEvtCutOutsChanged", new RawDataMultiROI.CutOutsChangedEventArgs(0, new[] { new CutOut(1.2, 1.8) }));

                Analyze(control);

                Assert.Equal(new List<int> { 0 }, control.Analyzer.Results.GetRecordingIDs());
                // beats at 0.5, 1.5 and 2.5 s (plus the electrode's delay); the one at 1.5 s is cut out
                foreach (int chID in control.Settings.MEA.ProcessDataChIDs)
                {
                    Assert.Equal(new long[] { 0, 2 }, control.Analyzer.Results.GetNaPeaks(0, chID).Select(n => n.TimeStamp / 1000000));
                }
            });
        }
    }
}
