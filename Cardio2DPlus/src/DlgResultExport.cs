/*
 * Lets the user pick a recording and an electrode, tick which result values to include, and write
 * one of five result categories to a CSV file. The constructor builds the MEA channel grid inside
 * panelMEA, fills the recording list from the analyzer results, and subscribes to the control's
 * task-state and MEA-property events. The combo box and grid clicks update selectedRecordingID and
 * selectedChannelID, which the export handlers read when building file names and calling
 * ResultsIO. Enable recomputes the enabled state of the combo box, grid panel and export buttons.
 * The active tab decides whether recording and channel selection apply to that category. The Close
 * button removes the control subscriptions before closing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.IO;

using Branelor.Tools;
using Branelor.CardioFileIO;
using Branelor.FormsTools;
using CardioPlots;
using CardioPlots.MEA;

namespace Cardio2DPlus {
    internal partial class DlgResultExport : Form {

        // Member
        private Control control;
        /// <summary>
        /// Taken from control.Analyzer.Results in the constructor. The same object supplies the
        /// recording IDs and performs every export.
        /// </summary>
        private ResultsIO results;

        private PropertyPanelMEAControl propMEAControl = null;
        private PanelMEAControl panelMEAControl = null;

        /// <summary>
        /// enabled holds the last result of Enable: false while a blocking task runs or when no
        /// recordings exist. The two selection flags are set per tab; both start true, matching the
        /// Heartbeat tab shown first.
        /// </summary>
        private bool enabled = true;
        private bool enableRecSelection = true;
        private bool enableChannelSelection = true;
        /// <summary>
        /// -1 means nothing selected. Both IDs start from the constructor arguments. The recording
        /// ID is then overwritten whenever the combo box selection changes, including selections
        /// made by UpdateAvailableResults.
        /// </summary>
        private int selectedRecordingID = -1;
        private int selectedChannelID = -1;

        /// <summary>
        /// Lets OnControlEvtState re-invoke itself on the UI thread when a state event arrives from
        /// another thread.
        /// </summary>
        private delegate void DelegateOnControlEvtState(Control.StateSwitchEventArgs e);


        /*
         * ========
         * Public
         * ========
         */

        #region #### Constructor, Destructor ####

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="control">The control.</param>
        public DlgResultExport(Control control, int currentRecordingID, int currentChannelID) {
            // Must run first, since every line below uses designer-created controls. The label,
            // combo box and panel overlap the docked tab control, so they are brought to the front
            // and given the tab page colour to blend in.
            InitializeComponent();
            this.labelSelectRecording.BackColor = this.tabControlSelectCategory.TabPages[0].BackColor;
            this.labelSelectRecording.BringToFront();
            this.comboBoxRecording.BringToFront();
            this.panelMEA.BackColor = this.tabControlSelectCategory.TabPages[0].BackColor;
            this.panelMEA.BringToFront();

            // Add MEA Control
            this.propMEAControl = new PropertyPanelMEAControl();
            // The MEA grid is created in code and hosted inside panelMEA, with its own tool strip
            // hidden.
            this.panelMEAControl = new PanelMEAControl(this.propMEAControl);
            this.panelMEAControl.ToolStripVisible(false);
            // A channel click in the grid only records the channel ID; nothing is exported until
            // an export button is pressed.
            this.panelMEAControl.EvtShowChannelData += new PanelMEAControl.ShowChannelDataEventHandler(OnPanelMEAControlEvtShowChannelData);
            this.panelMEAControl.BackColor = this.tabControlSelectCategory.TabPages[0].BackColor;
            
            this.panelMEA.Controls.Add(this.panelMEAControl);


            // Both subscriptions below are removed again in OnButtonCloseClick.
            this.control = control;

            this.control.EvtStateSwitch += new Action<Control.StateSwitchEventArgs>(this.OnControlEvtState);

            this.control.Settings.MEA.EvtPropertyChanged += OnMEAEvtPropertyChanged;

            // Must be assigned before UpdateAvailableResults and Enable, which both query it.
            this.results = control.Analyzer.Results;

            // Set before UpdateAvailableResults so that the caller's current recording is
            // preselected if it still exists.
            selectedRecordingID = currentRecordingID;
            selectedChannelID = currentChannelID;

            UpdateMeaLayout(control.Settings.MEA);
            // Highlights the caller's current channel in the grid.
            this.panelMEAControl.ShowChannelDataChID = currentChannelID;

            UpdateAvailableResults();

            
            // A single save dialog is shared by all export buttons. Each handler overwrites Title
            // and FileName before showing it.
            this.dlgSaveFile = new SaveFileDialog();
            this.dlgSaveFile.AddExtension = true;
            this.dlgSaveFile.DefaultExt = "csv";
            this.dlgSaveFile.Title = "Export Results";
            this.dlgSaveFile.Filter = "Comma-separated values (*.csv)|*.csv";

            // Starts enabled only if none of the five file-loading or analysis tasks is running.
            // This is the same task set that OnControlEvtState watches.
            Enable(control.GetTaskState(Control.enTask.LoadResultFile) != Control.enTaskState.Running
                && control.GetTaskState(Control.enTask.OpenFile) != Control.enTaskState.Running
                && control.GetTaskState(Control.enTask.OpenRawDataFile) != Control.enTaskState.Running
                && control.GetTaskState(Control.enTask.ReloadResultFile) != Control.enTaskState.Running
                && control.GetTaskState(Control.enTask.ReAnalyze) != Control.enTaskState.Running);
        }

        private void OnPanelMEAControlEvtShowChannelData(object sender, PanelMEAControl.ShowChannelDataEventArgs e) {
            this.selectedChannelID = e.ChID;
        }

        private void OnComboBoxRecordingSelectedIndexChanged(object sender, EventArgs e) {
            // Turns the displayed text back into an ID via the "Recording N" format. This also
            // fires when UpdateAvailableResults sets the selection in code.
            this.selectedRecordingID = GetRecordingIDFromComboBoxEntry(this.comboBoxRecording.SelectedItem.ToString());
        }

        private void OnControlEvtState(Control.StateSwitchEventArgs e) {
            // Events can arrive on a worker thread. Invoke re-enters this method on the UI thread,
            // and the return keeps the body from running twice.
            if (this.InvokeRequired) {
                this.Invoke(new DelegateOnControlEvtState(OnControlEvtState), e);
                return;
            }

            // For any of the five tasks, the dialog is disabled while it runs and re-enabled on
            // any other state.
            if ( ((e.Task == Control.enTask.ReAnalyze) || (e.Task == Control.enTask.LoadResultFile) || (e.Task == Control.enTask.OpenFile) || (e.Task == Control.enTask.OpenRawDataFile) || (e.Task == Control.enTask.ReloadResultFile))) {
                this.Enable(!(e.TaskState == Control.enTaskState.Running));
            }

            // Once one of those tasks finishes, the grid layout is rebuilt for every task except
            // ReAnalyze. The recording list is refreshed in all five cases.
            if ( ((e.Task == Control.enTask.ReAnalyze) || (e.Task == Control.enTask.LoadResultFile) || (e.Task == Control.enTask.OpenFile) || (e.Task == Control.enTask.OpenRawDataFile) || (e.Task == Control.enTask.ReloadResultFile)) && (e.TaskState == Control.enTaskState.Finished)) {
                if (e.Task != Control.enTask.ReAnalyze)
                    UpdateMeaLayout(control.Settings.MEA);
                UpdateAvailableResults();
            }
        }




        #endregion



        #region #### Event Handlings ####


        /// <summary>
        /// Indices follow the designer's tab order. Example: Dose-Response 2D (4) exports across
        /// all recordings and electrodes, so both selectors are switched off.
        /// </summary>
        private void OnTabControlSelectCategorySelectedIndexChanged(object sender, EventArgs e) {

            switch (this.tabControlSelectCategory.SelectedIndex) {
                case 0://Heartbeat
                    this.enableRecSelection = true;
                    this.enableChannelSelection = true;
                    break;
                case 1://2D Heartbeat
                    this.enableRecSelection = true;
                    this.enableChannelSelection = false;
                    break;
                case 2://Averaged Intervals
                    this.enableRecSelection = true;
                    this.enableChannelSelection = true;
                    break;
                case 3://Dose-Response
                    this.enableRecSelection = false;
                    this.enableChannelSelection = true;
                    break;
                case 4: //Dose-Response 2D
                    this.enableRecSelection = false;
                    this.enableChannelSelection = false;
                    break;
            }

            // Grid channels become clickable only when the dialog is enabled and the tab uses a
            // channel.
            if (this.enabled && this.enableChannelSelection)
                UpdatePanelMEAControlEnabledState(this.enableChannelSelection);
            else
                UpdatePanelMEAControlEnabledState(false);

            this.comboBoxRecording.Enabled = this.enabled && this.enableRecSelection;
            
        }

       

        /// <summary>
        /// Re-runs Enable with the current flag, so an export button turns off as soon as its last
        /// checkbox is cleared.
        /// </summary>
        private void OnAnyCheckBoxCheckedChanged(object sender, EventArgs e) {
            this.Enable(this.enabled);
        }

        /// <summary>
        /// The base name comes from the result file, or from the raw data file when no result file
        /// name is set. Example: result file "Exp1.res", recording 2 and channel named "A1" give
        /// "Exp1_Rec2_ElA1_Heartbeats.csv".
        /// </summary>
        private void OnButtonExportHBClick(object sender, EventArgs e) {
            this.dlgSaveFile.Title = "Export Heartbeat Data";
            if(this.control.ResultFileName != "")
                this.dlgSaveFile.FileName = System.IO.Path.GetFileNameWithoutExtension(this.control.ResultFileName);
            else
                this.dlgSaveFile.FileName = System.IO.Path.GetFileNameWithoutExtension(this.control.RawDataFileName);
            this.dlgSaveFile.FileName += "_Rec" + this.selectedRecordingID.ToString() + "_El" + this.control.Settings.MEA.Channels[this.selectedChannelID].Name + "_Heartbeats.csv";

            // Exports only if the user confirms the dialog. The checkbox flags are passed
            // positionally, so their order must match ExportHeartBeats' parameters.
            if (this.dlgSaveFile.ShowDialog() == DialogResult.OK) {
                this.results.ExportHeartBeats(this.dlgSaveFile.FileName,
                     this.selectedRecordingID, this.selectedChannelID,
                     this.checkBoxHBMax.Checked,
                     this.checkBoxHBMin.Checked,
                     this.checkBoxHBAmplitude.Checked,
                     this.checkBoxHBDuration.Checked,
                     this.checkBoxHBSlope.Checked,
                     this.checkBoxHBMaxSlope.Checked,
                     this.checkBoxHBFrequency.Checked,
                     this.checkBoxHBIBI.Checked);
            }
        }

        /// <summary>
        /// 2D data spans all electrodes, so only the recording is passed and appears in the file
        /// name.
        /// </summary>
        private void OnButtonExportHB2DDataClick(object sender, EventArgs e) {
            this.dlgSaveFile.Title = "Export 2D Heartbeat Data";
            if (this.control.ResultFileName != "")
                this.dlgSaveFile.FileName = System.IO.Path.GetFileNameWithoutExtension(this.control.ResultFileName);
            else
                this.dlgSaveFile.FileName = System.IO.Path.GetFileNameWithoutExtension(this.control.RawDataFileName);
            this.dlgSaveFile.FileName += "_Rec" + this.selectedRecordingID.ToString() + "_Heartbeats2D.csv";
            
            if (this.dlgSaveFile.ShowDialog() == DialogResult.OK) {
                this.results.ExportHeartBeats2D(this.dlgSaveFile.FileName,
                     this.selectedRecordingID,
                     this.checkBox2DLatency.Checked,
                     this.checkBox2DVelocity.Checked,
                     this.checkBox2DActiveElectrodes.Checked,
                     this.checkBox2DFirstEl.Checked,
                     this.checkBox2DLastEl.Checked,
                     this.checkBox2DTimeStamps.Checked);
            }
        }

      
                
        
        /// <summary>
        /// Exports the averaged interval for the selected recording and channel, with average and
        /// standard deviation as separate options.
        /// </summary>
        private void OnButtonExportAverageClick(object sender, EventArgs e) {
            this.dlgSaveFile.Title = "Export Averaged Heartbeat Intervals";
            if (this.control.ResultFileName != "")
                this.dlgSaveFile.FileName = System.IO.Path.GetFileNameWithoutExtension(this.control.ResultFileName);
            else
                this.dlgSaveFile.FileName = System.IO.Path.GetFileNameWithoutExtension(this.control.RawDataFileName);
            this.dlgSaveFile.FileName += "_Rec" + this.selectedRecordingID.ToString() + "_El" + this.control.Settings.MEA.Channels[this.selectedChannelID].Name + "_AveragedHearbeat.csv";

            if (this.dlgSaveFile.ShowDialog() == DialogResult.OK) {
                this.results.ExportAverage(this.dlgSaveFile.FileName,
                     this.selectedRecordingID, this.selectedChannelID,
                     this.checkBoxAverageAve.Checked,
                     this.checkBoxAverageStdDev.Checked);
            }

        }

        /// <summary>
        /// Dose-response results span all recordings, so only the channel is passed and named in
        /// the file.
        /// </summary>
        private void OnButtonExportDoseResponseClick(object sender, EventArgs e) {
            this.dlgSaveFile.Title = "Export Dose-Response Data";
            if (this.control.ResultFileName != "")
                this.dlgSaveFile.FileName = System.IO.Path.GetFileNameWithoutExtension(this.control.ResultFileName);
            else
                this.dlgSaveFile.FileName = System.IO.Path.GetFileNameWithoutExtension(this.control.RawDataFileName);
            // Example: base "Exp1" and channel "A1" give "Exp1_ElA1_DoseResponse.csv".
            this.dlgSaveFile.FileName += "_El" + this.control.Settings.MEA.Channels[this.selectedChannelID].Name + "_DoseResponse.csv";

            if (this.dlgSaveFile.ShowDialog() == DialogResult.OK) {
                this.results.ExportDoseResponse(this.dlgSaveFile.FileName,
                    this.selectedChannelID,
                    this.checkBoxDoseResponseAmplitude.Checked,
                    this.checkBoxDoseResponseDuration.Checked,
                    this.checkBoxDoseResponseSlope.Checked,
                    this.checkBoxDoseResponseMaxSlope.Checked,
                    this.checkBoxDoseResponseIBI.Checked,
                    this.checkBoxDoseResponseBeatRate.Checked,
                    this.checkBoxDoseResponseQT.Checked,
                    this.checkBoxDoseResponseQTAmp.Checked);
            }
        }

        /// <summary>
        /// Uses neither selection; the file is named from the base name alone.
        /// </summary>
        private void OnButtonExportDoseResponse2DClick(object sender, EventArgs e) {
            this.dlgSaveFile.Title = "Export 2D Dose-Response Data";
            if (this.control.ResultFileName != "")
                this.dlgSaveFile.FileName = System.IO.Path.GetFileNameWithoutExtension(this.control.ResultFileName);
            else
                this.dlgSaveFile.FileName = System.IO.Path.GetFileNameWithoutExtension(this.control.RawDataFileName);
            this.dlgSaveFile.FileName += "_DoseResponse2D.csv";

            if (this.dlgSaveFile.ShowDialog() == DialogResult.OK) {
                this.results.ExportDoseResponse2D(this.dlgSaveFile.FileName,
                     this.checkBoxDoseResponse2DLatency.Checked,
                     this.checkBoxDoseResponse2DVelocity.Checked,
                     this.checkBoxDoseResponse2DActiveElectrodes.Checked);
            }
        }

        private void OnButtonCloseClick(object sender, EventArgs e) {
            // Detaches from the long-lived control and MEA settings so they stop calling into this
            // dialog after it closes.
            this.control.EvtStateSwitch -= new Action<Control.StateSwitchEventArgs>(OnControlEvtState);
            control.Settings.MEA.EvtPropertyChanged -= OnMEAEvtPropertyChanged;
            Close();
        }
        #endregion

        /*
         * =========
         * Private
         * =========
         */

        #region #### Update Controls ####

        private void UpdateMeaLayout(PropertyMEA propertyMEA) {

            // Sets the grid size before placing channels. Only channels with RecordData appear;
            // their ProcessData and ClusterID values are passed on to the grid.
            this.panelMEAControl.SetGridLayout(propertyMEA.GridColumns, propertyMEA.GridRows);
            

            foreach (KeyValuePair<int, PropertyChannel> ch in propertyMEA.Channels) {
                if (ch.Value.RecordData) {
                    this.panelMEAControl.AddChannel(ch.Key, ch.Value.Name, ch.Value.DisplayGridColumn, ch.Value.DisplayGridRow, ch.Value.ProcessData, ch.Value.ClusterID);
                }
            }
        }

        /// <summary>
        /// Rebuilds the list from the results. The previously selected recording is kept if it
        /// still exists, otherwise the first entry is taken. With no recordings the list stays
        /// empty and selectedRecordingID is left unchanged.
        /// </summary>
        private void UpdateAvailableResults() {
            this.comboBoxRecording.Items.Clear();
            foreach (int recID in this.results.GetRecordingIDs()) {
                this.comboBoxRecording.Items.Add(GetComboBoxEntryFromRecordingID(recID));
            }
            if (this.comboBoxRecording.Items.Count > 0) {
                if (this.results.GetRecordingIDs().Contains(this.selectedRecordingID)) {
                    this.comboBoxRecording.SelectedItem = (GetComboBoxEntryFromRecordingID(this.selectedRecordingID));
                }
                else {
                    this.comboBoxRecording.SelectedIndex = 0;
                }
            }
        }

        /// <summary>
        /// Produces "Recording 3: &lt;dose&gt;" in dose-response experiments and "Recording 3 (no
        /// dose specified)" otherwise. GetRecordingIDFromComboBoxEntry depends on the ID being the
        /// second space-separated word.
        /// </summary>
        private string GetComboBoxEntryFromRecordingID(Int32 recordingID) {
            string entry = "Recording " + recordingID.ToString();
            if (this.control.Settings.Experiment.Experiment == enExperiment.ExperimentDoseResponse)
                entry += ": " + Branelor.Tools.Convert.Dose(this.control.Settings.Experiment.InfoRecordings[recordingID].Dose);
            else
                entry += " (no dose specified)";

            return entry;
        }

        /// <summary>
        /// Example: "Recording 3: x" splits to tokens[1] = "3:", the colon is stripped, and 3 is
        /// returned. "Recording 3 (no dose specified)" yields "3" directly. Any other shape returns
        /// -1.
        /// </summary>
        private Int32 GetRecordingIDFromComboBoxEntry(string entry) {
            string[] tokens = entry.Split(' ');
            if (tokens.Length > 1) {
                string idToken = tokens[1];
                if (idToken.EndsWith(":"))
                    idToken = idToken.Remove(idToken.Length - 1);
                Int32 id = 0;
                if (Int32.TryParse(idToken, out id))
                    return id;
            }
            return -1;
        }



        private void Enable(Boolean enable) {
            // Even a true request leaves the dialog disabled when the results hold no recordings.
            this.enabled = enable && this.results.GetRecordingIDs().Count > 0;
            this.comboBoxRecording.Enabled = this.enabled && this.enableRecSelection;
            this.panelMEA.Enabled = this.enabled && this.enableChannelSelection;

            // Each export button also needs at least one of its own tab's checkboxes ticked.
            this.buttonExportAverage.Enabled = this.enabled && (
                this.checkBoxAverageAve.Checked ||
                this.checkBoxAverageStdDev.Checked);


            this.buttonExportDoseResponse.Enabled = this.enabled && (
                this.checkBoxDoseResponseAmplitude.Checked ||
                this.checkBoxDoseResponseBeatRate.Checked ||
                this.checkBoxDoseResponseDuration.Checked ||
                this.checkBoxDoseResponseIBI.Checked ||
                this.checkBoxDoseResponseMaxSlope.Checked ||
                this.checkBoxDoseResponseQT.Checked ||
                this.checkBoxDoseResponseQTAmp.Checked ||
                this.checkBoxDoseResponseSlope.Checked);

            this.buttonExportDoseResponse2D.Enabled = this.enabled && (
                this.checkBoxDoseResponse2DLatency.Checked ||
                this.checkBoxDoseResponse2DVelocity.Checked ||
                this.checkBoxDoseResponse2DActiveElectrodes.Checked );

            this.buttonExportHBSingle.Enabled = this.enabled && (
                this.checkBoxHBAmplitude.Checked ||
                this.checkBoxHBDuration.Checked ||
                this.checkBoxHBIBI.Checked ||
                this.checkBoxHBMax.Checked ||
                this.checkBoxHBMaxSlope.Checked ||
                this.checkBoxHBMin.Checked ||
                this.checkBoxHBFrequency.Checked ||
                this.checkBoxHBSlope.Checked);

            this.buttonExportHB2DData.Enabled = this.enabled && (
                this.checkBox2DLatency.Checked ||
                this.checkBox2DTimeStamps.Checked ||
                this.checkBox2DActiveElectrodes.Checked ||
                this.checkBox2DFirstEl.Checked ||
                this.checkBox2DLastEl.Checked ||
                this.checkBox2DVelocity.Checked);
        }
        #endregion




        // Events
        private void OnMEAEvtPropertyChanged(Object sender) {
            // Reacts only to changes of which channels are processed. If the selected channel is
            // no longer processed, selection moves to the top-left processed channel, and the grid
            // is refreshed.
            if (this.control.Settings.MEA.LastChangedValue == PropertyMEA.enValue.ProcessData) {
                if (!this.control.Settings.MEA.ProcessDataChIDs.Contains(this.selectedChannelID)) {
                    selectedChannelID = this.control.Settings.MEA.GetTopLeftProcessChID();
                }
                UpdatePanelMEAControlEnabledState(this.enableChannelSelection);
            }
        }

        /// <summary>
        /// Walks only the recorded channels. A channel is clickable only when enable is true and
        /// the channel is processed. The selected channel is highlighted only when channel
        /// selection applies; otherwise the highlight is cleared with -1.
        /// </summary>
        private void UpdatePanelMEAControlEnabledState(Boolean enable) {
            foreach (Int32 chid in this.control.Settings.MEA.RecordDataChIDs) {
                this.panelMEAControl.EnableChannel(chid, enable && this.control.Settings.MEA.ProcessDataChIDs.Contains(chid));
                if (chid == this.selectedChannelID) {
                    if (this.enableChannelSelection && enable)
                        this.panelMEAControl.ShowChannelDataChID = this.selectedChannelID;
                    else
                        this.panelMEAControl.ShowChannelDataChID = -1;
                }
            }
        }

    }
}
