namespace EvroLia.ControlCenter
{
    using EvroLia.DocumentObjects;
    using EvroLia.Graph;

    /// <summary>
    /// Rates a path of characters by the mean total confidence of its characters. Nodes without
    /// data (the end node) do not count; an empty path has quality 0.
    /// </summary>
    public class AverageConfidenceChar : IPathInformation<Character, int>
    {
        protected int _numberOfNodes;
        protected int _sumOfConfidences;

        public IPathInformation<Character, int> GetInfoOfExtensionWith(Character data, int costs)
        {
            AverageConfidenceChar extended = new AverageConfidenceChar();
            extended._numberOfNodes = _numberOfNodes;
            extended._sumOfConfidences = _sumOfConfidences;
            if (data != null)
            {
                extended._numberOfNodes++;
                extended._sumOfConfidences += data.GetTotalConfidence();
            }
            return extended;
        }

        public int GetTotalQuality()
        {
            return _numberOfNodes == 0 ? 0 : _sumOfConfidences / _numberOfNodes;
        }

        public override string ToString()
        {
            return string.Format("Average confidence {0} of {1} characters", GetTotalQuality(), _numberOfNodes);
        }
    }

    /// <summary>
    /// Rates a path of character proposals by the mean total confidence of its proposals. Nodes
    /// without data (the end node) do not count; an empty path has quality 0.
    /// </summary>
    public class AverageConfidenceProposal : IPathInformation<CharacterProposalWithGraphInfo, int>
    {
        protected int _numberOfNodes;
        protected int _sumOfConfidences;

        public IPathInformation<CharacterProposalWithGraphInfo, int> GetInfoOfExtensionWith(CharacterProposalWithGraphInfo data, int costs)
        {
            AverageConfidenceProposal extended = new AverageConfidenceProposal();
            extended._numberOfNodes = _numberOfNodes;
            extended._sumOfConfidences = _sumOfConfidences;
            if (data != null)
            {
                extended._numberOfNodes++;
                extended._sumOfConfidences += data.GetTotalConfidence();
            }
            return extended;
        }

        public int GetTotalQuality()
        {
            return _numberOfNodes == 0 ? 0 : _sumOfConfidences / _numberOfNodes;
        }

        public override string ToString()
        {
            return string.Format("Average confidence {0} of {1} proposals", GetTotalQuality(), _numberOfNodes);
        }
    }

    /// <summary>
    /// Rates a path of character proposals like AverageConfidenceProposal, but a path read wholly
    /// from the PDF text comes before every other path: its quality is raised above the highest
    /// confidence (255). Among such paths, and among the others, the mean confidence decides.
    /// </summary>
    public class PreferPdf_or_AverageConfidenceProposal : IPathInformation<CharacterProposalWithGraphInfo, int>
    {
        protected const int PdfBonus = 256;

        protected int _numberOfNodes;
        protected int _numberOfPdfNodes;
        protected int _sumOfConfidences;

        public IPathInformation<CharacterProposalWithGraphInfo, int> GetInfoOfExtensionWith(CharacterProposalWithGraphInfo data, int costs)
        {
            PreferPdf_or_AverageConfidenceProposal extended = new PreferPdf_or_AverageConfidenceProposal();
            extended._numberOfNodes = _numberOfNodes;
            extended._numberOfPdfNodes = _numberOfPdfNodes;
            extended._sumOfConfidences = _sumOfConfidences;
            if (data != null)
            {
                extended._numberOfNodes++;
                extended._sumOfConfidences += data.GetTotalConfidence();
                if ((data.CodeSource & Source.PDF) != 0)
                    extended._numberOfPdfNodes++;
            }
            return extended;
        }

        public int GetTotalQuality()
        {
            if (_numberOfNodes == 0)
                return 0;

            int average = _sumOfConfidences / _numberOfNodes;
            return _numberOfPdfNodes == _numberOfNodes ? PdfBonus + average : average;
        }

        public override string ToString()
        {
            return string.Format("Average confidence {0} of {1} proposals, {2} from PDF",
                _sumOfConfidences / (_numberOfNodes == 0 ? 1 : _numberOfNodes), _numberOfNodes, _numberOfPdfNodes);
        }
    }
}
