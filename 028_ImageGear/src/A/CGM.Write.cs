/*
 * Serializes a vector drawing into binary Computer Graphics Metafile form. ZG writes the metafile
 * and picture descriptors, then walks the entity tree twice through WriteEntity. In the first pass
 * (patternPass 1) the geometry writers only call CheckDashPattern, so the dash patterns in use are
 * defined as line types before BEGIN_PICTURE_BODY; the second pass writes attributes and
 * primitives. Most attribute writers compare against cached values in F and emit an element only
 * on change. Transform carries the accumulated matrix, saved and restored per entity, plus a stack
 * of ancestor entities that colour and pattern lookups walk.
 */
using ImageGear.Vector;
using ImageGear.Formats.Vector.Internal;

using System;

namespace A {
	/// <summary>
	/// Precisions, cached attributes and the dash-pattern table live in fields inherited from VRD
	/// and are read by every writer below. ZG depends on the values IC sets, because every element
	/// length it computes is derived from them.
	/// </summary>
	class CGMWriter : VRD {
		internal const string EC = "_CGM_Description";
		internal const string FC = "_CGM_MFName";
		internal const string GC = "_CGM_PictureName";
		internal const int HC = 2;

		// attribute flags reported for a primitive
		private const int AttrLineColor = 1;
		private const int AttrFillColor = 2;
		private const int AttrLinePattern = 4;
		private const int AttrLineWidth = 8;
		private const int AttrFillPattern = 16;

		// color binding flags
		private const int ColorEmpty = -1;
		private const int ColorUnbound = -2;
		private const int ColorContext = -3;

		/// <summary>
		/// Pattern indices double as 16-bit dash masks, since CheckDashPattern passes the index to
		/// WriteDashPattern as the bit pattern. 0xffff has every bit on, so it stands for an
		/// unbroken line and maps to line type 1 instead of getting a definition.
		/// </summary>
		private const int SolidPatternIndex = 0xffff;
		/// <summary>
		/// Element codes with a zero parameter length. WriteCommand adds the length, and 31 selects
		/// the long form, whose length follows in its own word, as WritePolyline does.
		/// </summary>
		private const ushort PolylineCommand = 16416;
		private const ushort PolygonCommand = 16608;

		private int patternPass;		// 1 while collecting dash patterns, 0 while writing entities

		public CGMWriter( IntPtr srcImage,int which ) : base(srcImage,which) {
		}

		/// <summary>
		/// Calls the base initializer, then sets the precisions and the starting attribute state.
		/// ZG reads N, O, P, Q, S, T and M to size and emit the precision elements, WriteVdc reads
		/// R to choose integer or real VDCs, and ColorSize and WriteColorValue read FB to choose
		/// direct or indexed colour. With these defaults VDCs are 32-bit reals (R 1, T 0) and
		/// colours are three 8-bit components.
		/// </summary>
		public override void IC() {
			base.IC();
			this.CB = 4;
			this.R = 1;
			this.DB = 1;
			this.EB = 0x3f;
			this.FB = 1;
			this.U = 0;
			this.W = 0;
			this.V = 0;
			this.X = 0;
			this.G.C.A = 1;
			this.G.C.B = 1;
			this.G.C.H = 1;
			this.G.C.F = 0xffff;
			this.G.C.E = 4;
			this.G.C.G = -1;
			this.G.B.A = 1;
			this.G.B.C = -1;
			this.G.B.B = -1;
			this.G.D.B = 1;
			this.G.D.A = 0;
			this.G.D.E = 0;
			this.G.D.N = -1;
			this.F.D.H = 1;
			this.F.D.F = 1;
			this.G.E.A = 1;
			this.G.E.B = 3;
			this.M = 0;
			this.N = 16;
			this.O = 8;
			this.P = 16;
			this.Q = 16;
			this.T = 0;
			this.S = 16;
			this.I = 7;
			// F is assigned from G after G is set, so the caches the writers compare against begin
			// from the values set on G above.
			this.F = this.G;
		}

		/// <summary>
		/// Writes one complete metafile holding one picture, and the order of elements matters.
		/// Descriptor elements come first, then the font list, whose order fixes the font indices
		/// WriteTextFont emits. Next come the precision elements that later lengths are computed
		/// from, the background colour and the picture descriptor, and finally the two entity
		/// passes.
		/// </summary>
		public void ZG(VDB output, int page, WQD options) {
			int			size = 0;
			Transform	transform = new Transform();

			// Command 31 selects the long form. WriteString then supplies the length word, the
			// count byte and the characters, and WritePad keeps the element even-sized.
			WriteCommand(output,32,31);						// BEGIN_METAFILE
			size = WriteString(output,KSD.B(38931));
			WritePad(output,size);

			WriteCommand(output,4128,2);					// metafile version
			WriteWord(output,(ushort)this.CB);

			WriteCommand(output,4160,31);					// metafile description
			size = WriteString(output,KSD.B(38954));
			WritePad(output,size);

			WriteCommand(output,4192,2);					// VDC type
			WriteWord(output,(ushort)this.R);

			WriteFontList(output);

			// The parameter length is N >> 3 bytes, so with N at 16 the header carries length 2
			// and a single 16-bit word follows.
			WriteCommand(output,4224,this.N >> 3);			// integer precision
			size = WriteInteger(output,this.N,this.N);
			WritePad(output,size);

			// With N at 16 this is six bytes: the 16-bit form word plus the exponent and fraction
			// widths at N bits each, exactly what WriteRealPrecision emits.
			WriteCommand(output,4256,2 * (this.N >> 3) + 2);	// real precision
			WriteRealPrecision(output,this.M);

			WriteCommand(output,12320,this.N >> 3);			// VDC integer precision
			size = WriteInteger(output,this.N,this.S);
			WritePad(output,size);

			WriteCommand(output,12352,2 * (this.N >> 3) + 2);	// VDC real precision
			WriteRealPrecision(output,this.T);

			WriteCommand(output,4288,this.N >> 3);			// index precision
			size = WriteInteger(output,this.N,this.Q);
			WritePad(output,size);

			WriteCommand(output,4704,2);
			size = WriteWord(output,(ushort)this.DB);

			WriteCommand(output,4320,this.N >> 3);			// colour precision
			size = WriteInteger(output,this.N,this.O);
			WritePad(output,size);

			WriteCommand(output,8256,2);					// colour selection mode
			WriteWord(output,(ushort)this.FB);

			WriteCommand(output,4352,this.N >> 3);			// colour index precision
			size = WriteInteger(output,this.N,this.P);
			WritePad(output,size);

			WriteCommand(output,4384,this.P >> 3);			// maximum colour index
			size = WriteInteger(output,this.P,this.P);
			WritePad(output,size);

			// Three components at O bits each. With O at 8 that is three bytes, so WritePad adds
			// one zero byte to reach an even four.
			WriteCommand(output,8416,3 * (this.O >> 3));	// background colour
			size = WriteInteger(output,this.O,this.B.m_r);
			size += WriteInteger(output,this.O,this.B.m_g);
			size += WriteInteger(output,this.O,this.B.m_b);
			WritePad(output,size);

			WriteCommand(output,96,31);						// BEGIN_PICTURE
			size = WriteString(output,KSD.B(38987));
			WritePad(output,size);

			WriteCommand(output,8288,2);
			size = WriteWord(output,(ushort)this.U);
			WritePad(output,size);

			WriteCommand(output,8320,2);
			size = WriteWord(output,(ushort)this.W);
			WritePad(output,size);

			WriteCommand(output,8352,2);
			size = WriteWord(output,(ushort)this.V);
			WritePad(output,size);

			WriteCommand(output,21440,2);					// edge visibility
			WriteWord(output,0);

			WriteCommand(output,8704,2);
			size = WriteWord(output,(ushort)this.X);
			WritePad(output,size);

			IntPtr	container = IntPtr.Zero;		// Entity container
			IntPtr	entities = IntPtr.Zero;			// Entities
			// Fetches the drawing's entity container. If none comes back, no extent or body is
			// written and the picture closes empty.
			LPD.FN(this.A,ref container);

			if (container != IntPtr.Zero) {
				// Get matrix and bounding box
				float[]				matrix = new float[16];
				ImGearVectorMinMax	bounds = new ImGearVectorMinMax();
				// Four VDC values follow (xmin, ymin, xmax, ymax) at KC() bytes each, taken from
				// the container's bounds before any transform is applied.
				WriteCommand(output,8384,this.KC() * 4);		// VDC extent
				LPD.XL(container,ref bounds);
				LPD.DM(container,matrix);

				// Center the drawing
				transform.Translate((bounds.m_xmax + bounds.m_xmin) / 2,(bounds.m_ymax + bounds.m_ymin) / 2,(bounds.m_zmax + bounds.m_zmin) / 2);
				// The translation by the centre of the bounds is combined first and the container
				// matrix after it, both through CGMReader.SC. The result is the starting transform
				// for every entity; for x bounds 0 to 200 the translation in x is 100.
				transform.Multiply(matrix);

				// Write metafile bounding box
				size = WriteVdc(output,bounds.m_xmin);
				size += WriteVdc(output,bounds.m_ymin);
				size += WriteVdc(output,bounds.m_xmax);
				size += WriteVdc(output,bounds.m_ymax);
				WritePad(output,size);

				// Collect dash patterns, then write entities
				this.patternPass = 1;
				// With patternPass 1 the walk writes only line and edge type definitions. These
				// must precede BEGIN_PICTURE_BODY because they belong to the picture descriptor.
				LPD.VL(container,ref entities);
				this.WriteEntity(output,entities,ref transform);
				WriteCommand(output,128,0);			// BEGIN_PICTURE_BODY

				// The second pass starts with the root entities on the attribute stack, so colour
				// and pattern lookups can reach them. The first pass ran with the stack empty.
				transform.Attributes.Push(entities);
				this.patternPass = 0;
				this.WriteEntity(output,entities,ref transform);
				transform.Attributes.Pop();
			}

			WriteCommand(output,160,0);				// END_PICTURE
			WriteCommand(output,64,0);				// END_METAFILE
		}

		/// <summary>
		/// Applies a 4x4 matrix to a point in place. The matrix uses the layout Transform.Apply
		/// reads, with the translation in elements 12 to 14. The inputs are copied first so each
		/// output reads unmodified values, and elements 3, 7, 11 and 15 are never read.
		/// </summary>
		private void TransformPoint(float[] matrix,ref float x,ref float y,ref float z) {
			float		x0 = x;
			float		y0 = y;
			float		z0 = z;
			x = matrix[0] * x0 + matrix[4] * y0 + matrix[8] * z0 + matrix[12];
			y = matrix[1] * x0 + matrix[5] * y0 + matrix[9] * z0 + matrix[13];
			z = matrix[2] * x0 + matrix[6] * y0 + matrix[10] * z0 + matrix[14];
		}

		/// <summary>
		/// Writes one NURBS curve element: degree, pole count, transformed poles, knots, the
		/// parameter range and, for rational curves, one weight per pole. The length word is
		/// reserved at start and back-patched whenever the next value would push the partition to
		/// 0x7fff bytes. Bit 15 is set to mark that another partition follows; only the final
		/// partition is closed without that bit.
		/// </summary>
		private void WriteNurbsData(VDB output,IntPtr poles,IntPtr knots,int degree,ref Transform transform) {
			int						size = 0;
			int						partition,o,p;
			int						poleCount = 0;
			bool					rational = false;
			ImGearVectVertexData	dataType = ImGearVectVertexData.NONE;
			float					weight = 0;

			ImGearVectorVertex	vertex = new ImGearVectorVertex();

			// Determine whether poles are rational or not
			LPD.LC(poles,ref poleCount);
			// The curve counts as rational as soon as any pole carries weight data, and the loop
			// stops at the first one found.
			for(o = 0;!rational && o < poleCount;o++) {
				LPD.NC(poles,o,ref dataType,ref weight);
				if (dataType == ImGearVectVertexData.WEIGHT) {
					rational = true;
					break;
				}
			}

			// Write start of CGM entity
			if (rational) {
				// Rational poles select 17184, otherwise 17152. Both use the long form because the
				// parameter list can run past 30 bytes.
				WriteCommand(output,17184,31);
			} else {
				WriteCommand(output,17152,31);
			}

			int				knotCount = 0;
			float			knot = 0;
			int				pointSize = this.KC() * 2;
			int				realSize = this.RealSize(this.M);
			int				position;
			int				length = 0;
			// start records where the two-byte partition length goes. Seeking two bytes forward
			// leaves room for that length to be filled in later.
			int				start = (int)output.GB;			// save the place to update the size
			output.OB(2,RDB.SEEK_CUR);

			size = WriteInteger(output,this.N,degree);
			size += WriteInteger(output,this.N,poleCount);
			for(p = 0;p < poleCount;p++) {
				position = (int)output.GB;
				length = position - start - 2;
				// length counts the data bytes written since the reserved word. If one more point
				// would reach 0x7fff, the partition is closed before the point is written. For
				// example, with start 100 and position 32850 the length is 32748, so a 20-byte
				// point forces a split.
				if (length + pointSize >= 0x7fff) {					// write partition if overflow
					partition = length = length | 0x8000;
					// The length is rounded up to even with bit 15 already set, since the parity
					// is that of the length alone. 0x8000 | 301 becomes 0x8000 | 302, matching the
					// pad byte WritePad adds when size is odd.
					partition += partition % 2;
					output.OB(start,RDB.SEEK_SET);		// write size
					WriteWord(output,(ushort)partition);

					output.OB(position,RDB.SEEK_SET);	// write data
					WritePad(output,size);
					size = 0;

					start = (int)output.GB;				// save place to update size
					output.OB(2,RDB.SEEK_CUR);			// save space for size
				}

				LPD.AQ(poles,p,ref vertex);
				float			x = vertex.m_point.m_x;
				float			y = vertex.m_point.m_y;
				float			z = vertex.m_point.m_z;
				transform.Apply(ref x,ref y,ref z);
				size += WriteVdc(output,x);
				size += WriteVdc(output,y);
			}

			// Knots follow the same split rule, using realSize as the room needed per value.
			LPD.G(knots,ref knotCount);
			for(p = 0;p < knotCount;p++) {
				position = (int)output.GB;
				length = position - start - 2;
				if (length + realSize >= 0x7fff) {					// write partition if overflow
					partition = length = length | 0x8000;
					partition += partition % 2;
					output.OB(start,RDB.SEEK_SET);		// write size
					WriteWord(output,(ushort)partition);

					output.OB(position,RDB.SEEK_SET);	// write data
					WritePad(output,size);
					size = 0;

					start = (int)output.GB;				// save place to update size
					output.OB(2,RDB.SEEK_CUR);			// save space for size
				}

				LPD.J(knots,p,ref knot);
				size += WriteReal(output,this.M,knot);
			}

			position = (int)output.GB;
			length = position - start - 2;
			// The start and end knots are written as a pair, so room for both is checked once
			// before either goes out.
			if (length + 2 * realSize >= 0x7fff) {			// if 2 more values overflow
				partition = length | 0x8000;
				partition += partition % 2;
				output.OB(start,RDB.SEEK_SET);		// write size
				WriteWord(output,(ushort)partition);

				output.OB(position,RDB.SEEK_SET);	// write data
				WritePad(output,size);
				size = 0;

				start = (int)output.GB;				// save place to update size
				output.OB(2,RDB.SEEK_CUR);			// save space for size
			}

			// Write the start and end knots of the parameter range
			float				startKnot;
			// The range starts at knot degree-1 when that many knots exist, otherwise at 0. With
			// degree 3 and eleven knots it starts at knot 2.
			if (knotCount < degree) {
				startKnot = 0;
			} else {
				LPD.J(knots,degree - 1,ref knot);
				startKnot = knot;
			}
			float				endKnot;
			// The range ends at knot poleCount-1, or at 1 when there are fewer knots than poles.
			// With seven poles and eleven knots it ends at knot 6.
			if (knotCount < poleCount) {
				endKnot = 1;
			} else {
				LPD.J(knots,poleCount - 1,ref knot);
				endKnot = knot;
			}
			size += WriteReal(output,this.M,startKnot);
			size += WriteReal(output,this.M,endKnot);

			// Write weights
			if (rational) {
				// One weight per pole. Poles without weight data get 1, so the list stays aligned
				// with the poles.
				for(o = 0;o < poleCount;o++) {
					position = (int)output.GB;
					length = position - start - 2;
					if (length + realSize >= 0x7fff) {					// write partition if overflow
						partition = length = length | 0x8000;
						partition += partition % 2;
						output.OB(start,RDB.SEEK_SET);		// write size
						WriteWord(output,(ushort)partition);

						output.OB(position,RDB.SEEK_SET);	// write data
						WritePad(output,size);
						size = 0;

						start = (int)output.GB;				// save place to update size
						output.OB(2,RDB.SEEK_CUR);			// save space for size
					}

					LPD.NC(poles,o,ref dataType,ref weight);
					if (dataType == ImGearVectVertexData.WEIGHT) {
						size += WriteReal(output,this.M,weight);
					} else {
						size += WriteReal(output,this.M,1);
					}
				}
			}

			// Final partition: the length word gets no continuation bit, which ends the element,
			// and it is rounded up to even like the others.
			position = (int)output.GB;
			length = position - start - 2;
			partition = length;
			partition += partition % 2;
			output.OB(start,RDB.SEEK_SET);		// write size
			WriteWord(output,(ushort)partition);
			output.OB(position,RDB.SEEK_SET);	// write data
			WritePad(output,size);
		}

		/// <summary>
		/// Returns the byte size of one real for a precision code: 4 for codes 0 and 2, and 8 for
		/// code 1 or any other value. Callers use it to reserve room for reals in lengths and
		/// partition checks.
		/// </summary>
		private int RealSize(int precision) {
			switch(precision) {
			case	0:
				return(4);
			case	1:
				return(8);
			case	2:
				return(4);
			}
			return(8);
		}

		/// <summary>
		/// Compares two NUL-terminated byte names over the shorter array's length. It returns 0
		/// when both reach NUL at the same place, otherwise the difference of the first unequal
		/// bytes. Names that agree up to the end of the shorter array compare equal.
		/// </summary>
		private static int CompareNames(byte[] first,byte[] second) {
			int				n;
			int				count;

			count = System.Math.Min(first.Length,second.Length);
			for(n = 0;n < count;n++) {
				if ((first[n] == 0) && (second[n] == 0)) {
					break;
				}

				if (first[n] != second[n]) {
					return(first[n] - second[n]);
				}
			}
			return(0);
		}

		/// <summary>
		/// Selects the text font with a matching name by scanning the document's fonts in the order
		/// WriteFontList wrote them. If no name matches, index ends equal to the font count.
		/// </summary>
		private void WriteTextFont(VDB output,byte[] name) {
			IntPtr			font = IntPtr.Zero;
			byte[]			fontName = new byte[256];
			int				index = 0;
			int				count = 0;
			LPD.BO(this.A,ref count);
			for(index = 0;index < count;index++) {
				LPD.AO(this.A,index,ref font);
				LPD.N(font,fontName,256);
				if (CompareNames(fontName,name) == 0) {
					break;
				}
			}

			if (this.F.D.E != index) {
				this.F.D.E = index;
				WriteCommand(output,20800,this.Q >> 3);		// text font index
				// Font indices in the metafile are one-based, so list position 0 is written as 1.
				int		size = WriteInteger(output,this.Q,this.F.D.E + 1);
				WritePad(output,size);
			}
		}

		/// <summary>
		/// Writes character height and the expansion factor, each only when NC reports it differs
		/// from the cached value. Expansion is width over height divided by JC's result for the
		/// font and style. For example, width 6, height 12 and a JC value of 0.5 give 1.0.
		/// </summary>
		private void WriteCharacterSize(VDB output,float height,float width,string font,int style) {
			float			expansion = width / height / JC(font,style);
			int				size;

			if (!NC(height,this.F.D.D)) {
				this.F.D.D = height;
				WriteCommand(output,20960,this.KC());				// character height
				size = WriteVdc(output,height);
				WritePad(output,size);
			}
			if (!NC(expansion,this.F.D.A)) {
				this.F.D.A = expansion;
				WriteCommand(output,20864,this.RealSize(this.M));	// character expansion factor
				size = WriteReal(output,this.M,expansion);
				WritePad(output,size);
			}
		}

		/// <summary>
		/// Translates alignment bits into text alignment codes. Bits 0, 1, 2 and 7 give left,
		/// centre, right or continuous horizontally. Bits 3, 4, 6, 5 and 8 give top, half, base,
		/// bottom or continuous vertically, tested in that order so the first set bit wins. With no
		/// matching bit a code stays 0. The continuous values replace the cached ones only when
		/// continuous alignment is chosen.
		/// </summary>
		private void WriteTextAlignment(VDB output,int flags,float continuousX,float continuousY) {
			ushort			horizontal = 0;
			ushort			vertical = 0;
			float			horizontalValue = this.F.D.L;
			float			verticalValue = this.F.D.M;

			if ((flags & (1 << 0)) != 0) {
				horizontal = 1;					// left
			} else if ((flags & (1 << 1)) != 0) {
				horizontal = 2;					// centre
			} else if ((flags & (1 << 2)) != 0) {
				horizontal = 3;					// right
			} else if ((flags & (1 << 7)) != 0) {
				horizontal = 4;					// continuous
				horizontalValue = continuousX;
			}

			if ((flags & (1 << 3)) != 0) {
				vertical = 1;					// top
			} else if ((flags & (1 << 4)) != 0) {
				vertical = 3;					// half
			} else if ((flags & (1 << 6)) != 0) {
				vertical = 4;					// base
			} else if ((flags & (1 << 5)) != 0) {
				vertical = 5;					// bottom
			} else if ((flags & (1 << 8)) != 0) {
				vertical = 6;					// continuous
				verticalValue = continuousY;
			}

			// The element is written when either code or either continuous value differs from the
			// cache, which is updated before writing.
			if((this.F.D.J != horizontal) || (this.F.D.K != vertical) || !NC(this.F.D.L,horizontalValue) || !NC(this.F.D.M,verticalValue)) {
				this.F.D.J = horizontal;
				this.F.D.K = vertical;
				this.F.D.L = horizontalValue;
				this.F.D.M = verticalValue;

				// Two 16-bit codes plus two reals; with M at 0 that is 4 + 8 = 12 bytes.
				WriteCommand(output,21056,4 + 2 * this.RealSize(this.M));	// text alignment
				int	size = WriteWord(output,horizontal);
				size += WriteWord(output,vertical);
				size += WriteReal(output,this.M,horizontalValue);
				size += WriteReal(output,this.M,verticalValue);
				WritePad(output,size);
			}
		}

		/// <summary>
		/// Writes one text, restricted-text or append-text element, chosen by command. Each uses
		/// the long form with its length computed up front, so the header is complete before any
		/// data. size leaves out the two-byte final-flag word, which does not change parity.
		/// </summary>
		private void WriteTextElement(VDB output,float x,float y,byte[] text,ushort command,bool isFinal,float angle,float deltaWidth,float deltaHeight) {
			int				length = this.OC(text);
			int				count;
			int				size = 0;
			// Strings under 255 bytes carry a one-byte count. Longer ones take three bytes: the
			// 255 marker plus a 16-bit length.
			int				lengthBytes = (length < 255) ? 1 : 3;
			switch(command) {
			case	16512:					// text
				WriteCommand(output,16512,31);
				// Point, flag word, count bytes and text, rounded up to even. A 10-byte string
				// gives 2*KC() + 13, rounded to 2*KC() + 14.
				count = 2 * this.KC() + 2 + lengthBytes + length;
				count += count % 2;
				WriteWord(output,(ushort)count);
				size += WriteVdc(output,x);
				size += WriteVdc(output,y);
				break;
			case	16544:					// restricted text
			{
				WriteCommand(output,16544,31);
				// Restricted text adds two VDCs for the box width and height ahead of the point.
				count = 2 * this.KC() + 2 * this.KC() + 2 + lengthBytes + length;
				count += count % 2;
				WriteWord(output,(ushort)count);

				// Write restriction box
				float	cosA = (float)System.Math.Cos(angle);
				// The box is rotated by the text angle and its extents made non-negative. At angle
				// π/2 a 10 by 2 box becomes -2 by 10, written as 2 and 10.
				float	sinA = (float)System.Math.Sin(angle);
				float	width = deltaWidth;
				deltaWidth = width * cosA - deltaHeight * sinA;
				deltaHeight = width * sinA + deltaHeight * cosA;
				if (deltaWidth < 0) {
					deltaWidth = -deltaWidth;
				}
				if (deltaHeight < 0) {
					deltaHeight = -deltaHeight;
				}
				size += WriteVdc(output,deltaWidth);
				size += WriteVdc(output,deltaHeight);
				size += WriteVdc(output,x);
				size += WriteVdc(output,y);
				break;
			}
			case	16576:					// append text
				WriteCommand(output,16576,31);
				// Append text has no point: only the flag word, the count bytes and the text.
				count = 2 + length + lengthBytes;
				count += count % 2;
				WriteWord(output,(ushort)count);
				break;
			}

			// 1 marks the last piece of the text; 0 means appended pieces follow.
			WriteWord(output,(ushort)((isFinal) ? 1 : 0));

			// The count is a single byte for text shorter than 255 bytes; longer text uses the
			// long string form, a 255 count byte followed by a 16-bit length word.
			if (length < 255) {
				size += WriteByte(output,(byte)length);
			} else {
				size += WriteByte(output,255);
				size += WriteWord(output,(ushort)length);
			}
			output.IB(text,0,length);
			size += length;

			WritePad(output,size);
		}

		/// <summary>
		/// Emits text colour when any of red, green, blue or alpha differs from the cached text
		/// colour. Alpha takes part in the test, but direct-colour mode writes only red, green and
		/// blue.
		/// </summary>
		private void WriteTextColor(VDB output,ImGearVectorColor color) {
			if ((color.m_r != this.F.D.C.A.m_r) || (color.m_g != this.F.D.C.A.m_g) || (color.m_b != this.F.D.C.A.m_b) || (color.m_a != this.F.D.C.A.m_a)) {
				this.WriteColorAttribute(output,20928,color,ref this.F.D.C);
			}
		}

		/// <summary>
		/// Writes the text path and the character orientation. The path comes from the quadrant of
		/// textAngle, which WriteText fills with the entity rotation. baseAngle is replaced by
		/// rotation, which WriteText fills with the matrix angle. The up direction is the supplied
		/// up angle plus that base angle plus a quarter turn.
		/// </summary>
		private void WriteTextOrientation(VDB output,float baseAngle,float upAngle,float textAngle,float rotation) {
			// Determine path and write
			float			angle = textAngle;
			// Brings the angle to zero or above before the quadrant is computed, so negative
			// angles map the same way as their positive equivalents.
			while(angle < 0) {
				angle += (float)(2 * System.Math.PI);
			}
			// The 0.00001 nudge lets a value just under a multiple of π/2 fall in the next
			// quadrant. An angle a little below π gives 1.9999999, which becomes 2.0000099 and
			// truncates to quadrant 2, path 1 (left).
			int				quadrant = ((int)(angle / (System.Math.PI / 2) + 0.00001)) % 4;
			baseAngle = rotation;
			ushort			path;
			switch(quadrant) {
			case	1:
				path = 2;				// up
				break;
			case	2:
				path = 1;				// left
				break;
			case	3:
				path = 3;				// down
				break;
			default:
				path = 0;				// right
				break;
			}

			if (!NC(path,this.F.D.P)) {
				this.F.D.P = path;
				WriteCommand(output,21024,2);		// text path
				WriteWord(output,path);
			}

			// Write orientation
			upAngle += baseAngle + (float)(System.Math.PI / 2);
			// The current base and up angles are recovered from the cached cosines and sines. The
			// element is written only when NC reports that either angle differs.
			float			currentBase = (float)System.Math.Atan2(this.F.D.I,this.F.D.H);
			float			currentUp = (float)System.Math.Atan2(this.F.D.F,this.F.D.G);
			if (!NC(baseAngle,currentBase) || !NC(upAngle,currentUp)) {
				WriteCommand(output,20992,4 * this.KC());		// character orientation
				this.F.D.H = (float)System.Math.Cos(baseAngle);
				this.F.D.I = (float)System.Math.Sin(baseAngle);
				this.F.D.F = (float)System.Math.Cos(upAngle);
				this.F.D.G = (float)System.Math.Sin(upAngle);

				WriteVdc(output,this.F.D.F);
				WriteVdc(output,this.F.D.G);
				WriteVdc(output,this.F.D.H);
				WriteVdc(output,this.F.D.I);
			}
		}

		/// <summary>
		/// Writes the three real-precision parameters for a precision code. These are a form word
		/// (0 floating, 1 fixed) at 16 bits, then the exponent and fraction widths at N bits each.
		/// Codes outside 0 to 3 leave all three values at 0.
		/// </summary>
		private void WriteRealPrecision(VDB output,int precision) {
			int				size;
			int				form = 0;
			int				exponent = 0;
			int				fraction = 0;
			switch(precision) {
			case	0:					// 32-bit floating point
				form = 0;
				exponent = 9;
				fraction = 23;
				break;
			case	1:					// 64-bit floating point
				form = 0;
				exponent = 12;
				fraction = 52;
				break;
			case	2:					// 32-bit fixed point
				form = 1;
				exponent = 16;
				fraction = 16;
				break;
			case	3:					// 64-bit fixed point
				form = 1;
				exponent = 32;
				fraction = 32;
				break;
			}
			size = WriteInteger(output,16,form);
			size += WriteInteger(output,this.N,exponent);
			size += WriteInteger(output,this.N,fraction);
			WritePad(output,size);
		}

		/// <summary>
		/// Returns the bytes per colour value. Direct mode (FB non-zero) uses three components at O
		/// bits, which is 3 with O at 8. Indexed mode uses one index at P bits, which is 2 with P
		/// at 16.
		/// </summary>
		private int ColorSize() {
			if(this.FB != 0) {
				return(3 * (this.O >> 3));
			} else {
				return(this.P >> 3);
			}
		}

		// FetchLinePattern - get appropriate SPD structure
		private IntPtr FetchLinePattern(int index,ref AttributeStack stack) {
			// Resolves a line pattern index to a pattern handle. An index below -1 means the value
			// is inherited, so the stack is searched from the top for an entity that sets a line
			// pattern other than -2. A -3 found there means the index comes from a symbol's
			// definition. Non-negative indices are looked up with ON, while -1 or a search that
			// finds nothing usable yields IntPtr.Zero.
			IntPtr			pattern = IntPtr.Zero;
			// fetch line pattern index
			if (index < -1) {
				IntPtr				entity = IntPtr.Zero;
				int					flags = 0;
				int					o = stack.Count() - 1;
				int					patternIndex = 0;
				for(;o >= 0;o--) {
					entity = stack.Get(o);
					LPD.ME(entity,ref flags);
					if ((flags & AttrLinePattern) != 0) {
						LPD.FP(entity,ref patternIndex);		// get pattern index
						// -2 on an ancestor means it inherits too, so the search keeps going
						// toward the bottom of the stack.
						if (patternIndex != -2) {
							// For -3, the symbols attached through DE are examined from this level
							// downward. The first symbol with its own line-pattern flag supplies
							// the index.
							if (patternIndex == -3) {		// if index by name, search up stack for index
								for(;o >= 0;o--) {
									IntPtr			symbol = IntPtr.Zero;
									LPD.DE(entity,ref symbol);
									if (symbol != IntPtr.Zero) {
										byte[]			name = new byte[256];
										LPD.RC(symbol,name,name.Length - 1);
										// A symbol named "0" contributes no pattern and is passed
										// over.
										if ((name[0] == '0') && (name[1] == 0)) {
											entity = stack.Get(o);
											continue;
										}

										// Get SPD
										LPD.VC(symbol,ref flags);
										if ((flags & AttrLinePattern) == 0) {
											entity = stack.Get(o);
											continue;
										}

										// get index
										LPD.SP(symbol,ref patternIndex);
										break;			// leave with if SPD is defined
									}
									entity = stack.Get(o);
								}
							}
							// If the symbol search runs out, patternIndex is still -3, so the
							// lookup below is skipped and IntPtr.Zero is returned.
							index = patternIndex;
							break;
						}
					}
				}
			}

			if (index >= 0) {
				LPD.ON(this.A,index,ref pattern);
			}
			return(pattern);
		}

		/// <summary>
		/// Returns the pattern for the entity's own line-pattern index, resolving inheritance
		/// through FetchLinePattern. Returns IntPtr.Zero when the entity has no line-pattern flag.
		/// </summary>
		private IntPtr GetLinePattern(IntPtr entity,ref AttributeStack stack) {
			IntPtr				pattern = IntPtr.Zero;
			int					flags = 0;
			LPD.ME(entity,ref flags);
			if ((flags & AttrLinePattern) != 0) {
				int				index = 0;
				LPD.FP(entity,ref index);
				pattern = this.FetchLinePattern(index,ref stack);
			}
			return(pattern);
		}

		/// <summary>
		/// Fill counterpart of FetchLinePattern, with the same stack and symbol search. It reads
		/// indices with GP and TP under the fill-pattern flag and resolves them with QN.
		/// </summary>
		private IntPtr FetchFillPattern(int index,ref AttributeStack stack) {
			IntPtr				pattern = IntPtr.Zero;
			// fetch fill index
			if(index < -1) {
				IntPtr				entity = IntPtr.Zero;
				int					flags = 0;
				int					o = stack.Count() - 1;
				int					patternIndex = 0;
				for(;o >= 0;o--) {
					entity = stack.Get(o);
					LPD.ME(entity,ref flags);
					if ((flags & AttrFillPattern) != 0) {
						LPD.GP(entity,ref patternIndex);		// get pattern index
						if (patternIndex != -2) {
							if (patternIndex == -3) {		// if index by name, search up stack for index
								for(;o >= 0;o--) {
									IntPtr			symbol = IntPtr.Zero;
									LPD.DE(entity,ref symbol);
									if (symbol != IntPtr.Zero) {
										byte[]			name = new byte[256];
										LPD.RC(symbol,name,name.Length - 1);
										if ((name[0] == '0') && (name[1] == 0)) {
											entity = stack.Get(o);
											continue;
										}

										// Get SPD
										LPD.VC(symbol,ref flags);
										if ((flags & AttrFillPattern) == 0) {
											entity = stack.Get(o);
											continue;
										}

										// get index
										LPD.TP(symbol,ref patternIndex);
										break;			// leave with if SPD is defined
									}
									entity = stack.Get(o);
								}
							}
							index = patternIndex;
							break;
						}
					}
				}
			}

			if (index >= 0) {
				LPD.QN(this.A,index,ref pattern);
			}
			return(pattern);
		}

		/// <summary>
		/// Returns the entity's fill pattern handle, or IntPtr.Zero when the fill-pattern flag is
		/// absent.
		/// </summary>
		private IntPtr GetFillPattern(IntPtr entity,ref AttributeStack stack) {
			IntPtr				pattern = IntPtr.Zero;
			int					flags = 0;
			LPD.ME(entity,ref flags);
			if ((flags & AttrFillPattern) != 0) {
				int				index = 0;
				LPD.GP(entity,ref index);
				pattern = this.FetchFillPattern(index,ref stack);
			}
			return(pattern);
		}

		/// <summary>
		/// Turns a colour that may be bound elsewhere into a concrete RGBA value. ColorUnbound
		/// inherits from the nearest ancestor whose line or fill colour, as fill selects, is not
		/// itself unbound. ColorContext then searches attached symbols for a colour whose flags are
		/// ColorEmpty. Anything left unresolved falls back to opaque black.
		/// </summary>
		private ImGearVectorColor ResolveColor(IntPtr entity,ImGearVectorColorEx color,bool fill,ref AttributeStack stack) {
			int					flags = 0;
			ImGearVectorColorEx	found = new ImGearVectorColorEx();
			ImGearVectorColorEx	result = new ImGearVectorColorEx();

			// The default result is opaque black flagged ColorEmpty; it is returned when
			// inheritance finds nothing.
			result.m_color.m_r = result.m_color.m_g = result.m_color.m_b = 0;	// assign black
			result.m_color.m_a = 255;
			result.m_flags = ColorEmpty;

			int				o;

			// get context color
			o = stack.Count() - 1;
			if (color.m_flags == ColorUnbound) {
				for(;o >= 0;o--) {
					IntPtr		parent = stack.Get(o);
					LPD.ME(parent,ref flags);
					bool		hasColor = false;
					if (fill) {
						if ((flags & AttrFillColor) != 0) {
							LPD.EP(parent,ref found);
							hasColor = true;
						}
					} else if ((flags & AttrLineColor) != 0) {
						LPD.DP(parent,ref found);
						hasColor = true;
					}

					if (hasColor && (found.m_flags != ColorUnbound)) {
						result = found;
						// The ancestor becomes the starting point for any ColorContext search
						// below, and o stays at its stack level.
						entity = parent;
						break;
					}
				}
			} else {
				result = color;
			}

			// When the colour was not unbound, o still sits at the top of the stack, so the symbol
			// search covers every ancestor.
			if (result.m_flags == ColorContext) {
				for(;o >= 0;o--) {
					IntPtr		symbol = IntPtr.Zero;
					LPD.DE(entity,ref symbol);
					if (symbol != IntPtr.Zero) {
						byte[]		name = new byte[256];
						LPD.RC(symbol,name,name.Length - 1);
						if ((name[0] == '0') && (name[1] == 0)) {
							entity = stack.Get(o);
							continue;
						}

						LPD.VC(symbol,ref flags);
						bool		hasColor = false;
						if (fill) {
							if ((flags & AttrFillColor) != 0) {
								LPD.RP(symbol,ref found);
								hasColor = true;
							}
						} else if ((flags & AttrLineColor) != 0) {
							LPD.QP(symbol,ref found);
							hasColor = true;
						}
						// A symbol lacking the colour flag, or whose colour flags are anything but
						// ColorEmpty, is skipped and the search moves down the stack.
						if ((!hasColor) || (found.m_flags != ColorEmpty)) {
							entity = stack.Get(o);
							continue;
						}

						result = found;
						break;
					}
					entity = stack.Get(o);
				}
			}

			return(result.m_color);
		}

		/// <summary>
		/// Returns an entity's line or fill colour. A fill colour needs the fill-colour flag and is
		/// otherwise opaque black, while the line colour is read with DP without checking any flag.
		/// In both cases ResolveColor settles inheritance.
		/// </summary>
		private ImGearVectorColor GetColor(IntPtr entity,bool fill,ref AttributeStack stack) {
			// assign default black
			ImGearVectorColor		color = new ImGearVectorColor();
			color.m_r = color.m_g = color.m_b = 0;
			color.m_a = 255;

			// extract primitive flags
			int					flags = 0;
			LPD.ME(entity,ref flags);

			ImGearVectorColorEx		colorEx = new ImGearVectorColorEx();
			if (fill) {
				if ((flags & AttrFillColor) != 0) {
					LPD.EP(entity,ref colorEx);
					color = this.ResolveColor(entity,colorEx,fill,ref stack);
				}
			} else {
				LPD.DP(entity,ref colorEx);
				color = this.ResolveColor(entity,colorEx,fill,ref stack);
			}
			return(color);
		}

		/// <summary>
		/// CGM binary elements must occupy an even number of bytes. size is the count of parameter
		/// bytes written, so one zero byte follows when it is odd.
		/// </summary>
		private void WritePad(VDB output,int size) {
			if ((size & (1 << 0)) != 0) {
				output.IB((byte)0);
			}
		}

		/// <summary>
		/// Writes one raw byte and returns 1 so callers can sum sizes.
		/// </summary>
		private int WriteByte(VDB output,byte value) {
			output.IB(value);
			return(1);
		}

		/// <summary>
		/// Sets C of a VRD.RRD to the value, writes field B and then field A, and returns 2. CGM
		/// binary data is big-endian.
		/// </summary>
		private int WriteWord(VDB output,ushort value) {
			VRD.RRD			word;
			word.A = (byte)0; word.B = (byte)0; word.C = value;
			output.IB(word.B);
			output.IB(word.A);

			return(2);
		}

		/// <summary>
		/// Writes the four bytes of the value through VRD.SRD fields D, C, B and A in that order,
		/// and returns 4.
		/// </summary>
		private int WriteDWord(VDB output,uint value) {
			VRD.SRD			dword;
			dword.D = (byte)0; dword.A = dword.B = dword.C = (byte)0; dword.E = value;
			output.IB(dword.D);
			output.IB(dword.C);
			output.IB(dword.B);
			output.IB(dword.A);
			return(4);
		}

		/// <summary>
		/// Writes only 8-bit and 16-bit precisions, truncating the value to that width. Any other
		/// precision writes nothing and returns 0.
		/// </summary>
		private int WriteInteger(VDB output,int precision,int value) {
			if (precision == 16) {
				return(WriteWord(output,(ushort)value));
			} else if (precision == 8) {
				return(WriteByte(output,(byte)value));
			}
			return(0);
		}

		/// <summary>
		/// Writes the element header: the command code plus the parameter length in one word.
		/// Lengths of 31 or more need the long form, so callers pass 31 and write the real length
		/// next.
		/// </summary>
		private int WriteCommand(VDB output,ushort command,int length) {
			return(WriteWord(output,(ushort)(command + length)));
		}

		/// <summary>
		/// Only precision code 0 produces output: the value goes into real.B, and real.A is written
		/// as four bytes. Other codes write nothing and return 0.
		/// </summary>
		private int WriteReal(VDB output,int precision,float value) {
			if (precision != 0)  // allow native 32-bit only
				return(0);

			VRD.TRD			real;
			real.A = 0;
			real.B = value;
			return(WriteDWord(output,real.A));
		}

		/// <summary>
		/// The VDC type R selects the encoding. R of 0 writes integers at S bits, truncating any
		/// fraction (12.7 becomes 12); any other R writes reals at precision T.
		/// </summary>
		private int WriteVdc(VDB output,float value) {
			int				size = 0;
			if (this.R == 0) {				// integer VDC
				size = WriteInteger(output,this.S,(int)value);
			} else {
				size = WriteReal(output,this.T,value);
			}
			return(size);
		}

		/// <summary>
		/// Indexed mode (FB 0) writes the colour's index field B at P bits. Direct mode writes red,
		/// green and blue at O bits each and leaves out alpha.
		/// </summary>
		private int WriteColorValue(VDB output,ref VRD.KRD color) {
			int				size = 0;
			if(this.FB == 0) {				// indexed
				size += WriteInteger(output,this.P,color.B);
			} else {
				size = WriteInteger(output,this.O,color.A.m_r);
				size += WriteInteger(output,this.O,color.A.m_g);
				size += WriteInteger(output,this.O,color.A.m_b);
			}
			return(size);
		}

		/// <summary>
		/// Writes a long-form string parameter: the length word, a count byte, then one byte per
		/// character, each char cast to byte. The string ends at its first NUL or at its end. The
		/// returned size excludes the length word, so WritePad pads the count byte plus the text.
		/// </summary>
		private int WriteString(VDB output,string text) {
			// get length of string
			int				length = 0;
			int				size,n,count;
			size = 0;
			while((length < text.Length) && (text[length] != 0)) {
				length++;
			}

			// add one for the length and one more for even count
			count = length + 1;
			// count covers the count byte and the text, rounded up to even. "AB" gives 3, rounded
			// to 4, and its odd size of 3 gets one pad byte.
			count += count % 2;

			// create array of characters
			byte[]				chars = new byte[length];
			for(n = 0;n < length;n++) {
				chars[n] = (byte)text[n];
			}

			WriteWord(output,(ushort)count);
			size += WriteByte(output,(byte)length);					// count length byte
			output.IB(chars);
			size += length;

			return(size);
		}

		/// <summary>
		/// Writes the font-list element in the document's font order, so later font indices match;
		/// each name is a count byte followed by its bytes. Names accumulate until one more would
		/// reach 32766 bytes. The pending names then go out as a partition with bit 15 set, and the
		/// name that did not fit starts the next partition. The final partition's length has no
		/// continuation bit.
		/// </summary>
		private void WriteFontList(VDB output) {
			int				index,n,pending;
			int				count = 0;
			int				length,total,size;
			byte[]			name = new byte[256];
			IntPtr			font = IntPtr.Zero;

			WriteCommand(output,4512,31);		// font list

			total = 0;
			LPD.BO(this.A,ref count);
			for(index = pending = 0;index < count;) {
				LPD.AO(this.A,index,ref font);
				LPD.N(font,name,256);
				// One byte for the count plus the name length from OC.
				length = this.OC(name) + 1;

				if((total + length) >= 32766) {
					total += total % 2;
					total |= 32768;
					this.WriteWord(output,(ushort)total);
					size = 0;

					for(n = index - pending;n < index;n++) {
						LPD.AO(this.A,n,ref font);
						LPD.N(font,name,256);
						byte		nameLength = (byte)this.OC(name);
						size += this.WriteByte(output,nameLength);
						output.IB(name,0,nameLength);
						size += nameLength;
					}

					this.WritePad(output,size);
					// index-- together with the index++ below revisits the same font. pending -1
					// with pending++ makes that font the first name of the new partition.
					index--;
					pending = -1;
					total = 0;
				} else {
					total += length;
				}
				index++;
				pending++;
			}
			// Rounded up to even, matching the pad byte WritePad adds when the name bytes total an
			// odd count.
			total += total % 2;
			WriteWord(output,(ushort)total);
			size = 0;

			for(n = index - pending;n < index;n++) {
				LPD.AO(this.A,n,ref font);
				LPD.N(font,name,256);
				byte			nameLength = (byte)this.OC(name);
				size += this.WriteByte(output,nameLength);
				output.IB(name,0,nameLength);
				size += nameLength;
			}

			this.WritePad(output,size);
		}

		/// <summary>
		/// Defines a line and edge type. The 16-bit mask is run-length encoded from its top bit
		/// into alternating dash and gap lengths, written after the type index and scale. 0xF0F0
		/// gives runs 4, 4, 4, 4, and 0xAAAA gives sixteen runs of 1.
		/// </summary>
		private void WriteDashPattern(VDB output,int index,float scale,ushort pattern) {
			ushort				mask = 0x8000;
			bool				isSet = (mask & pattern) != 0;

			int				size;
			int[]			lengths = new int[16];
			int				count = 0;
			int				n;
			int				run = 1;
			mask >>= 1;
			// Each change of bit value closes the current run; the last run is added after the
			// loop.
			for(n = 1;n < 16;n++) {
				if (((mask & pattern) != 0) != isSet) {
					lengths[count++] = run;
					run = 0;
					isSet = !isSet;
				}
				run++;
				mask >>= 1;
			}

			if (run != 0) {
				lengths[count++] = run;
			}

			// Index at Q bits, scale as one VDC and each run at N bits. With Q and N at 16 and
			// four runs this is 2 + KC() + 8; at 31 or more the long form is needed.
			ushort			length = (ushort)((this.Q >> 3) + this.KC() + (this.N >> 3) * count);
			if (length >= 31) {						// long form: the length follows in its own word
				WriteCommand(output,8736,31);		// line and edge type definition
				WriteWord(output,length);
			} else {
				WriteCommand(output,8736,length);	// line and edge type definition
			}
			size = WriteInteger(output,this.Q,index);
			size += WriteVdc(output,scale);
			for(n = 0;n < count;n++) {
				size += WriteInteger(output,this.N,lengths[n]);
			}

			WritePad(output,size);
		}

		// CheckDashPattern - if it does not exist, add dash pattern.
		private void CheckDashPattern(VDB output,IntPtr entity,ref AttributeStack stack) {
			// First-pass helper that gives the entity's line pattern a line type definition. A
			// pattern is identified by its index (the dash mask) and its scale. An unseen pattern
			// gets the type number one below the lowest in IB, is passed to LC and is written at
			// once. With types -1 and -2 present, a new pattern becomes -3.
			IntPtr			spd = this.GetLinePattern(entity,ref stack);
			if (spd != IntPtr.Zero) {
				int			index = 0;
				float		scale = 0;
				int			lowest = 0;
				LPD.AB(spd,ref index);
				LPD.BB(spd,ref scale);
				if (index != SolidPatternIndex) {
					// Locate in existing dash patterns
					int			n;
					// Scale is matched with exact equality here, and lowest tracks the most
					// negative type number seen.
					for(n = 0;n < this.HB;n++) {
						if ((this.IB[n].B == scale) && (this.IB[n].C == index)) {
							break;
						} else if(lowest > this.IB[n].A) {
							lowest = this.IB[n].A;
						}
					}

					// Add if not found
					if (n >= this.HB) {
						lowest--;
						this.LC(lowest,scale,(ushort)index);
						this.WriteDashPattern(output,lowest,scale,(ushort)index);
					}
				}
			}
		}

		/// <summary>
		/// Records the colour as current, then writes it with the parameter length rounded up to
		/// even. Three direct-colour bytes give length 4, and WritePad adds the fourth byte.
		/// </summary>
		private void WriteColorAttribute(VDB output,ushort command,ImGearVectorColor color,ref VRD.KRD current) {
			current.A = color;
			int				length = this.ColorSize();
			length += length % 2;
			WriteCommand(output,command,length);
			int				size = WriteColorValue(output,ref current);
			WritePad(output,size);
		}

		/// <summary>
		/// Writes the colour attribute only when a component, alpha included, differs from the
		/// cached one.
		/// </summary>
		private void UpdateColor(VDB output,ImGearVectorColor color,ref VRD.KRD current,ushort command) {
			if ((color.m_r != current.A.m_r) || (color.m_g != current.A.m_g) || (color.m_b != current.A.m_b) || (color.m_a != current.A.m_a)) {
				this.WriteColorAttribute(output,command,color,ref current);
			}
		}

		// UpdateLineType - select the line type for the pattern; solid if it has none.
		private void UpdateLineType(VDB output,IntPtr pattern,ref int lineType,ushort command) {
			// Selects the line type for a pattern. 0xffff selects type 1, written only when it is
			// not already current. Other patterns look up the negative type CheckDashPattern
			// defined for the same index and a scale matched by NC, and write it when found. No
			// pattern, or one not found, writes nothing.
			if (pattern != IntPtr.Zero) {
				int			index = 0;
				float		scale = 0;
				LPD.AB(pattern,ref index);
				LPD.BB(pattern,ref scale);

				if (index == SolidPatternIndex) {
					if (lineType != 1) {
						lineType = 1;			// solid

						WriteCommand(output,command,this.Q >> 3);
						int			size = WriteInteger(output,this.Q,lineType);
						WritePad(output,size);
					}
				} else {
					// Locate in existing dash patterns
					int			n;
					for(n = 0;n < this.HB;n++) {
						if (NC(this.IB[n].B,scale) && (this.IB[n].C == index)) {
							break;
						}
					}

					if (n < this.HB) {
						lineType = this.IB[n].A;

						WriteCommand(output,command,this.Q >> 3);
						int			size = WriteInteger(output,this.Q,lineType);
						WritePad(output,size);
					}
				}
			}
		}

		// UpdateWidth - write the width if it changed.
		private void UpdateWidth(VDB output,IntPtr entity,ref float width,ushort command) {
			// Writes a width element when NC reports the entity's width differs from the cached
			// one. Without the line-width flag the width counts as 0, and negative widths are
			// stored and written as 0. A cached 1 and an entity width of -2 therefore write 0.
			int				flags = 0;
			float			entityWidth = 0;
			LPD.ME(entity,ref flags);
			if ((flags & AttrLineWidth) != 0) {
				LPD.HP(entity,ref entityWidth);
			}

			if (!NC(entityWidth,width)) {
				if (entityWidth > 0) {
					width = entityWidth;
				} else {
					width = 0;
				}
				WriteCommand(output,command,this.KC());
				int		size = WriteVdc(output,width);
				WritePad(output,size);
			}
		}

		/// <summary>
		/// Writes edge and interior attributes for a filled primitive. entity supplies the edge
		/// settings and fillEntity the interior, so figure members can take their fill from the
		/// figure. Edges are visible only when entity has a line-pattern flag. The interior stays
		/// hollow unless fillEntity has the fill-pattern flag and a fill pattern resolves; it is
		/// then solid or hatched.
		/// </summary>
		private void WriteFillAttributes(VDB output,IntPtr entity,IntPtr fillEntity,ref AttributeStack stack) {
			int					size;
			int					flags = 0;
			int					edgeVisible;
			ImGearVectorColor	color;

			// set edge properties
			IntPtr		linePattern = this.GetLinePattern(entity,ref stack);

			// edge visibility
			LPD.ME(entity,ref flags);
			// Edge visibility follows the line-pattern flag alone, not whether a pattern resolves.
			if ((flags & AttrLinePattern) == 0) {
				edgeVisible = 0;
			} else {
				edgeVisible = 1;
			}

			if (edgeVisible != this.F.C.F) {
				this.F.C.F = (ushort)edgeVisible;
				WriteCommand(output,21440,2);
				WriteWord(output,(ushort)edgeVisible);
			}

			// edge color
			if (edgeVisible != 0) {
				// Edge colour is written only for visible edges; width and type below are updated
				// either way.
				color = this.GetColor(entity,false,ref stack);
				this.UpdateColor(output,color,ref this.F.C.I,21408);
			}

			// edge width
			this.UpdateWidth(output,entity,ref this.F.C.G,21376);

			// edge type
			this.UpdateLineType(output,linePattern,ref this.F.C.H,21344);

			// Write interior attributes
			int				interior = 0;			// hollow
			// interior and hatch stay 0 (hollow) unless a fill pattern is found below.
			int				hatch = 0;
			LPD.ME(fillEntity,ref flags);
			if ((flags & AttrFillPattern) != 0) {
				color = this.GetColor(fillEntity,true,ref stack);				// extract color
				if ((color.m_r != this.F.C.C.A.m_r) || (color.m_g != this.F.C.C.A.m_g) || (color.m_b != this.F.C.C.A.m_b) ||
					(color.m_a != this.F.C.C.A.m_a)) {
					this.WriteColorAttribute(output,21216,color,ref this.F.C.C);
				}

				ImGearVectFillPattern		fillPattern = ImGearVectFillPattern.SOLID;
				IntPtr						fillSpd = this.GetFillPattern(fillEntity,ref stack);
				if (fillSpd != IntPtr.Zero) {
					LPD.CB(fillSpd,ref fillPattern);
					fillPattern &= ImGearVectFillPattern.HATCH_MASK;	// erase flags beyond hatch types
					// After masking, 0 means no hatch bits remain and the interior is solid. A
					// value outside the six hatch types leaves hatch at 0.
					if (fillPattern == 0) {
						interior = 1;			// solid
					} else {
						interior = 3;			// hatch

						switch(fillPattern) {
						case	ImGearVectFillPattern.HATCH_HORIZONTAL:
							hatch = 1;
							break;
						case	ImGearVectFillPattern.HATCH_VERTICAL:
							hatch = 2;
							break;
						case	ImGearVectFillPattern.HATCH_BDIAGONAL:
							hatch = 3;
							break;
						case	ImGearVectFillPattern.HATCH_FDIAGONAL:
							hatch = 4;
							break;
						case	ImGearVectFillPattern.HATCH_CROSS:
							hatch = 5;
							break;
						case	ImGearVectFillPattern.HATCH_DIAGCROSS:
							hatch = 6;
							break;
						}
					}
				}
			}

			if(interior != this.F.C.E) {
				this.F.C.E = (ushort)interior;
				WriteCommand(output,21184,2);			// interior style
				WriteWord(output,(ushort)interior);
			}

			// The hatch index is written only for hatch interiors, and only when it changed.
			if ((interior == 3) && (hatch != this.F.C.D)) {
				this.F.C.D = hatch;
				WriteCommand(output,21248,2);			// hatch index
				size = WriteInteger(output,this.Q,hatch);
				WritePad(output,size);
			}
		}

		/// <summary>
		/// Writes line colour, width and line type for an unfilled primitive through the shared
		/// update helpers, each applying its own rule for when to write.
		/// </summary>
		private void WriteLineAttributes(VDB output,IntPtr entity,ref AttributeStack stack) {
			// set line properties
			IntPtr		linePattern = this.GetLinePattern(entity,ref stack);

			ImGearVectorColor	color = this.GetColor(entity,false,ref stack);
			this.UpdateColor(output,color,ref this.F.B.D,20608);

			// line width
			this.UpdateWidth(output,entity,ref this.F.B.B,20576);

			// dash pattern
			this.UpdateLineType(output,linePattern,ref this.F.B.C,20544);
		}

		/// <summary>
		/// Closes the current partition when needed is 0, or when needed more bytes would bring its
		/// length to 0x7fff. The word at start receives the length with bit 15 set, rounded to
		/// even, and the position is restored. Odd data is padded, size resets and two bytes are
		/// reserved for the next length. For start 200 and position 240 the length is 38, written
		/// as 0x8026.
		/// </summary>
		private void FlushPartition(VDB output,int needed,ref int start,ref int size) {
			long			position = output.GB;
			int				length = (int)(position - start - 2);
			if ((needed == 0) || ((length + needed) >= 0x7fff)) {	// if point overflow, write partition
				int			partition = length | 0x8000;
				partition += partition % 2;
				output.OB(start,RDB.SEEK_SET);
				WriteWord(output,(ushort)partition);
				output.OB(position,RDB.SEEK_SET);

				WritePad(output,size);

				size = 0;

				start = (int)output.GB;
				output.OB(2,RDB.SEEK_CUR);
			}
		}

		/// <summary>
		/// Writes one transformed point, x and y only with z dropped, into the open partition,
		/// splitting first if the point would not fit.
		/// </summary>
		private void WritePartitionPoint(VDB output,ImGearVectorPoint3D point,ref int start,ref int size,ref Transform transform) {
			int				pointSize = this.KC() * 2;
			this.FlushPartition(output,pointSize,ref start,ref size);

			float			x = point.m_x;
			float			y = point.m_y;
			float			z = point.m_z;
			transform.Apply(ref x,ref y,ref z);

			size += this.WriteVdc(output,x);
			size += this.WriteVdc(output,y);
		}

		/// <summary>
		/// Writes every vertex of a polyline as a transformed x, y pair, splitting the partition
		/// before any point that would not fit.
		/// </summary>
		private void WritePolylinePoints(VDB output,IntPtr polyline,ref int start,ref int size,ref Transform transform) {
			int				n;

			// Write linear polyline points
			int				count = 0;
			int				pointSize = this.KC() * 2;
			ImGearVectorVertex	vertex = new ImGearVectorVertex();
			LPD.LC(polyline,ref count);

			for(n = 0;n < count;n++) {
				this.FlushPartition(output,pointSize,ref start,ref size);

				LPD.AQ(polyline,n,ref vertex);

				float			x = vertex.m_point.m_x;
				float			y = vertex.m_point.m_y;
				float			z = vertex.m_point.m_z;
				transform.Apply(ref x,ref y,ref z);
				size += this.WriteVdc(output,x);
				size += this.WriteVdc(output,y);
			}
		}

		/// <summary>
		/// Writes each entity of a collection in order with the same transform. WriteEntity
		/// restores the matrix after each one, so siblings do not affect each other.
		/// </summary>
		private void WriteCollection(VDB output,IntPtr collection,ref Transform transform) {
			int				count = 0;
			LPD.BF(collection,ref count);
			for(int n = 0;n < count;n++) {
				IntPtr			entity = IntPtr.Zero;
				LPD.EF(collection,n,ref entity);
				this.WriteEntity(output,entity,ref transform);
			}
		}

		/// <summary>
		/// Dispatches one entity to its writer by type. Entities flagged by KE, or whose attached
		/// symbol TC reports hidden, write nothing. The entity's matrix is concatenated for the
		/// duration of the call and the previous matrix restored afterwards, so children inherit
		/// their parents' placement. Blocks also push themselves onto the attribute stack while
		/// their children are written. Unknown types write nothing.
		/// </summary>
		private void WriteEntity(VDB output,IntPtr entity,ref Transform transform) {
			IntPtr			symbol = IntPtr.Zero;
			int				hidden = 0;
			int				skip = 0;
			LPD.KE(entity,ref skip);
			if (skip != 0) {
				return;
			}
			LPD.DE(entity,ref symbol);
			if (symbol != IntPtr.Zero) {
				LPD.TC(symbol,ref hidden);
				if (hidden != 0) {
					return;
				}
			}

			ImGearVectEntities		type = ImGearVectEntities.UNKNOWN;
			Transform				saved = new Transform();
			LPD.AE(entity,ref type);
			transform.CopyTo(ref saved);
			transform.Concatenate(entity);
			switch(type) {
			case	ImGearVectEntities.BLOCK:
			{
				IntPtr		collection = IntPtr.Zero;
				LPD.GF(entity,ref collection);
				transform.Attributes.Push(entity);
				this.WriteCollection(output,collection,ref transform);
				transform.Attributes.Pop();
				break;
			}
			case	ImGearVectEntities.EASYLINE:
				this.WriteEasyLine(output,entity,ref transform);
				break;
			case	ImGearVectEntities.TEXT:
				this.WriteText(output,entity,ref transform);
				break;
			case	ImGearVectEntities.POLYLINE:
				this.WritePolyline(output,entity,ref transform);
				break;
			case	ImGearVectEntities.INSERTION:
				this.WriteInsertion(output,entity,ref transform);
				break;
			case	ImGearVectEntities.RASTER:
				this.WriteRaster(output,entity,ref transform);
				break;
			case	ImGearVectEntities.ARC:
				this.WriteArc(output,entity,ref transform);
				break;
			case	ImGearVectEntities.ELLIPSE:
				this.WriteEllipse(output,entity,ref transform);
				break;
			case	ImGearVectEntities.NURBS_CURVE:
				this.WriteNurbsCurve(output,entity,ref transform);
				break;
			case	ImGearVectEntities.BEZIER_CURVE:
				this.WriteBezierCurve(output,entity,ref transform);
				break;
			case	ImGearVectEntities.NURBS_SURFACE:
				this.WriteNurbsSurface(output,entity,ref transform);
				break;
			case	ImGearVectEntities.VIEWPORT:
				this.WriteViewport(output,entity,ref transform);
				break;
			case	ImGearVectEntities.FIGURE:
				this.WriteFigure(output,entity,ref transform);
				break;
			case	ImGearVectEntities.CONNECTION:
				this.WriteConnection(output,entity,ref transform);
				break;
			case	ImGearVectEntities.POLYLINEEX:
				this.WritePolygonSet(output,entity,ref transform);
				break;
			case	ImGearVectEntities.EASY_SURFACE:
				this.WriteEasySurface(output,entity,ref transform);
				break;
			case	ImGearVectEntities.SHELL:
				this.WriteShell(output,entity,ref transform);
				break;
			case	ImGearVectEntities.SOLID:
				this.WriteSolid(output,entity,ref transform);
				break;
			}
			transform.CopyFrom(ref saved);
		}

		/// <summary>
		/// A straight segment. Pass 1 only registers its dash pattern. Pass 2 writes line
		/// attributes and a short-form two-point polyline whose length is two points of pointSize
		/// bytes.
		/// </summary>
		private void WriteEasyLine(VDB output,IntPtr entity,ref Transform transform) {
			if(this.patternPass == 1) {
				this.CheckDashPattern(output,entity,ref transform.Attributes);
			} else {
				int			size = 0;
				this.WriteLineAttributes(output,entity,ref transform.Attributes);

				int			pointSize = this.KC() * 2;
				ImGearVectorPoint3D	point = new ImGearVectorPoint3D();
				this.WriteCommand(output,PolylineCommand,pointSize * 2);

				LPD.FQ(entity,ref point);
				transform.Apply(ref point.m_x,ref point.m_y,ref point.m_z);
				size += this.WriteVdc(output,point.m_x);
				size += this.WriteVdc(output,point.m_y);

				LPD.HQ(entity,ref point);
				transform.Apply(ref point.m_x,ref point.m_y,ref point.m_z);
				size += this.WriteVdc(output,point.m_x);
				size += this.WriteVdc(output,point.m_y);

				WritePad(output,size);
			}
		}

		// Each string of the text entity is written as text or restricted text; the following ones are appended.

		private void WriteText(VDB output,IntPtr entity,ref Transform transform) {
			// Writes a text entity as one text or restricted-text element, then one append-text
			// element per further string. The direction comes from the entity's matrix applied to
			// the unit x vector, the scale from the first two columns of the current transform,
			// and the anchor is the transformed origin. Attributes are refreshed before every
			// string, since each string can carry its own angle, colour, font and size. Nothing is
			// written in pass 1.
			if(this.patternPass == 1) {
				return;
			}

			IntPtr				item = IntPtr.Zero;
			float				rotation = 0;
			float				upAngle = 0;
			float				baseAngle = 0;
			ImGearVectorColorEx	colorEx = new ImGearVectorColorEx();
			int					flags = 0;
			ushort				command;
			ImGearVectorPoint2D	alignPoint = new ImGearVectorPoint2D();
			byte[]				text = new byte[1024];		// text string
			float				boundWidth = 0;				// text bound width
			float				boundHeight = 0;			// height
			IntPtr				font = IntPtr.Zero;

			float				angle = 0;
			float[]				matrix = new float[16];
			LPD.VE(entity,matrix);
			float				dx = 1;
			float				dy,dz;
			dy = dz = 0;
			this.TransformPoint(matrix,ref dx,ref dy,ref dz);
			// Subtracting the translation leaves the image of the x axis, (matrix[0], matrix[1]),
			// whose angle is the rotation from the matrix.
			dx -= matrix[12];
			dy -= matrix[13];

			// Forget it if the units are 0
			float			scaleX = (float)System.Math.Sqrt(transform.Matrix[0] * transform.Matrix[0] + transform.Matrix[1] * transform.Matrix[1]);
			// The scale factors are the lengths of the transformed x and y axes, so a matrix
			// scaling x by 3 gives scaleX 3.
			float			scaleY = (float)System.Math.Sqrt(transform.Matrix[4] * transform.Matrix[4] + transform.Matrix[5] * transform.Matrix[5]);
			if (MC(scaleX) || MC(scaleY)) {
				return;
			}

			angle = (float)System.Math.Atan2(dy,dx);

			// first string, rotation, alignment flags
			LPD.DH(entity,0,ref item);
			LPD.LH(entity,ref rotation);
			LPD.HH(entity,ref flags);
			// Alignment flags above 512 select restricted text; anything else is plain text.
			command = flags > 512 ? (ushort)16544 : (ushort)16512;

			// point
			float			x = 0;
			// The text anchor is the entity's local origin, placed by the current transform.
			float			y = 0;
			float			z = 0;
			transform.Apply(ref x,ref y,ref z);

			// fetch alignment
			float			deltaWidth = 0;
			float			deltaHeight = 0;
			LPD.RQ(entity,ref alignPoint);
			float			alignX = alignPoint.m_x;
			float			alignY = alignPoint.m_y;

			int				count = 0;
			int				n,shift;
			int				style = 0;
			LPD.GH(entity,ref count);

			float			cosA = (float)System.Math.Cos(angle);
			float			sinA = (float)System.Math.Sin(angle);

			// for each entry in string table
			n = 0;
			// n is incremented in the test, so inside the body it is the one-based number of the
			// current string, and n >= count marks the last one.
			while(n++ < count) {
				LPD.RG(item,ref baseAngle);

				// vector attributes
				LPD.TG(item,ref upAngle);

				// direction vector
				this.WriteTextOrientation(output,baseAngle,upAngle,rotation,angle);

				// text colour
				LPD.XG(item,ref colorEx);
				// Text colour is resolved with the fill-side inheritance rules.
				ImGearVectorColor	color = this.ResolveColor(entity,colorEx,true,ref transform.Attributes);
				this.WriteTextColor(output,color);

				// font
				LPD.LG(item,ref font);
				// The text buffer first holds the font name and is reused below for the string
				// itself.
				LPD.N(font,text,1023);
				this.WriteTextFont(output,text);

				// restriction rectangle
				LPD.O(font,ref style);
				LPD.NG(item,ref boundWidth);
				LPD.PG(item,ref boundHeight);

				// string attributes (character height/width)
				string			fontName = new string(VRD.QC(text));
				// Character height and width are the string's bound sizes scaled by the transform.
				this.WriteCharacterSize(output,boundHeight * scaleY,boundWidth * scaleX,fontName,style);
				this.WriteTextAlignment(output,flags,alignX,alignY);

				// restricted text type and restriction box
				if (flags > 512) {
					// The restricted text type is the number of halvings that bring the flags to
					// 1024 or less. 2048 gives 1, 4096 gives 2, and anything up to 1024 gives 0.
					// It is written only when it changes.
					int		bits = flags;
					shift = 0;
					while(bits > 1024) {
						bits >>= 1;
						shift++;
					}

					if (shift != this.F.D.N) {
						this.F.D.N = (short)shift;
						WriteCommand(output,21824,2);
						WriteWord(output,(ushort)shift);
					}
					LPD.TQ(entity,ref alignPoint);
					// The restriction extents come from TQ, rotated by the matrix angle.
					deltaWidth = cosA * alignPoint.m_x - sinA * alignPoint.m_y;
					deltaHeight = sinA * alignPoint.m_x + cosA * alignPoint.m_y;
				}

				LPD.JG(item,text,text.Length);

				this.WriteTextElement(output,x,y,text,command,(n >= count),rotation + angle,deltaWidth,deltaHeight);

				// The next string is fetched for the following round. Every string after the first
				// is written as append text.
				if (n < count) {
					LPD.DH(entity,n,ref item);
				}

				command = 16576;
			}
		}

		// Write a polyline, or a polygon when the entity is filled.

		private void WritePolyline(VDB output,IntPtr entity,ref Transform transform) {
			// Writes a polyline, or a polygon when the fill-pattern flag is set. All vertices are
			// fetched as x, y, z triples and transformed in place. They are then written as a
			// long-form element, split into partitions as needed.
			if(this.patternPass == 1) {
				this.CheckDashPattern(output,entity,ref transform.Attributes);
			} else {
				int				count = 0;
				LPD.ZE(entity,ref count);
				// ZE gives the vertex count, and each vertex takes three floats, so 5 vertices
				// need 15.
				count *= 3;
				float[]			points = new float[count];
				LPD.AF(entity,points);

				ushort			command;
				int				flags = 0;
				LPD.ME(entity,ref flags);
				if ((flags & AttrFillPattern) == 0) {
					this.WriteLineAttributes(output,entity,ref transform.Attributes);
					command = PolylineCommand;
				} else {
					this.WriteFillAttributes(output,entity,entity,ref transform.Attributes);
					command = PolygonCommand;
				}

				int				pointSize = this.KC() * 2;
				this.WriteCommand(output,command,31);
				int				n;
				int				size = 0;
				// start marks the reserved length word of the first partition.
				int				start = (int)output.GB;
				output.OB(2,RDB.SEEK_CUR);
				for(n = 0;n < count;n += 3) {
					transform.Apply(ref points[n],ref points[n + 1],ref points[n + 2]);

					this.FlushPartition(output,pointSize,ref start,ref size);		// possible overflow write of 0 bytes
					size += this.WriteVdc(output,points[n]);
					size += this.WriteVdc(output,points[n + 1]);
				}
				// always call this for AppendToPartition
				this.FlushPartition(output,0,ref start,ref size);
			}
		}

		/// <summary>
		/// An insertion pushes itself on the attribute stack and writes its referenced entity, so
		/// inherited colours and patterns resolve through it. The referenced entity's own matrix is
		/// concatenated onto the insertion's, which WriteEntity has already applied.
		/// </summary>
		private void WriteInsertion(VDB output,IntPtr entity,ref Transform transform) {
			IntPtr		inserted = IntPtr.Zero;

			transform.Attributes.Push(entity);
			LPD.JF(entity,ref inserted);
			this.WriteEntity(output,inserted,ref transform);
			transform.Attributes.Pop();
		}

		/// <summary>
		/// Writes a raster as a cell array of rows of colour values from WriteColorValue. The first
		/// partition holds the corner points and dimensions. Pixel data follows in one-row
		/// partitions while the remainder is 0x7fff bytes or more, then the rest in one final
		/// partition. Nothing is written in pass 1.
		/// </summary>
		private void WriteRaster(VDB output,IntPtr entity,ref Transform transform) {
			if(this.patternPass == 1) {
				return;
			}

			int				width = 0;
			int				height = 0;

			LPD.EK(entity,ref width);
			LPD.FK(entity,ref height);

			// dimension constraints
			// 0xffff - 4 divided by 3 bytes per pixel + 1 for rounding.
			if (width >= 10922) {
				return;
			}

			WriteCommand(output,16672,31);	// write cell array begin

			int				pixelCount = width * height;
			int				remaining = pixelCount;
			int				cellCount;
			int				length,size;
			int				column;
			int				pixel = 0;
			VRD.KRD			cell = new VRD.KRD();
			ImGearVectorColor[]		pixels = new ImGearVectorColor[pixelCount];

			// The header partition holds three points, then width, height and local colour
			// precision at N bits each, plus the representation word. Bit 15 marks that pixel
			// partitions follow.
			length = 6 * this.KC() + 2 * (this.N >> 3) + (this.N >> 3) + 2;
			length |= 0x8000;
			size = this.WriteWord(output,(ushort)length);				// write number of data bytes (partition)
			LPD.DR(entity,pixels);

			// Corner point
			ImGearVectorPoint3D		point = new ImGearVectorPoint3D();
			LPD.VQ(entity,ref point);
			transform.Apply(ref point.m_x,ref point.m_y,ref point.m_z);
			size += this.WriteVdc(output,point.m_x);
			size += this.WriteVdc(output,point.m_y);

			// Get width
			LPD.BR(entity,ref point);
			transform.Apply(ref point.m_x,ref point.m_y,ref point.m_z);
			size += this.WriteVdc(output,point.m_x);
			size += this.WriteVdc(output,point.m_y);

			// Get height
			LPD.XQ(entity,ref point);
			transform.Apply(ref point.m_x,ref point.m_y,ref point.m_z);
			size += this.WriteVdc(output,point.m_x);
			size += this.WriteVdc(output,point.m_y);

			// output dimensions, local colour precision and packed representation
			size += this.WriteInteger(output,this.N,width);
			size += this.WriteInteger(output,this.N,height);
			size += this.WriteInteger(output,this.N,8);
			size += this.WriteWord(output,1);
			this.WritePad(output,size);

			// Each row is padded to even, so a 5-pixel row of 3-byte colours takes 16 bytes.
			int				rowSize = width * this.ColorSize();
			rowSize += rowSize & 1;
			int				dataSize = rowSize * height;

			// write bytes depending on partition size
			do {
				size = 0;

				// test for overflow
				if (dataSize >= 0x7fff) {
					// While the remaining data is 0x7fff bytes or more, each partition carries one
					// row and sets bit 15. For width 100 and height 200 (rowSize 300, 60000
					// bytes), 91 one-row partitions bring it down to 32700, and the other 109 rows
					// go in the final partition.
					cellCount = width;
					length = rowSize;
					dataSize -= length;
					length |= 0x8000;
					remaining -= cellCount;
				} else {
					cellCount = remaining;
					length = dataSize;
				}
				size += this.WriteWord(output,(ushort)length);

				// write all pixel field bytes
				for(column = 0;column < cellCount;column++) {
					cell.A = pixels[pixel];
					size += this.WriteColorValue(output,ref cell);

					// finished scan line, write the rgb bytes
					if (column % width == width - 1) {
						// Each completed row gets its pad byte, matching the rowSize rounding.
						this.WritePad(output,size);
						size = 0;
					}
					pixel++;
				}
				this.WritePad(output,size);
			} while(pixel < pixelCount);		// if still bits to write, continue
		}

		// this method uses Cartesian equations for parametric, rotated ellipses.
		private float EllipseRadius(float radiusX,float radiusY,float angle) {
			// Returns the distance from the centre of an axis-aligned ellipse to its edge in the
			// given direction. When MC holds for the cosine the y radius is returned, and when it
			// holds for the sine the x radius. Otherwise the formula branches on which squared
			// radius is smaller.
			float			xx = radiusX * radiusX;
			float			yy = radiusY * radiusY;
			float			radius;
			float			cosA = (float)System.Math.Cos(angle);
			float			sinA = (float)System.Math.Sin(angle);
			if (MC(cosA)) {
				radius = radiusY;
			} else if (MC(sinA)) {
				radius = radiusX;
			} else if (xx < yy) {
				radius = (float)System.Math.Sqrt(xx * yy / (xx + sinA * sinA / (cosA * cosA) * (yy - xx)));
			} else {
				radius = (float)System.Math.Sqrt(xx * yy / (yy + cosA * cosA / (sinA * sinA) * (xx - yy)));
			}
			return(radius);
		}

		/// <summary>
		/// Writes a three-point circular arc when NC finds the transformed radii equal, otherwise
		/// an elliptical arc. Sectors and segments use the closed forms with a close type. Closed
		/// arcs and arcs inside a figure take fill attributes, and other arcs take line attributes.
		/// The transform is restored afterwards.
		/// </summary>
		private void WriteArc(VDB output,IntPtr entity,ref Transform transform) {
			if(this.patternPass == 1) {
				this.CheckDashPattern(output,entity,ref transform.Attributes);
			} else {
				Transform		saved = new Transform();
				transform.CopyTo(ref saved);

				float			radiusX = 0,radiusY = 0;
				LPD.XF(entity,ref radiusX);
				LPD.ZF(entity,ref radiusY);

				float			startAngle = 0,endAngle = 0;
				LPD.BG(entity,ref startAngle);
				LPD.DG(entity,ref endAngle);

				// Normalize angles
				while(endAngle < startAngle + 0.000001) {
					// The end angle is pushed past the start by whole turns, so start 3 and end 1
					// give end 7.283.
					endAngle += (float)(2 * System.Math.PI);
				}

				ImGearVectArcCloseType	closeType = ImGearVectArcCloseType.NONE;
				LPD.HG(entity,ref closeType);
				bool			closed = (closeType & ImGearVectArcCloseType.SECTOR) != 0 || (closeType & ImGearVectArcCloseType.SEGMENT) != 0;

				int				length;
				int				size = 0;

				// Vertices
				float			x,y,z;
				// Both radii are measured after transformation by mapping axis points and the
				// centre, so a scaled circle can turn into an ellipse.
				float			centerX = 0,centerY = 0,centerZ = 0;
				float			radius = radiusX < 0 ? -radiusX : radiusX;
				float			majorLength = radius;
				float			minorLength = radiusY;
				transform.Apply(ref centerX,ref centerY,ref centerZ);		// Center

				x = majorLength;
				y = 0;
				z = 0;
				transform.Apply(ref x,ref y,ref z);
				majorLength = (float)System.Math.Sqrt((x - centerX) * (x - centerX) + (y - centerY) * (y - centerY));

				x = 0;
				y = minorLength;
				z = 0;
				transform.Apply(ref x,ref y,ref z);
				minorLength = (float)System.Math.Sqrt((y - centerY) * (y - centerY) + (x - centerX) * (x - centerX));

				if (closed) {
					this.WriteFillAttributes(output,entity,entity,ref transform.Attributes);
				} else if (this.NB != IntPtr.Zero) {
					// Inside a figure the interior comes from the figure held in NB.
					this.WriteFillAttributes(output,entity,this.NB,ref transform.Attributes);
				} else {
					this.WriteLineAttributes(output,entity,ref transform.Attributes);
				}

				// The start and end points are placed on the ellipse at their angles, then
				// transformed.
				float			distance = this.EllipseRadius(radius,radiusY,startAngle);

				// Compute new vertices
				float			startX = (float)System.Math.Cos(startAngle) * distance;
				float			startY = (float)System.Math.Sin(startAngle) * distance;
				distance = this.EllipseRadius(radius,radiusY,endAngle);
				float			endX = (float)System.Math.Cos(endAngle) * distance;
				float			endY = (float)System.Math.Sin(endAngle) * distance;

				z = 0;
				transform.Apply(ref startX,ref startY,ref z);
				z = 0;
				transform.Apply(ref endX,ref endY,ref z);

				int			clockwise = 0;
				LPD.FG(entity,ref clockwise);

				if (NC(majorLength,minorLength)) {
					// Circular arc by three points
					if (clockwise != 0) {
						// Clockwise arcs move the start a full turn past the end, so the mid angle
						// lies on the clockwise side. Start 0 and end π/2 become start 2π, giving
						// middle 5π/4. Counter-clockwise arcs already have the end above the
						// start.
						while(startAngle < endAngle) {
							startAngle += (float)(2 * System.Math.PI);
						}
					} else {
						while(startAngle > endAngle) {
							endAngle += (float)(2 * System.Math.PI);
						}
					}

					float	middle = (startAngle + endAngle) / 2;
					float	middleX = radiusX * (float)System.Math.Cos(middle);
					float	middleY = radiusX * (float)System.Math.Sin(middle);
					z = 0;
					transform.Apply(ref middleX,ref middleY,ref z);

					if (closed) {
						// Three points at 2*KC() bytes each, plus 2 for the close type word when
						// the arc is closed.
						length = 2 * this.KC() + 2 * this.KC() + 2 * this.KC() + 2;
						WriteCommand(output,16832,31);		// write arc 3 point close begin
					} else {
						length = 2 * this.KC() + 2 * this.KC() + 2 * this.KC();
						WriteCommand(output,16800,31);		// write arc 3 point begin
					}

					WriteWord(output,(ushort)length);
					size += WriteVdc(output,startX);
					size += WriteVdc(output,startY);
					size += WriteVdc(output,middleX);
					size += WriteVdc(output,middleY);
					size += WriteVdc(output,endX);
					size += WriteVdc(output,endY);
					if (closed) {
						// write closure type (pie, chord)
						size += WriteWord(output,(ushort)(((closeType & ImGearVectArcCloseType.SECTOR) != 0) ? 0 : 1));
					}
				} else {
					// Start and end become vectors relative to the centre for the elliptical form.
					startX -= centerX;
					startY -= centerY;
					endX -= centerX;
					endY -= centerY;

					if (closed) {
						length = 2 * this.KC() + 2 * this.KC() + 2 * this.KC() + 2 * this.KC() + 2 * this.KC() + 2;
						WriteCommand(output,16992,31);	// write elliptical arc close begin
					} else {
						length = 2 * this.KC() + 2 * this.KC() + 2 * this.KC() + 2 * this.KC() + 2 * this.KC();
						WriteCommand(output,16960,31);	// write elliptical arc begin
					}

					WriteWord(output,(ushort)length);
					size += WriteVdc(output,centerX);
					size += WriteVdc(output,centerY);

					if (clockwise != 0) {
						// A clockwise arc flips the first conjugate diameter.
						radiusX = -radiusX;
					}
					x = radiusX;
					y = 0;
					z = 0;
					transform.Apply(ref x,ref y,ref z);
					size += WriteVdc(output,x);
					size += WriteVdc(output,y);

					x = 0;
					y = radiusY;
					z = 0;
					transform.Apply(ref x,ref y,ref z);
					size += WriteVdc(output,x);
					size += WriteVdc(output,y);

					size += WriteVdc(output,startX);
					size += WriteVdc(output,startY);
					size += WriteVdc(output,endX);
					size += WriteVdc(output,endY);
					if (closed) {
						size += WriteWord(output,(ushort)(((closeType & ImGearVectArcCloseType.SECTOR) != 0) ? 0 : 1));
					}
				}
				this.WritePad(output,size);

				transform.CopyFrom(ref saved);
			}
		}

		// WriteEllipse - Write ellipse with major/minor axes.

		private void WriteEllipse(VDB output,IntPtr entity,ref Transform transform) {
			// Writes a full ellipse with fill attributes. When NC finds the transformed radii
			// equal it writes a circle element with the centre and radius. Otherwise it writes an
			// ellipse element with the centre and the end points of two conjugate diameters. The
			// transform is restored afterwards.
			if(this.patternPass == 1) {
				this.CheckDashPattern(output,entity,ref transform.Attributes);
			} else {
				Transform		saved = new Transform();
				transform.CopyTo(ref saved);

				float			radiusX = 0;
				float			radiusY = 0;
				int				length;
				int				size = 0;
				LPD.TF(entity,ref radiusX);
				LPD.VF(entity,ref radiusY);

				float			x,y,z;

				// Get major/minor vertices and center
				float			centerX = 0,centerY = 0,centerZ = 0;
				float			radius = radiusX < 0 ? -radiusX : radiusX;
				float			majorLength = radius;
				float			minorLength = radiusY;
				transform.Apply(ref centerX,ref centerY,ref centerZ);			// Center

				x = majorLength;											// Major vertex
				y = 0;
				z = 0;
				transform.Apply(ref x,ref y,ref z);

				majorLength = (float)System.Math.Sqrt((x - centerX) * (x - centerX) + (y - centerY) * (y - centerY));

				x = 0;														// Minor vertex
				y = minorLength;
				z = 0;
				transform.Apply(ref x,ref y,ref z);
				minorLength = (float)System.Math.Sqrt((y - centerY) * (y - centerY) + (x - centerX) * (x - centerX));

				this.WriteFillAttributes(output,entity,entity,ref transform.Attributes);

				bool			isCircle = NC(majorLength,minorLength);
				if (isCircle) {
					// A circle takes the centre plus one radius, 3*KC() bytes; an ellipse takes
					// three points, 6*KC() bytes.
					length = 2 * this.KC() + this.KC();					// center plus radius
					WriteCommand(output,16768,31);						// write circle
				} else {
					length = 2 * this.KC() + 2 * this.KC() + 2 * this.KC();	// sum vertices
					WriteCommand(output,16928,31);						// write ellipse
				}

				WriteWord(output,(ushort)length);
				size += WriteVdc(output,centerX);
				size += WriteVdc(output,centerY);

				if (isCircle) {
					size += WriteVdc(output,majorLength);
				} else {								// write conjugate diameter end points
					x = radius;
					y = 0;
					z = 0;
					transform.Apply(ref x,ref y,ref z);
					size += WriteVdc(output,x);
					size += WriteVdc(output,y);

					x = 0;
					y = radiusY;
					z = 0;
					transform.Apply(ref x,ref y,ref z);
					size += WriteVdc(output,x);
					size += WriteVdc(output,y);
				}

				this.WritePad(output,size);				// write zero pad if odd number of bytes

				transform.CopyFrom(ref saved);
			}
		}

		/// <summary>
		/// Pass 1 registers the dash pattern. Pass 2 writes line attributes, then the curve through
		/// WriteNurbsData with the poles, knots and degree taken from the entity.
		/// </summary>
		private void WriteNurbsCurve(VDB output,IntPtr entity,ref Transform transform) {
			IntPtr			poles = IntPtr.Zero;
			IntPtr			knots = IntPtr.Zero;
			int				degree = 0;

			if(this.patternPass == 1) {
				this.CheckDashPattern(output,entity,ref transform.Attributes);
			} else {
				this.WriteLineAttributes(output,entity,ref transform.Attributes);

				Transform		saved = new Transform();
				transform.CopyTo(ref saved);

				LPD.GI(entity,ref poles);
				LPD.HI(entity,ref knots);
				LPD.KI(entity,ref degree);
				this.WriteNurbsData(output,poles,knots,degree,ref transform);

				transform.CopyFrom(ref saved);
			}
		}

		/// <summary>
		/// Writes a cubic Bezier chain as a polybezier element. Only dimension 3 is accepted, with
		/// either 4 points (one span) or 4 + 3k points (k more spans sharing end points). So 7 and
		/// 10 points qualify, while 5 writes nothing. The continuity indicator is 1 for a single
		/// span and 2 otherwise.
		/// </summary>
		private void WriteBezierCurve(VDB output,IntPtr entity,ref Transform transform) {
			int					dimension = 0;
			int					count = 0;
			ImGearVectorPoint3D	point = new ImGearVectorPoint3D();
			point.m_z = 0;

			if(this.patternPass == 1) {
				this.CheckDashPattern(output,entity,ref transform.Attributes);
			} else {
				// Fetch dimension/span
				LPD.EI(entity,ref dimension);
				if (dimension != 3) {
					return;
				}

				LPD.VH(entity,ref count);
				int				continuity;
				if (count == 4) {
					continuity = 1;					// single span
				} else if ((count > 4) && (((count - 4) % 3) == 0)) {
					continuity = 2;					// several cubic segments
				} else {
					return;						// bail out without writing
				}

				int				size = 0;
				Transform		saved = new Transform();
				transform.CopyTo(ref saved);
				this.WriteLineAttributes(output,entity,ref transform.Attributes);

				// write bezier partition
				this.WriteCommand(output,17216,31);
				int				start = (int)output.GB;
				output.OB(2,RDB.SEEK_CUR);
				// The continuity indicator at Q bits follows the reserved length word and counts
				// toward the first partition's size.
				size = this.WriteInteger(output,this.Q,continuity);

				// points
				for(int n = 0;n < count;n++) {
					LPD.YH(entity,n,ref point);

					this.WritePartitionPoint(output,point,ref start,ref size,ref transform);
				}

				// flush partition
				this.FlushPartition(output,0,ref start,ref size);
				transform.CopyFrom(ref saved);
			}
		}

		/// <summary>
		/// Draws a surface's control net as polylines: one per u row through all v points, then one
		/// per v column through all u points. A 3 by 4 net gives three four-point and four
		/// three-point polylines. Each polyline is its own partitioned element.
		/// </summary>
		private void WriteNurbsSurface(VDB output,IntPtr entity,ref Transform transform) {
			ImGearVectorPoint3DEx	point = new ImGearVectorPoint3DEx();
			if(this.patternPass == 1) {
				this.CheckDashPattern(output,entity,ref transform.Attributes);
			} else {
				// Pick up dimensions
				int				uCount = 0,vCount = 0;
				this.WriteLineAttributes(output,entity,ref transform.Attributes);

				int				u,v;
				int				pointSize = this.KC() * 2;
				int				size = 0;
				int				start;

				LPD.FJ(entity,ref uCount);
				LPD.GJ(entity,ref vCount);

				// Partition in u
				for(u = 0;u < uCount;u++) {
					// Each row starts its own long-form polyline with a freshly reserved length
					// word.
					this.WriteCommand(output,PolylineCommand,31);			// 2D polyline writing tag
					size = 0;
					start = (int)output.GB;
					output.OB(2,RDB.SEEK_CUR);
					for(v = 0;v < vCount;v++) {
						LPD.HJ(entity,u,v,ref point);
						this.FlushPartition(output,pointSize,ref start,ref size);
						float			x = point.m_x;
						float			y = point.m_y;
						float			z = point.m_z;
						transform.Apply(ref x,ref y,ref z);
						size += this.WriteVdc(output,x);
						size += this.WriteVdc(output,y);
					}
					this.FlushPartition(output,0,ref start,ref size);	// force to close partition
				}

				// Partition in v
				for(v = 0;v < vCount;v++) {
					this.WriteCommand(output,PolylineCommand,31);			// 2D polyline writing tag
					size = 0;
					start = (int)output.GB;
					output.OB(2,RDB.SEEK_CUR);
					for(u = 0;u < uCount;u++) {
						this.FlushPartition(output,pointSize,ref start,ref size);
						LPD.HJ(entity,u,v,ref point);
						float			x = point.m_x;
						float			y = point.m_y;
						float			z = point.m_z;
						transform.Apply(ref x,ref y,ref z);
						size += this.WriteVdc(output,x);
						size += this.WriteVdc(output,y);
					}
					this.FlushPartition(output,0,ref start,ref size);	// force to close partition
				}
			}
		}

		// WriteViewport - write clip rectangle and entities inside it.

		private void WriteViewport(VDB output,IntPtr viewport,ref Transform transform) {
			// In pass 2, writes a clip rectangle from the transformed clip corners and extends the
			// transform so the view region maps into the clip region. The added steps are:
			// translate to the clip centre, scale, rotate by the viewport's 3x3, and translate by
			// minus the view centre. The content is written in both passes. When it is a block,
			// members whose symbol is in the viewport's object list are left out.
			int				length = 4 * this.KC();
			Transform		saved = new Transform();
			if(this.patternPass != 1) {
				transform.CopyTo(ref saved);

				ImGearVectorPoint3D	clipMin,clipMax,viewMin,viewMax;
				clipMin = new ImGearVectorPoint3D(); clipMax = new ImGearVectorPoint3D(); viewMin = new ImGearVectorPoint3D(); viewMax = new ImGearVectorPoint3D();
				LPD.JQ(viewport,ref clipMin);
				LPD.LQ(viewport,ref clipMax);
				LPD.NQ(viewport,ref viewMin);
				LPD.PQ(viewport,ref viewMax);

				float			scaleX,scaleY;
				// A view with zero width or height keeps scale 1. Otherwise the scale is clip size
				// over view size, so clip 0..50 over view 0..100 gives 0.5.
				if (NC(viewMin.m_x,viewMax.m_x) || NC(viewMin.m_y,viewMax.m_y)) {
					scaleX = scaleY = 1;
				} else {
					scaleX = (clipMax.m_x - clipMin.m_x) / (viewMax.m_x - viewMin.m_x);
					scaleY = (clipMax.m_y - clipMin.m_y) / (viewMax.m_y - viewMin.m_y);
				}

				float			centerX = (clipMax.m_x + clipMin.m_x) / 2;
				float			centerY = (clipMax.m_y + clipMin.m_y) / 2;

				float			x1 = clipMin.m_x;
				float			y1 = clipMin.m_y;
				float			z1 = clipMin.m_z;
				float			x2 = clipMax.m_x;
				float			y2 = clipMax.m_y;
				float			z2 = clipMax.m_z;

				// The clip corners are transformed before the viewport's own mapping is added.
				transform.Apply(ref x1,ref y1,ref z1);
				transform.Apply(ref x2,ref y2,ref z2);
				transform.Translate(centerX,centerY,0);
				transform.Scale(scaleX,scaleY,1);

				IntPtr			rotationMatrix = IntPtr.Zero;
				float[]			rotation = new float[9];
				LPD.TK(viewport,ref rotationMatrix);
				LPD.Y(rotationMatrix,rotation);
				transform.Rotate(rotation);

				centerX = (viewMax.m_x + viewMin.m_x) / 2;
				centerY = (viewMax.m_y + viewMin.m_y) / 2;
				transform.Translate(-centerX,-centerY,0);

				this.WriteCommand(output,12448,31);			// clip rectangle
				this.WriteWord(output,(ushort)length);

				// write window 2D coords
				this.WriteVdc(output,x1);
				this.WriteVdc(output,y1);
				this.WriteVdc(output,x2);
				this.WriteVdc(output,y2);
			}

			IntPtr					content = IntPtr.Zero;
			ImGearVectEntities		type = ImGearVectEntities.UNKNOWN;
			LPD.UK(viewport,ref content);
			if (content != IntPtr.Zero) {
				LPD.AE(content,ref type);
				if (type == ImGearVectEntities.BLOCK) {
					IntPtr		collection = IntPtr.Zero;
					IntPtr		objects = IntPtr.Zero;
					int			count = 0;
					int			objectCount = 0;

					LPD.GF(content,ref collection);		// fetch collection from block
					// remove items found in object list
					LPD.BF(collection,ref count);
					// Each member's symbol is compared with the object list's entries by handle.
					LPD.WK(viewport,ref objects);
					LPD.DD(objects,ref objectCount);
					for(int n = 0;n < count;n++) {
						IntPtr		item = IntPtr.Zero;
						LPD.EF(collection,n,ref item);
						if (viewport != IntPtr.Zero) {
							IntPtr		symbol = IntPtr.Zero;
							LPD.DE(item,ref symbol);

							// if item has FID write it only if it is not in the object list of the viewport
							if (symbol != IntPtr.Zero) {
								int		m;
								for(m = 0;m < objectCount;m++) {
									IntPtr		found = IntPtr.Zero;
									LPD.AD(objects,m,ref found);				// get entity by fid
									if (symbol == found) {
										break;
									}
								}
								if (m >= objectCount) {					// write only if not found
									this.WriteEntity(output,item,ref transform);
								}
							} else {			// no fid, write it
								this.WriteEntity(output,item,ref transform);
							}
						}
					}
				} else {			// just take it as is
					this.WriteEntity(output,content,ref transform);
				}
			}

			// The transform was saved only in pass 2, so it is restored only then.
			if (this.patternPass != 1) {
				transform.CopyFrom(ref saved);
			}
		}

		// WriteFigure - write each entity in the group.

		private void WriteFigure(VDB output,IntPtr figure,ref Transform transform) {
			// Writes a figure's groups in turn, each a collection selected with WJ and fetched
			// with UJ. NB holds the figure while its members are written, so arcs, connections and
			// polygon sets can take its fill attributes. Pass 2 wraps the groups in begin and end
			// figure, with a new region between groups. Afterwards the group index returns to 0
			// and NB to IntPtr.Zero.
			IntPtr			collection = IntPtr.Zero;
			int				count = 0;		// resident entities in the group
			LPD.VJ(figure,ref count);

			this.NB = figure;			// this pointer is non NULL when parsing grouped entities.

			if (this.patternPass == 1) {
				for(int n = 0;n < count;n++) {
					LPD.WJ(figure,n);
					LPD.UJ(figure,ref collection);
					this.WriteCollection(output,collection,ref transform);
				}

				LPD.WJ(figure,0);				// restore group index
				this.NB = IntPtr.Zero;			// mark as root object
			} else {
				this.WriteFillAttributes(output,figure,figure,ref transform.Attributes);

				// write start
				WriteCommand(output,256,0);		// begin figure

				for(int n = 0;n < count;n++) {
					LPD.WJ(figure,n);

					if (n > 0) {
						WriteCommand(output,12608,0);	// new region
					}

					LPD.UJ(figure,ref collection);
					this.WriteCollection(output,collection,ref transform);
				}

				LPD.WJ(figure,0);			// restore group index
				this.NB = IntPtr.Zero;

				WriteCommand(output,288,0);		// end figure
			}
		}

		// WriteConnection - write the parent figure's attributes and a connection tag.

		private void WriteConnection(VDB output,IntPtr entity,ref Transform transform) {
			// Acts only inside a figure, when NB is set. Pass 1 registers the dash pattern; pass 2
			// writes the figure's fill attributes and a connection element with no parameters.
			if (this.NB == IntPtr.Zero) {				// only write when parenting another entity
				return;
			}

			if(this.patternPass == 1) {
				this.CheckDashPattern(output,entity,ref transform.Attributes);
			} else {
				// pull up the parent and write it.
				IntPtr		parent = this.NB;
				this.WriteFillAttributes(output,parent,parent,ref transform.Attributes);

				// write tag
				WriteCommand(output,17056,0);
			}
		}

		// WritePolygonSet - write polygons with edge flags.

		private void WritePolygonSet(VDB output,IntPtr entity,ref Transform transform) {
			// Writes a polygon set in one long-form element: every vertex of every polyline as an
			// x, y point plus an edge flag word. Interior attributes come from the enclosing
			// figure when there is one. Flags are 0 or 1 (invisible or visible) inside a polyline,
			// and 2 or 3 on its last vertex to close that polygon. A triangle with visible edges
			// gives 1, 1, 3.
			if(this.patternPass == 1) {
				this.CheckDashPattern(output,entity,ref transform.Attributes);
			} else {
				// pull up the parent and write it.
				this.WriteFillAttributes(output,entity,this.NB == IntPtr.Zero ? entity : this.NB,ref transform.Attributes);

				// write start
				WriteCommand(output,16640,31);
				int		start = (int)output.GB;
				output.OB(2,RDB.SEEK_CUR);
				int		pointSize = this.KC() * 2;
				ImGearVectorVertex	vertex = new ImGearVectorVertex();
				int		vertexCount = 0;
				int		polylineCount = 0;
				int		size = 0;
				ushort	edgeFlag;
				IntPtr	polyline = IntPtr.Zero;
				int		invisible = 0;

				LPD.RF(entity,ref polylineCount);
				for(int n = 0;n < polylineCount;n++) {
					LPD.SF(entity,n);
					LPD.QF(entity,ref polyline);

					// get vertex count for linear polyline
					LPD.LC(polyline,ref vertexCount);
					for(int m = 0;m < vertexCount;m++) {
						// Partition write
						this.FlushPartition(output,pointSize + 2,ref start,ref size);

						// Room was checked for the point plus its two-byte flag.
						LPD.AQ(polyline,m,ref vertex);
						float		x = vertex.m_point.m_x;
						float		y = vertex.m_point.m_y;
						float		z = vertex.m_point.m_z;

						transform.Apply(ref x,ref y,ref z);
						size += this.WriteVdc(output,x);
						size += this.WriteVdc(output,y);
						LPD.DQ(polyline,m,ref invisible);
						if (m < vertexCount - 1) {
							edgeFlag = (ushort)(invisible != 0 ? 0 : 1);		// invisible : visible
						} else {
							edgeFlag = (ushort)(invisible != 0 ? 2 : 3);		// close invisible : close visible
						}
						size += WriteWord(output,edgeFlag);
					}
				}

				// always call this for AppendToPartition
				this.FlushPartition(output,0,ref start,ref size);
			}
		}

		/// <summary>
		/// Draws a surface grid as polylines after writing line attributes. One polyline runs along
		/// each row through every column, then one along each column through every row. Each is a
		/// separate partitioned element.
		/// </summary>
		private void WriteEasySurface(VDB output,IntPtr entity,ref Transform transform) {
			ImGearVectorPoint3D	point = new ImGearVectorPoint3D();

			if(this.patternPass == 1) {
				this.CheckDashPattern(output,entity,ref transform.Attributes);
			} else {
				int		rows = 0,columns = 0;
				this.WriteLineAttributes(output,entity,ref transform.Attributes);

				int		pointSize = this.KC() * 2;
				int		size = 0,start,row,column;
				float	x,y,z;

				// Write rows (u)
				LPD.PH(entity,ref rows);
				LPD.QH(entity,ref columns);
				for(row = 0;row < rows;row++) {
					WriteCommand(output,PolylineCommand,31);			// 2D polyline writing tag
					size = 0;
					start = (int)output.GB;
					output.OB(2,RDB.SEEK_CUR);
					for(column = 0;column < columns;column++) {
						this.FlushPartition(output,pointSize,ref start,ref size);

						LPD.FR(entity,row,column,ref point);
						x = point.m_x;
						y = point.m_y;
						z = point.m_z;
						transform.Apply(ref x,ref y,ref z);
						size += WriteVdc(output,x);
						size += WriteVdc(output,y);
					}
					this.FlushPartition(output,0,ref start,ref size);	// force to close partition
				}

				// Partition in v
				for(column = 0;column < columns;column++) {
					WriteCommand(output,PolylineCommand,31);			// 2D polyline writing tag
					size = 0;
					start = (int)output.GB;
					output.OB(2,RDB.SEEK_CUR);
					for(row = 0;row < rows;row++) {
						this.FlushPartition(output,pointSize,ref start,ref size);
						LPD.FR(entity,row,column,ref point);
						x = point.m_x;
						y = point.m_y;
						z = point.m_z;
						transform.Apply(ref x,ref y,ref z);
						size += WriteVdc(output,x);
						size += WriteVdc(output,y);
					}
					this.FlushPartition(output,0,ref start,ref size);	// force to close partition
				}
			}
		}

		/// <summary>
		/// Writes a shell from its face list, where each face is a vertex count followed by that
		/// many vertex indices; negative counts use their absolute value. Filled shells write one
		/// polygon per face. Unfilled shells write each face edge, closing back to the first
		/// vertex, as a two-point polyline when HL reports it visible. Edges are numbered across
		/// all faces in list order.
		/// </summary>
		private void WriteShell(VDB output,IntPtr entity,ref Transform transform) {
			if(this.patternPass == 1) {
				this.CheckDashPattern(output,entity,ref transform.Attributes);
			} else {
				ushort			command;
				int				flags = 0;
				LPD.ME(entity,ref flags);
				if ((flags & AttrFillPattern) == 0) {
					this.WriteLineAttributes(output,entity,ref transform.Attributes);
					command = PolylineCommand;
				} else {
					this.WriteFillAttributes(output,entity,entity,ref transform.Attributes);
					command = PolygonCommand;
				}

				int					pointSize = this.KC() * 2;
				int					size = 0;
				int					start;
				int					n;
				ImGearVectorPoint3D	point = new ImGearVectorPoint3D();

				// Walk the face list
				int		listSize = 0;
				LPD.BL(entity,ref listSize);
				int		edge = 0;
				int		visible = 0;
				int		vertex = 0;
				int		index = 0;
				while(index < listSize) {
					// index walks the face list. For [3, 0, 1, 2, -4, 2, 3, 4, 5] the first face
					// is 0, 1, 2 and the second is 2, 3, 4, 5, with its edges numbered 3 to 6.
					int		count = 0;
					LPD.EL(entity,index,ref count);
					if (count < 0) {
						count = -count;
					}
					index++;

					if (command == PolygonCommand) {
						this.WriteCommand(output,command,31);
						size = 0;
						start = (int)output.GB;
						output.OB(2,RDB.SEEK_CUR);
						for(n = 0;n < count;n++) {
							LPD.EL(entity,index + n,ref vertex);
							LPD.CL(entity,vertex,ref point);
							transform.Apply(ref point.m_x,ref point.m_y,ref point.m_z);
							this.FlushPartition(output,pointSize,ref start,ref size);
							size += this.WriteVdc(output,point.m_x);
							size += this.WriteVdc(output,point.m_y);
						}
						index += count;
						this.FlushPartition(output,0,ref start,ref size);
					} else {
						// get first index
						int		first = 0;
						LPD.EL(entity,index,ref first);
						int		previous = first;

						for(n = 1;n <= count;n++) {
							int		next = 0;
							if (n < count) {
								LPD.EL(entity,index + n,ref next);
							} else {
								// The last edge of a face returns to its first vertex.
								next = first;
							}

							LPD.HL(entity,edge,ref visible);
							if (visible != 0) {
								this.WriteCommand(output,PolylineCommand,pointSize * 2);

								// First is polyline beginning
								LPD.CL(entity,previous,ref point);
								transform.Apply(ref point.m_x,ref point.m_y,ref point.m_z);
								size += this.WriteVdc(output,point.m_x);
								size += this.WriteVdc(output,point.m_y);

								// Second is polyline ending
								LPD.CL(entity,next,ref point);
								transform.Apply(ref point.m_x,ref point.m_y,ref point.m_z);
								size += this.WriteVdc(output,point.m_x);
								size += this.WriteVdc(output,point.m_y);

								// Flush buffer
								WritePad(output,size);
							}

							previous = next;
							edge++;
						}
						index += count;
					}
				}
			}
		}

		/// <summary>
		/// Writes the four corner points of a solid entity as one polyline, or as a polygon when
		/// the fill-pattern flag is set.
		/// </summary>
		private void WriteSolid(VDB output,IntPtr entity,ref Transform transform) {
			if(this.patternPass == 1) {
				this.CheckDashPattern(output,entity,ref transform.Attributes);
			} else {
				ushort			command;
				int				flags = 0;
				LPD.ME(entity,ref flags);
				if ((flags & AttrFillPattern) == 0) {
					this.WriteLineAttributes(output,entity,ref transform.Attributes);
					command = PolylineCommand;
				} else {
					this.WriteFillAttributes(output,entity,entity,ref transform.Attributes);
					command = PolygonCommand;
				}

				int					n;
				ImGearVectorPoint3D	point = new ImGearVectorPoint3D();
				int					pointSize = this.KC() * 2;				// constant for the size of the partition

				this.WriteCommand(output,command,31);			// write polyline or polygon tag

				// get the corner points (remember that they are in object (M) space)
				int		size = 0;
				int		start = (int)output.GB;
				output.OB(2,RDB.SEEK_CUR);
				for(n = 0;n < 4;n++) {
					// Get and transform the point
					LPD.NF(entity,n,ref point);
					transform.Apply(ref point.m_x,ref point.m_y,ref point.m_z);

					this.FlushPartition(output,pointSize,ref start,ref size);
					size += this.WriteVdc(output,point.m_x);
					size += this.WriteVdc(output,point.m_y);
				}
				// always call this for AppendToPartition
				this.FlushPartition(output,0,ref start,ref size);
			}
		}

		/// <summary>
		/// Holds the accumulated 4x4 transform and the attribute stack. Each combining method
		/// builds its operand and passes it with Matrix to CGMReader.SC, which writes the product
		/// back into Matrix. CopyTo and CopyFrom move only the matrix, so saving and restoring a
		/// transform leaves the attribute stack to Push and Pop.
		/// </summary>
		class Transform {
			public float[]			Matrix = new float[16];					// xform matrix
			public AttributeStack	Attributes = new AttributeStack();		// attribute/xform stack (for SPD)

			/// <summary>
			/// Starts as the identity in the elements Apply reads: 1 on the diagonal and 0
			/// translation.
			/// </summary>
			public Transform() {
				Array.Clear(this.Matrix,0,this.Matrix.Length);
				this.Matrix[0] = this.Matrix[5] = this.Matrix[10] = (float)1;
			}

			/// <summary>
			/// Combines the entity's own matrix, fetched with VE, into the current one.
			/// </summary>
			public void Concatenate(IntPtr entity) {
				float[]			matrix = new float[16];
				LPD.VE(entity,matrix);
				CGMReader.SC(this.Matrix,matrix,this.Matrix);
			}

			public void CopyTo(ref Transform target) {
				Array.Copy(this.Matrix,0,target.Matrix,0,this.Matrix.Length);
			}

			public void CopyFrom(ref Transform source) {
				Array.Copy(source.Matrix,0,this.Matrix,0,this.Matrix.Length);
			}

			/// <summary>
			/// Maps a point in place through the linear part and the translation in elements 12 to
			/// 14. z is computed as well, but callers write only x and y.
			/// </summary>
			public void Apply(ref float x,ref float y,ref float z) {
				float			x0 = x;
				float			y0 = y;
				float			z0 = z;
				x = this.Matrix[0] * x0 + this.Matrix[4] * y0 + this.Matrix[8] * z0 + this.Matrix[12];
				y = this.Matrix[1] * x0 + this.Matrix[5] * y0 + this.Matrix[9] * z0 + this.Matrix[13];
				z = this.Matrix[2] * x0 + this.Matrix[6] * y0 + this.Matrix[10] * z0 + this.Matrix[14];
			}

			/// <summary>
			/// The rotation array is read row by row: rotation[0..2] go to elements 0, 4 and 8, the
			/// first row in this layout.
			/// </summary>
			public void Rotate(float[] rotation) {
				float[]			matrix = new float[16];
				Array.Clear(matrix,0,matrix.Length);
				matrix[0] = rotation[0]; matrix[4] = rotation[1]; matrix[8] = rotation[2];
				matrix[1] = rotation[3]; matrix[5] = rotation[4]; matrix[9] = rotation[5];
				matrix[2] = rotation[6]; matrix[6] = rotation[7]; matrix[10] = rotation[8];
				matrix[15] = 1;
				CGMReader.SC(this.Matrix,matrix,this.Matrix);
			}

			public void Multiply(float[] matrix) {
				CGMReader.SC(this.Matrix,matrix,this.Matrix);
			}

			/// <summary>
			/// Combines a diagonal scale, so Scale(0.5, 0.5, 1) halves x and y.
			/// </summary>
			public void Scale(float x,float y,float z) {
				float[]			matrix = new float[16];
				Array.Clear(matrix,0,matrix.Length);
				matrix[0] = x;
				matrix[5] = y;
				matrix[10] = z;
				matrix[15] = 1;
				CGMReader.SC(this.Matrix,matrix,this.Matrix);
			}

			/// <summary>
			/// Combines a translation stored in elements 12 to 14.
			/// </summary>
			public void Translate(float x,float y,float z) {
				float[]			matrix = new float[16];
				Array.Clear(matrix,0,matrix.Length);
				matrix[0] = matrix[5] = matrix[10] = matrix[15] = 1;
				matrix[12] = x;
				matrix[13] = y;
				matrix[14] = z;
				CGMReader.SC(this.Matrix,matrix,this.Matrix);
			}
		}

		/// <summary>
		/// Growable stack of entity handles for inherited-attribute lookups, which read it from
		/// Count() - 1 downward.
		/// </summary>
		class AttributeStack {
			private IntPtr[]		items;
			private int				count;

			public AttributeStack() {
			}

			public void Push(IntPtr item) {
				// Allocate more space
				if ((this.items == null) || (count == this.items.Length)) {
					// When the array is full it grows by ten slots and keeps its contents.
					IntPtr[]		larger = new IntPtr[count + 10];		// 10 attributes is more than enough
					if (this.items != null) {
						Array.Copy(this.items,0,larger,0,count);
					}
					this.items = larger;
				}
				this.items[count++] = item;
			}

			/// <summary>
			/// Only lowers the count, and a later Push overwrites the slot. Every Push in this
			/// writer is paired with a Pop after the nested writes.
			/// </summary>
			public void Pop() {
				count--;
			}

			public int Count() {
				return(count);
			}

			/// <summary>
			/// Indices 0 to Count() - 1 are live, and 0 is the oldest push.
			/// </summary>
			public IntPtr Get(int index) {
				return(this.items[index]);
			}
		}		// class AttributeStack
	}		// class CGMWriter
} 		// namespace A
