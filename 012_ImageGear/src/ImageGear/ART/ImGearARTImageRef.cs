using System;
using ImageGear.Display;
using ImageGear.Core;
using System.Drawing;
using ImageGear.Formats;
using A;

namespace ImageGear.ART
{
	/// <summary>
	/// <para>Mark that references external images, typically used for annotations stamps. </para>
    /// <para>Please see <see cref="ImGearARTMark">ImGearARTMark</see> for more information</para>
	/// </summary>
	public class ImGearARTImageRef : ImGearARTMark
	{
		/// <summary>
		/// Stamp mark whose image is loaded from a file. The wrapper adds rights checks and change
		/// events around the shared ImGearARTImage.
		/// </summary>
		internal  ImGearARTImage baseImage = null;
		/// <summary>The mark of the current version this legacy mark stands for (ImGearARTMark.FromLegacyMark).</summary>
		internal ImGearARTImage ConvertedMark { get { return baseImage; } }
		internal ImGearARTImageRef(ImGearARTMarkInfo info): base()
		{
			// The second argument, false, loads the image as a file reference rather than as
			// embedded data.
			baseImage = new ImGearARTImage(info, false);
			// The stored file name is reapplied through the FileName setter. This needs Edit
			// rights and raises a FileName change event if the value differs.
			this.FileName = baseImage.GetImageXML().FileName;
		}

        /// <summary>
        /// <para> Initializes a new instance of ImGearARTImageRef</para>
        /// <para> <paramref name="rect"/> - ImGearRectangle</para>
        /// <para> Rect object that defines position and dimensions of an image.</para>
        /// <para> <paramref name="rect"/> - IImGearRectangle</para>
        /// <para> IImGearRectangle object that defines position and dimensions of an image.</para>
        /// </summary>
        public ImGearARTImageRef(IImGearRectangle rect): base()
		{
			// No file name is set here. FileName stays empty until it is assigned.
			baseImage = new ImGearARTImage(rect);
		}

        /// <summary>
        /// <para> Initializes a new instance of ImGearARTImageRef</para>
        /// <para> <paramref name="rect"/> - ImGearRectangle</para>
        /// <para> Rect object that defines position and dimensions of an image.</para>
        /// <para> <paramref name="rect"/> - IImGearRectangle</para>
        /// <para> IImGearRectangle object that defines position and dimensions of an image.</para>
        /// <para> <paramref name="fileName"/> - string</para>
        /// <para> Path and file name of the referenced image</para>
        /// </summary>
		public ImGearARTImageRef(IImGearRectangle rect, string fileName): base()
		{
			baseImage = new ImGearARTImage(rect, fileName);
		}

        #region ImGearARTMark Properties
        /// <summary>
        /// <para> Gets mark selection type </para>
        /// <para> For the ImGearARTImageRef the ImGearARTSelectionType is defined to SELECTION_RECTANGLE.</para>
        /// </summary>
        public override ImGearARTSelectionType SelectionType
        {
            //The selection type of the object
            get 
            {
                // Even these constant getters require View rights, so reading fails the same way
                // as for other properties.
                HandleException(ImGearARTAccessRights.View);
                return ImGearARTSelectionType.Rectangle;
            }
        }

        /// <summary>
        /// <para> Gets or sets a user object associated with the ImGearARTImageRef mark. </para> 
        /// </summary>
        public override object UserData
        {

            get 
            { 
                HandleException(ImGearARTAccessRights.View);
                return baseImage.UserData; 
            }

            set
            {
                HandleException(ImGearARTAccessRights.Edit);
                // Notification fires only on a real change. The != on object compares references,
                // so an equal but distinct object still counts as a change.
                if (baseImage.UserData != value)
                {
                    // The old value is read before assigning, so listeners receive both old and
                    // new values.
                    object oldValue = UserData;
                    baseImage.UserData = value;
                    OnPropertyChanged("UserData", oldValue, value);
                }
            }
        }

        /// <summary>
        /// <para> Sets or returns the horizontal position of the left edge of the bounding rectangle of an image during Move, Resize operation</para>
        /// </summary>
        public int X
        {
            get
            {
                HandleException(ImGearARTAccessRights.View);
                return baseImage.X;
            }
            set
            {
                // Changing the position needs Move rights. Width and Height below need Resize, and
                // the other setters need Edit.
                HandleException(ImGearARTAccessRights.Move);
                if (baseImage.X != value)
                {
                    // The old value is captured before the assignment so the change event carries
                    // both values. The same pattern repeats in each setter below.
                    int oldValue = baseImage.X;
                    baseImage.X = value;
                    OnPropertyChanged("X", (object)oldValue, (object)value);
                }
            }
        }

        /// <summary>
        /// <para> Sets or returns the vertical position of the right edge of the bounding rectangle of an image during Move, Resize operation</para>
        /// </summary>
        public int Y
        {
            get
            {
                HandleException(ImGearARTAccessRights.View);
                return baseImage.Y;
            }
            set
            {
                HandleException(ImGearARTAccessRights.Move);
                if (baseImage.Y != value)
                {
                    int oldValue = baseImage.Y;
                    baseImage.Y = value;
                    OnPropertyChanged("Y", (object)oldValue, (object)value);
                }
            }
        }

        /// <summary>
        /// <para> Sets or returns the width of the bounding rectangle of an image during Resize operation</para>
        /// </summary>
        public int Width
        {
            get
            {
                HandleException(ImGearARTAccessRights.View);
                return baseImage.Width;
            }
            set
            {
                HandleException(ImGearARTAccessRights.Resize);
                if (baseImage.Width != value)
                {
                    int oldValue = baseImage.Width;
                    baseImage.Width = value;
                    OnPropertyChanged("Width", (object)oldValue, (object)value);
                }
            }
        }

        /// <summary>
        /// <para> Sets or returns the height of the bounding rectangle of an image during Resize operation</para>
        /// </summary>
        public int Height
        {
            get
            {
                HandleException(ImGearARTAccessRights.View);
                return baseImage.Height;
            }
            set
            {
                HandleException(ImGearARTAccessRights.Resize);
                if (baseImage.Height != value)
                {
                    int oldValue = baseImage.Height;
                    baseImage.Height = value;
                    OnPropertyChanged("Height", (object)oldValue, (object)value);
                }
            }
        }

        /// <summary>
        /// <para> Gets or sets a value indicating whether the mark is visible or not</para>
        /// </summary>
        public override bool Visible
        {
            get 
            {
                HandleException(ImGearARTAccessRights.View);
                return baseImage.Visible;
            }
            set 
            {
                HandleException(ImGearARTAccessRights.Edit);
                if (baseImage.Visible != value)
                {
                    bool oldValue = baseImage.Visible;
                    baseImage.Visible = value;
                    OnPropertyChanged("Visible", (object)oldValue, (object)value);
                }
            }
        }

        /// <summary>
        /// <para> Gets type of mark</para>
        /// <para> For the ImGearARTImageRef mark the ImGearARTMarkType is defined to IMAGE_REFERENCE. </para>
        /// </summary>
        public override ImGearARTMarkType Type
        {
            get 
            {
                HandleException(ImGearARTAccessRights.View);
                return ImGearARTMarkType.IMAGE_REFERENCE;
            }
        }

        /// <summary>
        /// <para> Returns the minimal rectangle that fully encloses the mark.</para>
        /// If the mark supports arbitrary rotation, the rectangle is in unrotated coordinates, and you should use the BoundingBox property to enclose the actual rendered annotation.
        /// </summary>
        public override ImGearRectangle Bounds
        {
            get 
            {
                HandleException(ImGearARTAccessRights.View);
                return baseImage.Bounds;
            }
        }

        /// <summary>
        /// <para> Sets or returns the path and file name for the referenced image.</para>
        /// </summary>
        public string FileName
        {
            get
            {
                HandleException(ImGearARTAccessRights.View);
                return baseImage.FileName;
            }
            set
            {
                HandleException(ImGearARTAccessRights.Edit);
                // String comparison is by value, so setting the same path again raises no event.
                if (baseImage.FileName != value)
                {
                    string oldValue = baseImage.FileName;
                    baseImage.FileName = value;
                    OnPropertyChanged("FileName", (object)oldValue, (object)value);
                }
            }
        }

        /// <summary>
        /// <para> Sets or returns the initial rotated view of the image</para> 
        /// </summary>
        public ImGearOrientationModes Orientation
        {
            get 
            {
                HandleException(ImGearARTAccessRights.View);
                return baseImage.Orientation;
            }
            set 
            {
                HandleException(ImGearARTAccessRights.Edit);
                if (baseImage.Orientation != value)
                {
                    ImGearOrientationModes oldValue = baseImage.Orientation;
                    baseImage.Orientation = value;
                    OnPropertyChanged("Orientation", (object)oldValue, (object)value);
                }
            }
        }

        /// <summary>
        /// <para> Sets or returns the way the image fills the destination when rendered, during Render operation</para>
        /// <para> FitMode controls the image position after rendering or printing. The following fit modes are supported:</para>
        /// <para>  ImGearFitModes.None - original image is drawn, no scaling takes* place, any portion of the image outside the mark is not drawn. It is the default value.</para>
        /// <para>  ImGearFitModes.BestFit - the scaled image is drawn to maximally fit into the mark*, the image is centered in the mark if the aspect ratio of the image and the mark do not match.</para>
        /// <para>  ImGearFitModes.Height - the scaled image is drawn to the height of the mark. The image is centered in the mark if the aspect ratio of the image and the mark do not match.</para>
        /// <para>  ImGearFitModes.Width - the scaled image is drawn to the width of the mark. The image is centered in the mark if the aspect ratio of the image and the mark* do not match.</para>
        /// <para>  ImGearFitModes.BestFill - the scaled image is drawn to fill the destination mark, and maintains the aspect ratio. If the aspect ratio of the image and the mark do not match, part of the image will be cropped (outside the mark) </para>
        /// <para>  ImGearFitModes.Stretch - the scaled image is drawn to fill the destination mark, but the aspect ratio is not maintained. A round image will become oval, for instance.</para> 
        /// <para> FitMode is overruled by the AlignmentH and AlignmentV properties.</para>
        /// <para> AlignmentH and AlignmentV position the image in the mark to best fit if needed.</para>
        /// </summary>
        public ImGearFitModes FitMode
        {
            get 
            {
                HandleException(ImGearARTAccessRights.View);
                return baseImage.FitMode;
            }
            set 
            {
                HandleException(ImGearARTAccessRights.Edit);
                if (baseImage.FitMode != value)
                {
                    ImGearFitModes oldValue = baseImage.FitMode;
                    baseImage.FitMode = value;
                    OnPropertyChanged("FitMode", (object)oldValue, (object)value);
                }
            }
        }

        /// <summary>
        /// <para> Sets or returns horizontal alignment of a scaled image</para>
        /// 
        /// <para> When the image is scaled it is almost impossible to make the image precisely fit into the mark. </para>
        /// <para> AlignmentH and AlignmentV determine how the image is placed into the mark:</para>
        /// <para>  ImGearAlignmentHModes.LEFT - the image left side is placed flush with the mark left side; any horizontal surplus space is placed on the right side of the image.</para>
        /// <para>  ImGearAlignmentHModes.CENTER - any horizontal surplus space is distributed equally onto the left and right sides of the image.</para>
        /// <para>  ImGearAlignmentHModes.RIGHT - the image right side is placed flush with the mark right side; any horizontal surplus space is placed on the left side of the image.</para>
        /// </summary>
        public ImGearAlignmentHModes AlignmentH
        {
            get 
            {
                HandleException(ImGearARTAccessRights.View);
                return baseImage.AlignmentH;
            }
            set 
            {
                HandleException(ImGearARTAccessRights.Edit);
                if (baseImage.AlignmentH != value)
                {
                    ImGearAlignmentHModes oldValue = baseImage.AlignmentH;
                    baseImage.AlignmentH = value;
                    OnPropertyChanged("AlignmentH", (object)oldValue, (object)value);
                }
            }
        }

        /// <summary>
        /// <para> Sets or returns vertical alignment of a scaled image</para>
        /// 
        /// <para> When the image is scaled it is almost impossible to make the image precisely fit into the mark.</para>
        /// 	
        /// <para> AlignmentH and AlignmentV determine how the image is placed into the mark:</para> 
        /// <para>  ImGearAlignmentVModes.TOP - the image top side is placed flush with the mark top side; any vertical surplus space is placed on the bottom side of the image.</para>
        /// <para>  ImGearAlignmentVModes.CENTER - any vertical surplus space is distributed equally onto the top and bottom sides of the image.</para>
        /// <para>  ImGearAlignmentVModes.BOTTOM - the image bottom side is placed flush with the mark bottom side; any vertical surplus space is placed on the top side of the image.</para>
        /// </summary>
        public ImGearAlignmentVModes AlignmentV
        {
            get 
            {
                HandleException(ImGearARTAccessRights.View);
                return baseImage.AlignmentV;
            }
            set 
            {
                HandleException(ImGearARTAccessRights.Edit);
                if (baseImage.AlignmentV != value)
                {
                    ImGearAlignmentVModes oldValue = baseImage.AlignmentV;
                    baseImage.AlignmentV = value;
                    OnPropertyChanged("AlignmentV", (object)oldValue, (object)value);
                }
            }
        }

        /// <summary>
        /// <para> Sets or returns the image scaling aspect ratio</para>
        /// <para> AspectRatio.Width is always 1</para>
        /// <para> AspectRatio.Height = (Width / BM.Width) / (Height / BM.Height)</para>
        /// 
        /// <para> where BM is BoundingMark, i.e. FileName if ImGearARTImageRef object or Data if ImGearARTImageEmb object.</para>
        /// 
        /// <para> Read/Write</para>
        /// </summary>
        public double AspectRatio
        {
            get 
            {
                HandleException(ImGearARTAccessRights.View);
                return baseImage.AspectRatio;
            }
            set 
            {
                HandleException(ImGearARTAccessRights.Edit);
                if (baseImage.AspectRatio != value)
                {
                    double oldValue = baseImage.AspectRatio;
                    baseImage.AspectRatio = value;
                    OnPropertyChanged("AspectRatio", (object)oldValue, (object)value);
                }
            }
            
        }

        #endregion

        #region System methods
        internal override void WriteToXml(ImGearARTMarkInfo info)
        {
            // The base image data is written first. The file name follows as its own event, tagged
            // through DE.B(4173).
            baseImage.WriteToXml(info);
            // A null or empty file name writes no file-name event.
            if (FileName != null && FileName.Length > 0)
            {
                RawBytesBlock fi = new RawBytesBlock();
                fi._fileName = FileName;
                info.GB(DE.B(4173), fi);
            }
        }

        internal override object GetState()
        {
            return baseImage.GetState();
        }


        internal override void Draw(A.MB curTransInfo, Graphics gr)
        {
            baseImage.Draw(curTransInfo, gr);
        }

        internal override ImGearARTMarkHitTest HitTest(ImGearPoint pt, A.MB curTransInfo, bool noSize)
        {
            return baseImage.HitTest(pt, curTransInfo, noSize);
        }

        /// <summary>
        /// Accepts any mark type without checks.
        /// </summary>
        internal override void VersionInitialize(ImGearARTMarkType type)
        {
        }
        #endregion

        #region ImGearARTMark Methods
        /// <summary>
        /// <para> Moves mark horizontally and/or vertically</para>
        /// <para></para>
        /// <para> <paramref name="offsetX"/> - int</para>
        /// <para> Specifies the horizontal moving offset</para>
        /// 
        /// <para> <paramref name="offsetY"/> - int</para>
        /// <para> Specifies the vertical moving offset</para>
        /// </summary>
        public override void Move(int offsetX, int offsetY)
        {
            // The access check runs before the move, so a denied move leaves the position
            // untouched.
            HandleException(ImGearARTAccessRights.Move);
            baseImage.Move(offsetX, offsetY);
            // X and Y notifications fire only for an axis that actually changed. OnMarkMoved
            // always fires, even for a zero offset.
            if (offsetX != 0) OnPropertyChanged("X");
            if (offsetY != 0) OnPropertyChanged("Y");
            OnMarkMoved(offsetX, offsetY);
        }

        /// <summary>
        /// <para> Rotates mark by the given rotation value</para>
        /// <para></para>
        /// <para> <paramref name="center"/> - ImGearPoint</para>
        /// <para> Center for rotation</para>
        /// 
        /// <para> <paramref name="rotationAngle"/> - ImGearRotationValues</para>
        /// <para> The angle for rotation</para>
        /// </summary>
        public override void Rotate(ImGearPoint center, ImGearRotationValues rotationAngle)
        {
            baseImage.Rotate(center, rotationAngle);
            OnMarkRotated(center, rotationAngle);
        }

        /// <summary>
        /// <para> Flips mark horizontally or/and vertically</para>
        /// <para></para>
        /// <para> <paramref name="center"/> - ImGearPoint</para>
        /// <para> Center for flip</para>
        /// 
        /// <para> <paramref name="flipMode"/> - ImGearFlipModes</para>
        /// <para> The flip mode. The following flip modes are supported:</para>
        /// <para>    ImGearFlipModes.None - this value specifies the Normal orientation. Nothing is done.</para> 
        /// <para>    ImGearFlipModes.HORIZONTAL - this value specifies flipping across vertical axes.
        /// The points that lie to the left of the vertical axes are flipped to the right and vice versa.</para> 
        /// <para>    ImGearFlipModes.VERTICAL - this value specifies flipping across horizontal axes.
        /// The points that lie above the horizontal axes are flipped to down and vice versa.</para> 
        /// </summary>
        public override void Flip(ImGearPoint center, ImGearFlipModes flipMode)
        {
            baseImage.Flip(center, flipMode);
            OnMarkFlipped(center, flipMode);
        }

        /// <summary>
        /// <para> Scales mark horizontally and/or vertically</para>
        /// <para></para>
        /// <para> <paramref name="scaleX"/> - double</para>
        /// <para> Horizontal scaling factor</para>
        /// 
        /// <para> <paramref name="scaleY"/> - double</para>
        /// <para> Vertical scaling factor</para>
        /// </summary>
        public override void Scale(double scaleX, double scaleY)
        {
            // The flag tells whether this call opened the transaction. Only then does it end it,
            // so a Scale nested in an outer transaction leaves closing to the caller.
            bool flag = StartTransaction();

            ImGearRectangle rect = baseImage.Bounds;
            // The scaled bounds are applied through the public setters. Each setter does its own
            // Move or Resize rights check and raises its own change event inside the transaction.
            rect = ND(rect, scaleX, scaleY);
            X = rect.Left; Y = rect.Top; Width = rect.Width; Height = rect.Height;

            if (flag) EndTransaction();
            // The scaled event fires after the transaction has ended.
            OnMarkScaled(scaleX, scaleY);
        }

        /// <summary>
        /// <para> Returns the bounding box of a mark. </para>
        /// <para> The bounding box of a mark is the maximum rectangle that fully encloses the mark even if it is hardly discernable (e.g., a dot mark). </para>
        /// <para> If the mark supports arbitrary rotation, the rectangle is in unrotated coordinates and you should use GetRenderBounds to enclose the actual rendered mark.</para>
        /// <para></para>
        /// <para> <paramref name="pageDisplay"/> - IImGearPageDisplay</para> 
        /// <para> The page display to which the mark is current applied</para>
        /// 
        /// <para> <returns> ImGearRectangle object. </returns></para>
        /// </summary>
        public override ImGearRectangle GetRenderBounds(IImGearPageDisplay pageDisplay)
        {
            return baseImage.GetRenderBounds(pageDisplay);
        }

        internal override void ApplyState(A.NB p)
        {
            baseImage.ApplyState(p);
        }

        internal override void ResetState()
        {
            baseImage.ResetState();
        }

        #endregion
    }
}
