using System;
using System.Drawing;
using System.Drawing.Imaging;

using ImageGear.Core;
using ImageGear.Display;

using ARTXML=ImageGear.ART.XML;
using WSXML=ImageGear.ART.WSXML;

namespace ImageGear.ART
{
	/// <summary>
	/// Annotation and Redaction Tools Button Mark
	/// </summary>
	public class ImGearARTButton : ImGearARTMark
	{
		/// <summary>
		/// If NORMAL, no mouse down inside the region; if PRESSED, 
		///  a mouse down inside the region.
		/// </summary>		
		public ImGearARTButtonState State;

		private ARTXML.ImGearARTButtonXML theOwner = A.F.CreateXMLbutton();
		internal ImGearARTButton(ARTXML.ImGearARTButtonXML theOwner)
			: base(ImGearARTMarkType.BUTTON)
		{
			this.theOwner = theOwner;
		}
		/// <summary>
		/// Builds the mark from an exchange XML annotation. Color (capital C) holds the fill and
		/// color (lower case) holds the text colour, matching TRANSLATE_TO.
		/// </summary>
		internal ImGearARTButton(ImGearARTMarkInfo annot) : base(ImGearARTMarkType.BUTTON)
		{
			this.theOwner.Bounds = A.F.CreateXMLRect(annot.rectangle);
			this.FillColor = annot.Color;
			this.TextColor =annot.NB;
			this.theOwner.Font = A.F.CreateXMLfont(annot);
			// The exchange format carries only a flag, not an opacity value, so any non-zero flag
			// maps to the fixed button opacity.
			if (annot.O!=0)
			{
				this.Opacity = WSXML.ImGearWSXMLannotation.ART_BUTTON_OPACITY;
			}
			foreach (WSXML.ImGearWSXMLdataholder holder in annot.dataHolders)
			{
				if (holder.data is WSXML.ImGearWSXMLbutton)
				{
					WSXML.ImGearWSXMLbutton button = (WSXML.ImGearWSXMLbutton)holder.data;
					this.Text = button.text;
				}
			}

		}
		/// <summary>
		/// Constructor, lists the properties with their default values. 
		/// </summary>
		/// <param name="rect">
		/// Bounding rectangle</param>
		/// <param name="text">
		/// The button text</param>

		public ImGearARTButton(IImGearRectangle rect,string text)
			: base(ImGearARTMarkType.BUTTON)
		{

			// Defaults to a mid-grey fill and black text; opacity and font keep whatever the new
			// owner object starts with.
			this.theOwner.Bounds = A.F.CreateXMLRect(rect);
			this.theOwner.FillColor = A.F.CreateXMLrgb((byte)127,(byte)127, (byte)127);
			this.theOwner.TextColor = A.F.CreateXMLrgb((byte)0,(byte)0, (byte)0);
			this.theOwner.Text = text;

		}
		/// <summary>
		/// Constructor, sets the ART mark to the properties given in the invocation.
		/// </summary>
		/// <param name="rect">
		/// Bounding rectangle</param>
		/// <param name="text">
		/// The button text</param>
		/// <param name="textColor">
		/// Text color</param>
		/// <param name="fillColor">
		/// Button color</param>
		/// <param name="opacity">
		/// The opacity value for the button</param>
		/// <param name="fontName">
		/// Font face name</param>
		/// <param name="fontSize">
		/// Size in points</param>
		/// <param name="fontStyle">
		/// Style bits for font</param>


		public ImGearARTButton(IImGearRectangle rect,
								  string text,
								  IImGearRGBQuad textColor,
								  IImGearRGBQuad fillColor,
								  int opacity,
								  string fontName,
								  float fontSize,
								  ImGearARTFontStyles fontStyle):
			base(ImGearARTMarkType.BUTTON)
		{
			// Unlike the short constructor, this goes through the property setters, so access is
			// demanded and change events fire during construction.
			this.theOwner.Bounds = A.F.CreateXMLRect(rect);
			this.theOwner.Text = text;
			this.TextColor = textColor;
			this.FillColor = fillColor;
			this.Opacity = opacity;
			this.FontName = fontName;
			this.FontSize = fontSize;
			this.FontStyleART = fontStyle;
		}//end of ImGearARTButton
	
		/// <summary>
		/// Determines whether the selection type of the mark. The selection type is either a rectangle or polygon and determines the number of selection points.
		/// </summary>
		public override ImGearARTSelectionType SelectionType
		{			
			get
			{
					this.DemandAccess(ImGearARTAccessRights.View);
					return ImGearARTSelectionType.Rectangle;
			}
		}
		/// <summary>
		///  The X coordinate of the bounding rectangle of the button mark.
		/// </summary>
		public Int32 X
		{			
			get
			{
					this.DemandAccess(ImGearARTAccessRights.View);
					return(this.theOwner.Bounds.X);
			}
				
			set
			{
					this.DemandAccess(ImGearARTAccessRights.Move);
					if (this.theOwner.Bounds.X!=value )
					{
						int oldValue = this.X;
						this.theOwner.Bounds.X = value;
						this.OnPropertyChanged("X", oldValue, value);
					}
				
			}						
		}
		/// <summary>
		///  The Y coordinate of the bounding rectangle of the button mark.
		/// </summary>
		public Int32 Y
		{			
			get
			{
					this.DemandAccess(ImGearARTAccessRights.View);
					return(this.theOwner.Bounds.Y);
			}
				
			set
			{
					this.DemandAccess(ImGearARTAccessRights.Move);
					if (this.theOwner.Bounds.Y!=value )
					{
						int oldValue = this.Y;
						this.theOwner.Bounds.Y = value;
						this.OnPropertyChanged("Y", oldValue, value);
					}
				
			}						
		}
		/// <summary>
		///  The width of the bounding rectangle of the button mark.
		/// </summary>
		public Int32 Width
		{			
			get
			{
					this.DemandAccess(ImGearARTAccessRights.View);
					return(this.theOwner.Bounds.Width);
			}
				
			set
			{
					this.DemandAccess(ImGearARTAccessRights.Resize);
					if (this.theOwner.Bounds.Width!=value )
					{
						int oldValue = this.Width;
						this.theOwner.Bounds.Width = value;
						this.OnPropertyChanged("Width", oldValue, value);
					}
				
			}						
		}
		/// <summary>
		///  The height of the bounding rectangle of the button mark.
		/// </summary>
		public Int32 Height
		{			
			get
			{
					this.DemandAccess(ImGearARTAccessRights.View);
					return(this.theOwner.Bounds.Height);
			}
				
			set
			{
					this.DemandAccess(ImGearARTAccessRights.Resize);
					if (this.theOwner.Bounds.Height!=value )
					{
						int oldValue = this.Height;
						this.theOwner.Bounds.Height = value;
						this.OnPropertyChanged("Height", oldValue, value);
					}
				
			}						
		}
		/// <summary>
		///  Whether the mark is visible.
		/// </summary>
		public override bool Visible
		{			
			get
			{
					this.DemandAccess(ImGearARTAccessRights.View);
					return(this.theOwner.Mark.Visible);
			}
				
			set
			{
					this.DemandAccess(ImGearARTAccessRights.Edit);
					if (this.theOwner.Mark.Visible!=value )
					{
						bool oldValue = this.Visible;
						this.theOwner.Mark.Visible = value;
						this.OnPropertyChanged("Visible", oldValue, value);
					}
				
			}						
		}
		/// <summary>
		///  Mark type of the current mark.
		/// </summary>
		public override ImGearARTMarkType Type
		{			
			get
			{
					this.DemandAccess(ImGearARTAccessRights.View);
					return(ImGearARTMarkType)(this.theOwner.Mark.Type);
			}
				
		}
		/// <summary>
		/// Gets the bounding rectangle defining the display-independent, current position of the button mark.
		/// </summary>
		public override ImGearRectangle Bounds
		{
			get
			{				
				this.DemandAccess(ImGearARTAccessRights.View);

				return new ImGearRectangle(X,Y,Width,Height);
			}
		}
		/// <summary>
		///  The button fill color.
		/// </summary>
		public IImGearRGBQuad FillColor
			{			
			get
			{
					this.DemandAccess(ImGearARTAccessRights.View);
					return(A.F.CreateColor(this.theOwner.FillColor));
			}
				
			set
			{
					this.DemandAccess(ImGearARTAccessRights.Edit);
					ARTXML.ImGearARTXMLrgb rgb  = A.F.CreateXMLrgb(value);
					// The values are cast to Object, so this compares references; a newly
					// converted rgb is unlikely to be the same instance, so the event fires even
					// when the colour has not changed.
					if ((Object)this.theOwner.FillColor!=(Object) rgb)
					{
						IImGearRGBQuad oldValue = this.FillColor;
						this.theOwner.FillColor = rgb;
						this.OnPropertyChanged("FillColor", oldValue, value);
					}
				
			}						
		}
		/// <summary>
		///  The button text color.
		/// </summary>
		public IImGearRGBQuad TextColor
		{			
			get
			{
					this.DemandAccess(ImGearARTAccessRights.View);
					return(A.F.CreateColor(this.theOwner.TextColor));
			}
				
			set
			{
					this.DemandAccess(ImGearARTAccessRights.Edit);
					ARTXML.ImGearARTXMLrgb rgb  = A.F.CreateXMLrgb(value);
					if ((Object)this.theOwner.TextColor!=(Object) rgb)
					{
						IImGearRGBQuad oldValue = this.TextColor;
						this.theOwner.TextColor = rgb;
						this.OnPropertyChanged("TextColor", oldValue, value);
					}
				
			}						
		}
		/// <summary>
		/// The button text.
		/// </summary>
		public string Text
		{			
			get
			{
					this.DemandAccess(ImGearARTAccessRights.View);
					return(this.theOwner.Text);
			}
				
			set
			{
					this.DemandAccess(ImGearARTAccessRights.Edit);
					if (this.theOwner.Text!=value )
					{
						string oldValue = this.Text;
						this.theOwner.Text = value;
						this.OnPropertyChanged("Text", oldValue, value);
					}
				
			}						
		}
		/// <summary>
		///  The font name.
		/// </summary>
		public string FontName
		{			
			get
			{
					this.DemandAccess(ImGearARTAccessRights.View);
					return(this.theOwner.Font.Name);
			}
				
			set
			{
					this.DemandAccess(ImGearARTAccessRights.Edit);
					if (this.theOwner.Font.Name!=value )
					{
						string oldValue = this.FontName;
						this.theOwner.Font.Name = value;
						this.OnPropertyChanged("FontName", oldValue, value);
					}
				
			}						
		}
		/// <summary>
		///  The font size in points.
		/// </summary>
		public float FontSize
		{			
			get
			{
					this.DemandAccess(ImGearARTAccessRights.View);
					return(this.theOwner.Font.Size);
			}
				
			set
			{
					this.DemandAccess(ImGearARTAccessRights.Edit);
					if (this.theOwner.Font.Size!=value )
					{
						float oldValue = this.FontSize;
						this.theOwner.Font.Size = value;
						this.OnPropertyChanged("FontSize", oldValue, value);
					}
				
			}						
		}
		/// <summary>
		///  The font style attributes.
		/// </summary>
		public ImGearARTFontStyles FontStyleART
		{			
			get
			{
					this.DemandAccess(ImGearARTAccessRights.View);
					return(ImGearARTFontStyles)(this.theOwner.Font.Style);
			}
				
			set
			{
					this.DemandAccess(ImGearARTAccessRights.Edit);
					// The style is stored as an int; comparing after the cast keeps the flag
					// combination intact.
					if (this.theOwner.Font.Style!=(int)value )
					{
						ImGearARTFontStyles oldValue = this.FontStyleART;
						this.theOwner.Font.Style = (int)value;
						this.OnPropertyChanged("FontStyleART", oldValue, value);
					}
				
			}						
		}
		/// <summary>
		///  If true, PowerPoint mode is disabled for the button font.
		/// </summary>
		public bool FontDisablePPM
		{			
			get
			{
					this.DemandAccess(ImGearARTAccessRights.View);
					return(this.theOwner.Font.DisablePPM);
			}
				
			set
			{
					this.DemandAccess(ImGearARTAccessRights.Edit);
					if (this.theOwner.Font.DisablePPM!=value )
					{
						bool oldValue = this.FontDisablePPM;
						this.theOwner.Font.DisablePPM = value;
						this.OnPropertyChanged("FontDisablePPM", oldValue, value);
					}
				
			}						
		}
		/// <summary>
		///  The opacity value for the button.
		/// </summary>
		public int Opacity
		{		
			get
			{
					this.DemandAccess(ImGearARTAccessRights.View);
					return(this.theOwner.Opacity);
			}
				
			set
			{
					this.DemandAccess(ImGearARTAccessRights.Edit);
					if (this.theOwner.Opacity!=value )
					{
						int oldValue = this.Opacity;
						this.theOwner.Opacity = value;
						this.OnPropertyChanged("Opacity", oldValue, value);
					}
				
			}						
		}

		internal override void WriteToXml(ImGearARTMarkInfo mark)
		{
			mark.rectangle = A.F.CreateRect(this.theOwner.Bounds);
			// Color carries the fill colour and color carries the text colour; the exchange XML
			// constructor reads them back the same way.
			mark.Color = new ImGearRGBQuad(this.FillColor);
			
			mark.NB= new ImGearRGBQuad(this.TextColor);
			// Only opacities below 255 set the flag, so a fully opaque button writes no opacity
			// information.
			if (this.Opacity<255)
			{
				mark.O = 0x01;

			}
			A.F.ConvertXMLFontToExFontLOGFONT(this.theOwner.Font,mark);
			WSXML.ImGearWSXMLbutton button = new WSXML.ImGearWSXMLbutton();
			button.text = this.Text;
			mark.Add("button",button);
		}

		internal ARTXML.ImGearARTButtonXML GetARToptions()
		{
			return this.theOwner;
		}
		internal override object GetState()
		{
			return this.GetARToptions();
		}
		/// <summary>
		/// Clamps a derived channel value. Values above 255 become 255 and fractions are truncated,
		/// so a fill red of 200 shaded by 1.5 gives 300, which becomes 255. Negative values also
		/// become 255.
		/// </summary>
		private int ConvertToRGBvalue(double coloValue)
		{
			if ((coloValue<=255)&&(coloValue>=0))
			{
				return(int)coloValue;
			}
			return(255);
		}
		internal override void Draw(A.MB args, Graphics graphics)
		{
			ImGearRectangle rc = new ImGearRectangle(this.Bounds);			
			Rectangle drawRect = args.PageDisplay.ConvertFromImage(rc);
			// Fills first so the edges and text are drawn on top of it.
			if (this.FillColor!=null)
			{
				SolidBrush sb = new SolidBrush(args.CreateColor(this.theOwner.Opacity,this.FillColor.Red,this.FillColor.Green,this.FillColor.Blue));
				graphics.FillRectangle(sb,drawRect);
			}
			// The whole edge and text block depends on TextColor, yet it also reads FillColor to
			// build the shading pens.
			if (this.TextColor!=null)
			{
				SolidBrush sb = new SolidBrush(args.CreateColor(this.theOwner.Opacity,this.TextColor.Red,this.TextColor.Green,this.TextColor.Blue));
				Font font = args.PageDisplay.ConvertFromImage(this.theOwner.Font, ImGearARTFontScaleMode.Default);
				// Bevel pens: a 1.5 times lighter highlight, a half-strength mid shade and a
				// quarter-strength dark outline, all made from the fill colour.
				Pen penHigh = new Pen(args.CreateColor(this.theOwner.Opacity,
					ConvertToRGBvalue(this.FillColor.Red*1.5),
					ConvertToRGBvalue(this.FillColor.Green*1.5),
					ConvertToRGBvalue(this.FillColor.Blue*1.5)),1);
				Pen penMid = new Pen(args.CreateColor(this.theOwner.Opacity,
					ConvertToRGBvalue(this.FillColor.Red/2),
					ConvertToRGBvalue(this.FillColor.Green/2),
					ConvertToRGBvalue(this.FillColor.Blue/2)),1);
				Pen penLow = new Pen(args.CreateColor(this.theOwner.Opacity,
					ConvertToRGBvalue(this.FillColor.Red/4),
					ConvertToRGBvalue(this.FillColor.Green/4),
					ConvertToRGBvalue(this.FillColor.Blue/4)),1);
				RectangleF rectButton = new RectangleF(0,0,0,0);
				StringFormat sf = new StringFormat();
				sf.Alignment= StringAlignment.Center;
				sf.LineAlignment = StringAlignment.Center;				
				switch(this.State)
				{
					// Raised look: a double dark outline, a light top and left edge, and a
					// mid-shaded bottom and right edge 2 pixels inside the frame.
					case ImGearARTButtonState.NORMAL:						
						graphics.DrawRectangle(penLow,drawRect);
						graphics.DrawRectangle(penLow,drawRect.Left+1,drawRect.Top+1,drawRect.Width-2,drawRect.Height-2);												
						graphics.DrawLine(penHigh,drawRect.Left+1,drawRect.Top+1,drawRect.Right-1,drawRect.Top+1);
						graphics.DrawLine(penHigh,drawRect.Left+1,drawRect.Top+1,drawRect.Left+1,drawRect.Bottom-1);												
						graphics.DrawLine(penMid,drawRect.Left+2,drawRect.Bottom-2,drawRect.Right-2,drawRect.Bottom-2);
						graphics.DrawLine(penMid,drawRect.Right-2,drawRect.Top+2,drawRect.Right-2,drawRect.Bottom-2);
						rectButton = new RectangleF(drawRect.Left,drawRect.Top,drawRect.Width,drawRect.Height);												
						break;
					// Pressed look: only the dark outline is drawn, and the text area shifts down
					// and right by 1 pixel.
					case ImGearARTButtonState.PRESSED:
						graphics.DrawRectangle(penLow,drawRect);
						graphics.DrawRectangle(penLow,drawRect.Left+1,drawRect.Top+1,drawRect.Width-2,drawRect.Height-2);
						rectButton = new RectangleF(drawRect.Left+1,drawRect.Top+1,drawRect.Width,drawRect.Height);
						break;
				}
				float rectW=0;
				float rectH=0;
				// With horizontal page orientations the text is drawn into a bitmap whose width
				// and height are swapped, because the bitmap is turned afterwards to match the
				// page.
				if (ImGearPageDisplay.IsTransposed(args.PageDisplay.Orientation)) 
				{
					rectW= rectButton.Height;
					rectH= rectButton.Width;
				} 
				else 
				{
					rectW= rectButton.Width;
					rectH= rectButton.Height;
				}
				int TextR = (int)this.TextColor.Red;
				int TextG = (int)this.TextColor.Green;
				int TextB = (int)this.TextColor.Blue;
				sb.Color = args.CreateColor(TextR,TextG,TextB);		   						   		
				// The text is drawn to a separate bitmap so it can be rotated or flipped with the
				// page before being placed; a zero-sized button would give a zero-sized bitmap
				// here.
				Bitmap bitmap = new Bitmap((int)rectW, (int)rectH, graphics);				   		
				Graphics tempgraphics = Graphics.FromImage(bitmap);				
				RectangleF rect;
				// Pressed text is offset by 2 pixels so it appears to sink with the button.
				if (this.State == ImGearARTButtonState.PRESSED)
					rect = new RectangleF(2,2,rectW-2,rectH-2);            
				else
					rect = new RectangleF(0,0,rectW,rectH);				
				tempgraphics.PageUnit = GraphicsUnit.Pixel;			    						
				tempgraphics.TextRenderingHint = System.Drawing
					.Text.TextRenderingHint.AntiAlias;                    
				tempgraphics.DrawString
					(this.Text,font,sb,rect,sf);	  
				RotateFlipType rot = ImGearPageDisplay.mappingRotateFlipType(args.PageDisplay.Orientation);    
				bitmap.RotateFlip(rot);              
				ImageAttributes imageAttributes = new ImageAttributes();    
				ColorMatrix clrMatrix = new ColorMatrix();
				clrMatrix.Matrix00 = clrMatrix.Matrix11 = clrMatrix.Matrix22 = 1.0f;                    
				// Scales only the alpha channel, so an opacity of 128 draws the text at about 50
				// percent (128 / 255). The text brush is made opaque above, so the opacity applies once.
				clrMatrix.Matrix33 = this.Opacity/255.0f;                    
				clrMatrix.Matrix44 = 1.0f;				                    
				imageAttributes.SetColorMatrix(clrMatrix,
					ColorMatrixFlag.Default,
					ColorAdjustType.Bitmap);				
				// The source size comes from rectButton, which is not swapped, while the bitmap
				// was sized with the swapped values, so for rotated pages the two can differ.
				graphics.DrawImage(bitmap,drawRect,
					0,0,rectButton.Width,rectButton.Height,					
					GraphicsUnit.Pixel,
					imageAttributes);								
				tempgraphics.Dispose();
				bitmap.Dispose();						
			}
		}
		internal override ImGearARTMarkHitTest HitTest(ImGearPoint point, A.MB args, bool fViewPerspective)
		{
			ImGearPoint pt = args.PageDisplay.ConvertToImage(point);
			if (this.Bounds.Contains(pt))
			{
				return ImGearARTMarkHitTest.ONMARK;
			}
			return ImGearARTMarkHitTest.OUTSIDE;
		}
		internal override void VersionInitialize(ImGearARTMarkType value)
		{
			this.theOwner.Mark.Type = (int)value;
		}
		/// <summary>
		/// Moves the mark by the given horizontal and vertical values.
		/// </summary>
 
		/// <param name="offsetX">
		/// Distance to move the mark in the horizontal direction</param>
		/// <param name="offsetY">
		/// Distance to move the mark in the vertical direction</param>

		public override void Move(int offsetX,int offsetY)
		{ 
			this.DemandAccess(ImGearARTAccessRights.Move);

			this.BeginChange();

			this.X += offsetX;
			this.Y += offsetY; 
			this.EndChange();           
			

			this.OnMarkMoved(offsetX,offsetY);
		}
		/// <summary>
		/// Rotates the mark clockwise about the given point by the given angle.
		/// </summary>
		
		/// <param name="center">
		/// Center point about which to rotate</param>
		/// <param name="rotationAngle">
		/// Direction and angle of rotation, either 90, 180, or 270 degrees </param>

		public override void Rotate(ImGearPoint center, ImGearRotationValues rotationAngle) 
		{
			ImGearRectangle rc = A.F.CreateRect(this.theOwner.Bounds);
			rc = ImGearARTMark.RotateRectangleCounterClockwise(center,rc,rotationAngle);
			
			this.BeginChange();			

			this.X = rc.Left;
			this.Y = rc.Top;
			this.Width = rc.Width;
			this.Height = rc.Height;

			this.EndChange();

			this.OnMarkRotated(center,rotationAngle);
		}
		/// <summary>
		/// Flips the mark horizontally or vertically about the given point.
		/// </summary>

		/// <param name="center">
		/// Center point about which to flip</param>
		/// <param name="flipMode">
		/// Direction of the flip</param>

		public override void Flip(ImGearPoint center, ImGearFlipModes flipMode) 
		{
			ImGearRectangle rc = A.F.CreateRect(this.theOwner.Bounds);
			rc = ImGearARTMark.FlipRectangle(center,rc,flipMode);
			
			this.BeginChange();		

			this.X = rc.Left;
			this.Y = rc.Top;
			this.Width = rc.Width;
			this.Height = rc.Height;

			this.EndChange();

			this.OnMarkFlipped(center,flipMode);
		}
		/// <summary>
		/// Scales the mark by the given horizontal and vertical factors.
		/// </summary>
 
		/// <param name="scaleX">
		/// Horizontal factor by which to scale the mark</param>
		/// <param name="scaleY">
		/// Vertical factor by which to scale the mark</param>

		public override void Scale(double scaleX, double scaleY) 
		{  
			bool fSavePoints = this.BeginChange();

			ImGearRectangle rc = A.F.CreateRect(this.theOwner.Bounds);
			rc = ImGearARTMark.ScaleRectangle(rc,scaleX,scaleY);
			this.X = rc.Left;
			this.Y = rc.Top;
			this.Width = rc.Width;
			this.Height = rc.Height;
			// Unlike the audio mark, scaling also resizes the font so the text stays in proportion
			// to the button.
			this.FontSize = ImGearARTMark.EnlargeLineExactValue(this.theOwner.Font.Size,scaleX,scaleY);	
			if (fSavePoints)
			{
				this.EndChange();    
			}
			
			this.OnMarkScaled(scaleX,scaleY);
		}
	
		/// <summary>
		/// Gets the smallest rectangle such that the image underneath the mark will be updated when re-drawn.
		/// </summary>
		/// <param name="pageDisplay">
		/// The page display</param>

		public override ImGearRectangle GetRenderBounds(IImGearPageDisplay pageDisplay)
		{
			A.N mb = new A.N(pageDisplay);
			mb.I(new ImGearPoint(this.X, this.Y));
			// The extra 4 pixels on the far corner cover the shading lines, so the repaint area
			// includes them.
			mb.I(new ImGearPoint(this.X+this.Width+4,this.Y+this.Height+4));	
			mb.H(this.SelectionType,
								this.SelectionPoints,
								4, 
								this.Bounds, 
								4);
			return mb.C();
		}

		internal override void ResetState()
		{
			if (this.theOwner != null)
			{
				if (this.theOwner.Mark != null)
				{
					theOwner.Mark.UserData = GetUserData();
					WriteUserDataAttributes(theOwner.Mark);
				}
			}
		}

		/// <summary>
		/// The parent is cleared first so that a deserialized mark starts detached; user data and
		/// attributes are restored only when some user data was saved.
		/// </summary>
		internal override void ApplyState(A.NB context)
		{
			//clear the user data before it is read back
			this.m_UserData = null;
			if (this.theOwner!=null)
			{
				if (this.theOwner.Mark != null)
				{
					if (this.theOwner.Mark.UserData != null)
					{
						if (this.theOwner.Mark.UserData.Length > 0)
						{
							this.SetUserData(this.theOwner.Mark.UserData);
							this.SetUserDataAttributes(this.theOwner.Mark);
						}
					}			
				}
			}
		}
	}
}
