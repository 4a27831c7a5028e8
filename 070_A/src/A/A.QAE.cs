/*
 * Scatters pixels by random Gaussian offsets in x and y. It passes amount/16 to the base as its
 * factor, so an amount of 16 gives 1.0.
 */
using ImageGear.Core;

namespace A
{
	internal class QAE:DisplacementEffect
	{
		private GaussianNoise xJitter;

		private GaussianNoise yJitter;

		public QAE(ImGearDIB image, int xRange, int yRange, int amount, IImGearRectangle rect):base(image,null,(double)amount/16.0,false,rect)
		{
			xJitter=new GaussianNoise(xRange);
			yJitter=new GaussianNoise(yRange);
		}

		/// <summary>
		/// Each call draws new random offsets, so output differs from run to run unless GaussianNoise is
		/// seeded.
		/// </summary>
		public override void GetSourceRow(int row, int[] xCoords, int[] yCoords)
		{
			int i;
			if (Smooth)
			{
				for (i=this.A;i<=E;i++)
				{
					double num=columnFilterX.Filter(xJitter.GetNoise(),i);
					xCoords[i]=(int)((double)i+rowFilterX.Filter(num,0));
					num=columnFilterY.Filter(yJitter.GetNoise(),i);
					yCoords[i]=(int)((double)row+rowFilterY.Filter(num,0));
				}
				return;
			}
			// Without smoothing, each pixel's source is its own position plus one fresh draw per
			// axis. With smoothing, the draws pass through the base filters first.
			for (i=this.A;i<=E;i++)
			{
				xCoords[i]=i+xJitter.GetNoise();
				yCoords[i]=row+yJitter.GetNoise();
			}
		}

		/// <summary>
		/// Dispatches like the other effects: ProcessPixels for AlignedDib images, ProcessBilevel
		/// for any other.
		/// </summary>
		public static ImGearDIB PJ(ImGearDIB image, int xRange, int yRange, int amount, IImGearRectangle rect)
		{
			QAE qAE=new QAE(image,xRange,yRange,amount,rect);
			if (image is Annotations.Model.AlignedDib)
			{
				return qAE.ProcessPixels();
			}
			return qAE.ProcessBilevel();
		}
	}
}
