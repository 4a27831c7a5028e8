/*
 * Converts raster rows between two color spaces. Create asks each registered factory in turn and
 * uses the first whose Matches accepts the source and target pair. The static constructor fills
 * that list once, in a fixed order. When several factories match, the earlier one wins:
 * SameColorFactory comes first and the intermediate color space rule comes last. When no factory
 * matches, Create raises a parameter error.
 */
using System;
using System.Collections;
using ImageGear.Core;
using Pipelines;
using TransformLayout = Conversion.ColorTransform.TransformLayout;

namespace BitmapCodec
{
  internal abstract class ChannelConverter
  {
		#region Public Interfaces 

		/// <summary>
		/// Feature query class interface.
		/// </summary>
		public interface IConverterFactory
    {
      bool Matches(ImGearColorSpace source, ImGearColorSpace target);

      /// <summary>
      /// The layout and state are handed through untouched, so each factory decides how to use
      /// them.
      /// </summary>
      ChannelConverter Create(TransformLayout layout, ImGearColorSpace source, object state, ImGearColorSpace target);
    }

    #endregion

    #region Abstract Methods

    /// <summary>
    /// Perform conversion of the raster data.
    /// </summary>
    /// <param name="source">Source raster data.</param>
    /// <param name="sourceStride">Source pixel stride.</param>
    /// <param name="destination">Converted raster data.</param>
    /// <param name="destinationStride">Converted pixel stride.</param>
    /// <param name="count">Pixel count.</param>
    public abstract void Convert(ImGearArrayRef source, int sourceStride,
      ImGearArrayRef destination, int destinationStride, int count);

    #endregion

    #region Private Static Data

    /// <summary>
    /// The order of this list matters: Create returns the converter of the first match, not the
    /// best one.
    /// </summary>
    static readonly ArrayList factories;
	static ChannelConverter()
	{
		factories = new ArrayList();
		factories.Add(new SameColorFactory());
		factories.Add(new IndexedToGrayRule());
		factories.Add(new GrayToIndexedRule());
		factories.Add(new RgbTargetRule());
		factories.Add(new RgbSourceRule());
		factories.Add(new IntermediateColorSpaceRule());
	}

    #endregion

    #region Protected Constructor

    protected ChannelConverter()
    {
    }

    #endregion

    #region Public Static Methods

    public static ChannelConverter Create(TransformLayout layout, ImGearColorSpace source, object state, ImGearColorSpace target)
    {
	foreach(IConverterFactory map in factories)
	{
	  if(map.Matches(source, target))
	    return map.Create(layout, source, state, target);
	}
	
	// An invalid-parameter error is raised when no rule accepts the pair of color spaces.
	ImGearException.ThrowError(ImGearErrorCodes.PARAMETER_HAS_INVALID_VALUE, Resources.ResourceStrings.NoConverterFound());
	// Reached only if the error call above returns without throwing; the caller then receives
	// null.
	return null;
    }
    #endregion
  }
}
