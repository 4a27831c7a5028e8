using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Text;
using ImGErr = ImageGear.Core.ImGearErrorCodes;
using ImGException = ImageGear.Core.ImGearException;
using ImGWarn = ImageGear.Core.ImGearWarning;
using ImageGear.Core;
using ImageGear.Formats;

namespace A
{
  internal static class OYB
  {
    internal const string A = "Drarivan ImageGearPro - Morgan";
    /// <summary>
    /// Every native import in this class binds to this library by file name, except ZeroMemory.
    /// </summary>
    private const string PictureLibrary = "igpict1.dll";

    /// <summary>
    /// Fixed error codes cast from integers. UnsupportedDepthError is raised for depths WriteRows
    /// rejects, HeaderReadError and PixelReadError for failed native reads, WriteError for failed
    /// encodes, and InvalidDataError for oversized chunks and unexpected channel layouts.
    /// </summary>
    private const ImGErr UnsupportedDepthError = (ImGErr) 9;
    private const ImGErr HeaderReadError = (ImGErr) 10;
    private const ImGErr PixelReadError = (ImGErr) 18;
    private const ImGErr WriteError = (ImGErr) 21;
    private const ImGErr InvalidDataError = (ImGErr) 35;

    [DllImport(OYB.PictureLibrary, EntryPoint = "ReadPngHeader")]
    private static extern OYB.TXB ReadPngHeader([In] ref OYB.BYB io, out OYB.VXB info, IntPtr chunks, [In, Out] OYB.WXB[] palette, out OYB.KXB header);
    [DllImport(OYB.PictureLibrary, EntryPoint = "ReadPngPixels")]
    private static extern OYB.TXB ReadPngPixels([In] ref OYB.BYB io, [In] ref OYB.DYB pixels, [In] ref OYB.KXB header);
    [DllImport(OYB.PictureLibrary, EntryPoint = "TerminatePng")]
    internal static extern void K([In] ref OYB.KXB header);
    /// <summary>
    /// This import and the next bind the same WritePng entry point. This one marshals a WXB array;
    /// the next takes a raw pointer, which G uses to send IntPtr.Zero when there is no palette.
    /// </summary>
    [DllImport(OYB.PictureLibrary, EntryPoint = "WritePng")]
    private static extern OYB.TXB WritePng(ref OYB.BYB io, ref OYB.VXB info, ref OYB.LXB options, IntPtr chunks, OYB.WXB[] palette, MulticastDelegate callback, IntPtr callbackData);
    [DllImport(OYB.PictureLibrary, EntryPoint = "WritePng")]
    private static extern OYB.TXB WritePngWithoutPalette(ref OYB.BYB io, ref OYB.VXB info, ref OYB.LXB options, IntPtr chunks, IntPtr palette, MulticastDelegate callback, IntPtr callbackData);
    [DllImport(OYB.PictureLibrary, EntryPoint = "ReadJpgHeader")]
    private static extern OYB.TXB ReadJpgHeader([In] ref OYB.BYB io, [In, Out] IntPtr chunks, [In, Out] ref OYB.RXB header);
    [DllImport(OYB.PictureLibrary, EntryPoint = "TerminateJpg")]
    internal static extern void M([In] ref OYB.RXB header);
    [DllImport(OYB.PictureLibrary, EntryPoint = "ReadJpgPixels")]
    private static extern OYB.TXB ReadJpgPixels([In] ref OYB.BYB io, [In] ref OYB.DYB pixels, [In] ref OYB.RXB header);
    [DllImport(OYB.PictureLibrary, EntryPoint = "WriteJpg")]
    private static extern OYB.TXB WriteJpg([In] ref OYB.BYB io, [In] ref OYB.DYB pixels, IntPtr chunks, [In] ref OYB.SXB options);
    [DllImport(OYB.PictureLibrary, EntryPoint = "PicListAlloc")]
    private static extern IntPtr PicListAlloc(int size);
    [DllImport(OYB.PictureLibrary, EntryPoint = "PicListFree")]
    private static extern void PicListFree(IntPtr list);
    [DllImport(OYB.PictureLibrary, EntryPoint = "PicListInsert")]
    private static extern IntPtr PicListInsert(IntPtr list, IntPtr before, byte type, uint length, IntPtr data);
    [DllImport(OYB.PictureLibrary, EntryPoint = "PicListAdd")]
    private static extern IntPtr PicListAdd(IntPtr list, byte type, uint length, IntPtr data);
    [DllImport(OYB.PictureLibrary, EntryPoint = "PicListDelete")]
    private static extern bool PicListDelete(IntPtr list, IntPtr item);
    [DllImport(OYB.PictureLibrary, EntryPoint = "PicListFirst")]
    private static extern IntPtr PicListFirst(IntPtr list);
    [DllImport(OYB.PictureLibrary, EntryPoint = "PicListNext")]
    private static extern IntPtr PicListNext(IntPtr list, IntPtr item);
    [DllImport(OYB.PictureLibrary, EntryPoint = "PicListFind")]
    private static extern IntPtr PicListFind(IntPtr list, byte type);
    [DllImport(OYB.PictureLibrary, EntryPoint = "PicListFindNext")]
    private static extern IntPtr PicListFindNext(IntPtr list, IntPtr item);
    [DllImport(OYB.PictureLibrary, EntryPoint = "PicListAddText")]
    private static extern IntPtr PicListAddText(IntPtr list, byte[] keyword, uint length, byte[] text);
    /// <summary>
    /// Windows kernel routine; the NYB constructor uses it to clear the block its list starts with.
    /// </summary>
    [DllImport("kernel32.dll", EntryPoint = "RtlZeroMemory")]
    private static extern void ZeroMemory(IntPtr destination, int length);

    /// <summary>
    /// A single tracer built once, when the class is initialized, from two GFC.B lookups and shared
    /// by every call to D.
    /// </summary>
    private static TBB tracer = new TBB(GFC.B(6566), GFC.B(6589));

    /// <summary>
    /// Hands message to the shared tracer's E method.
    /// </summary>
    internal static void D(string message)
    {
      OYB.tracer.E(message);
    }

    /// <summary>
    /// Reads the PNG header through a stream-backed BYB. The palette array is marshalled in and
    /// out, so the native side fills the caller's array, and header is written out for F to use
    /// later. Any result other than TXB.A (0) throws HeaderReadError with GFC.B(6478) followed by
    /// the TXB member name, so a returned VXB always comes from a successful call.
    /// </summary>
    internal static OYB.VXB E(VDB stream, OYB.WXB[] palette, OYB.NYB chunks, out OYB.KXB header)
    {
      OYB.BYB io = new OYB.BYB(stream);
      OYB.VXB info;
      OYB.TXB result = OYB.ReadPngHeader(ref io, out info, chunks.C, palette, out header);
      if (result != OYB.TXB.A)
      {
        ImGException.ThrowError(OYB.HeaderReadError, GFC.B(6478) + result);
      }
      return info;
    }

    internal static void F(VDB stream, ImGearDIB dib, ref OYB.KXB header)
    {
      OYB.BYB io = new OYB.BYB(stream);
      // header.B sizes the DYB scratch buffer, and the stride is each row rounded up to 32 bits.
      // For example, width 10 at 1 bit gives (10+31 & -32)/8 = 4 bytes, and width 100 at 24 bits
      // gives 300.
      OYB.DYB pixels = new OYB.DYB(dib, header.B, (dib.Width * dib.BitDepth + 31 & -32) / 8, null);
      OYB.TXB result = OYB.ReadPngPixels(ref io, ref pixels, ref header);
      // TXB.A and TXB.RB (1013) both return normally; RB also calls ImGWarn.D with PixelReadError.
      // Every other code throws PixelReadError.
      switch (result)
      {
        case OYB.TXB.A:
        case OYB.TXB.RB:
          if (result != OYB.TXB.RB)
            break;
          ImGWarn.D(OYB.PixelReadError, GFC.B(6503));
          break;
        default:
          ImGException.ThrowError(OYB.PixelReadError, GFC.B(6478) + result);
          break;
      }
    }

    /// <summary>
    /// Encodes a PNG from info and options over a stream-backed BYB; callback and callbackData are
    /// handed to the native writer unchanged.
    /// </summary>
    internal static void G(VDB stream, ref OYB.VXB info, ref OYB.LXB options, OYB.NYB chunks, OYB.WXB[] palette, MulticastDelegate callback, IntPtr callbackData)
    {
      OYB.BYB io = new OYB.BYB(stream);
      OYB.TXB result;
      // With a palette the array overload is used; without one the pointer overload sends
      // IntPtr.Zero in place of the table.
      if (palette != null)
      {
        result = OYB.WritePng(ref io, ref info, ref options, chunks.C, palette, callback, callbackData);
      }
      else
      {
        result = OYB.WritePngWithoutPalette(ref io, ref info, ref options, chunks.C, IntPtr.Zero, callback, callbackData);
      }
      if (result != OYB.TXB.A)
      {
        ImGException.ThrowError(OYB.WriteError, GFC.B(6478) + result);
      }
    }

    /// <summary>
    /// Encodes a JPEG. This is the only method here that gives DYB a rasterSource, which ReadRows
    /// uses to fetch DIB rows. It passes a buffer size of 0, so ReadRows allocates its scratch
    /// buffer on first use.
    /// </summary>
    internal static void H(VDB stream, ImGearDIB dib, XY rasterSource, OYB.NYB chunks, ref OYB.SXB options)
    {
      OYB.BYB io = new OYB.BYB(stream);
      // Depths 9 through 15 are widened to 16 for the stride; all other depths pass through. For
      // example, 12 becomes 16 and 24 stays 24.
      int bitDepth = options.C > 8 && options.C < 16 ? 16 : options.C;
      // The precedence is ((A*depth + 31) >> 3) & -4, which rounds up to whole 4-byte units. For
      // example, A=10 at 24 bits gives 271 >> 3 = 33, then 33 & -4 = 32 bytes.
      int stride = options.A * bitDepth + 31 >> 3 & -4;
      OYB.DYB pixels = new OYB.DYB(dib, 0, stride, rasterSource);
      OYB.TXB result = OYB.WriteJpg(ref io, ref pixels, chunks.C, ref options);
      if (result == OYB.TXB.A)
        return;
      ImGException.ThrowError(OYB.WriteError, GFC.B(6478) + result);
    }

    /// <summary>
    /// Fills header in place from the stream and the chunk list. Any result other than TXB.A throws
    /// HeaderReadError, so J only ever sees a header that was read successfully.
    /// </summary>
    internal static void I(VDB stream, OYB.NYB chunks, ref OYB.RXB header)
    {
      OYB.BYB io = new OYB.BYB(stream);
      OYB.TXB result = OYB.ReadJpgHeader(ref io, chunks.C, ref header);
      if (result == OYB.TXB.A)
        return;
      ImGException.ThrowError(OYB.HeaderReadError, GFC.B(6478) + result);
    }

    internal static void J(VDB stream, ImGearDIB dib, ref OYB.RXB header)
    {
      OYB.BYB io = new OYB.BYB(stream);
      // Depths 9 through 16 are treated as 16 for the stride. For example, width 100 at 12 bits
      // gives (1600+31 & -32)/8 = 200 bytes.
      int bitDepth = dib.BitDepth <= 8 || dib.BitDepth > 16 ? dib.BitDepth : 16;
      int stride = (dib.Width * bitDepth + 31 & -32) / 8;
      OYB.DYB pixels = new OYB.DYB(dib, header.I, stride, null);
      OYB.TXB result = OYB.ReadJpgPixels(ref io, ref pixels, ref header);
      // TXB.A returns quietly, TXB.RB calls ImGWarn.D with PixelReadError, and every other result
      // throws PixelReadError.
      switch (result)
      {
        case OYB.TXB.A:
          break;
        case OYB.TXB.RB:
          ImGWarn.D(OYB.PixelReadError, GFC.B(6503));
          break;
        default:
          ImGException.ThrowError(OYB.PixelReadError, GFC.B(6478) + result);
          break;
      }
    }

    /// <summary>
    /// Plain holder of four ints, an int array, a color space, an RGB palette, a resolution and a
    /// transparency setting. All fields are public and none is checked.
    /// </summary>
    internal class IXB
    {
      public int A;
      public int B;
      public ImGearColorSpace C;
      public int D;
      public int[] E;
      public ImGearRGBQuad[] F;
      public ImGearResolution G;
      public ImGearTransparency H;

      public IXB()
      {
      }
    }

    /// <summary>
    /// Four-byte palette entry marshalled to and from the native palette array. E shows the byte
    /// order: A is blue, B green, C red and D the reserved byte.
    /// </summary>
    internal struct WXB
    {
      public byte A;
      public byte B;
      public byte C;
      public byte D;

      public void E(ref ImGearRGBQuad quad)
      {
        quad.Red = this.C;
        quad.Green = this.B;
        quad.Blue = this.A;
        quad.Reserved = this.D;
      }

      /// <summary>
      /// Adds the four bytes, giving a value from 0 to 1020; for example, (10, 20, 30, 0) hashes to
      /// 60.
      /// </summary>
      public override int GetHashCode()
      {
        return this.A.GetHashCode() + this.B.GetHashCode() + this.C.GetHashCode() + this.D.GetHashCode();
      }
    }

    /// <summary>
    /// Stream adapter passed by reference to native code. Its three function pointers lead to Read,
    /// Write and Seek, and each callback receives the struct back as pThis to reach the wrapped
    /// VDB.
    /// </summary>
    private struct BYB
    {
      [MarshalAs(UnmanagedType.FunctionPtr)]
      private OYB.YXB readProc;
      [MarshalAs(UnmanagedType.FunctionPtr)]
      private OYB.YXB writeProc;
      [MarshalAs(UnmanagedType.FunctionPtr)]
      private OYB.ZXB seekProc;
      private VDB stream;

      public BYB(VDB reader)
      {
        this.readProc = new OYB.YXB(OYB.BYB.Read);
        this.writeProc = new OYB.YXB(OYB.BYB.Write);
        this.seekProc = new OYB.ZXB(OYB.BYB.Seek);
        this.stream = reader;
      }

      /// <summary>
      /// Copies no more than stream.JB minus stream.GB bytes. For example, a request for 4096 with
      /// a difference of 100 copies 100 and returns 100. Any exception is caught and 0 is returned
      /// instead of propagating.
      /// </summary>
      private static int Read(ref OYB.BYB pThis, IntPtr pBuffer, int size)
      {
        int count = 0;
        try
        {
          VDB stream = pThis.stream;
          size = (int) Math.Min((long) size, stream.JB - stream.GB);
          Marshal.Copy(stream.LC(size), 0, pBuffer, size);
          count = size;
        }
        catch (Exception)
        {
        }
        return count;
      }

      /// <summary>
      /// Copies exactly size bytes from the native buffer into a new managed array and passes it to
      /// stream.IB. It returns size on success and 0 if anything throws.
      /// </summary>
      private static int Write(ref OYB.BYB pThis, IntPtr pBuffer, int size)
      {
        int count = 0;
        try
        {
          byte[] destination = new byte[size];
          Marshal.Copy(pBuffer, destination, 0, size);
          pThis.stream.IB(destination);
          count = size;
        }
        catch (Exception)
        {
        }
        return count;
      }

      /// <summary>
      /// Passes offset and origin straight to stream.OB and returns its long result cast to int.
      /// </summary>
      private static int Seek(ref OYB.BYB pThis, int offset, RDB origin)
      {
        return (int) pThis.stream.OB((long) offset, origin);
      }
    }

    /// <summary>
    /// Row cursor between native pixel buffers and a DIB. row is the next DIB row, stride is the
    /// number of native bytes per row, and buffer is a scratch copy. Seek moves row in whole
    /// strides, ReadRows feeds DIB rows out through rasterSource, and WriteRows stores incoming
    /// native rows into the DIB.
    /// </summary>
    private struct DYB
    {
      [MarshalAs(UnmanagedType.FunctionPtr)]
      private OYB.DYB.CYB readProc;
      [MarshalAs(UnmanagedType.FunctionPtr)]
      private OYB.DYB.CYB writeProc;
      [MarshalAs(UnmanagedType.FunctionPtr)]
      private OYB.AYB seekProc;
      private ImGearDIB dib;
      private byte[] buffer;
      private int row;
      private int stride;
      private XY rasterSource;

      public DYB(ImGearDIB dibTransfer, int bufferSize, int chunkSize, XY dataOfRaster)
      {
        this.readProc = new OYB.DYB.CYB(OYB.DYB.ReadRows);
        this.writeProc = new OYB.DYB.CYB(OYB.DYB.WriteRows);
        this.seekProc = new OYB.AYB(OYB.DYB.Seek);
        this.dib = dibTransfer;
        this.rasterSource = dataOfRaster;
        this.row = 0;
        // A size of 0 leaves buffer null until ReadRows sizes it from a request.
        this.buffer = bufferSize == 0 ? (byte[]) null : new byte[bufferSize];
        this.stride = chunkSize;
      }

      /// <summary>
      /// Converts the byte offset to whole rows with integer division. For example, stride 300 and
      /// offset 900 give 3 rows, and with the third origin on a 100-row DIB, row becomes 100-3-1 =
      /// 96 and 28800 is returned. Origins not matched by a case leave row unchanged.
      /// </summary>
      private static int Seek(ref OYB.DYB pThis, int offset, RDB origin)
      {
        ImGearDIB dib = pThis.dib;
        int rows = offset / pThis.stride;
        switch (origin)
        {
          case RDB.A:
            pThis.row = rows;
            break;
          case RDB.B:
            pThis.row += rows;
            break;
          case RDB.C:
            pThis.row = dib.Height - rows - 1;
            break;
        }
        return pThis.row * pThis.stride;
      }

      /// <summary>
      /// Fills the native buffer with consecutive DIB rows starting at row and advances row past
      /// them.
      /// </summary>
      private static int ReadRows(ref OYB.DYB pThis, IntPtr pBuffer, int size)
      {
        ImGearDIB dib = pThis.dib;
        XY source = pThis.rasterSource;
        // When row is outside 0 to Height-1, nothing is copied and 0 is returned.
        if (pThis.row < 0 || pThis.row >= dib.Height)
          return 0;
        // The scratch buffer only grows, so it keeps the largest request seen so far.
        if (pThis.buffer == null || pThis.buffer.Length < size)
          pThis.buffer = new byte[size];
        // The row count is limited by both the request and the rows left. For example, size 1000
        // with stride 300 gives 3 rows, but at row 98 of 100 it gives 2, and the method returns
        // 600.
        int rows = size / pThis.stride;
        int destinationOffset = 0;
        if (rows > dib.Height - pThis.row)
          rows = dib.Height - pThis.row;
        int elementSize = 0;
        for (int index = 0; index < rows; ++index)
        {
          ImGearArrayRef raster = source.K(dib, pThis.row, source);
          // The element size is measured once from the first raster's array type. Offset times
          // that size turns an element offset into the byte offset that Buffer.BlockCopy needs; a
          // ushort raster gives 2.
          if (elementSize == 0)
            elementSize = Marshal.SizeOf(raster.Content.GetType().GetElementType());
          System.Buffer.BlockCopy(raster.Content, raster.Offset * elementSize, pThis.buffer, destinationOffset, pThis.stride);
          destinationOffset += pThis.stride;
          ++pThis.row;
        }
        Marshal.Copy(pThis.buffer, 0, pBuffer, size);
        return rows * pThis.stride;
      }

      /// <summary>
      /// Stores one native chunk into consecutive DIB rows, converting by channel count, bit depth
      /// and, for two or four channels, color space.
      /// </summary>
      private static int WriteRows(ref OYB.DYB pThis, IntPtr pBuffer, int size)
      {
        // A chunk larger than the scratch buffer sized from the header throws InvalidDataError
        // before anything is copied.
        if (size > pThis.buffer.Length)
          ImGException.ThrowError(OYB.InvalidDataError, GFC.B(33218));
        // Once row reaches Height, further chunks are dropped and 0 is returned.
        if (!(pThis.row < pThis.dib.Height))
          return 0;
        Marshal.Copy(pBuffer, pThis.buffer, 0, size);
        if (pThis.dib.ChannelCount == 1)
        {
          if (pThis.dib.BitDepth == 1)
          {
            // KBB targets receive each row as an int array from GDB.O, filled by GDB.R and stored
            // at bitonal.D[row]. Other 1-bit DIBs get the packed bytes copied into their raster as
            // they are.
            if (pThis.dib is KBB)
            {
              KBB bitonal = (KBB) pThis.dib;
              // Each pass consumes min(stride, buffer.Length) bytes and fills one DIB row. For
              // example, a 120-byte chunk with a 40-byte stride advances row by three.
              for (int sourceIndex = 0; sourceIndex < size; sourceIndex += Math.Min(pThis.stride, pThis.buffer.Length))
              {
                int[] bits = GDB.O(((ImGearDIB) bitonal).Width);
                GDB.R(pThis.buffer, sourceIndex, bits, ((ImGearDIB) bitonal).Width);
                bitonal.D[pThis.row++] = bits;
              }
            }
            else
            {
              for (int sourceIndex = 0; sourceIndex < size; sourceIndex += Math.Min(pThis.stride, pThis.buffer.Length))
              {
                ImGearArrayRef raster = pThis.dib.GetRaster(pThis.row++);
                Array.Copy(pThis.buffer, sourceIndex, raster.Content, 0, Math.Min(pThis.stride, pThis.buffer.Length));
              }
            }
          }
          else if (pThis.dib.BitDepth == 2)
            ImGException.ThrowError(OYB.UnsupportedDepthError, GFC.B(33281));
          else if (pThis.dib.BitDepth == 4)
          {
            for (int sourceIndex = 0; sourceIndex < size; sourceIndex += Math.Min(pThis.stride, pThis.buffer.Length))
            {
              ImGearArrayRef raster = pThis.dib.GetRaster(pThis.row++);
              byte[] content = (byte[]) raster.Content;
              // Each source byte becomes two entries, high nibble first, so 0xA7 yields 10 then 7.
              // The loop stops at the end of the raster content, which covers an odd width.
              for (int index = 0; index < Math.Min(pThis.stride, pThis.buffer.Length); ++index)
              {
                if (raster.Offset + index * 2 >= content.Length)
                  break;
                content[raster.Offset + index * 2] = (byte) (pThis.buffer[sourceIndex + index] >> 4);
                content[raster.Offset + index * 2 + 1] = (byte) (pThis.buffer[sourceIndex + index] & 15);
              }
            }
          }
          else if (pThis.dib.BitDepth == 8)
          {
            for (int sourceIndex = 0; sourceIndex < size; sourceIndex += Math.Min(pThis.stride, pThis.buffer.Length))
            {
              ImGearArrayRef raster = pThis.dib.GetRaster(pThis.row++);
              byte[] content = (byte[]) raster.Content;
              Array.Copy(pThis.buffer, sourceIndex, content, raster.Offset, Math.Min(pThis.stride, pThis.buffer.Length));
            }
          }
          else if (pThis.dib.BitDepth == 16)
          {
            for (int sourceIndex = 0; sourceIndex < size; sourceIndex += Math.Min(pThis.stride, pThis.buffer.Length))
            {
              ImGearArrayRef raster = pThis.dib.GetRaster(pThis.row++);
              ushort[] content = (ushort[]) raster.Content;
              // Big-endian samples: the bytes 0x12, 0x34 become 0x1234.
              for (int index = 0; index < Math.Min(pThis.stride, pThis.buffer.Length) / 2; ++index)
                content[raster.Offset + index] = (ushort) (pThis.buffer[sourceIndex + index * 2] << 8 | pThis.buffer[sourceIndex + index * 2 + 1]);
            }
          }
          else
          {
            for (int sourceIndex = 0; sourceIndex < size; sourceIndex += Math.Min(pThis.stride, pThis.buffer.Length))
            {
              ImGearArrayRef raster = pThis.dib.GetRaster(pThis.row++);
              ushort[] content = (ushort[]) raster.Content;
              // Depths not matched above are read as little-endian: the bytes 0x12, 0x34 become
              // 0x3412.
              for (int index = 0; index < Math.Min(pThis.stride, pThis.buffer.Length) / 2; ++index)
                content[raster.Offset + index] = (ushort) (pThis.buffer[sourceIndex + index * 2 + 1] << 8 | pThis.buffer[sourceIndex + index * 2]);
            }
          }
        }
        else if (pThis.dib.ChannelCount == 2)
        {
          // Two-channel data is accepted only with color space value 258; any other value throws
          // InvalidDataError.
          if ((int) pThis.dib.ColorSpace.Value == 258)
          {
            if (pThis.dib.BitDepth == 16)
            {
              // The native row is twice the width of the DIB row here, so the source advances by
              // twice min(stride, buffer.Length) for each DIB row.
              int step = Math.Min(pThis.stride, pThis.buffer.Length) * 2;
              for (int sourceIndex = 0; sourceIndex < size; sourceIndex += step)
              {
                ImGearArrayRef raster = pThis.dib.GetRaster(pThis.row++);
                byte[] content = (byte[]) raster.Content;
                for (int index = 0; index < Math.Min(pThis.stride, pThis.buffer.Length); index += 2)
                {
                  // From each 4-byte source group, the first and fourth bytes fill two destination
                  // bytes. For example, 0x12 0x34 0x56 0x78 gives 0x12, 0x78.
                  int sourceOffset = index * 2;
                  content[raster.Offset + index] = pThis.buffer[sourceIndex + sourceOffset];
                  content[raster.Offset + index + 1] = pThis.buffer[sourceIndex + sourceOffset + 3];
                }
              }
            }
            else if (pThis.dib.BitDepth == 32)
            {
              int step = Math.Min(pThis.stride, pThis.buffer.Length) * 2;
              for (int sourceIndex = 0; sourceIndex < size; sourceIndex += step)
              {
                ImGearArrayRef raster = pThis.dib.GetRaster(pThis.row++);
                short[] content = (short[]) raster.Content;
                int sourceOffset = 0;
                int index = 0;
                while (sourceOffset < step)
                {
                  // From each 8-byte source group, bytes 0-1 and 6-7 form two big-endian shorts.
                  // For example, 01 02 .. .. .. .. 03 04 gives 0x0102 and 0x0304.
                  content[raster.Offset + index] = (short) (pThis.buffer[sourceIndex + sourceOffset] << 8 | pThis.buffer[sourceIndex + sourceOffset + 1]);
                  content[raster.Offset + index + 1] = (short) (pThis.buffer[sourceIndex + sourceOffset + 6] << 8 | pThis.buffer[sourceIndex + sourceOffset + 7]);
                  sourceOffset += 8;
                  index += 2;
                }
              }
            }
            else
              ImGException.ThrowError(OYB.UnsupportedDepthError, GFC.B(33376));
          }
          else
            ImGException.ThrowError(OYB.InvalidDataError, GFC.B(33413));
        }
        else if (pThis.dib.ChannelCount == 3)
        {
          if (pThis.dib.BitDepth == 24)
          {
            for (int sourceIndex = 0; sourceIndex < size; sourceIndex += Math.Min(pThis.stride, pThis.buffer.Length))
            {
              ImGearArrayRef raster = pThis.dib.GetRaster(pThis.row++);
              Array.Copy(pThis.buffer, sourceIndex, raster.Content, raster.Offset, Math.Min(pThis.stride, pThis.buffer.Length));
            }
          }
          else if (pThis.dib.BitDepth == 48)
          {
            for (int sourceIndex = 0; sourceIndex < size; sourceIndex += Math.Min(pThis.stride, pThis.buffer.Length))
            {
              ImGearArrayRef raster = pThis.dib.GetRaster(pThis.row++);
              short[] content = (short[]) raster.Content;
              for (int index = 0; index < Math.Min(pThis.stride, pThis.buffer.Length) / 2; ++index)
                content[raster.Offset + index] = (short) (pThis.buffer[sourceIndex + index * 2] << 8 | pThis.buffer[sourceIndex + index * 2 + 1]);
            }
          }
          else
            ImGException.ThrowError(OYB.UnsupportedDepthError, GFC.B(33376));
        }
        else if (pThis.dib.ChannelCount == 4)
        {
          // Color space value 257 selects the reordering paths; other four-channel DIBs take the
          // straight copies further down.
          if ((int) pThis.dib.ColorSpace.Value == 257)
          {
            if (pThis.dib.BitDepth == 32)
            {
              for (int sourceIndex = 0; sourceIndex < size; sourceIndex += Math.Min(pThis.stride, pThis.buffer.Length))
              {
                ImGearArrayRef raster = pThis.dib.GetRaster(pThis.row++);
                byte[] content = (byte[]) raster.Content;
                for (int index = 0; index < Math.Min(pThis.stride, pThis.buffer.Length); index += 4)
                {
                  // The first and third bytes of each pixel swap places: 0x10 0x20 0x30 0x40 is
                  // stored as 0x30 0x20 0x10 0x40.
                  content[raster.Offset + index] = pThis.buffer[sourceIndex + index + 2];
                  content[raster.Offset + index + 1] = pThis.buffer[sourceIndex + index + 1];
                  content[raster.Offset + index + 2] = pThis.buffer[sourceIndex + index];
                  content[raster.Offset + index + 3] = pThis.buffer[sourceIndex + index + 3];
                }
              }
            }
            else if (pThis.dib.BitDepth == 64)
            {
              for (int sourceIndex = 0; sourceIndex < size; sourceIndex += Math.Min(pThis.stride, pThis.buffer.Length))
              {
                ImGearArrayRef raster = pThis.dib.GetRaster(pThis.row++);
                short[] content = (short[]) raster.Content;
                int sourceOffset = 0;
                int index = 0;
                while (sourceOffset < Math.Min(pThis.stride, pThis.buffer.Length))
                {
                  // Four big-endian shorts are decoded, and the first and third swap places.
                  // Source samples s0, s1, s2, s3 land at positions 2, 1, 0, 3.
                  content[raster.Offset + index + 2] = (short) (pThis.buffer[sourceIndex + sourceOffset] << 8 | pThis.buffer[sourceIndex + sourceOffset + 1]);
                  content[raster.Offset + index + 1] = (short) (pThis.buffer[sourceIndex + sourceOffset + 2] << 8 | pThis.buffer[sourceIndex + sourceOffset + 3]);
                  content[raster.Offset + index] = (short) (pThis.buffer[sourceIndex + sourceOffset + 4] << 8 | pThis.buffer[sourceIndex + sourceOffset + 5]);
                  content[raster.Offset + index + 3] = (short) (pThis.buffer[sourceIndex + sourceOffset + 6] << 8 | pThis.buffer[sourceIndex + sourceOffset + 7]);
                  sourceOffset += 8;
                  index += 4;
                }
              }
            }
            else
              ImGException.ThrowError(OYB.UnsupportedDepthError, GFC.B(33376));
          }
          else if (pThis.dib.BitDepth == 32)
          {
            for (int sourceIndex = 0; sourceIndex < size; sourceIndex += Math.Min(pThis.stride, pThis.buffer.Length))
            {
              ImGearArrayRef raster = pThis.dib.GetRaster(pThis.row++);
              byte[] content = (byte[]) raster.Content;
              Array.Copy(pThis.buffer, sourceIndex, content, raster.Offset, Math.Min(pThis.stride, pThis.buffer.Length));
            }
          }
          else if (pThis.dib.BitDepth == 64)
          {
            for (int sourceIndex = 0; sourceIndex < size; sourceIndex += Math.Min(pThis.stride, pThis.buffer.Length))
            {
              ImGearArrayRef raster = pThis.dib.GetRaster(pThis.row++);
              short[] content = (short[]) raster.Content;
              int sourceOffset = 0;
              int index = 0;
              while (sourceOffset < Math.Min(pThis.stride, pThis.buffer.Length))
              {
                // Four big-endian shorts are stored in source order; for example, 0x00 0xFF
                // becomes 255.
                content[raster.Offset + index] = (short) (pThis.buffer[sourceIndex + sourceOffset] << 8 | pThis.buffer[sourceIndex + sourceOffset + 1]);
                content[raster.Offset + index + 1] = (short) (pThis.buffer[sourceIndex + sourceOffset + 2] << 8 | pThis.buffer[sourceIndex + sourceOffset + 3]);
                content[raster.Offset + index + 2] = (short) (pThis.buffer[sourceIndex + sourceOffset + 4] << 8 | pThis.buffer[sourceIndex + sourceOffset + 5]);
                content[raster.Offset + index + 3] = (short) (pThis.buffer[sourceIndex + sourceOffset + 6] << 8 | pThis.buffer[sourceIndex + sourceOffset + 7]);
                sourceOffset += 8;
                index += 4;
              }
            }
          }
          else
            ImGException.ThrowError(OYB.UnsupportedDepthError, GFC.B(33376));
        }
        else
          ImGException.ThrowError(OYB.InvalidDataError, GFC.B(33460));
        // Returns 1 for any stored chunk, not the byte count that ReadRows reports.
        return 1;
      }

      /// <summary>
      /// Shared signature for the read and write callbacks; native code passes the DYB back by
      /// reference, so cursor changes persist between calls.
      /// </summary>
      private delegate int CYB(ref OYB.DYB picConverter, IntPtr pBuffer, int size);
    }

    /// <summary>
    /// Owns a native list handle that the header and encode calls receive through C. Entries are
    /// appended with D and E and enumerated through MYB.
    /// </summary>
    internal class NYB : IEnumerable<OYB.NYB.LYB>, IEnumerable, IDisposable
    {
      private IntPtr handle;

      public NYB()
      {
        // A zero handle from PicListAlloc throws InsufficientMemoryException before any field is
        // read.
        this.handle = OYB.PicListAlloc(1024);
        if (this.handle == IntPtr.Zero)
          throw new InsufficientMemoryException();
        // The first field of the UXB at the handle is a pointer, and the block it points to is
        // cleared for 1024 bytes, the size given to PicListAlloc.
        OYB.ZeroMemory(((OYB.UXB) Marshal.PtrToStructure(this.handle, typeof (OYB.UXB))).A, 1024);
      }

      /// <summary>
      /// Releases the list if Dispose was never called.
      /// </summary>
      ~NYB()
      {
        this.Dispose();
      }

      internal IntPtr C
      {
        get
        {
          return this.handle;
        }
      }

      public IEnumerator<OYB.NYB.LYB> GetEnumerator()
      {
        return new OYB.NYB.MYB(this);
      }

      IEnumerator IEnumerable.GetEnumerator()
      {
        return this.GetEnumerator();
      }

      /// <summary>
      /// Copies data into a temporary unmanaged block sized to data.Length, appends it with the
      /// given type byte, and frees the block as soon as PicListAdd returns. The returned entry
      /// pointer is discarded.
      /// </summary>
      public void D(byte type, byte[] data)
      {
        IntPtr memory = Marshal.AllocHGlobal(data.Length);
        Marshal.Copy(data, 0, memory, data.Length);
        OYB.PicListAdd(this.handle, type, (uint) data.Length, memory);
        Marshal.FreeHGlobal(memory);
      }

      /// <summary>
      /// Only the keyword gets a terminator. A 5-byte keyword becomes a 6-byte array ending in 0,
      /// while text is passed with its own length and no terminator.
      /// </summary>
      public void E(byte[] keyword, byte[] text)
      {
        byte[] terminatedKeyword = new byte[keyword.Length + 1];
        Array.Copy(keyword, 0, terminatedKeyword, 0, keyword.Length);
        terminatedKeyword[terminatedKeyword.Length - 1] = (byte) 0;
        OYB.PicListAddText(this.handle, terminatedKeyword, (uint) text.Length, text);
      }

      /// <summary>
      /// Frees the list once and zeroes handle, so later calls, including the finalizer's, do
      /// nothing.
      /// </summary>
      public void Dispose()
      {
        if (this.handle != IntPtr.Zero)
        {
          OYB.PicListFree(this.handle);
          this.handle = IntPtr.Zero;
        }
      }

      /// <summary>
      /// Entry whose payload holds a type byte at 0, a ushort tag id at 1, a ushort at 3, a uint
      /// length G at 5, and text from byte 9.
      /// </summary>
      internal class GYB : OYB.NYB.LYB
      {
        public GYB(IntPtr item)
          : base(item)
        {
        }

        public OYB.NYB.GYB.FYB D
        {
          get
          {
            return (OYB.NYB.GYB.FYB) this.P[0];
          }
        }

        public ImGearTIFTagIDs E
        {
          get
          {
            // BitConverter reads in the platform's byte order.
            return (ImGearTIFTagIDs) BitConverter.ToUInt16(this.P, 1);
          }
        }

        public SCC.XBC F
        {
          get
          {
            return (SCC.XBC) BitConverter.ToUInt16(this.P, 3);
          }
        }

        public uint G
        {
          get
          {
            return BitConverter.ToUInt32(this.P, 5);
          }
        }

        public string H()
        {
          // Decodes G bytes from offset 9 and trims trailing NULs. For example, G=6 over "Title\0"
          // yields "Title".
          return OYB.NYB.LYB.TextEncoding.GetString(this.P, 9, (int) this.G).TrimEnd('\0');
        }

        public enum FYB : byte
        {
          A = 0,
          B = 1,
          C = 2,
          D = 3,
          E = 4,
          F = 5,
        }
      }

      /// <summary>
      /// Entry whose whole payload is text, with trailing NULs trimmed.
      /// </summary>
      internal class HYB : OYB.NYB.LYB
      {
        public HYB(IntPtr item)
          : base(item)
        {
        }

        public string I
        {
          get
          {
            return OYB.NYB.LYB.TextEncoding.GetString(this.P).TrimEnd('\0');
          }
        }
      }

      internal class JYB : OYB.NYB.LYB
      {
        public readonly object A;

        /// <summary>
        /// A is an IYB parsed from Payload only when the first four payload bytes match
        /// GFC.B(6219); otherwise A is null.
        /// </summary>
        public JYB(IntPtr item)
          : base(item)
        {
          if (GFC.B(6219).Equals(this.J))
            this.A = new OYB.NYB.JYB.IYB(this.Payload);
          else
            this.A = null;
        }

        public string J
        {
          get
          {
            return OYB.NYB.LYB.TextEncoding.GetString(this.P, 0, 4);
          }
        }

        /// <summary>
        /// Reads a uint length at bytes 4-7 and copies that many bytes from byte 8. For example,
        /// length 10 copies bytes 8 to 17. A length that runs past the payload makes Array.Copy
        /// throw.
        /// </summary>
        private byte[] Payload
        {
          get
          {
            byte[] data = this.P;
            uint length = BitConverter.ToUInt32(data, 4);
            byte[] payload = new byte[(int) length];
            Array.Copy(data, 8L, payload, 0L, (long) length);
            return payload;
          }
        }

        internal class IYB
        {
          public readonly string A;
          public readonly ushort B;
          public readonly byte C;
          public readonly ushort D;
          public readonly ushort E;
          public readonly byte F;
          public readonly byte G;
          public readonly ImGearRGBQuad[] H;

          /// <summary>
          /// Reads each field only if data is long enough to hold it and uses 0 otherwise. A uses
          /// the first four bytes as text, or GFC.B(36815) when data is shorter than 4.
          /// </summary>
          public IYB(byte[] data)
          {
            if (data.Length >= 4)
              this.A = OYB.NYB.LYB.TextEncoding.GetString(data, 0, 4);
            else
              this.A = GFC.B(36815);
            this.B = data.Length >= 7 ? CBB.F(data, 5, ABB.B) : (ushort) 0;
            this.C = data.Length >= 8 ? data[7] : (byte) 0;
            this.D = data.Length >= 10 ? CBB.F(data, 8, ABB.B) : (ushort) 0;
            this.E = data.Length >= 12 ? CBB.F(data, 10, ABB.B) : (ushort) 0;
            this.F = data.Length >= 14 ? data[12] : (byte) 0;
            this.G = data.Length >= 14 ? data[13] : (byte) 0;
            // The array is sized F*G only when data holds 14 + F*G*3 bytes. For example, F=2 and
            // G=3 need 32 bytes for 6 entries; shorter data gives an empty array.
            this.H = data.Length >= 14 + this.F * this.G * 3 ? new ImGearRGBQuad[this.F * this.G] : new ImGearRGBQuad[0];
          }
        }
      }

      internal class KYB : OYB.NYB.LYB
      {
        public KYB(IntPtr item)
          : base(item)
        {
        }

        /// <summary>
        /// Searches for a NUL only within start to start+count. For example, "ab\0cd" with start 0
        /// and count 5 yields "ab"; with no NUL, all count bytes are decoded.
        /// </summary>
        private static string ReadString(byte[] data, int start, int count)
        {
          int terminator = Array.IndexOf<byte>(data, (byte) 0, start, count);
          return terminator < 0 ? OYB.NYB.LYB.TextEncoding.GetString(data, start, count) : OYB.NYB.LYB.TextEncoding.GetString(data, start, terminator - start);
        }

        public string M
        {
          get
          {
            return OYB.NYB.KYB.ReadString(this.P, 0, 80);
          }
        }

        public string I
        {
          get
          {
            // For example, a 100-byte payload yields the 20 bytes after offset 80, cut at the
            // first NUL.
            return OYB.NYB.KYB.ReadString(this.P, 80, this.O - 80);
          }
        }
      }

      /// <summary>
      /// Base view of an entry laid out as a type byte at 0, an int32 payload length at 1 to 4, and
      /// the payload from byte 5. The item pointer is read on every access, not copied.
      /// </summary>
      internal class LYB
      {
        private readonly IntPtr item;

        public LYB(IntPtr item)
        {
          this.item = item;
        }

        /// <summary>
        /// One encoding looked up by name from GFC.B(36737) and shared by every subclass for
        /// payload text.
        /// </summary>
        protected static readonly Encoding TextEncoding = Encoding.GetEncoding(GFC.B(36737));

        public OYB.NYB.EYB N
        {
          get
          {
            return OYB.NYB.LYB.Q(this.item);
          }
        }

        public int O
        {
          get
          {
            return Marshal.ReadInt32(this.item, 1);
          }
        }

        public byte[] P
        {
          get
          {
            // Copies length plus 5 bytes and drops the 5-byte header. For example, length 12 reads
            // 17 bytes and returns bytes 5 to 16.
            int length = this.O;
            byte[] raw = new byte[length + 5];
            Marshal.Copy(this.item, raw, 0, raw.Length);
            byte[] data = new byte[length];
            Array.Copy(raw, 5, data, 0, length);
            return data;
          }
        }

        /// <summary>
        /// Static so that MYB can classify an entry before choosing which wrapper to build.
        /// </summary>
        public static OYB.NYB.EYB Q(IntPtr item)
        {
          return (OYB.NYB.EYB) Marshal.ReadByte(item, 0);
        }
      }

      /// <summary>
      /// Walks the native list with PicListFirst and PicListNext, and wraps each entry according to
      /// its type byte.
      /// </summary>
      private class MYB : IEnumerator<OYB.NYB.LYB>, IDisposable, IEnumerator
      {
        private OYB.NYB owner;
        private IntPtr current;

        public MYB(OYB.NYB owner)
        {
          this.owner = owner;
          // -1 marks the position before the first entry, which is distinct from IntPtr.Zero, the
          // end of the list.
          this.current = new IntPtr(-1);
        }

        ~MYB()
        {
          this.Dispose();
        }

        public OYB.NYB.LYB Current
        {
          get
          {
            // Type 22 gives HYB, 23 gives JYB, 35 gives GYB and 41 gives KYB; any other type gives
            // a plain LYB.
            switch (OYB.NYB.LYB.Q(this.current))
            {
              case OYB.NYB.EYB.A:
                return new OYB.NYB.HYB(this.current);
              case OYB.NYB.EYB.B:
                return new OYB.NYB.JYB(this.current);
              case OYB.NYB.EYB.C:
                return new OYB.NYB.GYB(this.current);
              case OYB.NYB.EYB.D:
                return new OYB.NYB.KYB(this.current);
              default:
                return new OYB.NYB.LYB(this.current);
            }
          }
        }

        public void Dispose()
        {
          // With current set to zero, later MoveNext calls return false without touching the
          // cleared owner.
          this.owner = null;
          this.current = IntPtr.Zero;
        }

        object IEnumerator.Current
        {
          get
          {
            return this.Current;
          }
        }

        public bool MoveNext()
        {
          // The first call fetches the head of the list and later calls follow the links. Once
          // current is zero, it stays zero and the method keeps returning false.
          if (this.current.ToInt64() == -1L)
            this.current = OYB.PicListFirst(this.owner.handle);
          else if (this.current != IntPtr.Zero)
            this.current = OYB.PicListNext(this.owner.handle, this.current);
          return this.current != IntPtr.Zero;
        }

        public void Reset()
        {
          this.current = new IntPtr(-1);
        }
      }

      /// <summary>
      /// Type byte values stored at offset 0 of each list entry.
      /// </summary>
      internal enum EYB : byte
      {
        A = 22,
        B = 23,
        C = 35,
        D = 41,
      }
    }

    /// <summary>
    /// Seek callback shape for DYB, matching DYB.Seek.
    /// </summary>
    private delegate int AYB(ref OYB.DYB pThis, int offset, RDB origin);

    [Flags]
    internal enum JXB : byte
    {
      A = 1,
      B = 2,
      C = 4,
      D = 8,
      E = 16,
      F = 32,
      G = 64,
    }

    /// <summary>
    /// Packed layout with no alignment padding: ints sit at 10 and 14, each XXB takes 8 bytes (18
    /// to 25 and 30 to 37), and the 40-char string ends at 87. B is the buffer size that F hands to
    /// DYB.
    /// </summary>
    [StructLayout(LayoutKind.Explicit)]
    internal struct KXB
    {
      [FieldOffset(0)]
      public int A;
      [FieldOffset(4)]
      public int B;
      [FieldOffset(8)]
      public byte C;
      [FieldOffset(9)]
      public byte D;
      [FieldOffset(10)]
      public int E;
      [FieldOffset(14)]
      public int F;
      [FieldOffset(18)]
      public OYB.XXB G;
      [FieldOffset(26)]
      public int H;
      [FieldOffset(30)]
      public OYB.XXB I;
      [FieldOffset(38)]
      public int J;
      [FieldOffset(42)]
      public ushort K;
      [FieldOffset(44)]
      public uint L;
      [FieldOffset(48)]
      [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 40)]
      public string M;
      [FieldOffset(88)]
      public uint N;
      [FieldOffset(92)]
      private IntPtr reserved;
    }

    internal struct LXB
    {
      public int A;
      public int B;
      public int C;
      public int D;
      public OYB.XXB E;
      public OYB.XXB F;
      [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
      public string G;
      public uint H;
    }

    public delegate int MXB(int rasterNum, IntPtr bufer, int bufferSize, IntPtr data);

    internal enum NXB : int
    {
      A = 0,
      B = 1,
      C = 3,
      D = 4,
      E = 5,
    }

    internal enum OXB : int
    {
      A = 0,
      B = 1,
      C = 2,
    }

    internal enum PXB : int
    {
      A = 1,
      B = 2,
      C = 3,
      D = 4,
      E = 5,
      F = 6,
      G = 7,
    }

    internal enum QXB : int
    {
      A = 10,
      B = 12,
      C = 15,
      D = 60,
      E = 62,
      F = 64,
    }

    [StructLayout(LayoutKind.Explicit)]
    internal struct RXB
    {
      [FieldOffset(0)]
      public uint A;
      [FieldOffset(4)]
      public uint B;
      [FieldOffset(8)]
      public uint C;
      [FieldOffset(12)]
      public uint D;
      [FieldOffset(16)]
      public ushort E;
      [FieldOffset(18)]
      public ushort F;
      [FieldOffset(20)]
      public uint G;
      [FieldOffset(24)]
      public uint H;
      [FieldOffset(28)]
      public int I;
      [FieldOffset(32)]
      [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 40)]
      public string J;
      [FieldOffset(72)]
      public uint K;
      [FieldOffset(76)]
      public ushort L;
      [FieldOffset(78)]
      private IntPtr reserved;
    }

    /// <summary>
    /// Sequential JPEG encode options. H multiplies A by a depth derived from C to compute the
    /// stride.
    /// </summary>
    internal struct SXB
    {
      public int A;
      public int B;
      public int C;
      public int D;
      public int E;
      public int F;
      public int G;
      public int H;
      public int I;
      public int J;
      public int K;
      public int L;
      public int M;
      /// <summary>
      /// Marshalled inline as exactly 1024 bytes within the struct.
      /// </summary>
      [MarshalAs(UnmanagedType.ByValArray, SizeConst = 1024)]
      public byte[] N;
      public int O;
      [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 40)]
      public string P;
      public uint Q;
      public int R;
    }

    /// <summary>
    /// Native result codes. Only A (0) counts as success; RB (1013) is returned normally by F and
    /// J, and every other code throws. The enum member name is appended to the exception text.
    /// </summary>
    private enum TXB : int
    {
      A = 0,
      B = 1,
      C = 2,
      D = 3,
      E = 4,
      F = 500,
      G = 501,
      H = 502,
      I = 503,
      J = 504,
      K = 505,
      L = 506,
      M = 507,
      N = 508,
      O = 509,
      P = 510,
      Q = 511,
      R = 512,
      S = 513,
      T = 514,
      U = 515,
      V = 516,
      W = 517,
      X = 518,
      Y = 519,
      Z = 520,
      AB = 521,
      BB = 522,
      CB = 523,
      DB = 524,
      EB = 1000,
      FB = 1001,
      GB = 1002,
      HB = 1003,
      IB = 1004,
      JB = 1005,
      KB = 1006,
      LB = 1007,
      MB = 1008,
      NB = 1009,
      OB = 1010,
      PB = 1011,
      QB = 1012,
      RB = 1013,
      SB = 1014,
      TB = 1015,
      UB = -1,
    }

    /// <summary>
    /// Struct read at the list handle; its A pointer is what the NYB constructor clears.
    /// </summary>
    internal struct UXB
    {
      public IntPtr A;
      public int B;
      public int C;
    }

    /// <summary>
    /// PNG image description that E returns and G passes to the native writer by reference.
    /// </summary>
    internal struct VXB
    {
      public int A;
      public int B;
      public int C;
      public short D;
      public short E;
      public int F;
      public int G;
      public int H;
      public int I;
      public int J;
      public int K;
    }

    /// <summary>
    /// Four ushorts, 8 bytes in total, which matches the 8-byte slots it occupies in KXB.
    /// </summary>
    internal struct XXB
    {
      public ushort A;
      public ushort B;
      public ushort C;
      public ushort D;
    }

    /// <summary>
    /// Read and write callback shape for BYB; the native side passes the BYB back as pThis.
    /// </summary>
    private delegate int YXB(ref OYB.BYB pThis, IntPtr pBuffer, int size);

    private delegate int ZXB(ref OYB.BYB pThis, int offset, RDB origin);
  }
}
