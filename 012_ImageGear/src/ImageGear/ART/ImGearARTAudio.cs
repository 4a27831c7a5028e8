using System;
using System.Reflection;
using System.Drawing;
using System.Drawing.Imaging;

using ImageGear.Core;
using ImageGear.Display;
using ARTXML=ImageGear.ART.XML;
using WSXML=ImageGear.ART.WSXML;

namespace ImageGear.ART
{
	/// <summary>
	/// Annotation and Redaction Tools Audio Mark
	/// </summary>
	public class ImGearARTAudio : ImGearARTMark
	{
		/// <summary>
		/// Wraps an existing owner object without copying it, so changes made through this mark
		/// show up in that object too.
		/// </summary>
		internal ImGearARTAudio(ARTXML.ImGearARTAudioXML theOwner) : base(ImGearARTMarkType.AUDIO)
		{
			this.theOwner = theOwner;
		}
		/// <summary>
		/// Builds the mark from an exchange XML annotation, using the field initializer's fresh
		/// owner object.
		/// </summary>
		internal ImGearARTAudio(ImGearARTMarkInfo annot) : base(ImGearARTMarkType.AUDIO)
		{
			this.theOwner.Bounds = A.F.CreateXMLRect(annot.rectangle);
			// When more than one sound holder is present, the last one wins, because each
			// assignment overwrites FileName.
			foreach (WSXML.ImGearWSXMLdataholder holder in annot.dataHolders)
			{
				if (holder.data is WSXML.ImGearWSXMLsound)
				{
					WSXML.ImGearWSXMLsound soundObj = (WSXML.ImGearWSXMLsound)holder.data;
					this.FileName = soundObj.fileName;
				}
			}
		}
		/// <summary>
		/// Initialized before any constructor body runs, so the exchange XML constructor can write
		/// Bounds into it; the owner-object constructor then replaces it.
		/// </summary>
		private ARTXML.ImGearARTAudioXML theOwner = A.F.CreateXMLaudio();
		/// <summary>
		/// Constructor, lists the properties
		/// with their default values.
		/// </summary>
		/// <param name="rect">
		/// Bounding rectangle</param>
		/// <param name="fileName">
		/// Path to embedded audio file</param>
		public ImGearARTAudio(IImGearRectangle rect, string fileName)
			: base(ImGearARTMarkType.AUDIO)
		{

				// Writes the owner object directly rather than through the properties, so
				// construction raises no change events and demands no access rights.
				this.theOwner.Bounds = A.F.CreateXMLRect(rect);
				this.theOwner.FileName = fileName;

		}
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
		///  The X coordinate of the bounding rectangle of the audio mark.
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
					// Setting the same value does nothing, so no change event fires; the old value
					// is read before the write so the event can report both values.
					if (this.theOwner.Bounds.X!=value )
					{
						int oldValue = this.X;
						this.theOwner.Bounds.X = value;
						this.OnPropertyChanged("X", oldValue, value);
					}
				
			}						
		}
		/// <summary>
		///  The Y coordinate of the bounding rectangle of the audio mark.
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
		///  The width of the bounding rectangle of the audio mark.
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
		///  The height of the bounding rectangle of the audio mark.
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
					// The mark type is stored as a plain int in the owner object and is cast back
					// here without a range check.
					return(ImGearARTMarkType)(this.theOwner.Mark.Type);
			}
				
		}
		/// <summary>
		/// Gets the bounding rectangle defining the display-independent, current position of the audio mark.
		/// </summary>
		public override ImGearRectangle Bounds
		{
			get
			{				
				this.DemandAccess(ImGearARTAccessRights.View);

				// A new rectangle is built on every call, so changing the returned value does not
				// move the mark.
				return new ImGearRectangle(X,Y,Width,Height);
			}
		}
		/// <summary>
		///  Path to file that is embedded in the ART mark
		/// </summary>
		public string FileName
		{			
			get
			{
					this.DemandAccess(ImGearARTAccessRights.View);
					return(this.theOwner.FileName);
			}
				
			set
			{
					this.DemandAccess(ImGearARTAccessRights.Edit);
					if (this.theOwner.FileName!=value )
					{
						string oldValue = this.FileName;
						this.theOwner.FileName = value;
						this.OnPropertyChanged("FileName", oldValue, value);
					}
				
			}						
		}

		internal override void WriteToXml(ImGearARTMarkInfo mark)
		{
			mark.rectangle = A.F.CreateRect(this.theOwner.Bounds);
			WSXML.ImGearWSXMLsound snd = new WSXML.ImGearWSXMLsound();
			snd.fileName = this.FileName;
			mark.Add("audio",snd);
		}
		internal ARTXML.ImGearARTAudioXML GetARToptions()
		{
			return this.theOwner;
		}
		internal override object GetState()
		{
			return this.GetARToptions();
		}
		/// <summary>
		/// Draws the embedded speaker bitmap stretched to fill the mark's bounds after they are
		/// converted to display coordinates.
		/// </summary>
		internal override void Draw(A.MB args, Graphics graphics)
		{
			ImGearRectangle rcAudio = new ImGearRectangle(this.Bounds);			
			Rectangle drawRect = args.PageDisplay.ConvertFromImage(rcAudio);
			using (System.IO.Stream imgStream = Assembly.GetExecutingAssembly().GetManifestResourceStream(@"ImageGear.ART.Images.speaker.bmp"))
			using (Image img = Image.FromStream(imgStream))
			{
			// Key and value are the same colour, so only that exact pure green becomes
			// transparent.
			Color transKey = Color.FromArgb(0,255,0);
			Color transValue = Color.FromArgb(0,255,0);

			using (ImageAttributes imgAttr = new ImageAttributes())
			{
			imgAttr.SetColorKey(transKey,transValue,ColorAdjustType.Default);
			//the background color of the image is green, make it transparent
			graphics.DrawImage(img,drawRect,0,0,img.Width,img.Height,GraphicsUnit.Pixel,imgAttr);
			}
			}
		}
		/// <summary>
		/// Hit-testing is done in image coordinates, so the display point is converted first; any
		/// point inside the bounds counts as on the mark.
		/// </summary>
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

			// X and Y change inside one grouped history entry, so the move undoes as one step.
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
			// The new rectangle is worked out first, and all four fields are then written inside one
			// grouped history entry.
			ImGearRectangle rcMark = A.F.CreateRect(this.theOwner.Bounds);			
			rcMark = ImGearARTMark.RotateRectangleCounterClockwise(center,rcMark,rotationAngle);

			this.BeginChange();			

			this.X = rcMark.Left;
			this.Y = rcMark.Top;
			this.Width = rcMark.Width;
			this.Height = rcMark.Height;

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
			ImGearRectangle rcAudio = A.F.CreateRect(this.theOwner.Bounds);
			rcAudio = ImGearARTMark.FlipRectangle(center,rcAudio,flipMode);

			this.BeginChange();		

			this.X = rcAudio.Left;
			this.Y = rcAudio.Top;
			this.Width = rcAudio.Width;
			this.Height = rcAudio.Height;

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
			// The grouped history entry is closed only when this call opened it.
			bool fSavePoints = this.BeginChange();

			ImGearRectangle rcAudio = A.F.CreateRect(this.theOwner.Bounds);
			rcAudio = ImGearARTMark.ScaleRectangle(rcAudio,scaleX,scaleY);

			this.X = rcAudio.Left;
			this.Y = rcAudio.Top;
			this.Width = rcAudio.Width;
			this.Height = rcAudio.Height;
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
			mb.I(new ImGearPoint(this.X+this.Width,this.Y+this.Height));
			// The two 4s are passed as margins, so the selection handles are included in the
			// repaint area.
			mb.H(this.SelectionType,
								this.SelectionPoints,
								4, 
								this.Bounds, 
								4);
			return mb.C();
		}

		internal override void ResetState()
		{
			// Both the owner and its Mark may be null, for example on a partly read object, so
			// both are checked before user data is written.
			if (this.theOwner != null)
			{
				if (this.theOwner.Mark != null)
				{
					theOwner.Mark.UserData = GetUserData();
					WriteUserDataAttributes(theOwner.Mark);
				}
			}
		}

		internal override void ApplyState(A.NB context)
		{
			//clear the user data before it is read back
			this.m_UserData = null;
			// Attributes are restored only when the saved user data is non-empty, so a mark saved
			// without user data keeps its default attributes.
			if (this.theOwner != null)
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
