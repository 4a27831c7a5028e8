/*
 * Base type for per-row pixel operations, together with the table that picks one when alpha
 * handling differs between two color spaces. CreateOperation checks whether each space has alpha
 * and whether it is premultiplied. It then returns a do-nothing operation, an alpha fill, a
 * background blend or composite, a premultiplying or un-premultiplying filter, or a plain copy of
 * the alpha element. A caller hands over a row with Assign and writes results with Process; Buffer
 * and Count expose what Assign kept. The four layout fields are fixed at construction.
 */
using ImageGear.Core;
using App.ByteConversion;
using Pipelines;
using TransformLayout = Conversion.ColorTransform.TransformLayout;

namespace BitmapCodec
{
  internal abstract class PixelOperation
  {
    public static PixelOperation CreateOperation(TransformLayout layout, ImGearColorSpace sourceSpace, int sourceChannels, ImGearColorSpace targetSpace, int targetChannels, ImGearPixel background)
    {
            int sourceAlpha = sourceSpace.AlphaIndex;
			int targetAlpha = targetSpace.AlphaIndex;
			if (!sourceSpace.ContainsAlpha)
			{
				if (!targetSpace.ContainsAlpha)
					return new EmptyOperation();
				// The source has no alpha but the target does: every targetChannels elements, the
				// target's alpha slot is filled with the maximum value for the layout's bit count.
				return FillOperation.Create(layout, targetChannels, targetAlpha, MathUtil.maxValues[layout.Bits]);
			}
			if (!targetSpace.ContainsAlpha)
			{
				// Alpha is dropped. A premultiplied source gets the composite form, which adds the
				// background weighted by the remaining transparency. A straight source gets a full
				// interpolation between pixel and background.
				if (sourceSpace.IsPremultiplied)
					return BlendOperation.CreateComposite(layout, sourceChannels, sourceAlpha, background);
				return BlendOperation.CreateBlend(layout, sourceChannels, sourceAlpha, background);
			}
			if (targetSpace.IsPremultiplied)
			{
				if (sourceSpace.IsPremultiplied)
					return CopyOperation.Create(layout, sourceChannels, sourceAlpha, targetChannels, targetAlpha);
				// A straight source feeding a premultiplied target needs each color multiplied by
				// alpha (Scale).
				return RowFilterFactory.Create(layout, sourceChannels, sourceAlpha, targetChannels, targetAlpha);
			}
			if(sourceSpace.IsPremultiplied)
				return AlphaRowFilterFactory.Create(layout, sourceChannels, sourceAlpha, targetChannels, targetAlpha);
			return CopyOperation.Create(layout, sourceChannels, sourceAlpha, targetChannels, targetAlpha);
    }

    #region Abstract Methods

        /// <summary>
        /// Assigns a line of pixels.
        /// </summary>
        /// <param name="pixels">Pixel array reference.</param>
        /// <param name="count">Pixel count.</param>
        public abstract void Assign(ImGearArrayRef pixels, int count);
        /// <summary>
        /// Writes this operation's result for up to count pixels into the given row.
        /// </summary>
        public abstract void Process(ImGearArrayRef pixels, int count);
        public abstract ImGearArrayRef Buffer { get; }
        public abstract int Count { get; }

    #endregion

    #region Protected Constructor

    /// <summary>
    /// Protected constructor for object construction only.
    /// </summary>
    /// <param name="stride">Source pixel stride.</param>
    /// <param name="channelCount">Source channel count.</param>
    /// <param name="step">Destination pixel step.</param>
    /// <param name="startOffset">Destination start offset.</param>
    protected PixelOperation(int stride, int channelCount, int step, int startOffset)
        {
	  ChannelCount = channelCount;
	  Stride = stride;
	  StartOffset = startOffset;
	  Step = step;
        }

    #endregion

    #region Protected static

        /// <summary>
        /// Marks a channel count or start offset that an operation does not use.
        /// </summary>
        protected static readonly int Unused = -1;

    #endregion

    #region Protected Variables

        protected readonly int ChannelCount;
		protected readonly int StartOffset;
		protected readonly int Stride;
		protected readonly int Step;

    #endregion
  }

}
