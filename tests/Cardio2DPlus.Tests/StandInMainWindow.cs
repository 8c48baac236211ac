using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using RecordingStandIn;
using Xunit;

namespace Cardio2DPlus.Tests
{
    /// <summary>What the tests of the main window's jobs share: a stand-in recording opened in a shown
    /// main window, the message loop pumped while a task runs, and reflection on the forms' members.</summary>
    internal static class StandInMainWindow
    {
        internal const BindingFlags any = BindingFlags.NonPublic | BindingFlags.Instance;

        internal static T Field<T>(object o, string name) => (T)o.GetType().GetField(name, any).GetValue(o);

        /// <summary>Calls the private event handler of target, as its control raises it.</summary>
        internal static void Handle(object target, string handler, EventArgs e)
        {
            target.GetType().GetMethod(handler, any).Invoke(target, new object[] { null, e });
        }

        /// <summary>c and every control under it that is a T.</summary>
        internal static IEnumerable<T> All<T>(System.Windows.Forms.Control c)
        {
            return new[] { c }.Concat(c.Controls.Cast<System.Windows.Forms.Control>().SelectMany(All<System.Windows.Forms.Control>)).OfType<T>();
        }

        /// <summary>Pumps the message loop until done holds (at most ms), then asserts it.</summary>
        internal static void Pump(Func<bool> done, int ms = 30000)
        {
            var watch = System.Diagnostics.Stopwatch.StartNew();
            while (!done() && watch.ElapsedMilliseconds < ms)
            {
                Application.DoEvents();
                Thread.Sleep(1);
            }
            Assert.True(done());
        }

        /// <summary>Runs open, which shows a modal dialog titled caption; a timer hands that dialog to answer.</summary>
        internal static void Answer(string caption, Action<Form> answer, Action open)
        {
            Form shown = null;
            using (var timer = new System.Windows.Forms.Timer { Interval = 50 })
            {
                timer.Tick += (s, e) =>
                {
                    shown = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.Text == caption && f.Visible);
                    if (shown != null)
                    {
                        timer.Stop();
                        answer(shown);
                    }
                };
                timer.Start();
                open();
            }
            Assert.NotNull(shown);
        }

        /// <summary>Writes the stand-in experiment into folder, opens it in a shown main window as Program
        /// shows it and runs job with the raw data file; the folder is deleted and the user's application
        /// settings are put back after.</summary>
        internal static void Run(string folder, Generator.Options options, Action<MainForm, Control, string> job)
        {
            string appSettings = null;
            byte[] kept = null;
            try
            {
                string file = Generator.Write(folder, options);
                using (MainForm form = new MainForm())
                {
                    Control control = Field<Control>(form, "control");
                    // made by the installer (the README's start command here); opening a file stores its folder there
                    Directory.CreateDirectory(control.SettingsPath);
                    appSettings = control.ApplicationSettingsFile;
                    kept = File.Exists(appSettings) ? File.ReadAllBytes(appSettings) : null;
                    form.Show();
                    control.OpenRawDataFile(file);
                    Pump(() => control.GetTaskState(Control.enTask.OpenFile) == Control.enTaskState.Finished);
                    // their modal warnings would stop the replay; a missed beat fails the test instead
                    control.Analyzer.SendEvtError(CardioInstruments.Analyzer.enError.NoHeartbeats, false);
                    control.Analyzer.SendEvtError(CardioInstruments.Analyzer.enError.NoTWave, false);
                    job(form, control, file);
                }
            }
            finally
            {
                Directory.Delete(folder, true);
                if (kept != null)
                    File.WriteAllBytes(appSettings, kept);
                else if (appSettings != null)
                    File.Delete(appSettings);
            }
        }

        /// <summary>Re-analyses every recording through Control, as Tools > Analyze Raw Data does, and waits
        /// (at most ms) until it is finished.</summary>
        internal static void Analyze(Control control, int ms = 60000)
        {
            control.Command(Control.enTask.ReAnalyze, Control.enCommand.Start);
            Pump(() => control.GetTaskState(Control.enTask.ReAnalyze) == Control.enTaskState.Finished, ms);
        }
    }
}
