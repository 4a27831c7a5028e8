namespace ImageGear.OCR
{
    using A;
    using ImageGear.Core;
    using System;

#region Using Directives


#endregion

    /// <summary>
    /// ImGearOCRSettings class represents settings for OCR processing.
    /// </summary>
    public class ImGearOCRSettings
    {
        internal ImGearOCRFilter Filter;

        internal string PlusFilter;

        ImGearOCRDirectTextFormat directTextFormat;

        ImGearOCRDictionary mUserDictionary; // ImGearOCRDictionary
 
        ImGearOCRLanguageEnabled mLanguagesEnabled = null; // ImGearOCRLanguageEnabled

        string mUserCharacterSet;
        Boolean mPostFilteringEnabled;
        Boolean mUseOCRAFont;

        internal ImGearOCRSettings()
        {
            // Reset is the single place that sets defaults, so the constructor and later callers
            // of Reset get the same state.
            this.Reset();
        }

        /// <summary>
        /// Restores ImGearOCRSettings to its initial state.
        /// </summary>
        public void Reset()
        {
            // A new language set replaces the old one, so references held from before a Reset no
            // longer affect these settings.
            this.LanguageEnabled = new ImGearOCRLanguageEnabled();
            // Assigns through the property setter, but SimpleText skips the license check there,
            // so Reset cannot throw.
            this.DirectTextFormat = ImGearOCRDirectTextFormat.SimpleText;
            // DEFAULT with an empty plus string lets RecognizedTokenFilter.Filter return tokens unchanged when the
            // dictionary list is also empty.
            this.Filter = ImGearOCRFilter.DEFAULT;
            this.PlusFilter = String.Empty;
            this.UserCharacterSet = String.Empty;
            // Post filtering starts enabled, so dictionary look-up and character filtering are on
            // after a Reset.
            this.mPostFilteringEnabled = true;
            // A fresh dictionary is created, so an instance assigned through UserDictionary
            // earlier is dropped.
            this.mUserDictionary = new ImGearOCRDictionary();     // ImGearOCRDictionary;
            this.mUseOCRAFont = false;
        }

        /// <summary>
        /// Specifies languages which will be used for OCR (Optical Character Recognition) recognition.
        /// </summary>
        public ImGearOCRLanguageEnabled LanguageEnabled
        {
            get
            {
                return (ImGearOCRLanguageEnabled)mLanguagesEnabled;
            }
            internal set
            {
                mLanguagesEnabled = value;
            }
        }

        /// <summary>
        /// Specifies the Direct OCR output format.
        /// </summary>
        public ImGearOCRDirectTextFormat DirectTextFormat
        {
            get { return this.directTextFormat; }
            set
            {
                // Only formats other than SimpleText need the FormattedOutput license feature, so
                // SimpleText can always be set.
                if (ImGearOCRDirectTextFormat.SimpleText != value)
                {
                    if (!ITD.B(ImGearOCRLicenseFeature.FormattedOutput))
                    {
                        // The error is thrown before the assignment, so a rejected value leaves
                        // the previous format in place.
                        ImGearException.ThrowError(ImGearErrorCodes.NoModuleLicense,
                            BVD.B(5661));
                    }
                }

                this.directTextFormat = value;
            }
        }

        /// <summary>
        /// Specifies the Character Filtering for the string yielded by the OCR (Optical Character Recognition).
        /// This property is deprecated, please use UserCharacterSet.
        /// </summary>
        [Obsolete("This property is deprecated. Please use UserCharacterSet.")]
        public ImGearOCRFilter DefaultFilter
        {
            get { return this.Filter; }
            set { this.Filter = value; }
        }

        /// <summary>
        /// Possible Characters to be considered for Plus Filter by OCR extra to Filter.
        /// This property is deprecated, please use UserCharacterSet.
        /// </summary>
        [Obsolete("This property is deprecated. Please use UserCharacterSet.")]
        public string FilterPlus
        {
            get            { return (this.PlusFilter); }            
            set { this.PlusFilter = value; }
        }

        /// <summary>
        /// List of characters used in Zone OCR Recognition.
        /// </summary>
        public string UserCharacterSet
        {
            get            { return (mUserCharacterSet); }
            set            { mUserCharacterSet = value; }
        }

        /// <summary>
        /// Turning off dictionary look-up and character filtering.
        /// </summary>
        public bool PostFilteringEnabled
        {
            get            { return (mPostFilteringEnabled); }
            set            { mPostFilteringEnabled = value; }
        }

        /// <summary>
        /// Dictionaries which can be particular to the document, and black and white lists.
        /// </summary>
        public ImGearOCRDictionary UserDictionary
        {
            get            { return (mUserDictionary); }
            set            { mUserDictionary = value; }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the OCR-A font is used.
        /// </summary>
        public bool UseOCRAFont
        {
            get            { return (mUseOCRAFont); }
            set            { mUseOCRAFont = value; }
        }
    }
}
