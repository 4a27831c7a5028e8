using System.Windows;
using ImageGear.ART;
using ImageGear.Core;

namespace ImageGear.Windows.Controls
{
    /// <summary>
    /// The properties window a mark controller hands out (GetPropertiesWindow): it edits one mark
    /// at the page's resolution and is shown at a screen position.
    /// </summary>
    public interface IImGearMarkEditorWindow
    {
        ImGearARTMark Mark { get; set; }

        IImGearResolution PageResolution { get; set; }

        void Show(ImGearARTMark mark, Point position);
    }
}
