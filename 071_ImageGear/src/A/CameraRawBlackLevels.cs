namespace A
{
    /// <summary>
    /// The black levels of a camera RAW image (the DNG BlackLevel tags): A the repeated pattern (rows, columns),
    /// B the per-column deltas (BlackLevelDeltaH), C the per-row deltas (BlackLevelDeltaV). Any of them may be null.
    /// </summary>
    internal struct CameraRawBlackLevels
    {
        public int[,] A;
        public int[] B;
        public int[] C;
    }
}
