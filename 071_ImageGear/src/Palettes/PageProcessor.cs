/*
 * Declares the abstract contract for a page processor. It has an enabled flag with a getter and a
 * setter, and a Process step that takes and returns an ImGearPage. It also has two object
 * transforms, the second of which also receives bounds and an orientation mode.
 */
using ImageGear.Core;

namespace Palettes
{
    internal abstract class PageProcessor
    {
        [System.Runtime.CompilerServices.SpecialName]
        public abstract bool IsEnabled();

        public abstract void IsEnabled(bool value);

        public abstract ImGearPage Process(ImGearPage page);

        public abstract object Transform(object value);

        public abstract object TransformOriented(object value, ImageGear.Core.ImGearRectangle bounds, ImGearOrientationModes orientation);
    }
}
