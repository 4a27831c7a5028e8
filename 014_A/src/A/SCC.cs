/*
 * Reads TIFF files: it recognizes TIFF streams, counts pages, reads IFD metadata trees, builds
 * per-page info objects (HCC) and decodes strips or tiles through registered codecs. Static tables
 * built once in the static constructor map each TIFF field type (XBC) to a native data type and a
 * byte size. The BMB, CMB and DMB helpers use the field type and the stream byte order to turn raw
 * IFD field bytes into typed values and back. The constructor must run IQ and XQ before PP is
 * called, because PP reads back by name the parameters XQ registers. RP builds the HCC that TP and
 * VP then take as their info, and TP picks a codec from PN by compression.
 */
using System;
using System.Collections;
using System.IO;

using ImageGear.Core;
using ImageGear.Formats;
using ImageGear.Formats.TIF;

namespace A
{
	internal partial class SCC : LY
	{
		/// <summary>
		/// Builds the field-type tables once. CH keeps declaration order for the linear scans in
		/// YLB and AMB. NN and ON are separate copies of CH, sorted by comparers D and E, for the
		/// binary searches in WLB and XLB.
		/// </summary>
		static SCC()
		{
			// Each entry pairs a TIFF field type with its native data type and its size in bytes
			// per element. For example, Rational takes 8 bytes and Short-like UIU4 takes 2.
			SCC.CH = new SCC.UBC[]
			{
				new SCC.UBC(SCC.XBC.A, ImGearNativeDataTypes.Byte, 1),
				new SCC.UBC(SCC.XBC.B, ImGearNativeDataTypes.Ascii, 1),
				new SCC.UBC(SCC.XBC.C, ImGearNativeDataTypes.UIU4, 2),
				new SCC.UBC(SCC.XBC.D, ImGearNativeDataTypes.UnsignedLong, 4),
				new SCC.UBC(SCC.XBC.E, ImGearNativeDataTypes.Rational, 8),
				new SCC.UBC(SCC.XBC.F, ImGearNativeDataTypes.Ignored, 1),
				new SCC.UBC(SCC.XBC.H, ImGearNativeDataTypes.SignedShort, 2),
				new SCC.UBC(SCC.XBC.I, ImGearNativeDataTypes.SignedLong, 4),
				new SCC.UBC(SCC.XBC.J, ImGearNativeDataTypes.SignedRational, 8),
				new SCC.UBC(SCC.XBC.K, ImGearNativeDataTypes.Float, 4),
				new SCC.UBC(SCC.XBC.L, ImGearNativeDataTypes.Double, 8),
				new SCC.UBC(SCC.XBC.G, ImGearNativeDataTypes.Undefined, 1)
			};
			// Tags treated as metadata rather than image structure. The list is sorted in place
			// further down, so the order written here carries no meaning.
			SCC.QN = new ImGearTIFTagIDs[]
			{
				ImGearTIFTagIDs.DocumentName,
				ImGearTIFTagIDs.ImageDescription,
				ImGearTIFTagIDs.Make,
				ImGearTIFTagIDs.Model,
				ImGearTIFTagIDs.PageName,
				ImGearTIFTagIDs.Software,
				ImGearTIFTagIDs.DateTime,
				ImGearTIFTagIDs.Artist,
				ImGearTIFTagIDs.HostComputer,
				ImGearTIFTagIDs.TargetPrinter,
				ImGearTIFTagIDs.Copyright,
				ImGearTIFTagIDs.XMP,
				ImGearTIFTagIDs.IPTC,
				ImGearTIFTagIDs.Photoshop,
				ImGearTIFTagIDs.ExifIFD,
				ImGearTIFTagIDs.PrivateMetadata
			};
			SCC.RN = new ImGearTIFTagIDs[]
			{
				ImGearTIFTagIDs.Padding
			};
			// QN is sorted in place, so it can be searched with Array.BinarySearch.
			Array.Sort<ImGearTIFTagIDs>(SCC.QN);
			// The arrays are copied before sorting, so CH keeps its declaration order and the
			// first-match lookups that depend on it are not changed.
			SCC.NN = new SCC.UBC[SCC.CH.Length];
			Array.Copy(SCC.CH, SCC.NN, SCC.CH.Length);
			Array.Sort<SCC.UBC>(SCC.NN, SCC.UBC.D);
			SCC.ON = new SCC.UBC[SCC.CH.Length];
			Array.Copy(SCC.CH, SCC.ON, SCC.CH.Length);
			Array.Sort<SCC.UBC>(SCC.ON, SCC.UBC.E);
		}

		/// <summary>
		/// Sets the format identity (IQ) and the default control parameters (XQ), then registers
		/// the codecs. IMB adds each codec to PN, which HMB scans in insertion order, so the first
		/// codec of a given kind wins.
		/// </summary>
		public SCC()
		{
			this.IQ();
			this.XQ();
			this.IMB(new DDC());
			this.IMB(new NDC());
			this.IMB(new WCC());
			this.IMB(new HDC());
			this.IMB(new YDC());
			this.GOB(new EDC());
			this.GOB(new ODC());
			this.GOB(new IDC());
			this.GOB(new XCC());
			this.GOB(new ZDC());
		}

		/// <summary>
		/// Finds the CH entry for a field type by binary search over NN. The search must use
		/// comparer D, the same comparer that sorted NN, or BinarySearch gives no reliable result.
		/// Returns null when the type has no entry.
		/// </summary>
		private static SCC.UBC WLB(SCC.XBC tagType)
		{
			SCC.UBC result = null;
			SCC.UBC key = new SCC.UBC(tagType, ImGearNativeDataTypes.Ignored, 0);
			int index = Array.BinarySearch<SCC.UBC>(SCC.NN, key, SCC.UBC.D);
			if (index >= 0)
			{
				result = SCC.NN[index];
			}
			return result;
		}

		/// <summary>
		/// Same lookup as WLB, but keyed by native data type over ON with comparer E, the comparer
		/// that sorted ON. Returns null when the data type has no entry.
		/// </summary>
		private static SCC.UBC XLB(ImGearNativeDataTypes dataType)
		{
			SCC.UBC result = null;
			SCC.UBC key = new SCC.UBC(SCC.XBC.G, dataType, 0);
			int index = Array.BinarySearch<SCC.UBC>(SCC.ON, key, SCC.UBC.E);
			if (index >= 0)
			{
				result = SCC.ON[index];
			}
			return result;
		}

		/// <summary>
		/// Linear scan of CH in declaration order. An unknown field type yields
		/// default(ImGearNativeDataTypes) rather than an error.
		/// </summary>
		private static ImGearNativeDataTypes YLB(SCC.XBC tagType)
		{
			ImGearNativeDataTypes result = default(ImGearNativeDataTypes);
			foreach (SCC.UBC ubc in SCC.CH)
			{
				if (ubc.A == tagType)
				{
					result = ubc.B;
					break;
				}
			}
			return result;
		}

		/// <summary>
		/// Works out the strip or tile grid from the options and writes the derived counts back
		/// into options. IC and JC are sizes; KC and LC are counts. Either pair is derived from the
		/// other by ceiling division. Example in RowsPerStrip mode: width 100 with IC 10 gives KC =
		/// 99/10+1 = 10. Zero sizes or counts are raised to 1 first to avoid division by zero. Any
		/// other strip mode returns false and leaves columns and rows at the width and height.
		/// </summary>
		private static bool ZLB(SCC.KCC options, int width, int height, out int columns, out int rows)
		{
			bool result = false;
			rows = height;
			columns = width;
			if (options.YB == ImGearStripModes.RowsPerStrip)
			{
				result = true;
				if (options.IC == 0)
				{
					options.IC = 1;
				}
				// (n-1)/d+1 is ceil(n/d) for n >= 1. A width of 0 still gives 1, because -1/d
				// truncates to 0.
				options.KC = (width - 1) / options.IC + 1;
				if (options.JC == 0)
				{
					options.JC = 1;
				}
				options.LC = (height - 1) / options.JC + 1;
				rows = options.LC;
				columns = options.KC;
			}
			else if (options.YB == ImGearStripModes.StripsPerImage)
			{
				result = true;
				if (options.KC == 0)
				{
					options.KC = 1;
				}
				options.IC = (width - 1) / options.KC + 1;
				if (options.LC == 0)
				{
					options.LC = 1;
				}
				options.JC = (height - 1) / options.LC + 1;
				rows = options.LC;
				columns = options.KC;
			}
			return result;
		}

		/// <summary>
		/// Returns the first CH entry whose native data type matches, or null. Declaration order
		/// decides which entry wins if two share a data type.
		/// </summary>
		private static SCC.UBC AMB(ImGearNativeDataTypes dataType)
		{
			SCC.UBC result = null;
			foreach (SCC.UBC ubc in SCC.CH)
			{
				if (ubc.B == dataType)
				{
					result = ubc;
					break;
				}
			}
			return result;
		}

		/// <summary>
		/// Decodes a value that arrived packed in a four-byte IFD value field as an int. With more
		/// than one element, the int is turned back into bytes and the byte-array overload does the
		/// work. With a single element, the order decides which end holds it. Under ABB.A the low
		/// bits are used, so value 0x12345678 gives byte 0x78. Under the other order the top bits
		/// are used, so the same value gives byte 0x12.
		/// </summary>
		private static object BMB(SCC.XBC tagType, int count, ABB byteOrder, int value)
		{
			object obj = null;
			if (count > 1)
			{
				byte[] bytes = CBB.P(value, byteOrder);
				obj = SCC.BMB(tagType, count, byteOrder, bytes);
			}
			else
			{
				switch (tagType)
				{
				case SCC.XBC.A:
				default:
					if (byteOrder == ABB.A)
					{
						obj = (byte)value;
					}
					else
					{
						obj = (byte)(value >> 24);
					}
					break;
				case SCC.XBC.B:
					if (byteOrder == ABB.A)
					{
						obj = Convert.ToString((byte)value);
					}
					else
					{
						obj = Convert.ToString((byte)(value >> 24));
					}
					break;
				case SCC.XBC.C:
				case SCC.XBC.H:
					if (byteOrder == ABB.A)
					{
						obj = (short)value;
					}
					else
					{
						obj = (short)(value >> 16);
					}
					break;
				case SCC.XBC.D:
				case SCC.XBC.I:
					obj = value;
					break;
				// A rational needs 8 bytes and cannot come from a four-byte field, so a
				// zero-over-one value is returned with a warning instead of throwing.
				case SCC.XBC.E:
				case SCC.XBC.J:
					obj = new ImGearRationalInt(0, 1);
					ImGearWarning.D(ImGearErrorCodes.RationalUnavailable, GFC.B(28455));
					break;
				case SCC.XBC.K:
					// Reinterprets the int's bits as a float; no numeric conversion takes place.
					obj = System.BitConverter.ToSingle(System.BitConverter.GetBytes(value), 0);
					break;
				// A double never fits in four bytes, so obj stays null and the UnsupportedForTIFF
				// error below is raised.
				case SCC.XBC.L:
					break;
				}
			}
			if (obj == null)
			{
				ImGearException.ThrowError(ImGearErrorCodes.UnsupportedForTIFF);
			}
			return obj;
		}

		/// <summary>
		/// Decodes count elements of the given field type from raw bytes. For numeric types, count
		/// is first clamped to what the buffer holds: count 5 for a short type with 8 bytes becomes
		/// 4, so the buffer is never over-read. Rational, float and double results are unwrapped to
		/// a single value when exactly one element remains.
		/// </summary>
		private static object BMB(SCC.XBC tagType, int count, ABB byteOrder, byte[] data)
		{
			object obj = null;
			switch (tagType)
			{
			case SCC.XBC.A:
			default:
				// For byte and unknown types, a buffer of the wrong length is passed through RAB.K
				// with the expected count before it is returned.
				if (count != data.Length)
				{
					data = (byte[])RAB.K(data, count);
				}
				obj = data;
				break;
			case SCC.XBC.B:
				obj = IBB.F(count, data, 0);
				break;
			case SCC.XBC.C:
			case SCC.XBC.H:
				// Short-sized and long-sized types are returned as RAB builds them, without the
				// single-element unwrapping used for the later cases.
				count = Math.Min(count, data.Length / 2);
				obj = RAB.C(count, data, 0, byteOrder);
				break;
			case SCC.XBC.D:
			case SCC.XBC.I:
				count = Math.Min(count, data.Length / 4);
				obj = RAB.E(count, data, 0, byteOrder);
				break;
			case SCC.XBC.E:
			case SCC.XBC.J:
			{
				count = Math.Min(count, data.Length / 8);
				ImGearRationalInt[] rationals = RAB.I(count, data, 0, byteOrder);
				if (count == 1)
				{
					obj = rationals[0];
				}
				else
				{
					obj = rationals;
				}
				break;
			}
			case SCC.XBC.K:
			{
				count = Math.Min(count, data.Length / 4);
				float[] floats = RAB.G(count, data, 0);
				if (count == 1)
				{
					obj = floats[0];
				}
				else
				{
					obj = floats;
				}
				break;
			}
			case SCC.XBC.L:
			{
				count = Math.Min(count, data.Length / 8);
				double[] doubles = RAB.H(count, data, 0);
				if (count == 1)
				{
					obj = doubles[0];
				}
				else
				{
					obj = doubles;
				}
				break;
			}
			}
			if (obj == null)
			{
				ImGearException.ThrowError(ImGearErrorCodes.UnsupportedForTIFF);
			}
			return obj;
		}

		/// <summary>
		/// Packs a value into the int used for a four-byte IFD value field; it is the inverse of
		/// the int overload of BMB. Arrays, strings and multi-element values are encoded by DMB and
		/// then read back as an int in the stream order. The encoded bytes must fit in four,
		/// because CopyTo throws when the source is longer than the buffer. Single small values are
		/// shifted to the high end for the non-ABB.A order: byte 0x12 becomes 0x12000000.
		/// </summary>
		private static int CMB(SCC.XBC tagType, int count, ABB byteOrder, object value)
		{
			int result = 0;
			if (count > 1 || value is Array || value is string)
			{
				byte[] bytes = SCC.DMB(tagType, count, byteOrder, value);
				byte[] buffer = new byte[4];
				bytes.CopyTo(buffer, 0);
				result = CBB.G(buffer, 0, byteOrder);
			}
			else if (value is byte)
			{
				if (byteOrder == ABB.A)
				{
					result = (int)((byte)value);
				}
				else
				{
					result = (int)((byte)value) << 24;
				}
			}
			else if (value is sbyte)
			{
				if (byteOrder == ABB.A)
				{
					result = (int)((sbyte)value);
				}
				else
				{
					result = (int)((sbyte)value) << 24;
				}
			}
			else if (value is string)
			{
				if (byteOrder == ABB.A)
				{
					result = (int)Convert.ToByte((string)value);
				}
				else
				{
					result = (int)Convert.ToByte((string)value) << 24;
				}
			}
			else if (value is ushort)
			{
				if (byteOrder == ABB.A)
				{
					result = (int)((ushort)value);
				}
				else
				{
					result = (int)((ushort)value) << 16;
				}
			}
			else if (value is short)
			{
				if (byteOrder == ABB.A)
				{
					result = (int)((short)value);
				}
				else
				{
					result = (int)((short)value) << 16;
				}
			}
			else if (value is uint)
			{
				result = (int)((uint)value);
			}
			else if (value is int)
			{
				result = (int)value;
			}
			else if (value is ImGearRationalInt)
			{
				// Rationals and doubles need eight bytes and cannot be packed into an int, so both
				// are rejected.
				ImGearException.ThrowError(ImGearErrorCodes.UnsupportedForTIFF);
			}
			else if (value is float)
			{
				// Stores the float's IEEE bit pattern unchanged.
				result = System.BitConverter.ToInt32(System.BitConverter.GetBytes((float)value), 0);
			}
			else if (value is double)
			{
				ImGearException.ThrowError(ImGearErrorCodes.UnsupportedForTIFF);
			}
			else
			{
				ImGearException.ThrowError(ImGearErrorCodes.UnsupportedForTIFF, GFC.B(28619) + value.GetType().ToString() + GFC.B(28666));
			}
			return result;
		}

		/// <summary>
		/// Encodes a value into the byte layout of an IFD field, in the given byte order. Array
		/// encodings are sized from count rather than from the array length, so count times the
		/// element size gives the byte total: 3 rationals give 3*4*2 = 24 bytes. Types not listed
		/// raise UnsupportedForTIFF.
		/// </summary>
		private static byte[] DMB(SCC.XBC tagType, int count, ABB byteOrder, object value)
		{
			byte[] result = null;
			if (value is ImGearRationalInt)
			{
				result = new byte[8];
				CBB.O((ImGearRationalInt)value, result, 0, byteOrder);
			}
			else if (value is ImGearRationalUInt)
			{
				result = new byte[8];
				CBB.O((ImGearRationalUInt)value, result, 0, byteOrder);
			}
			else if (value is double)
			{
				result = new byte[8];
				CBB.O((double)value, result, 0);
			}
			else if (value is byte[])
			{
				result = (byte[])value;
			}
			else if (value is sbyte[])
			{
				result = new byte[count];
				((sbyte[])value).CopyTo(result, 0);
			}
			else if (value is string)
			{
				string text = (string)value;
				// TIFF ASCII values end with a NUL. One is appended unless the text already ends
				// with one, so an empty string becomes a single NUL.
				if (text.Length == 0 || text[text.Length - 1] != '\0')
				{
					text += '\0';
				}
				result = IBB.A(text);
			}
			else if (value is ushort[])
			{
				result = RAB.A(count * 2, (ushort[])value, 0, byteOrder);
			}
			else if (value is short[])
			{
				result = RAB.A(count * 2, (short[])value, 0, byteOrder);
			}
			else if (value is uint[])
			{
				result = RAB.A(count * 4, (uint[])value, 0, byteOrder);
			}
			else if (value is int[])
			{
				result = RAB.A(count * 4, (int[])value, 0, byteOrder);
			}
			else if (value is ImGearRationalInt[])
			{
				result = RAB.A(count * 4 * 2, (ImGearRationalInt[])value, 0, byteOrder);
			}
			else if (value is ImGearRationalUInt[])
			{
				result = RAB.A(count * 4 * 2, (ImGearRationalUInt[])value, 0, byteOrder);
			}
			else if (value is float[])
			{
				result = RAB.A(count * 4, (float[])value, 0, byteOrder);
			}
			else if (value is double[])
			{
				result = RAB.A(count * 8, (double[])value, 0, byteOrder);
			}
			else
			{
				ImGearException.ThrowError(ImGearErrorCodes.UnsupportedForTIFF, GFC.B(28619) + value.GetType().ToString() + GFC.B(28666));
			}
			return result;
		}

		/// <summary>
		/// Widens a short, int or byte tag value to int, keeping the sign of a short. Any other
		/// type, including arrays and null, yields 0.
		/// </summary>
		public static int WEB(object value)
		{
			if (value is short)
			{
				return (int)((short)value);
			}
			if (value is int)
			{
				return (int)value;
			}
			if (value is byte)
			{
				return (int)((byte)value);
			}
			return 0;
		}

		/// <summary>
		/// Treats a short as unsigned 16-bit, so -1 gives 65535. An int is reinterpreted, so -1
		/// gives 4294967295. Other types yield 0.
		/// </summary>
		public static uint EMB(object value)
		{
			if (value is short)
			{
				return (uint)((ushort)((short)value));
			}
			if (value is int)
			{
				return (uint)((int)value);
			}
			return 0U;
		}

		/// <summary>
		/// Normalizes a scalar or an array tag value to a fresh int array. When dataType is UIU4,
		/// shorts are read as unsigned: -2 becomes 65534 instead of -2. An int array is cloned, so
		/// callers may change the result without touching the tag. Other types return null.
		/// </summary>
		public static int[] FMB(object value, object dataType = null)
		{
			int[] result = null;
			if (value is short)
			{
				if (dataType is ImGearNativeDataTypes && (ImGearNativeDataTypes)dataType == ImGearNativeDataTypes.UIU4)
				{
					result = new int[]
					{
						(int)((ushort)((short)value))
					};
				}
				else
				{
					result = new int[]
					{
						(int)((short)value)
					};
				}
			}
			else if (value is int)
			{
				result = new int[]
				{
					(int)value
				};
			}
			else if (value is short[])
			{
				short[] shorts = (short[])value;
				int length = shorts.GetLength(0);
				result = new int[length];
				if (dataType is ImGearNativeDataTypes && (ImGearNativeDataTypes)dataType == ImGearNativeDataTypes.UIU4)
				{
					for (int i = 0; i < length; i++)
					{
						result[i] = (int)((ushort)shorts[i]);
					}
				}
				else
				{
					for (int j = 0; j < length; j++)
					{
						result[j] = (int)shorts[j];
					}
				}
			}
			else if (value is int[])
			{
				result = (int[])((int[])value).Clone();
			}
			return result;
		}

		/// <summary>
		/// Converts a short or byte scalar or array into a new short array; bytes widen without
		/// sign, and a short array is cloned. Other types return null.
		/// </summary>
		public static short[] GMB(object value)
		{
			short[] result = null;
			if (value is short)
			{
				result = new short[]
				{
					(short)value
				};
			}
			else if (value is short[])
			{
				result = (short[])((short[])value).Clone();
			}
			else if (value is byte)
			{
				result = new short[]
				{
					(short)((byte)value)
				};
			}
			else if (value is byte[])
			{
				byte[] bytes = (byte[])value;
				result = new short[bytes.Length];
				for (int i = 0; i < result.Length; i++)
				{
					result[i] = (short)bytes[i];
				}
			}
			return result;
		}

		/// <summary>
		/// Scans PN in registration order and hands decoding to the first MCC whose kind B equals
		/// codecType. The enumerator is disposed even when the codec throws. If no codec of that
		/// kind is registered, UnsupportedTIFFFormat is raised.
		/// </summary>
		private SCC.NCC HMB(SCC.LCC codecType, ImGearDIB dib, SCC.HCC info, VDB stream, TZ decoder)
		{
			IEnumerator enumerator = this.PN.GetEnumerator();
			try
			{
				while (enumerator.MoveNext())
				{
					SCC.MCC codec = enumerator.Current as SCC.MCC;
					if (codec != null && codec.B == codecType)
					{
						return codec.A(dib, info, stream, decoder);
					}
				}
			}
			finally
			{
				IDisposable disposable = enumerator as IDisposable;
				if (disposable != null)
				{
					disposable.Dispose();
				}
			}
			ImGearException.ThrowError(ImGearErrorCodes.UnsupportedTIFFFormat, GFC.B(28669) + codecType.ToString() + GFC.B(28666));
			return null;
		}

		internal void IMB(SCC.MCC codec)
		{
			int index = this.PN.Add(codec);
		}

		/// <summary>
		/// Detection without metadata is not supported by this handler and always raises an error.
		/// </summary>
		public override bool JP(VDB stream)
		{
			ImGearException.ThrowError(ImGearErrorCodes.UnsupportedForTIFF, GFC.B(28728));
			return false;
		}

		/// <summary>
		/// Accepts the stream at once when the caller's metadata head is a TIF tree. Otherwise it
		/// checks for the TIFF byte-order mark. Both marks consist of two equal bytes, so reading
		/// them in ABB.A order gives the same number either way. A TIFF-like header is still
		/// rejected when LB returns 188.
		/// </summary>
		public override bool JP(VDB stream, ref CY metadata)
		{
			bool result = false;
			if (metadata.A != null)
			{
				ImGearMetadataNode head = metadata.A;
				if (head.Child is ImGearMetadataTree)
				{
					if (head.Format == ImGearMetadataFormats.ImGearMetadataTIF)
					{
						result = true;
					}
				}
			}
			if (!result)
			{
				byte[] header = new byte[2];
				if (stream.NB(header, 0, 2) == 2)
				{
					short byteOrderMark = CBB.C(header, 0, ABB.A);
					if (byteOrderMark == 18761 || byteOrderMark == 19789)
					{
						byte jpegXrMarker = 188;
						if (stream.LB() != jpegXrMarker)
						{
							result = true;
						}
					}
				}
			}
			return result;
		}

		/// <summary>
		/// Counts pages. The stream is rewound to offset 0 first, because FCC.P walks the IFD chain
		/// from the file header. QC from TIFF options decides whether the flag passed as
		/// includeReduced is set.
		/// </summary>
		public override int WO(VDB stream, BY options)
		{
			SCC.FCC fcc = new SCC.FCC();
			SCC.KCC kcc = options as SCC.KCC;
			bool includeReduced = false;
			if (kcc != null)
			{
				includeReduced = kcc.QC;
			}
			stream.OB(0L, RDB.A);
			fcc.P(stream, true, includeReduced);
			fcc.Q();
			return fcc.L;
		}

		/// <summary>
		/// Sets the format identity fields read by the base class.
		/// </summary>
		private void IQ()
		{
			this.A = ImGearFormats.TIFF;
			this.B = GFC.B(28880);
			this.C = GFC.B(28889);
			this.D = GFC.B(28938);
			this.F = GFC.B(28963);
		}

		/// <summary>
		/// Registers every control parameter with its default. PP reads each one back by the same
		/// name and casts it to the type given here, so a name or type change must be made in both
		/// places.
		/// </summary>
		private void XQ()
		{
			this.G.B(new ImGearControlParameter(GFC.B(28984), false));
			this.G.B(new ImGearControlParameter(GFC.B(29003), ImGearFillOrder.NormalOrder));
			this.G.B(new ImGearControlParameter(GFC.B(29022), ImGearPhotoInterpretations.WhiteIsZero));
			this.G.B(new ImGearControlParameter(GFC.B(29045), true));
			this.G.B(new ImGearControlParameter(GFC.B(29080), ImGearStripModes.StripSize));
			this.G.B(new ImGearControlParameter(GFC.B(29099), 32768));
			this.G.B(new ImGearControlParameter(GFC.B(6438), 1));
			this.G.B(new ImGearControlParameter(GFC.B(29130), ImGearCompressions.PackBits));
			this.G.B(new ImGearControlParameter(GFC.B(29167), 10));
			this.G.B(new ImGearControlParameter(GFC.B(29188), 10));
			this.G.B(new ImGearControlParameter(GFC.B(29209), 64));
			this.G.B(new ImGearControlParameter(GFC.B(29228), 64));
			this.G.B(new ImGearControlParameter(GFC.B(29249), false));
			this.G.B(new ImGearControlParameter(GFC.B(29278), false));
			this.G.B(new ImGearControlParameter(GFC.B(29299), ""));
			this.G.B(new ImGearControlParameter(GFC.B(29320), false));
			this.G.B(new ImGearControlParameter(GFC.B(29341), true));
			this.G.B(new ImGearControlParameter(GFC.B(29354), false));
			this.G.B(new ImGearControlParameter(GFC.B(4137), false));
			this.G.B(new ImGearControlParameter(GFC.B(4170), true));
			this.G.B(new ImGearControlParameter(GFC.B(29399), true));
			this.G.B(new ImGearControlParameter(GFC.B(29462), ImGearTIFFBitonalPaletteMode.LEGACY));
			this.G.B(new ImGearControlParameter(GFC.B(29499), false));
		}

		/// <summary>
		/// Builds a TIFF option set from the current control parameter values. For example, IC
		/// starts at 10 and KC at 64, the values ZLB later derives from.
		/// </summary>
		public override BY PP()
		{
			return new SCC.KCC
			{
				UB = (bool)this.G.GetByName(GFC.B(28984)).Value,
				VB = (ImGearFillOrder)this.G.GetByName(GFC.B(29003)).Value,
				WB = (ImGearPhotoInterpretations)this.G.GetByName(GFC.B(29022)).Value,
				XB = (bool)this.G.GetByName(GFC.B(29045)).Value,
				YB = (ImGearStripModes)this.G.GetByName(GFC.B(29080)).Value,
				AC = (int)this.G.GetByName(GFC.B(6438)).Value,
				ZB = (int)this.G.GetByName(GFC.B(29099)).Value,
				BC = (ImGearCompressions)this.G.GetByName(GFC.B(29130)).Value,
				IC = (int)this.G.GetByName(GFC.B(29167)).Value,
				LC = (int)this.G.GetByName(GFC.B(29228)).Value,
				JC = (int)this.G.GetByName(GFC.B(29188)).Value,
				KC = (int)this.G.GetByName(GFC.B(29209)).Value,
				DC = (bool)this.G.GetByName(GFC.B(29249)).Value,
				EC = (bool)this.G.GetByName(GFC.B(29278)).Value,
				NC = (string)this.G.GetByName(GFC.B(29299)).Value,
				FC = (bool)this.G.GetByName(GFC.B(29320)).Value,
				GC = (bool)this.G.GetByName(GFC.B(29341)).Value,
				MB = (bool)this.G.GetByName(GFC.B(4137)).Value,
				NB = (bool)this.G.GetByName(GFC.B(4170)).Value,
				OC = (bool)this.G.GetByName(GFC.B(29399)).Value,
				PC = (ImGearTIFFBitonalPaletteMode)this.G.GetByName(GFC.B(29462)).Value,
				QC = (bool)this.G.GetByName(GFC.B(29499)).Value,
				MC = (bool)this.G.GetByName(GFC.B(29354)).Value
			};
		}

		/// <summary>
		/// Parses all IFDs into a metadata tree starting at the current position. The stream is
		/// then sought back to where it started, so a following read is not affected by metadata
		/// parsing.
		/// </summary>
		public override ImGearMetadataHead FP(VDB stream, ImGearLoadOptions loadOptions)
		{
			long startPosition = stream.GB;
			KY ky = this.CQ(stream, true, this.PP());
			ImGearMetadataHead imGearMetadataHead = new ImGearMetadataHead(ImGearMetadataFormats.ImGearMetadataTIF);
			imGearMetadataHead.Child = ky.N;
			long position = stream.OB(startPosition, RDB.A);
			return imGearMetadataHead;
		}

		/// <summary>
		/// Unlike WO, this does not rewind, so parsing starts at the stream's current position.
		/// </summary>
		public override KY CQ(VDB stream, bool option, BY options)
		{
			SCC.FCC fcc = new SCC.FCC();
			bool includeReduced = false;
			SCC.KCC kcc = options as SCC.KCC;
			if (kcc != null)
			{
				includeReduced = kcc.QC;
			}
			fcc.P(stream, true, includeReduced);
			fcc.Q();
			return fcc;
		}

		/// <summary>
		/// Tells whether a tree describes a reduced-resolution image: bit 0 of NewSubfileType is
		/// set, or, when that tag is absent, a short SubfileType equals 2. NewSubfileType takes
		/// priority when both are present.
		/// </summary>
		private bool JMB(ImGearMetadataTree tree)
		{
			bool result = false;
			ImGearMetadataLeaf leaf = tree.Children.L(ImGearTIFTagIDs.NewSubfileType);
			if (leaf != null)
			{
				result = ((SCC.WEB(leaf.Data) & 1) == 1);
			}
			else
			{
				leaf = tree.Children.L(ImGearTIFTagIDs.SubfileType);
				if (leaf != null && leaf.Data is short)
				{
					result = (SCC.WEB(leaf.Data) == 2);
				}
			}
			return result;
		}

		/// <summary>
		/// Reads a TIFF structure embedded at offset: it sets the stream byte order from the mark,
		/// then seeks to the first IFD. The IFD offset is relative to the embedded header, hence
		/// ifdOffset + offset. An unknown mark returns null. The tree is cloned, so the result does
		/// not share nodes with the temporary HCC.
		/// </summary>
		public ImGearMetadataTree KMB(VDB stream, long offset)
		{
			stream.OB(offset, RDB.A);
			short byteOrderMark = stream.DC();
			if (byteOrderMark == 18761)
			{
				stream.BC = ABB.A;
			}
			else
			{
				if (byteOrderMark != 19789)
				{
					return null;
				}
				stream.BC = ABB.B;
			}
			short version = stream.DC();
			long ifdOffset = stream.FC();
			SCC.KCC kcc = (SCC.KCC)this.PP();
			SCC.HCC hcc = new SCC.HCC();
			stream.OB(ifdOffset + offset, RDB.A);
			hcc.ZO(stream, kcc, new ImGearLoadOptions(), (int)offset);
			return (ImGearMetadataTree)((ImGearMetadataNode)hcc.AL).Clone();
		}

		/// <summary>
		/// Switches the stream byte order to the one named by the tree's ExifByteOrder tag. A
		/// missing tree or tag, or any other value, leaves the order unchanged.
		/// </summary>
		private void LMB(ImGearMetadataTree tree, VDB stream)
		{
			if (tree != null)
			{
				ImGearMetadataLeaf leaf = this.JY(tree, ImGearTIFTagIDs.ExifByteOrder);
				if (leaf != null)
				{
					short byteOrderMark = (short)SCC.WEB(leaf.Data);
					if (byteOrderMark == 18761)
					{
						stream.BC = ABB.A;
						return;
					}
					if (byteOrderMark == 19789)
					{
						stream.BC = ABB.B;
					}
				}
			}
		}

		/// <summary>
		/// Page reading without metadata and load options is unsupported and always raises an
		/// error.
		/// </summary>
		public override IY RP(VDB stream, int pageIndex, bool option, BY options)
		{
			ImGearException.ThrowError(ImGearErrorCodes.UnsupportedForTIFF, GFC.B(28728));
			return null;
		}

		/// <summary>
		/// For page 0 with a non-empty TIF metadata tree, the info is built from that tree instead
		/// of re-parsing the IFDs. A reduced-resolution tree is skipped unless QC is set or no TIFF
		/// options were given. Otherwise the IFD chain is walked just far enough for pageIndex.
		/// Asking for page 3 of a two-page file raises FileIndexOutOfRange. The stream is then
		/// sought to that page's IFD before the info is read.
		/// </summary>
		public override IY RP(VDB stream, int pageIndex, bool option, BY options, CY metadata, ImGearLoadOptions loadOptions)
		{
			IY iy = null;
			SCC.KCC kcc = options as SCC.KCC;
			if (metadata.A != null && pageIndex == 0)
			{
				ImGearMetadataNode head = metadata.A;
				if (head.Child is ImGearMetadataTree)
				{
					if (head.Format == ImGearMetadataFormats.ImGearMetadataTIF)
					{
						ImGearMetadataTree imGearMetadataTree = (ImGearMetadataTree)metadata.A.Child;
						if (imGearMetadataTree.Children.Count != 0)
						{
							if (kcc == null || kcc.QC || !this.JMB(imGearMetadataTree))
							{
								iy = this.MMB(stream, kcc, imGearMetadataTree);
							}
							if (iy != null && metadata.B != null)
							{
								// Only after the fast path succeeds, the byte order from the
								// second metadata tree is applied to the stream.
								this.LMB((ImGearMetadataTree)metadata.B.Child, stream);
							}
						}
					}
				}
			}
			if (iy == null)
			{
				SCC.FCC fcc = new SCC.FCC();
				long position = stream.OB(0L, RDB.A);
				fcc.P(stream, true, pageIndex + 1, kcc != null && kcc.QC);
				if (pageIndex >= fcc.L)
				{
					ImGearException.ThrowError(ImGearErrorCodes.FileIndexOutOfRange, GFC.B(29544), new object[]
					{
						pageIndex,
						fcc.L
					});
				}
				long pagePosition = stream.OB((long)fcc.M(pageIndex), RDB.A);
				iy = this.MMB(stream, options, loadOptions);
			}
			return iy;
		}

		/// <summary>
		/// Decodes one tile by temporarily narrowing the HCC's offset list XG to that tile and
		/// calling TP. Tiles per row use ceiling division: width E 100 with tile width JJ 32 gives
		/// 3 + 1 = 4, so tile (1, 2) has index 9. When FJ is VBC.B, one offset is used. Otherwise
		/// each channel's tiles form a separate plane of tilesPerPlane entries, and channel i reads
		/// index + i*tilesPerPlane. An index past XG does nothing.
		/// </summary>
		public override void VP(ImGearRasterPage page, VDB stream, IY info, IImGearPoint tile)
		{
			SCC.HCC hcc = (SCC.HCC)info;
			this.YP(info);
			int tilesAcross = hcc.E / hcc.JJ + ((hcc.E % hcc.JJ > 0) ? 1 : 0);
			int tileIndex = tile.X + tile.Y * tilesAcross;
			if (tileIndex < hcc.XG.Length)
			{
				int[] savedOffsets = hcc.XG;
				int[] tileOffsets = null;
				if (hcc.FJ == SCC.VBC.B)
				{
					tileOffsets = new int[]
					{
						hcc.XG[tileIndex]
					};
				}
				else
				{
					int offsetIndex = 0;
					int channelCount = page.DIB.ChannelDepths.Length;
					int tilesPerPlane = tilesAcross * (hcc.F / hcc.KJ + ((hcc.F % hcc.KJ > 0) ? 1 : 0));
					tileOffsets = new int[channelCount];
					for (int i = 0; i < channelCount; i++)
					{
						offsetIndex = tileIndex + i * tilesPerPlane;
						if (offsetIndex < hcc.XG.Length)
						{
							tileOffsets[i] = hcc.XG[offsetIndex];
						}
					}
				}
				hcc.XG = tileOffsets;
				this.TP(page, stream, info);
				// The full offset list is restored, so later calls that use this HCC see every
				// strip or tile again.
				hcc.XG = savedOffsets;
			}
		}

		/// <summary>
		/// Image size from the HCC's width E and height F; any other info yields 0 by 0.
		/// </summary>
		public override ImGearSize XP(IY info)
		{
			ImGearSize result = default(ImGearSize);
			result.cX = (result.cY = 0);
			if (info is SCC.HCC)
			{
				SCC.HCC hcc = (SCC.HCC)info;
				result.cY = hcc.F;
				result.cX = hcc.E;
			}
			return result;
		}

		/// <summary>
		/// Tile size JJ by KJ when the HCC is tiled (HJ); otherwise 0 by 0.
		/// </summary>
		public override ImGearSize YP(IY info)
		{
			ImGearSize result = default(ImGearSize);
			result.cX = (result.cY = 0);
			if (info is SCC.HCC && ((SCC.HCC)info).HJ)
			{
				SCC.HCC hcc = (SCC.HCC)info;
				result.cY = hcc.KJ;
				result.cX = hcc.JJ;
			}
			return result;
		}

		public override bool WP(IY info)
		{
			return info is SCC.HCC && ((SCC.HCC)info).HJ;
		}

		/// <summary>
		/// Builds page info from an existing metadata tree. The clone gives the HCC its own tree,
		/// so later edits do not reach the caller's metadata. The options are stored in PF after CP
		/// has parsed.
		/// </summary>
		public IY MMB(VDB stream, BY options, ImGearMetadataTree tree)
		{
			SCC.HCC hcc = new SCC.HCC();
			hcc.AL = (ImGearMetadataTree)((ImGearMetadataNode)tree).Clone();
			hcc.CP(stream, (SCC.KCC)options);
			hcc.PF = (SCC.KCC)options;
			return hcc;
		}

		/// <summary>
		/// Builds page info by parsing the IFD at the stream's current position, which RP has
		/// sought to before calling.
		/// </summary>
		public IY MMB(VDB stream, BY options, ImGearLoadOptions loadOptions)
		{
			SCC.HCC hcc = new SCC.HCC();
			hcc.EL(stream, (SCC.KCC)options, loadOptions);
			hcc.PF = (SCC.KCC)options;
			return hcc;
		}

		/// <summary>
		/// Maps the page's compression to a codec kind and hands decoding to SMB. Only PackBits
		/// gets a decoder object, set up with the stream order and two flags. Both flags depend on
		/// VI being YBC.B, and the second also on GJ being false. An unlisted compression raises
		/// CompressionUnavailable.
		/// </summary>
		public override void TP(ImGearRasterPage page, VDB stream, IY info)
		{
			SCC.HCC hcc = (SCC.HCC)info;
			ImGearDIB dib = page.DIB;
			SCC.NCC ncc = null;
			switch (hcc.RG)
			{
			case ImGearTIFFCompression.Uncompressed:
				ncc = this.HMB(SCC.LCC.A, dib, hcc, stream, new QY());
				break;
			case ImGearTIFFCompression.Packbits:
			{
				bool flag = false;
				bool flag2 = false;
				if (hcc.VI == SCC.YBC.B)
				{
					flag = true;
					if (!hcc.GJ)
					{
						flag2 = true;
					}
				}
				ncc = this.HMB(SCC.LCC.A, dib, hcc, stream, new KZ(stream.BC, flag, flag2));
				break;
			}
			case ImGearTIFFCompression.CCITT_1D:
			case ImGearTIFFCompression.GROUP_3:
			case ImGearTIFFCompression.GROUP_4:
				ncc = this.HMB(SCC.LCC.B, dib, hcc, stream, null);
				break;
			case ImGearTIFFCompression.LZW:
				ncc = this.HMB(SCC.LCC.D, dib, hcc, stream, null);
				break;
			case ImGearTIFFCompression.JPEG:
			case ImGearTIFFCompression.JPEG_2:
				ncc = this.HMB(SCC.LCC.E, dib, hcc, stream, null);
				break;
			case ImGearTIFFCompression.Deflate:
			case ImGearTIFFCompression.DeflateObsolete:
				ncc = this.HMB(SCC.LCC.C, dib, hcc, stream, null);
				break;
			default:
				ImGearException.ThrowError(ImGearErrorCodes.CompressionUnavailable, GFC.B(29585));
				break;
			}
			try
			{
				// A stream that ends early stops decoding without raising an error to the caller.
				SMB(dib, stream, hcc, ncc);
			}
			catch (EndOfStreamException)
			{
			}
		}

		/// <summary>
		/// Builds page info from a tree and a base offset using fresh default TIFF options rather
		/// than the control parameters.
		/// </summary>
		public IY VLB(VDB stream, ImGearMetadataTree tree, int offset)
		{
			SCC.HCC hcc = new SCC.HCC();
			BY by = new SCC.KCC();
			hcc.EL(stream, by, tree, offset);
			hcc.PF = (SCC.KCC)by;
			return hcc;
		}

		/// <summary>
		/// TIFF byte-order marks as read from the header: KN for II, which KMB maps to ABB.A, and
		/// LN for MM, which it maps to ABB.B. MN holds the same value as LN.
		/// </summary>
		private const short KN = 18761;

		private const short LN = 19789;

		private const short MN = 19789;

		/// <summary>
		/// Field-type table in declaration order; NN and ON below are sorted copies of it.
		/// </summary>
		private static SCC.UBC[] CH;

		private static SCC.UBC[] NN;

		private static SCC.UBC[] ON;

		private static ImGearTIFTagIDs[] QN;

		private static ImGearTIFTagIDs[] RN;

		/// <summary>
		/// Codec list filled by IMB in the constructor and scanned in order by HMB.
		/// </summary>
		private ArrayList PN = new ArrayList();

		private ArrayList SN = new ArrayList();
	}
}
