/*
 * Applies a periodic wave displacement. MJ resamples the x and y wave shapes into per-phase offset
 * tables scaled by amplitude. GetSourceRow then adds the table entry for each pixel's column to
 * its x, and the entry for its row to its y. A non-negligible angle rotates the pixel into the
 * wave's frame first and rotates the displaced point back afterwards. MJ must run before
 * processing because it allocates the tables; NJ does both steps.
 */
using System;
using ImageGear.Core;

namespace A
{
	internal class LAE:DisplacementEffect
	{
		private double sine;

		private double cosine;

		protected double[] EF;

		protected double[] FF;

		private int xPeriod;

		private int yPeriod;

		private int centerX;

		private int centerY;

		private bool rotated;

		public LAE(ImGearDIB image, ImGearPixel fill, float factor, IImGearRectangle rect):base(image,fill,factor,false,rect)
		{
		}

		public void MJ(float amplitude, float[] xWave, float[] yWave, int xLength, int xPhase, int yLength, int yPhase, float angle)
		{
			xPeriod=xLength;
			yPeriod=yLength;
			// Non-positive lengths become a period of 1, which keeps the modulo and the table
			// indexing valid.
			if (xPeriod<=0)
			{
				xPeriod=1;
			}
			if (yPeriod<=0)
			{
				yPeriod=1;
			}
			xPhase%=xPeriod;
			yPhase%=yPeriod;
			angle=(float)((double)angle*3.1415926535897931/180.0);
			// Angles whose squared radian value is 1E-06 or less (under about 0.057 degrees) count
			// as zero, so the unrotated path is taken.
			if ((double)(angle*angle)>1E-06)
			{
				sine=Math.Sin(angle);
				cosine=Math.Cos(angle);
				rotated=true;
			}
			else
			{
				sine=0.0;
				cosine=1.0;
				rotated=false;
			}
			EF=new double[xPeriod];
			FF=new double[yPeriod];
			centerX=Source.Width/2;
			centerY=Source.Height/2;
			KAE xProfile=new KAE(xLength,xWave);
			KAE yProfile=new KAE(yLength,yWave);
			// The table starts at the given phase and wraps, so with period 4 and phase 1 it holds
			// profile entries 1, 2, 3, 0.
			for (int i=0;i<EF.Length;i++)
			{
				if (xPhase>=xPeriod)
				{
					xPhase=0;
				}
				EF[i]=xProfile.A[xPhase]*amplitude;
				xPhase++;
			}
			for (int j=0;j<FF.Length;j++)
			{
				if (yPhase>=yPeriod)
				{
					yPhase=0;
				}
				FF[j]=yProfile.A[yPhase]*amplitude;
				yPhase++;
			}
		}

		public override void GetSourceRow(int row, int[] xCoords, int[] yCoords)
		{
			int i;
			if (rotated)
			{
				for (i=this.A;i<=E;i++)
				{
					double u=(double)i*cosine+(double)row*sine;
					double v=(double)(-i)*sine+(double)row*cosine;
					int xIndex=(int)(u+0.5)%xPeriod;
					int yIndex=(int)(v+0.5)%yPeriod;
					// C# % keeps the sign of the dividend, so negative rotated coordinates are
					// lifted back into [0, period).
					while (xIndex<0)
					{
						xIndex+=xPeriod;
					}
					while (yIndex<0)
					{
						yIndex+=yPeriod;
					}
					if (Smooth)
					{
						double g=columnFilterX.Filter(EF[xIndex],i);
						u+=rowFilterX.Filter(g,0);
						g=columnFilterY.Filter(FF[yIndex],i);
						v+=rowFilterY.Filter(g,0);
					}
					else
					{
						u+=EF[xIndex];
						v+=FF[yIndex];
					}
					xCoords[i]=(int)(u*cosine-v*sine);
					yCoords[i]=(int)(u*sine+v*cosine);
				}
				return;
			}
			for (i=this.A;i<=E;i++)
			{
				int xIndex=i%xPeriod;
				int yIndex=row%yPeriod;
				while (xIndex<0)
				{
					xIndex+=xPeriod;
				}
				while (yIndex<0)
				{
					yIndex+=yPeriod;
				}
				if (Smooth)
				{
					double g=columnFilterX.Filter(EF[xIndex],i);
					xCoords[i]=(int)rowFilterX.Filter(g,0)+i;
					g=columnFilterY.Filter(FF[yIndex],i);
					yCoords[i]=(int)rowFilterY.Filter(g,0)+row;
				}
				else
				{
					xCoords[i]=(int)((double)i+EF[xIndex]);
					yCoords[i]=(int)((double)row+FF[yIndex]);
				}
			}
		}

		public static ImGearDIB NJ(ImGearDIB image, float amplitude, float[] xWave, float[] yWave, int xLength, int xPhase, int yLength, int yPhase, float factor, float angle, IImGearRectangle rect)
		{
			LAE lAE=new LAE(image,null,factor,rect);
			lAE.MJ(amplitude,xWave,yWave,xLength,xPhase,yLength,yPhase,angle);
			if (image is Annotations.Model.AlignedDib)
			{
				return lAE.ProcessPixels();
			}
			return lAE.ProcessBilevel();
		}
	}
}
