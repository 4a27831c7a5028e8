using System.Drawing;
using ImageGear.Core;
using ImageGear.ART.XML;

namespace A
{
    /// <summary>
    /// The coordinate converter a mark draws through (page to display), under the short names the
    /// marks call: O scales a font, R and T map a rectangle and a point to the display, V maps a
    /// length (at least 1), Y maps a size, AB is the view orientation. PageCoordinateConverter and
    /// DirectCoordinateConverter implement it.
    /// </summary>
    internal interface Q
    {
        Font O(ImGearARTXMLfont font);

        Font O(ImGearARTXMLfont font, float destinationResolutionDpi);

        Rectangle R(IImGearRectangle sourceRect);

        Point T(IImGearPoint sourcePoint);

        int V(int size);

        Size Y(IImGearSize sourceSize);

        ImGearOrientationModes AB { get; }

        IImGearPoint Origin { get; set; }

        /// <summary>Maps a display point back to the page (the inverse of T).</summary>
        ImGearPoint ViewToImage(IImGearPoint viewPoint);

        /// <summary>R under the name the hit test and selection drawing call.</summary>
        Rectangle ImageToView(IImGearRectangle imageRect);

        /// <summary>T under the name the hit test and selection drawing call.</summary>
        Point ImageToView(IImGearPoint imagePoint);

        /// <summary>Origin under the name the hit test calls.</summary>
        IImGearPoint Offset { get; set; }
    }
}
