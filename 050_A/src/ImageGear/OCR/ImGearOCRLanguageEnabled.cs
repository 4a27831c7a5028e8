/*
 * Tracks which OCR recognition languages are enabled, guarded by license checks and by
 * compatibility rules between scripts. The set starts from a default based on the license. The
 * indexer adds or removes one language at a time. Every addition is checked against the whole set
 * by D and undone if the check fails.
 */
namespace ImageGear.OCR
{
    using A;
    using ImageGear.Core;
    using System;
    using System.Collections.Generic;

    public class ImGearOCRLanguageEnabled
    {
        /// <summary>
        /// Currently enabled languages; as a set, enabling a language twice stores it once.
        /// </summary>
        internal HashSet<ImGearOCRLanguage> A;
        /// <summary>
        /// Languages that require the AsianOcr license instead of the Ocr license, as tested by C.
        /// </summary>
        internal static ImGearOCRLanguage[] B = new ImGearOCRLanguage[] { ImGearOCRLanguage.Japanese, ImGearOCRLanguage.ChineseHongKong, ImGearOCRLanguage.ChineseSimplified, ImGearOCRLanguage.ChineseTraditional, ImGearOCRLanguage.Korean, ImGearOCRLanguage.Thai };

        internal ImGearOCRLanguageEnabled()
        {
            this.A = new HashSet<ImGearOCRLanguage>();
            // With only AsianOcr licensed the set starts with Japanese, with Ocr licensed it
            // starts with WesternEurope whether or not AsianOcr is also present, and with neither
            // it starts empty.
            if (ITD.B(ImGearOCRLicenseFeature.AsianOcr) && !ITD.B(ImGearOCRLicenseFeature.Ocr))
            {
                this.A.Add(ImGearOCRLanguage.Japanese);
            }
            else if (ITD.B(ImGearOCRLicenseFeature.Ocr))
            {
                this.A.Add(ImGearOCRLanguage.WesternEurope);
            }
        }

        /// <summary>
        /// Linear scan of B; true only for the six languages listed there.
        /// </summary>
        internal bool C(ImGearOCRLanguage candidate)
        {
            foreach (ImGearOCRLanguage language in B)
            {
                if (language == candidate)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Throws ImGearOCRException when the set breaks a rule. Greek and Scandinavia must be
        /// alone. Thai may only be joined by the listed English and Latin variants. Simplified
        /// Chinese, Traditional Chinese and Hong Kong exclude Japanese and Korean, and the first
        /// two also exclude Hong Kong. Japanese excludes Korean. For example, {ChineseSimplified,
        /// English} passes while {ChineseSimplified, Japanese} throws.
        /// </summary>
        internal static void D(HashSet<ImGearOCRLanguage> languages)
        {
            if (languages.Contains(ImGearOCRLanguage.Greek) && (languages.Count > 1))
            {
                throw new ImGearOCRException("Invalid set of enabled OCR languages: If Greek is enabled other languages cannot be enabled.");
            }
            if (languages.Contains(ImGearOCRLanguage.Scandinavia) && (languages.Count > 1))
            {
                throw new ImGearOCRException("Invalid set of enabled OCR languages: If Scandinavia is enabled other languages cannot be enabled.");
            }
            if (languages.Contains(ImGearOCRLanguage.Thai) && (languages.Count > 1))
            {
                foreach (ImGearOCRLanguage language in languages)
                {
                    if ((((language != ImGearOCRLanguage.Thai) && (language != ImGearOCRLanguage.English)) && ((((language != ImGearOCRLanguage.Australia) && (language != ImGearOCRLanguage.JapanLatinOnly)) && (language != ImGearOCRLanguage.NewZealand)) && (language != ImGearOCRLanguage.SouthAfrica))) && ((language != ImGearOCRLanguage.USA) && (language != ImGearOCRLanguage.GreatBritain)))
                    {
                        throw new ImGearOCRException("Invalid set of enabled OCR languages: If Thai is enabled only English, other Latin languages and Thai can be enabled.");
                    }
                }
            }
            if (languages.Contains(ImGearOCRLanguage.ChineseSimplified) && (languages.Count > 1))
            {
                foreach (ImGearOCRLanguage language2 in languages)
                {
                    if ((language2 == ImGearOCRLanguage.ChineseHongKong) || (language2 == ImGearOCRLanguage.Japanese) || (language2 == ImGearOCRLanguage.Korean))
                    {
                        throw new ImGearOCRException("Invalid set of enabled OCR languages: If Simplified Chinese is enabled other languages except Latin ones cannot be enabled.");
                    }
                }
            }
            if (languages.Contains(ImGearOCRLanguage.ChineseTraditional) && (languages.Count > 1))
            {
                foreach (ImGearOCRLanguage language3 in languages)
                {
                    if ((language3 == ImGearOCRLanguage.ChineseHongKong) || (language3 == ImGearOCRLanguage.Japanese) || (language3 == ImGearOCRLanguage.Korean))
                    {
                        throw new ImGearOCRException("Invalid set of enabled OCR languages: If Traditional Chinese is enabled other languages except Latin ones cannot be enabled.");
                    }
                }
            }
            if (languages.Contains(ImGearOCRLanguage.ChineseHongKong) && (languages.Count > 1))
            {
                foreach (ImGearOCRLanguage language4 in languages)
                {
                    if ((language4 == ImGearOCRLanguage.Japanese) || (language4 == ImGearOCRLanguage.Korean))
                    {
                        throw new ImGearOCRException("Invalid set of enabled OCR languages: If Traditional Chinese is enabled (using Hong Kong dictionary) other languages except Latin ones and Chinese Traditional cannot be enabled.");
                    }
                }
            }
            if (languages.Contains(ImGearOCRLanguage.Japanese) && ((languages.Count > 1) && languages.Contains(ImGearOCRLanguage.Korean)))
            {
                throw new ImGearOCRException("Invalid set of enabled OCR languages: Japanese and Korean languages cannot be enabled together.");
            }
        }

        /// <summary>
        /// Clears the set with no license check or validation, leaving no language enabled.
        /// </summary>
        public void DisableAll()
        {
            this.A.Clear();
        }

        public bool this[ImGearOCRLanguage index]
        {
            get
            {
                return this.A.Contains(index);
            }
            set
            {
                // On set, indexes outside 1 to 100 are ignored, for enabling and disabling alike.
                if (((int) index >= 1) && ((int) index <= 100))
                {
                    if (value)
                    {
                        // Asian languages need the AsianOcr license and all others the Ocr
                        // license; a missing license is reported through
                        // ImGearException.ThrowError with LicenseError.
                        if (this.C(index))
                        {
                            if (!ITD.B(ImGearOCRLicenseFeature.AsianOcr))
                            {
                                ImGearException.ThrowError(ImGearErrorCodes.LicenseError, "The Asian OCR specific language requested to be enabled require Asian OCR license.");
                            }
                        }
                        else if (!ITD.B(ImGearOCRLicenseFeature.Ocr))
                        {
                            ImGearException.ThrowError(ImGearErrorCodes.LicenseError, "Attempt to enable non asina OCR language requires OCR license.");
                        }
                        // Adds first so that D sees the proposed set; if D throws, the catch
                        // removes the language and rethrows, so a rejected language does not stay
                        // enabled.
                        bool flag = this.A.Add(index);
                        try
                        {
                            D(this.A);
                        }
                        catch
                        {
                            this.A.Remove(index);
                            throw;
                        }
                    }
                    else
                    {
                        // Disabling needs no license or validation, and removing an absent
                        // language does nothing.
                        this.A.Remove(index);
                    }
                }
            }
        }
    }
}
