/*
 * Defines an abstract raster codec base that turns a few format-specific hooks (header reading,
 * page creation, pixel filling, writer creation) into page, tiled-page, thumbnail, metadata and
 * multi-page document loading and saving. Loading reads a header object through
 * ReadHeaderWithState, then builds the page either whole in BuildPage or, when the header reports
 * tiling, tile by tile in LoadTiledPage. Document loads first size the page range from
 * ReadDocumentHeader, then load each page in turn. Saving turns any page into a raster page,
 * optionally passes it through the page license check, and hands it to the abstract raster
 * SavePage; CanSave probes support by trying to build a writer.
 */
using System;

using ImageGear.Formats;
using ImageGear.Core;
using ImageGear.Processing;
using System.Resources;

using Palettes;
using App.Core;
using AnnotationModels;
using Accessors;
using Resources;


namespace ColorTransforms
{
   /// <summary>
   /// Subclasses must supply the five abstract hooks below; every other virtual member has a
   /// default that either does nothing, reports no support, or forwards to another hook.
   /// </summary>
   abstract class RasterCodecBase : FormatBase
   {
      #region Abstract method for R/W fasade image data

      /// <summary>
      /// Parses the header of one page into an ImageDataBase that the rest of the loading path
      /// reads compression, palette and metadata from; headerOnly is set from the PageMode.A flag
      /// by every caller in this class.
      /// </summary>
      public abstract ImageDataBase ReadHeader(BinaryStream stream, int pageIndex, bool headerOnly, LoadParameters paletteInfo);
      /// <summary>
      /// Called by BuildPage only after the palette has been set and the DIB allocated, so
      /// implementations can write pixel data straight into the page.
      /// </summary>
      public abstract void ApplyHeader(ImGearRasterPage dataContainer, BinaryStream stream, ImageDataBase info);
      /// <summary>
      /// Must return a page whose DIB dimensions reflect the header; BuildPage reads DIB.Width and
      /// Height right after this call to decide whether to load pixels.
      /// </summary>
      public abstract ImGearRasterPage CreatePage(ImageDataBase info);

      public abstract void SavePage(ImGearRasterPage page, BinaryStream stream, int page_index, ImGearCompressions compression, ImGearSavingModes mode, ImGearSaveOptions options, LoadParameters paletteInfo);
      /// <summary>
      /// dataPresent is false when called from CanSave, where only the null-or-not result matters,
      /// and true from the public four-argument overload.
      /// </summary>
      public abstract ConversionContext CreateWriter(ImGearRasterPage page, LoadParameters paletteInfo, ImGearCompressions compression, ImGearSaveOptions options, bool dataPresent);

      #endregion

      #region Virtual methods for R/W fasade image data


      /// <summary>
      /// The default ignores the tiling state and load options and forwards to ReadHeader; formats
      /// that keep state between tile reads override this instead.
      /// </summary>
      public virtual ImageDataBase ReadHeaderWithState(BinaryStream stream, int pageIndex, bool headerOnly, LoadParameters paletteInfo, MetadataHeadHolder tiledImageInfo, ImGearLoadOptions options)
      {
         return ReadHeader(stream, pageIndex, headerOnly, paletteInfo);
      }


      /// <summary>
      /// Reads the document header with headerOnly true and wraps its page metadata in a new head
      /// of the same format; a null header or null metadata raises a warning and returns null.
      /// </summary>
      public override ImGearMetadataHead ReadMetadata(BinaryStream stream, ImGearLoadOptions options)
      {
         ImGearMetadataHead result = null;
         PageIndex infoResult = ReadDocumentHeader(stream, true, CreateLoadState());
         if (infoResult != null)
         {
            if (infoResult.GetPageMetadata() != null)
            {
               result = new ImGearMetadataHead(infoResult.GetPageMetadata().Format);
               result.Child = infoResult.GetPageMetadata();
            }
            else
            {
               ImGearWarning.Raise(ImGearErrorCodes.INVALID_HEADER_FOR_FORMAT, ResourceStrings.vn());
            }
         }
         else
         {
            ImGearWarning.Raise(ImGearErrorCodes.INVALID_HEADER_FOR_FORMAT, ResourceStrings.vO());
         }

         return result;
      }

      /// <summary>
      /// Probes the stream with TryLoad first, so a stream that is not in this format returns null
      /// without a warning.
      /// </summary>
      public override ImGearMetadataHead ReadPageMetadata(BinaryStream stream, int pageIndex, ImGearLoadOptions options)
      {
         ImGearMetadataHead result = null;

         if (options == null)
            options = new ImGearLoadOptions();

         MetadataHeadHolder tiledImageInfo = new MetadataHeadHolder();
         // The position is saved because TryLoad consumes bytes; both branches seek back so the
         // header read, or the caller on failure, starts from the original position.
         long pos = stream.Position();
         if (TryLoad(stream, options, ref tiledImageInfo))
         {
            stream.Seek(pos, Palettes.Compression.A);
            // headerOnly is true here, so only metadata is gathered and no pixel buffer is
            // involved.
            ImageDataBase infoResult = ReadHeaderWithState(stream, pageIndex, true, CreateLoadState(), tiledImageInfo, options);
            if (infoResult != null)
            {
               if (infoResult.GetMetadata() != null)
               {
                  result = new ImGearMetadataHead(infoResult.GetMetadata().Format);
                  result.Child = infoResult.GetMetadata();
               }
               else
               {
                  ImGearWarning.Raise(ImGearErrorCodes.INVALID_HEADER_FOR_FORMAT, ResourceStrings.vo());
               }
            }
            else
            {
               ImGearWarning.Raise(ImGearErrorCodes.INVALID_HEADER_FOR_FORMAT, ResourceStrings.vP());
            }
         }
         else
         {
            stream.Seek(pos, Palettes.Compression.A);
         }

         return result;
      }


      /// <summary>
      /// Copies the compression found in the header into the page's common metadata; a page without
      /// metadata is left unchanged.
      /// </summary>
      public virtual void ApplyCompression(ImGearRasterPage dataContainer, ImageDataBase info)
      {
         if (dataContainer.Metadata != null)
         {
            dataContainer.Metadata.Common.Compression = info.Compression;
         }
      }

      /// <summary>
      /// The default raises NOT_IMPLEMENTED_YET, so any subclass whose SupportsTiling can return
      /// true must override this; LoadTiledPage calls it once per tile with origin holding tile
      /// indices, not pixel offsets.
      /// </summary>
      public virtual void RenderTile(ImGearRasterPage dataContainer, BinaryStream stream, ImageDataBase info, IImGearPoint origin)
      {
         ImGearException.ThrowError(ImGearErrorCodes.NOT_IMPLEMENTED_YET, ResourceStrings.vp());
      }


      /// <summary>
      /// Returning false sends LoadPageDetailed straight to BuildPage.
      /// </summary>
      public virtual bool SupportsTiling(ImageDataBase info)
      {
         return false;
      }

      /// <summary>
      /// The default reports a 0 x 0 image; both fields end up 0 through the chained assignment.
      /// </summary>
      public virtual ImGearSize GetImageSize(ImageDataBase info)
      {
         int nullint;
         return new ImGearSize() { Height = nullint = 0, Width = nullint };
      }

      /// <summary>
      /// A 0 x 0 tile size makes GetCropSize report zero rows and columns and makes LoadTiledPage
      /// fall back to BuildPage.
      /// </summary>
      public virtual ImGearSize GetTileSize(ImageDataBase info)
      {
         int nullint;
         return new ImGearSize() { Height = nullint = 0, Width = nullint };
      }

      #endregion

      #region Virtual methods for thumbnails

      /// <summary>
      /// Returning null makes LoadRasterPage raise THUMBNAIL_NOT_PRESENT, so formats with
      /// thumbnails must override this together with CreateThumbnailPage and WriteThumbnail.
      /// </summary>
      public virtual SharedImageData ReadThumbnailHeader(BinaryStream stream, int pageIndex, bool headerOnly, LoadParameters paletteInfo)
      {
         return null;
      }

      public virtual void WriteThumbnail(ImGearRasterPage dataContainer, BinaryStream stream, SharedImageData h)
      {
      }

      public virtual ImGearRasterPage CreateThumbnailPage(SharedImageData h)
      {
         return null;
      }

      #endregion

      /// <summary>
      /// Returning null tells CalculatePageRange to treat the stream as a single page and makes
      /// ReadMetadata raise a warning.
      /// </summary>
      public virtual PageIndex ReadDocumentHeader(BinaryStream stream, bool headerOnly, LoadParameters paletteInfo)
      {
         return null;
      }

      #region Page loading

      /// <summary>
      /// Metadata format is copied from the child so the head reports the format actually read.
      /// Pixels are allocated and filled only when the PageMode.a flag is set and the DIB has
      /// nonzero width and height; otherwise the page carries header data only.
      /// </summary>
      private ImGearPage BuildPage(BinaryStream stream, ImageDataBase info, PageMode mode)
      {
         ImGearRasterPage page = CreatePage(info);

         if (page.Metadata != null && page.Metadata.Child != null)
         {
            page.Metadata.Format = page.Metadata.Child.Format;
         }

         ApplyCompression(page, info);

         if ((mode & PageMode.a) != 0 && page.DIB.Width > 0 && page.DIB.Height > 0)
         {
            page.DIB.Palette = info.GetPalette();
            page.DIB.AllocateImage();

            ApplyHeader(page, stream, info);
         }

         return page;
      }

      /// <summary>
      /// Calculates the size of the area covered by the requested tiles.
      /// </summary>
      public ImGearSize GetCropSize(ImageDataBase info, ImGearRectangle tiles)
      {
         // Width and height are first the whole image; they are trimmed below only when a tile
         // range is given.
         ImGearSize size = GetImageSize(info);
         ImGearSize tileSize = GetTileSize(info);

         // Counts tiles rounding up: a 700-pixel-high image with 256-pixel tiles gives 2 full rows
         // plus 1 partial, so rows = 3.
         int rows = tileSize.Height == 0 ? 0 : size.Height / tileSize.Height + (size.Height % tileSize.Height > 0 ? 1 : 0);
         int columns = tileSize.Width == 0 ? 0 : size.Width / tileSize.Width + (size.Width % tileSize.Width > 0 ? 1 : 0);

         // An all-zero rectangle means no range was requested and the full image size is returned.
         // Right and Bottom are inclusive tile indices. Example: 1000 x 700 image, 256 x 256 tiles
         // (4 columns, 3 rows), tiles Left 1, Top 0, Right 2, Bottom 2: Bottom + 1 = 3 is not
         // below 3, so height stays 700; Right + 1 = 3 < 4 gives width 768, minus 1 * 256 = 512.
         if (tiles.Left != 0 || tiles.Right != 0 || tiles.Top != 0 || tiles.Bottom != 0)
         {
            // When the range reaches the last row, the image's own height is kept so a partial
            // last tile is not padded to a full tile.
            if (tiles.Bottom + 1 < rows)
            {
               size.Height = (tiles.Bottom + 1) * tileSize.Height;
            }
            size.Height -= tiles.Top * tileSize.Height;

            if (tiles.Right + 1 < columns)
            {
               size.Width = (tiles.Right + 1) * tileSize.Width;
            }
            size.Width -= tiles.Left * tileSize.Width;
         }

         return size;
      }

      private ImGearPage LoadTiledPage(BinaryStream stream, ImageDataBase info, PageMode mode, ImGearLoadOptions options)
      {
         ImGearRasterPage page = null;

         // Both fallbacks load the page whole, so a format that reports tiling with a zero tile
         // area is still readable.
         if (!SupportsTiling(info))
         {
            return BuildPage(stream, info, mode);
         }

         ImGearSize tileSize = GetTileSize(info);
         if (tileSize.Width * tileSize.Height == 0)
         {
            return BuildPage(stream, info, mode);
         }

         // One tile-sized page is allocated once and reused as the buffer for every RenderTile
         // call.
         ImGearRasterPage tile = CreatePage(info);
         tile.DIB.Palette = info.GetPalette();
         tile.DIB.AllocateImage();

         int height = 0;
         int width = 0;

         // For TIF the target size comes from GetCropSize, trimmed to the image edge; other
         // formats multiply the tile size by the requested tile counts, so their result is always
         // whole tiles.
         if (FormatId == ImGearFormats.TIF)
         {
            ImGearSize cropSize = GetCropSize(info, options.TilesToStitch);
            height = cropSize.Height;
            width = cropSize.Width;
         }
         else
         {
            height = tileSize.Height * options.TilesToStitch.Height;
            width = tileSize.Width * options.TilesToStitch.Width;
         }

         // The stitched page takes the tile's color space and channel depths, and ImGearDIB.A is
         // applied between the two DIBs before any pixels are merged.
         page = new ImGearRasterPage(width, height, tile.DIB.ColorSpace, tile.DIB.ChannelDepths, false);
         ImGearDIB.A(page.DIB, tile.DIB);

         if (page.Metadata != null)
         {
            if (tile.Metadata != null && tile.Metadata.Child != null)
            {
               // The tile's metadata child is cloned rather than shared, so later changes to the
               // stitched page do not reach the reused tile.
               page.Metadata.Child = tile.Metadata.Child.Clone();
            }
            if (page.Metadata.Child != null)
            {
               page.Metadata.Format = page.Metadata.Child.Format;
            }
         }

         ApplyCompression(page, info);

         if ((mode & PageMode.a) != 0 && tile.DIB.Width > 0 && tile.DIB.Height > 0)
         {
            page.DIB.AllocateImage();

            ImGearPoint origin = new ImGearPoint(0, 0);
            // Tile counts round up again: a 512 x 700 crop with 256-pixel tiles gives 2 columns
            // and 3 rows.
            int columns = width / tileSize.Width + (width % tileSize.Width > 0 ? 1 : 0);
            int rows = height / tileSize.Height + (height % tileSize.Height > 0 ? 1 : 0);

            // Traversal is column-major starting at the range's Left and Top tile indices; each
            // tile is merged at its column and row times the tile's pixel size, so with 256-pixel
            // tiles the third row lands at y = 512.
            int tileX = options.TilesToStitch.Left;
            for (int column = 0; column < columns; column++)
            {
               int tileY = options.TilesToStitch.Top;
               for (int row = 0; row < rows; row++)
               {
                  origin.X = tileX;
                  origin.Y = tileY;
                  RenderTile(tile, stream, info, origin);
                  ImGearRasterProcessing.Merge(page, tile, column * tile.DIB.Width, row * tile.DIB.Height, ImGearMergeModes.OVER);
                  tileY++;
               }
               tileX++;
            }
         }

         return page;
      }

      public override ImGearPage LoadPage(BinaryStream stream, int pageIndex, PageMode mode, LoadParameters paletteInfo)
      {
         // The PageMode.A flag becomes headerOnly, and a fresh holder and default options mean no
         // tiling state is carried over from earlier calls.
         ImageDataBase info = ReadHeaderWithState(stream, pageIndex, (mode & PageMode.A) != 0, paletteInfo, new MetadataHeadHolder(), new ImGearLoadOptions());
         return BuildPage(stream, info, mode);
      }

      public override ImGearPage LoadPageDetailed(BinaryStream stream, int pageIndex, PageMode mode, LoadParameters paletteInfo, MetadataHeadHolder tiledImageInfo, ImGearLoadOptions options)
      {
         // Any non-default options replace the caller's tiling state with a fresh holder, so
         // cached state is reused only under default options.
         if (options != null && !options.HasSameOptionsAs(new ImGearLoadOptions()))
         {
            tiledImageInfo = new MetadataHeadHolder();
         }

         ImageDataBase info = ReadHeaderWithState(stream, pageIndex, (mode & PageMode.A) != 0, paletteInfo, tiledImageInfo, options);
         ImGearPage page = null;

         if (SupportsTiling(info))
         {
            // LoadTiledPage reads TilesToStitch from options, so null options are replaced here
            // with defaults tagged with this format and with thumbnail loading off.
            if (options == null)
            {
               options = new ImGearLoadOptions();
               options.Format = FormatId;
               options.ThumbnailLoading = false;
            }
            page = LoadTiledPage(stream, info, mode, options);
         }
         else
         {
            page = BuildPage(stream, info, mode);
         }

         // OnPageLoaded runs only when pixels were actually produced, so header-only loads skip
         // it. The cast holds because both loading paths return raster pages.
         if (page != null && !page.DIB.IsEmpty())
         {
            OnPageLoaded((ImGearRasterPage)page, info);
         }

         return page;
      }

      public virtual void OnPageLoaded(ImGearRasterPage page, ImageDataBase info)
      {
      }

      #endregion

      #region Read Write routines

      public virtual void OnPageSaving(ImGearRasterPage page, BinaryStream stream, int page_index, ImGearCompressions compression, ImGearSavingModes mode, ImGearSaveOptions options, LoadParameters paletteInfo, ConversionContext info)
      {
      }

      /// <summary>
      /// Raster pages pass through unchanged. Vector pages are rasterized at the bit depth and
      /// scale from raster save options when those are given, or with Rasterize's defaults
      /// otherwise; any other page type raises PARAMETER_HAS_INVALID_VALUE.
      /// </summary>
      public static ImGearRasterPage ToRasterPage(ImGearPage image, ImGearSaveOptions options)
      {
         if (image is ImGearRasterPage)
         {
            return (ImGearRasterPage)image;
         }
         else if (image is ImGearVectorPage)
         {
            ImGearVectorPage vector = (ImGearVectorPage)image;
            ImGearRasterSaveOptions rasterOptions = options as ImGearRasterSaveOptions;

            if (rasterOptions != null)
            {
               return vector.RasterizeAt(rasterOptions.BitDepth, rasterOptions.ScaleX, rasterOptions.ScaleY);
            }
            else
            {
               return vector.Rasterize();
            }
         }
         else
         {
            ImGearException.ThrowError(ImGearErrorCodes.PARAMETER_HAS_INVALID_VALUE, ResourceStrings.vQ());
			return null;
         }
      }

      /// <summary>
      /// Writes an image to a stream in the format. Vector pages are rasterized before writing.
      /// </summary>
      /// <param name="image">The page to write.</param>
      /// <param name="stream">The stream to write the page to.</param>
      /// <param name="page_index">A zero-based index of the page in the file.</param>
      /// <param name="compression">The compression type of the written data.</param>
      /// <param name="mode">The saving mode.</param>
      /// <param name="options">Format specific saving options, or <c>null</c> for the defaults.</param>
      /// <param name="paletteInfo">Palette information of the saved image.</param>

      public override void SavePage(ImGearPage image, BinaryStream stream, int page_index, ImGearCompressions compression, ImGearSavingModes mode, ImGearSaveOptions options, LoadParameters paletteInfo)
      {
         ImGearPage pageToWrite = ToRasterPage(image, options);
         // With null options the page goes through ImGearLicense.RequirePageLicense; with options
         // present, KeepMetadata decides whether that step runs.
         bool isLicensed = true;

         if (options != null)
         {
            isLicensed = options.KeepMetadata;
         }

         ImGearPage realImagePage;

         if (isLicensed)
         {
            realImagePage = ImGearLicense.RequirePageLicense(pageToWrite);
         }
         else
         {
            realImagePage = pageToWrite;
         }

         // The cast is needed to reach the abstract raster overload rather than calling this
         // override again.
         SavePage((ImGearRasterPage)realImagePage, stream, page_index, compression, mode, options, paletteInfo);
      }

      #endregion

      #region Thumbnail saving

      /// <summary>
      /// Reads the thumbnail of an image from a stream containing the image in the format.
      /// </summary>
      /// <param name="stream">The stream to read the thumbnail from.</param>
      /// <param name="page">A zero-based index of the page to load the thumbnail of.</param>
      /// <param name="mode">Flags that select header and data reading.</param>
      /// <param name="paletteInfo">Palette information of the loaded image.</param>
      /// <returns>The page containing the thumbnail.</returns>

      public override ImGearRasterPage LoadRasterPage(BinaryStream stream, int page, PageMode mode, LoadParameters paletteInfo)
      {
         // The PageMode.A flag becomes headerOnly, as in the page loading path.
         SharedImageData thumbnailInfo = ReadThumbnailHeader(stream, page, (mode & PageMode.A) != 0, paletteInfo);

         if (thumbnailInfo == null)
         {
            ImGearException.ThrowError(ImGearErrorCodes.THUMBNAIL_NOT_PRESENT);
         }

         ImGearRasterPage thumbnail = CreateThumbnailPage(thumbnailInfo);

         // Pixel data is allocated and filled only when the PageMode.a flag is set; otherwise the
         // thumbnail page holds its header data only.
         if ((mode & PageMode.a) != 0)
         {
            thumbnail.DIB.Palette = thumbnailInfo.GetPalette();
            thumbnail.DIB.AllocateImage();

            WriteThumbnail(thumbnail, stream, thumbnailInfo);
         }

         return thumbnail;
      }

      #endregion

      #region Read Write Document routines

      /// <summary>
      /// Reads a range of pages from a stream into a document.
      /// </summary>
      /// <param name="stream">The stream to read the pages from.</param>
      /// <param name="startFromPage">A zero-based index of the first page to load.</param>
      /// <param name="pageCount">The number of pages to load; a negative value loads all remaining pages.</param>
      /// <param name="mode">Flags that select header and data reading.</param>
      /// <param name="paletteInfo">Palette information of the loaded images.</param>
      /// <returns>The document containing the loaded pages.</returns>

      public override ImGearDocument LoadDocument(BinaryStream stream, int startFromPage, int pageCount, PageMode mode, LoadParameters paletteInfo)
      {
         // Both values come from CalculatePageRange, which reads the document header from the
         // stream before any page is loaded.
         int startIndex, pageLoaded;

         ImGearDocument document = new ImGearDocument();

         CalculatePageRange(stream, document, mode, paletteInfo, startFromPage, pageCount,
            out startIndex, out pageLoaded);

         ImGearPage imagePage = null;

         for (int pageIdx = startIndex; pageIdx < startIndex + pageLoaded; pageIdx++)
         {
            // Each page goes through the plain LoadPage path, so tiling and load options are not
            // applied here, unlike LoadDocumentDetailed.
            imagePage = LoadPage(stream, pageIdx, mode, paletteInfo);
            document.Pages.Add(imagePage);
         }

         return document;
      }

      // Calculates the first page to load and the number of pages to be read if the document has information about page count
      private void CalculatePageRange(BinaryStream stream, ImGearDocument document, PageMode mode, LoadParameters paletteInfo,
                             int startFromPage, int pageCount, out int startIndex, out int pageLoaded)
      {
         int nbrOfPages = 0;

         // When the PageMode.A flag is set and the document has metadata, the header's page
         // metadata also becomes the document's metadata child.
         PageIndex pageInfo = ReadDocumentHeader(stream, (mode & PageMode.A) != 0, paletteInfo);

         if (pageInfo != null)
         {
            nbrOfPages = pageInfo.GetPageCount();
            if ((mode & PageMode.A) != 0 && (document.Metadata != null))
            {
               document.Metadata.Child = pageInfo.GetPageMetadata();
               if (document.Metadata.Child != null)
               {
                  document.Metadata.Format = document.Metadata.Child.Format;
               }
            }
         }
         else
         {
            nbrOfPages = 1;
         }

         // startFromPage is negative
         if (startFromPage < 0)
         {
            startIndex = 0;
         }
         // startFromPage is too big
         else if (startFromPage >= nbrOfPages)
         {
            startIndex = nbrOfPages - 1;
         }
         else
         {
            startIndex = startFromPage;
         }

         // nbrOfPagesToLoad is negative or gives too big value
         if (pageCount < 0 || pageCount > nbrOfPages - startIndex)
         {
            pageLoaded = nbrOfPages - startIndex;
         }
         else
         {
            pageLoaded = pageCount;
         }

      }

      public override ImGearDocument LoadDocumentDetailed(BinaryStream stream, int startFromPage, int pageCount, PageMode mode,
                                      LoadParameters paletteInfo, MetadataHeadHolder tiledImageInfo)
      {
         int startIndex, pageLoaded;

         ImGearDocument document = new ImGearDocument();

         CalculatePageRange(stream, document, mode, paletteInfo, startFromPage, pageCount,
            out startIndex, out pageLoaded);

         ImGearPage imagePage = null;

         for (int pageIdx = startIndex; pageIdx < startIndex + pageLoaded; pageIdx++)
         {
            // A new default ImGearLoadOptions is passed for each page, so LoadPageDetailed keeps
            // the caller's tiledImageInfo only if those defaults equal its own default options.
            imagePage = LoadPageDetailed(stream, pageIdx, mode, paletteInfo, tiledImageInfo, new ImGearLoadOptions());
            document.Pages.Add(imagePage);
         }

         return document;
      }



      /// <summary>
      /// Writes all pages of a document to a stream in the format.
      /// </summary>
      /// <param name="document">The document containing the pages to write.</param>
      /// <param name="stream">The stream into which the pages will be written.</param>
      /// <param name="page_index">The index of the first page to write.</param>
      /// <param name="compression">The compression type.</param>
      /// <param name="mode">The saving mode; a new file is continued in append mode after its first page.</param>
      /// <param name="options">Format specific saving options, or <c>null</c> for the defaults.</param>
      /// <param name="paletteInfo">Palette information of the saved images.</param>

      public override void SaveDocument(ImGearDocument document, BinaryStream stream, int page_index, ImGearCompressions compression, ImGearSavingModes mode, ImGearSaveOptions options, LoadParameters paletteInfo)
      {
         // For TIF in overwrite or append mode, two entries are stored in the stream's metadata
         // before any page is written, the second holding the document's page count.
         if (FormatId == ImGearFormats.TIF)
         {
            if (mode == ImGearSavingModes.OVERWRITE || mode == ImGearSavingModes.APPEND)
            {
               stream.Metadata[ResourceStrings.vq()] = true;
               stream.Metadata[ResourceStrings.vR()] = document.Pages.Count;
            }
         }

         for (int i = 0; i < document.Pages.Count; i++)
         {
            // reposition on start of a file 
            stream.Seek(0, Palettes.Compression.A);

            SavePage(document.Pages[i], stream, page_index + i, compression, mode, options, paletteInfo);

            // Only the first page may overwrite; every later page is appended so earlier pages are
            // kept. Page indices run from page_index upward, one per document page.
            if (mode == ImGearSavingModes.OVERWRITE)
            {
               mode = ImGearSavingModes.APPEND;
            }
         }
      }

      #endregion

      #region Saving support

      /// <summary>
      /// Checks whether the format can create a writer for the page with the given compression and options.
      /// </summary>
      /// <param name="page">The page to check.</param>
      /// <param name="compression">Compression to check.</param>
      /// <param name="options">Saving options to check.</param>
      /// <returns>
      /// <c>true</c> if the page is a raster page that the format can write, <c>false</c> otherwise.
      /// </returns>

      public override bool CanSave(ImGearPage page, ImGearCompressions compression, ImGearSaveOptions options)
      {
         // Only raster pages are probed; vector pages and other page types report false without
         // rasterizing.
         bool bitDepthSupported = false;

         if (page is ImGearRasterPage)
         {
            LoadParameters paletteInfo = CreateLoadState();
            // The writer is built with dataPresent false and disposed at once; a null writer means
            // the page, compression and options are not supported.
            using (ConversionContext properties = CreateWriter((ImGearRasterPage)page, paletteInfo, compression, options, false))
            {
               bitDepthSupported = properties != null;
            }
         }

         return bitDepthSupported;
      }

      public virtual bool SupportsSaving()
      {
         return false;
      }

      /// <summary>
      /// Creates a writer for a page that contains actual data, using the default options when none are given.
      /// </summary>
      public ConversionContext CreateWriter(ImGearRasterPage page, LoadParameters paletteInfo, ImGearCompressions compression, ImGearSaveOptions options)
      {
         bool dataPresent = true;

         // Null options are replaced with ImGearSaveOptions.defaultOptions before the abstract
         // CreateWriter is called.
         return CreateWriter(page, paletteInfo, compression, options != null ? options : ImGearSaveOptions.defaultOptions, dataPresent);
      }

      public static ImGearRasterPage CreateThumbnail(ImGearPage page, ImGearSaveThumbnailOptions tbop)
      {
         // Returns null when thumbnails are disabled, so callers must handle a missing thumbnail.
         if (!tbop.Enabled)
            return null;

         double pageAspectRatio = (double)page.DIB.Width / (double)page.DIB.Height;

         double boxAspectRatio = (double)(tbop.Width) / (double)(tbop.Height);

         int width;
         int height;

         // Fits the page inside the thumbnail box while keeping its aspect ratio. An 800 x 600
         // page in a 100 x 100 box has ratio 1.33 > 1, so width = 100 and height = 75; a 600 x 800
         // page gives height = 100 and width = 75. Casts truncate the fractional part.
         if (pageAspectRatio > boxAspectRatio)
         {
            width = (int)(tbop.Width);
            height = (int)((double)(width) / pageAspectRatio);
         }
         else
         {
            height = (int)(tbop.Height);
            width = (int)((double)(height) * pageAspectRatio);
         }

         // Scaling uses average interpolation, and the result is cast to a raster page.
         return (ImGearRasterPage)ImGearProcessing.CreateThumbnail(page,
                                                               width, height,
                                                               new ImGearAverageInterpolationOptions());
      }

      #endregion

      #region Save mode

      /// <summary>
      /// The default reports no append support; formats that can add pages to an existing file
      /// override this.
      /// </summary>
      public virtual bool SupportsAppend()
      {
         return false;
      }


      #endregion
   }
}
