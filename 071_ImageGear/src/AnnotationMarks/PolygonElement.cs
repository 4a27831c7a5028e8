/*
 * Implements a polygon annotation mark whose vertices, bounds, fill color, fill rule, border,
 * opacity and highlighter flag all live in one ImGearARTPolygonXML record (polygonXml). Most
 * accessors first call Validate with an access level, then read or write that record. Setters skip
 * equal values; otherwise they keep the old value, write the new one, set the matching flag on
 * Mark.InternalData when it implements IFlagProperties, and raise OnAttributeChanged with old and
 * new values. Vertex edits raise three handler lists instead: AddPoint raises changed, SetPoint
 * raises refreshed, and OnPositionChanged raises styleChanged. FillData saves vertices relative to
 * the bounds' top-left corner, and the FileHeader constructor adds that corner back when loading.
 */
using System;
using System.ComponentModel;
using AnnotationCollections;
using AnnotationModels;
using Annotations;
using Annotations.Attributes;
using HistoryActions;
using ImageGear.ART.XML;
using ImageGear.Core;
using Palettes;
using Resources;
using AccessFlags = Annotations.Attributes.AccessFlags;

namespace AnnotationMarks
{
	/// <summary>
	/// Wraps polygonXml rather than copying it, so every edit made through this class changes that
	/// record directly.
	/// </summary>
	internal class PolygonElement : Mark, ILineStyle
	{
		/// <summary>
		/// Raised by AddPoint with the appended point.
		/// </summary>
		private CallbackHandler changed;
		/// <summary>
		/// Raised by SetPoint with the index, the old point and the new point.
		/// </summary>
		private CallbackHandler refreshed;
		/// <summary>
		/// Raised by OnPositionChanged with the start index and the removed points.
		/// </summary>
		private ReferenceChangedHandler styleChanged;
		/// <summary>
		/// Only stored and returned through SetUserData and GetValueText; no other member here
		/// reads it.
		/// </summary>
		private SortDirection direction;

		/// <summary>
		/// Lock-free subscribe: combines the handler into the delegate read earlier, and
		/// CompareExchange publishes the result only if the field still holds that delegate.
		/// Otherwise the loop retries with the newer value, so concurrent adds and removes are not
		/// lost. The other Add and Remove methods below follow the same pattern.
		/// </summary>
		public void AddChanged(CallbackHandler value)
		{
			CallbackHandler handler2 = changed;
			CallbackHandler handler;
			do
			{
				handler = handler2;
				CallbackHandler value2 = (CallbackHandler)Delegate.Combine(handler, value);
				handler2 = System.Threading.Interlocked.CompareExchange(ref changed, value2, handler);
			}
			while (handler2 != handler);
		}

		/// <summary>
		/// Delegate.Remove drops the last matching occurrence of the handler; removing a handler
		/// that was never added leaves the list unchanged.
		/// </summary>
		public void RemoveChanged(CallbackHandler value)
		{
			CallbackHandler handler2 = changed;
			CallbackHandler handler;
			do
			{
				handler = handler2;
				CallbackHandler value2 = (CallbackHandler)Delegate.Remove(handler, value);
				handler2 = System.Threading.Interlocked.CompareExchange(ref changed, value2, handler);
			}
			while (handler2 != handler);
		}

		protected void OnChanged(PointEventArgs e)
		{
			if (changed != null)
			{
				changed(this, e);
			}
		}

		public void AddRefreshed(CallbackHandler value)
		{
			CallbackHandler handler2 = refreshed;
			CallbackHandler handler;
			do
			{
				handler = handler2;
				CallbackHandler value2 = (CallbackHandler)Delegate.Combine(handler, value);
				handler2 = System.Threading.Interlocked.CompareExchange(ref refreshed, value2, handler);
			}
			while (handler2 != handler);
		}

		public void RemoveRefreshed(CallbackHandler value)
		{
			CallbackHandler handler2 = refreshed;
			CallbackHandler handler;
			do
			{
				handler = handler2;
				CallbackHandler value2 = (CallbackHandler)Delegate.Remove(handler, value);
				handler2 = System.Threading.Interlocked.CompareExchange(ref refreshed, value2, handler);
			}
			while (handler2 != handler);
		}

		protected void OnRefreshed(PointEventArgs e)
		{
			if (refreshed != null)
			{
				refreshed(this, e);
			}
		}

		public void AddStyleChanged(ReferenceChangedHandler value)
		{
			ReferenceChangedHandler handler2 = styleChanged;
			ReferenceChangedHandler handler;
			do
			{
				handler = handler2;
				ReferenceChangedHandler value2 = (ReferenceChangedHandler)Delegate.Combine(handler, value);
				handler2 = System.Threading.Interlocked.CompareExchange(ref styleChanged, value2, handler);
			}
			while (handler2 != handler);
		}

		public void RemoveStyleChanged(ReferenceChangedHandler value)
		{
			ReferenceChangedHandler handler2 = styleChanged;
			ReferenceChangedHandler handler;
			do
			{
				handler = handler2;
				ReferenceChangedHandler value2 = (ReferenceChangedHandler)Delegate.Remove(handler, value);
				handler2 = System.Threading.Interlocked.CompareExchange(ref styleChanged, value2, handler);
			}
			while (handler2 != handler);
		}

		protected void OnStyleChanged(PayloadEventArgs e)
		{
			if (styleChanged != null)
			{
				styleChanged(this, e);
			}
		}

		public override bool IsVisible()
		{
			Validate(AccessFlags.ReadAccess());
			return polygonXml.Mark.Visible;
		}

		/// <summary>
		/// The old value is read before the write so the attribute-change event can report both
		/// values; an equal value raises nothing.
		/// </summary>
		public override void SetVisible(bool value)
		{
			Validate(AccessFlags.EditAccess());
			if (polygonXml.Mark.Visible != value)
			{
				bool value2 = IsVisible();
				polygonXml.Mark.Visible = value;
				if (polygonXml.Mark.InternalData is IFlagProperties cast)
				{
					cast.OnVisibleChanged = true;
				}
				OnAttributeChanged(ResourceStrings.EI(), (object)value2, (object)value);
			}
		}

		/// <summary>
		/// Mark.Type is stored as an int and cast back to ConversionCode here.
		/// </summary>
		public override ConversionCode GetKind()
		{
			Validate(AccessFlags.ReadAccess());
			return (ConversionCode)polygonXml.Mark.Type;
		}

		/// <summary>
		/// Starts with a zero-size rectangle at vertex 0 and joins each further vertex into it.
		/// Vertex 0 must exist, or the array index throws.
		/// </summary>
		public override ImGearRectangle GetBounds()
		{
			Validate(AccessFlags.ReadAccess());
			ImGearPoint point = GetPoint(0);
			ImGearRectangle rect = new ImGearRectangle(point.X, point.Y, 0, 0);
			for (int i = 1; i < Points().Count; i++)
			{
				rect.Join(GetPoint(i));
			}
			return rect;
		}

		public override DataFormat State()
		{
			Validate(AccessFlags.ReadAccess());
			return DataFormat.Default;
		}

		/// <summary>
		/// Copies the converted vertices into a new list on each call, so callers cannot change the
		/// stored points. Each call also converts the whole array again.
		/// </summary>
		public override System.Collections.ObjectModel.ReadOnlyCollection<ImGearPoint> Points()
		{
			Validate(AccessFlags.ReadAccess());
			return new System.Collections.ObjectModel.ReadOnlyCollection<ImGearPoint>(new System.Collections.Generic.List<ImGearPoint>(GetZOrder()));
		}

		public Collections2 GetFillRule()
		{
			Validate(AccessFlags.ReadAccess());
			return (Collections2)polygonXml.FillRule;
		}

		/// <summary>
		/// The rule is stored as an int, so the comparison and the write both use the int form.
		/// </summary>
		public void SetFillRule(Collections2 value)
		{
			Validate(AccessFlags.EditAccess());
			int num = (int)value;
			if (polygonXml.FillRule != num)
			{
				Collections2 fillRule = GetFillRule();
				polygonXml.FillRule = num;
				if (polygonXml.Mark.InternalData is IFlagProperties cast)
				{
					cast.OnFillRuleChanged = true;
				}
				OnAttributeChanged(ResourceStrings.Vz(), (object)fillRule, (object)value);
			}
		}

		public bool GetHighlighter()
		{
			Validate(AccessFlags.ReadAccess());
			return polygonXml.IsHighlighter;
		}

		public void SetHighlighter(bool value)
		{
			Validate(AccessFlags.EditAccess());
			if (polygonXml.IsHighlighter != value)
			{
				bool isHighlighter = GetHighlighter();
				polygonXml.IsHighlighter = value;
				OnAttributeChanged(ResourceStrings.VP(), (object)isHighlighter, (object)value);
			}
		}

		/// <summary>
		/// The index must lie within polygonXml.Points; otherwise array indexing throws.
		/// </summary>
		public ImGearPoint GetPoint(int index)
		{
			Validate(AccessFlags.ReadAccess());
			return ArtPageConverter.ToPoint(polygonXml.Points[index]);
		}

		/// <summary>
		/// Needs layout access and has no equality check, so it always sets the endpoints flag and
		/// raises refreshed, even when the point is unchanged.
		/// </summary>
		public void SetPoint(int index, ImGearPoint value)
		{
			Validate(AccessFlags.LayoutAccess());
			ImGearPoint pt = GetPoint(index);
			polygonXml.Points[index] = ArtPageConverter.ToPointXml(value);
			if (polygonXml.Mark.InternalData is IFlagProperties cast)
			{
				cast.OnEndpointsChanged = true;
			}
			OnRefreshed(new IndexedPointEventArgs(index, pt, value, this));
		}

		/// <summary>
		/// The array length comes from GetUserData, which is the stored point count.
		/// </summary>
		internal ImGearPoint[] GetZOrder()
		{
			Validate(AccessFlags.ReadAccess());
			ImGearPoint[] points = new ImGearPoint[GetUserData()];
			for (int i = 0; i < points.Length; i++)
			{
				points[i] = ArtPageConverter.CreatePoint(polygonXml.Points[i].X, polygonXml.Points[i].Y);
			}
			return points;
		}

		/// <summary>
		/// After the resize, Points().Count already counts the new slot, so Count - 1 addresses it:
		/// with 3 points the array grows to 4 and the value goes into index 3.
		/// </summary>
		public void AddPoint(ImGearPoint value)
		{
			Validate(AccessFlags.EditAccess());
			Array.Resize(ref polygonXml.Points, Points().Count + 1);
			polygonXml.Points[Points().Count - 1] = ArtPageConverter.ToPointXml(value);
			if (polygonXml.Mark.InternalData is IFlagProperties cast)
			{
				cast.OnEndpointsChanged = true;
			}
			OnChanged(new PointEventArgs(value, this));
		}

		/// <summary>
		/// Removes count vertices beginning at start by copying the prefix and the shifted suffix
		/// into a smaller array. For example, with 6 points, start 1 and count 2, the new array has
		/// 4 slots: index 0 is kept and old indices 3 to 5 move to 1 to 3. Throws through
		/// ImGearException when start + count exceeds the point count.
		/// </summary>
		public void OnPositionChanged(int start, int count)
		{
			Validate(AccessFlags.EditAccess());
			if (start + count > Points().Count)
			{
				ImGearException.ThrowError(ImGearErrorCodes.PARAMETER_HAS_INVALID_VALUE, ResourceStrings.Vm());
			}
			int resizedPointsCount = Points().Count - count;
			ImGearARTXMLpoint[] resizedPoints = new ImGearARTXMLpoint[resizedPointsCount];
			for (int index = 0; index < start; index++)
			{
				resizedPoints[index] = polygonXml.Points[index];
			}
			for (int index = start + count; index < polygonXml.Points.Length; index++)
			{
				resizedPoints[index - count] = polygonXml.Points[index];
			}
			// The removed points must be read from the old array before polygonXml.Points is
			// replaced below.
			ImGearPoint[] pointsForEvent = new ImGearPoint[count];
			for (int index = 0; index < count; index++)
			{
				pointsForEvent[index] = ArtPageConverter.ToPoint(polygonXml.Points[index + start]);
			}
			polygonXml.Points = resizedPoints;
			if (polygonXml.Mark.InternalData is IFlagProperties cast)
			{
				cast.OnEndpointsChanged = true;
			}
			OnStyleChanged(new PointArrayEventArgs(start, pointsForEvent, this));
		}

		internal int GetUserData()
		{
			Validate(AccessFlags.ReadAccess());
			return polygonXml.Points.Length;
		}

		public IImGearRGBQuad GetFillColor()
		{
			Validate(AccessFlags.ReadAccess());
			return ArtPageConverter.ToRgbQuad(polygonXml.FillColor);
		}

		/// <summary>
		/// The color is converted to its stored XML form before the comparison, so the old and new
		/// values are compared in the same representation.
		/// </summary>
		public void SetFillColor(IImGearRGBQuad value)
		{
			Validate(AccessFlags.EditAccess());
			ImGearARTXMLrgb fillColor = ArtPageConverter.ToRgbXml(value);
			if (polygonXml.FillColor != fillColor)
			{
				IImGearRGBQuad fillColorOld = GetFillColor();
				polygonXml.FillColor = fillColor;
				if (polygonXml.Mark.InternalData is IFlagProperties cast)
				{
					cast.OnFillChanged = true;
				}
				OnAttributeChanged(ResourceStrings.Vi(), (object)fillColorOld, (object)value);
			}
		}

		/// <summary>
		/// Builds a new wrapper on every call and subscribes both border handlers to it. The result
		/// is null when WrapLine yields null.
		/// </summary>
		public LineAnnotation GetBorder()
		{
			Validate(AccessFlags.ReadAccess());
			LineAnnotation result = ArtPageConverter.WrapLine(polygonXml.Border);
			if (result != null)
			{
				result.PropertyChanged += OnBorderPropertyChanged;
				result.AddChangeHandler(new GroupChangedHandler(OnBorderValueChanged));
			}
			return result;
		}

		/// <summary>
		/// A non-null value replaces the border only when its line differs from the stored one.
		/// Null clears an existing border. In both cases the old wrapper is captured before the
		/// write for the event.
		/// </summary>
		public void RemoveFlipped(LineAnnotation value)
		{
			Validate(AccessFlags.EditAccess());
			if (value != null)
			{
				if (polygonXml.Border != value.line)
				{
					LineAnnotation borderOld = GetBorder();
					polygonXml.Border = value.line;
					if (polygonXml.Mark.InternalData is IFlagProperties cast)
					{
						cast.OnBorderChanged = true;
					}
					OnAttributeChanged(ResourceStrings.Vp(), (object)borderOld, (object)value);
					return;
				}
			}
			else if (polygonXml.Border != null)
			{
				LineAnnotation borderOld = GetBorder();
				polygonXml.Border = null;
				if (polygonXml.Mark.InternalData is IFlagProperties cast2)
				{
					cast2.OnBorderChanged = true;
				}
				OnAttributeChanged(ResourceStrings.Vp(), (object)borderOld, (object)value);
			}
		}

		public int GetOpacity()
		{
			Validate(AccessFlags.ReadAccess());
			return polygonXml.Opacity;
		}

		public void SetOpacity(int value)
		{
			Validate(AccessFlags.EditAccess());
			if (polygonXml.Opacity != value)
			{
				int opacityOld = GetOpacity();
				polygonXml.Opacity = value;
				if (polygonXml.Mark.InternalData is IFlagProperties cast)
				{
					cast.OnOpacityChanged = true;
				}
				OnAttributeChanged(ResourceStrings.lZ(), (object)opacityOld, (object)value);
			}
		}

		internal SortDirection GetValueText()
		{
			return direction;
		}

		internal void SetUserData(SortDirection value)
		{
			direction = value;
		}

		/// <summary>
		/// Starts as a default record. The FileHeader constructor edits this default in place; the
		/// other constructors replace it.
		/// </summary>
		private ImGearARTPolygonXML polygonXml = ArtPageConverter.CreateDefaultPolygonXml();

		/// <summary>
		/// Keeps the given record by reference, so the caller's object and this mark share the same
		/// state.
		/// </summary>
		internal PolygonElement(ImGearARTPolygonXML polygon) : base(ConversionCode.Polygon)
		{
			polygonXml = polygon;
		}

		/// <summary>
		/// Writes the polygon into a file mark. Palette is set from the border color first and then
		/// overwritten by the fill color when one exists, so the fill color wins. Without a
		/// license, ValueA becomes 1 only when opacity is below 255; with a license, it holds the
		/// highlighter flag.
		/// </summary>
		internal override void FillData(FileHeader xmlMark)
		{
			xmlMark.Bounds = ArtPageConverter.ToRectangle(polygonXml.Bounds);
			if (GetBorder() != null)
			{
				xmlMark.Palette = new ImGearRGBQuad(GetBorder().Color);
				xmlMark.ValueC = GetBorder().Width;
				xmlMark.ValueD = (int)GetBorder().Style;
			}
			if (GetFillColor() != null)
			{
				xmlMark.Palette = new ImGearRGBQuad(GetFillColor());
			}
			if (!IsLicensed())
			{
				if (GetOpacity() < 255)
				{
					xmlMark.ValueA = 1;
				}
			}
			else
			{
				xmlMark.ValueA = GetHighlighter() ? 1 : 0;
			}
			// Vertices are saved relative to the top-left corner of bounds recomputed from the
			// points: with that corner at (100,200), the vertex (110,220) is saved as (10,20).
			PointArrayRecord internalDataForSave = new PointArrayRecord(polygonXml.Points.Length);
			ImGearRectangle polyBounds = GetBounds();
			for (int pointNumber = 0; pointNumber < Points().Count; pointNumber++)
			{
				internalDataForSave.Points[pointNumber] = GetPoint(pointNumber);
				internalDataForSave.Points[pointNumber].Offset(-polyBounds.Left, -polyBounds.Top);
			}
			xmlMark.AddEntry(ResourceStrings.Rb(), internalDataForSave);
		}

		/// <summary>
		/// Reads a file mark into the default record: bounds, two placeholder points, then fill or
		/// border depending on Kind. Calling SetFillColor, SetHighlighter, SetOpacity and SetPoint
		/// here raises their events during construction.
		/// </summary>
		internal PolygonElement(FileHeader xmlMark) : base(ConversionCode.Polygon)
		{
			polygonXml.Bounds = ArtPageConverter.ToRectXml(xmlMark.Bounds);
			polygonXml.Points = new ImGearARTXMLpoint[2];
			polygonXml.Points[0] = ArtPageConverter.CreatePointXml();
			polygonXml.Points[1] = ArtPageConverter.CreatePointXml();
			switch ((ConversionCode)xmlMark.Kind)
			{
				case ConversionCode.FillColor:
					SetFillColor(xmlMark.Palette);
					break;
				case ConversionCode.Border:
					polygonXml.Border = ArtPageConverter.CreateLineXmlWithStyle(xmlMark.ValueC, xmlMark.ValueD, xmlMark.Palette);
					break;
			}
			if (IsLicensed())
			{
				SetHighlighter(xmlMark.ValueA != 0);
			}
			else if (xmlMark.ValueA != 0)
			{
				// Without a license, a nonzero ValueA sets opacity to FileHeader.MaxEntries rather
				// than setting the highlighter flag.
				SetOpacity(FileHeader.MaxEntries);
			}
			// Each point record replaces all vertices, so the last such record wins. Adding the
			// bounds' corner undoes FillData's offset: (10,20) with the corner at (100,200)
			// becomes (110,220).
			foreach (NamedRecord mData in xmlMark.dns)
			{
				if (mData.Record is PointArrayRecord pointsForDraw)
				{
					// The array is sized before SetPoint runs, so every index SetPoint writes is
					// in range.
					polygonXml.Points = new ImGearARTXMLpoint[pointsForDraw.PointCount];
					ImGearRectangle bounds = xmlMark.Bounds;
					for (int pointNumber = 0; pointNumber < pointsForDraw.PointCount; pointNumber++)
					{
						ImGearPoint p = pointsForDraw.Points[pointNumber];
						p.Offset(bounds.Left, bounds.Top);
						SetPoint(pointNumber, p);
					}
				}
			}
		}

		/// <summary>
		/// points must hold at least one element, because the bounds start as a zero-size rectangle
		/// at points[0] and grow with each point.
		/// </summary>
		public PolygonElement(ImGearPoint[] points, IImGearRGBQuad fillColor) : base(ConversionCode.Polygon)
		{
			polygonXml = ArtPageConverter.CreateDefaultPolygonXml();
			polygonXml.Points = new ImGearARTXMLpoint[points.Length];
			ImGearRectangle bounds = new ImGearRectangle(points[0].X, points[0].Y, 0, 0);
			for (int index = 0; index < points.Length; index++)
			{
				polygonXml.Points[index] = ArtPageConverter.ToPointXml(points[index]);
				bounds.Join(points[index]);
			}
			polygonXml.Bounds = ArtPageConverter.ToRectXml(bounds);
			SetFillColor(fillColor);
		}

		/// <summary>
		/// Here fillColor becomes the border's color, and SetFillColor is not called, so the fill
		/// stays as in the default record.
		/// </summary>
		public PolygonElement(ImGearPoint[] points, IImGearRGBQuad fillColor, PaperSize borderType, int borderWidth) : base(ConversionCode.Polygon)
		{
			polygonXml = ArtPageConverter.CreateDefaultPolygonXml();
			polygonXml.Points = new ImGearARTXMLpoint[points.Length];
			ImGearRectangle bounds = new ImGearRectangle(points[0].X, points[0].Y, 0, 0);
			for (int index = 0; index < points.Length; index++)
			{
				polygonXml.Points[index] = ArtPageConverter.ToPointXml(points[index]);
				bounds.Join(points[index]);
			}
			polygonXml.Bounds = ArtPageConverter.ToRectXml(bounds);
			polygonXml.Border = ArtPageConverter.CreateLineXmlWithStyle(borderWidth, (int)borderType, fillColor);
		}

		/// <summary>
		/// SetFillColor and SetOpacity raise their attribute-change events from inside the
		/// constructor.
		/// </summary>
		public PolygonElement(ImGearPoint[] points, IImGearRGBQuad fillColor, IImGearRGBQuad borderColor, PaperSize borderType, int borderWidth, int opacity) : base(ConversionCode.Polygon)
		{
			polygonXml = ArtPageConverter.CreateDefaultPolygonXml();
			polygonXml.Points = new ImGearARTXMLpoint[points.Length];
			ImGearRectangle bounds = new ImGearRectangle(points[0].X, points[0].Y, 0, 0);
			for (int index = 0; index < points.Length; index++)
			{
				polygonXml.Points[index] = ArtPageConverter.ToPointXml(points[index]);
				bounds.Join(points[index]);
			}
			polygonXml.Bounds = ArtPageConverter.ToRectXml(bounds);
			SetFillColor(fillColor);
			polygonXml.Border = ArtPageConverter.CreateLineXmlWithStyle(borderWidth, (int)borderType, borderColor);
			SetOpacity(opacity);
		}

		/// <summary>
		/// Returns the live record, not a copy, so changes through it bypass Validate and raise no
		/// events.
		/// </summary>
		internal ImGearARTPolygonXML HasHistory()
		{
			return polygonXml;
		}

		internal override object GetValueObject()
		{
			return HasHistory();
		}

		/// <summary>
		/// Reacts only when the sender still wraps the current border, so wrappers of a replaced
		/// border stop affecting this mark.
		/// </summary>
		private void OnBorderPropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			if (((LineAnnotation)sender).line == polygonXml.Border)
			{
				if (polygonXml.Mark.InternalData is IFlagProperties cast)
				{
					cast.OnBorderChanged = true;
				}
				RaisePropertyChanged(ResourceStrings.Vp());
			}
		}

		/// <summary>
		/// The attribute name is built by appending the border's property name to a fixed prefix.
		/// </summary>
		private void OnBorderValueChanged(object sender, PropertyChangeArgs e)
		{
			if (((LineAnnotation)sender).line == polygonXml.Border)
			{
				if (polygonXml.Mark.InternalData is IFlagProperties cast)
				{
					cast.OnBorderChanged = true;
				}
				OnAttributeChanged(ResourceStrings.VQ() + e.PropertyName, e.Key, e.Value);
			}
		}

		/// <summary>
		/// Writes the type directly, without Validate or any event.
		/// </summary>
		internal override void SetKind(ConversionCode value)
		{
			polygonXml.Mark.Type = (int)value;
		}

		/// <summary>
		/// Stores bounds recomputed from the current points before copying the base text into
		/// Mark.UserData and saving it.
		/// </summary>
		internal override void Reset()
		{
			if (polygonXml != null)
			{
				polygonXml.Bounds = ArtPageConverter.ToRectXml(GetBounds());
			}
			if (polygonXml != null)
			{
				if (polygonXml.Mark != null)
				{
					polygonXml.Mark.UserData = base.GetValueText();
					SaveUserData(polygonXml.Mark);
				}
			}
		}

		/// <summary>
		/// Clears dit first, then restores state only when UserData exists and is non-empty.
		/// </summary>
		internal override void ApplyState(ViewerEventHolder err)
		{
			dit = null;
			if (polygonXml != null)
			{
				if (polygonXml.Mark != null)
				{
					if (polygonXml.Mark.UserData != null)
					{
						if (polygonXml.Mark.UserData.Length > 0)
						{
							SetValueFromText(polygonXml.Mark.UserData);
							LoadUserData(polygonXml.Mark);
						}
					}
				}
			}
		}

		/// <summary>
		/// Shifts the stored bounds and every vertex in place by the same delta, so the saved
		/// bounds stay aligned with the points.
		/// </summary>
		public override void MoveTo(int nDeltaCol, int nDeltaRow)
		{
			Validate(AccessFlags.StyleAccess());
			polygonXml.Bounds.X = polygonXml.Bounds.X + nDeltaCol;
			polygonXml.Bounds.Y = polygonXml.Bounds.Y + nDeltaRow;
			foreach (ImGearARTXMLpoint point in polygonXml.Points)
			{
				point.X = point.X + nDeltaCol;
				point.Y = point.Y + nDeltaRow;
			}
			if (polygonXml.Mark.InternalData is IFlagProperties cast)
			{
				cast.OnEndpointsChanged = true;
			}
			RaisePropertyChanged(ResourceStrings.VO());
			base.OnPositionChanged(nDeltaCol, nDeltaRow);
		}

		/// <summary>
		/// Calls no Validate and leaves polygonXml.Bounds unchanged; Reset recomputes it from the
		/// points. Each vertex is converted, rotated about ptRefPoint, and written back.
		/// </summary>
		public override void Rotate(ImGearPoint ptRefPoint, ImGearRotationValues rotationValue)
		{
			for (int index = 0; index < polygonXml.Points.Length; index++)
			{
				ImGearPoint pt = Mark.RotatePoint(ptRefPoint, ArtPageConverter.ToPoint(polygonXml.Points[index]), rotationValue);
				polygonXml.Points[index] = ArtPageConverter.ToPointXml(pt);
			}
			if (polygonXml.Mark.InternalData is IFlagProperties cast)
			{
				cast.OnEndpointsChanged = true;
			}
			RaisePropertyChanged(ResourceStrings.VO());
			base.OnRotated(ptRefPoint, rotationValue);
		}

		/// <summary>
		/// Mirrors each vertex about ptRefPoint by the given mode; bounds are left for Reset to
		/// recompute.
		/// </summary>
		public override void Flip(ImGearPoint ptRefPoint, ImGearFlipModes flipMode)
		{
			for (int index = 0; index < polygonXml.Points.Length; index++)
			{
				ImGearPoint pt = Mark.FlipPoint(ptRefPoint, ArtPageConverter.ToPoint(polygonXml.Points[index]), flipMode);
				polygonXml.Points[index] = ArtPageConverter.ToPointXml(pt);
			}
			if (polygonXml.Mark.InternalData is IFlagProperties cast)
			{
				cast.OnEndpointsChanged = true;
			}
			RaisePropertyChanged(ResourceStrings.VO());
			base.OnFlipped(ptRefPoint, flipMode);
		}

		/// <summary>
		/// The flag from TryUndo decides whether TryRedo runs after scaling, bracketing the
		/// SetPoint calls, each of which raises refreshed. The border width is scaled through a new
		/// wrapper, which triggers the border handlers.
		/// </summary>
		public override void Scale(double dHorizontalScaleFactor, double dVerticalScaleFactor)
		{
			bool pointLocked = TryUndo();
			for (int index = 0; index < polygonXml.Points.Length; index++)
			{
				SetPoint(index, Mark.ScalePoint(ArtPageConverter.ToPoint(polygonXml.Points[index]), dHorizontalScaleFactor, dVerticalScaleFactor));
			}
			if (polygonXml.Border != null)
			{
				GetBorder().Width = Mark.ScaleLength((float)polygonXml.Border.Width, dHorizontalScaleFactor, dVerticalScaleFactor);
			}
			if (pointLocked)
			{
				TryRedo();
			}
			base.OnScaled(dHorizontalScaleFactor, dVerticalScaleFactor);
		}
	}
}
