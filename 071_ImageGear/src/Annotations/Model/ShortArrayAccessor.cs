/*
 * Presents a short array as an element view from a stored offset, where index i addresses buffer[i
 * + offset]. Int and uint writes keep only the low 16 bits, and ushort writes reinterpret the
 * bits. Every read wider than 16 bits sign-extends the stored short.
 */
using InternalImGear = App.ByteConversion;
namespace Annotations.Model
{
internal class ShortArrayAccessor : InternalImGear.ArrayAccessor
{
/// <summary>
/// The array is held by reference, so writes through this view change the caller's array.
/// </summary>
public ShortArrayAccessor(short[] values, int start)
{
buffer = values;
offset = start;
}


public override System.Array GetBuffer()
{
return buffer;
}


public override void SetBuffer(System.Array value)
{
buffer = (short[])value;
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


/// <summary>
/// A byte is widened without change, so 200 is stored as 200.
/// </summary>
public override void SetByte(int index, byte value)
{
buffer[index + offset] = (short)value;
}


public override void SetShort(int index, short value)
{
buffer[index + offset] = value;
}


public override void SetUShort(int index, ushort value)
{
buffer[index + offset] = (short)value;
}


/// <summary>
/// SetInt(i, 70000) stores 4464 and SetInt(i, 40000) stores -25536.
/// </summary>
public override void SetInt(int index, int value)
{
buffer[index + offset] = (short)value;
}


public override void SetUInt(int index, uint value)
{
buffer[index + offset] = (short)value;
}


public override short GetShort(int index)
{
return buffer[index + offset];
}


public override void WriteShort(int index, short value)
{
buffer[index + offset] = value;
}


/// <summary>
/// Sign extension applies first, so a stored -1 reads as 4294967295; GetByte of -1 gives 255.
/// </summary>
public override uint GetUInt(int index)
{
return (uint)buffer[index + offset];
}


public override void WriteUInt(int index, uint value)
{
buffer[index + offset] = (short)value;
}


public override int GetInt(int index)
{
return buffer[index + offset];
}


public override void WriteInt(int index, int value)
{
buffer[index + offset] = (short)value;
}


public override byte PeekByte(int index, byte sample)
{
return (byte)buffer[index + offset];
}


public override short PeekShort(int index, short sample)
{
return buffer[index + offset];
}


/// <summary>
/// A stored -2 reads as 65534.
/// </summary>
public override ushort PeekUShort(int index, ushort sample)
{
return (ushort)buffer[index + offset];
}


public override int PeekInt(int index, int sample)
{
return buffer[index + offset];
}


public override uint PeekUInt(int index, uint sample)
{
return (uint)buffer[index + offset];
}


public override ulong PeekULong(int index, ulong sample)
{
return (ulong)buffer[index + offset];
}
private short[] buffer;

private int offset;
}
}
