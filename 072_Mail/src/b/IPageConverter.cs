using ImageGear.Core;

namespace b
{
    /// <summary>
    /// A page that is drawn by turning it into a document of its own (an e-mail page becomes a PDF).
    /// </summary>
    internal interface IPageConverter
    {
        ImGearDocument ToDocument();
    }
}
