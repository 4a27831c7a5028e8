namespace ImageGear.Windows.Forms
{
    using System;
    using System.ComponentModel;    
    using System.Windows.Forms;
    using ImageGear.Core;

    ///<summary>Summary description for ImGearExtraChannelsSwitching.</summary>
    public class ImGearExtraChannelsSwitching : Form { 
		/// <summary>
		/// Each list item's position equals its index in ExtraChannelInfo and maps to display
		/// channel ExtraStartIndex plus that position; the check and colour handlers rely on this
		/// order.
		/// </summary>
		private CheckedListBox checkedListBoxExtraChannels;
		/// <summary>Required designer variable.</summary>
		private System.ComponentModel.Container components = null;
		private System.Windows.Forms.Button buttonChooseColor;
		private System.Windows.Forms.GroupBox groupBox1;
    private Button btnOK;
    private ImGearPageView m_PageView;
    /// <summary>
    /// Creates the form finding the ExtraChannelInfo structures that
    /// are in the pageview's Page and adding them to the checklist.
    /// If the checkbox is checked the channel is displayed, otherwise it is
    /// off.
    /// </summary>
    /// <param name="pageView">The pageview to get the extra channel structures
    /// from and update when the user changes the display.</param>
    public ImGearExtraChannelsSwitching(ImGearPageView pageView)
		{
			// Required for Windows Form Designer support
			InitializeComponent();
			// Starts disabled because the colour dialog needs a selected channel; it is enabled on
			// the first selection and never disabled again.
			buttonChooseColor.Enabled = false;

      // Store pointer to the pageview.
      m_PageView = pageView;

      // Get the index of the first extra channel.
      int startExtraIndex = m_PageView.Page.DIB.ColorSpace.ExtraStartIndex;
        // Get the number of extra channels.
        int numExtra = (m_PageView.Page.DIB.ExtraChannelInfo == null) ? 0 : m_PageView.Page.DIB.ExtraChannelInfo.GetLength(0);
        // Add the extra channel information to the checked listbox, checking the
        // box if the channel is visible.
        for (int k = 0; k < numExtra && startExtraIndex > 0; k++) {
          // The loop adds nothing when ExtraChannelInfo is null or ExtraStartIndex is not
          // positive, leaving the list empty.
          ImGearExtraChannelInfo current = m_PageView.Page.DIB.ExtraChannelInfo[k];
        CheckState cs = CheckState.Unchecked;
          // With ExtraStartIndex 3 and two extra channels, items 0 and 1 mirror display channels 3
          // and 4.
          if (m_PageView.Display.Channels[startExtraIndex + k].Visible)
            cs = CheckState.Checked;
          checkedListBoxExtraChannels.Items.Add(current.Name, cs);
        }
		}

		// <summary>Clean up any resources being used.</summary>
		protected override void Dispose( bool disposing ) {
			if(disposing && (components != null))
				components.Dispose();
			base.Dispose(disposing);
		}

		private void InitializeComponent() {
			this.checkedListBoxExtraChannels = new System.Windows.Forms.CheckedListBox();
			this.buttonChooseColor = new System.Windows.Forms.Button();
			this.groupBox1 = new System.Windows.Forms.GroupBox();
      this.btnOK = new System.Windows.Forms.Button();
			this.groupBox1.SuspendLayout();
			this.SuspendLayout();
			// 
			// checkedListBoxExtraChannels
			// 
			this.checkedListBoxExtraChannels.Location = new System.Drawing.Point(6, 20);
			this.checkedListBoxExtraChannels.Name = "checkedListBoxExtraChannels";
			this.checkedListBoxExtraChannels.Size = new System.Drawing.Size(343, 169);
			this.checkedListBoxExtraChannels.TabIndex = 0;
			this.checkedListBoxExtraChannels.SelectedIndexChanged += new System.EventHandler(this.checkedListBoxExtraChannels_SelectedIndexChanged);
			this.checkedListBoxExtraChannels.ItemCheck += new System.Windows.Forms.ItemCheckEventHandler(this.checkedListBoxExtraChannels_ItemCheck);
			// 
			// buttonChooseColor
			// 
			this.buttonChooseColor.Location = new System.Drawing.Point(8, 227);
			this.buttonChooseColor.Name = "buttonChooseColor";
			this.buttonChooseColor.Size = new System.Drawing.Size(106, 23);
			this.buttonChooseColor.TabIndex = 1;
			this.buttonChooseColor.Text = "Choose Color ...";
			this.buttonChooseColor.Click += new System.EventHandler(this.buttonChooseColor_Click);
			// 
			// groupBox1
			// 
			this.groupBox1.Controls.Add(this.checkedListBoxExtraChannels);
			this.groupBox1.Location = new System.Drawing.Point(12, 12);
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.Size = new System.Drawing.Size(355, 208);
			this.groupBox1.TabIndex = 2;
			this.groupBox1.TabStop = false;
			this.groupBox1.Text = "Turn ON/OFF for display";
			// 
			// btnOK
			// 
			this.btnOK.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.btnOK.Location = new System.Drawing.Point(303, 226);
			this.btnOK.Name = "btnOK";
			this.btnOK.Size = new System.Drawing.Size(64, 24);
			this.btnOK.TabIndex = 3;
			this.btnOK.Text = "OK";
			// 
			// ImGearExtraChannelsSwitching
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(379, 262);
			this.Controls.Add(this.btnOK);
			this.Controls.Add(this.groupBox1);
			this.Controls.Add(this.buttonChooseColor);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.Name = "ImGearExtraChannelsSwitching";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Extra Channels";
			this.groupBox1.ResumeLayout(false);
			this.ResumeLayout(false);

		}

		// <summary>
    // Event handler for when the checklist box is changed by the users checking
    // or unchecking a box.
    // </summary>
    // <param name="sender">Not used.</param>
    // <param name="e">Not used.</param>
    private void checkedListBoxExtraChannels_ItemCheck(object sender, ItemCheckEventArgs e) {
      // Get the index of the first extra channel.
      int startExtraIndex = m_PageView.Page.DIB.ColorSpace.ExtraStartIndex;
      // Set the visibilty of the extra channel based on the checkboxes.
      m_PageView.Display.Channels[startExtraIndex + e.Index].Visible = (e.NewValue == CheckState.Checked);
      if (m_PageView != null)
        m_PageView.Update();
    }

    // <summary>
    // When the user pushes the buttonChooseColorclick button display an 
    // ImGearExtraChannelColorChoice form and wait for the user to choose a color
    // if they choose oK a new color will be applied, if the user chooses cancel,
    // no changes are made to the extra channel tinting.
    // </summary>
    // <param name="sender">Not used.</param>
    // <param name="e">Not used.</param>
		private void buttonChooseColor_Click(object sender, System.EventArgs e) {
			// SelectedItem is null until the user picks an entry, so a click with no selection
			// does nothing.
			if (checkedListBoxExtraChannels.SelectedItem != null) {
        int j = checkedListBoxExtraChannels.SelectedIndex;
        // Get the information contained in the selected extra channel.
        ImGearExtraChannelInfo eci = m_PageView.Page.DIB.ExtraChannelInfo[j];
          // Cannot tint unknown extra channels.
        if (eci != null) {
          // Channels of UNKNOWN type cannot be tinted, so only a message is shown.
          if (eci.Type != ImGearExtraChannelType.UNKNOWN) {
            // Create the color dialog and if the return is ok change the name in
            // the listbox to match what info it contains which may have been
            // updated with a new color if the user clicked OK.
            ImGearExtraChannelColorChoice choice = new ImGearExtraChannelColorChoice(m_PageView, m_PageView.Page.DIB.ExtraChannelInfo, checkedListBoxExtraChannels.SelectedIndex);
            // The choice dialog edits ExtraChannelInfo in place through the page view.
            choice.ShowDialog();
            // The name is read back after the dialog closes because the channel info may have
            // changed.
            checkedListBoxExtraChannels.Items[j] = m_PageView.Page.DIB.ExtraChannelInfo[j].Name;
          }
          else {
            MessageBox.Show("Unable to choose color for unknown extra channel.");
          }
        }	
			}
			
		}

    // <summary>
    // If an index changes on the checklist box an item was selected, therefore
    // enable the ChooseColor button so the user can update the color.
    // </summary>
    // <param name="sender">Not used.</param>
    // <param name="e">Not used.</param>
		private void checkedListBoxExtraChannels_SelectedIndexChanged(object sender, System.EventArgs e) {
			// Any selection change means an item is selected, so colour choice becomes possible.
			buttonChooseColor.Enabled = true;
		}
	}

}
