/*
 * Holds a single AutoRotate flag, false until set, with no other behavior.
 */
using ImageGear.OCR;

namespace A
{
    internal class NUD
    {
        private bool autoRotate;

        public NUD()
        {
        }
        public bool AutoRotate
        {
            get { return autoRotate; }
            set { autoRotate = value; }
        }
    }
}
