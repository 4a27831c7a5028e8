using System;
using System.Drawing;
using System.Windows.Forms;
using A;
using ImageGear.Windows.Forms;

namespace ImageGear.ART.Forms
{
    /// <summary>
    /// Properties dialog of a mark: its main colour, fill colour, text colour and opacity. The
    /// values picked are applied to the mark (through ArtMarkProperties) when the dialog is closed
    /// with OK, and the page view is redrawn; Cancel leaves the mark as it was.
    /// </summary>
    public class ImGearARTPropertyDialog : Form
    {
        private ImGearPageView view;
        private ImGearARTMark mark;

        private Color? color;
        private Color? fillColor;
        private Color? textColor;
        private bool opacityChanged;

        private NumericUpDown opacityBox;

        public ImGearARTPropertyDialog(ImGearPageView view, ImGearARTMark mark)
        {
            this.view = view;
            this.mark = mark;

            Text = mark.Type.ToString();
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            ClientSize = new Size(220, 190);

            AddColorButton("Color...", 10, delegate(Color c) { color = c; });
            AddColorButton("Fill color...", 40, delegate(Color c) { fillColor = c; });
            AddColorButton("Text color...", 70, delegate(Color c) { textColor = c; });

            Label opacityLabel = new Label();
            opacityLabel.Text = "Opacity";
            opacityLabel.SetBounds(10, 104, 80, 20);
            Controls.Add(opacityLabel);

            opacityBox = new NumericUpDown();
            opacityBox.Minimum = 0;
            opacityBox.Maximum = 255;
            opacityBox.Value = 255;
            opacityBox.SetBounds(100, 102, 110, 20);
            opacityBox.ValueChanged += delegate(object sender, EventArgs e) { opacityChanged = true; };
            Controls.Add(opacityBox);

            Button okButton = new Button();
            okButton.Text = "OK";
            okButton.DialogResult = DialogResult.OK;
            okButton.SetBounds(30, 150, 75, 25);
            okButton.Click += new EventHandler(OkButton_Click);
            Controls.Add(okButton);
            AcceptButton = okButton;

            Button cancelButton = new Button();
            cancelButton.Text = "Cancel";
            cancelButton.DialogResult = DialogResult.Cancel;
            cancelButton.SetBounds(115, 150, 75, 25);
            Controls.Add(cancelButton);
            CancelButton = cancelButton;
        }

        private delegate void ColorPicked(Color color);

        private void AddColorButton(string text, int top, ColorPicked picked)
        {
            Button colorButton = new Button();
            colorButton.Text = text;
            colorButton.SetBounds(10, top, 200, 25);
            colorButton.Click += delegate(object sender, EventArgs e)
            {
                using (ColorDialog dialog = new ColorDialog())
                {
                    if (dialog.ShowDialog(this) == DialogResult.OK)
                    {
                        picked(dialog.Color);
                    }
                }
            };
            Controls.Add(colorButton);
        }

        private void OkButton_Click(object sender, EventArgs e)
        {
            if (color.HasValue)
            {
                ArtMarkProperties.SetColor(mark, color.Value);
            }
            if (fillColor.HasValue)
            {
                ArtMarkProperties.SetFillColor(mark, fillColor.Value);
            }
            if (textColor.HasValue)
            {
                ArtMarkProperties.SetTextColor(mark, textColor.Value);
            }
            if (opacityChanged)
            {
                ArtMarkProperties.SetOpacity(mark, (int)opacityBox.Value);
            }
            if (view != null)
            {
                view.Update();
            }
        }
    }
}
