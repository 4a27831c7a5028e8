/*
 * Shows a color book's title, prefix, postfix and description, with its colors in an owner-drawn
 * list. The constructor adds each color's name in enumeration order, and DrawItem looks up the
 * color by that same index, turning its pixel into an RGB Color for the row's fill. Only
 * DeviceRGB, CIE Lab and CMYK pixels are converted; any other color space is drawn black. Each
 * row's text is black or white depending on how bright the fill is.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

using ImageGear.Core;

namespace ImageGear.Windows.Forms
{
	/// <summary>
	/// Summary description for ColorBookProperties.
	/// </summary>
	public class ImGearColorBookProperties : System.Windows.Forms.Form
	{
		private System.Windows.Forms.ListBox listBox1;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Label label4;
		private System.Windows.Forms.Label label6;
		private System.Windows.Forms.Label label8;
		private System.Windows.Forms.Label labelTitle;
		private System.Windows.Forms.Label labelPrefix;
		private System.Windows.Forms.Label labelPostfix;
		private System.Windows.Forms.Label labelDescription;
        private System.Windows.Forms.Button buttonOK;

		private ImGearColorBook m_ColorBook;

		public ImGearColorBookProperties(ImGearColorBook colorBook)
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
			
			// The color book must be non-null, because each label reads its properties directly.
			m_ColorBook = colorBook;
			labelTitle.Text = m_ColorBook.Title;
			labelPostfix.Text = m_ColorBook.Postfix;
			labelPrefix.Text = m_ColorBook.Prefix;
			labelDescription.Text = m_ColorBook.Description;

			// The list holds names only, so DrawItem relies on Colors[index] being in the same
			// order as this enumeration.
			foreach (ImGearColorBookColor clr in m_ColorBook)
			{
				listBox1.Items.Add(clr.Name);
			}
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if ( disposing )
			{
				if (components != null) 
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
            this.listBox1 = new System.Windows.Forms.ListBox();
            this.label1 = new System.Windows.Forms.Label();
            this.labelTitle = new System.Windows.Forms.Label();
            this.labelPrefix = new System.Windows.Forms.Label();
            this.label4 = new System.Windows.Forms.Label();
            this.labelPostfix = new System.Windows.Forms.Label();
            this.label6 = new System.Windows.Forms.Label();
            this.labelDescription = new System.Windows.Forms.Label();
            this.label8 = new System.Windows.Forms.Label();
            this.buttonOK = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // listBox1
            // 
            this.listBox1.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawFixed;
            this.listBox1.Location = new System.Drawing.Point(12, 208);
            this.listBox1.Name = "listBox1";
            this.listBox1.Size = new System.Drawing.Size(349, 134);
            this.listBox1.TabIndex = 0;
            this.listBox1.DrawItem += new System.Windows.Forms.DrawItemEventHandler(this.listBox1_DrawItem);
            // 
            // label1
            // 
            this.label1.Location = new System.Drawing.Point(16, 16);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(100, 23);
            this.label1.TabIndex = 1;
            this.label1.Text = "Title";
            // 
            // labelTitle
            // 
            this.labelTitle.Location = new System.Drawing.Point(89, 16);
            this.labelTitle.Name = "labelTitle";
            this.labelTitle.Size = new System.Drawing.Size(272, 48);
            this.labelTitle.TabIndex = 2;
            this.labelTitle.Text = "label2";
            // 
            // labelPrefix
            // 
            this.labelPrefix.Location = new System.Drawing.Point(89, 72);
            this.labelPrefix.Name = "labelPrefix";
            this.labelPrefix.Size = new System.Drawing.Size(272, 32);
            this.labelPrefix.TabIndex = 4;
            this.labelPrefix.Text = "label3";
            // 
            // label4
            // 
            this.label4.Location = new System.Drawing.Point(16, 72);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(100, 23);
            this.label4.TabIndex = 3;
            this.label4.Text = "Prefix";
            // 
            // labelPostfix
            // 
            this.labelPostfix.Location = new System.Drawing.Point(89, 112);
            this.labelPostfix.Name = "labelPostfix";
            this.labelPostfix.Size = new System.Drawing.Size(272, 32);
            this.labelPostfix.TabIndex = 6;
            this.labelPostfix.Text = "label5";
            // 
            // label6
            // 
            this.label6.Location = new System.Drawing.Point(16, 112);
            this.label6.Name = "label6";
            this.label6.Size = new System.Drawing.Size(100, 23);
            this.label6.TabIndex = 5;
            this.label6.Text = "Postfix";
            // 
            // labelDescription
            // 
            this.labelDescription.Location = new System.Drawing.Point(89, 152);
            this.labelDescription.Name = "labelDescription";
            this.labelDescription.Size = new System.Drawing.Size(272, 48);
            this.labelDescription.TabIndex = 8;
            this.labelDescription.Text = "label7";
            // 
            // label8
            // 
            this.label8.Location = new System.Drawing.Point(16, 152);
            this.label8.Name = "label8";
            this.label8.Size = new System.Drawing.Size(100, 23);
            this.label8.TabIndex = 7;
            this.label8.Text = "Description";
            // 
            // buttonOK
            // 
            this.buttonOK.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.buttonOK.Location = new System.Drawing.Point(149, 358);
            this.buttonOK.Name = "buttonOK";
            this.buttonOK.Size = new System.Drawing.Size(75, 23);
            this.buttonOK.TabIndex = 9;
            this.buttonOK.Text = "OK";
            // 
            // ImGearColorBookProperties
            // 
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.ClientSize = new System.Drawing.Size(373, 393);
            this.Controls.Add(this.buttonOK);
            this.Controls.Add(this.labelDescription);
            this.Controls.Add(this.label8);
            this.Controls.Add(this.labelPostfix);
            this.Controls.Add(this.label6);
            this.Controls.Add(this.labelPrefix);
            this.Controls.Add(this.label4);
            this.Controls.Add(this.labelTitle);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.listBox1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.Name = "ImGearColorBookProperties";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Color Book Properties";
            this.ResumeLayout(false);

		}
		#endregion

		private void listBox1_DrawItem(object sender, System.Windows.Forms.DrawItemEventArgs e)
		{
			e.DrawBackground();

			int index = e.Index;
			// An index of -1 occurs when an empty list is drawn, and then only the background is
			// painted.
			if (index < 0)
				return;
			ImGearPixel imPixel = m_ColorBook.Colors[index].GetColorValueCopy();
			ImGearColorSpace colorSpace = m_ColorBook.Colors[index].ColorSpace;
			Color color = GetRGBColor(imPixel, colorSpace);


			//Draw the item background
			SolidBrush b = new SolidBrush(GetRGBColor(imPixel, colorSpace));
			// Filling the whole item bounds covers the selection highlight that DrawBackground
			// drew.
			e.Graphics.FillRectangle(b, e.Bounds);

			Pen pen = Pens.Black;
			e.Graphics.DrawRectangle(pen, e.Bounds);

			Brush stringcolor;
			// 765 is the sum 3 × 255, so the cutoff is 382. A fill of (200,200,0) sums to 400 and
			// gets black text, while (100,100,100) sums to 300 and gets white text.
			if (765 - 383 < (color.R + color.G + color.B))
				stringcolor = Brushes.Black;
			else
				stringcolor = Brushes.White;
		
			
			//Draw the text of the item
			string text = listBox1.Items[index].ToString();
			
			int X_Offset = (int)e.Graphics.MeasureString(text, listBox1.Font).Width;

			// The text is centered by shifting the left edge by half the spare width. For example,
			// bounds 345 wide and text 100 wide give an offset of 122.
			Rectangle r = new Rectangle(e.Bounds.X + ((e.Bounds.Width - X_Offset)/2), e.Bounds.Y,
				e.Bounds.Width, e.Bounds.Height);

			e.Graphics.DrawString(text, e.Font, stringcolor, r, StringFormat.GenericDefault);
			e.DrawFocusRectangle();
		}

		/// <summary>
		/// Any color space other than the three handled cases falls through and returns black.
		/// </summary>
		private Color GetRGBColor(ImGearPixel pixel, ImGearColorSpace colorSpace)
		{
			Color color = Color.Black;

			switch ((ImGearColorSpaceIDs)colorSpace.Value)
			{
				case ImGearColorSpaceIDs.DeviceRGB:
					color = Color.FromArgb(pixel[0], pixel[1], pixel[2]);
					break;

				case ImGearColorSpaceIDs.CIE_Lab:
					color = LabToRGB(pixel);
					break;

				case ImGearColorSpaceIDs.DeviceCMYK:
					color = CMYKToRGB(pixel);
					break;

			}

			return color;
		}

		/// <summary>
		/// At or below the 0.2069 cutoff the value takes the linear branch; above it, the value is
		/// cubed.
		/// </summary>
		private static double Value(double color)
		{
			if (color <= 0.206893034423)
				return (color - (4.0 / 29.0))/ 7.787;
			else
				return(color * color * color);
		}

		/// <summary>
		/// The value is clamped to 0 to 255 and then truncated, so 300.2 becomes 255, -4 becomes 0
		/// and 127.9 becomes 127.
		/// </summary>
		protected byte Enclose(double value)
		{
				return ((byte)(System.Math.Max(0.0, System.Math.Min(255.0, value))));
		}

		private Color LabToRGB(ImGearPixel pixel)
		{
            // L is scaled from 0–255 to 0–100, and a and b are centred on 128. A pixel value of
            // 128 gives 0, 255 gives about 127.5, and 0 gives about -128.5.
            double L = (100.0 * System.Convert.ToDouble(pixel[0]) / 255.0);
            double a = System.Convert.ToDouble(pixel[1] - 128) * 256.0 / 255.0;
            double b = System.Convert.ToDouble(pixel[2] - 128) * 256.0 / 255.0;

            // Take white: L=100 and a=b=0 give temp=1, so yr=1, xr=0.951 and zr=1.089. The matrix
            // then gives R, G and B of about 1.0, which becomes 255.
            double temp = (L + 16.0) / 116.0;
            double yr = Value(temp);
            double xr = Value((a / 500.0) + temp) * 0.951;
            double zr = Value(temp - (b / 200.0)) * 1.089;

            double R = 3.063 * xr - 1.393 * yr - 0.476 * zr;
            double G = -0.969 * xr + 1.876 * yr + 0.042 * zr;
            double B = 0.068 * xr - 0.229 * yr + 1.069 * zr;

            // Adding 0.5 rounds to the nearest value before Enclose truncates.
            byte r = Enclose((255.0 * R) + 0.5);
            byte g = Enclose((255.0 * G) + 0.5);
            byte blue = Enclose((255.0 * B) + 0.5);

            return (System.Drawing.Color.FromArgb(r, g, blue));
		}

		private Color CMYKToRGB(ImGearPixel pixel)
		{
			// K is 255 minus the black channel, and each color is then K − c·K/255 using integer
			// division. Since c is at most 255, the subtraction never drops below zero. For
			// example, c=128 and k=128 give K=127 and 16256/255=63, so the channel is 64.
			uint K = (uint)(0xFF - pixel[3]);
			byte r = (Enclose(K - (((ulong)pixel[0] * K) / 0xFF)));
			byte g = (Enclose(K - (((ulong)pixel[1] * K) / 0xFF)));
			byte b = (Enclose(K - (((ulong)pixel[2] * K) / 0xFF)));
			return Color.FromArgb(r, g, b);
		}
	}
}
