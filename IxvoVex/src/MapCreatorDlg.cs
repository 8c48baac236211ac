/*
 * Edits one MapCreatorProperty through a small table of label, control and optional Auto check box
 * rows. The controls are first filled from the property with the loading flag set, so filling
 * writes nothing back; only after that are the change handlers wired. Each handler writes its
 * value straight to the property through Edit. The property's reset and auto-limit events refill
 * the controls, moving onto the UI thread when needed. Those subscriptions end when the form
 * closes.
 */
using System;
using System.Windows.Forms;
using Branelor.MathTools;

namespace IxvoVex {
    /// <summary>
    /// Non-modal dialog that edits a MapCreatorProperty; every edit is written to the property at
    /// once, whose events let the map follow.
    /// </summary>
    public class MapCreatorDlg : Form {
        private readonly MapCreatorProperty property;
        /// <summary>
        /// Each list holds the boxed values of its enum, so the handlers cast SelectedItem straight
        /// back to the enum. The two missing-data lists share one enum.
        /// </summary>
        private readonly ComboBox comboBoxColor = NewComboBox(typeof(enMapColor));
        private readonly ComboBox comboBoxTimeStamp = NewComboBox(typeof(enShowTimeStamp));
        private readonly ComboBox comboBoxMissingChannel = NewComboBox(typeof(Interpolate.enMissingData));
        private readonly ComboBox comboBoxMissingData = NewComboBox(typeof(Interpolate.enMissingData));
        /// <summary>
        /// Both boxes span ±10¹². LoadValues clamps the property's limits into this range, because
        /// setting Value outside it throws.
        /// </summary>
        private readonly NumericUpDown numericMax = NewNumeric(), numericMin = NewNumeric();
        private readonly CheckBox checkBoxMaxAuto = new CheckBox { Text = "Auto", AutoSize = true };
        private readonly CheckBox checkBoxMinAuto = new CheckBox { Text = "Auto", AutoSize = true };
        /// <summary>
        /// True while LoadValues fills the controls. Edit then ignores the change events this
        /// raises, which would otherwise write back to the property and trigger another reload.
        /// </summary>
        private bool loading;

        public MapCreatorDlg(string title, MapCreatorProperty property) {
            this.property = property;
            this.Text = title + " Map";
            this.FormBorderStyle = FormBorderStyle.FixedToolWindow;
            this.StartPosition = FormStartPosition.Manual;
            this.ShowInTaskbar = false;
            this.AutoSize = true;
            this.AutoSizeMode = AutoSizeMode.GrowAndShrink;

            // The three columns are label, editor and optional Auto box.
            TableLayoutPanel table = new TableLayoutPanel { ColumnCount = 3, AutoSize = true, Padding = new Padding(6) };
            AddRow(table, "Colour scale", comboBoxColor, null);
            AddRow(table, "Maximum", numericMax, checkBoxMaxAuto);
            AddRow(table, "Minimum", numericMin, checkBoxMinAuto);
            AddRow(table, "Time stamp", comboBoxTimeStamp, null);
            AddRow(table, "Missing channels", comboBoxMissingChannel, null);
            AddRow(table, "Missing data", comboBoxMissingData, null);
            Button buttonClose = new Button { Text = "Close", DialogResult = DialogResult.Cancel };
            // A button's DialogResult closes a form only when it is shown modally, so Close is
            // also called here. CancelButton makes Escape press this button.
            buttonClose.Click += (s, e) => this.Close();
            // RowCount already points past the last row that AddRow added, so the button gets a
            // row of its own.
            table.Controls.Add(buttonClose, 1, table.RowCount);
            this.Controls.Add(table);
            this.CancelButton = buttonClose;

            // Loading runs before the handlers are wired, so the first fill triggers no edits.
            this.LoadValues();
            // Each setter raises EvtReset or EvtMinMaxAuto, which reloads the controls. The reload
            // sets the same values again, so no further change event follows.
            comboBoxColor.SelectedIndexChanged += (s, e) => this.Edit(() => property.MapColor = (enMapColor)comboBoxColor.SelectedItem);
            comboBoxTimeStamp.SelectedIndexChanged += (s, e) => this.Edit(() => property.ShowTimeStamp = (enShowTimeStamp)comboBoxTimeStamp.SelectedItem);
            comboBoxMissingChannel.SelectedIndexChanged += (s, e) => this.Edit(() => property.MissingChannelInterpolation = (Interpolate.enMissingData)comboBoxMissingChannel.SelectedItem);
            comboBoxMissingData.SelectedIndexChanged += (s, e) => this.Edit(() => property.MissingDataInterpolation = (Interpolate.enMissingData)comboBoxMissingData.SelectedItem);
            numericMax.ValueChanged += (s, e) => this.Edit(() => property.Max = (long)numericMax.Value);
            numericMin.ValueChanged += (s, e) => this.Edit(() => property.Min = (long)numericMin.Value);
            checkBoxMaxAuto.CheckedChanged += (s, e) => this.Edit(() => property.MaxAuto = checkBoxMaxAuto.Checked);
            checkBoxMinAuto.CheckedChanged += (s, e) => this.Edit(() => property.MinAuto = checkBoxMinAuto.Checked);

            // These handlers are removed in FormClosed, so the property stops calling into the
            // closed form.
            property.EvtReset += this.OnPropertyEvtReset;
            property.EvtMinMaxAuto += this.OnPropertyEvtMinMaxAuto;
            this.FormClosed += (s, e) => {
                property.EvtReset -= this.OnPropertyEvtReset;
                property.EvtMinMaxAuto -= this.OnPropertyEvtMinMaxAuto;
            };
        }

        private static ComboBox NewComboBox(Type values) {
            ComboBox comboBox = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, Width = 150 };
            foreach (object value in Enum.GetValues(values)) {
                comboBox.Items.Add(value);
            }
            return comboBox;
        }

        private static NumericUpDown NewNumeric() {
            return new NumericUpDown { Minimum = -1000000000000m, Maximum = 1000000000000m, Width = 150, ThousandsSeparator = true };
        }

        private static void AddRow(TableLayoutPanel table, string label, System.Windows.Forms.Control control, System.Windows.Forms.Control extra) {
            // RowCount++ yields the index of the new row and grows the table by one.
            int row = table.RowCount++;
            table.Controls.Add(new Label { Text = label, AutoSize = true, Anchor = AnchorStyles.Left }, 0, row);
            table.Controls.Add(control, 1, row);
            if (extra != null) {
                table.Controls.Add(extra, 2, row);
            }
        }

        /// <summary>Writes an edit to the property, but not while the controls are being filled.</summary>
        private void Edit(Action edit) {
            if (!this.loading) {
                edit();
                // A checked Auto box disables its number box. This runs after every edit, because
                // the edit may have changed MaxAuto or MinAuto.
                this.numericMax.Enabled = !this.property.MaxAuto;
                this.numericMin.Enabled = !this.property.MinAuto;
            }
        }

        private void LoadValues() {
            this.loading = true;
            this.comboBoxColor.SelectedItem = this.property.MapColor;
            this.comboBoxTimeStamp.SelectedItem = this.property.ShowTimeStamp;
            this.comboBoxMissingChannel.SelectedItem = this.property.MissingChannelInterpolation;
            this.comboBoxMissingData.SelectedItem = this.property.MissingDataInterpolation;
            // For example, a property Max of 5×10¹² shows as 10¹². Loading is set, so the clamped
            // value is not written back.
            this.numericMax.Value = Math.Min(Math.Max(this.property.Max, this.numericMax.Minimum), this.numericMax.Maximum);
            this.numericMin.Value = Math.Min(Math.Max(this.property.Min, this.numericMin.Minimum), this.numericMin.Maximum);
            this.checkBoxMaxAuto.Checked = this.property.MaxAuto;
            this.checkBoxMinAuto.Checked = this.property.MinAuto;
            this.numericMax.Enabled = !this.property.MaxAuto;
            this.numericMin.Enabled = !this.property.MinAuto;
            this.loading = false;
        }

        /// <summary>The property may change elsewhere (reload, automatic limits), also off the UI thread.</summary>
        private void OnPropertyEvtReset(MapCreatorProperty.ResetEventArgs e) {
            this.ReloadValues();
        }

        private void OnPropertyEvtMinMaxAuto(MapCreatorProperty.MinMaxAutoEventArgs e) {
            this.ReloadValues();
        }

        private void ReloadValues() {
            // Off the UI thread, the load is posted to it. On the UI thread, a reload that arrives
            // while a load is already running is skipped.
            if (this.InvokeRequired) {
                this.BeginInvoke(new Action(this.LoadValues));
            }
            else if (!this.loading) {
                this.LoadValues();
            }
        }
    }
}
