using System;
using ImageGear.Core;

namespace ImageGear.Processing.Layers
{
	/// <summary>
	/// ImGearImageLayer class represent image type layer.
	/// This layer type has image parameters.
	/// </summary>
	public class ImGearImageLayer: ImGearLayer
	{
		internal ImGearImageLayer()
		{
		}

		/// <summary>
		/// Creates an image layer for the specified page.
		/// </summary>
		/// <param name="page">The image of the layer.</param>
		public ImGearImageLayer(ImGearPage page)
		{
			m_image = page;
		}

		#region Properties
		/// <summary>
		/// Returns the type of the current layer.
		/// </summary>
		public override ImGearLayerType Type
		{
			get
			{
				return ImGearLayerType.Image;
			}
		}

		/// <summary>
		/// Specifies the image of this layer.
		/// Returns ImGearPage object.
		/// </summary>
		public ImGearPage Image
		{
			get
			{
				return m_image;
			}
		}

		/// <summary>
		/// The location of this layer relative to the base layer.
		/// </summary>
		public ImGearPoint Location
		{
			get
			{
				return m_rcPoint;
			}

			set
			{
				m_rcPoint = value;
			}
		}

		/// <summary>
		/// The transparency value for the image.
		/// </summary>
		public int Opacity
		{
			get
			{
				return m_nOpacity;
			}

			set
			{
				m_nOpacity = value;
			}
		}

		#endregion
		
		#region Fileds

		private ImGearPage m_image;

		/// <summary>
		/// Location of the layer.
		/// </summary>
		protected ImGearPoint m_rcPoint = new ImGearPoint(0, 0);

		/// <summary>
		/// Opacity of the layer.
		/// </summary>
		protected int m_nOpacity = 255;
		#endregion

		#region Implementation

		/// <summary>
		/// Returns an image layer with no image, which CopyPropertiesTo then fills in.
		/// </summary>
		internal override ImGearLayer CreateBlank()
		{
			return new ImGearImageLayer();
		}

		internal override void CopyPropertiesTo(ImGearLayer layer)
		{
			base.CopyPropertiesTo(layer);

			// The guard lets a layer of a different type receive only the base fields.
			if(layer is ImGearImageLayer)
			{
				(layer as ImGearImageLayer).m_image = this.m_image.Clone();

				ImGearImageLayer imageLayer = layer as ImGearImageLayer;

				// The coordinates are copied into the clone's own point rather than assigning the
				// point object.
				imageLayer.m_rcPoint.X = this.m_rcPoint.X;
				imageLayer.m_rcPoint.Y = this.m_rcPoint.Y;

				imageLayer.m_nOpacity = this.m_nOpacity;
			}
		}

		#endregion
	}
}
