/*
 * Abstract base for custom-mark annotations stored in an ImGearARTCustomMarkXML, held in the
 * customMark field. Subclasses supply the name written to UserType through GetZOrder, the
 * HasHistory step run during Reset, and GetBounds. This class handles visibility, kind, and saving
 * and restoring user data through the mark.
 */
using System;
using System.Collections.Generic;
using ImageGear.ART.XML;
using ImageGear.Core;
using Resources;

namespace AnnotationModels
{
	internal abstract class TextMark : global::HistoryActions.Mark
	{
		/// <summary>
		///     Gets the name of the annotation.
		/// </summary>
		public abstract string GetZOrder();

		/// <summary>
		/// Each key and value from parameters is copied into the dictionary returned by
		/// base.GetUserData. The base prefix is needed because this class declares its own
		/// GetUserData, which returns the XML object. A null dictionary copies nothing, and a key
		/// already present is overwritten.
		/// </summary>
		public TextMark(IDictionary<string, string> parameters) : base(global::Palettes.ConversionCode.s)
		{
			if (parameters != null)
			{
				foreach (KeyValuePair<string, string> keyValuePair in parameters)
				{
					base.GetUserData()[keyValuePair.Key] = keyValuePair.Value;
				}
			}
		}

		internal TextMark(ImGearARTCustomMarkXML customMarkXml) : base(global::Palettes.ConversionCode.s)
		{
			this.customMark = customMarkXml;
		}

		public override bool IsVisible()
		{
			this.Validate(global::Annotations.Attributes.AccessFlags.ReadAccess());
			return this.customMark.Mark.Visible;
		}

		public override void SetVisible(bool visible)
		{
			this.Validate(global::Annotations.Attributes.AccessFlags.EditAccess());
			// There is no equality test here, so the change event fires even when visibility is
			// unchanged.
			bool flag = this.IsVisible();
			this.customMark.Mark.Visible = visible;
			this.OnAttributeChanged(ResourceStrings.EI(), flag, visible);
		}

		public override global::Palettes.ConversionCode GetKind()
		{
			this.Validate(global::Annotations.Attributes.AccessFlags.ReadAccess());
			return (global::Palettes.ConversionCode)this.customMark.Mark.Type;
		}

		public override global::Palettes.DataFormat State()
		{
			this.Validate(global::Annotations.Attributes.AccessFlags.ReadAccess());
			return global::Palettes.DataFormat.A;
		}

		/// <summary>
		///     Moves an annotation by a specified offset.
		/// </summary>
		public override void MoveTo(int offsetX, int offsetY)
		{
			throw new NotImplementedException(ResourceStrings.Vo());
		}

		internal override void Reset()
		{
			if (this.customMark != null && this.customMark.Mark != null)
			{
				// Order matters: the base text goes into UserData, the subclass's HasHistory runs,
				// and then its name is stored in UserType before SaveUserData reads the mark.
				this.customMark.Mark.UserData = base.GetValueText();
				this.HasHistory();
				this.customMark.UserType = this.GetZOrder();
				this.SaveUserData(this.customMark.Mark);
			}
		}

		internal override void ApplyState(global::AnnotationCollections.ViewerEventHolder holder)
		{
			this.dit = null;
			if (this.customMark != null && this.customMark.Mark != null && this.customMark.Mark.UserData != null && this.customMark.Mark.UserData.Length > 0)
			{
				this.SetValueFromText(this.customMark.Mark.UserData);
				this.LoadUserData(this.customMark.Mark);
			}
		}

		internal ImGearARTCustomMarkXML GetUserData()
		{
			return this.customMark;
		}

		internal override object GetValueObject()
		{
			return this.GetUserData();
		}

		internal override void SetKind(global::Palettes.ConversionCode kind)
		{
			this.customMark.Mark.Type = (int)kind;
		}

		/// <summary>
		/// An empty hook that subclasses may override; Reset calls base.GetValueText instead, which
		/// supplies the UserData value.
		/// </summary>
		protected internal virtual void GetValueText()
		{
		}

		protected abstract void HasHistory();

		public abstract override ImGearRectangle GetBounds();

		private ImGearARTCustomMarkXML customMark = global::Palettes.ArtPageConverter.CreateCustomMarkXml();
	}
}
