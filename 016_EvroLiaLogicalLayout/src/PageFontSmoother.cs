/*
 * Evens out the pitch of text line segments on one page. For each font family and size, the mean
 * of the collected pitch values is computed once up front. Each segment with a family known by
 * name then gets the mean for its family and size. Within each line, OCR segments with an unknown
 * or missing font inherit the pitch of the last known-font segment before them. The pitch-list
 * dictionary is supplied from outside and read only when Smooth runs.
 */
using System.Collections.Generic;
using EvroLia.DocumentObjects;
using EvroLia.Geometry;
using Constants = EvroLia.Geometry.Constants;

namespace EvroLia.LogicalLayout
{
    public class PageFontSmoother
    {

        private Page _page;

        private Dictionary<FontFamily, Dictionary<int, List<int>>>
            _familySpecificFontSizeToPitchListDictionary;


        public PageFontSmoother(Page page,
                                Dictionary<FontFamily, Dictionary<int, List<int>>>
                                    familySpecificFontSizeToPitchListDictionary)
        {

            // Simple setting of members:
            _page = page;
            // The caller's dictionary is stored rather than copied, so changes made to it before
            // Smooth are seen.
            _familySpecificFontSizeToPitchListDictionary = familySpecificFontSizeToPitchListDictionary;
        }

        /// <summary>
        /// Smooths the pitches of all mono-family character runs to values representative
        /// for their respective font sizes.
        /// </summary>
        public void Smooth()
        {
            // Compute the representative pitches to use for substitution (based
            // on computed statistics):
            Dictionary<FontFamily, Dictionary<int, int>> representativePitches = null;
            representativePitches = this.FindRepresentativePitches();

            // A resolution of -1 means unknown; font sizes are then compared with the dictionary
            // keys as they are, without conversion to points.
            int horizontalResolution = _page.HorizontalResolution;

            foreach (IBlock block in _page.Blocks)
            {
                TextBlock tb = block as TextBlock;
                if (tb != null)
                {
                    foreach (TextLine tl in tb.TextLines)
                    {
                        // Reset for each line, so an OCR segment that comes before any known-font
                        // segment in its line gets -1.
                        int pitchOfFormerKnownFontSegment = -1;
                        foreach (TextLineSegment tls in tl.TextLineSegments)
                        {
                            if (tls.FontProperties.Count > 0)
                            {
                                FontFamily fontFamilyOfTLS = tls.FontProperties[0].FontFamily;
                                if (FontFamilyHelper.IsMachineFontKnownByName(fontFamilyOfTLS))
                                {
                                    int fontSizeOfTLS = tls.FontProperties[0].FontSize;
                                    if (horizontalResolution != -1)
                                    {
                                        double fontSizeInPoints
                                            = Constants.TransformPixelToPoint(tls.FontProperties[0].FontSize,
                                                                              horizontalResolution);
                                        // Adding 0.5 before the int cast rounds positive sizes to
                                        // the nearest point; for example 11.6 becomes 12.
                                        fontSizeOfTLS = (int)(fontSizeInPoints + 0.5);
                                    }

                                    // Change the pitch if we know how:
                                    if (fontSizeOfTLS > 0
                                        && representativePitches.ContainsKey(fontFamilyOfTLS))
                                    {
                                        // A known-font segment whose family or size has no
                                        // representative keeps its own pitch, and that pitch is
                                        // still passed on to later OCR segments.
                                        if (representativePitches[fontFamilyOfTLS]
                                            .ContainsKey(fontSizeOfTLS))
                                        {
                                            int newPitch = representativePitches[fontFamilyOfTLS][fontSizeOfTLS];
                                            tls.Pitch = newPitch;
                                        }
                                    }

                                    // Remember the pitch for an OCR with changed font and
                                    // one unknown one:
                                    pitchOfFormerKnownFontSegment = tls.Pitch;
                                }
                                else if (tls.FontSource == FontSource.OCR)
                                {
                                    // OCR with changed font and one unknown one:
                                    tls.Pitch = pitchOfFormerKnownFontSegment;
                                }
                            }
                            else if (tls.FontSource == FontSource.OCR)
                            {
                                // OCR with changed font and one unknown one:
                                tls.Pitch = pitchOfFormerKnownFontSegment;
                            }
                        }
                    }
                }
            }
        }


        /// <summary>
        /// Maps each family and size to the rounded mean of its pitch list. Example: pitches 10, 11
        /// and 11 give 32 / 3 = 10.67, which rounds to 11.
        /// </summary>
        private Dictionary<FontFamily, Dictionary<int, int>> FindRepresentativePitches()
        {
            Dictionary<FontFamily, Dictionary<int, int>> fontFamilyToFontSizeToPitchDictionary
                = new Dictionary<FontFamily, Dictionary<int, int>>();

            // Loop through the dictionary and compute mean values for each pair of
            // family name and font size which has an entry with a non zero
            // number list:
            foreach (FontFamily fontFamily in _familySpecificFontSizeToPitchListDictionary.Keys)
            {
                Dictionary<int, int> fontSizeToPitchDictionary
                    = new Dictionary<int, int>();
                fontFamilyToFontSizeToPitchDictionary.Add(fontFamily, fontSizeToPitchDictionary);

                foreach (int fontSize in _familySpecificFontSizeToPitchListDictionary[fontFamily].Keys)
                {
                    List<int> pitchList = _familySpecificFontSizeToPitchListDictionary[fontFamily][fontSize];
                    double meanValue = 0;
                    if (pitchList != null && pitchList.Count > 0)
                    {
                        foreach (int pitch in pitchList)
                        {
                            meanValue += pitch;
                        }
                        meanValue /= pitchList.Count;
                    }

                    // A null or empty list still yields an entry of 0, which Smooth would then
                    // assign as the pitch.
                    fontSizeToPitchDictionary.Add(fontSize, (int)(meanValue + 0.5));
                }
            }

            return fontFamilyToFontSizeToPitchDictionary;
        }
    }
}
