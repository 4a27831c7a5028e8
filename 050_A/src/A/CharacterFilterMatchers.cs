using System;
using System.Collections.Generic;

namespace A
{
    using ImageGear.OCR;
    /// <summary>
    /// Matcher for determing it's part of a specified set.
    /// </summary>
    abstract class FilterMatcher<T0> : MTD<T0>
    {
        /// <summary>
        /// Records which flag the matcher was built for; matching itself never reads it.
        /// </summary>
        ImGearOCRFilter mFilter;

        public abstract bool E(T0 iGCharacter);

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="iGFilter"></param>
        internal FilterMatcher(ImGearOCRFilter iGFilter)
        {
            this.Filter = iGFilter;
        }

        public ImGearOCRFilter Filter
        {
            get { return (this.mFilter); }
            set { this.mFilter = value; }
        }
    }

    /// <summary>
    /// Matcher for containing one of the subject matchers.
    /// </summary>
    class AnyOfMatcher<T> : MTD<T>
    {
        List<MTD<T>> mMatchers;

        internal AnyOfMatcher(List<MTD<T>> m)
        {
            this.Matchers = m;
        }

        private List<MTD<T>> Matchers
        {
            get
            {
                return (this.mMatchers);
            }
            set { this.mMatchers = value; }
        }

        public  bool E(T m)
        {
            // Matchers are tried in list order and the loop stops at the first one that accepts.
            foreach (MTD<T> theMatcher in this.Matchers)
            {
                if (theMatcher.E(m))
                {
                    return (true);
                }
            }

            // Include if there are NO Filters
            if (this.Matchers.Count <= 0)
            {
                return (true);
            }

            return (false);
        }

    }

    /// <summary>
    /// Digit Filter class.
    /// </summary>
    class DigitMatcher : FilterMatcher<PTD>
    {
        // Constructor
        public DigitMatcher() :
            base(ImGearOCRFilter.DIGIT)
        {   
        }

        /// <summary>
        /// Is this digit filter.
        /// </summary>
        public override bool E(PTD iGCharacter)
        {
            // Char.IsDigit accepts any Unicode decimal digit, not only ASCII 0 to 9.
            bool iMatched = Char.IsDigit(iGCharacter.B());
            return (iMatched);
        }
    }

    /// <summary>
    /// UpperCase Filter class.
    /// </summary>
    class UppercaseMatcher : FilterMatcher<PTD>
    {
        // Constructor
        public UppercaseMatcher() :
            base(ImGearOCRFilter.UPPERCASE)
        {
        }

        /// <summary>
        /// Is this a UpperCase filter.
        /// </summary>
        public override bool E(PTD iGCharacter)
        {
            // Uses Unicode categories, so accented capitals and other scripts' uppercase letters
            // also match.
            bool iMatched = Char.IsUpper(iGCharacter.B());
            return (iMatched);
        }
    }

    /// <summary>
    /// LowerCase Filter class.
    /// </summary>
    class LowercaseMatcher : FilterMatcher<PTD>
    {
        // Constructor
        public LowercaseMatcher() :
            base(ImGearOCRFilter.LOWERCASE)
        {
        }

        /// <summary>
        /// Is this a LowerCase filter.
        /// </summary>
        public override bool E(PTD iGCharacter)
        {
            // Uses Unicode categories, so lowercase letters from any script match.
            bool iMatched = Char.IsLower(iGCharacter.B());
            return (iMatched);
        }
    }

    /// <summary>
    /// Space Filter class.
    /// </summary>
    class WhiteSpaceMatcher : FilterMatcher<PTD>
    {
        // Constructor
        public WhiteSpaceMatcher()
            : base(ImGearOCRFilter.SPACE)
        {
        }

        /// <summary>
        /// Is this a Space filter.
        /// </summary>
        public override bool E(PTD iGCharacter)
        {
            // Char.IsWhiteSpace also matches tabs, line breaks and other Unicode separators, not
            // only the space character.
            bool iMatched = Char.IsWhiteSpace(iGCharacter.B());
            return (iMatched);
        }
    }

    /// <summary>
    /// Punctuation Filter class
    /// </summary>
    class PunctuationMatcher : FilterMatcher<PTD>
    {
        // Constructor
        public PunctuationMatcher() :
            base(ImGearOCRFilter.PUNCTUATION)
        {
        }

        /// <summary>
        /// Is this a Punctuation filter.
        /// </summary>
        public override bool E(PTD iGCharacter)
        {
            // Char.IsPunctuation does not count symbols such as plus or dollar; those fall under
            // SymbolMatcher.
            bool iMatched = Char.IsPunctuation(iGCharacter.B());
            return (iMatched);
        }
    }

    /// <summary>
    /// Miscellaneous Filter class
    /// </summary>
    class SymbolMatcher : FilterMatcher<PTD>
    {
        // Constructor
        public SymbolMatcher()
            : base(ImGearOCRFilter.MISCELLANEOUS)
        {
        }

        /// <summary>
        /// Is this a Symbol filter.
        /// </summary>
        public override bool E(PTD iGCharacter)
        {
            // Char.IsSymbol covers math, currency, modifier and other symbols, for example '+',
            // '$' and '^'.
            bool iMatched = Char.IsSymbol(iGCharacter.B());
            return (iMatched);
        }
    }

    /// <summary>
    /// Plus Filter class.
    /// </summary>
    class PlusCharacterMatcher : FilterMatcher<PTD>
    {
        // Constructor
        public PlusCharacterMatcher(string iGPlusFilter)
            : base(ImGearOCRFilter.USER_DICT)
        {
            this.mPlusFilterCharacters = new System.Collections.Generic.HashSet<char>();
            // Repeated characters collapse in the set, so "aab" allows only 'a' and 'b'.
            foreach (char iChar in iGPlusFilter.ToCharArray())
            {
               this.PlusFilterCharacters.Add(iChar);
            }
        }


        private System.Collections.Generic.HashSet<char> PlusFilterCharacters
        {
            get { return (this.mPlusFilterCharacters); }
        }

        private readonly System.Collections.Generic.HashSet<char> mPlusFilterCharacters;

        public override bool E(PTD iGCharacter)
        {
            return this.PlusFilterCharacters.Contains(iGCharacter.B());
        }
    }

    /// <summary>
    /// User Dictionary Filter class.
    /// </summary>
    class DictionaryCharacterMatcher : FilterMatcher<PTD>
    {
        // Constructor
        public DictionaryCharacterMatcher(List<string> iGDictionary) :
            base(ImGearOCRFilter.USER_DICT)
        {
            mUserDictCharacters = new System.Collections.Generic.HashSet<char>();
            // Words are broken into characters, so a character from any word passes on its own;
            // whole words are never matched. A null list throws here.
            foreach (string iWord in iGDictionary)
            {
                foreach (char iChar in iWord.ToCharArray())
                {
                    UserDictCharacters.Add(iChar);
                }
            }
        }

        private System.Collections.Generic.HashSet<char> UserDictCharacters
        {
            get { return (this.mUserDictCharacters); }
        }

        private readonly System.Collections.Generic.HashSet<char> mUserDictCharacters;

        public override bool E(PTD iGCharacter)
        {
            return this.UserDictCharacters.Contains(iGCharacter.B());
        }
    }
}
