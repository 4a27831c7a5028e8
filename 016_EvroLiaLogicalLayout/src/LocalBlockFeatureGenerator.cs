/*
 * Scans the text lines of a block for enumeration item symbols and records them in the shared
 * BlockInfo. For each line, the characters up to the first space are matched against a top-level
 * pattern; each hit is stored under the line index as a list that starts with that match. A second
 * pass then keeps applying an inner-level pattern to the "End" group of the latest match and
 * appends each further hit to the same list. A separate private routine fills
 * LineStructureStatistics with per-line size, spacing and left-offset histograms.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using EvroLia.DocumentObjects;
using EvroLia.Geometry;
using Constants = EvroLia.Geometry.Constants;

namespace EvroLia.LogicalLayout
{
    public class LocalBlockFeatureGenerator
    {
        /// <summary>
        /// Results are written into this shared object rather than returned.
        /// </summary>
        protected BlockInfo _blockFeatures;

        /// <summary>
        /// static Regex for outer level enumeration character recognition
        /// </summary>
        private static Regex _topLevelItemSymbolRegEx = new Regex(EnumerationSymbols.TopLevelLeftmostEntry);
        /// <summary>
        /// static Regex for inner level enumeration character recognition
        /// </summary>
        private static Regex _innerLevelItemSymbolRegEx = new Regex(EnumerationSymbols.InnerLevelLeftmostEntry);


        public LocalBlockFeatureGenerator(BlockInfo features)
        { 
            _blockFeatures = features;
        }

        public void ComputeBlockFeatures()
        {
            ExtractSpecialLineCandidates();
        }

        /// <summary>
        /// Tests only the top-level pattern; match is always overwritten with the attempt, so the
        /// caller can read its groups after a true result.
        /// </summary>
        public bool MightBeStartOfItem(string input, ref Match match)
        {
            bool rslt = false;
            match = null;
            match = _topLevelItemSymbolRegEx.Match(input);
            if (match.Success)
            {
                rslt = true;
            }
            return rslt;
        }


        /// <summary>
        /// Extract features line wise and test them for special candidates as for example item characters
        /// for itemized lists
        /// </summary>
        private void ExtractSpecialLineCandidates()
        {
            int ux = _blockFeatures.Block.TextLines.Count;
            for (int i = 0; i < ux; i++) // for all lines in the block
            {
                TextLine _tmpTxLn = _blockFeatures.Block.TextLines[i];
                // Only the leading token is tested, so an item symbol in mid-line is not found.
                string _tmpStr = ExtractStartStringFromLine(_tmpTxLn);

                Match _mat = _topLevelItemSymbolRegEx.Match(_tmpStr);
                if (_mat.Success == true)
                {
                    List<Match> _tmpLst = new List<Match>();
                    _tmpLst.Add(_mat);
                    // Keyed by line index; the list's first entry is the top-level match, which
                    // FindLowerLevelItemSymbols then extends.
                    _blockFeatures.LineNumber_ItemSymbol.Add(i, _tmpLst);
                }
            }
            // Has to run after the loop, since it only visits lines already recorded.
            FindLowerLevelItemSymbols();
        }

        /// <summary>
        /// extract String from all chars up to the first space in the line, which is at the begin of the line
        /// </summary>
        /// <param name="line">the line from which to extract</param>
        /// <returns>till the first space, at the line start</returns>
        private string ExtractStartStringFromLine(TextLine line)
        {
            // Reads only the first segment; a line without segments yields an empty string, which
            // is then matched like any other.
            string _ret = "";
            if (line.TextLineSegments.Count > 0)
            {
                TextLineSegment _seg = line.TextLineSegments[0];
                int wx = _seg.Words.Count;
                // Symbols of consecutive words are joined until a space symbol appears, so words
                // with no space symbol between them merge into one string.
                for (int wi = 0; wi < wx; wi++ )
                {
                    Word _word = _seg.Words[wi];
                    bool breakFlag = false; 
                    foreach (CharacterProposal _symbol in _word.Symbols)
                    {
                        if (_symbol.IsSpace()) // stop at first space char
                        {
                            breakFlag = true;
                            break;
                        }
                        _ret += _symbol.Code.ToString();
                    }
                    if (breakFlag)
                        break;
                }
            }
            return _ret;
        }


        /// <summary>
        /// Find more enumeration symbols within each detected outer level enumeration symbol
        /// </summary>
        private void FindLowerLevelItemSymbols()
        {
            foreach (KeyValuePair<int, List<Match>> _kv in _blockFeatures.LineNumber_ItemSymbol)
            {
                List<Match> _lst = _kv.Value;
                // The "End" group of each match is the remainder searched next. The loop stops
                // when that remainder is empty or the inner pattern fails. For example, a
                // top-level hit followed by two inner hits leaves a list of three matches.
                string _endStr = _lst[0].Groups["End"].Value;

                while (_endStr != "")
                {
                    Match _mat = _innerLevelItemSymbolRegEx.Match(_endStr);
                    if (_mat.Success)
                    {
                        _lst.Add(_mat);
                        _endStr = _mat.Groups["End"].Value;
                    }
                    else
                        _endStr = "";
                }
            }
        }

        private void GenerateLineStructureStatistics()
        {
            IntVector2D _blockP0 = _blockFeatures.Block.Geometry.P0;
            IntVector2D _blockP2 = _blockFeatures.Block.Geometry.E2;

            // Replaces any earlier statistics; each histogram entry takes an integer value and the
            // line it came from.
            _blockFeatures.LineStructureStatistics = new LineStructureStatistics();
            TextLine _prevLine = null;
            int _charWAverage, _charHAverage, _charWVariance, _charHVariance, _charDist, _charDistVariance, _charCntTotal, _charCntNonSep;
            foreach (TextLine _tmpLine in _blockFeatures.Block.TextLines)
            {
                // Per-line averages and variances of character width, height and gap, plus total
                // and non-separator counts, each go into their own histogram.
                _tmpLine.GetCharacterSizeStatistics(out _charWAverage, out _charWVariance, out _charHAverage, out _charHVariance,
                    out _charDist, out _charDistVariance, out _charCntTotal, out _charCntNonSep);

                _blockFeatures.LineStructureStatistics.CharWidthAverageHistogram.UpdateEntry(_charWAverage, _tmpLine);
                _blockFeatures.LineStructureStatistics.CharWidthVarianceHistogram.UpdateEntry(_charWVariance, _tmpLine);
                _blockFeatures.LineStructureStatistics.CharHeightAverageHistogram.UpdateEntry(_charHAverage, _tmpLine);
                _blockFeatures.LineStructureStatistics.CharHeightVarianceHistogram.UpdateEntry(_charHVariance, _tmpLine);
                _blockFeatures.LineStructureStatistics.CharDistanceAverageHistogram.UpdateEntry(_charDist, _tmpLine);
                _blockFeatures.LineStructureStatistics.CharDistanceVarianceHistogram.UpdateEntry(_charDistVariance, _tmpLine);
                _blockFeatures.LineStructureStatistics.TotalCharCountHistogram.UpdateEntry(_charCntTotal, _tmpLine);
                _blockFeatures.LineStructureStatistics.NonSeparatorCharCountHistogram.UpdateEntry(_charCntNonSep, _tmpLine);

                _blockFeatures.LineStructureStatistics.LineHeightHistogram.UpdateEntry(Constants.DoubleToInt(_tmpLine.Geometry.GetHeight()), _tmpLine);
                if (_prevLine != null)
                {
                    // Spacing is the distance from this line's P0 to the line through the previous
                    // line's P2 along -E1, so the first line adds no spacing entry.
                    double _lineSpacing = _tmpLine.Geometry.P0.GetAbsoluteDistanceFromLine(_prevLine.Geometry.P2, -_prevLine.Geometry.E1);
                    _blockFeatures.LineStructureStatistics.LineDistanceHistogram.UpdateEntry(Constants.DoubleToInt(_lineSpacing), _tmpLine);
                }

                // Left offset is the distance from the line's P2 to the line given by the block's
                // P0 and E2 values.
                double _lDist = _tmpLine.Geometry.P2.GetAbsoluteDistanceFromLine(_blockP0, _blockP2);
                _blockFeatures.LineStructureStatistics.LeftBorderDistanceHistogram.UpdateEntry(Constants.DoubleToInt(_lDist), _tmpLine);

                // Kept for the next pass so spacing is measured between neighbouring lines in list
                // order.
                _prevLine = _tmpLine;

            }
        }
    }
}
