namespace A
{
    /// <summary>
    /// The config object for AO framework
    /// </summary>
    internal class HFE
    {

        /// <summary>
        /// This is a plain holder: fields start at zero, false or null, and no ranges are checked
        /// on set.
        /// </summary>
        private IFE _settings;
        private bool _firstOption;
        private bool _secondOption;
        private int _defaultThumbnailSize;
        private int _defaultSaveQuality;
        private int _defaultCompression;
        private int _numericOption;

        /// <summary>
        /// The config object for AO framework
        /// </summary>
        public HFE()
        {
        }

        /// <summary>
        /// Default Compression Value
        /// </summary>
        internal int H
        {
            get { return _defaultCompression; }
            set { _defaultCompression = value; }
        }
        /// <summary>
        /// Default Save Quality
        /// </summary>
        internal int I
        {
            get { return _defaultSaveQuality; }
            set { _defaultSaveQuality = value; }
        }
        /// <summary>
        /// Default Thumbnail Size
        /// </summary>
        internal int J
        {
            get { return _defaultThumbnailSize; }
            set { _defaultThumbnailSize = value; }
        }
        internal bool K
        {
            get { return _firstOption; }
            set { _firstOption = value; }
        }
        /// <summary>
        /// The reference is stored and returned as is, so changes made through it are shared.
        /// </summary>
        internal IFE L
        {
            get { return this._settings; }
            set { this._settings = value; }
        }
        internal bool M
        {
            get { return _secondOption; }
            set { _secondOption = value; }
        }

        /// <summary>
        /// The value is stored without validation. Callers must enforce any range they rely on.
        /// </summary>
        internal int N
        {
            get { return _numericOption; }
            set { _numericOption = value; }
        }

    }
}
