using A;

namespace ImageGear.Formats.XMP
{
    /// <summary>
    /// This is an abstract base class for all the structured values like Ingredient.
    /// </summary>
    public abstract class ImGearXMPStructure : ImGearXMPValue
    {
        internal abstract void AssignFields( StructureField[] values );

        internal abstract StructureField[] GetFields();

        /// <summary>
        /// Default Constructor
        /// </summary>
        public ImGearXMPStructure()
            : base()
        {
        }
        /// <summary>
        /// AssignFields is abstract and is called from this base constructor, so an override runs
        /// before the derived constructor's body and cannot rely on state that the body sets.
        /// </summary>
        internal ImGearXMPStructure( StructureField[] values)
        {
            AssignFields( values );
        }
    }
}
