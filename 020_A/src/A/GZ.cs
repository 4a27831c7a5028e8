using System.Collections;

using ImageGear.Core;
using ImageGear.Formats;

namespace A
{
    /// <summary>Chooses the conversion a page needs before it is saved: App.Core.ConversionMatcher.</summary>
    internal static class GZ
    {
        public static XY U(ImGearPage page, ArrayList candidates, ImGearSaveOptions options, bool useColorMatch)
        {
            return (XY)App.Core.ConversionMatcher.PrepareSave(page, candidates, options, useColorMatch);
        }
    }
}
