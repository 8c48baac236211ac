/*
 * Describes a re-recording: the explorer and original file it came from, the recorder's start and
 * stop wall-clock times, and long timestamps for the first recorded data, the explorer range, the
 * explorer time window and the trigger range. YAXLib attributes shape its XML form. Copy
 * duplicates every property into a new instance.
 */
#region Using Directives

using BranelorSDK.Utilities;

using System;

using YAXLib;

#endregion

namespace Branelor.DataInterface
{
    public class ReRecordingInfo
    {
        public string ExplorerName { get; set; }
        public string ExplorerDisplayName { get; set; }
        public string OriginalFileName { get; set; }

        /// <summary>
        /// The "O" round-trip format keeps the DateTimeKind and the full fractional seconds, so the
        /// value reads back exactly as it was written.
        /// </summary>
        [YAXFormat("O")]
        public DateTime OriginalStartTime { get; set; }

        public bool AllInOneFile { get; set; }

        [YAXFormat("O")]
        public DateTime DateTimeRecorderStart { get; set; }
        [YAXFormat("O")]
        public DateTime DateTimeRecorderStop { get; set; }

        public long FirstTimeStamp { get; set; }
        public long TimeOffsetFirstRecordedData { get; set; }
        public long ExplorerStartTime { get; set; }
        public long ExplorerStopTime { get; set; }
        /// <summary>
        /// If this element is absent from the XML when reading, YAXLib does not fail and sets -1. A
        /// document without the three window elements therefore reads back as start -1, stop -1 and
        /// not used.
        /// </summary>
        [YAXErrorIfMissed(YAXExceptionTypes.Ignore, DefaultValue = -1)]
        public long ExplorerTimeWindowStart { get; set; }
        [YAXErrorIfMissed(YAXExceptionTypes.Ignore, DefaultValue = -1)]
        public long ExplorerTimeWindowStop { get; set; }

        [YAXErrorIfMissed(YAXExceptionTypes.Ignore, DefaultValue = false)]
        public bool IsExplorerTimeWindowUsed { get; set; }
        public long TriggerStart { get; set; }
        public long TriggerStop { get; set; }

        public long TimeOffsetLastRecordedData { get; set; }
        public string SoftwareVersion { get; set; }

        /// <summary>
        /// Assigns every property of the class. A property added to the class later must be added
        /// here too, or the copy holds that property's default. The strings are shared, but they
        /// are immutable, so changing either object afterwards does not affect the other.
        /// </summary>
        public ReRecordingInfo Copy()
        {
            return new ReRecordingInfo
            {
                AllInOneFile = this.AllInOneFile,
                ExplorerName = this.ExplorerName,
                ExplorerDisplayName = this.ExplorerDisplayName,
                OriginalFileName = this.OriginalFileName,
                OriginalStartTime = this.OriginalStartTime,
                DateTimeRecorderStart = this.DateTimeRecorderStart,
                DateTimeRecorderStop = this.DateTimeRecorderStop,
                FirstTimeStamp = this.FirstTimeStamp,
                TimeOffsetFirstRecordedData = this.TimeOffsetFirstRecordedData,
                ExplorerStartTime = this.ExplorerStartTime,
                ExplorerStopTime = this.ExplorerStopTime,
                ExplorerTimeWindowStart = this.ExplorerTimeWindowStart,
                ExplorerTimeWindowStop = this.ExplorerTimeWindowStop,
                IsExplorerTimeWindowUsed = this.IsExplorerTimeWindowUsed,
                TriggerStart = this.TriggerStart,
                TriggerStop = this.TriggerStop,
                TimeOffsetLastRecordedData = this.TimeOffsetLastRecordedData,
                SoftwareVersion = this.SoftwareVersion,
            };
        }
    }
}
