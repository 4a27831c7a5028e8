/*
 * Computes cosine and sine transforms of ImGearComplexObject data along each column, using the
 * one-dimensional complex FFT in FourierTransform, which must be initialized first.
 * CosineTransform and SineTransform copy rows into flat row-major arrays, gather each column of
 * height values into a buffer, transform it in place, scatter it back and copy everything into a
 * new object. Separate overloads handle real-only and real-plus-imaginary columns. The cosine
 * routines carry √(2N) factors and an extra √2 on the zero term; the sine transform is unscaled
 * forward and scaled by 2 / (N + 1) on the inverse.
 */
using System;

namespace A
{
    internal class TrigonometricTransforms
    {
        public TrigonometricTransforms()
        {
        }

        /// <summary>
        /// Returns a new object of the same size; the source is only read. TransformDirection.Forward selects the
        /// forward cosine transform, any other value the inverse.
        /// </summary>
        internal static ImageGear.FreqIP.ImGearComplexObject CosineTransform(ImageGear.FreqIP.ImGearComplexObject source, TransformDirection direction)
        {
            // An invalid source reports INVALID_COMPLEX_OBJECT before any data is read.
            if (!source.IsValid())
            {
                ImageGear.Core.ImGearException.ThrowError(ImageGear.Core.ImGearErrorCodes.INVALID_COMPLEX_OBJECT);
            }

            ImageGear.FreqIP.ImGearComplexObject result;
            double[] realData, imagData, realColumn, imagColumn;
            int outer, inner;
            int width = source.Width;
            int height = source.Height;
            int size = width * height;
            ImageGear.Core.ImGearArrayRef raster;

            // Objects with imaginary data use the complex overloads and fill both planes;
            // otherwise only the real plane is transformed and written.
            if (source.WithImaginaryData())
            {
                realData = new double[size];
                imagData = new double[size];
                // Each source row lands at offset outer * width, giving a row-major array of width
                // * height values.
                for (outer = 0; outer < height; outer++)
                {
                    raster = source.GetRealDataRaster(outer);
                    Array.Copy(raster.Content, raster.Offset, realData, outer * width, width);
                    raster = source.GetImaginaryDataRaster(outer);
                    Array.Copy(raster.Content, raster.Offset, imagData, outer * width, width);
                }

                // These column buffers hold height values and are reused for every column.
                realColumn = new double[height];
                imagColumn = new double[height];

                if (direction == TransformDirection.Forward)
                {
                    // Works column by column: row inner of column outer sits at width * inner +
                    // outer, so for width 4, column 1 is gathered from indices 1, 5, 9 and so on.
                    // Only columns are transformed, never rows.
                    for (outer = 0; outer < width; outer++)
                    {
                        for (inner = 0; inner < height; inner++)
                        {
                            realColumn[inner] = realData[width * inner + outer];
                            imagColumn[inner] = imagData[width * inner + outer];
                        }
                        ForwardCosine(realColumn, imagColumn, height);
                        for (inner = 0; inner < height; inner++)
                        {
                            realData[width * inner + outer] = realColumn[inner];
                            imagData[width * inner + outer] = imagColumn[inner];
                        }
                    }
                }
                else
                {
                    for (outer = 0; outer < width; outer++)
                    {
                        for (inner = 0; inner < height; inner++)
                        {
                            realColumn[inner] = realData[width * inner + outer];
                            imagColumn[inner] = imagData[width * inner + outer];
                        }
                        InverseCosine(realColumn, imagColumn, height);
                        for (inner = 0; inner < height; inner++)
                        {
                            realData[width * inner + outer] = realColumn[inner];
                            imagData[width * inner + outer] = imagColumn[inner];
                        }
                    }
                }

                result = new ImageGear.FreqIP.ImGearComplexObject(width, height);
                for (outer = 0; outer < height; outer++)
                {
                    raster = result.GetRealDataRaster(outer);
                    Array.Copy(realData, outer * width, raster.Content, raster.Offset, width);
                    raster = result.GetImaginaryDataRaster(outer);
                    Array.Copy(imagData, outer * width, raster.Content, raster.Offset, width);
                }
            }
            else
            {
                realData = new double[size];
                for (outer = 0; outer < height; outer++)
                {
                    raster = source.GetRealDataRaster(outer);
                    Array.Copy(raster.Content, raster.Offset, realData, outer * width, width);
                }

                realColumn = new double[height];

                if (direction == TransformDirection.Forward)
                {
                    for (outer = 0; outer < width; outer++)
                    {
                        for (inner = 0; inner < height; inner++)
                        {
                            realColumn[inner] = realData[width * inner + outer];
                        }
                        ForwardCosine(realColumn, height);
                        for (inner = 0; inner < height; inner++)
                        {
                            realData[width * inner + outer] = realColumn[inner];
                        }
                    }
                }
                else
                {
                    for (outer = 0; outer < width; outer++)
                    {
                        for (inner = 0; inner < height; inner++)
                        {
                            realColumn[inner] = realData[width * inner + outer];
                        }
                        InverseCosine(realColumn, height);
                        for (inner = 0; inner < height; inner++)
                        {
                            realData[width * inner + outer] = realColumn[inner];
                        }
                    }
                }

                // Only the real plane is written; the result's imaginary plane keeps whatever the
                // new object starts with.
                result = new ImageGear.FreqIP.ImGearComplexObject(width, height);
                for (outer = 0; outer < height; outer++)
                {
                    raster = result.GetRealDataRaster(outer);
                    Array.Copy(realData, outer * width, raster.Content, raster.Offset, width);
                }
            }

            return result;
        }

        /// <summary>
        /// Same column-wise layout as CosineTransform, with the sine transforms; TransformDirection.Forward selects
        /// forward, any other value inverse.
        /// </summary>
        internal static ImageGear.FreqIP.ImGearComplexObject SineTransform(ImageGear.FreqIP.ImGearComplexObject source, TransformDirection direction)
        {
            if (!source.IsValid())
            {
                ImageGear.Core.ImGearException.ThrowError(ImageGear.Core.ImGearErrorCodes.INVALID_COMPLEX_OBJECT);
            }

            ImageGear.FreqIP.ImGearComplexObject result;
            double[] realData, imagData, realColumn, imagColumn;
            int outer, inner;
            int width = source.Width;
            int height = source.Height;
            int size = width * height;
            ImageGear.Core.ImGearArrayRef raster;

            if (source.WithImaginaryData())
            {
                realData = new double[size];
                imagData = new double[size];
                for (outer = 0; outer < height; outer++)
                {
                    raster = source.GetRealDataRaster(outer);
                    Array.Copy(raster.Content, raster.Offset, realData, outer * width, width);
                    raster = source.GetImaginaryDataRaster(outer);
                    Array.Copy(raster.Content, raster.Offset, imagData, outer * width, width);
                }

                realColumn = new double[height];
                imagColumn = new double[height];

                // Same per-column gather, transform and scatter as in CosineTransform, calling the
                // sine routines.
                if (direction == TransformDirection.Forward)
                {
                    for (outer = 0; outer < width; outer++)
                    {
                        for (inner = 0; inner < height; inner++)
                        {
                            realColumn[inner] = realData[width * inner + outer];
                            imagColumn[inner] = imagData[width * inner + outer];
                        }
                        ForwardSine(realColumn, imagColumn, height);
                        for (inner = 0; inner < height; inner++)
                        {
                            realData[width * inner + outer] = realColumn[inner];
                            imagData[width * inner + outer] = imagColumn[inner];
                        }
                    }
                }
                else
                {
                    for (outer = 0; outer < width; outer++)
                    {
                        for (inner = 0; inner < height; inner++)
                        {
                            realColumn[inner] = realData[width * inner + outer];
                            imagColumn[inner] = imagData[width * inner + outer];
                        }
                        InverseSine(realColumn, imagColumn, height);
                        for (inner = 0; inner < height; inner++)
                        {
                            realData[width * inner + outer] = realColumn[inner];
                            imagData[width * inner + outer] = imagColumn[inner];
                        }
                    }
                }

                result = new ImageGear.FreqIP.ImGearComplexObject(width, height);
                for (outer = 0; outer < height; outer++)
                {
                    raster = result.GetRealDataRaster(outer);
                    Array.Copy(realData, outer * width, raster.Content, raster.Offset, width);
                    raster = result.GetImaginaryDataRaster(outer);
                    Array.Copy(imagData, outer * width, raster.Content, raster.Offset, width);
                }
            }
            else
            {
                realData = new double[size];
                for (outer = 0; outer < height; outer++)
                {
                    raster = source.GetRealDataRaster(outer);
                    Array.Copy(raster.Content, raster.Offset, realData, outer * width, width);
                }

                realColumn = new double[height];

                if (direction == TransformDirection.Forward)
                {
                    for (outer = 0; outer < width; outer++)
                    {
                        for (inner = 0; inner < height; inner++)
                        {
                            realColumn[inner] = realData[width * inner + outer];
                        }
                        ForwardSine(realColumn, height);
                        for (inner = 0; inner < height; inner++)
                        {
                            realData[width * inner + outer] = realColumn[inner];
                        }
                    }
                }
                else
                {
                    for (outer = 0; outer < width; outer++)
                    {
                        for (inner = 0; inner < height; inner++)
                        {
                            realColumn[inner] = realData[width * inner + outer];
                        }
                        InverseSine(realColumn, height);
                        for (inner = 0; inner < height; inner++)
                        {
                            realData[width * inner + outer] = realColumn[inner];
                        }
                    }
                }

                result = new ImageGear.FreqIP.ImGearComplexObject(width, height);
                for (outer = 0; outer < height; outer++)
                {
                    raster = result.GetRealDataRaster(outer);
                    Array.Copy(realData, outer * width, raster.Content, raster.Offset, width);
                }
            }

            return result;
        }

        /// <summary>
        /// Computes the forward cosine transform of one real sequence of length N in place: √(2/N)
        /// · Σ x[n] cos(πk(2n + 1) / 2N), with the k = 0 term divided once more by √2. Odd N uses a
        /// 2N-point FFT and factor 1/√(2N). Even N uses an N-point FFT of reordered samples and
        /// factor 2/√(2N). In both cases the result is the real part of each FFT output rotated by
        /// e^(−iπk/2N).
        /// </summary>
        private static void ForwardCosine(double[] data, int length)
        {
            double[] re, im;
            double[] cosines = new double[length];
            double[] sines = new double[length];
            int index, offset, half, doubled, last;
            double factor;
            // norm is √(2N); for N = 8 it is 4.
            double norm = Math.Sqrt(2 * length);
            doubled = 2 * length;
            half = length / 2;
            last = doubled - 1;
            // The angle step is π/2N, and twiddle k is (cos, −sin) of k times that step, for k =
            // 0..N−1.
            factor = 3.141592653589793 / doubled;
            for (index = 0; index < length; index++)
            {
                cosines[index] = Math.Cos(factor * index);
                sines[index] = -Math.Sin(factor * index);
            }
            // sines[0] is 0, so this scales only the k = 0 output, by 1/√2.
            cosines[0] /= Math.Sqrt(2);

            if (length % 2 == 1)
            {
                factor = 1.0 / norm;
                re = new double[doubled];
                im = new double[doubled];
                Array.Copy(data, 0, re, 0, length);
                im.Initialize();
                // Symmetric extension: for N = 3 the 6-point input is d0, d1, d2, d2, d1, d0.
                for (index = length; index < doubled; index++)
                {
                    re[index] = data[last - index];
                }

                // Width doubled with height 1 makes this a one-dimensional FFT; UNITY leaves it
                // unscaled, false skips the sign flip, and the output overwrites re and im.
                FourierTransform.Transform(re, im, re, im, TransformDirection.Forward, ImageGear.FreqIP.ImGearFFTScalingMethods.UNITY, false, doubled, 1);
            }
            else
            {
                factor = 2.0 / norm;
                re = new double[length];
                im = new double[length];
                // Even-indexed samples come first, then odd-indexed ones in reverse, so for N = 4
                // re becomes d0, d2, d3, d1.
                offset = 0;
                for (index = 0; index < half; index++)
                {
                    re[index] = data[offset];
                    offset += 2;
                }
                offset = length - 1;
                for (; index < length; index++)
                {
                    re[index] = data[offset];
                    offset -= 2;
                }
                im.Initialize();

                FourierTransform.Transform(re, im, re, im, TransformDirection.Forward, ImageGear.FreqIP.ImGearFFTScalingMethods.UNITY, false, length, 1);
            }

            for (index = 0; index < length; index++)
            {
                // Takes the real part of (cos − i·sin)(re + i·im), since sines already holds −sin,
                // and multiplies it by the branch's factor.
                data[index] = (cosines[index] * re[index] - sines[index] * im[index]) * factor;
            }
        }

        /// <summary>
        /// Complex version: it always extends to 2N symmetrically, so it has no even-length branch.
        /// The real and imaginary parts of the rotated FFT output, divided by √(2N), become the new
        /// real and imaginary values.
        /// </summary>
        private static void ForwardCosine(double[] real, double[] imaginary, int length)
        {
            double[] re, im;
            double[] cosines = new double[length];
            double[] sines = new double[length];
            int index, doubled, last;
            double step;
            double norm = Math.Sqrt(2 * length);
            doubled = 2 * length;
            last = doubled - 1;
            step = 3.141592653589793 / doubled;
            for (index = 0; index < length; index++)
            {
                cosines[index] = Math.Cos(step * index);
                sines[index] = -Math.Sin(step * index);
            }
            cosines[0] /= Math.Sqrt(2);

            re = new double[doubled];
            im = new double[doubled];
            Array.Copy(real, 0, re, 0, length);
            Array.Copy(imaginary, 0, im, 0, length);
            // index equals length here because the twiddle loop left it there, so this fills
            // re[N..2N−1] with the mirrored input.
            for (; index < doubled; index++)
            {
                re[index] = real[last - index];
                im[index] = imaginary[last - index];
            }

            FourierTransform.Transform(re, im, re, im, TransformDirection.Forward, ImageGear.FreqIP.ImGearFFTScalingMethods.UNITY, false, doubled, 1);

            for (index = 0; index < length; index++)
            {
                real[index] = (cosines[index] * re[index] - sines[index] * im[index]) / norm;
                // Imaginary part of the same product (cos − i·sin)(re + i·im).
                imaginary[index] = (cosines[index] * im[index] + sines[index] * re[index]) / norm;
            }
        }

        /// <summary>
        /// Inverse of the real cosine transform, done in place. These twiddles carry the factor
        /// √(2N) and a positive sine. Odd N runs a 2N-point inverse FFT and keeps its real part.
        /// Even N runs an N-point inverse FFT and then undoes the even-length reorder of
        /// ForwardCosine.
        /// </summary>
        private static void InverseCosine(double[] data, int length)
        {
            double[] re, im;
            double[] cosines = new double[length];
            double[] sines = new double[length];
            int index, offset, doubled;
            double norm = Math.Sqrt(2 * length);
            doubled = 2 * length;
            double step = 3.141592653589793 / doubled;
            for (index = 0; index < length; index++)
            {
                cosines[index] = norm * Math.Cos(index * step);
                sines[index] = norm * Math.Sin(index * step);
            }

            if (length % 2 == 1)
            {
                // In this branch the k = 0 twiddle is scaled up by √2.
                cosines[0] *= Math.Sqrt(2);
                re = new double[doubled];
                im = new double[doubled];
                for (index = 0; index < length; index++)
                {
                    re[index] = cosines[index] * data[index];
                    im[index] = sines[index] * data[index];
                }
                // After the first loop, index equals N: slot N is zeroed, and slots N+1..2N−1 take
                // the samples in reverse with the rotated twiddle (sin, −cos). For N = 3, slot 4
                // uses d2 with twiddle 1 and slot 5 uses d1 with twiddle 2.
                re[index] = im[index] = 0.0;
                index++;
                offset = 1;
                for (; index < doubled; index++)
                {
                    re[index] = sines[offset] * data[length - offset];
                    im[index] = -cosines[offset] * data[length - offset];
                    offset++;
                }

                FourierTransform.Transform(re, im, re, im, TransformDirection.Inverse, ImageGear.FreqIP.ImGearFFTScalingMethods.UNITY, false, doubled, 1);
                // Only the real parts of the first N outputs are kept.
                Array.Copy(re, 0, data, 0, length);
            }
            else
            {
                cosines[0] /= Math.Sqrt(2);
                re = new double[length];
                im = new double[length];
                for (index = 0; index < length; index++)
                {
                    re[index] = cosines[index] * data[index];
                    im[index] = sines[index] * data[index];
                }

                FourierTransform.Transform(re, im, re, im, TransformDirection.Inverse, ImageGear.FreqIP.ImGearFFTScalingMethods.UNITY, false, length, 1);

                offset = 0;
                // Steps by 2, which the even length allows: data[0] = re[0], data[1] = re[N−1],
                // data[2] = re[1], data[3] = re[N−2], and so on, reversing the forward reorder.
                for (index = 0; index < length; index += 2)
                {
                    data[index] = re[offset++];
                    data[index + 1] = re[length - offset];
                }
            }
        }

        /// <summary>
        /// Complex form of the 2N-point path, used for every N. Each input is multiplied by the
        /// complex twiddle √(2N)·(cos + i·sin), and the mirrored half uses the rotated twiddle (sin
        /// − i·cos). Both the real and imaginary parts of the first N inverse-FFT outputs are kept.
        /// </summary>
        private static void InverseCosine(double[] real, double[] imaginary, int length)
        {
            double[] re, im;
            double[] cosines = new double[length];
            double[] sines = new double[length];
            int index, offset, doubled, mirror;
            double norm = Math.Sqrt(2 * length);
            doubled = length * 2;
            double step = 3.141592653589793 / doubled;
            for (index = 0; index < length; index++)
            {
                cosines[index] = norm * Math.Cos(index * step);
                sines[index] = norm * Math.Sin(index * step);
            }
            cosines[0] *= Math.Sqrt(2);

            re = new double[doubled];
            im = new double[doubled];
            for (index = 0; index < length; index++)
            {
                re[index] = cosines[index] * real[index] - sines[index] * imaginary[index];
                im[index] = sines[index] * real[index] + cosines[index] * imaginary[index];
            }
            // index equals length after the loop, so slot N is zeroed and mirroring starts at N +
            // 1.
            re[index] = im[index] = 0.0;
            index++;
            offset = 1;
            for (; index < doubled; index++)
            {
                mirror = length - offset;
                re[index] = sines[offset] * real[mirror] + cosines[offset] * imaginary[mirror];
                im[index] = -cosines[offset] * real[mirror] + sines[offset] * imaginary[mirror];
                offset++;
            }

            FourierTransform.Transform(re, im, re, im, TransformDirection.Inverse, ImageGear.FreqIP.ImGearFFTScalingMethods.UNITY, false, doubled, 1);

            Array.Copy(re, 0, real, 0, length);
            Array.Copy(im, 0, imaginary, 0, length);
        }

        /// <summary>
        /// Computes the unnormalized sine transform data[k−1] = Σ x[n−1]·sin(πkn / (N + 1)) for k
        /// and n in 1..N, using a 2(N + 1)-point FFT of an odd extension.
        /// </summary>
        private static void ForwardSine(double[] data, int length)
        {
            double[] im, re;
            int index;
            int extended = 2 * (length + 1);
            re = new double[extended];
            im = new double[extended];
            re.Initialize();
            im.Initialize();
            // Slots 0 and N + 1 stay zero, so for N = 2 the 6-point input is 0, d0, d1, 0, −d1,
            // −d0.
            for (index = 1; index < length + 1; index++)
            {
                re[index] = data[index - 1];
            }
            for (index = length + 2; index < extended; index++)
            {
                re[index] = -data[extended - index - 1];
            }

            FourierTransform.Transform(re, im, re, im, TransformDirection.Forward, ImageGear.FreqIP.ImGearFFTScalingMethods.UNITY, false, extended, 1);

            for (index = 1; index < length + 1; index++)
            {
                // The odd extension makes each FFT output −2i times the sine sum, so −im / 2
                // recovers it.
                data[index - 1] = -im[index] / 2;
            }
        }

        /// <summary>
        /// Complex version: both parts get the same odd extension, and multiplying the output by
        /// i/2 gives real = −im / 2 and imaginary = re / 2.
        /// </summary>
        private static void ForwardSine(double[] real, double[] imaginary, int length)
        {
            double[] im, re;
            int index;
            int extended = 2 * (length + 1);
            re = new double[extended];
            im = new double[extended];
            im.Initialize();
            re.Initialize();
            for (index = 1; index < length + 1; index++)
            {
                im[index] = imaginary[index - 1];
                re[index] = real[index - 1];
            }
            for (index = length + 2; index < extended; index++)
            {
                im[index] = -imaginary[extended - index - 1];
                re[index] = -real[extended - index - 1];
            }

            FourierTransform.Transform(re, im, re, im, TransformDirection.Forward, ImageGear.FreqIP.ImGearFFTScalingMethods.UNITY, false, extended, 1);

            for (index = 1; index < length + 1; index++)
            {
                real[index - 1] = -im[index] / 2;
                imaginary[index - 1] = re[index] / 2;
            }
        }

        /// <summary>
        /// The sine transform is its own inverse up to a factor of (N + 1) / 2, so this reruns
        /// ForwardSine and scales by 2 / (N + 1), which is 0.5 for N = 3.
        /// </summary>
        private static void InverseSine(double[] data, int length)
        {
            int index;
            double scale = 2.0 / (length + 1);

            ForwardSine(data, length);

            for (index = 0; index < length; index++)
            {
                data[index] = scale * data[index];
            }
        }

        /// <summary>
        /// Applies the same 2 / (N + 1) scaling to both planes after the complex forward sine
        /// transform.
        /// </summary>
        private static void InverseSine(double[] real, double[] imaginary, int length)
        {
            int index;
            double scale = 2.0 / (length + 1);

            ForwardSine(real, imaginary, length);

            for (index = 0; index < length; index++)
            {
                real[index] = scale * real[index];
                imaginary[index] = scale * imaginary[index];
            }
        }
    }
}
