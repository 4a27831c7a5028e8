/*
 * Cleans up the character proposals of a document at the end of processing. Space alternatives are
 * dropped and a single machine proposal removes other proposals with the same code. When several
 * machine proposals compete, all of them are removed. The document-level MergeFinally checks once
 * whether any character lies in the Hebrew or Arabic Unicode block and passes that flag to the
 * per-character merge, where it decides whether a mirrored bracket pair swaps order. The
 * per-character overload can also be called alone, with the flag defaulting to false.
 */
using System.Collections.Generic;
using EvroLia.CharacterSetTools;
using EvroLia.DocumentObjects;
using EvroLia.DocumentObjects.Generic;

namespace EvroLia.LogicalLayout
{
    public class FinalPDFProposalMerger
    {
        /// <summary>
        /// Null when the constructor is called without a map.
        /// </summary>
        Dictionary<FontFamily, FontPlusSource> _indexedFontToKnownFont;
        public FinalPDFProposalMerger(Dictionary<FontFamily, FontPlusSource> indexedFontToKnownFont = null)
            : base()
        {
            _indexedFontToKnownFont = indexedFontToKnownFont;
        }


        /// <summary>
        /// The RTL check runs once over the whole document before any character changes, so every
        /// character is merged with the same flag.
        /// </summary>
        public void MergeFinally(ref Document doc)
        {
            bool hasRTLDirection = HasRightToLeftDirection(doc);
            foreach (Page page in doc.Pages)
            {
                foreach (IBlock block in page.Blocks)
                {
                    TextBlock textBlock = block as TextBlock;
                    if (textBlock != null)
                        foreach (TextLine line in textBlock.TextLines)
                        {
                            foreach (TextLineSegment segment in line.TextLineSegments)
                            {
                                // The count is taken once; the loop only changes proposals inside
                                // each character, not the segment's character list.
                                int charCount = segment.Characters.Count;
                                for (int j = 0; j < charCount; j++)
                                {
                                    Character inputChar = segment.Characters[j];
                                    MergeFinally(ref inputChar, hasRTLDirection);
                                }
                            }
                        }
                }
            }
        }

        /// <summary>
        /// Runs the space cleanup first, then branches on how many machine-box proposals remain;
        /// with no machine proposal only the space cleanup applies.
        /// </summary>
        public void MergeFinally(ref Character inputChar, bool hasRTLDirection=false)
        {
            RemoveSpaceAlternative(ref inputChar);

            int machineProposalCount = inputChar.GetNumberOfProposalsOfSource(Source.Machinebox);
            if (machineProposalCount == 1)
            {
                CharacterProposal machineProp = inputChar.GetBestProposalOfSource(Source.Machinebox);
                // Keeps the machine proposal and removes every other proposal with the same code;
                // j is decremented because removal shifts the next proposal into the current
                // index.
                for (int j = 0; j < inputChar.Proposals.Count; j++)
                {
                    if (inputChar.Proposals[j] != machineProp && inputChar.Proposals[j].Code == machineProp.Code)
                    {
                        inputChar.RemoveChild(j);
                        j--;
                    }
                }
                // The swap is only considered when exactly two proposals are left and the machine
                // one is first.
                if (hasRTLDirection && (inputChar.Proposals.Count == 2))
                {
                    CharacterProposal visualCaseProp = inputChar.Proposals[0];
                    CharacterProposal logicalCaseProp = inputChar.Proposals[1];
                    if ((visualCaseProp == machineProp) && ((visualCaseProp.Code == ')' && logicalCaseProp.Code == '(') || (visualCaseProp.Code == '(' && logicalCaseProp.Code == ')') || (visualCaseProp.Code == ']' && logicalCaseProp.Code == '[' || (visualCaseProp.Code == '[' && logicalCaseProp.Code == ']'))))
                    {
                        // Example: machine proposal '(' first and ')' second become ')' then '(',
                        // so the other proposal of the mirrored pair becomes the first one.
                        inputChar.Proposals.Reverse();
                    }
                }
            }
            else if (machineProposalCount > 1)// more than one machine proposal
            {
                // With more than one machine proposal all of them are removed, keeping only
                // proposals from other sources.
                for (int j = 0; j < inputChar.Proposals.Count; j++)
                {
                    if ((int)inputChar.Proposals[j].CodeSource == (int)Source.Machinebox)
                    {
                        inputChar.RemoveChild(j);//remove all machine proposal
                        j--;
                    }
                }
                // If nothing is left, the character is marked as rejected rather than left without
                // proposals.
                if (inputChar.GetNumberOfChildren() == 0)
                {
                    inputChar.MakeToReject();
                }
            }
        }

        /// <summary>
        /// Removes every space proposal after the first one from a non-space character; the first
        /// proposal is kept even if it is a space.
        /// </summary>
        private void RemoveSpaceAlternative(ref Character inputChar)
        {
            if (inputChar.Proposals.Count > 1 && inputChar.IsSpace() == false)//remove space machine Alternative
            {
                int currentProposalIndex = 1;
                while (currentProposalIndex < inputChar.Proposals.Count)
                {
                    if (inputChar.Proposals[currentProposalIndex].IsSpace() == true)
                    {
                        inputChar.RemoveChild(currentProposalIndex);
                        // No increment after removal, since the next proposal has moved into the
                        // current index.
                        continue;
                    }
                    currentProposalIndex++;
                }
            }
        }

        /// <summary>
        /// Returns true at the first character whose first code lies in the Hebrew or Arabic block;
        /// otherwise the whole document is scanned and false is returned.
        /// </summary>
        public bool HasRightToLeftDirection(Document doc)
        {
            foreach (Page page in doc.Pages)
            {
                foreach (IBlock block in page.Blocks)
                {
                    TextBlock textBlock = block as TextBlock;
                    if (textBlock != null)
                        foreach (TextLine line in textBlock.TextLines)
                        {
                            foreach (TextLineSegment segment in line.TextLineSegments)
                            {
                                foreach (Character inputChar in segment.Characters)
                                {
                                    UnicodeBlock unicodeBlockOfCharacter = UnicodeBlockTools.GetBlock(inputChar.Code(0));
                                    if (unicodeBlockOfCharacter == UnicodeBlock.Hebrew || unicodeBlockOfCharacter == UnicodeBlock.Arabic)
                                    {
                                        return true;
                                    }
                                }
                            }
                        }
                }
            }
            return false;
        }
    }
}
