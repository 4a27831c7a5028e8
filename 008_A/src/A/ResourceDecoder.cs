/*
 * Turns an embedded resource stream into bytes according to its first byte: bit 2 means DES
 * decryption and bit 8 means Deflate decompression, applied in that order. With neither bit set,
 * the remaining bytes are returned as read. Decoding runs under one lock because both steps write
 * into shared static MemoryStreams whose Position is reset on each call.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Reflection;
using System.Security.Cryptography;

namespace A
{
  internal class ResourceDecoder
  {
    private static readonly object SyncRoot = new object();
    private static readonly int DecryptCapacity = int.MaxValue;
    private static readonly int InflateCapacity = int.MinValue;
    private static readonly MemoryStream DecryptBuffer = new MemoryStream(0);
    private static readonly MemoryStream InflateBuffer = new MemoryStream(0);

    static ResourceDecoder()
    {
    }

    public ResourceDecoder()
    {
    }

    /// <summary>
    /// Cuts the assembly's full name at the first comma to return just the simple name, or returns
    /// the whole string when there is no comma.
    /// </summary>
    private static string GetShortName(Assembly assembly)
    {
      string fullName = assembly.FullName;
      int length = fullName.IndexOf(',');
      if (length >= 0)
        fullName = fullName.Substring(0, length);
      return fullName;
    }

    /// <summary>
    /// Finds the text after "PublicKeyToken=" (15 characters, in either casing shown) and, unless
    /// it starts with n or N, parses 16 hex digits into a long. Array.Reverse puts the bytes in
    /// text order on little-endian platforms. A missing token or any parse error yields null.
    /// </summary>
    private static byte[] GetPublicKeyToken(Assembly assembly)
    {
      try
      {
        string fullName = assembly.FullName;
        int position = fullName.IndexOf("PublicKeyToken=");
        if (position < 0)
          position = fullName.IndexOf("publickeytoken=");
        if (position < 0)
          return (byte[]) null;
        int index = position + 15;
        if (fullName[index] != 'n' && fullName[index] != 'N')
        {
          string hexString = fullName.Substring(index, 16);
          byte[] bytes = BitConverter.GetBytes(long.Parse(hexString, System.Globalization.NumberStyles.HexNumber));
          Array.Reverse((Array) bytes);
          return bytes;
        }
      }
      catch
      {
      }
      return (byte[]) null;
    }

    internal static byte[] Decode(Stream source)
    {
      lock (ResourceDecoder.SyncRoot)
      {
        Stream stream = source;
        MemoryStream result = (MemoryStream) null;
        // An empty stream gives -1, which the cast turns into a value with every flag bit set.
        ushort flags = (ushort) source.ReadByte();
        if ((flags & 2) != 0)
        {
          DESCryptoServiceProvider cryptoServiceProvider = new DESCryptoServiceProvider();

          // The encrypted header holds the 8-byte IV followed by the 8-byte key.
          // DESCryptoServiceProvider defaults to CBC mode with PKCS7 padding.
          byte[] rgbIV = new byte[8];
          source.Read(rgbIV, 0, 8);

          byte[] rgbKey = new byte[8];
          source.Read(rgbKey, 0, 8);
          bool flag = true;
          foreach (byte value in rgbKey)
          {
            if (value != 0)
            {
              flag = false;
              break;
            }
          }

          cryptoServiceProvider.IV = rgbIV;
          // When every key byte is zero, the key is taken from the executing assembly's public key
          // token instead.
          if (flag)
            rgbKey = ResourceDecoder.GetPublicKeyToken(Assembly.GetExecutingAssembly());
          cryptoServiceProvider.Key = rgbKey;
          if (ResourceDecoder.DecryptBuffer == null)
          {
            if (ResourceDecoder.DecryptCapacity == int.MaxValue)
              ResourceDecoder.DecryptBuffer.Capacity = (int) source.Length;
            else
              ResourceDecoder.DecryptBuffer.Capacity = ResourceDecoder.DecryptCapacity;
          }
          ResourceDecoder.DecryptBuffer.Position = 0L;
          ICryptoTransform cryptoTransform = cryptoServiceProvider.CreateDecryptor();
          int inputBlockSize = cryptoTransform.InputBlockSize;
          byte[] buffer1 = new byte[cryptoTransform.OutputBlockSize];
          byte[] inputBuffer = new byte[cryptoTransform.InputBlockSize];
          // Full blocks are transformed while more than one block's worth remains, and the rest,
          // padding included, goes through TransformFinalBlock. For example, a 41-byte stream at
          // position 17 after the header transforms 16 bytes in the loop and the last 8 at the
          // end.
          int length = (int) source.Position;
          while (length + inputBlockSize < source.Length)
          {
            source.Read(inputBuffer, 0, inputBlockSize);
            int written = cryptoTransform.TransformBlock(inputBuffer, 0, inputBlockSize, buffer1, 0);
            ResourceDecoder.DecryptBuffer.Write(buffer1, 0, written);
            length += inputBlockSize;
          }
          source.Read(inputBuffer, 0, (int) (source.Length - (long) length));
          byte[] buffer2 = cryptoTransform.TransformFinalBlock(inputBuffer, 0, (int) (source.Length - (long) length));
          ResourceDecoder.DecryptBuffer.Write(buffer2, 0, buffer2.Length);
          stream = (Stream) ResourceDecoder.DecryptBuffer;
          stream.Position = 0L;
          result = ResourceDecoder.DecryptBuffer;
        }
        // Inflates from the decrypted buffer when bit 2 was set and from the source otherwise,
        // reading 1000-byte chunks until a read returns fewer bytes. Any exception is swallowed,
        // which leaves the earlier result in place.
        if ((flags & 8) != 0)
        {
          try
          {
            if (ResourceDecoder.InflateBuffer == null)
            {
              if (ResourceDecoder.InflateCapacity == int.MinValue)
                ResourceDecoder.InflateBuffer.Capacity = (int) stream.Length * 2;
              else
                ResourceDecoder.InflateBuffer.Capacity = ResourceDecoder.InflateCapacity;
            }
            ResourceDecoder.InflateBuffer.Position = 0L;
            DeflateStream deflateStream = new DeflateStream(stream, CompressionMode.Decompress);
            int count = 1000;
            byte[] buffer = new byte[count];
            int read;
            do
            {
              read = deflateStream.Read(buffer, 0, count);
              if (read > 0)
                ResourceDecoder.InflateBuffer.Write(buffer, 0, read);
            }
            while (read >= count);
            result = ResourceDecoder.InflateBuffer;
          }
          catch (Exception)
          {
          }
        }
        byte[] numArray;
        // If neither step produced a result, the rest of the source is returned undecoded.
        if (result != null)
        {
          numArray = result.ToArray();
        }
        else
        {
          numArray = new byte[source.Length - source.Position];
          source.Read(numArray, 0, numArray.Length);
        }
        return numArray;
      }
    }
  }
}
