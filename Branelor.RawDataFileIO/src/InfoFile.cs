namespace Branelor.RawDataFileIO
{
    /// <summary>
    /// what the start of a file tells about it
    /// </summary>
    public class InfoFile
    {
        /// <summary>
        /// the FileMagic field; "" for a foreign file
        /// </summary>
        public string Magic { get; set; } = "";

        /// <summary>
        /// major number of the header's ProgramVersion; 0 if there is none
        /// </summary>
        public int Version { get; set; }
    }
}
