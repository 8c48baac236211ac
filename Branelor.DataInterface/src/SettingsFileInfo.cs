namespace Branelor.DataInterface
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using Branelor.DeviceTools;
    using Branelor.MeaConfigurations;
    using Branelor.RawDataFileIO;
    using BranelorDataStream.Internal.StreamSettings;
    using BranelorSDK.Core.Instruments.TriggerHandling;
    using BranelorSDK.Core.Recording;
    using BranelorSDK.Core.Streams;
    using Branelor.Tools;

    /// <summary>This class is the reprentative for the original binary file.</summary>
    /// <remarks>
    /// One can get the original binary file information from it.
    /// It is designed to use as the file information for the contents and compatibility check.
    /// if BaseFileName parameter is valid,
    /// then the file stream is opened during the sampling of the FilterStream(see FilterStream).
    /// It is then the responsibility of the caller of the sampling function to close the file stream,
    /// when the original binary file is no more used.
    /// </remarks>
    public class SettingsFileInfo
    {
        /// <summary>
        /// Describes the reason of the data file problem.
        /// Unknown: Maybe an invalid setting file.
        /// NoRawDataFile: No data file ".raw" is available.
        /// NoRecordingHeader: No recording header, recording information is not available. Should be added by user.
        /// </summary>
        public enum EnDataFileErrorType : int
        {
            /// <summary>Maybe an invalid setting file.</summary>
            Unknown = 0,
            /// <summary>OK. Data file strings are correct.</summary>
            NoError,
            /// <summary>No data file ".raw" is available.</summary>
            NoRawDataFile,
            /// <summary>
            /// No recording header, recording information is not available.
            /// The user should add the experiment information to the settings file.
            /// </summary>
            NoRecordingHeader
        };

        #region Members

        // Raw Data File
        /// <summary>
        /// Stores the base part of the binary file name. It can be used to load the original binary file.
        /// </summary>
        string _baseFileName;

        /// <summary>
        /// Stores the binary file paths that hold the original binary file.
        /// </summary>
        string _pathToDataFile;

        /// <summary>Stores the filename &lt;without path&gt; and extension</summary>
        string _fileName;

        /// <summary>Stores the extension of the main data file.</summary>
        protected string RawDataExtension;

        // Settings File
        /// <summary>
        /// Include path and filename.
        /// </summary>
        string _settingsFileName;

        /// <summary>The extension of the settings file.</summary>
        protected string SettingsExtension;

        // General information about the file
        /// <summary>Id of the recording to get system settings and channel info.</summary>
        System.Guid _fileGuid;

        /// <summary>Holds the date-time when the file was generated.</summary>
        System.DateTime _fileDate;

        /// <summary>The culture Name of the Experiment from the particle
        /// eg.Dutch(Netherlands):nl-NL, English(United States):en-US, German (Germany):de-DE, Japanese (Japan):ja-JP.</summary>
        string _cultureName;

        /// <summary>Description of the experiment.</summary>
        string _description;

        /// <summary>Contains experiment details/header.</summary>
        ExperimentSettingsInfo _experimentSettingsInfo;

        /// <summary>The name of the MEA recorded in raw data file.</summary>
        string _meaName;

        /// <summary>The ID of the MEA, if any, recorded with the raw data file.</summary>
        string _meaID;

        /// <summary>
        /// Indicates if the settings file has multiwell layout(only accessed by the gui element).
        /// Set to false only if a single MeaLayout is found.
        /// </summary>
        bool _isMultiwellLayout;

        /// <summary>Indicates if the raw data file pertain to a single or multiple well recordings.</summary>
        bool _multiFile;

        /// <summary>Contains the version number of the BranelorDataTool.</summary>
        string _softwareVersion;

        // Electrode raw data info
        /// <summary>Containes information about availability of the electrode data.</summary>
        bool _hasElectrodeRawData;

        /// <summary>If the electrode raw data should be extracted or not during the export.</summary>
        bool _isElectrodeRawDataSelected;

        // Analog raw data info
        /// <summary>Containes information about availability of the analog data.</summary>
        bool _hasAnalogRawData;

        /// <summary>If the analog raw data should be extracted or not during the export.</summary>
        bool _isAnalogRawDataSelected;

        // Gyroscope data info
        /// <summary>Contains information about availability of the gyroscope data.</summary>
        bool _hasGyroscopeData;

        /// <summary>If the gyroscope data should be extracted or not during the export.</summary>
        bool _isGyroscopeDataSelected;

        // Acceleration data info
        /// <summary>Contains information about availability of the acceleration data.</summary>
        bool _hasAccelerationData;

        /// <summary>If the acceleration data should be extracted or not during the export.</summary>
        bool _isAccelerationDataSelected;

        // OptoStim data info
        /// <summary>Contains information about availability of the opto stimulation data.</summary>
        private bool _hasOptoStimData;

        /// <summary>
        /// If the opto stimulation data should be extracted or not during the export.
        /// </summary>
        private bool _isOptoStimDataSelected;

        // Digital raw data info
        /// <summary>Containes information about availability of the digital data.</summary>
        bool _hasDigitalRawData;

        /// <summary>Containes information about availability of the quality data.</summary>
        bool _hasQualityData;

        /// <summary>Indicates availability of TBSI quality data</summary>
        bool _hasTbsiQualityData;

        /// <summary>If the digital raw data should be extracted or not during the export.</summary>
        bool _isDigitalRawDataSelected;

        /// <summary>If the quality data should be extracted or not during the export.</summary>
        bool _isQualityDataSelected;

        /// <summary>Indicates TBSI quality data is selected for export/import</summary>
        bool _isTbsiQualityDataSelected;

        /// <summary>Contains information about availability of the trigger data.</summary>
        bool _hasTriggerEvents;

        /// <summary>If the trigger data should be extracted or not.</summary>
        bool _isTriggerEventsSelected;

        /// <summary>Containes information about availability of the spike timestamps.</summary>
        bool _hasSpikeTimestamps;

        /// <summary>If the spike timestamps should be extracted or not during the export.</summary>
        bool _isSpikeTimestampsSelected;

        /// <summary>Tool tip for the spike timestamps.</summary>
        string _spikeTimestampToolTip;

        /// <summary>Containes information about availability of the spike cutouts.</summary>
        bool _hasSpikeCutouts;

        /// <summary>If the spike cutouts should be extracted or not during the export.</summary>
        bool _isSpikeCutoutsSelected;

        /// <summary>Tool tip for the spike cutouts.</summary>
        string _spikeCutoutToolTip;

        /// <summary>Containes information about availability of sweeps</summary>
        bool _hasSweeps;

        /// <summary>If the sweeps(all of the spike/trigger cutouts) should be extracted or not during the export.</summary>
        bool _isSweepsSelected;

        /// <summary>Tool tip for the sweeps.</summary>
        string _sweepsToolTip;

        /// <summary>Containes information about availability of the filter data.</summary>
        bool _hasFilterData;

        /// <summary>Containes information about availability of cross-channel data.</summary>
        bool _hasCrossChannelData;

        /// <summary>If the filter data should be extracted or not during the export.</summary>
        bool _isFilterDataSelected;

        /// <summary>Tooltip to describe the filtered data.</summary>
        string _filterToolTip;

        /// <summary>Tells if the players preselected to load the crosschannel data or not.</summary>
        bool _isCrossChannelDataSelected;

        /// <summary>Tooltip to describe the trigger event in case the data is not ther in a trigger only study.</summary>
        string _triggerEventToolTip;

        /// <summary>
        /// StreamIDs of the data saved in the setting file. It might be useful for further;
        /// easier access of the informations.
        /// </summary>
        List<StreamID> _streamIDs;

        /// <summary>Contains information about availability of the triggered data streams(sweeps).</summary>
        bool _hasTriggeredDataStreams;

        /// <summary>Contains the sampling rate of the electrode data.</summary>
        decimal _electrodeDataSampleRate;

        // Analog raw data info
        /// <summary>Contains the sampling rate of the analog data.</summary>
        decimal _analogDataSampleRate;

        /// <summary>
        /// Sampling rate of the gyroscope data, exposed through GyroscopeDataSampleRate.
        /// </summary>
        decimal _gyroscopeDataSampleRate;

        /// <summary>
        /// Sampling rate of the acceleration data, exposed through AccelerationDataSampleRate.
        /// </summary>
        decimal _accelerationDataSampleRate;

        /// <summary>Contains the sampling rate of the optical stimulation data.</summary>
        decimal _optoStimDataSampleRate;

        /// <summary>Contains the sampling rate of the digital data.</summary>
        decimal _digitalDataSampleRate;

        /// <summary>Contains the sampling rate of the quality data.</summary>
        decimal _qualityDataSampleRate;

        /// <summary>Contains the sampling rate of the TBSI quality data.</summary>
        decimal _tbsiQualityDataSampleRate;

        /// <summary>Contains the total number of channels in the electrode raw data.</summary>
        int _totalElectrodeChannels;

        /// <summary>Contains the number of channels selected during the export.</summary>
        int _selectedElectrodeChannels;

        /// <summary>Contains the total number of channels in the analog raw data.</summary>
        int _totalAnalogChannels;

        /// <summary>Contains the number of channels selected during the export.</summary>
        int _selectedAnalogChannels;

        /// <summary>Contains the total number of channels in the gyroscope data.</summary>
        int _totalGyroscopeChannels;

        /// <summary>Contains the number of channels selected during the export.</summary>
        int _selectedGyroscopeChannels;

        /// <summary>Contains the total number of channels in the acceleration data.</summary>
        int _totalAccelerationChannels;

        /// <summary>Contains the number of channels selected during the export.</summary>
        int _selectedAccelerationChannels;

        /// <summary>Contains the total number of channels in the opto stimulation data.</summary>
        int _totalOptoStimChannels;

        /// <summary>Contains the number of channels selected during the export.</summary>
        int _selectedOptoStimChannels;

        /// <summary>Contains the total number of channels in the digital raw data.</summary>
        int _totalDigitalChannels;

        /// <summary>Contains the number of channels selected during the export.</summary>
        int _selectedDigitalChannels;

        /// <summary>Contains the total number of channels in the spike raw data.</summary>
        int _totalSpikeTimestampChannels;

        /// <summary>Contains the number of channels selected during the export.</summary>
        int _selectedSpikeTimestampChannels;

        /// <summary>Contains the total number of channels in the spike cutout data.</summary>
        int _totalSpikeCutoutChannels;

        /// <summary>Contains the number of channels selected during the export.</summary>
        int _selectedSpikeCutoutChannels;

        /// <summary>Contains the total number of channels in the quality data.</summary>
        int _totalQualityChannels;

        /// <summary>Contains the total number of channels in the TBSI quality data.</summary>
        int _totalTbsiQualityChannels;

        /// <summary>Contains the number of channels selected during the export.</summary>
        int _selectedQualityChannels;

        /// <summary>Contains the number of TBSI channels selected during the export.</summary>
        int _selectedTbsiQualityChannels;

        /// <summary>Recording start time.</summary>
        DateTime _timeRecorderStart;

        /// <summary>Recording end time.</summary>
        DateTime _timeRecorderStop;

        /// <summary>Time of the first recorded data.</summary>
        DateTime _timeFirstRecordedData;

        /// <summary>Recording start trigger type.</summary>
        EnTriggerType _startTriggerType;

        /// <summary>Recording stop trigger type.</summary>
        EnTriggerType _stopTriggerType;

        /// <summary>Recording start trigger reason stream GUID.</summary>
        System.Guid _startTriggerStreamGuid;

        /// <summary>Recording stop trigger reason stream GUID.</summary>
        System.Guid _stopTriggerStreamGuid;

        /// <summary>Size of the binary file.</summary>
        long _fileSize;

        /// <summary>Manage Data File Error</summary>
        EnDataFileErrorType _dataFileErrorType;

        /// <summary>column for multiwell settings file handling, specifies list of available dataArrays</summary>
        string _dataSource;

        /// <summary>stores available array names</summary>
        List<string> _arrayNames;

        /// <summary>stores the current selected array index</summary>
        int _selectedArrayIndex;

        /// <summary>stores teh MEA config file into memory</summary>
        Branelor.MeaConfigurations.MeaLayout _meaLayout;

        /// <summary>The layout of a linearly combined BRANELOR-net system. Four 8-plexers (plus the optional data hub)
        /// each with its distinct serial number, recorded data files and identity.</summary>
        MultiLinearLayoutInfo _multiLinearLayoutInfo;

        /// <summary>0=single device; 1=Hub2; 2=Hub3 or 8-plexer</summary>
        int _multiLinearType;

        /// <summary>0=single, 1=2 Amps and 1 Hub, 2=6 amps and one hub, 3=16 amps and audio hub</summary>
        int _multiwellType;

        /// <summary>
        /// Set together with MultiwellType; per its property comment, true means a multi-amp system
        /// with MultiwellType 1, 2 or 3.
        /// </summary>
        bool _w2100MultiWell;

        /// <summary>Valid only for MultiLayer files. Describes if a ThirdPartyVendor was used.</summary>
        string _thirdPartyVendor;

        /// <summary>recording duration in 100 ns ticks</summary>
        long _recordingDuration;

        /// <summary>
        /// in a multi-amp file, the BRANELOR deviceid of the BRANELOR device used to record the device identified by this SettingsFileInfo.
        /// </summary>
        DeviceID _deviceID;

        /// <summary>true indicates that all data from the multi BRANELOR-device
        /// experiment were collected in this file. Assumed to be able to apply only to files
        /// recorded by a multi-amp using 5.3.0 software.</summary>
        bool _allInOneFile;
        #endregion

        #region declr_properties
        /// <summary>
        /// Stores the base part of the binary file name. It can be used to load the original binary file.
        /// </summary>
        public string BaseFileName
        {
            get
            {
                return _baseFileName;
            }

            set
            {
                _baseFileName = value;
            }
        }

        /// <summary>
        /// Stores the binary file paths which holds the binary file.
        /// </summary>
        public string PathToDataFiles
        {
            get
            {
                return _pathToDataFile;
            }

            set
            {
                _pathToDataFile = value;
            }
        }

        /// <summary>Stores the filename &lt;without extension&gt;</summary>
        public string FileName
        {
            get
            {
                return _fileName;
            }

            set
            {
                _fileName = value;
            }
        }

        /// <summary>
        /// Stores the file extension of the main(raw) data file.
        /// </summary>
        public string FileExtensionRawData
        {
            get
            {
                return RawDataExtension;
            }
        }

        /// <summary>
        /// Id of the recording to get system settings and channel info.
        /// </summary>
        public System.Guid FileGuid
        {
            get
            {
                return _fileGuid;
            }

            set
            {
                _fileGuid = value;
            }
        }

        /// <summary>
        /// Holds the date-time when the file was generated.
        /// </summary>
        public System.DateTime FileDate
        {
            get
            {
                return _fileDate;
            }

            set
            {
                _fileDate = value;
            }
        }

        /// <summary>
        /// Culture information which referes to the setting when the data acquisition is done.
        /// </summary>
        public string CultureName
        {
            get
            {
                return _cultureName;
            }

            set
            {
                _cultureName = value;
            }
        }

        /// <summary>
        /// Experiment description.
        /// </summary>
        public string Description
        {
            get
            {
                return _description;
            }

            set
            {
                _description = value;
            }
        }

        /// <summary>
        /// Contains experiment details/header.
        /// </summary>
        public ExperimentSettingsInfo ExperimentSettingsInfo
        {
            get
            {
                return _experimentSettingsInfo;
            }

            set
            {
                _experimentSettingsInfo = value;
            }
        }

        /// <summary>
        /// The name of the MEA recorded in raw data file.
        /// </summary>
        public string MeaName
        {
            get
            {
                return _meaName;
            }

            set
            {
                _meaName = value;
            }
        }

        /// <summary>The ID of the MEA (if any) recorded with the raw data file.</summary>
        public string MeaID
        {
            get
            {
                return _meaID;
            }

            set
            {
                _meaID = value;
            }
        }

        /// <summary>
        /// If the settings file has multiple layouts.
        /// </summary>
        public bool IsMultiwellLayout
        {
            get
            {
                return _isMultiwellLayout;
            }

            set
            {
                _isMultiwellLayout = value;
            }
        }

        /// <summary>
        /// Yes if the raw data file is divided into several(multiple well) files.
        /// </summary>
        public bool IsMultiFile
        {
            get
            {
                return _multiFile;
            }

            set
            {
                _multiFile = value;
            }
        }

        /// <summary>
        /// Contains the software version.
        /// </summary>
        public string SoftwareVersion
        {
            get
            {
                return _softwareVersion;
            }

            set
            {
                _softwareVersion = value;
            }
        }

        /// <summary>
        /// Availability of the electrode data.
        /// </summary>
        public bool HasElectrodeRawData
        {
            get
            {
                return _hasElectrodeRawData;
            }

            set
            {
                _hasElectrodeRawData = value;
            }
        }

        /// <summary>
        /// If the electrode raw data should be extracted or not.
        /// </summary>
        public bool IsElectrodeRawDataSelected
        {
            get
            {
                return _isElectrodeRawDataSelected;
            }

            set
            {
                _isElectrodeRawDataSelected = value;
            }
        }

        /// <summary>
        /// Availability of the analog data.
        /// </summary>
        public bool HasAnalogRawData
        {
            get
            {
                return _hasAnalogRawData;
            }

            set
            {
                _hasAnalogRawData = value;
            }
        }

        /// <summary>
        /// If the analog raw data should be extracted or not.
        /// </summary>
        public bool IsAnalogRawDataSelected
        {
            get
            {
                return _isAnalogRawDataSelected;
            }

            set
            {
                _isAnalogRawDataSelected = value;
            }
        }

        /// <summary>
        /// If gyroscope data available.
        /// </summary>
        public bool HasGyroscopeData
        {
            get
            {
                return _hasGyroscopeData;
            }

            set
            {
                _hasGyroscopeData = value;
            }
        }

        /// <summary>
        /// If the gyroscope data should be extracted or not.
        /// </summary>
        public bool IsGyroscopeDataSelected
        {
            get
            {
                return _isGyroscopeDataSelected;
            }

            set
            {
                _isGyroscopeDataSelected = value;
            }
        }

        /// <summary>
        /// If acceleration data available.
        /// </summary>
        public bool HasAccelerationData
        {
            get
            {
                return _hasAccelerationData;
            }

            set
            {
                _hasAccelerationData = value;
            }
        }

        /// <summary>
        /// If the acceleration data should be extracted or not.
        /// </summary>
        public bool IsAccelerationDataSelected
        {
            get
            {
                return _isAccelerationDataSelected;
            }

            set
            {
                _isAccelerationDataSelected = value;
            }
        }

        /// <summary>
        /// Availability of the opto stimulation data.
        /// </summary>
        public bool HasOptoStimData
        {
            get
            {
                return _hasOptoStimData;
            }

            set
            {
                _hasOptoStimData = value;
            }
        }

        /// <summary>
        /// If the opto stimulation data should be extracted or not.
        /// </summary>
        public bool IsOptoStimDataSelected
        {
            get
            {
                return _isOptoStimDataSelected;
            }

            set
            {
                _isOptoStimDataSelected = value;
            }
        }

        /// <summary>
        /// Availability of the digital raw data.
        /// </summary>
        public bool HasDigitalRawData
        {
            get
            {
                return _hasDigitalRawData;
            }

            set
            {
                _hasDigitalRawData = value;
            }
        }

        /// <summary>
        /// Availability of the quality data.
        /// </summary>
        public bool HasQualityData
        {
            get
            {
                return _hasQualityData;
            }

            set
            {
                _hasQualityData = value;
            }
        }

        /// <summary>
        /// Availability of the TBSI quality data.
        /// </summary>
        public bool HasTbsiQualityData
        {
            get
            {
                return _hasTbsiQualityData;
            }

            set
            {
                _hasTbsiQualityData = value;
            }
        }

        /// <summary>
        /// If the digital raw data should be extracted or not.
        /// </summary>
        public bool IsDigitalRawDataSelected
        {
            get
            {
                return _isDigitalRawDataSelected;
            }

            set
            {
                _isDigitalRawDataSelected = value;
            }
        }

        /// <summary>
        /// If the quality data should be extracted or not.
        /// </summary>
        public bool IsQualityDataSelected
        {
            get
            {
                return _isQualityDataSelected;
            }

            set
            {
                _isQualityDataSelected = value;
            }
        }

        /// <summary>
        /// Whether the TBSI quality data should be extracted or not.
        /// </summary>
        public bool IsTbsiQualityDataSelected
        {
            get { return _isTbsiQualityDataSelected; }
            set { _isTbsiQualityDataSelected = value; }
        }

        /// <summary>
        /// Availability of the trigger data.
        /// </summary>
        public bool HasTriggerEvents
        {
            get
            {
                return _hasTriggerEvents;
            }

            set
            {
                _hasTriggerEvents = value;
            }
        }

        /// <summary>
        /// If the trigger data should be extracted or not.
        /// </summary>
        public bool IsTriggerEventsSelected
        {
            get
            {
                return _isTriggerEventsSelected;
            }

            set
            {
                _isTriggerEventsSelected = value;
            }
        }

        /// <summary>
        /// Availability of the spike timestamps.
        /// </summary>
        public bool HasSpikeTimestamps
        {
            get
            {
                return _hasSpikeTimestamps;
            }

            set
            {
                _hasSpikeTimestamps = value;
            }
        }

        /// <summary>
        /// If the spike timestamps should be extracted or not.
        /// </summary>
        public bool IsSpikeTimestampsSelected
        {
            get
            {
                return _isSpikeTimestampsSelected;
            }

            set
            {
                _isSpikeTimestampsSelected = value;
            }
        }

        /// <summary>
        /// Tool tip for the spike timestamps.
        /// </summary>
        public string SpikeTimestampToolTip
        {
            get
            {
                return _spikeTimestampToolTip;
            }

            set
            {
                _spikeTimestampToolTip = value;
            }
        }

        /// <summary>
        /// Availability of the spike cutouts.
        /// </summary>
        public bool HasSpikeCutouts
        {
            get
            {
                return _hasSpikeCutouts;
            }

            set
            {
                _hasSpikeCutouts = value;
            }
        }

        /// <summary>
        /// If the spike cutouts should be extracted or not.
        /// </summary>
        public bool IsSpikeCutoutsSelected
        {
            get
            {
                return _isSpikeCutoutsSelected;
            }

            set
            {
                _isSpikeCutoutsSelected = value;
            }
        }

        /// <summary>
        /// Tool tip for the spike cutouts.
        /// </summary>
        public string SpikeCutoutToolTip
        {
            get
            {
                return _spikeCutoutToolTip;
            }

            set
            {
                _spikeCutoutToolTip = value;
            }
        }

        /// <summary>
        /// Availability of sweeps.
        /// </summary>
        public bool HasSweeps
        {
            get
            {
                return _hasSweeps;
            }

            set
            {
                _hasSweeps = value;
            }
        }

        /// <summary>
        /// If the sweeps(all of the spike/trigger cutouts) should be extracted or not.
        /// </summary>
        public bool IsSweepsSelected
        {
            get
            {
                return _isSweepsSelected;
            }

            set
            {
                _isSweepsSelected = value;
            }
        }

        /// <summary>
        /// Tool tip for the sweeps.
        /// </summary>
        public string SweepsToolTip
        {
            get
            {
                return _sweepsToolTip;
            }

            set
            {
                _sweepsToolTip = value;
            }
        }

        /// <summary>
        /// Availability of the filter data.
        /// </summary>
        public bool HasFilterData
        {
            get
            {
                return _hasFilterData;
            }

            set
            {
                _hasFilterData = value;
            }
        }

        /// <summary>
        /// Availability of cross channel data.
        /// </summary>
        public bool HasCrossChannelData
        {
            get
            {
                return _hasCrossChannelData;
            }

            set
            {
                _hasCrossChannelData = value;
            }
        }

        /// <summary>
        /// If the filter data should be extracted or not.
        /// </summary>
        public bool IsFilterDataSelected
        {
            get
            {
                return _isFilterDataSelected;
            }

            set
            {
                _isFilterDataSelected = value;
            }
        }

        /// <summary>
        /// Tooltip to describe the filtered data.
        /// </summary>
        public string FilterToolTip
        {
            get
            {
                return _filterToolTip;
            }

            set
            {
                _filterToolTip = value;
            }
        }

        /// <summary>
        /// Tells if the players preselected to load the crosschannel data or not.
        /// </summary>
        public bool IsCrossChannelDataSelected
        {
            get
            {
                return _isCrossChannelDataSelected;
            }

            set
            {
                _isCrossChannelDataSelected = value;
            }
        }

        /// <summary>
        /// Tooltip to describe the trigger event in case the data is not ther in a trigger only study.
        /// </summary>
        public string TriggerEventToolTip
        {
            get
            {
                return _triggerEventToolTip;
            }

            set
            {
                _triggerEventToolTip = value;
            }
        }

        /// <summary>
        /// StreamIDs of the data saved in the setting file. It might be useful for further;
        /// easier access of the informations.
        /// </summary>
        public List<StreamID> StreamIDs
        {
            get
            {
                return _streamIDs;
            }

            set
            {
                _streamIDs = value;
            }
        }

        /// <summary>
        /// Availability of the triggered data streams(sweeps).
        /// </summary>
        public bool HasTriggeredDataStreams
        {
            get
            {
                return _hasTriggeredDataStreams;
            }

            set
            {
                _hasTriggeredDataStreams = value;
            }
        }

        /// <summary>
        /// The sampling rate of the electrode data.
        /// </summary>
        public decimal ElectrodeDataSampleRate
        {
            get
            {
                return _electrodeDataSampleRate;
            }

            set
            {
                _electrodeDataSampleRate = value;
            }
        }

        /// <summary>
        /// The sampling rate of the analog data.
        /// </summary>
        public decimal AnalogDataSampleRate
        {
            get
            {
                return _analogDataSampleRate;
            }

            set
            {
                _analogDataSampleRate = value;
            }
        }

        /// <summary>
        /// Sampling rate of the gyroscope data.
        /// </summary>
        public decimal GyroscopeDataSampleRate
        {
            get
            {
                return _gyroscopeDataSampleRate;
            }

            set
            {
                _gyroscopeDataSampleRate = value;
            }
        }

        /// <summary>
        /// Sampling rate of the acceleration data.
        /// </summary>
        public decimal AccelerationDataSampleRate
        {
            get
            {
                return _accelerationDataSampleRate;
            }

            set
            {
                _accelerationDataSampleRate = value;
            }
        }

        /// <summary>
        /// The sampling rate of the optical stimulation data.
        /// </summary>
        public decimal OptoStimDataSampleRate
        {
            get
            {
                return _optoStimDataSampleRate;
            }

            set
            {
                _optoStimDataSampleRate = value;
            }
        }

        /// <summary>
        /// The sampling rate of the digital data.
        /// </summary>
        public decimal DigitalDataSampleRate
        {
            get
            {
                return _digitalDataSampleRate;
            }

            set
            {
                _digitalDataSampleRate = value;
            }
        }

        /// <summary>
        /// The sampling rate of the quality data.
        /// </summary>
        public decimal QualityDataSampleRate
        {
            get
            {
                return _qualityDataSampleRate;
            }

            set
            {
                _qualityDataSampleRate = value;
            }
        }

        /// <summary>
        /// The sampling rate of the TBSI quality data.
        /// </summary>
        public decimal TbsiQualityDataSampleRate
        {
            get
            {
                return _tbsiQualityDataSampleRate;
            }

            set
            {
                _tbsiQualityDataSampleRate = value;
            }
        }

        /// <summary>
        /// The total number of channels in the electrode raw data.
        /// </summary>
        public int TotalElectrodeChannels
        {
            get
            {
                return _totalElectrodeChannels;
            }

            set
            {
                _totalElectrodeChannels = value;
            }
        }

        /// <summary>
        /// The total number of channels selected automatically or manually during the export.
        /// </summary>
        public int SelectedElectrodeChannels
        {
            get
            {
                return _selectedElectrodeChannels;
            }

            set
            {
                _selectedElectrodeChannels = value;
            }
        }

        /// <summary>
        /// The total number of channels in the analog raw data.
        /// </summary>
        public int TotalAnalogChannels
        {
            get
            {
                return _totalAnalogChannels;
            }

            set
            {
                _totalAnalogChannels = value;
            }
        }

        /// <summary>
        /// The total number of channels selected automatically or manually during the export.
        /// </summary>
        public int SelectedAnalogChannels
        {
            get
            {
                return _selectedAnalogChannels;
            }

            set
            {
                _selectedAnalogChannels = value;
            }
        }

        /// <summary>
        /// Total number of channels in the gyroscope data.
        /// </summary>
        public int TotalGyroscopeChannels
        {
            get
            {
                return _totalGyroscopeChannels;
            }

            set
            {
                _totalGyroscopeChannels = value;
            }
        }

        /// <summary>
        /// Number of gyroscope channels selected during the export.
        /// </summary>
        public int SelectedGyroscopeChannels
        {
            get
            {
                return _selectedGyroscopeChannels;
            }

            set
            {
                _selectedGyroscopeChannels = value;
            }
        }

        /// <summary>
        /// Total number of channels in the acceleration data.
        /// </summary>
        public int TotalAccelerationChannels
        {
            get
            {
                return _totalAccelerationChannels;
            }

            set
            {
                _totalAccelerationChannels = value;
            }
        }

        /// <summary>
        /// Number of acceleration channels selected during the export.
        /// </summary>
        public int SelectedAccelerationChannels
        {
            get
            {
                return _selectedAccelerationChannels;
            }

            set
            {
                _selectedAccelerationChannels = value;
            }
        }

        /// <summary>
        /// The total number of channels in the opto stimulation data.
        /// </summary>
        public int TotalOptoStimChannels
        {
            get
            {
                return _totalOptoStimChannels;
            }

            set
            {
                _totalOptoStimChannels = value;
            }
        }

        /// <summary>
        /// The total number of channels selected automatically or manually during the export.
        /// </summary>
        public int SelectedOptoStimChannels
        {
            get
            {
                return _selectedOptoStimChannels;
            }

            set
            {
                _selectedOptoStimChannels = value;
            }
        }

        /// <summary>
        /// The total number of channels in the digital raw data.
        /// </summary>
        public int TotalDigitalChannels
        {
            get
            {
                return _totalDigitalChannels;
            }

            set
            {
                _totalDigitalChannels = value;
            }
        }

        /// <summary>
        /// The total number of channels selected automatically or manually during the export.
        /// </summary>
        public int SelectedDigitalChannels
        {
            get
            {
                return _selectedDigitalChannels;
            }

            set
            {
                _selectedDigitalChannels = value;
            }
        }

        /// <summary>
        /// The total number of channels in the spike data.
        /// </summary>
        public int TotalSpikeTimestampChannels
        {
            get
            {
                return _totalSpikeTimestampChannels;
            }

            set
            {
                _totalSpikeTimestampChannels = value;
            }
        }

        /// <summary>
        /// The total number of channels selected automatically or manually during the export.
        /// </summary>
        public int SelectedSpikeTimestampChannels
        {
            get
            {
                return _selectedSpikeTimestampChannels;
            }

            set
            {
                _selectedSpikeTimestampChannels = value;
            }
        }

        /// <summary>
        /// The total number of channels in the spike raw data.
        /// </summary>
        public int TotalSpikeCutoutChannels
        {
            get
            {
                return _totalSpikeCutoutChannels;
            }

            set
            {
                _totalSpikeCutoutChannels = value;
            }
        }

        /// <summary>
        /// The total number of channels selected automatically or manually during the export.
        /// </summary>
        public int SelectedSpikeCutoutChannels
        {
            get
            {
                return _selectedSpikeCutoutChannels;
            }

            set
            {
                _selectedSpikeCutoutChannels = value;
            }
        }

        /// <summary>
        /// The total number of channels in the quality data.
        /// </summary>
        public int TotalQualityChannels
        {
            get
            {
                return _totalQualityChannels;
            }

            set
            {
                _totalQualityChannels = value;
            }
        }

        /// <summary>
        /// The total number of channels in the TBSI quality data.
        /// </summary>
        public int TotalTbsiQualityChannels
        {
            get
            {
                return _totalTbsiQualityChannels;
            }

            set
            {
                _totalTbsiQualityChannels = value;
            }
        }

        /// <summary>
        /// The total number of channels selected automatically or manually during the export.
        /// </summary>
        public int SelectedQualityChannels
        {
            get
            {
                return _selectedQualityChannels;
            }

            set
            {
                _selectedQualityChannels = value;
            }
        }

        /// <summary>
        /// The total number of TBSI channels selected by the user
        /// </summary>
        public int SelectedTbsiQualityChannels
        {
            get { return _selectedTbsiQualityChannels; }
            set { _selectedTbsiQualityChannels = value; }
        }

        /// <summary>
        /// Recording start time.
        /// </summary>
        public DateTime TimeRecorderStart
        {
            get
            {
                return _timeRecorderStart;
            }

            set
            {
                _timeRecorderStart = value;
            }
        }

        /// <summary>
        /// Recording end time.
        /// </summary>
        public DateTime TimeRecorderStop
        {
            get
            {
                return _timeRecorderStop;
            }

            set
            {
                _timeRecorderStop = value;
            }
        }

        /// <summary>
        /// Time of the first recorded data.
        /// </summary>
        public DateTime TimeFirstRecordedData
        {
            get
            {
                return _timeFirstRecordedData;
            }

            set
            {
                _timeFirstRecordedData = value;
            }
        }

        /// <summary>
        /// Recording start trigger type. Used in multi recording start and stop type.
        /// </summary>
        public EnTriggerType StartTriggerType
        {
            get
            {
                return _startTriggerType;
            }

            set
            {
                _startTriggerType = value;
            }
        }

        /// <summary>
        /// Recording end(stop) trigger type. Used in multi recording start and stop type.
        /// </summary>
        public EnTriggerType StopTriggerType
        {
            get
            {
                return _stopTriggerType;
            }

            set
            {
                _stopTriggerType = value;
            }
        }

        /// <summary>
        /// Recording start trigger reason stream GUID. Used in multi recording start and stop type.
        /// </summary>
        public System.Guid StartTriggerStreamGuid
        {
            get
            {
                return _startTriggerStreamGuid;
            }

            set
            {
                _startTriggerStreamGuid = value;
            }
        }

        /// <summary>
        /// Recording stop trigger reason stream GUID. Used in multi recording start and stop type.
        /// </summary>
        public System.Guid StopTriggerStreamGuid
        {
            get
            {
                return _stopTriggerStreamGuid;
            }

            set
            {
                _stopTriggerStreamGuid = value;
            }
        }

        /// <summary>
        /// The size of the original binary file. It is designed mainly for progress measuring.
        /// </summary>
        public long FileSize
        {
            get
            {
                return _fileSize;
            }

            set
            {
                _fileSize = value;
            }
        }

        /// <summary>
        /// The size of the original binary file(FileSize) in the string format.
        /// </summary>
        public string FileSizeString
        {
            get
            {
                // Thresholds are 1024 and 1048576 (1024 * 1024) bytes; division is integer, so
                // 1536 bytes shows as "1 KB" and 1572864 bytes as "1 MB".
                if (FileSize < 1024)
                {
                    return string.Format(@"{0} Byte", FileSize);
                }

                if (FileSize < 1048576)
                {
                    return string.Format(@"{0} KB", FileSize / 1024);
                }

                // Sizes of a gigabyte or more are still reported in MB, so 3221225472 bytes shows
                // as "3072 MB".
                return string.Format("{0} MB", FileSize / 1048576);
            }
        }

        /// <summary>
        /// Hold the setting file problem.
        /// </summary>
        public EnDataFileErrorType DataFileErrorType
        {
            get
            {
                return _dataFileErrorType;
            }

            set
            {
                _dataFileErrorType = value;
            }
        }

        /// <summary>
        /// specifies dataArray after creationof MultiWell settings
        /// </summary>
        public string DataSource
        {
            get
            {
                return _dataSource;
            }

            set
            {
                _dataSource = value;
            }
        }

        /// <summary>
        /// Get/Set List of the data arrays available.
        /// </summary>
        public List<string> ArrayNames
        {
            get
            {
                return _arrayNames;
            }

            set
            {
                _arrayNames = value;
            }
        }

        /// <summary>
        /// Return the currently selected array name based on the current index
        /// </summary>
        public string SelectedArrayName
        {
            get
            {
                // Without a layout there is no way to map the index to a name, so an empty string
                // is returned instead of throwing.
                if (this.MeaLayout == null)
                {
                    return string.Empty;
                }

                // The name depends on SelectedArrayIndex, which GetSettingsFileInfoForFileList
                // sets to 0; changing the index changes the name returned here.
                return this.MeaLayout.GetArrayNameFromArrayIndex(this.SelectedArrayIndex);
            }
        }

        /// <summary>Gets information about how the array being read fits into the numbering used in a MultiLinear system.
        /// Can return null.</summary>
        public MultiLinearLayoutInfo MultiLinearLayoutInfo
        {
            get { return this._multiLinearLayoutInfo; }
            set { this._multiLinearLayoutInfo = value; }
        }

        /// <summary>
        /// Which MultiLinear configuration is recorded in this file? 0=single device; 1=Hub2; 2=Hub3 or 8-plexer
        /// </summary>
        public int MultiLinearType
        {
            get { return this._multiLinearType; }
            set { this._multiLinearType = value; }
        }

        /// <summary>
        /// The third party vendor of a Multiwell system; defaults to null
        /// </summary>
        public string ThirdPartyVendor
        {
            get { return this._thirdPartyVendor; }
            set { this._thirdPartyVendor = value; }
        }

        /// <summary>
        /// 0=single, 1=2 Amps and 1 Hub, 2=6 amps and one hub, 3=16 amps and audio hub; also see W2100MultiWell
        /// </summary>
        public int MultiwellType
        {
            get { return _multiwellType; }
            set { _multiwellType = value; }
        }

        /// <summary>
        /// true if used by a multi-amp system (one or more amps combined by multi-file multiwell software). multiwellTyp will be 1, 2, or 3.
        /// </summary>
        public bool W2100MultiWell
        {
            get { return _w2100MultiWell; }
            set { _w2100MultiWell = value; }
        }

        /// <summary>
        /// Stores the information read from the MEA configuration file(*.branelor).
        /// </summary>
        public Branelor.MeaConfigurations.MeaLayout MeaLayout
        {
            get
            {
                return this._meaLayout;
            }

            set
            {
                this._meaLayout = value;
            }
        }

        /// <summary>
        /// SelectedArrayIndex Property
        /// </summary>
        public int SelectedArrayIndex
        {
            get
            {
                return _selectedArrayIndex;
            }

            set
            {
                _selectedArrayIndex = value;
            }
        }

        /// <summary>Returns a duration string formatted as "hh:mm:ss".</summary>
        public virtual string Duration
        {
            get
            {
                // A positive RecordingDuration takes precedence; the recorder start and stop times
                // are used only when it is zero or negative.
                long duration = this.RecordingDuration;
                if (duration > 0)
                {
                    int d = 0;
                    int h = 0;
                    int m = 0;
                    int s = 0;
                    // The value is passed as the milliseconds argument, so RecordingDuration, in
                    // 100 ns ticks, is divided by 10000; TimeSpan normalizes overflowing
                    // milliseconds into seconds, minutes and hours.
                    int ms = (int)(this.RecordingDuration / 10000);

                    TimeSpan t = new TimeSpan(d, h, m, s, ms);

                    // Whole days are counted into the hours, so a span of 25 hours shows as
                    // "25:00:00".
                    return string.Format("{0:D2}:{1:D2}:{2:D2}", (int)t.TotalHours, t.Minutes, t.Seconds);
                } // end if duration > 0
                else
                {
                    // streaming file (duration is negative or 0)
                    if (this.TimeRecorderStop - this.TimeRecorderStart > TimeSpan.Zero)
                    {
                        TimeSpan sessionDuration = this.TimeRecorderStop - this.TimeRecorderStart;
                        // As above, whole days are counted into the hours, so a session of 26 hours
                        // 5 minutes shows as "26:05:00".
                        return string.Format("{0:D2}:{1:D2}:{2:D2}", (int)sessionDuration.TotalHours, sessionDuration.Minutes, sessionDuration.Seconds);
                    } // end if duration non-zero
                    else
                        return "N/A";
                }
            }
        }

        /// <summary>
        /// recording duration
        /// </summary>
        public long RecordingDuration
        {
            // Positive values take precedence in Duration; zero or negative values make Duration
            // fall back to the recorder start and stop times.
            get { return _recordingDuration; }
            set { _recordingDuration = value; }
        }

        /// <summary>
        /// In a multi-amp file, the device used to record the data described here.
        /// </summary>
        public DeviceID DeviceID
        {
            get { return _deviceID; }
            set { _deviceID = value; }
        }

        /// <summary>
        /// True when all data from a multi-device experiment were collected in this one file.
        /// </summary>
        public bool AllInOneFile
        {
            get { return _allInOneFile; }
            set { _allInOneFile = value; }
        }
        #endregion /* declr_properties */

        /// <summary>
        /// Get information about the file from the file.
        /// </summary>
        /// <param name="dataFilePath">This is the actual data file from which the settings are to be read, So the extension "raw" is mandatory if not given</param>
        public static ResultTuple GetSettingsFileInfoForFileList(string dataFilePath, string cfgFilePath, out SettingsFileInfo info, bool doLoadExperimentInfo)
        {
            // Only the file name without extension is kept, so a data file path with any
            // extension, or none, yields the same base name used for the settings file.
            string baseFileName = Path.GetFileNameWithoutExtension(dataFilePath);            
            
            // GetDirectoryName returns null for a root path and throws on an invalid path; the
            // result is used both to open the settings and as PathToDataFiles.
            string directoryName = Path.GetDirectoryName(dataFilePath);

            var fileHandler = new SettingsFileHandler(directoryName, cfgFilePath);
            ExperimentSettingsInfo expSettingsInfo;
            StreamSettingsPersistent streamSettings;
            
            // The out parameters streamSettings and expSettingsInfo are read only when the result
            // is OK.
            var openSettingsResult = fileHandler.OpenSettingsFile(baseFileName, out streamSettings, doLoadExperimentInfo, out expSettingsInfo);

            if (openSettingsResult.IsOK())
            {
                // The instance is created with the settings and sampled-data extensions from the
                // handler and the stream settings, so GetAllFilesBelongingToBaseName builds paths
                // with those same extensions.
                info = new SettingsFileInfo(SettingsFileHandler.SettingsExtension, StreamSettingsPersistent.SampledDataFileExtension);

                info.ExperimentSettingsInfo = expSettingsInfo;
                info.FileGuid = streamSettings.RecorderDataFileSettings.FileGuid;
                info.FileDate = streamSettings.RecorderDataFileSettings.FileDate;
                info.CultureName = streamSettings.RecorderDataFileSettings.CultureName;
                info.PathToDataFiles = directoryName;
                // BaseFileName and FileName both receive the extensionless name;
                // GetAllFilesBelongingToBaseName combines BaseFileName with PathToDataFiles, so
                // both must be set before it is called.
                info.BaseFileName = baseFileName;
                info.FileName = baseFileName;

                // MakeSettingsFileInfo runs after the path and name fields are set and before the
                // error type, layout and multi-device fields below, so those later assignments
                // take precedence over anything it sets for the same members.
                streamSettings.MakeSettingsFileInfo(info, true);

                // NoError is set again after MakeSettingsFileInfo, so any error type that call
                // assigns is overwritten here.
                info.DataFileErrorType = EnDataFileErrorType.NoError;
                info.SelectedArrayIndex = 0;
                // The layout is read from all the stream settings; SelectedArrayName returns an
                // empty string when this is null.
                info.MeaLayout = BranelorSDK.Core.Streams.StreamSettings.GetMeaLayout(streamSettings.AllSettings);
                // May be null on a single-device layout; GetMultiLinearSerialNumbers then returns
                // null.
                info.MultiLinearLayoutInfo = streamSettings.RecorderDataFileSettings.MultiLinearLayoutInfo;
                info.MultiLinearType = streamSettings.RecorderDataFileSettings.MultiLinearType;
                info.MultiwellType = streamSettings.RecorderDataFileSettings.MultiwellType;

                //Get file Size from file and store it in SettingsFileInfo structure
                StreamSettingsPersistent.GetRawDataFileSize(info);
            }
            else
            {
                // On failure the out parameter is null and the failing result is returned, so
                // callers must check the result before using info.
                info = null;
            }
            return openSettingsResult;
        }

        /// <summary>
        /// The extensions are stored as given and used by GetAllFilesBelongingToBaseName to build
        /// file names; the error type starts as NoError and the array-name list starts empty, not
        /// null.
        /// </summary>
        public SettingsFileInfo(string settingsFileExtension, string rawDataFileExtension)
        {
            SettingsExtension = settingsFileExtension;
            RawDataExtension = rawDataFileExtension;
            ArrayNames = new List<string>();
            DataFileErrorType = EnDataFileErrorType.NoError;
        }

        /// <summary>
        /// Gets the experiment information.
        /// </summary>
        /// <returns>Experiment File Info</returns>
        public ExperimentFileInfo GetExperimentFileInfo()
        {
            // Only the base name, directory, description and file date are copied; the file name
            // has no extension.
            ExperimentFileInfo expFileInfo = new ExperimentFileInfo()
            {
                FileName = _baseFileName,
                FileDirectory = _pathToDataFile,
                Description = _description,
                FileDate = _fileDate
            };

            return expFileInfo;
        }

        /// <summary>Is the file recorded with a MultiLinear system?</summary>
        /// <returns>true if the MultiLinearType member is greater than 0, false otherwise.</returns>
        public bool IsMultiLinearLayout()
        {
            // Zero means a single device; any positive value counts as MultiLinear, including
            // values beyond the documented 1 and 2.
            return this.MultiLinearType > 0;
        }

        /// <summary>Helper method to return the SerialNumbers of the amplifiers used with a MultiLinear system.</summary>
        /// <returns>The ordered list of SN's. Can return null, for example on a single device layout.</returns>
        public List<string> GetMultiLinearSerialNumbers()
        {
            // Returns null rather than an empty list when no MultiLinear layout info was read, so
            // callers must check for null.
            if (this.MultiLinearLayoutInfo != null)
            {
                return this.MultiLinearLayoutInfo.GetSerialNumbers();
            }
            else
            {
                return null;
            }
        }

        /// <summary>Get all the recorded files based on the base file name</summary>
        /// <returns>List of raw data files with full path</returns>
        public System.Collections.Generic.List<string> GetAllFilesBelongingToBaseName()
        {
            // The list is built in a fixed order: settings file, raw data file or files,
            // experiment template file, then ".cs5" files. Entries are added whether or not the
            // file exists, except those found by directory search.
            List<string> _allFilesList = new List<string>();

            // Path.Combine throws if PathToDataFiles or BaseFileName is null, so both must be set
            // first.
            string baseFilename = Path.Combine(this.PathToDataFiles, this.BaseFileName);
            string filePath;

            // Access for SettingsFile
            filePath = Path.ChangeExtension(baseFilename, this.SettingsExtension);
            _allFilesList.Add(filePath);
            // DirectoryInfo does not check that the directory exists; the GetFiles calls below
            // throw if it is missing.
            DirectoryInfo dirInfo = new DirectoryInfo(this.PathToDataFiles);

            // A single-file recording adds one raw path built from the base name, whether or not
            // the file exists.
            if (!this.IsMultiFile)
            {
                filePath = Path.ChangeExtension(baseFilename, this.RawDataExtension);
                _allFilesList.Add(filePath);
            }
            else
            {
                // Multi-file recordings are matched as "<base>_W*_<ext>", with the raw extension
                // given with its leading dot, e.g. "rec_W*_.raw".
                string rawMultiFileName = string.Format(@"{0}_W*_{1}", this.BaseFileName, this.RawDataExtension);
                FileInfo[] fileInfoArray = dirInfo.GetFiles(rawMultiFileName);

                for (int i = 0; i < fileInfoArray.Length; i++)
                {
                    FileInfo fileInfo = fileInfoArray[i];
                    // The found name is rebuilt in PathToDataFiles with the raw extension applied
                    // again, so the path matches the name GetFiles returned.
                    string filepath = Path.ChangeExtension(Path.Combine(this.PathToDataFiles, fileInfo.Name), this.RawDataExtension);
                    _allFilesList.Add(filepath);
                }
            }

            // Access for ExpTemplateSettingsFile
            filePath = Path.ChangeExtension(baseFilename, FileFormatStrings.ExperimentTemplateFileExtension);
            _allFilesList.Add(filePath);

            // Access for filter settings file
            FileInfo[] fileInfoArray2 = dirInfo.GetFiles(this.BaseFileName + ".*");

            for (int i = 0; i < fileInfoArray2.Length; i++)
            {
                FileInfo fileInfo = fileInfoArray2[i];
                // The comparison is case-sensitive, so a file ending in ".CS5" is not added.
                if (fileInfo.Extension == ".cs5")
                {
                    // The full name from the directory listing is used here, unlike the paths
                    // built from the base name above.
                    _allFilesList.Add(fileInfo.FullName);
                }
            }

            // The list always contains at least the settings and experiment template paths, even
            // when no raw data file is found.
            return _allFilesList;
        }
    }
}
