namespace A
{
    // The short names under which the other parts derive from the core's format framework. Each
    // is the readable core class it stands for (FormatBase, RasterCodecBase, ...), taken over by
    // derivation, so the framework is built once.

    /// <summary>The format handler base: AnnotationModels.FormatBase.</summary>
    internal abstract class HY : AnnotationModels.FormatBase
    {
    }

    /// <summary>The raster format base: ColorTransforms.RasterCodecBase.</summary>
    internal abstract class LY : ColorTransforms.RasterCodecBase
    {
    }

    /// <summary>A page's header data: App.Core.ImageDataBase.</summary>
    internal abstract class IY : App.Core.ImageDataBase
    {
        /// <summary>The page's metadata tree, under the short name the format parts use.</summary>
        internal ImageGear.Core.ImGearMetadataTree AL { get { return metadata; } set { metadata = value; } }

        /// <summary>The page's palette, under the short name the format parts use.</summary>
        internal ImageGear.Core.ImGearRGBQuad[] CL { get { return palette; } set { palette = value; } }
    }

    /// <summary>Thumbnail and embedded-image header data: Accessors.SharedImageData.</summary>
    internal abstract class JY : Accessors.SharedImageData
    {
    }

    /// <summary>A document's page offsets and metadata: App.Core.PageIndex.</summary>
    internal abstract class KY : App.Core.PageIndex
    {
    }

    /// <summary>The metadata heads found while detecting a format: App.Core.MetadataHeadHolder.</summary>
    internal class CY : App.Core.MetadataHeadHolder
    {
    }

    /// <summary>The conversion a page needs before it is saved: App.Core.ConversionContext.</summary>
    internal class XY : App.Core.ConversionContext
    {
    }

    /// <summary>A format's load and save parameters: App.Core.LoadParameters.</summary>
    internal class BY : App.Core.LoadParameters
    {
    }
}

namespace A
{
    /// <summary>A strip decoder: App.ByteConversion.ScanlineDecoder.</summary>
    internal abstract class TZ : App.ByteConversion.ScanlineDecoder
    {
    }

    /// <summary>The PackBits decoder base: Annotations.Model.PackBitsDecoderBase.</summary>
    internal abstract class KZ : Annotations.Model.PackBitsDecoderBase
    {
        protected KZ(bool monoChrome)
            : base(monoChrome)
        {
        }
    }
}
