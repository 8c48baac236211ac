using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using Branelor.DataStream;

namespace Branelor.RawDataFileIO
{
    /// <summary>
    /// Reads a raw data file as Writer writes it: text fields "Name: value" padded and ended by CRLF,
    /// binary payloads, and links between blocks as absolute file positions. All members are
    /// thread safe: a replay thread reads through the cursors while others ask for channel data.
    /// </summary>
    public class Reader : DataIO
    {
        #region members

        private readonly object syncLock = new object();

        private FileStream stream;

        private BinaryReader reader;

        ///<summary>per recording and file entity ID: position of the first block and the location table (key, block position)</summary>
        private readonly Dictionary<int, Dictionary<int, (long first, List<(long key, long pos)> table)>> entities = new Dictionary<int, Dictionary<int, (long first, List<(long key, long pos)> table)>>();

        ///<summary>position of the next block to read per (stream, entity ID), -1 at the end; set by SetReaderPosition</summary>
        private readonly Dictionary<(Guid, int), long> cursors = new Dictionary<(Guid, int), long>();

        #endregion members

        #region properties

        public FileHeader FileHdr { get; private set; }

        /// <summary>
        /// headers by recording ID, in file order
        /// </summary>
        public Dictionary<int, RecordingHeader> RecordingHdr { get; private set; } = new Dictionary<int, RecordingHeader>();

        public List<int> Recordings => new List<int>(RecordingHdr.Keys);

        #endregion properties

        #region file

        /// <summary>
        /// reads Magic and Version from the file header; Magic is "" for a file that has none
        /// </summary>
        public InfoFile GetFileInfo(string fileName)
        {
            InfoFile info = new InfoFile();
            try
            {
                using (FileStream s = File.OpenRead(fileName))
                {
                    string magic = Line(s);
                    if (!magic.StartsWith("FileMagic"))
                        return info;
                    info.Magic = Value(magic);
                    // FileFileType, FileHeaderSize, MeaName, MeaSN, MeaLayout, DateString, DateTicks, ProgramName
                    for (int i = 0; i < 8; i++)
                        Line(s);
                    int.TryParse(Value(Line(s)).Split('.')[0], out int version);
                    info.Version = version;
                }
            }
            catch (IOException)
            {
            }
            return info;
        }

        /// <summary>
        /// reads the file header and every recording header with its item counts and location tables
        /// </summary>
        public void FileOpen(string fileName)
        {
            lock (syncLock)
            {
                FileClose();
                stream = File.OpenRead(fileName);
                reader = new BinaryReader(stream);

                FileHeader f = new FileHeader();
                Magic = Field();
                Field();
                long position = Long();
                f.MeaName = Field();
                f.MeaSN = Field();
                f.MeaLayout = Field();
                Field();
                f.DateTicks = Long();
                f.ProgramName = Field();
                f.ProgramVersion = Field();
                f.Guid = Guid.Parse(Field());
                f.TickUnit.Type = Parse<enUnit>(Field());
                f.TickUnit.Exponent = Int();
                f.Comment = Field();
                f.CheckSum = Long();
                FileHdr = f;

                while (position != -1)
                {
                    position = ReadRecording(position);
                }
            }
        }

        public void FileClose()
        {
            lock (syncLock)
            {
                reader?.Close();
                reader = null;
                stream = null;
                entities.Clear();
                cursors.Clear();
                FileHdr = null;
                RecordingHdr = new Dictionary<int, RecordingHeader>();
            }
        }

        /// <summary>
        /// reads the recording at position and returns the position of the next one (-1 for none)
        /// </summary>
        private long ReadRecording(long position)
        {
            stream.Seek(position, SeekOrigin.Begin);
            RecordingHeader rec = new RecordingHeader();
            var positions = new Dictionary<int, (long first, List<(long key, long pos)> table)>();
            var tablePositions = new List<long>();

            rec.RecordingID = Int();
            Field();
            long next = Long();
            long trailer = Long();
            rec.RecordingType = Field();
            rec.TimeStamp = Long();
            rec.Duration = Long();
            rec.Label = Field();
            int streams = Int();
            for (int i = 0; i < streams; i++)
            {
                Guid id = Guid.Parse(Field());
                enStreamType type = Parse<enStreamType>(Field());
                string subType = Field();
                string label = Field();
                Guid source = Guid.Parse(Field());
                int count = Int();

                // the entities of one stream, each after its EntityID and link fields
                void Entities<TEntity, TSubType>(Dictionary<Guid, InfoStream<TEntity, TSubType>> all, InfoStream<TEntity, TSubType> s, Func<TEntity> read) where TEntity : InfoEntity
                {
                    s.Stream = id;
                    s.StreamType = type;
                    s.DataSubType = (TSubType)(typeof(TSubType).IsEnum ? Enum.Parse(typeof(TSubType), subType) : subType);
                    s.Label = label;
                    s.SourceStream = source;
                    all?.Add(id, s);
                    for (int j = 0; j < count; j++)
                    {
                        int entityID = Int();
                        long first = Long();
                        tablePositions.Add(Long());
                        TEntity e = read();
                        s.Entities.Add(e);
                        rec.AddEntity(id, e.ID, entityID);
                        positions.Add(entityID, (first, new List<(long key, long pos)>()));
                    }
                }

                switch (type)
                {
                    case enStreamType.Frame:
                        Entities(rec.FrameStreams, new InfoStream<InfoFrame, string>(), ReadFrame);
                        break;
                    case enStreamType.Analog:
                        InfoStreamAnalog analog = new InfoStreamAnalog();
                        rec.AnalogStreams.Add(id, analog);
                        Entities(null, analog, ReadChannel);
                        break;
                    case enStreamType.Event:
                        Entities(rec.EventStreams, new InfoStream<InfoEvent, string>(), ReadEvent);
                        break;
                    case enStreamType.Segment:
                        Entities(rec.SegmentStreams, new InfoStream<InfoSegment, string>(), ReadSegment);
                        break;
                    case enStreamType.Timestamp:
                        Entities(rec.TimeStampStreams, new InfoStream<InfoTimeStamp, string>(), ReadTimeStamp);
                        break;
                }
            }
            rec.Comment = Field();

            // An unfinished recording has neither item counts nor location tables.
            if (trailer != -1)
            {
                stream.Seek(trailer, SeekOrigin.Begin);
                int count = Int();
                for (int i = 0; i < count; i++)
                {
                    int entityID = Int();
                    rec.entityItemCount[entityID] = Long();
                }
            }
            foreach (long table in tablePositions.Where(p => p != -1))
            {
                stream.Seek(table, SeekOrigin.Begin);
                int entityID = Int();
                long size = Long();
                for (long k = 0; k < size; k += 2)
                {
                    positions[entityID].table.Add((reader.ReadInt64(), reader.ReadInt64()));
                }
            }

            RecordingHdr.Add(rec.RecordingID, rec);
            entities[rec.RecordingID] = positions;
            return next;
        }

        private InfoChannel ReadChannel()
        {
            InfoChannel c = new InfoChannel { ID = Int(), GroupID = Int(), Label = Field() };
            ReadAnalog(c);
            c.ConversionFactor = Double();
            c.ElectrodeGroup = Int();
            ReadTickAndFilters(c);
            return c;
        }

        private InfoFrame ReadFrame()
        {
            InfoFrame f = new InfoFrame();
            f.ReferenceFrame = new FrameRect { Left = Int(), Top = Int(), Right = Int(), Bottom = Int() };
            f.ID = Int();
            f.GroupID = Int();
            f.Label = Field();
            f.Frame = new FrameRect { Left = Int(), Top = Int(), Right = Int(), Bottom = Int() };
            ReadAnalog(f);
            // AnalogUsedSensorsCount and MultiArgSize, then the factors of Frame, x outer and y inner
            Field();
            Field();
            string[] factors = Line(stream).Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            int n = 0;
            for (int x = f.Frame.Left; x <= f.Frame.Right; x++)
            {
                for (int y = f.Frame.Top; y <= f.Frame.Bottom; y++)
                {
                    f.SensorConversionFactors[(x, y)] = ParseDouble(factors[n++]);
                }
            }
            ReadTickAndFilters(f);
            return f;
        }

        private InfoEvent ReadEvent()
        {
            InfoEvent e = new InfoEvent { ID = Int(), GroupID = Int(), Label = Field(), RawDataType = Parse<enRawDataType>(Field()) };
            ReadSourceChannels(e.SourceChannels);
            return e;
        }

        private InfoSegment ReadSegment()
        {
            InfoSegment s = new InfoSegment { ID = Int(), GroupID = Int(), SegmentType = Field(), Label = Field(), PreInterval = Long(), PostInterval = Long() };
            ReadSourceChannels(s.SourceChannels);
            return s;
        }

        private InfoTimeStamp ReadTimeStamp()
        {
            InfoTimeStamp t = new InfoTimeStamp { ID = Int(), GroupID = Int(), Label = Field() };
            t.Unit.Type = Parse<enUnit>(Field());
            t.Unit.Exponent = Int();
            ReadSourceChannels(t.SourceChannels);
            return t;
        }

        private void ReadSourceChannels(Dictionary<int, InfoChannel> channels)
        {
            int count = Int();
            for (int i = 0; i < count; i++)
            {
                InfoChannel c = ReadChannel();
                channels.Add(c.ID, c);
            }
        }

        private void ReadAnalog(InfoBaseAnalog a)
        {
            a.RawDataType = Parse<enRawDataType>(Field());
            a.ADZero = Int();
            a.ADCBits = Int();
            a.Unit.Type = Parse<enUnit>(Field());
            a.Unit.Exponent = Int();
        }

        private void ReadTickAndFilters(InfoBaseAnalog a)
        {
            a.Tick = Long();
            a.HighPassFilterType = Field();
            a.HighPassFilterOrder = Int();
            a.HighPassFilterCutOffFrequency = Double();
            a.LowPassFilterType = Field();
            a.LowPassFilterOrder = Int();
            a.LowPassFilterCutOffFrequency = Double();
        }

        #endregion file

        #region sequential reading

        /// <summary>
        /// places the cursor of each entity on its block that contains time (the last block starting at or before time)
        /// </summary>
        public void SetReaderPosition(int recording, Guid stream, List<int> entityIDs, long time)
        {
            lock (syncLock)
            {
                foreach (int id in entityIDs)
                {
                    cursors[(stream, id)] = Find(recording, stream, id, time);
                }
            }
        }

        /// <summary>
        /// places the cursors of all entities of the stream
        /// </summary>
        public void SetReaderPosition(int recording, Guid stream, long time)
        {
            lock (syncLock)
            {
                SetReaderPosition(recording, stream, RecordingHdr[recording].entityIdToInt[stream].Keys.ToList(), time);
            }
        }

        /// <summary>
        /// the entity's next block of samples; null when none is left
        /// </summary>
        public DataChunk<T> ReadNextAnalog<T>(Guid stream, int id, int typeSize) where T : struct
        {
            lock (syncLock)
            {
                if (!cursors.TryGetValue((stream, id), out long position) || position == -1)
                    return null;

                long next = Block(position);
                long timeStamp = Long();
                int size = Int();
                T[] data = new T[size / typeSize];
                Buffer.BlockCopy(reader.ReadBytes(size), 0, data, 0, data.Length * typeSize);
                cursors[(stream, id)] = next;
                return new DataChunk<T>(id, timeStamp, next == -1, data);
            }
        }

        /// <summary>
        /// the entity's next frame; null when none is left
        /// </summary>
        public DataChunk<T> ReadNextFrame<T>(Guid stream, int id, int typeSize) where T : struct
        {
            return ReadNextAnalog<T>(stream, id, typeSize);
        }

        #endregion sequential reading

        #region random access

        /// <summary>
        /// raw samples of a channel from from (µs) up to, not including, to, under the key from
        /// </summary>
        public Dictionary<long, T[]> GetChannelData<T>(int recording, Guid stream, int id, long from, long to) where T : struct
        {
            lock (syncLock)
            {
                long tick = RecordingHdr[recording].AnalogStreams[stream].Entities.GetItem(id).Tick;
                List<T> samples = new List<T>();
                foreach (bool last in Blocks(Find(recording, stream, id, from)))
                {
                    long timeStamp = Long();
                    if (timeStamp >= to)
                        break;
                    T[] data = Data<T>(Int());
                    for (int i = 0; i < data.Length; i++)
                    {
                        long t = timeStamp + i * tick;
                        if (t >= from && t < to)
                            samples.Add(data[i]);
                    }
                }
                return new Dictionary<long, T[]> { { from, samples.ToArray() } };
            }
        }

        /// <summary>
        /// all events of the entity
        /// </summary>
        public List<DataEvent<T>> GetEvents<T>(int recording, Guid stream, int id) where T : struct
        {
            lock (syncLock)
            {
                List<DataEvent<T>> events = new List<DataEvent<T>>();
                foreach (bool last in Blocks(First(recording, stream, id)))
                {
                    long timeStamp = Long();
                    long duration = Long();
                    events.Add(new DataEvent<T>(id, timeStamp, duration, last, Data<T>(Int())));
                }
                return events;
            }
        }

        /// <summary>
        /// the events in [from, to) (to no later than dispatchTo if stopAtDispatchTo); null when none is
        /// left, empty when only later ones are
        /// </summary>
        public List<DataEvent<int>> GetDataEvents(int recording, Guid stream, int id, long from, long to, long dispatchTo, bool stopAtDispatchTo)
        {
            List<DataEvent<int>> all = GetEvents<int>(recording, stream, id);
            (long end, bool later) = Window(all.Select(e => e.TimeStamp), to, dispatchTo, stopAtDispatchTo);
            List<DataEvent<int>> events = all.Where(e => e.TimeStamp >= from && e.TimeStamp < end).ToList();
            return events.Count == 0 && !later ? null : events;
        }

        /// <summary>
        /// the time stamps in [from, to) (to no later than dispatchTo if stopAtDispatchTo); null when none is left
        /// </summary>
        public DataTimeStamp GetDataTimeStamp(int recording, Guid stream, int id, long from, long to, long dispatchTo, bool stopAtDispatchTo)
        {
            List<TimeStamp> all = new List<TimeStamp>();
            lock (syncLock)
            {
                foreach (bool last in Blocks(First(recording, stream, id)))
                {
                    Long();
                    Long();
                    long size = Long();
                    for (long i = 0; i < size; i++)
                    {
                        all.Add(new TimeStamp(reader.ReadInt64(), reader.ReadInt32()));
                    }
                }
            }
            (long end, bool later) = Window(all.Select(t => t.Timestamp), to, dispatchTo, stopAtDispatchTo);
            TimeStamp[] stamps = all.Where(t => t.Timestamp >= from && t.Timestamp < end).ToArray();
            return stamps.Length == 0 && !later ? null : new DataTimeStamp(id, from, end, !later, stamps);
        }

        /// <summary>
        /// the segments in [from, to) (to no later than dispatchTo if stopAtDispatchTo); IsMaxLimit when
        /// the window reached dispatchTo; moreAfterTo when a segment follows the window
        /// </summary>
        public (bool IsMaxLimit, List<DataSegment<int>> Segments) GetDataSegment(int recording, Guid stream, int id, long from, long to, long dispatchTo, bool stopAtDispatchTo, out bool moreAfterTo)
        {
            List<DataSegment<int>> all = new List<DataSegment<int>>();
            lock (syncLock)
            {
                foreach (bool last in Blocks(First(recording, stream, id)))
                {
                    long timeStamp = Long();
                    int size = Int();
                    int channels = Int();
                    Dictionary<int, int[]> data = new Dictionary<int, int[]>();
                    for (int i = 0; i < channels; i++)
                    {
                        data.Add(Int(), Data<int>(size));
                    }
                    all.Add(new DataSegment<int>(id, timeStamp, last, data, Int()));
                }
            }
            (long end, bool later) = Window(all.Select(s => s.TimeStamp), to, dispatchTo, stopAtDispatchTo);
            moreAfterTo = later;
            return (stopAtDispatchTo && to >= dispatchTo, all.Where(s => s.TimeStamp >= from && s.TimeStamp < end).ToList());
        }

        /// <summary>
        /// end of a window and whether an item lies at or after it (before dispatchTo if stopAtDispatchTo)
        /// </summary>
        private static (long end, bool later) Window(IEnumerable<long> times, long to, long dispatchTo, bool stopAtDispatchTo)
        {
            long end = stopAtDispatchTo ? Math.Min(to, dispatchTo) : to;
            return (end, times.Any(t => t >= end && (!stopAtDispatchTo || t < dispatchTo)));
        }

        #endregion random access

        #region util methods

        private long First(int recording, Guid stream, int id)
        {
            return entities[recording][RecordingHdr[recording].entityIdToInt[stream][id]].first;
        }

        /// <summary>
        /// position of the entity's last block starting at or before time, or of its first block
        /// </summary>
        private long Find(int recording, Guid stream, int id, long time)
        {
            var entity = entities[recording][RecordingHdr[recording].entityIdToInt[stream][id]];
            long position = entity.first;
            foreach ((long key, long pos) in entity.table)
            {
                if (key <= time)
                    position = pos;
            }
            while (position != -1)
            {
                long next = Block(position);
                if (next == -1)
                    break;
                Block(next);
                if (Long() > time)
                    break;
                position = next;
            }
            return position;
        }

        /// <summary>
        /// walks the blocks of an entity from position; at each step the stream stands at the block's
        /// body and the value tells whether it is the entity's last block
        /// </summary>
        private IEnumerable<bool> Blocks(long position)
        {
            while (position != -1)
            {
                long next = Block(position);
                yield return next == -1;
                position = next;
            }
        }

        /// <summary>
        /// reads the link fields of the block at position and returns the position of the entity's next block
        /// </summary>
        private long Block(long position)
        {
            stream.Seek(position, SeekOrigin.Begin);
            // EntityID, PreviousEntityMemPos, EntityPreviousMemPos, RecordingHeaderEntitySize
            for (int i = 0; i < 4; i++)
                Line(stream);
            return Long();
        }

        private T[] Data<T>(int size) where T : struct
        {
            T[] data = new T[size / Buffer.ByteLength(new T[1])];
            Buffer.BlockCopy(reader.ReadBytes(size), 0, data, 0, Buffer.ByteLength(data));
            return data;
        }

        /// <summary>
        /// one line up to CRLF, without CRLF and padding
        /// </summary>
        private static string Line(Stream s)
        {
            List<byte> bytes = new List<byte>();
            int b;
            while ((b = s.ReadByte()) != -1 && b != '\n')
            {
                bytes.Add((byte)b);
            }
            return Encoding.UTF8.GetString(bytes.ToArray()).TrimEnd('\r', ' ');
        }

        /// <summary>
        /// the content of a field "Name: content"; "" for a bare name
        /// </summary>
        private static string Value(string line)
        {
            int i = line.IndexOf(": ");
            return i < 0 ? "" : line.Substring(i + 2);
        }

        private string Field() => Value(Line(stream));

        private int Int() => int.Parse(Field(), CultureInfo.InvariantCulture);

        private long Long() => long.Parse(Field(), CultureInfo.InvariantCulture);

        private double Double() => ParseDouble(Field());

        // Writer writes decimals in the current culture or de-DE.
        private static double ParseDouble(string s) => double.Parse(s.Replace(',', '.'), CultureInfo.InvariantCulture);

        private static T Parse<T>(string s) => (T)Enum.Parse(typeof(T), s);

        #endregion util methods
    }
}
