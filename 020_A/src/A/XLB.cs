/*
 * Holds fixed sizes, a file extension, a set of integer codes, and helpers for fixed-width text
 * fields in a stream. Bytes and chars are converted one-to-one, and trailing NUL characters are
 * trimmed on reading. Numbers are read from 12- or 14-byte fields, with an empty field read as 0.
 * Numbers are written by choosing a sign prefix and formatting the absolute value with MOB.B
 * format strings.
 */
using System;
using System.Globalization;

using ImageGear.Core;

namespace A
{
    /// <summary>
    /// Summary description for XLB.
    /// </summary>
    internal class XLB {
        /// <include file='Advanced.doc.xml' path='F/ImageGearForMicrosoftNET/docs/class[@name="Contstants"]/field[@name="FileHeaderSize"]/*' />
        public const int A = 80;
        /// <include file='Advanced.doc.xml' path='F/ImageGearForMicrosoftNET/docs/class[@name="Contstants"]/field[@name="TrailingSize"]/*' />
        public const int B = 6;
        /// <summary>
        /// Field widths in bytes: C is used when reading integers and D when reading doubles.
        /// </summary>
        public const int C = 12;
        public const int D = 14;
        public const int E = 1024;
        /// <include file='Advanced.doc.xml' path='F/ImageGearForMicrosoftNET/docs/class[@name="Contstants"]/field[@name="pageSize"]/*' />
        public const int F = 1024;
        /// <summary>
        /// G holds the extension string as shown, including its leading dot.
        /// </summary>
        public const string G = ".sct";

        /// <summary>
        /// Codes for use by other code; nothing shown here reads them.
        /// </summary>
        public enum WLB : int {
            A = 0x5443,
            B = 0x574C,
            C = 0x4D42,
            D = 0x4750,
            E = 0x5854,
        }
        /// <include file='Advanced.doc.xml' path='F/ImageGearForMicrosoftNET/docs/class[@name="SCT"]/field[@name="TrimChars"]/*' />
        public static char[] H = {'\0'};
        /// <include file='Advanced.doc.xml' path='F/ImageGearForMicrosoftNET/docs/class[@name="SCT"]/field[@name="NumberFormat"]/*' />
        public static NumberFormatInfo I = new NumberFormatInfo();
        /// <include file='Advanced.doc.xml' path='F/ImageGearForMicrosoftNET/docs/class[@name="SCT"]/method[@name="AsString"]/*' />
        public static string J(byte[] bytes)
        {
            // Each byte becomes the char with the same code, so bytes 31 32 00 00 give "12" after
            // trailing NULs are trimmed.
            char[] chars = new char[bytes.Length];
            bytes.CopyTo(chars, 0);
            return new string(chars, 0, chars.Length).TrimEnd(XLB.H);
        }
        /// <include file='Advanced.doc.xml' path='F/ImageGearForMicrosoftNET/docs/class[@name="SCT"]/method[@name="AsByteArray"]/*' />
        public static byte[] K(string text)
        {
            // Each char is cut to its low 8 bits, the reverse of J for codes below 256.
            char[] chars = text.ToCharArray();
            byte[] result = new byte[chars.Length];
            for (int i = 0; i < chars.Length; i++)
            {
                result[i] = (byte)chars[i];
            };
            return result;
        }
        /// <include file='Advanced.doc.xml' path='F/ImageGearForMicrosoftNET/docs/class[@name="SCT"]/method[@name="Swap(ushort)"]/*' />
        public static ushort L(ushort value)
        {
            // Exchanges the two bytes, so 0x1234 becomes 0x3412; the cast drops the bits shifted
            // above 16.
            return (ushort) ((value << 8) | (value >> 8));
        }
        /// <include file='Advanced.doc.xml' path='F/ImageGearForMicrosoftNET/docs/class[@name="SCT"]/method[@name="GetDouble"]/*' />
        public static double M(VDB stream)
        {
            // Parses with I, a culture-independent NumberFormatInfo, so the decimal separator does
            // not depend on the machine's culture.
            string str = XLB.J(stream.LC(XLB.D));

            if (str.Length != 0)
            {
                // A field that held only NULs trims to empty and returns 0 instead of being
                // parsed.
                return Convert.ToDouble(str, XLB.I);
            }

            return 0;
        }
        /// <include file='Advanced.doc.xml' path='F/ImageGearForMicrosoftNET/docs/class[@name="SCT"]/method[@name="PutDouble"]/*' />
        public static void N(VDB stream, double value)
        {
            string str;

            // The sign is handled separately: a prefix string is chosen and the absolute value is
            // formatted.
            if (value >= 0)
            {
                str = MOB.B(6982);
            }
            else
            {
                value = -value;
                str = MOB.B(6985);
            }
            // The text is written with K, so each char becomes one byte.
            string strData = String.Format(XLB.I, MOB.B(6988), str, value);
            stream.IB(XLB.K(strData));
        }
        /// <include file='Advanced.doc.xml' path='F/ImageGearForMicrosoftNET/docs/class[@name="SCT"]/method[@name="GetInt"]/*' />
        public static int O(VDB stream)
        {
            // Unlike M, this parse is not given I.
            string str = XLB.J(stream.LC(XLB.C));

            if (str.Length != 0)
            {
                // The same empty-field rule as M applies.
                return Convert.ToInt32(str);
            }

            return 0;
        }
        /// <include file='Advanced.doc.xml' path='F/ImageGearForMicrosoftNET/docs/class[@name="SCT"]/method[@name="PutInt"]/*' />
        public static void P(VDB stream, int value)
        {
            string str;

            // Mirrors N with a different format string.
            if (value >= 0)
            {
                str = MOB.B(6982);
            }
            else
            {
                value = -value;
                str = MOB.B(6985);
            }
            // The text width is set by the MOB.B format string, not by C.
            string strData = String.Format(XLB.I, MOB.B(7007), str, value);
            stream.IB(XLB.K(strData));
        }

        public XLB() {}
    }
}
