namespace ImageGear.TWAIN
{
    /// <summary>
    /// The kind of container a capability's values travel in, valued as TWAIN's TWON_ codes.
    /// </summary>
    public enum ImGearContainerType
    {
        /// <summary>
        /// A list of values (TW_ARRAY).
        /// </summary>
        ARRAY = 3,
        /// <summary>
        /// A list of values with the current and default one marked (TW_ENUMERATION).
        /// </summary>
        ENUMERATION = 4,
        /// <summary>
        /// A single value (TW_ONEVALUE).
        /// </summary>
        ONEVALUE = 5,
        /// <summary>
        /// A range from a minimum to a maximum in steps (TW_RANGE).
        /// </summary>
        RANGE = 6
    }
}
