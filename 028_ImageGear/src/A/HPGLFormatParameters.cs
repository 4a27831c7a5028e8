/*
 * Carries two integer HPGL load settings; RC is also handed to each HPGLReader.
 */
namespace A {
    using ImageGear.Formats;

    internal class HPGLFormatParameters : BY {
        public int RC;
        public int TC;
    }
}
