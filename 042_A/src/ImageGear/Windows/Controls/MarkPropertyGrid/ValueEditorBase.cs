using System.Windows;
using System.Windows.Controls;

namespace ImageGear.Windows.Controls.MarkPropertyGrid
{
    /// <summary>
    /// The value cell of a property-grid row. Derived editors put their controls into Content and
    /// show or hide their editing parts in ShowEditor.
    /// </summary>
    internal abstract class ValueEditorBase : ContentControl
    {
        protected ValueEditorBase(PropertyGridLabel label, PropertyItem property)
        {
            Label = label;
            Property = property;
        }

        public PropertyGridLabel Label { get; private set; }

        public PropertyItem Property { get; private set; }

        protected abstract void ShowEditor(Visibility visibility);
    }
}
