using System;
using ImageGear.Core;

namespace A
{
	internal class OAE
	{
		private int width;

		private int lineCount;

		private int border;

		private int channels;

		public Array[] E;

		public OAE()
		{
			width=0;
			lineCount=0;
			border=0;
		}

		public void F(int width, int lineCount, int border, Type elementType, int channels)
		{
			this.width=width;
			this.lineCount=lineCount;
			this.border=border;
			this.channels=channels;
			string typeName=elementType.Name;
			// The jagged array type is chosen by comparing the element type's name with strings
			// from EDE.B.
			if (typeName==EDE.B(315))
			{
				E=new byte[lineCount][];
			}
			else if (typeName==EDE.B(324))
			{
				E=new sbyte[lineCount][];
			}
			else if (typeName==EDE.B(335))
			{
				E=new short[lineCount][];
			}
			else if (typeName==EDE.B(346))
			{
				E=new ushort[lineCount][];
			}
			else if (typeName==EDE.B(359))
			{
				E=new short[lineCount][];
			}
			else if (typeName==EDE.B(370))
			{
				E=new ushort[lineCount][];
			}
			for (int i=0;i<E.Length;i++)
			{
				// Each line holds width plus two borders plus lineCount extra pixels, all times
				// channels.
				E[i]=Array.CreateInstance(elementType,(this.width+2*this.border+lineCount)*this.channels);
			}
		}

		public void G()
		{
			if (E.Length>1)
			{
				Array array=E[0];
				int i;
				for (i=0;i<E.Length-1;i++)
				{
					E[i]=E[i+1];
				}
				E[i]=array;
			}
		}

		public void H(ImGearDIB image, int x, int y)
		{
			G();
			Array array=E[E.Length-1];
			// Rows past the bottom are clamped to the last row, so reading beyond the image
			// repeats that row.
			if (y>=image.Height)
			{
				y=image.Height-1;
			}
			Array.Copy(image.GetRowCopy(x,y,width).A,0,array,border*channels,width*channels);
			for (int i=0;i<border;i++)
			{
				Array.Copy(array,border*channels,array,i*channels,channels);
				Array.Copy(array,(border+width-1)*channels,array,(i+border+width)*channels,channels);
			}
		}

		public void I(int index)
		{
			Array.Clear(E[index],0,E[index].Length);
		}

		public void I()
		{
			for (int i=0;i<E.Length;i++)
			{
				Array.Clear(E[i],0,E[i].Length);
			}
		}
	}
}
