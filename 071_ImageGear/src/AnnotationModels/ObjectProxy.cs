/*
 * Wraps a LineMark and presents it as an annotation of its own kind, ConversionCode.i. Most
 * accessors check an access level with Validate and forward to the inner mark. Setters compare
 * against the current inner value and raise OnAttributeChanged with the old and new values only
 * when something changed. The FileHeader constructor, which ObjectImageCodec.InsertObject uses for
 * this kind, builds the inner mark from the header, and FillData swaps the inner kind during
 * serialisation so the written header carries the proxy's kind. Whether IsLicensed holds changes
 * how the filled flag is stored and read.
 */
using System;
using System.Collections.ObjectModel;
using ImageGear.Core;
using Annotations;
using Annotations.Attributes;
using AnnotationMarks;
using HistoryActions;
using Palettes;
using Resources;

namespace AnnotationModels
{
	internal class ObjectProxy : Mark
	{
		/// <summary>
		/// The proxy keeps no copies of the mark's values; getters forward to this object.
		/// </summary>
		internal LineMark inner;

		public override DataFormat State()
		{
			this.Validate(AccessFlags.ReadAccess());
			return this.inner.State();
		}

		public override ReadOnlyCollection<ImGearPoint> Points()
		{
			this.Validate(AccessFlags.ReadAccess());
			return this.inner.Points();
		}

		public override object GetValue()
		{
			this.Validate(AccessFlags.ReadAccess());
			return this.inner.GetValue();
		}

		public override void SetValue(object value)
		{
			this.Validate(AccessFlags.EditAccess());

			// The comparison is by reference on object, so an equal but distinct boxed value still
			// counts as a change.
			if (this.inner.GetValue() != value)
			{
				object oldValue = this.GetValue();
				Mark mark = this.inner;
				mark.SetValue(value);

				this.OnAttributeChanged(ResourceStrings.rv(), oldValue, value);
			}
		}

		public override bool IsVisible()
		{
			this.Validate(AccessFlags.ReadAccess());
			return this.inner.IsVisible();
		}

		public override void SetVisible(bool value)
		{
			this.Validate(AccessFlags.EditAccess());
			if (this.inner.IsVisible() != value)
			{
				bool oldValue = this.inner.IsVisible();
				this.inner.SetVisible(value);
				this.OnAttributeChanged(ResourceStrings.EI(), oldValue, value);
			}
		}

		public override ConversionCode GetKind()
		{
			this.Validate(AccessFlags.ReadAccess());

			return ConversionCode.i;
		}

		public override ImGearRectangle GetBounds()
		{
			this.Validate(AccessFlags.ReadAccess());
			return this.inner.GetBounds();
		}

		public ImGearPoint GetZOrder()
		{
			this.Validate(AccessFlags.ReadAccess());
			return this.inner.G();
		}

		public void SetOrigin(ImGearPoint value)
		{
			this.Validate(AccessFlags.LayoutAccess());
			// Points are compared by coordinates, so setting the same position raises no
			// notification.
			if (this.inner.G().X != value.X || this.inner.G().Y != value.Y)
			{
				ImGearPoint oldValue = this.inner.G();
				this.inner.A(value);

				this.OnAttributeChanged(ResourceStrings.qI(), oldValue, value);
			}
		}

		public ImGearPoint GetUserData()
		{
			this.Validate(AccessFlags.ReadAccess());
			return this.inner.g();
		}

		public void SetAnchor(ImGearPoint value)
		{
			this.Validate(AccessFlags.LayoutAccess());
			if (this.inner.g().X != value.X || this.inner.g().Y != value.Y)
			{
				ImGearPoint oldValue = this.inner.g();
				this.inner.a(value);

				this.OnAttributeChanged(ResourceStrings.qi(), oldValue, value);
			}
		}

		public IImGearRGBQuad GetValueText()
		{
			this.Validate(AccessFlags.ReadAccess());
			return this.inner.H();
		}

		public void SetColor(IImGearRGBQuad value)
		{
			this.Validate(AccessFlags.EditAccess());
			// On a change, the new colour is handed to the inner mark twice, through B and b,
			// before a single notification is raised.
			if (this.inner.H() != value)
			{
				IImGearRGBQuad oldValue = this.inner.H();
				this.inner.B(value);
				this.inner.b(value);

				this.OnAttributeChanged(ResourceStrings.IJ(), oldValue, value);
			}
		}

		public int HasHistory()
		{
			this.Validate(AccessFlags.ReadAccess());
			return this.inner.h();
		}

		public void SetZOrder(int value)
		{
			this.Validate(AccessFlags.EditAccess());
			if (this.inner.h() != value)
			{
				int oldValue = this.inner.h();
				this.inner.C(value);

				this.OnAttributeChanged(ResourceStrings.Ep(), oldValue, value);
			}
		}

		public bool HasFuture()
		{
			this.Validate(AccessFlags.ReadAccess());

			// Without a license, the flag comes from a number compared against 255. SetFilled
			// writes 255 for false and FileHeader.MaxEntries for true, so the two must stay in
			// step. Licensed instances use inner.N() instead.
			if (!this.IsLicensed())
			{
				return this.inner.J() < 255;
			}

			return this.inner.N();
		}

		public void SetFilled(bool value)
		{
			this.Validate(AccessFlags.EditAccess());

			// On the unlicensed path the notification reports old and new values as booleans, even
			// though a number is what gets written; the licensed path below passes the boolean
			// itself.
			if (!this.IsLicensed())
			{
				int alpha = value ? AnnotationCollections.FileHeader.MaxEntries : 255;
				if (this.inner.J() != alpha)
				{
					bool oldValue = this.inner.J() < 255;
					this.inner.c(alpha);

					this.OnAttributeChanged(ResourceStrings.Vf(), oldValue, value);
				}

				return;
			}

			if (this.inner.N() != value)
			{
				bool oldFilled = this.inner.N();
				this.inner.a(value);

				this.OnAttributeChanged(ResourceStrings.Vf(), oldFilled, value);
			}
		}

		public Threshold TryUndo()
		{
			this.Validate(AccessFlags.ReadAccess());
			return this.inner.j();
		}

		public void SetFillMode(Threshold value)
		{
			this.Validate(AccessFlags.EditAccess());
			if (this.inner.j() != value)
			{
				Threshold oldValue = this.inner.j();
				this.inner.A(value);

				this.OnAttributeChanged(ResourceStrings.VG(), oldValue, value);
			}
		}

		public int TryRedo()
		{
			this.Validate(AccessFlags.ReadAccess());
			return this.inner.K();
		}

		public void SetOpacity(int value)
		{
			this.Validate(AccessFlags.EditAccess());
			if (this.inner.K() != value)
			{
				int oldValue = this.inner.K();
				this.inner.D(value);

				this.OnAttributeChanged(ResourceStrings.Vg(), oldValue, value);
			}
		}

		public int GetContext()
		{
			this.Validate(AccessFlags.ReadAccess());
			return this.inner.k();
		}

		public void SetBorderWidth(int value)
		{
			this.Validate(AccessFlags.EditAccess());
			if (this.inner.k() != value)
			{
				int oldValue = this.inner.k();
				this.inner.d(value);

				this.OnAttributeChanged(ResourceStrings.VH(), oldValue, value);
			}
		}

		internal ObjectProxy(AnnotationCollections.FileHeader header)
		{
			// The inner mark is built from the header and first given a default Threshold. The
			// loop then finds the first PointSetRecord among the header's entries and, if its
			// FirstValue is a defined Threshold, passes that value instead.
			this.inner = new LineMark(header);

			this.inner.A(Threshold.A);

			bool found = false;
			foreach (object o in header.dns)
			{
				PointSetRecord record = ((AnnotationCollections.NamedRecord)o).Record as PointSetRecord;
				if (null == record)
				{
					continue;;
				}

				// An undefined value ends the search at once, so later PointSetRecords are not
				// tried and found stays false.
				if (!System.Enum.IsDefined(typeof(Threshold), record.FirstValue))
				{
					break;
				}

				this.inner.A((Threshold)record.FirstValue);
				found = true;
				break;
			}

			// A licensed instance without a valid stored Threshold gets another default, and every
			// licensed instance gets the default role.
			if (this.IsLicensed())
			{
				if (!found)
				{
					this.inner.A(Threshold.a);
				}

				this.inner.a(AnnotationCollections.Role.RoleDefault);
			}
		}

		internal override void FillData(AnnotationCollections.FileHeader header)
		{
			// The inner kind is swapped to the proxy's kind only while the header is written, then
			// restored. The file therefore records the proxy kind, and InsertObject rebuilds an
			// ObjectProxy on load.
			ConversionCode kind = this.inner.GetKind();

			((Mark)this.inner).SetKind(this.GetKind());

			this.inner.FillData(header);

			((Mark)this.inner).SetKind(kind);
		}

		public ObjectProxy(ImGearPoint start, ImGearPoint end, IImGearRGBQuad color)
		: base()
		{
			this.inner = new LineMark(start, end, color);

			this.inner.A(Threshold.A);

			if (this.IsLicensed())
			{
				this.inner.a(AnnotationCollections.Role.RoleDefault);
			}
		}

		public ObjectProxy(ImGearPoint start, ImGearPoint end, IImGearRGBQuad color, int lineWidth, bool filled)
		: base()
		{
			// When unlicensed, a filled proxy is encoded in the number given to the new LineMark:
			// FileHeader.MaxEntries when filled, 255 otherwise. Licensed instances always pass 255
			// and set the flag separately.
			int alpha = (filled && !this.IsLicensed()) ? AnnotationCollections.FileHeader.MaxEntries : 255;
			this.inner = new LineMark(start, end, color, PaperSize.A, lineWidth, alpha);

			this.inner.A(Threshold.A);

			if (this.IsLicensed())
			{
				this.inner.a(filled);

				this.inner.a(AnnotationCollections.Role.RoleDefault);
			}
		}

		public ObjectProxy(ImGearPoint start, ImGearPoint end, IImGearRGBQuad color, int lineWidth, bool filled, Threshold fillMode, int firstValue, int secondValue)
		: base()
		{
			int alpha = (filled && !this.IsLicensed()) ? AnnotationCollections.FileHeader.MaxEntries : 255;
			// Unlike the shorter constructors, this one takes the Threshold from fillMode instead
			// of applying a fixed default afterwards.
			this.inner = new LineMark(start, end, color, PaperSize.A, lineWidth, alpha, color, fillMode, firstValue, secondValue, Threshold.C, 0, 0);

			if (this.IsLicensed())
			{
				this.inner.a(filled);

				this.inner.a(AnnotationCollections.Role.RoleDefault);
			}
		}

		internal override object GetValueObject()
		{
			return this.inner.GetValueObject();
		}

		internal override void SetKind(ConversionCode kind)
		{
		}

		public override void MoveTo(int dx, int dy)
		{
			this.Validate(AccessFlags.StyleAccess());

			// The inner mark is moved even for a zero offset; only the notifications are skipped
			// in that case.
			this.inner.MoveTo(dx, dy);

			//如果坐标不变则无需通知用户。
			if (0 != dx || 0 != dy)
			{
				this.RaisePropertyChanged(ResourceStrings.qI());
				this.RaisePropertyChanged(ResourceStrings.qi());

				this.OnPositionChanged(dx, dy);
			}
		}

		public override void Rotate(ImGearPoint center, ImGearRotationValues rotation)
		{
			this.inner.Rotate(center, rotation);

			this.OnRotated(center, rotation);
		}

		public override void Flip(ImGearPoint center, ImGearFlipModes mode)
		{
			this.inner.Flip(center, mode);

			this.OnFlipped(center, mode);
		}

		public override void Scale(double scaleX, double scaleY)
		{
			// Scaling goes through the public setters, so each changed property raises its own
			// notification before OnScaled. The result of base.TryUndo decides whether
			// base.TryRedo is called afterwards.
			bool undone = base.TryUndo();

			this.SetOrigin(Mark.ScalePoint(this.inner.G(), scaleX, scaleY));
			this.SetAnchor(Mark.ScalePoint(this.inner.g(), scaleX, scaleY));
			this.SetBorderWidth(Mark.ScaleLength((float)this.inner.k(), scaleX, scaleY));
			this.SetZOrder(Mark.ScaleLength((float)this.inner.h(), scaleX, scaleY));

			if (undone)
			{
				base.TryRedo();
			}

			this.OnScaled(scaleX, scaleY);
		}

		internal override void Reset()
		{
			this.inner.Reset();
		}

		internal override void ApplyState(AnnotationCollections.ViewerEventHolder state)
		{
			this.inner.ApplyState(state);
		}
	}
}
