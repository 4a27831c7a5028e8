using System.IO;
using System.Text;

/// <summary>
/// Hidden-string helper: the view models raise their property names through Constants and
/// A.LanguageStrings reads its table through H. The encoded strings are not in the repository,
/// so every member gives a stable token made from its own name instead of the text.
/// </summary>
internal static class OLE
{
    internal static byte[] H(Stream stream)
    {
        return Encoding.Unicode.GetBytes("OLE.H");
    }

    internal static class Constants
    {
        internal const string USR0149 = "OLE.Constants.USR0149";
        internal const string USR0150 = "OLE.Constants.USR0150";
        internal const string USR0151 = "OLE.Constants.USR0151";
        internal const string USR0152 = "OLE.Constants.USR0152";
        internal const string USR0153 = "OLE.Constants.USR0153";
        internal const string USR0154 = "OLE.Constants.USR0154";
        internal const string USR0155 = "OLE.Constants.USR0155";
        internal const string USR0156 = "OLE.Constants.USR0156";
        internal const string USR0157 = "OLE.Constants.USR0157";
        internal const string USR0158 = "OLE.Constants.USR0158";
        internal const string USR0159 = "OLE.Constants.USR0159";
        internal const string USR0160 = "OLE.Constants.USR0160";
        internal const string USR0161 = "OLE.Constants.USR0161";
        internal const string USR0162 = "OLE.Constants.USR0162";
        internal const string USR0163 = "OLE.Constants.USR0163";
        internal const string USR0164 = "OLE.Constants.USR0164";
        internal const string USR0165 = "OLE.Constants.USR0165";
        internal const string USR0166 = "OLE.Constants.USR0166";
        internal const string USR0167 = "OLE.Constants.USR0167";
    }
}
