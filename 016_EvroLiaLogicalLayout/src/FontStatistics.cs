using EvroLia.DocumentObjects;
using System.Collections.Generic;
using System.IO;

namespace EvroLia.LogicalLayout
{
   /// <summary>
   /// Class to collect font statistics of some collection of font properties.
   /// </summary>
   public class FontStatistics
   {
      /// <summary>
      /// Code of the unknown (not set) font family/style.
      /// </summary>
      private const uint UnknownFontFamilyStyle = 131071u;

      /// <summary>
      /// Counts property lists added, one per AddFontPropertyList call, not single properties.
      /// </summary>
      protected ulong _numberOfContributingLowerLevelObjects;
      protected ulong _numberOfContributingFontProperties;
      /// <summary>
      /// Sum of positional weights; differs from the property count because early alternatives
      /// weigh more.
      /// </summary>
      protected ulong _totalWeight;
      
      protected Dictionary<uint, ulong> _fontFamilyStyleStatistics = 
         new Dictionary<uint, ulong>();
      protected Dictionary<int, ulong> _fontSizeStatistics = 
         new Dictionary<int, ulong>();
      /// <summary>
      /// Each indexed machine family/style is listed once, on its first insertion into the
      /// family/style table.
      /// </summary>
      protected List<uint> _indexedMachineFonts = new List<uint>();

      /// <summary>
      /// Default constructor
      /// </summary>
      public FontStatistics()
      {
      }

      /// <summary>
      /// Count of lower level objects the statistics was gathered from. Lower level 
      /// objects correspond to font properties lists.
      /// </summary>
      public ulong NumberOfContributingLowerLevelObjects
      {
         get { return _numberOfContributingLowerLevelObjects; }
      }

      /// <summary>
      /// Count of font properties that contributed to statistics.
      /// </summary>
      public ulong NumberOfContributingFontProperties
      {
         get { return _numberOfContributingFontProperties; }
      }

      /// <summary>
      /// Sum of all contributing weights. Initially, the top most font alternative has 
      /// greater weight than the second alternative, and so on, but every other font
      /// property in the font property list has weight 1. This choice may be changed later.
      /// </summary>
      public ulong TotalWeight
      {
         get { return _totalWeight; }
      }

      /// <summary>
      /// Clears all statistics.
      /// </summary>
      public void Clear()
      {
         _fontFamilyStyleStatistics.Clear();
         _fontSizeStatistics.Clear();
         _indexedMachineFonts.Clear();
         _numberOfContributingLowerLevelObjects = 0;
         _numberOfContributingFontProperties = 0;
         _totalWeight = 0;
      }

      /// <summary>
      /// Adds one font family/style to the table.
      /// </summary>
      /// <param name="fontFamilyStyle">Font family/style code to be counted in</param>
      /// <param name="weight">Weight of font</param>
      public void AddFontFamilyStyle(uint fontFamilyStyle, ulong weight)
      {
         // A key is new only once, so the indexed font check below happens once per family/style.
         if (!_fontFamilyStyleStatistics.ContainsKey(fontFamilyStyle))
         {
            _fontFamilyStyleStatistics.Add(fontFamilyStyle, weight);
            if (FontFamilyStyleHelper.IsIndexedMachineFont(fontFamilyStyle))
            {
               if (!_indexedMachineFonts.Contains(fontFamilyStyle))
               {
                  //Remember indexed fonts separately
                  _indexedMachineFonts.Add(fontFamilyStyle);
               }
            }
         }
         else
         {
            _fontFamilyStyleStatistics[fontFamilyStyle] += weight;
         }
      }

      /// <summary>
      /// Adds one font size to the table.
      /// </summary>
      /// <param name="fontSize">Font size code to be counted in</param>
      /// <param name="weight">Weight of font</param>
      public void AddFontSize(int fontSize, ulong weight)
      {
         if (!_fontSizeStatistics.ContainsKey(fontSize))
         {
            _fontSizeStatistics.Add(fontSize, weight);
         }
         else
         {
            _fontSizeStatistics[fontSize] += weight;
         }
      }

      /// <summary>
      /// Adds a whole list of fonts to the table of collected statistics.
      /// </summary>
      /// <param name="fontProperties">List of font properties to collect statistics from
      /// </param>
      public void AddFontPropertyList(List<IFontProperty> fontProperties)
      {
         _numberOfContributingLowerLevelObjects++;

         int count = fontProperties.Count;
         for (int i = 0; i < count; i++)
         {
            // Weight falls by one per position from the number of FontFamily names, e.g. with 10
            // names: 10, 9, 8. Family/style votes are weighted, sizes always count 1.
            ulong weight = AlternativeWeight(i, 
               System.Enum.GetNames(typeof(FontFamily)).Length);

            AddFontFamilyStyle(fontProperties[i].FontFamilyStyle, weight);
            AddFontSize(fontProperties[i].FontSize, 1);
            _totalWeight += weight;
            _numberOfContributingFontProperties++;
         }
      }
      
      /// <summary>
      /// Determines the recurrence of one font family style
      /// </summary>
      /// <param name="fontFamilyStyle">Font family/style to count</param>
      /// <returns>ulong recurrence count</returns>
      public ulong GetFontFamilyStyleCount(uint fontFamilyStyle)
      {
         ulong count = 0;

         if (_fontFamilyStyleStatistics.ContainsKey(fontFamilyStyle))
         {
            count = _fontFamilyStyleStatistics[fontFamilyStyle];
         }
         return count;
      }

      /// <summary>
      /// Determines the recurrence of one font size
      /// </summary>
      /// <param name="fontSize">Font size to count</param>
      /// <returns>ulong recurrence count</returns>
      public ulong GetFontSizeCount(int fontSize)
      {
         ulong count = 0;

         if (_fontSizeStatistics.ContainsKey(fontSize))
         {
            count = _fontSizeStatistics[fontSize];
         }
         return count;
      }

      /// <summary>
      /// Determines number of all specific handwriting families/styles in table
      /// </summary>
      /// <returns>ulong number of all specific handwriting families/styles in table
      /// </returns>
      public ulong GetHandwritingCount()
      {
         ulong count = 0;
         foreach (uint fontFamilyStyle in _fontFamilyStyleStatistics.Keys)
         {
            if (FontFamilyStyleHelper.IsHandwriting(fontFamilyStyle))
            {
               count++;
            }
         }
         return count;
      }

      /// <summary>
      /// Determines number of all specific machine print families/styles in table
      /// </summary>
      /// <returns>ulong number of all specific machine print families/styles in table
      /// </returns>
      public ulong GetMachineprintCount()
      {
         ulong count = 0;
         foreach (uint fontFamilyStyle in _fontFamilyStyleStatistics.Keys)
         {
            if (FontFamilyStyleHelper.IsMachine(fontFamilyStyle))
            {
               count++;
            }
         }
         return count;
      }

      /// <summary>
      /// Determines number of unspecific font families/styles in table
      /// </summary>
      /// <returns>ulong number of unspecific families/styles in table</returns>
      public ulong GetUnspecificFontFamilyStyleCount()
      {
         ulong count = 0;
         foreach (uint fontFamilyStyle in _fontFamilyStyleStatistics.Keys)
         {
            if (FontFamilyStyleHelper.IsCompletelyUnspecific(fontFamilyStyle) ||
                FontFamilyStyleHelper.IsUnknownMachineprint(fontFamilyStyle) ||
                FontFamilyStyleHelper.IsUnknownHandwriting(fontFamilyStyle)
               )
            {
               count++;
            }
         }
         return count;
      }

      /// <summary>
      /// Determines number of EvroLia's fontSize == -1 (=unset) entries in table
      /// </summary>
      /// <returns>ulong number of EvroLia's fontSize == -1 (=unset) entries in table
      /// </returns>
      public ulong GetUnsetFontSizeCount()
      {
         ulong count = 0;
         foreach (int fontSize in _fontSizeStatistics.Keys)
         {
            if (fontSize == -1)
            {
               count++;
            }
         }
         return count;
      }

      /// <summary>
      /// Determines most frequently appearing font among actual font families.
      /// </summary>
      /// <param name="mostFrequent">The most frequent specific font family</param>
      /// <returns>ulong count of most frequent specific font. May be 0 if no specific
      /// family appears in statistics at all.</returns>
      public ulong GetMostFrequentSpecificFontFamilyStyle(ref uint mostFrequent)
      {
         // Kept as the result when no specific family/style has a vote above zero.
         mostFrequent = UnknownFontFamilyStyle;

         ulong maxRecurrence = 0;
         foreach (KeyValuePair<uint, ulong> entry in _fontFamilyStyleStatistics)
         {
            //At least now ignore differences between unspecific fonts
            //but continue familyStyle separately
            if (!FontFamilyStyleHelper.IsCompletelyUnspecific(entry.Key) &&
                !FontFamilyStyleHelper.IsUnknownMachineprint(entry.Key) &&
                !FontFamilyStyleHelper.IsUnknownHandwriting(entry.Key) &&
                (entry.Value > maxRecurrence))
            {
               mostFrequent = entry.Key;
               maxRecurrence = entry.Value;
            }
         }
         return maxRecurrence;
      }

      /// <summary>
      /// Gets all specific font families/styles stored in the statistics in descending 
      /// order of recurrences.
      /// </summary>
      /// <returns>List of sorted KeyValuePair(FontFamily, Recurrences) elements
      /// </returns>
      public List<KeyValuePair<uint, ulong>> 
         GetFrequencySortedSpecificFontFamilyStyleList()
      {
         //This is in any case partially heuristic: As many handwriting document lines 
         //that miss a font style differ (also character set-wise) from line to line
         //it will be difficult to find out the correct handwriting font family style.
         List<KeyValuePair<uint, ulong>> sortedFontList =
            new List<KeyValuePair<uint, ulong>>();
         List<KeyValuePair<uint, ulong>> lessSortedFontList =
            new List<KeyValuePair<uint, ulong>>();
         //At least prefer font families/styles to unset font families and styles
         //If present, unknown handwriting or unknown machineprint are regarded as equal to specific family/style
         foreach (KeyValuePair<uint, ulong> entry in _fontFamilyStyleStatistics)
         {
            //Prefer both family and style known concerning votes
            if (!FontFamilyStyleHelper.IsPartiallyUnspecific(entry.Key) && 
               !FontFamilyStyleHelper.IsUnknownMachineprint(entry.Key) &&
               !FontFamilyStyleHelper.IsUnknownHandwriting(entry.Key)
            )
            {
               SortIntoList(ref sortedFontList, entry);
            }
            else
            {
               if (!FontFamilyStyleHelper.IsCompletelyUnspecific(entry.Key))
               {
                  SortIntoList(ref lessSortedFontList, entry);
               }
            }
         }
         // The fallback list is used only when no fully known entry exists.
         if (sortedFontList.Count == 0)
         {
            if (lessSortedFontList.Count != 0)
            {
               //No family and style known -- or unknown handwrite/machineprint votes present
               sortedFontList = lessSortedFontList;
            }
            else
            {
               // Count 0 marks that nothing usable was voted for.
               KeyValuePair<uint, ulong> notSet 
                  = new KeyValuePair<uint, ulong>
                  (
                  UnknownFontFamilyStyle,
                  0
                  );
               sortedFontList.Add(notSet);
            }
         }
         return sortedFontList;
      }

      private void SortIntoList(
         ref List<KeyValuePair<uint, ulong>> sortedFontList,
         KeyValuePair<uint, ulong> entry
         )
      {
         //Sort entries into sortedFontList
         int count = sortedFontList.Count;
         bool inserted = false;
         // Strict comparison puts equal counts after existing ones, so ties keep insertion order.
         for (int i = 0; i < count; i++)
         {
            //Preferred families will be found at index 0
            if (entry.Value > sortedFontList[i].Value)
            {
               sortedFontList.Insert(i, entry);
               inserted = true;
               break;
            }
         }
         if (!inserted)
         {
            sortedFontList.Add(entry);
         }
      }

      /// <summary>
      /// Gets a list of the "most representative" font family styles. While the most 
      /// frequent font family/style may be unique (so that other font family styles 
      /// are dropped), there may be more than one frequent font family style. Thus,
      /// we return a list of the most frequent and further "sufficiently 
      /// frequent alternatives", which then may be tested in further heuristics.
      /// </summary>
      /// <param name="unknownThreshold">Thresold below we do not trust in the font
      /// vote anymore and declare the block unknown</param>
      /// <param name="relativeToBestThreshold">Threshold contributing the 
      /// expected number of repetition of most frequent font family/style.
      /// If a font família/style is repeated more than relativeToBestThreshold 
      /// than the most frequent one, it is regarded as important (=not ignored</param>
      /// <returns>List of common KeyValuePair(FontFamily, Repetitions)
      /// </returns>
      public List<KeyValuePair<uint, ulong>> GetSortedListOfMostRepresentativeFontFamilyStyles
         (float unknownThreshold = 0.0f, float relativeToBestThreshold = 0.0f)
      {
         List<KeyValuePair<uint, ulong>> sortedSpecificList =
            GetFrequencySortedSpecificFontFamilyStyleList();
         List<KeyValuePair<uint, ulong>> representativeList =
            new List<KeyValuePair<uint, ulong>>();
         int count = sortedSpecificList.Count;
         if (count > 0)
         {
            // Relative to the number of lines, not to TotalWeight, so with weighted votes the
            // ratio can exceed 1; e.g. 3 lines each voting first for a family with weight 10 give
            // 30/3 = 10. With a threshold of 0 only a top count of 0 turns into Unknown.
            if ((float)sortedSpecificList[0].Value / 
               NumberOfContributingLowerLevelObjects <= unknownThreshold)
            {
               //The unknown font family/style is only used for font family/styles 
               //that have to be expanded 
               KeyValuePair<uint, ulong> unknown 
                  = new KeyValuePair<uint, ulong>
                  (
                  UnknownFontFamilyStyle,
                  0
                  );
               representativeList.Add(unknown);
            }
            else
            {
               representativeList.Add(sortedSpecificList[0]);
               // With a threshold of 0 every later entry with a nonzero count is kept; entries
               // with count 0 are dropped.
               for (int i = 1; i < count; i++)
               {
                  if ((float)sortedSpecificList[i].Value /
                     sortedSpecificList[0].Value > relativeToBestThreshold)
                  {
                     representativeList.Add(sortedSpecificList[i]);
                  }
               }
            }
         }
         return representativeList;
      }
      
      /// <summary>
      /// Obtains font sizes ordered descendingly by their recurrences in statistics.
      /// </summary>
      /// <returns>Font sizes and recurrences in a list.</returns>
      public List<KeyValuePair<int, ulong>> GetFrequencySortedFontSizeList()
      {
         List<KeyValuePair<int, ulong>> sortedFontSizeList = 
            new List<KeyValuePair<int, ulong>>();
         foreach (KeyValuePair<int, ulong> entry in _fontSizeStatistics)
         {
            //Sort entries into sortedFontSizeList
            int count = sortedFontSizeList.Count;
            bool inserted = false;
            for (int i=0; i < count; i++)
            {
               if (entry.Value > sortedFontSizeList[i].Value)
               {
                  sortedFontSizeList.Insert(i, entry);
                  inserted = true;
                  break;
               }
            }
            if (!inserted)
            {
               sortedFontSizeList.Add(entry);
            }
         }

         // An empty table gives size -1 with count 0 instead of an empty list.
         if (sortedFontSizeList.Count == 0)
         {
            KeyValuePair<int, ulong> notSet =
               new KeyValuePair<int, ulong>(-1, 0);
            sortedFontSizeList.Add(notSet);
         }
         return sortedFontSizeList;
      }

      /// <summary>
      /// Analyzes statistics for recurrent use of the same font family/style. If
      /// there is a unambigously recurring font family/style in statistics,
      /// return it as the representative one. Note: We are ignoring recurrent
      /// unspecific font families/styles like document font i.e. FontFamily.Unknown.
      /// These are reported as NotSet.
      /// </summary>
      /// <param name="uniqueFontFamilyStyleThreshold">Threshold for unambigous choice of 
      /// a specific font family/style</param>
      /// <param name="handMachineThreshold">Threshold for use of 
      /// FontFamily.UnknownHandwriting or FontFamily.UnknownMachinePrint</param>
      /// <returns>most common specific family, if any, else NotSet or one of {Unknown handwriting, Unknown machine print}</returns>
      public uint GetRepresentativeFontFamilyStyle(
         float uniqueFontFamilyStyleThreshold = 0.0f,
         float handMachineThreshold = 0.0f
         )
      {
         uint mostFrequent = UnknownFontFamilyStyle;
         
         ulong allFontFamilyStyleContributions = GetNumberOfFontFamilyStyleContributions();
         ulong unspecificFontFamilyStyleCount = 
            GetUnspecificFontFamilyStyleWeight();
         // Both counts are sums of weighted votes over distinct keys: the first over all keys,
         // the second over unspecific keys, so the difference is the specific vote weight.
         ulong specificFontFamilyStyleCount 
            = allFontFamilyStyleContributions - unspecificFontFamilyStyleCount;

         //Determine whether the most frequent font family is beyond threshold:
         //Up to now we may not neglect a minority of font families/styles
         ulong mostFrequentFontFamilyStyleCount 
            = GetMostFrequentSpecificFontFamilyStyle(ref mostFrequent);

         // A zero denominator gives infinity or NaN in float math rather than an exception.
         if ((float)mostFrequentFontFamilyStyleCount /
            specificFontFamilyStyleCount <= uniqueFontFamilyStyleThreshold)
         {
            ulong handwritingFontCount = GetHandwritingCount();
            ulong machinePrintCount = GetMachineprintCount();

            float handwritingMostFrequency 
               = (float)handwritingFontCount / specificFontFamilyStyleCount;
            //Attention! is machinePrintCount == 0 -> Mostly unknown
            float machinePrintMostFrequency 
               = (float)machinePrintCount / specificFontFamilyStyleCount;

            // Only one side crossing the threshold picks a family; both or neither leave the
            // previous result.
            if (handwritingMostFrequency > handMachineThreshold &&
                !(machinePrintMostFrequency > handMachineThreshold))
            {
               mostFrequent = FontFamilyStyleHelper.ReturnUnknownHandwriting();
            }
            else if (!(handwritingMostFrequency > handMachineThreshold) &&
                      machinePrintMostFrequency > handMachineThreshold)
            {
               mostFrequent = FontFamilyStyleHelper.ReturnUnknownMachinePrint();
            }
         }
         return mostFrequent;
      }
              
      /// <summary>
      /// Sums the weighted votes of unspecific font families/styles in table
      /// </summary>
      /// <returns>ulong weighted votes of unspecific families/styles</returns>
      private ulong GetUnspecificFontFamilyStyleWeight()
      {
         ulong weight = 0;
         foreach (KeyValuePair<uint, ulong> entry in _fontFamilyStyleStatistics)
         {
            if (FontFamilyStyleHelper.IsCompletelyUnspecific(entry.Key) ||
                FontFamilyStyleHelper.IsUnknownMachineprint(entry.Key) ||
                FontFamilyStyleHelper.IsUnknownHandwriting(entry.Key))
            {
               weight += entry.Value;
            }
         }
         return weight;
      }

      /// <summary>
      /// Counts contributors in fontFamilyStyleStatistics
      /// </summary>
      /// <returns>ulong</returns>
      public ulong GetNumberOfFontFamilyStyleContributions()
      {
         ulong count = 0;
         foreach (KeyValuePair<uint, ulong> entry in _fontFamilyStyleStatistics)
         {
            count += entry.Value;
         }
         return count;
      }

      /// <summary>
      /// Counts contributors in font size statistics
      /// </summary>
      /// <returns>ulong count of all contributing font sizes</returns>
      public ulong GetFontSizeCount()
      {
         ulong count = 0;
         foreach (int fontSize in _fontSizeStatistics.Keys)
         {
            count += _fontSizeStatistics[fontSize];
         }
         return count;
      }

      /// <summary>
      /// Statistics print for testing purposes only
      /// </summary>
      /// <param name="outputFile">This file receives statistics information</param>
      /// <param name="decoration">First part of the series of lines of outputFile</param>
      public void PrintStatistics(StreamWriter outputFile, string decoration)
      {
         outputFile.WriteLine(decoration + " " +
            _numberOfContributingLowerLevelObjects + " " +
            "lower level objects.");
         outputFile.WriteLine(decoration + " " +
            _numberOfContributingFontProperties + " " +
            "font properties.");
         outputFile.Write(decoration + " ");
         foreach (KeyValuePair<uint, ulong> entry in _fontFamilyStyleStatistics)
         {
            outputFile.Write(FontFamilyStyleHelper.ExtractFamily(entry.Key).ToString() + "/" +
               FontFamilyStyleHelper.ExtractStyle(entry.Key).ToString() + 
               ": " + entry.Value.ToString() + "; ");
         }
         // Sizes are written back to back with no separator, in KeyValuePair's "[key, value]"
         // form.
         outputFile.Write("\n" + decoration + " Sizes: ");
         foreach (KeyValuePair<int, ulong> entry in _fontSizeStatistics)
         {
            outputFile.Write(entry.ToString());
         }
         outputFile.WriteLine("\n" + decoration + " " + _indexedMachineFonts.Count
            + " " + "indexed font(s).");
      }

      /// <summary>
      /// Assign a weight to a font property in the list of alternatives. We rely
      /// on the idea that a random alternative is the more liable the better its
      /// position in our list is. This relation is not supposed to contribute to 
      /// the choice of the most representative font.
      /// </summary>
      /// <param name="i">Position to be evaluated</param>
      /// <param name="total">Total length of the list of alternatives</param>
      /// <returns>Weight factor.</returns>
      private ulong AlternativeWeight(int i, int total)
      {
         // Positions at or beyond total get weight 0.
         ulong weight = (ulong)System.Math.Max(total - i, 0);
         if (weight < 0)
         {
            weight = 0;
         }
         return weight;
      }
   }
}
