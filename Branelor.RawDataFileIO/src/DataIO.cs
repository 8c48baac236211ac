namespace Branelor.RawDataFileIO
{
    /// <summary>
    /// what writer and reader of a raw data file share
    /// </summary>
    public abstract class DataIO
    {
        /// <summary>
        /// width of the comment fields of file and recording headers
        /// </summary>
        protected int fieldCommentSize = 200;

        /// <summary>
        /// first field of the file, naming the program the file is for (e.g. "Cardio2D")
        /// </summary>
        public string Magic { get; set; } = "";
    }
}
