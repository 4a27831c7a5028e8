/*
 * Declares the operations for marking deleted and inserted image blocks and words in a document,
 * each drawn with a given color.
 */
using ImageGear.Core;
using System.Drawing;
using ImageGear.Comparison;

namespace A
{
    internal interface IChangeMarker
    {
        void MarkDeletedBlock(ImGearDocument document, ImageItem block, Color color);
        void MarkInsertedBlock(ImGearDocument document, ImageItem block, Color color);
        void MarkDeletedWord(ImGearDocument document, TextItem word, Color color);
        void MarkInsertedWord(ImGearDocument document, TextItem word, Color color);
    }
}
