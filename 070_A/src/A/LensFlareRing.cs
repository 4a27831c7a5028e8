namespace A {
    /// <summary>
    /// One ring of a lens flare: A its radius relative to the image diagonal, B the position along
    /// the line through the centre, C its width relative to the diagonal, D its strength. Plain data,
    /// no behaviour.
    /// </summary>
    internal struct LensFlareRing {
        public double A;
        public double B;
        public double C;
        public double D;
    }
}
