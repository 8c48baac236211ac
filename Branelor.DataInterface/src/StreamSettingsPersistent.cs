/*
 * Holds the stream settings of one recording together with its data-file description, answers
 * typed queries over them, summarizes them for display and stores them as XML. Every query scans
 * AllSettings and picks entries by the StreamType and SpecificType pair of each StreamID, and the
 * MeaLayout getters build on the matching Has and Get pairs. MakeSettingsFileInfo runs those
 * queries to fill a SettingsFileInfo, including IsMultiFile and ArrayNames. GetRawDataFileSize
 * reads those two values, plus path, base name and extension set elsewhere, so it has to run after
 * MakeSettingsFileInfo. ToXmlString and FromXmlString share one layout: a StreamSettingsAll root
 * with a Version attribute, then the data-file element, then a StreamSettings wrapper holding one
 * element per setting.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Xml;
using Branelor.MeaConfigurations;
using Branelor.Tools;
using BranelorSDK.Core.Streams;


namespace Branelor.DataInterface
{


/// <summary>
/// Each Has method applies the same filter as its Get partner to the same list. A true Has
/// therefore means the matching Get returns a non-null entry, as long as AllSettings is not changed
/// in between.
/// </summary>
public class StreamSettingsPersistent
{
    /// <summary>
    /// Public and static, so one value serves every instance. GetDataFileName puts an underscore in
    /// front of it: with base name "rec" and no array or serial number, the result is "rec_.raw".
    /// </summary>
    public static string SampledDataFileExtension = ".raw";

    /// <summary>
    /// Both constructors set this to 2. FromXmlString replaces it with the parsed Version
    /// attribute, and ToXmlString writes it back as that attribute.
    /// </summary>
    public int Version { get; private set; }

    //#############################################
    /// <summary>
    /// Gets AllSettings
    /// </summary>
    //#############################################
    public List<StreamSettings> AllSettings { get; private set; }

    /// <summary>
    /// Describes the data file: the all-in-one flag, times, trigger GUIDs, and multiwell and
    /// multi-linear data. The parameterless constructor creates a fresh one, the other takes the
    /// caller's object, and FromXmlString replaces it with the parsed one.
    /// </summary>
    public DataFileInfo RecorderDataFileSettings { get; private set; }

    /// <summary>
    /// Builds the raw data file name from the base name, an underscore, an optional name followed
    /// by an underscore, and then SampledDataFileExtension. Unless AllInOneFile is set, at most one
    /// of array name and serial number may be non-empty. Example with base "rec": array "A" gives
    /// "rec_A_.raw", serial "123" gives "rec_123_.raw", and both empty gives "rec_.raw".
    /// </summary>
    public string GetDataFileName(string baseFileName, string selectedArrayName, string selectedSerialNumber)
    {
        // An all-in-one recording has a single file, so any array name or serial number passed in
        // is ignored.
        if (RecorderDataFileSettings.AllInOneFile)
        {
            return baseFileName + "_" + SampledDataFileExtension;
        }
        else
        {
            if (string.IsNullOrEmpty(selectedArrayName) && string.IsNullOrEmpty(selectedSerialNumber))
            {
                return baseFileName + "_" + SampledDataFileExtension;
            }

            // string.IsNullOrEmpty treats null and empty names alike, so either counts as "not
            // given".
            if (!string.IsNullOrEmpty(selectedArrayName) && string.IsNullOrEmpty(selectedSerialNumber))
            {
                return baseFileName + "_" + selectedArrayName + "_" + SampledDataFileExtension;
            }

            if (string.IsNullOrEmpty(selectedArrayName) && !string.IsNullOrEmpty(selectedSerialNumber))
            {
                return baseFileName + "_" + selectedSerialNumber + "_" + SampledDataFileExtension;
            }
        }

        // Reached only when AllInOneFile is false and both the array name and the serial number
        // are non-empty. In that case the caller gets null instead of a name.
        return null; // This is an invalid file naming situation!
    }

    //#############################################
    /// <summary>
    /// Gets an SampledDataStreamSettings that specifies a regular electrode/electrode channel data stream.
    /// </summary>
    /// <returns></returns>
    //#############################################
    public SampledDataStreamSettings GetElectrodeRawDataSettings()
    {
        // OfType drops plain StreamSettings entries before the ID test. FirstOrDefault returns the
        // first match in list order, or null when AllSettings holds no match.
        return AllSettings.OfType<SampledDataStreamSettings>().FirstOrDefault(
            o => o.StreamID.StreamType == EnStreamType.SampledData &&
                 o.StreamID.SpecificType == EnStreamSpecificType.Electrode);
    }

    //#############################################
    /// <summary>
    /// Gets whether this StreamSettingsAll contains an SampledDataStreamSettings that specifies a regular electrode/electrode channel data stream.
    /// </summary>
    /// <returns></returns>
    //#############################################
    public bool HasElectrodeRawData()
    {
        return GetElectrodeRawDataSettings() != null;
    }

    //#############################################
    /// <summary>
    /// Gets the MeaLayout for the electrode/electrode channel stream
    /// </summary>
    /// <returns></returns>
    //#############################################
    public MeaLayout GetElectrodeMeaLayout()
    {
        // The check and the Get that follows each scan AllSettings, so the lookup runs twice. Both
        // use the same filter, which keeps the second call from returning null.
        if (!HasElectrodeRawData())
        {
            return null;
        }

        return GetElectrodeRawDataSettings().MeaLayout;
    }

    //#############################################
    /// <summary>
    /// Gets the MeaLayout that belongs to the part of this StreamSettingsPersistent that is associated
    /// with some physical MEA, as opposed to some HDMI connected system like a 1440.
    /// </summary>
    /// <returns></returns>
    //#############################################
    public MeaLayout GetGlobalMeaLayout()
    {
        // Delegates to the static helper on StreamSettings. That helper receives the whole list,
        // not only the electrode stream.
        return StreamSettings.GetMeaLayout(AllSettings);
    }

    //#############################################
    /// <summary>
    /// Gets an filter stream data stream settings list
    /// </summary>
    /// <returns></returns>
    //#############################################
    public List<StreamSettings> GetFilterDataSettings()
    {
        // Accepts StreamFilterData under two stream types, SampledData and
        // SampledDataAggregateFilter. Unlike the single-stream getters, this does not require
        // SampledDataStreamSettings. It keeps every match in list order and returns an empty list
        // when none fit.
        return AllSettings
            .Where(o => ((o.StreamID.StreamType == EnStreamType.SampledData &&
                          o.StreamID.SpecificType == EnStreamSpecificType.StreamFilterData) || 
                         (o.StreamID.StreamType == EnStreamType.SampledDataAggregateFilter &&
                          o.StreamID.SpecificType == EnStreamSpecificType.StreamFilterData)))
            .ToList();
    }

    //#############################################
    /// <summary>
    /// Gets whether this StreamSettingsAll contains an SampledDataStreamSettings that specifies a filter channel data stream.
    /// #############################################
    /// </summary>
    /// <returns></returns>
    //#############################################
    public bool HasFilterData()
    {
        // Builds the full filtered list only to test whether its count is above zero.
        return GetFilterDataSettings().Count > 0;
    }

    //#############################################
    /// <summary>
    /// Gets the MeaLayout for the filter channel stream.
    /// </summary>
    /// <returns></returns>
    //#############################################
    internal MeaLayout GetFilterMeaLayout()
    {
        if (!HasFilterData())
        {
            return null;
        }

        // When there are several filter streams, only the first in list order supplies the layout.
        return GetFilterDataSettings().First().MeaLayout;
    }

    //#############################################
    /// <summary>
    /// Gets an SampledDataStreamSettings that specifies a regular electrode/analog channel data stream.
    /// </summary>
    /// <returns></returns>
    //#############################################
    public SampledDataStreamSettings GetAnalogRawDataSettings()
    {
        // Analog data is found under SampledDataAggregateFilter, not SampledData. The gyroscope,
        // acceleration and optical stimulation getters below use the same stream type and differ
        // only in SpecificType.
        return AllSettings.OfType<SampledDataStreamSettings>().FirstOrDefault(
            o => o.StreamID.StreamType == EnStreamType.SampledDataAggregateFilter && o.StreamID.SpecificType == EnStreamSpecificType.Analog);
    }

    //#############################################
    /// <summary>
    /// Gets whether this StreamSettingsAll contains an SampledDataStreamSettings that specifies a regular electrode/analog channel data stream.
    /// </summary>
    /// <returns></returns>
    //#############################################
    public bool HasAnalogRawData()
    {
        return GetAnalogRawDataSettings() != null;
    }

    //#############################################
    /// <summary>
    /// Gets the MeaLayout for the electrode/analog channel stream
    /// </summary>
    /// <returns></returns>
    //#############################################
    internal MeaLayout GetAnalogRawMeaLayout()
    {
        if (!HasAnalogRawData())
        {
            return null;
        }

        return GetAnalogRawDataSettings().MeaLayout;
    }

    //#############################################
    /// <summary>
    /// Gets whether this StreamSettingsAll contains a SampledDataStreamSettings for gyroscope data.
    /// </summary>
    /// <returns></returns>
    //#############################################
    public bool HasGyroscopeData()
    {
        return GetGyroscopeDataSettings() != null;
    }
    
    //#############################################
    /// <summary>
    /// Gets SampledDataStreamSettings for gyroscope data.
    /// </summary>
    /// <returns></returns>
    //#############################################
    public SampledDataStreamSettings GetGyroscopeDataSettings()
    {
        return AllSettings.OfType<SampledDataStreamSettings>().FirstOrDefault(
            o => o.StreamID.StreamType == EnStreamType.SampledDataAggregateFilter && o.StreamID.SpecificType == EnStreamSpecificType.Gyroscope);
    }
    
    //#############################################
    /// <summary>
    /// Gets the MeaLayout for the gyroscope channel stream
    /// </summary>
    /// <returns></returns>
    //#############################################
    internal MeaLayout GetGyroscopeMeaLayout()
    {
        if (!HasGyroscopeData())
        {
            return null;
        }

        return GetGyroscopeDataSettings().MeaLayout;
    }
    
    //#############################################
    /// <summary>
    /// Gets whether this StreamSettingsAll contains a SampledDataStreamSettings for acceleration data.
    /// </summary>
    /// <returns></returns>
    //#############################################
    public bool HasAccelerationData()
    {
        return GetAccelerationDataSettings() != null;
    }
        
    //#############################################
    /// <summary>
    /// Gets SampledDataStreamSettings for acceleration data.
    /// </summary>
    /// <returns></returns>
    //#############################################
    public SampledDataStreamSettings GetAccelerationDataSettings()
    {
        return AllSettings.OfType<SampledDataStreamSettings>().FirstOrDefault(
            o => o.StreamID.StreamType == EnStreamType.SampledDataAggregateFilter && o.StreamID.SpecificType == EnStreamSpecificType.Acceleration);
    }
        
    //#############################################
    /// <summary>
    /// Gets whether this StreamSettingsAll contains a SampledDataStreamSettings for optical stimulation data.
    /// </summary>
    /// <returns></returns>
    //#############################################
    public bool HasOptoStimData()
    {
        return GetOptoStimDataSettings() != null;
    }
            
    //#############################################
    /// <summary>
    /// Gets SampledDataStreamSettings for optical stimulation data.
    /// </summary>
    /// <returns></returns>
    //#############################################
    public SampledDataStreamSettings GetOptoStimDataSettings()
    {
        return AllSettings.OfType<SampledDataStreamSettings>().FirstOrDefault(
            o => o.StreamID.StreamType == EnStreamType.SampledDataAggregateFilter && o.StreamID.SpecificType == EnStreamSpecificType.OptoStim);
    }
    
    //#############################################
    /// <summary>
    /// Gets the MeaLayout for the acceleration channel stream
    /// </summary>
    /// <returns></returns>
    //#############################################
    internal MeaLayout GetAccelerationMeaLayout()
    {
        if (!HasAccelerationData())
        {
            return null;
        }

        return GetAccelerationDataSettings().MeaLayout;
    }

    //#############################################
    /// <summary>
    /// Gets the MeaLayout for the Optical Stimulation channel stream
    /// </summary>
    /// <returns></returns>
    //#############################################
    internal MeaLayout GetOptoStimMeaLayout()
    {
        if (!HasOptoStimData())
        {
            return null;
        }

        return GetOptoStimDataSettings().MeaLayout;
    }

    //#############################################
    /// <summary>
    /// Gets an SampledDataStreamSettings that specifies a regular electrode/digital channel data stream.
    /// </summary>
    /// <returns></returns>
    //#############################################
    public SampledDataStreamSettings GetDigitalRawDataSettings()
    {
        // Digital channels are looked up under the Sideband stream type. The raw sideband, quality
        // and TBSI quality streams handled further down share that type.
        return AllSettings.OfType<SampledDataStreamSettings>().FirstOrDefault(
            o => o.StreamID.StreamType == EnStreamType.Sideband &&
                 o.StreamID.SpecificType == EnStreamSpecificType.Digital);
    }

    //#############################################
    /// <summary>
    /// Gets whether this StreamSettingsAll contains an SampledDataStreamSettings that specifies a regular electrode/digital channel data stream.
    /// </summary>
    /// <returns></returns>
    //#############################################
    public bool HasDigitalRawData()
    {
        return GetDigitalRawDataSettings() != null;
    }

    //#############################################
    /// <summary>
    /// Gets the MeaLayout for the electrode/digital channel stream
    /// </summary>
    /// <returns></returns>
    //#############################################
    internal MeaLayout GetDigitalRawMeaLayout()
    {
        if (!HasDigitalRawData())
        {
            return null;
        }

        return GetDigitalRawDataSettings().MeaLayout;
    }

    //#############################################
    /// <summary>
    /// Gets the MeaLayout for the quality channel stream
    /// </summary>
    /// <returns></returns>
    //#############################################
    internal MeaLayout GetQualityMeaLayout()
    {
        // Relies on HasQualityData and GetQualityDataSettings using the same Sideband and Quality
        // test, so the Get after a true check is not null.
        if (!HasQualityData())
        {
            return null;
        }

        return GetQualityDataSettings().MeaLayout;
    }

    //#############################################
    /// <summary>
    /// Gets the MeaLayout for the TBSI electrode quality channel stream
    /// </summary>
    /// <returns></returns>
    //#############################################
    internal MeaLayout GetTbsiQualityMeaLayout()
    {
        if (!HasTbsiQualityData())
        {
            return null;
        }

        return GetTbsiQualityDataSettings().MeaLayout;
    }

    //#############################################
    /// <summary>
    /// Returns true if cross-channel data is present.
    /// </summary>
    /// <returns></returns>
    //#############################################
    public bool HasCrossChannelData()
    {
        // Cross-channel data counts under either SampledData or SampledDataAggregateFilter.
        // Entries that are not SampledDataStreamSettings are skipped, and the scan stops at the
        // first hit.
        foreach (StreamSettings streamSetting in AllSettings)
        {
            if(!(streamSetting is SampledDataStreamSettings))
                continue;
            
            var s = (SampledDataStreamSettings)streamSetting;
            if (s.StreamID.StreamType == EnStreamType.SampledData ||
                s.StreamID.StreamType == EnStreamType.SampledDataAggregateFilter)
            {
                if (s.StreamID.SpecificType == EnStreamSpecificType.CrossChannelAggregateData)
                    return true;
            }
        }
        return false;
    }
    
    //#############################################
    /// <summary>
    /// Returns true if sideband data is present.
    /// </summary>
    /// <returns></returns>
    //#############################################
    public bool HasSidebandData()
    {
        // Only a Sideband stream with SpecificType RawSideband makes this true. Digital, Quality
        // and TbsiQuality streams share the Sideband type but do not count.
        foreach (StreamSettings streamSetting in AllSettings)
        {
            if(!(streamSetting is SampledDataStreamSettings))
                continue;
            
            var s = (SampledDataStreamSettings)streamSetting;
            if (s.StreamID.StreamType == EnStreamType.Sideband)
            {
                if (s.StreamID.SpecificType == EnStreamSpecificType.RawSideband)
                    return true;
            }
        }
        return false;
    }

    //#############################################
    /// <summary>
    /// Returns true if quality is present.
    /// </summary>
    /// <returns></returns>
    //#############################################
    public bool HasQualityData()
    {
        // Same scan as HasSidebandData, but with SpecificType Quality. MakeSettingsFileInfo and
        // GetQualityMeaLayout depend on it matching GetQualityDataSettings.
        foreach (StreamSettings streamSetting in AllSettings)
        {
            if(!(streamSetting is SampledDataStreamSettings))
                continue;
            
            var s = (SampledDataStreamSettings)streamSetting;
            if (s.StreamID.StreamType == EnStreamType.Sideband)
            {
                if (s.StreamID.SpecificType == EnStreamSpecificType.Quality)
                    return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Returns true if TBSI electrode quality is present.
    /// </summary>
    public bool HasTbsiQualityData()
    {
        // TbsiQuality is a separate SpecificType from Quality, so a recording can report either
        // one, both or neither.
        foreach (StreamSettings streamSetting in AllSettings)
        {
            if(!(streamSetting is SampledDataStreamSettings))
                continue;
            
            var s = (SampledDataStreamSettings)streamSetting;
            if (s.StreamID.StreamType == EnStreamType.Sideband)
            {
                if (s.StreamID.SpecificType == EnStreamSpecificType.TbsiQuality)
                    return true;
            }
        }
        return false;
    }

    //#############################################
    /// <summary>
    /// Gets a sideband settings.
    /// #############################################
    /// </summary>
    /// <returns></returns>
    //#############################################
    public SampledDataStreamSettings GetSidebandDataSettings()
    {
        // Returns the entry HasSidebandData finds: the first SampledDataStreamSettings with
        // Sideband and RawSideband, or null when there is none.
        foreach (StreamSettings streamSetting in AllSettings)
        {
            if(!(streamSetting is SampledDataStreamSettings))
                continue;
            
            var s = (SampledDataStreamSettings)streamSetting;
            if (s.StreamID.StreamType == EnStreamType.Sideband)
            {
                if (s.StreamID.SpecificType == EnStreamSpecificType.RawSideband)
                    return s;
            }
        }
        return null;
    }

    //#############################################
    /// <summary>
    /// Gets the quality settings.
    /// </summary>
    /// <returns></returns>
    //#############################################
    public SampledDataStreamSettings GetQualityDataSettings()
    {
        foreach (StreamSettings streamSetting in AllSettings)
        {
            if(!(streamSetting is SampledDataStreamSettings))
                continue;
            
            var s = (SampledDataStreamSettings)streamSetting;
            if (s.StreamID.StreamType == EnStreamType.Sideband)
            {
                if (s.StreamID.SpecificType == EnStreamSpecificType.Quality)
                    return s;
            }
        }
        return null;
    }

    //#############################################
    /// <summary>
    /// Gets the TBSI electrode quality settings.
    /// </summary>
    public SampledDataStreamSettings GetTbsiQualityDataSettings()
    {
        foreach (StreamSettings streamSetting in AllSettings)
        {
            if(!(streamSetting is SampledDataStreamSettings))
                continue;
            
            var s = (SampledDataStreamSettings)streamSetting;
            if (s.StreamID.StreamType == EnStreamType.Sideband)
            {
                if (s.StreamID.SpecificType == EnStreamSpecificType.TbsiQuality)
                    return s;
            }
        }
        return null;
    }

    //#############################################
    /// <summary>
    /// Gets a list of all SampledDataStream types as SampledDataStreamSettings.
    /// #############################################
    /// </summary>
    /// <returns></returns>
    //#############################################
    public List<SampledDataStreamSettings> GetSampledDataStreamSettings()
    {
        // Collects every SampledDataStreamSettings in list order, whatever its stream type. The
        // result is a new list, so adding to it or removing from it leaves AllSettings unchanged.
        List<SampledDataStreamSettings> dataStreamSettings = new List<SampledDataStreamSettings>();
        foreach (var streams in AllSettings)
        {
            if (streams is SampledDataStreamSettings)
            {
                dataStreamSettings.Add(streams as SampledDataStreamSettings);
            }
        }

        return dataStreamSettings;
    }

    /// <summary>
    /// Gets the SampledDataStream types as SampledDataStreamSettings based on a stream ID.
    /// </summary>
    /// <param name="streamID">The streamID to search for</param>
    /// <returns></returns>
    public SampledDataStreamSettings GetSampledDataStreamSettings(StreamID streamID)
    {
        foreach (var dataStreamSettings in AllSettings)
        {
            // Matches on StreamID.Equals alone and stops at the first equal ID. If that entry is a
            // plain StreamSettings, the as cast yields null even though an entry with the ID
            // exists.
            if (dataStreamSettings.StreamID.Equals(streamID))
                return dataStreamSettings as SampledDataStreamSettings;
        }

        return null;
    }

    //#############################################
    /// <summary>
    /// Gets whether this StreamSettingsAll contains trigger event stream. A Trigger event stream, describes the events that happened during
    /// the recording.
    /// </summary>
    /// <returns></returns>
    //#############################################
    public bool HasTriggerEvents()
    {
        // Any StreamSettings with stream type Event counts, whether or not it is a
        // SampledDataStreamSettings. An empty list gives false.
        return AllSettings.Any(o => o.StreamID.StreamType == EnStreamType.Event);
    }

    //#############################################
    /// <summary>
    /// Gets whether this StreamSettingsAll contains segment stream.
    /// </summary>
    /// <returns></returns>
    //#############################################
    public bool HasSegments()
    {
        // Only SampledDataStreamSettings entries are considered, and any Segment stream counts
        // regardless of its SpecificType.
        foreach (var settings in AllSettings)
        {
            if (settings is SampledDataStreamSettings)
            {
                if (((SampledDataStreamSettings) settings).StreamID.StreamType == EnStreamType.Segment)
                {
                    return true;
                }
            }
        }

        return false;
    }

    //#############################################
    /// <summary>
    /// Returns true if there are any spike timestamps.
    /// </summary>
    /// <returns></returns>
    //#############################################
    public bool HasSpikeTimestamps()
    {
        // Requires EventDetection with TimestampData. This check looks at every entry, plain
        // StreamSettings included.
        foreach (var item in AllSettings)
        {
            if (item.StreamID.StreamType == EnStreamType.EventDetection)
            {
                if (item.StreamID.SpecificType == EnStreamSpecificType.TimestampData)
                {
                    return true;
                }
            }
        }

        return false;
    }

    //#############################################
    /// <summary>
    /// Gets stream settings that are connected to the triggers.
    /// </summary>
    /// <returns></returns>
    //#############################################
    public List<StreamSettings> GetTriggerEventSettings()
    {
        // Collects, in list order, the same entries HasTriggerEvents tests for.
        // MakeSettingsFileInfo builds the trigger tooltip from this list.
        List<StreamSettings> list = new List<StreamSettings>();
        foreach (var item in AllSettings)
        {
            if (item.StreamID.StreamType == EnStreamType.Event)
            {
                list.Add(item);
            }
        }

        return list;
    }

    //#############################################
    /// <summary>
    /// Returns true if there are any spike cutouts.
    /// </summary>
    /// <returns></returns>
    //#############################################
    public bool HasSpikeCutouts()
    {
        // A cutout may sit under Segment or under StreamSweep, as long as its SpecificType is
        // SpikeCutoutData.
        foreach (var streamSetting in AllSettings)
        {
            if(!(streamSetting is SampledDataStreamSettings))
                continue;
            
            var s = (SampledDataStreamSettings) streamSetting;
            if ((s.StreamID.StreamType == EnStreamType.Segment) || (s.StreamID.StreamType == EnStreamType.StreamSweep))
            {
                if (s.StreamID.SpecificType == EnStreamSpecificType.SpikeCutoutData)
                    return true;
            }
        }
        return false;
    }

    //#############################################
    /// <summary>
    /// Gets stream settings that are associated with the spikes timestamps.
    /// </summary>
    /// <returns></returns>
    //#############################################
    public List<StreamSettings> GetTimestampSettings()
    {
        // Returns a new list of every EventDetection entry with TimestampData, in list order. The
        // list is empty when there are none.
        List<StreamSettings> list = new List<StreamSettings>();
        foreach (var item in AllSettings)
        {
            if (item.StreamID.StreamType == EnStreamType.EventDetection)
            {
                if (item.StreamID.SpecificType == EnStreamSpecificType.TimestampData)
                {
                    list.Add(item);
                }
            }
        }

        return list;
    }

    //#############################################
    /// <summary>
    /// Gets stream settings that belongs to the spike timestamp stream that has the specified StreamID.
    /// </summary>
    /// <param name="streamID"> the stream id that we want to retrieve</param>
    /// <returns>The stream setting object, null if not found.</returns>
    //#############################################
    public StreamSettings GetTimestampSettings(StreamID streamID)
    {
        // Matches on StreamID equality only, so it returns any setting carrying that ID, whatever
        // its stream type. Returns null when no entry matches.
        foreach (var item in AllSettings)
        {
            if (item.StreamID.Equals(streamID))
            {
                return item;
            }
        }

        return null;
    }

    //#############################################
    /// <summary>
    /// Gets stream settings for all cutouts.
    /// </summary>
    /// <returns></returns>
    //#############################################
    public List<StreamSettings> GetCutoutSettings()
    {
        // Looks at all StreamSettings entries and keeps those with stream type Segment and
        // SpecificType SpikeCutoutData, in list order.
        List<StreamSettings> list = new List<StreamSettings>();
        foreach (var item in AllSettings)
        {
            if (item.StreamID.StreamType == EnStreamType.Segment)
            {
                if (item.StreamID.SpecificType == EnStreamSpecificType.SpikeCutoutData)
                {
                    list.Add(item);
                }
            }
        }

        return list;
    }

    //#############################################
    /// <summary>
    /// Gets stream settings for an individual cutout.
    /// </summary>
    /// <param name="streamID"> the stream id that we want to retrieve</param>
    //#############################################
    public StreamSettings GetCutoutSettings(StreamID streamID)
    {
        // Same lookup as GetTimestampSettings(StreamID): the first entry with an equal StreamID,
        // or null.
        foreach (var item in AllSettings)
        {
            if (item.StreamID.Equals(streamID))
            {
                return item;
            }
        }

        return null;
    }

    //#############################################
    /// <summary>
    /// Returns true there are any sweeps.
    /// </summary>
    /// <returns></returns>
    //#############################################
    public bool HasSweeps()
    {
        // Needs a SampledDataStreamSettings under StreamSweep whose SpecificType is SweepData.
        // Cutouts stored under StreamSweep do not count here.
        foreach (var streamSetting in AllSettings)
        {
            if(!(streamSetting is SampledDataStreamSettings))
                continue;
            
            var s = (SampledDataStreamSettings) streamSetting;
            if (s.StreamID.StreamType == EnStreamType.StreamSweep)
            {
                if (s.StreamID.SpecificType == EnStreamSpecificType.SweepData)
                    return true;
            }
        }
        return false;
    }

    //#############################################
    /// <summary>
    /// Gets stream settings that are associated with the sweeps.
    /// </summary>
    /// <returns></returns>
    //#############################################
    public List<StreamSettings> GetSweepsSettings()
    {
        // Returns a new list of the StreamSweep entries with SweepData, keeping list order.
        List<StreamSettings> list = new List<StreamSettings>();
        foreach (var item in AllSettings)
        {
            if (item.StreamID.StreamType == EnStreamType.StreamSweep)
            {
                if (item.StreamID.SpecificType == EnStreamSpecificType.SweepData)
                {
                    list.Add(item);
                }
            }
        }

        return list;
    }
    
    //#############################################
    /// <summary>
    /// Gets stream settings that are associated with the cross-channel data.
    /// </summary>
    /// <returns></returns>
    //#############################################
    public List<StreamSettings> GetCrossChannelDataSettings()
    {
        // Keeps CrossChannelAggregateData entries under SampledData or SampledDataAggregateFilter,
        // the same pair HasCrossChannelData tests, and returns them in list order.
        List<StreamSettings> list = new List<StreamSettings>();
        foreach (var item in AllSettings)
        {
            if (item.StreamID.StreamType == EnStreamType.SampledData)
            {
                if (item.StreamID.SpecificType == EnStreamSpecificType.CrossChannelAggregateData)
                {
                    list.Add(item);
                }
            }
            else
            {
                // Entries of any other stream type are skipped before the SpecificType test.
                if(item.StreamID.StreamType != EnStreamType.SampledDataAggregateFilter)
                    continue;

                if (item.StreamID.SpecificType == EnStreamSpecificType.CrossChannelAggregateData)
                {
                    list.Add(item);
                }
            }
        }

        return list;
    }
    
    //#############################################
    /// <summary>
    /// Constructor
    /// </summary>
    //#############################################
    public StreamSettingsPersistent()
    {
        // New settings start at format version 2 with an empty list. FromXmlString overwrites
        // Version with the value from the file.
        this.Version = 2;
        this.RecorderDataFileSettings = new DataFileInfo();
        this.AllSettings = new List<StreamSettings>();
    }


    //#############################################
    /// <summary>
    /// Constructor that takes a pre-constructed DataFileInfo parameter.
    /// </summary>
    /// <param name="dfi"></param>
    //#############################################
    public StreamSettingsPersistent(DataFileInfo dfi)
    {
        // No copy is made here: the caller's DataFileInfo object itself becomes
        // RecorderDataFileSettings.
        this.Version = 2;
        this.RecorderDataFileSettings = dfi;
        this.AllSettings = new List<StreamSettings>();
    }

    //#############################################
    /// <summary>
    /// Collects Has..Data information from the AllSettings
    /// </summary>
    /// <param name="info"></param>
    /// <param name="setSelection"></param>
    //#############################################
    public void MakeSettingsFileInfo(SettingsFileInfo info, bool setSelection)
    {
        // Fills the caller's SettingsFileInfo in fixed steps. The order is: file and presence
        // flags, optional selection flags, MEA name and array names, recording times and trigger
        // data, then per-stream sample rates, channel counts, tooltips and StreamIDs. Each Has
        // call rescans AllSettings, so one call performs many scans.
        info.AllInOneFile = this.RecorderDataFileSettings.AllInOneFile;
        info.FileGuid = this.RecorderDataFileSettings.FileGuid;
        info.HasElectrodeRawData = this.HasElectrodeRawData();
        info.HasAnalogRawData = this.HasAnalogRawData();
        info.HasGyroscopeData = this.HasGyroscopeData();
        info.HasAccelerationData = this.HasAccelerationData();
        info.HasOptoStimData = this.HasOptoStimData();
        info.HasDigitalRawData = this.HasDigitalRawData();
        info.HasQualityData = this.HasQualityData();
        info.HasTbsiQualityData = this.HasTbsiQualityData();
        info.HasTriggerEvents = this.HasTriggerEvents();
        info.HasSpikeTimestamps = this.HasSpikeTimestamps();
        info.HasSpikeCutouts = this.HasSpikeCutouts();
        info.HasSweeps = this.HasSweeps();
        info.HasFilterData = this.HasFilterData();
        info.HasCrossChannelData = this.HasCrossChannelData();
        info.MultiLinearType = this.RecorderDataFileSettings.MultiLinearType;
        info.MultiLinearLayoutInfo = this.RecorderDataFileSettings.MultiLinearLayoutInfo;
        info.W2100MultiWell = this.RecorderDataFileSettings.W2100MultiWell;
        // With setSelection, each present stream is marked selected and each absent one
        // unselected. Without it, the selection flags the caller set are left as they were.
        if (setSelection)
        {
            info.IsElectrodeRawDataSelected = this.HasElectrodeRawData();
            info.IsAnalogRawDataSelected = this.HasAnalogRawData();
            info.IsGyroscopeDataSelected = this.HasGyroscopeData();
            info.IsAccelerationDataSelected = this.HasAccelerationData();
            info.IsOptoStimDataSelected = this.HasOptoStimData();
            info.IsDigitalRawDataSelected = this.HasDigitalRawData();
            info.IsQualityDataSelected = this.HasQualityData();
            info.IsTbsiQualityDataSelected = this.HasTbsiQualityData();
            info.IsTriggerEventsSelected = this.HasTriggerEvents();
            info.IsSpikeTimestampsSelected = this.HasSpikeTimestamps();
            info.IsSpikeCutoutsSelected = this.HasSpikeCutouts();
            info.IsSweepsSelected = this.HasSweeps();
            info.IsFilterDataSelected = this.HasFilterData();
            info.IsCrossChannelDataSelected = this.HasCrossChannelData();
        }

        // The global layout is tried first. Only when it is null do the analog and then the
        // digital stream layouts supply the MEA name and ID.
        MeaLayout meaLayout = StreamSettings.GetMeaLayout(this.AllSettings);
        if (meaLayout != null)
        {
            info.MeaName = meaLayout.MeaName;
            info.MeaID = meaLayout.MeaID;
            // More than one array marks a multiwell layout; a single-array layout gives false.
            info.IsMultiwellLayout = meaLayout.GetNumberOfArrays() > 1;
            // Array names are appended to info.ArrayNames in array index order. GetRawDataFileSize
            // later walks this list in multi-file mode.
            for (int arrayIdx = 0, numArrays = meaLayout.GetNumberOfArrays(); arrayIdx < numArrays; arrayIdx++)
            {
                string arrayName = meaLayout.GetArrayNameFromArrayIndex(arrayIdx);
                info.ArrayNames.Add(arrayName);
            }
        }
        else
        {
            // The fallback order is analog, then digital, then empty strings. In every fallback
            // case IsMultiwellLayout is false and ArrayNames gets no entries.
            if (this.HasAnalogRawData())
            {
                info.MeaName = this.GetAnalogRawMeaLayout().MeaName;
                info.MeaID = this.GetAnalogRawMeaLayout().MeaID;
            }
            else if (this.HasDigitalRawData())
            {
                info.MeaName = this.GetDigitalRawMeaLayout().MeaName;
                info.MeaID = this.GetDigitalRawMeaLayout().MeaID;
            }
            else
            {
                info.MeaName = string.Empty;
                info.MeaID = string.Empty;
            }

            info.IsMultiwellLayout = false;
        }

        info.TimeRecorderStart = this.RecorderDataFileSettings.DateTimeRecorderStart;
        info.TimeRecorderStop = this.RecorderDataFileSettings.DateTimeRecorderStop;
        info.TimeFirstRecordedData = this.RecorderDataFileSettings.DateTimeFirstRecordedData;
        info.RecordingDuration = this.RecorderDataFileSettings.Duration;
        info.StartTriggerStreamGuid = this.RecorderDataFileSettings.StartTriggerStreamGuid;
        info.StopTriggerStreamGuid = this.RecorderDataFileSettings.StopTriggerStreamGuid;
        info.StartTriggerType = this.RecorderDataFileSettings.StartTriggerType;
        info.StopTriggerType = this.RecorderDataFileSettings.StopTriggerType;
        info.SoftwareVersion = this.RecorderDataFileSettings.SwVersion;
        info.DataSource = this.RecorderDataFileSettings.DataSource;
        info.DeviceID = this.RecorderDataFileSettings.DeviceID;
        // Multi-file means a separate file per array, which needs AllInOneFile false and
        // MultiwellType above zero. For example, MultiwellType 0 gives false even when
        // AllInOneFile is false.
        info.IsMultiFile = !this.RecorderDataFileSettings.AllInOneFile && this.RecorderDataFileSettings.MultiwellType > 0;
        // StreamIDs is replaced, so IDs from an earlier call are dropped. The blocks below add IDs
        // in a fixed order: electrode, analog, gyroscope, acceleration, optical stimulation,
        // digital, quality, TBSI quality, timestamps, cutouts, sweeps, filter, cross-channel,
        // trigger events.
        info.StreamIDs = new List<StreamID>();

        // Each single-stream block repeats the same steps. The sample rate comes from the stream's
        // physical unit info, total channels from its layout's recording electrodes, and selected
        // channels from its channel state map; then its StreamID is added.
        if (this.HasElectrodeRawData())
        {
            SampledDataStreamSettings x = this.GetElectrodeRawDataSettings();
            info.ElectrodeDataSampleRate = x.PhysicalUnitInfoHandler.GetSampleRate();
            info.TotalElectrodeChannels = GetElectrodeMeaLayout().GetNumberOfRecordingElectrodes();
            info.SelectedElectrodeChannels = x.ChannelStateMap.GetNumberOfSelectedChannels();
            info.StreamIDs.Add(x.StreamID);
        }

        if (HasAnalogRawData())
        {
            SampledDataStreamSettings x = this.GetAnalogRawDataSettings();
            info.AnalogDataSampleRate = x.PhysicalUnitInfoHandler.GetSampleRate();
            info.TotalAnalogChannels = this.GetAnalogRawMeaLayout().GetNumberOfRecordingElectrodes();
            info.SelectedAnalogChannels = x.ChannelStateMap.GetNumberOfSelectedChannels();
            info.StreamIDs.Add(x.StreamID);
        }

        if (HasGyroscopeData())
        {
            SampledDataStreamSettings x = this.GetGyroscopeDataSettings();
            info.GyroscopeDataSampleRate = x.PhysicalUnitInfoHandler.GetSampleRate();
            info.TotalGyroscopeChannels = this.GetGyroscopeMeaLayout().GetNumberOfRecordingElectrodes();
            info.SelectedGyroscopeChannels = x.ChannelStateMap.GetNumberOfSelectedChannels();
            info.StreamIDs.Add(x.StreamID);
        }

        if (HasAccelerationData())
        {
            SampledDataStreamSettings x = this.GetAccelerationDataSettings();
            info.AccelerationDataSampleRate = x.PhysicalUnitInfoHandler.GetSampleRate();
            info.TotalAccelerationChannels = this.GetAccelerationMeaLayout().GetNumberOfRecordingElectrodes();
            info.SelectedAccelerationChannels = x.ChannelStateMap.GetNumberOfSelectedChannels();
            info.StreamIDs.Add(x.StreamID);
        }

        if (HasOptoStimData())
        {
            SampledDataStreamSettings x = this.GetOptoStimDataSettings();
            info.OptoStimDataSampleRate = x.PhysicalUnitInfoHandler.GetSampleRate();
            info.TotalOptoStimChannels = this.GetOptoStimMeaLayout().GetNumberOfRecordingElectrodes();
            info.SelectedOptoStimChannels = x.ChannelStateMap.GetNumberOfSelectedChannels();
            info.StreamIDs.Add(x.StreamID);
        }

        if (HasDigitalRawData())
        {
            SampledDataStreamSettings x = this.GetDigitalRawDataSettings();
            info.DigitalDataSampleRate = x.PhysicalUnitInfoHandler.GetSampleRate();
            info.TotalDigitalChannels = this.GetDigitalRawMeaLayout().GetNumberOfRecordingElectrodes();
            info.SelectedDigitalChannels = x.ChannelStateMap.GetNumberOfSelectedChannels();
            info.StreamIDs.Add(x.StreamID);
        }

        if (HasQualityData())
        {
            SampledDataStreamSettings x = this.GetQualityDataSettings();
            info.QualityDataSampleRate = x.PhysicalUnitInfoHandler.GetSampleRate();
            info.TotalQualityChannels = this.GetQualityMeaLayout().GetNumberOfRecordingElectrodes();
            info.SelectedQualityChannels = x.ChannelStateMap.GetNumberOfSelectedChannels();
            info.StreamIDs.Add(x.StreamID);
        }

        if (HasTbsiQualityData())
        {
            SampledDataStreamSettings x = this.GetTbsiQualityDataSettings();
            info.TbsiQualityDataSampleRate = x.PhysicalUnitInfoHandler.GetSampleRate();
            info.TotalTbsiQualityChannels = this.GetTbsiQualityMeaLayout().GetNumberOfRecordingElectrodes();
            info.SelectedTbsiQualityChannels = x.ChannelStateMap.GetNumberOfSelectedChannels();
            info.StreamIDs.Add(x.StreamID);
        }

        // The multi-stream blocks build a tooltip from each stream's name, instrument display name
        // and instance. They add every stream's ID, even when the stream has no source instrument.
        if (HasSpikeTimestamps())
        {
            var timestampSettings = this.GetTimestampSettings();
            info.SpikeTimestampToolTip = string.Empty;
            // WithIndex supplies Value and IsLast, and IsLast decides whether a comma separator
            // follows the entry.
            foreach (var foreachItem in timestampSettings.WithIndex())
            {
                var streamSetting = foreachItem.Value;
                if (!(streamSetting.StreamID.SourceInstrumentID is null))
                {
                    // Example for two streams with instruments: "GUID: a  DisplayName: X  Instance
                    // 1, GUID: b  DisplayName: Y  Instance 2". A stream without a source
                    // instrument adds no text.
                    var text = $"GUID: {streamSetting.StreamID.Name}  DisplayName: {streamSetting.StreamID.SourceInstrumentID.DisplayName}  Instance {streamSetting.StreamID.SourceInstrumentID.Instance}";
                    if (!foreachItem.IsLast)
                    {
                        text += ", ";
                    }

                    info.SpikeTimestampToolTip += text;
                }

                // The ID is added outside the instrument check, so StreamIDs lists every timestamp
                // stream.
                info.StreamIDs.Add(streamSetting.StreamID);
            }
        }

        // HasSpikeCutouts also accepts cutouts under StreamSweep, but GetCutoutSettings returns
        // only Segment entries. The tooltip and IDs built here therefore cover Segment cutouts.
        if (HasSpikeCutouts())
        {
            var cutoutSettings = this.GetCutoutSettings();
            info.SpikeCutoutToolTip = string.Empty;
            foreach (var foreachItem in cutoutSettings.WithIndex())
            {
                var streamSetting = foreachItem.Value;
                if (!(streamSetting.StreamID.SourceInstrumentID is null))
                {
                    var text = $"GUID: {streamSetting.StreamID.Name}  DisplayName: {streamSetting.StreamID.SourceInstrumentID.DisplayName}  Instance {streamSetting.StreamID.SourceInstrumentID.Instance}";
                    if (!foreachItem.IsLast)
                    {
                        text += ", ";
                    }

                    info.SpikeCutoutToolTip += text;
                }

                info.StreamIDs.Add(streamSetting.StreamID);
            }
        }

        // Sweep tooltip text and IDs follow the same pattern, using the entries from
        // GetSweepsSettings.
        if (HasSweeps())
        {
            var sweepsSettings = this.GetSweepsSettings();
            info.SweepsToolTip = string.Empty;
            foreach (var foreachItem in sweepsSettings.WithIndex())
            {
                var streamSetting = foreachItem.Value;
                if (!(streamSetting.StreamID.SourceInstrumentID is null))
                {
                    var text = $"GUID: {streamSetting.StreamID.Name}  DisplayName: {streamSetting.StreamID.SourceInstrumentID.DisplayName}  Instance {streamSetting.StreamID.SourceInstrumentID.Instance}";
                    if (!foreachItem.IsLast)
                    {
                        text += ", ";
                    }

                    info.SweepsToolTip += text;
                }
                info.StreamIDs.Add(streamSetting.StreamID);
            }
        }
        
        // Filter streams write FilterToolTip first, and the cross-channel block below extends the
        // same text.
        if (HasFilterData())
        {
            var filterSettings = this.GetFilterDataSettings();
            info.FilterToolTip = string.Empty;
            foreach (var foreachItem in filterSettings.WithIndex())
            {
                var streamSetting = foreachItem.Value;
                if (!(streamSetting.StreamID.SourceInstrumentID is null))
                {
                    string text = 
                        $"GUID: {streamSetting.StreamID.Name}  DisplayName: {streamSetting.StreamID.SourceInstrumentID.DisplayName}  Instance {streamSetting.StreamID.SourceInstrumentID.Instance}";
                    
                    if (!foreachItem.IsLast)
                    {
                        text += ", ";
                    }
                    info.FilterToolTip += text;
                }
                info.StreamIDs.Add(streamSetting.StreamID);
            }
        }
        
        if (HasCrossChannelData())
        {
            var crossChannelSettings = this.GetCrossChannelDataSettings();
            // Cross-channel data shares FilterToolTip with filter data, so its entries follow the
            // filter entries written just above.
            info.FilterToolTip = HasFilterData() && !string.IsNullOrEmpty(info.FilterToolTip) ? info.FilterToolTip + ", " : string.Empty;
            // Example: one filter entry "GUID: f ..." plus one cross-channel entry "GUID: c ..."
            // leaves FilterToolTip as "GUID: f ..., GUID: c ...". With no filter text, it holds
            // only the cross-channel entries.
            foreach (var foreachItem in crossChannelSettings.WithIndex())
            {
                var streamSetting = foreachItem.Value;
                if (!(streamSetting.StreamID.SourceInstrumentID is null))
                {
                    string text = 
                        $"GUID: {streamSetting.StreamID.Name}  DisplayName: {streamSetting.StreamID.SourceInstrumentID.DisplayName}  Instance {streamSetting.StreamID.SourceInstrumentID.Instance}";
                    
                    if (!foreachItem.IsLast)
                    {
                        text += ", ";
                    }
                    info.FilterToolTip += text;
                }
                info.StreamIDs.Add(streamSetting.StreamID);
            }
        }

        // Trigger events come last, so their IDs end StreamIDs. The tooltip is reset before it is
        // built.
        if (this.HasTriggerEvents())
        {
            var triggerEventSettings = this.GetTriggerEventSettings();
            info.TriggerEventToolTip = string.Empty;
            foreach (var foreachItem in triggerEventSettings.WithIndex())
            {
                var streamSetting = foreachItem.Value;
                if (!(streamSetting.StreamID.SourceInstrumentID is null))
                {
                    var text = $"GUID: {streamSetting.StreamID.Name}  DisplayName: {streamSetting.StreamID.SourceInstrumentID.DisplayName}  Instance {streamSetting.StreamID.SourceInstrumentID.Instance}";
                    if (!foreachItem.IsLast)
                    {
                        text += ", ";
                    }

                    info.TriggerEventToolTip += text;
                }

                info.StreamIDs.Add(streamSetting.StreamID);
            }
        }
    }

    //#############################################
    /// <summary>
    /// Updates FileSize based on the size of the raw data file(s).
    /// </summary>
    /// <param name="info"></param>
    //#############################################
    public static void GetRawDataFileSize(SettingsFileInfo info)
    {
        // Path.Combine joins the folder and base name. The names below append "_", then an
        // optional array name or serial number followed by "_", then the extension, the same
        // pattern GetDataFileName uses.
        var baseFilenameWithPath = Path.Combine(info.PathToDataFiles, info.BaseFileName);
        if (info.IsMultiFile)
        {
            // FileSize is reset to zero before summing, so repeated calls do not accumulate.
            info.FileSize = 0;
            foreach (var arrayName in info.ArrayNames)
            {
                // Array names starting with "well" are skipped and get no file check. The
                // comparison uses the current culture and is case-sensitive, so "Well1" is not
                // skipped.
                if (!arrayName.StartsWith("well", StringComparison.CurrentCulture))
                {
                    // Example: base "rec", array "A" and extension ".raw" give "rec_A_.raw" inside
                    // PathToDataFiles.
                    var filename = baseFilenameWithPath + "_" + arrayName + "_" + info.FileExtensionRawData;
                    if (File.Exists(filename))
                    {
                        var fileInfo = new FileInfo(filename);
                        // Each found file adds to FileSize, so in the multi-file case it holds
                        // the total size of the array files.
                        info.FileSize += fileInfo.Length;
                    }
                    else
                    {
                        // A missing file adds nothing and sets the error; the error type is not
                        // cleared by a later array with an existing file.
                        info.DataFileErrorType = SettingsFileInfo.EnDataFileErrorType.NoRawDataFile;
                    }
                }
            }
        }
        else
        {
            // In single-file mode, a multi-linear layout reads only the file named after the first
            // serial number. GetMultiLinearSerialNumbers must return at least one entry, or the
            // [0] index throws.
            if (info.IsMultiLinearLayout())
            {
                var filename = baseFilenameWithPath + "_" + info.GetMultiLinearSerialNumbers()[0] + "_" + info.FileExtensionRawData;
                if (File.Exists(filename))
                {
                    var fileInfo = new FileInfo(filename);
                    info.FileSize = fileInfo.Length;
                }
                else
                {
                    // A missing file gives size zero and marks the error as NoRawDataFile.
                    info.FileSize = 0;
                    info.DataFileErrorType = SettingsFileInfo.EnDataFileErrorType.NoRawDataFile;
                }
            }
            else
            {
                // Plain single-file case: base name, underscore, then the extension, for example
                // "rec_.raw".
                var filename = baseFilenameWithPath + "_" + info.FileExtensionRawData;
                if (File.Exists(filename))
                {
                    var fileInfo = new FileInfo(filename);
                    info.FileSize = fileInfo.Length;
                }
                else
                {
                    info.FileSize = 0;
                    info.DataFileErrorType = SettingsFileInfo.EnDataFileErrorType.NoRawDataFile;
                }
            }
        }
    }

    //#############################################
    /// <summary>
    /// StreamSettingsAll xml creation.
    /// </summary>
    //#############################################
    public string ToXmlString()
    {
        // The XmlWriter writes into an in-memory StringWriter, whose text is returned at the end.
        StringWriter sw = new StringWriter();
        XmlWriter xmlWriter = XmlWriter.Create(sw);
        {
            xmlWriter.WriteStartElement("StreamSettingsAll");
            xmlWriter.WriteAttributeString("Version", this.Version.ToString());
            string dfiString = this.RecorderDataFileSettings.GetXmlString();
            // WriteRaw inserts the DataFileInfo XML without escaping or checks, so GetXmlString
            // must yield one well-formed element. FromXmlString reads it back with ReadOuterXml as
            // the first child.
            xmlWriter.WriteRaw(dfiString);

            // This wrapper element name must match the ReadStartElement call in FromXmlString.
            xmlWriter.WriteStartElement("StreamSettings");

            foreach (StreamSettings streamSettings in this.AllSettings)
            {
                // Each setting writes its own element. FromXmlString accepts only the element
                // names SampledDataStreamSettings and GeneralStreamSettings, and adds them back in
                // this list order.
                streamSettings.Write(xmlWriter);
            }

            xmlWriter.WriteEndElement();

            xmlWriter.WriteEndElement();
            // Flush pushes buffered output into the StringWriter; without it, ToString could miss
            // the closing tags.
            xmlWriter.Flush();
        }

        return sw.ToString();
    }

    //#############################################
    /// <summary>
    /// StreamSettingsAll Reading from Xml
    /// </summary>
    /// <returns></returns>
    //#############################################
    public static ResultTuple FromXmlString(string xmlString, out StreamSettingsPersistent streamSettingsPersistent, string pathToConfigFiles)
    {
        // Whitespace is ignored so the reader lands on elements and end tags, which the name
        // checks and the loop condition below rely on.
        XmlReaderSettings readerSettings = new XmlReaderSettings();
        readerSettings.IgnoreWhitespace = true;
        // Parsing fills a fresh instance, and its default DataFileInfo is replaced by the parsed
        // one.
        StreamSettingsPersistent instance = new StreamSettingsPersistent();
        ResultTuple result;
        using (XmlReader reader = XmlReader.Create(new StringReader(xmlString), readerSettings))
        {
            // MoveToContent skips the XML declaration and similar nodes, so the check below sees
            // the root element.
            reader.MoveToContent();
            if (reader.NodeType == XmlNodeType.Element && reader.Name == "StreamSettingsAll")
            {
                // The Version attribute is read as an integer and overwrites the default value of
                // 2.
                reader.MoveToAttribute("Version");
                instance.Version = reader.ReadContentAsInt();
                // Read moves from the attribute to the next node, which is the data-file element.
                reader.Read();
                
                // ReadOuterXml returns the whole data-file element as text and advances past it,
                // leaving the reader on the StreamSettings start tag.
                DataFileInfo.FromXmlString(reader.ReadOuterXml(), out var dataFileSettings);
                // A null result is only traced here. It is still stored, and the null check after
                // the loop then throws.
                if (dataFileSettings == null)
                {
                    Trace.TraceWarning("Previous version of StreamSettings found, some information may be missing.");
                }
                instance.RecorderDataFileSettings = dataFileSettings;

                // ReadStartElement requires the StreamSettings wrapper next and moves to its first
                // child.
                reader.ReadStartElement("StreamSettings");

                // The loop body runs at least once and dispatches on the element name. Each Read
                // call must consume its element, so the loop test sees the next sibling or the
                // closing StreamSettings tag.
                do
                {
                    if ("SampledDataStreamSettings" == reader.Name)
                    {
                        SampledDataStreamSettings s = new SampledDataStreamSettings();
                        string attrVer = reader.GetAttribute("Version");
                        // An element without a Version attribute is read as version 1; a
                        // non-integer value fails the parse.
                        if (attrVer == null)
                        {
                            s.SetVersion(1);
                        }
                        else
                        {
                            int ver;
                            if (int.TryParse(attrVer, out ver))
                            {
                                s.SetVersion(ver);
                            }
                            else
                            {
                                result = ResultTuple.CreateFailTuple("SampledDataStreamSettings version element seems to be corrupt, expected integer value!");
                                // This break only leaves the do-while; parsing then skips
                                // ReadEndElement and goes on to the layout repair, and the failed
                                // result is returned with a partly filled instance.
                                break;
                            }
                        }

                        // The setting reads its own element. On failure its result is kept, and
                        // the loop ends before the setting is added.
                        result = s.Read(reader);
                        if (!result.IsOK())
                        {
                            break;
                        }

                        // Only settings that read without error join AllSettings, in document
                        // order.
                        instance.AllSettings.Add(s);
                    }
                    else if ("GeneralStreamSettings" == reader.Name)
                    {
                        // GeneralStreamSettings elements become plain StreamSettings, handled
                        // exactly like the sampled branch.
                        StreamSettings s = new StreamSettings();
                        string attrVer = reader.GetAttribute("Version");
                        if (attrVer == null)
                        {
                            s.SetVersion(1);
                        }
                        else
                        {
                            int ver;
                            if (int.TryParse(attrVer, out ver))
                            {
                                s.SetVersion(ver);
                            }
                            else
                            {
                                result = ResultTuple.CreateFailTuple("GeneralStreamSettings version element seems to be corrupt, expected integer value!");
                                break;
                            }
                        }

                        result = s.Read(reader);
                        if (!result.IsOK())
                        {
                            break;
                        }

                        instance.AllSettings.Add(s);
                    }
                    else
                    {
                        // Any other child name stops parsing with an exception rather than a
                        // failed result.
                        throw new FieldAccessException("StreamSettings has no recognized element as child.");
                    }
                } while (reader.NodeType != XmlNodeType.EndElement || !(reader.Name == "StreamSettings"));

                // After a failed version check or Read the reader is still inside a child, so the
                // closing StreamSettings tag is read only when the loop ran through.
                if (result.IsOK())
                {
                    reader.ReadEndElement();
                }

                // This check comes after the stream loop, so a missing data-file element is
                // reported only once all settings have been read.
                if (instance.RecorderDataFileSettings == null)
                {
                    throw new FieldAccessException("StreamSettingsAll has no recognized element as child. " + reader.Name);
                }

                // Only version 1 data-file settings go through this layout repair; newer ones are
                // used as read.
                if (instance.RecorderDataFileSettings.Version == 1)
                {
                    var dummy = instance.RecorderDataFileSettings.MultiLinearLayoutInfo; // Intentionally accessed to ensure a sane MultiLinearLayoutInfo.
                    // The repair changes the electrode layout in place, and a null layout skips
                    // it.
                    var sysConfig = instance.RecorderDataFileSettings.GetElectrodeLayout();
                    if (sysConfig != null)
                    {
                        // Valid multiwell info is kept: its channel routing is rebuilt from the
                        // electrodes and its multi-linear info is taken from the data-file
                        // settings.
                        if (sysConfig.HasValidMultiWellInfo)
                        {
                            sysConfig.MultiWellInfo.RecreateChannelRoutingFromElectrodes(sysConfig.electrodes);
                            sysConfig.MultiWellInfo.MultiLinearLayoutInfo = instance.RecorderDataFileSettings.MultiLinearLayoutInfo;
                        }
                        else if (sysConfig.ArrayTypeName == "Multiwell")
                        {
                            // For a Multiwell layout with MultiwellType 6, the multiwell info
                            // comes from the config set named "MEA2100-" plus the MEA ID, so ID
                            // "X" gives "MEA2100-X". Other types get placeholder info sized to all
                            // electrodes.
                            if (instance.RecorderDataFileSettings.MultiwellType == 6)
                            {
                                // pathToConfigFiles is used only here, for this one multiwell
                                // case.
                                DataSourceMeaConfiguration.LoadMeaLayoutFromConfigFiles(pathToConfigFiles, "MEA2100-" + sysConfig.MeaID, out var meaLayout);
                                sysConfig.MultiWellInfo = meaLayout.MultiWellInfo;
                            }
                            else
                            {
                                sysConfig.MultiWellInfo = MultiWellInfo.GetDummyInfo(sysConfig.GetNumberOfAllElectrodes(), 0, sysConfig.ArrayTypeName);
                            }
                        }
                        else if (sysConfig.ArrayTypeName == "LinearMultiwell")
                        {
                            // Linear layouts get linear info sized to all electrodes. Only the
                            // LinearMultiwell case also copies the multi-linear info from the
                            // data-file settings.
                            sysConfig.MultiWellInfo = MultiWellInfo.GetLinearLayoutInfo(sysConfig.GetNumberOfAllElectrodes(), "LinearMultiwell");
                            sysConfig.MultiWellInfo.MultiLinearLayoutInfo = instance.RecorderDataFileSettings.MultiLinearLayoutInfo;
                        }
                        else if (sysConfig.ArrayTypeName == "LinearArray")
                        {
                            sysConfig.MultiWellInfo = MultiWellInfo.GetLinearLayoutInfo(sysConfig.GetNumberOfAllElectrodes(), "LinearArray");
                        }
                    }
                }
                
                // The out parameter is set on every path that returns, even when the result
                // reports a failure.
                streamSettingsPersistent = instance;
            }
            else
            {
                // A document whose root is not StreamSettingsAll throws, so a normal return never
                // leaves the out parameter unset.
                throw new FieldAccessException("StreamSettingsAll has no recognized element as child. " + reader.Name);
            }
        }

        // The result is the last one assigned in the loop: success when every child was read,
        // otherwise the failure that ended the loop.
        return result;
    }
}


} // End namespace.
