/*
 * Lets the user edit a page view's black-and-white anti-aliasing method and threshold, its color
 * anti-aliasing method and its resampling method. The constructor builds the controls and then
 * fills each list from its enum's values, selecting the view's current setting. Every change is
 * written straight back to the shared view and redrawn with Update, so there is no undo when the
 * dialog closes. Because setting SelectedIndex raises the change handlers, setup itself writes the
 * current values back and redraws the view once per list.
 */
#region Using directives

using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

using ImageGear.Core;
using ImageGear.Display;

#endregion

namespace ImageGear.Windows.Forms
{
	/// <summary>
	/// Dialog to modify Anti-Alias parameters on ImGearPageView.
	/// </summary>
	public class AntiAliasingOptions : System.Windows.Forms.Form
	{
		#region Wizard Controls
		private System.ComponentModel.IContainer components = null;

		/// <summary>
		/// Displays slider to adjust threshold of antialias.
		/// </summary>
		private System.Windows.Forms.TrackBar threshold;

		/// <summary>
		/// Label to describe method field.
		/// </summary>
		private System.Windows.Forms.Label	methodHead;

		/// <summary>
		/// Label to describe threshold field.
		/// </summary>
		private System.Windows.Forms.Label	thresholdHead;

		/// <summary>
		/// Groups parameters box.
		/// </summary>
		private System.Windows.Forms.GroupBox parametersBox;

		/// <summary>
		/// Closes dialog.
		/// </summary>
		private System.Windows.Forms.Button close;

		/// <summary>
		/// Allows selection of different methods of antialiasing.
		/// </summary>
		private System.Windows.Forms.ComboBox method;
        /// <summary>
        /// These color and resampling controls each have their own handler and touch only their own
        /// setting.
        /// </summary>
        private System.Windows.Forms.GroupBox colorAABox;
        private System.Windows.Forms.ComboBox colorAAmethod;
        private System.Windows.Forms.Label lblColorAA;
        private System.Windows.Forms.GroupBox resamplingBox;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.ComboBox resamplingMethod;
		#endregion
		/// <summary>
		/// This view is shared by every handler and edited live, so it must be non-null before
		/// SetupControls runs.
		/// </summary>
		private ImGearPageView imGearPageView;

		/// <summary>
		/// Create dialog for modify antialias using the given PageView
		/// </summary>
		public AntiAliasingOptions(ImGearPageView pageView)
		{
			// The controls must exist before SetupControls reads and fills them.
			InitializeComponent();
			
			// The view is stored before SetupControls because the selection handlers that setup
			// triggers dereference it.
			imGearPageView = pageView;
			this.SetupControls();
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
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
            this.close = new System.Windows.Forms.Button();
            this.method = new System.Windows.Forms.ComboBox();
            this.threshold = new System.Windows.Forms.TrackBar();
            this.methodHead = new System.Windows.Forms.Label();
            this.thresholdHead = new System.Windows.Forms.Label();
            this.parametersBox = new System.Windows.Forms.GroupBox();
            this.colorAABox = new System.Windows.Forms.GroupBox();
            this.colorAAmethod = new System.Windows.Forms.ComboBox();
            this.lblColorAA = new System.Windows.Forms.Label();
            this.resamplingBox = new System.Windows.Forms.GroupBox();
            this.label1 = new System.Windows.Forms.Label();
            this.resamplingMethod = new System.Windows.Forms.ComboBox();
            ((System.ComponentModel.ISupportInitialize)(this.threshold)).BeginInit();
            this.parametersBox.SuspendLayout();
            this.colorAABox.SuspendLayout();
            this.resamplingBox.SuspendLayout();
            this.SuspendLayout();
            // 
            // close
            // 
            this.close.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.close.Location = new System.Drawing.Point(319, 299);
            this.close.Name = "close";
            this.close.Size = new System.Drawing.Size(81, 23);
            this.close.TabIndex = 1;
            this.close.Text = "Close";
            this.close.Click += new System.EventHandler(this.close_Click);
            // 
            // method
            // 
            this.method.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.method.Location = new System.Drawing.Point(184, 24);
            this.method.Name = "method";
            this.method.Size = new System.Drawing.Size(192, 21);
            this.method.TabIndex = 1;
            this.method.SelectedIndexChanged += new System.EventHandler(this.UpdateAttributes);
            // 
            // threshold
            // 
            this.threshold.LargeChange = 10;
            this.threshold.Location = new System.Drawing.Point(184, 72);
            this.threshold.Maximum = 100;
            this.threshold.Name = "threshold";
            this.threshold.Size = new System.Drawing.Size(192, 42);
            this.threshold.SmallChange = 5;
            this.threshold.TabIndex = 3;
            this.threshold.TickStyle = System.Windows.Forms.TickStyle.None;
            this.threshold.Value = 60;
            this.threshold.Scroll += new System.EventHandler(this.UpdateAttributes);
            // 
            // methodHead
            // 
            this.methodHead.Location = new System.Drawing.Point(16, 24);
            this.methodHead.Name = "methodHead";
            this.methodHead.Size = new System.Drawing.Size(168, 32);
            this.methodHead.TabIndex = 0;
            this.methodHead.Text = "Select antialiasing method from list of available types.";
            // 
            // thresholdHead
            // 
            this.thresholdHead.Location = new System.Drawing.Point(16, 72);
            this.thresholdHead.Name = "thresholdHead";
            this.thresholdHead.Size = new System.Drawing.Size(168, 32);
            this.thresholdHead.TabIndex = 2;
            this.thresholdHead.Text = "Configure selected method by modifing threshold value.";
            // 
            // parametersBox
            // 
            this.parametersBox.Controls.Add(this.threshold);
            this.parametersBox.Controls.Add(this.methodHead);
            this.parametersBox.Controls.Add(this.method);
            this.parametersBox.Controls.Add(this.thresholdHead);
            this.parametersBox.Location = new System.Drawing.Point(8, 8);
            this.parametersBox.Name = "parametersBox";
            this.parametersBox.Size = new System.Drawing.Size(392, 120);
            this.parametersBox.TabIndex = 0;
            this.parametersBox.TabStop = false;
            this.parametersBox.Text = "B/W Anti-aliasing";
            // 
            // colorAABox
            // 
            this.colorAABox.Controls.Add(this.colorAAmethod);
            this.colorAABox.Controls.Add(this.lblColorAA);
            this.colorAABox.Location = new System.Drawing.Point(8, 140);
            this.colorAABox.Name = "colorAABox";
            this.colorAABox.Size = new System.Drawing.Size(391, 68);
            this.colorAABox.TabIndex = 2;
            this.colorAABox.TabStop = false;
            this.colorAABox.Text = "Color Anti-aliasing";
            // 
            // colorAAmethod
            // 
            this.colorAAmethod.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.colorAAmethod.Location = new System.Drawing.Point(184, 24);
            this.colorAAmethod.Name = "colorAAmethod";
            this.colorAAmethod.Size = new System.Drawing.Size(191, 21);
            this.colorAAmethod.TabIndex = 1;
            this.colorAAmethod.SelectedIndexChanged += new System.EventHandler(this.colorAAmethod_SelectedIndexChanged);
            // 
            // lblColorAA
            // 
            this.lblColorAA.Location = new System.Drawing.Point(16, 24);
            this.lblColorAA.Name = "lblColorAA";
            this.lblColorAA.Size = new System.Drawing.Size(165, 28);
            this.lblColorAA.TabIndex = 0;
            this.lblColorAA.Text = "Select antialiasing method from list of available types.";
            // 
            // resamplingBox
            // 
            this.resamplingBox.Controls.Add(this.label1);
            this.resamplingBox.Controls.Add(this.resamplingMethod);
            this.resamplingBox.Location = new System.Drawing.Point(9, 221);
            this.resamplingBox.Name = "resamplingBox";
            this.resamplingBox.Size = new System.Drawing.Size(389, 62);
            this.resamplingBox.TabIndex = 3;
            this.resamplingBox.TabStop = false;
            this.resamplingBox.Text = "Resampling";
            // 
            // label1
            // 
            this.label1.Location = new System.Drawing.Point(18, 22);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(161, 29);
            this.label1.TabIndex = 1;
            this.label1.Text = "Select resampling method from list of available types.";
            // 
            // resamplingMethod
            // 
            this.resamplingMethod.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.resamplingMethod.Location = new System.Drawing.Point(183, 21);
            this.resamplingMethod.Name = "resamplingMethod";
            this.resamplingMethod.Size = new System.Drawing.Size(191, 21);
            this.resamplingMethod.TabIndex = 0;
            this.resamplingMethod.SelectedIndexChanged += new System.EventHandler(this.resamplingMethod_SelectedIndexChanged);
            // 
            // AntiAliasingOptions
            // 
            this.CancelButton = this.close;
            this.ClientSize = new System.Drawing.Size(410, 334);
            this.Controls.Add(this.resamplingBox);
            this.Controls.Add(this.colorAABox);
            this.Controls.Add(this.parametersBox);
            this.Controls.Add(this.close);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "AntiAliasingOptions";
            this.ShowInTaskbar = false;
            this.Text = "Configure Antialiasing";
            ((System.ComponentModel.ISupportInitialize)(this.threshold)).EndInit();
            this.parametersBox.ResumeLayout(false);
            this.parametersBox.PerformLayout();
            this.colorAABox.ResumeLayout(false);
            this.resamplingBox.ResumeLayout(false);
            this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// Initialize dialog controls based on pageView values.
		/// </summary>
		private void SetupControls()
		{
			// Setup up threshold slider first: selecting the method below raises UpdateAttributes,
			// which writes the slider's value to the view.
			threshold.Value = imGearPageView.Display.AntiAliasing.Threshold;

			// Setup up method combo box
			foreach (ImGearAliasModes imAlias in Enum.GetValues(typeof(ImGearAliasModes)))
			{
				// Items are the enum values themselves, so SelectedItem can be cast straight back
				// to the enum.
				method.Items.Add(imAlias);
			}
			// If the view's method is not among the enum values, IndexOf returns -1 and the list
			// is left with no selection.
			method.SelectedIndex = method.Items.IndexOf(imGearPageView.Display.AntiAliasing.Method);

            foreach (ImGearColorAliasModes imColorAlias in Enum.GetValues(typeof(ImGearColorAliasModes)))
            {
                colorAAmethod.Items.Add(imColorAlias);
            }
            colorAAmethod.SelectedIndex = colorAAmethod.Items.IndexOf(imGearPageView.Display.ColorAntiAliasing.Method);

            foreach (ImGearResampleModes imResample in Enum.GetValues(typeof(ImGearResampleModes)))
            {
                resamplingMethod.Items.Add(imResample);
            }
            // Setting this index also runs resamplingMethod_SelectedIndexChanged, which rewrites
            // the same value and redraws.
            resamplingMethod.SelectedIndex = resamplingMethod.Items.IndexOf(imGearPageView.Display.Resampling.Method);
		}
		
		/// <summary>
		/// Update ImGearPageView with new antialiasing parameters.
		/// </summary>
		private void UpdateAttributes(object sender, System.EventArgs e)
		{
			// The method list and the slider's Scroll event share this handler, so any change to
			// either control pushes both values. The designer limits the slider to 0 to 100.
			imGearPageView.Display.AntiAliasing.Threshold = threshold.Value;
			imGearPageView.Display.AntiAliasing.Method = (ImGearAliasModes)method.SelectedItem;
			// The view is redrawn so the new settings show at once.
			imGearPageView.Update();
		}
        private void colorAAmethod_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            imGearPageView.Display.ColorAntiAliasing.Method = (ImGearColorAliasModes)colorAAmethod.SelectedItem;
            imGearPageView.Update();
        }

        private void resamplingMethod_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            imGearPageView.Display.Resampling.Method = (ImGearResampleModes)resamplingMethod.SelectedItem;
            imGearPageView.Update();
        }

		/// <summary>
		/// The Cancel DialogResult on the button and the form's CancelButton, which also maps
		/// Escape to this button, handle closing, so nothing is needed here.
		/// </summary>
		private void close_Click(object sender, System.EventArgs e)
		{
		
		}
	}
}
