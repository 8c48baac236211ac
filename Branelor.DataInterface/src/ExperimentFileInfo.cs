/*
 * Holds the data describing an experiment file and a list of per-instrument settings that callers
 * fill one entry at a time. ExperimentFileInfo only stores a name, description, date and
 * directory. ExperimentSettingsInfo keeps its instrument list private: entries come in through
 * AddInstrumentSettingsInfo or the copy constructor, and are read back only as name pairs or
 * through the data-source lookup. The nested types are structs, so each stored InstrumentInfo is
 * its own copy, together with the DataSourceInfo and acquisition settings it holds.
 */
using Branelor.MeaConfigurations;
using Branelor.Tools;
using System;
using System.Collections.Generic;
using System.Linq;
using YAXLib;


namespace Branelor.DataInterface
{
    public class ExperimentFileInfo
    {
        #region members
        private string fileName;
        private string description;
        private DateTime fileDate;
        private string fileDirectory;
        #endregion

        #region Constructor
        public ExperimentFileInfo() { }
        #endregion

        #region Properties
        public string FileName { get { return fileName; } set { fileName = value; } }
        public string Description { get { return description; } set { description = value; } }
        public DateTime FileDate { get { return fileDate; } set { fileDate = value; } }
        public string FileDirectory { get { return fileDirectory; } set { fileDirectory = value; } }
        #endregion
    }



    public class ExperimentSettingsInfo
    {
        #region members
        private List<InstrumentInfo> instruments;
        #endregion

        /// <summary>
        /// Only the two constructors assign the list, so it is non-null for every instance. Being
        /// private, it is reachable only from this class's own members, which is why the copy
        /// constructor can read it from another instance.
        /// </summary>
        private List<InstrumentInfo> Instruments { get { return instruments; } set { instruments = value; } }

        #region Constructor
        public ExperimentSettingsInfo() { Instruments = new List<InstrumentInfo>(); }

        public ExperimentSettingsInfo(ExperimentSettingsInfo esi)
        {
            // Copies the list; the entries are structs, so adding an instrument through either
            // object leaves the other unchanged.
            Instruments = new List<InstrumentInfo>(esi.Instruments);
        }
        #endregion

        /// <summary>
        /// Appends with no duplicate check, so adding the same instrument twice gives two entries.
        /// The struct is copied in, so changing the caller's variable afterwards leaves the stored
        /// entry unchanged.
        /// </summary>
        public void AddInstrumentSettingsInfo(InstrumentInfo isi)
        {
            Instruments.Add(isi);
        }

        /// <summary>
        /// returns a listof combination of unique and displayname (either displayname is not empty or its equal to the uniquename)
        /// </summary>
        /// <returns></returns>
        public List<(string UniqueName, string DisplayName)> GetInstrumentNames()
        {
            //create
            var ins = new List<(string UniqueName, string DisplayName)>();
            //populate the list 
            foreach (InstrumentInfo entry in Instruments)
            {
                // An empty or null DisplayName is replaced by the UniqueName.
                ins.Add((entry.UniqueName, string.IsNullOrEmpty(entry.DisplayName) ? entry.UniqueName : entry.DisplayName));
            }
            return ins;
        }

        /// <summary>
        /// True as soon as one or more instruments are flagged as data source.
        /// </summary>
        public bool HasDataSourceInfo()
        {
            return Instruments.Count(x => x.IsDataSource) > 0;
        }

        public DataSourceInfo GetDataSourceInfo()
        {
            // The body returns on its first pass, so this works as an if. The first flagged
            // instrument in insertion order wins: with A (not flagged), B (flagged) and C
            // (flagged), B's DataSourceInfo is returned. With none flagged, the result is a
            // default struct with null strings, zero sample rate and zero tick.
            while (HasDataSourceInfo())
            {
                return Instruments.Where(x => x.IsDataSource).Select(x => x.DataSourceInfo).First();
            }
            return new DataSourceInfo();
        }

        #region definitions to upload settings
        /// <summary>
        /// Value type: reading an entry out of the list gives a copy, so setting a property on that
        /// copy does not change the stored instrument.
        /// </summary>
        public struct InstrumentInfo
        {
            private string uniqueName;
            private string displayName;
            private int instance;
            private string userDefinedName;
            private bool isDataSource;
            private DataSourceInfo dataSourceInfo;
            private DataAcquisitionSettingsInfo dataAcquisitonSettingsInfo;

            public string UniqueName { get { return uniqueName; } set { uniqueName = value; } }
            public string DisplayName { get { return displayName; } set { displayName = value; } }
            public int Instance { get { return instance; } set { instance = value; } }
            public string UserDefinedName { get { return userDefinedName; } set { userDefinedName = value; } }

            public bool IsDataSource { get { return isDataSource; } set { isDataSource = value; } }
            public DataSourceInfo DataSourceInfo { get { return dataSourceInfo; } set { dataSourceInfo = value; } }
            public DataAcquisitionSettingsInfo DataAcquisitionSettingsInfo { get { return dataAcquisitonSettingsInfo; } set { dataAcquisitonSettingsInfo = value; } }
        }

        public struct DataSourceInfo
        {
            private string deviceName;
            private string serialNumber;
            private decimal sampleRateElectrodes;
            private int tick;

            public string DeviceName { get { return deviceName; } set { deviceName = value; } }
            public string SerialNumber { get { return serialNumber; } set { serialNumber = value; } }
            public decimal SampleRateElectrodes { get { return sampleRateElectrodes; } set { sampleRateElectrodes = value; } }
            public int Tick { get { return tick; } set { tick = value; } }
        }


        public struct DataAcquisitionSettingsInfo
        {
            private bool videoSyncEnabled;
            public bool VideoSyncEnabled { get { return videoSyncEnabled; } set { videoSyncEnabled = value; } }
        }
        #endregion

    }
}
