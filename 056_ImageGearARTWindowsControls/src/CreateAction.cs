/*
 * Builds a new annotation mark from a mouse gesture. While the user drags, Draw checks the first
 * point against the interaction area, lets the limiter adjust the points and hands them to a
 * WpfCreator for a live preview. Complete converts the points to image coordinates and builds a
 * mark of the chosen type with fixed colors. It then raises the annotator's pre-create event and,
 * unless that is cancelled, adds, selects and announces the mark. The preview is cleared at the
 * end of Complete.
 */
using System;
using System.Linq;
using System.IO;

using Microsoft.Win32;

using ImageGear.Core;
using ImageGear.Formats;

namespace ImageGear.ART.Windows.Controls
{
	// CreateMark event arguments.

	class CreateMarkEventArgs : EventArgs
	{
		internal CreateMarkEventArgs(ImGearARTMark mark)
		{
			Mark = mark;
		}

		internal ImGearARTMark Mark { get; set; }
	}

	class CreateAction : Action
	{
		#region Constants

		// Annotation opacity.

		const int _opacity = 127;

		// FreeLine mark point size.

		const int _pointSize = 1;

		// Text mark font attributes.

		const string _fontName = "Arial";

		const float _fontSize = (float)11.25;

		const ImGearARTFontStyles _fontStyle = ImGearARTFontStyles.None;

		#endregion

		#region Internal events

		// CreateMark event.

		internal delegate void CreateMarkEventHandler(object sender, CreateMarkEventArgs e);

		/// <summary>
		/// Raised after a mark has been added to the page and selected; the argument carries the
		/// mark as read back from the page.
		/// </summary>
		internal event CreateMarkEventHandler CreateMark;

		#endregion

		public CreateAction(Annotator annotator, ImGearARTPage page, ImGearARTMarkType markType)
			: base(annotator, page)
		{
			_markType = markType;
			// The creator keeps the preview painter for this mark type until its Clear call, so
			// each CreateAction drives one preview.
			_creator = new WpfCreator(markType, annotator.Settings);
			_measurementUnits = new MeasurementUnitCollection();
		}

		public ImGearARTMarkType MarkType
		{
			get
			{
				return _markType;
			}
		}

		/// <summary>
		/// Groups the four mark types built from a variable list of clicked points; FreeLine is
		/// reported separately by IsFreeLine.
		/// </summary>
		public bool IsPolymark
		{
			get
			{
				return _markType == ImGearARTMarkType.Polygon
					|| _markType == ImGearARTMarkType.Polyline
					|| _markType == ImGearARTMarkType.Curve
					|| _markType == ImGearARTMarkType.PolyRuler;
			}
		}

		public bool IsFreeLine
		{
			get
			{
				return _markType == ImGearARTMarkType.FreeLine;
			}
		}

		public bool IsProtractor
		{
			get
			{
				return _markType == ImGearARTMarkType.Protractor;
			}
		}

		public bool IsImage
		{
			get
			{
				return _markType == ImGearARTMarkType.Image;
			}
		}

		public override void Draw(ImGearPoint[] points)
		{
			ImGearPoint[] pt = ConvertToImage(points);

			// Only the first converted point is tested; if the gesture starts outside the allowed
			// area, nothing is previewed.
			if ( InteractionLimiter.IsPointOutOfArea(pt[0]) )
				return;

			// The limiter receives the raw screen points, so the preview is drawn in the page
			// view's screen coordinates.
			ImGearPoint[] newPoints = InteractionLimiter.EvaluateD(points);

			_creator.Draw(_annotator.PageView, newPoints);
		}

		public override void Complete(ImGearPoint[] points)
		{
			// Every mark type here needs at least a start and an end point, so a single click
			// creates nothing.
			if ( points.Length < 2 )
				return;

			ImGearARTMark mark = null;
			ImGearPoint[] pt = ConvertToImage(points);

			if ( InteractionLimiter.IsPointOutOfArea(pt[0]) )
				return;

			// Lets the limiter adjust the image-space points before any geometry is taken from
			// them.
			InteractionLimiter.Evaluate(pt);

			// Bounding box of the first two points, inclusive of both ends: points (10,20) and
			// (4,30) give left 4, top 20, width 7, height 11. Only box-shaped marks use it; poly
			// marks use all points.
			ImGearRectangle rect = new ImGearRectangle(
				Math.Min(pt[0].X, pt[1].X), Math.Min(pt[0].Y, pt[1].Y),
				Math.Abs(pt[1].X - pt[0].X) + 1, Math.Abs(pt[1].Y - pt[0].Y) + 1
			);

			switch ( _markType )
			{
				case ImGearARTMarkType.Ellipse:
				{
					ImGearRGBQuad fill = new ImGearRGBQuad(255, 255, 0);
					ImGearRGBQuad border = new ImGearRGBQuad(0, 0, 0);

					mark = new ImGearARTEllipse(
						rect, fill, border, ImGearARTPenStyle.Solid, 1, _opacity);

					break;
				}
				case ImGearARTMarkType.FreeLine:
				{
					ImGearRGBQuad fill = new ImGearRGBQuad(0, 255, 255);
					// The closing test runs on the screen points, not the converted ones, so the
					// distance threshold is measured in screen pixels.
					mark = new ImGearARTPolyline(
						pt, fill, ImGearARTPenStyle.Solid, _pointSize, _opacity,
						MustClosePolyMark(points)
					);
					break;
				}
				case ImGearARTMarkType.Image:
				{
					mark = new ImGearARTImage(rect);
					break;
				}
				case ImGearARTMarkType.Line:
				{
					ImGearRGBQuad fill = new ImGearRGBQuad(255, 0, 255);

					mark = new ImGearARTLine(pt[0], pt[1], fill, ImGearARTPenStyle.Solid, 1, _opacity);
					break;
				}
				case ImGearARTMarkType.Polygon:
				{
					ImGearRGBQuad fill = new ImGearRGBQuad(0, 0, 255);
					ImGearRGBQuad border = new ImGearRGBQuad(0, 0, 0);

					mark = new ImGearARTPolygon(
						pt, fill, border, ImGearARTPenStyle.Solid, 1, _opacity);

					break;
				}
				case ImGearARTMarkType.Polyline:
				{
					ImGearRGBQuad fill = new ImGearRGBQuad(0, 255, 0);

					mark = new ImGearARTPolyline(
						pt, fill, ImGearARTPenStyle.Solid, 1, _opacity,
						MustClosePolyMark(points)
					);
					break;
				}
				case ImGearARTMarkType.PolyRuler:
				{
					ImGearRGBQuad fill = new ImGearRGBQuad(255, 255, 0);

					// Resolution comes from the loaded page when there is one, so ruler lengths
					// follow the image's own scale.
					ImGearResolution resolution = new ImGearResolution();
					if ( _annotator.PageView.Page != null )
					{
						resolution = new ImGearResolution(
							_annotator.PageView.Page.DIB.ImageResolution.XNumerator,
							_annotator.PageView.Page.DIB.ImageResolution.XDenominator,
							_annotator.PageView.Page.DIB.ImageResolution.YNumerator,
							_annotator.PageView.Page.DIB.ImageResolution.YDenominator,
							_annotator.PageView.Page.DIB.ImageResolution.Units
						);
					}
					// With no resolution at all, 300 by 300 per inch is assumed.
					if ( resolution.XNumerator == 0 && resolution.YNumerator == 0 )
					{
						resolution.XNumerator = 300;
						resolution.YNumerator = 300;
						resolution.XDenominator = resolution.YDenominator = 1;
						resolution.Units = ImGearResolutionUnits.Inches;
					}
					else if ( resolution.Units == ImGearResolutionUnits.AspectRatio )
					{
						// An aspect-ratio-only resolution becomes inches, with Y fixed at 300 and
						// X scaled by the ratio, both stored as millionths: a 2:1 ratio gives X
						// 600000000/1000000 = 600 and Y 300.
						resolution.XNumerator = (int)(300000000.0 * ((double)resolution.XNumerator / (double)resolution.XDenominator) / ((double)resolution.YNumerator / (double)resolution.YDenominator));
						resolution.XDenominator = 1000000;
						resolution.YNumerator = 300000000;
						resolution.YDenominator = 1000000;
						resolution.Units = ImGearResolutionUnits.Inches;
					}

					mark = new ImGearARTPolyRuler(pt, fill, resolution);

					break;
				}
				case ImGearARTMarkType.Curve:
				{
					ImGearRGBQuad fill = new ImGearRGBQuad(255, 255, 255);

					mark = new ImGearARTCurve(
						pt, fill, ImGearARTPenStyle.Solid, 1, 0.6f, _opacity
					);
				
					break;
				}
				case ImGearARTMarkType.Point:
				{
					ImGearRGBQuad fill = new ImGearRGBQuad(128, 0, 0);

					// The point mark sits at the last point of the gesture.
					mark = new ImGearARTPoint(pt[pt.Length - 1], fill, 1, _opacity);
					break;
				}
				case ImGearARTMarkType.Rectangle:
				{
					ImGearRGBQuad fill = new ImGearRGBQuad(255, 0, 0);
					ImGearRGBQuad border = new ImGearRGBQuad(0, 0, 0);

					mark = new ImGearARTRectangle(
						rect, fill, border, ImGearARTPenStyle.Solid, 1, _opacity);
					break;
				}
				case ImGearARTMarkType.Ruler:
				{
					ImGearRGBQuad fill = new ImGearRGBQuad(255, 255, 0);

					ImGearResolution resolution = new ImGearResolution();
					if ( _annotator.PageView.Page != null )
					{
						resolution = new ImGearResolution(
							_annotator.PageView.Page.DIB.ImageResolution.XNumerator,
							_annotator.PageView.Page.DIB.ImageResolution.XDenominator,
							_annotator.PageView.Page.DIB.ImageResolution.YNumerator,
							_annotator.PageView.Page.DIB.ImageResolution.YDenominator,
							_annotator.PageView.Page.DIB.ImageResolution.Units
						);
					}
					if ( resolution.XNumerator == 0 && resolution.YNumerator == 0 )
					{
						resolution.XNumerator = 300;
						resolution.YNumerator = 300;
						resolution.XDenominator = resolution.YDenominator = 1;
						resolution.Units = ImGearResolutionUnits.Inches;
					}
					else if ( resolution.Units == ImGearResolutionUnits.AspectRatio )
					{
						resolution.XNumerator = (int)(300000000.0 * ((double)resolution.XNumerator / (double)resolution.XDenominator) / ((double)resolution.YNumerator / (double)resolution.YDenominator));
						resolution.XDenominator = 1000000;
						resolution.YNumerator = 300000000;
						resolution.YDenominator = 1000000;
						resolution.Units = ImGearResolutionUnits.Inches;
					}

					mark = new ImGearARTRuler(pt[0], pt[1], fill, resolution);
					break;
				}
				case ImGearARTMarkType.Protractor:
				{
					ImGearRGBQuad fill = new ImGearRGBQuad(255, 0, 0);
					// A protractor needs start, head and end points; with fewer than three, mark
					// stays null and nothing is added.
					if ( pt.Length > 2 )
						mark = new ImGearARTProtractor(pt[0], pt[1], pt[2], fill);

					break;
				}
				case ImGearARTMarkType.Text:
				{
					ImGearRGBQuad fontColor = new ImGearRGBQuad(255, 255, 0);
					ImGearRGBQuad borderColor = new ImGearRGBQuad(0, 0, 0);

					mark = new ImGearARTText(
						rect, "", 
						new ImGearRGBQuad(0, 0, 0),
						ImGearARTTextType.Left, -1, fontColor,
						new ImGearARTBorder(borderColor, 1, ImGearARTPenStyle.Solid),
						false, _opacity, _fontName, _fontSize,
						_fontStyle, null, null
					);

					break;
				}
			}

			if ( mark != null )
			{
				PreCreateMarkEventArgs eventArgs = new PreCreateMarkEventArgs(mark);

				// Handlers of the pre-create event can set Cancel to stop the mark from being
				// added.
				_annotator.HandlePreCreateMarkEvent(eventArgs);

				if ( !eventArgs.Cancel )
				{
					// The mark is re-read from the page using the value AddMark returns, so
					// selection, the image load and the event all use the object MarkGet gives
					// back.
					mark = (ImGearARTMark)_page.MarkGet(
						_page.AddMark(mark, ImGearARTCoordinatesType.Image));

					_annotator.SelectMark(mark, true);

					if (mark is ImGearARTImage)
					{
						ImGearARTImage imgMark = (ImGearARTImage)mark;

						// For an image mark the user then picks a file, and page 0 of it becomes
						// the mark's image. Cancelling the dialog or a load error leaves the mark
						// on the page without an image, because exceptions here are caught and
						// ignored.
						OpenFileDialog openFileDialog = new OpenFileDialog();
						openFileDialog.Filter = "All Files (*.*)|*.*";
						openFileDialog.FilterIndex = 1;
						bool? val = openFileDialog.ShowDialog();
						if (val.HasValue && val.Value)
						{
							using (Stream openStream = openFileDialog.OpenFile())
							{
								try
								{
									// load page from file
									ImGearPage page = ImGearFileFormats.LoadPageUntracked(openStream, 0);
									// set page property of the image mark
									if (page != null)
									{
										imgMark.Page = page;
									}
								}
								catch (Exception)
								{
								}
							}
						}
					}

					CreateMark(this, new CreateMarkEventArgs(mark));
				}
			}

			// Removes the preview and disables the creator's painter once the mark has been
			// handled, whether or not it was cancelled.
			_creator.Clear(_annotator.PageView);
		}

		/// <summary>
		/// True only when auto-close is enabled, there are at least four points, and the last point
		/// lies within PolyMarkPointRadiusThreshold of the first. For example, first (0,0) and last
		/// (3,4) are 5 apart, so a threshold of 5 closes the line.
		/// </summary>
		internal bool MustClosePolyMark(ImGearPoint[] points)
		{
			bool doClosePolyMark = false;
			if ( _annotator.Settings.IsPolylineAutoCloseEnabled && points.Length > 3 )
			{
				double xDiff = points[points.Length - 1].X - points[0].X;
				double yDiff = points[points.Length - 1].Y - points[0].Y;
				if ( Math.Sqrt(xDiff*xDiff + yDiff*yDiff)
					<= _annotator.Settings.PolyMarkPointRadiusThreshold )
				{
					doClosePolyMark = true;
				}
			}
			return doClosePolyMark;
		}

		private ImGearARTMarkType _markType;
		private WpfCreator _creator;

		private MeasurementUnitCollection _measurementUnits;
	}
}
