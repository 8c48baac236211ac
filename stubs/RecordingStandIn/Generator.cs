// Stand-in for the recording program, which can't be had here. It writes one experiment the way
// that program leaves it: a raw data file (through Branelor.RawDataFileIO.Writer) and, beside it,
// the settings file of the same name (through Branelor.CardioFileIO.SettingsMEA) with the same
// GUID. The field potentials are computed, not recorded.
using System;
using System.Collections.Generic;
using System.IO;
using Branelor.CardioFileIO;
using Branelor.DataStream;
using Branelor.RawDataFileIO;

namespace RecordingStandIn
{
    /// <summary>
    /// Writes a sample experiment: one raw data file with one analog stream per recording and its
    /// settings file.
    /// </summary>
    public static class Generator
    {
        #region model constants

        /// <summary>electrode pitch in µm</summary>
        private const double pitch = 200;
        /// <summary>amplitude of the Na spike in µV</summary>
        private const double naAmplitude = 600;
        /// <summary>width (sigma) of the Na spike in µs: its downstroke takes about 0.3 ms, and
        /// the overshoot peaks 0.4 ms after it, well within the default 1 ms maximum rise time</summary>
        private const double naWidth = 100;
        /// <summary>amplitude of the T wave in µV</summary>
        private const double tAmplitude = 60;
        /// <summary>width (sigma) of the T wave in µs</summary>
        private const double tWidth = 25000;
        /// <summary>QT interval without compound in µs (Na spike to T wave peak)</summary>
        private const double qtBase = 300000;
        /// <summary>largest relative lengthening of the QT interval</summary>
        private const double qtMaxEffect = 0.4;
        /// <summary>dose in pM that gives half the largest lengthening</summary>
        private const double ec50 = 10000;
        /// <summary>standard deviation of the noise in µV</summary>
        private const double noise = 5;
        /// <summary>nV per raw value</summary>
        private const long conversionFactor = 100;
        private const int adZero = 32768;
        /// <summary>length of a written data block in µs</summary>
        private const long blockLength = 100000;

        #endregion

        /// <summary>
        /// One recording of the experiment.
        /// </summary>
        public class Recording
        {
            public enRecordingType Type { get; set; }
            /// <summary>dose in pM</summary>
            public long Dose { get; set; }

            public Recording(enRecordingType type, long dose)
            {
                this.Type = type;
                this.Dose = dose;
            }
        }

        /// <summary>
        /// What to write; the defaults make an 8 × 8 dose-response experiment.
        /// </summary>
        public class Options
        {
            /// <summary>file name without extension</summary>
            public string FileName { get; set; } = "Sample";
            public int Columns { get; set; } = 8;
            public int Rows { get; set; } = 8;
            /// <summary>µs per sample</summary>
            public long Tick { get; set; } = 100;
            /// <summary>length of each recording in µs</summary>
            public long Duration { get; set; } = 10000000;
            public enExperiment Experiment { get; set; } = enExperiment.DoseResponse;
            public string Compound { get; set; } = "Compound A";
            public List<Recording> Recordings { get; set; } = new List<Recording>
            {
                new Recording(enRecordingType.Control, 0),
                new Recording(enRecordingType.micro_gal, 1000),
                new Recording(enRecordingType.micro_gal, 10000),
                new Recording(enRecordingType.micro_gal, 100000)
            };
            /// <summary>beats per minute</summary>
            public double BeatRate { get; set; } = 60;
            /// <summary>conduction velocity in m/s (= µm/µs)</summary>
            public double Velocity { get; set; } = 0.2;
            /// <summary>grid column and row of the pacemaker site</summary>
            public int PacemakerColumn { get; set; } = 0;
            public int PacemakerRow { get; set; } = 0;
            public int Seed { get; set; } = 1;
        }

        /// <summary>
        /// The QT interval in µs at a dose in pM.
        /// </summary>
        public static double QT(long dose)
        {
            return qtBase * (1 + qtMaxEffect * dose / (dose + ec50));
        }

        /// <summary>
        /// Writes the raw data file and its settings file into the folder (created if needed).
        /// </summary>
        /// <returns>path of the raw data file</returns>
        public static string Write(string folder, Options options)
        {
            Directory.CreateDirectory(folder);
            string rawDataFileName = Path.Combine(folder, options.FileName + "." + RawDataFile.Extension);
            // named as Control.OpenRawDataFile looks for it
            string settingsFileName = rawDataFileName.Remove(rawDataFileName.LastIndexOf(RawDataFile.Extension)) + SettingsFile.Extension;

            Guid guid = Guid.NewGuid();
            DateTime start = DateTime.Now;
            List<PropertyChannel> channels = Electrodes(options.Columns, options.Rows);
            Random random = new Random(options.Seed);
            // each electrode its own amplitude
            Dictionary<int, double> gain = new Dictionary<int, double>();
            foreach (PropertyChannel ch in channels)
            {
                gain.Add(ch.ID, 0.7 + 0.6 * random.NextDouble());
            }

            Writer writer = new Writer();
            writer.Magic = RawDataFile.Magic;
            writer.Open(rawDataFileName);
            writer.WriteFileHdr(new FileHeader
            {
                MeaName = options.Columns + "x" + options.Rows + " MEA",
                MeaLayout = options.Columns + "x" + options.Rows,
                DateTicks = start.Ticks,
                ProgramName = "RecordingStandIn",
                ProgramVersion = "5.0.0.0",
                Guid = guid,
                Comment = "computed sample"
            });

            long samples = options.Duration / options.Tick;
            long duration = samples * options.Tick;
            Guid stream = Guid.NewGuid();
            for (int recordingID = 0; recordingID < options.Recordings.Count; recordingID++)
            {
                Recording recording = options.Recordings[recordingID];
                RecordingHeader hdr = new RecordingHeader
                {
                    RecordingID = recordingID,
                    RecordingType = recording.Type.ToString(),
                    TimeStamp = start.AddTicks(recordingID * duration * 10).Ticks,
                    Duration = duration,
                    Label = recording.Type + " " + recording.Dose + " pM"
                };
                hdr.AddAnalogStream(stream, Guid.Empty, enAnalogSubType.MultiChannelData, "Electrode Raw Data");
                foreach (PropertyChannel ch in channels)
                {
                    hdr.AddAnalogStreamChannel(stream, new InfoChannel
                    {
                        ID = ch.ID,
                        Label = ch.Name,
                        RawDataType = enRawDataType.UInt16,
                        ADZero = adZero,
                        ADCBits = 16,
                        Unit = new InfoUnit { Type = enUnit.V, Exponent = -9 },
                        ConversionFactor = conversionFactor,
                        Tick = options.Tick
                    });
                }
                writer.WriteRecordingHdr(hdr);

                Dictionary<int, ushort[]> traces = new Dictionary<int, ushort[]>();
                foreach (PropertyChannel ch in channels)
                {
                    traces.Add(ch.ID, FieldPotential(ch, gain[ch.ID], recording.Dose, samples, options, random));
                }

                // blocks in time order, each one holding all channels
                long blockSamples = Math.Max(1, blockLength / options.Tick);
                for (long first = 0; first < samples; first += blockSamples)
                {
                    int count = (int)Math.Min(blockSamples, samples - first);
                    foreach (PropertyChannel ch in channels)
                    {
                        ushort[] block = new ushort[count];
                        Array.Copy(traces[ch.ID], first, block, 0, count);
                        writer.WriteAnalog(stream, ch.ID, first * options.Tick, block, sizeof(ushort));
                    }
                }
                writer.FinishRecording(duration);
            }
            writer.Close();

            SettingsMEA settings = new SettingsMEA();
            settings.GUID = guid;
            settings.Environment.ProgramName = "RecordingStandIn";
            settings.Environment.ProgramVersion = "5.0.0.0";
            settings.DataSource.Tick = options.Tick;
            settings.DataSource.ConversionFactor = conversionFactor;
            settings.MEA.GridColumns = options.Columns;
            settings.MEA.GridRows = options.Rows;
            settings.MEA.ElectrodeDistance = pitch;
            settings.MEA.Channels.Clear();
            foreach (PropertyChannel ch in channels)
            {
                settings.MEA.AddChannel(ch);
            }
            settings.Experiment.Experiment = options.Experiment;
            for (int recordingID = 0; recordingID < options.Recordings.Count; recordingID++)
            {
                Recording recording = options.Recordings[recordingID];
                settings.Experiment.InfoRecordings.Add(new PropertyExperiment.InfoRecording(recordingID, recording.Type, recording.Dose, options.Compound, duration));
            }
            settings.Analyze.AddRecordings(settings.Experiment.RecordingIDs);
            settings.Analyze.QTAnalyzerOn = true;
            settings.Write(settingsFileName);

            return rawDataFileName;
        }

        /// <summary>
        /// The electrodes of a grid without its four corners, as on an MEA: IDs column by column
        /// from 0, named by column and row counted from 1 ("12" … "87" on 8 × 8).
        /// </summary>
        private static List<PropertyChannel> Electrodes(int columns, int rows)
        {
            List<PropertyChannel> channels = new List<PropertyChannel>();
            for (int col = 0; col < columns; col++)
            {
                for (int row = 0; row < rows; row++)
                {
                    if ((col == 0 || col == columns - 1) && (row == 0 || row == rows - 1))
                    {
                        continue;
                    }
                    channels.Add(new PropertyChannel(channels.Count, (col + 1).ToString() + (row + 1).ToString(), col, row, true));
                }
            }
            return channels;
        }

        /// <summary>
        /// Raw samples of one electrode: at each beat a sharp negative Na spike, delayed by the
        /// distance from the pacemaker site over the conduction velocity, then a slower T wave
        /// after the QT interval of the dose, plus noise.
        /// </summary>
        private static ushort[] FieldPotential(PropertyChannel ch, double gain, long dose, long samples, Options options, Random random)
        {
            double[] v = new double[samples];
            for (long i = 0; i < samples; i++)
            {
                // Box-Muller
                v[i] = noise * Math.Sqrt(-2 * Math.Log(1 - random.NextDouble())) * Math.Cos(2 * Math.PI * random.NextDouble());
            }

            double dx = (ch.DisplayGridColumn - options.PacemakerColumn) * pitch;
            double dy = (ch.DisplayGridRow - options.PacemakerRow) * pitch;
            double delay = Math.Sqrt(dx * dx + dy * dy) / options.Velocity;
            double interval = 60e6 / options.BeatRate;
            double qt = QT(dose);
            double end = samples * options.Tick;
            for (double beat = interval / 2 + delay; beat < end; beat += interval)
            {
                AddWave(v, options.Tick, beat, naWidth, -naAmplitude * gain);
                // the small overshoot that follows the spike
                AddWave(v, options.Tick, beat + 4 * naWidth, 2 * naWidth, 0.2 * naAmplitude * gain);
                AddWave(v, options.Tick, beat + qt, tWidth, tAmplitude * gain);
            }

            ushort[] raw = new ushort[samples];
            for (long i = 0; i < samples; i++)
            {
                double value = adZero + v[i] * 1000 / conversionFactor;
                raw[i] = (ushort)Math.Max(0, Math.Min(ushort.MaxValue, Math.Round(value)));
            }
            return raw;
        }

        /// <summary>
        /// Adds a Gaussian wave (µV) centred at a time (µs) to the samples within 4 widths of it.
        /// </summary>
        private static void AddWave(double[] v, long tick, double centre, double width, double amplitude)
        {
            long from = Math.Max(0, (long)((centre - 4 * width) / tick));
            long to = Math.Min(v.Length - 1, (long)((centre + 4 * width) / tick) + 1);
            for (long i = from; i <= to; i++)
            {
                double x = (i * tick - centre) / width;
                v[i] += amplitude * Math.Exp(-0.5 * x * x);
            }
        }
    }
}
