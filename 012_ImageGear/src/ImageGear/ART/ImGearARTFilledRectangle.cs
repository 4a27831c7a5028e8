/*
 * Represents a filled rectangle annotation whose box, fill, visibility, user data and highlight
 * are all kept in an inner ImGearARTRectangle held in mRect. Public properties call
 * AssertAccessRights before they touch it: View to read, Move for X and Y, Resize for Width and
 * Height, and Edit for the rest. Setters raise OnPropertyChanged with old and new values only when
 * the stored value actually changes, while Move, Rotate, Flip and Scale first change the inner
 * rectangle and then raise the matching mark-level event. Highlighting is the IsHighlighter flag
 * in legacy appearance mode and a reduced Opacity otherwise.
 */
using System;
using System.Drawing;

using ImageGear.Core;
using ImageGear.Display;
using ImageGear.Formats.Vector;

namespace ImageGear.ART
{
	/// <summary>
	/// Exposes the box as X, Y, Width and Height, backed directly by the inner rectangle's own
	/// values.
	/// </summary>
	public class ImGearARTFilledRectangle: ImGearARTMark
	{
        /// <summary>
        /// Created by every constructor and never reassigned in this class, so members use it
        /// without a null check.
        /// </summary>
        internal ImGearARTRectangle mRect = null;
        /// <summary>The mark of the current version this legacy mark stands for (ImGearARTMark.FromLegacyMark).</summary>
        internal ImGearARTRectangle ConvertedMark { get { return mRect; } }

		//====================================================================
		internal ImGearARTFilledRectangle(ImGearARTMarkInfo appearance)
		{
			// Builds the inner rectangle from an ImGearARTMarkInfo, the same type that WriteToXml
			// fills in.
			mRect = new ImGearARTRectangle(appearance);
		}

		//====================================================================
		public ImGearARTFilledRectangle(IImGearRectangle rect, IImGearRGBQuad fillColor)
		{
			mRect = new ImGearARTRectangle(rect,fillColor);
		}

		//====================================================================
		public ImGearARTFilledRectangle(IImGearRectangle rect, IImGearRGBQuad fillColor, Boolean isHighlighted)
		{
			mRect = new ImGearARTRectangle(rect,fillColor); 
            // Only a highlighted rectangle in non-legacy mode gets Opacity A.MC.FB; otherwise it
            // gets 255.
            mRect.Opacity = isHighlighted
                ? (IsLegacyAppearanceModeEnabled ? 255 : A.MC.FB) : 255;

            // In legacy mode the highlight lives only in IsHighlighter, and Opacity is set to 255
            // so that the rectangle stays opaque.
            if (IsLegacyAppearanceModeEnabled)
            {
                mRect.IsHighlighter = isHighlighted;
                mRect.Opacity = 255;
            }
        }

        //====================================================================
        public override ImGearARTSelectionType SelectionType
        {
            get{AssertAccessRights(ImGearARTAccessRights.View); return mRect.SelectionType;}
        }

        //====================================================================
        public override Object UserData
        {
			get { AssertAccessRights(ImGearARTAccessRights.View); return mRect.UserData; }
            set 
			{
                AssertAccessRights(ImGearARTAccessRights.Edit);
                // Object != compares references, so an equal but separate object still raises the
                // event; the old value is read through the getter, which also needs View rights.
                if (mRect.UserData != value)
				{
					Object oldValue = UserData;
					mRect.UserData = value;
					OnPropertyChanged("UserData", oldValue,value);
				}
			}
        }


		//====================================================================
		public Int32 X
		{
			get   {   AssertAccessRights(ImGearARTAccessRights.View);   return mRect.X;   }
			set   
			{
                // Position changes need Move rights rather than Edit.
                AssertAccessRights(ImGearARTAccessRights.Move);

				if(mRect.X != value)
				{
					// The old coordinate is kept so the event can report both values; setting the
					// same value writes nothing and raises nothing.
					Int32 oldX = mRect.X;
					mRect.X = value;
					OnPropertyChanged("X",oldX,value);
				}
			}
		}

		//====================================================================
		public Int32 Y
		{
			get   {   AssertAccessRights(ImGearARTAccessRights.View);   return mRect.Y;   }
			set   
			{
                AssertAccessRights(ImGearARTAccessRights.Move);

				if(mRect.Y != value)
				{
					Int32 oldY = mRect.Y;
					mRect.Y = value;
					OnPropertyChanged("Y",oldY,value);
				}
			}
		}

		//====================================================================
		public Int32 Width
		{
			get   {   AssertAccessRights(ImGearARTAccessRights.View);   return mRect.Width;   }
			set   
			{
                // Size changes need Resize rights.
                AssertAccessRights(ImGearARTAccessRights.Resize);

				if(mRect.Width != value)
				{
					Int32 oldWidth = mRect.Width;
					mRect.Width = value;
					OnPropertyChanged("Width",oldWidth,value);
				}
			}
		}

		//====================================================================
		public Int32 Height
		{
			get   {   AssertAccessRights(ImGearARTAccessRights.View);   return mRect.Height;   }
			set   
			{
                AssertAccessRights(ImGearARTAccessRights.Resize);

				if(mRect.Height != value)
				{
					Int32 oldHeight = mRect.Height;
					mRect.Height = value;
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
                return mRect.Visible;
            }
			set   
			{
                AssertAccessRights(ImGearARTAccessRights.Edit);

				if(mRect.Visible != value)
				{
					Boolean oldValue = mRect.Visible;
					mRect.Visible = value;
					OnPropertyChanged("Visible",oldValue,value);
				}
			}
		}

		//====================================================================
		public override ImGearARTMarkType Type
		{
			// Always FILLED_RECTANGLE, whatever the inner rectangle reports.
			get   {   AssertAccessRights(ImGearARTAccessRights.View);   return ImGearARTMarkType.FILLED_RECTANGLE;   }
		}

        public override ImGearRectangle Bounds
        {
            get { AssertAccessRights(ImGearARTAccessRights.View); return mRect.Bounds; }
        }

		//====================================================================
		public IImGearRGBQuad FillColor
		{
			get   {   AssertAccessRights(ImGearARTAccessRights.View);   return mRect.FillColor;   }
			set   
			{
                AssertAccessRights(ImGearARTAccessRights.Edit);

				// Compared by reference, so a new color object with the same channels still raises
				// FillColor.
				if(mRect.FillColor != value)
				{
					IImGearRGBQuad oldFillColor = mRect.FillColor;
					mRect.FillColor = value;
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

                // Any Opacity below 255 reads as highlighted in non-legacy mode, not just A.MC.FB.
                return IsLegacyAppearanceModeEnabled
                    ? mRect.IsHighlighter
                    : mRect.Opacity < 255;
			}
			set
			{
                AssertAccessRights(ImGearARTAccessRights.Edit);

                // Non-legacy mode maps true to A.MC.FB and false to 255 and raises the event only
                // if that opacity differs; the old value is worked out from the previous opacity,
                // as the getter does.
                if (!IsLegacyAppearanceModeEnabled)
                {
                    int opacity = value ? A.MC.FB : 255;
                    if (mRect.Opacity != opacity)
                    {
                        Boolean oldValue = mRect.Opacity < 255;
                        mRect.Opacity = opacity;
                        OnPropertyChanged("Highlight", oldValue, value);
                    }
                }
                else if (mRect.IsHighlighter != value)
                {
                    // Legacy mode flips only the flag; Opacity keeps the 255 set at construction
                    // unless it is changed elsewhere.
                    Boolean oldValue = mRect.IsHighlighter;
                    mRect.IsHighlighter = value;
                    OnPropertyChanged("Highlight", oldValue, value);
                }
            }
        }

        //====================================================================
        internal override void WriteToXml(ImGearARTMarkInfo appearance)
        {
            // The inner rectangle writes its own box, fill and highlight data.
            mRect.WriteToXml(appearance);   
        }

        //====================================================================
        internal override Object GetState()
        {
            return mRect.GetState();
        }

        //====================================================================
        internal override void Draw(A.MB pageDrawInfo, Graphics graphics)
        {
            mRect.Draw(pageDrawInfo, graphics);
        }

        //====================================================================
		internal override void VersionInitialize(ImGearARTMarkType oldType)
		{
			//Nothing to do for rectangle
		}

        //====================================================================
        public override void Move(Int32 offsetX, Int32 offsetY)
        {
            AssertAccessRights(ImGearARTAccessRights.Move);

            mRect.Move(offsetX,offsetY);

			// The inner rectangle moves first so that listeners read the new position. A zero
			// offset on an axis raises no event for it, but OnMarkMoved fires on every call.
			if (offsetX != 0) OnPropertyChanged("X");
			if (offsetY != 0) OnPropertyChanged("Y");

			OnMarkMoved(offsetX, offsetY);
        }

        //====================================================================
        public override void Rotate(ImGearPoint center, ImGearRotationValues rotationAngle)
        {
            // Only the mark-level event is raised, even though rotating or flipping can change X,
            // Y, Width and Height.
            mRect.Rotate(center, rotationAngle);

            OnMarkRotated(center, rotationAngle);
        }

        //====================================================================
        public override void Flip(ImGearPoint center, ImGearFlipModes flipMode)
        {
            mRect.Flip(center, flipMode);

            OnMarkFlipped(center, flipMode);
        }

        //====================================================================
        public override void Scale(double scaleX, double scaleY)
        {
            // Auto-save is paused for the setter calls below and resumed only if it was active
            // before this call.
            Boolean oldAutoUpdate = SuspendShortcutAutoSave();
            ImGearRectangle rect = mRect.Bounds;
            rect = ApplyScaling(rect, scaleX, scaleY);

            // The public setters apply the Move and Resize rights checks and raise one
            // PropertyChanged for each coordinate that changes; the origin is set before the size.
            X = rect.Left;
            Y = rect.Top;
            Width = rect.Width;
            Height = rect.Height;

            if (oldAutoUpdate)
                ResumeShortcutAutoSave();

            // Fires after auto-save is resumed, even if no coordinate changed.
            OnMarkScaled(scaleX, scaleY);
        }

        //====================================================================
        public override ImGearRectangle GetRenderBounds(IImGearPageDisplay pageDisplay)
        {
            // Render bounds come from the inner rectangle because they depend on the page display,
            // not just on Bounds.
            return mRect.GetRenderBounds(pageDisplay);
        }

        //====================================================================
        internal override void ResetState()
        {
            // Both state methods act on the inner rectangle only; this wrapper holds nothing else
            // to reset or apply.
            mRect.ResetState();
        }

        //====================================================================
        internal override void ApplyState(A.NB markCollection)
        {
            mRect.ApplyState(markCollection);
        }

    }
}
