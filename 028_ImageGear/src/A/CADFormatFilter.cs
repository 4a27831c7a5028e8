/*
 * Reads a CAD drawing as a document of at most one page and refuses every save. MP builds a
 * CADDocument and gets its page through the four-argument KP, which ignores the page index and
 * options and passes the stream and the settings in LO to the subclass's two-argument KP. LO is
 * set once by the constructor, so every load through one filter shares it. NP and OP throw a
 * save-not-supported error, CP answers false and LP returns no raster page.
 */
using MY = App.Core.PageMode;
using ImageGear.Core;
using System.Drawing.Imaging;

namespace A
{
    internal abstract class CADFormatFilter : HY
    {
        protected abstract ImageGear.Core.ImGearPage KP(VDB A, CADSettings B);

        protected abstract void IQ();

        public CADFormatFilter()
        {
            LO = CADSettings.P();
        }

        public override ImageGear.Core.ImGearDocument MP(VDB A, int B, int C, MY D, BY E)
        {
            ImageGear.Core.ImGearDocument ImGearDocument = new CADDocument();
            ImageGear.Core.ImGearPage ImGearPage = KP(A, 0, D, E);
            // If the subclass returns null, the document comes back with zero pages instead of
            // failing.
            if (ImGearPage != null)
            {
                ImGearDocument.Pages.Add(ImGearPage);
            }
            return ImGearDocument;
        }

        public override ImageGear.Core.ImGearPage KP(VDB A, int B, MY C, BY D)
        {
            return KP(A, LO);
        }

        public override int WO(VDB A, BY B)
        {
            // Reports 1 whatever the stream holds.
            return 1;
        }

        public override bool CP(ImageGear.Core.ImGearPage A, ImageGear.Formats.ImGearCompressions B, ImageGear.Formats.ImGearSaveOptions C)
        {
            return false;
        }

        public override void NP(ImageGear.Core.ImGearPage A, VDB B, int C, ImageGear.Formats.ImGearCompressions D, ImageGear.Formats.ImGearSavingModes E,
            ImageGear.Formats.ImGearSaveOptions F, BY G)
        {
            ImageGear.Core.ImGearException.ThrowError(ImageGear.Core.ImGearErrorCodes.IG_ERROR_SAVE_NOT_SUPPORTED, KSD.B(32587));
        }

        public override void OP(ImageGear.Core.ImGearDocument A, VDB B, int C, ImageGear.Formats.ImGearCompressions D, ImageGear.Formats.ImGearSavingModes E,
            ImageGear.Formats.ImGearSaveOptions F, BY G)
        {
            ImageGear.Core.ImGearException.ThrowError(ImageGear.Core.ImGearErrorCodes.IG_ERROR_SAVE_NOT_SUPPORTED, KSD.B(32708));
        }

        public override BY PP()
        {
            return new DefaultOptions();
        }

        public override ImageGear.Core.ImGearRasterPage LP(VDB A, int B, MY C, BY D)
        {
            return null;
        }

        private class DefaultOptions : BY
        {
            public DefaultOptions()
            {
            }
        }
        internal CADSettings LO;
    }
}
