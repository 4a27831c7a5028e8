/*
 * Defines routed-event argument types for thumbnail items and thumbnail loading, a thumbnail
 * magnifier control, and XPS support. ProtectedStreamReader takes a stream whose first byte holds
 * flags and undoes optional DES encryption and deflate compression. ImGearXPSDocument opens XPS
 * packages from files or other streams and builds its page list and Dublin metadata from them.
 * Packages that do not come from a FileStream are registered in the PackageStore under a unique
 * URI and must be removed from it again. Documents are printed or saved by writing their fixed
 * pages through a visuals collator. XpsFormat routes format calls to the document class, and
 * XpsMetadataMap copies metadata between package core properties and metadata trees by reflection.
 */
namespace ImageGear.WPF
{
using System;
using System.Reflection;
using System.Collections;
using System.Security.Permissions;
using System.Windows;
using System.Windows.Controls;

/// <summary>
/// Carries one thumbnail item to the handlers of a routed event. The item is fixed at construction
/// and can only be read afterwards.
/// </summary>
public class ImGearThumbnailItemEventArgs : RoutedEventArgs
{
    private ImGearThumbnailItem m_item;

    /// <summary>
    /// Being private, this constructor keeps instances from being created without a routed event
    /// and an item.
    /// </summary>
    private ImGearThumbnailItemEventArgs()
    {
    }

    public ImGearThumbnailItemEventArgs(RoutedEvent routedEvent, ImGearThumbnailItem item)
    : base(routedEvent)
    {
        m_item = item;
    }

    public ImGearThumbnailItem Item {
        get {
            return m_item;
        }
    }
}

}
namespace A
{
using System;
using System.IO;
using System.Reflection;
using System.Security;
using System.Security.Cryptography;
using System.IO.Compression;
using System.Collections.Generic;

/// <summary>
/// The first byte of the input holds flags. Flag 0x2 means the rest is DES-encrypted, with the IV
/// and key stored inline. Flag 0x8 means the data, after decryption if any, is deflate-compressed.
/// Both output buffers are static and reused, so every decode runs under one static lock.
/// </summary>
internal class ProtectedStreamReader
{
    /// <summary>
    /// Serializes every Decode call. Each call resets and refills the shared buffers below, so
    /// calls running at the same time would overwrite each other's output.
    /// </summary>
    static readonly object m_lock = new object();
    /// <summary>
    /// Compared with Int32.MaxValue inside Decode to choose how the decrypt buffer's capacity is
    /// set. m_bufferMinCapacity plays the same role for the inflate buffer.
    /// </summary>
    readonly static int m_bufferCapacity = Int32.MaxValue;
    readonly static int m_bufferMinCapacity = Int32.MinValue;
    /// <summary>
    /// Holds the decrypted bytes. It is truncated at the start of each decryption and handed back
    /// only as a copy through ToArray.
    /// </summary>
    static MemoryStream m_decryptBuffer = null;
    static MemoryStream m_inflateBuffer = null;

    /// <summary>
    /// Creates both buffers empty, so neither is null when Decode first runs.
    /// </summary>
    static ProtectedStreamReader()
    {
        m_decryptBuffer = new MemoryStream(0); m_inflateBuffer = new MemoryStream(0);
    }

    static string GetAssemblyName(Assembly assembly)
    {
        // get the assembly name
        string typeString = assembly.FullName;
        int indexer = typeString.IndexOf(',');
        if (indexer >= 0)
        {
            typeString = typeString.Substring(0, indexer);
        }
        return typeString;
    }

    /// <summary>
    /// Reads the assembly's public key token from FullName as eight bytes. It returns null when
    /// there is no token, when the token is "null", or when any step throws.
    /// </summary>
    static byte[] GetPublicKeyToken(Assembly assembly)
    {
        try
        {
            //
            // get the assembly name
            //
            string typeString = assembly.FullName;
            // The search tries the mixed-case spelling and then the lower-case one.
            int indexer = typeString.IndexOf("PublicKeyToken=");
            if (indexer < 0)
            {
                indexer = typeString.IndexOf("publickeytoken=");
            }

            if (indexer < 0)
            {
                return null;
            }

            // Both search strings are 15 characters long, so the index now points at the first
            // character of the token value.
            indexer = indexer + 15;
            if(typeString[indexer] == 'n' || typeString[indexer] == 'N')
            {
                return null;
            }

            // get 8 bytes of hex numbers
            string hexArrayString = typeString.Substring(indexer, 16);
            // Parses the 16 hex digits as one 64-bit value, most significant digit first.
            long ret = Int64.Parse(hexArrayString, System.Globalization.NumberStyles.HexNumber);
            byte[] retBytes = BitConverter.GetBytes(ret);
            // BitConverter writes the least significant byte first on little-endian platforms.
            // Reversing puts the bytes back in the order the hex text shows them, so
            // "0011223344556677" becomes bytes 00, 11, ... 77.
            Array.Reverse(retBytes);        // byte order is reversed
            return retBytes;
        }
        catch
        {
        }
        return null;
    }

    /// <summary>
    /// Reads the flag byte, then decrypts and/or inflates the rest of the stream, and returns a new
    /// array. When neither step leaves a result buffer, it returns the remaining bytes of the
    /// source stream as they are.
    /// </summary>
    internal static byte[] Decode(Stream stream)
    {
        lock (m_lock)
        {
            Stream destination = stream;
            MemoryStream memoryStream = null;
            // If the stream is empty, ReadByte returns -1. The cast turns that into 0xFFFF, so
            // both flag tests succeed.
            ushort data_protection = (ushort)stream.ReadByte();
            if ((data_protection & (ushort)0x2) != 0)
            {
                DESCryptoServiceProvider descryptoserviceprovider = new DESCryptoServiceProvider();
                // The 8-byte IV follows the flag byte directly, and the 8-byte key follows the IV.
                // The ciphertext therefore starts at offset 1 + 8 + 8 = 17.
                byte[] Rgb_IV = new byte[8];
                int n = stream.Read(Rgb_IV, 0, 8);
                descryptoserviceprovider.IV = Rgb_IV;

                byte[] Iappkey = new byte[8];
                stream.Read(Iappkey, 0, 8);

                // check the value of Iappkey -- if it's all zeros, then force to be default application key
                bool allZeros = true;
                foreach (byte value in Iappkey)
                {
                    if (value != 0)
                    {
                        allZeros = false;
                        break;
                    }
                }
                if (allZeros)
                {
                    Iappkey = GetPublicKeyToken(Assembly.GetExecutingAssembly());
                }

                // When the all-zero branch ran, the key is whatever GetPublicKeyToken returned.
                descryptoserviceprovider.Key = Iappkey;

                if (m_decryptBuffer == null)
                {
                    if (m_bufferCapacity == Int32.MaxValue)
                    {
                        m_decryptBuffer.Capacity = (int)stream.Length;
                    }
                    else
                    {
                        m_decryptBuffer.Capacity = m_bufferCapacity;
                    }
                }
                // Rewinding and truncating the buffer keeps output from an earlier call from being
                // returned with this one.
                m_decryptBuffer.Position = 0;
                m_decryptBuffer.SetLength(0);
                ICryptoTransform cryptotransform = descryptoserviceprovider.CreateDecryptor();
                int inputBlockSize  = cryptotransform.InputBlockSize;
                int outputBlockSize = cryptotransform.OutputBlockSize;
                byte[] outBuffer = new byte[cryptotransform.OutputBlockSize];
                byte[] inBuffer = new byte[cryptotransform.InputBlockSize];
                // blockCount is the absolute offset of the next unread byte. The loop only
                // decrypts while more than one block remains, so the last 1 to 8 bytes always go
                // to TransformFinalBlock, which removes the padding. Example: with Length 41 the
                // loop decrypts the blocks at 17 and 25, stops at 33 because 33 + 8 is not below
                // 41, and the final call gets the last 8 bytes.
                int blockCount = (int)stream.Position;
                while (blockCount + inputBlockSize < stream.Length)
                {
                    stream.Read(inBuffer, 0, inputBlockSize);
                    // A decryptor that removes padding can hold back a block until a later call,
                    // so outCount may be 0. Only outCount bytes are written.
                    int outCount = cryptotransform.TransformBlock(inBuffer, 0, inputBlockSize, outBuffer, 0);
                    m_decryptBuffer.Write(outBuffer, 0, outCount);
                    blockCount += inputBlockSize;
                }
                stream.Read(inBuffer, 0, (int)(stream.Length - blockCount));
                byte[] tail = cryptotransform.TransformFinalBlock(inBuffer, 0, (int)(stream.Length - blockCount));
                m_decryptBuffer.Write(tail, 0, tail.Length);
                // The decrypted buffer, rewound to its start, becomes the input for the inflate
                // step. It is also the result if inflating does not run or fails.
                destination = m_decryptBuffer;
                destination.Position = 0;
                memoryStream = m_decryptBuffer;
            }
            // destination is the decrypted buffer when flag 0x2 was set. Otherwise it is the
            // source stream, positioned just after the flag byte.
            if ((data_protection & (ushort)0x8) != 0)
            {
                try
                {
                    if (m_inflateBuffer == null)
                    {
                        if (m_bufferMinCapacity == Int32.MinValue)
                        {
                            m_inflateBuffer.Capacity = (int)destination.Length * 2;
                        }
                        else
                        {
                            m_inflateBuffer.Capacity = m_bufferMinCapacity;
                        }
                    }
                    // Resets the inflate buffer so output from an earlier call is not kept.
                    m_inflateBuffer.Position = 0;
                    m_inflateBuffer.SetLength(0);
                    DeflateStream _deflateStream = new DeflateStream(destination, System.IO.Compression.CompressionMode.Decompress);
                    int bufferIncrement = 1000;
                    byte[] resBuffer = new byte[bufferIncrement];
                    int resBytesCount;
                    // Decompresses in 1000-byte chunks. The loop ends on the first read that
                    // returns fewer than 1000 bytes.
                    do
                    {
                        resBytesCount = _deflateStream.Read(resBuffer, 0, bufferIncrement);
                        if (resBytesCount > 0)
                        {
                            m_inflateBuffer.Write(resBuffer, 0, resBytesCount);
                        }
                    }
                    while (resBytesCount >= bufferIncrement);

                    // This is set only after inflating completes. If an exception is swallowed
                    // below, the result is still the decrypted bytes, or the unread remainder of
                    // the source stream when there was no decryption.
                    memoryStream = m_inflateBuffer;
                }
                catch (Exception)
                {
                }
            }
            // ToArray returns a copy, so the static buffer can be reused by the next call.
            if (memoryStream != null)
            {
                return memoryStream.ToArray();
            }
            else
            {
                // The array is sized as Length minus Position, so the stream must support both
                // properties.
                byte[] buf = new byte[stream.Length - stream.Position];
                int r = stream.Read(buf, 0, buf.Length);
                return buf;
            }
        }
    }
}

}
namespace ImageGear.WPF
{
using System;
using System.Reflection;
using System.Collections;
using System.Security.Permissions;
using System.Windows;
using System.Windows.Controls;
using ImageGear.Windows.Forms;
using ImageGear.Core;


/// <summary>
/// Carries the loading selection, page and page number to handlers before a thumbnail is loaded.
/// Skip is the only writable member. A value that a handler sets stays on this instance for the
/// code that raised the event to read back.
/// </summary>
public class ImGearThumbnailBeforeLoadEventArgs : RoutedEventArgs
{
    private ImGearLoadingSelection m_source;
    private ImGearPage m_page;
    private int m_pageNumber;
    private bool m_skip;

    private ImGearThumbnailBeforeLoadEventArgs()
    {
    }

    public ImGearThumbnailBeforeLoadEventArgs(RoutedEvent routedEvent, ImGearLoadingSelection source, ImGearPage page, int pageNumber, bool skip)
    : base(routedEvent)
    {
        m_source = source;
        m_page = page;
        m_pageNumber = pageNumber;
        m_skip = skip;
    }

    public ImGearPage Page {
        get {
            return m_page;
        }
    }

    public ImGearLoadingSelection ThumbnailSource {
        get
        {
            return m_source;
        }
    }

    public int PageNumber {
        get {
            return m_pageNumber;
        }
    }

    /// <summary>
    /// Starts with the value given to the constructor. Handlers can change it.
    /// </summary>
    public bool Skip {
        get
        {
            return m_skip;
        }
        set
        {
            m_skip = value;
        }
    }
}


/// <summary>
/// Carries the loaded page after a thumbnail load. As in the before-load arguments, only Skip can
/// be changed by handlers.
/// </summary>
public class ImGearThumbnailAfterLoadEventArgs : RoutedEventArgs
{
    private ImGearPage m_page;
    private bool m_skip;

    private ImGearThumbnailAfterLoadEventArgs()
    {
    }

    public ImGearThumbnailAfterLoadEventArgs(RoutedEvent routedEvent, ImGearPage page, bool skip)
    : base(routedEvent)
    {
        m_page = page;
        m_skip = skip;
    }

    public ImGearPage Page {
        get {
            return m_page;
        }
    }

    public bool Skip {
        get
        {
            return m_skip;
        }
        set
        {
            m_skip = value;
        }
    }
}

}
#pragma warning restore 1591
#pragma warning restore 1573

namespace A
{
using System;

/// <summary>
/// Holds compile-time constants. Because they are const, each use site gets a copy of the value
/// when it is compiled.
/// </summary>
internal class ThumbnailLayoutConstants
{
    public const int ScrollStep = 1;
    public const int MinimumBorderWidth = 50;
}
}
namespace ImageGear.WPF
{
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using ImageGear.Windows.Forms;
using ImageGear.Core;
using ImageGear.Formats;

public partial class ImGearThumbnailMagnifierCtl : UserControl
{
    //
    // Gets the width of the magnifier.
    public static readonly DependencyProperty MagWidthProperty =
    DependencyProperty.Register("MagWidth", typeof(int), typeof(ImGearMagnifierCtl), new FrameworkPropertyMetadata(10));
    //
    // Gets the height of the magnifier.
    public static readonly DependencyProperty MagHeightProperty =
    DependencyProperty.Register("MagHeight", typeof(int), typeof(ImGearMagnifierCtl), new FrameworkPropertyMetadata(10));

    //
    // Gets the width of the magnifier.   
    public int MagWidth
    {
        get { return (int)GetValue(MagWidthProperty); }
        set { SetValue(MagWidthProperty, value); }
    }
    //
    // Gets the height of the magnifier.
    public int MagHeight
    {
        get { return (int)GetValue(MagHeightProperty); }
        set { SetValue(MagHeightProperty, value); }
    }

    /// <summary>
    /// InitializeComponent builds the XAML content. Setting DataContext to the control itself lets
    /// bindings in that XAML resolve MagWidth and MagHeight on this instance.
    /// </summary>
    private ImGearThumbnailMagnifierCtl()
    {
        InitializeComponent();
        DataContext = this;
    }

    /// <summary>
    /// Sets the magnifier size, then gives the same page and size to the m_pageView element, which
    /// InitializeComponent must create first.
    /// </summary>
    public ImGearThumbnailMagnifierCtl(ImGearPage page, int width, int height)
    {
        InitializeComponent();
        MagWidth = width;
        MagHeight = height;

        DataContext = this;

        m_pageView.Page = page;
        m_pageView.Width = width;
        m_pageView.Height = height;
        // Update is called only after the page and both sizes are assigned, so the view is built
        // with the final values.
        m_pageView.Update();
    }
}

}
namespace ImageGear.WPF.XPS
{
using System;
using System.IO;
using System.IO.Packaging;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Xps.Packaging;
using System.Windows.Xps;
using System.Windows.Shapes;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Documents;
using System.Windows.Documents.Serialization;
using ImageGear.Formats;
using ImageGear.Windows.Forms;
using A;
using ImageGear.Core;
using System.Collections.Generic;
using System.Reflection;
using System.Printing;

/// <summary>
/// Static class containing ImageGear Xps API.
/// </summary>
public sealed class ImGearXPS
{
    /// <summary>
    /// 96 units per inch is the WPF device-independent unit.
    /// </summary>
    internal  const int DefaultAvgDpiWidth = 96;
    /// <summary>
    /// A4 is 210 by 297 mm. At 96 units per inch that is 210 / 25.4 × 96 ≈ 793.7 wide and 297 /
    /// 25.4 × 96 ≈ 1122.5 high.
    /// </summary>
    internal  const double XpsPageWidthA4 = 793.76;
    internal  const double XpsPageHeightA4 = 1122.56;

    private ImGearXPS()
    {
    }

    /// <summary>
    /// Calls ImGearLicense.J with the XPS feature before building the format. If that call throws,
    /// no format is created.
    /// </summary>
    public static IImGearFormat CreateXPSFormat()
    {
        ImGearLicense.J(ImGearLicenseFeature.XPS, KLE.B(1494));
        return XpsFormat.CreateFormat();
    }
}


/// <summary>
/// This class represents a xps document.
/// </summary>
public class ImGearXPSDocument : ImGearDocument, ICloneable
{
    /// <summary>
    /// The open XPS document behind the pages. It stays open until Dispose removes it from the
    /// PackageStore and closes it.
    /// </summary>
    private XpsDocument m_xpsDocument;

    /// <summary>
    /// Constructs an XPS document.
    /// </summary>
    public ImGearXPSDocument()
    {
    }

    /// <summary>
    /// A pageCount of -1 loads every page from page 0 to the end.
    /// </summary>
    internal ImGearXPSDocument(Stream xpsFile)
    {
        LoadDocument(xpsFile, 0, -1);
    }

    internal ImGearXPSDocument(
    Stream xpsFile,
    int pageFrom,
    int pageCount)
    {
        LoadDocument(xpsFile, pageFrom, pageCount);
    }

    /// <summary>
    /// Returns null for a null stream. A FileStream is reopened by its path. Any other stream is
    /// opened as a Package and registered in the PackageStore under the in-memory prefix plus a new
    /// GUID, so each open gets its own URI. Every caller must later call RemoveFromPackageStore.
    /// </summary>
    static XpsDocument OpenXps(Stream xpsFile)
    {
        if (xpsFile == null)
            return null;

        XpsDocument xps = null;

        // In case of FileStream open is special.
        if (xpsFile is FileStream)
        {
            // This opens the file a second time by name, so the caller's FileStream position is
            // not used.
            xps = new XpsDocument(((FileStream)xpsFile).Name, FileAccess.Read);
        }
        else
        {
            //Open the Package that was written to a memory stream
            Package currPackage = Package.Open(xpsFile);

            //Create the In Memory Uri
            string inMemoryPackageName = "memorystream://NamePackage" + Guid.NewGuid();
            // The XpsDocument below is given this URI, and it looks the package up in the
            // PackageStore by it.
            Uri packageUri = new Uri(inMemoryPackageName);

            //Add the Package to the Package Store
            PackageStore.AddPackage(packageUri, currPackage);
            xps = new XpsDocument(currPackage, CompressionOption.Maximum, inMemoryPackageName);

            FixedDocumentSequence firstFixedDoc = xps.GetFixedDocumentSequence();
        }

        return xps;
    }

    /// <summary>
    /// Returns 0 for a null stream. Otherwise it reads the page count from the fixed document
    /// sequence's paginator. The using block closes the document on every path.
    /// </summary>
    internal static int GetPageCount(Stream xpsFile)
    {
        using (XpsDocument xps = OpenXps(xpsFile))
        {
            if (xps != null)
            {
                FixedDocumentSequence firstFixedDoc = xps.GetFixedDocumentSequence();
                RemoveFromPackageStore(xps);
                return firstFixedDoc.DocumentPaginator.PageCount;
            }
            return 0;
        }
    }

    /// <summary>
    /// Removes only URIs that carry the in-memory prefix from OpenXps. Documents opened from a file
    /// path are left alone, and a null Uri is skipped.
    /// </summary>
    internal static void RemoveFromPackageStore(XpsDocument xps)
    {
        // Remove Package from the package store
        if (xps.Uri != null)
        {
            if (xps.Uri.AbsoluteUri.Contains("memorystream://NamePackage"))
            {
                PackageStore.RemovePackage(xps.Uri);
            }
        }
    }

    /// <summary>
    /// Returns null unless a page in the first fixed document has a PageNumber equal to pageNumber
    /// and also carries a thumbnail. The thumbnail part is read from a second Package opened on the
    /// same stream. The XPS document is unregistered and closed on both paths.
    /// </summary>
    internal static ImGearRasterPage LoadThumbnail(Stream xpsFile, int pageNumber)
    {
        ImGearRasterPage rasterPage = null;
        // Open XPS document.
        XpsDocument xps = OpenXps(xpsFile);

        if (xps != null)
        {
            // Get the first fixed document.
            IEnumerator<IXpsFixedDocumentReader> docRdrs = xps.FixedDocumentSequenceReader.FixedDocuments.GetEnumerator();
            // Only the first fixed document of the sequence is searched.
            docRdrs.MoveNext();

            foreach (IXpsFixedPageReader pageRdr in docRdrs.Current.FixedPages)
            {
                if (pageRdr.PageNumber == pageNumber)
                {
                    XpsThumbnail thumbnail = pageRdr.Thumbnail;
                    if (thumbnail != null)
                    {
                        Stream thumbstream = (Package.Open(xpsFile)).GetPart(thumbnail.Uri).GetStream(FileMode.Open, FileAccess.Read);
                        rasterPage = (ImGearRasterPage)ImGearFileFormats.LoadPage(thumbstream, 0);
                        thumbstream.Close();
                        break;
                    }
                }
            }
            RemoveFromPackageStore(xps);
            xps.Close();
        }
        return rasterPage;
    }

    /// <summary>
    /// A null stream leaves the document with no pages and no new metadata. Otherwise pages are
    /// read from pageFrom onward until count pages are loaded or GetImGearXPSPage returns null.
    /// </summary>
    private void LoadDocument(
    Stream xpsFile,
    int pageFrom,
    int pageCount)
    {
        m_xpsDocument = OpenXps(xpsFile);

        if (m_xpsDocument == null)
        {
            m_Pages.Clear();
            return;
        }
        else
        {

            m_Metadata = new ImGearMetadataHead(ImGearMetadataFormats.Dublin);
            LoadMetadata(m_xpsDocument, Metadata);

            // A count of -1 becomes int.MaxValue, so the loop then ends only when a page lookup
            // returns null.
            int count = pageCount;
            if (count == -1)
            {
                count = int.MaxValue;
            }

            m_Pages.Clear();
            FixedDocumentSequence rootFixedDoc = m_xpsDocument.GetFixedDocumentSequence();
            // Testing the difference, rather than pageNumber < pageFrom + count, avoids overflow
            // when count is int.MaxValue. For example, pageFrom 2 and count 3 load pages 2, 3 and
            // 4.
            for (int pageNumber = pageFrom; pageNumber - pageFrom < count; pageNumber++)
            {
                ImGearXPSPage page = ImGearXPSPage.GetImGearXPSPage(rootFixedDoc, pageNumber);

                if (page == null)
                    break;

                // LoadMetadata fills page.Metadata in place from the document-wide core
                // properties, so each page carries the same values as the document.
                ImGearMetadataHead pageMetadata = LoadMetadata(m_xpsDocument, page.Metadata);

                int indexPage = m_Pages.Add(page);
            }
        }
    }

    /// <summary>
    /// Modifies the document metadata.
    /// </summary>
    /// <param name="file">
    /// A <see cref="System.Windows.Xps.Packaging.XpsDocument" /> that represents a xps file.
    /// </param>
    /// <param name="md">
    /// A <see cref="ImageGear.Core.ImGearMetadataHead" /> to be assigned.
    /// </param>
    /// <returns>
    /// A <see cref="ImageGear.Core.ImGearMetadataHead" /> modified.
    /// </returns>
    internal ImGearMetadataHead LoadMetadata(XpsDocument file, ImGearMetadataHead md)
    {
        // Each call builds a new tree and replaces md.Child, so earlier children of md are
        // dropped.
        ImGearMetadataTree child = new ImGearMetadataTree(ImGearMetadataFormats.Dublin, (int)ImGearMetadataFormats.Dublin);
        md.Format = ImGearMetadataFormats.Dublin;
        CreateMetadataMap().Load(file.CoreDocumentProperties, child);
        md.Child = child;
        return md;
    }

    /// <summary>
    /// md.Child must be an ImGearMetadataTree, because of the cast.
    /// </summary>
    internal void SaveMetadata(ImGearMetadataHead md, XpsDocument file)
    {
        CreateMetadataMap().Save((ImGearMetadataTree)md.Child, file.CoreDocumentProperties);
    }

    /// <summary>
    /// The map's definitions come from HDPhotoMetadataTags.SupplementalTags. Load and Save only act
    /// on the Dublin ones among them.
    /// </summary>
    static XpsMetadataMap CreateMetadataMap()
    {
        XpsMetadataMap ret = new XpsMetadataMap();

        ret.Definitions.AddRange(HDPhotoMetadataTags.SupplementalTags);

        return ret;
    }

    /// <summary>
    /// Provides a copy of the document.
    /// </summary>
    /// <returns>
    /// A <see cref="Object" />.
    /// </returns>
    object ICloneable.Clone()
    {
        return Clone();
    }

    /// <summary>
    /// Provides a copy of the document.
    /// </summary>
    /// <returns>
    /// A <see cref="ImGearDocument" />.
    /// </returns>
    public override ImGearDocument Clone()
    {
        return null;
    }

    /// <summary>
    /// This function is called by the constructor to destroy
    /// the ImGearXPSDocument instance.
    /// </summary>
    /// <param name="disposing">
    /// A <see cref="System.Boolean" />.
    /// </param>
    protected override void Dispose(bool disposing)
    {
        // Resources are released only on the first call and only when disposing. The document is
        // unregistered before it is closed. base.Dispose runs in the finally block even if closing
        // throws.
        try
        {
            if (!Disposed)
            {
                if (disposing)
                {
                    if (m_xpsDocument != null)
                    {
                        RemoveFromPackageStore(m_xpsDocument);
                        m_xpsDocument.Close();
                        m_xpsDocument = null;
                    }
                }
            }
        }
        finally
        {
            base.Dispose(disposing);
        }
    }

    /// <summary>
    /// Prints the document on the specified printer with the specified options and page ranges.
    /// </summary>
    /// <param name="printOptions">
    /// A <see cref="ImageGear.WPF.XPS.ImGearXPSPrintOptions" /> object that represents the printed options and page ranges.
    /// </param>
    public void Print(ImGearXPSPrintOptions printOptions)
    {
        // Converts the 1-based range to 0-based and clamps it. With 5 pages, PageFrom 3 and PageTo
        // 0 give pageTo -1, clamped to 4, so pages 3 to 5 print. PageFrom 9 and PageTo 2 give
        // pageFrom 8, lowered to pageTo 1, so only page 2 prints. An empty document ends with
        // pageFrom 0 and pageTo -1, so nothing is written.
        int pageFrom = printOptions.PageRange.PageFrom - 1;
        int pageTo = printOptions.PageRange.PageTo - 1;

        if (pageTo < 0 || pageTo >= m_Pages.Count)
        {
            pageTo = m_Pages.Count - 1;
        }


        if (pageFrom > pageTo)
        {
            pageFrom = pageTo;
        }


        if (pageFrom < 0)
        {
            pageFrom = 0;
        }

        try
        {
            XpsDocumentWriter xpsd = PrintQueue.CreateXpsDocumentWriter(printOptions.PrintQueue);

            int copies = 1;
            // CopyCount is nullable, and copies defaults to 1 when it is not set.
            if (printOptions.PrintTicket.CopyCount != null)
            {
                copies = (int)printOptions.PrintTicket.CopyCount;
            }

            // A PrintingCanceledException thrown while writing is absorbed by the catch below. Any
            // other exception propagates.
            PrintXps(xpsd, pageFrom, pageTo, copies, printOptions.PrintTicket.Collation == System.Printing.Collation.Collated);
        }
        catch (System.Printing.PrintingCanceledException)
        {
            // Absorb the exception for pressing 'Cancel' button on print dialog.
        }
    }

    /// <summary>
    /// This property gets a pages array of the entire xps document
    /// including its embedded pages.
    /// </summary>
    public override ImGearDocumentPageArray Pages
    {
        get
        {
            return m_Pages;
        }
    }

    internal static ImGearXPSDocument Create()
    {
        return new ImGearXPSDocument();
    }

    /// <summary>
    /// Passes the range and copy count on to PrintBase, which writes every copy of a page before
    /// moving on to the next page.
    /// </summary>
    internal void PrintXps(XpsDocumentWriter xpsd, int pageFrom, int pageTo, int copies, bool collated)
    {
        PrintBase(xpsd, pageFrom, pageTo, copies);
    }

    /// <summary>
    /// Writes all pages in one collator batch. Pages 0 to 1 with 2 copies are written as P0, P0,
    /// P1, P1. Every page in the range must be an ImGearXPSPage, which HB enforces when pages are
    /// inserted.
    /// </summary>
    internal void PrintBase(XpsDocumentWriter xpsd, int pageFrom, int pageTo, int copies)
    {
        SerializerWriterCollator collator = xpsd.CreateVisualsCollator();
        collator.BeginBatchWrite();

        for (int i = pageFrom; i <= pageTo; i++)
        {
            ImGearXPSPage image = (ImGearXPSPage)m_Pages[i];
            for (int c = 0; c < copies; c++)
            {
                ContainerVisual containerVisual = new ContainerVisual();


                // The stored size is applied to the FixedPage before it is written.
                FixedPage fixedPage = (FixedPage)image.m_FixedPage.Visual;
                fixedPage.Width = image.m_FixedPage.Size.Width;
                fixedPage.Height = image.m_FixedPage.Size.Height;

                // A WPF visual can have only one parent. A fresh container is used for each copy,
                // and it is emptied in the finally block so the same FixedPage can be added again
                // for the next copy.
                int q = containerVisual.Children.Add(fixedPage);

                try
                {
                    collator.Write(containerVisual);
                }
                finally
                {
                    containerVisual.Children.Clear();
                }
            }
        }
        collator.EndBatchWrite();
    }

    /// <summary>
    /// Creates a new package on stream.FB with FileMode.Create and writes every page through
    /// PrintBase. It then stores metadata, closes the document and closes the package. With no
    /// pages, PrintBase gets the range 0 to -1 and writes nothing.
    /// </summary>
    internal void Save(VDB stream)
    {
        Package xpsPackage = null;

        xpsPackage = Package.Open(stream.FB, FileMode.Create);
        XpsDocument xpsDocument = null;
        xpsDocument = new XpsDocument(xpsPackage);

        // When using Xps Document API's, a writer must be obtained to
        // actually write the xps document out.
        XpsDocumentWriter xpsWriter = XpsDocument.CreateXpsDocumentWriter(xpsDocument);
        // Now the document is finally ready to be written.
        PrintBase(xpsWriter, 0, m_Pages.Count - 1, 1);

        // Uses the document metadata if it has a child tree. Otherwise it uses the first page's
        // metadata when that has one. If neither has a tree, no metadata is saved.
        ImGearMetadataHead md = Metadata;
        if (md == null || md.Child == null)
        {
            if (m_Pages.Count > 0)
            {
                if (m_Pages[0].Metadata != null && m_Pages[0].Metadata.Child != null)
                {
                    md = m_Pages[0].Metadata;
                }
            }
        }
        if (md != null && md.Child != null)
        {
            SaveMetadata(md, xpsDocument);
        }
        xpsDocument.Close();
        xpsPackage.Close();
    }

    /// <summary>
    /// This function is called when a page is inserted and requires
    /// the page to be an ImGearXPSPage.
    /// </summary>
    /// <param name="image">
    /// A <see cref="ImageGear.Core.ImGearPage" />.
    /// </param>
    internal override void HB(ImGearPage image)
    {
        // The base checks run first. Then any page that is not an ImGearXPSPage is rejected with
        // InvalidArgument.
        base.HB(image);
        if (!(image is ImGearXPSPage))
        {
            ImGearException.ThrowError(ImGearErrorCodes.InvalidArgument,
            "The inserted page must be derived from Xps ImGearPage class");
        }
    }

    /// <summary>
    /// This function inserts a image to the existing
    /// xps document at a given position. To append image
    /// just pass index as -1 in case of insertion at
    /// end position.
    /// </summary>
    /// <param name="index">
    /// A <see cref="System.Int32" />.
    /// </param>
    /// <param name="page">
    /// A <see cref="ImageGear.Core.ImGearPage" />.
    /// </param>
    /// <param name="width">
    /// A <see cref="System.Int32" />.
    /// </param>
    /// <param name="height">
    /// A <see cref="System.Int32" />.
    /// </param>
    public int InsertPage(int index, ImGearPage page,
    int width, int height)
    {
        // When the document already has a first page, its DIB size replaces the width and height
        // arguments, so converted pages take the first page's size.
        if (Pages.Count > 0)
        {
            if (Pages[0] != null)
            {
                width = Pages[0].DIB.Width;
                height = Pages[0].DIB.Height;
            }
        }


        ImGearXPSPage newImGearImage = null;
        // An ImGearXPSPage is used as it is. Any other page is drawn onto a new FixedPage. A null
        // page gives a blank FixedPage of the given size.
        if (page is ImGearXPSPage)
        {
            newImGearImage = (ImGearXPSPage)page;
        }
        else
        {
            BitmapSource bs = null;
            if (page != null)
            {
                ImGearRasterPage rimage = null;

                if (page is ImGearRasterPage)
                {
                    rimage = (ImGearRasterPage)page;
                }
                else
                {
                    // A page that is neither an XPS page nor a raster page is cast to
                    // ImGearVectorPage. The cast throws if the page is not one.
                    rimage = ((ImGearVectorPage)page).Rasterize();
                }

                global::A.WmpFormat.WmpBitmapSourceConverter w2W = new global::A.WmpFormat.WmpBitmapSourceConverter();
                bs = w2W.BitmapSourceFromImGearPage(rimage);
            }

            FixedPage newWpfImage = FixedPageFromImGearPage(bs, width, height);
            newImGearImage = new ImGearXPSPage(newWpfImage, new Size(newWpfImage.Width, newWpfImage.Height));
        }

        if (newImGearImage != null)
        {
            // A page that already belongs to a document is cloned, so the two documents do not
            // share one page object.
            if (newImGearImage.Document != null)
            {
                newImGearImage = (ImGearXPSPage)newImGearImage.Clone();
            }
            int newPosition = index;
            // A negative index, or one at or past the end, appends the page. With 3 pages and
            // index 5, Add places it at 3 and 3 is returned.
            if (index >= Pages.Count || Pages.Count <= 0 || index < 0)
            {
                newPosition = Pages.Add(newImGearImage);
            }
            else
            {
                Pages.Insert(newPosition, newImGearImage);
            }

            return newPosition;
        }

        return -1;
    }

    /// <summary>
    /// Places the bitmap on a page of width by height units, using an ImageBrush as both the page
    /// background and the fill of a child rectangle. Layout is run by hand before returning. For
    /// example, a 1000×500 pixel bitmap on an 800×800 page is scaled uniformly by 0.8 to 800×400,
    /// centered by the brush's default alignment.
    /// </summary>
    internal static FixedPage FixedPageFromImGearPage(BitmapSource bs, int width, int height)
    {
        // get size of page
        Size wpfImageSize = new Size();
        wpfImageSize.Width = width;
        wpfImageSize.Height = height;

        FixedPage fixedPage = new FixedPage();
        System.Windows.Shapes.Rectangle imageRctangle = null;

        // create page from image
        if (bs != null)
        {
            ImageBrush ib = new ImageBrush(bs);
            fixedPage.Background = ib;
            imageRctangle = new System.Windows.Shapes.Rectangle();
            // Absolute units make the Viewbox cover the whole bitmap in pixels and the Viewport
            // the whole page in page units. Stretch.Uniform keeps the aspect ratio inside that
            // viewport.
            ib.ViewboxUnits = BrushMappingMode.Absolute;
            ib.ViewportUnits = BrushMappingMode.Absolute;
            ib.Stretch = Stretch.Uniform;
            ib.Viewbox = new Rect(0, 0, bs.PixelWidth, bs.PixelHeight);
            ib.Viewport = new Rect(0, 0, wpfImageSize.Width, wpfImageSize.Height);

            imageRctangle.Fill = ib;
        }
        fixedPage.Width = wpfImageSize.Width;
        fixedPage.Height = wpfImageSize.Height;

        // size the element according to its content
        if (imageRctangle != null)
        {
            fixedPage.Children.Add(imageRctangle);
            imageRctangle.Measure(new System.Windows.Size(bs.PixelWidth, bs.PixelHeight));
            // The rectangle is measured with the pixel size but arranged with bs.Width and
            // bs.Height, which are in device-independent units.
            imageRctangle.Arrange(new Rect(0, 0, bs.Width, bs.Height));
        }
        // size the page according to the content
        fixedPage.Measure(wpfImageSize);
        // The page is never shown on screen, so Measure, Arrange and UpdateLayout are called here
        // to lay it out before it is written.
        fixedPage.Arrange(new Rect(wpfImageSize));


        fixedPage.UpdateLayout();
        if (imageRctangle != null)
        {
            imageRctangle.UpdateLayout();
        }

        return fixedPage;
    }
}
}
namespace A
{
using System;
using ImageGear.Core;
using ImageGear.Formats;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Xps;
using System.Windows.Media.Imaging;
using ImageGear.WPF.XPS;
using System.Collections.Generic;
using System.IO;
using System.Globalization;
using System.Windows.Xps.Packaging;
using System.IO.Packaging;
using System.Reflection;
using MY = App.Core.PageMode;

/// <summary>
/// Routes format operations to ImGearXPSDocument. Page counts, thumbnails, pages and documents are
/// read from stream.FB, and saving goes through ImGearXPSDocument.Save.
/// </summary>
internal class XpsFormat : HY
{
    public XpsFormat()
        : base()
    {
        InitializeFormatInfo();
        AddControlParameters();
    }

    private void AddControlParameters()
    {
        // Adds two control parameters, each defaulting to 96. XpsFormatParameters.FromParameters
        // reads them back under the same names as HorizontalDpi and VerticalDpi.
        this.G.B(new ImGearControlParameter(KLE.B(1688), 96));
        this.G.B(new ImGearControlParameter(KLE.B(1711), 96));
    }

    /// <summary>
    /// Builds the typed parameters from the control parameters in G.
    /// </summary>
    public override BY PP()
    {
        return XpsFormatParameters.FromParameters(this.G);
    }

    ~XpsFormat()
    {
    }

    public static IImGearFormat CreateFormat()
    {
        return (new XpsFormat() as IImGearFormat);
    }

    private void InitializeFormatInfo()
    {
        this.A = ImGearFormats.XPS;
        this.B = KLE.B(1734);
        this.C = KLE.B(1741);
        this.D = KLE.B(1788);
    }

    #region Implementation of GDG XPS specific methods

    /// <summary>
    /// Returns true only when the first two values from LB are 'P' and 'K', the signature that
    /// every ZIP archive, and so every XPS package, begins with. OB is called with 0 and RDB.Begin
    /// before the method returns on every path.
    /// </summary>
    public override bool JP(VDB stream)
    {
        bool ret = true;
        byte C1 = stream.LB();
        byte C2 = stream.LB();

        if (C1 == 'P')
        {
            if (C2 == 'K')
            {
                stream.OB(0, RDB.Begin);
                try
                {
                    ret = true;
                }
                catch
                {
                    ret = false;
                }
            } // if
            else
            {
                ret = false;
            } // else
        } // if
        else
        {
            ret = false;
        } // else
        stream.OB(0, RDB.Begin);
        return ret;
    }

    /// <summary>
    /// Counts pages with GetPageCount on stream.FB.
    /// </summary>
    public override int WO(VDB stream, BY parameters)
    {
        return ImGearXPSDocument.GetPageCount(stream.FB);
    }

    /// <summary>
    /// Returns the embedded XPS thumbnail for pageNumber, or null when LoadThumbnail finds none.
    /// </summary>
    public override ImGearRasterPage LP(VDB stream, int pageNumber, MY options, BY parameters)
    {
        return ImGearXPSDocument.LoadThumbnail(stream.FB, pageNumber);
    }

    /// <summary>
    /// Loads a one-page document starting at pageNumber and returns its first page. The document is
    /// disposed in the finally block, which also runs after a successful return.
    /// </summary>
    public override ImGearPage KP(VDB stream, int pageNumber, MY options, BY parameters)
    {
        ImGearXPSDocument result = (ImGearXPSDocument)MP(stream, pageNumber, 1, options, parameters);
        try
        {
            return (ImGearXPSPage)result.Pages[0];
        }
        finally
        {
            if (result != null)
            {
                ((IDisposable)result).Dispose();
            }
        }
    }

    /// <summary>
    /// Puts the single page into a new XPS document, converted at the page's own DIB size, and
    /// saves that document through OP.
    /// </summary>
    public override void NP(
    ImGearPage page,
    VDB stream,
    int pageIndex,
    ImGearCompressions compression,
    ImGearSavingModes savingMode,
    ImGearSaveOptions saveOptions,
    BY parameters)
    {
        ImGearXPSDocument doc = new ImGearXPSDocument();
        doc.InsertPage(0, page, page.DIB.Width, page.DIB.Height);
        OP(doc, stream, pageIndex, compression, savingMode, saveOptions, parameters);
    }

    public override ImGearDocument MP(
    VDB stream,
    int firstPage,
    int pageCount,
    MY options,
    BY parameters)
    {
        // A pageCount of -1 loads every page from firstPage to the end.
        return new ImGearXPSDocument(stream.FB, firstPage, pageCount);
    }

    /// <summary>
    /// Returns true for an XPS page only with no compression, and for any other non-null page that
    /// is not a vector page. Vector pages and null return false.
    /// </summary>
    public override bool CP(ImGearPage page, ImGearCompressions compression, ImGearSaveOptions saveOptions)
    {
        bool result = false;
        try
        {
            if (page is ImGearXPSPage)
            {
                if (compression == ImGearCompressions.None)
                    result = true;
            }
            else if (!(page is ImGearVectorPage))
            {
                if (page != null)
                {
                    result = true;
                }
            }
        }
        catch (Exception)
        {
        }

        return result;
    }

    public override void OP(
    ImGearDocument document,
    VDB stream,
    int pageIndex,
    ImGearCompressions compression,
    ImGearSavingModes savingMode,
    ImGearSaveOptions saveOptions,
    BY parameters)
    {
        if (compression == ImGearCompressions.None)
        {
            compression = ImGearCompressions.PackBits;
        }

        XpsFormatParameters formatParameters = (XpsFormatParameters)parameters;
        ImGearXPSDocument sadoc = null;
        // Adds to the existing document when the mode is not Overwrite and JP finds the ZIP
        // signature. Otherwise saving starts from an empty document. The JP call also invokes OB
        // on the stream.
        if (savingMode != ImGearSavingModes.Overwrite && this.JP(stream))
        {
            sadoc = new ImGearXPSDocument(stream.FB);
        }
        else
        {
            sadoc = ImGearXPSDocument.Create();
        }

        ImGearXPSDocument xpsDocument = null;
        if (document is ImGearXPSDocument)
        {
            xpsDocument = (ImGearXPSDocument)document;
        }
        else if (document != null)
        {
            xpsDocument = ImGearXPSDocument.Create();

            // Inserts at index 0 from the last page backwards, so the original order is kept.
            // Pages A, B, C go in as C, then B before it, then A, giving A, B, C.
            for (int i = document.Pages.Count; i > 0; i--)
            {
                xpsDocument.InsertPage(0, document.Pages[i - 1], document.Pages[i - 1].DIB.Width, document.Pages[i - 1].DIB.Height);
            }
        }
        else
        {
            xpsDocument = ImGearXPSDocument.Create();
        }

        int pagesToSave = xpsDocument.Pages.Count;
        switch (savingMode)
        {
            case ImGearSavingModes.Overwrite:
                sadoc = xpsDocument;
                break;
            // Appends the new pages after the existing ones.
            case ImGearSavingModes.Append:
                for (int jj = 0; jj < xpsDocument.Pages.Count; jj++)
                {
                    sadoc.Pages.Add(xpsDocument.Pages[jj]);
                }
                break;
            // Inserts the new pages one after another, starting at pageIndex.
            case ImGearSavingModes.Insert:
                for (int jj = 0; jj < xpsDocument.Pages.Count; jj++)
                {
                    sadoc.Pages.Insert(pageIndex + jj, xpsDocument.Pages[jj]);
                }
                break;
            // Overwrites pages from pageIndex onward and appends any that run past the end. With 3
            // existing pages, pageIndex 2 and 2 new pages, index 2 is replaced and a new index 3
            // is added.
            case ImGearSavingModes.Replace:
                for (int jj = 0; jj < xpsDocument.Pages.Count; jj++)
                {
                    if (pageIndex + jj >= sadoc.Pages.Count)
                    {
                        sadoc.Pages.Add(xpsDocument.Pages[jj]);
                    }
                    else
                    {
                        sadoc.Pages[pageIndex + jj] = xpsDocument.Pages[jj];
                    }
                }
                break;
        }
        // Save opens the package on stream.FB with FileMode.Create, after OB is called with 0 and
        // RDB.Begin.
        stream.OB(0, RDB.Begin);
        sadoc.Save(stream);
    }

    #endregion

    #region Private classes

    internal class XpsFormatParameters : BY
    {
        public int HorizontalDpi;
        public int VerticalDpi;

        public XpsFormatParameters()
        {
        }

        /// <summary>
        /// Both named parameters must exist and hold int values, or the lookup or the casts fail.
        /// </summary>
        internal static XpsFormatParameters FromParameters(ImGearFormatParameters parameters)
        {
            XpsFormatParameters ret = new XpsFormatParameters();
            ret.HorizontalDpi = (int)parameters.GetByName(KLE.B(1688)).Value;
            ret.VerticalDpi = (int)parameters.GetByName(KLE.B(1711)).Value;
            return ret;
        }

    }

    #endregion

}

}
namespace A
{
using System;
using System.Windows;

using System.Reflection;
using System.Collections;

using System.Collections.Generic;
using System.Windows.Xps.Packaging;
using ImageGear.Core;
using System.IO.Packaging;
using ImageGear.Formats;


#region Metadata class

internal class XpsMetadataMap : MetadataConverter
{

    public XpsMetadataMap()
        : base()
    {
    }

    /// <summary>
    /// Adds one leaf for every Dublin definition, reading the PackageProperties property whose name
    /// equals QualifiedName by reflection.
    /// </summary>
    public void Load(PackageProperties pp, ImGearMetadataTree md)
    {
        Type packageProperties = typeof(PackageProperties);


        foreach (MetadataDefinition me in this.Definitions)
        {
            if (me.ImageGearFormat == ImGearMetadataFormats.Dublin)
            {
                object metaValue = null;

                PropertyInfo propertyInfo = packageProperties.GetProperty(me.QualifiedName);
                if (propertyInfo != null)
                    metaValue = propertyInfo.GetValue(pp, null);

                // A missing property or a null value becomes an empty string, so every Dublin
                // definition still produces a leaf. Save skips these empty strings again.
                if (metaValue == null)
                    metaValue = "";

                ImGearNativeDataTypes ndt = GetNativeType(metaValue);

                int indexer = md.Children.Add(new ImGearMetadataLeaf(me.ImageGearFormat, me.TagType, metaValue, ndt, me.IsBlob));
            }
        }
    }

    /// <summary>
    /// Writes Dublin leaves back to the properties named by their definitions. Each child must be
    /// an ImGearMetadataLeaf, because of the cast. The enumerator is disposed in the finally block,
    /// as a foreach loop would do.
    /// </summary>
    public void Save(ImGearMetadataTree md, PackageProperties pp)
    {
        Type packageProperties = typeof(PackageProperties);

        IEnumerator enumer = md.Children.GetEnumerator();
        try
        {
            while (enumer.MoveNext())
            {
                ImGearMetadataLeaf metaLeaf = (ImGearMetadataLeaf)enumer.Current;
                if (metaLeaf.Format == ImGearMetadataFormats.Dublin)
                {
                    MetadataDefinition me = FindDefinition("", metaLeaf.Format, metaLeaf.Tag);
                    if (me != null)
                    {
                        object v = metaLeaf.Data;
                        // Empty-string values are skipped, so the blanks that Load creates for
                        // missing values do not overwrite anything.
                        if ((!(v is String)) || (!(((String)v) == "")))
                        {
                            PropertyInfo propertyInfo = packageProperties.GetProperty(me.QualifiedName);
                            if (propertyInfo != null)
                            {
                                // The leaf's data must match the property's type, or SetValue
                                // throws.
                                propertyInfo.SetValue(pp, v, null);
                            }
                        }
                    }
                }
            }
        }
        finally
        {
            IDisposable d = enumer as IDisposable;
            if (d != null)
            {
                d.Dispose();
            }
        }
    }
}
#endregion
}
