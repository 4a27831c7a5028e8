/*
 * Shows the layers of the layered page in a page view, one checked-list item per layer in the same
 * order, so list index i addresses _Page.Layers[i]. Checking or unchecking an item sets that
 * layer's visibility. The buttons add a layer loaded from a chosen file, delete the selected
 * layer, open the properties dialog, and flatten the page. Adding and deleting change both the
 * page and the list so their indices stay aligned.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.ComponentModel;
using ImageGear.Processing.Layers;
using System.IO;

using ImageGear.Core;
using ImageGear.Formats;

namespace ImageGear.Windows.Forms
{
	/// <summary>
	/// Controls visibility of layers within a layered page.
	/// </summary>
	public class ImGearLayersSwitching : System.Windows.Forms.Form
	{
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.Button btnOK;
		private System.Windows.Forms.CheckedListBox checkedListBoxLayers;
		private System.Windows.Forms.GroupBox groupBox1;
		private ImGearPageView _PageView;
		private System.Windows.Forms.Button buttonMerge;
		private System.Windows.Forms.Button buttonProperties;
		private ImGearLayeredPage _Page;
		private System.Windows.Forms.Button buttonDelete;
		private System.Windows.Forms.Button buttonNew;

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
			this.btnOK = new System.Windows.Forms.Button();
			this.checkedListBoxLayers = new System.Windows.Forms.CheckedListBox();
			this.groupBox1 = new System.Windows.Forms.GroupBox();
			this.buttonNew = new System.Windows.Forms.Button();
			this.buttonProperties = new System.Windows.Forms.Button();
			this.buttonDelete = new System.Windows.Forms.Button();
			this.buttonMerge = new System.Windows.Forms.Button();
			this.groupBox1.SuspendLayout();
			this.SuspendLayout();
			// 
			// btnOK
			// 
			this.btnOK.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.btnOK.Location = new System.Drawing.Point(265, 343);
			this.btnOK.Name = "btnOK";
			this.btnOK.Size = new System.Drawing.Size(70, 23);
			this.btnOK.TabIndex = 6;
			this.btnOK.Text = "OK";
			// 
			// checkedListBoxLayers
			// 
			this.checkedListBoxLayers.Font = new System.Drawing.Font("Arial Unicode MS", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
			this.checkedListBoxLayers.Location = new System.Drawing.Point(6, 19);
			this.checkedListBoxLayers.Name = "checkedListBoxLayers";
			this.checkedListBoxLayers.Size = new System.Drawing.Size(324, 244);
			this.checkedListBoxLayers.TabIndex = 0;
			this.checkedListBoxLayers.ItemCheck += new System.Windows.Forms.ItemCheckEventHandler(this.checkedListBoxLayers_ItemCheck);
			// 
			// groupBox1
			// 
			this.groupBox1.Controls.Add(this.buttonNew);
			this.groupBox1.Controls.Add(this.buttonProperties);
			this.groupBox1.Controls.Add(this.buttonDelete);
			this.groupBox1.Controls.Add(this.buttonMerge);
			this.groupBox1.Controls.Add(this.checkedListBoxLayers);
			this.groupBox1.Location = new System.Drawing.Point(5, 12);
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.Size = new System.Drawing.Size(336, 303);
			this.groupBox1.TabIndex = 5;
			this.groupBox1.TabStop = false;
			this.groupBox1.Text = "Turn ON/OFF for display";
			// 
			// buttonNew
			// 
			this.buttonNew.Location = new System.Drawing.Point(7, 273);
			this.buttonNew.Name = "buttonNew";
			this.buttonNew.Size = new System.Drawing.Size(60, 23);
			this.buttonNew.TabIndex = 9;
			this.buttonNew.Text = "New";
			this.buttonNew.UseVisualStyleBackColor = true;
			this.buttonNew.Click += new System.EventHandler(this.buttonNew_Click);
			// 
			// buttonProperties
			// 
			this.buttonProperties.Location = new System.Drawing.Point(139, 273);
			this.buttonProperties.Name = "buttonProperties";
			this.buttonProperties.Size = new System.Drawing.Size(70, 23);
			this.buttonProperties.TabIndex = 8;
			this.buttonProperties.Text = "Properties";
			this.buttonProperties.Click += new System.EventHandler(this.buttonProperties_Click);
			// 
			// buttonDelete
			// 
			this.buttonDelete.Location = new System.Drawing.Point(73, 273);
			this.buttonDelete.Name = "buttonDelete";
			this.buttonDelete.Size = new System.Drawing.Size(60, 23);
			this.buttonDelete.TabIndex = 1;
			this.buttonDelete.Text = "Delete";
			this.buttonDelete.UseVisualStyleBackColor = true;
			this.buttonDelete.Click += new System.EventHandler(this.buttonDelete_Click);
			// 
			// buttonMerge
			// 
			this.buttonMerge.Location = new System.Drawing.Point(260, 273);
			this.buttonMerge.Name = "buttonMerge";
			this.buttonMerge.Size = new System.Drawing.Size(70, 23);
			this.buttonMerge.TabIndex = 7;
			this.buttonMerge.Text = "Flatten";
			this.buttonMerge.Click += new System.EventHandler(this.buttonMerge_Click);
			// 
			// LayersSwitching
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(344, 378);
			this.Controls.Add(this.btnOK);
			this.Controls.Add(this.groupBox1);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
			this.MaximizeBox = false;
			this.Name = "ImGearLayersSwitching";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Layers";
			this.groupBox1.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// Constructs a new instance of the dialog.
		/// </summary>
		/// <param name="pageView">Image Display control beneath the Layers Switching dialog. The existing 
		/// layers within the page will get detected and for each layer there will be a record in a 
		/// layer list in the dialog box. </param>
		public ImGearLayersSwitching( ImGearPageView pageView )
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
			_PageView = pageView;
			// A null view leaves the list empty and _Page null, which makes the check and flatten
			// handlers do nothing.
			if( _PageView == null )
			{
				return;
			}
			if ( _PageView.Page is ImGearLayeredPage)
			{
				_Page = _PageView.Page as ImGearLayeredPage;
			}
			// A view holding any other page type is rejected.
			if (_Page == null )
				throw (new ArgumentException("Specified PageView does not contain an ImGearLayeredPage.","pageView"));
			
			for ( int i = 0; i < _Page.Layers.Count; i++ )
			{
				ImGearLayer layer = _Page.Layers[i];
				CheckState checkState = CheckState.Unchecked;
				string name = "Unknown";
				
				// A null layer is listed as "Unknown" and unchecked.
				if (layer != null && layer.Visible) checkState = CheckState.Checked;
				if (layer != null) name = layer.Name;
				checkedListBoxLayers.Items.Add(name,checkState);
			}
		}

		private void checkedListBoxLayers_ItemCheck(object sender, System.Windows.Forms.ItemCheckEventArgs e)
		{
			if( _PageView == null || _Page == null )
			{
				return;
			}

			// ItemCheck fires before the check state changes, so NewValue is the state being
			// applied.
			bool itemVisible =( e.NewValue == CheckState.Checked );
			ImGearLayer toChange = _Page.Layers[e.Index];

			// The comparison skips assignments that would not change visibility, such as when a
			// check state is restored after the properties dialog.
			if (toChange != null  && toChange.Visible != itemVisible) toChange.Visible = itemVisible;
		}

		private void buttonProperties_Click(object sender, System.EventArgs e)
		{
			int index = checkedListBoxLayers.SelectedIndex;
			if( index >= 0 )
			{
				using( LayerPropertiesBox dlg = new LayerPropertiesBox( _Page, _Page.Layers[index] ) )
				{
					dlg.ShowDialog();
					// Re-inserting the item resets its check box, so the state is saved first and
					// restored afterwards. This shows the possibly renamed layer without changing
					// its visibility.
					CheckState check = checkedListBoxLayers.GetItemCheckState( index );
					checkedListBoxLayers.Items.RemoveAt( index );
					checkedListBoxLayers.Items.Insert( index, _Page.Layers[index].Name );		
					checkedListBoxLayers.SetItemCheckState(index, check);
				}
			}
		}

		private void buttonMerge_Click(object sender, System.EventArgs e)
		{
			if( _PageView == null || _Page == null )
			{
				return;
			}
			_Page.Flatten();
			_PageView.Update();
		}

		private void buttonDelete_Click(object sender, System.EventArgs e)
		{
			if( checkedListBoxLayers.SelectedIndex < 0 )
			{
				return;
			}
			// The layer is removed before the list item, while SelectedIndex still points at it.
			_Page.Layers.RemoveAt( checkedListBoxLayers.SelectedIndex );
			checkedListBoxLayers.Items.RemoveAt( checkedListBoxLayers.SelectedIndex );
		}

		private void buttonNew_Click(object sender, System.EventArgs e)
		{
			ImGearLoadingSelection selection = ImGearWinForms.SelectLocalFileToLoad( this, "Select File" );
			if( null != selection )
			{
				using( FileStream inStream = ((ImGearLocalFile)selection.File).OpenToRead() )
				{
					// Only the first page of the chosen file becomes the new layer.
					ImGearPage page = ImGearFileFormats.LoadPageFromStream( inStream, 0 );
					// Add returns the new layer's index, so a layer added at index 2 is labelled
					// "New Layer 3".
					int index = _Page.Layers.Add( new ImGearImageLayer( page ) );
					checkedListBoxLayers.Items.Add("New Layer " + (index+1), CheckState.Checked);
				}
			}
		}
	}
}
