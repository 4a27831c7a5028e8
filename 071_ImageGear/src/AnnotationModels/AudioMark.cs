/*
 * Models an audio annotation whose state lives in one ImGearARTAudioXML object: its bounds
 * rectangle, visibility, kind and a file name. Each public getter first checks read access through
 * Validate. Each setter checks a stricter flag, compares with the stored value, writes it, and
 * reports the old and new values through OnAttributeChanged. MoveTo, Rotate, Flip and Scale
 * compute a new rectangle and push it back through those same setters, so each changed edge is
 * reported separately. FillData and the FileHeader constructor carry the bounds and file name to
 * and from a header, while Reset and ApplyState save and restore the base's user data through the
 * Mark element.
 */
using AnnotationCollections;
using Annotations;
using Annotations.Attributes;
using HistoryActions;
using ImageGear.ART.XML;
using ImageGear.Core;
using Palettes;
using Resources;
using AccessFlags = Annotations.Attributes.AccessFlags;

namespace AnnotationModels
{
	internal class AudioMark : Mark
	{
		/// <summary>
		/// This initializer runs before every constructor body. The data constructor then replaces
		/// the object, while the other two constructors fill it in.
		/// </summary>
		private ImGearARTAudioXML audioData = ArtPageConverter.CreateAudioXml();

		[System.Runtime.CompilerServices.SpecialName]
		public override DataFormat State()
		{
			this.Validate(AccessFlags.ReadAccess());
			return DataFormat.A;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public int GetZOrder()
		{
			this.Validate(AccessFlags.ReadAccess());
			// Reads the left edge, Bounds.X. GetUserData, GetValueText and HasHistory below
			// likewise return Y, Width and Height.
			return audioData.Bounds.X;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public void SetZOrder(int value)
		{
			// Position setters need StyleAccess, the Width and Height setters need LayoutAccess,
			// and the visibility and file name setters need EditAccess.
			this.Validate(AccessFlags.StyleAccess());
			// Writing an equal value does nothing and raises no attribute change. The old value is
			// read before the write so that the event carries both values.
			if (audioData.Bounds.X != value)
			{
				int oldValue = GetZOrder();
				audioData.Bounds.X = value;
				this.OnAttributeChanged(ResourceStrings.Re(), oldValue, value);
			}
		}

		[System.Runtime.CompilerServices.SpecialName]
		public int GetUserData()
		{
			this.Validate(AccessFlags.ReadAccess());
			return audioData.Bounds.Y;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public void SetTop(int value)
		{
			this.Validate(AccessFlags.StyleAccess());
			if (audioData.Bounds.Y != value)
			{
				int oldValue = GetUserData();
				audioData.Bounds.Y = value;
				this.OnAttributeChanged(ResourceStrings.DV(), oldValue, value);
			}
		}

		[System.Runtime.CompilerServices.SpecialName]
		public int GetValueText()
		{
			this.Validate(AccessFlags.ReadAccess());
			return audioData.Bounds.Width;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public void SetWidth(int value)
		{
			this.Validate(AccessFlags.LayoutAccess());
			if (audioData.Bounds.Width != value)
			{
				int oldValue = GetValueText();
				audioData.Bounds.Width = value;
				this.OnAttributeChanged(ResourceStrings.Ep(), oldValue, value);
			}
		}

		[System.Runtime.CompilerServices.SpecialName]
		public int HasHistory()
		{
			this.Validate(AccessFlags.ReadAccess());
			return audioData.Bounds.Height;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public void SetHeight(int value)
		{
			this.Validate(AccessFlags.LayoutAccess());
			if (audioData.Bounds.Height != value)
			{
				int oldValue = HasHistory();
				audioData.Bounds.Height = value;
				this.OnAttributeChanged(ResourceStrings.EQ(), oldValue, value);
			}
		}

		[System.Runtime.CompilerServices.SpecialName]
		public override bool IsVisible()
		{
			this.Validate(AccessFlags.ReadAccess());
			return audioData.Mark.Visible;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public override void SetVisible(bool value)
		{
			this.Validate(AccessFlags.EditAccess());
			if (audioData.Mark.Visible != value)
			{
				bool oldValue = IsVisible();
				audioData.Mark.Visible = value;
				this.OnAttributeChanged(ResourceStrings.EI(), oldValue, value);
			}
		}

		[System.Runtime.CompilerServices.SpecialName]
		public override ConversionCode GetKind()
		{
			this.Validate(AccessFlags.ReadAccess());
			return (ConversionCode)audioData.Mark.Type;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public override ImGearRectangle GetBounds()
		{
			this.Validate(AccessFlags.ReadAccess());
			// Each of the four getters validates read access again. The rectangle is built from
			// the stored X, Y, Width and Height in that order.
			return new ImGearRectangle(GetZOrder(), GetUserData(), GetValueText(), HasHistory());
		}

		[System.Runtime.CompilerServices.SpecialName]
		public string HasFuture()
		{
			this.Validate(AccessFlags.ReadAccess());
			return audioData.FileName;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public void RaisePropertyChanged(string value)
		{
			this.Validate(AccessFlags.EditAccess());
			if (audioData.FileName != value)
			{
				string oldValue = HasFuture();
				audioData.FileName = value;
				this.OnAttributeChanged(ResourceStrings.Vh(), oldValue, value);
			}
		}

		internal AudioMark(ImGearARTAudioXML data)
			: base(ConversionCode.H)
		{
			audioData = data;
		}

		internal override void FillData(FileHeader header)
		{
			header.Bounds = ArtPageConverter.ToRectangle(audioData.Bounds);
			BytesRecord record = new BytesRecord();
			// The file name goes into a BytesRecord under the ResourceStrings.VI() key. The
			// FileHeader constructor reads it back from any BytesRecord entry.
			record.Text = HasFuture();
			header.AddEntry(ResourceStrings.VI(), record);
		}

		internal AudioMark(FileHeader header)
			: base(ConversionCode.H)
		{
			// Bounds are written straight into the XML and raise no attribute change, whereas the
			// file name below goes through its setter.
			audioData.Bounds = ArtPageConverter.ToRectXml(header.Bounds);

			// Every BytesRecord entry is applied in turn, so with several the last one wins. With
			// none, FileName keeps the value from CreateAudioXml.
			foreach (NamedRecord entry in header.dns)
			{
				if (entry.Record is BytesRecord)
				{
					BytesRecord record = (BytesRecord)entry.Record;
					this.RaisePropertyChanged(record.Text);
				}
			}
		}

		public AudioMark(IImGearRectangle bounds, string fileName)
			: base(ConversionCode.H)
		{
			audioData.Bounds = ArtPageConverter.ToRectXml(bounds);
			audioData.FileName = fileName;
		}

		internal ImGearARTAudioXML TryUndo()
		{
			return audioData;
		}

		internal override object GetValueObject()
		{
			return TryUndo();
		}

		internal override void SetKind(ConversionCode kind)
		{
			audioData.Mark.Type = (int)kind;
		}

		public override void MoveTo(int dx, int dy)
		{
			this.Validate(AccessFlags.StyleAccess());
			// The HasHistory and HasFuture base calls enclose the two coordinate setters. Example:
			// at (10, 20), MoveTo(5, -3) calls SetZOrder(15) and SetTop(17), and with a dx of 0
			// the X setter raises nothing.
			base.HasHistory();
			SetZOrder(GetZOrder() + dx);
			SetTop(GetUserData() + dy);
			base.HasFuture();
			this.OnPositionChanged(dx, dy);
		}

		public override void Rotate(ImGearPoint center, ImGearRotationValues rotation)
		{
			// Rotate and Flip do no access check up front; access is checked inside each setter
			// they call.
			ImGearRectangle rect = ArtPageConverter.ToRectangle(audioData.Bounds);
			rect = Mark.RotateRectangle(center, rect, rotation);
			base.HasHistory();
			SetZOrder(rect.Left);
			SetTop(rect.Top);
			SetWidth(rect.Width);
			SetHeight(rect.Height);
			base.HasFuture();
			this.OnRotated(center, rotation);
		}

		public override void Flip(ImGearPoint center, ImGearFlipModes flip)
		{
			ImGearRectangle rect = ArtPageConverter.ToRectangle(audioData.Bounds);
			rect = Mark.FlipRectangle(center, rect, flip);
			base.HasHistory();
			SetZOrder(rect.Left);
			SetTop(rect.Top);
			SetWidth(rect.Width);
			SetHeight(rect.Height);
			base.HasFuture();
			this.OnFlipped(center, flip);
		}

		public override void Scale(double scaleX, double scaleY)
		{
			// The flag from base.TryUndo is captured before the bounds change, and base.TryRedo
			// runs afterwards only when that flag was true.
			bool isSelected = base.TryUndo();
			ImGearRectangle rect = ArtPageConverter.ToRectangle(audioData.Bounds);
			rect = Mark.ScaleRectangle(rect, scaleX, scaleY);
			SetZOrder(rect.Left);
			SetTop(rect.Top);
			SetWidth(rect.Width);
			SetHeight(rect.Height);

			if (isSelected)
			{
				base.TryRedo();
			}

			this.OnScaled(scaleX, scaleY);
		}

		internal override void Reset()
		{
			if (audioData != null && audioData.Mark != null)
			{
				// Pairs with ApplyState: the base's text from GetValueText is stored in
				// Mark.UserData and then handed to SaveUserData.
				audioData.Mark.UserData = base.GetValueText();
				this.SaveUserData(audioData.Mark);
			}
		}

		internal override void ApplyState(ViewerEventHolder holder)
		{
			// dit is cleared on every call, even when there is no stored user data to restore.
			this.dit = null;

			// Only a non-empty UserData string is restored, first through the base's
			// SetValueFromText and then through LoadUserData.
			if (audioData != null && audioData.Mark != null && audioData.Mark.UserData != null && audioData.Mark.UserData.Length > 0)
			{
				base.SetValueFromText(audioData.Mark.UserData);
				this.LoadUserData(audioData.Mark);
			}
		}
	}
}
