/*
 * Parses a metafile laid out in the CGM binary encoding and builds vector entities for one chosen
 * picture through LPD calls. TC probes the opening elements to accept a file, UC counts elements
 * of type 96, and VC drives ParseTables. ParseTables reads each 16-bit element header, dispatches
 * on its type, then realigns to the next element. Parameters come through a bit reader (ReadBits,
 * with bit offset I) sized by the precision fields M, N, O, P, Q, S and T, so IC must run before
 * any reading. Attribute readers write F, or G while K is set, and NB holds the open figure.
 */
using System;
using System.Collections;
using ImageGear.Core;
using ImageGear.Formats.Vector.Internal;

namespace A 
{
	class CGMReader : VRD
	{
		/// <summary>
		/// Holds VRD.KRD colours added and removed by ReadTransparentColour; RC searches it, and
		/// ReadCellArray gives any matching cell an alpha of 0.
		/// </summary>
		public ArrayList CC = new System.Collections.ArrayList();

		public	 CGMReader(IntPtr gear_vect_page, int file_size) : base(gear_vect_page, file_size){}

		/// <summary>
		/// Returns the position of the first entry in CC that matches color, or -1 when none does.
		/// Callers pass FB as aIndex. When it is 0 only the B fields are compared; otherwise only
		/// the red, green and blue parts of A, so alpha never affects a match. With CC holding
		/// index colours 5 and 9 and color.B equal to 9, the result is 1.
		/// </summary>
		public int RC(int aIndex, ref VRD.KRD color) {
			int i=0;
			if (aIndex==0) {
				foreach (VRD.KRD c in CC) {
					if (color.B==c.B) {
						return i;
					}
					i++;
				}
			}
			else {
				foreach (VRD.KRD c in CC) {
					if (color.A.m_r==c.A.m_r && color.A.m_g==c.A.m_g
						&& color.A.m_b==c.A.m_b) {
						return i;
					}
					i++;
				}
			}
			return -1;
		}

		/// <summary>
		/// Multiplies two 4×4 matrices stored column by column and writes first × second into
		/// result. Element (row r, column c) sits at index c*4+r, so tempM[col+4*k] is row col of
		/// first times column k of second. The product is built in tempM and copied at the end,
		/// which lets result be the same array as first or second, as InsertBlock does. With first
		/// the identity, result becomes a copy of second.
		/// </summary>
		public static void SC(float[] first,float[] second,float[] result) {
			float[] tempM=new float[16];
			for (int col=0;col<4;col++) {
				tempM[col]=first[col]*second[0]+first[col+4]*second[1]
					+first[col+8]*second[2]+first[col+12]*second[3];
				tempM[col+4]=first[col]*second[4]+first[col+4]*second[5]
					+first[col+8]*second[6]+first[col+12]*second[7];
				tempM[col+8]=first[col]*second[8]+first[col+4]*second[9]
					+first[col+8]*second[10]+first[col+12]*second[11];
				tempM[col+12]=first[col]*second[12]+first[col+4]*second[13]
					+first[col+8]*second[14]+first[col+12]*second[15];
			}
			Array.Copy(tempM,0,result,0,tempM.Length);
		}

		/// <summary>
		/// Resets the decoder to its starting state after base.IC. It sets the precision fields and
		/// modes later read by ReadInt, ReadReal, ReadCoord and ReadColor, the default attribute
		/// values in G, and I = 7, which ReadBits treats as the top bit of a byte. The assignments
		/// must come before SetDefaultExtent, which reads R, U, V and W, and before
		/// SetColorEnvirons, which reads FB and DB.
		/// </summary>
		public override void IC() {
			base.IC();
			CB			=	1;
			R			=	0;
			DB			=	1;
			EB			=	63;
			U			=	1;
			W			=	0;
			V			=	1;
			X			=	0;
			G.C.A		=	1;
			G.C.B		=	1;
			G.C.H		=	1;
			G.C.F		=	0;
			G.C.E		=	4;
			G.B.A		=	1;
			G.D.B		=	1;
			G.D.A		=	0.0f;
			G.D.E		=	0;
			G.D.N		=	-1;
			G.D.O		=	0.0f;
			G.D.C.A.m_a	=	255;
			G.E.A		=	1;
			G.E.B		=	3;
			M			=	2;
			N			=	16;
			O			=	8;
			P			=	8;
			Q			=	16;
			T			=	2;
			S			=	16;
			I			=	7;
			// F starts from G. SetDefaultExtent and SetEnvirons below then write G and copy the
			// derived widths and sizes into F explicitly.
			F			=	G;
			SetDefaultExtent();
			SetColorEnvirons();
		}

		/// <summary>
		/// Checks whether the data at the current GB value begins the way this reader expects, then
		/// returns through OB to the saved value, so ACDBF is left where it was found. The first
		/// word must have its upper eleven bits equal to 32. A long-form length (31) is accepted at
		/// once; otherwise the body is passed over and the next word's bits 12–15 and 5–11 must
		/// form one of the accepted pairs.
		/// </summary>
		public static bool TC(VDB ACDBF) {
			long save_pos=ACDBF.GB;
			bool result=false;
			RRD header;
			header.C=0;
			header.B=ACDBF.LB();
			header.A=ACDBF.LB();
			// Bits 5–15 (mask 65504 = 0xFFE0) must equal 32, and the low five bits carry the
			// length; the word 0x0024, for example, passes with a length of 4.
			if ((header.C&65504)==32) {
				ushort len=(ushort)(header.C&31);
				if (len==31) {	/* In long format*/
					result=true;
				}
				else {
					// The length is padded to an even count before it is handed to OB with
					// RDB.Current, so 3 becomes 4.
					len+=(ushort)(len%2);
					ACDBF.OB(len,RDB.Current);
					header.B=ACDBF.LB();
					header.A=ACDBF.LB();
					// entity_type takes bits 12–15 and table_type bits 5–11. A second word of
					// 0x1020 gives 1 and 1, which is accepted; 0x2020 gives 2 and 1, which is not.
					ushort entity_type=(ushort)((header.C&61440)/4096);
					ushort table_type=(ushort)((header.C&4064)/32);
					if ((entity_type==1 && table_type>=1 && table_type<=24) ||
						(entity_type==6 && table_type==1)||(entity_type==7 && (table_type>=1 && table_type<=2))) {
						result=true;
					}
				}
			}
			// Runs on both outcomes, so the caller sees ACDBF at save_pos again.
			ACDBF.OB(save_pos,RDB.Begin);
			return result;
		}

		/// <summary>
		/// Counts the elements whose masked type is 96, walking from the current GB value until an
		/// element of type 0 or 64, then goes back to the start so the scan has no lasting effect.
		/// For the type sequence 32, 96, 96, 64 it returns 2; the 64 element ends the loop without
		/// being counted.
		/// </summary>
		public int UC(VDB ACDBF) {
			int start_pos=(int)ACDBF.GB;
			int result=0;
			while(true) {
				ushort len=0;
				ushort main_type=ReadCommandHeader(ACDBF,ref len);
				int cur_pos=(int)ACDBF.GB;
				// Types 0 and 64 end the scan before any length handling, so their own parameters
				// are never passed over.
				if (main_type==0 || main_type==64) {
					break;
				}
				// Short-form lengths are rounded up to even, so 5 becomes 6.
				len+=(ushort)(len%2);
				// A length field of 31 marks the long form; any smaller value is the whole body
				// length.
				if (len < 31) {
					ACDBF.OB(cur_pos+len,RDB.Begin);
				}
				else {
					ushort temp_len;
					uint total_len=0;
					ACDBF.OB(cur_pos,RDB.Begin);
					// In the long form the body is a chain of partitions. Each starts with a word
					// whose low 15 bits give its size and whose top bit (32768) says another
					// partition follows. The sizes are summed so that an odd total can be padded
					// by one byte afterwards.
					do {
						temp_len=(ushort)ReadShort(ACDBF);
						int len_cur=(temp_len&32767);
						ACDBF.OB(len_cur,RDB.Current);
						total_len+=(uint)len_cur;
					} while((temp_len&32768)!=0);
					if ((total_len&1)!=0) {
						ACDBF.OB(1,RDB.Current);
					}
				}
				// The type is counted only after its body has been passed over, so the loop is
				// ready for the next header.
				if (main_type==96) {
					result++;
				}
			}
			ACDBF.OB(start_pos,RDB.Begin);
			return result;
		}

		/// <summary>
		/// Loads the picture numbered APageNumber. MB is set first because SeekToPicture, reached
		/// from ParseTables, compares its count of type-96 elements against it. After ParseTables
		/// returns, the extent F.A (A and C for x, B and D for y) is copied into info and handed to
		/// the page handle through YL, then read back through XL. D is then derived from C and the
		/// width-to-height ratio. A zero page handle from FN ends in an exception.
		/// </summary>
		public void VC(VDB ACDBF, int APageNumber, WQD metafile)
		{
			IntPtr block=IntPtr.Zero;
			IntPtr page=IntPtr.Zero;
			MB=APageNumber;
			LPD.BN(this.A,ref page);
			LPD.GN(this.A,0);
			LPD.FO(this.A,ref block);
			LPD.WL(page,block);
			// A len of -1 means no byte limit, so parsing goes on until an element sets next to
			// false.
			ParseTables(ACDBF,block,-1);
			ImageGear.Vector.ImGearVectorMinMax info;
			info.m_xmin=(float)F.A.A;
			info.m_xmax=(float)F.A.C;
			info.m_ymin=(float)F.A.B;
			info.m_ymax=(float)F.A.D;
			info.m_zmin=0f;
			info.m_zmax=0f;
			LPD.FN(this.A,ref page);
			if (page!=IntPtr.Zero) {
				LPD.YL(page,ref info);
				LPD.GM(page,this.B);
			}
			LPD.XO(this.A);
			LPD.FN(this.A,ref page);
			if(page!=IntPtr.Zero) {
				LPD.XL(page,ref info);
				// k_page is the width of info over its height. With x from 0 to 32767 and y from 0
				// to 16383 it is about 2.0, so C = 1000 gives D = (int)(1000/2.0 + 0.5) = 500.
				float k_page=(info.m_xmax-info.m_xmin)/(info.m_ymax-info.m_ymin);
				D=(int)(this.C/k_page+0.5);
				// A very wide extent can round D down to 0, so it is held at 1 or more.
				if(D<=0) {
					D=1;
				}
				if (AB && EB<256) {
					E=ImageGear.Core.ImGearColorSpaceIDs.I;
				}
				else {
					E=ImageGear.Core.ImGearColorSpaceIDs.RGB;
				}
			}
			else {
				throw new System.Exception();
			}
		}

		/// <summary>
		/// Builds one BLOCK holding a single marker shape centred on the origin. Type, size and
		/// colour come either from the marker bundle LB.C at index F.E.A or from the individual
		/// values in F.E, as chosen one by one by OB[3], OB[4] and OB[5]. ReadPolymarker reuses the
		/// returned block for every point, so the shape is made once per element. An unknown type
		/// leaves entity zero, and the block comes back with nothing added.
		/// </summary>
		IntPtr CreateMarker() {
			IntPtr block=IntPtr.Zero;
			IntPtr entity=IntPtr.Zero;
			IntPtr wheader=IntPtr.Zero;
			IntPtr points_list=IntPtr.Zero;
			ImageGear.Vector.ImGearVectorPoint3D temp_point;
			temp_point.m_z=0f;
			ImageGear.Vector.ImGearVectorVertex temp_vertex=new ImageGear.Vector.ImGearVectorVertex();
			temp_vertex.m_flags = 0;
			temp_vertex.m_point.m_z = 0f;
			float delta=(float)0.0;
			int points_count=0;
			LPD.HN(this.A,ImageGear.Vector.ImGearVectEntities.BLOCK, "", ref block);
			LPD.GF(block, ref wheader);
			int mark_type;
			// check guards the bundle lookup: F.E.A must lie in 0..LB.D-1. When a bundle is
			// selected but the index is out of range, the type falls back to F.E.A itself, the
			// size to G.E.C and the colour to G.E.D.
			bool check=(F.E.A>=0 && F.E.A<LB.D);
			if (OB[3]!=0)
				mark_type=check?LB.C[F.E.A].B:F.E.A;			//mark style
			else 
				mark_type=F.E.B;
			float mark_size;
			if (OB[4]!=0)
				mark_size=check?LB.C[F.E.A].A:G.E.C;			//mark size
			else
				mark_size=F.E.C;
			ImageGear.Vector.ImGearVectorColorEx mark_color;
			if (OB[5]!=0) {											//mark color
				if (check) mark_color=ConvertColor(ref LB.C[F.E.A].C);
				else mark_color=ConvertColor(ref G.E.D);
			}
			else
				mark_color=ConvertColor(ref F.E.D);
			// W selects how mark_size is scaled; the shapes below reach from -mark_size to
			// +mark_size. Mode 0 halves the size. Mode 1 multiplies it by (extent width + 1) / C /
			// 2, so with F.A.C − F.A.A = 32767, C = 1024 and size 1 it becomes 32768/1024/2 = 16.
			// Modes 2 and 3 keep the size as read.
			switch (W) {
				case 0 :
					mark_size/=2f;
					break;
				case 1 :
					mark_size*=(F.A.C-F.A.A+1f)/this.C/2f;
					break;
				case 2 :
					break;
				case 3 :
					break;
			}
			switch (mark_type) {
				// A horizontal segment from -mark_size to +mark_size. delta, its full length, is
				// later passed to SetLines as the width; the other shapes leave delta at 0.
				case 1 :			/* dot */
					LPD.HN(this.A,ImageGear.Vector.ImGearVectEntities.EASYLINE, "", ref entity);
					temp_point.m_x=-mark_size;
					temp_point.m_y=(float)0.0;
					LPD.GQ(entity, ref temp_point);
					temp_point.m_x=mark_size;
					temp_point.m_y=(float)0.0;
					LPD.IQ(entity, ref temp_point);
					delta=mark_size*2;
					break;
				// Two segments in one point list, horizontal then vertical. CQ supplies the index
				// for each BQ, and EQ with -1 is applied to the second vertex, as ReadPolyline
				// does after each pair of a disjoint polyline.
				case 2 :		/* plus */
					LPD.HN(this.A,ImageGear.Vector.ImGearVectEntities.POLYLINE, "", ref entity);
					LPD.PF(entity, ref points_list);
					temp_vertex.m_point.m_x=-mark_size;
					temp_vertex.m_point.m_y=(float)0.0;
					LPD.CQ(points_list, ref points_count);
					LPD.BQ(points_list, points_count, ref temp_vertex);
					temp_vertex.m_point.m_x=mark_size;
					LPD.CQ(points_list, ref points_count);
					LPD.BQ(points_list, points_count, ref temp_vertex);
					LPD.EQ(points_list, points_count, -1);
					temp_vertex.m_point.m_x=(float)0.0;
					temp_vertex.m_point.m_y=-mark_size;
					LPD.CQ(points_list, ref points_count);
					LPD.BQ(points_list, points_count, ref temp_vertex);
					temp_vertex.m_point.m_y=mark_size;
					LPD.CQ(points_list, ref points_count);
					LPD.BQ(points_list, points_count, ref temp_vertex);
					break;
				// Three segments through the origin: horizontal, then at +60° and at −60°. They
				// use cos and sin of π/3 scaled by mark_size, which is 0.5 and about 0.866 times
				// the size.
				case 3 :		/* asterisk */
					LPD.HN(this.A,ImageGear.Vector.ImGearVectEntities.POLYLINE, "", ref entity);
					LPD.PF(entity, ref points_list);
					float cosVal1=mark_size*(float)System.Math.Cos(System.Math.PI/3.0);
					float sinVal1=mark_size*(float)System.Math.Sin(System.Math.PI/3.0);
					temp_vertex.m_point.m_x=-mark_size;
					temp_vertex.m_point.m_y=(float)0.0;
					LPD.CQ(points_list, ref points_count);
					LPD.BQ(points_list, points_count, ref temp_vertex);
					temp_vertex.m_point.m_x=mark_size;
					LPD.CQ(points_list, ref points_count);
					LPD.BQ(points_list, points_count, ref temp_vertex);
					LPD.EQ(points_list, points_count, -1);
					temp_vertex.m_point.m_x=cosVal1;
					temp_vertex.m_point.m_y=sinVal1;
					LPD.CQ(points_list, ref points_count);
					LPD.BQ(points_list, points_count, ref temp_vertex);
					temp_vertex.m_point.m_x=-cosVal1;
					temp_vertex.m_point.m_y=-sinVal1;
					LPD.CQ(points_list, ref points_count);
					LPD.BQ(points_list, points_count, ref temp_vertex);
					LPD.EQ(points_list, points_count, -1);
					temp_vertex.m_point.m_x=cosVal1;
					temp_vertex.m_point.m_y=-sinVal1;
					LPD.CQ(points_list, ref points_count);
					LPD.BQ(points_list, points_count, ref temp_vertex);
					temp_vertex.m_point.m_x=-cosVal1;
					temp_vertex.m_point.m_y=sinVal1;
					LPD.CQ(points_list, ref points_count);
					LPD.BQ(points_list, points_count, ref temp_vertex);
					break;
				// mark_size is given to both UF and WF, as ReadCircle does with its radius.
				case 4 :		/* circle */
					LPD.HN(this.A,ImageGear.Vector.ImGearVectEntities.ELLIPSE, "", ref entity);
					LPD.UF(entity, mark_size);
					LPD.WF(entity, mark_size);
					break;
				// Two diagonals at ±45°, each end lying mark_size × 0.7071 from the origin along
				// both axes.
				case 5 :	/* cross */
					LPD.HN(this.A,ImageGear.Vector.ImGearVectEntities.POLYLINE, "", ref entity);
					LPD.PF(entity, ref points_list);
					float cosVal=mark_size*(float)System.Math.Cos(System.Math.PI/4.0);
					float sinVal=mark_size*(float)System.Math.Sin(System.Math.PI/4.0);
					temp_vertex.m_point.m_x=cosVal;
					temp_vertex.m_point.m_y=sinVal;
					LPD.CQ(points_list, ref points_count);
					LPD.BQ(points_list, points_count, ref temp_vertex);
					temp_vertex.m_point.m_x=-cosVal;
					temp_vertex.m_point.m_y=-sinVal;
					LPD.CQ(points_list, ref points_count);
					LPD.BQ(points_list, points_count, ref temp_vertex);
					LPD.EQ(points_list, points_count, -1);
					temp_vertex.m_point.m_x=cosVal;
					temp_vertex.m_point.m_y=-sinVal;
					LPD.CQ(points_list, ref points_count);
					LPD.BQ(points_list, points_count, ref temp_vertex);
					temp_vertex.m_point.m_x=-cosVal;
					temp_vertex.m_point.m_y=sinVal;
					LPD.CQ(points_list, ref points_count);
					LPD.BQ(points_list, points_count, ref temp_vertex);
					break;
			}

			// Colour and line settings are applied only when a shape was created. The width is
			// delta, and line type 1 selects the 0xFFFF mask in SetLines.
			if (entity!=IntPtr.Zero) {
				LPD.YO(entity,ref mark_color);
				SetLines(entity,delta,1);
				LPD.CF(wheader,entity);
			}
			return block;
		}

		/// <summary>
		/// Reads one x,y pair, each coordinate len bytes long, from a parameter list that may span
		/// partitions. DataLenCounter holds the current partition word (low 15 bits size, top bit
		/// continuation), and CodeCounter holds the bytes already taken from it. Both are ref, so
		/// the caller's loop keeps them across calls. When fewer than len bytes remain, the
		/// remainder goes to OB and the next partition word is read; if the continuation bit is
		/// clear, false is returned.
		/// </summary>
		bool ReadPoint(VDB ACDBF,int len,ref int DataLenCounter,ref int CodeCounter,ref float x,ref float y) {
			// tlen is what is left of the current partition. A size of 8 with CodeCounter at 4
			// leaves 4, enough for one more coordinate when len is 4.
			int tlen=(DataLenCounter&32767)-CodeCounter;
			while(tlen<len) {
				ACDBF.OB(tlen,RDB.Current);
				if ((DataLenCounter&32768)!=0) {	/* if flag continuation  */
					DataLenCounter=(ushort)ReadShort(ACDBF);
					// A new partition starts counting from zero.
					CodeCounter=0;
					tlen=DataLenCounter&32767;
				}
				else {
					return false;
				}
			}
			// x and y are checked separately, so a pair may straddle two partitions.
			x=ReadCoord(ACDBF);
			CodeCounter+=len;
			tlen-=len;
			while (tlen<len) {
				ACDBF.OB(tlen,RDB.Current);
				if ((DataLenCounter&32768)!=0) {	/* if flag continuation  */
					DataLenCounter=(ushort)ReadShort(ACDBF);
					CodeCounter=0;
					tlen=DataLenCounter&32767;
				}
				else {
					return false;
				}
			}
			y=ReadCoord(ACDBF);
			CodeCounter+=len;
			tlen-=len;
			return true;
		}

		/// <summary>
		/// Mode 0 passes the width through. Mode 1 and any other mode give 0, and SetLines then
		/// sets no explicit width, because it applies one only when the square exceeds 1e-12.
		/// </summary>
		float GetLineWidth(int mode,float width) {
			float result=0;
			switch (mode) {
				case 0: result=width; break;
				case 1: result=(float)0.0; break;
				case 2: break;
				case 3: break;
			}
			return result;
		}

		/// <summary>
		/// Applies a width and a line mask to entity. A width is set only when width² &gt; 1e-12,
		/// so |width| must exceed 1e-6. Negative ELType values are looked up among the first HB
		/// entries of IB, whose C and B supply the mask and scale; with no match the method returns
		/// without a mask. Other types map to fixed 16-bit masks, all scaled by (extent width + 1)
		/// / C × 16.
		/// </summary>
		void SetLines(IntPtr entity, float width,int ELType) {
			int pattern;
			float LineScaleK;
			int pattern_id=0;
			if (width*width>1e-12) {
				LPD.CP(entity, width);
			}
			if (ELType<0) {
				for (int count=0;count<HB;++count) {
					if (IB[count].A==ELType) {
						LPD.NN(this.A,IB[count].C,(float)IB[count].B,ref pattern_id);
						LPD.AP(entity, pattern_id);
						return;
					}
				}
				return;
			}
			// With F.A.C − F.A.A = 32767 and C = 1024, the scale is 32768/1024 × 16 = 512.
			LineScaleK=(float)((F.A.C-F.A.A+1f)/this.C*16f);
			pattern=0;
			// Types 1–5 give 0xFFFF, 0xF0F0, 0xCCCC, 0xFF88 and 0xFF24. Any other type, 0
			// included, leaves the mask at 0.
			switch (ELType) {
				case 1: pattern=65535; break;
				case 2: pattern=61680; break;
				case 3: pattern=52428; break;
				case 4: pattern=65416; break;
				case 5: pattern=65316; break;
			}
			LPD.NN(this.A,pattern,LineScaleK,ref pattern_id);
			LPD.AP(entity, pattern_id);
		}

		/// <summary>
		/// Turns a VRD.KRD into a colour with alpha 255. In index mode (FB == 0), B selects an
		/// entry of BB when it lies in 0..EB, so index 3 takes BB[3]'s red, green and blue. An
		/// index outside that range gives black. In direct mode A is used unchanged, including its
		/// alpha.
		/// </summary>
		ImageGear.Vector.ImGearVectorColorEx ConvertColor(ref VRD.KRD color) {
			ImageGear.Vector.ImGearVectorColorEx entity_color=new ImageGear.Vector.ImGearVectorColorEx();
			/* if use indexed colors */
			if (FB==0) {
				/* if color hasn't gone away from limit in palette*/
				if (color.B >= 0 && color.B <= EB) {
					entity_color.m_color.m_r=BB[color.B].Red;
					entity_color.m_color.m_g=BB[color.B].Green;
					entity_color.m_color.m_b=BB[color.B].Blue;
					entity_color.m_color.m_a=255;
				}
				/* default color */
				else {
					entity_color.m_color.m_r=0;
					entity_color.m_color.m_g=0;
					entity_color.m_color.m_b=0;
					entity_color.m_color.m_a=255;
				}
			}
			else {
				entity_color.m_color=color.A;
			}
			entity_color.m_flags=-1;
			return entity_color;
		}

		/// <summary>
		/// Does nothing unless F.C.F is non-zero. Otherwise type, colour and width come from the
		/// edge bundle LB.G[F.C.B] or from F.C, chosen one by one by OB[15], OB[17] and OB[16]. The
		/// width passes through GetLineWidth with mode V.
		/// </summary>
		void SetEdgeProperties(IntPtr entity) {			
			if (F.C.F!=0) {
				// The bundle index must lie in 0..LB.H-1. When a bundle is selected with a bad
				// index, the type falls back to F.C.B and the colour and width to G.C.
				bool check=(F.C.B>=0 && LB.H>F.C.B);
				int lt_type;
				if (OB[15]!=0) lt_type=check?LB.G[F.C.B].B:F.C.B;		//TYPE
				else lt_type=F.C.H;
				ImageGear.Vector.ImGearVectorColorEx line_color;
				if (OB[17]!=0) {												//COLOR
					if (check) line_color=ConvertColor(ref LB.G[F.C.B].C);
					else line_color=ConvertColor(ref G.C.I);
				}
				else line_color=ConvertColor(ref F.C.I);
				float line_scale;
				if (OB[16]!=0) line_scale=(check?LB.G[F.C.B].A:G.C.G);	//WIDTH
				else line_scale=F.C.G;
				SetLines(entity, GetLineWidth(V, line_scale),lt_type);
				LPD.YO(entity, ref line_color);
			}
		}

		/// <summary>
		/// Chooses style, colour and hatch index from the fill bundle LB.E[F.C.A] or from F.C,
		/// according to OB[11], OB[12] and OB[13]. Styles 1 and 2 give a SOLID pattern, and style 3
		/// gives a hatch pattern picked by the index. Any other style leaves the entity without
		/// fill settings.
		/// </summary>
		void SetFillProperties(IntPtr entity) {
			bool doit=false;
			bool checkfig=(F.C.A >= 0 && LB.F > F.C.A);
			short fs_type;
			// When a bundle is selected with an index outside 0..LB.F-1, the style falls back to
			// 3, so fs_index then decides the hatch.
			if (OB[11]!=0) fs_type=(checkfig ? LB.E[F.C.A].A: (short)3);	//FSstyle
			else fs_type=(short)F.C.E;
			ImageGear.Vector.ImGearVectorColorEx fs_color;
			int fs_index;
			if (OB[13] != 0) fs_index=(checkfig ? LB.E[F.C.A].C: F.C.A); //FSindex
			else fs_index=F.C.D;
			if (OB[12]!=0) {													//FScolor
				if (checkfig) fs_color=ConvertColor(ref LB.E[F.C.A].B);
				else fs_color=ConvertColor(ref G.C.C);
			}
			else fs_color=ConvertColor(ref F.C.C);
			ImageGear.Vector.ImGearVectFillPattern hatch_pattern=ImageGear.Vector.ImGearVectFillPattern.SOLID;
			switch (fs_type)
			{
				case 1:		doit=true;break;
				case 2:		doit=true;break;
				case 3:
					doit=true;
					// Indexes 0 and 1 both give horizontal hatching. An index outside 0..6 keeps
					// SOLID even though style 3 was chosen.
					switch (fs_index) {
						case 0:
						case 1:		hatch_pattern=ImageGear.Vector.ImGearVectFillPattern.HATCH_HORIZONTAL;	break;
						case 2:		hatch_pattern=ImageGear.Vector.ImGearVectFillPattern.HATCH_VERTICAL;	break;
						case 3:		hatch_pattern=ImageGear.Vector.ImGearVectFillPattern.HATCH_BDIAGONAL;	break;
						case 4:		hatch_pattern=ImageGear.Vector.ImGearVectFillPattern.HATCH_FDIAGONAL;	break;
						case 5:		hatch_pattern=ImageGear.Vector.ImGearVectFillPattern.HATCH_CROSS;		break;
						case 6:		hatch_pattern=ImageGear.Vector.ImGearVectFillPattern.HATCH_DIAGCROSS;	break;
					}
					break;
				case 0:		break;
				case 4:		break;
				case 5:		break;
				case 6:		break;
			}
			// Fill values reach the entity only for styles 1–3.
			if(doit) {
				int have_pattern=0;
				LPD.PN(this.A, hatch_pattern, 0, ref have_pattern);
				LPD.BP(entity, have_pattern);
				LPD.ZO(entity, ref fs_color);
			}
		}

		/// <summary>
		/// Reads a colour in the current selection mode. When FB is 0 it reads a single index of P
		/// bits into B. Otherwise it reads three components of O bits each into A, with alpha 255;
		/// the byte casts keep only the low byte of each component.
		/// </summary>
		void ReadColor(VDB ACDBF,ref VRD.KRD color) {
			if (FB==0) {
				color.B=ReadInt(ACDBF,P);
			}
			else {
				int r=ReadInt(ACDBF,O);
				int g=ReadInt(ACDBF,O);
				int b=ReadInt(ACDBF,O);
				color.A.m_r=(byte)r;
				color.A.m_g=(byte)g;
				color.A.m_b=(byte)b;
				color.A.m_a=255;
			}
		}

		/// <summary>
		/// Appends a name to JB, growing the array sixteen slots at a time whenever the count KB is
		/// a multiple of 16. KB = 0 allocates 16 slots, and KB = 16 copies the 16 names into a
		/// 32-slot array. ReadFontList puts a 0 byte after each name before calling.
		/// </summary>
		void AddFontName(byte[] name) {
			if ((KB&15)==0) {
				string[] newarray=new string[KB+16];
				if (JB!=null) {
					Array.Copy(JB,0,newarray,0,KB);
				}
				JB=newarray;
			}
			JB[KB]=new String(VRD.QC(name));
			KB++;
		}

		/// <summary>
		/// Gives every colour attribute in both F and G a starting value for the selection mode:
		/// index 1 when FB is 0, or GB.m_color in direct mode when DB is 1. Other DB values leave
		/// the direct colours untouched. B is set to opaque white in every case.
		/// </summary>
		void SetColorEnvirons() {
			if (FB==0) {
				F.B.D.B=G.B.D.B=1;
				F.C.I.B=G.C.I.B=1;
				F.C.C.B=G.C.C.B=1;
				F.D.C.B=G.D.C.B=1;
				F.E.D.B=G.E.D.B=1;
			}
			else {
				switch (DB) {
					case 1:
						F.B.D.A = GB.m_color;
						G.B.D.A = GB.m_color;
						F.C.I.A = GB.m_color;
						G.C.I.A = GB.m_color;
						F.C.C.A = GB.m_color;
						G.C.C.A = GB.m_color;
						F.D.C.A = GB.m_color;
						G.D.C.A = GB.m_color;
						F.E.D.A = GB.m_color;
						G.E.D.A = GB.m_color;
						break;
					default: break;
				}
			}
			B.m_r=255;
			B.m_g=255;
			B.m_b=255;
			B.m_a=255;
		}

		/// <summary>
		/// Sets G's extent to 0..32767 on both axes when R is 0, or 0..1 otherwise, then recomputes
		/// the dependent default sizes through SetEnvirons(true).
		/// </summary>
		void SetDefaultExtent() {
			if (R==0) {
				G.A.A=(float)0.0;
				G.A.B=(float)0.0;
				G.A.C=32767f;
				G.A.D=32767f;
			}
			else {
				G.A.A=(float)0.0;
				G.A.B=(float)0.0;
				G.A.C=1f;
				G.A.D=1f;
			}
			SetEnvirons(true);
		}

		/// <summary>
		/// Derives the default line width, edge width, marker size and F.D.D/G.D.D from an extent:
		/// G's when firstpage is true, F's otherwise. Modes U, V and W each choose between a
		/// fraction of the larger side and a fixed value. With a 32767 × 32767 extent and modes 1,
		/// 1 and 0, the results are 32.767, 32.767 and 327.67, and F.D.D is 327.67.
		/// </summary>
		void SetEnvirons(bool firstpage) {
			float width,height;
			if (firstpage) {
				width=G.A.C-G.A.A;
				height=G.A.D-G.A.B;
			}
			else {
				width=F.A.C-F.A.A;
				height=F.A.D-F.A.B;
			}
			// Only height is used below, so it takes the larger of the two sides; a 100 × 40
			// extent uses 100.
			if (width > height) height = width;
			switch (U) {
				case 0 :
				case 1 :
					G.B.B=(float)(height*.001);
					break;
				case 2 :
					G.B.B=(float)(.001);
					break;
				case 3 :
					G.B.B=(float)(.35);
					break;
			}
			// Each derived G value is copied into F, so the current attributes match the new
			// defaults.
			F.B.B=G.B.B;
			switch (V) {
				case 0 :
				case 1 :
					G.C.G=(float)(height*.001);
					break;
				case 2 :
					G.C.G=(float)(.001);
					break;
				case 3 :
					G.C.G=(float)(.35);
					break;
			}
			F.C.G=G.C.G;
			switch (W) {
				case 0 :
					G.E.C=(float)(height*.01);
					break;
				case 1 :
					G.E.C=(float)(height*.001);
					break;
				case 2 :
					G.E.C=(float)(.01);
					break;
				case 3 :
					G.E.C=(float)(.35);
					break;
			}
			// D is set in both F and G to 1% of the larger side, whatever the modes.
			F.D.D=G.D.D=(float)(0.01*height);
			F.E.C=G.E.C;
		}

		/// <summary>
		/// Reads an integer of type bits. Widths 0, 1, 2, 4 and 8 return the first byte from
		/// ReadBits. Widths 16 and 32 go through ReadShort and ReadLong. Width 24 builds the value
		/// from three bytes and sign-extends it. Any other width returns 0 without reading
		/// anything.
		/// </summary>
		int ReadInt(VDB ACDBF,int type) {
			byte[] value = new byte[4];
			int result=0;
			switch (type) {
				case 0:
				case 1:
				case 2:
				case 4:
				case 8: {ReadBits(ACDBF,type,value);result=value[0];break;} 
				case 16: result=ReadShort(ACDBF);break;
				case 24: {
					VRD.SRD short_format;
					short_format.E=0;
					ReadBits(ACDBF,type,value);
					short_format.C=value[0];
					short_format.B=value[1];
					short_format.A=value[2];
					short_format.D=value[3];
					// Values of 0x800000 and above count as negative: 0xFFFFFF becomes 16777215 −
					// 16777216 = -1.
					result=(int)short_format.E;
					if (result>=0x800000)
						result-=0x1000000; } break;
				case 32: result=ReadLong(ACDBF);break;
				default: break;
			}
			return result;
		}

		/// <summary>
		/// Reads a real in one of four layouts chosen by Type, the code that the precision readers
		/// store in M or T. Types 0 and 1 place 32 or 64 raw bits in a VRD struct and read the
		/// value back. Types 2 and 3 are fixed point: an integer part plus a fraction over 2^16 or
		/// 2^32. Any other Type returns 0 without reading.
		/// </summary>
		float ReadReal(VDB ACDBF,int Type) {
			float result=0;
			switch (Type) {
				case 0:
					VRD.TRD float_format=new VRD.TRD();
					float_format.B=0;
					float_format.A=(UInt32)ReadLong(ACDBF);
					result=(float)float_format.B;
					break;
				case 1: {
										VRD.URD double_format=new VRD.URD();
										double_format.C=0;
										double_format.A=(UInt32)ReadLong(ACDBF);
										double_format.B=(UInt32)ReadLong(ACDBF);
										result=(float)double_format.C; } break;
				case 2: {
										short sh = (short)ReadShort(ACDBF);
										ushort fr = (ushort)ReadShort(ACDBF);
										// For sh = 1 and fr = 32768 the result is 1 + 32768/65536
										// = 1.5. A negative sh of -2 with the same fraction gives
										// -1.5.
										result =(float ) ( sh + (((float)fr) / 65536) ); } break;
				case 3: {
										int intg=ReadLong(ACDBF);
										uint frc = (uint)ReadLong(ACDBF);
										// The same scheme with 32-bit halves: intg = 3 and frc =
										// 2^30 give 3.25.
										result = (float) ((float)intg + (((float)frc)/4294967296)); } break;
			}
			return result;
		}

		/// <summary>
		/// Coordinates are integers of S bits when R is 0, and reals in layout T otherwise;
		/// ReadVdcType changes R.
		/// </summary>
		float ReadCoord(VDB ACDBF) {
			float result=(float)0.0;
			int index=R;
			if (index==0) result=(float)ReadInt(ACDBF,S);
			else result=(float)ReadReal(ACDBF,T);
			return result;
		}

		int ReadBits(VDB ACDBF,int type,byte[] raw_value) {
			int raw_len=I;
			// size counts bits from the start of the current byte through the end of the value.
			// With I = 7 and type 16 it is 16, two bytes; with I = 6 and type 1 it is 2, still one
			// byte.
			int size=7-raw_len+type;
			int bytes=size>>3;
			if (size%8!=0) ++bytes;
			int fileSeekPos = (int)ACDBF.GB;
			ACDBF.MB(H, 12-bytes, bytes);
			// raw_len becomes the number of unused low bits in the last byte read: 0 for an
			// aligned 16-bit read, 7 for one bit read at I = 7.
			raw_len=(bytes<<3)-size;
			int bytersent=bytes;
			if(raw_len!=0) {
				// The mask keeps only the value's bits of each shifted byte. For one bit at I = 7
				// the byte is shifted right 7 and masked with 1, leaving its former top bit.
				byte mask = (byte) (0xFF >> ( (8-raw_len)<=type ? raw_len : 8 - type) );
				int k = 11;
				while(true) {
					// Working from the last byte back, each byte is shifted right by raw_len and
					// masked, then takes the low bits of the byte before it into its high end. The
					// loop stops at the first byte read, or one step earlier, in which case
					// bytersent drops and one byte fewer is copied.
					H[k] >>= raw_len;
					H[k] &= mask;
					if (k <= 12 - bytes) break;
					H[k] = (byte)(H[k] | (H[k-1] << (8 - raw_len)));
					if (k-1 <= 12 - bytes)
				   {
						bytersent--;
						break;
					}
					k--;
				}
			}
			else {
				// In the aligned case only the unused high bits of the first byte are cleared. A
				// 12-bit value starting at I = 3 spans exactly two bytes, and the first byte keeps
				// only its low four bits.
				if (type % 8 != 0) H[12 - bytes] = (byte)(H[12 - bytes] & (0xFF >> (8 - (type % 8))));
			}
			Array.Copy(H,12 - bytersent,raw_value,0,bytersent);
			raw_len--;
			if (raw_len<0) { 
				raw_len=7; 
			}
			else {
				bytes--;
			}
			ACDBF.OB(fileSeekPos+bytes,RDB.Begin);
			I=raw_len;
			return bytersent;
		}

		/// <summary>
		/// Reads 16 bits through ReadBits and assembles them in an RRD, the first byte going to B
		/// and the second to A; C is returned as a signed short. Callers that need a length or
		/// header cast the result back to ushort.
		/// </summary>
		short ReadShort(VDB ACDBF) {
			RRD result;
			result.C=0;
			byte[] raw_value=new byte[2];
			ReadBits(ACDBF,16,raw_value);
			result.B=raw_value[0];
			result.A=raw_value[1];
			return (short)result.C;
		}

		/// <summary>
		/// Works like ReadShort for 32 bits: bytes 0 to 3 go into D, C, B and A of an SRD, and E is
		/// returned.
		/// </summary>
		int ReadLong(VDB ACDBF) {
			SRD result;
			result.E=0;
			byte[] raw_value=new byte[4];
			ReadBits(ACDBF,32,raw_value);
			result.D=raw_value[0];
			result.C=raw_value[1];
			result.B=raw_value[2];
			result.A=raw_value[3];
			return (int)result.E;
		}

		/// <summary>
		/// Splits an element header word: the low five bits become len, and the other eleven bits,
		/// left in place, are the returned type. 0x1026 gives type 0x1020 and len 6. A len of 31
		/// tells callers that a long-form length word follows.
		/// </summary>
		ushort ReadCommandHeader(VDB ACDBF,ref ushort len) {
			ushort header=(ushort)ReadShort(ACDBF);
			len=(ushort)(header&31);
			return (ushort)(header&65504);
		}

		/// <summary>
		/// Reads elements one after another and passes each to the reader for its VRD.ARD type,
		/// which puts new content under block. When a handler leaves ok true, the element's full
		/// length is worked out again from its header and cur_position and handed to OB, so
		/// handlers may read fewer parameters than the element holds. Handlers that set ok to false
		/// keep the position where they stopped. With len ≥ 0 the loop ends once that many bytes
		/// are used; -1 means no limit.
		/// </summary>
		void ParseTables(VDB ACDBF,IntPtr block,int len) {
			ushort len1=0;
			ushort curr_type;
			int cur_position;
			int result_len=0;
			bool next=true;
			bool ok;
			bool return_begin=false;
			while(next) {
				ok=true;
				curr_type=ReadCommandHeader(ACDBF,ref len1);
				cur_position=(int)ACDBF.GB;
				switch ((VRD.ARD)curr_type) {
					case VRD.ARD.F:		ReadFontList(ACDBF,len1,block);break;
					case VRD.ARD.C:		ReadMetafileVersion(ACDBF,len1,block);break;
					case VRD.ARD.W:		ReadColourSelectionMode(ACDBF,len1,block);break;
					case VRD.ARD.X:		ReadBackgroundColour(ACDBF,len1,block);break;
					// ReadVdcExtent takes block by ref and may replace it, so every later element
					// in this loop goes under the new mirror block.
					case VRD.ARD.IB:	ReadVdcExtent(ACDBF,len1,ref block);break;
					case VRD.ARD.JB:	Z=false;break;
					case VRD.ARD.Y:		ReadScalingMode(ACDBF,len1,block);break;
					case VRD.ARD.Z:		ReadLineTypeDefinition(ACDBF,len1,block);break;
					case VRD.ARD.AB:	ReadEdgeWidthMode(ACDBF,len1,block);break;
					case VRD.ARD.BB:	ReadLineWidthMode(ACDBF,len1,block);break;
					case VRD.ARD.CB:	ReadMarkerSizeMode(ACDBF,len1,block);break;
					case VRD.ARD.DB:	ReadLineBundle(ACDBF,len1,block);break;
					case VRD.ARD.EB:	ReadMarkerBundle(ACDBF,len1,block);break;
					case VRD.ARD.FB:	ReadTextBundle(ACDBF,len1,block);break;
					case VRD.ARD.GB:	ReadFillBundle(ACDBF,len1,block);break;
					case VRD.ARD.HB:	ReadEdgeBundle(ACDBF,len1,block);break;
					case VRD.ARD.I:		ReadRealPrecision(ACDBF,len1,block);break;
					case VRD.ARD.L:		ReadColourIndexPrecision(ACDBF,len1,block);break;
					case VRD.ARD.J:		ReadIndexPrecision(ACDBF,len1,block);break;
					case VRD.ARD.P:		ReadVdcIntegerPrecision(ACDBF,len1,block);break;
					case VRD.ARD.Q:		ReadVdcRealPrecision(ACDBF,len1,block);break;
					case VRD.ARD.R:		ReadTransparentColour(ACDBF,len1,block);break;
					case VRD.ARD.K:		ReadColourPrecision(ACDBF,len1,block);break;
					case VRD.ARD.M:		ReadMaximumColourIndex(ACDBF,len1,block);break;
					case VRD.ARD.G:		ReadVdcType(ACDBF,len1,block);break;
					case VRD.ARD.H:		ReadIntegerPrecision(ACDBF,len1,block);break;
					case VRD.ARD.O:		ReadColourModel(ACDBF,len1,block);break;
					case VRD.ARD.N:		ReadDefaultsReplacement(ACDBF,len1,block);break;
					// SeekToPicture leaves the position just after the body of the wanted type-96
					// element, so ok is false to keep it there. Its false result, returned when no
					// more elements exist, ends the loop.
					case VRD.ARD.S:		next=SeekToPicture(ACDBF,len1,block);ok=false;break;
					case VRD.ARD.T:		ReadUnusedValue(ACDBF,len1,ref block);break;
					case VRD.ARD.U:		BeginFigure(ACDBF,len1,block);break;
					case VRD.ARD.V:		EndFigure(ACDBF,len1,block);break;
					case VRD.ARD.ID:	ReadColourTable(ACDBF,len1,block);break;
					case VRD.ARD.JD:	ReadAspectSourceFlags(ACDBF,len1,block);break;
					case VRD.ARD.ED:	ReadLineWidth(ACDBF,len1,block);break;
					case VRD.ARD.CD:	ReadLineBundleIndex(ACDBF,len1,block);break;
					case VRD.ARD.DD:	ReadLineType(ACDBF,len1,block);break;
					case VRD.ARD.FD:	ReadLineColour(ACDBF,len1,block);break;
					case VRD.ARD.GD:	ReadPolyline(ACDBF,len1,block,false);break;
					case VRD.ARD.HD:	ReadPolyline(ACDBF,len1,block,true);break;
					case VRD.ARD.BD:	AddConnection(ACDBF,len1,block);break;
					// This type both opens a nested parse and closes one. With J clear,
					// ReadViewport sets J and parses the following elements into its own block.
					// When the next such header turns up inside that nested parse, J is set, so
					// OB(-2) steps back over the header and the nested loop exits. The outer loop
					// then reads the same header again with J clear and starts the next viewport.
					case VRD.ARD.KB:
						if (J) {
							J=false;
							ACDBF.OB(-2,RDB.Current);
							return_begin=true;
						}
						else {
							ReadViewport(ACDBF,len1,block);
							ok=false;
						}
						break;
					case VRD.ARD.LB:	CloseFigureRegion(ACDBF,len1,block);break;
					case VRD.ARD.MB:	ReadTextBundleIndex(ACDBF,len1,block);break;
					case VRD.ARD.NB:	ReadTextColour(ACDBF,len1,block);break;
					case VRD.ARD.OB:	ReadCharacterHeight(ACDBF,len1,block);break;
					case VRD.ARD.PB:	ReadTextFontIndex(ACDBF,len1,block);break;
					case VRD.ARD.RB:	ReadCharacterSpacing(ACDBF,len1,block);break;
					case VRD.ARD.QB:	ReadCharacterExpansion(ACDBF,len1,block);break;
					case VRD.ARD.VB:	ReadTextPath(ACDBF,len1,block);break;
					case VRD.ARD.UB:	ReadTextAlignment(ACDBF,len1,block);break;
					case VRD.ARD.TB:	ReadTextDirection(ACDBF,len1,block);break;
					case VRD.ARD.SB:	ReadCharacterOrientation(ACDBF,len1,block);break;
					case VRD.ARD.WB:
					case VRD.ARD.XB:
					// The three text element types share one reader, which tells them apart by
					// curr_type.
					case VRD.ARD.YB:	ReadText(ACDBF,len1,block,curr_type);break;
					case VRD.ARD.IC:	SkipElement(ACDBF,len1,block);break;
					case VRD.ARD.HC:	ReadEdgeVisibility(ACDBF,len1,block);break;
					case VRD.ARD.FC:	ReadEdgeWidth(ACDBF,len1,block);break;
					case VRD.ARD.DC:	ReadEdgeBundleIndex(ACDBF,len1,block);break;
					case VRD.ARD.EC:	ReadEdgeType(ACDBF,len1,block);break;
					case VRD.ARD.GC:	ReadEdgeColour(ACDBF,len1,block);break;
					case VRD.ARD.ZB:	ReadFillBundleIndex(ACDBF,len1,block);break;
					case VRD.ARD.AC:	ReadInteriorStyle(ACDBF,len1,block);break;
					case VRD.ARD.BC:	ReadFillColour(ACDBF,len1,block);break;
					case VRD.ARD.CC:	ReadHatchIndex(ACDBF,len1,block);break;
					case VRD.ARD.OC:	ReadPolygon(ACDBF,len1,block);break;
					case VRD.ARD.PC:	ReadPolygonSet(ACDBF,len1,block);break;
					case VRD.ARD.RC:	ReadRectangle(ACDBF,len1,block);break;
					case VRD.ARD.SC:	ReadCircle(ACDBF,len1,block);break;
					case VRD.ARD.TC:
					case VRD.ARD.UC:	ReadArc3Point(ACDBF,len1,block,curr_type);break;
					case VRD.ARD.VC:
					case VRD.ARD.WC:
					case VRD.ARD.AD:	ReadArcCentre(ACDBF,len1,block,curr_type);break;
					case VRD.ARD.XC:	ReadEllipse(ACDBF,len1,block);break;
					case VRD.ARD.YC:
					case VRD.ARD.ZC:	ReadEllipticalArc(ACDBF,len1,block,curr_type);break;
					case VRD.ARD.JC:	ReadMarkerBundleIndex(ACDBF,len1,block);break;
					case VRD.ARD.KC:	ReadMarkerType(ACDBF,len1,block);break;
					case VRD.ARD.LC:	ReadMarkerSize(ACDBF,len1,block);break;
					case VRD.ARD.MC:	ReadMarkerColour(ACDBF,len1,block);break;
					case VRD.ARD.NC:	ReadPolymarker(ACDBF,len1,block);break;
					case VRD.ARD.KD:	ReadCellArray(ACDBF,len1,block);break;
					case VRD.ARD.ND:	BeginTileArray(ACDBF,len1,block);break;
					case VRD.ARD.LD:	ReadTile(ACDBF,len1,block,curr_type);break;
					case VRD.ARD.MD:	ReadTile(ACDBF,len1,block,curr_type);break;
					case VRD.ARD.OD:	EndTileArray(ACDBF,len1,block);break;
					// BeginBlock sets its own position and parses the block's contents, so its
					// length is not applied again here.
					case VRD.ARD.PD:	BeginBlock(ACDBF,len1,block);ok=false;break;
					case VRD.ARD.QD:	SetBlockOrder(ACDBF,len1,block);break;
					case VRD.ARD.SD:	InsertBlock(ACDBF,len1,block);break;
					case VRD.ARD.WD:	ReadBezier(ACDBF,len1,block);break;
					case VRD.ARD.UD:
					case VRD.ARD.VD:	ReadNurbs(ACDBF,len1,block,curr_type);break;
					// EndPicture places the ordered blocks and the loop ends; the two types on the
					// next lines end it with no further work.
					case VRD.ARD.XD:	EndPicture(ACDBF,len1,block);next=false;break;
					case VRD.ARD.YD:
					case VRD.ARD.TD:	next=false;break;
					case VRD.ARD.QC:	break;
				}
				// Breaks before the length handling so the stepped-back header is left for the
				// enclosing loop.
				if (return_begin) {
					break;
				}
				if (ok) {
					// Each element counts its 2-byte header plus its padded body; a short form of
					// length 3 adds 2 + 4 = 6 bytes.
					result_len+=2;
					len1+=(ushort)(len1%2);
					if (len1 < 31) {
						ACDBF.OB(cur_position+len1,RDB.Begin);
						result_len+=len1;
					}
					else {
						ushort temp_len;
						int temp_result=0;
						ACDBF.OB(cur_position,RDB.Begin);
						do {
							temp_len=(ushort)ReadShort(ACDBF);
							int len_cur=(temp_len&32767);
							ACDBF.OB(len_cur,RDB.Current);
							temp_result+=len_cur;
						} while((temp_len&32768)!=0);
						result_len+=temp_result;
						if ((temp_result&1)!=0) {
							ACDBF.OB(1,RDB.Current);
							result_len++;
						}
					}
				}
				else {
					// For handlers that kept their own position, the bytes actually used since the
					// parameters began are counted instead.
					result_len+=(int)(ACDBF.GB-cur_position);
				}
				// ReadDefaultsReplacement passes the element's length here, so its nested parse
				// stops at the end of that element's body.
				if ((len>=0) && (result_len>=len)) break;
			}
		}

		/// <summary>
		/// Replaces the font name list. JB and KB are reset, then length-prefixed names are read
		/// until len bytes have been used. Each name is copied into a 256-byte buffer, ended with a
		/// 0 byte and added through AddFontName. An empty name is skipped, but its length byte
		/// still counts toward len.
		/// </summary>
		void ReadFontList(VDB ACDBF,int len,IntPtr block) {
			if(len>=31) len=(ushort)ReadShort(ACDBF);
			byte[] string_buffer=new byte[256];
			if (JB!=null) {
				JB=null;
				KB=0;
			}
			long seek_pos=ACDBF.GB;
			while (true) {
				if ((ACDBF.GB-seek_pos)>=len) {
					break;
				}
				int name_len=ACDBF.LB();
				if (name_len!=0) {
					ACDBF.MB(string_buffer,0,name_len);
					string_buffer[name_len]=0;
					AddFontName(string_buffer);
				}
			}
		}

		void ReadMetafileVersion(VDB ACDBF,int len,IntPtr block) {
			// A len of 31 means the body length is in the next word. That word is read so the
			// parameters that follow line up; its value is not needed here, since ParseTables
			// passes over the rest afterwards.
			if(len>=31) len=(ushort)ReadShort(ACDBF);
			CB=(ushort)ReadShort(ACDBF);
		}

		/// <summary>
		/// FB chooses index (0) or direct colour for ReadColor and ConvertColor. Inside a defaults
		/// replacement (K set), the starting colours are reset to match the new mode.
		/// </summary>
		void ReadColourSelectionMode(VDB ACDBF,int len,IntPtr block) {
			if(len>=31)	len=(ushort)ReadShort(ACDBF); 
			FB=(ushort)ReadShort(ACDBF);
			if(K) SetColorEnvirons();
		}

		/// <summary>
		/// The three components are always read, so the parameters stay aligned. They replace B
		/// only when Y is false or Z is set, while L is set in every case.
		/// </summary>
		void ReadBackgroundColour(VDB ACDBF,int len,IntPtr block) {
			if(len>=31) len=(ushort)ReadShort(ACDBF);
			int r=ReadInt(ACDBF,O);
			int g=ReadInt(ACDBF,O);
			int b=ReadInt(ACDBF,O);
			if ((Y==false) || Z) {
				B.m_r=(byte)r;
				B.m_g=(byte)g;
				B.m_b=(byte)b;
				B.m_a=255;
			}
			L=true;
		}

		/// <summary>
		/// Reads two corners of the coordinate extent. Under K they become G's extent, and the
		/// G-based sizes are recomputed. Otherwise they become F.A. When the first x exceeds the
		/// second, or the first y the second, a new BLOCK is added under block with XE scale
		/// (-1,1,1) or (1,-1,1), or both. It then replaces block through the ref parameter. Corners
		/// (100,0) and (0,50) reverse only x.
		/// </summary>
		void ReadVdcExtent(VDB ACDBF,int len,ref IntPtr block) {
			if(len>=31) len=(ushort)ReadShort(ACDBF);
			if(K) {
				G.A.A=ReadCoord(ACDBF);
				G.A.B=ReadCoord(ACDBF);
				G.A.C=ReadCoord(ACDBF);
				G.A.D=ReadCoord(ACDBF);
				SetEnvirons(true);
			}
			else {
				F.A.A=ReadCoord(ACDBF);
				F.A.B=ReadCoord(ACDBF);
				F.A.C=ReadCoord(ACDBF);
				F.A.D=ReadCoord(ACDBF);
				if (F.A.A>F.A.C || F.A.B>F.A.D) {
					IntPtr tempMirror=IntPtr.Zero;
					IntPtr page=IntPtr.Zero;
					LPD.HN(this.A,ImageGear.Vector.ImGearVectEntities.BLOCK, "", ref tempMirror);
					if (F.A.A>F.A.C) {
						LPD.XE(tempMirror, (float)-1, (float)1, (float)1, 0);
					}
					if (F.A.B>F.A.D) {
						LPD.XE(tempMirror, (float)1, (float)-1, (float)1, 0);
					}
					LPD.GF(block, ref page);
					LPD.CF(page,tempMirror);
					block=tempMirror;
				}
				// The F-based sizes follow the picture's own extent.
				SetEnvirons(false);
			}
		}

		/// <summary>
		/// Only the first word is read into X; ParseTables passes over the rest of the body.
		/// </summary>
		void ReadScalingMode(VDB ACDBF,int len,IntPtr block) {
			if(len>=31)	len=(ushort)ReadShort(ACDBF); 
			X=(ushort)ReadShort(ACDBF);
		}

		/// <summary>
		/// Reads a line type number n, a length, and up to 16 dash and gap lengths, and turns them
		/// into a 16-bit mask filled from the top bit. Entries at even positions set bits and odd
		/// ones leave them clear. Each entry takes (int)(length × 16 / total) bits, with 1 as the
		/// minimum. Lengths 3 and 1 total 4, so 12 set bits follow then 4 clear ones: 0xFFF0. n,
		/// the length and the mask go to LC.
		/// </summary>
		void ReadLineTypeDefinition(VDB ACDBF,int len,IntPtr block) {
			if(len>=31)
				len=(ushort)ReadShort(ACDBF);
			// The continuation bit is dropped, so len is just the size of the first partition.
			len&=~32768;
			long org_pos=ACDBF.GB;
			int n=ReadInt(ACDBF,Q);
			float my_len=ReadCoord(ACDBF);
			int[] a=new int[16];
			int s=0;
			int i=0;
			int ii,jj;
			for (;(ACDBF.GB-org_pos)<len && s<16;s++) {
				/* lengths of dashes and gaps */
				int val=ReadInt(ACDBF,N);
				// A zero length counts as 1, so the total can't be 0 and every entry still gets a
				// bit. Bits beyond the sixteenth are lost once lnPtrnSft shifts down to 0.
				if(val==0) val=1;
				i+=val;
				a[s]=val;
			}
			float my_i = 16f/i;
			ushort lnPtrn=0;
			ushort lnPtrnSft=32768;
			for (ii=0;ii<s;ii++) {
				int tempi=(int)(a[ii]*my_i); 
				if (tempi==0) tempi=1;
				for (jj=0;jj<tempi;jj++) {
					if ((ii&1)==0) lnPtrn|=lnPtrnSft;
					lnPtrnSft >>= 1;
				}
			}
			LC(n,my_len,lnPtrn);
		}

		/// <summary>
		/// V is the mode that SetEdgeProperties passes to GetLineWidth and that SetEnvirons uses
		/// for the default edge width.
		/// </summary>
		void ReadEdgeWidthMode(VDB ACDBF,int len,IntPtr block) {
			if(len>=31)	len=(ushort)ReadShort(ACDBF); 
			V=(ushort)ReadShort(ACDBF);
		}

		/// <summary>
		/// U plays the same part for line widths, in ReadPolyline, the arcs, curves and
		/// SetEnvirons.
		/// </summary>
		void ReadLineWidthMode(VDB ACDBF,int len,IntPtr block) {
			if(len>=31)	
				len=(ushort)ReadShort(ACDBF); 
			U=(ushort)ReadShort(ACDBF);
		}

		/// <summary>
		/// W selects how CreateMarker scales marker sizes and how SetEnvirons derives the default
		/// one.
		/// </summary>
		void ReadMarkerSizeMode(VDB ACDBF,int len,IntPtr block) {
			if(len>=31)
				len=(ushort)ReadShort(ACDBF);
			W=(ushort)ReadShort(ACDBF);
		}

		/// <summary>
		/// Stores a line bundle entry (type, width, colour) at the index read first. When the array
		/// is too short, it is reallocated to exactly i+1 entries and the LB.B existing ones are
		/// copied. LB.B becomes i+1 afterwards. A negative index, or int.MaxValue, for which i+1
		/// would overflow, is ignored, and ParseTables passes over the rest.
		/// </summary>
		void ReadLineBundle(VDB ACDBF,int len,IntPtr block) {
			if(len>=31) len=(ushort)ReadShort(ACDBF);
			int i=ReadInt(ACDBF,Q);
			if(i<0 || i==int.MaxValue) return;
			if(LB.B<=i) {
				VRD.DRD[] newarray=new VRD.DRD[i+1];
				if (LB.A!=null) {
					Array.Copy(LB.A,0,newarray,0,LB.B);
				}
				LB.A=newarray;
			}
			LB.A[i].B=ReadInt(ACDBF,Q);
			LB.A[i].A=ReadCoord(ACDBF);
			ReadColor(ACDBF,ref LB.A[i].C);
			LB.B=i+1;
		}

		/// <summary>
		/// Same scheme as ReadLineBundle for marker bundles: type, size and colour go into LB.C,
		/// with the count in LB.D, as CreateMarker reads them.
		/// </summary>
		void ReadMarkerBundle(VDB ACDBF,int len,IntPtr block) {
			if(len>=31) len=(ushort)ReadShort(ACDBF);
			int i=ReadInt(ACDBF,Q);
			if(i<0 || i==int.MaxValue) return;
			if(LB.D<=i) {
				VRD.ERD[] newarray= new VRD.ERD[i+1];
				if (LB.C!=null) {
					Array.Copy(LB.C,0,newarray,0,LB.D);
				}
				LB.C=newarray;
			}
			LB.C[i].B=ReadInt(ACDBF,Q);
			LB.C[i].A=ReadCoord(ACDBF);
			ReadColor(ACDBF,ref LB.C[i].C);
			LB.D=i+1;
		}

		/// <summary>
		/// Text bundles hold an index A, a 16-bit B, two reals in layout M stored as D then C, and
		/// a colour E, counted by LB.J. ReadText uses A as the font number, C as the expansion and
		/// E as the colour.
		/// </summary>
		void ReadTextBundle(VDB ACDBF,int len,IntPtr block) {
			if(len>=31) len=(ushort)ReadShort(ACDBF);
			int i=ReadInt(ACDBF,Q);
			if(i<0 || i==int.MaxValue) return;
			if(LB.J<=i) {
				VRD.HRD[] newarray= new VRD.HRD[i+1];
				if (LB.I!=null) {
					Array.Copy(LB.I,0,newarray,0,LB.J);
				}
				LB.I=newarray;
			}
			LB.I[i].A=ReadInt(ACDBF,Q);
			LB.I[i].B=ReadShort(ACDBF);
			LB.I[i].D=ReadReal(ACDBF,M);
			LB.I[i].C=ReadReal(ACDBF,M);
			ReadColor(ACDBF,ref LB.I[i].E);
			LB.J=i+1;
		}

		/// <summary>
		/// Fill bundles hold a 16-bit style, a colour and two indexes, counted by LB.F.
		/// SetFillProperties uses A, B and C.
		/// </summary>
		void ReadFillBundle(VDB ACDBF,int len,IntPtr block) {
			if(len>=31) len=(ushort)ReadShort(ACDBF);
			int i=ReadInt(ACDBF,Q);
			if(i<0 || i==int.MaxValue) return;
			if(LB.F<=i) {
				VRD.FRD[] newarray=new VRD.FRD[i+1];
				if (LB.E!=null) {
					Array.Copy(LB.E,0,newarray,0,LB.F);
				}
				LB.E=newarray;
			}
			LB.E[i].A=ReadShort(ACDBF);
			ReadColor(ACDBF,ref LB.E[i].B);
			LB.E[i].C=ReadInt(ACDBF,Q);
			LB.E[i].D=ReadInt(ACDBF,Q);
			LB.F=i+1;
		}

		/// <summary>
		/// Edge bundles mirror line bundles and are read by SetEdgeProperties through LB.G and
		/// LB.H.
		/// </summary>
		void ReadEdgeBundle(VDB ACDBF,int len,IntPtr block) {
			if(len>=31) len=(ushort)ReadShort(ACDBF);
			int i=ReadInt(ACDBF,Q);
			if(i<0 || i==int.MaxValue) return;
			if(LB.H<=i) {
				VRD.GRD[] newarray=new VRD.GRD[i+1];
				if (LB.G!=null) {
					Array.Copy(LB.G,0,newarray,0,LB.H);
				}
				LB.G=newarray;
			}
			LB.G[i].B=ReadInt(ACDBF,Q);
			LB.G[i].A=ReadCoord(ACDBF);
			ReadColor(ACDBF,ref LB.G[i].C);
			LB.H=i+1;
		}

		/// <summary>
		/// Maps the form, exponent bits and fraction bits to the layout code M used by ReadReal.
		/// Form 0 with 9/23 gives 0 and with 12/52 gives 1. Any other form with 16/16 gives 2 and
		/// with 32/32 gives 3. Other combinations keep the previous M.
		/// </summary>
		void ReadRealPrecision(VDB ACDBF,int len,IntPtr block) {
			if(len>=31) len=(ushort)ReadShort(ACDBF);
			ushort form=(ushort)ReadShort(ACDBF);
			int exp_bits=(ushort)ReadShort(ACDBF);
			int frac_bits=(ushort)ReadShort(ACDBF);
			if (form==0) {
				if((exp_bits==9) && (frac_bits==23)) 
					M=0;
				else if((exp_bits==12) && (frac_bits==52)) 
					M=1;
			} else {
				if((exp_bits==16) && (frac_bits==16)) 
					M=2;
				else if((exp_bits==32) && (frac_bits==32))
					M=3;
			}
		}

		/// <summary>
		/// P is the bit width of colour indexes; the new value is read with the integer width N.
		/// </summary>
		void ReadColourIndexPrecision(VDB ACDBF,int len,IntPtr block) {
			if(len>=31) len=(ushort)ReadShort(ACDBF);
			P=ReadInt(ACDBF,N);
		}

		/// <summary>
		/// Q is the bit width of index parameters such as bundle, type and order numbers.
		/// </summary>
		void ReadIndexPrecision(VDB ACDBF,int len,IntPtr block) {
			if(len>=31) len=(ushort)ReadShort(ACDBF);
			Q=ReadInt(ACDBF,N);
		}

		/// <summary>
		/// S is the integer width ReadCoord uses while R is 0.
		/// </summary>
		void ReadVdcIntegerPrecision(VDB ACDBF,int len,IntPtr block) {
			if(len>=31) len=(ushort)ReadShort(ACDBF);
			S=ReadInt(ACDBF,N);
		}

		/// <summary>
		/// Same mapping as ReadRealPrecision, stored in T for real coordinates and tile scales.
		/// </summary>
		void ReadVdcRealPrecision(VDB ACDBF,int len,IntPtr block) {
			if(len>=31) len=(ushort)ReadShort(ACDBF);
			ushort form=(ushort)ReadShort(ACDBF);
			int exp_bits=(ushort)ReadShort(ACDBF);
			int frac_bits=(ushort)ReadShort(ACDBF);
			if (form==0) {
				if((exp_bits==9) && (frac_bits==23)) 
					T=0;
				else if((exp_bits==12) && (frac_bits==52)) 
					T=1;
			} else {
				if((exp_bits==16) && (frac_bits==16)) 
					T=2;
				else if((exp_bits==32) && (frac_bits==32)) 
					T=3;
			}
		}

		/// <summary>
		/// Reads a 16-bit indicator and a colour. Indicator 0 removes the first matching CC entry.
		/// Any other value adds the colour unless RC already finds it, so CC never holds two
		/// entries RC would treat as equal.
		/// </summary>
		void ReadTransparentColour(VDB ACDBF,int len,IntPtr block) {
			VRD.KRD temp_color=new VRD.KRD();
			if(len>=31) len=(ushort)ReadShort(ACDBF);
			ushort clear_indicator=(ushort)ReadShort(ACDBF);
			ReadColor(ACDBF,ref temp_color);
			int finded_index=RC(FB,ref temp_color);
			if (clear_indicator==0) {
				if (finded_index >=0) {
					CC.RemoveAt(finded_index);
				}
			}
			else {
				if (finded_index<0) {
					CC.Add(temp_color);
				}
			}
		}

		/// <summary>
		/// O is the bit width of each direct colour component.
		/// </summary>
		void ReadColourPrecision(VDB ACDBF,int len,IntPtr block) {
			if(len>=31) len=(ushort)ReadShort(ACDBF);
			O=ReadInt(ACDBF,N);
		}

		/// <summary>
		/// Grows the palette BB when the new highest index exceeds EB; a smaller or equal index
		/// changes nothing. Entries up to EB are kept. Entries from EB+1 up to 255 are filled from
		/// the VRD.UB table, three bytes each starting at (EB+1)×3, and any beyond 255 are cleared.
		/// With EB = 63 and a new index of 300, entries 64–255 take UB[192..767], 256–300 are
		/// zeroed, and EB becomes 300.
		/// </summary>
		void ReadMaximumColourIndex(VDB ACDBF,int len,IntPtr block) {
			if(len>=31) len=(ushort)ReadShort(ACDBF);
			int idx_size=ReadInt(ACDBF,P);
			if(idx_size>EB) {
				ImageGear.Core.ImGearRGBQuad[] arrCtltColorTable=new ImageGear.Core.ImGearRGBQuad[idx_size+1]; 
				Array.Copy(BB,0,arrCtltColorTable,0,EB+1);
				if (EB<0xff) {
					int j=0;
					int size=(idx_size<0xff)?idx_size:0xff;
					j=EB+1;
					int j1=(EB+1)*3;
					for (;j<=size;++j) {
						arrCtltColorTable[j].Red=VRD.UB[j1++];
						arrCtltColorTable[j].Green=VRD.UB[j1++];
						arrCtltColorTable[j].Blue=VRD.UB[j1++];
					}
					EB=size;
				}
				if (EB<idx_size) {
					Array.Clear(arrCtltColorTable,EB+1,idx_size-EB);
				}
				BB=arrCtltColorTable;
				EB=idx_size;
			}
		}

		/// <summary>
		/// Switching between integer and real coordinates resets the default extent to the range
		/// for the new type.
		/// </summary>
		void ReadVdcType(VDB ACDBF,int len,IntPtr block) {
			if(len>=31) len=(ushort)ReadShort(ACDBF);
			R=(ushort)ReadShort(ACDBF);
			SetDefaultExtent();
		}

		/// <summary>
		/// The new width is read with the old N, so it takes effect only for later values.
		/// </summary>
		void ReadIntegerPrecision(VDB ACDBF,int len,IntPtr block) {
			if(len>=31) len=(ushort)ReadShort(ACDBF);
			N=ReadInt(ACDBF,N);
		}

		/// <summary>
		/// DB is the colour model, checked by SetColorEnvirons and ReadColourTable.
		/// </summary>
		void ReadColourModel(VDB ACDBF,int len,IntPtr block) {
			if(len>=31) len=(ushort)ReadShort(ACDBF);
			DB=(ushort)ReadShort(ACDBF);
			if(K) SetColorEnvirons();
		}

		/// <summary>
		/// K stays set for the whole nested parse, so every attribute reader in it writes G instead
		/// of F.
		/// </summary>
		void ReadDefaultsReplacement(VDB ACDBF,int len,IntPtr block) {
			K=true;
			if(len>=31) len=(ushort)ReadShort(ACDBF);
			ParseTables(ACDBF,block,len);
			K=false;
		}

		/// <summary>
		/// Resets F from G, then scans forward for the (MB+1)-th element of type 96, counting from
		/// 0. It first steps back over the header ParseTables just read, so the element that
		/// triggered the call is included. Each element's body is passed over as in UC, and the
		/// scan stops right after the wanted one. Type 0 means no more data and returns false. With
		/// MB = 1, the first type-96 element raises find_count to 1 and the second ends the scan.
		/// </summary>
		bool SeekToPicture(VDB ACDBF,int len,IntPtr block) {
			/* Restore global pattern to initial state */
			F=G;
			ACDBF.OB(-2,RDB.Current);	/*change file point to old position*/
			int find_count=0;
			// Y stays true until EndPicture clears it; ReadBackgroundColour checks it.
			Y=true;
			while(true) {
				ushort len1=0;
				ushort curr_type=ReadCommandHeader(ACDBF,ref len1);
				long file_pos=ACDBF.GB;
				if (curr_type==0) return false;	/*no data*/ 
				len1+=(ushort)(len1%2);
				if (len1<31) {
					ACDBF.OB(file_pos+len1,RDB.Begin);
				}
				else {
					ushort temp_len;int result_len=0;
					ACDBF.OB(file_pos,RDB.Begin);
					do {
						temp_len=(ushort)ReadShort(ACDBF);
						int len_cur=(temp_len&32767);
						ACDBF.OB(len_cur,RDB.Current);
						result_len=result_len+len_cur;
					} while((temp_len&32768)!=0);
					if((result_len&1)!=0) {
						ACDBF.OB(1,RDB.Current);
					}
				}
				if (curr_type==96) {
					if(find_count==MB) {
						break;	/*succesfull*/
					}
					find_count++;	/*continue*/
				}
			}
			return true;	/*succesfull*/
		}

		/// <summary>
		/// Reads and discards one 16-bit value.
		/// </summary>
		void ReadUnusedValue(VDB ACDBF,int len,ref IntPtr block) {
			if(len>=31) len=(ushort)ReadShort(ACDBF);
			short temp=ReadShort(ACDBF);
		}

		/// <summary>
		/// Opens a figure: a FIGURE entity gets fill and edge settings from the current attributes,
		/// goes under block's header and is kept in NB. While NB is non-zero, the primitive readers
		/// put their entities under NB rather than block and mostly use edge settings only.
		/// </summary>
		void BeginFigure(VDB ACDBF,int len,IntPtr block) {
			IntPtr temp=IntPtr.Zero; IntPtr page=IntPtr.Zero;
			LPD.HN(this.A,ImageGear.Vector.ImGearVectEntities.FIGURE, "", ref temp);
			SetFillProperties(temp);
			SetEdgeProperties(temp);
			LPD.GF(block,ref page);
			LPD.CF(page,temp);
			NB=temp;
		}

		/// <summary>
		/// Clears NB, so later primitives go to the picture block again.
		/// </summary>
		void EndFigure(VDB ACDBF,int len,IntPtr block) {
			NB=IntPtr.Zero; 
		}

		/// <summary>
		/// Fills consecutive palette entries from a starting index and handles the partition chain
		/// itself. When len is 31, each partition's word is read here; its low 15 bits bound the
		/// entries read and its top bit says whether another follows. Runs only when DB is 1. An
		/// index outside 0..EB stops at once: with EB = 63 and start 62, entries 62 and 63 are
		/// filled and the third returns without setting AB.
		/// </summary>
		void ReadColourTable(VDB ACDBF,int len,IntPtr block) {
			if(DB!=1) return;
			int str_len;
			int header;
			int palette_index=-1;
			long file_pos;
			do {
				if(len>=31) {
					header=(ushort)ReadShort(ACDBF);
				}
				else header=len;
				str_len=header&32767;
				file_pos=ACDBF.GB;
				// The start index appears once, in the first partition; later partitions continue
				// from where the last one stopped.
				if(palette_index==-1) 
					palette_index=ReadInt(ACDBF,P);
			    while((ACDBF.GB-file_pos)<str_len) {
					if (palette_index<0 || palette_index>EB) return;
					int r=ReadInt(ACDBF,O);
					int g=ReadInt(ACDBF,O);
					int b=ReadInt(ACDBF,O);
					BB[palette_index].Red=(byte)r;
					BB[palette_index].Green=(byte)g;
					BB[palette_index].Blue=(byte)b;
					palette_index++;
			    }
		    } while((header&32768)!=0);
		    // VC uses AB together with EB to choose the indexed colour space.
		    if (palette_index!=-1) AB=true;
		}

		/// <summary>
		/// Reads (type, value) word pairs until len bytes are used. Types below 18 store their
		/// value in OB, where a non-zero value makes the readers take that attribute from a bundle;
		/// larger types are read and ignored.
		/// </summary>
		void ReadAspectSourceFlags(VDB ACDBF,int len,IntPtr block) {
			if(len>=31) len=(ushort)ReadShort(ACDBF);
			long file_pos=ACDBF.GB;
			while((ACDBF.GB-file_pos)<len) {
				ushort context_type=(ushort)ReadShort(ACDBF);
				ushort context_value=(ushort)ReadShort(ACDBF);
				if(context_type<18){
					OB[context_type]=context_value;
				}
			}
		}

		/// <summary>
		/// The attribute setters share one rule: under K (inside a defaults replacement) the value
		/// goes to G, otherwise to the current attributes in F.
		/// </summary>
		void ReadLineWidth(VDB ACDBF,int len,IntPtr block) {
			if(len>=31) len=(ushort)ReadShort(ACDBF);
			if(K) {
				G.B.B=ReadCoord(ACDBF);
			}
			else {
				F.B.B=ReadCoord(ACDBF);
			}
		}

		void ReadLineBundleIndex(VDB ACDBF,int len,IntPtr block) {
			if(len>=31) len=(ushort)ReadShort(ACDBF);
			if(K) {
				G.B.A=ReadInt(ACDBF,Q);
			}
			else {
				F.B.A=ReadInt(ACDBF,Q);
			}
		}

		void ReadLineType(VDB ACDBF,int len,IntPtr block) {
			if(len>=31) len=(ushort)ReadShort(ACDBF);
			if(K) {
				G.B.C=ReadInt(ACDBF,Q);
			}
			else {
				F.B.C=ReadInt(ACDBF,Q);
			}
		}

		void ReadLineColour(VDB ACDBF,int len,IntPtr block) {
			if(len>=31) len=(ushort)ReadShort(ACDBF);
			if(K) {
				ReadColor(ACDBF,ref G.B.D);
			}
			else {
				ReadColor(ACDBF,ref F.B.D);
			}
		}

		/// <summary>
		/// Creates one POLYLINE from all points of the element, under NB when a figure is open and
		/// under block otherwise. The point size comes from KC, and ReadPoint reads points across
		/// partitions. For a disjoint polyline, EQ with -1 is applied at every second vertex (num
		/// 1, 3, …), pairing points 0–1, 2–3 and so on. In a figure only edge settings apply;
		/// otherwise the line bundle or F.B supplies them, as chosen by OB[0], OB[2] and OB[1].
		/// </summary>
		void ReadPolyline(VDB ACDBF,int len,IntPtr block,bool disjoint) {
			IntPtr prevptr=NB;
			IntPtr wblock=IntPtr.Zero;
			IntPtr wheader=IntPtr.Zero;
			IntPtr head=IntPtr.Zero;
			ImageGear.Vector.ImGearVectorVertex temp_vertex=new ImageGear.Vector.ImGearVectorVertex();
			temp_vertex.m_flags = 0;
			temp_vertex.m_point.m_z = 0f;
			LPD.HN(this.A,ImageGear.Vector.ImGearVectEntities.POLYLINE, "", ref wblock);
			if (prevptr!=IntPtr.Zero) {
				LPD.UJ(prevptr,ref wheader);
			}
			else 
				LPD.GF(block,ref wheader);
			LPD.CF(wheader,wblock);
			if(len>=31) len=(ushort)ReadShort(ACDBF);
			int num=0;
			int req_len=KC();
			float x=(float)0.0;
			float y=(float)0.0;
			LPD.PF(wblock, ref head);
			int find_pos=0;
			int cur_pos=0;
			// len and find_pos carry the partition state between ReadPoint calls; find_pos starts
			// at 0 because the points open the body.
			while(ReadPoint(ACDBF,req_len,ref len,ref find_pos,ref x,ref y)) {
				temp_vertex.m_point.m_x=x;
				temp_vertex.m_point.m_y=y;
				LPD.CQ(head, ref cur_pos);
				LPD.BQ(head, cur_pos, ref temp_vertex);
				if(disjoint && (num & 1)!=0) {
					LPD.EQ(head, cur_pos, -1);
				}
				num++;
			}
			// When a bundle is selected with an index outside 0..LB.B-1, the type falls back to
			// F.B.A and the colour and width to G.B.
			bool check=(F.B.A >= 0 && LB.B > F.B.A);
			int line_type;
			if (OB[0]!=0) line_type=(check?LB.A[F.B.A].B: F.B.A);	//LINETYPE
			else line_type=F.B.C;
			ImageGear.Vector.ImGearVectorColorEx line_color;
			if (OB[2]!=0) {												//LINE COLOR
				if (check) line_color=ConvertColor(ref LB.A[F.B.A].C);
				else line_color=ConvertColor(ref G.B.D);
			}
			else line_color=ConvertColor(ref F.B.D);
			float line_width;
			if (OB[1]!=0) line_width=(check?LB.A[F.B.A].A: G.B.B);  //LINEWIDTH
			else line_width=F.B.B;
			if(prevptr!=IntPtr.Zero) {
				SetEdgeProperties(wblock);
			}
			else {
				SetLines(wblock, GetLineWidth(U, line_width),line_type);
				LPD.YO(wblock, ref line_color);
			}
		}

		/// <summary>
		/// Works only inside a figure: a CONNECTION entity is added to NB's list through UJ and CF
		/// and given edge settings. Outside a figure the element is ignored.
		/// </summary>
		void AddConnection(VDB ACDBF,int len,IntPtr block) {
			IntPtr refPOLYline=NB;
			IntPtr wblock=IntPtr.Zero;
			IntPtr head=IntPtr.Zero;
			if(refPOLYline!=IntPtr.Zero) {
				LPD.HN(this.A,ImageGear.Vector.ImGearVectEntities.CONNECTION, "", ref wblock);
				LPD.UJ(refPOLYline, ref head);
				LPD.CF(head,wblock);
				SetEdgeProperties(wblock);
			}
		}

		/// <summary>
		/// Adds a VIEWPORT linked through VK to a new BLOCK and reads two corners. F.A replaces
		/// them when they coincide in x or in y (squared difference below 1e-12), so corners (5,0)
		/// and (5,100) fall back to the extent. The corners go to two pairs of setters, then J is
		/// set and the following elements are parsed into the new block until the next viewport
		/// header or the picture's end.
		/// </summary>
		void ReadViewport(VDB ACDBF,int len,IntPtr block) {
			IntPtr wblock=IntPtr.Zero;
			IntPtr EndBlock=IntPtr.Zero;
			IntPtr wheader=IntPtr.Zero;
			ImageGear.Vector.ImGearVectorPoint3D p1,p2;
			p1.m_z=0f;p2.m_z=0f;
			LPD.HN(this.A,ImageGear.Vector.ImGearVectEntities.VIEWPORT, "", ref EndBlock);
			LPD.HN(this.A,ImageGear.Vector.ImGearVectEntities.BLOCK, "", ref wblock);
			LPD.VK(EndBlock, wblock);
			LPD.GF(block,ref wheader);
			LPD.CF(wheader, EndBlock);
			if(len>=31) len=(ushort)ReadShort(ACDBF);
			p1.m_x=ReadCoord(ACDBF);
			p1.m_y=ReadCoord(ACDBF);
			p2.m_x=ReadCoord(ACDBF);
			p2.m_y=ReadCoord(ACDBF);
			
			if(((p2.m_x - p1.m_x) * (p2.m_x - p1.m_x) < 1e-12)||((p2.m_y - p1.m_y) * (p2.m_y - p1.m_y) < 1e-12)) {
				p1.m_x =(float)F.A.A;
				p1.m_y =(float)F.A.B;
				p2.m_x =(float)F.A.C;
				p2.m_y =(float)F.A.D;
			}
			LPD.KQ(EndBlock,ref p1);
			LPD.MQ(EndBlock,ref p2);
			LPD.OQ(EndBlock,ref p1);
			LPD.QQ(EndBlock,ref p2);
			J = true;
			ParseTables(ACDBF,wblock,-1);
		}

		/// <summary>
		/// Reads NB's flags through VJ and writes them back through WJ; with no figure open nothing
		/// happens.
		/// </summary>
		void CloseFigureRegion(VDB ACDBF,int len,IntPtr block) {
			IntPtr myblock=NB;
			int newflags=0;
			if(myblock!=IntPtr.Zero) {
				LPD.VJ(myblock,ref newflags);
				LPD.WJ(myblock,newflags);
			}
		}

		void ReadTextBundleIndex(VDB ACDBF,int len,IntPtr block) {
			if(len>=31) len=(ushort)ReadShort(ACDBF);
			if(K) {
				G.D.B=ReadInt(ACDBF,N);
			}
			else {
				F.D.B=ReadInt(ACDBF,N);
			}
		}

		void ReadTextColour(VDB ACDBF,int len,IntPtr block) {
			if(len>=31) len=(ushort)ReadShort(ACDBF);
			if(K) {
				ReadColor(ACDBF,ref G.D.C);
			}
			else {
				ReadColor(ACDBF,ref F.D.C);
			}
		}

		void ReadCharacterHeight(VDB ACDBF,int len,IntPtr block) {
			if(len>=31) len=(ushort)ReadShort(ACDBF);
			if(K) {
				G.D.D=ReadCoord(ACDBF);
			}
			else {
				F.D.D=ReadCoord(ACDBF);
			}
		}

		/// <summary>
		/// The font index is 1-based: ReadText subtracts 1 from it to index JB.
		/// </summary>
		void ReadTextFontIndex(VDB ACDBF,int len,IntPtr block) {
			if(len>=31) len=(ushort)ReadShort(ACDBF);
			if(K) {
				G.D.E=ReadInt(ACDBF,N);
			}
			else {
				F.D.E=ReadInt(ACDBF,N);
			}
		}

		void ReadCharacterSpacing(VDB ACDBF,int len,IntPtr block) {
			if(len>=31) len=(ushort)ReadShort(ACDBF);
			if(K) {
				G.D.O=ReadReal(ACDBF,M);
			}
			else {
				F.D.O=ReadReal(ACDBF,M);
			}
		}

		void ReadCharacterExpansion(VDB ACDBF,int len,IntPtr block) {
			if(len>=31) len=(ushort)ReadShort(ACDBF);
			if(K) {
				G.D.A=ReadReal(ACDBF,M);
			}
			else {
				F.D.A=ReadReal(ACDBF,M);
			}
		}

		/// <summary>
		/// F.D.N is also the shift applied to 512 in ReadText when the element carries an extent.
		/// </summary>
		void ReadTextPath(VDB ACDBF,int len,IntPtr block) {
			if(len>=31) len=(ushort)ReadShort(ACDBF);
			if(K) {
				G.D.N=ReadShort(ACDBF);
			}
			else {
				F.D.N=ReadShort(ACDBF);
			}
		}

		void ReadTextAlignment(VDB ACDBF,int len,IntPtr block) {
			if(len>=31) len=(ushort)ReadShort(ACDBF);
			if(K) {
				G.D.J=(ushort)ReadShort(ACDBF);
				G.D.K=(ushort)ReadShort(ACDBF);
				G.D.L=ReadReal(ACDBF,M);
				G.D.M=ReadReal(ACDBF,M);
			}
			else {
				F.D.J=(ushort)ReadShort(ACDBF);
				F.D.K=(ushort)ReadShort(ACDBF);
				F.D.L=ReadReal(ACDBF,M);
				F.D.M=ReadReal(ACDBF,M);
			}
		}

		/// <summary>
		/// F.D.P selects the rotation in ReadText: 0 gives 0, 1 gives π, 2 gives π/2 and 3 gives
		/// −π/2.
		/// </summary>
		void ReadTextDirection(VDB ACDBF,int len,IntPtr block) {
			if(len>=31) len=(ushort)ReadShort(ACDBF);
			if(K) {
				G.D.P=(ushort)ReadShort(ACDBF);
			}
			else {
				F.D.P=(ushort)ReadShort(ACDBF);
			}
		}

		void ReadCharacterOrientation(VDB ACDBF,int len,IntPtr block) {
			if(len>=31) len=(ushort)ReadShort(ACDBF);
			if(K) {
				G.D.F=ReadCoord(ACDBF);
				G.D.G=ReadCoord(ACDBF);
				G.D.H=ReadCoord(ACDBF);
				G.D.I=ReadCoord(ACDBF);
			}
			else {
				F.D.F=ReadCoord(ACDBF);
				F.D.G=ReadCoord(ACDBF);
				F.D.H=ReadCoord(ACDBF);
				F.D.I=ReadCoord(ACDBF);
			}
		}

		/// <summary>
		/// Builds a TEXT entity, or adds to the last one, from the current text attributes. Types
		/// 16512 and 16544 carry alignment flags and a position, and 16544 also carries an extent.
		/// Type 16576 carries only the final flag and the string, and adds to the entity kept in
		/// PB. A zero final flag keeps the entity in PB for later additions; a non-zero one clears
		/// PB.
		/// </summary>
		void ReadText(VDB ACDBF,int len,IntPtr block,ushort opertype) {
			byte[] str=new byte[256];
			if(len>=31) len=(ushort)ReadShort(ACDBF);
			float rotate_cos,rotate_sin;
			ImageGear.Vector.ImGearVectorColorEx text_color;
			int find_style;
			bool check=(F.D.B>=0 && LB.J>F.D.B);
			float obliq;
			// orientation is the angle of the vector (F.D.H, F.D.I). It is applied to the entity
			// through YE unless MC(orientation) holds, and it is added to the angle of (F.D.G,
			// F.D.F) for the font.
			float orientation=(float)Math.Atan2(F.D.I,F.D.H);
			// The font index comes from the text bundle when OB[6] is set and the bundle index is
			// valid. Otherwise it is F.D.B itself when that does not exceed KB, else G.D.E. All
			// are 1-based, so index 1 selects JB[0].
			if (OB[6]!=0) {
				if (check) find_style=LB.I[F.D.B].A-1;
				else if (F.D.B <= KB) find_style=F.D.B-1;
				else find_style=G.D.E-1;
			}
			else 
				find_style=F.D.E-1;
			if (OB[10]!=0) {											//COLOR
				if (check) text_color=ConvertColor(ref LB.I[F.D.B].E);
				else text_color=ConvertColor(ref G.D.C);
			}
			else
				text_color=ConvertColor(ref F.D.C);
			if(OB[8]!=0 && check)
				obliq=LB.I[F.D.B].C;
			else 
				obliq=F.D.A;
			// An expansion below 1e-6, zero included, is treated as 1, so the width passed to OG
			// isn't zero.
			if (obliq<1e-06) obliq=(float)1.0;
			float rotate=(float)0.0;
			int attrib;
			float shift_x,shift_y,extent_x,extent_y,pos_x,pos_y;
			short final_flag;
			ImageGear.Vector.ImGearVectorPoint3D ep;
			ImageGear.Vector.ImGearVectorPoint2D sh;
			IntPtr temp,fonttemp,header;
			int fr;string name; IntPtr font;
			ushort horizrot=F.D.P;
			switch(horizrot)
			{
				case 0:rotate=(float)0.0;break;
				case 1:rotate=3.1415927f;break;
				case 2:rotate=1.5707964f;break;
				case 3:rotate=-1.5707964f;break;
			}
			attrib=0;
			shift_x=0f;
			shift_y=0f;
			extent_x=0f;
			extent_y=0f;
			pos_x=0f;
			pos_y=0f;
			// attrib gathers flags from horizontal alignment F.D.J and vertical alignment F.D.K. A
			// value of 0 for either derives the flag from the path F.D.P, and values 4 and 6 also
			// take a shift from F.D.L or F.D.M.
			if(opertype==16512 || opertype==16544) {
				horizrot=F.D.J;
				switch(horizrot) 
				{	
					case 0: 
						horizrot=F.D.P;
						switch(horizrot)
						{
							case 0: attrib|=1; break;
							case 1: attrib|=4; break;
							case 2:
							case 3: attrib|=2; break;
						} break;
					case 1: attrib|=1; break;
					case 2: attrib|=2; break;
					case 3: attrib|=4; break;
					case 4: attrib|=128; shift_x=F.D.L; break;
				}
				horizrot=F.D.K;
				switch (horizrot)
				{
					case 0:
						horizrot=F.D.P;
						switch(horizrot)
						{
							case 0:
							case 1:
							case 2: attrib|=64; break;
							case 3: attrib|=8; break;
						} break;
					case 4: attrib|=64; break;
					case 5: attrib|=32; break;
					case 1:
					case 2: attrib|=8; break;
					case 3: attrib|=16; break;
					case 6: attrib|=256; shift_y=F.D.M; break;
				}
				if(opertype==16544) {
					extent_x=ReadCoord(ACDBF);
					extent_y=ReadCoord(ACDBF);
					attrib|=512<<F.D.N;
				}
				pos_x=ReadCoord(ACDBF);
				pos_y=ReadCoord(ACDBF);
			}
			final_flag=ReadShort(ACDBF);
			int textLen=ACDBF.LB();
			// Strings whose length byte is below 255 fit the 256-byte buffer with their
			// terminating 0; a long-form string gets a buffer of its length plus one.
			if(textLen==255) {		// long form: the length follows in a word
				textLen=ReadShort(ACDBF)&32767;
				str=new byte[textLen+1];
			}
			ACDBF.MB(str,0,textLen);
			str[textLen]=0;
			temp=IntPtr.Zero;
			fonttemp=IntPtr.Zero;
			header=IntPtr.Zero;
			ep.m_z=0f;
			LPD.GF(block,ref header);
			if(opertype!=16576) {
				rotate_cos=(float)Math.Cos(rotate);
				rotate_sin=(float)Math.Sin(rotate);
				LPD.HN(this.A,ImageGear.Vector.ImGearVectEntities.TEXT, "", ref temp);
				LPD.DH(temp, 0, ref fonttemp);
				LPD.MH(temp, rotate);
				ep.m_x=pos_x;
				ep.m_y=pos_y;
				LPD.WE(temp,ep.m_x,ep.m_y,ep.m_z,0);
				LPD.IH(temp, attrib);
				sh.m_x=shift_x;
				sh.m_y=shift_y;
				LPD.SQ(temp, ref sh);
				// The extent is rotated by −rotate and its parts made positive, so a 100 × 20 box
				// with rotate = π/2 becomes 20 × 100.
				float old_x=extent_x;
				extent_x=old_x*rotate_cos+extent_y*rotate_sin;
				extent_y=-old_x*rotate_sin+extent_y*rotate_cos;
				if(extent_x<0f) extent_x=-extent_x;
				if(extent_y<0f) extent_y=-extent_y;
				sh.m_x=extent_x;
				sh.m_y=extent_y;
				LPD.UQ(temp, ref sh);
				if(final_flag==0) PB=temp;
				if(!MC(orientation)) {
					LPD.YE(temp, orientation, 0f, 0f, 1f, -1);
				}
				LPD.CF(header,temp);
			}
			else {
				// An addition with no open entity returns only after the string has been read, so
				// the parameters are still consumed.
				if(PB!=IntPtr.Zero) {
					temp=PB;
					LPD.EH(temp, -1, ref fonttemp);
				}
				else return;
			}
			fr=400;font=IntPtr.Zero;
			if(find_style>=0 && find_style<KB) {
				name=JB[find_style].ToUpper();
				// The name check is made on the upper-case copy, so any letter case matches. A
				// font index outside JB uses an empty name with weight 400.
				if(name.IndexOf("BOLD")>-1) 
					fr=700;
				else 
					fr=400;
			} else {
				name="";
			}
			LPD.YN(this.A,name,fr,0,0,ref font);
			LPD.MG(fonttemp, font);
			LPD.UG(fonttemp, (float)Math.Atan2(F.D.F,F.D.G)+orientation);
			LPD.YG(fonttemp, text_color);
			LPD.QG(fonttemp, F.D.D);
			// The width is height × expansion × JC(name, weight).
			LPD.OG(fonttemp, F.D.D*obliq*JC(name,fr));
			LPD.WG(fonttemp, F.D.O);
			LPD.KG(fonttemp, str);
			if(final_flag!=0) PB=IntPtr.Zero;
		}

		/// <summary>
		/// Only the long-form length is read; ParseTables passes over the body.
		/// </summary>
		void SkipElement(VDB ACDBF,int len,IntPtr block) {
			if(len>=31) len=(ushort)ReadShort(ACDBF);
		}

		/// <summary>
		/// A non-zero F.C.F lets SetEdgeProperties apply edge settings.
		/// </summary>
		void ReadEdgeVisibility(VDB ACDBF,int len,IntPtr block) {
			if(len>=31) len=(ushort)ReadShort(ACDBF);
			if(K) {
				G.C.F=(ushort)ReadShort(ACDBF);
			}
			else {
				F.C.F=(ushort)ReadShort(ACDBF);
			}
		}

		void ReadEdgeWidth(VDB ACDBF,int len,IntPtr block) {
			if(len>=31) len=(ushort)ReadShort(ACDBF);
			if(K) {
				G.C.G=ReadCoord(ACDBF);
			}
			else {
				F.C.G=ReadCoord(ACDBF);
			}
		}

		void ReadEdgeBundleIndex(VDB ACDBF,int len,IntPtr block) {
			if(len>=31) len=(ushort)ReadShort(ACDBF);
			if(K) {
				G.C.B=ReadInt(ACDBF,Q);
			}
			else {
				F.C.B=ReadInt(ACDBF,Q);
			}
		}

		void ReadEdgeType(VDB ACDBF,int len,IntPtr block) {
			if(len>=31) len=(ushort)ReadShort(ACDBF);
			if(K) {
				G.C.H=ReadInt(ACDBF,Q);
			}
			else {
				F.C.H=ReadInt(ACDBF,Q);
			}
		}

		void ReadEdgeColour(VDB ACDBF,int len,IntPtr block) {
			if(len>=31) len=(ushort)ReadShort(ACDBF);
			if(K) {
				ReadColor(ACDBF,ref G.C.I);
			}
			else {
				ReadColor(ACDBF,ref F.C.I);
			}
		}

		void ReadFillBundleIndex(VDB ACDBF,int len,IntPtr block) {
			if(len>=31) len=(ushort)ReadShort(ACDBF);
			if(K) {
				G.C.A=ReadInt(ACDBF,Q);
			}
			else {
				F.C.A=ReadInt(ACDBF,Q);
			}
		}

		void ReadInteriorStyle(VDB ACDBF,int len,IntPtr block) {
			if(len>=31) len=(ushort)ReadShort(ACDBF);
			if(K) {
				G.C.E=(ushort)ReadShort(ACDBF);
			}
			else {
				F.C.E=(ushort)ReadShort(ACDBF);
			}
		}

		void ReadFillColour(VDB ACDBF,int len,IntPtr block) {
			if(len>=31) len=(ushort)ReadShort(ACDBF);
			if(K) {
				ReadColor(ACDBF,ref G.C.C);
			}
			else {
				ReadColor(ACDBF,ref F.C.C);
			}
		}

		void ReadHatchIndex(VDB ACDBF,int len,IntPtr block) {
			if(len>=31) len=(ushort)ReadShort(ACDBF);
			if(K) {
				G.C.D=ReadInt(ACDBF,Q);
			}
			else {
				F.C.D=ReadInt(ACDBF,Q);
			}
		}

		/// <summary>
		/// Reads a polygon as a POLYLINEEX whose list, taken through QF after SF(wblock, 0),
		/// receives every point plus a copy of the first. Points (0,0), (10,0) and (10,10)
		/// therefore become four vertices ending at (0,0). SetEdgeProperties is called in both
		/// cases, and fill settings apply only outside a figure.
		/// </summary>
		void ReadPolygon(VDB ACDBF,int len,IntPtr block) {
			IntPtr prevptr=NB;
			IntPtr wblock=IntPtr.Zero;
			IntPtr wheader=IntPtr.Zero;
			IntPtr head=IntPtr.Zero;
			ImageGear.Vector.ImGearVectorVertex temp_vertex=new ImageGear.Vector.ImGearVectorVertex();
			int style=0;
			int num=0;
			temp_vertex.m_point.m_z = 0f;
			temp_vertex.m_flags = 0;
			LPD.HN(this.A,ImageGear.Vector.ImGearVectEntities.POLYLINEEX, "", ref wblock);
			// Inside a figure, when BF reports a non-zero value for the figure's list, the VJ/WJ
			// pair runs and the list handle is fetched again before CF. The other closed shapes
			// below follow the same steps and repeat the pair at the end.
			if(prevptr!=IntPtr.Zero) {
				LPD.UJ(prevptr,ref wheader);
				LPD.BF(wheader,ref num);
				if(num!=0) {
					LPD.VJ(prevptr,ref style);
					LPD.WJ(prevptr, style);
					LPD.UJ(prevptr,ref wheader);
				}
			}
			else {
				LPD.GF(block, ref wheader);
			}
			LPD.CF(wheader,wblock);
			if(len>=31) len=(ushort)ReadShort(ACDBF);
			LPD.SF(wblock, 0);
			LPD.QF(wblock, ref head);
			int n=0;
			int req_len=KC();
			float x=(float)0.0;
			float y=(float)0.0;
			float kernelx=(float)0;
			float kernely=(float)0;
			int count=0;
			int cur_pos=0;
			while (ReadPoint(ACDBF,req_len,ref len,ref n,ref x,ref y)) {
				temp_vertex.m_point.m_x=x;
				temp_vertex.m_point.m_y=y;
				LPD.CQ(head, ref cur_pos);
				LPD.BQ(head, cur_pos, ref temp_vertex);
				if(count==0) {
					kernelx=x; kernely=y;
				}
				count++;
			}
			temp_vertex.m_point.m_x=kernelx;
			temp_vertex.m_point.m_y=kernely;
			LPD.CQ(head, ref cur_pos);
			LPD.BQ(head, cur_pos, ref temp_vertex);
			SetEdgeProperties(wblock);
			if(prevptr!=IntPtr.Zero) {
				LPD.VJ(prevptr, ref style);
				LPD.WJ(prevptr, style);
			}
			else	SetFillProperties(wblock);
		}

		/// <summary>
		/// Like ReadPolygon, but each point is followed by a 16-bit edge flag. Flags 0 and 2 apply
		/// EQ(-1) at that vertex. Flags 2 and 3 lead to an LC check; when it reports closed, the
		/// first vertex is appended again and a new list is begun through RF, SF and QF. Edge
		/// settings are applied once at the end, and fill settings only outside a figure.
		/// </summary>
		void ReadPolygonSet(VDB ACDBF,int len,IntPtr block) {
			IntPtr prevptr=NB;
			IntPtr wblock=IntPtr.Zero;
			IntPtr wheader=IntPtr.Zero;
			IntPtr head=IntPtr.Zero;
			ImageGear.Vector.ImGearVectorVertex temp_vertex=new ImageGear.Vector.ImGearVectorVertex();
			int style=0;
			int list_count=0;
			int closed=0;
			int num=0;
			temp_vertex.m_flags = 0;
			temp_vertex.m_point.m_z = 0f;
			LPD.HN(this.A,ImageGear.Vector.ImGearVectEntities.POLYLINEEX, "", ref wblock);
			if(prevptr!=IntPtr.Zero) { 
				LPD.UJ(prevptr,ref wheader);
				LPD.BF(wheader,ref num);
				if(num!=0) {
					LPD.VJ(prevptr,ref style);
					LPD.WJ(prevptr, style);
					LPD.UJ(prevptr, ref wheader);
				}
			}
			else {
				LPD.GF(block, ref wheader);
			}
			LPD.CF(wheader,wblock);
			LPD.SF(wblock, 0);
			if(len>=31) len=(ushort)ReadShort(ACDBF);
			LPD.QF(wblock, ref head);
			ushort segment_type;
			int code_counter=0;
			int req_len=KC();
			float x=(float)0.0;
			float y=(float)0.0;
			int myparam=0;
			while (true) {
				if(!ReadPoint(ACDBF,req_len,ref len,ref code_counter,ref x,ref y)) break;
				temp_vertex.m_point.m_x=x;
				temp_vertex.m_point.m_y=y;
				LPD.CQ(head, ref myparam);
				LPD.BQ(head, myparam, ref temp_vertex);
				// With fewer than 2 bytes left in this partition the flag can't fit. The remainder
				// goes to OB and the next partition word is read, or the loop ends if no
				// continuation follows.
				int cur_len=(len&32767)-code_counter;
				if (cur_len<2) {
					ACDBF.OB(cur_len,RDB.Current);
					if((len&32768)==0) break;
					len=(ushort)ReadShort(ACDBF);
					code_counter=0;
				}
				segment_type=(ushort)ReadShort(ACDBF);
				code_counter+=2;
				if(segment_type==0 || segment_type==2)
					LPD.EQ(head, myparam, -1);
				if(segment_type!=2 && segment_type!=3) continue;
				LPD.LC(head,ref closed);
				if(closed!=0) {
					ImageGear.Vector.ImGearVectorVertex temp_vert=new ImageGear.Vector.ImGearVectorVertex();
					LPD.AQ(head,0, ref temp_vert);
					LPD.CQ(head, ref myparam);
					LPD.BQ(head, myparam, ref temp_vert);
					LPD.RF(wblock, ref list_count);
					LPD.SF(wblock, list_count);
					LPD.QF(wblock, ref head);
				}
			}
			SetEdgeProperties(wblock);
			if(prevptr!=IntPtr.Zero) {
				LPD.VJ(prevptr, ref style);
				LPD.WJ(prevptr, style);
			}
			else	SetFillProperties(wblock);
		}

		/// <summary>
		/// Two opposite corners become a closed five-vertex outline: (x1,y1), (x1,y2), (x2,y2),
		/// (x2,y1), then (x1,y1) again. Placement and edge and fill handling follow ReadPolygon.
		/// </summary>
		void ReadRectangle(VDB ACDBF,int len,IntPtr block) {
			IntPtr prevptr=NB;
			IntPtr wblock=IntPtr.Zero;
			IntPtr wheader=IntPtr.Zero;
			IntPtr head=IntPtr.Zero;
			ImageGear.Vector.ImGearVectorVertex temp_vertex=new ImageGear.Vector.ImGearVectorVertex();
			int style=0;
			int blockarg=0;
			int num=0;
			temp_vertex.m_flags = 0;
			temp_vertex.m_point.m_z = 0f;
			LPD.HN(this.A,ImageGear.Vector.ImGearVectEntities.POLYLINE, "", ref wblock);
			if(prevptr!=IntPtr.Zero) {
				LPD.UJ(prevptr,ref wheader);
				LPD.BF(wheader,ref blockarg);
				if(blockarg!=0) {
					LPD.VJ(prevptr,ref style);
					LPD.WJ(prevptr, style);
					LPD.UJ(prevptr, ref wheader);
				}
			}
			else {
				LPD.GF(block, ref wheader);
			}
			LPD.CF(wheader,wblock);
			if(len>=31) len=(ushort)ReadShort(ACDBF);
			float x1=ReadCoord(ACDBF);
			float yy1=ReadCoord(ACDBF);
			float x2=ReadCoord(ACDBF);
			float yy2=ReadCoord(ACDBF);
			LPD.PF(wblock, ref head);
			temp_vertex.m_point.m_x=x1;
			temp_vertex.m_point.m_y=yy1;
			LPD.CQ(head, ref num);
			LPD.BQ(head, num, ref temp_vertex);
			temp_vertex.m_point.m_x=x1;
			temp_vertex.m_point.m_y=yy2;
			LPD.CQ(head, ref num);
			LPD.BQ(head, num, ref temp_vertex);
			temp_vertex.m_point.m_x=x2;
			temp_vertex.m_point.m_y=yy2;
			LPD.CQ(head, ref num);
			LPD.BQ(head, num, ref temp_vertex);
			temp_vertex.m_point.m_x=x2;
			temp_vertex.m_point.m_y=yy1;
			LPD.CQ(head, ref num);
			LPD.BQ(head, num, ref temp_vertex);
			temp_vertex.m_point.m_x=x1;
			temp_vertex.m_point.m_y=yy1;
			LPD.CQ(head, ref num);
			LPD.BQ(head, num, ref temp_vertex);
			SetEdgeProperties(wblock);
			if(prevptr!=IntPtr.Zero) {
				LPD.VJ(prevptr, ref style);
				LPD.WJ(prevptr, style);
			}
			else	SetFillProperties(wblock);
		}

		/// <summary>
		/// The centre goes to WE and the radius to both UF and WF; placement and settings follow
		/// ReadPolygon.
		/// </summary>
		void ReadCircle(VDB ACDBF,int len,IntPtr block) {
			IntPtr prevptr=NB;
			IntPtr wblock=IntPtr.Zero;
			IntPtr wheader=IntPtr.Zero;
			int style=0;
			int num=0;
			LPD.HN(this.A,ImageGear.Vector.ImGearVectEntities.ELLIPSE, "", ref wblock);
			if (prevptr!=IntPtr.Zero) {
				LPD.UJ(prevptr,ref wheader);
				LPD.BF(wheader,ref num);
				if(num!=0) {
					LPD.VJ(prevptr,ref style);
					LPD.WJ(prevptr, style);
					LPD.UJ(prevptr, ref wheader);
				}
			}
			else {
				LPD.GF(block, ref wheader);
			}
			LPD.CF(wheader,wblock);
			if(len>=31) len=(ushort)ReadShort(ACDBF);
			ImageGear.Vector.ImGearVectorPoint3D temp_point;
			temp_point.m_x = ReadCoord(ACDBF);
			temp_point.m_y = ReadCoord(ACDBF);
			temp_point.m_z = 0f;
			LPD.WE(wblock, temp_point.m_x, temp_point.m_y, temp_point.m_z, 0);
			float temporary=ReadCoord(ACDBF);
			LPD.UF(wblock, temporary);
			LPD.WF(wblock, temporary);
			SetEdgeProperties(wblock);
			if(prevptr!=IntPtr.Zero) {
				LPD.VJ(prevptr, ref style);
				LPD.WJ(prevptr, style);
			}
			else	SetFillProperties(wblock);
		}

		/// <summary>
		/// Builds an ARC from start, middle and end points by finding the centre of the circle
		/// through them. Type 16832 also reads a close type and is handled as a filled shape. The
		/// other type takes line settings from F.B outside a figure and edge settings inside one.
		/// </summary>
		void ReadArc3Point(VDB ACDBF,int len,IntPtr block,ushort opertype) {
			IntPtr prevptr=NB;
			IntPtr wblock=IntPtr.Zero;
			IntPtr wheader=IntPtr.Zero;
			int style=0;
			int num=0;
			LPD.HN(this.A,ImageGear.Vector.ImGearVectEntities.ARC, "", ref wblock);
			if (prevptr!=IntPtr.Zero) {
				LPD.UJ(prevptr,ref wheader);
				if (opertype==16832) {
					LPD.BF(wheader,ref num);
					if(num!=0) {
						LPD.VJ(prevptr,ref style);
						LPD.WJ(prevptr, style);
						LPD.UJ(prevptr, ref wheader);
					}
				}
			}
			else {
				LPD.GF(block, ref wheader);
			}
			LPD.CF(wheader,wblock);
			if(len>=31) len=(ushort)ReadShort(ACDBF);
			float sx,sy,mx,my,ex,ey;
			ImageGear.Vector.ImGearVectorPoint3D p1;
			p1.m_z = 0f;
			sx=ReadCoord(ACDBF);
			sy=ReadCoord(ACDBF);
			mx=ReadCoord(ACDBF);
			my=ReadCoord(ACDBF);
			ex=ReadCoord(ACDBF);
			ey=ReadCoord(ACDBF);
			float k1,k2,cx,cy;
			// cy is where the perpendicular bisectors of chords S–M and M–E meet, written with k1
			// and k2, the negative slopes of the chords. When MC(d1), MC(d2) or NC(k1,k2) holds, a
			// chord's midpoint y is used instead. For S(1,0), M(0,1) and E(−1,0), k1 = 1, k2 = −1
			// and cy = (−2 + 1 + 1)/4 = 0. cx likewise comes out as 0, giving the unit circle.
			float d1=sx-mx;
			float d2=mx-ex;
			if(MC(d1)) cy=(sy+my)/2f;
			else if(MC(d2)) cy=(my+ey)/2f;
			else {
				k1=-(sy-my)/(sx-mx); k2=-(my-ey)/(mx-ex);
				if (NC(k1,k2))		cy=(sy+my)/2f;
				else				cy=(ex-sx-(my+ey)*k2+(sy+my)*k1)/(2f*(k1-k2));
			}
			d1=sy-my;
			d2=my-ey;
			if(MC(d1)) cx=(sx+mx)/2f;
			else if(MC(d2)) cx=(mx+ex)/2f;
			else {
				k1=-(sx-mx)/(sy-my); k2=-(mx-ex)/(my-ey);
				if (NC(k1,k2))		cx=(sx+mx)/2f;
				else				cx=(ey-sy-(ex+mx)*k2+(sx+mx)*k1)/(2f*(k1-k2));
			}
			p1.m_x=cx;
			p1.m_y=cy;
			LPD.WE(wblock, p1.m_x, p1.m_y, p1.m_z, 0);
			d1=sx-cx;
			d2=sy-cy;
			LPD.CG(wblock,(float)VRD.PC(d2,d1));
			LPD.EG(wblock,(float)VRD.PC(ey-cy,ex-cx));
			// The radius is the distance from the centre to the start point, 1 in the example
			// above.
			float radius=(float)Math.Sqrt(d1*d1+d2*d2);
			LPD.AG(wblock, radius);
			float start_angle=(float)Math.Atan2(sy-cy,sx-cx);
			float mid_angle=(float)Math.Atan2(my-cy,mx-cx);
			float end_angle=(float)Math.Atan2(ey-cy,ex-cx);
			// The angles are unwrapped so that start ≤ mid ≤ end. If going counter-clockwise from
			// start through mid to end takes more than a full turn, GG(-1) is applied. For start
			// 0, mid −π/2 and end π, mid becomes 3π/2 and end 3π, a span of 3π.
			for (;mid_angle<start_angle;mid_angle+=6.2831855f) {}
			for (;end_angle<mid_angle;end_angle+=6.2831855f) {}
			if(end_angle-start_angle>2*Math.PI) LPD.GG(wblock,-1);
			LPD.YF(wblock,radius);
			if(opertype==16832) {
				ushort style_close=(ushort)ReadShort(ACDBF);
				// Close type 0 maps to enum value 1, and any other value to 2.
				LPD.IG(wblock, (ImageGear.Vector.ImGearVectArcCloseType)(style_close==0 ? 1 : 2));
				SetEdgeProperties(wblock);
				if (prevptr==IntPtr.Zero) SetFillProperties(wblock);
			}
			else if (prevptr!=IntPtr.Zero) {
				SetEdgeProperties(wblock);
			}
			else {
				SetLines(wblock, GetLineWidth(U, F.B.B), F.B.C);
				ImageGear.Vector.ImGearVectorColorEx get_color=ConvertColor(ref F.B.D);
				LPD.YO(wblock, ref get_color);
			}
			if(prevptr!=IntPtr.Zero && opertype==16832) {
				LPD.VJ(prevptr, ref style);
				LPD.WJ(prevptr, style);
			}
		}

		/// <summary>
		/// Reads a centre, two direction vectors whose Atan2 angles become the start and end, and a
		/// radius. Type 17024 also gets GG(-1). Type 16896 reads a close type and gets fill
		/// settings outside a figure. Inside a figure only edge settings apply and the method
		/// returns early.
		/// </summary>
		void ReadArcCentre(VDB ACDBF,int len,IntPtr block,ushort opertype) {
			IntPtr prevptr=NB;
			IntPtr wblock=IntPtr.Zero;
			IntPtr wheader=IntPtr.Zero;
			int style=0;
			int num=0;
			LPD.HN(this.A,ImageGear.Vector.ImGearVectEntities.ARC, "", ref wblock);
			if(prevptr!=IntPtr.Zero) {
				LPD.UJ(prevptr,ref wheader);
				if(opertype==16896) {
					LPD.BF(wheader,ref num);
					if(num!=0) {
						LPD.VJ(prevptr,ref style);
						LPD.WJ(prevptr, style);
						LPD.UJ(prevptr, ref wheader);
					}
				}
			}
			else {
				LPD.GF(block, ref wheader);
			}
			LPD.CF(wheader,wblock);
			if(len>=31) len=(ushort)ReadShort(ACDBF);
			float cx,cy,sx,sy;
			ImageGear.Vector.ImGearVectorPoint3D temp_point;
			temp_point.m_z = 0f;
			temp_point.m_x = ReadCoord(ACDBF);
			temp_point.m_y = ReadCoord(ACDBF);
			LPD.WE(wblock, temp_point.m_x, temp_point.m_y, temp_point.m_z, 0);
			cx=ReadCoord(ACDBF);
			cy=ReadCoord(ACDBF);
			sx=ReadCoord(ACDBF);
			sy=ReadCoord(ACDBF);
			LPD.CG(wblock, (float)Math.Atan2(cy,cx));
			LPD.EG(wblock, (float)Math.Atan2(sy,sx));
			float radius=ReadCoord(ACDBF);
			LPD.AG(wblock, radius);
			LPD.YF(wblock, radius);
			if(opertype==17024) {
				LPD.GG(wblock, -1);
			}
			if(opertype==16896) {
				ushort style_close=(ushort)ReadShort(ACDBF);
				LPD.IG(wblock, (ImageGear.Vector.ImGearVectArcCloseType)(style_close==0 ? 1 : 2));
			}
			if(prevptr!=IntPtr.Zero) {
				SetEdgeProperties(wblock);
				return;
			}
			if(opertype==16896) SetFillProperties(wblock);
			SetLines(wblock, GetLineWidth(U, F.B.B), F.B.C);
			ImageGear.Vector.ImGearVectorColorEx get_color=ConvertColor(ref F.B.D);
			LPD.YO(wblock, ref get_color);
		}

		/// <summary>
		/// Reads a centre and the ends of two conjugate diameters, then finds the ellipse's axes.
		/// With a and b the diameter vectors relative to the centre and p(t) = a cos t + b sin t,
		/// the axis ends are where tan t solves u² + temp2·u − 1 = 0, with temp2 = (|a|² −
		/// |b|²)/(a·b). The two roots give t values 90° apart. For a = (2,0) and b = (1,1), the
		/// lengths come out about 0.87 (UF) and 2.29 (WF).
		/// </summary>
		void ReadEllipse(VDB ACDBF,int len,IntPtr block) {
			IntPtr prevptr=NB;
			IntPtr wblock=IntPtr.Zero;
			IntPtr wheader=IntPtr.Zero;
			int style=0;
			int num=0;
			LPD.HN(this.A,ImageGear.Vector.ImGearVectEntities.ELLIPSE,"", ref wblock);
			if(prevptr!=IntPtr.Zero) {
				LPD.UJ(prevptr,ref wheader);
				LPD.BF(wheader,ref num);
				if(num!=0) {
					LPD.VJ(prevptr,ref style);
					LPD.WJ(prevptr,style);
					LPD.UJ(prevptr,ref wheader);
				}
			}
			else {
				LPD.GF(block,ref wheader);
			}
			LPD.CF(wheader,wblock);
			if(len>=31) len=(ushort)ReadShort(ACDBF);
			ImageGear.Vector.ImGearVectorPoint3D p1;
			p1.m_z = 0f;
			p1.m_x = ReadCoord(ACDBF);
			p1.m_y = ReadCoord(ACDBF);
			float x1=ReadCoord(ACDBF);
			float y1=ReadCoord(ACDBF);
			float x2=ReadCoord(ACDBF);
			float y2=ReadCoord(ACDBF);
			x1-=p1.m_x;y1-=p1.m_y;x2-=p1.m_x;y2-=p1.m_y;
			float cos_b,sin_b,cos_a,sin_a;
			float pp=x1*x2+y1*y2;
			float major_x,major_y,minor_x,minor_y,rotation;
			// When MC(a·b) holds, a and b serve as the axes directly.
			if(MC(pp)) {
				cos_b=1;
				sin_b=0;
				cos_a=0;
				sin_a=1;
			}
			else {
				float temp2=(x1*x1+y1*y1-x2*x2-y2*y2)/pp;
				float temp=(float)Math.Sqrt(temp2*temp2/4f+1f);
				float cxa=(float)Math.Atan(-temp2/2f+temp); 
				float cxb=(float)Math.Atan(-temp2/2f-temp);
				cos_a=(float)Math.Cos(cxa);
				sin_a=(float)Math.Sin(cxa);
				cos_b=(float)Math.Cos(cxb);
				sin_b=(float)Math.Sin(cxb);
			}
			major_x=x1*cos_b+x2*sin_b;
			major_y=y1*cos_b+y2*sin_b;
			minor_x=x1*cos_a+x2*sin_a;
			minor_y=y1*cos_a+y2*sin_a;
			LPD.UF(wblock, (float)Math.Sqrt(major_x*major_x+major_y*major_y));
			LPD.WF(wblock, (float)Math.Sqrt(minor_x*minor_x+minor_y*minor_y));
			// The vector from the negative root sets both the UF length and the rotation.
			rotation=(float)Math.Atan2(major_y,major_x);
			LPD.YE(wblock,rotation, 0f,0f,1f,0);
			LPD.WE(wblock, p1.m_x, p1.m_y, p1.m_z, 0);
			SetEdgeProperties(wblock);
			if(prevptr!=IntPtr.Zero) {
				LPD.VJ(prevptr,ref style);
				LPD.WJ(prevptr,style);
			}
			else	SetFillProperties(wblock); 
		}

		/// <summary>
		/// Finds the axes as ReadEllipse does, with the lengths going to YF and AG here. It then
		/// reads start and end direction vectors, whose VRD.PC angles minus the rotation become the
		/// arc's start and end. GG gets -1 when the second diameter's VRD.PC angle leads the first
		/// by more than π, or trails it by less than π, and 0 otherwise. Type 16992 reads a close
		/// type and is handled as a filled shape.
		/// </summary>
		void ReadEllipticalArc(VDB ACDBF,int len,IntPtr block,ushort opertype) {
			IntPtr prevptr=NB;
			IntPtr wblock=IntPtr.Zero;
			IntPtr wheader=IntPtr.Zero;
			int style=0;
			int num=0;
			LPD.HN(this.A,ImageGear.Vector.ImGearVectEntities.ARC, "", ref wblock);
			if (prevptr!=IntPtr.Zero) {
				LPD.UJ(prevptr,ref wheader);
				if (opertype==16992) {
					LPD.BF(wheader,ref num);
					if(num!=0) {
						LPD.VJ(prevptr,ref style);
						LPD.WJ(prevptr, style);
						LPD.UJ(prevptr, ref wheader);
					}
				}
			}
			else  {
				LPD.GF(block, ref wheader);
			}
			LPD.CF(wheader,wblock);
			if(len>=31) len=(ushort)ReadShort(ACDBF);
			ImageGear.Vector.ImGearVectorPoint3D p1;
			float cx,cy,sx,sy;
			p1.m_z = 0f;
			p1.m_x=ReadCoord(ACDBF);
			p1.m_y=ReadCoord(ACDBF);
			cx=ReadCoord(ACDBF);
			cy=ReadCoord(ACDBF);
			sx=ReadCoord(ACDBF);
			sy=ReadCoord(ACDBF);
			cx-=p1.m_x;cy-=p1.m_y;sx-=p1.m_x;sy-=p1.m_y;
			double start_x=ReadCoord(ACDBF);
			double start_y=ReadCoord(ACDBF);
			double end_x=ReadCoord(ACDBF);
			double end_y=ReadCoord(ACDBF);
			double cos_b,sin_b,cos_a,sin_a;
			double pp=cx*sx+cy*sy;
			double angle_a,angle_b,major_x,major_y,minor_x,minor_y,rotation,end_angle,start_angle;
			if(MC((float)pp)) {
				cos_b=1;
				sin_b=0;
				cos_a=0;
				sin_a=1;
			}
			else {
				double temp2=(cx*cx+cy*cy-sx*sx-sy*sy)/pp;
				double temp=Math.Sqrt(temp2*temp2/4.0+1.0);
				angle_a=Math.Atan(-temp2/2.0+temp);
				angle_b=Math.Atan(-temp2/2.0-temp);
				cos_a=Math.Cos(angle_a);
				sin_a=Math.Sin(angle_a);
				cos_b=Math.Cos(angle_b);
				sin_b=Math.Sin(angle_b);
			}
			major_x=cx*cos_b+sx*sin_b;
			major_y=cy*cos_b+sy*sin_b;
			minor_x=cx*cos_a+sx*sin_a;
			minor_y=cy*cos_a+sy*sin_a;
			LPD.YF(wblock, (float)Math.Sqrt(major_x*major_x+major_y*major_y));
			LPD.AG(wblock, (float)Math.Sqrt(minor_x*minor_x+minor_y*minor_y));
			rotation=Math.Atan2(major_y,major_x);
			LPD.YE(wblock, (float)rotation, 0f,0f,1f,0);
			LPD.WE(wblock, p1.m_x, p1.m_y, p1.m_z, 0);
			angle_a=VRD.PC(cy,cx);
			angle_b=VRD.PC(sy,sx);
			end_angle=VRD.PC(end_y,end_x);
			start_angle=VRD.PC(start_y,start_x);
			if (((angle_b>angle_a) && (angle_b-angle_a>Math.PI)) || ( (angle_b<angle_a) && (angle_a-angle_b<Math.PI)) ) {
				LPD.GG(wblock,-1);
			}
			else {
				LPD.GG(wblock, 0);
			}
			LPD.CG(wblock,(float)(start_angle-rotation));
			LPD.EG(wblock,(float)(end_angle-rotation));
			if(opertype==16992) {
				ushort fill_style=(ushort)ReadShort(ACDBF);
				LPD.IG(wblock, (ImageGear.Vector.ImGearVectArcCloseType)(fill_style==0 ? 1 : 2));
				SetEdgeProperties(wblock);
				if(prevptr==IntPtr.Zero) SetFillProperties(wblock);
			}
			else if(prevptr!=IntPtr.Zero) {
				SetEdgeProperties(wblock);
			}
			else {
				SetLines(wblock, GetLineWidth(U, F.B.B), F.B.C);
				ImageGear.Vector.ImGearVectorColorEx get_color=ConvertColor(ref F.B.D);
				LPD.YO(wblock, ref get_color);
			}
			if(prevptr!=IntPtr.Zero && opertype==16992) {
				LPD.VJ(prevptr, ref style);
				LPD.WJ(prevptr, style);
			}
		}

		void ReadMarkerBundleIndex(VDB ACDBF,int len,IntPtr block) {
			if(len>=31) len=(ushort)ReadShort(ACDBF);
			if(K) {
				G.E.A=ReadInt(ACDBF,Q);
			}
			else {
				F.E.A=ReadInt(ACDBF,Q);
			}
		}

		void ReadMarkerType(VDB ACDBF,int len,IntPtr block) {
			if(len>=31) len=(ushort)ReadShort(ACDBF);
			if(K) {
				G.E.B=ReadInt(ACDBF,Q);
			}
			else {
				F.E.B=ReadInt(ACDBF,Q);
			}
		}

		void ReadMarkerSize(VDB ACDBF,int len,IntPtr block) {
			if(len>=31) len=(ushort)ReadShort(ACDBF);
			if(K) {
				G.E.C=ReadCoord(ACDBF);
			}
			else {
				F.E.C=ReadCoord(ACDBF);
				// A size larger than the extent width plus one is replaced by the default G.E.C,
				// which SetEnvirons derives from the extent.
				if (F.E.C>(F.A.C-F.A.A+1f)) {
					F.E.C=G.E.C;	// take from the default
				}
			}
		}

		void ReadMarkerColour(VDB ACDBF,int len,IntPtr block) {
			if(len>=31) len=(ushort)ReadShort(ACDBF);
			if(K) {
				ReadColor(ACDBF,ref G.E.D);
			}
			else {
				ReadColor(ACDBF,ref F.E.D);
			}
		}

		/// <summary>
		/// CreateMarker builds one shape block. Each point of the element then gets its own BLOCK
		/// whose list holds that same marker handle, is positioned at the point through WE and goes
		/// under block. Points are read partition by partition, the top bit of each partition word
		/// telling whether another follows.
		/// </summary>
		void ReadPolymarker(VDB ACDBF,int len,IntPtr block) {
			IntPtr marker=CreateMarker();
			IntPtr wblock=IntPtr.Zero;
			IntPtr wheader=IntPtr.Zero;
			IntPtr mheader=IntPtr.Zero;
			long file_pos;
			int loclen;
			ImageGear.Vector.ImGearVectorPoint3D temp_point;
			temp_point.m_z = 0f;
			LPD.GF(block,ref wheader);
			if(len>=31) len=(ushort)ReadShort(ACDBF);
			while (true) {
				file_pos=ACDBF.GB;
				loclen=(len&32767);
				while((ACDBF.GB - file_pos) < loclen) {
					LPD.HN(this.A,ImageGear.Vector.ImGearVectEntities.BLOCK, "", ref wblock);
					LPD.GF(wblock, ref mheader);
					LPD.CF(mheader,marker);
					temp_point.m_x = ReadCoord(ACDBF);
					temp_point.m_y = ReadCoord(ACDBF);
					LPD.WE(wblock, temp_point.m_x, temp_point.m_y, temp_point.m_z, 0);
					LPD.CF(wheader,wblock);
				}
				if ((len&32768)==0) { 	/* if not flag continuation  */
					break;
				}
				len=(ushort)ReadShort(ACDBF);
			} 
		}

		/// <summary>
		/// Reads corner points P, Q and R, a cell grid of width × height, a local colour precision
		/// and a method word, then fills a colour array row by row. The fourth corner is Q − (R −
		/// P), so P(0,10), Q(10,0) and R(10,10) give (0,0). With method 0 each run is a 16-bit
		/// count followed by one colour; otherwise every cell has its own colour. O and P are
		/// restored at the end.
		/// </summary>
		void ReadCellArray(VDB ACDBF,int len,IntPtr block) {
			IntPtr wrast=IntPtr.Zero;
			IntPtr wheader=IntPtr.Zero;
			ImageGear.Vector.ImGearVectorColor pointer;
			ImageGear.Vector.ImGearVectorColor[] bits;
			ImageGear.Vector.ImGearVectorPoint3D temp_point;
			temp_point.m_z = 0f;
			LPD.GF(block,ref wheader);
			LPD.HN(this.A,ImageGear.Vector.ImGearVectEntities.RASTER, "", ref wrast);
			LPD.CF(wheader, wrast);
			float px,py,rx,ry,qx,qy,x_mins,y_mins;
			long saved_pos;
			bool transparent=false;
			if(len>=31) len=(ushort)ReadShort(ACDBF);
			saved_pos=ACDBF.GB;
			px=ReadCoord(ACDBF); py=ReadCoord(ACDBF);
			qx=ReadCoord(ACDBF); qy=ReadCoord(ACDBF);
			rx=ReadCoord(ACDBF); ry=ReadCoord(ACDBF);
			x_mins=qx-(rx-px); y_mins=qy-(ry-py);
			int width=ReadInt(ACDBF,N);
			int height=ReadInt(ACDBF,N);
			// A zero or negative size, or one whose cell count would not fit an int, returns
			// before the colour array is allocated.
			if(width<=0 || height<=0 || (long)width*height>int.MaxValue) return;
			bits=new ImageGear.Vector.ImGearVectorColor[width*height];
			LPD.ZJ(wrast, width, height);
			temp_point.m_x=px; temp_point.m_y=py; 
			LPD.WQ(wrast, ref temp_point);
			temp_point.m_x=rx; temp_point.m_y=ry;
			LPD.YQ(wrast, ref temp_point);
			temp_point.m_x=qx; temp_point.m_y=qy;
			LPD.CR(wrast, ref temp_point);
			temp_point.m_x=x_mins; temp_point.m_y=y_mins;
			LPD.AR(wrast, ref temp_point);
			int tempPixels=width*height;
			int local_precision=ReadInt(ACDBF,N);
			int oldColorPrecision=O;
			int oldIndexPrecision=P;
			// A non-zero local precision replaces the index width P in index mode, or the
			// component width O in direct mode, until the end of the method.
			if(local_precision!=0) {
				if (FB==0) { 
					P=local_precision;
				}
				else {
					O=local_precision;
				}
			}
			ushort compression_method=(ushort)ReadShort(ACDBF);
			int len_comp=len&32767;
			// bytes_per_rasterbuf is the precision in whole bytes, at least 1: 8 bits give 1, and
			// 4 bits also give 1.
			int bytes_per_rasterbuf=FB==0?P:O;
			bytes_per_rasterbuf/=8;
			if (bytes_per_rasterbuf<1) bytes_per_rasterbuf=1;
			int count_flag=compression_method==0?2:0;
			int CountColor=0;
			VRD.KRD cell_color=new VRD.KRD();
			int NewIndex;
			int row_pos=0;
			NewIndex=0;
			while(NewIndex<tempPixels) {
				int OurLen=(int)(ACDBF.GB-saved_pos);
				// For run data, when fewer than count_flag (2) bytes remain in the partition, the
				// position goes to its end and the next partition word is read. Without a
				// continuation bit the loop ends.
				if(count_flag!=0) {
					if (OurLen>=len_comp-count_flag) {
						ACDBF.OB(saved_pos+len_comp,RDB.Begin);		/* change file point to next segment*/
						if((len&32768)==0)	break;
						len=(ushort)ReadShort(ACDBF);
						saved_pos=ACDBF.GB;
						OurLen=0;
						len_comp=len&32767;
					}
					CountColor=(ushort)ReadShort(ACDBF);
				}
				else {
					CountColor=1;
				}
				// When the bytes used exceed the partition size less one colour's bytes, the next
				// partition word is read, and its length is rounded up to even.
				if(OurLen>len_comp-bytes_per_rasterbuf) {
					if((len&32768)==0)	break;
					len=(ushort)ReadShort(ACDBF);
					saved_pos=ACDBF.GB;
					len_comp=len&32767;
					len_comp+=len_comp%2;
				}
				// Any cell whose colour RC finds in CC gets alpha 0 and marks the raster
				// transparent.
				ReadColor(ACDBF,ref cell_color);
				int existIdx=RC(FB,ref cell_color);
				ImageGear.Vector.ImGearVectorColorEx temp_color=ConvertColor(ref cell_color);
				pointer=temp_color.m_color;
				if(existIdx>=0) {
					transparent=true;
					pointer.m_a=0;
				}
				// A run never writes past the grid: a count of 5 with 3 cells left fills 3.
				for (int ii=0;ii<CountColor && NewIndex<tempPixels;ii++,NewIndex++) {
					bits[NewIndex]=pointer;
				}
				row_pos+=CountColor;
				// At the end of a row, an odd byte count within the partition is padded by one.
				// row_pos restarts at 0 even if a run overshot the row.
				if(row_pos>=width) {
					row_pos=0;
					OurLen=(int)(ACDBF.GB-saved_pos);
					if((OurLen&1)!=0) {
						ACDBF.OB(1,RDB.Current);
					}
				}
			}
			LPD.ER(wrast, bits);
			O=oldColorPrecision;
			P=oldIndexPrecision;
			// Transparent cells also set a default fill colour with alpha 0 through ZO.
			if(transparent) {
				ImageGear.Vector.ImGearVectorColorEx defaultpix=new ImageGear.Vector.ImGearVectorColorEx();
				defaultpix.m_color.m_a=0;
				LPD.ZO(wrast, ref defaultpix);
			}
		}

		/// <summary>
		/// Starts a tile array: a BLOCK inside an INSERTION goes under block and is kept in TB.A
		/// for ReadTile. The insertion point is read with ReadPoint. Direction 0–3 gives rotation
		/// 0, π/2, π or 3π/2, and any other value also gives 3π/2. TB.B = 1 adds a y flip through
		/// XE. The layout values follow into TB.C–TB.L, and the tile counter TB.M restarts at 0.
		/// </summary>
		void BeginTileArray(VDB ACDBF,int len,IntPtr block) {
			IntPtr subblock=IntPtr.Zero;
			IntPtr wblock=IntPtr.Zero;
			IntPtr wheader=IntPtr.Zero;
			LPD.HN(this.A,ImageGear.Vector.ImGearVectEntities.BLOCK, "", ref subblock);
			LPD.HN(this.A,ImageGear.Vector.ImGearVectEntities.INSERTION, "", ref wblock);
			LPD.KF(wblock, subblock);
			LPD.GF(block,ref wheader);
			LPD.CF(wheader,wblock);
			TB.A=subblock;
			if(len>=31) len=(ushort)ReadShort(ACDBF);
			int req_len=KC();
			int num=0;float x=0;
			float y=0;
			ReadPoint(ACDBF,req_len,ref len,ref num,ref x,ref y);
			LPD.WE(wblock, x, y, 0f, 0);
			ushort direction=(ushort)ReadShort(ACDBF);
			float rotation;
			switch(direction)
			{
				case 0:rotation=(float)0.0;break;
				case 1:rotation=1.5707964f;break;
				case 2:rotation=3.1415927f;break;
				default:rotation=4.712389f;break;
			}
			LPD.YE(wblock, rotation, 0f, 0f, 1f, -1);
			TB.B=(ushort)ReadShort(ACDBF);
			if (TB.B==1) {
				LPD.XE(wblock, 1f, -1f, 1f, -1);
			}
			TB.C=ReadInt(ACDBF,N);
			TB.D=ReadInt(ACDBF,N);
			TB.E=ReadInt(ACDBF,N);
			TB.F=ReadInt(ACDBF,N);
			TB.G=ReadReal(ACDBF,T);
			TB.H=ReadReal(ACDBF,T);
			TB.I=ReadInt(ACDBF,N);
			TB.J=ReadInt(ACDBF,N);
			TB.K=ReadInt(ACDBF,N);
			TB.L=ReadInt(ACDBF,N);
			TB.M=0;
		}

		/// <summary>
		/// Adds one raster tile under TB.A, placed by the counter TB.M. column = M mod TB.C and row
		/// = M div TB.C, so with 3 columns the fifth tile (M = 4) is column 1, row 1. The first
		/// column and row lose TB.I and TB.J leading cells. The last column and row are trimmed so
		/// the kept widths total TB.K (heights TB.L): with TB.E = 100, three columns, TB.I = 10 and
		/// TB.K = 250 the widths are 90, 100 and 60.
		/// </summary>
		void ReadTile(VDB ACDBF,int len,IntPtr block,ushort opertype) {
			if(len>=31) len=(ushort)ReadShort(ACDBF);
			int compression=ReadInt(ACDBF,N);
			ReadInt(ACDBF,N);
			int tile_w,tile_h,skip_x,skip_y,column,row,total_w,total_h;
			ImageGear.Core.ImGearPage page;
			IntPtr wrast,wheader;
			ImageGear.Vector.ImGearVectorPoint3D p0,p1,p2,p3;
			if (opertype==17280) {
				VRD.KRD first_color=new VRD.KRD();
				VRD.KRD second_color=new VRD.KRD();
				ReadColor(ACDBF,ref first_color);
				ReadColor(ACDBF,ref second_color);
			}
			else {
				ReadInt(ACDBF,N);
			}
			tile_w=TB.E;
			tile_h=TB.F;
			skip_x=0;
			skip_y=0;
			column=TB.M%TB.C;
			row=TB.M/TB.C;
			total_w=TB.E*TB.C;
			total_h=TB.F*TB.D;
			if (column==0) {
				skip_x=TB.I;
				tile_w-=skip_x;
			}
			if (column==TB.C-1) {
				tile_w-=total_w-TB.K-TB.I;
			}
			if (row==0) {
				skip_y=TB.J;
				tile_h-=skip_y;
			}
			if (row>=TB.D-1) {
				tile_h-=total_h-TB.L-TB.J;
			}
			page=null;
			// Methods 2, 3 and 4 read one byte through LB, then decode into a 1-bit page with a
			// black and white palette through RenderRegion, Render or Redraw respectively. Method
			// 6 reads one more integer, and 0 and 1 read nothing, so those tiles only get a size
			// through ZJ.
			switch (compression) {
				case 2:
				case 3:
				case 4:
					ACDBF.LB();
					global::Accessors.FaxDecoder decoder=new global::Accessors.FaxDecoder(false,false);
					int[] depths=new int[]{1};
					page=new ImageGear.Core.ImGearRasterPage(tile_w,tile_h,new ImageGear.Core.ImGearColorSpace(ImageGear.Core.ImGearColorSpaceIDs.I),depths,true);
					page.DIB.Palette=new ImageGear.Core.ImGearRGBQuad[2];
					page.DIB.Palette[0].Red=0;
					page.DIB.Palette[0].Green=0;
					page.DIB.Palette[0].Blue=0;
					page.DIB.Palette[1].Red=255;
					page.DIB.Palette[1].Green=255;
					page.DIB.Palette[1].Blue=255;
					if (compression==2) {
						decoder.RenderRegion(global::Palettes.BinaryStream.OpenStream(ACDBF.FB),0,page.DIB,tile_h,0);
					}
					else if (compression==3) {
						decoder.Render(global::Palettes.BinaryStream.OpenStream(ACDBF.FB),0,page.DIB,tile_h,0,true,true,false);
					}
					else {
						decoder.Redraw(global::Palettes.BinaryStream.OpenStream(ACDBF.FB),0,page.DIB,tile_h,0);
					}
					break;
				case 6:
					ReadInt(ACDBF,N);
					break;
				case 0:
				case 1:
					break;
			}
			wrast=IntPtr.Zero;
			wheader=IntPtr.Zero;
			LPD.HN(this.A,ImageGear.Vector.ImGearVectEntities.RASTER, "", ref wrast);
			LPD.GF(TB.A,ref wheader);
			LPD.CF(wheader,wrast);
			if (page!=null) {
				ImageGear.Vector.ImGearVectorData.J(wrast,page);
			}
			else {
				LPD.ZJ(wrast,tile_w,tile_h);
			}
			p0=new ImageGear.Vector.ImGearVectorPoint3D();
			p1=new ImageGear.Vector.ImGearVectorPoint3D();
			p2=new ImageGear.Vector.ImGearVectorPoint3D();
			p3=new ImageGear.Vector.ImGearVectorPoint3D();
			// Corners are cell positions divided by TB.G horizontally and TB.H vertically. p1 and
			// p3 lie tile_w and tile_h cells away from p0, and p2 completes the rectangle.
			p0.m_x=(column*TB.E+skip_x)/TB.G;
			p0.m_y=(row*TB.F+skip_y)/TB.H;
			p1.m_x=p0.m_x+tile_w/TB.G;
			p1.m_y=p0.m_y;
			p3.m_x=p0.m_x;
			p3.m_y=p0.m_y+tile_h/TB.H;
			p2.m_x=p1.m_x;
			p2.m_y=p3.m_y;
			LPD.HK(wrast,ref p0);
			LPD.JK(wrast,ref p1);
			LPD.LK(wrast,ref p2);
			LPD.NK(wrast,ref p3);
			// The counter advances once per tile element, whatever its compression.
			TB.M++;
		}

		/// <summary>
		/// Clears TB.A, so no tile array is open.
		/// </summary>
		void EndTileArray(VDB ACDBF,int len,IntPtr block) {
			TB.A=IntPtr.Zero;
		}

		/// <summary>
		/// Opens a named block. The name read is recorded in QB: B as read, and A as the name given
		/// to CE, or "no_name_" plus the current count when empty. Its order C starts at -1. The
		/// element's own body goes to OB via save_pos + len, and the elements that follow are
		/// parsed into the block until one of them ends that parse.
		/// </summary>
		void BeginBlock(VDB ACDBF,int len,IntPtr block) {
			IntPtr subblock=IntPtr.Zero;
			IntPtr wheader=IntPtr.Zero;
			LPD.HN(this.A,ImageGear.Vector.ImGearVectEntities.BLOCK, "", ref subblock);
			int pchDataLen;
			byte[] str=new byte[256];
			if(len>=31) len=(ushort)ReadShort(ACDBF);
			len&=~32768;
			len+=(len%2);
			long save_pos=ACDBF.GB;
			pchDataLen=ACDBF.LB(); ACDBF.MB(str,0,pchDataLen);
			str[pchDataLen]=0;
			int graphic_len=RB;
			// QB grows sixteen entries at a time, whenever RB is a multiple of 16.
			if((graphic_len&15)==0) {
				VRD.CRD[] newarray=new VRD.CRD[graphic_len+16];
				if (graphic_len != 0) {
					Array.Copy(QB,0,newarray,0,graphic_len);
				}
				QB=newarray;
			}
			QB[graphic_len].B=new String(VRD.QC(str));
			if (str[0]!=0) {
				QB[graphic_len].A=new String(VRD.QC(str));
			}
			else {
				QB[graphic_len].A=String.Format("no_name_{0}%,",RB);
			}
			LPD.CE(subblock, QB[graphic_len].A);
			QB[graphic_len].C=-1;
			RB++;
			ACDBF.OB(save_pos+len,RDB.Begin);
			ParseTables(ACDBF,subblock,-1);
			// A block whose order stayed -1, because no SetBlockOrder named it, goes under block
			// directly, but only while Z is set; ordered blocks are placed by EndPicture.
			if(Z && (QB[graphic_len].C==-1)) {
				LPD.GF(block,ref wheader);
				LPD.CF(wheader,subblock);
			}
		}

		/// <summary>
		/// Reads a name, a pad byte when the name length is odd, and an order value, and gives that
		/// order to the first QB entry with the same name. An unknown name is ignored.
		/// </summary>
		void SetBlockOrder(VDB ACDBF,int len,IntPtr block) {
			byte[] str=new byte[256];
			if(len>=31) len=(ushort)ReadShort(ACDBF);
			len&=~32768;
			len+=(len%2);
			int pchDataLen=ACDBF.LB(); ACDBF.MB(str,0,pchDataLen);
			str[pchDataLen]=0;
			if(pchDataLen%2!=0) {
				ACDBF.OB(1,RDB.Current);
			}
			int ii=ReadInt(ACDBF,Q);
			for (int j=0;j<RB;j++) {
				if((new String(VRD.QC(str)))==QB[j].B) {
					QB[j].C=ii;
					return;
				}
			}
		}

		/// <summary>
		/// Places a named block. The name is matched against QB, the block id and handle come from
		/// IN and JN, and four reals in layout M plus a point follow. The reals fill the upper-left
		/// 2×2 of a 4×4 matrix (xx1, ii1 in the first column, xx2, ii2 in the second, 1 for z and
		/// w). SC multiplies it with the block's matrix from VE, and UE gets the result. If the
		/// name or handle isn't found, ParseTables passes over the rest.
		/// </summary>
		void InsertBlock(VDB ACDBF,int len,IntPtr block) {
			IntPtr subblock=IntPtr.Zero;IntPtr tmp=IntPtr.Zero;IntPtr block_ptr=IntPtr.Zero;
			int block_id=0;
			byte[] str=new byte[256];
			if(len>=31) len=(ushort)ReadShort(ACDBF);
			len&=~32768;
			len+=(len%2);
			int pchDataLen=ACDBF.LB(); ACDBF.MB(str,0,pchDataLen);
			str[pchDataLen]=0;
			int index=0;
			for (;index<RB;index++) {
				if((new String(VRD.QC(str)))==QB[index].B) break;
			}
			if(pchDataLen%2!=0) { ACDBF.OB(1,RDB.Current); }
			if(index<RB) {
				LPD.IN(this.A,QB[index].A,0, ref block_id);
				LPD.JN(this.A, block_id, ref subblock);
				if(subblock!=IntPtr.Zero) {
					ImageGear.Vector.ImGearVectorPoint3D temp_point;
					temp_point.m_z = 0f;
					float xx1=ReadReal(ACDBF,M);
					float xx2=ReadReal(ACDBF,M);
					float ii1=ReadReal(ACDBF,M);
					float ii2=ReadReal(ACDBF,M);
					float x=ReadCoord(ACDBF);
					float y=ReadCoord(ACDBF);
					LPD.HN(this.A, ImageGear.Vector.ImGearVectEntities.BLOCK, "", ref tmp);
					temp_point.m_x=x; temp_point.m_y=y;
					float[] interim=new float[16];
					float[] inprogram=new float[16];
					Array.Clear(interim,0,16);
					interim[0]=xx1;
					interim[4]=xx2;
					interim[1]=ii1;
					interim[5]=ii2;
					interim[10]=interim[15]=(float)1.0;
					LPD.VE(subblock,inprogram);
					SC(interim, inprogram, interim);
					LPD.UE(subblock,interim);
					LPD.WE(subblock,temp_point.m_x, temp_point.m_y, temp_point.m_z, 0);
					LPD.GF(tmp,ref block_ptr);
					LPD.CF(block_ptr, subblock);
					LPD.GF(block,ref block_ptr);
					LPD.CF(block_ptr, tmp);
				}
			}
		}

		/// <summary>
		/// Reads a continuity flag and then points. A BEZIER_CURVE entity is created at the first
		/// point and, when the flag is 1, again after every four points, so 8 points make two
		/// curves of four. Any other flag value puts all points on one entity. A figure gives edge
		/// settings; otherwise line settings come from F.B.
		/// </summary>
		void ReadBezier(VDB ACDBF,int len,IntPtr block) {
			IntPtr prevptr=NB;
			IntPtr wblock=IntPtr.Zero;
			IntPtr wheader=IntPtr.Zero;
			ImageGear.Vector.ImGearVectorPoint3D temp_point=new ImageGear.Vector.ImGearVectorPoint3D();
			temp_point.m_z = 0f;
			if (prevptr!=IntPtr.Zero) {
				LPD.UJ(prevptr,ref wheader);
			}
			else {
				LPD.GF(block,ref wheader);
			}
			if(len>=31) len=(ushort)ReadShort(ACDBF);
			ImageGear.Vector.ImGearVectorColorEx get_color;
			int num=0;
			int continuity=ReadInt(ACDBF,Q);
			int req_len=KC();
			// The Q-bit continuity value was already taken from the first partition, so
			// code_counter starts at Q/8 bytes: 2 for Q = 16.
			int code_counter=Q>>3;
			float x=0;
			float y=0;
			while(ReadPoint(ACDBF,req_len,ref len,ref code_counter,ref x,ref y)) {
				if(num==0) {
					LPD.HN(this.A,ImageGear.Vector.ImGearVectEntities.BEZIER_CURVE, "", ref wblock);
					LPD.CF(wheader,wblock);
					LPD.FI(wblock, 3);
					LPD.BI(wblock, 0x0A);
					if (prevptr!=IntPtr.Zero)
						SetEdgeProperties(wblock);
					else {
						SetLines(wblock, GetLineWidth(U, F.B.B), F.B.C);
						get_color=ConvertColor(ref F.B.D);
						LPD.YO(wblock, ref get_color);
					}
				}
				temp_point.m_x=x; temp_point.m_y=y;
				LPD.WH(wblock,ref temp_point);
				++num;
				if(continuity==1 && num==4) num=0;
			}
		}

		/// <summary>
		/// Reads a degree and a control point count, then the control points, vertexes + degree
		/// knots, two reals that are read and discarded, and, for type 17184, one weight per
		/// control point. Each part may cross partitions. new_file_pos and FileFlags track the
		/// current partition, and a partition word is read whenever the bytes used reach its size
		/// and its continuation bit is set.
		/// </summary>
		void ReadNurbs(VDB ACDBF,int len,IntPtr block,ushort opertype) {
			ImageGear.Vector.ImGearVectorVertex temp_vertex=new ImageGear.Vector.ImGearVectorVertex();
			IntPtr bezier=IntPtr.Zero;
			IntPtr saveblock=NB;
			IntPtr wblock=IntPtr.Zero;
			IntPtr prevptr=IntPtr.Zero;
			IntPtr knots=IntPtr.Zero;
			temp_vertex.m_flags = 0;
			temp_vertex.m_point.m_z = 0f;
			LPD.HN(this.A,ImageGear.Vector.ImGearVectEntities.NURBS_CURVE, "", ref bezier);
			if (saveblock!=IntPtr.Zero) {
				LPD.UJ(saveblock,ref wblock);
			}
			else {
				LPD.GF(block,ref wblock);
			}
			LPD.CF(wblock,bezier);
			if(len>=31) len=(ushort)ReadShort(ACDBF);
			ImageGear.Vector.ImGearVectorColorEx get_color;
			long new_file_pos;
			int FileFlags;
			int num=0;int findex=0;
			int degree=ReadInt(ACDBF,N);
			int vertexes=ReadInt(ACDBF,N);
			LPD.LI(bezier, degree);
			LPD.GI(bezier,ref prevptr);
			while(true) {
				new_file_pos=ACDBF.GB;
				FileFlags=len&32767;
				while((ACDBF.GB-new_file_pos) < FileFlags && num < vertexes) {
					temp_vertex.m_point.m_x=ReadCoord(ACDBF);
					temp_vertex.m_point.m_y=ReadCoord(ACDBF);
					LPD.CQ(prevptr,ref findex);
					LPD.BQ(prevptr,findex, ref temp_vertex);
					num++;
				}
				if(num >= vertexes || (len&32768)==0)
					break;	/* if not flag continuation  */ 
				len=(ushort)ReadShort(ACDBF);
			} 
			int knots_count=vertexes+degree;
			LPD.HI(bezier, ref knots);
			num=0;
			float rat;
			while(true) {
				if(((ACDBF.GB-new_file_pos) < FileFlags) && (num < knots_count)) {
					rat=ReadReal(ACDBF,M);
					LPD.H(knots, rat);
					num++;	/* read knots */
					continue;
				}
				if((num >= vertexes) || ((len&32768)==0))
						break;	/* if not flag continuation  */
				len=(ushort)ReadShort(ACDBF);
				new_file_pos=ACDBF.GB;
				FileFlags=len&32767;
			}
			if (((ACDBF.GB-new_file_pos) >= FileFlags)
				&& ((len&32768)!=0))
			{
				len=(ushort)ReadShort(ACDBF);
				new_file_pos=ACDBF.GB;
				FileFlags=len&32767;
			}
			rat=ReadReal(ACDBF,M);
			if (((ACDBF.GB-new_file_pos) >= FileFlags)
				&& ((len&32768)!=0))
			{
				len=(ushort)ReadShort(ACDBF);
				new_file_pos=ACDBF.GB;
				FileFlags=len&32767;
			}
			rat=ReadReal(ACDBF,M);
			if(opertype==17184) {
				num=0;
				while(true) {
					if(((ACDBF.GB-new_file_pos) < FileFlags) && (num < vertexes)) {
						rat=ReadReal(ACDBF,M);
						LPD.OC(prevptr, num, ImageGear.Vector.ImGearVectVertexData.WEIGHT, rat);
						num++;	/* read weights */
						continue;
					}
					if((num >= vertexes) || ((len&32768)==0))
						break;	/* if not flag continuation  */
					len=(ushort)ReadShort(ACDBF);
					new_file_pos=ACDBF.GB;
					FileFlags=len&32767;
				}
			}
			if (saveblock!=IntPtr.Zero) {
				SetEdgeProperties(bezier);
			}
			else {
				SetLines(bezier, GetLineWidth(U, F.B.B), F.B.C);
				get_color=ConvertColor(ref F.B.D);
				LPD.YO(bezier, ref get_color);
			}
		}

		/// <summary>
		/// Adds the ordered blocks from QB under block in descending order of C. Each pass finds
		/// the largest order below the previous one and adds every block with that order, looked up
		/// by name through IN and JN. Blocks with order -1 are never chosen. With orders 2, 0 and
		/// 2, the two order-2 blocks go first, then the order-0 one. Y and Z are cleared
		/// afterwards.
		/// </summary>
		void EndPicture(VDB ACDBF,int len,IntPtr block) {
			IntPtr pages=IntPtr.Zero;
			IntPtr wheader=IntPtr.Zero;
			int block_id=0;
			int oldindex=65535;
			LPD.GF(block,ref wheader);
			while(true) {
				int newindex=-1;
				bool changed=false;
				int j=0;
				for(int i=0;i<RB;i++) {
					if (QB[i].C>newindex && QB[i].C<oldindex) {
						j=i;
						newindex=QB[i].C;
						changed=true;
					}
				}
				if(!changed) break;
				for(j=0;j<RB;j++) {
					if (QB[j].C!=newindex) continue;
					pages=IntPtr.Zero;
					LPD.IN(this.A,QB[j].A,0, ref block_id);
					LPD.JN(this.A, block_id, ref pages);
					if(pages!=IntPtr.Zero)
						LPD.CF(wheader,pages);
				}
				oldindex=newindex;
			}
			Y=false;
			Z=false;
		}
	}
}
