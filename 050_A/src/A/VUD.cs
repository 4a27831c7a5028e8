/*
 * Helpers over a recognition result. They decode UTF-16 byte strings and lazily flatten the
 * region, paragraph, line, run and character levels in order. They also compute inclusive pixel
 * bounding rectangles and turn a run's font data into OCR font flags.
 */
using Google.Protobuf;
using ImageGear.Core;
using System;
using System.Collections.Generic;
using System.Text;

namespace A
{
    internal static class VUD
    {
        private static Encoding TextEncoding = new UnicodeEncoding();

        /// <summary>
        /// Only the first character of the decoded text is returned; decoding empty bytes makes the
        /// index throw.
        /// </summary>
        public static char B(this ByteString bytes) { return bytes.ToString(VUD.TextEncoding)[0]; }
        public static String C(ByteString bytes) { return bytes.ToString(VUD.TextEncoding); }

        public static IEnumerable<RecognizedLine> D(this RecognitionResult document)
        {
            foreach (RecognizedRegion section in document.P)
            {
                foreach (RecognizedParagraph group in section.I)
                {
                    foreach (RecognizedLine item in group.I)
                    {
                        yield return item;
                    }
                }
            }
        }

        /// <summary>
        /// Lines are yielded zone by zone in the given order; the zone rectangles are not read.
        /// </summary>
        public static IEnumerable<RecognizedLine> E(IEnumerable<WUD> zones)
        {
            foreach (WUD zone in zones)
            {
                foreach (RecognizedRegion section in zone.Doc.P)
                {
                    foreach (RecognizedParagraph group in section.I)
                    {
                        foreach (RecognizedLine item in group.I)
                        {
                            yield return item;
                        }
                    }
                }
            }
        }

        public static IEnumerable<CharacterBox> F(this RecognizedLine item)
        {
            foreach (CharacterRun part in item.I)
            {
                foreach (CharacterBox element in part.Y)
                {
                    yield return element;
                }
            }
        }

        /// <summary>
        /// Corner coordinates are inclusive, so Ltx 10 and Rbx 19 give a width of 10.
        /// </summary>
        public static ImGearRectangle G(this CharacterBox element) { return new ImGearRectangle(element.CBBox.Ltx, element.CBBox.Lty, (element.CBBox.Rbx - element.CBBox.Ltx) + 1, (element.CBBox.Rby - element.CBBox.Lty) + 1); }

        /// <summary>
        /// Returns the union of the boxes: boxes (10,5)-(19,24) and (22,6)-(30,25) give left 10,
        /// top 5, width 21 and height 21.
        /// </summary>
        public static ImGearRectangle G(this IEnumerable<CharacterBox> elements)
        {
            Int32 top = Int32.MaxValue;
            Int32 bottom = Int32.MinValue;
            Int32 left = Int32.MaxValue;
            Int32 right = Int32.MinValue;
            foreach (CharacterBox element in elements)
            {
                top = Math.Min(top, element.CBBox.Lty);
                left = Math.Min(left, element.CBBox.Ltx);
                bottom = Math.Max(bottom, element.CBBox.Rby);
                right = Math.Max(right, element.CBBox.Rbx);
            }
            return new ImGearRectangle(left, top, (right - left) + 1, (bottom - top) + 1);
        }

        public static ImGearRectangle G(this RecognizedLine item) { return item.F().G(); }

        /// <summary>
        /// A monospaced type adds MONOSPACED, and otherwise PROPORTIONAL is added unless B holds,
        /// in which case neither is set. The serif pair works the same way, with D checked before
        /// C.
        /// </summary>
        public static ImageGear.OCR.ImGearOCRFontFlags H(this CharacterRun part)
        {
            ImageGear.OCR.ImGearOCRFontFlags flags = OcrFontFlagsExtensions.B(part.Z);
            EngineFontType fontType = (EngineFontType)part.CB;
            if (EngineFontTypeExtensions.A(fontType)) flags |= ImageGear.OCR.ImGearOCRFontFlags.MONOSPACED;
            else if (!EngineFontTypeExtensions.B(fontType)) flags |= ImageGear.OCR.ImGearOCRFontFlags.PROPORTIONAL;
            if (EngineFontTypeExtensions.D(fontType)) flags |= ImageGear.OCR.ImGearOCRFontFlags.SERIF;
            else if (!EngineFontTypeExtensions.C(fontType)) flags |= ImageGear.OCR.ImGearOCRFontFlags.SANSSERIF;
            return flags;
        }

        public static Int32 I(this CharacterRun part) { return part.LB + part.IB; }
    }
}
