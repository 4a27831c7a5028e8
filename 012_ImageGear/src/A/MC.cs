// The marks name this record ImGearARTMarkInfo; the reader names it MC. It is one record.
global using ImGearARTMarkInfo = A.MC;

using System;
using System.Collections.Generic;
using System.Drawing;
using ImageGear.Core;
using ImageGear.ART.ART30.WindowsAPI;

namespace A
{
	/// <summary>
	/// One mark of the legacy annotation stream: the fixed 164-byte mark record (type, bounds, two colours,
	/// highlighting, transparency, line size, two points, an ANSI LOGFONT, four flags and ten reserved words)
	/// followed by the named blocks attached to the mark (group number, group name, points, text...).
	/// The reader fills the short fields; the marks read and write them through the named properties.
	/// </summary>
	internal class MC
	{
		/// <summary>Opacity a mark gets when it is read as a highlighter.</summary>
		internal const int FB = 128;

		// mark type (ImGearARTMarkType)
		internal int B;
		// bounds: left, top, right, bottom
		internal int C;
		internal int D;
		internal int E;
		internal int F;
		// main colour (line, fill) and second colour (text, pin)
		internal ImGearRGBQuad MB;
		internal ImGearRGBQuad NB;
		// highlighting flag (drawn see-through) and transparency flag
		internal int O;
		internal int J;
		// line size and line style (ImGearARTPenStyle)
		internal int Q;
		internal int R;
		// end point
		internal int M;
		// font: the record's LOGFONT and the Font made from it
		internal LOGFONT T = new LOGFONT();
		internal Font U;
		// minimizable, time, visible, permissions
		internal int L;
		internal int S;
		internal int N;
		internal int V;
		// reserved words; Y[9] set to 1 marks a font that keeps its size on every resolution
		internal int[] Y = new int[11];
		// the raster page an encryption mark was read with
		internal ImGearRasterPage EB;

		// data holders the marks add beside the fields (a sound, a button's text...)
		internal System.Collections.Generic.List<ImageGear.ART.WSXML.ImGearWSXMLdataholder> dataHolders =
			new System.Collections.Generic.List<ImageGear.ART.WSXML.ImGearWSXMLdataholder>();

		// named blocks attached to the mark, in stream order
		internal NamedBlockList DB = new NamedBlockList();

		// the names the marks read the fields by

		internal int Type
		{
			get { return B; }
			set { B = value; }
		}

		internal int MarkType
		{
			get { return B; }
			set { B = value; }
		}

		internal ImGearRectangle OB
		{
			get { return new ImGearRectangle(C, D, E - C + 1, F - D + 1); }
			set
			{
				C = value.Left;
				D = value.Top;
				E = value.Right;
				F = value.Bottom;
			}
		}

		internal ImGearRectangle Bounds
		{
			get { return OB; }
			set { OB = value; }
		}

		internal ImGearRectangle Rectangle
		{
			get { return OB; }
			set { OB = value; }
		}

		internal ImGearRectangle rectangle
		{
			get { return OB; }
			set { OB = value; }
		}

		internal ImGearRGBQuad Color
		{
			get { return MB; }
			set { MB = value; }
		}

		internal int BorderWidth
		{
			get { return Q; }
			set { Q = value; }
		}

		internal int LineWidth
		{
			get { return Q; }
			set { Q = value; }
		}

		internal int Width
		{
			get { return Q; }
			set { Q = value; }
		}

		internal int BorderStyle
		{
			get { return R; }
			set { R = value; }
		}

		internal int LineStyle
		{
			get { return R; }
			set { R = value; }
		}

		internal int Style
		{
			get { return R; }
			set { R = value; }
		}

		internal int IsHighlighter
		{
			get { return O; }
			set { O = value; }
		}

		internal int Highlight
		{
			get { return O; }
			set { O = value; }
		}

		internal int Opacity
		{
			get { return O; }
			set { O = value; }
		}

		internal int Transparent
		{
			get { return O; }
			set { O = value; }
		}

		/// <summary>Adds a data holder to the mark.</summary>
		internal void Add(string name, object data)
		{
			dataHolders.Add(new ImageGear.ART.WSXML.ImGearWSXMLdataholder(name, data));
		}

		/// <summary>The drawings an image mark keeps here (held among the data holders).</summary>
		internal System.Collections.Generic.List<ImageGear.ART.WSXML.ImGearWSXMLdataholder> Drawings
		{
			get { return dataHolders; }
		}

		/// <summary>Adds a drawing of an image mark.</summary>
		internal void AddDrawing(string name, object data)
		{
			dataHolders.Add(new ImageGear.ART.IART.ARTDrawing(name, data));
		}

		/// <summary>Attaches a named block to the mark.</summary>
		internal void GB(string name, DataBlock block)
		{
			DB.B(new NamedBlock(name, block));
		}

		/// <summary>The first attached block of the given name, or null.</summary>
		internal DataBlock FindBlock(string name)
		{
			foreach (NamedBlock block in DB)
			{
				if (block.A == name)
				{
					return block.B;
				}
			}
			return null;
		}

		/// <summary>The group member number the mark was written with, 0 when it has none.</summary>
		internal int IB()
		{
			GroupMemberNumberBlock block = FindBlock(DE.B(3980)) as GroupMemberNumberBlock;
			return block == null ? 0 : block.A;
		}

		/// <summary>The group name the mark was written with, or null.</summary>
		internal string HB()
		{
			GroupNameBlock block = FindBlock(DE.B(3963)) as GroupNameBlock;
			return block == null ? null : block.A;
		}

		/// <summary>Writes the attached blocks, each as a named block of the mark.</summary>
		internal void KB(VDB output)
		{
			foreach (NamedBlock block in DB)
			{
				LB(StreamTagKind.C, block.A, block.B, output);
			}
		}

		/// <summary>Writes a named block for the whole page.</summary>
		internal static void JB(string name, DataBlock block, VDB output)
		{
			LB(StreamTagKind.A, name, block, output);
		}

		// tag, 8-byte name, payload length, payload
		private static void LB(StreamTagKind kind, string name, DataBlock block, VDB output)
		{
			VDB payload = VDB.ZB();
			block.WriteTo(payload);
			payload.OB(0, RDB.Begin);
			byte[] data = payload.LC((int)payload.JB);
			byte[] rawName = new byte[8];
			byte[] nameBytes = IBB.A(name);
			Array.Copy(nameBytes, rawName, Math.Min(8, nameBytes.Length));
			output.IB((int)kind);
			output.IB(12);
			output.IB(rawName);
			output.IB(data.Length);
			output.IB(data);
		}

		/// <summary>Reads a mark record.</summary>
		internal static MC QB(VDB input)
		{
			MC mark = new MC();
			mark.B = input.FC();
			mark.C = input.FC();
			mark.D = input.FC();
			mark.E = input.FC();
			mark.F = input.FC();
			mark.MB = ReadColor(input);
			mark.NB = ReadColor(input);
			mark.O = input.FC();
			mark.J = input.FC();
			mark.Q = input.FC();
			mark.R = input.FC();
			mark.M = input.FC();
			mark.T.lfHeight = input.FC();
			mark.T.lfWidth = input.FC();
			mark.T.lfEscapement = input.FC();
			mark.T.lfOrientation = input.FC();
			mark.T.lfWeight = input.FC();
			mark.T.lfItalic = input.LB();
			mark.T.lfUnderline = input.LB();
			mark.T.lfStrikeOut = input.LB();
			mark.T.lfCharSet = input.LB();
			mark.T.lfOutPrecision = input.LB();
			mark.T.lfClipPrecision = input.LB();
			mark.T.lfQuality = input.LB();
			mark.T.lfPitchAndFamily = input.LB();
			mark.T.lfFaceName = IBB.E(input.LC(32));
			mark.L = input.FC();
			mark.S = input.FC();
			mark.N = input.FC();
			mark.V = input.FC();
			for (int i = 0; i < 10; i++)
			{
				mark.Y[i] = input.FC();
			}
			return mark;
		}

		/// <summary>Writes a mark record (its attached blocks are written by KB).</summary>
		internal static void PB(VDB output, MC mark)
		{
			output.IB(mark.B);
			output.IB(mark.C);
			output.IB(mark.D);
			output.IB(mark.E);
			output.IB(mark.F);
			WriteColor(output, mark.MB);
			WriteColor(output, mark.NB);
			output.IB(mark.O);
			output.IB(mark.J);
			output.IB(mark.Q);
			output.IB(mark.R);
			output.IB(mark.M);
			output.IB(mark.T.lfHeight);
			output.IB(mark.T.lfWidth);
			output.IB(mark.T.lfEscapement);
			output.IB(mark.T.lfOrientation);
			output.IB(mark.T.lfWeight);
			output.IB(mark.T.lfItalic);
			output.IB(mark.T.lfUnderline);
			output.IB(mark.T.lfStrikeOut);
			output.IB(mark.T.lfCharSet);
			output.IB(mark.T.lfOutPrecision);
			output.IB(mark.T.lfClipPrecision);
			output.IB(mark.T.lfQuality);
			output.IB(mark.T.lfPitchAndFamily);
			byte[] face = new byte[32];
			byte[] faceBytes = IBB.A(mark.T.lfFaceName ?? string.Empty);
			Array.Copy(faceBytes, face, Math.Min(31, faceBytes.Length));
			output.IB(face);
			output.IB(mark.L);
			output.IB(mark.S);
			output.IB(mark.N);
			output.IB(mark.V);
			for (int i = 0; i < 10; i++)
			{
				output.IB(mark.Y[i]);
			}
		}

		// an RGBQUAD: blue, green, red, reserved
		private static ImGearRGBQuad ReadColor(VDB input)
		{
			byte blue = input.LB();
			byte green = input.LB();
			byte red = input.LB();
			byte reserved = input.LB();
			return new ImGearRGBQuad(red, green, blue, reserved);
		}

		private static void WriteColor(VDB output, ImGearRGBQuad color)
		{
			output.IB(color.Blue);
			output.IB(color.Green);
			output.IB(color.Red);
			output.IB(color.Reserved);
		}
	}
}
