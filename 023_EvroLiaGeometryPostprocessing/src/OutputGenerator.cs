using EvroLia.DocumentObjects;
using EvroLia.Geometry;
using System.Collections.Generic;

namespace EvroLia.GeometryPostprocessing
{
    /// <summary>
    /// Builds the output Characters for one word. Boxes of non-spacing letters and their neighbours
    /// are shifted so that marks line up with the letters they belong to.
    /// </summary>
    public class OutputGenerator
    {
        Word _word;

        public OutputGenerator(Word word)
        {
            this._word = word;
        }

        /// <summary>
        /// Returns a new list in which every entry is either cloned or newly built, so the word's
        /// own characters are not changed. An empty word yields an empty list.
        /// </summary>
        public List<Character> ComputeOutputCharGeometries()
        {
            List<Character> charGeos = new List<Character>();

            if (_word.Symbols.Count > 0)
            {
                int index = 0;
                // Here we store the move vector for subsequent letters in case of non spacing letters.
                IntVector2D subsequentMoveVector = new IntVector2D(0, 0);

                // Find first valid Geometry which might not be the first parent
                IntParallelogram geoStandingSymbol = _word.Symbols[0].ParentCharacter.Geometry;
                // geoStandingSymbol is the last spacing letter seen. alternativeStandingSymbol is
                // the next spacing letter after it.
                IntParallelogram alternativeStandingSymbol = geoStandingSymbol;
                double subsequentDistance = 0;

                foreach (CharacterProposal symbol in _word.Symbols)
                {
                    Character outputChar;
                    // for anything related to arabic text
                    if (this._word.WordType == WordType.SingleWordLatin || this._word.WordType == WordType.TextLine)
                        outputChar = symbol.GenerateCharacterWithAllAlternatives();
                    else
                        outputChar = symbol.GenerateCharacterWithCompatibleAlternatives();

                    bool isMoved = false;
                    if (symbol.IsNonSpacingLetter()) // Moving the Current to the line of the Predecessor.                       
                    {
                        isMoved = true;
                        IntVector2D symbolLeftMid = outputChar.Geometry.P0;

                        // Parallel line to Predecessor's with geoParentSym as support vector
                        subsequentDistance = symbolLeftMid.GetAbsoluteDistanceFromLine(geoStandingSymbol.P0, geoStandingSymbol.E2);
                        // The move runs along E1 of the standing letter. Its length is the
                        // distance of the mark's P0 from the line through the standing letter's P0
                        // along E2.
                        subsequentMoveVector = (IntVector2D)(subsequentDistance / geoStandingSymbol.E1.Norm() * geoStandingSymbol.E1); // E1 direction * vertical distance                         
                    }

                    else
                    {
                        // A spacing letter becomes the new reference and clears the carried move.
                        geoStandingSymbol = outputChar.Geometry;
                        subsequentMoveVector = new IntVector2D(0, 0);                                       // Set move vector to null
                        // For the case that only the second next symbol is moved
                        alternativeStandingSymbol = geoStandingSymbol;
                        // Looks ahead for the next spacing letter. If there is none, the
                        // alternative stays equal to the current geometry.
                        if (index + 1 < _word.Symbols.Count)
                        {
                            for (int i = index + 1; i < _word.Symbols.Count; i++)
                            {
                                if (!_word.Symbols[i].IsNonSpacingLetter())
                                {
                                    alternativeStandingSymbol = _word.Symbols[i].ParentCharacter.Geometry;
                                    break;
                                }
                            }
                        }
                    }

                    CharacterProposal nextSymbol = null, secondNextSymbol = null;
                    IntVector2D nextMoveVector = new IntVector2D(0, 0);

                    if (index + 1 < _word.Symbols.Count)
                    {
                        nextSymbol = _word.Symbols[index + 1];
                        // Reset so that a distance from an earlier symbol does not carry into the
                        // comparisons below.
                        subsequentDistance = 0;

                        // The current box is extended on its P1 side toward a following mark,
                        // measured from the mark's P1.
                        if (nextSymbol.IsNonSpacingLetter())
                        {
                            // If the next char is moved, then move the current one too such that it gets backed into its original pos.
                            // Comparing which Y value is the lowest might show off as a problem. Due to Arabic Coordinates System the distance is measured with the second point which
                            // appears bevore character 
                            IntVector2D symbolLeftMid = nextSymbol.ParentCharacter.Geometry.P1; // Die character Geometrie ist die Underline Geometrie die gemoved wird
                            subsequentDistance = symbolLeftMid.GetAbsoluteDistanceFromLine(symbol.ParentCharacter.Geometry.P1, symbol.ParentCharacter.Geometry.E2);
                            nextMoveVector = (IntVector2D)(subsequentDistance / symbol.ParentCharacter.Geometry.E1.Norm() * symbol.ParentCharacter.Geometry.E1);
                            isMoved = true;

                            // Check for the Geometry of the second next;
                            if (index + 2 < _word.Symbols.Count)
                            {
                                secondNextSymbol = _word.Symbols[index + 2];

                                // When two marks follow, the second mark's distance replaces the
                                // first.
                                if (secondNextSymbol.IsNonSpacingLetter())
                                {
                                    symbolLeftMid = secondNextSymbol.ParentCharacter.Geometry.P1; // Die character Geometrie ist die Underline Geometrie die gemoved wird
                                    subsequentDistance = symbolLeftMid.GetAbsoluteDistanceFromLine(symbol.ParentCharacter.Geometry.P1,
                                                                                                    symbol.ParentCharacter.Geometry.E2);
                                    nextMoveVector = (IntVector2D)(subsequentDistance / symbol.ParentCharacter.Geometry.E1.Norm() * symbol.ParentCharacter.Geometry.E1);
                                }
                            }

                        }

                        // If there are more then one symbols forward but only one has to be moved, one has to fall back to the geometry of the most north eastern symbol with posible alternatives.
                        if (alternativeStandingSymbol != geoStandingSymbol)
                        {
                            // The smaller of the two distances is kept, so the box is not
                            // stretched past the next spacing letter.
                            IntVector2D symbolLeftMid = alternativeStandingSymbol.P0; // Die character Geometrie ist die Underline Geometrie die gemoved wird
                            double distanceZwei = symbolLeftMid.GetAbsoluteDistanceFromLine(symbol.ParentCharacter.Geometry.P1, symbol.ParentCharacter.Geometry.E2);
                            if (subsequentDistance > distanceZwei)
                            {
                                nextMoveVector = (IntVector2D)(distanceZwei / symbol.ParentCharacter.Geometry.E1.Norm() * symbol.ParentCharacter.Geometry.E1);
                            }
                        }
                    }

                    // some chars with non spacing "tails" may be moved now:
                    if (isMoved)
                    {
                        // P0 and P2 are pulled back by the carried move, and P1 is pushed forward
                        // by the move toward the following marks. Proposals are cloned so that the
                        // new character owns its own children.
                        IntParallelogram geo = outputChar.Geometry;                        
                        // Ändere die Geometrie des out Characters auf die richtige Position
                        Character movedOutChar = new Character(geo.P0.X - subsequentMoveVector.X, geo.P0.Y - subsequentMoveVector.Y,
                                                               geo.P1.X + nextMoveVector.X, geo.P1.Y + nextMoveVector.Y,
                                                               geo.P2.X - subsequentMoveVector.X, geo.P2.Y - subsequentMoveVector.Y);
                        
                        foreach (var proposal in outputChar.Proposals)
                        {
                            var clone = (CharacterProposal)proposal.CloneData();
                            movedOutChar.AddChild(clone);
                        }
                        charGeos.Add(movedOutChar);
                    }
                    else // not moved at all
                    {
                        // Unmoved characters are cloned too, so the output never shares Character
                        // objects with the input.
                        var outputCharCopy = (Character)outputChar.CloneData();
                        charGeos.Add(outputCharCopy);
                    }

                    ++index;
                }
            }
            return charGeos;
        }        
    }
}
