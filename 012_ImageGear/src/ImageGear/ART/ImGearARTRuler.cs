/*
 * Implements a ruler annotation mark that measures and labels the distance between two points. All
 * of its state lives in one rulerXml object: the constructors fill it from raw mark info, from
 * explicit values or from a supplied object, and every public property reads or writes it with a
 * change notification. WriteToXml writes back the same fields that the mark-info constructor
 * reads. Length, the on-screen label and GetRenderBounds all compute the distance through
 * CalculateLength. Drawing happens in three steps: GetDrawBounds sizes an off-screen bitmap,
 * DrawRuler paints the line, the end ticks and the label into it, and Draw blends the result onto
 * the target with the mark's opacity.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Drawing;
using System.Drawing.Imaging;
using ImageGear.Core;
using ImageGear.Display;

namespace ImageGear.ART
{
	public class ImGearARTRuler : ImGearARTMark, IImGearARTRuler
	{
		/// <summary>
		/// The xml constructor replaces this default object entirely, so any ruler built that way
		/// shares that caller's object rather than owning a fresh one.
		/// </summary>
		private ImageGear.ART.XML.ImGearARTRulerXML rulerXml = global::A.F.CreateXMLrule();
		/// <summary>
		/// Captured once per instance when it is constructed, so changing the static flag later
		/// does not alter how an existing ruler sizes its end ticks in DrawRuler.
		/// </summary>
		private bool legacyRulerAppearance = ImGearART.IsLegacyRulerAppearanceModeEnabled;
		internal ImGearARTRuler(ImageGear.ART.XML.ImGearARTRulerXML xml) : base(ImGearARTMarkType.RULER)
		{
			rulerXml = xml;
		}
		internal ImGearARTRuler(ImGearARTMarkInfo source) : base(ImGearARTMarkType.RULER)
		{
			// Bounds is set first because the start point is seeded from its corner. Both points
			// then start at that corner and stay there until a ruler block supplies real
			// coordinates.
			rulerXml.Bounds = global::A.F.CreateXMLRect((ImageGear.Core.IImGearRectangle)source.OB);
			Color = (ImageGear.Core.IImGearRGBQuad)source.MB;
			StartPoint = new ImageGear.Core.ImGearPoint(rulerXml.Bounds.X, rulerXml.Bounds.Y);
			EndPoint = StartPoint;
			Width = source.Q;
			Style = (ImGearARTPenStyle)source.R;
			// The source carries only a flag for opacity. WriteToXml sets it to 1 whenever Opacity
			// is below 255, so reading it back restores the fixed value A.MC.FB rather than the
			// original level.
			if (source.O != 0)
				Opacity = global::A.MC.FB;
			if (IsLegacyAppearanceModeEnabled)
				CapStyle = ImGearARTCapStyle.Round;
			// Blocks of any other type are skipped. If several ruler or text blocks are present,
			// the last one of each kind wins.
			foreach (A.NamedBlock item in source.DB)
			{
				if (item.B is A.RulerBlock)
				{
					A.RulerBlock rulerData = (A.RulerBlock)item.B;
					ImGearPoint pt1 = rulerData.F[0];
					// Adds back the top-left offset that WriteToXml subtracts, turning the stored
					// relative point into page coordinates.
					pt1.Offset(Bounds.Left, Bounds.Top);
					StartPoint = pt1;
					pt1 = rulerData.F[1];
					pt1.Offset(Bounds.Left, Bounds.Top);
					EndPoint = pt1;
					AspectNumeratorX = rulerData.T;
					AspectDenominatorX = rulerData.U;
					AspectNumeratorY = rulerData.V;
					AspectDenominatorY = rulerData.W;
					StartLineLength = rulerData.X;
					EndLineLength = rulerData.Y;
					Precision = rulerData.Z;
				}
				else if (item.B is A.UnicodeTextBlock)
				{
					A.UnicodeTextBlock labelData = (A.UnicodeTextBlock)item.B;
					Label = labelData.LB;
				}
			}
			// The font is read last, from the whole source record, and replaces any font already
			// held in rulerXml.
			rulerXml.Font = global::A.F.CreateXMLfont(source);
		}
		public ImGearARTRuler(ImGearPoint startPoint, ImGearPoint endPoint, IImGearRGBQuad color) : base(ImGearARTMarkType.RULER)
		{
			// Both points are copied into new ImGearPoint instances, so the ruler keeps no link to
			// the caller's points.
			rulerXml.Bounds = A.F.CreateXMLRect((ImageGear.Core.IImGearPoint)startPoint, (ImageGear.Core.IImGearPoint)endPoint);
			StartPoint = new ImageGear.Core.ImGearPoint(startPoint.X, startPoint.Y);
			EndPoint = new ImageGear.Core.ImGearPoint(endPoint.X, endPoint.Y);
			Color = color;
			if (IsLegacyAppearanceModeEnabled)
				CapStyle = ImGearARTCapStyle.Round;
			// Aspect values are not set here, so they keep whatever CreateXMLrule produced. If all
			// four are zero, CalculateLength reports plain pixel distance.
			Label = A.DE.B(1780);
		}
		public ImGearARTRuler(ImGearPoint startPoint, ImGearPoint endPoint, IImGearRGBQuad color, IImGearResolution resolution) : base(ImGearARTMarkType.RULER)
		{
			rulerXml.Bounds = A.F.CreateXMLRect((ImageGear.Core.IImGearPoint)startPoint, (ImageGear.Core.IImGearPoint)endPoint);
			StartPoint = new ImageGear.Core.ImGearPoint(startPoint.X, startPoint.Y);
			EndPoint = new ImageGear.Core.ImGearPoint(endPoint.X, endPoint.Y);
			Color = color;
			Label = A.DE.B(1780);
			// After conversion to meters the rounded numerator-over-denominator is used as pixels
			// per meter. For example, a resolution of 11811/1 gives AspectDenominatorX 11811, so
			// an 11811-pixel horizontal run measures 1000 in CalculateLength.
			resolution.ConvertUnits(ImGearResolutionUnits.METERS);
			int pixelNumerator = 1000;
			int pixelDenominator = 1;
			AspectNumeratorX = AspectNumeratorY = pixelNumerator;
			AspectDenominatorX = pixelDenominator * (int)System.Math.Round((double)resolution.XNumerator / (double)resolution.XDenominator);
			AspectDenominatorY = pixelDenominator * (int)System.Math.Round((double)resolution.YNumerator / (double)resolution.YDenominator);
			if (IsLegacyAppearanceModeEnabled)
				CapStyle = ImGearARTCapStyle.Round;
		}
		/// <summary>
		/// Sets every stored attribute directly, in the same order as the other constructors. The
		/// round cap is still forced afterwards when legacy mode is on, whatever the caller passed.
		/// </summary>
		public ImGearARTRuler(ImGearPoint startPoint, ImGearPoint endPoint, IImGearRGBQuad color, ImGearARTPenStyle style, int width, int opacity, int aspectNumeratorX, int aspectDenominatorX, int aspectNumeratorY, int aspectDenominatorY, int startLineLength, int endLineLength, int precision, string label, string fontName, float fontSize, ImGearARTFontStyles fontStyle) : base(ImGearARTMarkType.RULER)
		{
			rulerXml.Bounds = A.F.CreateXMLRect((ImageGear.Core.IImGearPoint)startPoint, (ImageGear.Core.IImGearPoint)endPoint);
			StartPoint = new ImageGear.Core.ImGearPoint(startPoint.X, startPoint.Y);
			EndPoint = new ImageGear.Core.ImGearPoint(endPoint.X, endPoint.Y);
			Color = color;
			Width = width;
			Style = style;
			Opacity = opacity;
			AspectNumeratorX = aspectNumeratorX;
			AspectDenominatorX = aspectDenominatorX;
			AspectNumeratorY = aspectNumeratorY;
			AspectDenominatorY = aspectDenominatorY;
			StartLineLength = startLineLength;
			EndLineLength = endLineLength;
			Precision = precision;
			Label = label;
			FontName = fontName;
			FontSize = fontSize;
			FontStyleART = fontStyle;
			if (IsLegacyAppearanceModeEnabled)
				CapStyle = ImGearARTCapStyle.Round;
		}
		/// <summary>
		/// Each getter below passes View to HD before reading rulerXml, and each setter passes
		/// Edit, or Resize for the endpoints. A setter reads the old value through its own getter,
		/// writes only when the value differs, and then raises OnPropertyChanged, so assigning an
		/// unchanged value raises no event.
		/// </summary>
		public override bool Visible
		{
			get
			{
				HD(ImGearARTAccessRights.View);
				return rulerXml.Mark.Visible;
			}
			set
			{
				HD(ImGearARTAccessRights.Edit);
				if (rulerXml.Mark.Visible != value)
				{
					bool oldValue = Visible;
					rulerXml.Mark.Visible = value;
					OnPropertyChanged(A.DE.B(800), oldValue, value);
				}
			}
		}
		public override ImGearARTMarkType Type
		{
			get
			{
				HD(ImGearARTAccessRights.View);
				return (ImGearARTMarkType)rulerXml.Mark.Type;
			}
		}
		public override ImGearRectangle Bounds
		{
			get
			{
				HD(ImGearARTAccessRights.View);
				// Bounds is rebuilt from the two endpoints on every read rather than taken from
				// rulerXml.Bounds. ResetState copies it back into the stored rectangle.
				return new ImGearRectangle((IImGearPoint)StartPoint, (IImGearPoint)EndPoint);
			}
		}
		public override ImGearARTSelectionType SelectionType
		{
			get
			{
				HD(ImGearARTAccessRights.View);
				return ImGearARTSelectionType.PointList;
			}
		}
		public override ReadOnlyCollection<ImGearPoint> SelectionPoints
		{
			get
			{
				HD(ImGearARTAccessRights.View);
				// A new two-element list is built on every call, so callers cannot change the
				// endpoints through the returned collection.
				List<ImGearPoint> selPt = new List<ImGearPoint>
				{
					StartPoint,
					EndPoint
				};
				return new System.Collections.ObjectModel.ReadOnlyCollection<ImageGear.Core.ImGearPoint>((IList<ImageGear.Core.ImGearPoint>)selPt);
			}
		}
		public ImGearPoint StartPoint
		{
			get
			{
				HD(ImGearARTAccessRights.View);
				// Points[0] always holds the start and Points[1] the end. Move, Rotate, Flip and
				// Scale rely on this fixed ordering.
				return A.F.CreatePoint(rulerXml.Points[0]);
			}
			set
			{
				HD(ImGearARTAccessRights.Resize);
				ImageGear.ART.XML.ImGearARTXMLpoint newValue = A.F.CreateXMLpoint((ImageGear.Core.IImGearPoint)value);
				if (rulerXml.Points[0] != newValue)
				{
					ImGearPoint oldValue = StartPoint;
					rulerXml.Points[0] = newValue;
					OnPropertyChanged(A.DE.B(655), oldValue, value);
				}
			}
		}
		public ImGearPoint EndPoint
		{
			get
			{
				HD(ImGearARTAccessRights.View);
				return A.F.CreatePoint(rulerXml.Points[1]);
			}
			set
			{
				HD(ImGearARTAccessRights.Resize);
				ImageGear.ART.XML.ImGearARTXMLpoint newValue = A.F.CreateXMLpoint((ImageGear.Core.IImGearPoint)value);
				if (rulerXml.Points[1] != newValue)
				{
					ImGearPoint oldValue = EndPoint;
					rulerXml.Points[1] = newValue;
					OnPropertyChanged(A.DE.B(676), oldValue, value);
				}
			}
		}
		public IImGearRGBQuad Color
		{
			get
			{
				HD(ImGearARTAccessRights.View);
				return A.F.CreateColor(rulerXml.Line.Color);
			}
			set
			{
				HD(ImGearARTAccessRights.Edit);
				ImageGear.ART.XML.ImGearARTXMLrgb newValue = A.F.CreateXMLrgb(value);
				if (rulerXml.Line.Color != newValue)
				{
					IImGearRGBQuad oldValue = Color;
					rulerXml.Line.Color = newValue;
					OnPropertyChanged(A.DE.B(969), oldValue, value);
				}
			}
		}
		public int Width
		{
			get
			{
				HD(ImGearARTAccessRights.View);
				return rulerXml.Line.Width;
			}
			set
			{
				HD(ImGearARTAccessRights.Edit);
				if (rulerXml.Line.Width != value)
				{
					int oldValue = Width;
					rulerXml.Line.Width = value;
					OnPropertyChanged(A.DE.B(980), oldValue, value);
				}
			}
		}
		public ImGearARTPenStyle Style
		{
			get
			{
				HD(ImGearARTAccessRights.View);
				return (ImGearARTPenStyle)rulerXml.Line.Style;
			}
			set
			{
				HD(ImGearARTAccessRights.Edit);
				if (rulerXml.Line.Style != (int)value)
				{
					ImGearARTPenStyle oldValue = Style;
					rulerXml.Line.Style = (int)value;
					OnPropertyChanged(A.DE.B(991), oldValue, value);
				}
			}
		}
		/// <summary>
		/// Draw divides this value by 255 to get an alpha factor, so 255 renders fully opaque and 0
		/// renders nothing from the buffered path.
		/// </summary>
		public int Opacity
		{
			get
			{
				HD(ImGearARTAccessRights.View);
				return rulerXml.Opacity;
			}
			set
			{
				HD(ImGearARTAccessRights.Edit);
				if (rulerXml.Opacity != value)
				{
					int oldValue = Opacity;
					rulerXml.Opacity = value;
					OnPropertyChanged(A.DE.B(1002), oldValue, value);
				}
			}
		}
		/// <summary>
		/// The four aspect values scale pixel deltas in CalculateLength as numerator over
		/// denominator, per axis. When all four are zero, scaling is skipped.
		/// </summary>
		public int AspectNumeratorX
		{
			get
			{
				HD(ImGearARTAccessRights.View);
				return rulerXml.AspectNumeratorX;
			}
			set
			{
				HD(ImGearARTAccessRights.Edit);
				if (rulerXml.AspectNumeratorX != value)
				{
					int oldValue = AspectNumeratorX;
					rulerXml.AspectNumeratorX = value;
					OnPropertyChanged(A.DE.B(1017), oldValue, value);
				}
			}
		}
		public int AspectDenominatorX
		{
			get
			{
				HD(ImGearARTAccessRights.View);
				return rulerXml.AspectDenominatorX;
			}
			set
			{
				HD(ImGearARTAccessRights.Edit);
				if (rulerXml.AspectDenominatorX != value)
				{
					int oldValue = AspectDenominatorX;
					rulerXml.AspectDenominatorX = value;
					OnPropertyChanged(A.DE.B(1050), oldValue, value);
				}
			}
		}
		public int AspectNumeratorY
		{
			get
			{
				HD(ImGearARTAccessRights.View);
				return rulerXml.AspectNumeratorY;
			}
			set
			{
				HD(ImGearARTAccessRights.Edit);
				if (rulerXml.AspectNumeratorY != value)
				{
					int oldValue = AspectNumeratorY;
					rulerXml.AspectNumeratorY = value;
					OnPropertyChanged(A.DE.B(1087), oldValue, value);
				}
			}
		}
		public int AspectDenominatorY
		{
			get
			{
				HD(ImGearARTAccessRights.View);
				return rulerXml.AspectDenominatorY;
			}
			set
			{
				HD(ImGearARTAccessRights.Edit);
				if (rulerXml.AspectDenominatorY != value)
				{
					int oldValue = AspectDenominatorY;
					rulerXml.AspectDenominatorY = value;
					OnPropertyChanged(A.DE.B(1120), oldValue, value);
				}
			}
		}
		/// <summary>
		/// DrawRuler draws half of this length on each side of the start point, so a value of 20
		/// yields a tick 10 pixels either way.
		/// </summary>
		public int StartLineLength
		{
			get
			{
				HD(ImGearARTAccessRights.View);
				return rulerXml.StartLineLength;
			}
			set
			{
				HD(ImGearARTAccessRights.Edit);
				if (rulerXml.StartLineLength != value)
				{
					int oldValue = StartLineLength;
					rulerXml.StartLineLength = value;
					OnPropertyChanged(A.DE.B(1157), oldValue, value);
				}
			}
		}
		public int EndLineLength
		{
			get
			{
				HD(ImGearARTAccessRights.View);
				return rulerXml.EndLineLength;
			}
			set
			{
				HD(ImGearARTAccessRights.Edit);
				if (rulerXml.EndLineLength != value)
				{
					int oldValue = EndLineLength;
					rulerXml.EndLineLength = value;
					OnPropertyChanged(A.DE.B(1188), oldValue, value);
				}
			}
		}
		/// <summary>
		/// When the label is formatted, the number of decimal placeholders is capped at 10, and a
		/// negative value adds none.
		/// </summary>
		public int Precision {
			get
			{
				HD(ImGearARTAccessRights.View);
				return rulerXml.Precision;
			}
			set
			{
				HD(ImGearARTAccessRights.Edit);
				if (rulerXml.Precision != value)
				{
					int oldValue = Precision;
					rulerXml.Precision = value;
					OnPropertyChanged(A.DE.B(1215), oldValue, value);
				}
			}
		}
		public string Label
		{
			get
			{
				HD(ImGearARTAccessRights.View);
				return rulerXml.Label;
			}
			set
			{
				HD(ImGearARTAccessRights.Edit);
				if (rulerXml.Label != value)
				{
					string oldValue = Label;
					rulerXml.Label = value;
					OnPropertyChanged(A.DE.B(1234), oldValue, value);
				}
			}
		}
		public string FontName
		{
			get
			{
				HD(ImGearARTAccessRights.View);
				return rulerXml.Font.Name;
			}
			set
			{
				HD(ImGearARTAccessRights.Edit);
				if (rulerXml.Font.Name != value)
				{
					string oldValue = FontName;
					rulerXml.Font.Name = value;
					OnPropertyChanged(A.DE.B(1245), oldValue, value);
				}
			}
		}
		public float FontSize
		{
			get
			{
				HD(ImGearARTAccessRights.View);
				return rulerXml.Font.Size;
			}
			set
			{
				HD(ImGearARTAccessRights.Edit);
				if (rulerXml.Font.Size != value)
				{
					float oldValue = FontSize;
					rulerXml.Font.Size = value;
					OnPropertyChanged(A.DE.B(1262), oldValue, value);
				}
			}
		}
		public ImGearARTFontStyles FontStyleART
		{
			get
			{
				HD(ImGearARTAccessRights.View);
				return (ImGearARTFontStyles)rulerXml.Font.Style;
			}
			set
			{
				HD(ImGearARTAccessRights.Edit);
				if (rulerXml.Font.Style != (int)value)
				{
					ImGearARTFontStyles oldValue = FontStyleART;
					rulerXml.Font.Style = ((int)value);
					OnPropertyChanged(A.DE.B(1279), oldValue, value);
				}
			}
		}
		public bool FontDisablePPM
		{
			get
			{
				HD(ImGearARTAccessRights.View);
				return rulerXml.Font.DisablePPM;
			}
			set
			{
				HD(ImGearARTAccessRights.Edit);
				if (rulerXml.Font.DisablePPM != value)
				{
					bool oldValue = FontDisablePPM;
					rulerXml.Font.DisablePPM = value;
					OnPropertyChanged(A.DE.B(1304), oldValue, value);
				}
			}
		}
		public bool IsLabelVisible
		{
			get
			{
				HD(ImGearARTAccessRights.View);
				return rulerXml.IsLabelVisible;
			}
			set
			{
				HD(ImGearARTAccessRights.Edit);
				if (rulerXml.IsLabelVisible != value)
				{
					bool oldValue = IsLabelVisible;
					rulerXml.IsLabelVisible = value;
					OnPropertyChanged(A.DE.B(1333), oldValue, value);
				}
			}
		}
		public ImGearARTCapStyle CapStyle
		{ 
			get 
			{
				HD(ImGearARTAccessRights.View);
				return (ImGearARTCapStyle)rulerXml.CapStyle;
			}
			set
			{
				HD(ImGearARTAccessRights.Edit);
				int intOValue = (int)value;
				if (rulerXml.CapStyle != intOValue)
				{
					ImGearARTCapStyle oldValue = CapStyle;
					rulerXml.CapStyle = intOValue;
					OnPropertyChanged(A.DE.B(1362), oldValue, value);
				}
			}
		}
		/// <summary>
		/// Throws unless the mark belongs to a group on a page. Only absolute pages convert to
		/// physical units using the page resolution, and such a page must have one. Otherwise the
		/// result is the aspect-scaled pixel distance.
		/// </summary>
		public double Length
		{
			get
			{
				if (ParentGroup == null || ParentGroup.ParentPage == null)
				{
					ImGearException.ThrowError(ImGearErrorCodes.ERR_DISPLAYED, A.DE.B(4974));
				}
				IImGearResolution pixeldenominator = null;
				if (ParentGroup.ParentPage.AspectKind == ImGearARTAspectKind.Absolute)
				{
					pixeldenominator = ParentGroup.ParentPage.Resolution;
					if (pixeldenominator == null)
					{
						ImGearException.ThrowError(ImGearErrorCodes.ERR_RESOLUTION_IS_NOT_SPECIFIED, A.DE.B(1495));
					}
				}
				return CalculateLength(StartPoint, EndPoint, pixeldenominator);
			}
		}
		public ImGearARTMeasurementUnit MeasurementUnit
		{
			get
			{
				if (ParentGroup == null || ParentGroup.ParentPage == null)
				{
					ImGearException.ThrowError(ImGearErrorCodes.ERR_DISPLAYED, A.DE.B(4974));
				}
				if (AspectNumeratorX != AspectNumeratorY || AspectDenominatorX != AspectDenominatorY)
				{
					string label = string.Empty;
					// If the X and Y aspects differ, no predefined unit can match. A custom unit
					// is returned instead, with an empty label and the larger numerator and
					// denominator; for example, X 1000/11811 and Y 1000/11800 give 1000/11811.
					return new ImGearARTMeasurementUnit(A.DE.B(1612), label, System.Math.Max(AspectNumeratorX, AspectNumeratorY), System.Math.Max(AspectDenominatorX, AspectDenominatorY));
				}
				// For pages that are not absolute, the stored denominator includes pixels per meter
				// as a factor, so dividing by it restores the bare unit denominator that Find
				// matches on.
				int newAspectDenominator = AspectDenominatorX;
				if (ParentGroup.ParentPage.AspectKind != ImGearARTAspectKind.Absolute)
				{
					IImGearResolution r = ParentGroup.ParentPage.Resolution;
					if (r == null)
					{
						ImGearException.ThrowError(ImGearErrorCodes.ERR_RESOLUTION_IS_NOT_SPECIFIED, A.DE.B(1495));
					}
					A.O converter = new A.O();
					converter.L = r;
					// Example: a stored denominator of 11811 with a resolution of 11811/1 gives
					// pixelDenominator 11811, and integer division leaves 1, so Find(1000, 1) is
					// used. A resolution that rounds to 0 leaves the stored denominator unchanged.
					int pixelDenominator = (int)System.Math.Round((double)converter.L.XNumerator / (double)converter.L.XDenominator);
					if (pixelDenominator != 0)
						newAspectDenominator /= pixelDenominator;
				}
				return ImGearARTMeasurementUnit.Find(AspectNumeratorX, newAspectDenominator);
			}
			set
			{
				if (ParentGroup == null || ParentGroup.ParentPage == null)
				{
					ImGearException.ThrowError(ImGearErrorCodes.ERR_DISPLAYED, A.DE.B(5061));
				}
				// JC writes the aspect values and label for the new unit, each with its own change
				// event. This extra notification then reports the unit itself.
				JC(value, ParentGroup.ParentPage.AspectKind);
				OnPropertyChanged(A.DE.B(1720));
			}
		}
		internal override void WriteToXml(ImGearARTMarkInfo target)
		{
			// Mirrors the mark-info constructor: the same fields are written, and the endpoints
			// are stored relative to the Bounds top-left corner.
			target.OB = global::A.F.CreateRect(rulerXml.Bounds);
			target.MB = new ImGearRGBQuad(Color);
			target.Q = Width;
			target.R = (int)Style;
			if (Opacity < 255)
				target.O = 1;
			A.RulerBlock rulerData = new A.RulerBlock();
			rulerData.F[0] = StartPoint;
			rulerData.F[1] = EndPoint;
			// ImGearPoint is offset in place inside the array. For example, start (110,220) with
			// bounds corner (100,200) is stored as (10,20).
			rulerData.F[0].Offset(-Bounds.Left, -Bounds.Top);
			rulerData.F[1].Offset(-Bounds.Left, -Bounds.Top);
			rulerData.T = AspectNumeratorX;
			rulerData.U = AspectDenominatorX;
			rulerData.V = AspectNumeratorY;
			rulerData.W = AspectDenominatorY;
			rulerData.X = StartLineLength;
			rulerData.Y = EndLineLength;
			rulerData.Z = Precision;
			target.GB(global::A.DE.B(4031), rulerData);
			global::A.F.ConvertXMLFontToExFontLOGFONT(rulerXml.Font, target);
			A.UnicodeTextBlock labelData = new A.UnicodeTextBlock();
			labelData.LB = Label;
			target.GB(global::A.DE.B(2378), labelData);
		}
		internal ImageGear.ART.XML.ImGearARTRulerXML DC()
		{
			return rulerXml;
		}
		internal override object GetState()
		{
			return DC();
		}
		internal override void Draw(A.MB renderInfo, System.Drawing.Graphics graphics)
		{
            // In this mode the ruler paints straight onto the supplied graphics at origin (0,0).
            // No intermediate buffer is used, so no opacity blending is applied.
            if (renderInfo.DrawContentsMode == global::A.DrawContentsMode.DrawBoundToBitmap)
			{
				DrawRuler(renderInfo, graphics, new Point(0, 0), graphics);
				return;
			}
			Rectangle bounds = GetDrawBounds(renderInfo, graphics);
			Point origin = new Point(bounds.Left, bounds.Top);
			// Clipping applies only when Position is not -1 and a destination rectangle exists. A
			// ruler wholly outside that rectangle draws nothing, and the origin moves to the
			// clipped corner so buffer coordinates still line up.
			if (renderInfo.Position != -1)
			{
				if (renderInfo.DestinationRectangle != null)
				{
					Rectangle clip = new Rectangle(renderInfo.DestinationRectangle.Left, renderInfo.DestinationRectangle.Top, renderInfo.DestinationRectangle.Width, renderInfo.DestinationRectangle.Height);
					if (!bounds.IntersectsWith(clip))
						return;
					bounds.Intersect(clip);
					origin.X = bounds.Left;
					origin.Y = bounds.Top;
				}
			}
			// The buffer is exactly the bounds size, and device points are shifted by origin
			// before painting. That is why GetDrawBounds must enclose the ticks and the label, or
			// they would be cut off.
			using (Bitmap buffer = new Bitmap(bounds.Width, bounds.Height))
			{
				using (Graphics bufferGraphics = Graphics.FromImage(buffer))
				{
					ColorMatrix matrix = new ColorMatrix();
					// Matrix33 scales the alpha channel: Opacity 128 gives about 0.502, so the
					// buffered ruler is blended at roughly half strength when drawn onto graphics.
					matrix.Matrix33 = Opacity / 255.0f;
					ImageAttributes attributes = new ImageAttributes();
					attributes.SetColorMatrix(matrix, ColorMatrixFlag.Default, ColorAdjustType.Bitmap);
					DrawRuler(renderInfo, bufferGraphics, origin, graphics);
					graphics.DrawImage(buffer, bounds, 0, 0, bounds.Width, bounds.Height, GraphicsUnit.Pixel, attributes);
				}
			}
		}
		/// <summary>
		/// Paints the ruler relative to origin onto target. measureGraphics is used only for
		/// measuring text and creating the label bitmap, so those stay tied to the real output
		/// device and not to the buffer.
		/// </summary>
		private void DrawRuler(A.MB renderInfo, System.Drawing.Graphics target, System.Drawing.Point origin, System.Drawing.Graphics measureGraphics)
		{
			ImGearPoint startPoint = StartPoint;
			ImGearPoint endPoint = EndPoint;
			Point startDevice = ToDevicePoint(renderInfo.Context, origin, startPoint);
			Point endDevice = ToDevicePoint(renderInfo.Context, origin, endPoint);
			float penWidth = renderInfo.Context.V(Width);
			// The pen width is device-scaled, then halved with rounding up and clamped to at least
			// 1. A 4-pixel pen gives (4+1)/2 = 2.5, truncated to 2.
			int halfWidth = (int)System.Math.Max(1, (float)((penWidth + 1.0f) / 2.0f));
			Color lineColor = renderInfo.CreateColor(255, (int)Color.Red, (int)Color.Green, (int)Color.Blue);
			Pen pen = new Pen(lineColor, penWidth);
			ImGearARTBorder.DASHSTYLE(pen, Style);
			// Cap styles other than Flat and Round leave the pen's default caps and join
			// untouched.
			switch (CapStyle)
			{
				case ImGearARTCapStyle.Flat :
					pen.StartCap = System.Drawing.Drawing2D.LineCap.Flat;
					pen.EndCap = System.Drawing.Drawing2D.LineCap.Flat;
					pen.DashCap = System.Drawing.Drawing2D.DashCap.Flat;
					pen.LineJoin = System.Drawing.Drawing2D.LineJoin.Miter;
					break;
				case ImGearARTCapStyle.Round:
					pen.StartCap = System.Drawing.Drawing2D.LineCap.Round;
					pen.EndCap = System.Drawing.Drawing2D.LineCap.Round;
					pen.DashCap = System.Drawing.Drawing2D.DashCap.Round;
					pen.LineJoin = System.Drawing.Drawing2D.LineJoin.Round;
					break;
			}
			ImGearPoint[] points;
			ImGearPoint[] sidePoints;
			Point[] pointsD = new Point[2];
			ImGearPoint[] pointsN = new ImGearPoint[2] { new ImGearPoint(startDevice.X, startDevice.Y), new ImGearPoint(endDevice.X, endDevice.Y) };
			points = ImGearARTLine.GetHeadPoints(pointsN, 0, 0, halfWidth);
			pointsD[0].X = points[0].X;
			pointsD[0].Y = points[0].Y;
			points = ImGearARTLine.GetHeadPoints(pointsN, 0, 1, halfWidth);
			pointsD[1].X = points[1].X;
			pointsD[1].Y = points[1].Y;
			// Points is overwritten with the main line's endpoints so both tick calculations below
			// start from the same line ends that were just drawn.
			points[0].X = pointsD[0].X;
			points[0].Y = pointsD[0].Y;
			points[1].X = pointsD[1].X;
			points[1].Y = pointsD[1].Y;
			// A zero width skips every stroke, but the label below is still drawn when visible.
			if (Width != 0)
				target.DrawLines(pen, pointsD);
			// Legacy rulers use the raw tick length; others scale it through Context.V first.
			// Either way half is applied on each side, drawn at plus and minus a right angle to
			// the line.
			int L2 = (int)((legacyRulerAppearance) ? StartLineLength : renderInfo.Context.V(StartLineLength)) / 2;
			sidePoints = ImGearARTLine.GetHeadPoints(points, System.Math.PI / 2, 0, L2);
			pointsD[1].X = sidePoints[0].X;
			pointsD[1].Y = sidePoints[0].Y;
			sidePoints = ImGearARTLine.GetHeadPoints(points, -System.Math.PI / 2, 0, L2);
			pointsD[0].X = sidePoints[0].X;
			pointsD[0].Y = sidePoints[0].Y;
			if (Width != 0)
				target.DrawLines(pen, pointsD);
			L2 = (int)((legacyRulerAppearance) ? EndLineLength : renderInfo.Context.V(EndLineLength)) / 2;
			sidePoints = ImGearARTLine.GetHeadPoints(points, System.Math.PI / 2, 1, L2);
			pointsD[1].X = sidePoints[0].X;
			pointsD[1].Y = sidePoints[0].Y;
			sidePoints = ImGearARTLine.GetHeadPoints(points, -System.Math.PI / 2, 1, L2);
			pointsD[0].X = sidePoints[0].X;
			pointsD[0].Y = sidePoints[0].Y;
			if (Width != 0)
				target.DrawLines(pen, pointsD);
			if (IsLabelVisible)
			{
				ImGearPoint sizeLabel = new ImGearPoint();
				// Every branch below resolves to the endpoint with the larger Y, and a tie picks
				// the end point. For example, start (10,50) and end (40,20) select (10,50), which
				// the 5-unit nudge turns into (15,55).
				sizeLabel.X = System.Math.Max(StartPoint.X, EndPoint.X);
				if (StartPoint.X > EndPoint.X)
				{
					if (StartPoint.Y > EndPoint.Y)
						sizeLabel.Y = System.Math.Max(StartPoint.Y, EndPoint.Y);
					else
					{
						sizeLabel.Y = System.Math.Max(StartPoint.Y, EndPoint.Y);
						sizeLabel.X = System.Math.Min(StartPoint.X, EndPoint.X);
					}
				}
				else
				{
					if (StartPoint.Y > EndPoint.Y)
					{
						sizeLabel.Y = System.Math.Max(StartPoint.Y, EndPoint.Y);
						if (StartPoint.X < EndPoint.X)
							sizeLabel.X = System.Math.Min(StartPoint.X, EndPoint.X);
					}
					else
						sizeLabel.Y = System.Math.Max(StartPoint.Y, EndPoint.Y);
				}
				sizeLabel.Y += 5;
				sizeLabel.X += 5;
				Point location = ToDevicePoint(renderInfo.Context, origin, sizeLabel);
				// Physical units apply only on absolute pages, with the image resolution, as in
				// GetRenderBounds. Otherwise the length is in aspect-scaled pixels.
				double len = CalculateLength(startPoint, endPoint, renderInfo != null && renderInfo.AspectKind == ImGearARTAspectKind.Absolute ? renderInfo.ImageResolution : null);
				System.Drawing.StringFormat stf = System.Drawing.StringFormat.GenericDefault;
				stf.Alignment = System.Drawing.StringAlignment.Near;
				stf.LineAlignment = System.Drawing.StringAlignment.Near;
				System.Drawing.Font textfont = renderInfo.Context.O(rulerXml.Font);
				SolidBrush textBrush = new SolidBrush(lineColor);
				string format;
				string precision = global::A.DE.B(777);
				// Appends one placeholder per decimal place, up to 10, so Precision 2 adds two of
				// them to the base format string.
				for (int kk = System.Math.Min(Precision, 10); kk-- > 0;)
				{
					precision += global::A.DE.B(782);
				}
				format = len.ToString(precision);
				string label = Label;
				label = label.Replace(global::A.DE.B(1767), "");
				label = label.Replace(global::A.DE.B(1772), global::A.DE.B(1764));
				format = string.Format(global::A.DE.B(785), format, label);
				System.Drawing.SizeF textSize = new System.Drawing.SizeF();
				textSize = measureGraphics.MeasureString(format, textfont);
				// The label anchor is moved by an orientation-dependent offset so the text stays
				// beside the endpoint once the bitmap is rotated for display.
				System.Drawing.SizeF pos = GetLabelOffset(textSize, renderInfo.Context.AB);
				location.X = location.X + (int)System.Math.Round(pos.Width);
				location.Y = location.Y + (int)System.Math.Round(pos.Height);
				RectangleF r = new RectangleF(0, 0, textSize.Width, textSize.Height);
				r = ConvertCoordinates(r, measureGraphics);
				Bitmap bitmap = new Bitmap((int)r.Width, (int)r.Height, measureGraphics);
				Graphics dc = Graphics.FromImage(bitmap);
				float wGDI, hGDI;
				// Transposed orientations swap width and height, because the text bitmap is
				// rotated by a quarter turn before it is drawn.
				if (ImGearPageDisplay.IsTransposed(renderInfo.Context.AB))
				{
					wGDI = r.Height;
					hGDI = r.Width;
				}
				else
				{
					wGDI = r.Width;
					hGDI = r.Height;
				}
				dc.TextRenderingHint = System.Drawing.Text.TextRenderingHint.AntiAlias;
				dc.DrawString(format, textfont, textBrush, 0, 0, stf);
				RotateFlipType rotationFlip = ImGearPageDisplay.mappingRotateFlipType(renderInfo.Context.AB);
				// Rotates the rendered text to match the display orientation before it is copied
				// to target at the anchor, sized by the possibly swapped dimensions.
				bitmap.RotateFlip(rotationFlip);
				Rectangle rect = new Rectangle(location.X, location.Y, (int)wGDI, (int)hGDI);
				target.DrawImage(bitmap, rect, 0, 0, (int)wGDI, (int)hGDI, GraphicsUnit.Pixel);
				dc.Dispose();
				bitmap.Dispose();
			}
		}
		/// <summary>
		/// Returns the device rectangle that DrawRuler may touch. It takes the tick endpoints at
		/// both ends, pads them by twice the scaled width, and adds room for the label. The left
		/// and top edges are clamped so they never go below zero.
		/// </summary>
		private Rectangle GetDrawBounds(A.MB renderInfo, Graphics graphics)
		{
			Point[] headPoints1 = ImGearARTLine.GetHeadPoints(renderInfo.PageDisplay, StartPoint, EndPoint, 90, StartLineLength, ImGearARTLineHeadType.SLASH);
			Point[] headPoints2 = ImGearARTLine.GetHeadPoints(renderInfo.PageDisplay, EndPoint, StartPoint, 90, EndLineLength, ImGearARTLineHeadType.SLASH);
			Point[] points = new Point[headPoints1.Length + headPoints2.Length];
			int k = 0;
			for (int i = 0; i < headPoints1.Length; i++)
				points[k++] = headPoints1[i];
			for (int i = 0; i < headPoints2.Length; i++)
				points[k++] = headPoints2[i];
			int minX = points[0].X;
			int minY = points[0].Y;
			int maxX = minX;
			int maxY = minY;
			for (int i = 1; i < points.Length; i++)
			{
				minX = System.Math.Min(minX, points[i].X);
				minY = System.Math.Min(minY, points[i].Y);
				maxX = System.Math.Max(maxX, points[i].X);
				maxY = System.Math.Max(maxY, points[i].Y);
			}
			// Twice the scaled width is used as padding. For example, Width 3 scaling to 3 pads
			// each side by 6.
			int halfWidth = renderInfo.Context.V(Width) * 2;
			minX = System.Math.Max(0, minX - halfWidth);
			minY = System.Math.Max(0, minY - halfWidth);
			maxX += halfWidth;
			maxY += halfWidth;
			if (IsLabelVisible)
			{
				System.Drawing.Font textfont = renderInfo.Context.O(rulerXml.Font);
				string label;
				int kk;
				string labelValue;
				System.Drawing.SizeF textSize;
				RectangleF r;
				float wGDI, hGDI;
				Rectangle rect;
				System.Drawing.SizeF pos;
				int xLabel, yLabel;
				int largeSize = Int32.MaxValue;
				// The label is measured with Int32.MaxValue plus the maximum decimal placeholders,
				// not the real length, so the reserved space does not depend on the current
				// measurement.
				label = largeSize.ToString(System.Globalization.CultureInfo.InvariantCulture) + global::A.DE.B(1777);
				for (kk = System.Math.Max(0, System.Math.Min(Precision, 10)); kk-- > 0;)
				{
					label += global::A.DE.B(782);
				}
				labelValue = Label;
				labelValue = labelValue.Replace(global::A.DE.B(1767), "");
				labelValue = labelValue.Replace(global::A.DE.B(1772), global::A.DE.B(1764));
				label = String.Format(global::A.DE.B(785), label, labelValue);
				textSize = graphics.MeasureString(label, textfont);
				r = new RectangleF(0, 0, textSize.Width, textSize.Height);
				r = ConvertCoordinates(r, graphics);
				if (ImGearPageDisplay.IsTransposed(renderInfo.Context.AB))
				{
					wGDI = r.Height;
					hGDI = r.Width;
				}
				else 
				{
					wGDI = r.Width;
					hGDI = r.Height;
				}
				rect = new Rectangle(0, 0, (int)wGDI, (int)hGDI);
				pos = GetLabelOffset(textSize, renderInfo.Context.AB);
				xLabel = (int)System.Math.Round((double)pos.Width);
				yLabel = (int)System.Math.Round((double)pos.Height);
				// The box grows by the full label size on both sides plus the offset, because the
				// anchor endpoint and the orientation can put the text on either side.
				minX = System.Math.Max(0, minX - rect.Width + xLabel);
				minY = System.Math.Max(0, minY - rect.Height + yLabel);
				maxX += rect.Width + xLabel;
				maxY += rect.Height + yLabel;
			}
		// The extra 1 makes the rectangle inclusive: minX 10 and maxX 50 give width 41.
		return new Rectangle(minX, minY, maxX - minX + 1, maxY - minY + 1);
		}
		private static Point ToDevicePoint(A.Q converter, Point origin, ImageGear.Core.ImGearPoint point)
		{
			// Shifts the converted point by origin so it lands in buffer coordinates; with origin
			// (100,40), a converted (130,70) becomes (30,30).
			Point result = converter.T(point);
			result.X = result.X - origin.X;
			result.Y -= origin.Y;
			return result;
		}
		/// <summary>
		/// The offsets assume the anchor is the text's top-left before rotation. For example, a
		/// 60×12 label in BOTTOM_RIGHT moves by (-60,-12), and transposed modes swap which
		/// dimension is used per axis.
		/// </summary>
		private static System.Drawing.SizeF GetLabelOffset(System.Drawing.SizeF size, ImGearOrientationModes orientation)
		{
			switch (orientation)
			{
				case ImGearOrientationModes.BOTTOM_LEFT:
					return new System.Drawing.SizeF(0, -size.Height);
				case ImGearOrientationModes.BOTTOM_RIGHT:
					return new System.Drawing.SizeF(-size.Width, -size.Height);
				case ImGearOrientationModes.LEFT_BOTTOM:
					return new System.Drawing.SizeF(0, -size.Width);
				case ImGearOrientationModes.RIGHT_BOTTOM:
					return new System.Drawing.SizeF(-size.Height, -size.Width);
				case ImGearOrientationModes.RIGHT_TOP:
					return new System.Drawing.SizeF(-size.Height, 0);
				case ImGearOrientationModes.TOP_RIGHT:
					return new System.Drawing.SizeF(-size.Width, 0);
				case ImGearOrientationModes.TOP_LEFT:
				default:
					return new System.Drawing.SizeF(0, 0);
			}
		}
		/// <summary>
		/// With all four aspect values zero, the result is the raw Euclidean pixel distance: (0,0)
		/// to (30,40) gives 50. Otherwise each axis delta is scaled by its aspect ratio.
		/// </summary>
		private double CalculateLength(ImageGear.Core.ImGearPoint start, ImageGear.Core.ImGearPoint end, ImageGear.Core.IImGearResolution resolutionSource)
		{
			double dx, dy;
			if ((AspectNumeratorX == 0 &&
				AspectDenominatorX == 0 &&
				AspectNumeratorY == 0 &&
				AspectDenominatorY == 0))
			{
				dx = (double)System.Math.Abs(start.X - end.X);
				dy = (double)System.Math.Abs(start.Y - end.Y);
			}
			else
			{
				dx = (double)System.Math.Abs(start.X - end.X) * AspectNumeratorX / AspectDenominatorX;
				dy = (double)System.Math.Abs(start.Y - end.Y) * AspectNumeratorY / AspectDenominatorY;
				// When a resolution is given, each axis is divided by pixels per unit and then by
				// 39.37. With aspect 1/1 and resolution 300/1, a 300-pixel run gives 1, then about
				// 0.0254.
				if (resolutionSource != null)
				{
					ImGearResolution resolution = KC(resolutionSource);
					dx *= (double)resolution.XDenominator / (double)resolution.XNumerator;
					dy *= (double)resolution.YDenominator / (double)resolution.YNumerator;
					dx /= 39.37;
					dy /= 39.37;
				}
			}
			return System.Math.Sqrt(dx * dx + dy * dy);
		}
		/// <summary>
		/// A null visitor draws nothing, and no error is raised.
		/// </summary>
		internal override void Draw(A.IMarkRenderer visitor, A.K context, A.G state)
		{
			if (visitor != null)
				visitor.Draw(this, context, state);
		}
		internal override void VersionInitialize(ImGearARTMarkType markType)
		{
			rulerXml.Mark.Type = ((int)markType);
		}
		/// <summary>
		/// On absolute pages the unit's aspect is copied unchanged to both axes. On other pages a
		/// converter combines the page resolution with the unit and supplies separate X and Y
		/// values.
		/// </summary>
		internal void JC(ImGearARTMeasurementUnit unit, ImGearARTAspectKind aspectKind)
		{
			if (aspectKind == ImGearARTAspectKind.Absolute)
			{
				// A history group is opened only when history is on and no group is already open.
				// The four aspect changes and the label change are then recorded together, while
				// an outer group started by a caller is left for that caller to close.
				bool disableHistory = ParentGroup.ParentPage.History.IsEnabled && !ParentGroup.ParentPage.History.IsGroupingHistoryOn;
				if (disableHistory)
				{
					ParentGroup.ParentPage.History.BeginGroupingHistory();
				}
				AspectNumeratorX = unit.AspectNumerator;
				AspectDenominatorX = unit.AspectDenominator;
				AspectNumeratorY = unit.AspectNumerator;
				AspectDenominatorY = unit.AspectDenominator;
				Label = unit.Abbreviation;
				if (disableHistory)
				{
					ParentGroup.ParentPage.History.EndGroupingHistory();
				}
				return;
			}
			IImGearResolution r = ParentGroup.ParentPage.Resolution;
			// Non-absolute pages need a resolution to build the converter, so a missing one throws
			// before any value is changed.
			if (r == null)
			{
				ImGearException.ThrowError(ImGearErrorCodes.ERR_RESOLUTION_IS_NOT_SPECIFIED, global::A.DE.B(1495));
			}
			A.O converter = new A.O();
			converter.L = r;
			converter.K = unit;
			converter.M();
			bool disableHistory2 = ParentGroup.ParentPage.History.IsEnabled && !ParentGroup.ParentPage.History.IsGroupingHistoryOn;
			if (disableHistory2)
			{
				ParentGroup.ParentPage.History.BeginGroupingHistory();
			}
			AspectNumeratorX = converter.G;
			AspectDenominatorX = converter.I;
			AspectNumeratorY = converter.H;
			AspectDenominatorY = converter.J;
			Label = unit.Abbreviation;
			if (disableHistory2)
			{
				ParentGroup.ParentPage.History.EndGroupingHistory();
			}
		}
		/// <summary>
		/// Works on a copy, so the caller's resolution is not modified. When both numerators are 0,
		/// the copy is replaced with 300/1 per inch on both axes, which keeps CalculateLength from
		/// dividing by zero.
		/// </summary>
		internal static ImageGear.Core.ImGearResolution KC(ImageGear.Core.IImGearResolution resolution)
		{
			ImageGear.Core.ImGearResolution result = new ImageGear.Core.ImGearResolution(resolution);
			if ((result.XNumerator == 0) && (result.YNumerator == 0))
			{
				result.XNumerator = (300);
				result.YNumerator = (300);
				result.XDenominator = (result.YDenominator = 1);
				result.Units = (ImageGear.Core.ImGearResolutionUnits.INCHES);
			}
			return result;
		}
		internal override ImGearARTMarkHitTest HitTest(ImGearDoublePoint point, A.K context, A.G state, bool selected)
		{
			// Without a page-level mark renderer the ruler can never be hit.
			if (ImGearARTPage.MarkRenderer != null)
				return ImGearARTPage.MarkRenderer.HitTest(this, point, context, state, selected);
			return ImGearARTMarkHitTest.OUTSIDE;
		}
		/// <summary>
		/// Offsets the stored rectangle and both points directly, bypassing the StartPoint and
		/// EndPoint setters. The endpoint change events and the move event are raised only when the
		/// offset is non-zero.
		/// </summary>
		public override void Move(int offsetX, int offsetY)
		{
			HD(ImGearARTAccessRights.Move);
			rulerXml.Bounds.X += offsetX;
			rulerXml.Bounds.Y += offsetY;
			foreach (ImageGear.ART.XML.ImGearARTXMLpoint pt in rulerXml.Points)
			{
				pt.X = pt.X + offsetX;
				pt.Y = pt.Y + offsetY;
			}
			if (offsetX != 0 || offsetY != 0)
			{
				OnPropertyChanged(A.DE.B(655));
				OnPropertyChanged(A.DE.B(676));
				OnMarkMoved(offsetX, offsetY);
			}
		}
		public override void Rotate(ImageGear.Core.ImGearPoint center, ImageGear.Core.ImGearRotationValues rotationAngle)
		{
			YC();
			// Points are read straight from rulerXml, not through the getters, and written back
			// through the setters, so each changed endpoint raises its own notification between
			// the YC and ZC calls.
			StartPoint = ImGearARTMark.ID(center, A.F.CreatePoint(rulerXml.Points[0]), rotationAngle);
			EndPoint = ImGearARTMark.ID(center, A.F.CreatePoint(rulerXml.Points[1]), rotationAngle);
			bool res = ZC();
			OnMarkRotated(center, rotationAngle);
		}
		public override void Flip(ImageGear.Core.ImGearPoint center, ImageGear.Core.ImGearFlipModes flipMode)
		{
			bool res2 = YC();
			StartPoint = ImGearARTMark.KD(center, A.F.CreatePoint(rulerXml.Points[0]), flipMode);
			EndPoint = ImGearARTMark.KD(center, A.F.CreatePoint(rulerXml.Points[1]), flipMode);
			bool res1 = ZC();
			OnMarkFlipped(center, flipMode);
		}
		/// <summary>
		/// Scales the endpoints, both tick lengths, the font size and the line width together, so
		/// the ruler's proportions follow the scale factors. The width is skipped when no line
		/// object exists.
		/// </summary>
		public override void Scale(double scaleX, double scaleY)
		{
			bool adjustFont = AD();
			StartPoint = ImGearARTMark.MD(A.F.CreatePoint(rulerXml.Points[0]), scaleX, scaleY);
			EndPoint = ImGearARTMark.MD(A.F.CreatePoint(rulerXml.Points[1]), scaleX, scaleY);
			StartLineLength = ImGearARTMark.OD(rulerXml.StartLineLength, scaleX, scaleY);
			EndLineLength = ImGearARTMark.OD(rulerXml.EndLineLength, scaleX, scaleY);
			FontSize = ImGearARTMark.PD(rulerXml.Font.Size, scaleX, scaleY);
			if (rulerXml.Line != null)
				Width = ImGearARTMark.OD(rulerXml.Line.Width, scaleX, scaleY);
			if (adjustFont)
			{
				bool resOnScale = BD();
			}
			OnMarkScaled(scaleX, scaleY);
		}
		/// <summary>
		/// Uses the same label anchor rule as DrawRuler: the endpoint with the larger Y, falling
		/// back to the end point, nudged by 5.
		/// </summary>
		public override ImGearRectangle GetRenderBounds(IImGearPageDisplay pageDisplay)
		{
			A.N builder = new A.N(pageDisplay);
			builder.F(StartPoint, EndPoint, Width, ImGearARTCapStyle.Flat);
			builder.F(EndPoint, StartPoint, Width, ImGearARTCapStyle.Flat);
			ImGearARTJoinStyle jointStyle = CapStyle == ImGearARTCapStyle.Round ? ImGearARTJoinStyle.Round : ImGearARTJoinStyle.Miter;
			builder.E(StartPoint, EndPoint, ImGearARTLineHeadType.SLASH, StartLineLength, 90, Width, CapStyle, jointStyle);
			builder.E(EndPoint, StartPoint, ImGearARTLineHeadType.SLASH, EndLineLength, 90, Width, CapStyle, jointStyle);
			if (IsLabelVisible)
			{
				ImGearPoint labelPoint = new ImGearPoint(5, 5);
				if (StartPoint.Y > EndPoint.Y)
				{
					labelPoint.X += StartPoint.X;
					labelPoint.Y += StartPoint.Y;
				}
				else
				{
					labelPoint.X += EndPoint.X;
					labelPoint.Y += EndPoint.Y;
				}
				IImGearResolution resolution = null;
				// A physical length is used only when the display shows an ImGearARTPage whose
				// aspect kind is absolute and a page image is present; otherwise the aspect-scaled
				// length is measured.
				if (pageDisplay != null && pageDisplay.ARTPage as ImGearARTPage != null)
				{
					if (((ImGearARTPage)pageDisplay.ARTPage).AspectKind == ImGearARTAspectKind.Absolute)
					{
						if (pageDisplay.Page != null)
							resolution = pageDisplay.Page.DIB.ImageResolution;
					}
				}
				double len = CalculateLength(StartPoint, EndPoint, resolution);
				builder.D(labelPoint, len, rulerXml.Font, Precision, A.DE.B(1764) + Label.Replace(A.DE.B(1767), "").Replace(A.DE.B(1772), A.DE.B(1764)));
			}
			builder.H(SelectionType, SelectionPoints, 4, Bounds, 4);
			return builder.C();
		}
		/// <summary>
		/// Copies the bounds derived from the current endpoints into the stored rectangle, then
		/// refreshes the stored user data.
		/// </summary>
		internal override void ResetState()
		{
			if (rulerXml != null)
			{
				rulerXml.Bounds = A.F.CreateXMLRect((ImageGear.Core.IImGearRectangle)Bounds);
			}
			if (rulerXml != null)
			{
				if (rulerXml.Mark != null)
				{
					rulerXml.Mark.UserData = RC();
					XC(rulerXml.Mark);
				}
			}
		}
		internal override void ApplyState(A.NB context)
		{
			// User data is cleared first and restored only from a non-empty stored array, so a
			// missing or empty one leaves it null.
			m_UserData = null;
			if (rulerXml != null)
			{
				if (rulerXml.Mark != null && rulerXml.Mark.UserData != null)
				{
					if (rulerXml.Mark.UserData.Length > 0)
					{
						TC(rulerXml.Mark.UserData);
						VC(rulerXml.Mark);
					}
				}
			}
		}
	}
}
