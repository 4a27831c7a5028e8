/*
 * Loads a packed table of strings from an embedded resource once, and decodes individual strings
 * stored at byte offsets behind a variable-length length prefix.
 */
using System;

namespace A
{
   using System.IO;
   using System.Text;
   using System.Reflection;
   using ImageGear.Core;

   internal class ResourceStrings
   {
      internal readonly static byte[] Resource;

      static ResourceStrings()
      {
         if (Resource == null)
         {
            // The manifest resource name is kept as Base64 of its UTF-8 text and decoded before
            // the lookup.
            string s = "SW1hZ2VHZWFyLlByb2Nlc3NpbmcuQWR2YW5jZWRJbWFnZUdlYXIuUHJvY2Vzc2luZy5BZHZhbmNlZA==";

            byte[] tmp = Convert.FromBase64String(s);
            s = Encoding.UTF8.GetString(tmp);

            Stream sr = Assembly.GetExecutingAssembly().GetManifestResourceStream(s);

            // The resource stream is passed to DDE.UnpackRawStream, and the returned bytes serve
            // every later lookup.
            Resource = DDE.UnpackRawStream(sr);
         }

      }

      internal static string ConvertIndexToString(int iIndex)
      {
         int len = 0;

         // The top bits select the prefix: 0xxxxxxx is a 1-byte length up to 127, 10xxxxxx a
         // 2-byte length of 14 bits, and 11xxxxxx a 4-byte length of 30 bits. For example, 0x81
         // 0x02 gives 258 bytes of UTF-16 text, which is 129 characters.
         if ((Resource[iIndex] & 128) == 0)
         {
            len = Resource[iIndex];
            iIndex++;
         }
         else if ((Resource[iIndex] & 64) == 0)
         {
            len = ((Resource[iIndex] & 0x7F) << 8);
            len |= Resource[iIndex + 1];
            iIndex += 2;
         }
         else
         {
            len = ((Resource[iIndex] & 0x3F) << 24);
            len |= (Resource[iIndex + 1] << 16);
            len |= (Resource[iIndex + 2] << 8);
            len |= Resource[iIndex + 3];
            iIndex += 4;
         }

         if (len < 1)
            return String.Empty;

         string s = Encoding.Unicode.GetString(Resource, iIndex, len);

         // Interning makes repeated lookups of the same text share one string instance.
         return String.Intern(s);
      }
   }
}
