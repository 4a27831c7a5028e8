/*
 * Describes a run of pixel channels as a start index and a count, set either directly or derived
 * from a colour space and a channel group.
 */
using ImageGear.Processing;

namespace ImageGear.Core
{
	public struct ImGearChannelRange
	{
		public int Start;

		public int Count;

		public ImGearChannelRange(int start, int count)
		{
			this.Start = start;
			this.Count = count;
		}

		/// <summary>All channels of the colour space.</summary>
		public ImGearChannelRange(ImGearColorSpace colorSpace) : this(colorSpace, ImGearChannelGroups.ALL)
		{
		}

		/// <summary>
		/// Groups that reach the extra channels (EXTRA, ALPHA_EXTRA, ALL) store Count -1 instead of
		/// a computed length, so code using the range must handle -1. A missing alpha or extra
		/// block, or an unknown group, yields Start 0 and Count 0.
		/// </summary>
		public ImGearChannelRange(ImGearColorSpace colorSpace, ImGearChannelGroups group)
		{
			switch (group)
			{
				case ImGearChannelGroups.COLOR:
				{
					this.Start = 0;
					this.Count = colorSpace.ColorChannelCount;
					break;
				}
				case ImGearChannelGroups.ALPHA:
				{
					if (colorSpace.ContainsAlpha)
					{
						this.Start = colorSpace.AlphaIndex;
						this.Count = colorSpace.AlphaChannelCount;
						break;
					}
					else
					{
						this.Start = 0;
						this.Count = 0;
						break;
					}
				}
				case ImGearChannelGroups.EXTRA:
				{
					if (colorSpace.ContainsExtra)
					{
						this.Start = colorSpace.ExtraStartIndex;
						this.Count = -1;
						break;
					}
					else
					{
						this.Start = 0;
						this.Count = 0;
						break;
					}
				}
				case ImGearChannelGroups.COLOR_ALPHA:
				{
					this.Start = 0;
					// Example: three colour channels plus one alpha give Start 0, Count 4.
					this.Count = colorSpace.ColorChannelCount + colorSpace.AlphaChannelCount;
					break;
				}
				case ImGearChannelGroups.ALPHA_EXTRA:
				{
					this.Start = colorSpace.ColorChannelCount;
					this.Count = -1;
					break;
				}
				case ImGearChannelGroups.ALL:
				{
					this.Start = 0;
					this.Count = -1;
					break;
				}
				default:
				{
					this.Start = 0;
					this.Count = 0;
					break;
				}
			}
		}
	}
}
