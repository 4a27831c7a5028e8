namespace EvroLia.ControlCenter
{
    using System.Collections.Generic;
    using EvroLia.DocumentObjects;

    /// <summary>
    /// Everything one run of a processing strategy works on: the document the recognition host
    /// built (one page with the OCR blocks and the PDF text of the page), the user's settings, the
    /// intermediate results the host found on the way (dictionary matches), and the messages of
    /// errors the strategy recovered from. The file names and the replacement symbol are those of
    /// the settings.
    /// </summary>
    public class ResultCenter
    {
        public ResultCenter(Document document, UserParams userParams)
        {
            _document = document;
            _userParams = userParams;
        }

        protected Document _document;
        protected UserParams _userParams;
        protected IntermediateResults _intermediateResults = new IntermediateResults();
        protected List<string> _exceptions = new List<string>();

        public Document Document
        {
            get { return _document; }
        }

        public UserParams UserParams
        {
            get { return _userParams; }
        }

        public IntermediateResults IntermediateResults
        {
            get { return _intermediateResults; }
        }

        /// <summary>
        /// Messages of the errors the strategy caught and recovered from, oldest first.
        /// </summary>
        public List<string> Exceptions
        {
            get { return _exceptions; }
        }

        public char ReplacementSymbolCharCode
        {
            get { return _userParams.ReplacementSymbolCharCode; }
        }

        public string PDFLineFontStatisticsFile
        {
            get { return _userParams.PDFLineFontStatisticsFile; }
        }

        public string PDFBlockFontStatisticsFile
        {
            get { return _userParams.PDFBlockFontStatisticsFile; }
        }

        public string TestOutputFontHomogenizationStartFile
        {
            get { return _userParams.TestOutputFontHomogenizationStartFile; }
        }

        public string TestOutputFontHomogenizationEndFile
        {
            get { return _userParams.TestOutputFontHomogenizationEndFile; }
        }

        public string TestOutputPathsFile
        {
            get { return _userParams.TestOutputPathsFile; }
        }

        public void AddException(string message)
        {
            _exceptions.Add(message);
        }
    }

    /// <summary>
    /// Results the recognition host hands over besides the document.
    /// </summary>
    public class IntermediateResults
    {
        protected List<DictionaryMatch> _dictionaryMatches = new List<DictionaryMatch>();

        public List<DictionaryMatch> DictionaryMatches
        {
            get { return _dictionaryMatches; }
        }
    }

    /// <summary>
    /// A word of the dictionary found in a text line segment: the matching text, and for each of
    /// its characters the index of the character graph node it was read from (counted with the
    /// left space node, so index 1 is the first character). The strategy fills in the proposals
    /// the match confirms.
    /// </summary>
    public class DictionaryMatch
    {
        public DictionaryMatch(string match, TextLine textLineReference, int textLineSegmentIndex, List<int> charGraphIndices)
        {
            _match = match;
            _textLineReference = textLineReference;
            _textLineSegmentIndex = textLineSegmentIndex;
            _charGraphIndices = charGraphIndices;
        }

        protected string _match;
        protected TextLine _textLineReference;
        protected int _textLineSegmentIndex;
        protected List<int> _charGraphIndices;
        protected List<CharacterProposal> _proposalGraphReferences = new List<CharacterProposal>();

        public string Match
        {
            get { return _match; }
        }

        public TextLine TextLineReference
        {
            get { return _textLineReference; }
        }

        public int TextLineSegmentIndex
        {
            get { return _textLineSegmentIndex; }
        }

        public List<int> CharGraphIndices
        {
            get { return _charGraphIndices; }
        }

        public List<CharacterProposal> ProposalGraphReferences
        {
            get { return _proposalGraphReferences; }
        }
    }
}
