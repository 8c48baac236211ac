/*
 * Edits the analysis settings held in control.Settings.Analyze and starts or stops re-analysis
 * through control.Command. Initialize fills the lists, attaches the change handlers, then calls
 * SetParameters, which loads the stored values into the controls while parametersFromGUI is
 * cleared. After that, each user change runs a handler that checks cross-field rules and writes
 * the value into the settings, mostly for every recording at once. Events from control and its
 * dispatcher are marshalled onto the UI thread. They drive the progress bar, the recording label
 * and which controls are enabled while files load and analysis runs. OnClosing refuses to close
 * during analysis and detaches those handlers otherwise.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using Branelor.Dispatcher;
using Branelor.CardioFileIO;
using Branelor.CardioTools;
using Branelor.DataStream;
using Cardio2DPlus.Properties;

namespace Cardio2DPlus
{
    /// <summary>
    /// Dialog that edits control.Settings.Analyze and starts or stops re-analysis. Detection, 2D
    /// and QT values are written to every recording; the averager intervals belong to the recording
    /// chosen on the averager tab.
    /// </summary>
    class DlgAnalyze : Form
    {
        #region Private Members
        /// <summary>
        /// Source of the settings, the raw data file name, the dispatcher events and the ReAnalyze
        /// command; kept so UnSubscribe can detach from the same objects Subscribe attached to.
        /// </summary>
        Control              control;
        /// <summary>
        /// Taken once in the constructor and used by nearly every handler for reading and writing.
        /// OnBranelorDispatcherEvtState is the exception: it reads control.Settings.Analyze
        /// directly.
        /// </summary>
        PropertyAnalyze      propAnalyze;
        /// <summary>
        /// Recording whose values SetParameters shows and whose averager intervals the interval
        /// boxes edit. It starts at 0 and changes through the recording list selection, the
        /// CurrentRecording setter and the dispatcher's Run state during analysis.
        /// </summary>
        int                  currentRecordingID;
        /// <summary>
        /// Duration of the recording currently being analysed, refreshed on every Run state; it is
        /// the divisor for the progress percentage.
        /// </summary>
        long                 recordingDuration;
        /// <summary>
        /// True from the Start click until the ReAnalyze task reports Finished. It gates the
        /// progress and label updates, decides whether the Start/Stop button starts or stops, and
        /// blocks closing.
        /// </summary>
        bool                 analyzing;
        /// <summary>
        /// True while control changes come from the user. Cleared whenever code fills the controls,
        /// because the handlers copy most values into every recording.
        /// </summary>
        bool                 parametersFromGUI = true;
        /// <summary>
        /// Last known QT on state, set by SetParameters and OnQTOn and read by OnHBAverageOn to
        /// restore the QT box.
        /// </summary>
        bool                 qtWasOn;

        /// <summary>
        /// Designer container; Dispose only disposes it when it is not null.
        /// </summary>
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.TabControl tabControl;
        private System.Windows.Forms.TabPage tabPageHBDetection;
        private System.Windows.Forms.TabPage tabPage2D;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.ComboBox comboBoxMaxRiseTime;
        private System.Windows.Forms.ComboBox comboBoxMinRiseTime;
        private System.Windows.Forms.ComboBox comboBoxStdDev;
        private System.Windows.Forms.RadioButton radioButtonSignalDependent;
        private System.Windows.Forms.ComboBox comboBoxFixedThreshold;
        private System.Windows.Forms.RadioButton radioButtonFixedAmplitude;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Label label6;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.ComboBox comboBoxTimeStampType;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.ComboBox comboBoxMinMaxSearch;
        private System.Windows.Forms.ComboBox comboBoxMinMaxType;
        private System.Windows.Forms.Button buttonClose;
        private System.Windows.Forms.ComboBox comboBoxDetectionDeadTime;
        private System.Windows.Forms.Label label7;
        private System.Windows.Forms.Label label8;
        private CardioPlots.NumericUpDownUnit upDown2DPropagationTime;
        private System.Windows.Forms.Button buttonStartStop;
        private System.Windows.Forms.ProgressBar progressBarAnalyze;
        private System.Windows.Forms.Label labelRecording;
        private System.Windows.Forms.Label label9;
        private System.Windows.Forms.NumericUpDown upDown2DMinClusterChannels;
        private System.Windows.Forms.TabPage tabPageHBAverager;
        private System.Windows.Forms.TabPage tabPageQT;
        private CardioPlots.NumericUpDownUnit upDownAveragerPostInterval;
        private System.Windows.Forms.Label label18;
        private CardioPlots.NumericUpDownUnit upDownAveragerPreInterval;
        private System.Windows.Forms.Label label17;
        private System.Windows.Forms.Label label21;
        private System.Windows.Forms.ComboBox comboBoxAveragerRecordingID;
        private System.Windows.Forms.Button buttonAveragerApplyToAll;
        private System.Windows.Forms.Label label14;
        private CardioPlots.NumericUpDownUnit upDownQTSearchStart;
        private System.Windows.Forms.Label labelSerachStart;
        private System.Windows.Forms.CheckBox checkBoxAveragingOn;
        private System.Windows.Forms.CheckBox checkBoxQTOn;
        private CardioPlots.NumericUpDownUnit upDownQTDiffNeighbours;
        private System.Windows.Forms.ComboBox comboBoxQTDetectionTarget;
        private System.Windows.Forms.Label label10;

        /// <summary>
        /// Delegate types used to marshal the event handlers onto the UI thread.
        /// </summary>
        private delegate void Delegate_OnControl_EvtState(Control.StateSwitchEventArgs e);
        private delegate void Delegate_OnBranelorDispatcher_EvtRawData(Guid stream, RawDataPacket<int> e);
        private delegate void Delegate_OnBranelorDispatcher_EvtState(object sender, Branelor.Dispatcher.DispatcherBase.StateEventArgs e);
        #endregion

        #region Public Members
        /// <summary>
        /// Lets callers choose which recording the averager tab edits. The getter returns
        /// currentRecordingID, which the dispatcher and the recording list can also change.
        /// </summary>
        public int CurrentRecording
        {
            get { return currentRecordingID; }
            // Setting SelectedItem raises the selection handler, which, while the flag is set,
            // also reloads the averager intervals of this recording.
            set { currentRecordingID = value; comboBoxAveragerRecordingID.SelectedItem = value.ToString(); }
        }

        #endregion

        #region Construction / Destruction
        /// <summary>
        /// The order matters: InitializeComponent creates the controls that Initialize fills, and
        /// Subscribe comes last so no event can reach the form before its controls hold values.
        /// </summary>
        public DlgAnalyze(Control control)
        {
            this.control = control;
            // Assigned before Initialize, because Initialize calls SetParameters, which reads it.
            propAnalyze = control.Settings.Analyze;

            InitializeComponent();
            Initialize(control);
            // Re-analysis needs a raw data file; without one the parameters and the Start button
            // stay disabled.
            if (control.RawDataFileName != "")
            {
                Enable(true);
                buttonStartStop.Enabled = true;
            }
            else
            {
                Enable(false);
                buttonStartStop.Enabled = false;
            }

            // From here on, control and dispatcher events can arrive at any time, also from other
            // threads.
            Subscribe(control);
        }
        #endregion

        #region Methods ThreadSafe
        /// <summary>
        /// Attaches three handlers; UnSubscribe must remove the same three with the same method
        /// groups, or control keeps this form reachable after it closes.
        /// </summary>
        private void Subscribe(Control control)
        {
            control.EvtStateSwitch += OnControlEvtState;
            control.BranelorDispatcher.EvtState += OnBranelorDispatcherEvtState;
            control.BranelorDispatcher.EvtRawDataInt32 += OnBranelorDispatcherEvtRawData;
        }

        /// <summary>
        /// Called only from OnClosing, and only when the close was not cancelled.
        /// </summary>
        private void UnSubscribe()
        {
            control.EvtStateSwitch -= OnControlEvtState;
            control.BranelorDispatcher.EvtState -= OnBranelorDispatcherEvtState;
            control.BranelorDispatcher.EvtRawDataInt32 -= OnBranelorDispatcherEvtRawData;
        }
        #endregion

        #region Event Handling Thread Safe

        /// <summary>
        /// Only turns raw data packets into progress; the packet contents are not read beyond
        /// e.From.
        /// </summary>
        private void OnBranelorDispatcherEvtRawData(Guid stream, RawDataPacket<int> e)
        {
            // Dispatcher events may be raised off the UI thread; Invoke reruns the handler on the
            // UI thread and the caller waits until it returns.
            if (InvokeRequired)
            {
                Invoke(new Delegate_OnBranelorDispatcher_EvtRawData(OnBranelorDispatcherEvtRawData), stream, e);
                // The return makes the body run once, on the UI thread, and not also on the
                // calling thread.
                return;
            }

            // Packets that arrive while no re-analysis runs, for example during other tasks, leave
            // the bar untouched.
            if (analyzing)
            {
                // e.From and recordingDuration are used in the same unit. Example: From 30000 of a
                // duration of 120000 gives 25 percent. The bar is only assigned when the
                // percentage changes.
                int progress = (int)((double)e.From / recordingDuration * 100.0);
                if (progressBarAnalyze.Value != progress)
                    progressBarAnalyze.Value = progress;
            }
        }

        /// <summary>
        /// A Run state during re-analysis marks the start of the next recording, so the label and
        /// the progress divisor are refreshed here.
        /// </summary>
        private void OnBranelorDispatcherEvtState(object sender, Branelor.Dispatcher.DispatcherBase.StateEventArgs e)
        {
            if (InvokeRequired)
            {
                Invoke(new Delegate_OnBranelorDispatcher_EvtState(OnBranelorDispatcherEvtState), sender, e);
                return;
            }

            // States other than Run are ignored by this form.
            if (e.State == Branelor.Dispatcher.DispatcherBase.enState.Run)
            {
                if (analyzing)
                {
                    // Follows the recording being processed; it is also the key for the duration
                    // lookup below.
                    currentRecordingID = e.Recording;

                    // Both counters restart on every Run state, so the label always reflects the
                    // current flags.
                    int index = 0;
                    int count = 0;
                    // index counts the recordings flagged for analysis whose position is not after
                    // e.Recording, count counts all flagged ones. Example: flags at positions 0, 2
                    // and 3 with e.Recording 2 give "Recording (2|3)".
                    for (int r = 0; r < control.Settings.Analyze.GetRecordingIDs().Count; r++)
                    {
                        if (control.Settings.Analyze.GetRecording(r).AnalyzeThisRecording)
                        {
                            if (r <= e.Recording) index++;
                            count++;
                        }
                    }
                    // Example: index 2 and count 3 give "Recording (2|3)"; the Finished branch of
                    // OnControlEvtState puts back the plain "Recording".
                    labelRecording.Text = "Recording (" + index + "|" + count + ")";

                    // Denominator for the progress computed from the raw data packets of this
                    // recording.
                    recordingDuration = control.Settings.Experiment.InfoRecordings[currentRecordingID].Duration;
                }
            }

        }

        /// <summary>
        /// Reacts to three kinds of task: ReAnalyze toggles the running state, while opening a raw
        /// data file and loading or reloading a result file disable the controls and then reload
        /// the lists and values.
        /// </summary>
        private void OnControlEvtState(Control.StateSwitchEventArgs e)
        {
            if (InvokeRequired)
            {
                Invoke(new Delegate_OnControl_EvtState(OnControlEvtState), e);
                return;
            }

            // Only the Running and Finished states are handled; any other task state leaves the
            // form as it is.
            if (e.Task == Control.enTask.ReAnalyze)
            {
                if (e.TaskState == Control.enTaskState.Running)
                {
                    // Already set by the Start click; it is set again when the task itself reports
                    // Running.
                    analyzing = true;

                    // Only the image changes here; OnButtonStartStopClick decides between start
                    // and stop by analyzing, not by the image.
                    buttonStartStop.BackgroundImage = Resources.ToolbarStop;

                }
                else if (e.TaskState == Control.enTaskState.Finished)
                {
                    // Reverses everything done when Start was pressed.
                    analyzing = false;
                    // Enable(true) derives each dependent control's state from the stored averager
                    // and QT switches, so the form returns to a consistent state.
                    Enable(true);
                    buttonClose.Enabled = true;
                    // Restores the title bar buttons removed by the Start click.
                    ControlBox = true;
                    // Resets the bar so the next run starts from an empty bar.
                    progressBarAnalyze.Value = 0;

                    buttonStartStop.BackgroundImage = Resources.ToolbarPlay;
                    labelRecording.Text = "Recording";


                }
            }
            else if (e.Task == Control.enTask.OpenRawDataFile)
            {
                // The parameters are locked while the file opens, because its recording list and
                // settings are not yet final.
                if (e.TaskState == Control.enTaskState.Running)
                {
                    Enable(false);
                    buttonStartStop.Enabled = false;
                }
                else if (e.TaskState == Control.enTaskState.Finished)
                {
                    // Refilling the list changes the selection; the cleared flag keeps the
                    // selection handler from reacting to the intermediate states.
                    parametersFromGUI = false;

                    // The averager list is rebuilt from the recording IDs of the new file, stored
                    // as strings because the selection handler parses them with Convert.ToInt32.
                    comboBoxAveragerRecordingID.Items.Clear();
                    foreach (int id in propAnalyze.GetRecordingIDs())
                        comboBoxAveragerRecordingID.Items.Add(id.ToString());

                    parametersFromGUI = true;

                    // The flag is already back on, so this selection runs the handler, which loads
                    // currentRecordingID and its averager intervals before SetParameters reads
                    // them.
                    comboBoxAveragerRecordingID.SelectedIndex = 0;
                    // Must follow the selection: SetParameters shows the values of
                    // currentRecordingID, which the selection has just set.
                    SetParameters();

                    // A successfully opened raw data file is exactly what re-analysis needs, so
                    // the Start button is enabled again without further checks.
                    Enable(true);
                    buttonStartStop.Enabled = true;
                }

            }
            else if (e.Task == Control.enTask.LoadResultFile || e.Task == Control.enTask.ReloadResultFile)
            {
                // Same locking as while a raw data file opens.
                if (e.TaskState == Control.enTaskState.Running)
                {
                    Enable(false);
                    buttonStartStop.Enabled = false;
                }
                else if (e.TaskState == Control.enTaskState.Finished)
                {
                    // Same rebuild of the recording list as after opening a raw data file.
                    parametersFromGUI = false;

                    comboBoxAveragerRecordingID.Items.Clear();
                    foreach (int id in propAnalyze.GetRecordingIDs())
                        comboBoxAveragerRecordingID.Items.Add(id.ToString());

                    parametersFromGUI = true;

                    // Same order as after opening a raw data file: selection handler first, then
                    // SetParameters for the recording it chose.
                    comboBoxAveragerRecordingID.SelectedIndex = 0;
                    SetParameters();


                    // After loading a result file the controls are only enabled again when a raw
                    // data file is also open.
                    if (control.RawDataFileName != "")
                    {
                        Enable(true);
                        buttonStartStop.Enabled = true;
                    }
                }

            }
        }
        #endregion

        #region Methods
        /// <summary>
        /// Fills every list and attaches its handler after the items are in, then loads the stored
        /// values. The combos for times and thresholds hold strings from PropertyDlgAnalyze, which
        /// SetParameters later matches exactly against the stored strings.
        /// </summary>
        private void Initialize(Control control)
        {
            // Adding items does not change SelectedIndex, so the handler attached next is not
            // raised by the filling itself.
            foreach (string item in PropertyDlgAnalyze.MinRiseTimes)
                comboBoxMinRiseTime.Items.Add(item);
            comboBoxMinRiseTime.SelectedIndexChanged += OnComboBoxMinRiseTimeSelectedIndexChanged;

            foreach (string item in PropertyDlgAnalyze.MaxRiseTimes)
                comboBoxMaxRiseTime.Items.Add(item);
            comboBoxMaxRiseTime.SelectedIndexChanged += OnComboBoxMaxRiseTimeSelectedIndexChanged;

            foreach (string item in PropertyDlgAnalyze.FixedThresholds)
                comboBoxFixedThreshold.Items.Add(item);
            comboBoxFixedThreshold.SelectedIndexChanged += OnComboBoxFixedThresholdSelectedIndexChanged;

            foreach (string item in PropertyDlgAnalyze.StdDevFactors)
                comboBoxStdDev.Items.Add(item);
            comboBoxStdDev.SelectedIndexChanged += OnComboBoxStdDevSelectedIndexChanged;

            foreach (string item in PropertyDlgAnalyze.DeadTimes)
                comboBoxDetectionDeadTime.Items.Add(item);
            comboBoxDetectionDeadTime.SelectedIndexChanged += OnComboBoxDetectionDeadTimeSelectedIndexChanged;

            radioButtonFixedAmplitude.Click  += OnRadioButtonFixedAmplitudeClick;
            radioButtonSignalDependent.Click += OnRadioButtonSignalDependentClick;

            foreach (string item in PropertyDlgAnalyze.SearchIntervals)
                comboBoxMinMaxSearch.Items.Add(item);
            comboBoxMinMaxSearch.SelectedIndexChanged += OnComboBoxMinMaxSearchSelectedIndexChanged;

            // Items are boxed enum values; SetParameters finds them with Items.IndexOf, and the
            // handler casts SelectedItem back to the enum.
            foreach (enHBTimeStampType type in Enum.GetValues(typeof(enHBTimeStampType)))
                comboBoxTimeStampType.Items.Add(type);
            comboBoxTimeStampType.SelectedIndexChanged += OnComboBoxTimeStampTypeSelectedIndexChanged;

            foreach (enHBMinMaxMode type in Enum.GetValues(typeof(enHBMinMaxMode)))
                comboBoxMinMaxType.Items.Add(type);
            comboBoxMinMaxType.SelectedIndexChanged += OnComboBoxMinMaxTypeSelectedIndexChanged;


            // Cleared first, because the same list is rebuilt again after files are opened or
            // loaded.
            comboBoxAveragerRecordingID.Items.Clear();
            foreach (int id in control.Settings.Analyze.GetRecordingIDs())
                comboBoxAveragerRecordingID.Items.Add(id.ToString());
            // Attached after filling; the first selection is made by SetParameters through
            // CurrentRecording while the flag is cleared.
            comboBoxAveragerRecordingID.SelectedIndexChanged += OnComboBoxAveragerRecordingIDSelectedIndexChanged;

            // The unit is only shown; the value stays in ms and the handlers multiply by 1000 to
            // store µs.
            upDownAveragerPreInterval.Unit = "ms";
            upDownAveragerPreInterval.ValueChanged += OnNumericUpDownAveragerPreIntervalValueChanged;
            
            upDownAveragerPostInterval.Unit = "ms";
            // The designer leaves these boxes at the NumericUpDown defaults; only the post
            // interval gets a larger maximum here.
            upDownAveragerPostInterval.Maximum = 10000;
            upDownAveragerPostInterval.ValueChanged += OnNumericUpDownAveragerPostIntervalValueChanged;

            buttonAveragerApplyToAll.Click += OnButtonAveragerApplyToAllClick;


			// Cluster channels are a plain count and are stored without conversion.
			upDown2DMinClusterChannels.ValueChanged+=On2DMinClusterChannelsChanged;

			// Shown in whole ms; the designer limits it to 1 to 500.
			upDown2DPropagationTime.Unit = "ms";
			upDown2DPropagationTime.ValueChanged += On2DPropagationTimeChanged;

            upDownQTSearchStart.Unit = "ms";
            // This replaces the maximum of 500 set in InitializeComponent.
            upDownQTSearchStart.Maximum = 5000; // we don't want the whole post interval to be detected, otherwise we could speak of refraction period analysis rather than QT analysis.
            upDownQTSearchStart.ValueChanged += OnUpDownQTSearchStartValueChanged;
            
            // The box shows ms, while the setting holds a count derived from Tick, converted in
            // SetParameters and in OnUpDownQTDiffNeighboursValueChanged.
            upDownQTDiffNeighbours.Unit = "ms";
            // A minimum of 0 lets a count of 0 be shown.
            upDownQTDiffNeighbours.Minimum = 0;
            // Replaces the designer maximum of 1000; SetParameters clamps stored values to this
            // limit.
            upDownQTDiffNeighbours.Maximum = 30;
            // Only a start value; SetParameters replaces it with a step derived from Tick.
            upDownQTDiffNeighbours.Increment = (decimal)0.1;
            upDownQTDiffNeighbours.ValueChanged += OnUpDownQTDiffNeighboursValueChanged;

            // Cleared and then filled with every enTDetectionTarget value; the combo and its label
            // are hidden by the designer, yet the value is still loaded and stored.
            comboBoxQTDetectionTarget.Items.Clear();
            foreach (enTDetectionTarget type in Enum.GetValues(typeof(enTDetectionTarget)))
                comboBoxQTDetectionTarget.Items.Add(type);
            comboBoxQTDetectionTarget.SelectedIndexChanged += OnComboBoxQTDetectionTargetSelectedIndexChanged;

            // Runs after all handlers are attached; SetParameters clears the flag, so the initial
            // selections are not written back.
            SetParameters();
        }

        /// <summary>
        /// Shows the values of currentRecordingID. Detection, 2D and QT values written by this
        /// dialog go to every recording, so after such edits any recording would show the same
        /// values. Also runs after each file load.
        /// </summary>
        private void SetParameters()
        {
            // Every assignment below raises the control's change event; with the flag cleared
            // those handlers skip their range checks, message boxes and writes, so loading values
            // never alters the settings.
            parametersFromGUI = false;

            // Adjust NumericUpDown to sample rate. Useful for recalling old files with 0.05 ms Sample rate.

            decimal steps = (decimal)(control.Settings.DataSource.Tick * 0.001);
            // Tick is in µs, so steps is one sample in ms. Steps below 0.1 that divide 0.1 evenly
            // are raised to 0.1: Tick 50 gives 0.05 and Tick 25 gives 0.025, both become 0.1,
            // while Tick 200 keeps 0.2.
            if (steps < 0.1m && 0.1m % steps == 0) steps = 0.1m; // Numeric values that are divisible by 100 get a deceptive step size, otherwise.
            // The arrow step of the box; together with the rounding in
            // OnUpDownQTDiffNeighboursValueChanged it keeps entered times on whole samples.
            upDownQTDiffNeighbours.Increment = steps;
            // Decimal places follow Tick so one sample step can be displayed; Tick values not
            // listed fall back to one decimal.
            switch (control.Settings.DataSource.Tick)
            {
                case 25:
                    upDownQTDiffNeighbours.DecimalPlaces = 3;
                    break;
                case 50:
                    upDownQTDiffNeighbours.DecimalPlaces = 2;
                    break;
                case 100:
                    upDownQTDiffNeighbours.DecimalPlaces = 1;
                    break;
                case 200:
                    upDownQTDiffNeighbours.DecimalPlaces = 1;
                    break;
                case 1000:
                    upDownQTDiffNeighbours.DecimalPlaces = 0;
                    break;
                default:
                    upDownQTDiffNeighbours.DecimalPlaces = 1; // eventually at least show something
                    break;
            }

            

            // FindStringExact returns -1 when the stored string is not in the list, and index -1
            // leaves the combo with no selection.
            comboBoxMinRiseTime.SelectedIndex = comboBoxMinRiseTime.FindStringExact(propAnalyze.GetRecording(currentRecordingID).DetectMinRiseTimeAS);
            comboBoxMaxRiseTime.SelectedIndex = comboBoxMaxRiseTime.FindStringExact(propAnalyze.GetRecording(currentRecordingID).DetectMaxRiseTimeAS);
            comboBoxFixedThreshold.SelectedIndex = comboBoxFixedThreshold.FindStringExact(propAnalyze.GetRecording(currentRecordingID).DetectFixedThresholdAS);
            comboBoxStdDev.SelectedIndex = comboBoxStdDev.FindStringExact(propAnalyze.GetRecording(currentRecordingID).DetectStdDevFactorAS);
            comboBoxDetectionDeadTime.SelectedIndex = comboBoxDetectionDeadTime.FindStringExact(propAnalyze.GetRecording(currentRecordingID).DetectDeadTimeAS);

            // Any mode other than FixedAmplitude is shown as signal dependent.
            if (propAnalyze.GetRecording(currentRecordingID).HBDetectMode == enHBDetectMode.FixedAmplitude)
            {
                radioButtonFixedAmplitude.Checked = true;
                radioButtonSignalDependent.Checked = false;
            }
            else
            {
                radioButtonFixedAmplitude.Checked = false;
                radioButtonSignalDependent.Checked = true;
            }

            comboBoxMinMaxSearch.SelectedIndex = comboBoxMinMaxSearch.FindStringExact(propAnalyze.GetRecording(currentRecordingID).DetectSearchIntervalAS);

            // IndexOf compares the boxed enum values by value, so the stored setting finds the
            // matching item.
            comboBoxTimeStampType.SelectedIndex = comboBoxTimeStampType.Items.IndexOf(propAnalyze.GetRecording(currentRecordingID).HBTimeStampType);
            comboBoxMinMaxType.SelectedIndex = comboBoxMinMaxType.Items.IndexOf(propAnalyze.GetRecording(currentRecordingID).HBMinMaxMode);

            

            // Setting Checked does not raise Click, so OnHBAverageOn does not run here; Enable
            // sets the dependent controls instead.
            checkBoxAveragingOn.Checked = propAnalyze.AveragerOn;
            // This raises the selection handler, but with the flag cleared it does not reload the
            // intervals; the two lines below do that.
            comboBoxAveragerRecordingID.SelectedItem = CurrentRecording.ToString();
            // Stored in µs and shown in whole ms; the box only accepts values between its Minimum
            // and Maximum.
            upDownAveragerPreInterval.Value = (long)(propAnalyze.GetRecording(currentRecordingID).AveragePreHBInterval * 0.001);
            upDownAveragerPostInterval.Value = (long)(propAnalyze.GetRecording(currentRecordingID).AveragePostHBInterval * 0.001);

            // Read straight from the setting; the count is not converted.
            upDown2DMinClusterChannels.Value = propAnalyze.GetRecording(currentRecordingID).MinimumClusterChannels;
            // Stored in µs and shown in whole ms, with the fraction cut off.
            upDown2DPropagationTime.Value = (long)(propAnalyze.GetRecording(currentRecordingID).PropagationTimeMax * 0.001);

            // As with the averaging box, setting Checked does not raise Click, so OnQTOn does not
            // run.
            checkBoxQTOn.Checked = propAnalyze.QTAnalyzerOn;
            qtWasOn = propAnalyze.QTAnalyzerOn;
            // The search start is stored in µs and shown in whole ms.
            upDownQTSearchStart.Value = (long)(propAnalyze.GetRecording(currentRecordingID).TDetectorSearchStart * 0.001);
            // The stored value is a count in Tick units; it is shown in ms as count × Tick × 0.001
            // × 2. Example: Tick 50 and a count of 11 give 1.1 ms, then rounded to one decimal.
            decimal diffNeighboursValue = propAnalyze.GetRecording(currentRecordingID).TDetectorDiffNeighbours;
            diffNeighboursValue *= control.Settings.DataSource.Tick * 0.001m * 2;
            diffNeighboursValue = Math.Round(diffNeighboursValue, 1, MidpointRounding.AwayFromZero);
            // NumericUpDown throws when Value is set above Maximum, so a larger stored count is
            // clamped to the 30 ms limit set in Initialize.
            if (diffNeighboursValue > upDownQTDiffNeighbours.Maximum) diffNeighboursValue = upDownQTDiffNeighbours.Maximum;
            upDownQTDiffNeighbours.Value = diffNeighboursValue;
            comboBoxQTDetectionTarget.SelectedIndex = comboBoxQTDetectionTarget.Items.IndexOf(propAnalyze.GetRecording(currentRecordingID).TDetectorDetectionMode);

            // From here on, control changes count as user input again.
            parametersFromGUI = true;
        }


        /// <summary>
        /// Switches the parameter controls on or off together. When enabling, the threshold combos
        /// follow the chosen detection mode, and the averager and QT controls follow the stored
        /// switches. The Close and Start/Stop buttons are handled by the callers.
        /// </summary>
        private void Enable(bool enable)
        {
            comboBoxMinRiseTime.Enabled = enable;
            comboBoxMaxRiseTime.Enabled = enable;

            radioButtonFixedAmplitude.Enabled = enable;
            radioButtonSignalDependent.Enabled = enable;
            // When enabling, only the combo of the checked detection mode becomes active.
            if (enable)
            {
                // Exactly one of the two combos becomes active, because the radio handlers keep
                // one button checked.
                comboBoxFixedThreshold.Enabled = radioButtonFixedAmplitude.Checked;
                comboBoxStdDev.Enabled = radioButtonSignalDependent.Checked;
            }
            else
            {
                comboBoxFixedThreshold.Enabled = enable;
                comboBoxStdDev.Enabled = enable;
            }

            comboBoxDetectionDeadTime.Enabled = enable;
            comboBoxMinMaxType.Enabled = enable;
            comboBoxMinMaxSearch.Enabled = enable;
            comboBoxTimeStampType.Enabled = enable;

            

            // The averaging box itself follows the enable flag even when averaging is off, so
            // averaging can be switched back on.
            checkBoxAveragingOn.Enabled = enable;

            // Averager controls are active only while averaging is on.
            if (propAnalyze.AveragerOn)
            {
                comboBoxAveragerRecordingID.Enabled = enable;
                upDownAveragerPreInterval.Enabled = enable;
                upDownAveragerPostInterval.Enabled = enable;
                buttonAveragerApplyToAll.Enabled = enable;
            }
            else
            {
                comboBoxAveragerRecordingID.Enabled = false;
                upDownAveragerPreInterval.Enabled = false;
                upDownAveragerPostInterval.Enabled = false;
                buttonAveragerApplyToAll.Enabled = false;
            }

			upDown2DPropagationTime.Enabled = enable;
			upDown2DMinClusterChannels.Enabled = enable;

            // The QT box can only be used while averaging is on, matching OnHBAverageOn.
            if (propAnalyze.AveragerOn)
            {
                checkBoxQTOn.Enabled = enable;

            }
            else
            {
                checkBoxQTOn.Enabled = false;

            }
            // QT parameters need both averaging and QT analysis switched on.
            if (propAnalyze.QTAnalyzerOn && propAnalyze.AveragerOn)
            {
                upDownQTSearchStart.Enabled = enable;
                upDownQTDiffNeighbours.Enabled = enable;
                comboBoxQTDetectionTarget.Enabled = enable;
            }
            else
            {
                upDownQTSearchStart.Enabled = false;
                upDownQTDiffNeighbours.Enabled = false;
                comboBoxQTDetectionTarget.Enabled = false;
            }
        }

        /// <summary>
        /// Converts the chosen string with Branelor.Tools.Convert.Time and compares it with each
        /// recording's stored maximum rise time.
        /// </summary>
        private void OnComboBoxMinRiseTimeSelectedIndexChanged(object sender, EventArgs e)
        {
            if (parametersFromGUI)
            {
                foreach (int id in propAnalyze.GetRecordingIDs())
                {
                    // Each recording's maximum is checked in turn and written in the same pass.
                    // The first recording that fails puts the combo back to its own stored minimum
                    // and ends the loop; recordings earlier in the list already hold the new
                    // value.
                    if (Branelor.Tools.Convert.Time(((ComboBox)sender).SelectedItem.ToString()) >= propAnalyze.GetRecording(id).DetectMaxRiseTime)
                    {
                        // Setting SelectedIndex raises this handler again while the flag is set,
                        // so the restored value runs through the same loop.
                        comboBoxMinRiseTime.SelectedIndex = comboBoxMinRiseTime.FindStringExact(propAnalyze.GetRecording(id).DetectMinRiseTimeAS);
                        MessageBox.Show("The Minimum Rise Time has to be shorter than the Maximum Rise Time.");
                        return;

                    }
                    else
                    {
                        propAnalyze.GetRecording(id).DetectMinRiseTimeAS = ((ComboBox)sender).SelectedItem.ToString();
                    }
                }
            }
        }

        /// <summary>
        /// Mirror of the minimum rise time check: the new maximum must be longer than each
        /// recording's stored minimum, and the same reset and re-entry happen on failure.
        /// </summary>
        private void OnComboBoxMaxRiseTimeSelectedIndexChanged(object sender, EventArgs e)
        {
            if (parametersFromGUI)
            {
                foreach (int id in propAnalyze.GetRecordingIDs())
                {
                    if (Branelor.Tools.Convert.Time(((ComboBox)sender).SelectedItem.ToString()) <= propAnalyze.GetRecording(id).DetectMinRiseTime)
                    {
                        comboBoxMaxRiseTime.SelectedIndex = comboBoxMaxRiseTime.FindStringExact(propAnalyze.GetRecording(id).DetectMaxRiseTimeAS);
                        MessageBox.Show("The Maximum Rise Time has to be longer than the Minimum Rise Time.");
                        return;

                    }
                    else
                    {
                        propAnalyze.GetRecording(id).DetectMaxRiseTimeAS = ((ComboBox)sender).SelectedItem.ToString();
                    }
                }
            }
        }


        /// <summary>
        /// The display changes even when the flag is cleared; only the write to the settings
        /// depends on the flag.
        /// </summary>
        private void OnRadioButtonFixedAmplitudeClick(object sender, EventArgs e)
        {
            // AutoCheck is off for both radio buttons, so the click handler sets both Checked
            // states itself and enables only the combo that belongs to the chosen mode.
            radioButtonFixedAmplitude.Checked = true;
            radioButtonSignalDependent.Checked = false;
            comboBoxFixedThreshold.Enabled = true;
            comboBoxStdDev.Enabled = false;

            // Every recording gets the same detection mode.
            if (parametersFromGUI)
            {
                foreach (int id in propAnalyze.GetRecordingIDs())
                {
                    propAnalyze.GetRecording(id).HBDetectMode = enHBDetectMode.FixedAmplitude;
                }
            }

        }

        /// <summary>
        /// Mirror of the fixed amplitude handler for the signal dependent mode.
        /// </summary>
        private void OnRadioButtonSignalDependentClick(object sender, EventArgs e)
        {
            radioButtonFixedAmplitude.Checked = false;
            radioButtonSignalDependent.Checked = true;
            comboBoxFixedThreshold.Enabled = false;
            comboBoxStdDev.Enabled = true;


            if (parametersFromGUI)
            {
                foreach (int id in propAnalyze.GetRecordingIDs())
                {
                    propAnalyze.GetRecording(id).HBDetectMode = enHBDetectMode.SignalDependent;
                }
            }
        }

        /// <summary>
        /// Threshold strings are stored as chosen, without cross-field checks.
        /// </summary>
        private void OnComboBoxFixedThresholdSelectedIndexChanged(object sender, EventArgs e)
        {
            if (parametersFromGUI)
            {
                foreach (int id in propAnalyze.GetRecordingIDs())
                {
                    propAnalyze.GetRecording(id).DetectFixedThresholdAS = ((ComboBox)sender).SelectedItem.ToString();
                }
            }
        }

        /// <summary>
        /// Stored for every recording as the chosen string, without checks.
        /// </summary>
        private void OnComboBoxStdDevSelectedIndexChanged(object sender, EventArgs e)
        {
            if (parametersFromGUI)
            {
                foreach (int id in propAnalyze.GetRecordingIDs())
                {
                    propAnalyze.GetRecording(id).DetectStdDevFactorAS = ((ComboBox)sender).SelectedItem.ToString();
                }
            }
        }

        /// <summary>
        /// Compares the converted dead time with each recording's DetectSearchInterval; on failure
        /// the combo goes back to that recording's stored dead time, which raises this handler
        /// again.
        /// </summary>
        private void OnComboBoxDetectionDeadTimeSelectedIndexChanged(object sender, EventArgs e)
        {
            if (parametersFromGUI)
            {
                foreach (int id in propAnalyze.GetRecordingIDs())
                {
                    // The dead time must exceed each recording's search interval; the search
                    // interval handler checks the same rule from the other side.
                    if (Branelor.Tools.Convert.Time(((ComboBox)sender).SelectedItem.ToString()) <= propAnalyze.GetRecording(id).DetectSearchInterval)
                    {
                        comboBoxDetectionDeadTime.SelectedIndex = comboBoxDetectionDeadTime.FindStringExact(propAnalyze.GetRecording(id).DetectDeadTimeAS);
                        MessageBox.Show("The Detection Dead Time has to be longer than the Min/Max Search Interval.");
                        return;

                    }
                    else
                    {
                        propAnalyze.GetRecording(id).DetectDeadTimeAS = ((ComboBox)sender).SelectedItem.ToString();
                    }
                }
            }
        }

        /// <summary>
        /// The selected item is cast back to the enum value added in Initialize.
        /// </summary>
        private void OnComboBoxMinMaxTypeSelectedIndexChanged(object sender, EventArgs e)
        {
            if (parametersFromGUI)
            {
                foreach (int id in propAnalyze.GetRecordingIDs())
                {
                    propAnalyze.GetRecording(id).HBMinMaxMode = (enHBMinMaxMode)((ComboBox)sender).SelectedItem;
                }
            }
        }

        /// <summary>
        /// Rejects a search interval that is not shorter than a recording's dead time, resetting
        /// the combo to that recording's stored interval.
        /// </summary>
        private void OnComboBoxMinMaxSearchSelectedIndexChanged(object sender, EventArgs e)
        {

            if (parametersFromGUI)
            {
                foreach (int id in propAnalyze.GetRecordingIDs())
                {
                    if (Branelor.Tools.Convert.Time(((ComboBox)sender).SelectedItem.ToString()) >= propAnalyze.GetRecording(id).DetectDeadTime)
                    {
                        comboBoxMinMaxSearch.SelectedIndex = comboBoxMinMaxSearch.FindStringExact(propAnalyze.GetRecording(id).DetectSearchIntervalAS);
                        MessageBox.Show("The Min/Max Search Interval has to be shorter than the Detection Dead Time.");
                        return;

                    }
                    else
                    {
                        propAnalyze.GetRecording(id).DetectSearchIntervalAS = ((ComboBox)sender).SelectedItem.ToString();
                    }
                }
            }
        }

        /// <summary>
        /// The chosen time stamp type is written to every recording.
        /// </summary>
        private void OnComboBoxTimeStampTypeSelectedIndexChanged(object sender, EventArgs e)
        {
            if (parametersFromGUI)
            {
                foreach (int id in propAnalyze.GetRecordingIDs())
                {
                    propAnalyze.GetRecording(id).HBTimeStampType = (enHBTimeStampType)((ComboBox)sender).SelectedItem;
                }
            }
        }
        
        /// <summary>
        /// The cast to long drops any fraction, then multiplies by 1000. Example: 12 ms is stored
        /// as 12000 µs.
        /// </summary>
        private void On2DPropagationTimeChanged(object sender, EventArgs e)
        {
			if (parametersFromGUI) {
				foreach (int id in propAnalyze.GetRecordingIDs()) {
					// The box shows ms, the setting holds µs.
					propAnalyze.GetRecording (id).PropagationTimeMax = (long)(((NumericUpDown)sender).Value) * 1000; //us
				}
			} 
        }
		
        /// <summary>
        /// The count is written unchanged to every recording.
        /// </summary>
        private void On2DMinClusterChannelsChanged(object sender, EventArgs e)
        {
			if (parametersFromGUI) {
				foreach (int id in propAnalyze.GetRecordingIDs()) {
					propAnalyze.GetRecording (id).MinimumClusterChannels = (int)(((NumericUpDown)sender).Value);
				}
			} 
        }

        /// <summary>
        /// Attached to the averaging box's Click in InitializeComponent.
        /// </summary>
        private void OnHBAverageOn(object sender, EventArgs e)
        {
            

            if (parametersFromGUI)
            { 
                // Without the flag the box change is not stored, and the code below then follows
                // the unchanged setting.
                propAnalyze.AveragerOn = ((CheckBox)sender).Checked;
            }

            // The controls follow the stored setting, not the box, so they stay consistent with
            // the settings even when the flag kept the box change from being stored.
            comboBoxAveragerRecordingID.Enabled = propAnalyze.AveragerOn;
            upDownAveragerPreInterval.Enabled = propAnalyze.AveragerOn;
            upDownAveragerPostInterval.Enabled = propAnalyze.AveragerOn;
            buttonAveragerApplyToAll.Enabled = propAnalyze.AveragerOn;

            // Turning averaging off only unchecks the QT box; QTAnalyzerOn keeps its value, and
            // qtWasOn restores the box when averaging comes back.
            if (propAnalyze.AveragerOn)
            {
                // Setting Checked does not raise Click, so QTAnalyzerOn is not touched; only the
                // box and the QT controls follow qtWasOn.
                checkBoxQTOn.Checked = qtWasOn;
                upDownQTSearchStart.Enabled = qtWasOn;
                upDownQTDiffNeighbours.Enabled = qtWasOn;
                comboBoxQTDetectionTarget.Enabled = qtWasOn;
            }
            else
            {
                checkBoxQTOn.Checked = false;
                upDownQTSearchStart.Enabled = false;
                upDownQTDiffNeighbours.Enabled = false;
                comboBoxQTDetectionTarget.Enabled = false;
            }

            // The QT box can be used only while averaging is on.
            checkBoxQTOn.Enabled = propAnalyze.AveragerOn;

        }

        /// <summary>
        /// Runs for user selections and for selections made in code while the flag is set, such as
        /// those after file loads and through CurrentRecording.
        /// </summary>
        private void OnComboBoxAveragerRecordingIDSelectedIndexChanged(object sender, EventArgs e)
        {
            if (parametersFromGUI)
            {
                // The list items are the IDs as strings, added when the list is filled.
                currentRecordingID = Convert.ToInt32(((ComboBox)sender).SelectedItem);
                upDownAveragerPreInterval.Value = (long)(propAnalyze.GetRecording(currentRecordingID).AveragePreHBInterval * 0.001);
                upDownAveragerPostInterval.Value = (long)(propAnalyze.GetRecording(currentRecordingID).AveragePostHBInterval * 0.001);
            }
        }

        /// <summary>
        /// Writes only to currentRecordingID; other recordings change only through Apply to all.
        /// </summary>
        private void OnNumericUpDownAveragerPreIntervalValueChanged(object sender, EventArgs e)
        {
            if (parametersFromGUI)
            {
                // Stored in µs and shown in whole ms; the control value is cut to a whole number
                // before it is multiplied by 1000.
                propAnalyze.GetRecording(currentRecordingID).AveragePreHBInterval = (long)((NumericUpDown)sender).Value * 1000;
            }

            // The background turns orange when any recording holds a pre interval other than the
            // one shown.
            bool differentFromAll = false;
            // Walks control.Settings.Experiment.RecordingIDs rather than
            // propAnalyze.GetRecordingIDs.
            foreach (int id in control.Settings.Experiment.RecordingIDs)
            {
                if (propAnalyze.GetRecording(id).AveragePreHBInterval != (long)((NumericUpDown)sender).Value * 1000)
                {
                    differentFromAll = true;
                    break;
                }
            }

            if (differentFromAll)
                upDownAveragerPreInterval.BackColor = Color.Orange;
            else
                upDownAveragerPreInterval.BackColor = SystemColors.Window;
        }

        /// <summary>
        /// Writes the post interval only to currentRecordingID, after checking it against that
        /// recording's QT search start.
        /// </summary>
        private void OnNumericUpDownAveragerPostIntervalValueChanged(object sender, EventArgs e)
        {
            if (parametersFromGUI)
            {
                // Checked against the current recording only: the post interval must exceed its QT
                // search start. Example: a search start of 300000 µs rejects any post interval of
                // 300 ms or less.
                if (propAnalyze.GetRecording(currentRecordingID).TDetectorSearchStart >= (long)((NumericUpDown)sender).Value * 1000)
                {
                    // Resetting Value raises this handler again while the flag is set, so the
                    // restored value is checked and stored in the same way.
                    upDownAveragerPostInterval.Value = (decimal)(propAnalyze.GetRecording(currentRecordingID).AveragePostHBInterval * 0.001);
                    MessageBox.Show("The Post Heartbeat Interval must be greater than the Detection Deadtime of the QT Analysis.");
                    return;
                }
                else
                {
                    propAnalyze.GetRecording(currentRecordingID).AveragePostHBInterval = (long)((NumericUpDown)sender).Value * 1000;
                }
                
            }

            // Same marking as for the pre interval, compared after any write above.
            bool differentFromAll = false;
            foreach (int id in control.Settings.Experiment.RecordingIDs)
            {
                if (propAnalyze.GetRecording(id).AveragePostHBInterval != (long)((NumericUpDown)sender).Value * 1000)
                {
                    differentFromAll = true;
                    break;
                }
            }

            if (differentFromAll)
                upDownAveragerPostInterval.BackColor = Color.Orange;
            else
                upDownAveragerPostInterval.BackColor = SystemColors.Window;
        }

        /// <summary>
        /// Writes the shown pre and post intervals to every recording and clears both orange marks.
        /// </summary>
        private void OnButtonAveragerApplyToAllClick(object sender, EventArgs e)
        {
            // The orange marks are cleared because every recording now holds the shown values.
            foreach (int id in propAnalyze.GetRecordingIDs())
            {
                propAnalyze.GetRecording(id).AveragePreHBInterval = (long)upDownAveragerPreInterval.Value * 1000;
                propAnalyze.GetRecording(id).AveragePostHBInterval = (long)upDownAveragerPostInterval.Value * 1000;

                upDownAveragerPreInterval.BackColor = SystemColors.Window;
                upDownAveragerPostInterval.BackColor = SystemColors.Window;
            }
        }

        /// <summary>
        /// Attached to the QT box's Click in InitializeComponent.
        /// </summary>
        private void OnQTOn(object sender, EventArgs e)
        {
            if (parametersFromGUI)
            {
                propAnalyze.QTAnalyzerOn = ((CheckBox)sender).Checked;
            }

            // The QT controls follow the stored setting rather than the box, just as the averager
            // controls do in OnHBAverageOn.
            upDownQTSearchStart.Enabled = propAnalyze.QTAnalyzerOn;
            upDownQTDiffNeighbours.Enabled = propAnalyze.QTAnalyzerOn;
            comboBoxQTDetectionTarget.Enabled = propAnalyze.QTAnalyzerOn;

            // Remembered so the QT box can be restored after averaging is switched off and on
            // again.
            qtWasOn = propAnalyze.QTAnalyzerOn;
        }

        /// <summary>
        /// The search start and every recording's post interval are compared in µs. Example: with
        /// post intervals of 400 and 250 ms, a search start of 250 ms is rejected and 249 ms is
        /// accepted.
        /// </summary>
        private void OnUpDownQTSearchStartValueChanged(object sender, EventArgs e)
        {
            if (parametersFromGUI)
            {

                // All recordings are checked before any is written, so a rejected value leaves
                // every recording unchanged.
                foreach (int id in propAnalyze.GetRecordingIDs())
                {
                    // The search start must stay below the post interval of every recording; both
                    // sides are compared in µs.
                    if (propAnalyze.GetRecording(id).AveragePostHBInterval <= (long)((NumericUpDown)sender).Value * 1000)
                    {
                        // The box is restored from currentRecordingID's stored value, which raises
                        // this handler again while the flag is set.
                        upDownQTSearchStart.Value = (decimal)(propAnalyze.GetRecording(currentRecordingID).TDetectorSearchStart * 0.001);
                        MessageBox.Show("The Detection Deadtime must be shorter than the shortest Post Heartbeat Interval of the Averager.");
                        return;
                    }
                    
                }

                foreach (int id in propAnalyze.GetRecordingIDs())
                {
                    propAnalyze.GetRecording(id).TDetectorSearchStart = (long)((NumericUpDown)sender).Value * 1000;
                }
                
            }    

        }

        /// <summary>
        /// Turns the shown time into a whole number of samples and stores the derived count for
        /// every recording.
        /// </summary>
        private void OnUpDownQTDiffNeighboursValueChanged(object sender, EventArgs e)
        {
            if (parametersFromGUI)
            {
                // Converts ms to µs, and the cast drops any fraction below 1 µs.
                long localNeighboursUs = (long)(((NumericUpDown)sender).Value * 1000.0m); // holds the value to be written to settings.

                // Tick is the sample period in µs; a Tick of zero makes the % below throw
                // DivideByZeroException.
                long tick = control.Settings.DataSource.Tick;

                // Times that already fall on whole samples skip the rounding and the write-back.
                if (localNeighboursUs % tick != 0) 
				{	// If localNeighboursUs is not evenly divisible by Tick (sample rate)
                    // Moves the entered time to the nearest whole multiple of Tick, with halves
                    // rounded away from zero. Example with Tick 50: 1.03 ms is 1030 µs; 1030 / 50
                    // = 20 gives 1000, and the remainder 30 / 50 = 0.6 rounds to 1, so the result
                    // is 1050 µs and the box shows 1.05.
                    localNeighboursUs = ((localNeighboursUs / tick) * tick) + (long)Math.Round((double)(localNeighboursUs % tick) / tick, MidpointRounding.AwayFromZero) * tick;
                    // Cleared while the adjusted value is written back, so the ValueChanged raised
                    // by that assignment does not run this conversion and store the value a second
                    // time.
                    parametersFromGUI = false;

                    // The ValueChanged raised here finds the flag cleared and returns at once.
                    upDownQTDiffNeighbours.Value = (decimal)(localNeighboursUs * 0.001);
                    parametersFromGUI = true;
                }

                // Inverse of the conversion in SetParameters: the time in µs is halved and divided
                // by Tick to give the stored count. Example with Tick 50: 1050 µs / 2 / 50 = 10.5,
                // which rounds away from zero to 11.
                double diffNeighboursValue = localNeighboursUs;
                diffNeighboursValue /= 2;
                diffNeighboursValue /= control.Settings.DataSource.Tick;
                diffNeighboursValue = Math.Round(diffNeighboursValue, MidpointRounding.AwayFromZero);

                // Every recording gets the same count.
                foreach (int id in propAnalyze.GetRecordingIDs())
                {
                    propAnalyze.GetRecording(id).TDetectorDiffNeighbours = (int)diffNeighboursValue;
                }

            }
        }

        /// <summary>
        /// The selected enum value is written to every recording.
        /// </summary>
        private void OnComboBoxQTDetectionTargetSelectedIndexChanged(object sender, EventArgs e)
        {
            if (parametersFromGUI)
            {
                foreach (int id in propAnalyze.GetRecordingIDs())
                {
                    propAnalyze.GetRecording(id).TDetectorDetectionMode = (enTDetectionTarget)((ComboBox)sender).SelectedItem;
                }
            }
        }

        /// <summary>
        /// Closing goes through OnClosing, so Close does nothing while analysis runs; the button is
        /// disabled then anyway.
        /// </summary>
        private void OnButtonCloseClick(object sender, EventArgs e)
        {
            // OnClosing detaches the handlers, so events raised by control no longer reach this
            // form.
            Close();
        }

        /// <summary>
        /// Each click either starts or stops the task, depending on analyzing.
        /// </summary>
        private void OnButtonStartStopClick(object sender, EventArgs e)
        {
            if (analyzing)
            {
                // Stop only sends the command; the controls are reset when the Finished state of
                // the task arrives.
                control.Command(Control.enTask.ReAnalyze, Control.enCommand.Stop);
            }
            else
            {
                // Set before the command is sent, so progress packets are shown from the first one
                // and OnClosing already refuses to close; the Close button and the control box are
                // disabled as well.
                analyzing = true;
                Enable(false);
                buttonClose.Enabled = false;
                ControlBox = false;

                // Progress, the recording label and the final reset arrive later through the
                // dispatcher and control events.
                control.Command(Control.enTask.ReAnalyze, Control.enCommand.Start);
            }

        }

        /// <summary>
        /// Covers the Close button, the title bar and any other close request in one place.
        /// </summary>
        protected override void OnClosing(CancelEventArgs e)
        {
            // The form cannot close while re-analysis runs; once it closes, however it was closed,
            // events raised by control no longer reach it.
            e.Cancel = analyzing;
            base.OnClosing(e);
            if (!e.Cancel)
                UnSubscribe();
        }

        /// <summary>
        /// Releases the designer container before the base form disposes its controls.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Designer layout. Click handlers of both check boxes, Close and Start/Stop are wired
        /// here; all other handlers are attached in Initialize.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DlgAnalyze));
            this.panel1 = new System.Windows.Forms.Panel();
            this.tabControl = new System.Windows.Forms.TabControl();
            this.tabPageHBDetection = new System.Windows.Forms.TabPage();
            this.comboBoxQTDetectionTarget = new System.Windows.Forms.ComboBox();
            this.label10 = new System.Windows.Forms.Label();
            this.comboBoxDetectionDeadTime = new System.Windows.Forms.ComboBox();
            this.label7 = new System.Windows.Forms.Label();
            this.comboBoxMinMaxSearch = new System.Windows.Forms.ComboBox();
            this.comboBoxMinMaxType = new System.Windows.Forms.ComboBox();
            this.label6 = new System.Windows.Forms.Label();
            this.label5 = new System.Windows.Forms.Label();
            this.comboBoxTimeStampType = new System.Windows.Forms.ComboBox();
            this.label4 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.comboBoxStdDev = new System.Windows.Forms.ComboBox();
            this.radioButtonSignalDependent = new System.Windows.Forms.RadioButton();
            this.comboBoxFixedThreshold = new System.Windows.Forms.ComboBox();
            this.radioButtonFixedAmplitude = new System.Windows.Forms.RadioButton();
            this.comboBoxMaxRiseTime = new System.Windows.Forms.ComboBox();
            this.comboBoxMinRiseTime = new System.Windows.Forms.ComboBox();
            this.label3 = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            this.tabPageHBAverager = new System.Windows.Forms.TabPage();
            this.upDownAveragerPostInterval = new CardioPlots.NumericUpDownUnit();
            this.checkBoxAveragingOn = new System.Windows.Forms.CheckBox();
            this.buttonAveragerApplyToAll = new System.Windows.Forms.Button();
            this.upDownAveragerPreInterval = new CardioPlots.NumericUpDownUnit();
            this.label21 = new System.Windows.Forms.Label();
            this.comboBoxAveragerRecordingID = new System.Windows.Forms.ComboBox();
            this.label18 = new System.Windows.Forms.Label();
            this.label17 = new System.Windows.Forms.Label();
            this.tabPage2D = new System.Windows.Forms.TabPage();
            this.upDown2DPropagationTime = new CardioPlots.NumericUpDownUnit();
            this.upDown2DMinClusterChannels = new System.Windows.Forms.NumericUpDown();
            this.label9 = new System.Windows.Forms.Label();
            this.label8 = new System.Windows.Forms.Label();
            this.tabPageQT = new System.Windows.Forms.TabPage();
            this.checkBoxQTOn = new System.Windows.Forms.CheckBox();
            this.label14 = new System.Windows.Forms.Label();
            this.labelSerachStart = new System.Windows.Forms.Label();
            this.upDownQTSearchStart = new CardioPlots.NumericUpDownUnit();
            this.upDownQTDiffNeighbours = new CardioPlots.NumericUpDownUnit();
            this.buttonClose = new System.Windows.Forms.Button();
            this.buttonStartStop = new System.Windows.Forms.Button();
            this.progressBarAnalyze = new System.Windows.Forms.ProgressBar();
            this.labelRecording = new System.Windows.Forms.Label();
            this.panel1.SuspendLayout();
            this.tabControl.SuspendLayout();
            this.tabPageHBDetection.SuspendLayout();
            this.tabPageHBAverager.SuspendLayout();
            this.tabPage2D.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.upDown2DMinClusterChannels)).BeginInit();
            this.tabPageQT.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.upDownAveragerPostInterval)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.upDownAveragerPreInterval)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.upDown2DPropagationTime)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.upDownQTSearchStart)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.upDownQTDiffNeighbours)).BeginInit();
            this.SuspendLayout();
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.tabControl);
            this.panel1.Location = new System.Drawing.Point(12, 12);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(270, 282);
            this.panel1.TabIndex = 0;
            // 
            // tabControl
            // 
            this.tabControl.Controls.Add(this.tabPageHBDetection);
            this.tabControl.Controls.Add(this.tabPageHBAverager);
            this.tabControl.Controls.Add(this.tabPage2D);
            this.tabControl.Controls.Add(this.tabPageQT);
            this.tabControl.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tabControl.Location = new System.Drawing.Point(0, 0);
            this.tabControl.Name = "tabControl";
            this.tabControl.SelectedIndex = 0;
            this.tabControl.Size = new System.Drawing.Size(270, 282);
            this.tabControl.TabIndex = 0;
            // 
            // tabPageHBDetection
            // 
            this.tabPageHBDetection.Controls.Add(this.comboBoxDetectionDeadTime);
            this.tabPageHBDetection.Controls.Add(this.label7);
            this.tabPageHBDetection.Controls.Add(this.comboBoxMinMaxSearch);
            this.tabPageHBDetection.Controls.Add(this.comboBoxMinMaxType);
            this.tabPageHBDetection.Controls.Add(this.label6);
            this.tabPageHBDetection.Controls.Add(this.label5);
            this.tabPageHBDetection.Controls.Add(this.comboBoxTimeStampType);
            this.tabPageHBDetection.Controls.Add(this.label4);
            this.tabPageHBDetection.Controls.Add(this.label2);
            this.tabPageHBDetection.Controls.Add(this.comboBoxStdDev);
            this.tabPageHBDetection.Controls.Add(this.radioButtonSignalDependent);
            this.tabPageHBDetection.Controls.Add(this.comboBoxFixedThreshold);
            this.tabPageHBDetection.Controls.Add(this.radioButtonFixedAmplitude);
            this.tabPageHBDetection.Controls.Add(this.comboBoxMaxRiseTime);
            this.tabPageHBDetection.Controls.Add(this.comboBoxMinRiseTime);
            this.tabPageHBDetection.Controls.Add(this.label3);
            this.tabPageHBDetection.Controls.Add(this.label1);
            this.tabPageHBDetection.Location = new System.Drawing.Point(4, 22);
            this.tabPageHBDetection.Name = "tabPageHBDetection";
            this.tabPageHBDetection.Padding = new System.Windows.Forms.Padding(3);
            this.tabPageHBDetection.Size = new System.Drawing.Size(262, 256);
            this.tabPageHBDetection.TabIndex = 0;
            this.tabPageHBDetection.Text = "HB Detection";
            this.tabPageHBDetection.UseVisualStyleBackColor = true;
            // 
            // comboBoxQTDetectionTarget
            // 
            this.comboBoxQTDetectionTarget.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.comboBoxQTDetectionTarget.FormattingEnabled = true;
            this.comboBoxQTDetectionTarget.Location = new System.Drawing.Point(130, 95);
            this.comboBoxQTDetectionTarget.Name = "comboBoxQTDetectionTarget";
            this.comboBoxQTDetectionTarget.Size = new System.Drawing.Size(112, 21);
            this.comboBoxQTDetectionTarget.TabIndex = 28;
            this.comboBoxQTDetectionTarget.Visible = false;
            // 
            // label10
            // 
            this.label10.AutoSize = true;
            this.label10.Location = new System.Drawing.Point(15, 99);
            this.label10.Name = "label10";
            this.label10.Size = new System.Drawing.Size(87, 13);
            this.label10.TabIndex = 27;
            this.label10.Text = "Detection Target";
            this.label10.Visible = false;
            // 
            // comboBoxDetectionDeadTime
            // 
            this.comboBoxDetectionDeadTime.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxDetectionDeadTime.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.comboBoxDetectionDeadTime.FormattingEnabled = true;
            this.comboBoxDetectionDeadTime.Location = new System.Drawing.Point(134, 143);
            this.comboBoxDetectionDeadTime.Name = "comboBoxDetectionDeadTime";
            this.comboBoxDetectionDeadTime.Size = new System.Drawing.Size(85, 21);
            this.comboBoxDetectionDeadTime.TabIndex = 4;
            // 
            // label7
            // 
            this.label7.AutoSize = true;
            this.label7.Location = new System.Drawing.Point(15, 147);
            this.label7.Name = "label7";
            this.label7.Size = new System.Drawing.Size(101, 13);
            this.label7.TabIndex = 14;
            this.label7.Text = "Detection Deadtime";
            // 
            // comboBoxMinMaxSearch
            // 
            this.comboBoxMinMaxSearch.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxMinMaxSearch.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.comboBoxMinMaxSearch.FormattingEnabled = true;
            this.comboBoxMinMaxSearch.Location = new System.Drawing.Point(134, 197);
            this.comboBoxMinMaxSearch.Name = "comboBoxMinMaxSearch";
            this.comboBoxMinMaxSearch.Size = new System.Drawing.Size(85, 21);
            this.comboBoxMinMaxSearch.TabIndex = 6;
            // 
            // comboBoxMinMaxType
            // 
            this.comboBoxMinMaxType.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxMinMaxType.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.comboBoxMinMaxType.FormattingEnabled = true;
            this.comboBoxMinMaxType.Location = new System.Drawing.Point(134, 170);
            this.comboBoxMinMaxType.Name = "comboBoxMinMaxType";
            this.comboBoxMinMaxType.Size = new System.Drawing.Size(85, 21);
            this.comboBoxMinMaxType.TabIndex = 5;
            // 
            // label6
            // 
            this.label6.AutoSize = true;
            this.label6.Location = new System.Drawing.Point(15, 174);
            this.label6.Name = "label6";
            this.label6.Size = new System.Drawing.Size(76, 13);
            this.label6.TabIndex = 13;
            this.label6.Text = "Min/Max Type";
            // 
            // label5
            // 
            this.label5.AutoSize = true;
            this.label5.Location = new System.Drawing.Point(15, 201);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(86, 13);
            this.label5.TabIndex = 12;
            this.label5.Text = "Min/Max Search";
            // 
            // comboBoxTimeStampType
            // 
            this.comboBoxTimeStampType.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxTimeStampType.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.comboBoxTimeStampType.FormattingEnabled = true;
            this.comboBoxTimeStampType.Location = new System.Drawing.Point(134, 224);
            this.comboBoxTimeStampType.Name = "comboBoxTimeStampType";
            this.comboBoxTimeStampType.Size = new System.Drawing.Size(85, 21);
            this.comboBoxTimeStampType.TabIndex = 7;
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Location = new System.Drawing.Point(15, 228);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(76, 13);
            this.label4.TabIndex = 10;
            this.label4.Text = "HB Timestamp";
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(220, 98);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(43, 13);
            this.label2.TabIndex = 9;
            this.label2.Text = "StdDev";
            // 
            // comboBoxStdDev
            // 
            this.comboBoxStdDev.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxStdDev.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.comboBoxStdDev.FormattingEnabled = true;
            this.comboBoxStdDev.Location = new System.Drawing.Point(134, 94);
            this.comboBoxStdDev.Name = "comboBoxStdDev";
            this.comboBoxStdDev.Size = new System.Drawing.Size(85, 21);
            this.comboBoxStdDev.TabIndex = 3;
            // 
            // radioButtonSignalDependent
            // 
            this.radioButtonSignalDependent.AutoCheck = false;
            this.radioButtonSignalDependent.AutoSize = true;
            this.radioButtonSignalDependent.Location = new System.Drawing.Point(15, 96);
            this.radioButtonSignalDependent.Name = "radioButtonSignalDependent";
            this.radioButtonSignalDependent.Size = new System.Drawing.Size(110, 17);
            this.radioButtonSignalDependent.TabIndex = 3;
            this.radioButtonSignalDependent.Text = "Signal Dependent";
            this.radioButtonSignalDependent.UseVisualStyleBackColor = true;
            // 
            // comboBoxFixedThreshold
            // 
            this.comboBoxFixedThreshold.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxFixedThreshold.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.comboBoxFixedThreshold.FormattingEnabled = true;
            this.comboBoxFixedThreshold.Location = new System.Drawing.Point(134, 67);
            this.comboBoxFixedThreshold.Name = "comboBoxFixedThreshold";
            this.comboBoxFixedThreshold.Size = new System.Drawing.Size(85, 21);
            this.comboBoxFixedThreshold.TabIndex = 2;
            // 
            // radioButtonFixedAmplitude
            // 
            this.radioButtonFixedAmplitude.AutoCheck = false;
            this.radioButtonFixedAmplitude.AutoSize = true;
            this.radioButtonFixedAmplitude.Location = new System.Drawing.Point(15, 69);
            this.radioButtonFixedAmplitude.Name = "radioButtonFixedAmplitude";
            this.radioButtonFixedAmplitude.Size = new System.Drawing.Size(99, 17);
            this.radioButtonFixedAmplitude.TabIndex = 2;
            this.radioButtonFixedAmplitude.Text = "Fixed Amplitude";
            this.radioButtonFixedAmplitude.UseVisualStyleBackColor = true;
            // 
            // comboBoxMaxRiseTime
            // 
            this.comboBoxMaxRiseTime.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxMaxRiseTime.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.comboBoxMaxRiseTime.FormattingEnabled = true;
            this.comboBoxMaxRiseTime.Location = new System.Drawing.Point(134, 40);
            this.comboBoxMaxRiseTime.Name = "comboBoxMaxRiseTime";
            this.comboBoxMaxRiseTime.Size = new System.Drawing.Size(85, 21);
            this.comboBoxMaxRiseTime.TabIndex = 1;
            // 
            // comboBoxMinRiseTime
            // 
            this.comboBoxMinRiseTime.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxMinRiseTime.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.comboBoxMinRiseTime.FormattingEnabled = true;
            this.comboBoxMinRiseTime.Location = new System.Drawing.Point(134, 13);
            this.comboBoxMinRiseTime.Name = "comboBoxMinRiseTime";
            this.comboBoxMinRiseTime.Size = new System.Drawing.Size(85, 21);
            this.comboBoxMinRiseTime.TabIndex = 0;
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(15, 44);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(101, 13);
            this.label3.TabIndex = 2;
            this.label3.Text = "Maximum Rise Time";
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(15, 17);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(98, 13);
            this.label1.TabIndex = 0;
            this.label1.Text = "Minimum Rise Time";
            // 
            // tabPageHBAverager
            // 
            this.tabPageHBAverager.Controls.Add(this.checkBoxAveragingOn);
            this.tabPageHBAverager.Controls.Add(this.buttonAveragerApplyToAll);
            this.tabPageHBAverager.Controls.Add(this.label21);
            this.tabPageHBAverager.Controls.Add(this.comboBoxAveragerRecordingID);
            this.tabPageHBAverager.Controls.Add(this.label18);
            this.tabPageHBAverager.Controls.Add(this.label17);
            this.tabPageHBAverager.Controls.Add(this.upDownAveragerPostInterval);
            this.tabPageHBAverager.Controls.Add(this.upDownAveragerPreInterval);
            this.tabPageHBAverager.Location = new System.Drawing.Point(4, 22);
            this.tabPageHBAverager.Name = "tabPageHBAverager";
            this.tabPageHBAverager.Size = new System.Drawing.Size(262, 256);
            this.tabPageHBAverager.TabIndex = 2;
            this.tabPageHBAverager.Text = "HB Averager";
            this.tabPageHBAverager.UseVisualStyleBackColor = true;
            // 
            // upDownAveragerPostInterval
            // 
            this.upDownAveragerPostInterval.Location = new System.Drawing.Point(130, 94);
            this.upDownAveragerPostInterval.Name = "upDownAveragerPostInterval";
            this.upDownAveragerPostInterval.Size = new System.Drawing.Size(112, 20);
            this.upDownAveragerPostInterval.TabIndex = 3;
            this.upDownAveragerPostInterval.Unit = "";
            // 
            // checkBoxAveragingOn
            // 
            this.checkBoxAveragingOn.AutoSize = true;
            this.checkBoxAveragingOn.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.checkBoxAveragingOn.Location = new System.Drawing.Point(18, 16);
            this.checkBoxAveragingOn.Name = "checkBoxAveragingOn";
            this.checkBoxAveragingOn.Size = new System.Drawing.Size(37, 17);
            this.checkBoxAveragingOn.TabIndex = 0;
            this.checkBoxAveragingOn.Text = "On";
            this.checkBoxAveragingOn.UseVisualStyleBackColor = true;
            this.checkBoxAveragingOn.Click += OnHBAverageOn;
            // 
            // buttonAveragerApplyToAll
            // 
            this.buttonAveragerApplyToAll.Location = new System.Drawing.Point(130, 122);
            this.buttonAveragerApplyToAll.Name = "buttonAveragerApplyToAll";
            this.buttonAveragerApplyToAll.Size = new System.Drawing.Size(80, 37);
            this.buttonAveragerApplyToAll.TabIndex = 4;
            this.buttonAveragerApplyToAll.Text = "Apply to all Recordings";
            this.buttonAveragerApplyToAll.UseVisualStyleBackColor = true;
            // 
            // upDownAveragerPreInterval
            // 
            this.upDownAveragerPreInterval.Location = new System.Drawing.Point(130, 67);
            this.upDownAveragerPreInterval.Name = "upDownAveragerPreInterval";
            this.upDownAveragerPreInterval.Size = new System.Drawing.Size(112, 20);
            this.upDownAveragerPreInterval.TabIndex = 2;
            this.upDownAveragerPreInterval.Unit = "";
            // 
            // label21
            // 
            this.label21.AutoSize = true;
            this.label21.Location = new System.Drawing.Point(15, 43);
            this.label21.Name = "label21";
            this.label21.Size = new System.Drawing.Size(56, 13);
            this.label21.TabIndex = 17;
            this.label21.Text = "Recording";
            // 
            // comboBoxAveragerRecordingID
            // 
            this.comboBoxAveragerRecordingID.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.comboBoxAveragerRecordingID.FormattingEnabled = true;
            this.comboBoxAveragerRecordingID.Location = new System.Drawing.Point(130, 39);
            this.comboBoxAveragerRecordingID.Name = "comboBoxAveragerRecordingID";
            this.comboBoxAveragerRecordingID.Size = new System.Drawing.Size(112, 21);
            this.comboBoxAveragerRecordingID.TabIndex = 1;
            // 
            // label18
            // 
            this.label18.AutoSize = true;
            this.label18.Location = new System.Drawing.Point(15, 97);
            this.label18.Name = "label18";
            this.label18.Size = new System.Drawing.Size(84, 13);
            this.label18.TabIndex = 14;
            this.label18.Text = "Post HB Interval";
            // 
            // label17
            // 
            this.label17.AutoSize = true;
            this.label17.Location = new System.Drawing.Point(15, 70);
            this.label17.Name = "label17";
            this.label17.Size = new System.Drawing.Size(79, 13);
            this.label17.TabIndex = 12;
            this.label17.Text = "Pre HB Interval";
            // 
            // tabPage2D
            // 
            this.tabPage2D.Controls.Add(this.upDown2DMinClusterChannels);
            this.tabPage2D.Controls.Add(this.label9);
            this.tabPage2D.Controls.Add(this.label8);
            this.tabPage2D.Controls.Add(this.upDown2DPropagationTime);
            this.tabPage2D.Location = new System.Drawing.Point(4, 22);
            this.tabPage2D.Name = "tabPage2D";
            this.tabPage2D.Padding = new System.Windows.Forms.Padding(3);
            this.tabPage2D.Size = new System.Drawing.Size(262, 256);
            this.tabPage2D.TabIndex = 1;
            this.tabPage2D.Text = "2D";
            this.tabPage2D.UseVisualStyleBackColor = true;
            // 
            // upDown2DPropagationTime
            // 
            this.upDown2DPropagationTime.Location = new System.Drawing.Point(144, 40);
            this.upDown2DPropagationTime.Maximum = new decimal(new int[] {
            500,
            0,
            0,
            0});
            this.upDown2DPropagationTime.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.upDown2DPropagationTime.Name = "upDown2DPropagationTime";
            this.upDown2DPropagationTime.Size = new System.Drawing.Size(97, 20);
            this.upDown2DPropagationTime.TabIndex = 1;
            this.upDown2DPropagationTime.Unit = null;
            this.upDown2DPropagationTime.Value = new decimal(new int[] {
            1,
            0,
            0,
            0});
            // 
            // upDown2DMinClusterChannels
            // 
            this.upDown2DMinClusterChannels.Location = new System.Drawing.Point(144, 13);
            this.upDown2DMinClusterChannels.Name = "upDown2DMinClusterChannels";
            this.upDown2DMinClusterChannels.Size = new System.Drawing.Size(97, 20);
            this.upDown2DMinClusterChannels.TabIndex = 0;
            // 
            // label9
            // 
            this.label9.AutoSize = true;
            this.label9.Location = new System.Drawing.Point(15, 16);
            this.label9.Name = "label9";
            this.label9.Size = new System.Drawing.Size(106, 13);
            this.label9.TabIndex = 2;
            this.label9.Text = "Min Cluster Channels";
            // 
            // label8
            // 
            this.label8.AutoSize = true;
            this.label8.Location = new System.Drawing.Point(15, 43);
            this.label8.Name = "label8";
            this.label8.Size = new System.Drawing.Size(113, 13);
            this.label8.TabIndex = 0;
            this.label8.Text = "Max Propagation Time";
            // 
            // tabPageQT
            // 
            this.tabPageQT.Controls.Add(this.comboBoxQTDetectionTarget);
            this.tabPageQT.Controls.Add(this.label10);
            this.tabPageQT.Controls.Add(this.checkBoxQTOn);
            this.tabPageQT.Controls.Add(this.label14);
            this.tabPageQT.Controls.Add(this.labelSerachStart);
            this.tabPageQT.Controls.Add(this.upDownQTSearchStart);
            this.tabPageQT.Controls.Add(this.upDownQTDiffNeighbours);
            this.tabPageQT.Location = new System.Drawing.Point(4, 22);
            this.tabPageQT.Name = "tabPageQT";
            this.tabPageQT.Size = new System.Drawing.Size(262, 256);
            this.tabPageQT.TabIndex = 3;
            this.tabPageQT.Text = "QT";
            this.tabPageQT.UseVisualStyleBackColor = true;
            // 
            // checkBoxQTOn
            // 
            this.checkBoxQTOn.AutoSize = true;
            this.checkBoxQTOn.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.checkBoxQTOn.Location = new System.Drawing.Point(18, 16);
            this.checkBoxQTOn.Name = "checkBoxQTOn";
            this.checkBoxQTOn.Size = new System.Drawing.Size(37, 17);
            this.checkBoxQTOn.TabIndex = 0;
            this.checkBoxQTOn.Text = "On";
            this.checkBoxQTOn.UseVisualStyleBackColor = true;
            this.checkBoxQTOn.Click += new System.EventHandler(this.OnQTOn);
            // 
            // label14
            // 
            this.label14.AutoSize = true;
            this.label14.Location = new System.Drawing.Point(15, 70);
            this.label14.Name = "label14";
            this.label14.Size = new System.Drawing.Size(89, 13);
            this.label14.TabIndex = 26;
            this.label14.Text = "Slope Calculation";
            // 
            // labelSerachStart
            // 
            this.labelSerachStart.AutoSize = true;
            this.labelSerachStart.Location = new System.Drawing.Point(15, 43);
            this.labelSerachStart.Name = "labelSerachStart";
            this.labelSerachStart.Size = new System.Drawing.Size(101, 13);
            this.labelSerachStart.TabIndex = 22;
            this.labelSerachStart.Text = "Detection Deadtime";
            // 
            // upDownQTSearchStart
            // 
            this.upDownQTSearchStart.Location = new System.Drawing.Point(130, 40);
            this.upDownQTSearchStart.Maximum = new decimal(new int[] {
            500,
            0,
            0,
            0});
            this.upDownQTSearchStart.Name = "upDownQTSearchStart";
            this.upDownQTSearchStart.Size = new System.Drawing.Size(112, 20);
            this.upDownQTSearchStart.TabIndex = 1;
            this.upDownQTSearchStart.Unit = null;
            this.upDownQTSearchStart.Value = new decimal(new int[] {
            1,
            0,
            0,
            0});
            // 
            // upDownQTDiffNeighbours
            // 
            this.upDownQTDiffNeighbours.DecimalPlaces = 1;
            this.upDownQTDiffNeighbours.Location = new System.Drawing.Point(130, 67);
            this.upDownQTDiffNeighbours.Maximum = new decimal(new int[] {
            1000,
            0,
            0,
            0});            
            this.upDownQTDiffNeighbours.Name = "upDownQTDiffNeighbours";
            this.upDownQTDiffNeighbours.Size = new System.Drawing.Size(112, 20);
            this.upDownQTDiffNeighbours.TabIndex = 4;
            this.upDownQTDiffNeighbours.Unit = "";
            // 
            // buttonClose
            // 
            this.buttonClose.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.buttonClose.Location = new System.Drawing.Point(104, 334);
            this.buttonClose.Name = "buttonClose";
            this.buttonClose.Size = new System.Drawing.Size(55, 23);
            this.buttonClose.TabIndex = 1;
            this.buttonClose.Text = "Close";
            this.buttonClose.UseVisualStyleBackColor = true;
            this.buttonClose.Click += new System.EventHandler(this.OnButtonCloseClick);
            // 
            // buttonStartStop
            // 
            this.buttonStartStop.BackgroundImage = global::Cardio2DPlus.Properties.Resources.ToolbarPlay;
            this.buttonStartStop.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Center;
            this.buttonStartStop.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.buttonStartStop.Location = new System.Drawing.Point(165, 334);
            this.buttonStartStop.Name = "buttonStartStop";
            this.buttonStartStop.Size = new System.Drawing.Size(26, 23);
            this.buttonStartStop.TabIndex = 2;
            this.buttonStartStop.UseVisualStyleBackColor = true;
            this.buttonStartStop.Click += new System.EventHandler(this.OnButtonStartStopClick);
            // 
            // progressBarAnalyze
            // 
            this.progressBarAnalyze.Location = new System.Drawing.Point(104, 301);
            this.progressBarAnalyze.Name = "progressBarAnalyze";
            this.progressBarAnalyze.Size = new System.Drawing.Size(174, 23);
            this.progressBarAnalyze.Step = 1;
            this.progressBarAnalyze.TabIndex = 3;
            // 
            // labelRecording
            // 
            this.labelRecording.AutoSize = true;
            this.labelRecording.Location = new System.Drawing.Point(13, 305);
            this.labelRecording.Name = "labelRecording";
            this.labelRecording.Size = new System.Drawing.Size(56, 13);
            this.labelRecording.TabIndex = 4;
            this.labelRecording.Text = "Recording";
            // 
            // DlgAnalyze
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoSize = true;
            this.ClientSize = new System.Drawing.Size(294, 372);
            this.Controls.Add(this.labelRecording);
            this.Controls.Add(this.progressBarAnalyze);
            this.Controls.Add(this.buttonStartStop);
            this.Controls.Add(this.buttonClose);
            this.Controls.Add(this.panel1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "DlgAnalyze";
            this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
            this.Text = "Analyze";
            this.TopMost = true;
            this.panel1.ResumeLayout(false);
            this.tabControl.ResumeLayout(false);
            this.tabPageHBDetection.ResumeLayout(false);
            this.tabPageHBDetection.PerformLayout();
            this.tabPageHBAverager.ResumeLayout(false);
            this.tabPageHBAverager.PerformLayout();
            this.tabPage2D.ResumeLayout(false);
            this.tabPage2D.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.upDown2DMinClusterChannels)).EndInit();
            this.tabPageQT.ResumeLayout(false);
            this.tabPageQT.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.upDownAveragerPostInterval)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.upDownAveragerPreInterval)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.upDown2DPropagationTime)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.upDownQTSearchStart)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.upDownQTDiffNeighbours)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion


    }
}
