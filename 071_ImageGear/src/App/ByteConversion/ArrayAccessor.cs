/*
 * Defines an element-indexed read and write view over an array at a starting offset. Factory
 * methods pick a concrete accessor from the array's runtime type. Callers build a view through
 * CreateView or one of its wrappers, then read or write typed values by index relative to that
 * offset.
 */
using System;

namespace App.ByteConversion
{
internal abstract class ArrayAccessor
{
public abstract System.Array GetBuffer();

public abstract void SetBuffer(System.Array value);

public abstract int GetOffset();

public abstract void SetOffset(int value);

public abstract byte GetByte(int index);

public abstract void SetByte(int index, byte value);

public abstract void SetShort(int index, short value);

public abstract void SetUShort(int index, ushort value);

public abstract void SetInt(int index, int value);

public abstract void SetUInt(int index, uint value);

public abstract short GetShort(int index);

public abstract void WriteShort(int index, short value);

public abstract uint GetUInt(int index);

public abstract void WriteUInt(int index, uint value);

public abstract int GetInt(int index);

public abstract void WriteInt(int index, int value);

/// <summary>
/// Subclasses that do not override these ignore double writes and read 0; none of the five integer
/// accessors here override them.
/// </summary>
public virtual void SetDouble(int index, double value)
{
}

public virtual double GetDouble(int index)
{
return 0;
}

/// <summary>
/// For the byte, short and int accessors shown, the new view holds the same array, so writes
/// through either view are seen by both.
/// </summary>
public static ArrayAccessor Duplicate(ArrayAccessor source)
{
return CreateView(source.GetBuffer(), source.GetOffset());
}

/// <summary>
/// Offset 4 advanced by 3 gives a view whose index 0 is element 7; a negative delta moves back.
/// </summary>
public static ArrayAccessor Advance(ArrayAccessor source, int delta)
{
return CreateView(source.GetBuffer(), source.GetOffset() + delta);
}

public static ArrayAccessor FromRef(ImageGear.Core.ImGearArrayRef reference)
{
return CreateView(reference.Content, reference.Offset);
}

public static ArrayAccessor Wrap(System.Array array)
{
return CreateView(array, 0);
}

public static ArrayAccessor CreateView(System.Array array, int offset)
{
ArrayAccessor accessor = null;
// A null array matches no type test and reaches the last branch, as do ushort[], uint[] and every
// other element type.
if (array is byte[])
{
    accessor = new global::Annotations.Model.ByteArrayAccessor((byte[])array, offset);
}
else if (array is short[])
{
    accessor = new global::Annotations.Model.ShortArrayAccessor((short[])array, offset);
}
else if (array is int[])
{
    accessor = new global::Annotations.Model.IntArrayAccessor((int[])array, offset);
}
else if (array is double[])
{
    accessor = new global::Annotations.Model.DoubleArrayAccessor((double[])array, offset);
}
else
{
    accessor = new global::Annotations.Model.GenericArrayAccessor(array, offset);
}

return accessor;
}

public abstract byte PeekByte(int index, byte sample);

public abstract short PeekShort(int index, short sample);

public abstract ushort PeekUShort(int index, ushort sample);

public abstract int PeekInt(int index, int sample);

public abstract uint PeekUInt(int index, uint sample);

public abstract ulong PeekULong(int index, ulong sample);

protected ArrayAccessor()
{
}

}
}
