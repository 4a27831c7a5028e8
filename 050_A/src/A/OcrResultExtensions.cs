/*
 * Extension helpers that walk OCR result documents and derive text, boxes and font flags from
 * them. GetLines and GetZoneLines flatten three levels of nested collections into one lazy
 * sequence of lines, and GetZoneLines does this across the Doc of every zone in turn.
 * GetCharacters flattens a line's words into characters, and the GetBounds overloads merge their
 * boxes into one rectangle.
 */
using Google.Protobuf;
using ImageGear.Core;
using ImageGear.OCR;
using System;
using System.Collections.Generic;
using System.Text;

namespace A {
    internal static class OcrResultExtensions {
        /// <summary>
        /// Little-endian UTF-16 decoder shared by both byte-string readers.
        /// </summary>
        private static System.Text.Encoding Utf16 = new UnicodeEncoding();

        /// <summary>
        /// Decodes the whole byte string but keeps only its first UTF-16 unit; an empty byte string
        /// makes the index throw.
        /// </summary>
        public static char ToChar(this ByteString bytes) {
            return bytes.ToString(OcrResultExtensions.Utf16)[0];
        }

        public static string ToUnicodeString(ByteString bytes) {
            return bytes.ToString(OcrResultExtensions.Utf16);
        }

        public static IEnumerable<OSD> GetLines(this RSD document) {
            foreach (QSD page in document.P) {
                foreach (PSD block in page.I) {
                    foreach (OSD line in block.I) {
                        yield return line;
                    }
                }
            }
        }

        public static IEnumerable<OSD> GetZoneLines(IEnumerable<OcrZoneResult> zones) {
            foreach (OcrZoneResult zone in zones) {
                foreach (QSD page in zone.Doc.P) {
                    foreach (PSD block in page.I) {
                        foreach (OSD line in block.I) {
                            yield return line;
                        }
                    }
                }
            }
        }

        public static IEnumerable<MSD> GetCharacters(this OSD line) {
            foreach (NSD word in line.I) {
                foreach (MSD character in word.Y) {
                    yield return character;
                }
            }
        }

        /// <summary>
        /// R holds inclusive edges, so each size is far edge minus near edge plus one: S 10 and Y
        /// 19 give a width of 10.
        /// </summary>
        public static ImGearRectangle GetBounds(this MSD character) {
            return new ImGearRectangle(character.R.S, character.R.V, character.R.Y - character.R.S + 1, character.R.BB - character.R.V + 1);
        }

        /// <summary>
        /// Takes the union of all character boxes in one pass; with no characters the sentinel
        /// extremes are fed into the rectangle unchanged.
        /// </summary>
        public static ImGearRectangle GetBounds(this IEnumerable<MSD> characters) {
            int minTop = int.MaxValue;
            int maxBottom = int.MinValue;
            int minLeft = int.MaxValue;
            int maxRight = int.MinValue;
            using (IEnumerator<MSD> enumerator = characters.GetEnumerator()) {
                while (enumerator.MoveNext()) {
                    MSD current = enumerator.Current;
                    minTop = Math.Min(minTop, current.R.V);
                    minLeft = Math.Min(minLeft, current.R.S);
                    maxBottom = Math.Max(maxBottom, current.R.BB);
                    maxRight = Math.Max(maxRight, current.R.Y);
                }
            }
            return new ImGearRectangle(minLeft, minTop, maxRight - minLeft + 1, maxBottom - minTop + 1);
        }

        public static ImGearRectangle GetBounds(this OSD line) {
            return line.GetCharacters().GetBounds();
        }

        /// <summary>
        /// Starts from flags derived from Z, then adds at most one flag of each pair, monospaced or
        /// proportional and serif or sans-serif, from the family code in CB; a family matched by
        /// FUD.B or FUD.C gets neither flag of that pair.
        /// </summary>
        public static ImGearOCRFontFlags GetFontFlags(this NSD word) {
            ImGearOCRFontFlags flags = VSD.B(word.Z);
            EUD family = (EUD)word.CB;
            if (FUD.A(family))
                flags |= ImGearOCRFontFlags.MONOSPACED;
            else if (!FUD.B(family))
                flags |= ImGearOCRFontFlags.PROPORTIONAL;
            if (FUD.D(family))
                flags |= ImGearOCRFontFlags.SERIF;
            else if (!FUD.C(family))
                flags |= ImGearOCRFontFlags.SANSSERIF;
            return flags;
        }

        public static int GetHeightSum(this NSD word) {
            return word.LB + word.IB;
        }
    }
}
