/*
 * Applies a damped cosine brightness wave whose fronts are straight lines across the image. The
 * base class's RH calls TG once to fill the wave table and projection terms, then calls UG for
 * each pixel to find its position along the wave direction.
 */
namespace A {
    using System;
    using ImageGear.Core;

    internal class DirectionalLightFilter : LightWaveFilterBase {
        // private data
        private float angle;
        private float negSinAngle;
        private float cosAngle;
        private float diagonal;

        // constructor
        public DirectionalLightFilter(Annotations.Model.AlignedDib image, float angle, float[] channelFactors, float frequency, float phase, float damping, IImGearRectangle rectangle)
            : base(image, channelFactors, frequency, phase, damping, rectangle) {
            // Degrees become radians shifted back a quarter turn; for example 90 gives 0, so UG
            // reduces to x plus diagonal.
            this.angle = (float)(angle * Math.PI / 180 - Math.PI / 2);
        }

        // prepare
        public override void TG() {
            this.negSinAngle = (float)(-Math.Sin(angle));
            this.cosAngle = (float)(Math.Cos(angle));

            // calculate upper bound on the distance
            int width = image.Width;
            int height = image.Height;
            // Projections of pixels inside the image lie within plus or minus the diagonal, so UG
            // adds it to keep indexes non-negative.
            diagonal = (float)(Math.Sqrt(width * width + height * height));

            // calculate buffer size
            int size = (int)diagonal;
            table = new float[size * 2 + 2];

            // calculate cos table
            int i;
            // Multiplying by exp(diagonal * damping) makes the damping factor exactly 1 at table
            // index diagonal, where the projection is zero.
            double scale = 1.0 / Math.Exp(-diagonal * damping);
            for (i = 0; i < table.Length; i++) {
                table[i] = (float)(Math.Cos(i * angularFrequency + phase) * Math.Exp(-i * damping) * scale);
            }
        }

        // get radius from a point
        public override float UG(int x, int y) {
            return x * cosAngle - y * negSinAngle + diagonal;
        }
    }
}
