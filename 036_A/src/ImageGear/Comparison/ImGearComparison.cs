using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO.Compression;
using System.Text.RegularExpressions;
using System.Collections;
using System.Security.Cryptography;

using ImageGear.Core;
using ImageGear.Formats.PDF;
using ImageGear.Formats;
using A;

namespace ImageGear.Comparison
{
	/// <summary>
	/// Provides methods to compare two documents.
	/// </summary>
	public static class ImGearComparison
	{
		/// <overloads>
		/// Compares two documents and returns true if they are different.
		/// </overloads>
		/// <param name="oldDocument">
        /// The original document.
        /// </param>
        /// <param name="newDocument">
        /// The new document that will be compared to the old one.
        /// </param>
        /// <returns>
        /// <b>True</b> if either the text or the image content of the two
        /// documents is different; <b>false</b> otherwise. 
        /// </returns>
        /// <seelaso cref="M:ImageGear.Comparison.ImGearComparison.HasTextDifferences(ImageGear.Core.ImGearDocument,ImageGear.Core.ImGearDocument)"/>
        /// <seelaso cref="M:ImageGear.Comparison.ImGearComparison.HasImageDifferences(ImageGear.Core.ImGearDocument,ImageGear.Core.ImGearDocument)"/>
        public static bool HasDifferences( ImGearDocument oldDocument, ImGearDocument newDocument )
		{
			return HasDifferences( oldDocument, newDocument, (ComparisonOptions)null );
		}

		/// <param name="oldDocument">
		/// The original document.
		/// </param>
		/// <param name="newDocument">
		/// The new document that will be compared to the old one.
		/// </param>
		/// <param name="options">
		/// Specifies the options for the comparison.
		/// </param>
		/// <returns>
		/// <b>True</b> if either the text or the image content of the two
		/// documents is different; <b>false</b> otherwise. 
		/// </returns>
		/// <seelaso cref="M:ImageGear.Comparison.ImGearComparison.HasTextDifferences(ImageGear.Core.ImGearDocument,ImageGear.Core.ImGearDocument,ImageGear.Comparison.TextComparisonOptions)"/>
		/// <seelaso cref="M:ImageGear.Comparison.ImGearComparison.HasImageDifferences(ImageGear.Core.ImGearDocument,ImageGear.Core.ImGearDocument,ImageGear.Comparison.ImageComparisonOptions)"/>
        public static bool HasDifferences( ImGearDocument oldDocument, ImGearDocument newDocument, ComparisonOptions options )
		{
			// The image pass runs only when the text pass finds nothing, because ||
			// short-circuits.
			return HasTextDifferences( oldDocument, newDocument,
				( options == null ? null : options.Text ) ) || HasImageDifferences( oldDocument, newDocument,
				( options == null ? null : options.Image ) );
		}

		/// <overloads>
		/// Compares the text content of two documents and returns true if the 
		/// content is different.
		/// </overloads>
		/// <param name="oldDocument">
		/// The original document.
		/// </param>
		/// <param name="newDocument">
		/// The new document that will be compared to the old one.
		/// </param>
		/// <returns>
		/// <b>True</b> if the text content of the two documents is different;
		/// <b>false</b> otherwise. 
		/// </returns>
		public static bool HasTextDifferences( ImGearDocument oldDocument, ImGearDocument newDocument )
		{
			return HasTextDifferences( oldDocument, newDocument, null );
		}

		/// <param name="oldDocument">
		/// The original document.
		/// </param>
		/// <param name="newDocument">
		/// The new document that will be compared to the old one.
		/// </param>
		/// <param name="options">
		/// Specifies the options for the comparison.
		/// </param>
		/// <returns>
		/// <b>True</b> if the text content of the two documents is different;
		/// <b>false</b> otherwise. 
		/// </returns>
		public static bool HasTextDifferences( ImGearDocument oldDocument, ImGearDocument newDocument,
			TextComparisonOptions options )
		{
			IList<ComparisonItem> oldText = DocumentTextAccessor.GetText( oldDocument, options );
			IList<ComparisonItem> newText = DocumentTextAccessor.GetText( newDocument, options );
			// Different item counts already prove a difference, so the diff is skipped; equal
			// counts can still hide reordered or replaced items.
			if ( oldText.Count != newText.Count )
			{
				return true;
			}

			return Compare( oldText, newText ).Count > 0;
		}

		/// <overloads>
		/// Compares the image content of two documents and returns true if the 
		/// content is different.
		/// </overloads>
		/// <param name="oldDocument">
		/// The original document.
		/// </param>
		/// <param name="newDocument">
		/// The new document that will be compared to the old one.
		/// </param>
		/// <returns>
		/// <b>True</b> if the image content of the two documents is different;
		/// <b>false</b> otherwise. 
		/// </returns>
		public static bool HasImageDifferences( ImGearDocument oldDocument, ImGearDocument newDocument )
		{
			return HasImageDifferences( oldDocument, newDocument, null );
		}

		/// <param name="oldDocument">
		/// The original document.
		/// </param>
		/// <param name="newDocument">
		/// The new document that will be compared to the old one.
		/// </param>
		/// <param name="options">
		/// Specifies the options for the comparison.
		/// </param>
		/// <returns>
		/// <b>True</b> if the image content of the two documents is different;
		/// <b>false</b> otherwise. 
		/// </returns>
		public static bool HasImageDifferences( ImGearDocument oldDocument, ImGearDocument newDocument,
			ImageComparisonOptions options )
		{
			IList<ComparisonItem> oldImages = DocumentTextAccessor.GetImages( oldDocument, options );
			IList<ComparisonItem> newImages = DocumentTextAccessor.GetImages( newDocument, options );
			// Different image counts already prove a difference; equal counts still need the diff
			// to catch swapped or replaced images.
			if ( oldImages.Count != newImages.Count )
			{
				return true;
			}

			return Compare( oldImages, newImages ).Count > 0;
		}

		/// <overloads>
		/// Compares two documents and returns the comparison result.
		/// </overloads>
		/// <param name="oldDocument">
		/// The base to which to compare the new document.
		/// </param>
		/// <param name="newDocument">
		/// The new document that will be compared to the base.
		/// </param>
		/// <returns>
		/// An object that contains the differences found between the two documents.
		/// </returns>
		public static IComparisonResult Compare( ImGearDocument oldDocument, ImGearDocument newDocument )
		{
			return Compare( oldDocument, newDocument, null );
		}

		/// <param name="oldDocument">
		/// The base to which to compare the new document.
		/// </param>
		/// <param name="newDocument">
		/// The new document that will be compared to the base.
		/// </param>
		/// <param name="options">
		/// Specifies the options for the comparison.
		/// </param>
		/// <returns>
		/// An object that contains the differences found between the two documents.
		/// </returns>
		public static IComparisonResult Compare( ImGearDocument oldDocument, ImGearDocument newDocument,
			ComparisonOptions options )
		{
			// Text and image items are diffed as separate sequences, so a text edit never shifts
			// image positions or the reverse.
			ComparisonResult result = new ComparisonResult();

			TextComparisonOptions textOptions = ( options == null ? null : options.Text );
			result.OldText = DocumentTextAccessor.GetText( oldDocument, textOptions );
			result.NewText = DocumentTextAccessor.GetText( newDocument, textOptions );
			result.TextChangeList = Compare( result.OldText, result.NewText );

			ImageComparisonOptions imageOptions = ( options == null ? null : options.Image );
			result.OldImages = DocumentTextAccessor.GetImages( oldDocument, imageOptions );
			result.NewImages = DocumentTextAccessor.GetImages( newDocument, imageOptions );
			result.ImageChangeList = Compare( result.OldImages, result.NewImages );

			// Boxes come only from the old document, so they match the page indices that deletions
			// refer to.
			result.Boxes = GetBoxes( oldDocument );

			return result;
		}

		/// <summary>
		/// Compares two lists of items and returns a listing of the differences between the lists.
		/// </summary>
		/// <param name="oldList">
		/// The original list of items.
		/// </param>
		/// <param name="newList">
		/// The new list of items.
		/// </param>
		internal static IList<ChangeList> Compare( IList<ComparisonItem> oldList, IList<ComparisonItem> newList )
		{
			// Both inputs are wrapped whole; BobMyers recurses on sub-ranges of these views.
			KParray<ComparisonItem> oldArray = new KParray<ComparisonItem>( oldList, 0, oldList.Count );
			KParray<ComparisonItem> newArray = new KParray<ComparisonItem>( newList, 0, newList.Count );

			List<ChangeList> result = new List<ChangeList>();
			BobMyers( result, oldArray, newArray );
			// An empty script means the lists are equal, and the later passes all read
			// cl[0]-relative state, so they are skipped.
			if ( result.Count == 0 )
			{
				return result;
			}
			// The passes run in this order: DELETE is put ahead of INSERT at the same spot,
			// contiguous entries are merged, entries split by a repeated run are joined, and then
			// each entry is moved forward past items that match.
			SlideChanges( result );
			MergeChangeList( result );
			MakeExact( result, oldList, newList );
			MoveBackSnakes( result, oldList, newList );
			return result;
		}

		/// <summary>
		/// C# % keeps the sign of x, so -1 % 6 is -1; this returns 5, which lets negative diagonals
		/// index the ring arrays.
		/// </summary>
		private static int PositiveMod( int x, int y )
		{
			return ( ( x % y ) + y ) % y;
		}

		/// <summary>
		/// Finds the differences between two portions of the lists with the Myers algorithm.
		/// </summary>
		/// <param name="result">
		/// List where the results should be saved.
		/// </param>
		/// <param name="oldData">
		/// Portion of the original file where the search should be conducted.
		/// </param>
		/// <param name="newData">
		/// Portion of the new file where the search should be conducted.
		/// </param>
		/// <param name="oldStart">
		/// The position of the portion in the original list.
		/// </param>
		/// <param name="newStart">
		/// The position of the portion in the new list.
		/// </param>
		private static void BobMyers( IList<ChangeList> result, KParray<ComparisonItem> oldData, KParray<ComparisonItem> newData, int oldStart = 0, int newStart = 0 )
		{
			// Base case: if one side is empty, the whole other side is a single DELETE or INSERT
			// at the given offsets.
			if ( oldData.Count <= 0 || newData.Count <= 0 )
			{
				if ( oldData.Count > 0 )
				{
					result.Add( new ChangeList( CListOp.DELETE, oldStart, newStart, oldData.Count ) );
				}
				else if ( newData.Count > 0 )
				{
					result.Add( new ChangeList( CListOp.INSERT, oldStart, newStart, newData.Count ) );
				}
				return;
			}

			int datalen = oldData.Count + newData.Count;
			// The parity of the total length decides whether overlap is checked after the forward
			// step or after the reverse step of each round.
			int deltaParity = datalen % 2;
			// Each array holds one furthest-reaching x per diagonal, indexed modulo halfd. This
			// works because only about 2*min(n,m)+1 diagonals can be live at once.
			int halfd = 2 * Math.Min( oldData.Count, newData.Count ) + 2;
			int[] gF = new int[halfd];
			int[] gB = new int[halfd];
			// Forward and reverse paths must meet within about half the total edit distance, so d
			// never needs to go further.
			int dMin = ( datalen + 1 ) / 2 + 1;
			for ( int d = 0; d < dMin; d++ )
			{
				for ( int reverseD = 0; reverseD < 2; reverseD++ )
				{
					bool forward = ( reverseD == 0 );
					int[] gNow = ( forward ? gF : gB );
					int[] gLast = ( forward ? gB : gF );

					int kOffset = ( forward ? 1 : 0 );
					bool deltaOdd = ( deltaParity == kOffset );
					// The diagonal range is clipped so that no path starts outside the grid once d
					// exceeds a side's length.
					int kStart = -( d - 2 * Math.Max( 0, d - newData.Count ) );
					int kEnd = d - 2 * Math.Max( 0, d - oldData.Count ) + 1;

					// zOffset is the reverse-search diagonal that lines up with forward diagonal
					// k. It starts at (n-m)-kStart and falls by 2 as k rises by 2.
					int zOffset = oldData.Count - newData.Count - kStart;
					for ( int k = kStart; k < kEnd; k += 2, zOffset -= 2 )
					{
						int u;
						// Step down from k+1 (an insertion) at the lower edge, or when k+1 reaches
						// further. Otherwise step right from k-1 (a deletion).
						if ( k == -d || ( k != d && gNow[PositiveMod( k - 1, halfd )] < gNow[PositiveMod( k + 1, halfd )] ) )
						{
							u = gNow[PositiveMod( k + 1, halfd )];
						}
						else
						{
							u = gNow[PositiveMod( k - 1, halfd )] + 1;
						}
						int v = u - k;
						int x = u;
						int y = v;
						// Follow the run of equal items. The reverse pass compares from the ends
						// of both lists, so x and y count back from the end.
						for ( ; ( ( x < oldData.Count ) && ( y < newData.Count ) ) && ( forward ? oldData[x].Equals( newData[y] ) : oldData[oldData.Count - 1 - x].Equals( newData[newData.Count - 1 - y] ) ); x++, y++ )
                        {
                        }

						gNow[PositiveMod( k, halfd )] = x;

						if ( deltaOdd && ( zOffset >= -( d - kOffset ) && zOffset <= d - kOffset ) )
						{
							// The paths overlap when the forward and reverse x values together
							// span the old list. The middle snake runs from (xE,yE) to (xB,yB).
							if ( x + gLast[PositiveMod( zOffset, halfd )] >= oldData.Count )
							{
								int snakeLength = 2 * d - kOffset;
								int xE = ( forward ? u : oldData.Count - x );
								int yE = ( forward ? v : newData.Count - y );
								int xB = ( forward ? x : oldData.Count - u );
								int yB = ( forward ? y : newData.Count - v );
								// For a real split, each side of the middle snake is solved on its
								// own, with its offsets added to oldStart and newStart.
								if ( snakeLength > 1 || ( ( xE != xB ) && ( yE != yB ) ) )
								{
									BobMyers( result, new KParray<ComparisonItem>( oldData, 0, xE ), new KParray<ComparisonItem>( newData, 0, yE ), oldStart, newStart );
									BobMyers( result, new KParray<ComparisonItem>( oldData, xB ), new KParray<ComparisonItem>( newData, yB ), oldStart + xB, newStart + yB );
								}
								else if ( newData.Count > oldData.Count )
								{
									BobMyers( result, new KParray<ComparisonItem>(), new KParray<ComparisonItem>( newData, oldData.Count ), oldStart + oldData.Count, newStart + oldData.Count );
									return;
								}
								else if ( oldData.Count > newData.Count )
								{
									BobMyers( result, new KParray<ComparisonItem>( oldData, newData.Count ), new KParray<ComparisonItem>(), oldStart + newData.Count, newStart + newData.Count );
								}
								return;
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Puts each DELETE ahead of an INSERT at the same old position, and moves the INSERT's old
		/// position past the deleted range. Example: INSERT@5 and DELETE@5 of length 2 become
		/// DELETE@5 and then INSERT@7.
		/// </summary>
		private static void SlideChanges( IList<ChangeList> cl )
		{
			for ( int i = 1; i < cl.Count; i++ )
			{
				for ( int j = i; j > 0 && cl[j].Type == CListOp.DELETE && cl[j - 1].Type == CListOp.INSERT && cl[j].PositionOld == cl[j - 1].PositionOld; )
				{
					ChangeList entry = cl[j];
					cl[j] = cl[j - 1];
					cl[j - 1] = entry;
					j--;
					cl[j + 1].PositionOld += cl[j].Length;
				}
			}
		}

		/// <summary>
		/// Merges in place neighbouring entries of the same type that touch. A delete touches when
		/// it starts where the last one ended. An insert touches when it has the same old position
		/// and continues in the new list. The tail is trimmed afterwards.
		/// </summary>
		private static void MergeChangeList( List<ChangeList> cl )
		{
			int lastpos = 0;
			for ( int i = 1; i < cl.Count; i++ )
			{
				bool isMerged = false;
				if ( cl[lastpos].Type == cl[i].Type )
				{
					if ( cl[i].Type == CListOp.INSERT )
					{
						if ( cl[i].PositionOld == cl[lastpos].PositionOld )
						{
							if ( cl[i].PositionNew == cl[lastpos].PositionNew + cl[lastpos].Length )
							{
								isMerged = true;
							}
						}
					}
					else
					{
						if ( cl[i].PositionOld == cl[lastpos].PositionOld + cl[lastpos].Length )
						{
							isMerged = true;
						}
					}
				}
				if ( isMerged )
				{
					cl[lastpos].Length += cl[i].Length;
				}
				else
				{
					cl[++lastpos] = cl[i];
				}
			}
			if ( cl.Count > 1 )
			{
				cl.RemoveRange( lastpos + 1, cl.Count - lastpos - 1 );
			}
		}

		/// <summary>
		/// Joins two same-type entries that are split by an unchanged run, when that run repeats
		/// the end or the start of an entry. The combined edit then covers the gap with one entry.
		/// </summary>
		private static void MakeExact( List<ChangeList> cl, IList<ComparisonItem> oldData, IList<ComparisonItem> newData )
		{
			int lastpos = 0;
			for ( int i = 1; i < cl.Count; i++ )
			{
				bool isMerged = false;
				if ( cl[lastpos].Type == cl[i].Type )
				{
					bool isDelete = cl[lastpos].Type == CListOp.DELETE;
					bool isEqlHeadPossble = false;
					bool isEqlTailPossble = false;
					int lastDeleteLen = ( isDelete ? cl[lastpos].Length : 0 );
					// mid is the unchanged stretch of the old list between the end of the previous
					// entry and the start of this one.
					KParray<ComparisonItem> mid = new KParray<ComparisonItem>( oldData, cl[lastpos].PositionOld + lastDeleteLen, cl[i].PositionOld - ( cl[lastpos].PositionOld + lastDeleteLen ) );
					if ( mid.Count <= cl[i].Length )
					{
						KParray<ComparisonItem> aa = new KParray<ComparisonItem>( ( isDelete ? oldData : newData ), ( isDelete ? cl[i].PositionOld : cl[i].PositionNew ) + cl[i].Length - mid.Count, mid.Count );
						isEqlTailPossble = true;
						for ( int j = 0; ( j < mid.Count ) && isEqlTailPossble; j++ )
						{
							isEqlTailPossble = aa[j].Equals( mid[j] );
						}
					}

					if ( mid.Count <= cl[lastpos].Length )
					{
						KParray<ComparisonItem> aa = new KParray<ComparisonItem>( ( isDelete ? oldData : newData ), ( isDelete ? cl[lastpos].PositionOld : cl[lastpos].PositionNew ), mid.Count );
						isEqlHeadPossble = true;
						for ( int j = 0; ( j < mid.Count ) && isEqlHeadPossble; j++ )
						{
							isEqlHeadPossble = aa[j].Equals( mid[j] );
						}
					}


					// A tail match is preferred for deletes, and for inserts when no head match
					// exists. A head match moves both start positions forward by the gap.
					if ( isEqlTailPossble && ( !isEqlHeadPossble | isDelete ) )
					{
						cl[lastpos].Length += cl[i].Length;
						isMerged = true;
					}
					else if ( isEqlHeadPossble )
					{
						cl[lastpos].Length += cl[i].Length;
						cl[lastpos].PositionOld += mid.Count;
						cl[lastpos].PositionNew += mid.Count;
						isMerged = true;
					}
				}

				if ( !isMerged )
				{
					if ( ++lastpos != i )
					{
						cl[lastpos] = cl[i];
					}
				}
			}
			if ( cl.Count > 1 )
			{
				cl.RemoveRange( lastpos + 1, cl.Count - lastpos - 1 );
			}
		}

		/// <summary>
		/// Moves each entry forward by as many leading items as equal the items just after it in
		/// the old list. The result describes the same edit with a later anchor.
		/// </summary>
		private static void MoveBackSnakes( IList<ChangeList> cl, IList<ComparisonItem> oldData, IList<ComparisonItem> newData )
		{
			for ( int i = 0; i < cl.Count; i++ )
			{
				bool isDelete = cl[i].Type == CListOp.DELETE;
				IList<ComparisonItem> listToMovePos = ( isDelete ? oldData : newData );
				int posToMove = ( isDelete ? cl[i].PositionOld : cl[i].PositionNew );
				IList<ComparisonItem> otherList = oldData;
				int otherPos = ( isDelete ? cl[i].PositionOld + cl[i].Length : cl[i].PositionOld );
				int moveCount = 0;
				// The move is capped at both the entry length and the items left in the old list,
				// so indexing stays in range.
				for ( int firstSkippedCount = Math.Min( cl[i].Length, otherList.Count - otherPos ); moveCount < firstSkippedCount; moveCount++ )
				{
					if ( !listToMovePos[posToMove + moveCount].Equals( otherList[otherPos + moveCount] ) )
					{
						break;
					}
				}
				cl[i].PositionOld += moveCount;
				cl[i].PositionNew += moveCount;
			}
		}

		/// <summary>
		/// Writes each entry as a short command, joined by a separator term. ParseChangelist reads
		/// this form back.
		/// </summary>
		internal static string InternalCList( IList<ChangeList> cl )
		{
			string[] cmds = new string[cl.Count];
			for ( int i = 0; i < cl.Count; i++ )
			{
				ChangeList temp = cl[i];
				CListOp op = temp.Type;
				int pos1 = temp.PositionOld;
				int pos2 = temp.PositionNew;
				int length = temp.Length;

				if ( op == CListOp.DELETE )
				{
					cmds[i] = pos1 + StringTerms.Get( 1 ) + length;
				}
				else if ( op == CListOp.INSERT )
				{
					cmds[i] = pos1 + StringTerms.Get( 4 ) + pos2 + StringTerms.Get( 7 ) + length;
				}
			}

			return String.Join( StringTerms.Get( 10 ), cmds );
		}

		/// <summary>
		/// Produces a readable dump that lists the text of every deleted or inserted item, each
		/// followed by secGlue.
		/// </summary>
		internal static string InternalCList( IList<ComparisonItem> oldData, IList<ComparisonItem> newData, IList<ChangeList> cl, string secGlue )
		{
			string r = "";
			foreach ( ChangeList temp in cl )
			{
				CListOp op = temp.Type;
				int pos1 = temp.PositionOld;
				int pos2 = temp.PositionNew;
				int length = temp.Length;

				if ( op == CListOp.DELETE )
				{
					r += StringTerms.Get( 13 ) + length + StringTerms.Get( 36 ) + pos1 + StringTerms.Get( 57 );
					for ( int i = 0; i < length; i++ )
					{
						r += oldData[pos1 + i].ToString() + secGlue;
					}
					r += StringTerms.Get( 62 );
				}
				else if ( op == CListOp.INSERT )
				{
					r += StringTerms.Get( 65 ) + length + StringTerms.Get( 36 ) + pos1 + StringTerms.Get( 88 ) + pos2 + StringTerms.Get( 57 );
					for ( int i = 0; i < length; i++ )
					{
						r += newData[pos2 + i].ToString() + secGlue;
					}
					r += StringTerms.Get( 62 );
				}
			}
			return r;
		}

		/// <summary>
		/// An empty string gives an empty list. Commands are split on single spaces, and any one
		/// that does not match the pattern throws ArgumentException. Deletes get PositionNew 0.
		/// </summary>
		internal static IList<ChangeList> ParseChangelist( string cl )
		{
			List<ChangeList> result = new List<ChangeList>();

			if ( cl != "" )
			{
				string[] commands = cl.Split( new char[] { ' ' } );
				foreach ( string nextCommand in commands )
				{
					Match m = Regex.Match( nextCommand, StringTerms.Get( 101 ) );
					if ( !m.Success )
					{
						throw new ArgumentException();
					}

					if ( m.Groups[2].Value == StringTerms.Get( 1 ) )
					{
						result.Add( new ChangeList( CListOp.DELETE, int.Parse( m.Groups[1].Value ), 0, int.Parse( m.Groups[3].Value ) ) );
					}
					else
					{
						result.Add( new ChangeList( CListOp.INSERT, int.Parse( m.Groups[1].Value ), int.Parse( m.Groups[3].Value ), int.Parse( m.Groups[4].Value ) ) );
					}
				}
			}

			return result;
		}

		// Collects the crop rectangle of every page of the document.
		internal static List<ImGearRectangle> GetBoxes( ImGearDocument document )
		{
			// Every page is cast to ImGearPDFPage by the foreach, so any page of another type
			// throws InvalidCastException.
			List<ImGearRectangle> result = new List<ImGearRectangle>( document.Pages.Count );
			foreach ( ImGearPDFPage page in document.Pages )
			{
				result.Add( page.CropRectangle );
			}
			return result;
		}
	}
}
