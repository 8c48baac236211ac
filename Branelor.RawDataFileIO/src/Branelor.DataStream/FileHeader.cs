using System;

namespace Branelor.DataStream
{
    /// <summary>
    /// header of a raw data file
    /// </summary>
    public class FileHeader
    {
        public string MeaName { get; set; } = "";

        public string MeaSN { get; set; } = "";

        public string MeaLayout { get; set; } = "";

        public string ProgramName { get; set; } = "";

        /// <summary>
        /// version of the recording program, e.g. "5.0"; its major number is the file version
        /// </summary>
        public string ProgramVersion { get; set; } = "";

        public string Comment { get; set; } = "";

        /// <summary>
        /// date of the recording in DateTime ticks
        /// </summary>
        public long DateTicks { get; set; }

        /// <summary>
        /// identifies the file; the settings and results files carry the same Guid
        /// </summary>
        public Guid Guid { get; set; }

        public InfoUnit TickUnit { get; set; } = new InfoUnit { Type = enUnit.s, Exponent = -6 };

        public long CheckSum { get; set; }
    }
}
