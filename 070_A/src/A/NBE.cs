/*
 * Static helpers that keep growable blob lists. An LBE stores boxed blobs in C, with A as its
 * count and B as its capacity. A KBE stores rows in G, with A as the capacity, B as the rows used
 * and C as the rows not merged away. Rows hold left, top, right and bottom in A to D, and a row
 * whose A is -1 counts as merged. Both arrays start with NBE.A slots and grow by that step through
 * RAB.K. A list must be set up by K, and a blob by C, before any rows or blobs are added.
 */
using System;
using ImageGear.Core;
using ImageGear.Processing;

namespace A {
internal class NBE
{
	////////////////////////////////////////////////////////////////////////////////
	// Consts
	////////////////////////////////////////////////////////////////////////////////
	
	// New allocated memory for const items
	
	internal const int A = 10;

	public NBE()
	{
	}

	////////////////////////////////////////////////////////////////////////////////
	// Static functions
	////////////////////////////////////////////////////////////////////////////////
	
	// Allocate memory for blobMatrix structure

	internal static bool B(MBE matrix)
	{
		// B ignores both results, and K always returns true anyway.
		bool result = K(ref(matrix.A));
		K(ref(matrix.B));
		return true;
	}

	// Init of blob

	internal static bool C(ref KBE blob)
	{
		blob.E = 0;
		blob.F = 0;
		blob.G = new JBE[NBE.A];
		blob.D = new ImGearRectangle();
		blob.A = NBE.A;
		blob.B = 0;
		blob.C = 0;
		return true;
	}

	// Set blob size

	internal static bool D(ref KBE blob, int size)
	{
		blob.G = (JBE[])RAB.K(blob.G, size);
		blob.A = size;
		return true;
	}

	// Set blobs number

	internal static bool E(ref LBE blobs, int count)
	{
		// E only grows the array: if the capacity already covers count, nothing changes, and the
		// used count A is never touched.
		if (blobs.B >= count)
		{
			return true;
		}

		blobs.C = (object[])RAB.K(blobs.C, count);
		blobs.B = count;
		return true;
	}

	// Add new row to a blob

	internal static int F(ref KBE blob, int left, int top, int right, int bottom)
	{
		// When the row array is full it grows by 10 slots, for example from 10 to 20. The method
		// returns the index of the new row.
		if (blob.B >= blob.A)
		{
			JBE[] rows = (JBE[])RAB.K(blob.G, blob.A + NBE.A);
			blob.G = rows;
			blob.A += NBE.A;
		}

		blob.G[blob.B].A = left;
		blob.G[blob.B].B = top;
		blob.G[blob.B].C = right;
		blob.G[blob.B].D = bottom;
		blob.B++;
		blob.C++;
		return blob.B - 1;
	}

	// Return specified blob

	internal static object G(LBE blobs, int index)
	{
		// G and H do not check the index, so an out-of-range index throws.
		return blobs.C[index];
	}

	// Set specified blob

	internal static object H(ref LBE blobs, int index, object blob)
	{
		blobs.C[index] = blob;
		return(blob);
	}

	// Free memory from blobMatrix structure

	internal static void I(ref LBE blobs)
	{
		for (int i = 0; i < blobs.A; i++)
		{
			blobs.C[i] = null;
		}

		blobs.A = 0;
	}

	internal static void J(ref LBE target, ref LBE source)
	{
		// J first makes room for both lists, then appends source after target. For example, target
		// A=3 and source A=2 fill slots 3 and 4 and give A=5. Source is not cleared, so both lists
		// then refer to the same blob objects.
		bool result=E(ref target, target.A + source.A);

		for(int i = 0; i < source.A; i++)
		{
			target.C[target.A + i] = source.C[i];
		}

		target.A += source.A;
	}

	internal static bool K(ref LBE blobs)
	{
		blobs.C = new object[NBE.A];
		blobs.B = NBE.A;
		blobs.A = 0;
		return true;
	}

	// -------------------
	// ADD BLOBS
	// -------------------

	// Add new blob with the specified info

	internal static int L(ref LBE blobs, int left, int top, int right, int bottom)
	{
		KBE blob;
		blob = new KBE();
		// L builds a blob with one row from the rectangle and appends it to the list. It returns
		// the new blob's index, the same value that M returns.
		NBE.C(ref(blob));
		int rowIndex=F(ref(blob), left, top, right, bottom);
		int blobIndex=M(ref(blobs), (object)(blob));
		return blobs.A - 1;
	}

	// Add new blob

	internal static int M(ref LBE blobs, object blob)
	{
		if (blobs.A >= blobs.B)
		{
			blobs.C = (object[])RAB.K(blobs.C, blobs.B + NBE.A);
			blobs.B += NBE.A;
		}

		blobs.C[blobs.A] = blob;
		blobs.A++;
		return blobs.A - 1;
	}

	// Add new row to a blob

	internal static bool N(ref LBE blobs, int index, int left, int row, int right)
	{
		// N rejects an index past the count and also an emptied slot, since O leaves null slots
		// behind.
		if (index >= blobs.A || blobs.C[index] == null)
		{
			return false;
		}

		// If KBE is a value type, this cast yields a copy, so the slot must be overwritten after F
		// adds the row.
		KBE blob = (KBE)(blobs.C[index]);
		F(ref(blob), left, row, right, row);
		blobs.C[index] = blob;
		return true;
	}

	// -------------------
	// CHANGE BLOBS BEGIN
	// -------------------

	internal static bool O(ref LBE blobs, int first, int second)
	{
		if (first >= blobs.A || second >= blobs.A)
		{
			return false;
		}

		KBE firstBlob = (KBE)(blobs.C[first]);
		KBE secondBlob = (KBE)(blobs.C[second]);

		// First blob is always the blob with the biggest height

		KBE temp;

		// After a swap, the blob with more rows sits in slot first. Both are then read again from
		// the list.
		if (firstBlob.B < secondBlob.B)
		{
			temp = (KBE)(blobs.C[first]);
            blobs.C[first] = (KBE)(blobs.C[second]);
			blobs.C[second] = temp;
		}

		firstBlob = (KBE)(blobs.C[first]);
		secondBlob = (KBE)(blobs.C[second]);

		int firstCount = firstBlob.B;
		int secondCount = secondBlob.B;

		// The row capacity becomes the sum of both row counts plus 3, and the second blob's rows
		// are copied after the first blob's rows.
		if (!D(ref(firstBlob), firstBlob.B + secondBlob.B + 3))
		{
			return false;
		}

		for (int i = 0; i < secondCount; i++)
		{
			firstBlob.G[i + firstCount] = secondBlob.G[i];
		}

		firstBlob.B = firstCount + secondCount;
		// The emptied slot is set to null, but the list count A stays the same, so the other blob
		// indices stay valid.
		blobs.C[second] = null;
		blobs.C[first] = firstBlob;
		return true;
	}

	// Change row info of a blob

	internal static bool P(ref KBE blob, int index, int left, int row, int right)
	{
		// P widens a row's left and right edges and sets its bottom to row. It refuses an index
		// past the rows in use and a row already merged.
		if (index >= blob.B || blob.G[index].A == -1)
		{
			return false;
		}

		ref JBE item = ref blob.G[index];
		item.C = System.Math.Max(right, blob.G[index].C);
		blob.G[index].A = System.Math.Min(left, blob.G[index].A);
		blob.G[index].D = row;
		return true;
	}

	internal static bool Q(ref KBE blob, int first, int second)
	{
		if (first >= blob.B || second >= blob.B)
		{
			return false;
		}

		// Q makes row first the bounding box of both rows. It then marks row second as merged and
		// lowers the count of rows not merged away.
		ref JBE firstRow = ref blob.G[first];
		firstRow.A = System.Math.Min(blob.G[first].A, blob.G[second].A);
		blob.G[first].B = System.Math.Min(blob.G[first].B, blob.G[second].B);
		blob.G[first].C = System.Math.Max(blob.G[first].C, blob.G[second].C);

		ref JBE mergedRow = ref blob.G[first];
		mergedRow.D = System.Math.Max(blob.G[first].D, blob.G[second].D);

		blob.C--;
		blob.G[second].A = -1;
		return true;
	}
}
}
