/*
 * Deconvolves a page by a known spread function in the frequency domain. Apply transforms the
 * page, and separately the spread function placed at the start of a zeroed buffer. The subclass's
 * Restore then rewrites the image spectrum in place from both spectra. Apply inverts that
 * spectrum, clamps it to bytes and writes the rows back. All three transforms run with the centred
 * flag off.
 */
using System;
using ImageGear.Core;
using ImageGear.FreqIP;

namespace A
{
	internal abstract class RestorationFilterBase
	{
		private ImGearRasterPage page;
		private double[] spreadFunction;
		/// <summary>
		/// size is width * height * channelCount and caps how many spread-function values are used.
		/// </summary>
		private int spreadFunctionSize, width, height, channelCount, size;

		protected abstract void Restore(double[] imageReal, double[] imageImaginary, double[] spreadReal, double[] spreadImaginary, int count);

		public RestorationFilterBase(ImGearRasterPage page, double[] spreadFunction, int spreadFunctionSize)
		{
			this.page = page;
			channelCount = page.DIB.ChannelCount;
			width = page.DIB.Width;
			height = page.DIB.Height;
			size = width * height * channelCount;
			this.spreadFunction = spreadFunction;
			this.spreadFunctionSize = spreadFunctionSize;
		}
		
		public void Apply()
		{
			int i;
			double[] real = new double[size];
			double[] imaginary = new double[size];
			double[] imageReal = new double[size];
			double[] imageImaginary = new double[size];

			for (i = 0; i < height; i++)
			{
				ImGearArrayRef raster = page.DIB.GetRaster(i);
				Array.Copy(raster.Content, raster.Offset, real, i * width, width);
			}

			Array.Clear(imaginary, 0, imaginary.Length);

			FourierTransform.Transform(real, imaginary, imageReal, imageImaginary, TransformDirection.Forward, ImGearFFTScalingMethods.UNITY, false, width, height);
			// The real buffer is reused for the spread function, so it is zeroed first; entries
			// past spreadFunctionSize stay zero.
			Array.Clear(real, 0, real.Length);
			// Clamps an oversized length, for example 20000 values on a 100×100 page become 10000;
			// the clamped value is stored back in the field.
			if (spreadFunctionSize > size)
			{
				spreadFunctionSize = size;
			}

			Array.Copy(spreadFunction, 0, real, 0, spreadFunctionSize);

			double[] spreadReal = new double[size];
			double[] spreadImaginary = new double[size];

			FourierTransform.Transform(real, imaginary, spreadReal, spreadImaginary, TransformDirection.Forward, ImGearFFTScalingMethods.UNITY, false, width, height);
			// Restore writes its result into imageReal and imageImaginary, which the inverse
			// transform reads next.
			Restore(imageReal, imageImaginary, spreadReal, spreadImaginary, size);
			FourierTransform.Transform(imageReal, imageImaginary, real, imaginary, TransformDirection.Inverse, ImGearFFTScalingMethods.N, false, width, height);

			byte[] pixels = new byte[size];

			ClampToBytes(real, pixels, size);

			for (i = 0; i < height; i++)
			{
				ImGearArrayRef raster = page.DIB.GetRaster(i);
				Array.Copy(pixels, i * width, raster.Content, raster.Offset, width);
			}

		}

		/// <summary>
		/// Values below 0 become 0 and values above 255 become 255; values in between are truncated
		/// toward zero.
		/// </summary>
		private void ClampToBytes(double[] source, byte[] target, int count)
		{
			for (int i = 0; i < count; i++)
			{
				if (source[i] < 0)
				{
					target[i] = 0;
					continue;
				}
				else if (source[i] > 255)
				{
					target[i] = 255;
					continue;
				}
				else
				{
					target[i] = (byte)source[i];
				}
			}
		}
	}
}
