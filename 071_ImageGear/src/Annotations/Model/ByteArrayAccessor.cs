/*
 * Presents a byte array as an element-indexed view that starts at a stored offset, so index 0 maps
 * to buffer[offset]. Every typed setter narrows its value to one byte. Every getter or peek
 * returns the single byte at that index, zero-extended to the result type, so each index holds one
 * element and never a multi-byte value.
 */
using InternalImGear = App.ByteConversion;
namespace Annotations.Model
{
internal class ByteArrayAccessor : InternalImGear.ArrayAccessor
{
public override System.Array GetBuffer()
{
return buffer;
}


public override void SetBuffer(System.Array value)
{
buffer = (byte[])value;
}


public override int GetOffset()
{
return offset;
}


public override void SetOffset(int value)
{
offset = value;
}


public ByteArrayAccessor(byte[] values, int start)
{
buffer = values;
offset = start;
}


/// <summary>
/// With offset 2, GetByte(3) reads buffer[5]; an index plus offset outside the array throws
/// IndexOutOfRangeException.
/// </summary>
public override byte GetByte(int index)
{
return buffer[index + offset];
}


public override void SetByte(int index, byte value)
{
buffer[index + offset] = value;
}


public override void SetShort(int index, short value)
{
buffer[index + offset] = (byte)value;
}


public override void SetUShort(int index, ushort value)
{
buffer[index + offset] = (byte)value;
}


/// <summary>
/// Only the low 8 bits survive: SetInt(i, 300) stores 44.
/// </summary>
public override void SetInt(int index, int value)
{
buffer[index + offset] = (byte)value;
}


public override void SetUInt(int index, uint value)
{
buffer[index + offset] = (byte)value;
}


/// <summary>
/// The byte is zero-extended, so the result lies in 0 to 255 and is never negative.
/// </summary>
public override short GetShort(int index)
{
return buffer[index + offset];
}


public override void WriteShort(int index, short value)
{
buffer[index + offset] = (byte)value;
}


public override uint GetUInt(int index)
{
return buffer[index + offset];
}


public override void WriteUInt(int index, uint value)
{
buffer[index + offset] = (byte)value;
}


public override int GetInt(int index)
{
return buffer[index + offset];
}


public override void WriteInt(int index, int value)
{
buffer[index + offset] = (byte)value;
}


public override byte PeekByte(int index, byte sample)
{
return buffer[index + offset];
}


public override short PeekShort(int index, short sample)
{
return buffer[index + offset];
}


public override ushort PeekUShort(int index, ushort sample)
{
return buffer[index + offset];
}


public override int PeekInt(int index, int sample)
{
return buffer[index + offset];
}


public override uint PeekUInt(int index, uint sample)
{
return buffer[index + offset];
}


public override ulong PeekULong(int index, ulong sample)
{
return buffer[index + offset];
}
private byte[] buffer;

private int offset;
}
}
