/*
 * Plain data holder for lens flare parameters, with no methods.
 */
namespace A {
    internal class LensFlareSettings {
        public double A;
        public double B;
        public LensFlareElement C;
        public LensFlareElement[] D;
        public LensFlareRing[] E;
        public bool F;
    }
}
