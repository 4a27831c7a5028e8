/*
 * Wraps an ImGearARTCurveXML, held in the curve field, as a multi-point curve annotation with line
 * color, width, style, tension, opacity and cap style. Scalar attributes follow a fixed sequence:
 * validate, compare, capture the old value, write, then call OnAttributeChanged. Point edits raise
 * one of three private events instead: adding a point fires pointsChanged, replacing one fires
 * styleChanged, and removing a range fires markChanged. Transformations rewrite the point array
 * and leave the stored Bounds alone until Reset recomputes them from the points. FillData and the
 * FileHeader constructor carry the points relative to the bounds' top-left corner.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using ImageGear.ART.XML;
using ImageGear.Core;
using Resources;

namespace AnnotationModels
{
	internal class CurveMark : global::HistoryActions.Mark, global::Annotations.Attributes.IShapeStyle
	{
		public override global::Palettes.DataFormat State()
		{
			base.Validate(global::Annotations.Attributes.AccessFlags.ReadAccess());
			return global::Palettes.DataFormat.a;
		}

		private event global::AnnotationCollections.CallbackHandler pointsChanged;

		public void AddPointsChanged(global::AnnotationCollections.CallbackHandler handler)
		{
			this.pointsChanged += handler;
		}

		public void RemovePointsChanged(global::AnnotationCollections.CallbackHandler handler)
		{
			this.pointsChanged -= handler;
		}

		protected void OnPointsChanged(global::Annotations.PointEventArgs args)
		{
			// The delegate is copied to a local before the null test, so a handler removed between
			// the test and the call cannot leave a null to invoke. The other two raisers use the
			// same pattern.
			global::AnnotationCollections.CallbackHandler handler = this.pointsChanged;
			if (handler != null)
			{
				handler(this, args);
			}
		}

		private event global::AnnotationCollections.CallbackHandler styleChanged;

		public void AddStyleChanged(global::AnnotationCollections.CallbackHandler handler)
		{
			this.styleChanged += handler;
		}

		public void RemoveStyleChanged(global::AnnotationCollections.CallbackHandler handler)
		{
			this.styleChanged -= handler;
		}

		protected void OnStyleChanged(global::Annotations.PointEventArgs args)
		{
			global::AnnotationCollections.CallbackHandler handler = this.styleChanged;
			if (handler != null)
			{
				handler(this, args);
			}
		}

		private event global::AnnotationCollections.ReferenceChangedHandler markChanged;

		public void AddMarkChanged(global::AnnotationCollections.ReferenceChangedHandler handler)
		{
			this.markChanged += handler;
		}

		public void RemoveMarkChanged(global::AnnotationCollections.ReferenceChangedHandler handler)
		{
			this.markChanged -= handler;
		}

		protected void OnMarkChanged(global::AnnotationCollections.PayloadEventArgs args)
		{
			global::AnnotationCollections.ReferenceChangedHandler handler = this.markChanged;
			if (handler != null)
			{
				handler(this, args);
			}
		}

		public override ReadOnlyCollection<ImGearPoint> Points()
		{
			base.Validate(global::Annotations.Attributes.AccessFlags.ReadAccess());
			// Each call builds a new point array from the XML through GetZOrder, so the collection
			// is a read-only snapshot that does not follow later edits to the curve.
			return new ReadOnlyCollection<ImGearPoint>(new List<ImGearPoint>(this.GetZOrder()));
		}

		public override bool IsVisible()
		{
			base.Validate(global::Annotations.Attributes.AccessFlags.ReadAccess());
			return this.curve.Mark.Visible;
		}

		public override void SetVisible(bool visible)
		{
			base.Validate(global::Annotations.Attributes.AccessFlags.EditAccess());
			if (this.curve.Mark.Visible != visible)
			{
				bool flag = this.IsVisible();
				this.curve.Mark.Visible = visible;
				this.OnAttributeChanged(ResourceStrings.EI(), flag, visible);
			}
		}

		public override global::Palettes.ConversionCode GetKind()
		{
			base.Validate(global::Annotations.Attributes.AccessFlags.ReadAccess());
			return (global::Palettes.ConversionCode)this.curve.Mark.Type;
		}

		public override ImGearRectangle GetBounds()
		{
			base.Validate(global::Annotations.Attributes.AccessFlags.ReadAccess());
			// Starts from a zero-size rectangle at the first point and joins each further point;
			// an empty point array makes GetPoint(0) throw. Example: for points (2,5) and (8,1),
			// the rectangle starts at (2,5) with size 0 and then joins (8,1).
			ImGearPoint first = this.GetPoint(0);
			ImGearRectangle bounds = new ImGearRectangle(first.X, first.Y, 0, 0);
			for (int i = 1; i < this.Points().Count; i++)
			{
				bounds.Join(this.GetPoint(i));
			}
			return bounds;
		}

		internal int GetUserData()
		{
			base.Validate(global::Annotations.Attributes.AccessFlags.ReadAccess());
			// Counts the XML points; GetZOrder sizes its copy from this.
			return this.curve.Points.GetLength(0);
		}

		public ImGearPoint GetPoint(int index)
		{
			base.Validate(global::Annotations.Attributes.AccessFlags.ReadAccess());
			return global::Palettes.ArtPageConverter.ToPoint(this.curve.Points[index]);
		}

		public void SetPoint(int index, ImGearPoint point)
		{
			// SetPoint needs layout access and raises styleChanged, not pointsChanged, with the
			// index and the old and new point. It has no equality test, so writing the same point
			// still fires the event, and an index outside the array throws from the array access.
			base.Validate(global::Annotations.Attributes.AccessFlags.LayoutAccess());
			ImGearPoint imGearPoint = this.GetPoint(index);
			this.curve.Points[index] = global::Palettes.ArtPageConverter.ToPointXml(point);
			this.OnStyleChanged(new IndexedPointEventArgs(index, imGearPoint, point, this));
		}

		internal ImGearPoint[] GetZOrder()
		{
			base.Validate(global::Annotations.Attributes.AccessFlags.ReadAccess());
			ImGearPoint[] array = new ImGearPoint[this.GetUserData()];
			for (int i = 0; i < array.GetLength(0); i++)
			{
				array[i] = global::Palettes.ArtPageConverter.CreatePoint(this.curve.Points[i].X, this.curve.Points[i].Y);
			}
			return array;
		}

		public void AddPoint(ImGearPoint point)
		{
			base.Validate(global::Annotations.Attributes.AccessFlags.EditAccess());
			// The array grows by one first, so Points().Count already gives the new length on the
			// next line. Example: with 3 points, the array becomes 4 long and the new point is
			// stored at index 3.
			Array.Resize<ImGearARTXMLpoint>(ref this.curve.Points, this.Points().Count + 1);
			this.curve.Points[this.Points().Count - 1] = global::Palettes.ArtPageConverter.ToPointXml(point);
			this.OnPointsChanged(new global::Annotations.PointEventArgs(point, this));
		}

		/// <summary>
		/// Removes count points starting at index and raises markChanged with the removed points.
		/// It has the same parameter types as the base position-change method, which MoveTo
		/// therefore reaches through base.
		/// </summary>
		public void OnPositionChanged(int index, int count)
		{
			base.Validate(global::Annotations.Attributes.AccessFlags.EditAccess());
			// Ranges that end past the last point are rejected with PARAMETER_HAS_INVALID_VALUE
			// before anything changes.
			if (index + count > this.Points().Count)
			{
				ImGearException.ThrowError(ImGearErrorCodes.PARAMETER_HAS_INVALID_VALUE, ResourceStrings.Vm());
			}
			// Example: with 5 points, index 1 and count 2 give a 3-point array holding old points
			// 0, 3 and 4, and points 1 and 2 are reported as removed.
			int num = this.Points().Count - count;
			ImGearARTXMLpoint[] array = new ImGearARTXMLpoint[num];
			for (int i = 0; i < index; i++)
			{
				array[i] = this.curve.Points[i];
			}
			for (int j = index + count; j < this.curve.Points.Length; j++)
			{
				array[j - count] = this.curve.Points[j];
			}
			ImGearPoint[] array2 = new ImGearPoint[count];
			// The removed points are read from curve.Points before the new array is assigned;
			// doing these steps in the other order would read from the shortened array.
			for (int k = 0; k < count; k++)
			{
				array2[k] = global::Palettes.ArtPageConverter.ToPoint(this.curve.Points[k + index]);
			}
			this.curve.Points = array;
			this.OnMarkChanged(new global::Annotations.PointArrayEventArgs(index, array2, this));
		}

		public IImGearRGBQuad GetLineColor()
		{
			base.Validate(global::Annotations.Attributes.AccessFlags.ReadAccess());
			return global::Palettes.ArtPageConverter.ToRgbQuad(this.curve.Line.Color);
		}

		public void SetLineColor(IImGearRGBQuad color)
		{
			base.Validate(global::Annotations.Attributes.AccessFlags.EditAccess());
			ImGearARTXMLrgb imGearARTXMLrgb = global::Palettes.ArtPageConverter.ToRgbXml(color);
			if (this.curve.Line.Color != imGearARTXMLrgb)
			{
				IImGearRGBQuad imGearRGBQuad = this.GetLineColor();
				this.curve.Line.Color = imGearARTXMLrgb;
				this.OnAttributeChanged(ResourceStrings.IJ(), imGearRGBQuad, color);
			}
		}

		public int GetLineWidth()
		{
			base.Validate(global::Annotations.Attributes.AccessFlags.ReadAccess());
			return this.curve.Line.Width;
		}

		public void SetLineWidth(int width)
		{
			base.Validate(global::Annotations.Attributes.AccessFlags.EditAccess());
			if (this.curve.Line.Width != width)
			{
				int oldWidth = this.GetLineWidth();
				this.curve.Line.Width = width;
				this.OnAttributeChanged(ResourceStrings.Ep(), oldWidth, width);
			}
		}

		public global::Palettes.PaperSize GetLineStyle()
		{
			base.Validate(global::Annotations.Attributes.AccessFlags.ReadAccess());
			return (global::Palettes.PaperSize)this.curve.Line.Style;
		}

		public void SetLineStyle(global::Palettes.PaperSize lineStyle)
		{
			base.Validate(global::Annotations.Attributes.AccessFlags.EditAccess());
			if (this.curve.Line.Style != (int)lineStyle)
			{
				global::Palettes.PaperSize oldStyle = this.GetLineStyle();
				this.curve.Line.Style = (int)lineStyle;
				this.OnAttributeChanged(ResourceStrings.Rd(), oldStyle, lineStyle);
			}
		}

		public float GetTension()
		{
			base.Validate(global::Annotations.Attributes.AccessFlags.ReadAccess());
			return this.curve.Tension;
		}

		public void SetTension(float tension)
		{
			base.Validate(global::Annotations.Attributes.AccessFlags.EditAccess());
			if (this.curve.Tension != tension)
			{
				float oldTension = this.GetTension();
				this.curve.Tension = tension;
				this.OnAttributeChanged(ResourceStrings.VN(), oldTension, tension);
			}
		}

		// IShapeStyle's scale is the curve's tension.
		float global::Annotations.Attributes.IShapeStyle.GetScale() { return GetTension(); }
		void global::Annotations.Attributes.IShapeStyle.SetScale(float scale) { SetTension(scale); }

		public int GetOpacity()
		{
			base.Validate(global::Annotations.Attributes.AccessFlags.ReadAccess());
			return this.curve.Opacity;
		}

		public void SetOpacity(int opacity)
		{
			base.Validate(global::Annotations.Attributes.AccessFlags.EditAccess());
			if (this.curve.Opacity != opacity)
			{
				int oldOpacity = this.GetOpacity();
				this.curve.Opacity = opacity;
				this.OnAttributeChanged(ResourceStrings.lZ(), oldOpacity, opacity);
			}
		}

		public global::AnnotationCollections.Role GetCapStyle()
		{
			base.Validate(global::Annotations.Attributes.AccessFlags.ReadAccess());
			// The stored integer is cast to Role with no range check.
			return (global::AnnotationCollections.Role)this.curve.CapStyle;
		}

		public void SetCapStyle(global::AnnotationCollections.Role capStyle)
		{
			base.Validate(global::Annotations.Attributes.AccessFlags.EditAccess());
			if (this.curve.CapStyle != (int)capStyle)
			{
				global::AnnotationCollections.Role oldCapStyle = this.GetCapStyle();
				this.curve.CapStyle = (int)capStyle;
				this.OnAttributeChanged(ResourceStrings.Vn(), oldCapStyle, capStyle);
			}
		}

		internal CurveMark(ImGearARTCurveXML curveXml) : base(global::Palettes.ConversionCode.O)
		{
			// The caller's XML object replaces the one built by the field initializer.
			this.curve = curveXml;
		}

		internal override void FillData(global::AnnotationCollections.FileHeader header)
		{
			// Header bounds come from the stored curve.Bounds, while point offsets use the bounds
			// computed from the points, so the two agree when the stored bounds are current, as
			// after Reset.
			header.Bounds = global::Palettes.ArtPageConverter.ToRectangle(this.curve.Bounds);
			header.Palette = new ImGearRGBQuad(this.GetLineColor());
			header.ValueC = this.GetLineWidth();
			header.ValueD = (int)this.GetLineStyle();
			// Opacity below 255 sets ValueA to 1; otherwise ValueA keeps whatever the header
			// already held.
			if (this.GetOpacity() < 255)
			{
				header.ValueA = 1;
			}
			global::Annotations.PointArrayRecord e = new global::Annotations.PointArrayRecord(this.curve.Points.Length);
			ImGearRectangle rect = this.GetBounds();
			for (int i = 0; i < this.Points().Count; i++)
			{
				e.Points[i] = this.GetPoint(i);
				// Points are stored relative to the computed top-left corner. Example: with left 2
				// and top 1, the point (8,5) is written as (6,4).
				e.Points[i].Offset(-rect.Left, -rect.Top);
			}
			header.AddEntry(ResourceStrings.Rb(), e);
		}

		internal CurveMark(global::AnnotationCollections.FileHeader header) : base(global::Palettes.ConversionCode.O)
		{
			this.curve.Bounds = global::Palettes.ArtPageConverter.ToRectXml(header.Bounds);
			// Two placeholder points give the curve a point array before any record is read; a
			// header without a PointArrayRecord keeps them.
			this.curve.Points = new ImGearARTXMLpoint[2];
			this.curve.Points[0] = global::Palettes.ArtPageConverter.CreatePointXml();
			this.curve.Points[1] = global::Palettes.ArtPageConverter.CreatePointXml();
			// These setters run their access checks and raise attribute changes during
			// construction.
			this.SetLineColor(header.Palette);
			this.SetLineWidth(header.ValueC);
			this.SetLineStyle((global::Palettes.PaperSize)header.ValueD);
			if (header.ValueA != 0)
			{
				// The header does not hold the original opacity number; a non-zero ValueA restores
				// opacity only as FileHeader.MaxEntries.
				this.SetOpacity(global::AnnotationCollections.FileHeader.MaxEntries);
			}
			ImGearRectangle imGearRectangle = header.Bounds;
			// Each PointArrayRecord replaces the whole point array, so when there are several
			// records the last one wins.
			foreach (global::AnnotationCollections.NamedRecord t in header.dns)
			{
				if (t.Record is global::Annotations.PointArrayRecord)
				{
					global::Annotations.PointArrayRecord e = (global::Annotations.PointArrayRecord)t.Record;
					this.curve.Points = new ImGearARTXMLpoint[e.PointCount];
					for (int i = 0; i < e.PointCount; i++)
					{
						ImGearPoint imGearPoint = e.Points[i];
						// Offsets are added back from header.Bounds, reversing FillData: the
						// stored (6,4) with left 2 and top 1 becomes (8,5).
						imGearPoint.Offset(imGearRectangle.Left, imGearRectangle.Top);
						this.SetPoint(i, imGearPoint);
					}
				}
			}
		}

		public CurveMark(ImGearPoint[] array, IImGearRGBQuad color) : base(global::Palettes.ConversionCode.O)
		{
			// The array must hold at least one point because the bounds start from array[0]. The
			// curve from CreateDefaultCurveXml replaces the one from the field initializer.
			this.curve = global::Palettes.ArtPageConverter.CreateDefaultCurveXml();
			this.curve.Points = new ImGearARTXMLpoint[array.Length];
			ImGearRectangle imGearRectangle = new ImGearRectangle(array[0].X, array[0].Y, 0, 0);
			for (int i = 0; i < array.Length; i++)
			{
				this.curve.Points[i] = global::Palettes.ArtPageConverter.ToPointXml(array[i]);
				imGearRectangle.Join(array[i]);
			}
			// Bounds are computed the same way as in GetBounds, so they match the points at
			// construction.
			this.curve.Bounds = global::Palettes.ArtPageConverter.ToRectXml(imGearRectangle);
			this.SetLineColor(color);
		}

		public CurveMark(ImGearPoint[] array, IImGearRGBQuad color, global::Palettes.PaperSize lineStyle, int width, float tension, int opacity) : base(global::Palettes.ConversionCode.O)
		{
			this.curve = global::Palettes.ArtPageConverter.CreateDefaultCurveXml();
			this.curve.Points = new ImGearARTXMLpoint[array.Length];
			ImGearRectangle imGearRectangle = new ImGearRectangle(array[0].X, array[0].Y, 0, 0);
			for (int i = 0; i < array.Length; i++)
			{
				this.curve.Points[i] = global::Palettes.ArtPageConverter.ToPointXml(array[i]);
				imGearRectangle.Join(array[i]);
			}
			this.curve.Bounds = global::Palettes.ArtPageConverter.ToRectXml(imGearRectangle);
			// Unlike the bounded-rectangle constructors, the style values here go through the
			// setters, so each one runs Validate and raises an attribute change when it differs
			// from the default curve's value.
			this.SetLineColor(color);
			this.SetLineStyle(lineStyle);
			this.SetLineWidth(width);
			this.SetTension(tension);
			this.SetOpacity(opacity);
		}

		internal ImGearARTCurveXML GetValueText()
		{
			return this.curve;
		}

		internal override object GetValueObject()
		{
			return this.GetValueText();
		}

		internal override void SetKind(global::Palettes.ConversionCode kind)
		{
			this.curve.Mark.Type = (int)kind;
		}

		public override void MoveTo(int offsetX, int offsetY)
		{
			base.Validate(global::Annotations.Attributes.AccessFlags.StyleAccess());
			// Shifts the stored bounds and every point in place. No per-point event is raised,
			// only one property change followed by the position change.
			this.curve.Bounds.X += offsetX;
			this.curve.Bounds.Y += offsetY;
			foreach (ImGearARTXMLpoint imGearARTXMLpoint in this.curve.Points)
			{
				imGearARTXMLpoint.X += offsetX;
				imGearARTXMLpoint.Y += offsetY;
			}
			this.RaisePropertyChanged(ResourceStrings.VO());
			// This call goes through base because this class's own OnPositionChanged(int, int)
			// removes points; without the prefix, MoveTo would call that overload.
			base.OnPositionChanged(offsetX, offsetY);
		}

		public override void Rotate(ImGearPoint point, ImGearRotationValues rotation)
		{
			for (int i = 0; i < this.curve.Points.Length; i++)
			{
				// Each point is rotated about the given point with Mark.RotatePoint and stored
				// back as a new XML point. The stored Bounds are not updated, and no Validate call
				// is made.
				ImGearPoint imGearPoint = global::HistoryActions.Mark.RotatePoint(point, global::Palettes.ArtPageConverter.ToPoint(this.curve.Points[i]), rotation);
				this.curve.Points[i] = global::Palettes.ArtPageConverter.ToPointXml(imGearPoint);
			}
			this.RaisePropertyChanged(ResourceStrings.VO());
			base.OnRotated(point, rotation);
		}

		public override void Flip(ImGearPoint point, ImGearFlipModes flipMode)
		{
			for (int i = 0; i < this.curve.Points.Length; i++)
			{
				ImGearPoint imGearPoint = global::HistoryActions.Mark.FlipPoint(point, global::Palettes.ArtPageConverter.ToPoint(this.curve.Points[i]), flipMode);
				this.curve.Points[i] = global::Palettes.ArtPageConverter.ToPointXml(imGearPoint);
			}
			this.RaisePropertyChanged(ResourceStrings.VO());
			base.OnFlipped(point, flipMode);
		}

		public override void Scale(double dblX, double dblY)
		{
			bool invalid = base.TryUndo();
			for (int i = 0; i < this.curve.Points.Length; i++)
			{
				// Scale writes through SetPoint, so each point raises styleChanged and runs a
				// layout access check, unlike Rotate and Flip, which write points directly.
				this.SetPoint(i, global::HistoryActions.Mark.ScalePoint(global::Palettes.ArtPageConverter.ToPoint(this.curve.Points[i]), dblX, dblY));
			}
			if (this.curve.Line != null)
			{
				// Width is rescaled from its current value with Mark.ScaleLength and set through
				// SetLineWidth, which raises a width change when the value differs.
				this.SetLineWidth(global::HistoryActions.Mark.ScaleLength((float)this.curve.Line.Width, dblX, dblY));
			}
			// As in the other marks, the flag from base.TryUndo decides whether TryRedo runs after
			// the points and width are updated.
			if (invalid)
			{
				this.TryRedo();
			}
			base.OnScaled(dblX, dblY);
		}

		internal override void Reset()
		{
			if (this.curve != null)
			{
				// Bounds are recomputed from the points first, because Rotate, Flip, Scale,
				// SetPoint and AddPoint change points without touching them. An empty point array
				// would make GetBounds throw here.
				this.curve.Bounds = global::Palettes.ArtPageConverter.ToRectXml(this.GetBounds());
			}
			if (this.curve != null && this.curve.Mark != null)
			{
				this.curve.Mark.UserData = base.GetValueText();
				this.SaveUserData(this.curve.Mark);
			}
		}

		internal override void ApplyState(global::AnnotationCollections.ViewerEventHolder holder)
		{
			// dit is cleared on every call. Saved text, when present, is applied with
			// SetValueFromText before LoadUserData reads the mark.
			this.dit = null;
			if (this.curve != null && this.curve.Mark != null && this.curve.Mark.UserData != null && this.curve.Mark.UserData.Length > 0)
			{
				this.SetValueFromText(this.curve.Mark.UserData);
				base.LoadUserData(this.curve.Mark);
			}
		}

		private ImGearARTCurveXML curve = global::Palettes.ArtPageConverter.CreateDefaultCurveXml();
	}
}
