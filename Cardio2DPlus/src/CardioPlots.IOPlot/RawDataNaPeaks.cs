using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace CardioPlots.IOPlot
{
    /// <summary>
    /// The Na-peak minima and maxima of the displayed channel over the whole recording. Its tool
    /// strip steps through or plays the NaPeak2D events; a click picks the one nearest in time.
    /// </summary>
    public class RawDataNaPeaks : PanelIocomp
    {
        public enum enStartStopButtonStatus { Green, Red }

        public enum enCommand { Next, Previous, Play, Pause }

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

        private readonly ToolStripButton buttonStartStop;
        private readonly ToolStripLabel labelClusters = new ToolStripLabel();
        private enStartStopButtonStatus status;

        public RawDataNaPeaks(PropertyPlotRawData prop) : base(prop)
        {
            this.dots = true;
            this.AddButton("Previous", "Previous event", () => this.Raise(enCommand.Previous));
            this.buttonStartStop = this.AddButton("Play", "Play or pause the events", () =>
            {
                bool play = this.status == enStartStopButtonStatus.Green;
                this.SetStartStop(play ? enStartStopButtonStatus.Red : enStartStopButtonStatus.Green);
                this.Raise(play ? enCommand.Play : enCommand.Pause);
            });
            this.AddButton("Next", "Next event", () => this.Raise(enCommand.Next));
            this.AddToolStripItem(this.toolStrip, this.labelClusters, 0, 0);
            this.SetStartStop(enStartStopButtonStatus.Green);
        }

        private void Raise(enCommand command)
        {
            this.EvtControl?.Invoke(this, new ControlEventArgs(command));
        }

        /// <summary>Green: idle, the button plays. Red: playing, the button pauses.</summary>
        public void SetStartStop(enStartStopButtonStatus status)
        {
            this.status = status;
            this.buttonStartStop.Text = status == enStartStopButtonStatus.Green ? "Play" : "Pause";
        }

        /// <summary>Adds one Na peak (time stamps in µs) of channel chID; unknown IDs are ignored.</summary>
        public void AddPeak(int chID, long minTimeStamp, double minAmplitude, long maxTimeStamp, double maxAmplitude)
        {
            this.AddPoint(chID, minTimeStamp, minAmplitude);
            this.AddPoint(chID, maxTimeStamp, maxAmplitude);
        }

        /// <summary>Shows the clusters of the MEA.</summary>
        public void SetClusters(List<int> clusterIDs)
        {
            this.labelClusters.Text = "Clusters: " + string.Join(", ", clusterIDs);
        }
    }
}
