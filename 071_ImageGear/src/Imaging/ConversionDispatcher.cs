/*
 * Picks a conversion strategy from the options and routes capability checks, depth planning and
 * transform creation to it. The direct strategy accepts only options with DirectOnly set and the
 * indirect one accepts the rest, so each options value selects exactly one. BuildTransform plans
 * destination depths for a page and creates the strategy's transform. For indirect conversions it
 * then installs a profile-based second stage and a compositing first stage when the page needs
 * them. GetPalette and SetPalette act only on DIBs whose color-space ID is 3, and ClearPalette
 * empties the palette of any other DIB.
 */
using BitmapCodec;
using Conversion;
using ImageGear.Core;
using Palettes;
using Pipelines;
using Resources;
using ColorTransform = Conversion.ColorTransform;
namespace  Imaging {
	internal sealed class ConversionDispatcher {
		/// <summary>
		/// Searched in order by FindStrategy; the first whose Accepts returns true wins.
		/// </summary>
		private static readonly System.Collections.ArrayList strategies;

		static ConversionDispatcher() {
			strategies = new System.Collections.ArrayList();
			strategies.Add(DirectConversionStrategy.Instance);
			strategies.Add(IndirectConversionStrategy.Instance);
		}

		public static bool CanConvert(ImGearColorSpace source, ImGearColorSpace destination) {
			return CanConvert(source, destination, ConversionOptions.Default);
		}

		public static bool CanConvert(ImGearColorSpace source, ImGearColorSpace destination, ConversionOptions options) {
			IConversionStrategy strategy = FindStrategy(options);
			return strategy != null && strategy.CanConvert(source, destination);
		}

		public static bool CanConvert(ImGearColorSpace source, int[] sourceDepths, ImGearColorSpace destination, int[] destinationDepths) {
			return CanConvert(source, sourceDepths, destination, destinationDepths, ConversionOptions.Default);
		}

		public static bool CanConvert(ImGearColorSpace source, int[] sourceDepths, ImGearColorSpace destination, int[] destinationDepths, ConversionOptions options) {
			IConversionStrategy strategy = FindStrategy(options);
			return strategy != null && strategy.CanConvert(source, sourceDepths, destination, destinationDepths);
		}

		public static int[] ConvertChannelDepths(ImGearColorSpace source, int[] sourceDepths, ImGearColorSpace destination) {
			return ConvertChannelDepths(source, sourceDepths, destination, ConversionOptions.Default);
		}

		public static int[] ConvertChannelDepths(ImGearColorSpace source, int[] sourceDepths, ImGearColorSpace destination, ConversionOptions options) {
			IConversionStrategy strategy = FindStrategy(options);
			// With exactly one registered strategy accepting any options this guard passes; the
			// strategy's ConvertChannelDepths can still return null.
			EnsureFound(strategy);
			return strategy.ConvertChannelDepths(source, sourceDepths, destination);
		}

		public static int[] GetChannelDepths(ImGearRasterPage page, ImGearColorSpace destination) {
			return ConvertChannelDepths(page.DIB.ColorSpace, page.DIB.ChannelDepths, destination);
		}

		public static int[] GetChannelDepths(ImGearRasterPage page, ImGearColorSpace destination, ConversionOptions options) {
			return ConvertChannelDepths(page.DIB.ColorSpace, page.DIB.ChannelDepths, destination, options);
		}

		public static ColorTransform CreateTransform(ImGearColorSpace source, object palette, int[] sourceDepths, ImGearColorSpace destination, int[] destinationDepths, ConversionOptions options) {
			return CreateTransform(source, palette, sourceDepths, destination, destinationDepths, options, ColorTransform.TransformContext.Default);
		}

		public static ColorTransform CreateTransform(ImGearColorSpace source, object palette, int[] sourceDepths, ImGearColorSpace destination, int[] destinationDepths, ConversionOptions options, ColorTransform.TransformContext context) {
			IConversionStrategy strategy = FindStrategy(options);
			EnsureFound(strategy);
			return strategy.CreateTransform(source, palette, sourceDepths, destination, destinationDepths, context);
		}

		public static ColorTransform BuildTransform(ImGearRasterPage page, ImGearColorSpace destination) {
			return BuildTransform(page, destination, ConversionOptions.Default);
		}

		public static ColorTransform BuildTransform(ImGearRasterPage page, ImGearColorSpace destination, ConversionOptions options) {
			int[] depths = ConvertChannelDepths(page.DIB.ColorSpace, page.DIB.ChannelDepths, destination, options);
			// The strategy returns null when the planned depths fail its own CanConvert check;
			// this turns that into the conversion-unavailable error.
			EnsureFound(depths);
			return BuildTransform(page, destination, depths, options);
		}

		public static ColorTransform BuildTransform(ImGearRasterPage page, ImGearColorSpace destination, ColorTransform.TransformContext context) {
			int[] depths = ConvertChannelDepths(page.DIB.ColorSpace, page.DIB.ChannelDepths, destination);
			EnsureFound(depths);
			return BuildTransform(page, destination, depths, ConversionOptions.Default, context);
		}

		public static ColorTransform BuildTransform(ImGearRasterPage page, ImGearColorSpace destination, int[] depths) {
			return BuildTransform(page, destination, depths, ConversionOptions.Default);
		}

		public static ColorTransform BuildTransform(ImGearRasterPage page, ImGearColorSpace destination, int[] depths, ConversionOptions options) {
			return BuildTransform(page, destination, depths, options, ColorTransform.TransformContext.Default);
		}

		public static ColorTransform BuildTransform(ImGearRasterPage page, ImGearColorSpace destination, int[] depths, ConversionOptions options, ColorTransform.TransformContext context) {
			// Both extra stages are off for DirectOnly, the only case that yields a direct
			// transform, so its rejecting setters are never reached from here; a context whose
			// Used flag is already set also turns the matching stage off.
			bool useProfile = !options.DirectOnly && !context.UsedProfileTransform && ProfileTransformHelper.RequiresProfileConversion(page, destination);
			bool useOperation = !options.DirectOnly && !context.UsedLutTransform && OperationFactory.RequiresCompositing(page, destination);
			// context is a copy, so these changes reach only the transforms built below; with
			// UsedProfileTransform set, IndirectTransform skips its own profile check and takes
			// ForcedDepth as its bit count unless either side's color is I.
			if (useProfile) {
				context.ForcedDepth = ProfileTransformHelper.DefaultAlignment;
				context.UsedProfileTransform = true;
			}
			if (useOperation) {
				// When both stages apply they share one forced depth, so the profile alignment
				// must equal the compositing layout's bit count.
				Guard.RequireTrue(!useProfile || ProfileTransformHelper.DefaultAlignment == OperationFactory.DefaultLayout.Bits);
				// IndirectTransform then starts with an EmptyOperation first stage and, with
				// ApplyExtras, widens the extra channels to the forced depth too.
				context.UsedLutTransform = true;
				context.ForcedDepth = OperationFactory.DefaultLayout.Bits;
				context.ApplyExtras = true;
			}
			ColorTransform transform = CreateTransform(page.DIB.ColorSpace, GetPalette(page), page.DIB.ChannelDepths, destination, depths, options, context);
			if (useProfile) {
				try {
					// Replaces the no-op second stage the transform was built with, using the
					// transform's chosen layout and the page's profile.
					transform.SetSecondStage(ProfileTransformHelper.CreateProfileTransform(transform.GetLayout(), page.ColorProfile, destination));
				} catch (ImGearException exception) {
					// Only an unreadable profile is recovered: the flag is reset and the transform
					// rebuilt so it chooses its own second stage; ForcedDepth stays as set above.
					if (exception.ErrorCode != ImGearErrorCodes.CANT_READ_PROFILE) {
						throw;
					}
					context.UsedProfileTransform = false;
					transform = CreateTransform(page.DIB.ColorSpace, GetPalette(page), page.DIB.ChannelDepths, destination, depths, options, context);
				}
			}
			if (useOperation && (page.DIB.ColorSpace.Color != ImGearColorSpaceIDs.I || (!page.DIB.ColorSpace.ContainsExtra || destination.Color != ImGearColorSpaceIDs.I))) {
				transform.SetFirstStage(OperationFactory.Create(transform.GetLayout(), page));
			}
			return transform;
		}

		private static IConversionStrategy FindStrategy(ConversionOptions options) {
			foreach (IConversionStrategy strategy in strategies) {
				if (strategy.Accepts(options)) {
					return strategy;
				}
			}
			return null;
		}

		public static void VerifyWithOptions(ImGearColorSpace source, object palette, int[] sourceDepths, ImGearColorSpace destination, int[] destinationDepths, ConversionOptions options) {
			Verify(FindStrategy(options), source, palette, sourceDepths, destination, destinationDepths);
		}

		public static void Verify(IConversionStrategy strategy, ImGearColorSpace source, object palette, int[] sourceDepths, ImGearColorSpace destination, int[] destinationDepths) {
			Guard.RequireNotNull(strategy);
			Guard.RequireNotNull(sourceDepths);
			Guard.RequireNotNull(destinationDepths);
			Guard.RequireTrue(strategy.CanConvert(source, sourceDepths, destination, destinationDepths), ResourceStrings.ConversionNotSupported());
			if (ImGearColorSpaceIDs.I == source.Color) {
				Guard.RequireNotNull(palette, ResourceStrings.PaletteRequired());
			}
		}

		public static object GetPalette(ImGearDIB dib) {
			if (3 != (int)dib.ColorSpace.Color) {
				return null;
			}
			return dib.Palette;
		}

		public static object GetPalette(ImGearRasterPage page) {
			return GetPalette(page.DIB);
		}

		/// <summary>
		/// Returns a copy of an ImGearRGBQuad array, so a DIB given the copy does not share the
		/// transform's array; any other object, or null, gives null.
		/// </summary>
		public static object ClonePalette(object palette) {
			if (palette != null && palette is ImGearRGBQuad[]) {
				return (palette as ImGearRGBQuad[]).Clone();
			}
			return null;
		}

		public static void SetPalette(ImGearDIB dib, object palette) {
			if (3 == (int)dib.ColorSpace.Color) {
				dib.Palette = (ImGearRGBQuad[])palette;
			}
		}

		public static void SetPalette(ImGearRasterPage page, object palette) {
			SetPalette(page.DIB, palette);
		}

		/// <summary>
		/// Run by both transforms after a page is converted: drops the palette of a DIB whose ID is
		/// not 3, then calls ClearMismatchedProfile on the page.
		/// </summary>
		public static void ClearPalette(ImGearRasterPage page) {
			if (3 != (int)page.DIB.ColorSpace.Color) {
				page.DIB.Palette = null;
			}
			ProfileTransformHelper.ClearMismatchedProfile(page);
		}

		/// <summary>
		/// Turns a null strategy or depth plan into the conversion-unavailable error.
		/// </summary>
		private static void EnsureFound(object value) {
			Guard.RequireNotNull(value, ResourceStrings.ConversionUnavailable());
		}

		public struct ConversionOptions {
			public static readonly ConversionOptions Default;
			/// <summary>
			/// Default has DirectOnly false and so selects the indirect strategy.
			/// </summary>
			public bool DirectOnly;

			static ConversionOptions() {
			}
		}

		public interface IConversionStrategy {
			bool Accepts(ConversionOptions options);
			bool CanConvert(ImGearColorSpace source, ImGearColorSpace destination);
			bool CanConvert(ImGearColorSpace source, int[] sourceDepths, ImGearColorSpace destination, int[] destinationDepths);
			int[] ConvertChannelDepths(ImGearColorSpace source, int[] sourceDepths, ImGearColorSpace destination);
			ColorTransform CreateTransform(ImGearColorSpace source, object palette, int[] sourceDepths, ImGearColorSpace destination, int[] destinationDepths, ColorTransform.TransformContext context);
		}
	}
}
