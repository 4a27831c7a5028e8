/*
 * Chooses, from a list of candidate channel layouts, the color space and bit depths a page's DIB
 * is saved in, then fills a ConversionContext whose callbacks read rows in that form. PrepareSave
 * and PrepareSaveWithFlag build settings for BuildSaveResult, which filters candidates, calls
 * SelectConversion and then sets pass-through, flags, depths, transform, row callbacks and palette
 * in that order. SelectConversion first tries TryFindConversionWithPalette, then an RGB retry for
 * indexed sources, and finally scores every candidate with MatchDepths, GetLevelKind and
 * IsBetterCandidate. The Layout and Mapper callbacks depend on the Stream, Source and Destination
 * that the setup methods place on the context, so they work only after setup. TraceEnabled gates
 * all tracing together with a per-call flag.
 */
using System;
using System.Collections;
using Annotations.Model;
using App.ByteConversion;
using BitmapCodec;
using Conversion;
using ImageGear.Core;
using ImageGear.Formats;
using Imaging;
using Palettes;
using Resources;
using ColorTransform = Conversion.ColorTransform;

namespace App.Core
{
	internal class ConversionMatcher
	{
		/// <summary>
		/// Ordered from best to worst: SelectConversion uses the ordinal as a score where lower is
		/// preferred, so Identical scores 0 and Approximate 7. Reordering members changes which
		/// candidate wins and what DIRECT_MATCH and NO_QUALITY_LOSS accept.
		/// </summary>
		public enum MatchKind
		{
			Identical,
			Prefix,
			Remainder,
			Padded,
			Widened,
			Reordered,
			Mismatch,
			Approximate
		}

		/// <summary>
		/// Trace messages are written only when this static switch and the per-call trace flag are
		/// both true.
		/// </summary>
		internal static bool TraceEnabled = false;

		/// <summary>
		/// Color channels plus one for alpha, plus one more whatever the number of extra channels,
		/// e.g. RGB with alpha and two extras gives 5.
		/// </summary>
		public static int CountChannels(ImGearColorSpace space)
		{
			int count = space.ColorChannelCount;
			if (space.ContainsAlpha)
			{
				count++;
			}
			if (space.ContainsExtra)
			{
				count++;
			}
			return count;
		}

		/// <summary>
		/// Sums only the leading color and alpha depths and ignores the extra-channel depths after
		/// them, so depths must hold at least that many entries.
		/// </summary>
		private static int SumColorDepths(ImGearColorSpace space, int[] depths)
		{
			int total = 0;
			int count = space.ColorChannelCount;
			if (space.ContainsAlpha)
			{
				count++;
			}
			for (int j = 0; j < count; j++)
			{
				total += depths[j];
			}
			return total;
		}

		public static int CountChannelsWithAlpha(ImGearColorSpace space)
		{
			int count = space.ColorChannelCount;
			if (space.ContainsAlpha)
			{
				count++;
			}
			return count;
		}

		private static int SumDepths(int[] depths)
		{
			int total = 0;
			for (int j = 0; j < depths.Length; j++)
			{
				total += depths[j];
			}
			return total;
		}

		/// <summary>
		/// Compares source depths with a candidate's depths, or with only a bit budget maxTotal
		/// when targetDepths is null, and grades the fit. loss carries the bit cost and
		/// resultDepths the depths to use, with null meaning the depths stay unchanged.
		/// </summary>
		private static MatchKind MatchDepths(ImGearColorSpace space, int[] sourceDepths, int[] targetDepths, int maxTotal, out int[] resultDepths, out int loss)
		{
			resultDepths = null;
			loss = 0;
			// Budget-only case: keep everything if it fits, otherwise cut trailing extra channels,
			// otherwise squeeze the color channels.
			if (targetDepths == null)
			{
				if (SumDepths(sourceDepths) <= maxTotal)
				{
					return MatchKind.Identical;
				}
				int total = SumColorDepths(space, sourceDepths);
				int count = CountChannelsWithAlpha(space);
				if (total <= maxTotal)
				{
					// Adds extra channels in order until one overflows; that channel and all after
					// it are cut, e.g. depths 8,8,8,8,8 for RGB with two extras and maxTotal 32
					// keep 8,8,8,8 with loss 8.
					for (; count < sourceDepths.Length; count++)
					{
						total += sourceDepths[count];
						if (total > maxTotal)
						{
							break;
						}
					}
					resultDepths = new int[count];
					Array.Copy(sourceDepths, 0, resultDepths, 0, count);
					while (count < sourceDepths.Length)
					{
						loss += sourceDepths[count];
						count++;
					}
					return MatchKind.Remainder;
				}
				// The color channels alone exceed the budget, so maxTotal is split evenly by
				// integer division, e.g. RGB 8,8,8 with maxTotal 12 gives 4,4,4 and loss 12. Extra
				// channels are dropped without adding to loss.
				int share = maxTotal / count;
				resultDepths = new int[count];
				for (int j = 0; j < count; j++)
				{
					resultDepths[j] = share;
					int excess = sourceDepths[j] - share;
					if (excess > 0)
					{
						loss += excess;
					}
				}
				return MatchKind.Approximate;
			}
			// gain counts bits the target adds and shortfall bits it removes over color and alpha
			// channels, e.g. source 5,6,5 against target 8,8,8 gives gain 8 and shortfall 0.
			int gain = 0;
			int shortfall = 0;
			int channel = CountChannelsWithAlpha(space);
			for (int k = 0; k < channel; k++)
			{
				int difference = targetDepths[k] - sourceDepths[k];
				if (difference >= 0)
				{
					gain += difference;
				}
				else
				{
					shortfall -= difference;
				}
			}
			// Every source extra channel is compared with the single depth at the target's first
			// extra slot.
			int extraDepth = 0;
			if (channel < sourceDepths.Length)
			{
				extraDepth = targetDepths[channel];
			}
			int targetTotal = SumColorDepths(space, targetDepths);
			// Snapshot of the shortfall from color and alpha channels only, taken before extra
			// channels add to shortfall.
			int colorShortfall = shortfall;
			// Keeps source extra channels while the running target total stays within maxTotal;
			// the first one that overflows ends the loop, and it and the rest count in full as
			// shortfall below.
			while (channel < sourceDepths.Length)
			{
				targetTotal += extraDepth;
				if (targetTotal > maxTotal)
				{
					break;
				}
				int extraDifference = extraDepth - sourceDepths[channel];
				if (extraDifference >= 0)
				{
					gain += extraDifference;
				}
				else
				{
					shortfall -= extraDifference;
				}
				channel++;
			}
			for (; channel < sourceDepths.Length; channel++)
			{
				shortfall += sourceDepths[channel];
			}
			// Identical leaves resultDepths null, so the caller keeps the source depths.
			if (shortfall == 0 && gain == 0)
			{
				return MatchKind.Identical;
			}
			resultDepths = new int[channel];
			Array.Copy(targetDepths, 0, resultDepths, 0, targetDepths.Length);
			for (int m = targetDepths.Length; m < channel && resultDepths.Length < channel; m++)
			{
				resultDepths[channel] = extraDepth;
			}
			// Only widening happened: Prefix, with loss set to the bits gained.
			if (shortfall == 0)
			{
				loss = gain;
				return MatchKind.Prefix;
			}
			// Color channels fit but extras were narrowed or dropped: Remainder, with loss being
			// the whole shortfall.
			if (colorShortfall == 0)
			{
				loss = shortfall;
				return MatchKind.Remainder;
			}
			// Color channels lose bits, and loss counts only that color shortfall.
			loss = colorShortfall;
			return MatchKind.Approximate;
		}

		/// <summary>
		/// Copies the candidate depths. When both sides have extra channels but the source has
		/// more, as counted by GetExtraChannelCount, the copy grows by the difference, repeating
		/// its last depth, and total is recomputed. For example, candidate 8,8,8,8 with one extra
		/// against a source with three gives 8,8,8,8,8,8 and total 48; otherwise total stays
		/// spec.Total.
		/// </summary>
		public static void AdjustExtraChannels(ColorSpaceInfo info, ChannelSpec spec, out int[] depths, out int total)
		{
			depths = (int[])spec.BitDepths.Clone();
			total = spec.Total;
			if (info.ColorSpace.ContainsExtra && spec.Space.ContainsExtra)
			{
				int sourceExtraCount = info.ColorSpace.GetExtraChannelCount(info.ChannelDepths.Length);
				int specExtraCount = spec.Space.GetExtraChannelCount(spec.BitDepths.Length);
				if (sourceExtraCount > specExtraCount)
				{
					int oldLength = depths.Length;
					depths = (int[])ArrayCodec.ResizeArray(depths, (spec.BitDepths.Length + sourceExtraCount) - specExtraCount);
					for (int i = oldLength; i < depths.Length; i++)
					{
						depths[i] = depths[oldLength - 1];
					}
					total = 0;
					for (int j = 0; j < depths.Length; j++)
					{
						total += depths[j];
					}
				}
			}
		}

		/// <summary>
		/// With no palette, sourceIsGrayPalette is false, so the gray-ramp rules never apply.
		/// </summary>
		public static bool FindBestConversion(ColorSpaceInfo info, ConversionContext result, ArrayList candidates)
		{
			return TryFindConversionWithPalette(info, result, candidates, (ImGearRGBQuad[])null);
		}

		/// <summary>
		/// Looks for a candidate needing no real conversion: the same color space with Identical or
		/// Prefix depths, or one of the two allowed crossings between gray and indexed. On success
		/// it writes Tag, Transparency, Depths and, for a crossing, Space into result and returns
		/// true. Otherwise it leaves result untouched and returns false.
		/// </summary>
		public static bool TryFindConversionWithPalette(ColorSpaceInfo info, ConversionContext result, ArrayList candidates, ImGearRGBQuad[] palette)
		{
			int bestIndex = -1;
			int bestLoss = -1;
			int[] bestDepths = null;
			bool toIndexed = false;
			bool toGray = false;
			// True for an indexed source whose palette passes IsLinearAscendingRamp; such a source
			// may be written as gray instead.
			bool sourceIsGrayPalette = info.ColorSpace.Color == ImGearColorSpaceIDs.I && palette != null && PaletteHelper.IsLinearAscendingRamp(palette);
			bool found = false;
			// The scan ends at the first same-space Identical match, except for a gray-ramp
			// indexed source, so candidate order decides between equal matches.
			for (int i = 0; i < candidates.Count && !found; i++)
			{
				ChannelSpec spec = (ChannelSpec)candidates[i];
				int[] matchedDepths;
				int loss;
				if (spec.Space.Value == info.ColorSpace.Value)
				{
					int[] specDepths = (int[])spec.BitDepths.Clone();
					int specTotal = spec.Total;
					if (info.ColorSpace.ContainsExtra && spec.Space.ContainsExtra)
					{
						AdjustExtraChannels(info, spec, out specDepths, out specTotal);
					}
					MatchKind kind = MatchDepths(spec.Space, info.ChannelDepths, specDepths, specTotal, out matchedDepths, out loss);
					switch (kind)
					{
					case MatchKind.Identical:
						// For a gray-ramp source, a gray target already chosen is kept over an
						// identical indexed one.
						if (spec.Space.Color == ImGearColorSpaceIDs.I && sourceIsGrayPalette && loss == 0 && toGray)
						{
							continue;
						}
						toIndexed = false;
						toGray = false;
						bestLoss = loss;
						bestIndex = i;
						bestDepths = null;
						// For a gray-ramp indexed source the scan keeps going, so a later gray
						// candidate can replace this match.
						if (spec.Space.Color != ImGearColorSpaceIDs.I || !sourceIsGrayPalette)
						{
							found = true;
						}
						break;
					case MatchKind.Prefix:
						// Prefix wins with less widening, or with equal widening when the current
						// best is a crossing to indexed.
						if (bestIndex == -1 || loss < bestLoss || (loss == bestLoss && toIndexed))
						{
							bestLoss = loss;
							bestIndex = i;
							bestDepths = matchedDepths;
							toIndexed = false;
							toGray = false;
						}
						break;
					}
					continue;
				}
				// Other color spaces are skipped. Across spaces, only gray of at most 8 bits to
				// indexed, or gray-ramp indexed to gray, is tried.
				if ((spec.Space.Value != ImGearColorSpaceIDs.I || info.ColorSpace.Value != ImGearColorSpaceIDs.Gy || info.ChannelDepths[0] > 8)
					&& !(spec.Space.Value == ImGearColorSpaceIDs.Gy && info.ColorSpace.Value == ImGearColorSpaceIDs.I && sourceIsGrayPalette))
				{
					continue;
				}
				int[] convertedDepths;
				int convertedLoss;
				// Depths are matched in the source's own color space against the candidate's
				// depths.
				switch (MatchDepths(info.ColorSpace, info.ChannelDepths, spec.BitDepths, spec.Total, out convertedDepths, out convertedLoss))
				{
				// A crossing Identical replaces any earlier best without comparing loss, and it
				// does not end the scan.
				case MatchKind.Identical:
					bestLoss = 0;
					bestIndex = i;
					bestDepths = null;
					toIndexed = spec.Space.Value == ImGearColorSpaceIDs.I;
					toGray = spec.Space.Value == ImGearColorSpaceIDs.Gy;
					break;
				case MatchKind.Prefix:
					if (bestIndex == -1 || convertedLoss < bestLoss)
					{
						bestLoss = convertedLoss;
						bestIndex = i;
						bestDepths = convertedDepths;
						toIndexed = spec.Space.Value == ImGearColorSpaceIDs.I;
						toGray = spec.Space.Value == ImGearColorSpaceIDs.Gy;
					}
					break;
				}
			}
			// Depths stays null for Identical, meaning the source depths are kept.
			if (bestIndex >= 0)
			{
				result.Tag = ((ChannelSpec)candidates[bestIndex]).Tag;
				result.Transparency = ((ChannelSpec)candidates[bestIndex]).Transform;
				result.Depths = bestDepths;
				if (toIndexed || toGray)
				{
					result.Space.Value = ((ChannelSpec)candidates[bestIndex]).Space.Value;
				}
				return true;
			}
			return false;
		}

		/// <summary>
		/// True when the source has alpha, the target lacks it, and both IDs agree in their low 8
		/// bits.
		/// </summary>
		private static bool GainsAlpha(ImGearColorSpace target, ImGearColorSpace source)
		{
			return source.ContainsAlpha && !target.ContainsAlpha && ((int)source.Value & 0xFF) == ((int)target.Value & 0xFF);
		}

		/// <summary>
		/// Same low-byte test as GainsAlpha, but here both spaces carry alpha.
		/// </summary>
		private static bool SharesAlpha(ImGearColorSpace target, ImGearColorSpace source)
		{
			return source.ContainsAlpha && target.ContainsAlpha && ((int)source.Value & 0xFF) == ((int)target.Value & 0xFF);
		}

		/// <summary>
		/// Maps the masked color IDs of source and candidate to FillMode groups through modes, then
		/// reads levels[source group, target group]. Equal IDs short-circuit to Exact, and Unknown
		/// on either side gives Unsupported.
		/// </summary>
		private static LevelKind GetLevelKind(ImGearDIB dib, ChannelSpec spec)
		{
			FillMode[] modes = new FillMode[12]
			{
				FillMode.Unknown,
				FillMode.Quaternary,
				FillMode.Primary,
				FillMode.Secondary,
				FillMode.Other,
				FillMode.Other,
				FillMode.Other,
				FillMode.Other,
				FillMode.Other,
				FillMode.Other,
				FillMode.Other,
				FillMode.Other
			};
			LevelKind[,] levels = new LevelKind[6, 6]
			{
				{
					LevelKind.Exact,
					LevelKind.Exact,
					LevelKind.Unsupported,
					LevelKind.Exact,
					LevelKind.Close,
					LevelKind.Unsupported
				},
				{
					LevelKind.Partial,
					LevelKind.Exact,
					LevelKind.Unsupported,
					LevelKind.Exact,
					LevelKind.Close,
					LevelKind.Unsupported
				},
				{
					LevelKind.Exact,
					LevelKind.Exact,
					LevelKind.Unsupported,
					LevelKind.Exact,
					LevelKind.Close,
					LevelKind.Unsupported
				},
				{
					LevelKind.Partial,
					LevelKind.Reduced,
					LevelKind.Unsupported,
					LevelKind.Exact,
					LevelKind.Close,
					LevelKind.Unsupported
				},
				{
					LevelKind.Partial,
					LevelKind.Reduced,
					LevelKind.Unsupported,
					LevelKind.Close,
					LevelKind.Close,
					LevelKind.Unsupported
				},
				{
					LevelKind.Unsupported,
					LevelKind.Unsupported,
					LevelKind.Unsupported,
					LevelKind.Unsupported,
					LevelKind.Unsupported,
					LevelKind.Unsupported
				}
			};
			ImGearColorSpaceIDs sourceColor = new ColorSpaceInfo(dib).ColorSpace.Value & ImGearColorSpaceIDs.ColorMask;
			ImGearColorSpaceIDs targetColor = spec.Space.Value & ImGearColorSpaceIDs.ColorMask;
			if (sourceColor == targetColor)
			{
				return LevelKind.Exact;
			}
			if (sourceColor == ImGearColorSpaceIDs.Unknown || targetColor == ImGearColorSpaceIDs.Unknown)
			{
				return LevelKind.Unsupported;
			}
			// IDs outside the bounds of modes fall to FillMode.Unknown instead of indexing past
			// the array.
			FillMode sourceMode;
			if (0 > (int)sourceColor || (int)sourceColor > modes.Length - 1)
			{
				sourceMode = FillMode.Unknown;
			}
			else
			{
				sourceMode = modes[(int)sourceColor];
			}
			FillMode targetMode;
			if (0 > (int)targetColor || (int)targetColor > modes.Length - 1)
			{
				targetMode = FillMode.Unknown;
			}
			else
			{
				targetMode = modes[(int)targetColor];
			}
			return levels[(int)sourceMode, (int)targetMode];
		}

		private static bool DropsExtraChannels(ImGearDIB dib, ChannelSpec spec)
		{
			return dib.ColorSpace.ContainsExtra && !spec.Space.ContainsExtra;
		}

		/// <summary>
		/// Decides whether a candidate beats best in this order: lower LevelKind, then lower score
		/// (MatchKind ordinal), then loss, then extra-channel handling. A full tie keeps the
		/// earlier candidate.
		/// </summary>
		private static bool IsBetterCandidate(int score, LevelKind level, int loss, bool dropsExtra, int alphaDepth, ConversionState best)
		{
			if (best.Last == -1)
			{
				return true;
			}
			if (level != best.Mapping)
			{
				if (level < best.Mapping)
				{
					return true;
				}
				return false;
			}
			if (score < best.Width)
			{
				return true;
			}
			if (score > best.Width)
			{
				return false;
			}
			if (score == best.Width)
			{
				// When both losses are non-negative, loss plus dropped alpha depth is compared
				// with best.Count plus best.Index, which SelectConversion fills with the best's
				// alpha depth. For example, loss 2 with alpha 8 (10) loses to loss 4 with alpha 0
				// (4).
				if (loss >= 0 && best.Count >= 0)
				{
					int total = loss + alphaDepth;
					int bestTotal = best.Count + best.Index;
					if (total < bestTotal)
					{
						return true;
					}
					if (total > bestTotal)
					{
						return false;
					}
				}
				else if (loss <= 0 && best.Count <= 0)
				{
					if (loss > best.Count)
					{
						return true;
					}
					if (loss < best.Count)
					{
						return false;
					}
				}
				else if (loss * best.Count < 0)
				{
					return loss < 0;
				}
			}
			// Still tied: prefer a candidate that keeps extra channels over a best that drops
			// them.
			if (!dropsExtra && best.Done)
			{
				return true;
			}
			return false;
		}

		/// <summary>
		/// Picks the candidate for dib in three stages: a direct match, an RGB retry for indexed
		/// sources, then scoring of every candidate. The first two stages return only in DEFAULT
		/// mode; otherwise the scored result must pass the mode limits below. Returns null when no
		/// candidate is usable.
		/// </summary>
		public static ConversionContext SelectConversion(ImGearDIB dib, ArrayList candidates, ImGearRasterConversionModes mode, bool trace)
		{
			ColorSpaceInfo info = new ColorSpaceInfo(dib);
			ConversionContext result = new global::A.XY(); // the short-named context the format parts cast to
			if (TryFindConversionWithPalette(info, result, candidates, dib.Palette) && mode == ImGearRasterConversionModes.DEFAULT)
			{
				if (TraceEnabled && trace)
				{
					DebugLog.WriteDebug(ResourceStrings.DirectMatchMessage());
				}
				return result;
			}
			// For an indexed source, try again as if the palette were expanded to RGB, keeping the
			// source's bits above the low byte; the & binds before the |.
			if ((info.ColorSpace.Value & ImGearColorSpaceIDs.ColorMask) == ImGearColorSpaceIDs.I)
			{
				ImGearColorSpace rgbSpace = new ImGearColorSpace(ImGearColorSpaceIDs.RGB | info.ColorSpace.Value & (ImGearColorSpaceIDs)(-256));
				int[] rgbDepths = ConversionDispatcher.ConvertChannelDepths(info.ColorSpace, info.ChannelDepths, rgbSpace);
				if (rgbDepths != null && FindBestConversion(new ColorSpaceInfo(rgbSpace, rgbDepths), result, candidates) && mode == ImGearRasterConversionModes.DEFAULT)
				{
					result.Space = rgbSpace;
					if (TraceEnabled && trace)
					{
						DebugLog.WriteDebug(ResourceStrings.RgbMatchMessage());
					}
					return result;
				}
			}
			// A fresh context is needed because the direct attempts above may have written fields
			// into result even when mode was not DEFAULT.
			result = new global::A.XY();
			ConversionState best = new ConversionState();
			for (int i = 0; i < candidates.Count; i++)
			{
				ChannelSpec spec = (ChannelSpec)candidates[i];
				int[] depths;
				// When the space differs, depths are converted into the candidate's space, and
				// candidates for which ConvertChannelDepths returns null are skipped.
				if (spec.Space.Value != info.ColorSpace.Value)
				{
					depths = ConversionDispatcher.ConvertChannelDepths(info.ColorSpace, info.ChannelDepths, spec.Space);
					if (depths == null)
					{
						continue;
					}
					// Indexed targets keep the source's first depth instead of the converted one.
					if ((spec.Space.Value & ImGearColorSpaceIDs.ColorMask) == ImGearColorSpaceIDs.I)
					{
						depths[0] = info.ChannelDepths[0];
					}
				}
				else
				{
					depths = info.ChannelDepths;
				}
				// A candidate with extra channels is unusable for a source without them.
				if (spec.Space.ContainsExtra && !info.ColorSpace.ContainsExtra)
				{
					continue;
				}
				int[] specDepths = (int[])spec.BitDepths.Clone();
				int specTotal = spec.Total;
				if (info.ColorSpace.ContainsExtra && spec.Space.ContainsExtra)
				{
					AdjustExtraChannels(info, spec, out specDepths, out specTotal);
				}
				int[] matchedDepths;
				int loss;
				MatchKind kind = MatchDepths(spec.Space, depths, specDepths, specTotal, out matchedDepths, out loss);
				// Across spaces, a non-Approximate result is reclassified. Both spaces with alpha
				// and the same low byte gives Widened, and alpha only in the source gives
				// Reordered. IDs equal apart from bit 0x400 (mask -1025) give Padded; anything
				// else is Mismatch.
				if (kind != MatchKind.Approximate && spec.Space.Value != info.ColorSpace.Value)
				{
					kind = ((!SharesAlpha(spec.Space, info.ColorSpace)) ? ((!GainsAlpha(spec.Space, info.ColorSpace)) ? ((((int)spec.Space.Value & -1025) != ((int)info.ColorSpace.Value & -1025)) ? MatchKind.Mismatch : MatchKind.Padded) : MatchKind.Reordered) : MatchKind.Widened);
				}
				switch (kind)
				{
				case MatchKind.Mismatch:
					// Mismatch loss is the color channel difference, e.g. an RGB source to a gray
					// candidate gives 2, and gray to RGB gives -2.
					loss = info.ColorSpace.ColorChannelCount - spec.Space.ColorChannelCount;
					break;
				case MatchKind.Prefix:
				case MatchKind.Remainder:
				case MatchKind.Approximate:
					break;
				default:
					loss = 0;
					break;
				}
				int score = (int)kind;
				LevelKind level = GetLevelKind(dib, spec);
				bool dropsExtra = DropsExtraChannels(dib, spec);
				// The alpha depth counts as lost only when the candidate drops the source's alpha.
				int alphaDepth = ((!dib.ColorSpace.ContainsAlpha || spec.Space.ContainsAlpha) ? 0 : dib.ChannelDepths[dib.ColorSpace.AlphaIndex]);
				if (TraceEnabled && trace && best.Last >= 0)
				{
					LogCandidate(ResourceStrings.CurrentBestLabel(), candidates[best.Last] as ChannelSpec, best.Width, best.Mapping, best.Count, best.Done);
					LogCandidate(ResourceStrings.CandidateLabel(), spec, score, level, loss, dropsExtra);
				}
				if (IsBetterCandidate(score, level, loss, dropsExtra, alphaDepth, best))
				{
					if (TraceEnabled && trace && best.Last >= 0)
					{
						DebugLog.WriteDebug(ResourceStrings.CandidateAcceptedMessage());
					}
					best.Last = i;
					best.Width = score;
					best.Count = loss;
					best.Mapping = level;
					best.Done = dropsExtra;
					best.Index = alphaDepth;
					// The stored depths are the matched depths when MatchDepths produced some,
					// null when the source depths are used unchanged, and otherwise the converted
					// depths.
					if (matchedDepths != null)
					{
						best.Values = matchedDepths;
					}
					else if (depths == info.ChannelDepths)
					{
						best.Values = null;
					}
					else
					{
						best.Values = depths;
					}
				}
				else if (TraceEnabled && trace && best.Last >= 0)
				{
					DebugLog.WriteDebug(ResourceStrings.CandidateRejectedMessage());
				}
			}
			// DIRECT_MATCH accepts only score 0 (Identical), while NO_QUALITY_LOSS also accepts 1
			// (Prefix).
			if (mode != ImGearRasterConversionModes.DEFAULT)
			{
				if (mode == ImGearRasterConversionModes.DIRECT_MATCH)
				{
					if (best.Width != 0)
					{
						return null;
					}
				}
				else if (mode == ImGearRasterConversionModes.NO_QUALITY_LOSS && best.Width != 0 && best.Width != 1)
				{
					return null;
				}
			}
			if (best.Last == -1)
			{
				return null;
			}
			ChannelSpec chosen = (ChannelSpec)candidates[best.Last];
			// Space is written only for a change of color space.
			if (chosen.Space.Value != info.ColorSpace.Value)
			{
				result.Space = chosen.Space;
			}
			result.Depths = best.Values;
			result.Tag = ((ChannelSpec)candidates[best.Last]).Tag;
			result.Transparency = ((ChannelSpec)candidates[best.Last]).Transform;
			if ((TraceEnabled && best.Last >= 0) & trace)
			{
				LogCandidate(ResourceStrings.SelectedLabel(), candidates[best.Last] as ChannelSpec, best.Width, best.Mapping, best.Count, best.Done);
			}
			return result;
		}

		/// <summary>
		/// Writes the candidate's space and each channel depth at info level, then the score with
		/// its MatchKind name, level, loss and extra-channel flag at debug level.
		/// </summary>
		internal static void LogCandidate(string label, ChannelSpec spec, int score, LevelKind level, int loss, bool dropsExtra)
		{
			DebugLog.WriteInfo(string.Format(ResourceStrings.CandidateFormat(), label, spec.Space.Value));
			for (int i = 0; i < spec.BitDepths.Length; i++)
			{
				DebugLog.WriteInfo(string.Format(ResourceStrings.ChannelDepthFormat(), spec.BitDepths[i]));
			}
			DebugLog.WriteDebug(string.Format(ResourceStrings.ScoreFormat(), score, (MatchKind)score, level, loss, dropsExtra));
		}

		/// <summary>
		/// ProcessCallback form that hands back the row from GetRaster as is.
		/// </summary>
		public static ImGearArrayRef GetRasterRef(ImGearDIB dib, int row, ConversionContext context)
		{
			return dib.GetRaster(row);
		}

		/// <summary>
		/// For a partial span, the row's offset moves by start times the channel count, e.g. start
		/// 10 with three channel depths adds 30. DibBitmap rows raise INTERNAL_FAILURE here, which
		/// is why SetupDirectCallbacks uses CopyRasterRegion for them.
		/// </summary>
		public static ImGearArrayRef GetRasterRefWithOffset(ImGearDIB dib, int row, int start, int width, ConversionContext context)
		{
			ImGearArrayRef raster = dib.GetRaster(row);
			if (start != 0 || width != dib.Width)
			{
				if (dib is DibBitmap)
				{
					ImGearException.ThrowError(ImGearErrorCodes.INTERNAL_FAILURE);
				}
				raster.Offset += start * dib.ChannelDepths.Length;
			}
			return raster;
		}

		/// <summary>
		/// Copies the span given by start and width through RasterRows.CopySpan into the
		/// preallocated context.Source and returns it. Both Content values must be int[] or the
		/// casts throw InvalidCastException, and AlignedDib rows raise INTERNAL_FAILURE.
		/// </summary>
		public static ImGearArrayRef CopyRasterRegion(ImGearDIB dib, int row, int start, int width, ConversionContext context)
		{
			if (dib is AlignedDib)
			{
				ImGearException.ThrowError(ImGearErrorCodes.INTERNAL_FAILURE);
			}
			RasterRows.CopySpan((int[])(object)dib.GetRaster(row).Content, start, width, (int[])(object)context.Source.Content);
			return context.Source;
		}

		/// <summary>
		/// Runs a full row through context.Stream into context.Source, so CreateColorTransform and
		/// SetupConvertCallbacks must have run first.
		/// </summary>
		public static ImGearArrayRef CopyRaster(ImGearDIB dib, int row, ConversionContext context)
		{
			ImGearArrayRef sourceArray = dib.GetRaster(row);
			context.Stream.TransformRow(sourceArray, context.Source, dib.Width);
			return context.Source;
		}

		/// <summary>
		/// Full-width requests go through CopyRaster. Otherwise DibBitmap spans are first copied
		/// into context.Destination, other DIBs are read in place at a shifted offset, and width
		/// pixels are transformed into context.Source.
		/// </summary>
		public static ImGearArrayRef GetRegionRaster(ImGearDIB dib, int row, int start, int width, ConversionContext context)
		{
			if (start == 0 && width == dib.Width)
			{
				return CopyRaster(dib, row, context);
			}
			ImGearArrayRef raster = dib.GetRaster(row);
			ImGearArrayRef sourceArray;
			if (dib is DibBitmap)
			{
				RasterRows.CopySpan((int[])(object)raster.Content, start, width, (int[])(object)context.Destination.Content);
				sourceArray = context.Destination;
			}
			else
			{
				sourceArray = raster;
				sourceArray.Offset += start * dib.ChannelDepths.Length;
			}
			context.Stream.TransformRow(sourceArray, context.Source, width);
			return context.Source;
		}

		/// <summary>
		/// Default entry, with ForceRaster off.
		/// </summary>
		public static ConversionContext PrepareSave(ImGearPage page, ArrayList candidates, ImGearSaveOptions options, bool useColorMatch)
		{
			return PrepareSaveWithFlag(page, candidates, options, useColorMatch, false);
		}

		/// <summary>
		/// SkipProfile is forced on here, so the profile stage in CreateColorTransform may run and
		/// SetupProfileData assigns no profile.
		/// </summary>
		public static ConversionContext PrepareSaveWithFlag(ImGearPage page, ArrayList candidates, ImGearSaveOptions options, bool useColorMatch, bool forceRaster)
		{
			ConversionContext.SaveSettings settings = new ConversionContext.SaveSettings(options);
			settings.UseColorMatch = useColorMatch;
			settings.Conversions = candidates;
			settings.SkipProfile = true;
			settings.ForceRaster = forceRaster;
			return BuildSaveResult(page, settings);
		}

		/// <summary>
		/// Setup order: filter candidates, select a conversion, decide pass-through, and fill flags
		/// and depths. Only when UseColorMatch is set does it then build the row callbacks and
		/// palette. UseColorMatch also serves as SelectConversion's trace flag. Returns null when
		/// no candidate qualifies.
		/// </summary>
		public static ConversionContext BuildSaveResult(ImGearPage page, ConversionContext.SaveSettings settings)
		{
			FilterForcedSpace(ref settings);
			ConversionContext result = SelectConversion(page.DIB, settings.Conversions, settings.ConversionMode, settings.UseColorMatch);
			if (result == null)
			{
				return null;
			}
			bool passThrough;
			// Pass-through, stored in IsDisposed, needs unchanged depths and either no space
			// change, gray to indexed, or indexed with a linear ramp palette to gray.
			if (result.Depths == null)
			{
				if (result.Space.Value == ImGearColorSpaceIDs.Unknown)
				{
					passThrough = true;
				}
				else if (result.Space.Color == ImGearColorSpaceIDs.I && page.DIB.ColorSpace.Color == ImGearColorSpaceIDs.Gy)
				{
					passThrough = true;
				}
				else if (result.Space.Color == ImGearColorSpaceIDs.Gy && page.DIB.ColorSpace.Color == ImGearColorSpaceIDs.I)
				{
					passThrough = PaletteHelper.IsLinearAscendingRamp(page.DIB.Palette);
				}
				else
				{
					passThrough = false;
				}
			}
			else
			{
				passThrough = false;
			}
			result.IsDisposed = passThrough;
			// From here on, Space holds the output space.
			if (result.Space.Value == ImGearColorSpaceIDs.Unknown)
			{
				result.Space = page.DIB.ColorSpace;
			}
			result.IsFinalized = page.DIB.Signed;
			ApplyConversionFlags(result, page, settings);
			ResolveDepths(result, page);
			if (settings.UseColorMatch)
			{
				ImGearRasterPage rasterPage = (ImGearRasterPage)page;
				// A page profile that matches its color space ends pass-through when SkipProfile
				// is set, so rows go through CreateColorTransform, which applies the profile stage
				// in that case.
				if (HasMatchingProfile(rasterPage))
				{
					result.IsDisposed &= !settings.SkipProfile;
				}
				if (result.IsDisposed)
				{
					SetupDirectCallbacks(result, rasterPage, settings);
				}
				else
				{
					CreateColorTransform(result, rasterPage, settings);
					SetupConvertCallbacks(result, rasterPage, settings);
				}
				SetupProfileData(result, rasterPage, settings);
			}
			return result;
		}

		/// <summary>
		/// Keeps only candidates whose space equals ForcedSpace, and Unknown means no filter. If
		/// none remain, SelectConversion returns null.
		/// </summary>
		private static void FilterForcedSpace(ref ConversionContext.SaveSettings settings)
		{
			if (settings.ForcedSpace == ImGearColorSpaceIDs.Unknown)
			{
				return;
			}
			ArrayList arrayList = new ArrayList();
			for (int i = 0; i < settings.Conversions.Count; i++)
			{
				ChannelSpec spec = settings.Conversions[i] as ChannelSpec;
				if (spec.Space.Value == settings.ForcedSpace)
				{
					arrayList.Add(spec);
				}
			}
			settings.Conversions = arrayList;
		}

		/// <summary>
		/// Non-pass-through contexts start from ChannelSpec.Identity. If the flag from
		/// ConversionFlag.From, combined with the current Transparency, is anything else,
		/// pass-through is cancelled and a lookup table built from the page is attached.
		/// </summary>
		private static void ApplyConversionFlags(ConversionContext context, ImGearPage page, ConversionContext.SaveSettings settings)
		{
			ConversionFlag flag = ConversionFlag.From(page, context);
			if (!context.IsDisposed)
			{
				context.Transparency = ChannelSpec.Identity;
			}
			flag &= !context.Transparency;
			if (flag != ChannelSpec.Identity)
			{
				context.IsDisposed = false;
				context.Transparency = flag;
				context.Lut = MultiChannelTable.FromPage(page, context);
				context.IsFinalized = false;
			}
			if (settings.UseColorMatch && flag != ChannelSpec.Identity)
			{
				// Region width is settings.Index when positive, else the full DIB width; the
				// callback setup methods use the same rule.
				int width = 0 < settings.Index ? settings.Index : page.DIB.Width;
				context.Samples = SampleRef.Create(flag, page.DIB.ChannelDepths, width);
			}
		}

		/// <summary>
		/// Fills Depths when selection left it null. A conversion gets the page depths converted to
		/// the output space; pass-through gets a copy of the page's depths, so the page's array is
		/// not shared.
		/// </summary>
		private static void ResolveDepths(ConversionContext context, ImGearPage page)
		{
			if (context.Depths == null)
			{
				if (!context.IsDisposed)
				{
					context.Depths = ConversionDispatcher.ConvertChannelDepths(page.DIB.ColorSpace, page.DIB.ChannelDepths, context.Space);
				}
				else
				{
					context.Depths = (int[])page.DIB.ChannelDepths.Clone();
				}
			}
		}

		private static void SetupDirectCallbacks(ConversionContext context, ImGearRasterPage page, ConversionContext.SaveSettings settings)
		{
			// A positive Index other than the DIB width selects region reads, where Layout is null
			// and only Mapper is set. DibBitmap gets copy buffers because GetRasterRefWithOffset
			// rejects it.
			if (0 < settings.Index && settings.Index != page.DIB.Width)
			{
				if (page.DIB is DibBitmap)
				{
					context.Layout = null;
					context.Mapper = new RenderCallback(CopyRasterRegion);
					context.Destination = RasterRows.Allocate(page.DIB.ChannelDepths, settings.Index);
					context.Source = RasterRows.Allocate(page.DIB.ChannelDepths, settings.Index);
				}
				else
				{
					context.Layout = null;
					context.Mapper = new RenderCallback(GetRasterRefWithOffset);
				}
			}
			else
			{
				context.Layout = new ProcessCallback(GetRasterRef);
				context.Mapper = new RenderCallback(GetRasterRefWithOffset);
			}
		}

		/// <summary>
		/// Builds context.Stream for the output space and depths. With a matching page profile,
		/// SkipProfile set and profiles enabled, it adds a second stage from the page profile to
		/// the target space's default profile. When no default exists, it raises a warning and uses
		/// the page profile instead.
		/// </summary>
		private static void CreateColorTransform(ConversionContext context, ImGearPage page, ConversionContext.SaveSettings settings)
		{
			ImGearRasterPage rasterPage = (ImGearRasterPage)page;
			ColorTransform.TransformContext transformContext = default(ColorTransform.TransformContext);
			transformContext.UsedLutTransform = settings.ForceRaster;
			if (HasMatchingProfile(page) && settings.SkipProfile && ImGearColorProfileManager.EnableProfiles)
			{
				try
				{
					// profileContext is a separate copy, so the fallback build below runs without
					// the profile fields.
					ColorTransform.TransformContext profileContext = transformContext;
					profileContext.UsedProfileTransform = true;
					profileContext.ForcedDepth = ProfileTransformHelper.DefaultAlignment;
					context.Stream = ConversionDispatcher.BuildTransform(rasterPage, context.Space, context.Depths, ConversionDispatcher.ConversionOptions.Default, profileContext);
					ImGearColorProfile targetProfile = ImGearColorProfileManager.GetDefaultProfile(context.Space);
					if (targetProfile == null)
					{
						ImGearWarning.Raise(ImGearErrorCodes.PROFILE_CONVERSION_FAILED, ResourceStrings.ProfileNotFoundMessage());
						targetProfile = rasterPage.ColorProfile;
					}
					context.Stream.SetSecondStage((ChannelConverter)ProfileTransform.Create(context.Stream.GetLayout(), rasterPage.ColorProfile, targetProfile, ImGearColorProfileManager.RenderingIntent));
					return;
				}
				catch (ImGearException ex)
				{
					// Only an unreadable profile falls back to the plain transform; any other
					// ImGearException propagates.
					if (ex.ErrorCode != ImGearErrorCodes.CANT_READ_PROFILE)
					{
						throw;
					}
				}
			}
			context.Stream = ConversionDispatcher.BuildTransform(rasterPage, context.Space, context.Depths, ConversionDispatcher.ConversionOptions.Default, transformContext);
		}

		/// <summary>
		/// Source holds one converted row of the region width. Destination is allocated only for a
		/// DibBitmap region, the one case where GetRegionRaster copies into it.
		/// </summary>
		private static void SetupConvertCallbacks(ConversionContext context, ImGearPage page, ConversionContext.SaveSettings settings)
		{
			int width = 0 < settings.Index ? settings.Index : page.DIB.Width;
			context.Layout = new ProcessCallback(CopyRaster);
			context.Mapper = new RenderCallback(GetRegionRaster);
			context.Source = RasterRows.Allocate(context.Depths, width);
			if (page.DIB is DibBitmap && width != page.DIB.Width)
			{
				context.Destination = RasterRows.Allocate(page.DIB.ChannelDepths, width);
			}
		}

		/// <summary>
		/// True only for a raster page whose profile exists and matches the DIB's color.
		/// </summary>
		private static bool HasMatchingProfile(ImGearPage page)
		{
			if (page is ImGearRasterPage)
			{
				ImGearRasterPage imGearRasterPage = (ImGearRasterPage)page;
				if (imGearRasterPage.ColorProfile != null)
				{
					return imGearRasterPage.DIB.ColorSpace.Color == imGearRasterPage.ColorProfile.ColorSpace;
				}
				return false;
			}
			return false;
		}

		/// <summary>
		/// Pass-through to indexed takes the page's palette when the page color ID is 3, and
		/// otherwise a generated ascending ramp for the first depth; conversions take the stream's
		/// output palette. When SkipProfile is off, the target's default profile is used for a
		/// color change and the page's profile otherwise.
		/// </summary>
		private static void SetupProfileData(ConversionContext context, ImGearRasterPage page, ConversionContext.SaveSettings settings)
		{
			if (context.IsDisposed)
			{
				if (ImGearColorSpaceIDs.I == context.Space.Color)
				{
					int depth = context.Depths[0];
					context.Profile.Palette = ((3 == (int)page.DIB.ColorSpace.Color) ? page.DIB.Palette : PaletteHelper.CreateAscendingRamp(depth));
				}
			}
			else
			{
				context.Profile.Palette = (ImGearRGBQuad[])context.Stream.GetOutputPalette();
			}
			if (!settings.SkipProfile)
			{
				ImGearColorProfile profile;
				if (!context.IsDisposed && context.Space.Color != page.DIB.ColorSpace.Color)
				{
					profile = ImGearColorProfileManager.GetDefaultProfile(context.Space);
				}
				else
				{
					profile = ImGearColorProfileManager.GetPageProfile(page);
				}
				context.Profile.ColorProfile = profile;
			}
		}
	}
}
