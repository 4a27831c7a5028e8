/*
 * Puts a raster page into a pixel format that the effect's entries in the supported-format table
 * accept, and can later undo the change. The constructor looks up the entries whose name equals
 * the effect name. If none matches the page's color space, it converts the page in place to Color;
 * if none matches its bit depth, it changes the page to three equal channel depths. It records
 * what it changed, and Restore reverses only those changes on the same page, so Restore belongs
 * after the effect has run.
 */
using System;

using ImageGear.Core;
using ImageGear.Processing;

namespace A
{
	class PageFormatAdapter
	{
		public struct SupportedFormat
		{
			public SupportedFormat(string name, int bitDepth, ImGearColorSpaceIDs colorSpace)
			{
				this.Name = name;
                this.BitDepth = bitDepth;
                this.ColorSpace = colorSpace;
            }
            public string Name;
            public int BitDepth;
            public ImGearColorSpaceIDs ColorSpace;
		}

        public PageFormatAdapter(ImGearRasterPage page, string effectName)
        {
            this.page = page;
            // -1 marks that the depth was left alone, and Color marks that the color space was
            // left alone; Restore tests for both markers.
            this.originalBitDepth = -1;
            this.originalColorSpace = ImGearColorSpaceIDs.Color;

	        SupportedFormat[] formats = GetSupportedFormats();
            bool convertColorSpace = true;
            bool convertDepth = true;
            int bitDepth = page.DIB.BitDepth;
            // Saved in every case, because Restore passes these exact per-channel depths back
            // rather than rebuilding them from the bit depth.
            originalChannelDepths = page.DIB.ChannelDepths;
            ImGearColorSpaceIDs colorSpace = page.DIB.ColorSpace.Value;

            bool supports16Bit = false;

            // Depth and color space are matched separately, so a page is left as is if one entry
            // for the effect has its depth and another entry has its color space.
            for (int i0 = 0; i0 < formats.Length; i0++)
            {
                // An effect with a 48-bit entry gets 16 bits per channel on conversion, otherwise
                // 8. For example, a 32-bit page for an effect listed at 24 and 48 becomes
                // 16,16,16.
                if (formats[i0].BitDepth == 48)
                {
                    if (formats[i0].Name.Equals(effectName))
                    {
                        supports16Bit = true;
                    }
                }

                if (formats[i0].BitDepth == bitDepth && formats[i0].Name.Equals(effectName))
                {
                    convertDepth = false;
                }
                if (formats[i0].ColorSpace == colorSpace && formats[i0].Name.Equals(effectName))
                {
                    convertColorSpace = false;
                }
            }

            // The color space is converted before the depth, and Restore undoes them in the same
            // order.
            if (convertColorSpace)
            {
                this.originalColorSpace = colorSpace;
                ImGearRasterProcessing.ConvertColorSpace(page, new ImGearColorSpace(ImGearColorSpaceIDs.Color));
            }

            if (convertDepth)
            {
                this.originalBitDepth = bitDepth;
                if (supports16Bit)
                    ImGearRasterProcessing.ChangeChannelDepths(page, new int[] { 16,16,16 });
                else
                    ImGearRasterProcessing.ChangeChannelDepths(page, new int[] { 8,8,8 });
            }
        }

		/// <summary>
		/// Undoes only the conversions the constructor recorded, found through the marker values
		/// set there.
		/// </summary>
		public void Restore()
		{
            if (originalColorSpace != ImGearColorSpaceIDs.Color)
                ImGearRasterProcessing.ConvertColorSpace(page, new ImGearColorSpace(originalColorSpace));

            if (originalBitDepth != -1)
                ImGearRasterProcessing.ChangeChannelDepths(page, originalChannelDepths);
		}

		/// <summary>
		/// Each entry pairs one accepted bit depth and color space with an effect name, and one
		/// name can appear in several entries.
		/// </summary>
		public static SupportedFormat[] GetSupportedFormats()
		{
			return new SupportedFormat[]{
				new SupportedFormat(EDE.B(60), 24, ImGearColorSpaceIDs.Color),
				new SupportedFormat(EDE.B(60), 48, ImGearColorSpaceIDs.Color),

				new SupportedFormat(EDE.B(89), 24, ImGearColorSpaceIDs.Color),
				new SupportedFormat(EDE.B(89), 48, ImGearColorSpaceIDs.Color),
	
				new SupportedFormat(EDE.B(100), 24, ImGearColorSpaceIDs.Color),
	
				new SupportedFormat(EDE.B(109), 24, ImGearColorSpaceIDs.Color),
				new SupportedFormat(EDE.B(109), 48, ImGearColorSpaceIDs.Color),
	
				new SupportedFormat(EDE.B(109), 32, ImGearColorSpaceIDs.ColorYCC),
				new SupportedFormat(EDE.B(109), 64, ImGearColorSpaceIDs.ColorYCC)};
		}

        private ImGearColorSpaceIDs originalColorSpace;
		private int originalBitDepth;
		private int[] originalChannelDepths;
		private ImGearRasterPage page;
	}
}
