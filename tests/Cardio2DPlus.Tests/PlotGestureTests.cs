/*
 * Drives plot, grid, colour-map and up-down controls through simulated mouse gestures, tool-strip
 * items and setters, then checks the events they raise, with times in microseconds. Show hosts a
 * control in a sized form and redraws its plots so each chart rectangle exists. Px, Py and
 * UsPerPixel read that rectangle, so they need Show first. Drag replays a press, two moves and a
 * release by calling the control's protected mouse handlers through reflection; a drag with equal
 * ends acts as a click. Each test subscribes lists to events, drives the control and compares the
 * recorded sequence.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using CardioPlots;
using CardioPlots.IOPlot;
using CardioPlots.MEA;
using Xunit;
using static Cardio2DPlus.Tests.StandInMainWindow;

namespace Cardio2DPlus.Tests
{
    public class PlotGestureTests
    {
        /// <summary>Shows c in an 800 x 400 form, so it is laid out and drawn.</summary>
        private static T Show<T>(T c) where T : System.Windows.Forms.Control
        {
            Form form = new Form { ClientSize = new Size(800, 400) };
            form.Controls.Add(c);
            form.Show();
            Application.DoEvents();
            // Refreshing each plot's graph makes its pane compute Chart.Rect and the axis scale,
            // which Px, Py and UsPerPixel read.
            foreach (PanelIocomp plot in All<PanelIocomp>(c))
            {
                plot.graph.Refresh();
            }
            return c;
        }

        /// <summary>Pixel of time stamp us (µs) in plot p, whatever unit its axis shows.</summary>
        private static int Px(PanelIocomp p, double us)
        {
            ZedGraph.Scale scale = p.graph.GraphPane.XAxis.Scale;
            // The axis may show seconds or milliseconds while time stamps are in microseconds, so
            // us is scaled by the axis span over XSpan before GeneralTransform maps it to a pixel.
            // The factor converts the unit only and adds no offset. Example: XSpan 2,000,000 µs
            // shown as 0 to 2 s turns us = 1,000,000 into 1,000,000 × 2 / 2,000,000 = 1 axis unit.
            return (int)Math.Round(p.graph.GraphPane.GeneralTransform(us * (scale.Max - scale.Min) / p.XSpan, 0, ZedGraph.CoordType.AxisXYScale).X);
        }

        private static int Py(PanelIocomp p)
        {
            // Twenty pixels below the top of the chart rectangle lands inside the plotted area
            // rather than in the margin above it.
            return (int)p.graph.GraphPane.Chart.Rect.Top + 20;
        }

        /// <summary>Presses the button at (x0, y), moves to (x1, y1) and releases there.</summary>
        private static void Drag(System.Windows.Forms.Control c, int x0, int x1, int y, int y1 = -1, MouseButtons button = MouseButtons.Left)
        {
            y1 = y1 < 0 ? y : y1;
            // Down at the start, a move to the midpoint, a move to the end, then up at the end.
            // For x0 = 100, x1 = 200 and y = 50, the moves go to (150, 50) and (200, 50). With
            // equal ends all four events hit one point, which the click tests rely on.
            foreach ((string name, int x, int yy) in new[] { ("OnMouseDown", x0, y), ("OnMouseMove", (x0 + x1) / 2, (y + y1) / 2), ("OnMouseMove", x1, y1), ("OnMouseUp", x1, y1) })
            {
                // The handlers are protected, so they are looked up with non-public instance
                // binding and invoked with one click and no wheel delta, without any window
                // messages.
                c.GetType().GetMethod(name, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(c, new object[] { new MouseEventArgs(button, 1, x, yy, 0) });
            }
        }

        private static double UsPerPixel(PanelIocomp p)
        {
            // Microseconds per chart pixel; tests allow ±2 of these for rounding on both sides of
            // the pixel conversion. Example: 2,000,000 µs over a 500 px chart is 4000 µs per
            // pixel, so the tolerance is ±8000 µs.
            return p.XSpan / p.graph.GraphPane.Chart.Rect.Width;
        }

        [Fact]
        public void DraggingTheROIEdgeRaisesTheIntervalInMicroseconds()
        {
            PropertyPlotRawData prop = new PropertyPlotRawData { PlotAxisXSpan = 2000000, CursorXIntervalTimeStamp1 = 0, CursorXIntervalTimeStamp2 = 1000000 };
            RawDataROI roi = Show(new RawDataROI(prop));
            List<(double, double)> raised = new List<(double, double)>();
            roi.EvtCursorXIntervalChangedFinished += (s, e) => raised.Add((e.Left, e.Right));

            // Grabbing the right edge at 1 s and releasing at 1.5 s must raise exactly one
            // finished event, with the left edge unchanged.
            Drag(roi.graph, Px(roi, 1000000), Px(roi, 1500000), Py(roi));
            Assert.Single(raised);
            Assert.Equal(0, raised[0].Item1);
            Assert.InRange(raised[0].Item2, 1500000 - 2 * UsPerPixel(roi), 1500000 + 2 * UsPerPixel(roi));
            // the property is the ROI store the main form reads back
            Assert.InRange(prop.CursorXIntervalTimeStamp2, raised[0].Item2 - 1, raised[0].Item2 + 1);

            // With the cursor disabled the drag raises nothing, and SetCursorXInterval with false
            // moves the interval silently, so the list still has one entry. NotifyCursorChange
            // then raises the interval as it was set.
            roi.BRANELORCursorEnabled = false;
            Drag(roi.graph, Px(roi, 1500000), Px(roi, 1800000), Py(roi));
            roi.SetCursorXInterval(100000, 200000, false);
            Assert.Single(raised);
            roi.NotifyCursorChange();
            Assert.Equal((100000.0, 200000.0), raised[1]);
            // let go past the plot's end (2 s), the edge stands at the end
            roi.BRANELORCursorEnabled = true;
            // The drag starts on the new right edge at 0.2 s; Px extrapolates 2.6 s to a pixel
            // right of the chart rectangle.
            Drag(roi.graph, Px(roi, 200000), Px(roi, 2600000), Py(roi));
            Assert.Equal((100000.0, 2000000.0), raised[2]);
        }

        [Fact]
        public void LongTracesAreDecimatedToMinMaxPerPixelColumn()
        {
            RawDataROI roi = Show(new RawDataROI(new PropertyPlotRawData { PlotAxisXSpan = 50000000 }));
            int[] data = new int[1000000];
            data[123457] = 900;
            data[654321] = -700;
            roi.SetTick(50);
            roi.SetSignal(0.5);
            roi.SetSingleTrace(3, "3", false, false, false);
            roi.NewRawDataSegment(3, 0, data);
            roi.NewRawDataSegment(99, 0, data);
            roi.graph.Refresh();

            ZedGraph.IPointList points = roi.graph.GraphPane.CurveList[0].Points;
            List<ZedGraph.PointPair> shown = Enumerable.Range(0, points.Count).Select(i => points[i]).ToList();
            // At most two points per pixel column plus a small margin: a graph 780 px wide allows
            // 1564 points out of the 1,000,000 samples.
            Assert.InRange(shown.Count, 2, 2 * roi.graph.Width + 4);
            // the spikes survive; y is raw × 0.5 and x is shown in s (sample 123457 at 50 µs)
            Assert.Equal(123457 * 50e-6, shown.Single(q => q.Y == 450).X, 9);
            // Single fails if the value appears at no point or at several, so each spike must
            // appear exactly once. Here -700 × 0.5 = -350 at 654321 × 50 µs = 32.71605 s.
            Assert.Equal(654321 * 50e-6, shown.Single(q => q.Y == -350).X, 9);
        }

        [Fact]
        public void TheYSelectionIsInMicrovoltsOfRawTimesTheFactorInNanovolts()
        {
            // "± 100 µV" is 100,000 nV either side of zero, so YMin is -100,000 and YSpan is
            // 200,000.
            RawDataAverage plot = new RawDataAverage(new PropertyPlotRawData { YSelection = "± 100 µV" });
            Assert.Equal((-100000.0, 200000.0), (plot.YMin, plot.YSpan));
        }

        [Fact]
        public void DraggingTheDetectionCursorRaisesItsTimeAndChannel()
        {
            RawDataWithDetection plot = Show(new RawDataWithDetection(new PropertyPlotRawData()));
            plot.SetSingleTrace(17, "17", false, false, false);
            plot.SetDetectionTimeStamp(400000);
            CardioPlots.IOPlot.PanelIocomp.CursorXChangedEventArgs raised = null;
            plot.EvtCursorXChangedFinished += (s, e) => raised = e;

            // Grabs the detection cursor at 0.4 s and releases at 0.6 s; the handler keeps only
            // the last event raised.
            Drag(plot.graph, Px(plot, 400000), Px(plot, 600000), Py(plot));
            Assert.InRange(raised.X, 600000 - 2 * UsPerPixel(plot), 600000 + 2 * UsPerPixel(plot));
            Assert.Equal(new List<int> { 17 }, raised.TraceChIDs);
        }

        [Fact]
        public void MovieButtonsRaiseTheIntervalAndSampleIntervalInMicroseconds()
        {
            PropertyPlotRawData prop = new PropertyPlotRawData { CursorXTimeStamp = 500000, CursorXIntervalTimeStamp1 = 400000, CursorXIntervalTimeStamp2 = 600000 };
            RawDataROIZoom zoom = Show(new RawDataROIZoom(prop));
            List<RawDataROIZoom.ControlEventArgs> raised = new List<RawDataROIZoom.ControlEventArgs>();
            zoom.EvtControl += (s, e) => raised.Add(e);
            ToolStrip strip = All<ToolStrip>(zoom).First();

            // Setting the sample interval from code raises nothing and shows 1000 µs as "1 ms" in
            // the strip's last combo box.
            zoom.SetMovieSampleInterval(50, 1000);
            Assert.Empty(raised);
            ToolStripComboBox combo = strip.Items.OfType<ToolStripComboBox>().Last();
            Assert.Equal("1 ms", combo.SelectedItem);
            // Picking "5 ms" is a user change and raises SetSampleInterval with 5000 µs. The
            // buttons are then clicked by their text, so the expected order is combo, Start Movie,
            // Pause.
            combo.SelectedItem = "5 ms";
            strip.Items.Cast<ToolStripItem>().First(i => i.Text == "Start Movie").PerformClick();
            strip.Items.Cast<ToolStripItem>().First(i => i.Text == "Pause").PerformClick();

            Assert.Equal(RawDataROIZoom.enCommand.SetSampleInterval, raised[0].Command);
            Assert.Equal(5000, raised[0].SampleInterval);
            Assert.Equal((RawDataROIZoom.enCommand.StartMovie, 400000L, 600000L), (raised[1].Command, raised[1].From, raised[1].To));
            Assert.Equal(RawDataROIZoom.enCommand.PauseMovie, raised[2].Command);
        }

        [Fact]
        public void CutOutsAreAddedByDraggingAndRemovedByClickingInSeconds()
        {
            RecordingsPlotWithSelection roe = Show(new RecordingsPlotWithSelection());
            roe.RecordingIDs = new[] { 4, 7 };
            roe.XMin = 0;
            roe.XSpan = 10000000;
            RawDataMultiROI row = All<RawDataMultiROI>(roe).Single(r => r.ID == 7);
            row.graph.Refresh();
            List<RawDataMultiROI.CutOutsChangedEventArgs> raised = new List<RawDataMultiROI.CutOutsChangedEventArgs>();
            roe.EvtCutOutsChanged += (s, e) => raised.Add(e);

            // LoadROI takes cut-outs in seconds and raises nothing, since raised[0] below must
            // already hold the dragged cut-out as well as this one.
            roe.LoadROI(7, new List<CutOut> { new CutOut(6, 8) });
            Drag(row.graph, Px(row, 2000000), Px(row, 3000000), Py(row));
            double tolerance = 2 * UsPerPixel(row) * 1e-6;
            Assert.Equal(7, raised[0].ID);
            CutOut[] cutOuts = raised[0].CutOuts.ToArray();
            Assert.Equal(2, cutOuts.Length);
            Assert.InRange(cutOuts[0].From, 2 - tolerance, 2 + tolerance);
            Assert.InRange(cutOuts[0].To, 3 - tolerance, 3 + tolerance);
            Assert.Equal((6.0, 8.0), (cutOuts[1].From, cutOuts[1].To));

            // A zero-length drag at 7 s is a click inside the 6 to 8 s cut-out; it removes that
            // cut-out and leaves one.
            Drag(row.graph, Px(row, 7000000), Px(row, 7000000), Py(row));
            Assert.Single(raised[1].CutOuts);
        }

        [Fact]
        public void TickingARowRaisesOnlyForTheUser()
        {
            RecordingsPlotWithSelection roe = Show(new RecordingsPlotWithSelection());
            roe.RecordingIDs = new[] { 4, 7 };
            List<(int, bool)> raised = new List<(int, bool)>();
            roe.EvtRecordingSelectionChanged += (s, e) => raised.Add((e.RecordingID, e.IsSelected));

            roe.SetSelected(new[] { 4, 7 }, true);
            CheckBox check = All<CheckBox>(roe).Single(c => c.Text == "Rec 7");
            // CheckBox.OnClick toggles the ticked Rec 7 off as a user click would, while the
            // earlier SetSelected raised nothing.
            typeof(CheckBox).GetMethod("OnClick", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(check, new object[] { EventArgs.Empty });
            Assert.Equal(new[] { (7, false) }, raised);
        }

        [Fact]
        public void DraggingATMarkerRaisesTheQTIntervalInMicroseconds()
        {
            // The axis runs from -50 ms to XMin + XSpan = 500 ms, the value the clamped drag below
            // must report.
            RecordingsPlotWithDetection qt = Show(new RecordingsPlotWithDetection { XMin = -50000, XSpan = 550000 });
            qt.RecordingIDs = new[] { 2, 5 };
            qt.SetQTInterval(5, 300000, false);
            PanelIocomp row = All<PanelIocomp>(qt).Last();
            row.graph.Refresh();
            List<(int, long)> raised = new List<(int, long)>();
            qt.EvtQTIntervalManuallyChanged += (s, e) => raised.Add((e.RecordingID, e.QTInterval));

            Drag(row.graph, Px(row, 300000), Px(row, 350000), Py(row));
            Assert.Equal(5, raised.Single().Item1);
            Assert.InRange(raised[0].Item2, 350000 - 2 * UsPerPixel(row), 350000 + 2 * UsPerPixel(row));
            // let go past the plot's right edge (500 ms), the marker stands at the edge
            Drag(row.graph, Px(row, raised[0].Item2), Px(row, 556000), Py(row));
            Assert.Equal((5, 500000L), raised[1]);

            // With Notify off, the drag from the edge to 200 ms raises nothing, so the count stays
            // at two.
            qt.Notify = false;
            Drag(row.graph, Px(row, 500000), Px(row, 200000), Py(row));
            Assert.Equal(2, raised.Count);
        }

        [Fact]
        public void ClicksRaiseTheTimeAndTheNearestDataPoint()
        {
            PropertyPlotOfflineParameter prop = new PropertyPlotOfflineParameter { PlotParameter = new List<string> { "Latency", "Velocity" }, SelectedPlotParameter = "Latency" };
            OfflineParameter plot = new OfflineParameter(prop) { XMin = 0, XSpan = 10000000, YMin = 0, YSpan = 10 };
            Show(plot);
            plot.AddTrace(3, "Recording 3", true, false, true);
            plot.AddData(3, 4000000, 5000);
            plot.graph.Refresh();
            List<string> raised = new List<string>();
            // The click time is rounded to tenths of a second: about 4,000,000 µs / 100,000 gives
            // 40, and a few pixels of offset do not change that.
            plot.EvtMouseClick += (s, e) => raised.Add("click " + Math.Round(e.X / 1e5));
            plot.EvtDataPointClick += (s, e) => raised.Add("point " + e.TraceID + " " + e.TimeStamp);
            plot.EvtControl += (s, e) => raised.Add(e.Selection + " " + prop.SelectedPlotParameter);

            PointF p = plot.graph.GraphPane.GeneralTransform(4, 5, ZedGraph.CoordType.AxisXYScale);
            Drag(plot.graph, (int)p.X + 2, (int)p.X + 2, (int)p.Y);
            Drag(plot.graph, Px(plot, 8000000), Px(plot, 8000000), (int)p.Y);
            ToolStripComboBox combo = All<ToolStrip>(plot).First().Items.OfType<ToolStripComboBox>().Single();
            // By the time EvtControl runs, prop.SelectedPlotParameter already holds the new
            // choice, which gives "Velocity Velocity".
            combo.SelectedItem = "Velocity";
            Assert.Equal(new[] { "click 40", "point 3 4000000", "click 80", "Velocity Velocity" }, raised);
        }

        [Fact]
        public void GridClicksPickAndToggleChannels()
        {
            PanelMEAControl mea = Show(new PanelMEAControl(new PropertyPanelMEAControl()));
            // A 2 x 2 grid; the third and fourth AddChannel arguments are column and row, so 11 is
            // top left and 21, disabled below, is top right.
            mea.SetGridLayout(2, 2);
            mea.AddChannel(11, "11", 0, 0, true, 0);
            mea.AddChannel(21, "21", 1, 0, true, 0);
            mea.EnableChannel(21, false);
            List<int> shown = new List<int>();
            mea.EvtShowChannelData += (s, e) => shown.Add(e.ChID);
            System.Windows.Forms.Control grid = mea.Controls.OfType<System.Windows.Forms.Control>().First(c => !(c is ToolStrip));
            Drag(grid, grid.Width / 4, grid.Width / 4, grid.Height / 4);
            Drag(grid, grid.Width * 3 / 4, grid.Width * 3 / 4, grid.Height / 4);
            // Resetting the shown channel raises nothing, as the list still holds only 11.
            mea.ShowChannelDataChID = -1;
            Assert.Equal(new[] { 11 }, shown);
            // the right-click menu switches processing off and moves the electrode to a new cluster
            List<(int, bool, int)> selected = new List<(int, bool, int)>();
            mea.EvtSelectChannel += (s, e) => selected.Add((e.ChID, e.Selected, e.Cluster));
            Drag(grid, grid.Width / 4, grid.Width / 4, grid.Height / 4, -1, MouseButtons.Right);
            // The context menu is read from the private field named menu, so renaming that field
            // breaks this test.
            ContextMenuStrip menu = (ContextMenuStrip)typeof(PanelMEAControl).GetField("menu", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(mea);
            menu.Items[0].PerformClick();
            ((ToolStripMenuItem)menu.Items[1]).DropDownItems.Cast<ToolStripItem>().Last().PerformClick();
            Assert.Equal(new[] { (11, false, 0), (11, false, 1) }, selected);

            PanelRawData raw = Show(new PanelRawData(new PropertyPanelRawData()) { MultibleSelection = true });
            raw.SetGridLayout(2, 1);
            raw.AddChannel(11, "11", 0, 0);
            raw.AddChannel(21, "21", 1, 0);
            List<(int, PanelRawData.enState)> clicked = new List<(int, PanelRawData.enState)>();
            raw.EvtChannelClicked += (s, e) => clicked.Add((e.ChID, e.State));
            raw.SetSelected(11, true);
            grid = raw.Controls.OfType<System.Windows.Forms.Control>().First(c => !(c is ToolStrip));
            Drag(grid, grid.Width * 3 / 4, grid.Width * 3 / 4, grid.Height / 2);
            Drag(grid, grid.Width / 4, grid.Width / 4, grid.Height / 2);
            // No Stopped entry for 11 comes before the second click, so with MultibleSelection,
            // picking 21 leaves 11 running; clicking 11 again reports it Stopped.
            Assert.Equal(new[] { (11, PanelRawData.enState.Running), (21, PanelRawData.enState.Running), (11, PanelRawData.enState.Stopped) }, clicked);
        }

        [Fact]
        public void PatchesAreDrawnAsOnePathOrPickedOneAtATime()
        {
            PanelColorMap map = Show(new PanelColorMap(new PropertyPanelColorMap()));
            InteractivePictureBox box = map.InteractivePictureBox;
            box.EnablePatches = true;
            map.SetColorMap(new Bitmap(100, 100), 123000);
            box.AddPatch(1, 0, 0, 10, 10);
            box.AddPatch(2, 50, 0, 10, 10);
            box.AddPatch(3, 90, 90, 10, 10);
            // the 100 x 100 map is zoomed into the box, centred
            float scale = Math.Min(box.ClientSize.Width, box.ClientSize.Height) / 100f;
            // Maps map coordinates to box pixels as the centring offset plus x times the scale.
            // For a 600 x 300 box the scale is 3, so X(5) = (600 - 300) / 2 + 15 = 165.
            int X(int x) => (int)((box.ClientSize.Width - 100 * scale) / 2 + x * scale);
            int Y(int y) => (int)((box.ClientSize.Height - 100 * scale) / 2 + y * scale);
            List<string> raised = new List<string>();
            box.EvtMultiPatch += (s, e) => raised.Add("path " + string.Join(",", e.ChIDs));
            box.EvtEnterPatch += (s, e) => raised.Add("enter " + e.ChID + " " + e.TimeStamp);
            box.EvtLeavePatch += (s, e) => raised.Add("leave " + e.ChID);
            map.EvtControl += (s, e) => raised.Add(e.Command.ToString());

            box.SelectionMode = InteractivePictureBox.enSelectionMode.Select;
            // Dragging from patch 3 to patch 1 passes the midpoint (50, 50), which no patch
            // covers, so the path lists 3 then 1 in drag order. The second drag, from patch 2 to
            // patch 1, gives 2 then 1.
            Drag(box, X(95), X(5), Y(95), Y(5));
            Drag(box, X(55), X(5), Y(5));
            box.SelectionMode = InteractivePictureBox.enSelectionMode.SelectOnlyOne;
            // In SelectOnlyOne mode a click on patch 1 enters it, and a click on patch 2 leaves 1
            // before entering 2, each enter carrying the map's time stamp.
            Drag(box, X(5), X(5), Y(5));
            Drag(box, X(55), X(55), Y(5));
            map.ButtonSetPropagationPath.PerformClick();
            map.ButtonSetPropagationPath.Checked = false;
            Assert.Equal(new[] { "path 3,1", "path 2,1", "enter 1 123000", "leave 1", "enter 2 123000", "SelectPath" }, raised);
        }

        [Fact]
        public void UnitIsShownAndStrippedWhenTyped()
        {
            NumericUpDownUnit upDown = new NumericUpDownUnit { Maximum = 1000, Unit = "ms" };
            upDown.Text = "75 ms";
            // ValidateEditText is protected, so it is invoked by reflection to parse "75 ms" as if
            // editing had ended: the unit is stripped for Value and shown again in Text.
            typeof(NumericUpDownUnit).GetMethod("ValidateEditText", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(upDown, null);
            Assert.Equal(75, upDown.Value);
            Assert.Equal("75 ms", upDown.Text);
        }
    }
}
