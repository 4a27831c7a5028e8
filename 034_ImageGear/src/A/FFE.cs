using System;
using System.Linq;
using System.Configuration;
using ImageGear.Core;
using System.Xml.Serialization;
using System.Globalization;
using System.Drawing;

namespace A
{
    /// <summary>
    /// Licensing Helpers Class.
    /// Checks for (and initializes ImageGear) licenses of all types.
    /// </summary>
    internal class FFE
    {
        private static FFE _instance;
        private static string _solutionCaption;
        private static string _solutionKey;
        private static string _oemLicenseKey;


        private FFE()
        {
            KFE logger = KFE.D;

            try
            {

                // AppSettings returns null for a missing key, and each null or empty value below
                // skips its step.
                _solutionCaption = ConfigurationManager.AppSettings["AO.WS.LICENSE.CAPTION"];
                _solutionKey = ConfigurationManager.AppSettings["AO.WS.LICENSE.SOLUTIONKEY"];
                _oemLicenseKey = ConfigurationManager.AppSettings["AO.WS.LICENSE.OEMLICENSEKEY"];

                YGE.O();

                // A pointer size of 8 bytes means a 64-bit process. The result is only logged
                // here, and the same test picks the default solution name below.
                if (IntPtr.Size == 8)
                {
                    if (logger != null && logger.P(System.Diagnostics.SourceLevels.Information))
                    {
                        logger.I("x64 configuration");
                    }
                }
                else
                {
                    if (logger != null && logger.P(System.Diagnostics.SourceLevels.Information))
                    {
                        logger.I("x86 configuration");
                    }
                }

                // With no caption configured, the default name follows the process bitness.
                // Otherwise the configured caption is used as written.
                if (_solutionCaption == null || _solutionCaption.Length == 0)
                {
                    if (IntPtr.Size == 8)
                    {
                        ImGearLicense.SetSolutionName("ImageGear .NET x64");
                    }
                    else
                    {
                        ImGearLicense.SetSolutionName("ImageGear .NET");
                    }
                }
                else
                {
                    if (logger != null && logger.P(System.Diagnostics.SourceLevels.Information))
                    {
                        String operation = string.Format(CultureInfo.InvariantCulture, "Solution Caption has been set to {0}", _solutionCaption);
                        logger.I(operation);
                    }
                    ImGearLicense.SetSolutionName(_solutionCaption);
                }

                if (_solutionKey != null && _solutionKey.Length != 0)
                {
                    // The key is four unsigned integers, and any slot that parsing does not fill
                    // stays 0.
                    uint[] sKey = new uint[4];
                    char[] delim = new char[] { ';', ',' };

                    // Lower-casing first lets an uppercase 0X prefix be caught by the Contains
                    // check below.
                    _solutionKey = _solutionKey.ToLower(CultureInfo.InvariantCulture);
                    // Splits on semicolons or commas. Adjacent delimiters produce empty parts,
                    // which fail to parse and give 0.
                    string[] str_keys = _solutionKey.Split(delim);
                    // Only the first four parts are read and any extra parts are ignored. For
                    // example, "0x1A;20" gives {26, 20, 0, 0}.
                    for (int i = 0, j = System.Math.Min(str_keys.Length, 4); i < j; i++)
                    {
                        if (str_keys[i].Contains("0x"))
                        {
                            // Every 0x occurrence is removed before the hex parse. A failed parse
                            // leaves the slot at 0, because TryParse sets its out value to 0 on
                            // failure.
                            str_keys[i] = str_keys[i].Replace("0x", string.Empty);
                            uint.TryParse(str_keys[i], NumberStyles.HexNumber, CultureInfo.InvariantCulture, out sKey[i]);
                        }
                        else
                        {
                            // A part without 0x is read as decimal, and a failure here also yields
                            // 0.
                            bool ok = uint.TryParse(str_keys[i], out sKey[i]);
                        }
                    }
                    if (logger != null)
                    {
                        if (logger.P(System.Diagnostics.SourceLevels.Information))
                        {
                            String operation = "Solution Key has been set";
                            logger.I(operation);
                        }
                    }
                    ImGearLicense.SetSolutionKey(sKey[0], sKey[1], sKey[2], sKey[3]);
                }
                if (_oemLicenseKey != null && _oemLicenseKey.Length != 0)
                {
                    if (logger != null)
                    {
                        if (logger.P(System.Diagnostics.SourceLevels.Information))
                        {
                            String operation = "AXV.OLK.FILE has been set";
                            logger.I(operation);
                        }
                    }
                    // The OEM key string is passed through unchanged, with no splitting or
                    // parsing.
                    ImGearLicense.SetOEMLicenseKey(_oemLicenseKey);
                }

                if (logger != null)
                {
                    if (logger.P(System.Diagnostics.SourceLevels.Verbose))
                    {
                        String operation = string.Format(CultureInfo.InvariantCulture, "ImageGear license checked");
                        logger.J(operation);
                    }
                }

                _advancedPdfLoadEnabled = ImGearLicense.K(ImGearLicenseFeature.IMG_FEATURE_ADVANCED_LOAD_PDF);

                if (logger != null && logger.P(System.Diagnostics.SourceLevels.Verbose))
                {
                    String operation = string.Format(CultureInfo.InvariantCulture, "License enabled(1)/disabled(0) value: {0}", _advancedPdfLoadEnabled.ToString(CultureInfo.InvariantCulture));
                    logger.J(operation);
                }


            }
            catch (System.Exception ex)
            {
                // An exception skips all remaining steps, so a failure before the feature query
                // leaves _advancedPdfLoadEnabled false. The instance is still created, so this
                // setup is never retried.
                if (logger != null)
                {
                    int severityLevel = 0;

                    String operation = string.Format(CultureInfo.InvariantCulture, "Error checking license {0}", ex.Message);
                    logger.F(severityLevel, operation);
                }
            }
        }
        /// <summary>
        /// Guards the one-time construction shared by I, J and K.
        /// </summary>
        private static Object _syncRoot = new Object();
        private static bool _advancedPdfLoadEnabled = false;
        private static bool _annotationEnabled = false;
        private static bool _vectorAnnotationEnabled = false;



        /// <summary>
        /// Returns a boolean to indicate if the Advanced Load PDF
        /// feature is licensed and enabled.
        /// </summary>
        internal static bool I()
        {
            // Double-checked locking. The outer test avoids taking the lock once setup is done,
            // and the inner test stops a second thread that also saw null from constructing again.
            if (_instance == null)
            {
                lock (_syncRoot)
                {
                    if (_instance == null)
                    {
                        _instance = new FFE();
                    }
                }
            }

            return _advancedPdfLoadEnabled;
        }

        /// <summary>
        /// Returns a boolean to indicate if the annotation feature is
        /// licensed and enabled.
        /// </summary>
        internal static bool J()
        {
            // Checks that the Singleton has been initialized or not.
            KFE logger = KFE.D;
            // Same lazy setup as in I, so the license configuration always precedes the query
            // below.
            if (_instance == null)
            {
                lock (_syncRoot)
                {
                    if (_instance == null)
                    {
                        _instance = new FFE();
                    }
                }
            }

            try
            {
                // Queried on every call after setup, and the result overwrites the stored flag.
                _annotationEnabled = ImGearLicense.K(ImGearLicenseFeature.IMG_FEATURE_ANN_ANNO);

                if (logger != null && logger.P(System.Diagnostics.SourceLevels.Verbose))
                {

                    String operation = string.Format(CultureInfo.InvariantCulture, "License enabled(1)/disabled(0) value: {0}", _annotationEnabled.ToString(CultureInfo.InvariantCulture));
                    logger.J(operation);
                }
            }

            catch (Exception ex)
            {
                // On failure the previously stored value is returned, which is false if no query
                // has yet succeeded.
                if (logger != null)
                {
                    String operation = string.Format(CultureInfo.InvariantCulture, "Error checking license {0}", ex.Message);
                    int severityLevel = 0;
                    logger.F(severityLevel, operation);
                }
            }

            return _annotationEnabled;
        }

        /// <summary>
        /// Returns a boolean to indicate if the vector annotation feature is
        /// licensed and enabled.
        /// </summary>
        internal static bool K()
        {
            // Checks that the Singleton has been initialized or not.
            KFE logger = KFE.D;
            if (_instance == null)
            {
                lock (_syncRoot)
                {
                    if (_instance == null)
                    {
                        _instance = new FFE();
                    }
                }
            }

            try
            {
                // As in J, this is queried again on each call, and an exception leaves the last
                // successful result in place.
                _vectorAnnotationEnabled = ImGearLicense.K(ImGearLicenseFeature.IMG_FEATURE_ANN_ANNVECT);

                if (logger != null && logger.P(System.Diagnostics.SourceLevels.Verbose))
                {

                    String operation = string.Format(CultureInfo.InvariantCulture, "License enabled(1)/disabled(0) value: {0}", _vectorAnnotationEnabled.ToString(CultureInfo.InvariantCulture));
                    logger.J(operation);
                }
            }

            catch (Exception ex)
            {
                if (logger != null)
                {
                    String operation = string.Format(CultureInfo.InvariantCulture, "Error checking license {0}", ex.Message);
                    int severityLevel = 0;
                    logger.F(severityLevel, operation);
                }
            }

            return _vectorAnnotationEnabled;
        }
    }
}
