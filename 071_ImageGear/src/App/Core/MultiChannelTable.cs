/*
 * Wraps a single ImGearMultichannelLUT in a value type, with FromPage building one from a page and
 * a conversion context.
 */
using ImageGear.Core;

namespace App.Core
{
    internal struct MultiChannelTable
    {
        public ImGearMultichannelLUT Table;

        public static MultiChannelTable FromPage(ImGearPage page, ConversionContext context)
        {
            MultiChannelTable result = default(MultiChannelTable);
            if (page is ImGearRasterPage)
            {
                result.Table = null;
            }
            return result;
        }
    }
}
