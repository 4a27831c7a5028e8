using ImageGear.Core;
using System.Drawing;

namespace A
{
    /// <summary>
    /// Draws deleted or inserted blocks and words into a document in the given color.
    /// </summary>
    internal interface IChangeMarker
    {
        void MarkDeletedBlock(ImGearDocument document, CH block, Color color);
        void MarkInsertedBlock(ImGearDocument document, CH block, Color color);
        void MarkDeletedWord(ImGearDocument document, BH word, Color color);
        void MarkInsertedWord(ImGearDocument document, BH word, Color color);
    }
}
