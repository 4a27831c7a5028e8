/*
 * Turns the lines and characters of a PDF text into text blocks made of lines, segments and
 * characters, where each character carries one code proposal and a parallelogram.
 * GenerateTextBlockList does the work. For each PDF line it first corrects the input line in
 * place: Thai blanks, Sara Am, y positions, visibility flags and ligature widths. It then sizes
 * each character by code and font, clips it to the page geometry and adds it to a segment.
 * GenerateResult then splits every segment into words, while GeneratePage keeps only blocks that
 * have lines. Because the input lines are changed in place, each further call works on characters
 * that are already corrected.
 */
using System;
using System.Collections.Generic;

using EvroLia.PdfText;
using EvroLia.DocumentObjects;
using EvroLia.Geometry;


namespace EvroLia.CharacterSetTools
{
    #region class PdfTextToEvrolia
    /// <summary>
    /// Klasse zum Umrechnen einen Pdf-Textes in ein Evrolia-Document
    /// </summary>
    public class PdfTextToEvroLia
    {
        /// <summary>Pdf-Text</summary>
        private PdfText.PdfText _pdfText;
        /// <summary>Zeichensatz</summary>
        private CharacterSet _characterSet;
        /// <summary>Flag off, ob nur Zeichen ausgegeben werden sollen, die auch im Zeichensatz enthalten sind</summary>
        private bool _restrictOutputToCharacterSet;
        /// <summary>Der Blattrand wird bei der Erzeugung der Textelemente (Zeichen) berücksichtigt, d.h.
        /// es werden Zeichen, die außerhalb des Blattrands liegen, abgeschnitten</summary>
        private IntParallelogram _pageGeometry;
        /// <summary>Liste der bekannten Sprachen</summary>
        protected List<Language> _languages;

        #region Konstruktor
        /// <summary> Erzeugt ein Objekt mit den Infos vom Programm
        /// </summary>
        /// <param name="pdfText">PdfText mit den Zeilen und Zeichen, die umgerechnet werden sollen</param>
        /// <param name="pageGeometry">Gibt die Blattkoordinaten an, mit denen sichergestellt wird, dass nur Zeichen
        /// innerhalb des Blattbereichs berücksichtigt werden</param>
        /// <param name="charSet">enthält die Zeichen des eingestellten Zeichensets</param>
        /// <param name="restrict">besagt, ob nur Zeichen im Text vorkommen sollen, die im eingestellten Zeichensatz enthalten sind</param>
        /// <param name="languages">gibt an, welche Sprachen erkannt werden sollen</param>
        public PdfTextToEvroLia( PdfText.PdfText pdfText, IntParallelogram pageGeometry, CharacterSet charSet, bool restrict, List<Language> languages )
        {
            // Only references are kept. The helper methods later change the characters of these
            // PdfText lines in place. When restrict is set, _characterSet and _languages are
            // passed to a new ReplacementCharGenerator for each emitted character. A null
            // pageGeometry turns page clipping off.
            _pdfText                    = pdfText;
            _characterSet               = charSet;
            _restrictOutputToCharacterSet = restrict;
            _languages                 = languages;
            _pageGeometry              = pageGeometry;
        }
        #endregion

        #region GenerateResult
        /// <summary>
        /// Generiert aus der im Konstruktor angegebenen PdfPageParser-Zeichenmenge die EvroLia-Struktur des Elements Page.
        /// </summary>
        /// <returns>List mit erzeugten TextBlocks basierend auf der Liste von Pdf-Zeilen</returns>
        public List<TextBlock> GenerateResult( bool eliminateNonsense, bool eliminateInvisible )
        {
            // Words are built only after all blocks exist, so word splitting sees the final,
            // trimmed segments. Unlike GeneratePage, this also returns blocks without lines, e.g.
            // the initial block when a direction change already happens inside the first inserted
            // line.
            var textBlockList = GenerateTextBlockList(eliminateNonsense, eliminateInvisible);

            #region TextLineSegments in Woerter aufteilen
            foreach (var textBlock in textBlockList)
            {
                foreach (var textLine in textBlock.TextLines)
                {
                    foreach (var textSegment in textLine.TextLineSegments)
                    {
                        // GenerateWords reads only the first proposal of each character.
                        GenerateWords(textSegment);
                    }
                }
            }
            #endregion

            return textBlockList;        
        }
        #endregion
        #region GeneratePage
        /// <summary>
        /// Generiert aus der im Konstruktor angegebenen PdfPageParser-Zeichenmenge die EvroLia-Struktur des Elements Page.
        /// </summary>
        /// <returns>Page mit Zeileninformationen</returns>
        public Page GeneratePage( bool eliminateNonsense, bool eliminateInvisible )
        {
            List<TextBlock> textBlockList = GenerateTextBlockList( eliminateNonsense, eliminateInvisible );
            Page outPage = new Page();

            foreach( TextBlock textBlock in textBlockList )
            {
                // The list always starts with one block, and a direction change opens a new block
                // even in mid-line. Blocks without lines therefore occur, e.g. when the direction
                // changes twice within one line; only blocks with lines become children of the
                // page.
                if( textBlock.TextLines.Count > 0 )
                    outPage.AddChild( textBlock );
            }

            return outPage;
        }
        #endregion

        #region Hilfsfunktionen RemoveWrongBlankInThaiTextLine, SetYPosInTextLine, SetLigaturePosSizeXInTextLine, CheckNonVisibleCharacter, IsCharacterLigature, ReplaceThaiVowelSaraAmInTextLine
        /// <summary>Entfernt falsch interpretierte Leerzeichen in einer Thai-Zeile</summary>
        /// <remarks>Ein Leerzeichen zwischen zwei schmalen Thai-Zeichen (Breite höchstens 2) wird als falsch interpretiert
        /// und entfernt.
        /// </remarks>
        /// <param name="textLine">korrigierte Zeile</param>
        private void RemoveWrongBlankInThaiTextLine( PdfTextLine textLine )
        {
            // With fewer than three characters, no blank can have a neighbour on both sides. i
            // runs over inner positions only, so the first and last characters are never removed.
            if( textLine.Characters.Count > 2 )
            {
                PdfCharacter prevChar = textLine.Characters[0];
                for( int i = 1; i < textLine.Characters.Count - 1; )
                {
                    PdfCharacter actChar = textLine.Characters[i];
                    PdfCharacter nextChar = textLine.Characters[i + 1];

                    // A blank is taken as wrong when both neighbours are non-blank Thai characters
                    // no more than 2 wide, e.g. widths 2 and 1 around the blank. Thai glyphs wider
                    // than 2 keep their blank.
                    if( actChar.Code == ' ' && prevChar.Code != ' ' && nextChar.Code != ' ' && prevChar.Width <= 2 && nextChar.Width <= 2
                     && UnicodeBlockTools.GetBlock( prevChar.Code ) == UnicodeBlock.Thai && UnicodeBlockTools.GetBlock( nextChar.Code ) == UnicodeBlock.Thai )
                    {
                        // i is not advanced after a removal. The next character slides into
                        // position i and is checked against the same prevChar, while the loop
                        // bound shrinks with the list.
                        textLine.Characters.Remove( actChar );
                    }
                    else
                    {
                        prevChar = actChar;
                        i++;
                    }
                }
            }
        }
        /// <summary>Korrigiert die y-Position von Thai-Zeichen</summary>
        /// <remarks>Zeichen im Thai-Text bewegen sich manchmal regellos auf der y-Achse. Der Punkt <Pokthai> z.B. befindet
        /// sich meist unterhalb der Grundlinie, manchmal aber auch auf der Grundlinie. Korrektur durch Suche nach der Zeichenfolge
        /// <Zeichen Grundlinie auf x><Zeichen unterhalb x+1><Zeichen Grundlinie auf x+2> und Korrektur auf
        /// <Zeichen Grundlinie auf x><Zeichen Grundlinie auf x+1><Zeichen Grundlinie auf x+2>
        /// </remarks>
        /// <param name="textLine">korrigierte Zeile</param>
        private void SetYPosInTextLine( PdfTextLine textLine )
        {
            // Only inner characters are moved; the first and last serve only as reference.
            if( textLine.Characters.Count > 2 )
            {
                PdfCharacter prevChar = textLine.Characters[0];
                for( int i = 1; i < textLine.Characters.Count - 1; i++ )
                {
                    PdfCharacter actChar = textLine.Characters[i];
                    PdfCharacter nextChar = textLine.Characters[i + 1];

                    // Example: y values 100, 103, 100 with a Thai middle character and at least
                    // one Thai neighbour set the middle one to 100. The assignment belongs to the
                    // inner if. prevChar takes the corrected value, so the next check compares
                    // against the new y.
                    if( prevChar.Y == nextChar.Y && actChar.Y != prevChar.Y && UnicodeBlockTools.GetBlock( actChar.Code ) == UnicodeBlock.Thai )
                    {
                        if( UnicodeBlockTools.GetBlock( prevChar.Code ) == UnicodeBlock.Thai
                         || UnicodeBlockTools.GetBlock( nextChar.Code ) == UnicodeBlock.Thai )
                        actChar.Y = prevChar.Y;
                    }
                    prevChar = actChar;
                }
            }
        }
        /// <summary>Korrigiert Position und Größe von Zeichen in einer Ligatur</summary>
        /// <remarks>Bei einer Ligatur wie z.B. fi, fl, etc. wird die Position und die Größe der Zeichen verändert.</remarks>
        /// <param name="textLine">korrigierte Zeile</param>
        private void SetLigaturePosSizeXInTextLine( PdfTextLine textLine )
        {
            // Pairs are checked left to right, and each check uses the widths already changed for
            // the pair before.
            for( int i = 0; i < textLine.Characters.Count - 1; i++ )
            {
                PdfCharacter prevChar = textLine.Characters[i];
                if( prevChar != null )
                {
                    PdfCharacter nextChar = null;
                    if( i < textLine.Characters.Count - 1 )
                        nextChar = textLine.Characters[i + 1];

                    if( nextChar != null && IsCharacterLigature( prevChar, nextChar ) )
                    {
                        // Widths are integers, so halving drops an odd remainder. Example: a wide
                        // glyph at X 100 with width 11 and a narrow one at X 109 with width 2
                        // share the right edge 111. The wide one becomes width 5, and the narrow
                        // one moves to X 105 with width 5, so the two now sit side by side.
                        prevChar.Width = prevChar.Width / 2;

                        nextChar.X = prevChar.X + prevChar.Width;
                        nextChar.Width = prevChar.Width;
                    }
                }
            }
        }
        /// <summary>Setzt FLags fuer nicht sichtbare Zeichen</summary>
        /// <remarks>Wird dabei eine Zeile gefunden die nicht sichtbar ist
        /// <Zeichen sichtbar><Zeichen nicht sichtbar><Zeichen sichtbar o, oder Ligatur> wird réckwirkend ein Flag auf sichtbar gesetzt.</remarks>
        /// <param name="textLine">zu bearbeitende Zeile</param>
        private void CheckNonVisibleCharacter( PdfTextLine textLine )
        {
            // An empty line returns at once; with one character the loop does nothing.
            if( textLine.Characters.Count < 1 )
                return;

            // Three consecutive characters are tracked so a decision can look one character
            // further back than the pair. Flags set here feed the following passes, because a
            // character made visible becomes prevChar in the next pass.
            PdfCharacter prevPrevChar = null;
            PdfCharacter prevChar = textLine.Characters[0];

            for( int i = 1; i < textLine.Characters.Count; i++ )
            {
                PdfCharacter actChar = textLine.Characters[i];
                if( prevChar != null )
                {
                    if( prevChar.Visible )
                    {
                        // An invisible character after a visible one is made visible in three
                        // cases: when it is private-use, when it forms a ligature with the visible
                        // one, or when the character two back forms a ligature with both, i.e. two
                        // narrow marks on one wide base.
                        if( actChar != null && !actChar.Visible )
                        {
                            if( UnicodeBlockTools.IsPrivateUse( actChar.Code ) )
                            {
                                actChar.Visible = true;
                            }
                            else if( IsCharacterLigature( prevChar, actChar ) )
                            {
                                actChar.Visible = true;
                            }
                            else if( prevPrevChar != null && IsCharacterLigature( prevPrevChar, prevChar ) && IsCharacterLigature( prevPrevChar, actChar ) )
                            {
                                actChar.Visible = true;
                            }
                        }
                    }
                    else if( UnicodeBlockTools.IsPrivateUse( prevChar.Code ) )
                    {
                        // An invisible private-use character is made visible when the character
                        // after it or the one before it is visible. For the first character of the
                        // line only the following one counts, since prevPrevChar is still null.
                        if( actChar.Visible )
                            prevChar.Visible = true;
                        else if( prevPrevChar != null && prevPrevChar.Visible )
                            prevChar.Visible = true;
                    }
                }
                prevPrevChar = prevChar;
                prevChar = actChar;
            }
        }
        /// <summary>Prüft ob die beiden Zeichen eine Ligatur haben</summary>
        /// <param name="actChar">Zeichen das vorangeht</param>
        /// <param name="nextChar">Zeichen das nach diesem Zeichen kommt</param>
        /// <returns>true wenn eine Ligatur vorliegt</returns>
        private bool IsCharacterLigature( PdfCharacter actChar, PdfCharacter nextChar )
        {
            // A ligature here is two non-blank glyphs drawn over each other. The first is wider
            // than 5, the second is at most 2 wide and shares its left or right edge. Example: X
            // 50 width 8 and X 56 width 2 both end at 58, so true; X 55 width 2 would give false.
            if( actChar != null && nextChar != null
             && nextChar.Code != ' ' && actChar.Code != ' '
             && actChar.Width > 5 && nextChar.Width <= 2 )
            {
                int nextCharRightEdge = nextChar.X + nextChar.Width;
                if( nextChar.X == actChar.X || nextCharRightEdge == actChar.X + actChar.Width )
                    return true;
            }
            return false;
        }
        /// <summary>Fasst die Thai-Zeichen Nikhahit (0x0E4D) und Sara Aa (0x0E32) zum Vokal Sara Am zusammen</summary>
        /// <remarks>Ist das Nikhahit nur 1 breit, wird es durch Sara Am ersetzt, Position und Breite werden angepasst
        /// und das nachfolgende Sara Aa wird entfernt.</remarks>
        /// <param name="textLine">Zu bearbeitender TextLine</param>
        private void ReplaceThaiVowelSaraAmInTextLine( PdfTextLine textLine )
        {
            // Fewer than two characters cannot hold the pair.
            if( textLine.Characters.Count < 2 )
                return;

            for( int srcIndex = 1; srcIndex < textLine.Characters.Count; srcIndex++ )
            {
                PdfCharacter actChar = textLine.Characters[srcIndex - 1];
                PdfCharacter curChar = textLine.Characters[srcIndex];

                // Only a Nikhahit of width 1 directly followed by Sara Aa is merged; a wider
                // Nikhahit stays as it is.
                if( actChar.Code == 0x0E4D && curChar.Code == 0x0E32 && actChar.Width == 1 )
                {
                    actChar.Code = 'ำ';
                    // The merged glyph starts half a Sara Aa width left of the Nikhahit and is one
                    // and a half Sara Aa widths wide. Example: Nikhahit at X 200 width 1 and Sara
                    // Aa width 6 give X 197 and width 9. Integer division rounds the halves of odd
                    // widths down.
                    actChar.X = actChar.X - curChar.Width / 2;
                    actChar.Width = curChar.Width + curChar.Width / 2;
                    if( curChar.Visible )
                        actChar.Visible = true;
                    // After the removal, the character that followed Sara Aa moves to srcIndex,
                    // and the next pass checks it against the one after it. The merged character
                    // no longer has code 0x0E4D, so it cannot be merged again.
                    textLine.Characters.Remove( curChar );
                }
            }
        }
        #endregion
        #region Hauptfunktion GenerateTextBlockList
        /// <summary>
        /// Generiert aus der im Konstruktor angegebenen PdfText-Zeichenmenge die Liste der Element TextBlock.
        /// </summary>
        /// <returns>List mit erzeugten TextBlocks basierend auf der Liste von Pdf-Zeilen</returns>
        public List<TextBlock> GenerateTextBlockList( bool eliminateNonsense, bool eliminateInvisible )
        {
            // The list starts with one block, so lines before any direction change have a block;
            // further blocks are opened only on a direction change.
            var pageTextBlockList = new List<TextBlock>();
            var actTextBlock = new TextBlock();
            pageTextBlockList.Add( actTextBlock );
            TextLine outLine = null;
            List<PdfTextLine> pdfLines = _pdfText.TextLines;

            // actPdfChar lives across all lines as the last emitted character of the page. Segment
            // and direction checks at the start of a line therefore compare against the end of the
            // previous emitted line. prevPdfChar is reset for each line and only feeds the
            // geometry of the next character.
            PdfCharacter actPdfChar = null;
            foreach( PdfTextLine textLine in pdfLines )
            {
                outLine = new TextLine();
                TextLineSegment outLineSegm = new TextLineSegment();
                int goodCharCount = 0, blankCount = 0;
                // The five corrections that follow change the input line itself.
                // CheckNonVisibleCharacter has to run before SetLigaturePosSizeXInTextLine: after
                // the halving the narrow glyph is at least 3 wide, so IsCharacterLigature would no
                // longer find the pair.
                PdfCharacter prevPdfChar = null;

                // Thai-Sonderbehandlung bei vorkommenden Zeichen in der Rasterschrift
                RemoveWrongBlankInThaiTextLine( textLine );
                // Sara am ersetzen
                ReplaceThaiVowelSaraAmInTextLine( textLine );
                // y-Position in Zeile verschieben
                SetYPosInTextLine( textLine );
                // Setzt die Flags für nicht sichtbare Zeichen nach einer PrivateUse-Fehlercodebehandlung
                CheckNonVisibleCharacter( textLine );
                // Ligature pos & size in text line
                SetLigaturePosSizeXInTextLine( textLine );

                // With eliminateInvisible, a line flagged invisible is skipped whole; otherwise
                // every line is processed. The variable is reused below as the keep flag of the
                // current segment.
                bool lineVisible = !eliminateInvisible || textLine.Visible;

                if( lineVisible )
                {
                    for( int nChar = 0; nChar < textLine.Characters.Count; nChar++ )
                    {
                        PdfCharacter pdfCharacter = textLine.Characters[nChar];
                        // Skipped characters do not update actPdfChar or prevPdfChar, but they can
                        // still serve as nextChar of the character before them.
                        if( eliminateInvisible && !pdfCharacter.Visible )
                            continue;

                        // These counts are what CheckInformationContentOfSegment later judges the
                        // segment by.
                        if( eliminateNonsense )
                        {
                            //- alle "normalen" Zeichen zählen
                            // sowie alle Blanks
                            CheckInformationContentOfCharacter( ref goodCharCount, ref blankCount, pdfCharacter );
                        }

                        //--- Segmentierung anhand der Textartribute ---
                        if( actPdfChar != null )
                        {
                            // A split is allowed only at a blank: lastBlankAbort is true when
                            // neither this character nor the last emitted one is a blank. Example:
                            // 'ab' in size 10 followed directly by 'c' in size 12 stays one
                            // segment, while 'ab ' followed by 'c' in size 12 is split.
                            bool lastBlankAbort = pdfCharacter.Code != ' ' && actPdfChar.Code != ' ';
                            if( outLineSegm.Characters.Count > 0 && !lastBlankAbort )
                            {
                                // A change of font size or of the exact direction value starts a
                                // new segment, but only when eliminateNonsense is set; without it
                                // each line gets a single segment.
                                if( pdfCharacter.TextProperty.FontSize != actPdfChar.TextProperty.FontSize
                                 || pdfCharacter.TextProperty.Direction != actPdfChar.TextProperty.Direction )
                                {
                                    lineVisible = true;

                                    // The closed segment is dropped when it fails the content
                                    // check. In both cases a fresh segment with fresh counters
                                    // follows.
                                    if( eliminateNonsense )
                                    {
                                        //- TextFree-Code
                                        lineVisible = CheckInformationContentOfSegment( outLineSegm, lineVisible, goodCharCount, blankCount );

                                        // Zeichen-Segment in Zeile einhängen
                                        if( lineVisible && outLineSegm.Characters.Count > 0 )
                                        {
                                            outLine.AddChild( outLineSegm );
                                            lineVisible = false;
                                        }
                                        // neues Segment
                                        outLineSegm = new TextLineSegment();
                                        lineVisible = true;
                                        goodCharCount = 0;
                                        blankCount = 0;
                                    }
                                }
                            }

                            // prüfen, ob sich die Zeilenorientierung geändert hat
                            if( Math.Abs( CalculateDirectionDifference( pdfCharacter.TextProperty.Direction, actPdfChar.TextProperty.Direction ) ) >= 1.0 )
                            {
                                // neuer TextBlock
                                actTextBlock = new TextBlock();
                                // A direction change of at least one degree opens a new block,
                                // even in mid-line and whether or not eliminateNonsense is set.
                                // The difference is wrapped by CalculateDirectionDifference, so
                                // 359 against 1 counts as 2. The line being built goes to
                                // whichever block is current when the line ends.
                                pageTextBlockList.Add( actTextBlock );
                            }
                        }

                        // Zeichen generieren
                        PdfCharacter nextChar = null;
                        // nextChar is the raw next input character, even when it will be skipped
                        // as invisible; the width of a blank is measured to it.
                        if( nChar < textLine.Characters.Count-1 )
                        {
                            nextChar = textLine.Characters[ nChar + 1];
                        }

                        // GenerateCharacter returns null when the clipped geometry is empty or a
                        // blank is suppressed. Such characters add nothing and leave actPdfChar
                        // and prevPdfChar unchanged.
                        var outChar = GenerateCharacter( pdfCharacter, Source.ImprovementFromComparatorData, prevPdfChar, nextChar );
                        if( outChar != null )
                        {
                            if( _restrictOutputToCharacterSet )
                            {
                                // A new generator is made for every character. A non-empty
                                // replacement list takes the place of the character; an empty list
                                // keeps the character itself.
                                var repGen = new ReplacementCharGenerator(_characterSet, _languages);
                                var replacementChars = repGen.FindReplacementCharList(outChar);
                                if (replacementChars.Count > 0)
                                {
                                    foreach (Character repChar in replacementChars)
                                    {
                                        outLineSegm.AddChild(repChar);
                                    }
                                }
                                else
                                {
                                    outLineSegm.AddChild(outChar);
                                }
                            }
                            else                            
                            {
                                outLineSegm.AddChild(outChar);
                            }

                            actPdfChar = pdfCharacter;
                            prevPdfChar = pdfCharacter;
                        }
                    }
                    if( eliminateNonsense )
                    {
                        // The last segment of the line goes through the same content check.
                        // lineVisible is true here, either from the line test or from the last
                        // split.
                        lineVisible = CheckInformationContentOfSegment( outLineSegm, lineVisible, goodCharCount, blankCount );
                    }
                    if( lineVisible && outLineSegm.Characters.Count > 0 )
                    {
                        outLine.AddChild( outLineSegm );
                    }

                    // Trimming happens before the line joins a block. Segments emptied by it are
                    // removed through CleanParent when their parent is this line.
                    RemoveBlanksAtStartAndEnd( outLine );
                    int lineSegmCount = outLine.TextLineSegments.Count;
                    for( int i = 0; i < lineSegmCount; i++ )
                    {
                        outLine.TextLineSegments[i].SetLinearTopology();
                    }

                    //--- Zeile in Block einhängen ---
                    if( outLine.TextLineSegments.Count > 0 )
                    {
                        bool insertLine = true;
                        if( eliminateNonsense )
                        {
                            // With eliminateNonsense, a line whose characters run backwards
                            // against the line direction is left out.
                            insertLine = CharacterOrderIsOk( outLine );
                        }
                        if( insertLine )
                        {
                            actTextBlock.AddChild( outLine );
                        }
                    }
                }
            }

            return pageTextBlockList;
        }
        #endregion

        #region Hilfsfunktion GenerateWords
        /// <summary>Unterteilung der im TextLineSegment vorkommenden Character durch wort-wise Aufteilung</summary>
        /// <param name="textSegm">Zu bearbeitendes TextSegment</param>
        private void GenerateWords( TextLineSegment textSegm )
        {
            // Blanks become words of their own, and runs of other characters form words. Example:
            // 'ab c' gives the words 'ab', ' ' and 'c', and two blanks in a row give two one-blank
            // words. Each word takes only the first proposal of a character.
            Word word = new Word();
            foreach( Character character in textSegm.Characters )
            {
                if( character.Code(0) == ' ' )
                {
                    if( word.Symbols.Count > 0 )
                        textSegm.AddWord( word );

                    word = new Word();
                    word.AddProposal( character.Proposals[0] );
                    textSegm.AddWord( word );

                    word = new Word();
                }
                else
                {
                    word.AddProposal( character.Proposals[0] );
                }
            }
            // Adds the run after the last blank, if there is one.
            if( word != null && word.Symbols.Count > 0 )
                textSegm.AddWord( word );
        }
        #endregion

        #region Koordinatenberechnung CalculateEvroLiaCoordinates
        /// <summary>Berechnet die Parallelogram-Parameter anhand der Koordinaten der Pdf-Datei</summary>
        /// <param name="pdfChar">Pdf-Zeichen mit den Koordinaten</param>
        /// <param name="prevChar">vorangehendes Pdf-Zeichen</param>
        /// <param name="nextChar">nachfolgendes Pdf-Zeichen</param>
        /// <returns>Parallelogram parameter</returns>
        private IntParallelogram CalculateEvroLiaGeometry( PdfCharacter pdfChar, PdfCharacter prevChar, PdfCharacter nextChar )
        {
            // Stays null when the adjusted and clipped box has no positive width and height, or
            // when a blank is suppressed.
            IntParallelogram outPara = null;

            double direction = pdfChar.TextProperty.Direction;
            double width     = pdfChar.Width;
            // Height starts as the font size and is scaled by CodeSpecificGeometryAdjustments.
            int height       = pdfChar.TextProperty.FontSize;
            int x            = pdfChar.X;
            int y            = pdfChar.Y;
            char code        = pdfChar.Code;

            // Adjustment comes before clipping, so the page limits apply to the shifted and
            // resized box.
            CodeSpecificGeometryAdjustments( code, prevChar, nextChar, direction, pdfChar.TextProperty.FontFamily, ref x, ref y, ref width, ref height );
            ClipGeometryToPage( direction, ref x, ref y, ref width, ref height );
            if( width > 0 && height > 0 && !SuppressCharacter( code, width, height ) )
            {
                // Width stays a double until here and is cut to an integer for the parallelogram,
                // e.g. 7.8 gives 7.
                outPara = new IntParallelogram( x, y, (int)width, height, direction );
            }

            return outPara;
        }
        /// <summary>Limitiert die Zeichen-Abmasse auf das Blatt</summary>
        /// <param name="direction">Grad der Richtung der Schrift</param>
        /// <param name="x">X-Koordinate, 0 ist links</param>
        /// <param name="y">Y-Koordinate, 0 ist oben</param>
        /// <param name="width">X-Breite nach rechts ausgehend von x</param>
        /// <param name="height">O-Höhe nach oben ausgehend von y</param>
        private void ClipGeometryToPage( double direction, ref int x, ref int y, ref double width, ref int height )
        {
            // Without page geometry nothing is clipped.
            if( _pageGeometry == null )
                return;

            // Directions fall into four quarters around 0, 90, 180 and 270. Any value up to 45,
            // negative ones included, or above 315 takes this first branch, where the box spans x
            // to x+width and y-height to y.
            if( direction > 315 || direction <= 45 )
            {
                // A box lying entirely outside the page gets zero height or width and returns at
                // once, which makes CalculateEvroLiaGeometry drop the character.
                if( y < _pageGeometry.Top )
                {
                    height = 0;
                    return;
                }
                else if( x > _pageGeometry.Right )
                {
                    width = 0;
                    return;
                }
                else if( x + width < _pageGeometry.Left )
                {
                    width = 0;
                    return;
                }
                else if( y - height > _pageGeometry.Bottom )
                {
                    height = 0;
                    return;
                }
                else
                {
                    // Otherwise each side that sticks out is cut. Example: Left 0, x -4 and width
                    // 10 give x 0 and width 6.
                    if( x < _pageGeometry.Left )
                    {
                        width = width + x - _pageGeometry.Left;
                        x = _pageGeometry.Left;
                    }
                    if( y > _pageGeometry.Bottom )
                    {
                        height = _pageGeometry.Bottom - ( y - height );
                        y = _pageGeometry.Bottom;
                    }
                    if( y - height < _pageGeometry.Top )
                    {
                        height = y - _pageGeometry.Top;
                    }
                    if( x + width > _pageGeometry.Right )
                    {
                        width = _pageGeometry.Right - x;
                    }
                }
            }
            else if( direction > 45 && direction <= 135 )
            {
                // Near 90 degrees the reject tests take width as running along y from y to
                // y+width, and height along x from x to x+height.
                if( y + width < _pageGeometry.Top )
                {
                    width = 0;
                    return;
                }
                else if( x + height < _pageGeometry.Left )
                {
                    height = 0;
                    return;
                }
                else if( x > _pageGeometry.Right )
                {
                    height = 0;
                    return;
                }
                else if( y > _pageGeometry.Bottom )
                {
                    width = 0;
                    return;
                }

                // Parts outside the page are cut, and x or y moves onto the page edge where the
                // box starts outside it.
                if( y < _pageGeometry.Top )
                {
                    width = y + width - _pageGeometry.Top;
                    y = _pageGeometry.Top;
                }
                if( x < _pageGeometry.Left )
                {
                    height = x + height - _pageGeometry.Left;
                    x = _pageGeometry.Left;
                }
                if( x + height > _pageGeometry.Right )
                {
                    height = _pageGeometry.Right - x;
                    x = _pageGeometry.Right - height;
                }
                if( y + width > _pageGeometry.Bottom )
                {
                    width = _pageGeometry.Bottom - y;
                    y = _pageGeometry.Bottom - (int)width;
                }
            }
            else if( direction > 135 && direction <= 225 )
            {
                // Near 180 degrees the reject tests take the box as x-width to x and y to
                // y+height.
                if( y + height < _pageGeometry.Top )
                {
                    height = 0;
                    return;
                }
                else if( x < _pageGeometry.Left )
                {
                    width = 0;
                    return;
                }
                else if( x - width > _pageGeometry.Right )
                {
                    width = 0;
                    return;
                }
                else if( y > _pageGeometry.Bottom )
                {
                    height = 0;
                    return;
                }

                if( y < _pageGeometry.Top )
                {
                    height = y + height - _pageGeometry.Top;
                    y = _pageGeometry.Top;
                }
                if( x - width < _pageGeometry.Left )
                {
                    width = x - _pageGeometry.Left;
                    x = _pageGeometry.Left + (int)width;
                }
                if( x > _pageGeometry.Right )
                {
                    width = _pageGeometry.Right - (x - width);
                    x = _pageGeometry.Right;
                }
                if( y + height > _pageGeometry.Bottom )
                {
                    height = _pageGeometry.Bottom - ( y - height);
                    y = _pageGeometry.Bottom - height;
                }
            }
            else if( direction > 225 && direction <= 315 )
            {
                // Near 270 degrees the reject tests take the box as x-height to x and y-width to
                // y.
                if( y < _pageGeometry.Top )
                {
                    width = 0;
                    return;
                }
                else if( x < _pageGeometry.Left )
                {
                    height = 0;
                    return;
                }
                else if( x - height > _pageGeometry.Right )
                {
                    height = 0;
                    return;
                }
                else if( y - width > _pageGeometry.Bottom )
                {
                    width = 0;
                    return;
                }

                if( y - width < _pageGeometry.Top )
                {
                    width = y - _pageGeometry.Top;
                    y = _pageGeometry.Top + (int)width;
                }
                if( x - height < _pageGeometry.Left )
                {
                    height = x - _pageGeometry.Left;
                    x = _pageGeometry.Left + height;
                }
                if( x > _pageGeometry.Right )
                {
                    height = _pageGeometry.Right - (x - height);
                    x = _pageGeometry.Right - height;
                }
                if( y > _pageGeometry.Bottom )
                {
                    width = _pageGeometry.Bottom - ( y - width );
                    y = _pageGeometry.Bottom;
                }
            }
        }
        /// <summary>Codespezifische Anpassung der Zeichen-Geometrie</summary>
        /// <param name="code">Zeichencode</param>
        /// <param name="prevChar">Vorhergehendes Zeichen</param>
        /// <param name="nextChar">Nachfolgendes Zeichen</param>
        /// <param name="direction">Grad der Schreibrichtung</param>
        /// <param name="fontFamily">Schriftart</param>
        /// <param name="x">X-Koordinate in das Zeichen hinein</param>
        /// <param name="y">Y-Koordinate in das Zeichen hinein</param>
        /// <param name="width">X-Breite des Zeichens</param>
        /// <param name="height">Y-Höhe des Zeichens</param>
        private void CodeSpecificGeometryAdjustments( char code, PdfCharacter prevChar, PdfCharacter nextChar, double direction, FontFamily fontFamily, ref int x, ref int y, ref double width, ref int height )
        {
            // Height starts as the font size and is first taken to 78 percent, rounded, so 12
            // gives 9. Fonts that IsTypicalThai accepts are reduced further to 60 percent, so 9
            // gives 5.
            height = (int)( 0.78*height + 0.5 );
            if( FontFamilyHelper.IsTypicalThai( fontFamily ) )
            {
                height = (int)( 0.6 * height + 0.5 );
            }

            // Underscore keeps a fifth of the height, truncated, so 9 gives 1.
            if( code == '_' )
            {
                height = (int)( 0.2 * height );
            }
            else if( FontMetricsHelper.IsBaseToXHeighter( code ) )
            {
                // Base-to-x-height characters keep two thirds of the height, so 9 gives 6.
                height = (int)((double)height/1.5 + 0.5);
            }
            else if( FontMetricsHelper.IsDescenderToXHeighter( code ) )
            {
                // For descender-to-x-height characters a fifth of the height is added below the
                // baseline. The box is moved by it only for the exact directions 0, 90, 180 and
                // 270. Example with height 9: the fifth is 2, y grows by 2 at direction 0, and
                // height becomes 6 + 2 = 8.
                int heightSecondPart = (int)(((double)height)/5 + 0.5);
                if( direction == 0d )
                {
                    y = y + heightSecondPart;
                }
                else if( direction == 180d )
                {
                    y = y - heightSecondPart;
                }
                else if( direction == 270d )
                {
                    x = x + heightSecondPart;
                }
                else if( direction == 90d )
                {
                    x = x - heightSecondPart;
                }
                height = (int)(((double)height)/1.5 + 0.5) + heightSecondPart;
            }
            else if( FontMetricsHelper.IsDescenderToCapitalHeight( code ) )
            {
                // Descender-to-capital characters are moved the same way and grow by a fifth, so
                // height 9 gives y + 2 and height 11.
                if( direction == 0d )
                {
                    y = y + (int)(((double)height)/5 + 0.5);
                }
                else if( direction == 180d )
                {
                    y = y - (int)(((double)height)/5 + 0.5);
                }
                else if( direction == 270d )
                {
                    x = x + (int)(((double)height)/5 + 0.5);
                }
                else if( direction == 90d )
                {
                    x = x - (int)(((double)height)/5 + 0.5);
                }
                height = height + (int)(((double)height)/5 + 0.5);
            }

            // Thai characters get a second adjustment on top of the one above, applied to the
            // already changed height. The shifts in this part change y alone, whatever the
            // direction.
            if( UnicodeBlockTools.GetBlock( code ) == UnicodeBlock.Thai )
            {
                // This decides between the two upper placements. An upper tone or sign right after
                // an upper vowel takes the third branch of each font case and is moved further up
                // than one standing alone.
                bool prevCharIsUpperVowel = false;
                if( prevChar != null && FontMetricsHelper.IsUpperVowel( prevChar.Code ) )
                {
                    prevCharIsUpperVowel = true;
                }

                // Example with height 10 in a typical Thai font: capital-height symbols become 9;
                // upper vowels move up by 10 and get height 4; a tone after an upper vowel moves
                // up by 15 with height 4; lower symbols move down by 4 with height 4; core symbols
                // stay 10; other Thai symbols grow to 16.
                if( FontFamilyHelper.IsTypicalThai( fontFamily ) )
                {
                    if( FontMetricsHelper.IsCapitalHeightSymbol( code ) )
                    {
                        height = (int)((double)height/1.10 + 0.5);
                    }
                    else if( FontMetricsHelper.IsUpperVowel( code ) || !prevCharIsUpperVowel && ( FontMetricsHelper.IsUpperTone( code ) || FontMetricsHelper.IsUpperSign( code ) ) )
                    {
                        y = y - height;
                        height = (int)((double)height/2.40 + 0.5);
                    }
                    else if( FontMetricsHelper.IsUpperTone( code ) || FontMetricsHelper.IsUpperSign( code ) )
                    {
                        y = y - (int)(height + ((double)height)/2.40 + 1);
                        height = (int)((double)height/2.30 + 0.5);
                    }
                    else if( FontMetricsHelper.IsLowerSymbol( code ) )
                    {
                        y = y + (int)(((double)height)/2.5 + 0.5);
                        height = (int)(((double)height)/2.5 + 0.5);
                    }
                    else if( FontMetricsHelper.IsCoreSymbol( code ) )
                    {
                        height = (int)(((double)height)/1.0);
                    }
                    else // other symbols in thai
                    {
                        height = (int)(height*1.6);
                    }
                }
                else if( FontFamilyHelper.IsIndexedMachineFont( fontFamily ) )
                {
                    // Example with height 10 in an indexed machine font: capital-height symbols
                    // become 6; upper vowels move up by 6 with height 3; a tone after an upper
                    // vowel moves up by 9 with height 3; lower symbols move down by 3 with height
                    // 3; core symbols become 6; others become 11.
                    if( FontMetricsHelper.IsCapitalHeightSymbol( code ) )
                    {
                        height = (int)((double)height/1.70 + 0.5);
                    }
                    else if( FontMetricsHelper.IsUpperVowel( code ) || !prevCharIsUpperVowel &&  ( FontMetricsHelper.IsUpperTone( code ) || FontMetricsHelper.IsUpperSign( code ) ) )
                    {
                        y = y - (int)(((double)height)/1.6);
                        height = (int)(((double)height)/4 + 0.5);
                    }
                    else if( FontMetricsHelper.IsUpperTone( code ) || FontMetricsHelper.IsUpperSign( code ) )
                    {
                        y = y - (int)(((double)height)/1.6 + ((double)height)/4 + 1);
                        height = (int)(((double)height)/4 + 0.5);
                    }
                    else if( FontMetricsHelper.IsLowerSymbol( code ) )
                    {
                        y = y + (int)(((double)height)/4 + 0.5);
                        height = (int)(((double)height)/4 + 0.5);
                    }
                    else if( FontMetricsHelper.IsCoreSymbol( code ) )
                    {
                        height = (int)(((double)height)/1.6 + 0.5);
                    }
                    else // other symbols in thai
                    {
                        height = (int)(height*1.1);
                    }
                }
                else
                {
                    // Example with height 10 in any other font: capital-height symbols become 8;
                    // upper vowels move up by 8 with height 3; a tone after an upper vowel moves
                    // up by 11 with height 3; lower symbols move down by 3 with height 3; core
                    // symbols become 8; others become 12.
                    if( FontMetricsHelper.IsCapitalHeightSymbol( code ) )
                    {
                        height = (int)((double)height/1.30 + 0.5);
                    }
                    else if( FontMetricsHelper.IsUpperVowel( code ) || !prevCharIsUpperVowel && ( FontMetricsHelper.IsUpperTone( code ) || FontMetricsHelper.IsUpperSign( code ) ) )
                    {
                        y = y - (int)(((double)height)/1.25);
                        height = (int)(((double)height)/4 + 0.5);
                    }
                    else if( FontMetricsHelper.IsUpperTone( code ) || FontMetricsHelper.IsUpperSign( code ) )
                    {
                        y = y - (int)(((double)height)/1.25 + ((double)height)/4 + 1);
                        height = (int)(((double)height)/4 + 0.5);
                    }
                    else if( FontMetricsHelper.IsLowerSymbol( code ) )
                    {
                        y = y + (int)(((double)height)/4 + 0.5);
                        height = (int)(((double)height)/4 + 0.5);
                    }
                    else if( FontMetricsHelper.IsCoreSymbol( code ) )
                    {
                        height = (int)(((double)height)/1.2 + 0.5);
                    }
                    else // other symbols in thai
                    {
                        height = (int)(height*1.2);
                    }
                }
            }

            // A blank followed by a character gets its width from the gap to that character and
            // returns, skipping the minimum-width rule below. Example at direction 0: a blank at x
            // 100 and the next character at x 112 on the same y give width 12.
            if( code == ' ' && nextChar != null )
            {
                IntVector2D pos = new IntVector2D( x, y );
                IntVector2D nextPos = new IntVector2D( nextChar.X, nextChar.Y );
                if( direction == 0d || direction == 180d )
                {
                    if( pos.Y == nextPos.Y )
                    {
                        width = Math.Abs( nextPos.X - pos.X );
                        return;
                    }
                }
                else if( direction == 90d || direction == 270d )
                {
                    if( pos.X == nextPos.X )
                    {
                        width = Math.Abs( nextPos.Y - pos.Y );
                        return;
                    }
                }
                // For other angles, or when the two do not share a line, the width is the distance
                // GetAbsoluteDistanceFromLine gives between the blank's position and the line
                // through the next position, with direction vector (sin, cos) of the angle.
                double dirInRad = 2.0*Math.PI*direction/360.0;
                double cosDir = Math.Cos( dirInRad );
                double sinDir = Math.Sin( dirInRad );
                DoubleVector2D floatPos = new DoubleVector2D( x, y );
                DoubleVector2D floatNextPos = new DoubleVector2D( nextChar.X, nextChar.Y );
                DoubleVector2D direcVec = new DoubleVector2D( sinDir, cosDir );
                width = Math.Abs( floatPos.GetAbsoluteDistanceFromLine( floatNextPos, direcVec ) );
                return;
            }

            // A non-blank with zero width at any direction other than 0 gets width 1, so
            // CalculateEvroLiaGeometry keeps it; at direction 0 such a character is dropped. A
            // blank without a next character keeps its given width.
            if( code != ' ' && height > 0 && direction != 0d && width == 0 )
            {
                width = 1;
            }
        }
        /// <summary>Prüft, ob ein zu schmales Leerzeichen unterdrückt werden soll</summary>
        private static bool SuppressCharacter( char code, double width, int height )
        {
            // Only blanks are ever suppressed: when narrower than 1, when exactly 1 wide with
            // height above 15, or when at least 30 times as high as wide. Example: width 2 with
            // height 60 is suppressed, width 3 with height 60 is kept.
            bool suppressCharacter = false;

            if( code == ' ' )
            {
                if( width < 1 || ( width == 1 && height > 15 || width*30 <= height ) )
                {
                    suppressCharacter = true;
                }
            }

            return suppressCharacter;
        }
        #endregion

        #region Hilfsfunktionen GenerateCharacter
        /// <summary>Berechnet aus dem PdfText.Character ein EvroLia.Character</summary>
        /// <param name="pdfChar">Zeichen (höchste Wahrscheinlichkeit mit Fehlercodes)</param>
        /// <param name="source">Quelle</param>
        /// <returns>EvroLia.Character</returns>
        private Character GenerateCharacter( PdfCharacter pdfChar, Source source, PdfCharacter prevChar, PdfCharacter nextChar )
        {
            Character character = null;

            // A null geometry yields no character.
            IntParallelogram para = CalculateEvroLiaGeometry( pdfChar, prevChar, nextChar );
            if( para != null )
            {
                character = new Character( para );
                // Every proposal gets confidence 255, the font family, style and size of the PDF
                // character, and FontSource.GivenByOCR.
                CodeConfidence conf = new CodeConfidence(255);
                IFontProperty proposalFont = new FontProperty( pdfChar.TextProperty.FontFamily, pdfChar.TextProperty.FontStyle, pdfChar.TextProperty.FontSize );
                CharacterProposal charProp = new CharacterProposal( pdfChar.Code, source, conf, proposalFont, FontSource.GivenByOCR );
                character.AddChild( charProp );
            }

            return character;
        }
        /// <summary>berechnet die Richtungsdifferenz und verhindert Überlaufe</summary>
        /// <param name="direction1">aktuelle Textschreibrichtung</param>
        /// <param name="direction2">letzte Textschreibrichtung</param>
        /// <returns>Differenz</returns>
        private double CalculateDirectionDifference( double direction1, double direction2 )
        {
            // The difference is wrapped into the range -180 to 180 degrees, looping for values of
            // any size. Example: 350 minus 10 is 340, which becomes -20; 1 minus 359 is -358,
            // which becomes 2.
            double difference = direction1 - direction2;
            while( difference > 180.0 )
            {
                difference = difference - 360;
            }
            while( difference < -180.0 )
            {
                difference = difference + 360;
            }
            return difference;
        }
        #endregion

        #region Hilfsfunktionen zur Inhaltsfilterung (CheckInformationContent!)
        /// <summary>sammelt gute Zeichen</summary>
        /// <param name="goodCharCount">Anzahl der guten Zeichen</param>
        /// <param name="blankCount">Anzahl der Blanks</param>
        /// <param name="actChar">letztes Zeichen</param>
        private static void CheckInformationContentOfCharacter( ref int goodCharCount, ref int blankCount, PdfCharacter actChar )
        {
            // A good character is neither a blank nor a code that UnicodeBlockTools marks for
            // replacing or rejecting; blanks are counted separately. The counts come from the PDF
            // characters, including ones that GenerateCharacter later drops.
            if( !UnicodeBlockTools.IsCodeWhichShouldBetterBeReplaced( actChar.Code )
             && !UnicodeBlockTools.IsCodeWhichShouldBetterBeRejected( actChar.Code )
             && actChar.Code != ' ' )
            {
                goodCharCount++;
            }
            if( actChar.Code == ' ' )
            {
                blankCount++;
            }
        }
        /// <summary>Prüft, ob ein Segment Inhalt hat: Segmente mit mehr als einem Zeichen, ohne gute Zeichen und
        /// nicht nur aus Blanks bestehend, werden verworfen</summary>
        /// <param name="outLineSegm">zu bearbeitendes Segment</param>
        /// <param name="insertLineSegment">bisheriger Wert, ob das Segment eingefügt werden soll</param>
        /// <param name="goodCharCount">Anzahl der Zeichen ohne Blanks</param>
        /// <param name="blankCount">Anzahl der reinen Blank-Zeichen</param>
        /// <returns>true, wenn das Segment eingefügt werden soll</returns>
        private static bool CheckInformationContentOfSegment(TextLineSegment outLineSegm, bool insertLineSegment, int goodCharCount, int blankCount)
        {
            // This can only turn the flag off. A segment of more than one character, with no good
            // character and not made of blanks only, is dropped. Example: three characters, one
            // blank and two reject codes, give goodCharCount 0 and blankCount 1, so the result is
            // false. A one-character segment keeps the passed value.
            if( goodCharCount <= 0 && blankCount != outLineSegm.Characters.Count && outLineSegm.Characters.Count > 1 )
            {
                insertLineSegment = false;
            }

            return insertLineSegment;
        }
        /// <summary>Prueft, ob die Ausgabe fehlerhaft ist, was anhand der umgekehrten Anordnung von Zeichen erkennbar ist</summary>
        /// <param name="outLine">zu pruefende TextLine</param>
		private static bool CharacterOrderIsOk(TextLine outLine)
        {
            // The line direction comes from the line geometry. lastBoundByWritingDirection carries
            // across segments, and its start value -1 leaves the first character unchecked.
            // Negative bounds also disable the check, because it requires a value of at least 0.
            Compass lineDirection = outLine.Geometry.GetDirection();
            int lastBoundByWritingDirection = -1;

            foreach (TextLineSegment lineSegment in outLine.TextLineSegments)
            {
                int charIndex = 0;
                foreach (Character character in lineSegment.Characters)
                {
                    IntParallelogram bound = character.Geometry;

                    int currentBoundByWritingDirection = 0;
                    int currentInverseBoundByWritingDirection = 0;
                    switch (lineDirection)
                    {
                        case Compass.East:
                            // East: fails when a character ends left of where the previous one
                            // starts. Example: previous left 100 and current right 95 give false.
                            currentBoundByWritingDirection = bound.Left;
                            if (lastBoundByWritingDirection >= 0 && bound.Right < lastBoundByWritingDirection)
                            {
                                return false;
                            }
                            break;
                        case Compass.West:
                            // West: fails when a character's left-most x lies right of the
                            // previous character's right-most x.
                            currentBoundByWritingDirection = Math.Max(bound.Left, bound.Right);
                            currentInverseBoundByWritingDirection = Math.Min(bound.Left, bound.Right);
                            if (lastBoundByWritingDirection >= 0 && currentInverseBoundByWritingDirection > lastBoundByWritingDirection)
                            {
                                return false;
                            }
                            break;
                        case Compass.South:
                            // South: fails when a character's largest y lies above the previous
                            // character's smallest y, i.e. it sits wholly above it.
                            currentBoundByWritingDirection = Math.Min(bound.Top, bound.Bottom);
                            currentInverseBoundByWritingDirection = Math.Max(bound.Top, bound.Bottom);
                            if (lastBoundByWritingDirection >= 0 && currentInverseBoundByWritingDirection < lastBoundByWritingDirection)
                            {
                                return false;
                            }
                            break;
                        case Compass.North:
                            // North: fails when a character's smallest y lies below the previous
                            // character's largest y.
                            currentBoundByWritingDirection = Math.Max(bound.Top, bound.Bottom);
                            currentInverseBoundByWritingDirection = Math.Min(bound.Top, bound.Bottom);
                            if (lastBoundByWritingDirection >= 0 && currentInverseBoundByWritingDirection > lastBoundByWritingDirection)
                            {
                                return false;
                            }
                            break;
                    }
                    // Any other Compass value skips the test and stores 0.
                    lastBoundByWritingDirection = currentBoundByWritingDirection;
                    charIndex++;
                }
            }
            return true;
        }
        #endregion

        #region Blank am Anfang und am Ende der Zeile entfernen RemoveBlanksAtStartAndEnd
        /// <summary>Entfernt unnötige Leerzeichen am Zeilenende</summary>
        /// <param name="lineSegm">Zu prüfendes TextLineSegment</param>
        /// <returns>wahr wenn ein Zeichen geloescht wurde</returns>
		private static bool RemoveBlanksAtEnd(TextLineSegment lineSegm)
        {
            bool erased = false;
            // Trailing characters whose first proposal is a blank or a no-break space are removed
            // one by one. Once the segment is empty, CleanParent removes it from its line so the
            // caller can move on to the next segment. Returns whether anything was removed.
            while (lineSegm.Characters.Count > 0)
            {
                Character chr = lineSegm.Characters[lineSegm.Characters.Count - 1];
                if (chr.Proposals[0].Code == ' ' || chr.Proposals[0].Code == '\u00a0')
                {
                    lineSegm.Characters.Remove(chr);
                    CleanParent(lineSegm);
                    erased = true;
                }
                else
                {
                    return erased;
                }
            }
            return erased;
        }
        /// <summary>Entfernt unnötiges Leerzeichen am Zeilenbeginn</summary>
        /// <param name="lineSegm">zu prüfendes TextLineSegment</param>
        /// <returns>wahr wenn ein Zeichen geloescht wurde</returns>
		private static bool RemoveBlanksAtBegin(TextLineSegment lineSegm)
        {
            bool erased = false;
            while (lineSegm.Characters.Count > 0)
            {
                Character chr = lineSegm.Characters[0];
                // Leading characters are tested with IsSpace() instead of a comparison with the
                // blank code, plus the no-break space test.
                if (chr.IsSpace() || chr.Proposals[0].Code == '\u00a0')
                {
                    lineSegm.Characters.Remove(chr);
                    CleanParent(lineSegm);
                    erased = true;
                }
                else
                {
                    return erased;
                }
            }
            return erased;
        }
        /// <summary>Entfernt am Anfang und am Ende der Zeile entfernen unnötige Leerzeichen am Zeilenanfang und Zeilenende.</summary>
        /// <param name="textLine">Zu prüfendes TextLine</param>
        private static void RemoveBlanksAtStartAndEnd(TextLine textLine)
        {
            // Repeats as long as the last pass removed something. A first segment made only of
            // blanks is removed whole, and the next one becomes first and is trimmed too. Example:
            // segments ' ' and ' ab' leave one segment 'ab'. A pass that removes nothing ends the
            // loop.
            bool erased = true;;
            while (erased && textLine.TextLineSegments.Count > 0)
            {
                erased = RemoveBlanksAtBegin(textLine.TextLineSegments[0]);
            }
            // The same for the end of the line, working from the last segment backwards.
            erased = true;;
            while (erased && textLine.TextLineSegments.Count > 0)
            {
                erased = RemoveBlanksAtEnd(textLine.TextLineSegments[textLine.TextLineSegments.Count - 1]);
            }
        }
        #endregion

        #region Hilfsfunktionen CleanParent
        /// <summary>Entfernt von hinten nach vorn alle nicht inhalthaltigen Elemente</summary>
        /// <param name="textSegm">zu prüfendes Element</param>
        private static void CleanParent(TextLineSegment textSegm)
        {
            // An empty segment is taken out of its parent line, and the check then moves up to
            // that line.
            if (textSegm != null && textSegm.Characters.Count == 0)
            {
                if (textSegm.Parent is TextLine parentLine)
                {
                    parentLine.RemoveChild(textSegm);
                    CleanParent(parentLine);
                }
            }
        }
        /// <summary>Entfernt von hinten nach vorn alle Zeilen, die keine Zeichen enthalten</summary>
        /// <param name="textLine">zu prüfendes Element</param>
        private static void CleanParent(TextLine textLine)
        {
            // An empty line is taken out of its block, and the check moves on to the block.
            if (textLine != null && textLine.TextLineSegments.Count == 0)
            {
                if (textLine.Parent is TextBlock parentBlock)
                {
                    parentBlock.RemoveChild(textLine);
                    CleanParent(parentBlock);
                }
            }
        }
        /// <summary>Entfernt von hinten nach vorn alle Elemente ohne Zeilen</summary>
        /// <param name="textBlock">zu prüfendes Element</param>
        private static void CleanParent(TextBlock textBlock)
        {
            // The chain ends here: an empty block is taken out of its page, if it has one.
            if (textBlock != null && textBlock.TextLines.Count == 0)
            {
                if (textBlock.Parent is Page parent)
                {
                    parent.RemoveChild(textBlock);
                }
            }
        }
        #endregion
    }
    #endregion
}
