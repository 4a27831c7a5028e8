/*
 * Displaces pixels using a tiled displacement map. Each output pixel's source coordinate is its
 * own position plus the map's local gradient times a level read from the map sample under it. The
 * constructor does the setup: it keeps the map samples in a typed array that matches the bit
 * depth, sets a recentring offset for unsigned maps, and precomputes zoomed, wrapping column and
 * row lookups. GetSourceRow reads all of these for each row. With a null map, mapData stays unset
 * and ProcessPixels returns the source unchanged.
 */
using System;
using ImageGear.Core;

namespace A
{
	internal class JAE:DisplacementEffect
	{
		private int mapWidth;

		private int mapHeight;

		private int mapStride;

		private int mapChannels;

		private float scale;

		private int[] columnLookup;

		private int[] rowLookup;

		private byte[] unsignedBytes;

		private sbyte[] signedBytes;

		private ushort[] unsignedWords;

		private short[] signedWords;

		private uint[] unsignedDwords;

		private int[] signedDwords;

		private Array mapData;

		private int mapBits;

		private bool mapSigned;

		private int mapOffset;

		public JAE(ImGearDIB image, ImGearDIB map, float amount, float zoom, int offsetX, int offsetY, float factor, bool invert, IImGearRectangle rect):base(image,null,factor,false,rect)
		{
			// Returning here leaves every map field at its default, and ProcessPixels checks
			// mapData for exactly this case.
			if (map==null)
			{
				return;
			}
			mapBits=map.BitsPerChannel;
			mapSigned=map.Signed;
			mapOffset=0;
			mapData=((Annotations.Model.AlignedDib)map).ImageData;
			switch (mapBits)
			{
			case 8:
				if (mapSigned)
				{
					signedBytes=(sbyte[])mapData;
				}
				else
				{
					unsignedBytes=(byte[])mapData;
					// Unsigned samples are recentred on this midpoint, so samples below it give a
					// negative level and reverse the direction of the displacement.
					mapOffset=127;
				}
				break;
			case 16:
				if (mapSigned)
				{
					signedWords=(short[])mapData;
				}
				else
				{
					unsignedWords=(ushort[])mapData;
					mapOffset=32767;
				}
				break;
			case 32:
				if (mapSigned)
				{
					signedDwords=(int[])mapData;
				}
				else
				{
					unsignedDwords=(uint[])mapData;
					mapOffset=2147483647;
				}
				break;
			}
			mapWidth=map.Width;
			mapHeight=map.Height;
			mapStride=((Annotations.Model.AlignedDib)map).GetRowStride();
			mapChannels=map.ChannelCount;
			// Shift binds more loosely than subtraction, so this divides by 2^(bits-8). Together
			// with the later division by 2^bits, an 8-bit map with amount 10 gives 10/256 ≈ 0.039
			// per unit of level.
			scale=amount/(1<<map.BitsPerChannel-8);
			columnLookup=new int[image.Width];
			rowLookup=new int[image.Height];
			int index=0;
			int x=0;
			int y=0;
			// x and y advance in whole map tiles until they reach the offset, so for a
			// non-negative offset x-offsetX starts in [0, mapWidth). For example, offsetX 5 with
			// mapWidth 4 gives x = 8 and a first column index of 3 at zoom 1.
			while (x<offsetX)
			{
				x+=mapWidth;
			}
			while (y<offsetY)
			{
				y+=mapHeight;
			}
			// The base's Initialized flag carries the invert choice, and GetSourceRow negates both
			// gradients when it is set.
			Initialized=invert;
			for (index=0;index<columnLookup.Length;index++)
			{
				// Each output column moves the map coordinate on by zoom, rounded and wrapped with
				// %, so the map repeats across the image.
				columnLookup[index]=(int)((x-offsetX)*zoom+0.5)%mapWidth;
				x++;
			}
			for (index=0;index<rowLookup.Length;index++)
			{
				rowLookup[index]=(int)((y-offsetY)*zoom+0.5)%mapHeight;
				y++;
			}
			scale/=(float)(1L<<map.BitsPerChannel);
		}

		public override ImGearDIB ProcessPixels()
		{
			if (mapData==null)
			{
				return Source;
			}
			if (Source is Annotations.Model.AlignedDib)
			{
				return base.ProcessPixels();
			}
			return base.ProcessBilevel();
		}

		public override void GetSourceRow(int row, int[] xCoords, int[] yCoords)
		{
			// Neighbours are clamped at the map edges, so border samples use a one-sided
			// difference instead of a central one.
			int mapRow=rowLookup[row];
			int below=mapRow+1;
			int above=mapRow-1;
			if (above<0)
			{
				above=0;
			}
			if (below>=mapHeight)
			{
				below=mapHeight-1;
			}
			int rowStart=mapRow*mapStride;
			int belowStart=below*mapStride;
			int aboveStart=above*mapStride;
			int x;
			int dx=0;
			int dy=0;
			float level=0f;
			for (x=this.A;x<=E;x++)
			{
				int column=columnLookup[x];
				int right=column+1;
				int left=column-1;
				if (left<0)
				{
					left=0;
				}
				if (right>=mapWidth)
				{
					right=mapWidth-1;
				}
				switch (mapBits)
				{
				case 8:
					if (mapSigned)
					{
						level=signedBytes[rowStart+mapChannels*column]*scale;
						dx=signedBytes[rowStart+mapChannels*right]-signedBytes[rowStart+mapChannels*left];
						dy=signedBytes[belowStart+mapChannels*column]-signedBytes[aboveStart+mapChannels*column];
					}
					else
					{
						level=(unsignedBytes[rowStart+mapChannels*column]-mapOffset)*scale;
						dx=unsignedBytes[rowStart+mapChannels*right]-unsignedBytes[rowStart+mapChannels*left];
						dy=unsignedBytes[belowStart+mapChannels*column]-unsignedBytes[aboveStart+mapChannels*column];
					}
					break;
				case 16:
					if (mapSigned)
					{
						level=signedWords[rowStart+mapChannels*column]*scale;
						dx=signedWords[rowStart+mapChannels*right]-signedWords[rowStart+mapChannels*left];
						dy=signedWords[belowStart+mapChannels*column]-signedWords[aboveStart+mapChannels*column];
					}
					else
					{
						level=(unsignedWords[rowStart+mapChannels*column]-mapOffset)*scale;
						dx=unsignedWords[rowStart+mapChannels*right]-unsignedWords[rowStart+mapChannels*left];
						dy=unsignedWords[belowStart+mapChannels*column]-unsignedWords[aboveStart+mapChannels*column];
					}
					break;
				case 32:
					if (mapSigned)
					{
						level=signedDwords[rowStart+mapChannels*column]*scale;
						dx=signedDwords[rowStart+mapChannels*right]-signedDwords[rowStart+mapChannels*left];
						dy=signedDwords[belowStart+mapChannels*column]-signedDwords[aboveStart+mapChannels*column];
					}
					else
					{
						level=((long)unsignedDwords[rowStart+mapChannels*column]-mapOffset)*scale;
						// The uint difference wraps around, and the unchecked cast turns it back
						// into a signed step, so 5 - 7 becomes -2.
						dx=unchecked((int)(unsignedDwords[rowStart+mapChannels*right]-unsignedDwords[rowStart+mapChannels*left]));
						dy=unchecked((int)(unsignedDwords[belowStart+mapChannels*column]-unsignedDwords[aboveStart+mapChannels*column]));
					}
					break;
				}
				if (Initialized)
				{
					dx=-dx;
					dy=-dy;
				}
				// When Smooth is set, the offsets pass through the base column and row filters
				// before being added. Otherwise the source x is x + dx·level, truncated toward
				// zero.
				if (Smooth)
				{
					double shift=columnFilterX.Filter(dx*level,x);
					xCoords[x]=(int)rowFilterX.Filter(shift,0)+x;
					shift=columnFilterY.Filter(dy*level,x);
					yCoords[x]=(int)rowFilterY.Filter(shift,0)+row;
				}
				else
				{
					xCoords[x]=(int)(x+dx*level);
					yCoords[x]=(int)(row+dy*level);
				}
			}
		}

		/// <summary>
		/// Builds the effect and runs ProcessPixels for AlignedDib images and ProcessBilevel for
		/// any other image.
		/// </summary>
		public static ImGearDIB LJ(ImGearDIB image, ImGearDIB map, float amount, float zoom, int offsetX, int offsetY, float factor, bool invert, IImGearRectangle rect)
		{
			JAE jAE=new JAE(image,map,amount,zoom,offsetX,offsetY,factor,invert,rect);
			if (image is Annotations.Model.AlignedDib)
			{
				return jAE.ProcessPixels();
			}
			return jAE.ProcessBilevel();
		}
	}
}
