/*
 * Saves and loads annotation page collections in two encodings: a binary object format handled by
 * ObjectImageCodec and an XML format handled by ArtXmlSerializer. It also embeds the same data in
 * an ImGearPage. Load picks the decoder by testing the stream with IsValidStream, while Save picks
 * it by border style. SaveObjects splices one new page into an existing multi-page binary stream;
 * StoreInPage and LoadFromPage move the data in and out of page metadata or vector page user data.
 */
using System;
using System.IO;
using AnnotationCollections;
using Annotations;
using ImageGear.Core;
using ImageGear.Formats;

namespace Palettes {
  internal class ImageCodec
  {
    internal static StateHolder CreateState(ColorFormat format)
    {
      return new StateHolder();
    }

    /// <summary>
    /// Returns numerator * value / denominator, so ScaleValue(n, 3, 2, 4) gives 1.5. A zero
    /// denominator yields infinity or NaN, as float division does, rather than an exception.
    /// </summary>
    internal static float ScaleValue(String name, float value, float numerator, float denominator)
    {
      return (numerator * value) / denominator;
    }

    /// <summary>
    /// The denominator comes before the numerator in the argument list, and the sign of value is
    /// dropped, so ComputeRatio(n, -3, 4, 2) gives 2 * 3 / 4 = 1.5.
    /// </summary>
    internal static float ComputeRatio(String name, float value, float denominator, float numerator)
    {
      return (numerator * Math.Abs(value)) / denominator;
    }

    /// <summary>
    /// Append and Insert2 write the binary object format, with insert behaviour only for Insert2.
    /// Replace writes XML, and any other style writes nothing.
    /// </summary>
    public static void Save(PageCollection pages, Stream stream, int pageNumber, ImGearSavingModes mode, BorderStyle style)
    {
      switch (style)
      {
        case BorderStyle.Append:
        case BorderStyle.Insert2:
          SaveObjects(pages, stream, pageNumber, mode, BorderStyle.Insert2 == style);
          break;
        case BorderStyle.Replace:
          new ArtXmlSerializer().SavePage(pages, stream, mode, pageNumber);
          break;
      }
      pages.a(false);
    }

    /// <summary>
    /// Binary object streams are decoded directly. Otherwise the XML path reads the page and then
    /// rewinds the stream to where reading began.
    /// </summary>
    public static PageCollection Load(Stream stream, int pageNumber)
    {
      if (ObjectImageCodec.IsValidStream(stream))
        return LoadObjects(stream, pageNumber);
      long position = stream.Position;
      PageCollection pages = new ArtXmlSerializer().ReadPage(stream, pageNumber);
      stream.Position = position;
      return pages;
    }

    /// <summary>
    /// Uses the same selection as Load, but the XML reader is given the viewer document, and the
    /// stream position is restored in finally even when reading throws.
    /// </summary>
    public static PageCollection ComputeScale(Stream stream, int pageNumber, ViewerEventSet document)
    {
      if (ObjectImageCodec.IsValidStream(stream))
        return LoadObjects(stream, pageNumber);
      long position = stream.Position;
      try
      {
        ArtXmlSerializer serializer = new ArtXmlSerializer();
        serializer.Document = document;
        return serializer.ReadPage(stream, pageNumber);
      }
      finally
      {
        stream.Position = position;
      }
    }

    /// <summary>
    /// Rewrites the binary data from the stream's starting position so it holds the kept leading
    /// pages, then the new page, then the copied trailing pages, and updates the stored page count.
    /// </summary>
    internal static void SaveObjects(PageCollection pages, Stream stream, int pageNumber, ImGearSavingModes mode, bool useInsertStyle)
    {
      long start = stream.Position;
      ObjectImageCodec.PageIndex index = ObjectImageCodec.ReadPageIndex(stream);
      int firstPage = 0;
      int outputIndex = -1;
      int inputIndex = 0;
      int copyCount = -1;
      bool append = mode == ImGearSavingModes.APPEND;
      switch (mode)
      {
        // Overwrite keeps no existing page, so output starts at the stream start and the count
        // becomes 1.
        case ImGearSavingModes.OVERWRITE:
          outputIndex = -1;
          copyCount = -1;
          break;

        // Replace keeps the pages before pageNumber and the pages after it, dropping pageNumber
        // itself. With 5 pages and pageNumber 2, indices 3 and 4 are copied and the count stays at
        // 2 + 1 + 2 = 5.
        case ImGearSavingModes.REPLACE:
          if (index == null || pageNumber >= index.Count)
          {
            append = true;
            break;
          }
          firstPage = 0;
          outputIndex = pageNumber - firstPage;
          inputIndex = outputIndex + 1;
          copyCount = index.Count - inputIndex;
          break;

        // Insert keeps the pages before pageNumber and moves pageNumber onward to after the new
        // page. With 5 pages and pageNumber 2, indices 2 to 4 are copied and the count becomes 6.
        case ImGearSavingModes.INSERT:
          if (index == null || pageNumber >= index.Count)
          {
            append = true;
            break;
          }
          firstPage = 0;
          outputIndex = pageNumber - firstPage;
          inputIndex = outputIndex;
          copyCount = index.Count - inputIndex;
          break;
      }

      // Append, or a page number past the end, keeps every existing page and copies none, so the
      // new page follows them.
      if (append)
      {
        int existingCount = 0;
        if (index != null)
        {
          existingCount = index.Count;
        }
        firstPage = 0;
        outputIndex = existingCount;
        inputIndex = outputIndex;
        copyCount = -1;
      }

      ObjectImageCodec codec = new ObjectImageCodec();
      MemoryStream buffer = new MemoryStream();
      codec.Save(pages, buffer, 0, mode, useInsertStyle);
      int pageCount = 1;
      // Trailing pages are read into the buffer before anything is written, because the write
      // below overwrites their old location.
      for (int i = 0; i < copyCount; ++i)
      {
        int pageIndex = inputIndex + i;
        int offset = index.Offsets[pageIndex];
        byte[] pageData = new byte[index.Sizes[pageIndex]];
        stream.Position = offset;
        stream.Read(pageData, 0, pageData.Length);
        buffer.Write(pageData, 0, pageData.Length);
        pageCount++;
      }

      int totalCount = 0;
      stream.Position = start;

      // Moves past the kept leading pages so the new data begins right after the last one; index
      // offsets are absolute stream positions.
      if (outputIndex > 0)
      {
        int lastKept = firstPage + outputIndex - 1;
        int end = index.Offsets[lastKept] + index.Sizes[lastKept];
        stream.Position = end;
        totalCount += outputIndex;
      }
      byte[] chunk = new byte[4096];
      // The buffer was written sequentially, so its position equals the number of bytes to copy.
      long remaining = buffer.Position;
      buffer.Position = 0L;
      while (remaining > 0L)
      {
        int count = buffer.Read(chunk, 0, chunk.Length);
        stream.Write(chunk, 0, count);
        remaining -= count;
      }
      totalCount += pageCount;
      long endPosition = stream.Position;
      // The page count sits at the start of the data; after it is updated, the stream is left at
      // the end of what was written.
      stream.Position = start;
      ObjectImageCodec.WritePageCount(stream, totalCount);
      stream.Position = endPosition;
    }

    internal static PageCollection LoadObjects(Stream stream, int pageNumber)
    {
      var pages = new PageCollection();
      new ObjectImageCodec().LoadPages(pages, stream, pageNumber);
      pages.a(false);
      return pages;
    }

    /// <summary>
    /// For a raster page, the binary object data is stored as a metadata leaf that replaces any
    /// earlier leaf with the same tag, and the XML form goes into userData. A vector page is bound
    /// to the XML form and an index matrix. Other page types store nothing.
    /// </summary>
    public static void StoreInPage(PageCollection pages, ImGearPage page)
    {
      ImGearMetadataFormats metadataFormat = ImGearMetadataFormats.UNKNOWN;
      object data = null;
      int tagId = 0;
      if (page is ImGearRasterPage)
      {
        BinaryStream binaryStream = BinaryStream.CreateInMemory();
        new ObjectImageCodec().WriteObjects(pages, binaryStream, null, false);
        binaryStream.Seek(0L, Compression.End);
        int count = (int)binaryStream.Position();
        binaryStream.Seek(0L, Compression.Begin);
        byte[] tiffData = binaryStream.ReadBytes(count);
        metadataFormat = ImGearMetadataFormats.TIF;
        data = tiffData;
        tagId = 32932;
        ImGearMetadataNode child = page.Metadata.Child;
        // The leaf is stored only when the metadata child is a tree; otherwise only userData is
        // set.
        if (child != null)
        {
          if (child is ImGearMetadataTree)
          {
            ImGearMetadataTree childAsTree = (ImGearMetadataTree) child;
            childAsTree.Children.Remove(32932);

            ImGearMetadataLeaf leaf = new ImGearMetadataLeaf(metadataFormat, tagId, data, ImGearNativeDataTypes.UINT8, false);
            childAsTree.Children.Add(leaf);
          }
        }
        page.userData = ArtPageConverter.ToPageXml(pages);
      }
      else if (page is ImGearVectorPage)
      {
        ((ImGearVectorPage) page).Bind(ArtPageConverter.ToPageXml(pages), ArtPageConverter.BuildIndexMatrix(pages));
      }
      pages.a(false);
    }

    /// <summary>
    /// Reads the binary leaf written by StoreInPage when it is present; otherwise, for a vector
    /// page, it imports the XML user data. Returns null when the metadata has no child tree or
    /// neither source is found.
    /// </summary>
    public static PageCollection LoadFromPage(ImGearPage page)
    {
      PageCollection pages = null;
      ImGearMetadataNode child = page.Metadata.Child;
      if (child != null)
      {
        if (child is ImGearMetadataTree)
        {
          ImGearMetadataNode node = ((ImGearMetadataTree) child).Children.LookUp(32932);
          if (node != null && node is ImGearMetadataLeaf)
          {
            ImGearMetadataLeaf leaf = (ImGearMetadataLeaf) node;
            byte[] tableData = (byte[]) leaf.Data;
            var binaryStream = BinaryStream.FromBuffer(tableData, 0, tableData.Length, Interpolation.Default);
            ObjectImageCodec codec = new ObjectImageCodec();
            pages = new PageCollection();
            ImGearRasterPage rasterPage = null;
            if (page is ImGearRasterPage)
            {
              rasterPage = page as ImGearRasterPage;
            }
            codec.ReadPageRange(pages, binaryStream, (int)binaryStream.Length(), null, rasterPage);
          }
          else
          {
            if (page is ImGearVectorPage)
            {
              object annotationData = ((ImGearVectorPage)page).GetUserData();
              if (annotationData is ImageGear.ART.XML.ImGearARTPageXML)
              {
                pages = new ArtPageConverter().ImportPage((ImageGear.ART.XML.ImGearARTPageXML)annotationData);
              }
            }
          }
        }
      }

      if (pages != null)
      {
        pages.A(false);
      }

      return pages;
    }

    public static bool AutoLoadEnabled
    {
      get { return autoLoadEnabled; }
      set { autoLoadEnabled = value; }
    }

    public static bool SkipValidation
    {
      get { return skipValidation; }
      set { skipValidation = value; }
    }

    public static bool ForceOverwrite
    {
      get { return forceOverwrite; }
      set { forceOverwrite = value; }
    }

    public static bool StrictMode
    {
      get { return strictMode; }
      set { strictMode = value; }
    }

    /// <summary>
    /// Every instance checks the annotation license feature when it is constructed.
    /// </summary>
    internal ImageCodec()
    {
      InitializeLicense();
    }

    internal static void InitializeLicense()
    {
      ImGearLicense.RequireFeature(ErrorCode.ArtAnnotations, global::Resources.ResourceStrings.qg());
    }

    private static bool autoLoadEnabled;
    private static bool forceOverwrite;
    private static bool strictMode;
    private static bool skipValidation;
    internal const string DataEntryName = "ART30Data";
    internal const string CountEntryName = "ART30Count";
  }
}
