/*
 * Keeps a unit word after the number in the edit box and strips it again before parsing typed
 * text.
 */
using System.Globalization;
using System.Windows.Forms;

namespace CardioPlots
{
    /// <summary>
    /// A NumericUpDown that shows its unit behind the value, e.g. "50 ms".
    /// </summary>
    public class NumericUpDownUnit : NumericUpDown
    {
        private string unit = "";

        /// <summary>Unit text; "" or null shows none.</summary>
        public string Unit
        {
            get { return this.unit; }
            set
            {
                this.unit = value ?? "";
                this.UpdateEditText();
            }
        }

        protected override void UpdateEditText()
        {
            // Example: Value 12.5, DecimalPlaces 1 and Unit "ms" show "12.5 ms".
            string text = this.Value.ToString("F" + this.DecimalPlaces, CultureInfo.CurrentCulture);
            this.Text = string.IsNullOrEmpty(this.unit) ? text : text + " " + this.unit;
        }

        protected override void ValidateEditText()
        {
            string text = this.Text;
            if (this.unit.Length > 0)
            {
                // Removing the unit lets "150 ms" parse as 150. Values outside Minimum..Maximum
                // are clamped, and text that does not parse keeps the old Value.
                text = text.Replace(this.unit, "");
            }
            decimal value;
            if (decimal.TryParse(text.Trim(), NumberStyles.Number, CultureInfo.CurrentCulture, out value))
            {
                this.Value = value < this.Minimum ? this.Minimum : (value > this.Maximum ? this.Maximum : value);
            }
            // The edit is treated as consumed and the text is rewritten from Value, unit included.
            this.UserEdit = false;
            this.UpdateEditText();
        }
    }
}
