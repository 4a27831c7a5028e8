/*
 * Applies a damped cosine brightness wave in rings around a center point; TG fills the table by
 * distance and UG returns each pixel's Euclidean distance from the center, both used by the base
 * class's RH.
 */
namespace A {
    using System;
    using ImageGear.Core;

    internal class RadialLightFilter : LightWaveFilterBase {
        // private data
        private int centerX;
        private int centerY;

        // constructor
        public RadialLightFilter(Annotations.Model.AlignedDib image, ImGearPoint center, float[] channelFactors, float frequency, float phase, float damping, IImGearRectangle rectangle)
            : base(image, channelFactors, frequency, phase, damping, rectangle) {
            this.centerX = center.X;
            this.centerY = center.Y;
        }

        // prepare (calculate the wave table)
        public override void TG() {
            // calculate upper bound on the distance
            int left = centerX * centerX;
            int top = centerY * centerY;
            int right = (image.Width - centerX) * (image.Width - centerX);
            int bottom = (image.Height - centerY) * (image.Height - centerY);
            // Distance to the farthest corner, rounded: a 100 x 50 image with center (20, 10)
            // gives sqrt(6400 + 1600) ≈ 89.4, so 89, and the table gets 91 entries.
            int maxDistance = (int)(Math.Sqrt(Math.Max(left, right) + Math.Max(top, bottom)) + 0.5);

            // allocate buffer
            table = new float[maxDistance + 2];

            // calculate cos table
            for (int i = 0; i < table.Length; i++) {
                // No rescaling, so the wave starts at cos(phase) at the center and decays outward.
                table[i] = (float)(Math.Cos(i * angularFrequency + phase) * Math.Exp(-i * damping));
            }
        }

        // get radius from a point
        public override float UG(int x, int y) {
            float dx = x - centerX;
            float dy = y - centerY;

            return (float)(Math.Sqrt(dx * dx + dy * dy));
        }
    }
}
