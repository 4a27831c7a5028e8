using System;
using System.Drawing;
using System.Windows.Forms;

namespace ProcessingAndCleanup
{
    /// <summary>
    /// The common layout of the parameter dialogs the main form opens: a column of labelled
    /// numeric fields and OK/Cancel. OK applies the operation to the main form's working copy
    /// (igPageDestination, within its ROI) and shows the result in the destination view.
    /// </summary>
    public abstract class ProcessingDialog : Form
    {
        protected readonly MainForm mainForm;
        private readonly Button buttonOK = new Button();
        private readonly Button buttonCancel = new Button();
        private int nextTop = 12;

        protected ProcessingDialog(MainForm mainForm, string title)
        {
            this.mainForm = mainForm;
            this.Text = title;
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterParent;

            buttonOK.Text = "OK";
            buttonOK.Click += new EventHandler(this.buttonOK_Click);
            buttonCancel.Text = "Cancel";
            buttonCancel.DialogResult = DialogResult.Cancel;
            this.AcceptButton = buttonOK;
            this.CancelButton = buttonCancel;
            this.Controls.Add(buttonOK);
            this.Controls.Add(buttonCancel);
        }

        /// <summary>
        /// Adds a labelled numeric field below the previous one.
        /// </summary>
        protected NumericUpDown AddField(string label, decimal minimum, decimal maximum, decimal value, int decimalPlaces)
        {
            Label fieldLabel = new Label();
            fieldLabel.Text = label;
            fieldLabel.Location = new Point(12, nextTop + 3);
            fieldLabel.Size = new Size(150, 20);

            NumericUpDown field = new NumericUpDown();
            field.DecimalPlaces = decimalPlaces;
            field.Increment = decimalPlaces > 0 ? 0.1m : 1m;
            field.Minimum = minimum;
            field.Maximum = maximum;
            field.Value = Math.Min(maximum, Math.Max(minimum, value));
            field.Location = new Point(168, nextTop);
            field.Size = new Size(90, 20);

            this.Controls.Add(fieldLabel);
            this.Controls.Add(field);
            nextTop += 28;

            buttonOK.Location = new Point(102, nextTop + 8);
            buttonCancel.Location = new Point(183, nextTop + 8);
            this.ClientSize = new Size(270, nextTop + 42);
            return field;
        }

        /// <summary>
        /// Applies the operation with the values of the fields.
        /// </summary>
        protected abstract void Apply();

        private void buttonOK_Click(object sender, EventArgs e)
        {
            try
            {
                Apply();
                mainForm.UpdateImageGearPageDisplayFromOtherForm(mainForm.igPageDestination);
                this.DialogResult = DialogResult.OK;
            }
            catch (Exception ex)
            {
                MessageBox.Show(this, ex.Message, this.Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }
    }
}
