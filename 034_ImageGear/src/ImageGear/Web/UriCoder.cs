namespace ImageGear.Web
{
    using System;
    using System.Text;

    /// <summary>
    /// Decoding of what clients send: document identifiers encoded into the route (RFC 3986 percent encoding)
    /// and uploads a browser script sent as base64 text.
    /// </summary>
    internal static class UriCoder
    {
        /// <summary>Decodes one level of percent encoding.</summary>
        internal static string UnEncode(string encoded)
        {
            return Uri.UnescapeDataString(encoded);
        }

        /// <summary>Turns the base64 text of an upload back into its bytes.</summary>
        internal static byte[] Unpack(byte[] content)
        {
            return Convert.FromBase64String(Encoding.ASCII.GetString(content));
        }
    }
}
