/*
 * Lists the images on a PDF page by driving a native image extractor that this object owns. The
 * constructor creates the extractor. FindImages runs it on one page, reads how many images it
 * found, wraps each native image pointer in an ImGearPDEImage and returns them in index order.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace ImageGear.Formats.PDF
{
/// <include file='UtilityDocs.xml' path='ImGearDocs/Type_Constructor[@name="ImGearPDFImageFinder"]/*' />
public sealed class ImGearPDFImageFinder : ImGearPDFObject
{
    #region Private Methods

    // Native methods
    [DllImport(ImGearPDFObject.NativeLibraryName,
        EntryPoint = "CPDEImageExtractor_Create")]
    private static extern IntPtr CPDEImageExtractor_Create();

    [DllImport(ImGearPDFObject.NativeLibraryName,
        EntryPoint = "CPDEImageExtractor_ExtractImagesFromPage")]
    private static extern void CPDEImageExtractor_ExtractImagesFromPage(
        [In, Out]
        IntPtr self,
        [In]
        IntPtr page);

    [DllImport(ImGearPDFObject.NativeLibraryName,
        EntryPoint = "CPDEImageExtractor_GetExtractedImagesCount")]
    private static extern UInt32 CPDEImageExtractor_GetExtractedImagesCount(
        [In, Out]
        IntPtr self);

    [DllImport(ImGearPDFObject.NativeLibraryName,
        EntryPoint = "CPDEImageExtractor_GetExtractedImage")]
    private static extern IntPtr CPDEImageExtractor_GetExtractedImage(
        [In, Out]
        IntPtr self,
        UInt32 index);

    [DllImport(ImGearPDFObject.NativeLibraryName,
        EntryPoint = "CPDEImageExtractor_Delete")]
    private static extern void CPDEImageExtractor_Delete(IntPtr self);

    #endregion // Private Methods

    #region Public Methods

    /// <summary>
    /// Creates a new PDFImageFinder.
    /// </summary>     
    public ImGearPDFImageFinder()
    {
        // Creation is not inside a try block, so a zero handle surfaces as the plain exception
        // thrown by CheckNativeError.
        NativeHandle = CPDEImageExtractor_Create();
        CheckNativeError();
    }

    ///<exclude/>
    ~ImGearPDFImageFinder()
    {
        // The finalizer calls the public Dispose, which takes the disposing path, so the native
        // extractor is deleted even when the object is only collected.
        Dispose();
    }

    ///<exclude/>
    internal override void ReleaseNative()
    {
        CPDEImageExtractor_Delete(NativeHandle);
    }

    /// <include file='UtilityDocs.xml' path='ImGearDocs/Member[@name="ImGearPDFImageFinder_FindImages_PDFDocument_Int32"]/*' />
    public IList<ImGearPDEImage> FindImages(ImGearPDFDocument document, Int32 pageIndex)
    {
        if (document == null) throw new ArgumentNullException("document");

        // The page is cast with as, so a page of another type becomes null. The overload below
        // then rejects it with an ArgumentNullException for page.
        return FindImages(document.Pages[pageIndex] as ImGearPDFPage);
    }    

    /// <include file='UtilityDocs.xml' path='ImGearDocs/Member[@name="ImGearPDFImageFinder_FindImages_ImGearPDFPage"]/*' />
    public IList<ImGearPDEImage> FindImages(ImGearPDFPage page)
    {
        if(page == null)
            throw new ArgumentNullException("page");

        var images = new List<ImGearPDEImage>();

        // Extraction and its error check run outside the try block, so their errors propagate as
        // CheckNativeError throws them instead of going through ThrowNativeError.
        CPDEImageExtractor_ExtractImagesFromPage(NativeHandle, page.GetNativePage().NativeHandle);
        CheckNativeError();

        try
        {
            UInt32 imagesCount = CPDEImageExtractor_GetExtractedImagesCount(NativeHandle);                        
            CheckNativeError();

            // Indexes run from 0 to count - 1. A count of 0 returns an empty list.
            for (UInt32 i = 0; i < imagesCount; ++i)
            {
                IntPtr nativeImage = CPDEImageExtractor_GetExtractedImage(NativeHandle, i);
                CheckNativeError();

                images.Add(new ImGearPDEImage(nativeImage));
            }
        }
        catch (Exception e)
        {
            ThrowNativeError(e);
        }

        return images;
    }

    #endregion
}

}
