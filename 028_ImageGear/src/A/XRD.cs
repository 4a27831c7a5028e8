/*
 * Writes one page of a vector document as a binary CGM stream. ZG writes a fixed sequence of
 * header elements, then walks the entity tree from the page root twice. With m_isNesting at 1, the
 * line-drawing writers only emit line type definitions; with it at 0, they write attributes and
 * geometry. WriteEntity multiplies each entity's matrix into a shared TransformContext, dispatches
 * by type and restores the matrix afterwards. Blocks and insertions push themselves on its
 * ContextStack so inherited colours, line types and fill patterns resolve from the innermost entry
 * outward. Long elements reserve a length word and back patch it, splitting parameters into
 * partitions below 32767 bytes.
 */
using System;
using ImageGear.Core;
using ImageGear.Vector;

namespace A
{
	/// <summary>
	/// CGM binary output
	/// </summary>
	internal class XRD : TRD
	{
		/// <summary>
		/// Bits tested against the flags JPD.ME returns for an entity; each one says whether the
		/// entity carries its own line colour, fill colour, line type, size or fill value.
		/// </summary>
		const int CONTEXT_LINE_COLOR = 1;
		const int CONTEXT_FILL_COLOR = 2;
		const int CONTEXT_LINE_TYPE  = 4;
		const int CONTEXT_SIZE       = 8;
		const int CONTEXT_FILL       = 16;

		/// <summary>
		/// Set to 1 during ZG's first traversal. In that pass the line, arc, curve, surface, shell
		/// and solid writers only declare line types, and text and raster are skipped. Set to 0
		/// during the second traversal, which writes geometry. WriteFigure and WriteViewport also
		/// branch on it.
		/// </summary>
		int m_isNesting;

		internal const string szTAG_CGM_DESCRIPTION = "_CGM_Description";
		internal const string szTAG_CGM_MFNAME      = "_CGM_MFName";
		internal const string szTAG_CGM_PICNAME     = "_CGM_PictureName";

		internal const int iCLASSES                 = 2;

		public XRD( IntPtr doc, int pageIndex ) : base( doc, pageIndex )
		{
		}

		/// <summary>
		/// Pairs the accumulated 4x4 transform with the stack of enclosing container entities. The
		/// translation sits in entries 12 to 14, as TransformXYZ reads it. SaveMatrix and
		/// ReloadMatrix copy only the matrix, so the stack is pushed and popped separately around
		/// nested writes.
		/// </summary>
		private class TransformContext
		{
			public float [] m_fTransformMatrix = new float[16];
			public ContextStack m_stContextStack = new ContextStack();

			public TransformContext()
			{
				// Only entries 0, 5 and 10 become 1. That is enough for TransformXYZ to pass
				// points through unchanged, because it never reads entries 3, 7, 11 or 15.
				Array.Clear( m_fTransformMatrix, 0, m_fTransformMatrix.Length );
				m_fTransformMatrix[ 0 ] = m_fTransformMatrix[ 5 ] = m_fTransformMatrix[ 10 ] = 1;
			}

			public void UpdateMatrix( IntPtr entity )
			{
				float[] fMatrix = new float[16];
				// Reads the entity's own matrix and folds it into the accumulated one through
				// URD.SC, with the current matrix as both the first operand and the destination.
				// Nested entities therefore build on their parents' transforms.
				JPD.VE( entity, fMatrix );
				URD.SC( m_fTransformMatrix, fMatrix, m_fTransformMatrix );
			}

			public void SaveMatrix( ref TransformContext obj2Copy )
			{
				// Copies only the matrix into obj2Copy; its context stack is left alone, so a
				// saved TransformContext restores the transform and nothing else.
				Array.Copy( m_fTransformMatrix, 0, obj2Copy.m_fTransformMatrix, 0, m_fTransformMatrix.Length );
			}

			public void ReloadMatrix( ref TransformContext obj2Copy )
			{
				Array.Copy( obj2Copy.m_fTransformMatrix, 0, m_fTransformMatrix, 0, m_fTransformMatrix.Length );
			}

			public void TransformXYZ( ref float fX, ref float fY, ref float fZ )
			{
				// The old values are kept first because fX, fY and fZ are both inputs and outputs.
				// Example: with entry 12 equal to 5 and the rest identity, (1, 2, 3) becomes (6,
				// 2, 3).
				float fOldX = fX;
				float fOldY = fY;
				float fOldZ = fZ;
				fX = this.m_fTransformMatrix[ 0 ] * fOldX + this.m_fTransformMatrix[ 4 ] * fOldY + this.m_fTransformMatrix[ 8 ] * fOldZ + this.m_fTransformMatrix[ 12 ];
				fY = this.m_fTransformMatrix[ 1 ] * fOldX + this.m_fTransformMatrix[ 5 ] * fOldY + this.m_fTransformMatrix[ 9 ] * fOldZ + this.m_fTransformMatrix[ 13 ];
				fZ = this.m_fTransformMatrix[ 2 ] * fOldX + this.m_fTransformMatrix[ 6 ] * fOldY + this.m_fTransformMatrix[ 10 ] * fOldZ + this.m_fTransformMatrix[ 14 ];
			}

			public void ApplyRotation( float [] fY )
			{
				// fY is a 3x3 matrix in row order. fY[0], fY[1] and fY[2] become the coefficients
				// of x, y and z in the new x, and likewise for the other rows. Entry 15 is set to
				// 1 before the block is combined through URD.SC like the other Apply methods.
				float[] fNewRotation = new float[16];
				Array.Clear( fNewRotation, 0, fNewRotation.Length );
				fNewRotation[ 0 ] = fY[ 0 ];
				fNewRotation[ 4 ] = fY[ 1 ];
				fNewRotation[ 8 ] = fY[ 2 ];
				fNewRotation[ 1 ] = fY[ 3 ];
				fNewRotation[ 5 ] = fY[ 4 ];
				fNewRotation[ 9 ] = fY[ 5 ];
				fNewRotation[ 2 ] = fY[ 6 ];
				fNewRotation[ 6 ] = fY[ 7 ];
				fNewRotation[ 10 ] = fY[ 8 ];
				fNewRotation[ 15 ] = 1f;
				URD.SC( m_fTransformMatrix, fNewRotation, m_fTransformMatrix );
			}

			public void ApplyMatrix( float[] fMatrix )
			{
				URD.SC( m_fTransformMatrix, fMatrix, m_fTransformMatrix );
			}

			public void ApplyScaling( float fX, float fY, float fZ )
			{
				// Builds the diagonal (fX, fY, fZ, 1). ApplyTranslation below does the same with
				// an identity whose entries 12 to 14 hold the offset.
				float[] fNewScaling = new float[16];
				Array.Clear( fNewScaling, 0, fNewScaling.Length );
				fNewScaling[ 0 ] = fX;
				fNewScaling[ 5 ] = fY;
				fNewScaling[ 10 ] = fZ;
				fNewScaling[ 15 ] = 1;
				URD.SC( m_fTransformMatrix, fNewScaling, m_fTransformMatrix );
			}

			public void ApplyTranslation( float fX, float fY, float fZ )
			{
				float[] fNewTranslation = new float[16];
				Array.Clear( fNewTranslation, 0, fNewTranslation.Length );
				fNewTranslation[ 0 ] = fNewTranslation[ 5 ] = fNewTranslation[ 10 ] = fNewTranslation[ 15 ] = 1f;
				fNewTranslation[ 12 ] = fX;
				fNewTranslation[ 13 ] = fY;
				fNewTranslation[ 14 ] = fZ;
				URD.SC( m_fTransformMatrix, fNewTranslation, m_fTransformMatrix );
			}
		};

		/// <summary>
		/// Growable stack of enclosing entity pointers. The last one pushed, at index Count() - 1,
		/// is the innermost, and the inheritance lookups start there. Capacity grows by 10 each
		/// time the stack fills, copying the existing entries. Pop only decrements the count, so
		/// every Push must be paired with a Pop around the nested write.
		/// </summary>
		private class ContextStack
		{
			public ContextStack()
			{
			}
			public void Push( IntPtr entity )
			{
				if( m_Stack == null || m_iCurElements == m_Stack.Length )
				{
					IntPtr[] newStack = new IntPtr[ m_iCurElements + 10 ];
					if( m_Stack != null )
					{
						Array.Copy( m_Stack, 0, newStack, 0, m_iCurElements );
					}
					m_Stack = newStack;
				}
				m_Stack[ m_iCurElements++ ] = entity;
			}
			public void Pop()
			{
				--m_iCurElements;
			}

			public int Count()
			{
				return m_iCurElements;
			}

			public IntPtr GetElement( int index )
			{
				return m_Stack[ index ];
			}

			IntPtr[] m_Stack;
			int m_iCurElements;
		};

		/// <summary>
		/// Sets the output defaults after base.IC(). N, O, P, Q and S are passed to WriteInt as bit
		/// widths, and WriteInt writes only 8 or 16 bits, returning 0 for any other width. M and T
		/// at 0 pick the one precision WriteReal writes, and R at 1 makes WriteVdc write reals. FB
		/// at 1 makes colours three O-bit components. F is assigned from G only after G's fields
		/// are set.
		/// </summary>
		public override void IC()
		{
			base.IC();
			CB = 4;
			R = 1;
			DB = 1;
			EB = 63;
			FB = 1;
			U = 0;
			W = 0;
			V = 0;
			X = 0;
			G.C.A = 1;
			G.C.B = 1;
			G.C.H = 1;
			G.C.F = 65535;
			G.C.E = 4;
			G.C.G = -1f;
			G.B.A = 1;
			G.B.C = -1;
			G.B.B = -1f;
			G.D.B = 1;
			G.D.A = 0f;
			G.D.E = 0;
			G.D.N = -1;
			F.D.H = 1f;
			F.D.F = 1f;
			G.E.A = 1;
			G.E.B = 3;
			M = 0;
			N = 16;
			O = 8;
			P = 16;
			Q = 16;
			T = 0;
			S = 16;
			I = 7;
			F = G;
		}

		/// <summary>
		/// Each WriteHeader call passes an element code plus the parameter length in bytes, or 31
		/// when a separate length word follows. The elements are written in a fixed order before
		/// the picture body.
		/// </summary>
		public void ZG( VDB fCGM, int pageIndex, UQD imageRequest )
		{
			int flags = 0;
			// Starts as identity; the page-level translation and matrix are applied into it only
			// when a root data set exists.
			TransformContext updateContext = new TransformContext();
			WriteHeader( fCGM, 32, 31 );
			// WriteString returns the length byte plus the characters but not its length word, so
			// PadToEven pads on that count. Every variable-length field below follows the same
			// pattern.
			flags = WriteString( fCGM, ISD.B( 38931 ) );
			PadToEven( fCGM, flags );
			WriteHeader( fCGM, 4128, 2 );
			WriteUInt16( fCGM, (UInt16)CB );
			WriteHeader( fCGM, 4160, 31 );
			flags = WriteString( fCGM, ISD.B( 38954 ) );
			PadToEven( fCGM, flags );
			WriteHeader( fCGM, 4192, 2 );
			WriteUInt16( fCGM, (UInt16)R );
			WriteFontList( fCGM );
			// The length is in bytes: N >> 3 gives 2 when N is 16, matching the single 16-bit
			// value WriteInt writes.
			WriteHeader( fCGM, 4224, N >> 3 );
			flags = WriteInt( fCGM, N, N );
			PadToEven( fCGM, flags );
			// A precision descriptor is a 16-bit form plus two N-bit integers, hence 2 * (N >> 3)
			// + 2 bytes, which is 6 when N is 16.
			WriteHeader( fCGM, 4256, 2 * ( N >> 3 ) + 2 );
			WritePrecisionDescriptor( fCGM, M );
			WriteHeader( fCGM, 12320, N >> 3 );
			flags = WriteInt( fCGM, N, S );
			PadToEven( fCGM, flags );
			WriteHeader( fCGM, 12352, 2 * ( N >> 3 ) + 2 );
			WritePrecisionDescriptor( fCGM, T );
			WriteHeader( fCGM, 4288, N >> 3 );
			flags = WriteInt( fCGM, N, Q );
			PadToEven( fCGM, flags );
			WriteHeader( fCGM, 4704, 2 );
			WriteUInt16( fCGM, (UInt16)DB );
			WriteHeader( fCGM, 4320, N >> 3 );
			flags = WriteInt( fCGM, N, O );
			PadToEven( fCGM, flags );
			WriteHeader( fCGM, 8256, 2 );
			WriteUInt16( fCGM, (UInt16)FB );
			WriteHeader( fCGM, 4352, N >> 3 );
			flags = WriteInt( fCGM, N, P );
			PadToEven( fCGM, flags );
			WriteHeader( fCGM, 4384, P >> 3 );
			flags = WriteInt( fCGM, P, P );
			PadToEven( fCGM, flags );
			// Three O-bit components of this.B give 3 bytes at O = 8, and the odd total is padded.
			WriteHeader( fCGM, 8416, 3 * ( O >> 3 ) );
			flags = WriteInt( fCGM, O, this.B.m_r );
			flags += WriteInt( fCGM, O, this.B.m_g );
			flags += WriteInt( fCGM, O, this.B.m_b );
			PadToEven( fCGM, flags );
			WriteHeader( fCGM, 96, 31 );
			flags = WriteString( fCGM, ISD.B( 38987 ) );
			PadToEven( fCGM, flags );
			WriteHeader( fCGM, 8288, 2 );
			flags = WriteUInt16( fCGM, (UInt16)U );
			PadToEven( fCGM, flags );
			WriteHeader( fCGM, 8320, 2 );
			flags = WriteUInt16( fCGM, (UInt16)W );
			PadToEven( fCGM, flags );
			WriteHeader( fCGM, 8352, 2 );
			flags = WriteUInt16( fCGM, (UInt16)V );
			PadToEven( fCGM, flags );
			WriteHeader( fCGM, 21440, 2 );
			WriteUInt16( fCGM, 0 );
			WriteHeader( fCGM, 8704, 2 );
			flags = WriteUInt16( fCGM, (UInt16)X );
			PadToEven( fCGM, flags );
			IntPtr dSet = IntPtr.Zero;
			IntPtr ppRec = IntPtr.Zero;
			JPD.FN( this.A, ref dSet );
			// When JPD.FN gives no data set, everything from the extent element through both
			// traversals is skipped, and only the two closing elements are written.
			if( dSet != IntPtr.Zero )
			{
				float[] fcgmVDCExtent = new float[ 16 ];
				ImGearVectorMinMax minMax;
				minMax = new ImGearVectorMinMax();
				// KC() * 4 is the length of the four VDC values written below: minimum x and y,
				// then maximum x and y.
				WriteHeader( fCGM, (UInt16)8384, KC() * 4 );
				JPD.XL( dSet, ref minMax );
				JPD.DM( dSet, fcgmVDCExtent );
				// The translation by the centre of the extents is applied first, then the data
				// set's matrix from JPD.DM. Example: x from 0 to 200 gives a translation of 100 on
				// x. The extent values themselves are written untransformed.
				updateContext.ApplyTranslation( ( minMax.m_xmax + minMax.m_xmin ) / 2.0f, ( minMax.m_ymax + minMax.m_ymin ) / 2.0f, ( minMax.m_zmax + minMax.m_zmin ) / 2.0f );
				updateContext.ApplyMatrix( fcgmVDCExtent );
				flags = WriteVdc( fCGM, minMax.m_xmin );
				flags += WriteVdc( fCGM, minMax.m_ymin );
				flags += WriteVdc( fCGM, minMax.m_xmax );
				flags += WriteVdc( fCGM, minMax.m_ymax );
				PadToEven( fCGM, flags );
				// First pass, with the root not yet on the context stack. Line type definitions
				// are therefore written before any geometry in the second pass.
				this.m_isNesting = 1;
				JPD.VL( dSet, ref ppRec );
				WriteEntity( fCGM, ppRec, ref updateContext );
				// A zero-length element separates the two passes.
				WriteHeader( fCGM, (UInt16)128, 0 );
				// The root is pushed for the second pass so inherited attributes can be looked up
				// on it, then popped to keep the stack balanced.
				updateContext.m_stContextStack.Push( ppRec );
				this.m_isNesting = 0;
				WriteEntity( fCGM, ppRec, ref updateContext );
				updateContext.m_stContextStack.Pop();
			}
			WriteHeader( fCGM, (UInt16)160, 0 );
			WriteHeader( fCGM, (UInt16)64, 0 );
		}

		/// <summary>
		/// Same arithmetic as TransformContext.TransformXYZ, but on any matrix; WriteText uses it
		/// on the text entity's own matrix.
		/// </summary>
		void TransformPoint( float [] fMatrix, ref float fX, ref float fY, ref float fZ )
		{
			float fOldX = fX;
			float fOldY = fY;
			float fOldZ = fZ;

			fX = fMatrix[ 0 ] * fOldX + fMatrix[ 4 ] * fOldY + fMatrix[ 8 ] * fOldZ + fMatrix[ 12 ];
			fY = fMatrix[ 1 ] * fOldX + fMatrix[ 5 ] * fOldY + fMatrix[ 9 ] * fOldZ + fMatrix[ 13 ];
			fZ = fMatrix[ 2 ] * fOldX + fMatrix[ 6 ] * fOldY + fMatrix[ 10 ] * fOldZ + fMatrix[ 14 ];
		}

		/// <summary>
		/// Writes one curve element whose parameters are: order, point count, the transformed
		/// control points (x and y only), the knots, the parametric range and, when any vertex has
		/// a weight, one weight per point. Before each value it checks whether the partition could
		/// reach 32767 bytes. If so, it back patches the current length word with bit 15 set and
		/// reserves a new one. The last partition is patched without bit 15.
		/// </summary>
		void WriteNurbsCurve( VDB fCGM, IntPtr blg, IntPtr context, int order, ref TransformContext updateContext )
		{
			int i = 0;
			int j, n;
			int numPts = 0;
			bool bHasWeights = false;
			ImGearVectVertexData type = ImGearVectVertexData.NONE;
			float weight = 0;
			ImGearVectorVertex vertex;
			vertex = new ImGearVectorVertex();
			JPD.LC( blg, ref numPts );
			// Stops at the first vertex that reports a weight. A single weighted vertex is enough
			// to choose the weighted element code and to append weights for all points.
			for( j = 0; !bHasWeights && j < numPts; ++j )
			{
				JPD.NC( blg, j, ref type, ref weight );
				if( type == ImGearVectVertexData.WEIGHT )
				{
					bHasWeights = true;
					break;
				}
			}
			if( bHasWeights )
			{
				WriteHeader( fCGM, 17184, 31 );
			}
			else
			{
				WriteHeader( fCGM, 17152, 31 );
			}

			int knots = 0;
			float flatness = 0;

			// bpt is the room one control point needs (two VDC values); c is the size of one real,
			// 4 bytes when M is 0.
			int bpt = KC() * 2;
			int c = RealPrecSize( M );
			int scanPos;
			int startPos = 0;
			// Two bytes are skipped for the length word at oldPos and back patched once the
			// partition's size is known.
			int oldPos = (int)fCGM.GB;
			fCGM.OB( 2, RDB.CUR );

			// i counts the parameter bytes in the current partition, so PadToEven can even out
			// each partition before a new length word starts.
			i = WriteInt( fCGM, N, order );
			i += WriteInt( fCGM, N, numPts );
			for( j = 0; j < numPts; ++j )
			{
				scanPos = (int)fCGM.GB;
				// startPos is the number of parameter bytes written since the reserved length
				// word; the 2 removes the word itself.
				startPos = scanPos - oldPos - 2;
				if( startPos + bpt >= 32767 )
				{
					// back patch size
					n = startPos |= (1 << 15);
					// Bit 15 marks that another partition follows. An odd count is rounded up
					// because PadToEven adds the pad byte right after the patch. Example: 32765
					// bytes gives 65533, which rounds to 65534.
					n = (n + ( n % 2 )); /* pad byte */

					fCGM.OB( oldPos, RDB.BEGIN );
					WriteUInt16( fCGM, (UInt16)n );
					fCGM.OB( scanPos, RDB.BEGIN );
					// end back patch
					PadToEven( fCGM, i );
					i = 0;

					// start new partition
					oldPos = (int)fCGM.GB;
					fCGM.OB( 2, RDB.CUR );
				}
				// read point data (2d or 3d)
				JPD.AQ( blg, j, ref vertex );
				float fx = vertex.m_point.m_x;
				float fy = vertex.m_point.m_y;
				float fz = vertex.m_point.m_z;
				updateContext.TransformXYZ( ref fx, ref fy, ref fz );
				i += WriteVdc( fCGM, fx );
				i += WriteVdc( fCGM, fy );
			}

			// knots
			JPD.G( context, ref knots );
			for( j = 0; j < knots; ++j )
			{
				scanPos = (int)fCGM.GB;
				startPos = scanPos - oldPos - 2;
				if( startPos + c >= 32767 )
				{
					// back patch size
					n = startPos |= (1 << 15);
					n = (n + ( n % 2 ) ); /* pad byte */

					fCGM.OB( oldPos, RDB.BEGIN );
					WriteUInt16( fCGM, (UInt16)n );
					fCGM.OB( scanPos, RDB.BEGIN );
					// end back patch
					PadToEven( fCGM, i );
					i = 0;

					// start new partition
					oldPos = (int)fCGM.GB;
					fCGM.OB( 2, RDB.CUR );
				}
				JPD.J( context, j, ref flatness );
				i += WriteReal( fCGM, M, flatness );
			}
			scanPos = (int)fCGM.GB;
			startPos = scanPos - oldPos - 2;
			// Both range values are written with no check between them, so room for two reals is
			// required here.
			if( startPos + 2 * c >= 32767 )
			{
				// back patch size
				n = (startPos | (1 << 15));
				n = n + ( n % 2 );

				fCGM.OB( oldPos, RDB.BEGIN );
				WriteUInt16( fCGM, (UInt16)n );
				fCGM.OB( scanPos, RDB.BEGIN );
				// end back patch
				PadToEven( fCGM, i );
				i = 0;

				// start new partition
				oldPos = (int)fCGM.GB;
				fCGM.OB( 2, RDB.CUR );
			}

			// parametric range low value
			float fLowParamVal;
			// The low end is the knot at index order - 1, or 0 when there are fewer knots than the
			// order. The high end is the knot at index numPts - 1, or 1 when there are fewer knots
			// than points. Example: order 4, 7 points and 11 knots give knot[3] and knot[6].
			if( knots < order )
			{
				fLowParamVal = 0f;
			}
			else
			{
				JPD.J( context, order - 1, ref flatness );
				fLowParamVal = flatness;
			}
			// parametric range high value
			float fHighParamVal;
			if( knots < numPts )
			{
				fHighParamVal = 1f;
			}
			else
			{
				JPD.J( context, numPts - 1, ref flatness );
				fHighParamVal = flatness;
			}
			i += WriteReal( fCGM, M, fLowParamVal );
			i += WriteReal( fCGM, M, fHighParamVal );

			if( bHasWeights )
			{
				for( j = 0; j < numPts; ++j )
				{
					scanPos = (int)fCGM.GB;
					startPos = scanPos - oldPos - 2;
					if( startPos + c >= 32767 )
					{
						// back patch size
						n = startPos |= (1 << 15);
						n = (n + ( n % 2 ) ); /* pad byte */

						fCGM.OB( oldPos, RDB.BEGIN );
						WriteUInt16( fCGM, (UInt16)n );
						fCGM.OB( scanPos, RDB.BEGIN );
						// end back patch
						PadToEven( fCGM, i );
						i = 0;

						// start new partition
						oldPos = (int)fCGM.GB;
						fCGM.OB( 2, RDB.CUR );
					}

					JPD.NC( blg, j, ref type, ref weight );
					if( type == ImGearVectVertexData.WEIGHT )
					{
						i += WriteReal( fCGM, M, weight );
					}
					else
					{
						// Vertices without a weight get 1, so the weight list always has numPts
						// entries.
						i += WriteReal( fCGM, M, 1f );
					}
				}
			}
			scanPos = (int)fCGM.GB;
			startPos = scanPos - oldPos - 2;
			// Final patch: the same rounding as above, but without bit 15.
			n = startPos;
			n = (n + ( n % 2 ) );
			// back patch size
			fCGM.OB( oldPos, RDB.BEGIN );
			WriteUInt16( fCGM, (UInt16)n );
			fCGM.OB( scanPos, RDB.BEGIN );
			// end back patch
			PadToEven( fCGM, i );
		}

		/// <summary>
		/// Byte size of a real for a precision code: 4 for codes 0 and 2, and 8 for any other code.
		/// It sizes headers and partition checks.
		/// </summary>
		int RealPrecSize( int prec )
		{
			switch( prec )
			{
				case 0:
				case 2:
					return 4;
			}
			return 8;
		}

		/// <summary>
		/// Compares NUL-terminated byte names over the shorter buffer's length. It returns the
		/// difference at the first mismatching byte, or 0 when both end together or the shorter
		/// length runs out without a difference.
		/// </summary>
		static int CompareNames( byte [] szA, byte [] szB )
		{
			int length = Math.Min( szA.Length, szB.Length );
			for( int i = 0; i < length; ++i )
			{
				if( szA[ i ] == 0 && szB[ i ] == 0 )
				{
					break;
				}
				if( szA[ i ] != szB[ i ] )
				{
					return szA[ i ] - szB[ i ];
				}
			}
			return 0;
		}

		/// <summary>
		/// Looks szFont up in the document font list, in the same order WriteFontList wrote it.
		/// When no name matches, j ends equal to the list size. The index is written 1-based as j +
		/// 1, and only when it differs from F.D.E, so consecutive fragments in the same font add
		/// nothing.
		/// </summary>
		void SetTextFontIndex( VDB fCGM, byte [] szFont )
		{
			IntPtr fontRec = IntPtr.Zero;
			byte [] szFontName = new byte[256];
			int j = 0;
			int fontListSize = 0;
			JPD.BO( this.A, ref fontListSize );
			for( j = 0; j < fontListSize; ++j )
			{
				JPD.AO( this.A, j, ref fontRec );
				JPD.N( fontRec, szFontName, 256 );

				if( CompareNames( szFontName, szFont ) == 0 )
				{
					break;
				}
			}

			if( F.D.E != j )
			{
				int i;
				F.D.E = j;
				WriteHeader( fCGM, 20800, Q >> 3 );
				i = WriteInt( fCGM, Q, F.D.E + 1 );
				PadToEven( fCGM, i );
			}
		}

		void SetTextFont( VDB fCGM, float fHeight, float fWidth, string szFont, int len )
		{
			// The height is written as one VDC when NC says it differs from F.D.D. The value
			// fWidth / fHeight / JC(szFont, len) is written as one real when it differs from
			// F.D.A. Each written value is stored back first.
			float fCharWidth = fWidth / fHeight / JC( szFont, len );
			int i;
			if( !NC( fHeight, F.D.D ) )
			{
				F.D.D = fHeight;
				WriteHeader( fCGM, (UInt16)20960, KC() );
				i = WriteVdc( fCGM, fHeight );
				PadToEven( fCGM, i );
			}
			if( !NC( fCharWidth, F.D.A ) )
			{
				F.D.A = fCharWidth;
				WriteHeader( fCGM, (UInt16)20864, RealPrecSize( M ) );
				i = WriteReal( fCGM, M, fCharWidth );
				PadToEven( fCGM, i );
			}
		}

		/// <summary>
		/// Maps flag bits to a horizontal code (1 → 1, 2 → 2, 4 → 3, 128 → 4) and a vertical code
		/// (8 → 1, 16 → 3, 64 → 4, 32 → 5, 256 → 6). The first matching bit in that order wins, and
		/// no matching bit gives 0. The continuous values replace the stored ones only for codes 4
		/// and 6. Example: flags 17 give horizontal 1 and vertical 3.
		/// </summary>
		void SetTextAlignment( VDB fCGM, int alignFlags, float fHorzContinuous, float fVertContinuous )
		{
			UInt16 horz = 0;
			UInt16 vert = 0;
			float fHorz = F.D.L;
			float fVert = F.D.M;
			if( ( alignFlags & 1 ) != 0 )
			{
				horz = 1;
			}
			else if( ( alignFlags & 2 ) != 0 )
			{
				horz = 2;
			}
			else if( ( alignFlags & 4 ) != 0 )
			{
				horz = 3;
			}
			else if( ( alignFlags & 128 ) != 0 )
			{
				horz = 4;
				fHorz = fHorzContinuous;
			}
			if( ( alignFlags & 8 ) != 0 )
			{
				vert = 1;
			}
			else if( ( alignFlags & 16 ) != 0 )
			{
				vert = 3;
			}
			else if( ( alignFlags & 64 ) != 0 )
			{
				vert = 4;
			}
			else if( ( alignFlags & 32 ) != 0 )
			{
				vert = 5;
			}
			else if( ( alignFlags & 256 ) != 0 )
			{
				vert = 6;
				fVert = fVertContinuous;
			}
			// The length is two 16-bit codes plus two reals. The element is written only when a
			// code or a continuous value has changed.
			if( F.D.J != horz || F.D.K != vert || !NC( F.D.L, fHorz ) || !NC( F.D.M, fVert ) )
			{
				F.D.J = horz;
				F.D.K = vert;
				F.D.L = fHorz;
				F.D.M = fVert;
				WriteHeader( fCGM, 21056, 4 + 2 * RealPrecSize( M ) );
				int i = WriteUInt16( fCGM, horz );
				i += WriteUInt16( fCGM, vert );
				i += WriteReal( fCGM, M, fHorz );
				i += WriteReal( fCGM, M, fVert );
				PadToEven( fCGM, i );
			}
		}

		/// <summary>
		/// Writes one text element of the given code. Code 16512 carries a position, 16544 an
		/// extent and a position, and 16576 neither. All three then take the 16-bit final flag, a
		/// length byte and the OC(str) bytes of str. The long-form length adds 2 * KC() per point,
		/// 2 for the flag and 1 + len for the string, rounded up to even. written leaves out the
		/// even-sized words, so it alone decides the padding.
		/// </summary>
		void WriteTextElement( VDB fCGM, float fX, float fY, byte [] str, UInt16 type, bool bFinal, float fAngle, float fOffsetX, float fOffsetY )
		{
			int len = OC( str );
			int size;
			int written = 0;
			switch( type )
			{
				case 16512:
				{
					WriteHeader( fCGM, 16512, 31 );
					size = 2 * KC() + 2 + 1 + len;
					size += size % 2;
					WriteUInt16( fCGM, (UInt16)size );
					written += WriteVdc( fCGM, fX );
					written += WriteVdc( fCGM, fY );
				}
				break;
				case 16544:
				{
					WriteHeader( fCGM, 16544, 31 );
					size = 2 * KC() + 2 * KC() + 2 + 1 + len;
					size += size % 2;
					WriteUInt16( fCGM, (UInt16)size );
					// The offsets are rotated by fAngle and made non-negative, so the extent is
					// always written with positive components. Example: offsets (10, 0) at an
					// angle of π/2 become about (0, 10).
					float fCos = (float)Math.Cos( fAngle );
					float fSin = (float)Math.Sin( fAngle );
					float fOldX = fOffsetX;
					fOffsetX = fOldX * fCos - fOffsetY * fSin;
					fOffsetY = fOldX * fSin + fOffsetY * fCos;
					if( fOffsetX < 0f )
					{
						fOffsetX = -fOffsetX;
					}
					if( fOffsetY < 0f )
					{
						fOffsetY = -fOffsetY;
					}
					written += WriteVdc( fCGM, fOffsetX );
					written += WriteVdc( fCGM, fOffsetY );
					written += WriteVdc( fCGM, fX );
					written += WriteVdc( fCGM, fY );
				}
				break;
				case 16576:
				{
					WriteHeader( fCGM, 16576, 31 );
					size = 2 + len + 1;
					size += size % 2;
					WriteUInt16( fCGM, (UInt16)size );
				}
				break;
			}
			WriteUInt16( fCGM, (UInt16)( bFinal ? 1 : 0 ) );
			written += WriteByte( fCGM, (byte)len );
			fCGM.IB( str, 0, len );
			written += len;
			PadToEven( fCGM, written );
		}

		void SetTextColour( VDB fCGM, ImGearVectorColor colour )
		{
			// Compares all four channels, alpha included. WriteColourElement stores the new colour
			// in F.D.C, so a following fragment in the same colour writes nothing.
			if( colour.m_r != F.D.C.A.m_r || colour.m_g != F.D.C.A.m_g || colour.m_b != F.D.C.A.m_b || colour.m_a != F.D.C.A.m_a )
			{
				WriteColourElement( fCGM, 20928, colour, ref F.D.C );
			}
		}

		void SetTextOrientation( VDB fCGM, float fBaseAngle, float fSlant, float fPathAngle, float fRotation )
		{
			// fPathAngle is moved into non-negative range by whole turns and split into quadrants
			// of π/2. The 1e-05 pushes values just below a boundary into the next quadrant.
			// Quadrants 0, 1, 2 and 3 map to path codes 0, 2, 1 and 3. Example: π/2 minus 1e-6
			// gives quadrant 1 and path 2.
			float fAngle = fPathAngle;
			while( fAngle < 0f )
			{
				fAngle += 6.2831855f;
			}
			int quadrant = (int)( fAngle / ( Math.PI / 2 ) + 1e-05 ) % 4;
			// The base angle argument is replaced by fRotation, the angle WriteText takes from the
			// text entity's own matrix.
			fBaseAngle = fRotation;
			UInt16 path;
			switch( quadrant )
			{
				case 1:
					path = 2;
					break;
				case 2:
					path = 1;
					break;
				case 3:
					path = 3;
					break;
				default:
					path = 0;
					break;
			}
			if( !NC( path, F.D.P ) )
			{
				F.D.P = path;
				WriteHeader( fCGM, 21024, 2 );
				WriteUInt16( fCGM, path );
			}
			// The up angle is the slant plus the base angle plus π/2. The stored cosine and sine
			// pairs are compared through Atan2. When either angle changed, all four components are
			// rewritten, the up pair first and then the base pair.
			fSlant += fBaseAngle + 1.5707964f;
			float fOldBase = (float)Math.Atan2( F.D.I, F.D.H );
			float fOldUp = (float)Math.Atan2( F.D.F, F.D.G );
			if( !NC( fBaseAngle, fOldBase ) || !NC( fSlant, fOldUp ) )
			{
				WriteHeader( fCGM, 20992, 4 * KC() );
				F.D.H = (float)Math.Cos( fBaseAngle );
				F.D.I = (float)Math.Sin( fBaseAngle );
				F.D.F = (float)Math.Cos( fSlant );
				F.D.G = (float)Math.Sin( fSlant );
				WriteVdc( fCGM, F.D.F );
				WriteVdc( fCGM, F.D.G );
				WriteVdc( fCGM, F.D.H );
				WriteVdc( fCGM, F.D.I );
			}
		}

		/// <summary>
		/// Writes a 16-bit form followed by exponent and fraction widths of N bits, for precision
		/// codes 0 to 3. Code 0, the value IC gives M and T, is the one WriteReal can write. Any
		/// other code writes form 0 with both widths 0.
		/// </summary>
		void WritePrecisionDescriptor( VDB fCGM, int prec )
		{
			int i;
			int form = 0;
			int exponent = 0;
			int fraction = 0;
			switch( prec )
			{
				case 0:
					form = 0;
					exponent = 9;
					fraction = 23;
					break;
				case 1:
					form = 0;
					exponent = 12;
					fraction = 52;
					break;
				case 2:
					form = 1;
					exponent = 16;
					fraction = 16;
					break;
				case 3:
					form = 1;
					exponent = 32;
					fraction = 32;
					break;
			}
			i = WriteInt( fCGM, 16, form );
			i += WriteInt( fCGM, N, exponent );
			i += WriteInt( fCGM, N, fraction );
			PadToEven( fCGM, i );
		}

		/// <summary>
		/// Bytes in one colour as WriteColour writes it: three O-bit components when FB is non-zero
		/// (3 bytes with O = 8), otherwise one P-bit index (2 bytes with P = 16).
		/// </summary>
		int GetColourSize()
		{
			if( FB != 0 )
			{
				return 3 * ( O >> 3 );
			}
			return P >> 3;
		}

		/// <summary>
		/// Resolves a line type index. An index of 0 or more goes straight to JPD.ON, and -1 yields
		/// a zero pointer. Values below -1 are inherited: the stack is searched from the innermost
		/// entry outward for an entity with the line type flag. There, an id of -2 continues the
		/// search, -3 is resolved through dictionary records, and any other id ends it. A result
		/// below 0 returns a zero pointer.
		/// </summary>
		IntPtr LookUpLineType( int index, ref ContextStack context )
		{
			IntPtr LinetypeContext = IntPtr.Zero;
			if( index < -1 )
			{
				// look up through structure inheritance
				IntPtr entity = IntPtr.Zero;
				int flags = 0;
				int iCount = context.Count() - 1;
				int id = 0;

				for( ; iCount >= 0; --iCount )
				{
					entity = context.GetElement( iCount );
					JPD.ME( entity, ref flags );
					if( ( flags & CONTEXT_LINE_TYPE ) != 0 )
					{
						JPD.FP( entity, ref id );
						if( id != -2 )
						{
							if( id == -3 ) // named reference
							{
								// Named reference: walks outward through dictionary records. A
								// record named "0" passes the search on, a record without the line
								// type flag is passed over, and the first record that has the flag
								// supplies the id. If none does, id stays -3 and nothing is
								// returned.
								for( ; iCount >= 0; --iCount )
								{
									IntPtr dictRef = IntPtr.Zero;
									JPD.DE( entity, ref dictRef );
									if( dictRef != IntPtr.Zero )
									{
										byte [] dictID = new byte[256];
										JPD.RC( dictRef, dictID, dictID.Length - 1 );
										if( dictID[0] == '0' && dictID[1] == 0 )
										{
											entity = context.GetElement( iCount );
											continue;
										}
										JPD.VC( dictRef, ref flags );
										if( ( flags & CONTEXT_LINE_TYPE ) == 0 )
										{
											continue;
										}
										JPD.SP( dictRef, ref id );
										break;
									}
									entity = context.GetElement( iCount );
								}
							}

							index = id;
							break;
						}
					}
				}
			}
			if( index >= 0 )
			{
				JPD.ON( this.A, index, ref LinetypeContext );
			}
			return LinetypeContext;
		}

		/// <summary>
		/// Returns a zero pointer unless the entity carries the line type flag; otherwise its own
		/// id goes through LookUpLineType, which may defer to enclosing entities.
		/// </summary>
		IntPtr GetLineTypeContextFromDictionary( IntPtr entity, ref ContextStack context )
		{
			int flags = 0;
			IntPtr LinetypeContext = IntPtr.Zero;
			JPD.ME( entity, ref flags );
			if( ( flags & CONTEXT_LINE_TYPE ) != 0 )
			{
				int id = 0;
				JPD.FP( entity, ref id );
				LinetypeContext = LookUpLineType( id, ref context );
			}
			return LinetypeContext;
		}

		/// <summary>
		/// Same resolution as LookUpLineType, applied to fill patterns. It uses the fill flag,
		/// JPD.GP on entities and JPD.TP on dictionary records, and JPD.QN fetches the pattern for
		/// an index of 0 or more.
		/// </summary>
		IntPtr LookupFillPattern( int index, ref ContextStack context )
		{
			IntPtr pRec = IntPtr.Zero;
			if( index < -1 )
			{
				// look up through structure inheritance
				IntPtr entity = IntPtr.Zero;
				int flags = 0;
				int nContexts = context.Count() - 1;
				int id = 0;

				for( ; nContexts >= 0; --nContexts )
				{
					entity = context.GetElement( nContexts );
					JPD.ME( entity, ref flags );
					if( ( flags & CONTEXT_FILL ) != 0 )
					{
						JPD.GP( entity, ref id );
						if( id != -2 )
						{
							if( id == -3 )
							{
								for( ; nContexts >= 0; --nContexts )
								{
									IntPtr nRef = IntPtr.Zero;
									JPD.DE( entity, ref nRef );
									if( nRef != IntPtr.Zero )
									{
										byte [] szID = new byte[256];
										JPD.RC( nRef, szID, szID.Length - 1 );
										if( szID[0] == '0' && szID[1] == 0 )
										{
											entity = context.GetElement( nContexts );
											continue;
										}
										JPD.VC( nRef, ref flags );
										if( ( flags & CONTEXT_FILL ) == 0 )
										{
											continue;
										}
										JPD.TP( nRef, ref id );
										break;
									}
									entity = context.GetElement( nContexts );
								}
							}
							index = id;
							break;
						}
					}
				}
			}
			if( index >= 0 )
			{
				JPD.QN( this.A, index, ref pRec );
			}
			return pRec;
		}

		/// <summary>
		/// Returns a zero pointer unless the entity carries the fill flag; otherwise its pattern id
		/// goes through LookupFillPattern.
		/// </summary>
		IntPtr GetFillPatternContextFromDictionary( IntPtr entity, ref ContextStack context )
		{
			int flags = 0;
			IntPtr patternContext = IntPtr.Zero;
			JPD.ME( entity, ref flags );
			if( ( flags & CONTEXT_FILL ) != 0 )
			{
				int id = 0;
				JPD.GP( entity, ref id );
				patternContext = LookupFillPattern( id, ref context );
			}
			return patternContext;
		}

		/// <summary>
		/// Resolves a colour whose flags may point elsewhere. Flags of -2 mean inherited: the stack
		/// is searched innermost first for an entity with the fill or line colour flag (chosen by
		/// fill) whose colour is not -2 as well, and p moves to that entity. Flags of -3 then
		/// resolve through dictionary records from p, accepting only a record colour with flags -1.
		/// Other flags are used as given. An inherited colour with no source comes back opaque
		/// black.
		/// </summary>
		ImGearVectorColor GetColorFromDictionary( IntPtr p, ImGearVectorColorEx c, bool fill, ref ContextStack context )
		{
			ImGearVectorColorEx result = new ImGearVectorColorEx();
			ImGearVectorColorEx cce = new ImGearVectorColorEx();
			int flags = 0;
			result.m_color.m_b = 0;
			result.m_color.m_r = result.m_color.m_g = 0;
			result.m_color.m_a = 255;
			result.m_flags = -1;
			int iCount = context.Count() - 1;
			if( c.m_flags == -2 )
			{
				for( ; iCount >= 0; --iCount )
				{
					IntPtr entity = context.GetElement( iCount );
					JPD.ME( entity, ref flags );
					bool bSearching = false;
					if( fill )
					{
						if( ( flags & CONTEXT_FILL_COLOR ) != 0 )
						{
							JPD.EP( entity, ref cce );
							bSearching = true;
						}
					}
					else if( ( flags & CONTEXT_LINE_COLOR ) != 0 )
					{
						JPD.DP( entity, ref cce );
						bSearching = true;
					}
					if( bSearching && cce.m_flags != -2 )
					{
						result = cce;
						p = entity;
						break;
					}
				}
			}
			else
			{
				result = c;
			}
			if( result.m_flags == -3 )
			{
				for( ; iCount >= 0; --iCount )
				{
					IntPtr dictRecord = IntPtr.Zero;
					JPD.DE( p, ref dictRecord );
					if( dictRecord != IntPtr.Zero )
					{
						byte [] szName = new byte[256];
						JPD.RC( dictRecord, szName, szName.Length - 1 );
						if( szName[ 0 ] == '0' && szName[ 1 ] == 0 )
						{
							p = context.GetElement( iCount );
							continue;
						}
						JPD.VC( dictRecord, ref flags );
						bool bFound = false;
						if( fill )
						{
							if( ( flags & CONTEXT_FILL_COLOR ) != 0 )
							{
								JPD.RP( dictRecord, ref cce );
								bFound = true;
							}
						}
						else if( ( flags & CONTEXT_LINE_COLOR ) != 0 )
						{
							JPD.QP( dictRecord, ref cce );
							bFound = true;
						}
						if( !bFound || cce.m_flags != -1 )
						{
							continue;
						}
						result = cce;
						break;
					}
					p = context.GetElement( iCount );
				}
			}
			return result.m_color;
		}

		/// <summary>
		/// For fill, the colour is read only when the entity has the fill colour flag; otherwise
		/// opaque black is returned. For lines, the line colour is read whatever the flags, so its
		/// own flags value decides any inheritance.
		/// </summary>
		ImGearVectorColor GetEntityColor( IntPtr p, bool f, ref ContextStack context )
		{
			ImGearVectorColor outVal = new ImGearVectorColor();
			int flags = 0;
			outVal.m_b = 0;
			outVal.m_r = outVal.m_g = 0;
			outVal.m_a = 255;
			JPD.ME( p, ref flags );
			ImGearVectorColorEx col;
			col = new ImGearVectorColorEx();
			if( f )
			{
				if( ( flags & CONTEXT_FILL_COLOR ) != 0 )
				{
					JPD.EP( p, ref col );
					outVal = GetColorFromDictionary( p, col, f, ref context );
				}
			}
			else
			{
				JPD.DP( p, ref col );
				outVal = GetColorFromDictionary( p, col, f, ref context );
			}
			return outVal;
		}

		/// <summary>
		/// Adds one zero byte when num is odd. Callers pass the parameter bytes they wrote, not
		/// counting the header word, so each element stays 2-byte aligned.
		/// </summary>
		void PadToEven( VDB fCGM, int num )
		{
			if( ( num & 1 ) != 0 )
			{
				fCGM.IB( (byte)0 );
			}
		}

		int WriteByte( VDB fCGM, byte data )
		{
			fCGM.IB( data );
			return 1;
		}

		/// <summary>
		/// Every 16-bit field in the stream passes through here, so the byte order of the output is
		/// decided by the order of these two writes. It returns 2 for the callers' running counts.
		/// </summary>
		int WriteUInt16( VDB fCGM, UInt16 data )
		{
			TRD.PRD temp = new TRD.PRD();
			temp.A = 0;
			temp.B = 0;
			temp.C = data;
			fCGM.IB( temp.B );
			fCGM.IB( temp.A );
			return 2;
		}

		int WriteUInt32( VDB fCGM, UInt32 data )
		{
			TRD.QRD temp = new TRD.QRD();
			temp.D = 0;
			temp.A = temp.B = temp.C = 0;
			temp.E = data;
			fCGM.IB( temp.D );
			fCGM.IB( temp.C );
			fCGM.IB( temp.B );
			fCGM.IB( temp.A );
			return 4;
		}

		/// <summary>
		/// Dispatches on the bit width: 16 writes two bytes, and 8 writes the value cast to a byte.
		/// Any other width writes nothing and returns 0, so the widths set in IC must stay 8 or 16.
		/// </summary>
		int WriteInt( VDB fCGM, int bits, int i )
		{
			if( bits == 16 )
			{
				return WriteUInt16( fCGM, (UInt16)i );
			}
			if( bits == 8 )
			{
				return WriteByte( fCGM, (byte)i );
			}
			return 0;
		}

		int WriteHeader( VDB fCGM, UInt16 ms, int id )
		{
			// The header word is the element code plus id, where callers pass the parameter length
			// or 31. Example: code 16416 with a length of 16 is written as 16432.
			return WriteUInt16( fCGM, (UInt16)( ms + id ) );
		}

		int WriteReal( VDB fCGM, int precision, float data )
		{
			// Only precision 0 writes anything: the float is placed in temp.B and temp.A goes out
			// as one 32-bit value. Other precisions return 0 and write nothing.
			if( precision != 0 )
			{
				return 0;
			}
			TRD.RRD temp = new TRD.RRD();
			temp.A = 0u;
			temp.B = data;
			return WriteUInt32( fCGM, temp.A );
		}

		// point precision
		int WriteVdc( VDB fCGM, float data )
		{
			int szSegs = 0;
			// R selects the VDC type. A value of 0 writes (int)data as an S-bit integer,
			// truncating toward zero so 2.7 becomes 2; otherwise a real of precision T is written.
			int type = R;
			if( type == 0 )
			{
				szSegs = WriteInt( fCGM, S, (int)data );
			}
			else
			{
				szSegs = WriteReal( fCGM, T, data );
			}
			return szSegs;
		}

		/// <summary>
		/// Mirrors GetColourSize: with FB at 0 it writes val.B as a P-bit index, otherwise the red,
		/// green and blue of val.A as O-bit values. Alpha is never written.
		/// </summary>
		int WriteColour( VDB fCGM, ref TRD.IRD val )
		{
			int temp = 0;
			if( FB == 0 )
			{
				temp += WriteInt( fCGM, P, val.B );
			}
			else
			{
				temp = WriteInt( fCGM, O, val.A.m_r );
				temp += WriteInt( fCGM, O, val.A.m_g );
				temp += WriteInt( fCGM, O, val.A.m_b );
			}
			return temp;
		}

		/// <summary>
		/// Writes a long-form string parameter: a length word, a length byte, then the characters
		/// up to the first NUL or the end, each cast to one byte. The word is l + 1 rounded up to
		/// even, and the return is 1 + l. Example: "AB" writes 4, then 2, 'A' and 'B', and returns
		/// 3; the caller's pad byte makes up the 4 bytes.
		/// </summary>
		int WriteString( VDB fCGM, String str )
		{
			int i, l;
			int temp = 0;
			// get string size
			l = 0;
			while( l < str.Length && str[ l ] != 0 )
			{
				++l;
			}

			// move past terminator
			int size = l + 1;
			size += size & 1;

			byte [] bp = new byte[ l ];
			for( i = 0; i < l; ++i )
			{
				bp[ i ] = (byte)str[ i ];
			}
			WriteUInt16( fCGM, (UInt16)size );
			temp += WriteByte( fCGM, (byte)l );
			fCGM.IB( bp );
			temp += l;
			return temp;
		}

		// write the font list
		void WriteFontList( VDB fCGM )
		{
			// Writes the font list as one long-form element whose entries are a count byte
			// followed by the name. Names are measured first and written afterwards, so each
			// length word goes out before its data with no back patch. When adding the next entry
			// would reach 32766, a word with bit 15 set is written, followed by the counted
			// entries. The last word has no bit 15.
			int i, numFonts, j;
			int size = 0;
			int tempBufferSz, bufferSz, buffer;
			byte [] szFnStr = new byte[256];
			IntPtr fontPtr = IntPtr.Zero;
			WriteHeader( fCGM, 4512, 31 );
			bufferSz = 0;
			JPD.BO( this.A, ref size );
			i = j = 0;
			while( i < size )
			{
				JPD.AO( this.A, i, ref fontPtr );
				JPD.N( fontPtr, szFnStr, 256 );
				// OC(szFnStr) + 1 is the space one entry takes: its count byte plus that many name
				// bytes.
				tempBufferSz = OC( szFnStr ) + 1;
				if( bufferSz + tempBufferSz >= 32766 )
				{
					// back patch
					bufferSz += bufferSz % 2;
					bufferSz |= ( 1 << 15 );
					WriteUInt16( fCGM, (UInt16)bufferSz );

					// add data
					buffer = 0;
					numFonts = i - j;
					for( ; numFonts < i; ++numFonts )
					{
						JPD.AO( this.A, numFonts, ref fontPtr );
						JPD.N( fontPtr, szFnStr, 256 );
						// write size & string
						byte temp = (byte)OC( szFnStr );
						buffer += WriteByte( fCGM, temp );
						fCGM.IB( szFnStr, 0, temp );
						buffer += temp;
					}
					PadToEven( fCGM, buffer );
					// Stepping i back, together with the ++i below, measures the font that did not
					// fit again as part of the next partition.
					--i;
					j = 0;
					bufferSz = 0;
				}
				else
				{
					bufferSz += tempBufferSz;
				}
				++i;
				++j;
			}
			// back patch
			bufferSz += bufferSz % 2;
			WriteUInt16( fCGM, (UInt16)bufferSz );

			// add data
			buffer = 0;
			numFonts = i - j;
			for( ; numFonts < i; ++numFonts )
			{
				JPD.AO( this.A, numFonts, ref fontPtr );
				JPD.N( fontPtr, szFnStr, 256 );
				// write size & string
				byte temp = (byte)OC( szFnStr );
				buffer += WriteByte( fCGM, temp );
				fCGM.IB( szFnStr, 0, temp );
				buffer += temp;
			}
			PadToEven( fCGM, buffer );
		}

		// create a line type definition element
		void WriteLineTypeDefinition( VDB fCGM, int i, float unitCharHeight, UInt16 unitVLineType )
		{
			// Turns the 16-bit pattern into run lengths of alternating bit values, reading from
			// bit 15 down, with bSet starting at bit 15. A run is stored each time a bit differs
			// from the one before it. Example: 0xFF00 gives s = {7, 8}, because c starts counting
			// at bit 14.
			UInt16 temp = 0x8000;
			bool bSet = ( temp & unitVLineType ) != 0;
			int j;
			int [] s = new int[ 16 ];
			temp >>= 1;
			int k;
			int index = 0;
			k = 1;
			int c = 0;
			while( k < 16 )
			{
				if( ( ( temp & unitVLineType ) != 0 ) != bSet )
				{
					s[ index++ ] = c;
					c = 0;
					bSet = !bSet;
				}
				++k;
				++c;
				temp >>= 1;
			}
			if( c != 0 )
			{
				s[ index++ ] = c;
			}
			// The length is the index (Q bits), one VDC for the unit length, and one N-bit integer
			// per run. If the sum is 31 or more, the long form with a separate length word is used.
			UInt16 size = (UInt16)( ( Q >> 3 ) + KC() + ( N >> 3 ) * index );
			if( size >= 31 )
			{
				WriteHeader( fCGM, 8736, 31 );
				WriteUInt16( fCGM, size );
			}
			else
			{
				WriteHeader( fCGM, 8736, size );
			}
			// i comes from DeclareLineType and is always -1 or lower; WriteInt writes its low Q
			// bits.
			j = WriteInt( fCGM, Q, i );
			j += WriteVdc( fCGM, unitCharHeight );
			for( k = 0; k < index; ++k )
			{
				j += WriteInt( fCGM, N, s[ k ] );
			}
			PadToEven( fCGM, j );
		}

		// write out the line type declaration of an entity
		void DeclareLineType( VDB fCGM, IntPtr pRec, ref ContextStack context )
		{
			// Resolves the entity's line type and, unless the pattern is 65535, looks for an IB
			// entry among the first HB with the same scale and pattern. While scanning, it keeps
			// the lowest A seen, starting from 0. If nothing matches, the new index is that
			// minimum minus 1, passed to LC and written as a definition. Example: entries with A
			// of -1 and -2 give -3, and an empty table gives -1.
			IntPtr pContext = GetLineTypeContextFromDictionary( pRec, ref context );
			if( pContext != IntPtr.Zero )
			{
				int ms = 0;
				float sx = 0;
				int nRelSegs = 0;
				JPD.AB( pContext, ref ms );
				JPD.BB( pContext, ref sx );
				if( ms != 65535 )
				{
					int iCounter = 0;
					for( ; iCounter < HB; ++iCounter )
					{
						if( IB[ iCounter ].B == sx && IB[ iCounter ].C == ms )
						{
							break;
						}
						if( nRelSegs > IB[ iCounter ].A )
						{
							nRelSegs = IB[ iCounter ].A;
						}
					}
					if( iCounter >= HB )
					{
						nRelSegs -= 1;

						LC( nRelSegs, sx, (UInt16)ms );
						WriteLineTypeDefinition( fCGM, nRelSegs, sx, (UInt16)ms );
					}
				}
			}
		}

		void WriteColourElement( VDB fCGM, UInt16 type, ImGearVectorColor regRepCol, ref TRD.IRD rc )
		{
			// Stores the colour in rc.A before writing, so the caller's stored state matches the
			// output. The length is GetColourSize rounded up to even, so 3 becomes 4, and
			// PadToEven adds the byte that makes up the difference.
			rc.A = regRepCol;
			int bytesWritten = GetColourSize();
			bytesWritten += bytesWritten % 2;

			WriteHeader( fCGM, type, bytesWritten );
			int i = WriteColour( fCGM, ref rc );
			PadToEven( fCGM, i );
		}

		void UpdateColour( VDB fCGM, ImGearVectorColor regRepCol, ref TRD.IRD rc, UInt16 type )
		{
			// A colour element is written only when one of the four channels, alpha included,
			// differs from rc.A.
			if( regRepCol.m_r != rc.A.m_r || regRepCol.m_g != rc.A.m_g
				|| regRepCol.m_b != rc.A.m_b || regRepCol.m_a != rc.A.m_a )
			{
				WriteColourElement( fCGM, type, regRepCol, ref rc );
			}
		}

		void UpdateLineTypeIndex( VDB fCGM, IntPtr context_rec, ref int id, UInt16 type )
		{
			// A zero record pointer writes nothing. A pattern of 65535 selects index 1, written
			// only if id is not already 1. Otherwise the IB entry matching the scale (through NC)
			// and the pattern supplies the index, which is written whenever a match is found. With
			// no match, nothing is written and id keeps its value.
			if( context_rec != IntPtr.Zero )
			{
				int descIndexVal = 0;
				float dashSize = 0;
				int listPos = 0;
				JPD.AB( context_rec, ref descIndexVal );
				JPD.BB( context_rec, ref dashSize );
				int temp;
				if( descIndexVal == 65535 )
				{
					if( id != 1 )
					{
						id = 1;
						WriteHeader( fCGM, type, Q >> 3 );
						temp = WriteInt( fCGM, Q, id );
						PadToEven( fCGM, temp );
					}
				}
				else
				{
					int cellx = 0;
					for( ; cellx < HB; ++cellx )
					{
						if( NC( IB[ cellx ].B, dashSize ) && IB[ cellx ].C == descIndexVal )
						{
							break;
						}
						if( listPos > IB[ cellx ].A )
						{
							listPos = IB[ cellx ].A;
						}
					}
					if( cellx < HB )
					{
						id = IB[ cellx ].A;
						WriteHeader( fCGM, type, Q >> 3 );
						temp = WriteInt( fCGM, Q, id );
						PadToEven( fCGM, temp );
					}
				}
			}
		}

		void UpdateWidth( VDB fCGM, IntPtr context_rec, ref float width, UInt16 type )
		{
			// The width comes from the entity's size value when it has the size flag, else 0. When
			// NC says it differs from the stored width, the width is stored and written, with
			// non-positive values replaced by 0.
			int flags = 0;
			float fContext = 0;
			JPD.ME( context_rec, ref flags );
			if( ( flags & CONTEXT_SIZE ) != 0 )
			{
				JPD.HP( context_rec, ref fContext );
			}

			if( !NC( fContext, width ) )
			{
				if( fContext > 0 )
				{
					width = fContext;
				}
				else
				{
					width = 0;
				}

				WriteHeader( fCGM, type, KC() );
				int temp = WriteVdc( fCGM, width );
				PadToEven( fCGM, temp );
			}
		}

		/// <summary>
		/// Takes edge attributes from pEntity and interior attributes from parentContext, which
		/// callers pass as the entity itself or as the enclosing figure. The edge is visible only
		/// when pEntity has the line type flag, and only then is its colour updated; edge width and
		/// edge type index are updated either way. Without the fill flag on parentContext, or
		/// without a resolved pattern, the interior style is 0.
		/// </summary>
		void SetFillAttributes( VDB fCGM, IntPtr pEntity, IntPtr parentContext, ref ContextStack context )
		{
			int fields;
			int flags = 0;
			int edgeVisible;
			ImGearVectorColor colour;
			IntPtr lineTypeContext = GetLineTypeContextFromDictionary( pEntity, ref context );
			JPD.ME( pEntity, ref flags );

			if( ( flags & CONTEXT_LINE_TYPE ) == 0 )
			{
				edgeVisible = 0;
			}
			else
			{
				edgeVisible = 1;
			}

			if( edgeVisible != F.C.F )
			{
				F.C.F = (UInt16)edgeVisible;
				WriteHeader( fCGM, 21440, 2 );
				WriteUInt16( fCGM, (UInt16)edgeVisible );
			}

			if( edgeVisible != 0 )
			{
				colour = GetEntityColor( pEntity, false, ref context );
				UpdateColour( fCGM, colour, ref F.C.I, 21408 );
			}

			UpdateWidth( fCGM, pEntity, ref F.C.G, 21376 );
			UpdateLineTypeIndex( fCGM, lineTypeContext, ref F.C.H, 21344 );

			int interiorStyle = 0;
			int hatchIndex = 0;
			JPD.ME( parentContext, ref flags );
			if( ( flags & CONTEXT_FILL ) != 0 )
			{
				colour = GetEntityColor( parentContext, true, ref context );
				if( colour.m_r != F.C.C.A.m_r || colour.m_g != F.C.C.A.m_g || colour.m_b != F.C.C.A.m_b || colour.m_a != F.C.C.A.m_a )
				{
					WriteColourElement( fCGM, 21216, colour, ref F.C.C );
				}
				ImGearVectFillPattern fi = ImGearVectFillPattern.SOLID;
				IntPtr hatchInfo = GetFillPatternContextFromDictionary( parentContext, ref context );
				if( hatchInfo != IntPtr.Zero )
				{
					JPD.CB( hatchInfo, ref fi );
					// Only the hatch bits count. No hatch bits give style 1; a hatch gives style 3
					// with index 1 to 6, and a hatch value outside the six listed keeps index 0.
					fi &= ImGearVectFillPattern.HATCH_MASK;
					if( fi == 0 )
					{
						interiorStyle = 1;
					}
					else
					{
						interiorStyle = 3;
						switch( fi )
						{
							case ImGearVectFillPattern.HATCH_HORIZONTAL:
								hatchIndex = 1;
								break;
							case ImGearVectFillPattern.HATCH_VERTICAL:
								hatchIndex = 2;
								break;
							case ImGearVectFillPattern.HATCH_BDIAGONAL:
								hatchIndex = 3;
								break;
							case ImGearVectFillPattern.HATCH_FDIAGONAL:
								hatchIndex = 4;
								break;
							case ImGearVectFillPattern.HATCH_CROSS:
								hatchIndex = 5;
								break;
							case ImGearVectFillPattern.HATCH_DIAGCROSS:
								hatchIndex = 6;
								break;
						}
					}
				}
			}
			if( interiorStyle != F.C.E )
			{
				F.C.E = (UInt16)interiorStyle;
				WriteHeader( fCGM, 21184, 2 );
				WriteUInt16( fCGM, (UInt16)interiorStyle );
			}

			// The hatch index is written only with style 3, and only when it changed.
			if( interiorStyle == 3 && hatchIndex != F.C.D )
			{
				F.C.D = hatchIndex;
				WriteHeader( fCGM, 21248, 2 );
				fields = WriteInt( fCGM, Q, hatchIndex );
				PadToEven( fCGM, fields );
			}
		}

		void SetLineAttributes( VDB fCGM, IntPtr pEntity, ref ContextStack context )
		{
			// Updates line colour, width and type index in that order, each compared against its
			// own stored value in F.B.
			IntPtr pRec = GetLineTypeContextFromDictionary( pEntity, ref context );
			ImGearVectorColor rc = GetEntityColor( pEntity, false, ref context );
			UpdateColour( fCGM, rc, ref F.B.D, 20608 );
			UpdateWidth( fCGM, pEntity, ref F.B.B, 20576 );
			UpdateLineTypeIndex( fCGM, pRec, ref F.B.C, 20544 );
		}

		// close the current partition when full (or when size is 0)
		void CheckPartition( VDB fCGM, int offsetVertexPrec, ref int oldPos, ref int i )
		{
			// scanPos is the parameter byte count since the reserved length word. With
			// offsetVertexPrec at 0 the partition is always closed; otherwise it is closed only
			// when the next offsetVertexPrec bytes would reach 32767. Closing patches the word
			// with the count ORed with 32768 and rounded up to even, pads, resets i, and reserves
			// two bytes for the next word at the new oldPos.
			long curPos = fCGM.GB;
			int scanPos = (int)( curPos - oldPos - 2 );
			if( offsetVertexPrec == 0 || scanPos + offsetVertexPrec >= 32767 )
			{
				// back patch size
				int j = scanPos | 32768;
				j = ( j + ( j % 2 ) ); /* pad byte */

				fCGM.OB( oldPos, RDB.BEGIN );
				WriteUInt16( fCGM, (UInt16)j );
				fCGM.OB( curPos, RDB.BEGIN );
				// end back patch
				PadToEven( fCGM, i );
				i = 0;

				// start new partition
				oldPos = (int)fCGM.GB;
				fCGM.OB( 2, RDB.CUR );
			}
		}

		void WritePoint( VDB fCGM, ImGearVectorPoint3D point, ref int oldPos, ref int i, ref TransformContext updateContext )
		{
			int offsetVertexPrec = KC() * 2;
			// The partition check comes before each point, so its two VDC values never straddle a
			// length word; only x and y of the transformed point are written.
			CheckPartition( fCGM, offsetVertexPrec, ref oldPos, ref i );
			float x = point.m_x;
			float y = point.m_y;
			float z = point.m_z;
			updateContext.TransformXYZ( ref x, ref y, ref z );
			i = i + WriteVdc( fCGM, x );
			i = i + WriteVdc( fCGM, y );
		}

		// write a vertex list
		void WriteVertexList( VDB fCGM, IntPtr pListHandle, ref int oldPos, ref int i, ref TransformContext updateContext )
		{
			// Runs WritePoint's steps for every vertex of the list, sharing oldPos and i with the
			// caller, which closes the last partition.
			int temp;
			int size = 0;
			int offsetVertexPrec = KC() * 2;
			ImGearVectorVertex pData;
			pData = new ImGearVectorVertex();
			JPD.LC( pListHandle, ref size );
			for( temp = 0; temp < size; ++temp )
			{
				CheckPartition( fCGM, offsetVertexPrec, ref oldPos, ref i );
				JPD.AQ( pListHandle, temp, ref pData );
				float fx = pData.m_point.m_x;
				float fy = pData.m_point.m_y;
				float fz = pData.m_point.m_z;
				updateContext.TransformXYZ( ref fx, ref fy, ref fz );
				i = i + WriteVdc( fCGM, fx );
				i = i + WriteVdc( fCGM, fy );
			}
		}

		// write an entity list
		void WriteEntityList( VDB fCGM, IntPtr pListHandle, ref TransformContext context )
		{
			// Each child goes through WriteEntity with the same context, so it inherits the
			// current matrix and stack.
			int size = 0;
			JPD.BF( pListHandle, ref size );
			for( int temp = 0; temp < size; ++temp )
			{
				IntPtr entity = IntPtr.Zero;
				JPD.EF( pListHandle, temp, ref entity );
				WriteEntity( fCGM, entity, ref context );
			}
		}

		void WriteEntity( VDB fCGM, IntPtr pEntity, ref TransformContext updateContext )
		{
			IntPtr dRec = IntPtr.Zero;
			int dictVal = 0;
			int id = 0;

			// Entities whose JPD.KE value is non-zero, or whose dictionary record has a non-zero
			// JPD.TC value, are skipped entirely.
			JPD.KE( pEntity, ref id );
			if( id != 0 )
			{
				return;
			}
			JPD.DE( pEntity, ref dRec );

			if( dRec != IntPtr.Zero )
			{
				JPD.TC( dRec, ref dictVal );
				if( dictVal != 0 )
				{
					return;
				}
			}
			ImGearVectEntities vecType = ImGearVectEntities.UNKNOWN;

			TransformContext updateTrans = new TransformContext();
			JPD.AE( pEntity, ref vecType );

			// The matrix is saved before the entity's own matrix is multiplied in and restored
			// after dispatch, so siblings never see each other's transforms. Types not listed
			// write nothing, but the matrix is still restored.
			updateContext.SaveMatrix( ref updateTrans );
			updateContext.UpdateMatrix( pEntity );
			switch( vecType )
			{
				case ImGearVectEntities.BLOCK:
				{
					IntPtr pL = IntPtr.Zero;
					JPD.GF( pEntity, ref pL );

					// The block is on the stack only while its children are written, so their
					// inherited lookups reach it.
					updateContext.m_stContextStack.Push( pEntity );
					WriteEntityList( fCGM, pL, ref updateContext );
					updateContext.m_stContextStack.Pop();
				}
				break;
				case ImGearVectEntities.EASYLINE:
					WriteLine( fCGM, pEntity, ref updateContext );
					break;

				case ImGearVectEntities.TEXT:
					WriteText( fCGM, pEntity, ref updateContext );
					break;

				case ImGearVectEntities.POLYLINE:
					WritePolyline( fCGM, pEntity, ref updateContext );
					break;

				case ImGearVectEntities.INSERTION:
					WriteInsertion( fCGM, pEntity, ref updateContext );
					break;

				case ImGearVectEntities.RASTER:
					WriteRaster( fCGM, pEntity, ref updateContext );
					break;

				case ImGearVectEntities.ARC:
					WriteArc( fCGM, pEntity, ref updateContext );
					break;

				case ImGearVectEntities.ELLIPSE:
					WriteEllipse( fCGM, pEntity, ref updateContext );
					break;

				case ImGearVectEntities.NURBS_CURVE:
					WriteCurve( fCGM, pEntity, ref updateContext );
					break;

				case ImGearVectEntities.BEZIER_CURVE:
					WriteCurveBezier( fCGM, pEntity, ref updateContext );
					break;

				case ImGearVectEntities.NURBS_SURFACE:
					WriteSurface( fCGM, pEntity, ref updateContext );
					break;

				case ImGearVectEntities.VIEWPORT:
					WriteViewport( fCGM, pEntity, ref updateContext );
					break;

				case ImGearVectEntities.FIGURE:
					WriteFigure( fCGM, pEntity, ref updateContext );
					break;

				case ImGearVectEntities.CONNECTION:
					WriteConnector( fCGM, pEntity, ref updateContext );
					break;

				case ImGearVectEntities.POLYLINEEX:
					WritePolylineEx( fCGM, pEntity, ref updateContext );
					break;

				case ImGearVectEntities.EASY_SURFACE:
					WriteSurfaceEx( fCGM, pEntity, ref updateContext );
					break;

				case ImGearVectEntities.SHELL:
					WriteShell( fCGM, pEntity, ref updateContext );
					break;

				case ImGearVectEntities.SOLID:
					WriteSolid( fCGM, pEntity, ref updateContext );
					break;
			}
			updateContext.ReloadMatrix( ref updateTrans );
		}

		void WriteLine( VDB fCGM, IntPtr pEntityLine, ref TransformContext updateContext )
		{
			// The first pass only declares the line type. Otherwise a short-form element of four
			// VDC values is written: the start point, then the end point, each transformed and
			// reduced to x and y.
			if( this.m_isNesting == 1 )
			{
				DeclareLineType( fCGM, pEntityLine, ref updateContext.m_stContextStack );
				return;
			}
			int i = 0;
			SetLineAttributes( fCGM, pEntityLine, ref updateContext.m_stContextStack );
			int offsetVertexPrec = KC() * 2;
			ImGearVectorPoint3D point;
			point = new ImGearVectorPoint3D();
			WriteHeader( fCGM, 16416, offsetVertexPrec * 2 );
			JPD.FQ( pEntityLine, ref point );
			updateContext.TransformXYZ( ref point.m_x, ref point.m_y, ref point.m_z );
			i += WriteVdc( fCGM, point.m_x );
			i += WriteVdc( fCGM, point.m_y );
			JPD.HQ( pEntityLine, ref point );
			updateContext.TransformXYZ( ref point.m_x, ref point.m_y, ref point.m_z );
			i += WriteVdc( fCGM, point.m_x );
			i += WriteVdc( fCGM, point.m_y );

			PadToEven( fCGM, i );
		}

		/// <summary>
		/// Skipped in the first pass. Writes a text entity fragment by fragment: each fragment sets
		/// orientation, colour, font index, size and alignment, then writes its string. The first
		/// fragment is a 16512 or 16544 element, the rest are 16576 appends, and the last is marked
		/// final.
		/// </summary>
		void WriteText( VDB fCGM, IntPtr pEntityText, ref TransformContext updateContext )
		{
			if( this.m_isNesting == 1 )
			{
				return;
			}
			IntPtr textrepr = IntPtr.Zero;
			float fPathAngle = 0f;
			float fSlant = 0f;
			float fBaseAngle = 0f;
			ImGearVectorColorEx tempColor;
			tempColor = new ImGearVectorColorEx();
			ImGearVectorColor tc;
			int strSz = 0;
			UInt16 type;
			ImGearVectorPoint2D text_pos;
			text_pos = new ImGearVectorPoint2D();
			byte [] str = new byte[ 1024 ];
			float unitCharWidth = 0f;
			float unitCharHeight = 0f;
			IntPtr VFont = IntPtr.Zero;
			float rotationTextContext = 0f;
			float [] rotMatrix = new float[16];
			JPD.VE( pEntityText, rotMatrix );
			// Transforming (1, 0, 0) by the entity's own matrix and subtracting the translation
			// leaves the direction of its x axis, and Atan2 of that is the text rotation. Example:
			// a matrix turning by 90 degrees gives (0, 1) and an angle of π/2.
			float originX = 1, originY = 0, originZ = 0;
			TransformPoint( rotMatrix, ref originX, ref originY, ref originZ );
			originX = originX - rotMatrix[ 12 ];
			originY = originY - rotMatrix[ 13 ];
			// The lengths of the first two columns of the accumulated matrix, in x and y, scale
			// the character width and height; a matrix doubling x gives WidthRatio 2. If MC holds
			// for either ratio, nothing is written.
			float WidthRatio = (float)Math.Sqrt( updateContext.m_fTransformMatrix[ 0 ] * updateContext.m_fTransformMatrix[ 0 ] + updateContext.m_fTransformMatrix[ 1 ] * updateContext.m_fTransformMatrix[ 1 ] );
			float heightRatio = (float)Math.Sqrt( updateContext.m_fTransformMatrix[ 4 ] * updateContext.m_fTransformMatrix[ 4 ] + updateContext.m_fTransformMatrix[ 5 ] * updateContext.m_fTransformMatrix[ 5 ] );
			if( MC( WidthRatio ) || MC( heightRatio ) )  // degenerate text
			{
				return;
			}
			rotationTextContext = (float)Math.Atan2( originY, originX );
			JPD.DH( pEntityText, 0, ref textrepr );
			JPD.LH( pEntityText, ref fPathAngle );
			JPD.HH( pEntityText, ref strSz );

			// An entity whose JPD.HH value is over 512 uses the element that carries an extent.
			type = strSz > 512 ? (UInt16)16544 : (UInt16)16512;
			originX = 0;
			originY = 0;
			originZ = 0;
			// Every fragment is placed at the transformed origin. text_pos supplies only the
			// continuous alignment values and, for the extent element, the extent.
			updateContext.TransformXYZ( ref originX, ref originY, ref originZ );
			float xBuffer = 0;
			float yBuffer = 0;

			JPD.RQ( pEntityText, ref text_pos );
			float alignX = text_pos.m_x;
			float alignY = text_pos.m_y;
			int numCharsInAtext = 0;
			int j2, k;
			int fontNameLen = 0;
			JPD.GH( pEntityText, ref numCharsInAtext );
			float cosRotationTextContext = (float)Math.Cos( rotationTextContext );
			float sinRotationTextContext = (float)Math.Sin( rotationTextContext );
			j2 = 0;
			// j2 is incremented in the test, so inside the body it is the 1-based fragment number.
			// Fragment 0 was fetched before the loop, and fragment j2 is fetched at the end of
			// each pass.
			while( j2++ < numCharsInAtext )
			{
				JPD.RG( textrepr, ref fBaseAngle );
				JPD.TG( textrepr, ref fSlant );
				SetTextOrientation( fCGM, fBaseAngle, fSlant, fPathAngle, rotationTextContext );

				// set font, size and colour individually for each text fragment
				JPD.XG( textrepr, ref tempColor );
				tc = GetColorFromDictionary( pEntityText, tempColor, true, ref updateContext.m_stContextStack );
				SetTextColour( fCGM, tc );

				JPD.LG( textrepr, ref VFont );
				// str first holds the font name for SetTextFontIndex and is reused below for the
				// fragment text.
				JPD.N( VFont, str, 1023 );
				SetTextFontIndex( fCGM, str );
				JPD.O( VFont, ref fontNameLen );
				JPD.NG( textrepr, ref unitCharWidth );
				JPD.PG( textrepr, ref unitCharHeight );
				string sPtr = new string( TRD.QC( str ) );
				SetTextFont( fCGM, unitCharHeight * heightRatio, unitCharWidth * WidthRatio, sPtr, fontNameLen );

				// The HH value is what SetTextAlignment tests as alignment flags.
				SetTextAlignment( fCGM, strSz, alignX, alignY );

				if( strSz > 512 )
				{
					// k counts halvings until the value is 1024 or less; for example, 3000 → 1500
					// → 750 gives 2. When k differs from F.D.N, j2 is stored there and written.
					int tmpCharHeight = strSz;
					k = 0;
					while( tmpCharHeight > 1024 )
					{
						tmpCharHeight >>= 1;
						k++;
					}

					if( k != F.D.N )
					{
						F.D.N = (short)j2;
						WriteHeader( fCGM, 21824, 2 );
						WriteUInt16( fCGM, (UInt16)j2 );
					}
					JPD.TQ( pEntityText, ref text_pos );
					xBuffer = cosRotationTextContext * text_pos.m_x - sinRotationTextContext * text_pos.m_y;
					yBuffer = sinRotationTextContext * text_pos.m_x + cosRotationTextContext * text_pos.m_y;
				}
				JPD.JG( textrepr, str, str.Length );
				WriteTextElement( fCGM, originX, originY, str, type, ( j2 >= numCharsInAtext ), fPathAngle + rotationTextContext, xBuffer, yBuffer );

				if( j2 < numCharsInAtext )
				{
					JPD.DH( pEntityText, j2, ref textrepr );
				}
				// Every fragment after the first is written as an append.
				type = 16576;
			}
		}

		void WritePolyline( VDB fCGM, IntPtr pEntity, ref TransformContext updateContext )
		{
			if( this.m_isNesting == 1 )
			{
				DeclareLineType( fCGM, pEntity, ref updateContext.m_stContextStack );
				return;
			}
			int numCoords = 0;
			JPD.ZE( pEntity, ref numCoords );
			// The entity supplies three floats (x, y, z) per vertex. With the fill flag it gets
			// fill attributes and the filled element code, otherwise line attributes and the line
			// code.
			numCoords *= 3;
			float[] coords = new float[ numCoords ];
			JPD.AF( pEntity, coords );
			UInt16 type;
			int flags = 0;
			JPD.ME( pEntity, ref flags );
			if( ( flags & CONTEXT_FILL ) == 0 )
			{
				SetLineAttributes( fCGM, pEntity, ref updateContext.m_stContextStack );
				type = 16416;
			}
			else
			{
				SetFillAttributes( fCGM, pEntity, pEntity, ref updateContext.m_stContextStack );
				type = 16608;
			}
			int offsetVertexPrec = KC() * 2;
			WriteHeader( fCGM, type, 31 );
			int i;
			int oldLength = 0;
			int oldPos = (int)fCGM.GB;
			fCGM.OB( 2, RDB.CUR );
			for( i = 0; i < numCoords; i += 3 )
			{
				// Points are transformed in place and only x and y are written. The
				// CheckPartition(0) after the loop closes the last partition.
				updateContext.TransformXYZ( ref coords[ i ], ref coords[ i + 1 ], ref coords[ i + 2 ] );
				CheckPartition( fCGM, offsetVertexPrec, ref oldPos, ref oldLength );
				oldLength += WriteVdc( fCGM, coords[ i ] );
				oldLength += WriteVdc( fCGM, coords[ i + 1 ] );
			}
			CheckPartition( fCGM, 0, ref oldPos, ref oldLength );
		}

		void WriteInsertion( VDB fCGM, IntPtr pEntity, ref TransformContext updateContext )
		{
			IntPtr block = IntPtr.Zero;
			// The insertion stays on the stack while the referenced block is written. WriteEntity
			// has already applied the insertion's matrix, and the nested call applies the block's
			// own matrix on top.
			updateContext.m_stContextStack.Push( pEntity );
			JPD.JF( pEntity, ref block );
			WriteEntity( fCGM, block, ref updateContext );
			updateContext.m_stContextStack.Pop();
		}

		void WriteRaster( VDB fCGM, IntPtr pEntity, ref TransformContext updateContext )
		{
			// Skipped in the first pass, and also when the width is 10922 or more. The element's
			// first partition holds three transformed corners, width, height, the value 8 and the
			// 16-bit value 1; the pixels follow in further partitions.
			if( this.m_isNesting == 1 )
			{
				return;
			}
			int width = 0;
			int height = 0;
			JPD.EK( pEntity, ref width );
			JPD.FK( pEntity, ref height );
			if( width >= 10922 )
			{
				return;
			}
			WriteHeader( fCGM, 16672, 31 );
			ImGearVectorColor[] pixels;
			int total = width * height;
			int count;
			int remaining = total;
			int size, written;
			TRD.IRD cell;
			cell = new TRD.IRD();
			int col;
			int index = 0;
			pixels = new ImGearVectorColor[ total ];
			// The first partition's size covers six VDC values, three N-bit integers and one
			// 16-bit word, and is flagged with bit 15 because pixel data follows.
			size = 6 * KC() + 2 * ( N >> 3 ) + ( N >> 3 ) + 2;
			size |= 32768;
			written = WriteUInt16( fCGM, (UInt16)size );
			JPD.DR( pEntity, pixels );
			ImGearVectorPoint3D corner;
			corner = new ImGearVectorPoint3D();
			JPD.VQ( pEntity, ref corner );
			updateContext.TransformXYZ( ref corner.m_x, ref corner.m_y, ref corner.m_z );
			written += WriteVdc( fCGM, corner.m_x );
			written += WriteVdc( fCGM, corner.m_y );
			JPD.BR( pEntity, ref corner );
			updateContext.TransformXYZ( ref corner.m_x, ref corner.m_y, ref corner.m_z );
			written += WriteVdc( fCGM, corner.m_x );
			written += WriteVdc( fCGM, corner.m_y );
			JPD.XQ( pEntity, ref corner );
			updateContext.TransformXYZ( ref corner.m_x, ref corner.m_y, ref corner.m_z );
			written += WriteVdc( fCGM, corner.m_x );
			written += WriteVdc( fCGM, corner.m_y );
			written += WriteInt( fCGM, N, width );
			written += WriteInt( fCGM, N, height );
			written += WriteInt( fCGM, N, 8 );
			written += WriteUInt16( fCGM, 1 );
			PadToEven( fCGM, written );
			// Each row is padded to an even byte count, so the total pixel data is rowSize *
			// height; a width of 0 gives one empty partition.
			int rowSize = width * GetColourSize();
			rowSize += rowSize & 1;
			int dataLeft = rowSize * height;
			do
			{
				written = 0;
				// While at least 32767 bytes remain, each partition carries one row flagged with
				// bit 15; everything left goes into a last partition without the flag. Example:
				// width 100, 3-byte colours and height 200 give 300-byte rows and 60000 bytes in
				// all, so 91 single-row partitions are followed by one partition of 109 rows and
				// 32700 bytes.
				if( dataLeft >= 32767 )
				{
					count = width;
					size = rowSize;
					dataLeft -= size;
					size |= 32768;
					remaining -= count;
				}
				else
				{
					count = remaining;
					size = dataLeft;
				}
				written += WriteUInt16( fCGM, (UInt16)size );
				col = 0;
				while( col < count )
				{
					cell.A = pixels[ index ];
					written += WriteColour( fCGM, ref cell );
					// Pads at the end of every row, not only at the end of the partition.
					if( col % width == width - 1 )
					{
						PadToEven( fCGM, written );
						written = 0;
					}
					col++;
					index++;
				}
				PadToEven( fCGM, written );
			} while( index < total );
		}

		/// <summary>
		/// Returns b when MC holds for the cosine of c, a when it holds for the sine, and otherwise
		/// a square root whose form depends on whether a² is smaller than b². For a circle it
		/// returns the radius: a = b = 2 gives sqrt(16 / 4) = 2.
		/// </summary>
		float UnitDistanceForAxises( float a, float b, float c )
		{
			float ASquared = a * a;
			float BSquared = b * b;
			float ret;
			float temp = (float)Math.Cos( c );
			float tempTan = (float)Math.Sin( c );
			if( MC( temp ) )
			{
				ret = b;
			}
			else if( MC( tempTan ) )
			{
				ret = a;
			}
			else if( ASquared < BSquared )
			{
				ret = (float)Math.Sqrt( ASquared * BSquared / ( ASquared + tempTan * tempTan / ( temp * temp ) * ( BSquared - ASquared ) ) );
			}
			else
			{
				ret = (float)Math.Sqrt( ASquared * BSquared / ( BSquared + temp * temp / ( tempTan * tempTan ) * ( ASquared - BSquared ) ) );
			}
			return ret;
		}

		void WriteArc( VDB fCGM, IntPtr pEntityArc, ref TransformContext updateContext )
		{
			// The first pass only declares the line type. Otherwise, if NC treats the transformed
			// x and y radius lengths as equal, the arc is written as three points: start, middle
			// and end. If not, it is an elliptical arc given by the centre, two conjugate diameter
			// ends, and start and end vectors. Sector or segment closing adds a 16-bit close type,
			// 0 for sector and 1 otherwise.
			if( this.m_isNesting == 1 )
			{
				DeclareLineType( fCGM, pEntityArc, ref updateContext.m_stContextStack );
				return;
			}
			TransformContext updateTrans = new TransformContext();
			updateContext.SaveMatrix( ref updateTrans );
			float radiusX = 0f;
			float radiusY = 0f;
			JPD.XF( pEntityArc, ref radiusX );
			JPD.ZF( pEntityArc, ref radiusY );
			float startAngle = 0f;
			float endAngle = 0f;
			int ptype = 0;
			JPD.FG( pEntityArc, ref ptype );
			JPD.BG( pEntityArc, ref startAngle );
			JPD.DG( pEntityArc, ref endAngle );
			// Makes endAngle exceed startAngle; for example, a start of 3 and an end of 1 give an
			// end of about 7.28.
			while( endAngle < startAngle + 1e-06 )
			{
				endAngle += 6.2831855f;
			}
			ImGearVectArcCloseType closeType = ImGearVectArcCloseType.NONE;
			JPD.HG( pEntityArc, ref closeType );
			// Closing applies if either the sector or the segment bit is set; the close type
			// written later checks only the sector bit.
			bool bArcIsClosing = ( closeType & ImGearVectArcCloseType.SECTOR ) != 0
				|| ( closeType & ImGearVectArcCloseType.SEGMENT ) != 0;
			int arcSz;
			int oldLength = 0;
			float xr, yr, dummyZ;
			float centerX = 0f;
			float centerY = 0f;
			float centerZ = 0f;
			float absRadiusX = radiusX < 0f ? -radiusX : radiusX;
			float xUnitDist = absRadiusX;
			float yUnitDist;
			float ellipseRadiusX = absRadiusX;
			yUnitDist = radiusY;
			updateContext.TransformXYZ( ref centerX, ref centerY, ref centerZ );
			xr = xUnitDist;
			yr = 0f;
			dummyZ = 0f;
			updateContext.TransformXYZ( ref xr, ref yr, ref dummyZ );
			xUnitDist = (float)Math.Sqrt( ( xr - centerX ) * ( xr - centerX ) + ( yr - centerY ) * ( yr - centerY ) );
			xr = 0f;
			yr = yUnitDist;
			dummyZ = 0f;
			updateContext.TransformXYZ( ref xr, ref yr, ref dummyZ );
			yUnitDist = (float)Math.Sqrt( ( yr - centerY ) * ( yr - centerY ) + ( xr - centerX ) * ( xr - centerX ) );
			// A closing arc is filled from itself. An open arc inside a figure (NB set) takes the
			// figure's interior, and any other arc is drawn as a line.
			if( bArcIsClosing )
			{
				SetFillAttributes( fCGM, pEntityArc, pEntityArc, ref updateContext.m_stContextStack );
			}
			else if( NB != IntPtr.Zero )
			{
				SetFillAttributes( fCGM, pEntityArc, NB, ref updateContext.m_stContextStack );
			}
			else
			{
				SetLineAttributes( fCGM, pEntityArc, ref updateContext.m_stContextStack );
			}
			// The start and end points lie along the two angles, at the distance
			// UnitDistanceForAxises gives for the untransformed radii, and are transformed
			// afterwards.
			float dist = UnitDistanceForAxises( ellipseRadiusX, radiusY, startAngle );
			float vertex1X = (float)Math.Cos( startAngle ) * dist;
			float vertex1Y = (float)Math.Sin( startAngle ) * dist;
			dist = UnitDistanceForAxises( ellipseRadiusX, radiusY, endAngle );
			float vertex2X = (float)Math.Cos( endAngle ) * dist;
			float vertex2Y = (float)Math.Sin( endAngle ) * dist;
			dummyZ = 0f;
			updateContext.TransformXYZ( ref vertex1X, ref vertex1Y, ref dummyZ );
			dummyZ = 0f;
			updateContext.TransformXYZ( ref vertex2X, ref vertex2Y, ref dummyZ );
			int justWriteOut = 0;
			// JPD.FG is read again, the same call that filled ptype. A non-zero value reverses
			// which angle is advanced below and negates radiusX in the elliptical form.
			JPD.FG( pEntityArc, ref justWriteOut );

			if( NC( xUnitDist, yUnitDist ) )
			{
				// These loops order the two angles so their average falls on the intended side;
				// the midpoint is then computed with the signed radiusX.
				if( justWriteOut != 0 )
				{
					while( startAngle < endAngle )
					{
						startAngle += 6.2831855f;
					}
				}
				else
				{
					while( startAngle > endAngle )
					{
						endAngle += 6.2831855f;
					}
				}

				float angle = ( startAngle + endAngle ) / 2f;
				xr = radiusX * (float)Math.Cos( angle );
				yr = radiusX * (float)Math.Sin( angle );
				dummyZ = 0f;
				updateContext.TransformXYZ( ref xr, ref yr, ref dummyZ );
				if( bArcIsClosing )
				{
					// Three points take six VDC values, and closing adds 2 bytes for the close
					// type.
					arcSz = 2 * KC() + 2 * KC() + 2 * KC() + 2;
					WriteHeader( fCGM, 16832, 31 );
				}
				else
				{
					arcSz = 2 * KC() + 2 * KC() + 2 * KC();
					WriteHeader( fCGM, 16800, 31 );
				}
				WriteUInt16( fCGM, (UInt16)arcSz );
				oldLength += WriteVdc( fCGM, vertex1X );
				oldLength += WriteVdc( fCGM, vertex1Y );
				oldLength += WriteVdc( fCGM, xr );
				oldLength += WriteVdc( fCGM, yr );
				oldLength += WriteVdc( fCGM, vertex2X );
				oldLength += WriteVdc( fCGM, vertex2Y );
				if( bArcIsClosing )
				{
					oldLength += WriteUInt16( fCGM, (UInt16)( ( closeType & ImGearVectArcCloseType.SECTOR ) != 0 ? 0 : 1 ) );
				}
			}
			else
			{
				// The elliptical form expects start and end as vectors from the centre, so the
				// transformed centre is subtracted.
				vertex1X -= centerX;
				vertex1Y -= centerY;
				vertex2X -= centerX;
				vertex2Y -= centerY;

				if( bArcIsClosing )
				{
					arcSz = 2 * KC() + 2 * KC() + 2 * KC() + 2 * KC() + 2 * KC() + 2;
					WriteHeader( fCGM, 16992, 31 );
				}
				else
				{
					arcSz = 2 * KC() + 2 * KC() + 2 * KC() + 2 * KC() + 2 * KC();
					WriteHeader( fCGM, 16960, 31 );
				}
				WriteUInt16( fCGM, (UInt16)arcSz );
				oldLength += WriteVdc( fCGM, centerX );
				oldLength += WriteVdc( fCGM, centerY );
				if( justWriteOut != 0 )
				{
					radiusX = -radiusX;
				}

				xr = radiusX;
				yr = 0f;
				dummyZ = 0f;
				updateContext.TransformXYZ( ref xr, ref yr, ref dummyZ );
				oldLength += WriteVdc( fCGM, xr );
				oldLength += WriteVdc( fCGM, yr );
				xr = 0f;
				yr = radiusY;
				dummyZ = 0f;
				updateContext.TransformXYZ( ref xr, ref yr, ref dummyZ );
				oldLength += WriteVdc( fCGM, xr );
				oldLength += WriteVdc( fCGM, yr );
				oldLength += WriteVdc( fCGM, vertex1X );
				oldLength += WriteVdc( fCGM, vertex1Y );
				oldLength += WriteVdc( fCGM, vertex2X );
				oldLength += WriteVdc( fCGM, vertex2Y );
				if( bArcIsClosing )
				{
					oldLength += WriteUInt16( fCGM, (UInt16)( ( closeType & ImGearVectArcCloseType.SECTOR ) != 0 ? 0 : 1 ) );
				}
			}
			PadToEven( fCGM, oldLength );
			updateContext.ReloadMatrix( ref updateTrans );
		}

		void WriteEllipse( VDB fCGM, IntPtr ptrToEllipse, ref TransformContext updateContext )
		{
			// The first pass only declares the line type. Otherwise the ellipse is filled from
			// itself and the transformed lengths of its two axes are compared. If NC treats them
			// as equal, a centre-and-radius element of three VDC values is written. If not, the
			// element holds the centre plus the transformed ends of both axes, six VDC values.
			if( this.m_isNesting == 1 )
			{
				DeclareLineType( fCGM, ptrToEllipse, ref updateContext.m_stContextStack );
				return;
			}
			TransformContext updateTrans = new TransformContext();
			updateContext.SaveMatrix( ref updateTrans );
			float longAxisLen = 0f;
			float shortAxisLen = 0f;
			int arcSz;
			int written = 0;
			JPD.TF( ptrToEllipse, ref longAxisLen );
			JPD.VF( ptrToEllipse, ref shortAxisLen );
			float x, y, z;
			float centerCoordX = 0f;
			float centerCoordY = 0f;
			float centerCoordZ = 0f;
			float a = longAxisLen < 0f ? -longAxisLen : longAxisLen;
			float longAxisLenY = a;
			float tempLongAxisLen;
			float absLongAxisLen = a;
			tempLongAxisLen = shortAxisLen;
			updateContext.TransformXYZ( ref centerCoordX, ref centerCoordY, ref centerCoordZ );
			x = longAxisLenY;
			y = 0f;
			z = 0f;
			updateContext.TransformXYZ( ref x, ref y, ref z );
			longAxisLenY = (float)Math.Sqrt( ( x - centerCoordX ) * ( x - centerCoordX ) + ( y - centerCoordY ) * ( y - centerCoordY ) );
			x = 0f;
			y = tempLongAxisLen;
			z = 0f;
			updateContext.TransformXYZ( ref x, ref y, ref z );
			tempLongAxisLen = (float)Math.Sqrt( ( y - centerCoordY ) * ( y - centerCoordY ) + ( x - centerCoordX ) * ( x - centerCoordX ) );
			SetFillAttributes( fCGM, ptrToEllipse, ptrToEllipse, ref updateContext.m_stContextStack );
			bool bCircle = NC( longAxisLenY, tempLongAxisLen );
			if( bCircle )
			{
				arcSz = 2 * KC() + KC();
				WriteHeader( fCGM, 16768, 31 );
			}
			else
			{
				arcSz = 2 * KC() + 2 * KC() + 2 * KC();
				WriteHeader( fCGM, 16928, 31 );
			}

			WriteUInt16( fCGM, (UInt16)arcSz );
			written += WriteVdc( fCGM, centerCoordX );
			written += WriteVdc( fCGM, centerCoordY );
			if( bCircle )
			{
				written += WriteVdc( fCGM, longAxisLenY );
			}
			else
			{
				x = absLongAxisLen;
				y = 0f;
				z = 0f;
				updateContext.TransformXYZ( ref x, ref y, ref z );
				written += WriteVdc( fCGM, x );
				written += WriteVdc( fCGM, y );

				x = 0f;
				y = shortAxisLen;
				z = 0f;
				updateContext.TransformXYZ( ref x, ref y, ref z );
				written += WriteVdc( fCGM, x );
				written += WriteVdc( fCGM, y );
			}
			PadToEven( fCGM, written );
			updateContext.ReloadMatrix( ref updateTrans );
		}

		void WriteCurve( VDB fCGM, IntPtr ptrToCurve, ref TransformContext updateContext )
		{
			IntPtr leList = IntPtr.Zero;
			IntPtr list = IntPtr.Zero;
			int order = 0;
			// The first pass only declares the line type. Otherwise line attributes are set and
			// the vertex list, knot context and order go to WriteNurbsCurve.
			if( this.m_isNesting == 1 )
			{
				DeclareLineType( fCGM, ptrToCurve, ref updateContext.m_stContextStack );
				return;
			}
			SetLineAttributes( fCGM, ptrToCurve, ref updateContext.m_stContextStack );
			TransformContext updateTrans = new TransformContext();
			updateContext.SaveMatrix( ref updateTrans );
			JPD.GI( ptrToCurve, ref leList );
			JPD.HI( ptrToCurve, ref list );
			JPD.KI( ptrToCurve, ref order );
			WriteNurbsCurve( fCGM, leList, list, order, ref updateContext );
			updateContext.ReloadMatrix( ref updateTrans );
		}

		void WriteCurveBezier( VDB fCGM, IntPtr ptrToCurveBezier, ref TransformContext updateContext )
		{
			int bufBytes = 0;
			int numElems = 0;

			ImGearVectorPoint3D point;
			point = new ImGearVectorPoint3D();
			point.m_z = 0;

			// The first pass only declares the line type. Nothing is written unless JPD.EI gives 3
			// and the point count is 4, or 4 plus a multiple of 3. Four points write the value 1;
			// 7, 10 and so on write 2; 5 or 6 points are dropped. The value goes out with Q bits,
			// then each point through WritePoint.
			if( this.m_isNesting == 1 )
			{
				DeclareLineType( fCGM, ptrToCurveBezier, ref updateContext.m_stContextStack );
				return;
			}
			JPD.EI( ptrToCurveBezier, ref bufBytes );
			if( bufBytes != 3 )
			{
				return;
			}
			JPD.VH( ptrToCurveBezier, ref numElems );
			int degree;
			if( numElems == 4 )
			{
				degree = 1;
			}
			else if( numElems > 4 && ( numElems - 4 ) % 3 == 0 )
			{
				degree = 2;
			}
			else
			{
				return;
			}
			int oldLength = 0;
			TransformContext updateTrans = new TransformContext();
			updateContext.SaveMatrix( ref updateTrans );
			SetLineAttributes( fCGM, ptrToCurveBezier, ref updateContext.m_stContextStack );
			WriteHeader( fCGM, 17216, 31 );
			int oldPos = (int)fCGM.GB;
			fCGM.OB( 2, RDB.CUR );
			oldLength = WriteInt( fCGM, Q, degree );
			for( int i = 0; i < numElems; ++i )
			{
				JPD.YH( ptrToCurveBezier, i, ref point );
				WritePoint( fCGM, point, ref oldPos, ref oldLength, ref updateContext );
			}
			CheckPartition( fCGM, 0, ref oldPos, ref oldLength );
			updateContext.ReloadMatrix( ref updateTrans );
		}

		void WriteSurface( VDB fCGM, IntPtr ptrToSurface, ref TransformContext updateContext )
		{
			ImGearVectorPoint3DEx point;
			point = new ImGearVectorPoint3DEx();
			// The first pass only declares the line type. Otherwise the surface's grid is drawn as
			// one polyline per row and then one per column, each a long-form element with its own
			// partitions; 3 rows and 4 columns give 7 polylines.
			if( this.m_isNesting == 1 )
			{
				DeclareLineType( fCGM, ptrToSurface, ref updateContext.m_stContextStack );
				return;
			}
			int numRows = 0;
			int numColumns = 0;
			SetLineAttributes( fCGM, ptrToSurface, ref updateContext.m_stContextStack );
			int offsetVertexPrec = KC() * 2;
			int oldLength = 0;
			JPD.FJ( ptrToSurface, ref numRows );
			JPD.GJ( ptrToSurface, ref numColumns );
			int oldPos;
			for( int i = 0; i < numRows; ++i )
			{
				WriteHeader( fCGM, 16416, 31 );
				oldLength = 0;
				oldPos = (int)fCGM.GB;
				fCGM.OB( 2, RDB.CUR );
				for( int j = 0; j < numColumns; ++j )
				{
					JPD.HJ( ptrToSurface, i, j, ref point );
					CheckPartition( fCGM, offsetVertexPrec, ref oldPos, ref oldLength );
					float x = point.m_x;
					float y = point.m_y;
					float z = point.m_z;
					updateContext.TransformXYZ( ref x, ref y, ref z );
					oldLength = oldLength + WriteVdc( fCGM, x );
					oldLength = oldLength + WriteVdc( fCGM, y );
				}
				CheckPartition( fCGM, 0, ref oldPos, ref oldLength );
			}
			for( int i = 0; i < numColumns; ++i )
			{
				WriteHeader( fCGM, 16416, 31 );
				oldLength = 0;
				oldPos = (int)fCGM.GB;
				fCGM.OB( 2, RDB.CUR );
				for( int j = 0; j < numRows; ++j )
				{
					CheckPartition( fCGM, offsetVertexPrec, ref oldPos, ref oldLength );
					JPD.HJ( ptrToSurface, j, i, ref point );
					float x = point.m_x;
					float y = point.m_y;
					float z = point.m_z;
					updateContext.TransformXYZ( ref x, ref y, ref z );
					oldLength = oldLength + WriteVdc( fCGM, x );
					oldLength = oldLength + WriteVdc( fCGM, y );
				}
				CheckPartition( fCGM, 0, ref oldPos, ref oldLength );
			}
		}

		void WriteViewport( VDB fCGM, IntPtr ptrToViewport, ref TransformContext updateContext )
		{
			int clipSize = 4 * KC();
			TransformContext updateTrans = new TransformContext();
			IntPtr child;
			ImGearVectEntities childType;
			// In the geometry pass, a clip rectangle is written from the transformed view corners.
			// The view mapping is composed onto the matrix in this order: translate to the view
			// centre, scale by view size over world size, rotate by the camera, translate by the
			// negated world centre. A world extent that NC treats as empty in x or y gives scale
			// 1. The first pass only traverses the child.
			if( this.m_isNesting != 1 )
			{
				updateContext.SaveMatrix( ref updateTrans );
				float scaleX, scaleY, centerX, centerY, x1, y1, z1, x2, y2, z2;
				ImGearVectorPoint3D viewMin = new ImGearVectorPoint3D();
				ImGearVectorPoint3D viewMax = new ImGearVectorPoint3D();
				ImGearVectorPoint3D worldMin = new ImGearVectorPoint3D();
				ImGearVectorPoint3D worldMax = new ImGearVectorPoint3D();
				JPD.JQ( ptrToViewport, ref viewMin );
				JPD.LQ( ptrToViewport, ref viewMax );
				JPD.NQ( ptrToViewport, ref worldMin );
				JPD.PQ( ptrToViewport, ref worldMax );
				if( NC( worldMin.m_x, worldMax.m_x ) || NC( worldMin.m_y, worldMax.m_y ) )
				{
					scaleX = scaleY = 1f;
				}
				else
				{
					// Example: view x from 0 to 100 and world x from 0 to 50 give scaleX 2, a view
					// centre of 50 and a world centre of 25.
					scaleX = ( viewMax.m_x - viewMin.m_x ) / ( worldMax.m_x - worldMin.m_x );
					scaleY = ( viewMax.m_y - viewMin.m_y ) / ( worldMax.m_y - worldMin.m_y );
				}
				centerX = ( viewMax.m_x + viewMin.m_x ) / 2f;
				centerY = ( viewMax.m_y + viewMin.m_y ) / 2f;
				x1 = viewMin.m_x;
				y1 = viewMin.m_y;
				z1 = viewMin.m_z;
				x2 = viewMax.m_x;
				y2 = viewMax.m_y;
				z2 = viewMax.m_z;
				updateContext.TransformXYZ( ref x1, ref y1, ref z1 );
				updateContext.TransformXYZ( ref x2, ref y2, ref z2 );
				updateContext.ApplyTranslation( centerX, centerY, 0f );
				updateContext.ApplyScaling( scaleX, scaleY, 1f );
				IntPtr camera = IntPtr.Zero;
				float[] rotation = new float[ 9 ];
				JPD.TK( ptrToViewport, ref camera );
				JPD.Y( camera, rotation );
				updateContext.ApplyRotation( rotation );
				centerX = ( worldMax.m_x + worldMin.m_x ) / 2f;
				centerY = ( worldMax.m_y + worldMin.m_y ) / 2f;
				updateContext.ApplyTranslation( -centerX, -centerY, 0f );
				WriteHeader( fCGM, 12448, 31 );
				WriteUInt16( fCGM, (UInt16)clipSize );
				WriteVdc( fCGM, x1 );
				WriteVdc( fCGM, y1 );
				WriteVdc( fCGM, x2 );
				WriteVdc( fCGM, y2 );
			}
			child = IntPtr.Zero;
			childType = ImGearVectEntities.UNKNOWN;
			JPD.UK( ptrToViewport, ref child );
			if( child != IntPtr.Zero )
			{
				JPD.AE( child, ref childType );
				// For a block child, each entity is written unless its dictionary record appears
				// in the viewport's hidden list; entities with no record are always written.
				if( childType == ImGearVectEntities.BLOCK )
				{
					IntPtr list = IntPtr.Zero;
					IntPtr hiddenList = IntPtr.Zero;
					int count = 0;
					int hiddenCount = 0;
					JPD.GF( child, ref list );
					JPD.BF( list, ref count );
					JPD.WK( ptrToViewport, ref hiddenList );
					JPD.DD( hiddenList, ref hiddenCount );
					for( int i = 0; i < count; ++i )
					{
						IntPtr entity = IntPtr.Zero;
						JPD.EF( list, i, ref entity );
						if( ptrToViewport != IntPtr.Zero )
						{
							IntPtr dictRec = IntPtr.Zero;
							JPD.DE( entity, ref dictRec );
							if( dictRec != IntPtr.Zero )
							{
								int h = 0;
								for( ; h < hiddenCount; ++h )
								{
									IntPtr hiddenRec = IntPtr.Zero;
									JPD.AD( hiddenList, h, ref hiddenRec );
									if( dictRec == hiddenRec )
									{
										break;
									}
								}
								if( h >= hiddenCount )
								{
									WriteEntity( fCGM, entity, ref updateContext );
								}
							}
							else
							{
								WriteEntity( fCGM, entity, ref updateContext );
							}
						}
					}
				}
				else
				{
					WriteEntity( fCGM, child, ref updateContext );
				}
			}
			if( this.m_isNesting != 1 )
			{
				updateContext.ReloadMatrix( ref updateTrans );
			}
		}

		void WriteFigure( VDB fCGM, IntPtr ptrToFigure, ref TransformContext updateContext )
		{
			IntPtr child = IntPtr.Zero;
			int x = 0;
			// NB holds the figure while its paths are written, so arcs, connectors and extended
			// polylines inside it can take its fill attributes. For each path i, JPD.WJ is called
			// with i and the list from JPD.UJ is written. In the geometry pass the paths are
			// bracketed by elements 256 and 288, with 12608 between consecutive paths. Both passes
			// end by calling WJ with 0 and clearing NB.
			JPD.VJ( ptrToFigure, ref x );
			NB = ptrToFigure;
			if( this.m_isNesting == 1 )
			{
				for( int i = 0; i < x; ++i )
				{
					JPD.WJ( ptrToFigure, i );
					JPD.UJ( ptrToFigure, ref child );
					WriteEntityList( fCGM, child, ref updateContext );
				}
				JPD.WJ( ptrToFigure, 0 );
				NB = IntPtr.Zero;
				return;
			}
			SetFillAttributes( fCGM, ptrToFigure, ptrToFigure, ref updateContext.m_stContextStack );
			WriteHeader( fCGM, 256, 0 );

			for( int i = 0; i < x; ++i )
			{
				JPD.WJ( ptrToFigure, i );
				if( i > 0 )
				{
					WriteHeader( fCGM, 12608, 0 );
				}
				JPD.UJ( ptrToFigure, ref child );
				WriteEntityList( fCGM, child, ref updateContext );
			}
			JPD.WJ( ptrToFigure, 0 );
			NB = IntPtr.Zero;
			WriteHeader( fCGM, 288, 0 );
		}

		void WriteConnector( VDB fCGM, IntPtr ptrToConnector, ref TransformContext updateContext )
		{
			// Outside a figure (NB zero) nothing is written. In the geometry pass, the figure's
			// fill attributes are refreshed and a zero-length 17056 element is written.
			if( NB == IntPtr.Zero )
			{
				return;
			}
			if( this.m_isNesting == 1 )
			{
				DeclareLineType( fCGM, ptrToConnector, ref updateContext.m_stContextStack );
				return;
			}
			IntPtr child = NB;
			SetFillAttributes( fCGM, child, child, ref updateContext.m_stContextStack );
			WriteHeader( fCGM, 17056, 0 );
		}

		void WritePolylineEx( VDB fCGM, IntPtr ptrToPolylineEx, ref TransformContext updateContext )
		{
			// Writes every path of the entity as one long-form element of points, each followed by
			// a 16-bit flag. Inner points take 0 or 1, and a path's last point takes 2 or 3, the
			// lower value when JPD.DQ reports a non-zero size. Fill comes from the enclosing
			// figure when there is one.
			if( this.m_isNesting == 1 )
			{
				DeclareLineType( fCGM, ptrToPolylineEx, ref updateContext.m_stContextStack );
				return;
			}
			SetFillAttributes( fCGM, ptrToPolylineEx, NB == IntPtr.Zero ? ptrToPolylineEx : NB, ref updateContext.m_stContextStack );
			WriteHeader( fCGM, 16640, 31 );
			// Here oldLength holds the length word's offset and oldpos the byte count, and they
			// are passed to CheckPartition in that order.
			int oldLength = (int)fCGM.GB;
			fCGM.OB( 2, RDB.CUR );
			int offsetVertexPrec = KC() * 2;
			ImGearVectorVertex pData;
			pData = new ImGearVectorVertex();
			int points = 0;
			int numPaths = 0;
			int oldpos = 0;
			UInt16 temp;
			IntPtr path = IntPtr.Zero;
			int size = 0;
			JPD.RF( ptrToPolylineEx, ref numPaths );
			for( int i = 0; i < numPaths; ++i )
			{
				JPD.SF( ptrToPolylineEx, i );
				JPD.QF( ptrToPolylineEx, ref path );
				JPD.LC( path, ref points );
				for( int j = 0; j < points; ++j )
				{
					// Two VDC values plus the 2-byte flag must fit in the partition.
					CheckPartition( fCGM, offsetVertexPrec + 2, ref oldLength, ref oldpos );
					JPD.AQ( path, j, ref pData );
					float x = pData.m_point.m_x;
					float y = pData.m_point.m_y;
					float z = pData.m_point.m_z;
					updateContext.TransformXYZ( ref x, ref y, ref z );
					oldpos = oldpos + WriteVdc( fCGM, x );
					oldpos = oldpos + WriteVdc( fCGM, y );
					JPD.DQ( path, j, ref size );
					if( j < points - 1 )
					{
						temp = (UInt16)( size != 0 ? 0 : 1 );
					}
					else
					{
						temp = (UInt16)( size != 0 ? 2 : 3 );
					}
					oldpos = oldpos + WriteUInt16( fCGM, temp );
				}
			}
			CheckPartition( fCGM, 0, ref oldLength, ref oldpos );
		}

		void WriteSurfaceEx( VDB fCGM, IntPtr ptrToSurfaceEx, ref TransformContext updateContext )
		{
			ImGearVectorPoint3D point;
			point = new ImGearVectorPoint3D();
			// Same row-then-column polyline drawing as WriteSurface, but the grid is read through
			// JPD.PH, JPD.QH and JPD.FR.
			if( this.m_isNesting == 1 )
			{
				DeclareLineType( fCGM, ptrToSurfaceEx, ref updateContext.m_stContextStack );
				return;
			}
			int numRows = 0;
			int numColumns = 0;
			SetLineAttributes( fCGM, ptrToSurfaceEx, ref updateContext.m_stContextStack );
			int offsetVertexPrec = KC() * 2;
			int oldLength = 0;
			JPD.PH( ptrToSurfaceEx, ref numRows );
			JPD.QH( ptrToSurfaceEx, ref numColumns );
			int oldPos;
			float x, y, z;
			for( int i = 0; i < numRows; ++i )
			{
				WriteHeader( fCGM, 16416, 31 );
				oldLength = 0;
				oldPos = (int)fCGM.GB;
				fCGM.OB( 2, RDB.CUR );
				for( int j = 0; j < numColumns; ++j )
				{
					CheckPartition( fCGM, offsetVertexPrec, ref oldPos, ref oldLength );
					JPD.FR( ptrToSurfaceEx, i, j, ref point );
					x = point.m_x;
					y = point.m_y;
					z = point.m_z;
					updateContext.TransformXYZ( ref x, ref y, ref z );
					oldLength = oldLength + WriteVdc( fCGM, x );
					oldLength = oldLength + WriteVdc( fCGM, y );
				}
				CheckPartition( fCGM, 0, ref oldPos, ref oldLength );
			}
			for( int i = 0; i < numColumns; ++i )
			{
				WriteHeader( fCGM, 16416, 31 );
				oldLength = 0;
				oldPos = (int)fCGM.GB;
				fCGM.OB( 2, RDB.CUR );
				for( int j = 0; j < numRows; ++j )
				{
					CheckPartition( fCGM, offsetVertexPrec, ref oldPos, ref oldLength );
					JPD.FR( ptrToSurfaceEx, j, i, ref point );
					x = point.m_x;
					y = point.m_y;
					z = point.m_z;
					updateContext.TransformXYZ( ref x, ref y, ref z );
					oldLength = oldLength + WriteVdc( fCGM, x );
					oldLength = oldLength + WriteVdc( fCGM, y );
				}
				CheckPartition( fCGM, 0, ref oldPos, ref oldLength );
			}
		}

		void WriteShell( VDB fCGM, IntPtr ptrToShell, ref TransformContext updateContext )
		{
			// Walks a face list read through JPD.EL: a count, whose absolute value is used,
			// followed by that many vertex indices. With the fill flag, each face becomes one
			// filled element. Otherwise each edge, including the one closing the face, is a
			// separate two-point element, written only when JPD.HL gives a non-zero value for its
			// running edge number outerIx. Example: 3, 0, 1, 2 gives edges 0-1, 1-2 and 2-0.
			if( this.m_isNesting == 1 )
			{
				DeclareLineType( fCGM, ptrToShell, ref updateContext.m_stContextStack );
				return;
			}
			UInt16 temp;
			int flags = 0;
			JPD.ME( ptrToShell, ref flags );
			if( ( flags & CONTEXT_FILL ) == 0 )
			{
				SetLineAttributes( fCGM, ptrToShell, ref updateContext.m_stContextStack );
				temp = 16416;
			}
			else
			{
				SetFillAttributes( fCGM, ptrToShell, ptrToShell, ref updateContext.m_stContextStack );
				temp = 16608;
			}
			int offsetVertexPrec = KC() * 2;
			int oldLength = 0;
			int oldPos;
			int i, j;
			ImGearVectorPoint3D point;
			point = new ImGearVectorPoint3D();
			int numArray = 0;
			JPD.BL( ptrToShell, ref numArray );
			int outerIx = 0;
			int adjacency = 0;
			int vertexIndex = 0;
			i = 0;
			while( i < numArray )
			{
				int relevantSegments = 0;
				JPD.EL( ptrToShell, i, ref relevantSegments );
				if( relevantSegments < 0 )
				{
					relevantSegments = -relevantSegments;
				}
				++i;
				if( temp == 16608 )
				{
					WriteHeader( fCGM, temp, 31 );
					oldLength = 0;
					oldPos = (int)fCGM.GB;
					fCGM.OB( 2, RDB.CUR );
					for( j = 0; j < relevantSegments; ++j )
					{
						JPD.EL( ptrToShell, i + j, ref vertexIndex );
						JPD.CL( ptrToShell, vertexIndex, ref point );
						updateContext.TransformXYZ( ref point.m_x, ref point.m_y, ref point.m_z );
						CheckPartition( fCGM, offsetVertexPrec, ref oldPos, ref oldLength );
						oldLength = oldLength + WriteVdc( fCGM, point.m_x );
						oldLength = oldLength + WriteVdc( fCGM, point.m_y );
					}
					// Skips this face's indices so i lands on the next count.
					i = i + relevantSegments;
					CheckPartition( fCGM, 0, ref oldPos, ref oldLength );
				}
				else
				{
					int firstIndex = 0;
					JPD.EL( ptrToShell, i, ref firstIndex );
					int prevIndex = firstIndex;
					for( j = 1; j <= relevantSegments; ++j )
					{
						int nextIndex = 0;
						if( j < relevantSegments )
						{
							JPD.EL( ptrToShell, i + j, ref nextIndex );
						}
						else
						{
							nextIndex = firstIndex;
						}
						JPD.HL( ptrToShell, outerIx, ref adjacency );
						if( adjacency != 0 )
						{
							WriteHeader( fCGM, 16416, offsetVertexPrec * 2 );
							JPD.CL( ptrToShell, prevIndex, ref point );
							updateContext.TransformXYZ( ref point.m_x, ref point.m_y, ref point.m_z );
							oldLength = oldLength + WriteVdc( fCGM, point.m_x );
							oldLength = oldLength + WriteVdc( fCGM, point.m_y );
							JPD.CL( ptrToShell, nextIndex, ref point );
							updateContext.TransformXYZ( ref point.m_x, ref point.m_y, ref point.m_z );
							oldLength = oldLength + WriteVdc( fCGM, point.m_x );
							oldLength = oldLength + WriteVdc( fCGM, point.m_y );
							PadToEven( fCGM, oldLength );
						}
						prevIndex = nextIndex;
						++outerIx;
					}
					i = i + relevantSegments;
				}
			}
		}

		void WriteSolid( VDB fCGM, IntPtr ptrToSolid, ref TransformContext updateContext )
		{
			// The first pass only declares the line type. Otherwise exactly four points from
			// JPD.NF are written as one element, filled or drawn as a line depending on the fill
			// flag.
			if( this.m_isNesting == 1 )
			{
				DeclareLineType( fCGM, ptrToSolid, ref updateContext.m_stContextStack );
				return;
			}
			int oldLength;
			int flags = 0;
			JPD.ME( ptrToSolid, ref flags );
			UInt16 temp;
			if( ( flags & CONTEXT_FILL ) == 0 )
			{
				SetLineAttributes( fCGM, ptrToSolid, ref updateContext.m_stContextStack );
				temp = 16416;
			}
			else
			{
				SetFillAttributes( fCGM, ptrToSolid, ptrToSolid, ref updateContext.m_stContextStack );
				temp = 16608;
			}
			ImGearVectorPoint3D point;
			point = new ImGearVectorPoint3D();
			int offsetVertexPrec = KC() * 2;
			WriteHeader( fCGM, temp, 31 );
			oldLength = 0;
			int oldPos = (int)fCGM.GB;
			fCGM.OB( 2, RDB.CUR );
			for( int i = 0; i < 4; ++i )
			{
				JPD.NF( ptrToSolid, i, ref point );
				updateContext.TransformXYZ( ref point.m_x, ref point.m_y, ref point.m_z );
				CheckPartition( fCGM, offsetVertexPrec, ref oldPos, ref oldLength );
				oldLength = oldLength + WriteVdc( fCGM, point.m_x );
				oldLength = oldLength + WriteVdc( fCGM, point.m_y );
			}
			CheckPartition( fCGM, 0, ref oldPos, ref oldLength );
		}
	}
}
