using System;
using System.Runtime.InteropServices;

namespace ImageGear.Formats.PDF
{
    /// <summary>ImGearPDFBasStream is a class for handling low-level PDF stream objects.</summary>
    /// <remarks>
    /// <para>PDF stream object is a sequence of bytes. This byte steam is contained in an ImGearPDFStream object, so
    /// use the mothods of the ImGearPDFStream object to extract and manipulate the data contained in a
    /// ImGearPDFBasStream.</para>
    /// </remarks>
    public sealed class ImGearPDFBasStream : ImGearPDFBasObj
    {
        /// <summary>
        /// The length atom is created lazily once and shared by all streams. Two threads may both
        /// create it, which is harmless because both get the same atom.
        /// </summary>
        private static volatile ImGearPDFAtom gs_LengthAtom = null;

        #region Native method declaration

        [DllImport("igpdfnu", EntryPoint = "CCosStream_GetVal")]
        private static extern int GetValue(IntPtr param0,
                [MarshalAs(UnmanagedType.LPArray)] System.Byte[] param1,
            int param2,
            out int param3);
        [DllImport("igpdfnu")]
        private static extern System.IntPtr CCosStream_GetDict(System.IntPtr param0);
        [DllImport("igpdfnu")]
        private static extern System.IntPtr CCosStream_Create(System.IntPtr param0,
            System.IntPtr param1);

        #endregion

        #region Properties

        /// <summary>
        /// Gets the value of the object.
        /// </summary>
        /// <returns>A copy of the value.</returns>
        public Byte[] Value
        {
            get
            {
                byte[] szValue = null;

                try
                {
                    // get stream length
                    Int32 nLength = 0;
                    GetValue(NativeHandle, null, 0, out nLength);
                    CheckNativeError(false);

                    // in the case when stream length is unknown passing 0 as argument, return value is set to 200 * stream type size
                    // trying to workaround it by simply multiplying number of read elements, and then shrinking read string to returned number of read elements after read
                    bool bUnknownLength = false;
                    // When the reported length equals 200 times the dictionary length, or the dictionary
                    // has no length, it is taken as unknown and the buffer is made 20 times larger.
                    // A dictionary length of 5 with a report of 1000 gives a 20000-byte buffer.
                    int nDictLength = GetGeneration();
                    if (nDictLength < 0 || nLength == 200 * nDictLength)
                    {
                        nLength *= 20;
                        bUnknownLength = true;
                    }
                                                
                    // allocate buffer
                    szValue = new Byte[nLength];

                    // get stream data
                    GetValue(NativeHandle, szValue, szValue.Length, out nLength);
                    CheckNativeError(false);

                    // shrink array to return value of number of read elements
                    if (bUnknownLength)
                    {
                        // The data is cut to the byte count returned by the second read.
                        var odetail = szValue;
                        var odetail2 = new Byte[nLength];
                        Array.Copy(odetail, 0, odetail2, 0, nLength);
                        szValue = odetail2;
                    }
                }
                catch (Exception e)
                {
                    ThrowNativeError(e);
                }
                return szValue;
            }
        }

        /// <summary>
        /// Gets the dictionary associated with the stream.
        /// </summary>
        public ImGearPDFBasDict Dict
        {
            get
            {
                ImGearPDFBasDict temp = null;
                try
                {
                    IntPtr pBasDictPtr = CCosStream_GetDict(NativeHandle);
                    CheckNativeError(false);
                    // A wrapper is made even when the native dictionary pointer is zero.
                    temp = new ImGearPDFBasDict(pBasDictPtr);
                }
                catch (Exception e)
                {
                    ThrowNativeError(e);
                }
                return temp;
            }
        }
        #endregion

        /// <summary>
        /// Gets the length of the stream from its dictionary.
        /// </summary>
        /// <returns>The value of the LENGTH entry in the Dict property.</returns>
        /// <remarks><para>If the stream length is not specified the 
        /// return value will be -1.</para></remarks>
        internal new int GetGeneration()
        {
            int nLength = -1;

            if (gs_LengthAtom == null)
            {
                // hb.ResourceStrings.LengthKey supplies the dictionary key name.
                gs_LengthAtom = new ImGearPDFAtom(hb.ResourceStrings.LengthKey());
            }

            ImGearPDFAtom pAtomLength = gs_LengthAtom;
            // The dictionary and the length object are disposed once they have been read.
            using (ImGearPDFBasDict pBasDict = Dict)
            {
                if (pBasDict != null && pBasDict.Known(pAtomLength))
                {
                    using (ImGearPDFBasObj pBasLength = pBasDict.Get(pAtomLength))
                    {
                        // Only an integer entry counts; any other type leaves the result at -1.
                        if (pBasLength.Type == ImGearPDFBasicType.INTEGER)
                            nLength = ((ImGearPDFBasInt)pBasLength).Value;
                    }
                }
            }

            return nLength;
        }

        internal ImGearPDFBasStream(System.IntPtr param0)
        {
            NativeHandle = param0;
        }

        #region Constructors

        internal ImGearPDFBasStream(App.Pdf.PdfDocument param0, ImGearPDFStream param1)
        {
            try
            {
                // The new stream takes its data from the given content stream in this document.
                NativeHandle = CCosStream_Create(param0.NativeHandle, param1.NativeHandle);
                CheckNativeError(false);
            }
            catch (Exception e)
            {
                ThrowNativeError(e);
            }
        }
        #endregion
    }
}
