/*
 * Every change to data, range, units or traces goes through Changed, which marks the curves dirty
 * and repaints. On paint, BeforePaint decimates each trace's stored data over XMin to XMin+XSpan
 * and sets the axes; ZedGraph then draws, and PaintCursors draws on top. The X range lives only in
 * the plot property and the cursors only in the raw-data property, so other code that reads those
 * properties sees the same values. Mouse events reach the panel's handlers before ZedGraph.
 * Whatever the panel does not consume falls through to ZedGraph's own pan and zoom, and the next
 * paint writes the resulting axis range back into the property.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using ZedGraph;

namespace CardioPlots.IOPlot
{
    /// <summary>
    /// One XY plot drawn by ZedGraph, the base of the IOPlot plots. X values are time stamps in µs,
    /// shown × PlotAxisXUnitFactor; raw samples are shown × the conversion factor. It holds the
    /// traces by ID, the cursors and the progress indicator, and turns mouse gestures into events:
    /// dragging a cursor raises its …Finished event on mouse-up, a click raises EvtMouseClick and,
    /// near a data point, EvtDataPointClick. Ctrl-drag or the middle button pans, the wheel zooms X.
    /// </summary>
    public abstract class PanelIocomp : PanelToolStrip
    {
        #region events
        public delegate void CursorXChangedEventHandler(object sender, CursorXChangedEventArgs e);
        public class CursorXChangedEventArgs : EventArgs
        {
            public CursorXChangedEventArgs(double x, List<int> traceChIDs)
            {
                this.X = x;
                this.TraceChIDs = traceChIDs;
            }
            /// <summary>Cursor position in µs.</summary>
            public double X { get; }
            /// <summary>IDs of the traces in the plot.</summary>
            public List<int> TraceChIDs { get; }
        }
        public event CursorXChangedEventHandler EvtCursorXChangedFinished;

        public delegate void CursorXIntervalChangedEventHandler(object sender, CursorXIntervalChangedEventArgs e);
        public class CursorXIntervalChangedEventArgs : EventArgs
        {
            public CursorXIntervalChangedEventArgs(double left, double right)
            {
                this.Left = left;
                this.Right = right;
            }
            /// <summary>Interval bounds in µs.</summary>
            public double Left { get; }
            public double Right { get; }
        }
        public event CursorXIntervalChangedEventHandler EvtCursorXIntervalChangedFinished;

        public delegate void MouseClickEventHandler(object sender, MouseClickEventArgs e);
        public class MouseClickEventArgs : EventArgs
        {
            public MouseClickEventArgs(double x)
            {
                this.X = x;
            }
            /// <summary>Clicked position in µs.</summary>
            public double X { get; }
        }
        public event MouseClickEventHandler EvtMouseClick;

        public delegate void DataPointClickEventHandler(object sender, DataPointClickEventArgs e);
        public class DataPointClickEventArgs : EventArgs
        {
            public DataPointClickEventArgs(int traceID, long timeStamp)
            {
                this.TraceID = traceID;
                this.TimeStamp = timeStamp;
            }
            public int TraceID { get; }
            /// <summary>X of the clicked point.</summary>
            public long TimeStamp { get; }
        }
        public event DataPointClickEventHandler EvtDataPointClick;
        #endregion

        /// <summary>
        /// AddTrace picks a color by the pane's current curve count modulo 10, so the 11th curve is
        /// blue again.
        /// </summary>
        private static readonly Color[] colors = { Color.Blue, Color.Red, Color.Green, Color.DarkOrange, Color.Purple, Color.Teal, Color.Brown, Color.Magenta, Color.Olive, Color.SteelBlue };
        /// <summary>
        /// Each item is passed to Branelor.Tools.Convert.Time, and the result becomes XSpan in µs.
        /// </summary>
        private static readonly string[] xItems = { "1 ms", "10 ms", "50 ms", "100 ms", "500 ms", "1 s", "5 s", "10 s", "30 s", "1 min", "5 min", "10 min" };
        /// <summary>
        /// The first item is the default when the property holds no Y selection.
        /// </summary>
        internal static readonly string[] yItems = { "Auto", "± 10 µV", "± 20 µV", "± 50 µV", "± 100 µV", "± 200 µV", "± 500 µV", "± 1000 µV", "± 2000 µV", "± 5000 µV" };

        /// <summary>
        /// Records which gesture the left button began: moving one of the three cursors, a drag
        /// claimed by a subclass (Plot), or a possible click (Click). It is None between gestures.
        /// </summary>
        private enum enDrag { None, CursorX, Left, Right, Plot, Click }

        /// <summary>
        /// Pairs the stored data with the ZedGraph curve that shows its decimated copy. Name is
        /// kept apart from the curve label so SetTraceLabel can replace a suffix instead of adding
        /// one each call.
        /// </summary>
        private class Trace
        {
            public readonly TraceData Data = new TraceData();
            public LineItem Curve;
            public string Name;
        }

        /// <summary>
        /// The ZedGraph control; hands painting and mouse gestures to the panel first.
        /// </summary>
        internal class Graph : ZedGraphControl
        {
            private readonly PanelIocomp owner;

            public Graph(PanelIocomp owner)
            {
                this.owner = owner;
            }

            /// <summary>
            /// BeforePaint must run before the base paint so the points and axes match the current
            /// range. The cursors are painted afterwards so they lie on top of the curves.
            /// </summary>
            protected override void OnPaint(PaintEventArgs e)
            {
                this.owner.BeforePaint();
                base.OnPaint(e);
                this.owner.PaintCursors(e.Graphics);
            }

            /// <summary>
            /// A true result means the panel used the press; otherwise ZedGraph handles it, which
            /// covers panning.
            /// </summary>
            protected override void OnMouseDown(MouseEventArgs e)
            {
                if (!this.owner.PlotMouseDown(e))
                {
                    base.OnMouseDown(e);
                }
            }

            /// <summary>
            /// PlotMouseMove also returns true while merely hovering over a cursor, so ZedGraph
            /// ignores that move.
            /// </summary>
            protected override void OnMouseMove(MouseEventArgs e)
            {
                if (!this.owner.PlotMouseMove(e))
                {
                    base.OnMouseMove(e);
                }
            }

            protected override void OnMouseUp(MouseEventArgs e)
            {
                if (!this.owner.PlotMouseUp(e))
                {
                    base.OnMouseUp(e);
                }
            }
        }

        /// <summary>
        /// XMin, XSpan, the unit factor and the axis labels are read from and written to this
        /// object; the panel keeps no copy of the X range.
        /// </summary>
        protected readonly PropertyPlot prop;
        /// <summary>The cursor store; null for plots without cursors.</summary>
        protected readonly PropertyPlotRawData propRaw;
        internal readonly Graph graph;
        protected readonly GraphPane pane;
        /// <summary>The plot's tool strip.</summary>
        protected readonly int toolStrip;
        /// <summary>
        /// Keyed by the caller's ID. The pane's CurveList holds the same curves in the order they
        /// were added.
        /// </summary>
        private readonly Dictionary<int, Trace> traces = new Dictionary<int, Trace>();
        /// <summary>
        /// This value and factor are passed to TraceData at every rebuild and range query, not when
        /// data is added. Both default to 1 until SetTick and SetSignal are called.
        /// </summary>
        private long tick = 1;
        private double factor = 1;
        /// <summary>
        /// False lets ZedGraph autoscale Y; yMin and ySpan (shown units) only apply while this is
        /// true.
        /// </summary>
        private bool yFixed = false;
        private double yMin, ySpan;
        private bool tracesVisible = true;
        /// <summary>
        /// Starts true so the first paint builds the curves.
        /// </summary>
        private bool dirty = true;
        /// <summary>
        /// Axis limits in shown units, and the control width, as set by the last rebuild.
        /// BeforePaint compares against them to tell a ZedGraph pan or zoom, or a resize, from an
        /// unchanged view.
        /// </summary>
        private double shownMin, shownMax;
        private int shownWidth;
        /// <summary>
        /// Null leaves the green progress line undrawn.
        /// </summary>
        private long? progressX = null;
        private Iocomp.Types.ScaleType xScaleType = Iocomp.Types.ScaleType.Linear;
        private double xDesiredAutoIncrement = 0;
        private enDrag drag = enDrag.None;
        /// <summary>
        /// Where the left button went down; a release within 2 pixels of it horizontally counts as
        /// not moved.
        /// </summary>
        private Point downAt;
        /// <summary>
        /// True while SetComboItems fills a list, so the SelectedIndexChanged handler does not call
        /// back into the caller.
        /// </summary>
        private bool quiet = false;

        /// <summary>Show the draggable X cursor and the X interval cursor.</summary>
        protected bool showCursorX = false, showCursorXInterval = false;
        protected Color cursorXColor = Color.Red;
        /// <summary>Draws every trace as dots without lines.</summary>
        protected bool dots = false;

        protected PanelIocomp(PropertyPlot prop)
        {
            this.prop = prop;
            this.propRaw = prop as PropertyPlotRawData;
            this.Padding = prop.ViewPadding;
            this.graph = new Graph(this);
            this.graph.Dock = DockStyle.Fill;
            // With vertical zoom and pan off, mouse zoom and pan only move X; Y changes through
            // the Y range list, Fit Y or the Y setters.
            this.graph.IsEnableVZoom = false;
            this.graph.IsEnableVPan = false;
            this.graph.IsShowContextMenu = false;
            this.graph.IsZoomOnMouseCenter = true;
            this.pane = this.graph.GraphPane;
            this.pane.IsFontsScaled = false;
            this.pane.Title.IsVisible = false;
            this.pane.Title.FontSpec.Size = 10;
            this.pane.Legend.FontSpec.Size = 8;
            this.pane.Legend.Position = LegendPos.InsideTopRight;
            this.pane.Border.IsVisible = false;
            foreach (Axis axis in new Axis[] { this.pane.XAxis, this.pane.YAxis })
            {
                axis.Title.FontSpec.Size = 9;
                axis.Scale.FontSpec.Size = 8;
                axis.MajorGrid.IsVisible = true;
                // Turning off the magnitude factor keeps ZedGraph from dividing tick labels by a
                // power of ten, so the labels show the values as plotted.
                axis.Scale.MagAuto = false;
            }
            this.pane.Margin.Left = prop.PlotPadding.Left;
            this.pane.Margin.Right = prop.PlotPadding.Right;
            this.pane.Margin.Top = prop.PlotPadding.Top;
            this.pane.Margin.Bottom = prop.PlotPadding.Bottom;
            // Going through the setters also sets the axis titles and hides a title when its label
            // is empty.
            this.PlotAxisXLabel = prop.PlotAxisXLabel;
            this.PlotAxisYLabel = prop.PlotAxisYLabel;
            this.Controls.Add(this.graph);
            this.toolStrip = this.AddToolStrip(DockStyle.Top, true);
            // The X span list only appears on raw-data plots whose property holds an XSelection,
            // and the stored selection sets XSpan once here.
            if (this.propRaw != null && this.propRaw.XSelection != null)
            {
                this.AddCombo(xItems, this.propRaw.XSelection, "X span", s =>
                {
                    this.propRaw.XSelection = s;
                    this.XSpan = Branelor.Tools.Convert.Time(s);
                });
                this.XSpan = Branelor.Tools.Convert.Time(this.propRaw.XSelection);
            }
            // Every raw-data plot gets the Y list. A missing selection is shown as "Auto", and the
            // stored value sets the Y range here.
            if (this.propRaw != null)
            {
                this.AddCombo(yItems, this.propRaw.YSelection ?? yItems[0], "Y range", s =>
                {
                    this.propRaw.YSelection = s;
                    this.SetYRange(s);
                });
                this.SetYRange(this.propRaw.YSelection);
            }
            // Added on every plot, including those without a raw-data property.
            this.AddButton("Fit Y", "Zoom Y to the data", () => this.ZoomToFitY());
        }

        #region tool strip helpers
        /// <summary>Adds a text button that runs click.</summary>
        protected ToolStripButton AddButton(string text, string toolTip, Action click)
        {
            ToolStripButton button = new ToolStripButton(text);
            button.ToolTipText = toolTip;
            button.Click += (s, e) => click();
            this.AddToolStripItem(this.toolStrip, button, 0, 0);
            return button;
        }

        /// <summary>Adds a list; picking an item calls picked, selecting it in code does not.</summary>
        protected ToolStripComboBox AddCombo(IEnumerable<string> items, string selected, string toolTip, Action<string> picked)
        {
            ToolStripComboBox combo = new ToolStripComboBox();
            combo.DropDownStyle = ComboBoxStyle.DropDownList;
            combo.ToolTipText = toolTip;
            this.SetComboItems(combo, items, selected);
            combo.SelectedIndexChanged += (s, e) =>
            {
                // The null check skips index changes that leave nothing selected, such as clearing
                // the items.
                if (!this.quiet && combo.SelectedItem != null)
                {
                    picked(combo.SelectedItem.ToString());
                }
            };
            this.AddToolStripItem(this.toolStrip, combo, defaultComboboxSize);
            return combo;
        }

        /// <summary>Fills combo and selects selected without raising anything.</summary>
        protected void SetComboItems(ToolStripComboBox combo, IEnumerable<string> items, string selected)
        {
            this.quiet = true;
            combo.Items.Clear();
            combo.Items.AddRange(items.Cast<object>().ToArray());
            // A selection that is not among the items is appended so it can still be shown. For
            // example, a stored "2 s" becomes the last entry of the X list.
            if (selected != null && !combo.Items.Contains(selected))
            {
                combo.Items.Add(selected);
            }
            combo.SelectedItem = selected;
            this.quiet = false;
        }

        /// <summary>
        /// Half the range of a Y selection such as "± 100 µV" in shown units: raw × ConversionFactor
        /// is nV, so 100000; "Auto" gives 0.
        /// </summary>
        internal static long HalfRange(string selection)
        {
            return Branelor.Tools.Convert.Voltage(selection ?? "");
        }

        private void SetYRange(string selection)
        {
            // A positive half range fixes Y symmetrically: half 100000 gives yMin -100000 and
            // ySpan 200000. Zero switches to autoscaling, and the stored yMin and ySpan are then
            // ignored.
            long half = HalfRange(selection);
            this.yFixed = half > 0;
            this.yMin = -half;
            this.ySpan = 2 * half;
            this.Changed();
        }
        #endregion

        #region axes
        /// <summary>X range in µs; written back to the property.</summary>
        public long XMin
        {
            get { return this.prop.PlotAxisXMin; }
            set
            {
                // This setter does not apply Limit; only the mouse pan path in BeforePaint raises
                // XMin to 0.
                this.prop.PlotAxisXMin = value;
                this.Changed();
            }
        }

        public long XSpan
        {
            get { return this.prop.PlotAxisXSpan; }
            set
            {
                // The span is kept at least 1 µs so the shown range never collapses. A fit to a
                // single point, which gives 0, becomes 1.
                this.prop.PlotAxisXSpan = Math.Max(value, 1);
                this.Changed();
            }
        }

        /// <summary>Y range in shown units.</summary>
        public double YMin
        {
            // While autoscaling, this reports the scale ZedGraph computed at its last AxisChange.
            get { return this.yFixed ? this.yMin : this.pane.YAxis.Scale.Min; }
            set
            {
                // The span is read before yFixed is set. While autoscaling it comes from the axis,
                // and after the flag flips the getter would return the stale field instead.
                this.ySpan = this.YSpan;
                this.yMin = value;
                this.yFixed = true;
                this.Changed();
            }
        }

        public double YSpan
        {
            get { return this.yFixed ? this.ySpan : this.pane.YAxis.Scale.Max - this.pane.YAxis.Scale.Min; }
            set
            {
                // For the same reason, the minimum is captured before yFixed becomes true.
                this.yMin = this.YMin;
                this.ySpan = value;
                this.yFixed = true;
                this.Changed();
            }
        }

        /// <summary>When true, the user cannot move the X range below 0.</summary>
        public bool LimitMinLower { get; set; } = true;

        /// <summary>x, raised to 0 if LimitMinLower.</summary>
        protected long Limit(long x)
        {
            // For example, -500 becomes 0 while LimitMinLower is true, and stays -500 otherwise.
            return this.LimitMinLower && x < 0 ? 0 : x;
        }

        public Iocomp.Types.ScaleType XScaleType
        {
            get { return this.xScaleType; }
            set
            {
                this.xScaleType = value;
                // Only Log10 gives a logarithmic ZedGraph axis; every other Iocomp scale type is
                // drawn linear.
                this.pane.XAxis.Type = value == Iocomp.Types.ScaleType.Log10 ? AxisType.Log : AxisType.Linear;
                this.Changed();
            }
        }

        /// <summary>Step between X labels in shown units (decades on a Log10 axis); 0 chooses.</summary>
        public double XDesiredAutoIncrement
        {
            get { return this.xDesiredAutoIncrement; }
            set
            {
                this.xDesiredAutoIncrement = value;
                this.Changed();
            }
        }

        public string PlotAxisXLabel
        {
            get { return this.prop.PlotAxisXLabel; }
            set
            {
                this.prop.PlotAxisXLabel = value;
                this.pane.XAxis.Title.Text = value;
                this.pane.XAxis.Title.IsVisible = !string.IsNullOrEmpty(value);
                // Only a repaint is needed because the curves do not change, so dirty is left
                // alone.
                this.graph.Invalidate();
            }
        }

        public string PlotAxisYLabel
        {
            get { return this.prop.PlotAxisYLabel; }
            set
            {
                this.prop.PlotAxisYLabel = value;
                this.pane.YAxis.Title.Text = value;
                this.pane.YAxis.Title.IsVisible = !string.IsNullOrEmpty(value);
                this.graph.Invalidate();
            }
        }

        public PlotLegend PlotLegend
        {
            // A new wrapper is made on every read, over the same legend and control.
            get { return new PlotLegend(this.pane.Legend, this.graph); }
        }

        /// <summary>Fits X to the data of all traces.</summary>
        public void ZoomToFitX()
        {
            long min = long.MaxValue, max = long.MinValue;
            bool found = false;
            foreach (Trace trace in this.traces.Values)
            {
                // Each trace widens min and max with its X extent. found turns true once any trace
                // has data; with no data the range stays unchanged.
                found |= trace.Data.RangeX(this.tick, ref min, ref max);
            }
            if (found)
            {
                // With one dose on a log axis, 1000 to 1000 becomes 100 to 10000. On a linear axis
                // a zero span is raised to 1 by the XSpan setter.
                if (min == max && this.xScaleType == Iocomp.Types.ScaleType.Log10)
                {
                    // a single dose: a decade either side
                    min /= 10;
                    max *= 10;
                }
                this.XMin = min;
                this.XSpan = max - min;
            }
        }

        /// <summary>Fits Y to the data shown in the X range.</summary>
        public void ZoomToFitY()
        {
            double min = double.MaxValue, max = double.MinValue;
            // Without any point inside the X range, Y stays as it is.
            if (this.RangeY(ref min, ref max))
            {
                // The margin is 5% of the data span on each side, so data from 10 to 30 gives Y
                // from 9 to 31. Flat data uses 5% of the value, at least 1, so all zeros give -1
                // to 1.
                double margin = max > min ? (max - min) * 0.05 : Math.Max(Math.Abs(max) * 0.05, 1);
                this.SetY(min - margin, max - min + 2 * margin);
            }
        }

        /// <summary>Widens min/max by the Y values in the X range.</summary>
        internal bool RangeY(ref double min, ref double max)
        {
            bool found = false;
            foreach (Trace trace in this.traces.Values)
            {
                // Y values come back in shown units, since the conversion factor is applied to raw
                // samples, and only from the shown X window.
                found |= trace.Data.RangeY(this.tick, this.factor, this.XMin, this.XMin + this.XSpan, ref min, ref max);
            }
            return found;
        }

        /// <summary>Sets the Y range in shown units.</summary>
        internal void SetY(double min, double span)
        {
            this.yMin = min;
            this.ySpan = span;
            this.yFixed = true;
            this.Changed();
        }
        #endregion

        #region traces
        /// <summary>µs per sample.</summary>
        public void SetTick(long tick)
        {
            this.tick = tick;
            this.Changed();
        }

        /// <summary>Conversion factor from raw samples to physical values.</summary>
        public void SetSignal(double conversionFactor)
        {
            this.factor = conversionFactor;
            this.Changed();
        }

        /// <summary>
        /// Adds a trace, replacing one with the same ID. symbols draws the points as dots,
        /// pointsOnly hides the line between them.
        /// </summary>
        public void AddTrace(int id, string name, bool symbols, bool unused, bool pointsOnly)
        {
            this.RemoveTrace(id);
            // The replaced trace is removed first, so its curve no longer counts toward the color
            // index.
            Color color = colors[this.pane.CurveList.Count % colors.Length];
            Trace trace = new Trace();
            trace.Name = name;
            // The panel-wide dots flag forces circles on every trace, whatever the caller asks.
            trace.Curve = this.pane.AddCurve(name, new PointPairList(), color, symbols || this.dots ? SymbolType.Circle : SymbolType.None);
            trace.Curve.Symbol.Size = 4;
            trace.Curve.Symbol.Fill = new Fill(color);
            trace.Curve.Line.IsVisible = !pointsOnly && !this.dots;
            // A new trace follows the current TracesShown setting.
            trace.Curve.IsVisible = this.tracesVisible;
            this.traces[id] = trace;
            this.Changed();
        }

        /// <summary>Removes all traces and adds this one.</summary>
        public void SetSingleTrace(int id, string name, bool symbols, bool unused, bool pointsOnly)
        {
            this.RemoveTraces();
            this.AddTrace(id, name, symbols, unused, pointsOnly);
        }

        public bool HasTrace(int id)
        {
            return this.traces.ContainsKey(id);
        }

        public void RemoveTrace(int id)
        {
            Trace trace;
            if (this.traces.TryGetValue(id, out trace))
            {
                this.pane.CurveList.Remove(trace.Curve);
                this.traces.Remove(id);
                this.Changed();
            }
        }

        public void RemoveTraces()
        {
            // The IDs are copied first because RemoveTrace removes from the dictionary being
            // walked.
            foreach (int id in this.traces.Keys.ToList())
            {
                this.RemoveTrace(id);
            }
        }

        /// <summary>Same as RemoveTraces.</summary>
        public void RemoveAll()
        {
            this.RemoveTraces();
        }

        /// <summary>Drops the data of all traces, keeping the traces.</summary>
        public void ClearData()
        {
            foreach (Trace trace in this.traces.Values)
            {
                trace.Data.Clear();
            }
            this.Changed();
        }

        public void ClearData(int id)
        {
            Trace trace;
            if (this.traces.TryGetValue(id, out trace))
            {
                trace.Data.Clear();
                this.Changed();
            }
        }

        /// <summary>
        /// Adds raw samples of trace id: sample i at timeStamp + i·tick (µs), shown × the
        /// conversion factor. Unknown IDs and null data are ignored.
        /// </summary>
        public void NewRawDataSegment(int id, long timeStamp, int[] data)
        {
            this.AddSegment(id, timeStamp, data);
        }

        protected void AddSegment(int id, long timeStamp, Array data)
        {
            Trace trace;
            // Null data or an unknown ID is dropped without a repaint.
            if (data != null && this.traces.TryGetValue(id, out trace))
            {
                trace.Data.AddSegment(timeStamp, data);
                this.Changed();
            }
        }

        /// <summary>Adds a point (x in µs, y shown as given); unknown IDs are ignored.</summary>
        protected void AddPoint(int id, long x, double y)
        {
            Trace trace;
            if (this.traces.TryGetValue(id, out trace))
            {
                trace.Data.AddPoint(x, y);
                this.Changed();
            }
        }

        protected List<int> TraceIDs
        {
            get { return this.traces.Keys.ToList(); }
        }

        /// <summary>Shows the trace's name followed by suffix in the legend, in color if given.</summary>
        protected void SetTraceLabel(int id, string suffix, Color? color)
        {
            Trace trace;
            if (this.traces.TryGetValue(id, out trace))
            {
                // The label is rebuilt from the stored name each time, so a second call replaces
                // the earlier suffix.
                trace.Curve.Label.Text = trace.Name + suffix;
                // Without a color, the curve keeps its current one.
                if (color.HasValue)
                {
                    trace.Curve.Color = color.Value;
                    trace.Curve.Symbol.Fill = new Fill(color.Value);
                }
                this.Changed();
            }
        }

        protected internal bool TracesShown
        {
            get { return this.tracesVisible; }
            set
            {
                this.tracesVisible = value;
                foreach (Trace trace in this.traces.Values)
                {
                    trace.Curve.IsVisible = value;
                }
                this.Changed();
            }
        }
        #endregion

        #region cursors
        /// <summary>When false, the user cannot drag the cursors.</summary>
        public bool BRANELORCursorEnabled { get; set; } = true;

        public void SetCursorX(long x, bool notify)
        {
            // The cursor is stored in the raw-data property, which is where painting and dragging
            // read it from.
            this.propRaw.CursorXTimeStamp = x;
            this.graph.Invalidate();
            // With notify false, the cursor only moves on screen and no event is raised.
            if (notify)
            {
                this.RaiseCursorX(x);
            }
        }

        public void SetCursorXInterval(long x1, long x2, bool notify)
        {
            this.propRaw.CursorXIntervalTimeStamp1 = x1;
            this.propRaw.CursorXIntervalTimeStamp2 = x2;
            this.graph.Invalidate();
            if (notify)
            {
                this.RaiseCursorXInterval(x1, x2);
            }
        }

        /// <summary>Raises the …Finished events with the current cursors, interval first.</summary>
        public void NotifyCursorChange()
        {
            if (this.showCursorXInterval)
            {
                this.RaiseCursorXInterval(this.propRaw.CursorXIntervalTimeStamp1, this.propRaw.CursorXIntervalTimeStamp2);
            }
            if (this.showCursorX)
            {
                this.RaiseCursorX(this.propRaw.CursorXTimeStamp);
            }
        }

        /// <summary>A vertical marker at this time stamp (µs).</summary>
        public long ProgressIndicatorX
        {
            set
            {
                // Setting this only repaints; the curves are not rebuilt.
                this.progressX = value;
                this.graph.Invalidate();
            }
        }

        protected void RaiseCursorX(double x)
        {
            // Passes a fresh list of the trace IDs present when the event is raised.
            this.EvtCursorXChangedFinished?.Invoke(this, new CursorXChangedEventArgs(x, this.TraceIDs));
        }

        protected void RaiseCursorXInterval(double left, double right)
        {
            this.EvtCursorXIntervalChangedFinished?.Invoke(this, new CursorXIntervalChangedEventArgs(left, right));
        }
        #endregion

        #region drawing and mouse
        /// <summary>Marks the curves for rebuilding and repaints.</summary>
        protected void Changed()
        {
            this.dirty = true;
            this.graph.Invalidate();
        }

        /// <summary>Sets the axes and rebuilds the decimated curves when data, range or size changed.</summary>
        internal void BeforePaint()
        {
            Scale x = this.pane.XAxis.Scale;
            double f = this.prop.PlotAxisXUnitFactor;
            // When nothing was marked dirty and the width is the same but the axis differs from
            // the last rebuild, ZedGraph has panned or zoomed. Its limits are converted back to µs
            // and stored. With factor 0.001 and an axis of 5 to 15, the span becomes 10000 and
            // XMin becomes 5000. The XMin setter marks the curves dirty, so the rebuild below
            // still runs in this paint.
            if (!this.dirty && this.graph.Width == this.shownWidth && (x.Min != this.shownMin || x.Max != this.shownMax))
            {
                // panned or zoomed with the mouse
                this.prop.PlotAxisXSpan = Math.Max(1, (long)((x.Max - x.Min) / f));
                this.XMin = this.Limit((long)(x.Min / f));
            }
            // With the range, data and width unchanged, the curves built last time are reused.
            if (!this.dirty && this.graph.Width == this.shownWidth)
            {
                return;
            }
            this.dirty = false;
            this.shownWidth = this.graph.Width;
            long xMin = this.XMin, xMax = this.XMin + this.XSpan;
            foreach (Trace trace in this.traces.Values)
            {
                PointPairList list = new PointPairList();
                // The plot width, at least 10, is passed as the resolution of the decimation. Y
                // values come back already multiplied by the conversion factor.
                foreach ((double X, double Y) p in trace.Data.Decimate(this.tick, this.factor, xMin, xMax, Math.Max(this.graph.Width, 10)))
                {
                    // Only X needs converting to shown units here.
                    list.Add(p.X * f, p.Y);
                }
                trace.Curve.Points = list;
            }
            // X is always fixed to the stored range; ZedGraph never autoscales it.
            x.MinAuto = x.MaxAuto = false;
            x.Min = xMin * f;
            x.Max = xMax * f;
            // A log axis cannot start at or below 0, so the minimum becomes 1. When the whole
            // range is at most 1, it becomes a thousandth of the maximum instead: 0 to 500 shows 1
            // to 500, and 0 to 0.5 shows 0.0005 to 0.5.
            if (this.xScaleType == Iocomp.Types.ScaleType.Log10 && x.Min <= 0)
            {
                x.Min = x.Max > 1 ? 1 : x.Max / 1000;
            }
            // A zero or negative increment lets ZedGraph choose the label step.
            x.MajorStepAuto = this.xDesiredAutoIncrement <= 0;
            if (!x.MajorStepAuto)
            {
                x.MajorStep = this.xDesiredAutoIncrement;
            }
            Scale y = this.pane.YAxis.Scale;
            y.MinAuto = y.MaxAuto = !this.yFixed;
            if (this.yFixed)
            {
                y.Min = this.yMin;
                y.Max = this.yMin + this.ySpan;
            }
            // The limits are recorded after AxisChange, including any log-axis adjustment, so the
            // next comparison only reacts to later mouse changes.
            this.graph.AxisChange();
            this.shownMin = x.Min;
            this.shownMax = x.Max;
        }

        private float Pixel(double x)
        {
            // Takes a time stamp in µs and returns the screen X of that time on the current axis.
            return this.pane.GeneralTransform(x * this.prop.PlotAxisXUnitFactor, 0, CoordType.AxisXYScale).X;
        }

        /// <summary>Time stamp (µs) at pixel column px.</summary>
        protected double ToX(int px)
        {
            double x, y;
            // Any height inside the chart works here, since only the X coordinate is used.
            this.pane.ReverseTransform(new PointF(px, this.pane.Chart.Rect.Top + 1), out x, out y);
            return x / this.prop.PlotAxisXUnitFactor;
        }

        /// <summary>Draws the cursors, the interval and the progress indicator over the plot.</summary>
        internal void PaintCursors(Graphics g)
        {
            RectangleF r = this.pane.Chart.Rect;
            // Clipping keeps cursors outside the X range from being drawn over the axes.
            g.SetClip(r);
            if (this.showCursorXInterval)
            {
                // The band between the two bounds is shaded with translucent blue (alpha 40),
                // whichever bound lies further left.
                float a = this.Pixel(this.propRaw.CursorXIntervalTimeStamp1), b = this.Pixel(this.propRaw.CursorXIntervalTimeStamp2);
                using (Brush brush = new SolidBrush(Color.FromArgb(40, Color.Blue)))
                {
                    g.FillRectangle(brush, Math.Min(a, b), r.Top, Math.Abs(b - a), r.Height);
                }
                g.DrawLine(Pens.Blue, a, r.Top, a, r.Bottom);
                g.DrawLine(Pens.Blue, b, r.Top, b, r.Bottom);
            }
            if (this.showCursorX)
            {
                using (Pen pen = new Pen(this.cursorXColor, 2))
                {
                    float a = this.Pixel(this.propRaw.CursorXTimeStamp);
                    g.DrawLine(pen, a, r.Top, a, r.Bottom);
                }
            }
            if (this.progressX.HasValue)
            {
                float a = this.Pixel(this.progressX.Value);
                g.DrawLine(Pens.Green, a, r.Top, a, r.Bottom);
            }
            // Subclass drawing still happens inside the clip.
            this.PaintOver(g, r);
            g.ResetClip();
        }

        /// <summary>Lets a subclass draw over the plot area.</summary>
        protected virtual void PaintOver(Graphics g, RectangleF r)
        {
        }

        /// <summary>Lets a subclass take a left-button drag that starts on no cursor.</summary>
        protected virtual bool OnPlotDragStart(double x, int px)
        {
            // Returning true makes the gesture a Plot drag, which then gets OnPlotDrag and
            // OnPlotDragEnd instead of the click handling.
            return false;
        }

        protected virtual void OnPlotDrag(double x)
        {
        }

        protected virtual void OnPlotDragEnd(double x, bool moved)
        {
        }

        /// <summary>x held within the shown X range, where a dragged cursor stays.</summary>
        private double InView(double x)
        {
            // With XMin 0 and XSpan 1000, 1500 becomes 1000 and -20 becomes 0.
            return Math.Min(Math.Max(x, this.XMin), this.XMin + this.XSpan);
        }

        private bool Near(long x, int px)
        {
            // A cursor can be grabbed within 4 pixels on either side.
            return Math.Abs(this.Pixel(x) - px) <= 4;
        }

        /// <summary>The cursor the user can grab at pixel column px; None where there is none.</summary>
        private enDrag CursorAt(int px)
        {
            // Where cursors overlap, the single X cursor wins, then the left bound, then the right
            // one.
            if (this.BRANELORCursorEnabled && this.showCursorX && this.Near(this.propRaw.CursorXTimeStamp, px))
            {
                return enDrag.CursorX;
            }
            if (this.BRANELORCursorEnabled && this.showCursorXInterval && this.Near(this.propRaw.CursorXIntervalTimeStamp1, px))
            {
                return enDrag.Left;
            }
            if (this.BRANELORCursorEnabled && this.showCursorXInterval && this.Near(this.propRaw.CursorXIntervalTimeStamp2, px))
            {
                return enDrag.Right;
            }
            return enDrag.None;
        }

        internal bool PlotMouseDown(MouseEventArgs e)
        {
            // Only an unmodified left press inside the chart area is taken. Ctrl and the other
            // buttons go to ZedGraph, which is how Ctrl-drag and the middle button pan.
            if (e.Button != MouseButtons.Left || System.Windows.Forms.Control.ModifierKeys != Keys.None || !this.pane.Chart.Rect.Contains(e.Location))
            {
                return false;
            }
            this.downAt = e.Location;
            this.drag = this.CursorAt(e.X);
            if (this.drag == enDrag.None)
            {
                this.drag = this.OnPlotDragStart(this.ToX(e.X), e.X) ? enDrag.Plot : enDrag.Click;
            }
            return true;
        }

        internal bool PlotMouseMove(MouseEventArgs e)
        {
            if (this.drag == enDrag.None)
            {
                // While no gesture is active, this only sets the mouse pointer, and it keeps
                // ZedGraph away from a cursor that is under the pointer.
                bool onCursor = this.CursorAt(e.X) != enDrag.None;
                this.graph.Cursor = onCursor ? Cursors.SizeWE : Cursors.Default;
                return onCursor;
            }
            double dragX = this.ToX(e.X);
            // Cursor positions are rounded to whole µs and clamped to the shown X range; a
            // subclass drag gets the unclamped value.
            long x = (long)Math.Round(this.InView(dragX));
            switch (this.drag)
            {
                case enDrag.CursorX:
                    this.propRaw.CursorXTimeStamp = x;
                    break;
                case enDrag.Left:
                    // The left bound cannot pass the right one: with the right bound at 800,
                    // dragging to 900 leaves the left bound at 800. The right bound is held the
                    // same way against the left.
                    this.propRaw.CursorXIntervalTimeStamp1 = Math.Min(x, this.propRaw.CursorXIntervalTimeStamp2);
                    break;
                case enDrag.Right:
                    this.propRaw.CursorXIntervalTimeStamp2 = Math.Max(x, this.propRaw.CursorXIntervalTimeStamp1);
                    break;
                case enDrag.Plot:
                    this.OnPlotDrag(dragX);
                    break;
            }
            this.graph.Invalidate();
            return true;
        }

        internal bool PlotMouseUp(MouseEventArgs e)
        {
            if (this.drag == enDrag.None)
            {
                return false;
            }
            // Applying the release position first means the events below report where the button
            // came up.
            this.PlotMouseMove(e);
            enDrag d = this.drag;
            this.drag = enDrag.None;
            // Only horizontal movement counts toward deciding between a click and a drag.
            bool moved = Math.Abs(e.X - this.downAt.X) > 2;
            double x = this.ToX(e.X);
            if (d == enDrag.CursorX)
            {
                this.RaiseCursorX(this.InView(x));
            }
            else if (d == enDrag.Left || d == enDrag.Right)
            {
                this.RaiseCursorXInterval(this.propRaw.CursorXIntervalTimeStamp1, this.propRaw.CursorXIntervalTimeStamp2);
            }
            else if (d == enDrag.Plot)
            {
                this.OnPlotDragEnd(x, moved);
            }
            else if (!moved)
            {
                this.EvtMouseClick?.Invoke(this, new MouseClickEventArgs(x));
                this.ClickDataPoint(e.Location);
            }
            this.graph.Invalidate();
            return true;
        }

        /// <summary>Raises EvtDataPointClick for the point within 6 pixels of p.</summary>
        private void ClickDataPoint(Point p)
        {
            // The search radius is 6 pixels; the nearest point over all traces wins, and on equal
            // distance the later point replaces the earlier one.
            double best = 6;
            int bestID = 0;
            long bestX = 0;
            bool found = false;
            foreach (KeyValuePair<int, Trace> trace in this.traces)
            {
                foreach ((long X, double Y) point in trace.Value.Data.Points)
                {
                    // Distance is measured in screen pixels using the stored Y value as plotted.
                    PointF q = this.pane.GeneralTransform(point.X * this.prop.PlotAxisXUnitFactor, point.Y, CoordType.AxisXYScale);
                    double d = Math.Sqrt((q.X - p.X) * (q.X - p.X) + (q.Y - p.Y) * (q.Y - p.Y));
                    if (d <= best)
                    {
                        best = d;
                        bestID = trace.Key;
                        bestX = point.X;
                        found = true;
                    }
                }
            }
            if (found)
            {
                this.EvtDataPointClick?.Invoke(this, new DataPointClickEventArgs(bestID, bestX));
            }
        }
        #endregion
    }
}
