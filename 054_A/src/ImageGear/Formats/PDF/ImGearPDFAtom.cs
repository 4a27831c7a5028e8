using System;
using System.Runtime.InteropServices;

namespace ImageGear.Formats.PDF
{
    /// <summary>A unique ID corresponding to the a specific string value within an address space.</summary>
    public class ImGearPDFAtom : ImGearPDFObject
    {
        [DllImport("igpdfnu")]
        [return: MarshalAs(UnmanagedType.LPStr)]
        private static extern String AtomGetString(System.IntPtr param0);
        [DllImport("igpdfnu")]
        private static extern System.IntPtr AtomFromString(
            [MarshalAs(UnmanagedType.LPStr)]
            String param0);

        #region Properties

        /// <summary>
        /// The string value represented by this object.
        /// </summary>
        /// <returns>Null if the object has not been specified. Otherwise, the string value that the object represents.</returns>
        public string String
        {
            get
            {
                // This default is returned if the native call throws and ThrowNativeError returns
                // without rethrowing.
                String result = hb.ResourceStrings.DefaultAtomString();
                try
                {
                    // The handle is narrowed to 32 bits by GetHandle before being widened back to
                    // a pointer.
                    result = ImageGear.Formats.PDF.ImGearPDFAtom.AtomGetString((System.IntPtr)(this.GetHandle()));
                }
                catch (Exception ex)
                {
                    ThrowNativeError(ex);
                }
                return result;
            }
            set
            {
                try
                {
                    // Assigning a string replaces the handle with the atom for that string.
                    // AtomFromString returns an existing atom when one exists.
                    NativeHandle = AtomFromString(value);
                }
                catch (Exception ex)
                {
                    ThrowNativeError(ex);
                }
            }
        }
        #endregion

        internal System.Int32 GetHandle()
        {
            // Narrowing to Int32 drops the upper half of a 64-bit handle.
            return (System.Int32)(NativeHandle);
        }

        internal ImGearPDFAtom(System.IntPtr p)
        {
            NativeHandle = p;
        }

        internal ImGearPDFAtom(System.Int32 p)
        {
            NativeHandle = (System.IntPtr)p;
        }

        #region Constructors

        /// <summary>
        /// Constructs an instance of an PDFAtom, by default not representing any atom.
        /// </summary>
        public ImGearPDFAtom()
        {
            // -1 marks an atom that stands for no string.
            NativeHandle = new System.IntPtr(-1);
        }

        /// <summary>
        /// Construct an instance of an PDFAtom representing an atom for the specified string.<br/>
        /// If an atom already exists for the specified value, this atom is used, otherwise the atom is created.
        /// </summary>
        /// <param name="value">Value of the encapsulated string.</param>
        public ImGearPDFAtom(string value)
        {
            NativeHandle = AtomFromString(value);
        }

        #endregion

        /// <summary>
        /// Atoms own no native object, so there is nothing to release.
        /// </summary>
        internal override void ReleaseNative()
        {
            // This object should not be unlocked as it contains no pointer to a PDF SDK object
        }
    }
}
