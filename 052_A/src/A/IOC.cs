/*
 * Turns a stream into a byte array according to a leading flag byte. Bit 2 means DES decryption is
 * needed, with an 8-byte IV and an 8-byte key read right after the flag. Bit 8 means deflate
 * decompression, applied after decryption when both bits are set. The work runs through two static
 * MemoryStream buffers that every call reuses, so H holds SyncRoot for its whole body. Each result
 * is copied out with ToArray before the lock is released.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Reflection;
using System.Security.Cryptography;
namespace A
{
  internal class IOC
  {
    private static readonly object SyncRoot = new object();
    private static readonly MemoryStream DecryptedBuffer = new MemoryStream(0);
    private static readonly MemoryStream InflatedBuffer = new MemoryStream(0);

    private static string GetSimpleName(Assembly assembly)
    {
      string str = assembly.FullName;
      int length = str.IndexOf(',');
      if (length >= 0)
        str = str.Substring(0, length);
      return str;
    }

    /// <summary>
    /// Pulls the public key token out of the assembly's full name as 8 bytes, or returns null if
    /// there is no token, the token is null, or parsing fails.
    /// </summary>
    private static byte[] GetPublicKeyToken(Assembly assembly)
    {
      try
      {
        string fullName = assembly.FullName;
        int startIndex = fullName.IndexOf("PublicKeyToken=");
        if (startIndex < 0)
          startIndex = fullName.IndexOf("publickeytoken=");
        if (startIndex < 0)
          return (byte[]) null;
        // 15 is the length of "PublicKeyToken=", so num points at the first character of the token
        // value.
        int num = startIndex + 15;
        // 110 and 78 are 'n' and 'N', which catch "PublicKeyToken=null" for an unsigned assembly.
        if ((int) fullName[num] == 110 || (int) fullName[num] == 78)
          return (byte[]) null;
        string s = fullName.Substring(num, 16);
        long int64 = Int64.Parse(s, System.Globalization.NumberStyles.HexNumber);
        byte[] bytes = BitConverter.GetBytes(int64);
        // BitConverter gives the bytes of the parsed long in machine order; on a little-endian
        // machine, reversing them puts them back in text order, so "0123456789abcdef" becomes 01
        // 23 45 67 89 ab cd ef.
        Array.Reverse((Array) bytes);
        return bytes;
      }
      catch
      {
      }
      return (byte[]) null;
    }

    internal static byte[] H(Stream input)
    {
      object obj;
      System.Threading.Monitor.Enter(obj = IOC.SyncRoot);
      try
      {
        Stream stream = input;
        MemoryStream memoryStream = (MemoryStream) null;
        // ReadByte returns -1 at end of stream, and the cast turns it into 65535, which has both
        // flag bits set.
        ushort num1 = (ushort) input.ReadByte();
        if (((int) num1 & 2) != 0)
        {
          DESCryptoServiceProvider cryptoServiceProvider = new DESCryptoServiceProvider();
          byte[] buffer1 = new byte[8];
          int num2 = (int) input.Read(buffer1, 0, 8);
          cryptoServiceProvider.IV = buffer1;
          byte[] buffer2 = new byte[8];
          int num3 = (int) input.Read(buffer2, 0, 8);
          bool flag = true;
          foreach (byte num4 in buffer2)
          {
            if ((int) num4 != 0)
            {
              flag = false;
              break;
            }
          }
          // A key field that is all zeros is replaced by the executing assembly's public key
          // token.
          if (flag)
            buffer2 = IOC.GetPublicKeyToken(Assembly.GetExecutingAssembly());
          cryptoServiceProvider.Key = buffer2;
          // The shared buffer is emptied so data from an earlier call can't leak into this result.
          IOC.DecryptedBuffer.Position = 0L;
          IOC.DecryptedBuffer.SetLength(0L);
          ICryptoTransform decryptor = cryptoServiceProvider.CreateDecryptor();
          int inputBlockSize = decryptor.InputBlockSize;
          int outputBlockSize = decryptor.OutputBlockSize;
          byte[] numArray1 = new byte[decryptor.OutputBlockSize];
          byte[] inputBuffer = new byte[decryptor.InputBlockSize];
          int position = (int) input.Position;
          // Whole blocks are decrypted while more than one block remains, and the last block is
          // left for TransformFinalBlock. With 8-byte blocks, a 17-byte header and a 41-byte
          // stream, the loop handles bytes 17 to 32 and the final call handles the last 8.
          for (; position + inputBlockSize < (int) input.Length; position += inputBlockSize)
          {
            input.Read(inputBuffer, 0, inputBlockSize);
            int length = decryptor.TransformBlock(inputBuffer, 0, inputBlockSize, numArray1, 0);
            IOC.DecryptedBuffer.Write(numArray1, 0, length);
          }
          int num5 = (int) input.Read(inputBuffer, 0, (int) input.Length - position);
          byte[] numArray2 = decryptor.TransformFinalBlock(inputBuffer, 0, (int) input.Length - position);
          IOC.DecryptedBuffer.Write(numArray2, 0, numArray2.Length);
          // The decrypted data becomes the source for the deflate step that follows.
          stream = (Stream) IOC.DecryptedBuffer;
          stream.Position = 0L;
          memoryStream = IOC.DecryptedBuffer;
        }
        if (((int) num1 & 8) != 0)
        {
          try
          {
            IOC.InflatedBuffer.Position = 0L;
            IOC.InflatedBuffer.SetLength(0L);
            DeflateStream deflateStream = new DeflateStream(stream, CompressionMode.Decompress);
            ushort num2 = 1000;
            byte[] numArray;
            int count;
            do
            {
              // Reads 1000 bytes at a time and stops at the first read that returns fewer than
              // 1000.
              count = deflateStream.Read(numArray = new byte[(int) num2], 0, (int) num2);
              if (count > 0)
                IOC.InflatedBuffer.Write(numArray, 0, count);
            }
            while (count >= (int) num2);
            // If inflation throws, this line is skipped, and memoryStream keeps whatever it held
            // before.
            memoryStream = IOC.InflatedBuffer;
          }
          catch (Exception ex)
          {
          }
        }
        // ToArray copies the data, so later calls that reuse the shared buffers don't change
        // arrays already returned.
        if (memoryStream != null)
          return memoryStream.ToArray();
        // With neither flag handled, the rest of the input after the flag byte is returned as-is.
        byte[] numArray3 = new byte[input.Length - input.Position];
        int num6 = (int) input.Read(numArray3, 0, numArray3.Length);
        return numArray3;
      }
      finally
      {
        System.Threading.Monitor.Exit(obj);
      }
    }
  }
}
