/*
 * Records what a data file holds: which kinds of data are present, the channel counts and sample
 * rates of the electrode, analog and digital groups, the start and stop times and some text
 * labels. Each value is a plain auto-property with no checks. Each Has...() or Get...() method
 * returns its matching property, so both ways of reading give the same value.
 */
#region Using Directives

using System;

#endregion

namespace Branelor.DataInterface
{
    public class McdFileInfo
    {
        public bool IsTriggeredFile { get; set; }

        public bool ElectrodeRawData { get; set; }
        /// <summary>
        /// Returns ElectrodeRawData as stored: the method and the property read one flag, so only
        /// the setter changes what this reports.
        /// </summary>
        public bool HasElectrodeRawData()
        {
            return ElectrodeRawData;
        }

        public bool AnalogRawData { get; set; }
        public bool HasAnalogRawData()
        {
            return AnalogRawData;
        }

        public bool DigitalRawData { get; set; }
        public bool HasDigitalRawData()
        {
            return DigitalRawData;
        }

        public bool QualityData { get; set; }
        public bool HasQualityData()
        {
            return QualityData;
        }

        public bool TbsiQualityData { get; set; }
        public bool HasTbsiQualityData()
        {
            return TbsiQualityData;
        }

        public bool SpikeCutoutData { get; set; }
        public bool HasSpikeCutoutData()
        {
            return SpikeCutoutData;
        }
        public string SpikeCutoutToolTip { get; set; }
        /// <summary>
        /// Has no storage of its own and returns SpikeCutoutToolTip, so the two tooltips always
        /// show the same text.
        /// </summary>
        public string SpikeTimestampToolTip
        {
            get
            {
                return SpikeCutoutToolTip;
            }
        }
        public bool HasTriggerEvents { get; set; }

        public bool FilterData { get; set; }
        public bool HasFilterData()
        {
            return FilterData;
        }

        /// <summary>
        /// Reports false whatever the other properties hold.
        /// </summary>
        public bool HasCrossChannelData()
        {
            return false;
        }
        public int TotalElectrodeChannels { get; set; }
        /// <summary>
        /// Set apart from TotalElectrodeChannels: the class does not relate the two, so any bound
        /// between selected and total is up to the code that fills them in.
        /// </summary>
        public int SelectedElectrodeChannels { get; set; }
        /// <summary>
        /// Sample rates are decimal, so a rate such as 10000.5 is held exactly rather than as a
        /// binary fraction.
        /// </summary>
        public decimal ElectrodeSampleRate { get; set; }

        public int TotalAnalogChannels { get; set; }
        public int SelectedAnalogChannels { get; set; }
        public decimal AnalogSampleRate { get; set; }

        public int TotalDigitalChannels { get; set; }
        public int SelectedDigitalChannels { get; set; }
        public decimal DigitalSampleRate { get; set; }

        /// <summary>
        /// Start and stop are set separately, and the order of the two is not checked; a new
        /// instance holds DateTime.MinValue for both until they are set.
        /// </summary>
        public DateTime StartTime { get; set; }
        public DateTime GetStartTime()
        {
            return StartTime;
        }
        public DateTime StopTime { get; set; }
        public DateTime GetStopTime()
        {
            return StopTime;
        }

        public string SwVersion { get; set; }
        public string DataSource { get; set; }
        public string MeaName { get; set; }
    }
}
