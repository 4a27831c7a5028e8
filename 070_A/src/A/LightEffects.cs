/*
 * Static entry points for the four light-wave effects; each builds one filter over the image, runs
 * RH, which writes into the image's pixel array, and returns the same image instance.
 */
namespace A {
    using ImageGear.Core;

    internal class LightEffects {
        // Public class methods
        public static ImGearDIB A(ImGearDIB image, ImGearPoint center, float[] channelFactors, float frequency, float phase, float damping, IImGearRectangle rectangle) {
            // create new class and process
            RadialLightFilter filter = new RadialLightFilter((Annotations.Model.AlignedDib)image, center, channelFactors, frequency, phase, damping, rectangle);
            // RH runs TG to build the wave table, then scales each channel in the region by that
            // wave.
            filter.RH();

            // done
            return image;
        }

        /// <summary>
        /// angle is in degrees; the filter converts it and offsets it by a quarter turn.
        /// </summary>
        public static ImGearDIB B(ImGearDIB image, float angle, float[] channelFactors, float frequency, float phase, float damping, IImGearRectangle rectangle) {
            // create new class and process
            DirectionalLightFilter filter = new DirectionalLightFilter((Annotations.Model.AlignedDib)image, angle, channelFactors, frequency, phase, damping, rectangle);
            filter.RH();

            // done
            return image;
        }

        /// <summary>
        /// waveShape supplies one period of the wave, resampled to the period set by frequency.
        /// </summary>
        public static ImGearDIB C(ImGearDIB image, ImGearPoint center, float[] waveShape, float[] channelFactors, float frequency, float phase, float damping, IImGearRectangle rectangle) {
            // create new class and process
            FreeRadialLightFilter filter = new FreeRadialLightFilter((Annotations.Model.AlignedDib)image, center, waveShape, channelFactors, frequency, phase, damping, rectangle);
            filter.RH();

            // done
            return image;
        }

        /// <summary>
        /// Directional form of C: waveShape gives the wave and angle, in degrees, gives its
        /// direction.
        /// </summary>
        public static ImGearDIB D(ImGearDIB image, float angle, float[] waveShape, float[] channelFactors, float frequency, float phase, float damping, IImGearRectangle rectangle) {
            // create new class and process
            FreeDirectionalLightFilter filter = new FreeDirectionalLightFilter((Annotations.Model.AlignedDib)image, angle, waveShape, channelFactors, frequency, phase, damping, rectangle);
            filter.RH();

            // done
            return image;
        }
    }
}
