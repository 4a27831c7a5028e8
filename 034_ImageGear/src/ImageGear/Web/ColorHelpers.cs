namespace ImageGear.Web
{
    // The mark classes call the one colour helper (A.EFE: Q makes "#RRGGBB" of red, green and blue, R reads such
    // a string back into { R, G, B, 0 }) under the names of their naming passes.

    /// <summary>Colour helper of PolygonMark and PolyLineMark.</summary>
    internal static class ColorCtrl
    {
        internal static string ToString(int red, int green, int blue)
        {
            return global::A.EFE.Q((byte)red, (byte)green, (byte)blue);
        }

        internal static byte[] GetComponentsFromWebColor(string color)
        {
            return global::A.EFE.R(color);
        }
    }

    /// <summary>Colour helper of EllipseMark and LineMark.</summary>
    internal static class ColorConvert
    {
        internal static string ConvertRGBToHex(int red, int green, int blue)
        {
            return global::A.EFE.Q((byte)red, (byte)green, (byte)blue);
        }

        internal static byte[] ConvertHexToRGB(string color)
        {
            return global::A.EFE.R(color);
        }
    }

    /// <summary>Colour and text helper of TextMark (EncodeString quotes and escapes a text: A.EFE.U).</summary>
    internal static class EUtility
    {
        internal static string RGBToHexString(int red, int green, int blue)
        {
            return global::A.EFE.Q((byte)red, (byte)green, (byte)blue);
        }

        internal static byte[] HexStringToRGB(string color)
        {
            return global::A.EFE.R(color);
        }

        internal static string EncodeString(string value, ref int index)
        {
            return global::A.EFE.U(value, ref index);
        }
    }
}
