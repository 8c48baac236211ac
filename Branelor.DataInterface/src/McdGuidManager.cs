/*
 * Maps string ids of data buffers to fixed Guids and turns a spike buffer id into a timestamp
 * buffer id. The table is a static dictionary, built once when the class is first used, and keyed
 * by buffer id constants from the streams library and the WPF controls. Most keys have their own
 * Guid, but the two analog multi-buffer keys share one. GetGuidForStream is a plain lookup in that
 * table, so a buffer id has to be registered here before a Guid can be found for it.
 */
#region Using Directives

using BranelorSDK.Core.Streams;

using System;
using System.Collections.Generic;

#endregion

namespace Branelor.DataInterface
{
    public static partial class McdGuidManager
    {
        /// <summary>
        /// The field is readonly, so the reference can't be replaced, but the dictionary itself can
        /// still be changed through it, and later lookups see the change. If two of these key
        /// constants ever have the same value, the collection initializer's Add throws, and the
        /// class fails to initialize on first use.
        /// </summary>
        public static readonly Dictionary<string, Guid> McdGuids = new Dictionary<string, Guid> {
                { TriggersChannel.ModuloBufferId,                       new Guid("E9B0359F-029D-4810-9F9D-0A95CBF9E0B7")},
                { ActivityScanChannel.ModuloBufferId,                   new Guid("2B33F491-D6A6-4738-AE29-A9A227E8BBFC")},
                { SpikeCutoutChannel.ModuloBufferId,                    new Guid("2766ED19-377C-4DBD-9A8A-CB9F90F7873C")},
                { MultiMeaTriggersChannel.ModuloBufferId,               new Guid("58D5148A-9B9A-422D-A37A-8A27BF66CD02")},
                { TimestampsSdkValues.ModuloBufferId,                   new Guid("53FE72FA-7ECA-40B6-B648-43472162EA43")},
                { ElectrodeMeanValueChannel.ModuloBufferId,             new Guid("0500B202-46AB-4EA9-B8BC-F2DD0CE7C0C6")}, 
                { ElectrodeStdDeviationChannel.ModuloBufferId,          new Guid("AC7BBC25-0F63-43A8-8200-BB084C27A8F1")}, 
                { ElectrodeThresholdChannel.ModuloBufferId,             new Guid("6E8BD29F-97BD-4A51-98A0-4BA579999195")}, 
                { TbsiSpikeActivityScanChannel.ModuloBufferId,          new Guid("39AEE26F-6CBF-4E75-97B7-AB7B8C070B38")}, 
                { TbsiThresholdChannel.ModuloBufferId,                  new Guid("66817B0C-CB7D-4802-91F2-2B2B1D18EB71")}, 
                { TbsiMeanValueChannel.ModuloBufferId,                  new Guid("C15D5E96-167F-4BD9-8444-B4ED1DAFFC64")}, 
                { TriggersChannel.SingleBufferId,                       new Guid("CE4C60C1-940A-4AFA-8183-902B7458325A")},
                { ActivityScanChannel.SingleBufferId,                   new Guid("C2BB6331-D8F5-4F76-ACA3-27B6B42C4C99")},
                { SpikeCutoutChannel.SingleBufferId,                    new Guid("47F988F4-521E-4428-9D07-6180AAF381AE")},
                { MultiMeaTriggersChannel.SingleBufferId,               new Guid("8637E53B-A386-40dd-9BAB-45D42EAC0E02")},
                { TimestampsSdkValues.SingleBufferId,                   new Guid("10FA932C-23FF-4B53-9D0D-13A853864B47")},
                { ElectrodeMeanValueChannel.SingleBufferId,             new Guid("F9DD5D94-0A27-4920-BB68-8DD2F203396E")}, 
                { ElectrodeStdDeviationChannel.SingleBufferId,          new Guid("6179B023-17FC-4EF0-AEA8-40E55F8D5A3C")}, 
                { ElectrodeThresholdChannel.SingleBufferId,             new Guid("085AD60A-3C3D-4AE9-9BBF-B39920AC1711")}, 
                { TbsiSpikeActivityScanChannel.SingleBufferId,          new Guid("C2C93A17-F393-437C-8C25-7E6FF1A424AB")}, 
                { TbsiThresholdChannel.SingleBufferId,                  new Guid("C8024CA5-15A9-481C-B4A3-EFE28EC3EA35")}, 
                { TbsiMeanValueChannel.SingleBufferId,                  new Guid("38BEA037-FB7C-4FC4-8070-353022E8E890")}, 
                { GenericDataCutoutChannel.SingleBufferId,              new Guid(0x15DB, 0x9086, 0x466f, 0x8e, 0xd9, 0x4e, 0x52, 0xfd, 0xa9, 0x26, 0x7d) },
                { GenericDataCutoutChannel.ModuloBufferId,              new Guid(0x6f67, 0x5cad, 0x44ce, 0x93, 0x94, 0xab, 0x61, 0xd0, 0xe3, 0xf7, 0x43) }, 
                { BranelorSDK.WpfControls.AnalogScopesConstants.AnalogSingleBufferID,      new Guid("4275D613-1FC3-4E97-A882-50AE6B54A43E") }, { BranelorSDK.WpfControls.AnalogScopesConstants.AnalogMultiBufferID,        new Guid("B98360A0-8E32-4C74-A2CB-804D10E9BEA1") }, { BranelorSDK.WpfControls.AnalogScopesConstants.AnalogMultiStandardBufferID, new Guid("B98360A0-8E32-4C74-A2CB-804D10E9BEA1") }, { TriggersChannel.MeaLocalBufferId,                                             new Guid("A13C52E7-AA26-4649-ADB7-388A34835DCA") }, { MultiMeaTriggersChannel.MeaLocalBufferId,                                        new Guid("ADDD9176-36DC-411C-B1B9-D955661C34FC") }, { TimestampsSdkValues.MeaLocalBufferId,                                            new Guid("F579BB8E-FBD5-41B8-AB68-2E46BA0FC98B") }
            };

        /// <summary>
        /// The Guid is found by bufferId alone. The dictionary indexer throws KeyNotFoundException
        /// for an id that is not in the table and ArgumentNullException for a null id.
        /// </summary>
        public static Guid GetGuidForStream(EnStreamType streamType, EnStreamSpecificType streamSpecificTyp, string bufferId)
        {
            return McdGuids[bufferId];
        }

        /// <summary>
        /// Takes the four characters that start at index 4 of the spike id and appends them to
        /// BufferTimestampIdPrefix. For example, "ABCD1234XYZ" yields the prefix followed by
        /// "1234". An id shorter than eight characters makes Substring throw
        /// ArgumentOutOfRangeException, and a null id throws NullReferenceException.
        /// </summary>
        public static string GetTimestampBufferIdFromSpikeBufferId(string spikeBufferId)
        {
            return BufferTimestampIdPrefix + spikeBufferId.Substring(4, 4);
        }
    }
}
