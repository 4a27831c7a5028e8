/*
 * Wraps a native word finder built over a PDF document in one of three ways. The first takes
 * caller-supplied encoding info, encoding vector and ligature table; the second passes those three
 * as zero pointers; the third, through CreateUnicode, uses the UCS entry point. All three pass a
 * zero text-search-data pointer. Callers acquire a page's word list, read words by index with
 * GetWord and release the list; each call checks the native error status and routes failures
 * through ThrowNativeError. The _isUnicode flag is set only on the CreateUnicode path and is
 * passed to every ImGearPDFWord that GetWord creates.
 */
using System;
using System.Runtime.InteropServices;

namespace ImageGear.Formats.PDF
{
/// <include file='CorePDFDocs.xml' path='ImGearDocs/Type_Constructor[@name="ImGearPDFWordFinder"]/*' />
public sealed class ImGearPDFWordFinder : ImGearPDFObject
{
    #region Public Methods

    [DllImport(ImGearPDFObject.NativeLibraryName, EntryPoint = "CPDDoc_CreateWordFinder")]
    private static extern IntPtr CPDDoc_CreateWordFinder(
        [In]
        IntPtr document,
        [MarshalAs(UnmanagedType.LPArray)]
        Int16[] encodingInfo,
        [MarshalAs(UnmanagedType.LPArray)]
        String[] encodingVector,
        [MarshalAs(UnmanagedType.LPArray)]
        String[] ligatureTable,
        ImGearPDFWordFinderVersion algorithmVersion,
        ImGearPDFContextFlags options, 
        IntPtr textSearchData);

    /// <summary>
    /// Second import of the same native entry point. It takes IntPtr so the three tables can be
    /// passed as null pointers.
    /// </summary>
    [DllImport(ImGearPDFObject.NativeLibraryName, EntryPoint = "CPDDoc_CreateWordFinder")]
    private static extern IntPtr CPDDoc_CreateWordFinder(
        [In]
        IntPtr document,
        IntPtr encodingInfo,
        IntPtr encodingVector,
        IntPtr ligatureTable,
        ImGearPDFWordFinderVersion algorithmVersion,
        ImGearPDFContextFlags options, 
        IntPtr textSearchData);

    [DllImport(ImGearPDFObject.NativeLibraryName, EntryPoint = "CPDDoc_CreateWordFinderUCS")]
    private static extern IntPtr CPDDoc_CreateWordFinderUCS(
        [In]
        IntPtr document,
        ImGearPDFWordFinderVersion algorithmVersion,
        ImGearPDFContextFlags options, 
        IntPtr textSearchData);

    [DllImport(ImGearPDFObject.NativeLibraryName, EntryPoint = "CPDWordFinder_Delete")]
    private static extern void CPDWordFinder_Delete(
        [In]
        IntPtr self);

    [DllImport(ImGearPDFObject.NativeLibraryName, EntryPoint = "CPDWordFinder_AcquireWordList")]
    private static extern Int32 CPDWordFinder_AcquireWordList(
        [In]
        IntPtr self,
        Int32 pageNumber);

    [DllImport(ImGearPDFObject.NativeLibraryName, EntryPoint = "CPDWordFinder_ReleaseWordList")]
    private static extern void CPDWordFinder_ReleaseWordList(
        [In]
        IntPtr self,
        Int32 pageNumber);

    [DllImport(ImGearPDFObject.NativeLibraryName, EntryPoint = "CPDWordFinder_GetWord")]
    private static extern IntPtr CPDWordFinder_GetWord(
        [In]
        IntPtr self,
        ImGearPDFContextFlags options,
        Int32 index);

    /// <include file='CorePDFDocs.xml' path='ImGearDocs/Type_Constructor[@name="PDFWordFinder_PDFDocument_SignedInt16Array_StringArray_StringArray_WordFinderVersion_PDFContextFlags"]/*' />
    public ImGearPDFWordFinder(ImGearPDFDocument document,
                                Int16[] encodingInfo,
                                String[] encodingVector,
                                String[] ligatureTable,
                                ImGearPDFWordFinderVersion algorithmVersion,
                                ImGearPDFContextFlags options)
    {
        try
        {
            // The arrays are marshaled as native arrays with no lengths; a null array reaches
            // native code as a null pointer.
            NativeHandle = CPDDoc_CreateWordFinder(document.GetNativeDocument().NativeHandle,
                encodingInfo, encodingVector, ligatureTable, algorithmVersion, options, IntPtr.Zero);

            CheckNativeError();
        }
        catch (Exception e)
        {
            ThrowNativeError(e);
        }
    }

    /// <include file='CorePDFDocs.xml' path='ImGearDocs/Type_Constructor[@name="PDFWordFinder_PDFDocument_WordFinderVersion_PDFContextFlags"]/*' />
    public ImGearPDFWordFinder(ImGearPDFDocument document,
                                ImGearPDFWordFinderVersion algorithmVersion,
                                ImGearPDFContextFlags options)
    {
        try
        {
            NativeHandle = CPDDoc_CreateWordFinder(document.GetNativeDocument().NativeHandle,
                IntPtr.Zero, 
                IntPtr.Zero, 
                IntPtr.Zero, 
                algorithmVersion, 
                options,
                IntPtr.Zero);

            CheckNativeError();
        }
        catch (Exception e)
        {
            ThrowNativeError(e);
        }
    }

    /// <summary>
    /// Find words in Unicode PDF document.
    /// </summary>
    public static ImGearPDFWordFinder CreateUnicode( 
        ImGearPDFDocument document, ImGearPDFWordFinderVersion algorithmVersion, ImGearPDFContextFlags options)
    {            
        // Uses the private constructor below. Its extra IntPtr parameter keeps its signature apart
        // from the public three-argument constructor.
        return new ImGearPDFWordFinder(document, algorithmVersion, options, IntPtr.Zero);
    }

    private ImGearPDFWordFinder(ImGearPDFDocument document,
        ImGearPDFWordFinderVersion algorithmVersion,
        ImGearPDFContextFlags options, IntPtr textSearchData)
    {
        try
        {
            NativeHandle = CPDDoc_CreateWordFinderUCS(document.GetNativeDocument().NativeHandle,
                algorithmVersion, options, textSearchData);

            CheckNativeError();
            // Set only after the native call and its error check succeed.
            _isUnicode = true;
        }
        catch (Exception e)
        {
            ThrowNativeError(e);
        }
    }

    /// <exclude/>
    internal override void ReleaseNative()
    {
        // Deletes the native finder. ReleaseWordList is not called here for any page.
        CPDWordFinder_Delete(NativeHandle);
    }

    /// <include file='CorePDFDocs.xml' path='ImGearDocs/Member[@name="PDFWordFinder_AcquireWordList_Int32"]/*' />
    public Int32 AcquireWordList(Int32 pageNumber)
    {
        Int32 result = 0;
        try
        {
            // Returns the native result for the page unchanged. The page number is passed as
            // given, with no range check here.
            result = CPDWordFinder_AcquireWordList(NativeHandle, pageNumber);
            CheckNativeError();
        }
        catch (Exception e)
        {
            ThrowNativeError(e);
        }
        return result;
    }

    /// <include file='CorePDFDocs.xml' path='ImGearDocs/Member[@name="PDFWordFinder_ReleaseWordList_Int32"]/*' />
    public void ReleaseWordList(Int32 pageNumber)
    {
        try
        {
            // Counterpart of AcquireWordList for the same page number.
            CPDWordFinder_ReleaseWordList(NativeHandle, pageNumber);
            CheckNativeError();
        }
        catch (Exception e)
        {
            ThrowNativeError(e);
        }
    }

    /// <include file='CorePDFDocs.xml' path='ImGearDocs/Member[@name="PDFWordFinder_GetWord_PDFContextFlags_Int32"]/*' />
    public ImGearPDFWord GetWord(ImGearPDFContextFlags options, Int32 index)
    {
        ImGearPDFWord word = null;
        try
        {
            IntPtr result = CPDWordFinder_GetWord(NativeHandle, options, index);
            CheckNativeError();
            // A zero pointer gives null instead of a wrapper, so callers must check the result.
            if (result != IntPtr.Zero)
            {
                word = new ImGearPDFWord(result, _isUnicode);
            }
        }
        catch (Exception e)
        {
            ThrowNativeError(e);
        }
        return word;
    }

    #endregion

    #region Private Member Fields
    /// <summary>
    /// False for instances made by the two public constructors; true only for instances from
    /// CreateUnicode.
    /// </summary>
    private Boolean _isUnicode;
    #endregion
}

}
