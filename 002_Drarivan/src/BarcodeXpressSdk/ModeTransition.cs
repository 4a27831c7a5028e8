namespace Drarivan.BarcodeXpressSdk
{
    /// <summary>
    /// A change of data encoding mode within a barcode's data.
    /// </summary>
    public class ModeTransition
    {
        /// <summary>
        /// The position in the barcode's data where the mode changes.
        /// </summary>
        public int Index { get; set; }

        /// <summary>
        /// The mode used from that position on.
        /// </summary>
        public ModeTransitionType ModeType { get; set; }
    }
}
