// Stand-in for the recording program, which can't be had here: the command line that writes a
// sample experiment (raw data file and settings file) to open with File > Open Raw Data File.
using System;
using System.Collections.Generic;
using System.Globalization;
using Branelor.CardioFileIO;

namespace RecordingStandIn
{
    static class Program
    {
        private const string usage =
            "RecordingStandIn [--out folder] [--name Sample] [--grid 8x8] [--tick 100 (µs)] [--duration 10 (s)]\n" +
            "    [--recordings Control:0,micro_gal:1000,micro_gal:10000,micro_gal:100000 (type:dose in pM)]\n" +
            "    [--experiment DoseResponse] [--compound \"Compound A\"] [--bpm 60] [--velocity 0.2 (m/s)]\n" +
            "    [--pacemaker 1x1 (column x row)] [--seed 1]";

        /// <summary>
        /// Writes one experiment from the arguments; 1 and the usage on a wrong argument.
        /// </summary>
        static int Main(string[] args)
        {
            string folder = ".";
            Generator.Options options = new Generator.Options();
            try
            {
                for (int i = 0; i < args.Length; i += 2)
                {
                    string value = args[i + 1];
                    switch (args[i])
                    {
                        case "--out": folder = value; break;
                        case "--name": options.FileName = value; break;
                        case "--grid":
                            options.Columns = int.Parse(value.Split('x')[0]);
                            options.Rows = int.Parse(value.Split('x')[1]);
                            break;
                        case "--tick": options.Tick = long.Parse(value); break;
                        case "--duration": options.Duration = (long)(Number(value) * 1e6); break;
                        case "--recordings":
                            options.Recordings = new List<Generator.Recording>();
                            foreach (string recording in value.Split(','))
                            {
                                string[] typeDose = recording.Split(':');
                                options.Recordings.Add(new Generator.Recording((enRecordingType)Enum.Parse(typeof(enRecordingType), typeDose[0]), long.Parse(typeDose[1])));
                            }
                            break;
                        case "--experiment": options.Experiment = (enExperiment)Enum.Parse(typeof(enExperiment), value); break;
                        case "--compound": options.Compound = value; break;
                        case "--bpm": options.BeatRate = Number(value); break;
                        case "--velocity": options.Velocity = Number(value); break;
                        case "--pacemaker":
                            options.PacemakerColumn = int.Parse(value.Split('x')[0]) - 1;
                            options.PacemakerRow = int.Parse(value.Split('x')[1]) - 1;
                            break;
                        case "--seed": options.Seed = int.Parse(value); break;
                        default: throw new ArgumentException(args[i]);
                    }
                }
            }
            catch (Exception e) when (e is ArgumentException || e is FormatException || e is IndexOutOfRangeException)
            {
                Console.Error.WriteLine("wrong argument: " + e.Message);
                Console.Error.WriteLine(usage);
                return 1;
            }

            string fileName = Generator.Write(folder, options);
            Console.WriteLine("written: " + fileName);
            return 0;
        }

        private static double Number(string text)
        {
            return double.Parse(text, CultureInfo.InvariantCulture);
        }
    }
}
