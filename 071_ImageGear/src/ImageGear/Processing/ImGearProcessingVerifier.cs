namespace ImageGear.Processing {
	using Palettes;
	using Annotations.Model;
	using Imaging;
	using ImageGear.Core;

	public sealed class ImGearProcessingVerifier {
        /// <summary>
        /// Initializes a new instance of the ImGearProcessingVerifier class.
        /// </summary>
        internal ImGearProcessingVerifier() { }

		/// <summary>
		/// The license is checked only for a non-null page, and a raster page counts only when its
		/// DIB is not empty.
		/// </summary>
		private bool IsProcessable(ImGearPage page) {
			if (page == null) {
				return false;
			} else {
				ImGearLicense.RequireFeature(ErrorCode.Processing, Resources.ResourceStrings.ProcessingName());
			}

			// A page type other than vector or raster is never processable.
			return page is ImGearVectorPage || (page is ImGearRasterPage && !page.DIB.IsEmpty());
		}

		/// <summary>
		/// Checks if the flip can be applied to the ImGearPage instance.
		/// </summary>
		/// <param name="page">The page, for which flip availability should be determined.</param>
		/// <returns>True if the flip can be applied, otherwise - False.</returns>
		public bool CanApplyFlip(ImGearPage page) {
			if (IsProcessable(page)) {
				ImGearVectorPage vectorPage = page as ImGearVectorPage;
				return vectorPage == null || vectorPage.HasCapability(Permissions.Flip);
			}

			return false;
		}

		/// <summary>
		/// Checks if the cropping can be applied to the ImGearPage instance.
		/// </summary>
		/// <param name="page">The page, for which cropping availability should be determined.</param>
		/// <returns>True if the cropping can be applied, otherwise - False.</returns>
		public bool CanApplyCrop(ImGearPage page) {
			if (IsProcessable(page)) {
				ImGearVectorPage vectorPage = page as ImGearVectorPage;
				return vectorPage == null || vectorPage.HasCapability(Permissions.Crop);
			}

			return false;
		}

		/// <summary>
		/// Checks if the rotation can be applied to the ImGearPage instance.
		/// </summary>
		/// <param name="page">The page, for which rotation availability should be determined.</param>
		/// <param name="rotationMode">The rotation mode that will be used in rotation.</param>
		/// <returns>True if the rotation can be applied, otherwise - False.</returns>
		public bool CanApplyRotate(ImGearPage page, ImGearRotationModes rotationMode) {
			if (IsProcessable(page)) {
				ImGearVectorPage vectorPage = page as ImGearVectorPage;
				return vectorPage == null || vectorPage.HasCapability(Permissions.Rotate);
			}

			return false;
		}

		/// <summary>
		/// Checks if the rotation can be applied to the ImGearPage instance.
		/// </summary>
		/// <param name="page">The page, for which rotation availability should be determined.</param>
		/// <param name="interpolation">The interpolation mode that will be used in rotation.</param>
		/// <returns>True if the rotation can be applied, otherwise - False.</returns>
		public bool CanApplyRotate(ImGearPage page, ImGearInterpolations interpolation) {
			// Vector pages need the Rotate capability. Raster pages accept no interpolation at
			// all, or else bilinear or bicubic only when there is no palette or an ascending gray
			// palette.
			if (IsProcessable(page)) {
				ImGearVectorPage vectorPage = page as ImGearVectorPage;
				if (vectorPage != null && !vectorPage.HasCapability(Permissions.Rotate)) {
					return false;
				}

				if (ImGearInterpolations.NONE == interpolation) {
					return true;
				}

				if (interpolation == ImGearInterpolations.BILINEAR || interpolation == ImGearInterpolations.BICUBIC) {
					if (page.DIB.Palette == null || PaletteHelper.IsAscendingGray(page.DIB.Palette)) {
						return true;
					}
				}
			}

			return false;
		}

		/// <summary>
		/// Checks if the rotation can be applied to the ImGearPage instance.
		/// </summary>
		/// <param name="page">The page, for which rotation availability should be determined.</param>
		/// <param name="rotationValue">The rotation value that will be used in rotation.</param>
		/// <returns>True if the rotation can be applied, otherwise - False.</returns>
		public bool CanApplyRotate(ImGearPage page, ImGearRotationValues rotationValue) {
			if (IsProcessable(page)) {
				ImGearVectorPage vectorPage = page as ImGearVectorPage;
				return vectorPage == null || vectorPage.HasCapability(Permissions.Rotate);
			}

			return false;
		}

		/// <summary>
		/// Checks if the resizing can be applied to the ImGearPage instance.
		/// </summary>
		/// <param name="page">The page, for which resizing availability should be determined.</param>
		/// <param name="width">The width value that will be used in resizing.</param>
		/// <param name="height">The height value that will be used in resizing.</param>
		/// <param name="options">The interpolation options that will be used in resizing.</param>
		/// <returns>True if the resizing can be applied, otherwise - False.</returns>
		public bool CanApplyResize(ImGearPage page, int width, int height, ImGearInterpolationOptions options) {
			if (!IsProcessable(page)) {
				return false;
			}

			ImGearVectorPage vectorPage = page as ImGearVectorPage;
			if (vectorPage != null) {
				return vectorPage.HasCapability(Permissions.Resize);
			}

			// DibBitmap pages check the interpolation range, while other DIBs check interpolation
			// support. Vector pages depend only on the Resize capability.
			if (page.DIB is DibBitmap) {
				return InterpolationBounds.IsInsideInterpolationRange((DibBitmap) page.DIB, width, height, options);
			} else {
				return InterpolationSupport.IsInterpolationSupported(page.DIB, width, height, options);
			}
		}

		/// <summary>
		/// Checks if the canvas resizing can be applied to the ImGearPage instance.
		/// </summary>
		/// <param name="page">The page, for which canvas resizing availability should be determined.</param>
		/// <param name="width">The width value that will be used in canvas resizing.</param>
		/// <param name="height">The height value that will be used in canvas resizing.</param>
		/// <returns>True if the canvas resizing can be applied, otherwise - False.</returns>
		public bool CanApplyResizeCanvas(ImGearPage page, int width, int height) {
			// A null options value means the canvas check uses no interpolation options.
			return CanApplyResize(page, width, height, null);
		}

		/// <summary>
		/// Checks if the thumbnail creation can be applied to the ImGearPage instance.
		/// </summary>
		/// <param name="page">The page, for which thumbnail creation availability should be determined.</param>
		/// <param name="width">The width value that will be used in thumbnail creation.</param>
		/// <param name="height">The height value that will be used in thumbnail creation.</param>
		/// <param name="options">The interpolation options that will be used in thumbnail creation.</param>
		/// <returns>True if the thumbnail creation can be applied, otherwise - False.</returns>
		public bool CanApplyCreateThumbnail(ImGearPage page, int width, int height, ImGearInterpolationOptions options) {
			// When resizing is refused, the thumbnail is still allowed for a vector page that has
			// the Thumbnail capability.
			if (!CanApplyResize(page, width, height, options)) {
				ImGearVectorPage vectorPage = page as ImGearVectorPage;
				return vectorPage != null && vectorPage.HasCapability(Permissions.Thumbnail);
			}

			return true;
		}
	}
}
