/*
 * Lets the user pick a color for one extra channel and writes a new channel info object back into
 * the caller's array. The color is either a named spot color from the color book library or
 * component values in RGB, LAB or CMYK. The constructor fills the book list, then preselects the
 * controls from the existing channel. Control events keep the two panels' enabled state, the
 * component captions and a preview swatch in step. Previews go through DrawColorLabel and
 * GetRGBColor, and the owner-drawn color list uses the same conversion for each item. Saving
 * replaces the array element at the stored index, keeps the old opacity and, for mask channels,
 * the old mode, then redraws the page view.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using ImageGear.Core;

namespace ImageGear.Windows.Forms
{
	/// <summary>
	/// Extra channel color choice dialog
	/// </summary>
	public class ImGearExtraChannelColorChoice : Form
	{
		private RadioButton radioButtonColorbook;
		private RadioButton radioButtonColorspace;
		private ComboBox comboBoxColorspace;
		private ComboBox comboBoxColorbook;
		private TextBox textColorComponent1;
		private TextBox textColorComponent2;
		private TextBox textColorComponent3;
		private TextBox textColorComponent4;
		private Label labelColorComponent1;
		private Label labelColorComponent2;
		private Label labelColorComponent3;
		private Label labelColorComponent4;
		private ListBox listBoxColors;
		private Button buttonSave;
		private Button buttonCancel;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;
		/// <summary>
		/// The caller's own array: buttonSave_Click replaces the element at m_ChannelNumber in
		/// place, so the caller sees the new channel info object after saving.
		/// </summary>
		private ImGearExtraChannelInfo[] m_ChannelsInfo;
		/// <summary>
		/// Index into m_ChannelsInfo of the channel being edited; the constructor reads that
		/// element before storing it, so an out-of-range index throws there.
		/// </summary>
		private int m_ChannelNumber;
		private Label labelColor;
		private GroupBox groupBox1;
		private GroupBox groupBox2;
		private GroupBox groupBox3;
		/// <summary>
		/// May be null; buttonSave_Click only calls Update when it is set.
		/// </summary>
		private ImGearPageView m_PageView;

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="pageView">Page view object</param>
		/// <param name="channelsInfo">Array of ImGearExtraChannelInfo class objects</param>
		/// <param name="channelNumber">Number of extra channel</param>
		public ImGearExtraChannelColorChoice(ImGearPageView pageView, ImGearExtraChannelInfo[] channelsInfo, int channelNumber)
		{
			// The controls and the book list must exist before any selection below, because
			// setting Checked, Text or SelectedIndex raises the handlers that read them.
			InitializeComponent();
			LoadColorBooksList();
			ImGearExtraChannelInfo channel = channelsInfo[channelNumber];
			m_PageView = pageView;
			m_ChannelsInfo = channelsInfo;
			m_ChannelNumber = channelNumber;
			// Spot channels start on the color book panel; color channels start on the colorspace
			// panel. Any other channel type leaves both radio buttons unchecked and the panels as
			// the designer left them.
			if (channel is ImGearSpotChannelInfo) // Initialization of the form is for channel with the spot color
			{
				radioButtonColorbook.Checked = true;
				EnableColorbook(true);
				EnableColorspace(false);
				ImGearSpotColorVendorID vendorId = (channel as ImGearSpotChannelInfo).VendorID;
				Int64 colorId = (channel as ImGearSpotChannelInfo).ColorID;
				ImGearColorBook book = ImGearColorBooks.Get(vendorId);
				ImGearColorBookColor color = null;
				// If the channel's vendor has no book, its synonyms are tried in order and the
				// first vendor that has a book is used, together with that book's color for the
				// same ID.
				if (book == null) 
				{
					ImGearSpotColorVendorID[] synonyms = ImGearColorBooks.GetSynonyms(vendorId);
					foreach (ImGearSpotColorVendorID currentSynonym in synonyms)
					{
						book = ImGearColorBooks.Get(currentSynonym);
						if (book != null)
						{
							color = (ImGearColorBookColor)book.Get(colorId);
							break;
						}
					}
				}
				else
				{
					color = (ImGearColorBookColor)book.Get(colorId);
				}
				// Assigning Text selects the book item with that title, which raises
				// comboBoxColorbook_SelectedIndexChanged and refills listBoxColors before the
				// color name is matched below. Without a book, the first book is used instead.
				if (book != null)			
					comboBoxColorbook.Text = book.Title;
				else
				{
					if (comboBoxColorbook.Items.Count > 0)
						comboBoxColorbook.SelectedIndex = 0;
				}

				if (color != null)			
					listBoxColors.Text = color.Name;
				else
				{
					if (listBoxColors.Items.Count > 0)
						listBoxColors.SelectedIndex = 0;
				}
				// The colorspace panel gets a default selection too, so switching the radio button
				// later shows RGB captions instead of an empty combo.
				if (comboBoxColorspace.Items.Count > 0)  
					comboBoxColorspace.SelectedIndex = 0;
			}
			else if (channel is ImGearColorChannelInfo)  // Initialization of the form is for extra channel with colorspace value
			{
				radioButtonColorspace.Checked = true;
				EnableColorbook(false);
				EnableColorspace(true);
				// The indices 0, 1 and 2 follow the item order "RGB", "LAB", "CMYK" set in
				// InitializeComponent; any other colorspace leaves the combo unselected.
				switch(((ImGearColorChannelInfo)channel).ColorSpace.Value)
				{
					case ImGearColorSpaceIDs.RGB:
						comboBoxColorspace.SelectedIndex = 0;
						break;
					case ImGearColorSpaceIDs.LAB:
						comboBoxColorspace.SelectedIndex = 1;
						break;
					case ImGearColorSpaceIDs.CMYK:
						comboBoxColorspace.SelectedIndex = 2;
						break;
				}
				// An 8-bit copy is used because the text boxes edit values in 0..255. Each
				// assignment below raises TextChanged and refreshes the preview.
				ImGearPixel pixelValue = ((ImGearColorChannelInfo)channel).GetColorValueCopy8();
				textColorComponent1.Text = pixelValue[0].ToString();
				textColorComponent2.Text = pixelValue[1].ToString();
				textColorComponent3.Text = pixelValue[2].ToString();
				// The fourth component is read only for CMYK, because RGB and LAB values carry
				// just three.
				if (comboBoxColorspace.Text == "CMYK")
				{
					textColorComponent4.Text = ((byte)pixelValue[3]).ToString();
				}
				// Preselects the first book so the color book panel is filled if the user switches
				// to it.
				if (comboBoxColorbook.Items.Count > 0)
					comboBoxColorbook.SelectedIndex = 0;
			}
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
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
			this.radioButtonColorbook = new System.Windows.Forms.RadioButton();
			this.radioButtonColorspace = new System.Windows.Forms.RadioButton();
			this.comboBoxColorspace = new System.Windows.Forms.ComboBox();
			this.comboBoxColorbook = new System.Windows.Forms.ComboBox();
			this.listBoxColors = new System.Windows.Forms.ListBox();
			this.textColorComponent1 = new System.Windows.Forms.TextBox();
			this.textColorComponent2 = new System.Windows.Forms.TextBox();
			this.textColorComponent3 = new System.Windows.Forms.TextBox();
			this.textColorComponent4 = new System.Windows.Forms.TextBox();
			this.labelColorComponent1 = new System.Windows.Forms.Label();
			this.labelColorComponent2 = new System.Windows.Forms.Label();
			this.labelColorComponent3 = new System.Windows.Forms.Label();
			this.labelColorComponent4 = new System.Windows.Forms.Label();
			this.buttonSave = new System.Windows.Forms.Button();
			this.buttonCancel = new System.Windows.Forms.Button();
			this.labelColor = new System.Windows.Forms.Label();
			this.groupBox1 = new System.Windows.Forms.GroupBox();
			this.groupBox2 = new System.Windows.Forms.GroupBox();
			this.groupBox3 = new System.Windows.Forms.GroupBox();
			this.groupBox1.SuspendLayout();
			this.groupBox2.SuspendLayout();
			this.groupBox3.SuspendLayout();
			this.SuspendLayout();
			// 
			// radioButtonColorbook
			// 
			this.radioButtonColorbook.Location = new System.Drawing.Point(12, 12);
			this.radioButtonColorbook.Name = "radioButtonColorbook";
			this.radioButtonColorbook.Size = new System.Drawing.Size(184, 24);
			this.radioButtonColorbook.TabIndex = 0;
			this.radioButtonColorbook.Text = "Color from color books";
			this.radioButtonColorbook.CheckedChanged += new System.EventHandler(this.radioButtonColorbook_CheckedChanged);
			// 
			// radioButtonColorspace
			// 
			this.radioButtonColorspace.Location = new System.Drawing.Point(270, 12);
			this.radioButtonColorspace.Name = "radioButtonColorspace";
			this.radioButtonColorspace.Size = new System.Drawing.Size(153, 24);
			this.radioButtonColorspace.TabIndex = 1;
			this.radioButtonColorspace.Text = "Color from colorspace";
			this.radioButtonColorspace.CheckedChanged += new System.EventHandler(this.radioButtonColorspace_CheckedChanged);
			// 
			// comboBoxColorspace
			// 
			this.comboBoxColorspace.Items.AddRange(new object[] {
			"RGB",
			"LAB",
			"CMYK"});
			this.comboBoxColorspace.Location = new System.Drawing.Point(6, 33);
			this.comboBoxColorspace.Name = "comboBoxColorspace";
			this.comboBoxColorspace.Size = new System.Drawing.Size(131, 21);
			this.comboBoxColorspace.TabIndex = 2;
			this.comboBoxColorspace.SelectedIndexChanged += new System.EventHandler(this.comboBoxColorspace_SelectedIndexChanged);
			this.comboBoxColorspace.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.comboBoxColorspace_KeyPress);
			this.comboBoxColorspace.TextChanged += new System.EventHandler(this.comboBoxColorspace_TextChanged);
			// 
			// comboBoxColorbook
			// 
			this.comboBoxColorbook.Location = new System.Drawing.Point(6, 17);
			this.comboBoxColorbook.Name = "comboBoxColorbook";
			this.comboBoxColorbook.Size = new System.Drawing.Size(226, 21);
			this.comboBoxColorbook.TabIndex = 3;
			this.comboBoxColorbook.SelectedIndexChanged += new System.EventHandler(this.comboBoxColorbook_SelectedIndexChanged);
			this.comboBoxColorbook.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.comboBoxColorbook_KeyPress);
			// 
			// listBoxColors
			// 
			this.listBoxColors.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawVariable;
			this.listBoxColors.Location = new System.Drawing.Point(6, 44);
			this.listBoxColors.Name = "listBoxColors";
			this.listBoxColors.Size = new System.Drawing.Size(226, 82);
			this.listBoxColors.TabIndex = 4;
			this.listBoxColors.DrawItem += new System.Windows.Forms.DrawItemEventHandler(this.listBoxColors_DrawItem);
			this.listBoxColors.SelectedIndexChanged += new System.EventHandler(this.listBoxColors_SelectedIndexChanged);
			// 
			// textColorComponent1
			// 
			this.textColorComponent1.Location = new System.Drawing.Point(6, 92);
			this.textColorComponent1.MaxLength = 3;
			this.textColorComponent1.Name = "textColorComponent1";
			this.textColorComponent1.Size = new System.Drawing.Size(30, 20);
			this.textColorComponent1.TabIndex = 5;
			this.textColorComponent1.Text = "0";
			this.textColorComponent1.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.textColorComponent1_KeyPress);
			this.textColorComponent1.TextChanged += new System.EventHandler(this.textColorComponent1_TextChanged);
			// 
			// textColorComponent2
			// 
			this.textColorComponent2.Location = new System.Drawing.Point(42, 92);
			this.textColorComponent2.Name = "textColorComponent2";
			this.textColorComponent2.Size = new System.Drawing.Size(30, 20);
			this.textColorComponent2.TabIndex = 6;
			this.textColorComponent2.Text = "0";
			this.textColorComponent2.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.textColorComponent2_KeyPress);
			this.textColorComponent2.TextChanged += new System.EventHandler(this.textColorComponent2_TextChanged);
			// 
			// textColorComponent3
			// 
			this.textColorComponent3.Location = new System.Drawing.Point(78, 92);
			this.textColorComponent3.Name = "textColorComponent3";
			this.textColorComponent3.Size = new System.Drawing.Size(30, 20);
			this.textColorComponent3.TabIndex = 7;
			this.textColorComponent3.Text = "0";
			this.textColorComponent3.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.textColorComponent3_KeyPress);
			this.textColorComponent3.TextChanged += new System.EventHandler(this.textColorComponent3_TextChanged);
			// 
			// textColorComponent4
			// 
			this.textColorComponent4.Location = new System.Drawing.Point(114, 92);
			this.textColorComponent4.Name = "textColorComponent4";
			this.textColorComponent4.Size = new System.Drawing.Size(30, 20);
			this.textColorComponent4.TabIndex = 8;
			this.textColorComponent4.Text = "0";
			this.textColorComponent4.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.textColorComponent4_KeyPress);
			this.textColorComponent4.TextChanged += new System.EventHandler(this.textColorComponent4_TextChanged);
			// 
			// labelColorComponent1
			// 
			this.labelColorComponent1.Location = new System.Drawing.Point(6, 66);
			this.labelColorComponent1.Name = "labelColorComponent1";
			this.labelColorComponent1.Size = new System.Drawing.Size(16, 23);
			this.labelColorComponent1.TabIndex = 9;
			this.labelColorComponent1.Text = "C";
			// 
			// labelColorComponent2
			// 
			this.labelColorComponent2.Location = new System.Drawing.Point(39, 66);
			this.labelColorComponent2.Name = "labelColorComponent2";
			this.labelColorComponent2.Size = new System.Drawing.Size(16, 23);
			this.labelColorComponent2.TabIndex = 10;
			this.labelColorComponent2.Text = "M";
			// 
			// labelColorComponent3
			// 
			this.labelColorComponent3.Location = new System.Drawing.Point(75, 66);
			this.labelColorComponent3.Name = "labelColorComponent3";
			this.labelColorComponent3.Size = new System.Drawing.Size(16, 23);
			this.labelColorComponent3.TabIndex = 11;
			this.labelColorComponent3.Text = "Y";
			// 
			// labelColorComponent4
			// 
			this.labelColorComponent4.Location = new System.Drawing.Point(111, 66);
			this.labelColorComponent4.Name = "labelColorComponent4";
			this.labelColorComponent4.Size = new System.Drawing.Size(16, 23);
			this.labelColorComponent4.TabIndex = 12;
			this.labelColorComponent4.Text = "K";
			// 
			// buttonSave
			// 
			this.buttonSave.Location = new System.Drawing.Point(94, 269);
			this.buttonSave.Name = "buttonSave";
			this.buttonSave.Size = new System.Drawing.Size(120, 23);
			this.buttonSave.TabIndex = 13;
			this.buttonSave.Text = "Update channel info";
			this.buttonSave.Click += new System.EventHandler(this.buttonSave_Click);
			// 
			// buttonCancel
			// 
			this.buttonCancel.Location = new System.Drawing.Point(220, 269);
			this.buttonCancel.Name = "buttonCancel";
			this.buttonCancel.Size = new System.Drawing.Size(120, 23);
			this.buttonCancel.TabIndex = 14;
			this.buttonCancel.Text = "Cancel";
			this.buttonCancel.Click += new System.EventHandler(this.buttonCancel_Click);
			// 
			// labelColor
			// 
			this.labelColor.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.labelColor.Location = new System.Drawing.Point(32, 24);
			this.labelColor.Name = "labelColor";
			this.labelColor.Size = new System.Drawing.Size(144, 23);
			this.labelColor.TabIndex = 15;
			// 
			// groupBox1
			// 
			this.groupBox1.Controls.Add(this.labelColor);
			this.groupBox1.Location = new System.Drawing.Point(113, 192);
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.Size = new System.Drawing.Size(208, 56);
			this.groupBox1.TabIndex = 16;
			this.groupBox1.TabStop = false;
			this.groupBox1.Text = "Current color";
			// 
			// groupBox2
			// 
			this.groupBox2.Controls.Add(this.listBoxColors);
			this.groupBox2.Controls.Add(this.comboBoxColorbook);
			this.groupBox2.Location = new System.Drawing.Point(12, 42);
			this.groupBox2.Name = "groupBox2";
			this.groupBox2.Size = new System.Drawing.Size(248, 132);
			this.groupBox2.TabIndex = 17;
			this.groupBox2.TabStop = false;
			// 
			// groupBox3
			// 
			this.groupBox3.Controls.Add(this.textColorComponent3);
			this.groupBox3.Controls.Add(this.comboBoxColorspace);
			this.groupBox3.Controls.Add(this.textColorComponent1);
			this.groupBox3.Controls.Add(this.textColorComponent2);
			this.groupBox3.Controls.Add(this.textColorComponent4);
			this.groupBox3.Controls.Add(this.labelColorComponent4);
			this.groupBox3.Controls.Add(this.labelColorComponent3);
			this.groupBox3.Controls.Add(this.labelColorComponent1);
			this.groupBox3.Controls.Add(this.labelColorComponent2);
			this.groupBox3.Location = new System.Drawing.Point(270, 42);
			this.groupBox3.Name = "groupBox3";
			this.groupBox3.Size = new System.Drawing.Size(152, 131);
			this.groupBox3.TabIndex = 18;
			this.groupBox3.TabStop = false;
			// 
			// ImGearExtraChannelColorChoice
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(435, 304);
			this.Controls.Add(this.groupBox3);
			this.Controls.Add(this.groupBox2);
			this.Controls.Add(this.groupBox1);
			this.Controls.Add(this.buttonCancel);
			this.Controls.Add(this.buttonSave);
			this.Controls.Add(this.radioButtonColorspace);
			this.Controls.Add(this.radioButtonColorbook);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.Name = "ImGearExtraChannelColorChoice";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Extra Channel Color Choice";
			this.TextChanged += new System.EventHandler(this.textColorComponent2_TextChanged);
			this.groupBox1.ResumeLayout(false);
			this.groupBox2.ResumeLayout(false);
			this.groupBox3.ResumeLayout(false);
			this.groupBox3.PerformLayout();
			this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// Colorspace change event handler 
		/// Current colorspace is chosen in the combo box
		/// </summary>
		private void comboBoxColorspace_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			// Chooses by the item text rather than the index, so it must match the strings in
			// comboBoxColorspace.Items exactly.
			switch ((comboBoxColorspace.Text))
			{
				case "RGB":
					SetRGBCaptions();
					break;
				case "LAB":
					SetLABCaptions();
					break;
				case "CMYK":
					SetCMYKCaptions();
					break;
			}
		}
		/// <summary>
		/// Sets RGB component captions
		/// </summary>
		private void SetRGBCaptions()
		{
			labelColorComponent1.Text = "R";
			labelColorComponent2.Text = "G";
			labelColorComponent3.Text = "B";
			// RGB and LAB hide the fourth box without clearing its text; DrawColorLabel and
			// buttonSave_Click read it only for CMYK.
			labelColorComponent4.Text = "";
			labelColorComponent4.Visible = false;
			textColorComponent4.Visible = false;		
		}
		/// <summary>
		/// Sets LAB captions
		/// </summary>
		private void SetLABCaptions()
		{
			labelColorComponent1.Text = "L";
			labelColorComponent2.Text = "A";
			labelColorComponent3.Text = "B";
			labelColorComponent4.Text = "";
			labelColorComponent4.Visible = false;
			textColorComponent4.Visible = false;
		}
		/// <summary>
		/// Sets CMYK captions
		/// </summary>
		private void SetCMYKCaptions()
		{
			labelColorComponent1.Text = "C";
			labelColorComponent2.Text = "M";
			labelColorComponent3.Text = "Y";
			labelColorComponent4.Text = "K";
			labelColorComponent4.Visible = true;
			textColorComponent4.Visible = true;
		}
		/// <summary>
		/// Enables/disables all elements of color book GUI.
		/// </summary>
		private void EnableColorbook(bool Enable)
		{
			comboBoxColorbook.Enabled = Enable;
			listBoxColors.Enabled = Enable;
		}
		/// <summary>
		/// Enables/disables all elements of colorspace GUI.
		/// </summary>
		private void EnableColorspace(bool Enable)
		{
			comboBoxColorspace.Enabled = Enable;
			textColorComponent1.Enabled = Enable;
			textColorComponent2.Enabled = Enable;
			textColorComponent3.Enabled = Enable;
			textColorComponent4.Enabled = Enable;
			labelColorComponent1.Enabled = Enable;
			labelColorComponent2.Enabled = Enable;
			labelColorComponent3.Enabled = Enable;
			labelColorComponent4.Enabled = Enable;
		}

		/// <summary>
		/// ColorBook/ColorSpace choosing event handler
		/// </summary>
		private void radioButtonColorbook_CheckedChanged(object sender, System.EventArgs e)
		{
			// Switching fires this handler and radioButtonColorspace_CheckedChanged, one for the
			// button being unchecked and one for the button being checked. Each sets both panels,
			// so the final state is the same whichever runs last.
			EnableColorbook(radioButtonColorbook.Checked);
			EnableColorspace(!radioButtonColorbook.Checked);
			DrawColorLabel();
		}
		/// <summary>
		/// ColorBook/ColorSpace choosing event handler
		/// </summary>
		private void radioButtonColorspace_CheckedChanged(object sender, System.EventArgs e)
		{
			EnableColorbook(!radioButtonColorspace.Checked);
			EnableColorspace(radioButtonColorspace.Checked);
			DrawColorLabel();
		}
		/// <summary>
		/// Loads all color books names into combo box
		/// </summary>
		private void LoadColorBooksList()
		{
			// Items are added in GetAllBooks order. The handlers later pass the combo's
			// SelectedIndex to ImGearColorBooks.GetByIndex, so this order must match that
			// indexing.
			ImGearColorBook[] colorBooks = ImGearColorBooks.GetAllBooks();
			comboBoxColorbook.Items.Clear();
			foreach (ImGearColorBook currentColorBook in colorBooks)
			{
                comboBoxColorbook.Items.Add((object)currentColorBook.Title);
			}
		}

		/// <summary>
		/// Color book choosing event handler
		/// </summary>
		private void comboBoxColorbook_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			// Runs when the constructor sets Text or SelectedIndex and when the user picks a book.
			// Selecting the first color below already raises listBoxColors_SelectedIndexChanged;
			// the last call also covers an empty book.
			ImGearColorBook ChosenColorbook = ImGearColorBooks.GetByIndex(comboBoxColorbook.SelectedIndex);
			
			// fill list box with colorbook's colors
			listBoxColors.Items.Clear();
			foreach (ImGearColorBookColor currentColor in ChosenColorbook)
			{
                listBoxColors.Items.Add((object)currentColor.Name);
			}
			if (listBoxColors.Items.Count > 0)
				listBoxColors.SelectedIndex = 0;
			DrawColorLabel();
		}

		/// <summary>
		/// Item drawing event handler
		/// Fills every list item with current color and draw name of colorbook's color
		/// </summary>
		private void listBoxColors_DrawItem(object sender, System.Windows.Forms.DrawItemEventArgs e)
		{
			// With DrawMode.OwnerDrawVariable the list paints each item here. e.Index is -1 when
			// there is no item to draw, so only the background is painted.
			e.DrawBackground(); 
			int VisibleItem = e.Index;
			if (VisibleItem < 0)
				return;
			// The item index is used directly as the index into the selected book's Colors,
			// because the list was filled from that book in the same order.
			ImGearPixel pixel = ImGearColorBooks.GetByIndex(comboBoxColorbook.SelectedIndex).Colors[VisibleItem].GetColorValueCopy();
			ImGearColorSpace colorSpace = ImGearColorBooks.GetByIndex(comboBoxColorbook.SelectedIndex).Colors[VisibleItem].ColorSpace;
			// convert color to RGB
			Color visibleItemMmRGBSpace = GetRGBColor(pixel, colorSpace);
			SolidBrush MyBrush = new SolidBrush(GetRGBColor(pixel, colorSpace));
			e.Graphics.FillRectangle(MyBrush, e.Bounds);
			
			Pen MyPen = Pens.Black;
			e.Graphics.DrawRectangle(MyPen, e.Bounds);
			
			Brush strBrush;
			// 382 is about half of the maximum sum 765, so light swatches get black text and dark
			// ones white. For example, (200, 200, 0) sums to 400 and gets black text.
			if (382 < visibleItemMmRGBSpace.R + visibleItemMmRGBSpace.G + visibleItemMmRGBSpace.B)
			{
				strBrush = Brushes.Black;
			}
			else
			{
				strBrush = Brushes.White;
			}

			string strText = listBoxColors.Items[VisibleItem].ToString();
			
			int colorNameWidth = (int)e.Graphics.MeasureString(strText, listBoxColors.Font).Width;

			// Centers the name horizontally by shifting X by half the spare width. With a bounds
			// width of 226 and text 100 wide, the text starts 63 pixels in.
			Rectangle colorNameRectangle = new Rectangle(
				e.Bounds.X + ((e.Bounds.Width - colorNameWidth)/2), 
				e.Bounds.Y, 
				e.Bounds.Width, 
				e.Bounds.Height);

			Font ColNameFont = null;
			ColNameFont = (Font)e.Font.Clone();
			e.Graphics.DrawString(strText, ColNameFont, strBrush, colorNameRectangle, StringFormat.GenericDefault);
			 
			e.DrawFocusRectangle();

		}
		
		/// <summary>
		/// Converts current color to RGB color space.
		/// </summary>
		/// <param name="pixel">Current ImGearPixel</param>
		/// <param name="colorSpace">Colorspace of current pixel</param>
		/// <returns>Current color converted to RGB color space.</returns>
		private Color GetRGBColor(ImGearPixel pixel, ImGearColorSpace colorSpace)
		{
			// Colorspaces other than RGB, LAB and CMYK fall through and are shown as black.
			Color color = Color.Black;
			switch (colorSpace.Value)
			{
				case ImGearColorSpaceIDs.RGB:
					color = Color.FromArgb(pixel[0],pixel[1],pixel[2]);
					break;
				case ImGearColorSpaceIDs.LAB:
					color = LabToRGB(pixel);
					break;
				case ImGearColorSpaceIDs.CMYK:
					color = CMYKToRGB(pixel);
					break;
			}
			return color;
		}
		
		/// <summary>
		/// Helper function which is used in LabToRGB function
		/// </summary>
		private static double Value(double color)
		{
			// Inverse of the CIE L*a*b* companding step: the cube above about 6/29, and the linear
			// segment with slope 7.787 and offset 16/116 below it.
			if (color > 0.206893034423)
				return color * color * color;
			return (color - 16.0 / 116.0)/ 7.787;
		}
		/// <summary>
		/// Helper function which is used in LabToRGB function
		/// </summary>
		protected byte Enclose(double value)
		{
			// Clamps to 0..255 before the cast so out-of-gamut results saturate instead of
			// wrapping.
			return (byte)Math.Max(0.0, Math.Min(255.0, value));
		}
		/// <summary>
		/// LAB -> RGB color space conversion function
		/// </summary>
		/// <param name="pixel">Current color in LAB color space</param>
		/// <returns>Current color in RGB color space</returns>
		private Color LabToRGB(ImGearPixel pixel)
		{
			// Maps 8-bit storage to Lab units: L from 0..255 to 0..100, and a and b by removing
			// the 128 offset and scaling by 256/255.
			double L = 100.0*pixel[0]/255;
			double A = ((pixel[1]-128)*256)/255.0;
			double B = ((pixel[2]-128)*256)/255.0;
			// Worked example: (255, 128, 128) gives L = 100 and A = B = 0, so cy = 1 and fy = 1,
			// fx = 0.951 and fz = 1.089. The matrix then gives qR ≈ 1.0015, qG ≈ 1.0002 and qB ≈
			// 0.9998, which clamp and round to white (255, 255, 255).
			double cy = (L + 16.0) / 116.0;
			double fy = Value(cy);
			double fx = Value(cy + (A / 500.0)) * 0.951;
			double fz = Value(cy - (B / 200.0)) * 1.089;
			double qR =  3.063 * fx - 1.393 * fy - 0.476 * fz;
			double qG = -0.969 * fx + 1.876 * fy + 0.042 * fz;
			double qB =  0.068 * fx - 0.229 * fy + 1.069 * fz;
			// Adding 0.5 rounds to the nearest value, because the byte cast in Enclose truncates.
			byte r = Enclose(255d * qR + 0.5);
			byte g = Enclose(255d * qG + 0.5);
			byte b = Enclose(255d * qB + 0.5);
			return  Color.FromArgb((int)r,(int)g,(int)b);
		}
		/// <summary>
		/// CMYK -> RGB color space conversion function
		/// </summary>
		/// <param name="pixel">Current color in CMYK color space</param>
		/// <returns>Current color in RGB color space</returns>
		private Color CMYKToRGB(ImGearPixel pixel)
		{
			// k is the brightness left after black; each of C, M and Y then removes its share of
			// k. For example, C = 128 and K = 51 give k = 204, and red ≈ 204 − 128·204/255 ≈ 102.
			uint k  = (uint)(255-pixel[3]);
			byte r = Enclose(k - pixel[0]*k/255);
			byte g = Enclose(k - pixel[1]*k/255);
			byte b = Enclose(k - pixel[2]*k/255);
			return  Color.FromArgb((int)r,(int)g,(int)b);
		}
		
		/// <summary>
		///  Cancel button event handler
		/// </summary>
		private void buttonCancel_Click(object sender, System.EventArgs e)
		{
			// Closes the dialog without touching m_ChannelsInfo.
			Close();
		}

		/// <summary>
		/// Save button event handler
		/// Changes extra channel and update channels list
		/// </summary>
		private void buttonSave_Click(object sender, System.EventArgs e)
		{
			ImGearExtraChannelInfo currentChannel = null;
			short chOpacity = 0;
			// Opacity is copied from the old channel so that changing the color does not reset it;
			// any other channel type gives 0.
			if(m_ChannelsInfo[m_ChannelNumber] is ImGearColorChannelInfo)
			{
				chOpacity = (short)((m_ChannelsInfo[m_ChannelNumber] as ImGearColorChannelInfo).Opacity);
			} else if (m_ChannelsInfo[m_ChannelNumber] is ImGearSpotChannelInfo)
			{
				chOpacity = (short)((m_ChannelsInfo[m_ChannelNumber] as ImGearSpotChannelInfo).Opacity);
			}
			if (radioButtonColorbook.Checked) // If colorbook is chosen for channel
			{
				int colorbookIndex = comboBoxColorbook.SelectedIndex;
				int colorIndex = listBoxColors.SelectedIndex;
				// SelectedIndex is -1 when no book or no color is selected; the message is shown
				// and nothing is changed.
				if (colorbookIndex == -1 || colorIndex == -1)
				{
					System.Windows.Forms.MessageBox.Show("Incorrect spot color is chosen.");
					return;
				}
				ImGearSpotColorVendorID vendorId = ImGearColorBooks.GetByIndex(colorbookIndex).VendorID;
				Int64 colorId = ImGearColorBooks.GetByIndex(colorbookIndex).Colors[colorIndex].ID;
				// A mask channel stays a mask channel and keeps its mode, but becomes a spot mask.
				// A plain channel becomes a plain spot channel.
				if (m_ChannelsInfo[m_ChannelNumber] is ImGearMaskColorChannelInfo || 
					m_ChannelsInfo[m_ChannelNumber] is ImGearMaskSpotChannelInfo)
				{ // Old mask info is just updated
					ImGearMaskChannelModes mode = 0;
					if (m_ChannelsInfo[m_ChannelNumber] is ImGearMaskColorChannelInfo)
					{
						mode = (m_ChannelsInfo[m_ChannelNumber] as ImGearMaskColorChannelInfo).Mode;
					}
					if (m_ChannelsInfo[m_ChannelNumber] is ImGearMaskSpotChannelInfo)
					{
						mode = (m_ChannelsInfo[m_ChannelNumber] as ImGearMaskSpotChannelInfo).Mode;
					}
					currentChannel = new ImGearMaskSpotChannelInfo(mode, vendorId, colorId);
					(currentChannel as ImGearMaskSpotChannelInfo as ImGearSpotChannelInfo).Opacity = chOpacity;
					
				}
				else // Channel is not mask - just create new one
				{
					currentChannel = new ImGearSpotChannelInfo(vendorId, colorId);
					(currentChannel as ImGearSpotChannelInfo).Opacity = chOpacity;
				}
				// A spot channel takes the book color's name; the colorspace branch below keeps
				// the old channel's name instead.
				currentChannel.Name = ImGearColorBooks.GetByIndex(colorbookIndex).Colors[colorIndex].Name;
			}
			else // If colorspace is chosen for channel
			{
				int countOfComponents = 3;
				// With no colorspace selected, this placeholder is used with three components.
				ImGearColorSpaceIDs colorSpaceValue = ImGearColorSpaceIDs.COLORSPACE_GRAY_UNCAL;
				switch (comboBoxColorspace.SelectedIndex)
				{
					case 0: colorSpaceValue = ImGearColorSpaceIDs.RGB;
						break;
					case 1: colorSpaceValue = ImGearColorSpaceIDs.LAB;
						break;
					case 2: colorSpaceValue = ImGearColorSpaceIDs.CMYK;
						countOfComponents = 4;
						break;
				}
				ImGearColorSpace colorSpace = new ImGearColorSpace(colorSpaceValue);
				ImGearPixel pixel = new ImGearPixel(countOfComponents,16);
				// Widens each 8-bit value to 16 bits: (v·65535 + 128)/255 equals v·257, so 255
				// becomes 65535 and 128 becomes 32896.
				pixel[0] = (ParseComponent(textColorComponent1.Text)*65535 + 128)/255;
				pixel[1] = (ParseComponent(textColorComponent2.Text)*65535 + 128)/255;
				pixel[2] = (ParseComponent(textColorComponent3.Text)*65535 + 128)/255;
				if (colorSpaceValue == ImGearColorSpaceIDs.CMYK)
				{
					pixel[3] = (ParseComponent(textColorComponent4.Text)*65535 + 128)/255;
				}
				if (m_ChannelsInfo[m_ChannelNumber] is ImGearMaskColorChannelInfo || 
					m_ChannelsInfo[m_ChannelNumber] is ImGearMaskSpotChannelInfo)
				{ // Old mask info is just updated
					ImGearMaskChannelModes mode = 0;
					if (m_ChannelsInfo[m_ChannelNumber] is ImGearMaskColorChannelInfo)
					{
						mode = (m_ChannelsInfo[m_ChannelNumber] as ImGearMaskColorChannelInfo).Mode;
					}
					if (m_ChannelsInfo[m_ChannelNumber] is ImGearMaskSpotChannelInfo)
					{
						mode = (m_ChannelsInfo[m_ChannelNumber] as ImGearMaskSpotChannelInfo).Mode;
					}
					currentChannel = new ImGearMaskColorChannelInfo(mode, colorSpace, pixel);
					(currentChannel as ImGearMaskColorChannelInfo as ImGearColorChannelInfo).Opacity = chOpacity;
				}
				else // Channel is not mask - just create new one
				{
					currentChannel = new ImGearColorChannelInfo(colorSpace, pixel);
					(currentChannel as ImGearColorChannelInfo).Opacity = chOpacity;
				}
				currentChannel.Name = m_ChannelsInfo[m_ChannelNumber].Name;
			}
			// Replaces the element in the shared array and redraws the view. The dialog stays
			// open, so the user can apply further changes.
			m_ChannelsInfo[m_ChannelNumber] = currentChannel;
			if (m_PageView != null)
				m_PageView.Update();
		}
		/// <summary>
		/// Parses an 8-bit color component, treating empty text as 0 and limiting it to 255
		/// </summary>
		private static int ParseComponent(string text)
		{
			int value;
			// TryParse leaves value at 0 on failure, so empty or non-numeric text counts as 0;
			// "300" is limited to 255.
			int.TryParse(text, out value);
			return Math.Max(0, Math.Min(255, value));
		}
		/// <summary>
		/// Draws color label with chosen color
		/// </summary>
		private void DrawColorLabel()
		{
			ImGearPixel pixel = null;
			ImGearColorSpace colorSpace;
			Color curentColorInRGB;
			if (radioButtonColorbook.Checked)
			{
				// With no color selected, for example an empty book, the swatch keeps its previous
				// color.
				int colorIndex = listBoxColors.SelectedIndex;
				if (colorIndex < 0)
				{
					return;
				}
				// listBoxColors is filled only from the selected book, so a valid color index
				// implies a valid book index here.
				pixel = ImGearColorBooks.GetByIndex(comboBoxColorbook.SelectedIndex).Colors[colorIndex].GetColorValueCopy();
				colorSpace = ImGearColorBooks.GetByIndex(comboBoxColorbook.SelectedIndex).Colors[colorIndex].ColorSpace;
			}
			else
			{
				ImGearColorSpaceIDs colorSpaceValue = ImGearColorSpaceIDs.COLORSPACE_GRAY_UNCAL;
				int countOfComponents = 3;
				switch (comboBoxColorspace.SelectedIndex)
				{
					case 0: colorSpaceValue = ImGearColorSpaceIDs.RGB;
						break;
					case 1: colorSpaceValue = ImGearColorSpaceIDs.LAB;
						break;
					case 2: colorSpaceValue = ImGearColorSpaceIDs.CMYK;
						countOfComponents = 4;
						break;
				}
				colorSpace = new ImGearColorSpace(colorSpaceValue);
				// Unlike buttonSave_Click, the preview builds an 8-bit pixel, so GetRGBColor
				// receives values in 0..255.
				pixel = new ImGearPixel(countOfComponents,8);
				pixel[0] = ParseComponent(textColorComponent1.Text);
				pixel[1] = ParseComponent(textColorComponent2.Text);
				pixel[2] = ParseComponent(textColorComponent3.Text);
				if (colorSpaceValue == ImGearColorSpaceIDs.CMYK)
				{
					pixel[3] = ParseComponent(textColorComponent4.Text);
				}
			}
			curentColorInRGB = GetRGBColor(pixel, colorSpace);
			labelColor.BackColor = curentColorInRGB;
		}
		/// <summary>
		/// Every change to the color list, the component boxes or the colorspace text refreshes the
		/// swatch through DrawColorLabel.
		/// </summary>
		private void listBoxColors_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			DrawColorLabel();
		}
		private void textColorComponent1_TextChanged(object sender, System.EventArgs e)
		{
			DrawColorLabel();
		}

		/// <summary>
		/// InitializeComponent also attaches this handler to the form's own TextChanged, so
		/// changing the dialog title redraws the swatch too.
		/// </summary>
		private void textColorComponent2_TextChanged(object sender, System.EventArgs e)
		{
			DrawColorLabel();
		}

		private void textColorComponent3_TextChanged(object sender, System.EventArgs e)
		{
			DrawColorLabel();
		}

		private void textColorComponent4_TextChanged(object sender, System.EventArgs e)
		{
			DrawColorLabel();
		}

		private void comboBoxColorspace_TextChanged(object sender, System.EventArgs e)
		{
			DrawColorLabel();
		}

		private void textColorComponent1_KeyPress(object sender, System.Windows.Forms.KeyPressEventArgs e)
		{
			CheckDigitKey(e);
		}
		/// <summary>
		/// Chek if enterd portions are correct character (digit)
		/// </summary>
		private void CheckDigitKey(System.Windows.Forms.KeyPressEventArgs e)
		{
			// Allows only the digits 0–9 and backspace (character 8); every other typed key is
			// dropped by setting Handled.
			if (('9' < e.KeyChar) || ('0' > e.KeyChar)) 
			{
				if (8 != e.KeyChar) 
				{ // BS
					e.Handled = true;
				}
			}
		}
		private void textColorComponent2_KeyPress(object sender, System.Windows.Forms.KeyPressEventArgs e)
		{
			CheckDigitKey(e);
		}

		private void textColorComponent3_KeyPress(object sender, System.Windows.Forms.KeyPressEventArgs e)
		{
			CheckDigitKey(e);
		}

		private void textColorComponent4_KeyPress(object sender, System.Windows.Forms.KeyPressEventArgs e)
		{
			CheckDigitKey(e);
		}
		/// <summary>
		/// Deny keys events
		/// </summary>
		private void comboBoxColorbook_KeyPress(object sender, System.Windows.Forms.KeyPressEventArgs e)
		{
			// Suppresses typing so the combo text can change only by choosing an item, which keeps
			// it equal to a listed book title.
			e.Handled = true;
		}
		/// <summary>
		/// Deny keys events
		/// </summary>
		private void comboBoxColorspace_KeyPress(object sender, System.Windows.Forms.KeyPressEventArgs e)
		{
			// Suppresses typing so the text always matches "RGB", "LAB" or "CMYK" as the handlers
			// expect.
			e.Handled = true;
		}
	}
}
