using System;
using System.Linq;
using System.Text;
using System.Runtime.InteropServices;

using App.Pdf;
using ImageGear.Core;
using ImageGear.Formats.PDF.Forms.Internal;

namespace ImageGear.Formats.PDF.Forms
{
    /// <summary>
	/// Represents a single or multi-line text box field.
	/// </summary>
    public sealed class TextField : Field
    {
        /// <summary>
		/// Returns or sets the text of the text field when the rich text input text is checked.
		/// This property supports both the xhtml format and the CDATA format.
		/// The CDATA format is a string of text surrounded by the tag &lt;![CDATA[ text ]]&gt;.
		/// This property forces the rich text check.
		/// </summary>
        public unsafe string RichTextValue
        {
            get
            {
                string value = String.Empty;
                try
                {
                    // The first call passes a null buffer and size 0 only to learn the length
                    // needed for the rich text.
                    int size = CPDFTextAcroformField_GetRichTextValue(NativeHandle, IntPtr.Zero, 0);
                    CheckNativeError(false);

                    // A zero length means no value yet; returning early avoids allocating and
                    // marshalling an empty buffer.
                    if(size == 0) // a text field without a value yet
                        return String.Empty;

                    StringBuilder resultSb = new StringBuilder(size);
                    // The builder is padded to the reported size so the native side has room to
                    // write into.
                    Marshaler.PadBuilder(size, ref resultSb);
                    IntPtr pSb = Marshaler.MarshalManagedToNative(resultSb);
                    // Capacity + 1 leaves room for the terminating character: a 10-character value
                    // gets a 10-capacity builder and a size argument of 11.
                    CPDFTextAcroformField_GetRichTextValue(NativeHandle, pSb, resultSb.Capacity + 1);
                    CheckNativeError(false);

                    // The buffer is read back and released in one step, so pSb must not be used
                    // after this.
                    value = Marshaler.ReadStringAndRelease(pSb);
                }
                catch (Exception ex)
                {
                    ThrowNativeError(ex);
                }

                return value;
            }
            set
            {
                try
                {
                    CPDFTextAcroformField_SetRichTextValue(NativeHandle, value);
                    CheckNativeError(false);
                }
                catch (Exception ex)
                {
                    ThrowNativeError(ex);
                }
            }
        }

        [DllImport("igpdfnu")]
        private static extern int CPDFTextAcroformField_GetRichTextValue(IntPtr p_this, IntPtr p_value, int size);

        [DllImport("igpdfnu")]
        private static extern void CPDFTextAcroformField_SetRichTextValue(IntPtr p_this,
            [MarshalAs(UnmanagedType.CustomMarshaler,
            MarshalCookie = "cleanup=none", MarshalType = "Core.StringMarshaler")]
            string val);

        /// <summary>
		/// Returns or sets the maximum text input length the field can accept.
		/// </summary>
		/// <remarks>
		/// The Get method will return 0 if the particular field does not have 
		/// a text size restriction; non-existing key will yield the same results. This method 
		/// ignores inheritance.
		/// </remarks>
        public int MaxLength
        {
            get
            {
                // -1 is returned only if the native call fails without ThrowNativeError throwing;
                // a field with no limit reads as 0.
                int length = -1;
                try
                {
                    length = CPDFTextAcroformField_GetMaxLength(NativeHandle);
                    CheckNativeError(false);
                }
                catch (Exception ex)
                {
                    ThrowNativeError(ex);
                }

                return length;
            }
            set
            {
                try
                {
                    CPDFTextAcroformField_SetMaxLength(NativeHandle, value);
                    CheckNativeError(false);
                }
                catch (Exception ex)
                {
                    ThrowNativeError(ex);
                }
            }
        }

        /// <summary>
		/// Indicates whether a text box can accept multiple lines of input.
		/// This corresponds to the bit 13 of the field flags.
		/// </summary>
		public bool MultiLine
        {
            get
            {
                // 4096 is 1 << 12, bit 13 counted from 1; each flag mask below is 1 shifted by the
                // documented bit number minus one.
                return HasFlag(Attributes.Attribute4096);
            }
            set
            {
                SetFlag(Attributes.Attribute4096, value);
            }
        }

        /// <summary>
		/// Indicates whether a text box should contain a password.
		/// This corresponds to the bit 14 of the field flags.
		/// </summary>
		public bool Password
        {
            get
            {
                return HasFlag(Attributes.Attribute8192);
            }
            set
            {
                SetFlag(Attributes.Attribute8192, value);
            }
        }

        /// <summary>
		/// Indicates whether the text entered in a field represents a pathname of a file.
		/// This corresponds to the bit 21 of the field flags.
		/// </summary>
		public bool FileSelect
        {
            get
            {
                return HasFlag(Attributes.Attribute1048576);
            }
            set
            {
                SetFlag(Attributes.Attribute1048576, value);
            }
        }

        /// <summary>
		/// Indicates whether the text entered in a field should be checked for spelling.
		/// This corresponds to the bit 23 of the field flags.
		/// </summary>
		public bool DoNotSpellCheck
        {
            get
            {
                return HasFlag(Attributes.Attribute4194304);
            }
            set
            {
                SetFlag(Attributes.Attribute4194304, value);
            }
        }

        /// <summary>
		/// Indicates whether the field should not scroll text beyond its visible width.
		/// This corresponds to the bit 24 of the field flags.
		/// </summary>
		public bool DoNotScroll
        {
            get
            {
                return HasFlag(Attributes.Attribute8388608);
            }
            set
            {
                SetFlag(Attributes.Attribute8388608, value);
            }
        }

        /// <summary>
		/// Indicates whether the length computed from the widget rectangle and the border width
		/// are supposed to determine the precise positions of characters.
		/// This corresponds to the bit 25 of the field flags.
		/// </summary>
		public bool Comb
        {
            get
            {
                return HasFlag(Attributes.Attribute16777216);
            }
            set
            {
                SetFlag(Attributes.Attribute16777216, value);
            }
        }

        /// <summary>
		/// Indicates whether the content of the text field contains rich text as defined
		/// by the PDF standard.
		/// This corresponds to the bit 26 of the field flags.
		/// </summary>
		public bool RichText
        {
            get
            {
                // Same mask as RadioGroup.RadiosInUnison; the bit means rich text only for text
                // fields.
                return HasFlag(Attributes.Attribute33554432);
            }
            set
            {
                SetFlag(Attributes.Attribute33554432, value);
            }
        }

        /// <summary>
		/// Returns or sets the value of the text field.
		/// </summary>
        public string Value
        {
            get
            {
                if(Values.Count() <= 0)
                    return String.Empty;
                return Values[0];
            }
            set
            {
                // Assigning wraps the text in a one-element array, replacing any previous values.
                Values = new string[] {value};
            }
        }

        /// <summary>
		/// Returns or sets the default value of the text field.
		/// </summary>
        public string DefaultValue
        {
            get
            {
                if(DefaultValues.Count() <= 0)
                    return String.Empty;
                return DefaultValues[0];
            }
            set
            {
                DefaultValues = new string[] {value};
            }
        }

        [DllImport("igpdfnu")]
        private static extern int CPDFTextAcroformField_GetMaxLength(IntPtr p_this);

        [DllImport("igpdfnu")]
        private static extern void CPDFTextAcroformField_SetMaxLength(IntPtr p_this, int val);

        internal TextField(IntPtr pNativeObject, ImGearPDFDocument documentToAccessFrom) : 
            base(pNativeObject, documentToAccessFrom)
        {}
    }
}
