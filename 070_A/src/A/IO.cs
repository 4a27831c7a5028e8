namespace A {
    /// <summary>
    /// A colour of three components A, B and C (R, G, B or L, a, b) that the RGB and Lab conversions
    /// of SepiaFilter rescale in place.
    /// </summary>
    internal class IO {
        public double A;
        public double B;
        public double C;

        /// <summary>Divides every component by the value.</summary>
        public void F(double value) {
            A /= value;
            B /= value;
            C /= value;
        }

        /// <summary>Multiplies every component by the value.</summary>
        public void G(double value) {
            A *= value;
            B *= value;
            C *= value;
        }

        /// <summary>Limits every component to the range from minimum to maximum.</summary>
        public void H(double minimum, double maximum) {
            A = System.Math.Min(System.Math.Max(A, minimum), maximum);
            B = System.Math.Min(System.Math.Max(B, minimum), maximum);
            C = System.Math.Min(System.Math.Max(C, minimum), maximum);
        }

        /// <summary>Adds an offset to each component.</summary>
        public void I(double a, double b, double c) {
            A += a;
            B += b;
            C += c;
        }

        /// <summary>Subtracts an offset from each component.</summary>
        public void J(double a, double b, double c) {
            A -= a;
            B -= b;
            C -= c;
        }

        /// <summary>Multiplies each component by its own factor.</summary>
        public void K(double a, double b, double c) {
            A *= a;
            B *= b;
            C *= c;
        }

        /// <summary>Divides each component by its own divisor.</summary>
        public void L(double a, double b, double c) {
            A /= a;
            B /= b;
            C /= c;
        }
    }
}
