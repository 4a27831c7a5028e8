namespace A {
    using ImageGear.Formats;

    /// <summary>
    /// Load and save options for CGM: the page size, copied from the control parameter when the options are
    /// created.
    /// </summary>
    internal class WQD : BY {
        public int RC;
    }
}
