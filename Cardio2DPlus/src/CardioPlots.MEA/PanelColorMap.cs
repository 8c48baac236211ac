/*
 * Shows a colour map image beside its legend and forwards tool-strip clicks to the owner as
 * EvtControl commands. The four buttons change no map data themselves. The owner reacts to each
 * command and then pushes results back through SetColorMap, SetColorMapLegend and
 * MovieRecordingOn. The record button's command depends on state that only the owner sets, so the
 * owner must set MovieRecordingOn to true after starting a movie and call MovieFinished when it
 * ends.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace CardioPlots.MEA
{
    /// <summary>
    /// A colour map with its legend and electrode patches; the tool strip opens the map settings,
    /// records a movie and switches the propagation path between complete and single channel.
    /// </summary>
    public class PanelColorMap : PanelToolStrip
    {
        public enum enCommand { CreateColorMap, RecordMovie, StopMovie, SelectPath, SingleChannel }

        public delegate void ControlEventHandler(object sender, ControlEventArgs e);
        public class ControlEventArgs : EventArgs
        {
            public ControlEventArgs(enCommand command)
            {
                this.Command = command;
            }
            public enCommand Command { get; }
        }
        public event ControlEventHandler EvtControl;

        private readonly CardioPlots.InteractivePictureBox pictureBox = new CardioPlots.InteractivePictureBox();
        private readonly PictureBox legend = new PictureBox();
        private readonly ToolStripButton buttonRecord = new ToolStripButton("Record Movie");
        /// <summary>
        /// Changed only through the MovieRecordingOn setter; a click on the record button reads it
        /// but never flips it.
        /// </summary>
        private bool movieRecordingOn = false;

        public PanelColorMap(PropertyPanelColorMap prop)
        {
            this.legend.Dock = DockStyle.Right;
            this.legend.Width = 70;
            this.legend.SizeMode = PictureBoxSizeMode.Zoom;
            this.Controls.Add(this.pictureBox);
            this.Controls.Add(this.legend);
            int strip = this.AddToolStrip(DockStyle.Top, true);
            ToolStripButton buttonCreate = new ToolStripButton("Map Settings");
            buttonCreate.Click += (s, e) => this.Raise(enCommand.CreateColorMap);
            // While false, a click raises RecordMovie; once the owner sets MovieRecordingOn to
            // true, the next click raises StopMovie.
            this.buttonRecord.Click += (s, e) => this.Raise(this.movieRecordingOn ? enCommand.StopMovie : enCommand.RecordMovie);
            this.ButtonSetPropagationPath.ToolTipText = "Checked: complete path over several electrodes; unchecked: one electrode";
            this.ButtonSetPropagationPath.Click += (s, e) =>
            {
                // Checked is toggled before raising so the command reflects the new state: an
                // unchecked button becomes checked and raises SelectPath, and the next click
                // raises SingleChannel.
                this.ButtonSetPropagationPath.Checked = !this.ButtonSetPropagationPath.Checked;
                this.Raise(this.ButtonSetPropagationPath.Checked ? enCommand.SelectPath : enCommand.SingleChannel);
            };
            // Items are added in this order, which is the order they appear on the strip.
            foreach (ToolStripItem item in new ToolStripItem[] { buttonCreate, this.buttonRecord, this.ButtonRunPause, this.ButtonSetPropagationPath })
            {
                this.AddToolStripItem(strip, item, 0, 0);
            }
        }

        private void Raise(enCommand command)
        {
            // With no subscriber the click is silently dropped.
            this.EvtControl?.Invoke(this, new ControlEventArgs(command));
        }

        /// <summary>
        /// Exposed so the owner can wire its Click and change its text; this class only places it
        /// on the strip.
        /// </summary>
        public ToolStripButton ButtonRunPause { get; } = new ToolStripButton("Run");

        public ToolStripButton ButtonSetPropagationPath { get; } = new ToolStripButton("Complete Path");

        public CardioPlots.InteractivePictureBox InteractivePictureBox
        {
            get { return this.pictureBox; }
        }

        /// <summary>Shows map, made at timeStamp (µs).</summary>
        public void SetColorMap(Image map, long timeStamp)
        {
            this.pictureBox.Image = map;
            // The time stamp travels with the image, so the picture box always pairs a map with
            // the instant it was made.
            this.pictureBox.TimeStamp = timeStamp;
        }

        public void SetColorMapLegend(Image legend)
        {
            this.legend.Image = legend;
        }

        /// <summary>True while a movie is recorded: the record button then stops it.</summary>
        public bool MovieRecordingOn
        {
            set
            {
                this.movieRecordingOn = value;
                this.buttonRecord.Text = value ? "Stop Movie" : "Record Movie";
            }
        }

        /// <summary>Sets the movie button back to idle.</summary>
        public void MovieFinished()
        {
            this.MovieRecordingOn = false;
        }
    }
}
