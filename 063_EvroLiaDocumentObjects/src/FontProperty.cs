/*
 * Holds a font's family, style and size, with family and style packed into one UInt32 through
 * FontFamilyStyleHelper and exposed separately as XML attributes.
 */
using System;
using EvroLia.Messaging;
using EvroLia.Serialization;


namespace EvroLia.DocumentObjects
{
    [XmlSerializableAttribute("FontProperty")]
    public class FontProperty : IFontProperty
    {
        /// <summary>
        /// Starts with the packed unset word and a size of -1.
        /// </summary>
        public FontProperty()
        {
            _fontFamilyStyle = FontFamilyStyleHelper.ReturnUnsetFamilyStyle();
            _fontSize = -1;
        }

        /// <summary>
        /// Packs through ReturnFamilyStyle, so a handwriting family with a concrete style throws
        /// here.
        /// </summary>
        public FontProperty(FontFamily family, FontStyle style, Int32 size)
        {
            _fontFamilyStyle = FontFamilyStyleHelper.ReturnFamilyStyle(family, style);
            _fontSize = size;
        }

        /// <summary>
        /// Stores the packed word as given, with no family or style check.
        /// </summary>
        public FontProperty(UInt32 fontFamilyStyle, Int32 size)
        {
            _fontFamilyStyle = fontFamilyStyle;
            _fontSize = size;
        }


        /// <summary>
        /// The setter goes through SetFamily, which throws if the new family is not machine print
        /// while the current style is concrete.
        /// </summary>
        [XmlAttributeAttribute]
        public FontFamily FontFamily 
        {
            get
            {
                return FontFamilyStyleHelper.ExtractFamily(_fontFamilyStyle);
            }
            set
            {
                FontFamilyStyleHelper.SetFamily(ref _fontFamilyStyle, value);
            }
        }


        /// <summary>
        /// The setter goes through SetStyle, so a machine family must be assigned first; a concrete
        /// style on a non-machine family throws.
        /// </summary>
        [XmlAttributeAttribute]
        public FontStyle FontStyle 
        {
            get
            {
                return FontFamilyStyleHelper.ExtractStyle(_fontFamilyStyle);
            }
            set
            {
                FontFamilyStyleHelper.SetStyle(ref _fontFamilyStyle, value);
            }
        }


        /// <summary>
        /// Raw packed word. It is not an XML attribute, and its setter skips the checks the two
        /// properties above apply.
        /// </summary>
        public UInt32 FontFamilyStyle
        {
            get
            {
                return _fontFamilyStyle;
            }
            set
            {
                _fontFamilyStyle = value;
            }
        }


        [XmlAttributeAttribute]
        public Int32 FontSize 
        { 
            get
            {
                return _fontSize;
            }
            set 
            {
                _fontSize = value;
            } 
        }


        /// <summary>
        /// Reads family and style back out of the packed word and reports the size in pixels.
        /// </summary>
        public override string ToString()
        {
            return String.Format("FontProperty: {0} / {1}, {2} pixel", 
                (FontFamily).ToString(), 
                (FontStyle).ToString(), 
                FontSize);
        }


        private UInt32 _fontFamilyStyle;
        private Int32 _fontSize;
    }
}
