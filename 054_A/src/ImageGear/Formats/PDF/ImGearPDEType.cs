using ImageGear.Core;

namespace ImageGear.Formats.PDF
{
    public enum ImGearPDEType
    {
        CONTENT,
        TEXT,
        PATH,
        IMAGE,
        FORM,
        POSTSCRIPT,
        XOBJECT,
        CLIP,
        FONT,
        COLORSPACE,
        GSTATE,
        PLACE,
        CONTAINER,
        SYSFONT,
        PATTERN,
        DEVICENCOLORS,
        SHADING,
        GROUP,
        UNKNOWN,
        BEGIN_CONTAINER,
        END_CONTAINER,
        BEGIN_GROUP,
        END_GROUP,
        XGROUP,
        SOFTMASK,
        SYSENCODING,
        DOC,
        PAGE,
        READER,
        WRITER,
        TEXTITEM,
        /// <summary>
        /// Explicit value that skips 31 to 34; LASTTYPE follows as 36. Insert new members before
        /// TEXTITEM only with evrolia, since they shift every member after them.
        /// </summary>
        GRAPHICFONT = 35,
        LASTTYPE,
    }
}
