using System;

namespace A
{
	/// <summary>
	/// A data block of the legacy annotation stream: the payload of a named block (the reader's PB reads one
	/// from a declared length, WriteTo writes it back). Page-level blocks go to the info list, mark-level ones
	/// to their mark.
	/// </summary>
	internal abstract class DataBlock
	{
		internal abstract void WriteTo(VDB output);
	}

	/// <summary>The tag kinds of the legacy annotation stream.</summary>
	internal enum StreamTagKind
	{
		// a named block for the whole page
		A = 2,
		// a mark record (MC)
		B = 5,
		// a named block for the mark read last
		C = 6
	}

	/// <summary>Block holding the group member number of a mark.</summary>
	internal class GroupMemberNumberBlock : DataBlock
	{
		internal int A;

		internal GroupMemberNumberBlock()
		{
		}

		internal GroupMemberNumberBlock(int id)
		{
			A = id;
		}

		internal static GroupMemberNumberBlock PB(VDB input, uint length)
		{
			return new GroupMemberNumberBlock(input.FC());
		}

		internal override void WriteTo(VDB output)
		{
			output.IB(A);
		}
	}

	/// <summary>Block holding the group name of a mark, a zero-terminated string.</summary>
	internal class GroupNameBlock : DataBlock
	{
		internal string A;

		internal GroupNameBlock()
		{
		}

		internal GroupNameBlock(string name)
		{
			A = name;
		}

		internal static GroupNameBlock PB(VDB input, uint length)
		{
			return new GroupNameBlock(IBB.E(input.LC((int)length)));
		}

		internal override void WriteTo(VDB output)
		{
			output.IB(IBB.A(A ?? string.Empty));
			output.IB((byte)0);
		}
	}

	/// <summary>Block holding the page rotation in quarter turns.</summary>
	internal class PageRotationBlock : DataBlock
	{
		internal int A;

		internal PageRotationBlock()
		{
		}

		internal PageRotationBlock(int rotation)
		{
			A = rotation;
		}

		internal static PageRotationBlock PB(VDB input, uint length)
		{
			return new PageRotationBlock(input.FC());
		}

		internal override void WriteTo(VDB output)
		{
			output.IB(A);
		}
	}
}
