/*
 * Converts annotation geometry and rich text between PDF dictionary entries and ART XML mark
 * objects, and wraps a few native calls on S. The reading methods (WEB, AFB, DFB, EFB, HFB) turn
 * fixed-point PDF values into integer points relative to a rectangle: x minus rect.Left, and
 * rect.Top minus y. The writing methods (VEB, YEB, BFB, CFB, GFB, JFB) go the other way. They add
 * RAB.Left, subtract from RAB.Top or RAB.Right depending on the mode derived from OAB and the
 * angle, and then pass each point through GPC.B. Text is carried as HPC runs between an XML markup
 * string (HFB and JFB) and RTF (KFB and LFB). The public methods follow most native calls with
 * this.ER(false) and send any exception to DR.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Text;
using System.Windows.Forms;
using System.Xml;
using ImageGear.ART.XML;
using ImageGear.Core;
using ImageGear.Formats.PDF;
using ImageGear.Formats.PDF.Forms;

namespace A
{
	internal partial class SPC : ImGearPDFObject
	{
		/// <summary>
		/// Writes rect into the dictionary as a four-element array under key CVC.B(3976), in the
		/// order left, top, right, bottom. Each fixed value is rounded to an integer, and each
		/// integer wrapper is disposed once it has been put into the array.
		/// </summary>
		private void VEB(ImGearPDFBasDict dict, ImGearPDFFixedRect rect)
		{
			ImGearPDFBasArray imGearPDFBasArray = new ImGearPDFBasArray(Z, false, 4u);
			try
			{
				ImGearPDFBasInt imGearPDFBasInt = new ImGearPDFBasInt(Z, false, ImGearPDF.FixedRoundToInt(rect.Left));
				try
				{
					imGearPDFBasArray.Put(0, imGearPDFBasInt);
				}
				finally
				{
					if (imGearPDFBasInt != null)
					{
						((IDisposable)imGearPDFBasInt).Dispose();
					}
				}
				using (ImGearPDFBasInt imGearPDFBasInt2 = new ImGearPDFBasInt(Z, false, ImGearPDF.FixedRoundToInt(rect.Top)))
				{
					imGearPDFBasArray.Put(1, imGearPDFBasInt2);
				}
				using (ImGearPDFBasInt imGearPDFBasInt3 = new ImGearPDFBasInt(Z, false, ImGearPDF.FixedRoundToInt(rect.Right)))
				{
					imGearPDFBasArray.Put(2, imGearPDFBasInt3);
				}
				using (ImGearPDFBasInt imGearPDFBasInt4 = new ImGearPDFBasInt(Z, false, ImGearPDF.FixedRoundToInt(rect.Bottom)))
				{
					imGearPDFBasArray.Put(3, imGearPDFBasInt4);
				}
				// The array is placed in the dictionary before the finally block disposes the
				// local array wrapper.
				dict.Put(new ImGearPDFAtom(CVC.B(3976)), imGearPDFBasArray);
			}
			finally
			{
				if (imGearPDFBasArray != null)
				{
					((IDisposable)imGearPDFBasArray).Dispose();
				}
			}
		}

		/// <summary>
		/// Returns null when key CVC.B(3985) is absent. Otherwise it reads a flat array of fixed
		/// x,y pairs, makes each pair relative to rect, and places the callout at the first point
		/// measured from xmlRect. Example: rect.Left=100 and rect.Top=500, with the pair (150,420),
		/// gives the point (50,80); with xmlRect at (40,60) the callout is (10,20).
		/// </summary>
		private ImGearARTXMLcallout WEB(ImGearPDFBasDict dict, ImGearPDFFixedRect rect, ImGearARTXMLrect xmlRect)
		{
			ImGearARTXMLcallout imGearARTXMLcallout = null;
			if (dict.Known(new ImGearPDFAtom(CVC.B(3985))))
			{
				imGearARTXMLcallout = new ImGearARTXMLcallout();
				ImGearPDFBasObj imGearPDFBasObj = dict.Get(new ImGearPDFAtom(CVC.B(3985)));
				ImGearPDFBasArray imGearPDFBasArray = (ImGearPDFBasArray)(object)imGearPDFBasObj;
				// Length/2 drops a trailing unpaired element. An array with fewer than two entries
				// gives an empty result, and the array[0] read below then throws.
				ImGearARTXMLpoint[] array = new ImGearARTXMLpoint[imGearPDFBasArray.Length / 2];
				for (uint i = 0u; i < array.Length; i++)
				{
					array[i] = new ImGearARTXMLpoint();
					// Each element is cast straight to a fixed value, so integer entries are not
					// accepted here as they are through ZEB in AFB.
					array[i].X = ImGearPDF.FixedRoundToInt(((ImGearPDFBasFixed)(object)imGearPDFBasArray.Get(i * 2)).Value - rect.Left);
					array[i].Y = ImGearPDF.FixedRoundToInt(rect.Top - ((ImGearPDFBasFixed)(object)imGearPDFBasArray.Get(i * 2 + 1)).Value);
				}
				imGearPDFBasObj.Dispose();
				imGearARTXMLcallout.Type = 0;
				// Only the first point decides the callout position; the remaining points are read
				// but not kept.
				imGearARTXMLcallout.X = array[0].X - xmlRect.X;
				imGearARTXMLcallout.Y = array[0].Y - xmlRect.Y;
				imGearARTXMLcallout.Line = null;
			}
			return imGearARTXMLcallout;
		}

		/// <summary>
		/// Picks the anchor on xmlRect's border that is nearest to the callout. The eight
		/// candidates sit at the quarter and three-quarter marks of the top, bottom, left and right
		/// edges.
		/// </summary>
		private ImGearARTXMLpoint XEB(ImGearARTXMLcallout callout, ImGearARTXMLrect rect)
		{
			ImGearARTXMLpoint[] array = new ImGearARTXMLpoint[8]
			{
				new ImGearARTXMLpoint
				{
					// Integer division rounds down, so for Width=10 the three-quarter mark is
					// 5+2=7, not 7.5.
					X = rect.X + rect.Width / 4,
					Y = rect.Y
				},
				new ImGearARTXMLpoint
				{
					X = rect.X + rect.Width / 2 + rect.Width / 4,
					Y = rect.Y
				},
				new ImGearARTXMLpoint
				{
					X = rect.X + rect.Width / 4,
					Y = rect.Y + rect.Height
				},
				new ImGearARTXMLpoint
				{
					X = rect.X + rect.Width / 2 + rect.Width / 4,
					Y = rect.Y + rect.Height
				},
				new ImGearARTXMLpoint
				{
					X = rect.X,
					Y = rect.Y + rect.Height / 4
				},
				new ImGearARTXMLpoint
				{
					X = rect.X,
					Y = rect.Y + rect.Height / 2 + rect.Height / 4
				},
				new ImGearARTXMLpoint
				{
					X = rect.X + rect.Width,
					Y = rect.Y + rect.Height / 4
				},
				new ImGearARTXMLpoint
				{
					X = rect.X + rect.Width,
					Y = rect.Y + rect.Height / 2 + rect.Height / 4
				}
			};
			int nearestX = 0;
			int nearestY = 0;
			// The callout is stored relative to rect, so rect.X and rect.Y are added back to
			// compare it in the same space as the candidates.
			int targetX = callout.X + rect.X;
			int targetY = callout.Y + rect.Y;
			// Squared distances are compared, and a strict less-than keeps the earlier candidate
			// on a tie. Example: rect (0,0,100,40) and callout (120,10) give 400 for the
			// right-edge point (100,10) and 2125 for the top point (75,0), so (100,10) wins.
			double minDistance = double.MaxValue;
			ImGearARTXMLpoint[] candidates = array;
			foreach (ImGearARTXMLpoint imGearARTXMLpoint in candidates)
			{
				double dx = Math.Abs(targetX - imGearARTXMLpoint.X);
				double dy = Math.Abs(targetY - imGearARTXMLpoint.Y);
				double distance = dx * dx + dy * dy;
				if (distance < minDistance)
				{
					minDistance = distance;
					nearestX = imGearARTXMLpoint.X;
					nearestY = imGearARTXMLpoint.Y;
				}
			}
			return new ImGearARTXMLpoint
			{
				X = nearestX,
				Y = nearestY
			};
		}

		/// <summary>
		/// Writes the leader line for a callout and does nothing when callout is null. The line
		/// runs from the callout point to the XEB anchor. It is stored in PDF space under
		/// CVC.B(3985), the key WEB reads, and its drawing commands are appended to the caller's
		/// content through the ref parameter.
		/// </summary>
		private void YEB(ImGearPDFBasDict dict, ImGearARTTextXML textMark, ImGearARTXMLcallout callout, int angle, ImGearARTXMLrect xmlRect, ImGearPDFFixedRect bounds, ref string content)
		{
			if (callout == null)
			{
				return;
			}
			int startX = callout.X + xmlRect.X;
			int startY = callout.Y + xmlRect.Y;
			int borderWidth = 0;
			if (textMark.Border != null)
			{
				borderWidth = textMark.Border.Width;
			}
			// The same mode derivation is used in BFB and CFB, so all three writers map points
			// identically.
			TQC mode = GPC.A(OAB, GPC.C(angle, true));
			ImGearARTXMLpoint[] array = null;
			if (array == null)
			{
				// Two points: the callout position in xmlRect space, then the border anchor chosen
				// by XEB.
				array = new ImGearARTXMLpoint[2];
				array[0] = new ImGearARTXMLpoint
				{
					X = startX,
					Y = startY
				};
				array[1] = XEB(callout, xmlRect);
			}
			RPC path = new RPC();
			using (ImGearPDFBasArray imGearPDFBasArray = new ImGearPDFBasArray(Z, false, (uint)(array.Length * 2)))
			{
				for (int i = 0; i < array.Length; i++)
				{
					ImGearPDFFixedPoint imGearPDFFixedPoint = default(ImGearPDFFixedPoint);
					imGearPDFFixedPoint.H = RAB.Left + ImGearPDF.IntToFixed(array[i].X);
					// In modes TQC.B and TQC.D the Y value is measured down from RAB.Right instead
					// of RAB.Top, before GPC.B applies the mode with UAB.
					if (mode == TQC.B || mode == TQC.D)
					{
						imGearPDFFixedPoint.V = RAB.Right - ImGearPDF.IntToFixed(array[i].Y);
					}
					else
					{
						imGearPDFFixedPoint.V = RAB.Top - ImGearPDF.IntToFixed(array[i].Y);
					}
					imGearPDFFixedPoint = GPC.B(imGearPDFFixedPoint, mode, UAB);
					imGearPDFBasArray.PutFixed(i * 2, false, imGearPDFFixedPoint.H);
					imGearPDFBasArray.PutFixed(i * 2 + 1, false, imGearPDFFixedPoint.V);
					double x = ImGearPDF.FixedToDouble(imGearPDFFixedPoint.H);
					double y = ImGearPDF.FixedToDouble(imGearPDFFixedPoint.V);
					// FDB receives every transformed point with the border width. It is called
					// before the path is extended by that point.
					FDB(bounds, borderWidth, x, y);
					// The first point opens the path through B, and each later point continues it
					// through C.
					if (i == 0)
					{
						RPC started = path.B(x, y);
					}
					else
					{
						RPC extended = path.C(x, y);
					}
				}
				dict.Put(new ImGearPDFAtom(CVC.B(3985)), imGearPDFBasArray);
			}
			// The path text from D().E() is concatenated onto content, so earlier content is kept.
			content += path.D().E();
			using (ImGearPDFBasArray imGearPDFBasArray2 = new ImGearPDFBasArray(Z, false, 4u))
			{
				// Each side defaults to half the border width. A side grows only when the callout
				// start lies outside xmlRect on that side. Example: xmlRect.X=40, startX=10 and
				// border 2 give left = 30 - 1 = 29, while right stays 1.
				double left = borderWidth / 2f;
				double top = borderWidth / 2f;
				double right = borderWidth / 2f;
				double bottom = borderWidth / 2f;
				// The else-if means at most one of left or right, and one of top or bottom, can
				// change. A start inside the rectangle keeps all four sides at the default.
				if (startX < xmlRect.X)
				{
					left = xmlRect.X - startX - borderWidth / 2f;
				}
				else if (startX > xmlRect.X + xmlRect.Width)
				{
					right = startX - xmlRect.X - xmlRect.Width - borderWidth / 2f;
				}
				if (startY < xmlRect.Y)
				{
					top = xmlRect.Y - startY - borderWidth / 2f;
				}
				else if (startY > xmlRect.Y + xmlRect.Height)
				{
					bottom = startY - xmlRect.Y - xmlRect.Height - borderWidth / 2f;
				}
				imGearPDFBasArray2.PutFixed(0, false, ImGearPDF.DoubleToFixed(left));
				imGearPDFBasArray2.PutFixed(1, false, ImGearPDF.DoubleToFixed(top));
				imGearPDFBasArray2.PutFixed(2, false, ImGearPDF.DoubleToFixed(right));
				imGearPDFBasArray2.PutFixed(3, false, ImGearPDF.DoubleToFixed(bottom));
				dict.Put(new ImGearPDFAtom(CVC.B(3971)), imGearPDFBasArray2);
			}
			// Key CVC.B(4026) gets the single name CVC.B(3660); FFB also returns that name for a
			// missing or unknown head.
			dict.PutName(new ImGearPDFAtom(CVC.B(3990)), false, new ImGearPDFAtom(CVC.B(3995)));
			dict.PutName(new ImGearPDFAtom(CVC.B(4026)), false, new ImGearPDFAtom(CVC.B(3660)));
		}

		/// <summary>
		/// Returns a PDF value as a fixed-point number. A fixed value passes through unchanged, an
		/// integer is converted with IntToFixed, and any other type goes to ThrowError with
		/// GeneralFailure.
		/// </summary>
		private int ZEB(ImGearPDFBasObj value)
		{
			int result = 0;
			if (value is ImGearPDFBasFixed)
			{
				result = ((ImGearPDFBasFixed)(object)value).Value;
			}
			else if (value is ImGearPDFBasInt)
			{
				result = ((ImGearPDFBasInt)(object)value).Value;
				result = ImGearPDF.IntToFixed(result);
			}
			else
			{
				ImGearException.ThrowError(ImGearErrorCodes.GeneralFailure, CVC.B(4031));
			}
			return result;
		}

		/// <summary>
		/// Reads the four-entry array under CVC.B(3817) as two points relative to rect, accepting
		/// integer or fixed entries through ZEB. Example: Left=100, Top=500 and [110,480,200,300]
		/// give (10,20) and (100,200). BFB writes the same key in the reverse direction.
		/// </summary>
		private ImGearARTXMLpoint[] AFB(ImGearPDFBasDict dict, ImGearPDFFixedRect rect)
		{
			ImGearARTXMLpoint[] array = new ImGearARTXMLpoint[2];
			ImGearPDFBasObj imGearPDFBasObj = dict.Get(new ImGearPDFAtom(CVC.B(3817)));
			ImGearPDFBasArray imGearPDFBasArray = (ImGearPDFBasArray)(object)imGearPDFBasObj;
			array[0] = new ImGearARTXMLpoint();
			array[0].X = ImGearPDF.FixedRoundToInt(ZEB(imGearPDFBasArray.Get(0u)) - rect.Left);
			array[0].Y = ImGearPDF.FixedRoundToInt(rect.Top - ZEB(imGearPDFBasArray.Get(1u)));
			array[1] = new ImGearARTXMLpoint();
			array[1].X = ImGearPDF.FixedRoundToInt(ZEB(imGearPDFBasArray.Get(2u)) - rect.Left);
			array[1].Y = ImGearPDF.FixedRoundToInt(rect.Top - ZEB(imGearPDFBasArray.Get(3u)));
			imGearPDFBasObj.Dispose();
			return array;
		}

		/// <summary>
		/// Does the reverse of AFB for two points. Only points[0] and points[1] are used, and a
		/// null array leaves the dictionary unchanged.
		/// </summary>
		private void BFB(ImGearPDFBasDict dict, ImGearARTXMLpoint[] points, int angle)
		{
			if (points == null)
			{
				return;
			}
			TQC mode = GPC.A(OAB, GPC.C(angle, true));
			ImGearPDFFixedPoint iA = default(ImGearPDFFixedPoint);
			ImGearPDFFixedPoint iB = default(ImGearPDFFixedPoint);
			iA.H = RAB.Left + ImGearPDF.IntToFixed(points[0].X);
			iB.H = RAB.Left + ImGearPDF.IntToFixed(points[1].X);
			if (mode == TQC.B || mode == TQC.D)
			{
				iA.V = RAB.Right - ImGearPDF.IntToFixed(points[0].Y);
				iB.V = RAB.Right - ImGearPDF.IntToFixed(points[1].Y);
			}
			else
			{
				iA.V = RAB.Top - ImGearPDF.IntToFixed(points[0].Y);
				iB.V = RAB.Top - ImGearPDF.IntToFixed(points[1].Y);
			}
			iA = GPC.B(iA, mode, UAB);
			iB = GPC.B(iB, mode, UAB);
			ImGearPDFBasArray imGearPDFBasArray = new ImGearPDFBasArray(Z, false, 4u);
			imGearPDFBasArray.PutFixed(0, false, iA.H);
			imGearPDFBasArray.PutFixed(1, false, iA.V);
			imGearPDFBasArray.PutFixed(2, false, iB.H);
			imGearPDFBasArray.PutFixed(3, false, iB.V);
			dict.Put(new ImGearPDFAtom(CVC.B(3817)), imGearPDFBasArray);
			imGearPDFBasArray.Dispose();
		}

		/// <summary>
		/// Works like BFB for any number of points, stored as x,y pairs under CVC.B(4088), the key
		/// DFB reads. An empty array writes an empty PDF array.
		/// </summary>
		private void CFB(ImGearPDFBasDict dict, ImGearARTXMLpoint[] points, int angle)
		{
			if (points == null)
			{
				return;
			}
			TQC mode = GPC.A(OAB, GPC.C(angle, true));
			ImGearPDFBasArray imGearPDFBasArray = new ImGearPDFBasArray(Z, false, (uint)(points.Length * 2));
			for (int i = 0; i < points.Length; i++)
			{
				ImGearPDFFixedPoint imGearPDFFixedPoint = default(ImGearPDFFixedPoint);
				imGearPDFFixedPoint.H = RAB.Left + ImGearPDF.IntToFixed(points[i].X);
				if (mode == TQC.B || mode == TQC.D)
				{
					imGearPDFFixedPoint.V = RAB.Right - ImGearPDF.IntToFixed(points[i].Y);
				}
				else
				{
					imGearPDFFixedPoint.V = RAB.Top - ImGearPDF.IntToFixed(points[i].Y);
				}
				imGearPDFFixedPoint = GPC.B(imGearPDFFixedPoint, mode, UAB);
				imGearPDFBasArray.PutFixed(i * 2, false, imGearPDFFixedPoint.H);
				imGearPDFBasArray.PutFixed(i * 2 + 1, false, imGearPDFFixedPoint.V);
			}
			dict.Put(new ImGearPDFAtom(CVC.B(4088)), imGearPDFBasArray);
			imGearPDFBasArray.Dispose();
		}

		/// <summary>
		/// Reads back the pairs that CFB writes under CVC.B(4088). Entries must be fixed values,
		/// and an odd trailing entry is ignored.
		/// </summary>
		private ImGearARTXMLpoint[] DFB(ImGearPDFBasDict dict, ImGearPDFFixedRect rect)
		{
			ImGearPDFBasObj imGearPDFBasObj = dict.Get(new ImGearPDFAtom(CVC.B(4088)));
			ImGearPDFBasArray imGearPDFBasArray = (ImGearPDFBasArray)(object)imGearPDFBasObj;
			ImGearARTXMLpoint[] array = new ImGearARTXMLpoint[imGearPDFBasArray.Length / 2];
			for (uint i = 0u; i < array.Length; i++)
			{
				array[i] = new ImGearARTXMLpoint();
				array[i].X = ImGearPDF.FixedRoundToInt(((ImGearPDFBasFixed)(object)imGearPDFBasArray.Get(i * 2)).Value - rect.Left);
				array[i].Y = ImGearPDF.FixedRoundToInt(rect.Top - ((ImGearPDFBasFixed)(object)imGearPDFBasArray.Get(i * 2 + 1)).Value);
			}
			imGearPDFBasObj.Dispose();
			return array;
		}

		/// <summary>
		/// Builds a line head with angle BB and a length of nine times lineWidth (for example,
		/// width 2 gives 18). When key CVC.B(4026) exists, the name at index is mapped to a type.
		/// </summary>
		private ImGearARTXMLhead EFB(ImGearPDFBasDict dict, uint index, int lineWidth)
		{
			ImGearARTXMLhead imGearARTXMLhead = new ImGearARTXMLhead();
			imGearARTXMLhead.Angle = BB;
			imGearARTXMLhead.Length = lineWidth * 9;
			if (dict.Known(new ImGearPDFAtom(CVC.B(4026))))
			{
				ImGearPDFBasObj imGearPDFBasObj = dict.Get(new ImGearPDFAtom(CVC.B(4026)));
				string @string = ((ImGearPDFBasName)(object)((ImGearPDFBasArray)(object)imGearPDFBasObj).Get(index)).Value.String;
				// Known names map to types 0, 1, 4, 5, 6, 7 and 8. An unrecognized name leaves
				// Type at its default value.
				if (@string == CVC.B(3669))
				{
					imGearARTXMLhead.Type = 0;
				}
				else if (@string == CVC.B(3688))
				{
					imGearARTXMLhead.Type = 1;
				}
				else if (@string == CVC.B(3660))
				{
					imGearARTXMLhead.Type = 4;
				}
				else if (@string == CVC.B(2558))
				{
					imGearARTXMLhead.Type = 5;
				}
				else if (@string == CVC.B(4105))
				{
					imGearARTXMLhead.Type = 6;
				}
				else if (@string == CVC.B(2571))
				{
					imGearARTXMLhead.Type = 7;
				}
				else if (@string == CVC.B(4120))
				{
					imGearARTXMLhead.Type = 8;
				}
				imGearPDFBasObj.Dispose();
			}
			return imGearARTXMLhead;
		}

		/// <summary>
		/// Maps a head type to its PDF name; a null head or any type not listed gets CVC.B(3660).
		/// </summary>
		private ImGearPDFAtom FFB(ImGearARTXMLhead head)
		{
			if (head == null)
			{
				return new ImGearPDFAtom(CVC.B(3660));
			}
			switch (head.Type)
			{
			case 0:
				return new ImGearPDFAtom(CVC.B(3669));
			case 1:
				return new ImGearPDFAtom(CVC.B(3688));
			// Types 2 and 3 share names with types 1 and 0, so after a round trip through EFB they
			// come back as 1 and 0.
			case 2:
				return new ImGearPDFAtom(CVC.B(3688));
			case 3:
				return new ImGearPDFAtom(CVC.B(3669));
			case 5:
				return new ImGearPDFAtom(CVC.B(2558));
			case 6:
				return new ImGearPDFAtom(CVC.B(4105));
			case 7:
				return new ImGearPDFAtom(CVC.B(2571));
			case 8:
				return new ImGearPDFAtom(CVC.B(4120));
			default:
				return new ImGearPDFAtom(CVC.B(3660));
			}
		}

		/// <summary>
		/// Writes the start and end names as a two-entry array only when at least one differs from
		/// CVC.B(3660). When both are the default, any existing entry under that key is left as it
		/// is.
		/// </summary>
		private void GFB(ImGearPDFBasDict dict, ImGearARTXMLhead startHead, ImGearARTXMLhead endHead)
		{
			ImGearPDFAtom iGearPDFAtom = FFB(startHead);
			ImGearPDFAtom iGearPDFAtom2 = FFB(endHead);
			if (iGearPDFAtom.String != CVC.B(3660) || iGearPDFAtom2.String != CVC.B(3660))
			{
				ImGearPDFBasArray imGearPDFBasArray = new ImGearPDFBasArray(Z, false, 2u);
				imGearPDFBasArray.PutName(0, false, iGearPDFAtom);
				imGearPDFBasArray.PutName(1, false, iGearPDFAtom2);
				dict.Put(new ImGearPDFAtom(CVC.B(4026)), imGearPDFBasArray);
				imGearPDFBasArray.Dispose();
			}
		}

		/// <summary>
		/// Parses the markup string under CVC.B(4131) into a list of HPC runs. arrayList2 is a
		/// style stack. The root element starts a run from IDB(dict), and each nested element
		/// clones the top of the stack with O() before changing it. Text nodes take the style at
		/// the top of the stack.
		/// </summary>
		private ArrayList HFB(ImGearPDFBasDict dict)
		{
			ArrayList arrayList = new ArrayList();
			if (dict.Known(new ImGearPDFAtom(CVC.B(4131))))
			{
				ImGearPDFBasString imGearPDFBasString = (ImGearPDFBasString)(object)dict.Get(new ImGearPDFAtom(CVC.B(4131)));
				NameTable table = new NameTable();
				XmlNamespaceManager namespaceManager = new XmlNamespaceManager((XmlNameTable)(object)table);
				// Parsing with XmlNodeType.Element lets the string be read as an element fragment
				// without a document prolog.
				XmlParserContext context = new XmlParserContext(null, namespaceManager, null, XmlSpace.None, Encoding.ASCII);
				XmlTextReader xmlTextReader = new XmlTextReader(imGearPDFBasString.Value, XmlNodeType.Element, context);
				// With no resolver set, the reader does not load external resources referenced by
				// the markup.
				xmlTextReader.XmlResolver = null;
				ArrayList arrayList2 = new ArrayList();
				HPC hPC = null;
				while (xmlTextReader.Read())
				{
					if (xmlTextReader.IsStartElement())
					{
						string name = xmlTextReader.Name;
						if (name == CVC.B(4136))
						{
							HPC hPC2 = new HPC(IDB(dict));
							hPC2.H(xmlTextReader.GetAttribute(CVC.B(4163)));
							arrayList2.Add(hPC2);
							hPC = hPC2;
						}
						else if (name == CVC.B(4145))
						{
							HPC hPC3 = ((HPC)arrayList2[arrayList2.Count - 1]).O();
							hPC3.H(xmlTextReader.GetAttribute(CVC.B(4163)));
							arrayList2.Add(hPC3);
							hPC = hPC3;
						}
						else if (name == CVC.B(4148))
						{
							HPC hPC5 = ((HPC)arrayList2[arrayList2.Count - 1]).O();
							// Style is later cast to FontStyle in KFB, so adding 1 here and 2
							// below correspond to the Bold and Italic flag values.
							hPC5.B.Style++;
							arrayList2.Add(hPC5);
							hPC = hPC5;
						}
						else if (name == CVC.B(4151))
						{
							HPC hPC4 = ((HPC)arrayList2[arrayList2.Count - 1]).O();
							hPC4.B.Style += 2;
							arrayList2.Add(hPC4);
							hPC = hPC4;
						}
						else if (name == CVC.B(4154))
						{
							HPC hPC6 = ((HPC)arrayList2[arrayList2.Count - 1]).O();
							hPC6.H(xmlTextReader.GetAttribute(CVC.B(4163)));
							arrayList2.Add(hPC6);
							hPC = hPC6;
						}
						continue;
					}
					// Text is assigned to the run at the top of the stack. If G reports the same
					// formatting as the last emitted run, the text is appended to that run
					// instead, so adjacent runs with identical style are merged.
					if (xmlTextReader.HasValue && arrayList2.Count > 0)
					{
						HPC hPC7 = (HPC)arrayList2[arrayList2.Count - 1];
						hPC7.A = xmlTextReader.Value;
						if (arrayList.Count > 0)
						{
							HPC hPC8 = (HPC)arrayList[arrayList.Count - 1];
							if (hPC8.G(hPC7))
							{
								hPC8.A += hPC7.A;
								continue;
							}
						}
						arrayList.Add(hPC7);
						continue;
					}
					string endName = xmlTextReader.Name;
					// Only the five element names that push onto the stack also pop it, which
					// keeps the stack in step with the nesting.
					if (endName == CVC.B(4136) || endName == CVC.B(4145) || endName == CVC.B(4148) || endName == CVC.B(4151) || endName == CVC.B(4154))
					{
						arrayList2.RemoveAt(arrayList2.Count - 1);
					}
				}
				xmlTextReader.Close();
				// When the markup holds elements but no text, the last created style run is
				// returned so that the list is not empty.
				if (arrayList.Count == 0 && hPC != null)
				{
					arrayList.Add(hPC);
				}
			}
			else
			{
				// With no markup stored, a single run built from IDB(dict) is returned.
				HPC hPC9 = new HPC(IDB(dict));
				arrayList.Add(hPC9);
			}
			return arrayList;
		}

		/// <summary>
		/// Folds text to ASCII by converting it through UTF-16 bytes; with the default ASCII
		/// encoder, characters outside ASCII become '?'.
		/// </summary>
		private string IFB(string text)
		{
			Encoding aSCII = Encoding.ASCII;
			Encoding unicode = Encoding.Unicode;
			byte[] bytes = unicode.GetBytes(text);
			byte[] bytes2 = Encoding.Convert(unicode, aSCII, bytes);
			return aSCII.GetString(bytes2);
		}

		/// <summary>
		/// Serializes runs into the markup string stored under CVC.B(4131), which HFB parses. The
		/// string starts with fixed fragments, and each run is written as I() attributes, text and
		/// closing fragments. Returns the plain text of all runs, with '\n' replaced by '\r'.
		/// </summary>
		private string JFB(ImGearPDFBasDict dict, ArrayList runs)
		{
			string text = "";
			string text2 = CVC.B(4174);
			text2 += CVC.B(4217);
			text2 += CVC.B(4230);
			text2 += CVC.B(4305);
			text2 += CVC.B(4410);
			text2 += CVC.B(4473);
			text2 += CVC.B(4508);
			foreach (HPC item in runs)
			{
				text2 += CVC.B(4535);
				text2 += item.I();
				text2 += CVC.B(4562);
				// Replacement order matters. CVC.B(4567) is first folded into CVC.B(4572), then
				// ASCII folding is applied, and only the markup copy turns CVC.B(4572) into
				// CVC.B(4575). The returned plain text keeps the value from before that last
				// replacement.
				string text3 = item.A.Replace(CVC.B(4567), CVC.B(4572));
				text3 = IFB(text3);
				text2 += text3.Replace(CVC.B(4572), CVC.B(4575));
				text += text3.Replace('\n', '\r');
				text2 += CVC.B(4586);
				// This test uses the run's original text, not the folded copy.
				if (item.A.EndsWith(CVC.B(4572)))
				{
					text2 += CVC.B(4601);
				}
			}
			text2 += CVC.B(4636);
			text2 += CVC.B(4645);
			ImGearPDFBasString imGearPDFBasString = new ImGearPDFBasString(Z, false, text2);
			dict.Put(new ImGearPDFAtom(CVC.B(4131)), imGearPDFBasString);
			imGearPDFBasString.Dispose();
			return text;
		}

		/// <summary>
		/// Rebuilds RTF from plain text and runs. Each run's text is searched for from start, and
		/// the resulting selection gets the run's alignment, character offset, font and color. The
		/// runs must appear in the same order as they do in text.
		/// </summary>
		private string KFB(string text, ArrayList runs)
		{
			RichTextBox richTextBox = new RichTextBox();
			richTextBox.Text = text;
			int start = 0;
			foreach (HPC item in runs)
			{
				int found = richTextBox.Find(item.A, start, RichTextBoxFinds.None);
				richTextBox.SelectionAlignment = item.D;
				// Runs with a nonzero character offset have their size passed through BBB, and the
				// new size is written back into the run object itself.
				if (item.E != 0)
				{
					item.B.Size = BBB(item.B.Size);
				}
				richTextBox.SelectionCharOffset = item.E;
				richTextBox.SelectionFont = new Font(item.B.Name, item.B.Size, (FontStyle)item.B.Style);
				richTextBox.SelectionColor = Color.FromArgb((int)item.C.Red, (int)item.C.Green, (int)item.C.Blue);
				start += richTextBox.SelectedText.Length;
			}
			return richTextBox.Rtf;
		}

		/// <summary>
		/// Splits RTF into runs one character at a time. The caret is placed at index+1 so that the
		/// Selection properties report the formatting of the character at index. Example: "ab\nC"
		/// with only C formatted differently gives "ab\n" and "C".
		/// </summary>
		private ArrayList LFB(string rtf)
		{
			ArrayList arrayList = new ArrayList();
			RichTextBox richTextBox = new RichTextBox();
			richTextBox.Rtf = rtf;
			HPC hPC = null;
			int index = 0;
			while (index < richTextBox.Text.Length)
			{
				richTextBox.Select(index + 1, 0);
				// A newline always joins the current run, whatever formatting the control reports
				// for it.
				if (hPC != null && (richTextBox.Text[index] == '\n' || hPC.G(richTextBox.SelectionFont, richTextBox.SelectionColor, richTextBox.SelectionAlignment, richTextBox.SelectionCharOffset)))
				{
					hPC.A += richTextBox.Text[index];
				}
				else
				{
					if (hPC != null)
					{
						arrayList.Add(hPC);
					}
					hPC = new HPC(richTextBox.Text[index].ToString(), richTextBox.SelectionFont, richTextBox.SelectionColor, richTextBox.SelectionAlignment, richTextBox.SelectionCharOffset);
				}
				index++;
			}
			if (hPC != null)
			{
				arrayList.Add(hPC);
			}
			return arrayList;
		}

		/// <summary>
		/// Returns the annotation at index from the native list. For the annotation type named by
		/// CVC.B(2649), the wrapper is replaced by the matching WidgetAnnotation from LAB.X's form.
		/// The match is found by comparing the field handle from GIB, then the annotation handle.
		/// </summary>
		public ImGearPDFAnnotation MFB(int index)
		{
			ImGearPDFAnnotation imGearPDFAnnotation = null;
			try
			{
				IntPtr intPtr = NFB(S, index);
				this.ER(false);
				imGearPDFAnnotation = new ImGearPDFAnnotation(intPtr);
				if (imGearPDFAnnotation.Type.String == CVC.B(2649))
				{
					IntPtr intPtr2 = WidgetAnnotation.GIB(imGearPDFAnnotation.S);
					this.ER(false);
					if (LAB.X != null)
					{
						ImageGear.Formats.PDF.Forms.Form form = LAB.X.Form;
						if (form != null)
						{
							Field field = null;
							using (IEnumerator<Field> enumerator = form.Fields.GetEnumerator())
							{
								while (enumerator.MoveNext())
								{
									Field current = enumerator.Current;
									if (current.S == intPtr2)
									{
										field = current;
										break;
									}
								}
							}
							// If LAB.X, the form, the field or the widget is not found, the plain
							// ImGearPDFAnnotation wrapper is returned.
							if (field != null)
							{
								using (IEnumerator<WidgetAnnotation> enumerator2 = field.Widgets.GetEnumerator())
								{
									while (enumerator2.MoveNext())
									{
										WidgetAnnotation current2 = enumerator2.Current;
										if (current2.S == (IntPtr)imGearPDFAnnotation.S)
										{
											imGearPDFAnnotation = current2;
											break;
										}
									}
								}
							}
						}
					}
				}
			}
			catch (Exception ex)
			{
				// After DR handles an exception, the method returns whatever was assigned before
				// it, which is null if NFB or the wrapper construction threw.
				DR(ex);
			}
			return imGearPDFAnnotation;
		}

		public void OFB(int index)
		{
			try
			{
				PFB(S, index);
				this.ER(false);
			}
			catch (Exception ex)
			{
				DR(ex);
			}
		}

		public void OY()
		{
			try
			{
				// Unlike OFB, this call is not followed by this.ER(false).
				QFB(S);
			}
			catch (Exception ex)
			{
				DR(ex);
			}
		}

		/// <summary>
		/// Copies the rectangle into native IntPtr fields and passes the constant 720 as rowScan.
		/// The orientation enum is cast to uint for the native call.
		/// </summary>
		public void RFB(ImGearPDFSmoothFlags flags, uint mode, ImGearRectangle rect, ImGearOrientationModes orientation, byte[] buffer, int stride, int grayscale)
		{
			ImGearRect rcPart = default(ImGearRect);
			try
			{
				int rowScan = 720;
				rcPart.Left = (IntPtr)rect.Left;
				rcPart.Bottom = (IntPtr)rect.Bottom;
				rcPart.Right = (IntPtr)rect.Right;
				rcPart.Top = (IntPtr)rect.Top;
				SFB(S, flags, mode, ref rcPart, (uint)orientation, buffer, stride, rowScan, grayscale);
				this.ER(false);
			}
			catch (Exception ex)
			{
				DR(ex);
			}
		}

		public void TFB(ImGearPDFSmoothFlags flags, uint mode, ImGearDoubleRectangle rect, byte[] buffer, int stride, double scaleX, double scaleY)
		{
			try
			{
				// The status returned by UFB is not used; any reporting comes from the
				// this.ER(false) check that follows.
				int result = UFB(S, flags, mode, ref rect, buffer, stride, scaleX, scaleY);
				this.ER(false);
			}
			catch (Exception ex)
			{
				DR(ex);
			}
		}
	}
}
