/*
 * Wraps a native PDE font. Four public constructors create it from raw font data or from a system
 * font, and an internal one adopts an existing native handle. Each call passes NativeHandle to a
 * native function and then runs CheckNativeError. In a constructor, any failure is replaced by a
 * create error specific to that constructor; other methods pass the exception to ThrowNativeError.
 * Optional atoms, streams and documents are replaced by an empty ImGearPDFAtom or a zero pointer
 * before the native call. Operations that build or embed font data take the document's Cos handle,
 * which is disposed right after the call. Translation to Unicode asks for the size first and then
 * fills the buffer, and it returns an empty string on any failure.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Runtime.InteropServices;
using System.Text;
using hb;
using ImageGear.Core;

namespace ImageGear.Formats.PDF
{
/// <include file='CorePDEDocs.xml' path='ImGearDocs/Class[@name="ImGearPDEFont"]/*' />
public sealed class ImGearPDEFont : ImGearPDEObject
{
    #region Private Methods

    [DllImport(ImGearPDFObject.NativeLibraryName, EntryPoint = "CPDEFont_GetCreateNeedFlags")]
    private static extern ImGearPDEFontCreateNeedFlags CPDEFont_GetCreateNeedFlags([In] IntPtr self);

    [DllImport(ImGearPDFObject.NativeLibraryName, EntryPoint = "CPDEFont_IsEmbedded")]
    private static extern bool CPDEFont_IsEmbedded([In] IntPtr self);

    [DllImport(ImGearPDFObject.NativeLibraryName, EntryPoint = "CPDEFont_IsMultiByte")]
    private static extern bool CPDEFont_IsMultiByte([In] IntPtr self);

    /// <summary>
    /// widths and glyphNames are passed as bare arrays. The only size information sent with them is
    /// the firstCharacterIndex to lastCharacterIndex range.
    /// </summary>
    [DllImport(ImGearPDFObject.NativeLibraryName, EntryPoint = "CPDEFont_CreatePDEFont")]
    private static extern IntPtr CPDEFont_CreatePDEFont(
        [In]
        ImGearPDEFontAttrs attributes,
        Int32 firstCharacterIndex,
        Int32 lastCharacterIndex,
        [In, MarshalAs(UnmanagedType.LPArray)]
        Int16[] widths,
        [In, MarshalAs(UnmanagedType.LPArray)]
        String[] glyphNames,
        IntPtr encodingBaseName,
        IntPtr fontStream,
        Int32 length,
        Int32 encryptedPartLength,
        Int32 remainingPartLength,
        IntPtr pdfDoc
        );

    /// <summary>
    /// designVector is marshaled In/Out, so native code may write back into the caller's array.
    /// </summary>
    [DllImport(ImGearPDFObject.NativeLibraryName, EntryPoint = "CPDEFont_CreatePDEFontFromSysFont")]
    private static extern IntPtr CPDEFont_CreatePDEFontFromSysFont(
        [In]
        IntPtr systemFont,
        ImGearPDEFontCreateFlags options,
        IntPtr snapshotName,
        [In, Out, MarshalAs(UnmanagedType.LPArray)]
        Int32[] designVector,
        IntPtr pdfDoc
        );

    [DllImport(ImGearPDFObject.NativeLibraryName, EntryPoint = "CPDEFont_CreatePDEFontFromSysFontAndEncoding")]
    private static extern IntPtr CPDEFont_CreatePDEFontFromSysFontAndEncoding(
        [In]
        IntPtr systemFont,
        [In]
        IntPtr systemEncoding,
        IntPtr baseFontName,
        ImGearPDEFontCreateFlags options,
        IntPtr pdfDoc
        );

    [DllImport(ImGearPDFObject.NativeLibraryName, EntryPoint = "CPDEFont_CreatePDEFontFromSysFontWithParams")]
    private static extern IntPtr CPDEFont_CreatePDEFontFromSysFontWithParams(
        [In]
        IntPtr systemFont,
        [In]
        global::Core.ImGearLowerLevelFontParamsInternal parameters
        );

    [DllImport(ImGearPDFObject.NativeLibraryName, EntryPoint = "CPDEFont_Delete")]
    private static extern void CPDEFont_Delete([In] IntPtr self);

    [DllImport(ImGearPDFObject.NativeLibraryName, EntryPoint = "CPDEFont_GetAttrs")]
    private static extern void CPDEFont_GetAttrs(
        [In]
        IntPtr self,
        [In, Out]
        ImGearPDEFontAttrs attributes
        );

    /// <summary>
    /// No length is passed, so text must be a zero-terminated UTF-16 buffer. The callers append two
    /// zero bytes for this.
    /// </summary>
    [DllImport(ImGearPDFObject.NativeLibraryName, EntryPoint = "CPDEFont_GetFirstUnrepresentableCharacterIndex")]
    private static extern Int32 CPDEFont_GetFirstUnrepresentableCharacterIndex(
        [In]
        IntPtr self,
        [In]
        Byte[] text,
        Int32 startIndex
        );

    [DllImport(ImGearPDFObject.NativeLibraryName, EntryPoint = "CPDEFont_GetSysEncoding")]
    private static extern IntPtr CPDEFont_GetSysEncoding([In] IntPtr self);

    [DllImport(ImGearPDFObject.NativeLibraryName, EntryPoint = "CPDEFont_GetSysFont")]
    private static extern IntPtr CPDEFont_GetSysFont([In] IntPtr self);

    [DllImport(ImGearPDFObject.NativeLibraryName, EntryPoint = "CPDEFont_SetSysEncoding")]
    private static extern void CPDEFont_SetSysEncoding(
        [In]
        IntPtr self,
        IntPtr systemEncoding
        );

    [DllImport(ImGearPDFObject.NativeLibraryName, EntryPoint = "CPDEFont_SetSysFont")]
    private static extern void CPDEFont_SetSysFont(
        [In]
        IntPtr self,
        IntPtr systemFont
        );

    /// <summary>
    /// encoding needs room for 256 entries; GetOneByteEncoding allocates exactly that many.
    /// </summary>
    [DllImport(ImGearPDFObject.NativeLibraryName, EntryPoint = "CPDEFont_GetOneByteEncoding")]
    private static extern bool CPDEFont_GetOneByteEncoding(
        IntPtr self,
        Int32[] encoding);

    /// <summary>
    /// widths needs room for 256 entries; GetWidths allocates exactly that many.
    /// </summary>
    [DllImport(ImGearPDFObject.NativeLibraryName, EntryPoint = "CPDEFont_GetWidths")]
    private static extern void CPDEFont_GetWidths(
        [In]
        IntPtr self,
        [In, Out]
        Int16[] widths
        );

    [DllImport(ImGearPDFObject.NativeLibraryName, EntryPoint = "CPDEFont_CreateToUnicodeNow")]
    private static extern void CPDEFont_CreateToUnicodeNow(
        [In]
        IntPtr self,
        IntPtr pdfDoc
        );

    [DllImport(ImGearPDFObject.NativeLibraryName, EntryPoint = "CPDEFont_CreateWidthsNow")]
    private static extern void CPDEFont_CreateWidthsNow(
        [In]
        IntPtr self,
        IntPtr pdfDoc
        );

    [DllImport(ImGearPDFObject.NativeLibraryName, EntryPoint = "CPDEFont_EmbedNow")]
    private static extern void CPDEFont_EmbedNow(
        [In]
        IntPtr self,
        IntPtr pdfDoc
        );

    [DllImport(ImGearPDFObject.NativeLibraryName, EntryPoint = "CPDEFont_EmbedNowDontSubset")]
    private static extern void CPDEFont_EmbedNowDontSubset(
        [In]
        IntPtr self,
        IntPtr pdfDoc
        );

    /// <summary>
    /// length is the managed character count of the string marshaled here as ANSI.
    /// </summary>
    [DllImport(ImGearPDFObject.NativeLibraryName, EntryPoint = "CPDEFont_GetCodeByteCount", CharSet = CharSet.Ansi)]
    private static extern Int32 CPDEFont_GetCodeByteCount(
        [In]
        IntPtr self,
        [In, MarshalAs(UnmanagedType.LPStr)]
        String text,
        Int32 length
        );

    [DllImport(ImGearPDFObject.NativeLibraryName, EntryPoint = "CPDEFont_GetWidthsNow")]
    private static extern void CPDEFont_GetWidthsNow(
        [In]
        IntPtr self,
        IntPtr pdfDoc
        );

    [DllImport(ImGearPDFObject.NativeLibraryName, EntryPoint = "CPDEFont_SubsetNow")]
    private static extern void CPDEFont_SubsetNow(
        [In]
        IntPtr self,
        IntPtr pdfDoc
        );

    [DllImport(ImGearPDFObject.NativeLibraryName, EntryPoint = "CPDEFont_SumWidths", CharSet = CharSet.Ansi)]
    private static extern Int32 CPDEFont_SumWidths(
        [In]
        IntPtr self,
        [In, MarshalAs(UnmanagedType.LPStr)]
        String text,
        Int32 length
        );

    /// <summary>
    /// Called twice by TranslateToUnicode: first with a zero-length output buffer to learn the byte
    /// count needed, then with a buffer of that size.
    /// </summary>
    [DllImport(ImGearPDFObject.NativeLibraryName, EntryPoint = "CPDEFont_XLateToUCS")]
    private static extern Int32 CPDEFont_XLateToUCS(
        [In]
        IntPtr self,
        [In]
        Byte[] cids,
        Int32 cidsLength,
        [Out]
        Byte[] ucs,
        Int32 ucsLength
        );

    [DllImport(ImGearPDFObject.NativeLibraryName, EntryPoint = "CPDEFont_TranslateGlyphIdsToUnicode")]
    private static extern Int32 CPDEFont_TranslateGlyphIdsToUnicode(
        [In]
        IntPtr self,
        [In]
        Byte[] cids,
        Int32 cidsLength,
        [Out]
        Byte[] ucs,
        Int32 ucsLength
        );

    [DllImport(ImGearPDFObject.NativeLibraryName, EntryPoint = "CPDEFont_TranslateGlyphIdsToUnicodeIG")]
    private static extern Int32 CPDEFont_TranslateGlyphIdsToUnicodeIG(
        [In]
        IntPtr self,
        [In]
        Byte[] cids,
        Int32 cidsLength,
        [Out]
        Byte[] ucs,
        Int32 ucsLength
        );

    /// <summary>
    /// Returns the font's underlying Cos object, which GetCosDict wraps as a dictionary.
    /// </summary>
    [DllImport(ImGearPDFObject.NativeLibraryName, EntryPoint = "CPDEFont_GetCosObj")]
    private static extern IntPtr CPDEFont_GetCosObj([In] IntPtr self);

    #endregion


    #region Public Methods

    /// <include file='CorePDEDocs.xml' path='ImGearDocs/Type_Constructor[@name="ImGearPDEFont_PDFAPI_"]/*' />
    internal ImGearPDEFont(IntPtr self)
    {
        // Adopts a handle produced by native code, without creating anything or checking errors.
        // Disposing this instance deletes it through ReleaseNative.
        NativeHandle = self;
    }


    /// <include file='CorePDEDocs.xml' path='ImGearDocs/Type_Constructor[@name="ImGearPDEFont_ImGearPDEFontAttrs_Int32_Int32_Array_Array_ImGearPDFAtom_ImGearPDFStream_Int32_Int32_Int32_ImGearPDFDocument"]/*' />
    public ImGearPDEFont(ImGearPDEFontAttrs attributes, Int32 firstCharacterIndex, Int32 lastCharacterIndex, Int16[] widths, String[] glyphNames, ImGearPDFAtom encodingBaseName, ImGearPDFStream fontStream, Int32 length, Int32 encryptedPartLength, Int32 remainingPartLength, ImGearPDFDocument pdfDoc=null)
    {
        try
        {
            // A null encoding base name becomes a fresh ImGearPDFAtom whose handle is passed
            // instead. A null fontStream or pdfDoc becomes a zero pointer.
            if (encodingBaseName == null)
            {
                encodingBaseName = new ImGearPDFAtom();
            }

            // For a document, the handle from GetNativeDocument is passed directly, not its
            // CosDocument as in the ...Now methods.
            NativeHandle = CPDEFont_CreatePDEFont(
                attributes,
                firstCharacterIndex,
                lastCharacterIndex,
                widths,
                glyphNames,
                encodingBaseName.NativeHandle,
                fontStream != null ? fontStream.NativeHandle : IntPtr.Zero,
                length,
                encryptedPartLength,
                remainingPartLength,
                pdfDoc != null ? pdfDoc.GetNativeDocument().NativeHandle : IntPtr.Zero);
            CheckNativeError();

        }
        catch (Exception)
        {
            // Any failure, including native status text or a null reference, is reported only as
            // the generic font-create error. The native message is not passed on.
            ImGearException.ThrowError(ImGearErrorCodes.PDFErrorCodeDLLNet,
                ResourceStrings.ErrPDE_FONT_CREATE());
        }
    }


    /// <include file='CorePDEDocs.xml' path='ImGearDocs/Type_Constructor[@name="ImGearPDEFont_ImGearPDFSysFont_ImGearPDEFontCreateFlags_ImGearPDFAtom_ImGearInt32Array_ImGearPDFDocument"]/*' />
    public ImGearPDEFont(ImGearPDFSysFont systemFont, ImGearPDEFontCreateFlags options, ImGearPDFAtom snapshotName, Int32[] designVector, ImGearPDFDocument pdfDoc=null)
    {
        try
        {
            // Only snapshotName gets a fallback. A null systemFont fails on .NativeHandle and ends
            // in the catch below.
            if (snapshotName == null)
            {
                snapshotName = new ImGearPDFAtom();
            }

            NativeHandle = CPDEFont_CreatePDEFontFromSysFont(
                systemFont.NativeHandle,
                options,
                snapshotName.NativeHandle,
                designVector,
                pdfDoc != null ? pdfDoc.GetNativeDocument().NativeHandle : IntPtr.Zero);
            CheckNativeError();
        }
        catch (Exception)
        {
            // The error is replaced as in the first constructor, but with the system-font message.
            ImGearException.ThrowError(ImGearErrorCodes.PDFErrorCodeDLLNet,
                ResourceStrings.ErrPDE_FONT_CREATE_SYSFONT());
        }

    }


    /// <include file='CorePDEDocs.xml' path='ImGearDocs/Type_Constructor[@name="ImGearPDEFont_ImGearPDFSysFont_ImGearPDFSysEncoding_ImGearPDFAtom_ImGearPDEFontCreateFlags_ImGearPDFDocument"]/*' />
    public ImGearPDEFont(ImGearPDFSysFont systemFont, ImGearPDFSysEncoding systemEncoding, ImGearPDFAtom baseFontName, ImGearPDEFontCreateFlags options, ImGearPDFDocument pdfDoc=null)
    {
        try
        {
            // Only baseFontName has a null fallback; systemFont and systemEncoding must be
            // non-null.
            if (baseFontName == null)
            {
                baseFontName = new ImGearPDFAtom();
            }

            NativeHandle = CPDEFont_CreatePDEFontFromSysFontAndEncoding(
                systemFont.NativeHandle,
                systemEncoding.NativeHandle,
                baseFontName.NativeHandle,
                options,
                pdfDoc != null ? pdfDoc.GetNativeDocument().NativeHandle : IntPtr.Zero);
            CheckNativeError();
        }
        catch (Exception)
        {
            ImGearException.ThrowError(ImGearErrorCodes.PDFErrorCodeDLLNet,
                ResourceStrings.ErrPDE_FONT_CREATE_SYSFONT_ENCODING());
        }
    }


    /// <include file='CorePDEDocs.xml' path='ImGearDocs/Type_Constructor[@name="ImGearPDEFont_ImGearPDFSysFont_ImGearLowerLevelFontParams"]/*' />
    public ImGearPDEFont(ImGearPDFSysFont systemFont, ImGearPDEFontCreateFromSysFontParams parameters)
    {
        try
        {
            // The native structure comes from parameters.GetInternalStructure(). No document
            // handle is passed on this path.
            NativeHandle = CPDEFont_CreatePDEFontFromSysFontWithParams(
                systemFont.NativeHandle,
                parameters.GetInternalStructure()
            );
            CheckNativeError();
        }
        catch (Exception)
        {
            ImGearException.ThrowError(ImGearErrorCodes.PDFErrorCodeDLLNet,
                ResourceStrings.ErrPDE_FONT_CREATE_SYSFONT_PARAMS());
        }
    }


    /// <include file='CorePDEDocs.xml' path='ImGearDocs/Destructor[@name="Destructor_ImGearPDEFont"]/*' />
    internal override void ReleaseNative()
    {
        // Deletes the native font without an error check. The base class calls it on its disposing
        // path.
        CPDEFont_Delete(NativeHandle);
    }


    /// <include file='CorePDEDocs.xml' path='ImGearDocs/Member[@name="ImGearPDEFont_GetAttributes_"]/*' />
    public ImGearPDEFontAttrs GetAttributes()
    {
        // attrs is allocated here and filled by the native call through [In, Out] marshaling.
        ImGearPDEFontAttrs attrs = new ImGearPDEFontAttrs();
        try
        {
            CPDEFont_GetAttrs(NativeHandle, attrs);
            CheckNativeError();
        }
        catch (Exception e)
        {
            ThrowNativeError(e);
        }
        return attrs;
    }

    /// <include file='CorePDEDocs.xml' path='ImGearDocs/Member[@name="ImGearPDEFont_FindUnrepresentableCharacters_String"]/*' />
    public ReadOnlyCollection<Char> FindUnrepresentableCharacters(String text)
    {
        // Collects each character the font cannot represent. It asks native code for the next bad
        // index, starting each search just past the previous hit. Duplicates are kept, with one
        // entry per occurrence.
        List<Char> unrepresentableCharacters = new List<Char>();

        // Index in text of the last bad character found. -1 means none found yet, so the first
        // search starts at 0.
        Int32 firstCharIndex = -1;

        try
        {
            // Little-endian UTF-16. GetBytes does not write a byte order mark, so character i sits
            // at bytes 2i and 2i+1.
            UnicodeEncoding encoding = new UnicodeEncoding(false, true);
            Int32 byteCount = encoding.GetByteCount(text);
            // The two extra bytes store a terminating zero character after the encoded text.
            Byte[] bytes = new Byte[byteCount + 2];
            encoding.GetBytes(text, 0, text.Length, bytes, 0);
            bytes[byteCount] = 0;

            do
            {
                // The code treats the returned index as an offset from the start index. With bad
                // characters at 3 and 5, the first call from 0 returns 3, giving -1 + 3 + 1 = 3.
                // The next call from 4 returns 1, giving 3 + 1 + 1 = 5.
                Int32 badCharacterIndex = CPDEFont_GetFirstUnrepresentableCharacterIndex(NativeHandle, bytes, firstCharIndex + 1);
                CheckNativeError();

                // -1 means there is no further unrepresentable character and ends the scan. The
                // loop also stops once firstCharIndex reaches text.Length.
                if (badCharacterIndex == -1)
                {
                    break;
                }

                firstCharIndex += (badCharacterIndex + 1);

                unrepresentableCharacters.Add(text[firstCharIndex]);

            } while (firstCharIndex < text.Length);
        }
        catch (Exception e)
        {
            ThrowNativeError(e);
        }

        // Wrapped read-only, so callers cannot change the list.
        return unrepresentableCharacters.AsReadOnly();
    }


    /// <include file='CorePDEDocs.xml' path='ImGearDocs/Member[@name="ImGearPDEFont_IsTextRepresentable_String"]/*' />
    public Boolean IsTextRepresentable(String text)
    {
        try
        {
            UnicodeEncoding encoding = new UnicodeEncoding(false, true);
            Int32 byteCount = encoding.GetByteCount(text);
            Byte[] bytes = new Byte[byteCount + 2];
            encoding.GetBytes(text, 0, text.Length, bytes, 0);
            bytes[byteCount] = 0;

            // Same encoding and zero terminator as FindUnrepresentableCharacters, but with a
            // single search from index 0. Any non-negative index means at least one character
            // cannot be represented.
            Int32 badCharacterIndex = CPDEFont_GetFirstUnrepresentableCharacterIndex(NativeHandle, bytes, 0);
            CheckNativeError();

            return badCharacterIndex < 0;
        }
        catch (Exception ex)
        {
            ThrowNativeError(ex);
        }
        // Reached only if ThrowNativeError returns without throwing.
        return false;
    }


    /// <include file='CorePDEDocs.xml' path='ImGearDocs/Member[@name="ImGearPDEFont_GetSysEncoding_"]/*' />
    public ImGearPDFSysEncoding GetSysEncoding()
    {
        ImGearPDFSysEncoding encoding = null;
        try
        {
            // The returned pointer is wrapped without a zero check before ImGearPDFSysEncoding is
            // built.
            IntPtr encodingIntPtr = CPDEFont_GetSysEncoding(NativeHandle);
            CheckNativeError();
            encoding = new ImGearPDFSysEncoding(encodingIntPtr);
        }
        catch (Exception ex)
        {
            ThrowNativeError(ex);
        }

        return encoding;
    }


    /// <include file='CorePDEDocs.xml' path='ImGearDocs/Member[@name="ImGearPDEFont_GetSysFont_"]/*' />
    public ImGearPDFSysFont GetSysFont()
    {
        ImGearPDFSysFont font = null;
        try
        {
            // As in GetSysEncoding, the pointer is wrapped without a zero check.
            IntPtr fontIntPtr = CPDEFont_GetSysFont(NativeHandle);
            CheckNativeError();
            font = new ImGearPDFSysFont(fontIntPtr);
        }
        catch (Exception ex)
        {
            ThrowNativeError(ex);
        }

        return font;
    }


    /// <include file='CorePDEDocs.xml' path='ImGearDocs/Member[@name="ImGearPDEFont_SetSysEncoding_ImGearPDFSysEncoding"]/*' />
    public void SetSysEncoding(ImGearPDFSysEncoding systemEncoding)
    {
        try
        {
            // systemEncoding is dereferenced before the native call, so null throws and is
            // reported through ThrowNativeError.
            CPDEFont_SetSysEncoding(NativeHandle, systemEncoding.NativeHandle);
            CheckNativeError();
        }
        catch (Exception ex)
        {
            ThrowNativeError(ex);
        }
    }


    /// <include file='CorePDEDocs.xml' path='ImGearDocs/Member[@name="ImGearPDEFont_SetSysFont_ImGearPDFSysFont"]/*' />
    public void SetSysFont(ImGearPDFSysFont systemFont)
    {
        try
        {
            // A null systemFont fails the same way as a null encoding in SetSysEncoding.
            CPDEFont_SetSysFont(NativeHandle, systemFont.NativeHandle);
            CheckNativeError();
        }
        catch (Exception ex)
        {
            ThrowNativeError(ex);
        }
    }

    /// <include file='CorePDEDocs.xml' path='ImGearDocs/Member[@name="ImGearPDEFont_GetOneByteEncoding_"]/*' />
    public ImGearPDFAtom[] GetOneByteEncoding()
    {
        ImGearPDFAtom[] atoms = null;
        try
        {
            // The native call fills 256 raw atom values, one for each single-byte code.
            Int32[] rawAtoms = new Int32[256];

            Boolean hasOneByteEncoding = CPDEFont_GetOneByteEncoding(NativeHandle, rawAtoms);
            CheckNativeError();

            // false means the font has no one-byte encoding. The method then returns null, not an
            // empty array.
            if (hasOneByteEncoding)
            {
                atoms = new ImGearPDFAtom[256];

                for(Int32 i = 0; i < 256; i++)
                {
                    // Each raw Int32 is widened to IntPtr to build the atom wrapper. Index i is
                    // the code, so atoms[65] is the entry for code 65.
                    atoms[i] = new ImGearPDFAtom((IntPtr)rawAtoms[i]);
                }
            }

        }
        catch (Exception ex)
        {
            ThrowNativeError(ex);
        }

        return atoms;
    }


    /// <include file='CorePDEDocs.xml' path='ImGearDocs/Member[@name="ImGearPDEFont_GetWidths_"]/*' />
    public Int16[] GetWidths()
    {
        // Fixed 256-entry buffer, one width per single-byte code, filled in place by native code.
        Int16[] widths = new Int16[256];
        try
        {
            CPDEFont_GetWidths(NativeHandle, widths);
            CheckNativeError();
        }
        catch (Exception e)
        {
            ThrowNativeError(e);
        }
        return widths;
    }


    /// <include file='CorePDEDocs.xml' path='ImGearDocs/Member[@name="ImGearPDEFont_CreateToUnicodeNow_ImGearPDFDocument"]/*' />
    public void CreateToUnicodeNow(ImGearPDFDocument document)
    {
        try
        {
            // The Cos document handle is disposed as soon as the native call returns, so it never
            // outlives this method. The other ...Now methods use the same pattern.
            using (App.Pdf.CosDocumentHandle doc = document.GetNativeDocument().CosDocument)
            {
                CPDEFont_CreateToUnicodeNow(NativeHandle, doc.NativeHandle);
                CheckNativeError();
            }
        }
        catch (Exception ex)
        {
            ThrowNativeError(ex);
        }
    }


    /// <include file='CorePDEDocs.xml' path='ImGearDocs/Member[@name="ImGearPDEFont_CreateWidthsNow_ImGearPDFDocument"]/*' />
    public void CreateWidthsNow(ImGearPDFDocument document)
    {
        try
        {
            using (App.Pdf.CosDocumentHandle doc = document.GetNativeDocument().CosDocument)
            {
                CPDEFont_CreateWidthsNow(NativeHandle, doc.NativeHandle);
                CheckNativeError();
            }
        }
        catch (Exception ex)
        {
            ThrowNativeError(ex);
        }
    }


    /// <include file='CorePDEDocs.xml' path='ImGearDocs/Member[@name="ImGearPDEFont_EmbedNow_ImGearPDFDocument"]/*' />
    public void EmbedNow(ImGearPDFDocument document)
    {
        try
        {
            // Uses the same disposed-after-use Cos handle as CreateToUnicodeNow, with the
            // subsetting entry point.
            using (App.Pdf.CosDocumentHandle doc = document.GetNativeDocument().CosDocument)
            {
                CPDEFont_EmbedNow(NativeHandle, doc.NativeHandle);
                CheckNativeError();
            }
        }
        catch (Exception ex)
        {
            ThrowNativeError(ex);
        }
    }


    /// <include file='CorePDEDocs.xml' path='ImGearDocs/Member[@name="ImGearPDEFont_EmbedNowDontSubset_ImGearPDFDocument"]/*' />
    public void EmbedNowDontSubset(ImGearPDFDocument document)
    {
        try
        {
            // Same as EmbedNow but calls the DontSubset entry point.
            using (App.Pdf.CosDocumentHandle doc = document.GetNativeDocument().CosDocument)
            {
                CPDEFont_EmbedNowDontSubset(NativeHandle, doc.NativeHandle);
                CheckNativeError();
            }
        }
        catch (Exception ex)
        {
            ThrowNativeError(ex);
        }
    }


    /// <include file='CorePDEDocs.xml' path='ImGearDocs/Member[@name="ImGearPDEFont_GetCodeByteCount_String"]/*' />
    public Int32 GetCodeByteCount(String text)
    {
        Int32 val = 0;
        try
        {
            // A null text throws here and is reported through ThrowNativeError. The result stays 0
            // if that call returns.
            val = CPDEFont_GetCodeByteCount(NativeHandle, text, text.Length);
            CheckNativeError();
        }
        catch (Exception ex)
        {
            ThrowNativeError(ex);
        }
        return val;
    }


    /// <include file='CorePDEDocs.xml' path='ImGearDocs/Member[@name="ImGearPDEFont_GetWidthsNow_ImGearPDFDocument"]/*' />
    public void GetWidthsNow(ImGearPDFDocument document)
    {
        try
        {
            using (App.Pdf.CosDocumentHandle doc = document.GetNativeDocument().CosDocument)
            {
                CPDEFont_GetWidthsNow(NativeHandle, doc.NativeHandle);
                CheckNativeError();
            }
        }
        catch (Exception ex)
        {
            ThrowNativeError(ex);
        }
    }


    /// <include file='CorePDEDocs.xml' path='ImGearDocs/Member[@name="ImGearPDEFont_SubsetNow_ImGearPDFDocument"]/*' />
    public void SubsetNow(ImGearPDFDocument document)
    {
        try
        {
            using (App.Pdf.CosDocumentHandle doc = document.GetNativeDocument().CosDocument)
            {
                CPDEFont_SubsetNow(NativeHandle, doc.NativeHandle);
                CheckNativeError();
            }
        }
        catch (Exception ex)
        {
            ThrowNativeError(ex);
        }
    }


    /// <include file='CorePDEDocs.xml' path='ImGearDocs/Member[@name="ImGearPDEFont_SumWidths_String"]/*' />
    public Int32 SumWidths(String text)
    {
        Int32 val = 0;
        try
        {
            // Same marshaling as GetCodeByteCount: an ANSI string plus its managed character
            // count.
            val = CPDEFont_SumWidths(NativeHandle, text, text.Length);
            CheckNativeError();
        }
        catch (Exception ex)
        {
            ThrowNativeError(ex);
        }
        return val;
    }

    /// <summary>
    /// Internal. Converts cids to unicode.
    /// </summary>
    /// <param name="input">Array of cids.</param>
    /// <returns>String built from Unicode chars.</returns>
    internal String TranslateToUnicode(Byte[] input)
    {
        // The native output is read as big-endian UTF-16 without a byte order mark, so the bytes
        // 0x00 0x41 become "A".
        var bigEndian = new UnicodeEncoding(true, false);
        Int32 length = 0;
        Byte[] charData = new Byte[0];
        try
        {
            // The first call passes an empty buffer with size 0 to get the byte length needed. For
            // example, 6 means three UTF-16 code units.
            length = CPDEFont_XLateToUCS(this.NativeHandle, input, input.Length, charData, 0);
            CheckNativeError();
            // A zero length skips the second call and decodes the empty buffer to an empty string.
            if (length != 0)
            {
                charData = new Byte[length];
                // The second call fills a buffer of exactly the reported size. The length it
                // returns is not used further.
                length = CPDEFont_XLateToUCS(this.NativeHandle, input, input.Length, charData, charData.Length);
                CheckNativeError();
            }
            return bigEndian.GetString(charData);
            
        }
        catch (Exception)
        {
            // Any failure, including a native error thrown by CheckNativeError or a null input,
            // gives an empty string instead of an exception. Callers therefore cannot tell a
            // failure from an empty translation.
            return String.Empty;
        }
    }

    /// <summary>
    /// Internal. Converts cids to unicode using glyph IDs.
    /// </summary>
    /// <param name="input">Array of glyph IDs.</param>
    /// <returns>String built from Unicode chars.</returns>
    internal String TranslateGlyphIdsToUnicode(Byte[] input)
    {
        var bigEndian = new UnicodeEncoding(true, false);
        Int32 length = 0;
        Byte[] charData = new Byte[0];
        try
        {
            // Same two-call sizing pattern as TranslateToUnicode, through the glyph-id entry
            // point.
            length = CPDEFont_TranslateGlyphIdsToUnicode(this.NativeHandle, input, input.Length, charData, 0);
            CheckNativeError();
            if (length != 0)
            {
                charData = new Byte[length];
                length = CPDEFont_TranslateGlyphIdsToUnicode(this.NativeHandle, input, input.Length, charData, charData.Length);
                CheckNativeError();
            }
            return bigEndian.GetString(charData);

        }
        catch (Exception)
        {
            return String.Empty;
        }
    }

    /// <summary>
    /// Internal. Converts cids to unicode using glyph IDs with the alternate native algorithm.
    /// </summary>
    /// <param name="input">Array of glyph IDs.</param>
    /// <returns>String built from Unicode chars.</returns>
    internal String TranslateGlyphIdsToUnicodeIg(Byte[] input)
    {
        var bigEndian = new UnicodeEncoding(true, false);
        Int32 length = 0;
        Byte[] charData = new Byte[0];
        try
        {
            // Same sizing pattern again, through the IG variant of the glyph-id entry point.
            length = CPDEFont_TranslateGlyphIdsToUnicodeIG(this.NativeHandle, input, input.Length, charData, 0);
            CheckNativeError();
            if (length != 0)
            {
                charData = new Byte[length];
                length = CPDEFont_TranslateGlyphIdsToUnicodeIG(this.NativeHandle, input, input.Length, charData, charData.Length);
                CheckNativeError();
            }
            return bigEndian.GetString(charData);

        }
        catch (Exception)
        {
            return String.Empty;
        }
    }

    #region PDEBaseAPIMembers

    internal ImGearPDFBasDict GetCosDict()
    {
        ImGearPDFBasDict cosObject = null;
        try
        {
            // The returned pointer is wrapped as ImGearPDFBasDict without any check on it.
            IntPtr pdeFontCosObj = CPDEFont_GetCosObj(NativeHandle);
            CheckNativeError();
            cosObject = new ImGearPDFBasDict(pdeFontCosObj);
        }
        catch (Exception ex)
        {
            ThrowNativeError(ex);
        }

        return cosObject;
    }
    #endregion

    #endregion

    #region Public Properties

    /// <include file='CorePDEDocs.xml' path='ImGearDocs/Property[@name="ImGearPDEFont_CreateNeedFlags"]/*' />
    public ImGearPDEFontCreateNeedFlags CreateNeedFlags
    {
        // Read from native code on every get; nothing is cached.
        get
        {
            ImGearPDEFontCreateNeedFlags flags = 0;
            try
            {
                flags = CPDEFont_GetCreateNeedFlags(NativeHandle);
                CheckNativeError();
            }
            catch (Exception e)
            {
                ThrowNativeError(e);
            }
            return flags;
        }
    }


    /// <include file='CorePDEDocs.xml' path='ImGearDocs/Property[@name="ImGearPDEFont_IsEmbedded"]/*' />
    public Boolean IsEmbedded
    {
        // Also read from native code on every get.
        get
        {
            Boolean embedded = false;
            try
            {
                embedded = CPDEFont_IsEmbedded(NativeHandle);
                CheckNativeError();
            }
            catch (Exception e)
            {
                ThrowNativeError(e);
            }
            return embedded;
        }
    }


    /// <include file='CorePDEDocs.xml' path='ImGearDocs/Property[@name="ImGearPDEFont_IsMultiByte"]/*' />
    public Boolean IsMultibyte
    {
        // Also read from native code on every get; false unless the native call reports otherwise.
        get
        {
            Boolean isMultibyte = false;
            try
            {
                isMultibyte = CPDEFont_IsMultiByte(NativeHandle);
                CheckNativeError();
            }
            catch (Exception e)
            {
                ThrowNativeError(e);
            }
            return isMultibyte;
        }
    }

    #endregion
}

}
