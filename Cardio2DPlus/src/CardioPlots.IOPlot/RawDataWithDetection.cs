using System;
using System.Windows.Forms;

namespace CardioPlots.IOPlot
{
    /// <summary>
    /// Raw data of one channel around its detection, which is the draggable X cursor. The tool
    /// strip's list picks another channel from those shown before.
    /// </summary>
    public class RawDataWithDetection : PanelIocomp
    {
        public enum enCommand { Change }

        public delegate void ControlEventHandler(object sender, ControlEventArgs e);
        public class ControlEventArgs : EventArgs
        {
            public ControlEventArgs(enCommand command, int id)
            {
                this.Command = command;
                this.ID = id;
            }
            public enCommand Command { get; }
            /// <summary>Channel ID.</summary>
            public int ID { get; }
        }
        public event ControlEventHandler EvtControl;

        private readonly ToolStripComboBox comboChannel;

        public RawDataWithDetection(PropertyPlotRawData prop) : base(prop)
        {
            this.showCursorX = true;
            this.comboChannel = this.AddCombo(new string[0], null, "Channel", s => this.EvtControl?.Invoke(this, new ControlEventArgs(enCommand.Change, int.Parse(s))));
        }

        /// <summary>Places the detection cursor at ts (µs), centres the X range on it and lists the shown channels.</summary>
        public void SetDetectionTimeStamp(long ts)
        {
            this.SetCursorX(ts, false);
            this.XMin = this.Limit(ts - this.XSpan / 2);
            foreach (int id in this.TraceIDs)
            {
                if (!this.comboChannel.Items.Contains(id.ToString()))
                {
                    this.comboChannel.Items.Add(id.ToString());
                }
            }
        }
    }
}
