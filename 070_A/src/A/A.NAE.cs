using System;
using ImageGear.Core;
using ImageGear.Processing;

namespace A
{
	internal class NAE
	{
		private double[] fractionalShifts;

		private int[] wholeShifts;

		private ImGearDIB image;

		private int start;

		private ImGearShearFillStyle fillStyle;

		private bool horizontal;

		private bool interpolate;

		private Array fillLine;

		private int fillChannels;

		public NAE(ImGearDIB image, int start, double[] amounts, ImGearShearFillStyle style, bool interpolate, bool horizontal, ImGearPixel fillColor)
		{
			int count=amounts.Length;
			fillStyle=style;
			this.horizontal=horizontal;
			this.image=image;
			this.interpolate=interpolate;
			this.start=start;
			if (this.start<=0)
			{
				this.start=0;
			}
			if (count<0)
			{
				count=0;
			}
			int length;
			int lines;
			if (this.horizontal)
			{
				length=this.image.Width;
				lines=this.image.Height;
			}
			else
			{
				lines=this.image.Width;
				length=this.image.Height;
			}
			if (this.start>=lines)
			{
				this.start=lines-1;
			}
			if (this.start+count>lines)
			{
				count=lines-this.start;
			}
			fillChannels=image.ChannelCount;
			if (style==ImGearShearFillStyle.Color)
			{
				Type elementType;
				if (image is Annotations.Model.DibBitmap)
				{
					elementType=typeof(byte);
				}
				else
				{
					elementType=((Annotations.Model.AlignedDib)image).ImageData.GetType().GetElementType();
				}
				fillChannels=image.ChannelCount;
				fillLine=Array.CreateInstance(elementType,length*image.ChannelCount);
				// The fill line is filled only when the colour's element type matches the image's;
				// otherwise it keeps the zeros a new array holds. Image channels beyond the
				// colour's channel count also stay zero.
				if (fillColor != null && fillColor.A.GetType().GetElementType()==elementType)
				{
					if (fillChannels>fillColor.ChannelCount)
					{
						fillChannels=fillColor.ChannelCount;
					}
					int offset=0;
					for (int i=0;i<length;i++)
					{
						Array.Copy(fillColor.A,0,fillLine,offset,fillChannels);
						offset+=image.ChannelCount;
					}
				}
			}
			if (this.interpolate)
			{
				fractionalShifts=new double[count];
				for (int j=0;j<fractionalShifts.Length;j++)
				{
					double amount;
					// Clip limits the amount to [-1, 1]. The other styles keep only the fractional
					// part, truncated toward zero, so -1.3 becomes -0.3. Over 100 pixels, 1.3
					// gives 100 under Clip and 30 otherwise.
					if (fillStyle==ImGearShearFillStyle.Clip)
					{
						if (amounts[j]>=1.0)
						{
							amount=1.0;
						}
						else if (amounts[j]<= -1.0)
						{
							amount=-1.0;
						}
						else
						{
							amount=amounts[j];
						}
					}
					else
					{
						amount=amounts[j]-(double)((int)amounts[j]);
					}
					fractionalShifts[j]=amount*(double)length;
				}
			}
			else
			{
				wholeShifts=new int[count];
				for (int k=0;k<wholeShifts.Length;k++)
				{
					double amount;
					if (fillStyle==ImGearShearFillStyle.Clip)
					{
						if (amounts[k]>=1.0)
						{
							amount=1.0;
						}
						else if (amounts[k]<= -1.0)
						{
							amount=-1.0;
						}
						else
						{
							amount=amounts[k];
						}
					}
					else
					{
						amount=amounts[k]-(double)((int)amounts[k]);
					}
					// Rounds half away from zero, so 0.125 of 100 pixels becomes 13 and -0.125
					// becomes -13.
					wholeShifts[k]=(int)((amount>0.0)?(amount*(double)length+0.5):(amount*(double)length-0.5));
				}
			}
		}

		/// <summary>
		/// Copies length pixels of channels elements from source into target, moved by shift, then
		/// fills the vacated span. Repeat wraps the displaced pixels around, Color uses the fill
		/// line, the enum's zero value keeps the original pixels there, and any other style repeats
		/// the nearest edge pixel. Every element of target is written, so callers can reuse target
		/// buffers. A shift of 0 takes the negative branch and copies the whole line. The absolute
		/// value of shift must not exceed length.
		/// </summary>
		private void ShiftLine(Array source, Array target, int length, int shift)
		{
			int channels=image.ChannelCount;
			if (shift>0)
			{
				Array.Copy(source,0,target,shift*channels,(length-shift)*channels);
				switch (fillStyle)
				{
				case ImGearShearFillStyle.Repeat:
					Array.Copy(source,(length-shift)*channels,target,0,shift*channels);
					break;
				case default(ImGearShearFillStyle):
					Array.Copy(source,0,target,0,shift*channels);
					break;
				case ImGearShearFillStyle.Color:
					Array.Copy(fillLine,0,target,0,shift*channels);
					break;
				default:
				{
					int offset=0;
					for (int i=0;i<shift;i++)
					{
						Array.Copy(source,0,target,offset,channels);
						offset+=channels;
					}
					break;
				}
				}
				return;
			}
			shift=-shift;
			Array.Copy(source,shift*channels,target,0,(length-shift)*channels);
			switch (fillStyle)
			{
			case ImGearShearFillStyle.Repeat:
				Array.Copy(source,0,target,(length-shift)*channels,shift*channels);
				break;
			case default(ImGearShearFillStyle):
				Array.Copy(source,(length-shift)*channels,target,(length-shift)*channels,shift*channels);
				break;
			case ImGearShearFillStyle.Color:
				Array.Copy(fillLine,0,target,(length-shift)*channels,shift*channels);
				break;
			default:
			{
				int offset=(length-shift)*channels;
				for (int i=0;i<shift;i++)
				{
					Array.Copy(source,(length-1)*channels,target,offset,channels);
					offset+=channels;
				}
				break;
			}
			}
		}

		private void BlendSByte(sbyte[] target, sbyte[] other, int length, double weight)
		{
			length*=image.ChannelCount;
			for (int i=0;i<length;i++)
			{
				target[i]=(sbyte)((double)target[i]*(1.0-weight)+(double)other[i]*weight);
			}
		}

		private void BlendByte(byte[] target, byte[] other, int length, double weight)
		{
			length*=image.ChannelCount;
			for (int i=0;i<length;i++)
			{
				target[i]=(byte)((double)target[i]*(1.0-weight)+(double)other[i]*weight);
			}
		}

		private void BlendInt16(short[] target, short[] other, int length, double weight)
		{
			length*=image.ChannelCount;
			for (int i=0;i<length;i++)
			{
				target[i]=(short)((double)target[i]*(1.0-weight)+(double)other[i]*weight);
			}
		}

		private void BlendUInt16(ushort[] target, ushort[] other, int length, double weight)
		{
			length*=image.ChannelCount;
			for (int i=0;i<length;i++)
			{
				target[i]=(ushort)((double)target[i]*(1.0-weight)+(double)other[i]*weight);
			}
		}

		private void BlendInt32(int[] target, int[] other, int length, double weight)
		{
			length*=image.ChannelCount;
			for (int i=0;i<length;i++)
			{
				target[i]=(int)((double)target[i]*(1.0-weight)+(double)other[i]*weight);
			}
		}

		private void BlendUInt32(uint[] target, uint[] other, int length, double weight)
		{
			length*=image.ChannelCount;
			for (int i=0;i<length;i++)
			{
				target[i]=(uint)((double)target[i]*(1.0-weight)+(double)other[i]*weight);
			}
		}

		/// <summary>
		/// Mixes target toward other by weight for each element, truncating toward zero. For
		/// example, 100 and 200 at weight 0.3 give 130. Depths other than 8, 16 and 32 leave target
		/// unchanged.
		/// </summary>
		private void Blend(Array target, Array other, int length, double weight)
		{
			switch (image.BitsPerChannel)
			{
			case 8:
				if (image.Signed)
				{
					BlendSByte((sbyte[])target,(sbyte[])other,length,weight);
				}
				else
				{
					BlendByte((byte[])target,(byte[])other,length,weight);
				}
				break;
			case 16:
				if (image.Signed)
				{
					BlendInt16((short[])target,(short[])other,length,weight);
				}
				else
				{
					BlendUInt16((ushort[])target,(ushort[])other,length,weight);
				}
				break;
			case 32:
				if (image.Signed)
				{
					BlendInt32((int[])target,(int[])other,length,weight);
				}
				else
				{
					BlendUInt32((uint[])target,(uint[])other,length,weight);
				}
				break;
			}
		}

		private void ShearRows()
		{
			int width=image.Width;
			int channels=image.ChannelCount;
			ImGearPixelArray shifted=new ImGearPixelArray(width,channels,image.BitsPerChannel);
			ImGearPixelArray shiftedNext=new ImGearPixelArray(width,channels,image.BitsPerChannel);
			int count=interpolate ? fractionalShifts.Length : wholeShifts.Length;
			for (int i=0;i<count;i++)
			{
				// Each line is copied out first, so shifting reads unmodified pixels while the
				// result is written back over the same line.
				ImGearPixelArray rowCopy=image.GetRowCopy(0,start+i,width);
				if (interpolate)
				{
					// The line is built from the two whole shifts that bracket the fractional one.
					// For example, 2.3 uses shifts 2 and 3 with weight 0.3 toward 3, and -2.3 uses
					// -2 and -3 the same way.
					int shift=(int)fractionalShifts[i];
					int nextShift=(!(fractionalShifts[i]>0.0))?(shift-1):(shift+1);
					double weight=fractionalShifts[i]-(double)shift;
					if (weight<0.0)
					{
						weight= -weight;
					}
					if (fillStyle==ImGearShearFillStyle.Clip)
					{
						// A Clip amount of ±1 gives a shift of the full length, so the outer
						// neighbour is capped there to keep ShiftLine's copy counts non-negative.
						if (nextShift>width)
						{
							nextShift=width;
						}
						else if (nextShift< -width)
						{
							nextShift= -width;
						}
					}
					ShiftLine(rowCopy.A,shifted.A,width,shift);
					ShiftLine(rowCopy.A,shiftedNext.A,width,nextShift);
					Blend(shifted.A,shiftedNext.A,width,weight);
				}
				else
				{
					ShiftLine(rowCopy.A,shifted.A,width,wholeShifts[i]);
				}
				image.UpdateRowFrom(0,start+i,shifted);
			}
		}

		private void ShearColumns()
		{
			int height=image.Height;
			int channels=image.ChannelCount;
			ImGearPixelArray shifted=new ImGearPixelArray(height,channels,image.BitsPerChannel);
			ImGearPixelArray shiftedNext=new ImGearPixelArray(height,channels,image.BitsPerChannel);
			int count=interpolate ? fractionalShifts.Length : wholeShifts.Length;
			for (int i=0;i<count;i++)
			{
				// Columns follow the same steps as ShearRows, with the height as the line length.
				ImGearPixelArray columnCopy=image.GetColumnCopy(start+i,0,height);
				if (interpolate)
				{
					int shift=(int)fractionalShifts[i];
					int nextShift=(!(fractionalShifts[i]>0.0))?(shift-1):(shift+1);
					double weight=fractionalShifts[i]-(double)shift;
					if (weight<0.0)
					{
						weight= -weight;
					}
					if (fillStyle==ImGearShearFillStyle.Clip)
					{
						if (nextShift>height)
						{
							nextShift=height;
						}
						else if (nextShift< -height)
						{
							nextShift= -height;
						}
					}
					ShiftLine(columnCopy.A,shifted.A,height,shift);
					ShiftLine(columnCopy.A,shiftedNext.A,height,nextShift);
					Blend(shifted.A,shiftedNext.A,height,weight);
				}
				else
				{
					ShiftLine(columnCopy.A,shifted.A,height,wholeShifts[i]);
				}
				image.UpdateColumnFrom(start+i,0,shifted);
			}
		}

		private void Apply()
		{
			if (horizontal)
			{
				ShearRows();
			}
			else
			{
				ShearColumns();
			}
		}

		/// <summary>
		/// Shears the given image in place and returns that same object.
		/// </summary>
		public static ImGearDIB U(ImGearDIB image, double[] amounts, ImGearShearFillStyle style, bool interpolate, bool horizontal, ImGearPixel fillColor)
		{
			NAE nAE=new NAE(image,0,amounts,style,interpolate,horizontal,fillColor);
			nAE.Apply();
			return image;
		}
	}
}
