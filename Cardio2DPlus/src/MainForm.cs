/*
 * Main window that shows multi-channel electrode recordings and their analysis results on five
 * tabs, and forwards user commands to one Control object. The constructor builds every plot panel,
 * sizes them from the settings, then subscribes to Control, its settings, the map and movie
 * creators and the analyzer. Those events may arrive off the UI thread, so each handler re-enters
 * itself through Invoke. OnControlEvtState drives the workflow: a task's Running state clears or
 * locks displays, and Finished refills them from dispatcher data and analyzer results. The
 * displayed recording, channel and NaPeak2D index are fields shared by SwitchRecording,
 * SwitchChannel and the plot handlers, and newResults with enableMenu decide the File menu state.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace Cardio2DPlus
{
    /// <summary>
    /// MainForm of Cardio2D+.
    /// </summary>
    class MainForm : Form
    {
        /// <summary>
        /// All data, settings and tasks are reached through control; the form displays them and
        /// forwards commands.
        /// </summary>
        private Control control = null;
        /// <summary>
        /// Each plot below is a pair: a property object holding axis, padding and cursor settings,
        /// and a panel built from it in DisplaysInit. Several handlers later read or change values
        /// through the property object rather than the panel: the ROI bounds in RawDataROIX1/X2,
        /// the detection window width in LoadDataPanelTabHBRawData, and the Y unit factors in the
        /// parameter selection handlers. The MEA control pair is the channel picker; its clicks
        /// drive SwitchChannel and the per-channel processing settings.
        /// </summary>
        private CardioPlots.MEA.PropertyPanelMEAControl propMEAControl = null;
        private CardioPlots.MEA.PanelMEAControl panelMEAControl = null;
        /// <summary>
        /// Recording list in the left column. Its EvtRecording runs
        /// OnPanelRecordingControlEvtRecording, which switches the displayed recording. Wherever
        /// this form selects a recording in it by code, Notify is set to false before
        /// SetSelectedRecording and back to true afterwards. Its file names and ExperimentInfo are
        /// set from OnControlEvtState and the save handler.
        /// </summary>
        private PanelRecordingControlWithTable panelRecordingControl = null;
        /// <summary>
        /// Analysis dialog. Once OnDlgAnalyzeFormClosed has run, the field holds a disposed object,
        /// so every use outside the open and close handlers sits behind a check of dlgAnalyzeOpen.
        /// </summary>
        private DlgAnalyze dlgAnalyze = null;
        /// <summary>
        /// Export dialog, handled like dlgAnalyze through dlgExportOpen. Both dialogs are closed
        /// before a raw data or result file is opened from the File menu.
        /// </summary>
        private DlgResultExport dlgExport = null;

        /// <summary>
        /// Full-length trace of the displayed channel on the field potential tab. Its interval
        /// cursor is the ROI: the cursor handler snaps both bounds to ticks and starts
        /// UpdateRawDataROI, whose Finished branch loads the ROI into the MEA grid and the zoomed
        /// plot.
        /// </summary>
        private CardioPlots.IOPlot.PropertyPlotRawData propTabFPRawDataTrace = null;
        private CardioPlots.IOPlot.RawDataROI panelTabFPRawDataTrace = null;
        /// <summary>
        /// Grid of all MEA channels over the ROI on the field potential tab. A channel click adds
        /// or removes that channel's trace in the zoomed plot. Its X range becomes the ROI when
        /// UpdateRawDataROI finishes.
        /// </summary>
        private CardioPlots.MEA.PropertyPanelRawData propTabFPMEARawData = null;
        private CardioPlots.MEA.PanelRawData panelTabFPMEARawData = null;
        /// <summary>
        /// Zoomed ROI plot. Its cursor sets MapFieldPotential.SnapshotTimeStamp, its interval
        /// cursor sets the field potential movie range, and its control events start, pause, resume
        /// and stop that movie. A trace exists only for a channel clicked in the MEA grid.
        /// </summary>
        private CardioPlots.IOPlot.PropertyPlotRawData propTabFPZoomedRawData = null;
        private CardioPlots.IOPlot.RawDataROIZoom panelTabFPZoomedRawData = null;
        /// <summary>
        /// Field potential colour map, filled by the EvtNewMap and EvtNewLegend events of
        /// MapCreatorFP. Its buttons open the map creator dialog and the movie recorder.
        /// </summary>
        private CardioPlots.MEA.PropertyPanelColorMap propTabFPColorMap = null;
        private CardioPlots.MEA.PanelColorMap panelTabFPColorMap = null;
        
        /// <summary>
        /// One trace per recording for the displayed channel. The user picks recordings and
        /// cut-outs here, and both handlers wired in DisplaysInit write the choice straight into
        /// control.Settings.Analyze.
        /// </summary>
        private CardioPlots.IOPlot.RecordingsPlotWithSelection panelTabROESelection = null;

        /// <summary>
        /// NaPeaks plot for the displayed recording and channel. Next, Previous and Play step
        /// displayNaPeak2DIndex, and a mouse click requests a propagation snapshot at the clicked
        /// time. The propagation map creator moves its progress indicator with each new map.
        /// </summary>
        private CardioPlots.IOPlot.PropertyPlotRawData propTabHBNaPeaks = null;
        private CardioPlots.IOPlot.RawDataNaPeaks panelTabHBNaPeaks = null;
        /// <summary>
        /// Channel shown in the single-channel plots. It is 0 until a load sets the top-left
        /// recorded channel. Raw data reads, NaPeaks lookups, the recording overlay and every QT
        /// computation use this value, so it must be a key of control.Settings.MEA.Channels.
        /// </summary>
        private int displaySingleChID = 0;
        /// <summary>
        /// Index of the NaPeak2D event shown on the latency map for the displayed recording. It
        /// goes back to 0 on each file load, recording switch and channel switch. Next only
        /// increments while it is below GetNaPeak2DCount - 1, playback wraps to 0, and Previous
        /// stops at 0.
        /// </summary>
        private int displayNaPeak2DIndex = 0;

        /// <summary>
        /// Latency colour map with one clickable patch per recorded electrode. Its selection mode
        /// follows the propagation path: Select with the stored path electrodes for Complete,
        /// SelectOnlyOne with an empty selection otherwise. Entering a patch loads that electrode's
        /// raw data and leaving it removes the trace.
        /// </summary>
        private CardioPlots.MEA.PropertyPanelColorMap propTabHBLatencyColorMap = null;
        private CardioPlots.MEA.PanelColorMap panelTabHBLatencyColorMap = null;
        /// <summary>
        /// Raw data window around one electrode's detection. Dragging its cursor rewrites the
        /// latencies of the current NaPeak2D event, and its Change command reloads the window for
        /// the electrode in e.ID.
        /// </summary>
        private CardioPlots.IOPlot.PropertyPlotRawData propTabHBRawDataWithDetection = null;
        private CardioPlots.IOPlot.RawDataWithDetection panelTabHBRawDataWithDetection = null;
        /// <summary>
        /// Propagation over time, one trace per recording with the recording ID as trace ID,
        /// showing either latency or velocity as chosen in its parameter list.
        /// </summary>
        private CardioPlots.IOPlot.PropertyPlotOfflineParameter propTabHBPropagation = null;
        private CardioPlots.IOPlot.OfflineParameter panelTabHBPropagation = null;

        /// <summary>
        /// Averager tab: a grid of each channel's mean beat for the displayed recording, an overlay
        /// of chosen channels from that recording, and an overlay of every recording for one
        /// channel.
        /// </summary>
        private CardioPlots.MEA.PropertyPanelRawData propTabAveragerMEARawData = null;
        private CardioPlots.MEA.PanelRawData panelTabAveragerMEARawData = null;
        private CardioPlots.IOPlot.PropertyPlotRawData propTabAveragerChannelOverlay = null;
        private CardioPlots.IOPlot.RawDataAverage panelTabAveragerChannelOverlay = null;
        private CardioPlots.IOPlot.PropertyPlotRawData propTabAveragerRecordingOverlay = null;
        private CardioPlots.IOPlot.RecordingOverlay panelTabAveragerRecordingOverlay = null;

        /// <summary>
        /// QT tab: each recording's mean beat with its T marker, and a dose-response or repetition
        /// plot built from the T time stamps of the selected recordings.
        /// </summary>
        private CardioPlots.IOPlot.RecordingsPlotWithDetection panelTabQTRecordingsPlot = null;
        private CardioPlots.IOPlot.PropertyPlotOfflineParameter propTabQTDoseResponsePlot = null;
        private CardioPlots.IOPlot.OfflineParameter panelTabQTDoseResponsePlot = null;
        
        /// <summary>
        /// System.Timers.Timer: Elapsed fires on a thread-pool thread.
        /// </summary>
        private System.Timers.Timer timerPlayback = new System.Timers.Timer();
        /// <summary>
        /// Stays -1 until a file has been loaded.
        /// </summary>
        private int displayRecordingID = -1;
        /// <summary>
        /// Open flags for the non-modal dialogs. Each is set when its dialog is shown and cleared
        /// in that dialog's FormClosed handler, so a second request only brings the open dialog
        /// forward or does nothing.
        /// </summary>
        private bool dlgAnalyzeOpen = false;
        /// <summary>
        /// The map creator dialogs are not kept in fields, so these two flags are the only record
        /// that one is open.
        /// </summary>
        private bool dlgFPColorMapCratorOpen = false;
        private bool dlgPropagationColorMapCreatorOpen = false;
        private bool dlgExportOpen = false;
        /// <summary>
        /// newResults tracks unsaved analysis changes and drives the Save item. enableMenu is false
        /// while a task has the menu locked.
        /// </summary>
        private bool newResults = false;
        /// <summary>
        /// OpenFile sets it false while running and true for any other state; ReAnalyze sets it
        /// false on Running and true on Finished. UpdateMenuEnabledState is called after each of
        /// these assignments.
        /// </summary>
        private bool enableMenu = true;
        /// <summary>
        /// The member names double as the selectable parameter strings. The handlers compare
        /// SelectedPlotParameter with enParameterType.X.ToString(), so renaming a member changes
        /// both the label and the match.
        /// </summary>
        private enum enParameterType
        {
            RRI = 0,
            HeartRate = 1,
            /// <summary>
            /// Latency and Velocity are the two entries DisplaysInit adds to the propagation plot's
            /// parameter list; OnAnalyzerEvtPath and OnPanelTabHBPropagationEvtControl branch on
            /// them.
            /// </summary>
            Latency = 2,
            Velocity = 3
        };

        #region properties

        /// <summary>
        /// Setting the index neither checks its range nor requests a snapshot.
        /// </summary>
        public int DisplayNaPeak2DIndex
        {
            get { return displayNaPeak2DIndex; }
            set { displayNaPeak2DIndex = value; }
        }

        /// <summary>
        /// Gets or sets the ID of the recording shown in Cardio2D+.
        /// </summary>
        public int DisplayRecordingID
        {
            get { return displayRecordingID; }
            set 
            { 
                // The open analysis dialog is kept on the displayed recording.
                displayRecordingID = value;
                // dlgAnalyze is dereferenced only while dlgAnalyzeOpen is true, because a closed
                // dialog has already been disposed.
                if (dlgAnalyzeOpen)
                {
                    dlgAnalyze.CurrentRecording = value;
                }
            }
        }

        /// <summary>
        /// The setter dereferences panels that DisplaysInit creates, so it can only be used after
        /// Initialize has run in the constructor.
        /// </summary>
        public int DisplaySingleChID
        {
            get { return displaySingleChID; }
            set 
            { 
                // Setting the channel also updates the MEA control, the full trace, the ROE plot
                // and the NaPeaks plot. The ID must be a key of Channels.
                displaySingleChID = value;
                panelMEAControl.ShowChannelDataChID = displaySingleChID;
                // displaySingleChID and the MEA control are changed before the name lookups, so a
                // missing key leaves those two on the new channel while the ROE plot and NaPeaks
                // plot keep the old one.
                panelTabFPRawDataTrace.SetSingleTrace(displaySingleChID, control.Settings.MEA.Channels[displaySingleChID].Name, false, false, false);
                panelTabROESelection.ChannelID = displaySingleChID;
                panelTabHBNaPeaks.SetSingleTrace(displaySingleChID, control.Settings.MEA.Channels[displaySingleChID].Name, false, false, false);
            }
        }

        public PanelRecordingControlWithTable PanelRecordingControl
        {
            get { return panelRecordingControl; }
        }

        /// <summary>
        /// The ROI bounds are stored in the full trace's interval cursor, as time stamps snapped to
        /// ticks by the cursor handler.
        /// </summary>
        public long RawDataROIX1
        {
            get { return propTabFPRawDataTrace.CursorXIntervalTimeStamp1; }
            set { propTabFPRawDataTrace.CursorXIntervalTimeStamp1 = value; }
        }

        public long RawDataROIX2
        {
            get { return propTabFPRawDataTrace.CursorXIntervalTimeStamp2; }
            set { propTabFPRawDataTrace.CursorXIntervalTimeStamp2 = value; }
        }

        #endregion

        public MainForm()
        {
            this.WindowState = FormWindowState.Maximized;

            // control is given the form before the designer controls exist. Initialize places
            // panels into split containers that InitializeComponent creates, so it must follow it.
            control = new Control(this);
            InitializeComponent();
            
            Initialize(control);
            // Handlers are attached to control before control.Subscribe runs, so any event control
            // raises while subscribing already reaches this form.
            Subscribe(control);
            control.Subscribe();

            this.Focus();
            // Called last, after Subscribe has attached the map creators' EvtNewMap and
            // EvtNewLegend handlers, so any map or legend produced by the layout call reaches the
            // colour map panels.
            control.SetMapCreatorLayout();
        }

        /// <summary>
        /// Stops NaPeak2D playback and sets the start/stop button status back to Green.
        /// </summary>
        public void StopPlayBackTimer()
        {
            // DisplaysReset, FinishTasks, SwitchRecording and the NaPeaks Pause command call this,
            // so a display reset, a file open, a re-analysis, a recording switch or a pause each
            // end playback.
            timerPlayback.Stop();
            panelTabHBNaPeaks.SetStartStop(CardioPlots.IOPlot.RawDataNaPeaks.enStartStopButtonStatus.Green);
        }

        /// <summary>
        /// Shows the XML file as a tree: the root element becomes the first node and AddNode fills
        /// in the rest. XmlDocument.Load throws for a missing or malformed file.
        /// </summary>
        public void DisplaySettings(string fileName)
        {
            System.Xml.XmlDocument doc = new System.Xml.XmlDocument();
            doc.Load(fileName);

            this.treeViewSettings.BeginUpdate();
            // The old tree is cleared first, so Nodes[0] below is the new root built from
            // DocumentElement.
            this.treeViewSettings.Nodes.Clear();
            this.treeViewSettings.Nodes.Add(new TreeNode(doc.DocumentElement.Name));

            TreeNode tNode = this.treeViewSettings.Nodes[0];

            // tNode is passed by ref; AddNode only sets Text on it and adds children, and never
            // assigns a different node to it.
            this.AddNode(doc.DocumentElement, ref tNode);
            
            this.treeViewSettings.EndUpdate();
        }

        /// <summary>
        /// Adds one tree node per XML child, recursively. A node without children shows its trimmed
        /// OuterXml instead of its name, so &lt;Tick&gt;100&lt;/Tick&gt; becomes a node Tick with
        /// one child whose text is 100. Attributes are not child nodes and are not shown.
        /// </summary>
        private void AddNode(System.Xml.XmlNode inXmlNode, ref TreeNode inTreeNode)
        {
            if (inXmlNode.HasChildNodes)
            {
                // Every child node type is included, not only elements. The text of
                // <Tick>100</Tick> is an XmlText child, so it first gets a node named #text, and
                // the recursive call then replaces that text with 100.
                foreach (System.Xml.XmlNode child in inXmlNode.ChildNodes)
                {
                    TreeNode item = new TreeNode(child.Name);
                    inTreeNode.Nodes.Add(item);
                    this.AddNode(child, ref item);
                }
            }
            else
            {
                // An element with no children lands here too, so an empty element such as <Empty/>
                // shows its whole trimmed tag text instead of its name.
                inTreeNode.Text = inXmlNode.OuterXml.Trim();
            }
        }

        /// <summary>
        /// Provide new packet with raw data.
        /// </summary>
        /// <param name="packet">The packet with the new raw data.</param>
        public void NewRawData(Branelor.DataStream.RawDataPacket<int> packet)
        {
            // Packets can arrive from a worker thread. Invoke runs this method again on the UI
            // thread and blocks the caller until it finishes.
            if (InvokeRequired)
            {
                // Delegate_NewRawData has this method's signature; Invoke passes the packet on and
                // returns only after the UI-thread call has finished.
                Invoke(new MainForm.Delegate_NewRawData(NewRawData), packet);
                return;
            }

            // Only the chunk for the displayed channel is forwarded; every other channel in the
            // packet is dropped.
            foreach (KeyValuePair<int, Branelor.DataStream.DataChunk<int>> keyValuePair in packet.Data)
            {
                // The comparison runs on the UI thread after the Invoke hop, so it sees the
                // channel as SwitchChannel last set it.
                if (keyValuePair.Value.ID == DisplaySingleChID)
                {
                    panelTabFPRawDataTrace.NewRawDataSegment(keyValuePair.Value.ID, keyValuePair.Value.TimeStamp, keyValuePair.Value.Data);
                }
            }
        }

        private void Initialize(Control control)
        {
            // DisplaysInit creates and lays out the panels once. DisplaysReset only applies the
            // channel layout and scaling from settings, and the Finished branches of file loads
            // call it again.
            this.DisplaysInit(control);
            this.DisplaysReset(control.Settings);
        }

        #region GUI controls

        private void DisplaysInit(Control control)
        {
            // Every panel and property object is created here, before any event can reach a
            // handler; DisplaySingleChID and the handlers use these fields without null checks.
            this.panelRecordingControl = new PanelRecordingControlWithTable();
            this.panelRecordingControl.EvtRecording += new PanelRecordingControlWithTable.RecordingEventHandler(this.OnPanelRecordingControlEvtRecording);

            this.propMEAControl = new CardioPlots.MEA.PropertyPanelMEAControl();
            this.panelMEAControl = new CardioPlots.MEA.PanelMEAControl(this.propMEAControl);
            this.panelMEAControl.ButtonStartPause.Visible = false;
            this.panelMEAControl.EvtShowChannelData += new CardioPlots.MEA.PanelMEAControl.ShowChannelDataEventHandler(this.OnPanelMEAControlEvtShowChannelData);
            this.panelMEAControl.EvtSelectChannel += new CardioPlots.MEA.PanelMEAControl.SelectChannelEventHandler(this.OnPanelMEAControlEvtSelectChannel);
            // The MEA control is disabled again further down together with the recording panel,
            // and OnControlEvtState enables both when a file load finishes.
            this.panelMEAControl.Enabled = false;

            this.propTabFPRawDataTrace = new CardioPlots.IOPlot.PropertyPlotRawData();
            this.propTabFPRawDataTrace.ViewPadding = new Padding(0);
            this.propTabFPRawDataTrace.PlotPadding = new Padding(0);
            this.propTabFPRawDataTrace.PlotAxisXLabel = "";
            this.propTabFPRawDataTrace.PlotAxisYLabel = "";
            this.propTabFPRawDataTrace.XSelection = "30 s";
            this.propTabFPRawDataTrace.CursorXIntervalTimeStamp1 = 0;
            // The ROI starts at 0 to 1000000; ResetTabFPROI restores the same range.
            this.propTabFPRawDataTrace.CursorXIntervalTimeStamp2 = 1000000;
            // The panel is created after its property values are set, so it starts with the 0 to
            // 1000000 ROI and without axis labels.
            this.panelTabFPRawDataTrace = new CardioPlots.IOPlot.RawDataROI(this.propTabFPRawDataTrace);
            // The ROI changes only when the user finishes moving the interval cursor. The handler
            // snaps both bounds to ticks and starts the UpdateRawDataROI task.
            this.panelTabFPRawDataTrace.EvtCursorXIntervalChangedFinished += new CardioPlots.IOPlot.PanelIocomp.CursorXIntervalChangedEventHandler(this.OnPanelTabFpRawDataTraceOnEvtCursorXIntervalChangedFinished);

            this.propTabFPMEARawData = new CardioPlots.MEA.PropertyPanelRawData();
            this.propTabFPMEARawData.ShowYAxisControl = true;
            this.propTabFPMEARawData.ViewPadding = new Padding(30);
            this.panelTabFPMEARawData = new CardioPlots.MEA.PanelRawData(this.propTabFPMEARawData);
            this.panelTabFPMEARawData.EvtChannelClicked += new CardioPlots.MEA.PanelRawData.ChannelClickedEventHandler(this.OnPanelTabFPMEARawDataEvtChannelClicked);
            // Clicks go to OnPanelTabFPMEARawDataEvtChannelClicked, which adds a trace for the
            // clicked channel to the zoomed plot or removes it.
            this.panelTabFPMEARawData.MultibleSelection = true;

            this.propTabFPZoomedRawData = new CardioPlots.IOPlot.PropertyPlotRawData();
            this.propTabFPZoomedRawData.ViewPadding = new Padding(10);
            this.propTabFPZoomedRawData.PlotAxisXMin = 0;
            this.propTabFPZoomedRawData.PlotAxisXSpan = 1000000;
            // The cursor sits in the middle of the 0 to 1000000 view with a 200000-wide interval
            // around it, the values ResetTabFPROI computes again.
            this.propTabFPZoomedRawData.CursorXTimeStamp = 500000;
            this.propTabFPZoomedRawData.CursorXIntervalTimeStamp1 = 400000;
            this.propTabFPZoomedRawData.CursorXIntervalTimeStamp2 = 600000;
            this.panelTabFPZoomedRawData = new CardioPlots.IOPlot.RawDataROIZoom(this.propTabFPZoomedRawData);
            this.panelTabFPZoomedRawData.LimitMinLower = false;
            // Three zoomed-plot events: a finished cursor move sets the snapshot time, a finished
            // interval move sets the movie range and snapshots its start, and EvtControl carries
            // the snapshot and movie commands.
            this.panelTabFPZoomedRawData.EvtCursorXChangedFinished += new CardioPlots.IOPlot.PanelIocomp.CursorXChangedEventHandler(this.OnPanelTabFPZoomedRawDataEvtCursorXChangedFinished);
            this.panelTabFPZoomedRawData.EvtCursorXIntervalChangedFinished += new CardioPlots.IOPlot.PanelIocomp.CursorXIntervalChangedEventHandler(this.OnPanelTabFPZoomedRawDataEvtCursorXIntervalChangedFinished);
            this.panelTabFPZoomedRawData.EvtControl += new CardioPlots.IOPlot.RawDataROIZoom.ControlEventHandler(this.OnPanelTabFPZoomedRawDataEvtControl);

            this.propTabFPColorMap = new CardioPlots.MEA.PropertyPanelColorMap();
            this.panelTabFPColorMap = new CardioPlots.MEA.PanelColorMap(this.propTabFPColorMap);
            // The field potential map shows neither the run/pause nor the propagation path button;
            // the latency map below shows the path button.
            this.panelTabFPColorMap.ButtonRunPause.Visible = false;
            this.panelTabFPColorMap.ButtonSetPropagationPath.Visible = false;
            this.panelTabFPColorMap.EvtControl += new CardioPlots.MEA.PanelColorMap.ControlEventHandler(this.OnPanelTabFPColorMapEvtControl);
            
            this.panelTabROESelection = new CardioPlots.IOPlot.RecordingsPlotWithSelection();
            // SetTabROISelection replaces this tick with DataSource.Tick when DisplaysReset runs.
            this.panelTabROESelection.SetTick(50);
            // The plot holds a single recording ID until a file finishes loading and sets the real
            // list.
            this.panelTabROESelection.RecordingIDs = new int[1];
            // Cut-out and selection changes write into control.Settings.Analyze for the affected
            // recording, and the LoadResultFile branch of OnControlEvtState loads them back into
            // this plot.
            this.panelTabROESelection.EvtCutOutsChanged += new CardioPlots.IOPlot.RawDataMultiROI.CutOutsChangedEventHandler(this.OnPanelTabROESelectionEvtCutOutsChanged);
            this.panelTabROESelection.EvtRecordingSelectionChanged += new CardioPlots.IOPlot.RecordingsPlotWithSelection.RecordingSelectionChangedEventHandler(this.OnPanelTabROESelectionEvtRecordingSelectionChanged);
           
            this.propTabHBNaPeaks = new CardioPlots.IOPlot.PropertyPlotRawData();
            this.propTabHBNaPeaks.ViewPadding = new Padding(0);
            this.propTabHBNaPeaks.PlotPadding = new Padding(0);
            this.propTabHBNaPeaks.PlotAxisXLabel = "";
            this.propTabHBNaPeaks.PlotAxisYLabel = "";
            this.panelTabHBNaPeaks = new CardioPlots.IOPlot.RawDataNaPeaks(this.propTabHBNaPeaks);
            this.panelTabHBNaPeaks.EvtControl += new CardioPlots.IOPlot.RawDataNaPeaks.ControlEventHandler(this.OnPanelTabHBNaPeaksEvtControl);
            // The clicked X is taken as a time stamp for SnapshotNaPeakPropagation on the
            // displayed recording.
            this.panelTabHBNaPeaks.EvtMouseClick += new CardioPlots.IOPlot.PanelIocomp.MouseClickEventHandler(this.OnPanelTabHBNaPeaksEvtMouseClick);

            this.propTabHBLatencyColorMap = new CardioPlots.MEA.PropertyPanelColorMap();
            this.panelTabHBLatencyColorMap = new CardioPlots.MEA.PanelColorMap(this.propTabHBLatencyColorMap);
            this.panelTabHBLatencyColorMap.ButtonRunPause.Visible = false;
            // EnablePatches is switched on for the latency map only; the patches themselves come
            // from SetTabHBColorMapPatches.
            this.panelTabHBLatencyColorMap.ButtonSetPropagationPath.Visible = true;
            this.panelTabHBLatencyColorMap.ButtonSetPropagationPath.Enabled = true;
            this.panelTabHBLatencyColorMap.InteractivePictureBox.EnablePatches = true;
            this.panelTabHBLatencyColorMap.EvtControl += new CardioPlots.MEA.PanelColorMap.ControlEventHandler(this.OnPanelTabHBLatencyColorMapEvtControl);
            // A multi-patch selection becomes the propagation path of every recording in the
            // analysis settings. Entering a patch loads that electrode's raw data into the
            // detection plot, and leaving it removes the trace.
            this.panelTabHBLatencyColorMap.InteractivePictureBox.EvtMultiPatch += new CardioPlots.InteractivePictureBox.MultiPatchEventHandler(this.OnPanelTabHBLatencyColorMapEvtSelectPath);
            this.panelTabHBLatencyColorMap.InteractivePictureBox.EvtEnterPatch += new CardioPlots.InteractivePictureBox.EnterPatchEventHandler(this.OnPanelTabHBLatencyColorMapEvtShowChannel);
            this.panelTabHBLatencyColorMap.InteractivePictureBox.EvtLeavePatch += new CardioPlots.InteractivePictureBox.LeavePatchEventHandler(this.OnPanelTabHBLatencyColorMapEvtHideChannel);

            this.propTabHBRawDataWithDetection = new CardioPlots.IOPlot.PropertyPlotRawData();
            this.propTabHBRawDataWithDetection.ViewPadding = new Padding(10);
            this.propTabHBRawDataWithDetection.PlotAxisXMin = 0;
            // LoadDataPanelTabHBRawData and the Change command read XSpan from this property
            // object and centre windows of that width on the detection.
            this.propTabHBRawDataWithDetection.PlotAxisXSpan = 1000000;
            this.panelTabHBRawDataWithDetection = new CardioPlots.IOPlot.RawDataWithDetection(propTabHBRawDataWithDetection);
            this.panelTabHBRawDataWithDetection.EvtControl += new CardioPlots.IOPlot.RawDataWithDetection.ControlEventHandler(this.OnPanelTabHBRawDataWithDetectionEvtControl);
            this.panelTabHBRawDataWithDetection.EvtCursorXChangedFinished += new CardioPlots.IOPlot.PanelIocomp.CursorXChangedEventHandler(this.OnPanelTabHBRawDataWithDetectionEvtCursorXChangedFinished);

            this.propTabHBPropagation = new CardioPlots.IOPlot.PropertyPlotOfflineParameter();
            this.propTabHBPropagation.ViewPadding = new Padding(0);
            this.propTabHBPropagation.PlotPadding = new Padding(10);
            this.propTabHBPropagation.PlotAxisXLabel = "Time [s]";
            this.propTabHBPropagation.PlotAxisYLabel = "Latency [ms]";
            this.propTabHBPropagation.PlotParameter.Add(enParameterType.Latency.ToString());
            this.propTabHBPropagation.PlotParameter.Add(enParameterType.Velocity.ToString());
            // Latency is the starting selection. OnAnalyzerEvtPath adds only points of the
            // selected parameter, so a change of selection clears the plot and reruns AnalyzePath.
            this.propTabHBPropagation.SelectedPlotParameter = enParameterType.Latency.ToString();
            this.panelTabHBPropagation = new CardioPlots.IOPlot.OfflineParameter(this.propTabHBPropagation);
            this.panelTabHBPropagation.EvtControl += new CardioPlots.IOPlot.OfflineParameter.ControlEventHandler(this.OnPanelTabHBPropagationEvtControl);
            // A data point click switches to the recording whose ID is the clicked trace ID, then
            // requests a snapshot at the clicked time.
            this.panelTabHBPropagation.EvtDataPointClick += new CardioPlots.IOPlot.PanelIocomp.DataPointClickEventHandler(this.OnPanelTabHBPropagationEvtDataPointClick);

            this.propTabAveragerMEARawData = new CardioPlots.MEA.PropertyPanelRawData();
            this.propTabAveragerMEARawData.ShowYAxisControl = true;
            this.propTabAveragerMEARawData.ViewPadding = new Padding(30);
            this.panelTabAveragerMEARawData = new CardioPlots.MEA.PanelRawData(this.propTabAveragerMEARawData);
            // Running clicks add that channel to the channel overlay with its average, and Stopped
            // clicks remove it.
            this.panelTabAveragerMEARawData.EvtChannelClicked += new CardioPlots.MEA.PanelRawData.ChannelClickedEventHandler(this.OnPanelTabAveragerMEARawDataEvtChannelClicked);
            this.panelTabAveragerMEARawData.MultibleSelection = true;

            this.propTabAveragerChannelOverlay = new CardioPlots.IOPlot.PropertyPlotRawData();
            this.propTabAveragerChannelOverlay.ViewPadding = new Padding(10);
            // With the 0.001 factor the axis reads in ms: XMin -50000 is -50 ms and the span is
            // 550 ms, so the window runs from 50 ms before to 500 ms after the beat.
            this.propTabAveragerChannelOverlay.PlotAxisXMin = -50000;
            this.propTabAveragerChannelOverlay.PlotAxisXSpan = 550000;
            this.propTabAveragerChannelOverlay.PlotAxisXUnitFactor = 0.001;
            this.propTabAveragerChannelOverlay.PlotAxisXLabel = "Time [ms]";
            this.propTabAveragerChannelOverlay.YSelection = "± 100 µV";
            this.panelTabAveragerChannelOverlay = new CardioPlots.IOPlot.RawDataAverage(this.propTabAveragerChannelOverlay);

            this.propTabAveragerRecordingOverlay = new CardioPlots.IOPlot.PropertyPlotRawData();
            this.propTabAveragerRecordingOverlay.ViewPadding = new Padding(10);
            // Same starting window as the channel overlay, 50 ms before to 500 ms after the beat.
            // ZoomResultDisplaysToFit replaces it with the widest micro_gal pre- and post-beat
            // interval.
            this.propTabAveragerRecordingOverlay.PlotAxisXMin = -50000;
            this.propTabAveragerRecordingOverlay.PlotAxisXSpan = 550000;
            this.propTabAveragerRecordingOverlay.PlotAxisXUnitFactor = 0.001;
            this.propTabAveragerRecordingOverlay.PlotAxisXLabel = "Time [ms]";
            this.propTabAveragerRecordingOverlay.YSelection = "± 100 µV";
            this.panelTabAveragerRecordingOverlay = new CardioPlots.IOPlot.RecordingOverlay(this.propTabAveragerRecordingOverlay);

            this.panelTabQTRecordingsPlot = new CardioPlots.IOPlot.RecordingsPlotWithDetection();
            this.panelTabQTRecordingsPlot.Dock = DockStyle.Fill;
            // Tick and ConversionFactor are overwritten from the data source in
            // SetTabQTRecordingsPlot.
            this.panelTabQTRecordingsPlot.ConversionFactor = 1000;
            this.panelTabQTRecordingsPlot.Tick = 50;
            // Starts with the averager window; ZoomResultDisplaysToFit later gives this plot the
            // same widest micro_gal window as the recording overlay.
            this.panelTabQTRecordingsPlot.XMin = -50000;
            this.panelTabQTRecordingsPlot.XSpan = 550000;
            // new int[1] holds recording ID 0, which is deselected here. After a load,
            // OnControlEvtState gives the plot the experiment's recording IDs and selects them.
            this.panelTabQTRecordingsPlot.RecordingIDs = new int[1];
            this.panelTabQTRecordingsPlot.SetSelected(this.panelTabQTRecordingsPlot.RecordingIDs, false);
            this.panelTabQTRecordingsPlot.EvtQTIntervalManuallyChanged += new CardioPlots.IOPlot.RecordingsPlotWithDetection.QTIntervalManuallyChangedEventHandler(this.OnPanelTabQTRecordingsPlotEvtQTIntervalManuallyChanged);
            this.panelTabQTRecordingsPlot.EvtRecordingSelectionChanged += new CardioPlots.IOPlot.RecordingsPlotWithDetection.RecordingSelectionChangedEventHandler(this.OnPanelTabQTRecordingsPlotEvtRecordingSelectionChanged);
            
            this.propTabQTDoseResponsePlot = new CardioPlots.IOPlot.PropertyPlotOfflineParameter();
            this.propTabQTDoseResponsePlot.ViewPadding = new Padding(0);
            this.propTabQTDoseResponsePlot.PlotPadding = new Padding(0);
            this.propTabQTDoseResponsePlot.PlotAxisXUnitFactor = 1;
            this.propTabQTDoseResponsePlot.PlotAxisXLabel = "Dose [pM]";
            this.propTabQTDoseResponsePlot.PlotAxisYUnitFactor = 1;
            this.propTabQTDoseResponsePlot.PlotAxisYLabel = "Normalized QT Interval [%]";
            // These two strings are compared literally in ZoomResultDisplaysToFit,
            // LoadPanelTabQTDoseResponsePlotData and the selection handler, so they must stay
            // identical.
            this.propTabQTDoseResponsePlot.PlotParameter = new List<string>() { "Normalized", "Absolute" };
            this.propTabQTDoseResponsePlot.SelectedPlotParameter = "Normalized";
            this.panelTabQTDoseResponsePlot = new CardioPlots.IOPlot.OfflineParameter(this.propTabQTDoseResponsePlot);
            // Every point in this plot goes into trace 0, which has an empty name, so no legend is
            // shown.
            this.panelTabQTDoseResponsePlot.PlotLegend.Visible = false;
            this.panelTabQTDoseResponsePlot.XMin = 0;
            // Log10 dose axis starting at 0 with a span of 10^8. The Y range of 80 to 140 fits
            // normalised QT percentages.
            this.panelTabQTDoseResponsePlot.XSpan = (long)Math.Pow(10.0, 8.0);
            this.panelTabQTDoseResponsePlot.XScaleType = Iocomp.Types.ScaleType.Log10;
            this.panelTabQTDoseResponsePlot.XDesiredAutoIncrement = 1;
            this.panelTabQTDoseResponsePlot.YMin = 80.0;
            this.panelTabQTDoseResponsePlot.YSpan = 60.0;
            this.panelTabQTDoseResponsePlot.EvtControl += new CardioPlots.IOPlot.OfflineParameter.ControlEventHandler(this.OnPanelTabQTDoseResponsePlotEvtControl);

            // --- set up layout ---

            this.EnableTabFPDisplays(false);
            // All five tabs start disabled. The OpenFile branch of OnControlEvtState enables them,
            // and field potential and ROE additionally need a raw data file name.
            this.EnableTabROEDisplays(false);
            this.EnableTabHBDisplays(false);
            this.EnableTabAveragerDisplays(false);
            // With enable false, EnableTabQTDisplays does not query control.Analyzer; it only
            // disables recording 0, the one ID the plot holds at this point.
            this.EnableTabQTDisplays(false);

            this.panelRecordingControl.Enabled = false;
            this.panelMEAControl.Enabled = false;
            
            // displayRecordingID is still -1 here, so the propagation settings are read for
            // recording -1. Complete allows several patches to be selected; OnePerElectrode allows
            // one and starts empty.
            if (control.Settings.Analyze.GetRecording(displayRecordingID).PropagationPath == Branelor.CardioTools.enPropagationPath.Complete)
            {
                // The global PropagationPath setting is copied from the recording's own setting,
                // so both agree when the form opens.
                control.Settings.Analyze.PropagationPath = Branelor.CardioTools.enPropagationPath.Complete;
                panelTabHBLatencyColorMap.InteractivePictureBox.SelectionMode = CardioPlots.InteractivePictureBox.enSelectionMode.Select;
                panelTabHBLatencyColorMap.InteractivePictureBox.SelectedPatches = control.Settings.Analyze.GetRecording(displayRecordingID).PropagationPathElectrodeIDs;
            }
            else if (control.Settings.Analyze.GetRecording(displayRecordingID).PropagationPath == Branelor.CardioTools.enPropagationPath.OnePerElectrode)
            {
                control.Settings.Analyze.PropagationPath = Branelor.CardioTools.enPropagationPath.OnePerElectrode;
                panelTabHBLatencyColorMap.InteractivePictureBox.SelectionMode = CardioPlots.InteractivePictureBox.enSelectionMode.SelectOnlyOne;
                panelTabHBLatencyColorMap.InteractivePictureBox.SelectedPatches = new List<int>();
            }
            
            // The left column is controlSplit1: controlSplit2 on top with the recording list above
            // the MEA control, and the settings tree below.
            this.controlSplit2.Panel1.Controls.Add(this.panelRecordingControl);
            this.controlSplit2.Panel2.Controls.Add(this.panelMEAControl);

            // tabFPSplit1 is horizontal: the full trace on top; below it tabFPSplit2, with
            // tabFPSplit3 on the left (MEA grid above the zoomed plot) and the field potential
            // colour map on the right.
            this.tabFPSplit1.Panel1.Controls.Add(this.panelTabFPRawDataTrace);
            this.tabFPSplit2.Panel2.Controls.Add(this.panelTabFPColorMap);
            this.tabFPSplit3.Panel1.Controls.Add(this.panelTabFPMEARawData);
            this.tabFPSplit3.Panel2.Controls.Add(this.panelTabFPZoomedRawData);


            // The ROE tab holds only this plot; Dock Fill is set after it is added.
            this.tabROE.Controls.Add(this.panelTabROESelection);
            this.panelTabROESelection.Dock = DockStyle.Fill;

            // Heartbeat tab: NaPeaks on top; below, tabHBSplit3 on the left with the detection
            // window above the propagation plot, and the latency colour map on the right.
            this.tabHBSplit1.Panel1.Controls.Add(this.panelTabHBNaPeaks);
            this.tabHBSplit2.Panel2.Controls.Add(this.panelTabHBLatencyColorMap);
            this.tabHBSplit3.Panel1.Controls.Add(this.panelTabHBRawDataWithDetection);
            this.tabHBSplit3.Panel2.Controls.Add(this.panelTabHBPropagation);

            // Averager tab: MEA grid on top; below, the recording overlay on the left and the
            // channel overlay on the right.
            this.tabHBAveragerSplit1.Panel1.Controls.Add(this.panelTabAveragerMEARawData);
            this.tabHBAveragerSplit2.Panel1.Controls.Add(this.panelTabAveragerRecordingOverlay);
            this.tabHBAveragerSplit2.Panel2.Controls.Add(this.panelTabAveragerChannelOverlay);

            // QT tab: recordings plot on the left; on the right, tabQTSplit2 is horizontal and the
            // dose-response plot goes into its top panel.
            this.tabQTSplit1.Panel1.Controls.Add(this.panelTabQTRecordingsPlot);
            this.tabQTSplit2.Panel1.Controls.Add(this.panelTabQTDoseResponsePlot);
        }

        /// <summary>
        /// Reset GUI to provided MEA configuration.
        /// </summary>
        /// <param name="settings">Contains the channel layout.</param>
        private void DisplaysReset(Branelor.CardioFileIO.SettingsMEA settings)
        {
            // Playback is stopped first, so the timer cannot request snapshots while the layout is
            // rebuilt. The colour map patches are built before SetTabHBColorMap selects among
            // them.
            this.StopPlayBackTimer();
            this.SetMEAControl(settings);
            this.SetTabFPCompleteRawDataTrace(settings);
            this.SetTabFPMEARawData(settings);
            this.SetTabFPZoomedRawDataTrace(settings);
            this.SetTabFPColorMap(settings.MapFieldPotential);
            this.SetTabROISelection(settings);
            this.SetTabHBPanelNaPeaks(settings);
            this.SetTabHBColorMapPatches(settings);
            this.SetTabHBColorMap(settings);
            this.SetTabHBRawDataWithDetection(settings);
            this.SetTabHBPropagation(settings);
            this.SetTabAveragerMEARawData(settings);
            this.SetTabAveragerChannelOverlay(settings);
            this.SetTabAveragerRecordingOverlay(settings);
            this.SetTabQTRecordingsPlot(settings);
        }

        private void ClearDisplays()
        {
            // Only data is cleared; grid layouts, ticks and signal scaling set by DisplaysReset
            // stay as they are.
            this.ClearDisplaysTabFP();
            this.ClearDisplaysTabROI();
            this.ClearDisplaysTabHB();
            this.ClearDisplaysTabAverage();
            this.ClearDisplaysTabQT();
        }

        private void ClearDisplaysTabFP()
        {
            this.panelTabFPRawDataTrace.ClearData();
            this.panelTabFPMEARawData.ClearData();
            this.panelTabFPZoomedRawData.ClearData();
            // The colour map is reset through MapCreatorFP.ShowLayout, not through the panel,
            // whose content comes from that creator's EvtNewMap.
            this.control.MapCreatorFP.ShowLayout();
        }

        private void ClearDisplaysTabROI()
        {
            this.panelTabROESelection.ClearDisplays();
        }

        private void ClearDisplaysTabHB()
        {
            this.panelTabHBNaPeaks.ClearData();
            // RemoveAll here; OnAnalyzerEvtPath adds a trace per recording again as paths arrive.
            this.panelTabHBPropagation.RemoveAll();
            this.control.MapCreatorPropagation.ShowLayout();
        }

        private void ClearDisplaysTabAverage()
        {
            this.panelTabAveragerMEARawData.ClearData();
            this.panelTabAveragerChannelOverlay.ClearData();
            this.panelTabAveragerRecordingOverlay.ClearData();
        }

        private void ClearDisplaysTabQT()
        {
            this.panelTabQTRecordingsPlot.ClearDisplays();
            this.panelTabQTDoseResponsePlot.RemoveAll();            
        }


        private void SetMEAControl(Branelor.CardioFileIO.SettingsMEA settings)
        {
            Branelor.CardioFileIO.PropertyMEA mea = settings.MEA;
            this.panelMEAControl.SetGridLayout(mea.GridColumns, mea.GridRows);
            foreach (KeyValuePair<int, Branelor.CardioFileIO.PropertyChannel> channel in mea.Channels)
            {
                // Only recorded channels appear in the MEA control; the raw data grids add every
                // channel.
                if (channel.Value.RecordData)
                {
                    // ProcessData and ClusterID seed the selection and cluster the control shows;
                    // OnPanelMEAControlEvtSelectChannel compares each click against these settings
                    // to decide whether anything changed.
                    this.panelMEAControl.AddChannel(channel.Key, channel.Value.Name, channel.Value.DisplayGridColumn, channel.Value.DisplayGridRow, channel.Value.ProcessData, channel.Value.ClusterID);
                }
            }
        }

        private void SetTabFPCompleteRawDataTrace(Branelor.CardioFileIO.SettingsMEA settings)
        {
            // Only scaling is set here. The trace's data is loaded in the OpenRawDataFile Finished
            // branch, in SwitchRecording and in SwitchChannel.
            this.panelTabFPRawDataTrace.SetTick(settings.DataSource.Tick);
            this.panelTabFPRawDataTrace.SetSignal(settings.DataSource.ConversionFactor);
        }
    
        private void SetTabFPMEARawData(Branelor.CardioFileIO.SettingsMEA settings)
        {
            Branelor.CardioFileIO.PropertyMEA mea = settings.MEA;
            this.panelTabFPMEARawData.SetGridLayout(mea.GridColumns, mea.GridRows);
            foreach (KeyValuePair<int, Branelor.CardioFileIO.PropertyChannel> channel in mea.Channels)
            {
                this.panelTabFPMEARawData.AddChannel(channel.Key, channel.Value.Name, channel.Value.DisplayGridColumn, channel.Value.DisplayGridRow);
            }
            this.panelTabFPMEARawData.SetTick(settings.DataSource.Tick);
            this.panelTabFPMEARawData.SetSignal(settings.DataSource.ConversionFactor);
            // The top-left channel is selected only when at least one channel records data.
            if (mea.RecordDataChIDs.Count > 0)
            {
                this.panelTabFPMEARawData.SetSelected(mea.GetTopLeftRecordAndProcessChID(), true);
            }
        }

        private void SetTabFPZoomedRawDataTrace(Branelor.CardioFileIO.SettingsMEA settings)
        {
            // The zoomed plot starts without traces; they are added only by clicks in the field
            // potential MEA grid.
            this.panelTabFPZoomedRawData.RemoveTraces();
            this.panelTabFPZoomedRawData.SetTick(settings.DataSource.Tick);
            this.panelTabFPZoomedRawData.SetSignal(settings.DataSource.ConversionFactor);
            // The movie sample interval comes from MovieFieldPotential, which the zoomed plot's
            // SetSampleInterval command writes.
            this.panelTabFPZoomedRawData.SetMovieSampleInterval(settings.DataSource.Tick, settings.MovieFieldPotential.SampleInterval);
            if (settings.MEA.RecordDataChIDs.Count > 0)
            {
                this.panelTabFPMEARawData.SetSelected(settings.MEA.GetTopLeftRecordAndProcessChID(), true);
            }
        }

        private void SetTabFPColorMap(IxvoVex.MapCreatorProperty propMap)
        {
        }

        private void SetTabROISelection(Branelor.CardioFileIO.SettingsMEA settings)
        {
            this.panelTabROESelection.ClearDisplays();
            this.panelTabROESelection.SetTick(settings.DataSource.Tick);
            this.panelTabROESelection.SetSignal(settings.DataSource.ConversionFactor);
        }

        private void SetTabHBPanelNaPeaks(Branelor.CardioFileIO.SettingsMEA settings)
        {
            this.panelTabHBNaPeaks.SetTick(settings.DataSource.Tick);
            this.panelTabHBNaPeaks.SetClusters(settings.MEA.ClusterIDs);
        }

        private void SetTabHBRawDataWithDetection(Branelor.CardioFileIO.SettingsMEA settings)
        {
            // The detection plot holds one electrode; SetSingleTrace in LoadDataPanelTabHBRawData
            // or in the Change command puts a trace back.
            this.panelTabHBRawDataWithDetection.RemoveTraces();
            this.panelTabHBRawDataWithDetection.SetTick(settings.DataSource.Tick);
            this.panelTabHBRawDataWithDetection.SetSignal(settings.DataSource.ConversionFactor);
        }


        /// <summary>
        /// The propagation mode is taken from control.Settings.Analyze for the value
        /// displayRecordingID has at the time of the call. Unlike DisplaysInit, every mode other
        /// than Complete is treated as single electrode, and the path button's check state is set
        /// as well.
        /// </summary>
        private void SetTabHBColorMap(Branelor.CardioFileIO.SettingsMEA settings)
        {
            if (control.Settings.Analyze.GetRecording(displayRecordingID).PropagationPath == Branelor.CardioTools.enPropagationPath.Complete)
            {
                panelTabHBLatencyColorMap.ButtonSetPropagationPath.Checked = true;
                panelTabHBLatencyColorMap.InteractivePictureBox.SelectionMode = CardioPlots.InteractivePictureBox.enSelectionMode.Select;
                panelTabHBLatencyColorMap.InteractivePictureBox.SelectedPatches = control.Settings.Analyze.GetRecording(displayRecordingID).PropagationPathElectrodeIDs;
            }
            else
            {
                panelTabHBLatencyColorMap.ButtonSetPropagationPath.Checked = false;
                panelTabHBLatencyColorMap.InteractivePictureBox.SelectionMode = CardioPlots.InteractivePictureBox.enSelectionMode.SelectOnlyOne;
                panelTabHBLatencyColorMap.InteractivePictureBox.SelectedPatches = new List<int>();
            }
        }

        private void SetTabHBColorMapPatches(Branelor.CardioFileIO.SettingsMEA settings)
        {
            // Existing patches are removed first, so each call starts from an empty set and can be
            // repeated after a map reset or a recording switch.
            this.panelTabHBLatencyColorMap.InteractivePictureBox.RemovePatches();
            // Each electrode patch is a square twice the electrode diameter wide, centred on its
            // grid point. Example: a grid rectangle at X 20, width 800, with 8 columns gives sx
            // 100. Column 3 with diameter 10 then gives x = 20 + 300 - 10 = 310 and width 20.
            // Integer division drops any remainder of width / columns. GridColumns and GridRows
            // must be non-zero.
            int ew = 2 * settings.MapPropagation.ElectrodeDiameter;
            foreach (KeyValuePair<int, Branelor.CardioFileIO.PropertyChannel> channel in settings.MEA.Channels)
            {
                // Only recorded channels get a patch, and each patch ID is the channel key.
                if (channel.Value.RecordData)
                {
                    int sx = settings.MapPropagation.ElectrodeGridCoordinates.Width / settings.MEA.GridColumns;
                    int x = settings.MapPropagation.ElectrodeGridCoordinates.X + sx * channel.Value.DisplayGridColumn - ew / 2;
                    int sy = settings.MapPropagation.ElectrodeGridCoordinates.Height / settings.MEA.GridRows;
                    int y = settings.MapPropagation.ElectrodeGridCoordinates.Y + sy * channel.Value.DisplayGridRow - ew / 2;
                    // Because the patch ID is the channel key, SelectedPatch is used directly as a
                    // channel ID when the latency map reloads raw data.
                    this.panelTabHBLatencyColorMap.InteractivePictureBox.AddPatch(channel.Key, x, y, ew, ew);
                }
            }
        }

        private void SetTabHBPropagation(Branelor.CardioFileIO.SettingsMEA settings)
        {
            // The propagation time axis spans the longest recording; durations 60000000 and
            // 90000000 give a span of 90000000. With no recordings, the range is left as it was.
            if (settings.Experiment.RecordingIDs.Count > 0)
            {
                long x = 0;
                foreach (int recID in settings.Experiment.RecordingIDs)
                {
                    // The recording ID is used as the InfoRecordings index, as in the other
                    // InfoRecordings lookups in this form that take recID.
                    if (settings.Experiment.InfoRecordings[recID].Duration > x)
                    {
                        x = settings.Experiment.InfoRecordings[recID].Duration;
                    }
                }
                this.panelTabHBPropagation.XMin = 0;
                this.panelTabHBPropagation.XSpan = x;
            }
        }

        private void SetTabAveragerMEARawData(Branelor.CardioFileIO.SettingsMEA settings)
        {
            Branelor.CardioFileIO.PropertyMEA mea = settings.MEA;
            this.panelTabAveragerMEARawData.SetGridLayout(mea.GridColumns, mea.GridRows);
            foreach (KeyValuePair<int, Branelor.CardioFileIO.PropertyChannel> channel in mea.Channels)
            {
                this.panelTabAveragerMEARawData.AddChannel(channel.Key, channel.Value.Name, channel.Value.DisplayGridColumn, channel.Value.DisplayGridRow);
            }
            this.panelTabAveragerMEARawData.SetTick(settings.DataSource.Tick);
            this.panelTabAveragerMEARawData.SetSignal(settings.DataSource.ConversionFactor);
            if (mea.RecordDataChIDs.Count > 0)
            {
                this.panelTabAveragerMEARawData.SetSelected(mea.GetTopLeftRecordAndProcessChID(), true);
            }
        }

        private void SetTabAveragerChannelOverlay(Branelor.CardioFileIO.SettingsMEA settings)
        {
            Branelor.CardioFileIO.PropertyMEA mea = settings.MEA;
            // The overlay starts with the top-left channel only; more are added by clicks in the
            // averager MEA grid.
            this.panelTabAveragerChannelOverlay.RemoveTraces();
            // GetTopLeftRecordAndProcessChID must return a key present in Channels.
            int chID = mea.GetTopLeftRecordAndProcessChID();
            this.panelTabAveragerChannelOverlay.AddTrace(chID, mea.Channels[chID].Name, false, false, false);
            this.panelTabAveragerChannelOverlay.SetTick(settings.DataSource.Tick);
            this.panelTabAveragerChannelOverlay.SetSignal(settings.DataSource.ConversionFactor);
        }

        private void SetTabAveragerRecordingOverlay(Branelor.CardioFileIO.SettingsMEA settings)
        {
            this.panelTabAveragerRecordingOverlay.RemoveTraces();
            int chID = settings.MEA.GetTopLeftRecordAndProcessChID();
            // ChannelID and ChannelName are stored separately; OnAnalyzerEvtHBAverage ignores
            // averages for this channel when the stored name no longer matches the settings.
            this.panelTabAveragerRecordingOverlay.ChannelID = chID;
            this.panelTabAveragerRecordingOverlay.ChannelName = settings.MEA.Channels[chID].Name;
            this.panelTabAveragerRecordingOverlay.SetTick(settings.DataSource.Tick);
            this.panelTabAveragerRecordingOverlay.SetSignal(settings.DataSource.ConversionFactor);
        }

        private void SetTabQTRecordingsPlot(Branelor.CardioFileIO.SettingsMEA settings)
        {
            this.panelTabQTRecordingsPlot.ClearDisplays();
            this.panelTabQTRecordingsPlot.Tick = settings.DataSource.Tick;
            this.panelTabQTRecordingsPlot.ConversionFactor = settings.DataSource.ConversionFactor;
        }

        private void EnableTabFPDisplays(bool enable)
        {
            this.panelTabFPRawDataTrace.Enabled = enable;
            this.panelTabFPMEARawData.Enabled = enable;
            this.panelTabFPZoomedRawData.Enabled = enable;
            this.panelTabFPColorMap.Enabled = enable;
        }

        private void EnableTabROEDisplays(bool enable)
        {
            this.panelTabROESelection.Enabled = enable;
        }

        private void EnableTabHBDisplays(bool enable)
        {
            this.panelTabHBNaPeaks.Enabled = enable;
            this.panelTabHBLatencyColorMap.Enabled = enable;
            this.panelTabHBRawDataWithDetection.Enabled = enable;
            this.panelTabHBPropagation.Enabled = enable;
        }

        private void EnableTabAveragerDisplays(bool enable)
        {
            this.panelTabAveragerMEARawData.Enabled = enable;
            this.panelTabAveragerChannelOverlay.Enabled = enable;
            this.panelTabAveragerRecordingOverlay.Enabled = enable;
        }

        private void EnableTabQTDisplays(bool enable)
        {
            this.panelTabQTRecordingsPlot.Enabled = enable;
            // RecordingIDs is whatever array the plot last received: {0} from DisplaysInit, or the
            // experiment IDs after a load.
            foreach (int recID in panelTabQTRecordingsPlot.RecordingIDs)
            {
                // A recording is enabled only when enabling and an average exists for it on the
                // displayed channel. All others are disabled.
                if (enable && control.Analyzer.Results.GetAverage(recID, DisplaySingleChID) != null)
                {
                    panelTabQTRecordingsPlot.EnableRecording(recID, enable);
                }
                else
                {
                    panelTabQTRecordingsPlot.EnableRecording(recID, false);
                }
            }
            this.panelTabQTDoseResponsePlot.Enabled = enable;
        }

        #endregion

        #region Subscribe to / publish events

        private void Subscribe(Control control)
        {
            // The two Control events and the two map reset events are Action<T> delegates, so
            // their handlers take only the args; the analyze, creator, recorder and analyzer
            // events below also pass a sender.
            control.EvtStateSwitch += new Action<Control.StateSwitchEventArgs>(this.OnControlEvtState);
            control.EvtBranelorDispatcherState += new Action<Branelor.Dispatcher.DispatcherBase.StateEventArgs>(this.OnControlEvtBranelorDispatcherState);
           
            control.Settings.MapFieldPotential.EvtReset += new Action<IxvoVex.MapCreatorProperty.ResetEventArgs>(this.OnSettingsMapFieldPotentialEvtReset);
            // MapPropagation's reset runs OnSettingsMapNaPeak2DEvtReset, which rebuilds the
            // electrode patches from the new geometry and then applies the selection.
            control.Settings.MapPropagation.EvtReset += new Action<IxvoVex.MapCreatorProperty.ResetEventArgs>(this.OnSettingsMapNaPeak2DEvtReset);
            control.Settings.Analyze.EvtPropertyAnalyzeRecordingChanged += new Branelor.CardioFileIO.PropertyAnalyze.PropertyAnalyzeRecordingChangedEventHandler(this.OnAnalyzeEvtPropertyAnalyzeRecordingChanged);
            
            // Each NewMap handler also moves the progress indicator of the plot beside its map,
            // and each NewLegend handler adds the legend to a movie that is being recorded.
            control.MapCreatorFP.EvtNewMap += new EventHandler<IxvoVex.MapCreator.NewMapEventArgs>(this.OnMapCreatorFPEvtNewMap);
            control.MapCreatorFP.EvtNewLegend += new EventHandler<IxvoVex.MapCreator.NewLegendEventArgs>(this.OnMapCreatorFPEvtNewLegend);
            control.MapCreatorPropagation.EvtNewMap += new EventHandler<IxvoVex.MapCreator.NewMapEventArgs>(this.OnMapCreatorPropagationEvtNewMap);
            control.MapCreatorPropagation.EvtNewLegend += new EventHandler<IxvoVex.MapCreator.NewLegendEventArgs>(this.OnMapCreatorPropagationEvtNewLegend);

            control.MovieCreatorFP.EvtState += new Branelor.CardioFileIO.Movie.MovieCreator.StateEventHandler(this.OnMovieCreatorFPEvtState);

            control.MovieRecorderFP.EvtState += new EventHandler<Branelor.CardioFileIO.Movie.MovieRecorder.StateEventArgs>(this.OnMovieRecorderFPEvtState);
            control.MovieRecorderPropagation.EvtState += new EventHandler<Branelor.CardioFileIO.Movie.MovieRecorder.StateEventArgs>(this.OnMovieRecorderPropagationEvtState);

            // Analyzer events fill the heartbeat, averager and QT tabs as results arrive, and
            // report errors and task states.
            control.Analyzer.EvtError += new CardioInstruments.Analyzer.ErrorEventHandler(this.OnAnalyzerEvtError);
            control.Analyzer.EvtHBAverage += new CardioInstruments.Analyzer.HBAverageEventHandler(this.OnAnalyzerEvtHBAverage);
            control.Analyzer.EvtNaPeak += new CardioInstruments.Analyzer.NaPeakEventHandler(this.OnAnalyzerEvtNaPeak);
            control.Analyzer.EvtPath += new CardioInstruments.Analyzer.PathEventHandler(this.OnAnalyzerEvtPath);
            control.Analyzer.EvtState += new CardioInstruments.Analyzer.StateEventHandler(this.OnAnalyzerEvtState);
            control.Analyzer.EvtTDetectionInAverage += new CardioInstruments.Analyzer.QTDetectionInAverageEventHandler(this.OnAnalyzerEvtTDetectionInAverage);
            control.Analyzer.EvtTDetectionInRawData += new CardioInstruments.Analyzer.QTDetectionInRawDataEventHandler(this.OnAnalyzerEvtTDetectionInRawData);

            // The playback timer is a System.Timers.Timer; its synchronizing object runs the handler
            // on the UI thread, where Next and Previous change the same index.
            this.timerPlayback.SynchronizingObject = this;
            this.timerPlayback.Elapsed += new System.Timers.ElapsedEventHandler(this.OnTimerPlaybackElapsed);
        }

        private void OnControlEvtState(Control.StateSwitchEventArgs e)
        {
            // Each event handler below follows this pattern: when called off the UI thread, Invoke
            // re-enters it through the matching Delegate_ type declared at the end of the class,
            // and the first call then returns.
            if (InvokeRequired)
            {
                Invoke(new MainForm.Delegate_OnControl_EvtState(this.OnControlEvtState), e);
                return;
            }
            
            // Each task has its own branch: Running clears or locks displays, and Finished fills
            // them. Other states of these tasks do nothing, except for OpenFile, which treats any
            // state other than Running as done.
            if (e.Task == Control.enTask.OpenFile)
            {
                if (e.TaskState == Control.enTaskState.Running)
                {
                    // Playback and any running movies are stopped before a file is opened.
                    this.FinishTasks();
                }
                // Everything is disabled while the file opens and enabled again once it is no
                // longer running. The field potential and ROE tabs additionally need a raw data
                // file. newResults is cleared, so Save stays off until something changes.
                bool enable = (Control.enTaskState.Running != e.TaskState);
                // newResults is cleared for Running and for every later OpenFile state, so opening
                // a file always leaves Save disabled.
                this.newResults = false;
                this.enableMenu = enable;
                this.UpdateMenuEnabledState();
                this.PanelRecordingControl.Enabled = enable;
                this.panelMEAControl.Enabled = enable;
                // RawDataFileName is compared with the empty string, so a results-only session
                // leaves field potential and ROE disabled.
                this.EnableTabFPDisplays(enable && control.RawDataFileName != "");
                this.EnableTabROEDisplays(enable && control.RawDataFileName != "");
                this.EnableTabHBDisplays(enable);
                this.EnableTabAveragerDisplays(enable);
                // With enable true, EnableTabQTDisplays asks control.Analyzer.Results for each
                // recording's average on the displayed channel and enables only those that have
                // one.
                this.EnableTabQTDisplays(enable);
            }
            else if (Control.enTask.OpenRawDataFile == e.Task)
            {
                if (Control.enTaskState.Running == e.TaskState)
                {
                    // Without a result file, everything is cleared. With one, only the raw data
                    // displays are cleared, so the loaded results stay on screen.
                    if (control.ResultFileName == "")
                    {
                        this.ClearDisplays();
                        this.panelRecordingControl.ResultFileName = "";
                        // The ROI goes back to 0..1000000 before the new file's trace is drawn.
                        this.ResetTabFPROI();
                    }
                    else
                    {
                        this.ClearDisplaysTabFP();
                        this.panelTabROESelection.ClearData();
                    }
                    this.panelRecordingControl.RawDataFileName = control.RawDataFileName;
                }
                else if (Control.enTaskState.Finished == e.TaskState)
                {
                    if (control.ResultFileName == "")
                    {
                        // A full reset happens only when no results are loaded. Otherwise the
                        // result-driven layout is kept and only the field potential panels are
                        // rebuilt.
                        this.DisplaysReset(control.Settings);
                        // The channel setter pushes the new channel into the MEA control, the full
                        // trace, the ROE plot and the NaPeaks plot, which DisplaysReset has just
                        // rebuilt.
                        this.DisplaySingleChID = control.Settings.MEA.GetTopLeftRecordAndProcessChID();
                        this.panelRecordingControl.ExperimentInfo = control.Settings.Experiment;
                        // The first entry in InfoRecordings becomes the displayed recording.
                        this.DisplayRecordingID = control.Settings.Experiment.InfoRecordings[0].RecordingID;
                        // Notify is switched off only around this code-driven selection, as
                        // everywhere else in this form.
                        this.panelRecordingControl.Notify = false;
                        this.PanelRecordingControl.SetSelectedRecording(this.DisplayRecordingID);
                        this.panelRecordingControl.Notify = true;

                        this.displayNaPeak2DIndex = 0;

                        List<int> selectedRecIDs = control.Settings.Experiment.RecordingIDs;
                        // Recording IDs are shown in ascending order in the ROE plot.
                        selectedRecIDs.Sort();
                        this.panelTabROESelection.RecordingIDs = selectedRecIDs.ToArray();
                        // Every recording starts selected in the ROE plot.
                        this.panelTabROESelection.SetSelected(this.panelTabROESelection.RecordingIDs, true);
                        this.panelTabQTRecordingsPlot.RecordingIDs = control.Settings.Experiment.RecordingIDs.ToArray();
                        this.panelTabQTRecordingsPlot.SetSelected(this.panelTabQTRecordingsPlot.RecordingIDs, true);

                        // ZoomResultDisplaysToFit reads RecordingIDs[0] and DisplayRecordingID,
                        // both set above; the dose axis it sets depends on the parameter selected
                        // in the dose-response plot.
                        this.ZoomResultDisplaysToFit();
                    }
                    else
                    {
                        this.SetTabFPCompleteRawDataTrace(control.Settings);
                        this.SetTabFPMEARawData(control.Settings);
                        this.SetTabFPZoomedRawDataTrace(control.Settings);
                        this.SetTabFPColorMap(control.Settings.MapFieldPotential);
                    }
					// The trace stays hidden until every recording is loaded and the Y range is
					// fitted.
					this.panelTabFPRawDataTrace.TraceVisible = false;
                    this.panelTabROESelection.TracesVisible = false;
                    foreach (int recID in control.Settings.Experiment.RecordingIDs)
                    {
                        // The analog stream GUID is looked up per recording, and that recording's
                        // header is read with it.
                        System.Guid analogStreamGuid = control.GetAnalogStreamGuid(recID);
                        // If the first channel's type is neither Int nor UnsignedShort, rawData
                        // stays null and null is passed on to LoadData, and to the full trace for
                        // the displayed recording.
                        int[] rawData = null;
                        // The sample type of the first channel in the recording's analog stream
                        // decides how the whole stream is read. The stream must hold at least one
                        // channel, or First throws.
                        Branelor.DataStream.InfoChannel infoChannel = control.BranelorDispatcher.RecordingHeader[recID].AnalogStreams[analogStreamGuid].Entities.GetItems().Values.First();
                        if (infoChannel.RawDataType == Branelor.DataStream.enRawDataType.Int)
                        {
                            // First takes the first entry GetChannelData returns and uses its
                            // Value array; First throws if nothing is returned.
                            rawData = control.BranelorDispatcher.GetChannelData<int>(recID, analogStreamGuid, this.DisplaySingleChID).First().Value;
                        }
                        else if (infoChannel.RawDataType == Branelor.DataStream.enRawDataType.UnsignedShort)
                        {
                            // Unsigned samples are shifted by ADZero to signed values. With ADZero
                            // 32768, a sample of 32868 becomes 100.
                            rawData = Array.ConvertAll<ushort, int>(control.BranelorDispatcher.GetChannelData<ushort>(recID, analogStreamGuid, this.DisplaySingleChID).First().Value, x => x - infoChannel.ADZero);
                        }
                        // Only the displayed recording goes into the full trace; every recording
                        // goes into the ROE selection plot.
                        if (recID == this.DisplayRecordingID)
                        {
                            // The whole recording is drawn starting at time stamp 0.
                            this.panelTabFPRawDataTrace.NewRawDataSegment(this.DisplaySingleChID, 0, rawData);
                        }
                        this.panelTabROESelection.LoadData(recID, rawData);
                    }
                    // The cursors are enabled only once all data is in place; the UpdateRawDataROI
                    // branch disables and enables them the same way.
                    this.panelTabFPRawDataTrace.BRANELORCursorEnabled = true;
                    this.panelTabFPZoomedRawData.BRANELORCursorEnabled = true;
                    this.panelTabFPRawDataTrace.NotifyCursorChange();
                    this.panelTabFPRawDataTrace.ZoomToFitY();
					this.panelTabFPRawDataTrace.TraceVisible = true;

                    this.panelTabROESelection.ZoomToFitXIdentical();
                    this.panelTabROESelection.ZoomToFitYIdentical();
                    this.panelTabROESelection.TracesVisible = true;
                }
            }
            else if ((Control.enTask.LoadResultFile == e.Task) || (Control.enTask.ReloadResultFile == e.Task))
            {
                if (Control.enTaskState.Running == e.TaskState)
                {
                    // Without raw data, everything is cleared. With raw data, only the result
                    // displays and the ROE cut-outs are cleared.
                    if (control.RawDataFileName == "")
                    {
                        this.ClearDisplays();
                        this.panelRecordingControl.RawDataFileName = "";
                    }
                    else
                    {
                        this.panelTabROESelection.ClearROI();
                        this.ClearDisplaysTabHB();
                        this.ClearDisplaysTabAverage();
                        this.ClearDisplaysTabQT();
                    }
                    // ResetTabFPROI runs on both paths, so a result load also moves the ROI back
                    // to 0..1000000.
                    this.panelRecordingControl.ResultFileName = control.ResultFileName;
                    this.ResetTabFPROI();
                }
                else if (Control.enTaskState.Finished == e.TaskState)
                {
                    // A reload keeps the current layout, recording and channel; only a fresh load
                    // resets them.
                    if (e.Task != Control.enTask.ReloadResultFile)
                    {
                        this.DisplaysReset(control.Settings);
                        this.DisplaySingleChID = control.Settings.MEA.GetTopLeftRecordAndProcessChID();
                        this.panelRecordingControl.ExperimentInfo = control.Settings.Experiment;
                        this.DisplayRecordingID = control.Settings.Experiment.InfoRecordings[0].RecordingID;
                        this.panelRecordingControl.Notify = false;
                        this.panelRecordingControl.SetSelectedRecording(this.DisplayRecordingID);
                        this.panelRecordingControl.Notify = true;

                        // The ROE list comes from the Analyze settings here, while the raw data
                        // branch above uses Experiment.RecordingIDs.
                        List<int> selectedRecIDs = control.Settings.Analyze.GetRecordingIDs();
                        selectedRecIDs.Sort();
                        this.panelTabROESelection.RecordingIDs = selectedRecIDs.ToArray();
                    }

                    this.displayNaPeak2DIndex = 0;

                    this.ZoomResultDisplaysToFit();
                    
                    foreach (int recID in control.Settings.Analyze.GetRecordingIDs())
                    {
                        // AnalyzeThisRecording becomes the ROE selection, the reverse direction of
                        // OnPanelTabROESelectionEvtRecordingSelectionChanged.
                        bool analyzeRecording = control.Settings.Analyze.GetRecording(recID).AnalyzeThisRecording;
                        List<CardioPlots.IOPlot.CutOut> cutOuts = new List<CardioPlots.IOPlot.CutOut>();
                        // Stored cut-outs are converted to seconds for the plot, so 1234600
                        // becomes 1.2346. This is the inverse of the conversion in
                        // OnPanelTabROESelectionEvtCutOutsChanged.
                        foreach (Branelor.CardioFileIO.PropertyAnalyzeRecording.CutOut cutOut in control.Settings.Analyze.GetRecording(recID).RawDataCutOuts)
                        {
                            cutOuts.Add(new CardioPlots.IOPlot.CutOut(cutOut.Start*0.000001, cutOut.Stop*0.000001));
                        }
                        this.panelTabROESelection.SetSelected(recID, analyzeRecording);
                        this.panelTabROESelection.LoadROI(recID, cutOuts);
                    }

                    // Without a raw data file there are no traces to fit, so the ROE X axis runs
                    // from 0 to the longest recording duration.
                    if (control.RawDataFileName == "")
                    {
                        this.panelTabROESelection.XMin = 0;
                        long maxDuration = 0;
                        foreach (Branelor.CardioFileIO.PropertyExperiment.InfoRecording infoRecording in control.Settings.Experiment.InfoRecordings)
                        {
                            if (infoRecording.Duration > maxDuration)
                            {
                                maxDuration = infoRecording.Duration;
                            }
                        }
                        this.panelTabROESelection.XSpan = maxDuration;
                    }

                    // ZoomResultDisplaysToFit set the NaPeaks span from the first recording; here
                    // it is replaced by the displayed recording's duration.
                    this.panelTabHBNaPeaks.XSpan = control.Settings.Experiment.InfoRecordings[this.DisplayRecordingID].Duration;

                    // Only the displayed recording's peaks on the displayed channel are redrawn,
                    // after that channel's old peaks are cleared.
                    List<Branelor.CardioTools.NaPeak> naPeaks = control.Analyzer.Results.GetNaPeaks(this.DisplayRecordingID, this.DisplaySingleChID);
                    this.panelTabHBNaPeaks.ClearData(this.DisplaySingleChID);
                    foreach (Branelor.CardioTools.NaPeak naPeak in naPeaks)
                    {
                        this.panelTabHBNaPeaks.AddPeak(this.DisplaySingleChID, naPeak.MinimumTimeStamp, naPeak.MinimumAmplitude, naPeak.MaximumTimeStamp, naPeak.MaximumAmplitude);
                    }

                    // The colour map selection follows the displayed recording's propagation mode.
                    // OnePerElectrode also clears the single selection with -1.
                    if (control.Settings.Analyze.GetRecording(this.DisplayRecordingID).PropagationPath == Branelor.CardioTools.enPropagationPath.Complete)
                    {
                        this.panelTabHBLatencyColorMap.InteractivePictureBox.SelectionMode = CardioPlots.InteractivePictureBox.enSelectionMode.Select;
                        this.panelTabHBLatencyColorMap.InteractivePictureBox.SelectedPatches = this.control.Settings.Analyze.GetRecording(this.DisplayRecordingID).PropagationPathElectrodeIDs;
                    }
                    else if (control.Settings.Analyze.GetRecording(this.displayRecordingID).PropagationPath == Branelor.CardioTools.enPropagationPath.OnePerElectrode)
                    {
                        this.panelTabHBLatencyColorMap.InteractivePictureBox.SelectionMode = CardioPlots.InteractivePictureBox.enSelectionMode.SelectOnlyOne;
                        this.panelTabHBLatencyColorMap.InteractivePictureBox.SelectedPatches = new List<int>();
                        this.panelTabHBLatencyColorMap.InteractivePictureBox.SelectedPatch = -1;
                    }
                    // Requests the propagation snapshot for NaPeak2D index 0 of the displayed
                    // recording, using the selection mode set just above.
                    this.control.SnapshotNaPeakPropagation(this.DisplayRecordingID, this.displayNaPeak2DIndex);

                    foreach (int chID in this.control.Analyzer.Results.GetChIDs(this.DisplayRecordingID))
                    {
                        Branelor.CardioFileIO.Results.Average average = this.control.Analyzer.Results.GetAverage(this.DisplayRecordingID, chID);
                        if (average != null)
                        {
                            this.panelTabAveragerMEARawData.NewRawDataSegment(chID, average.Mean);
                            if (this.panelTabAveragerChannelOverlay.HasTrace(chID))
                            {
                                // Averages start AveragePreHBInterval before the beat, hence the
                                // negative start.
                                this.panelTabAveragerChannelOverlay.NewAverage(chID, -control.Settings.Analyze.GetRecording(this.DisplayRecordingID).AveragePreHBInterval, average.Mean, average.Samples);
                            }
                        }
                    }
                    // The recording overlay keeps its channel and reloads the averages of every
                    // recording for it.
                    this.LoadTabAveragerRecordingOverlayResults(this.panelTabAveragerRecordingOverlay.ChannelID);

                    // Every recording starts selected; LoadPanelTabQTRecordingsPlotData then
                    // deselects and disables each recording in InfoRecordings that has no average
                    // on the displayed channel.
                    this.panelTabQTRecordingsPlot.RecordingIDs = control.Settings.Experiment.RecordingIDs.ToArray();
                    this.panelTabQTRecordingsPlot.SetSelected(this.panelTabQTRecordingsPlot.RecordingIDs, true);
                    this.LoadPanelTabQTRecordingsPlotData(this.DisplaySingleChID);
                    this.LoadPanelTabQTDoseResponsePlotData(this.DisplaySingleChID);
                    this.panelTabQTDoseResponsePlot.ZoomToFitX();
                    this.panelTabQTDoseResponsePlot.ZoomToFitY();
                }
            }
            else if (Control.enTask.UpdateRawDataROI == e.Task)
            {
                if (Control.enTaskState.Running == e.TaskState)
                {
                    // While OpenFile is running, that task owns the enabled state of these panels,
                    // so the ROI update leaves them alone. The same check guards the re-enabling
                    // below.
                    if (control.GetTaskState(Control.enTask.OpenFile) != Control.enTaskState.Running)
                    {
                        this.panelMEAControl.Enabled = false;
                        this.panelRecordingControl.Enabled = false;
                        this.panelTabFPRawDataTrace.BRANELORCursorEnabled = false;
                        this.panelTabFPZoomedRawData.BRANELORCursorEnabled = false;
                    }
                }
                else if (Control.enTaskState.Finished == e.TaskState)
                {
                    // The ROI bounds become the X range of both detail plots. X1 1000000 and X2
                    // 3000000 give XMin 1000000 and XSpan 2000000.
                    long left = this.RawDataROIX1;
                    long right = this.RawDataROIX2;
                    this.panelTabFPMEARawData.ClearData();
                    this.panelTabFPMEARawData.XMin = left;
                    this.panelTabFPMEARawData.XSpan = right - left;
                    this.panelTabFPZoomedRawData.ClearData();
                    this.panelTabFPZoomedRawData.XMin = left;
                    this.panelTabFPZoomedRawData.XSpan = right - left;
                    // Buffer.ChIDs are the channels loaded for the ROI; each one is copied into
                    // the MEA grid and, if it has a trace there, into the zoomed plot.
                    int[] chIDs = control.Buffer.ChIDs;
                    for (int i = 0; i < chIDs.Length; i++)
                    {
                        List<int> data = new List<int>();
                        // The MEA overview is drawn starting at left, which can be negative. One
                        // zero is prepended per sample of -left so the buffer data lines up after
                        // it; left -2000 with a tick of 100 adds 20 zeros. The zoomed plot gets the
                        // unpadded data, with control.Buffer.From as its start.
                        if (left < 0)
                        {
                            // The cursor handler and ResetTabFPROI both store X1 as a tick
                            // multiple, so after them this division leaves no remainder.
                            data.AddRange(new int[-left / control.Settings.DataSource.Tick]);
                        }
                        data.AddRange(control.Buffer.Get(chIDs[i]));
                        this.panelTabFPMEARawData.NewRawDataSegment(chIDs[i], data.ToArray());
                        // Channels without a trace in the zoomed plot go to the MEA grid only.
                        if (this.panelTabFPZoomedRawData.HasTrace(chIDs[i]))
                        {
                            this.panelTabFPZoomedRawData.NewRawDataSegment(chIDs[i], control.Buffer.From, control.Buffer.Get(chIDs[i]));
                        }
                    }
                    
                    if (control.GetTaskState(Control.enTask.OpenFile) != Control.enTaskState.Running)
                    {
                        this.panelTabFPRawDataTrace.BRANELORCursorEnabled = true;
                        this.panelTabFPZoomedRawData.BRANELORCursorEnabled = true;
                        this.panelMEAControl.Enabled = true;
                        this.panelRecordingControl.Enabled = true;
                    }
                    this.panelTabFPZoomedRawData.NotifyCursorChange();
                }
            }
            else if (Control.enTask.CreateFPMovie == e.Task)
            {
                if (Control.enTaskState.Running == e.TaskState)
                {
                    // While the movie runs the full trace is disabled; Finished enables it again
                    // and calls MovieFinished on the zoomed plot.
                    this.panelTabFPRawDataTrace.Enabled = false;
                }
                else if (Control.enTaskState.Finished == e.TaskState)
                {
                    this.panelTabFPRawDataTrace.Enabled = true;
                    this.panelTabFPZoomedRawData.MovieFinished();
                }
            }
            else if (Control.enTask.ReAnalyze == e.Task)
            {
                if (Control.enTaskState.Running == e.TaskState)
                {
                    // Re-analysis stops playback and movies, then locks everything except the
                    // NaPeaks plot, which OnAnalyzerEvtNaPeak fills as peaks arrive.
                    this.FinishTasks();
                    this.enableMenu = false;
                    this.UpdateMenuEnabledState();
                    this.PanelRecordingControl.Enabled = false;
                    this.panelMEAControl.Enabled = false;
                    this.EnableTabFPDisplays(false);
                    this.EnableTabROEDisplays(false);

                    this.panelTabHBNaPeaks.Enabled = true;
                    this.panelTabHBRawDataWithDetection.Enabled = false;
                    this.panelTabHBPropagation.Enabled = false;
                    this.panelTabHBLatencyColorMap.Enabled = false;
                    // Every QT recording is disabled, while the recordings plot itself stays
                    // enabled.
                    this.panelTabQTRecordingsPlot.EnableRecordings(this.panelTabQTRecordingsPlot.RecordingIDs, false);
                    this.panelTabQTDoseResponsePlot.Enabled = false;

                    this.panelTabHBNaPeaks.ClearData();
                    this.panelTabHBPropagation.RemoveTraces();
                    
                    this.panelTabAveragerMEARawData.ClearData();
                    this.panelTabAveragerChannelOverlay.ClearData();
                    this.panelTabAveragerRecordingOverlay.ClearData();
                    // Axes are set from the settings now, before new averages arrive through
                    // OnAnalyzerEvtHBAverage.
                    this.ZoomResultDisplaysToFit();
                    
                    this.panelTabQTRecordingsPlot.ClearDisplays();
                    // Notify is off while selection and enabled state are reset for all recordings
                    // at once; PerformLayout then lays the plot out.
                    this.panelTabQTRecordingsPlot.Notify = false;
                    this.panelTabQTRecordingsPlot.SetSelected(this.panelTabQTRecordingsPlot.RecordingIDs, true);
                    this.panelTabQTRecordingsPlot.EnableRecordings(this.panelTabQTRecordingsPlot.RecordingIDs, false);
                    this.panelTabQTRecordingsPlot.Notify = true;
                    this.panelTabQTRecordingsPlot.PerformLayout();
                    // micro_gal recordings get their dose label up front, with a sample count of 0
                    // until an average arrives.
                    foreach (int recID in control.Settings.Analyze.GetRecordingIDs())
                    {
                        if (control.Settings.Experiment.InfoRecordings[recID].RecordingType == Branelor.CardioFileIO.enRecordingType.micro_gal)
                        {
                            string doseStr = Branelor.Tools.Convert.Dose(control.Settings.Experiment.InfoRecordings[recID].Dose);
                            this.panelTabQTRecordingsPlot.SetRecordingInfo(recID, doseStr, 0);
                        }
                    }
                    this.panelTabQTDoseResponsePlot.RemoveAll();
                }
                else if (Control.enTaskState.Finished == e.TaskState)
                {
                    // New analysis results are unsaved, so Save becomes available.
                    this.newResults = true;
                    this.enableMenu = true;
                    this.UpdateMenuEnabledState();
                    this.PanelRecordingControl.Enabled = true;
                    this.panelMEAControl.Enabled = true;
                    this.EnableTabFPDisplays(true);
                    this.EnableTabROEDisplays(true);
                    this.EnableTabHBDisplays(true);

                    this.panelTabQTRecordingsPlot.EnableRecordings(this.panelTabQTRecordingsPlot.RecordingIDs, true);
                    this.panelTabQTDoseResponsePlot.Enabled = true;
                    // Recordings without an average on the displayed channel are deselected and
                    // disabled in the QT plot.
                    foreach (int recID in this.panelTabQTRecordingsPlot.RecordingIDs)
                    {
                        if (control.Analyzer.Results.GetAverage(recID, DisplaySingleChID) == null)
                        {
                            panelTabQTRecordingsPlot.SetSelected(recID, false);
                            panelTabQTRecordingsPlot.EnableRecording(recID, false);
                        }
                    }
                }
            }
        }

        private void UpdateMenuEnabledState()
        {
            // The designer starts Save, Export and Analyze Raw Data disabled; after that their
            // state changes only through this method.
            this.menuFileOpenRawData.Enabled = this.enableMenu;
            this.menuFileOpenResultFile.Enabled = this.enableMenu;
            // Save needs both an unlocked menu and unsaved results. The other items depend on
            // enableMenu only.
            this.menuFileSaveResultFile.Enabled = this.enableMenu && this.newResults;
            this.menuFileExport.Enabled = this.enableMenu;
            this.menuFileExit.Enabled = this.enableMenu;
            this.menuToolsAnalyzeRawData.Enabled = this.enableMenu;
        }

        private void FinishTasks()
        {
            // Stops playback and every movie, so nothing keeps running across a file open or a
            // re-analysis.
            this.StopPlayBackTimer();
            // The propagation recorder is stopped first, then the field potential creator and
            // recorder; MovieFinished resets the movie controls on each panel involved.
            this.control.MovieRecorderPropagation.Stop();
            this.panelTabHBLatencyColorMap.MovieFinished();
            
            this.control.MovieCreatorFP.StopMovie();
            this.control.MovieRecorderFP.Stop();
            this.panelTabFPZoomedRawData.MovieFinished();
            this.panelTabFPColorMap.MovieFinished();
        }

        private void ZoomResultDisplaysToFit()
        {
            // left is 0 for the heartbeat plots and is reused below for the averager window.
            long left = 0;
            // The heartbeat plots start with the duration of the first entry in RecordingIDs, so
            // RecordingIDs must not be empty.
            long right = control.Settings.Experiment.InfoRecordings[control.Settings.Experiment.RecordingIDs[0]].Duration;
            this.panelTabHBNaPeaks.XMin = left;
            this.panelTabHBNaPeaks.XSpan = right;

            // The detection plot goes back to 0..1000000, the axis it was given in DisplaysInit.
            this.panelTabHBRawDataWithDetection.XMin = 0;
            this.panelTabHBRawDataWithDetection.XSpan = 1000000;

            this.panelTabHBPropagation.XMin = left;
            this.panelTabHBPropagation.XSpan = right;

            // Both values start at long.MinValue, so the loop picks the largest pre-beat and
            // post-beat intervals among the micro_gal recordings. The two maxima may come from
            // different recordings. Example: pre 50000 and 80000, post 500000 and 450000 give XMin
            // -80000 and XSpan 580000 for the recording overlay and the QT plot. Without any
            // micro_gal recording, the displayed recording's window is taken.
            long maxPreHBInterval = long.MinValue;
            long maxPostHBInterval = long.MinValue;
            foreach (int recID in control.Settings.Experiment.RecordingIDs)
            {
                if (control.Settings.Experiment.InfoRecordings[recID].RecordingType == Branelor.CardioFileIO.enRecordingType.micro_gal)
                {
                    if (control.Settings.Analyze.GetRecording(recID).AveragePreHBInterval > maxPreHBInterval)
                    {
                        maxPreHBInterval = control.Settings.Analyze.GetRecording(recID).AveragePreHBInterval;
                    }
                    if (control.Settings.Analyze.GetRecording(recID).AveragePostHBInterval > maxPostHBInterval)
                    {
                        maxPostHBInterval = control.Settings.Analyze.GetRecording(recID).AveragePostHBInterval;
                    }
                }
            }
            if (maxPreHBInterval == long.MinValue)
            {
                maxPreHBInterval = control.Settings.Analyze.GetRecording(this.DisplayRecordingID).AveragePreHBInterval;
                maxPostHBInterval = control.Settings.Analyze.GetRecording(this.DisplayRecordingID).AveragePostHBInterval;
            }
            // The averager MEA plot and channel overlay use only the displayed recording's window.
            // Pre 50000 and post 500000 give XMin -50000 and XSpan 550000.
            left = -control.Settings.Analyze.GetRecording(this.DisplayRecordingID).AveragePreHBInterval;
            right = control.Settings.Analyze.GetRecording(this.DisplayRecordingID).AveragePreHBInterval + control.Settings.Analyze.GetRecording(this.DisplayRecordingID).AveragePostHBInterval;
            this.panelTabAveragerMEARawData.XMin = left;
            this.panelTabAveragerMEARawData.XSpan = right;
            // The recording overlay and the QT plot share the widest micro_gal window found above,
            // while the other averager plots use the displayed recording's window.
            this.panelTabAveragerRecordingOverlay.XMin = -maxPreHBInterval;
            this.panelTabAveragerRecordingOverlay.XSpan = maxPreHBInterval + maxPostHBInterval;
            this.panelTabAveragerChannelOverlay.XMin = left;
            this.panelTabAveragerChannelOverlay.XSpan = right;

            this.panelTabQTRecordingsPlot.XMin = -maxPreHBInterval;
            this.panelTabQTRecordingsPlot.XSpan = maxPreHBInterval + maxPostHBInterval;

            // For repetitive experiments, LoadPanelTabQTDoseResponsePlotData later sets its own
            // linear axis from 0 to the highest recording ID, and its callers then fit X.
            if (control.Settings.Experiment.Experiment == Branelor.CardioFileIO.enExperiment.Repetitive)
            {
                // For repetitive runs, the normalised plot starts at 1 and spans count - 1, so 6
                // recordings give 1 to 6. The absolute plot runs from 0 to 6.
                if (propTabQTDoseResponsePlot.SelectedPlotParameter == "Normalized")
                {
                    this.panelTabQTDoseResponsePlot.XMin = 1;
                    this.panelTabQTDoseResponsePlot.XSpan = control.Settings.Experiment.RecordingIDs.Count - 1;
                }
                else if (propTabQTDoseResponsePlot.SelectedPlotParameter == "Absolute")
                {
                    this.panelTabQTDoseResponsePlot.XMin = 0;
                    this.panelTabQTDoseResponsePlot.XSpan = control.Settings.Experiment.RecordingIDs.Count;
                }
            }
            else if (control.Settings.Experiment.Experiment == Branelor.CardioFileIO.enExperiment.DoseResponse)
            {
                // With at least two recordings, the normalised dose axis starts at the dose of the
                // second ID. Its span is set to the last dose, so the axis ends at that start plus
                // the last dose.
                if ((propTabQTDoseResponsePlot.SelectedPlotParameter == "Normalized") && (control.Settings.Experiment.RecordingIDs.Count > 1))
                {
                    this.panelTabQTDoseResponsePlot.XMin = control.Settings.Experiment.GetDose(control.Settings.Experiment.RecordingIDs[1]);
                    this.panelTabQTDoseResponsePlot.XSpan = control.Settings.Experiment.GetDose(control.Settings.Experiment.RecordingIDs[control.Settings.Experiment.RecordingIDs.Count - 1]);
                }
                else if (propTabQTDoseResponsePlot.SelectedPlotParameter == "Absolute")
                {
                    // The absolute axis starts at 1, in line with non-positive doses being plotted
                    // at 1.
                    this.panelTabQTDoseResponsePlot.XMin = 1;
                    // Absolute applies with any number of recordings; Normalized with a single
                    // recording runs neither branch, and the dose axis keeps its range.
                    this.panelTabQTDoseResponsePlot.XSpan = control.Settings.Experiment.GetDose(control.Settings.Experiment.RecordingIDs[control.Settings.Experiment.RecordingIDs.Count - 1]);
                }
            }
        }

        private void ResetTabFPROI()
        {
            // The ROI goes back to the 0 to 1000000 range set in DisplaysInit.
            this.RawDataROIX1 = 0;
            this.RawDataROIX2 = 1000000;
            // The centre cursor sits at half the span, with a 200000-wide interval around it. A
            // span of 1000000 gives the cursor at 500000 and the interval 400000 to 600000, the
            // same values DisplaysInit gives the zoomed plot. Because X1 is 0, the half-span is
            // also the midpoint, and XSpan equals X2.
            long middle = (RawDataROIX2 - RawDataROIX1) / 2L;
            long left = middle - 100000L;
            long right = middle + 100000L;
            this.panelTabFPRawDataTrace.SetCursorXInterval(RawDataROIX1, RawDataROIX2, false);
            this.panelTabFPZoomedRawData.XMin = RawDataROIX1;
            this.panelTabFPZoomedRawData.XSpan = RawDataROIX2;
            this.panelTabFPZoomedRawData.SetCursorX(middle, false);
            this.panelTabFPZoomedRawData.SetCursorXInterval(left, right, false);
        }


        private void OnControlEvtBranelorDispatcherState(Branelor.Dispatcher.DispatcherBase.StateEventArgs e)
        {
            if (InvokeRequired)
            {
                Invoke(new MainForm.Delegate_OnControl_EvtBranelorDispatcherState(this.OnControlEvtBranelorDispatcherState), e);
                return;
            }
            
            // On Sync for a different recording, the selection and displays follow the dispatcher.
            // Sync for the recording already shown is ignored.
            if ((e.State == Branelor.Dispatcher.DispatcherBase.enState.Sync) && (this.displayRecordingID != e.Recording))
            {
                this.panelRecordingControl.Notify = false;
                this.PanelRecordingControl.SetSelectedRecording(e.Recording);
                this.panelRecordingControl.Notify = true;
                // Unlike OnPanelRecordingControlEvtRecording, this path does not disable and
                // re-enable the panels around SwitchRecording.
                this.SwitchRecording(e.Recording);
            }
        }

        private void OnSettingsMapFieldPotentialEvtReset(IxvoVex.MapCreatorProperty.ResetEventArgs e)
        {
            if (this.InvokeRequired)
            {
                Invoke(new Delegate_OnSettingsMap_EvtReset(this.OnSettingsMapFieldPotentialEvtReset), e);
                return;
            }
            this.SetTabFPColorMap(e.Property);
        }

        private void OnSettingsMapNaPeak2DEvtReset(IxvoVex.MapCreatorProperty.ResetEventArgs e)
        {
            if (this.InvokeRequired)
            {
                Invoke(new Delegate_OnSettingsMap_EvtReset(this.OnSettingsMapNaPeak2DEvtReset), e);
                return;
            }
            // Patches are rebuilt from the new map geometry before the selection is applied to
            // them.
            this.SetTabHBColorMapPatches(this.control.Settings);
            this.SetTabHBColorMap(control.Settings);
        }

        private void OnAnalyzeEvtPropertyAnalyzeRecordingChanged(object sender, Branelor.CardioFileIO.PropertyAnalyze.PropertyAnalyzeRecordingChangedEventArgs e)
        {
            if (this.InvokeRequired)
            {
                Invoke(new Delegate_OnSettingsAnalyzeRecording_EvtPropagationPath(this.OnAnalyzeEvtPropertyAnalyzeRecordingChanged), sender, e);
                return;
            }

            // The map selection is updated only when the path, or all values, of the displayed
            // recording change.
            if (e.RecordingID == this.DisplayRecordingID)
            {
                if ((e.ChangedValue == Branelor.CardioFileIO.PropertyAnalyzeRecording.enValue.PropagationPath) || (e.ChangedValue == Branelor.CardioFileIO.PropertyAnalyzeRecording.enValue.All))
                {
                    if (e.PropertyAnalyzeRecording.PropagationPath == Branelor.CardioTools.enPropagationPath.Complete)
                    {
                        panelTabHBLatencyColorMap.ButtonSetPropagationPath.Checked = true;
                        panelTabHBLatencyColorMap.InteractivePictureBox.SelectionMode = CardioPlots.InteractivePictureBox.enSelectionMode.Select;
                        // Same three steps as SetTabHBColorMap, here run when the settings change
                        // rather than on a map reset.
                        panelTabHBLatencyColorMap.InteractivePictureBox.SelectedPatches = control.Settings.Analyze.GetRecording(displayRecordingID).PropagationPathElectrodeIDs;
                    }
                    else
                    {
                        panelTabHBLatencyColorMap.ButtonSetPropagationPath.Checked = false;
                        panelTabHBLatencyColorMap.InteractivePictureBox.SelectionMode = CardioPlots.InteractivePictureBox.enSelectionMode.SelectOnlyOne;
                        panelTabHBLatencyColorMap.InteractivePictureBox.SelectedPatches = new List<int>();
                    }
                }
            }
        }

        private void OnMapCreatorFPEvtNewMap(object sender, IxvoVex.MapCreator.NewMapEventArgs e)
        {
            if (InvokeRequired)
            {
                Invoke(new MainForm.Delegate_OnMapCreator_EvtNewMap(this.OnMapCreatorFPEvtNewMap), sender, e);
                return;
            }
            // The zoomed plot's progress indicator moves to the map's time stamp before the map is
            // drawn, so both show the same time.
            this.panelTabFPZoomedRawData.ProgressIndicatorX = e.TimeStamp;
            this.panelTabFPColorMap.SetColorMap(e.Map, e.TimeStamp);
        }

        private void OnMapCreatorFPEvtNewLegend(object sender, IxvoVex.MapCreator.NewLegendEventArgs e)
        {
            if (this.InvokeRequired)
            {
                Invoke(new MainForm.Delegate_OnMapCreator_EvtNewLegend(this.OnMapCreatorFPEvtNewLegend), sender, e);
                return;
            }

            this.panelTabFPColorMap.SetColorMapLegend(e.Legend);

            // The legend is added to the movie file only while recording.
            if (this.control.MovieRecorderFP.IsRecording)
            {
                this.control.MovieRecorderFP.AddLegend(e.Legend);
            }
        }

        private void OnMapCreatorPropagationEvtNewMap(object sender, IxvoVex.MapCreator.NewMapEventArgs e)
        {
            if (this.InvokeRequired)
            {
                Invoke(new MainForm.Delegate_OnMapCreator_EvtNewMap(this.OnMapCreatorPropagationEvtNewMap), sender, e);
                return;
            }

            // Same pairing for propagation: the NaPeaks plot marks the time of the new latency
            // map.
            this.panelTabHBNaPeaks.ProgressIndicatorX = e.TimeStamp;
            this.panelTabHBLatencyColorMap.SetColorMap(e.Map, e.TimeStamp);

            // In single-electrode mode with a patch selected, every new map also reloads that
            // electrode's raw data around the map time.
            if ((panelTabHBLatencyColorMap.InteractivePictureBox.SelectionMode == CardioPlots.InteractivePictureBox.enSelectionMode.SelectOnlyOne) && (panelTabHBLatencyColorMap.InteractivePictureBox.SelectedPatch != -1))
            {
                int recID = this.DisplayRecordingID;
                int chID = panelTabHBLatencyColorMap.InteractivePictureBox.SelectedPatch;
                long ts = e.TimeStamp;
                // The map's time stamp is the fallback centre when the electrode has no latency in
                // the current NaPeak2D event.
                this.LoadDataPanelTabHBRawData(recID, chID, ts);
            }
        }

        private void OnMapCreatorPropagationEvtNewLegend(object sender, IxvoVex.MapCreator.NewLegendEventArgs e)
        {
            if (this.InvokeRequired)
            {
                Invoke(new MainForm.Delegate_OnMapCreator_EvtNewLegend(this.OnMapCreatorPropagationEvtNewLegend), sender, e);
                return;
            }

            this.panelTabHBLatencyColorMap.SetColorMapLegend(e.Legend);

            if (this.control.MovieRecorderPropagation.IsRecording)
            {
                this.control.MovieRecorderPropagation.AddLegend(e.Legend);
            }
        }
  
        private void OnMovieCreatorFPEvtState(object sender, Branelor.CardioFileIO.Movie.MovieCreator.StateEventArgs e)
        {
            if (this.InvokeRequired)
            {
                Invoke(new Delegate_OnMovieCreatorFP_EvtState(this.OnMovieCreatorFPEvtState), sender, e);
                return;
            }

            if ((e.Task == Branelor.CardioFileIO.Movie.MovieCreator.enTask.CreateMovie) && (e.TaskState != Branelor.CardioFileIO.Movie.MovieCreator.enTaskState.Running) && (e.TaskState == Branelor.CardioFileIO.Movie.MovieCreator.enTaskState.Finished))
            {
                // When the FP movie is finished, the panels are reset and any recording of it is
                // stopped.
                this.panelTabFPZoomedRawData.MovieFinished();
                this.panelTabFPColorMap.MovieFinished();
                // Stop runs only while the field potential recorder is recording.
                if (this.control.MovieRecorderFP.IsRecording)
                {
                    this.control.MovieRecorderFP.Stop();
                }
            }
        }

        private void OnMovieRecorderFPEvtState(object sender, Branelor.CardioFileIO.Movie.MovieRecorder.StateEventArgs e)
        {
            if (this.InvokeRequired)
            {
                Invoke(new Delegate_OnMovieRecorderFP_EvtState(this.OnMovieRecorderFPEvtState), sender, e);
                return;
            }

            if (e.Task == Branelor.CardioFileIO.Movie.MovieRecorder.enTask.Record)
            {
                // Any state other than Running, not only Finished, turns the recording marker off.
                if (e.TaskState == Branelor.CardioFileIO.Movie.MovieRecorder.enTaskState.Running)
                {
                    this.panelTabFPColorMap.MovieRecordingOn = true;
                }
                else
                {
                    this.panelTabFPColorMap.MovieRecordingOn = false;
                }
            }
        }

        private void OnMovieRecorderPropagationEvtState(object sender, Branelor.CardioFileIO.Movie.MovieRecorder.StateEventArgs e)
        {
            if (this.InvokeRequired)
            {
                Invoke(new Delegate_OnMovieRecorderPropagation_EvtState(this.OnMovieRecorderPropagationEvtState), sender, e);
                return;
            }

            if (e.Task == Branelor.CardioFileIO.Movie.MovieRecorder.enTask.Record)
            {
                // Same rule as for the field potential recorder.
                if (e.TaskState == Branelor.CardioFileIO.Movie.MovieRecorder.enTaskState.Running)
                {
                    this.panelTabHBLatencyColorMap.MovieRecordingOn = true;
                }
                else
                {
                    this.panelTabHBLatencyColorMap.MovieRecordingOn = false;
                }
            }
        }

        private void OnAnalyzerEvtError(object sender, CardioInstruments.Analyzer.ErrorEventArgs e)
        {
            if (InvokeRequired)
            {
                Invoke(new Delegate_OnAnalyzer_EvtError(this.OnAnalyzerEvtError), sender, e);
                return;
            }

            // The warning dialog is modal and is reached through Invoke, so the analyzer thread
            // that raised the error waits until the dialog is closed. Ticking DisableWarning sends
            // the error back with false.
            CardioPlots.Dlg.DlgWarning dlgWarning = new CardioPlots.Dlg.DlgWarning();
            dlgWarning.Icon = global::Cardio2DPlus.Properties.Resources.Cardio2DPlus;
            dlgWarning.ModulName = "Analyzer";
            dlgWarning.Warning = e.Message;
            dlgWarning.StartPosition = FormStartPosition.CenterScreen;
            dlgWarning.FormBorderStyle = FormBorderStyle.FixedSingle;
            dlgWarning.ShowDialog();
            if (dlgWarning.DisableWarning)
            {
                control.Analyzer.SendEvtError(e.Error, false);
            }
        }

        private void OnAnalyzerEvtHBAverage(object sender, CardioInstruments.Analyzer.HBAverageEventArgs e)
        {
            if (InvokeRequired)
            {
                Invoke(new Delegate_OnAnalyzer_EvtHBAverage(this.OnAnalyzerEvtHBAverage), sender, e);
                return;
            }

            // Per-channel averages update the MEA plot and channel overlay only for the displayed
            // recording. The recording overlay and QT plot below take every recording.
            if (e.RecordingID == this.DisplayRecordingID)
            {
                // The channel is cleared before its new mean is written, so the grid shows one
                // mean per channel.
                this.panelTabAveragerMEARawData.ClearData(e.Average.ChID);
                this.panelTabAveragerMEARawData.NewRawDataSegment(e.Average.ChID, e.Average.MeanHB);
                if (this.panelTabAveragerChannelOverlay.HasTrace(e.Average.ChID))
                {
                    this.panelTabAveragerChannelOverlay.ClearData(e.Average.ChID);
                    this.panelTabAveragerChannelOverlay.NewAverage(e.Average.ChID, -control.Settings.Analyze.GetRecording(this.displayRecordingID).AveragePreHBInterval, e.Average.MeanHB, e.Average.Samples);
                }
            }
            if ((e.Average != null) && (e.Average.ChID == this.panelTabAveragerRecordingOverlay.ChannelID))
            {
                // If the overlay's channel name no longer matches the settings, the method returns
                // here, and the QT update below is skipped as well.
                if (this.panelTabAveragerRecordingOverlay.ChannelName != control.Settings.MEA.Channels[e.Average.ChID].Name)
                {
                    return;
                }
                // micro_M maps to Effect and micro_gal to DoseResponse. Any type not listed is
                // shown as Control.
                CardioPlots.IOPlot.enRecordingType type = CardioPlots.IOPlot.enRecordingType.Control;
                switch (control.Settings.Experiment.InfoRecordings[e.RecordingID].RecordingType)
                {
                    case Branelor.CardioFileIO.enRecordingType.Washout:
                        {
                            type = CardioPlots.IOPlot.enRecordingType.Washout;
                            break;
                        }
                    case Branelor.CardioFileIO.enRecordingType.micro_M:
                        {
                            type = CardioPlots.IOPlot.enRecordingType.Effect;
                            break;
                        }
                    case Branelor.CardioFileIO.enRecordingType.micro_gal:
                        {
                            type = CardioPlots.IOPlot.enRecordingType.DoseResponse;
                            break;
                        }
                    case Branelor.CardioFileIO.enRecordingType.Control:
                        {
                            type = CardioPlots.IOPlot.enRecordingType.Control;
                            break;
                        }
                }
                // Each recording's trace starts at minus its own pre-beat interval, so recordings
                // with different windows line up at the beat.
                this.panelTabAveragerRecordingOverlay.SetRecordingData(e.RecordingID, type, -control.Settings.Analyze.GetRecording(e.RecordingID).AveragePreHBInterval, e.Average.MeanHB, e.Average.Samples);
                this.panelTabAveragerRecordingOverlay.UpdateLabelChID();
                this.panelTabAveragerRecordingOverlay.ZoomToFitX();
            }
            if ((e.Average != null) && (e.Average.ChID == this.DisplaySingleChID))
            {
                // QT data is pushed only while the QT analyzer is on.
                if (control.Settings.Analyze.QTAnalyzerOn)
                {
                    // SetData gets the recording's pre-beat interval, the same start offset the QT
                    // loaders pass.
                    this.panelTabQTRecordingsPlot.SetData(e.RecordingID, e.Average.MeanHB, control.Settings.Analyze.GetRecording(e.RecordingID).AveragePreHBInterval);
                    // The dose label and the sample count of the average are refreshed with each
                    // new average.
                    this.panelTabQTRecordingsPlot.SetRecordingInfo(e.RecordingID, Branelor.Tools.Convert.Dose(control.Settings.Experiment.InfoRecordings[e.RecordingID].Dose), e.Average.Samples);
                }
            }
        }

        private void OnAnalyzerEvtNaPeak(object sender, CardioInstruments.Analyzer.NaPeakEventArgs e)
        {
            if (InvokeRequired)
            {
                Invoke(new Delegate_OnAnalyzer_EvtNaPeak(this.OnAnalyzerEvtNaPeak), sender, e);
                return;
            }

            // Peaks of other recordings are not drawn now; SwitchRecording reads them from Results
            // when that recording is shown.
            if (e.RecordingID == displayRecordingID)
            {
                // e.ChID is passed without comparing it to DisplaySingleChID, so peaks from every
                // channel of the displayed recording are added.
                panelTabHBNaPeaks.AddPeak(e.ChID, e.NaPeak.MinimumTimeStamp, e.NaPeak.MinimumAmplitude, e.NaPeak.MaximumTimeStamp, e.NaPeak.MaximumAmplitude);
                // Y is fitted again after every peak.
                panelTabHBNaPeaks.ZoomToFitY();
            }
        }

        private void OnAnalyzerEvtPath(object sender, CardioInstruments.Analyzer.PathEventArgs e)
        {
            if (InvokeRequired)
            {
                Invoke(new Delegate_OnAnalyzer_EvtPath(this.OnAnalyzerEvtPath), sender, e);
                return;
            }

            // Trace IDs are recording IDs. OnPanelTabHBPropagationEvtDataPointClick relies on this
            // to switch to the clicked recording.
            if (!panelTabHBPropagation.HasTrace(e.RecordingID))
            {
                panelTabHBPropagation.AddTrace(e.RecordingID, "Recording " + e.RecordingID, true, false, true);
            }
            // Only the selected parameter is plotted; OnPanelTabHBPropagationEvtControl clears the
            // plot and reruns AnalyzePath when the selection changes.
            if (this.propTabHBPropagation.SelectedPlotParameter == enParameterType.Latency.ToString())
            {
                panelTabHBPropagation.AddData(e.RecordingID, e.Path.TimeStamp, e.Path.Complete.Latency);
                panelTabHBPropagation.ZoomToFitY();
            }
            else if ((this.propTabHBPropagation.SelectedPlotParameter == enParameterType.Velocity.ToString()) && double.IsNaN(e.Path.Complete.Velocity) == false)
            {
                panelTabHBPropagation.AddData(e.RecordingID, e.Path.TimeStamp, e.Path.Complete.Velocity);
                panelTabHBPropagation.ZoomToFitY();
            }
        }

        private void OnAnalyzerEvtState(object sender, CardioInstruments.Analyzer.StateEventArgs e)
        {
            if (InvokeRequired)
            {
                Invoke(new Delegate_OnAnalyzer_EvtState(this.OnAnalyzerEvtState), sender, e);
                return;
            }

            if (e.Task == CardioInstruments.Analyzer.enTask.Cut_in_NaPeaks_and_HBAverages)
            {
                // Cut_in_NaPeaks_and_HBAverages disables and clears the heartbeat tab for any
                // state of that task, including Finished.
                EnableTabHBDisplays(false);
                ClearDisplaysTabHB();
            }
            else if (e.Task == CardioInstruments.Analyzer.enTask.AnalyzePropagation)
            {
                if (e.TaskState == CardioInstruments.Analyzer.enTaskState.Running)
                {
                    // Only the Running state of AnalyzePropagation empties the plot; paths then
                    // arrive through OnAnalyzerEvtPath.
                    this.panelTabHBPropagation.RemoveAll();
                }
            }

        }

        private void OnAnalyzerEvtTDetectionInAverage(object sender, CardioInstruments.Analyzer.QTDetectionInAverageEventArgs e)
        {
            if (InvokeRequired)
            {
                Invoke(new Delegate_OnAnalyzer_EvtTDetectionFromAverage(this.OnAnalyzerEvtTDetectionInAverage), sender, e);
                return;
            }

            // Detections on other channels are ignored here; SwitchChannel reads the stored result
            // when that channel is shown.
            if (e.TDetection.ChID == DisplaySingleChID)
            {
                // A negative T time stamp is shown as 0.
                if (e.TDetection.TDetection.TimeStamp > -1)
                {
                    // false: a detection coming from the analyzer is not marked as manually
                    // changed.
                    panelTabQTRecordingsPlot.SetQTInterval(e.RecordingID, e.TDetection.TDetection.TimeStamp, false);
                }
                else
                {
                    panelTabQTRecordingsPlot.SetQTInterval(e.RecordingID, 0, false);
                }

                // A new T changes the dose-response points, so that plot is rebuilt and fitted on
                // each detection for the displayed channel.
                LoadPanelTabQTDoseResponsePlotData(e.TDetection.ChID);
                panelTabQTDoseResponsePlot.ZoomToFitX();
                panelTabQTDoseResponsePlot.ZoomToFitY();
            }
        }

        private void OnAnalyzerEvtTDetectionInRawData(object sender, CardioInstruments.Analyzer.QTDetectionInRawDataEventArgs e)
        {
            if (InvokeRequired)
            {
                Invoke(new Delegate_OnAnalyzer_EvtTDetectionFromRawData(this.OnAnalyzerEvtTDetectionInRawData), sender, e);
                return;
            }

        }

        private void OnTimerPlaybackElapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            // Playback steps through the NaPeak2D events and wraps to the first after the last;
            // with 5 events, index 4 goes back to 0. With no events the index stays 0 and a
            // snapshot is still requested. This runs on the UI thread (the timer's synchronizing
            // object) and touches no form control, only the index and control.
            if (displayNaPeak2DIndex < control.Analyzer.GetNaPeak2DCount(displayRecordingID) - 1)
            {
                displayNaPeak2DIndex++;
                control.Command(Control.enTask.CreateNaPeak2DSnapshot, Control.enCommand.Start);
            }
            else
            {
                displayNaPeak2DIndex = 0;
                control.Command(Control.enTask.CreateNaPeak2DSnapshot, Control.enCommand.Start);
            }
        }

        #endregion

        #region Setter Panel Recording Control

        private void SwitchRecording(int recordingID)
        {
            // Playback is stopped before DisplayRecordingID changes, so the timer cannot step
            // through the old recording's events.
            this.StopPlayBackTimer();
            this.SetTabHBColorMapPatches(control.Settings);
            this.SetTabHBColorMap(control.Settings);
            this.DisplayRecordingID = recordingID;

            // Displays tied to one recording are cleared; the recording overlay and the QT plots
            // show all recordings and are not cleared here.
            panelTabFPRawDataTrace.ClearData();
            panelTabFPMEARawData.ClearData();
            panelTabFPZoomedRawData.ClearData();

            panelTabHBNaPeaks.ClearData();
            panelTabHBRawDataWithDetection.ClearData();
            control.MapCreatorPropagation.ShowLayout();

            panelTabAveragerMEARawData.ClearData();
            panelTabAveragerChannelOverlay.ClearData();

            if (dlgAnalyzeOpen)
            {
                dlgAnalyze.CurrentRecording = recordingID;
            }

            // Raw data is reloaded only while a raw data file is open. In a results-only session
            // the full trace stays empty.
            if (control.BranelorDispatcher.IsFileOpen == true)
            {
                System.Guid analogStreamGuid = control.GetAnalogStreamGuid(recordingID);
                int[] rawData = null;
                // As on file load, the first channel's sample type decides how this recording's
                // data is read; rawData stays null for any other type.
                if (control.BranelorDispatcher.RecordingHeader[recordingID].AnalogStreams[analogStreamGuid].Entities.GetItems().First().Value.RawDataType == Branelor.DataStream.enRawDataType.Int)
                {
                    rawData = control.BranelorDispatcher.GetChannelData<int>(recordingID, analogStreamGuid, this.DisplaySingleChID).First().Value;
                }
                else if (control.BranelorDispatcher.RecordingHeader[recordingID].AnalogStreams[analogStreamGuid].Entities.GetItems().First().Value.RawDataType == Branelor.DataStream.enRawDataType.UnsignedShort)
                {
                    Branelor.DataStream.InfoChannel infoChannel = control.BranelorDispatcher.RecordingHeader[recordingID].AnalogStreams[analogStreamGuid].Entities.GetItems().First().Value;
                    rawData = Array.ConvertAll<ushort, int>(control.BranelorDispatcher.GetChannelData<ushort>(recordingID, analogStreamGuid, this.DisplaySingleChID).First().Value, x => x - infoChannel.ADZero);
                }
                // The channel stays as it was; its data is now read from the new recording and
                // drawn from time stamp 0.
                this.panelTabFPRawDataTrace.NewRawDataSegment(displaySingleChID, 0, rawData);
                this.panelTabFPRawDataTrace.ZoomToFitY();
                // Update repaints the trace at once, and NotifyCursorChange follows after the
                // repaint.
                this.panelTabFPRawDataTrace.Update();
                this.panelTabFPRawDataTrace.NotifyCursorChange();
            }
            
            // The NaPeak2D index starts again at 0 for each recording.
            this.displayNaPeak2DIndex = 0;
            foreach (Branelor.CardioTools.NaPeak naPeak in control.Analyzer.Results.GetNaPeaks(this.DisplayRecordingID, this.DisplaySingleChID))
            {
                panelTabHBNaPeaks.AddPeak(this.DisplaySingleChID, naPeak.MinimumTimeStamp, naPeak.MinimumAmplitude, naPeak.MaximumTimeStamp, naPeak.MaximumAmplitude);
            }
            // The NaPeaks axis spans the new recording from 0 to its duration.
            this.panelTabHBNaPeaks.XMin = 0;
            this.panelTabHBNaPeaks.XSpan = control.Settings.Experiment.InfoRecordings[this.DisplayRecordingID].Duration;
            this.panelTabHBNaPeaks.ZoomToFitY();
            this.panelTabHBNaPeaks.Update();
            // Requests the snapshot for index 0 of the new recording, which was reset above.
            control.SnapshotNaPeakPropagation(this.DisplayRecordingID, this.DisplayNaPeak2DIndex);
            

            // The averager X range follows this recording's window. Pre 50000 and post 500000 give
            // -50000 and a span of 550000.
            this.panelTabAveragerMEARawData.XMin = -control.Settings.Analyze.GetRecording(recordingID).AveragePreHBInterval;
            this.panelTabAveragerMEARawData.XSpan = control.Settings.Analyze.GetRecording(recordingID).AveragePreHBInterval + control.Settings.Analyze.GetRecording(recordingID).AveragePostHBInterval;
            this.panelTabAveragerChannelOverlay.XMin = -control.Settings.Analyze.GetRecording(recordingID).AveragePreHBInterval;
            this.panelTabAveragerChannelOverlay.XSpan = control.Settings.Analyze.GetRecording(recordingID).AveragePreHBInterval + control.Settings.Analyze.GetRecording(recordingID).AveragePostHBInterval;
            foreach (int chID in control.Analyzer.Results.GetChIDs(recordingID))
            {
                Branelor.CardioFileIO.Results.Average average = control.Analyzer.Results.GetAverage(recordingID, chID);
                if (average != null)
                {
                    this.panelTabAveragerMEARawData.NewRawDataSegment(chID, average.Mean);
                    if (this.panelTabAveragerChannelOverlay.HasTrace(chID))
                    {
                        this.panelTabAveragerChannelOverlay.NewAverage(chID, -control.Settings.Analyze.GetRecording(recordingID).AveragePreHBInterval, average.Mean, average.Samples);
                    }
                }
            }
        }

        #endregion

        #region Setter Panel MEA Control

        private void SwitchChannel(int chID)
        {
            // The setter moves the MEA control, full trace, ROE plot and NaPeaks plot to the new
            // channel before the data below is cleared and reloaded.
            this.DisplaySingleChID = chID;
            this.panelTabFPRawDataTrace.ClearData();
            // The full-trace cursor stays disabled until the last line, after every display has
            // been reloaded.
            this.panelTabFPRawDataTrace.BRANELORCursorEnabled = false;
            this.panelTabROESelection.ClearData();
            this.displayNaPeak2DIndex = 0;
            this.panelTabHBNaPeaks.ClearData();
            this.panelTabHBRawDataWithDetection.ClearData();

            // The QT plots are refilled near the end, in one of two ways depending on whether
            // ReAnalyze is running.
            this.panelTabQTRecordingsPlot.ClearDisplays();
            this.panelTabQTDoseResponsePlot.RemoveAll();

            // The trace stays hidden while the new channel's data is loaded and fitted.
            this.panelTabFPRawDataTrace.TraceVisible = false;
            // Without an open raw data file the trace is shown again without data.
            if (control.BranelorDispatcher.IsFileOpen)
            {
                System.Guid analogStreamGuid = control.GetAnalogStreamGuid(this.DisplayRecordingID);
                int[] rawData = null;
                if (control.BranelorDispatcher.RecordingHeader[this.DisplayRecordingID].AnalogStreams[analogStreamGuid].Entities.GetItems().First().Value.RawDataType == Branelor.DataStream.enRawDataType.Int)
                {
                    rawData = control.BranelorDispatcher.GetChannelData<int>(this.DisplayRecordingID, analogStreamGuid, chID).First().Value;
                }
                else if (control.BranelorDispatcher.RecordingHeader[this.DisplayRecordingID].AnalogStreams[analogStreamGuid].Entities.GetItems().First().Value.RawDataType == Branelor.DataStream.enRawDataType.UnsignedShort)
                {
                    Branelor.DataStream.InfoChannel infoChannel = control.BranelorDispatcher.RecordingHeader[this.DisplayRecordingID].AnalogStreams[analogStreamGuid].Entities.GetItems().First().Value;
                    rawData = Array.ConvertAll<ushort, int>(control.BranelorDispatcher.GetChannelData<ushort>(this.DisplayRecordingID, analogStreamGuid, chID).First().Value, x => x - infoChannel.ADZero);
                }
                // The new channel's data is drawn from time stamp 0 and Y is fitted before the
                // trace is shown again.
                this.panelTabFPRawDataTrace.NewRawDataSegment(chID, 0, rawData);
                this.panelTabFPRawDataTrace.ZoomToFitY();
                this.panelTabFPRawDataTrace.Update();
            }
			this.panelTabFPRawDataTrace.TraceVisible = true;

            this.panelTabROESelection.TracesVisible = false;
            if (control.BranelorDispatcher.IsFileOpen)
            {
                // Every experiment recording is reloaded for the new channel, with the sample type
                // checked per recording.
                foreach (int currentRecID in control.Settings.Experiment.RecordingIDs)
                {
                    System.Guid currentAnalogStreamGuid = control.GetAnalogStreamGuid(currentRecID);
                    int[] currentRawData = null;
                    Branelor.DataStream.InfoChannel infoChannel = control.BranelorDispatcher.RecordingHeader[currentRecID].AnalogStreams[currentAnalogStreamGuid].Entities.GetItems().First().Value;
                    if (infoChannel.RawDataType == Branelor.DataStream.enRawDataType.Int)
                    {
                        currentRawData = control.BranelorDispatcher.GetChannelData<int>(currentRecID, currentAnalogStreamGuid, chID).First().Value;
                    }
                    else if (infoChannel.RawDataType == Branelor.DataStream.enRawDataType.UnsignedShort)
                    {
                        currentRawData = Array.ConvertAll<ushort, int>(control.BranelorDispatcher.GetChannelData<ushort>(currentRecID, currentAnalogStreamGuid, chID).First().Value, x => x - infoChannel.ADZero);
                    }
                    this.panelTabROESelection.LoadData(currentRecID, currentRawData);
                }
            }
            this.panelTabROESelection.TracesVisible = true;

            foreach (Branelor.CardioTools.NaPeak naPeak in control.Analyzer.Results.GetNaPeaks(this.DisplayRecordingID, chID))
            {
                panelTabHBNaPeaks.AddPeak(chID, naPeak.MinimumTimeStamp, naPeak.MinimumAmplitude, naPeak.MaximumTimeStamp, naPeak.MaximumAmplitude);
            }
            this.panelTabHBNaPeaks.XMin = 0;
            this.panelTabHBNaPeaks.XSpan = control.Settings.Experiment.InfoRecordings[this.DisplayRecordingID].Duration;
            this.panelTabHBNaPeaks.ZoomToFitY();
            this.panelTabHBNaPeaks.Update();
            // Snapshot for index 0 of the displayed recording, with the new channel's peaks
            // already in place.
            control.SnapshotNaPeakPropagation(this.DisplayRecordingID, this.DisplayNaPeak2DIndex);
            
            // The recording overlay follows the displayed channel and loads every recording's
            // average for it.
            this.panelTabAveragerRecordingOverlay.ChannelID = chID;
            this.LoadTabAveragerRecordingOverlayResults(chID);

            // While re-analysis runs, only averages and detected T positions are pushed. Recording
            // info, selection and the dose-response plot are left to the analyzer events.
            if (control.GetTaskState(Control.enTask.ReAnalyze) != Control.enTaskState.Running)
            {
                // Nothing is loaded when the plot holds no recording IDs.
                if (this.panelTabQTRecordingsPlot.RecordingIDs.Length > 0)
                {
                    LoadPanelTabQTRecordingsPlotData(chID);
                    LoadPanelTabQTDoseResponsePlotData(chID);
                    panelTabQTDoseResponsePlot.ZoomToFitX();
                    panelTabQTDoseResponsePlot.ZoomToFitY();
                }
            }
            else
            {
                foreach (int recID in this.panelTabQTRecordingsPlot.RecordingIDs)
                {
                    if (control.Analyzer.Results.GetAverage(recID, chID) != null)
                    {
                        long[] ave = control.Analyzer.Results.GetAverage(recID, chID).Mean;
                        long preHBInterval = control.Settings.Analyze.GetRecording(recID).AveragePreHBInterval;
                        // During re-analysis only the mean and any stored T marker are set; the
                        // dose label and selection come with the analyzer's events.
                        panelTabQTRecordingsPlot.SetData(recID, ave, preHBInterval);
                        Branelor.CardioTools.QTIntervalAve qtInterval = control.Analyzer.Results.GetQTFromAverage(recID, chID);
                        if (qtInterval != null)
                        {
                            // Here a negative T time stamp is not drawn at all, while a missing
                            // result is drawn at 0.
                            if (qtInterval.TTimeStamp >= 0)
                            {
                                panelTabQTRecordingsPlot.SetQTInterval(recID, qtInterval.TTimeStamp, qtInterval.ManuallyChanged);
                            }
                        }
                        else
                        {
                            panelTabQTRecordingsPlot.SetQTInterval(recID, 0, false);
                        }
                    }
                }
            }
			// The cursor is enabled again only after every display has been reloaded.
			this.panelTabFPRawDataTrace.BRANELORCursorEnabled = true;
            
        }

        private void LoadDataPanelTabHBRawData(int recID, int chID, long timeStamp)
        {
            // Nothing is loaded when the current NaPeak2D index has no event, or when the
            // dispatcher does not know the recording.
            Branelor.CardioTools.NaPeak2D naPeak2D = control.Analyzer.GetNaPeak2D(recID, displayNaPeak2DIndex);
            if (naPeak2D != null)
            {
                if (control.BranelorDispatcher.GetRecordingIDs().Contains(recID))
                {
                    // The trace is named by the channel ID number, not by the channel name.
                    this.panelTabHBRawDataWithDetection.SetSingleTrace(chID, chID.ToString(), false, false, false);
                    long center = timeStamp;
                    // Latencies are offsets from naPeak2D.TimeStamp. A measured latency wins over
                    // an interpolated one. A channel with neither is centred on the timeStamp
                    // argument.
                    if (naPeak2D.Latencies.ContainsKey(chID))
                    {
                        center = naPeak2D.TimeStamp + naPeak2D.Latencies[chID];
                    }
                    else if (naPeak2D.InterpolatedLatencies.ContainsKey(chID))
                    {
                        center = naPeak2D.TimeStamp + naPeak2D.InterpolatedLatencies[chID];
                    }
                    // A window as wide as the plot's XSpan is centred on the detection. With XSpan
                    // 1000000 and center 3000000 it runs from 2500000 to 3500000. Clamping rules:
                    // left may not pass Duration - 100000 and may not drop below 0; right may not
                    // pass Duration; right never ends below left.
                    long left = center - propTabHBRawDataWithDetection.XSpan / 2;
                    long right = center + propTabHBRawDataWithDetection.XSpan / 2;
                    // rightLimit keeps the window start at least 100000 before the end of the
                    // recording. For a recording shorter than 100000, rightLimit is negative and
                    // left is clamped to 0. The left <= rightLimit test below then fails and no
                    // data is read.
                    long rightLimit = control.BranelorDispatcher.RecordingHeader[recID].Duration - 100000;
                    if (left > rightLimit)
                    {
                        left = rightLimit;
                    }
                    if (left < 0)
                    {
                        left = 0;
                    }
                    if (right > control.BranelorDispatcher.RecordingHeader[recID].Duration)
                    {
                        right = control.BranelorDispatcher.RecordingHeader[recID].Duration;
                    }
                    if (right < left)
                    {
                        right = left;
                    }
                    
                    // Without an open file the window is computed but nothing is read or drawn.
                    if (control.BranelorDispatcher.IsFileOpen)
                    {
                        int[] rawData = null;
                        // Data is read only when the window is non-empty and starts no later than
                        // rightLimit. Otherwise rawData stays null and nothing new is sent to the
                        // plot.
                        if ((left <= rightLimit) && (left < right))
                        {
                            bool containsChID = false;
                            // Data is requested only for a channel ID that appears in one of the
                            // recording's analog streams.
                            foreach (Branelor.DataStream.InfoStreamAnalog infoAnalog in control.BranelorDispatcher.RecordingHeader[recID].AnalogStreams.Values)
                            {
                                foreach (Branelor.DataStream.InfoChannel infoChannel in infoAnalog.Entities.GetItems().Values)
                                {
                                    if (infoChannel.ID == chID)
                                    {
                                        containsChID = true;
                                        // break leaves only the inner loop; the outer loop keeps
                                        // going, which does not change containsChID once it is
                                        // true.
                                        break;
                                    }
                                }
                            }

                            if (containsChID)
                            {
                                System.Guid analogStreamGuid = control.GetAnalogStreamGuid(recID);
                                Branelor.DataStream.InfoChannel infoChannel = control.BranelorDispatcher.RecordingHeader[recID].AnalogStreams[analogStreamGuid].Entities.GetItems().First().Value;
                                if (infoChannel.RawDataType == Branelor.DataStream.enRawDataType.Int)
                                {
                                    // left and right bound the read, so the segment drawn below
                                    // starts at left.
                                    rawData = control.BranelorDispatcher.GetChannelData<int>(recID, analogStreamGuid, chID, left, right).First().Value;
                                }
                                else if (infoChannel.RawDataType == Branelor.DataStream.enRawDataType.UnsignedShort)
                                {
                                    rawData = Array.ConvertAll<ushort, int>(control.BranelorDispatcher.GetChannelData<ushort>(recID, analogStreamGuid, chID, left, right).First().Value, x => x - infoChannel.ADZero);
                                }
                            }
                        }
                        if (rawData != null)
                        {
                            // SetDetectionTimeStamp marks center: the electrode's measured or
                            // interpolated detection, or the caller's time stamp when it has
                            // neither.
                            this.panelTabHBRawDataWithDetection.NewRawDataSegment(chID, left, rawData);
                            this.panelTabHBRawDataWithDetection.SetDetectionTimeStamp(center);
                            this.panelTabHBRawDataWithDetection.ZoomToFitY();
                        }
                    }
                }
            }
        }

        private void LoadTabAveragerRecordingOverlayResults(int chID)
        {
            // The overlay is emptied; only recordings with an average for chID are added back.
            panelTabAveragerRecordingOverlay.RemoveAll();
            bool zoomToFitX = true;
            foreach (int recID in control.Settings.Experiment.RecordingIDs)
            {
                Branelor.CardioFileIO.Results.Average average = control.Analyzer.Results.GetAverage(recID, chID);
                CardioPlots.IOPlot.enRecordingType type = CardioPlots.IOPlot.enRecordingType.Control;
                // Same type mapping as in OnAnalyzerEvtHBAverage; any type not listed stays
                // Control.
                switch (control.Settings.Experiment.InfoRecordings[recID].RecordingType)
                {
                    case Branelor.CardioFileIO.enRecordingType.Washout:
                        {
                            type = CardioPlots.IOPlot.enRecordingType.Washout;
                            break;
                        }
                    case Branelor.CardioFileIO.enRecordingType.micro_M:
                        {
                            type = CardioPlots.IOPlot.enRecordingType.Effect;
                            break;
                        }
                    case Branelor.CardioFileIO.enRecordingType.micro_gal:
                        {
                            type = CardioPlots.IOPlot.enRecordingType.DoseResponse;
                            break;
                        }
                    case Branelor.CardioFileIO.enRecordingType.Control:
                        {
                            type = CardioPlots.IOPlot.enRecordingType.Control;
                            break;
                        }
                }
                if (average != null)
                {
                    this.panelTabAveragerRecordingOverlay.SetRecordingData(recID, type, -control.Settings.Analyze.GetRecording(recID).AveragePreHBInterval, average.Mean, average.Samples);
                    zoomToFitX = false;
                }
            }
            // The name is stored after the loop; OnAnalyzerEvtHBAverage compares it with the
            // settings before it accepts new averages.
            this.panelTabAveragerRecordingOverlay.ChannelName = control.Settings.MEA.Channels[chID].Name;
            // If no recording has an average on this channel, X is set from the displayed
            // recording's window. Otherwise the plot fits its data.
            if (zoomToFitX)
            {
                this.panelTabAveragerRecordingOverlay.XMin = -control.Settings.Analyze.GetRecording(this.displayRecordingID).AveragePreHBInterval;
                this.panelTabAveragerRecordingOverlay.XSpan = control.Settings.Analyze.GetRecording(this.displayRecordingID).AveragePreHBInterval + control.Settings.Analyze.GetRecording(this.displayRecordingID).AveragePostHBInterval;
            }
            else
            {
                this.panelTabAveragerRecordingOverlay.ZoomToFitX();
            }
        }

        private void LoadPanelTabQTRecordingsPlotData(int chID)
        {
            // Walks InfoRecordings rather than the plot's RecordingIDs, and sets dose label, mean
            // trace, T marker, selection and enabled state for each recording.
            foreach (Branelor.CardioFileIO.PropertyExperiment.InfoRecording infoRecording in control.Settings.Experiment.InfoRecordings)
            {
                int recID = infoRecording.RecordingID;
                string doseStr = Branelor.Tools.Convert.Dose(infoRecording.Dose);
                int sampleCount = 0;

                Branelor.CardioFileIO.Results.Average average = control.Analyzer.Results.GetAverage(recID, chID);
                if (average != null)
                {
                    // sampleCount stays 0 without an average, which turns selection and enabled
                    // state off below.
                    sampleCount = average.Samples;
                    Branelor.CardioTools.QTIntervalAve qtInterval = control.Analyzer.Results.GetQTFromAverage(recID, chID);
                    long preHBInterval = control.Settings.Analyze.GetRecording(recID).AveragePreHBInterval;
                    panelTabQTRecordingsPlot.SetData(recID, average.Mean, preHBInterval);
                    if (qtInterval != null)
                    {
                        if (qtInterval.TTimeStamp >= 0)
                        {
                            // The stored ManuallyChanged flag is passed on, so manual markers stay
                            // marked after a reload.
                            panelTabQTRecordingsPlot.SetQTInterval(recID, qtInterval.TTimeStamp, qtInterval.ManuallyChanged);
                        }
                        else
                        {
                            // A negative T is drawn at 0 and keeps its stored ManuallyChanged
                            // flag.
                            panelTabQTRecordingsPlot.SetQTInterval(recID, 0, qtInterval.ManuallyChanged);
                        }
                    }
                    else
                    {
                        // No stored QT result: the marker is drawn at 0 and not marked as manual.
                        panelTabQTRecordingsPlot.SetQTInterval(recID, 0, false);
                    }
                }
                // Recordings without an average keep a sample count of 0, and are then deselected
                // and disabled.
                panelTabQTRecordingsPlot.SetRecordingInfo(recID, doseStr, sampleCount);
                panelTabQTRecordingsPlot.SetSelected(recID, (sampleCount > 0));
                panelTabQTRecordingsPlot.EnableRecording(recID, (sampleCount > 0));
            }
        }

        /// <summary>
        /// Every caller passes DisplaySingleChID, so chID and the DisplaySingleChID used in the
        /// lookups below name the same channel.
        /// </summary>
        private void LoadPanelTabQTDoseResponsePlotData(int chID)
        {
            // The plot is emptied first, so each return below leaves it without points and without
            // trace 0.
            panelTabQTDoseResponsePlot.RemoveAll();
            // One point per X value, either a dose or a recording ID. Dictionary.Add throws
            // ArgumentException for a key already present.
            Dictionary<long, double> plotData = new Dictionary<long, double>();
            if (control.Settings.Experiment.Experiment == Branelor.CardioFileIO.enExperiment.DoseResponse)
            {
                // A dose-response plot needs strictly increasing doses across the micro_gal
                // recordings, in RecordingIDs order. On any repeat or drop the method returns: the
                // plot has already been emptied, and trace 0 is not added. Doses 10, 100, 100 stop
                // at the third recording. Because the doses are unique, the dose keys added to
                // plotData below are unique as well.
                long lastDose = -1;
                foreach (int recID in control.Settings.Experiment.RecordingIDs)
                {
                    if (control.Settings.Experiment.InfoRecordings[recID].RecordingType == Branelor.CardioFileIO.enRecordingType.micro_gal)
                    {
                        if (control.Settings.Experiment.InfoRecordings[recID].Dose > lastDose)
                        {
                            lastDose = control.Settings.Experiment.InfoRecordings[recID].Dose;
                        }
                        else
                        {
                            return;
                        }
                    }
                }
                // Doses are shown on a log10 axis.
                panelTabQTDoseResponsePlot.XScaleType = Iocomp.Types.ScaleType.Log10;
                this.panelTabQTDoseResponsePlot.PlotAxisXLabel = "Dose [pM]";
                if (propTabQTDoseResponsePlot.SelectedPlotParameter == "Normalized")
                {
                    // Normalising needs a baseline plus at least one more selected recording.
                    if (panelTabQTRecordingsPlot.GetSelectedRecordingIDs().Length < 2)
                    {
                        return;
                    }
                    // The baseline is the first selected micro_gal recording. If none is selected,
                    // it stays 0 and recording 0 is looked up.
                    int firstDoseID = 0;
                    foreach (int recID in panelTabQTRecordingsPlot.GetSelectedRecordingIDs())
                    {
                        if (control.Settings.Experiment.InfoRecordings[recID].RecordingType == Branelor.CardioFileIO.enRecordingType.micro_gal)
                        {
                            firstDoseID = recID;
                            break;
                        }
                    }
                    long firstDoseTTimeStamp = -1;
                    Branelor.CardioTools.QTIntervalAve firstDoseQT = control.Analyzer.Results.GetQTFromAverage(firstDoseID, this.DisplaySingleChID);
                    // The baseline T time stamp must be positive. Otherwise there is nothing to
                    // divide by, and the method returns with an empty plot.
                    if ((firstDoseQT != null) && (firstDoseQT.TTimeStamp > 0))
                    {
                        firstDoseTTimeStamp = firstDoseQT.TTimeStamp;
                    }
                    else
                    {
                        return;
                    }

                    foreach (int recID in panelTabQTRecordingsPlot.GetSelectedRecordingIDs())
                    {
                        // Only recordings with a higher ID than the baseline are plotted. This
                        // leaves the baseline itself out, and it relies on IDs rising in recording
                        // order.
                        if ((control.Analyzer.Results.GetAverage(recID, this.DisplaySingleChID) != null) && (recID > firstDoseID))
                        {
                            // lastDose is reused here as the X key of the point.
                            lastDose = control.Settings.Experiment.InfoRecordings[recID].Dose;
                            if (control.Settings.Experiment.InfoRecordings[recID].RecordingType == Branelor.CardioFileIO.enRecordingType.micro_gal)
                            {
                                Branelor.CardioTools.QTIntervalAve qt = control.Analyzer.Results.GetQTFromAverage(recID, this.DisplaySingleChID);
                                if (qt != null)
                                {
                                    long timeStamp = qt.TTimeStamp;
                                    // A negative T time stamp is plotted as 0.
                                    if (timeStamp < 0)
                                    {
                                        timeStamp = 0;
                                    }
                                    // Value as a percent of the baseline. Baseline 300000 and T
                                    // 330000 give 110.0. The initial Y range in DisplaysInit
                                    // covers 80 to 140 percent.
                                    double plotVal = ((100.0 * timeStamp) / firstDoseTTimeStamp);
                                    plotData.Add(lastDose, plotVal);
                                }
                            }
                        }
                    }
                }
                else if (propTabQTDoseResponsePlot.SelectedPlotParameter == "Absolute")
                {
                    foreach (int recID in panelTabQTRecordingsPlot.GetSelectedRecordingIDs())
                    {
                        // Absolute needs no baseline: each selected micro_gal recording with an
                        // average and a QT result on the displayed channel gives one point.
                        if ((control.Analyzer.Results.GetAverage(recID, this.DisplaySingleChID) != null) && (control.Settings.Experiment.InfoRecordings[recID].RecordingType == Branelor.CardioFileIO.enRecordingType.micro_gal))
                        {
                            lastDose = control.Settings.Experiment.InfoRecordings[recID].Dose;
                            // Doses of 0 or less are plotted at 1 so the point can sit on the
                            // log10 axis.
                            if (lastDose <= 0)
                            {
                                lastDose = 1;
                            }
                            Branelor.CardioTools.QTIntervalAve qt = control.Analyzer.Results.GetQTFromAverage(recID, this.DisplaySingleChID);
                            if (qt != null)
                            {
                                long timeStamp = qt.TTimeStamp;
                                if (timeStamp < 0)
                                {
                                    timeStamp = 0;
                                }
                                plotData.Add(lastDose, timeStamp);
                            }
                        }
                    }
                }
            }
            else if (control.Settings.Experiment.Experiment == Branelor.CardioFileIO.enExperiment.Repetitive)
            {
                // Repetitive experiments are plotted against recording ID on a linear axis from 0
                // to the highest ID. RecordingIDs must not be empty.
                panelTabQTDoseResponsePlot.XScaleType = Iocomp.Types.ScaleType.Linear;
                panelTabQTDoseResponsePlot.XMin = 0;
                List<int> sorted = control.Settings.Experiment.RecordingIDs;
                sorted.Sort();
                // After sorting, the last element is the highest ID, so the axis runs from 0 to
                // that ID.
                panelTabQTDoseResponsePlot.XSpan = sorted[sorted.Count - 1];
                this.panelTabQTDoseResponsePlot.PlotAxisXLabel = "Recording ID";
                if (propTabQTDoseResponsePlot.SelectedPlotParameter == "Normalized")
                {
                    if (panelTabQTRecordingsPlot.GetSelectedRecordingIDs().Length < 2)
                    {
                        // Same minimum of two selected recordings as for dose-response.
                        return;
                    }
                    // The baseline is the first selected recording marked for analysis. If there
                    // is none, it stays 0.
                    int firstGoodRecordingID = 0;
                    foreach (int recID in panelTabQTRecordingsPlot.GetSelectedRecordingIDs())
                    {
                        if (control.Settings.Analyze.GetRecording(recID).AnalyzeThisRecording)
                        {
                            firstGoodRecordingID = recID;
                            break;
                        }
                    }
                    long firstTTimeStamp = -1;
                    {
                        Branelor.CardioTools.QTIntervalAve firstRecordingQT = control.Analyzer.Results.GetQTFromAverage(firstGoodRecordingID, this.DisplaySingleChID);
                        if ((firstRecordingQT != null) && (firstRecordingQT.TTimeStamp > 0))
                        {
                            firstTTimeStamp = firstRecordingQT.TTimeStamp;
                        }
                        else
                        {
                            return;
                        }

                        foreach (int recID in panelTabQTRecordingsPlot.GetSelectedRecordingIDs())
                        {
                            if ((control.Analyzer.Results.GetAverage(recID, this.DisplaySingleChID) != null) && (recID > firstGoodRecordingID))
                            {
                                Branelor.CardioTools.QTIntervalAve qt = control.Analyzer.Results.GetQTFromAverage(recID, this.DisplaySingleChID);
                                if (qt != null)
                                {
                                    long timeStamp = qt.TTimeStamp;
                                    if (timeStamp < 0)
                                    {
                                        timeStamp = 0;
                                    }
                                    // Percent of the first analyzed recording. A baseline of
                                    // 250000 and a T of 275000 give 110.0.
                                    double plotVal = ((100.0 * timeStamp) / firstTTimeStamp);
                                    // Repetitive points use the recording ID as X.
                                    plotData.Add(recID, plotVal);
                                }
                            }
                        }
                    }
                }
                else if (propTabQTDoseResponsePlot.SelectedPlotParameter == "Absolute")
                {
                    foreach (int recID in panelTabQTRecordingsPlot.GetSelectedRecordingIDs())
                    {
                        // Repetitive absolute takes every selected recording with an average,
                        // whatever its recording type.
                        if (control.Analyzer.Results.GetAverage(recID, this.DisplaySingleChID) != null)
                        {
                            Branelor.CardioTools.QTIntervalAve qt = control.Analyzer.Results.GetQTFromAverage(recID, this.DisplaySingleChID);
                            if (qt != null)
                            {
                                long timeStamp = qt.TTimeStamp;
                                if (timeStamp < 0)
                                {
                                    timeStamp = 0;
                                }
                                // Absolute values are raw T time stamps; the 0.001 unit factor set
                                // when Absolute is selected shows them in ms.
                                plotData.Add(recID, timeStamp);
                            }
                        }
                    }
                }
            }

            // All points go into a single trace with ID 0.
            if (!panelTabQTDoseResponsePlot.HasTrace(0))
            {
                // HasTrace keeps trace 0 from being added twice.
                panelTabQTDoseResponsePlot.AddTrace(0, "", true, false, false);
            }
            foreach (KeyValuePair<long, double> data in plotData)
            {
                panelTabQTDoseResponsePlot.AddData(0, data.Key, data.Value);
            }
        }

        #endregion

        #region EventHandler

        private void OnPanelRecordingControlEvtRecording(object sender, PanelRecordingControlWithTable.RecordingEventArgs e)
        {
            // Panels are locked during the switch. Afterwards, field potential needs a raw data
            // file, and the heartbeat and averager tabs need results.
            this.PanelRecordingControl.Enabled = false;
            this.panelMEAControl.Enabled = false;
            this.EnableTabFPDisplays(false);
            this.EnableTabHBDisplays(false);
            this.EnableTabAveragerDisplays(false);            
            this.SwitchRecording(e.RecordingID);
            if (control.RawDataFileName != "")
            {
                this.EnableTabFPDisplays(true);
            }
            if (control.Analyzer.Results.GetRecordingIDs().Count > 0)
            {
                this.EnableTabHBDisplays(true);
                this.EnableTabAveragerDisplays(true);
            }
            this.PanelRecordingControl.Enabled = true;
            this.panelMEAControl.Enabled = true;
            // Focus returns to the recording list after the switch.
            this.PanelRecordingControl.Focus();
        }

        private void OnPanelMEAControlEvtShowChannelData(object sender, CardioPlots.MEA.PanelMEAControl.ShowChannelDataEventArgs e)
        {
            // Only a real channel change reloads the displays; the panel gets focus back either
            // way.
            if (DisplaySingleChID != e.ChID)
            {
                this.PanelRecordingControl.Enabled = false;
                this.panelMEAControl.Enabled = false;
                this.EnableTabFPDisplays(false);
                this.EnableTabHBDisplays(false);
                this.EnableTabAveragerDisplays(false);
                // The QT tab is included here because its plots show the displayed channel; a
                // recording switch leaves it as it is.
                this.EnableTabQTDisplays(false);
                this.SwitchChannel(e.ChID);
                if (control.RawDataFileName != "")
                {
                    this.EnableTabFPDisplays(true);
                }
                if (control.Analyzer.Results.GetRecordingIDs().Count > 0)
                {
                    this.EnableTabHBDisplays(true);
                    this.EnableTabAveragerDisplays(true);
                    this.EnableTabQTDisplays(true);
                }
                this.PanelRecordingControl.Enabled = true;
                this.panelMEAControl.Enabled = true;
            }
            panelMEAControl.Focus();
        }

        private void OnPanelMEAControlEvtSelectChannel(object sender, CardioPlots.MEA.PanelMEAControl.SelectChannelEventArgs e)
        {
            // Work is done only when the channel's process flag or cluster actually changes.
            if ((control.Settings.MEA.Channels[e.ChID].ProcessData != e.Selected) || (control.Settings.MEA.Channels[e.ChID].ClusterID != e.Cluster))
            {
                if (e.Selected) // if the channel is selected and data should be updated, preload data for selected area
                {
                    // The ROI bounds come from RawDataROIX1/X2; control.Buffer is not used here.
                    long left = RawDataROIX1;
                    long right = RawDataROIX2;
                    // The ROI is clamped to the recording: left is kept at 0 or above, right at
                    // Duration or below, and right never ends below left.
                    if (left < 0)
                    {
                        left = 0;
                    }
                    if (right > control.BranelorDispatcher.RecordingHeader[this.DisplayRecordingID].Duration)
                    {
                        right = control.BranelorDispatcher.RecordingHeader[this.DisplayRecordingID].Duration;
                    }
                    if (right < left)
                    {
                        right = left;
                    }
                    System.Guid analogStreamGuid = control.GetAnalogStreamGuid(this.DisplayRecordingID);
                    int[] rawData = null;
                    Branelor.DataStream.InfoChannel infoChannel = control.BranelorDispatcher.RecordingHeader[this.DisplayRecordingID].AnalogStreams[analogStreamGuid].Entities.GetItems().First().Value;
                    if (infoChannel.RawDataType == Branelor.DataStream.enRawDataType.Int)
                    {
                        rawData = control.BranelorDispatcher.GetChannelData<int>(this.DisplayRecordingID, analogStreamGuid, e.ChID, left, right).First().Value;
                    }
                    else if (infoChannel.RawDataType == Branelor.DataStream.enRawDataType.UnsignedShort)
                    {
                        rawData = Array.ConvertAll<ushort, int>(control.BranelorDispatcher.GetChannelData<ushort>(this.DisplayRecordingID, analogStreamGuid, e.ChID, left, right).First().Value, x => x - infoChannel.ADZero);
                    }
                    List<int> plotData = new List<int>();
                    // The overview is padded using the unclamped RawDataROIX1, so its data starts
                    // at the ROI's left edge; X1 -2000 adds 2000 zeros. The zoomed plot gets the
                    // clamped data starting at left.
                    if (RawDataROIX1 < 0)
                    {
                        plotData.AddRange(new int[-RawDataROIX1]);
                    }
                    plotData.AddRange(rawData);
                    this.panelTabFPMEARawData.NewRawDataSegment(e.ChID, plotData.ToArray());
                    this.panelTabFPZoomedRawData.NewRawDataSegment(e.ChID, left, rawData);
                }
                else
                {
                    // Deselecting removes this channel's data from both field potential plots.
                    this.panelTabFPMEARawData.ClearData(e.ChID);
                    this.panelTabFPZoomedRawData.ClearData(e.ChID);
                }
                // The channel setting is stored and a new field potential snapshot is requested
                // only after the displays have been updated.
                control.SetChannel(e.ChID, e.Cluster, e.Selected);
                control.Command(Control.enTask.CreateFPSnapshot, Control.enCommand.Start);
            }
        }

        private void OnPanelTabFpRawDataTraceOnEvtCursorXIntervalChangedFinished(object sender, CardioPlots.IOPlot.PanelIocomp.CursorXIntervalChangedEventArgs e)
        {
            long tick = control.Settings.DataSource.Tick;
            // The ROI bounds are cut down to whole ticks. The cast truncates the value first, then
            // integer division drops the rest. With tick 100, 12399.7 becomes 12399 and then
            // 12300. Negative values move toward zero, so -150 becomes -100. The Finished branch
            // of UpdateRawDataROI reads these bounds back through RawDataROIX1/X2.
            this.RawDataROIX1 = (long)e.Left / tick * tick;
            this.RawDataROIX2 = (long)e.Right / tick * tick;
            // The Running state of UpdateRawDataROI then disables the cursors until the new ROI
            // data is drawn.
            control.Command(Control.enTask.UpdateRawDataROI, Control.enCommand.Start);
        }

        private void OnPanelTabFPMEARawDataEvtChannelClicked(object sender, CardioPlots.MEA.PanelRawData.ChannelClickedEventArgs e)
        {
            // A trace is added only for a Running click, with a file open and no existing trace.
            // Every other click removes the channel's trace, so clicking a channel that is already
            // shown takes it out.
            if ((e.State == CardioPlots.MEA.PanelRawData.enState.Running) && (control.BranelorDispatcher.IsFileOpen) && (!panelTabFPZoomedRawData.HasTrace(e.ChID)))
            {
                Branelor.CardioFileIO.PropertyMEA mea = control.Settings.MEA;
                panelTabFPZoomedRawData.AddTrace(e.ChID, mea.Channels[e.ChID].Name, false, false, false);
                // Data is loaded only if the ROI buffer holds this channel.
                if (control.Buffer.Exist(e.ChID))
                {
                    // The ROI is clamped the same way as in OnPanelMEAControlEvtSelectChannel.
                    long left = RawDataROIX1;
                    long right = RawDataROIX2;
                    
                    if (left < 0)
                    {
                        left = 0;
                    }
                    if (right > control.BranelorDispatcher.RecordingHeader[this.DisplayRecordingID].Duration)
                    {
                        right = control.BranelorDispatcher.RecordingHeader[this.DisplayRecordingID].Duration;
                    }
                    if (right < left)
                    {
                        right = left;
                    }
                    System.Guid analogStreamGuid = control.GetAnalogStreamGuid(this.DisplayRecordingID);
                    int[] rawData = null;
                    Branelor.DataStream.InfoChannel infoChannel = control.BranelorDispatcher.RecordingHeader[this.DisplayRecordingID].AnalogStreams[analogStreamGuid].Entities.GetItems().First().Value;
                    if (infoChannel.RawDataType == Branelor.DataStream.enRawDataType.Int)
                    {
                        rawData = control.BranelorDispatcher.GetChannelData<int>(this.DisplayRecordingID, analogStreamGuid, e.ChID, left, right).First().Value;
                    }
                    else if (infoChannel.RawDataType == Branelor.DataStream.enRawDataType.UnsignedShort)
                    {
                        rawData = Array.ConvertAll<ushort, int>(control.BranelorDispatcher.GetChannelData<ushort>(this.DisplayRecordingID, analogStreamGuid, e.ChID, left, right).First().Value, x => x - infoChannel.ADZero);
                    }
                    // The zoomed plot gets the clamped data, starting at left.
                    this.panelTabFPZoomedRawData.NewRawDataSegment(e.ChID, left, rawData);
                }
            }
            else
            {
                this.panelTabFPZoomedRawData.RemoveTrace(e.ChID);
            }
        }

        private void OnPanelTabFPZoomedRawDataEvtCursorXChangedFinished(object sender, CardioPlots.IOPlot.PanelIocomp.CursorXChangedEventArgs e)
        {
            long tick = control.Settings.DataSource.Tick;
            // Truncated to a tick multiple, not rounded. Tick 100 and X 12399.6 give 12300.
            control.Settings.MapFieldPotential.SnapshotTimeStamp = (long)(e.X / tick) * tick;
            // The snapshot is requested after the new time has been stored.
            control.Command(Control.enTask.CreateFPSnapshot, Control.enCommand.Start);
        }

        private void OnPanelTabFPZoomedRawDataEvtCursorXIntervalChangedFinished(object sender, CardioPlots.IOPlot.PanelIocomp.CursorXIntervalChangedEventArgs e)
        {
            long tick = control.Settings.DataSource.Tick;
            // The movie range is truncated to whole ticks the same way as the snapshot cursor.
            control.Settings.MovieFieldPotential.From = (long)(e.Left / tick) * tick;
            control.Settings.MovieFieldPotential.To = (long)(e.Right / tick) * tick;
            // A snapshot is taken at the movie start. The previous snapshot time is then put back,
            // so the stored cursor position stays where it was.
            long snapTimeStamp = control.Settings.MapFieldPotential.SnapshotTimeStamp;
            control.Settings.MapFieldPotential.SnapshotTimeStamp = control.Settings.MovieFieldPotential.From;
            control.Command(Control.enTask.CreateFPSnapshot, Control.enCommand.Start);
            control.Settings.MapFieldPotential.SnapshotTimeStamp = snapTimeStamp;
        }

        private void OnPanelTabFPZoomedRawDataEvtControl(object sender, CardioPlots.IOPlot.RawDataROIZoom.ControlEventArgs e)
        {
            // Both cursor commands take e.To as the snapshot time as given, without tick snapping.
            if (e.Command == CardioPlots.IOPlot.RawDataROIZoom.enCommand.SetCursorXPosition)
            {
                control.Settings.MapFieldPotential.SnapshotTimeStamp = e.To;
                control.Command(Control.enTask.CreateFPSnapshot, Control.enCommand.Start);
            }
            else if (e.Command == CardioPlots.IOPlot.RawDataROIZoom.enCommand.MoveDisplayToCursorXPosition)
            {
                control.Settings.MapFieldPotential.SnapshotTimeStamp = e.To;
                control.Command(Control.enTask.CreateFPSnapshot, Control.enCommand.Start);
            }
            else if (e.Command == CardioPlots.IOPlot.RawDataROIZoom.enCommand.StartMovie)
            {
                // The command's range is stored as given, without the tick truncation of the
                // interval cursor handler.
                control.Settings.MovieFieldPotential.From = e.From;
                control.Settings.MovieFieldPotential.To = e.To;
                control.Command(Control.enTask.CreateFPMovie, Control.enCommand.Start);
            }
            else if (e.Command == CardioPlots.IOPlot.RawDataROIZoom.enCommand.StopMovie)
            {
                // Stop, Pause and Resume map one to one onto control commands for the movie task.
                control.Command(Control.enTask.CreateFPMovie, Control.enCommand.Stop);
            }
            else if (e.Command == CardioPlots.IOPlot.RawDataROIZoom.enCommand.PauseMovie)
            {
                control.Command(Control.enTask.CreateFPMovie, Control.enCommand.Pause);
            }
            else if (e.Command == CardioPlots.IOPlot.RawDataROIZoom.enCommand.ResumeMovie)
            {
                control.Command(Control.enTask.CreateFPMovie, Control.enCommand.Resume);
            }
            else if (e.Command == CardioPlots.IOPlot.RawDataROIZoom.enCommand.SetSampleInterval)
            {
                // Stored only; SetTabFPZoomedRawDataTrace hands it back to the plot on the next
                // display reset.
                control.Settings.MovieFieldPotential.SampleInterval = e.SampleInterval;
            }
        }

        private void OnPanelTabFPColorMapEvtControl(object sender, CardioPlots.MEA.PanelColorMap.ControlEventArgs e)
        {
            if (e.Command == CardioPlots.MEA.PanelColorMap.enCommand.CreateColorMap)
            {
                if (!this.dlgFPColorMapCratorOpen)
                {
                    // Opened non-modal with its lower-right corner at the mouse. The flag allows
                    // only one instance and is cleared in OnDlgFPMapCreatorClosed.
                    IxvoVex.MapCreatorDlg dlgFPMapCreator = new IxvoVex.MapCreatorDlg("Field Potential", control.Settings.MapFieldPotential);
                    System.Drawing.Point p = Cursor.Position;
                    dlgFPMapCreator.Owner = this;
                    // Subtracting the dialog size puts its lower-right corner at the cursor; near
                    // the screen's top-left edge the location becomes negative.
                    p.Y -= dlgFPMapCreator.Height;
                    p.X -= dlgFPMapCreator.Width;
                    dlgFPMapCreator.Location = p;
                    dlgFPMapCreator.Show();
                    dlgFPMapCreator.FormClosed += new FormClosedEventHandler(this.OnDlgFPMapCreatorClosed);
                    this.dlgFPColorMapCratorOpen = true;
                }
            }
            else if (e.Command == CardioPlots.MEA.PanelColorMap.enCommand.RecordMovie)
            {
                // The movie recorder dialog is modal and placed the same way; OK starts recording
                // to MovieFieldPotential.FileName.
                DlgMovieRecorder dlgFPMovieRecorder = new DlgMovieRecorder("Field Potential", control.Settings.MovieFieldPotential);
                System.Drawing.Point p = Cursor.Position;
                p.Y -= dlgFPMovieRecorder.Height;
                p.X -= dlgFPMovieRecorder.Width;
                dlgFPMovieRecorder.Location = p;
                // ShowDialog blocks until the dialog closes; any result other than OK starts
                // nothing.
                DialogResult result = dlgFPMovieRecorder.ShowDialog();
                if (result == DialogResult.OK)
                {
                    // Movie frames are ElectrodeGridColumns * ScaleFactor wide and MapHeight high;
                    // 8 columns at factor 40 give 320.
                    control.MovieRecorderFP.Start(control.Settings.MovieFieldPotential.FileName, control.Settings.MapFieldPotential.ElectrodeGridColumns * control.Settings.MapFieldPotential.ScaleFactor, control.Settings.MapFieldPotential.MapHeight, true);
                }
            }
            else if (e.Command == CardioPlots.MEA.PanelColorMap.enCommand.StopMovie)
            {
                // Stops the field potential recorder; the map panel's recording marker is turned
                // off by OnMovieRecorderFPEvtState.
                control.MovieRecorderFP.Stop();
            }
        }

        private void OnDlgFPMapCreatorClosed(object sender, FormClosedEventArgs e)
        {
            // Lets the next CreateColorMap command open a new field potential map creator.
            this.dlgFPColorMapCratorOpen = false;
        }

        private void OnPanelTabROESelectionEvtRecordingSelectionChanged(object sender, CardioPlots.IOPlot.RecordingsPlotWithSelection.RecordingSelectionChangedEventArgs e)
        {
            // The ROE selection writes straight into the analysis settings of that recording.
            control.Settings.Analyze.GetRecording(e.RecordingID).AnalyzeThisRecording = e.IsSelected;
        }

        private void OnPanelTabROESelectionEvtCutOutsChanged(object sender, CardioPlots.IOPlot.RawDataMultiROI.CutOutsChangedEventArgs e)
        {
            List<Branelor.CardioFileIO.PropertyAnalyzeRecording.CutOut> cutOuts = new List<Branelor.CardioFileIO.PropertyAnalyzeRecording.CutOut>();
            foreach (CardioPlots.IOPlot.CutOut cutOut in e.CutOuts)
            {
                Branelor.CardioFileIO.PropertyAnalyzeRecording.CutOut propCutOut = new Branelor.CardioFileIO.PropertyAnalyzeRecording.CutOut();
                // Cut-outs arrive in seconds, because they are built with a factor of 0.000001
                // when loaded. They are stored as time stamps rounded to the nearest tick, halves
                // away from zero. With tick 100, 1.23456 s gives 1234560 / 100 = 12345.6, which
                // rounds to 12346 and is stored as 1234600.
                propCutOut.Start = (long)Math.Round((cutOut.From * 1000000.0) / control.Settings.DataSource.Tick, MidpointRounding.AwayFromZero);
                propCutOut.Start *= control.Settings.DataSource.Tick;
                propCutOut.Stop = (long)Math.Round((cutOut.To * 1000000.0) / control.Settings.DataSource.Tick, MidpointRounding.AwayFromZero);
                propCutOut.Stop *= control.Settings.DataSource.Tick;
                cutOuts.Add(propCutOut);
            }
            // The whole cut-out list of the recording is replaced on every change.
            control.Settings.Analyze.GetRecording(e.ID).RawDataCutOuts = cutOuts;
        }

        private void OnPanelTabHBNaPeaksEvtControl(object sender, CardioPlots.IOPlot.RawDataNaPeaks.ControlEventArgs e)
        {
            if (e.Command == CardioPlots.IOPlot.RawDataNaPeaks.enCommand.Next)
            {
                // The index stays within 0 to count - 1. A new snapshot is requested only when it
                // actually moves.
                if (displayNaPeak2DIndex < (control.Analyzer.GetNaPeak2DCount(displayRecordingID) - 1))
                {
                    displayNaPeak2DIndex++;
                    control.Command(Control.enTask.CreateNaPeak2DSnapshot, Control.enCommand.Start);
                }
            }
            else if (e.Command == CardioPlots.IOPlot.RawDataNaPeaks.enCommand.Previous)
            {
                // Previous stops at 0 without wrapping, unlike playback.
                if (displayNaPeak2DIndex > 0)
                {
                    displayNaPeak2DIndex--;
                    control.Command(Control.enTask.CreateNaPeak2DSnapshot, Control.enCommand.Start);
                }
            }
            else if (e.Command == CardioPlots.IOPlot.RawDataNaPeaks.enCommand.Play)
            {
                // Playback advances one event per second.
                this.timerPlayback.Interval = 1000;
                this.timerPlayback.Start();
            }
            else if (e.Command == CardioPlots.IOPlot.RawDataNaPeaks.enCommand.Pause)
            {
                // Pause goes through StopPlayBackTimer, which also sets the start/stop button back
                // to Green.
                this.StopPlayBackTimer();
            }
        }

        private void OnPanelTabHBNaPeaksEvtMouseClick(object sender, CardioPlots.IOPlot.PanelIocomp.MouseClickEventArgs e)
        {
            // The click's X is used as the time stamp for the propagation snapshot.
            control.SnapshotNaPeakPropagation(this.displayRecordingID, (long)e.X);
        }

        private void OnPanelTabHBLatencyColorMapEvtControl(object sender, CardioPlots.MEA.PanelColorMap.ControlEventArgs e)
        {
            if (e.Command == CardioPlots.MEA.PanelColorMap.enCommand.CreateColorMap)
            {
                if (!this.dlgPropagationColorMapCreatorOpen)
                {
                    // Same single-instance pattern as the field potential map creator.
                    IxvoVex.MapCreatorDlg dlgPropagationMapCreator = new IxvoVex.MapCreatorDlg("Propagation", control.Settings.MapPropagation);
                    System.Drawing.Point p = Cursor.Position;
                    dlgPropagationMapCreator.Owner = this;
                    p.Y -= dlgPropagationMapCreator.Height;
                    p.X -= dlgPropagationMapCreator.Width;
                    dlgPropagationMapCreator.Location = p;
                    dlgPropagationMapCreator.Show();
                    dlgPropagationMapCreator.FormClosed += new FormClosedEventHandler(this.OnDlgPropagationMapCreatorClosed);
                    this.dlgPropagationColorMapCreatorOpen = true;
                }
            }
            else if (e.Command == CardioPlots.MEA.PanelColorMap.enCommand.RecordMovie)
            {
                DlgMovieRecorder dlgPropagationMovieRecorder = new DlgMovieRecorder("Propagation", control.Settings.MoviePropagation);
                System.Drawing.Point p = Cursor.Position;
                p.Y -= dlgPropagationMovieRecorder.Height;
                p.X -= dlgPropagationMovieRecorder.Width;
                dlgPropagationMovieRecorder.Location = p;
                DialogResult result = dlgPropagationMovieRecorder.ShowDialog();
                if (result == DialogResult.OK)
                {
                    // Frame width and height are computed as for the field potential movie, here
                    // from MapPropagation.
                    control.MovieRecorderPropagation.Start(control.Settings.MoviePropagation.FileName, control.Settings.MapPropagation.ElectrodeGridColumns * control.Settings.MapPropagation.ScaleFactor, control.Settings.MapPropagation.MapHeight, true);
                }
            }
            else if (e.Command == CardioPlots.MEA.PanelColorMap.enCommand.StopMovie)
            {
                control.MovieRecorderPropagation.Stop();
            }
            else if (e.Command == CardioPlots.MEA.PanelColorMap.enCommand.SelectPath)
            {
                // Complete mode: the path is made of several electrodes, taken from the displayed
                // recording's stored IDs, and is analyzed again.
                control.Settings.Analyze.PropagationPath = Branelor.CardioTools.enPropagationPath.Complete;
                this.panelTabHBLatencyColorMap.InteractivePictureBox.SelectionMode = CardioPlots.InteractivePictureBox.enSelectionMode.Select;
                this.panelTabHBLatencyColorMap.InteractivePictureBox.SelectedPatches = control.Settings.Analyze.GetRecording(this.displayRecordingID).PropagationPathElectrodeIDs;
                control.Analyzer.AnalyzePath(true);
                // The single-electrode trace is cleared when the mode changes to Complete.
                this.panelTabHBRawDataWithDetection.ClearData();
                this.newResults = true;
                this.UpdateMenuEnabledState();
            }
            else if (e.Command == CardioPlots.MEA.PanelColorMap.enCommand.SingleChannel)
            {
                control.Settings.Analyze.PropagationPath = Branelor.CardioTools.enPropagationPath.OnePerElectrode;
                this.panelTabHBLatencyColorMap.InteractivePictureBox.SelectionMode = CardioPlots.InteractivePictureBox.enSelectionMode.SelectOnlyOne;
                this.panelTabHBLatencyColorMap.InteractivePictureBox.SelectedPatches = new List<int>();
                control.Analyzer.AnalyzePath(true);
                // If an electrode is selected, its raw data is reloaded at the current NaPeak2D
                // time. The index must lie within GetNaPeaks2D of the displayed recording.
                if (this.panelTabHBLatencyColorMap.InteractivePictureBox.SelectedPatch != -1)
                {
                    long timeStamp = control.Analyzer.Results.GetNaPeaks2D(this.DisplayRecordingID)[this.DisplayNaPeak2DIndex].TimeStamp;
                    LoadDataPanelTabHBRawData(this.DisplayRecordingID, this.panelTabHBLatencyColorMap.InteractivePictureBox.SelectedPatch, timeStamp);
                }
                this.newResults = true;
                this.UpdateMenuEnabledState();
            }
        }

        private void OnDlgPropagationMapCreatorClosed(object sender, FormClosedEventArgs e)
        {
            // Lets the next CreateColorMap command open a new propagation map creator.
            this.dlgPropagationColorMapCreatorOpen = false;
        }

        private void OnPanelTabHBLatencyColorMapEvtSelectPath(object sender, CardioPlots.InteractivePictureBox.MultiPatchEventArgs e)
        {
            // A drawn path applies to every recording in the analysis settings, not only the
            // displayed one.
            foreach (int recID in control.Settings.Analyze.GetRecordingIDs())
            {   
                control.Settings.Analyze.GetRecording(recID).PropagationPathElectrodeIDs = e.ChIDs;
            }
            // The plot is emptied, then AnalyzePath(true) runs and OnAnalyzerEvtPath fills it
            // again.
            this.panelTabHBPropagation.RemoveAll();
            control.Analyzer.AnalyzePath(true);
            this.newResults = true;
            this.UpdateMenuEnabledState();
        }

        private void OnPanelTabHBLatencyColorMapEvtShowChannel(object sender, CardioPlots.InteractivePictureBox.EnterPatchEventArgs e)
        {
            // Entering a patch loads that electrode's window around its detection in the current
            // NaPeak2D event, with e.TimeStamp as the fallback centre.
            this.LoadDataPanelTabHBRawData(this.DisplayRecordingID, e.ChID, e.TimeStamp);
        }

        private void OnPanelTabHBLatencyColorMapEvtHideChannel(object sender, CardioPlots.InteractivePictureBox.LeavePatchEventArgs e)
        {
            // Leaving a patch whose trace was never loaded does nothing.
            if (this.panelTabHBRawDataWithDetection.HasTrace(e.ChID))
            {
                this.panelTabHBRawDataWithDetection.RemoveTrace(e.ChID);
            }
        }

        private void OnPanelTabHBRawDataWithDetectionEvtControl(object sender, CardioPlots.IOPlot.RawDataWithDetection.ControlEventArgs e)
        {
            if (e.Command == CardioPlots.IOPlot.RawDataWithDetection.enCommand.Change)
            {
                Branelor.CardioTools.NaPeak2D naPeak2D = control.Analyzer.GetNaPeak2D(this.DisplayRecordingID, this.displayNaPeak2DIndex);
                if (naPeak2D != null)
                {
                    // The trace is replaced by electrode e.ID and named by its number.
                    this.panelTabHBRawDataWithDetection.SetSingleTrace(e.ID, e.ID.ToString(), false, false, false);
                    // Here the fallback centre is the peak's own TimeStamp rather than a
                    // caller-supplied time.
                    long center = naPeak2D.TimeStamp;
                    if (naPeak2D.Latencies.ContainsKey(e.ID))
                    {
                        center = naPeak2D.TimeStamp + naPeak2D.Latencies[e.ID];
                    }
                    else if (naPeak2D.InterpolatedLatencies.ContainsKey(e.ID))
                    {
                        center = naPeak2D.TimeStamp + naPeak2D.InterpolatedLatencies[e.ID];
                    }
                    // Same window and clamping rules as in LoadDataPanelTabHBRawData. Example:
                    // XSpan 1000000 and center 200000 give left -300000, clamped to 0, and right
                    // 700000.
                    long left = center - propTabHBRawDataWithDetection.XSpan / 2;
                    long right = center + propTabHBRawDataWithDetection.XSpan / 2;
                    long rightLimit = control.BranelorDispatcher.RecordingHeader[this.DisplayRecordingID].Duration - 100000;
                    if (left > rightLimit)
                    {
                        left = rightLimit;
                    }
                    if (left < 0)
                    {
                        left = 0;
                    }
                    if (right > control.BranelorDispatcher.RecordingHeader[this.DisplayRecordingID].Duration)
                    {
                        right = control.BranelorDispatcher.RecordingHeader[this.DisplayRecordingID].Duration;
                    }
                    if (right < left)
                    {
                        right = left;
                    }

                    System.Guid analogStreamGuid = control.GetAnalogStreamGuid(this.DisplayRecordingID);
                    int[] rawData = null;
                    Branelor.DataStream.InfoChannel infoChannel = control.BranelorDispatcher.RecordingHeader[this.DisplayRecordingID].AnalogStreams[analogStreamGuid].Entities.GetItems().First().Value;
                    if (infoChannel.RawDataType == Branelor.DataStream.enRawDataType.Int)
                    {
                        rawData = control.BranelorDispatcher.GetChannelData<int>(this.DisplayRecordingID, analogStreamGuid, e.ID, left, right).First().Value;
                    }
                    else if (infoChannel.RawDataType == Branelor.DataStream.enRawDataType.UnsignedShort)
                    {
                        rawData = Array.ConvertAll<ushort, int>(control.BranelorDispatcher.GetChannelData<ushort>(this.DisplayRecordingID, analogStreamGuid, e.ID, left, right).First().Value, x => x - infoChannel.ADZero);
                    }

                    if (rawData != null)
                    {
                        this.panelTabHBRawDataWithDetection.NewRawDataSegment(e.ID, left, rawData);
                        this.panelTabHBRawDataWithDetection.SetDetectionTimeStamp(center);
                        this.panelTabHBRawDataWithDetection.ZoomToFitY();
                    }
                }
            }
        }

        private void OnPanelTabHBRawDataWithDetectionEvtCursorXChangedFinished(object sender, CardioPlots.IOPlot.PanelIocomp.CursorXChangedEventArgs e)
        {
            // A drag with no trace in the plot does nothing.
            if (e.TraceChIDs.Count > 0)
            {
                int recID = this.DisplayRecordingID;
                Branelor.CardioTools.NaPeak2D naPeak2D = control.Analyzer.GetNaPeak2D(recID, displayNaPeak2DIndex);
                if (naPeak2D != null)
                {
                    long tick = control.Settings.DataSource.Tick;
                    // The cursor position is snapped to the nearest tick, with halves rounded away
                    // from zero. With tick 100, X 12350 gives 123.5, which rounds to 124 ticks, so
                    // 12400.
                    long newTimeStamp = (long)Math.Round(e.X / tick, MidpointRounding.AwayFromZero) * tick;

                    // Moves one electrode's detection by hand. Latencies and InterpolatedLatencies
                    // hold offsets from naPeak2D.TimeStamp. The steps are: turn every offset into
                    // an absolute time, give the dragged channel its new absolute time, make
                    // TimeStamp the earliest measured latency, then make all offsets relative
                    // again. Example: TimeStamp 1000 with latencies {A: 0, B: 200}, and B moved to
                    // 900. The absolute times are {A: 1000, B: 900}, the new TimeStamp is 900 and
                    // the offsets become {A: 100, B: 0}. The keys are copied into arrays first
                    // because each loop writes values into the same collection it walks.
                    int[] chIDs = new int[naPeak2D.Latencies.Count];
                    naPeak2D.Latencies.Keys.CopyTo(chIDs, 0);
                    for (int i = 0; i < chIDs.Length; i++)
                    {
                        naPeak2D.Latencies[chIDs[i]] += naPeak2D.TimeStamp;
                    }
                    chIDs = new int[naPeak2D.InterpolatedLatencies.Count];
                    naPeak2D.InterpolatedLatencies.Keys.CopyTo(chIDs, 0);
                    for (int i = 0; i < chIDs.Length; i++)
                    {
                        naPeak2D.InterpolatedLatencies[chIDs[i]] += naPeak2D.TimeStamp;
                    }

                    // Only the first trace channel is moved. The plot holds one trace at a time
                    // through SetSingleTrace.
                    naPeak2D.Latencies[e.TraceChIDs[0]] = newTimeStamp;

                    // The minimum is taken over measured latencies only. An interpolated channel
                    // that lies earlier than all of them therefore gets a negative offset after
                    // the re-basing below.
                    long smallestLatency = long.MaxValue;
                    chIDs = new int[naPeak2D.Latencies.Count];
                    naPeak2D.Latencies.Keys.CopyTo(chIDs, 0);
                    for (int i = 0; i < chIDs.Length; i++)
                    {
                        if (naPeak2D.Latencies[chIDs[i]] < smallestLatency)
                        {
                            smallestLatency = naPeak2D.Latencies[chIDs[i]];
                        }
                    }
                    naPeak2D.TimeStamp = smallestLatency;

                    chIDs = new int[naPeak2D.Latencies.Count];
                    naPeak2D.Latencies.Keys.CopyTo(chIDs, 0);
                    for (int i = 0; i < chIDs.Length; i++)
                    {
                        naPeak2D.Latencies[chIDs[i]] -= naPeak2D.TimeStamp;
                    }

                    chIDs = new int[naPeak2D.InterpolatedLatencies.Count];
                    naPeak2D.InterpolatedLatencies.Keys.CopyTo(chIDs, 0);
                    for (int i = 0; i < chIDs.Length; i++)
                    {
                        naPeak2D.InterpolatedLatencies[chIDs[i]] -= naPeak2D.TimeStamp;
                    }
                    // The propagation snapshot is rebuilt from the edited peak. The result is
                    // marked unsaved so Save becomes available.
                    this.control.SnapshotNaPeakPropagation(this.DisplayRecordingID, this.DisplayNaPeak2DIndex);
                    this.newResults = true;
                    this.UpdateMenuEnabledState();
                }
            }
        }
        private void OnPanelTabHBPropagationEvtControl(object sender, CardioPlots.IOPlot.OfflineParameter.ControlEventArgs e)
        {
            if (e.Command == CardioPlots.IOPlot.OfflineParameter.enCommand.SelectionChanged)
            {
                if (e.Selection == enParameterType.Latency.ToString())
                {
                    this.panelTabHBPropagation.PlotAxisYLabel = "Latency [ms]";
                    // Latency time stamps are scaled by 0.001 for the ms label, velocity values by
                    // 100 for cm/s. Changing the parameter clears the plot and recomputes every
                    // path, so the points arrive in the new unit.
                    this.propTabHBPropagation.PlotAxisYUnitFactor = 0.001;
                }
                else if (e.Selection == enParameterType.Velocity.ToString())
                {
                    this.panelTabHBPropagation.PlotAxisYLabel = "Velocity [cm/s]";
                    this.propTabHBPropagation.PlotAxisYUnitFactor = 100;
                }
                // Any selection change empties the plot, and AnalyzePath(true) refills it with the
                // newly selected parameter.
                this.panelTabHBPropagation.RemoveAll();
                control.Analyzer.AnalyzePath(true);
            }
        }

        private void OnPanelTabHBPropagationEvtDataPointClick(object sender, CardioPlots.IOPlot.PanelIocomp.DataPointClickEventArgs e)
        {
            // Trace IDs are recording IDs, so clicking a point on another trace switches to that
            // recording first.
            if (e.TraceID != this.DisplayRecordingID)
            {
                this.panelRecordingControl.Notify = false;
                // The recording panel's selection changes first with Notify off, then the panels
                // are locked around SwitchRecording as in the other recording switch paths.
                this.PanelRecordingControl.SetSelectedRecording(e.TraceID);
                this.panelRecordingControl.Notify = true;
                this.PanelRecordingControl.Enabled = false;
                this.panelMEAControl.Enabled = false;
                this.EnableTabFPDisplays(false);
                this.EnableTabHBDisplays(false);
                this.EnableTabAveragerDisplays(false);
                this.EnableTabQTDisplays(false);
                this.SwitchRecording(e.TraceID);
                if (control.RawDataFileName != "")
                {
                    this.EnableTabFPDisplays(true);
                }
                if (control.Analyzer.Results.GetRecordingIDs().Count > 0)
                {
                    this.EnableTabHBDisplays(true);
                    this.EnableTabAveragerDisplays(true);
                    this.EnableTabQTDisplays(true);
                }
                this.PanelRecordingControl.Enabled = true;
                this.panelMEAControl.Enabled = true;
            }
            // The snapshot always uses the clicked trace and time, even when the recording did not
            // change.
            control.SnapshotNaPeakPropagation(e.TraceID, e.TimeStamp);
        }

        private void OnPanelTabAveragerMEARawDataEvtChannelClicked(object sender, CardioPlots.MEA.PanelRawData.ChannelClickedEventArgs e)
        {
            // Running adds the channel to the overlay and Stopped removes it; other states are
            // ignored.
            if (e.State == CardioPlots.MEA.PanelRawData.enState.Running)
            {
                Branelor.CardioFileIO.PropertyMEA mea = control.Settings.MEA;
                this.panelTabAveragerChannelOverlay.AddTrace(e.ChID, mea.Channels[e.ChID].Name, false, false, false);
                // Only the displayed recording's average is shown; the other recordings appear in
                // the recording overlay.
                Branelor.CardioFileIO.Results.Average average = control.Analyzer.Results.GetAverage(this.DisplayRecordingID, e.ChID);
                if (average != null)
                {
                    this.panelTabAveragerChannelOverlay.NewAverage(e.ChID, -control.Settings.Analyze.GetRecording(this.displayRecordingID).AveragePreHBInterval, average.Mean, average.Samples);
                }
            }
            else if (e.State == CardioPlots.MEA.PanelRawData.enState.Stopped)
            {
                // Stopped removes the trace together with its data.
                this.panelTabAveragerChannelOverlay.RemoveTrace(e.ChID);
            }
        }

        private void OnPanelTabQTRecordingsPlotEvtQTIntervalManuallyChanged(object sender, CardioPlots.IOPlot.RecordingsPlotWithDetection.QTIntervalManuallyChangedEventArgs e)
        {
            long tick = control.Settings.DataSource.Tick;
            // The manual QT interval is snapped to the nearest multiple of the tick, with halves
            // rounded away from zero. The integer quotient is kept and only the remainder is
            // rounded. With tick 100: 349 gives 3 + Round(0.49) = 3, so 300. 350 gives 3 +
            // Round(0.5) = 4, so 400. -350 gives -3 + Round(-0.5) = -4, so -400.
            long roundedTimeStampManual = e.QTInterval / tick;
            roundedTimeStampManual += (long)Math.Round((double)(e.QTInterval % tick) / control.Settings.DataSource.Tick, MidpointRounding.AwayFromZero);
            roundedTimeStampManual *= control.Settings.DataSource.Tick;
            // Index into the average's Mean array, whose first sample lies AveragePreHBInterval
            // before the beat. Example: pre-interval 50000, snapped interval 300000 and tick 100
            // give pos = 350000 / 100 = 3500. An average must exist for the displayed channel and
            // pos must fall inside Mean, or the lookup below throws.
            long pos = (control.Settings.Analyze.GetRecording(e.RecordingID).AveragePreHBInterval + roundedTimeStampManual) / control.Settings.DataSource.Tick;
            Branelor.CardioTools.QTIntervalAve qtInterval = new Branelor.CardioTools.QTIntervalAve(-9);
            qtInterval.TTimeStamp = roundedTimeStampManual;
            // Mean[pos] is read from the displayed channel's average of the edited recording.
            qtInterval.TAmplitude = control.Analyzer.Results.GetAverage(e.RecordingID, displaySingleChID).Mean[pos];
            // ManuallyChanged is stored with the result. LoadPanelTabQTRecordingsPlotData passes
            // it back to SetQTInterval, so the manual marker stays marked after the plot is
            // reloaded for this channel.
            qtInterval.ManuallyChanged = true;
            // The edited result replaces the stored QT result for this recording and channel.
            control.Analyzer.Results.SetQTFromAverage(e.RecordingID, displaySingleChID, qtInterval);
            // Notify is off while the marker is set from code.
            this.panelTabQTRecordingsPlot.Notify = false;
            panelTabQTRecordingsPlot.SetQTInterval(e.RecordingID, roundedTimeStampManual, true);
            this.panelTabQTRecordingsPlot.Notify = true;

            // plot dose response
            LoadPanelTabQTDoseResponsePlotData(this.DisplaySingleChID);
            panelTabQTDoseResponsePlot.ZoomToFitX();
            panelTabQTDoseResponsePlot.ZoomToFitY();
            // A manual QT change counts as an unsaved result, so Save becomes available.
            this.newResults = true;
            this.UpdateMenuEnabledState();
        }

        private void OnPanelTabQTRecordingsPlotEvtRecordingSelectionChanged(object sender, CardioPlots.IOPlot.RecordingsPlotWithDetection.RecordingsSelectionChangedEventArgs e)
        {
            // Any selection change rebuilds the dose-response points from the selected recordings
            // only.
            LoadPanelTabQTDoseResponsePlotData(this.DisplaySingleChID);
            panelTabQTDoseResponsePlot.ZoomToFitX();
            panelTabQTDoseResponsePlot.ZoomToFitY();
        }

        private void OnPanelTabQTDoseResponsePlotEvtControl(object sender, CardioPlots.IOPlot.OfflineParameter.ControlEventArgs e)
        {
            if (e.Command == CardioPlots.IOPlot.OfflineParameter.enCommand.SelectionChanged)
            {
                if (e.Selection == "Normalized")
                {
                    this.panelTabQTDoseResponsePlot.PlotAxisYLabel = "Norm QT Interval [%]";
                    // Normalised values are already percentages, so the factor is 1.
                    this.propTabQTDoseResponsePlot.PlotAxisYUnitFactor = 1;
                }
                else if (e.Selection == "Absolute")
                {
                    this.panelTabQTDoseResponsePlot.PlotAxisYLabel = "QT Interval [ms]";
                    // Absolute QT time stamps are scaled by 0.001 for ms; normalised values are
                    // already in percent.
                    this.propTabQTDoseResponsePlot.PlotAxisYUnitFactor = 0.001;
                }

                // The plot is refilled and fitted after the label and unit factor change.
                LoadPanelTabQTDoseResponsePlotData(this.DisplaySingleChID);
                panelTabQTDoseResponsePlot.ZoomToFitX();
                panelTabQTDoseResponsePlot.ZoomToFitY();
            }
        }

        private void MenuFileOpenRawDataFileClicked(object sender, EventArgs e)
        {
            // The dialog starts in the raw data folder stored in the application settings.
            OpenFileDialog ofd = new OpenFileDialog();
            ofd.InitialDirectory = control.AppSettings.FileLocations.RawDataPath;
            // RestoreDirectory puts the process's current directory back after the dialog closes.
            ofd.RestoreDirectory = true;
            ofd.Filter = "Cardio2D raw data files (*." + Branelor.CardioFileIO.RawDataFile.Extension + ")|*." + Branelor.CardioFileIO.RawDataFile.Extension;

            if (ofd.ShowDialog() == DialogResult.OK)
            {
                // Any open analysis or export dialog is closed before a new file is loaded; its
                // FormClosed handler clears the open flag.
                if (this.dlgAnalyzeOpen)
                {
                    this.dlgAnalyze.Close();
                }
                if (this.dlgExportOpen)
                {
                    this.dlgExport.Close();
                }
                // The path is handed to control; the displays are updated in the OpenRawDataFile
                // branch of OnControlEvtState.
                control.OpenRawDataFile(ofd.FileName);
            }
        }

        private void MenuFileOpenResultFileClicked(object sender, EventArgs e)
        {
            OpenFileDialog ofd = new OpenFileDialog();
            // Starts in the results folder, which a save updates when it writes to another folder.
            ofd.InitialDirectory = control.AppSettings.FileLocations.ResultsPath;
            ofd.RestoreDirectory = true;
            ofd.Filter = "Cardio2D result data files (*." + Branelor.CardioFileIO.ResultsFile.Extension + ")|*." + Branelor.CardioFileIO.ResultsFile.Extension;

            if (ofd.ShowDialog() == DialogResult.OK)
            {
                if (this.dlgAnalyzeOpen)
                {
                    this.dlgAnalyze.Close();
                }
                if (this.dlgExportOpen)
                {
                    this.dlgExport.Close();
                }
                control.OpenResultFile(ofd.FileName);
            }
        }

        private void MenuFileSaveResultFileClick(object sender, EventArgs e)
        {
            string filePath;
            string mainFile;
            if (control.ResultFileName.Length > 0)
            {
                // Saving goes back to the opened result file; its previous contents are first
                // copied to a backup.
                filePath = control.ResultFileName;
                mainFile = filePath;
            }
            else
            {
                // With no result file yet, the name is the raw data file name with the results
                // extension.
                filePath = control.RawDataFileName;
                // Everything from the last occurrence of the raw data extension on is replaced by
                // the results extension; the dot before it stays, as in the "*." + Extension
                // filters.
                filePath = filePath.Remove(filePath.LastIndexOf(Branelor.CardioFileIO.RawDataFile.Extension)) + Branelor.CardioFileIO.ResultsFile.Extension;
                mainFile = filePath;
            }

            // backup previous version
            int backupNo = 1;
            while (System.IO.File.Exists(filePath))
            {
                if (filePath.Contains("__backup" + backupNo.ToString()))
                {
                    // Backups are named by inserting __backupN before .c2r. results.c2r leads to
                    // results__backup1.c2r; if that exists, the number is raised to __backup2, and
                    // so on. The loop ends only once filePath does not exist.
                    filePath = filePath.Replace("__backup" + backupNo.ToString(), "__backup" + (++backupNo).ToString());
                }
                else
                {
                    filePath = filePath.Replace(".c2r", "__backup" + backupNo.ToString() + ".c2r");
                }
            }
            // The current file is copied to the free backup name before it is overwritten. The
            // matching average file gets the same backup name with its own extension.
            if (System.IO.File.Exists(mainFile))
            {
                // File.Copy is called without overwrite; the loop above has made sure filePath
                // does not exist.
                System.IO.File.Copy(mainFile, filePath);
            }
            string avgFile = Branelor.CardioFileIO.ResultsIO.AverageFileName(mainFile);
            if (System.IO.File.Exists(avgFile))
            {
                // The average file's backup uses the name AverageFileName derives from the backup
                // path.
                System.IO.File.Copy(avgFile, Branelor.CardioFileIO.ResultsIO.AverageFileName(filePath));
            }

            // The results are saved before DisplaySettings, which reloads the settings tree from
            // this file.
            control.Analyzer.Results.Save(mainFile);
            // The saved file becomes the result file shown in the recording panel.
            this.panelRecordingControl.ResultFileName = mainFile;
            this.DisplaySettings(mainFile);

            string directory = System.IO.Path.GetDirectoryName(mainFile);
            // The results folder preference is written only when it has changed.
            if (directory != control.AppSettings.FileLocations.ResultsPath)
            {
                control.AppSettings.FileLocations.ResultsPath = directory;
                control.AppSettings.Write();
            }

            // Save is disabled again until the next change marks new results.
            this.newResults = false;
            this.UpdateMenuEnabledState();
        }

        private void OnMenuFileExportClick(object sender, EventArgs e)
        {
            if (!this.dlgExportOpen)
            {
                // Only one export dialog exists at a time; a second request brings it to the
                // front.
                this.dlgExportOpen = true;
                // The dialog receives the recording and channel shown at this moment; later
                // switches update an open analysis dialog, not this one.
                this.dlgExport = new DlgResultExport(control, this.DisplayRecordingID, this.DisplaySingleChID);
                this.dlgExport.FormClosed += new FormClosedEventHandler(this.OnDlgExportFormClosed);
                this.dlgExport.Show();
            }
            else
            {
                this.dlgExport.BringToFront();
                this.dlgExport.Focus();
            }
        }

        private void OnDlgExportFormClosed(object sender, FormClosedEventArgs e)
        {
            ((DlgResultExport)sender).FormClosed -= new FormClosedEventHandler(this.OnDlgExportFormClosed);
            // When the dialog closes it is disposed, and the flag then allows a new one.
            this.dlgExport.Dispose();
            this.dlgExportOpen = false;
        }

        private void MenuFileExitClicked(object sender, EventArgs e)
        {
            // Exit is disabled together with the rest of the File menu while enableMenu is false.
            Application.Exit();
        }

        private void OnMenuToolsAnalyzeRawData(object sender, EventArgs e)
        {
            if (!dlgAnalyzeOpen)
            {
                // Only one analysis dialog exists at a time. It follows the displayed recording
                // through DisplayRecordingID.
                this.dlgAnalyzeOpen = true;
                dlgAnalyze = new DlgAnalyze(control);
                // Set before Show, so the dialog opens on the displayed recording.
                this.dlgAnalyze.CurrentRecording = this.displayRecordingID;
                dlgAnalyze.Show();
                dlgAnalyze.FormClosed += new FormClosedEventHandler(this.OnDlgAnalyzeFormClosed);
            }
            else
            {
                this.dlgAnalyze.BringToFront();
                this.dlgAnalyze.Focus();
            }
        }

        private void OnDlgAnalyzeFormClosed(object sender, FormClosedEventArgs e)
        {
            ((DlgAnalyze)sender).FormClosed -= new FormClosedEventHandler(this.OnDlgAnalyzeFormClosed);
            // Disposed after the handler has been removed; the cleared flag lets the menu open a
            // new dialog.
            this.dlgAnalyze.Dispose();
            this.dlgAnalyzeOpen = false;
        }

        private void OnMenuHelpHelp(object sender, EventArgs e)
        {
            // The manual's web address is passed to Process.Start, which opens it with the default
            // handler.
            System.Diagnostics.Process.Start(@"http://www.cardio-vendor.example/documents/manuals/Cardio2D_Manual.pdf");
        }

        /// <summary>
        /// async void handler: nothing awaits it, so exceptions from the update check are caught
        /// here.
        /// </summary>
        private async void OnMenuHelpUpdatesClicked(object sender, EventArgs e)
        {
            try
            {
                var settings = new Branelor.WebUpdate.WebUpdateSettings(Branelor.WebUpdate.SoftwareName.enSoftwareName.Cardio2D) { DialogStyle = Branelor.WebUpdate.WebUpdateSettings.enDialogStyle.Developer };

                // The running assembly's version string is passed to the updater.
                var updater = new Branelor.WebUpdate.WebUpdate(settings, System.Reflection.Assembly.GetExecutingAssembly().GetName().Version.ToString(), true);
                updater.EvtDownloadFinished += OnDownloadUpdateFinished;
                // await hands control back to the message loop while the check runs; the rest of
                // the method continues on the UI thread.
                await updater.ShowDialogAndCheck(null);
            }
            catch(Exception ex) {
                // Any exception from creating the updater or from the check is shown in a message
                // box with its message.
                MessageBox.Show("Error checking for updates!\r\n\r\n" + ex.Message, "Error checking for updates");
            }
        }

        private void OnDownloadUpdateFinished(object sender, Branelor.WebUpdate.Dialog.FileDownloadFinishedEventArgs e)
        {
            MessageBox.Show("Download finished");
        }

        private void MenuHelpAboutClicked(object sender, EventArgs e)
        {
            // The About dialog is modal and receives control.
            DlgAbout dlgAbout = new DlgAbout(control);
            dlgAbout.ShowDialog();
        }

        #endregion

        #region Windows Form Designer generated code

        /// <summary>
        /// Designer container; Dispose disposes it when it is not null.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        private MenuStrip menuStrip;
        private ToolStripMenuItem menuFile;
        private ToolStripSeparator toolStripSeparator1;
        private ToolStripMenuItem menuFileExit;
        private ToolStripMenuItem menuTools;
        private ToolStripMenuItem menuHelp;
        private ToolStripMenuItem menuHelpAbout;
        private ToolStripMenuItem menuToolsAnalyzeRawData;
        private ToolStripMenuItem menuFileOpenRawData;
        private ToolStripMenuItem menuFileOpenResultFile;
        private ToolStripSeparator toolStripSeparator2;
        /// <summary>
        /// Save starts disabled; UpdateMenuEnabledState enables it only when the menu is unlocked
        /// and newResults is true.
        /// </summary>
        private ToolStripMenuItem menuFileSaveResultFile;
        private ToolStripMenuItem menuHelpHelp;
        private TabControl tabControl1;
        private TabPage tabFP;
        private SplitContainer tabFPSplit1;
        private SplitContainer tabFPSplit2;
        private SplitContainer tabFPSplit3;
        private TabPage tabHB;
        private SplitContainer tabHBSplit1;
        private SplitContainer tabHBSplit2;
        private SplitContainer tabHBSplit3;
        private TabPage tabAverager;
        private TabPage tabQT;
        /// <summary>
        /// split1 puts controlSplit1 in a left column 180 pixels wide and the tab control on the
        /// right.
        /// </summary>
        private SplitContainer controlSplit1;
        private SplitContainer controlSplit2;
        /// <summary>
        /// Filled by DisplaySettings after a result file has been saved.
        /// </summary>
        private TreeView treeViewSettings;
        private SplitContainer split1;
        private SplitContainer tabQTSplit1;
        private SplitContainer tabQTSplit2;
        private SplitContainer tabHBAveragerSplit1;
        private SplitContainer tabHBAveragerSplit2;
        private TabPage tabROE;
        private ToolStripMenuItem menuFileExport;
        private ToolStripMenuItem menuHelpUpdates;

        /// <summary>
        /// Only the designer container is disposed here, then the Form base.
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
        /// Designer layout: split1 with controlSplit1 on the left and the five tabs on the right.
        /// The split containers are empty here; DisplaysInit adds the plot panels, so it has to run
        /// after this method.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MainForm));
            this.menuStrip = new MenuStrip();
            this.menuFile = new ToolStripMenuItem();
            this.menuFileOpenRawData = new ToolStripMenuItem();
            this.menuFileOpenResultFile = new ToolStripMenuItem();
            this.toolStripSeparator2 = new ToolStripSeparator();
            this.menuFileSaveResultFile = new ToolStripMenuItem();
            this.menuFileExport = new ToolStripMenuItem();
            this.toolStripSeparator1 = new ToolStripSeparator();
            this.menuFileExit = new ToolStripMenuItem();
            this.menuTools = new ToolStripMenuItem();
            this.menuToolsAnalyzeRawData = new ToolStripMenuItem();
            this.menuHelp = new ToolStripMenuItem();
            this.menuHelpHelp = new ToolStripMenuItem();
            this.menuHelpAbout = new ToolStripMenuItem();
            this.menuHelpUpdates = new ToolStripMenuItem();
            this.tabControl1 = new TabControl();
            this.tabFP = new TabPage();
            this.tabFPSplit1 = new SplitContainer();
            this.tabFPSplit2 = new SplitContainer();
            this.tabFPSplit3 = new SplitContainer();
            this.tabHB = new TabPage();
            this.tabHBSplit1 = new SplitContainer();
            this.tabHBSplit2 = new SplitContainer();
            this.tabHBSplit3 = new SplitContainer();
            this.tabROE = new TabPage();
            this.tabAverager = new TabPage();
            this.tabHBAveragerSplit1 = new SplitContainer();
            this.tabHBAveragerSplit2 = new SplitContainer();
            this.tabQT = new TabPage();
            this.tabQTSplit1 = new SplitContainer();
            this.tabQTSplit2 = new SplitContainer();
            this.controlSplit1 = new SplitContainer();
            this.controlSplit2 = new SplitContainer();
            this.treeViewSettings = new TreeView();
            this.split1 = new SplitContainer();
            this.menuStrip.SuspendLayout();
            this.tabControl1.SuspendLayout();
            this.tabFP.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.tabFPSplit1)).BeginInit();
            this.tabFPSplit1.Panel2.SuspendLayout();
            this.tabFPSplit1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.tabFPSplit2)).BeginInit();
            this.tabFPSplit2.Panel1.SuspendLayout();
            this.tabFPSplit2.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.tabFPSplit3)).BeginInit();
            this.tabFPSplit3.SuspendLayout();
            this.tabHB.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.tabHBSplit1)).BeginInit();
            this.tabHBSplit1.Panel2.SuspendLayout();
            this.tabHBSplit1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.tabHBSplit2)).BeginInit();
            this.tabHBSplit2.Panel1.SuspendLayout();
            this.tabHBSplit2.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.tabHBSplit3)).BeginInit();
            this.tabHBSplit3.SuspendLayout();
            this.tabAverager.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.tabHBAveragerSplit1)).BeginInit();
            this.tabHBAveragerSplit1.Panel2.SuspendLayout();
            this.tabHBAveragerSplit1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.tabHBAveragerSplit2)).BeginInit();
            this.tabHBAveragerSplit2.SuspendLayout();
            this.tabQT.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.tabQTSplit1)).BeginInit();
            this.tabQTSplit1.Panel2.SuspendLayout();
            this.tabQTSplit1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.tabQTSplit2)).BeginInit();
            this.tabQTSplit2.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.controlSplit1)).BeginInit();
            this.controlSplit1.Panel1.SuspendLayout();
            this.controlSplit1.Panel2.SuspendLayout();
            this.controlSplit1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.controlSplit2)).BeginInit();
            this.controlSplit2.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.split1)).BeginInit();
            this.split1.Panel1.SuspendLayout();
            this.split1.Panel2.SuspendLayout();
            this.split1.SuspendLayout();
            this.SuspendLayout();
            // 
            // menuStrip
            // 
            this.menuStrip.Items.AddRange(new ToolStripItem[] {
            this.menuFile,
            this.menuTools,
            this.menuHelp});
            this.menuStrip.Location = new System.Drawing.Point(0, 0);
            this.menuStrip.Name = "menuStrip";
            this.menuStrip.Size = new System.Drawing.Size(992, 24);
            this.menuStrip.TabIndex = 0;
            this.menuStrip.Text = "menuStrip";
            // 
            // menuFile
            // 
            this.menuFile.DropDownItems.AddRange(new ToolStripItem[] {
            this.menuFileOpenRawData,
            this.menuFileOpenResultFile,
            this.toolStripSeparator2,
            this.menuFileSaveResultFile,
            this.menuFileExport,
            this.toolStripSeparator1,
            this.menuFileExit});
            this.menuFile.Name = "menuFile";
            this.menuFile.Size = new System.Drawing.Size(37, 20);
            this.menuFile.Text = "File";
            // 
            // menuFileOpenRawData
            // 
            this.menuFileOpenRawData.Name = "menuFileOpenRawData";
            this.menuFileOpenRawData.Size = new System.Drawing.Size(159, 22);
            this.menuFileOpenRawData.Text = "Open Raw Data";
            this.menuFileOpenRawData.Click += new System.EventHandler(this.MenuFileOpenRawDataFileClicked);
            // 
            // menuFileOpenResultFile
            // 
            this.menuFileOpenResultFile.Name = "menuFileOpenResultFile";
            this.menuFileOpenResultFile.Size = new System.Drawing.Size(159, 22);
            this.menuFileOpenResultFile.Text = "Open Result File";
            this.menuFileOpenResultFile.Click += new System.EventHandler(this.MenuFileOpenResultFileClicked);
            // 
            // toolStripSeparator2
            // 
            this.toolStripSeparator2.Name = "toolStripSeparator2";
            this.toolStripSeparator2.Size = new System.Drawing.Size(156, 6);
            // 
            // menuFileSaveResultFile
            // 
            this.menuFileSaveResultFile.Enabled = false;
            this.menuFileSaveResultFile.Name = "menuFileSaveResultFile";
            this.menuFileSaveResultFile.Size = new System.Drawing.Size(159, 22);
            this.menuFileSaveResultFile.Text = "Save Result File";
            this.menuFileSaveResultFile.Click += new System.EventHandler(this.MenuFileSaveResultFileClick);
            // 
            // menuFileExport
            // 
            this.menuFileExport.Enabled = false;
            this.menuFileExport.Name = "menuFileExport";
            this.menuFileExport.Size = new System.Drawing.Size(159, 22);
            this.menuFileExport.Text = "Export";
            this.menuFileExport.Click += new System.EventHandler(this.OnMenuFileExportClick);
            // 
            // toolStripSeparator1
            // 
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            this.toolStripSeparator1.Size = new System.Drawing.Size(156, 6);
            // 
            // menuFileExit
            // 
            this.menuFileExit.Name = "menuFileExit";
            this.menuFileExit.Size = new System.Drawing.Size(159, 22);
            this.menuFileExit.Text = "Exit";
            this.menuFileExit.Click += new System.EventHandler(this.MenuFileExitClicked);
            // 
            // menuTools
            // 
            this.menuTools.DropDownItems.AddRange(new ToolStripItem[] {
            this.menuToolsAnalyzeRawData});
            this.menuTools.Name = "menuTools";
            this.menuTools.Size = new System.Drawing.Size(48, 20);
            this.menuTools.Text = "Tools";
            // 
            // menuToolsAnalyzeRawData
            // 
            this.menuToolsAnalyzeRawData.Enabled = false;
            this.menuToolsAnalyzeRawData.Name = "menuToolsAnalyzeRawData";
            this.menuToolsAnalyzeRawData.Size = new System.Drawing.Size(167, 22);
            this.menuToolsAnalyzeRawData.Text = "Analyze Raw Data";
            this.menuToolsAnalyzeRawData.Click += new System.EventHandler(this.OnMenuToolsAnalyzeRawData);
            // 
            // menuHelp
            // 
            this.menuHelp.DropDownItems.AddRange(new ToolStripItem[] {
            this.menuHelpHelp,
            this.menuHelpAbout,
            this.menuHelpUpdates});
            this.menuHelp.Name = "menuHelp";
            this.menuHelp.Size = new System.Drawing.Size(44, 20);
            this.menuHelp.Text = "Help";
            // 
            // menuHelpHelp
            // 
            this.menuHelpHelp.Name = "menuHelpHelp";
            this.menuHelpHelp.Size = new System.Drawing.Size(171, 22);
            this.menuHelpHelp.Text = "Cardio2D+ Help";
            this.menuHelpHelp.Click += new System.EventHandler(this.OnMenuHelpHelp);
            // 
            // menuHelpAbout
            // 
            this.menuHelpAbout.Name = "menuHelpAbout";
            this.menuHelpAbout.Size = new System.Drawing.Size(171, 22);
            this.menuHelpAbout.Text = "About Cardio2D+";
            this.menuHelpAbout.Click += new System.EventHandler(this.MenuHelpAboutClicked);
            // 
            // menuHelpUpdates
            // 
            this.menuHelpUpdates.Name = "menuHelpUpdates";
            this.menuHelpUpdates.Size = new System.Drawing.Size(171, 22);
            this.menuHelpUpdates.Text = "Check for Updates";
            this.menuHelpUpdates.Click += new System.EventHandler(this.OnMenuHelpUpdatesClicked);
            // 
            // tabControl1
            // 
            this.tabControl1.Controls.Add(this.tabFP);
            this.tabControl1.Controls.Add(this.tabROE);
            this.tabControl1.Controls.Add(this.tabHB);
            this.tabControl1.Controls.Add(this.tabAverager);
            this.tabControl1.Controls.Add(this.tabQT);
            this.tabControl1.Dock = DockStyle.Fill;
            this.tabControl1.Location = new System.Drawing.Point(0, 0);
            this.tabControl1.Multiline = true;
            this.tabControl1.Name = "tabControl1";
            this.tabControl1.SelectedIndex = 0;
            this.tabControl1.Size = new System.Drawing.Size(806, 747);
            this.tabControl1.TabIndex = 0;
            // 
            // tabFP
            // 
            this.tabFP.BackColor = System.Drawing.SystemColors.Control;
            this.tabFP.Controls.Add(this.tabFPSplit1);
            this.tabFP.Location = new System.Drawing.Point(4, 22);
            this.tabFP.Name = "tabFP";
            this.tabFP.Padding = new Padding(3);
            this.tabFP.Size = new System.Drawing.Size(798, 721);
            this.tabFP.TabIndex = 0;
            this.tabFP.Text = "Field Potential";
            // 
            // tabFPSplit1
            // 
            this.tabFPSplit1.BorderStyle = BorderStyle.FixedSingle;
            this.tabFPSplit1.Dock = DockStyle.Fill;
            this.tabFPSplit1.Location = new System.Drawing.Point(3, 3);
            this.tabFPSplit1.Name = "tabFPSplit1";
            this.tabFPSplit1.Orientation = Orientation.Horizontal;
            this.tabFPSplit1.Panel2.Controls.Add(this.tabFPSplit2);
            this.tabFPSplit1.Size = new System.Drawing.Size(792, 715);
            this.tabFPSplit1.SplitterDistance = 99;
            this.tabFPSplit1.TabIndex = 0;
            // 
            // tabFPSplit2
            // 
            this.tabFPSplit2.BorderStyle = BorderStyle.FixedSingle;
            this.tabFPSplit2.Dock = DockStyle.Fill;
            this.tabFPSplit2.Location = new System.Drawing.Point(0, 0);
            this.tabFPSplit2.Name = "tabFPSplit2";
            this.tabFPSplit2.Panel1.Controls.Add(this.tabFPSplit3);
            this.tabFPSplit2.Size = new System.Drawing.Size(792, 612);
            this.tabFPSplit2.SplitterDistance = 398;
            this.tabFPSplit2.TabIndex = 0;
            // 
            // tabFPSplit3
            // 
            this.tabFPSplit3.BorderStyle = BorderStyle.FixedSingle;
            this.tabFPSplit3.Dock = DockStyle.Fill;
            this.tabFPSplit3.Location = new System.Drawing.Point(0, 0);
            this.tabFPSplit3.Name = "tabFPSplit3";
            this.tabFPSplit3.Orientation = Orientation.Horizontal;
            this.tabFPSplit3.Size = new System.Drawing.Size(398, 612);
            this.tabFPSplit3.SplitterDistance = 303;
            this.tabFPSplit3.TabIndex = 0;
            // 
            // tabHB
            // 
            this.tabHB.BackColor = System.Drawing.SystemColors.Control;
            this.tabHB.Controls.Add(this.tabHBSplit1);
            this.tabHB.Location = new System.Drawing.Point(4, 22);
            this.tabHB.Name = "tabHB";
            this.tabHB.Padding = new Padding(3);
            this.tabHB.Size = new System.Drawing.Size(798, 721);
            this.tabHB.TabIndex = 1;
            this.tabHB.Text = "Heartbeat";
            // 
            // tabHBSplit1
            // 
            this.tabHBSplit1.BorderStyle = BorderStyle.FixedSingle;
            this.tabHBSplit1.Dock = DockStyle.Fill;
            this.tabHBSplit1.Location = new System.Drawing.Point(3, 3);
            this.tabHBSplit1.Name = "tabHBSplit1";
            this.tabHBSplit1.Orientation = Orientation.Horizontal;
            this.tabHBSplit1.Panel2.Controls.Add(this.tabHBSplit2);
            this.tabHBSplit1.Size = new System.Drawing.Size(792, 715);
            this.tabHBSplit1.SplitterDistance = 133;
            this.tabHBSplit1.TabIndex = 0;
            // 
            // tabHBSplit2
            // 
            this.tabHBSplit2.BorderStyle = BorderStyle.FixedSingle;
            this.tabHBSplit2.Dock = DockStyle.Fill;
            this.tabHBSplit2.Location = new System.Drawing.Point(0, 0);
            this.tabHBSplit2.Name = "tabHBSplit2";
            this.tabHBSplit2.Panel1.Controls.Add(this.tabHBSplit3);
            this.tabHBSplit2.Size = new System.Drawing.Size(792, 578);
            this.tabHBSplit2.SplitterDistance = 496;
            this.tabHBSplit2.TabIndex = 0;
            // 
            // tabHBSplit3
            // 
            this.tabHBSplit3.BorderStyle = BorderStyle.FixedSingle;
            this.tabHBSplit3.Dock = DockStyle.Fill;
            this.tabHBSplit3.Location = new System.Drawing.Point(0, 0);
            this.tabHBSplit3.Name = "tabHBSplit3";
            this.tabHBSplit3.Orientation = Orientation.Horizontal;
            this.tabHBSplit3.Size = new System.Drawing.Size(496, 578);
            this.tabHBSplit3.SplitterDistance = 289;
            this.tabHBSplit3.TabIndex = 0;
            // 
            // tabROE
            // 
            this.tabROE.Location = new System.Drawing.Point(4, 22);
            this.tabROE.Name = "tabROE";
            this.tabROE.Size = new System.Drawing.Size(798, 721);
            this.tabROE.TabIndex = 6;
            this.tabROE.Text = "ROE Selection";
            this.tabROE.UseVisualStyleBackColor = true;
            // 
            // tabAverager
            // 
            this.tabAverager.BackColor = System.Drawing.SystemColors.Control;
            this.tabAverager.Controls.Add(this.tabHBAveragerSplit1);
            this.tabAverager.Location = new System.Drawing.Point(4, 22);
            this.tabAverager.Name = "tabAverager";
            this.tabAverager.Padding = new Padding(3);
            this.tabAverager.Size = new System.Drawing.Size(798, 721);
            this.tabAverager.TabIndex = 4;
            this.tabAverager.Text = "HB Averager";
            // 
            // tabHBAveragerSplit1
            // 
            this.tabHBAveragerSplit1.BorderStyle = BorderStyle.FixedSingle;
            this.tabHBAveragerSplit1.Dock = DockStyle.Fill;
            this.tabHBAveragerSplit1.Location = new System.Drawing.Point(3, 3);
            this.tabHBAveragerSplit1.Name = "tabHBAveragerSplit1";
            this.tabHBAveragerSplit1.Orientation = Orientation.Horizontal;
            this.tabHBAveragerSplit1.Panel2.Controls.Add(this.tabHBAveragerSplit2);
            this.tabHBAveragerSplit1.Size = new System.Drawing.Size(792, 715);
            this.tabHBAveragerSplit1.SplitterDistance = 428;
            this.tabHBAveragerSplit1.TabIndex = 1;
            // 
            // tabHBAveragerSplit2
            // 
            this.tabHBAveragerSplit2.BorderStyle = BorderStyle.FixedSingle;
            this.tabHBAveragerSplit2.Dock = DockStyle.Fill;
            this.tabHBAveragerSplit2.Location = new System.Drawing.Point(0, 0);
            this.tabHBAveragerSplit2.Name = "tabHBAveragerSplit2";
            this.tabHBAveragerSplit2.Size = new System.Drawing.Size(792, 283);
            this.tabHBAveragerSplit2.SplitterDistance = 394;
            this.tabHBAveragerSplit2.TabIndex = 1;
            // 
            // tabQT
            // 
            this.tabQT.BackColor = System.Drawing.SystemColors.Control;
            this.tabQT.Controls.Add(this.tabQTSplit1);
            this.tabQT.Location = new System.Drawing.Point(4, 22);
            this.tabQT.Name = "tabQT";
            this.tabQT.Padding = new Padding(3);
            this.tabQT.Size = new System.Drawing.Size(798, 721);
            this.tabQT.TabIndex = 5;
            this.tabQT.Text = "QT Analysis";
            // 
            // tabQTSplit1
            // 
            this.tabQTSplit1.BorderStyle = BorderStyle.FixedSingle;
            this.tabQTSplit1.Dock = DockStyle.Fill;
            this.tabQTSplit1.Location = new System.Drawing.Point(3, 3);
            this.tabQTSplit1.Name = "tabQTSplit1";
            this.tabQTSplit1.Panel2.Controls.Add(this.tabQTSplit2);
            this.tabQTSplit1.Size = new System.Drawing.Size(792, 715);
            this.tabQTSplit1.SplitterDistance = 398;
            this.tabQTSplit1.TabIndex = 0;
            // 
            // tabQTSplit2
            // 
            this.tabQTSplit2.BorderStyle = BorderStyle.FixedSingle;
            this.tabQTSplit2.Dock = DockStyle.Fill;
            this.tabQTSplit2.Location = new System.Drawing.Point(0, 0);
            this.tabQTSplit2.Name = "tabQTSplit2";
            this.tabQTSplit2.Orientation = Orientation.Horizontal;
            this.tabQTSplit2.Panel1.RightToLeft = RightToLeft.No;
            this.tabQTSplit2.Panel2.RightToLeft = RightToLeft.No;
            this.tabQTSplit2.Size = new System.Drawing.Size(390, 715);
            this.tabQTSplit2.SplitterDistance = 338;
            this.tabQTSplit2.TabIndex = 0;
            // 
            // controlSplit1
            // 
            this.controlSplit1.BorderStyle = BorderStyle.FixedSingle;
            this.controlSplit1.Dock = DockStyle.Fill;
            this.controlSplit1.Location = new System.Drawing.Point(0, 0);
            this.controlSplit1.Name = "controlSplit1";
            this.controlSplit1.Orientation = Orientation.Horizontal;
            this.controlSplit1.Panel1.Controls.Add(this.controlSplit2);
            this.controlSplit1.Panel2.Controls.Add(this.treeViewSettings);
            this.controlSplit1.Size = new System.Drawing.Size(180, 749);
            this.controlSplit1.SplitterDistance = 436;
            this.controlSplit1.TabIndex = 0;
            // 
            // controlSplit2
            // 
            this.controlSplit2.Dock = DockStyle.Fill;
            this.controlSplit2.Location = new System.Drawing.Point(0, 0);
            this.controlSplit2.Name = "controlSplit2";
            this.controlSplit2.Orientation = Orientation.Horizontal;
            this.controlSplit2.Size = new System.Drawing.Size(178, 434);
            this.controlSplit2.SplitterDistance = 212;
            this.controlSplit2.TabIndex = 0;
            // 
            // treeViewSettings
            // 
            this.treeViewSettings.Dock = DockStyle.Fill;
            this.treeViewSettings.Location = new System.Drawing.Point(0, 0);
            this.treeViewSettings.Name = "treeViewSettings";
            this.treeViewSettings.Size = new System.Drawing.Size(178, 307);
            this.treeViewSettings.TabIndex = 0;
            // 
            // split1
            // 
            this.split1.BackColor = System.Drawing.SystemColors.Control;
            this.split1.BorderStyle = BorderStyle.FixedSingle;
            this.split1.Dock = DockStyle.Fill;
            this.split1.Location = new System.Drawing.Point(0, 24);
            this.split1.Margin = new Padding(0);
            this.split1.Name = "split1";
            this.split1.Panel1.BackColor = System.Drawing.SystemColors.Control;
            this.split1.Panel1.Controls.Add(this.controlSplit1);
            this.split1.Panel2.Controls.Add(this.tabControl1);
            this.split1.Size = new System.Drawing.Size(992, 749);
            this.split1.SplitterDistance = 180;
            this.split1.TabIndex = 1;
            // 
            // MainForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(992, 773);
            this.Controls.Add(this.split1);
            this.Controls.Add(this.menuStrip);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Name = "MainForm";
            this.Text = "Cardio2D+";
            this.menuStrip.ResumeLayout(false);
            this.menuStrip.PerformLayout();
            this.tabControl1.ResumeLayout(false);
            this.tabFP.ResumeLayout(false);
            this.tabFPSplit1.Panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.tabFPSplit1)).EndInit();
            this.tabFPSplit1.ResumeLayout(false);
            this.tabFPSplit2.Panel1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.tabFPSplit2)).EndInit();
            this.tabFPSplit2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.tabFPSplit3)).EndInit();
            this.tabFPSplit3.ResumeLayout(false);
            this.tabHB.ResumeLayout(false);
            this.tabHBSplit1.Panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.tabHBSplit1)).EndInit();
            this.tabHBSplit1.ResumeLayout(false);
            this.tabHBSplit2.Panel1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.tabHBSplit2)).EndInit();
            this.tabHBSplit2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.tabHBSplit3)).EndInit();
            this.tabHBSplit3.ResumeLayout(false);
            this.tabAverager.ResumeLayout(false);
            this.tabHBAveragerSplit1.Panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.tabHBAveragerSplit1)).EndInit();
            this.tabHBAveragerSplit1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.tabHBAveragerSplit2)).EndInit();
            this.tabHBAveragerSplit2.ResumeLayout(false);
            this.tabQT.ResumeLayout(false);
            this.tabQTSplit1.Panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.tabQTSplit1)).EndInit();
            this.tabQTSplit1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.tabQTSplit2)).EndInit();
            this.tabQTSplit2.ResumeLayout(false);
            this.controlSplit1.Panel1.ResumeLayout(false);
            this.controlSplit1.Panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.controlSplit1)).EndInit();
            this.controlSplit1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.controlSplit2)).EndInit();
            this.controlSplit2.ResumeLayout(false);
            this.split1.Panel1.ResumeLayout(false);
            this.split1.Panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.split1)).EndInit();
            this.split1.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        #region Delegates

        /// <summary>
        /// Delegate types used with Invoke. Each one matches the signature of the handler that
        /// re-invokes itself on the UI thread.
        /// </summary>
        private delegate void Delegate_NewRawData(Branelor.DataStream.RawDataPacket<int> packet);
        /// <summary>
        /// Analyzer delegates, one per handler, each with the (sender, e) signature of that
        /// handler.
        /// </summary>
        private delegate void Delegate_OnAnalyzer_EvtError(object sender, CardioInstruments.Analyzer.ErrorEventArgs e);
        private delegate void Delegate_OnAnalyzer_EvtHBAverage(object sender, CardioInstruments.Analyzer.HBAverageEventArgs e);
        private delegate void Delegate_OnAnalyzer_EvtNaPeak(object sender, CardioInstruments.Analyzer.NaPeakEventArgs e);
        private delegate void Delegate_OnAnalyzer_EvtPath(object sender, CardioInstruments.Analyzer.PathEventArgs e);
        private delegate void Delegate_OnAnalyzer_EvtState(object sender, CardioInstruments.Analyzer.StateEventArgs e);
        private delegate void Delegate_OnAnalyzer_EvtTDetectionFromAverage(object sender, CardioInstruments.Analyzer.QTDetectionInAverageEventArgs e);
        private delegate void Delegate_OnAnalyzer_EvtTDetectionFromRawData(object sender, CardioInstruments.Analyzer.QTDetectionInRawDataEventArgs e);
        /// <summary>
        /// Control's events carry no sender, so these two take only the args.
        /// </summary>
        private delegate void Delegate_OnControl_EvtBranelorDispatcherState(Branelor.Dispatcher.DispatcherBase.StateEventArgs e);
        private delegate void Delegate_OnControl_EvtState(Control.StateSwitchEventArgs e);
        /// <summary>
        /// Shared by the field potential and propagation map handlers, which have the same
        /// signatures.
        /// </summary>
        private delegate void Delegate_OnMapCreator_EvtNewLegend(object sender, IxvoVex.MapCreator.NewLegendEventArgs e);
        private delegate void Delegate_OnMapCreator_EvtNewMap(object sender, IxvoVex.MapCreator.NewMapEventArgs e);
        private delegate void Delegate_OnMovieCreatorFP_EvtState(object sender, Branelor.CardioFileIO.Movie.MovieCreator.StateEventArgs e);
        private delegate void Delegate_OnMovieRecorderFP_EvtState(object sender, Branelor.CardioFileIO.Movie.MovieRecorder.StateEventArgs e);
        private delegate void Delegate_OnMovieRecorderPropagation_EvtState(object sender, Branelor.CardioFileIO.Movie.MovieRecorder.StateEventArgs e);
        /// <summary>
        /// Used to re-invoke OnAnalyzeEvtPropertyAnalyzeRecordingChanged with its sender and args.
        /// </summary>
        private delegate void Delegate_OnSettingsAnalyzeRecording_EvtPropagationPath(object sender, Branelor.CardioFileIO.PropertyAnalyze.PropertyAnalyzeRecordingChangedEventArgs e);
        /// <summary>
        /// Shared by both map reset handlers.
        /// </summary>
        private delegate void Delegate_OnSettingsMap_EvtReset(IxvoVex.MapCreatorProperty.ResetEventArgs e);

        #endregion
    }
}
