/*
 * Aligns the characters of two pages, A and B, and edits page A in place so that its text follows
 * B. The constructor flattens both pages into lists of sync characters and sets aside blocks whose
 * text is not upright. SynchronizePages then links characters across the two lists as twins,
 * checks that enough of them match in count and word geometry, and runs a fixed sequence of case
 * handlers that delete, replace or insert characters of A. Twin links are kept on both sides as
 * indices into the other list, so a handler that adds or drops a link must update both lists, as
 * ConnectTwins, SplitTwins and DeleteTwinCharacters do. Rotated blocks are handled last, because
 * that step clears and rebuilds both character lists block by block.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.IO;
using EvroLia.DocumentObjects;
using EvroLia.Geometry;
using EvroLia.Graph;
using EvroLia.DocumentObjects.Generic;
using EvroLia.TextSync.Auxiliary;
using EvroLia.TextSync.Check;
using EvroLia.TextSync.Find;
using EvroLia.TextSync.Worker;

namespace EvroLia.TextSync
{
  public partial class TextSynchronizer
  {
    /// <summary>
    /// Page A is the page that gets edited; SynchronizePages returns this same object, so the
    /// caller's PageA instance is modified in place.
    /// </summary>
    private Page _textPageA = new Page();
    private Page _textPageB = new Page();

    /// <summary>
    /// Flattened character lists of both pages. Each entry's Twins holds indices into the other
    /// list: A entries index _syncCharactersB and B entries index _syncCharactersA. Reordering or
    /// removing entries in either list would therefore break the links stored in the other.
    /// </summary>
    private List<SyncCharacter> _syncCharactersA = new List<SyncCharacter>();
    private List<SyncCharacter> _syncCharactersB = new List<SyncCharacter>();

    /// <summary>
    /// Filled by the constructor. SyncronizeRotatedBlocks walks the B list and removes each text
    /// block with lines once it has handled it.
    /// </summary>
    private List<TextBlock> _twistTextBlockAList = new List<TextBlock>(); // Liste der Blöcke der Seite A die nicht nach oben schauen
    private List<TextBlock> _twistTextBlockBList = new List<TextBlock>(); // Liste der Blöcke der Seite B die nicht nach oben schauen

    /// <summary>
    /// Indices of the most recent pair linked by ConnectTwins; -1 means no pair yet.
    /// SyncronizeRotatedBlocks resets both to -1 before each new FindTwins run.
    /// </summary>
    private int _lastUsedCharNoA = -1;
    private int _lastUsedCharNoB = -1;

    //------------------------------------------------------------------------
    /// <summary>
    /// Initializes a new instance of the <see cref="EvroLia.TextSync.TextSynchronizer"/> class.
    /// </summary>
    //------------------------------------------------------------------------
    public TextSynchronizer()
    {
    }

    //------------------------------------------------------------------------
    /// <summary>
    /// Initializes a new instance of the <see cref="EvroLia.TextSync.TextSynchronizer"/> class.
    /// </summary>
    /// <param name="PageA">Page a.</param>
    /// <param name="PageB">Page b.</param>
    //------------------------------------------------------------------------
    public TextSynchronizer(Page PageA, Page PageB)
    {
      // B's numbering counters are locals and are dropped after construction. A's counters are
      // fields, because SyncronizeCharactersCase_9_1 continues A's segment and line numbering when
      // it clones characters into A.
      int segmNoB = 0;
      int lineNoB = 0;
      int blockNoB = 0;

      _textPageA = PageA;
      _textPageB = PageB;

      // Line mode is judged from page A only.
      _textLineMode = TextSyncWorker.IsLineMode(ref PageA);

      // positionen testen
      TextSyncWorker.CreateSyncCharacterList(_syncCharactersA, PageA, _twistTextBlockAList, ref _segmNoA, ref _lineNoA, ref _blockNoA);
      // Both calls also fill the twisted-block lists, which SynchronizePages still uses when one
      // of the character lists comes out empty.
      TextSyncWorker.CreateSyncCharacterList(_syncCharactersB, PageB, _twistTextBlockBList, ref segmNoB, ref lineNoB, ref blockNoB);
    }

    //------------------------------------------------------------------------
    /// <summary>
    /// Synchronizes the pages.
    /// </summary>
    /// <returns>The synchronized page A.</returns>
    //------------------------------------------------------------------------
    public Page SynchronizePages()
    {
      // Twin search needs characters on both sides. If either list is empty, only the rotated
      // blocks of B can still be handled below.
      if (_syncCharactersA.Count > 0 && _syncCharactersB.Count > 0)
      {
        // FindTwins must run before the checks, because the checks read the twin links it creates.
        FindTwins();

        // check if there are enought twins for sync
        bool levelReached = TextSyncCheck.checkCharCase1HitCount(ref _syncCharactersA, ref _syncCharactersB, true);
        // The B-to-A geometry check below runs only if this flag is still false after the A-to-B
        // check has run.
        bool geometryChecked = false;

        if (levelReached == true)
        {
          levelReached = TextSyncCheck.checkWordGeometryMatch(ref _syncCharactersA, ref _syncCharactersB, ref geometryChecked);
        }

        if (levelReached == true && geometryChecked == false)
        {
          levelReached = TextSyncCheck.checkWordGeometryMatch(ref _syncCharactersB, ref _syncCharactersA, ref geometryChecked);
        }

        // The case handlers run in this order on the shared twin links, each working on what the
        // earlier ones left. SyncronizeRotatedBlocks comes last because it clears and rebuilds
        // both character lists, after which they no longer describe the whole pages.
        if (levelReached == true)
        {
          SyncronizeCharactersCase_9();
          SyncronizeCharactersCase_9_1();
          SyncronizeCharactersCase_1_3_4_5();
          SyncronizeCharactersCase_2(true);
          SyncronizeCharactersCase_7();
          SyncronizeRotatedBlocks();
        }
      }
      else if (_twistTextBlockBList.Count > 0)
      {
        // Reached when a character list is empty. Only B's twisted blocks are synchronised here,
        // and nothing happens if there are none.
        SyncronizeRotatedBlocks();
      }

      // Page A is returned whether or not anything was changed, for instance when the twin checks
      // fail.
      return _textPageA;
    }

    /// <summary>
    /// Caches in _traceDir the first of two fixed directories that exists. If neither exists it
    /// returns null, and because the cache stays null the directory check is repeated on the next
    /// call.
    /// </summary>
    public static string GetTraceDir()
    {
      if (_traceDir != null)
      {
        return _traceDir;
      }

      if (Directory.Exists(@"G:\XmlEvrolia\"))
      {
        _traceDir = @"G:\XmlEvrolia\";
      }
      else if (Directory.Exists(@"D:\Tmp\XmlEvrolia\"))
      {
        _traceDir = @"D:\Tmp\XmlEvrolia\";
      }

      return _traceDir;
    }

    //------------------------------------------------------------------------
    /// <summary>
    /// Gets the twin in A of the next synchronized character of B in the same
    /// line but in a following segment.
    /// </summary>
    /// <param name="charNoB">Char no b.</param>
    /// <returns>Index in A or -1.</returns>
    //------------------------------------------------------------------------
    private int GetSucCharAInSameLine(int charNoB)
    {
      // First skips to the last character of charNoB's run of consecutive entries sharing its
      // segment and line numbers.
      int noB = charNoB;

      while (noB + 1 < _syncCharactersB.Count &&
             _syncCharactersB[noB + 1].SegmNo == _syncCharactersB[charNoB].SegmNo &&
             _syncCharactersB[noB + 1].LineNo == _syncCharactersB[charNoB].LineNo)
      {
        noB++;
      }

      if (noB + 1 < _syncCharactersB.Count &&
          _syncCharactersB[noB + 1].SegmNo != _syncCharactersB[charNoB].SegmNo &&
          _syncCharactersB[noB + 1].LineNo == _syncCharactersB[charNoB].LineNo)
      {
        while (noB < _syncCharactersB.Count &&
               _syncCharactersB[noB].Twins.Count != 1 &&
               _syncCharactersB[noB].LineNo == _syncCharactersB[charNoB].LineNo)
        {
          noB++;
        }

        if (noB < _syncCharactersB.Count &&
            _syncCharactersB[noB].Twins.Count == 1 &&
            _syncCharactersB[noB].LineNo == _syncCharactersB[charNoB].LineNo)
        {
          return _syncCharactersB[noB].Twins[0];
        }
      }

      // Returns -1 when the line ends with charNoB's segment or no later character of the line has
      // exactly one twin.
      return -1;
    }

    //------------------------------------------------------------------------
    /// <summary>
    /// Gets the twin in A of the next synchronized character of B in the same
    /// block but in a following segment.
    /// </summary>
    /// <param name="charNoB">Char no b.</param>
    /// <returns>Index in A or -1.</returns>
    //------------------------------------------------------------------------
    private int GetSucCharAInSameBlock(int charNoB)
    {
      // Same search as GetSucCharAInSameLine, but bounded by the block number instead of the line
      // number, so the following segment may lie in another line of the block.
      int noB = charNoB;

      while (noB + 1 < _syncCharactersB.Count &&
             _syncCharactersB[noB + 1].SegmNo == _syncCharactersB[charNoB].SegmNo &&
             _syncCharactersB[noB + 1].BlockNo == _syncCharactersB[charNoB].BlockNo)
      {
        noB++;
      }

      if (noB + 1 < _syncCharactersB.Count &&
          _syncCharactersB[noB + 1].SegmNo != _syncCharactersB[charNoB].SegmNo &&
          _syncCharactersB[noB + 1].BlockNo == _syncCharactersB[charNoB].BlockNo)
      {
        while (noB < _syncCharactersB.Count &&
               _syncCharactersB[noB].Twins.Count != 1 &&
               _syncCharactersB[noB].BlockNo == _syncCharactersB[charNoB].BlockNo)
        {
          noB++;
        }

        if (noB < _syncCharactersB.Count &&
            _syncCharactersB[noB].Twins.Count == 1 &&
            _syncCharactersB[noB].BlockNo == _syncCharactersB[charNoB].BlockNo)
        {
          return _syncCharactersB[noB].Twins[0];
        }
      }

      return -1;
    }

    //------------------------------------------------------------------------
    /// <summary>
    /// Gets the characters of the segment of B that replace characters of A.
    /// </summary>
    /// <param name="charNoB">Char no b.</param>
    /// <param name="predNoB">Predecessor in B or -1.</param>
    /// <param name="succNoB">Successor in B or -1.</param>
    /// <param name="minTwinNoA">Smallest removed twin index in A or -1.</param>
    /// <returns>Indices in B or null.</returns>
    //------------------------------------------------------------------------
    private List<int> GetReplacementCharacaterListB(int charNoB, ref int predNoB, ref int succNoB, ref int minTwinNoA)
    {
      // The out values are reset first, so callers see -1 for any of them the scan below does not
      // set, including on the early null return.
      predNoB = -1;
      succNoB = -1;
      minTwinNoA = -1;

      int headSyncNoB = -1;
      int tailSyncNoB = -1;

      // Returns null only for an index outside B; a valid index always yields a list, which may be
      // empty.
      if (charNoB < 0 || charNoB >= _syncCharactersB.Count)
      {
        return null;
      }

      TextLineSegment segm = _syncCharactersB[charNoB].SourceTextLineSegment;
      List<int> replaceList = new List<int>();

      int noB = charNoB;

      // The backward walk stops at the first entry whose segment differs, so it finds the segment
      // start when the segment's entries are consecutive.
      while (noB > 0 && _syncCharactersB[noB - 1].SourceTextLineSegment == segm)
      {
        noB--;
      }

      int segmStartNoB = noB;

      // synchronisierte Zeichen am Anfang des Segments
      while (noB < _syncCharactersB.Count &&
             _syncCharactersB[noB].SourceTextLineSegment == segm &&
             (_syncCharactersB[noB].IsUsed || _syncCharactersB[noB].IsSpace || _syncCharactersB[noB].Twins.Count != 0 || TwinAIsSpace(noB)))
      {
        // The leading run covers characters that are used, spaces or already twinned. Within it,
        // headSyncNoB ends on the last character with a single twin of the same proposal code, the
        // anchor after which replacement starts.
        if (_syncCharactersB[noB].SourceCharacter != null && _syncCharactersB[noB].Twins.Count == 1)
        {
          int twinNoA = _syncCharactersB[noB].Twins[0];

          if (TextSyncAuxiliary.HasSameProposalCode(_syncCharactersA[twinNoA].SourceCharacter, _syncCharactersB[noB].SourceCharacter))
          {
            headSyncNoB = noB;
          }
        }

        noB++;
      }

      // Clamps noB after it ran off the end of the list, so the next loop can index it.
      if (noB >= _syncCharactersB.Count)
      {
        noB = _syncCharactersB.Count - 1;
      }

      while (noB + 1 < _syncCharactersB.Count && _syncCharactersB[noB + 1].SourceTextLineSegment == segm)
      {
        noB++;
      }

      int segmEndNoB = noB;

      // synchronisierte Zeichen am Ende des Segments
      while (noB >= 0 && noB < _syncCharactersB.Count &&
             _syncCharactersB[noB].SourceTextLineSegment == segm &&
             (_syncCharactersB[noB].IsUsed || _syncCharactersB[noB].IsSpace || _syncCharactersB[noB].Twins.Count != 0 || TwinAIsSpace(noB)))
      {
        // Because this scan runs backwards over the trailing run and overwrites tailSyncNoB each
        // time, the value ends on the earliest single-twin, same-proposal-code character in that
        // run.
        if (_syncCharactersB[noB].SourceCharacter != null && _syncCharactersB[noB].Twins.Count == 1)
        {
          int twinNoA = _syncCharactersB[noB].Twins[0];

          if (TextSyncAuxiliary.HasSameProposalCode(_syncCharactersA[twinNoA].SourceCharacter, _syncCharactersB[noB].SourceCharacter))
          {
            tailSyncNoB = noB;
          }
        }

        noB--;
      }

      // Replacement spans from after the head anchor to before the tail anchor, or to the segment
      // edge where an anchor is missing. Example: a segment at B 10-16 has a leading run 10-11
      // with anchor 11 and a trailing run 15-16 where both are anchors. Then head is 11 and tail
      // is 15, entries 12-14 are the candidates, predNoB becomes 11 and succNoB 15.
      noB = headSyncNoB >= 0 ? headSyncNoB + 1 : segmStartNoB;

      if (noB > segmStartNoB && noB < _syncCharactersB.Count && _syncCharactersB[noB].SourceTextLineSegment == segm)
      {
        predNoB = noB - 1;
      }

      int lastNoB = tailSyncNoB >= 0 ? tailSyncNoB - 1 : segmEndNoB;

      // Collection also stops at the first used character, so succNoB can lie before the tail
      // anchor. Each collected character with twins is detached through DeleteTwinCharacters,
      // which may remove A characters from the document. Before that, minTwinNoA records the
      // smallest A index it was linked to.
      while (noB <= lastNoB && _syncCharactersB[noB].SourceTextLineSegment == segm && _syncCharactersB[noB].IsNotUsed)
      {
        if (_syncCharactersB[noB].SourceCharacter != null && _syncCharactersB[noB].Twins.Count > 0)
        {
          int minNoA = _syncCharactersB[noB].Twins.Min();

          if (minTwinNoA < 0 || minNoA < minTwinNoA)
          {
            minTwinNoA = minNoA;
          }

          DeleteTwinCharacters(noB);
        }

        replaceList.Add(noB);
        noB++;
      }

      if (noB < _syncCharactersB.Count && _syncCharactersB[noB].SourceTextLineSegment == segm)
      {
        succNoB = noB;
      }

      return replaceList;
    }

    //------------------------------------------------------------------------
    /// <summary>
    /// Checks whether a twin in A of the character of B is a space.
    /// </summary>
    /// <param name="noB">No b.</param>
    /// <returns><c>true</c>, if a twin is a space.</returns>
    //------------------------------------------------------------------------
    private bool TwinAIsSpace(int noB)
    {
      // A twin whose A character has already been removed (null SourceCharacter) does not count,
      // even if it is flagged as a space.
      foreach (int twinNoA in _syncCharactersB[noB].Twins)
      {
        if (_syncCharactersA[twinNoA].SourceCharacter != null && _syncCharactersA[twinNoA].IsSpace)
        {
          return true;
        }
      }

      return false;
    }

    //------------------------------------------------------------------------
    /// <summary>
    /// Removes the twins of a character of B and deletes twin characters of A
    /// that have no twin left.
    /// </summary>
    /// <param name="noB">No b.</param>
    //------------------------------------------------------------------------
    private void DeleteTwinCharacters(int noB)
    {
      // twinIndex advances only past twins whose A character is already gone. For a live twin the
      // link is removed from both sides, which shifts the next twin into the same index.
      int twinIndex = 0;

      while (twinIndex < _syncCharactersB[noB].Twins.Count)
      {
        bool charRemoved = false;
        int twinNoA = _syncCharactersB[noB].Twins[twinIndex];

        if (_syncCharactersA[twinNoA].SourceCharacter != null)
        {
          _syncCharactersA[twinNoA].Twins.Remove(noB);
          _syncCharactersB[noB].Twins.Remove(twinNoA);

          // An A character left without any twin is marked used and removed from its document
          // together with its boundary spaces. Its entry stays in the list with a null
          // SourceCharacter, so indices held in other Twins lists keep pointing at the same
          // entries.
          if (_syncCharactersA[twinNoA].Twins.Count == 0)
          {
            _syncCharactersA[twinNoA].SetUsed();
            TextSyncAuxiliary.RemoveCharacterAndCleanParentAndBoundarySpaces(_syncCharactersA[twinNoA].SourceCharacter);
            _syncCharactersA[twinNoA].SourceCharacter = null;
            charRemoved = true;
          }
        }
        else
        {
          twinIndex++;
        }

        if (charRemoved)
        {
          // The boundary check runs only after a removal and receives the index of the A entry
          // just cleared.
          TextSyncAuxiliary.CheckBoundarySyncCharacter(ref _syncCharactersA, twinNoA, ref _syncCharactersB);
        }
      }
    }

    //------------------------------------------------------------------------
    /// <summary>
    /// Collects all segments of A and B that correspond to each other,
    /// starting from a character of A.
    /// </summary>
    /// <param name="charNoA">Char no a.</param>
    /// <param name="twinSegmListA">Segments of A.</param>
    /// <param name="twinSegmListB">Segments of B.</param>
    //------------------------------------------------------------------------
    private void GetAllOverlappingSegments(int charNoA, ref List<TextLineSegment> twinSegmListA, ref List<TextLineSegment> twinSegmListB)
    {
      // Nothing is collected for an index outside A or for an A character without twins. The lists
      // are appended to, not cleared.
      if (charNoA < 0 || charNoA >= _syncCharactersA.Count || _syncCharactersA[charNoA].Twins.Count == 0)
      {
        return;
      }

      int twinNoB = -1;

      twinSegmListA.Add(_syncCharactersA[charNoA].SourceTextLineSegment);

      // The best B segment for the A character is preferred. Without one, the first character of
      // A's segment that has a twin supplies the B segment through its first twin; if no character
      // has a twin, only the A segment is returned.
      TextLineSegment bestSegm = getBestTwinSegment(charNoA, ref _syncCharactersA, ref _syncCharactersB, ref twinNoB);

      if (bestSegm == null)
      {
        int charNo = TextSyncAuxiliary.GetCharIndexOfSegmentWithTwin(ref _syncCharactersA, 0, _syncCharactersA[charNoA].SourceTextLineSegment);

        if (charNo < 0)
        {
          return;
        }

        twinNoB = _syncCharactersA[charNo].Twins[0];
        twinSegmListB.Add(_syncCharactersB[twinNoB].SourceTextLineSegment);
      }
      else
      {
        twinSegmListB.Add(bestSegm);
      }

      if (twinSegmListA.Count > 0 && twinSegmListB.Count > 0)
      {
        int countA = 0;
        int countB = 0;

        // Grows both lists alternately until a full round adds nothing: A segments pull in their
        // corresponding B segments and the reverse. Both counts start at zero, so at least one
        // round runs.
        while (countA != twinSegmListA.Count || countB != twinSegmListB.Count)
        {
          countA = twinSegmListA.Count;
          countB = twinSegmListB.Count;

          GetCorrespondingSegments(ref twinSegmListA, ref _syncCharactersA, ref _syncCharactersB, ref twinSegmListB);
          GetCorrespondingSegments(ref twinSegmListB, ref _syncCharactersB, ref _syncCharactersA, ref twinSegmListA);
        }
      }
    }

    //------------------------------------------------------------------------
    /// <summary>
    /// Gets the segment that overlaps the most other segments of the list.
    /// </summary>
    /// <param name="segmList">Segment list.</param>
    /// <param name="minOverl">Overlaps that must be exceeded.</param>
    /// <returns>The segment or null.</returns>
    //------------------------------------------------------------------------
    private TextLineSegment GetMostOverlappingSegment(ref List<TextLineSegment> segmList, int minOverl)
    {
      if (segmList.Count == 0)
      {
        return null;
      }

      TextLineSegment bestSegm = null;
      int bestOverlapCount = 0;

      // Every pair is compared, so the cost grows with the square of the list size. A segment
      // qualifies only if it overlaps strictly more than minOverl others. Example: with minOverl
      // 0, if S1 tests as overlapping S2 and S3 and each of those overlaps only S1, the counts are
      // 2, 1, 1 and S1 wins.
      foreach (TextLineSegment segm in segmList)
      {
        int overlapCount = 0;

        foreach (TextLineSegment otherSegm in segmList)
        {
          if (segm != otherSegm && TextSyncCheck.IsOverlapParallelogram(segm.Geometry, otherSegm.Geometry))
          {
            overlapCount++;
          }
        }

        if (overlapCount > minOverl)
        {
          if (bestSegm == null)
          {
            bestSegm = segm;
            bestOverlapCount = overlapCount;
          }
          else if (overlapCount == bestOverlapCount)
          {
            // On equal counts, the segment whose B characters carry more multi-twin links wins; if
            // that is also equal, the earlier segment is kept.
            int bestComplexTwins = GetComplexTwins(bestSegm);

            if (GetComplexTwins(segm) > bestComplexTwins)
            {
              bestSegm = segm;
              bestOverlapCount = overlapCount;
            }
          }
          else if (overlapCount > bestOverlapCount)
          {
            bestSegm = segm;
            bestOverlapCount = overlapCount;
          }
        }
      }

      // Returns null when the list is empty or no segment exceeds minOverl.
      return bestSegm;
    }

    //------------------------------------------------------------------------
    /// <summary>
    /// Counts the twins of the characters of a segment of B that have more
    /// than one twin.
    /// </summary>
    /// <param name="segm">Segment of B.</param>
    /// <returns>Amount of twins.</returns>
    //------------------------------------------------------------------------
    private int GetComplexTwins(TextLineSegment segm)
    {
      int twinCount = 0;

      // Starts at the segment's first entry in B and stops at the first entry of another segment,
      // so only one consecutive run is counted.
      for (int noB = TextSyncAuxiliary.GetCharIndexOfSegment(ref _syncCharactersB, 0, segm);
           noB < _syncCharactersB.Count && _syncCharactersB[noB].SourceTextLineSegment == segm;
           noB++)
      {
        // Only characters with more than one twin add, and they add their full twin count: twin
        // counts 1, 3 and 2 give 5.
        if (_syncCharactersB[noB].Twins.Count > 1)
        {
          twinCount += _syncCharactersB[noB].Twins.Count;
        }
      }

      return twinCount;
    }

    //------------------------------------------------------------------------
    /// <summary>
    /// Handles characters of B whose twins lie in several segments of A
    /// without a best twin segment.
    /// </summary>
    //------------------------------------------------------------------------
    private void SyncronizeCharactersCase_9_1()
    {
      // Looks for an unused, non-space B character that is linked to A characters in more than one
      // segment and has no best twin segment to resolve it.
      for (int bNo = 0; bNo < _syncCharactersB.Count; bNo++)
      {
        if (_syncCharactersB[bNo].IsNotUsed && !_syncCharactersB[bNo].IsSpace && _syncCharactersB[bNo].Twins.Count > 1)
        {
          List<TextLineSegment> segmListA = getSegmentsOfTwins(_syncCharactersB[bNo].Twins, _syncCharactersA);

          if (segmListA.Count > 1)
          {
            int twinNo = 0;

            if (getBestTwinSegment(bNo, ref _syncCharactersB, ref _syncCharactersA, ref twinNo) == null)
            {
              // Special path for exactly two A segments of the same direction. It applies when the
              // character has no single-twin anchor in its own segment but does have one in its
              // line, and it turns the character into a one-character line of A next to that
              // anchor.
              if (segmListA.Count == 2 && segmListA[0].Geometry.GetDirection() == segmListA[1].Geometry.GetDirection())
              {
                int prevNoB = TextSyncFind.FindPrevSyncCharInSameTextLineSegment(ref _syncCharactersB, bNo);
                int succNoB = TextSyncFind.FindSuccSyncCharInSameTextLineSegment(ref _syncCharactersB, bNo);

                if (prevNoB < 0 && succNoB < 0)
                {
                  prevNoB = TextSyncFind.FindPrevSyncCharInSameTextLine(ref _syncCharactersB, bNo);
                  succNoB = TextSyncFind.FindSuccSyncCharInSameTextLine(ref _syncCharactersB, bNo);

                  if (prevNoB >= 0 || succNoB >= 0)
                  {
                    // twinNoA ends as the last detached twin, whose block number is given to the
                    // clone. Its entry stays in the list after its character is removed, so
                    // BlockNo is still readable.
                    int twinNoA = _syncCharactersB[bNo].Twins[0];

                    while (_syncCharactersB[bNo].Twins.Count > 0)
                    {
                      twinNoA = _syncCharactersB[bNo].Twins[0];

                      _syncCharactersB[bNo].Twins.Remove(twinNoA);
                      _syncCharactersA[twinNoA].Twins.Remove(bNo);

                      // Only A characters left with no twin are deleted; those still linked to
                      // other B characters remain.
                      if (_syncCharactersA[twinNoA].Twins.Count == 0)
                      {
                        _syncCharactersA[twinNoA].SetUsed();
                        TextSyncAuxiliary.RemoveCharacterAndCleanParent(_syncCharactersA[twinNoA].SourceCharacter);
                        _syncCharactersA[twinNoA].SourceCharacter = null;
                      }
                    }

                    TextLineSegment newSegment = new TextLineSegment();
                    // The clone gets fresh segment and line numbers from A's counters, which are
                    // advanced here.
                    SyncCharacter cloneChar = TextSyncAuxiliary.CloneSyncChar(ref _syncCharactersA, ref _syncCharactersB, bNo, true, _segmNoA++, _lineNoA++, _syncCharactersA[twinNoA].BlockNo);

                    if (cloneChar != null)
                    {
                      newSegment.AddChild(cloneChar.SourceCharacter);
                      newSegment.SetLinearTopology();

                      TextLine newLine = new TextLine();
                      newLine.AddChild(newSegment);

                      // The new line is inserted after the previous line if there is an anchor
                      // before, otherwise before the next line.
                      if (prevNoB >= 0)
                      {
                        int prevNoA = _syncCharactersB[prevNoB].Twins[0];
                        _syncCharactersA[prevNoA].SourceTextBlock.InsertLineAfter(_syncCharactersA[prevNoA].SourceTextLine, newLine);
                      }
                      else if (succNoB >= 0)
                      {
                        int succNoA = _syncCharactersB[succNoB].Twins[0];
                        _syncCharactersA[succNoA].SourceTextBlock.InsertLineBefore(_syncCharactersA[succNoA].SourceTextLine, newLine);
                      }
                    }

                    // The character is marked used even when cloning returned null. The method
                    // then returns, so this path handles at most one character per call and later
                    // B characters are not examined.
                    _syncCharactersB[bNo].SetUsed();
                    return;
                  }
                }
              }

              // Twins des ganzen Segments lösen und Segment als neuen Block einfügen
              int charNoB = bNo;

              // General path: every character of bNo's segment loses all its twin links and is
              // marked used, and the segment is then inserted into A as a new block. Unlike the
              // path above, A characters left without twins here are not deleted.
              while (charNoB > 0 && _syncCharactersB[charNoB - 1].SourceTextLineSegment == _syncCharactersB[bNo].SourceTextLineSegment)
              {
                charNoB--;
              }

              while (charNoB < _syncCharactersB.Count && _syncCharactersB[charNoB].SourceTextLineSegment == _syncCharactersB[bNo].SourceTextLineSegment)
              {
                while (_syncCharactersB[charNoB].Twins.Count > 0)
                {
                  int twinNoA = _syncCharactersB[charNoB].Twins[0];

                  _syncCharactersB[charNoB].Twins.Remove(twinNoA);
                  _syncCharactersA[twinNoA].Twins.Remove(charNoB);
                }

                _syncCharactersB[charNoB].SetUsed();
                charNoB++;
              }

              TextBlock newBlock = new TextBlock();
              TextLineSegment segmB = _syncCharactersB[bNo].SourceTextLineSegment;

              TextSyncAuxiliary.InsertSegment(ref _syncCharactersA, ref _syncCharactersB, newBlock, segmB);

              // The block is attached to page A only if InsertSegment gave it lines. Marking the
              // segment used keeps the outer loop from handling it again.
              if (newBlock.TextLines.Count > 0 && _textPageA != null)
              {
                _textPageA.AddChild(newBlock);
              }
            }
          }
        }
      }
    }

    //------------------------------------------------------------------------
    /// <summary>
    /// Synchronizes the characters.
    /// </summary>
    //------------------------------------------------------------------------
    private void SyncronizeCharactersCase_1_3_4_5()
    {
      // aNo is advanced by hand because the handlers return an index. After the one-twin case and
      // the line-break cases, the loop resumes after the returned index; after Case_5, the
      // returned index itself is examined again.
      int aNo = 0;

      while (aNo < _syncCharactersA.Count)
      {
        // Only unused A characters that are not clones and still have a character and a segment
        // are worked on; all others are skipped.
        bool firstTworkToDo = _syncCharactersA[aNo].IsNotUsed && (_syncCharactersA[aNo].Clone.Count == 0) && _syncCharactersA[aNo].SourceCharacter != null && _syncCharactersA[aNo].SourceTextLineSegment != null;

        if (firstTworkToDo == true)
        {
          if (_syncCharactersA[aNo].Twins.Count == 1)
          {
            // Case-1
            aNo = SyncronizeCharactersCase_1(aNo);
            aNo++;
          }
          else if (_syncCharactersA[aNo].Twins.Count > 1)
          {
            // check if characterBroken To Lines
            if (TextSyncCheck.IsCharacterBrokenToLines(ref _syncCharactersA, aNo, ref _syncCharactersB) == true)
            {
              //case-5
              if (IsCase8(aNo, _syncCharactersA[aNo].Twins[0]))
              {
                aNo = Case8CharacterBrokenToLines(aNo, _syncCharactersA[aNo].Twins[0]);
              }
              else
              {
                // When this check finds the twins in the same segment, neither handler runs and
                // the loop just moves on.
                if (TextSyncCheck.CheckSameTwinSegment(ref _syncCharactersA, aNo, ref _syncCharactersB, _syncCharactersA[aNo].Twins[0]) == false)
                {
                  aNo = Case6CharacterBrokenToLines(aNo, _syncCharactersA[aNo].Twins[0]);
                }
              }

              aNo++;
            }
            else
            {
              bool sameSegm = TextSyncCheck.IsSyncCharsInSameSegment(ref _syncCharactersB, _syncCharactersA[aNo].Twins);

              TextLineSegment segm = _syncCharactersB[_syncCharactersA[aNo].Twins[0]].SourceTextLineSegment;

              // A one-character space segment in A whose twins are exactly all characters of one B
              // segment is not synchronised; its links are dropped on both sides. Example: a space
              // twinned with all 3 characters of a 3-character B segment loses all 3 links.
              if (sameSegm && segm != null &&
                  _syncCharactersA[aNo].SourceTextLineSegment.Characters.Count == 1 &&
                  TextSyncCheck.IsSpaceSegment(_syncCharactersA[aNo].SourceTextLineSegment) &&
                  segm.Characters.Count == _syncCharactersA[aNo].Twins.Count)
              {
                while (_syncCharactersA[aNo].Twins.Count > 0)
                {
                  int bNo = _syncCharactersA[aNo].Twins[0];

                  _syncCharactersB[bNo].Twins.Remove(aNo);
                  _syncCharactersA[aNo].Twins.Remove(bNo);
                }

                aNo++;
              }
              else
              {
                bool differentSegment = TextSyncCheck.IsSyncCharsSegmentsNotOverlapping(ref _syncCharactersB, _syncCharactersA[aNo].Twins);

                // Twins that all lie in one B segment, or in B segments that do not overlap, go to
                // Case_3_4.
                if (sameSegm || differentSegment)
                {
                  //case-3-4
                  aNo = SyncronizeCharactersCase_3_4(aNo);
                  aNo++;
                }
                else
                {
                  // The links are dropped without advancing aNo; the next round finds the
                  // character twinless and steps past it.
                  if (TextSyncCheck.IsSpaceSegment(_syncCharactersA[aNo].SourceTextLineSegment))
                  {
                    // bei einem space als row keine Synchronisierung möglich
                    while (_syncCharactersA[aNo].Twins.Count > 0)
                    {
                      int bNo = _syncCharactersA[aNo].Twins[0];

                      _syncCharactersB[bNo].Twins.Remove(aNo);
                      _syncCharactersA[aNo].Twins.Remove(bNo);
                    }
                  }
                  else
                  {
                    // überlappt keiner ist aber Parallelogramm im Twin
                    Case5ManageOneCharSegments(aNo);

                    // If resolving one-character segments left one twin or none, aNo is not
                    // advanced, so the next round handles the character by the one-twin path or
                    // skips it.
                    if (_syncCharactersA[aNo].Twins.Count > 1)
                    {
                      aNo = SyncronizeCharactersCase_5(aNo);
                    }
                  }
                }
              }
            }
          }
          else
          {
            // Characters with no twins are left as they are.
            aNo++;
          }
        }
        else
        {
          aNo++;
        }
      }
    }

    //------------------------------------------------------------------------
    /// <summary>
    /// Connects the twins.
    /// </summary>
    /// <param name="charNoA">Char no a.</param>
    /// <param name="charNoB">Char no b.</param>
    //------------------------------------------------------------------------
    void ConnectTwins(int charNoA, int charNoB)
    {
      // Adds the link on both sides without checking for an existing one, so connecting the same
      // pair twice stores it twice. The pair also becomes the last used pair.
      _lastUsedCharNoA = charNoA;
      _lastUsedCharNoB = charNoB;

      _syncCharactersA[charNoA].Twins.Add(charNoB);
      _syncCharactersB[charNoB].Twins.Add(charNoA);
    }

    //------------------------------------------------------------------------
    /// <summary>
    /// Splits the twins.
    /// </summary>
    /// <param name="charA">Char a.</param>
    /// <param name="charB">Char b.</param>
    //------------------------------------------------------------------------
    void SplitTwins(int charA, int charB)
    {
      // Removes one occurrence of the link from each side; for a pair that is not linked, both
      // lists stay unchanged.
      _syncCharactersA[charA].Twins.Remove(charB);
      _syncCharactersB[charB].Twins.Remove(charA);
    }

    //------------------------------------------------------------------------
    /// <summary>
    /// Syncronizes the rotated blocks.
    /// </summary>
    //------------------------------------------------------------------------
    void SyncronizeRotatedBlocks()
    {
      // The counters run on through all three passes, and blockNoB is bumped after every list
      // rebuild, so rebuilt lists keep getting higher block numbers within this call.
      int segmNoB = 0, lineNoB = 0, blockNoB = 0;

      foreach (TextBlock curBlockB in _twistTextBlockBList)
      {
        if (curBlockB.IsTextBlock() == true && curBlockB.TextLines.Count > 0)
        {
          // Pass 1 matches each rotated B block against the current A list, which this pass does
          // not rebuild, and replaces A characters of the wrong direction.
          _syncCharactersB.Clear();

          TextSyncWorker.CreateSyncCharacterListFromBlock(_syncCharactersB, curBlockB, ref segmNoB, ref lineNoB, ref blockNoB);

          blockNoB++;

          if (_syncCharactersB.Count > 0)
          {
            // Old links are cleared on both sides before FindTwins, because twin indices from the
            // previous lists would now point at different entries.
            TextSyncAuxiliary.ClearTwins(ref _syncCharactersA);
            TextSyncAuxiliary.ClearTwins(ref _syncCharactersB);

            _lastUsedCharNoA = -1;
            _lastUsedCharNoB = -1;

            FindTwins();

            ReplaceCharactersAWrongDirection();
          }
        }
      }

      foreach (TextBlock curBlockB in _twistTextBlockBList)
      {
        if (curBlockB.IsTextBlock() == true && curBlockB.TextLines.Count > 0)
        {
          _syncCharactersB.Clear();

          TextSyncWorker.CreateSyncCharacterListFromBlock(_syncCharactersB, curBlockB, ref segmNoB, ref lineNoB, ref blockNoB);

          blockNoB++;

          if (_syncCharactersB.Count > 0)
          {
            // Pass 2 pairs each rotated B block with each rotated A block. The direction of the
            // first character in each list decides between same-direction work and replacement.
            Compass blockCompass = _syncCharactersB[0].SourceCharacter.Geometry.GetDirection();

            foreach (TextBlock curBlockA in _twistTextBlockAList)
            {
              _syncCharactersA.Clear();

              // A's list is rebuilt before the block is checked, so even an empty or non-text A
              // block replaces the list contents.
              TextSyncWorker.CreateSyncCharacterListFromBlock(_syncCharactersA, curBlockA, ref segmNoB, ref lineNoB, ref blockNoB);

              blockNoB++;

              if (_syncCharactersA.Count > 0 && curBlockA.IsTextBlock() == true && curBlockA.TextLines.Count > 0)
              {
                TextSyncAuxiliary.ClearTwins(ref _syncCharactersA);
                TextSyncAuxiliary.ClearTwins(ref _syncCharactersB);

                _lastUsedCharNoA = -1;
                _lastUsedCharNoB = -1;

                FindTwins();

                // Directions are compared only on the first character of each list; the other
                // characters are not examined.
                if (blockCompass == _syncCharactersA[0].SourceCharacter.Geometry.GetDirection())
                {
                  WorkRotatedBlockSameDirection();
                }
                else
                {
                  ReplaceCharactersAWrongDirection();
                }
              }
            }
          }
        }
      }

      int twistNo = 0;

      // Pass 3 goes line by line through the rotated B blocks. A line whose twins are found in no
      // rotated A block of its direction is moved into a new block of page A.
      while (twistNo < _twistTextBlockBList.Count)
      {
        if (_twistTextBlockBList[twistNo].IsTextBlock() == true && _twistTextBlockBList[twistNo].TextLines.Count > 0)
        {
          TextBlock curBlockB = _twistTextBlockBList[twistNo];

          int lineNo = 0;

          while (lineNo < curBlockB.TextLines.Count)
          {
            TextLine curLineB = curBlockB.TextLines[lineNo];

            if (curLineB.TextLineSegments.Count > 0)
            {
              _syncCharactersB.Clear();

              TextSyncWorker.CreateSyncCharacterListFromLine(_syncCharactersB, curLineB, ref segmNoB, ref lineNoB, ref blockNoB);

              blockNoB++;

              if (_syncCharactersB.Count > 0)
              {
                Compass lineCompass = _syncCharactersB[0].SourceCharacter.Geometry.GetDirection();
                bool neighborFound = false;

                foreach (TextBlock curBlockA in _twistTextBlockAList)
                {
                  _syncCharactersA.Clear();

                  TextSyncWorker.CreateSyncCharacterListFromBlock(_syncCharactersA, curBlockA, ref segmNoB, ref lineNoB, ref blockNoB);

                  blockNoB++;

                  if (_syncCharactersA.Count > 0 && _syncCharactersB.Count > 0 && curBlockA.IsTextBlock() == true && curBlockA.TextLines.Count > 0 && lineCompass == _syncCharactersA[0].SourceCharacter.Geometry.GetDirection())
                  {
                    TextSyncAuxiliary.ClearTwins(ref _syncCharactersA);
                    TextSyncAuxiliary.ClearTwins(ref _syncCharactersB);

                    _lastUsedCharNoA = -1;
                    _lastUsedCharNoB = -1;

                    FindTwins();

                    // The search ends at the first A block for which IsTwinInLine reports a twin
                    // for the line from entry 0.
                    if (TextSyncWorker.IsTwinInLine(ref _syncCharactersB, 0) == true)
                    {
                      neighborFound = true;
                      break;
                    }
                  }
                }

                if (neighborFound == false)
                {
                  // After the line is moved and removed from its block, lineNo stays the same,
                  // because the next line shifts into its place.
                  LineBToNewBlockA(curLineB, _textPageA);

                  curBlockB.RemoveChild(curLineB);
                }
                else
                {
                  lineNo++;
                }
              }
              else
              {
                lineNo++;
              }
            }
            else
            {
              lineNo++;
            }
          }

          // Each processed block leaves the list, and twistNo stays the same for the same reason.
          // Blocks that are not text or have no lines are skipped and remain in the list.
          _twistTextBlockBList.Remove(curBlockB);
        }
        else
        {
          twistNo++;
        }
      }
    }
  }
}
