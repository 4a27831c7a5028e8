using System;
using ImageGear.Core;

namespace ImageGear.Processing.Layers
{
	/// <summary>
	/// Internal layer class
	/// </summary>
	public class ImGearLayer: ICloneable
	{
		internal ImGearLayer()
		{
		}

		#region Properties

		/// <summary>
		/// Returns the type of the current layer.
		/// </summary>
		public virtual ImGearLayerType Type
		{
			get
			{
				return ImGearLayerType.Unknown;
			}
		}

		/// <summary>
		/// The name of the layer.
		/// </summary>
		public String Name
		{
			get
			{
				return m_strName;
			}

			set
			{
				m_strName = value;
			}
		}

		/// <summary>
		/// Specifies whether the layer is visible when an image has alpha layers.
		/// </summary>
		public bool Visible
		{
			get
			{
				return m_bVisible;
			}

			set
			{
				m_bVisible = value;
			}
		}
		#endregion

		#region Fileds
		/// <summary>
		/// Specifies if the layer is visible when an image has alpha layers.
		/// </summary>
		protected bool m_bVisible;

		/// <summary>
		/// Layer name
		/// </summary>
		protected String m_strName = String.Empty;
		#endregion

		#region Implementation
		/// <summary>
		/// Subclasses override this so that Clone returns an instance of their own type.
		/// </summary>
		internal virtual ImGearLayer CreateBlank()
		{
			return new ImGearLayer();
		}

		#region ICloneable Members
		/// <summary>
		/// Creates a copy of the current layer.
		/// </summary>
		/// <returns>A copy of the current layer.</returns>
		object ICloneable.Clone()
		{
			return this.Clone();
		}

		/// <summary>
		/// Creates a copy of the current layer.
		/// </summary>
		/// <returns>A copy of the current layer.</returns>
		public ImGearLayer Clone()
		{
			// The copy is made in two steps: create a blank of the right type, then let each level
			// of the hierarchy copy its own fields.
			ImGearLayer clon = this.CreateBlank();

			this.CopyPropertiesTo(clon);

			return clon;
		}

		/// <summary>
		/// Derived overrides call this first, then copy their own fields.
		/// </summary>
		internal virtual void CopyPropertiesTo(ImGearLayer layer)
		{
			layer.m_strName = m_strName;
			layer.m_bVisible = m_bVisible;
		}
		#endregion

		#endregion
	}
}
