/*
 * A modal dialog that edits a gene pool's count, decimals and range, and returns the accepted
 * values through read-only properties. It starts from the component's current settings, clamped to
 * each control's limits. When closing with OK it checks the range and refuses to close while
 * Maximum is not greater than Minimum.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Flexibility.action
{
    public class GenpoolEditorForm : Form
    {
        private readonly NumericUpDown _count;
        private readonly NumericUpDown _decimals;
        private readonly NumericUpDown _minimum;
        private readonly NumericUpDown _maximum;

        /// <summary>
        /// These are set only when the dialog closes with OK, so read them only after ShowDialog
        /// returns OK.
        /// </summary>
        public int NewCount { get; private set; }
        public int NewDecimals { get; private set; }
        public decimal NewMinimum { get; private set; }
        public decimal NewMaximum { get; private set; }

        public GenpoolEditorForm(int count, int decimals, decimal minimum, decimal maximum)
        {
            this.Text = "Gene Pool Editor";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.Manual;
            MinimizeBox = false;
            MaximizeBox = false;
            ClientSize = new System.Drawing.Size(270, 185);

            Label countLabel = new Label()
            {
                Left = 16,
                Top = 16,
                Width = 82,
                Text = "Count"
            };

            Label decimalsLabel = new Label()
            {
                Left = 16,
                Top = 46,
                Width = 82,
                Text = "Decimals"
            };

            Label minimumLabel = new Label()
            {
                Left = 16,
                Top = 76,
                Width = 82,
                Text = "Minimum"
            };

            Label maximumLabel = new Label()
            {
                Left = 16,
                Top = 106,
                Width = 82,
                Text = "Maximum"
            };

            // Each initializer sets Minimum and Maximum before Value, so the clamped start value
            // lies inside the allowed range; NumericUpDown throws when Value is outside it.
            _count = new NumericUpDown()
            {
                Left = 104,
                Top = 14,
                Width = 145,
                Minimum = 1,
                Maximum = 1000,
                Value = Math.Max(1, Math.Min(1000, count))
            };

            _decimals = new NumericUpDown()
            {
                Left = 104,
                Top = 44,
                Width = 145,
                Minimum = 0,
                Maximum = 12,
                Value = Math.Max(0, Math.Min(12, decimals))
            };

            // Always allows six decimal places, whatever the pool's Decimals setting.
            _minimum = new NumericUpDown()
            {
                Left = 104,
                Top = 74,
                Width = 145,
                DecimalPlaces = 6,
                Minimum = -1000000,
                Maximum = 1000000,
                Value = Clamp(minimum)
            };

            _maximum = new NumericUpDown()
            {
                Left = 104,
                Top = 104,
                Width = 145,
                DecimalPlaces = 6,
                Minimum = -1000000,
                Maximum = 1000000,
                Value = Clamp(maximum)
            };

            Button okButton = new Button()
            {
                Left = 73,
                Top = 140,
                Width = 70,
                Text = "OK",
                DialogResult = DialogResult.OK
            };

            Button cancelButton = new Button()
            {
                Left = 153,
                Top = 140,
                Width = 70,
                Text = "Cancel",
                DialogResult = DialogResult.Cancel
            };

            this.Controls.AddRange(new Control[]
            {
                countLabel,
                decimalsLabel,
                minimumLabel,
                maximumLabel,

                _count,
                _decimals,
                _minimum,
                _maximum,

                okButton,
                cancelButton
            });

            AcceptButton = okButton;
            CancelButton = cancelButton;

            // The OK button and the Enter key (through AcceptButton) both close with
            // DialogResult.OK, so checking in FormClosing covers both.
            FormClosing += OnFormClosing;
        }

        /// <summary>
        /// Copies the control values into the result properties and cancels the close with a
        /// warning when the range is empty, for example Minimum 5 and Maximum 5. Closing any other
        /// way skips the check.
        /// </summary>
        private void OnFormClosing(object sender, FormClosingEventArgs e)
        {
            if (DialogResult != DialogResult.OK)
                return;

            NewCount = (int)_count.Value;
            NewDecimals = (int)_decimals.Value;
            NewMinimum = _minimum.Value;
            NewMaximum = _maximum.Value;

            if (NewMaximum <= NewMinimum)
            {
                MessageBox.Show(
                    "Maximum must be greater than Minimum.",
                    "Gene Pool Editor",
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Warning);

                e.Cancel = true;
            }
        }

        /// <summary>
        /// Keeps incoming bounds within the ±1,000,000 limits of the range controls, so a component
        /// with a wider range opens the dialog showing the nearest limit.
        /// </summary>
        private static decimal Clamp(decimal value)
        {
            return Math.Max(-1000000, Math.Min(1000000, value));
        }
    }
}
