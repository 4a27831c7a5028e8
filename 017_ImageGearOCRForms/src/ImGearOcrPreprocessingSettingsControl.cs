using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace ImageGear.OCR.Forms
{
    /// <summary>
    /// a Windows control that shows pre-processing settings applied to an ImGearOCRPage
    /// (binarization, orientation, inversion, despeckle), allowing the user to change them.
    /// </summary>
    public class ImGearOcrPreprocessingSettingsControl : UserControl
    {
        /// <summary>
        /// ImGearOCRPage: the page providing preprocessing settings
        /// </summary>
        private ImGearOCRPage ocrPage;
        /// <summary>
        /// bool: whether the control is updating its settings (used to temporarily disable action handlers).
        /// </summary>
        private bool IsUpdatingNow;
        /// <summary>
        /// Required design-time component
        /// </summary>
        private System.ComponentModel.IContainer components;
        /// <summary>
        /// GroupBox: GroupBox for Binarization settings
        /// </summary>
        private System.Windows.Forms.GroupBox groupBoxBinarization;
        /// <summary>
        /// GroupBox: GroupBox for Binarization mode settings
        /// </summary>
        private System.Windows.Forms.GroupBox groupBoxBinarizationMode;
        /// <summary>
        /// RadioButton: RadioButton for Automatic binarization mode
        /// </summary>
        private System.Windows.Forms.RadioButton radioButtonBinarizationAuto;
        /// <summary>
        /// RadioButton: RadioButton for setting no binarization
        /// </summary>
        private System.Windows.Forms.RadioButton radioButtonBinarizationNo;
        /// <summary>
        /// RadioButton: RadioButton for setting parameters for binarization
        /// </summary>
        private System.Windows.Forms.RadioButton radioButtonBinarizationSet;
        /// <summary>
        /// Label: Label for Threshold
        /// </summary>
        private System.Windows.Forms.Label labelThreeshold;
        /// <summary>
        /// Label: Label for Brightness
        /// </summary>
        private System.Windows.Forms.Label labelBrightness;
        /// <summary>
        /// RadioButton: RadioButton for binarization mode "Global"
        /// </summary>
        private System.Windows.Forms.RadioButton radioButtonBinarizationGlobal;
        /// <summary>
        /// GroupBox: GroupBox for Inversion mode settings
        /// </summary>
        private System.Windows.Forms.GroupBox groupBoxInversion;
        /// <summary>
        /// RadioButton: RadioButton for Inversion mode "NO"
        /// </summary>
        private System.Windows.Forms.RadioButton radioButtonInversionNo;
        /// <summary>
        /// RadioButton: RadioButton for Inversion mode "Automatic"
        /// </summary>
        private System.Windows.Forms.RadioButton radioButtonInversionAuto;
        /// <summary>
        /// RadioButton: RadioButton for Inversion mode "YES"
        /// </summary>
        private System.Windows.Forms.RadioButton radioButtonInversionYes;
        /// <summary>
        /// CheckBox: CheckBox for Despeckle filter
        /// </summary>
        private System.Windows.Forms.CheckBox checkBoxDespeckle;
        /// <summary>
        /// GroupBox: GroupBox for Orientation mode settings
        /// </summary>
        private System.Windows.Forms.GroupBox groupBoxOrientation;
        /// <summary>
        /// RadioButton: RadioButton for Orientation mode "Flipped left"
        /// </summary>
        private System.Windows.Forms.RadioButton radioButtonOrientationFlippedLeft;
        /// <summary>
        /// RadioButton: RadioButton for Orientation mode "Flipped down"
        /// </summary>
        private System.Windows.Forms.RadioButton radioButtonOrientationFlippedDown;
        /// <summary>
        /// RadioButton: RadioButton for Orientation mode "Flipped right"
        /// </summary>
        private System.Windows.Forms.RadioButton radioButtonOrientationFlippedRight;
        /// <summary>
        /// RadioButton: RadioButton for Orientation mode "Flipped"
        /// </summary>
        private System.Windows.Forms.RadioButton radioButtonOrientationFlipped;
        /// <summary>
        /// RadioButton: RadioButton for Orientation "Left"
        /// </summary>
        private System.Windows.Forms.RadioButton radioButtonOrientationLeft;
        /// <summary>
        /// RadioButton: RadioButton for Orientation "Down"
        /// </summary>
        private System.Windows.Forms.RadioButton radioButtonOrientationDown;
        /// <summary>
        /// RadioButton: RadioButton for Orientation "Right"
        /// </summary>
        private System.Windows.Forms.RadioButton radioButtonOrientationRight;
        /// <summary>
        /// RadioButton: RadioButton for Orientation mode "Automatic"
        /// </summary>
        private System.Windows.Forms.RadioButton radioButtonOrientationAuto;
        /// <summary>
        /// RadioButton: RadioButton for Orientation mode "NO"
        /// </summary>
        private System.Windows.Forms.RadioButton radioButtonOrientationNo;
        /// <summary>
        /// HScrollBar: HScrollBar for Threshold value
        /// </summary>
        private System.Windows.Forms.HScrollBar hScrollBarThreeshold;
        /// <summary>
        /// HScrollBar: HScrollBar for Brightness value
        /// </summary>
        private System.Windows.Forms.HScrollBar hScrollBarBrightness;

        /// <summary>
        /// Constructor: initializes a new instance of the ImGearOcrPreprocessingSettingsControl class.
        /// </summary>
        public ImGearOcrPreprocessingSettingsControl()
        {
            // Creates the controls and attaches the handlers. No page is set yet, so OcrPage is
            // null until a caller assigns one, and the controls stay disabled until then.
            InitializeComponent();
            foreach (System.Windows.Forms.Control control in Controls)
                control.Enabled = false;
        }


        /// <summary>
        /// Gets or sets the ImGearOCRPage providing preprocessing settings.
        /// </summary>
        public ImGearOCRPage OcrPage
        {
            get
            {
                return ocrPage;
            }
            set
            {
            // special case: value was changed
                if (value != ocrPage)
                {
                    // Layout is suspended while many controls change Enabled and Checked, and
                    // resumed once at the end, so the panel lays out only once.
                    SuspendLayout();
                    //Disable controls if a previous ocrPage was set
                    if (ocrPage != null)
                        foreach (System.Windows.Forms.Control control in Controls)
                            control.Enabled = false;

                    // The page is stored before the controls are filled in, because the
                    // CheckedChanged and ValueChanged handlers read ocrPage.Parent.Preprocessing.
                    ocrPage = value;

                    // If ocrPage has changed to non-null, need
                    // to read it and update the control display.
                    if (ocrPage != null)
                    {
                        // Raised while the page's values are copied into the controls, so the
                        // binarization, inversion, despeckle and orientation handlers skip writing
                        // those same values back to the page. It must be cleared at the end of this
                        // block, or every later user choice of them would be ignored.
                        IsUpdatingNow = true;

                        //Enable controls.
                        foreach (System.Windows.Forms.Control control in Controls)
                            control.Enabled = true;

                        // Each switch checks the matching radio button. Within one group box,
                        // checking one button clears the others. A mode value with no case leaves
                        // the group as it was.
                        switch (ocrPage.Parent.Preprocessing.ReductionMode)
                        {
                            case ImGearOCRReductionMode.NO: radioButtonBinarizationNo.Checked = true; break;
                            case ImGearOCRReductionMode.AUTO: radioButtonBinarizationAuto.Checked = true; break;
                            case ImGearOCRReductionMode.SET: radioButtonBinarizationSet.Checked = true; break;
                            case ImGearOCRReductionMode.GLOBAL: radioButtonBinarizationGlobal.Checked = true; break;
                        }

                        // Only 1-bit pages may skip binarization
                        radioButtonBinarizationNo.Enabled = (ocrPage.Image.BitsPerPixel == 1);
                        // This runs after the reduction-mode switch and replaces its choice for
                        // the "Do not perform" button. On a 1-bit page that button ends up checked
                        // whatever mode is stored. On any other page it is cleared, and it is also
                        // disabled.
                        radioButtonBinarizationNo.Checked = radioButtonBinarizationNo.Enabled;

                        // Assigning Value raises ValueChanged, which writes the value straight
                        // back to the page's settings, because the slider handlers do not check
                        // IsUpdatingNow. The value must lie within the scroll bar's Minimum and
                        // Maximum, or the assignment throws ArgumentOutOfRangeException.
                        // Brightness keeps the default range of 0 to 100, so a stored brightness
                        // of 150 would throw here.
                        hScrollBarBrightness.Value = (int)ocrPage.Parent.Preprocessing.ReductionBrightness;
                        // The threshold bar's Maximum is 255, so a stored threshold from 0 to 255
                        // is accepted. The cast truncates toward zero, so a stored 127.9 shows as
                        // 127.
                        hScrollBarThreeshold.Value = (int)ocrPage.Parent.Preprocessing.ReductionThreshold;

                        switch (ocrPage.Parent.Preprocessing.InversionMode)
                        {
                            case ImGearOCRInvertMode.NO: radioButtonInversionNo.Checked = true; break;
                            case ImGearOCRInvertMode.YES: radioButtonInversionYes.Checked = true; break;
                            case ImGearOCRInvertMode.AUTO: radioButtonInversionAuto.Checked = true; break;
                        }

                        checkBoxDespeckle.Checked = ocrPage.Parent.Preprocessing.DespeckleMode;
                        switch (ocrPage.Parent.Preprocessing.OrientationMode)
                        {
                            case ImGearOCROrientationMode.NO: radioButtonOrientationNo.Checked = true; break;
                            case ImGearOCROrientationMode.AUTO: radioButtonOrientationAuto.Checked = true; break;
                            case ImGearOCROrientationMode.FLIPPED: radioButtonOrientationFlipped.Checked = true; break;
                            case ImGearOCROrientationMode.RIGHT: radioButtonOrientationRight.Checked = true; break;
                            case ImGearOCROrientationMode.DOWN: radioButtonOrientationDown.Checked = true; break;
                            case ImGearOCROrientationMode.LEFT: radioButtonOrientationLeft.Checked = true; break;
                            case ImGearOCROrientationMode.RIGHT_FLIPPED: radioButtonOrientationFlippedRight.Checked = true; break;
                            case ImGearOCROrientationMode.DOWN_FLIPPED: radioButtonOrientationFlippedDown.Checked = true; break;
                            case ImGearOCROrientationMode.LEFT_FLIPPED: radioButtonOrientationFlippedLeft.Checked = true; break;
                        }
                        // Cleared only on the non-null path. The flag is never raised when the
                        // page becomes null.
                        IsUpdatingNow = false;
                    }

                    ResumeLayout();
                }
            }
        }


        /// <summary>
        /// Handles the RadioButton.CheckedChanged event of the radioButtonBinarizationSet control.
        /// </summary>
        /// <param name="sender">The control which raised the event.</param>
        /// <param name="e">event-specific info passed as an argument to the event.</param>
        private void radioButtonBinarizationSet_CheckedChanged(object sender, EventArgs e)
        {
            // The brightness and threshold controls are usable only while Manual binarization is
            // selected. This handler has no IsUpdatingNow check, so it also runs while a page is
            // loaded and keeps the sliders' state in step with the mode read from the page.
            labelBrightness.Enabled = radioButtonBinarizationSet.Checked;
            hScrollBarBrightness.Enabled = radioButtonBinarizationSet.Checked;
            labelThreeshold.Enabled = radioButtonBinarizationSet.Checked;
            hScrollBarThreeshold.Enabled = radioButtonBinarizationSet.Checked;
        }


        /// <summary>
        /// Handles the RadioButton.CheckedChanged event of the radioButtonOrientationNo control.
        /// </summary>
        /// <param name="sender">The control which raised the event.</param>
        /// <param name="e">event-specific info passed as an argument to the event.</param>
        private void radioButtonOrientationNo_CheckedChanged(object sender, EventArgs e)
        {
            // The check on IsUpdatingNow keeps page loading from writing back the value it just
            // read.
            if (!IsUpdatingNow)
            {
                // CheckedChanged fires for the button being cleared as well as for the one being
                // checked. Only the newly checked button writes, so each user choice sets
                // OrientationMode once.
                if (radioButtonOrientationNo.Checked)
                    ocrPage.Parent.Preprocessing.OrientationMode = ImGearOCROrientationMode.NO;
            }
        }


        /// <summary>
        /// Handles the RadioButton.CheckedChanged event of the radioButtonOrientationAuto control.
        /// </summary>
        /// <param name="sender">The control which raised the event.</param>
        /// <param name="e">event-specific info passed as an argument to the event.</param>
        private void radioButtonOrientationAuto_CheckedChanged(object sender, EventArgs e)
        {
            // Skipped while the page's values are loaded. Writes only when this button becomes
            // checked.
            if (!IsUpdatingNow)
            {
                if (radioButtonOrientationAuto.Checked)
                    ocrPage.Parent.Preprocessing.OrientationMode = ImGearOCROrientationMode.AUTO;
            }
        }


        /// <summary>
        /// Handles the RadioButton.CheckedChanged event of the radioButtonOrientationFlipped control.
        /// </summary>
        /// <param name="sender">The control which raised the event.</param>
        /// <param name="e">event-specific info passed as an argument to the event.</param>
        private void radioButtonOrientationFlipped_CheckedChanged(object sender, EventArgs e)
        {
            // Skipped while the page's values are loaded. Writes only when this button becomes
            // checked.
            if (!IsUpdatingNow)
            {
                if (radioButtonOrientationFlipped.Checked)
                    ocrPage.Parent.Preprocessing.OrientationMode = ImGearOCROrientationMode.FLIPPED;
            }
        }


        /// <summary>
        /// Handles the RadioButton.CheckedChanged event of the radioButtonOrientationRight control.
        /// </summary>
        /// <param name="sender">The control which raised the event.</param>
        /// <param name="e">event-specific info passed as an argument to the event.</param>
        private void radioButtonOrientationRight_CheckedChanged(object sender, EventArgs e)
        {
            // Skipped while the page's values are loaded. Writes only when this button becomes
            // checked.
            if (!IsUpdatingNow)
            {
                if (radioButtonOrientationRight.Checked)
                    ocrPage.Parent.Preprocessing.OrientationMode = ImGearOCROrientationMode.RIGHT;
            }
        }


        /// <summary>
        /// Handles the RadioButton.CheckedChanged event of the radioButtonOrientationDown control.
        /// </summary>
        /// <param name="sender">The control which raised the event.</param>
        /// <param name="e">event-specific info passed as an argument to the event.</param>
        private void radioButtonOrientationDown_CheckedChanged(object sender, EventArgs e)
        {
            // Skipped while the page's values are loaded. Writes only when this button becomes
            // checked.
            if (!IsUpdatingNow)
            {
                if (radioButtonOrientationDown.Checked)
                    ocrPage.Parent.Preprocessing.OrientationMode = ImGearOCROrientationMode.DOWN;
            }
        }


        /// <summary>
        /// Handles the RadioButton.CheckedChanged event of the radioButtonOrientationLeft control.
        /// </summary>
        /// <param name="sender">The control which raised the event.</param>
        /// <param name="e">event-specific info passed as an argument to the event.</param>
        private void radioButtonOrientationLeft_CheckedChanged(object sender, EventArgs e)
        {
            // Skipped while the page's values are loaded. Writes only when this button becomes
            // checked.
            if (!IsUpdatingNow)
            {
                if (radioButtonOrientationLeft.Checked)
                    ocrPage.Parent.Preprocessing.OrientationMode = ImGearOCROrientationMode.LEFT;
            }
        }


        /// <summary>
        /// Handles the RadioButton.CheckedChanged event of the radioButtonOrientationFlippedRight control.
        /// </summary>
        /// <param name="sender">The control which raised the event.</param>
        /// <param name="e">event-specific info passed as an argument to the event.</param>
        private void radioButtonOrientationFlippedRight_CheckedChanged(object sender, EventArgs e)
        {
            // Skipped while the page's values are loaded. Writes only when this button becomes
            // checked.
            if (!IsUpdatingNow)
            {
                if (radioButtonOrientationFlippedRight.Checked)
                    ocrPage.Parent.Preprocessing.OrientationMode = ImGearOCROrientationMode.RIGHT_FLIPPED;
            }
        }


        /// <summary>
        /// Handles the RadioButton.CheckedChanged event of the radioButtonOrientationFlippedDown control.
        /// </summary>
        /// <param name="sender">The control which raised the event.</param>
        /// <param name="e">event-specific info passed as an argument to the event.</param>
        private void radioButtonOrientationFlippedDown_CheckedChanged(object sender, EventArgs e)
        {
            // Skipped while the page's values are loaded. Writes only when this button becomes
            // checked.
            if (!IsUpdatingNow)
            {
                if (radioButtonOrientationFlippedDown.Checked)
                    ocrPage.Parent.Preprocessing.OrientationMode = ImGearOCROrientationMode.DOWN_FLIPPED;
            }
        }


        /// <summary>
        /// Handles the RadioButton.CheckedChanged event of the radioButtonOrientationFlippedLeft control.
        /// </summary>
        /// <param name="sender">The control which raised the event.</param>
        /// <param name="e">event-specific info passed as an argument to the event.</param>
        private void radioButtonOrientationFlippedLeft_CheckedChanged(object sender, EventArgs e)
        {
            // Skipped while the page's values are loaded. Writes only when this button becomes
            // checked.
            if (!IsUpdatingNow)
            {
                if (radioButtonOrientationFlippedLeft.Checked)
                    ocrPage.Parent.Preprocessing.OrientationMode = ImGearOCROrientationMode.LEFT_FLIPPED;
            }
        }


        /// <summary>
        /// Handles the RadioButton.CheckedChanged event of the binarization mode radio buttons.
        /// </summary>
        /// <param name="sender">The control which raised the event.</param>
        /// <param name="e">event-specific info passed as an argument to the event.</param>
        private void radioButtonBinarizationMode_CheckedChanged(object sender, EventArgs e)
        {
            // Skipped while the page's values are loaded. Writes only when the sender becomes
            // checked, so each user choice sets ReductionMode once.
            if (!IsUpdatingNow && ((RadioButton)sender).Checked)
            {
                if (radioButtonBinarizationNo.Checked)
                    ocrPage.Parent.Preprocessing.ReductionMode = ImGearOCRReductionMode.NO;
                else if (radioButtonBinarizationAuto.Checked)
                    ocrPage.Parent.Preprocessing.ReductionMode = ImGearOCRReductionMode.AUTO;
                else if (radioButtonBinarizationSet.Checked)
                    ocrPage.Parent.Preprocessing.ReductionMode = ImGearOCRReductionMode.SET;
                else
                    ocrPage.Parent.Preprocessing.ReductionMode = ImGearOCRReductionMode.GLOBAL;
            }
        }


        /// <summary>
        /// Handles the RadioButton.CheckedChanged event of the inversion mode radio buttons.
        /// </summary>
        /// <param name="sender">The control which raised the event.</param>
        /// <param name="e">event-specific info passed as an argument to the event.</param>
        private void radioButtonInversion_CheckedChanged(object sender, EventArgs e)
        {
            // Skipped while the page's values are loaded. Writes only when the sender becomes
            // checked.
            if (!IsUpdatingNow && ((RadioButton)sender).Checked)
            {
                if (radioButtonInversionNo.Checked)
                    ocrPage.Parent.Preprocessing.InversionMode = ImGearOCRInvertMode.NO;
                else if (radioButtonInversionYes.Checked)
                    ocrPage.Parent.Preprocessing.InversionMode = ImGearOCRInvertMode.YES;
                else
                    ocrPage.Parent.Preprocessing.InversionMode = ImGearOCRInvertMode.AUTO;
            }
        }


        /// <summary>
        /// Handles the CheckBox.CheckedChanged event of the checkBoxDespeckle control.
        /// </summary>
        /// <param name="sender">The control which raised the event.</param>
        /// <param name="e">event-specific info passed as an argument to the event.</param>
        private void checkBoxDespeckle_CheckedChanged(object sender, EventArgs e)
        {
            // Skipped while the page's values are loaded.
            if (!IsUpdatingNow)
                ocrPage.Parent.Preprocessing.DespeckleMode = checkBoxDespeckle.Checked;
        }


        /// <summary>
        /// Handles the HScrollBar.ValueChanged event of the hScrollBarBrightness control.
        /// </summary>
        /// <param name="sender">The control which raised the event.</param>
        /// <param name="e">event-specific info passed as an argument to the event.</param>
        private void hScrollBarBrightness_ValueChanged(object sender, EventArgs e)
        {
            // This runs for user scrolling and also for the assignments made while a page is
            // loaded. It needs ocrPage to be non-null.
            ocrPage.Parent.Preprocessing.ReductionBrightness = this.hScrollBarBrightness.Value;
        }


        /// <summary>
        /// Handles the HScrollBar.ValueChanged event of the hScrollBarThreeshold control.
        /// </summary>
        /// <param name="sender">The control which raised the event.</param>
        /// <param name="e">event-specific info passed as an argument to the event.</param>
        private void hScrollBarThreeshold_ValueChanged(object sender, EventArgs e)
        {
            // This runs for user scrolling and also for the assignments made while a page is
            // loaded. It needs ocrPage to be non-null. The value is always 0 to 255, the bar's
            // range.
            ocrPage.Parent.Preprocessing.ReductionThreshold = this.hScrollBarThreeshold.Value;
        }


        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            // The components container is disposed only on an explicit Dispose, not from a
            // finalizer. The base call follows so that child controls are released as well.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.groupBoxBinarization = new System.Windows.Forms.GroupBox();
            this.hScrollBarThreeshold = new System.Windows.Forms.HScrollBar();
            this.hScrollBarBrightness = new System.Windows.Forms.HScrollBar();
            this.labelThreeshold = new System.Windows.Forms.Label();
            this.labelBrightness = new System.Windows.Forms.Label();
            this.groupBoxBinarizationMode = new System.Windows.Forms.GroupBox();
            this.radioButtonBinarizationGlobal = new System.Windows.Forms.RadioButton();
            this.radioButtonBinarizationSet = new System.Windows.Forms.RadioButton();
            this.radioButtonBinarizationAuto = new System.Windows.Forms.RadioButton();
            this.radioButtonBinarizationNo = new System.Windows.Forms.RadioButton();
            this.groupBoxInversion = new System.Windows.Forms.GroupBox();
            this.radioButtonInversionAuto = new System.Windows.Forms.RadioButton();
            this.radioButtonInversionYes = new System.Windows.Forms.RadioButton();
            this.radioButtonInversionNo = new System.Windows.Forms.RadioButton();
            this.checkBoxDespeckle = new System.Windows.Forms.CheckBox();
            this.groupBoxOrientation = new System.Windows.Forms.GroupBox();
            this.radioButtonOrientationFlippedLeft = new System.Windows.Forms.RadioButton();
            this.radioButtonOrientationFlippedDown = new System.Windows.Forms.RadioButton();
            this.radioButtonOrientationFlippedRight = new System.Windows.Forms.RadioButton();
            this.radioButtonOrientationFlipped = new System.Windows.Forms.RadioButton();
            this.radioButtonOrientationLeft = new System.Windows.Forms.RadioButton();
            this.radioButtonOrientationDown = new System.Windows.Forms.RadioButton();
            this.radioButtonOrientationRight = new System.Windows.Forms.RadioButton();
            this.radioButtonOrientationAuto = new System.Windows.Forms.RadioButton();
            this.radioButtonOrientationNo = new System.Windows.Forms.RadioButton();
            this.groupBoxBinarization.SuspendLayout();
            this.groupBoxBinarizationMode.SuspendLayout();
            this.groupBoxInversion.SuspendLayout();
            this.groupBoxOrientation.SuspendLayout();
            this.SuspendLayout();
            // 
            // groupBoxBinarization
            // 
            this.groupBoxBinarization.Controls.Add(this.hScrollBarThreeshold);
            this.groupBoxBinarization.Controls.Add(this.hScrollBarBrightness);
            this.groupBoxBinarization.Controls.Add(this.labelThreeshold);
            this.groupBoxBinarization.Controls.Add(this.labelBrightness);
            this.groupBoxBinarization.Controls.Add(this.groupBoxBinarizationMode);
            this.groupBoxBinarization.Location = new System.Drawing.Point(11, 8);
            this.groupBoxBinarization.Margin = new System.Windows.Forms.Padding(2, 2, 2, 2);
            this.groupBoxBinarization.Name = "groupBoxBinarization";
            this.groupBoxBinarization.Padding = new System.Windows.Forms.Padding(2, 2, 2, 2);
            this.groupBoxBinarization.Size = new System.Drawing.Size(274, 160);
            this.groupBoxBinarization.TabIndex = 0;
            this.groupBoxBinarization.TabStop = false;
            this.groupBoxBinarization.Text = "Binarization Settings";
            // 
            // hScrollBarThreeshold
            // 
            this.hScrollBarThreeshold.Location = new System.Drawing.Point(130, 115);
            this.hScrollBarThreeshold.Maximum = 255;
            this.hScrollBarThreeshold.Name = "hScrollBarThreeshold";
            this.hScrollBarThreeshold.Size = new System.Drawing.Size(128, 21);
            this.hScrollBarThreeshold.TabIndex = 6;
            this.hScrollBarThreeshold.Value = 127;
            this.hScrollBarThreeshold.ValueChanged += new System.EventHandler(this.hScrollBarThreeshold_ValueChanged);
            // 
            // hScrollBarBrightness
            // 
            this.hScrollBarBrightness.Location = new System.Drawing.Point(130, 50);
            this.hScrollBarBrightness.Name = "hScrollBarBrightness";
            this.hScrollBarBrightness.Size = new System.Drawing.Size(128, 21);
            this.hScrollBarBrightness.TabIndex = 5;
            this.hScrollBarBrightness.Value = 50;
            this.hScrollBarBrightness.ValueChanged += new System.EventHandler(this.hScrollBarBrightness_ValueChanged);
            // 
            // labelThreeshold
            // 
            this.labelThreeshold.AutoSize = true;
            this.labelThreeshold.Location = new System.Drawing.Point(156, 93);
            this.labelThreeshold.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.labelThreeshold.Name = "labelThreeshold";
            this.labelThreeshold.Size = new System.Drawing.Size(60, 13);
            this.labelThreeshold.TabIndex = 3;
            this.labelThreeshold.Text = "Threeshold";
            // 
            // labelBrightness
            // 
            this.labelBrightness.AutoSize = true;
            this.labelBrightness.Location = new System.Drawing.Point(158, 28);
            this.labelBrightness.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.labelBrightness.Name = "labelBrightness";
            this.labelBrightness.Size = new System.Drawing.Size(56, 13);
            this.labelBrightness.TabIndex = 1;
            this.labelBrightness.Text = "Brightness";
            // 
            // groupBoxBinarizationMode
            // 
            this.groupBoxBinarizationMode.Controls.Add(this.radioButtonBinarizationGlobal);
            this.groupBoxBinarizationMode.Controls.Add(this.radioButtonBinarizationSet);
            this.groupBoxBinarizationMode.Controls.Add(this.radioButtonBinarizationAuto);
            this.groupBoxBinarizationMode.Controls.Add(this.radioButtonBinarizationNo);
            this.groupBoxBinarizationMode.Location = new System.Drawing.Point(8, 17);
            this.groupBoxBinarizationMode.Margin = new System.Windows.Forms.Padding(2, 2, 2, 2);
            this.groupBoxBinarizationMode.Name = "groupBoxBinarizationMode";
            this.groupBoxBinarizationMode.Padding = new System.Windows.Forms.Padding(2, 2, 2, 2);
            this.groupBoxBinarizationMode.Size = new System.Drawing.Size(109, 134);
            this.groupBoxBinarizationMode.TabIndex = 0;
            this.groupBoxBinarizationMode.TabStop = false;
            this.groupBoxBinarizationMode.Text = "Mode";
            // 
            // radioButtonBinarizationGlobal
            // 
            this.radioButtonBinarizationGlobal.AutoSize = true;
            this.radioButtonBinarizationGlobal.Location = new System.Drawing.Point(4, 85);
            this.radioButtonBinarizationGlobal.Margin = new System.Windows.Forms.Padding(2, 2, 2, 2);
            this.radioButtonBinarizationGlobal.Name = "radioButtonBinarizationGlobal";
            this.radioButtonBinarizationGlobal.Size = new System.Drawing.Size(55, 17);
            this.radioButtonBinarizationGlobal.TabIndex = 3;
            this.radioButtonBinarizationGlobal.TabStop = true;
            this.radioButtonBinarizationGlobal.Text = "Global";
            this.radioButtonBinarizationGlobal.UseVisualStyleBackColor = true;
            this.radioButtonBinarizationGlobal.CheckedChanged += new System.EventHandler(this.radioButtonBinarizationMode_CheckedChanged);
            // 
            // radioButtonBinarizationSet
            // 
            this.radioButtonBinarizationSet.AutoSize = true;
            this.radioButtonBinarizationSet.Location = new System.Drawing.Point(4, 63);
            this.radioButtonBinarizationSet.Margin = new System.Windows.Forms.Padding(2, 2, 2, 2);
            this.radioButtonBinarizationSet.Name = "radioButtonBinarizationSet";
            this.radioButtonBinarizationSet.Size = new System.Drawing.Size(60, 17);
            this.radioButtonBinarizationSet.TabIndex = 2;
            this.radioButtonBinarizationSet.TabStop = true;
            this.radioButtonBinarizationSet.Text = "Manual";
            this.radioButtonBinarizationSet.UseVisualStyleBackColor = true;
            this.radioButtonBinarizationSet.CheckedChanged += new System.EventHandler(this.radioButtonBinarizationMode_CheckedChanged);
            this.radioButtonBinarizationSet.CheckedChanged += new System.EventHandler(this.radioButtonBinarizationSet_CheckedChanged);
            // 
            // radioButtonBinarizationAuto
            // 
            this.radioButtonBinarizationAuto.AutoSize = true;
            this.radioButtonBinarizationAuto.Location = new System.Drawing.Point(4, 40);
            this.radioButtonBinarizationAuto.Margin = new System.Windows.Forms.Padding(2, 2, 2, 2);
            this.radioButtonBinarizationAuto.Name = "radioButtonBinarizationAuto";
            this.radioButtonBinarizationAuto.Size = new System.Drawing.Size(72, 17);
            this.radioButtonBinarizationAuto.TabIndex = 1;
            this.radioButtonBinarizationAuto.TabStop = true;
            this.radioButtonBinarizationAuto.Text = "Automatic";
            this.radioButtonBinarizationAuto.UseVisualStyleBackColor = true;
            this.radioButtonBinarizationAuto.CheckedChanged += new System.EventHandler(this.radioButtonBinarizationMode_CheckedChanged);
            // 
            // radioButtonBinarizationNo
            // 
            this.radioButtonBinarizationNo.AutoSize = true;
            this.radioButtonBinarizationNo.Location = new System.Drawing.Point(4, 17);
            this.radioButtonBinarizationNo.Margin = new System.Windows.Forms.Padding(2, 2, 2, 2);
            this.radioButtonBinarizationNo.Name = "radioButtonBinarizationNo";
            this.radioButtonBinarizationNo.Size = new System.Drawing.Size(95, 17);
            this.radioButtonBinarizationNo.TabIndex = 0;
            this.radioButtonBinarizationNo.TabStop = true;
            this.radioButtonBinarizationNo.Text = "Do not perform";
            this.radioButtonBinarizationNo.UseVisualStyleBackColor = true;
            this.radioButtonBinarizationNo.CheckedChanged += new System.EventHandler(this.radioButtonBinarizationMode_CheckedChanged);
            // 
            // groupBoxInversion
            // 
            this.groupBoxInversion.Controls.Add(this.radioButtonInversionAuto);
            this.groupBoxInversion.Controls.Add(this.radioButtonInversionYes);
            this.groupBoxInversion.Controls.Add(this.radioButtonInversionNo);
            this.groupBoxInversion.Location = new System.Drawing.Point(296, 8);
            this.groupBoxInversion.Margin = new System.Windows.Forms.Padding(2, 2, 2, 2);
            this.groupBoxInversion.Name = "groupBoxInversion";
            this.groupBoxInversion.Padding = new System.Windows.Forms.Padding(2, 2, 2, 2);
            this.groupBoxInversion.Size = new System.Drawing.Size(111, 86);
            this.groupBoxInversion.TabIndex = 1;
            this.groupBoxInversion.TabStop = false;
            this.groupBoxInversion.Text = "Inversion Mode";
            // 
            // radioButtonInversionAuto
            // 
            this.radioButtonInversionAuto.AutoSize = true;
            this.radioButtonInversionAuto.Location = new System.Drawing.Point(5, 63);
            this.radioButtonInversionAuto.Margin = new System.Windows.Forms.Padding(2, 2, 2, 2);
            this.radioButtonInversionAuto.Name = "radioButtonInversionAuto";
            this.radioButtonInversionAuto.Size = new System.Drawing.Size(72, 17);
            this.radioButtonInversionAuto.TabIndex = 2;
            this.radioButtonInversionAuto.TabStop = true;
            this.radioButtonInversionAuto.Text = "Automatic";
            this.radioButtonInversionAuto.UseVisualStyleBackColor = true;
            this.radioButtonInversionAuto.CheckedChanged += new System.EventHandler(this.radioButtonInversion_CheckedChanged);
            // 
            // radioButtonInversionYes
            // 
            this.radioButtonInversionYes.AutoSize = true;
            this.radioButtonInversionYes.Location = new System.Drawing.Point(5, 41);
            this.radioButtonInversionYes.Margin = new System.Windows.Forms.Padding(2, 2, 2, 2);
            this.radioButtonInversionYes.Name = "radioButtonInversionYes";
            this.radioButtonInversionYes.Size = new System.Drawing.Size(96, 17);
            this.radioButtonInversionYes.TabIndex = 1;
            this.radioButtonInversionYes.TabStop = true;
            this.radioButtonInversionYes.Text = "Perform always";
            this.radioButtonInversionYes.UseVisualStyleBackColor = true;
            this.radioButtonInversionYes.CheckedChanged += new System.EventHandler(this.radioButtonInversion_CheckedChanged);
            // 
            // radioButtonInversionNo
            // 
            this.radioButtonInversionNo.AutoSize = true;
            this.radioButtonInversionNo.Location = new System.Drawing.Point(5, 18);
            this.radioButtonInversionNo.Margin = new System.Windows.Forms.Padding(2, 2, 2, 2);
            this.radioButtonInversionNo.Name = "radioButtonInversionNo";
            this.radioButtonInversionNo.Size = new System.Drawing.Size(95, 17);
            this.radioButtonInversionNo.TabIndex = 0;
            this.radioButtonInversionNo.TabStop = true;
            this.radioButtonInversionNo.Text = "Do not perform";
            this.radioButtonInversionNo.UseVisualStyleBackColor = true;
            this.radioButtonInversionNo.CheckedChanged += new System.EventHandler(this.radioButtonInversion_CheckedChanged);
            // 
            // checkBoxDespeckle
            // 
            this.checkBoxDespeckle.AutoSize = true;
            this.checkBoxDespeckle.Location = new System.Drawing.Point(296, 111);
            this.checkBoxDespeckle.Margin = new System.Windows.Forms.Padding(2, 2, 2, 2);
            this.checkBoxDespeckle.Name = "checkBoxDespeckle";
            this.checkBoxDespeckle.Size = new System.Drawing.Size(114, 17);
            this.checkBoxDespeckle.TabIndex = 2;
            this.checkBoxDespeckle.Text = "Perform despeckle";
            this.checkBoxDespeckle.UseVisualStyleBackColor = true;
            this.checkBoxDespeckle.CheckedChanged += new System.EventHandler(this.checkBoxDespeckle_CheckedChanged);
            // 
            // groupBoxOrientation
            // 
            this.groupBoxOrientation.Controls.Add(this.radioButtonOrientationFlippedLeft);
            this.groupBoxOrientation.Controls.Add(this.radioButtonOrientationFlippedDown);
            this.groupBoxOrientation.Controls.Add(this.radioButtonOrientationFlippedRight);
            this.groupBoxOrientation.Controls.Add(this.radioButtonOrientationFlipped);
            this.groupBoxOrientation.Controls.Add(this.radioButtonOrientationLeft);
            this.groupBoxOrientation.Controls.Add(this.radioButtonOrientationDown);
            this.groupBoxOrientation.Controls.Add(this.radioButtonOrientationRight);
            this.groupBoxOrientation.Controls.Add(this.radioButtonOrientationAuto);
            this.groupBoxOrientation.Controls.Add(this.radioButtonOrientationNo);
            this.groupBoxOrientation.Location = new System.Drawing.Point(11, 174);
            this.groupBoxOrientation.Margin = new System.Windows.Forms.Padding(2, 2, 2, 2);
            this.groupBoxOrientation.Name = "groupBoxOrientation";
            this.groupBoxOrientation.Padding = new System.Windows.Forms.Padding(2, 2, 2, 2);
            this.groupBoxOrientation.Size = new System.Drawing.Size(395, 91);
            this.groupBoxOrientation.TabIndex = 3;
            this.groupBoxOrientation.TabStop = false;
            this.groupBoxOrientation.Text = "Orientation Mode";
            // 
            // radioButtonOrientationFlippedLeft
            // 
            this.radioButtonOrientationFlippedLeft.AutoSize = true;
            this.radioButtonOrientationFlippedLeft.Location = new System.Drawing.Point(265, 63);
            this.radioButtonOrientationFlippedLeft.Margin = new System.Windows.Forms.Padding(2, 2, 2, 2);
            this.radioButtonOrientationFlippedLeft.Name = "radioButtonOrientationFlippedLeft";
            this.radioButtonOrientationFlippedLeft.Size = new System.Drawing.Size(109, 17);
            this.radioButtonOrientationFlippedLeft.TabIndex = 8;
            this.radioButtonOrientationFlippedLeft.TabStop = true;
            this.radioButtonOrientationFlippedLeft.Text = "Flip and rotate left";
            this.radioButtonOrientationFlippedLeft.UseVisualStyleBackColor = true;
            this.radioButtonOrientationFlippedLeft.CheckedChanged += new System.EventHandler(this.radioButtonOrientationFlippedLeft_CheckedChanged);
            // 
            // radioButtonOrientationFlippedDown
            // 
            this.radioButtonOrientationFlippedDown.AutoSize = true;
            this.radioButtonOrientationFlippedDown.Location = new System.Drawing.Point(265, 41);
            this.radioButtonOrientationFlippedDown.Margin = new System.Windows.Forms.Padding(2, 2, 2, 2);
            this.radioButtonOrientationFlippedDown.Name = "radioButtonOrientationFlippedDown";
            this.radioButtonOrientationFlippedDown.Size = new System.Drawing.Size(121, 17);
            this.radioButtonOrientationFlippedDown.TabIndex = 7;
            this.radioButtonOrientationFlippedDown.TabStop = true;
            this.radioButtonOrientationFlippedDown.Text = "Flip and rotate down";
            this.radioButtonOrientationFlippedDown.UseVisualStyleBackColor = true;
            this.radioButtonOrientationFlippedDown.CheckedChanged += new System.EventHandler(this.radioButtonOrientationFlippedDown_CheckedChanged);
            // 
            // radioButtonOrientationFlippedRight
            // 
            this.radioButtonOrientationFlippedRight.AutoSize = true;
            this.radioButtonOrientationFlippedRight.Location = new System.Drawing.Point(265, 17);
            this.radioButtonOrientationFlippedRight.Margin = new System.Windows.Forms.Padding(2, 2, 2, 2);
            this.radioButtonOrientationFlippedRight.Name = "radioButtonOrientationFlippedRight";
            this.radioButtonOrientationFlippedRight.Size = new System.Drawing.Size(115, 17);
            this.radioButtonOrientationFlippedRight.TabIndex = 6;
            this.radioButtonOrientationFlippedRight.TabStop = true;
            this.radioButtonOrientationFlippedRight.Text = "Flip and rotate right";
            this.radioButtonOrientationFlippedRight.UseVisualStyleBackColor = true;
            this.radioButtonOrientationFlippedRight.CheckedChanged += new System.EventHandler(this.radioButtonOrientationFlippedRight_CheckedChanged);
            // 
            // radioButtonOrientationFlipped
            // 
            this.radioButtonOrientationFlipped.AutoSize = true;
            this.radioButtonOrientationFlipped.Location = new System.Drawing.Point(13, 63);
            this.radioButtonOrientationFlipped.Margin = new System.Windows.Forms.Padding(2, 2, 2, 2);
            this.radioButtonOrientationFlipped.Name = "radioButtonOrientationFlipped";
            this.radioButtonOrientationFlipped.Size = new System.Drawing.Size(41, 17);
            this.radioButtonOrientationFlipped.TabIndex = 5;
            this.radioButtonOrientationFlipped.TabStop = true;
            this.radioButtonOrientationFlipped.Text = "Flip";
            this.radioButtonOrientationFlipped.UseVisualStyleBackColor = true;
            this.radioButtonOrientationFlipped.CheckedChanged += new System.EventHandler(this.radioButtonOrientationFlipped_CheckedChanged);
            // 
            // radioButtonOrientationLeft
            // 
            this.radioButtonOrientationLeft.AutoSize = true;
            this.radioButtonOrientationLeft.Location = new System.Drawing.Point(140, 63);
            this.radioButtonOrientationLeft.Margin = new System.Windows.Forms.Padding(2, 2, 2, 2);
            this.radioButtonOrientationLeft.Name = "radioButtonOrientationLeft";
            this.radioButtonOrientationLeft.Size = new System.Drawing.Size(74, 17);
            this.radioButtonOrientationLeft.TabIndex = 4;
            this.radioButtonOrientationLeft.TabStop = true;
            this.radioButtonOrientationLeft.Text = "Rotate left";
            this.radioButtonOrientationLeft.UseVisualStyleBackColor = true;
            this.radioButtonOrientationLeft.CheckedChanged += new System.EventHandler(this.radioButtonOrientationLeft_CheckedChanged);
            // 
            // radioButtonOrientationDown
            // 
            this.radioButtonOrientationDown.AutoSize = true;
            this.radioButtonOrientationDown.Location = new System.Drawing.Point(140, 41);
            this.radioButtonOrientationDown.Margin = new System.Windows.Forms.Padding(2, 2, 2, 2);
            this.radioButtonOrientationDown.Name = "radioButtonOrientationDown";
            this.radioButtonOrientationDown.Size = new System.Drawing.Size(86, 17);
            this.radioButtonOrientationDown.TabIndex = 3;
            this.radioButtonOrientationDown.TabStop = true;
            this.radioButtonOrientationDown.Text = "Rotate down";
            this.radioButtonOrientationDown.UseVisualStyleBackColor = true;
            this.radioButtonOrientationDown.CheckedChanged += new System.EventHandler(this.radioButtonOrientationDown_CheckedChanged);
            // 
            // radioButtonOrientationRight
            // 
            this.radioButtonOrientationRight.AutoSize = true;
            this.radioButtonOrientationRight.Location = new System.Drawing.Point(140, 18);
            this.radioButtonOrientationRight.Margin = new System.Windows.Forms.Padding(2, 2, 2, 2);
            this.radioButtonOrientationRight.Name = "radioButtonOrientationRight";
            this.radioButtonOrientationRight.Size = new System.Drawing.Size(80, 17);
            this.radioButtonOrientationRight.TabIndex = 2;
            this.radioButtonOrientationRight.TabStop = true;
            this.radioButtonOrientationRight.Text = "Rotate right";
            this.radioButtonOrientationRight.UseVisualStyleBackColor = true;
            this.radioButtonOrientationRight.CheckedChanged += new System.EventHandler(this.radioButtonOrientationRight_CheckedChanged);
            // 
            // radioButtonOrientationAuto
            // 
            this.radioButtonOrientationAuto.AutoSize = true;
            this.radioButtonOrientationAuto.Location = new System.Drawing.Point(13, 41);
            this.radioButtonOrientationAuto.Margin = new System.Windows.Forms.Padding(2, 2, 2, 2);
            this.radioButtonOrientationAuto.Name = "radioButtonOrientationAuto";
            this.radioButtonOrientationAuto.Size = new System.Drawing.Size(72, 17);
            this.radioButtonOrientationAuto.TabIndex = 1;
            this.radioButtonOrientationAuto.TabStop = true;
            this.radioButtonOrientationAuto.Text = "Automatic";
            this.radioButtonOrientationAuto.UseVisualStyleBackColor = true;
            this.radioButtonOrientationAuto.CheckedChanged += new System.EventHandler(this.radioButtonOrientationAuto_CheckedChanged);
            // 
            // radioButtonOrientationNo
            // 
            this.radioButtonOrientationNo.AutoSize = true;
            this.radioButtonOrientationNo.Location = new System.Drawing.Point(13, 18);
            this.radioButtonOrientationNo.Margin = new System.Windows.Forms.Padding(2, 2, 2, 2);
            this.radioButtonOrientationNo.Name = "radioButtonOrientationNo";
            this.radioButtonOrientationNo.Size = new System.Drawing.Size(95, 17);
            this.radioButtonOrientationNo.TabIndex = 0;
            this.radioButtonOrientationNo.TabStop = true;
            this.radioButtonOrientationNo.Text = "Do not perform";
            this.radioButtonOrientationNo.UseVisualStyleBackColor = true;
            this.radioButtonOrientationNo.CheckedChanged += new System.EventHandler(this.radioButtonOrientationNo_CheckedChanged);
            // 
            // ImGearOcrPreprocessingSettingsControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.groupBoxOrientation);
            this.Controls.Add(this.checkBoxDespeckle);
            this.Controls.Add(this.groupBoxInversion);
            this.Controls.Add(this.groupBoxBinarization);
            this.Margin = new System.Windows.Forms.Padding(2, 2, 2, 2);
            this.MaximumSize = new System.Drawing.Size(417, 276);
            this.MinimumSize = new System.Drawing.Size(417, 276);
            this.Name = "ImGearOcrPreprocessingSettingsControl";
            this.Size = new System.Drawing.Size(417, 276);
            this.groupBoxBinarization.ResumeLayout(false);
            this.groupBoxBinarization.PerformLayout();
            this.groupBoxBinarizationMode.ResumeLayout(false);
            this.groupBoxBinarizationMode.PerformLayout();
            this.groupBoxInversion.ResumeLayout(false);
            this.groupBoxInversion.PerformLayout();
            this.groupBoxOrientation.ResumeLayout(false);
            this.groupBoxOrientation.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion
    }
}
