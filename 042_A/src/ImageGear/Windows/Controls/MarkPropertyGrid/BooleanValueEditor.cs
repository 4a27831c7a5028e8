/*
 * Boolean property editor that fills the base combo box with two items, true followed by false.
 */
using System;

namespace ImageGear.Windows.Controls.MarkPropertyGrid
{
    internal class BooleanValueEditor : ImageGear.Windows.Controls.MarkPropertyGrid.ComboBoxEditorBase
    {
        public BooleanValueEditor(PropertyGridLabel label, PropertyItem property)
            : base(label, property)
        {
        }

        public override void InitializeCombo()
        {
            LoadItems((Object[])new Object[2]
            {
                (object) true,
                (object) false
            });
        }
    }
}
