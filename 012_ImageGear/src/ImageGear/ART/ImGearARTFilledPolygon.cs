/*
 * Represents a filled polygon annotation backed by an inner ImGearARTPolygon in mPolygon, which
 * stores the vertices and does all drawing, XML output and state handling. Public properties and
 * vertex methods call AssertAccessRights first: View to read, Resize to replace one vertex, Edit
 * to add or remove vertices or to change appearance, and Move to translate. Vertex edits raise
 * their own events (PointAdded, PointChanged and PointsRemoved), which carry the affected index
 * and points. Appearance setters raise OnPropertyChanged with old and new values only when the
 * value changes. Highlighting is the IsHighlighter flag in legacy appearance mode and a reduced
 * Opacity otherwise.
 */
using System;
using System.Drawing;
using System.Collections.ObjectModel;

using ImageGear.Core;
using ImageGear.Display;
using ImageGear.Formats.Vector;

namespace ImageGear.ART
{
	/// <summary>
	/// Unlike the ellipse and rectangle marks, this one has no X, Y, Width or Height; its geometry
	/// is just the vertex list, reached by index through GetPoint and SetPoint or through
	/// SelectionPoints.
	/// </summary>
	public class ImGearARTFilledPolygon : ImGearARTMark
	{
        /// <summary>
        /// Created in every constructor and never replaced here, so members use it without a null
        /// check.
        /// </summary>
        internal ImGearARTPolygon mPolygon = null;
        /// <summary>The mark of the current version this legacy mark stands for (ImGearARTMark.FromLegacyMark).</summary>
        internal ImGearARTPolygon ConvertedMark { get { return mPolygon; } }

		//====================================================================
		internal ImGearARTFilledPolygon(ImGearARTMarkInfo appearance)
		{
			// Builds the inner polygon from an ImGearARTMarkInfo, the same type that WriteToXml
			// fills in.
			mPolygon = new ImGearARTPolygon(appearance);
		}

		//====================================================================
		public ImGearARTFilledPolygon(ImGearPoint[] points, IImGearRGBQuad fillColor)
		{
			mPolygon = new ImGearARTPolygon(points,fillColor);
		}

		//====================================================================
		public ImGearARTFilledPolygon(ImGearPoint[] points, IImGearRGBQuad fillColor, Boolean isHighlighted)
		{
			mPolygon = new ImGearARTPolygon(points,fillColor);
            // Only a highlighted polygon in non-legacy mode gets Opacity A.MC.FB; all other cases
            // keep Opacity at 255.
            mPolygon.Opacity = isHighlighted
                ? (IsLegacyAppearanceModeEnabled ? 255 : A.MC.FB) : 255;
            
            // The flag is set only in legacy mode, the only mode in which the Highlight getter
            // consults it.
            if (IsLegacyAppearanceModeEnabled)
                mPolygon.IsHighlighter = isHighlighted;
        }

        //====================================================================
        public event ImGearARTMarkPointEventHandler PointAdded;
        /// <summary>
        /// Does nothing when no handler is attached. The three On methods are protected so that
        /// derived classes can raise the same events.
        /// </summary>
        protected void OnPointAdded(ImGearARTMarkPointEventArgs e)
        {
            if (PointAdded != null)
                PointAdded(this, e);
        }

        //====================================================================
        public event ImGearARTMarkPointEventHandler PointChanged;
        protected void OnPointChanged(ImGearARTMarkPointEventArgs e)
        {
            if (PointChanged != null)
                PointChanged(this, e);
        }

        //====================================================================
        public event ImGearARTMarkEventHandler PointsRemoved;
        protected void OnPointsRemoved(ImGearARTMarkEventArgs e)
        {
            if (PointsRemoved != null)
                PointsRemoved(this, e);
        }

        //====================================================================
        public override ImGearARTSelectionType SelectionType
        {
            get{AssertAccessRights(ImGearARTAccessRights.View); return mPolygon.SelectionType;}
        }

        //====================================================================
        public override ReadOnlyCollection<ImGearPoint> SelectionPoints
        {
            // Returns the inner polygon's read-only collection; Scale uses its Count as the number
            // of vertices.
            get { AssertAccessRights(ImGearARTAccessRights.View); return mPolygon.SelectionPoints; }
        }

        //====================================================================
        public override Object UserData
        {
            get { AssertAccessRights(ImGearARTAccessRights.View); return mPolygon.UserData;}
            set 
			{
                AssertAccessRights(ImGearARTAccessRights.Edit);
				// A reference comparison, so a different object that is equal by value still
				// raises UserData.
				if(mPolygon.UserData != value)
				{
					Object oldValue = UserData;
					mPolygon.UserData = value;
					OnPropertyChanged("UserData", oldValue,value);
				}
			}
        }
		
		//====================================================================
		public override Boolean Visible
		{
			get 
            {
                AssertAccessRights(ImGearARTAccessRights.View);
                return mPolygon.Visible;
            }
			set   
			{
                AssertAccessRights(ImGearARTAccessRights.Edit);

				if (mPolygon.Visible != value)
				{
					Boolean oldValue = mPolygon.Visible;
					mPolygon.Visible = value;
					OnPropertyChanged("Visible",oldValue,value);
				}
			}
		}
        
        //====================================================================
        public override ImGearARTMarkType Type
        {
            // Always FILLED_POLYGON, regardless of what the inner polygon reports.
            get { AssertAccessRights(ImGearARTAccessRights.View); return ImGearARTMarkType.FILLED_POLYGON; }
        }

        public override ImGearRectangle Bounds
        {
            get { AssertAccessRights(ImGearARTAccessRights.View); return mPolygon.Bounds; }
        }

        //====================================================================
        public ImGearPoint GetPoint(Int32 index)
        {
            AssertAccessRights(ImGearARTAccessRights.View);
            // The index is checked by the inner polygon, not here.
            return mPolygon.GetPoint(index);       
        }

        //====================================================================
        public void SetPoint(Int32 index, ImGearPoint point)
        {
            AssertAccessRights(ImGearARTAccessRights.Resize);

			// The old vertex is read before the write so that the PointChanged arguments can carry
			// the index, the old point and the new point.
			ImGearPoint oldPoint = mPolygon.GetPoint(index);
            mPolygon.SetPoint(index,point);

            // PointChanged fires even when the new point equals the old one, because no comparison
            // is made as in the property setters.
            OnPointChanged(new ImGearARTPointEventArgs(index,oldPoint,point,this));
        }

        //====================================================================
        [Obsolete("This property is deprecated and will be removed from the public API in a future release. Please use the ImGearARTFilledPolygon.SelectionPoints property instead.")]
        public ImGearPoint[] Points
        {
            get { AssertAccessRights(ImGearARTAccessRights.View); return mPolygon.Points; }
        }

        //====================================================================
        public void AddPoint(ImGearPoint point)
        {
            AssertAccessRights(ImGearARTAccessRights.Edit);

			// The vertex is appended by the inner polygon; the event carries only the point, not
			// the index it ended up at.
			mPolygon.AddPoint(point);
           
            OnPointAdded(new ImGearARTMarkPointEventArgs(point,this));
        }

        //====================================================================
        public void RemovePoints(Int32 index, Int32 count)
        {
            AssertAccessRights(ImGearARTAccessRights.Edit);

			// Copies the vertices that are about to be removed before removing them, since they
			// can't be read afterwards. For index 2 and count 3 it copies points 2, 3 and 4 into
			// removedPoints[0] to [2]. A count of 0 gives an empty array and still raises
			// PointsRemoved, and a negative count makes this allocation throw before anything is
			// removed.
			ImGearPoint[] removedPoints = new ImGearPoint[count];
			for (int i = 0; i < count; ++i)
				removedPoints[i] = mPolygon.GetPoint(i+index);

            mPolygon.RemovePoints(index,count);

            OnPointsRemoved(new ImGearARTPointsRemovedEventArgs(index,removedPoints,this));
        }

        //====================================================================
        [Obsolete("This property is deprecated and will be removed from the public API in a future release. Please use the ImGearARTFilledPolygon.SelectionPoints.Count property instead.")]
        public Int32 NumberOfPoints
        {
            get { AssertAccessRights(ImGearARTAccessRights.View);     return mPolygon.NumberOfPoints; }
            // Changing the count this way raises no point or property event.
            set { AssertAccessRights(ImGearARTAccessRights.Edit);     mPolygon.NumberOfPoints = value; }
        }

        //====================================================================
        public IImGearRGBQuad FillColor
        {
			get   {   AssertAccessRights(ImGearARTAccessRights.View);   return mPolygon.FillColor;   }
			set   
			{
                AssertAccessRights(ImGearARTAccessRights.Edit);

				// Compared by reference, so an equal color held in a new object still counts as a
				// change.
				if(mPolygon.FillColor != value)
				{
					IImGearRGBQuad oldFillColor = mPolygon.FillColor;
					mPolygon.FillColor = value;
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

                // In non-legacy mode any Opacity below 255 counts as highlighted.
                return IsLegacyAppearanceModeEnabled
                    ? mPolygon.IsHighlighter
                    : mPolygon.Opacity < 255;
            }
            set
            {
                AssertAccessRights(ImGearARTAccessRights.Edit);

                // Non-legacy mode turns true into A.MC.FB and false into 255 and raises Highlight
                // only when that opacity differs from the current one; the old value is worked out
                // from the previous opacity the same way the getter does it.
                if (!IsLegacyAppearanceModeEnabled)
                {
                    int opacity = value ? A.MC.FB : 255;
                    if (mPolygon.Opacity != opacity)
                    {
                        Boolean oldValue = mPolygon.Opacity < 255;
                        mPolygon.Opacity = opacity;
                        OnPropertyChanged("Highlight", oldValue, value);
                    }
                }
                else if (mPolygon.IsHighlighter != value)
                {
                    // Legacy mode flips only the flag and leaves Opacity alone.
                    Boolean oldValue = mPolygon.IsHighlighter;
                    mPolygon.IsHighlighter = value;
                    OnPropertyChanged("Highlight", oldValue, value);
                }
            }
        }

        //====================================================================
        internal override void WriteToXml(ImGearARTMarkInfo appearance)
        {
			// The inner polygon writes its own vertices and appearance into the given info.
			mPolygon.WriteToXml(appearance);
        }

        //====================================================================
        internal override Object GetState()
        {
            return mPolygon.GetState();
        }

        //====================================================================
        internal override void Draw(A.MB pageDrawInfo, Graphics graphics)
        {
            mPolygon.Draw(pageDrawInfo, graphics);
        }

        //====================================================================
		internal override void VersionInitialize(ImGearARTMarkType oldType)
		{
			//Nothing to do for polygon
		}

        //====================================================================
        public override void Move(Int32 offsetX, Int32 offsetY)
        {
            AssertAccessRights(ImGearARTAccessRights.Move);

            mPolygon.Move(offsetX, offsetY);

            // A translation moves every vertex, so a single Points notification without old values
            // is raised instead of per-vertex events; it fires even for a zero offset, and
            // OnMarkMoved follows on every call.
            OnPropertyChanged("Points");

            OnMarkMoved(offsetX,offsetY);
        }

        //====================================================================
        public override void Rotate(ImGearPoint center, ImGearRotationValues rotationAngle)
        {
            // Rotating and flipping raise only the mark-level event and no PointChanged per
            // vertex.
            mPolygon.Rotate(center, rotationAngle);

            OnMarkRotated(center,rotationAngle);
        }

        //====================================================================
        public override void Flip(ImGearPoint center, ImGearFlipModes flipMode)
        {
            mPolygon.Flip(center, flipMode);

            OnMarkFlipped(center,flipMode);
        }

        //====================================================================
        public override void Scale(double scaleX, double scaleY)
        {
            // Auto-save is paused while the vertices are rewritten one by one, and it is resumed
            // only if it was running before.
            Boolean oldAutoUpdate = SuspendShortcutAutoSave();

            // Each vertex goes through the public SetPoint, so scaling needs Resize rights and
            // raises one PointChanged per vertex. Count is read again on every pass. A polygon
            // with no vertices skips the loop and only raises OnMarkScaled.
            for (Int32 i = 0; i < mPolygon.SelectionPoints.Count; ++i)
                SetPoint(i, ScalePoint(mPolygon.GetPoint(i), scaleX, scaleY));

            if (oldAutoUpdate)
                ResumeShortcutAutoSave();

            OnMarkScaled(scaleX, scaleY);
        }

        //====================================================================
        public override ImGearRectangle GetRenderBounds(IImGearPageDisplay pageDisplay)
        {
            // Render bounds depend on the page display, so the inner polygon works them out.
            return mPolygon.GetRenderBounds(pageDisplay);
        }

        //====================================================================
        internal override void ResetState()
        {
            // Both state methods act on the inner polygon only; this wrapper keeps no state of its
            // own.
            mPolygon.ResetState();
        }

        //====================================================================
        internal override void ApplyState(A.NB markCollection)
        {
            mPolygon.ApplyState(markCollection);
        }

    }
}
