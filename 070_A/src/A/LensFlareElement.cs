namespace A {
    /// <summary>
    /// One disc or hexagon of a lens flare (and the flare's glow): A the colour weights, B the size
    /// relative to the image diagonal, C the position along the line through the centre, D the base
    /// strength, E and F the strength and exponent of the falloff. Plain data, no behaviour.
    /// </summary>
    internal struct LensFlareElement {
        public double[] A;
        public double B;
        public double C;
        public double D;
        public double E;
        public double F;
    }
}
