using System.Windows.Controls;

namespace ImageGear.Windows.Controls.MarkPropertyGrid
{
    /// <summary>
    /// The name cell of a property-grid row, next to its value editor.
    /// </summary>
    internal class PropertyGridLabel : ContentControl
    {
    }
}
