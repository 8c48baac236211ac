/*
 * Draws colour maps of channel values over an electrode grid, plain grid layouts and a
 * colour-scale legend. Each Create, Update or ShowLayout call captures its inputs under one lock
 * and hands a drawing job to Publish. Publish runs the job at once or queues it behind earlier
 * jobs, then raises EvtNewLegend before EvtNewMap. SetChannelLayout must come before any map,
 * because Draw places every cell and outline from the stored grid and channels and from the
 * geometry it writes into Property. Colours come from Fraction, which places a value between
 * Property.Min and Property.Max, and from ScaleColor.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using Branelor.MathTools;

namespace IxvoVex {
    /// <summary>
    /// Draws colour maps of values over an electrode grid, the bare layout of the grid, and the
    /// legend of the colour scale. Maps are drawn one after the other on a worker unless Synchron
    /// is set; every map is published through EvtNewLegend and EvtNewMap.
    /// </summary>
    public class MapCreator {
        /// <summary>An electrode and its place in the grid (column and row from 0).</summary>
        public class Channel {
            public int ID { get; set; }
            public string Name { get; set; }
            /// <summary>
            /// Draw centres this electrode at grid.X + column × column pitch and grid.Y + row × row
            /// pitch.
            /// </summary>
            public int GridColumn { get; set; }
            public int GridRow { get; set; }
        }

        public class NewMapEventArgs : EventArgs {
            public NewMapEventArgs(Bitmap map, long timeStamp) {
                Map = map;
                TimeStamp = timeStamp;
            }
            /// <summary>
            /// Draw makes a new bitmap for every map and keeps no reference to it.
            /// </summary>
            public Bitmap Map { get; }
            /// <summary>The time stamp in µs the map was created for.</summary>
            public long TimeStamp { get; }
        }

        public class NewLegendEventArgs : EventArgs {
            public NewLegendEventArgs(Bitmap legend) {
                Legend = legend;
            }
            /// <summary>
            /// Can be the same bitmap instance as in earlier events, because Legend returns its
            /// cached bitmap while the scale is unchanged.
            /// </summary>
            public Bitmap Legend { get; }
        }

        public event EventHandler<NewMapEventArgs> EvtNewMap;
        public event EventHandler<NewLegendEventArgs> EvtNewLegend;

        /// <summary>
        /// Guards the grid, the channels, the last-request fields, the queue and the legend cache.
        /// It is also held while a map is drawn.
        /// </summary>
        private readonly object sync = new object();
        /// <summary>
        /// The tail of the chain of queued jobs. It starts as a completed task, so the first queued
        /// job runs at once.
        /// </summary>
        private Task queue = Task.FromResult(0);
        private int gridColumns, gridRows;
        private List<Channel> channels = new List<Channel>();
        // The last map asked for; values null means the layout map.
        private long lastTimeStamp;
        private List<int> lastShowChIDs;
        private Dictionary<int, long> lastValues, lastInterpolatedValues;
        private Bitmap legend;
        private string legendKey;

        public MapCreator(MapCreatorProperty property) {
            Property = property;
        }

        public MapCreatorProperty Property { get; }

        /// <summary>true draws each map and raises its events before the call returns.</summary>
        public bool Synchron { get; set; }

        /// <summary>
        /// Sets the electrode grid and fits the property's geometry to it; with showLayout the
        /// layout map is shown.
        /// </summary>
        public void SetChannelLayout(int gridColumns, int gridRows, List<Channel> channels, bool showLayout) {
            lock (sync) {
                this.gridColumns = gridColumns;
                this.gridRows = gridRows;
                this.channels = new List<Channel>(channels);
                // A later Update then draws the layout rather than values that may not fit the new
                // channels.
                lastValues = null;
            }
            // The grid starts half a column and half a row in from the top-left corner, so the
            // electrode centres sit in the middle of their cells. For example, 8 columns, 8 rows,
            // ScaleFactor 40 and MapHeight 320 give (20, 20, 320, 320).
            Rectangle grid = new Rectangle(Property.ScaleFactor / 2, Property.MapHeight / Math.Max(gridRows, 1) / 2, gridColumns * Property.ScaleFactor, Property.MapHeight);
            // These geometry setters raise no event, so the reset is raised here, and only when
            // something changed.
            if (Property.ElectrodeGridColumns != gridColumns || Property.ElectrodeGridCoordinates != grid) {
                Property.ElectrodeGridColumns = gridColumns;
                Property.ElectrodeGridCoordinates = grid;
                Property.NotifyReset();
            }
            if (showLayout) {
                ShowLayout();
            }
        }

        /// <summary>
        /// Draws the channels of showChIDs coloured by their value, or their interpolated value.
        /// Shown channels without either are interpolated from the others when
        /// MissingChannelInterpolation is interpolate, and left blank when it is mask.
        /// </summary>
        public void Create(long timeStamp, List<int> showChIDs, Dictionary<int, long> values, Dictionary<int, long> interpolatedValues) {
            lock (sync) {
                lastTimeStamp = timeStamp;
                // The copies let the caller change or reuse its collections while a queued draw
                // still reads them.
                lastShowChIDs = new List<int>(showChIDs);
                lastValues = new Dictionary<int, long>(values);
                lastInterpolatedValues = new Dictionary<int, long>(interpolatedValues);
            }
            Update();
        }

        /// <summary>Draws the last map again with the current settings.</summary>
        public void Update() {
            long timeStamp;
            List<int> showChIDs;
            Dictionary<int, long> values, interpolatedValues;
            lock (sync) {
                timeStamp = lastTimeStamp;
                showChIDs = lastShowChIDs;
                values = lastValues;
                interpolatedValues = lastInterpolatedValues;
            }
            // Create swaps in new collections and never edits the old ones, so the references
            // taken above stay consistent for the queued draw.
            Publish(() => Draw(timeStamp, showChIDs, values, interpolatedValues), timeStamp, Synchron);
        }

        /// <summary>Shows the electrode grid without values, always before the call returns.</summary>
        public void ShowLayout() {
            lock (sync) {
                lastTimeStamp = 0;
                lastValues = null;
            }
            // The layout is always drawn synchronously, whatever Synchron says.
            Publish(() => Draw(0, null, null, null), 0, true);
        }

        private void Publish(Func<Bitmap> draw, long timeStamp, bool synchron) {
            Action job = () => {
                Bitmap map, scale;
                // Drawing and the legend cache run under the lock. The events are raised after it
                // is released, so handlers can call back into this object.
                lock (sync) {
                    map = draw();
                    scale = Legend();
                }
                EvtNewLegend?.Invoke(this, new NewLegendEventArgs(scale));
                EvtNewMap?.Invoke(this, new NewMapEventArgs(map, timeStamp));
            };
            if (synchron) {
                job();
            }
            else {
                lock (sync) {
                    // ContinueWith with no options runs after the previous job however it ended.
                    // Maps are therefore drawn in request order on a pool thread, and their events
                    // are raised off the caller's thread.
                    queue = queue.ContinueWith(t => job(), TaskScheduler.Default);
                }
            }
        }

        private Bitmap Draw(long timeStamp, List<int> showChIDs, Dictionary<int, long> values, Dictionary<int, long> interpolatedValues) {
            MapCreatorProperty p = Property;
            Rectangle grid = p.ElectrodeGridCoordinates;
            // This is the electrode pitch, for example 320 / 8 = 40 pixels. Math.Max keeps a
            // layout of zero columns or rows from dividing by zero.
            int dx = grid.Width / Math.Max(gridColumns, 1), dy = grid.Height / Math.Max(gridRows, 1);
            // Math.Max keeps both sides at least 1 pixel, since a Bitmap cannot have a zero size.
            Bitmap map = new Bitmap(Math.Max(p.ElectrodeGridColumns * p.ScaleFactor, 1), Math.Max(p.MapHeight, 1));
            using (Graphics g = Graphics.FromImage(map))
            using (Font font = new Font(FontFamily.GenericSansSerif, 7f)) {
                g.Clear(Color.White);
                // When values is null, this draws the layout: no fills, and names under the
                // electrodes. showChIDs is read only on this path.
                if (values != null && p.MapColor != enMapColor.Off) {
                    Dictionary<int, long> shown = new Dictionary<int, long>();
                    // A measured value wins over an interpolated one. A channel in neither set
                    // stays out of shown, and is filled below only if interpolation gives it a
                    // value.
                    foreach (int chID in showChIDs) {
                        if (values.ContainsKey(chID)) {
                            shown[chID] = values[chID];
                        }
                        else if (interpolatedValues.ContainsKey(chID)) {
                            shown[chID] = interpolatedValues[chID];
                        }
                    }
                    // For example, with measured neighbours at distance 1 (value 10) and distance
                    // 2 (value 50), the weights are 1 and 0.25. This gives (10 + 12.5) / 1.25 =
                    // 18. In mask mode the cell stays white.
                    if (p.MissingChannelInterpolation == Interpolate.enMissingData.interpolate) {
                        List<DataXY> data = channels.Where(ch => shown.ContainsKey(ch.ID)).Select(ch => new DataXY { ChID = ch.ID, X = ch.GridColumn, Y = ch.GridRow, Value = shown[ch.ID] }).ToList();
                        // Only channels that are both in the layout and shown are wanted. Values
                        // come back only for those without a value in data.
                        List<DataXY> wanted = channels.Where(ch => showChIDs.Contains(ch.ID)).Select(ch => new DataXY { ChID = ch.ID, X = ch.GridColumn, Y = ch.GridRow }).ToList();
                        foreach (DataXY datum in Interpolate.InterpolateMissingData(data, wanted)) {
                            shown[datum.ChID] = datum.Value;
                        }
                    }
                    foreach (Channel ch in channels.Where(c => shown.ContainsKey(c.ID))) {
                        using (Brush brush = new SolidBrush(ScaleColor(p.MapColor, Fraction(shown[ch.ID])))) {
                            // One pitch-sized cell centred on the electrode.
                            g.FillRectangle(brush, grid.X + dx * ch.GridColumn - dx / 2, grid.Y + dy * ch.GridRow - dy / 2, dx, dy);
                        }
                    }
                }
                // Outlines are drawn after the fills so that they stay visible on top of them.
                g.SmoothingMode = SmoothingMode.AntiAlias;
                int d = p.ElectrodeDiameter;
                foreach (Channel ch in channels) {
                    int x = grid.X + dx * ch.GridColumn, y = grid.Y + dy * ch.GridRow;
                    g.DrawEllipse(Pens.DimGray, x - d / 2, y - d / 2, d, d);
                    if (values == null) {
                        g.DrawString(ch.Name, font, Brushes.Black, x - d / 2, y + d / 2);
                    }
                }
                if (values != null && p.ShowTimeStamp != enShowTimeStamp.Off) {
                    // Bottom-left corner, 2 pixels in from the edges.
                    g.DrawString(TimeStampText(timeStamp, p.ShowTimeStamp), font, Brushes.Black, 2, map.Height - font.Height - 2);
                }
            }
            return map;
        }

        /// <summary>The legend of the current scale; a new bitmap only when the scale changed.</summary>
        private Bitmap Legend() {
            MapCreatorProperty p = Property;
            // The cached bitmap is rebuilt only when one of these four settings changes.
            string key = p.MapColor + " " + p.Min + " " + p.Max + " " + p.MapHeight;
            if (legend != null && key == legendKey) {
                return legend;
            }
            // With MapHeight 320, the bar is 300 lines tall, starting 10 pixels from the top.
            // Heights under 40 are raised to 40.
            int height = Math.Max(p.MapHeight, 40), top = 10, bar = height - 2 * top;
            Bitmap scale = new Bitmap(70, height);
            using (Graphics g = Graphics.FromImage(scale))
            using (Font font = new Font(FontFamily.GenericSansSerif, 7f)) {
                g.Clear(Color.White);
                for (int i = 0; i < bar; i++) {
                    using (Pen pen = new Pen(ScaleColor(p.MapColor, 1 - i / (double)Math.Max(bar - 1, 1)))) {
                        g.DrawLine(pen, 4, top + i, 20, top + i);
                    }
                }
                g.DrawRectangle(Pens.DimGray, 4, top, 16, bar);
                for (int i = 0; i <= 2; i++) {
                    // Three labels: Max at the top, the midpoint and Min at the bottom. With
                    // −100000 and 100000 these read 100000, 0 and −100000.
                    long value = p.Max - (p.Max - p.Min) * i / 2;
                    g.DrawString(value.ToString(CultureInfo.InvariantCulture), font, Brushes.Black, 23, top + bar * i / 2 - font.Height / 2);
                }
            }
            legend = scale;
            legendKey = key;
            return scale;
        }

        /// <summary>Where value lies between the property's Min (0) and Max (1).</summary>
        private double Fraction(long value) {
            long min = Property.Min, max = Property.Max;
            // For example, with Min −100000 and Max 100000, a value of 50000 gives 150000 / 200000
            // = 0.75. Values outside the range are clamped to 0 or 1. Max ≤ Min gives 0.
            return max > min ? Math.Min(Math.Max((value - min) / (double)(max - min), 0), 1) : 0;
        }

        /// <summary>The colour of fraction f (0..1) of a colour scale; Custom is drawn as Jet.</summary>
        private static Color ScaleColor(enMapColor mapColor, double f) {
            // Clamps a channel ramp to 0..1 and scales it to 0..255.
            Func<double, int> c = v => (int)Math.Round(255 * Math.Min(Math.Max(v, 0), 1));
            switch (mapColor) {
                case enMapColor.Off:
                    return Color.White;
                case enMapColor.Hot:
                    // Red rises over the first third, green over the second and blue over the
                    // last. So f = 0.5 gives (255, 128, 0).
                    return Color.FromArgb(c(3 * f), c(3 * f - 1), c(3 * f - 2));
                case enMapColor.Cool:
                    // Runs from cyan at f = 0 to magenta at f = 1.
                    return Color.FromArgb(c(f), c(1 - f), 255);
                case enMapColor.Gray:
                    return Color.FromArgb(c(f), c(f), c(f));
                default:
                    // Jet uses three overlapping triangular ramps. f = 0 gives dark blue (0, 0,
                    // 128), f = 0.5 gives (128, 255, 128) and f = 1 gives dark red (128, 0, 0).
                    return Color.FromArgb(c(1.5 - Math.Abs(4 * f - 3)), c(1.5 - Math.Abs(4 * f - 2)), c(1.5 - Math.Abs(4 * f - 1)));
            }
        }

        private static string TimeStampText(long timeStamp, enShowTimeStamp format) {
            CultureInfo ci = CultureInfo.InvariantCulture;
            // A tick is 100 ns, so 10 ticks make one µs. For example, 1234567 µs prints as
            // 1234.567 ms, 1.234567 s or 00:00:01.234.
            TimeSpan time = TimeSpan.FromTicks(timeStamp * 10);
            switch (format) {
                case enShowTimeStamp.Microseconds:
                    return timeStamp.ToString(ci) + " µs";
                case enShowTimeStamp.Milliseconds:
                    return (timeStamp / 1e3).ToString("0.000", ci) + " ms";
                case enShowTimeStamp.Seconds:
                    return (timeStamp / 1e6).ToString("0.000000", ci) + " s";
                case enShowTimeStamp.HoursMinutesSeconds:
                    // hh is only the hours part of the span (0–23). Days appear only in the
                    // default format.
                    return time.ToString(@"hh\:mm\:ss", ci);
                case enShowTimeStamp.HoursMinutesSecondsMilliseconds:
                    return time.ToString(@"hh\:mm\:ss\.fff", ci);
                case enShowTimeStamp.HoursMinutesSecondsMicroseconds:
                    return time.ToString(@"hh\:mm\:ss\.ffffff", ci);
                default:
                    return time.ToString(@"d\.hh\:mm\:ss\.ffffff", ci);
            }
        }
    }
}
