using ImageGear.Core;
using ImageGear.Processing;

namespace A
{
    /// <summary>
    /// Base of the mosaic processors: the rectangle and channel range (<see cref="ChannelRangeFilterBase"/>), the image
    /// (FB), the fill (MD), cell (ND), border (OD) and shadow (YD) parameters, and the random source
    /// of the irregular borders (PD). Parameters not given take their defaults: no fill, 10 by 10
    /// cells, black one-pixel borders, no shadow; a colour not given is black.
    /// </summary>
    internal class MosaicProcessorBase : ChannelRangeFilterBase
    {
        protected Annotations.Model.AlignedDib FB;
        protected ImGearMosaicFillParams MD;
        protected ImGearMosaicCellParams ND;
        protected ImGearMosaicBorderParams OD;
        protected ImGearMosaicShadowParams YD;
        protected System.Random PD;

        public MosaicProcessorBase(Annotations.Model.AlignedDib dib, ImGearMosaicFillParams fillParams, ImGearMosaicCellParams cellParams,
            ImGearMosaicBorderParams borderParams, ImGearMosaicShadowParams shadowParams, int firstChannel, int lastChannel, IImGearRectangle rect)
            : base(dib, firstChannel, lastChannel, rect)
        {
            FB = dib;
            MD = fillParams != null ? fillParams : new ImGearMosaicFillParams();
            ND = cellParams != null ? cellParams : new ImGearMosaicCellParams();
            OD = borderParams != null ? borderParams : new ImGearMosaicBorderParams();
            YD = shadowParams != null ? shadowParams : new ImGearMosaicShadowParams();
            if (MD.Color == null)
            {
                MD.Color = new ImGearPixel(dib.ChannelCount, dib.BitsPerChannel);
            }
            if (OD.Color == null)
            {
                OD.Color = new ImGearPixel(dib.ChannelCount, dib.BitsPerChannel);
            }
            PD = new System.Random(0);
        }
    }
}
