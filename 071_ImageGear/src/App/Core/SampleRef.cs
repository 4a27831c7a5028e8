/*
 * Wraps a single ImGearArrayRef in a value type, with a static Create factory.
 */
using ImageGear.Core;

namespace App.Core
{
    internal struct SampleRef
    {
        public ImGearArrayRef Reference;

        public static SampleRef Create(ConversionFlag flag, int[] depths, int count)
        {
            return default(SampleRef);
        }
    }
}
