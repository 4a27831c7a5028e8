/*
 * Pairs each of the five XML special characters with its entity form for Adapter.ToXml, and adds
 * JSON-side copies of the same characters that Adapter.FromJson writes back when it decodes the
 * entities.
 */
namespace ImageGear.Web.Utility
{
	/// <summary>
	/// A collection of string constants used for XML entity translation
	/// </summary>
    static class Strings
    {
        #region StrungEntities
        /// <summary>
        /// These JSON-side characters equal their XML normal counterparts, so FromJson restores
        /// exactly the text that ToXml escaped.
        /// </summary>
        public const string STRING_JSON_NORMAL_AMPERSAND    = "&";
        public const string STRING_JSON_NORMAL_QUOTE        = "\"";
        public const string STRING_JSON_NORMAL_APOSTROPHE   = "\'";
        public const string STRING_JSON_NORMAL_LT           = "<";
        public const string STRING_JSON_NORMAL_GT           = ">";
        #region XMLStrungEntities
        public const string STRING_XML_NORMAL_QUOTE         = "\"";
        public const string STRING_XML_NORMAL_APOSTROPHE    = "\'";
        public const string STRING_XML_NORMAL_LT            = "<";
        public const string STRING_XML_NORMAL_GT            = ">";
        public const string STRING_XML_NORMAL_AMPERSAND     = "&";
        // Translated
        public const string STRING_XML_TRANSLATED_QUOTE     = "&quot;";
        public const string STRING_XML_TRANSLATED_APOSTROPHE = "&apos;";
        public const string STRING_XML_TRANSLATED_LT        = "&lt;";
        public const string STRING_XML_TRANSLATED_GT        = "&gt;";
        public const string STRING_XML_TRANSLATED_AMPERSAND = "&amp;";
        #endregion XMLStrungEntities
        #endregion
    }
}
