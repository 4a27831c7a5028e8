/*
 * Combo-box editor for enum properties, filled in InitializeCombo with the values EnumHelper
 * returns for the property's own type.
 */
using ImageGear.Windows.Controls.MarkPropertyGrid.Converters;

namespace ImageGear.Windows.Controls.MarkPropertyGrid
{
    /// <summary>
    /// Represents a enum value editor.
    /// </summary>
    class EnumValueEditor : ComboBoxEditorBase
    {
        public EnumValueEditor(PropertyGridLabel label, PropertyItem property)
            : base(label, property)
        {
        }

        public override void InitializeCombo()
        {
            this.LoadItems(EnumHelper.GetValues(Property.PropertyType));
        }
    }
}
