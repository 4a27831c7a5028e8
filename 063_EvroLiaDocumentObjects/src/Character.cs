/*
 * Each Character holds alternative recognition proposals. AddChild keeps them ordered best first,
 * drops duplicates and inserts each new proposal before the first one it beats. Several queries,
 * such as total confidence, font source, font processing state and reject state, read only index
 * 0, so they depend on that ordering to see the top alternative. The font source is stored on the
 * first proposal when there is one, and in the character's own field only while the list is empty.
 * MakeToReject replaces the whole list, and GetFinalConfidences scales every proposal by a factor
 * taken from the first.
 */
using System;
using System.Collections.Generic;
using EvroLia.Geometry;
using EvroLia.Serialization;
using EvroLia.Messaging;
using EvroLia.DocumentObjects.Generic;

namespace EvroLia.DocumentObjects
{
   [XmlSerializable("Character")]
   public class Character : PhysicalUnitWithParentAlternativeChildrenAndGeometry<TextLineSegment, CharacterProposal>, IDocumentObjectWithFont
   {
      /// <summary>
      /// Read and written by FontSource only while the character has no proposals.
      /// </summary>
      private FontSource _fontSource; //font, which is the document property, not that of the individual character
      private List<IFontProperty> _fontProperties = new List<IFontProperty>();

      public Character()
      {
      }

      public Character(IntParallelogram geometry)
      {
         Geometry = geometry;
      }

      public Character(IntParallelogram geometry, TextLineSegment parentSegment)
      {
         Geometry = geometry;
         parentSegment.AddChild(this);
      }

      public Character(int p0_x, int p0_y, int p1_x, int p1_y, int p2_x, int p2_y)
      {
         // Writes the backing field directly, where the other geometry constructors go through the
         // Geometry property.
         _geometry = new IntParallelogram(p0_x, p0_y, p1_x, p1_y, p2_x, p2_y);
      }

      public override IDocumentObject CloneData()
      {
         // Each proposal is cloned and re-added through AddChild, so ordering and duplicate
         // filtering apply again; font properties and the character-level font source are not
         // copied.
         Character cloned = new Character();
         foreach (CharacterProposal child in _children)
         {
            CharacterProposal clonedChild = (CharacterProposal)child.CloneData();
            cloned.AddChild(clonedChild);
         }
         cloned._geometry = _geometry;

         return cloned;
      }

      public List<CharacterProposal> Proposals
      {
         // Returns the live child list, so changes made through it change this character directly.
         get { return _children; }
      }

      [XmlElementList]
      public virtual List<IFontProperty> FontProperties
      {
         get { return _fontProperties; }
         set { _fontProperties = value; }
      }

      public char Code(int i)
      {
         // Index 0 is the best proposal; an index outside the list throws from List.
         return Proposals[i].Code;
      }

      public int Confidence(int i)
      {
         return Proposals[i].GetTotalConfidence();
      }

      public int GetClassifierConfidence(int i)
      {
         return Proposals[i].GetClassifierConfidence();
      }

      public override string ToString()
      {
         return String.Format("Character,  {0} proposals", GetNumberOfChildren());
      }

      public List<IDocumentObjectWithFont> FontChildren
      {
         get { return new List<IDocumentObjectWithFont>(); }
      }

      public bool IsCompletelyFontProcessedFromPDF()
      {
         // Apart from the empty case, only the first proposal decides.
         bool answer = false;
         if (Proposals.Count == 0)
            answer = true; //to avoid change font when fill empty character
         else if (Proposals[0].IsCompletelyFontProcessedFromPDF())
            answer = true;
         return answer;
      }

      public bool IsPartiallyFontProcessedFromPDF()
      {
         // Partial and complete processing use the same test here.
         return IsCompletelyFontProcessedFromPDF();
      }

      public bool IsNotFontProcessedFromPDFAtAll()
      {
         return !(IsCompletelyFontProcessedFromPDF());
      }

      public bool HasValidFontInfo(out bool validFamily)
      {
         // True for a non-space character with at least one font property. Because IsSpace is
         // false when there are no proposals, an empty character with font properties also returns
         // true. validFamily looks only at the first property's family.
         bool answer = false;
         validFamily = false;

         if (!IsSpace())
            if (FontProperties != null)
               if (FontProperties.Count > 0)
               {
                  answer = true;
                  FontFamily family = FontProperties[0].FontFamily;
                  if (FontFamilyHelper.IsMachineFontKnownByName(family) || family == FontFamily.Handwriting ||
                      family == FontFamily.HandCursive)
                     validFamily = true;
               }

         return answer;
      }

      public FontSource FontSource
      {
         get
         {
            // Keeps the font source on the best proposal, so after a reorder or a new best
            // proposal a different value may be reported.
            if (Proposals.Count > 0)
               return Proposals[0].FontSource;
            else return _fontSource;
         }
         set
         {
            if (Proposals.Count > 0)
               Proposals[0].FontSource = value;
            else
               _fontSource = value;
         }
      }

      public bool IsSpace()
      {
         // True only when there is at least one proposal and every proposal is a space; an empty
         // character is not a space.
         bool answer = true;

         if (Proposals.Count == 0)
            answer = false;
         else
         {
            foreach (CharacterProposal charProp in Proposals)
            {
               if (!charProp.IsSpace())
               {
                  answer = false;
                  break;
               }
            }
         }
         return answer;
      }

      public bool IsTotalReject()
      {
         // An empty character counts as rejected, and so does one whose single proposal is a total
         // reject. With two or more proposals the result is always false, even if the first one is
         // a reject.
         bool isRejected = false;
         int proposalCount = Proposals.Count;

         //first alternative = rejected
         if (proposalCount == 1)
         {
            if (Proposals[0] != null)
            {
               if (Proposals[0].IsTotalReject())
               {
                  isRejected = true;
               }
            }
         }
         else if (proposalCount == 0)
            isRejected = true;

         return isRejected;
      }

      public override void AddChild(IDocumentObject newChild)
      {
         // The child is detached from its previous parent before the CharacterProposal type check
         // is made.
         if (!(newChild is IDocumentObjectWithParent))
            throw new Hint(HintType.NotParentChildCompatible);
         if (((IDocumentObjectWithParent) newChild).Parent != null)
            ((IDocumentObjectWithParent) newChild).Parent.RemoveChild(newChild);
         if (!(newChild is CharacterProposal))
            throw new Hint(HintType.NotParentChildCompatible);
         CharacterProposal newCharProposal = (CharacterProposal) newChild;

         bool inserted = false;
         int number = GetNumberOfChildren();

         //Check Duplicates
         bool hasDuplicate = false;
         for (int i = 0; i < number; i++)
         {
            if (newCharProposal.IsDuplicate(_children[i]))
               hasDuplicate = true;
         }
         if (!hasDuplicate)
         {
            // Inserts before the first existing proposal the new one beats. For example, with
            // confidences 200, 150 and 100, a new non-PDF proposal of 150 goes to index 2, while a
            // PDF one of 150 goes to index 1.
            for (int i = 0; i < number; i++)
            {
               if (newCharProposal.IsBetter(_children[i]))
               {
                  _children.Insert(i, newCharProposal);
                  inserted = true;
                  break;
               }
            }

            if (!inserted)
               _children.Add(newCharProposal);

            newCharProposal.Parent = this;
         }
      }

      public override void InsertChild(int position, IDocumentObject newChild)
      {
         // Always throws, so a proposal's position can only be set by AddChild's ordering.
         throw new Hint(HintType.NotParentChildCompatible);
      }

      public override int GetTotalConfidence()
      {
         // 0 when empty; otherwise the best proposal's total, which can be 255 on a dictionary
         // match.
         if (_children.Count == 0)
            return 0;
         else
            return Confidence(0);
      }

      public int GetPositionOfCode(char code)
      {
         // Because the list is ordered, the index found is the code's rank among the alternatives,
         // or -1 when the code is absent.
         int position = -1;
         int count = GetNumberOfChildren();
         for (int i = 0; i < count; i++)
         {
            if (code == _children[i].Code)
            {
               position = i;
               break;
            }
         }
         return position;
      }

      public int GetIndexInTextLineSegment()
      {
         // Linear search by reference; -1 when the parent is not a TextLineSegment or does not
         // contain this character.
         int index = -1;
         TextLineSegment parentSegment = Parent as TextLineSegment;
         if (parentSegment != null)
         {
            int numberOfChildren = parentSegment.GetNumberOfChildren();
            for (int i = 0; i < numberOfChildren; i++)
            {
               if (ReferenceEquals(parentSegment.GetChild(i) as Character, this))
               {
                  index = i;
                  break;
               }
            }
         }
         return index;
      }

      public CharacterProposal GetBestProposalOfSource(Source codeSource)
      {
         // Sources are compared with exact equality, not the bitwise overlap used by IsDuplicate.
         // Because the list is ordered, the first match is the best-ranked proposal of that
         // source. Null if there is none.
         CharacterProposal bestProposalOfSource = null;
         foreach (CharacterProposal cp in Proposals)
         {
            if (cp.CodeSource == codeSource)
            {
               bestProposalOfSource = cp;
               break;
            }
         }
         return bestProposalOfSource;
      }

      public int GetNumberOfProposalsOfSource(Source codeSource)
      {
         // Uses the same exact source equality as GetBestProposalOfSource.
         int numberOfProposalsOfSource = 0;
         foreach (CharacterProposal cp in Proposals)
         {
            if (cp.CodeSource == codeSource)
            {
               numberOfProposalsOfSource++;
            }
         }
         return numberOfProposalsOfSource;
      }

      /// <summary>
      /// Character is rejected
      /// Removes all proposals and adds a single reject proposal with 0 confidence
      /// </summary>
      public void MakeToReject()
      {
         FontFamily fontFamily = FontFamily.Unknown;
         FontStyle fontStyle = FontStyle.Unknown;
         Int32 fontSize = -1;

         // Keeps the style and size of the best proposal's first font property. The family is
         // reduced to an unknown machine-print or handwriting category, or left Unknown otherwise.
         // The cast requires that property to be a FontProperty.
         if ((Proposals.Count > 0) && (Proposals[0].FontProperties.Count > 0))
         {
            FontProperty thisFont = (FontProperty)Proposals[0].FontProperties[0];
            fontStyle = thisFont.FontStyle;
            fontSize = thisFont.FontSize;
            if (FontFamilyHelper.IsMachine(thisFont.FontFamily))
               fontFamily = FontFamily.UnknownMachineprint;
            else if (FontFamilyHelper.IsHandwriting(thisFont.FontFamily))
               fontFamily = FontFamily.UnknownHandwriting;
         }

         // Removes from the end on each pass, so the remaining indices never shift.
         while (Proposals.Count > 0)
            RemoveChild(Proposals.Count - 1);

         CharacterProposal rejectProposal =
            new CharacterProposal(CharacterProposal.RejectSymbol, Source.ReplacementAlgorithm, new CodeConfidence(0), new FontProperty(fontFamily, fontStyle, fontSize), FontSource.Replacement);
         AddChild(rejectProposal);
      }

      private double GetFinalConfidenceFactor(int confidenceProposal0)
      {
         // 255 divided by the best confidence, capped at 1.25. For example, 240 gives 1.0625 and
         // 200 gives 1.275, which is capped to 1.25. A confidence of 0 gives positive infinity in
         // double arithmetic, which is also capped to 1.25.
         double factor = 255/((double) confidenceProposal0);
         return (factor < 1.25) ? factor : 1.25;
      }

      public void GetFinalConfidences(List<short> confList)
      {
         // Appends to the caller's list and adds nothing for an empty character. The factor comes
         // from the first proposal and is applied to all of them. It uses CodeConfidence directly,
         // so DictMatch is ignored. For example, 240 and 120 give 255 and 127, since 127.5 is
         // truncated by the cast.
         double factor = 1.0;
         bool first = true;

         foreach (CharacterProposal cp in Proposals)
         {
            int confidence = cp.CodeConfidence.GetTotalConfidence();
            if (first)
            {
               factor = GetFinalConfidenceFactor(confidence);
               first = false;
            }
            short finalConf = ((short) (factor*confidence));
            confList.Add(finalConf);
         }
      }
   }
}
