using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Shapes;
using ImageGear.Core;

namespace ImageGear.WPF
{
    /// <summary>
    /// Shape types for Magnifier Adorner.
    /// </summary>
    public enum ImGearMagnifierShapeType
    {
        /// <summary>
        /// Represents the Rectangle shape of adorner.
        /// </summary>
        Rectangle,

        /// <summary>
        /// Represents the Ellipse shape of adorner.
        /// </summary>
        Ellipse,
    }
}
