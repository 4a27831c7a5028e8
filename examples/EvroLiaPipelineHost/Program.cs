using System;
using System.Collections.Generic;
using EvroLia.CharacterSetTools;
using EvroLia.ControlCenter;
using EvroLia.DocumentObjects;
using EvroLia.Geometry;
using EvroLia.Messaging;

namespace EvroLia.PipelineHost
{
    /// <summary>
    /// Does the part of the recognition host and no more: the host read a page with its OCR
    /// engine and took the text of the same page from the PDF, handed both to the EvroLia
    /// strategy in a ResultCenter, and took the words back. Here the two readings are given as
    /// two lines of text (OCR reading first, PDF text second) and laid out on one line of a page,
    /// one character cell after the other.
    ///
    /// Usage: EvroLiaPipelineHost.exe ["OCR reading" "PDF text"]
    /// </summary>
    public static class Program
    {
        private const int Resolution = 300;
        private const int Left = 100;
        private const int Baseline = 120;
        private const int CellWidth = 20;
        private const int FontSize = 20;
        private const int OcrConfidence = 200;

        public static int Main(string[] args)
        {
            string ocrReading = args.Length > 0 ? args[0] : "Hel1o w0rld";
            string pdfText = args.Length > 1 ? args[1] : "Hello world";

            ResultCenter resultCenter = CreateResultCenter(ocrReading, pdfText);
            try
            {
                new DocumentProcessingStrategy1(resultCenter).ProcessWholeDocument();
            }
            catch (Hint hint)
            {
                Console.Error.WriteLine("EvroLia: " + hint);
                return 1;
            }

            foreach (string message in resultCenter.Exceptions)
                Console.Error.WriteLine("EvroLia (recovered): " + message);

            foreach (Word word in GetWords(resultCenter.Document))
                Console.WriteLine(word.ToString());

            return 0;
        }

        /// <summary>
        /// Builds the document of one page: the OCR reading as one text block with one line and one
        /// segment, and the PDF text of the page beside it. The strategy votes between the two.
        /// </summary>
        public static ResultCenter CreateResultCenter(string ocrReading, string pdfText)
        {
            Document document = new Document();
            Page page = new Page(Resolution, Resolution, document);
            page.Geometry = new IntParallelogram(0, 0, 2480, 0, 0, 3508);

            TextBlock block = new TextBlock();
            TextLine line = new TextLine();
            TextLineSegment segment = new TextLineSegment();
            for (int i = 0; i < ocrReading.Length; i++)
            {
                int x = Left + i * CellWidth;
                Character character = new Character(x, Baseline - FontSize * 3 / 4, x + CellWidth - 2, Baseline - FontSize * 3 / 4, x, Baseline);
                character.AddChild(new CharacterProposal(ocrReading[i], Source.OCR, new CodeConfidence(OcrConfidence)));
                segment.AddChild(character);
            }
            segment.SetLinearTopology();
            line.AddChild(segment);
            block.AddChild(line);
            page.AddChild(block);

            page.PdfText = new EvroLia.PdfText.PdfText();
            for (int i = 0; i < pdfText.Length; i++)
            {
                page.PdfText.AddCharacter(pdfText[i], Left + i * CellWidth, Baseline, CellWidth, FontSize, 0.0, FontFamily.Arial, FontStyle.Regular);
            }

            UserParams userParams = new UserParams(Encoding.WinWesternEurope, new RejectParams(), false,
                ProcessingMode.VoteOcrAndEText, false, false, Reader.ReaderVoter, 0, "", "", "", "", "", "",
                false, false, new List<char>(), new List<Language> { Language.EN });

            return new ResultCenter(document, userParams);
        }

        /// <summary>
        /// The words the strategy generated, in page order.
        /// </summary>
        public static List<Word> GetWords(Document document)
        {
            List<Word> words = new List<Word>();
            foreach (Page page in document.Pages)
            {
                foreach (IBlock block in page.Blocks)
                {
                    TextBlock textBlock = block as TextBlock;
                    if (textBlock == null)
                        continue;
                    foreach (TextLine line in textBlock.TextLines)
                        foreach (TextLineSegment segment in line.TextLineSegments)
                            foreach (Word word in segment.Words)
                                if (!word.IsSpace())
                                    words.Add(word);
                }
            }
            return words;
        }
    }
}
