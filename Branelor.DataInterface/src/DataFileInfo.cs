using Branelor.MeaConfigurations;
using Branelor.Tools;
using Branelor.DeviceTools;
using System;
using System.Collections.Generic;
using YAXLib;
using BranelorSDK.Core.Instruments.TriggerHandling;

namespace Branelor.DataInterface
{
    public class DataFileInfo
    {
        #region members
        private List<ReRecordingInfo> reRecordingInfos;
        private int version;
        private bool allInOneFile;
        private int multiwellType;
        private int multiLinearType;
        private bool w2100MultiWell;

        private MeaLayout meaLayoutElectrode; // this layout contains the assignments of the electrode geometry, there are possibly islands
        private MeaLayout meaLayoutAnalog;  // this layout describes the raw data channels (note: 2nd amplifier output is also stored here)
        private MeaLayout meaLayoutDigital; // this layout contains pin values
        private MeaLayout meaLayoutSideband;
        private MeaLayout meaLayoutQuality; // this layout contains the quality data (a) wells: const, (b) linear: electrodes
        private MeaLayout meaLayoutTbsiQuality; // this layout contains the quality data (a) wells: const, (b) linear: electrodes
        private MultiLinearLayoutInfo multiLinearLayoutInfo;
        private DateTime dateTimeRecorderStart;
        private DateTime dateTimeRecorderStop;
        private Int64 firstTimeStamp;
        private Int64 timeOffsetFirstRecordedData;
        private Int64 explorerTimeWindowStart;
        private Int64 explorerTimeWindowStop;
        private bool isExplorerTimeWindowUsed;
        private Int64 triggerStart;
        private Int64 triggerStop;
        private Int64 timeOffsetLastRecordedData;
        private string swVersion;
        private string dataSource;
        private DeviceID deviceID;
        private Guid fileGuid;
        private DateTime fileDate;
        private string cultureName;
        private EnTriggerType startTriggerType;
        private EnTriggerType stopTriggerType;
        private Guid startTriggerStreamGuid;
        private Guid stopTriggerStreamGuid;
        #endregion

        #region Constructor
        public DataFileInfo( // ctor for non recorded data (applications!)
            )
        {
            // Sets the format version written by new instances; on load the YAX default of 1
            // applies only when the Version attribute is missing, so files without it read as
            // version 1.
            Version = 2;
        }
        #endregion

        #region Properties
        // mandatory files
        /// <summary>
        /// contains informatino abour re recordings (loosing connection during recording
        /// Note: Serialize ReRecordingInfos only if RE-Recordings are available
        /// </summary>
        [YAXErrorIfMissed(YAXExceptionTypes.Ignore, DefaultValue = null)] // avoid exceptions while deserializing old Data
        public List<ReRecordingInfo> ReRecordingInfos { get { return reRecordingInfos; } set { reRecordingInfos = value; } }

        /// <summary>
        /// data file format version
        /// </summary>
        [YAXAttributeForClass]
        [YAXErrorIfMissed(YAXExceptionTypes.Ignore, DefaultValue = 1)]
        public int Version { get { return version; } private set { version = value; } }

        /// <summary>
        /// true, if all analog data of all devices within a device-group share one single data file
        /// </summary>
        public bool AllInOneFile { get { return allInOneFile; } set { allInOneFile = value; } }

        /// <summary>
        /// 0 = MEA2100 recorded w/o using islands, >0 islands are formed of adjacent electrode columns, 1 = row-wise, 2 = column-wise, 3 = rectangular
        /// </summary>
        public int MultiwellType { get { return multiwellType; } set { multiwellType = value; } }

        /// <summary>
        /// multi linear type is only set if >0, otherwise NITEs and random is used
        /// </summary>
        [YAXErrorIfMissed(YAXExceptionTypes.Ignore, DefaultValue = 0)] // avoid exceptions while deserializing old Data
        public int MultiLinearType { get { return multiLinearType; } set { multiLinearType = value; } }


        /// <summary>
        /// true, if W2100 with multiwell is to be interpreted
        /// </summary>
        [YAXAttributeForClass]
        [YAXErrorIfMissed(YAXExceptionTypes.Ignore, DefaultValue = false)] // avoid exceptions while deserializing old Data
        public bool W2100MultiWell { get { return w2100MultiWell; } set { w2100MultiWell = value; } }

        /// <summary>
        /// contains only the map to the electrode geometry of the layout: 
        /// - The ChannelID contains electrodeNumber. 
        /// - The ElectrodeNumber is set to Constant.InvalidElectrodeNumber. 
        /// - The Pin parameter contains the 0P2100 pin number.
        /// </summary>
        [YAXErrorIfMissed(YAXExceptionTypes.Warning)]
        public MeaLayout MeaLayoutElectrode { get { return meaLayoutElectrode; } set { meaLayoutElectrode = value; } }
        /// <summary>
        /// The electrode layout has a public getter and setter, so YAXLib writes it and fills it
        /// when loading; other code reads it through this internal getter.
        /// </summary>
        internal MeaLayout GetElectrodeLayout() { return meaLayoutElectrode; }

        /// <summary>
        /// contains only the map to the electrode geometry of the layout: 
        /// - The ChannelID contains electrode number
        /// - For relocated electrodes the ElectrodeNumber contains the electrode number of the relocated electrode. 
        /// - The Pin parameter contains the 0P2100
        /// </summary>
        [YAXErrorIfMissed(YAXExceptionTypes.Warning)]
        public MeaLayout MeaLayoutAnalog { get { return meaLayoutAnalog; } set { meaLayoutAnalog = value; } }
        /// <summary>
        /// The analog layout is exposed like the electrode layout: YAXLib writes and reads it through
        /// the public property, other code through this internal getter.
        /// </summary>
        internal MeaLayout GetAnalogLayout() { return meaLayoutAnalog; }

        /// <summary>
        /// contains only the map to the electrode geometry of the layout: 
        /// - The ChannelID contains electrodeNumber. 
        /// - The ElectrodeNumber is set to Constant.InvalidElectrodeNumber. 
        /// - The Pin parameter contains the 0P2100 pin number.
        /// </summary>
        [YAXErrorIfMissed(YAXExceptionTypes.Warning)]
        public MeaLayout MeaLayoutDigital { get { return meaLayoutDigital; } set { meaLayoutDigital = value; } }
        /// <summary>
        /// The digital layout is also written and read by YAXLib through the public property, and by
        /// other code through this internal getter.
        /// </summary>
        internal MeaLayout GetDigitalLayout() { return meaLayoutDigital; }

        /// <summary>
        /// contains only the map to the electrode geometry of the layout: 
        /// - The ChannelID contains sideband trigger source instance. 
        /// - The ElectrodeNumber is set to Constant.InvalidElectrodeNumber.
        /// </summary>
        [YAXErrorIfMissed(YAXExceptionTypes.Warning)]
        public MeaLayout MeaLayoutSideband { get { return meaLayoutSideband; } set { meaLayoutSideband = value; } }

        /// <summary>
        /// contains the quality data (a) wells: const, (b) linear: electrodes
        /// </summary>
        [YAXErrorIfMissed(YAXExceptionTypes.Warning)]
        public MeaLayout MeaLayoutQuality { get { return meaLayoutQuality; } set { meaLayoutQuality = value; } }

        /// <summary>
        /// contains the quality data (a) wells: const, (b) linear: electrodes
        /// </summary>
        [YAXErrorIfMissed(YAXExceptionTypes.Warning)]
        public MeaLayout MeaLayoutTbsiQuality { get { return meaLayoutTbsiQuality; } set { meaLayoutTbsiQuality = value; } }

        /// <summary>
        /// Missing in older files; deserialization leaves it null, so readers must check for null
        /// before use.
        /// </summary>
        [YAXErrorIfMissed(YAXExceptionTypes.Ignore, DefaultValue = null)]  // avoid exceptions while deserializing old Data 
        public MultiLinearLayoutInfo MultiLinearLayoutInfo { get { return multiLinearLayoutInfo; } set { multiLinearLayoutInfo = value; } }

        /// <summary>
        /// the absolute time for time offsets t=0 (MCSviewer: DateTimeFirstRecordedData + offset)
        /// </summary>
        [YAXFormat("O")]
        public DateTime DateTimeRecorderStart { get { return dateTimeRecorderStart; } set { dateTimeRecorderStart = value; } }
        /// <summary>
        /// 100 ns tick
        /// </summary>
        [YAXFormat("O")]
        public DateTime DateTimeRecorderStop { get { return dateTimeRecorderStop; } set { dateTimeRecorderStop = value; } }
        /// <summary>
        /// 100 ns tick, default = 0, the internal time stamp of the BRANELORRack (can be used to correlate recordings to other time stamps)
        /// </summary>
        [YAXErrorIfMissed(YAXExceptionTypes.Ignore, DefaultValue = 0)] // avoid exceptions while deserializing old Data
        public Int64 FirstTimeStamp { get { return firstTimeStamp; } set { firstTimeStamp = value; } }
        /// <summary>
        /// 100 ns tick, default = 0, time offset in respect to start of recording
        /// </summary>
        public Int64 TimeOffsetFirstRecordedData { get { return timeOffsetFirstRecordedData; } set { timeOffsetFirstRecordedData = value; } }
        /// <summary>
        /// 100 ns tick, optional, default = -1, values initialized later with data length
        /// </summary>
        [YAXErrorIfMissed(YAXExceptionTypes.Ignore, DefaultValue = -1)] // avoid exceptions while deserializing old Data
        public Int64 ExplorerTimeWindowStart { get { return explorerTimeWindowStart; } set { explorerTimeWindowStart = value; } }
        /// <summary>
        /// 100 ns tick, optional, default = -1, values initialized later with data length
        /// </summary>
        [YAXErrorIfMissed(YAXExceptionTypes.Ignore, DefaultValue = -1)] // avoid exceptions while deserializing old Data
        public Int64 ExplorerTimeWindowStop { get { return explorerTimeWindowStop; } set { explorerTimeWindowStop = value; } }
        /// <summary>
        /// (Version >= 2) true, if trigger handling is active
        /// ture was used before Version 2
        /// </summary>
        [YAXErrorIfMissed(YAXExceptionTypes.Ignore, DefaultValue = false)] // avoid exceptions while deserializing old Data
        public bool IsExplorerTimeWindowUsed { get { return isExplorerTimeWindowUsed; } set { isExplorerTimeWindowUsed = value; } }
        /// <summary>
        /// (Version >= 2) 100 ns tick, optional, default = 0, trigger events are not available at timeOffsetFirstRecordedData, first event can still be at TriggerStart > 0
        /// </summary>
        [YAXErrorIfMissed(YAXExceptionTypes.Ignore, DefaultValue = 0)] // avoid exceptions while deserializing old Data
        public Int64 TriggerStart { get { return triggerStart; } set { triggerStart = value; } }
        /// <summary>
        /// (Version >= 2) optional, default = 0, if ExplorerTimeWindowStop from Trigger, then not available at timeOffsetLastRecordedData - ExplorerTimeWindowStop 
        /// </summary>
        [YAXErrorIfMissed(YAXExceptionTypes.Ignore, DefaultValue = 0)] // avoid exceptions while deserializing old Data
        public Int64 TriggerStop { get { return triggerStop; } set { triggerStop = value; } }

        /// <summary>
        /// calculated time offset for property DateTimeFirstRecordedData
        /// </summary>
        [YAXDontSerialize]
        public DateTime DateTimeFirstRecordedData { get { return DateTimeRecorderStart + new TimeSpan(TimeOffsetFirstRecordedData); } }
        /// <summary>
        /// calculated duration
        /// </summary>
        [YAXDontSerialize]
        public Int64 Duration { get { return TimeOffsetLastRecordedData - TimeOffsetFirstRecordedData; } } // 100 ns tick

        /// <summary>
        /// 100 ns tick, time offset in respect to start of recording
        /// </summary>
        public Int64 TimeOffsetLastRecordedData { get { return timeOffsetLastRecordedData; } set { timeOffsetLastRecordedData = value; } }
        /// <summary>
        /// calculated time offset for property DateTimeLastRecordedData
        /// </summary>
        [YAXDontSerialize]
        public DateTime DateTimeLastRecordedData { get { return DateTimeRecorderStart + new TimeSpan(TimeOffsetLastRecordedData); } }

        public string SwVersion { get { return swVersion; } set { swVersion = value; } }
        public string DataSource { get { return dataSource; } set { dataSource = value; } }
        /// <summary>
        /// optional (info)
        /// </summary>
        public DeviceID DeviceID { get { return deviceID; } set { deviceID = value; } }

        /// <summary>
        /// optional (info) / not serialized
        /// </summary>
        [YAXDontSerializeAttribute]
        public Guid FileGuid { get { return fileGuid; } set { fileGuid = value; } }
        /// <summary>
        /// optional (info) / not serialized
        /// </summary>
        [YAXDontSerializeAttribute]
        public DateTime FileDate { get { return fileDate; } set { fileDate = value; } }
        /// <summary>
        /// (Version >= 1) not serialized
        /// <para> CultureName cannot be set via constructor like: if(HasNonEmptyValue(attEl)) t.CultureName = attEl.Value;</para> 
        /// <para> MaxLength (filename  length is limited so use short type abreviation)</para>
        /// </summary>
        [YAXDontSerializeAttribute]
        public string CultureName { get { return cultureName; } set { cultureName = value; } }

        /// <summary>
        /// optional (info), for checking if this type of trigger is supported by MCDataTool
        /// </summary>
        [YAXDontSerializeAttribute]
        public EnTriggerType StartTriggerType { get { return startTriggerType; } set { startTriggerType = value; } }

        /// <summary>
        /// optional (info), for checking if this type of trigger is supported by MCDataTool
        /// </summary>
        [YAXDontSerializeAttribute]
        public EnTriggerType StopTriggerType { get { return stopTriggerType; } set { stopTriggerType = value; } }

        /// <summary>
        /// (Version >= 5) optional, if valid (!= Guid.Empty), this is the instance identifier of the trigger timestream (TriggerManagerCore.StreamGUID)
        /// </summary>
        [YAXDontSerializeAttribute]
        public Guid StartTriggerStreamGuid { get { return startTriggerStreamGuid; } set { startTriggerStreamGuid = value; } }

        /// <summary>
        /// (Version >= 5) optional, if valid (!= Guid.Empty), this is the instance identifier of the trigger timestream (TriggerManagerCore.StreamGUID)
        /// </summary>
        [YAXDontSerializeAttribute]
        public Guid StopTriggerStreamGuid { get { return stopTriggerStreamGuid; } set { stopTriggerStreamGuid = value; } }
        #endregion

        #region Methods

        public string GetXmlString()
        {
            // Writes only the members not marked YAXDontSerialize, so FileGuid, FileDate,
            // CultureName, the trigger types and the stream GUIDs are never written and come back
            // as default values after a load.
            return YaxSerialization.ToXmlString(this);
        }

        public static ResultTuple FromXmlString(string xmlString, out DataFileInfo settings)
        {
            // Only errors throw; a missing layout element, which is marked as a warning, does not
            // stop the load and leaves that layout null.
            return YaxSerialization.FromXmlString<DataFileInfo>(xmlString, out settings, YAXExceptionHandlingPolicies.ThrowErrorsOnly);
        }

        /// <summary>
        /// returns true, if multiLinearType is valid > 0
        /// </summary>
        /// <returns></returns>
        public bool IsMultiLinearLayout()
        {
            // Zero or a negative value both count as no multi-linear layout, and old files without
            // the element load as 0.
            return (MultiLinearType > 0);
        }
        #endregion

    }
}
