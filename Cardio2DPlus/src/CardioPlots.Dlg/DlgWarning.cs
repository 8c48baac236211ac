/*
 * Builds a small warning window entirely in code. The message label fills the client area above a
 * 28-pixel bottom strip that holds the check box and the OK button. OK sets DialogResult.OK and is
 * also the accept button, so Enter confirms. Callers set the caption and the text, show the
 * window, then read DisableWarning.
 */
using System.Windows.Forms;

namespace CardioPlots.Dlg
{
    /// <summary>
    /// Shows a warning of a module with a "do not show again" check box.
    /// </summary>
    public class DlgWarning : Form
    {
        private readonly Label labelWarning = new Label();
        private readonly CheckBox checkBoxDisable = new CheckBox();

        public DlgWarning()
        {
            Button buttonOK = new Button();
            buttonOK.Text = "OK";
            buttonOK.DialogResult = DialogResult.OK;
            buttonOK.Dock = DockStyle.Right;
            this.checkBoxDisable.Text = "Do not show this warning again";
            this.checkBoxDisable.Dock = DockStyle.Fill;
            Panel panelBottom = new Panel();
            panelBottom.Dock = DockStyle.Bottom;
            panelBottom.Height = 28;
            panelBottom.Controls.Add(this.checkBoxDisable);
            // The button is added after the Fill check box, so WinForms docks it to the right
            // first and the check box takes only the space that is left.
            panelBottom.Controls.Add(buttonOK);
            this.labelWarning.Dock = DockStyle.Fill;
            this.labelWarning.Padding = new Padding(10);
            this.Controls.Add(this.labelWarning);
            // The same docking order applies here: the bottom strip is laid out first and the
            // label fills what remains above it.
            this.Controls.Add(panelBottom);
            this.AcceptButton = buttonOK;
            this.ClientSize = new System.Drawing.Size(380, 150);
            this.MinimizeBox = false;
            this.MaximizeBox = false;
            this.ShowInTaskbar = false;
        }

        /// <summary>The module that warns, shown as caption.</summary>
        public string ModulName
        {
            get { return this.Text; }
            set { this.Text = value; }
        }

        public string Warning
        {
            get { return this.labelWarning.Text; }
            set { this.labelWarning.Text = value; }
        }

        /// <summary>True when the user ticked "do not show again".</summary>
        public bool DisableWarning
        {
            // Read-only; it only reports the tick the user left once the window is closed.
            get { return this.checkBoxDisable.Checked; }
        }
    }
}
