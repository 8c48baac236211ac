/*
 * Keeps one recording's cut-outs as µs pairs and edits them through the base panel's drag hooks. A
 * press grabs an edge, lands inside a cut-out or starts a new one, and dragging moves the grabbed
 * edge. Release commits or cancels, and a commit raises EvtCutOutsChanged with the whole list in
 * seconds. SetCutOuts replaces the list without raising the event.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;

namespace CardioPlots.IOPlot
{
    /// <summary>
    /// One recording's raw data with the intervals cut out of it. Dragging over the data adds a
    /// cut-out, dragging an edge moves it, clicking inside one removes it.
    /// </summary>
    public class RawDataMultiROI : PanelIocomp
    {
        public delegate void CutOutsChangedEventHandler(object sender, CutOutsChangedEventArgs e);
        public class CutOutsChangedEventArgs : EventArgs
        {
            public CutOutsChangedEventArgs(int id, IEnumerable<CutOut> cutOuts)
            {
                this.ID = id;
                this.CutOuts = cutOuts;
            }
            /// <summary>Recording ID.</summary>
            public int ID { get; }
            /// <summary>All cut-outs of the recording, in s.</summary>
            public IEnumerable<CutOut> CutOuts { get; }
        }
        public event CutOutsChangedEventHandler EvtCutOutsChanged;

        /// <summary>Cut-outs as [from, to] in µs.</summary>
        private readonly List<double[]> cutOuts = new List<double[]>();
        /// <summary>
        /// The grabbed pair is held by reference in cutOuts, so writing one of its edges moves the
        /// listed cut-out in place.
        /// </summary>
        private double[] dragged;
        /// <summary>
        /// 0 grabs the start and 1 the end, while -1 marks a press inside a cut-out that can only
        /// remove it.
        /// </summary>
        private int draggedEdge;
        private bool isNew;

        public RawDataMultiROI(PropertyPlotRawData prop) : base(prop)
        {
        }

        /// <summary>The recording ID the events carry.</summary>
        internal int ID { get; set; }

        /// <summary>Shows these cut-outs (in s) without an event.</summary>
        internal void SetCutOuts(IEnumerable<CutOut> list)
        {
            this.cutOuts.Clear();
            // Seconds become µs: a CutOut from 1.5 to 2 s is stored as [1500000, 2000000].
            this.cutOuts.AddRange(list.Select(c => new double[] { c.From * 1e6, c.To * 1e6 }));
            this.graph.Invalidate();
        }

        protected override bool OnPlotDragStart(double x, int px)
        {
            // The edge-grab tolerance is the X distance that 4 pixels make at the current zoom.
            double tolerance = Math.Abs(this.ToX(px + 4) - x);
            this.isNew = false;
            foreach (double[] c in this.cutOuts)
            {
                for (int edge = 0; edge < 2; edge++)
                {
                    if (Math.Abs(c[edge] - x) <= tolerance)
                    {
                        this.dragged = c;
                        this.draggedEdge = edge;
                        return true;
                    }
                }
            }
            this.dragged = this.cutOuts.FirstOrDefault(c => c[0] <= x && x <= c[1]);
            this.isNew = this.dragged == null;
            if (this.isNew)
            {
                // The new cut-out is added at once with zero width, so it is painted while the
                // drag widens it by its end edge.
                this.dragged = new double[] { x, x };
                this.draggedEdge = 1;
                this.cutOuts.Add(this.dragged);
            }
            else
            {
                this.draggedEdge = -1;
            }
            return true;
        }

        protected override void OnPlotDrag(double x)
        {
            if (this.draggedEdge >= 0)
            {
                // The edge may cross the other one, so a pair can be reversed until the drag ends
                // and Array.Sort restores from-to order.
                this.dragged[this.draggedEdge] = x;
            }
        }

        protected override void OnPlotDragEnd(double x, bool moved)
        {
            // Cancels a press inside a cut-out that was dragged, or an edge press that never
            // moved; a new zero-width cut-out is removed again.
            if (this.draggedEdge < 0 ? moved : !moved)
            {
                if (this.isNew)
                {
                    this.cutOuts.Remove(this.dragged);
                }
                return;
            }
            if (this.draggedEdge < 0)
            {
                this.cutOuts.Remove(this.dragged);
            }
            Array.Sort(this.dragged);
            // The event lists all cut-outs by start in s, so [2000000, 3000000] becomes CutOut(2,
            // 3).
            this.EvtCutOutsChanged?.Invoke(this, new CutOutsChangedEventArgs(this.ID, this.cutOuts.OrderBy(c => c[0]).Select(c => new CutOut(c[0] * 1e-6, c[1] * 1e-6)).ToList()));
        }

        protected override void PaintOver(Graphics g, RectangleF r)
        {
            using (Brush brush = new SolidBrush(Color.FromArgb(70, Color.Red)))
            {
                foreach (double[] c in this.cutOuts)
                {
                    float a = this.pane.GeneralTransform(Math.Min(c[0], c[1]) * this.prop.PlotAxisXUnitFactor, 0, ZedGraph.CoordType.AxisXYScale).X;
                    float b = this.pane.GeneralTransform(Math.Max(c[0], c[1]) * this.prop.PlotAxisXUnitFactor, 0, ZedGraph.CoordType.AxisXYScale).X;
                    // At least 1 pixel wide so a zero-width cut-out stays visible; Min and Max
                    // cover pairs reversed mid-drag.
                    g.FillRectangle(brush, a, r.Top, Math.Max(b - a, 1), r.Height);
                }
            }
        }
    }
}
