/*
 * Represents a filled ellipse annotation whose state is kept in an inner ImGearARTEllipse held in
 * mEllipse. Public properties check rights with AssertAccessRights before they read or write that
 * inner mark. Setters compare old and new values and call OnPropertyChanged with both only when
 * the value actually differs. Move, Rotate, Flip and Scale change the inner geometry first and
 * then raise the matching mark-level event. Highlighting is stored as the IsHighlighter flag in
 * legacy appearance mode and as a reduced Opacity otherwise, and drawing, XML output and state
 * handling are passed straight to the inner ellipse.
 */
using System;
using System.Drawing;

using ImageGear.Core;
using ImageGear.Display;
using ImageGear.Formats.Vector;


namespace ImageGear.ART
{
	/// <summary>
	/// Exposes the ellipse by its bounding box (X, Y, Width, Height) plus fill color and highlight;
	/// all of these values are read from and written to mEllipse rather than stored here.
	/// </summary>
	public class ImGearARTFilledEllipse: ImGearARTMark
	{
		/// <summary>
		/// Every constructor creates this inner mark and this class never reassigns it, so members
		/// use it without a null check.
		/// </summary>
		internal ImGearARTEllipse mEllipse = null;
		/// <summary>The mark of the current version this legacy mark stands for (ImGearARTMark.FromLegacyMark).</summary>
		internal ImGearARTEllipse ConvertedMark { get { return mEllipse; } }

		//====================================================================
		internal ImGearARTFilledEllipse(ImGearARTMarkInfo appearance)
		{
			// Builds the inner ellipse from an ImGearARTMarkInfo, the same type that WriteToXml
			// fills in.
			mEllipse = new ImGearARTEllipse(appearance);
		}

		//====================================================================
		public ImGearARTFilledEllipse(IImGearRectangle rect, IImGearRGBQuad fillColor)
		{
			mEllipse = new ImGearARTEllipse(rect, fillColor);
		}

		//====================================================================
		public ImGearARTFilledEllipse(IImGearRectangle rect, IImGearRGBQuad fillColor, Boolean isHighlighted)
		{
			mEllipse = new ImGearARTEllipse(rect, fillColor); 
            // The highlight is expressed as Opacity A.MC.FB only when isHighlighted is true in
            // non-legacy mode; in every other case Opacity is 255.
            mEllipse.Opacity = isHighlighted
                ? (IsLegacyAppearanceModeEnabled ? 255 : A.MC.FB) : 255;
            
            // Only legacy mode records the flag, because that is the only mode in which the
            // Highlight getter reads it.
            if (IsLegacyAppearanceModeEnabled)
                mEllipse.IsHighlighter = isHighlighted;
        }

		//====================================================================
		public override ImGearARTSelectionType SelectionType
		{ get {AssertAccessRights(ImGearARTAccessRights.View); return mEllipse.SelectionType;} }

		//====================================================================
		public override Object UserData
		{
			get { AssertAccessRights(ImGearARTAccessRights.View); return mEllipse.UserData;}
			set 
			{
				AssertAccessRights(ImGearARTAccessRights.Edit); 

				// Object != compares references, so assigning a different object that is equal by
				// value still counts as a change and raises the event.
				if(mEllipse.UserData != value)
				{
					// This read goes through the public getter, which also asserts View, so
					// setting UserData needs both Edit and View rights.
					Object oldValue = UserData;
					mEllipse.UserData = value;
					OnPropertyChanged("UserData", oldValue,value);
				}
			}
		}

		//====================================================================
		public Int32 X
		{
			get   {   AssertAccessRights(ImGearARTAccessRights.View);   return mEllipse.X;   }
			set   
			{
                // Changing the position needs Move rights, while Width and Height need Resize.
                AssertAccessRights(ImGearARTAccessRights.Move);

				if(mEllipse.X != value)
				{
					// The old value is captured before the write so that the event can report both
					// values; an equal value writes nothing and raises no event.
					Int32 oldX = mEllipse.X;
					mEllipse.X = value;
					OnPropertyChanged("X",oldX,value);
				}
			}
		}

		//====================================================================
		public Int32 Y
		{
			get   {   AssertAccessRights(ImGearARTAccessRights.View);   return mEllipse.Y;   }
			set   
			{
                AssertAccessRights(ImGearARTAccessRights.Move);

				if(mEllipse.Y != value)
				{
					Int32 oldY = mEllipse.Y;
					mEllipse.Y = value;
					OnPropertyChanged("Y",oldY,value);
				}
			}
		}
		
		public Int32 Width
		{
			get   {   AssertAccessRights(ImGearARTAccessRights.View);   return mEllipse.Width;   }
			set   
			{
                AssertAccessRights(ImGearARTAccessRights.Resize);

				if(mEllipse.Width != value)
				{
					Int32 oldWidth = mEllipse.Width;
					mEllipse.Width = value;
					OnPropertyChanged("Width",oldWidth,value);
				}
			}
		}

		//====================================================================
		public Int32 Height
		{
			get   {   AssertAccessRights(ImGearARTAccessRights.View);   return mEllipse.Height;   }
			set   
			{
                AssertAccessRights(ImGearARTAccessRights.Resize);

				if(mEllipse.Height != value)
				{
					Int32 oldHeight = mEllipse.Height;
					mEllipse.Height = value;
					OnPropertyChanged("Height",oldHeight,value);
				}
			}
		}

		//====================================================================
		public override bool Visible
		{
			get 
            {
                AssertAccessRights(ImGearARTAccessRights.View);
                return mEllipse.Visible;
            }
			set   
			{ 
                AssertAccessRights(ImGearARTAccessRights.View);
				if(mEllipse.Visible != value)
				{
					Boolean oldValue = mEllipse.Visible;
					mEllipse.Visible = value;
					OnPropertyChanged("Visible",oldValue,value);
				}
			}
		}

		//====================================================================
		public override ImGearARTMarkType Type
		{
			// Always reports FILLED_ELLIPSE, whatever the inner ellipse would report, so callers
			// see this class's own mark type.
			get   {   AssertAccessRights(ImGearARTAccessRights.View);   return ImGearARTMarkType.FILLED_ELLIPSE;   }
		}

        public override ImGearRectangle Bounds
        {
            get { AssertAccessRights(ImGearARTAccessRights.View); return mEllipse.Bounds; }
        }

		//====================================================================
		public IImGearRGBQuad FillColor
		{
			get   {   AssertAccessRights(ImGearARTAccessRights.View);   return mEllipse.FillColor;   }
			set   
			{
                AssertAccessRights(ImGearARTAccessRights.Edit);

				// The interface values are compared by reference, so a new color object with the
				// same channels still raises FillColor.
				if(mEllipse.FillColor != value)
				{
					IImGearRGBQuad oldFillColor = mEllipse.FillColor;
					mEllipse.FillColor = value;
					OnPropertyChanged("FillColor",oldFillColor,value);
				}
			}
		}

		//====================================================================
		public Boolean Highlight
		{
			get 
			{
                AssertAccessRights(ImGearARTAccessRights.View);

                // In non-legacy mode any Opacity below 255 reads as highlighted, not just A.MC.FB.
                return IsLegacyAppearanceModeEnabled
                    ? mEllipse.IsHighlighter
                    : mEllipse.Opacity < 255;
            }
			set
			{
                AssertAccessRights(ImGearARTAccessRights.Edit);

                // Non-legacy mode maps true to A.MC.FB and false to 255, and raises the event only
                // when that mapped opacity differs from the current one; the old value is worked
                // out from the previous opacity in the same way the getter does it.
                if (!IsLegacyAppearanceModeEnabled)
                {
                    int opacity = value ? A.MC.FB : 255;
                    if (mEllipse.Opacity != opacity)
                    {
                        Boolean oldValue = mEllipse.Opacity < 255;
                        mEllipse.Opacity = opacity;
                        OnPropertyChanged("Highlight", oldValue, value);
                    }
                }
                else if (mEllipse.IsHighlighter != value)
                {
                    // Legacy mode changes only the flag and leaves Opacity as it is.
                    Boolean oldValue = mEllipse.IsHighlighter;
                    mEllipse.IsHighlighter = value;
                    OnPropertyChanged("Highlight", oldValue, value);
                }
            }
		}
        
        //====================================================================
        internal override void WriteToXml(ImGearARTMarkInfo appearance)
        {
            // The inner ellipse does all of the writing, so the output is the inner mark's own
            // appearance data.
            mEllipse.WriteToXml(appearance);
        }

		//====================================================================
        internal override Object GetState()
        {
            return mEllipse.GetState();
        }

        //====================================================================
        internal override void Draw(A.MB pageDrawInfo, Graphics graphics)
        {
            mEllipse.Draw(pageDrawInfo, graphics);
        }

        //====================================================================
        internal override void VersionInitialize(ImGearARTMarkType oldType)
        {
			// does nothing for derived ellipse
        }

		//====================================================================
		public override void Move(Int32 offsetX, Int32 offsetY)
		{
            AssertAccessRights(ImGearARTAccessRights.Move);

			mEllipse.Move(offsetX,offsetY);

			// The inner mark moves first, so listeners of these notifications (which are raised
			// without old values) read the new position. An axis with a zero offset raises no
			// property event, but OnMarkMoved fires on every call, including (0, 0).
			if (offsetX != 0) OnPropertyChanged("X");
			if (offsetY != 0) OnPropertyChanged("Y");

			OnMarkMoved(offsetX,offsetY);
		}

        //====================================================================
        public override void Rotate(ImGearPoint center, ImGearRotationValues rotationAngle)
        {
			// Rotation and flipping raise only the mark-level event, not X, Y, Width or Height
			// notifications, even though the inner bounds may change.
			mEllipse.Rotate(center,rotationAngle);

			OnMarkRotated(center,rotationAngle);
        }

        //====================================================================
        public override void Flip(ImGearPoint center, ImGearFlipModes flipMode)
        {
			mEllipse.Flip(center,flipMode);

			OnMarkFlipped(center,flipMode);
        }

        //====================================================================
        public override void Scale(double scaleX, double scaleY)
        {
            // Shortcut auto-save is paused for the four setter calls below and resumed only if it
            // was active before, so a caller that had already paused it keeps it paused.
            Boolean oldAutoUpdate = SuspendShortcutAutoSave();
            ImGearRectangle rect = mEllipse.Bounds;

            rect = ApplyScaling(rect, scaleX, scaleY);

            // Using the public setters means scaling needs Move and Resize rights, and each
            // coordinate that changes raises its own PropertyChanged. X and Y are set before Width
            // and Height, so a listener can see the new origin with the old size.
            X = rect.Left;
            Y = rect.Top;
            Width = rect.Width;
            Height = rect.Height;

            if (oldAutoUpdate)
                ResumeShortcutAutoSave();

            // This fires after auto-save is resumed, even if ApplyScaling returned the same
            // rectangle and no setter raised anything.
            OnMarkScaled(scaleX, scaleY);
        }

        //====================================================================
        public override ImGearRectangle GetRenderBounds(IImGearPageDisplay pageDisplay)
        {
            // Render bounds depend on the page display, so they come from the inner ellipse
            // instead of from Bounds.
            return mEllipse.GetRenderBounds(pageDisplay);
        }

        //====================================================================
        internal override void ResetState()
        {
            // Both state methods act on the inner ellipse only; this wrapper keeps no state of its
            // own to reset or apply.
            mEllipse.ResetState();
        }

        //====================================================================
        internal override void ApplyState(A.NB markCollection)
        {
            mEllipse.ApplyState(markCollection);
        }
	}
}
