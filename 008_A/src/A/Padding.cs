namespace A
{
    /// <summary>
    /// How a value of a VR is fitted to its length (ValueRepresentationTable). The writer fits
    /// text (PAD_3, zero) and fixed-size values (PAD_9_20) to the VR's length, and warns when a
    /// fixed-size value is short; binary (PAD_0) and sequence (PAD_32) values are not fitted.
    /// </summary>
    internal enum Padding
    {
        PAD_3 = 0,
        PAD_9_20 = 1,
        PAD_0 = 2,
        PAD_32 = 3,
    }
}
