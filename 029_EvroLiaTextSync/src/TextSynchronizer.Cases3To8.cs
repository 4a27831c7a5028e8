using System.Collections.Generic;
using System.Linq;
using System;
using EvroLia.Geometry;
using EvroLia.DocumentObjects;
using EvroLia.DocumentObjects.Generic;
using EvroLia.TextSync.Auxiliary;

namespace EvroLia.TextSync
{
    /// <summary>Let the nodes of two graphs (A and B) correspond to characters. Desired result is an editorial graph.
    /// Two nodes correspondent to each other, if they are located in the same position in two different originals.
    /// Two nodes corespondent to each other except for a different label are called twins.</summary>
    public partial class TextSynchronizer
    {
        /// <summary>The function synchronizes the character in list A at the position 'syncCharNoA' with the
        /// characters in list B at the positions 'twins', where the characters at different positions
        /// in list B are twins of the character at position 'syncCharNoA'.
        /// Thus in any schema of order, the characters in list A lie between the characters of list B
        /// at position 'twins'.</summary>
        /// <param name="syncCharNoA">Position in list A.</param>
        /// <returns>the position in list A, where the iteration continues</returns>
        private int SyncronizeCharactersCase_3_4(int syncCharNoA)
        {
            // Nothing is changed unless the twins in B form a string that passes this check; the
            // position is returned unchanged so the caller goes on.
            if (!Check.TextSyncCheck.IsSyncCharsString(ref _syncCharactersB, (_syncCharactersA[syncCharNoA]).Twins)) return syncCharNoA;

            TextLineSegment textLineSegment = (_syncCharactersA[syncCharNoA]).SourceTextLineSegment;
            if (textLineSegment == null) return syncCharNoA;

            if (Check.TextSyncCheck.IsSyncCharsSameTwin(ref _syncCharactersB, (_syncCharactersA[syncCharNoA]).Twins))
            {
                Character character = (_syncCharactersA[syncCharNoA]).SourceCharacter;

                List<int> posSyncChars = new List<int>();
                bool continueF = true;
                // Stops at the first twin already used; then no alternative is built and the A
                // character stays unused, so a partial alternative is never inserted.
                for (int n = 0; continueF && n < (_syncCharactersA[syncCharNoA]).Twins.Count; n++)
                {
                    int posSync = (_syncCharactersA[syncCharNoA]).Twins[n];
                    if (_syncCharactersB[posSync].IsUsed)
                        continueF = false;
                    else
                        posSyncChars.Add(posSync);
                }

                if (continueF)
                {
                    List<Character> characterList = new List<Character>();
                    foreach (int position in posSyncChars)
                    {
                        // Each unused twin in B is cloned into A with A's segment, line and block
                        // numbers, so the clone is counted as part of the A segment it joins.
                        SyncCharacter syncCharacterInsAlternative = TextSyncAuxiliary.CloneSyncChar(ref _syncCharactersA, ref _syncCharactersB, position, true, (_syncCharactersA[syncCharNoA]).SegmNo, (_syncCharactersA[syncCharNoA]).LineNo, (_syncCharactersA[syncCharNoA]).BlockNo);
                        if (syncCharacterInsAlternative != null)
                            characterList.Add(syncCharacterInsAlternative.SourceCharacter);
                    }
                    if (characterList.Count > 0)
                        textLineSegment.InsertSegmentationAlternative(characterList, character, character);

                    (_syncCharactersA[syncCharNoA]).SetUsed();
                }
                // Returns the same position in every branch; the A character counts as handled
                // only if SetUsed ran above.
                return syncCharNoA;
            }

            //Wenn die Liste als die Liste der Zwillinge aufeinanderfolgende Zahlen enthaelt. Danach wird dieser Fall als ein einfacher Fall genommen.
            if (!Check.TextSyncCheck.IsTwinListLinear((_syncCharactersA[syncCharNoA]).Twins)) return syncCharNoA;

            //Alle Sync-Characters in List A die zusammen gehoeren
            Character characterInSegment = (_syncCharactersA[syncCharNoA]).SourceCharacter;
            int syncNoA = syncCharNoA;
            int syncNoB = (_syncCharactersA[syncCharNoA]).Twins[0];

            int index = TextSyncAuxiliary.GetLastTwinNoSameSegm(ref _syncCharactersA, syncCharNoA, ref _syncCharactersB);
            int lastTwin = (_syncCharactersA[syncCharNoA]).Twins[index];

            bool thereIsAnotherListOfTwins = true;
            do
            {
                // A chain of twin lists is followed alternately through B and A: each step jumps
                // to the last twin in the same segment, so a run like A3->{B5,B6}, B6->{A4,A5}
                // widens the covered range until neither side moves.
                if ((_syncCharactersB[lastTwin]).Twins.Count > 1 && Check.TextSyncCheck.IsTwinListLinear((_syncCharactersB[lastTwin]).Twins))
                {
                    index = TextSyncAuxiliary.GetLastTwinNoSameSegm(ref _syncCharactersB, lastTwin, ref _syncCharactersA);

                    // If the jump lands on the same A position again, the chain has reached a
                    // fixed point and must stop, or the loop would never end.
                    if (syncNoA != (_syncCharactersB[lastTwin]).Twins[index])
                        syncNoA = (_syncCharactersB[lastTwin]).Twins[index];
                    else
                        thereIsAnotherListOfTwins = false;
                }
                else
                    thereIsAnotherListOfTwins = false;

                index = TextSyncAuxiliary.GetLastTwinNoSameSegm(ref _syncCharactersA, syncNoA, ref _syncCharactersB);
                if (lastTwin != (_syncCharactersA[syncNoA]).Twins[index])
                    lastTwin = (_syncCharactersA[syncNoA]).Twins[index];
                else
                    thereIsAnotherListOfTwins = false;

                // The loop continues only while syncNoA has moved off the start and its own twin
                // list is still a linear run of more than one entry; otherwise the chain of
                // alternating twin lists ends here.
                if (!(syncNoA != syncCharNoA && (_syncCharactersA[syncNoA]).Twins.Count > 1 && Check.TextSyncCheck.IsTwinListLinear((_syncCharactersA[syncNoA]).Twins)))
                    thereIsAnotherListOfTwins = false;

            } while (thereIsAnotherListOfTwins);

            Character characterInSegmentNew = (_syncCharactersA[syncNoA]).SourceCharacter;

            List<Character> characterListInsAlternative = new List<Character>();
            List<int> usedSyncChars = new List<int>();
            bool continueX = true;
            // Collects every B character between the first and the last twin; a single character
            // already used aborts the whole range, so no B character is inserted into two
            // alternatives.
            for (int n = syncNoB; continueX && n <= lastTwin; n++)
            {
                if (_syncCharactersB[n].IsUsed)
                    continueX = false;
                else
                {
                    usedSyncChars.Add(n);
                    characterListInsAlternative.Add((_syncCharactersB[n]).SourceCharacter);
                }
            }
            if (continueX && characterListInsAlternative.Count > 0)
            {
                //Exclude the character source words, that don't make a character insertion in
                //an already existing character source word.

                if (textLineSegment.GetChildIndex(characterInSegmentNew) > 0)
                {
                    textLineSegment.InsertSegmentationAlternative(characterListInsAlternative, characterInSegment, characterInSegmentNew);
                    (_syncCharactersA[syncCharNoA]).SetUsed();
                    foreach (int posSyncChars in usedSyncChars)
                    {
                        _syncCharactersB[posSyncChars].SetUsed();
                    }
                    // Iteration resumes at the end of the merged run in A, so the positions
                    // covered by the chain are not visited again.
                    syncCharNoA = syncNoA;
                }
            }
            return syncCharNoA;
        }

        /// <summary>Synchronizes a character at position 'syncCharNoA' from list A with characters from segments at
        /// positions 'twins' in list B, where the twins are broken to several segments. The character 'CursorCharacter'
        /// from list B, that corresponds to the character at the position syncCharNoA is placed at the end of one of the segments
        /// at position 'twin' and all the other twins in the further segments are exluded from using.</summary>
        /// <param name="syncCharNoA">Position in list A.</param>
        /// <param name="syncCharNoB">Position in list B.</param>
        /// <returns>the last handled position in list A</returns>
        private int Case4CharacterBrokenToSegments(int syncCharNoA, int syncCharNoB)
        {
            List<int> charaterInOtherSegment = new List<int>();

            Character character = _syncCharactersA[syncCharNoA].SourceCharacter;
            TextLineSegment segmentCorr = character.Parent as TextLineSegment;
            Character cursorCharacter = character;
            // Twin 0 is taken as the B character's place in the segment of the A character; from
            // index 1 on, twins in the same segment only move the cursor, and twins in other
            // segments are pulled over into this segment.
            for (int iTwin = 1; iTwin < (_syncCharactersB[syncCharNoB]).Twins.Count; iTwin++)
            {
                syncCharNoA = _syncCharactersB[syncCharNoB].Twins[iTwin];
                if (_syncCharactersA[syncCharNoA].SourceTextLineSegment == character.Parent)
                    cursorCharacter = _syncCharactersA[syncCharNoA].SourceCharacter;
                else
                {
                    Character characterOther = _syncCharactersA[syncCharNoA].SourceCharacter;
                    if (characterOther != null)
                    {
                        TextLineSegment segmentOther = characterOther.Parent as TextLineSegment;
                        if (segmentOther != null)
                        {
                            bool hasLinearTopology = segmentOther.HasLinearTopology();

                            // The topology flag is read before the removal, because removing the
                            // child may change it and the decision to reinsert must reflect the
                            // segment as it was.
                            segmentOther.RemoveChild((_syncCharactersA[syncCharNoA]).SourceCharacter);

                            // A segment left with no characters is removed together with its empty
                            // parents, so no empty line or block remains on the page.
                            if (segmentOther.Characters.Count == 0)
                                TextSyncAuxiliary.RemoveSegmentAndCleanParent(ref segmentOther);

                            charaterInOtherSegment.Add(syncCharNoA);

                            if (hasLinearTopology)
                            {
                                // When the cursor is the last character of the target segment, the
                                // moved character is appended at the end; otherwise it is inserted
                                // as an additional character inside the segment.
                                if (cursorCharacter.GetIndexInTextLineSegment() == segmentCorr.Characters.Count - 1)
                                    segmentCorr.InsertAdditionalEndCharacters(new List<Character>() {
                                                characterOther });
                                else
                                    segmentCorr.InsertAdditionalCharacters(new List<Character>() {
                                                characterOther }, new List<Character>() {
                                                characterOther }, new List<Character>() {
                                                characterOther });
                                // The moved character becomes the new cursor, so the next moved
                                // character lands after it and the original order is kept.
                                cursorCharacter = characterOther;
                            }
                        }
                    }
                }
            }

            // Moved characters are detached only after the loop, because the loop still reads
            // their twin lists through the B entry.
            foreach (int posSyncChar in charaterInOtherSegment)
            {
                _syncCharactersA[posSyncChar].SourceCharacter = null;
                _syncCharactersA[posSyncChar].SetUsed();
                TextSyncAuxiliary.RemoveTwins(ref _syncCharactersA, posSyncChar, ref _syncCharactersB);
            }

            List<Character> characterList = new List<Character>();
            // syncCharNoA now holds the last twin visited, so the clone gets that character's
            // segment, line and block numbers, not those of the starting character.
            SyncCharacter syncCharacterInsAlternative = TextSyncAuxiliary.CloneSyncChar(ref _syncCharactersA, ref _syncCharactersB, syncCharNoB, true, (_syncCharactersA[syncCharNoA]).SegmNo, (_syncCharactersA[syncCharNoA]).LineNo, (_syncCharactersA[syncCharNoA]).BlockNo);
            if (syncCharacterInsAlternative != null)
                characterList.Add(syncCharacterInsAlternative.SourceCharacter);
            if (characterList.Count > 0)
                segmentCorr.InsertSegmentationAlternative(characterList, character, cursorCharacter);

            //The characters syncCharNoA and syncCharNoB have been used.
            (_syncCharactersA[syncCharNoA]).SetUsed();
            (_syncCharactersB[syncCharNoB]).SetUsed();

            return syncCharNoA;
        }

        /// <summary>The function synchronizes the character that was broken to lines at position 'syncCharNoA'
        /// with the characters in list B at the positions 'twins', where the characters at different positions
        /// in list B are twins of the character at position 'syncCharNoA'.
        /// Thus in any schema of order, the characters in list A lie between the characters of list B
        /// at position 'twins'.</summary>
        /// <param name="syncCharNoA">Position in list A.</param>
        /// <returns>the next position in list A</returns>
        private int SyncronizeCharactersCase_5(int syncCharNoA)
        {
            TextLineSegment textLineSegment = _syncCharactersA[syncCharNoA].SourceCharacter.Parent as TextLineSegment;
            TextLine textLine = textLineSegment.Parent as TextLine;
            TextBlock currTextBlock = textLine.Parent as TextBlock;
            Page page = currTextBlock.Parent as Page;

            List<int> usedTwins = new List<int>();

            int noAfterLastCharA = syncCharNoA;
            // Walks back to the first position in A of this segment; the loop stops at index 0 or
            // at the first character of another segment.
            for (int posA = syncCharNoA; posA >= 0 && _syncCharactersA[posA].SourceTextLineSegment == textLineSegment; posA--)
            {
                noAfterLastCharA = posA;
            }
            for (int posA = noAfterLastCharA; posA < _syncCharactersA.Count; posA++)
            {
                if (_syncCharactersA[posA].SourceTextLineSegment == textLineSegment)
                {
                    // Every twin and clone link of the segment is cut on both sides; a B character
                    // left with no links is reset to not used so it can be placed again below.
                    while (_syncCharactersA[posA].Twins.Count > 0)
                    {
                        int posSyncChar = (_syncCharactersA[posA]).Twins[0];

                        if (!usedTwins.Contains(posSyncChar))
                            usedTwins.Add(posSyncChar);

                        (_syncCharactersA[posA]).Twins.Remove(posSyncChar);
                        (_syncCharactersB[posSyncChar]).Twins.Remove(posA);
                        if ((_syncCharactersB[posSyncChar]).Twins.Count == 0)
                            (_syncCharactersB[posSyncChar]).SetNotUsed();
                    }
                    while (_syncCharactersA[posA].Clone.Count > 0)
                    {
                        int posSyncChar = (_syncCharactersA[posA]).Clone[0];

                        if (!usedTwins.Contains(posSyncChar))
                            usedTwins.Add(posSyncChar);

                        (_syncCharactersA[posA]).Clone.Remove(posSyncChar);
                        (_syncCharactersB[posSyncChar]).Clone.Remove(posA);
                        if ((_syncCharactersB[posSyncChar]).Clone.Count == 0)
                            (_syncCharactersB[posSyncChar]).SetNotUsed();

                        // When the last clone link goes, the A character is removed from its
                        // segment and its source is cleared, so it is not left standing beside its
                        // B counterpart.
                        if (_syncCharactersA[posA].Clone.Count == 0)
                        {
                            var sourceTextLineSegment = _syncCharactersA[posA].SourceTextLineSegment;
                            sourceTextLineSegment?.RemoveChild(_syncCharactersA[posA].SourceCharacter);
                            _syncCharactersA[posA].SourceCharacter = null;
                        }
                    }
                    (_syncCharactersA[posA]).SetUsed();
                }
            }

            TextSyncAuxiliary.RemoveSegment(ref _syncCharactersA, textLineSegment, ref _syncCharactersB);

            // Empty containers are removed bottom up; the variables set to null tell the placement
            // below that no line or block is left to attach to.
            if (textLine.TextLineSegments.Count == 0)
            {
                textLineSegment = null;
                currTextBlock.RemoveChild(textLine);

                if (currTextBlock.TextLines.Count == 0)
                {
                    textLine = null;
                    page.RemoveChild(currTextBlock);
                    if (page.Blocks.Count == 0)
                        currTextBlock = null;
                }
            }

            // Without B twins nothing has to be rebuilt, and iteration continues after the given
            // position.
            if (usedTwins.Count == 0) return syncCharNoA + 1;

            // After sorting, only the first twin of each B segment is kept, so each B segment is
            // rebuilt at most once.
            usedTwins.Sort();
            int no1;
            for (no1 = 0; no1 < usedTwins.Count; no1++)
            {
                TextLineSegment textLineSegmentTest = _syncCharactersB[usedTwins[no1]].SourceTextLineSegment;
                for (int no2 = no1 + 1; no2 < usedTwins.Count; )
                {
                    int twin = usedTwins[no2];

                    if (textLineSegmentTest == _syncCharactersB[twin].SourceTextLineSegment)
                        usedTwins.Remove(twin);
                    else
                        no2++;
                }
            }

            while (usedTwins.Count > 0)
            {
                no1 = usedTwins[0];

                TextLineSegment tLS = _syncCharactersB[no1].SourceTextLineSegment;
                bool pointer = true;

                int noAfterLastChar = -1;

                // Expands from the twin over neighbours in the same B segment that have no twins
                // and are unused; a character that is twinned or used stops the expansion and
                // clears pointer, so the segment is not rebuilt.
                for (no1 = usedTwins[0]; pointer && no1 >= 0 && _syncCharactersB[no1].SourceTextLineSegment == tLS; )
                {
                    noAfterLastChar = no1;
                    if ((_syncCharactersB[no1].Twins.Count <= 0) && !(_syncCharactersB[no1].IsUsed))
                        no1--;
                    else
                        pointer = false;
                }
                int noLastChar = noAfterLastChar;

                for (no1 = noAfterLastChar; pointer && no1 < _syncCharactersB.Count && _syncCharactersB[no1].SourceTextLineSegment == tLS; )
                {
                    noLastChar = no1;
                    if ((_syncCharactersB[no1].Twins.Count <= 0) && !(_syncCharactersB[no1].IsUsed))
                        no1++;
                    else
                        pointer = false;
                }

                if (pointer)
                {
                    TextLineSegment newTextLineSegment = new TextLineSegment();
                    for (; noAfterLastChar <= noLastChar; noAfterLastChar++)
                    {
                        _syncCharactersB[noAfterLastChar].SetUsed();
                        // Spaces at the start or end of the new segment are marked used but not
                        // added, so the segment starts and ends with a visible character.
                        if (!(_syncCharactersB[noAfterLastChar].IsSpace && (newTextLineSegment.Characters.Count == 0 || noAfterLastChar == noLastChar)))
                            newTextLineSegment.AddChild(_syncCharactersB[noAfterLastChar].SourceCharacter);
                    }
                    if (newTextLineSegment.Characters.Count > 0)
                    {
                        newTextLineSegment.SetLinearTopology();
                        TextLine newTextLine = new TextLine();
                        newTextLine.AddChild(newTextLineSegment);

                        // The new line joins the current block if the block, or the last line in
                        // it, runs in the same direction as the new segment; otherwise it gets a
                        // block of its own on the page.
                        if (currTextBlock != null && currTextBlock.TextLines.Count > 0
                            && currTextBlock.Geometry != null
                            && currTextBlock.Geometry.GetDirection() == newTextLineSegment.Geometry.GetDirection()
                            || textLine != null && textLine.TextLineSegments.Count > 0
                            && textLine.Geometry != null && textLine.Parent == currTextBlock
                            && textLine.Geometry.GetDirection() == newTextLineSegment.Geometry.GetDirection())
                        {
                            int counter = 0;
                            // Finds the first line the new line is not behind; the new line goes
                            // before it, or after the last line if it is behind them all.
                            while (counter < currTextBlock.TextLines.Count)
                            {
                                textLine = currTextBlock.TextLines[counter];

                                if (Check.TextSyncCheck.IsGeomBBehindGeomA(textLine.Geometry, newTextLine.Geometry))
                                    counter++;
                                else
                                    counter = currTextBlock.TextLines.Count;
                            }
                            if (Check.TextSyncCheck.IsGeomBBehindGeomA(textLine.Geometry, newTextLine.Geometry))
                                currTextBlock.InsertLineAfter(textLine, newTextLine);
                            else
                                currTextBlock.InsertLineBefore(textLine, newTextLine);

                            textLine = newTextLine;
                        }
                        else
                        {
                            TextBlock newTextBlock = new TextBlock();
                            newTextBlock.AddChild(newTextLine);
                            page.AddChild(newTextBlock);

                            textLineSegment = newTextLineSegment;
                            textLine = newTextLine;
                            currTextBlock = newTextBlock;
                        }
                    }
                }
                // Removes the entry just handled, so the loop ends after every kept twin.
                usedTwins.Remove(usedTwins[0]);
            }

            return syncCharNoA + 1;

        }

        /// <summary>Cases 9, 10 and 11 - segments are break into lines. At list A as well at list B.</summary>
        /// <param name="syncCharNoA">Position in list A.</param>
        /// <returns>nothing</returns>
        private void Case5ManageOneCharSegments(int syncCharNoA)
        {
            int index = 0;
            // index is raised only when the twin is kept, because removing a twin shifts the later
            // ones down.
            while (index < (_syncCharactersA[syncCharNoA]).Twins.Count)
            {
                int posSyncChar = (_syncCharactersA[syncCharNoA]).Twins[index];
                if (_syncCharactersB[posSyncChar].IsNotUsed)
                {
                    Character characterSrc = (_syncCharactersB[posSyncChar]).SourceCharacter;
                    TextLineSegment textLinSegSrc = characterSrc.Parent as TextLineSegment;
                    // Only a B character that is alone in its segment is merged into the A
                    // character; its links are then cut so it is not synchronized again.
                    if (textLinSegSrc != null && textLinSegSrc.Characters.Count == 1)
                    {//The character is the only character in its line segment.
                        (_syncCharactersA[syncCharNoA].SourceCharacter).Merge(characterSrc, MergeStrategy.Union);

                        //Die beide Characters sind synchronisiert und als ein Character zu behandeln.
                        (_syncCharactersA[syncCharNoA]).SetUsed();
                        (_syncCharactersB[posSyncChar]).SetUsed();

                        //Somit sind die beide Characters nicht synchronisiert werden.
                        (_syncCharactersB[posSyncChar]).Twins.Remove(syncCharNoA);
                        (_syncCharactersA[syncCharNoA]).Twins.Remove(posSyncChar);
                    }
                    else
                        index++;
                }
                else index++;
            }
        }

        /// <summary>Synchronizes a character at position syncCharNoA from list A with characters twins at positions from
        /// list B, where the twins are broken to several lines. The character 'CursorCharacter' from list B,
        /// that corresponds to the character at the position syncCharNoA is placed at the end of one of
        /// the segments at position 'twin'.</summary>
        /// <param name="syncCharNoA">Position in list A.</param>
        /// <param name="syncCharNoB">Position in list B.</param>
        /// <returns>the position in list A, where the iteration continues</returns>
        private int Case6CharacterBrokenToLines(int syncCharNoA, int syncCharNoB)
        {
            // Each pass handles the first two twins of the B character and unlinks at least the
            // characters that were inserted, until one twin is left or a return happens.
            while ((_syncCharactersB[syncCharNoB]).Twins.Count > 1)
            {
                int posSync1 = (_syncCharactersB[syncCharNoB]).Twins[0];
                int posSync2 = (_syncCharactersB[syncCharNoB]).Twins[1];

                int nFirstSegA = TextSyncAuxiliary.GetFirstSyncCharNoWithTwinInSegm2(ref _syncCharactersA, posSync1, ref _syncCharactersB, syncCharNoB);
                int nLastSegA = TextSyncAuxiliary.GetLastSyncCharNoWithTwinInSegm2(ref _syncCharactersA, posSync1, ref _syncCharactersB, syncCharNoB);
                int nFirstSegB = TextSyncAuxiliary.GetFirstSyncCharNoWithTwinInSegm2(ref _syncCharactersA, posSync2, ref _syncCharactersB, syncCharNoB);
                int nLastSegB = TextSyncAuxiliary.GetLastSyncCharNoWithTwinInSegm2(ref _syncCharactersA, posSync2, ref _syncCharactersB, syncCharNoB);

                int posSyncChar = 0;
                int twin = 0;
                int twinNo = 0;
                // The longer of the two A segments is the target; characters of the shorter one
                // are moved to its start.
                if (nLastSegA - nFirstSegA > nLastSegB - nFirstSegB)
                {
                    posSyncChar = nFirstSegA;
                    twin = posSync1;
                    twinNo = nFirstSegB;
                }
                else
                {
                    posSyncChar = nFirstSegB;
                    twin = posSync2;
                    twinNo = nFirstSegA;
                }

                bool areAllTwinsOfSegmentAInSameSegmentB = AreAllTwinsOfSegmentAInSameSegmentB(twinNo);
                TextLineSegment textLineSegment = (_syncCharactersA[twin]).SourceTextLineSegment;
                TextLineSegment textLineSegmentOtherA = (_syncCharactersA[twinNo]).SourceTextLineSegment;
                if (textLineSegment == null || textLineSegmentOtherA == null)
                    return syncCharNoA <= nLastSegA ? nLastSegA : syncCharNoA;

                List<int> usedSyncChars = new List<int>();
                List<Character> charactersIns = new List<Character>();
                int posCursor = twinNo;
                if (_syncCharactersA[posSyncChar].Twins.Count > 0
                    && _syncCharactersA[posCursor].SourceTextLineSegment != textLineSegment)
                {
                    // Takes characters from the other segment while their first twin in B lies
                    // before the first twin of the target start, so they belong in front of it.
                    while (_syncCharactersA[posCursor].Twins.Count > 0
                        && _syncCharactersA[posCursor].Twins[0] < _syncCharactersA[posSyncChar].Twins[0])
                    {
                        usedSyncChars.Add(posCursor);
                        charactersIns.Add(_syncCharactersA[posCursor].SourceCharacter);
                        // Moved characters take the segment and line numbers of the target, so
                        // later segment checks group them with it.
                        _syncCharactersA[posCursor].SegmNo = _syncCharactersA[twin].SegmNo;
                        _syncCharactersA[posCursor].LineNo = _syncCharactersA[twin].LineNo;

                        posCursor++;
                    }
                }
                if (charactersIns.Count > 0)
                    textLineSegment.InsertOptionalStartCharacters(charactersIns);

                if (areAllTwinsOfSegmentAInSameSegmentB)
                {
                    // Deletes the other segment once at its first character that was not moved;
                    // setting posCursor to the count ends the loop.
                    for (posCursor = twinNo; posCursor < _syncCharactersA.Count
                        && textLineSegmentOtherA == _syncCharactersA[twinNo].SourceTextLineSegment; posCursor++)
                    {
                        if (!usedSyncChars.Contains(posCursor))
                        {
                            TextSyncAuxiliary.DeleteSyncTextLineSegment(ref _syncCharactersA, posCursor, ref _syncCharactersB);
                            posCursor = _syncCharactersA.Count;
                        }
                    }
                }
                else if (charactersIns.Count == 0)
                    return syncCharNoA;

                foreach (int position in usedSyncChars)
                {
                    (_syncCharactersA[position]).Twins.Remove(syncCharNoB);
                    (_syncCharactersB[syncCharNoB]).Twins.Remove(position);
                }

                //This function shouldn't be executed again, if the length of the textlinesegment
                //is already reached.
                //For further works the value of nLastSegA has to be returned.
                if (syncCharNoA <= nLastSegA)
                    return nLastSegA;
            }
            return syncCharNoA;
        }

        /// <summary>Checks, if all twins of characters in the segment with syncCharNoA in list A are also twins of characters
        /// in a common segment of list B.</summary>
        /// <param name="noA1">A posiiton in the list A.</param>
        /// <returns>true, if all twins are located in the same segment in the list B, otherwise false.</returns>
        private bool AreAllTwinsOfSegmentAInSameSegmentB(int noA1)
        {
            int noFirstCharacter1 = GetNoFirstCharacterInSegm(_syncCharactersA, noA1);
            int noLastCharacter1 = GetNoLastCharacterInSegm(_syncCharactersA, noA1);
            TextLineSegment textLineSegment = null;
            // The first twin found sets the B segment to compare against; a segment with no twins
            // at all counts as true.
            for (int noSyncChar1 = noFirstCharacter1; noSyncChar1 <= noLastCharacter1; noSyncChar1++)
            {
                foreach (int posTwin in (_syncCharactersA)[noSyncChar1].Twins)
                {
                    if (textLineSegment == null)
                        textLineSegment = (_syncCharactersB[posTwin]).SourceTextLineSegment;
                    else if (textLineSegment != _syncCharactersB[posTwin].SourceTextLineSegment)
                        return false;
                }
            }
            return true;
        }

        /// <summary>The fuction returns the position in the sync list of the first character of the segment containing the character
        /// at the position 'NoA' in the sync list.</summary>
        /// <param name="SyncCharList">A sync list.</param>
        /// <param name="NoA">A position in the sync list.</param>
        /// <returns>the position in the sync list of the first character of the segment containing the character
        /// at the position 'NoA' in the sync list.</returns>
        private int GetNoFirstCharacterInSegm(List<SyncCharacter> SyncCharList, int NoA)
        {
            int noCharA1 = NoA;
            // Moves back while the previous entry is in the same segment; stops at index 0.
            for (TextLineSegment textLineSegment = (SyncCharList[NoA]).SourceTextLineSegment; noCharA1 > 0 && textLineSegment == (SyncCharList[noCharA1 - 1]).SourceTextLineSegment; noCharA1--) { }
            return noCharA1;
        }

        /// <summary>The fuction returns the position in the sync list of the last character of the segment containing the character
        /// at the position 'NoA' in the sync list.</summary>
        /// <param name="SyncCharList">A sync list.</param>
        /// <param name="NoA">A position in the sync list.</param>
        /// <returns>the position in the sync list of the last character of the segment containing the character
        /// at the position 'NoA' in the sync list.</returns>
        private int GetNoLastCharacterInSegm(List<SyncCharacter> SyncCharList, int NoA)
        {
            int noCharA = NoA;
            // Moves forward while the next entry is in the same segment; stops at the last index.
            for (TextLineSegment textLineSegment = (SyncCharList[NoA]).SourceTextLineSegment; noCharA < SyncCharList.Count - 1 && textLineSegment == (SyncCharList[noCharA + 1]).SourceTextLineSegment; noCharA++) { }
            return noCharA;
        }

        /// <summary>Precondition: The strings are partly desycronized such, that in a row follow a not synchronized character
        /// in one segment and a negative list of twins in the other. The desynchronization should be erased stepwise
        /// such long as none of the characters can be synchornized. In this case a label will be set, that the character
        /// in the segment of 'A' should be inserted in the other image and merged with the character the twins point to.
        /// If the characters differ only in color the character in the segment of 'A' will be merged to the character in the other one.</summary>
        /// <returns>nothing</returns>
        private void SyncronizeCharactersCase_7()
        {//TextStrings from different sources come to this function.
            for (int posSyncCharA = 0; posSyncCharA < _syncCharactersA.Count; posSyncCharA++)
            {
                if ((_syncCharactersA[posSyncCharA]).Twins.Count == 0 && !(_syncCharactersA[posSyncCharA]).IsUsed)
                {
                    // The worker returns the last position of the run it handled, and the loop's
                    // increment goes on past it.
                    posSyncCharA = SyncronizeWorkCase_7(posSyncCharA);
                }
            }
        }

        /// <summary>Besides the similar function 'SyncronizeCharactersCase_3' this function is used to synchonize
        /// the 'CuroserCharacter' of a SyncronizeStringCase_7 to the corresponding character in the other string,
        /// which is a neighbor of the character behind the 'CuroserCharacter' in its TextLineSegment.</summary>
        /// <param name="syncCharNoA">The position of 'CursorCharacter' in pSyncCharA</param>
        /// <returns>The position of the last character in the same segment</returns>
        private int SyncronizeWorkCase_7(int syncCharNoA)
        {
            Character characterCopy = (_syncCharactersA[syncCharNoA]).SourceCharacter;
            if (characterCopy == null) return syncCharNoA;

            TextLineSegment textLineSegment = (_syncCharactersA[syncCharNoA]).SourceTextLineSegment;
            if (textLineSegment == null) return syncCharNoA;

            Character character = characterCopy;
            int noA = syncCharNoA + 1;
            // Extends the run over following characters of the same segment that have no twins;
            // character ends as its last character.
            while (noA < _syncCharactersA.Count
                && _syncCharactersA[syncCharNoA].SegmNo == _syncCharactersA[noA].SegmNo
                && _syncCharactersA[syncCharNoA].SourceTextLineSegment == _syncCharactersA[noA].SourceTextLineSegment
                && _syncCharactersA[noA].SourceCharacter != null
                && _syncCharactersA[noA].Twins.Count == 0)
            {
                character = _syncCharactersA[noA].SourceCharacter;
                noA++;
            }
            syncCharNoA = noA - 1;

            int noStart = textLineSegment.Characters.IndexOf(characterCopy);
            int noEnd = textLineSegment.Characters.IndexOf(character);

            int noPreviousSyncChar = TextSync.Find.TextSyncFind.FindPrevSyncCharInSameTextLineSegment(ref _syncCharactersA, syncCharNoA);
            int noNextSyncChar = TextSync.Find.TextSyncFind.FindSuccSyncCharInSameTextLineSegment(ref _syncCharactersA, syncCharNoA);
            // Both neighbours in the segment must exist and have twins; at a segment's start or
            // end nothing is done.
            if (noPreviousSyncChar < 0 || noNextSyncChar < 0 || noPreviousSyncChar >= _syncCharactersA.Count || noNextSyncChar >= _syncCharactersA.Count)
                return syncCharNoA;

            int noBefore = _syncCharactersA[noPreviousSyncChar].Twins[0];
            int noBehind = _syncCharactersA[noNextSyncChar].Twins[0];


            if (noBefore >= 0 && noBehind >= 0 && noBefore < _syncCharactersB.Count && noBehind < _syncCharactersB.Count)
            {
                bool insertWord = false;

                if (_syncCharactersB[noBefore].SegmNo != _syncCharactersB[noBehind].SegmNo
                    || _syncCharactersB[noBefore].SourceTextLineSegment == null
                    || _syncCharactersB[noBehind].SourceTextLineSegment == null)
                    return syncCharNoA;

                // If the B neighbours are in one segment and only spaces lie between them, the A
                // run is a word missing from B and is only marked used.
                if (!insertWord && noBehind - noBefore > 1
                    && _syncCharactersB[noBefore].SourceTextLineSegment == _syncCharactersB[noBehind].SourceTextLineSegment)
                {
                    bool foundIt = true;
                    for (int n = noBefore + 1; foundIt && n < noBehind; n++)
                    {
                        if (!_syncCharactersB[n].IsSpace)
                            foundIt = false;
                    }
                    if (foundIt)
                        insertWord = true;
                }
                //Fälle 17, 23
                if (insertWord)
                {
                    for (int posSyncCharBtw = noPreviousSyncChar + 1; posSyncCharBtw < noNextSyncChar; posSyncCharBtw++)
                        _syncCharactersA[posSyncCharBtw].SetUsed();

                    return syncCharNoA;
                }
            }

            // The run is marked as a deviation only when it does not fill the whole segment; a
            // segment that is all new is left as it is.
            if (noStart > 0 || noEnd < textLineSegment.Characters.Count - 1)
            {
                // Deviate is called with the run's ends in segment order, whichever way the
                // successor check finds them.
                if (character == characterCopy)
                    textLineSegment.Deviate(characterCopy, character);
                else if (textLineSegment.IsCharacterSuccessor(characterCopy, character))
                    textLineSegment.Deviate(characterCopy, character);
                else if (textLineSegment.IsCharacterSuccessor(character, characterCopy))
                    textLineSegment.Deviate(character, characterCopy);
            }
            return syncCharNoA;
        }

        /// <summary>
        /// True when some later twin lies in a B segment other than that of twin 0 and one of its
        /// own twins lies outside A's segment.
        /// </summary>
        private bool IsCase8(int syncCharNoA, int syncCharNoB)
        {
            if (_syncCharactersA[syncCharNoA].Twins.Count < 2) return false;

            var textLineSegmentA = _syncCharactersA[syncCharNoA].SourceTextLineSegment;
            var textLineSegmentB1 = _syncCharactersB[_syncCharactersA[syncCharNoA].Twins[0]].SourceTextLineSegment;

            // Starts at 1 because twin 0 fixes the reference segment in B.
            for (int noTwin = 1; noTwin < _syncCharactersA[syncCharNoA].Twins.Count; noTwin++)
            {
                int syncCharNoB2 = _syncCharactersA[syncCharNoA].Twins[noTwin];
                if (_syncCharactersB[syncCharNoB2].SourceTextLineSegment != textLineSegmentB1)
                {
                    foreach (var twinA in (_syncCharactersB[syncCharNoB2]).Twins)
                    {
                        if (_syncCharactersA[twinA].SourceTextLineSegment != textLineSegmentA) return true;
                    }
                }
            }
            return false;
        }

        /// <summary>Synchronizes a character at position syncCharNoA from list A with characters at positions from
        /// list B, where one twins belongs to a textlinesegment of another line in image B than the rest of twins. Only character that
        /// don't fit to the twin are excluded from usage.</summary>
        /// <param name="syncCharNoA">Position in list A.</param>
        /// <param name="syncCharNoB">Position in list B.</param>
        /// <returns>the position in list A before 'syncCharNoA'</returns>
        private int Case8CharacterBrokenToLines(int syncCharNoA, int syncCharNoB)
        {
            TextLineSegment textLineSegmentA = _syncCharactersA[syncCharNoA].SourceTextLineSegment;
            TextLineSegment textLineSegment1B = _syncCharactersB[_syncCharactersA[syncCharNoA].Twins[0]].SourceTextLineSegment;
            for (int posSyncChar = 1; posSyncChar < _syncCharactersA[syncCharNoA].Twins.Count; )
            {
                int twin = _syncCharactersA[syncCharNoA].Twins[posSyncChar];
                if (_syncCharactersB[twin].SourceTextLineSegment != textLineSegment1B)
                {
                    for (int posTwinInA = 0; posTwinInA < _syncCharactersB[twin].Twins.Count; )
                    {
                        int twinTwin = _syncCharactersB[twin].Twins[posTwinInA];

                        // Only links back into A's segment are removed; links into other A
                        // segments stay.
                        if (_syncCharactersA[twinTwin].SourceTextLineSegment == textLineSegmentA)
                            _syncCharactersB[twin].Twins.Remove(twinTwin);
                        else
                            posTwinInA++;
                    }
                    // Removing the twin shifts later entries down, so posSyncChar is raised only
                    // when a twin is kept.
                    _syncCharactersA[syncCharNoA].Twins.Remove(twin);

                }
                else posSyncChar++;
            }
            // Returns the position before, so the caller's increment visits this A character again
            // with its reduced twin list.
            return syncCharNoA - 1;
        }
    }
}
