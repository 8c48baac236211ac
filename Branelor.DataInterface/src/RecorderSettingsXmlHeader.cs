/*
 * Defines the XML header, named RecorderSettingsHeader, that identifies a recorder settings file,
 * and converts it to and from XML through YaxSerialization. A new header starts with Version 1,
 * FileVersion 1 and the recorder settings id, and Version is written as an attribute.
 */
#region Using Directives

using Branelor.Tools;

using BranelorSDK.Utilities;

using System;

using YAXLib;

#endregion


namespace Branelor.DataInterface
{
    [YAXSerializeAs("RecorderSettingsHeader")]
    public class RecorderSettingsXmlHeader
    {
        [YAXAttributeForClass]
        public int Version { get; private set; }

        public string HeaderID { get; set; }
        public string ProgramName { get; set; }
        public string ProgramVersion { get; set; }
        public int FileVersion { get; set; }
        public Guid Guid { get; set; }
        [YAXFormat("O")]
        public DateTime FileDate { get; set; }
        public string CultureName { get; set; }
        public string Description { get; set; }

        public RecorderSettingsXmlHeader()
        {
            this.Version = 1;
            this.HeaderID = RecorderSettingsConstants.RecorderSettingsId;
            this.FileVersion = 1;
        }

        public string GetXmlString()
        {
            return YaxSerialization.ToXmlString<RecorderSettingsXmlHeader>(this);
        }
        /// <summary>
        /// Uses ThrowWarningsAndErrors, so YAXLib warnings are raised instead of ignored. The
        /// parsed header comes back through the out parameter beside the ResultTuple.
        /// </summary>
        public static ResultTuple FromXmlString(string xmlString, out RecorderSettingsXmlHeader recorderSettingsXmlHeader)
        {
            return YaxSerialization.FromXmlString<RecorderSettingsXmlHeader>(xmlString, out recorderSettingsXmlHeader, YAXExceptionHandlingPolicies.ThrowWarningsAndErrors);
        }
    }
}
