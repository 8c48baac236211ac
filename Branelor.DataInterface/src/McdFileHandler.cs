/*
 * Reads a recording file through the CMC_StreamFileNet library and exposes it as a single
 * recording, index 0, behind the IRawDataReader interface. OpenMcdFile opens the file and derives
 * an MEA layout name. It then builds stream settings and RecordingHeader entries for each buffer
 * according to its four-character prefix, and on a full open it counts samples, segments and
 * events by reading every stream once. The sequential readers (ReadNextAnalog, ReadNextSegment,
 * ReadNextEvent, ReadNextTimeStamp) share per-stream cursor state held in GUID-keyed dictionaries
 * that OpenMcdFile recreates, and they need SetReaderPosition on a stream before its first read,
 * because that call creates the reset flag they consume. Returned times are relative to the
 * recording start and divided by ten, turning 100 ns ticks into microseconds.
 */
#define TRACE

using System.Collections.Generic;
using System.Linq;
using System.IO;
using Branelor.DataInterface;
using Branelor.DataStream;
using Branelor.Tools;
using Branelor.RawDataFileIO;
using MC_StreamNetLib;
using Branelor.MeaConfigurations;
using Branelor.DeviceTools;

using System;
using BranelorSDK.Core.Instruments.Accessories;
using YAXLib;
using BranelorSDK.Core.Streams;
using System.Linq.Expressions;
using System.Diagnostics;
using System.Runtime.InteropServices;

namespace Branelor.DataInterface
{
    /// <summary>
    /// Reader state for one opened file. Every per-stream dictionary is keyed by the stream GUID
    /// that OpenMcdFile assigns. Most public members look up RecordingHdr[0], so they throw unless
    /// OpenMcdFile has run first. Several GUIDs can map to the same CMC_StreamNet, such as a
    /// segment stream and its timestamp stream, or the sampled digital stream and its trigger
    /// stream.
    /// </summary>
    public class McdFileHandler : IRawDataReader
    {
        private const int loopDisplayInterval = 16;

        /// <summary>
        /// Contains true for every StreamID, when the Readerposition must be reset to the beginning of the selected stream.
        /// </summary>
        private Dictionary<Guid, bool> resetReader;

        /// <summary>
        /// Current MC_Chunk of every analog Stream
        /// </summary>
        private Dictionary<Guid, CMC_ChunkNet> readerPosition_Chunk;

        /// <summary>
        /// Corresponding Stream for every StreamID
        /// </summary>
        private Dictionary<Guid, CMC_StreamNet> streamReference;

        /// <summary>
        /// File belonging to the streams.
        /// </summary>
        private CMC_StreamFileNet streamFile;

        /// <summary>
        /// IDs of currently read analog channels for every Stream
        /// </summary>
        private Dictionary<Guid, int[]> analogValues;
        
        /// <summary>
        /// Keeps track of which channels of a multi-channel analog stream have already been read.
        /// The inner boolean indicates, whether the corresponding channel has already been read up to the readerPosition-Chunk (false) or beyond (true).
        /// </summary>
        private Dictionary<Guid, Dictionary<int, bool>> channelHasBeenRead;

        /// <summary>
        /// Time offset of the current Chunk to the recording start in ticks for every Stream
        /// </summary>
        private Dictionary<Guid, long> readerPosition_TimeStamp_InTicks;

        /// <summary>
        /// Maps the segment ID of every segment stream to its hardware channel ID.
        /// First key is the stream, second key is the segment id.
        /// </summary>
        private Dictionary<Guid, Dictionary<int, int>> channelNrMapForEachSegment;

        /// <summary>
        /// Current MC_Event of stream corresponding to stream ID
        /// </summary>
        private Dictionary<Guid, CMC_EvtSpikeNet> spikeMcEvent;

        /// <summary>
        /// Pairs a timestamp stream ID with its corresponding spikecutout stream ID
        /// </summary>
        private Dictionary<Guid, Guid> streamReferenceForTimestamps;

        /// <summary>
        /// Maps the channel number of the spike events of every segment stream to its hardware channel ID.
        /// </summary>
        private Dictionary<Guid, Dictionary<int, int>> spikeChannelHardwareIDs;

        /// <summary>
        /// Maps the event ID of every event stream to its hardware channel ID.
        /// </summary>
        private Dictionary<Guid, Dictionary<int, int>> eventHardwareIDs;

        //track the last read event out of an event stream
        private Dictionary<Guid, CMC_EvtTriggerNet> lastTriggerEvent;

        /// <summary>
        /// Stays null until OpenMcdFile gets past its per-stream size checks; it is then replaced
        /// by a new FileHeader that CreateFileHeader fills, so after a failed open FileHdr still
        /// holds whatever it held before.
        /// </summary>
        private FileHeader fileHdr = null;
        public FileHeader FileHdr { get => fileHdr; private set => fileHdr = value; }

        /// <summary>
        /// A Dictionary containing a RecordingHeader for each available recording.
        /// Reminder: The MCD format itself only supports one recording per file.
        /// </summary>
        private Dictionary<int, RecordingHeader> recordingHdr = null;
        /// <summary>
        /// Replaced at the start of every OpenMcdFile by a dictionary with the single key 0; almost
        /// every stream lookup in the class goes to RecordingHdr[0] regardless of the recording
        /// argument.
        /// </summary>
        public Dictionary<int, RecordingHeader> RecordingHdr { get => recordingHdr; private set => recordingHdr = value; }

        /// <summary>
        /// Builds a new list from the header keys on every access, so after OpenMcdFile it is [0];
        /// before any open RecordingHdr is null and reading this throws.
        /// </summary>
        public List<int> Recordings { get => (new List<int>(RecordingHdr.Keys)); }

        /// <summary>
        /// This Dictionary connects the event ID with the position in the event lists.
        /// </summary>
        private readonly Dictionary<int, int> eventPositions = new Dictionary<int, int>();
        /// <summary>
        /// Edge lists per digital bit, keys 0 to 15, built by GetDigitalEvents while a digital
        /// stream is fully opened; ReadNextEvent serves them for the GUID registered under the
        /// spike stream name, moving eventPositions[bit] on by one entry per call.
        /// </summary>
        private Dictionary<int, List<DataEvent<int>>> events = new Dictionary<int, List<DataEvent<int>>>();

        /// <summary>
        /// The directory containing the configuration files of the Mea Layouts.
        /// </summary>
        private readonly string _fullConfigFilePath;
        
        /// <summary>
        /// Only stores the configuration directory; ConfigFilePath later combines it with a derived
        /// layout name to find the .meatype file, and no file is touched until OpenMcdFile.
        /// </summary>
        public McdFileHandler(string configFilePath)
        {
            _fullConfigFilePath = configFilePath;
        }

        /// <summary>
        /// Collects the settings of every stream built by OpenMcdFile; CreateFileHeader queries it
        /// for the MEA layout and GetStreamSettings hands out this same instance.
        /// </summary>
        private StreamSettingsPersistent _sspFromMcd;
        /// <summary>
        /// Names of segment streams, joined one per line into McdFileInfo.SpikeCutoutToolTip.
        /// </summary>
        private List<string> _filterStreamTooltips;
        /// <summary>
        /// Local start time of the file in ticks; every chunk, spike and trigger time is made
        /// relative to it before being divided by ten.
        /// </summary>
        private long _recordingStartInTicks;

        /// <summary>
        /// Range-based event reading is not offered; events are read sequentially through
        /// ReadNextEvent or all at once through GetEvents.
        /// </summary>
        public List<DataEvent<int>> GetDataEvents(int recording, Guid stream, int eventID, long from, long to, long dispatchTo, bool stopAtDispatchTo)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Opens the file named by info, fills RecordingHdr[0] and the stream settings, and returns
        /// a result. It fails if the file cannot be opened, if any stream's size cannot be
        /// determined, or if no MEA layout was found. With loadingFileList true, the passes that
        /// read whole streams to count samples, segments and events are skipped, as is digital edge
        /// decoding, so the header carries no sizes and no digital trigger stream. mcdFileInfo is
        /// set on every return that follows a successful open and is null otherwise.
        /// </summary>
        public ResultTuple OpenMcdFile(ExperimentFileInfo info, bool loadingFileList, out McdFileInfo mcdFileInfo)
        {

            // Tooltips are gathered fresh for each open; the recording header is created before
            // any stream is parsed because the stream branches add streams and channels to it in
            // place.
            _filterStreamTooltips = new List<string>();

            RecordingHeader recordingHeader = new RecordingHeader();
            Dictionary<int, RecordingHeader> tmpHdr = new Dictionary<int, RecordingHeader>();
            tmpHdr.Add(0, recordingHeader);
            this.RecordingHdr = tmpHdr;
            ResetRecordingHeader(recordingHeader);

            //Open branelor file and fill local data
            foreach (string mcdFileName in new string[] { info.FileName })
            {
                // Clear streamID related informations
                resetReader = new Dictionary<Guid, bool>();
                // All per-stream maps and the stream file object are recreated, so nothing from a
                // previously opened file survives; the loop iterates one file name, so its body
                // runs once and a failed open falls through to the final failure return.
                readerPosition_Chunk = new Dictionary<Guid, CMC_ChunkNet>();
                streamReference = new Dictionary<Guid, CMC_StreamNet>();
                streamFile = new CMC_StreamFileNet();
                channelHasBeenRead = new Dictionary<Guid, Dictionary<int, bool>>();
                readerPosition_TimeStamp_InTicks = new Dictionary<Guid, long>();
                analogValues = new Dictionary<Guid, int[]>();
                channelNrMapForEachSegment = new Dictionary<Guid, Dictionary<int, int>>();
                spikeMcEvent = new Dictionary<Guid, CMC_EvtSpikeNet>();
                streamReferenceForTimestamps = new Dictionary<Guid, Guid>();
                spikeChannelHardwareIDs = new Dictionary<Guid, Dictionary<int, int>>();
                eventHardwareIDs = new Dictionary<Guid, Dictionary<int, int>>();
                lastTriggerEvent = new Dictionary<Guid, CMC_EvtTriggerNet>();

                // Fresh persistent settings; each stream branch appends its settings here and
                // CreateFileHeader reads the MEA layout back from it.
                _sspFromMcd = new StreamSettingsPersistent();

                string mcdFilePath = Path.Combine(info.FileDirectory, mcdFileName);
                
                FileOpenResultNet fileOpenResult = streamFile.OpenFile(mcdFilePath);

                // On failure only a trace warning is written; continue ends the single-pass loop
                // and the method returns the "No valid MCD files selected!" failure with
                // mcdFileInfo null.
                if (fileOpenResult != FileOpenResultNet.FILE_OPEN_OK)
                {
                    Trace.TraceWarning(string.Format("File \"{0}\" could not be opened! OpenFileResult is {1}", mcdFilePath, fileOpenResult));
                    continue;
                }

                // The start time object is disposed right after its ticks are taken, the same
                // pattern used for the CMC_TimeStampNet values read in the chunk, spike and
                // trigger readers.
                CMC_TimeStampNet startTime = streamFile.GetStartTime();
                _recordingStartInTicks = startTime.GetLocalDateTimeTicks();
                startTime.Dispose();

                // The layout resolves hardware IDs to MEA numbers, sub types and channel ID lists
                // for every stream branch below.
                CMC_LayoutNet layout = streamFile.GetLayout();

                McdFileInfo mcdInfo = new McdFileInfo();

                string meaTypeFromLsbNetFile;
                // For hardware recordings, and for non-hardware ones whose first configured MEA is
                // MEA_NONE_MEA, the layout file name is derived from channel counts instead of
                // from the stored MEA name.
                if (streamFile.GetSourceType() == SourceTypeNet.MC_HARDWARE_SOURCE ||
                    (streamFile.GetSourceType() == SourceTypeNet.MC_NONE_HARDWARE_SOURCE && layout.GetNameOfConfigMEA(0) == "MEA_NONE_MEA"))
                {
                    short electrodeChannels;
                    short totalChannels = streamFile.GetTotalChannels();
                    short channels;

                    electrodeChannels = streamFile.GetElectrodeChannels();

                    // A total channel count that is a power of two from 2 to 256 is used as is;
                    // any other total falls back to the electrode channel count. For example, a
                    // total of 68 with 64 electrode channels yields 64.
                    switch (totalChannels)
                    {
                        case 2:
                        case 4:
                        case 8:
                        case 16:
                        case 32:
                        case 64:
                        case 128:
                        case 256:
                            {
                                channels = totalChannels;
                                break;
                            }
                        default:
                            {
                                channels = electrodeChannels;
                                break;
                            }
                    }

                    // The chosen count picks the layout file name, so 64 becomes MEA60_30iR and
                    // 128 becomes MEA120_30iR; any count not listed gives NO_MEA, which later
                    // skips all stream parsing.
                    switch (channels)
                    {
                        case 256:
                            {
                                meaTypeFromLsbNetFile = "MEA256_30iR";
                                break;
                            }
                        case 128:
                            {
                                meaTypeFromLsbNetFile = "MEA120_30iR";
                                break;
                            }
                        case 64:
                            {
                                meaTypeFromLsbNetFile = "MEA60_30iR";
                                break;
                            }
                        case 32:
                            {
                                meaTypeFromLsbNetFile = "MEA30_30iR";
                                break;
                            }
                        case 16:
                            {
                                meaTypeFromLsbNetFile = "MEA15_30iR";
                                break;
                            }
                        case 8:
                            {
                                meaTypeFromLsbNetFile = "MEA12_30iR";
                                break;
                            }
                        case 4:
                            {
                                meaTypeFromLsbNetFile = "MEA6_30iR";
                                break;
                            }
                        case 2:
                            {
                                meaTypeFromLsbNetFile = "MEA4_30iR";
                                break;
                            }
                        default:
                            {
                                meaTypeFromLsbNetFile = "NO_MEA";
                                break;
                            }
                    }
                }
                else
                {
                    // Other sources take the stored name of the first configured MEA and translate
                    // it to a layout file name; unknown names also give NO_MEA.
                    meaTypeFromLsbNetFile = ConvertMeaLayoutString(layout.GetNameOfConfigMEA(0));
                }

                // Each 32-bit version value carries two 16-bit fields, upper half first. A major
                // value of (3 << 16) | 2 and a minor value of (1 << 16) | 7 give the string
                // v3.2.1.7.
                int yearFromRecorder = streamFile.GetSoftwareVersionMajor() >> 16;
                int monthFromRecorder = streamFile.GetSoftwareVersionMajor() & 0xFFFF;
                int minorFromRecorder = streamFile.GetSoftwareVersionMinor() >> 16;
                int revisionFromRecorder = streamFile.GetSoftwareVersionMinor() & 0xFFFF;
                mcdInfo.SwVersion = string.Format("v{0}.{1}.{2}.{3}", yearFromRecorder, monthFromRecorder, minorFromRecorder, revisionFromRecorder);
                _sspFromMcd.RecorderDataFileSettings.SwVersion = string.Format("v{0}.{1}.{2}.{3}", yearFromRecorder, monthFromRecorder, minorFromRecorder, revisionFromRecorder);

                //determine data source
                mcdInfo.DataSource = streamFile.GetDataSourceName();
                // The data source name goes both into the returned file info and into the
                // persistent recorder settings.
                _sspFromMcd.RecorderDataFileSettings.DataSource = streamFile.GetDataSourceName();

                CMC_TimeStampNet mcTimeStampStart;
                CMC_TimeStampNet mcTimeStampEnd;

                // Start and stop times are fetched again here and kept undisposed because the
                // start time is still needed at the end of the method for the file header date and
                // ticks.
                mcTimeStampStart = streamFile.GetStartTime();
                mcTimeStampEnd = streamFile.GetStopTime();

                mcdInfo.StartTime = mcTimeStampStart.GetLocalDateTime();
                mcdInfo.StopTime = mcTimeStampEnd.GetLocalDateTime();

                recordingHeader.TimeStamp = mcTimeStampStart.GetLocalDateTimeTicks();
                // Duration is the tick difference divided by ten, so it is in microseconds: a 5
                // second recording spans 50,000,000 ticks and yields 5,000,000.
                recordingHeader.Duration = (mcTimeStampEnd.GetLocalDateTimeTicks() - mcTimeStampStart.GetLocalDateTimeTicks()) / 10;
                _sspFromMcd.RecorderDataFileSettings.DateTimeRecorderStart = mcTimeStampStart.GetLocalDateTime();
                _sspFromMcd.RecorderDataFileSettings.DateTimeRecorderStop = mcTimeStampEnd.GetLocalDateTime();
                _sspFromMcd.RecorderDataFileSettings.TimeOffsetFirstRecordedData = long.MinValue;
                _sspFromMcd.RecorderDataFileSettings.TimeOffsetLastRecordedData = long.MinValue;
                _sspFromMcd.RecorderDataFileSettings.DeviceID = DeviceID.CreateMC_Card("00000");

                // Mode 0 counts as triggered only with more than one sweep, mode 1 always does,
                // and any other mode leaves IsTriggeredFile at the value a new McdFileInfo starts
                // with.
                int recordingMode = streamFile.GetRecordingMode();
                int sweepCount = streamFile.GetSweepCount();
                if (recordingMode == 0)
                    mcdInfo.IsTriggeredFile = sweepCount > 1;
                else if (recordingMode == 1)
                    mcdInfo.IsTriggeredFile = true;

                // Collects the messages of failed size checks, one per line; if it is not empty
                // when all streams are done, the method fails after mcdFileInfo has been set.
                string reportString = String.Empty;
                MeaLayout mealayout = null;

                // Without a layout name no stream is parsed at all: the header holds no streams
                // and mealayout stays null, which makes the final CreateFileHeader call report
                // failure.
                if (meaTypeFromLsbNetFile != "NO_MEA")
                {
                    // Loads the layout from the configuration directory, for example cfg and
                    // MEA60_30iR give cfg/MEA60_30iR.meatype; electrode, spike, segment and
                    // electrode event streams all share this one instance.
                    string filePath = ConfigFilePath(_fullConfigFilePath, meaTypeFromLsbNetFile);

                    mealayout = new MeaLayout();
                    mealayout.Load(filePath);
                    mcdInfo.MeaName = mealayout.MeaName;

                    // Streams are classified by the first four characters of their buffer ID, and
                    // a buffer whose prefix matches none of the known prefixes contributes
                    // nothing. Every branch parses the last four characters as the instrument
                    // number, so they must be digits or Int32.Parse throws.
                    for (int streamArrayIndex = 0; streamArrayIndex < streamFile.GetStreamCount(); streamArrayIndex++)
                    {
                        CMC_StreamNet stream = streamFile.GetStream(streamArrayIndex);

                        string bufferId = stream.GetBufferID();
                        string bufferPrefix = bufferId.Substring(0, 4);

                        if (bufferPrefix == McdGuidManager.ELECTRODE_STREAM_PREFIX)
                        {
                            // electrode signals
                            SampledDataStreamSettings ss = new SampledDataStreamSettings(EnStreamType.ELECTRODE_RAW_DATA, EnStreamSpecificType.ELECTRODE_RAW_DATA, "Electrode Signals", true);
                            // Electrode raw data: the GUID comes from McdGuidManager for this
                            // buffer ID, and the stream is registered in streamReference before
                            // the helpers below, which read it back by GUID.
                            ss.StreamID.Guid = McdGuidManager.GetGuidForStream(EnStreamType.ELECTRODE_RAW_DATA, EnStreamSpecificType.ELECTRODE_RAW_DATA, bufferId);
                            InstrumentIdentifier mcCardIdentifier = new InstrumentIdentifier(Int32.Parse(bufferId.Substring(bufferId.Length - 4, 4)));
                            ss.StreamID.SetSourceInstrument(mcCardIdentifier);
                            ss.InfoStream = new InfoStreamAnalog();
                            streamReference[ss.StreamID.Guid] = stream;
                            // The MEA number is taken from the first recorded channel, so the
                            // stream needs at least one channel; the state map then marks which of
                            // that MEA's electrode channels were actually recorded.
                            List<int> hardwareIDsOfStream = GetHardwareIDsOfStream(stream);
                            int meaNumber = layout.GetMeaNumber((ushort)hardwareIDsOfStream[0]);
                            List<int> electrodeChannelHWIDsForMea = new List<int>(layout.GetElectrodeChannelHWIDsForMea(meaNumber));
                            ss.ChannelStateMap = new ChannelStateMap();
                            ss.ChannelStateMap.GenerateMapFromHwIDs(electrodeChannelHWIDsForMea, hardwareIDsOfStream);
                            ss.MeaLayout = mealayout;
                            ss.PhysicalUnitInfoHandler = new PhysicalUnitInfoHandler();
                            ss.PhysicalUnitInfoHandler.SetSampleRate((decimal)stream.GetSampleRate());
                            double unitsPerAD = stream.GetUnitsPerAD();
                            // Volts per AD step are scaled by 1e12 to match the exponent of -12
                            // set next, so values are in picovolts; for example 1e-7 V per step
                            // becomes a factor of 100000.
                            ss.PhysicalUnitInfoHandler.SetConversionFactorMcd((decimal)(unitsPerAD * 1e12));
                            ss.PhysicalUnitInfoHandler.Unit = "Volt";
                            ss.PhysicalUnitInfoHandler.Exponent = -12;
                            ss.PhysicalUnitInfoHandler.AdcZero = stream.GetADZero();
                            ss.PhysicalUnitInfoHandler.NumberOfAdcBits = stream.GetADBits();
                            // Order matters: PrepareCmcStreamSettings fills the InfoStream
                            // entities that CreateAnalogStreamRecording then looks up by hardware
                            // ID and adds to the recording header.
                            PrepareCmcStreamSettings(ss, bufferId);
                            CreateAnalogStreamRecording(ss, hardwareIDsOfStream, recordingHeader);

                            _sspFromMcd.AllSettings.Add(ss);
                            // The total counts every electrode channel of the MEA, the selected
                            // count only those present in the stream.
                            mcdInfo.TotalElectrodeChannels = electrodeChannelHWIDsForMea.Count;
                            mcdInfo.SelectedElectrodeChannels = hardwareIDsOfStream.Count;
                            mcdInfo.ElectrodeSampleRate = (decimal)stream.GetSampleRate();
                            mcdInfo.ElectrodeRawData = true;

                            // Only a full open reads every chunk to count samples; a failed count
                            // is appended to the report instead of ending the stream loop.
                            if (!loadingFileList)
                            {
                                ResultTuple result = DetermineAnalogStreamSizes(hardwareIDsOfStream, ss, recordingHeader);
                                if (!result.IsOK())
                                {
                                    reportString += result.Message;
                                    reportString += Environment.NewLine;
                                }
                            }
                        }
                        else if (bufferPrefix == McdGuidManager.AUX_STREAM_PREFIX)
                        {
                            // aux signals
                            SampledDataStreamSettings ss = new SampledDataStreamSettings(EnStreamType.AUX_RAW_DATA, EnStreamSpecificType.AUX_RAW_DATA, "AUX Signals", false);
                            // Auxiliary inputs follow the electrode pattern, but the channel set
                            // is the layout's analog channel list rather than an MEA's electrodes.
                            ss.StreamID.Guid = McdGuidManager.GetGuidForStream(EnStreamType.AUX_RAW_DATA, EnStreamSpecificType.AUX_RAW_DATA, bufferId);
                            InstrumentIdentifier mcCardIdentifier = new InstrumentIdentifier(Int32.Parse(bufferId.Substring(bufferId.Length - 4, 4)));
                            ss.StreamID.SetSourceInstrument(mcCardIdentifier);
                            ss.InfoStream = new InfoStreamAnalog();
                            streamReference[ss.StreamID.Guid] = stream;
                            List<int> hardwareIDsOfStream = GetHardwareIDsOfStream(stream);

                            List<int> channelList = new List<int>(layout.GetAnalogChannelHWIDs());
                            ss.ChannelStateMap = new ChannelStateMap();
                            ss.ChannelStateMap.GenerateMapFromHwIDs(channelList, hardwareIDsOfStream);

                            // Each analog channel gets the name AUX 1, AUX 2 and so on in layout
                            // order, all marked true, and these names define a linear auxiliary
                            // layout; a repeated hardware ID would make Add throw.
                            Dictionary<int, Tuple<bool, string>> channelNames = new Dictionary<int, Tuple<bool, string>>();
                            for (int i = 0; i < channelList.Count; i++)
                            {
                                var aux = new Tuple<bool, string>(true, "AUX " + (i + 1));
                                channelNames.Add(channelList[i], aux);
                            }

                            ss.MeaLayout = MeaLayout.GetAuxiliaryChannelsLinearLayout(channelNames);
                            ss.PhysicalUnitInfoHandler = new Branelor.DeviceTools.PhysicalUnitInfoHandler();
                            ss.PhysicalUnitInfoHandler.SetSampleRate((decimal)stream.GetSampleRate());
                            double unitsPerAD = stream.GetUnitsPerAD();

                            ss.PhysicalUnitInfoHandler.SetConversionFactorMcd((decimal)(unitsPerAD * 1e12));
                            ss.PhysicalUnitInfoHandler.Unit = "Volt";
                            ss.PhysicalUnitInfoHandler.Exponent = -12;
                            ss.PhysicalUnitInfoHandler.AdcZero = stream.GetADZero();
                            ss.PhysicalUnitInfoHandler.NumberOfAdcBits = stream.GetADBits();
                            PrepareCmcStreamSettings(ss, bufferId);
                            CreateAnalogStreamRecording(ss, hardwareIDsOfStream, recordingHeader);

                            _sspFromMcd.AllSettings.Add(ss);
                            mcdInfo.TotalAnalogChannels = channelList.Count;
                            mcdInfo.SelectedAnalogChannels = hardwareIDsOfStream.Count;
                            mcdInfo.AnalogSampleRate = (decimal)stream.GetSampleRate();
                            mcdInfo.AnalogRawData = true;

                            if (!loadingFileList)
                            {
                                ResultTuple result = DetermineAnalogStreamSizes(hardwareIDsOfStream, ss, recordingHeader);
                                if (!result.IsOK())
                                {
                                    reportString += result.Message;
                                    reportString += Environment.NewLine;
                                }
                            }
                        }
                        else if (bufferPrefix == McdGuidManager.DIGITAL_STREAM_PREFIX)
                        {
                            // digital
                            SampledDataStreamSettings ss = new SampledDataStreamSettings(EnStreamType.DIGITAL_DATA, EnStreamSpecificType.DIGITAL_DATA, "Digital Signals", false);
                            // Digital input is registered as a sampled stream over the layout's
                            // digital channels with a standard linear layout instead of an MEA
                            // layout.
                            ss.StreamID.Guid = McdGuidManager.GetGuidForStream(EnStreamType.DIGITAL_DATA, EnStreamSpecificType.DIGITAL_DATA, bufferId);
                            InstrumentIdentifier mcCardIdentifier = new InstrumentIdentifier(Int32.Parse(bufferId.Substring(bufferId.Length - 4, 4)));
                            ss.StreamID.SetSourceInstrument(mcCardIdentifier);
                            ss.InfoStream = new InfoStreamAnalog();
                            streamReference[ss.StreamID.Guid] = stream;
                            List<int> hardwareIDsOfStream = GetHardwareIDsOfStream(stream);

                            List<int> channelList = new List<int>(layout.GetDigitalChannelHWIDs());
                            ss.ChannelStateMap = new ChannelStateMap();
                            ss.ChannelStateMap.GenerateMapFromHwIDs(channelList, hardwareIDsOfStream);

                            ss.MeaLayout = MeaLayout.GetStandardValidLinearLayout(channelList, "ch", "Bit", 8);

                            ss.PhysicalUnitInfoHandler = new Branelor.DeviceTools.PhysicalUnitInfoHandler();
                            ss.PhysicalUnitInfoHandler.SetSampleRate((decimal)stream.GetSampleRate());
                            // A conversion factor of zero and the unit Bit mark the samples as raw
                            // bit words; PrepareInfoChannel maps Bit to the digital unit type.
                            ss.PhysicalUnitInfoHandler.ConversionFactors.ConversionFactor =
                                decimal.Zero;
                            ss.PhysicalUnitInfoHandler.Unit = "Bit";
                            ss.PhysicalUnitInfoHandler.Exponent = 0;
                            ss.PhysicalUnitInfoHandler.AdcZero = stream.GetADZero();
                            ss.PhysicalUnitInfoHandler.NumberOfAdcBits = stream.GetADBits();
                            PrepareCmcStreamSettings(ss, bufferId);
                            CreateAnalogStreamRecording(ss, hardwareIDsOfStream, recordingHeader);

                            _sspFromMcd.AllSettings.Add(ss);
                            mcdInfo.TotalDigitalChannels = channelList.Count;
                            mcdInfo.SelectedDigitalChannels = hardwareIDsOfStream.Count;
                            mcdInfo.DigitalSampleRate = (decimal)stream.GetSampleRate();
                            mcdInfo.DigitalRawData = true;

                            if (!loadingFileList)
                            {
                                ResultTuple result = DetermineAnalogStreamSizes(hardwareIDsOfStream, ss, recordingHeader);
                                if (!result.IsOK())
                                {
                                    reportString += result.Message;
                                    reportString += Environment.NewLine;
                                }
                            }

                            if (!loadingFileList)
                            {
                                // Edge decoding needs the analog header entry for this GUID, which
                                // CreateAnalogStreamRecording has just added, because
                                // GetDigitalEvents rewinds through SetReaderPosition and reads
                                // with ReadNextAnalog. Every bit list then starts at position 0.
                                events = GetDigitalEvents(ss.StreamID.Guid, 4);
                                foreach (var kv in events)
                                {
                                    eventPositions[kv.Key] = 0;
                                }

                                // The sub type is fixed to digital trigger out, so this block
                                // always runs when the stream is fully opened.
                                MeaSubTypeNet subType = MeaSubTypeNet.DIGITAL_MEA_STIM_TRIGGER_OUT;
                                if (subType == MeaSubTypeNet.DIGITAL_MEA_STIM_TRIGGER_OUT)
                                {
                                    var eventStream = new StreamSettings(EnStreamType.TRIGGER_OUT, EnStreamSpecificType.TRIGGER_OUT_DIGITAL, "Trigger Events", false);
                                    Guid triggerOutGuid;
                                    // The trigger stream takes the GUID registered under the spike
                                    // stream name, the GUID that SetReaderPosition, ReadNextAnalog
                                    // and ReadNextEvent handle separately; if no such entry exists
                                    // the GUID stays Guid.Empty.
                                    McdGuidManager.McdGuids.TryGetValue(McdGuidManager.SpikeStreamName, out triggerOutGuid);

                                    eventStream.StreamID.Guid = triggerOutGuid;
                                    eventStream.InfoStream = new InfoStreamEvent();
                                    // The event stream shares the digital CMC_StreamNet with the
                                    // sampled stream.
                                    streamReference[eventStream.StreamID.Guid] = stream;

                                    // Only bits that changed at least once become channels, and
                                    // the same list serves as both the available and the selected
                                    // IDs, so every such bit is selected.
                                    var channelIDs = events.Where(kv => kv.Value.Count > 0).Select(kv => kv.Key).ToList();

                                    eventStream.ChannelStateMap = new ChannelStateMap();
                                    eventStream.ChannelStateMap.GenerateMapFromHwIDs(channelIDs, channelIDs);
                                    eventStream.MeaLayout = MeaLayout.GetStandardValidLinearLayout(channelIDs, "ch", "Bit", 8);

                                    PrepareDigitalEventStreamSettings(eventStream, bufferId, subType, "");
                                    ConvertEventStreamToBmcdStreamEntities(eventStream, recordingHeader);

                                    _sspFromMcd.AllSettings.Add(eventStream);
                                    foreach (var kv in events)
                                    {
                                        // Sizes are set for all sixteen bit keys, including bits
                                        // with no edges, which get zero.
                                        recordingHeader.SetSize(triggerOutGuid, kv.Key, kv.Value.Count);
                                    }
                                }
                            }

                            // Set for every digital stream, even when loadingFileList skipped edge
                            // decoding.
                            mcdInfo.HasTriggerEvents = true;
                        }
                        else if (bufferPrefix == McdGuidManager.SPIKE_STREAM_PREFIX)
                        {
                            // spike events
                            List<int> hardwareIDsOfStream = GetHardwareIDsOfStream(stream);
                            // Spike detection buffers are split by the sub type of their first
                            // channel, and sub types other than the electrode and auxiliary ones
                            // are ignored. Both kinds become sampled cutout streams and mark the
                            // file as having filter data.
                            MeaSubTypeNet subType = layout.GetMeaSubType((ushort)hardwareIDsOfStream[0]);

                            if (subType == MeaSubTypeNet.ELECTRODE_MEA_SPIKEDETECTION)
                            {
                                SampledDataStreamSettings ss = new SampledDataStreamSettings(EnStreamType.ELECTRODE_RAW_DATA, EnStreamSpecificType.SPIKECUTOUTS, "Spikecutouts", true) { StreamID = { Guid = McdGuidManager.GetGuidForStream(EnStreamType.ELECTRODE_RAW_DATA, EnStreamSpecificType.SPIKECUTOUTS, bufferId) } };
                                InstrumentIdentifier mcCardIdentifier = new InstrumentIdentifier(Int32.Parse(bufferId.Substring(bufferId.Length - 4, 4)));
                                ss.StreamID.SetSourceInstrument(mcCardIdentifier);
                                ss.InfoStream = new InfoStreamAnalog();
                                streamReference[ss.StreamID.Guid] = stream;
                                int meaNumber = layout.GetMeaNumber((ushort)hardwareIDsOfStream[0]);
                                List<int> electrodeChannelHWIDsForMea = new List<int>(layout.GetElectrodeChannelHWIDsForMea(meaNumber));
                                ss.ChannelStateMap = new ChannelStateMap();
                                ss.ChannelStateMap.GenerateMapFromHwIDs(electrodeChannelHWIDsForMea, hardwareIDsOfStream);
                                ss.MeaLayout = mealayout;
                                ss.PhysicalUnitInfoHandler = new PhysicalUnitInfoHandler();
                                ss.PhysicalUnitInfoHandler.SetSampleRate((decimal)stream.GetSampleRate());
                                double unitsPerAD = stream.GetUnitsPerAD();
                                ss.PhysicalUnitInfoHandler.SetConversionFactorMcd((decimal)(unitsPerAD * 1e12));
                                ss.PhysicalUnitInfoHandler.Unit = "Volt";
                                ss.PhysicalUnitInfoHandler.Exponent = -12;
                                ss.PhysicalUnitInfoHandler.AdcZero = stream.GetADZero();
                                ss.PhysicalUnitInfoHandler.NumberOfAdcBits = stream.GetADBits();
                                PrepareCmcStreamSettings(ss, bufferId);
                                CreateAnalogStreamRecording(ss, hardwareIDsOfStream, recordingHeader);

                                _sspFromMcd.AllSettings.Add(ss);
                                mcdInfo.FilterData = true;

                                if (!loadingFileList)
                                {
                                    ResultTuple result = DetermineAnalogStreamSizes(hardwareIDsOfStream, ss, recordingHeader);
                                    if (!result.IsOK())
                                    {
                                        reportString += result.Message;
                                        reportString += Environment.NewLine;
                                    }
                                }
                            }
                            else if (subType == MeaSubTypeNet.AUX_MEA_SPIKEDETECTION)
                            {
                                // Auxiliary spike cutouts reuse the auxiliary channel naming and
                                // layout, with the same picovolt scaling as electrode data.
                                SampledDataStreamSettings ss = new SampledDataStreamSettings(EnStreamType.AUX_RAW_DATA, EnStreamSpecificType.SPIKECUTOUTS, "Spikecutouts", true) { StreamID = { Guid = McdGuidManager.GetGuidForStream(EnStreamType.AUX_RAW_DATA, EnStreamSpecificType.SPIKECUTOUTS, bufferId) } };
                                InstrumentIdentifier mcCardIdentifier = new InstrumentIdentifier(Int32.Parse(bufferId.Substring(bufferId.Length - 4, 4)));
                                ss.StreamID.SetSourceInstrument(mcCardIdentifier);
                                ss.InfoStream = new InfoStreamAnalog();
                                streamReference[ss.StreamID.Guid] = stream;
                                List<int> channelList = new List<int>(layout.GetAnalogChannelHWIDs());
                                ss.ChannelStateMap = new ChannelStateMap();
                                ss.ChannelStateMap.GenerateMapFromHwIDs(channelList, hardwareIDsOfStream);

                                Dictionary<int, Tuple<bool, string>> channelNames = new Dictionary<int, Tuple<bool, string>>();
                                for (int i = 0; i < channelList.Count; i++)
                                {
                                    var aux = new Tuple<bool, string>(true, "AUX " + (i + 1));
                                    channelNames.Add(channelList[i], aux);
                                }

                                ss.MeaLayout =
                                    MeaLayout.GetAuxiliaryChannelsLinearLayout(channelNames);

                                ss.PhysicalUnitInfoHandler = new Branelor.DeviceTools.PhysicalUnitInfoHandler();
                                ss.PhysicalUnitInfoHandler.SetSampleRate((decimal)stream.GetSampleRate());
                                double unitsPerAD = stream.GetUnitsPerAD();
                                ss.PhysicalUnitInfoHandler.SetConversionFactorMcd((decimal)(unitsPerAD * 1e12));
                                ss.PhysicalUnitInfoHandler.Unit = "Volt";
                                ss.PhysicalUnitInfoHandler.Exponent = -12;
                                ss.PhysicalUnitInfoHandler.AdcZero = stream.GetADZero();
                                ss.PhysicalUnitInfoHandler.NumberOfAdcBits = stream.GetADBits();
                                PrepareCmcStreamSettings(ss, bufferId);
                                CreateAnalogStreamRecording(ss, hardwareIDsOfStream, recordingHeader);

                                _sspFromMcd.AllSettings.Add(ss);
                                mcdInfo.FilterData = true;

                                if (!loadingFileList)
                                {
                                    ResultTuple result = DetermineAnalogStreamSizes(hardwareIDsOfStream, ss, recordingHeader);
                                    if (!result.IsOK())
                                    {
                                        reportString += result.Message;
                                        reportString += Environment.NewLine;
                                    }
                                }
                            }
                        }
                        else if (bufferPrefix == McdGuidManager.SEGMENT_STREAM_PREFIX)
                        {
                            // Segment buffers produce two streams over the same CMC_StreamNet: a
                            // cutout stream of spike segments, and a timestamp stream whose GUID
                            // is built from a timestamp buffer ID derived from this buffer ID. The
                            // stream name is kept for the tooltip.
                            _filterStreamTooltips.Add(stream.GetName());
                            //spike cutout stream
                            var ss = new SampledDataStreamSettings(EnStreamType.DETECTION_RESULT_CUTOUTS, EnStreamSpecificType.DETECTION_RESULT_CUTOUTS, "Detection Result Cutouts", true) { StreamID = { Guid = McdGuidManager.GetGuidForStream(EnStreamType.DETECTION_RESULT_CUTOUTS, EnStreamSpecificType.DETECTION_RESULT_CUTOUTS, bufferId) } };
                            InstrumentIdentifier mcCardIdentifier = new InstrumentIdentifier(Int32.Parse(bufferId.Substring(bufferId.Length - 4, 4)));
                            ss.StreamID.SetSourceInstrument(mcCardIdentifier);
                            ss.InfoStream = new InfoStreamSegment();
                            streamReference[ss.StreamID.Guid] = stream;

                            //spike cutout timestamp stream

                            var ts = new StreamSettings(EnStreamType.TIMESTAMPS, EnStreamSpecificType.TIMESTAMPS, "Timestamps", true);

                            //compose timestamp stream GUID

                            ts.StreamID.Guid = McdGuidManager.GetGuidForStream(EnStreamType.TIMESTAMPS, EnStreamSpecificType.TIMESTAMPS, McdGuidManager.GetTimestampBufferIdFromSpikeBufferId(bufferId));
                            mcCardIdentifier = new InstrumentIdentifier(Int32.Parse(bufferId.Substring(bufferId.Length - 4, 4)));
                            ts.StreamID.SetSourceInstrument(mcCardIdentifier);
                            ts.InfoStream = new InfoStreamTimeStamp();
                            // Registering both GUIDs lets SetReaderPosition and the timestamp
                            // readers reach the data through either one.
                            streamReference[ts.StreamID.Guid] = stream;


                            List<int> hardwareIDsOfStream = GetHardwareIDsOfStream(stream);
                            int meaNumber = layout.GetMeaNumber((ushort)hardwareIDsOfStream[0]);
                            List<int> electrodeChannelHWIDsForMea = new List<int>(layout.GetElectrodeChannelHWIDsForMea(meaNumber));

                            // Both streams get identical channel state maps and share the
                            // electrode layout, so the entity IDs assigned in
                            // PrepareCutoutStreamSettings line up between them.
                            ss.ChannelStateMap = new ChannelStateMap();
                            ss.ChannelStateMap.GenerateMapFromHwIDs(electrodeChannelHWIDsForMea, hardwareIDsOfStream);
                            ts.ChannelStateMap = new ChannelStateMap();
                            ts.ChannelStateMap.GenerateMapFromHwIDs(electrodeChannelHWIDsForMea, hardwareIDsOfStream);

                            ss.MeaLayout = mealayout;
                            ts.MeaLayout = mealayout;

                            ss.PhysicalUnitInfoHandler = new PhysicalUnitInfoHandler();
                            ss.PhysicalUnitInfoHandler.SetSampleRate((decimal)stream.GetSampleRate());
                            double unitsPerAD = stream.GetUnitsPerAD();
                            ss.PhysicalUnitInfoHandler.SetConversionFactorMcd((decimal)(unitsPerAD * 1e12));
                            ss.PhysicalUnitInfoHandler.Unit = "Volt";
                            ss.PhysicalUnitInfoHandler.Exponent = -12;
                            ss.PhysicalUnitInfoHandler.AdcZero = stream.GetADZero();
                            ss.PhysicalUnitInfoHandler.NumberOfAdcBits = stream.GetADBits();
                            // PrepareCutoutStreamSettings must run first: besides the entities, it
                            // registers channelNrMapForEachSegment and the pairing of timestamp
                            // and segment streams, which the recording calls and every later read
                            // depend on.
                            PrepareCutoutStreamSettings(ss, ts, bufferId);
                            CreateCutoutStreamRecordings(ss, recordingHeader);
                            CreateTimestampStreamRecordings(ts, recordingHeader);

                            _sspFromMcd.AllSettings.Add(ss);
                            _sspFromMcd.AllSettings.Add(ts);

                            mcdInfo.SpikeCutoutData = true;

                            // Maps each channel's ID, the channel number carried by spike events,
                            // to its hardware ID; OpenSpikeCutoutChunksWithEvents and
                            // MoveToNextEventWithSameChannel compare events through this map. Add
                            // throws if a stream GUID or channel ID repeats.
                            this.spikeChannelHardwareIDs.Add(ss.StreamID.Guid, new Dictionary<int, int>());

                            for (short i = 0; i < stream.GetChannelCount(); i++)
                            {
                                CMC_ChannelNet channel = stream.GetChannel(i);
                                int hardwareId = channel.GetHWID();
                                int channelNr = channel.GetID();

                                spikeChannelHardwareIDs[ss.StreamID.Guid].Add(channelNr, hardwareId);

                            }

                            if (!loadingFileList)
                            {
                                // On a full open each segment index is counted by rewinding the
                                // stream and reading spikes until null or a segment marked Last.
                                // The timestamp stream gets the same count, since both describe
                                // the same events. Example: three spikes on the hardware ID of
                                // segment 0 give size 3 under key 0 in both streams.
                                foreach (var keyValuePair in channelNrMapForEachSegment[ss.StreamID.Guid])
                                {
                                    SetReaderPosition(0, ss.StreamID.Guid, keyValuePair.Key);
                                    DataSegment<int> dataSegment;
                                    long numOfSegments = 0;
                                    do
                                    {
                                        dataSegment = ReadNextSegment<int>(ss.StreamID.Guid, keyValuePair.Key, 0);
                                        if (dataSegment != null)
                                        {
                                            numOfSegments++;
                                        }

                                    } while (dataSegment != null && !dataSegment.Last);

                                    recordingHeader.SetSize(ss.StreamID.Guid, keyValuePair.Key, numOfSegments);
                                    recordingHeader.SetSize(ts.StreamID.Guid, keyValuePair.Key, numOfSegments);
                                }
                            }
                        }
                        else if (bufferPrefix == McdGuidManager.EVENT_STREAM_PREFIX)
                        {
                            // Event buffers are split by the sub type of the first channel. The
                            // decorated name of channel 0 is passed on as the event label and can
                            // override the sub type in PrepareDigitalEventStreamSettings, so the
                            // stream needs at least one channel.
                            List<int> hardwareIDsOfStream = GetHardwareIDsOfStream(stream);
                            MeaSubTypeNet subType = layout.GetMeaSubType((ushort)hardwareIDsOfStream[0]);

                            int channelCount = stream.GetChannelCount();
                            string eventLabelFromChannelName = stream.GetChannel(0).GetDecoratedName();

                            if (subType == MeaSubTypeNet.ELECTRODE_MEA_STIM_TRIGGER_OUT)
                            {
                                // Electrode trigger-out events use the MEA's electrode channels
                                // and share the loaded electrode layout.
                                StreamSettings eventStream = new StreamSettings(EnStreamType.TRIGGER_OUT, EnStreamSpecificType.TRIGGER_OUT_ELECTRODES, "Trigger Events", false) { StreamID = { Guid = McdGuidManager.GetGuidForStream(EnStreamType.TRIGGER_OUT, EnStreamSpecificType.TRIGGER_OUT_ELECTRODES, bufferId) } };
                                InstrumentIdentifier mcCardIdentifier = new InstrumentIdentifier(Int32.Parse(bufferId.Substring(bufferId.Length - 4, 4)));
                                eventStream.StreamID.SetSourceInstrument(mcCardIdentifier);
                                eventStream.InfoStream = new InfoStreamEvent();
                                streamReference[eventStream.StreamID.Guid] = stream;
                                int meaNumber = layout.GetMeaNumber((ushort)hardwareIDsOfStream[0]);
                                List<int> electrodeChannelHWIDsForMea = new List<int>(layout.GetElectrodeChannelHWIDsForMea(meaNumber));
                                eventStream.ChannelStateMap = new ChannelStateMap();
                                eventStream.ChannelStateMap.GenerateMapFromHwIDs(electrodeChannelHWIDsForMea, hardwareIDsOfStream);
                                eventStream.MeaLayout = mealayout;

                                PrepareDigitalEventStreamSettings(eventStream, bufferId, subType, eventLabelFromChannelName);
                                ConvertEventStreamToBmcdStreamEntities(eventStream, recordingHeader);

                                _sspFromMcd.AllSettings.Add(eventStream);

                                if (!loadingFileList)
                                {
                                    DetermineEventStreamSizes(eventStream, recordingHeader);
                                }
                            }
                            else if (subType == MeaSubTypeNet.AUX_MEA_STIM_TRIGGER_OUT)
                            {
                                // Auxiliary trigger-out events name the analog channels AUX n, as
                                // the auxiliary sampled branch does.
                                StreamSettings eventStream = new StreamSettings(EnStreamType.TRIGGER_OUT, EnStreamSpecificType.TRIGGER_OUT_AUX, "Trigger Events", false) { StreamID = { Guid = McdGuidManager.GetGuidForStream(EnStreamType.TRIGGER_OUT, EnStreamSpecificType.TRIGGER_OUT_AUX, bufferId) } };
                                InstrumentIdentifier mcCardIdentifier = new InstrumentIdentifier(Int32.Parse(bufferId.Substring(bufferId.Length - 4, 4)));
                                eventStream.StreamID.SetSourceInstrument(mcCardIdentifier);
                                eventStream.InfoStream = new InfoStreamEvent();
                                streamReference[eventStream.StreamID.Guid] = stream;

                                List<int> channelList = new List<int>(layout.GetAnalogChannelHWIDs());

                                eventStream.ChannelStateMap = new ChannelStateMap();
                                eventStream.ChannelStateMap.GenerateMapFromHwIDs(channelList, hardwareIDsOfStream);

                                Dictionary<int, Tuple<bool, string>> channelNames = new Dictionary<int, Tuple<bool, string>>();
                                for (int i = 0; i < channelList.Count; i++)
                                {
                                    var aux = new Tuple<bool, string>(true, "AUX " + (i + 1));
                                    channelNames.Add(channelList[i], aux);
                                }

                                eventStream.MeaLayout = MeaLayout.GetAuxiliaryChannelsLinearLayout(channelNames);
                                PrepareDigitalEventStreamSettings(eventStream, bufferId, subType, eventLabelFromChannelName);
                                ConvertEventStreamToBmcdStreamEntities(eventStream, recordingHeader);

                                _sspFromMcd.AllSettings.Add(eventStream);

                                if (!loadingFileList)
                                {
                                    DetermineEventStreamSizes(eventStream, recordingHeader);
                                }
                            }
                            else if (subType == MeaSubTypeNet.DIGITAL_MEA_STIM_TRIGGER_OUT)
                            {
                                // Digital trigger-out events use the layout's digital channels
                                // with a standard linear layout.
                                StreamSettings eventStream = new StreamSettings(EnStreamType.TRIGGER_OUT, EnStreamSpecificType.TRIGGER_OUT_DIGITAL, "Trigger Events", false) { StreamID = { Guid = McdGuidManager.GetGuidForStream(EnStreamType.TRIGGER_OUT, EnStreamSpecificType.TRIGGER_OUT_DIGITAL, bufferId) } };
                                InstrumentIdentifier mcCardIdentifier = new InstrumentIdentifier(Int32.Parse(bufferId.Substring(bufferId.Length - 4, 4)));
                                eventStream.StreamID.SetSourceInstrument(mcCardIdentifier);
                                eventStream.InfoStream = new InfoStreamEvent();
                                streamReference[eventStream.StreamID.Guid] = stream;

                                List<int> channelList = new List<int>(layout.GetDigitalChannelHWIDs());

                                eventStream.ChannelStateMap = new ChannelStateMap();
                                eventStream.ChannelStateMap.GenerateMapFromHwIDs(channelList, hardwareIDsOfStream);

                                eventStream.MeaLayout = MeaLayout.GetStandardValidLinearLayout(channelList, "ch", "Bit", 8);

                                PrepareDigitalEventStreamSettings(eventStream, bufferId, subType, eventLabelFromChannelName);
                                ConvertEventStreamToBmcdStreamEntities(eventStream, recordingHeader);

                                _sspFromMcd.AllSettings.Add(eventStream);

                                if (!loadingFileList)
                                {
                                    DetermineEventStreamSizes(eventStream, recordingHeader);
                                }
                            }

                            // Set for every event buffer, whatever its sub type.
                            mcdInfo.HasTriggerEvents = true;
                        }
                    }
                }
                else
                {
                    // Without a layout only the derived name is reported; mealayout stays null, so
                    // the file header call below returns a failure.
                    mcdInfo.MeaName = meaTypeFromLsbNetFile;
                }

                // Joins the segment stream names with line breaks; for example A and B give A, a
                // newline, then B.
                mcdInfo.SpikeCutoutToolTip = string.Empty;
                for (int i = 0; i < _filterStreamTooltips.Count; i++)
                {
                    if (i == 0)
                    {
                        mcdInfo.SpikeCutoutToolTip += _filterStreamTooltips[i];
                    }
                    else
                    {
                        mcdInfo.SpikeCutoutToolTip = mcdInfo.SpikeCutoutToolTip + Environment.NewLine + _filterStreamTooltips[i];
                    }
                }

                // Assigned before the report check so callers see the file info even when a size
                // check failed.
                mcdFileInfo = mcdInfo;

                if (reportString != string.Empty)
                {
                    return ResultTuple.CreateFailTuple(reportString);
                }

                // A new header object is created before CreateFileHeader, which reads FileHdr back
                // and fills it; its result, possibly the no-MEA failure, is the method's result.
                this.FileHdr = new FileHeader();
                return CreateFileHeader(mealayout, mcTimeStampStart.GetLocalDateTime(), mcTimeStampStart.GetLocalDateTimeTicks(), mcdInfo.SwVersion);
            }
            // Reached only when the file could not be opened.
            mcdFileInfo = null;
            return ResultTuple.CreateFailTuple("No valid MCD files selected!");
        }

        /// <summary>
        /// Counts events per event index by rewinding the stream and calling ReadNextEvent until it
        /// returns null or an event marked Last, then stores the count under that index. The stream
        /// GUID must already be in eventHardwareIDs, which PrepareDigitalEventStreamSettings sets
        /// up for each stream it prepares.
        /// </summary>
        private void DetermineEventStreamSizes(StreamSettings streamSettings, RecordingHeader recordingHeader)
        {
            foreach (KeyValuePair<int, int> eventChannel in eventHardwareIDs[streamSettings.StreamID.Guid])
            {
                SetReaderPosition(0, streamSettings.StreamID.Guid, eventChannel.Key);

                long numOfEvents = 0;
                DataEvent<int> dataEvent;
                do
                {
                    dataEvent = ReadNextEvent<int>(streamSettings.StreamID.Guid, eventChannel.Key, 0);
                    if (dataEvent != null)
                    {
                        numOfEvents++;
                    }

                } while (dataEvent != null && !dataEvent.Last);

                recordingHeader.SetSize(streamSettings.StreamID.Guid, eventChannel.Key, numOfEvents);
            }

        }

        /// <summary>
        /// Counts samples per channel by walking every chunk: the chunk size is halved into a count
        /// of 16-bit values, as QueryChunk does, then divided by the channel count. Example: a size
        /// of 4096 with 32 channels gives 2048 values and 64 samples per channel; a size of 130
        /// with 4 channels gives 65 values and 16 samples, integer division dropping the remainder.
        /// The total is stored for each hardware ID, and a stream with no first chunk fails with a
        /// message naming the stream.
        /// </summary>
        private ResultTuple DetermineAnalogStreamSizes(List<int> hardwareIdsOfAnalogStream, 
            SampledDataStreamSettings streamSettings, 
            RecordingHeader recordingHeader)
        {
            long numOfSamples = 0;
            CMC_ChunkNet chunk = streamReference[streamSettings.StreamID.Guid].GetFirstChunk();
            if (chunk.IsNull())
            {
                return ResultTuple.CreateFailTuple("Number of Analog Samples can not be determined. Stream ID: " +
                                                   streamSettings.StreamID.Name);
            }
            while (!chunk.IsNull())
            {
                int numberOfSamples = chunk.GetSize();
                numberOfSamples /= 2;
                numberOfSamples /= hardwareIdsOfAnalogStream.Count;
                numOfSamples += numberOfSamples;
                chunk = streamReference[streamSettings.StreamID.Guid].GetNextChunk(chunk);
            }

            foreach (int hardwareId in hardwareIdsOfAnalogStream)
            {
                recordingHeader.SetSize(streamSettings.StreamID.Guid, hardwareId, numOfSamples);
            }

            return ResultTuple.CreateOkTuple();
        }

        /// <summary>
        /// Fills the FileHeader created by OpenMcdFile from the file's metadata. Recording mode 0
        /// becomes Continuous, 1 becomes Triggered and anything else becomes Bit. The layout ID
        /// prefers the electrode layout in the collected settings, then the global one, then
        /// NO_MEA. A null meaLayout still yields a filled header but a failure result, and the date
        /// fields are set last in either case.
        /// </summary>
        private ResultTuple CreateFileHeader(MeaLayout meaLayout, System.DateTime recordingStart, long recordingStartInTicks, string fileVersion)
        {
            var result = ResultTuple.CreateOkTuple();
            FileHeader fileHeader = FileHdr;
            fileHeader.CheckSum = -1;
            fileHeader.Comment = streamFile.GetComment();
            switch (streamFile.GetRecordingMode())
            {
                case 0:
                    {
                        fileHeader.FileType = "Continuous";
                        break;
                    }
                case 1:
                    {
                        fileHeader.FileType = "Triggered";
                        break;
                    }
                default:
                    {
                        fileHeader.FileType = "Bit";
                        break;
                    }
            }
            fileHeader.FileVersion = (int)streamFile.GetHeaderVersion();
            fileHeader.Guid = System.Guid.Empty;
            fileHeader.Magic = "BMCD";
            if (meaLayout != null)
            {
                fileHeader.MeaName = meaLayout.MeaName;

                if (_sspFromMcd.GetElectrodeMeaLayout() == null)
                {
                    var globalMeaLayout = _sspFromMcd.GetGlobalMeaLayout();
                    if (globalMeaLayout != null)
                    {
                        fileHeader.MeaLayout = globalMeaLayout.MeaID;
                    }
                    else
                    {
                        fileHeader.MeaLayout = "NO_MEA";
                    }
                }
                else
                {
                    fileHeader.MeaLayout = _sspFromMcd.GetElectrodeMeaLayout().MeaID;
                }
            }
            else
            {
                result = ResultTuple.CreateFailTuple("No MEA name available.");
            }

            fileHeader.ProgramName = "BMCD";
            fileHeader.ProgramVersion = fileVersion;

            this.FileHdr = fileHeader;
            this.FileHdr.Date = recordingStart;
            this.FileHdr.DateTicks = recordingStartInTicks;

            return result;
        }

        /// <summary>
        /// Translates the MEA name stored in the file into the base name of a .meatype file. Some
        /// names change, such as MEA16_500iR_TiTiN to MEA_16_500iR, while others pass through
        /// unchanged. Every unlisted name becomes NO_MEA, which makes OpenMcdFile skip stream
        /// parsing.
        /// </summary>
        private string ConvertMeaLayoutString(string name)
        {
            string result;

            switch (name)
            {
                case "MEA16_500iR_TiTiN":
                    result = "MEA_16_500iR";
                    break;
                case "MEA_30_30iR_TiTiN":
                    result = "MEA_30_30iR";
                    break;
                case "MEA_60_30iR_TiTiN":
                    result = "MEA_60_30iR_TiTiN";
                    break;
                case "MEA_120_30iR_TiTiN":
                    result = "MEA_120_30iR_TiTiN";
                    break;
                case "MEA_256_30iR_Ti":
                    result = "MEA_256_30iR_Ti";
                    break;
                case "MEA_256_12iR_Ti":
                    result = "MEA_256_12iR_Ti";
                    break;
                case "MEA_256_8iR_Ti":
                    result = "MEA_256_8iR_Ti";
                    break;
                case "MEA_256_8iR_Pt":
                    result = "MEA_256_8iR_Pt";
                    break;
                case "NoMEA10x10_200iR_Au":
                    result = "MCGO_8x8_200iR";
                    break;
                case "MEA60_30iR":
                    result = "MEA60_30iR";
                    break;
                case "MEA30_30iR":
                    result = "MEA30_30iR";
                    break;
                case "MEA15_30iR":
                    result = "MEA15_30iR";
                    break;
                case "MEA12_30iR":
                    result = "MEA12_30iR";
                    break;
                case "MEA6_30iR":
                    result = "MEA6_30iR";
                    break;
                case "MEA4_30iR":
                    result = "MEA4_30iR";
                    break;
                default:
                    result = "NO_MEA";
                    break;
            }

            return result;
        }

        /// <summary>
        /// Hands out the settings object built by the last OpenMcdFile itself, so changes made by
        /// the caller are visible here as well; before any open it is null.
        /// </summary>
        public void GetStreamSettings(out StreamSettingsPersistent ssp)
        {
            ssp = _sspFromMcd;
        }

        /// <summary>
        /// Returns hardware IDs in channel index order; this order gives each channel's position
        /// inside a chunk's interleaved data, which the readers find with IndexOf.
        /// </summary>
        private List<int> GetHardwareIDsOfStream(CMC_StreamNet stream)
        {
            List<int> result = new List<int>();
            short channels = (short)stream.GetChannelCount();
            for (short i = 0; i < channels; i++)
            {
                CMC_ChannelNet channelNet = stream.GetChannel(i);
                result.Add(channelNet.GetHWID());
            }
            return result;
        }

        /// <summary>
        /// Appends the .meatype extension to the layout name inside the given directory.
        /// </summary>
        private static string ConfigFilePath(string configFilePath, string meaTypeFromLsbNetFile)
        {
            return Path.Combine(configFilePath, meaTypeFromLsbNetFile + ".meatype");
        }

        /// <summary>
        /// Describes a sampled stream for the recording header: the label is the buffer ID, the
        /// type is analog, and the analog sub type follows the stream type. Spike cutout streams
        /// built with electrode or auxiliary stream types therefore get COMMON or AUX. Entities are
        /// rebuilt from scratch with one InfoChannel per selected channel, in the state map's
        /// order.
        /// </summary>
        private void PrepareCmcStreamSettings(SampledDataStreamSettings streamSettings, string label)
        {
            InfoStreamBase infoStream = streamSettings.InfoStream;
            infoStream.Label = label;
            infoStream.Stream = streamSettings.StreamID.Guid;
            infoStream.SourceStream = Guid.Empty;
            infoStream.StreamType = enStreamType.ANALOG;

            switch(streamSettings.StreamID.StreamType)
            {
                case EnStreamType.ELECTRODE_RAW_DATA:
                    ((InfoStreamAnalog)streamSettings.InfoStream).DataSubType = enAnalogSubType.COMMON;
                    break;
                case EnStreamType.AUX_RAW_DATA:
                    ((InfoStreamAnalog)streamSettings.InfoStream).DataSubType = enAnalogSubType.AUX;
                    break;
                case EnStreamType.DIGITAL_DATA:
                    ((InfoStreamAnalog)streamSettings.InfoStream).DataSubType = enAnalogSubType.DIGITAL;
                    break;
                default:
                    break;
            }

            ((InfoStreamAnalog)streamSettings.InfoStream).Entities.Clear();
            foreach (KeyValuePair<int, ChannelStateMap.EnChannelState> keyValuePair in streamSettings.ChannelStateMap.ChannelIDs)
            {
                if (keyValuePair.Value == ChannelStateMap.EnChannelState.SELECTED)
                {
                    InfoChannel infoChannel = PrepareInfoChannel(streamSettings, keyValuePair);
                    ((InfoStreamAnalog)streamSettings.InfoStream).Entities.Add(infoChannel);
                }
            }
        }

        /// <summary>
        /// Builds one channel description from the unit handler and the layout. Tick is
        /// microseconds per sample, so 1,000,000 / 25,000 Hz gives 40. Without a unit handler the
        /// channel is marked digital, with zero scaling and ADC bits of -1. Filter fields are set
        /// to -1 or empty, and the raw type is INT32 because the readers return zero-corrected
        /// ints.
        /// </summary>
        private static InfoChannel PrepareInfoChannel(SampledDataStreamSettings streamSettings, KeyValuePair<int, ChannelStateMap.EnChannelState> cH)
        {
            InfoChannel infoChannel = new InfoChannel();
            infoChannel.ID = cH.Key;
            PhysicalUnitInfoHandler pUInfo = streamSettings.PhysicalUnitInfoHandler;
            if (pUInfo != null)
            {
                // The cast truncates the factor to a whole number, for example 100000.7 becomes
                // 100000.
                infoChannel.ConversionFactor = (long)streamSettings.PhysicalUnitInfoHandler.GetConversionFactor();
                infoChannel.ADCBits = streamSettings.PhysicalUnitInfoHandler.NumberOfAdcBits;
                infoChannel.ADZero = streamSettings.PhysicalUnitInfoHandler.AdcZero;
                infoChannel.ADZero = 0;
                infoChannel.Tick = (long)(1000000 / streamSettings.PhysicalUnitInfoHandler.GetSampleRate());
                infoChannel.Unit.Exponent = streamSettings.PhysicalUnitInfoHandler.Exponent;
                if (streamSettings.PhysicalUnitInfoHandler.Unit == "Volt")
                {
                    infoChannel.Unit.Type = enUnit.V;
                }
                else if (streamSettings.PhysicalUnitInfoHandler.Unit == "Bit")
                {
                    infoChannel.Unit.Type = enUnit.digital;
                }
            }
            else
            {
                infoChannel.ConversionFactor = 0;
                infoChannel.Tick = 0;
                infoChannel.Unit.Exponent = 0;
                infoChannel.Unit.Type = enUnit.digital;
                infoChannel.ADZero = 0;
                infoChannel.ADCBits = -1;
            }
            infoChannel.HighPassFilterCutOffFrequency = -1;
            infoChannel.HighPassFilterOrder = -1;
            infoChannel.HighPassFilterType = string.Empty;
            infoChannel.Label = string.Empty;

            // The group ID is the array that holds this hardware ID; if the layout answers -1 for
            // the electrode the label stays empty, otherwise the electrode's name becomes the
            // label.
            infoChannel.GroupID = streamSettings.MeaLayout.GetArrayFromHardwareID(cH.Key);
            int electrodeIDForChannel = streamSettings.MeaLayout.GetElectrodeIDForArray(infoChannel.GroupID, cH.Key);
            if (electrodeIDForChannel == -1)
            {
                //There seems to be a channel that is not in the MEA Layout handled by MEA Configurations.
                infoChannel.Label = string.Empty;
            }
            else
            {
                MeaElectrode electrode = streamSettings.MeaLayout.GetElectrodeFromId(electrodeIDForChannel, 0);
                infoChannel.Label = electrode.Name;
            }
            infoChannel.LowPassFilterCutOffFrequency = -1;
            infoChannel.LowPassFilterOrder = -1;

            infoChannel.LowPassFilterType = string.Empty;
            infoChannel.RawDataType = enRawDataType.INT32;
            return infoChannel;
        }

        /// <summary>
        /// Fills the segment and timestamp stream descriptions in two passes over the selected
        /// channels, numbering both passes 0, 1, 2 and so on in state map order, so entity IDs
        /// match between the streams. The segment pass also records segment ID to hardware ID; for
        /// example, selected hardware IDs 5, 9 and 12 give {0: 5, 1: 9, 2: 12}. The pairing and the
        /// empty map are registered before the null check, so reads can resolve them even when no
        /// entities are built. Add throws if the segment GUID was already prepared.
        /// </summary>
        private void PrepareCutoutStreamSettings(SampledDataStreamSettings stream, StreamSettings timestampStream, string label)
        {
            ((InfoStreamSegment)stream.InfoStream).Entities.Clear();

            timestampStream.InfoStream.Label = label;
            timestampStream.InfoStream.Stream = timestampStream.StreamID.Guid;
            timestampStream.InfoStream.SourceStream = Guid.Empty;
            timestampStream.InfoStream.StreamType = enStreamType.TIMESTAMPS;
            ((InfoStreamTimeStamp)timestampStream.InfoStream).DataSubType = enTimeStampSubType.SPIKE_CUTOUT;
            stream.InfoStream.Label = label;
            stream.InfoStream.Stream = stream.StreamID.Guid;
            stream.InfoStream.SourceStream = Guid.Empty;
            stream.InfoStream.StreamType = enStreamType.SEGMENTS;
            ((InfoStreamSegment)stream.InfoStream).DataSubType = enSegmentSubType.SPIKES;

            streamReferenceForTimestamps[timestampStream.InfoStream.Stream] = stream.InfoStream.Stream;
            channelNrMapForEachSegment.Add(stream.InfoStream.Stream, new Dictionary<int, int>());

            if (stream.ChannelStateMap != null && stream.MeaLayout != null)
            {
                int tempCounter = 0;

                foreach (KeyValuePair<int, ChannelStateMap.EnChannelState> cH in timestampStream.ChannelStateMap.ChannelIDs)
                {
                    if (cH.Value == ChannelStateMap.EnChannelState.SELECTED)
                    {
                        //create infotimestamp stream
                        InfoTimeStamp infoTimeStamp = new InfoTimeStamp();
                        infoTimeStamp.ID = tempCounter;
                        infoTimeStamp.GroupID = timestampStream.MeaLayout.GetArrayFromHardwareID(cH.Key);

                        InfoChannel infoChannel = PrepareInfoChannel(stream, cH);
                        infoTimeStamp.SourceChannels[cH.Key] = infoChannel;
                        infoTimeStamp.Label = infoChannel.Label;

                        ((InfoStreamTimeStamp)timestampStream.InfoStream).Entities.Add(infoTimeStamp);

                        tempCounter++;
                    }
                }

                tempCounter = 0;

                // The pre- and post-trigger intervals come from the stream's spike info and are
                // the same for every segment entity of the stream.
                CMC_InfoSpikeNet infoSpike = streamReference[stream.StreamID.Guid].GetInfoSpike();

                foreach (KeyValuePair<int, ChannelStateMap.EnChannelState> cH in stream.ChannelStateMap.ChannelIDs)
                {
                    if (cH.Value == ChannelStateMap.EnChannelState.SELECTED)
                    {
                        InfoSegment infoSegment = new InfoSegment
                        {
                            PostInterval = (long) infoSpike.GetPostTrigger_us(),
                            PreInterval = (long) infoSpike.GetPreTrigger_us()
                        };

                        infoSegment.ID = tempCounter;
                        infoSegment.GroupID = stream.MeaLayout.GetArrayFromHardwareID(cH.Key);
                        infoSegment.SegmentType = enSegmentType.SPIKE;
                        InfoChannel infoChannel = PrepareInfoChannel(stream, cH);
                        infoSegment.Label = infoChannel.Label;
                        infoSegment.SourceChannels[cH.Key] = infoChannel;

                        ((InfoStreamSegment) stream.InfoStream).Entities.Add(infoSegment);
                        channelNrMapForEachSegment[stream.InfoStream.Stream].Add(tempCounter, cH.Key);

                        tempCounter++;
                    }
                }
            }
        }

        /// <summary>
        /// Describes an event stream and records event index to hardware ID; the label parameter
        /// receives the buffer ID. The sub type is decided by the event label first: the trigger
        /// stream name gives TRIGGER_IN and the stimulus event name gives STIMULUS. Otherwise
        /// digital trigger out gives TRIGGER_OUT and every other sub type gives STIMULATION. Event
        /// IDs count 0, 1, 2 over the selected channels, and each event carries one source
        /// InfoChannel labelled with the event label.
        /// </summary>
        private void PrepareDigitalEventStreamSettings(StreamSettings streamSettings,
            string label, MeaSubTypeNet streamSubType,
            string eventLabel)
        {
            ((InfoStreamEvent)streamSettings.InfoStream).Entities.Clear();
            streamSettings.InfoStream.Label = label;
            streamSettings.InfoStream.Stream = streamSettings.StreamID.Guid;
            streamSettings.InfoStream.SourceStream = Guid.Empty;
            streamSettings.InfoStream.StreamType = enStreamType.EVENTS;

            enEventSubType dataSubType;
            if (eventLabel == McdGuidManager.TriggerStreamName)
            {
                dataSubType = enEventSubType.TRIGGER_IN;
            }
            else if (eventLabel == StreamSettingsPersistent.STIMULUS_EVENT_NAME)
            {
                dataSubType = enEventSubType.STIMULUS;
            }
            else
            {
                switch (streamSubType)
                {
                    case MeaSubTypeNet.ELECTRODE_MEA_STIM_TRIGGER_OUT:
                        {
                            dataSubType = enEventSubType.STIMULATION;
                            break;
                        }
                    case MeaSubTypeNet.AUX_MEA_STIM_TRIGGER_OUT:
                        {
                            dataSubType = enEventSubType.STIMULATION;
                            break;
                        }
                    case MeaSubTypeNet.DIGITAL_MEA_STIM_TRIGGER_OUT:
                        {
                            dataSubType = enEventSubType.TRIGGER_OUT;
                            break;
                        }
                    default:
                        {
                            dataSubType = enEventSubType.STIMULATION;
                            break;
                        }
                }
            }
            ((InfoStreamEvent)streamSettings.InfoStream).DataSubType = dataSubType;

            // Registered before the null check so DetermineEventStreamSizes and ReadNextEvent find
            // the map even when it stays empty; Add throws if the GUID was already prepared.
            this.eventHardwareIDs.Add(streamSettings.InfoStream.Stream, new Dictionary<int, int>());

            if (streamSettings.ChannelStateMap != null && streamSettings.MeaLayout != null)
            {
                int realChannelIndex = 0;

                foreach (KeyValuePair<int, ChannelStateMap.EnChannelState> cH in streamSettings.ChannelStateMap.ChannelIDs)
                {
                    if (cH.Value == ChannelStateMap.EnChannelState.SELECTED)
                    {
                        InfoEvent infoEvent = new InfoEvent();
                        infoEvent.Label = string.Empty;
                        infoEvent.ID = realChannelIndex;
                        infoEvent.GroupID = streamSettings.MeaLayout.GetArrayFromHardwareID(cH.Key);
                        InfoChannel infoChannel = new InfoChannel();
                        infoChannel.ID = cH.Key;
                        infoChannel.Label = eventLabel;
                        infoEvent.SourceChannels[cH.Key] = infoChannel;
                        ((InfoStreamEvent)streamSettings.InfoStream).Entities.Add(infoEvent);
                        eventHardwareIDs[streamSettings.InfoStream.Stream].Add(realChannelIndex, cH.Key);
                        realChannelIndex++;
                    }
                }
            }
        }

        /// <summary>
        /// Clears the identifying fields of the single recording header before any stream is added.
        /// </summary>
        private void ResetRecordingHeader(RecordingHeader recordingHeader)
        {
            recordingHeader.RecordingID = 0;
            recordingHeader.RecordingType = string.Empty;
            recordingHeader.TimeStamp = 0;
            recordingHeader.Duration = 0;
            recordingHeader.Label = string.Empty;
            recordingHeader.Comment = string.Empty;
        }

        /// <summary>
        /// Adds the stream to the header with a sub type derived from its stream types, then one
        /// channel per selected hardware ID, taken from the InfoStream entities that
        /// PrepareCmcStreamSettings must already have built.
        /// </summary>
        private void CreateAnalogStreamRecording(StreamSettings ss, List<int> hardwareIDsOfStream, RecordingHeader recordingHeader)
        {
            enAnalogSubType subType = GetMappedSubTypeForStreamType(ss.StreamID.StreamType, ss.StreamID.SpecificType);

            recordingHeader.AddAnalogStream(ss.StreamID.Guid,
                ss.InfoStream.SourceStream, subType,
                ss.InfoStream.Label);

            foreach (var i in hardwareIDsOfStream)
            {
                ChannelStateMap.EnChannelState cHS = ss.ChannelStateMap.ChannelIDs[i];
                if (cHS == ChannelStateMap.EnChannelState.SELECTED)
                {
                    InfoChannel infoChannel = ((InfoStreamAnalog)ss.InfoStream).Entities.GetItem(i);
                    recordingHeader.AddAnalogStreamChannel(ss.StreamID.Guid, infoChannel);
                }
            }
        }

        /// <summary>
        /// Adds the segment stream, then its entities array by array, using the layout's array
        /// count and the entities returned for each array index.
        /// </summary>
        private void CreateCutoutStreamRecordings(StreamSettings ss, RecordingHeader recordingHeader)
        {
            recordingHeader.AddSegmentStream(ss.StreamID.Guid, ss.InfoStream.SourceStream, enSegmentSubType.SPIKES, ss.InfoStream.Label);
            for (int i = 0; i < ss.MeaLayout.GetNumberOfArrays(); i++)
            {
                foreach (InfoSegment item in ((InfoStreamSegment)ss.InfoStream).Entities.GetItems(i))
                {
                    recordingHeader.AddSegmentStreamEntity(ss.StreamID.Guid, item);
                }
            }
        }

        /// <summary>
        /// Same pattern for the timestamp stream, with the spike cutout sub type.
        /// </summary>
        private void CreateTimestampStreamRecordings(StreamSettings ts, RecordingHeader recordingHeaderBase)
        {
            recordingHeaderBase.AddTimeStampStream(ts.StreamID.Guid, ts.InfoStream.SourceStream, enTimeStampSubType.SPIKE_CUTOUT, ts.InfoStream.Label);
            for (int i = 0; i < ts.MeaLayout.GetNumberOfArrays(); i++)
            {
                foreach (InfoTimeStamp item in ((InfoStreamTimeStamp)ts.InfoStream).Entities.GetItems(i))
                {
                    recordingHeaderBase.AddTimeStampStreamEntity(ts.StreamID.Guid, item);
                }
            }
        }

        /// <summary>
        /// Adds an event stream with the sub type already chosen in
        /// PrepareDigitalEventStreamSettings, then its entities array by array.
        /// </summary>
        private void ConvertEventStreamToBmcdStreamEntities(StreamSettings streamSettings, RecordingHeader recordingHeaderBase)
        {
            enEventSubType dataSubType = ((InfoStreamEvent)streamSettings.InfoStream).DataSubType;
            recordingHeaderBase.AddEventStream(streamSettings.StreamID.Guid, streamSettings.InfoStream.SourceStream, dataSubType, streamSettings.InfoStream.Label);
            for (int i = 0; i < streamSettings.MeaLayout.GetNumberOfArrays(); i++)
            {
                foreach (InfoEvent item in ((InfoStreamEvent)streamSettings.InfoStream).Entities.GetItems(i))
                {
                    recordingHeaderBase.AddEventStreamEntity(streamSettings.StreamID.Guid, item);
                }
            }
        }

        /// <summary>
        /// Maps specific stream types to analog sub types. The stream type only matters for spike
        /// cutouts, where electrode gives COMMON and auxiliary gives AUX, and every other
        /// combination stays COMMON.
        /// </summary>
        private enAnalogSubType GetMappedSubTypeForStreamType(EnStreamType streamType, EnStreamSpecificType specificType)
        {
            enAnalogSubType result = enAnalogSubType.COMMON;
            switch (specificType)
            {
                case EnStreamSpecificType.ELECTRODE_RAW_DATA:
                    {
                        result = enAnalogSubType.COMMON;
                        break;
                    }
                case EnStreamSpecificType.AUX_RAW_DATA:
                    {
                        result = enAnalogSubType.AUX;
                        break;
                    }
                case EnStreamSpecificType.DIGITAL_DATA:
                    {
                        result = enAnalogSubType.DIGITAL;
                        break;
                    }
                case EnStreamSpecificType.SPIKECUTOUTS:
                    {
                        if (streamType == EnStreamType.ELECTRODE_RAW_DATA)
                        {
                            result = enAnalogSubType.COMMON;
                        }
                        else if (streamType == EnStreamType.AUX_RAW_DATA)
                        {
                            result = enAnalogSubType.AUX;
                        }
                        break;
                    }
                default:
                    {
                        break;
                    }
            }
            return result;
        }

        /// <summary>
        /// Files are opened through OpenMcdFile only; the generic open and close members and file
        /// info always throw.
        /// </summary>
        public void FileClose()
        {
            throw new NotSupportedException();
        }

        public void FileOpen(string fileName)
        {
            throw new NotSupportedException();
        }

        public InfoFile GetFileInfo(string fileName)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Resets the Reader Position to 0.
        /// </summary>
        /// <param name="recording">Not relevant.</param>
        /// <param name="stream"></param>
        /// <returns></returns>
        public bool SetReaderPosition(int recording, Guid stream)
        {
            // An id of -1 rewinds every bit position when the stream is the spike-name GUID; for
            // other streams the id does not change what is reset.
            return SetReaderPosition(recording, stream, -1);
        }

        /// <summary>
        /// Resets the position of a Stream to its beginning.
        /// </summary>
        /// <param name="recording">Must be 0.</param>
        /// <param name="stream"></param>
        /// <param name="id"></param>
        /// <returns></returns>
        public bool SetReaderPosition(int recording, Guid stream, int id )
        {
            // Rewinds a stream so the next sequential read starts at its first chunk, event or
            // spike. Only recording 0 is accepted, and a GUID found in none of the header's stream
            // collections throws ArgumentException. For analog streams every channel flag is set
            // to read, so NextBufferAvailable is true and the next ReadNextAnalog loads the first
            // chunk. The spike-name GUID uses bits 0 to 15 as channels and also rewinds its edge
            // lists.
            Guid spikeGuid;
            bool success = McdGuidManager.McdGuids.TryGetValue(McdGuidManager.SpikeStreamName, out spikeGuid);

            if (recording == 0)
            {
                // Reading RecordingHdr[0] requires a prior OpenMcdFile.
                if (this.RecordingHdr[0].AnalogStreams.ContainsKey(stream) || stream == spikeGuid)
                {
                    this.resetReader[stream] = true;
                    this.channelHasBeenRead[stream] = new Dictionary<int, bool>();

                    List<int> params_id;
                    if (stream == spikeGuid)
                    {
                        // Sixteen channels match the sixteen bits decoded by extractDigitalEvents.
                        params_id = Enumerable.Range(0, 16).ToList();
                        if (id == -1)
                        {
                            foreach (var i in params_id)
                            {
                                eventPositions[i] = 0;
                            }
                        }
                        else
                        {
                            eventPositions[id] = 0;
                        }
                    }
                    else
                    {
                        params_id = this.GetHardwareIDsOfStream(this.streamReference[stream]);
                    }
                    foreach (int paramsId in params_id)
                    {
                        this.channelHasBeenRead[stream][paramsId] = true;
                    }

                    return true;
                }
                else if (this.RecordingHdr[0].SegmentStreams.ContainsKey(stream))
                {
                    this.resetReader[stream] = true;
                    return true;
                }
                else if (this.RecordingHdr[0].TimeStampStreams.ContainsKey(stream) && this.streamReferenceForTimestamps.ContainsKey(stream))
                {
                    // The timestamp stream owns no cursor; the flag is set on the segment stream
                    // it was paired with.
                    this.resetReader[this.streamReferenceForTimestamps[stream]] = true;
                    return true;
                }
                else if (this.RecordingHdr[0].EventStreams.ContainsKey(stream))
                {
                    this.resetReader[stream] = true;
                    return true;
                }
            }
            throw new ArgumentException();
        }

        /// <summary>
        /// The time stamp is ignored; this always rewinds to the beginning.
        /// </summary>
        public bool SetReaderPosition(int recording, Guid stream, int id, long timeStamp)
        {
            return SetReaderPosition(recording, stream, id);
        }

        /// <summary>
        /// Rewinds the stream once per channel ID and returns false if any ID is not an entity of
        /// the stream in that recording. Because a rewind resets the whole stream, for GUIDs other
        /// than the spike-name one the outcome equals a single rewind. A recording other than 0
        /// makes the header lookup throw.
        /// </summary>
        public bool SetReaderPosition(int recording, Guid stream, List<int> channelIDs, long timeStamp)
        {
            bool success = true;
            foreach (var channelID in channelIDs)
            {
                if (!this.RecordingHdr[recording].ContainsEntity(stream, channelID))
                {
                    success = false;
                }
                else
                {
                    if (!SetReaderPosition(recording, stream, channelID, timeStamp))
                    {
                        success = false;
                    }
                }
            }
            return success;
        }

        /// <summary>
        /// Positioning by time, in either direction, is not supported.
        /// </summary>
        public bool SetReaderPosition(int recording, Guid stream, int id, long timeStamp, bool forward)
        {
            throw new NotSupportedException();
        }

        public bool SetReaderPosition(int recording, Guid stream, long timeStamp)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Reads the next analog data block of a stream with the selected id.
        /// </summary>
        /// <typeparam name="T">The type of the requested data.</typeparam>
        /// <param name="stream"></param>
        /// <param name="id"></param>
        /// <returns></returns>
        public DataChunk<T> ReadNextAnalog<T>(Guid stream, int id, int typeSize) where T : struct
        {
            // Returns the next block of one channel, in lockstep with the stream's other channels:
            // a new chunk is loaded only after every channel has taken its share of the current
            // one. Example with channels A, B and C after a rewind: reading A loads chunk 1 and
            // clears all flags, B and C then take their parts, and reading A again before C has
            // read throws ArgumentException. The time is the chunk start relative to the recording
            // start, divided by ten, and Last is set once no chunk follows.
            Guid spikeGuid;
            bool success = McdGuidManager.McdGuids.TryGetValue(McdGuidManager.SpikeStreamName, out spikeGuid);
            bool isSpikeStream = stream == spikeGuid;

            if (this.RecordingHdr[0].AnalogStreams.ContainsKey(stream) || isSpikeStream)
            {
                if (typeof(T) == typeof(int))
                {
                    // The spike-name GUID is read with bit numbers 0 to 15 as channel IDs; other
                    // streams use their hardware IDs.
                    List<int> hwIDsOfStream = stream == spikeGuid ? Enumerable.Range(0, 16).ToList() : this.GetHardwareIDsOfStream(this.streamReference[stream]);

                    if (hwIDsOfStream.Contains(id) && (!channelHasBeenRead[stream][id] || NextBufferAvailable(stream)))
                    {
                        // The first read after a rewind fetches the first chunk here.
                        if (this.resetReader[stream])
                        {
                            this.readerPosition_Chunk[stream] = this.streamReference[stream].GetFirstChunk();
                            this.resetReader[stream] = false;
                        }

                        int[] data = null;

                        if (NextBufferAvailable(stream))
                        {
                            this.analogValues[stream] = QueryChunk(this.readerPosition_Chunk[stream], streamReference[stream].GetADZero());
                            CMC_TimeStampNet timeFrom = this.readerPosition_Chunk[stream].GetTimeStampFrom();
                            long timestampTemp = timeFrom.GetLocalDateTimeTicks();
                            timeFrom.Dispose();
                            this.readerPosition_TimeStamp_InTicks[stream] = timestampTemp - this._recordingStartInTicks;
                            // The cursor advances right after the current chunk is decoded, so a
                            // null next chunk marks the returned block as Last.
                            this.readerPosition_Chunk[stream] = this.streamReference[stream].GetNextChunk(this.readerPosition_Chunk[stream]);
                            // The flags are recreated as all false for the freshly loaded chunk;
                            // the requested channel is marked below.
                            this.channelHasBeenRead[stream] = new Dictionary<int, bool>();
                            foreach (int param_id in hwIDsOfStream)
                            {
                                this.channelHasBeenRead[stream][param_id] = false;
                            }
                        }

                        //if the requested channel is in the stream and the channelHasBeenRead is false, perform actual reading operation
                        int positionInChunk = hwIDsOfStream.IndexOf(id);
                        // The channel's samples are every channel-count-th value starting at its
                        // index.
                        data = SplitChunkData(positionInChunk, streamReference[stream].GetChannelCount(), this.analogValues[stream]);
                        this.channelHasBeenRead[stream][id] = true;

                        return new DataChunk<int>(id, readerPosition_TimeStamp_InTicks[stream] / 10, this.readerPosition_Chunk[stream].IsNull(), data) as DataChunk<T>;
                    }
                    throw new System.ArgumentException();
                }
                throw new NotSupportedException();
            }
            throw new ArgumentException();
        }

        /// <summary>
        /// Reads the next analog data block of a stream starting from a selected id.
        /// </summary>
        /// <typeparam name="T">The type of the requested data.</typeparam>
        /// <param name="stream"></param>
        /// <param name="id"></param>
        /// <returns></returns>
        public DataChunk<T> ReadNextAnalogForTheSameID<T>(Guid stream, int id, int typeSize) where T : struct
        {
            // Reads and advances one chunk on every call, without the per-channel flags, so
            // successive calls for one ID walk its data chunk by chunk. Alternating IDs each move
            // the shared cursor; with two alternating IDs, each sees every other chunk. The stream
            // must have been rewound with SetReaderPosition first.
            if (this.RecordingHdr[0].AnalogStreams.ContainsKey(stream))
            {
                if (typeof(T) == typeof(int))
                {
                    List<int> hwIDsOfStream = GetHardwareIDsOfStream(this.streamReference[stream]);
                    if (hwIDsOfStream.Contains(id))
                    {
                        if (this.resetReader[stream])
                        {
                            this.readerPosition_Chunk[stream] = this.streamReference[stream].GetFirstChunk();
                            this.resetReader[stream] = false;
                        }

                        //read every time for every channel to avoid un/set of flags.

                        this.analogValues[stream] = QueryChunk(this.readerPosition_Chunk[stream], this.streamReference[stream].GetADZero());
                        CMC_TimeStampNet timeFrom = this.readerPosition_Chunk[stream].GetTimeStampFrom();
                        long timestampTemp = timeFrom.GetLocalDateTimeTicks();
                        timeFrom.Dispose();
                        this.readerPosition_TimeStamp_InTicks[stream] = timestampTemp - this._recordingStartInTicks;

                        int positionInChunk = hwIDsOfStream.IndexOf(id);
                        int[] data = SplitChunkData(positionInChunk, this.streamReference[stream].GetChannelCount(), this.analogValues[stream]);

                        this.readerPosition_Chunk[stream] = this.streamReference[stream].GetNextChunk(this.readerPosition_Chunk[stream]);

                        return new DataChunk<int>(id, this.readerPosition_TimeStamp_InTicks[stream] / 10, this.readerPosition_Chunk[stream].IsNull(), data) as DataChunk<T>;
                    }
                    throw new System.ArgumentException();
                }
                throw new NotSupportedException();
            }
            throw new ArgumentException();
        }

        /// <summary>
        /// Reads the chunk's raw 16-bit words and keeps GetSize()/2 of them, each reinterpreted as
        /// unsigned and shifted by the AD zero. Example with an AD zero of 32768: raw -32768 reads
        /// as 32768 and gives 0, and raw 100 gives -32668.
        /// </summary>
        private int[] QueryChunk(CMC_ChunkNet chunk, int adZero)
        {
            int size = chunk.GetSize();
            short[] adAmplitude_forZeroCorrection = new short[size];
            int dataRead = chunk.ReadData(adAmplitude_forZeroCorrection);
            size /= 2;
            int[] value = new int[size];
            for (int i = 0; i < size; i++)
            {
                value[i] = (ushort)adAmplitude_forZeroCorrection[i] - adZero;
            }
            return value;
        }

        /// <summary>
        /// De-interleaves one channel from frame-ordered values: with [a0, b0, c0, a1, b1, c1], a
        /// start of 1 and a stride of 3, the result is [b0, b1]. The length is values.Length /
        /// offset, which drops a trailing partial frame.
        /// </summary>
        private int[] SplitChunkData(int firstValue, int offset, int[] values)
        {
            int[] result = new int[values.Length / offset];
            for (int i = 0; i < values.Length / offset; i++)
            {
                result[i] = values[firstValue + i * offset];
            }
            return result;
        }

        /// <summary>
        /// True only when every channel flag is set, and an empty flag map also counts as true. The
        /// loop iterates a copy of the keys.
        /// </summary>
        private bool NextBufferAvailable(Guid stream)
        {
            foreach (int channelId in this.channelHasBeenRead[stream].Keys.ToList())
            {
                if (!this.channelHasBeenRead[stream][channelId])
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Reads the next data segment of a stream with the given id.
        /// </summary>
        /// <typeparam name="T">The type of the data in segment.</typeparam>
        /// <param name="stream"></param>
        /// <param name="segmentID"></param>
        /// <param name="unit"></param>
        /// <param name="typeSize"></param>
        /// <returns></returns>
        public DataSegment<T> ReadNextSegment<T>(Guid stream, int segmentID, int unit, int typeSize) where T : struct
        {
            // The unit argument is ignored; this forwards to the three-argument overload.
            return this.ReadNextSegment<T>(stream, segmentID, typeSize);
        }

        /// <summary>
        /// Batch and average reads are not supported.
        /// </summary>
        public List<DataSegment<T>> ReadSegments<T>(Guid stream, int segmentID, int typeSize, int numberOfSegments, bool forward) where T : struct
        {
            throw new NotSupportedException();
        }

        public DataAverage<T> ReadNextAverage<T>(Guid stream, int averageID, int typeSize) where T : struct
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Reads the next timestamps (up to ten) of a stream with the given id.
        /// </summary>
        /// <param name="stream"></param>
        /// <param name="timeStampID"></param>
        /// <returns></returns>
        public DataTimeStamp ReadNextTimeStamp(Guid stream, int timeStampID)
        {
            // Collects up to ten spike times from the segment stream paired with this timestamp
            // stream, and returns the first and last of them with the Last flag of the final
            // segment read. Example: 23 spikes ending in a Last segment come back as batches of
            // 10, 10 and 3. If the segment reader returns null, the collected values are returned
            // with first and last set to -1 and the batch marked last. The paired segment stream
            // must have been rewound before the first call.
            if (this.streamReferenceForTimestamps.ContainsKey(stream))
            {
                List<long> timestamps = new List<long>();

                DataSegment<int> dataSegment = null;

                do
                {
                    dataSegment = ReadNextSegment<int>(this.streamReferenceForTimestamps[stream], timeStampID, 0);

                    if (dataSegment == null) break;

                    timestamps.Add(dataSegment.TimeStamp);

                    if (timestamps.Count == 10 || dataSegment.Last)
                    {
                        return new DataTimeStamp(timeStampID, timestamps[0], timestamps[timestamps.Count - 1], dataSegment.Last, GetTimeStamps(timestamps));
                    }

                } while (true);

                TimeStamp[] timeStampsArray = GetTimeStamps(timestamps);

                return new DataTimeStamp(timeStampID, -1, -1, true, timeStampsArray);
            }
            throw new ArgumentException();
        }

        /// <summary>
        /// Pairs each time with ID 0, keeping the order.
        /// </summary>
        private static TimeStamp[] GetTimeStamps(List<long> timestamps)
        {
            List<int> ids = new List<int>();
            ids.AddRange(Enumerable.Range(0, timestamps.Count()).Select(x => 0));
            return timestamps.Zip(ids, (t, id) => new TimeStamp(t, id)).ToArray();
        }

        /// <summary>
        /// Returns the next spike of one segment ID. The ID maps to a hardware ID; the first read
        /// after a rewind searches for that channel's first spike event, and each later call moves
        /// to the channel's next event. Samples are zero-corrected as in QueryChunk, and the time
        /// is relative to the recording start and divided by ten. Last is set when no further event
        /// for the channel exists, and later calls return null. The event cursor belongs to the
        /// stream, not to the segment ID, so switching IDs needs a rewind first.
        /// </summary>
        public DataSegment<T> ReadNextSegment<T>(Guid stream, int segmentID, int typeSize) where T : struct
        {
            if (this.RecordingHdr[0].SegmentStreams.ContainsKey(stream))
            {
                if (typeof(T) == typeof(int))
                {
                    int channelID = this.channelNrMapForEachSegment[stream][segmentID];

                    if (this.resetReader[stream])
                    {
                        this.OpenSpikeCutoutChunksWithEvents(stream, channelID);
                        this.resetReader[stream] = false;
                    }

                    // The search and move helpers leave this cursor as their end marker once no
                    // matching event remains, and reading then ends with null.
                    if (this.spikeMcEvent[stream].IsNull()) return null;

                    // GetCount gives the number of AD samples in the spike and sizes the buffer
                    // that GetADDataArray fills.
                    int spikeCount = this.spikeMcEvent[stream].GetCount();
                    short[] adAmplitude_forZeroCorrection = new short[spikeCount];
                    this.spikeMcEvent[stream].GetADDataArray(adAmplitude_forZeroCorrection);
                    int[] voltages = new int[spikeCount];
                    for (int i = 0; i < spikeCount; i++)
                    {
                        voltages[i] = (ushort)adAmplitude_forZeroCorrection[i] - this.streamReference[stream].GetADZero();
                    }

                    CMC_TimeStampNet time = this.spikeMcEvent[stream].GetTimeStamp();
                    long timestamp = time.GetLocalDateTimeTicks() - this._recordingStartInTicks;
                    time.Dispose();

                    bool last = !MoveToNextEventWithSameChannel(stream, channelID);

                    Dictionary<int, int[]> values = new Dictionary<int, int[]> { { channelID, voltages } };

                    return new DataSegment<int>(segmentID, timestamp/10, last, values, 0) as DataSegment<T>;
                    
                }
                else
                {
                    throw new NotSupportedException();
                }
            }
            throw new ArgumentException();
        }

        /// <summary>
        /// Starts at the stream's first event and steps forward until an event's channel maps to
        /// the wanted hardware ID. When the end is reached first, the cursor becomes a new
        /// CMC_EvtSpikeNet, the same end marker that MoveToNextEventWithSameChannel uses.
        /// </summary>
        private void OpenSpikeCutoutChunksWithEvents(Guid stream, int channelId)
        {
            this.spikeMcEvent[stream] = (CMC_EvtSpikeNet)this.streamReference[stream].GetFirstEvent();
            if (this.spikeMcEvent[stream].IsNull()) return;

            while (spikeChannelHardwareIDs[stream][this.spikeMcEvent[stream].GetChannel()] != channelId)
            {
                if (!this.spikeMcEvent[stream].Next())
                {
                    this.spikeMcEvent[stream] = new CMC_EvtSpikeNet();
                    return;
                }
            }
        }

        /// <summary>
        /// Advances past the current event to the next one on the same hardware ID and returns
        /// true; running out replaces the cursor with a new CMC_EvtSpikeNet and returns false,
        /// which ReadNextSegment reports as Last.
        /// </summary>
        private bool MoveToNextEventWithSameChannel(Guid stream, int channelId)
        {
            while (this.spikeMcEvent[stream].Next())
            {
                if (spikeChannelHardwareIDs[stream][this.spikeMcEvent[stream].GetChannel()] == channelId)
                    return true;
            }
            this.spikeMcEvent[stream] = new CMC_EvtSpikeNet();
            return false;
        }

        /// <summary>
        /// Reads all events of a stream with a given ID.
        /// </summary>
        /// <typeparam name="T">The type of returned data in the events.</typeparam>
        /// <param name="recording">The ID of the recording.</param>
        /// <param name="eventID">The id of the corresponding event.</param>
        /// <param name="stream">The id of the corresponding stream.</param>
        /// <returns></returns>
        public List<DataEvent<T>> GetEvents<T>(int recording, Guid stream, int eventID) where T : struct
        {
            // Rewinds, then reads events until null or one marked Last, so the list holds every
            // event of this event ID; for the spike-name GUID only this ID's position is rewound.
            SetReaderPosition(recording, stream,eventID);
            List<DataEvent<T>> dataEvents = new List<DataEvent<T>>();

            DataEvent<T> dataEvent;
            do
            {
                dataEvent = ReadNextEvent<T>(stream, eventID, 4);
                if (dataEvent != null)
                    dataEvents.Add(dataEvent);
            } while (dataEvent != null && !dataEvent.Last);

            return dataEvents;
        }

        /// <summary>
        /// Places the trigger cursor on the stream's first event, whatever the channel.
        /// </summary>
        private void OpenTriggerChunksWithEvents(Guid stream, int channelId)
        {
            this.lastTriggerEvent[stream] = (CMC_EvtTriggerNet)this.streamReference[stream].GetFirstEvent();
        }

        /// <summary>
        /// Advances the trigger cursor by one event and reports whether there was one.
        /// </summary>
        private bool MoveToNextEvent(Guid stream, int channelId)
        {
            return this.lastTriggerEvent[stream].Next();
        }

        /// <summary>
        /// Turns one change between two bit words into events. The XOR of the old and new words
        /// marks the changed bits, and each changed bit among the low sixteen gives an event whose
        /// ID is the bit number and whose info is 1 for a set bit and 0 for a cleared one. The time
        /// is the block time plus index sample periods. Example: old 0b0101 and new 0b0110 give an
        /// event for bit 0 with info 0 and one for bit 1 with info 1.
        /// </summary>
        private static List<DataEvent<int>> extractDigitalEvents(long timestamp, int index, int tickDeltaUs, int lastdata, int data)
        {
            List<DataEvent<int>> result = new List<DataEvent<int>>();
            long stamp = timestamp + (index * tickDeltaUs);
            int changed = lastdata ^ data;
            for (int i = 0; i < 16; i++)
            {
                int test = changed & (1 << i);
                if (test == 0) continue;
                int info = ((data & (1 << i)) == 0) ? 0 : 1;
                result.Add(new DataEvent<int>(i, stamp, 0, false, new int[] { info }));
            }
            return result;
        }

        /// <summary>
        /// Decodes every bit edge of a digital stream into sixteen per-bit lists. It rewinds the
        /// stream and reads the first channel block by block through ReadNextAnalog, comparing each
        /// sample with the one before it, including the last sample of the previous block. The
        /// first sample only seeds the comparison, so the initial state produces no event. Finally,
        /// the last event of each non-empty list is replaced by a copy with Last set, which
        /// ReadNextEvent's callers and the size count rely on.
        /// </summary>
        private Dictionary<int, List<DataEvent<int>>> GetDigitalEvents(Guid stream, int typeSize)
        {
            var events = new Dictionary<int, List<DataEvent<int>>>();
            foreach (var i in Enumerable.Range(0, 16)) events[i] = new List<DataEvent<int>>();
            SetReaderPosition(0, stream);
            DataChunk<int> chunk = null;
            int samples = this.streamReference[stream].GetChannelCount();
            // Microseconds per sample, rounded: 25,000 Hz gives 40 and 30,000 Hz gives 33.
            int tickDeltaUs = Convert.ToInt32(1e6 / this.streamReference[stream].GetSampleRate());

            int hwid = this.streamReference[stream].GetChannel(0).GetHWID();
            int lastdata = 0;
            bool first = true;

            do
            {
                chunk = this.ReadNextAnalog<int>(stream, hwid, typeSize);
                if (chunk == null) break;
                if (first)
                {
                    lastdata = chunk.Data[0];
                    first = false;
                }
                if (chunk.Data[0] != lastdata)
                {
                    var newEvents = extractDigitalEvents(chunk.TimeStamp, 0, tickDeltaUs, lastdata, chunk.Data[0]);
                    foreach (var evt in newEvents)
                        events[evt.EventID].Add(evt);
                }
                for (int i = 1; i < chunk.Data.Length; i++)
                {
                    if (chunk.Data[i] != chunk.Data[i - 1])
                    {
                        var newEvents = extractDigitalEvents(chunk.TimeStamp, i, tickDeltaUs, chunk.Data[i - 1], chunk.Data[i]);
                        foreach (var evt in newEvents)
                            events[evt.EventID].Add(evt);
                    }
                }
                lastdata = chunk.Data[chunk.Data.Length - 1];
            } while (!chunk.Last);
            foreach (var keyValuePair in events)
            {
                int count = keyValuePair.Value.Count;
                if (count > 0)
                {
                    DataEvent<int> dataEvent = keyValuePair.Value[count - 1];
                    keyValuePair.Value.RemoveAt(count - 1);
                    keyValuePair.Value.Add(new DataEvent<int>(dataEvent.EventID, dataEvent.TimeStamp, dataEvent.Duration, true, dataEvent.Info));
                }
            }
            return events;
        }

        /// <summary>
        /// Reads the next event of a stream with a given ID.
        /// </summary>
        /// <typeparam name="T">The type of returned data in the event.</typeparam>
        /// <param name="stream"></param>
        /// <param name="eventID"></param>
        /// <param name="typeSize"></param>
        /// <returns></returns>
        public DataEvent<T> ReadNextEvent<T>(Guid stream, int eventID, int typeSize) where T : struct
        {
            // For the spike-name GUID, events come from the lists built by GetDigitalEvents: each
            // call returns the entry at that bit's position and moves the position on, and returns
            // null once the list is used up. For event streams, the first call after a rewind
            // places the cursor on the first trigger event. Each call then returns the current
            // event and moves to the next, with Last set when no event follows and null returned
            // after that.
            Guid spikeGuid;
            bool success = McdGuidManager.McdGuids.TryGetValue(McdGuidManager.SpikeStreamName, out spikeGuid);
            Guid triggerOutGuid;
            success = McdGuidManager.McdGuids.TryGetValue(McdGuidManager.TriggerStreamName, out triggerOutGuid);

            if (stream == spikeGuid)
            {
                if (this.events[eventID].Count <= eventPositions[eventID])
                {
                    return null;
                }
                else
                {
                    var result = events[eventID][eventPositions[eventID]];
                    eventPositions[eventID]++;
                    return result as DataEvent<T>;
                }
            }
            if (this.RecordingHdr[0].EventStreams.ContainsKey(stream))
            {
                if (typeof(T) == typeof(int))
                {
                    // The event ID must be one registered by PrepareDigitalEventStreamSettings, or
                    // the lookup throws.
                    int eventIndex = this.eventHardwareIDs[stream][eventID];
                    if (this.resetReader[stream])
                    {
                        this.OpenTriggerChunksWithEvents(stream, eventIndex);
                        this.resetReader[stream] = false;
                    }

                    if (this.lastTriggerEvent[stream].IsNull()) return null;

                    CMC_TimeStampNet time = this.lastTriggerEvent[stream].GetTimeStamp();
                    int trialNumber = this.lastTriggerEvent[stream].GetTrialNumber();
                    int stimulusNumber = this.lastTriggerEvent[stream].GetStimulusNumber();
                    bool hasEventTimeData = this.lastTriggerEvent[stream].HasEventTimeData();

                    long timestamp = time.GetLocalDateTimeTicks() - this._recordingStartInTicks;
                    time.Dispose();

                    bool last = !MoveToNextEvent(stream, eventIndex);

                    int[] newEventStatus = null;
                    // Info holds 1, the trial number and the stimulus number only when the event
                    // carries event time data; otherwise it is null.
                    if(hasEventTimeData)
                    {
                        newEventStatus = new int[3];
                        newEventStatus[0] = 1;
                        newEventStatus[1] = trialNumber;
                        newEventStatus[2] = stimulusNumber;
                    }


                    return new DataEvent<int>(eventID, timestamp/10, 0, last, newEventStatus) as DataEvent<T>;
                }
                throw new NotSupportedException();
            }
            throw new ArgumentException();
        }

        /// <summary>
        /// Returns an array of all timestamps of a stream.
        /// </summary>
        /// <param name="recording">The ID of the recording.</param>
        /// <param name="stream">The ID of the stream.</param>
        /// <param name="timeStampID">The ID of the timestamp.</param>
        /// <returns></returns>
        public TimeStamp[] GetTimeStamps(int recording, Guid stream, int timeStampID)
        {
            // Rewinds the paired segment stream and gathers every spike time of the ID into one
            // array, stopping at null or at a Last segment.
            if (this.streamReferenceForTimestamps.ContainsKey(stream))
            {
                SetReaderPosition(recording, this.streamReferenceForTimestamps[stream]);
                List<long> timestamps = new List<long>();
                while (true)
                {
                    DataSegment<int> dataSegment = this.ReadNextSegment<int>(this.streamReferenceForTimestamps[stream], timeStampID, 0);
                    if (dataSegment != null)
                    {
                        timestamps.Add(dataSegment.TimeStamp);
                    }
                    if (dataSegment == null || dataSegment.Last) break;
                }
                return GetTimeStamps(timestamps);
            }
            throw new ArgumentException();
        }

        /// <summary>
        /// Time-ranged timestamp reading is not supported.
        /// </summary>
        public TimeStamp[] GetTimeStamps(int recording, Guid stream, int timeStampID, long from, long to)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Returns a dictionary with all data of a channel.
        /// </summary>
        /// <typeparam name="T">The type of data.</typeparam>
        /// <param name="recording">The ID of the recording.</param>
        /// <param name="stream">The ID of the stream.</param>
        /// <param name="channelID">The ID of the channel.</param>
        /// <returns>The dictionary contains the timestamp as key and the values as the value.</returns>
        public Dictionary<long, T[]> GetChannelData<T>(int recording, Guid stream, int channelID) where T : struct
        {
            // Reads one channel from the first chunk to the last into a single array under key 0,
            // with samples zero-corrected. It moves the stream's chunk cursor without setting the
            // reset flag, so sequential reading afterwards needs SetReaderPosition. A hardware ID
            // outside the stream throws ArgumentException.
            if (this.RecordingHdr[0].AnalogStreams.ContainsKey(stream))
            {
                if (typeof(T) == typeof(int))
                {
                    List<int> hwIDsOfStream = this.GetHardwareIDsOfStream(this.streamReference[stream]);
                    if (hwIDsOfStream.Contains(channelID))
                    {
                        var values = new List<T>();
                        this.readerPosition_Chunk[stream] = this.streamReference[stream].GetFirstChunk();

                        while (true)
                        {
                            this.analogValues[stream] = QueryChunk(this.readerPosition_Chunk[stream], this.streamReference[stream].GetADZero());
                            int positionInChunk = hwIDsOfStream.IndexOf(channelID);
                            for (int i = 0; i < this.analogValues[stream].Length / this.streamReference[stream].GetChannelCount(); i++)
                            {
                                T newValue = (T)Convert.ChangeType(this.analogValues[stream][positionInChunk + i * this.streamReference[stream].GetChannelCount()], typeof(T));
                                values.Add(newValue);
                            }

                            this.readerPosition_Chunk[stream] = this.streamReference[stream].GetNextChunk(this.readerPosition_Chunk[stream]);

                            if (this.readerPosition_Chunk[stream].IsNull())
                                break;
                        }
                        return new Dictionary<long, T[]> { {0, values.ToArray()} };
                    }
                    throw new System.ArgumentException();
                }
                throw new NotSupportedException();
            }
            throw new ArgumentException();
        }

        /// <summary>
        /// Returns the channel's samples inside the window from from to to, both in microseconds,
        /// keyed by the time of the first returned sample in nanoseconds. Time is counted from zero
        /// by summing chunk lengths, not taken from chunk time stamps. Example: at 10,000 Hz one
        /// sample lasts 100,000 ns, so a chunk of 1,000 samples per channel covers 100 ms, and a
        /// from of 150,000 µs lands in the second chunk, 500 samples in.
        /// </summary>
        public Dictionary<long, T[]> GetChannelData<T>(int recording, Guid stream, int channelID, long from, long to) where T : struct
        {
            // An empty or inverted window is rejected.
            if (from >= to)
                throw new System.ArgumentException();
            if (this.RecordingHdr[0].AnalogStreams.ContainsKey(stream))
            {
                if (typeof(T) == typeof(int))
                {
                    //channel id to index
                    List<int> hwIDsOfStream = this.GetHardwareIDsOfStream(this.streamReference[stream]);

                    if (hwIDsOfStream.Contains(channelID))
                    {
                        long start = -1;
                        var values = new List<T>();
                        long ts = 0;
                        this.readerPosition_Chunk[stream] = this.streamReference[stream].GetFirstChunk();

                        while (true)
                        {
                            int num_ts = this.readerPosition_Chunk[stream].GetSize();
                            num_ts /= 2;

                            // A chunk is chosen when the window start falls inside it; its length
                            // is nanoseconds per sample times samples per channel, with the size
                            // halved into 16-bit values as in QueryChunk.
                            if (from * 1000 >= ts && from * 1000 < ts + (1000 * 1000 * 1000 / this.streamReference[stream].GetSampleRate() * (num_ts / this.streamReference[stream].GetChannelCount())))
                            {
                                this.analogValues[stream] = QueryChunk(this.readerPosition_Chunk[stream], this.streamReference[stream].GetADZero());
                                int channelIndex = hwIDsOfStream.IndexOf(channelID);
                                int[] datapoints = SplitChunkData(channelIndex, this.streamReference[stream].GetChannelCount(), this.analogValues[stream]);
                                long cur = ts;
                                int j = 0;
                                // Skips the samples before the window start, leaving cur at the
                                // time of sample j.
                                for (; j < datapoints.Length; j++)
                                {
                                    if (from * 1000 <= cur)
                                        break;
                                    else
                                        cur += 1000 * 1000 * 1000 / this.streamReference[stream].GetSampleRate();
                                }

                                // Collects until the window end, moving on to the next chunk when
                                // the current one is used up; the end of the stream also stops
                                // collection.
                                while(true)
                                {
                                    if (cur >= to * 1000)
                                        break;
                                    if(j < datapoints.Length)
                                    {
                                        T newValue = (T)Convert.ChangeType(datapoints[j], typeof(T));
                                        values.Add(newValue);
                                        if (start == -1)
                                            start = cur;
                                        cur += 1000 * 1000 * 1000 / this.streamReference[stream].GetSampleRate();
                                        j++;
                                    }
                                    else
                                    {
                                        this.readerPosition_Chunk[stream] = this.streamReference[stream].GetNextChunk(this.readerPosition_Chunk[stream]);

                                        if(!this.readerPosition_Chunk[stream].IsNull())
                                        {
                                            this.analogValues[stream] = QueryChunk(this.readerPosition_Chunk[stream], this.streamReference[stream].GetADZero());
                                            datapoints = SplitChunkData(channelIndex, this.streamReference[stream].GetChannelCount(), this.analogValues[stream]);
                                            j = 0;
                                        }
                                        else
                                        {
                                            break;
                                        }
                                    }
                                }
                                // start stays -1 if no sample was collected.
                                return new Dictionary<long, T[]> { { start, values.ToArray() } };
                            }
                            // Chunks before the window only advance the running time; if the start
                            // lies beyond the last chunk, the loop ends and ArgumentException is
                            // thrown.
                            ts += (1000 * 1000 * 1000 / this.streamReference[stream].GetSampleRate() * (num_ts / this.streamReference[stream].GetChannelCount()));

                            this.readerPosition_Chunk[stream] = this.streamReference[stream].GetNextChunk(this.readerPosition_Chunk[stream]);

                            if (this.readerPosition_Chunk[stream].IsNull())
                                break;
                        }
                    }
                    throw new System.ArgumentException();
                }
                throw new NotSupportedException();
            }
            throw new ArgumentException();
        }

        /// <summary>
        /// Frame-based data is not provided by this reader; all frame members throw.
        /// </summary>
        public RawDataPacket<T> GetFrameData<T>(int recording, Guid stream, int frameID) where T : struct
        {
            throw new NotSupportedException();
        }

        public RawDataPacket<T> GetFrameData<T>(int recording, Guid stream, int frameID, long from, long to) where T : struct
        {
            throw new NotSupportedException();
        }

        public Dictionary<long, T[]> GetFrameChannelData<T>(int recording, Guid stream, int frameID, int frameChannelIndex) where T : struct
        {
            throw new NotSupportedException();
        }

        public Dictionary<long, T[]> GetFrameChannelData<T>(int recording, Guid stream, int frameID, int frameChannelIndex, long from, long to) where T : struct
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Ranged timestamp reading is not supported.
        /// </summary>
        public DataTimeStamp GetDataTimeStamp(int recording, Guid stream, int timeStampID, long from, long to, long dispatchTo, bool stopAtDispatchTo)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Ranged segment reading is not supported.
        /// </summary>
        public (bool IsMaxLimit, List<DataSegment<int>> Segments) GetDataSegment(int recording, Guid stream, int segmentID, long from, long to, long dispatchTo, bool stopAtDispatchTo, out bool segmentWithTimestampLargerThanToExits)
        {
            throw new NotSupportedException();
        }

        public DataChunk<T> ReadNextFrame<T>(Guid stream, int id, int typeSize) where T : struct
        {
            throw new NotSupportedException();
        }
    }
}
