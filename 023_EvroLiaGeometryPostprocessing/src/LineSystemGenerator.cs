/*
 * Estimates where a text line segment's baseline lies, which way it runs, and its point size and
 * capital height, from the recognized characters, and returns them as a LineSystem.
 * ComputeLineSystemData first filters symbols by confidence and sorts them by font-metric role. It
 * then averages character heights for the sizes, fits a regression line through the corners of
 * baseline symbols, and anchors that line at the segment's P0. Fallbacks use the segment's E2
 * length with fixed ratios 1.3 and 0.78 when there are no words or no usable symbols, or when the
 * fitted line cuts across the segment edge. The only shared state is the segment given to the
 * constructor.
 */
using System.Collections.Generic;
using EvroLia.CharacterSetTools;
using EvroLia.DocumentObjects;
using EvroLia.Geometry;

namespace EvroLia.GeometryPostprocessing
{
    public class LineSystemGenerator
    {
        /// <summary>
        /// The segment whose Words and Geometry every estimate reads; the constructor sets it and
        /// no method replaces it.
        /// </summary>
        TextLineSegment _segment;
        /// <summary>
        /// Upper cap on the confidence cut-off in SortSymbolsByLineSystemType: however high the
        /// mean confidence is, a symbol needs at most 200 to be used.
        /// </summary>
        const int QualityThreshold = 200;

        public LineSystemGenerator(TextLineSegment segment)
        {
            _segment = segment;
        }

        /// <summary>
        /// Builds the result in two stages. It first forms a candidate baseline start, direction,
        /// point size and capital height. It then checks the candidate against the segment and
        /// swaps in a purely geometric line along P2 and E1 if that check fails. Both branches of
        /// the final check construct a LineSystem, so the result is never null.
        /// </summary>
        public LineSystem ComputeLineSystemData()
        {
            DoubleVector2D baseLineStart = new DoubleVector2D();
            DoubleVector2D baseLineDirection = new DoubleVector2D();

            double capitalHeight = 0;
            double pointSize = 0;

            LineSystem lineSys = null;
            if (_segment.Words.Count > 0)
            {
                // Sorting must come first, because the lists it fills are the only input for both
                // the height estimate and the regression.
                SortSymbolsByLineSystemType(out var baseliners, out var baseToMiddleLiners, out var capitalHeightSymbols);
                EstimateCapitalHeightAndPointSize(ref capitalHeight, ref pointSize, capitalHeightSymbols, baseToMiddleLiners);

                // The regression needs at least one baseliner, which adds two points. With none,
                // the line is placed at P0 + E2 and runs along E1, and only the Arabic adjustment
                // is tried.
                if (baseliners.Count > 0)
                {
                    EstimateBaseline(baseliners, ref baseLineStart, ref baseLineDirection, ref pointSize, ref capitalHeight);
                }
                else
                {
                    baseLineStart = _segment.Geometry.P0 + _segment.Geometry.E2;
                    baseLineDirection = _segment.Geometry.E1;
                    TryEstimateForArabic(ref baseLineStart, ref pointSize);
                }
            }
            else
            {
                // Without words there are no symbols to measure, so the whole estimate comes from
                // the segment's E2 length through the 1.3 and 0.78 ratios.
                SimpleBaselineEstimate(1.3, 0.78, ref baseLineStart, ref baseLineDirection, ref capitalHeight, ref pointSize);
            }

            // A rejected candidate is discarded entirely, sizes included, and both sizes are then
            // recomputed from the segment height.
            if (BaselineIsConsistentWithSegment(baseLineStart, baseLineDirection, pointSize, capitalHeight))
            {
                // Enforce a minimum point size
                if (pointSize < 1)
                    pointSize = 1;

                lineSys = new LineSystem(baseLineStart, baseLineDirection, pointSize, capitalHeight);
            }
            else
            {
                ReplacementPointSizeAndCapitalHeightFromSegmentGeo(ref capitalHeight, ref pointSize);
                lineSys = new LineSystem(_segment.Geometry.P2, _segment.Geometry.E1, pointSize, capitalHeight);
            }

            return lineSys;
        }
        
        /// <summary>
        /// Acts only when the segment's first valid character has a first code in the Arabic block.
        /// The height passed in is scaled to 62 percent, and the start moves by a fifth of the
        /// segment height in negative Y whatever the text direction. A null first character leaves
        /// both values untouched.
        /// </summary>
        private void TryEstimateForArabic(ref DoubleVector2D baseLineStart, ref double capitalHeight)
        {
            var firstValidCharacter = _segment.FindFirstValidCharacter();
            if (firstValidCharacter != null && UnicodeBlockTools.GetBlock(firstValidCharacter.Code(0)) == UnicodeBlock.Arabic)
            {
                capitalHeight *= 0.62;
                baseLineStart._y -= 0.2 * _segment.Geometry.GetHeight();
            }
        }

        /// <summary>
        /// Computes how many symbols have a slope of 0.
        /// </summary>
        /// <param name="horizontally">Only symbols which strech horizontally are counted.</param>
        /// <param name="allCount">Symbol count where the slope is calculated (all symbols in word).</param>
        /// <param name="slope0Count">Symbol count with slope 0.</param>
        /// <returns>Percentage of symbols with slope 0 in all symbols.</returns>
        private double Slope0Count(bool horizontally, out int allCount, out int slope0Count)
        {
            allCount = 0;
            slope0Count = 0;
            foreach (Word word in _segment.Words)
            {
                IntParallelogram lastGeo = null;
                foreach (CharacterProposal symbol in word.Symbols)
                {
                    allCount++;
                    var currentGeo = (symbol.Parent as Character).Geometry;
                    // The first symbol of each word has no predecessor, so it raises allCount but
                    // never counts as slope 0. Example: one word whose P2.Y values are 10, 10, 11,
                    // 11 gives allCount 4 and slope0Count 2.
                    if (lastGeo != null)
                    {
                        if (horizontally)
                        {
                            if (currentGeo.P2.Y == lastGeo.P2.Y)
                                slope0Count++;
                        }
                        else
                        {
                            if (currentGeo.P2.X == lastGeo.P2.X)
                                slope0Count++;
                        }
                    }
                    lastGeo = currentGeo;
                }
            }
            // The ratio uses the counts before doubling, and an empty segment makes it 0 divided
            // by 0, which is NaN in double arithmetic. Doubling changes only the out values: 2 of
            // 4 returns 0.5 with out values 8 and 4.
            double result = (double)slope0Count / allCount;
            allCount *= 2;
            slope0Count *= 2;
            return result;
        }


        /// <summary>
        /// Fits a line through two points per baseliner, its character's P2 and P2 + E1, and
        /// orients it along the text direction. baseLineStart is then anchored where the
        /// perpendicular through the segment's P0 meets that line. For vertical text the intercept
        /// and slope go into the X component, because the regression then gives x as a function of
        /// y.
        /// </summary>
        private void EstimateBaseline(List<CharacterProposal> baseliners, ref DoubleVector2D baseLineStart, ref DoubleVector2D baseLineDirection, 
                                      ref double capitalHeight, ref double pointSize)
        {
            var textLineDirection = _segment.Geometry.GetDirection();
            bool horizontalDir = textLineDirection == Compass.East || textLineDirection == Compass.West;             

            int allSymbols, slope0Symbols;

            // Only the doubled slope-0 count is passed on to the regression; the returned ratio
            // and allSymbols are not used here.
            Slope0Count(horizontalDir, out allSymbols, out slope0Symbols);

            List<IntVector2D> basePoints = new List<IntVector2D>();
            foreach (CharacterProposal baseliner in baseliners)
            {
                IntParallelogram baseGeo = (baseliner.Parent as Character).Geometry;
                basePoints.Add(baseGeo.P2);
                basePoints.Add(baseGeo.P2 + baseGeo.E1);
            }
            double yIntercept = 0;
            double slope = 0;
            IntVector2D.LinearRegression(slope0Symbols, basePoints, out yIntercept, out slope, horizontalDir);

            // There was a floating point issue. 
            // The regression ran into a minor error with a nearly horizontal line segment which has to be corrected.
            // The effect had been watched sometimes with Arabic because of the rare horizontal and rotational symbols with same slope as the baseline
            DoubleVector2D pointOnBaseline;
            DoubleVector2D baselineDirection;
            if (horizontalDir)
            {
                int xDist = basePoints.Count;
                if (xDist > 0)
                {
                    // CalculateDistance
                    long distance = basePoints[xDist - 1].X - basePoints[0].X;
                    // The spread uses the first and last points in list order, which follows word
                    // and symbol order, not the extreme X values.
                    if (distance < 0)
                        distance = -distance;
                    // If the fitted line rises or falls by less than one pixel across that spread,
                    // it is flattened to horizontal at the first point's Y. Example: slope 0.001
                    // over a spread of 500 gives 0.5, so the slope becomes 0; slope 0.004 gives 2
                    // and is kept.
                    if (slope != 0 && slope * distance < 1 && slope * distance > -1)
                    {
                        // The regression failed with yIntercept
                        slope = 0;
                        yIntercept = basePoints[0].Y;
                    }
                }

                pointOnBaseline = new DoubleVector2D(0, yIntercept);
                baselineDirection = new DoubleVector2D(1, slope);
                // West-running text reverses the direction so the baseline points the way the text
                // runs; South does the same for vertical text.
                if (textLineDirection == Compass.West)
                    baselineDirection = -baselineDirection;
            }
            else
            {
                pointOnBaseline = new DoubleVector2D(yIntercept, 0);
                baselineDirection = new DoubleVector2D(slope, 1);
                if (textLineDirection == Compass.South)
                    baselineDirection = -baselineDirection;
            }
            
            // This cannot divide by zero, since one component of the direction is ±1 and its norm
            // is therefore at least 1.
            baselineDirection = (1 / baselineDirection.Norm()) * baselineDirection;

            DoubleVector2D baseline_to_vertical_unit = baselineDirection.Perpendicular();

            double intersectionDistanceFromSegmentStart = 0.0;
            // If the perpendicular does not meet the fitted line, the start falls back to P0
            // offset along the perpendicular by the capital-height argument.
            if (DoubleVector2D.FindLineIntersectionPoint(_segment.Geometry.P0, baseline_to_vertical_unit, pointOnBaseline, baselineDirection,
                                                         out intersectionDistanceFromSegmentStart))
                baseLineStart = _segment.Geometry.P0 + intersectionDistanceFromSegmentStart * baseline_to_vertical_unit;
            else
                baseLineStart = _segment.Geometry.P0 + capitalHeight * baseline_to_vertical_unit;
            // The unit direction is rescaled to the length of the segment's E1.
            baseLineDirection = _segment.Geometry.E1.Norm() * baselineDirection;
        }

        /// <summary>
        /// Finds capital height and point size of a text line. Find characters ascending in the first character of a word and thus defining what 'capital height' is.
        /// </summary>
        /// <param name="pointSize">Size of characters in type point. For example for a lowercase character.</param>
        /// <param name="capitalHeight">Height of capital letters in pixels. For example for a uppercase character.</param>
        /// <param name="capitalHeightSymbols"> Symbols which top line equals capital height or digits in numbers movements.</param>
        /// <param name="baseToMiddleLiners"> Symbols which bottom line equals capital height. Used in case there are no capital height symbols found.</param>
        private void EstimateCapitalHeightAndPointSize(ref double pointSize, ref double capitalHeight,
                                                       List<CharacterProposal> capitalHeightSymbols, List<CharacterProposal> baseToMiddleLiners)
        {
            // Capital-height symbols take precedence, and the second list is read only when the
            // first is empty. A non-empty first list whose symbols all lack a parent Character or
            // geometry therefore goes straight to the segment-height fallback. Each symbol counts
            // by its character's E2 length, scaled by 1.1 for Thai and by 1.5 for base-to-middle
            // symbols.
            int symbolsCount = 0;
            double capitalHeightSum = 0;
            # region CapitalHeight
            if (capitalHeightSymbols.Count > 0)
            {
                foreach (CharacterProposal capitalHeightSymbol in capitalHeightSymbols)
                {
                    var firstCharacter = capitalHeightSymbol.Parent as Character;
                    if (firstCharacter != null)
                    {
                        var firstCharGeo = firstCharacter.Geometry;
                        if (firstCharGeo != null)
                        {
                            if (UnicodeBlockTools.GetBlock(capitalHeightSymbol.Code) == UnicodeBlock.Thai)
                            {
                                double fullHeightDiacriticsFactor = 1.1;
                                capitalHeightSum += fullHeightDiacriticsFactor * firstCharGeo.E2.Norm();
                            }
                            else
                                capitalHeightSum += firstCharGeo.E2.Norm();
                            symbolsCount++;
                        }
                    }
                }
            }
            #endregion
            else if (baseToMiddleLiners.Count > 0)
            {
                foreach (CharacterProposal baseToMiddleLiner in baseToMiddleLiners)
                {
                    var firstCharacter = baseToMiddleLiner.Parent as Character;
                    _ = baseToMiddleLiner.CodeSource;

                    if (firstCharacter != null)
                    {
                        var symbolGeo = firstCharacter.Geometry;
                        if (symbolGeo != null)
                        {
                            // arabic based factor should be 1.46, not 1.5, but it is ok
                            capitalHeightSum += symbolGeo.E2.Norm() * 1.5;
                            symbolsCount++;
                        }
                    }
                }
            }

            // Example: two capital symbols of height 20 and 22 give a capital height of 21 and a
            // point size of 21 / 0.78, about 26.9.
            if (symbolsCount > 0)
            {
                capitalHeight = capitalHeightSum / symbolsCount;
                pointSize = PointSizeFromCapitalHeight(pointSize, capitalHeight);
            }
            else
                ReplacementPointSizeAndCapitalHeightFromSegmentGeo(ref pointSize, ref capitalHeight);
        }

        /// <summary>
        /// The incoming pointSize is ignored; the result is the capital height divided by 0.78, the
        /// inverse of the 0.78 ratio used in the geometric fallbacks.
        /// </summary>
        private static double PointSizeFromCapitalHeight(double pointSize, double capitalHeight)
        {
            pointSize = capitalHeight / 0.78;
            return pointSize;
        }

        /// <summary>
        /// Derives both sizes from the segment's E2 length alone: with an E2 length of 30, the
        /// point size is 39 and the capital height 30.42.
        /// </summary>
        private void ReplacementPointSizeAndCapitalHeightFromSegmentGeo(ref double pointSize, ref double capitalHeight)
        {
            pointSize = 1.3 * _segment.Geometry.E2.Norm();
            capitalHeight = 0.78 * pointSize;
        }


        /// <summary>
        /// Fills three lists from the symbols that pass a confidence cut-off, and one symbol can
        /// land in several of them. All three stay empty when the segment has no symbols. Two
        /// passes are needed because the cut-off and the digit mode depend on totals over all
        /// symbols.
        /// </summary>
        private void SortSymbolsByLineSystemType(out List<CharacterProposal> baseliners, out List<CharacterProposal> baseToMiddleLiners, out List<CharacterProposal> capitalHeightSymbols)
        {
            baseliners = new List<CharacterProposal>();
            baseToMiddleLiners = new List<CharacterProposal>();
            capitalHeightSymbols = new List<CharacterProposal>();

            long totalSymbolCount = 0;
            long totalDigitCount = 0;
            long totalConfidence = 0;

            foreach (Word word in _segment.Words)
            {
                foreach (CharacterProposal symbol in word.Symbols)
                {
                    totalSymbolCount++;
                    if (symbol.IsDigit())
                        totalDigitCount++;
                    totalConfidence += symbol.GetTotalConfidence();
                }
            }

            if (totalSymbolCount == 0)
                return;

            // Qunatity: Grade base is 80%, max threshold is 200, missing 100% in quantity
            bool digitSearch = totalDigitCount >= (long)(0.6 * totalSymbolCount);
            // The cut-off is 80 percent of the mean confidence, truncated and capped at 200.
            // Example: 10 symbols with total confidence 1500 have mean 150, so the cut-off is 120;
            // a mean of 300 would give 240, capped to 200.
            int confidenceThreshold = System.Math.Min((int)(0.8 * totalConfidence / totalSymbolCount), QualityThreshold);

            foreach (Word word in _segment.Words)
            {
                foreach (CharacterProposal symbol in word.Symbols)
                {
                    // A symbol with a total confidence smaller than 50 is normally not reliable. Due to our own code this case does not occur because the characters are postprocessed.
                    if (symbol.GetTotalConfidence() >= confidenceThreshold)
                    {
                        if (FontMetricsHelper.IsBaseLiner(symbol.Code) || (symbol.IsDigit() && digitSearch))
                            baseliners.Add(symbol);

                        // property is not limited to n, Q, eta
                        if (FontMetricsHelper.IsBaseToXHeighter(symbol.Code))
                            baseToMiddleLiners.Add(symbol);

                        if (FontMetricsHelper.IsCapitalHeightSymbol(symbol.Code) || (symbol.IsDigit() && digitSearch))
                            capitalHeightSymbols.Add(symbol);
                    }
                }
            }
        }

        /// <summary>
        /// Places the start at P0 + capitalHeightPerCent × E2 and takes E1 as the direction.
        /// pointSize is spaceFactor times the E2 length, and capitalHeight is capitalHeightPerCent
        /// of that.
        /// </summary>
        private void SimpleBaselineEstimate(double spaceFactor, double capitalHeightPerCent, ref DoubleVector2D baseLineStart,
                                            ref DoubleVector2D baseLineDirection, ref double pointSize, ref double capitalHeight)
        {
            baseLineStart = _segment.Geometry.P0 + capitalHeightPerCent * _segment.Geometry.E2;
            baseLineDirection = _segment.Geometry.E1;
            pointSize = spaceFactor * _segment.Geometry.E2.Norm();
            capitalHeight = capitalHeightPerCent * pointSize;
        }

        /// <summary>
        /// Reports inconsistency only when the candidate segment, from the start to start +
        /// direction, meets the edge from P2 to P2 + E1 with either intersection parameter strictly
        /// between 0.1 and 0.9. A crossing near an end, or no intersection found, counts as
        /// consistent.
        /// </summary>
        private bool BaselineIsConsistentWithSegment(DoubleVector2D baseLineStart, DoubleVector2D baseLineDirection, double capHeight, double PointSize)
        {
            const double critLo = 0.1;
            const double critHi = 1 - critLo;

            bool result = true;
            double a = 0;
            double b = 0;

            if (DoubleVector2D.FindSegmentIntersectionPoint(baseLineStart, baseLineStart + baseLineDirection, _segment.Geometry.P2, _segment.Geometry.P2 + _segment.Geometry.E1, out a, out b))
            {
                if ((a > critLo && a < critHi) || (b > critLo && b < critHi))
                    result = false;
            }

            return result;
        }

        private DoubleVector2D CorrectSmallDistortions(DoubleVector2D inBaseline)
        {
            Compass textLineDirection = _segment.Geometry.GetDirection();
            double bn = inBaseline.Norm();

            DoubleVector2D outBaseline = inBaseline;
            // just to be on the save side
            DoubleVector2D segmentDirection = new IntVector2D(1, 0);
            switch (textLineDirection)
            {
                case Compass.South:
                    segmentDirection = new IntVector2D(0, -1);
                    break;
                case Compass.West:
                    segmentDirection = new IntVector2D(-1, 0);
                    break;
                case Compass.North:
                    segmentDirection = new IntVector2D(0, 1);
                    break;
            }

            double cos = (inBaseline * segmentDirection) / bn;
            if (cos != 1 && cos > 0.999848)  // 0.999924 is ~ 0.7°, 0.999848 is ~ 1.0°, 0.9994 is ~1.26°
                outBaseline = bn * segmentDirection;

            return outBaseline;
        }
    }
}
