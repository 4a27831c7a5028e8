/*
 * Combo-box editor whose items are the ImGearARTMeasurementUnit values of a
 * MeasurementUnitDictionary.
 */
using ImageGear.ART;

namespace ImageGear.Windows.Controls.MarkPropertyGrid
{
    /// <summary>
    /// This class represents a value editor for measurement unit.
    /// </summary>
    class MeasurementUnitValueEditor : ComboBoxEditorBase
    {
        public MeasurementUnitValueEditor(PropertyGridLabel label, PropertyItem property)
            : base(label, property)
        {
        }

        public override void InitializeCombo()
        {
            // A new dictionary is created on each call, and its values go straight into cbo.Items
            // in enumeration order.
            global::A.MeasurementUnitDictionary mu = new global::A.MeasurementUnitDictionary();
            foreach (ImGearARTMeasurementUnit unt in mu.Values)
            {
                this.cbo.Items.Add(unt);
            }
        }
    }
}
