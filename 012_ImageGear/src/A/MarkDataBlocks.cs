using System;
using System.IO;
using System.Text;
using ImageGear.Core;
using ImageGear.Formats;

namespace A
{
	/// <summary>Text of a mark, Unicode: the creation scaling (IB), the text length in bytes, the text.</summary>
	internal class UnicodeTextBlock : DataBlock
	{
		internal int IB;
		internal string LB = string.Empty;

		internal static UnicodeTextBlock PB(VDB input, uint length)
		{
			UnicodeTextBlock block = new UnicodeTextBlock();
			block.IB = input.FC();
			int count = input.FC();
			block.LB = Encoding.Unicode.GetString(input.LC(count)).TrimEnd('\0');
			return block;
		}

		internal override void WriteTo(VDB output)
		{
			byte[] text = Encoding.Unicode.GetBytes((LB ?? string.Empty) + "\0");
			output.IB(IB);
			output.IB(text.Length);
			output.IB(text);
		}
	}

	/// <summary>Text of a mark in the older ANSI layout: the creation scaling (IB), the length, the text.</summary>
	internal class AnsiTextBlock : DataBlock
	{
		internal int IB;
		internal string LB = string.Empty;

		internal static AnsiTextBlock PB(VDB input, uint length)
		{
			AnsiTextBlock block = new AnsiTextBlock();
			block.IB = input.FC();
			int count = input.FC();
			block.LB = IBB.E(input.LC(count));
			return block;
		}

		internal override void WriteTo(VDB output)
		{
			byte[] text = IBB.A(LB ?? string.Empty);
			output.IB(IB);
			output.IB(text.Length + 1);
			output.IB(text);
			output.IB((byte)0);
		}
	}

	/// <summary>Points of a mark, relative to its bounds: room for E points, E points.</summary>
	internal class PointsBlock : DataBlock
	{
		internal int E;
		internal ImGearPoint[] F;

		internal PointsBlock()
			: this(0)
		{
		}

		internal PointsBlock(int count)
		{
			E = count;
			F = new ImGearPoint[count];
		}

		internal static PointsBlock PB(VDB input, uint length)
		{
			int room = input.FC();
			PointsBlock block = new PointsBlock(input.FC());
			for (int i = 0; i < block.E; i++)
			{
				block.F[i] = new ImGearPoint(input.FC(), input.FC());
			}
			return block;
		}

		internal override void WriteTo(VDB output)
		{
			output.IB(E);
			output.IB(E);
			for (int i = 0; i < E; i++)
			{
				output.IB(F[i].X);
				output.IB(F[i].Y);
			}
		}
	}

	/// <summary>
	/// Ruler data: start and end point (relative to the bounds), aspect numerator/denominator X (T, U) and
	/// Y (V, W), start and end line length (X, Y), precision (Z).
	/// </summary>
	internal class RulerBlock : DataBlock
	{
		internal ImGearPoint[] F = new ImGearPoint[2];
		internal int T;
		internal int U;
		internal int V;
		internal int W;
		internal int X;
		internal int Y;
		internal int Z;

		internal static RulerBlock PB(VDB input, uint length)
		{
			RulerBlock block = new RulerBlock();
			block.F[0] = new ImGearPoint(input.FC(), input.FC());
			block.F[1] = new ImGearPoint(input.FC(), input.FC());
			block.T = input.FC();
			block.U = input.FC();
			block.V = input.FC();
			block.W = input.FC();
			block.X = input.FC();
			block.Y = input.FC();
			block.Z = input.FC();
			return block;
		}

		internal override void WriteTo(VDB output)
		{
			output.IB(F[0].X);
			output.IB(F[0].Y);
			output.IB(F[1].X);
			output.IB(F[1].Y);
			output.IB(T);
			output.IB(U);
			output.IB(V);
			output.IB(W);
			output.IB(X);
			output.IB(Y);
			output.IB(Z);
		}
	}

	/// <summary>Arrow data: the head type (J, an ImGearARTLineHeadType value).</summary>
	internal class ArrowBlock : DataBlock
	{
		internal int J;

		internal static ArrowBlock PB(VDB input, uint length)
		{
			ArrowBlock block = new ArrowBlock();
			block.J = input.FC();
			return block;
		}

		internal override void WriteTo(VDB output)
		{
			output.IB(J);
		}
	}

	/// <summary>A block kept as its bytes (encryption and protractor data, and any block of a name no reader knows).</summary>
	internal class RawBytesBlock : DataBlock
	{
		internal byte[] A = new byte[0];

		/// <summary>The bytes read as a zero-terminated file name (the file an image mark refers to).</summary>
		internal string _fileName
		{
			get { return IBB.E(A); }
			set { A = IBB.A((value ?? string.Empty) + "\0"); }
		}

		internal static RawBytesBlock PB(VDB input, uint length)
		{
			RawBytesBlock block = new RawBytesBlock();
			block.A = input.LC((int)length);
			return block;
		}

		internal override void WriteTo(VDB output)
		{
			output.IB(A);
		}
	}

	/// <summary>Encryption mark data, kept as its bytes.</summary>
	internal class EncryptionBlock : RawBytesBlock
	{
		internal static new EncryptionBlock PB(VDB input, uint length)
		{
			EncryptionBlock block = new EncryptionBlock();
			block.A = input.LC((int)length);
			return block;
		}
	}

	/// <summary>Protractor data, kept as its bytes.</summary>
	internal class ProtractorBytesBlock : RawBytesBlock
	{
		internal static new ProtractorBytesBlock PB(VDB input, uint length)
		{
			ProtractorBytesBlock block = new ProtractorBytesBlock();
			block.A = input.LC((int)length);
			return block;
		}
	}

	/// <summary>Image mark data: eight header words (N), then the image bytes.</summary>
	internal class ImageDataBlock : DataBlock
	{
		internal int[] N = new int[8];
		internal byte[] A = new byte[0];

		internal static ImageDataBlock PB(VDB input, uint length)
		{
			ImageDataBlock block = new ImageDataBlock();
			for (int i = 0; i < 8; i++)
			{
				block.N[i] = input.FC();
			}
			block.A = input.LC((int)Math.Max(0, (long)length - 32));
			return block;
		}

		internal override void WriteTo(VDB output)
		{
			for (int i = 0; i < 8; i++)
			{
				output.IB(N[i]);
			}
			output.IB(A);
		}
	}

	/// <summary>The page an embedded image mark carries, stored as a TIFF.</summary>
	internal class ImagePageBlock : DataBlock
	{
		internal ImGearPage _page;

		internal static ImagePageBlock PB(VDB input, uint length)
		{
			ImagePageBlock block = new ImagePageBlock();
			byte[] data = input.LC((int)length);
			if (data.Length > 0)
			{
				block._page = ImGearFileFormats.LoadPage(new MemoryStream(data), 0);
			}
			return block;
		}

		internal override void WriteTo(VDB output)
		{
			if (_page != null)
			{
				using (MemoryStream stream = new MemoryStream())
				{
					ImGearFileFormats.SavePage(_page, stream, ImGearSavingFormats.TIFF);
					output.IB(stream.ToArray());
				}
			}
		}
	}
}
