using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Branelor.CardioFileIO;
using CardioInstruments;
using RecordingStandIn;
using Xunit;
using static Cardio2DPlus.Tests.StandInMainWindow;

namespace Cardio2DPlus.Tests
{
    /// <summary>The file jobs of the main window: open, refuse, save with backups, reopen, export, About.</summary>
    public class JobsFilesTests
    {
        /// <summary>Runs a job on a 4 × 4 stand-in experiment (3 s without compound, 3 s with 1 nM) opened in the
        /// shown main window, as Program shows it. The folder's name holds "_backup", the raw data and the
        /// results extensions (file names must not mind); the user's application settings are put back after.</summary>
        private static void Run(Action<MainForm, Control, string> job)
        {
            StandInMainWindow.Run(Path.Combine(Path.GetTempPath(), Guid.NewGuid() + "_backup." + RawDataFile.Extension + "_" + ResultsFile.Extension), new Generator.Options
            {
                FileName = "S" + Guid.NewGuid().ToString("N"), Columns = 4, Rows = 4, Duration = 3000000,
                Recordings = new List<Generator.Recording> { new Generator.Recording(enRecordingType.Control, 0), new Generator.Recording(enRecordingType.micro_gal, 1000) }
            }, job);
        }

        /// <summary>The five tabs, the settings tree and the recording list fill; a settings
        /// file with another GUID is refused with its message and the loaded settings stay.</summary>
        [Fact]
        public void TheMainWindowOpensARecordingAndRefusesASettingsFileOfAnotherGUID()
        {
            Run((form, control, file) =>
            {
                Assert.Equal(new[] { "Field Potential", "ROE Selection", "Heartbeat", "HB Averager", "QT Analysis" },
                    Field<TabControl>(form, "tabControl1").TabPages.Cast<TabPage>().Select(p => p.Text));
                Assert.Equal("Cardio2D-Settings", Field<TreeView>(form, "treeViewSettings").Nodes[0].Text);
                Assert.Equal(2, Field<ListView>(Field<PanelRecordingControlWithTable>(form, "panelRecordingControl"), "listViewRecordings").Items.Count);
                Guid guid = control.Settings.GUID;

                string other = Path.Combine(Path.GetDirectoryName(file), "Other." + RawDataFile.Extension);
                File.Copy(file, other);
                string settings = File.ReadAllText(Path.ChangeExtension(file, SettingsFile.Extension));
                File.WriteAllText(Path.ChangeExtension(other, SettingsFile.Extension), settings.Replace(guid.ToString(), Guid.NewGuid().ToString()));
                Answer("Wrong File ID", f => f.Close(), () => control.OpenRawDataFile(other));
                Assert.Equal(file, control.RawDataFileName);
                Assert.Equal(guid, control.Settings.GUID);
            });
        }

        /// <summary>File > Save Result File backs the earlier pair of files up as __backup1, __backup2;
        /// reopening the raw data file with its results beside it loads both.</summary>
        [Fact]
        public void SavingBacksUpEarlierResultsAndReopeningTheRawDataFileLoadsThem()
        {
            Run((form, control, file) =>
            {
                Analyze(control);
                MethodInfo save = typeof(MainForm).GetMethod("MenuFileSaveResultFileClick", any);
                for (int i = 0; i < 3; i++)
                    save.Invoke(form, new object[] { null, EventArgs.Empty });
                Assert.Equal(new[] { ".c2a", ".c2d", ".c2r", ".c2s", "__backup1.c2a", "__backup1.c2r", "__backup2.c2a", "__backup2.c2r" }.Select(e => Path.GetFileNameWithoutExtension(file) + e),
                    Directory.GetFiles(Path.GetDirectoryName(file)).Select(Path.GetFileName).OrderBy(n => n, StringComparer.Ordinal));

                int ch = control.Settings.MEA.ProcessDataChIDs[3];
                List<long> peaks = control.Analyzer.Results.GetNaPeaks(1, ch).Select(p => p.TimeStamp).ToList();
                long qt = control.Analyzer.Results.GetQTFromAverage(1, ch).TTimeStamp;
                control.Analyzer.Reset();
                control.OpenRawDataFile(file);
                Assert.Equal(Path.ChangeExtension(file, ResultsFile.Extension), control.ResultFileName);
                Assert.Equal(file, control.RawDataFileName);
                Assert.Equal(new List<int> { 0, 1 }, control.Analyzer.Results.GetRecordingIDs());
                Assert.Equal(peaks, control.Analyzer.Results.GetNaPeaks(1, ch).Select(p => p.TimeStamp));
                Assert.Equal(qt, control.Analyzer.Results.GetQTFromAverage(1, ch).TTimeStamp);
                Assert.Equal(3, control.Analyzer.GetNaPeak2DCount(1));
            });
        }

        /// <summary>The export dialog names each recording with its own dose, and each of its five
        /// buttons writes its CSV file under the name it proposes.</summary>
        [Fact]
        public void TheExportDialogNamesTheDosesAndWritesItsFiveFiles()
        {
            Run((form, control, file) =>
            {
                Analyze(control);
                int ch = control.Settings.MEA.ProcessDataChIDs[0];
                using (DlgResultExport dlg = new DlgResultExport(control, 1, ch))
                {
                    dlg.Show();
                    ComboBox recordings = Field<ComboBox>(dlg, "comboBoxRecording");
                    Assert.Equal(new object[] { "Recording 0: 0 pM", "Recording 1: 1 nM" }, recordings.Items.Cast<object>());
                    Assert.Equal("Recording 1: 1 nM", recordings.SelectedItem);
                    // Mono's file dialog keeps its last folder for later dialogs: one that stays.
                    Field<SaveFileDialog>(dlg, "dlgSaveFile").InitialDirectory = Path.GetTempPath();
                    string el = "_El" + control.Settings.MEA.Channels[ch].Name;
                    var exports = new[]
                    {
                        ("buttonExportHBSingle", "Export Heartbeat Data", "_Rec1" + el + "_Heartbeats.csv", 3),
                        ("buttonExportHB2DData", "Export 2D Heartbeat Data", "_Rec1_Heartbeats2D.csv", 3),
                        ("buttonExportAverage", "Export Averaged Heartbeat Intervals", "_Rec1" + el + "_AveragedHearbeat.csv", 5501),
                        ("buttonExportDoseResponse", "Export Dose-Response Data", el + "_DoseResponse.csv", 2),
                        ("buttonExportDoseResponse2D", "Export 2D Dose-Response Data", "_DoseResponse2D.csv", 2),
                    };
                    for (int tab = 0; tab < exports.Length; tab++)
                    {
                        var (button, title, name, rows) = exports[tab];
                        string csv = Path.Combine(Path.GetTempPath(), Path.GetFileNameWithoutExtension(file) + name);
                        try
                        {
                            Field<TabControl>(dlg, "tabControlSelectCategory").SelectedIndex = tab;
                            Answer(title, f => f.Controls.Cast<System.Windows.Forms.Control>().OfType<Button>().First(b => b.Text == "Save").PerformClick(),
                                () => Field<Button>(dlg, button).PerformClick());
                            string[] lines = File.ReadAllLines(csv);
                            Assert.Equal(rows + 1, lines.Length);
                            if (tab == 4)
                                Assert.StartsWith("1,1000,", lines[2]);
                        }
                        finally
                        {
                            File.Delete(csv);
                        }
                    }
                }
            });
        }

        /// <summary>Help > About shows the assembly's product, version, description, copyright and
        /// company, all within its label.</summary>
        [Fact]
        public void AboutShowsTheAssemblyInformationInFull()
        {
            using (MainForm form = new MainForm())
            using (DlgAbout about = new DlgAbout(Field<Control>(form, "control")))
            {
                Label label = about.Controls.OfType<Label>().Single();
                Assert.Equal("Cardio2D+\r\nVersion 5.0.0.0\r\n\r\nOffline analysis of cardiac recordings from micro-electrode arrays.\r\n\r\nCopyright © ZenraDex 2026\r\nZenraDex", label.Text);
                about.Show();
                Assert.InRange(TextRenderer.MeasureText(label.Text, label.Font, label.Size, TextFormatFlags.WordBreak).Height, 1, label.Height);
            }
        }
    }
}
