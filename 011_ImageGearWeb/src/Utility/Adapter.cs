/*
 * Static helpers that pick the least or greatest of several comparable values, clamp a value to a
 * range, copy one seekable stream over another, and escape or unescape the five XML special
 * characters using the entity pairs in Utility.Strings. Both trace methods have empty bodies, so
 * calling them has no effect.
 */
using System;
using System.IO;

namespace ImageGear.Web.Utility
{
    static class Adapter
    {
        #region Evaluate A Minimum / Maximum

        /// <summary>
        /// Only a strictly smaller value replaces the current pick, so ties keep the earlier one
        /// and an empty values array returns value, e.g. Min(5, 3, 3, 7) gives 3.
        /// </summary>
        public static T Min<T>(T value, params T[] values)
            where T : IComparable
        {
            foreach (T test in values)
            {
                if (test.CompareTo(value) < 0)
                    value = test;
            }
            return value;
        }

        public static T Max<T>(T value, params T[] values)
            where T : IComparable
        {
            foreach (T test in values)
            {
                if (test.CompareTo(value) > 0)
                    value = test;
            }
            return value;
        }

        /// <summary>
        /// The lower bound is checked first, so Bound(12, 0, 10) gives 10, Bound(-1, 0, 10) gives
        /// 0, and with minBound above maxBound a low value still gets minBound.
        /// </summary>
        public static T Bound<T>( T measure, T minBound, T maxBound)
            where T : IComparable
        {
            return measure.CompareTo(minBound) < 0 ? minBound : measure.CompareTo( maxBound ) > 0 ?  maxBound : measure;
        }

        #endregion Evaluate A Minimum / Maximum

        /// <summary>
        /// Truncates copyTo before copying in 64 KB chunks, replacing its old contents, then
        /// rewinds both streams so the copy reads from the start; both must support seeking.
        /// </summary>
        public static Stream Copy(Stream src, Stream copyTo)
        {
            const int requestLength = 65536;
            byte[] buffer = new byte[requestLength];
            src.Seek(0, SeekOrigin.Begin);
            copyTo.Seek(0, SeekOrigin.Begin);
            copyTo.SetLength(0);
            int readReturn;
            while ((readReturn = src.Read(buffer, 0, buffer.Length)) != 0)
            {
                copyTo.Write(buffer, 0, readReturn);
            }
            src.Seek(0, SeekOrigin.Begin);
            long streamPosition = copyTo.Seek(0, SeekOrigin.Begin);
            return copyTo;
        }

        #region Enhanced String Manipulations
        public static String ToXml(String str)
        {
            // Ampersand goes first so the & inside entities made by the later replacements is not
            // escaped again.
            return str.Replace(
                Strings.STRING_XML_NORMAL_AMPERSAND, Strings.STRING_XML_TRANSLATED_AMPERSAND).Replace(
                Strings.STRING_XML_NORMAL_APOSTROPHE, Strings.STRING_XML_TRANSLATED_APOSTROPHE).Replace(
                Strings.STRING_XML_NORMAL_LT, Strings.STRING_XML_TRANSLATED_LT).Replace(
                Strings.STRING_XML_NORMAL_GT, Strings.STRING_XML_TRANSLATED_GT).Replace(
                Strings.STRING_XML_NORMAL_QUOTE, Strings.STRING_XML_TRANSLATED_QUOTE);
        }

        public static String ToXml(Char c)
        {
            return ToXml(c.ToString());
        }

        public static String FromJson(String str)
        {
            // &amp; is decoded first, so an input of &amp;lt; ends up as <.
            return str.Replace(Strings.STRING_XML_TRANSLATED_AMPERSAND, Strings.STRING_JSON_NORMAL_AMPERSAND).Replace(
                Strings.STRING_XML_TRANSLATED_APOSTROPHE, Strings.STRING_JSON_NORMAL_APOSTROPHE).Replace(
                Strings.STRING_XML_TRANSLATED_LT, Strings.STRING_JSON_NORMAL_LT).Replace(
                Strings.STRING_XML_TRANSLATED_GT, Strings.STRING_JSON_NORMAL_GT).Replace(
                Strings.STRING_XML_TRANSLATED_QUOTE, Strings.STRING_JSON_NORMAL_QUOTE);
        }
        #endregion

        public static void TraceInformation(string format, params object[] args)
        {
        }

        public static void TraceError(string format, params object[] args)
        {
        }
    }
}
