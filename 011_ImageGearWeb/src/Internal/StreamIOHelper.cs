using System;
using System.IO;
using System.Reflection;
using ImageGear.Core;
using ImageGear.Formats;
using System.Text;

using System.Security.Cryptography;

namespace ImageGear.Web.Internal
{
  /// <summary> Reads the specified wrapped data from the input stream and returns the unwrapped stream data. </summary>
  internal class StreamIOHelper
  {
    /// <summary> Flag bit marking encrypted data. </summary>
    private const ushort IsEncryptedFlag = 2;

    /// <summary> Flag bit marking compressed data. </summary>
    private const ushort IsCompressedFlag = 8;

    /// <summary> Locks the threads for StreamIOHelper. </summary>
    private static readonly Object ThreadLocker;

    /// <summary> Receives the decrypted data. </summary>
    private static readonly MemoryStream streamRef;

    /// <summary> Receives the decompressed data. </summary>
    private static readonly MemoryStream streamComp;

    /// <summary> Class constructor initializes the output buffers
    /// and the thread locker object last. </summary>
    static StreamIOHelper()
    {
      // Initialize the default stream lengths for fastest possible response time
      streamRef = new MemoryStream(0);
      streamComp = new MemoryStream(0);

      // Initialize the thread locker object last
      ThreadLocker = new Object();
    }

    /// <summary> Class constructor. </summary>
    public StreamIOHelper()
    {
    }

    /// <summary> Gets the name of the specified Assembly. </summary>
    /// <param name="a">The assembly to find the name.</param>
    /// <returns>returns the assembly name.</returns>
    private static string FindAssemblyName(Assembly a)
    {
      string assemblyName = a.FullName;

      // Keep only the simple name
      int commaIndex = assemblyName.IndexOf(',');
      if (commaIndex >= 0)
        assemblyName = assemblyName.Substring(0, commaIndex);

      return assemblyName;
    }

    /// <summary> Derives a key from the public key token of the assembly. </summary>
    /// <param name="a">The assembly whose public key token is used.</param>
    /// <returns>The key bytes. Returns null if the token is missing or null.</returns>
    private static byte[] FindAssemblyKey(Assembly a)
    {
      try
      {
        string assemblyName = a.FullName;

        int tokenIndex = assemblyName.IndexOf("PublicKeyToken=");
        if (tokenIndex < 0)
          tokenIndex = assemblyName.IndexOf("publickeytoken=");
        if (tokenIndex < 0)
          return null;

        // 15 is the length of the "PublicKeyToken=" prefix. A value starting with n or N is
        // "null", meaning the assembly has no token.
        tokenIndex += 15;
        if (assemblyName[tokenIndex] == 'n' || assemblyName[tokenIndex] == 'N')
          return null;

        // 16 hex digits parse to 8 bytes. They are reversed from little-endian so the byte order
        // matches the written token.
        string key = assemblyName.Substring(tokenIndex, 16);
        Int64 intKey = Int64.Parse(key, System.Globalization.NumberStyles.HexNumber);

        byte[] byteKey = BitConverter.GetBytes(intKey);
        Array.Reverse(byteKey);
        return byteKey;
      }
      catch
      {
        return null;
      }
    }

    /// <summary> Reads the flag byte and, as flagged, decrypts and/or
    /// decompresses the remaining data. Unflagged data is returned
    /// unchanged. </summary>
    /// <param name="stream">The input stream holding the data to process.</param>
    /// <returns>The unwrapped data.</returns>
    internal static byte[] ReadCompressedIfNecessary(Stream stream)
    {
      // The lock guards the shared static output buffers. Only copies made with ToArray leave the
      // method.
      lock (ThreadLocker)
      {
        Stream dataStream = stream;

        MemoryStream outputStream = null;

        // The first byte holds the flags. Decryption runs before decompression, so the decrypted
        // bytes feed the inflater.
        ushort rxFlags = (ushort)stream.ReadByte();
        if ((rxFlags & IsEncryptedFlag) != 0)
        {
          // Here we'll do IO for enabled recognized encryption header flags
          DESCryptoServiceProvider descsp = new DESCryptoServiceProvider();
          // The layout after the flags is an 8-byte IV, then an 8-byte DES key, then the
          // ciphertext.
          byte[] IV = new byte[8];
          int IVCount = stream.Read(IV, 0, 8);
          descsp.IV = IV;

          byte[] key = new byte[8];
          int keyCount = stream.Read(key, 0, 8);
          bool isEmpty = true;
          foreach (byte b in key)
          {
            if (b != 0)
            {
              isEmpty = false;
              break;
            }
          }
          // A key of only zero bytes is replaced by one derived from this assembly's public key
          // token.
          if (isEmpty)
            key = StreamIOHelper.FindAssemblyKey(Assembly.GetExecutingAssembly());
          descsp.Key = key;

          // Reset the output stream for this action
          streamRef.Position = 0;
          ICryptoTransform icryptoDecryptor = descsp.CreateDecryptor();

          int inputBlockSize = icryptoDecryptor.InputBlockSize;
          int outputBuffer = icryptoDecryptor.OutputBlockSize;

          byte[] outputBlockBuffer = new byte[icryptoDecryptor.OutputBlockSize];
          byte[] inputBlockBuffer = new byte[icryptoDecryptor.InputBlockSize];

          int inputPosition = (int)stream.Position, count;
          // Full blocks are transformed while more than one block remains. The rest, including the
          // padded block, goes to TransformFinalBlock.
          while (inputPosition + inputBlockSize < stream.Length)
          {
            stream.Read(inputBlockBuffer, 0, inputBlockSize);

            count = icryptoDecryptor.TransformBlock(inputBlockBuffer, 0, inputBlockSize, outputBlockBuffer, 0);
            streamRef.Write(outputBlockBuffer, 0, count);

            inputPosition += inputBlockSize;
          }

          // Read last block
          stream.Read(inputBlockBuffer, 0, (int)(stream.Length - inputPosition));

          byte[] outputFinalBlock = icryptoDecryptor.TransformFinalBlock(inputBlockBuffer, 0, (int)(stream.Length - inputPosition));
          streamRef.Write(outputFinalBlock, 0, outputFinalBlock.Length);

          // Reset our internal data streams to its beginning
          dataStream = streamRef;
          dataStream.Position = 0;
          outputStream = streamRef;
        }
        if ((rxFlags & IsCompressedFlag) != 0)
        {
          try
          {
            // Reset the output stream for this action
            streamComp.Position = 0;

            // Compression block: Decode the stream.
            System.IO.Compression.DeflateStream deflateDataStream = new System.IO.Compression.DeflateStream(dataStream, System.IO.Compression.CompressionMode.Decompress);
            int sequenceLength = 1000, readLength;
            byte[] readSequence = new byte[sequenceLength];
            do
            {
              readLength = deflateDataStream.Read(readSequence, 0, sequenceLength);
              if (readLength > 0)
                streamComp.Write(readSequence, 0, readLength);
            } while (readLength >= sequenceLength);
            outputStream = streamComp;
          }
          catch (Exception)
          {
          }
        }

        // Pass any remaining data through if we haven't already a-priori.
        // If there are no flags and it gets here, data is not compressed.
        if (outputStream != null)
          return outputStream.ToArray();
        // With no flags, everything after the flag byte is returned as read.
        byte[] outputUnchangedRaw = new byte[stream.Length - stream.Position];
        stream.Read(outputUnchangedRaw, 0, outputUnchangedRaw.Length);
        return outputUnchangedRaw;
      }
    }
  }
}
