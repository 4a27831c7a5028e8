/*
 * Pairs a property name with its value; both are copied, and neither may be null.
 */
namespace A
{
    internal struct StructureField
    {
        public string Property;

        public string Value;

        public StructureField(string property, string value)
        {
            Value = string.Copy( value );
            Property = string.Copy( property );
        }
    }
}
