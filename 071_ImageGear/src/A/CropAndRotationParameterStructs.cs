/*
 * Two small parameter holders: CropParameters keeps a crop rectangle built from left, top, width
 * and height or from an existing rectangle and exposes it as B, and RotationParameters keeps a
 * rotation value C together with a supersampling flag D.
 */
namespace A
{
    using ImageGear.Core;

    struct CropParameters : ICropParameters
    {
        IImGearRectangle rect;
        public CropParameters(int left, int top, int width, int height) {
            this.rect = new ImGearRectangle(left, top, width, height);
        }

        public CropParameters(ImGearRectangle clientClipRectangle) {
            rect = new ImGearRectangle((IImGearRectangle)clientClipRectangle);
        }

        public IImGearRectangle B { get { return rect; } }
    }

    struct RotationParameters : IRotationParameters
    {
        /// <summary>
        /// Supersampling starts off; set D afterwards to turn it on.
        /// </summary>
        public RotationParameters(double percentage) {
            this.percentage = percentage;
            supersample = false;
        }

        double percentage;

        public double C { get { return percentage; } set { percentage = value; } }

        public bool D { get { return supersample; } set { supersample = value; } }
        bool supersample;
    }
}
