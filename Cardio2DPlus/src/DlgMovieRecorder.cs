/*
 * Edits a movie settings object through a file name box, a compression check box and a frame-rate
 * field. The controls start from the settings, and only OnButtonOKClick writes them back, so
 * Cancel or closing the window leaves the settings as they were. OK stays disabled while the file
 * name is blank, and the browse button fills the box from a save dialog.
 */
using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using Branelor.CardioFileIO.Movie;

namespace Cardio2DPlus
{
    /// <summary>
    /// Asks for the file a map movie is recorded to, its compression and frame rate, and writes
    /// them to the movie settings when closed with OK.
    /// </summary>
    internal class DlgMovieRecorder : Form
    {
        private readonly PropertyMovie settings;
        private readonly TextBox textBoxFileName = new TextBox();
        private readonly CheckBox checkBoxCompression = new CheckBox();
        private readonly NumericUpDown numericFrameRate = new NumericUpDown();
        private readonly Button buttonOK = new Button();

        public DlgMovieRecorder(string title, PropertyMovie settings)
        {
            this.settings = settings;
            this.Text = "Record " + title + " Movie";
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            // With manual placement, the window appears wherever the caller sets Location before
            // showing it.
            this.StartPosition = FormStartPosition.Manual;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.ShowInTaskbar = false;
            this.ClientSize = new Size(400, 130);

            this.textBoxFileName.Location = new Point(12, 12);
            this.textBoxFileName.Size = new Size(340, 20);
            this.textBoxFileName.Text = settings.FileName;
            // OK is enabled only while the name has non-blank text; the same rule sets the
            // button's initial state below.
            this.textBoxFileName.TextChanged += (s, e) => this.buttonOK.Enabled = this.textBoxFileName.Text.Trim() != "";

            Button buttonBrowse = new Button();
            buttonBrowse.Text = "...";
            buttonBrowse.Location = new Point(358, 11);
            buttonBrowse.Size = new Size(30, 22);
            buttonBrowse.Click += this.OnButtonBrowseClick;

            this.checkBoxCompression.Text = "Compression (MJPEG)";
            this.checkBoxCompression.AutoSize = true;
            this.checkBoxCompression.Location = new Point(12, 45);
            this.checkBoxCompression.Checked = settings.Compression == IxvoVex.enMovieCompression.On;

            Label labelFrameRate = new Label();
            labelFrameRate.Text = "Frames per second";
            labelFrameRate.AutoSize = true;
            labelFrameRate.Location = new Point(200, 47);
            this.numericFrameRate.Location = new Point(320, 45);
            this.numericFrameRate.Size = new Size(68, 20);
            this.numericFrameRate.Minimum = 1;
            this.numericFrameRate.Maximum = 100;
            // NumericUpDown rejects a Value outside Minimum..Maximum, so the stored rate is
            // clamped first: 0 becomes 1 and 250 becomes 100.
            this.numericFrameRate.Value = Math.Min(Math.Max(settings.FrameRate, 1), 100);

            this.buttonOK.Text = "OK";
            this.buttonOK.Location = new Point(232, 95);
            this.buttonOK.Enabled = settings.FileName.Trim() != "";
            // OK has no DialogResult of its own, so the click handler writes the settings before
            // it closes the form itself.
            this.buttonOK.Click += this.OnButtonOKClick;

            Button buttonCancel = new Button();
            buttonCancel.Text = "Cancel";
            buttonCancel.DialogResult = DialogResult.Cancel;
            buttonCancel.Location = new Point(313, 95);

            this.Controls.AddRange(new System.Windows.Forms.Control[] { this.textBoxFileName, buttonBrowse, this.checkBoxCompression, labelFrameRate, this.numericFrameRate, this.buttonOK, buttonCancel });
            this.AcceptButton = this.buttonOK;
            this.CancelButton = buttonCancel;
        }

        private void OnButtonBrowseClick(object sender, EventArgs e)
        {
            using (SaveFileDialog dialog = new SaveFileDialog())
            {
                dialog.Filter = "AVI movie (*.avi)|*.avi";
                dialog.DefaultExt = "avi";
                // A blank box leaves the dialog's own start folder. Otherwise a relative name is
                // resolved against the current directory to find its folder.
                if (this.textBoxFileName.Text != "")
                {
                    dialog.InitialDirectory = Path.GetDirectoryName(Path.GetFullPath(this.textBoxFileName.Text));
                    dialog.FileName = Path.GetFileName(this.textBoxFileName.Text);
                }
                if (dialog.ShowDialog(this) == DialogResult.OK)
                {
                    this.textBoxFileName.Text = dialog.FileName;
                }
            }
        }

        private void OnButtonOKClick(object sender, EventArgs e)
        {
            // The name is trimmed so surrounding spaces typed in the box are not stored.
            this.settings.FileName = this.textBoxFileName.Text.Trim();
            // The type is always AVI, matching the browse filter.
            this.settings.MovieType = IxvoVex.enMovieType.AVI;
            this.settings.Compression = this.checkBoxCompression.Checked ? IxvoVex.enMovieCompression.On : IxvoVex.enMovieCompression.Off;
            this.settings.FrameRate = (int)this.numericFrameRate.Value;
            // Setting DialogResult closes the form when it was shown with ShowDialog and reports
            // OK to the caller.
            this.DialogResult = DialogResult.OK;
        }
    }
}
