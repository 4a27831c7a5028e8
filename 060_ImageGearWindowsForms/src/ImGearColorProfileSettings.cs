/*
 * Provides a modal dialog and static helpers that turn display color profiles on or off, pick the
 * CMYK and RGB ICC profile files and the rendering intent, and keep these choices in an INI file
 * next to the assembly. The static side, CheckColorMismatch and InitializeAndEnableProfiles, runs
 * without the form: it reads the stored activation mode, may ask the user, and loads profiles from
 * stored or default paths into ImGearColorProfileManager. The form snapshots the manager state
 * when it is built, edits working copies through its controls, and pushes them to the manager
 * through ApplySettings while Preview is checked. OK stores or clears the saved values, while
 * Cancel and unchecking Preview restore the snapshot. The two static path fields are shared by
 * every instance and by the static helpers, so the last chosen paths carry over from one dialog to
 * the next.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using ImageGear.Core;

namespace ImageGear.Windows.Forms {
	/// <summary>
	/// Modal settings form. The caller reads its DialogResult, which the OK and Cancel buttons set,
	/// after their click handlers have already applied or reverted the settings.
	/// </summary>
	public class ImGearColorProfileSettings : System.Windows.Forms.Form {
		private System.Windows.Forms.Button cancel;
		private System.Windows.Forms.Button okay;
		private System.Windows.Forms.ComboBox cmbRenderingIntents;
		private System.Windows.Forms.GroupBox groupBox1;
		private System.Windows.Forms.CheckBox chkEnableProfiles;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.TextBox txtCmykProfile;
		private System.Windows.Forms.Button cmdCmykBrowse;
		private System.Windows.Forms.Button cmdRgbBrowse;
		private System.Windows.Forms.TextBox txtRgbProfile;
		private System.Windows.Forms.Label txtRenderingIntents;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		/// <summary>
		/// Page view that is redrawn after each applied change; it may be null, and every use
		/// checks for that.
		/// </summary>
		private ImGearPageView m_PageView;
		private System.Windows.Forms.CheckBox chkRememberSettings;
		private System.Windows.Forms.Button cmdReset;
		
	    /// <summary>
	    /// Static, so the paths outlive the form. The constructor fills them with defaults only if
	    /// they are still null.
	    /// </summary>
	    private static string s_ImageGearCMYKProfilePath;
        private static string s_ImageGearRGBProfilePath;
		
		// Internal data
		private bool 						m_Enable;
        /// <summary>
        /// Working copies edited by the controls. The manager only sees them when ApplySettings
        /// runs.
        /// </summary>
        private string m_CMYKProfilePath;
        private string m_RGBProfilePath;
        private ImGearRenderingIntents m_Intent;
		
		// Internal stored data
		private bool 						m_EnableOrig;
        /// <summary>
        /// Snapshot taken in the constructor. Cancel and unchecking Preview restore the manager
        /// from these values.
        /// </summary>
        private string m_CMYKProfilePathOrig;
        private string m_RGBProfilePathOrig;
        private System.Windows.Forms.CheckBox chkPreview;
        private ImGearRenderingIntents m_IntentOrig;

		public ImGearColorProfileSettings( ImGearPageView pageView )
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
			m_PageView = pageView;

			// Pick proper paths
			// NOTE : This uses a .NET Reflection call to determine how
			// this one is running. If you are using it from another language
			// make sure you are looking in the proper path for the ICC profiles!
			string exePath = System.Reflection.Assembly.GetEntryAssembly().Location;
			// Keeps the entry assembly's folder with its trailing backslash, e.g.
			// "C:\app\Viewer.exe" becomes "C:\app\".
			int index = exePath.LastIndexOf("\\");
			exePath = exePath.Remove(index+1, exePath.Length-index-1);
			// A path left by an earlier dialog or by InitializeAndEnableProfiles is kept, and only
			// a null path falls back to the file beside the executable.
			if (s_ImageGearCMYKProfilePath == null)
				s_ImageGearCMYKProfilePath = exePath+@"ig_cmyk_profile.icm";
            if (s_ImageGearRGBProfilePath == null)
				s_ImageGearRGBProfilePath = exePath+@"ig_rgb_profile.icm";

			m_EnableOrig =  ImGearColorProfileManager.EnableProfiles;
			m_CMYKProfilePathOrig = s_ImageGearCMYKProfilePath;
			m_RGBProfilePathOrig = s_ImageGearRGBProfilePath;
			m_IntentOrig = ImGearColorProfileManager.RenderingIntent;

			m_Enable = m_EnableOrig;
			m_CMYKProfilePath = m_CMYKProfilePathOrig;
            m_RGBProfilePath = m_RGBProfilePathOrig;
			m_Intent = m_IntentOrig;

			// The items must be added before SelectedItem is set, or the selection would find no
			// match.
			foreach(ImGearRenderingIntents intent in Enum.GetValues(typeof(ImGearRenderingIntents)))
				cmbRenderingIntents.Items.Add(intent);

			// Setting the selection raises SelectedIndexChanged, which writes m_Intent. Preview is
			// still unchecked here, so nothing is applied yet.
			cmbRenderingIntents.SelectedItem = ImGearColorProfileManager.RenderingIntent;

			// Setting chkEnableProfiles.Checked here may raise its CheckedChanged handler. Since
			// Preview is still off, this only syncs the controls.
			UpdateControls();
			
			chkRememberSettings.Checked = true;
			// Checking Preview raises chkPreview_CheckedChanged, which calls ApplySettings, so
			// opening the dialog reloads both profiles from their files at once.
			chkPreview.Checked = true;
		}

		/// <summary>
		/// Check if color profiles should be activated, and ask the user
		/// </summary>
		/// <param name="page">The page that potentially needs color profile support</param>
		public static void CheckColorMismatch( ImGearPage page )
		{
            // Color profiles are already active, don't mess
			if (ImGearColorProfileManager.EnableProfiles)
				return;

			// Check if the user change his mind since the last time
			ImGearColorProfileActivationMode mode = ImGearColorProfileSettings.GetActivationMode();

			// User don't want us to ask (either yes or no)
			if (mode != ImGearColorProfileActivationMode.Undefined)
				return;

			// Not a page we'll actually use for the check
			if (!(page is ImGearRasterPage))
				return;

			// Check for color profile mismatch
			if ((((ImGearRasterPage)page).ColorProfile == null))
			{
                // A page with no profile whose color space value has a low byte from 0 to 3
                // returns without asking. Any other value, or a page that carries a profile, falls
                // through to the dialog.
                switch ((int)page.DIB.ColorSpace.Value & 0xFF)
                {
                    case 0:
                    case 1:
                    case 2:
                    case 3:
                        return;
                    default:
                        break;
                }
			}
				
			// We found a mismatch, or the page is not tagged, or has an embedded profile
			// Ask the user to turn on the color profiles
			ImGearColorProfileActivationCheck dialog = new ImGearColorProfileActivationCheck();
            // Profiles are loaded only on a Yes answer. The remembered mode is written in both
            // branches only if the user ticked RememberChoice.
            if (dialog.ShowDialog() == DialogResult.Yes)
            {
                InitializeAndEnableProfiles();
				if (dialog.RememberChoice)
					ImGearColorProfileSettings.SetActivationMode(ImGearColorProfileActivationMode.Enable);
            }
            else
            {
				if (dialog.RememberChoice)
					ImGearColorProfileSettings.SetActivationMode(ImGearColorProfileActivationMode.Disable);
            }
		}

		/// <summary>
		/// Turns profiles on, takes the intent from the INI file (Perceptual if it is missing or
		/// unparsable), and loads only the CMYK or RGB profile the manager does not have yet, from
		/// the stored path or else the default file beside the executable.
		/// </summary>
		public static void InitializeAndEnableProfiles()
		{
            ImGearColorProfileManager.EnableProfiles = true;
			ImGearColorProfileManager.RenderingIntent = ImGearColorProfileSettings.RetrieveIntent();

			// Pick proper paths
			// NOTE : This uses a .NET Reflection call to determine how
			// this one is running. If you are using it from another language
			// make sure you are looking in the proper path for the ICC profiles!
			string exePath = System.Reflection.Assembly.GetEntryAssembly().Location;
			int index = exePath.LastIndexOf("\\");
			exePath = exePath.Remove(index+1, exePath.Length-index-1);

            try
            {
                // Alloc a buffer for the ImGearColorProfile
                if (ImGearColorProfileManager.CmykProfile == null)
                {
                    // The static path is set before the file is opened, so a path that fails to
                    // open still stays in the static field and is shown by the next dialog.
                    s_ImageGearCMYKProfilePath = RetrieveCMYKProfilePath();
                    if (s_ImageGearCMYKProfilePath == null)
						s_ImageGearCMYKProfilePath = exePath+@"ig_cmyk_profile.icm";
                    ImGearColorProfileManager.CmykProfile = new ImGearColorProfile(System.IO.File.OpenRead(s_ImageGearCMYKProfilePath));
                }

                if (ImGearColorProfileManager.RgbProfile == null)
                {
                    s_ImageGearRGBProfilePath = RetrieveRGBProfilePath();
					if (s_ImageGearRGBProfilePath == null)
						s_ImageGearRGBProfilePath = exePath+@"ig_rgb_profile.icm";
                    ImGearColorProfileManager.RgbProfile = new ImGearColorProfile(System.IO.File.OpenRead(s_ImageGearRGBProfilePath));
                }
            }
            catch (Exception e)
            {
                // Any failure, such as a missing file, disables profiles entirely. If the CMYK
                // file fails, the RGB load is not attempted.
                MessageBox.Show("Could not initialize color profiles. "+e.Message+"\n\nICC support has been disabled.", "ICC Profiles", MessageBoxButtons.OK, MessageBoxIcon.Error);
			    ImGearColorProfileManager.EnableProfiles = false;
            }
		}
		
		/// <summary>
		/// The static path is updated only after the profile is built, so on failure the manager
		/// keeps its previous profile and the static path keeps its last good value. The error is
		/// shown and not rethrown.
		/// </summary>
		private void SetCmykProfile(string Path)
		{
            try
			{
				ImGearColorProfileManager.CmykProfile = new ImGearColorProfile(System.IO.File.OpenRead(Path));
				s_ImageGearCMYKProfilePath = Path;
			}
			catch (Exception e)
			{
				MessageBox.Show("Could not initialize CMYK color profile. "+e.Message, "ICC Profiles", MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
		}

        private void SetRgbProfile(string Path)
        {
            try
            {
                ImGearColorProfileManager.RgbProfile = new ImGearColorProfile(System.IO.File.OpenRead(Path));
                s_ImageGearRGBProfilePath = Path;
            }
            catch (Exception e)
            {
                MessageBox.Show("Could not initialize RGB color profile. "+e.Message, "ICC Profiles", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if( components != null )
					components.Dispose();
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.cmbRenderingIntents = new System.Windows.Forms.ComboBox();
			this.cancel = new System.Windows.Forms.Button();
			this.okay = new System.Windows.Forms.Button();
			this.groupBox1 = new System.Windows.Forms.GroupBox();
			this.chkPreview = new System.Windows.Forms.CheckBox();
			this.chkEnableProfiles = new System.Windows.Forms.CheckBox();
			this.cmdRgbBrowse = new System.Windows.Forms.Button();
			this.cmdCmykBrowse = new System.Windows.Forms.Button();
			this.txtRgbProfile = new System.Windows.Forms.TextBox();
			this.txtCmykProfile = new System.Windows.Forms.TextBox();
			this.label2 = new System.Windows.Forms.Label();
			this.label1 = new System.Windows.Forms.Label();
			this.txtRenderingIntents = new System.Windows.Forms.Label();
			this.chkRememberSettings = new System.Windows.Forms.CheckBox();
			this.cmdReset = new System.Windows.Forms.Button();
			this.groupBox1.SuspendLayout();
			this.SuspendLayout();
			// 
			// cmbRenderingIntents
			// 
			this.cmbRenderingIntents.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cmbRenderingIntents.Location = new System.Drawing.Point(107, 55);
			this.cmbRenderingIntents.Name = "cmbRenderingIntents";
			this.cmbRenderingIntents.Size = new System.Drawing.Size(240, 21);
			this.cmbRenderingIntents.TabIndex = 1;
			this.cmbRenderingIntents.SelectedIndexChanged += new System.EventHandler(this.cmbRenderingIntents_SelectedIndexChanged);
			// 
			// cancel
			// 
			this.cancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.cancel.Location = new System.Drawing.Point(267, 236);
			this.cancel.Name = "cancel";
			this.cancel.Size = new System.Drawing.Size(75, 27);
			this.cancel.TabIndex = 2;
			this.cancel.Text = "Cancel";
			this.cancel.Click += new System.EventHandler(this.cancel_Click);
			// 
			// okay
			// 
			this.okay.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.okay.Location = new System.Drawing.Point(180, 236);
			this.okay.Name = "okay";
			this.okay.Size = new System.Drawing.Size(73, 27);
			this.okay.TabIndex = 1;
			this.okay.Text = "OK";
			this.okay.Click += new System.EventHandler(this.okay_Click);
			// 
			// groupBox1
			// 
			this.groupBox1.Controls.Add(this.chkPreview);
			this.groupBox1.Controls.Add(this.chkEnableProfiles);
			this.groupBox1.Controls.Add(this.cmdRgbBrowse);
			this.groupBox1.Controls.Add(this.cmdCmykBrowse);
			this.groupBox1.Controls.Add(this.txtRgbProfile);
			this.groupBox1.Controls.Add(this.txtCmykProfile);
			this.groupBox1.Controls.Add(this.label2);
			this.groupBox1.Controls.Add(this.label1);
			this.groupBox1.Controls.Add(this.cmbRenderingIntents);
			this.groupBox1.Controls.Add(this.txtRenderingIntents);
			this.groupBox1.Controls.Add(this.chkRememberSettings);
			this.groupBox1.Location = new System.Drawing.Point(8, 12);
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.Size = new System.Drawing.Size(399, 210);
			this.groupBox1.TabIndex = 5;
			this.groupBox1.TabStop = false;
			this.groupBox1.Text = "Color Profiles";
			// 
			// chkPreview
			// 
			this.chkPreview.Location = new System.Drawing.Point(13, 173);
			this.chkPreview.Name = "chkPreview";
			this.chkPreview.Size = new System.Drawing.Size(294, 21);
			this.chkPreview.TabIndex = 13;
			this.chkPreview.Text = "Preview";
			this.chkPreview.CheckedChanged += new System.EventHandler(this.chkPreview_CheckedChanged);
			// 
			// chkEnableProfiles
			// 
			this.chkEnableProfiles.Location = new System.Drawing.Point(15, 24);
			this.chkEnableProfiles.Name = "chkEnableProfiles";
			this.chkEnableProfiles.Size = new System.Drawing.Size(296, 25);
			this.chkEnableProfiles.TabIndex = 5;
			this.chkEnableProfiles.Text = "Enable color profiles for display";
			this.chkEnableProfiles.CheckedChanged += new System.EventHandler(this.chkEnableProfiles_CheckedChanged);
			// 
			// cmdRgbBrowse
			// 
			this.cmdRgbBrowse.Enabled = false;
			this.cmdRgbBrowse.Location = new System.Drawing.Point(353, 111);
			this.cmdRgbBrowse.Name = "cmdRgbBrowse";
			this.cmdRgbBrowse.Size = new System.Drawing.Size(24, 16);
			this.cmdRgbBrowse.TabIndex = 11;
			this.cmdRgbBrowse.Text = "...";
			this.cmdRgbBrowse.Click += new System.EventHandler(this.cmdRgbBrowse_Click);
			// 
			// cmdCmykBrowse
			// 
			this.cmdCmykBrowse.Enabled = false;
			this.cmdCmykBrowse.Location = new System.Drawing.Point(353, 86);
			this.cmdCmykBrowse.Name = "cmdCmykBrowse";
			this.cmdCmykBrowse.Size = new System.Drawing.Size(24, 16);
			this.cmdCmykBrowse.TabIndex = 10;
			this.cmdCmykBrowse.Text = "...";
			this.cmdCmykBrowse.Click += new System.EventHandler(this.cmdCmykBrowse_Click);
			// 
			// txtRgbProfile
			// 
			this.txtRgbProfile.Enabled = false;
			this.txtRgbProfile.Location = new System.Drawing.Point(107, 107);
			this.txtRgbProfile.Name = "txtRgbProfile";
			this.txtRgbProfile.ReadOnly = true;
			this.txtRgbProfile.Size = new System.Drawing.Size(240, 20);
			this.txtRgbProfile.TabIndex = 9;
			// 
			// txtCmykProfile
			// 
			this.txtCmykProfile.Enabled = false;
			this.txtCmykProfile.Location = new System.Drawing.Point(107, 83);
			this.txtCmykProfile.Name = "txtCmykProfile";
			this.txtCmykProfile.ReadOnly = true;
			this.txtCmykProfile.Size = new System.Drawing.Size(240, 20);
			this.txtCmykProfile.TabIndex = 8;
			// 
			// label2
			// 
			this.label2.Location = new System.Drawing.Point(15, 111);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(80, 16);
			this.label2.TabIndex = 7;
			this.label2.Text = "RGB profile:";
			// 
			// label1
			// 
			this.label1.Location = new System.Drawing.Point(15, 86);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(80, 16);
			this.label1.TabIndex = 6;
			this.label1.Text = "CMYK profile:";
			// 
			// txtRenderingIntents
			// 
			this.txtRenderingIntents.AutoSize = true;
			this.txtRenderingIntents.Location = new System.Drawing.Point(15, 61);
			this.txtRenderingIntents.Name = "txtRenderingIntents";
			this.txtRenderingIntents.Size = new System.Drawing.Size(86, 13);
			this.txtRenderingIntents.TabIndex = 12;
			this.txtRenderingIntents.Text = "Rendering Intent";
			// 
			// chkRememberSettings
			// 
			this.chkRememberSettings.Location = new System.Drawing.Point(13, 139);
			this.chkRememberSettings.Name = "chkRememberSettings";
			this.chkRememberSettings.Size = new System.Drawing.Size(296, 27);
			this.chkRememberSettings.TabIndex = 5;
			this.chkRememberSettings.Text = "Remember these settings for the next session";
			// 
			// cmdReset
			// 
			this.cmdReset.Location = new System.Drawing.Point(80, 236);
			this.cmdReset.Name = "cmdReset";
			this.cmdReset.Size = new System.Drawing.Size(87, 27);
			this.cmdReset.TabIndex = 7;
			this.cmdReset.Text = "Set defaults";
			this.cmdReset.Click += new System.EventHandler(this.cmdReset_Click);
			// 
			// ImGearColorProfileSettings
			// 
			this.AcceptButton = this.okay;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.CancelButton = this.cancel;
			this.ClientSize = new System.Drawing.Size(506, 322);
			this.Controls.Add(this.groupBox1);
			this.Controls.Add(this.cancel);
			this.Controls.Add(this.okay);
			this.Controls.Add(this.cmdReset);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "ImGearColorProfileSettings";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Color Profile Settings";
			this.groupBox1.ResumeLayout(false);
			this.groupBox1.PerformLayout();
			this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// The handler also runs when UpdateControls sets Checked. Reassigning the same value does
		/// not raise the event again, so the nested UpdateControls call does not loop.
		/// </summary>
		private void chkEnableProfiles_CheckedChanged(object sender, System.EventArgs e)
		{
			m_Enable = chkEnableProfiles.Checked;
			UpdateControls();
			if (chkPreview.Checked)
				ApplySettings();
		}

		/// <summary>
		/// A cancelled file dialog leaves the working path unchanged. A chosen file is loaded at
		/// once only while Preview is checked.
		/// </summary>
		private void cmdCmykBrowse_Click(object sender, System.EventArgs e)
		{
			OpenFileDialog browseDialog = new OpenFileDialog();
            browseDialog.Filter = "Color Profiles (*.icm;*.icc)|*.icm;*.icc|All files (*.*)|*.*";
			browseDialog.FilterIndex = 0;

			if (browseDialog.ShowDialog() == DialogResult.OK)
			{
				m_CMYKProfilePath = browseDialog.FileName;
				UpdateControls();
				if (chkPreview.Checked)
					ApplySettings();
			}
		}

		private void cmdRgbBrowse_Click(object sender, System.EventArgs e)
		{
			OpenFileDialog browseDialog = new OpenFileDialog();
            browseDialog.Filter = "Color Profiles (*.icm;*.icc)|*.icm;*.icc|All files (*.*)|*.*";
			browseDialog.FilterIndex = 0;

			if (browseDialog.ShowDialog() == DialogResult.OK)
			{
				m_RGBProfilePath = browseDialog.FileName;
				UpdateControls();
				if (chkPreview.Checked)
					ApplySettings();
			}
		}

		/// <summary>
		/// The list is filled from the enum values, so SelectedItem always casts back to
		/// ImGearRenderingIntents.
		/// </summary>
		private void cmbRenderingIntents_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			m_Intent = (ImGearRenderingIntents)cmbRenderingIntents.SelectedItem;
			if (chkPreview.Checked)
				ApplySettings();
		}

		/// <summary>
		/// Restores the working copies and reapplies them even if Preview was off, so the manager
		/// ends exactly as it was when the form was built.
		/// </summary>
		private void cancel_Click(object sender, System.EventArgs e)
		{
			m_Enable = m_EnableOrig;
			m_CMYKProfilePath = m_CMYKProfilePathOrig;
            m_RGBProfilePath = m_RGBProfilePathOrig;
			m_Intent = m_IntentOrig;
			ApplySettings();
		}

		/// <summary>
		/// Applies first, so the values saved below match the manager's live state.
		/// </summary>
		private void okay_Click(object sender, System.EventArgs e)
		{
			ApplySettings();

			// Save the settings into the INI file
			ImGearColorProfileActivationMode mode = ImGearColorProfileActivationMode.Undefined;

			if (chkRememberSettings.Checked)
			{
				// Without Remember the mode is written as Undefined, so CheckColorMismatch will
				// ask the user again for the next unprofiled page.
				mode = ImGearColorProfileManager.EnableProfiles ? ImGearColorProfileActivationMode.Enable : ImGearColorProfileActivationMode.Disable;
				StoreIntent( ImGearColorProfileManager.RenderingIntent );
				StoreRGBProfilePath(m_RGBProfilePath);
				StoreCMYKProfilePath(m_CMYKProfilePath);
			}
			else
			{
				// Writing empty values makes the retrieve helpers fall back: RetrieveIntent to
				// Perceptual, and the path helpers to null, which picks the default files.
				ResetIntent();
				ResetRGBProfilePath();
				ResetCMYKProfilePath();
			}
			ImGearColorProfileSettings.SetActivationMode( mode );
		}

		/// <summary>
		/// Pushes all working values to the manager and redraws the view. Both files are reopened
		/// on every call, even when profiles are disabled.
		/// </summary>
		private void ApplySettings()
		{
			ImGearColorProfileManager.EnableProfiles = m_Enable;

            // Each loader reports its own failure, and the rest of the settings are still applied.
            SetRgbProfile( m_RGBProfilePath );
			SetCmykProfile( m_CMYKProfilePath );
			ImGearColorProfileManager.RenderingIntent = m_Intent;
			
			if (m_PageView != null)
				m_PageView.Update();
		}
		
		/// <summary>
		/// Copies the working state into the controls and enables the profile controls only while
		/// profiles are enabled. Setting SelectedItem may raise SelectedIndexChanged and apply the
		/// settings when Preview is on.
		/// </summary>
		private void UpdateControls()
		{
			chkEnableProfiles.Checked = m_Enable;
			txtCmykProfile.Text = m_CMYKProfilePath;
			txtRgbProfile.Text = m_RGBProfilePath;
			cmbRenderingIntents.SelectedItem = m_Intent;

			cmbRenderingIntents.Enabled = chkEnableProfiles.Checked;
			txtCmykProfile.Enabled = chkEnableProfiles.Checked;
			cmdCmykBrowse.Enabled = chkEnableProfiles.Checked;
			txtRgbProfile.Enabled = chkEnableProfiles.Checked;
			cmdRgbBrowse.Enabled = chkEnableProfiles.Checked;
		}

		/// <summary>
		/// Resets only the paths and the intent; the enable flag is left as it is. Nothing is
		/// written to the INI file until OK.
		/// </summary>
		private void cmdReset_Click(object sender, System.EventArgs e)
		{
			string exePath = System.Reflection.Assembly.GetEntryAssembly().Location;
			int index = exePath.LastIndexOf("\\");
			exePath = exePath.Remove(index+1, exePath.Length-index-1);
			m_CMYKProfilePath = exePath+@"ig_cmyk_profile.icm";
			m_RGBProfilePath = exePath+@"ig_rgb_profile.icm";
			m_Intent = ImGearRenderingIntents.Perceptual;
			UpdateControls();
			if (chkPreview.Checked)
				ApplySettings();
		}

		/// <summary>
		/// Unchecking restores the manager from the snapshot but leaves the working copies alone,
		/// so checking Preview again reapplies the user's edits.
		/// </summary>
		private void chkPreview_CheckedChanged(object sender, System.EventArgs e)
		{
			if (chkPreview.Checked)
			{
				ApplySettings();
			}
			else
			{
				ImGearColorProfileManager.EnableProfiles = m_EnableOrig;
				SetRgbProfile(m_RGBProfilePathOrig);
				SetCmykProfile(m_CMYKProfilePathOrig);
				ImGearColorProfileManager.RenderingIntent = m_IntentOrig;
				if (m_PageView != null)
					m_PageView.Update();
			}
		}

		#region INI file storage
		// Unicode, what Auto means on Windows: only the wide calls get the string passed as the buffer
		// itself, so the value written into it reaches GetIniString (Auto is 8-bit, a copy, under Mono).
		internal class Win32
		{
			[System.Runtime.InteropServices.DllImport("Kernel32.dll", EntryPoint="GetPrivateProfileString", CharSet=System.Runtime.InteropServices.CharSet.Unicode)]
			public static extern int GetPrivateProfileString(string sSection, string sKey, string sDefault, string sString, int iSize, string sFile);
			[System.Runtime.InteropServices.DllImport("Kernel32.dll", EntryPoint="WritePrivateProfileString", CharSet=System.Runtime.InteropServices.CharSet.Unicode)]
			public static extern bool WritePrivateProfileString(string sSection, string sKey, string sString, string sFile);
		}

		/// <summary>
		/// Swaps the three characters after the last dot for "ini", e.g. "C:\app\Viewer.exe"
		/// becomes "C:\app\Viewer.ini". It uses the executing assembly, unlike the profile paths,
		/// which use the entry assembly.
		/// </summary>
		static string GetINIFileName()
		{
			string exePath = System.Reflection.Assembly.GetExecutingAssembly().Location;
			int index = exePath.LastIndexOf(".");
			exePath = exePath.Remove(index+1, 3);
			exePath += "ini";
			return exePath;
		}
		/// <summary>
		/// Reads one key from the ColorProfiles section; if the key is absent, defaultValue is
		/// returned.
		/// </summary>
		static string GetIniString( string key, string defaultValue )
		{
			// The API writes into this 255-character buffer, so values longer than 254 characters
			// are cut off.
			string sPadded = new string(' ',255);
            ImGearColorProfileSettings.Win32.GetPrivateProfileString("ColorProfiles", key, defaultValue, sPadded, 255, GetINIFileName());
			
			// The API ends the value with a null character. For a stored "Enable" the buffer holds
			// "Enable\0" plus spaces, and the text is cut at the '\0' to leave "Enable".
			int nEndPos = sPadded.IndexOf('\0');
			return sPadded.Remove(nEndPos, (sPadded.Length-nEndPos));
		}
		
		/// <summary>
		/// GetIniString spells this section name as a literal, so both must change together.
		/// </summary>
		const string IniSection = "ColorProfiles";
		const string IniModeKey = "ColorProfileMode";
		const string IniIntentKey = "ColorProfileIntent";
		const string IniRGBProfilePathKey = "RGBColorProfilePath";
		const string IniCMYKProfilePathKey = "CMYKColorProfilePath";

		/// <summary>
		/// A missing key yields "Undefined". An empty or unknown name makes Enum.Parse throw, and
		/// those exceptions are swallowed, so the result falls back to Undefined.
		/// </summary>
		public static ImGearColorProfileActivationMode GetActivationMode()
		{
			ImGearColorProfileActivationMode activationMode = ImGearColorProfileActivationMode.Undefined;
			string mode = GetIniString( IniModeKey, ImGearColorProfileActivationMode.Undefined.ToString() );
			try
			{
				activationMode = (ImGearColorProfileActivationMode)Enum.Parse( typeof( ImGearColorProfileActivationMode ), mode );
			}
			catch( FormatException )
			{
			}
			catch( ArgumentException )
			{
			}
			return activationMode;
		}

		/// <summary>
		/// After ResetIntent the key holds "", which Enum.Parse rejects with ArgumentException, so
		/// the method returns Perceptual.
		/// </summary>
		static ImGearRenderingIntents RetrieveIntent()
		{
			ImGearRenderingIntents intent = ImGearRenderingIntents.Perceptual;
			string intentStr = GetIniString( IniIntentKey, ImGearRenderingIntents.Perceptual.ToString() );
			try
			{
				intent = (ImGearRenderingIntents)Enum.Parse( typeof( ImGearRenderingIntents ), intentStr );
			}
			catch( FormatException )
			{
			}
			catch( ArgumentException )
			{
			}
			return intent;
		}

		/// <summary>
		/// Turns both a missing key and a reset (empty) value into null, which callers treat as
		/// "use the default file".
		/// </summary>
		static string RetrieveRGBProfilePath()
		{
			string profilePath = GetIniString(IniRGBProfilePathKey, "");
			if (profilePath == "")
				profilePath = null;
			return profilePath;
		}

		static string RetrieveCMYKProfilePath()
		{
			string profilePath = GetIniString(IniCMYKProfilePathKey, "");
			if (profilePath == "")
				profilePath = null;
			return profilePath;
		}

		/// <summary>
		/// Written by both the activation-check dialog and the OK handler, and read back by
		/// GetActivationMode.
		/// </summary>
		public static void SetActivationMode( ImGearColorProfileActivationMode mode )
		{
			Win32.WritePrivateProfileString( IniSection, IniModeKey, mode.ToString(), GetINIFileName() );
		}

		static void StoreIntent( ImGearRenderingIntents intent )
		{
			Win32.WritePrivateProfileString( IniSection, IniIntentKey, intent.ToString(), GetINIFileName() );
		}

		static void ResetIntent()
		{
			Win32.WritePrivateProfileString(IniSection, IniIntentKey, "", GetINIFileName());
		}

		private static void StoreRGBProfilePath(string path)
		{
			Win32.WritePrivateProfileString(IniSection, IniRGBProfilePathKey, path, GetINIFileName());
		}

		private static void ResetRGBProfilePath()
		{
			Win32.WritePrivateProfileString(IniSection, IniRGBProfilePathKey, "", GetINIFileName());
		}

		private static void StoreCMYKProfilePath(string path)
		{
			Win32.WritePrivateProfileString(IniSection, IniCMYKProfilePathKey, path, GetINIFileName());
		}

		private static void ResetCMYKProfilePath()
		{
			Win32.WritePrivateProfileString(IniSection, IniCMYKProfilePathKey, "", GetINIFileName());
		}

		#endregion INI file storage
	}
}
