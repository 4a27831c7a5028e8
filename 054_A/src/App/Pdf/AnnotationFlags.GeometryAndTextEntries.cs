/*
 * Converts annotation geometry, line endings and rich text between PDF annotation dictionaries and
 * the ImageGear ART XML model. Read methods take a dictionary and a page rectangle and return XML
 * rectangles, points, callouts, heads or styled runs, in a space whose origin is that rectangle's
 * left/top corner and whose Y grows downward. Write methods go the other way: they offset XML
 * coordinates from CropBox and pick CropBox.Top, or CropBox.Right for a quarter-turn difference
 * between page and annotation rotation. They then rotate each point against MediaBox and put
 * fixed-point arrays into the dictionary, using the inherited document field to create PDF
 * objects.
 */
using System;
using System.Collections;
using System.Globalization;
using System.Text;
using System.Xml;
using Core;
using hb;
using ImageGear.ART.XML;
using ImageGear.Core;
using ImageGear.Formats.PDF;

namespace App.Pdf
{
	internal partial class AnnotationFlags : ImGearPDFObject
	{
		/// <summary>
		/// When t is null, a line with a fresh rgb color and width 0 stands in, so a color entry
		/// and WriteLine output are still produced. Each 0..255 channel is divided by 255.0 to
		/// reach the 0..1 range (Red 255 gives 1.0, 128 about 0.502) and stored as fixed under the
		/// ResourceStrings.es() key.
		/// </summary>
		private void WriteLineColorArray(ImGearPDFBasDict s, ImGearARTXMLline t)
		{
			if (t == null)
			{
				t = new ImGearARTXMLline();
				t.Color = new ImGearARTXMLrgb();
				t.Width = 0;
			}

			if (t.Color != null)
			{
				ImGearPDFBasArray la = new ImGearPDFBasArray(document, false, 3);
				la.PutFixed(0, false, ImGearPDF.DoubleToFixed(t.Color.Red / 255.0));
				la.PutFixed(1, false, ImGearPDF.DoubleToFixed(t.Color.Green / 255.0));
				la.PutFixed(2, false, ImGearPDF.DoubleToFixed(t.Color.Blue / 255.0));
				s.Put(new ImGearPDFAtom(ResourceStrings.es()), la);
				la.Dispose();
			}

			WriteLine(s, t);
		}

		/// <summary>
		/// Same null fallback as WriteLineColorArray, but the three 0..1 components go into one
		/// string built from the ResourceStrings.GS() format. InvariantCulture keeps the decimal
		/// separator a period whatever the current culture.
		/// </summary>
		private void WriteLineColorString(ImGearPDFBasDict s, ImGearARTXMLline t)
		{
			if (t == null)
			{
				t = new ImGearARTXMLline();
				t.Color = new ImGearARTXMLrgb();
				t.Width = 0;
			}

			if (t != null && t.Color != null)
			{
				ImGearPDFBasString la = new ImGearPDFBasString(document, false,
					String.Format(CultureInfo.InvariantCulture, ResourceStrings.GS(), t.Color.Red / 255.0, t.Color.Green / 255.0, t.Color.Blue / 255.0));
				s.Put(new ImGearPDFAtom(ResourceStrings.Gq()), la);
				la.Dispose();
			}

			WriteLine(s, t);
		}

		/// <summary>
		/// Starts from the annotation's Rect and, when the ResourceStrings.Gs() entry exists, moves
		/// each side inward by its inset (left and bottom grow, top and right shrink). The result
		/// is then made relative to u. Example: Rect 100,500,300,400 (left, top, right, bottom),
		/// insets all 10, u.Left 0, u.Top 792 gives 110,490,290,410, so X 110, Y 302, Width 180,
		/// Height 80.
		/// </summary>
		private ImGearARTXMLrect ReadAnnotationRect(ImGearPDFAnnotation s, ImGearPDFBasDict t, ImGearPDFFixedRect u)
		{
			ImGearARTXMLrect aa = new ImGearARTXMLrect();
			ImGearPDFFixedRect v = s.Rect;

			if (t.Known(new ImGearPDFAtom(ResourceStrings.Gs())))
			{
				ImGearPDFBasObj x = t.Get(new ImGearPDFAtom(ResourceStrings.Gs()));
				ImGearPDFBasArray z = (ImGearPDFBasArray)x;

				// The first element's type decides how all four insets are read; integers are
				// turned into fixed so both branches add fixed values. Any other type leaves Rect
				// unchanged.
				if (z.Get(0).Type == ImGearPDFBasicType.FIXED)
				{
					v.Left += ((ImGearPDFBasFixed)((ImGearPDFBasArray)x).Get(0)).Value;
					v.Top -= ((ImGearPDFBasFixed)((ImGearPDFBasArray)x).Get(1)).Value;
					v.Right -= ((ImGearPDFBasFixed)((ImGearPDFBasArray)x).Get(2)).Value;
					v.Bottom += ((ImGearPDFBasFixed)((ImGearPDFBasArray)x).Get(3)).Value;
				}
				else if (z.Get(0).Type == ImGearPDFBasicType.INTEGER)
				{
					v.Left += ReadArrayFixedAsInt(z, 0);
					v.Top -= ReadArrayFixedAsInt(z, 1);
					v.Right -= ReadArrayFixedAsInt(z, 2);
					v.Bottom += ReadArrayFixedAsInt(z, 3);
				}

				x.Dispose();
			}

			aa.X = ImGearPDF.FixedRoundToInt(v.Left - u.Left);
			aa.Y = ImGearPDF.FixedRoundToInt(u.Top - v.Top);
			aa.Width = ImGearPDF.FixedRoundToInt(v.Right - v.Left);
			aa.Height = ImGearPDF.FixedRoundToInt(v.Top - v.Bottom);
			return aa;
		}

		/// <summary>
		/// Expects an integer element at index t and returns it as a fixed value via IntToFixed, so
		/// 5 becomes fixed 5.0.
		/// </summary>
		private int ReadArrayFixedAsInt(ImGearPDFBasArray s, uint t)
		{
			return ImGearPDF.IntToFixed((s.Get(t) as ImGearPDFBasInt).Value);
		}

		/// <summary>
		/// Uses only the first two points, as opposite corners; the +1 gives an inclusive size.
		/// Example: (10,20) and (13,25) give X 10, Y 20, Width 4, Height 6.
		/// </summary>
		private ImGearARTXMLrect BoundsFromCorners(ImGearARTXMLpoint[] s)
		{
			return new ImGearARTXMLrect()
			{
				X = Math.Min(s[0].X, s[1].X),
				Y = Math.Min(s[0].Y, s[1].Y),
				Width = Math.Abs(s[1].X - s[0].X) + 1,
				Height = Math.Abs(s[1].Y - s[0].Y) + 1
			};
		}

		/// <summary>
		/// Seeds a zero-size rectangle at the first point and joins every point into it, so at
		/// least one point is required. Width and Height come from ImGearRectangle without the +1
		/// used by BoundsFromCorners.
		/// </summary>
		private ImGearARTXMLrect BoundingRectOfPoints(ImGearARTXMLpoint[] s)
		{
			ImGearRectangle t = new ImGearRectangle(s[0].X, s[0].Y, 0, 0);

			for (int u = 0; u < s.Length; u++)
			{
				t.Join(new ImGearPoint(s[u].X, s[u].Y));
			}

			return new ImGearARTXMLrect()
			{
				X = t.Left,
				Y = t.Top,
				Width = t.Width,
				Height = t.Height
			};
		}

		/// <summary>
		/// Rounds each side of t to an integer and writes them in Left, Top, Right, Bottom order
		/// under the ResourceStrings.GT() key.
		/// </summary>
		private void WriteFixedRectArray(ImGearPDFBasDict s, ImGearPDFFixedRect t)
		{
			using (ImGearPDFBasArray la = new ImGearPDFBasArray(document, false, 4))
			{
				using (ImGearPDFBasInt la2 = new ImGearPDFBasInt(document, false, ImGearPDF.FixedRoundToInt(t.Left)))
				{
					la.Put(0, la2);
				}

				using (ImGearPDFBasInt la2 = new ImGearPDFBasInt(document, false, ImGearPDF.FixedRoundToInt(t.Top)))
				{
					la.Put(1, la2);
				}

				using (ImGearPDFBasInt la2 = new ImGearPDFBasInt(document, false, ImGearPDF.FixedRoundToInt(t.Right)))
				{
					la.Put(2, la2);
				}

				using (ImGearPDFBasInt la2 = new ImGearPDFBasInt(document, false, ImGearPDF.FixedRoundToInt(t.Bottom)))
				{
					la.Put(3, la2);
				}

				s.Put(new ImGearPDFAtom(ResourceStrings.GT()), la);
			}
		}

		/// <summary>
		/// Returns null when the ResourceStrings.Gt() entry is absent. Elements are read as X/Y
		/// pairs, so an odd trailing element is ignored, and at least one pair is needed for aa[0].
		/// Only the first point is kept, as an offset from u: a first point at (50,30) with u at
		/// (40,10) gives X 10, Y 20.
		/// </summary>
		private ImGearARTXMLcallout ReadCalloutPoints(ImGearPDFBasDict s, ImGearPDFFixedRect t, ImGearARTXMLrect u)
		{
			ImGearARTXMLcallout v = null;

			if (s.Known(new ImGearPDFAtom(ResourceStrings.Gt())))
			{
				v = new ImGearARTXMLcallout();
				ImGearPDFBasObj x = s.Get(new ImGearPDFAtom(ResourceStrings.Gt()));
				ImGearPDFBasArray z = (ImGearPDFBasArray)x;
				ImGearARTXMLpoint[] aa = new ImGearARTXMLpoint[z.Length / 2];

				for (uint ab = 0; ab < aa.Length; ab++)
				{
					aa[ab] = new ImGearARTXMLpoint();
					aa[ab].X = ImGearPDF.FixedRoundToInt(((ImGearPDFBasFixed)z.Get(ab * 2)).Value - t.Left);
					aa[ab].Y = ImGearPDF.FixedRoundToInt(t.Top - ((ImGearPDFBasFixed)z.Get(ab * 2 + 1)).Value);
				}

				x.Dispose();
				v.Type = (int)ImGearARTXMLcalloutType.CALLOUT_LINE;
				v.X = aa[0].X - u.X;
				v.Y = aa[0].Y - u.Y;
				v.Line = null;
			}

			return v;
		}

		/// <summary>
		/// Turns the callout offset back into an absolute point and picks, among eight anchors at
		/// the quarter and three-quarter marks of the four edges, the one with the smallest squared
		/// distance. Ties keep the earlier anchor because the test is strict. Three-quarter marks
		/// use integer division: Width 10 gives 5 + 2 = 7. Example: rect 0,0 100x40, tip (-20,5)
		/// picks (0,10) with distance 425.
		/// </summary>
		private ImGearARTXMLpoint NearestAnchorPoint(ImGearARTXMLcallout s, ImGearARTXMLrect t)
		{
			int u = 0;
			int v = 0;
			int x = s.X + t.X;
			int z = s.Y + t.Y;
			double aa = double.MaxValue;

			foreach (ImGearARTXMLpoint ad in new ImGearARTXMLpoint[]
				{
					new ImGearARTXMLpoint() {X = t.X + t.Width / 4, Y = t.Y},
					new ImGearARTXMLpoint() {X = t.X + t.Width / 2 + t.Width / 4, Y = t.Y},
					new ImGearARTXMLpoint() {X = t.X + t.Width / 4, Y = t.Y + t.Height},
					new ImGearARTXMLpoint() {X = t.X + t.Width / 2 + t.Width / 4, Y = t.Y + t.Height},
					new ImGearARTXMLpoint() {X = t.X, Y = t.Y + t.Height / 4},
					new ImGearARTXMLpoint() {X = t.X, Y = t.Y + t.Height / 2 + t.Height / 4},
					new ImGearARTXMLpoint() {X = t.X + t.Width, Y = t.Y + t.Height / 4},
					new ImGearARTXMLpoint() {X = t.X + t.Width, Y = t.Y + t.Height / 2 + t.Height / 4},
				})
			{
				double af;
				double ae;
				double bf = Math.Abs(x - ad.X);
				ae = Math.Abs(z - ad.Y);
				af = bf * bf + ae * ae;

				if (af < aa)
				{
					aa = af;
					u = ad.X;
					v = ad.Y;
				}
			}

			return new ImGearARTXMLpoint() {X = u, Y = v};
		}

		/// <summary>
		/// Does nothing when u is null. Writes a two-point leader from the callout tip to its
		/// nearest anchor under the ResourceStrings.Gt() key and appends the same points to the
		/// path text in aa. It then writes insets under ResourceStrings.Gs(), which
		/// ReadAnnotationRect later subtracts. Last come two names, the ResourceStrings.GV() one
		/// set to the same name EndingToAtom returns for a null or unmapped head.
		/// </summary>
		private void WriteCalloutAnnotation(ImGearPDFBasDict s, ImGearARTTextXML t, ImGearARTXMLcallout u, int v, ImGearARTXMLrect x, ImGearPDFFixedRect z, ref string aa)
		{
			if (u == null)
			{
				return;
			}

			int ab = u.X + x.X;
			int ac = u.Y + x.Y;
			int ad = 0;

			if (t.Border != null)
			{
				ad = t.Border.Width;
			}

			// The page rotation minus the annotation rotation decides both the vertical base used
			// below and the turn RotatePoint applies.
			Rotation ae = OrientationHelper.SubtractAngle(this.GetPageRotation(), OrientationHelper.ToPageRotation(v, true));
			ImGearARTXMLpoint[] af = null;

			if (af == null)
			{
				af = new ImGearARTXMLpoint[2];
				af[0] = new ImGearARTXMLpoint() {X = ab, Y = ac};
				af[1] = NearestAnchorPoint(u, x);
			}

			TextBuilder ag = new TextBuilder();
			using (ImGearPDFBasArray ah = new ImGearPDFBasArray(document, false, (uint)af.Length * 2))
			{
				for (int ai = 0; ai < af.Length; ai++)
				{
					ImGearPDFFixedPoint aj = new ImGearPDFFixedPoint();
					aj.H = this.CropBox.Left + ImGearPDF.IntToFixed(af[ai].X);

					// For a 90 or 270 degree difference the Y offset is taken from CropBox.Right
					// instead of CropBox.Top before rotating into MediaBox orientation.
					if (ae == Rotation.Deg90 || ae == Rotation.Deg270)
					{
						aj.V = this.CropBox.Right - ImGearPDF.IntToFixed(af[ai].Y);
					}
					else
					{
						aj.V = this.CropBox.Top - ImGearPDF.IntToFixed(af[ai].Y);
					}

					aj = OrientationHelper.RotatePoint(aj, ae, this.MediaBox);
					ah.PutFixed(ai * 2, false, aj.H);
					ah.PutFixed(ai * 2 + 1, false, aj.V);

					double ak = ImGearPDF.FixedToDouble(aj.H);
					double al = ImGearPDF.FixedToDouble(aj.V);
					ExpandRect(z, ad, ak, al);

					// The first point is appended with AppendCoordinates and later ones with
					// AppendCoordinatesAlt, and the finished builder text ends with a line break.
					if (ai == 0)
					{
						ag.AppendCoordinates(ak, al);
					}
					else
					{
						ag.AppendCoordinatesAlt(ak, al);
					}
				}

				s.Put(new ImGearPDFAtom(ResourceStrings.Gt()), ah);
			}

			aa += ag.AppendLine().Build();

			using (ImGearPDFBasArray ah = new ImGearPDFBasArray(document, false, 4))
			{
				// Each inset defaults to half the border width. The side the tip lies beyond gets
				// the gap from rectangle to tip minus half the border instead. Example: border 2,
				// rect X 100, tip X 80 gives left 100 - 80 - 1 = 19 and right 1.
				double ap = ad / 2f;
				double aq = ad / 2f;
				double ao = ad / 2f;
				double an = ad / 2f;

				if (ab < x.X)
				{
					ap = x.X - ab - ad / 2f;
				}
				else if (ab > x.X + x.Width)
				{
					ao = ab - x.X - x.Width - ad / 2f;
				}

				if (ac < x.Y)
				{
					aq = x.Y - ac - ad / 2f;
				}
				else if (ac > x.Y + x.Height)
				{
					an = ac - x.Y - x.Height - ad / 2f;
				}

				ah.PutFixed(0, false, ImGearPDF.DoubleToFixed(ap));
				ah.PutFixed(1, false, ImGearPDF.DoubleToFixed(aq));
				ah.PutFixed(2, false, ImGearPDF.DoubleToFixed(ao));
				ah.PutFixed(3, false, ImGearPDF.DoubleToFixed(an));
				s.Put(new ImGearPDFAtom(ResourceStrings.Gs()), ah);
			}

			s.PutName(new ImGearPDFAtom(ResourceStrings.GU()), false, new ImGearPDFAtom(ResourceStrings.Gu()));
			s.PutName(new ImGearPDFAtom(ResourceStrings.GV()), false, new ImGearPDFAtom(ResourceStrings.GI()));
		}

		/// <summary>
		/// Returns a fixed value: fixed elements pass through, integers are converted (3 becomes
		/// fixed 3.0), and any other type raises INT_BAD_DATA_FORMAT.
		/// </summary>
		private int ReadFixedOrInt(ImGearPDFBasObj s)
		{
			int t = 0;

			if (s is ImGearPDFBasFixed)
			{
				t = ((ImGearPDFBasFixed)s).Value;
			}
			else if (s is ImGearPDFBasInt)
			{
				t = ((ImGearPDFBasInt)s).Value;
				t = ImGearPDF.IntToFixed(t);
			}
			else
			{
				ImGearException.ThrowError(ImGearErrorCodes.INT_BAD_DATA_FORMAT, ResourceStrings.Gv());
			}

			return t;
		}

		/// <summary>
		/// Reads the four numbers under the ResourceStrings.eU() key as x1, y1, x2, y2, each fixed
		/// or integer. Example: t.Left 0, t.Top 792 and entry [100 700 200 650] give (100,92) and
		/// (200,142).
		/// </summary>
		private ImGearARTXMLpoint[] ReadLinePoints(ImGearPDFBasDict s, ImGearPDFFixedRect t)
		{
			ImGearARTXMLpoint[] x = new ImGearARTXMLpoint[2];
			ImGearPDFBasObj u = s.Get(new ImGearPDFAtom(ResourceStrings.eU()));
			ImGearPDFBasArray v = (ImGearPDFBasArray)u;

			x[0] = new ImGearARTXMLpoint();
			x[0].X = ImGearPDF.FixedRoundToInt(this.ReadFixedOrInt(v.Get(0)) - t.Left);
			x[0].Y = ImGearPDF.FixedRoundToInt(t.Top - this.ReadFixedOrInt(v.Get(1)));
			x[1] = new ImGearARTXMLpoint();
			x[1].X = ImGearPDF.FixedRoundToInt(this.ReadFixedOrInt(v.Get(2)) - t.Left);
			x[1].Y = ImGearPDF.FixedRoundToInt(t.Top - this.ReadFixedOrInt(v.Get(3)));
			u.Dispose();
			return x;
		}

		/// <summary>
		/// Reverse of ReadLinePoints, using the first two points. Null writes nothing.
		/// </summary>
		private void WriteLinePointsFixed(ImGearPDFBasDict s, ImGearARTXMLpoint[] t, int u)
		{
			if (t == null)
			{
				return;
			}

			Rotation v = OrientationHelper.SubtractAngle(this.GetPageRotation(), OrientationHelper.ToPageRotation(u, true));
			ImGearPDFFixedPoint x = new ImGearPDFFixedPoint();
			ImGearPDFFixedPoint z = new ImGearPDFFixedPoint();

			x.H = this.CropBox.Left + ImGearPDF.IntToFixed(t[0].X);
			z.H = this.CropBox.Left + ImGearPDF.IntToFixed(t[1].X);

			if (v == Rotation.Deg90 || v == Rotation.Deg270)
			{
				x.V = this.CropBox.Right - ImGearPDF.IntToFixed(t[0].Y);
				z.V = this.CropBox.Right - ImGearPDF.IntToFixed(t[1].Y);
			}
			else
			{
				x.V = this.CropBox.Top - ImGearPDF.IntToFixed(t[0].Y);
				z.V = this.CropBox.Top - ImGearPDF.IntToFixed(t[1].Y);
			}

			x = OrientationHelper.RotatePoint(x, v, this.MediaBox);
			z = OrientationHelper.RotatePoint(z, v, this.MediaBox);

			ImGearPDFBasArray aa = new ImGearPDFBasArray(document, false, 4);
			aa.PutFixed(0, false, x.H);
			aa.PutFixed(1, false, x.V);
			aa.PutFixed(2, false, z.H);
			aa.PutFixed(3, false, z.V);

			s.Put(new ImGearPDFAtom(ResourceStrings.eU()), aa);
			aa.Dispose();
		}

		/// <summary>
		/// Same per-point conversion as WriteLinePointsFixed for every point, flattened to X/Y
		/// pairs under the ResourceStrings.GW() key. Null writes nothing; an empty array writes an
		/// empty entry.
		/// </summary>
		private void WritePolylinePoints(ImGearPDFBasDict s, ImGearARTXMLpoint[] t, int u)
		{
			if (t == null)
			{
				return;
			}

			Rotation v = OrientationHelper.SubtractAngle(this.GetPageRotation(), OrientationHelper.ToPageRotation(u, true));
			ImGearPDFBasArray x = new ImGearPDFBasArray(document, false, (uint)t.Length * 2);

			for (int z = 0; z < t.Length; z++)
			{
				ImGearPDFFixedPoint aa = new ImGearPDFFixedPoint();
				aa.H = this.CropBox.Left + ImGearPDF.IntToFixed(t[z].X);

				if (v == Rotation.Deg90 || v == Rotation.Deg270)
				{
					aa.V = this.CropBox.Right - ImGearPDF.IntToFixed(t[z].Y);
				}
				else
				{
					aa.V = this.CropBox.Top - ImGearPDF.IntToFixed(t[z].Y);
				}

				aa = OrientationHelper.RotatePoint(aa, v, this.MediaBox);
				x.PutFixed(z * 2, false, aa.H);
				x.PutFixed(z * 2 + 1, false, aa.V);
			}

			s.Put(new ImGearPDFAtom(ResourceStrings.GW()), x);
			x.Dispose();
		}

		/// <summary>
		/// Reverse of WritePolylinePoints; each element is cast to fixed, and an odd trailing
		/// element is ignored by the Length / 2 count.
		/// </summary>
		private ImGearARTXMLpoint[] ReadPolylinePoints(ImGearPDFBasDict s, ImGearPDFFixedRect t)
		{
			ImGearPDFBasObj u = s.Get(new ImGearPDFAtom(ResourceStrings.GW()));
			ImGearPDFBasArray v = (ImGearPDFBasArray)u;
			ImGearARTXMLpoint[] x = new ImGearARTXMLpoint[v.Length / 2];

			for (uint z = 0; z < x.Length; z++)
			{
				x[z] = new ImGearARTXMLpoint();
				x[z].X = ImGearPDF.FixedRoundToInt(((ImGearPDFBasFixed)v.Get(z * 2)).Value - t.Left);
				x[z].Y = ImGearPDF.FixedRoundToInt(t.Top - ((ImGearPDFBasFixed)v.Get(z * 2 + 1)).Value);
			}

			u.Dispose();
			return x;
		}

		/// <summary>
		/// t picks the entry in the ResourceStrings.GV() array, index 0 for the start and 1 for the
		/// end, matching WriteLineEndings. The angle defaults to 30 and the length to 9 times u, so
		/// u 2 gives 18. Type keeps its default when the entry is missing or the name is unmatched.
		/// </summary>
		private ImGearARTXMLhead ReadLineEndings(ImGearPDFBasDict s, uint t, int u)
		{
			ImGearARTXMLhead v = new ImGearARTXMLhead();
			v.Angle = 30;
			v.Length = u * 9;

			if (s.Known(new ImGearPDFAtom(ResourceStrings.GV())))
			{
				ImGearPDFBasObj x = s.Get(new ImGearPDFAtom(ResourceStrings.GV()));
				string z = ((ImGearPDFBasName)((ImGearPDFBasArray)x).Get(t)).Value.String;

				if(z != null)
				{
					// Names are sorted by length, and six-character names by their first
					// character, before the exact comparison. A name of any other length never
					// matches.
					switch (z.Length)
					{
						case 6:
							switch (z[0])
							{
								case 'C':
									if (z == ResourceStrings.fh())
									{
										v.Type = (int)ImGearARTXMLheadType.HEAD_CLOUD;
									}
									break;
								case 'S':
									if (z == ResourceStrings.fH())
									{
										v.Type = (int)ImGearARTXMLheadType.HEAD_REDLINE_RECTANGLE;
									}
									break;
							}

							break;
						case 9:
							if(z == ResourceStrings.Gi()) 
							{
								v.Type = (int)ImGearARTXMLheadType.HEAD_CLASSICAL;
							}
							break;
						case 11:
							if (z == ResourceStrings.GJ())
							{
								v.Type = (int)ImGearARTXMLheadType.HEAD_ARROW;
							}
							break;
						case 4:
							if (z == ResourceStrings.GI())
							{
								v.Type = (int)ImGearARTXMLheadType.HEAD_REDLINE_LINE;
							}
							break;
						case 7:
							if (z == ResourceStrings.Gw())
							{
								v.Type = (int)ImGearARTXMLheadType.HEAD_DIAMOND;
							}
							break;
						case 5:
							if (z == ResourceStrings.GX())
							{
								v.Type = (int)ImGearARTXMLheadType.HEAD_REDLINE_ELLIPSE;
							}
							break;
					}
				}

				x.Dispose();
			}

			return v;
		}

		/// <summary>
		/// Null and unlisted types, including HEAD_REDLINE_LINE, map to the ResourceStrings.GI()
		/// name. STYLED shares ARROW's name and X shares CLASSICAL's, so reading back yields ARROW
		/// or CLASSICAL.
		/// </summary>
		private ImGearPDFAtom EndingToAtom(ImGearARTXMLhead s)
		{
			if (s == null)
			{
				return new ImGearPDFAtom(ResourceStrings.GI());
			}

			switch (s.Type)
			{
				case (int)ImGearARTXMLheadType.HEAD_CLASSICAL:
					return new ImGearPDFAtom(ResourceStrings.Gi());
				case (int)ImGearARTXMLheadType.HEAD_ARROW:
					return new ImGearPDFAtom(ResourceStrings.GJ());
				case (int)ImGearARTXMLheadType.HEAD_STYLED:
					return new ImGearPDFAtom(ResourceStrings.GJ());
				case (int)ImGearARTXMLheadType.HEAD_X:
					return new ImGearPDFAtom(ResourceStrings.Gi());
				case (int)ImGearARTXMLheadType.HEAD_REDLINE_RECTANGLE:
					return new ImGearPDFAtom(ResourceStrings.fH());
				case (int)ImGearARTXMLheadType.HEAD_DIAMOND:
					return new ImGearPDFAtom(ResourceStrings.Gw());
				case (int)ImGearARTXMLheadType.HEAD_CLOUD:
					return new ImGearPDFAtom(ResourceStrings.fh());
				case (int)ImGearARTXMLheadType.HEAD_REDLINE_ELLIPSE:
					return new ImGearPDFAtom(ResourceStrings.GX());
				default:
					return new ImGearPDFAtom(ResourceStrings.GI());
			}
		}

		/// <summary>
		/// Writes the two-name array, start then end, only when at least one end differs from the
		/// ResourceStrings.GI() name; otherwise the dictionary is left without that entry.
		/// </summary>
		private void WriteLineEndings(ImGearPDFBasDict s, ImGearARTXMLhead t, ImGearARTXMLhead u)
		{
			ImGearPDFAtom v = EndingToAtom(t);
			ImGearPDFAtom x = EndingToAtom(u);
			if (v.String != ResourceStrings.GI() || x.String != ResourceStrings.GI())
			{
				ImGearPDFBasArray z = new ImGearPDFBasArray(document, false, 2);
				z.PutName(0, false, v);
				z.PutName(1, false, x);
				s.Put(new ImGearPDFAtom(ResourceStrings.GV()), z);
				z.Dispose();
			}
		}

		/// <summary>
		/// With the ResourceStrings.Gx() entry, its string is read as an XML fragment while z holds
		/// a stack of styled runs. The GY() element starts a run from ReadTextValue; Gy() and gA()
		/// clone the top and apply their style attribute. GZ() clones and adds 1 to Font.Style,
		/// Gz() adds 2. Each text node becomes a clone of the top run, merged into the previous
		/// output run when styles match. Without the entry a single run with ReadTextValue text is
		/// returned.
		/// </summary>
		private ArrayList ParseRichTextRuns(ImGearPDFBasDict s)
		{
			ArrayList t = new ArrayList();
			if (s.Known(new ImGearPDFAtom(ResourceStrings.Gx())))
			{
				ImGearPDFBasString ak = (ImGearPDFBasString)s.Get(new ImGearPDFAtom(ResourceStrings.Gx()));
				XmlNamespaceManager u = new XmlNamespaceManager(new NameTable());
				XmlParserContext v = new XmlParserContext(null, u, null, XmlSpace.None, System.Text.Encoding.ASCII);
				XmlTextReader x = new XmlTextReader(ak.Value, XmlNodeType.Element, v);
				// With no resolver, the reader does not fetch external DTDs or entities named in
				// the string.
				x.XmlResolver = null;
				ArrayList z = new ArrayList();
				StyledTextRun aa = null;
				while (x.Read())
				{
					StyledTextRun ab;
					StyledTextRun ac;
					StyledTextRun ad;
					StyledTextRun ae;
					StyledTextRun af;
					string ag;
					if (x.IsStartElement())
					{
						ag = x.Name;
						if (ag == ResourceStrings.GY())
						{
							ab = new StyledTextRun(this.ReadTextValue(s));
							ab.ParseStyle(x.GetAttribute(ResourceStrings.ga()));
							z.Add(ab);
							aa = ab;
						}
						else if (ag == ResourceStrings.Gy())
						{
							// Cloning the top run needs an enclosing element already on the stack;
							// with an empty stack the index access throws.
							ac = ((StyledTextRun)z[z.Count - 1]).Clone();
							ac.ParseStyle(x.GetAttribute(ResourceStrings.ga()));
							z.Add(ac);
							aa = ac;
						}
						else if (ag == ResourceStrings.GZ())
						{
							ad = ((StyledTextRun)z[z.Count - 1]).Clone();
							ad.Font.Style++;
							z.Add(ad);
							aa = ad;
						}
						else if (ag == ResourceStrings.Gz())
						{
							ae = ((StyledTextRun)z[z.Count - 1]).Clone();
							ae.Font.Style += 2;
							z.Add(ae);
							aa = ae;
						}
						else if (ag == ResourceStrings.gA())
						{
							af = ((StyledTextRun)z[z.Count - 1]).Clone();
							af.ParseStyle(x.GetAttribute(ResourceStrings.ga()));
							z.Add(af);
							aa = af;
						}
					}
					else if (x.HasValue && z.Count > 0)
					{
						StyledTextRun ah = ((StyledTextRun)z[z.Count - 1]).Clone();
						// Sets the text on a copy of the stack's run, so the output run stays
						// separate from the base that later children clone.
						ah.Text = x.Value;
						if (t.Count > 0)
						{
							StyledTextRun ai = (StyledTextRun)t[t.Count - 1];
							if (ai.SameStyleAs(ah))
							{
								ai.Text += ah.Text;
								continue;
							}
						}
						t.Add(ah);
					}
					else
					{
						// Non-start nodes without a value, such as end elements, pop the stack
						// only for the five handled names, so unknown tags neither push nor pop.
						ag = x.Name;
						if (ag == ResourceStrings.GY() || ag == ResourceStrings.Gy()
							|| ag == ResourceStrings.GZ() || ag == ResourceStrings.Gz()
							|| ag == ResourceStrings.gA())
						{
							z.RemoveAt(z.Count - 1);
						}
					}
				}

				x.Close();

				// When the markup held no text, the last run created is returned alone, so its
				// style is not lost.
				if (t.Count == 0 && aa != null)
				{
					t.Add(aa);
				}
			}
			else
			{
				StyledTextRun aj = new StyledTextRun(this.ReadTextValue(s));
				t.Add(aj);
			}

			return t;
		}

		/// <summary>
		/// Encodes the string as UTF-16 and converts it to ASCII; characters outside ASCII become
		/// '?' under the default replacement, so "café" becomes "caf?".
		/// </summary>
		private string ConvertUnicodeToAscii(string s)
		{
			Encoding t = System.Text.Encoding.ASCII;
			Encoding x = System.Text.Encoding.Unicode;
			byte[] u = x.GetBytes(s);
			byte[] v = System.Text.Encoding.Convert(x, t, u);
			return t.GetString(v);
		}
	}
}
