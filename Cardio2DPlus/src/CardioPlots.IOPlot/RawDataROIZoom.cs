using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace CardioPlots.IOPlot
{
    /// <summary>
    /// The ROI zoomed in, one trace per channel. The X cursor is the snapshot time, the interval
    /// cursor the movie range; the tool strip moves cursor and view and runs the movie.
    /// </summary>
    public class RawDataROIZoom : PanelIocomp
    {
        public enum enCommand { SetCursorXPosition, MoveDisplayToCursorXPosition, StartMovie, StopMovie, PauseMovie, ResumeMovie, SetSampleInterval }

        public delegate void ControlEventHandler(object sender, ControlEventArgs e);
        public class ControlEventArgs : EventArgs
        {
            public ControlEventArgs(enCommand command, long from, long to, long sampleInterval)
            {
                this.Command = command;
                this.From = from;
                this.To = to;
                this.SampleInterval = sampleInterval;
            }
            public enCommand Command { get; }
            /// <summary>Movie start in µs.</summary>
            public long From { get; }
            /// <summary>Movie end, or the cursor, in µs.</summary>
            public long To { get; }
            /// <summary>Movie sample interval in µs.</summary>
            public long SampleInterval { get; }
        }
        public event ControlEventHandler EvtControl;

        private readonly ToolStripButton buttonStart, buttonPause, buttonStop;
        private readonly ToolStripComboBox comboSampleInterval;
        private bool paused = false;

        public RawDataROIZoom(PropertyPlotRawData prop) : base(prop)
        {
            this.showCursorX = true;
            this.showCursorXInterval = true;
            this.AddButton("Set Cursor", "Put the cursor in the middle of the view", () =>
            {
                this.SetCursorX(this.XMin + this.XSpan / 2, false);
                this.Raise(enCommand.SetCursorXPosition, 0);
            });
            this.AddButton("Go to Cursor", "Centre the view on the cursor", () =>
            {
                base.XMin = this.Limit(this.propRaw.CursorXTimeStamp - this.XSpan / 2);
                this.Raise(enCommand.MoveDisplayToCursorXPosition, 0);
            });
            this.buttonStart = this.AddButton("Start Movie", "Play the interval as a movie", () =>
            {
                this.SetMovieRunning(true);
                this.Raise(enCommand.StartMovie, 0);
            });
            this.buttonPause = this.AddButton("Pause", "Pause or resume the movie", () =>
            {
                this.paused = !this.paused;
                this.buttonPause.Text = this.paused ? "Resume" : "Pause";
                this.Raise(this.paused ? enCommand.PauseMovie : enCommand.ResumeMovie, 0);
            });
            this.buttonStop = this.AddButton("Stop", "Stop the movie", () => this.Raise(enCommand.StopMovie, 0));
            this.comboSampleInterval = this.AddCombo(new string[0], null, "Movie sample interval", s => this.Raise(enCommand.SetSampleInterval, Branelor.Tools.Convert.Time(s)));
            this.SetMovieRunning(false);
        }

        /// <summary>The view's XMin before the program set a new one, until XSpan is set.</summary>
        private long? xMinBefore;

        /// <summary>
        /// X range in µs as the program sets it (the ROI), XMin then XSpan: once XSpan is set, a
        /// cursor or interval outside the new range is brought into it at the place it held in the
        /// old view. The user's panning, zooming and Go to Cursor set the base range and leave the
        /// cursors where they are.
        /// </summary>
        public new long XMin
        {
            get { return base.XMin; }
            set
            {
                this.xMinBefore = base.XMin;
                base.XMin = value;
            }
        }

        public new long XSpan
        {
            get { return base.XSpan; }
            set { this.SetXRange(value); }
        }

        private void SetXRange(long span)
        {
            long min = base.XMin, oldMin = this.xMinBefore ?? min, oldSpan = base.XSpan;
            this.xMinBefore = null;
            base.XSpan = span;
            span = base.XSpan;
            Func<long, bool> inside = x => x >= min && x <= min + span;
            Func<long, long> place = x => min + (long)Math.Round(Math.Min(Math.Max(x - oldMin, 0), oldSpan) * (double)span / oldSpan);
            if (!inside(this.propRaw.CursorXTimeStamp))
            {
                this.SetCursorX(place(this.propRaw.CursorXTimeStamp), false);
            }
            if (!inside(this.propRaw.CursorXIntervalTimeStamp1) || !inside(this.propRaw.CursorXIntervalTimeStamp2))
            {
                this.SetCursorXInterval(place(this.propRaw.CursorXIntervalTimeStamp1), place(this.propRaw.CursorXIntervalTimeStamp2), false);
            }
        }

        private void Raise(enCommand command, long sampleInterval)
        {
            long from = command == enCommand.StartMovie ? this.propRaw.CursorXIntervalTimeStamp1 : 0;
            long to = command == enCommand.StartMovie ? this.propRaw.CursorXIntervalTimeStamp2 : this.propRaw.CursorXTimeStamp;
            this.EvtControl?.Invoke(this, new ControlEventArgs(command, from, to, sampleInterval));
        }

        private void SetMovieRunning(bool running)
        {
            this.paused = false;
            this.buttonPause.Text = "Pause";
            this.buttonStart.Enabled = !running;
            this.buttonPause.Enabled = running;
            this.buttonStop.Enabled = running;
        }

        /// <summary>
        /// Fills the sample-interval list with multiples of tick (µs) and selects sampleInterval.
        /// </summary>
        public void SetMovieSampleInterval(long tick, long sampleInterval)
        {
            List<string> items = new List<string>();
            foreach (long n in new long[] { 1, 2, 5, 10, 20, 50, 100, 200, 500, 1000 })
            {
                items.Add(TimeText(n * tick));
            }
            this.SetComboItems(this.comboSampleInterval, items, TimeText(sampleInterval));
        }

        /// <summary>A duration in µs as "50 µs", "2 ms" or "1 s".</summary>
        internal static string TimeText(long us)
        {
            if (us != 0 && us % 1000000 == 0)
            {
                return (us / 1000000) + " s";
            }
            return us != 0 && us % 1000 == 0 ? (us / 1000) + " ms" : us + " µs";
        }

        /// <summary>Sets the movie buttons back to idle.</summary>
        public void MovieFinished()
        {
            this.SetMovieRunning(false);
        }
    }
}
