/*
 * Holds colour-conversion settings: an enabled flag, source and target colour profiles, and a
 * rendering intent, all set by the constructor.
 */
using ImageGear.Core;

namespace A
{
    internal class JUC
    {
        public bool A = true;

        public ImGearColorProfile B;

        public ImGearColorProfile C;

        public ImGearRenderingIntents D;

        public JUC(bool enabled, ImGearColorProfile sourceProfile, ImGearColorProfile targetProfile, ImGearRenderingIntents renderingIntent)
        {
            this.A = enabled;
            this.B = sourceProfile;
            this.C = targetProfile;
            this.D = renderingIntent;
        }
    }
}
