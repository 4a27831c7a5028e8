using System;

namespace ImageGear.Display
{
    /// <summary>
    /// ImGearPresentation stands in the presentation part (061_A, on WPF), which this web renderer does not reference
    /// (WPF is not there under Mono). Initialize hands on to it when its assembly can be loaded beside this one, and
    /// otherwise fails as a missing assembly does (the renderer catches and logs it).
    /// </summary>
    internal static class ImGearPresentation
    {
        public static void Initialize()
        {
            Type presentation = Type.GetType("ImageGear.Display.ImGearPresentation, 061_A", true);
            presentation.GetMethod("Initialize", Type.EmptyTypes).Invoke(null, null);
        }
    }
}
