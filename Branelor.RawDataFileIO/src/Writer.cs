using System;
using System.Collections.Generic;
using System.IO;
using System.Globalization;
using Branelor.DataStream;

namespace Branelor.RawDataFileIO
{
	/// <summary>
	/// class for writing a MCRawData-File
	/// </summary>
	public class Writer : DataIO, IWriter 
	{
		#region members

		private readonly object syncLock = new object();

		private long fileHeaderPosition = -1;

		///<summary>position of the link field pointing to the next entity block of the recording</summary>
		private long recordingHeaderEntitySizePosition = -1;
		
		private long recordingDurationPosition = -1;

		///<summary>position in the file where the data of the current recording ended</summary>
		private long recordingDataEndPosition = -1;

		private long recordingHeaderSizePosition = -1;

		private long recordingPosition = -1;

		private long recordingSizePosition = -1;

		///<summary>position of the entity block currently written</summary>
		private long currentEntityPosition = -1;

		///<summary>position of the entity block written before, regardless of the entity</summary>
		private long previousEntityPosition = -1;

		///<summary>dictionary with positions of the last written block per entity</summary>
		private Dictionary<int, long> previousRecordingEntityPosition = new Dictionary<int, long>();

		///<summary>dictionary with positions of the location table placements in the entity headers</summary>
		private Dictionary<int, long> lastRecordingEntityPosition = new Dictionary<int, long>();

		///<summary>dictionary with positions of next entity position placements</summary>
		private Dictionary<int, long> nextRecordingEntityPosition = new Dictionary<int, long>();

		///<summary>dictionary with positions of the written location tables</summary>
		private Dictionary<int, long> locationTableFilePosition = new Dictionary<int, long>();

		///<summary>dictionary with the location tables per entity</summary>
		private Dictionary<int, List<long>> locationTablesPosition = new Dictionary<int, List<long>>();

		///<summary>dictionary with amount of written items per entity</summary>
		private Dictionary<int, int> locationTableShardSize = new Dictionary<int, int>();

		///<summary>dictionary with max amount of items per location entry</summary>
		private Dictionary<int, int> locationTableMaxShardSize = new Dictionary<int, int>();

		private byte[] buffer = new byte[1];

		private byte[] segmentBuffer = new byte[1];

		private byte[] eventBuffer = new byte[1];

		private RecordingHeader rec;

		private BinaryWriter writer;

		private readonly CultureInfo wCulture = new CultureInfo("de-DE");

		#endregion members

		#region public methods

		/// <summary>
		/// creates a new MCRawData-File specified by name
		/// </summary>
		/// <param name="fileName">path to the file to be opened</param>
		public void Open(String fileName)
		{
			writer = new BinaryWriter(File.Open(fileName, FileMode.Create));
		}

		/// <summary>
		/// closes the MCRawData-File
		/// </summary>
		public void Close()
		{
			writer.Close();
		}

		/// <summary>
		/// set the header for the file
		/// finishes the file header
		/// </summary>
		/// <param name="hdr"></param>
		public void WriteFileHdr(FileHeader hdr)
		{
			lock (syncLock)
			{
				// Field order and widths make up the file layout that readers expect. Changing a
				// width moves every later offset.
				WriteHeaderField(50, "FileMagic", Magic);
				WriteHeaderField(50, "FileFileType", 17.ToString());
				// This field is patched in WriteRecordingHdr for the first recording only, with
				// the start position of that recording.
				fileHeaderPosition = writer.BaseStream.Position;

				WriteHeaderField(50, "FileHeaderSize", (-1).ToString());

				WriteHeaderField(100, "MeaName", hdr.MeaName);
				WriteHeaderField(50, "MeaSN", hdr.MeaSN);
				WriteHeaderField(100, "MeaLayout", hdr.MeaLayout);
				DateTime d = new DateTime(hdr.DateTicks);
				WriteHeaderField(50, "DateString", d.ToString(CultureInfo.InvariantCulture));
				WriteHeaderField(50, "DateTicks", hdr.DateTicks.ToString());
				WriteHeaderField(50, "ProgramName", hdr.ProgramName);
				WriteHeaderField(50, "ProgramVersion", hdr.ProgramVersion);
				WriteHeaderField(50, "GUID", hdr.Guid.ToString());
				WriteHeaderField(50, "TickUnitType", hdr.TickUnit.Type.ToString());
				WriteHeaderField(50, "TickUnitExponent", hdr.TickUnit.Exponent.ToString());

				WriteHeaderField(this.fieldCommentSize, "Comment", hdr.Comment);
				WriteHeaderField(50, "CheckSum", hdr.CheckSum.ToString());
			}
		}

		/// <summary>
		/// set the header for a recording, including the start of the recording 
		/// finishes the recording header and writes it into the file
		/// </summary>
		/// <param name="hdr"></param>
		public void WriteRecordingHdr(RecordingHeader hdr)
		{
            // All position bookkeeping is per recording, so everything is reset here.
            // recordingSizePosition survives the reset because the previous recording still needs
            // its size patched.
            lock (syncLock)
            {
                rec = hdr;

                previousEntityPosition = -1;
                previousRecordingEntityPosition.Clear();
                recordingHeaderEntitySizePosition = -1;
                nextRecordingEntityPosition.Clear();
                lastRecordingEntityPosition.Clear();
                locationTableFilePosition.Clear();
                locationTablesPosition.Clear();
                locationTableShardSize.Clear();
                locationTableMaxShardSize.Clear();
                recordingPosition = writer.BaseStream.Position;

                //setting the start position of the recording in the file header
                //also setting the  start position of a recording in the previous recording 
                if (recordingSizePosition != -1)
                {
                    writer.BaseStream.Seek(recordingSizePosition, SeekOrigin.Begin);
                    WriteHeaderField(50, "RecordingSize", recordingPosition.ToString());
                    // Always return to the end of the file: every header write after this appends.
                    writer.BaseStream.Seek(0, SeekOrigin.End);
                }
                else
                {
                    writer.BaseStream.Seek(fileHeaderPosition, SeekOrigin.Begin);
                    WriteHeaderField(50, "FileHeaderSize", recordingPosition.ToString());
                    writer.BaseStream.Seek(0, SeekOrigin.End);
                }
                WriteHeaderField(50, "RecordingID", hdr.RecordingID.ToString());

                //position of the link to the first entity block, known only when data is written
                recordingHeaderEntitySizePosition = writer.BaseStream.Position;
                WriteHeaderField(50, "RecordingHeaderEntitySize", (-1).ToString());

                //write start of recording size due known only when the next recording starts
                recordingSizePosition = writer.BaseStream.Position;
                WriteHeaderField(50, "RecordingSize", (-1).ToString());

                //write start of header size due known only at the end
                recordingHeaderSizePosition = writer.BaseStream.Position;
                WriteHeaderField(50, "RecordingHeaderSize", (-1).ToString());

                WriteHeaderField(50, "RecordingType", hdr.RecordingType);
                WriteHeaderField(50, "TimeStamp", hdr.TimeStamp.ToString());

                //write start of duration due known only at the end
                recordingDurationPosition = writer.BaseStream.Position;
                // The initial duration is written only as a placeholder. FinishRecording
                // overwrites it.
                WriteHeaderField(50, "RecordingDuration", hdr.Duration.ToString());

                WriteHeaderField(200, "Label", hdr.Label);

                // This count must equal the number of stream blocks written by the five Fill calls
                // below, in the same order.
                int streamCount = 0;
                streamCount += hdr.FrameStreams.Count;
                streamCount += hdr.AnalogStreams.Count;
                streamCount += hdr.EventStreams.Count;
                streamCount += hdr.SegmentStreams.Count;
                streamCount += hdr.TimeStampStreams.Count;
                WriteHeaderField(50, "RecordingStreamsCount", streamCount.ToString());

                FillRecordingWithFrameStreams(hdr);
                FillRecordingWithAnalogStreams(hdr);
                FillRecordingWithEventStreams(hdr);
                FillRecordingWithSegmentStreams(hdr);
                FillRecordingWithTimeStampStreams(hdr);

                WriteHeaderField(fieldCommentSize, "Comment", hdr.Comment);
            }
		}

		/// <summary>
		/// writes in all frame streams and frames inside which are in the specified stream definition
		/// </summary>
		/// <param name="hdr"></param>
		private void FillRecordingWithFrameStreams(RecordingHeader hdr)
		{

            foreach (Guid stream in hdr.FrameStreams.Keys)
			{
				WriteHeaderField(100, "RecordingStreamID", hdr.FrameStreams[stream].Stream.ToString());
				WriteHeaderField(50, "RecordingDataType", hdr.FrameStreams[stream].StreamType.ToString());
				WriteHeaderField(50, "RecordingDataSubType", hdr.FrameStreams[stream].DataSubType.ToString());
				WriteHeaderField(200, "Label", hdr.FrameStreams[stream].Label);
				WriteHeaderField(100, "SourceStreamID", hdr.FrameStreams[stream].SourceStream.ToString());

				// Entity IDs must be unique across all streams of one recording. Dictionary.Add
				// throws on a duplicate, and that exception leaves the header half written.
				Dictionary<int, InfoFrame> frames = hdr.FrameStreams[stream].Entities.GetItems();
				WriteHeaderField(50, "FrameCount", frames.Count.ToString());
				foreach (InfoFrame frame in frames.Values)
				{
                    //datastream defines the streamID, and the frameID is part of it.
                    int EntityID = hdr.entityIdToInt[stream][frame.ID];

                    //create entity chain
                    //no block of this entity is written yet
                    previousRecordingEntityPosition.Add(EntityID, -1);
                    WriteHeaderField(50, "EntityID", EntityID.ToString());

                    //tell this entity where the next entity is, set to -1 until next entity set
                    nextRecordingEntityPosition.Add(EntityID, writer.BaseStream.Position);
                    WriteHeaderField(50, "EntityNextMemPos", (-1).ToString());

                    //tell this entity where its location table is, set to -1 until the recording is finished
                    lastRecordingEntityPosition.Add(EntityID, writer.BaseStream.Position);
                    WriteHeaderField(50, "EntityLastMemPos", (-1).ToString());

                    WriteHeaderField(50, "FrameLeft", frame.ReferenceFrame.Left.ToString());
                    WriteHeaderField(50, "FrameTop", frame.ReferenceFrame.Top.ToString());
                    WriteHeaderField(50, "FrameRight", frame.ReferenceFrame.Right.ToString());
                    WriteHeaderField(50, "FrameBottom", frame.ReferenceFrame.Bottom.ToString());
					WriteHeaderField(50, "FrameID", frame.ID.ToString());
					WriteHeaderField(50, "FrameGroupID", frame.GroupID.ToString());
					WriteHeaderField(200, "Label", frame.Label);
					WriteHeaderField(50, "AnalogLeft", frame.Frame.Left.ToString());
					WriteHeaderField(50, "AnalogTop", frame.Frame.Top.ToString());
					WriteHeaderField(50, "AnalogRight", frame.Frame.Right.ToString());
					WriteHeaderField(50, "AnalogBottom", frame.Frame.Bottom.ToString());
					WriteHeaderField(50, "AnalogRawDataType", frame.RawDataType.ToString());
					WriteHeaderField(50, "AnalogADZero", frame.ADZero.ToString());
					WriteHeaderField(50, "AnalogADCBits", frame.ADCBits.ToString());
					WriteHeaderField(50, "AnalogUnitType", frame.Unit.Type.ToString());
					WriteHeaderField(50, "AnalogUnitExponent", frame.Unit.Exponent.ToString());

					List<Location> sensors = frame.GetSelectedSensors();
					WriteHeaderField(50, "AnalogUsedSensorsCount", sensors.Count.ToString());
					String factors = "";
					// The factor grid is written column by column: x is outer, y is inner. Both
					// bounds are inclusive. Example: the range Left 0..1, Top 0..2 gives 6 values
					// in the order (0,0),(0,1),(0,2),(1,0),(1,1),(1,2).
					for (int x = frame.Frame.Left; x <= frame.Frame.Right; x++)
					{
						for (int y = frame.Frame.Top; y <= frame.Frame.Bottom; y++)
						{
							factors += (frame.GetSensorConversionFactor(x, y)).ToString() + " ";
						}
					}
					factors = factors.TrimEnd(new char[] { ' ' });
					WriteHeaderStringMultiArg(factors);

					WriteHeaderField(50, "AnalogTick", frame.Tick.ToString());
					WriteHeaderField(50, "HighPassFilterType", frame.HighPassFilterType);
					WriteHeaderField(50, "HighPassFilterOrder", frame.HighPassFilterOrder.ToString());
					WriteHeaderField(50, "HighPassFilterCutOffFrequency", frame.HighPassFilterCutOffFrequency.ToString(wCulture));
					WriteHeaderField(50, "LowPassFilterType", frame.LowPassFilterType);
					WriteHeaderField(50, "LowPassFilterOrder", frame.LowPassFilterOrder.ToString());
                    WriteHeaderField(50, "LowPassFilterCutOffFrequency", frame.LowPassFilterCutOffFrequency.ToString(wCulture));

                    //create a new LocationTable to the new entity
                    locationTablesPosition.Add(EntityID, new List<long>());
                    locationTableShardSize.Add(EntityID, 0);
                    // Frame entities add a location table entry every 100 blocks. The other stream
                    // kinds use 10.
                    locationTableMaxShardSize.Add(EntityID, 100);
				}
			}
		}

        ///<summary>
        ///writes in all Analog Streams and Channels which are in the specified stream definition
		///</summary>
		/// <param name="hdr"></param>
        private void FillRecordingWithAnalogStreams(RecordingHeader hdr)
		{
			foreach (Guid stream in hdr.AnalogStreams.Keys)
			{
				WriteHeaderField(100, "RecordingStreamID", hdr.AnalogStreams[stream].Stream.ToString());
				WriteHeaderField(50, "RecordingDataType", hdr.AnalogStreams[stream].StreamType.ToString());
				WriteHeaderField(50, "RecordingDataSubType", hdr.AnalogStreams[stream].DataSubType.ToString());
				WriteHeaderField(200, "Label", hdr.AnalogStreams[stream].Label);
				WriteHeaderField(100, "SourceStreamID", hdr.AnalogStreams[stream].SourceStream.ToString());

				Dictionary<int, InfoChannel> channels = hdr.AnalogStreams[stream].Entities.GetItems();
				// Analog, event, segment and timestamp streams reuse the "FrameCount" field name
				// for their entity count.
				WriteHeaderField(50, "FrameCount", channels.Count.ToString());
				foreach (InfoChannel channel in channels.Values)
				{
                    //datastream defines the streamID, and the channelID is part of it.
                    int EntityID = hdr.entityIdToInt[stream][channel.ID];

                    //create entity chain
                    //no block of this entity is written yet
                    previousRecordingEntityPosition.Add(EntityID, -1);
                    WriteHeaderField(50, "EntityID", EntityID.ToString());
                    
                    //tell this entity where the next entity is, set to -1 until next entity set
                    nextRecordingEntityPosition.Add(EntityID, writer.BaseStream.Position);
                    WriteHeaderField(50, "EntityNextMemPos", (-1).ToString());

                    //tell this entity where its location table is, set to -1 until the recording is finished
                    lastRecordingEntityPosition.Add(EntityID, writer.BaseStream.Position);
                    WriteHeaderField(50, "EntityLastMemPos", (-1).ToString());

                    //write the Analog Channel
                    FillRecordingWithChannel(channel);

                    //create a new LocationTable to the new entity
                    locationTablesPosition.Add(EntityID, new List<long>());
                    locationTableShardSize.Add(EntityID, 0);
                    locationTableMaxShardSize.Add(EntityID, 10);
				}
			}
		}

        ///<summary>
        ///writes in all Event Streams and Channels which are in the specified stream definition
		///</summary>
		/// <param name="hdr"></param>
        private void FillRecordingWithEventStreams(RecordingHeader hdr)
		{
			foreach (Guid stream in hdr.EventStreams.Keys)
			{
				WriteHeaderField(100, "RecordingStreamID", hdr.EventStreams[stream].Stream.ToString());
				WriteHeaderField(50, "RecordingDataType", hdr.EventStreams[stream].StreamType.ToString());
				WriteHeaderField(50, "RecordingDataSubType", hdr.EventStreams[stream].DataSubType.ToString());
				WriteHeaderField(200, "Label", hdr.EventStreams[stream].Label);
				WriteHeaderField(100, "SourceStreamID", hdr.EventStreams[stream].SourceStream.ToString());

				Dictionary<int, InfoEvent> events = hdr.EventStreams[stream].Entities.GetItems();
				WriteHeaderField(50, "FrameCount", events.Count.ToString());
				foreach (InfoEvent ev in events.Values)
				{
                    //datastream defines the streamID, and the channelID is part of it.
                    int EntityID = hdr.entityIdToInt[stream][ev.ID];

                    //create entity chain
                    //no block of this entity is written yet
                    previousRecordingEntityPosition.Add(EntityID, -1);
                    WriteHeaderField(50, "EntityID", EntityID.ToString());

                    //tell this entity where the next entity is, set to -1 until next entity set
                    nextRecordingEntityPosition.Add(EntityID, writer.BaseStream.Position);
                    WriteHeaderField(50, "EntityNextMemPos", (-1).ToString());

                    //tell this entity where its location table is, set to -1 until the recording is finished
                    lastRecordingEntityPosition.Add(EntityID, writer.BaseStream.Position);
                    WriteHeaderField(50, "EntityLastMemPos", (-1).ToString());
                    
                    WriteHeaderField(50, "EventID", ev.ID.ToString());
					WriteHeaderField(50, "FrameGroupID", ev.GroupID.ToString());
					WriteHeaderField(200, "Label", ev.Label);
					WriteHeaderField(50, "AnalogRawDataType", ev.RawDataType.ToString());
					WriteHeaderField(50, "EventSourceChannelsCount", ev.SourceChannels.Count.ToString());
					foreach (int channelID in ev.SourceChannels.Keys)
					{
						InfoChannel channel = ev.SourceChannels[channelID];
						FillRecordingWithChannel(channel);
					}

                    //create a new LocationTable to the new entity
                    locationTablesPosition.Add(EntityID, new List<long>());
                    locationTableShardSize.Add(EntityID, 0);
                    locationTableMaxShardSize.Add(EntityID, 10);
				}
			}
		}

        ///<summary>
        ///writes a Channel
		///</summary>
		/// <param name="ch"></param>
		private void FillRecordingWithChannel(InfoChannel ch)
		{
			WriteHeaderField(50, "ChannelID", ch.ID.ToString());
			WriteHeaderField(50, "FrameGroupID", ch.GroupID.ToString());
			WriteHeaderField(200, "Label", ch.Label);
			WriteHeaderField(50, "AnalogRawDataType", ch.RawDataType.ToString());
			WriteHeaderField(50, "AnalogADZero", ch.ADZero.ToString());
			WriteHeaderField(50, "AnalogADCBits", ch.ADCBits.ToString());
			WriteHeaderField(50, "AnalogUnitType", ch.Unit.Type.ToString());
			WriteHeaderField(50, "AnalogUnitExponent", ch.Unit.Exponent.ToString());
			WriteHeaderField(50, "AnalogConversionFactor", ch.ConversionFactor.ToString());
			WriteHeaderField(50, "AnalogElectrodeGroup", ch.ElectrodeGroup.ToString());
			WriteHeaderField(50, "AnalogTick", ch.Tick.ToString());
			WriteHeaderField(50, "HighPassFilterType", ch.HighPassFilterType);
			WriteHeaderField(50, "HighPassFilterOrder", ch.HighPassFilterOrder.ToString());
            WriteHeaderField(50, "HighPassFilterCutOffFrequency", ch.HighPassFilterCutOffFrequency.ToString(wCulture));
            WriteHeaderField(50, "LowPassFilterType", ch.LowPassFilterType);
			WriteHeaderField(50, "LowPassFilterOrder", ch.LowPassFilterOrder.ToString());
            WriteHeaderField(50, "LowPassFilterCutOffFrequency", ch.LowPassFilterCutOffFrequency.ToString(wCulture));
		}

        ///<summary>
        ///writes in all TimeStamps Streams and their Channels which are in the specified stream definition
		///</summary>
		/// <param name="hdr"></param>
        private void FillRecordingWithTimeStampStreams(RecordingHeader hdr)
		{
			foreach (Guid stream in hdr.TimeStampStreams.Keys)
			{
				WriteHeaderField(100, "RecordingStreamID", hdr.TimeStampStreams[stream].Stream.ToString());
				WriteHeaderField(50, "RecordingDataType", hdr.TimeStampStreams[stream].StreamType.ToString());
				WriteHeaderField(50, "RecordingDataSubType", hdr.TimeStampStreams[stream].DataSubType.ToString());
				WriteHeaderField(200, "Label", hdr.TimeStampStreams[stream].Label);
				WriteHeaderField(100, "SourceStreamID", hdr.TimeStampStreams[stream].SourceStream.ToString());
				
				Dictionary<int, InfoTimeStamp> timeStamps = hdr.TimeStampStreams[stream].Entities.GetItems();
				WriteHeaderField(50, "FrameCount", timeStamps.Count.ToString());
				foreach (InfoTimeStamp timestamp in timeStamps.Values)
				{
                    //datastream defines the streamID, and the channelID is part of it.
                    int EntityID = hdr.entityIdToInt[stream][timestamp.ID];

                    //create entity chain
                    //no block of this entity is written yet
                    previousRecordingEntityPosition.Add(EntityID, -1);
                    WriteHeaderField(50, "EntityID", EntityID.ToString());

                    //tell this entity where the next entity is, set to -1 until next entity set
                    nextRecordingEntityPosition.Add(EntityID, writer.BaseStream.Position);
                    WriteHeaderField(50, "EntityNextMemPos", (-1).ToString());

                    //tell this entity where its location table is, set to -1 until the recording is finished
                    lastRecordingEntityPosition.Add(EntityID, writer.BaseStream.Position);
                    WriteHeaderField(50, "EntityLastMemPos", (-1).ToString());

                    WriteHeaderField(50, "TimeStampID", timestamp.ID.ToString());
					WriteHeaderField(50, "FrameGroupID", timestamp.GroupID.ToString());
					WriteHeaderField(200, "Label", timestamp.Label);
					WriteHeaderField(50, "TimeStampUnitType", timestamp.Unit.Type.ToString());
					WriteHeaderField(50, "TimeStampUnitExponent", timestamp.Unit.Exponent.ToString());
					WriteHeaderField(50, "EventSourceChannelsCount", timestamp.SourceChannels.Count.ToString());
					foreach (int channelID in timestamp.SourceChannels.Keys)
					{
						InfoChannel channel = timestamp.SourceChannels[channelID];
						FillRecordingWithChannel(channel);
					}

                    //create a new LocationTable to the new entity
                    locationTablesPosition.Add(EntityID, new List<long>());
                    locationTableShardSize.Add(EntityID, 0);
                    locationTableMaxShardSize.Add(EntityID, 10);
				}
			}
		}

        ///<summary>
        ///writes in all Segment Streams and segments which are in the specified stream definition.
        ///</summary>
        ///<param name="hdr"></param>
        private void FillRecordingWithSegmentStreams(RecordingHeader hdr)
		{
			foreach (Guid stream in hdr.SegmentStreams.Keys)
			{
				WriteHeaderField(100, "RecordingStreamID", hdr.SegmentStreams[stream].Stream.ToString());
				WriteHeaderField(50, "RecordingDataType", hdr.SegmentStreams[stream].StreamType.ToString());
				WriteHeaderField(50, "RecordingDataSubType", hdr.SegmentStreams[stream].DataSubType.ToString());
				WriteHeaderField(200, "Label", hdr.SegmentStreams[stream].Label);
				WriteHeaderField(100, "SourceStreamID", hdr.SegmentStreams[stream].SourceStream.ToString());

				Dictionary<int, InfoSegment> segments = hdr.SegmentStreams[stream].Entities.GetItems();
				WriteHeaderField(50, "FrameCount", segments.Count.ToString());
                foreach (InfoSegment segment in segments.Values)
                {
                    //datastream defines the streamID, and the channelID is part of it.
                    int EntityID = hdr.entityIdToInt[stream][segment.ID];

                    //create entity chain
                    //no block of this entity is written yet
                    previousRecordingEntityPosition.Add(EntityID, -1);
                    WriteHeaderField(50, "EntityID", EntityID.ToString());

                    //tell this entity where the next entity is, set to -1 until next entity set
                    nextRecordingEntityPosition.Add(EntityID, writer.BaseStream.Position);
                    WriteHeaderField(50, "EntityNextMemPos", (-1).ToString());

                    //tell this entity where its location table is, set to -1 until the recording is finished
                    lastRecordingEntityPosition.Add(EntityID, writer.BaseStream.Position);
                    WriteHeaderField(50, "EntityLastMemPos", (-1).ToString());

                    WriteHeaderField(50, "SegmentID", segment.ID.ToString());
					WriteHeaderField(50, "FrameGroupID", segment.GroupID.ToString());
					WriteHeaderField(50, "SegmentType", segment.SegmentType.ToString());
					WriteHeaderField(200, "Label", segment.Label);
					WriteHeaderField(50, "SegmentPreInterval", segment.PreInterval.ToString());
					WriteHeaderField(50, "SegmentPostInterval", segment.PostInterval.ToString());
					WriteHeaderField(50, "EventSourceChannelsCount", segment.SourceChannels.Count.ToString());
					foreach (int channelID in segment.SourceChannels.Keys)
					{
						InfoChannel channel = segment.SourceChannels[channelID];
						FillRecordingWithChannel(channel);
					}

                    //create a new LocationTable to the new entity
                    locationTablesPosition.Add(EntityID, new List<long>());
                    locationTableShardSize.Add(EntityID, 0);
                    locationTableMaxShardSize.Add(EntityID, 10);
				}
			}
		}

        /// <summary>
        /// closes and finishes a recording
        /// </summary>
        /// <param name="duration">the duration of the recording to write</param>
        public void FinishRecording(long duration)
        {
            lock (syncLock)
            {
                // Everything from here on is written after the data. This position is stored as
                // "RecordingHeaderSize".
                recordingDataEndPosition = writer.BaseStream.Position;

                #region write item count per entity
                
                WriteHeaderField(50, "EntityCount", rec.entityItemCount.Count.ToString());
                foreach (int entityID in rec.entityItemCount.Keys)
                {
                    WriteHeaderField(50, "EntityID", entityID.ToString());
                    WriteHeaderField(50, "size", rec.entityItemCount[entityID].ToString());
                }
                #endregion

                #region write locationTable information

                // Keys are snapshotted once, so the write loop and the patch loop below visit the
                // entities in the same order.
                List<int> chronoEntityKeys = new List<int>(locationTablesPosition.Keys);

                for (int i = 0; i < chronoEntityKeys.Count; i++)
                {
                    int entId = chronoEntityKeys[i];

                    //copy locationTable to the result.
                    byte[] result = new byte[locationTablesPosition[entId].Count * 8];
                    System.Buffer.BlockCopy(locationTablesPosition[entId].ToArray(), 0, result, 0, locationTablesPosition[entId].Count * 8);

                    //save the beginning of the new locationTable
                    locationTableFilePosition.Add(entId, writer.BaseStream.Position);

                    WriteHeaderField(50, "EntityID", entId.ToString());
                    WriteHeaderField(50, "size", (locationTablesPosition[entId].Count).ToString());
                    writer.Write(result, 0, result.Length);
                }
                #endregion

                #region write recording sizes in header

                // These guards keep a second FinishRecording without a new header from overwriting
                // fields again, because each position is reset to -1 after use.
                if (recordingHeaderSizePosition != -1)
                {
                    writer.BaseStream.Seek(recordingHeaderSizePosition, SeekOrigin.Begin);
                    WriteHeaderField(50, "RecordingHeaderSize", recordingDataEndPosition.ToString());
                    recordingHeaderSizePosition = -1;
                }

                if (recordingDurationPosition != -1)
                {
                    writer.BaseStream.Seek(recordingDurationPosition, SeekOrigin.Begin);
                    WriteHeaderField(50, "RecordingDuration", duration.ToString());
                    recordingDurationPosition = -1;
                }

                #endregion

                #region write locationTable positions in entity headers

                for (int i = 0; i < chronoEntityKeys.Count; i++)
                {
                    int entId = chronoEntityKeys[i];
                    writer.BaseStream.Seek(lastRecordingEntityPosition[entId], SeekOrigin.Begin);
                    WriteHeaderField(50, "EntityLastMemPos", locationTableFilePosition[entId].ToString());
                }

                #endregion

                // Return to the end of the file so a following recording header appends.
                writer.BaseStream.Seek(0, SeekOrigin.End);
            }
        }

		#region WriteData

		/// <summary>
		/// writes one analog data dataSet (i.e. one sample of all voltage streams that belong to the analog stream)
		/// </summary>
		/// <typeparam name="T">type of data</typeparam>
		/// <param name="stream">id of analog stream</param>
		/// <param name="id">id of the channel within the stream</param>
		/// <param name="timeStamp">timestamp of the data (in stream time)</param>
		/// <param name="data">data array with voltage values for each voltage stream</param>
		/// <param name="typeSize">byte size of type T</param>
        public void WriteAnalog<T>(Guid stream, int id, long timeStamp, T[] data, int typeSize) where T : struct
		{
			lock (syncLock)
			{
                // Throws KeyNotFoundException for a stream or id that is not in the current
                // recording header.
                int entityID = rec.entityIdToInt[stream][id];
                
                int blockSize = data.Length * typeSize;

                // The shared buffer is reused, and reallocated only when the size changes. The
                // full buffer is written, so its length must equal blockSize.
                if (buffer.Length != blockSize)
                {
                    buffer = new byte[blockSize];
                }

                // BlockCopy counts bytes, so typeSize must match the real size of T or the copy
                // throws or truncates.
                Buffer.BlockCopy(data, 0, buffer, 0, blockSize);

                WriteEntityMetadata(entityID, timeStamp);
                WriteHeaderField(50, "TimeStamp", timeStamp.ToString());
                WriteHeaderField(50, "size", blockSize.ToString());
                writer.Write(buffer, 0, buffer.Length);

                locationTableShardSize[entityID]++;
                // Analog counts samples (data.Length). Frame, segment, event and average count
                // blocks instead.
                rec.entityItemCount[entityID] += data.Length;
            }
		}

		/// <summary>
		/// write the data for a single recording timepoint, considering a frame stream
		/// </summary>
		/// <typeparam name="T">type of data, enum value of StreamDataTypes is required</typeparam>
		/// <param name="stream">stream which the frame belongs to</param>
		/// <param name="id">frame which the data is cosnidered for</param>
		/// <param name="timeStamp">timeStamp of the dataset to write</param>
		/// <param name="data">the data to write</param>
		/// <param name="typeSize">byte size of type T</param>
        public void WriteFrame<T>(Guid stream, int id, long timeStamp, T[] data, int typeSize) where T : struct
		{
			lock (syncLock)
			{
                int entityID = rec.entityIdToInt[stream][id];
                
                int blockSize = data.Length * typeSize;

                if (buffer.Length != blockSize)
                {
                    buffer = new byte[blockSize];
                }
 
                Buffer.BlockCopy(data, 0, buffer, 0, blockSize);

                WriteEntityMetadata(entityID, timeStamp);
                WriteHeaderField(50, "TimeStamp", timeStamp.ToString());
                WriteHeaderField(50, "size", blockSize.ToString());
                writer.Write(buffer, 0, buffer.Length);

                locationTableShardSize[entityID]++;
                rec.entityItemCount[entityID]++;
            }
		}

		/// <summary>
		/// write the data of a segment (captured trial)
		/// </summary>
        /// <typeparam name="T">type of data, enum value of StreamDataTypes is required</typeparam>
		/// <param name="stream">id of stream the dataset belong to</param>
		/// <param name="id">id of segment within the specified segmentstream</param>
		/// <param name="timeStamp">timeStamp of the dataset to write</param>
        /// <param name="data">holds the data per target channel &lt;channelID, data&gt;</param>
		/// <param name="typeSize">byte size per data point</param>
		/// <param name="tag">holds a tag, corresponding to a definition of source channels, which could not apply anymore
		/// because of the segmentation.</param>
        public void WriteSegment<T>(Guid stream, int id, long timeStamp, Dictionary<int, T[]> data, int typeSize,
			int tag = -1) where T : struct
		{
            lock (syncLock)
            {
                int entityID = rec.entityIdToInt[stream][id];
                int blockSize = 0;
                // All channels are assumed to have the first channel's length. A longer array is
                // truncated and a shorter one makes BlockCopy throw. An empty dictionary gives
                // blockSize 0.
                foreach (KeyValuePair<int, T[]> entry in data) //all datapoints in the series have the same timestamps per definition of segment. Therefore, use the first.
                {
                    blockSize = entry.Value.Length * typeSize;
                    if (segmentBuffer.Length != blockSize)
                    {
                        segmentBuffer = new byte[blockSize];
                    }
                    break;
                }
                
                WriteEntityMetadata(entityID, timeStamp);
                WriteHeaderField(50, "TimeStamp", timeStamp.ToString());
                WriteHeaderField(50, "size", blockSize.ToString());

                WriteHeaderField(50, "channelcount", data.Count.ToString());

                foreach (KeyValuePair<int, T[]> entry in data)
                {
                    Buffer.BlockCopy(entry.Value, 0, segmentBuffer, 0, blockSize);

                    WriteHeaderField(50, "out_channelid", entry.Key.ToString());
                    writer.Write(segmentBuffer, 0, segmentBuffer.Length);
                }
                WriteHeaderField(50, "subheader", tag.ToString());

                locationTableShardSize[entityID]++;
                rec.entityItemCount[entityID]++;
            }
		}

		/// <summary>
		/// write the data of an event occurance
		/// </summary>
		/// <typeparam name="T">type of data, enum value of StreamDataTypes is required</typeparam>
		/// <param name="stream">id of event stream the dataset belongs to</param>
		/// <param name="id">id of event which is the origin of the dataset</param>
		/// <param name="timeStamp">timestamp of the overserved event</param>
		/// <param name="duration">duration of the event</param>
		/// <param name="data">actual dataset</param>
		/// <param name="typeSize">bytesize of type T</param>
        public void WriteEvent<T>(Guid stream, int id, long timeStamp, long duration, T[] data, int typeSize)
            where T : struct
		{
			lock (syncLock)
			{
                int entityID = rec.entityIdToInt[stream][id];

                int blockSize = data.Length * typeSize;
                if (eventBuffer.Length != blockSize)
                {
                    eventBuffer = new byte[blockSize];
                }
                System.Buffer.BlockCopy(data, 0, eventBuffer, 0, blockSize);

                WriteEntityMetadata(entityID, timeStamp);
                WriteHeaderField(50, "TimeStamp", timeStamp.ToString());
                WriteHeaderField(50, "RecordingDuration", duration.ToString());
                WriteHeaderField(50, "size", blockSize.ToString());
                writer.Write(eventBuffer, 0, eventBuffer.Length);

                locationTableShardSize[entityID]++;
                rec.entityItemCount[entityID]++;
            }
		}

		/// <summary>
		/// write a dataset of time stamps of a certain time stamp stream
		/// </summary>
		/// <param name="stream">time stamp stream </param>
		/// <param name="id">id of the time stamp</param>
		/// <param name="from">start timestamp of the dataset</param>
		/// <param name="to">end time sample of the dataset</param>
		/// <param name="data">actual dataset</param>
		public void WriteTimeStamp(Guid stream, int id, long from, long to, TimeStamp[] data)
		{
			lock (syncLock)
			{
                int entityID = rec.entityIdToInt[stream][id];

                // The location table entry uses the start time "from".
                WriteEntityMetadata(entityID, from);

                WriteHeaderField(50, "from", from.ToString());
                WriteHeaderField(50, "to", to.ToString());
                WriteHeaderField(50, "size", data.Length.ToString());
                foreach (TimeStamp t in data)
                {
                    writer.Write(t.Timestamp);
                    writer.Write(t.Tag);
                }

                locationTableShardSize[entityID]++;
                rec.entityItemCount[entityID] += data.Length;
            }
		}

		/// <summary>
		/// write an averaged dataset
		/// </summary>
        /// <typeparam name="T">type of data, enum value of StreamDataTypes is required</typeparam>
		/// <param name="stream"></param>
		/// <param name="id"></param>
		/// <param name="from"></param>
		/// <param name="to"></param>
		/// <param name="mean"></param>
		/// <param name="stddev"></param>
		/// <param name="samples"></param>
		/// <param name="typeSize"></param>
		public void WriteAverage<T>(Guid stream, int id, long from, long to, T[] mean, T[] stddev, int samples, int typeSize) where T : struct
		{
			// The buffers are filled outside the lock because they are local. stddev must be at
			// least as long as mean.
			int blockSize = mean.Length * typeSize;
			byte[] meanBuffer = new byte[blockSize];
			byte[] stddevBuffer = new byte[blockSize];
			Buffer.BlockCopy(mean, 0, meanBuffer, 0, blockSize);
			Buffer.BlockCopy(stddev, 0, stddevBuffer, 0, blockSize);

			lock (syncLock)
			{
				int entityID = rec.entityIdToInt[stream][id];

				// The key stored in the location table is the block index, not a timestamp.
				WriteEntityMetadata(entityID, locationTableShardSize[entityID]);

				WriteHeaderField(50, "subHeaderInfo", locationTableShardSize[entityID].ToString());
				WriteHeaderField(50, "from", from.ToString());
				WriteHeaderField(50, "to", to.ToString());
				WriteHeaderField(50, "samples", samples.ToString());
				WriteHeaderField(50, "mean", "");
				WriteHeaderField(50, "size", blockSize.ToString());
				writer.Write(meanBuffer, 0, meanBuffer.Length);
				WriteHeaderField(50, "stddev", "");
				WriteHeaderField(50, "size", blockSize.ToString());
				writer.Write(stddevBuffer, 0, stddevBuffer.Length);

				locationTableShardSize[entityID]++;
				rec.entityItemCount[entityID]++;
			}
		}

		#endregion

		#region util methods
		/// <summary>
		/// writes the header of a new entity block and links it into the entity chains
		/// </summary>
		/// <param name="entityID">id of the entity</param>
		/// <param name="timeStamp">value stored together with the block position in the location table</param>
		private void WriteEntityMetadata(int entityID, long timeStamp)
		{
			// The block header starts here. Both the location table and every link field record
			// this position.
			currentEntityPosition = writer.BaseStream.Position;

			//every locationTableMaxShardSize items a new entry is added to the location table
			if (locationTableShardSize[entityID] % locationTableMaxShardSize[entityID] == 0)
			{
				locationTablesPosition[entityID].Add(timeStamp);
				locationTablesPosition[entityID].Add(currentEntityPosition);
			}

			// Linking has to happen before the header below is written. It patches the fields that
			// the previous blocks left at -1, then seeks back to the end so the new header is
			// appended.
			LinkEntity(entityID, currentEntityPosition);

			WriteHeaderField(50, "EntityID", entityID.ToString());

			// This is a back link to the block written just before, whatever its entity. It is -1
			// for the first block of a recording.
			WriteHeaderField(50, "PreviousEntityMemPos", previousEntityPosition.ToString());
			previousEntityPosition = currentEntityPosition;

			// This is a back link to the previous block of the same entity.
			// previousRecordingEntityPosition holds the last written block per entity and
			// is -1 before the first one.
			WriteHeaderField(50, "EntityPreviousMemPos", previousRecordingEntityPosition[entityID].ToString());
			previousRecordingEntityPosition[entityID] = previousEntityPosition;

			// The next block of any entity patches this field, which turns the blocks into a chain
			// across all entities in write order. Before any data is written, the field points
			// into the recording header.
			recordingHeaderEntitySizePosition = writer.BaseStream.Position;
			WriteHeaderField(50, "RecordingHeaderEntitySize", (-1).ToString());

			// The next block of this entity patches this field. Until then the header still points
			// at the field inside the entity's recording header entry.
			nextRecordingEntityPosition[entityID] = writer.BaseStream.Position;
			WriteHeaderField(50, "EntityNextMemPos", (-1).ToString());
		}

		/// <summary>
		/// writes the position of a new entity block into the link fields of the previous blocks
		/// </summary>
		/// <param name="entityID">id of the entity</param>
		/// <param name="position">position of the new entity block</param>
		private void LinkEntity(int entityID, long position)
		{
			// Both positions are always set before the first data block of a recording, by
			// WriteRecordingHdr and the FillRecording methods. Seeking to -1 would throw.
			writer.BaseStream.Seek(recordingHeaderEntitySizePosition, SeekOrigin.Begin);
			WriteHeaderField(50, "RecordingHeaderEntitySize", position.ToString());

			writer.BaseStream.Seek(nextRecordingEntityPosition[entityID], SeekOrigin.Begin);
			WriteHeaderField(50, "EntityNextMemPos", position.ToString());

			writer.BaseStream.Seek(0, SeekOrigin.End);
		}

		/// <summary>
		/// Writes one fixed-width text field: "field: content" padded with spaces to size-2
		/// characters, then CRLF. Example with size 50, field "TimeStamp" and content "1234":
		/// "TimeStamp: 1234" is padded to 48 characters, and CRLF makes 50. A fixed width is what
		/// lets the placeholder fields be overwritten in place later. Byte length equals size only
		/// while every character encodes to one byte in the writer's encoding.
		/// </summary>
		private void WriteHeaderField(int size, string field, String content)
		{
			String content_padded;

			if (content.Length != 0)
			{
				// The 3 covers ": " plus one character. Content is kept whole only while the line
				// stays under size-1 characters, so at least CRLF and one pad character always
				// fit.
				if (content.Length + field.Length + 3 < size)
				{
					content_padded = field + ": " + content;
				}
				else
				{
					//if overflow, then crop the content.
					content_padded = field + ": " + content.Substring(0, size - field.Length - 4);
				}
			}
			else
			{
				// Empty content writes only the field name, without the colon. The "mean" and
				// "stddev" markers rely on this.
				content_padded = field;
			}

			// If the field name alone is size-2 characters or longer, PadRight adds nothing and
			// the line is longer than size. Names shown here are all well below that.
			String padded = content_padded.PadRight(size - "\r\n".Length, ' ');

			padded += "\r\n";


			writer.Write(padded.ToCharArray());
		}

		/// <summary>
		/// Writes the conversion factor list as two parts. The first is a 50-wide "MultiArgSize"
		/// field holding the character count of the list including its CRLF. The list itself
		/// follows with no padding, so its length is free.
		/// </summary>
		private void WriteHeaderStringMultiArg(String content)
		{
			String padded = content + "\r\n";

			WriteHeaderField(50, "MultiArgSize", padded.Length.ToString());

			writer.Write(padded.ToCharArray());
		}

        #endregion util methods

        #endregion public methods
    }
}
