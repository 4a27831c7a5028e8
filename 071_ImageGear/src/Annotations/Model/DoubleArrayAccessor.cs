using InternalImGear = App.ByteConversion;
namespace Annotations.Model
{
/// <summary>
/// View over a double array starting at a movable offset (the double form of IntArrayAccessor):
/// integer reads truncate the stored value, and doubles are read and written as they are.
/// </summary>
internal class DoubleArrayAccessor : InternalImGear.ArrayAccessor
{
public override System.Array GetBuffer()
{
return buffer;
}


public override void SetBuffer(System.Array value)
{
// Throws InvalidCastException unless the array is an int[].
buffer = (double[])value;
}


public override int GetOffset()
{
return offset;
}


public override void SetOffset(int value)
{
offset = value;
}


/// <summary>
/// The offset is not checked here; an index plus offset outside the array fails only on access.
/// </summary>
public DoubleArrayAccessor(double[] values, int start)
{
buffer = values;
offset = start;
}


public override byte GetByte(int index)
{
return (byte)buffer[index + offset];
}


public override void SetByte(int index, byte value)
{
buffer[index + offset] = value;
}


public override void SetShort(int index, short value)
{
buffer[index + offset] = value;
}


public override void SetUShort(int index, ushort value)
{
buffer[index + offset] = value;
}


public override void SetInt(int index, int value)
{
buffer[index + offset] = value;
}


public override void SetUInt(int index, uint value)
{
buffer[index + offset] = value;
}


public override short GetShort(int index)
{
return (short)buffer[index + offset];
}


public override void WriteShort(int index, short value)
{
buffer[index + offset] = value;
}


public override uint GetUInt(int index)
{
return (uint)buffer[index + offset];
}


public override void WriteUInt(int index, uint value)
{
buffer[index + offset] = value;
}


public override int GetInt(int index)
{
return (int)buffer[index + offset];
}


public override void WriteInt(int index, int value)
{
buffer[index + offset] = value;
}


/// <summary>
/// The sample argument is ignored and only picks the return type.
/// </summary>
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
return (uint)buffer[index + offset];
}


public override ulong PeekULong(int index, ulong sample)
{
return (ulong)buffer[index + offset];
}
public override void SetDouble(int index, double value)
{
buffer[index + offset] = value;
}


public override double GetDouble(int index)
{
return buffer[index + offset];
}
private double[] buffer;

private int offset;
}
}
