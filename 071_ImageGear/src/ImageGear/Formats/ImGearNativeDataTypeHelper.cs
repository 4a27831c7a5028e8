namespace ImageGear.Formats
{
    /// <summary>
    /// Sizes of the native data types as the TIFF and BMP codecs store them.
    /// </summary>
    internal static class ImGearNativeDataTypeHelper
    {
        /// <summary>
        /// Bytes one value of type takes: 1 for the 8-bit types, strings (per character) and raw
        /// data, 2 and 4 for the 16- and 32-bit integers, 8 for rationals, doubles and 64-bit
        /// integers, 4 for floats; 0 for the unknown and variable-length types.
        /// </summary>
        public static int GetValueSize(ImGearNativeDataTypes type)
        {
            switch (type)
            {
                case ImGearNativeDataTypes.INT8:
                case ImGearNativeDataTypes.UINT8:
                case ImGearNativeDataTypes.BOOL:
                case ImGearNativeDataTypes.STRING:
                case ImGearNativeDataTypes.RAW_DATA:
                    return 1;
                case ImGearNativeDataTypes.INT16:
                case ImGearNativeDataTypes.UINT16:
                    return 2;
                case ImGearNativeDataTypes.INT32:
                case ImGearNativeDataTypes.UINT32:
                case ImGearNativeDataTypes.FLOAT:
                    return 4;
                case ImGearNativeDataTypes.RATIONAL_INT32:
                case ImGearNativeDataTypes.RATIONAL_UINT32:
                case ImGearNativeDataTypes.DOUBLE:
                case ImGearNativeDataTypes.INT64:
                case ImGearNativeDataTypes.UINT64:
                    return 8;
                default:
                    return 0;
            }
        }
    }
}
