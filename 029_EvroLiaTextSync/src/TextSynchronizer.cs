/*
 * Pairs the characters of two recognitions of the same page, list A and list B, by geometric
 * overlap, and then merges or inserts them into the text line segments of A. FindTwins visits each
 * B character, gets the A indices that overlap it from FindAllOverlappingChars, and links one or
 * more of them as mutual twins through ConnectTwins or CheckMultipleTwins. FindAllOverlappingChars
 * keeps a search cursor in _lastUsedCharNoA that carries over from one B character to the next,
 * and FindTwins resets it to -1 whenever nothing overlaps. SyncronizeCharactersCase_1 then takes
 * an A character that has twins and either merges a strict 1:1 pair or hands the case to the
 * segmentation, mixed-mode or broken-line handlers. SyncronizeCharactersCase_2 takes the B
 * characters that have no twin and inserts them at the start or end of the neighbouring A segment.
 */
using System;
using System.Collections.Generic;
using EvroLia.DocumentObjects;
using EvroLia.DocumentObjects.Generic;
using EvroLia.Graph;
using EvroLia.Geometry;
using EvroLia.TextSync.Find;
using EvroLia.TextSync.Check;
using EvroLia.TextSync.Auxiliary;
using EvroLia.TextSync.Worker;

namespace EvroLia.TextSync
{
	public partial class TextSynchronizer
	{
		private static string _traceDir;

		private int _segmNoA;
		private int _lineNoA;
		private int _blockNoA;
		private bool _textLineMode;

		/// <summary>
		/// Tries the rules in order for each B index: a single free overlap, then the min-overlap
		/// rules, then an unused A with an equal proposal code, then the first A without twins.
		/// Once a rule connects, the later ones are skipped.
		/// </summary>
		private void FindTwins()
		{
			List<int> ovelapList = null;

			for (int charNo2 = 0; charNo2 < _syncCharactersB.Count; charNo2++)
			{
				// The call also moves _lastUsedCharNoA to the last A index it adds, so the next B
				// character starts its search near this one.
				ovelapList = FindAllOverlappingChars(charNo2);

				if (ovelapList.Count > 0)
				{
					// Checking multi-overlaplist: ' ' - ' ' _charB_2 _'a'-'a' _charB_1
					// --> remove the space in group
					TextSyncAuxiliary.RemoveMultiOverlappingSpace(ref _syncCharactersA, ref _syncCharactersB, ref ovelapList, charNo2);

					// check if there are chars in Syncgroup which minimal overlaps with the _charB[charNo_2]
					// and have the same char code
					List<int> minOverlapList = TextSyncFind.FindMinOverlappingChars(ref _syncCharactersA, ref _syncCharactersB, ref ovelapList, charNo2);
					// step 1 #### min overlapping Char

					if (ovelapList.Count == 1 && minOverlapList.Count == 1 && _syncCharactersA[ovelapList[0]].Twins.Count == 0)
					{
						ConnectTwins(ovelapList[0], charNo2);
					}
					else
					{
						if (minOverlapList.Count > 0)
						{
							// charNo2 is passed by ref because CheckMultipleTwins may pair two
							// consecutive B characters and advance it by one, so the for loop then
							// steps past the B character already paired.
							CheckMultipleTwins(ref charNo2, ref ovelapList, ref minOverlapList);
						}
						else
						{
							if (ovelapList.Count == 1 && _syncCharactersA[ovelapList[0]].Twins.Count == 0)
							{
								ConnectTwins(ovelapList[0], charNo2);
							}
							else
							{
								// step 2 ### search for unused Char with same code
								bool charsConnected = false;
								for (int i = 0; !charsConnected && i < ovelapList.Count; i++)
								{
									int charNo_1 = ovelapList[i];
									if (_syncCharactersA[charNo_1].IsNotUsed &&
										_syncCharactersA[charNo_1].SourceCharacter != null && TextSyncCheck.IsEqualCharProposalCode(_syncCharactersB[charNo2].SourceCharacter, _syncCharactersA[charNo_1].SourceCharacter))
									{
										// Two spaces are not paired here even when their codes
										// match, but step 3 can still connect them if the A space
										// has no twins.
										if (!(_syncCharactersB[charNo2].IsSpace && _syncCharactersA[charNo_1].IsSpace))
										{
											ConnectTwins(charNo_1, charNo2);
											charsConnected = true;
										}
									}
								}

								// step 3 ### search for the first unused Char
								for (int i = 0; !charsConnected && i < ovelapList.Count; i++)
								{
									if (_syncCharactersA[ovelapList[i]].Twins.Count == 0)
									{
										ConnectTwins(ovelapList[i], charNo2);
										charsConnected = true;
									}
								}
							}
						}
					}
					ovelapList.Clear();
				}
				else
				{
					// With no overlap the cursor is cleared, so the next B character is searched
					// from the start of list A.
					_lastUsedCharNoA = -1;
				}
			}
		}

		/// <summary>
		/// Handles several min-overlapping A candidates. Example: minOverlap [5,6], A5 matching B k
		/// and A6 matching B k+1 gives A5–Bk and A6–Bk+1, and syncCharNoB becomes k+1.
		/// </summary>
		private void CheckMultipleTwins(ref int syncCharNoB, ref List<int> overlapListNoA, ref List<int> minOverlapListNoA)
		{
			if (minOverlapListNoA.Count == 2 && syncCharNoB < _syncCharactersB.Count - 1 &&
				TextSyncCheck.IsEqualCharProposalCode(_syncCharactersA[minOverlapListNoA[0]].SourceCharacter, _syncCharactersB[syncCharNoB].SourceCharacter) &&
				TextSyncCheck.IsEqualCharProposalCode(_syncCharactersA[minOverlapListNoA[1]].SourceCharacter, _syncCharactersB[syncCharNoB + 1].SourceCharacter))
			{
				ConnectTwins(minOverlapListNoA[0], syncCharNoB);
				syncCharNoB++;
				ConnectTwins(minOverlapListNoA[1], syncCharNoB);
			}
			else
			{
				// Covers two overlapping A characters whose codes match the previous and the
				// current B while the single min-overlap A does not match the current B. Only the
				// second overlap is connected, because the first belongs to B k-1.
				if (overlapListNoA.Count == 2 && minOverlapListNoA.Count == 1 && syncCharNoB > 0 &&
					TextSyncCheck.IsEqualCharProposalCode(_syncCharactersA[overlapListNoA[0]].SourceCharacter, _syncCharactersB[syncCharNoB - 1].SourceCharacter) &&
					TextSyncCheck.IsEqualCharProposalCode(_syncCharactersA[overlapListNoA[1]].SourceCharacter, _syncCharactersB[syncCharNoB].SourceCharacter) &&
					!TextSyncCheck.IsEqualCharProposalCode(_syncCharactersA[minOverlapListNoA[0]].SourceCharacter, _syncCharactersB[syncCharNoB].SourceCharacter))
				{
					ConnectTwins(overlapListNoA[1], syncCharNoB);
				}
				else
				{
					// skip chars whose twins have the same character code
					int i = 0;
					// Skips the leading min-overlap entries for which IsTwinSameCode holds. If
					// every entry qualifies, the index falls back to 0 so that at least one A
					// still gets connected.
					while (i < minOverlapListNoA.Count && TextSyncCheck.IsTwinSameCode(_syncCharactersA[minOverlapListNoA[i]], ref _syncCharactersB))
					{
						i++;
					}
					if (i == minOverlapListNoA.Count)
					{
						i = 0;
					}

					int charNo_1 = minOverlapListNoA[i];
					int nextCharNo_1 = minOverlapListNoA[i] + 1;
					// Special case with a single min-overlap A and a B that is a single-proposal
					// space: if the A right after it is a twin-less single-proposal space, that
					// space becomes the twin instead.
					if (minOverlapListNoA.Count == 1 && syncCharNoB >= 0 && syncCharNoB < _syncCharactersB.Count && _syncCharactersB[syncCharNoB].SourceCharacter != null &&
						_syncCharactersB[syncCharNoB].SourceCharacter.Proposals.Count == 1 && _syncCharactersB[syncCharNoB].SourceCharacter.Proposals[0].Code == ' ' &&
						nextCharNo_1 >= 0 && nextCharNo_1 < _syncCharactersA.Count && _syncCharactersA[nextCharNo_1].SourceCharacter != null && _syncCharactersA[nextCharNo_1].Twins.Count == 0 &&
						_syncCharactersA[nextCharNo_1].SourceCharacter.Proposals.Count == 1 && _syncCharactersA[nextCharNo_1].SourceCharacter.Proposals[0].Code == ' ')
					{
						charNo_1 = nextCharNo_1;
						ConnectTwins(charNo_1, syncCharNoB);
					}
					else
					{
						// Connects every min-overlap A from i to the end of the list to this B, so
						// entries skipped by the loop above are not connected.
						while (i < minOverlapListNoA.Count)
						{
							charNo_1 = minOverlapListNoA[i];

							if (_syncCharactersA[charNo_1].Twins.Count > 0)  // Split of [a,b,1](B) / [1](A) -> [a](A), [b,1](B) / [1](A)
							{
								int twiNo = 0;
								// twiNo stays where it is after a split, so the loop ends only
								// when SplitTwins takes that entry out of the Twins list.
								while (twiNo < _syncCharactersA[charNo_1].Twins.Count)
								{
									int charNo_2 = _syncCharactersA[charNo_1].Twins[twiNo];
									if (_syncCharactersB[charNo_2].Twins.Count > 1 &&
										!TextSyncCheck.IsCharMinOverlap(_syncCharactersA[charNo_1], _syncCharactersB[charNo_2]) &&
										!TextSyncCheck.IsEqualCharProposalCode(_syncCharactersA[charNo_1].SourceCharacter, _syncCharactersB[charNo_2].SourceCharacter))
									{
										SplitTwins(charNo_1, charNo_2); // Split of [a,b,1](B) / [1](A) -> [a](A), [b,1](B) / [1](A)
									}
									else
									{
										twiNo++;
									}
								}
							}
							ConnectTwins(charNo_1, syncCharNoB);
							i++;
						}
					}
				}
			}
		}

		/// <summary>
		/// Returns the overlapping A indices in ascending order, with the first hit as the start. A
		/// cursor of -1, or a writing direction that differs from the B character, forces a full
		/// scan from index 0.
		/// </summary>
		private List<int> FindAllOverlappingChars(int syncCharNoB)
		{
			List<int> overlapList = new List<int>();

			int foundCharNoA = _lastUsedCharNoA;
			int lastCharNoA = -1;

			// Check written direction -> if directions are unequal -> set start sync-char for right to left direction
			if ((_lastUsedCharNoA < 0) ||
				((_syncCharactersA[_lastUsedCharNoA].SourceCharacter != null) && (_syncCharactersB[syncCharNoB].SourceCharacter != null) &&
				(_syncCharactersA[_lastUsedCharNoA].SourceCharacter.Geometry.GetDirection() != _syncCharactersB[syncCharNoB].SourceCharacter.Geometry.GetDirection())))
			{
				int charNoA = 0;
				while ((charNoA < _syncCharactersA.Count) && (!TextSyncCheck.IsSyncCharOverlap(_syncCharactersA[charNoA], _syncCharactersB[syncCharNoB])))
				{
					charNoA++;
				}
				if(charNoA == _syncCharactersA.Count)
				{
					// no overlapping sync-character found
					return overlapList;
				} 
				foundCharNoA = charNoA;
			}
			else
			{
				int charNoA = _lastUsedCharNoA;

				// search in segm left side whether letters are left above -> start with first left position 
				foundCharNoA = -1;
				// Moves back while the previous A character starts further right, so that scanning
				// begins at the leftmost position of that run.
				while ((charNoA > 0) && (_syncCharactersA[charNoA].Left < _syncCharactersA[charNoA - 1].Left))
				{
					charNoA--;
				}
				// Walks backwards while the A bottom is still greater than the B top. Each overlap
				// overwrites the cursor, so it ends on the lowest overlapping index in that range.
				while ((charNoA >= 0) && (_syncCharactersA[charNoA].Bottom > _syncCharactersB[syncCharNoB].Top))
				{
					if (TextSyncCheck.IsSyncCharOverlap(_syncCharactersA[charNoA], _syncCharactersB[syncCharNoB]))
					{
						_lastUsedCharNoA = charNoA;
					}
					charNoA--;
				}

				charNoA = _lastUsedCharNoA;
				if (charNoA < _syncCharactersA.Count)
				{
					if (TextSyncCheck.IsSyncCharOverlap(_syncCharactersA[charNoA], _syncCharactersB[syncCharNoB]))
					{
						foundCharNoA = charNoA;
					}
					else
					{
						// When the cursor character no longer overlaps, the forward search is
						// limited to the rest of its segment. If the cursor is already the
						// segment's last character, the search runs to the end of the text line
						// instead.
						_lastUsedCharNoA = -1;
						// search segm-wise for the next charsB
						lastCharNoA = TextSyncFind.FindLastSyncCharNoInSegment(ref _syncCharactersA, charNoA);
						if (charNoA == lastCharNoA && foundCharNoA < 0)
						{
							lastCharNoA = TextSyncFind.FindLastSyncCharNoInTextLine(ref _syncCharactersA, charNoA);
						}
						for (; charNoA <= lastCharNoA && foundCharNoA < 0; charNoA++)
						{
							if (TextSyncCheck.IsSyncCharOverlap(_syncCharactersA[charNoA], _syncCharactersB[syncCharNoB]))
							{
								foundCharNoA = charNoA;
							}
						}
					}
				}
				// As a last resort the whole list A is scanned, and an empty list is returned if
				// nothing overlaps.
				if (foundCharNoA < 0)
				{
					// search line-wise for the next charsA
					charNoA = 0;
					while (charNoA < _syncCharactersA.Count && !TextSyncCheck.IsSyncCharOverlap(_syncCharactersA[charNoA], _syncCharactersB[syncCharNoB]))
					{
						charNoA++;
					}
					if (charNoA == _syncCharactersA.Count)
					{
						// no overlapping sync-character found
						return overlapList;
					}
					foundCharNoA = charNoA;
				}
			}

			if (foundCharNoA >= 0)
			{
				overlapList.Add(foundCharNoA);
				_lastUsedCharNoA = foundCharNoA;

				lastCharNoA = TextSyncFind.FindLastSyncCharNoInTextLine(ref _syncCharactersA, foundCharNoA);
				// Within the start line only a run of consecutive overlaps is collected: the first
				// miss sets i to lastCharNoA and ends the loop.
				for (int i = foundCharNoA + 1; i <= lastCharNoA; i++)
				{
					if (TextSyncCheck.IsSyncCharOverlap(_syncCharactersA[i], _syncCharactersB[syncCharNoB]))
					{
						overlapList.Add(i);
						_lastUsedCharNoA = i;
					}
					else
					{
						// end possible overlaps

						i = lastCharNoA;
					}
				}

				// Following text lines are searched as long as their first character's Top lies
				// above the B bottom. In those lines every overlap is added, not just a run.
				if (lastCharNoA > 0)
				{
					int noOfFirstLine = lastCharNoA + 1;
					while (noOfFirstLine < _syncCharactersA.Count && _syncCharactersA[noOfFirstLine].Top < _syncCharactersB[syncCharNoB].Bottom)
					{
						// m starts right after the previous line's last index, so no A index is
						// checked twice.
						int m = lastCharNoA + 1;
						lastCharNoA = TextSyncFind.FindLastSyncCharNoInTextLine(ref _syncCharactersA, noOfFirstLine);
						for (; m <= lastCharNoA; m++)
						{
							if (TextSyncCheck.IsSyncCharOverlap(_syncCharactersA[m], _syncCharactersB[syncCharNoB]))
							{
								overlapList.Add(m);
								_lastUsedCharNoA = m;
							}
						}
						noOfFirstLine = lastCharNoA + 1;
					}
				}
			}
			return overlapList;
		}

		/// <summary>
		/// Returns the distinct segments of the given twin indices, in the order of first
		/// appearance, comparing with List.Contains.
		/// </summary>
		private List<TextLineSegment> getSegmentsOfTwins(List<int> twins, List<SyncCharacter> syncCharacters)
		{
			List<TextLineSegment> segmList = new List<TextLineSegment>();
			foreach (int twin in twins)
			{
				TextLineSegment seg = syncCharacters[twin].SourceTextLineSegment;
				if (!segmList.Contains(seg))
				{
					segmList.Add(seg);
				}
			}
			return segmList;
		}

		/// <summary>
		/// Links the A character with every B character in segmB that overlaps it, adding each
		/// index to both twin lists.
		/// </summary>
		private void findTwinCharsInTwinSegment(int charNoA, TextLineSegment segmB)
		{
			TextLineSegment segmA = _syncCharactersA[charNoA].SourceTextLineSegment;
			for (int i = 0; i < _syncCharactersB.Count; i++)
			{
				if ((_syncCharactersB[i].SourceTextLineSegment == segmB) &&
					(TextSyncCheck.IsSyncCharOverlap(_syncCharactersA[charNoA], _syncCharactersB[i]))
					)
				{
					_syncCharactersA[charNoA].Twins.Add(i);
					_syncCharactersB[i].Twins.Add(charNoA);
				}
			}
		}

		/// <summary>
		/// Returns the B segment of the first A character in the same segment as charNoA that forms
		/// a strict 1:1 twin pair, or null if there is none.
		/// </summary>
		private TextLineSegment findPairOfSegmentsWithOneTwin(int charNoA)
		{
			TextLineSegment segmA = _syncCharactersA[charNoA].SourceTextLineSegment;

			for (int i = 0; i < _syncCharactersA.Count; i++)
			{
				if ((_syncCharactersA[i].Twins.Count == 1) && (_syncCharactersA[i].SourceTextLineSegment == segmA))
				{
					int twinCharNoB = _syncCharactersA[i].Twins[0];
					if (_syncCharactersB[twinCharNoB].Twins.Count == 1)
					{
						TextLineSegment segmB = _syncCharactersB[twinCharNoB].SourceTextLineSegment;
						return segmB;
					}
				}
			}
			return null;
		}

		/// <summary>
		/// Searches backwards and then forwards from charNo1 within its segment for a strict 1:1
		/// pair. It returns the partner's segment and sets twinNo2. Pairs whose partner has a null
		/// segment are passed over, but twinNo2 keeps the last partner it found even when null is
		/// returned.
		/// </summary>
		private TextLineSegment getBestTwinSegment(int charNo1,
			ref List<SyncCharacter> syncCharacters1,
			ref List<SyncCharacter> syncCharacters2, ref int twinNo2)
		{
			TextLineSegment segm = null;
			TextLineSegment segm1 = syncCharacters1[charNo1].SourceTextLineSegment;
			// first search backwards, if there is a char1 in segm1 with one found twin char2 in segm2
			int i = charNo1 - 1;
			while (i >= 0 && segm == null)
			{
				if (syncCharacters1[i].Twins.Count == 1 && syncCharacters1[i].SourceTextLineSegment == segm1 &&
					syncCharacters2[syncCharacters1[i].Twins[0]].Twins.Count == 1)
				{
					twinNo2 = syncCharacters1[i].Twins[0];
					segm = syncCharacters2[twinNo2].SourceTextLineSegment;
					if (segm == null) // first calbrated segment will has charNo2 == -1 and segm = null
					{
						i--;
					}
				}
				else
				{
					i--;
				}
			}
			// if there are no twin chars in segm1 before searching char1, 
			// then search forward, if there is a char1 in segm1 with one found twin char2 in segm2
			if (segm == null)
			{
				i = charNo1 + 1;
				while (i < syncCharacters1.Count && segm == null)
				{
					if (syncCharacters1[i].Twins.Count == 1 && syncCharacters1[i].SourceTextLineSegment == segm1 &&
						syncCharacters2[syncCharacters1[i].Twins[0]].Twins.Count == 1)
					{
						twinNo2 = syncCharacters1[i].Twins[0];
						segm = syncCharacters2[twinNo2].SourceTextLineSegment;
						if (segm == null) // first calbrated segment will has charNo2 == -1 and segm = null
						{
							i++;
						}
					}
					else
					{
						i++;
					}
				}
			}
			return segm;
		}

		/// <summary>
		/// Adds to segmList1, without duplicates, the segments of all twins of the characters in
		/// each segment of segmList2. For each segment it starts at the first character with a twin
		/// and stops at the first character of another segment, so it expects a segment's
		/// characters to be contiguous.
		/// </summary>
		private void GetCorrespondingSegments(ref List<TextLineSegment> segmList1,
			ref List<SyncCharacter> _syncCharacters1, ref List<SyncCharacter> _syncCharacters2, ref List<TextLineSegment> segmList2)
		{
			foreach (TextLineSegment segm2 in segmList2)
			{
				int charNo2 = TextSyncAuxiliary.GetCharIndexOfSegmentWithTwin(ref _syncCharacters2, 0, segm2); // retrieve first char with twin
				if (charNo2 >= 0)
				{
					while (charNo2 < _syncCharacters2.Count && _syncCharacters2[charNo2].SourceTextLineSegment == segm2)
					{
						foreach (int twinNo1 in _syncCharacters2[charNo2].Twins)
						{
							TextLineSegment segm1 = _syncCharacters1[twinNo1].SourceTextLineSegment;
							if (!segmList1.Contains(segm1))
							{
								segmList1.Add(segm1);
							}
						}
						charNo2++;
					}
				}
			}
		}

		/// <summary>
		/// Needs a non-empty segmList. Returns the first character index of the listed segment with
		/// the smallest SegmNo and sets segm to it. Example: [S3, S1] with SegmNo 3 and 1 returns
		/// the first index of S1. If segmList[0] is not found, it returns that negative index with
		/// segm null.
		/// </summary>
		private int GetNextSegmFromList(
			ref List<SyncCharacter> syncCharList,
			List<TextLineSegment> segmList,
			ref TextLineSegment segm)
		{
			segm = null;

			int charNo = TextSyncAuxiliary.GetCharIndexOfSegment(ref syncCharList, 0, segmList[0]);
			if (charNo < 0)
			{
				return charNo;
			}

			int nextSegmNo = charNo;
			int segmNo = syncCharList[charNo].SegmNo;
			segm = segmList[0];
			for (int i = 1; i < segmList.Count; i++)
			{
				charNo = TextSyncAuxiliary.GetCharIndexOfSegment(ref syncCharList, 0, segmList[i]);
				if (charNo >= 0 && syncCharList[charNo].SegmNo < segmNo)
				{
					nextSegmNo = charNo;
					segmNo = syncCharList[charNo].SegmNo;
					segm = segmList[i];
				}
			}
			return nextSegmNo;
		}

		/// <summary>
		/// Requires at least one twin on the A character. It returns the A index at which
		/// processing ended, which can lie beyond the input when several A characters are consumed.
		/// </summary>
		private int SyncronizeCharactersCase_1(int syncCharNoA)
		{
			int syncCharNoB = _syncCharactersA[syncCharNoA].Twins[0];
			// Only an unused B whose only twin is this A counts as a clean 1:1 pair. B's proposals
			// are added to A, and both characters are marked used.
			if (_syncCharactersB[syncCharNoB].IsNotUsed && _syncCharactersB[syncCharNoB].Twins.Count == 1 && _syncCharactersB[syncCharNoB].Twins[0] == syncCharNoA)
			{
				_syncCharactersA[syncCharNoA].SourceCharacter.Merge(_syncCharactersB[syncCharNoB].SourceCharacter, MergeStrategy.ADD_PROPOSAL);
				_syncCharactersA[syncCharNoA].SetUsed();
				_syncCharactersB[syncCharNoB].SetUsed();
			}
			else
			{
				// special case: character B is space and bigger than the neighbouring A characters -> try to search the "right" spaces in text line segment A
				if (_syncCharactersB[syncCharNoB].Twins.Count > 1 && _syncCharactersB[syncCharNoB].IsSpace)
				{
					if (TextSyncAuxiliary.AdjustNonSpaceTwins(ref _syncCharactersA, ref _syncCharactersB, syncCharNoB))
					{
						// After AdjustNonSpaceTwins has changed the twin lists, the index one
						// below the input is returned and nothing is merged.
						return syncCharNoA - 1;
					}
				}
				// Takes the same-line route when the A character is not broken across lines or its
				// twin segment is the same. Otherwise only twins that all lie in one block are
				// handled, through case 8 or case 6.
				if (!TextSyncCheck.IsLineBrokenToLines(ref _syncCharactersA, syncCharNoA, ref _syncCharactersB) ||
					TextSyncCheck.CheckSameTwinSegment(ref _syncCharactersA, syncCharNoA, ref _syncCharactersB, syncCharNoB))
				{
					if (_syncCharactersB[syncCharNoB].Twins.Count > 0 && TextSyncCheck.CheckAllTwinsInSameSegment(ref _syncCharactersA, _syncCharactersB[syncCharNoB].Twins))
					{
						List<int> usedBCharsNo = new List<int>();
						List<int> usedACharsNo = new List<int>();
						usedBCharsNo.Add(syncCharNoB);
						usedACharsNo.Add(syncCharNoA);
						Character circle = _syncCharactersA[syncCharNoA].SourceCharacter;
						Character lastProcessedCharacter = circle;

						// Walks B's further twins while each lies in the same segment, has this B
						// as its first twin and is exactly the next A index. It accepts an A with
						// one twin, or with two twins when the second is B+1 and B+1 also has two
						// twins. Example: B twins [4,5,6] starting at A4 ends with syncCharNoA =
						// 6.
						int i = 1;
						while (i < _syncCharactersB[syncCharNoB].Twins.Count)
						{
							int nextCharA = _syncCharactersB[syncCharNoB].Twins[i];
							if ((_syncCharactersA[syncCharNoA].SourceTextLineSegment == _syncCharactersA[nextCharA].SourceTextLineSegment) &&
								(_syncCharactersA[nextCharA].Twins[0] == syncCharNoB) && (nextCharA == syncCharNoA + 1))
							{
								if (_syncCharactersA[nextCharA].Twins.Count == 1)
								{
									syncCharNoA = nextCharA;
									lastProcessedCharacter = _syncCharactersA[nextCharA].SourceCharacter;
									usedACharsNo.Add(nextCharA);
									i++;
								}
								else if (_syncCharactersA[nextCharA].Twins.Count == 2 &&
										_syncCharactersA[nextCharA].Twins[1] == syncCharNoB + 1 && _syncCharactersB[syncCharNoB + 1].Twins.Count == 2)
								{
									syncCharNoA = nextCharA;
									lastProcessedCharacter = _syncCharactersA[nextCharA].SourceCharacter;
									usedACharsNo.Add(nextCharA);
									i++;
								}
								else
								{
									i = _syncCharactersB[syncCharNoB].Twins.Count;
								}
							}
							else
							{
								i = _syncCharactersB[syncCharNoB].Twins.Count;
							}
						}

						// When several A characters cover one unused B, a copy of B is inserted
						// into the A segment as an alternative segmentation spanning circle to
						// lastProcessedCharacter, and all the characters involved are marked used.
						if (usedBCharsNo.Count == 1 && lastProcessedCharacter != circle && _syncCharactersB[syncCharNoB].IsNotUsed)   // 1:n -> insert alternative character segmentation
						{
							TextLineSegment SegmA = _syncCharactersA[syncCharNoA].SourceTextLineSegment;
							if (SegmA != null)
							{
								SyncCharacter NewSyncChar = TextSyncAuxiliary.CloneSyncChar(ref _syncCharactersA, ref _syncCharactersB, usedBCharsNo[0], true, _syncCharactersA[syncCharNoA].SegmNo, _syncCharactersA[syncCharNoA].LineNo, _syncCharactersA[syncCharNoA].BlockNo);
								List<Character> AdditionalChars = new List<Character>();
								AdditionalChars.Add(NewSyncChar.SourceCharacter);
								_syncCharactersA[syncCharNoA].SetUsed();
								SegmA.InsertSegmentationAlternative(AdditionalChars, circle, lastProcessedCharacter);
								foreach (int i1 in usedACharsNo)
								{
									_syncCharactersA[i1].SetUsed();
								}
								_syncCharactersB[syncCharNoB].SetUsed();
							}
						}
						else
						{
							// In every other case the mixed-mode worker decides the A index, and
							// that index is marked used together with B.
							syncCharNoA = TextSyncWorker.AddMixedModeCharsToSegm(ref _syncCharactersA, ref _syncCharactersB, syncCharNoA);
							_syncCharactersA[syncCharNoA].SetUsed();
							_syncCharactersB[syncCharNoB].SetUsed();
						}
					}
					else
					{
						// B's twins are spread over several A segments of one line, so the
						// character-broken-to-segments handler takes over.
						syncCharNoA = Case4CharacterBrokenToSegments(syncCharNoA, syncCharNoB);
					}
				}
				else if (TextSyncCheck.CheckAllTwinsInSameBlock(ref _syncCharactersA, _syncCharactersB[syncCharNoB].Twins))
				{
					if (IsCase8(syncCharNoA, syncCharNoB))
					{
						syncCharNoA = Case8CharacterBrokenToLines(syncCharNoA, syncCharNoB);
					}
					else
					{
						syncCharNoA = Case6CharacterBrokenToLines(syncCharNoA, syncCharNoB);
					}
				}
			}
			return syncCharNoA;
		}

		/// <summary>
		/// Linear membership test: true as soon as No occurs in twinList, false for an empty list.
		/// </summary>
		private bool IsNoInTwinList(int No, List<int> twinList)
		{
			foreach (int i in twinList)
			{
				if (i == No)
				{
					return true;
				}
			}
			return false;
		}

		private void SyncronizeCharactersCase_2(bool emptySegm)
		{
			// workCase2 may move syncCharNoB to the last B character it inserted, so those
			// characters are not visited again.
			for (int syncCharNoB = 0; syncCharNoB < _syncCharactersB.Count; syncCharNoB++)
			{
				if (_syncCharactersB[syncCharNoB].Twins.Count == 0 && !_syncCharactersB[syncCharNoB].IsUsed)
				{
					workCase2(ref syncCharNoB, emptySegm);
				}
			}
		}

		private void workCase2(ref int syncCharNoB, bool emptySegm)
		{
			// Skips B characters that are used, lack a segment, line or block, or whose page is
			// the A page.
			if (_syncCharactersB[syncCharNoB].IsUsed ||
					_syncCharactersB[syncCharNoB].SourceTextLineSegment == null || _syncCharactersB[syncCharNoB].SourceTextLine == null || _syncCharactersB[syncCharNoB].SourceTextBlock == null ||
					(_syncCharactersB[syncCharNoB].SourcePage != null && _syncCharactersB[syncCharNoB].SourcePage == _textPageA))
			{
				return;
			}

			// Both neighbour indices point into list B, and their twins locate the A segment that
			// receives the insertion.
			int preCharNoA = TextSyncFind.FindPrevSyncCharInSameTextLineSegment(ref _syncCharactersB, syncCharNoB);
			int succCharNoA = TextSyncFind.FindSuccSyncCharInSameTextLineSegment(ref _syncCharactersB, syncCharNoB);

			// With only a predecessor, a successor is looked for within A's segment.
			if ((preCharNoA >= 0) && (succCharNoA < 0))
			{
				succCharNoA = TextSyncFind.FindSuccCharNoBInSegmA(ref _syncCharactersA, ref _syncCharactersB, preCharNoA);
			}

			if ((preCharNoA >= 0) && (succCharNoA >= 0))
			{
				workPreAndSucCharacters(ref syncCharNoB, succCharNoA, preCharNoA);
			}
			else if ((preCharNoA < 0) && (succCharNoA >= 0))
			{
				int twiSyncCharNoA = _syncCharactersB[succCharNoA].Twins[0];
				int addSegmNoA = _syncCharactersA[twiSyncCharNoA].SegmNo;
				int addLineNoA = _syncCharactersA[twiSyncCharNoA].LineNo;
				int addBlockNoA = _syncCharactersA[twiSyncCharNoA].BlockNo;

				TextLineSegment circleSegmA = _syncCharactersA[twiSyncCharNoA].SourceTextLineSegment;
				if (circleSegmA == null)
				{
					return;
				}
				DirectedGraph_ReferenceBased_WithNodeList<Character, int> thisGraph = new DirectedGraph_ReferenceBased_WithNodeList<Character, int>(circleSegmA.Children, circleSegmA.GraphTopology);

				if ((thisGraph.Start.Successors.Count > 0 && thisGraph.Start.Successors[0].Data == _syncCharactersA[twiSyncCharNoA].SourceCharacter) ||
					!workSucCharactersB(ref syncCharNoB, succCharNoA, twiSyncCharNoA, addSegmNoA, addLineNoA, addBlockNoA))
				{
					List<Character> addChars = new List<Character>();

					int lastAddCharNoB = TextSyncWorker.AddCharsWithoutTwinToList(_syncCharactersB, _syncCharactersA, syncCharNoB,
						succCharNoA - 1, addChars, addSegmNoA, addLineNoA, addBlockNoA);

					if (lastAddCharNoB > syncCharNoB)
					{
						syncCharNoB = lastAddCharNoB;
					}

					if (addChars.Count > 0)
					{
						circleSegmA.InsertAdditionalStartCharacters(addChars);
					}
				}
			}
			else if (preCharNoA >= 0 && succCharNoA < 0)
			{
				// With only a predecessor, the run from pre+1 to the end of the twinless stretch
				// is appended as end characters of the A segment.
				int twiCharNoA = _syncCharactersB[preCharNoA].Twins[0];
				int segmNoA = _syncCharactersA[twiCharNoA].SegmNo;
				int lineNoA = _syncCharactersA[twiCharNoA].LineNo;
				int blockNoA = _syncCharactersA[twiCharNoA].BlockNo;
				TextLineSegment circleSegmA = _syncCharactersA[twiCharNoA].SourceTextLineSegment;
				if (circleSegmA == null)
				{
					return;
				}
				List<Character> addChars = new List<Character>();
				int lastCharNo = findLastCase2CharNoB(syncCharNoB);

				int lastAddCharNoB = TextSyncWorker.AddCharsWithoutTwinToList(_syncCharactersB, _syncCharactersA, preCharNoA + 1,
					lastCharNo, addChars, segmNoA, lineNoA, blockNoA);

				if (lastAddCharNoB > syncCharNoB)
				{
					syncCharNoB = lastAddCharNoB;
				}
				if (addChars.Count > 0)
				{
					circleSegmA.InsertAdditionalEndCharacters(addChars);
					succCharNoA = TextSyncFind.FindSuccSyncCharInSameTextLine(ref _syncCharactersB, syncCharNoB);
				}
			}
			else if (emptySegm)
			{
				workNoPreAndNoSucCharactersInSameSegment(ref syncCharNoB);
			}
		}

		/// <summary>
		/// Returns the last index of the twinless run that starts at syncCharNoB. Example: B7 and
		/// B8 without twins and B9 with one gives 8. If syncCharNoB already has twins, it returns
		/// syncCharNoB - 1.
		/// </summary>
		private int findLastCase2CharNoB(int syncCharNoB)
		{
			while (syncCharNoB < _syncCharactersB.Count && _syncCharactersB[syncCharNoB].Twins.Count == 0)
			{
				syncCharNoB++;
			}
			return syncCharNoB - 1;
		}

		/// <summary>
		/// Finds the first space. If a non-space follows and a space comes after that, it returns
		/// the second space. Example: [a,' ',b,' ',c] gives 3, [a,' ',b] gives Count (3), and no
		/// space at all also gives Count.
		/// </summary>
		private int searchNotAllowedRightPos(ref List<Character> addCharsA)
		{
			int pos = 0;
			while (pos < addCharsA.Count && !addCharsA[pos].IsSpace())
			{
				pos++; // next space position
			}
			if (pos < addCharsA.Count && addCharsA[pos].IsSpace() && // Pos found is space?
				pos + 1 < addCharsA.Count && !addCharsA[pos + 1].IsSpace())
			{
				if (pos + 2 < addCharsA.Count)
				{
					if (addCharsA[pos + 2].IsSpace()) // wird leerzeichen gesplittet? (nur wirklich passieren, wenn Prüf-Muster zu groß)
					{
						pos += 2;
					}
				}
				else
				{
					pos = addCharsA.Count; // all allowed
				}
			}
			return pos;
		}

		/// <summary>
		/// Mirror of searchNotAllowedRightPos working from the end. Example: [a,' ',b,' ',c] gives
		/// 1, [a,' ',b] gives -1, and no space also gives -1.
		/// </summary>
		private int searchNotAllowedLeftPos(ref List<Character> addCharsA)
		{
			int pos = addCharsA.Count - 1;
			while (pos >= 0 && !addCharsA[pos].IsSpace())
			{
				pos--; // previous space position
			}
			if (pos >= 0 && addCharsA[pos].IsSpace() && // Pos found is space? && no space before
				pos >= 1 && !addCharsA[pos - 1].IsSpace())
			{
				if (pos >= 2)
				{
					if (addCharsA[pos - 2].IsSpace()) // wird leerzeichen gesplittet?
					{
						pos -= 2;
					}
				}
				else
				{
					pos = -1; // empty text: no char allowed
				}
			}
			return pos;
		}
	}
}
