namespace Branelor.DataStream
{
    /// <summary>
    /// an analog stream of channels
    /// </summary>
    public class InfoStreamAnalog : InfoStream<InfoChannel, enAnalogSubType>
    {
        public InfoStreamAnalog()
        {
            StreamType = enStreamType.Analog;
        }
    }
}
