/*
 * Turns an embedded resource stream into a byte array, decrypting and then inflating it as its
 * first byte asks. Both steps write into shared static memory streams, so ReadResource holds one
 * lock for the whole read and returns a new array from ToArray.
 */
using System;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Reflection;
using System.Security.Cryptography;

namespace ImageGear.Common
{
  /// <summary>
  /// Reads embedded resources that may be encrypted and/or compressed.
  /// </summary>
  internal class ResourceReader
  {
    private static readonly object SyncRoot;
    private static readonly MemoryStream DecryptedStream;
    private static readonly MemoryStream DecompressedStream;

    static ResourceReader()
    {
      DecryptedStream = new MemoryStream(0);
      DecompressedStream = new MemoryStream(0);
      SyncRoot = new object();
    }

    /// <summary>
    /// Takes the 16 hex digits after PublicKeyToken= in the assembly's full name and returns them
    /// as 8 bytes in digit order on a little-endian machine; no token, a null token or any parse
    /// failure gives null.
    /// </summary>
    private static byte[] GetPublicKeyToken(Assembly assembly)
    {
      try
      {
        string name = assembly.FullName;
        int index = name.IndexOf("PublicKeyToken=");
        if (index < 0)
        {
          index = name.IndexOf("publickeytoken=");
        }

        if (index < 0)
        {
          return null;
        }

        // 15 is the length of the PublicKeyToken= prefix, so the index moves to the first token
        // character.
        index += 15;
        if (name[index] == 'n' || name[index] == 'N')
        {
          return null;
        }

        string token = name.Substring(index, 16);
        long value = long.Parse(token, NumberStyles.HexNumber);
        byte[] bytes = BitConverter.GetBytes(value);
        Array.Reverse(bytes);
        return bytes;
      }
      catch
      {
      }

      return null;
    }

    internal static byte[] ReadResource(Stream stream)
    {
      lock (SyncRoot)
      {
        Stream source = stream;
        MemoryStream result = null;
        // Flag bit value 2 marks DES encryption and 8 marks deflate compression; with neither, the
        // bytes after the flag are returned as read.
        int flags = stream.ReadByte();

        if ((flags & 2) != 0)
        {
          DESCryptoServiceProvider des = new DESCryptoServiceProvider();
          byte[] iv = new byte[8];
          stream.Read(iv, 0, 8);
          des.IV = iv;

          byte[] key = new byte[8];
          stream.Read(key, 0, 8);

          bool emptyKey = true;
          foreach (byte b in key)
          {
            if (b != 0)
            {
              emptyKey = false;
              break;
            }
          }

          if (emptyKey)
          {
            key = GetPublicKeyToken(Assembly.GetExecutingAssembly());
          }

          des.Key = key;

          DecryptedStream.Position = 0L;

          ICryptoTransform decryptor = des.CreateDecryptor();
          int blockSize = decryptor.InputBlockSize;
          byte[] output = new byte[decryptor.OutputBlockSize];
          byte[] input = new byte[decryptor.InputBlockSize];
          int position = (int)stream.Position;

          // Whole blocks are transformed while more than one block remains, so the last block goes
          // to TransformFinalBlock; with 8-byte blocks and 20 bytes after the 17-byte header, two
          // blocks pass through the loop and 4 bytes reach the final call.
          while (position + blockSize < stream.Length)
          {
            stream.Read(input, 0, blockSize);
            int written = decryptor.TransformBlock(input, 0, blockSize, output, 0);
            DecryptedStream.Write(output, 0, written);
            position += blockSize;
          }

          stream.Read(input, 0, (int)(stream.Length - position));
          byte[] lastBlock = decryptor.TransformFinalBlock(input, 0, (int)(stream.Length - position));
          DecryptedStream.Write(lastBlock, 0, lastBlock.Length);

          // Decrypted output becomes the inflation source, so with both flags set the data is
          // decrypted first, then decompressed.
          source = DecryptedStream;
          source.Position = 0L;
          result = DecryptedStream;
        }

        if ((flags & 8) != 0)
        {
          // A failure while inflating is swallowed and leaves result as it was before this step.
          try
          {
            DecompressedStream.Position = 0L;

            DeflateStream deflate = new DeflateStream(source, CompressionMode.Decompress);
            int bufferSize = 1000;
            byte[] buffer = new byte[bufferSize];
            int read;
            do
            {
              read = deflate.Read(buffer, 0, bufferSize);
              if (read > 0)
              {
                DecompressedStream.Write(buffer, 0, read);
              }
            }
            while (read >= bufferSize);

            result = DecompressedStream;
          }
          catch (Exception)
          {
          }
        }

        if (result != null)
        {
          return result.ToArray();
        }

        // Reached only when neither step produced output.
        byte[] data = new byte[stream.Length - stream.Position];
        stream.Read(data, 0, data.Length);
        return data;
      }
    }
  }
}
