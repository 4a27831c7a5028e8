/*
 * Keeps a registry of shared text property objects, one per combination of font family, style,
 * size and direction, so equal text formats can reuse one instance. Add, used for XML children,
 * and GetOrAddTextProperty both pack these four values into one 64-bit key. Properties created by
 * the registry are marked Registered, after which TextProperty rejects any further change.
 */
using System;
using System.Xml;
using System.Collections.Generic;
using EvroLia.Serialization;
using EvroLia.Messaging;
using EvroLia.Geometry;

namespace EvroLia.DocumentObjects
{
    [XmlSerializable("TextProperties")]
    public class TextProperties
    {
        #region member classes

        #endregion // member classes


        #region instance variables

        private Dictionary<TextPropertyKey, ITextProperty> _Registry = new Dictionary<TextPropertyKey, ITextProperty>();

        #endregion // instance variables


        #region public methods

        [XmlChildren]
        public IEnumerable<ITextProperty> Registry
        { get { return _Registry.Values; } }

        [XmlAddChildMethod]
        public void Add(ITextProperty textProperty)
        {
            // This key uses the same layout as GetOrAddTextProperty, so both methods build the same
            // key for the same property.
            TextPropertyKey key = new TextPropertyKey();
            // Direction is shifted by 360 and truncated to whole degrees for the key, so 10.2 and
            // 10.7 both give 370 and share one entry. The packed key holds family from bit 48,
            // style from bit 32, size from bit 16 and this value in the low 16 bits.
            short direction = (short)(textProperty.Direction + 360.0);
            key.SizeDirFont = (((ulong)FontFamilyStyleHelper.ExtractFamily(textProperty.FontFamilyStyle)) << 48) | (((ulong)FontFamilyStyleHelper.ExtractStyle(textProperty.FontFamilyStyle)) << 32) | (((ulong)textProperty.FontSize) << 16) | (ulong)direction;
            // When the key is already taken, the first property added stays and later ones are
            // dropped without notice.
            if (!_Registry.ContainsKey(key))
                _Registry.Add(key, textProperty);
        }

        public ITextProperty GetOrAddTextProperty(int fontSize, double direction, FontFamily fontFamily, FontStyle style)
        {
            TextProperty textProperty = null;
            TextPropertyKey key = new TextPropertyKey();
            short direction01 = (short)(direction + 360.0);
            key.SizeDirFont = (((ulong)fontFamily) << 48) | (((ulong)style) << 32) | (((ulong)fontSize) << 16) | (ulong)direction01;
            if (_Registry.ContainsKey(key))
                textProperty = (TextProperty)_Registry[key];
            else
            {
                // The initializer assigns the values before Registered, because each setter throws
                // Hint ObjectIsReadOnly once Registered is true.
                textProperty = new TextProperty() { FontSize = fontSize, 
                    Direction = direction, 
                    FontFamilyStyle = FontFamilyStyleHelper.ReturnFamilyStyle(fontFamily, style), 
                    Registered = true };
                _Registry.Add(key, textProperty);
            }
            return (ITextProperty)textProperty;
        }


        #endregion // public methods


        #region private methods

        #endregion // private methods
    }

    [XmlSerializable("TextProperty")]
    public class TextProperty : ITextProperty
    {
        #region instance variables

        /// <summary>
        /// Family and style share this one 32-bit value, read and written through
        /// FontFamilyStyleHelper; the FontFamily and FontStyle properties each edit their own part
        /// of it.
        /// </summary>
        protected UInt32 _fontFamilyStyle;
        protected int _fontSize;
        protected double _direction;
        protected byte _registered;

        #endregion // instance variables


        #region public methods

        public TextProperty() {}

        public override string ToString()
        {
            return string.Format("TextProperty: {0}/{1}, {2} pixel, {3:0.00} ",
                FontFamily.ToString(), FontStyle.ToString(), FontSize, Direction);
        }

        [XmlAttribute]
        public int FontSize
        {
            get { return _fontSize; }
            set
            {
                if (Registered)
                    throw new Hint(HintType.ObjectIsReadOnly);
                _fontSize = value;
            }
        }

        public double Direction
        {
            get { return _direction; }
            set
            {
                if (Registered)
                    throw new Hint(HintType.ObjectIsReadOnly);
                _direction = value;
            }
        }

        [XmlAttribute]
        public FontFamily FontFamily
        {
            get { return FontFamilyStyleHelper.ExtractFamily(_fontFamilyStyle); }
            set
            {
                if (Registered)
                    throw new Hint(HintType.ObjectIsReadOnly);
                FontFamilyStyleHelper.SetFamily(ref _fontFamilyStyle, value);
            }
        }

        [XmlAttribute]
        public FontStyle FontStyle
        {
            get { return FontFamilyStyleHelper.ExtractStyle(_fontFamilyStyle); }
            set
            {
                if (Registered)
                    throw new Hint(HintType.ObjectIsReadOnly);
                FontFamilyStyleHelper.SetStyle(ref _fontFamilyStyle, value);
            }
        }

        public UInt32 FontFamilyStyle
        {
            get { return _fontFamilyStyle; }
            set 
            {
                if (Registered)
                    throw new Hint(HintType.ObjectIsReadOnly);
                _fontFamilyStyle = value; 
            }
        }

        [XmlAttribute]
        public int Direction00
        {
            // Stores direction in hundredths of a degree, e.g. 12.5 becomes 1250. Setting it goes
            // through Direction and so is blocked once the property is registered.
            get { return EvroLia.Geometry.Constants.DoubleToInt(_direction*100.0); }
            set { Direction = 0.01*value; }
        }

        /// <summary>
        /// The assigned value is ignored: any assignment marks the property read-only, and a second
        /// assignment throws, so the flag is set once and never cleared.
        /// </summary>
        public bool Registered
        {
            get { return _registered != 0; }
            set
            {
                if (_registered != 0)
                    throw new Hint(HintType.ObjectIsReadOnly);
                _registered = 1;
            }
        }

        #endregion // public methods

        #region private methods

        #endregion // private methods
    }
}
