/*
 * Presents a ushort array as an element view from a stored offset, with index i mapping to
 * buffer[i + offset]. Writes keep only the low 16 bits. GetByte and PeekByte keep the low 8 bits,
 * GetShort and PeekShort reinterpret the bits as signed, and the other reads zero-extend.
 */
using InternalImGear = App.ByteConversion;
namespace Annotations.Model
{
internal class UShortArrayAccessor : InternalImGear.ArrayAccessor
{
public override System.Array GetBuffer()
{
return buffer;
}


public override void SetBuffer(System.Array value)
{
buffer = (ushort[])value;
}


public override int GetOffset()
{
return offset;
}


public override void SetOffset(int value)
{
offset = value;
}


public override byte GetByte(int index)
{
return (byte)buffer[index + offset];
}


public override void SetByte(int index, byte value)
{
buffer[index + offset] = value;
}


/// <summary>
/// SetShort(i, -1) stores 65535.
/// </summary>
public override void SetShort(int index, short value)
{
buffer[index + offset] = (ushort)value;
}


public override void SetUShort(int index, ushort value)
{
buffer[index + offset] = value;
}


/// <summary>
/// Only the low 16 bits remain: SetInt(i, 70000) stores 4464.
/// </summary>
public override void SetInt(int index, int value)
{
buffer[index + offset] = (ushort)value;
}


public override void SetUInt(int index, uint value)
{
buffer[index + offset] = (ushort)value;
}


/// <summary>
/// A stored 65535 reads as -1; values up to 32767 come back unchanged.
/// </summary>
public override short GetShort(int index)
{
return (short)buffer[index + offset];
}


public override void WriteShort(int index, short value)
{
buffer[index + offset] = (ushort)value;
}


public override uint GetUInt(int index)
{
return buffer[index + offset];
}


public override void WriteUInt(int index, uint value)
{
buffer[index + offset] = (ushort)value;
}


public override int GetInt(int index)
{
return buffer[index + offset];
}


public override void WriteInt(int index, int value)
{
buffer[index + offset] = (ushort)value;
}


public override byte PeekByte(int index, byte sample)
{
return (byte)buffer[index + offset];
}


public override short PeekShort(int index, short sample)
{
return (short)buffer[index + offset];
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
/// <summary>
/// With no declared constructor, buffer is null and offset is 0 until SetBuffer and SetOffset run;
/// any get or set before then throws NullReferenceException.
/// </summary>
private ushort[] buffer;

private int offset;
}
}
