/*
 * Holds a named, numbered colour-book entry: its channel values plus a colour space built from the
 * given ID. The pixel is copied channel by channel on construction and again on each
 * GetColorValueCopy call, so the stored pixel object is never handed out.
 */
namespace ImageGear.Core
{
	public sealed class ImGearColorBookColor : IImGearColorBookColor
	{
		private string name;

		private long id;

		private ImGearPixel color;

		private ImGearColorSpace colorSpace;

		public string Name
		{
			get
			{
				return this.name;
			}
		}

		public ImGearColorSpace ColorSpace
		{
			get
			{
				return this.colorSpace;
			}
		}

		public long ID
		{
			get
			{
				return this.id;
			}
		}

		public ImGearColorBookColor(string name, long id, ImGearPixel color, ImGearColorSpaceIDs colorType)
		{
			this.name = name;
			this.id = id;
			this.color = new ImGearPixel(color.ChannelCount, color.BitsPerChannel);
			for (int i = 0; i < color.ChannelCount; i++)
			{
				this.color[i] = color[i];
			}
			// The colour space comes from colorType alone and is not checked against the pixel's
			// channel count.
			this.colorSpace = new ImGearColorSpace(colorType);
		}

		public ImGearPixel GetColorValueCopy()
		{
			ImGearPixel imGearPixel = new ImGearPixel(this.color.ChannelCount, this.color.BitsPerChannel);
			for (int i = 0; i < imGearPixel.ChannelCount; i++)
			{
				imGearPixel[i] = this.color[i];
			}
			return imGearPixel;
		}
	}
}
