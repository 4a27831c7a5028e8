using System;
using System.Collections.Generic;

namespace A
{
	/// <summary>
	/// Header of one info block (one page of annotations) of the legacy stream, 132 bytes: the block
	/// name, the format version, the block length (header included) and the page count, then reserved
	/// bytes. K reads one, J writes one, L tells whether one read is valid.
	/// </summary>
	internal class InfoBlockHeader
	{
		internal const int Size = 132;
		private const string Name = "INF0";

		// block name as read
		internal string A = Name;
		// format version, one byte each: major, minor, build (2.1.12 reads text offsets)
		internal int F = 0x02010C;
		// block length, header included
		internal int G;
		// number of pages (blocks) in the chain
		internal int H;

		internal static InfoBlockHeader K(VDB input)
		{
			InfoBlockHeader header = new InfoBlockHeader();
			header.A = IBB.E(input.LC(4));
			header.F = input.FC();
			header.G = input.FC();
			header.H = input.FC();
			input.LC(Size - 16);
			return header;
		}

		internal static void J(InfoBlockHeader header, VDB output)
		{
			byte[] name = new byte[4];
			Array.Copy(IBB.A(Name), name, 4);
			output.IB(name);
			output.IB(header.F);
			output.IB(header.G);
			output.IB(header.H);
			output.IB(new byte[Size - 16]);
		}

		internal static bool L(InfoBlockHeader header)
		{
			return header != null && header.A == Name && header.G >= Size;
		}
	}

	/// <summary>The size record that opens the marks of a block; B == 0 selects the older layout.</summary>
	internal class DataSizeRecord
	{
		internal int A;
		internal int B;

		internal static DataSizeRecord C(VDB input)
		{
			DataSizeRecord size = new DataSizeRecord();
			size.A = input.FC();
			size.B = input.FC();
			return size;
		}
	}

	/// <summary>A tag: its kind and the size it declares.</summary>
	internal class StreamTag
	{
		internal StreamTagKind A;
		internal int B;
	}

	/// <summary>The head of a named block: its name and payload length.</summary>
	internal struct NamedBlockHead
	{
		internal string A;
		internal uint B;
	}

	/// <summary>A named block: its name and its data.</summary>
	internal class NamedBlock
	{
		internal string A;
		internal DataBlock B;

		internal NamedBlock(string name, DataBlock block)
		{
			A = name;
			B = block;
		}
	}

	/// <summary>A list of named blocks, in stream order.</summary>
	internal class NamedBlockList : List<NamedBlock>
	{
		internal void B(NamedBlock block)
		{
			Add(block);
		}
	}
}
