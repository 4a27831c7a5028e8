/*
 * Holds one recognized character with its box, code, confidence, baseline, font data and
 * alternative readings. Callers can read these values, but only code in the assembly can set them.
 * J builds a letter from an engine CharacterBox and its CharacterRun. K builds a zero-width
 * newline letter placed at the right edge of a character box.
 */
namespace ImageGear.OCR
{
    using A;
    using ImageGear.Core;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;

    public sealed class ImGearOCRLetter
    {
        private IImGearRectangle rect;
        private char code;
        private int baseline;
        private ReadOnlyCollection<string> alternativeCharacters;
        private int confidence;
        private ushort zoneIndex;
        private ImGearOCRFontFlags fontAttribute;
        private ushort capitalLetterHeight;
        private ushort fontSize;

        public ImGearOCRLetter()
        {
        }

        /// <summary>
        /// The box corners are inclusive, so width and height add one: Ltx 10 and Rbx 19 give a
        /// width of 10. The score becomes a percentage rounded half up, so 0.874 gives 87 and 0.875
        /// gives 88. ZoneIndex is not set here and stays 0.
        /// </summary>
        internal static ImGearOCRLetter J(CharacterBox character, CharacterRun font)
        {
            ImGearOCRLetter letter = new ImGearOCRLetter();
            letter.Rect = new ImGearRectangle(character.CBBox.Ltx, character.CBBox.Lty, (character.CBBox.Rbx - character.CBBox.Ltx) + 1, (character.CBBox.Rby - character.CBBox.Lty) + 1);
            letter.Code = VUD.B(character.RtUtf8);
            letter.Confidence = (int) ((character.Score * 100f) + 0.5);
            // Baseline is the run's LB plus IB, and IB is also stored as CapitalLetterHeight.
            letter.Baseline = font.LB + font.IB;
            letter.FontAttribute = VUD.H(font);
            letter.FontSize = (ushort) font.FB;
            letter.CapitalLetterHeight = (ushort) font.IB;
            ImGearOCRLetter letter2 = letter;
            List<string> list = new List<string>();
            // One alternative string per symbol candidate, in lattice order.
            foreach (SymbolCandidate msd in character.SymbolLattice)
            {
                list.Add(VUD.C(msd.RtUtf8));
            }
            letter2.AlternativeCharacters = new ReadOnlyCollection<string>(list);
            return letter2;
        }

        /// <summary>
        /// Marks a line end at the character's right edge, with width 0 and the box's height. The
        /// baseline sits at the box bottom, confidence is 100 and there are no alternatives. The
        /// font fields and ZoneIndex keep their defaults.
        /// </summary>
        internal static ImGearOCRLetter K(CharacterBox character)
        {
            int x = character.CBBox.Rbx;
            int width = 0;
            char newLineChar = '\n';
            ImGearRectangle rectangle = new ImGearRectangle(x, character.CBBox.Lty, width, (character.CBBox.Rby - character.CBBox.Lty) + 1);
            return new ImGearOCRLetter { Rect = rectangle, Code = newLineChar, Confidence = 100, Baseline = character.CBBox.Rby, AlternativeCharacters = new ReadOnlyCollection<string>(new List<string>()) };
        }

        public ReadOnlyCollection<string> AlternativeCharacters
        {
            get
            {
                return this.alternativeCharacters;
            }
            // Every setter in this class is internal, so outside code cannot change a letter once
            // it is built.
            internal set
            {
                this.alternativeCharacters = value;
            }
        }

        public int Baseline
        {
            get
            {
                return this.baseline;
            }
            internal set
            {
                this.baseline = value;
            }
        }

        public ushort CapitalLetterHeight
        {
            get
            {
                return this.capitalLetterHeight;
            }
            internal set
            {
                this.capitalLetterHeight = value;
            }
        }

        public char Code
        {
            get
            {
                return this.code;
            }
            internal set
            {
                this.code = value;
            }
        }

        public int Confidence
        {
            get
            {
                return this.confidence;
            }
            internal set
            {
                this.confidence = value;
            }
        }

        public ImGearOCRFontFlags FontAttribute
        {
            get
            {
                return this.fontAttribute;
            }
            internal set
            {
                this.fontAttribute = value;
            }
        }

        public ushort FontSize
        {
            get
            {
                return this.fontSize;
            }
            internal set
            {
                this.fontSize = value;
            }
        }

        public IImGearRectangle Rect
        {
            get
            {
                return this.rect;
            }
            internal set
            {
                this.rect = value;
            }
        }

        public ushort ZoneIndex
        {
            get
            {
                return this.zoneIndex;
            }
            internal set
            {
                this.zoneIndex = value;
            }
        }
    }
}
