/*
 * Wraps a native word pointer and reads its length, character offset, text, raw bytes, quads,
 * style transitions and per-character styles. The useBigEndianUnicode flag, fixed at construction,
 * decides how String decodes: as UTF-16 big-endian from Bytes, or through a single-byte LPStr
 * read. Both String and Bytes fetch Length from native code to size their buffers. They read the
 * text through the same CPDWord_GetString entry, using two overloads.
 */
using System;
using System.Text;

using System.Runtime.InteropServices;

using ImageGear.Core;

namespace ImageGear.Formats.PDF
{
    /// <summary>
    /// @ief 
    /// @url ImGearPDFWord.html
    /// </summary>
    public sealed class ImGearPDFWord : ImGearPDFObject
    {
        /// <summary>
        /// Set only by the constructor. When true, String decodes Bytes with
        /// Encoding.BigEndianUnicode instead of reading through the StringBuilder overload.
        /// </summary>
        bool useBigEndianUnicode;

        #region Properties

        public int Length
        {
            get
            {
                int length = 0;
                try
                {
                    length = CPDWord_GetLength( NativeHandle );
                    CheckNativeError( false );
                }
                catch( Exception ex )
                {
                    ThrowNativeError( ex );
                }

                return length;
            }
        }

        /// <summary>
        /// The native value is a ushort widened to int, so results range from 0 to 65535.
        /// </summary>
        public int CharOffset
        {
            get
            {
                int charOffset = 0;
                try
                {
                    charOffset = CPDWord_GetCharOffset( NativeHandle );
                    CheckNativeError( false );
                }
                catch( Exception ex )
                {
                    ThrowNativeError( ex );
                }

                return charOffset;
            }
        }        

        /// <summary>
        /// In the big-endian case each character takes two bytes, so a Length of 6 gives 3
        /// characters. Otherwise a StringBuilder is made with Length + 1, and that size is passed
        /// to native code. Length is fetched from native code on each use, twice in the LPStr path.
        /// </summary>
        public string String
        {
            get
            {
                if( useBigEndianUnicode ) {
                    return Encoding.BigEndianUnicode.GetString( this.Bytes );
                }

                StringBuilder strBuffer = new StringBuilder( ImGearCore.DefaultNativeCharSet, this.Length + 1 );
                try
                {
                    CPDWord_GetString( NativeHandle, strBuffer, this.Length + 1 );
                    CheckNativeError( false );
                }
                catch( Exception ex )
                {
                    ThrowNativeError( ex );
                }

                return strBuffer.ToString();
            }
        }

        /// <summary>
        /// Allocates exactly Length bytes with no extra slot and passes Length as the size; a
        /// Length of 0 gives an empty array.
        /// </summary>
        public byte[] Bytes
        {
            get
            {
                byte[] buffer = null;

                try
                {
                    buffer = new byte[this.Length];

                    CPDWord_GetString( NativeHandle, buffer, Length );
                    CheckNativeError( false );
                }
                catch( Exception ex )
                {
                    ThrowNativeError( ex );
                }

                return buffer;
            }
        }

        /// <summary>
        /// Like CharOffset, the native ushort is widened to int, giving 0 to 65535.
        /// </summary>
        public int QuadCount
        {
            get
            {
                int quadCount = 0;
                try
                {
                    quadCount = CPDWord_GetQuadCount( NativeHandle );
                    CheckNativeError( false );
                }
                catch( Exception ex )
                {
                    ThrowNativeError( ex );
                }

                return quadCount;
            }
        }
        #endregion

        [DllImport("igpdfnu", EntryPoint = "CPDWord_GetLength")]
        private static extern
            int CPDWord_GetLength(IntPtr p_this);

        [DllImport("igpdfnu", EntryPoint = "CPDWord_GetCharOffset")]
        private static extern
            ushort CPDWord_GetCharOffset(IntPtr p_this);

        [DllImport("igpdfnu", EntryPoint = "CPDWord_GetString")]
        private static extern
            void CPDWord_GetString(IntPtr p_this
                                 , [MarshalAs(UnmanagedType.LPStr)] 
                                   StringBuilder str
                                 , int size);

        /// <summary>
        /// Same native entry as the StringBuilder overload, declared again so the text can be read
        /// as raw bytes into a caller-sized array.
        /// </summary>
        [DllImport("igpdfnu", EntryPoint = "CPDWord_GetString")]
        private static extern
            void CPDWord_GetString(IntPtr p_this
                                 , [MarshalAs( UnmanagedType.LPArray )] 
				                   byte[] str
                                 , int size);

        [DllImport("igpdfnu", EntryPoint = "CPDWord_GetQuadCount")]
        private static extern
            ushort CPDWord_GetQuadCount(IntPtr p_this);

        [DllImport("igpdfnu", EntryPoint = "CPDWord_Delete")]
        private static extern
            void CPDWord_Delete(IntPtr p_this);

        [DllImport("igpdfnu", EntryPoint = "CPDWord_GetQuad")]
        private static extern
            ushort CPDWord_GetQuad(IntPtr p_this
                                 , short index
                                 , [In, Out] ImGearPDFFixedQuad pQuad);

        [DllImport("igpdfnu", EntryPoint = "CPDWord_GetStyleTransition")]
        private static extern
            short CPDWord_GetStyleTransition(IntPtr p_this
                                 , [MarshalAs( UnmanagedType.LPArray )]     
			                       short [] transitionTable
                                 , short size);

        [DllImport( "igpdfnu", EntryPoint = "CPDWord_GetCharStyle" )]
        private static extern
            IntPtr CPDWord_GetCharStyle( IntPtr p_this
                                 , IntPtr pWordFinder
                                 , int index);


        /// <summary>
        /// bigEndian is stored once, and no member changes it afterwards.
        /// </summary>
        internal ImGearPDFWord( IntPtr pVoid, bool bigEndian )
        {
            NativeHandle = pVoid;
            useBigEndianUnicode = bigEndian;
        }

        internal override void ReleaseNative() {
            CPDWord_Delete(NativeHandle);
        }

        /// <summary>
        /// index is cast to short, so values beyond 32767 wrap in an unchecked context; for
        /// example, 40000 becomes -25536. The native call fills the ImGearPDFFixedQuad passed
        /// In/Out, and that same object is returned.
        /// </summary>
        public ImGearPDFFixedQuad GetQuad(int index)
        {
            ImGearPDFFixedQuad pQuad = new ImGearPDFFixedQuad();

            try
            {
                CPDWord_GetQuad(NativeHandle, (short)index, pQuad);
                CheckNativeError( false );
            }
            catch (Exception ex)
            {
                ThrowNativeError( ex );
            }

            return pQuad;
        }

        /// <summary>
        /// Forwards the caller's table and size unchanged and returns the native short result.
        /// </summary>
        public short GetStyleTransition(
            short[] transitionTable,
            short size)
        {
            ImGearPDFFixedQuad pQuad = new ImGearPDFFixedQuad();
            short style = 0;

            try
            {
                style = CPDWord_GetStyleTransition(NativeHandle, transitionTable, size);
                CheckNativeError( false );
            }
            catch (Exception ex)
            {
                ThrowNativeError( ex );
            }

            return style;
        }

        /// <summary>
        /// Needs the word finder's native handle alongside the index. It returns null when the
        /// native call yields zero, and a new ImGearPDFStyle otherwise. A null wordFinder throws
        /// before the call, and the exception goes to ThrowNativeError.
        /// </summary>
        public ImGearPDFStyle GetCharStyle(
              ImGearPDFWordFinder wordFinder,
              int index)
        {
            ImGearPDFStyle charStyle = null;

            try
            {
                IntPtr pData = CPDWord_GetCharStyle( NativeHandle, wordFinder.NativeHandle, index );
			    CheckNativeError( false );
                if( pData != IntPtr.Zero ) {
				    charStyle = new ImGearPDFStyle( pData );
                }
            }
            catch (Exception ex)
            {
                ThrowNativeError( ex );
            }

            return charStyle;
        }
    }
}
