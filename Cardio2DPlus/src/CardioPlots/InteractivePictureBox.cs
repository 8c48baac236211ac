/*
 * Lets the user pick electrodes by clicking rectangles laid over a zoomed image. Patches are
 * stored in image pixels and mapped to the screen through ImageScale and OnScreen on every hit
 * test and paint, so they follow the image when the control is resized. In Select mode,
 * OnMouseDown opens a path, OnMouseMove appends the patches crossed, and OnMouseUp closes it and
 * raises EvtMultiPatch. In SelectOnlyOne mode, each click moves or releases the single active
 * patch and raises EvtLeavePatch and EvtEnterPatch. While EnablePatches is false, no patch is
 * drawn and clicks pick none.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace CardioPlots
{
    /// <summary>
    /// A picture (the colour map) with clickable rectangular patches, one per electrode, given in
    /// image pixels. In Select mode the user draws a path by pressing on a patch and moving over
    /// the next ones; releasing the button completes it. In SelectOnlyOne mode a click activates a
    /// patch, clicking it again releases it.
    /// </summary>
    public class InteractivePictureBox : PictureBox
    {
        public enum enSelectionMode { Select, SelectOnlyOne }

        public delegate void MultiPatchEventHandler(object sender, MultiPatchEventArgs e);
        public class MultiPatchEventArgs : EventArgs
        {
            public MultiPatchEventArgs(List<int> chIDs)
            {
                this.ChIDs = chIDs;
            }
            /// <summary>The patch IDs of the path in order.</summary>
            public List<int> ChIDs { get; }
        }
        /// <summary>Raised once the user completed a path.</summary>
        public event MultiPatchEventHandler EvtMultiPatch;

        public delegate void EnterPatchEventHandler(object sender, EnterPatchEventArgs e);
        public class EnterPatchEventArgs : EventArgs
        {
            public EnterPatchEventArgs(int chID, long timeStamp)
            {
                this.ChID = chID;
                this.TimeStamp = timeStamp;
            }
            public int ChID { get; }
            /// <summary>Time stamp (µs) of the map shown.</summary>
            public long TimeStamp { get; }
        }
        /// <summary>Raised when a patch becomes active.</summary>
        public event EnterPatchEventHandler EvtEnterPatch;

        public delegate void LeavePatchEventHandler(object sender, LeavePatchEventArgs e);
        public class LeavePatchEventArgs : EventArgs
        {
            public LeavePatchEventArgs(int chID)
            {
                this.ChID = chID;
            }
            public int ChID { get; }
        }
        /// <summary>Raised when the active patch is released.</summary>
        public event LeavePatchEventHandler EvtLeavePatch;

        /// <summary>
        /// Patch rectangles in image pixels, keyed by patch ID.
        /// </summary>
        private readonly Dictionary<int, Rectangle> patches = new Dictionary<int, Rectangle>();
        /// <summary>
        /// The path drawn with order numbers. During a drag it is the same list as path, so the
        /// numbers grow as the path does.
        /// </summary>
        private List<int> selectedPatches = new List<int>();
        /// <summary>
        /// Non-null only between a Select-mode press on a patch and the next mouse-up.
        /// </summary>
        private List<int> path = null;
        /// <summary>
        /// Active patch in SelectOnlyOne mode, -1 for none.
        /// </summary>
        private int selectedPatch = -1;
        private bool enablePatches = false;

        public InteractivePictureBox()
        {
            this.SizeMode = PictureBoxSizeMode.Zoom;
            this.Dock = DockStyle.Fill;
        }

        /// <summary>Draws the patches and lets the user pick them.</summary>
        public bool EnablePatches
        {
            get { return this.enablePatches; }
            set
            {
                this.enablePatches = value;
                this.Invalidate();
            }
        }

        public enSelectionMode SelectionMode { get; set; } = enSelectionMode.SelectOnlyOne;

        /// <summary>The patches of the path (a copy).</summary>
        public List<int> SelectedPatches
        {
            // Returns a copy so callers cannot alter the drawn path; the setter copies too and
            // treats null as empty.
            get { return new List<int>(this.selectedPatches); }
            set
            {
                this.selectedPatches = new List<int>(value ?? new List<int>());
                this.Invalidate();
            }
        }

        /// <summary>The active patch, -1 for none.</summary>
        public int SelectedPatch
        {
            get { return this.selectedPatch; }
            set
            {
                this.selectedPatch = value;
                this.Invalidate();
            }
        }

        /// <summary>Time stamp (µs) of the map shown, passed on with EvtEnterPatch.</summary>
        internal long TimeStamp { get; set; }

        public void AddPatch(int id, int x, int y, int width, int height)
        {
            // A repeated ID replaces the earlier rectangle.
            this.patches[id] = new Rectangle(x, y, width, height);
            this.Invalidate();
        }

        public void RemovePatches()
        {
            this.patches.Clear();
            this.Invalidate();
        }

        /// <summary>Scale and offset of the zoomed image in the control.</summary>
        private void ImageScale(out float scale, out PointF offset)
        {
            // Without an image, patches map one to one onto client pixels.
            scale = 1;
            offset = PointF.Empty;
            if (this.Image != null)
            {
                // Zoom fits the whole image, so the smaller ratio wins. Example: a 100 × 50 image
                // in a 300 × 300 client gives scale 3, a 300 × 150 picture and offset (0, 75),
                // which centres it vertically.
                scale = Math.Min(this.ClientSize.Width / (float)this.Image.Width, this.ClientSize.Height / (float)this.Image.Height);
                offset = new PointF((this.ClientSize.Width - this.Image.Width * scale) / 2, (this.ClientSize.Height - this.Image.Height * scale) / 2);
            }
        }

        private RectangleF OnScreen(Rectangle r)
        {
            float s;
            PointF o;
            this.ImageScale(out s, out o);
            // Continuing the example, patch (10, 10, 5, 5) appears at (30, 105) with size 15 × 15.
            return new RectangleF(o.X + r.X * s, o.Y + r.Y * s, r.Width * s, r.Height * s);
        }

        private int PatchAt(Point p)
        {
            // Where patches overlap, the first containing one in dictionary order wins; -1 means
            // none was hit.
            foreach (KeyValuePair<int, Rectangle> patch in this.patches)
            {
                if (this.OnScreen(patch.Value).Contains(p))
                {
                    return patch.Key;
                }
            }
            return -1;
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);
            // The lookup runs before the checks. Clicks with patches disabled, with a button other
            // than the left one, or beside all patches are ignored.
            int id = this.PatchAt(e.Location);
            if (!this.enablePatches || e.Button != MouseButtons.Left || id == -1)
            {
                return;
            }
            if (this.SelectionMode == enSelectionMode.Select)
            {
                // selectedPatches points at the new path rather than a copy, so the path is drawn
                // live during the drag and the previous one disappears.
                this.path = new List<int>() { id };
                this.selectedPatches = this.path;
            }
            else if (id == this.selectedPatch)
            {
                // Clicking the active patch again releases it.
                this.SelectedPatch = -1;
                this.EvtLeavePatch?.Invoke(this, new LeavePatchEventArgs(id));
            }
            else
            {
                // The old patch is left before the new one is entered, so handlers see Leave, then
                // Enter.
                if (this.selectedPatch != -1)
                {
                    this.EvtLeavePatch?.Invoke(this, new LeavePatchEventArgs(this.selectedPatch));
                }
                this.SelectedPatch = id;
                // TimeStamp is the value the owner set for the map shown now.
                this.EvtEnterPatch?.Invoke(this, new EnterPatchEventArgs(id, this.TimeStamp));
            }
            this.Invalidate();
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            int id = this.PatchAt(e.Location);
            // Each patch crossed is appended once and revisits are skipped, so the order is
            // first-visit order.
            if (this.path != null && id != -1 && !this.path.Contains(id))
            {
                this.path.Add(id);
                this.Invalidate();
            }
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            base.OnMouseUp(e);
            if (this.path != null)
            {
                List<int> completed = this.path;
                // Clearing path first ends the drag. The setter then stores a copy and the event
                // gets another, so a handler that edits its list leaves the drawn path untouched.
                this.path = null;
                this.SelectedPatches = completed;
                this.EvtMultiPatch?.Invoke(this, new MultiPatchEventArgs(new List<int>(completed)));
            }
        }

        protected override void OnPaint(PaintEventArgs pe)
        {
            base.OnPaint(pe);
            if (!this.enablePatches)
            {
                return;
            }
            Graphics g = pe.Graphics;
            foreach (KeyValuePair<int, Rectangle> patch in this.patches)
            {
                RectangleF r = this.OnScreen(patch.Value);
                int order = this.selectedPatches.IndexOf(patch.Key);
                // The red active frame applies only in SelectOnlyOne mode. Path members get a
                // thick blue frame in either mode.
                bool active = this.SelectionMode == enSelectionMode.SelectOnlyOne && patch.Key == this.selectedPatch;
                using (Pen pen = new Pen(active ? Color.Red : (order >= 0 ? Color.Blue : Color.Gray), active || order >= 0 ? 3 : 1))
                {
                    g.DrawRectangle(pen, r.X, r.Y, r.Width, r.Height);
                }
                if (order >= 0 && this.SelectionMode == enSelectionMode.Select)
                {
                    // The path position, counted from 1, is drawn at the patch's top-right corner,
                    // and only in Select mode.
                    g.DrawString((order + 1).ToString(), this.Font, Brushes.Blue, r.Right, r.Top);
                }
            }
        }
    }
}
