using ImageGear.Core;
using ImageGear.Processing.Layers;
using Annotations.Model;
using Imaging;
using Palettes;
using HistoryActions;
using Resources;

namespace ImageGear.Processing
{
	/// <summary>
	/// Provides image processing methods performed on images and methods,
	/// which check whether the image processing methods can be applied to an image.
	/// </summary>
	public sealed class ImGearProcessing
	{
		#region Constructors

		private ImGearProcessing()
		{
		}
		#endregion
		#region Methods

		private static readonly ImGearProcessingVerifier _verifier = new ImGearProcessingVerifier();

		/// <summary>
		/// Returns an object used to check whether you can apply an image processing method to an image.
		/// </summary>
		public static ImGearProcessingVerifier Verifier
		{
			get { return _verifier; }
		}

		

		/// <summary>
		/// Applies a horizontal and/or vertical flip to an image.
		/// </summary>
		/// <param name="page">
		/// Image for which the flip is applied.
		/// </param>
		/// <param name="mode">
		/// A combination of values from the ImGearFlipModes enumeration that
		/// specifies whether apply horizontal and/or vertical flip to an image
		/// </param>
		public static void Flip(ImGearPage page, ImGearFlipModes mode)
		{
			// Verification runs before any branch, so an unsupported page throws before vector or
			// raster state is touched.
			if (!Verifier.CanApplyFlip(page))
			{
				ImGearException.ThrowError(ImGearErrorCodes.IP_FUNCTION_NOT_APPLICABLE_TO_DIB);
			}

			// Vector pages only record the flip in their orientation; no pixel data is rewritten.
			if (page is ImGearVectorPage)
			{
				ImGearVectorPage vectorPage = (ImGearVectorPage)page;
				vectorPage.Orientation.Flip(mode);

				return;
			}

			
			

			ImGearRasterPage rasterPage = (ImGearRasterPage)page;

			// The region of interest is flipped before the pixels, while the page still has its
			// pre-flip geometry.
			RoiTransforms.Flip(rasterPage, mode);

			// Run-length bitmaps and aligned DIBs need different flippers; any other DIB type
			// fails the cast to AlignedDib.
			if (rasterPage.DIB is DibBitmap)
			{
				RunLengthFlipper.Flip((DibBitmap)rasterPage.DIB, mode);
			}
			else
			{
				ImageFlipper.Flip((AlignedDib)rasterPage.DIB, mode);
			}

			// need for handeling of layered page.
			if (rasterPage is ImGearLayeredPage)
			{
				#region handling of layered page.
				// Each raster layer is flipped recursively, then its offset is mirrored so it
				// keeps its place relative to the flipped page.
				foreach (ImGearLayer layer in ((ImGearLayeredPage)rasterPage).Layers)
				{
					// Null layers and non-image layers are skipped.
					if(layer != null && layer is ImGearImageLayer)
					{
						ImGearImageLayer imageLayer = (ImGearImageLayer)layer;
						
						
						if(imageLayer.Image != null && imageLayer.Image is ImGearRasterPage)
						{
							
							ImGearRasterPage bmp = (ImGearRasterPage)imageLayer.Image;

							ImGearProcessing.Flip(bmp, mode);

							// The location starts at the default point and is filled only by the
							// matching case below.
							ImGearPoint point = new ImGearPoint();
							switch (mode)
							{
								case ImGearFlipModes.HORIZONTAL:
									// Mirror across the page width. Example: page width 100, layer
									// width 20 at X = 10 gives X = 100 - (20 + 10) = 70.
									point.X = rasterPage.DIB.Width - (bmp.DIB.Width + imageLayer.Location.X);
									point.Y = imageLayer.Location.Y;
									break;
								case ImGearFlipModes.VERTICAL:
									point.X = imageLayer.Location.X;
									// Mirror across the page height. Example: page height 200,
									// layer height 50 at Y = 30 gives Y = 200 - (50 + 30) = 120.
									point.Y = rasterPage.DIB.Height - (bmp.DIB.Height + imageLayer.Location.Y);
									break;
							}

							imageLayer.Location = point;
							
						}
					}
				}
				#endregion
			}
		}

		/// <summary>
		/// Applies a cropping to an image.
		/// </summary>
		/// <param name="page">
		/// Image for which the cropping is applied.
		/// </param>
		/// <param name="left">
		/// Left coordinate of the image area to which the cropping is applied.
		/// </param>
		/// <param name="top">
		/// Top coordinate of the image area to which the cropping is applied.
		/// </param>
		/// <param name="width">
		/// Width of the image area to which the cropping is applied.
		/// </param>
		/// <param name="height">
		/// Height of the image area to which the cropping is applied.
		/// </param>
		/// <remarks>
		/// This method modifies the source page. 
		/// </remarks>
		public static void Crop(ImGearPage page, int left, int top, int width, int height)
		{
			if (!Verifier.CanApplyCrop(page))
			{
				ImGearException.ThrowError(ImGearErrorCodes.IP_FUNCTION_NOT_APPLICABLE_TO_DIB);
			}

			// Coordinates are clamped into the page instead of rejected. The clamping always uses
			// page.DIB, even for vector pages.
			if (left < 0)
				left = 0;
			else if (left >= page.DIB.Width)
				left = page.DIB.Width - 1;

			// Width is at least 1, then trimmed to the right edge. Example: page width 100, left
			// 90, width 50 gives width 10. Left 150 becomes 99 with width 1.
			if (width < 1)
				width = 1;
			
			if (left + width > page.DIB.Width)
				width = page.DIB.Width - left;

			if (top < 0)
				top = 0;
			else if (top >= page.DIB.Height)
				top = page.DIB.Height - 1;

			// Height follows the same rule as width: at least 1, then trimmed to the bottom edge.
			if (height < 1)
				height = 1;
			if (top + height > page.DIB.Height)
				height = page.DIB.Height - top;
				
			// Vector pages only store the clamped bounds.
			if (page is ImGearVectorPage)
			{	
				((ImGearVectorPage)page).SetBounds(new RectangleValue(left, top, width, height));
				return;
			}

			if (page.DIB is DibBitmap)
			{
				// A run-length bitmap gets a window over its existing data instead of a resampled
				// copy.
				page.SetDIB(DibBuilder.CreateWindow((DibBitmap)page.DIB, left, top, width, height));
				return;
			}

			{ 
				page.SetDIB(ImageResizer.Crop(page.DIB, left, top, width, height));
			}
		}

		/// <summary>
		/// Applies a rotation to an image.
		/// </summary>
		/// <param name="page">
		/// Image for which the rotation is applied.
		/// </param>
		/// <param name="angle">
		/// Angle of rotation in degrees. The valid range is -360 to 360. Positive values specify clockwise rotation.
		/// </param>
		/// <param name="mode">
		/// Value from the ImGearRotationModes enumeration that specifies whether to modify the size of the
		/// image to accommodate the rotated image or to keep the size unchanged. When you rotate an image
		/// using EXPAND mode and the angle is not a multiple of 45 degrees, the rotated image will have transparent
		/// pixels added to fill in the image.
		/// </param>
		/// <param name="background">
		/// Pixel color of the background that is either filled into the missing parts of the rotated image or used as
		/// color of unfilled areas, depending upon the value of mode.
		/// </param>
		/// <remarks>
		/// By default, ImGearInterpolations.NONE is used for image rotation. 
		/// This method modifies the source page.
		/// </remarks>
		public static void Rotate(ImGearPage page, double angle, ImGearRotationModes mode, ImGearPixel background)
		{
			if (!Verifier.CanApplyRotate(page, mode))
			{
				ImGearException.ThrowError(ImGearErrorCodes.IP_FUNCTION_NOT_APPLICABLE_TO_DIB);
			}

			if (page is ImGearVectorPage)
			{
				ImGearVectorPage vectorPage = (ImGearVectorPage)page;
				// Vector rotation is stored as a value that carries the angle. HasValue marks
				// EXPAND mode, so KEEP and EXPAND differ only by that flag.
				ResolutionValue trans = new ResolutionValue(angle);
				trans.HasValue(mode == ImGearRotationModes.EXPAND);

				vectorPage.SetResolution(trans);
				return;
			}

			
			

			ImGearRasterPage rasterPage = (ImGearRasterPage)page;

			// A null background is allowed and passed through. A non-null one must match the page
			// in both channel count and bits per channel.
			if (background != null)
			{
				if (rasterPage.DIB.ChannelCount != background.ChannelCount || background.GetStorageBits() != rasterPage.DIB.BitsPerChannel)
				{
					ImGearException.ThrowError(ImGearErrorCodes.PARAMETER_HAS_INVALID_VALUE, ResourceStrings.BackgroundParameterName());
				}
			}

			// The region of interest is rotated first, while the DIB still has its original size.
			RoiTransforms.Rotate(rasterPage, angle, mode);

			if (rasterPage.DIB is DibBitmap)
			{
				rasterPage.SetDIB(BitmapRotator.RotateRaster((DibBitmap)rasterPage.DIB, angle, mode, background));
				
			}
			else
			{
				// This overload always rotates arbitrary angles without interpolation.
				rasterPage.SetDIB(Rotator.RotateArbitrary(rasterPage.DIB, angle, mode, background, ImGearInterpolations.NONE));
			}
		}

		/// <summary>
		/// Applies a rotation to an image.
		/// </summary>
		/// <param name="page">
		/// Image for which the rotation is applied.
		/// </param>
		/// <param name="angle">
		/// Angle of rotation in degrees. The valid range is -360 to 360. Positive values specify clockwise rotation.
		/// </param>
		/// <param name="mode">
		/// Value from the ImGearRotationModes enumeration that specifies whether to modify the size of the
		/// image to accommodate the rotated image or to keep the size unchanged. When you rotate an image
		/// using EXPAND mode and the angle is not a multiple of 45 degrees, the rotated image will have transparent
		/// pixels added to fill in the image.
		/// </param>
		/// <param name="background">
		/// Pixel color of the background that is either filled into the missing parts of the rotated image or used as
		/// color of unfilled areas, depending upon the value of mode.
		/// </param>
		/// <param name="interpolation">
		/// Method for interpolating the rotated pixels. To specify that no interpolation is made, specify ImGearInterpolations.NONE.
		/// </param>
		public static void Rotate(ImGearPage page, double angle, ImGearRotationModes mode, ImGearPixel background,
			ImGearInterpolations interpolation)
		{
			// This overload checks the interpolation instead of the rotation mode.
			if (!Verifier.CanApplyRotate(page, interpolation))
			{
				ImGearException.ThrowError(ImGearErrorCodes.IP_FUNCTION_NOT_APPLICABLE_TO_DIB);
			}

			if (page is ImGearVectorPage)
			{
				ImGearVectorPage vectorPage = (ImGearVectorPage)page;
				ResolutionValue trans = new ResolutionValue(angle);
				trans.HasValue(mode == ImGearRotationModes.EXPAND);
				vectorPage.SetResolution(trans);
				return;
			}

			
			ImGearRasterPage rasterPage = (ImGearRasterPage)page;

			if (background != null)
			{
				if (rasterPage.DIB.ChannelCount != background.ChannelCount || background.GetStorageBits() != rasterPage.DIB.BitsPerChannel)
				{
					ImGearException.ThrowError(ImGearErrorCodes.PARAMETER_HAS_INVALID_VALUE, ResourceStrings.BackgroundParameterName());
				}
			}

			RoiTransforms.Rotate(rasterPage, angle, mode);

			if (rasterPage.DIB is DibBitmap)
			{
				rasterPage.SetDIB(BitmapRotator.RotateRaster((DibBitmap)rasterPage.DIB, angle, mode, background));
				
			}
			else
			{
				// The requested interpolation reaches only aligned DIBs; the bitmap rotator takes
				// none.
				rasterPage.SetDIB(Rotator.RotateArbitrary(rasterPage.DIB, angle, mode, background, interpolation));
			}
		}

		/// <summary>
		/// Applies a rotation to an image.
		/// </summary>
		/// <param name="page">
		/// Image for which the rotation is applied.
		/// </param>
		/// <param name="rotationValue">
		/// Value from the ImGearRotationValues enumeration that specifies how the image is rotated: no
		/// rotation, clockwise 90 degree rotation, counterclockwise 90 rotation, or 180 degree rotation.
		/// </param>
		/// <remarks>
		/// This method is a special performance-optimized version of the Rotate method that rotates the
		/// image only 0, 90, 180, or 270 degrees. If you only need to support these rotation amounts, use this
		/// version instead of the other version of Rotate. 
		/// This method modifies the source page.
		/// </remarks>
		public static void Rotate(ImGearPage page, ImGearRotationValues rotationValue)
		{
			if (!Verifier.CanApplyRotate(page, rotationValue))
			{
				ImGearException.ThrowError(ImGearErrorCodes.IP_FUNCTION_NOT_APPLICABLE_TO_DIB);
			}

			// Zero rotation returns before any page type is handled, so nothing changes.
			if (rotationValue == ImGearRotationValues.VALUE_0)
				return; // NO ROTATION NEEDED.

			if (page is ImGearVectorPage)
			{
				ImGearVectorPage vectorPage = (ImGearVectorPage)page;
				// The vector angle is the enum's numeric value times 90. HasValue is always true
				// because right-angle turns are treated as expanding.
				ResolutionValue trans = new ResolutionValue((double)rotationValue * 90);
				trans.HasValue(true);
				vectorPage.SetResolution(trans);
				return;
			}

			ImGearRasterPage rasterPage = (ImGearRasterPage)page;
			#region handling layered page.

			// The original size is saved here because SetDIB below replaces the DIB. The layer
			// offsets are computed from the pre-rotation size.
			int oldWidth = rasterPage.DIB.Width;
			int oldHeight = rasterPage.DIB.Height;

			#endregion
			RoiTransforms.Rotate(rasterPage, rotationValue);

			if (rasterPage.DIB is DibBitmap)
			{
				rasterPage.SetDIB(BitmapRotator.Rotate((DibBitmap)rasterPage.DIB, rotationValue));
			}
			else
			{
				rasterPage.SetDIB(Rotator.RotateRightAngle(rasterPage.DIB, rotationValue));
			}

			#region need for handling of layered page.
			if (rasterPage is ImGearLayeredPage)
			{
				ImGearLayeredPage layeredPage = (ImGearLayeredPage)rasterPage;
				
				
				// The layered page's own dimensions are rotated before the layer offsets are
				// remapped.
				layeredPage.RotateDimensions(rotationValue);
				foreach (ImGearLayer layer in layeredPage.Layers)
				{
					if(layer != null && layer is ImGearImageLayer)
					{
						ImGearImageLayer imageLayer = (ImGearImageLayer)layer;
						
						if(imageLayer.Image != null && imageLayer.Image is ImGearRasterPage)
						{
							ImGearRasterPage bmp = (ImGearRasterPage)imageLayer.Image;

							// Each case maps the layer's old top-left corner to its new top-left
							// corner in the rotated page.
							ImGearPoint point = new ImGearPoint();
							switch (rotationValue)
							{
								case ImGearRotationValues.VALUE_90:
									// Example: old height 200, layer height 30 at Y = 10 gives X =
									// 200 - (30 + 10) = 160, and Y takes the old X.
									point.X = oldHeight - (bmp.DIB.Height + imageLayer.Location.Y);
									point.Y = imageLayer.Location.X;
									break;
								case ImGearRotationValues.VALUE_270:
									// For 270 degrees the roles swap: X takes the old Y, and Y is
									// mirrored across the old width.
									point.X = imageLayer.Location.Y;
									point.Y = oldWidth - (bmp.DIB.Width + imageLayer.Location.X);
									break;
								case ImGearRotationValues.VALUE_180:
									point.X = oldWidth - (bmp.DIB.Width + imageLayer.Location.X);
									point.Y = oldHeight - (bmp.DIB.Height + imageLayer.Location.Y);
									break;
								case ImGearRotationValues.VALUE_0:
									break;
							}
							

							// The location is set before the layer image is rotated, because the
							// formulas above need the layer's unrotated width and height.
							imageLayer.Location = point;
							ImGearProcessing.Rotate(bmp, rotationValue);
						}
					}
				}
			}
			#endregion


		}

		/// <summary>
		/// Applies a resize canvas operation to an image.
		/// </summary>
		/// <param name="page">
		/// Image for which the resize canvac is applied.
		/// </param>
		/// <param name="width">
		/// Width of the new image canvas.
		/// </param>
		/// <param name="height">
		/// Height of the new image canvas.
		/// </param>
		/// <param name="offsetX">
		/// Left coordinate where the image is placed in the new image canvas.
		/// </param>
		/// <param name="offsetY">
		/// Top coordinate where the image is placed in the new image canvas.
		/// </param>
		/// <param name="background">
		/// Sets the background color of new image canvas.
		/// </param>
		/// <remarks>
		/// This method modifies the source page.
		/// </remarks>
		public static void ResizeCanvas(ImGearPage page, int width, int height, int offsetX, int offsetY,
  ImGearPixel background)
		{
			// Verification is given the new canvas size as well as the page.
			if (!Verifier.CanApplyResizeCanvas(page, width, height))
			{
				ImGearException.ThrowError(ImGearErrorCodes.IP_FUNCTION_NOT_APPLICABLE_TO_DIB);
			}

			if (page is ImGearVectorPage)
			{
				((ImGearVectorPage)page).SetRegion(width, height, offsetX, offsetY);
				return;
			}

			
			

			ImGearRasterPage rasterPage = (ImGearRasterPage)page;

			// The region of interest is translated into the new canvas before the pixels move.
			RoiTransforms.Translate(rasterPage, width, height, offsetX, offsetY);
			
			if (rasterPage.DIB is DibBitmap)
			{
				// Areas of the new canvas not covered by the shifted image take the background
				// pixel.
				page.SetDIB(DibResampler.ShiftDib((DibBitmap)page.DIB, width, height,
					offsetX, offsetY, background));
			}
			else
			{
				page.SetDIB(ImageResizer.Translate(page.DIB, width, height,
					offsetX, offsetY, background));
			}
		}

		/// <summary>
		/// Applies a resize to an image.
		/// </summary>
		/// <param name="page">
		/// Image for which the resize is applied.
		/// </param>
		/// <param name="width">
		/// Width of the image after resizing.
		/// </param>
		/// <param name="height">
		/// Height of the image after resizing.
		/// </param>
		/// <param name="options">
		/// Options for interpolating new pixels. The resize operation maps each pixel to a
		/// location in the new image; options that specifies how colors between those locations are determined.
		/// </param>
		/// <remarks>
		/// To specify that no interpolation is made, specify ImGearInterpolations.NONE.
		/// This method modifies the source page.
		/// </remarks>
		public static void Resize(ImGearPage page, int width, int height, ImGearInterpolationOptions options)
		{
			if (!Verifier.CanApplyResize(page, width, height, options))
			{
				ImGearException.ThrowError(ImGearErrorCodes.IP_FUNCTION_NOT_APPLICABLE_TO_DIB);
			}

			if (page is ImGearVectorPage)
			{
				((ImGearVectorPage)page).SetSize(width, height);
				return;
			}

			
			

			ImGearRasterPage rasterPage = (ImGearRasterPage)page;

			// The region of interest is scaled to the target size before the pixels are resampled.
			RoiTransforms.Scale(rasterPage, width, height);
			
			if (rasterPage.DIB is DibBitmap)
			{
				page.SetDIB(DibResampler.Interpolate((DibBitmap)page.DIB, width, height,
					options));
			}
			else
			{
				page.SetDIB(ImageResizer.Resize(page.DIB, width, height,
					options));
			}
		}

		/// <summary>
		/// Creates a smaller representation of an image.
		/// </summary>
		/// <param name="page">
		/// Source image for which the thumbnail version is created.
		/// </param>
		/// <param name="width">
		/// Width of the thumbnail version of page.
		/// </param>
		/// <param name="height">
		/// Height of the thumbnail version of page.
		/// </param>
		/// <param name="options">
		/// Options for interpolating new pixels. The resize operation maps each pixel to a
		/// location in the new image; options that specifies how colors in page between those
		/// locations are determined.
		/// </param>
		/// <remarks>
		/// For vector pages, a rasterized image is created for the thumbnail image. 
		/// Thumbnail images are much smaller than the source image, making the images appropriate for
		/// displaying lists of images, as in file selection dialog boxes. Thumbnail images are also smaller than
		/// preview images. 
		/// </remarks>
		public static ImGearPage CreateThumbnail(ImGearPage page, int width, int height, ImGearInterpolationOptions options)
		{
			if (!Verifier.CanApplyCreateThumbnail(page, width, height, options))
			{
				ImGearException.ThrowError(ImGearErrorCodes.IP_FUNCTION_NOT_APPLICABLE_TO_DIB);
			}
			
			// CreateThumbnail never modifies the source page: it resizes either a rasterized copy
			// or a clone.
			ImGearPage thumb = null;

			ImGearVectorPage vectorPage = page as ImGearVectorPage;
			// Vector pages without the VECTOR capability are rasterized, so the thumbnail of such
			// a page is a raster page.
			if (vectorPage != null && !vectorPage.HasCapability(Permissions.VECTOR))
			{
				thumb = vectorPage.Rasterize();
				
				// If the caller's interpolation options don't suit the rasterized page, they fall
				// back to no interpolation instead of making Resize throw.
				if (options!= null && thumb != null && !ImGearProcessing.Verifier.CanApplyResize(thumb, width, height, options))
				{
					options = 
						ImGearInterpolationOptions.GetDefault(ImGearInterpolations.NONE);
				}
			}
			else
				thumb = (ImGearPage) page.Clone();

			// Resize verifies again and throws if the thumbnail still can't be resized to the
			// requested size.
			ImGearProcessing.Resize(thumb, width, height, options);

			return  thumb;
		}
		#endregion
	}
}
