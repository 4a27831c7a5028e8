/*
 * Combo-box editor for boolean properties that offers exactly two choices, true listed before
 * false, through the base class's LoadItems.
 */
using System.Windows;
using System.Windows.Controls;

namespace ImageGear.ART.Windows.Controls.MarkPropertyGrid
{
    class BooleanValueEditor : ComboBoxEditorBase
    {
        public BooleanValueEditor(PropertyGridLabel label, PropertyItem property)
            : base(label, property)
        {
        }

        public override void InitializeCombo()
        {
            LoadItems(new object[] { true, false });
        }
    }
}
