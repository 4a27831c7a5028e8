/*
 * Light-wave filters whose wave comes from a caller-supplied shape instead of a cosine. The shared
 * base constructor resamples the shape by linear interpolation into one period of the wave. Each
 * subclass's TG then tiles that period into the distance table, starting at an offset set by the
 * phase and applying exponential damping. UG gives the radial or directional distance that RH uses
 * to look the table up.
 */
namespace A {
    using System;
    using ImageGear.Core;

    internal class FreeLightFilterBase : LightWaveFilterBase {
        // private data
        protected float[] waveform;

        // constructor
        public FreeLightFilterBase(Annotations.Model.AlignedDib image, float[] waveShape, float[] channelFactors, float frequency, float phase, float damping, IImGearRectangle rectangle)
            : base(image, channelFactors, frequency, phase, damping, rectangle) {
            // Samples in one period, rounded: frequency 0.05 gives about 0.314 radians per pixel,
            // and 2π / 0.314 = 20 samples.
            int length = (int)(2.0 * Math.PI / angularFrequency + 0.5);
            // Shape points advanced per output sample; with 5 shape points and 20 samples the step
            // is 4 / 19, about 0.21.
            float step = (float)((waveShape.Length - 1f) / (length - 1f));
            int width = image.Width;
            int height = image.Height;
            int diagonal = (int)Math.Sqrt(width * width + height * height);

            // No more samples are kept than the longest distance table the subclasses build can
            // use.
            if (length > 2 * diagonal + 2)
                length = (2 * diagonal + 2);

            // alocate buffer
            waveform = new float[length];

            // make interpolation
            float position = 0;
            int index, point;

            // Walks each segment between neighbouring shape points, with position as the fraction
            // into that segment; the small excess over 1 lets a segment end that float rounding
            // puts just above 1 still be sampled.
            for (index = point = 0; point < waveShape.Length - 1; point++) {
                while (position < 1.0000009) {
                    if (index >= length)
                        break;

                    waveform[index] = waveShape[point] * (1 - position) + waveShape[point + 1] * position;

                    position += step;
                    index++;
                }

                // Carries the overshoot past 1 into the next segment, so sample spacing stays even
                // across segment boundaries.
                position--;
            }

            // make sure we won't try to access unallocated area
            if (index < length)
                waveform[index] = waveShape[point];
        }
    }

    internal class FreeRadialLightFilter : FreeLightFilterBase {
        // private data
        private int centerX;
        private int centerY;

        // constructor
        public FreeRadialLightFilter(Annotations.Model.AlignedDib image, ImGearPoint center, float[] waveShape, float[] channelFactors, float frequency, float phase, float damping, IImGearRectangle rectangle)
            : base(image, waveShape, channelFactors, frequency, phase, damping, rectangle) {
            this.centerX = center.X;
            this.centerY = center.Y;
        }

        // prepare (calculate the wave table)
        public override void TG() {
            int left = centerX * centerX;
            int top = centerY * centerY;
            int right = (image.Width - centerX) * (image.Width - centerX);
            int bottom = (image.Height - centerY) * (image.Height - centerY);
            // Distance to the farthest image corner from the center, rounded, bounds every radius
            // UG can return.
            int maxDistance = (int)(Math.Sqrt(Math.Max(left, right) + Math.Max(top, bottom)) + 0.5);

            // allocate buffer
            table = new float[maxDistance + 2];

            int i;
            // Phase picks the starting sample: a 20-sample period with phase π starts at sample
            // 10.
            int waveIndex = (int)(waveform.Length * phase / 2 / Math.PI);
            for (i = 0; i < table.Length; i++) {
                // Wrapping repeats the one-period waveform along the whole table.
                if (waveIndex >= waveform.Length)
                    waveIndex = 0;

                // Unlike the directional form there is no rescaling, so damping is 1 at the center
                // and falls off outward.
                table[i] = (float)(waveform[waveIndex] * Math.Exp(-i * damping));

                ++waveIndex;
            }
        }

        // calculate radius from a point
        public override float UG(int x, int y) {
            float dx = x - centerX;
            float dy = y - centerY;

            return (float)(Math.Sqrt(dx * dx + dy * dy));
        }
    }

    internal class FreeDirectionalLightFilter : FreeLightFilterBase {
        // private data
        private float angle;
        private float negSinAngle;
        private float cosAngle;
        private float diagonal;

        // constructor
        public FreeDirectionalLightFilter(Annotations.Model.AlignedDib image, float angle, float[] waveShape, float[] channelFactors, float frequency, float phase, float damping, IImGearRectangle rectangle)
            : base(image, waveShape, channelFactors, frequency, phase, damping, rectangle) {
            this.angle = (float)(angle * Math.PI / 180 - Math.PI / 2);
        }

        // prepare
        public override void TG() {
            this.negSinAngle = (float)(-Math.Sin(angle));
            this.cosAngle = (float)(Math.Cos(angle));

            // calculate upper bound on the distance
            int width = image.Width;
            int height = image.Height;
            diagonal = (float)(Math.Sqrt(width * width + height * height));

            // calculate buffer size
            int size = (int)diagonal;
            table = new float[size * 2 + 2];

            int i;
            int waveIndex;

            // Same rescaling as the cosine directional filter: the damping factor is 1 at index
            // diagonal, where the projection onto the direction is zero.
            double scale = 1.0 / Math.Exp(-diagonal * damping);

            waveIndex = (int)(waveform.Length * phase / 2 / Math.PI);
            for (i = 0; i < table.Length; i++) {
                if (waveIndex >= waveform.Length)
                    waveIndex = 0;

                table[i] = (float)(waveform[waveIndex] * Math.Exp(-i * damping) * scale);

                waveIndex++;
            }
        }

        // calculate radius from a point
        public override float UG(int x, int y) {
            // Adding diagonal shifts the signed projection into the non-negative range covered by
            // the 2 * diagonal + 2 table.
            return x * cosAngle - y * negSinAngle + diagonal;
        }
    }
}
