/*
 * Coordinates the application's work: loading settings, opening raw data and result files through
 * a dispatcher, filling a sample buffer for the displayed time window, drawing field-potential and
 * propagation maps and movies, and re-analyzing all recordings. A task table holds the state of
 * each enTask, and StateSwitch raises EvtStateSwitch on each accepted change so the form can
 * follow progress. Command is the main entry point. UpdateRawDataROI resizes the buffer, whose
 * need-update events pull channel data from the dispatcher. ReAnalyze starts one recording at a
 * time, and the dispatcher's Finished state event calls back into Command for the next one. The
 * constructor builds settings, analyzer and map objects, and Subscribe must be called afterwards
 * to hook settings and buffer events.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;

using Branelor.CardioFileIO;
using Branelor.CardioFileIO.Movie;
using Branelor.MathTools;
using IxvoVex;
using Branelor.Tools;
using System.Reflection;
using Branelor.RawDataFileIO;
using static Branelor.CardioFileIO.PropertyExperiment;
using Branelor.Dispatcher;
using Branelor.DataStream;
using Buffer = Branelor.Tools.Buffer;

namespace Cardio2DPlus
{
    class Control
    {
        /// <summary>
        /// File names that DefaultSettingsFile and ApplicationSettingsFile append to SettingsPath.
        /// </summary>
        private const string defaultSettingsFile = "DefaultSettings.xml";
        private const string applicationSettingsFile = "ApplicationSettings.xml";

        /// <summary>
        /// Relative folders made of three segments joined by backslashes. SettingsPath and
        /// LocationTemplates place them under the machine-wide CommonApplicationData folder, so
        /// every user of the machine shares them.
        /// </summary>
        private const string settingsLocation = @"ZenraDex" + @"\" + @"Cardio2D+" + @"\" + @"Settings";
        private const string templateLocation = @"ZenraDex" + @"\" + @"Cardio2D+" + @"\" + @"Templates";

        /// <summary>
        /// Filled from the dispatcher when ReAnalyze starts. The index starts at -1 so that the
        /// first NextRecording increment lands on position 0.
        /// </summary>
        private List<int> recordingIDs = new List<int>();
        private int recordingIdListIndex = -1;

        /// <summary>
        /// Recording ID of data in raw overview plot buffer or -1 if matching raw data recording is not know.
        /// </summary>
        private int bufferRecordingID = -1;

        /// <summary>
        /// Set by the ReAnalyze Stop command. NextRecording checks it and ends the run instead of
        /// starting the next recording.
        /// </summary>
        private bool stopDispatching = false;

        public event Action<StateSwitchEventArgs> EvtStateSwitch;
        public event Action<DispatcherBase.StateEventArgs> EvtBranelorDispatcherState;

        /// <summary>
        /// SetChannel clears this while it loads one added channel. OnBufferEvtUpdateFinished then
        /// skips the auto min/max update and does not mark UpdateRawDataROI finished for that
        /// partial load.
        /// </summary>
        private bool notifyBufferUpdate = true;

        public string RawDataFileName { get; private set; }
        public string ResultFileName { get; private set; }

        public DispatcherBase BranelorDispatcher { get; private set; }

        public SettingsMEA Settings { get; private set; }
        public ApplicationSettings AppSettings { get; private set; }
        public string LocationTemplates
        {
            get
            {
                // The result ends with a directory separator, so a file name can be appended
                // directly.
                return Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + Path.DirectorySeparatorChar + templateLocation + Path.DirectorySeparatorChar;
            }
        }
        public string SettingsPath
        {
            get
            {
                // Ends with a separator, so DefaultSettingsFile and ApplicationSettingsFile only
                // concatenate a name onto it.
                return Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + Path.DirectorySeparatorChar + settingsLocation + Path.DirectorySeparatorChar;
            }
        }
        public string DefaultSettingsFile
        {
            get
            {
                return SettingsPath + defaultSettingsFile;
            }
        }
        public string ApplicationSettingsFile
        {
            get
            {
                return SettingsPath + applicationSettingsFile;
            }
        }

        /// <summary>
        /// Sample buffer for the displayed window. MovieCreatorFP reads from it, and
        /// OnBufferEvtNeedUpdate and SetChannel fill it from the dispatcher.
        /// </summary>
        public Buffer Buffer { get; }
        public MapCreator MapCreatorFP { get; }
        public MapCreator MapCreatorPropagation { get; }
        public MovieCreator MovieCreatorFP { get; }
        public MovieRecorder MovieRecorderFP { get; }
        public MovieRecorder MovieRecorderPropagation { get; }
        public CardioInstruments.Analyzer Analyzer { get; }

        /// <summary>
        /// Separate the single recording analysis and the process of analyzing all recordings
        /// </summary>
        private Dictionary<enTask, enTaskState> tasks = new Dictionary<enTask, enTaskState>();

        /// <summary>
        /// Builds a new list on every access by scanning the task table for Running entries. It is
        /// used here only for Contains checks.
        /// </summary>
        private List<enTask> runningTasks
        {
            get
            {
                List<enTask> retVal = new List<enTask>();
                foreach (KeyValuePair<enTask, enTaskState> task in tasks)
                {
                    if (task.Value == enTaskState.Running)
                    {
                        retVal.Add(task.Key);
                    }
                }
                return retVal;
            }
        }
        /// <summary>
        /// Handles commands per task; commands not listed for a task are ignored. Only ReAnalyze
        /// uses NextRecording, which it issues to itself and which OnBranelorDispatcherEvtState
        /// also issues after each recording finishes.
        /// </summary>
        public void Command(enTask task, enCommand command)
        {
            switch (task)
            {
                case enTask.UpdateRawDataROI:
                    if (command == enCommand.Start)
                    {
                        // Stop movie before updating data
                        if (runningTasks.Contains(enTask.CreateFPMovie))
                        {
                            Command(enTask.CreateFPMovie, enCommand.Stop);
                        }

                        // The window bounds come from the form's ROI controls and are clamped
                        // before use.
                        long from = mainForm.RawDataROIX1;
                        long to = mainForm.RawDataROIX2;

                        // Negative starts are clamped to zero. For example, a request from -5 to
                        // 12000 becomes 0 to 12000 here.
                        if (from < 0)
                        {
                            from = 0;
                        }

                        // Check duration
                        foreach (InfoRecording ir in Settings.Experiment.InfoRecordings)
                        {
                            // Only the displayed recording's duration caps the end. With a
                            // duration of 10000, a request ending at 12000 becomes 10000. If no
                            // InfoRecording matches, the end stays unclamped.
                            if (ir.RecordingID == mainForm.DisplayRecordingID)
                            {
                                if (to > ir.Duration)
                                {
                                    to = ir.Duration;
                                    break;
                                }
                                else
                                {
                                    break;
                                }
                            }
                        }

                        // Collapses an inverted window to zero width at the start, for example
                        // 8000..3000 becomes 8000..8000.
                        if (to < from)
                        {
                            to = from;
                        }

                        // If the buffer already holds this recording, the resize is not forced.
                        // After a recording change, or after a file open has reset
                        // bufferRecordingID to -1, the update is forced so the buffer reloads.
                        if (bufferRecordingID == mainForm.DisplayRecordingID)
                        {
                            SetRawDataROI(from, to, false);
                        }
                        else
                        {
                            SetRawDataROI(from, to, true);
                        }
                    }
                    break;
                case enTask.CreateFPSnapshot:
                    if (command == enCommand.Start)
                    {
                        SnapshotFP(Settings.MapFieldPotential.SnapshotTimeStamp);
                    }
                    break;
                case enTask.CreateFPMovie:
                    if (command == enCommand.Start)
                    {
                        // Interpolate mode shows every MEA channel, and mask mode shows only
                        // processed channels. Any other mode leaves the list empty.
                        List<int> showChIDs = new List<int>();

                        if (Settings.MapFieldPotential.MissingChannelInterpolation == Interpolate.enMissingData.interpolate)
                        {
                            showChIDs = Settings.MEA.ChIDs;
                        }
                        else if (Settings.MapFieldPotential.MissingChannelInterpolation == Interpolate.enMissingData.mask)
                        {
                            showChIDs = Settings.MEA.ProcessDataChIDs;
                        }

                        MovieCreatorFP.ProcessDataChIDs = Settings.MEA.ProcessDataChIDs;
                        MovieCreatorFP.ShowChIDs = showChIDs;
                        MovieCreatorFP.ConversionFactor = Settings.DataSource.ConversionFactor;

                        // Set directly rather than through StateSwitch, so starting a movie raises
                        // no EvtStateSwitch. The Finished state reported by
                        // OnMovieCreatorFPEvtState does raise it.
                        tasks[enTask.CreateFPMovie] = enTaskState.Running;

                        MovieCreatorFP.StartMovie();
                    }
                    else if (command == enCommand.Pause)
                    {
                        MovieCreatorFP.PauseMovie(true);
                    }
                    else if (command == enCommand.Resume)
                    {
                        MovieCreatorFP.PauseMovie(false);
                    }
                    else if (command == enCommand.Stop)
                    {
                        // A paused movie is unpaused before StopMovie. The table is then set to
                        // Finished directly, without an EvtStateSwitch.
                        MovieCreatorFP.PauseMovie(false);
                        MovieCreatorFP.StopMovie();
                        tasks[enTask.CreateFPMovie] = enTaskState.Finished;
                    }
                    break;
                case enTask.CreateNaPeak2DSnapshot:
                    if (command == enCommand.Start)
                    {
                        SnapshotNaPeakPropagation(mainForm.DisplayRecordingID, mainForm.DisplayNaPeak2DIndex);
                    }
                    break;
                case enTask.ReAnalyze:
                    if (command == enCommand.Start)
                    {
                        // Stamps the program product name and assembly version into the settings
                        // environment, then clears earlier analyzer state before the run.
                        Settings.Environment.ProgramName = AssemblyProduct;
                        Settings.Environment.ProgramVersion = AssemblyVersion;
                        Analyzer.Reset();

                        // Takes a fresh recording list, resets the position to -1 and clears the
                        // stop flag. It then switches to Running and issues NextRecording, which
                        // starts the first recording.
                        recordingIDs = BranelorDispatcher.GetRecordingIDs();
                        recordingIdListIndex = -1;

                        stopDispatching = false;

                        StateSwitch(task, enTaskState.Running);
                        Command(enTask.ReAnalyze, enCommand.NextRecording);
                    }
                    else if (command == enCommand.NextRecording)
                    {
                        // Each call advances one position. With recordings [1, 2, 3], the first
                        // call uses index 0, which is recording 1. The fourth call reaches 3 =
                        // Count and ends the run.
                        recordingIdListIndex++;
                        if (recordingIdListIndex < recordingIDs.Count && !stopDispatching)
                        {
                            int recordingID = recordingIDs[recordingIdListIndex];

                            // Recordings not flagged for analysis are skipped by calling
                            // NextRecording again. The recursion depth grows with the number of
                            // consecutive skipped recordings.
                            if (Settings.Analyze.GetRecording(recordingID).AnalyzeThisRecording)
                            {
                                // The recording is registered in the results with the processed
                                // channel IDs before any of its data arrives.
                                Analyzer.Results.AddRecording(recordingID, Settings.MEA.ProcessDataChIDs);

                                // Each analysis cut-out becomes one dispatcher region, with Start
                                // mapped to From and Stop mapped to To.
                                List<PropertyAnalyzeRecording.CutOut> cutOuts = Settings.Analyze.GetRecording(recordingID).GetROIToAnalyze(
                                    Settings.DataSource.Tick, BranelorDispatcher.RecordingHeader[recordingID].Duration);

                                List<DispatcherBase.RegionOfInterest> roiList = new List<DispatcherBase.RegionOfInterest>();
                                foreach (PropertyAnalyzeRecording.CutOut cutOut in cutOuts)
                                {
                                    DispatcherBase.RegionOfInterest roi = new DispatcherBase.RegionOfInterest();
                                    roi.From = cutOut.Start;
                                    roi.To = cutOut.Stop;
                                    roiList.Add(roi);
                                }

                                // Entity IDs are collected only when the header has this recording
                                // and the stream, and the stream is multichannel data. Otherwise
                                // an empty ID list is passed to Start.
                                Guid analogStream = GetAnalogStreamGuid(recordingID);
                                List<int> analogIDs = new List<int>();
                                if (BranelorDispatcher?.RecordingHeader?.ContainsKey(recordingID) == true &&
                                    BranelorDispatcher?.RecordingHeader[recordingID].AnalogStreams?.ContainsKey(analogStream) == true &&
                                    BranelorDispatcher?.RecordingHeader[recordingID].AnalogStreams[analogStream]?.DataSubType == enAnalogSubType.MultiChannelData)
                                {
                                    analogIDs = BranelorDispatcher.RecordingHeader[recordingID].AnalogStreams[analogStream].Entities.GetIDs();
                                }

                                // Data comes back through OnBranelorDispatcherEvtRawData and
                                // states come through OnBranelorDispatcherEvtState. Its Finished
                                // state triggers the next NextRecording.
                                BranelorDispatcher.Start(recordingID, new ValueTuple<Guid, List<int>>(analogStream, analogIDs), roiList, false);
                            }
                            else
                            {
                                Command(enTask.ReAnalyze, enCommand.NextRecording);
                            }
                        }
                        else
                        {
                            // Reached when the list is exhausted or Stop was requested. The
                            // propagation map is redrawn for the displayed recording from the new
                            // results.
                            StateSwitch(enTask.ReAnalyze, enTaskState.Finished);
                            SnapshotNaPeakPropagation(mainForm.DisplayRecordingID, mainForm.DisplayNaPeak2DIndex);
                        }
                    }
                    else if (command == enCommand.Stop)
                    {
                        // The flag is set before stopping the dispatcher so that any later
                        // NextRecording call ends the run rather than starting the next recording.
                        stopDispatching = true;

                        BranelorDispatcher.Stop();
                    }
                    break;
                default:
                    break;
            }

        }

        /// <summary>
        /// Ignores tasks missing from the table and a repeated Running request. Any other change,
        /// including a repeated Finished, is stored and broadcast with DateTime.Now.Ticks, which is
        /// in 100-nanosecond units.
        /// </summary>
        private void StateSwitch(enTask task, enTaskState taskState)
        {
            if (!tasks.ContainsKey(task))
            {
                return;
            }

            if (runningTasks.Contains(task) && taskState == enTaskState.Running)
            {
                return;
            }

            long timeStamp = DateTime.Now.Ticks;
            tasks[task] = taskState;

            EvtStateSwitch?.Invoke(new StateSwitchEventArgs(timeStamp, task, taskState));
        }

        /// <summary>
        /// The constructor adds every enTask value to the table, so the lookup finds any declared
        /// task.
        /// </summary>
        public enTaskState GetTaskState(enTask task)
        {
            bool taskExists = tasks.ContainsKey(task);

            return tasks[task];
        }

        public enum enCommand
        {
            Start,
            Stop,
            Pause,
            Resume,
            NextRecording,

        }
        public enum enTask
        {
            OpenFile,           // Combination of OpenRawDataFile and LoadResultFile
            OpenRawDataFile,
            LoadResultFile,
            ReloadResultFile,
            CreateFPSnapshot,
            CreateFPMovie,
            CreateNaPeak2DSnapshot,
            UpdateRawDataROI,
            ReAnalyze,
        }
        public enum enTaskState
        {
            Disabled,
            Enabled,
            Running,
            /// <summary>
            /// Only Running and Finished are set after construction; every task starts as Enabled.
            /// </summary>
            Finished
        }
        /// <summary>
        /// Sent through EvtStateSwitch. TimeStamp is taken from DateTime.Now.Ticks in StateSwitch.
        /// </summary>
        public class StateSwitchEventArgs : EventArgs
        {
            public enTask Task { get; }
            public enTaskState TaskState { get; }
            public long TimeStamp { get; }
            public StateSwitchEventArgs(long timeStamp, enTask task, enTaskState taskState)
            {
                TimeStamp = timeStamp;
                Task = task;
                TaskState = taskState;
            }
        }

        MainForm mainForm;

        /// <summary>
        /// Uses the assembly title attribute when present and non-empty. Otherwise it uses the
        /// executing assembly's CodeBase file name without extension.
        /// </summary>
        public string AssemblyTitle
        {
            get
            {
                object[] attributes = Assembly.GetExecutingAssembly().GetCustomAttributes(typeof(AssemblyTitleAttribute), false);
                if (attributes.Length > 0)
                {
                    AssemblyTitleAttribute titleAttribute = (AssemblyTitleAttribute)attributes[0];
                    if (titleAttribute.Title != "")
                    {
                        return titleAttribute.Title;
                    }
                }
                return System.IO.Path.GetFileNameWithoutExtension(Assembly.GetExecutingAssembly().CodeBase);
            }
        }

        public string AssemblyVersion
        {
            get
            {
                return Assembly.GetExecutingAssembly().GetName().Version.ToString();
            }
        }

        public string AssemblyDescription
        {
            get
            {
                object[] attributes = Assembly.GetExecutingAssembly().GetCustomAttributes(typeof(AssemblyDescriptionAttribute), false);
                if (attributes.Length == 0)
                {
                    return "";
                }
                return ((AssemblyDescriptionAttribute)attributes[0]).Description;
            }
        }

        public string AssemblyProduct
        {
            get
            {
                object[] attributes = Assembly.GetExecutingAssembly().GetCustomAttributes(typeof(AssemblyProductAttribute), false);
                if (attributes.Length == 0)
                {
                    return "";
                }
                return ((AssemblyProductAttribute)attributes[0]).Product;
            }
        }

        public string AssemblyCopyright
        {
            get
            {
                object[] attributes = Assembly.GetExecutingAssembly().GetCustomAttributes(typeof(AssemblyCopyrightAttribute), false);
                if (attributes.Length == 0)
                {
                    return "";
                }
                return ((AssemblyCopyrightAttribute)attributes[0]).Copyright;
            }
        }

        public string AssemblyCompany
        {
            get
            {
                object[] attributes = Assembly.GetExecutingAssembly().GetCustomAttributes(typeof(AssemblyCompanyAttribute), false);
                if (attributes.Length == 0)
                {
                    return "";
                }
                return ((AssemblyCompanyAttribute)attributes[0]).Company;
            }
        }

        /// <summary>
        /// Order matters here. The task table is filled first so that StateSwitch and GetTaskState
        /// see every task. Settings are read before the analyzer and map creators are built from
        /// their sub-objects. Event handlers are attached as each object is created.
        /// </summary>
        public Control(MainForm mainForm)
        {
            RawDataFileName = "";
            ResultFileName = "";


            // Every declared task starts as Enabled.
            foreach (enTask task in (enTask[])Enum.GetValues(typeof(enTask)))
            {
                tasks.Add(task, enTaskState.Enabled);
            }

            this.mainForm = mainForm;

            // The settings object always gets the file path. Read runs only when the file exists,
            // so the first run keeps the defaults until something writes the file.
            AppSettings = new ApplicationSettings(ApplicationSettingsFile);

            if (File.Exists(ApplicationSettingsFile))
            {
                AppSettings.Read();
            }

            Settings = new SettingsMEA();

            // Missing default settings leave a default-constructed SettingsMEA.
            if (File.Exists(DefaultSettingsFile))
            {
                Settings.Read(DefaultSettingsFile);
            }

            Analyzer = new CardioInstruments.Analyzer(Settings);

            Analyzer.Results.EvtClear += OnAnalyzerResultsEvtClear;

            // A placeholder dispatcher with no file and no handlers. OpenRawDataFile replaces it
            // once a matching file is opened.
            BranelorDispatcher = new Dispatcher();

            Buffer = new Buffer();

            MapCreatorFP = new MapCreator(Settings.MapFieldPotential);

            MapCreatorFP.EvtNewMap += OnMapCreatorFPEvtNewMap;

            // The FP movie reads samples from the shared buffer and renders frames through
            // MapCreatorFP, whose new maps reach MovieRecorderFP through OnMapCreatorFPEvtNewMap.
            MovieCreatorFP = new MovieCreator(Buffer, MapCreatorFP, Settings.MovieFieldPotential);

            MovieCreatorFP.EvtState += OnMovieCreatorFPEvtState;

            MovieRecorderFP = new MovieRecorder(Settings.MovieFieldPotential);

            MapCreatorPropagation = new MapCreator(Settings.MapPropagation);

            // The initial layout map is created before the new-map handler is attached, so that
            // first map never goes to MovieRecorderPropagation.
            SetMapCreatorPropagationInitialMap();

            MapCreatorPropagation.EvtNewMap += OnMapCreatorPropagationEvtNewMap;

            MovieRecorderPropagation = new MovieRecorder(Settings.MoviePropagation);

        }

        /// <summary>
        /// Clearing analyzer results stops the form's playback timer.
        /// </summary>
        private void OnAnalyzerResultsEvtClear()
        {
            mainForm.StopPlayBackTimer();
        }

        /// <summary>
        /// Each new propagation map is copied into a new Bitmap for the recorder, but only while it
        /// is recording.
        /// </summary>
        private void OnMapCreatorPropagationEvtNewMap(object sender, MapCreator.NewMapEventArgs e)
        {
            if (MovieRecorderPropagation.IsRecording)
            {
                MovieRecorderPropagation.AddMap(new Bitmap(e.Map));
            }
        }

        private void OnMapCreatorFPEvtNewMap(object sender, MapCreator.NewMapEventArgs e)
        {
            if (MovieRecorderFP.IsRecording)
            {
                MovieRecorderFP.AddMap(new Bitmap(e.Map));
            }
        }
        #region Dispatcher
        /// <summary>
        /// Derives the settings and results paths from the raw data path, closes any open file, and
        /// checks the new file's magic, settings file and GUID. It then loads results if a matching
        /// result file exists and finally sets up the buffer and form for the raw data.
        /// </summary>
        public void OpenRawDataFile(string fileName)
        {
            // The last occurrence of RawDataFile.Extension is cut off and the settings extension
            // is appended; the results path below is built the same way. Remove throws when the
            // extension is not found, because LastIndexOf then returns -1.
            string settingsFileName = fileName.Remove(fileName.LastIndexOf(RawDataFile.Extension));
            settingsFileName += SettingsFile.Extension;

            string resultsFileName = fileName.Remove(fileName.LastIndexOf(RawDataFile.Extension));
            resultsFileName += ResultsFile.Extension;

            // The current file is closed before the new file is checked. If a check below rejects
            // the new file, no raw data file stays open.
            if (BranelorDispatcher.IsFileOpen)
            {
                BranelorDispatcher.FileClose();
            }

            InfoFile infoFile = BranelorDispatcher.GetFileInfo(fileName);
            // Files whose header magic differs are rejected without a message.
            if (infoFile.Magic != "Cardio2D")
            {
                return;
            }

            DispatcherBase dispatcher;
            // A raw data file is only opened together with its settings file.
            if (!File.Exists(settingsFileName))
            {
                string settingsCaption = "Missing Settings File";
                MessageBox.Show("The settings file \n\n" + settingsFileName + "\n\nis missing.", settingsCaption, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                return;
            }

            // Files with a format version below 5 use RawDataDispatcher. Later versions use
            // Dispatcher with the expected magic set. Both route Int32 raw data and state events
            // to the same handlers.
            if (infoFile.Version < 5)
            {
                dispatcher = new RawDataDispatcher();

                // Only handle int32 in Cardio
                dispatcher.EvtRawDataInt32 += OnBranelorDispatcherEvtRawData; 
                dispatcher.EvtState += OnBranelorDispatcherEvtState;
            }
            else
            {
                dispatcher = new Dispatcher();
                ((Dispatcher)dispatcher).FileMagic = RawDataFile.Magic;

                dispatcher.EvtRawDataInt32 += OnBranelorDispatcherEvtRawData;
                dispatcher.EvtState += OnBranelorDispatcherEvtState;
            }

            // The file must be opened before the GUID comparison, because the GUID is read from
            // the opened dispatcher's header.
            dispatcher.FileOpen(fileName);

            // The new dispatcher replaces BranelorDispatcher only when the settings file GUID matches
            // the raw data file GUID. Handlers are moved from the old instance first so it can no
            // longer feed data or state into this class.
            if (Settings.FileGUID(settingsFileName) == dispatcher.FileHeader.Guid)
            {
                BranelorDispatcher.EvtRawDataInt32 -= OnBranelorDispatcherEvtRawData;
                BranelorDispatcher.EvtState -= OnBranelorDispatcherEvtState;

                BranelorDispatcher = dispatcher;
            }
            else
            {
                // On a GUID mismatch the temporary dispatcher is unhooked and closed, and
                // BranelorDispatcher keeps its earlier instance, whose file was already closed above.
                dispatcher.EvtRawDataInt32 -= OnBranelorDispatcherEvtRawData;
                dispatcher.EvtState -= OnBranelorDispatcherEvtState;

                dispatcher.FileClose();

                string captionGUID = "Wrong File ID";
                MessageBox.Show("The settings file \n\n" + settingsFileName + "\n\ncontains a different GUID than the raw data file \n\n" + fileName, captionGUID, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                return;
            }

            // The file name is recorded only after the GUID check has passed.
            RawDataFileName = fileName;

            // A result file next to the raw file is used only when it exists and carries the same
            // GUID as the raw data.
            if (File.Exists(resultsFileName) && Analyzer.Results.FileGUID(resultsFileName) == BranelorDispatcher.FileHeader.Guid)
            {
                ResultFileName = resultsFileName;
            }
            else
            {
                ResultFileName = "";
            }

            // OpenFile stays Running around both sub-steps: results are loaded first, then
            // settings and raw data are set up.
            StateSwitch(enTask.OpenFile, enTaskState.Running);

            if (ResultFileName != "")
            {
                StateSwitch(enTask.LoadResultFile, enTaskState.Running);

                OpenResultFile();

                StateSwitch(enTask.LoadResultFile, enTaskState.Finished);
            }
            else
            {
                // Without matching results, the toolbox and earlier results are cleared so no
                // results from another file stay visible.
                Analyzer.ClearCardioToolBox();
                Analyzer.Results.Clear();
            }

            StateSwitch(enTask.OpenRawDataFile, enTaskState.Running);
            // The settings file is read here only when no result file was loaded.
            if (ResultFileName == "")
            {
                Settings.Read(settingsFileName);
            }
            OpenRawDataFile(fileName, settingsFileName);
            StateSwitch(enTask.OpenRawDataFile, enTaskState.Finished);

            StateSwitch(enTask.OpenFile, enTaskState.Finished);
        }

        /// <summary>
        /// Refreshes the form from the settings file, keeps the displayed recording and channel
        /// valid, rebuilds the buffer for the processed channels, and remembers the raw data
        /// folder.
        /// </summary>
        private void OpenRawDataFile(string rawDataFile, string settingsFile)
        {
            mainForm.DisplaySettings(settingsFile);
            // If the displayed recording is not in the experiment, the first recording is shown
            // instead. This throws when the experiment has no recordings.
            if (!Settings.Experiment.RecordingIDs.Contains(mainForm.DisplayRecordingID))
            {
                mainForm.DisplayRecordingID = Settings.Experiment.RecordingIDs[0];
            }

            if (!Settings.MEA.RecordDataChIDs.Contains(mainForm.DisplaySingleChID))
            {
                mainForm.DisplaySingleChID = Settings.MEA.GetTopLeftRecordChID();
            }

            // The buffer is emptied and gets one channel per processed channel ID, with the tick
            // from the settings.
            Buffer.Remove();
            Buffer.Tick = Settings.DataSource.Tick;

            // Setting -1 forces the next UpdateRawDataROI command to reload the buffer.
            bufferRecordingID = -1; // Data in buffer can not match raw data

            foreach (int chID in Settings.MEA.ProcessDataChIDs)
            {
                Buffer.AddChannel(chID);
            }

            // Application settings are written only when the folder differs from the stored one,
            // which avoids a write on each open from the same folder.
            string LacationRecentlyUsedMDF = Path.GetDirectoryName(rawDataFile);
            if (LacationRecentlyUsedMDF != AppSettings.FileLocations.RawDataPath)
            {
                AppSettings.FileLocations.RawDataPath = LacationRecentlyUsedMDF;
                AppSettings.Write();
            }
        }

        /// <summary>
        /// If the result GUID matches the open raw data file, the task is ReloadResultFile and the
        /// raw file stays open. On a mismatch the user must confirm, and the raw file is then
        /// closed. With no raw file open, the task is LoadResultFile.
        /// </summary>
        public void OpenResultFile(string fileName)
        {
            enTask task = enTask.LoadResultFile;

            if (BranelorDispatcher.IsFileOpen)
            {
                if (BranelorDispatcher.FileHeader.Guid == Analyzer.Results.FileGUID(fileName))
                {
                    task = enTask.ReloadResultFile;
                }
                else if (MessageBox.Show("The GUID of the Result File differs from \nthe GUID of the currently open Raw Data File. \n\nLoad Result File and close current Raw Data File?", "Open Results File", MessageBoxButtons.YesNo, MessageBoxIcon.Exclamation) != DialogResult.Yes)
                {
                    return;
                }
            }

            ResultFileName = fileName;

            if (task == enTask.LoadResultFile)
            {
                if (BranelorDispatcher.IsFileOpen)
                {
                    BranelorDispatcher.FileClose();
                }

                // The results are shown without raw data, so the raw data file name is cleared.
                RawDataFileName = "";
            }

            StateSwitch(enTask.OpenFile, enTaskState.Running);
            StateSwitch(task, enTaskState.Running);

            OpenResultFile();

            StateSwitch(task, enTaskState.Finished);
            StateSwitch(enTask.OpenFile, enTaskState.Finished);
        }

        /// <summary>
        /// Reads ResultFileName, so callers set it first. It keeps the displayed recording and
        /// channel valid, has the analyzer dispatch sodium peaks and heartbeats for them, redraws
        /// the propagation map, and remembers the results folder.
        /// </summary>
        private void OpenResultFile()
        {
            Analyzer.Results.Read(ResultFileName);

            if (!Settings.Experiment.RecordingIDs.Contains(mainForm.DisplayRecordingID))
            {
                mainForm.DisplayRecordingID = Settings.Experiment.RecordingIDs[0];
            }

            if (!Settings.MEA.RecordDataChIDs.Contains(mainForm.DisplaySingleChID))
            {
                // Falls back to the top-left channel that is both recorded and processed. The raw
                // data path uses GetTopLeftRecordChID instead.
                mainForm.DisplaySingleChID = Settings.MEA.GetTopLeftRecordAndProcessChID();
            }

            Analyzer.DispatchNaPeak(mainForm.DisplayRecordingID);
            Analyzer.DispatchHeartbeat(mainForm.DisplaySingleChID);

            SnapshotNaPeakPropagation(mainForm.DisplayRecordingID, mainForm.DisplayNaPeak2DIndex);


            String LacationRecentlyUsedEDT = Path.GetDirectoryName(ResultFileName);
            if (LacationRecentlyUsedEDT != AppSettings.FileLocations.ResultsPath)
            {
                AppSettings.FileLocations.ResultsPath = LacationRecentlyUsedEDT;
                AppSettings.Write();
            }
        }
        #endregion

        /// <summary>
        /// Call once after construction; each extra call attaches every handler again, so each
        /// event would be handled more than once.
        /// </summary>
        public void Subscribe()
        {
            Settings.MEA.EvtPropertyChanged += OnSettingsMEAEvtPropertyChanged;

            Settings.MapFieldPotential.EvtReset += OnSettingsMapFieldPotentialEvtReset;

            Settings.MapFieldPotential.EvtMinMaxAuto += OnSettingsMapFieldPotentialEvtMinMaxAuto;

            Settings.MapPropagation.EvtReset += OnSettingsMapPropagationEvtReset;

            Buffer.EvtNeedUpdate += OnBufferEvtNeedUpdate;
            Buffer.EvtUpdateFinished += OnBufferEvtUpdateFinished;
        }

        /// <summary>
        /// Only changes to the number of columns or rows rebuild the map layouts.
        /// </summary>
        private void OnSettingsMEAEvtPropertyChanged(object sender)
        {
            switch (((PropertyMEA)sender).LastChangedValue)
            {
                case PropertyMEA.enValue.NumberOfColumns:
                case PropertyMEA.enValue.NumberOfRows:
                    SetMapCreatorLayout();
                    break;
                default:
                    break;
            }
        }
        private void OnSettingsMapPropagationEvtReset(MapCreatorProperty.ResetEventArgs e)
        {
            MapCreatorPropagation.Update();
        }
        /// <summary>
        /// Auto min/max is recomputed from the buffer before the FP map is redrawn, so the redraw
        /// uses the new range.
        /// </summary>
        private void OnSettingsMapFieldPotentialEvtMinMaxAuto(MapCreatorProperty.MinMaxAutoEventArgs e)
        {
            UpdateMapFP();
            MapCreatorFP.Update();
        }

        private void OnSettingsMapFieldPotentialEvtReset(MapCreatorProperty.ResetEventArgs e)
        {
            // Redraws the FP map after its settings are reset.
            MapCreatorFP.Update();
        }

        /// <summary>
        /// Notify is turned off while Min and Max are assigned so these writes raise no settings
        /// notifications. For example, a buffer maximum of 500 with a conversion factor of 2 sets
        /// Max to 1000.
        /// </summary>
        private void UpdateMapFP()
        {
            Settings.MapFieldPotential.Notify = false;

            if (Settings.MapFieldPotential.MaxAuto)
            {
                Settings.MapFieldPotential.Max = Buffer.Max() * Settings.DataSource.ConversionFactor;
            }
            if (Settings.MapFieldPotential.MinAuto)
            {
                Settings.MapFieldPotential.Min = Buffer.Min() * Settings.DataSource.ConversionFactor;
            }

            Settings.MapFieldPotential.Notify = true;
        }

        private void OnBranelorDispatcherEvtState(object sender, DispatcherBase.StateEventArgs e)
        {
            // Dispatcher states drive the analyzer only while ReAnalyze is running; every state is
            // still passed on to EvtBranelorDispatcherState.
            if (e.State == DispatcherBase.enState.NewRecording && runningTasks.Contains(enTask.ReAnalyze))
            {
                Analyzer.SetNewRecording(e.Recording, Settings.MEA.ProcessDataChIDs);
            }
            else if (e.State == DispatcherBase.enState.NewROI && runningTasks.Contains(enTask.ReAnalyze))
            {
                Analyzer.SetNewROI();
            }
            else if (e.State == DispatcherBase.enState.Finished && runningTasks.Contains(enTask.ReAnalyze))
            {
                Analyzer.Finish();

                if (recordingIdListIndex < recordingIDs.Count)
                {
                    Command(enTask.ReAnalyze, enCommand.NextRecording);
                }
                else
                {
                    StateSwitch(enTask.ReAnalyze, enTaskState.Finished);
                    SnapshotNaPeakPropagation(mainForm.DisplayRecordingID, mainForm.DisplayNaPeak2DIndex);
                }
            }

            EvtBranelorDispatcherState?.Invoke(e);
        }

        /// <summary>
        /// Raw data is passed on only while ReAnalyze runs, and only for processed channels. A
        /// packet with channels 1, 2 and 3 and processed IDs [1, 3] is resent with channels 1 and 3
        /// and the same From and To.
        /// </summary>
        private void OnBranelorDispatcherEvtRawData(Guid stream, RawDataPacket<int> e)
        {
            if (enTaskState.Running == GetTaskState(enTask.ReAnalyze))
            {
                Dictionary<int, DataChunk<int>> chunkData = new Dictionary<int, DataChunk<int>>();
                foreach (int key in e.Data.Keys)
                {
                    if (Settings.MEA.ProcessDataChIDs.Contains(key))
                    {
                        chunkData.Add(key, e.Data[key]);
                    }
                }

                RawDataPacket<int> retransmit = new RawDataPacket<int>(e.From, e.To, chunkData);
                Analyzer.NewRawData(retransmit);
            }
        }

        /// <summary>
        /// Only the end of a movie run is mirrored, as CreateFPMovie Finished with an
        /// EvtStateSwitch.
        /// </summary>
        private void OnMovieCreatorFPEvtState(object sender, MovieCreator.StateEventArgs e)
        {
            if (e.Task == MovieCreator.enTask.MovieRun && e.TaskState == MovieCreator.enTaskState.Finished)
            {
                StateSwitch(enTask.CreateFPMovie, enTaskState.Finished);
            }
        }

        /// <summary>
        /// The buffer asks for samples from e.From to e.To. While e.From is within the displayed
        /// recording's duration, each processed channel is read from the dispatcher. Once e.From is
        /// past the end, the update counts as complete.
        /// </summary>
        private void OnBufferEvtNeedUpdate(object sender, Buffer.NeedUpdateEventArgs e)
        {
            List<int> chIDs = Settings.MEA.ProcessDataChIDs;

            if (e.From <= BranelorDispatcher.RecordingHeader[mainForm.DisplayRecordingID].Duration)
            {
                Guid analogStreamGuid = GetAnalogStreamGuid(mainForm.DisplayRecordingID);
                // The first entity of the multichannel stream decides the sample type used for all
                // channels.
                InfoChannel infoChannelFrame0 = BranelorDispatcher.RecordingHeader[mainForm.DisplayRecordingID].AnalogStreams[analogStreamGuid].Entities.GetItems().Values.First();

                foreach (int chID in chIDs)
                {
                    Dictionary<long, int[]> data = new Dictionary<long, int[]>();

                    if (infoChannelFrame0.RawDataType == enRawDataType.Int32)
                    {
                        data = BranelorDispatcher.GetChannelData<int>(mainForm.DisplayRecordingID, analogStreamGuid, chID, e.From, e.To);
                    }
                    else if (infoChannelFrame0.RawDataType == enRawDataType.UInt16)
                    {
                        foreach (KeyValuePair<long, ushort[]> uintData in BranelorDispatcher.GetChannelData<ushort>(mainForm.DisplayRecordingID, analogStreamGuid, chID, e.From, e.To))
                        {
                            // Unsigned samples are shifted by the channel's ADZero into signed
                            // values. For example, a raw 33000 with an ADZero of 32768 becomes
                            // 232.
                            data.Add(uintData.Key, Array.ConvertAll(uintData.Value, x => x - infoChannelFrame0.ADZero));
                        }
                    }

                    // Only the block keyed at e.From is handed to the buffer.
                    Buffer.AddData(chID, e.From, data[e.From]);
                }
            }
            else
            {
                UpdateMapFP();
                StateSwitch(enTask.UpdateRawDataROI, enTaskState.Finished);
            }
        }

        /// <summary>
        /// When a buffer update ends normally, auto min/max is refreshed and UpdateRawDataROI is
        /// marked finished. This is skipped during SetChannel's single-channel load.
        /// </summary>
        private void OnBufferEvtUpdateFinished(object sender, Buffer.UpdateFinishedEventArgs e)
        {
            if (notifyBufferUpdate)
            {
                UpdateMapFP();
                StateSwitch(enTask.UpdateRawDataROI, enTaskState.Finished);
            }
        }

        /// <summary>
        /// Does nothing when no raw data file is open. The displayed recording is remembered before
        /// the resize, so the next ROI update for the same recording is not forced.
        /// </summary>
        public void SetRawDataROI(long from, long to, bool forceUpdate)
        {
            if (BranelorDispatcher.IsFileOpen)
            {
                StateSwitch(enTask.UpdateRawDataROI, enTaskState.Running);
                bufferRecordingID = mainForm.DisplayRecordingID;
                Buffer.ResizeBuffer(from, to, forceUpdate);
            }
        }

        #region Maps
        /// <summary>
        /// Reads the buffered value at timeStamp for every processed channel and scales it by the
        /// conversion factor, so 120 with a factor of 5 becomes 600. The result is drawn on the FP
        /// map.
        /// </summary>
        public void SnapshotFP(long timeStamp)
        {
            Dictionary<int, int> data = Buffer.Get(Settings.MEA.ProcessDataChIDs, timeStamp);
            Dictionary<int, long> convertedData = new Dictionary<int, long>();
            Dictionary<int, long> interpolatedData = new Dictionary<int, long>();

            foreach (KeyValuePair<int, int> datum in data)
            {
                convertedData.Add(datum.Key, datum.Value * Settings.DataSource.ConversionFactor);
            }

            // The channels shown follow the same mode rule as the FP movie: all MEA channels for
            // interpolate, processed channels for mask.
            List<int> showChIDs = new List<int>();
            if (Settings.MapFieldPotential.MissingChannelInterpolation == Interpolate.enMissingData.interpolate)
            {
                List<DataXY> dataXY = new System.Collections.Generic.List<DataXY>(); // Is never filles!!!!
                List<DataXY> channelsAvailable = new System.Collections.Generic.List<DataXY>(); // Is never filles!!!!
                List<DataXY> interpolatedChannels = new System.Collections.Generic.List<DataXY>(); // Is never filles!!!!
                showChIDs = Settings.MEA.ChIDs;
                foreach (DataXY newDatum in Interpolate.InterpolateMissingData(dataXY, channelsAvailable))
                {
                    interpolatedData.Add(newDatum.ChID, newDatum.Value);
                }
            }
            else if (Settings.MapFieldPotential.MissingChannelInterpolation == Interpolate.enMissingData.mask)
            {
                showChIDs = Settings.MEA.ProcessDataChIDs;
            }

            MapCreatorFP.Create(Settings.MapFieldPotential.SnapshotTimeStamp, showChIDs, convertedData, interpolatedData);
        }

        /// <summary>
        /// Converts a time stamp into a sodium-peak index for the recording. The result -1 leaves
        /// the form and map unchanged. Any other index is stored on the form and drawn.
        /// </summary>
        public void SnapshotNaPeakPropagation(int recordingID, long timeStamp)
        {
            int index = Analyzer.GetNaPeak2DIndex(recordingID, timeStamp);

            if (index != -1)
            {
                mainForm.DisplayNaPeak2DIndex = index;
                SnapshotNaPeakPropagation(recordingID, index);
            }
        }

        /// <summary>
        /// Indexes outside the recording's peak list are ignored.
        /// </summary>
        public void SnapshotNaPeakPropagation(int recordingID, int index)
        {
            if (index >= 0 && index < Analyzer.Results.GetNaPeaks2D(recordingID).Count)
            {
                long timeStamp = Analyzer.Results.GetNaPeaks2D(recordingID)[index].TimeStamp;
                // The copy constructor gives this method its own dictionary, so later edits here
                // do not touch the stored peak.
                Dictionary<int, long> latencies = new Dictionary<int, long>(Analyzer.Results.GetNaPeaks2D(recordingID)[index].Latencies);
                Dictionary<int, long> interpolatedLatencies = new Dictionary<int, long>();

                // get ChIDs
                List<int> chIDs = Settings.MEA.ChIDs;

                // There are four cases. With missing-data interpolation, the interpolated
                // latencies are used without entries for non-recorded channels. Channel masking
                // additionally drops those channels from the map. With missing-data masking, no
                // interpolated values are drawn: channel interpolation drops only recorded
                // channels lacking a latency, and channel masking drops every channel lacking one.
                if (Settings.MapPropagation.MissingDataInterpolation == Interpolate.enMissingData.interpolate)
                {
                    interpolatedLatencies = new Dictionary<int, long>(Analyzer.Results.GetNaPeaks2D(recordingID)[index].InterpolatedLatencies);

                    if (Settings.MapPropagation.MissingChannelInterpolation == Interpolate.enMissingData.interpolate)
                    {
                        for (int chIDIndex = 0; chIDIndex < chIDs.Count; chIDIndex++)
                        {
                            if (interpolatedLatencies.ContainsKey(chIDs[chIDIndex]) && !Settings.MEA.RecordDataChIDs.Contains(chIDs[chIDIndex]))
                            {
                                interpolatedLatencies.Remove(chIDs[chIDIndex]);
                            }
                        }
                    }
                    else if (Settings.MapPropagation.MissingChannelInterpolation == Interpolate.enMissingData.mask)
                    {
                        for (int chIDIndex = 0; chIDIndex < chIDs.Count; chIDIndex++)
                        {
                            if (interpolatedLatencies.ContainsKey(chIDs[chIDIndex]) && !Settings.MEA.RecordDataChIDs.Contains(chIDs[chIDIndex]))
                            {
                                interpolatedLatencies.Remove(chIDs[chIDIndex]);
                                // After RemoveAt the next element moves into the same slot, so the
                                // index steps back to test it. For example, removing position 2 of
                                // five checks the old position 3 as the new position 2.
                                chIDs.RemoveAt(chIDIndex);
                                chIDIndex--;
                            }
                        }
                    }
                }
                else if (Settings.MapPropagation.MissingDataInterpolation == Interpolate.enMissingData.mask)
                {
                    if (Settings.MapPropagation.MissingChannelInterpolation == Interpolate.enMissingData.interpolate)
                    {

                        for (int chIDListIndex = 0; chIDListIndex < chIDs.Count; chIDListIndex++)
                        {
                            if (!latencies.ContainsKey(chIDs[chIDListIndex]) && Settings.MEA.RecordDataChIDs.Contains(chIDs[chIDListIndex]))
                            {
                                chIDs.RemoveAt(chIDListIndex);
                                chIDListIndex--;
                            }
                        }
                    }
                    else if (Settings.MapPropagation.MissingChannelInterpolation == Interpolate.enMissingData.mask)
                    {

                        for (int chIDListIndex = 0; chIDListIndex < chIDs.Count; chIDListIndex++)
                        {
                            if (!latencies.ContainsKey(chIDs[chIDListIndex]))
                            {
                                chIDs.RemoveAt(chIDListIndex);
                                chIDListIndex--;
                            }
                        }
                    }
                }

                // Draws the map at the peak's own time stamp with the filtered channel list.
                MapCreatorPropagation.Create(timeStamp, chIDs, latencies, interpolatedLatencies);
            }
        }
        #endregion

        #region Various
        /// <summary>
        /// Both map creators get the same grid and the same channel positions from every MEA
        /// channel, so the FP and propagation maps share one layout.
        /// </summary>
        public void SetMapCreatorLayout()
        {
            List<MapCreator.Channel> rectChs = new List<MapCreator.Channel>();
            foreach (KeyValuePair<int, PropertyChannel> channel in Settings.MEA.Channels)
            {
                MapCreator.Channel rectCh = new MapCreator.Channel();
                rectCh.ID = channel.Value.ID;
                rectCh.Name = channel.Value.Name;
                rectCh.GridColumn = channel.Value.DisplayGridColumn;
                rectCh.GridRow = channel.Value.DisplayGridRow;
                rectChs.Add(rectCh);
            }
            MapCreatorFP.SetChannelLayout(Settings.MEA.GridColumns, Settings.MEA.GridRows, rectChs, true);
            MapCreatorPropagation.SetChannelLayout(Settings.MEA.GridColumns, Settings.MEA.GridRows, rectChs, true);
        }

        /// <summary>
        /// Generates a layout map for the propagation maps
        /// </summary>
        private void SetMapCreatorPropagationInitialMap()
        {
            // Every channel gets the value 0 within a fixed 0..20000 range. Synchron is forced to
            // true only around this Create call and then restored, before the layout is shown.
            bool synchron = MapCreatorPropagation.Synchron;
            MapCreatorPropagation.Property.Min = 0;
            MapCreatorPropagation.Property.Max = 20000;

            List<int> chIDs = new List<int>();
            Dictionary<int, long> data = new Dictionary<int, long>();
            foreach (KeyValuePair<int, PropertyChannel> channel in Settings.MEA.Channels)
            {
                chIDs.Add(channel.Value.ID);
                data.Add(channel.Value.ID, 0);
            }

            MapCreatorPropagation.Synchron = true;
            MapCreatorPropagation.Create(0, chIDs, data, new Dictionary<int, long>());
            MapCreatorPropagation.Synchron = synchron;

            MapCreatorPropagation.ShowLayout();
        }

        /// <summary>
        /// Updates a channel's processing flag and cluster in the settings. With a raw data file
        /// open, it adds the channel to the buffer and loads its samples for the current buffer
        /// window, or removes the channel from the buffer.
        /// </summary>
        public void SetChannel(int chID, int clusterID, bool selected)
        {
            if (Settings.MEA.Channels.ContainsKey(chID))
            {
                Settings.MEA.Channels[chID].ProcessData = selected;
                Settings.MEA.Channels[chID].ClusterID = clusterID;
            }

            if (BranelorDispatcher.IsFileOpen)
            {
                if (selected)
                {
                    if (!Buffer.Exist(chID))
                    {
                        Buffer.AddChannel(chID);

                        Guid analogStreamGuid = GetAnalogStreamGuid(mainForm.DisplayRecordingID);
                        // Data is read as in OnBufferEvtNeedUpdate, but over the buffer's existing
                        // From..To window of the displayed recording.
                        InfoChannel infoChannelFrame0 = BranelorDispatcher.RecordingHeader[mainForm.DisplayRecordingID].AnalogStreams[analogStreamGuid].Entities.GetItems().Values.First();

                        Dictionary<long, int[]> data = new Dictionary<long, int[]>();
                        if (infoChannelFrame0.RawDataType == enRawDataType.Int32)
                        {
                            data = BranelorDispatcher.GetChannelData<int>(mainForm.DisplayRecordingID, analogStreamGuid, chID, Buffer.From, Buffer.To);
                        }
                        else if (infoChannelFrame0.RawDataType == enRawDataType.UInt16)
                        {
                            foreach (KeyValuePair<long, ushort[]> uintData in BranelorDispatcher.GetChannelData<ushort>(mainForm.DisplayRecordingID, analogStreamGuid, chID, Buffer.From, Buffer.To))
                            {
                                data.Add(uintData.Key, Array.ConvertAll(uintData.Value, x => x - infoChannelFrame0.ADZero));
                            }
                        }

                        // The flag is cleared around AddData so that this single-channel load does
                        // not trigger the min/max refresh and the UpdateRawDataROI Finished
                        // switch.
                        notifyBufferUpdate = false;
                        Buffer.AddData(chID, Buffer.From, data[Buffer.From]);
                        notifyBufferUpdate = true;
                    }
                }
                else
                {
                    if (Buffer.Exist(chID))
                    {
                        Buffer.Remove(chID);
                    }
                }
            }
        }

        /// <summary>
        /// Returns the first stream of the recording whose subtype is multichannel data. Indexing
        /// the empty list throws ArgumentOutOfRangeException when there is none.
        /// </summary>
        public Guid GetAnalogStreamGuid(int recordingID)
        {
            List<Guid> analogStreamGuids = new List<Guid>();
            foreach (InfoStreamAnalog streamInfo in BranelorDispatcher.RecordingHeader[recordingID].AnalogStreams.Values)
            {
                if (streamInfo.DataSubType == enAnalogSubType.MultiChannelData)
                {
                    analogStreamGuids.Add(streamInfo.Stream);
                }
            }

            return analogStreamGuids[0];
        }

        /// <summary>
        /// Searches the recording's analog stream table for the Digital subtype and returns the
        /// first match. It throws ArgumentOutOfRangeException when there is none.
        /// </summary>
        public Guid GetDigitalStreamGuid(int recordingID)
        {
            List<Guid> digitalStreamGuids = new List<Guid>();
            foreach (InfoStreamAnalog streamInfo in BranelorDispatcher.RecordingHeader[recordingID].AnalogStreams.Values)
            {
                if (streamInfo.DataSubType == enAnalogSubType.Digital)
                {
                    digitalStreamGuids.Add(streamInfo.Stream);
                }
            }

            return digitalStreamGuids[0];
        }

        /// <summary>
        /// Returns only recordings of type Long, in experiment order. The local list hides the
        /// recordingIDs field, which stays unchanged.
        /// </summary>
        public List<int> GetRelevantRecordingIDs()
        {
            List<int> recordingIDs = new List<int>();
            foreach (int recordingID in Settings.Experiment.RecordingIDs)
            {
                if (Settings.Experiment.GetRecordingType(recordingID) == enRecordingType.Long)
                {
                    recordingIDs.Add(recordingID);
                }
            }
            return recordingIDs;
        }
        #endregion
    }
}
