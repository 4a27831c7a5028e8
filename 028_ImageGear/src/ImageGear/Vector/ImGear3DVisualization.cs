/*
 * Builds a 3D vector model of an isosurface from a stack of same-sized raster pages, treating each
 * page as one z slice. GenerateIsosurface first validates the document with the verifier's checks.
 * It then creates a vector page whose view is framed around the width × height × pages volume.
 * getIsosurface streams slices through a four-buffer window into native surface detection, which
 * fills a shared array of per-row column spans. getCoverSlice and createPanel then turn those
 * spans into alpha-masked raster panels at the first and last slice.
 */
namespace ImageGear.Vector
{
    using System;
    using System.Linq;
    using System.Text;
    using System.Runtime.InteropServices;
    using ImageGear;
    using ImageGear.Core;
    using ImageGear.Processing;
    using ImageGear.Vector;
    using ImageGear.Vector.Internal;

    /// <summary>Verifies whether the specified image can be 3D visualized</summary>
    public sealed class ImGear3DVisualizationVerifier
    {
        /// <summary>
        /// Bits-per-channel values the isosurface path accepts; each has its own sample type (byte,
        /// short, int) in createPanel and getLevelSlice.
        /// </summary>
        private int[] m_recommendedBPCs = { 8, 16, 32 };

        // Default constructor
        internal ImGear3DVisualizationVerifier()
        {
        }

        /// <summary>
        /// Check whether the specified target  can be processed visualization
        /// </summary>
        public bool CanApplyGenerateIsosurface(ImGearDocument document)
        {
            // Checks run in this order and stop at the first failure with a warning; every later
            // check dereferences document and indexes Pages[0], so the null and page-count checks
            // must come first.
            if (false == IsValidDocument(document))
            {
                ImGearWarning.Warn(ImGearErrorCodes.InvalidArgument, "Document is null");
                return false;
            }

            if (false == IsSuffientPages(document))
            {
                ImGearWarning.Warn(ImGearErrorCodes.InvalidArgument, "Number of pages is too few");
                return false;
            }

            if (false == AreEqualImageSize(document))
            {
                ImGearWarning.Warn(ImGearErrorCodes.InsufficientCondition, "Not match size of pages");
                return false;
            }

            if (false == AreEqualImageColorSpace(document))
            {
                ImGearWarning.Warn(ImGearErrorCodes.InsufficientCondition, "Not match colorspace of pages");
                return false;
            }

            if (false == AreEqualImageBPC(document))
            {
                ImGearWarning.Warn(ImGearErrorCodes.InsufficientCondition, "Not match bitcount perchannel of DIB");
                return false;
            }

            if (false == AreRecommendedImageBPC(document))
            {
                ImGearWarning.Warn(ImGearErrorCodes.OutOfRange, "Currently 3D visualizaition supports only 8/16/32 bpc");
                return false;
            }

            return true;
        }

        internal bool IsValidDocument(ImGearDocument document)
        {
            return (null != document);
        }

        /// <summary>
        /// Requires strictly more than one page; an empty or single-page document returns false.
        /// </summary>
        internal bool IsSuffientPages(ImGearDocument document)
        {
            return (document.Pages.Count > 1);
        }

        /// <summary>
        /// Pages[0] sets the reference size, and the loop starts at 1, returning false at the first
        /// page whose width or height differs; it needs at least one page or the index throws.
        /// </summary>
        internal bool AreEqualImageSize(ImGearDocument document)
        {
            int refWidth = document.Pages[0].DIB.Width;
            int refHeight = document.Pages[0].DIB.Height;

            for (int i = 1; i < document.Pages.Count; i++)
            {
                if ((document.Pages[i].DIB.Width != refWidth) || (document.Pages[i].DIB.Height != refHeight))
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Compares the raw color-space Value of every later page with page 0's, returning false at
        /// the first mismatch.
        /// </summary>
        internal bool AreEqualImageColorSpace(ImGearDocument document)
        {
            ImGearColorSpace refColorSpace = document.Pages[0].DIB.ColorSpace;

            for (int i = 1; i < document.Pages.Count; i++)
            {
                ImGearColorSpace colorSpace;
                colorSpace = document.Pages[i].DIB.ColorSpace;
                if (colorSpace.Value != refColorSpace.Value)
                {
                    return false;
                }
            }

            return true;
        }

        internal bool AreEqualImageBPC(ImGearDocument document)
        {
            int refBPC = document.Pages[0].DIB.BitsPerChannel;

            for (int i = 1; i < document.Pages.Count; i++)
            {
                int BPC = document.Pages[i].DIB.BitsPerChannel;

                if (BPC != refBPC)
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Repeats the equality check, so a mixed-depth document returns false here even when
        /// called alone; page 0's depth then stands for all pages. Example: pages all at 12 bpc
        /// pass AreEqualImageBPC but fail here because 12 is not in m_recommendedBPCs.
        /// </summary>
        internal bool AreRecommendedImageBPC(ImGearDocument document)
        {
            int BPC = document.Pages[0].DIB.BitsPerChannel;

            if (AreEqualImageBPC(document))
            {
                if (-1 != Array.IndexOf(m_recommendedBPCs, BPC))
                {
                    return true;
                }
            }

            return false;
        }

    }

    /// <summary>Contains functions that are used for 3D visualization</summary>
    public sealed class ImGear3DVisualization
    {
        /// <summary>
        /// Private constructor: every member is static.
        /// </summary>
        private ImGear3DVisualization()
        {
        }

        /// <summary>
        /// Sizes for the native scratch buffers in getIsosurface: each contour buffer holds 10000 ×
        /// 3 × 3 = 90000 floats and each label buffer 10 × 3 × 3 = 90 floats.
        /// </summary>
        private static int neighborPixelCount = 3;
        private static int neighborLineCount = 3;
        private static int maxContourCount = 10000;
        private static int maxLabelCount = 10;

        //
        // Verifier
        //
        private static ImGear3DVisualizationVerifier m_verifier = new ImGear3DVisualizationVerifier();
        /// <summary>Verifies whether input document is valid for visualization</summary>
        public static ImGear3DVisualizationVerifier Verifier
        {
            // One verifier instance, created with the class and shared by all callers; it holds no
            // per-document state.
            get { return m_verifier; }
        }

        /// <summary>
        /// Turns one raster page into an RGBA raster entity stretched across the four corners in
        /// pois and adds it to vectorPage's content block. pLines holds one (start, end) column
        /// span per row; pixels outside that span get alpha 0. The masking is done on tmpPage, a
        /// Clone of page.
        /// </summary>
        private static void createPanel(ImGearRasterPage page, int imageWidth, int imageHeight,
                           ImGearVectorPoint3D[] pois, float[,] pLines, ImGearVectPage vectorPage)
        {
            int i;
            int j;
            int temp1;
            int temp2;

            ImGearRasterPage tmpPage = (ImGearRasterPage)(page.Clone());

           // Gray plus alpha gives two samples per pixel, so sample j*2 is the gray value and
           // j*2+1 the alpha that the masking below writes.
           ImGearRasterProcessing.ConvertColorSpace(tmpPage, new ImGearColorSpace(ImGearColorSpaceIDs.GRAY | ImGearColorSpaceIDs.ALPHA));

            // Depth is read from page, not tmpPage; the three branches differ only in the sample
            // type cast from Content.
            int BPC = page.DIB.BitsPerChannel;

            switch (BPC)
            {
                case 8:
                    for (i = 0; i < imageHeight; i++)
                    {
                        ImGearArrayRef rastRef = tmpPage.DIB.GetRaster(i);
                        byte[] imgData = (byte[])rastRef.Content;

                        // Start is truncated and end rounded. Example: a span of (10.7, 20.3)
                        // gives temp1 10 and temp2 20, keeping columns 10 through 20 and zeroing
                        // alpha in columns 0–9 and from 21 onward.
                        temp1 = (Int32)pLines[i, 0];
                        temp2 = (Int32)(pLines[i, 1] + 0.5);

                        // Start after end marks a row with no surface, such as the (imageWidth, 0)
                        // starting value set in getIsosurface; the whole row becomes transparent.
                        if (temp1 > temp2)
                        {
                            for (j = 0; j < imageWidth; j++)
                            {
                                imgData[rastRef.Offset + (j * 2) + 1] = 0;
                            }
                        }
                        else
                        {
                            for (j = 0; j < temp1; j++)
                            {
                                imgData[rastRef.Offset + (j * 2) + 1] = 0;
                            }
                            for (j = temp2 + 1; j < imageWidth; j++)
                            {
                                imgData[rastRef.Offset + (j * 2) + 1] = 0;
                            }
                        }
                    }

                    break;
                case 16:
                    for (i = 0; i < imageHeight; i++)
                    {
                        ImGearArrayRef rastRef = tmpPage.DIB.GetRaster(i);
                        short[] imgData = (short[])rastRef.Content;

                        temp1 = (Int32)pLines[i, 0];
                        temp2 = (Int32)(pLines[i, 1] + 0.5);

                        if (temp1 > temp2)
                        {
                            for (j = 0; j < imageWidth; j++)
                            {
                                imgData[rastRef.Offset + (j * 2) + 1] = 0;
                            }
                        }
                        else
                        {
                            for (j = 0; j < temp1; j++)
                            {
                                imgData[rastRef.Offset + (j * 2) + 1] = 0;
                            }
                            for (j = temp2 + 1; j < imageWidth; j++)
                            {
                                imgData[rastRef.Offset + (j * 2) + 1] = 0;
                            }
                        }

                    }
                    break;
                case 32:
                    for (i = 0; i < imageHeight; i++)
                    {
                        ImGearArrayRef rastRef = tmpPage.DIB.GetRaster(i);
                        Int32[] imgData = (Int32[])rastRef.Content;

                        temp1 = (Int32)pLines[i, 0];
                        temp2 = (Int32)(pLines[i, 1] + 0.5);

                        if (temp1 > temp2)
                        {
                            for (j = 0; j < imageWidth; j++)
                            {
                                imgData[rastRef.Offset + (j * 2) + 1] = 0;
                            }
                        }
                        else
                        {
                            for (j = 0; j < temp1; j++)
                            {
                                imgData[rastRef.Offset + (j * 2) + 1] = 0;
                            }
                            for (j = temp2 + 1; j < imageWidth; j++)
                            {
                                imgData[rastRef.Offset + (j * 2) + 1] = 0;
                            }
                        }
                    }
                    break;
            }

            // The new entity goes into the block of the vector page's content, so each call adds
            // one more panel beside any already there.
            ImGearVectorEntityCont block = ((ImGearVectorEntityBlock)vectorPage.VectorData.GetContent()).GetEntityCont();
            ImGearVectorEntityRaster raster = (ImGearVectorEntityRaster)(vectorPage.VectorData.CreateEntity(ImGearVectEntities.RASTER));

            raster.Init(imageWidth, imageHeight);

            int[] cBPCs = { 8, 8, 8, 8 };
            // One color per pixel in row-major order: row i, column j sits at i * imageWidth + j.
            ImGearVectorColor[] imageData = new ImGearVectorColor[imageHeight * imageWidth];

            // Reused output row of 4 bytes per pixel; the color map converts each gray+alpha row
            // to 8-bit channels, read back as R, G, B, A at offsets j*4 to j*4+3.
            ImGearArrayRef outRastRef = new ImGearArrayRef(new byte[4 * imageWidth], 0);
            ImColorMap convertRGB = ImColorMap.AllocMapForBmpImage(tmpPage, new ImGearColorSpace(ImGearColorSpaceIDs.RGB | ImGearColorSpaceIDs.ALPHA));

            //Copy image data to block
            for (i = 0; i < imageHeight; i++)
            {
                ImGearArrayRef rastRef = tmpPage.DIB.GetRaster(i);
                convertRGB.Convert(rastRef, outRastRef, imageWidth);
                byte[] imgData;
                imgData = (byte[])outRastRef.Content;

                for (j = 0; j < imageWidth; j++)
                {
                    imageData[i * imageWidth + j].m_r = imgData[j * 4];
                    imageData[i * imageWidth + j].m_g = imgData[j * 4 + 1];
                    imageData[i * imageWidth + j].m_b = imgData[j * 4 + 2];
                    imageData[i * imageWidth + j].m_a = imgData[j * 4 + 3];
                }
            }

            // Corners are set clockwise from left-top; getCoverSlice passes (0,0,z), (W-1,0,z),
            // (W-1,H-1,z), (0,H-1,z).
            raster.SetData(imageData);
            raster.SetLeftTop(pois[0]);
            raster.SetRightTop(pois[1]);
            raster.SetRightBottom(pois[2]);
            raster.SetLeftBottom(pois[3]);

            // The raster's fill color is given alpha 0.
            ImGearVectorColorEx transparency = new ImGearVectorColorEx();
            transparency.m_color.m_a = 0;

            raster.SetFillColor(transparency);

            block.AddEntity(raster);
        }

        /// <summary>
        /// Loads page sliceNo into slice through the native MvGettingSliceCOG, which also receives
        /// the exclusion bounds and isoValue. When the low byte of the page's color-space value is
        /// not 2, the page itself is converted to gray in place, so the caller's document changes.
        /// The pixels are copied to a CoTaskMem block that lives only for the native call.
        /// </summary>
        private static void getLevelSlice(ImGearDocument document, SliceBuffer slice, int sliceNo, int imageWidth, int imageHeight, int nExcluLower, int nExcluUpper, double isoValue)
        {
            ImGearPage page = document.Pages[sliceNo];

            if (2 != ((int)page.DIB.ColorSpace.Value & 0xff))
            {
                ImGearRasterProcessing.ConvertColorSpace((ImGearRasterPage)page, new ImGearColorSpace(ImGearColorSpaceIDs.GRAY));
            }

            int BPC = page.DIB.BitsPerChannel;

            // The whole Content array behind row 0's reference is copied, from index 0 and
            // ignoring Offset, with Content.Length elements.
            ImGearArrayRef rastRef = page.DIB.GetRaster(0);

            IntPtr ptr = IntPtr.Zero;

            // Any depth other than 8, 16 or 32 leaves ptr as IntPtr.Zero for the native call;
            // GenerateIsosurface rejects such depths before this point.
            switch (BPC)
            {
                case 8:
                    byte[] imgData8 = (byte[])rastRef.Content;
                    ptr = Marshal.AllocCoTaskMem(Marshal.SizeOf(typeof(byte)) * imgData8.Length);
                    Marshal.Copy(imgData8, 0, ptr, imgData8.Length);
                    break;
                case 16:
                    short[] imgData16 = (short[])rastRef.Content;
                    ptr = Marshal.AllocCoTaskMem(Marshal.SizeOf(typeof(short)) * imgData16.Length);
                    Marshal.Copy(imgData16, 0, ptr, imgData16.Length);
                    break;
                case 32:
                    int[] imgData32 = (int[])rastRef.Content;
                    ptr = Marshal.AllocCoTaskMem(Marshal.SizeOf(typeof(Int32)) * imgData32.Length);
                    Marshal.Copy(imgData32, 0, ptr, imgData32.Length);
                    break;
            }
            
            // Depth, slice index, size and exclusion bounds cross to native code as IntPtr-sized
            // integers; slice is passed by ref so its buffers are filled in place.
            NativeMethods.MvGettingSliceCOG(ref slice, ptr, (IntPtr)BPC, (IntPtr)sliceNo, (IntPtr)imageWidth, (IntPtr)imageHeight, (IntPtr)nExcluLower, (IntPtr)nExcluUpper, isoValue);

            // The block is freed right after the call, so native code cannot keep using ptr
            // afterwards.
            if (ptr != IntPtr.Zero)
            {
                Marshal.FreeCoTaskMem(ptr);
            }
        }

        /// <summary>
        /// Adds the two cover panels: page 0 at z = 0 and the last page at z = nResult - 1, each
        /// masked to the column spans the native pass left in pLines. With decimation, each panel
        /// row's span is the union of the sub-rows and z-steps belonging to that slice.
        /// </summary>
        private static void getCoverSlice(ImGearDocument document, int imageWidth, int imageHeight,
            int nResult, int nDecimY, int nDecimZ, float[] pLines, ImGearVectPage vectorPage)
        {
            int i, j, k;
            // Reshapes the flat pLines, whose pairs run z-step by z-step and then row by decimated
            // row, into [z-step, row, start/end]. Example: imageHeight 4, nDecimY 2, z-step 1, row
            // 3 reads pLines[22] and pLines[23], since (1 * 8 + 3) * 2 = 22.
            float[,,] pLines3D = new float[nResult * nDecimZ, imageHeight * nDecimY, 2];

            for (i = 0; i < (nResult * nDecimZ); i++)
            {
                for (j = 0; j < (imageHeight * nDecimY); j++)
                {
                    pLines3D[i, j, 0] = pLines[((i * imageHeight * nDecimY + j) * 2)];
                    pLines3D[i, j, 1] = pLines[((i * imageHeight * nDecimY + j) * 2) + 1];
                }
            }

            float[,] pLines2D = new float[imageHeight, 2];
            ImGearVectorPoint3D[] pois = new ImGearVectorPoint3D[4];

            // Create Up-panel
            pois[0].m_x = 0;
            pois[0].m_y = 0;
            pois[0].m_z = 0;
            pois[1].m_x = imageWidth - 1;
            pois[1].m_y = 0;
            pois[1].m_z = 0;
            pois[2].m_x = imageWidth - 1;
            pois[2].m_y = imageHeight - 1;
            pois[2].m_z = 0;
            pois[3].m_x = 0;
            pois[3].m_y = imageHeight - 1;
            pois[3].m_z = 0;

            ImGearPage page = document.Pages[0];

            // Without decimation a panel row maps straight to row i of z-step 0.
            if ((1 == nDecimZ) && (1 == nDecimY))
            {
                for (i = 0; i < imageHeight; i++)
                {
                    pLines2D[i, 0] = pLines3D[0, i, 0];
                    pLines2D[i, 1] = pLines3D[0, i, 1];
                }
            }
            else
            {
                // Each row starts at (imageWidth - 1, 0), an empty span, and widens by the minimum
                // of starts and maximum of ends. Example: with nDecimY 2, row j merges sub-rows 2j
                // and 2j+1, so spans (5, 9) and (3, 7) give (3, 9).
                for (i = 0; i < imageHeight; i++)
                {
                    pLines2D[i, 0] = imageWidth - 1;
                    pLines2D[i, 1] = 0;
                }

                // The top panel draws from z-steps 0 through nDecimZ - 1, the steps of the first
                // slice interval.
                for (i = 0; i < nDecimZ; i++)
                {
                    for (j = 0; j < imageHeight; j++)
                    {
                        for (k = 0; k < nDecimY; k++)
                        {
                            pLines2D[j, 0] = Math.Min(pLines2D[j, 0], pLines3D[i, j * nDecimY + k, 0]);
                            pLines2D[j, 1] = Math.Max(pLines2D[j, 1], pLines3D[i, j * nDecimY + k, 1]);
                        }
                    }
                }
            }

            createPanel((ImGearRasterPage)page, imageWidth, imageHeight, pois, pLines2D, vectorPage);

            // Create Down-panel
            pois[0].m_x = 0;
            pois[0].m_y = 0;
            pois[0].m_z = nResult - 1;
            pois[1].m_x = imageWidth - 1;
            pois[1].m_y = 0;
            pois[1].m_z = nResult - 1;
            pois[2].m_x = imageWidth - 1;
            pois[2].m_y = imageHeight - 1;
            pois[2].m_z = nResult - 1;
            pois[3].m_x = 0;
            pois[3].m_y = imageHeight - 1;
            pois[3].m_z = nResult - 1;
            
            // pois and pLines2D are overwritten for the second panel only after the first
            // createPanel call has returned.
            page = document.Pages[nResult - 1];

            if ((1 == nDecimZ) && (1 == nDecimY))
            {
                for (i = 0; i < imageHeight; i++)
                {
                    // The loop in getIsosurface runs i up to nImages - 2, so z-step nResult - 2 is
                    // the last interval it visits.
                    pLines2D[i, 0] = pLines3D[nResult - 2, i, 0];
                    pLines2D[i, 1] = pLines3D[nResult - 2, i, 1];
                }
            }
            else
            {
                for (i = 0; i < imageHeight; i++)
                {
                    pLines2D[i, 0] = imageWidth - 1;
                    pLines2D[i, 1] = 0;
                }

                // Example: nResult 10 and nDecimZ 2 merge z-steps 16 and 17, the last nDecimZ
                // steps.
                for (i = (nResult - 2) * nDecimZ; i < (nResult - 1) * nDecimZ; i++)
                {
                    for (j = 0; j < imageHeight; j++)
                    {
                        for (k = 0; k < nDecimY; k++)
                        {
                            pLines2D[j, 0] = Math.Min(pLines2D[j, 0], pLines3D[i, j * nDecimY + k, 0]);
                            pLines2D[j, 1] = Math.Max(pLines2D[j, 1], pLines3D[i, j * nDecimY + k, 1]);
                        }
                    }
                }
            }

            createPanel((ImGearRasterPage)page, imageWidth, imageHeight, pois, pLines2D, vectorPage);
        }

        /// <summary>
        /// Creates an RGB 8-bit vector page of imageWidth × imageHeight with one view framed around
        /// the volume and a lit camera looking at its center, and hands it back through the ref
        /// parameter. Throws OutOfMemory when the new page has no vector data.
        /// </summary>
        private static void getAvailabeVectorPage(ref ImGearVectPage vectorPage, int imageWidth, int imageHeight, int nImages)
        {
            int[] cBPCs = new int[3];
            cBPCs[0] = cBPCs[1] = cBPCs[2] = 8;

            ImGearVectPage tmpPage = new ImGearVectPage(imageWidth, imageHeight, new ImGearColorSpace(ImGearColorSpaceIDs.RGB), cBPCs);
            if (tmpPage.VectorData == null)
            {
                ImGearException.ThrowError(ImGearErrorCodes.OutOfMemory, "Could not create vector data.");
            }

            tmpPage.VectorData.Init();

            ImGearVectorView view = tmpPage.VectorData.CreateView();
            view.SetName("VectorView");
            tmpPage.VectorData.ActiveViewIndex = 0;

            view.Content = tmpPage.VectorData.GetContent();

            int nLinetypeIndex = tmpPage.VectorData.GetLinetypeIndex(ImGearVectLineTypePattern.CONTINUOUS, 0.0f);
            int nFilltypeIndex = tmpPage.VectorData.GetFilltypeIndex(ImGearVectFillPattern.SOLID);

            ImGearVectorMinMax minMax;

            // The bounds form a box about maxVolume + 80 wide on each axis, centered on that
            // axis's data midpoint, using integer division. Example: 256 × 128 with 10 slices
            // gives maxVolume 255, x -40..295, y -104..231, z -163..172, and centers 127.5, 63.5
            // and 4.5.
            int maxVolume = imageWidth > imageHeight ? imageWidth : imageHeight;
            maxVolume = maxVolume > nImages ? maxVolume : nImages;
            maxVolume = maxVolume - 1;

            minMax.m_xmin = -((maxVolume - (imageWidth - 1)) / 2 + 40);
            minMax.m_xmax = (maxVolume + (imageWidth - 1)) / 2 + 40;
            minMax.m_ymin = -((maxVolume - (imageHeight - 1)) / 2 + 40);
            minMax.m_ymax = (maxVolume + (imageHeight - 1)) / 2 + 40;
            minMax.m_zmin = -((maxVolume - (nImages - 1)) / 2 + 40);
            minMax.m_zmax = (maxVolume + (nImages - 1)) / 2 + 40;

            view.SetMinMax(minMax);
            // Focus grows by 100 per page; the camera is placed 2 × Focus along +z from the center
            // and aimed at it before the two rotations are applied.
            view.Focus = nImages * 100;

            ImGearVectorPoint3D center;
            center.m_x = (minMax.m_xmax + minMax.m_xmin) / 2.0f;
            center.m_y = (minMax.m_ymax + minMax.m_ymin) / 2.0f;
            center.m_z = (minMax.m_zmax + minMax.m_zmin) / 2.0f;
            view.Move(center.m_x, center.m_y, center.m_z + 2.0f * view.Focus);
            view.SetLookPoint(center);
            // -PI / 3
            view.Rotate(3.14159f / -3.0f, 1.0f, 0.0f, 0.0f, true);
            // PI / 4
            view.Rotate(3.14159f / 4.0f, 0.0f, 1.0f, 0.0f, true);

            view.LightingEnabled = true;
            view.GetLightSource(0).Enabled = true;

            // Existing vector data is disposed only when a page was passed in; GenerateIsosurface
            // passes null, so nothing is disposed on that path.
            if (vectorPage != null)
            {
                vectorPage.VectorData.Dispose();
            }

            vectorPage = tmpPage;
        }

        /// <summary>
        /// Runs native surface detection slice by slice into vectorPage, keeping four slice buffers
        /// as a rolling window, then optionally limits depth and adds cover panels. pLines is
        /// shared state: detectSliceRegion writes per-row spans into it, and setCoverSliceRegion
        /// and getCoverSlice both read it after the loop.
        /// </summary>
        private static void getIsosurface(ImGearDocument document, double isoValue, int nExcluLower, int nExcluUpper,
            bool bDoNorms, bool bFlipNorms, bool bAddCoverSlices, bool bLimitDepth, int nMaxSurfaceDepth,
            int nDecimY, int nDecimZ, int imageWidth, int imageHeight, int nImages, ref ImGearVectPage vectorPage)
        {
            ImGearVectPage workPage = null;
            // With depth limiting, the surface is built on a clone, and setCoverSliceRegion is
            // given both the clone's and vectorPage's handles before the clone's vector data is
            // disposed; otherwise vectorPage receives the surface directly.
            if (bLimitDepth)
            {
                workPage = (ImGearVectPage)(vectorPage.Clone());
            }
            else
            {
                workPage = vectorPage;
            }

            int i;

            // One (start, end) pair per decimated row per z-step. Each pair starts as (imageWidth,
            // 0), an empty span, so rows the native pass never widens stay fully transparent in
            // createPanel. Example: 10 pages and 128 rows without decimation give 1280 pairs, 2560
            // floats.
            float[] pLines = new float[nImages * nDecimZ * imageHeight * nDecimY * 2];
            for (i = 0; i < (nImages * nDecimZ * imageHeight * nDecimY * 2); i++)
            {
                pLines[i] = (i % 2 == 0) ? imageWidth : 0;
            }

            float[] contourBuffer1 = new float[ImGear3DVisualization.maxContourCount * ImGear3DVisualization.neighborPixelCount * ImGear3DVisualization.neighborLineCount];
            float[] contourBuffer2 = new float[ImGear3DVisualization.maxContourCount * ImGear3DVisualization.neighborPixelCount * ImGear3DVisualization.neighborLineCount];
            float[] labelBuffer1 = new float[ImGear3DVisualization.maxLabelCount * ImGear3DVisualization.neighborPixelCount * ImGear3DVisualization.neighborLineCount];
            float[] labelBuffer2 = new float[ImGear3DVisualization.maxLabelCount * ImGear3DVisualization.neighborPixelCount * ImGear3DVisualization.neighborLineCount];

            // Each SliceBuffer holds unmanaged per-pixel arrays; all four are freed by destroy at
            // the end of this method.
            SliceBuffer slice0 = new SliceBuffer(imageWidth, imageHeight);
            SliceBuffer slice1 = new SliceBuffer(imageWidth, imageHeight);
            SliceBuffer slice2 = new SliceBuffer(imageWidth, imageHeight);
            SliceBuffer slice3 = new SliceBuffer(imageWidth, imageHeight);

            int[] label = new int[imageHeight * imageWidth];

            // The window starts as pages (0, 0, 1, 2), with the first page filling both of the
            // first two places; with only two pages, page 1 fills the last place in place of the
            // missing page 2.
            getLevelSlice(document, slice0, 0, imageWidth, imageHeight, nExcluLower, nExcluUpper, isoValue);
            getLevelSlice(document, slice1, 0, imageWidth, imageHeight, nExcluLower, nExcluUpper, isoValue);
            getLevelSlice(document, slice2, 1, imageWidth, imageHeight, nExcluLower, nExcluUpper, isoValue);

            if (nImages == 2)
            {
                getLevelSlice(document, slice3, 1, imageWidth, imageHeight, nExcluLower, nExcluUpper, isoValue);
            }
            else
            {
                getLevelSlice(document, slice3, 2, imageWidth, imageHeight, nExcluLower, nExcluUpper, isoValue);
            }

            // One native call per pair of neighbouring pages, nImages - 1 calls in all; at step i
            // the window holds pages i-1, i, i+1 and i+2 where those exist.
            for (i = 0; i < (nImages - 1); i++)
            {
                NativeMethods.detectSliceRegion(workPage.VectorData.m_handle, label, (IntPtr)imageWidth, (IntPtr)imageHeight, (IntPtr)nImages, (IntPtr)i,
                    ref slice0, ref slice1, ref slice2, ref slice3, isoValue, bDoNorms, bFlipNorms, (IntPtr)nDecimY, (IntPtr)nDecimZ,
                    pLines, contourBuffer1, contourBuffer2, labelBuffer1, labelBuffer2);

                // Rotates the window by one: each buffer moves down a place and the oldest
                // buffer's memory is reused for the next page. Only four distinct allocations
                // exist throughout, which lets the four destroy calls free each one once.
                SliceBuffer tmpSlice = slice0;
                slice0 = slice1;
                slice1 = slice2;
                slice2 = slice3;
                slice3 = tmpSlice;

                // A new page is loaded only while page i + 3 exists; near the end the reused
                // buffer keeps its earlier contents. Example: 4 pages run i = 0, 1 and 2, and page
                // 3 is loaded only at i = 0.
                if (i < (nImages - 3))
                {
                    getLevelSlice(document, slice3, i + 3, imageWidth, imageHeight, nExcluLower, nExcluUpper, isoValue);
                }
            }

            if (bLimitDepth)
            {
                NativeMethods.setCoverSliceRegion(workPage.VectorData.m_handle, vectorPage.VectorData.m_handle, (IntPtr)imageHeight, (IntPtr)nImages, bDoNorms,
                    (IntPtr)nMaxSurfaceDepth, (IntPtr)nDecimY, (IntPtr)nDecimZ, pLines);
                workPage.VectorData.Dispose();
            }

            // Cover panels go into vectorPage, not workPage, and read pLines after any depth
            // limiting.
            if (bAddCoverSlices)
            {
                getCoverSlice(document, imageWidth, imageHeight, nImages, nDecimY, nDecimZ, pLines, vectorPage);
            }

            slice0.destroy();
            slice1.destroy();
            slice2.destroy();
            slice3.destroy();
        }

        /// <summary>Generates isosurface later</summary>
        public static ImGearVectPage GenerateIsosurface(ImGearDocument document, ImGearIsosurfaceOptions isoOptions)
        {
            // Same checks in the same order as CanApplyGenerateIsosurface, but each failure throws
            // instead of warning.
            if (false == Verifier.IsValidDocument(document))
            {
                ImGearException.ThrowError(ImGearErrorCodes.InvalidArgument, "Document is null");
            }

            if (false == Verifier.IsSuffientPages(document))
            {
                ImGearException.ThrowError(ImGearErrorCodes.InvalidArgument, "Number of pages is too few");
            }

            if (false == Verifier.AreEqualImageSize(document))
            {
                ImGearException.ThrowError(ImGearErrorCodes.InsufficientCondition, "Not match size of pages");
            }

            if (false == Verifier.AreEqualImageColorSpace(document))
            {
                ImGearException.ThrowError(ImGearErrorCodes.InsufficientCondition, "Not match colorspace of pages");
            }

            if (false == Verifier.AreEqualImageBPC(document))
            {
                ImGearException.ThrowError(ImGearErrorCodes.InsufficientCondition, "Not match BPC of pages");
            }

            if (false == Verifier.AreRecommendedImageBPC(document))
            {
                ImGearException.ThrowError(ImGearErrorCodes.OutOfRange, "Currently 3D visualizaition supports only 8/16/32 bpc");
            }

            // The options setters only warn on an inverted exclusion range and store it anyway, so
            // it is rejected here; equal bounds pass.
            if (isoOptions.LowExcluRange > isoOptions.HighExcluRange)
            {
                ImGearException.ThrowError(ImGearErrorCodes.OutOfRange, "Lower bound : " + isoOptions.LowExcluRange + " is bigger than Upper bound : " + isoOptions.HighExcluRange);
            }

            NativeMethods.CLR(NativeMethods.Handle);

            /*****Step 1 : Create Vector***********************************************************************/
            int cNumberImages = document.Pages.Count;
            // Page 0's size stands for all pages, which the size check has already made equal.
            int imageWidth = document.Pages[0].DIB.Width;
            int imageHeight = document.Pages[0].DIB.Height;

            ImGearVectPage vectorPage = null;

            getAvailabeVectorPage(ref vectorPage, imageWidth, imageHeight, cNumberImages);
            /*************************************************************************************************/
            /*****Step 2 : Detect region according to isovalue*********************************************/
            int nDecimY;
            // A factor is used only when its flag is set; otherwise 1 computes every row and
            // z-step. The options setters reject factors of zero or less, so both values are at
            // least 1.
            if (isoOptions.IsDecimateY == false)
                nDecimY = 1;
            else
                nDecimY = isoOptions.YDecimFactor;

            int nDecimZ;
            if (isoOptions.IsDecimateZ == false)
                nDecimZ = 1;
            else
                nDecimZ = isoOptions.ZDecimFactor;

            getIsosurface(document, isoOptions.IsoValue, isoOptions.LowExcluRange, isoOptions.HighExcluRange,
                isoOptions.IsDoNorms, isoOptions.IsFlipNorms, isoOptions.IsAddCoverSlices, isoOptions.IsLimitDepth, isoOptions.SurfaceDepth,
                nDecimY, nDecimZ, imageWidth, imageHeight, cNumberImages, ref vectorPage);

            // Returns the page created by getAvailabeVectorPage, now holding the surface and any
            // cover panels.
            return vectorPage;
        }

    }
}
