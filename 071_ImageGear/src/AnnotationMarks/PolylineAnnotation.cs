/*
 * Wraps a PolygonElement held in core and exposes its point list, value, visibility, border
 * colour, the border's A value and filled state behind access checks. Point edits raise their own
 * events: AddPoint raises Moving, and SetPoint raises Modified with the index and the old and new
 * points. Removing a range raises Transforming with the points that were there. Attribute setters
 * compare with core, skip unchanged values and raise OnAttributeChanged. Transforms are applied by
 * core and then reported through the base notifications.
 */
namespace AnnotationMarks;
using System.Collections.ObjectModel;
using ImageGear.Core;
using Annotations;
using Annotations.Attributes;
using AnnotationCollections;
using AnnotationModels;
using HistoryActions;
using Palettes;
using Resources;
using AccessFlags = Annotations.Attributes.AccessFlags;
internal class PolylineAnnotation : Mark
{
		public event CallbackHandler Moving;
		public event CallbackHandler Modified;
		public event ReferenceChangedHandler Transforming;
		internal PolygonElement core;

		/// <summary>
		/// Each of these raisers does nothing when no handler is attached to its event.
		/// </summary>
		protected void OnMoving(PointEventArgs e)
		{
			if (Moving != null)
			{
				Moving(this, e);
			}
		}

		protected void OnModified(PointEventArgs e)
		{
			if (Modified != null)
			{
				Modified(this, e);
			}
		}

		protected void OnTransforming(PayloadEventArgs e)
		{
			if (Transforming != null)
			{
				Transforming(this, e);
			}
		}

		#region Mark Members

		public override DataFormat State()
		{
			Validate(AccessFlags.ReadAccess());
			return core.State();
		}

		public override ReadOnlyCollection<ImGearPoint> Points()
		{
			Validate(AccessFlags.ReadAccess());
			return core.Points();
		}

		public override object GetValue()
		{
			Validate(AccessFlags.ReadAccess());
			return core.GetValue();
		}

		public override void SetValue(object value)
		{
			Validate(AccessFlags.EditAccess());
			if (core.GetValue() == value)
			{
				return;
			}
			object a = GetValue();
			((Mark)core).SetValue(value);
			this.OnAttributeChanged(ResourceStrings.rv(), a, value);
		}

		public override bool IsVisible()
		{
			Validate(AccessFlags.ReadAccess());
			return core.IsVisible();
		}

		public override void SetVisible(bool value)
		{
			Validate(AccessFlags.EditAccess());
			if (core.IsVisible() == value)
			{
				return;
			}
			bool a = core.IsVisible();
			core.SetVisible(value);
			this.OnAttributeChanged(ResourceStrings.EI(), a, value);
		}

		public override ConversionCode GetKind()
		{
			Validate(AccessFlags.ReadAccess());
			return ConversionCode.G;
		}

		public override ImGearRectangle GetBounds()
		{
			Validate(AccessFlags.ReadAccess());
			return core.GetBounds();
		}

		public ImGearPoint SetZOrder(int index)
		{
			Validate(AccessFlags.ReadAccess());
			// Returns core's point at index and needs read access only.
			return core.GetPoint(index);
		}

		public void SetPoint(int index, ImGearPoint point)
		{
			Validate(AccessFlags.LayoutAccess());
			ImGearPoint oldPoint = core.GetPoint(index);
			core.SetPoint(index, point);
			// The old point is read before core.SetPoint so that the Modified event can carry both
			// the old and the new point.
			this.OnModified(new IndexedPointEventArgs(index, oldPoint, point, this));
		}

		internal ImGearPoint[] GetZOrder()
		{
			Validate(AccessFlags.ReadAccess());
			return core.GetZOrder();
		}

		public void AddPoint(ImGearPoint point)
		{
			Validate(AccessFlags.EditAccess());
			core.AddPoint(point);
			this.OnMoving(new PointEventArgs(point, this));
		}

		public void OnPositionChanged(int start, int count)
		{
			Validate(AccessFlags.EditAccess());
			// The points are copied before core.OnPositionChanged runs, so the Transforming event
			// holds them as they were. For example, start 2 and count 3 copy indices 2, 3 and 4. A
			// count of 0 gives an empty array, and core is still called.
			ImGearPoint[] removedPoints = new ImGearPoint[count];
			for (int a = 0; a < count; a++)
			{
				removedPoints[a] = core.GetPoint(a + start);
			}
			core.OnPositionChanged(start, count);
			this.OnTransforming(new PointArrayEventArgs(start, removedPoints, this));
		}

		internal int GetUserData()
		{
			Validate(AccessFlags.ReadAccess());
			return core.GetUserData();
		}

		public IImGearRGBQuad GetValueText()
		{
			Validate(AccessFlags.ReadAccess());
			return core.GetBorder().B();
		}

		public void SetFillColor(IImGearRGBQuad color)
		{
			Validate(AccessFlags.EditAccess());
			if (core.GetBorder().B() != color)
			{
				IImGearRGBQuad oldColor = core.GetBorder().B();
				core.GetBorder().A(color);
				this.OnAttributeChanged(ResourceStrings.VS(), oldColor, color);
			}
		}

		public int HasHistory()
		{
			Validate(AccessFlags.ReadAccess());
			return core.GetBorder().A();
		}

		public void SetOpacity(int value)
		{
			Validate(AccessFlags.EditAccess());
			if (core.GetBorder().A() != value)
			{
				int oldValue = core.GetBorder().A();
				core.GetBorder().A(value);
				this.OnAttributeChanged(ResourceStrings.Vs(), oldValue, value);
			}
		}

		public bool HasFuture()
		{
			Validate(AccessFlags.ReadAccess());
			// Unlicensed marks are filled when opacity is below 255, and licensed marks use the
			// highlighter flag. In the unlicensed case SetFilled writes FileHeader.MaxEntries for
			// true and 255 for false, so a later read returns the value just set.
			if (!this.IsLicensed())
			{
				return core.GetOpacity() < 255;
			}
			return core.GetHighlighter();
		}

		public void SetFilled(bool value)
		{
			Validate(AccessFlags.EditAccess());
			if (!this.IsLicensed())
			{
				int num = value ? FileHeader.MaxEntries : 255;
				if (core.GetOpacity() != num)
				{
					bool a = core.GetOpacity() < 255;
					core.SetOpacity(num);
					this.OnAttributeChanged(ResourceStrings.Vf(), a, value);
					return;
				}
			}
			else if (core.GetHighlighter() != value)
			{
				bool a = core.GetHighlighter();
				core.SetHighlighter(value);
				this.OnAttributeChanged(ResourceStrings.Vf(), a, value);
			}
		}
		#endregion

		#region Constructors

		internal PolylineAnnotation(FileHeader header)
		{
			core = new PolygonElement(header);
		}

		internal override void FillData(FileHeader header)
		{
			core.FillData(header);
		}

		public PolylineAnnotation(ImGearPoint[] points, IImGearRGBQuad lineColor)
		{
			core = new PolygonElement(points, lineColor, PaperSize.A, 1);
		}

		public PolylineAnnotation(ImGearPoint[] points, ImGearRGBQuad lineColor, int opacity, bool antialiased)
		{
			core = new PolygonElement(points, lineColor, PaperSize.A, opacity);
			// core's opacity is then set by the antialiased and licensing rule:
			// FileHeader.MaxEntries only when antialiased and unlicensed, otherwise 255. Licensed
			// marks also get the highlighter flag set.
			core.SetOpacity(antialiased && !this.IsLicensed() ? FileHeader.MaxEntries : 255);
			if (this.IsLicensed())
			{
				core.SetHighlighter(true);
			}
		}
		#endregion

		#region Misc

		internal override object GetValueObject()
		{
			return core.GetValueObject();
		}

		internal override void SetKind(ConversionCode kind)
		{
		}

		public override void MoveTo(int dx, int dy)
		{
			Validate(AccessFlags.StyleAccess());
			core.MoveTo(dx, dy);
			this.RaisePropertyChanged(ResourceStrings.VO());
			// base. is needed because this class declares its own public OnPositionChanged(int,
			// int), which copies and removes a point range. Unqualified, the call would run that
			// method instead of the base position notification.
			base.OnPositionChanged(dx, dy);
		}

		public override void Rotate(ImGearPoint center, ImGearRotationValues rotationCode)
		{
			core.Rotate(center, rotationCode);
			base.OnRotated(center, rotationCode);
		}

		public override void Flip(ImGearPoint center, ImGearFlipModes flipType)
		{
			core.Flip(center, flipType);
			base.OnFlipped(center, flipType);
		}

		public override void Scale(double ratioX, double ratioY)
		{
			// Each point is scaled and written through SetPoint, so one Modified event is raised
			// per point. The border's A value is rescaled when a border exists. The flag from
			// TryUndo decides whether TryRedo follows.
			bool flag = this.TryUndo();
			for (int i = 0; i < core.Points().Count; i++)
			{
				this.SetPoint(i, Mark.ScalePoint(core.GetPoint(i), ratioX, ratioY));
			}
			if (core.GetBorder() != null)
			{
				this.SetOpacity(Mark.ScaleLength(core.GetBorder().A(), ratioX, ratioY));
			}
			if (flag)
			{
				this.TryRedo();
			}
			base.OnScaled(ratioX, ratioY);
		}

		#endregion

		#region Misc
		internal override void Reset()
		{
			core.Reset();
		}

		internal override void ApplyState(ViewerEventHolder holder)
		{
			core.ApplyState(holder);
		}
		#endregion
}
