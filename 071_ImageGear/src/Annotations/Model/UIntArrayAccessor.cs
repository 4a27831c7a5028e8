/*
 * Presents a uint array as an element view starting at a stored offset, with index i mapping to
 * buffer[i + offset]. Signed writes are reinterpreted or sign-extended into uint, and narrower
 * reads keep only the low bits. SetInt followed by GetInt returns the original int, for example
 * -5.
 */
using InternalImGear = App.ByteConversion;
namespace Annotations.Model
{
internal class UIntArrayAccessor : InternalImGear.ArrayAccessor
{
public override System.Array GetBuffer()
{
return buffer;
}


public override void SetBuffer(System.Array value)
{
buffer = (uint[])value;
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
/// The short is sign-extended before reinterpretation, so -1 is stored as 4294967295.
/// </summary>
public override void SetShort(int index, short value)
{
buffer[index + offset] = (uint)value;
}


public override void SetUShort(int index, ushort value)
{
buffer[index + offset] = value;
}


public override void SetInt(int index, int value)
{
buffer[index + offset] = (uint)value;
}


public override void SetUInt(int index, uint value)
{
buffer[index + offset] = value;
}


/// <summary>
/// Keeps the low 16 bits: a stored 65535 reads as -1.
/// </summary>
public override short GetShort(int index)
{
return (short)buffer[index + offset];
}


public override void WriteShort(int index, short value)
{
buffer[index + offset] = (uint)value;
}


public override uint GetUInt(int index)
{
return buffer[index + offset];
}


public override void WriteUInt(int index, uint value)
{
buffer[index + offset] = value;
}


/// <summary>
/// A stored 2147483648 reads back as -2147483648.
/// </summary>
public override int GetInt(int index)
{
return (int)buffer[index + offset];
}


public override void WriteInt(int index, int value)
{
buffer[index + offset] = (uint)value;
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
return (ushort)buffer[index + offset];
}


public override int PeekInt(int index, int sample)
{
return (int)buffer[index + offset];
}


public override uint PeekUInt(int index, uint sample)
{
return buffer[index + offset];
}


/// <summary>
/// The uint is zero-extended, so the result never exceeds 4294967295.
/// </summary>
public override ulong PeekULong(int index, ulong sample)
{
return buffer[index + offset];
}
/// <summary>
/// No constructor is declared, so buffer stays null and offset stays 0 until SetBuffer and
/// SetOffset are called.
/// </summary>
private uint[] buffer;

private int offset;
}
}
