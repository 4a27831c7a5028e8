/*
 * PDF character records are gathered into lines; each record holds a code, position, width,
 * visibility and a text property. The text property comes from a TextProperties store via
 * GetOrAddTextProperty. New characters always go to the last line, and a '\n' code or AddNewLine
 * starts the next one. The static constructor registers these types with XmlStore before PdfText
 * is first used.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using EvroLia.Serialization;
using EvroLia.DocumentObjects;


namespace EvroLia.PdfText
{
    [XmlSerializable("PdfCharacter")]
    public class PdfCharacter
    {
        private char _code;
        private int _x;
        private int _y;
        private int _width;
        private bool _visible;
        private ITextProperty _textProperty;

        public PdfCharacter()
        {

        }

        public PdfCharacter(char code, int x, int y, int width, ITextProperty textProperty, bool visible = true)
        {
            _code = code;
            _x = x;
            _y = y;
            _width = width;
            _visible = visible;
            _textProperty = textProperty;
        }
        [XmlAttribute]
        public char Code
        {
            get { return _code; }
            set { _code = value; }
        }
        [XmlAttribute]
        public int X
        {
            get { return _x; }
            set { _x = value; }
        }
        [XmlAttribute]
        public int Y
        {
            get { return _y; }
            set { _y = value; }
        }
        [XmlAttribute]
        public int Width
        {
            get { return _width; }
            set { _width = value; }
        }
        [XmlAttribute]
        public bool Visible
        {
            get { return _visible; }
            set { _visible = value; }
        }
        [XmlReference]
        public ITextProperty TextProperty
        {
            get { return _textProperty; }
            set { _textProperty = value; }
        }
    }

    [XmlSerializable("PdfText")]
    public class PdfText
    {
        /// <summary>
        /// Runs once, before the first use of PdfText, as C# guarantees for static constructors.
        /// </summary>
        static PdfText()
        {
            XmlStore.RegisterType(typeof(TextProperty));
            XmlStore.RegisterType(typeof(PdfTextLine));
            XmlStore.RegisterType(typeof(PdfCharacter));
        }
        private TextProperties _textPropertyCenter = new TextProperties();
        private List<PdfTextLine> _textLines = new List<PdfTextLine>();
        public PdfText()
        {
        }

        [XmlElement]
        public TextProperties PdfTextProperties
        {
            get { return _textPropertyCenter; }
        }
        [XmlChildren]
        public List<PdfTextLine> TextLines
        {
            get { return _textLines; }
        }

        public bool AddCharacter(char code, int x, int y, int width, int fontSize, double alpha, FontFamily fontFamily, FontStyle fontStyle, bool visible = true)
        {
            // Control characters below 32 other than '\n', tab included, are dropped and false is
            // returned.
            if (code <= (char)31 && code != '\n')
            {
                return false;
            }
            if (_textLines.Count == 0)
            {
                TextLines.Add(new PdfTextLine());
            }

            // A newline starts a new line and returns false because nothing is stored. For
            // example, "ab\nc" yields lines "ab" and "c".
            if (code == '\n')
            {
                TextLines.Add(new PdfTextLine());
                return false;
            }

            PdfTextLine textLine = _textLines[_textLines.Count - 1];
            ITextProperty textProperty = _textPropertyCenter.GetOrAddTextProperty(fontSize, alpha, fontFamily, fontStyle);
            PdfCharacter character = new PdfCharacter(code, x, y, width, textProperty, visible);
            textLine.Characters.Add(character);

            return true;//Character registered.
        }



        /// <summary>
        /// Skips the control-character and newline handling; the record is stored as given on the
        /// last line, which is created if none exists.
        /// </summary>
        public void AddCharacter(PdfCharacter character)
        {
            if (_textLines.Count == 0)
            {
                TextLines.Add(new PdfTextLine());
            }

            PdfTextLine textLine = _textLines[_textLines.Count - 1];
            textLine.Characters.Add(character);
        }

        public void AddNewLine()
        {
            // Adds a line even when the last one is still empty.
            TextLines.Add(new PdfTextLine());
        }
    }

    [XmlSerializable("PdfTextLine")]
    public class PdfTextLine
    {
        private List<PdfCharacter> _characters = new List<PdfCharacter>();

        public PdfTextLine()
        { }

        [XmlChildren]
        public List<PdfCharacter> Characters
        {
            get { return _characters; }
        }

        public bool Visible
        {
            get
            {
                // True only when every character is visible; an empty line counts as visible.
                foreach (var item in Characters)
                {
                    if (!item.Visible)
                    {
                        return false;
                    }
                }
                return true;
            }
        }

        public override string ToString()
        {
            // Concatenates the codes with no separators or positions.
            StringBuilder sb = new StringBuilder();
            foreach (var item in _characters)
            {
                sb.Append(item.Code);
            }
            return sb.ToString();
        }
    }
}
