/*
 * Bundles the settings chosen for a processing run into a read-only object. The long constructor
 * normalizes its arguments once: empty output paths become null, the character set is adjusted, an
 * integer serialization mode is mapped to the enum, and the language list is scanned for
 * right-to-left languages. After construction, properties only return stored values, and the
 * reject settings are forwarded from a held RejectParams. The parameterless constructors leave
 * every field at its initializer.
 */
namespace EvroLia.ControlCenter
{
    using System.Collections.Generic;
    using EvroLia.CharacterSetTools;
    public class UserParams
    {
        /// <summary>
        /// Leaves every field at its initializer: reader ReaderVoter, restriction on, default
        /// reject values, an empty language list and serialization file, no character set, and the
        /// right-to-left flag false.
        /// </summary>
        public UserParams()
        {
        }

        /// <summary>
        /// Computed once by the long constructor and never updated afterwards.
        /// </summary>
        private bool _mightBeWithRightToLeftText;

        /// <summary>
        /// rejectParams and maximalLanguageList must be non-null, since the reject getters
        /// dereference the stored RejectParams and the final loop reads the list's Count.
        /// </summary>
        public UserParams(Encoding encoding,
                          RejectParams rejectParams,
                          bool fullContext,
                          ProcessingMode processingMode,
                          bool outputLineImages,
                          bool restrictedResults,
                          Reader reader,
                          int serializationMode,
                          string serializationFile,
                          string PDFLineFontStatisticsFile,
                          string PDFBlockFontStatisticsFile,
                          string testOutputFontHomogenizationStartFile,
                          string testOutputFontHomogenizationEndFile,
                          string testOutputPathsFile,
                          bool fontRecognition,
                          bool restrictOutputToCharacterSet,
                          List<char> characterSet,
                          List<Language> maximalLanguageList)
        {
            _encoding = encoding;

            _rejectParams = rejectParams;

            _fullContext = fullContext;

            _ProcessingMode = processingMode;
                        
            _outputLineImages = outputLineImages;

            _reader = reader;

            _restrictedResults = restrictedResults;

            // Unlike the output paths below, this path is stored as given, so an empty string
            // stays empty rather than becoming null.
            _documentSerializationFile = serializationFile;

            // Each optional path maps an empty string to null, so an unset path reads as null; a
            // null argument also ends as null because null differs from the empty string.
            if (PDFLineFontStatisticsFile != "")
                _PDFLineFontStatisticsFile = PDFLineFontStatisticsFile;
            else
                _PDFLineFontStatisticsFile = null;

            if (PDFBlockFontStatisticsFile != "")
                _PDFBlockFontStatisticsFile = PDFBlockFontStatisticsFile;
            else
                _PDFBlockFontStatisticsFile = null;

            if (testOutputFontHomogenizationStartFile != "")
                _testOutputFontHomogenizationStartFile = testOutputFontHomogenizationStartFile;
            else
                _testOutputFontHomogenizationStartFile = null;

            if (testOutputFontHomogenizationEndFile != "")
                _testOutputFontHomogenizationEndFile = testOutputFontHomogenizationEndFile;
            else
                _testOutputFontHomogenizationEndFile = null;

            if (testOutputPathsFile != "")
                _testOutputPathsFile = testOutputPathsFile;
            else
                _testOutputPathsFile = null;

            _fontRecognition = fontRecognition;

            _restrictOutputToCharacterSet = restrictOutputToCharacterSet;

            _characterSet = new CharacterSet(characterSet);

            // An empty set turns restriction off whatever the argument said. A non-empty set gains
            // a space if it lacks one, so {'a','b'} becomes {'a','b',' '}.
            if (_characterSet.Count == 0)
                _restrictOutputToCharacterSet = false;
            else if (!_characterSet.Contains(' '))
                _characterSet.Add(' ');

            _maximalLanguageList = maximalLanguageList;

            // Values 0, 1 and 2 select None, Input and All. Any other number matches no case and
            // leaves the field at its zero default, None; for example, 5 yields None.
            switch (serializationMode)
            {
                case 0:
                    _serializationMode = SerializationMode.None;
                    break;
                case 1:
                    _serializationMode = SerializationMode.Input;
                    break;
                case 2:
                    _serializationMode = SerializationMode.All;
                    break;
            }

            // Stops at the first LATIN_RIGHT or GREEK_RIGHT. For example, with GREEK_RIGHT at
            // index 2, indices 0 to 2 are checked and the flag is set.
            for(int l = 0; l < MaximalLanguageList.Count; l++)
            {
                Language language = MaximalLanguageList[l];
                if (language == Language.LATIN_RIGHT || language == Language.GREEK_RIGHT)
                {
                    _mightBeWithRightToLeftText = true;
                    break;
                }
            }
        }
        public bool MightBeWithRightToLeftText { get { return _mightBeWithRightToLeftText; } }

        protected Encoding _encoding;
        protected RejectParams _rejectParams = new RejectParams();
        protected bool _fullContext;
        protected ProcessingMode _ProcessingMode;
        protected bool _outputLineImages;
        protected Reader _reader = ControlCenter.Reader.ReaderVoter;
        protected SerializationMode _serializationMode;
        protected string _PDFLineFontStatisticsFile;
        protected string _PDFBlockFontStatisticsFile;
        protected string _testOutputFontHomogenizationStartFile;
        protected string _testOutputFontHomogenizationEndFile;
        protected string _testOutputPathsFile;
        protected bool _fontRecognition;
        protected CharacterSet _characterSet;
        /// <summary>
        /// Starts true, but the long constructor replaces it with its argument and then forces it
        /// false for an empty character set.
        /// </summary>
        protected bool _restrictOutputToCharacterSet = true;
        protected bool _restrictedResults;
        protected string _documentSerializationFile = "";
        private List<Language> _maximalLanguageList = new List<Language>();

        public Encoding Encoding
        {
            get { return _encoding; }
        }

        public bool FullContext
        {
            get { return _fullContext; }
        }

        public ProcessingMode ProcessingMode
        {
            get { return _ProcessingMode; }
        }

        public bool OutputLineImages
        {
            get { return _outputLineImages; }
        }

        public bool RestrictedResults
        {
            get { return _restrictedResults; }
        }

        public Reader Reader
        {
            get { return _reader; }
        }

        /// <summary>
        /// Forwards to the held RejectParams, as do the next two properties, giving 100, 100 and
        /// '?' after the parameterless constructor.
        /// </summary>
        public int AbsoluteThresholdCharCode_HandWriting
        {
            get { return _rejectParams.AbsoluteThresholdCharCode_HandWriting; }
        }

        public int AbsoluteThresholdCharCode_MachinePrint
        {
            get { return _rejectParams.AbsoluteThresholdCharCode_MachinePrint; }
        }

        public char ReplacementSymbolCharCode
        {
            get { return _rejectParams.ReplacementSymbolCharCode; }
        }

        public SerializationMode SerializationMode
        {
            get { return _serializationMode; }
        }

        public string SerializationFile
        {
            get { return _documentSerializationFile; }
        }

        public string PDFLineFontStatisticsFile
        {
            get { return _PDFLineFontStatisticsFile; }
        }

        public string PDFBlockFontStatisticsFile
        {
            get { return _PDFBlockFontStatisticsFile; }
        }

        public string TestOutputFontHomogenizationStartFile
        {
            get { return _testOutputFontHomogenizationStartFile; }
        }

        public string TestOutputFontHomogenizationEndFile
        {
            get { return _testOutputFontHomogenizationEndFile; }
        }

        public string TestOutputPathsFile
        {
            get { return _testOutputPathsFile; }
        }

        public bool FontRecognition
        {
            get { return _fontRecognition; }
        }

        public bool RestrictOutputToCharacterSet
        {
            get { return _restrictOutputToCharacterSet; }
        }

        /// <summary>
        /// Null after the parameterless constructor because the field has no initializer; the long
        /// constructor always assigns it.
        /// </summary>
        public CharacterSet CharacterSet
        {
            get { return _characterSet; }
        }

        /// <summary>
        /// Returns the stored list itself, so changes made through it do not update
        /// MightBeWithRightToLeftText.
        /// </summary>
        public List<Language> MaximalLanguageList
        {
            get { return _maximalLanguageList; }
        }
    }

    /// <summary>
    /// Holds the two reject thresholds and the replacement character, fixed at construction and
    /// defaulting to 100, 100 and '?'.
    /// </summary>
    public class RejectParams
    {
        public RejectParams()
        {
        }

        /// <summary>
        /// The machine-print threshold comes first here, while the fields declare handwriting
        /// first.
        /// </summary>
        public RejectParams(int absThreshCharCodeMachine, int absThreshCharCodeHand, char repSymbCharCode)
        {
            _absoluteThresholdCharCode_MachinePrint = absThreshCharCodeMachine;
            _absoluteThresholdCharCode_HandWriting = absThreshCharCodeHand;
            _replacementSymbolCharCode = repSymbCharCode;
        }
        protected int _absoluteThresholdCharCode_HandWriting = 100;
        protected int _absoluteThresholdCharCode_MachinePrint = 100;
        protected char _replacementSymbolCharCode = '?';

        public int AbsoluteThresholdCharCode_HandWriting
        {
            get { return _absoluteThresholdCharCode_HandWriting; }
        }

        public int AbsoluteThresholdCharCode_MachinePrint
        {
            get { return _absoluteThresholdCharCode_MachinePrint; }
        }

        public char ReplacementSymbolCharCode
        {
            get { return _replacementSymbolCharCode; }
        }
    }
}
