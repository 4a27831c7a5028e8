/*
 * A borderless form that works as a magnifier window in one of two modes. In pop-up mode it shows
 * its picture box, clips the form to an ellipse or a rectangle through Region, and outlines the
 * shape in black. Otherwise it hides the picture box, makes its back colour transparent and draws
 * a gold frame. The Region is built from the current Size, so callers must call UpdateShape again
 * after resizing. The ShapeType setter calls it only when the value changes, and the IsPopUp
 * setter does not call it at all.
 */
using System.Drawing;
using System.Drawing.Drawing2D;
using System.ComponentModel;
using System.Windows.Forms;

namespace ImageGear.Windows.Forms
{
	internal class MagnifierPopUp : System.Windows.Forms.Form
	{
		private System.ComponentModel.Container components = null;	// componets container

		private bool isPopUp				= true;					// is form's pop-up
		private ImGearMagnifierShapeType shapeType 
											= ImGearMagnifierShapeType.Ellipse;	// pop-up shape type

		public bool IsPopUp
		{
			get
			{
				return isPopUp;
			}
			set
			{
				isPopUp						= value;
				pictureBox.Visible			= isPopUp;
				// Outside pop-up mode, pixels in BackColor become see-through, so only the gold
				// frame from OnPaint stays visible. Color.Empty turns that keying off.
				TransparencyKey				= isPopUp ? Color.Empty : this.BackColor;
			}
		}

		public ImGearMagnifierShapeType ShapeType
		{
			get
			{
				return shapeType;
			}
			set
			{
				if (shapeType != value)
				{
					shapeType				 = value;
					UpdateShape();
				}
			}
		}

		public void UpdateShape()
		{
			GraphicsPath GP					= new GraphicsPath();
			// The ellipse is used only when the shape type is ellipse and the form is in pop-up
			// mode. Every other case gets a rectangle covering the whole form.
			if(shapeType == ImGearMagnifierShapeType.Ellipse && isPopUp)
			{
				GP.AddEllipse(0, 0, Size.Width, Size.Height);
			}
			else
			{
				GP.AddRectangle(new Rectangle(0, 0, Size.Width, Size.Height));
			}
			Region R						= new Region(GP);
			this.Region						= R;
		}

		#region constructor
		////////////////////////////////////////////////////////////////////////////////
		public MagnifierPopUp()
		{
			InitializeComponent();
		}
		////////////////////////////////////////////////////////////////////////////////
		#endregion //construcor

		////////////////////////////////////////////////////////////////////////////////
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
		////////////////////////////////////////////////////////////////////////////////

		////////////////////////////////////////////////////////////////////////////////
		private void InitializeComponent()
		{
			pictureBox						= new System.Windows.Forms.PictureBox();
			SuspendLayout();
			// 
			// pictureBox
			// 
			pictureBox.Anchor				= AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			pictureBox.Location				= new System.Drawing.Point(0, 0);
			pictureBox.Name					= "pictureBox";
			pictureBox.Size					= new System.Drawing.Size(56, 56);
			pictureBox.TabIndex				= 1;
			pictureBox.TabStop				= false;
			pictureBox.Visible				= false;
			pictureBox.Paint				+= new System.Windows.Forms.PaintEventHandler(pictureBox_Paint);
			// 
			// MagnifierPopUp
			// 
			AccessibleRole					= System.Windows.Forms.AccessibleRole.Window;
			AutoScaleBaseSize				= new System.Drawing.Size(6, 15);
			ClientSize						= new System.Drawing.Size(56, 56);
			Controls.Add(pictureBox);
			FormBorderStyle					= System.Windows.Forms.FormBorderStyle.None;
			Name							= "MagnifierPopUp";
			ShowInTaskbar					= false;
			Text							= "MagnifierPopUp";
			TransparencyKey					= System.Drawing.SystemColors.Control;
			ResumeLayout(false);
		}
		////////////////////////////////////////////////////////////////////////////////

		////////////////////////////////////////////////////////////////////////////////
		internal System.Windows.Forms.PictureBox pictureBox;
		////////////////////////////////////////////////////////////////////////////////
		
		////////////////////////////////////////////////////////////////////////////////
		protected override void OnPaint(PaintEventArgs e)
		{
			// The area test skips tiny forms: a 2x2 form has area 4 and gets no frame.
			if(!isPopUp && Width * Height > 4)
			{
				e.Graphics.DrawRectangle(Pens.Gold, 0, 0, Width - 1, Height - 1);
			}
			base.OnPaint (e);
		}
		////////////////////////////////////////////////////////////////////////////////

		////////////////////////////////////////////////////////////////////////////////
		private void pictureBox_Paint(object sender, PaintEventArgs e)
		{
			if(shapeType == ImGearMagnifierShapeType.Ellipse && isPopUp)
			{
				// The ellipse is drawn inset by one pixel so that its outline falls inside the
				// elliptical Region.
				e.Graphics.DrawEllipse(Pens.Black, 1, 1, Width - 2, Height - 2);
			}
			else
			{
				e.Graphics.DrawRectangle(Pens.Black, 0, 0, Width - 1, Height - 1);
			}
		}
		////////////////////////////////////////////////////////////////////////////////
	}
}
