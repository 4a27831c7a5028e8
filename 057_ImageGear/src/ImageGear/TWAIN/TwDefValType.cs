namespace ImageGear.TWAIN
{
    /// <summary>
    /// The item types of a capability container, valued as TWAIN's TWTY_ codes (the number the
    /// containers store in their ItemType field).
    /// </summary>
    internal enum TwDefValType
    {
        Byte = 0x0000,
        Int16 = 0x0001,
        Int32 = 0x0002,
        Uint8 = 0x0003,
        Uint16 = 0x0004,
        Uint32 = 0x0005,
        Bool = 0x0006,
        Fix32 = 0x0007,
        Frame = 0x0008,
        Str32 = 0x0009,
        Str64 = 0x000a,
        Str128 = 0x000b,
        Str255 = 0x000c,
        Str1024 = 0x000d,
        UnigeCode512 = 0x000e
    }
}
