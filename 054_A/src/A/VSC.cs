/*
 * Converts an XML vector drawing into ImageGear PDF page content. Each svg element opens a new
 * page. Paths, rectangles, text runs, data-URI images and links under it become PDE elements, link
 * annotations and clips. W creates the reference list L, the clip list M and the font cache, runs
 * ProcessDocument, and disposes all three afterwards. Transforms are kept on matrixStack as fully
 * composed FSC matrices, and inherited paint settings are kept on stateStack as PSC copies. Groups
 * and text push both stacks only while their children are processed. Each svg element's children
 * are walked three times: use elements fill L, defs elements become clips in M, and only then is
 * the drawing pass run, so url() fills and clip-path lookups made while drawing can find their
 * targets.
 */
namespace A
{
	using ImageGear.Core;
	using ImageGear.Formats;
	using ImageGear.Formats.PDF;
	using ImageGear.Processing;
	using System;
	using System.Collections.Generic;
	using System.Drawing;
	using System.Drawing.Drawing2D;
	using System.Globalization;
	using System.IO;
	using System.Linq;
	using System.Text;
	using System.Xml;

	internal class VSC
	{
		/// <summary>
		/// One row of the colour-name table. ParseColor compares Name exactly, so the match is
		/// case-sensitive, and it copies only the first three of the four Rgba values.
		/// </summary>
		private struct NamedColor
		{
			public string Name;

			public int[] Rgba;

			public NamedColor(string name, int[] rgba)
			{
				Name = name;
				Rgba = rgba;
			}
		}

		public class ZRC
		{
			public double A;

			public double B;

			public double C;

			public double D;

			public FSC E;

			public FSC F;

			public YRC G;

			public YRC H;

			public object I;

			public ZRC()
			{
				E = new FSC();
				F = new FSC();
				G = YRC.B;
				H = YRC.B;
			}
		}

		/// <summary>
		/// Result of OC. A holds the pattern's placement fields, and B holds the separate content
		/// object that the pattern's children were drawn into.
		/// </summary>
		public class ASC
		{
			public ZRC A;

			public ImageGear.Formats.PDF.ImGearPDEContent B;

			public ASC()
			{
				A = new ZRC();
			}
		}

		/// <summary>
		/// One gradient stop: A is the offset, B the colour and C the opacity, which defaults to
		/// 1.0. PC treats any C other than exactly 1.0 as transparency.
		/// </summary>
		public class BSC
		{
			public double A;

			public KSC B;

			public double C = 1.0;
		}

		/// <summary>
		/// Base of both gradient kinds. Every gradient gets its own setup A and a stop list B,
		/// which ReadGradientStops sorts and pads to span 0..1.
		/// </summary>
		public abstract class CSC
		{
			public ZRC A;

			public List<BSC> B;

			protected CSC()
			{
				A = new ZRC();
				B = new List<BSC>();
			}
		}

		/// <summary>
		/// Created for linearGradient elements. ReadGradient stores the cx, fx, cy and fy
		/// attributes in C, D, E and F.
		/// </summary>
		public class DSC : CSC
		{
			public double C;

			public double D;

			public double E;

			public double F;
		}

		/// <summary>
		/// Created for radialGradient elements. ReadGradient stores the r, fr, x1, x2 and y1
		/// attributes in G, H, I, J and K.
		/// </summary>
		public class ESC : CSC
		{
			public double G;

			public double H;

			public double I;

			public double J;

			public double K;
		}

		/// <summary>
		/// 3x3 affine matrix in row-vector form. A point (x,y) maps to (x·A[0,0] + y·A[1,0] +
		/// A[2,0], x·A[0,1] + y·A[1,1] + A[2,1]), so A[2,0] and A[2,1] hold the translation and the
		/// third column stays 0, 0, 1.
		/// </summary>
		public class FSC
		{
			public double[,] A;

			/// <summary>
			/// Copies all nine entries. A null source gives identity; this relies on the new array
			/// starting at all zeros, so only the diagonal needs setting.
			/// </summary>
			public FSC(FSC source)
			{
				A = new double[3, 3];
				if (source != null)
				{
					for (int i = 0; i < 3; i++)
					{
						for (int j = 0; j < 3; j++)
						{
							A[i, j] = source.A[i, j];
						}
					}
				}
				else
				{
					A[0, 0] = (A[1, 1] = (A[2, 2] = 1.0));
				}
			}

			public FSC()
			{
				A = new double[3, 3];
				this.A[0, 0] = (this.A[1, 1] = (this.A[2, 2] = 1.0));
			}

			/// <summary>
			/// Resets all nine entries to identity in place, so any object sharing this instance
			/// sees the change.
			/// </summary>
			public void B()
			{
				A[0, 0] = (A[1, 1] = (A[2, 2] = 1.0));
				A[0, 1] = (A[0, 2] = (A[1, 0] = (A[1, 2] = (A[2, 0] = (A[2, 1] = 0.0)))));
			}

			/// <summary>
			/// Returns second × first in row-vector order, so a point goes through second first and
			/// then through first; this is how a child's transform is nested inside its parent.
			/// Example: first translates by (10,0) and second scales by 2, so result A[0,0]=2 and
			/// A[2,0]=10, and (1,0) maps to (12,0). A null first gives null, and a null second
			/// gives a copy of first. Neither input is modified.
			/// </summary>
			public static FSC C(FSC first, FSC second)
			{
				FSC result = new FSC();
				if (first == null)
				{
					return null;
				}
				if (second == null)
				{
					return new FSC(first);
				}
				for (int i = 0; i < 3; i++)
				{
					for (int j = 0; j < 3; j++)
					{
						result.A[j, i] = first.A[0, i] * second.A[j, 0] + first.A[1, i] * second.A[j, 1] + first.A[2, i] * second.A[j, 2];
					}
				}
				return result;
			}

			/// <summary>
			/// Puts a scale in front of matrix, so points are scaled before matrix applies. For
			/// example, D(M, 1, -1) flips y and then applies M.
			/// </summary>
			public static FSC D(FSC matrix, double scaleX, double scaleY)
			{
				FSC scale = new FSC();
				scale.A[0, 0] = scaleX;
				scale.A[1, 1] = scaleY;
				return FSC.C(matrix, scale);
			}

			/// <summary>
			/// Puts a translation in front of matrix, so points are shifted by (offsetX, offsetY)
			/// before matrix applies.
			/// </summary>
			public static FSC E(FSC matrix, double offsetX, double offsetY)
			{
				FSC translation = new FSC();
				translation.A[2, 0] = offsetX;
				translation.A[2, 1] = offsetY;
				return FSC.C(matrix, translation);
			}

			/// <summary>
			/// Inverts through System.Drawing.Drawing2D.Matrix, which stores floats, so the result
			/// keeps only single precision. Returns null when the matrix is singular.
			/// </summary>
			public static FSC F(FSC source)
			{
				Matrix matrix = new Matrix((float)source.A[0, 0], (float)source.A[0, 1], (float)source.A[1, 0], (float)source.A[1, 1], (float)source.A[2, 0], (float)source.A[2, 1]);
				FSC inverse = new FSC();
				if (matrix.IsInvertible)
				{
					matrix.Invert();
					inverse.A[0, 0] = matrix.Elements[0];
					inverse.A[0, 1] = matrix.Elements[1];
					inverse.A[1, 0] = matrix.Elements[2];
					inverse.A[1, 1] = matrix.Elements[3];
					inverse.A[2, 0] = matrix.Elements[4];
					inverse.A[2, 1] = matrix.Elements[5];
					inverse.A[2, 2] = 1.0;
					return inverse;
				}
				return null;
			}

			/// <summary>
			/// Converts the six affine entries to fixed point with ImGearPDF.DoubleToFixed. The 2x2
			/// part goes to A, B, C and D, and the translation goes to H and V; the third column is
			/// dropped.
			/// </summary>
			public ImGearPDFFixedMatrix G()
			{
				return new ImGearPDFFixedMatrix
				{
					A = ImGearPDF.DoubleToFixed(this.A[0, 0]),
					B = ImGearPDF.DoubleToFixed(this.A[0, 1]),
					C = ImGearPDF.DoubleToFixed(this.A[1, 0]),
					D = ImGearPDF.DoubleToFixed(this.A[1, 1]),
					H = ImGearPDF.DoubleToFixed(this.A[2, 0]),
					V = ImGearPDF.DoubleToFixed(this.A[2, 1])
				};
			}

			/// <summary>
			/// Maps a position, including the translation row.
			/// </summary>
			public ImGearDoublePoint H(ImGearDoublePoint point)
			{
				return new ImGearDoublePoint
				{
					X = this.A[0, 0] * point.X + this.A[1, 0] * point.Y + this.A[2, 0],
					Y = this.A[0, 1] * point.X + this.A[1, 1] * point.Y + this.A[2, 1]
				};
			}

			/// <summary>
			/// Maps a direction or length without the translation row. N and ProcessTextNode use it
			/// to scale stroke widths into page units.
			/// </summary>
			public ImGearDoublePoint I(ImGearDoublePoint vector)
			{
				return new ImGearDoublePoint
				{
					X = this.A[0, 0] * vector.X + this.A[1, 0] * vector.Y,
					Y = this.A[0, 1] * vector.X + this.A[1, 1] * vector.Y
				};
			}
		}

		/// <summary>
		/// One entry collected from a use element. C is the raw href text used as the lookup key,
		/// and D is the child element that carried it. A and B are copied from the gradient or
		/// pattern setup when the entry is first built. E is the object built for normal painting
		/// and F the one built for soft-mask painting. G is true when the setup's G is YRC.B, which
		/// makes PSC.M map the paint onto the element's bounds.
		/// </summary>
		internal class GSC
		{
			public FSC A;

			public FSC B;

			public string C;

			public XmlElement D;

			public ImageGear.Formats.PDF.ImGearPDEObject E;

			public ImageGear.Formats.PDF.ImGearPDEObject F;

			public bool G;

			public GSC(string id, XmlElement element)
			{
				C = id;
				D = element;
			}
		}

		/// <summary>
		/// References collected during the References pass, searched linearly by key.
		/// </summary>
		internal class HSC : List<GSC>, IDisposable
		{
			/// <summary>
			/// Returns the first entry whose key equals reference. A null or empty reference
			/// returns null without searching, so a plain colour with B = "" never matches.
			/// </summary>
			public GSC A(string reference)
			{
				if (reference != null && reference != "")
				{
					foreach (GSC item in this)
					{
						if (item.C == reference)
						{
							return item;
						}
					}
				}
				return null;
			}

			/// <summary>
			/// Disposes both built objects of every entry. The entries themselves stay in the list.
			/// </summary>
			public void Dispose()
			{
				using (Enumerator enumerator = GetEnumerator())
				{
					while (enumerator.MoveNext())
					{
						GSC item = enumerator.Current;
						if (item != null && item.E != null)
						{
							((IDisposable)item.E).Dispose();
						}
						if (item != null && item.F != null)
						{
							((IDisposable)item.F).Dispose();
						}
					}
				}
			}
		}

		/// <summary>
		/// One clip definition: the id read from a defs element and the clip its children were
		/// drawn into.
		/// </summary>
		internal class ISC
		{
			public string A;

			public ImageGear.Formats.PDF.ImGearPDEClip B;

			public ISC(string id, ImageGear.Formats.PDF.ImGearPDEClip clip)
			{
				A = id;
				B = clip;
			}
		}

		internal class JSC : List<ISC>, IDisposable
		{
			/// <summary>
			/// Returns the clip of the first entry whose id equals id, compared with ==. An unknown
			/// id returns null.
			/// </summary>
			public ImageGear.Formats.PDF.ImGearPDEClip A(string id)
			{
				using (Enumerator enumerator = GetEnumerator())
				{
					while (enumerator.MoveNext())
					{
						ISC current = enumerator.Current;
						if (current != null && current.A == id)
						{
							return current.B;
						}
					}
				}
				return null;
			}

			public void Dispose()
			{
				foreach (ISC item in this)
				{
					if (item != null)
					{
						if (item.B != null)
						{
							item.B.Dispose();
						}
					}
				}
			}
		}

		/// <summary>
		/// A colour. A is a private copy of the components, so later changes to the caller's array
		/// do not reach it. B is the url() reference text, or "".
		/// </summary>
		internal class KSC
		{
			public int[] A;

			public string B;

			public KSC(int[] rgb, string reference)
			{
				if (rgb != null)
				{
					A = new int[rgb.Length];
					Array.Copy(rgb, 0, A, 0, A.Length);
				}
				B = reference;
			}

			/// <summary>
			/// True only for the value ParseColor returns for "none": no components and an empty
			/// reference. P uses this to leave fill or stroke out of the paint operator. A url()
			/// colour has null A but a non-empty B, so it still counts as painted.
			/// </summary>
			public bool C()
			{
				if (this.A == null)
				{
					return B == "";
				}
				return false;
			}
		}

		/// <summary>
		/// Holds the action of the a element being processed. B disposes the action and clears it,
		/// so the next assignment never loses an undisposed action.
		/// </summary>
		public class LSC
		{
			public ImageGear.Formats.PDF.ImGearPDFAction A;

			public LSC()
			{
				B();
			}

			public void B()
			{
				if (A != null)
				{
					A.Dispose();
					A = null;
				}
			}
		}

		/// <summary>
		/// Accumulator for one text object. A and B are the current x and y, C the PDE text, and D
		/// the nesting depth of text elements; E and F are copied from the LOCKED and KIND
		/// attributes.
		/// </summary>
		public class MSC
		{
			public double A;

			public double B;

			public ImageGear.Formats.PDF.ImGearPDEText C;

			public int D;

			public string E;

			public string F;

			public MSC()
			{
				G();
			}

			/// <summary>
			/// Disposes the text object and resets every field. It runs from the constructor and
			/// again after the finished text has been added to content.
			/// </summary>
			public void G()
			{
				if (C != null)
				{
					C.Dispose();
					C = null;
				}
				A = 0.0;
				B = 0.0;
				D = 0;
				E = "";
				F = "";
			}
		}

		/// <summary>
		/// Font settings inherited down the state stack. The defaults are Arial at size 12.
		/// ApplyStyleAttributes fills C, D and E from ORIENTATION, ANGLE and LINESPACING. TSC.C
		/// reads E for "italic" and D for "bold".
		/// </summary>
		internal class NSC
		{
			public string A;

			public double B;

			public string C;

			public string D;

			public string E;

			public NSC()
			{
				A = "Arial";
				B = 12.0;
				C = "";
				D = "";
				E = "";
			}

			public NSC(NSC source)
			{
				A = source.A;
				B = source.B;
				C = source.C;
				D = source.D;
				E = source.E;
			}
		}

		internal class PSC
		{
			public KSC A;

			public double B;

			public double C;

			public KSC D;

			public double E;

			public double[] F;

			public double G;

			public bool H;

			public string I;

			public NSC J;

			private bool K;

			private VSC L;

			/// <summary>
			/// Root state: all three opacities are 1.0, and fill and stroke stay null, so nothing
			/// is painted until a fill or stroke attribute sets them.
			/// </summary>
			public PSC(VSC owner)
			{
				B = 1.0;
				E = 1.0;
				G = 1.0;
				L = owner;
				J = new NSC();
			}

			/// <summary>
			/// Deep-copies the colours, the dash array and the font, so attributes applied to a
			/// child element never change the parent state still on the stack. H and K are not
			/// copied and start false.
			/// </summary>
			public PSC(PSC source)
			{
				B = 1.0;
				E = 1.0;
				G = 1.0;
				L = source.L;
				if (source.A != null)
				{
					A = new KSC(source.A.A, source.A.B);
				}
				B = source.B;
				C = source.C;
				if (source.D != null)
				{
					D = new KSC(source.D.A, source.D.B);
				}
				E = source.E;
				if (source.F != null)
				{
					F = new double[source.F.Length];
					Array.Copy(source.F, 0, F, 0, F.Length);
				}
				G = source.G;
				I = source.I;
				J = new NSC(source.J);
			}

			/// <summary>
			/// Fills colorSpec from color. A url() colour whose key was collected from a use
			/// element becomes a shading or pattern the first time it is used, and that object is
			/// cached on the GSC. Any other colour with components is written as DeviceRGB. K
			/// selects which cached slot is built and used: E for normal painting, F for soft-mask
			/// painting.
			/// </summary>
			internal void M(ImGearPDEColorSpec colorSpec, KSC color, ImageGear.Formats.PDF.ImGearPDEElement element)
			{
				// The old space is disposed first because every path below either assigns a new
				// one or leaves the spec without a new space.
				if (colorSpec.Space != null)
				{
					colorSpec.Space.Dispose();
				}
				GSC reference = L.L.A(color.B);
				CSC gradient = null;
				ASC pattern = null;
				if (reference != null)
				{
					ImGearDoubleRectangle patternRect = default(ImGearDoubleRectangle);
					// Builds only when the slot for the current mode is empty, so each referenced
					// element is read at most once per mode.
					if ((!K && reference.E == null) || (K && reference.F == null))
					{
						string name = reference.D.Name;
						if (name == "linearGradient")
						{
							gradient = L.ReadGradient(reference.D, false);
						}
						else if (name == "radialGradient")
						{
							gradient = L.ReadGradient(reference.D, true);
						}
						else if (name == "delegate")
						{
							// OC draws the pattern's children into separate content. Here it runs
							// in the middle of drawing another element.
							pattern = L.OC(reference.D, ref reference.G);
						}
						if (gradient != null)
						{
							// The setup is copied onto the entry so that later calls, which skip
							// the build, still have the matrices and the bounds flag.
							reference.A = gradient.A.E;
							reference.B = gradient.A.F;
							reference.G = gradient.A.G == YRC.B;
							if (!K)
							{
								reference.E = WSC.B(L.document.PDFDoc, gradient);
							}
							else
							{
								// In soft-mask mode, H records that a mask shading exists. PC
								// returns null when every stop is fully opaque; H is then cleared,
								// so the element needs no soft mask.
								H = true;
								reference.F = L.PC(gradient);
								if (reference.F == null)
								{
									H = false;
								}
							}
						}
						else if (pattern != null)
						{
							reference.A = pattern.A.E;
							reference.B = pattern.A.F;
							reference.G = (pattern.A.G == YRC.B);
							// The rectangle uses inclusive edges: x=0 with width=10 gives Left 0
							// and Right 9. It is filled only when the pattern was built in this
							// call and otherwise keeps its default value.
							patternRect.Left = pattern.A.A;
							patternRect.Top = pattern.A.B;
							patternRect.Right = pattern.A.A + pattern.A.C - 1.0;
							patternRect.Bottom = pattern.A.B + pattern.A.D - 1.0;
							reference.E = pattern.B;
						}
					}
					// When nothing could be built, for example for an element name other than the
					// three handled above, the method returns here.
					if (reference.E == null && reference.F == null)
					{
						return;
					}
					// Text is given a solid colour instead of the shading. It uses the first
					// stop's colour when the gradient was read in this call, and black otherwise.
					if (element is ImageGear.Formats.PDF.ImGearPDEText)
					{
						if (gradient != null)
						{
							color = gradient.B[0].B;
						}
						else
						{
							color = new KSC(new int[3], "");
						}
						colorSpec.Space = new ImageGear.Formats.PDF.ImGearPDEColorSpace(new ImageGear.Formats.PDF.ImGearPDFAtom("DeviceRGB"));
						// Components are scaled to 0..1 and converted to fixed point, so 255
						// becomes 1.0 and 128 about 0.502. The loop stops at the shorter of the
						// two arrays.
						for (int i = 0; i < color.A.Length && i < colorSpec.Value.Color.Length; i++)
						{
							colorSpec.Value.Color[i] = ImageGear.Formats.PDF.ImGearPDF.DoubleToFixed((double)color.A[i] / 255.0);
						}
					}
					else
					{
						FSC matrix = reference.A;
						// In bounding-box mode the stored matrix is replaced by one mapping the
						// unit square onto the element's bounds, so shading coordinates from 0 to
						// 1 span the object. Either way, B is then applied ahead of it by FSC.C.
						if (reference.G)
						{
							ImGearDoubleRectangle objectRect = L.GetBounds(element);
							matrix = L.CreateBoundingBoxMatrix(null, objectRect);
						}
						matrix = FSC.C(matrix, reference.B);
						ImGearDoublePoint pageSize = new ImGearDoublePoint(L.pageWidth, L.pageHeight);
						if (!K)
						{
							WSC.E(L.document.PDFDoc, colorSpec, matrix, patternRect, pageSize, reference.E);
						}
						else
						{
							WSC.E(L.document.PDFDoc, colorSpec, matrix, patternRect, pageSize, reference.F);
						}
					}
					return;
				}
				// With no matching reference, only components are written. A "none" colour, or a
				// url() whose key was never collected, leaves the spec without a new space.
				if (color.A != null)
				{
					colorSpec.Space = new ImageGear.Formats.PDF.ImGearPDEColorSpace(new ImageGear.Formats.PDF.ImGearPDFAtom("DeviceRGB"));
					for (int j = 0; j < color.A.Length && j < colorSpec.Value.Color.Length; j++)
					{
						colorSpec.Value.Color[j] = ImageGear.Formats.PDF.ImGearPDF.DoubleToFixed((double)color.A[j] / 255.0);
					}
				}
			}

			/// <summary>
			/// Builds a graphic state for element. Fill is applied only when A is set and paint has
			/// the OSC.A bit, and stroke only when D is set and paint has the OSC.B bit.
			/// </summary>
			public ImageGear.Formats.PDF.ImGearPDEGraphicState N(ImageGear.Formats.PDF.ImGearPDEElement element, OSC paint)
			{
				ImageGear.Formats.PDF.ImGearPDEGraphicState graphicState = TOC.DG();
				if (this.A != null && (paint & OSC.A) != 0)
				{
					M(graphicState.FillColorSpec, this.A, element);
				}
				if (D != null && (paint & OSC.B) != 0)
				{
					M(graphicState.StrokeColorSpec, D, element);
					// The stroke width is pushed through the current matrix as the vector (C,C),
					// and its length is divided by √2. Example: C=2 under a uniform scale of 0.75
					// gives (1.5,±1.5), length about 2.121, width 1.5. C is overwritten with this
					// page-unit value, so each further call scales the stored value again.
					FSC matrix = L.CurrentMatrix();
					ImGearDoublePoint width = new ImGearDoublePoint(C, C);
					width = matrix.I(width);
					C = Math.Sqrt(width.X * width.X + width.Y * width.Y) / Math.Sqrt(2.0);
					graphicState.LineWidth = ImageGear.Formats.PDF.ImGearPDF.DoubleToFixed(C);
					if (F != null)
					{
						// At most as many dash entries are copied as graphicState.S.D.C holds, and
						// the number copied is stored in S.D.B.
						int count = Math.Min(F.Length, graphicState.S.D.C.Length);
						for (int i = 0; i < count; i++)
						{
							graphicState.S.D.C[i] = ImageGear.Formats.PDF.ImGearPDF.DoubleToFixed(F[i]);
						}
						graphicState.S.D.B = count;
					}
				}
				return graphicState;
			}

			/// <summary>
			/// Runs N with both paint bits in soft-mask mode, so M builds or uses the F slots of
			/// references. H is cleared first, so afterwards it reports only whether this call
			/// produced a mask shading.
			/// </summary>
			public ImageGear.Formats.PDF.ImGearPDEGraphicState O(ImageGear.Formats.PDF.ImGearPDEElement element)
			{
				K = true;
				H = false;
				ImageGear.Formats.PDF.ImGearPDEGraphicState result = N(element, VSC.OSC.C);
				K = false;
				return result;
			}

			/// <summary>
			/// Starts from INVISIBLE and adds FILL or STROKE only for colours that are set, not
			/// "none", and selected by paint. A shape with both colours "none" stays invisible.
			/// </summary>
			public ImageGear.Formats.PDF.ImGearPDEPathOpFlags P(OSC paint)
			{
				ImageGear.Formats.PDF.ImGearPDEPathOpFlags flags = ImageGear.Formats.PDF.ImGearPDEPathOpFlags.INVISIBLE;
				if (this.A != null && !this.A.C() && (paint & OSC.A) != 0)
				{
					flags |= ImageGear.Formats.PDF.ImGearPDEPathOpFlags.FILL;
				}
				if (D != null && !D.C() && (paint & OSC.B) != 0)
				{
					flags |= ImageGear.Formats.PDF.ImGearPDEPathOpFlags.STROKE;
				}
				return flags;
			}

			/// <summary>
			/// Applies opacity only when a combined value differs from 1. Stroke uses E·G and fill
			/// uses B·G. Example: opacity 0.5 and stroke-opacity 0.8 pass 0.4 to PG.
			/// </summary>
			public void Q(ImageGear.Formats.PDF.ImGearPDEElement element, EPC document, OSC paint)
			{
				if (E * G != 1.0 || this.B * G != 1.0)
				{
					if (D != null && (paint & OSC.B) != 0)
					{
						element.PG(document, E * G);
					}
					if (this.A != null && (paint & OSC.A) != 0)
					{
						element.LG(document, this.B * G);
					}
				}
			}

			/// <summary>
			/// Same opacity check as Q, applied to a single text run.
			/// </summary>
			public void R(ImageGear.Formats.PDF.ImGearPDEText text, uint run, EPC document, OSC paint)
			{
				if (E * G != 1.0 || this.B * G != 1.0)
				{
					if (this.D != null && (paint & OSC.B) != 0)
					{
						text.KM(run, document, E * G);
					}
					if (this.A != null && (paint & OSC.A) != 0)
					{
						text.MM(run, document, E * G);
					}
				}
			}

			/// <summary>
			/// Looks up the clip named by the clip-path id in the owner's M list. A null or unknown
			/// id returns null, and callers then set no clip.
			/// </summary>
			public ImageGear.Formats.PDF.ImGearPDEClip S()
			{
				return L.M.A(I);
			}
		}

		/// <summary>
		/// One path command letter with its numbers. The arguments are split on comma, space and
		/// semicolon and parsed with the invariant culture, so any other token throws
		/// FormatException. Empty arguments, as after z, give an empty array.
		/// </summary>
		internal class QSC
		{
			public char A;

			public double[] B;

			public QSC(char command, string arguments)
			{
				A = command;
				string[] parts = arguments.Split(new char[3]
				{
					',',
					' ',
					';'
				}, StringSplitOptions.RemoveEmptyEntries);
				B = new double[parts.Length];
				for (int i = 0; i < B.Length; i++)
				{
					B[i] = double.Parse(parts[i], CultureInfo.InvariantCulture);
				}
			}
		}

		/// <summary>
		/// Font cache entry keyed by B. A stays null when no system font was found. C makes
		/// ProcessTextNode skew the glyphs, and D makes it draw them as strokes.
		/// </summary>
		internal class RSC
		{
			public ImageGear.Formats.PDF.ImGearPDEFont A;

			public string B;

			public bool C;

			public bool D;
		}

		/// <summary>
		/// Font cache for one conversion, searched by RSC.B. Dispose releases every created font; W
		/// calls it when the conversion ends.
		/// </summary>
		internal class TSC : List<RSC>, IDisposable
		{
			public ImageGear.Formats.PDF.ImGearPDFDocument A;

			public TSC(ImageGear.Formats.PDF.ImGearPDFDocument document)
			{
				A = document;
			}

			public void Dispose()
			{
				using (Enumerator enumerator = GetEnumerator())
				{
					while (enumerator.MoveNext())
					{
						RSC current = enumerator.Current;
						if (current != null)
						{
							if (current.A != null)
							{
								((IDisposable)current.A).Dispose();
							}
						}
					}
				}
			}

			/// <summary>
			/// Creation flags used for every font this cache builds.
			/// </summary>
			public ImageGear.Formats.PDF.ImGearPDEFontCreateFlags B()
			{
				return ImageGear.Formats.PDF.ImGearPDEFontCreateFlags.EMBED_FULL | ImageGear.Formats.PDF.ImGearPDEFontCreateFlags.NO_CHAR_CODING | ImageGear.Formats.PDF.ImGearPDEFontCreateFlags.VERT;
			}

			/// <summary>
			/// Builds the lookup name from family plus the requested styles. Example: family
			/// "Times" with E "italic" and D "bold" gives "Times,ItalicBold". A cache hit returns
			/// the earlier entry, flags included. Otherwise a system font is searched with
			/// fallbacks, and only a found font is created and cached.
			/// </summary>
			public RSC C(string family, NSC font)
			{
				string style = "";
				if (font.E == "italic")
				{
					style += ItalicSuffix;
				}
				if (font.D == "bold")
				{
					style += BoldSuffix;
				}
				string fontName = ((style == "") ? family : (family + "," + style));
				RSC entry = Find((RSC item) => item.B == fontName);
				if (entry == null)
				{
					ImageGear.Formats.PDF.ImGearPDEFontAttrs fontAttrs = new ImageGear.Formats.PDF.ImGearPDEFontAttrs();
					fontAttrs.Name = new ImageGear.Formats.PDF.ImGearPDFAtom(fontName);
					fontAttrs.Type = new ImageGear.Formats.PDF.ImGearPDFAtom("TrueType");
					entry = new RSC();
					entry.B = fontName;
					ImageGear.Formats.PDF.ImGearPDFSysFont sysFont = null;
					try
					{
						// The same match flags value is used for every family lookup below. Only
						// the final Arial lookup passes 0.
						ImageGear.Formats.PDF.ImGearPDESysFontMatchFlags matchFlags = (ImageGear.Formats.PDF.ImGearPDESysFontMatchFlags)7;
						sysFont = ImageGear.Formats.PDF.ImGearPDFSysFont.FindSysFont(fontAttrs, matchFlags);
						if (sysFont.Type == ImageGear.Formats.PDF.ImGearPDEType.UNKNOWN)
						{
							sysFont.Dispose();
							sysFont = null;
							// Any requested style puts the comma into fontName, so this branch
							// tries "family,Italic", then "family,Bold", then the plain family. C,
							// D or both are set according to which attempt found a font.
							if (fontName.Contains(StyleSeparator))
							{
								fontAttrs.Name = new ImageGear.Formats.PDF.ImGearPDFAtom(family + "," + ItalicSuffix);
								sysFont = ImageGear.Formats.PDF.ImGearPDFSysFont.FindSysFont(fontAttrs, matchFlags);
								if (sysFont.Type != ImageGear.Formats.PDF.ImGearPDEType.UNKNOWN)
								{
									entry.C = true;
								}
								else
								{
									sysFont.Dispose();
									sysFont = null;
									fontAttrs.Name = new ImageGear.Formats.PDF.ImGearPDFAtom(family + "," + BoldSuffix);
									sysFont = ImageGear.Formats.PDF.ImGearPDFSysFont.FindSysFont(fontAttrs, matchFlags);
									if (sysFont.Type != ImageGear.Formats.PDF.ImGearPDEType.UNKNOWN)
									{
										entry.D = true;
									}
									else
									{
										sysFont.Dispose();
										sysFont = null;
										fontAttrs.Name = new ImageGear.Formats.PDF.ImGearPDFAtom(family);
										sysFont = ImageGear.Formats.PDF.ImGearPDFSysFont.FindSysFont(fontAttrs, matchFlags);
										if (sysFont.Type != ImageGear.Formats.PDF.ImGearPDEType.UNKNOWN)
										{
											entry.D = true;
											entry.C = true;
										}
									}
								}
							}
							else if (style == ItalicSuffix || style == BoldSuffix)
							{
								fontAttrs.Name = new ImageGear.Formats.PDF.ImGearPDFAtom(family);
								sysFont = ImageGear.Formats.PDF.ImGearPDFSysFont.FindSysFont(fontAttrs, matchFlags);
								if (sysFont.Type != ImageGear.Formats.PDF.ImGearPDEType.UNKNOWN)
								{
									if (style == ItalicSuffix)
									{
										entry.D = true;
									}
									else
									{
										entry.C = true;
									}
								}
							}
							// Last resort: Arial with the style suffix appended and no comma.
							if (sysFont == null || sysFont.Type == ImageGear.Formats.PDF.ImGearPDEType.UNKNOWN)
							{
								fontAttrs.Name = new ImageGear.Formats.PDF.ImGearPDFAtom("Arial" + style);
								sysFont = ImageGear.Formats.PDF.ImGearPDFSysFont.FindSysFont(fontAttrs, 0);
							}
						}
						// An entry whose search failed is returned with A null and is not added,
						// so the next request for the same name searches again.
						if (sysFont.Type != ImageGear.Formats.PDF.ImGearPDEType.UNKNOWN)
						{
							entry.A = new ImageGear.Formats.PDF.ImGearPDEFont(sysFont, B());
							Add(entry);
						}
					}
					finally
					{
						// The system font is disposed on every exit; the PDE font has already been
						// created from it.
						if (sysFont != null)
						{
							sysFont.Dispose();
						}
					}
				}
				return entry;
			}
		}

		/// <summary>
		/// Arc chosen by ComputeArc: centre, start and end angles in radians, radii that may have
		/// been enlarged, and a copy of the sweep flag.
		/// </summary>
		private struct ArcInfo
		{
			public double StartAngle;

			public double EndAngle;

			public double CenterX;

			public double CenterY;

			public double RadiusX;

			public double RadiusY;

			public bool Sweep;
		}

		/// <summary>
		/// Two-valued unit mode. ZRC defaults both of its flags to B, and PSC.M treats B as
		/// bounding-box mode.
		/// </summary>
		public enum YRC
		{
			A,
			B
		}

		/// <summary>
		/// Paint selection used as bit flags: A (1) is fill, B (2) is stroke, and C (3) has both
		/// bits, so tests use &amp;.
		/// </summary>
		internal enum OSC
		{
			A = 1,
			B,
			C
		}

		/// <summary>
		/// Which work ProcessElement lets through. Draw is the default value, and ProcessSvg sets
		/// it back to Draw after its three walks.
		/// </summary>
		private enum ParsePass
		{
			Draw,
			Clips,
			References
		}

		/// <summary>
		/// Each entry is the full matrix from element space to page space, not a local transform;
		/// PushMatrix composes it with the entry below.
		/// </summary>
		private Stack<FSC> matrixStack = new Stack<FSC>();

		/// <summary>
		/// The top entry is the state inherited by the next element. Elements copy it before
		/// applying their own attributes, so the stack entries are never changed by children.
		/// </summary>
		private Stack<PSC> stateStack = new Stack<PSC>();

		/// <summary>
		/// Shared by all nested text elements, so their runs go into one text object.
		/// </summary>
		private MSC textRun = new MSC();

		private LSC link = new LSC();

		/// <summary>
		/// Letters that start a path command in ParsePathData. Any other letter stays inside the
		/// argument text of the preceding command.
		/// </summary>
		private char[] pathCommands = new char[16]
		{
			'M',
			'm',
			'L',
			'l',
			'Q',
			'q',
			'C',
			'c',
			'A',
			'a',
			'H',
			'h',
			'V',
			'v',
			'z',
			'Z'
		};

		private OQD source;

		private SPC pageContent;

		private ImageGear.Formats.PDF.ImGearPDFDocument document;

		/// <summary>
		/// Receives the drawn elements. OC swaps it for empty content while a pattern is drawn and
		/// then restores it.
		/// </summary>
		private ImageGear.Formats.PDF.ImGearPDEContent content;

		/// <summary>
		/// Page size in PDF units: the view size times ImGearPDF.R / 96.
		/// </summary>
		private double pageWidth;

		private double pageHeight;

		/// <summary>
		/// Raw width and height attributes of the svg element.
		/// </summary>
		private double viewWidth;

		private double viewHeight;

		private ParsePass pass;

		/// <summary>
		/// References collected from use elements. It is rebuilt by each W call and searched by
		/// PSC.M.
		/// </summary>
		internal HSC L;

		/// <summary>
		/// Clip definitions built from defs elements. It is rebuilt by each W call and searched by
		/// PSC.S.
		/// </summary>
		internal JSC M;

		private TSC fonts;

		/// <summary>
		/// Unit suffixes that ParseLength strips; ConvertUnit returns the number unchanged.
		/// </summary>
		private static string[] units = new string[1]
		{
			"PX"
		};

		/// <summary>
		/// Lookup table for named colours. ParseColor stops at the first entry whose name matches
		/// exactly.
		/// </summary>
		private static NamedColor[] namedColors = new NamedColor[147]
		{
			new NamedColor("aliceblue", new int[4]
			{
				240,
				248,
				255,
				255
			}),
			new NamedColor("antiquewhite", new int[4]
			{
				250,
				235,
				215,
				255
			}),
			new NamedColor("aqua", new int[4]
			{
				0,
				255,
				255,
				255
			}),
			new NamedColor("aquamarine", new int[4]
			{
				127,
				255,
				212,
				255
			}),
			new NamedColor("azure", new int[4]
			{
				240,
				255,
				255,
				255
			}),
			new NamedColor("beige", new int[4]
			{
				245,
				245,
				220,
				255
			}),
			new NamedColor("bisque", new int[4]
			{
				255,
				228,
				196,
				255
			}),
			new NamedColor("black", new int[4]
			{
				0,
				0,
				0,
				255
			}),
			new NamedColor("blanchedalmond", new int[4]
			{
				255,
				235,
				205,
				255
			}),
			new NamedColor("blue", new int[4]
			{
				0,
				0,
				255,
				255
			}),
			new NamedColor("blueviolet", new int[4]
			{
				138,
				43,
				226,
				255
			}),
			new NamedColor("brown", new int[4]
			{
				165,
				42,
				42,
				255
			}),
			new NamedColor("burlywood", new int[4]
			{
				222,
				184,
				135,
				255
			}),
			new NamedColor("cadetblue", new int[4]
			{
				95,
				158,
				160,
				255
			}),
			new NamedColor("chartreuse", new int[4]
			{
				127,
				255,
				0,
				255
			}),
			new NamedColor("chocolate", new int[4]
			{
				210,
				105,
				30,
				255
			}),
			new NamedColor("coral", new int[4]
			{
				255,
				127,
				80,
				255
			}),
			new NamedColor("cornsilk", new int[4]
			{
				255,
				182,
				193,
				255
			}),
			new NamedColor("crimson", new int[4]
			{
				255,
				160,
				122,
				255
			}),
			new NamedColor("cyan", new int[4]
			{
				32,
				178,
				170,
				255
			}),
			new NamedColor("darkblue", new int[4]
			{
				135,
				206,
				250,
				255
			}),
			new NamedColor("darkcyan", new int[4]
			{
				119,
				136,
				153,
				255
			}),
			new NamedColor("darkgoldenrod", new int[4]
			{
				119,
				136,
				153,
				255
			}),
			new NamedColor("darkgray", new int[4]
			{
				176,
				196,
				222,
				255
			}),
			new NamedColor("darkgreen", new int[4]
			{
				255,
				255,
				224,
				255
			}),
			new NamedColor("darkgrey", new int[4]
			{
				0,
				255,
				0,
				255
			}),
			new NamedColor("darkkhaki", new int[4]
			{
				50,
				205,
				50,
				255
			}),
			new NamedColor("darkmagenta", new int[4]
			{
				250,
				240,
				230,
				255
			}),
			new NamedColor("darkolivegreen", new int[4]
			{
				255,
				0,
				255,
				255
			}),
			new NamedColor("darkorange", new int[4]
			{
				128,
				0,
				0,
				255
			}),
			new NamedColor("darkorchid", new int[4]
			{
				102,
				205,
				170,
				255
			}),
			new NamedColor("darkred", new int[4]
			{
				0,
				0,
				205,
				255
			}),
			new NamedColor("darksalmon", new int[4]
			{
				186,
				85,
				211,
				255
			}),
			new NamedColor("darkseagreen", new int[4]
			{
				100,
				149,
				237,
				255
			}),
			new NamedColor("darkslateblue", new int[4]
			{
				255,
				248,
				220,
				255
			}),
			new NamedColor("darkslategray", new int[4]
			{
				220,
				20,
				60,
				255
			}),
			new NamedColor("darkslategrey", new int[4]
			{
				0,
				255,
				255,
				255
			}),
			new NamedColor("darkturquoise", new int[4]
			{
				0,
				0,
				139,
				255
			}),
			new NamedColor("darkviolet", new int[4]
			{
				0,
				139,
				139,
				255
			}),
			new NamedColor("deeppink", new int[4]
			{
				184,
				134,
				11,
				255
			}),
			new NamedColor("deepskyblue", new int[4]
			{
				169,
				169,
				169,
				255
			}),
			new NamedColor("dimgray", new int[4]
			{
				0,
				100,
				0,
				255
			}),
			new NamedColor("dimgrey", new int[4]
			{
				169,
				169,
				169,
				255
			}),
			new NamedColor("dodgerblue", new int[4]
			{
				189,
				183,
				107,
				255
			}),
			new NamedColor("firebrick", new int[4]
			{
				139,
				0,
				139,
				255
			}),
			new NamedColor("floralwhite", new int[4]
			{
				85,
				107,
				47,
				255
			}),
			new NamedColor("forestgreen", new int[4]
			{
				255,
				140,
				0,
				255
			}),
			new NamedColor("fuchsia", new int[4]
			{
				153,
				50,
				204,
				255
			}),
			new NamedColor("gainsboro", new int[4]
			{
				139,
				0,
				0,
				255
			}),
			new NamedColor("ghostwhite", new int[4]
			{
				233,
				150,
				122,
				255
			}),
			new NamedColor("gold", new int[4]
			{
				143,
				188,
				143,
				255
			}),
			new NamedColor("goldenrod", new int[4]
			{
				72,
				61,
				139,
				255
			}),
			new NamedColor("gray", new int[4]
			{
				47,
				79,
				79,
				255
			}),
			new NamedColor("green", new int[4]
			{
				47,
				79,
				79,
				255
			}),
			new NamedColor("greenyellow", new int[4]
			{
				0,
				206,
				209,
				255
			}),
			new NamedColor("grey", new int[4]
			{
				148,
				0,
				211,
				255
			}),
			new NamedColor("honeydew", new int[4]
			{
				255,
				20,
				147,
				255
			}),
			new NamedColor("hotpink", new int[4]
			{
				0,
				191,
				255,
				255
			}),
			new NamedColor("indianred", new int[4]
			{
				105,
				105,
				105,
				255
			}),
			new NamedColor("indigo", new int[4]
			{
				105,
				105,
				105,
				255
			}),
			new NamedColor("ivory", new int[4]
			{
				30,
				144,
				255,
				255
			}),
			new NamedColor("khaki", new int[4]
			{
				178,
				34,
				34,
				255
			}),
			new NamedColor("lavender", new int[4]
			{
				255,
				250,
				240,
				255
			}),
			new NamedColor("lavenderblush", new int[4]
			{
				34,
				139,
				34,
				255
			}),
			new NamedColor("lawngreen", new int[4]
			{
				255,
				0,
				255,
				255
			}),
			new NamedColor("lemonchiffon", new int[4]
			{
				220,
				220,
				220,
				255
			}),
			new NamedColor("lightblue", new int[4]
			{
				248,
				248,
				255,
				255
			}),
			new NamedColor("lightcoral", new int[4]
			{
				255,
				215,
				0,
				255
			}),
			new NamedColor("lightcyan", new int[4]
			{
				218,
				165,
				32,
				255
			}),
			new NamedColor("lightgoldenrodyellow", new int[4]
			{
				128,
				128,
				128,
				255
			}),
			new NamedColor("lightgray", new int[4]
			{
				128,
				128,
				128,
				255
			}),
			new NamedColor("lightgreen", new int[4]
			{
				0,
				128,
				0,
				255
			}),
			new NamedColor("lightgrey", new int[4]
			{
				173,
				255,
				47,
				255
			}),
			new NamedColor("lightpink", new int[4]
			{
				240,
				255,
				240,
				255
			}),
			new NamedColor("lightsalmon", new int[4]
			{
				255,
				105,
				180,
				255
			}),
			new NamedColor("lightseagreen", new int[4]
			{
				205,
				92,
				92,
				255
			}),
			new NamedColor("lightskyblue", new int[4]
			{
				75,
				0,
				130,
				255
			}),
			new NamedColor("lightslategray", new int[4]
			{
				255,
				255,
				240,
				255
			}),
			new NamedColor("lightslategrey", new int[4]
			{
				240,
				230,
				140,
				255
			}),
			new NamedColor("lightsteelblue", new int[4]
			{
				230,
				230,
				250,
				255
			}),
			new NamedColor("lightyellow", new int[4]
			{
				255,
				240,
				245,
				255
			}),
			new NamedColor("lime", new int[4]
			{
				147,
				112,
				219,
				255
			}),
			new NamedColor("limegreen", new int[4]
			{
				60,
				179,
				113,
				255
			}),
			new NamedColor("linen", new int[4]
			{
				123,
				104,
				238,
				255
			}),
			new NamedColor("magenta", new int[4]
			{
				0,
				250,
				154,
				255
			}),
			new NamedColor("maroon", new int[4]
			{
				72,
				209,
				204,
				255
			}),
			new NamedColor("mediumaquamarine", new int[4]
			{
				199,
				21,
				133,
				255
			}),
			new NamedColor("mediumblue", new int[4]
			{
				25,
				25,
				112,
				255
			}),
			new NamedColor("mediumorchid", new int[4]
			{
				245,
				255,
				250,
				255
			}),
			new NamedColor("mediumpurple", new int[4]
			{
				255,
				228,
				225,
				255
			}),
			new NamedColor("mediumseagreen", new int[4]
			{
				255,
				228,
				181,
				255
			}),
			new NamedColor("mediumslateblue", new int[4]
			{
				255,
				222,
				173,
				255
			}),
			new NamedColor("mediumspringgreen", new int[4]
			{
				0,
				0,
				128,
				255
			}),
			new NamedColor("mediumturquoise", new int[4]
			{
				253,
				245,
				230,
				255
			}),
			new NamedColor("mediumvioletred", new int[4]
			{
				128,
				128,
				0,
				255
			}),
			new NamedColor("midnightblue", new int[4]
			{
				107,
				142,
				35,
				255
			}),
			new NamedColor("mintcream", new int[4]
			{
				255,
				165,
				0,
				255
			}),
			new NamedColor("mistyrose", new int[4]
			{
				255,
				69,
				0,
				255
			}),
			new NamedColor("moccasin", new int[4]
			{
				218,
				112,
				214,
				255
			}),
			new NamedColor("navajowhite", new int[4]
			{
				238,
				232,
				170,
				255
			}),
			new NamedColor("navy", new int[4]
			{
				152,
				251,
				152,
				255
			}),
			new NamedColor("oldlace", new int[4]
			{
				175,
				238,
				238,
				255
			}),
			new NamedColor("olive", new int[4]
			{
				219,
				112,
				147,
				255
			}),
			new NamedColor("olivedrab", new int[4]
			{
				255,
				239,
				213,
				255
			}),
			new NamedColor("orange", new int[4]
			{
				255,
				218,
				185,
				255
			}),
			new NamedColor("orangered", new int[4]
			{
				205,
				133,
				63,
				255
			}),
			new NamedColor("orchid", new int[4]
			{
				255,
				192,
				203,
				255
			}),
			new NamedColor("palegoldenrod", new int[4]
			{
				221,
				160,
				221,
				255
			}),
			new NamedColor("palegreen", new int[4]
			{
				176,
				224,
				230,
				255
			}),
			new NamedColor("paleturquoise", new int[4]
			{
				128,
				0,
				128,
				255
			}),
			new NamedColor("palevioletred", new int[4]
			{
				255,
				0,
				0,
				255
			}),
			new NamedColor("papayawhip", new int[4]
			{
				188,
				143,
				143,
				255
			}),
			new NamedColor("peachpuff", new int[4]
			{
				65,
				105,
				225,
				255
			}),
			new NamedColor("peru", new int[4]
			{
				139,
				69,
				19,
				255
			}),
			new NamedColor("pink", new int[4]
			{
				250,
				128,
				114,
				255
			}),
			new NamedColor("plum", new int[4]
			{
				244,
				164,
				96,
				255
			}),
			new NamedColor("powderblue", new int[4]
			{
				46,
				139,
				87,
				255
			}),
			new NamedColor("purple", new int[4]
			{
				255,
				245,
				238,
				255
			}),
			new NamedColor("red", new int[4]
			{
				160,
				82,
				45,
				255
			}),
			new NamedColor("rosybrown", new int[4]
			{
				192,
				192,
				192,
				255
			}),
			new NamedColor("royalblue", new int[4]
			{
				135,
				206,
				235,
				255
			}),
			new NamedColor("saddlebrown", new int[4]
			{
				106,
				90,
				205,
				255
			}),
			new NamedColor("salmon", new int[4]
			{
				112,
				128,
				144,
				255
			}),
			new NamedColor("sandybrown", new int[4]
			{
				112,
				128,
				144,
				255
			}),
			new NamedColor("seagreen", new int[4]
			{
				255,
				250,
				250,
				255
			}),
			new NamedColor("seashell", new int[4]
			{
				0,
				255,
				127,
				255
			}),
			new NamedColor("sienna", new int[4]
			{
				70,
				130,
				180,
				255
			}),
			new NamedColor("silver", new int[4]
			{
				210,
				180,
				140,
				255
			}),
			new NamedColor("skyblue", new int[4]
			{
				0,
				128,
				128,
				255
			}),
			new NamedColor("slateblue", new int[4]
			{
				124,
				252,
				0,
				255
			}),
			new NamedColor("slategray", new int[4]
			{
				255,
				250,
				205,
				255
			}),
			new NamedColor("slategrey", new int[4]
			{
				173,
				216,
				230,
				255
			}),
			new NamedColor("snow", new int[4]
			{
				240,
				128,
				128,
				255
			}),
			new NamedColor("springgreen", new int[4]
			{
				224,
				255,
				255,
				255
			}),
			new NamedColor("steelblue", new int[4]
			{
				250,
				250,
				210,
				255
			}),
			new NamedColor("tan", new int[4]
			{
				211,
				211,
				211,
				255
			}),
			new NamedColor("teal", new int[4]
			{
				144,
				238,
				144,
				255
			}),
			new NamedColor("thistle", new int[4]
			{
				211,
				211,
				211,
				255
			}),
			new NamedColor("tomato", new int[4]
			{
				216,
				191,
				216,
				255
			}),
			new NamedColor("turquoise", new int[4]
			{
				255,
				99,
				71,
				255
			}),
			new NamedColor("violet", new int[4]
			{
				64,
				224,
				208,
				255
			}),
			new NamedColor("wheat", new int[4]
			{
				238,
				130,
				238,
				255
			}),
			new NamedColor("white", new int[4]
			{
				245,
				222,
				179,
				255
			}),
			new NamedColor("whitesmoke", new int[4]
			{
				255,
				255,
				255,
				255
			}),
			new NamedColor("yellow", new int[4]
			{
				245,
				245,
				245,
				255
			}),
			new NamedColor("yellowgreen", new int[4]
			{
				255,
				255,
				0,
				255
			}),
			new NamedColor("yellowgreen", new int[4]
			{
				154,
				205,
				50,
				255
			})
		};

		/// <summary>
		/// Suffixes that TSC.C appends after a comma to form font names. The presence of
		/// StyleSeparator in a name selects the fallback path.
		/// </summary>
		private static string ItalicSuffix = "Italic";

		private static string BoldSuffix = "Bold";

		private static string StyleSeparator = ",";

		/// <summary>
		/// Only stores the document and the source; nothing is converted until W is called.
		/// </summary>
		public VSC(ImageGear.Formats.PDF.ImGearPDFDocument A, OQD B)
		{
			source = B;
			document = A;
		}

		/// <summary>
		/// Runs one conversion with a fresh reference list, clip list and font cache. The finally
		/// block disposes all three even when the conversion throws.
		/// </summary>
		public void W()
		{
			L = new HSC();
			M = new JSC();
			fonts = new TSC(document);
			try
			{
				ProcessDocument(source.Content);
			}
			finally
			{
				fonts.Dispose();
				fonts = null;
				M.Dispose();
				M = null;
				L.Dispose();
			}
		}

		/// <summary>
		/// Stores the composed matrix, so the new top maps the element's space straight to the
		/// page. The first push stores the given object itself, not a copy.
		/// </summary>
		private void PushMatrix(FSC matrix)
		{
			if (matrixStack.Count > 0)
			{
				FSC top = matrixStack.Peek();
				matrixStack.Push(FSC.C(top, matrix));
			}
			else
			{
				matrixStack.Push(matrix);
			}
		}

		/// <summary>
		/// Stack&lt;T&gt; throws InvalidOperationException when empty, so every draw call needs an
		/// enclosing svg element, or OC's identity entry, to have pushed a matrix.
		/// </summary>
		private FSC PopMatrix()
		{
			return matrixStack.Pop();
		}

		private FSC CurrentMatrix()
		{
			return matrixStack.Peek();
		}

		/// <summary>
		/// Starts in the Draw pass with no clip. An element outside any svg element would find the
		/// matrix stack empty.
		/// </summary>
		private void ProcessDocument(SHD svgDocument)
		{
			XmlNodeList childNodes = svgDocument.ChildNodes;
			ProcessNodes(childNodes, null);
		}

		/// <summary>
		/// Elements, text nodes and the children of declarations are handled. Comments, whitespace
		/// and other node types are skipped.
		/// </summary>
		private void ProcessNodes(XmlNodeList nodes, ImageGear.Formats.PDF.ImGearPDEClip clip)
		{
			for (int i = 0; i < nodes.Count; i++)
			{
				XmlNode node = nodes[i];
				switch (node.NodeType)
				{
				case XmlNodeType.Element:
					ProcessElement(node as XmlElement, clip);
					break;
				case XmlNodeType.Text:
					ProcessTextNode(node, clip);
					break;
				case XmlNodeType.XmlDeclaration:
					if (node.HasChildNodes)
					{
						ProcessNodes((node as XmlDeclaration).ChildNodes, clip);
					}
					break;
				}
			}
		}

		private void ProcessElement(XmlElement element, ImageGear.Formats.PDF.ImGearPDEClip clip)
		{
			if (pass == ParsePass.Clips)
			{
				// In the Clips pass, a defs element is processed in the Draw pass so that its
				// children are actually drawn, into the clip, and the pass is then restored.
				if (element.Name == "defs")
				{
					pass = ParsePass.Draw;
					ProcessClipDefinition(element);
					pass = ParsePass.Clips;
				}
				// Only svg and g continue in this pass, so defs nested inside groups are still
				// reached and nothing is drawn twice.
				if (element.Name != "g" && element.Name != "svg")
				{
					return;
				}
			}
			else if (pass == ParsePass.References)
			{
				// In the References pass, a use element contributes its children to L, and the
				// pass is then restored.
				if (element.Name == "use")
				{
					pass = ParsePass.Draw;
					CollectReferences(element);
					pass = ParsePass.References;
				}
				if (element.Name != "svg" && element.Name != "g")
				{
					return;
				}
			}
			// Element names are matched case-sensitively. Names not listed, such as defs, use,
			// circle or ellipse, do nothing in the Draw pass.
			switch (element.Name)
			{
			case "svg":
				ProcessSvg(element);
				break;
			case "g":
				ProcessGroup(element, clip);
				break;
			case "text":
			case "textArea":
				ProcessText(element, clip);
				break;
			case "a":
				ProcessLink(element, clip);
				break;
			case "image":
				ProcessImage(element);
				break;
			// A line element goes through the rectangle code, which reads only X, Y, WIDTH and
			// HEIGHT.
			case "line":
				ProcessRectangle(element, clip);
				break;
			case "path":
				ProcessPath(element, clip);
				break;
			case "rect":
				ProcessRectangle(element, clip);
				break;
			}
		}

		/// <summary>
		/// An absolute, well-formed href becomes a URI action held in link while the element's
		/// children are processed as a group, and the link is cleared afterwards. Any other href
		/// leaves link as it was.
		/// </summary>
		private void ProcessLink(XmlElement element, ImageGear.Formats.PDF.ImGearPDEClip clip)
		{
			if (element.HasAttribute("xlink:href"))
			{
				string uri = element.Attributes["xlink:href"].Value;
				if (Uri.IsWellFormedUriString(uri, UriKind.Absolute))
				{
					ImageGear.Formats.PDF.ImGearPDFAction action = CreateUriAction(uri);
					link.B();
					link.A = action;
				}
			}
			ProcessGroup(element, clip);
			link.B();
		}

		/// <summary>
		/// Puts one annotation with the current link action over each run's box for text, or over
		/// the whole box for other elements. Does nothing when no link is active.
		/// </summary>
		private void AddLinkAnnotation(ImageGear.Formats.PDF.ImGearPDEElement element)
		{
			if (link.A != null)
			{
				if (element is ImageGear.Formats.PDF.ImGearPDEText)
				{
					ImageGear.Formats.PDF.ImGearPDEText text = (ImageGear.Formats.PDF.ImGearPDEText)element;
					for (int i = 0; i < text.RunsCount; i++)
					{
						ImageGear.Formats.PDF.ImGearPDFFixedRect rect = text.GetBBox(ImageGear.Formats.PDF.ImGearPDETextFlags.RUN, i);
						pageContent.QCB(rect, link.A);
					}
				}
				else
				{
					ImageGear.Formats.PDF.ImGearPDFFixedRect bounds = element.GetBBox();
					pageContent.QCB(bounds, link.A);
				}
			}
		}

		/// <summary>
		/// Builds an action of type URI whose dictionary has a URI string entry. The dictionary
		/// wrapper is disposed once the entry is stored; the returned action is owned by link,
		/// which disposes it.
		/// </summary>
		private ImageGear.Formats.PDF.ImGearPDFAction CreateUriAction(string uri)
		{
			ImageGear.Formats.PDF.ImGearPDFAction action = new ImageGear.Formats.PDF.ImGearPDFAction(document, new ImageGear.Formats.PDF.ImGearPDFAtom("URI"));
			ImageGear.Formats.PDF.ImGearPDFBasDict dictionary = action.GetDictionary();
			ImGearPDFBasString value = new ImGearPDFBasString(document, true, uri);
			dictionary.Put(new ImageGear.Formats.PDF.ImGearPDFAtom("URI"), value);
			dictionary.Dispose();
			return action;
		}

		/// <summary>
		/// Parses one transform function that starts the string: matrix with exactly six numbers,
		/// scale with one or two, or translate with exactly two. Anything else gives identity, and
		/// so does a list of several functions, because its token count no longer matches. Example:
		/// "matrix(1,0,0,1,5,7)" sets the translation to (5,7), and "scale(2)" sets both diagonal
		/// entries to 2.
		/// </summary>
		internal static FSC GB(string A)
		{
			FSC matrix = new FSC();
			if (A.IndexOf("matrix") == 0)
			{
				string[] values = A.Substring("matrix".Length).Split(new char[6]
				{
					' ',
					',',
					'(',
					')',
					';',
					'\0'
				}, StringSplitOptions.RemoveEmptyEntries);
				if (values.Length == 6)
				{
					matrix.A[0, 0] = double.Parse(values[0], CultureInfo.InvariantCulture);
					matrix.A[0, 1] = double.Parse(values[1], CultureInfo.InvariantCulture);
					matrix.A[1, 0] = double.Parse(values[2], CultureInfo.InvariantCulture);
					matrix.A[1, 1] = double.Parse(values[3], CultureInfo.InvariantCulture);
					matrix.A[2, 0] = double.Parse(values[4], CultureInfo.InvariantCulture);
					matrix.A[2, 1] = double.Parse(values[5], CultureInfo.InvariantCulture);
					return matrix;
				}
			}
			else if (A.IndexOf("scale") == 0)
			{
				string[] values2 = A.Substring("scale".Length).Split(new char[6]
				{
					' ',
					',',
					'(',
					')',
					';',
					'\0'
				}, StringSplitOptions.RemoveEmptyEntries);
				if (values2.Length == 2)
				{
					matrix.A[0, 0] = double.Parse(values2[0], CultureInfo.InvariantCulture);
					matrix.A[1, 1] = double.Parse(values2[1], CultureInfo.InvariantCulture);
				}
				else if (values2.Length == 1)
				{
					matrix.A[0, 0] = (matrix.A[1, 1] = double.Parse(values2[0], CultureInfo.InvariantCulture));
				}
			}
			else if (A.IndexOf("translate") == 0)
			{
				string[] values3 = A.Substring("translate".Length).Split(new char[6]
				{
					' ',
					',',
					'(',
					')',
					';',
					'\0'
				}, StringSplitOptions.RemoveEmptyEntries);
				if (values3.Length == 2)
				{
					matrix.A[2, 0] = double.Parse(values3[0], CultureInfo.InvariantCulture);
					matrix.A[2, 1] = double.Parse(values3[1], CultureInfo.InvariantCulture);
				}
			}
			return matrix;
		}

		private static double ConvertUnit(double value, string unit)
		{
			return value;
		}

		/// <summary>
		/// Strips a unit from the units table when it appears after the first character, then turns
		/// commas into dots and parses with the invariant culture. "12.5px" gives 12.5 and "1,5"
		/// gives 1.5. Other suffixes, such as "%", make double.Parse throw FormatException.
		/// </summary>
		private static double ParseLength(string value)
		{
			string upper = value.ToUpper();
			int position = -1;
			int i;
			for (i = 0; i < units.Length; i++)
			{
				position = upper.IndexOf(units[i]);
				if (position > 0)
				{
					break;
				}
			}
			if (i < units.Length)
			{
				value = upper.Substring(0, position);
			}
			double result = double.Parse(value.Replace(',', '.'), CultureInfo.InvariantCulture);
			if (i < units.Length)
			{
				result = ConvertUnit(result, units[i]);
			}
			return result;
		}

		/// <summary>
		/// Needs exactly four numbers: x, y, width and height. The right and bottom edges are
		/// inclusive: "0 0 100 50" gives Left 0, Top 0, Right 99 and Bottom 49. Any other count
		/// returns the rectangle built from (0.0, 0.0).
		/// </summary>
		private static ImGearDoubleRectangle ParseViewBox(string value)
		{
			ImGearDoubleRectangle result = new ImGearDoubleRectangle(0.0, 0.0);
			string[] parts = value.Split(new char[5]
			{
				' ',
				',',
				'(',
				')',
				';'
			}, StringSplitOptions.RemoveEmptyEntries);
			if (parts.Length == 4)
			{
				result.Left = double.Parse(parts[0], CultureInfo.InvariantCulture);
				result.Top = double.Parse(parts[1], CultureInfo.InvariantCulture);
				result.Right = double.Parse(parts[2], CultureInfo.InvariantCulture) + result.Left - 1.0;
				result.Bottom = double.Parse(parts[3], CultureInfo.InvariantCulture) + result.Top - 1.0;
				return result;
			}
			return result;
		}

		/// <summary>
		/// Scales a number and rounds it half up: 0.5 gives (int)(127.5 + 0.5) = 128. When the
		/// upper-cased text contains PERC, the number before it is multiplied by 100 instead.
		/// </summary>
		private int ParseColorComponent(string value)
		{
			string upper = value.ToUpper();
			int position = upper.IndexOf("PERC");
			if (position >= 0)
			{
				value = upper.Substring(0, position);
				return (int)(double.Parse(value, CultureInfo.InvariantCulture) * 100.0 + 0.5);
			}
			return (int)(double.Parse(value, CultureInfo.InvariantCulture) * 255.0 + 0.5);
		}

		/// <summary>
		/// True only when the text starts with "url(".
		/// </summary>
		internal static bool LB(string A)
		{
			return A.IndexOf("url(") == 0;
		}

		/// <summary>
		/// Drops the "url(" prefix and the last character, so "url(#g1)" gives "#g1".
		/// CollectReferences stores href values in the same form, with the '#'.
		/// </summary>
		internal static string MB(string A)
		{
			string text = A.Substring("url(".Length);
			return text.Remove(text.Length - 1);
		}

		/// <summary>
		/// "none" gives a colour with no components and an empty reference, which KSC.C reports as
		/// unpainted. A url() gives no components and a reference. An rgb() value yields components
		/// only when it has exactly three parts, otherwise it stays 0, 0, 0. A hex value other than
		/// the four-character form needs at least seven characters, "#FF8000" giving 255, 128, 0.
		/// Unknown names fall through to black.
		/// </summary>
		private KSC ParseColor(string value)
		{
			if (value == "none")
			{
				return new KSC(null, "");
			}
			int[] rgb = null;
			string reference = "";
			if (value.IndexOf("rgb(") == 0)
			{
				rgb = new int[3];
				value = value.Substring("rgb(".Length);
				string[] components = value.Split(new char[5]
				{
					' ',
					',',
					';',
					'\0',
					')'
				}, StringSplitOptions.RemoveEmptyEntries);
				if (components.Length == 3)
				{
					for (int i = 0; i < components.Length; i++)
					{
						rgb[i] = ParseColorComponent(components[i]);
					}
				}
			}
			else if (LB(value))
			{
				reference = MB(value);
			}
			else if (value.IndexOf("#") == 0)
			{
				rgb = new int[3];
				if (value.Length == 4)
				{
					StringBuilder digits = new StringBuilder("00");
					digits[0] = value[1];
					rgb[0] = int.Parse(digits.ToString(), NumberStyles.HexNumber) * 17;
					digits[0] = value[2];
					rgb[1] = int.Parse(digits.ToString(), NumberStyles.HexNumber) * 17;
					digits[0] = value[3];
					rgb[2] = int.Parse(digits.ToString(), NumberStyles.HexNumber) * 17;
				}
				else
				{
					StringBuilder digits2 = new StringBuilder("00");
					digits2[0] = value[1];
					digits2[1] = value[2];
					rgb[0] = int.Parse(digits2.ToString(), NumberStyles.HexNumber);
					digits2[0] = value[3];
					digits2[1] = value[4];
					rgb[1] = int.Parse(digits2.ToString(), NumberStyles.HexNumber);
					digits2[0] = value[5];
					digits2[1] = value[6];
					rgb[2] = int.Parse(digits2.ToString(), NumberStyles.HexNumber);
				}
			}
			else
			{
				rgb = new int[3];
				for (int j = 0; j < namedColors.Length; j++)
				{
					if (value == namedColors[j].Name)
					{
						rgb[0] = namedColors[j].Rgba[0];
						rgb[1] = namedColors[j].Rgba[1];
						rgb[2] = namedColors[j].Rgba[2];
						break;
					}
				}
			}
			return new KSC(rgb, reference);
		}

		/// <summary>
		/// "none" and "" give null, which leaves the dash setting alone in N. Otherwise every token
		/// is parsed as a number.
		/// </summary>
		private double[] ParseDashArray(string value)
		{
			if (value == "none" || value == "")
			{
				return null;
			}
			string[] parts = value.Split(new char[3]
			{
				' ',
				',',
				';'
			}, StringSplitOptions.RemoveEmptyEntries);
			double[] dashes = new double[parts.Length];
			for (int i = 0; i < dashes.Length; i++)
			{
				dashes[i] = double.Parse(parts[i], CultureInfo.InvariantCulture);
			}
			return dashes;
		}

		/// <summary>
		/// Attributes are applied in document order, so a later attribute overwrites an earlier
		/// one. A STYLE attribute is handled at its own position in that order. Only url() values
		/// of CLIP-PATH are kept.
		/// </summary>
		private void ApplyStyleAttributes(XmlAttributeCollection attributes, PSC state)
		{
			foreach (XmlAttribute attribute in attributes)
			{
				string name = attribute.Name.ToUpper();
				if (name == "FILL")
				{
					state.A = ParseColor(attribute.Value);
				}
				else if (name == "FILL-OPACITY")
				{
					state.B = ParseLength(attribute.Value);
				}
				else if (name == "STROKE")
				{
					state.D = ParseColor(attribute.Value);
				}
				else if (name == "STROKE-OPACITY")
				{
					state.E = ParseLength(attribute.Value);
				}
				else if (name == "STROKE-WIDTH")
				{
					state.C = ParseLength(attribute.Value);
				}
				else if (name == "STROKE-DASHARRAY")
				{
					state.F = ParseDashArray(attribute.Value);
				}
				else if (name == "OPACITY")
				{
					state.G = ParseLength(attribute.Value);
				}
				else if (name == "CLIP-PATH")
				{
					if (LB(attribute.Value))
					{
						state.I = MB(attribute.Value);
					}
				}
				else if (name == "FONT-FAMILY")
				{
					state.J.A = attribute.Value;
				}
				else if (name == "FONT-SIZE")
				{
					state.J.B = ParseLength(attribute.Value);
				}
				else if (name == "ORIENTATION")
				{
					state.J.C = attribute.Value;
				}
				else if (name == "ANGLE")
				{
					state.J.D = attribute.Value;
				}
				else if (name == "LINESPACING")
				{
					state.J.E = attribute.Value;
				}
				else if (name == "STYLE")
				{
					// Only these six keys are taken from STYLE text; any other property in it is
					// ignored.
					string styleValue = GetStyleValue(attribute.Value, "FONT-FAMILY");
					if (styleValue != "")
					{
						state.J.A = styleValue;
					}
					styleValue = GetStyleValue(attribute.Value, "FONT-SIZE");
					if (styleValue != "")
					{
						state.J.B = ParseLength(styleValue);
					}
					styleValue = GetStyleValue(attribute.Value, "ORIENTATION");
					if (styleValue != "")
					{
						state.J.C = styleValue;
					}
					styleValue = GetStyleValue(attribute.Value, "ANGLE");
					if (styleValue != "")
					{
						state.J.D = styleValue;
					}
					styleValue = GetStyleValue(attribute.Value, "LINESPACING");
					if (styleValue != "")
					{
						state.J.E = styleValue;
					}
					styleValue = GetStyleValue(attribute.Value, "FILL");
					if (styleValue != "")
					{
						state.A = ParseColor(styleValue);
					}
				}
			}
		}

		/// <summary>
		/// Opens a new PDF page sized from the width and height attributes. It pushes the page
		/// matrix and a fresh root state, and walks the children in three passes.
		/// </summary>
		private void ProcessSvg(XmlElement element)
		{
			ImGearDoubleRectangle viewBox = new ImGearDoubleRectangle(0.0, 0.0);
			foreach (XmlAttribute attribute in element.Attributes)
			{
				string name = attribute.Name.ToUpper();
				if (name == "WIDTH")
				{
					viewWidth = ParseLength(attribute.Value);
				}
				else if (name == "HEIGHT")
				{
					viewHeight = ParseLength(attribute.Value);
				}
				else if (name == "VIEWBOX")
				{
					viewBox = ParseViewBox(attribute.Value);
				}
			}
			// The view size is converted with the factor ImGearPDF.R / 96, and the same factor is
			// folded into the page matrix below.
			pageWidth = viewWidth * (double)ImageGear.Formats.PDF.ImGearPDF.R / 96.0;
			pageHeight = viewHeight * (double)ImageGear.Formats.PDF.ImGearPDF.R / 96.0;
			ImageGear.Formats.PDF.ImGearPDFFixedRect rect = new ImageGear.Formats.PDF.ImGearPDFFixedRect();
			rect.Left = 0;
			rect.Top = 0;
			rect.Right = ImageGear.Formats.PDF.ImGearPDF.DoubleToFixed(pageWidth);
			rect.Bottom = ImageGear.Formats.PDF.ImGearPDF.DoubleToFixed(pageHeight);
			FSC matrix = new FSC();
			// Fits the viewBox uniformly and centres it. A view of 200×100 with viewBox.Width and
			// Height of 100 gives scaleX 2 and scaleY 1, so scale is 1, offsetX is (200 − 100)/2 =
			// 50 and offsetY is 0.
			if (!viewBox.IsEmpty())
			{
				double scaleX = viewWidth / viewBox.Width;
				double scaleY = viewHeight / viewBox.Height;
				double scale = Math.Min(scaleX, scaleY);
				double offsetY = (viewHeight - viewBox.Height * scale) / 2.0;
				double offsetX = (viewWidth - viewBox.Width * scale) / 2.0;
				matrix.A[0, 0] = scale;
				matrix.A[1, 1] = scale;
				matrix.A[2, 0] = offsetX;
				matrix.A[2, 1] = offsetY;
			}
			// Each step goes in front of the previous one, so a point is first flipped (y → −y),
			// then shifted by viewHeight, then scaled by R/96, then fitted. Without a viewBox, y =
			// 0 lands at pageHeight and y = viewHeight at 0, turning downward y into PDF's upward
			// y.
			matrix = FSC.D(matrix, (double)ImageGear.Formats.PDF.ImGearPDF.R / 96.0, (double)ImageGear.Formats.PDF.ImGearPDF.R / 96.0);
			matrix = FSC.E(matrix, 0.0, viewHeight);
			matrix = FSC.D(matrix, 1.0, -1.0);
			PushMatrix(matrix);
			// The previous page's content gets KGB and OY only when both pageContent and content
			// are already set, that is, when an earlier svg element opened a page.
			SPC newPageContent = document.CreateNewPage(document.PDFDoc.DV - 1, rect).TC;
			if (pageContent != null && content != null)
			{
				pageContent.KGB();
				pageContent.OY();
			}
			pageContent = newPageContent;
			stateStack.Push(new PSC(this));
			try
			{
				content = pageContent.GGB();
				if (element.HasChildNodes)
				{
					// References are collected first and clips built second, so that drawing in
					// the last walk can resolve url() fills and clip-path ids. Each walk re-reads
					// the same children, and ProcessElement filters them by pass.
					pass = ParsePass.References;
					ProcessNodes(element.ChildNodes, null);
					pass = ParsePass.Clips;
					ProcessNodes(element.ChildNodes, null);
					pass = ParsePass.Draw;
					ProcessNodes(element.ChildNodes, null);
				}
			}
			finally
			{
				// Restores both stacks and closes this page's content even when drawing throws;
				// pass is left at Draw.
				PopMatrix();
				pageContent.IGB();
				pageContent.KGB();
				stateStack.Pop();
			}
		}

		/// <summary>
		/// Copies the inherited state, applies the group's attributes and composes its transform.
		/// State and matrix are pushed only when there are children, so an empty group has no
		/// effect.
		/// </summary>
		private void ProcessGroup(XmlElement element, ImageGear.Formats.PDF.ImGearPDEClip clip)
		{
			XmlAttributeCollection attributes = element.Attributes;
			FSC matrix = new FSC();
			PSC state = new PSC(stateStack.Peek());
			ApplyStyleAttributes(attributes, state);
			foreach (XmlAttribute attribute in attributes)
			{
				if (attribute.Name.ToUpper() == "TRANSFORM")
				{
					// FSC.C applies the parsed transform before matrix, so several TRANSFORM
					// attributes would nest in order.
					matrix = FSC.C(matrix, GB(attribute.Value));
				}
			}
			if (element.HasChildNodes)
			{
				PushMatrix(matrix);
				stateStack.Push(state);
				try
				{
					ProcessNodes(element.ChildNodes, clip);
				}
				finally
				{
					stateStack.Pop();
					PopMatrix();
				}
			}
		}

		/// <summary>
		/// Positions the following text nodes and, for the outermost text element only, creates and
		/// finally emits the shared PDE text object.
		/// </summary>
		private void ProcessText(XmlElement element, ImageGear.Formats.PDF.ImGearPDEClip clip)
		{
			XmlAttributeCollection attributes = element.Attributes;
			FSC matrix = new FSC();
			PSC state = new PSC(stateStack.Peek());
			// A text element with no inherited fill paints black.
			if (state.A == null)
			{
				state.A = new KSC(new int[3], "");
			}
			ApplyStyleAttributes(attributes, state);
			// Only the outermost text element creates the object. Nested text or textArea elements
			// raise D and append their runs to it, and it is added to content once D returns to 0.
			if (textRun.D == 0)
			{
				textRun.C = new ImageGear.Formats.PDF.ImGearPDEText();
			}
			textRun.D++;
			try
			{
				foreach (XmlAttribute attribute in attributes)
				{
					switch (attribute.Name.ToUpper())
					{
					case "TRANSFORM":
						matrix = FSC.C(matrix, GB(attribute.Value));
						break;
					// X and Y set the position, while DX and DY add to it. Because attributes are
					// read in order, an X after a DX overwrites the shift.
					case "X":
						textRun.A = ParseLength(attribute.Value);
						break;
					case "Y":
						textRun.B = ParseLength(attribute.Value);
						break;
					case "DX":
						textRun.A += ParseLength(attribute.Value);
						break;
					case "DY":
						textRun.B += ParseLength(attribute.Value);
						break;
					case "LOCKED":
						textRun.E = attribute.Value;
						break;
					case "KIND":
						textRun.F = attribute.Value;
						break;
					}
				}
				// The matrix and state are pushed only for the children; the position stays in
				// textRun and advances as text nodes are added.
				if (element.HasChildNodes)
				{
					PushMatrix(matrix);
					stateStack.Push(state);
					try
					{
						ProcessNodes(element.ChildNodes, clip);
					}
					finally
					{
						stateStack.Pop();
						PopMatrix();
					}
				}
			}
			finally
			{
				// Runs even when processing throws, so the depth count always returns to its
				// previous value.
				textRun.D--;
				if (textRun.D == 0 && textRun.C != null)
				{
					// The clip comes from the outermost element's state and is attached just
					// before the text is added to content. AddLinkAnnotation then covers the runs,
					// and G disposes and resets the accumulator.
					ImageGear.Formats.PDF.ImGearPDEClip textClip = state.S();
					if (textClip != null)
					{
						textRun.C.SetClip(textClip);
					}
					content.AddElement(2147483646, textRun.C);
					AddLinkAnnotation(textRun.C);
					textRun.G();
				}
			}
		}

		/// <summary>
		/// Adds one run for a text node. Text outside a text element is ignored because no text
		/// object exists then.
		/// </summary>
		private void ProcessTextNode(XmlNode node, ImageGear.Formats.PDF.ImGearPDEClip clip)
		{
			if (textRun.C != null)
			{
				PSC state = new PSC(stateStack.Peek());
				if (state.A == null)
				{
					state.A = new KSC(new int[3], "");
				}
				// Uses the first family of a list separated by ';' or ','. Single quotes are
				// removed, so "'Times New Roman', serif" gives Times New Roman. Double quotes
				// stay. An empty family value leaves no entry, and families[0] then throws.
				string[] families = state.J.A.Split(new char[2]
				{
					';',
					','
				}, StringSplitOptions.RemoveEmptyEntries);
				string family = families[0];
				int quote;
				while ((quote = family.IndexOf('\'')) >= 0)
				{
					family = family.Remove(quote, 1);
				}
				RSC font = fonts.C(family, state.J);
				// When no system font was found, the node adds nothing and the position does not
				// advance.
				if (font != null && font.A != null)
				{
					ImageGear.Formats.PDF.ImGearPDETextFlags runFlags = ImageGear.Formats.PDF.ImGearPDETextFlags.RUN;
					int runsCount = textRun.C.RunsCount;
					FSC matrix = CurrentMatrix();
					// A glyph point is flipped in y, moved to the current text position and then
					// mapped by the current matrix. The page matrix also flips y, so the two flips
					// cancel.
					matrix = FSC.E(matrix, textRun.A, textRun.B);
					matrix = FSC.D(matrix, 1.0, -1.0);
					// For synthetic bold or the resizeLine kind, the stroke width is the font size
					// / 35, measured through matrix without translation. At size 35 and scale 1 it
					// is 1.
					if (font.D || textRun.F == "resizeLine")
					{
						double lineWidth = state.J.B / 35.0;
						ImGearDoublePoint width = new ImGearDoublePoint(lineWidth, 0.0);
						width = matrix.I(width);
						state.C = Math.Sqrt(width.X * width.X + width.Y * width.Y);
					}
					// Synthetic slant: A[1,0] = tan(π/12), about 0.268, so each glyph point moves
					// by 0.268·y before matrix applies.
					if (font.C)
					{
						FSC skew = new FSC();
						skew.A[1, 0] = Math.Tan(0.2617993877991494);
						matrix = FSC.C(matrix, skew);
					}
					ImageGear.Formats.PDF.ImGearPDETextState textState = new ImageGear.Formats.PDF.ImGearPDETextState();
					// N is called with both bits, which also rescales state.C through the current
					// matrix. The graphic state is disposed after this node's run and underline
					// are added.
					using (ImageGear.Formats.PDF.ImGearPDEGraphicState graphicState = state.N(textRun.C, OSC.C))
					{
						// Synthetic bold strokes the glyph outlines with the fill colour: the
						// stroke spec is replaced by the fill spec, and RenderMode 2 is used with
						// width state.C.
						if (font.D)
						{
							graphicState.StrokeColorSpec.Dispose();
							graphicState.StrokeColorSpec = graphicState.FillColorSpec;
							graphicState.LineWidth = ImageGear.Formats.PDF.ImGearPDF.DoubleToFixed(state.C);
							textState.RenderMode = 2;
						}
						FSC textMatrix = new FSC();
						// The font size becomes the scale of the text matrix in both axes.
						textMatrix.A[1, 1] = (textMatrix.A[0, 0] = state.J.B);
						double advance = 0.0;
						// The run is measured alone in a throwaway text object with only the size
						// matrix. The box width becomes the advance in units before the current
						// matrix and moves x for the next node. An empty node value advances by 0.
						if (node.Value != string.Empty)
						{
							using (ImageGear.Formats.PDF.ImGearPDEText measureText = new ImageGear.Formats.PDF.ImGearPDEText())
							{
								measureText.Add(runFlags, 0, node.Value, font.A, graphicState, textState, textMatrix.G());
								ImageGear.Formats.PDF.ImGearPDFFixedRect bBox = measureText.GetBBox(ImageGear.Formats.PDF.ImGearPDETextFlags.RUN, 0);
								advance = ImageGear.Formats.PDF.ImGearPDF.FixedToDouble(bBox.Right - bBox.Left);
							}
						}
						textMatrix = FSC.C(matrix, textMatrix);
						textRun.C.Add(runFlags, runsCount, node.Value, font.A, graphicState, textState, textMatrix.G());
						// Opacity is set only when Add really created a new run. Synthetic bold
						// gets both bits, so its stroke opacity is applied too.
						if (runsCount < textRun.C.RunsCount)
						{
							state.R(textRun.C, (uint)runsCount, document.PDFDoc, font.D ? OSC.C : OSC.A);
						}
						// Draws a bar under the run as a rectangle path: x 0, y size·0.185, width
						// advance, height size·0.065. Size 20 gives y 3.7 and height 1.3, in the
						// same flipped space as the glyphs.
						if (textRun.F == "resizeLine")
						{
							int[] underline = new int[5]
							{
								5,
								ImageGear.Formats.PDF.ImGearPDF.DoubleToFixed(0.0),
								ImageGear.Formats.PDF.ImGearPDF.DoubleToFixed(state.J.B * 0.185),
								ImageGear.Formats.PDF.ImGearPDF.DoubleToFixed(advance),
								ImageGear.Formats.PDF.ImGearPDF.DoubleToFixed(state.J.B * 0.065)
							};
							AddPath(underline, matrix, state, graphicState, null, OSC.C);
						}
						textRun.A += advance;
					}
				}
			}
		}

		/// <summary>
		/// Converts the element's fixed-point box to doubles with width and height counted
		/// inclusively (right − left + 1). A null box gives the default rectangle.
		/// </summary>
		private ImageGear.Core.ImGearDoubleRectangle GetBounds(ImageGear.Formats.PDF.ImGearPDEElement element)
		{
			ImageGear.Formats.PDF.ImGearPDFFixedRect bBox = element.GetBBox();
			if (bBox != null)
			{
				double left = ImageGear.Formats.PDF.ImGearPDF.FixedToDouble(bBox.Left);
				double top = ImageGear.Formats.PDF.ImGearPDF.FixedToDouble(bBox.Top);
				double right = ImageGear.Formats.PDF.ImGearPDF.FixedToDouble(bBox.Right);
				double bottom = ImageGear.Formats.PDF.ImGearPDF.FixedToDouble(bBox.Bottom);
				return new ImGearDoubleRectangle(left, top, right - left + 1.0, bottom - top + 1.0);
			}
			return default(ImGearDoubleRectangle);
		}

		/// <summary>
		/// The path keeps the data in element space, and its matrix carries the transform to the
		/// page.
		/// </summary>
		private ImageGear.Formats.PDF.ImGearPDEPath CreatePath(int[] pathData, FSC matrix)
		{
			ImageGear.Formats.PDF.ImGearPDEPath path = new ImageGear.Formats.PDF.ImGearPDEPath();
			path.SetData(pathData);
			path.SetMatrix(matrix.G());
			return path;
		}

		/// <summary>
		/// The first value of each path group is an operator code, followed by fixed-point
		/// coordinates. Code 5 is followed by x, y, width and height, code 6 is emitted for z/Z,
		/// and AddEllipse emits 0 with one point and 2 with three points.
		/// </summary>
		private void AddPath(int[] pathData, FSC matrix, PSC state, ImageGear.Formats.PDF.ImGearPDEGraphicState graphicState, ImageGear.Formats.PDF.ImGearPDEClip clip, OSC paint)
		{
			using (ImageGear.Formats.PDF.ImGearPDEPath path = CreatePath(pathData, matrix))
			{
				// Inside a clip definition, the path only becomes part of the clip, with no
				// graphic state, paint operator, opacity or clip of its own.
				if (clip != null)
				{
					clip.AddElement(2147483646, path);
					return;
				}
				if (graphicState != null)
				{
					path.SetGState(graphicState);
				}
				else
				{
					// The built state is disposed once set on the path.
					using (ImageGear.Formats.PDF.ImGearPDEGraphicState gstate = state.N(path, paint))
					{
						path.SetGState(gstate);
					}
				}
				// Opacity, paint operator and clip come from state, so the same data can be drawn
				// filled, stroked or both depending on paint.
				state.Q(path, document.PDFDoc, paint);
				path.PaintOp = state.P(paint);
				ImageGear.Formats.PDF.ImGearPDEElement element = path;
				ImageGear.Formats.PDF.ImGearPDEClip elementClip = state.S();
				if (elementClip != null)
				{
					element.SetClip(elementClip);
				}
				content.AddElement(2147483646, element);
			}
		}

		/// <summary>
		/// When both colours are set and the stroke opacity is below 1, the shape is emitted as a
		/// fill-only path and a stroke-only path, so Q sets each opacity on its own element.
		/// Otherwise one path carries both.
		/// </summary>
		private void DrawPath(int[] pathData, FSC matrix, PSC state, ImageGear.Formats.PDF.ImGearPDEClip clip)
		{
			if (state.A != null && state.D != null && state.E < 1.0)
			{
				AddPath(pathData, matrix, state, null, clip, OSC.A);
				AddPath(pathData, matrix, state, null, clip, OSC.B);
			}
			else
			{
				AddPath(pathData, matrix, state, null, clip, OSC.C);
			}
		}

		/// <summary>
		/// Runs O to find out whether the fill needs a luminosity soft mask. When it does, a clip
		/// copy of the element becomes the mask, and the element is wrapped in a transparency-group
		/// form that carries it. Otherwise the element is returned unchanged.
		/// </summary>
		private ImageGear.Formats.PDF.ImGearPDEElement ApplySoftMask(ImageGear.Formats.PDF.ImGearPDEElement element, PSC state)
		{
			state.O(element);
			if (state.H)
			{
				ImageGear.Formats.PDF.ImGearPDEElement maskElement = element.Clone(ImageGear.Formats.PDF.ImGearPDEElementCopyFlags.FOR_CLIP);
				List<ImageGear.Formats.PDF.ImGearPDEElement> maskElements = new List<ImageGear.Formats.PDF.ImGearPDEElement>();
				maskElements.Add(maskElement);
				ImageGear.Formats.PDF.ImGearPDESoftMask softMask = CreateSoftMask(ImageGear.Formats.PDF.ImGearPDESoftMaskCreateFlags.LUMINOSITY, maskElements);
				ImageGear.Formats.PDF.ImGearPDEForm form = CreateTransparencyForm(element);
				form.SG(document.PDFDoc, softMask);
				return form;
			}
			return element;
		}

		/// <summary>
		/// Wraps one element in a form and marks the form as a transparency group.
		/// </summary>
		private ImageGear.Formats.PDF.ImGearPDEForm CreateTransparencyForm(ImageGear.Formats.PDF.ImGearPDEElement element)
		{
			List<ImageGear.Formats.PDF.ImGearPDEElement> elements = new List<ImageGear.Formats.PDF.ImGearPDEElement>();
			elements.Add(element);
			ImageGear.Formats.PDF.ImGearPDEForm form = CreateForm(elements);
			SetTransparencyGroup(form);
			return form;
		}

		/// <summary>
		/// Draws a rect or line element as one rectangle operator built from X, Y, WIDTH and
		/// HEIGHT. Missing values stay 0, so a line element draws a zero-sized rectangle unless it
		/// has those attributes.
		/// </summary>
		private void ProcessRectangle(XmlElement element, ImageGear.Formats.PDF.ImGearPDEClip clip)
		{
			XmlAttributeCollection attributes = element.Attributes;
			FSC matrix = CurrentMatrix();
			PSC state = new PSC(stateStack.Peek());
			ApplyStyleAttributes(attributes, state);
			double x = 0.0;
			double y = 0.0;
			double width = 0.0;
			double height = 0.0;
			foreach (XmlAttribute attribute in attributes)
			{
				string name = attribute.Name.ToUpper();
				if (name == "TRANSFORM")
				{
					// The element's own transform is applied before the inherited matrix.
					matrix = FSC.C(matrix, GB(attribute.Value));
				}
				else if (name == "X")
				{
					x = ParseLength(attribute.Value);
				}
				else if (name == "Y")
				{
					y = ParseLength(attribute.Value);
				}
				else if (name == "WIDTH")
				{
					width = ParseLength(attribute.Value);
				}
				else if (name == "HEIGHT")
				{
					height = ParseLength(attribute.Value);
				}
			}
			int[] pathData = new int[5]
			{
				5,
				ImageGear.Formats.PDF.ImGearPDF.DoubleToFixed(x),
				ImageGear.Formats.PDF.ImGearPDF.DoubleToFixed(y),
				ImageGear.Formats.PDF.ImGearPDF.DoubleToFixed(width),
				ImageGear.Formats.PDF.ImGearPDF.DoubleToFixed(height)
			};
			DrawPath(pathData, matrix, state, clip);
		}

		/// <summary>
		/// Appends a closed ellipse made of four cubic curves. It starts at (centerX + radiusX,
		/// centerY) and passes through the top, left and bottom extremes back to the start.
		/// </summary>
		private static void AddEllipse(List<int> pathData, double centerX, double centerY, double radiusX, double radiusY)
		{
			// Control-point factor for approximating a quarter circle with a cubic Bézier.
			double kappa = 0.5522848;
			double controlX = radiusX * kappa;
			double controlY = radiusY * kappa;
			pathData.Add(0);
			pathData.Add(ImageGear.Formats.PDF.ImGearPDF.DoubleToFixed(centerX + radiusX));
			pathData.Add(ImageGear.Formats.PDF.ImGearPDF.DoubleToFixed(centerY));
			pathData.Add(2);
			pathData.Add(ImageGear.Formats.PDF.ImGearPDF.DoubleToFixed(centerX + radiusX));
			pathData.Add(ImageGear.Formats.PDF.ImGearPDF.DoubleToFixed(centerY + controlY));
			pathData.Add(ImageGear.Formats.PDF.ImGearPDF.DoubleToFixed(centerX + controlX));
			pathData.Add(ImageGear.Formats.PDF.ImGearPDF.DoubleToFixed(centerY + radiusY));
			pathData.Add(ImageGear.Formats.PDF.ImGearPDF.DoubleToFixed(centerX));
			pathData.Add(ImageGear.Formats.PDF.ImGearPDF.DoubleToFixed(centerY + radiusY));
			pathData.Add(2);
			pathData.Add(ImageGear.Formats.PDF.ImGearPDF.DoubleToFixed(centerX - controlX));
			pathData.Add(ImageGear.Formats.PDF.ImGearPDF.DoubleToFixed(centerY + radiusY));
			pathData.Add(ImageGear.Formats.PDF.ImGearPDF.DoubleToFixed(centerX - radiusX));
			pathData.Add(ImageGear.Formats.PDF.ImGearPDF.DoubleToFixed(centerY + controlY));
			pathData.Add(ImageGear.Formats.PDF.ImGearPDF.DoubleToFixed(centerX - radiusX));
			pathData.Add(ImageGear.Formats.PDF.ImGearPDF.DoubleToFixed(centerY));
			pathData.Add(2);
			pathData.Add(ImageGear.Formats.PDF.ImGearPDF.DoubleToFixed(centerX - radiusX));
			pathData.Add(ImageGear.Formats.PDF.ImGearPDF.DoubleToFixed(centerY - controlY));
			pathData.Add(ImageGear.Formats.PDF.ImGearPDF.DoubleToFixed(centerX - controlX));
			pathData.Add(ImageGear.Formats.PDF.ImGearPDF.DoubleToFixed(centerY - radiusY));
			pathData.Add(ImageGear.Formats.PDF.ImGearPDF.DoubleToFixed(centerX));
			pathData.Add(ImageGear.Formats.PDF.ImGearPDF.DoubleToFixed(centerY - radiusY));
			pathData.Add(2);
			pathData.Add(ImageGear.Formats.PDF.ImGearPDF.DoubleToFixed(centerX + controlX));
			pathData.Add(ImageGear.Formats.PDF.ImGearPDF.DoubleToFixed(centerY - radiusY));
			pathData.Add(ImageGear.Formats.PDF.ImGearPDF.DoubleToFixed(centerX + radiusX));
			pathData.Add(ImageGear.Formats.PDF.ImGearPDF.DoubleToFixed(centerY - controlY));
			pathData.Add(ImageGear.Formats.PDF.ImGearPDF.DoubleToFixed(centerX + radiusX));
			pathData.Add(ImageGear.Formats.PDF.ImGearPDF.DoubleToFixed(centerY));
			pathData.Add(6);
		}

		/// <summary>
		/// Builds the ellipse from X and Y as the centre and WIDTH and HEIGHT as the radii, and
		/// draws it like any other path.
		/// </summary>
		private void ProcessEllipse(XmlElement element, ImageGear.Formats.PDF.ImGearPDEClip clip)
		{
			XmlAttributeCollection attributes = element.Attributes;
			FSC matrix = CurrentMatrix();
			PSC state = new PSC(stateStack.Peek());
			ApplyStyleAttributes(attributes, state);
			double centerX = 0.0;
			double centerY = 0.0;
			double radiusX = 0.0;
			double radiusY = 0.0;
			foreach (XmlAttribute attribute in attributes)
			{
				string name = attribute.Name.ToUpper();
				if (name == "TRANSFORM")
				{
					matrix = FSC.C(matrix, GB(attribute.Value));
				}
				else if (name == "X")
				{
					centerX = ParseLength(attribute.Value);
				}
				else if (name == "Y")
				{
					centerY = ParseLength(attribute.Value);
				}
				else if (name == "WIDTH")
				{
					radiusX = ParseLength(attribute.Value);
				}
				else if (name == "HEIGHT")
				{
					radiusY = ParseLength(attribute.Value);
				}
			}
			List<int> pathData = new List<int>();
			AddEllipse(pathData, centerX, centerY, radiusX, radiusY);
			DrawPath(pathData.ToArray(), matrix, state, clip);
		}

		/// <summary>
		/// Embeds an image given as a data URI, placed in the box (x, y, width, height).
		/// </summary>
		private void ProcessImage(XmlElement element)
		{
			XmlAttributeCollection attributes = element.Attributes;
			FSC matrix = CurrentMatrix();
			double x = 0.0;
			double y = 0.0;
			double width = 0.0;
			double height = 0.0;
			byte[] imageData = null;
			foreach (XmlAttribute attribute in attributes)
			{
				string name = attribute.Name.ToUpper();
				if (name == "TRANSFORM")
				{
					matrix = FSC.C(matrix, GB(attribute.Value));
				}
				else if (name == "X")
				{
					x = ParseLength(attribute.Value);
				}
				else if (name == "Y")
				{
					y = ParseLength(attribute.Value);
				}
				else if (name == "WIDTH")
				{
					width = ParseLength(attribute.Value);
				}
				else if (name == "HEIGHT")
				{
					height = ParseLength(attribute.Value);
				}
				else if (name == "XLINK:HREF")
				{
					// Splits on ':', ';' and ','. A value such as "data:image/png;base64,AAAA"
					// gives four parts, and the fourth is decoded as Base64. Any other shape
					// leaves imageData null and nothing is drawn.
					string[] parts = attribute.Value.Split(new char[3]
					{
						':',
						';',
						','
					}, StringSplitOptions.RemoveEmptyEntries);
					if (parts.Length == 4)
					{
						imageData = Convert.FromBase64String(parts[3]);
					}
				}
			}
			if (imageData == null)
			{
				return;
			}
			ImageGear.Core.ImGearPage page;
			using (MemoryStream stream = new MemoryStream(imageData))
			{
				page = ImageGear.Formats.ImGearFileFormats.D(stream, 0);
			}
			ImageGear.Formats.ImGearCompressions compression;
			// 1-bit images use CCITT_FAX4. Images without alpha that are 8- or 16-bit gray, 24-bit
			// RGB, 32-bit CMYK or 24-bit YCbCr use DCT_BASELINE. All others, including any image
			// with alpha, use FLATE.
			if (page.DIB.BitDepth == 1)
			{
				compression = ImageGear.Formats.ImGearCompressions.CCITT_FAX4;
			}
			else if (!page.DIB.ColorSpace.ContainsAlpha)
			{
				bool isGray = page.DIB.ColorSpace.Value == ImageGear.Core.ImGearColorSpaceIDs.MONOCHROME && page.DIB.ChannelCount == 1 && (page.DIB.BitDepth == 8 || page.DIB.BitDepth == 16);
				bool isRgb = page.DIB.ColorSpace.Value == ImageGear.Core.ImGearColorSpaceIDs.RGB && page.DIB.ChannelCount == 3 && page.DIB.BitDepth == 24;
				bool isCmyk = page.DIB.ColorSpace.Value == ImageGear.Core.ImGearColorSpaceIDs.CMYK && page.DIB.ChannelCount == 4 && page.DIB.BitDepth == 32;
				bool isYCbCr = page.DIB.ColorSpace.Value == ImageGear.Core.ImGearColorSpaceIDs.YCBCR && page.DIB.ChannelCount == 3 && page.DIB.BitDepth == 24;
				compression = ((isGray || isRgb || isCmyk || isYCbCr) ? ImageGear.Formats.ImGearCompressions.DCT_BASELINE : ImageGear.Formats.ImGearCompressions.FLATE);
			}
			else
			{
				compression = ImageGear.Formats.ImGearCompressions.FLATE;
			}
			using (XY pdfImage = document.PDFDoc.IW(page, true, ImageGear.Core.ImGearColorSpaceIDs.UNKNOWN, compression))
			{
				// A width or height of 0 falls back to the pixel size.
				double imageWidth = (width != 0.0) ? width : page.DIB.Width;
				double imageHeight = (height != 0.0) ? height : page.DIB.Height;
				// The four steps are applied in reverse order: the unit image is scaled to
				// imageWidth × imageHeight, shifted down by half its height, flipped, then moved
				// to (x, y + h/2). Unit point (0,0) ends at (x, y + h) and (0,1) at (x, y), so the
				// image fills the box with its rows reversed in y.
				matrix = FSC.E(matrix, x, y + imageHeight / 2.0);
				matrix = FSC.D(matrix, 1.0, -1.0);
				matrix = FSC.E(matrix, 0.0, (0.0 - imageHeight) / 2.0);
				matrix = FSC.D(matrix, imageWidth, imageHeight);
				using (ImageGear.Formats.PDF.ImGearPDEImage pdeImage = document.PDFDoc.LW(page.DIB, pdfImage, matrix.G(), compression))
				{
					// The alpha channel is copied into a separate monochrome image with the same
					// matrix and compression and attached as the soft mask.
					if (page.DIB.ColorSpace.ContainsAlpha)
					{
						int alphaIndex = page.DIB.ColorSpace.AlphaIndex;
						ImGearRasterPage alphaPage = ImGearRasterProcessing.CreateChannelCopy((ImGearRasterPage)page, alphaIndex);
						using (XY mask = document.PDFDoc.IW(alphaPage, true, ImageGear.Core.ImGearColorSpaceIDs.MONOCHROME, compression))
						{
							using (ImageGear.Formats.PDF.ImGearPDEImage softMask = document.PDFDoc.LW(((ImageGear.Core.ImGearPage)alphaPage).DIB, mask, matrix.G(), compression))
							{
								pdeImage.SetSoftMask(softMask);
							}
						}
					}
					content.AddElement(2147483646, pdeImage);
				}
			}
		}

		/// <summary>
		/// Emits one operator for every pointCount points, and each point consumes two numbers. A
		/// value count that is not a multiple of 2·pointCount throws IndexOutOfRangeException. In
		/// relative mode each point adds to the one before it: "l 10 0 0 5" from (1,1) gives
		/// (11,1), then (11,6).
		/// </summary>
		private void AddPathPoints(List<int> pathData, ImageGear.Formats.PDF.ImGearPDEPathElementType elementType, double[] values, int pointCount, bool relative, ref ImGearDoublePoint current)
		{
			int i = 0;
			while (i < values.Length)
			{
				pathData.Add((int)elementType);
				for (int j = 0; j < pointCount; j++)
				{
					if (relative)
					{
						current.X += values[i++];
						current.Y += values[i++];
					}
					else
					{
						current.X = values[i++];
						current.Y = values[i++];
					}
					pathData.Add(ImageGear.Formats.PDF.ImGearPDF.DoubleToFixed(current.X));
					pathData.Add(ImageGear.Formats.PDF.ImGearPDF.DoubleToFixed(current.Y));
				}
			}
		}

		/// <summary>
		/// Converts an endpoint arc to centre form: both endpoints, the radii, the axis rotation in
		/// radians, and the large-arc and sweep flags. Example: from (0,0) to (2,0) with radii 1,
		/// rotation 0, no large arc and sweep set, there is one centre (1,0), the start angle is π
		/// and the end angle is unwrapped to 2π, giving a half circle.
		/// </summary>
		private ArcInfo ComputeArc(double startX, double startY, double endX, double endY, double radiusX, double radiusY, double angle, bool largeArc, bool sweep)
		{
			// The end point is made relative to the start, rotated by −angle and divided by the
			// radii, so both candidate centres lie at distance 1 from the origin and from the end
			// point.
			endX -= startX;
			endY -= startY;
			ArcInfo result = default(ArcInfo);
			double cos = Math.Cos(angle);
			double sin = Math.Sin(angle);
			double temp = endX;
			endX = temp * cos + endY * sin;
			endY = (0.0 - temp) * sin + endY * cos;
			result.RadiusX = radiusX;
			result.RadiusY = radiusY;
			endX /= result.RadiusX;
			endY /= result.RadiusY;
			// When the endpoints are more than a diameter apart, the radii grow just enough: radii
			// 1 and end (4,0) give a scale of 2, radii 2 and a normalised end (2,0).
			double scale = Math.Sqrt(endX * endX + endY * endY) / 2.0;
			if (scale > 1.0)
			{
				result.RadiusX *= scale;
				result.RadiusY *= scale;
				endX /= scale;
				endY /= scale;
			}
			double centerX1;
			double centerX2;
			double centerY1;
			double centerY2;
			// Near-axis cases are solved directly and avoid dividing by a tiny endX.
			if (endX * endX < 1E-12)
			{
				centerY1 = (centerY2 = endY / 2.0);
				centerX1 = Math.Sqrt(1.0 - endY * endY / 4.0);
				centerX2 = 0.0 - centerX1;
			}
			else if (endY * endY < 1E-12)
			{
				centerX1 = (centerX2 = endX / 2.0);
				centerY1 = Math.Sqrt(1.0 - endX * endX / 4.0);
				centerY2 = 0.0 - centerY1;
			}
			else
			{
				// The centres satisfy c·e = |e|²/2, so x = offset + slope·y. Substituting into x²
				// + y² = 1 gives the quadratic a·y² + b·y + c = 0.
				double slope = (0.0 - endY) / endX;
				double offset = (endX * endX + endY * endY) / (2.0 * endX);
				double a = slope * slope + 1.0;
				double b = 2.0 * slope * offset;
				double c = offset * offset - 1.0;
				double discriminant = b * b - 4.0 * a * c;
				// A slightly negative discriminant from rounding is treated as 0, which gives one
				// double centre.
				if (discriminant < 0.0)
				{
					discriminant = 0.0;
				}
				else
				{
					discriminant = Math.Sqrt(discriminant);
				}
				centerY1 = (0.0 - b + discriminant) / (2.0 * a);
				centerY2 = (0.0 - b - discriminant) / (2.0 * a);
				centerX1 = offset + slope * centerY1;
				centerX2 = offset + slope * centerY2;
			}
			// The centres and the end point are scaled by the radii, rotated by angle and moved
			// back by the start point, into the caller's coordinates.
			centerX1 *= result.RadiusX;
			centerX2 *= result.RadiusX;
			centerY1 *= result.RadiusY;
			centerY2 *= result.RadiusY;
			endX *= result.RadiusX;
			endY *= result.RadiusY;
			temp = centerX1;
			centerX1 = temp * cos - centerY1 * sin + startX;
			centerY1 = temp * sin + centerY1 * cos + startY;
			temp = centerX2;
			centerX2 = temp * cos - centerY2 * sin + startX;
			centerY2 = temp * sin + centerY2 * cos + startY;
			temp = endX;
			endX = temp * cos - endY * sin + startX;
			endY = temp * sin + endY * cos + startY;
			double startAngle1 = Math.Atan2(startY - centerY1, startX - centerX1);
			double endAngle1 = Math.Atan2(endY - centerY1, endX - centerX1);
			double startAngle2 = Math.Atan2(startY - centerY2, startX - centerX2);
			double endAngle2 = Math.Atan2(endY - centerY2, endX - centerX2);
			result.Sweep = sweep;
			// With sweep set, end angles are unwrapped to at least the start angle, and the first
			// centre is kept when its span matches the large-arc flag: over π for large, at most π
			// otherwise. Without sweep, the same test runs on the start angles unwrapped above the
			// ends.
			if (sweep)
			{
				while (endAngle1 < startAngle1)
				{
					endAngle1 += Math.PI * 2.0;
				}
				while (endAngle2 < startAngle2)
				{
					endAngle2 += Math.PI * 2.0;
				}
				if ((largeArc && endAngle1 - startAngle1 > Math.PI) || (!largeArc && endAngle1 - startAngle1 <= Math.PI))
				{
					result.CenterX = centerX1;
					result.CenterY = centerY1;
					result.StartAngle = startAngle1;
					result.EndAngle = endAngle1;
				}
				else
				{
					result.CenterX = centerX2;
					result.CenterY = centerY2;
					result.StartAngle = startAngle2;
					result.EndAngle = endAngle2;
				}
			}
			else
			{
				while (endAngle1 > startAngle1)
				{
					startAngle1 += Math.PI * 2.0;
				}
				while (endAngle2 > startAngle2)
				{
					startAngle2 += Math.PI * 2.0;
				}
				if ((largeArc && startAngle1 - endAngle1 > Math.PI) || (!largeArc && startAngle1 - endAngle1 <= Math.PI))
				{
					result.CenterX = centerX1;
					result.CenterY = centerY1;
					result.StartAngle = startAngle1;
					result.EndAngle = endAngle1;
				}
				else
				{
					result.CenterX = centerX2;
					result.CenterY = centerY2;
					result.StartAngle = startAngle2;
					result.EndAngle = endAngle2;
				}
			}
			return result;
		}

		/// <summary>
		/// Each arc consumes seven numbers: rx, ry, rotation in degrees, the large-arc and sweep
		/// flags, and the end point. The arc is flattened into line segments, literal code 1
		/// followed by one point, ending exactly at the end point, which becomes the current point.
		/// </summary>
		private void AddArcs(List<int> pathData, double[] values, bool relative, ref ImGearDoublePoint current)
		{
			int i = 0;
			while (i < values.Length)
			{
				double radiusX = values[i++];
				double radiusY = values[i++];
				double angle = values[i++] * Math.PI / 180.0;
				bool largeArc = values[i++] != 0.0;
				bool sweep = values[i++] != 0.0;
				double endX = values[i++];
				double endY = values[i++];
				if (relative)
				{
					endX += current.X;
					endY += current.Y;
				}
				ArcInfo arc = ComputeArc(current.X, current.Y, endX, endY, radiusX, radiusY, angle, largeArc, sweep);
				// ComputeArc's angles are taken in rotated space, so the rotation is removed here
				// and added back point by point below.
				arc.StartAngle -= angle;
				arc.EndAngle -= angle;
				if (arc.Sweep)
				{
					while (arc.EndAngle <= arc.StartAngle)
					{
						arc.EndAngle += Math.PI * 2.0;
					}
				}
				else
				{
					while (arc.StartAngle < arc.EndAngle)
					{
						arc.StartAngle += Math.PI * 2.0;
					}
				}
				// The step is π/90, that is 2°, and it is negated for arcs running backwards. A
				// half-circle span of π gives 90 steps plus the final end point, and a span
				// shorter than one step still gives one point.
				double step = 0.03490658503988659;
				if (arc.EndAngle < arc.StartAngle)
				{
					step = 0.0 - step;
				}
				int stepCount = (int)((arc.EndAngle - arc.StartAngle) / step);
				if (stepCount == 0)
				{
					stepCount = 1;
				}
				double stepCos = Math.Cos(step);
				double stepSin = Math.Sin(step);
				double angleCos = Math.Cos(angle);
				double angleSin = Math.Sin(angle);
				double pointCos = Math.Cos(arc.StartAngle);
				double pointSin = Math.Sin(arc.StartAngle);
				// A point at polar angle θ on the ellipse lies at distance rx·ry / √(ry²cos²θ +
				// rx²sin²θ) from the centre.
				double radiusProduct = arc.RadiusX * arc.RadiusY;
				for (int j = 0; j < stepCount; j++)
				{
					double radius = radiusProduct / Math.Sqrt(arc.RadiusY * arc.RadiusY * pointCos * pointCos + arc.RadiusX * arc.RadiusX * pointSin * pointSin);
					double x = pointCos * radius;
					double y = pointSin * radius;
					double temp = x;
					x = temp * angleCos - y * angleSin;
					y = temp * angleSin + y * angleCos;
					x += arc.CenterX;
					y += arc.CenterY;
					pathData.Add(1);
					pathData.Add(ImageGear.Formats.PDF.ImGearPDF.DoubleToFixed(x));
					pathData.Add(ImageGear.Formats.PDF.ImGearPDF.DoubleToFixed(y));
					// The cosine and sine are advanced by the fixed step with the angle-sum rule
					// instead of calling Cos and Sin every time.
					temp = pointCos;
					pointCos = temp * stepCos - pointSin * stepSin;
					pointSin = pointSin * stepCos + temp * stepSin;
				}
				pathData.Add(1);
				pathData.Add(ImageGear.Formats.PDF.ImGearPDF.DoubleToFixed(endX));
				pathData.Add(ImageGear.Formats.PDF.ImGearPDF.DoubleToFixed(endY));
				current.X = endX;
				current.Y = endY;
			}
		}

		/// <summary>
		/// Turns SVG path data into an operator array for ImGearPDEPath. The text is first cut into
		/// command letters with their arguments, and the commands are then replayed against a
		/// shared current point that starts at (0,0).
		/// </summary>
		private int[] ParsePathData(string data)
		{
			List<int> pathData = new List<int>();
			List<QSC> commands = new List<QSC>();
			ImGearDoublePoint current = default(ImGearDoublePoint);
			// Text before the first command letter is dropped. Data with no command letter gives
			// −1 here, and Substring then throws ArgumentOutOfRangeException.
			int start = data.IndexOfAny(pathCommands);
			while (true)
			{
				data = data.Substring(start);
				int next = data.IndexOfAny(pathCommands, 1);
				// "M10 20L30 40" becomes ('M', "10 20") and ('L', "30 40").
				string arguments = (next >= 0) ? data.Substring(1, next - 1) : data.Substring(1);
				commands.Add(new QSC(data[0], arguments));
				if (next < 0)
				{
					break;
				}
				start = next;
			}
			for (int i = 0; i < commands.Count; i++)
			{
				QSC command = commands[i];
				switch (command.A)
				{
				case 'M':
					AddPathPoints(pathData, ImageGear.Formats.PDF.ImGearPDEPathElementType.MOVE_TO, command.B, 1, false, ref current);
					break;
				case 'm':
					AddPathPoints(pathData, ImageGear.Formats.PDF.ImGearPDEPathElementType.MOVE_TO, command.B, 1, true, ref current);
					break;
				case 'L':
					AddPathPoints(pathData, ImageGear.Formats.PDF.ImGearPDEPathElementType.LINE_TO, command.B, 1, false, ref current);
					break;
				case 'l':
					AddPathPoints(pathData, ImageGear.Formats.PDF.ImGearPDEPathElementType.LINE_TO, command.B, 1, true, ref current);
					break;
				case 'Q':
				case 'q':
				{
					// Each group of four numbers, a control point (cx,cy) and an end point (x,y),
					// becomes one cubic with points (cx,cy), (x,y), (x,y). A count that is not a
					// multiple of four throws IndexOutOfRangeException.
					List<double> curveValues = new List<double>();
					int j = 0;
					while (j < command.B.Length)
					{
						curveValues.Add(command.B[j++]);
						curveValues.Add(command.B[j++]);
						curveValues.Add(command.B[j]);
						curveValues.Add(command.B[j + 1]);
						curveValues.Add(command.B[j++]);
						curveValues.Add(command.B[j++]);
					}
					AddPathPoints(pathData, ImageGear.Formats.PDF.ImGearPDEPathElementType.CURVE_TO, curveValues.ToArray(), 3, command.A != 'Q', ref current);
					break;
				}
				case 'C':
					AddPathPoints(pathData, ImageGear.Formats.PDF.ImGearPDEPathElementType.CURVE_TO, command.B, 3, false, ref current);
					break;
				case 'c':
					AddPathPoints(pathData, ImageGear.Formats.PDF.ImGearPDEPathElementType.CURVE_TO, command.B, 3, true, ref current);
					break;
				case 'A':
					AddArcs(pathData, command.B, false, ref current);
					break;
				case 'a':
					AddArcs(pathData, command.B, true, ref current);
					break;
				case 'H':
					// Horizontal and vertical lines emit literal code 1 with the full current
					// point after one coordinate is updated.
					for (int k = 0; k < command.B.Length; k++)
					{
						pathData.Add(1);
						current.X = command.B[k];
						pathData.Add(ImageGear.Formats.PDF.ImGearPDF.DoubleToFixed(current.X));
						pathData.Add(ImageGear.Formats.PDF.ImGearPDF.DoubleToFixed(current.Y));
					}
					break;
				case 'h':
					for (int k = 0; k < command.B.Length; k++)
					{
						pathData.Add(1);
						current.X += command.B[k];
						pathData.Add(ImageGear.Formats.PDF.ImGearPDF.DoubleToFixed(current.X));
						pathData.Add(ImageGear.Formats.PDF.ImGearPDF.DoubleToFixed(current.Y));
					}
					break;
				case 'V':
					for (int k = 0; k < command.B.Length; k++)
					{
						pathData.Add(1);
						current.Y = command.B[k];
						pathData.Add(ImageGear.Formats.PDF.ImGearPDF.DoubleToFixed(current.X));
						pathData.Add(ImageGear.Formats.PDF.ImGearPDF.DoubleToFixed(current.Y));
					}
					break;
				case 'v':
					for (int k = 0; k < command.B.Length; k++)
					{
						pathData.Add(1);
						current.Y += command.B[k];
						pathData.Add(ImageGear.Formats.PDF.ImGearPDF.DoubleToFixed(current.X));
						pathData.Add(ImageGear.Formats.PDF.ImGearPDF.DoubleToFixed(current.Y));
					}
					break;
				// Closing emits code 6 and leaves the current point where it was.
				case 'z':
				case 'Z':
					pathData.Add(6);
					break;
				}
			}
			return pathData.ToArray();
		}

		/// <summary>
		/// Draws a path element from its D attribute. Without a D attribute nothing is drawn.
		/// </summary>
		private void ProcessPath(XmlElement element, ImageGear.Formats.PDF.ImGearPDEClip clip)
		{
			XmlAttributeCollection attributes = element.Attributes;
			FSC matrix = CurrentMatrix();
			PSC state = new PSC(stateStack.Peek());
			ApplyStyleAttributes(attributes, state);
			int[] pathData = null;
			foreach (XmlAttribute attribute in attributes)
			{
				string name = attribute.Name.ToUpper();
				if (name == "TRANSFORM")
				{
					matrix = FSC.C(matrix, GB(attribute.Value));
				}
				else if (name == "D")
				{
					pathData = ParsePathData(attribute.Value);
				}
			}
			if (pathData != null)
			{
				DrawPath(pathData, matrix, state, clip);
			}
		}

		/// <summary>
		/// Builds one clip from a defs element. Its children are drawn into the clip instead of the
		/// page, and the clip is registered in M under the element's ID, or "" when there is none.
		/// An element without children registers nothing.
		/// </summary>
		private void ProcessClipDefinition(XmlElement element)
		{
			XmlAttributeCollection attributes = element.Attributes;
			CurrentMatrix();
			string id = "";
			if (!element.HasChildNodes)
			{
				return;
			}
			foreach (XmlAttribute attribute in attributes)
			{
				if (attribute.Name.ToUpper() == "ID")
				{
					id = attribute.Value;
				}
			}
			ImageGear.Formats.PDF.ImGearPDEClip clip = new ImageGear.Formats.PDF.ImGearPDEClip();
			ISC definition = new ISC(id, clip);
			// The clip is added to M only after its children are processed, so nothing inside the
			// definition can find it by id.
			ProcessNodes(element.ChildNodes, clip);
			M.Add(definition);
		}

		/// <summary>
		/// Takes the text after key plus one separator character, up to the next ';' or the end.
		/// "fill:red;stroke:blue" with key "fill" gives "red". No trimming is done, so "fill: red"
		/// gives " red". A missing key gives "".
		/// </summary>
		private string GetStyleValue(string style, string key)
		{
			string value = "";
			if (style.Contains(key))
			{
				int start = style.IndexOf(key) + key.Length + 1;
				int end = style.IndexOf(';', start);
				if (end == -1)
				{
					end = style.Length;
				}
				value = style.Substring(start, end - start);
			}
			return value;
		}

		/// <summary>
		/// Reads the stop children of a gradient, sorts them by offset and pads the list so it
		/// covers 0 to 1. A gradient without stops keeps an empty list.
		/// </summary>
		private void ReadGradientStops(XmlNodeList nodes, CSC gradient)
		{
			foreach (object item in nodes)
			{
				XmlNode node = (XmlNode)item;
				if (node.Name == "stop")
				{
					BSC stop = new BSC();
					gradient.B.Add(stop);
					foreach (XmlAttribute attribute in node.Attributes)
					{
						string name = attribute.Name;
						if (name == "offset")
						{
							stop.A = ParseLength(attribute.Value);
						}
						else if (name == "stop-color")
						{
							stop.B = ParseColor(attribute.Value);
						}
						else if (name == "stop-opacity")
						{
							stop.C = ParseLength(attribute.Value);
						}
						else if (name == "style")
						{
							string value = GetStyleValue(attribute.Value, "stop-color");
							if (value != "")
							{
								stop.B = ParseColor(value);
							}
							value = GetStyleValue(attribute.Value, "stop-opacity");
							if (value != "")
							{
								stop.C = ParseLength(value);
							}
						}
					}
				}
			}
			// OrderBy is stable, so stops with equal offsets keep their document order.
			gradient.B = gradient.B.OrderBy((BSC stop) => stop.A).ToList();
			if (gradient.B.Count <= 0)
			{
				return;
			}
			// Offsets 0.2 and 0.7 become 0, 0.2, 0.7, 1. The added ends repeat the colour object
			// and opacity of the nearest stop.
			if (gradient.B[0].A > 0.0)
			{
				BSC firstStop = new BSC();
				firstStop.A = 0.0;
				firstStop.C = gradient.B[0].C;
				firstStop.B = gradient.B[0].B;
				gradient.B.Insert(0, firstStop);
			}
			BSC lastStop = gradient.B[gradient.B.Count - 1];
			if (lastStop.A < 1.0)
			{
				BSC endStop = new BSC();
				endStop.A = 1.0;
				endStop.C = lastStop.C;
				endStop.B = lastStop.B;
				gradient.B.Add(endStop);
			}
		}

		/// <summary>
		/// Maps the unit square onto bounds, then applies matrix when one is given. Bounds with
		/// left 10, top 20, width 100 and height 50 send (0,0) to (10,20) and (1,1) to (110,70).
		/// </summary>
		private FSC CreateBoundingBoxMatrix(FSC matrix, ImageGear.Core.ImGearDoubleRectangle bounds)
		{
			FSC result = new FSC();
			if (matrix != null)
			{
				result = FSC.C(matrix, result);
			}
			result = FSC.E(result, bounds.Left, bounds.Top);
			result = FSC.D(result, bounds.Width, bounds.Height);
			return result;
		}

		/// <summary>
		/// Reads a gradient element into a DSC for linear or an ESC for radial, starting from the
		/// current matrix, then reads its stops.
		/// </summary>
		private CSC ReadGradient(XmlElement element, bool radial)
		{
			XmlAttributeCollection attributes = element.Attributes;
			PSC state = new PSC(stateStack.Peek());
			ApplyStyleAttributes(attributes, state);
			CSC gradient = radial ? ((CSC)new ESC()) : ((CSC)new DSC());
			gradient.A.E = CurrentMatrix();
			foreach (XmlAttribute attribute in attributes)
			{
				switch (attribute.Name)
				{
				// gradientTransform is applied before the matrix inherited from the page.
				case "gradientTransform":
					gradient.A.E = FSC.C(gradient.A.E, GB(attribute.Value));
					break;
				case "gradientUnits":
					// The units value goes through GB, so a keyword value that is not a transform
					// function gives identity.
					gradient.A.F = GB(attribute.Value);
					break;
				case "cx":
					if (gradient is DSC)
					{
						(gradient as DSC).C = ParseLength(attribute.Value);
					}
					break;
				case "cy":
					if (gradient is DSC)
					{
						(gradient as DSC).E = ParseLength(attribute.Value);
					}
					break;
				case "fx":
					if (gradient is DSC)
					{
						(gradient as DSC).D = ParseLength(attribute.Value);
					}
					break;
				case "fy":
					if (gradient is DSC)
					{
						(gradient as DSC).F = ParseLength(attribute.Value);
					}
					break;
				case "r":
					if (gradient is ESC)
					{
						(gradient as ESC).G = ParseLength(attribute.Value);
					}
					break;
				case "fr":
					if (gradient is ESC)
					{
						(gradient as ESC).H = ParseLength(attribute.Value);
					}
					break;
				case "x1":
					if (gradient is ESC)
					{
						(gradient as ESC).I = ParseLength(attribute.Value);
					}
					break;
				case "x2":
					if (gradient is ESC)
					{
						(gradient as ESC).J = ParseLength(attribute.Value);
					}
					break;
				case "y1":
					if (gradient is ESC)
					{
						(gradient as ESC).K = ParseLength(attribute.Value);
					}
					break;
				// Any value other than "userSpaceOnUse" leaves YRC.B, which PSC.M treats as
				// bounding-box mode.
				case "spreadMethod":
					gradient.A.G = (attribute.Value == "userSpaceOnUse") ? YRC.A : YRC.B;
					break;
				}
			}
			if (element.HasChildNodes)
			{
				ReadGradientStops(element.ChildNodes, gradient);
			}
			return gradient;
		}

		/// <summary>
		/// Draws a pattern element's children into fresh empty content, using a matrix stack of its
		/// own that starts at identity, so the shapes land in pattern space and not on the page.
		/// The shared state stack still provides the inherited paint. The caller's content and
		/// matrix stack are restored in finally, and pattern.B receives the built content.
		/// </summary>
		internal ASC OC(XmlElement A, ref bool B)
		{
			ImageGear.Formats.PDF.ImGearPDEContent savedContent = content;
			content = ImageGear.Formats.PDF.ImGearPDEContent.CreateEmptyContent();
			ASC pattern = new ASC();
			pattern.A.E = CurrentMatrix();
			Stack<FSC> savedMatrices = matrixStack;
			matrixStack = new Stack<FSC>();
			matrixStack.Push(new FSC());
			try
			{
				XmlAttributeCollection attributes = A.Attributes;
				PSC state = new PSC(stateStack.Peek());
				ApplyStyleAttributes(attributes, state);
				foreach (XmlAttribute attribute in attributes)
				{
					switch (attribute.Name)
					{
					case "gradientTransform":
						pattern.A.E = FSC.C(pattern.A.E, GB(attribute.Value));
						break;
					case "patternContentUnits":
						pattern.A.G = (attribute.Value == "userSpaceOnUse") ? YRC.A : YRC.B;
						break;
					case "patternUnits":
						pattern.A.H = (attribute.Value == "userSpaceOnUse") ? YRC.A : YRC.B;
						break;
					case "gradientUnits":
						pattern.A.F = GB(attribute.Value);
						break;
					case "x":
						pattern.A.A = ParseLength(attribute.Value);
						break;
					case "y":
						pattern.A.B = ParseLength(attribute.Value);
						break;
					case "width":
						pattern.A.C = ParseLength(attribute.Value);
						break;
					case "height":
						pattern.A.D = ParseLength(attribute.Value);
						break;
					case "viewBox":
						pattern.A.I = ParseViewBox(attribute.Value);
						break;
					}
				}
				if (A.HasChildNodes)
				{
					XmlNodeList childNodes = A.ChildNodes;
					// Children are processed in whatever pass is current; PSC.M reaches this from
					// drawing, so that is normally Draw.
					ProcessNodes(childNodes, null);
				}
				// With a viewBox, the matrix is scaled by width / viewBox.Width and height /
				// viewBox.Height, and C and D take the viewBox size. A width of 20 with a viewBox
				// width of 10 gives a scale of 2 and C = 10.
				if (pattern.A.I != null)
				{
					ImageGear.Core.ImGearDoubleRectangle viewBox = (ImageGear.Core.ImGearDoubleRectangle)pattern.A.I;
					double scaleX = pattern.A.C / viewBox.Width;
					double scaleY = pattern.A.D / viewBox.Height;
					pattern.A.E = FSC.D(pattern.A.E, scaleX, scaleY);
					pattern.A.C = viewBox.Width;
					pattern.A.D = viewBox.Height;
				}
			}
			finally
			{
				matrixStack = savedMatrices;
				pattern.B = content;
				content = savedContent;
			}
			return pattern;
		}

		/// <summary>
		/// Builds the shading used as a soft mask when any stop is not fully opaque, and returns
		/// null otherwise. It changes the stops in place: each colour becomes a gray of its
		/// opacity, and its reference text gets "Alpha" appended.
		/// </summary>
		public ImageGear.Formats.PDF.ImGearPDEShading PC(CSC A)
		{
			bool hasTransparency = false;
			using (List<BSC>.Enumerator enumerator = A.B.GetEnumerator())
			{
				while (enumerator.MoveNext())
				{
					if (enumerator.Current.C != 1.0)
					{
						hasTransparency = true;
						break;
					}
				}
			}
			if (hasTransparency)
			{
				using (List<BSC>.Enumerator enumerator = A.B.GetEnumerator())
				{
					while (enumerator.MoveNext())
					{
						BSC current = enumerator.Current;
						// Opacity 0.5 gives four components of (int)127.5 = 127.
						current.B.A = CreateAlphaColor(current.C);
						current.B.B += "Alpha";
					}
				}
				return WSC.B(document.PDFDoc, A);
			}
			return null;
		}

		/// <summary>
		/// Puts elements into a transparency-group form and makes a soft mask of the given kind
		/// from it.
		/// </summary>
		private ImageGear.Formats.PDF.ImGearPDESoftMask CreateSoftMask(ImageGear.Formats.PDF.ImGearPDESoftMaskCreateFlags flags, List<ImageGear.Formats.PDF.ImGearPDEElement> elements)
		{
			ImageGear.Formats.PDF.ImGearPDEForm form = CreateForm(elements);
			SetTransparencyGroup(form);
			return new ImageGear.Formats.PDF.ImGearPDESoftMask(document, flags, form);
		}

		private void SetTransparencyGroup(ImageGear.Formats.PDF.ImGearPDEForm form)
		{
			ImageGear.Formats.PDF.ImGearPDEXGroup group = new ImageGear.Formats.PDF.ImGearPDEXGroup(document, ImageGear.Formats.PDF.ImGearPDEXGroupCreateFlags.TRANSPARENCY);
			form.SetContent(group);
		}

		/// <summary>
		/// Adds elements to new empty content with indices starting at −1 and rising by one. ON
		/// returns the two dictionaries the form is built from. The form matrix has A and D set to
		/// 1 and all other entries 0, so it is the identity.
		/// </summary>
		private ImageGear.Formats.PDF.ImGearPDEForm CreateForm(List<ImageGear.Formats.PDF.ImGearPDEElement> elements)
		{
			ImageGear.Formats.PDF.ImGearPDEContent formContent = ImageGear.Formats.PDF.ImGearPDEContent.CreateEmptyContent();
			int index = -1;
			foreach (ImageGear.Formats.PDF.ImGearPDEElement item in elements)
			{
				formContent.AddElement(index++, item);
			}
			ImGearPDFBasDict saved = null;
			ImGearPDFBasDict resources = null;
			formContent.ON(document.PDFDoc, ref saved, ref resources);
			ImageGear.Formats.PDF.ImGearPDFFixedMatrix matrix = new ImageGear.Formats.PDF.ImGearPDFFixedMatrix();
			matrix.A = (matrix.D = ImageGear.Formats.PDF.ImGearPDF.DoubleToFixed(1.0));
			return new ImageGear.Formats.PDF.ImGearPDEForm(saved, resources, matrix);
		}

		/// <summary>
		/// Returns four equal components of 255·alpha, truncated toward zero.
		/// </summary>
		private int[] CreateAlphaColor(double alpha)
		{
			int[] color = new int[4];
			for (int i = 0; i < 4; i++)
			{
				color[i] = (int)(255.0 * alpha);
			}
			return color;
		}

		/// <summary>
		/// Only direct element children that carry xlink:href are stored. The href text becomes the
		/// key, so a fill of url(#x) finds the child whose href is "#x".
		/// </summary>
		private void CollectReferences(XmlElement element)
		{
			if (element.HasChildNodes)
			{
				foreach (object childNode in element.ChildNodes)
				{
					XmlNode node = (XmlNode)childNode;
					if (node.NodeType == XmlNodeType.Element && (node as XmlElement).HasAttribute("xlink:href"))
					{
						GSC reference = new GSC((node as XmlElement).GetAttribute("xlink:href"), node as XmlElement);
						L.Add(reference);
					}
				}
			}
		}
	}
}
