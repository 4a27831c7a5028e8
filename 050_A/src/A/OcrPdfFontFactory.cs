/*
 * Picks a PDF font name from OCR font flags and creates that font using creation flags and an
 * encoding mode fixed at construction. C asks E for the name and hands it to CreateFont, which
 * picks between two OcrPdfHelper.GetImGearPDEFont overloads by simpleEncoding.
 */
using ImageGear.Formats.PDF;
using ImageGear.OCR;

namespace A
{
    internal class OcrPdfFontFactory : IOcrPdfFontFactory
    {
        private readonly ImGearPDEFontCreateFlags createFlags;
        private readonly bool simpleEncoding;

        public OcrPdfFontFactory(ImGearPDEFontCreateFlags flags, bool simpleEncoding)
        {
            this.createFlags = flags;
            this.simpleEncoding = simpleEncoding;
        }
        /// <summary>
        /// Simple encoding calls the overload with two extra string arguments, and otherwise the
        /// overload with one.
        /// </summary>
        private ImGearPDEFont CreateFont(string fontname)
        {
            if (simpleEncoding)
                return OcrPdfHelper.GetImGearPDEFont(fontname, BVD.B(19964), BVD.B(19975), createFlags);

            else
                return OcrPdfHelper.GetImGearPDEFont(fontname, BVD.B(19996), createFlags);

        }
        public ImGearPDEFont C(ImGearOCRFontFlags flags)
        {
            string fname = E(flags);            
            return CreateFont(fname);
        }
        /// <summary>
        /// Returns text face name from given font flags
        /// </summary>
        public string E(ImGearOCRFontFlags flags)
        {
            string fontName;
            bool serif = OcrFontFlagsExtensions.C(flags);
            bool fixedSpace = OcrFontFlagsExtensions.F(flags);

            // Serif wins when both serif and fixed-space are set, and the serif base name also
            // depends on simpleEncoding.
            if (serif || fixedSpace)
            {
                if (serif)
                {
                    if (simpleEncoding)
                        fontName = BVD.B(20007);
                    else
                        fontName = BVD.B(20028);
                }
                else
                    fontName = BVD.B(20043);

                // Only the BOLD and ITALIC bits are examined. With neither set, the serif or
                // fixed-space base name is returned with no suffix, unlike the sans branch below.
                switch (flags & (ImGearOCRFontFlags.ITALIC | ImGearOCRFontFlags.BOLD))
                {
                    case ImGearOCRFontFlags.BOLD:
                        fontName += BVD.B(20062);
                        break;
                    case ImGearOCRFontFlags.ITALIC:
                        // Only serif with simple encoding takes the sans italic suffix. Every
                        // other serif or fixed-space case takes a different one.
                        if (simpleEncoding & serif)
                            fontName += BVD.B(20073);
                        else
                            fontName += BVD.B(20088);
                        break;
                    case ImGearOCRFontFlags.BOLD | ImGearOCRFontFlags.ITALIC:
                        if (simpleEncoding & serif)
                            fontName += BVD.B(20105);
                        else
                            fontName += BVD.B(20128);
                        break;
                    default:
                        break;
                }
            }
            else
            {                
                // In the sans branch every bold and italic combination appends a suffix, plain
                // text included. The italic and bold-italic suffixes match the serif
                // simple-encoding ones, and the bold suffix matches every branch.
                fontName = BVD.B(20153);
                switch (flags & (ImGearOCRFontFlags.ITALIC | ImGearOCRFontFlags.BOLD))
                {
                    case ImGearOCRFontFlags.NONE:
                        fontName += BVD.B(20164);
                        break;
                    case ImGearOCRFontFlags.BOLD:
                        fontName += BVD.B(20062);
                        break;
                    case ImGearOCRFontFlags.ITALIC:
                        fontName += BVD.B(20073);
                        break;
                    case ImGearOCRFontFlags.ITALIC | ImGearOCRFontFlags.BOLD:
                        fontName += BVD.B(20105);
                        break;
                    default:
                        break;
                }             
            }

            return fontName;
        }

    }
}
