/*
 * Sets up two row windows over the image, both with width C. WF holds XF+2·YF lines padded by ZF
 * pixels on each side, and VF holds XF lines with no padding. The constructor pre-fills WF, and OJ
 * advances it by XF rows.
 */
using System;
using ImageGear.Core;

namespace A
{
	internal class PAE:RectangleFilterBase
	{
		protected OAE VF;

		protected OAE WF;

		protected int XF;

		protected int YF;

		protected int ZF;

		protected ImGearDIB FB;

		public PAE(ImGearDIB image, int rowCount, int horizontalBorder, int verticalBorder, IImGearRectangle rect):base(image,rect)
		{
			if (rowCount<=0)
			{
				rowCount=1;
			}
			XF=rowCount;
			YF=verticalBorder;
			ZF=horizontalBorder;
			FB=image;
			if (YF<0)
			{
				YF=0;
			}
			if (ZF<0)
			{
				ZF=0;
			}
			int i;
			int channels=FB.ChannelCount;
			WF=new OAE();
			VF=new OAE();
			Type type;
			if (image is Annotations.Model.DibBitmap)
			{
				type=Type.GetType(EDE.B(0x17f));
			}
			else
			{
				type=((Annotations.Model.AlignedDib)image).ImageData.GetType().GetElementType();
			}
			WF.F(this.C,XF+2*YF,ZF,type,channels);
			VF.F(this.C,XF,0,type,channels);
			// The first YF calls each load the row at B, and the remaining slots then load B, B+1
			// and onward.
			for (i=0;i<YF;i++)
			{
				WF.H(FB,this.A,this.B);
			}
			int offset;
			for (offset=0;i<WF.E.Length;i++)
			{
				WF.H(FB,this.A,this.B+offset);
				offset++;
			}
		}

		public void OJ(int row)
		{
			row+=YF;
			if (row>F)
			{
				row=F;
			}
			for (int i=0;i<XF;i++)
			{
				WF.H(FB,this.A,row+i);
			}
		}
	}
}
