using System;
using System.Collections.Generic;

namespace CardioPlots.IOPlot
{
    /// <summary>
    /// The data of one trace: raw segments (sample i at start + i·tick, y = raw × factor) and
    /// single points (x in µs, y as given). Shared by the plots and the MEA grid, which draw it
    /// decimated to min/max per pixel column.
    /// </summary>
    internal class TraceData
    {
        private readonly SortedDictionary<long, Array> segments = new SortedDictionary<long, Array>();
        private readonly List<(long X, double Y)> points = new List<(long X, double Y)>();

        /// <summary>Adds the samples (int[] or long[]) starting at timeStamp, replacing a segment
        /// that starts there.</summary>
        internal void AddSegment(long timeStamp, Array data)
        {
            this.segments[timeStamp] = data;
        }

        internal void AddPoint(long x, double y)
        {
            this.points.Add((x, y));
        }

        internal IEnumerable<(long X, double Y)> Points
        {
            get { return this.points; }
        }

        internal void Clear()
        {
            this.segments.Clear();
            this.points.Clear();
        }

        private static Func<long, double> Reader(Array data)
        {
            int[] i = data as int[];
            if (i != null)
            {
                return n => i[n];
            }
            long[] l = (long[])data;
            return n => l[n];
        }

        /// <summary>
        /// Points of the trace between xMin and xMax (µs) for a plot columns pixels wide: x in µs,
        /// y physical. Where a column holds more than two samples, only its minimum and maximum
        /// are given, in time order. Sorted by x.
        /// </summary>
        internal List<(double X, double Y)> Decimate(long tick, double factor, long xMin, long xMax, int columns)
        {
            List<(double X, double Y)> result = new List<(double X, double Y)>();
            foreach ((long X, double Y) p in this.points)
            {
                result.Add((p.X, p.Y));
            }
            double columnWidth = (double)(xMax - xMin) / Math.Max(columns, 1);
            if (tick > 0 && columnWidth > 0)
            {
                foreach (KeyValuePair<long, Array> segment in this.segments)
                {
                    Func<long, double> y = Reader(segment.Value);
                    long first = Math.Max(0, (xMin - segment.Key) / tick - 1);
                    long last = Math.Min(segment.Value.Length - 1, (xMax - segment.Key) / tick + 1);
                    long column = long.MinValue, iMin = 0, iMax = 0;
                    for (long i = first; i <= last + 1; i++)
                    {
                        long c = i > last ? long.MaxValue : (long)Math.Floor((segment.Key + i * tick - xMin) / columnWidth);
                        if (c != column || columnWidth < 2 * tick)
                        {
                            if (column != long.MinValue)
                            {
                                long a = Math.Min(iMin, iMax), b = Math.Max(iMin, iMax);
                                result.Add((segment.Key + a * tick, y(a) * factor));
                                if (b != a)
                                {
                                    result.Add((segment.Key + b * tick, y(b) * factor));
                                }
                            }
                            column = c;
                            iMin = iMax = i;
                        }
                        else if (y(i) < y(iMin))
                        {
                            iMin = i;
                        }
                        else if (y(i) > y(iMax))
                        {
                            iMax = i;
                        }
                    }
                }
            }
            result.Sort((p, q) => p.X.CompareTo(q.X));
            return result;
        }

        /// <summary>
        /// Widens min/max by the y values (physical) between xFrom and xTo; false if there are none.
        /// </summary>
        internal bool RangeY(long tick, double factor, long xFrom, long xTo, ref double min, ref double max)
        {
            bool found = false;
            foreach ((double X, double Y) p in this.Decimate(tick, factor, xFrom, xTo, 2000))
            {
                if (p.X >= xFrom && p.X <= xTo)
                {
                    min = Math.Min(min, p.Y);
                    max = Math.Max(max, p.Y);
                    found = true;
                }
            }
            return found;
        }

        /// <summary>
        /// Widens min/max by the x extent of the data in µs; false if there is none.
        /// </summary>
        internal bool RangeX(long tick, ref long min, ref long max)
        {
            bool found = false;
            foreach (KeyValuePair<long, Array> segment in this.segments)
            {
                min = Math.Min(min, segment.Key);
                max = Math.Max(max, segment.Key + (segment.Value.Length - 1) * tick);
                found = true;
            }
            foreach ((long X, double Y) p in this.points)
            {
                min = Math.Min(min, p.X);
                max = Math.Max(max, p.X);
                found = true;
            }
            return found;
        }
    }
}
