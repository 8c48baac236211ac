using System;

namespace Branelor.RawDataFileIO
{
    /// <summary>
    /// a raw data file can not be opened or read
    /// </summary>
    public class ExcFileIO : Exception
    {
        public ExcFileIO(string message) : base(message)
        {
        }
    }
}
