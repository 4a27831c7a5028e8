/*
 * Runs two-dimensional complex FFTs through the native FFTW 2 wrappers, either on an
 * ImGearComplexObject or on flat row-major arrays. Initialize must succeed first, because it sets
 * the static handler that every transform calls; otherwise the transform methods report
 * FFTW_NOT_INITIALIZED. The array overload can centre the spectrum with a (−1)^(x+y) sign flip and
 * can divide the output by N or √N. NativeTransform interleaves the data, then builds and runs a
 * fresh plan on each call.
 */
using System;
using ImageGear.Core;
using ImageGear.FreqIP;

namespace A
{
    internal sealed class FourierTransform
    {
        private FourierTransform()
        {
        }

        private delegate void TransformHandler(double[] inRe, double[] inIm, double[] outRe, double[] outIm, TransformDirection nDirection, int nWidth, int nHeight);

        /// <summary>
        /// Set once by Initialize and shared by all callers; it stays null until then.
        /// </summary>
        private static TransformHandler handler = null;
        private static bool initialized = false;
        private static TBB loader = new TBB(EDE.B(936), null);

        public static bool IsInitialized
        {
            get { return initialized; }
        }

        internal static bool Initialize()
        {
            return Initialize("");
        }

        internal static bool Initialize(string path)
        {
            // A second call returns at once without loading again, so a different path is ignored
            // after the first success.
            if (initialized)
            {
                return true;
            }

            ImGearLicense.J((ImGearLicenseFeature)38, EDE.B(927));
            loader.Load(path);

            handler = new TransformHandler(NativeTransform);

            initialized = true;

            return true;
        }

        internal static ImGearComplexObject Transform(ImGearComplexObject source, TransformDirection direction, ImGearFFTScalingMethods scaling, bool shift)
        {
            if (!FourierTransform.IsInitialized)
            {
                ImGearException.ThrowError(ImGearErrorCodes.FFTW_NOT_INITIALIZED);
            }
            if (!source.IsValid())
            {
                ImGearException.ThrowError(ImGearErrorCodes.PARAMETER_HAS_INVALID_VALUE);
            }

            int row;
            int height = source.Height;
            int width = source.Width;
            // Each row is copied between raster.Content, starting at raster.Offset, and the flat
            // arrays at offset row * width.
            int size = height * width;

            double[] inReal = new double[size];
            double[] inImag = new double[size];
            double[] outReal = new double[size];
            double[] outImag = new double[size];

            for (row = 0; row < height; row++)
            {
                ImGearArrayRef raster = source.GetRealDataRaster(row);
                Array.Copy(raster.Content, raster.Offset, inReal, row * width, width);
                raster = source.GetImaginaryDataRaster(row);
                Array.Copy(raster.Content, raster.Offset, inImag, row * width, width);
            }

            // inReal and inImag are local copies, so the sign flip done for a shifted forward
            // transform never touches source.
            Transform(inReal, inImag, outReal, outImag, direction, scaling, shift, width, height);

            ImGearComplexObject result = new ImGearComplexObject(width, height);
            for (row = 0; row < height; row++)
            {
                ImGearArrayRef raster = result.GetRealDataRaster(row);
                Array.Copy(outReal, row * width, raster.Content, raster.Offset, width);
                raster = result.GetImaginaryDataRaster(row);
                Array.Copy(outImag, row * width, raster.Content, raster.Offset, width);
            }

            return result;
        }

        /// <summary>
        /// With shift set, a forward call multiplies inRe and inIm in place, so the caller's input
        /// arrays come back altered.
        /// </summary>
        internal static void Transform(
            double[] inRe, double[] inIm, double[] outRe, double[] outIm,
            TransformDirection direction, ImGearFFTScalingMethods scaling, bool shift, int width, int height)
        {
            if (!FourierTransform.IsInitialized)
            {
                ImGearException.ThrowError(ImGearErrorCodes.FFTW_NOT_INITIALIZED);
            }

            int index, position;
            double sign;
            int stride;
            int count = width * height;
            int x, y;

            if (shift)
            {
                if (direction == TransformDirection.Forward)
                {
                    position = 0; stride = width;
                    for (index = 0; index < count; index++)
                    {
                        int current = position; y = current / stride; x = current - y * stride;
                        // The sign is +1 where x + y is even and −1 where it is odd. For width 4,
                        // index 5 is x = 1, y = 1 and keeps its sign, while index 6 is x = 2, y =
                        // 1 and is negated. Multiplying by this pattern moves zero frequency to
                        // the centre of the spectrum.
                        sign = ((1 & (x + y)) == 0) ? 1.0 : -1.0;
                        inRe[index] *= sign;
                        inIm[index] *= sign;
                        position++;
                    }
                }
            }

            handler(inRe, inIm, outRe, outIm, direction, width, height);

            double divisor = 1.0;
            // For a 4 × 4 grid, N divides every output by 16 and SQRTN divides it by 4; any other
            // method leaves the output unscaled.
            if (scaling == ImGearFFTScalingMethods.N)
            {
                divisor *= width * height;
            }
            else if (scaling == ImGearFFTScalingMethods.SQRTN)
            {
                divisor *= Math.Sqrt(width) * Math.Sqrt(height);
            }
            if (divisor != 1.0)
            {
                for (index = 0; index < count; index++)
                {
                    outRe[index] /= divisor;
                    outIm[index] /= divisor;
                }
            }

            if (shift)
            {
                // The inverse applies the same sign pattern after the transform, undoing the
                // centring done before the forward one.
                if (direction == TransformDirection.Inverse)
                {
                    position = 0; stride = width;
                    for (index = 0; index < count; index++)
                    {
                        int current = position; y = current / stride; x = current - y * stride;
                        sign = ((1 & (x + y)) == 0) ? 1.0 : -1.0;
                        outRe[index] *= sign;
                        outIm[index] *= sign;
                        position++;
                    }
                }
            }
        }

        private static void NativeTransform(
            double[] inRe, double[] inIm, double[] outRe, double[] outIm,
            TransformDirection direction, int width, int height)
        {
            int index;
            // Packs real and imaginary parts as alternating doubles for the native buffer. Because
            // the data is copied first, callers may pass the same arrays as input and output.
            double[] interleaved = new double[inRe.Length * 2];
            for (index = 0; index < inRe.Length; index++)
            {
                interleaved[2 * index] = inRe[index];
                interleaved[2 * index + 1] = inIm[index];
            }

            FftwComplexBuffer input = new FftwComplexBuffer(interleaved);
            FftwComplexBuffer output = new FftwComplexBuffer(input.Count);
            // −1 selects FFTW's forward transform and +1 its backward one.
            FftwSign sign = (FftwSign)((direction == TransformDirection.Forward) ? -1 : +1);

            // FFTW's row count is height and its column count is width, matching the row-major
            // layout; a new plan is created on every call and freed by its finalizer.
            FftwPlan plan = FftwPlan.Create(height, width, input, output, sign, TransformFlags.Bit6);

            plan.Execute(input, output);

            double[] result = new double[interleaved.Length];
            output.CopyTo(result);

            for (index = 0; index < inRe.Length; index++)
            {
                outRe[index] = result[2 * index];
                outIm[index] = result[2 * index + 1];
            }
        }
    }
}
