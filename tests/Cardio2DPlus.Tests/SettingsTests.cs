/*
 * Checks that SettingsMEA reads a settings XML into its existing property objects, raising change
 * events in the asserted order, and writes it back so that a second read gives the same values. It
 * also checks that a file of another kind is refused and changes nothing, that regions to analyze
 * leave out cut-outs, and that dose and time texts convert both ways. The embedded XML lists
 * channels and recordings out of ID order and gives times and voltages as text with units, so a
 * read must sort IDs and convert units. Temporary files are deleted in finally blocks even when an
 * assertion fails.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Branelor.CardioFileIO;
using Branelor.CardioTools;
using Cardio2DPlus;
using Xunit;

namespace Cardio2DPlus.Tests
{
    public class SettingsTests
    {
        /// <summary>
        /// Channels are listed 7, 3, 5 and recordings 1, 0, and only recording 1 has an Analyze
        /// entry. Channel 5 processes but does not record; channel 3 records but does not process.
        /// </summary>
        private const string SettingsXml = @"<?xml version=""1.0"" encoding=""utf-8""?>
<Cardio2D-Settings>
  <GUID>6f1c2a9e-4b7d-4c1e-9a53-0d2b8e7f1a44</GUID>
  <Environment><ProgramName>Recorder</ProgramName><ProgramVersion>2.1</ProgramVersion></Environment>
  <DataSource><Tick>50</Tick><ConversionFactor>125</ConversionFactor></DataSource>
  <MEA>
    <GridColumns>2</GridColumns><GridRows>3</GridRows>
    <Channel><ID>7</ID><Name>21</Name><DisplayGridColumn>1</DisplayGridColumn><DisplayGridRow>0</DisplayGridRow><RecordData>true</RecordData><ProcessData>true</ProcessData><ClusterID>2</ClusterID></Channel>
    <Channel><ID>3</ID><Name>12</Name><DisplayGridColumn>0</DisplayGridColumn><DisplayGridRow>1</DisplayGridRow><RecordData>true</RecordData><ProcessData>false</ProcessData><ClusterID>0</ClusterID></Channel>
    <Channel><ID>5</ID><Name>11</Name><DisplayGridColumn>0</DisplayGridColumn><DisplayGridRow>0</DisplayGridRow><RecordData>false</RecordData><ProcessData>true</ProcessData><ClusterID>1</ClusterID></Channel>
  </MEA>
  <Experiment>
    <Type>CumulativeDoseResponse</Type>
    <Recording><RecordingID>1</RecordingID><RecordingType>Agonist</RecordingType><Dose>3000</Dose><Compound>E-4031</Compound><Duration>60000000</Duration></Recording>
    <Recording><RecordingID>0</RecordingID><RecordingType>Control</RecordingType><Dose>0</Dose><Compound></Compound><Duration>30000000</Duration></Recording>
  </Experiment>
  <Analyze>
    <AveragerOn>true</AveragerOn><QTAnalyzerOn>true</QTAnalyzerOn>
    <Recording>
      <RecordingID>1</RecordingID><AnalyzeThisRecording>false</AnalyzeThisRecording>
      <RawDataCutOuts><CutOut><Start>1000000</Start><Stop>2000000</Stop></CutOut></RawDataCutOuts>
      <DetectMinRiseTime>200 µs</DetectMinRiseTime><DetectSearchInterval>± 2 ms</DetectSearchInterval>
      <DetectFixedThreshold>-1 mV</DetectFixedThreshold><HBDetectMode>FixedAmplitude</HBDetectMode>
      <PropagationPath>Complete</PropagationPath>
      <PropagationPathElectrodeIDs><ElectrodeID>7</ElectrodeID><ElectrodeID>3</ElectrodeID></PropagationPathElectrodeIDs>
      <TDetectorSearchStart>150000</TDetectorSearchStart>
    </Recording>
  </Analyze>
</Cardio2D-Settings>";

        [Fact]
        public void SettingsFileIsReadInPlaceWrittenBackAndItsGuidReadAlone()
        {
            string file = Path.GetTempFileName(), copy = Path.GetTempFileName();
            try
            {
                File.WriteAllText(file, SettingsXml);
                var settings = new SettingsMEA();
                // Kept to prove that Read fills this same MEA object, and to hook its event before
                // Read.
                PropertyMEA mea = settings.MEA;
                var events = new List<string>();
                mea.EvtPropertyChanged += sender => events.Add("MEA " + mea.LastChangedValue);
                settings.MapPropagation.EvtReset += e => events.Add("Map");
                settings.Analyze.EvtPropertyAnalyzeRecordingChanged += (sender, e) => events.Add("Analyze " + e.RecordingID + " " + e.ChangedValue);

                Assert.Equal(new Guid("6f1c2a9e-4b7d-4c1e-9a53-0d2b8e7f1a44"), settings.FileGUID(file));
                Assert.Equal(8, settings.MEA.GridColumns); // FileGUID leaves the loaded settings alone
                Assert.True(settings.Read(file));

                Assert.Same(mea, settings.MEA);
                // Read raises one MEA change reported as NumberOfColumns and one map reset, then
                // one analyze change per recording in ID order, each reported as All.
                Assert.Equal(new[] { "MEA NumberOfColumns", "Map", "Analyze 0 All", "Analyze 1 All" }, events);
                Assert.Equal((2, 3), (mea.GridColumns, mea.GridRows));
                // IDs come out sorted as 3, 5, 7, though the file lists 7, 3, 5.
                Assert.Equal(new[] { 3, 5, 7 }, mea.ChIDs);
                Assert.Equal(new[] { 3, 7 }, mea.RecordDataChIDs);
                // Channel 5 has ProcessData true but RecordData false and is left out, so only
                // channels that also record are listed as processing.
                Assert.Equal(new[] { 7 }, mea.ProcessDataChIDs);
                // Only channel 7 both records and processes, so it is the answer even though
                // channel 5 sits at column 0, row 0.
                Assert.Equal(7, mea.GetTopLeftRecordAndProcessChID());
                Assert.Equal(("21", 1, 2), (mea.Channels[7].Name, mea.Channels[7].DisplayGridColumn, mea.Channels[7].ClusterID));
                Assert.Equal((50L, 125L), (settings.DataSource.Tick, settings.DataSource.ConversionFactor));

                PropertyExperiment experiment = settings.Experiment;
                Assert.Equal(enExperiment.CumulativeDoseResponse, experiment.Experiment);
                Assert.Equal(new[] { 0, 1 }, experiment.RecordingIDs);
                Assert.Equal((3000L, 60000000L, "E-4031"), (experiment.InfoRecordings[1].Dose, experiment.InfoRecordings[1].Duration, experiment.InfoRecordings[1].Compound));
                Assert.Equal(enRecordingType.Agonist, experiment.GetRecordingType(1));

                // Recording 1 has parameters in the file, recording 0 gets the defaults.
                PropertyAnalyze analyze = settings.Analyze;
                Assert.Equal(new[] { 0, 1 }, analyze.GetRecordingIDs());
                Assert.True(analyze.QTAnalyzerOn);
                PropertyAnalyzeRecording r1 = analyze.GetRecording(1);
                Assert.False(r1.AnalyzeThisRecording);
                Assert.Equal((1000000L, 2000000L), (r1.RawDataCutOuts[0].Start, r1.RawDataCutOuts[0].Stop));
                // Unit strings become numbers: 200 µs gives 200, ± 2 ms gives 2000 with the ±
                // dropped, and -1 mV gives -1,000,000.
                Assert.Equal((200L, 2000L, -1000000L), (r1.DetectMinRiseTime, r1.DetectSearchInterval, r1.DetectFixedThreshold));
                Assert.Equal((enHBDetectMode.FixedAmplitude, enPropagationPath.Complete, 150000L), (r1.HBDetectMode, r1.PropagationPath, r1.TDetectorSearchStart));
                // The path keeps the file's order 7, 3 rather than being sorted.
                Assert.Equal(new[] { 7, 3 }, r1.PropagationPathElectrodeIDs);
                Assert.True(analyze.GetRecording(0).AnalyzeThisRecording);
                Assert.Empty(analyze.GetRecording(0).RawDataCutOuts);

                // What is written reads back the same; a results file carries this same section.
                settings.MapFieldPotential.MinAuto = false;
                Assert.True(settings.Write(copy));
                var again = new SettingsMEA();
                again.Read(copy);
                Assert.Equal(settings.GUID, again.GUID);
                Assert.Equal(mea.ProcessDataChIDs, again.MEA.ProcessDataChIDs);
                Assert.Equal(experiment.GetDose(1), again.Experiment.GetDose(1));
                Assert.Equal(r1.DetectFixedThresholdAS, again.Analyze.GetRecording(1).DetectFixedThresholdAS);
                Assert.Equal(new[] { 7, 3 }, again.Analyze.GetRecording(1).PropagationPathElectrodeIDs);
                Assert.False(again.MapFieldPotential.MinAuto);
            }
            finally
            {
                File.Delete(file);
                File.Delete(copy);
            }
        }

        [Fact]
        public void FileOfAnotherKindIsRefusedAndChangesNothing()
        {
            string file = Path.GetTempFileName();
            try
            {
                new ApplicationSettings(file).Write();
                var settings = new SettingsMEA();
                // A file written by ApplicationSettings is of another kind; both Read and FileGUID
                // throw FieldAccessException for it.
                Assert.Throws<FieldAccessException>(() => settings.Read(file));
                Assert.Throws<FieldAccessException>(() => settings.FileGUID(file));
                // Still 60 channels, the count of fresh settings, so the failed Read changed
                // nothing in MEA.
                Assert.Equal(60, settings.MEA.Channels.Count);
            }
            finally
            {
                File.Delete(file);
            }
        }

        [Fact]
        public void RegionsToAnalyzeLeaveOutTheCutOutsOnTickBounds()
        {
            PropertyAnalyzeRecording recording = new SettingsMEA().Analyze.GetRecording(0);
            // Without cut-outs, the whole span from 0 to 10,000,000 µs is one region.
            Assert.Equal(new[] { (0L, 10000000L) }, Spans(recording.GetROIToAnalyze(100, 10000000)));

            recording.RawDataCutOuts = new List<PropertyAnalyzeRecording.CutOut>
            {
                new PropertyAnalyzeRecording.CutOut { Start = 9000000, Stop = 11000000 },
                new PropertyAnalyzeRecording.CutOut { Start = 2000000, Stop = 3000000 },
                new PropertyAnalyzeRecording.CutOut { Start = 2500000, Stop = 4000050 },
            };
            // Cut-outs are merged and removed from 0 to 10,000,000. The 2.0–3.0 s and 2.5–4.00005
            // s cut-outs overlap into one gap, whose end 4,000,050 rounds up to the next multiple
            // of 100, 4,000,100. The 9–11 s cut-out ends the last region at 9,000,000 and leaves
            // nothing after it.
            Assert.Equal(new[] { (0L, 2000000L), (4000100L, 9000000L) }, Spans(recording.GetROIToAnalyze(100, 10000000)));
        }

        private static IEnumerable<(long, long)> Spans(List<PropertyAnalyzeRecording.CutOut> cutOuts)
        {
            return cutOuts.Select(c => (c.Start, c.Stop));
        }

        [Fact]
        public void ConvertReadsAndWritesDosesAndTimes()
        {
            // Doses are held in pM: 2,500,000 pM prints as 2.5 µM, "3 nM" parses to 3000, and text
            // without a dose gives 0.
            Assert.Equal("120 pM", Branelor.Tools.Convert.Dose(120));
            Assert.Equal("2.5 µM", Branelor.Tools.Convert.Dose(2500000));
            Assert.Equal(2500000, Branelor.Tools.Convert.Dose("2.5 µM"));
            Assert.Equal(3000, Branelor.Tools.Convert.Dose("3 nM"));
            Assert.Equal(0, Branelor.Tools.Convert.Dose("n/a"));

            // Times parse to µs and a leading ± is ignored: "± 5 ms" gives 5000 and "30 s" gives
            // 30,000,000.
            Assert.Equal(100, Branelor.Tools.Convert.Time("100 µs"));
            Assert.Equal(5000, Branelor.Tools.Convert.Time("± 5 ms"));
            Assert.Equal(30000000, Branelor.Tools.Convert.Time("30 s"));
            // The dialog's lists are ordered, and their order must survive the conversion.
            foreach (string[] list in new[] { PropertyDlgAnalyze.MinRiseTimes, PropertyDlgAnalyze.MaxRiseTimes, PropertyDlgAnalyze.SearchIntervals, PropertyDlgAnalyze.DeadTimes })
            {
                long[] times = list.Select(Branelor.Tools.Convert.Time).ToArray();
                // Sorting and then removing duplicates must give the list back unchanged, so any
                // repeated or out-of-order entry fails.
                Assert.Equal(times.OrderBy(t => t).Distinct(), times);
            }
        }
    }
}
