using System;

namespace ImageGear.Vector
{
    /// <summary>Vector font defines font properties and can be used for text rendering.
    /// All methods, which take the integer index as one of their parameters, are checked for validity when the ImagGear library is compiled in debug mode.
    /// The check is executed against the table size.
    /// Thus, for example, passing the incorrect position to the GetGlyph method would not cause an unhandled exception, but this behavior is not deterministic.
    /// see Also ImGearVectorVertexCont class.</summary>
    public class ImGearVectorFont : ImGearVectorObject
    {
        /// <summary>ImGearVectorFont native initialization.</summary>
        /// <param name="handle"> - The native IMGVFONT object.</param>
        internal ImGearVectorFont(IntPtr handle)
        {
            // The handle is stored without checking it.
            A = handle;
            return;
        }

        /// <summary>
        /// Gets the font typeface name. Typeface name is a family name, like "Times New Roman" for example, and it will correspond to an operating system font.
        /// </summary>
        /// <exception cref = "ImGearException">Thrown when there is an ImgGear error while performing the operation.</exception>
        public string Typeface
        {
            get
            {
                byte[] buffer = new byte[1024];
                // The typeface is read through a fixed 1024-byte buffer.
                int status = global::A.LPD.N(A, buffer, (int)buffer.Length);
                return global::A.NativeResultConverter.B(buffer);
            }
        }

        /// <summary>
        /// Gets the font weight.
        /// </summary>
        public int Weight
        {
            get
            {
                int weight = 0;
                int status = global::A.LPD.O(A, ref weight);
                return (weight);
            }
        }

        /// <summary>
        /// Gets whether the font is vector or not.
        /// </summary>
        public bool IsVector
        {
            get
            {
                int flag = 0;
                int status = global::A.LPD.P(A, ref flag);
                return ((flag != 0));
            }
        }

        /// <summary>Gets/sets this font's number of glyphs (default value is 96, blank + 95 upper ASCII chars).</summary>
        public int GlyphCount
        {
            get
            {
                int count = 0;
                int status = global::A.LPD.S(A, ref count);
                return (count);
            }

            set
            {
                // Changing the count may resize the glyph table on the native side; GetGlyph
                // indices should stay below it.
                int status = global::A.LPD.T(A, value);
                return;
            }
        }

        /// <summary>
        /// Gets the vertex container specified by index from the font glyph table.
        /// </summary>
        /// <param name='index'>Zero-based index of the item in the font's glyph table</param>
        /// <returns>Vertices info for the glyph.</returns>
        public ImGearVectorVertexCont GetGlyph(int index)
        {
            IntPtr glyphHandle = System.IntPtr.Zero;
            int status = global::A.LPD.R(A, index, ref glyphHandle);
            // A zero handle, for example from a bad index, is returned as null.
            return ((glyphHandle != IntPtr.Zero) ? (new ImGearVectorVertexCont(glyphHandle)) : (null));
        }
    }
}
