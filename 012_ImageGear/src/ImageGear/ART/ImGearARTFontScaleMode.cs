namespace ImageGear.ART
{
    /// <summary>How a mark's font is scaled to the display.</summary>
    public enum ImGearARTFontScaleMode
    {
        /// <summary>The converter's own scaling for the destination.</summary>
        Default = 0
    }
}
