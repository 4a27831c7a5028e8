/*
 * Converts between typed arrays and byte buffers through EndianConverter and offers widening
 * copies, comparisons, resizing and fill helpers. Pack methods write consecutive values into a new
 * byte array of a given length. Unpack methods read a given count of values starting at a byte
 * position. The masked and ordered unpackers use the LittleEndian reader when the DrawMode is
 * DrawNone and the BigEndian reader otherwise. All members are static and the class keeps no
 * state.
 */
namespace App.ByteConversion
{
internal sealed class ArrayCodec
{
private ArrayCodec()
{
}

/// <summary>
/// The loop runs while two bytes remain, so length decides how many values are read. Length 6
/// writes values[start] through values[start+2] at positions 0, 2 and 4, and an odd length 5 leaves
/// the final byte zero. values must hold length/2 elements from start.
/// </summary>
public static byte[] PackShorts(int length, short[] values, int start, DrawMode order)
{
byte[] result = new byte[length];
int position = 0;
while (position < result.Length - 1)
{
EndianConverter.WriteInt16(values[start], result, position, order);
position += 2;
start++;
}

return result;
}

/// <summary>
/// Each ushort is reinterpreted as a short before writing, so 65535 goes out as the bits of -1.
/// </summary>
public static byte[] PackUShorts(int length, ushort[] values, int start, DrawMode order)
{
byte[] result = new byte[length];
int position = 0;
while (position < result.Length - 1)
{
EndianConverter.WriteInt16((short)values[start], result, position, order);
position += 2;
start++;
}

return result;
}

/// <summary>
/// Writes four bytes per value while at least four remain, so length 10 writes two values and
/// leaves bytes 8 and 9 zero.
/// </summary>
public static byte[] PackInts(int length, int[] values, int start, DrawMode order)
{
byte[] result = new byte[length];
int position = 0;
while (position < result.Length - 3)
{
EndianConverter.WriteInt32(values[start], result, position, order);
position += 4;
start++;
}

return result;
}

public static byte[] PackUInts(int length, uint[] values, int start, DrawMode order)
{
byte[] result = new byte[length];
int position = 0;
while (position < result.Length - 3)
{
EndianConverter.WriteInt32((int)values[start], result, position, order);
position += 4;
start++;
}

return result;
}

/// <summary>
/// Each element takes eight bytes, numerator first and then denominator at position + 4, so length
/// 16 packs two elements.
/// </summary>
public static byte[] PackRationalInts(int length, ImageGear.Core.ImGearRationalInt[] values, int start, DrawMode order)
{
byte[] result = new byte[length];
int position = 0;
while (position < result.Length - 7)
{
EndianConverter.WriteInt32(values[start].Numerator, result, position, order);
EndianConverter.WriteInt32(values[start].Denominator, result, position + 4, order);
position += 8;
start++;
}

return result;
}

public static byte[] PackRationalUInts(int length, ImageGear.Core.ImGearRationalUInt[] values, int start, DrawMode order)
{
byte[] result = new byte[length];
int position = 0;
while (position < result.Length - 7)
{
EndianConverter.WriteUInt32(values[start].Numerator, result, position, order);
EndianConverter.WriteUInt32(values[start].Denominator, result, position + 4, order);
position += 8;
start++;
}

return result;
}

public static byte[] PackFloats(int length, float[] values, int start, DrawMode order)
{
byte[] result = new byte[length];
int position = 0;
while (position < result.Length - 3)
{
EndianConverter.WriteSingle(values[start], result, position);
position += 4;
start++;
}

return result;
}

public static byte[] PackDoubles(int length, double[] values, int start, DrawMode order)
{
byte[] result = new byte[length];
int position = 0;
while (position < result.Length - 7)
{
EndianConverter.WriteDouble(values[start], result, position);
position += 8;
start++;
}

return result;
}

/// <summary>
/// Reinterprets each byte, so 200 becomes -56.
/// </summary>
public static sbyte[] ToSByteArray(byte[] values)
{
sbyte[] result = new sbyte[values.Length];
for (int i = 0; i < result.Length; i++)
{
result[i] = unchecked((sbyte)values[i]);
}

return result;
}

/// <summary>
/// Reads count values two bytes apart, so count 3 from position 4 reads at positions 4, 6 and 8.
/// </summary>
public static short[] UnpackShorts(int count, byte[] source, int position, DrawMode order)
{
short[] result = new short[count];
int i = 0;
while (i < result.Length)
{
result[i] = EndianConverter.ReadInt16(source, position, order);
i++;
position += 2;
}

return result;
}

public static ushort[] ToUShortArray(byte[] values)
{
ushort[] result = new ushort[values.Length];
for (int i = 0; i < result.Length; i++)
{
result[i] = values[i];
}

return result;
}

/// <summary>
/// Reinterprets each short's bits, so -1 becomes 65535.
/// </summary>
public static ushort[] ToUShortArray(short[] values)
{
ushort[] result = new ushort[values.Length];
for (int i = 0; i < result.Length; i++)
{
result[i] = (ushort)values[i];
}

return result;
}

public static int[] UnpackInts(int count, byte[] source, int position, DrawMode order)
{
int[] result = new int[count];
int i = 0;
while (i < result.Length)
{
result[i] = EndianConverter.ReadInt32(source, position, order);
i++;
position += 4;
}

return result;
}

public static uint[] ToUIntArray(byte[] values)
{
uint[] result = new uint[values.Length];
for (int i = 0; i < result.Length; i++)
{
result[i] = values[i];
}

return result;
}

/// <summary>
/// A negative short is sign-extended first, so -1 becomes 4294967295, not 65535.
/// </summary>
public static uint[] ToUIntArray(short[] values)
{
uint[] result = new uint[values.Length];
for (int i = 0; i < result.Length; i++)
{
result[i] = (uint)values[i];
}

return result;
}

public static uint[] ToUIntArray(int[] values)
{
uint[] result = new uint[values.Length];
for (int i = 0; i < result.Length; i++)
{
result[i] = (uint)values[i];
}

return result;
}

public static float[] UnpackFloats(int count, byte[] source, int position)
{
float[] result = new float[count];
int i = 0;
while (i < result.Length)
{
result[i] = EndianConverter.ReadSingle(source, position);
i++;
position += 4;
}

return result;
}

public static double[] UnpackDoubles(int count, byte[] source, int position)
{
double[] result = new double[count];
int i = 0;
while (i < result.Length)
{
result[i] = EndianConverter.ReadDouble(source, position);
i++;
position += 8;
}

return result;
}

/// <summary>
/// Reads eight bytes per element, numerator at position and denominator at position + 4, so element
/// 1 starts at position + 8.
/// </summary>
public static ImageGear.Core.ImGearRationalInt[] UnpackRationalInts(int count, byte[] source, int position, DrawMode order)
{
ImageGear.Core.ImGearRationalInt[] result = new ImageGear.Core.ImGearRationalInt[count];
for (int i = 0; i < result.Length; i++)
{
result[i].Numerator = EndianConverter.ReadInt32(source, position, order);
position += 4;
result[i].Denominator = EndianConverter.ReadInt32(source, position, order);
position += 4;
}

return result;
}

/// <summary>
/// Orders by the first differing element, then by length. {1,2} against {1,5} gives -3, {1,2}
/// against {1,2,3} gives -1, and equal arrays give 0.
/// </summary>
public static int CompareArrays(int[] first, int[] second)
{
int difference = CompareElements(first, second, System.Math.Min(first.Length, second.Length));
if (difference != 0)
{
    return difference;
}

return first.Length - second.Length;
}

/// <summary>
/// Returns the difference of the first unequal pair among the first count elements, or 0 when they
/// all match or count is 0 or less.
/// </summary>
public static int CompareElements(int[] first, int[] second, int count)
{
for (int i = 0; i < count; i++)
{
if (first[i] != second[i])
{
    return first[i] - second[i];
}
}

return 0;

}

/// <summary>
/// Builds a new array of the source's element type and copies the shorter of the two lengths.
/// Resizing a 3-element array to 5 leaves the last two elements at their default; resizing it to 2
/// drops the third.
/// </summary>
public static System.Array ResizeArray(System.Array source, int length)
{
System.Array result = System.Array.CreateInstance(source.GetType().GetElementType(), length);
System.Array.Copy(source, 0, result, 0, System.Math.Min(source.Length, length));

return result;
}

/// <summary>
/// Reads count shorts from source at byte i*2, always starting at byte 0, and stores the low byte
/// of each at destination[offset + i]. When mask has a value, any sample whose low byte shares a
/// bit with mask gets bits ORed in first. For example, sample 0x0003 with mask 1 and bits 0x80
/// stores 0x83. bits must have a value whenever mask does, or Value throws
/// InvalidOperationException.
/// </summary>
public static void UnpackBytesMasked(byte[] destination, int offset, int count, byte[] source, System.Nullable<ushort> mask, System.Nullable<ushort> bits, DrawMode order)
{
if (order == DrawMode.DrawNone)
{
if (!mask.HasValue)
{
    for (int i = 0; i < count; i++)
    {
            destination[offset + i] = unchecked((byte)EndianConverter.ReadInt16LittleEndian(source, i << 1));
    }

    return;

}

for (int i = 0; i < count; i++)
{
    short sample = EndianConverter.ReadInt16LittleEndian(source, i << 1);
    if ((unchecked((byte)sample) & mask.Value) > 0)
    {
        sample |= (short)bits.Value;
    }

    destination[offset + i] = unchecked((byte)sample);

}

return;

}

if (!mask.HasValue)
{
for (int i = 0; i < count; i++)
{
    destination[offset + i] = unchecked((byte)EndianConverter.ReadInt16BigEndian(source, i << 1));
}

return;

}

for (int i = 0; i < count; i++)
{
short sample = EndianConverter.ReadInt16BigEndian(source, i << 1);
if ((unchecked((byte)sample) & mask.Value) > 0)
{
    sample |= (short)bits.Value;
}

destination[offset + i] = unchecked((byte)sample);
}

}

/// <summary>
/// Works like UnpackBytesMasked but keeps the full 16-bit sample and tests mask against all of it.
/// With mask 0x100, a sample of 0x0100 gets bits ORed in here, whereas the byte version would not.
/// </summary>
public static void UnpackShortsMasked(short[] destination, int offset, int count, byte[] source, System.Nullable<ushort> mask, System.Nullable<ushort> bits, DrawMode order)
{
if (order == DrawMode.DrawNone)
{
if (!mask.HasValue)
{
    for (int i = 0; i < count; i++)
    {
            destination[offset + i] = EndianConverter.ReadInt16LittleEndian(source, i << 1);
    }

    return;

}

for (int i = 0; i < count; i++)
{
    short sample = EndianConverter.ReadInt16LittleEndian(source, i << 1);
    if ((sample & mask.Value) > 0)
    {
        sample |= (short)bits.Value;
    }

    destination[offset + i] = sample;

}

return;

}

if (!mask.HasValue)
{
for (int i = 0; i < count; i++)
{
    destination[offset + i] = EndianConverter.ReadInt16BigEndian(source, i << 1);
}

return;

}

for (int i = 0; i < count; i++)
{
short sample = EndianConverter.ReadInt16BigEndian(source, i << 1);
if ((sample & mask.Value) > 0)
{
    sample |= (short)bits.Value;
}

destination[offset + i] = sample;
}
}

/// <summary>
/// Reads count ints from source byte 0 in steps of four into destination from offset, using the
/// LittleEndian reader for DrawNone and the BigEndian reader for any other order.
/// </summary>
public static void UnpackIntsByOrder(int[] destination, int offset, int count, byte[] source, DrawMode order)
{
if (order == DrawMode.DrawNone)
{
for (int i = 0; i < count; i++)
{
destination[offset + i] = EndianConverter.ReadInt32LittleEndian(source, i << 2);
}

return;
}

for (int i = 0; i < count; i++)
{
destination[offset + i] = EndianConverter.ReadInt32BigEndian(source, i << 2);
}

}

public static void FillBytes(byte[] array, byte value)
{
FillByteRange(array, 0, array.Length, value);
}

/// <summary>
/// Walks backward from start + count - 1 down to start, so a count of 0 or less writes nothing; the
/// other Fill*Range methods use the same loop.
/// </summary>
public static void FillByteRange(byte[] array, int start, int count, byte value)
{
int index = start + count;
while (start < index--)
{
array[index] = value;
}

}

public static void FillSByteRange(sbyte[] array, int start, int count, sbyte value)
{
int index = start + count;
while (start < index--)
{
array[index] = value;
}

}

/// <summary>
/// Cycles the pattern from its first byte, so pattern {7,9} with count 5 writes 7,9,7,9,7. The
/// pattern must be non-empty when count is positive, or indexing throws.
/// </summary>
public static void RepeatBytes(byte[] array, int start, int count, byte[] pattern)
{
int end = start + count;
int patternIndex = 0;
for (; start < end; start++)
{
array[start] = pattern[patternIndex++];
if (patternIndex == pattern.Length)
{
    patternIndex = 0;

}

}

}

public static void FillShorts(short[] array, short value)
{
FillShortRange(array, 0, array.Length, value);
}

public static void FillShortRange(short[] array, int start, int count, short value)
{
int index = start + count;
while (start < index--)
{
array[index] = value;
}

}

public static void FillInts(int[] array, int value)
{
FillIntRange(array, 0, array.Length, value);
}

public static void FillIntRange(int[] array, int start, int count, int value)
{
int index = start + count;
while (start < index--)
{
array[index] = value;
}

}

public static void FillUInts(uint[] array, uint value)
{
FillUIntRange(array, 0, array.Length, value);
}

public static void FillUIntRange(uint[] array, int start, int count, uint value)
{
int index = start + count;
while (start < index--)
{
array[index] = value;
}

}

public static void FillLongs(long[] array, long value)
{
FillLongRange(array, 0, array.Length, value);
}

public static void FillLongRange(long[] array, int start, int count, long value)
{
int index = start + count;
while (start < index--)
{
array[index] = value;
}

}

public static void FillULongs(ulong[] array, ulong value)
{
FillULongRange(array, 0, array.Length, value);
}

public static void FillULongRange(ulong[] array, int start, int count, ulong value)
{
int index = start + count;
while (start < index--)
{
array[index] = value;
}

}

public static void FillRationalInts(ImageGear.Core.ImGearRationalInt[] array, ImageGear.Core.ImGearRationalInt value)
{
FillRationalIntRange(array, 0, array.Length, value);
}

public static void FillRationalIntRange(ImageGear.Core.ImGearRationalInt[] array, int start, int count, ImageGear.Core.ImGearRationalInt value)
{
int index = start + count;
while (start < index--)
{
array[index] = value;
}

}

public static void FillFloats(float[] array, float value)
{
FillFloatRange(array, 0, array.Length, value);
}

public static void FillFloatRange(float[] array, int start, int count, float value)
{
int index = start + count;
while (start < index--)
{
array[index] = value;
}

}

public static void FillDoubles(double[] array, double value)
{
FillDoubleRange(array, 0, array.Length, value);
}

public static void FillDoubleRange(double[] array, int start, int count, double value)
{
int index = start + count;
while (start < index--)
{
array[index] = value;
}

}

}
}
