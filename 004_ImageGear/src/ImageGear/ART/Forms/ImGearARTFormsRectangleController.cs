using System;
using System.Collections.Generic;
using System.Windows.Forms;
using ImageGear.Core;
using System.Drawing;
using ImageGear.Display;

namespace ImageGear.ART.Forms
{
	/// <summary>
	///	Base class for any mark controller that acts based on a rectangle.
	/// </summary>
	public abstract class ImGearARTFormsRectangleController : ImGearARTFormsMarkController
	{

		#region --- constructor ---

		/// <summary>
		/// Initializes a new instance.
		/// </summary>
		protected ImGearARTFormsRectangleController()
		{
		}

		#endregion

		#region --- ImGearARTFormsMarkController overrides ---

		/// <summary>
		/// Manage the cursor when the mouse is encapsulated within the bounds of the
		/// mark and no button is pressed.
		/// </summary>
		/// <param name="mark">
		/// The mark being manipulated.
		/// </param>
		/// <param name="mousePoint">
		/// The point of the live mouse.
		/// </param>
		/// <param name="markControllerData">
		/// Data about the mark controller.
		/// </param>
		public override void ManageCursor(ImGearARTMark mark, ImGearPoint mousePoint,
			ImGearARTFormsMarkControllerData markControllerData)
		{
			// Only the hotspot search runs here; it records ResizeType and Cursor in
			// markControllerData and leaves the mark untouched, so the bool result is not needed.
			InternalLocateHotSpot(mark.Bounds, mousePoint, markControllerData);
		}

		/// <summary>
		/// Resize the mark based on a new point.
		/// </summary>
		/// <param name="mark">
		/// The mark being manipulated.
		/// </param>
		/// <param name="point">
		/// The new point to manipulate the size of the mark with.
		/// </param>
		/// <param name="markControllerData">
		/// Data about the mark controller.
		/// </param>
		public override void Resize(ImGearARTMark mark, ImGearPoint point,
			ImGearARTFormsMarkControllerData markControllerData)
		{
			// Bounds is edited as a local copy and only written back through UpdateBounds, so a
			// subclass that does not override UpdateBounds never sees the resize.
			ImGearRectangle bounds = mark.Bounds;
			// ResizeType must already have been set by a previous hotspot search; a value outside
			// the eight handled directions leaves the bounds as they are.
			InternalResize(ref bounds, point, markControllerData);
			UpdateBounds(mark, bounds);
		}

		/// <summary>
		/// Update a mark's Bounds.
		/// </summary>
		/// <param name="mark">
		/// Mark whose bounds to update.
		/// </param>
		/// <param name="newBounds">New bounds for the mark.</param>
		public virtual void UpdateBounds(ImGearARTMark mark, IImGearRectangle newBounds)
		{			
		}

		/// <summary>
		/// Draw the mark's preview.
		/// </summary>
		///
		/// <param name="points">
		/// An array containing the points where the mouse has traveled 
		/// on the Annotator.
		/// </param>
		/// <param name="previewData"> 
		/// An ImGearARTFormsPreviewData object.
		/// The ImGearARTFormsPreviewData class contains all the information that you are likely to need to 
		/// correctly draw the appropriate preview in your ImGearARTFormsMarkController.
		/// </param>
		public override void DrawPreview(IEnumerable<ImGearPoint> points, 
			ImGearARTFormsPreviewData previewData)
		{
			// Only the first two points are read by the preview, so a drag path with more points
			// draws from its first two entries.
			InternalDrawPreviewRectangle(previewData.Graphics, GetArrayOfPoints(points));		
		}

		/// <summary>
		/// Returns true if the supplied points are enough to create the related mark.
		/// For example, a rectangle ART mark controller will return true when at least
		/// 2 points are supplied.
		/// </summary>
		///
		/// <param name="points">
		/// An array containing the points where the mouse has traveled 
		/// on the Annotator.
		/// </param>
		/// <param name="createData"> 
		/// An ImGearARTFormsCreateMarkData object.
		/// The ImGearARTFormsCreateMarkData class contains all the information that you are 
		/// likely to need to correctly determine whether or not the number of supplied
		/// points is enough to create the related ART mark.
		/// </param>
		/// <returns>
		/// Returns true when sufficient points are supplied and a mark can be created
		/// with these points, otherwise returns false.
		/// </returns>
		public override bool CanCreateMark(IEnumerable<ImGearPoint> points, 
			ImGearARTFormsCreateMarkData createData)
		{									  
			// Two points fix both opposite corners; with fewer the drawing helpers would index
			// past the end of the array.
			return (GetArrayOfPoints(points).GetLength(0) >= 2);
		}

		#endregion
		
		#region --- internal methods ---

		/// <summary>
		/// Draws the mark filled
		/// </summary>
		/// <param name="g">
		/// Graphics to draw on
		/// </param>
		/// <param name="points">
		/// The array of points representing top left and lower right
		/// corners of the rectangle in Annotator co-ordinates.
		/// </param>
		internal static void InternalDrawRectangle(Graphics g,
			IEnumerable<ImGearPoint> points)
		{
			// Needs at least two points; the rectangle spans the first two, whichever order the
			// corners come in.
			ImGearPoint[] convertedPoints = GetArrayOfPoints(points);

			// The pen is created on each call and not disposed here.
			Pen pen = new Pen(PreviewColor);

			// Width and height add 1 so both end pixels are covered: corners at 10 and 14 give a
			// width of 5.
			g.DrawRectangle(pen,
				Math.Min(convertedPoints[0].X, convertedPoints[1].X),
				Math.Min(convertedPoints[0].Y, convertedPoints[1].Y),
				Math.Abs(convertedPoints[1].X - convertedPoints[0].X) + 1,
				Math.Abs(convertedPoints[1].Y - convertedPoints[0].Y) + 1);
		}

		/// <summary>
		/// Draws the rectangle preview.
		/// </summary>
		/// <param name="g">
		/// Graphics to draw on
		/// </param>
		/// <param name="points">
		/// The array of points representing top left and lower right
		/// corners of the rectangle in Annotator co-ordinates.
		/// </param>
		internal static void InternalDrawPreviewRectangle(Graphics g,
			ImGearPoint[] points)
		{
			// Same two-corner rule as the outline version, but filled; points beyond the second
			// are ignored.
			ImGearPoint[] convertedPoints = GetArrayOfPoints(points);

			// The brush is created on each call and not disposed here.
			SolidBrush solidBrush = new SolidBrush(PreviewColor);

			// The +1 keeps a zero-size drag visible as a single pixel instead of nothing.
			g.FillRectangle(solidBrush,
				Math.Min(convertedPoints[0].X, convertedPoints[1].X),
				Math.Min(convertedPoints[0].Y, convertedPoints[1].Y),
				Math.Abs(convertedPoints[1].X - convertedPoints[0].X) + 1,
				Math.Abs(convertedPoints[1].Y - convertedPoints[0].Y) + 1);
		}


		/// <summary>
		/// Locate each hotspot based on the position of the mouse.
		/// </summary>
		/// <param name="markBounds">The bounding rectangle of the mark.</param>
		/// <param name="mousePoint">The location of the mouse.</param>
		/// <param name="markControllerData">Contains the Annotator and Page in which the location is calculated.</param>
		internal static bool InternalLocateHotSpot(ImGearRectangle markBounds,
			ImGearPoint mousePoint, ImGearARTFormsMarkControllerData markControllerData)
		{
			int xPos = mousePoint.X;
			int yPos = mousePoint.Y;

			// We'll start with the northwest corner and work clockwise, building the array
			// so that we can turn the points into Annotator points.
			ImGearPoint[] points = new ImGearPoint[16];
			// Sixteen probe points: every pairing of Left±precision or Right±precision with
			// Top±precision or Bottom±precision, giving a band of twice ClickPrecision around each
			// edge.
			points[0].X = markBounds.Left - markControllerData.ClickPrecision;
			points[0].Y = markBounds.Top - markControllerData.ClickPrecision;
			points[1].X = markBounds.Left - markControllerData.ClickPrecision;
			points[1].Y = markBounds.Top + markControllerData.ClickPrecision;
			points[2].X = markBounds.Left - markControllerData.ClickPrecision;
			points[2].Y = markBounds.Bottom - markControllerData.ClickPrecision;
			points[3].X = markBounds.Left - markControllerData.ClickPrecision;
			points[3].Y = markBounds.Bottom + markControllerData.ClickPrecision;
			points[4].X = markBounds.Left + markControllerData.ClickPrecision;
			points[4].Y = markBounds.Top - markControllerData.ClickPrecision;
			points[5].X = markBounds.Left + markControllerData.ClickPrecision;
			points[5].Y = markBounds.Top + markControllerData.ClickPrecision;
			points[6].X = markBounds.Left + markControllerData.ClickPrecision;
			points[6].Y = markBounds.Bottom - markControllerData.ClickPrecision;
			points[7].X = markBounds.Left + markControllerData.ClickPrecision;
			points[7].Y = markBounds.Bottom + markControllerData.ClickPrecision;
			points[8].X = markBounds.Right - markControllerData.ClickPrecision;
			points[8].Y = markBounds.Top - markControllerData.ClickPrecision;
			points[9].X = markBounds.Right - markControllerData.ClickPrecision;
			points[9].Y = markBounds.Top + markControllerData.ClickPrecision;
			points[10].X = markBounds.Right - markControllerData.ClickPrecision;
			points[10].Y = markBounds.Bottom - markControllerData.ClickPrecision;
			points[11].X = markBounds.Right - markControllerData.ClickPrecision;
			points[11].Y = markBounds.Bottom + markControllerData.ClickPrecision;
			points[12].X = markBounds.Right + markControllerData.ClickPrecision;
			points[12].Y = markBounds.Top - markControllerData.ClickPrecision;
			points[13].X = markBounds.Right + markControllerData.ClickPrecision;
			points[13].Y = markBounds.Top + markControllerData.ClickPrecision;
			points[14].X = markBounds.Right + markControllerData.ClickPrecision;
			points[14].Y = markBounds.Bottom - markControllerData.ClickPrecision;
			points[15].X = markBounds.Right + markControllerData.ClickPrecision;
			points[15].Y = markBounds.Bottom + markControllerData.ClickPrecision;

			// The probes are shifted in device units and then turned into image units in place, so
			// the tolerance stays constant on screen at any zoom.
			using (Graphics graphics = markControllerData.Annotator.PageView.CreateGraphics())
				markControllerData.Annotator.Page.ConvertCoordinates(
					markControllerData.Annotator.PageView,
					markControllerData.Annotator.PageView.Display,
					graphics,
					ImGearCoordConvModes.DEVICE_TO_IMAGE,
					points);

			// After conversion a rotated or flipped page can put the points in a different order;
			// sorting restores a fixed order so the index tests below mean the same thing for
			// every orientation.
			NameComparer comparer = new NameComparer();
			Array.Sort(points, comparer);

			// We can now see if the mouse has landed on one of the 8 corners.

			// Northwest
			if ((xPos >= points[0].X) && (xPos <= points[7].X) &&
				(yPos >= points[0].Y) && (yPos <= points[7].Y) &&
				(xPos >= points[0].X) && (xPos <= points[13].X) &&
				(yPos >= points[0].Y) && (yPos <= points[13].Y))
			{
				// The hit is found in screen terms but the resize acts on the unrotated mark
				// bounds, so the handle is translated through the page orientation. TopLeft is the
				// identity case.
				switch (OrientationCorrection(markControllerData))
				{
					case ImGearOrientationModes.TopLeft:
						markControllerData.ResizeType = ImGearARTFormsResizeType.NorthWest;
						break;

					case ImGearOrientationModes.RightTop:
						markControllerData.ResizeType = ImGearARTFormsResizeType.SouthWest;
						break;

					case ImGearOrientationModes.BottomRight:
						markControllerData.ResizeType = ImGearARTFormsResizeType.SouthEast;
						break;

					case ImGearOrientationModes.LeftBottom:
						markControllerData.ResizeType = ImGearARTFormsResizeType.NorthEast;
						break;

					case ImGearOrientationModes.LeftTop:
						markControllerData.ResizeType = ImGearARTFormsResizeType.NorthWest;
						break;

					case ImGearOrientationModes.RightBottom:
						markControllerData.ResizeType = ImGearARTFormsResizeType.SouthEast;
						break;

					case ImGearOrientationModes.TopRight:
						markControllerData.ResizeType = ImGearARTFormsResizeType.NorthEast;
						break;

					case ImGearOrientationModes.BottomLeft:
						markControllerData.ResizeType = ImGearARTFormsResizeType.SouthWest;
						break;
				}
				// The cursor reflects the on-screen diagonal, so it does not follow the
				// orientation remapping above.
				markControllerData.Cursor = Cursors.SizeNWSE;

				return true;
			}

			// Southeast
			if ((xPos >= points[8].X) && (xPos <= points[15].X) &&
				(yPos >= points[8].Y) && (yPos <= points[15].Y) &&
				(xPos >= points[2].X) && (xPos <= points[15].X) &&
				(yPos >= points[2].Y) && (yPos <= points[15].Y))
			{
				switch (OrientationCorrection(markControllerData))
				{
					case ImGearOrientationModes.TopLeft:
						markControllerData.ResizeType = ImGearARTFormsResizeType.SouthEast;
						break;
			
					case ImGearOrientationModes.RightTop:
						markControllerData.ResizeType = ImGearARTFormsResizeType.NorthEast;
						break;
			
					case ImGearOrientationModes.BottomRight:
						markControllerData.ResizeType = ImGearARTFormsResizeType.NorthWest;
						break;
			
					case ImGearOrientationModes.LeftBottom:
						markControllerData.ResizeType = ImGearARTFormsResizeType.SouthWest;
						break;
			
					case ImGearOrientationModes.LeftTop:
						markControllerData.ResizeType = ImGearARTFormsResizeType.SouthEast;
						break;
			
					case ImGearOrientationModes.RightBottom:
						markControllerData.ResizeType = ImGearARTFormsResizeType.NorthWest;
						break;
			
					case ImGearOrientationModes.TopRight:
						markControllerData.ResizeType = ImGearARTFormsResizeType.SouthWest;
						break;

					case ImGearOrientationModes.BottomLeft:
						markControllerData.ResizeType = ImGearARTFormsResizeType.NorthEast;
						break;
				}
				markControllerData.Cursor = Cursors.SizeNWSE;

				return true;
			}

			// Southwest
			if ((xPos >= points[0].X) && (xPos <= points[7].X) &&
				(yPos >= points[0].Y) && (yPos <= points[7].Y) &&
				(xPos >= points[2].X) && (xPos <= points[15].X) &&
				(yPos >= points[2].Y) && (yPos <= points[15].Y))
			{
				switch (OrientationCorrection(markControllerData))
				{
					case ImGearOrientationModes.TopLeft:
						markControllerData.ResizeType = ImGearARTFormsResizeType.SouthWest;
						break;

					case ImGearOrientationModes.RightTop:
						markControllerData.ResizeType = ImGearARTFormsResizeType.SouthEast;
						break;

					case ImGearOrientationModes.BottomRight:
						markControllerData.ResizeType = ImGearARTFormsResizeType.NorthEast;
						break;

					case ImGearOrientationModes.LeftBottom:
						markControllerData.ResizeType = ImGearARTFormsResizeType.NorthWest;
						break;

					case ImGearOrientationModes.LeftTop:
						markControllerData.ResizeType = ImGearARTFormsResizeType.NorthEast;
						break;

					case ImGearOrientationModes.RightBottom:
						markControllerData.ResizeType = ImGearARTFormsResizeType.SouthWest;
						break;

					case ImGearOrientationModes.TopRight:
						markControllerData.ResizeType = ImGearARTFormsResizeType.SouthEast;
						break;

					case ImGearOrientationModes.BottomLeft:
						markControllerData.ResizeType = ImGearARTFormsResizeType.NorthWest;
						break;
				}
				markControllerData.Cursor = Cursors.SizeNESW;

				return true;
			}

			// Northeast
			if ((xPos >= points[8].X) && (xPos <= points[15].X) &&
				(yPos >= points[8].Y) && (yPos <= points[15].Y) &&
				(xPos >= points[0].X) && (xPos <= points[13].X) &&
				(yPos >= points[0].Y) && (yPos <= points[13].Y))
			{
				switch (OrientationCorrection(markControllerData))
				{
					case ImGearOrientationModes.TopLeft:
						markControllerData.ResizeType = ImGearARTFormsResizeType.NorthEast;
						break;

					case ImGearOrientationModes.RightTop:
						markControllerData.ResizeType = ImGearARTFormsResizeType.NorthWest;
						break;

					case ImGearOrientationModes.BottomRight:
						markControllerData.ResizeType = ImGearARTFormsResizeType.SouthWest;
						break;

					case ImGearOrientationModes.LeftBottom:
						markControllerData.ResizeType = ImGearARTFormsResizeType.SouthEast;
						break;

					case ImGearOrientationModes.LeftTop:
						markControllerData.ResizeType = ImGearARTFormsResizeType.SouthWest;
						break;

					case ImGearOrientationModes.RightBottom:
						markControllerData.ResizeType = ImGearARTFormsResizeType.NorthEast;
						break;

					case ImGearOrientationModes.TopRight:
						markControllerData.ResizeType = ImGearARTFormsResizeType.NorthWest;
						break;

					case ImGearOrientationModes.BottomLeft:
						markControllerData.ResizeType = ImGearARTFormsResizeType.SouthEast;
						break;
				}
				markControllerData.Cursor = Cursors.SizeNESW;

				return true;
			}


			// Check the sides...

			// West
			if ((xPos >= points[0].X) && (xPos <= points[7].X) &&
				(yPos >= points[0].Y) && (yPos <= points[7].Y))
			{
				switch (OrientationCorrection(markControllerData))
				{
					case ImGearOrientationModes.TopLeft:
						markControllerData.ResizeType = ImGearARTFormsResizeType.West;
						break;

					case ImGearOrientationModes.RightTop:
						markControllerData.ResizeType = ImGearARTFormsResizeType.South;
						break;

					case ImGearOrientationModes.BottomRight:
						markControllerData.ResizeType = ImGearARTFormsResizeType.East;
						break;

					case ImGearOrientationModes.LeftBottom:
						markControllerData.ResizeType = ImGearARTFormsResizeType.North;
						break;

					case ImGearOrientationModes.LeftTop:
						markControllerData.ResizeType = ImGearARTFormsResizeType.North;
						break;

					case ImGearOrientationModes.RightBottom:
						markControllerData.ResizeType = ImGearARTFormsResizeType.South;
						break;

					case ImGearOrientationModes.TopRight:
						markControllerData.ResizeType = ImGearARTFormsResizeType.East;
						break;

					case ImGearOrientationModes.BottomLeft:
						markControllerData.ResizeType = ImGearARTFormsResizeType.West;
						break;
				}
				markControllerData.Cursor = Cursors.SizeWE;

				return true;
			}

			// East
			if ((xPos >= points[8].X) && (xPos <= points[15].X) &&
				(yPos >= points[8].Y) && (yPos <= points[15].Y))
			{
				switch (OrientationCorrection(markControllerData))
				{
					case ImGearOrientationModes.TopLeft:
						markControllerData.ResizeType = ImGearARTFormsResizeType.East;
						break;

					case ImGearOrientationModes.RightTop:
						markControllerData.ResizeType = ImGearARTFormsResizeType.North;
						break;

					case ImGearOrientationModes.BottomRight:
						markControllerData.ResizeType = ImGearARTFormsResizeType.West;
						break;

					case ImGearOrientationModes.LeftBottom:
						markControllerData.ResizeType = ImGearARTFormsResizeType.South;
						break;

					case ImGearOrientationModes.LeftTop:
						markControllerData.ResizeType = ImGearARTFormsResizeType.South;
						break;

					case ImGearOrientationModes.RightBottom:
						markControllerData.ResizeType = ImGearARTFormsResizeType.North;
						break;

					case ImGearOrientationModes.TopRight:
						markControllerData.ResizeType = ImGearARTFormsResizeType.West;
						break;

					case ImGearOrientationModes.BottomLeft:
						markControllerData.ResizeType = ImGearARTFormsResizeType.East;
						break;
				}
				markControllerData.Cursor = Cursors.SizeWE;

				return true;
			}


			// North
			if ((xPos >= points[0].X) && (xPos <= points[13].X) &&
				(yPos >= points[0].Y) && (yPos <= points[13].Y))
			{
				switch (OrientationCorrection(markControllerData))
				{
					case ImGearOrientationModes.TopLeft:
						markControllerData.ResizeType = ImGearARTFormsResizeType.North;
						break;

					case ImGearOrientationModes.RightTop:
						markControllerData.ResizeType = ImGearARTFormsResizeType.West;
						break;

					case ImGearOrientationModes.BottomRight:
						markControllerData.ResizeType = ImGearARTFormsResizeType.South;
						break;

					case ImGearOrientationModes.LeftBottom:
						markControllerData.ResizeType = ImGearARTFormsResizeType.East;
						break;

					case ImGearOrientationModes.LeftTop:
						markControllerData.ResizeType = ImGearARTFormsResizeType.West;
						break;

					case ImGearOrientationModes.RightBottom:
						markControllerData.ResizeType = ImGearARTFormsResizeType.East;
						break;

					case ImGearOrientationModes.TopRight:
						markControllerData.ResizeType = ImGearARTFormsResizeType.North;
						break;

					case ImGearOrientationModes.BottomLeft:
						markControllerData.ResizeType = ImGearARTFormsResizeType.South;
						break;
				}
				markControllerData.Cursor = Cursors.SizeNS;

				return true;
			}


			// South
			if ((xPos >= points[2].X) && (xPos <= points[15].X) &&
				(yPos >= points[2].Y) && (yPos <= points[15].Y))
			{
				switch (OrientationCorrection(markControllerData))
				{
					case ImGearOrientationModes.TopLeft:
						markControllerData.ResizeType = ImGearARTFormsResizeType.South;
						break;

					case ImGearOrientationModes.RightTop:
						markControllerData.ResizeType = ImGearARTFormsResizeType.East;
						break;

					case ImGearOrientationModes.BottomRight:
						markControllerData.ResizeType = ImGearARTFormsResizeType.North;
						break;

					case ImGearOrientationModes.LeftBottom:
						markControllerData.ResizeType = ImGearARTFormsResizeType.West;
						break;

					case ImGearOrientationModes.LeftTop:
						markControllerData.ResizeType = ImGearARTFormsResizeType.East;
						break;

					case ImGearOrientationModes.RightBottom:
						markControllerData.ResizeType = ImGearARTFormsResizeType.West;
						break;

					case ImGearOrientationModes.TopRight:
						markControllerData.ResizeType = ImGearARTFormsResizeType.South;
						break;

					case ImGearOrientationModes.BottomLeft:
						markControllerData.ResizeType = ImGearARTFormsResizeType.North;
						break;
				}
				markControllerData.Cursor = Cursors.SizeNS;

				return true;
			}

			// False means the mouse is over no handle, and ResizeType and Cursor keep their
			// previous values.
			return false;
		}
		/// <summary>
		/// Flip the page correction to the equivalent non-flipped state.
		/// </summary>
		/// <param name="correction">
		/// The correction to flip.
		/// </param>
		/// <returns>
		/// The flipped position.
		/// </returns>
		internal static ImGearOrientationModes InternalFlipCorrection(ImGearOrientationModes correction)
		{
			// Flip the page correction to the equivalent non-flipped state.

			ImGearOrientationModes flippedCorrection = ImGearOrientationModes.TopLeft;
			// Only RightTop and LeftBottom swap with each other; every other mode maps to itself.
			// Any unlisted value gives TopLeft.
			switch (correction)
			{
				case ImGearOrientationModes.TopLeft :
					flippedCorrection = ImGearOrientationModes.TopLeft;
					break;

				case ImGearOrientationModes.TopRight :
					flippedCorrection = ImGearOrientationModes.TopRight;
					break;

				case ImGearOrientationModes.BottomRight :
					flippedCorrection = ImGearOrientationModes.BottomRight;
					break;

				case ImGearOrientationModes.BottomLeft :
					flippedCorrection = ImGearOrientationModes.BottomLeft;
					break;

				case ImGearOrientationModes.LeftTop :
					flippedCorrection = ImGearOrientationModes.LeftTop;
					break;

				case ImGearOrientationModes.RightTop :
					flippedCorrection = ImGearOrientationModes.LeftBottom;
					break;
						
				case ImGearOrientationModes.RightBottom :
					flippedCorrection = ImGearOrientationModes.RightBottom;
					break;

				case ImGearOrientationModes.LeftBottom :
					flippedCorrection = ImGearOrientationModes.RightTop;
					break;
			}
			
			return flippedCorrection;
		}
		
		/// <summary>
		/// Sets the bounds as it would be expected.  
		/// Explained: While drawing a single shape in the annotator - one does one cosmetic draw and one resize.
		/// There is nothing more to the actual size because if you continue to drag, you are only resizing
		/// the shape based on that point.  However, the measurements set the defalt values
		/// and then also resizes.  If you drew from 30,30 to 100,100 and then dragged from 100,100
		/// to 100,-20, you would previously end up with a rectangle from 30,30 to 100,-20
		/// This method corrects the problem, by updating the Top, Left, Bottom, and Right parameters
		/// based on the final results.
		/// </summary>
		/// <param name="mark">
		/// The mark being manipulated.
		/// </param>
		internal override void FinalizeBounds(ImGearARTMark mark)
		{
			// The local copy is needed because the swaps below go through property setters and are
			// written back in one UpdateBounds call.
			ImGearRectangle bounds = mark.Bounds;

			// The resize in measurements can make these negative (reversed)
			// Flip the values back to their proper direction.
			if (bounds.Width < 0)
			{
				int swapper = bounds.Right;
				bounds.Right = bounds.Left;
				bounds.Left = swapper;
			}
			
			if (bounds.Height < 0)
			{
				int swapper = bounds.Top;
				bounds.Top = bounds.Bottom;
				bounds.Bottom = swapper;
			}

			// Called even when nothing was swapped, so subclasses always get one final bounds
			// update.
			UpdateBounds(mark, bounds);
		}

		#endregion
		
		// the names the controllers call the drawing and point helpers by
		internal static void J(Graphics g, IEnumerable<ImGearPoint> points)
		{
			InternalDrawRectangle(g, points);
		}

		internal static ImGearPoint[] GetArrayOfPoints(IEnumerable<ImGearPoint> points)
		{
			return CreatePoints(points);
		}

		/// <summary>
		/// The page correction a handle hit is translated through: the combined orientation of
		/// page, display and image, flipped to its non-flipped equivalent.
		/// </summary>
		internal static ImGearOrientationModes OrientationCorrection(ImGearARTFormsMarkControllerData markControllerData)
		{
			return InternalFlipCorrection(GetCombinedOrientation(markControllerData));
		}

		/// <summary>
		/// The orientation a new mark takes on a page of the given orientation: the one that,
		/// combined with the page's, gives the upright TOP_LEFT, so the mark reads upright.
		/// </summary>
		internal static ImGearOrientationModes M(ImGearOrientationModes pageOrientation)
		{
			foreach (ImGearOrientationModes mode in Enum.GetValues(typeof(ImGearOrientationModes)))
			{
				if (ImGearOrientation.Combine(new ImGearOrientation(pageOrientation), new ImGearOrientation(mode)).Value == ImGearOrientationModes.TOP_LEFT)
				{
					return mode;
				}
			}
			return ImGearOrientationModes.TOP_LEFT;
		}

		#region --- private methods ---
		/// <summary>
		/// Resizes the supplied rectangle.
		/// </summary>
		/// <param name="rectangle">
		/// The rectangle on which the resizing takes place.
		/// </param>
		/// <param name="point">
		/// The point to the mouse.
		/// </param>
		/// <param name="markControllerData">
		/// Contains the Annotator or PageView and Page where the
		/// resize is taking place.
		/// </param>
		static private void InternalResize(ref ImGearRectangle rectangle,
			ImGearPoint point, ImGearARTFormsMarkControllerData markControllerData)
		{
			// Right and Bottom are inclusive here: Right = Left + Width - 1.
			int left = rectangle.Left;
			int top = rectangle.Top;
			int width = rectangle.Width;
			int height = rectangle.Height;

			switch (markControllerData.ResizeType)
			{
				case ImGearARTFormsResizeType.West:
					// Moving the left edge keeps Right fixed. Left 30 width 71 (Right 100),
					// point.X 50 gives width 51.
					width -= point.X - left;
					left = point.X;
					break;

				case ImGearARTFormsResizeType.East:
					// This reduces to width = point.X - left + 1, so the right edge lands on
					// point.X. Left 30, point.X 100 gives width 71.
					width += point.X - left - width + 1;
					break;

				case ImGearARTFormsResizeType.North:
					// Works like West on the vertical axis: Bottom stays fixed and top moves to
					// point.Y.
					height -= point.Y - top;
					top = point.Y;
					break;

				case ImGearARTFormsResizeType.South:
					// Height becomes point.Y - top + 1; a point above top gives zero or a negative
					// height, which FinalizeBounds later swaps back.
					height += point.Y - top - height + 1;
					break;

				case ImGearARTFormsResizeType.NorthWest:
					height -= point.Y - top;
					top = point.Y;
					width -= point.X - left;
					left = point.X;
					break;

				case ImGearARTFormsResizeType.NorthEast:
					height -= point.Y - top;
					top = point.Y;
					width += point.X - left - width + 1;
					break;

				case ImGearARTFormsResizeType.SouthWest:
					height += point.Y - top - height + 1;
					width -= point.X - left;
					left = point.X;
					break;

				case ImGearARTFormsResizeType.SouthEast:
					height += point.Y - top - height + 1;
					width += point.X - left - width + 1;
					break;
			}

			// Right and Bottom are rebuilt from width and height, so a negative size shows up as
			// Right < Left rather than being clamped.
			rectangle.Left = left;
			rectangle.Top = top;
			rectangle.Right = left + width - 1;
			rectangle.Bottom = top + height - 1;
		}
		#endregion
	}
}
