/*
 * Maps a ripple pattern to a displacement. HorizontalShear and Radial run the wave effect with
 * linear ramps at 0 or 45 degrees. The other handled patterns build a 16-bit gray map and run the
 * map displacement over it at zoom 1 with no offset. Any other pattern returns the image
 * untouched. The pyramid, diamond and frame builders round odd sizes up to even and fill by
 * symmetry.
 */
using System;
using ImageGear.Core;
using ImageGear.Processing;

namespace A
{
	internal class MAE
	{
		public MAE()
		{
		}

		public static ImGearDIB A(ImGearDIB image, float amplitude, int width, int height, ImGearRipplePattern pattern, float factor, bool invert, IImGearRectangle rect)
		{
			// The nested checks send Bidirectional to the pyramid map, DiamondInside to the frame
			// map, Diamond to the diamond map and Elliptical to the mosaic map.
			if (!ImGearRipplePattern.Bidirectional.Equals(pattern))
			{
				if (!ImGearRipplePattern.DiamondInside.Equals(pattern))
				{
					if (!ImGearRipplePattern.Diamond.Equals(pattern))
					{
						if (!ImGearRipplePattern.Elliptical.Equals(pattern))
						{
							if (ImGearRipplePattern.HorizontalShear.Equals(pattern) || ImGearRipplePattern.Radial.Equals(pattern))
							{
								LAE lAE=new LAE(image,null,factor,rect);
								// Both ramps use phase 0 and take invert as their direction, so
								// invert reverses the slope of the wave.
								lAE.MJ(amplitude,CreateRamp(width,invert),CreateRamp(height,invert),width,0,height,0,(ImGearRipplePattern.HorizontalShear.Equals(pattern)?0:45));
								if (image is Annotations.Model.AlignedDib)
								{
									return lAE.ProcessPixels();
								}
								return lAE.ProcessBilevel();
							}
							return image;
						}
						JAE jAE=new JAE(image,CreateMosaicMap(width,height),amplitude,1f,0,0,factor,invert,rect);
						if (image is Annotations.Model.AlignedDib)
						{
							return jAE.ProcessPixels();
						}
						return jAE.ProcessBilevel();
					}
					JAE jAE2=new JAE(image,CreateDiamondMap(width,height),amplitude,1f,0,0,factor,invert,rect);
					if (image is Annotations.Model.AlignedDib)
					{
						return jAE2.ProcessPixels();
					}
					return jAE2.ProcessBilevel();
				}
				JAE jAE3=new JAE(image,CreateFrameMap(width,height),amplitude,1f,0,0,factor,invert,rect);
				if (image is Annotations.Model.AlignedDib)
				{
					return jAE3.ProcessPixels();
				}
				return jAE3.ProcessBilevel();
			}
			JAE jAE4=new JAE(image,CreatePyramidMap(width,height),amplitude,1f,0,0,factor,invert,rect);
			if (image is Annotations.Model.AlignedDib)
			{
				return jAE4.ProcessPixels();
			}
			return jAE4.ProcessBilevel();
		}

		/// <summary>
		/// Steps by 2/length, starting at -1, or starting at +1 and going down when descending, so
		/// the far end is never reached: length 4 gives -1, -0.5, 0, 0.5.
		/// </summary>
		private static float[] CreateRamp(int length,bool descending)
		{
			float[] array=new float[length];
			float step;
			float value;
			if (descending)
			{
				step=-2f/(float)length;
				value=1f;
			}
			else
			{
				step=2f/(float)length;
				value=-1f;
			}
			for (int i=0;i<length;i++)
			{
				array[i]=value;
				value+=step;
			}
			return array;
		}

		private static ImGearDIB CreatePyramidMap(int width, int height)
		{
			if ((width & 1)!=0)
			{
				width++;
			}
			if ((height & 1)!=0)
			{
				height++;
			}
			int[] accessDepths=new int[]
			{
				16
			};
			Annotations.Model.AlignedDib map=(Annotations.Model.AlignedDib)ImGearDIB.M(width,height,new ImGearColorSpace(ImGearColorSpaceIDs.Gray),accessDepths,true);
			ushort[] data=(ushort[])map.ImageData;
			// Row and column levels each stay below 32768 over half the map, so their sum fits a
			// ushort and peaks at the centre. A 4×4 map gives rows 0, 16384 and 16384, 32768 in
			// each quadrant.
			double rowStep=65536.0/(double)height;
			double rowLevel=0.0;
			for (int i=0;i<height/2;i++)
			{
				int topLeft=map.GetRowOffset(i);
				int topRight=topLeft+width-1;
				int bottomLeft=map.GetRowOffset(height-i-1);
				int bottomRight=bottomLeft+width-1;
				int end=topLeft+width/2;
				double columnStep=65536.0/(double)width;
				double columnLevel=0.0;
				while (topLeft<end)
				{
					// Each value goes to four mirrored positions, so only the top-left quadrant is
					// computed.
					data[topLeft]=(data[topRight]=(data[bottomLeft]=(data[bottomRight]=(ushort)(rowLevel+columnLevel+0.5))));
					topLeft++;
					topRight--;
					bottomLeft++;
					bottomRight--;
					columnLevel+=columnStep;
				}
				rowLevel+=rowStep;
			}
			return map;
		}

		private static ImGearDIB CreateDiamondMap(int width, int height)
		{
			if ((width & 1)!=0)
			{
				width++;
			}
			if ((height & 1)!=0)
			{
				height++;
			}
			int[] accessDepths=new int[]
			{
				16
			};
			Annotations.Model.AlignedDib map=(Annotations.Model.AlignedDib)ImGearDIB.M(width,height,new ImGearColorSpace(ImGearColorSpaceIDs.Gray),accessDepths,true);
			ushort[] data=(ushort[])map.ImageData;
			// Steps are doubled because each level climbs over only half the map. With height 8
			// the row levels are 0, 16384, 32768 and 49152.
			double rowStep=65536.0/(double)height*2.0;
			double columnStep=65536.0/(double)width*2.0;
			double slope=(double)width/(double)height;
			double rowLevel=0.0;
			double innerStart=0.0;
			// The inner band starts as [0, width] and narrows by width/height on each side per
			// row, tracing a diamond. Pixels inside the band take the row level and pixels outside
			// it take the column level.
			double innerEnd=(double)height*slope;
			for (int i=0;i<height/2;i++)
			{
				int top=map.GetRowOffset(i);
				int bottom=map.GetRowOffset(height-i-1);
				int end=top+width;
				int middle=top+width/2;
				double columnLevel=0.0;
				double column=0.0;
				while (top<end)
				{
					if (column<innerStart || column>innerEnd)
					{
						data[top]=(data[bottom]=(ushort)(columnLevel+0.5));
					}
					else
					{
						data[top]=(data[bottom]=(ushort)(rowLevel+0.5));
					}
					if (top<middle)
					{
						columnLevel+=columnStep;
					}
					else
					{
						columnLevel-=columnStep;
					}
					top++;
					bottom++;
					column++;
				}
				rowLevel+=rowStep;
				innerStart+=slope;
				innerEnd-=slope;
			}
			return map;
		}

		private static ImGearDIB CreateFrameMap(int width, int height)
		{
			if ((width & 1)!=0)
			{
				width++;
			}
			if ((height & 1)!=0)
			{
				height++;
			}
			int[] accessDepths=new int[]
			{
				16
			};
			Annotations.Model.AlignedDib map=(Annotations.Model.AlignedDib)ImGearDIB.M(width,height,new ImGearColorSpace(ImGearColorSpaceIDs.Gray),accessDepths,true);
			ushort[] data=(ushort[])map.ImageData;
			int stride=map.GetRowStride();
			// At most 10 nested rectangular rings are drawn, each inset one pixel from the last.
			// Levels fall by 3276 per ring inward, so with 10 rings the outer ring holds 32760 and
			// the innermost 3276. Pixels inside the rings are not written here.
			int rings=Math.Min(10,Math.Min(width/2,height/2));
			int level=rings*3276;
			int levelStep=3276;
			for (int i=0;i<rings;i++)
			{
				int top=map.GetRowOffset(i)+i;
				int bottom=map.GetRowOffset(height-i-1)+i;
				int end=top+width-2*i;
				while (top<end)
				{
					data[top]=(data[bottom]=(ushort)level);
					top++;
					bottom++;
				}
				top=map.GetRowOffset(i)+i;
				int right=map.GetRowOffset(i)+(width-i-1);
				// The left and right edges step by the row stride and cover height-2i rows for
				// ring i.
				end=top+(height-2*i)*stride;
				while (top<end)
				{
					data[top]=(data[right]=(ushort)level);
					top+=stride;
					right+=stride;
				}
				level-=levelStep;
			}
			return map;
		}

		private static ImGearDIB CreateMosaicMap(int width, int height)
		{
			int[] accessDepths=new int[]
			{
				16
			};
			Annotations.Model.AlignedDib map=(Annotations.Model.AlignedDib)ImGearDIB.M(width,height,new ImGearColorSpace(ImGearColorSpaceIDs.Gray),accessDepths,true);
			map.Signed=false;
			ImGearMosaicFillParams imGearMosaicFillParams=new ImGearMosaicFillParams();
			ImGearMosaicCellParams imGearMosaicCellParams=new ImGearMosaicCellParams();
			ImGearMosaicBorderParams imGearMosaicBorderParams=new ImGearMosaicBorderParams();
			imGearMosaicFillParams.Opacity=0f;
			// Cells are 5×5 diamonds with 2-pixel borders at the full 16-bit value 65535, and the
			// fill opacity is 0.
			imGearMosaicCellParams.Width=5;
			imGearMosaicCellParams.Height=5;
			imGearMosaicCellParams.Type=ImGearMosaicType.Diamond;
			imGearMosaicBorderParams.Width=2;
			imGearMosaicBorderParams.Height=2;
			imGearMosaicBorderParams.Irregularity=20;
			imGearMosaicBorderParams.Color=new ImGearPixel(1,16);
			imGearMosaicBorderParams.Color[0]=65535;
			imGearMosaicBorderParams.Opacity=1f;
			PixelateAndMosaic.B(map,null,imGearMosaicCellParams,imGearMosaicBorderParams,null,5.0,0,1,null);
			EX.H(map,3,0,1,null);
			return map;
		}
	}
}
