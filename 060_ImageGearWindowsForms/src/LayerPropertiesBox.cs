/*
 * Edits one layer of a layered page: the name for any layer, plus location and opacity with a
 * thumbnail preview for image layers. The constructor fills the controls from the layer, and only
 * the OK handler writes values back, so Cancel leaves the layer unchanged. The location fields and
 * the Details button are disabled for layers that are not image layers.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

using ImageGear.Processing.Layers;
using ImageGear.Core;

namespace ImageGear.Windows.Forms
{
	/// <summary>
	/// Summary description for LayerPropertiesBox.
	/// </summary>
	public class LayerPropertiesBox : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Button		buttonOK;
		private System.Windows.Forms.Button		button2;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;
		private ImGearLayer				m_imgLayer;
		private System.Windows.Forms.GroupBox	groupBox2;
		private System.Windows.Forms.TextBox	textLeft;
		private System.Windows.Forms.TextBox	textTop;
		private System.Windows.Forms.Label		label1;
		private System.Windows.Forms.Label		label4;
		private System.Windows.Forms.TrackBar trackOpacity;
		private System.Windows.Forms.Button buttonPageProps;
		private System.Windows.Forms.Label		lblOpacity;
		private System.Windows.Forms.PictureBox previewBox;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.TextBox txtName;
		private ImGearLayeredPage m_LayeredPage;

		/// <summary>
		/// Constructs a new instance of the 'Layer Properties' dialog box.
		/// </summary>
		/// <param name="layeredPage">Layered page the layer belongs to.</param>
		/// <param name="imageLayer">The specific layer which properties being changed.</param>
		public LayerPropertiesBox( ImGearLayeredPage layeredPage, ImGearLayer imageLayer )
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

			this.m_imgLayer = imageLayer;
			m_LayeredPage = layeredPage;
			// Name
			this.txtName.Text = imageLayer.Name;
			if( m_imgLayer is ImGearImageLayer )
			{
				ImGearImageLayer imageLayer2 = (ImGearImageLayer)m_imgLayer;

				// Left
				this.textLeft.Text = imageLayer2.Location.X.ToString();
				// Top
				this.textTop.Text = imageLayer2.Location.Y.ToString();

				// The track bar runs from 0 to 255. Setting it also fires ValueChanged, which
				// writes the same label text.
				this.trackOpacity.Value = imageLayer2.Opacity;
				// This is an integer percentage of 255; for example, opacity 128 gives 128*100/255
				// = 50%.
				int percent = imageLayer2.Opacity*100/255;
				this.lblOpacity.Text = "Opacity " + percent.ToString() + "%";

				this.buttonPageProps.Enabled = true;

				// Create the thumbnail preview of the layer
				Graphics g = this.CreateGraphics();		
				// Scales the image to fit the 136x136 box while keeping its aspect ratio. For
				// example, a 272x136 image gives factor min(0.5, 1.0) = 0.5 and a 136x68
				// thumbnail.
				float factor = Math.Min((float)previewBox.Width /(float)imageLayer2.Image.DIB.Width,
					(float)previewBox.Height /(float)imageLayer2.Image.DIB.Height);
				int w = (int)(imageLayer2.Image.DIB.Width*factor);
				// A very thin image can round one side down to 0, so each side is kept at least 1
				// pixel.
				if( w < 1 ) w = 1;
				int h = (int)(imageLayer2.Image.DIB.Height*factor);
				if( h < 1 ) h = 1;
				previewBox.Image = IGThumbnail.Create(imageLayer2.Image,w,h,previewBox.BackColor, (int)g.DpiX,(int)g.DpiY);
				// The graphics object was needed only for the screen DPI passed to the thumbnail.
				g.Dispose();				
			}
			else
			{
				// Location and page details are read only for image layers, so those controls are
				// disabled for other layers.
				this.textLeft.Enabled = false;
				this.textTop.Enabled = false;
				this.buttonPageProps.Enabled = false;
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
			this.buttonOK = new System.Windows.Forms.Button();
			this.button2 = new System.Windows.Forms.Button();
			this.groupBox2 = new System.Windows.Forms.GroupBox();
			this.textLeft = new System.Windows.Forms.TextBox();
			this.textTop = new System.Windows.Forms.TextBox();
			this.label1 = new System.Windows.Forms.Label();
			this.label4 = new System.Windows.Forms.Label();
			this.trackOpacity = new System.Windows.Forms.TrackBar();
			this.buttonPageProps = new System.Windows.Forms.Button();
			this.lblOpacity = new System.Windows.Forms.Label();
			this.previewBox = new System.Windows.Forms.PictureBox();
			this.label2 = new System.Windows.Forms.Label();
			this.txtName = new System.Windows.Forms.TextBox();
			this.groupBox2.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.trackOpacity)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.previewBox)).BeginInit();
			this.SuspendLayout();
			// 
			// buttonOK
			// 
			this.buttonOK.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.buttonOK.Location = new System.Drawing.Point(238, 260);
			this.buttonOK.Name = "buttonOK";
			this.buttonOK.Size = new System.Drawing.Size(70, 23);
			this.buttonOK.TabIndex = 11;
			this.buttonOK.Text = "OK";
			this.buttonOK.Click += new System.EventHandler(this.buttonOK_Click);
			// 
			// button2
			// 
			this.button2.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.button2.Location = new System.Drawing.Point(161, 260);
			this.button2.Name = "button2";
			this.button2.Size = new System.Drawing.Size(70, 23);
			this.button2.TabIndex = 12;
			this.button2.Text = "Cancel";
			// 
			// groupBox2
			// 
			this.groupBox2.Controls.Add(this.textLeft);
			this.groupBox2.Controls.Add(this.textTop);
			this.groupBox2.Controls.Add(this.label1);
			this.groupBox2.Controls.Add(this.label4);
			this.groupBox2.Location = new System.Drawing.Point(161, 57);
			this.groupBox2.Name = "groupBox2";
			this.groupBox2.Size = new System.Drawing.Size(147, 91);
			this.groupBox2.TabIndex = 15;
			this.groupBox2.TabStop = false;
			this.groupBox2.Text = "Location";
			// 
			// textLeft
			// 
			this.textLeft.Location = new System.Drawing.Point(66, 19);
			this.textLeft.Name = "textLeft";
			this.textLeft.Size = new System.Drawing.Size(48, 20);
			this.textLeft.TabIndex = 15;
			this.textLeft.Text = "0";
			// 
			// textTop
			// 
			this.textTop.Location = new System.Drawing.Point(66, 55);
			this.textTop.Name = "textTop";
			this.textTop.Size = new System.Drawing.Size(48, 20);
			this.textTop.TabIndex = 17;
			this.textTop.Text = "0";
			// 
			// label1
			// 
			this.label1.Location = new System.Drawing.Point(21, 17);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(39, 23);
			this.label1.TabIndex = 19;
			this.label1.Text = "X";
			this.label1.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// label4
			// 
			this.label4.Location = new System.Drawing.Point(13, 53);
			this.label4.Name = "label4";
			this.label4.Size = new System.Drawing.Size(47, 23);
			this.label4.TabIndex = 21;
			this.label4.Text = "Y";
			this.label4.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// trackOpacity
			// 
			this.trackOpacity.Location = new System.Drawing.Point(80, 209);
			this.trackOpacity.Maximum = 255;
			this.trackOpacity.Name = "trackOpacity";
			this.trackOpacity.Size = new System.Drawing.Size(233, 42);
			this.trackOpacity.TabIndex = 18;
			this.trackOpacity.TickStyle = System.Windows.Forms.TickStyle.TopLeft;
			this.trackOpacity.ValueChanged += new System.EventHandler(this.trackOpacity_ValueChanged);
			this.trackOpacity.Scroll += new System.EventHandler(this.trackOpacity_Scroll);
			// 
			// buttonPageProps
			// 
			this.buttonPageProps.Location = new System.Drawing.Point(74, 154);
			this.buttonPageProps.Name = "buttonPageProps";
			this.buttonPageProps.Size = new System.Drawing.Size(70, 23);
			this.buttonPageProps.TabIndex = 19;
			this.buttonPageProps.Text = "Details";
			this.buttonPageProps.Click += new System.EventHandler(this.buttonPageProps_Click);
			// 
			// lblOpacity
			// 
			this.lblOpacity.Location = new System.Drawing.Point(8, 222);
			this.lblOpacity.Name = "lblOpacity";
			this.lblOpacity.Size = new System.Drawing.Size(84, 23);
			this.lblOpacity.TabIndex = 17;
			this.lblOpacity.Text = "Opacity 100%";
			// 
			// previewBox
			// 
			this.previewBox.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.previewBox.Location = new System.Drawing.Point(8, 12);
			this.previewBox.Name = "previewBox";
			this.previewBox.Size = new System.Drawing.Size(136, 136);
			this.previewBox.SizeMode = System.Windows.Forms.PictureBoxSizeMode.CenterImage;
			this.previewBox.TabIndex = 20;
			this.previewBox.TabStop = false;
			// 
			// label2
			// 
			this.label2.AutoSize = true;
			this.label2.Location = new System.Drawing.Point(158, 12);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(35, 13);
			this.label2.TabIndex = 21;
			this.label2.Text = "Name";
			// 
			// txtName
			// 
			this.txtName.Font = new System.Drawing.Font("Arial Unicode MS", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
			this.txtName.Location = new System.Drawing.Point(161, 28);
			this.txtName.Name = "txtName";
			this.txtName.Size = new System.Drawing.Size(147, 22);
			this.txtName.TabIndex = 22;
			// 
			// LayerPropertiesBox
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(324, 297);
			this.Controls.Add(this.txtName);
			this.Controls.Add(this.label2);
			this.Controls.Add(this.previewBox);
			this.Controls.Add(this.trackOpacity);
			this.Controls.Add(this.buttonPageProps);
			this.Controls.Add(this.lblOpacity);
			this.Controls.Add(this.groupBox2);
			this.Controls.Add(this.button2);
			this.Controls.Add(this.buttonOK);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.Name = "LayerPropertiesBox";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Layer Properties";
			this.groupBox2.ResumeLayout(false);
			this.groupBox2.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.trackOpacity)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.previewBox)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion

		private void buttonOK_Click(object sender, System.EventArgs e)
		{
			// Runs only when OK is clicked; the Cancel button has no handler, so nothing is
			// written back.
			if( m_imgLayer is ImGearImageLayer )
			{
				ImGearImageLayer imageLayer = (ImGearImageLayer)m_imgLayer;
				ImGearPoint imageLocation = new ImGearPoint();
				// Left
				if (textLeft.Text != "")
				{				
					// Non-numeric text keeps the dialog open. The location is assigned only after
					// both values parse, so a bad entry leaves the layer unchanged. Empty text
					// means 0.
					int x;
					if (!int.TryParse(textLeft.Text, out x))
					{
						MessageBox.Show(this, "X must be a whole number.", this.Text);
						this.DialogResult = DialogResult.None;
						return;
					}
					imageLocation.X = x;
				}
				else
				{
					imageLocation.X = 0;
				}
				// Top
				if (textTop.Text != "")
				{				
					int y;
					if (!int.TryParse(textTop.Text, out y))
					{
						MessageBox.Show(this, "Y must be a whole number.", this.Text);
						this.DialogResult = DialogResult.None;
						return;
					}
					imageLocation.Y = y;
				}
				else
				{
					imageLocation.Y = 0;
				}
				imageLayer.Location = imageLocation;
				// Track bar values from 0 to 255 pass through the byte cast unchanged.
				imageLayer.Opacity = (int)(byte)trackOpacity.Value;
			
			}
			// The name is written for every layer type, but only when no coordinate was rejected
			// above.
			m_imgLayer.Name = txtName.Text;
		}

		private void trackOpacity_Scroll(object sender, System.EventArgs e)
		{
			
		}

		private void trackOpacity_ValueChanged(object sender, System.EventArgs e)
		{
			// This uses the same integer formula as the constructor; for example, 255 gives 100%
			// and 1 gives 0%.
			int percentage = this.trackOpacity.Value*100/255;
			this.lblOpacity.Text = "Opacity " + percentage.ToString() + "%";

		}

		private static bool ParseNumber(string text, int minValue, int maxValue, out int value)
		{
			value = int.Parse(text, System.Globalization.NumberStyles.Integer);
			value = Math.Max(minValue, Math.Min(maxValue, value));
			return true;
		}

		private void buttonPageProps_Click(object sender, System.EventArgs e)
		{
			if( m_imgLayer is ImGearImageLayer )
			{
				ImGearImageLayer imageLayer = (ImGearImageLayer)m_imgLayer;
				// Shows page details for the layer's image. The button is disabled for other layer
				// types, and the type check repeats that guard.
				ImGearWinForms.ShowPageInfo( this, imageLayer.Image );
			}
		}

	}
}
