using System;
using System.Windows.Forms;

namespace Cardio2DPlus
{
    static class Program
    {
        /// <summary>
        /// The program's entry point. STA is required by the file dialogs.
        /// </summary>
        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            Application.Run(new MainForm());
        }
    }
}
