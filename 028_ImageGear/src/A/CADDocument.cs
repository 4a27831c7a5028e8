using ImageGear.Core;

namespace A
{
    /// <summary>
    /// CADFormatFilter.MP creates one of these per call to hold the single opened page.
    /// </summary>
    internal class CADDocument : ImageGear.Core.ImGearDocument
    {
        public CADDocument()
            : base()
        {
        }
    }
}
