using System;

namespace CardioPlots.IOPlot
{
    /// <summary>
    /// A parameter against time, dose or recording, one trace per ID. The tool strip's list picks
    /// the parameter; a click near a point raises EvtDataPointClick.
    /// </summary>
    public class OfflineParameter : PanelIocomp
    {
        public enum enCommand { SelectionChanged }

        public delegate void ControlEventHandler(object sender, ControlEventArgs e);
        public class ControlEventArgs : EventArgs
        {
            public ControlEventArgs(enCommand command, string selection)
            {
                this.Command = command;
                this.Selection = selection;
            }
            public enCommand Command { get; }
            /// <summary>The picked item of PlotParameter.</summary>
            public string Selection { get; }
        }
        public event ControlEventHandler EvtControl;

        private readonly PropertyPlotOfflineParameter propParameter;

        public OfflineParameter(PropertyPlotOfflineParameter prop) : base(prop)
        {
            this.propParameter = prop;
            this.AddCombo(prop.PlotParameter, prop.SelectedPlotParameter, "Parameter", s =>
            {
                this.propParameter.SelectedPlotParameter = s;
                this.EvtControl?.Invoke(this, new ControlEventArgs(enCommand.SelectionChanged, s));
            });
        }

        /// <summary>Adds a point: x in µs (or dose, recording), y × PlotAxisYUnitFactor.</summary>
        public void AddData(int traceID, long x, double y)
        {
            this.AddPoint(traceID, x, y * this.propParameter.PlotAxisYUnitFactor);
        }
    }
}
