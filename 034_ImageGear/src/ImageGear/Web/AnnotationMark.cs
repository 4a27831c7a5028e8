using A;
using ImageGear.ART;
using ImageGear.ART.XML;
using ImageGear.Core;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Text;

namespace ImageGear.Web
{
	[DataContract, KnownType(typeof(AnnotationMark))]
	public partial class AnnotationMark
	{
		/// <summary>
		/// Backs T; the parameterless constructor sets it to Select, and XmlElementType maps it to
		/// an XML element kind.
		/// </summary>
		private MarkType markType;

		/// <summary>
		/// Starts as a boxed 0; WB replaces it with the integer parsed from the mark id, which is 0
		/// when that parse fails.
		/// </summary>
		private object tag = 0;

		/// <summary>
		/// Text id; MB copies it into the XML ID only when it parses as an int, and OB writes a
		/// different fragment when it is null or empty.
		/// </summary>
		private string markId;

		private bool visible;

		private string lineColor;

		private PenStyle lineStyle;

		/// <summary>
		/// ZB rounds this to an int with Convert.ToInt32, so 2.5 becomes 2 and 3.5 becomes 4 (ties
		/// go to the even number).
		/// </summary>
		private double lineWidth;

		private double opacity;

		/// <summary>
		/// VB writes this field's members directly, because a RectangleF returned by the R property
		/// is a copy that cannot be changed in place.
		/// </summary>
		private RectangleF bounds;

		/// <summary>
		/// Internal and without DataMember, so the data contract does not serialize it.
		/// </summary>
		internal object PB
		{
			get
			{
				return this.tag;
			}
			set
			{
				this.tag = value;
			}
		}

		/// <summary>
		/// The serialized name is the short key given here, not the property name.
		/// </summary>
		[DataMember(Name = "t")]
		public MarkType T
		{
			get
			{
				return this.markType;
			}
			set
			{
				this.markType = value;
			}
		}

		/// <summary>
		/// With EmitDefaultValue false, a null id is left out of the serialized output rather than
		/// written as null.
		/// </summary>
		[DataMember(Name = "mi", IsRequired = false, EmitDefaultValue = false)]
		public string Mi
		{
			get
			{
				return this.markId;
			}
			set
			{
				this.markId = value;
			}
		}

		[DataMember(Name = "v")]
		public bool V
		{
			get
			{
				return this.visible;
			}
			set
			{
				this.visible = value;
			}
		}

		[DataMember(Name = "lc")]
		public string Lc
		{
			get
			{
				return this.lineColor;
			}
			set
			{
				this.lineColor = value;
			}
		}

		[DataMember(Name = "ls")]
		public PenStyle Ls
		{
			get
			{
				return this.lineStyle;
			}
			set
			{
				this.lineStyle = value;
			}
		}

		[DataMember(Name = "lw")]
		public double Lw
		{
			get
			{
				return this.lineWidth;
			}
			set
			{
				this.lineWidth = value;
			}
		}

		[DataMember(Name = "o")]
		public double O
		{
			get
			{
				return this.opacity;
			}
			set
			{
				this.opacity = value;
			}
		}

		[DataMember(Name = "r")]
		public RectangleF R
		{
			get
			{
				return this.bounds;
			}
			set
			{
				this.bounds = value;
			}
		}

		/// <summary>
		/// Any MarkType not listed falls to Freehand; for example Select, which the parameterless
		/// constructor sets, maps to Freehand.
		/// </summary>
		public ItemChoiceType XmlElementType
		{
			get
			{
				ItemChoiceType result;
				switch (this.T)
				{
				case MarkType.Line:
					result = ItemChoiceType.LINE;
					break;
				case MarkType.Text:
					result = ItemChoiceType.TEXT;
					break;
				case MarkType.Polygon:
					result = ItemChoiceType.POLYGON;
					break;
				case MarkType.Polyline:
					result = ItemChoiceType.POLYLINE;
					break;
				case MarkType.Ellipse:
					result = ItemChoiceType.ELLIPSE;
					break;
				case MarkType.Rectangle:
					result = ItemChoiceType.RECTANGLE;
					break;
				default:
					result = ItemChoiceType.Freehand;
					break;
				}
				return result;
			}
		}

		/// <summary>
		/// Defaults: type Select, visible, opacity 255, width 1, solid pen and an empty rectangle
		/// at the origin; WB resets the same values and must stay in step with this.
		/// </summary>
		internal AnnotationMark()
		{
			this.T = MarkType.Select;
			this.Mi = null;
			this.V = true;
			this.O = 255.0;
			this.Lc = GHE.B(485);
			this.Lw = 1.0;
			this.Ls = PenStyle.Solid;
			this.R = new RectangleF(0f, 0f, 0f, 0f);
		}

		/// <summary>
		/// Same defaults as the parameterless constructor, but with the caller's mark type.
		/// </summary>
		internal AnnotationMark(MarkType type)
		{
			this.T = type;
			this.Mi = null;
			this.V = true;
			this.O = 255.0;
			this.Lc = GHE.B(485);
			this.Lw = 1.0;
			this.Ls = PenStyle.Solid;
			this.R = new RectangleF(0f, 0f, 0f, 0f);
		}

		/// <summary>
		/// Returns an empty list for a null document, for pageIndex at or past the page count, or
		/// when FFE.J() is false; a negative index passes the length check, fails on indexing, and
		/// is logged and rethrown.
		/// </summary>
		internal static List<AnnotationMark> QB(ImGearARTDocumentXML document, int pageIndex)
		{
			List<AnnotationMark> list = new List<AnnotationMark>();
			try
			{
				if (document != null)
				{
					if (document.ARTPage.Length > pageIndex)
					{
						if (FFE.J())
						{
							ImGearARTGroupXML[] groups = document.ARTPage[pageIndex].ARTGroup;
							for (int i = 0; i < groups.Length; i++)
							{
								ImGearARTGroupXML group = groups[i];
								if (group.Objects != null)
								{
									ImGearARTMarkObjectXML[] objects = group.Objects;
									for (int j = 0; j < objects.Length; j++)
									{
										ImGearARTMarkObjectXML markObject = objects[j];
										if (markObject != null)
										{
											// SB returns null for element kinds other than the six
											// it handles, so those objects are dropped here.
											AnnotationMark annotationMark = AnnotationMark.SB(markObject);
											if (annotationMark != null)
											{
												list.Add(annotationMark);
											}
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
				// The message is logged and the exception rethrown, so a partly filled list never
				// reaches the caller.
				string str = string.Format(CultureInfo.InvariantCulture, GHE.B(52), new object[]
				{
					ex.Message
				});
				KFE.D.F(100, str, new object[0]);
				throw ex;
			}
			return list;
		}

		/// <summary>
		/// Enumerates the marks of one page loaded from the stream and wraps each of the six
		/// supported kinds in its subclass; other kinds are logged and skipped.
		/// </summary>
		internal static List<AnnotationMark> QB(Stream stream, int pageIndex)
		{
			List<AnnotationMark> list = new List<AnnotationMark>();
			try
			{
				if (stream != null)
				{
					if (FFE.J())
					{
						// A stream of zero or one byte returns an empty list without loading;
						// Stream.Length throws NotSupportedException on a non-seekable stream,
						// which the general handler logs and rethrows.
						if (stream.Length > 1L)
						{
							YEE.Z();
							ImGearARTPage imGearARTPage = ImGearART.LoadPage(stream, pageIndex);
							if (imGearARTPage == null)
							{
								// A missing page becomes an ImGearException, which the first catch
								// below logs with its own message.
								ImGearException.ThrowError(ImGearErrorCodes.CUSTOM_GEAR_ERROR_START, GHE.B(174));
							}
							ImGearARTPageEnumerator enumerator = imGearARTPage.GetEnumerator();
							try
							{
								while (enumerator.MoveNext())
								{
									ImGearARTMark current = enumerator.Current;
									switch (current.Type)
									{
									case ImGearARTMarkType.LINE:
									{
										ImGearARTLine line = current as ImGearARTLine;
										list.Add(new LineMark(line));
										break;
									}
									case ImGearARTMarkType.POLYLINE:
									{
										ImGearARTPolyline polyline = current as ImGearARTPolyline;
										list.Add(new PolyLineMark(polyline));
										break;
									}
									case ImGearARTMarkType.TEXT:
									{
										ImGearARTText text = current as ImGearARTText;
										list.Add(new TextMark(text));
										break;
									}
									case ImGearARTMarkType.RECTANGLE:
									{
										ImGearARTRectangle rectangle = current as ImGearARTRectangle;
										list.Add(new RectangleMark(rectangle));
										break;
									}
									case ImGearARTMarkType.ELLIPSE:
									{
										ImGearARTEllipse ellipse = current as ImGearARTEllipse;
										list.Add(new EllipseMark(ellipse));
										break;
									}
									case ImGearARTMarkType.POLYGON:
									{
										ImGearARTPolygon polygon = current as ImGearARTPolygon;
										list.Add(new PolygonMark(polygon));
										break;
									}
									default:
										KFE.D.F(100, string.Format(CultureInfo.InvariantCulture, GHE.B(131), new object[]
										{
											current.Type.ToString()
										}), new object[0]);
										break;
									}
								}
							}
							finally
							{
								// Runs even when a mark constructor throws, so the enumerator is
								// disposed whenever it implements IDisposable.
								IDisposable disposable = enumerator as IDisposable;
								if (disposable != null)
								{
									disposable.Dispose();
								}
							}
						}
					}
				}
			}
			catch (ImGearException ex)
			{
				// ImGearException is caught before the general handler so that it is logged with a
				// different message; both paths rethrow.
				string str = string.Format(CultureInfo.InvariantCulture, GHE.B(255), new object[]
				{
					ex.Message
				});
				KFE.D.F(100, str, new object[0]);
				throw ex;
			}
			catch (Exception ex2)
			{
				string str2 = string.Format(CultureInfo.InvariantCulture, GHE.B(52), new object[]
				{
					ex2.Message
				});
				KFE.D.F(100, str2, new object[0]);
				throw ex2;
			}
			return list;
		}

		/// <summary>
		/// Counts the line, polyline, text, rectangle, ellipse and polygon marks, the kinds QB
		/// returns for the same stream.
		/// </summary>
		internal static int RB(Stream stream, int pageIndex, string documentId)
		{
			// Unlike QB, a null page gives 0 here instead of an error; each of the six matching
			// cases adds one, and other kinds fall through the switch uncounted.
			int num = 0;
			try
			{
				if (stream != null)
				{
					if (FFE.J())
					{
						if (stream.Length > 1L)
						{
							ImGearARTPage imGearARTPage = ImGearART.LoadPage(stream, pageIndex);
							if (imGearARTPage != null)
							{
								ImGearARTPageEnumerator enumerator = imGearARTPage.GetEnumerator();
								try
								{
									while (enumerator.MoveNext())
									{
										switch (enumerator.Current.Type)
										{
										case ImGearARTMarkType.LINE:
											num++;
											break;
										case ImGearARTMarkType.POLYLINE:
											num++;
											break;
										case ImGearARTMarkType.TEXT:
											num++;
											break;
										case ImGearARTMarkType.RECTANGLE:
											num++;
											break;
										case ImGearARTMarkType.ELLIPSE:
											num++;
											break;
										case ImGearARTMarkType.POLYGON:
											num++;
											break;
										}
									}
								}
								finally
								{
									IDisposable disposable = enumerator as IDisposable;
									if (disposable != null)
									{
										disposable.Dispose();
									}
								}
							}
						}
					}
				}
			}
			catch (Exception ex)
			{
				// Failures are logged and rethrown, so the caller gets an exception, not a partial
				// count.
				string str = string.Format(CultureInfo.InvariantCulture, GHE.B(354), new object[]
				{
					ex.Message
				});
				KFE.D.F(100, str, new object[0]);
				throw ex;
			}
			return num;
		}

		/// <summary>
		/// Picks the subclass constructor from the XML element kind and returns null for any other
		/// kind; QB checks markObject for null before calling, since it is dereferenced at once.
		/// </summary>
		internal static AnnotationMark SB(ImGearARTMarkObjectXML markObject)
		{
			AnnotationMark result = null;
			ItemChoiceType itemElementName = markObject.ItemElementName;
			switch (itemElementName)
			{
			case ItemChoiceType.ELLIPSE:
				result = new EllipseMark(markObject);
				break;
			case ItemChoiceType.LINE:
				result = new LineMark(markObject);
				break;
			case ItemChoiceType.POLYGON:
				result = new PolygonMark(markObject);
				break;
			case ItemChoiceType.POLYLINE:
				result = new PolyLineMark(markObject);
				break;
			case ItemChoiceType.RECTANGLE:
				result = new RectangleMark(markObject);
				break;
			case ItemChoiceType.TEXT:
				result = new TextMark(markObject);
				break;
			}
			return result;
		}

		/// <summary>
		/// Sets the bounds from integers; for example (10, 20, 30, 40) gives X 10f, Y 20f, width
		/// 30f and height 40f.
		/// </summary>
		internal void VB(int x, int y, int width, int height)
		{
			this.bounds.X = (float)x;
			this.bounds.Y = (float)y;
			this.bounds.Width = (float)width;
			this.bounds.Height = (float)height;
		}

		/// <summary>
		/// Builds the base XML object with CoordinatesType 1 and element kind Freehand; an id of
		/// "12" sets ID 12, while "abc" leaves ID at 0 because TryParse writes 0 on failure.
		/// </summary>
		internal virtual ImGearARTMarkObjectXML MB()
		{
			ImGearARTMarkObjectXML imGearARTMarkObjectXML = new ImGearARTMarkObjectXML();
			imGearARTMarkObjectXML.CoordinatesType = 1;
			if (!string.IsNullOrEmpty(this.Mi))
			{
				bool flag = int.TryParse(this.Mi, out imGearARTMarkObjectXML.ID);
			}
			imGearARTMarkObjectXML.ItemElementName = ItemChoiceType.Freehand;
			return imGearARTMarkObjectXML;
		}

		/// <summary>
		/// Returns null in the base class; as a virtual, a subclass can return its own ART mark.
		/// </summary>
		internal virtual ImGearARTMark NB()
		{
			return null;
		}

		/// <summary>
		/// Resets every shared field except T to the constructor defaults, then overwrites those
		/// whose key is present; each key maps to an ArrayList, and only its first element is read.
		/// </summary>
		internal void WB(SortedList values)
		{
			this.Mi = null;
			this.V = true;
			this.O = 255.0;
			this.Lc = GHE.B(485);
			this.Lw = 1.0;
			this.Ls = PenStyle.Solid;
			this.R = new RectangleF(0f, 0f, 0f, 0f);
			if (values.ContainsKey(GHE.B(500)))
			{
				ArrayList arrayList = (ArrayList)values[GHE.B(500)];
				this.Mi = (string)arrayList[0];
				int id = 0;
				// A non-numeric id keeps its text in Mi but leaves PB at 0.
				bool result = int.TryParse(this.Mi, out id);
				this.PB = id;
			}
			if (values.ContainsKey(GHE.B(505)))
			{
				ArrayList arrayList = (ArrayList)values[GHE.B(505)];
				// The result is true only when the first value, lower-cased and trimmed, equals
				// the compared string; any other text gives false.
				this.V = (((string)arrayList[0]).ToLower(CultureInfo.InvariantCulture).Trim() == GHE.B(508));
			}
			if (values.ContainsKey(GHE.B(517)))
			{
				ArrayList arrayList = (ArrayList)values[GHE.B(517)];
				this.O = ImGearService.Parse_Double((string)arrayList[0]);
			}
			if (values.ContainsKey(GHE.B(520)))
			{
				ArrayList arrayList = (ArrayList)values[GHE.B(520)];
				this.Lc = (string)arrayList[0];
			}
			if (values.ContainsKey(GHE.B(525)))
			{
				ArrayList arrayList = (ArrayList)values[GHE.B(525)];
				this.Lw = ImGearService.Parse_Double((string)arrayList[0]);
			}
			if (values.ContainsKey(GHE.B(530)))
			{
				ArrayList arrayList = (ArrayList)values[GHE.B(530)];
				int style;
				// A failed parse leaves style at 0, and that 0 is cast to PenStyle.
				bool result2 = int.TryParse((string)arrayList[0], out style);
				this.Ls = (PenStyle)style;
			}
			if (values.ContainsKey(GHE.B(535)))
			{
				ArrayList arrayList = (ArrayList)values[GHE.B(535)];
				// The bounds entry holds a nested SortedList parsed from an object value; its four
				// sub-keys must all be present, because a missing one yields a null ArrayList,
				// which is then indexed.
				SortedList sortedList = (SortedList)arrayList[0];
				ArrayList arrayList2 = (ArrayList)sortedList[GHE.B(538)];
				ArrayList arrayList3 = (ArrayList)sortedList[GHE.B(541)];
				ArrayList arrayList4 = (ArrayList)sortedList[GHE.B(544)];
				ArrayList arrayList5 = (ArrayList)sortedList[GHE.B(555)];
				// The last Parse_Float argument differs: 0 for X and Y and 1 for width and height.
				this.R = new RectangleF(ImGearService.Parse_Float((string)arrayList2[0], 0f), ImGearService.Parse_Float((string)arrayList3[0], 0f), ImGearService.Parse_Float((string)arrayList4[0], 1f), ImGearService.Parse_Float((string)arrayList5[0], 1f));
			}
		}

		/// <summary>
		/// Reads the point list, whose elements are nested SortedLists keyed like the bounds' X and
		/// Y; when the key is absent, points is an empty array rather than null.
		/// </summary>
		internal void XB(SortedList values, out PointF[] points)
		{
			PointF[] array = new PointF[0];
			if (values.ContainsKey(GHE.B(568)))
			{
				ArrayList arrayList = (ArrayList)values[GHE.B(568)];
				array = new PointF[arrayList.Count];
				for (int i = 0; i < arrayList.Count; i++)
				{
					SortedList sortedList = (SortedList)arrayList[i];
					ArrayList arrayList2 = (ArrayList)sortedList[GHE.B(538)];
					ArrayList arrayList3 = (ArrayList)sortedList[GHE.B(541)];
					array[i] = new PointF(ImGearService.Parse_Float((string)arrayList2[0]), ImGearService.Parse_Float((string)arrayList3[0]));
				}
			}
			points = array;
		}

		/// <summary>
		/// Appends the shared fields through invariant-culture format strings, so numbers always
		/// use '.' as the decimal point; T and Ls go out as integers, V as lower-case "true" or
		/// "false", and Lc is lower-cased.
		/// </summary>
		internal virtual void OB(ref StringBuilder builder)
		{
			builder.AppendFormat(CultureInfo.InvariantCulture, GHE.B(571), new object[]
			{
				((int)this.T).ToString(CultureInfo.InvariantCulture)
			});
			// A null or empty id writes a fixed fragment with no argument instead of the id.
			if (!string.IsNullOrEmpty(this.Mi))
			{
				builder.AppendFormat(CultureInfo.InvariantCulture, GHE.B(588), new object[]
				{
					this.Mi.ToString(CultureInfo.InvariantCulture)
				});
			}
			else
			{
				builder.AppendFormat(CultureInfo.InvariantCulture, GHE.B(611), new object[0]);
			}
			builder.AppendFormat(CultureInfo.InvariantCulture, GHE.B(630), new object[]
			{
				this.V.ToString(CultureInfo.InvariantCulture).ToLower(CultureInfo.InvariantCulture)
			});
			builder.AppendFormat(CultureInfo.InvariantCulture, GHE.B(647), new object[]
			{
				this.Lc.ToLower(CultureInfo.InvariantCulture)
			});
			builder.AppendFormat(CultureInfo.InvariantCulture, GHE.B(670), new object[]
			{
				((int)this.Ls).ToString(CultureInfo.InvariantCulture)
			});
			builder.AppendFormat(CultureInfo.InvariantCulture, GHE.B(689), new object[]
			{
				this.Lw.ToString(CultureInfo.InvariantCulture)
			});
			builder.AppendFormat(CultureInfo.InvariantCulture, GHE.B(708), new object[]
			{
				this.O.ToString(CultureInfo.InvariantCulture)
			});
			builder.AppendFormat(CultureInfo.InvariantCulture, GHE.B(725), new object[]
			{
				this.R.X.ToString(CultureInfo.InvariantCulture),
				this.R.Y.ToString(CultureInfo.InvariantCulture),
				this.R.Width.ToString(CultureInfo.InvariantCulture),
				this.R.Height.ToString(CultureInfo.InvariantCulture)
			});
		}

		/// <summary>
		/// Appends two fixed fragments, then each point with a comma only between points; three
		/// points give two commas and an empty array gives just the opening and closing fragments.
		/// </summary>
		internal void YB(ref StringBuilder builder, PointF[] points)
		{
			int num = points.Length;
			builder.Append(GHE.B(824));
			builder.Append(GHE.B(833));
			for (int i = 0; i < num; i++)
			{
				builder.AppendFormat(CultureInfo.InvariantCulture, GHE.B(836), new object[]
				{
					points[i].X.ToString(CultureInfo.InvariantCulture),
					points[i].Y.ToString(CultureInfo.InvariantCulture)
				});
				if (i < num - 1)
				{
					builder.Append(',');
				}
			}
			builder.Append(GHE.B(875));
		}

		/// <summary>
		/// Only the first three bytes from EFE.R are used, as red, green and blue; the width is
		/// rounded like AC's values.
		/// </summary>
		internal ImGearARTXMLline ZB()
		{
			ImGearARTXMLline line = new ImGearARTXMLline
			{
				Color = new ImGearARTXMLrgb()
			};
			byte[] rgb = EFE.R(this.Lc);
			line.Color.Red = rgb[0];
			line.Color.Green = rgb[1];
			line.Color.Blue = rgb[2];
			line.Style = (int)this.Ls;
			line.Width = Convert.ToInt32(this.Lw);
			return line;
		}

		/// <summary>
		/// Each component is rounded by Convert.ToInt32, so 10.5 becomes 10 and 11.5 becomes 12.
		/// </summary>
		internal ImGearARTXMLrect AC()
		{
			return new ImGearARTXMLrect
			{
				X = Convert.ToInt32(this.R.X),

				Y = Convert.ToInt32(this.R.Y),

				Width = Convert.ToInt32(this.R.Width),

				Height = Convert.ToInt32(this.R.Height)
			};
		}

		/// <summary>
		/// Scans a JSON-like object by hand: a quote opens a key, a second quote closes it and
		/// starts value reading, and values end at a quoted string, a comma, a closing bracket or
		/// brace, or a nested array or object. Tracing "a":12} stores "12" under a, because the
		/// colon is skipped and the brace ends the value.
		/// </summary>
		private static SortedList ParseObject(string text, ref int position)
		{
			string key = string.Empty;
			string value = string.Empty;
			SortedList values = new SortedList();
			bool readingValue = false;
			bool inKey = false;
			int length = text.Length;
			while (position < length)
			{
				char c = text[position];
				if (readingValue)
				{
					if (c == '"')
					{
						// EFE.V advances position by ref, and the increment at the end of the loop
						// then moves past the character it stopped on.
						AnnotationMark.AddValue(values, key, EFE.V(text, ref position));
						readingValue = false;
						key = string.Empty;
						value = string.Empty;
					}
					else if (c == ',' || c == ']' || c == '}')
					{
						AnnotationMark.AddValue(values, key, value);
						readingValue = false;
						key = string.Empty;
						value = string.Empty;
					}
					else if (c == '[')
					{
						// Each array element is parsed again as an object and added under the same
						// key, so the key's ArrayList holds one SortedList per element; ReadArray
						// leaves position past ']', and the loop's increment then skips the next
						// separator.
						foreach (string item in AnnotationMark.ReadArray(text, ref position, true))
						{
							int itemPosition = 0;
							AnnotationMark.AddValue(values, key, AnnotationMark.ParseObject(item, ref itemPosition));
						}
						readingValue = false;
						key = string.Empty;
						value = string.Empty;
					}
					else if (c == '{')
					{
						// ReadObject stops on the closing brace; this increment and the one at the
						// end of the loop move past both the brace and the following separator.
						string inner = AnnotationMark.ReadObject(text, ref position, true);
						position++;
						int innerPosition = 0;
						AnnotationMark.AddValue(values, key, AnnotationMark.ParseObject(inner, ref innerPosition));
						readingValue = false;
						key = string.Empty;
						value = string.Empty;
					}
					else if (c != ':' && c != ' ' && c != '\t')
					{
						value += c.ToString();
					}
				}
				else if (c == '"')
				{
					if (inKey)
					{
						readingValue = true;
						inKey = false;
					}
					else
					{
						inKey = true;
					}
				}
				else if (inKey && c != ' ' && c != '\t')
				{
					key += c.ToString();
				}
				position++;
			}
			// A value still open when the text ends, for example "a":5 with no closing brace, is
			// stored rather than lost.
			if (readingValue)
			{
				AnnotationMark.AddValue(values, key, value);
			}
			return values;
		}

		/// <summary>
		/// Groups values by key: the non-generic SortedList returns null for a missing key, which
		/// creates the list, so a key seen twice holds two entries.
		/// </summary>
		private static void AddValue(SortedList values, string key, object value)
		{
			object obj = values[key];
			ArrayList arrayList;
			if (obj == null)
			{
				arrayList = new ArrayList();
				values[key] = arrayList;
			}
			else
			{
				arrayList = (ArrayList)obj;
			}
			arrayList.Add(value);
		}

		/// <summary>
		/// Reads the type entry; when it is absent an empty EllipseMark is returned, and when
		/// construction throws the error is only logged and null is returned, so TB's list can hold
		/// nulls.
		/// </summary>
		private static AnnotationMark CreateMark(SortedList values)
		{
			AnnotationMark result = null;
			try
			{
				ArrayList arrayList = (ArrayList)values[GHE.B(878)];
				if (arrayList == null)
				{
					return new EllipseMark();
				}
				int num;
				// A failed parse leaves num at 0, and 0 is cast to MarkType; any value not listed
				// falls to the default empty EllipseMark.
				bool parsed = int.TryParse((string)arrayList[0], out num);
				MarkType mt = (MarkType)num;
				switch (mt)
				{
				case MarkType.Ellipse:
					result = new EllipseMark(values);
					break;
				case MarkType.Line:
					result = new LineMark(values);
					break;
				case MarkType.Polygon:
					result = new PolygonMark(values);
					break;
				case MarkType.Polyline:
					result = new PolyLineMark(values);
					break;
				case MarkType.Rectangle:
					result = new RectangleMark(values);
					break;
				case MarkType.Text:
					result = new TextMark(values);
					break;
				default:
					result = new EllipseMark();
					break;
				}
			}
			catch (Exception ex)
			{
				string str = string.Format(CultureInfo.InvariantCulture, GHE.B(881), new object[]
				{
					ex.Message
				});
				KFE.D.F(100, str, new object[0]);
			}
			return result;
		}

		/// <summary>
		/// Returns null, not an empty list, when UB finds no objects; otherwise it returns one
		/// entry per object string, in order.
		/// </summary>
		internal static List<AnnotationMark> TB(string text)
		{
			List<AnnotationMark> list = null;
			// The raw input is logged only when Information-level tracing is enabled.
			if (KFE.D.P(SourceLevels.Information))
			{
				string str = GHE.B(441) + text;
				KFE.D.I(str, new object[0]);
			}
			List<string> list2 = AnnotationMark.UB(text);
			List<AnnotationMark> result;
			if (list2 == null)
			{
				result = list;
			}
			else
			{
				if (list2.Count == 0)
				{
					result = list;
				}
				else
				{
					list = new List<AnnotationMark>();
					foreach (string current in list2)
					{
						int num = 0;
						list.Add(AnnotationMark.CreateMark(AnnotationMark.ParseObject(current, ref num)));
					}
					result = list;
				}
			}
			return result;
		}

		/// <summary>
		/// Copies one brace-balanced object starting near position, after skipping spaces, tabs and
		/// one leading ':' or ','; quoted strings are copied whole through ReadString, so braces
		/// inside them do not change depth.
		/// </summary>
		private static string ReadObject(string text, ref int position, bool stripBraces)
		{
			StringBuilder stringBuilder = null;
			int depth = 0;
			int i = position;
			string result;
			if (string.IsNullOrEmpty(text))
			{
				result = string.Empty;
			}
			else
			{
				int length = text.Length;
				if (length <= i)
				{
					result = string.Empty;
				}
				else
				{
					while (i < length && (text[i] == ' ' || text[i] == '\t'))
					{
						i++;
					}
					if (text[i] == ':' || text[i] == ',')
					{
						i++;
					}
					stringBuilder = new StringBuilder();
					for (; i < length; i++)
					{
						// A quote preceded by a backslash does not start a string; at index 0 the
						// check compares the character with itself.
						if (text[i] == '"' && text[(i > 0) ? (i - 1) : i] != '\\')
						{
							stringBuilder.Append(AnnotationMark.ReadString(text, ref i, false));
							continue;
						}
						if (text[i] == '{')
						{
							depth++;
							// With stripBraces, no '{' is copied, and the brace that brings depth
							// back to 0 is also left out; {"a":1} gives "a":1, while without
							// stripping it is returned unchanged.
							if (stripBraces)
							{
								continue;
							}
						}
						else if (text[i] == '}')
						{
							depth--;
							if (depth == 0)
							{
								if (!stripBraces)
								{
									stringBuilder.Append(text[i]);
								}
								break;
							}
						}
						// Characters before the first '{' are at depth 0 and are not copied.
						if (depth >= 1)
						{
							stringBuilder.Append(text[i]);
						}
					}
					// Position is left on the closing brace, or at the end when braces never
					// balance.
					position = i;
					result = stringBuilder.ToString();
				}
			}
			return result;
		}

		/// <summary>
		/// Copies from the first unescaped quote to the next one, keeping the quotes unless
		/// stripQuotes is set, and trims the result; for "ab" with stripQuotes false the result is
		/// "ab" in quotes.
		/// </summary>
		private static string ReadString(string text, ref int position, bool stripQuotes)
		{
			StringBuilder stringBuilder = new StringBuilder();
			bool inString = false;
			int i = position;
			string result;
			if (string.IsNullOrEmpty(text))
			{
				result = string.Empty;
			}
			else
			{
				int length = text.Length;
				if (length <= i)
				{
					result = string.Empty;
				}
				else
				{
					stringBuilder = new StringBuilder();
					for (; i < length; i++)
					{
						if (text[i] == '"' && text[(i > 0) ? (i - 1) : i] != '\\')
						{
							if (inString)
							{
								if (!stripQuotes)
								{
									stringBuilder.Append(text[i]);
								}
								break;
							}
							inString = true;
							if (stripQuotes)
							{
								continue;
							}
						}
						if (inString)
						{
							stringBuilder.Append(text[i]);
						}
					}
					// Position is left on the closing quote, so callers rely on their own
					// increment to move past it.
					position = i;
					result = stringBuilder.ToString().Trim();
				}
			}
			return result;
		}

		/// <summary>
		/// Looks for the marker with an ordinal search and reads the array that follows it; a
		/// marker found at index 0 or not found gives an empty list.
		/// </summary>
		internal static List<string> UB(string text)
		{
			List<string> list = new List<string>();
			string marker = GHE.B(478);
			int num = 0;
			List<string> result;
			if (string.IsNullOrEmpty(text))
			{
				result = list;
			}
			else
			{
				num = text.IndexOf(marker, StringComparison.Ordinal);
				if (num <= 0)
				{
					result = list;
				}
				else
				{
					// Starts reading right after the marker; a marker of length 4 at index 5
					// starts ReadArray at 9, which then looks ahead for the first '['.
					num += marker.Length;
					list = AnnotationMark.ReadArray(text, ref num, true);
					result = list;
				}
			}
			return result;
		}

		/// <summary>
		/// Skips to the first '[' and splits the array into elements at top-level commas, ending at
		/// ']'; [{"a":1},{"b":2}] gives two strings with their braces kept, because ReadObject is
		/// called without stripping.
		/// </summary>
		private static List<string> ReadArray(string text, ref int position, bool stripBrackets)
		{
			StringBuilder stringBuilder = new StringBuilder();
			List<string> list = new List<string>();
			bool inArray = false;
			int i = 0;
			i = position;
			List<string> result;
			if (string.IsNullOrEmpty(text))
			{
				result = list;
			}
			else
			{
				int length = text.Length;
				if (length <= i)
				{
					result = list;
				}
				else
				{
					stringBuilder = new StringBuilder();
					while (i < length)
					{
						char c = text[i];
						if (inArray)
						{
							if (c == '"')
							{
								stringBuilder.Append(AnnotationMark.ReadString(text, ref i, false));
							}
							else if (c == '{')
							{
								stringBuilder.Append(AnnotationMark.ReadObject(text, ref i, false));
							}
							else if (c == '[')
							{
								// A nested array is passed over by SkipArray and none of its text
								// is copied into the current element.
								AnnotationMark.SkipArray(text, ref i);
							}
							else if (c == ',')
							{
								// An empty element, such as one between two adjacent commas, is
								// dropped instead of being added as an empty string.
								if (!string.IsNullOrEmpty(stringBuilder.ToString()))
								{
									list.Add(stringBuilder.ToString());
								}
								stringBuilder = new StringBuilder();
							}
							else
							{
								if (c == ']')
								{
									if (!stripBrackets)
									{
										stringBuilder.Append(c);
									}
									if (!string.IsNullOrEmpty(stringBuilder.ToString()))
									{
										list.Add(stringBuilder.ToString());
									}
									// Moves past ']' so the position returned is just after the
									// array; when no ']' is found, position ends at the text
									// length.
									i++;
									break;
								}
								stringBuilder.Append(c);
							}
						}
						if (c == '[')
						{
							inArray = true;
							if (!stripBrackets)
							{
								stringBuilder.Append(c);
							}
						}
						i++;
					}
					position = i;
					result = list;
				}
			}
			return result;
		}

		/// <summary>
		/// Advances position to the ']' that balances the first '[', passing over strings and
		/// objects so that brackets inside them are not counted; position is left on that ']'.
		/// </summary>
		private static void SkipArray(string text, ref int position)
		{
			int depth = 0;
			int length = text.Length;
			for (; position < length; position++)
			{
				char c = text[position];
				if (c == '"')
				{
					AnnotationMark.ReadString(text, ref position, false);
				}
				else if (c == '{')
				{
					AnnotationMark.ReadObject(text, ref position, false);
				}
				else if (c == '[')
				{
					depth++;
				}
				else if (c == ']')
				{
					depth--;
					if (depth <= 0)
					{
						break;
					}
				}
			}
		}
	}
}
