/*
 * Turns an embedded resource stream into a plain byte array. A flag byte at the start of the
 * stream chooses optional DES decryption and then optional deflate decompression. Decode takes a
 * lock on one shared object because both working buffers are static MemoryStreams reused by every
 * call. The result is copied out with ToArray before the lock is released. When the key bytes read
 * from the stream are all zero, the key comes instead from the executing assembly's public key
 * token, which GetPublicKeyToken parses from the assembly's full name.
 */
using System;
using System.Reflection;
using System.IO;
using System.Text;

namespace A
{

	internal class ResourceDecoder
	{
		static ResourceDecoder()
		{
			ResourceDecoder.DecryptBuffer = null;
			ResourceDecoder.InflateBuffer = null;
			ResourceDecoder.DecryptCapacity = int.MaxValue;
			ResourceDecoder.InflateCapacity = int.MinValue;
			ResourceDecoder.DecryptBuffer = new MemoryStream(0);
			ResourceDecoder.InflateBuffer = new MemoryStream(0);
			ResourceDecoder.SyncRoot = new object();
		}

		/// <summary>
		/// Returns the part of the full name before the first comma, or the whole name when there
		/// is no comma.
		/// </summary>
		private static string GetShortName(Assembly assembly)
		{
			string text = assembly.FullName;
			int num = text.IndexOf(',');
			if (num >= 0)
			{
				text = text.Substring(0, num);
			}
			return text;
		}

		/// <summary>
		/// Parses the 16 hex digits after the token label into 8 bytes in written order: on a
		/// little-endian machine BitConverter yields the long least significant byte first, so
		/// Array.Reverse restores text order. Returns null when the label is missing, when the
		/// value starts with n, or when parsing throws (for example, fewer than 16 characters
		/// remain).
		/// </summary>
		private static byte[] GetPublicKeyToken(Assembly assembly)
		{
			try
			{
				string text = assembly.FullName;
				int num = text.IndexOf("PublicKeyToken=");
				if (num < 0)
				{
					num = text.IndexOf("publickeytoken=");
				}
				if (num < 0)
				{
					return null;
				}
				// 15 is the length of the label, so num now points at the first character of the
				// token value.
				num += 15;
				if (text[num] == 'n' || text[num] == 'N')
				{
					return null;
				}
				string value = text.Substring(num, 16);
				long value2 = long.Parse(value, System.Globalization.NumberStyles.HexNumber);
				byte[] bytes = BitConverter.GetBytes(value2);
				Array.Reverse(bytes);
				return bytes;
			}
			catch
			{
			}
			return null;
		}

		internal static byte[] Decode(Stream input)
		{
			object obj;
			System.Threading.Monitor.Enter(obj = ResourceDecoder.SyncRoot);
			byte[] result;
			try
			{
				Stream stream = input;
				MemoryStream memoryStream = null;
				// A flag value of 2 selects decryption and 8 selects inflation; with neither set,
				// the rest of the stream is returned unchanged.
				ushort num = (ushort)input.ReadByte();
				if ((num & 2) != 0)
				{
					System.Security.Cryptography.DESCryptoServiceProvider descryptoServiceProvider = new System.Security.Cryptography.DESCryptoServiceProvider();
					byte[] array = new byte[8];
					// Stream layout after the flag byte: 8 bytes of IV, then 8 bytes of key, then
					// ciphertext to the end.
					input.Read(array, 0, 8);
					descryptoServiceProvider.IV = array;
					byte[] array2 = new byte[8];
					input.Read(array2, 0, 8);
					bool flag = true;
					int i = 0;
					while (i < array2.Length)
					{
						if (array2[i] != 0)
						{
							flag = false;
							break;
						}
						i++;
					}
					if (flag)
					{
						array2 = ResourceDecoder.GetPublicKeyToken(Assembly.GetExecutingAssembly());
					}
					descryptoServiceProvider.Key = array2;
					if (ResourceDecoder.DecryptBuffer == null)
					{
						if (ResourceDecoder.DecryptCapacity == 2147483647)
						{
							ResourceDecoder.DecryptBuffer.Capacity = (int)input.Length;
						}
						else
						{
							ResourceDecoder.DecryptBuffer.Capacity = ResourceDecoder.DecryptCapacity;
						}
					}
					ResourceDecoder.DecryptBuffer.Position = 0L;
					System.Security.Cryptography.ICryptoTransform cryptoTransform = descryptoServiceProvider.CreateDecryptor();
					int inputBlockSize = cryptoTransform.InputBlockSize;
					byte[] array3 = new byte[cryptoTransform.OutputBlockSize];
					byte[] array4 = new byte[cryptoTransform.InputBlockSize];
					int j = (int)input.Position;
					// Whole blocks are transformed only while at least one byte remains after
					// them, so the last block always goes to TransformFinalBlock, which removes
					// padding. Example: with 8-byte blocks, j starting at 17 and a length of 41,
					// the loop handles 17 and 25 and stops at 33, and the final call takes 8
					// bytes.
					for (; j + inputBlockSize < input.Length; j += inputBlockSize)
					{
						input.Read(array4, 0, inputBlockSize);
						int count = cryptoTransform.TransformBlock(array4, 0, inputBlockSize, array3, 0);
						ResourceDecoder.DecryptBuffer.Write(array3, 0, count);
					}
					input.Read(array4, 0, (int)(input.Length - j));
					byte[] array5 = cryptoTransform.TransformFinalBlock(array4, 0, (int)(input.Length - j));
					ResourceDecoder.DecryptBuffer.Write(array5, 0, array5.Length);
					// The decrypted bytes become the inflate input, rewound to the start.
					stream = ResourceDecoder.DecryptBuffer;
					stream.Position = 0L;
					memoryStream = ResourceDecoder.DecryptBuffer;
				}
				if ((num & 8) != 0)
				{
					try
					{
						if (ResourceDecoder.InflateBuffer == null)
						{
							if (ResourceDecoder.InflateCapacity == -2147483648)
							{
								ResourceDecoder.InflateBuffer.Capacity = (int)stream.Length * 2;
							}
							else
							{
								ResourceDecoder.InflateBuffer.Capacity = ResourceDecoder.InflateCapacity;
							}
						}
						ResourceDecoder.InflateBuffer.Position = 0L;
						System.IO.Compression.DeflateStream deflateStream = new System.IO.Compression.DeflateStream(stream, System.IO.Compression.CompressionMode.Decompress);
						int num4 = 1000;
						byte[] array6 = new byte[num4];
						int num5;
						// Reading stops after the first read that returns fewer than 1000 bytes.
						do
						{
							num5 = deflateStream.Read(array6, 0, num4);
							if (num5 > 0)
							{
								ResourceDecoder.InflateBuffer.Write(array6, 0, num5);
							}
						}
						while (num5 >= num4);
						memoryStream = ResourceDecoder.InflateBuffer;
					}
					catch (Exception)
					{
					}
				}
				// If inflation threw, memoryStream still points at the decrypt buffer, or is null,
				// in which case the input is read from its current position.
				if (memoryStream != null)
				{
					result = memoryStream.ToArray();
				}
				else
				{
					byte[] array7 = new byte[input.Length - input.Position];
					input.Read(array7, 0, array7.Length);
					result = array7;
				}
			}
			finally
			{
				System.Threading.Monitor.Exit(obj);
			}
			return result;
		}

		/// <summary>
		/// Serializes Decode, because the two buffers below are static and shared across calls.
		/// </summary>
		private static readonly object SyncRoot;

		private static readonly int DecryptCapacity;

		private static readonly int InflateCapacity;

		private static readonly MemoryStream DecryptBuffer;

		private static readonly MemoryStream InflateBuffer;
	}

	internal enum ResourceFlag
	{
		None,
		First,
		Second,
		Third,
		Fourth,
		Fifth
	}
}
