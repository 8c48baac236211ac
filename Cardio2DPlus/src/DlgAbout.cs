using System.Drawing;
using System.Windows.Forms;

namespace Cardio2DPlus
{
    /// <summary>
    /// Help > About: the program's name, version, description, copyright and company.
    /// </summary>
    internal class DlgAbout : Form
    {
        public DlgAbout(Control control)
        {
            this.Text = "About " + control.AssemblyTitle;
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            // CenterParent places the dialog over its owner when it is shown with ShowDialog.
            this.StartPosition = FormStartPosition.CenterParent;
            this.ClientSize = new Size(360, 190);

            Label label = new Label();
            label.Location = new Point(12, 12);
            label.Size = new Size(336, 130);
            label.Text = control.AssemblyProduct + "\r\n"
                + "Version " + control.AssemblyVersion + "\r\n\r\n"
                + control.AssemblyDescription + "\r\n\r\n"
                + control.AssemblyCopyright + "\r\n"
                + control.AssemblyCompany;

            Button buttonOK = new Button();
            buttonOK.Text = "OK";
            // With DialogResult set, clicking OK closes a dialog shown by ShowDialog, and
            // AcceptButton lets Enter do the same.
            buttonOK.DialogResult = DialogResult.OK;
            buttonOK.Location = new Point(273, 155);

            this.Controls.Add(label);
            this.Controls.Add(buttonOK);
            this.AcceptButton = buttonOK;
        }
    }
}
