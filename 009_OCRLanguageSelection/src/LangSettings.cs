using System;
using System.Windows.Forms;

using ImageGear.OCR;

namespace OCRLanguageSelection
{
    /// <summary>
    /// Lists the recognition languages with the engine's enabled ones checked. OK writes the
    /// checked set to the engine's settings and closes with DialogResult.OK; Cancel leaves them.
    /// </summary>
    public class LangSettings : Form
    {
        ImGearOCR recognitionEngine;

        private CheckedListBox lstLanguages;
        private Button btnOK;
        private Button btnCancel;

        public LangSettings(ImGearOCR recognitionEngine)
        {
            InitializeComponent();

            this.recognitionEngine = recognitionEngine;
            foreach (ImGearOCRLanguage language in Enum.GetValues(typeof(ImGearOCRLanguage)))
            {
                lstLanguages.Items.Add(language, recognitionEngine.Settings.LanguageEnabled[language]);
            }
        }

        private void btnOK_Click(object sender, EventArgs e)
        {
            // All are disabled first, so the engine checks each combination against the new set only.
            recognitionEngine.Settings.LanguageEnabled.DisableAll();
            foreach (ImGearOCRLanguage language in lstLanguages.CheckedItems)
            {
                recognitionEngine.Settings.LanguageEnabled[language] = true;
            }

            DialogResult = DialogResult.OK;
        }

        private void InitializeComponent()
        {
            this.lstLanguages = new System.Windows.Forms.CheckedListBox();
            this.btnOK = new System.Windows.Forms.Button();
            this.btnCancel = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // lstLanguages
            // 
            this.lstLanguages.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.lstLanguages.CheckOnClick = true;
            this.lstLanguages.Location = new System.Drawing.Point(12, 12);
            this.lstLanguages.Name = "lstLanguages";
            this.lstLanguages.Size = new System.Drawing.Size(260, 304);
            this.lstLanguages.TabIndex = 0;
            // 
            // btnOK
            // 
            this.btnOK.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnOK.Location = new System.Drawing.Point(116, 326);
            this.btnOK.Name = "btnOK";
            this.btnOK.Size = new System.Drawing.Size(75, 23);
            this.btnOK.TabIndex = 1;
            this.btnOK.Text = "OK";
            this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
            // 
            // btnCancel
            // 
            this.btnCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnCancel.Location = new System.Drawing.Point(197, 326);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(75, 23);
            this.btnCancel.TabIndex = 2;
            this.btnCancel.Text = "Cancel";
            // 
            // LangSettings
            // 
            this.AcceptButton = this.btnOK;
            this.CancelButton = this.btnCancel;
            this.ClientSize = new System.Drawing.Size(284, 361);
            this.Controls.Add(this.lstLanguages);
            this.Controls.Add(this.btnOK);
            this.Controls.Add(this.btnCancel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "LangSettings";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Recognition Languages";
            this.ResumeLayout(false);
        }
    }
}
