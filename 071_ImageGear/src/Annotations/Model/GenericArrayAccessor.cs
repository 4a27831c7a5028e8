using InternalImGear = App.ByteConversion;
namespace Annotations.Model
{
/// <summary>
/// View over an array of any other element type, from a movable offset: values are read and
/// written through System.Array, converted to and from the array's element type.
/// </summary>
internal class GenericArrayAccessor : InternalImGear.ArrayAccessor
{
public override System.Array GetBuffer()
{
return buffer;
}


public override void SetBuffer(System.Array value)
{
// Throws InvalidCastException unless the array is an int[].
buffer = value;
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
public GenericArrayAccessor(System.Array values, int start)
{
buffer = values;
offset = start;
}


public override byte GetByte(int index)
{
return System.Convert.ToByte(buffer.GetValue(index + offset));
}


public override void SetByte(int index, byte value)
{
Store(index, value);
}


public override void SetShort(int index, short value)
{
Store(index, value);
}


public override void SetUShort(int index, ushort value)
{
Store(index, value);
}


public override void SetInt(int index, int value)
{
Store(index, value);
}


public override void SetUInt(int index, uint value)
{
Store(index, value);
}


public override short GetShort(int index)
{
return System.Convert.ToInt16(buffer.GetValue(index + offset));
}


public override void WriteShort(int index, short value)
{
Store(index, value);
}


public override uint GetUInt(int index)
{
return System.Convert.ToUInt32(buffer.GetValue(index + offset));
}


public override void WriteUInt(int index, uint value)
{
Store(index, value);
}


public override int GetInt(int index)
{
return System.Convert.ToInt32(buffer.GetValue(index + offset));
}


public override void WriteInt(int index, int value)
{
Store(index, value);
}


/// <summary>
/// The sample argument is ignored and only picks the return type.
/// </summary>
public override byte PeekByte(int index, byte sample)
{
return System.Convert.ToByte(buffer.GetValue(index + offset));
}


public override short PeekShort(int index, short sample)
{
return System.Convert.ToInt16(buffer.GetValue(index + offset));
}


public override ushort PeekUShort(int index, ushort sample)
{
return System.Convert.ToUInt16(buffer.GetValue(index + offset));
}


public override int PeekInt(int index, int sample)
{
return System.Convert.ToInt32(buffer.GetValue(index + offset));
}


public override uint PeekUInt(int index, uint sample)
{
return System.Convert.ToUInt32(buffer.GetValue(index + offset));
}


public override ulong PeekULong(int index, ulong sample)
{
return System.Convert.ToUInt64(buffer.GetValue(index + offset));
}
private void Store(int index, object value)
{
buffer.SetValue(System.Convert.ChangeType(value, buffer.GetType().GetElementType()), index + offset);
}
private System.Array buffer;

private int offset;
}
}
