/*
 * Stores a single-point annotation mark in an ImGearARTPointXML record and exposes its point,
 * visibility, color, width and opacity through access-checked getters and setters. Each setter
 * checks access first, writes only when the value differs, and reports the old and new value
 * through OnAttributeChanged. The geometry methods (MoveTo, Rotate, Flip, Scale) compute a new
 * point and apply it through SetX and SetY, so they use the same checks and notifications.
 * FillData and the FileHeader constructor copy the bounds, color, width and an opacity flag to and
 * from a header. Reset and ApplyState move text through Mark.UserData.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using ImageGear.Core;
using ImageGear.ART.XML;
using Palettes;
using Annotations.Attributes;
using AnnotationCollections;
using HistoryActions;
using Resources;
using AccessFlags = Annotations.Attributes.AccessFlags;

namespace AnnotationMarks
{
	internal class PointAnnotation : Mark, IIntProperties
	{
		public override DataFormat State()
		{
			// Points(), X() and GetBounds() check ReadAccess again internally, so a read passes
			// the check more than once.
			Validate(AccessFlags.ReadAccess());
			return DataFormat.a;
		}
		public override ReadOnlyCollection<ImGearPoint> Points()
		{
			Validate(AccessFlags.ReadAccess());
			return new ReadOnlyCollection<ImGearPoint>(new List<ImGearPoint>() {
				new ImGearPoint(X(), Y())});
		}
		/// <summary>
		/// The point coordinates need StyleAccess to change, while visibility, color, width and
		/// opacity need EditAccess.
		/// </summary>
		public int X()
		{
			Validate(AccessFlags.ReadAccess());
			return markXml.Point.X;
		}
		public void SetX(int value)
		{
			Validate(AccessFlags.StyleAccess());
			if (markXml.Point.X != value)
			{
				// X() is read only after the inequality check passes, so an unchanged value raises
				// no OnAttributeChanged.
				int wrkOldValue = X();
				markXml.Point.X = value;
				OnAttributeChanged(ResourceStrings.Re(), wrkOldValue, value);
			}
		}
		public int Y()
		{
			Validate(AccessFlags.ReadAccess());
			return markXml.Point.Y;
		}
		public void SetY(int value)
		{
			Validate(AccessFlags.StyleAccess());
			if (markXml.Point.Y != value)
			{
				int wrkOldValue = Y();
				markXml.Point.Y = value;
				OnAttributeChanged(ResourceStrings.DV(), wrkOldValue, value);
			}
		}
		public override bool IsVisible()
		{
			Validate(AccessFlags.ReadAccess());
			return markXml.Mark.Visible;
		}
		public override void SetVisible(bool value)
		{
			Validate(AccessFlags.EditAccess());
			if (markXml.Mark.Visible != value)
			{
				bool wrkOldValue = IsVisible();
				markXml.Mark.Visible = value;
				OnAttributeChanged(ResourceStrings.EI(), wrkOldValue, value);
			}
		}
		public override ConversionCode GetKind()
		{
			Validate(AccessFlags.ReadAccess());
			return (ConversionCode)markXml.Mark.Type;
		}
		public override ImGearRectangle GetBounds()
		{
			Validate(AccessFlags.ReadAccess());
			// The bounds are a one-pixel box at the point; a point at (10, 20) gives a box at 10,
			// 20 with size 1 by 1.
			return new ImGearRectangle(X(), Y(),
				1, 1);
		}
		public IImGearRGBQuad Color()
		{
			Validate(AccessFlags.ReadAccess());
			return ArtPageConverter.ToRgbQuad(markXml.Color);
		}
		public void SetColor(IImGearRGBQuad value)
		{
			Validate(AccessFlags.EditAccess());
			ImGearARTXMLrgb wrkColor = ArtPageConverter.ToRgbXml(value);
			// A change is detected by comparing references of the converted XML colors, not by
			// comparing their channel values.
			if (!ReferenceEquals(markXml.Color, wrkColor))
			{
				IImGearRGBQuad wrkOldColor = Color();
				markXml.Color = wrkColor;
				OnAttributeChanged(ResourceStrings.IJ(), wrkOldColor, value);
			}
		}
		public int Width()
		{
			Validate(AccessFlags.ReadAccess());
			return markXml.Width;
		}
		public void SetWidth(int value)
		{
			Validate(AccessFlags.EditAccess());
			if (markXml.Width != value)
			{
				int wrkOldValue = Width();
				markXml.Width = value;
				OnAttributeChanged(ResourceStrings.Ep(), wrkOldValue, value);
			}
		}
		public int Opacity()
		{
			Validate(AccessFlags.ReadAccess());
			return markXml.Opacity;
		}
		public void SetOpacity(int value)
		{
			Validate(AccessFlags.EditAccess());
			if (markXml.Opacity != value)
			{
				int wrkOldValue = Opacity();
				markXml.Opacity = value;
				OnAttributeChanged(ResourceStrings.lZ(), wrkOldValue, value);
			}
		}

		// IIntProperties reads and sets the point through the accessor methods above.
		int IIntProperties.X { get { return X(); } set { SetX(value); } }
		int IIntProperties.Y { get { return Y(); } set { SetY(value); } }
		IImGearRGBQuad IIntProperties.Color { get { return Color(); } set { SetColor(value); } }
		int IIntProperties.Width { get { return Width(); } set { SetWidth(value); } }
		int IIntProperties.Opacity { get { return Opacity(); } set { SetOpacity(value); } }
		/// <summary>
		/// The XML record is created here; the pointXml constructor replaces it, and the other
		/// constructors fill in this one.
		/// </summary>
		private ImGearARTPointXML markXml = ArtPageConverter.CreatePointMarkXml();
		internal PointAnnotation(ImGearARTPointXML pointXml)
			: base(ConversionCode.n)
		{
			markXml = pointXml;
		}
		internal override void FillData(FileHeader header)
		{
			header.Bounds = GetBounds();
			// When the color is null, the header palette keeps whatever it already held.
			if (Color() != null)
			{
				header.Palette = new ImGearRGBQuad(Color());
			}
			header.ValueC = Width();
			// Opacity is saved only as a flag: 128 sets ValueA to 1, while 255 leaves ValueA
			// unchanged.
			if (Opacity() < 255)
			{
				header.ValueA = 1;
			}
		}
		internal PointAnnotation(FileHeader header)
			: base(ConversionCode.n)
		{
			markXml.Point = ArtPageConverter.ToPointXml(new ImGearPoint(header.Bounds.Left, header.Bounds.Top));
			// SetColor runs the EditAccess check and the change notification during construction,
			// unlike the other fields here.
			SetColor(header.Palette);
			markXml.Width = header.ValueC;
			// A nonzero flag loads as FileHeader.MaxEntries, so the exact opacity saved by
			// FillData is not restored.
			if (header.ValueA != 0)
			{
				markXml.Opacity = FileHeader.MaxEntries;
			}
		}
		/// <summary>
		/// Opacity keeps whatever value CreatePointMarkXml gave it.
		/// </summary>
		public PointAnnotation(IImGearPoint point, IImGearRGBQuad color)
			: base(ConversionCode.n)
		{
			markXml.Point = ArtPageConverter.ToPointXml(point);
			markXml.Color = ArtPageConverter.ToRgbXml(color);
			markXml.Width = 1;
		}
		public PointAnnotation(IImGearPoint point, IImGearRGBQuad color, int width, int opacity)
			: base(ConversionCode.n)
		{
			markXml.Point = ArtPageConverter.ToPointXml(point);
			markXml.Color = ArtPageConverter.ToRgbXml(color);
			markXml.Width = width;
			markXml.Opacity = opacity;
		}
		/// <summary>
		/// Returns the stored XML record itself, so changes made through it skip Validate and
		/// OnAttributeChanged.
		/// </summary>
		internal ImGearARTPointXML GetZOrder()
		{
			return markXml;
		}
		internal override object GetValueObject()
		{
			return GetZOrder();
		}
		internal override void SetKind(ConversionCode kind)
		{
			// GetKind casts this integer back to ConversionCode.
			markXml.Mark.Type = (int)kind;
		}
		public override void MoveTo(int dx, int dy)
		{
			Validate(AccessFlags.StyleAccess());
			// The HasHistory and HasFuture calls bracket both coordinate setters, so the X and Y
			// changes fall between them.
			HasHistory();
			SetX(X() + dx);
			SetY(Y() + dy);
			HasFuture();
			OnPositionChanged(dx, dy);
		}
		public override void Rotate(ImGearPoint center, ImGearRotationValues rotation)
		{
			// No Validate call here; SetX and SetY still require StyleAccess before anything is
			// written.
			ImGearPoint wrkPoint = new ImGearPoint(X(), Y());
			wrkPoint = Mark.RotatePoint(center, wrkPoint, rotation);
			HasHistory();
			SetX(wrkPoint.X);
			SetY(wrkPoint.Y);
			HasFuture();
			OnRotated(center, rotation);
		}
		public override void Flip(ImGearPoint center, ImGearFlipModes flip)
		{
			ImGearPoint wrkPoint = new ImGearPoint(X(), Y());
			wrkPoint = Mark.FlipPoint(center, wrkPoint, flip);
			HasHistory();
			SetX(wrkPoint.X);
			SetY(wrkPoint.Y);
			HasFuture();
			OnFlipped(center, flip);
		}
		public override void Scale(double scaleX, double scaleY)
		{
			bool wrkHad;
			// TryRedo runs afterwards only when TryUndo returned true.
			wrkHad = TryUndo();
			ImGearPoint wrkPoint = new ImGearPoint(X(), Y());
			wrkPoint = Mark.ScalePoint(wrkPoint, scaleX, scaleY);
			SetX(wrkPoint.X);
			SetY(wrkPoint.Y);
			// Width is scaled together with the point through Mark.ScaleLength.
			SetWidth(Mark.ScaleLength(markXml.Width, scaleX, scaleY));
			if (wrkHad)
			{
				TryRedo();
			}
			OnScaled(scaleX, scaleY);
		}
		internal override void Reset()
		{
			// The guard skips saving when the record or its Mark part is null.
			if ((!ReferenceEquals(markXml, null)) && (!ReferenceEquals(markXml.Mark, null)))
			{
				markXml.Mark.UserData = GetValueText();
				SaveUserData(markXml.Mark);
			}
		}
		internal override void ApplyState(ViewerEventHolder holder)
		{
			// dit is cleared before the check, so it is null even when no user data is restored.
			dit = null;
			// Empty or null UserData leaves the values unchanged; otherwise the text is parsed
			// first and LoadUserData runs second.
			if ((!ReferenceEquals(markXml, null)) && (!ReferenceEquals(markXml.Mark, null)) && (!ReferenceEquals(markXml.Mark.UserData, null)) && (markXml.Mark.UserData.Length > 0))
			{
				SetValueFromText(markXml.Mark.UserData);
				LoadUserData(markXml.Mark);
			}
		}
	}
}
