using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using EvroLia.DocumentObjects;
using EvroLia.CharacterSetTools;
using EvroLia.Graph;
using EvroLia.LogicalLayout;
using EvroLia.Serialization;
using EvroLia.TextSync;
using EvroLia.Geometry;
using EvroLia.Messaging;
using HintType = EvroLia.Messaging.HintType;

namespace EvroLia.ControlCenter
{
	/// <summary>
	///   Default strategy for generating a EvroLia document with text recognition
	///   results from OCR according to Abby and the imaga
	///   (including character alternatives) and the font
	///   analysis according to Xpdf and the pdf-document
	///   (including hyphenation etc.).
	/// </summary>
	/// <description>
	///   It is assumed that the (OCR and pdf) analysis have provided a
	///   hierarchical structure and in particular, blocks, lines, segments
	///   and characters. 
	///   
	///   Furthermore, the analysis should have been done both for
	///   OCR and Font analysis. Some restrictions like the output
	///   of exactly one page may be relaxed later.
	/// </description>
	public class DocumentProcessingStrategy1
	{
		/// <summary>
		/// <see cref="ResultCenter"/> containing the document and further parameters
		/// to be processed
		/// </summary>
		private ResultCenter _resultCenter;
		private string _serializeFile;
		private bool _serializeInput;
		private bool _serializeOutput;

		/// <summary>
		///   Constructor
		/// </summary>
		/// <param name="resultCenter">
		///   <see cref="ResultCenter"/> containing the document and further parameters 
		///   to be processed
		/// </param>
		public DocumentProcessingStrategy1(ResultCenter resultCenter)
		{
			_resultCenter = resultCenter;
			CharacterProposal.RejectSymbol = _resultCenter.ReplacementSymbolCharCode;

			if (Plugin.IsAvailable())
				Plugin.LoadConfiguration();
		}

		/// <summary>
		///   Processes the whole Document
		/// </summary>
		/// <exception cref="Hint"/>
		public void ProcessWholeDocument()
		{
			_serializeFile = _resultCenter.UserParams.SerializationFile;
			_serializeInput = _resultCenter.UserParams.SerializationMode >= SerializationMode.Input
												&& _serializeFile != null;
			_serializeOutput = _resultCenter.UserParams.SerializationMode == SerializationMode.All
												 && _serializeFile != null;

			Page currentInputPage;
			// conversion of the PDF Text must be done before dictionary lookup 
			// (which is not true for overlays)
			PdfTextToEvroLia PdfEvroLiaText = null;
			try
			{
				if (_serializeInput)
				{
					XmlStore.ToFile(_serializeFile + ".Input.xml", _resultCenter.Document);
					SerializeCurrentPage("IcrPage.xml");
				}

				if (_resultCenter.Document.GetNumberOfChildren() != 1)
					throw new Hint(HintType.ErrLessOrMorePagesThanOne);

				// Only this Page reference is handed on; the fallback path relies on the backup
				// cloned from it, so it must stay the same object while its content may change.
				currentInputPage = _resultCenter.Document.Pages[0]; // NEVER CHANGE currentInputPage: AFTER end of this try block!
																														// because the corresponding object needs to be kept.
																														// But you may change the content of the corresponding object.
				// The conversion of the pdfText to character sets is needed for
				// e.g. OCR.VoteOcrAndEText, but not for OCR.ExtractFromEText. 
				// So we have to avoid to throw an exception in this case
				// and thus this check at first:
				if (_resultCenter.UserParams.ProcessingMode == ProcessingMode.ExtractFromEText
					&& currentInputPage.PdfText.TextLines.Count == 0)
					return;

				// PdfEvroLiaText stays null when the page has no embedded text lines;
				// ProcessWholeDocumentMode only dereferences it inside the same TextLines.Count >
				// 0 check.
				if(currentInputPage.PdfText.TextLines.Count > 0)
				{
					PdfEvroLiaText = new PdfTextToEvroLia(currentInputPage.PdfText,
																						currentInputPage.Geometry,
																						_resultCenter.UserParams.CharacterSet,
																						_resultCenter.UserParams.RestrictOutputToCharacterSet,
																						_resultCenter.UserParams.MaximalLanguageList);
					if (PdfEvroLiaText == null)
						throw new Hint(HintType.ErrPdfConversionFailed);
				}
			}
			catch (Hint hint)
			{
				throw hint;
			}
			catch (Exception exception)
			{
				throw new Hint(exception.ToString());
			}

			// plugin for threshold and binarize in original image
			if (Plugin.IsAvailable())
			{
				Plugin.ProcessPage(_resultCenter.Document);
				currentInputPage = _resultCenter.Document.Pages[0];
			}

			// The backup is taken in every mode, so the fallback always has a page to insert.
			Page backupOfCurrentPage = null;
			// The clone is taken after the plugin step and before synchronisation, so a failed
			// merge restarts from the plugin-processed page, not from the raw input.
			{
				// copy is for recovery purposes
				backupOfCurrentPage = currentInputPage.CloneData() as Page;
			}

			try
			{
				// merge and clear page afterwards
				bool hasFailed = false;
				try
				{
					ProcessWholeDocumentMode(_resultCenter.UserParams.ProcessingMode,
																	 PdfEvroLiaText);
				}
				catch (Hint ex)
				{
					_resultCenter.AddException(ex.ToString());
					hasFailed = true;
				}
				catch (Exception)
				{
					_resultCenter.AddException(
							"EvroLia or System Exception in Document Processing (Mode VoteOcrAndEText)");
					hasFailed = true;
				}
				// The fallback replaces the whole page list with the backup and runs OcrFromImage
				// on it; an exception from this second run is not caught here and leaves as a
				// Hint.
				if (hasFailed)
				{
					// clear page, add again backup page, and process this
					_resultCenter.Document.Pages.Clear();
					_resultCenter.Document.Pages.Insert(0, backupOfCurrentPage);
					ProcessWholeDocumentMode(ProcessingMode.OcrFromImage,
																	 PdfEvroLiaText);
				}
			}
			catch (Hint ex)
			{
				throw ex;
			}
			catch (Exception ex)
			{
				throw new Hint(ex.ToString());
			}

			// Output is written only when SerializationMode is All and a file name is set; the
			// early return for an empty ExtractFromEText page skips it.
			if (_serializeOutput)
				XmlStore.ToFile(_serializeFile + ".Output.xml",
												_resultCenter.Document);
		}

		/// <summary>
		/// Runs one processing mode on Pages[0]: merges embedded and OCR text, replaces suspicious
		/// codes, then builds words and settles fonts block by block.
		/// </summary>
		private void ProcessWholeDocumentMode(ProcessingMode processingMode,
																					PdfTextToEvroLia PdfEvroLiaText)
		{
			try
			{
				Page currentInputPage = _resultCenter.Document.Pages[0];

				// Everything that uses PdfEvroLiaText sits inside this check, since PdfEvroLiaText is
				// null when the page has no embedded text lines.
				if(currentInputPage.PdfText.TextLines.Count > 0)
				{
					// ExtractFromEText adds the blocks built from embedded text as new children of
					// the page; VoteOcrAndEText merges them into the existing OCR blocks through
					// the synchronizer.
					if (processingMode == ProcessingMode.ExtractFromEText)
					{
						List<TextBlock> tmpList = PdfEvroLiaText.GenerateTextBlockList(false,
																									false);
						for (int i = 0; i < tmpList.Count; i++)
						{
							currentInputPage.AddChild(tmpList[i]);
						}
					}
					else if (processingMode == ProcessingMode.VoteOcrAndEText)
					{
						CallTextSynchronizer(PdfEvroLiaText, currentInputPage);
					}

					GenerateFontStatisticsWithLayout(_resultCenter.PDFLineFontStatisticsFile,
																					 _resultCenter.PDFBlockFontStatisticsFile);

					// - Ersetze verd??chtige Sonderzeichen, soweit möglich, 
					// - anhand Kandidatenliste SpecCharReplacementList
					// - insb. im Fall der Ziffer 0, wenn Buchstaben im Wort, bei nur Minus
					SuspiciousCodeReplacer suspiciousCodeReplacer =
							new SuspiciousCodeReplacer(_resultCenter.UserParams.MaximalLanguageList);
	
					// Suspicious code replacement, indexed font resolution and the final merge run
					// only when OCR results are present, so they are skipped for ExtractFromEText.
					if (processingMode != ProcessingMode.ExtractFromEText)
					{  // testweise
						
						// The flag is true only for VoteOcrAndEText and is passed both to the code
						// replacer and to the indexed font resolver.
						bool ocrEqualsWishfulThinking = false;
						if (processingMode == ProcessingMode.VoteOcrAndEText)
							ocrEqualsWishfulThinking = true;	
						
						suspiciousCodeReplacer.ProcessSuspiciousCodes(_resultCenter.Document, ocrEqualsWishfulThinking);

						if (_resultCenter.UserParams.FontRecognition)
							new IndexedFontResolver(_resultCenter.UserParams.MaximalLanguageList).ProcessIndexedFonts(_resultCenter.Document, ocrEqualsWishfulThinking);

						FinalPDFProposalMerger pdfProposalMerger = 
						   new FinalPDFProposalMerger(null);
						Document doc = _resultCenter.Document;
						pdfProposalMerger.MergeFinally(ref doc);
					}
				}
				
				// now process for all blocks
				long numBlocks = currentInputPage.GetNumberOfChildren();
				
			  List<BlockInfo> blockInfoList = new List<BlockInfo>(); 
				
				// One map is shared by every BlockFontEstimator and then by PageFontSmoother, so
				// page smoothing sees what all blocks collected.
				Dictionary<FontFamily, Dictionary<int, List<int>>> FFamily_to_FSRef_to_TextRefEsOfUnit = 
				  new Dictionary<FontFamily, Dictionary<int, List<int>>>(); 
				
				for (int iBlock = 0; iBlock < numBlocks; ++iBlock)
				{
					// Blocks that are not TextBlock are skipped completely, both for word
					// generation and for font handling.
					TextBlock aBlock = currentInputPage.Blocks[iBlock] as TextBlock;
					if (aBlock != null)
					{
						long numLines = aBlock.GetNumberOfChildren();
						for (int iLine = 0; iLine < numLines; ++iLine)
						{
							TextLine aLine = aBlock.TextLines[iLine];
							long numSegments = aLine.GetNumberOfChildren();
							for (int iSegment = 0; iSegment < numSegments; ++iSegment)
							{
								TextLineSegment foundSegment = aLine.TextLineSegments[iSegment];
								// Words must exist before font estimation runs on the block, so
								// every segment is processed first.
								SegmentContext(foundSegment);
							}
						}
						// Find best FontFamily for each TextBlock.
						if (_resultCenter.UserParams.FontRecognition)
						{
							BlockFontEstimator estimator = new BlockFontEstimator(aBlock, _resultCenter.UserParams.MaximalLanguageList, 
																																	  FFamily_to_FSRef_to_TextRefEsOfUnit, _resultCenter.TestOutputFontHomogenizationStartFile );
							estimator.HomogenizeFont();
							if(_resultCenter.TestOutputFontHomogenizationEndFile != null){
							  // The file is opened in append mode, so each block, and each run,
							  // adds its entries to the same file.
							  StreamWriter outStream = new StreamWriter(_resultCenter.TestOutputFontHomogenizationEndFile, true);
							  if (outStream != null)
								{
								  // Entries are labelled B for block, L for line and W for word,
								  // with indices counted inside the parent, for example "B2:",
								  // "L0:", "W3:".
								  string index = "B" + iBlock.ToString() + ":";
								  if (estimator.FontStatistics != null)
									estimator.FontStatistics.PrintStatistics(outStream, index);
								  
								  int i = 0; foreach(var b in estimator.LowerLevelEstimators)
									{
									    LineFontEstimator lEstimator = (LineFontEstimator)b;
									    string index2 = "L" + i.ToString() + ":"; 
									    if (lEstimator.FontStatistics != null)
										   lEstimator.FontStatistics.PrintStatistics(outStream, index2);
										  int j = 0; foreach(var c in lEstimator.LowerLevelEstimators)
										  {
										      WordFontEstimator wEstimator = (WordFontEstimator)c;
										      string index3 = "W" + j.ToString() + ":"; 
                          if (wEstimator.FontStatistics != null)
								               wEstimator.FontStatistics.PrintStatistics(outStream, index3);
										      outStream.WriteLine(index3 + " " + wEstimator.DataInfoToString());	
										      ++j;
										  }
										  outStream.WriteLine(index2  + " " + lEstimator.DataInfoToString());	
										  ++i;
									}
								  
								  outStream.WriteLine(index  + " " + estimator.DataInfoToString());						
								  outStream.Close();
								}
							}
							
						}
						else
						{
							new FinalFontUpdater(null, currentInputPage.HorizontalResolution).UpdateFont(aBlock, false);
						}
					}
				}
        
				new PageFontSmoother(currentInputPage, FFamily_to_FSRef_to_TextRefEsOfUnit).Smooth();
				
				BlockTypeClassifier aClassifier = new BlockTypeClassifier();  
				
				List<BlockInfo> foundTables = new List<BlockInfo>();
				
				// blockInfoList is never filled in this method, so this loop has nothing to do
				// here.
				foreach(var aBlockInfo in blockInfoList){           
				  aClassifier.Classify(aBlockInfo);
	      	
	      	if(aBlockInfo.BlockTypeProposals.Contains(BlockType.Table)){
		  	   foundTables.Add(aBlockInfo);	
	      	}
				}
			}
			catch (Hint hint)
			{
				throw hint;
			}
			catch (Exception exception)
			{
				throw new Hint(exception.ToString());
			}
		}

		/// <summary>
		/// Writes a copy of the current page that holds only cloned blocks; blocks that are not
		/// TextBlock are skipped.
		/// </summary>
		private void SerializeCurrentPage(string extension)
		{
			Page indexedPage = new Page();
			foreach (IBlock block in _resultCenter.Document.Pages[0].Blocks)
			{
				TextBlock textBlock = block as TextBlock;
				if (textBlock == null)
					continue;
				TextBlock newBlock = textBlock.CloneData() as TextBlock;
				indexedPage.AddChild(newBlock);
			}
			XmlStore.ToFile(_serializeFile + "." + extension, indexedPage);
		}

		/// <summary>
		/// Builds a page from the embedded text and synchronises it with the OCR page; changes land
		/// in currentInputPage.
		/// </summary>
		private void CallTextSynchronizer(PdfTextToEvroLia PdfEvroLiaText,
																			Page currentInputPage)
		{
			// The return value is not used; the call is made only for its effect on the
			// TextSynchronizer trace directory.
			TextSynchronizer.GetTraceDir(); // falls von extern gesetzt, muss diese
																		// Info im TextSynchronizer genutzt werden
																		// vgl. DIRECTORY_LOCATION, URSPRUNGL. IST TraceDir aber 
		  // lokale Variable, vgl. EvroLia.TextSynchronizer.TextSynchronizer.TextSynchronizer( Page, Page ).
			Page pdfPage = PdfEvroLiaText.GeneratePage( true, true );
			TextSynchronizer textSync = new TextSynchronizer(currentInputPage, pdfPage);
			textSync.SynchronizePages();
		}

		private void GenerateFontStatisticsWithLayout(string lineFontStatisticsFile,
																									string blockFontStatisticsFile)
		{
			// only produce output if needed for comparison of font family reports
			if (_resultCenter.UserParams.ProcessingMode == ProcessingMode.VoteOcrAndEText)
			{
				try
				{
					// Either writer may be null when its file name is missing; the generator
					// receives null in that case.
					StreamWriter LFontStat = null;
					if (lineFontStatisticsFile != null)
						LFontStat = new StreamWriter( lineFontStatisticsFile, true );

					StreamWriter BFontStat = null;
					if (blockFontStatisticsFile != null)
						BFontStat = new StreamWriter(blockFontStatisticsFile, true);

					PDFFontStatisticsGenerator geService =
						new PDFFontStatisticsGenerator(LFontStat, BFontStat);
					geService.GenerateDocumentFontInfo(_resultCenter.Document);
					if (LFontStat != null)
						LFontStat.Close();
					if (BFontStat != null)
						BFontStat.Close();
				}
				catch (FileNotFoundException)
				{
					Console.WriteLine("Problems opening output files for font statistics.");
				}
			}
		}

		/// <summary>
		///   Segment analysis for single, best path analysis 
		/// </summary>
		/// <description>
		///   Create final character sequence for text segment under analyis.
		///   Then call the WordGenerator for generating logical words.
		/// </description>
		public void SegmentContext(EvroLia.DocumentObjects.TextLineSegment currentSegment)
		{
			IList<List<CharacterProposalWithGraphInfo>> bestString = 
								 (IList<List<CharacterProposalWithGraphInfo>>)
								 FindBestCharacterProposalStrings(currentSegment);
			bool bestIsNull = false;

			// Is there a best charcter candidate sequence at all?
			if (bestString == null ||
					bestString.Count == 0 ||
					bestString[0].Count == 0)
				bestIsNull = true;
			
			// Only the first, best-ranked string is used; any further alternatives are ignored.
			if (bestIsNull==false)
			{
				List<CharacterProposal> charProposalList = new List<CharacterProposal>();
				
				foreach (CharacterProposalWithGraphInfo temp in bestString[0])
					charProposalList.Add(temp.CharacterProposal);
				
				WordGenerator gen = new WordGenerator(charProposalList);
				
				  // A language is passed only when exactly one is allowed; otherwise the default
				  // value of Language is passed.
				  Language language = default(Language);
				  if (_resultCenter.UserParams.MaximalLanguageList.Count == 1)
				    language = _resultCenter.UserParams.MaximalLanguageList[0];

				gen.GenerateLogicalWordsOfSegment(currentSegment, language);
			}
		}
		
		/// <summary>
		///   Proposing possible character paths using a graph
		///	  search algorithm
		///   Currently usused.
		/// </summary>
		/// <param name="segment">
		///   Text line segment containing the character candidates.
		/// </param>
		/// <returns>
		///   Paths of best character candidates
		/// </returns>
		public IEnumerable<Path_ReferenceBased<Character, int, AverageConfidenceChar>>
		FindBestCharacterPaths(TextLineSegment segment)
		{
			DirectedGraph_ReferenceBased_WithNodeList<Character, int> graph =
				new DirectedGraph_ReferenceBased_WithNodeList<Character, int>(segment.
				  Children, segment.GraphTopology);
			BeamSearch_ReferenceBased<Character, int, AverageConfidenceChar> pathFinder =
				new BeamSearch_ReferenceBased<Character, int, AverageConfidenceChar>(10, graph);
			pathFinder.FindPaths();
			IEnumerable<Path_ReferenceBased<Character, int, AverageConfidenceChar>> enumerationOfPaths =
				 (IEnumerable<Path_ReferenceBased<Character, int, AverageConfidenceChar>>)pathFinder.GetResultPaths();
			return enumerationOfPaths;
		}

		/// <summary>
		///   Proposing possible character paths using a graph
		///   inference algorithm.
		/// </summary>
		/// <param name="segment">
		///   Text line segment containing the character candidates.
		/// </param>
		/// <returns>
		///   Paths of best character candidates
		/// </returns>
		public IEnumerable<List<Character>> FindBestCharacterStrings(TextLineSegment segment)
		{
			DirectedGraph_ReferenceBased_WithNodeList<Character, int> graph = 
				new DirectedGraph_ReferenceBased_WithNodeList<Character, int>(segment.
				  Children, segment.GraphTopology);
			BeamSearch_ReferenceBased<Character, int, AverageConfidenceChar> pathFinder = 
				new BeamSearch_ReferenceBased<Character, int, AverageConfidenceChar>(10, graph);
			pathFinder.FindPaths();
			return pathFinder.GetResultDataPaths(); 
		}

		/// <summary>
		///   Proposing possible character proposal paths using a graph
		///   search algorithm. Generates a new proposal path graph including
		///   dictionary matches.
		///   Currently not used.
		/// </summary>
		/// <param name="segment">
		///   Text line segment containing the character candidates.
		/// </param>
		/// <returns>
		///   Paths of best character proposal candidates
		/// </returns>
		public IEnumerable<Path_ReferenceBased<CharacterProposalWithGraphInfo, int, AverageConfidenceProposal>>
						FindBestCharacterProposalPaths(TextLineSegment segment)
		{
			DirectedGraph_ReferenceBased_WithNodeList<CharacterProposalWithGraphInfo, int> graph =
				new DirectedGraph_ReferenceBased_WithNodeList<CharacterProposalWithGraphInfo, int>();
			CharGraphHelper.GenerateProposalGraph(segment.Characters, segment.GraphTopology, out graph);
			BeamSearch_ReferenceBased<CharacterProposalWithGraphInfo, int, AverageConfidenceProposal> pathFinder =
				new BeamSearch_ReferenceBased<CharacterProposalWithGraphInfo, int, AverageConfidenceProposal>(100, graph);
			pathFinder.FindPaths();
			return (IEnumerable<Path_ReferenceBased<CharacterProposalWithGraphInfo, int, AverageConfidenceProposal>>)pathFinder.GetResultPaths();
		}

		// called e.g. from SegmentContext(...) above:
		/// <summary>
		///   Proposing possible character proposal strings using a graph
		///   inference algorithm. Generates a new proposal graph including
		///   dictionary matches.
		/// </summary>
		/// <param name="segment">
		///   Text line segment containing the character candidates.
		/// </param>
		/// <returns>
		///   Strings of best character proposal candidates
		/// </returns>
		public IEnumerable<List<CharacterProposalWithGraphInfo>>
					FindBestCharacterProposalStrings(TextLineSegment segment)
		{
			if (segment.GraphTopology.Count == 0)
				segment.SetLinearTopology();

		  DirectedGraph_ReferenceBased_WithNodeList<CharacterProposalWithGraphInfo,
					 int> graph = new DirectedGraph_ReferenceBased_WithNodeList
					 <CharacterProposalWithGraphInfo, int>();
			CharGraphHelper.GenerateProposalGraph(segment.Characters,
																						segment.GraphTopology, out graph);
			// The beam width is 100 here, against 10 for the Character-based searches above.
			BeamSearch_ReferenceBased<CharacterProposalWithGraphInfo, int,
				PreferPdf_or_AverageConfidenceProposal> pathFinder = new
				BeamSearch_ReferenceBased<CharacterProposalWithGraphInfo,
				int, PreferPdf_or_AverageConfidenceProposal>(100, graph);
			pathFinder.FindPaths();

			IEnumerable<List<CharacterProposalWithGraphInfo>> paths =
					pathFinder.GetResultDataPaths();
			// The path dump is appended for every segment while TestOutputPathsFile is set.
			if (_resultCenter.TestOutputPathsFile != null)
			{
			  StreamWriter outStream = new StreamWriter(_resultCenter.TestOutputPathsFile, true); 
				PrintCharacterProposalPaths(pathFinder, outStream);
				outStream.Close();
			}
			return paths;
		}

		/// <summary>
		///   Fill graph with dictionary matches instead of "normal" table driven continuation.
		/// </summary>
		/// <param name="TextLineSegment">
		///   TextLineSegment which contains the Chracters from the Graph
		/// </param>
		/// <param name="DirectedGraph_ReferenceBased_WithNodeList CharacterGraph">
		///   Graph with Character (can be used to acess TextLineSegment)
		/// </param>
		/// <param name="DirectedGraph_ReferenceBased_WithNodeList ProposalGraph">
		///   Graph with CharacterProposals used to complete
		/// </param>
		/// <param name="Dictionary<int,int> indexTranslator">
		///   Used to translate Matches index to the right Character in the Graph
		/// </param>
		protected void GenerateProposalGraphIndicesOfDictionaryMatches(TextLineSegment segment,
					DirectedGraph_ReferenceBased_WithNodeList<Character, int> CharacterGraph,
					DirectedGraph_ReferenceBased_WithNodeList<CharacterProposalWithGraphInfo, int>
								ProposalGraph,
					Dictionary<int, int> indexTranslator)
		{
			if (CharacterGraph.IsEmpty() || ProposalGraph.IsEmpty())
				return;
			TextLine Line = segment.Parent as TextLine;
			if (Line != null)
			{
				int segmentindex = -1;
				int numberOfSegments = Line.GetNumberOfChildren();
				for (int i = 0; i < numberOfSegments; ++i)
				{
					TextLineSegment s = Line.GetChild(i) as TextLineSegment;
					if (s == segment)
					{
						segmentindex = i;
						break;
					}
				}
				if (segmentindex >= 0)
				{
					int DictResultCount = _resultCenter.IntermediateResults.DictionaryMatches.Count;
					for (int i = 0; i < DictResultCount; ++i)
					{
						DictionaryMatch dictResult = _resultCenter.IntermediateResults.DictionaryMatches[i];
						// The loop stops at the first match whose text length differs from its
						// index count, so later matches are not processed even if they are valid.
						if (dictResult.Match.Length != dictResult.CharGraphIndices.Count)
							break;
						if (dictResult.TextLineReference == Line &&
								dictResult.TextLineSegmentIndex == segmentindex)
						{
							string matchstring = dictResult.Match;
							int length = matchstring.Length;
							for (int index = 0; index < length; ++index)
							{
								char currchar = matchstring[index];
								// CharGraphIndices count the left space character as well, hence
								// the index is shifted by one before translation.
								int charindex = dictResult.CharGraphIndices[index];
								// do not count the char position because we have to skip left space character
								Character character = 
																	CharacterGraph.GetNode(indexTranslator[charindex - 1]).Data;
								CharacterProposal right = null; // look for exact match
								CharacterProposal wrong = null; // for interchanged right/wrong
								int proposalcount = character.GetNumberOfChildren();
								for (int prop = 0; prop < proposalcount; ++prop)
								{
									CharacterProposal cProposal =
										character.GetChild(prop) as CharacterProposal;
									if (cProposal != null)
									{
										// An exact code match is preferred; a match that differs
										// only in letter case is used only when no exact one
										// exists. If several fit, the last one found wins.
										if (cProposal.Code == currchar)
											right = cProposal;
										else if (Char.ToUpper(cProposal.Code) == Char.ToUpper(currchar))
											wrong = cProposal;
									}
								}
								if (right != null)
								{
									right.DictMatch = i;
									dictResult.ProposalGraphReferences.Add(right);
								}
								else if (wrong != null)
								{
									wrong.DictMatch = i;
									dictResult.ProposalGraphReferences.Add(wrong);
								}
							}
						}
					}
				}
			}
			// Nodes 0 and 1 are skipped; costs are set from total confidence only for nodes from
			// index 2 onwards.
			for (int nodeindex = 2;
				   nodeindex < ProposalGraph.GetTotalNumberOfNodes();
				   ++nodeindex)
			{
				CharacterProposalWithGraphInfo proposalnode =
					ProposalGraph.GetNode(nodeindex).Data;
				ProposalGraph.GetNode(nodeindex).Costs =
					proposalnode.GetTotalConfidence();
			}
		}
		
		/// <summary>
		///   Printing best character proposal paths.
		///   (Used to print proposal paths to file)
		/// </summary>
		/// <param name="pathFinder">
		///   Path finder for the character proposal paths.
		/// </param>
		/// <param name="outputFile">
		///   File to print proposal paths to.
		/// </param>
		private static void
			PrintCharacterProposalPaths(
									BeamSearch_ReferenceBased
									<CharacterProposalWithGraphInfo,
									int, PreferPdf_or_AverageConfidenceProposal> pathFinder
									, StreamWriter outputFile)
		{
			IEnumerable<IPath<CharacterProposalWithGraphInfo, int,
				PreferPdf_or_AverageConfidenceProposal>>
				paths = pathFinder.GetResultPaths();

			outputFile.Write("\n\nNext segment:");

			int counter = 0;
			foreach (IPath<CharacterProposalWithGraphInfo, int,
				PreferPdf_or_AverageConfidenceProposal> temppath in paths)
			{
				Path_ReferenceBased<CharacterProposalWithGraphInfo, int,
					PreferPdf_or_AverageConfidenceProposal> path =
					(Path_ReferenceBased<CharacterProposalWithGraphInfo, int,
					PreferPdf_or_AverageConfidenceProposal>)temppath;
				outputFile.Write("\nAlternative {0}:", counter);
				List<CharacterProposalWithGraphInfo> characterSequence =
					 path.GetPathAsDataSequence();
				if (characterSequence != null && characterSequence.Count > 0)
				{
					outputFile.Write("  Total quality {0}.\n",
						path.Infos.GetTotalQuality());
					outputFile.Write(path.Infos.ToString() + "\n");
				}
				// characterSequence is tested for null above but still enumerated here, so a null
				// sequence throws at this point.
				foreach (CharacterProposalWithGraphInfo characterProposalWithGraphInfo in characterSequence)
				{
					Character parentCharacter = characterProposalWithGraphInfo.ParentCharacter;
					if (characterProposalWithGraphInfo.IsSpace())
					{
						outputFile.Write(" Blank ({0}/{1}/{2}-{3})\n",
							characterProposalWithGraphInfo.CodeSource,
							characterProposalWithGraphInfo.GetTotalConfidence(),
							parentCharacter.Geometry.TopLeft.X,
							parentCharacter.Geometry.TopRight.X
						);
					}
					else
					{
						outputFile.Write(" {0}/0x{1:X} ({2}/{3}/{4}-{5})\n",
							characterProposalWithGraphInfo.Code,
							(ushort)characterProposalWithGraphInfo.Code,
							characterProposalWithGraphInfo.CodeSource,
							characterProposalWithGraphInfo.GetTotalConfidence(),
							parentCharacter.Geometry.TopLeft.X,
							parentCharacter.Geometry.TopRight.X
						);
					}
				}
				counter++;
			}
		}
	} 
}
