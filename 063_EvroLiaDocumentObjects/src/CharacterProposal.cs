/*
 * Each CharacterProposal is one recognition alternative of a Character: a code, its source, a
 * confidence, font properties and a font source. The parent Character uses IsDuplicate, IsBetter
 * and GetTotalConfidence in its AddChild to filter alternatives and rank them. Classification
 * helpers answer questions about the code's Unicode category, with rejects treated as letters. The
 * Generate methods build a new, detached Character from the parent's alternatives, capping each
 * one against this proposal's confidence. GetCorrespondingPage walks up the parent chain to the
 * enclosing Page.
 */
using System;
using System.Collections.Generic;
using EvroLia.Serialization;
using System.Globalization;
using EvroLia.Geometry;
using EvroLia.Messaging;
using EvroLia.DocumentObjects.Generic;

namespace EvroLia.DocumentObjects
{
   [XmlSerializable("CharacterProposal")]
   public class CharacterProposal : PhysicalUnitWithParent<Character>, IDocumentObjectWithDataComparisonAndSource,
      ICharacterProposal, IDocumentObjectWithFont
   {
      protected char _code;
      protected Source _codeSource;
      protected CodeConfidence _codeConfidence = new CodeConfidence();
      protected List<IFontProperty> _fontProperties = new List<IFontProperty>();
      protected FontSource _fontSource;
      /// <summary>
      /// Any value other than -1 makes GetTotalConfidence report 255, which ranks the proposal at
      /// the top.
      /// </summary>
      public int DictMatch = -1;
      /// <summary>
      /// Shared by every instance. Together with zero confidence it marks a total reject in
      /// IsTotalReject, and Character.MakeToReject uses it as the code of its reject proposal.
      /// </summary>
      public static char RejectSymbol;

      public CharacterProposal()
      {
         
      }

      public CharacterProposal(char code) : this()
      {
         _code = code;
      }

      public CharacterProposal(char code, Source source) : this(code)
      {
         _codeSource = source;
      }

      public CharacterProposal(char code, Source source, CodeConfidence codeConfidence) : this(code, source)
      {
         _codeConfidence = codeConfidence;
      }

      public CharacterProposal(char code, Source source, CodeConfidence codeConfidence, IFontProperty fontProperty,
         FontSource fontSource) : this(code, source, codeConfidence)
      {
         // The single font property becomes the only entry of the list created at field
         // initialization.
         _fontProperties.Add(fontProperty);
         _fontSource = fontSource;
      }

      public CharacterProposal(char code, Source source, CodeConfidence codeConfidence,
         List<IFontProperty> fontProperties, FontSource fontSource) : this(code, source, codeConfidence)
      {
         // The caller's list is stored by reference, not copied.
         _fontProperties = fontProperties;
         _fontSource = fontSource;
      }

      #region properties and operators  

      [XmlAttribute]
      public virtual char Code
      {
         get { return _code; }
         protected set { _code = value; }
      }

      [XmlAttribute]
      public virtual Source CodeSource
      {
         get { return _codeSource; }
         protected set { _codeSource = value; }
      }

      [XmlAttribute]
      public virtual CodeConfidence CodeConfidence
      {
         get { return _codeConfidence; }
         protected set { _codeConfidence = value; }
      }

      [XmlElementList]
      public virtual List<IFontProperty> FontProperties
      {
         get { return _fontProperties; }
         set { _fontProperties = value; }
      }

      public Character ParentCharacter
      {
         get { return Parent as Character; }
      }

      #endregion

      public override string ToString()
      {
         return (String.Format("CharacterProposal,  code {0}, total confidence {1}, geo {2}", _code,
            _codeConfidence.GetTotalConfidence(), _parent.Geometry));
      }

      public override bool FinalResultEmpty()
      {
         return false;
      }

      public override IDocumentObject CloneData()
      {
         // The clone has no parent, and DictMatch is not copied, so it is back at -1. The font
         // property list is shared with the original.
         CharacterProposal cloned = new CharacterProposal();
         cloned._code = _code;
         cloned._codeSource = _codeSource;
         cloned._codeConfidence = _codeConfidence;
         cloned._fontProperties = _fontProperties;
         cloned.FontSource = _fontSource;

         return cloned;
      }

      public void AddSource(Source newSource)
      {
         // Passed by reference so that SourceHelper can update the field in place.
         SourceHelper.Add(ref _codeSource, newSource);
      }

      public bool HasEqualDataAs(IDocumentObjectWithDataComparisonAndSource other)
      {
         // other must be a non-null CharacterProposal. Only the code is compared; source and
         // confidence are ignored.
         CharacterProposal otherProposal = other as CharacterProposal;
         if (Code == otherProposal.Code)
            return true;
         else
            return false;
      }

      public List<IDocumentObjectWithFont> FontChildren
      {
         get { return new List<IDocumentObjectWithFont>(); }
      }

      public bool IsCompletelyFontProcessedFromPDF()
      {
         bool answer = false;

         // True for these four font sources and false for any other value.
         switch (FontSource)
         {
            case FontSource.Electronic:
               answer = true;
               break;
            case FontSource.OCRForUnknownElectronic:
               answer = true;
               break;
            case FontSource.Replacement:
               answer = true;
               break;
            case FontSource.Unknown:
               answer = true;
               break;
         }
         return answer;
      }

      public bool IsPartiallyFontProcessedFromPDF()
      {
         return IsCompletelyFontProcessedFromPDF();
      }

      public bool IsNotFontProcessedFromPDFAtAll()
      {
         return !(IsCompletelyFontProcessedFromPDF());
      }

      public bool HasValidFontInfo(out bool validFamily)
      {
         bool answer = false;
         validFamily = false;

         // Same rule as Character.HasValidFontInfo; here a space means the code is ' '.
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

      [XmlAttribute]
      public FontSource FontSource
      {
         get { return _fontSource; }
         set { _fontSource = value; }
      }

      public UnicodeCategory GetUnicodeCategory()
      {
         return CharUnicodeInfo.GetUnicodeCategory(_code);
      }

      public bool IsDigit()
      {
         return char.IsDigit(_code);
      }

      public bool IsLetter()
      {
         return char.IsLetter(_code);
      }

      public bool IsLetterOrDigit()
      {
         // Broader than char.IsLetterOrDigit: it also accepts other letters, non-spacing marks and
         // total rejects. As a result, IsSeparator is false for all of these.
         bool result = char.IsLetterOrDigit(_code);
         UnicodeCategory cat = char.GetUnicodeCategory(_code);
         if (cat == UnicodeCategory.OtherLetter)
            result = true;
         else if (cat == UnicodeCategory.NonSpacingMark)
            result = true;

         if (IsTotalReject())
            result = true;

         return result;
      }

      public bool IsLower()
      {
         return char.IsLower(_code);
      }

      public bool IsUpper()
      {
         return char.IsUpper(_code);
      }

      public bool IsOtherLetter()
      {
         bool result = false;
         if (char.GetUnicodeCategory(_code) == UnicodeCategory.OtherLetter)
            result = true;
         return result;
      }

      public bool IsNonSpacingLetter()
      {
         bool result = false;
         if (char.GetUnicodeCategory(_code) == UnicodeCategory.NonSpacingMark)
            result = true;
         return result;
      }

      public bool IsSeparator()
      {
         return !(IsLetterOrDigit());
      }

      public bool IsSpace()
      {
         return (Code == ' ');
      }

      public bool Closes(char partner)
      {
         bool result = false;
         // This proposal's code must be the opening bracket and partner the closing one. '(' with
         // ')' gives true; ')' with '(' gives false.
         switch (_code)
         {
            case '(':
               if (partner == ')')
                  result = true;
               break;
            case '[':
               if (partner == ']')
                  result = true;
               break;
            case '{':
               if (partner == '}')
                  result = true;
               break;
            default:
               result = false;
               break;
         }
         return result;
      }

      public static bool IsCategoryRival(UnicodeCategory category1, UnicodeCategory category2)
      {
         // Every pair rivals except an upper- or lowercase letter paired with a decimal digit, in
         // either order. For example, uppercase with digit gives false, uppercase with lowercase
         // gives true, and digit with other letter gives true.
         bool isRival = true;
         if ((category1 == UnicodeCategory.UppercaseLetter) || (category1 == UnicodeCategory.LowercaseLetter))
         {
            if (category2 == UnicodeCategory.DecimalDigitNumber)
            {
               isRival = false;
               return isRival;
            }
         }

         if (category1 == UnicodeCategory.DecimalDigitNumber)
         {
            if ((category2 == UnicodeCategory.UppercaseLetter) || (category2 == UnicodeCategory.LowercaseLetter))
            {
               isRival = false;
            }
         }
         return isRival;
      }

      public bool IsTotalReject()
      {
         bool isTotalReject = false;
         // Needs both the reject symbol and zero confidence. DictMatch plays no part because
         // CodeConfidence is read directly.
         if ((Code == RejectSymbol) && (CodeConfidence.GetTotalConfidence() == 0))
         {
            isTotalReject = true;
         }
         return isTotalReject;
      }

      #region interpreation

      public Character GenerateCharacterWithCompatibleAlternatives()
      {
         // Returns null when the parent is not a Character. The result has the parent's geometry
         // but is attached to no segment. Since any category rivals itself, this proposal is
         // always kept.
         Character newCharacter = Parent as Character;
         Character resultCharacter = null;
         if (newCharacter != null)
         {
            resultCharacter = new Character(newCharacter.Geometry);

            UnicodeCategory thisUnicodeCategory = this.GetUnicodeCategory();
            foreach (CharacterProposal cp in newCharacter.Children)
            {
               UnicodeCategory cpUnicodeCategory = cp.GetUnicodeCategory();
               if (IsCategoryRival(thisUnicodeCategory, cpUnicodeCategory))
               {
                  if (ReferenceEquals(cp, this))
                  {
                     // This proposal keeps its own confidence; every other kept alternative is
                     // capped against it via GetLowerConfidence. The copies are added through
                     // AddChild, so reordering and duplicate filtering apply.
                     CharacterProposal cloned = cp.CloneData() as CharacterProposal;
                     resultCharacter.AddChild(cloned);
                  }
                  else
                  {
                     CodeConfidence minConfidence = cp.CodeConfidence.GetLowerConfidence(this.CodeConfidence);
                     CharacterProposal cloned = new CharacterProposal(
                        cp.Code,
                        cp.CodeSource,
                        minConfidence,
                        cp.FontProperties,
                        cp.FontSource);

                     resultCharacter.AddChild(cloned);
                  }
               }
            }
         }
         return resultCharacter;
      }

      public Character GenerateCharacterWithAllAlternatives()
      {
         // Same as the compatible variant but without the category filter: every alternative is
         // copied.
         Character newCharacter = Parent as Character;
         Character resultCharacter = null;
         if (newCharacter != null)
         {
            resultCharacter = new Character(newCharacter.Geometry);
            foreach (CharacterProposal cp in newCharacter.Children)
            {
               if (ReferenceEquals(cp, this))
               {
                  CharacterProposal cloned = cp.CloneData() as CharacterProposal;
                  resultCharacter.AddChild(cloned);
               }
               else
               {
                  CodeConfidence minConfidence = cp.CodeConfidence.GetLowerConfidence(this.CodeConfidence);
                  CharacterProposal cloned = new CharacterProposal(
                     cp.Code,
                     cp.CodeSource,
                     minConfidence,
                     cp.FontProperties,
                     cp.FontSource);

                  resultCharacter.AddChild(cloned);
               }
            }
         }
         return resultCharacter;
      }

      public override int GetTotalConfidence()
      {
         // A dictionary match overrides the code confidence with the maximum value, 255.
         if (DictMatch == -1)
            return _codeConfidence.GetTotalConfidence();
         else
            return 255;
      }

      public int GetClassifierConfidence()
      {
         return _codeConfidence.ClassifierConfidence;
      }

      public bool IsDuplicate(CharacterProposal other)
      {
         // Duplicates need the same code and either an overlapping source bit or one side being
         // Source.Unknown. Character.AddChild drops a proposal that duplicates any existing one.
         bool duplicate = false;
         if (Code == other.Code)
         {
            if ((CodeSource & other.CodeSource) != 0)
            {
               duplicate = true;
            }
            else
            {
               if ((CodeSource == Source.Unknown) || (other.CodeSource == Source.Unknown))
               {
                  duplicate = true;
               }
            }
         }
         return duplicate;
      }

      public bool IsBetter(CharacterProposal other)
      {
         bool result = false;
         // Strictly higher total confidence wins. On a tie, only a proposal whose source is
         // exactly Source.PDF wins. Character.AddChild inserts before the first proposal this
         // beats.
         if (GetTotalConfidence() > other.GetTotalConfidence())
            result = true;
         else if (GetTotalConfidence() == other.GetTotalConfidence() && _codeSource == Source.PDF)
            result = true;
         return result;
      }

      public Page GetCorrespondingPage()
      {
         // Null if any link of Character, TextLineSegment, TextLine, TextBlock, Page is missing or
         // has another type.
         Page answer = null;
         Character parentCharacter = Parent as Character;

         if (parentCharacter != null)
         {
            TextLineSegment parentSegment = parentCharacter.Parent as TextLineSegment;

            if (parentSegment != null)
            {
               TextLine parentTextLine = parentSegment.Parent as TextLine;

               if (parentTextLine != null)
               {
                  TextBlock answerTextBlock = parentTextLine.Parent as TextBlock;

                  if (answerTextBlock != null)
                  {
                     answer = answerTextBlock.Parent as Page;
                  }
               }
            }
         }

         return answer;
      }
      #endregion
   }
}
