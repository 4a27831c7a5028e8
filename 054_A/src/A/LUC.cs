/*
 * Builds an XML drawing document from PDF page content through ImageGear, keeping `currentElement`
 * as the insertion point that every emitting method appends to. X opens a nested group and makes
 * it current. Y and Z climb back up, and Z also detaches the group. BB, QB, RB, UB, VB and the
 * definition helpers add paths, rectangles, images, glyphs and brushes. GB and GetPatternFill
 * rasterise function, axial and radial shadings through IB into an image plus an optional mask,
 * then embed the image as a base64 data URI. Colour-management state is saved and restored through
 * stacks J (Q or S, then R) and K (T, then U), and AB serialises the finished document.
 */
using ImageGear.Core;
using ImageGear.Formats;
using ImageGear.Formats.PDF;
using ImageGear.Processing;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Text;
using System.Xml;

namespace A
{
	/// <summary>
	/// Holds one document under construction plus the shared colour-profile stacks. Instance state
	/// is not locked, so one instance serves one conversion at a time; only the static default
	/// profiles are guarded by a lock.
	/// </summary>
	internal class LUC
	{
		/// <summary>
		/// Every element in this class is created from this document and inherits its root's
		/// namespace URI, so nodes from another document cannot be appended here.
		/// </summary>
		private XmlDocument svgDocument;

		/// <summary>
		/// Built over the same document in the constructor. Its L method turns a PDF colour spec
		/// into the Fill and Stroke strings used by BB and QB.
		/// </summary>
		internal NTC B;

		/// <summary>
		/// Incremented once per RB call, so successive images get CacheName values "Image0",
		/// "Image1", and so on.
		/// </summary>
		private int imageCounter;

		/// <summary>
		/// Incremented for every type-2 pattern that GetPatternFill meets, even when no image
		/// results. The first brush is named "XpsSolidColorBrush0".
		/// </summary>
		private int brushCounter;

		/// <summary>
		/// Device-space target rectangle. When it is non-empty, IB sizes the shading raster from it
		/// and the render methods offset pixel coordinates by its smaller corner. When it is empty,
		/// the page size and origin (0,0) are used instead.
		/// </summary>
		internal ImGearDoubleRectangle E;

		/// <summary>
		/// Page whose SD width and height size the shading raster when E is empty. GB also passes
		/// it to XTC.
		/// </summary>
		public ImGearPDFPage L;

		/// <summary>
		/// Starts at the document root. X moves it down into a new group; Y and Z move it back to
		/// the parent.
		/// </summary>
		private XmlElement currentElement;

		/// <summary>
		/// Cached by GetDefinitionList, so only the first call creates it. This is separate from
		/// the DefinitionList that EB looks up or inserts at the root.
		/// </summary>
		private XmlElement definitionList;

		/// <summary>
		/// Placement point for generated images: GB rounds it to the nearest pixel, while PB
		/// truncates it.
		/// </summary>
		internal ImGearDoublePoint F = new ImGearDoublePoint(0.0, 0.0);

		/// <summary>
		/// Each entry holds the four ImGearColorProfileManager settings taken before Q or S changed
		/// them. Every Q or S call must be balanced by one R, or the global settings stay altered.
		/// </summary>
		internal Stack<JUC> J = new Stack<JUC>();

		/// <summary>
		/// Default colour-space entries pushed by T, read with Peek by V, and popped and disposed
		/// by U, so T and U must be paired.
		/// </summary>
		internal Stack<IUC> K = new Stack<IUC>();

		/// <summary>
		/// Shared by every instance and loaded at most once from a file beside the assembly. It
		/// stays null while the file cannot be found.
		/// </summary>
		private static ImGearColorProfile defaultRgbProfile = null;

		private static ImGearColorProfile defaultCmykProfile = null;

		/// <summary>
		/// Serialises the lazy loading of both static default profiles across threads.
		/// </summary>
		private static object profileLock = new object();

		internal XmlDocument SvgDocument
		{
			get
			{
				return this.svgDocument;
			}
			set
			{
				this.svgDocument = value;
			}
		}

		/// <summary>
		/// Read-only view of the current insertion element, for callers that need to inspect or
		/// decorate it.
		/// </summary>
		public XmlElement O
		{
			get
			{
				return this.currentElement;
			}
		}

		/// <summary>
		/// The root carries the SVG default namespace and the xlink prefix that later xlink:href
		/// attributes rely on. Two marker children with eos="inside" are seeded first, so drawn
		/// content follows them.
		/// </summary>
		public LUC()
		{
			this.SvgDocument = new XmlDocument();
			this.SvgDocument.InnerXml = "<svg xmlns=\"http://www.w3.org/2000/svg\" xmlns:xlink=\"http://www.w3.org/1999/xlink\">\r\n                                      <g_gToExcludeFromXps eos=\"inside\" />\r\n                                      <g_gD2DMarkedContent eos=\"inside\" />\r\n                                    </svg>";
			this.B = new NTC(this.SvgDocument);
			// Because definitionList starts null, the first GetDefinitionList call creates it
			// under whichever element is current at that moment.
			this.currentElement = this.SvgDocument.DocumentElement;
			this.definitionList = null;
		}

		/// <summary>
		/// Looks for the file first in the directory given by the assembly's Location, then in the
		/// directory given by its CodeBase. The two can differ when the assembly is shadow-copied.
		/// Returns null when neither directory holds the file.
		/// </summary>
		public string P(string fileName)
		{
			string path = Path.Combine(Path.GetDirectoryName(Assembly.GetAssembly(typeof(LUC)).Location), fileName);
			if (File.Exists(path))
			{
				return path;
			}
			path = Path.Combine(Path.GetDirectoryName(new Uri(Assembly.GetExecutingAssembly().CodeBase).LocalPath), fileName);
			if (File.Exists(path))
			{
				return path;
			}
			return null;
		}

		/// <summary>
		/// Saves the current colour-management settings on J. It then fills any missing RGB or CMYK
		/// profile from the static defaults, and forces perceptual intent with profiles enabled.
		/// The caller restores the earlier state with R.
		/// </summary>
		public void Q()
		{
			this.J.Push(new JUC(ImGearColorProfileManager.EnableProfiles, ImGearColorProfileManager.RgbProfile, ImGearColorProfileManager.CmykProfile, ImGearColorProfileManager.RenderingIntent));
			// The unlocked test skips the lock when both profiles are already set. The tests
			// inside the lock are repeated because another thread may have assigned them in the
			// meantime.
			if (ImGearColorProfileManager.RgbProfile == null || ImGearColorProfileManager.CmykProfile == null)
			{
				lock (LUC.profileLock)
				{
					if (ImGearColorProfileManager.RgbProfile == null)
					{
						// The file is read only while the static default is still null. If the
						// file is absent, null is assigned to the manager, and the next Q call
						// searches for the file again.
						if (LUC.defaultRgbProfile == null)
						{
							string rgbProfilePath = this.P("sRGB Color Space Profile.icm");
							if (rgbProfilePath != null)
							{
								using (Stream stream = File.OpenRead(rgbProfilePath))
								{
									LUC.defaultRgbProfile = new ImGearColorProfile(stream);
								}
							}
						}
						ImGearColorProfileManager.RgbProfile = LUC.defaultRgbProfile;
					}
					if (ImGearColorProfileManager.CmykProfile == null)
					{
						if (LUC.defaultCmykProfile == null)
						{
							string cmykProfilePath = this.P("USWebUncoated.icc");
							if (cmykProfilePath != null)
							{
								using (Stream stream = File.OpenRead(cmykProfilePath))
								{
									LUC.defaultCmykProfile = new ImGearColorProfile(stream);
								}
							}
						}
						ImGearColorProfileManager.CmykProfile = LUC.defaultCmykProfile;
					}
				}
			}
			// Intent and enabling are applied even when no profile file was found, so profiles may
			// be enabled with a null RGB or CMYK profile.
			ImGearColorProfileManager.RenderingIntent = ImGearRenderingIntents.PERCEPTUAL;
			ImGearColorProfileManager.EnableProfiles = true;
		}

		/// <summary>
		/// Restores all four settings saved by the matching Q or S. Stack.Pop throws
		/// InvalidOperationException when J is empty, so an unmatched R fails.
		/// </summary>
		public void R()
		{
			JUC saved = this.J.Pop();
			ImGearColorProfileManager.CmykProfile = saved.C;
			ImGearColorProfileManager.RgbProfile = saved.B;
			ImGearColorProfileManager.RenderingIntent = saved.D;
			ImGearColorProfileManager.EnableProfiles = saved.A;
		}

		/// <summary>
		/// Pushes the current settings like Q, then replaces the RGB and CMYK profiles from raw ICC
		/// bytes. A null array leaves that profile unchanged. Bytes that fail to parse are silently
		/// ignored, keeping the previous profile. EnableProfiles is not touched, and the caller
		/// must later call R.
		/// </summary>
		public void S(byte[] rgbProfile, byte[] cmykProfile, ImGearRenderingIntents renderingIntent)
		{
			this.J.Push(new JUC(ImGearColorProfileManager.EnableProfiles, ImGearColorProfileManager.RgbProfile, ImGearColorProfileManager.CmykProfile, ImGearColorProfileManager.RenderingIntent));
			if (rgbProfile != null)
			{
				try
				{
					using (MemoryStream memoryStream = new MemoryStream(rgbProfile))
					{
						ImGearColorProfileManager.RgbProfile = new ImGearColorProfile(memoryStream);
					}
				}
				catch
				{
				}
			}
			if (cmykProfile != null)
			{
				try
				{
					using (MemoryStream memoryStream2 = new MemoryStream(cmykProfile))
					{
						ImGearColorProfileManager.CmykProfile = new ImGearColorProfile(memoryStream2);
					}
				}
				catch
				{
				}
			}
			ImGearColorProfileManager.RenderingIntent = renderingIntent;
		}

		/// <summary>
		/// Reads the content's Default, DefaultGray and DefaultCMYK colour spaces. For each one
		/// whose type is known it keeps the ZN object, then packs the three into an IUC and pushes
		/// it on K. The colour-space wrappers are always disposed, but only the extracted objects
		/// travel on.
		/// </summary>
		internal void T(ImGearPDEContent content)
		{
			ImGearPDEColorSpace defaultSpace = null;
			ImGearPDEColorSpace graySpace = null;
			ImGearPDEColorSpace cmykSpace = null;
			IUC defaults = null;
			try
			{
				ImGearPDFBasObj defaultObject = null;
				ImGearPDFBasObj grayObject = null;
				ImGearPDFBasObj cmykObject = null;
				defaultSpace = content.GetDefaultColorSpace(new ImGearPDFAtom("Default"));
				graySpace = content.GetDefaultColorSpace(new ImGearPDFAtom("DefaultGray"));
				cmykSpace = content.GetDefaultColorSpace(new ImGearPDFAtom("DefaultCMYK"));
				// An UNKNOWN type leaves that slot null in the IUC, so each of the three defaults
				// is optional.
				if (defaultSpace.Type != ImGearPDEType.UNKNOWN)
				{
					defaultObject = defaultSpace.ZN();
				}
				if (graySpace.Type != ImGearPDEType.UNKNOWN)
				{
					grayObject = graySpace.ZN();
				}
				if (cmykSpace.Type != ImGearPDEType.UNKNOWN)
				{
					cmykObject = cmykSpace.ZN();
				}
				defaults = new IUC(defaultObject, grayObject, cmykObject);
			}
			finally
			{
				if (defaultSpace != null)
				{
					defaultSpace.Dispose();
				}
				if (graySpace != null)
				{
					graySpace.Dispose();
				}
				if (cmykSpace != null)
				{
					cmykSpace.Dispose();
				}
			}
			// Reached only when no exception escaped the try block. A failure therefore pushes
			// nothing, and a following U would pop an older entry.
			this.K.Push(defaults);
		}

		/// <summary>
		/// Balances T: removes the newest defaults entry and disposes it, tolerating a null entry.
		/// </summary>
		internal void U()
		{
			IUC defaults = this.K.Pop();
			if (defaults != null)
			{
				defaults.Dispose();
			}
		}

		/// <summary>
		/// Peeks, without popping, the defaults from T. It turns the entry's A and B members into
		/// profile bytes with UTC.G and installs them through S at the current intent. Because S
		/// pushes onto J, each V needs a matching R. A null entry makes S push an unchanged state.
		/// </summary>
		internal void V()
		{
			byte[] rgbProfile = null;
			byte[] cmykProfile = null;
			IUC defaults = this.K.Peek();
			if (defaults != null)
			{
				rgbProfile = UTC.G(defaults.A.A);
				cmykProfile = UTC.G(defaults.B.A);
			}
			this.S(rgbProfile, cmykProfile, ImageGear.Core.ImGearColorProfileManager.RenderingIntent);
		}

		/// <summary>
		/// Wraps the dictionary's ColorSpace entry in UTC and, if it yields profile bytes, installs
		/// them as the RGB or CMYK profile according to its space. Returns true only in those two
		/// cases, which pushed J and so need R. Otherwise nothing is pushed and the result is
		/// false.
		/// </summary>
		internal bool W(ImageGear.Formats.PDF.ImGearPDFBasDict dictionary)
		{
			using (UTC colorSpace = new UTC(dictionary.BG(new ImGearPDFAtom("ColorSpace"))))
			{
				// No profile bytes, or a space other than RGB or CMYK, falls through to false with
				// the temporary UTC already disposed by the using block.
				byte[] profile = colorSpace.G();
				if (profile != null)
				{
					ImageGear.Core.ImGearColorSpace space = colorSpace.M();
					if (space.Value == ImGearColorSpaceIDs.RGB)
					{
						this.S(profile, null, ImageGear.Core.ImGearColorProfileManager.RenderingIntent);
						return true;
					}
					if (space.Value == ImGearColorSpaceIDs.CMYK)
					{
						this.S(null, profile, ImageGear.Core.ImGearColorProfileManager.RenderingIntent);
						return true;
					}
				}
			}
			return false;
		}

		/// <summary>
		/// Opens a new group under the current element and makes it current, so later drawing calls
		/// nest inside until Y or Z closes it. A null element gives a plain group without
		/// attributes.
		/// </summary>
		public void X(ImGearPDEElement element, string blendMode)
		{
			XmlElement group = null;
			group = this.SvgDocument.CreateElement("g", this.SvgDocument.DocumentElement.NamespaceURI);
			if (element != null)
			{
				double fillOpacity;
				double opacity;
				bool isolated = false;
				if (element is ImGearPDEForm)
				{
					// The transparency group is read only for form XObjects. Its Isolated flag is
					// taken only when the returned object really is of type XGROUP.
					using (ImGearPDEXGroup xGroup = (element as ImGearPDEForm).GetXGroup())
					{
						if (xGroup.Type == ImGearPDEType.XGROUP)
						{
							isolated = xGroup.Isolated;
						}
					}
					// The blend style is written only for forms and only for a non-empty mode,
					// matching the rule in SetBlendMode.
					if (blendMode != "")
					{
						group.SetAttribute("style", "isolation: isolate; mix-blend-mode: " + blendMode + ")");
					}
				}
				// An isolated transparency group keeps the element's own opacity on the group.
				if (isolated)
				{
					fillOpacity = element.OG;
					opacity = element.KG;
				}
				else
				{
					fillOpacity = element.OG;
					opacity = element.KG;
				}
				// Values equal to 1.0 are omitted, so fully opaque groups carry no attribute. For
				// example, 0.5 is written as "0.500" with invariant culture.
				if (fillOpacity != 1.0)
				{
					group.SetAttribute("fill-opacity", fillOpacity.ToString("0.000", CultureInfo.InvariantCulture));
				}
				if (opacity != 1.0)
				{
					group.SetAttribute("opacity", opacity.ToString("0.000", CultureInfo.InvariantCulture));
				}
			}
			// Appending before reassigning is what lets Y later reach the previous level through
			// ParentNode.
			this.currentElement.AppendChild(group);
			this.currentElement = group;
		}

		/// <summary>
		/// Climbs one level without removing anything. Called at the root, ParentNode is the
		/// XmlDocument and the cast throws, so calls must not outnumber X calls.
		/// </summary>
		public void Y()
		{
			this.currentElement = (XmlElement)this.currentElement.ParentNode;
		}

		/// <summary>
		/// Like Y, but it also detaches the group just closed and returns it, so the caller can
		/// reinsert or inspect it elsewhere.
		/// </summary>
		public XmlElement Z()
		{
			XmlElement result = this.currentElement;
			this.currentElement = (XmlElement)this.currentElement.ParentNode;
			this.currentElement.RemoveChild(result);
			return result;
		}

		/// <summary>
		/// Writes the whole document indented and with an XML declaration. Disposing the writer
		/// flushes it, but the stream itself stays open for the caller.
		/// </summary>
		public void AB(Stream stream)
		{
			XmlWriterSettings xmlWriterSettings = new XmlWriterSettings();
			xmlWriterSettings.Indent = true;
			xmlWriterSettings.OmitXmlDeclaration = false;
			using (XmlWriter xmlWriter = XmlWriter.Create(stream, xmlWriterSettings))
			{
				this.SvgDocument.WriteTo(xmlWriter);
			}
		}

		/// <summary>
		/// Emits one Path element whose Data is the trimmed path text. Fill comes from the graphic
		/// state when a fill flag is set, and stroke thickness comes from the transformed line
		/// width. The path is wrapped in a group when a blend mode or a pattern fill needs one.
		/// </summary>
		internal void BB(float[] matrix, string pathData, ImGearPDEPathOpFlags flags, ImGearPDEGraphicState graphicState, string blendMode, double fillOpacity, double strokeOpacity, XTC transform)
		{
			XmlElement group = null;
			// A non-empty blend mode creates the wrapping group up front, so a pattern fill below
			// reuses it instead of making a second one.
			if (blendMode != string.Empty)
			{
				group = this.SvgDocument.CreateElement("g", this.SvgDocument.DocumentElement.NamespaceURI);
				this.SetBlendMode(group, blendMode);
			}
			XmlElement path = this.SvgDocument.CreateElement("Path", this.SvgDocument.DocumentElement.NamespaceURI);
			path.SetAttribute("Data", pathData.Trim());
			// Painting a fill needs both a fill flag (FILL or EO_FILL) and a graphic state.
			// Without them the path gets the transparent "#00000000".
			if ((flags & (ImGearPDEPathOpFlags.FILL | ImGearPDEPathOpFlags.EO_FILL)) != 0 && graphicState != null)
			{
				string fill = "#00000000";
				// For the pattern-brush colour space the fill URL and opacity go on the wrapping
				// group rather than on the path. If ColorObj is null, neither element receives a
				// Fill attribute.
				if (graphicState.FillColorSpec.Space.Name.String == "XpsSolidColorBrush")
				{
					if (graphicState.FillColorSpec.Value.ColorObj != null)
					{
						fill = this.GetPatternFill(graphicState.FillColorSpec.Value.ColorObj as WOC);
						if (group == null)
						{
							group = this.SvgDocument.CreateElement("g", this.SvgDocument.DocumentElement.NamespaceURI);
						}
						group.SetAttribute("Fill", fill);
						if (fillOpacity != 1.0)
						{
							group.SetAttribute("opacity", fillOpacity.ToString("0.000", CultureInfo.InvariantCulture));
						}
					}
				}
				else
				{
					// Other colour spaces are converted by NTC.L, and the result and opacity are
					// set directly on the path.
					fill = this.B.L(graphicState.FillColorSpec);
					path.SetAttribute("Fill", fill);
					if (fillOpacity != 1.0)
					{
						path.SetAttribute("opacity", fillOpacity.ToString("0.000", CultureInfo.InvariantCulture));
					}
				}
			}
			else
			{
				path.SetAttribute("Fill", "#00000000");
			}
			// The even-odd rule is written whenever EO_FILL is set, independent of whether a fill
			// colour was produced.
			if ((flags & ImGearPDEPathOpFlags.EO_FILL) != 0)
			{
				path.SetAttribute("FillRule", "evenodd");
			}
			if ((flags & ImGearPDEPathOpFlags.STROKE) != 0)
			{
				if (graphicState != null)
				{
					string stroke = this.B.L(graphicState.StrokeColorSpec);
					path.SetAttribute("Stroke", stroke);
					// The line width is measured by mapping (0,0) and (w,w) through the transform.
					// The absolute x and y differences give the device width along each axis. For
					// example, width 1 under scale 2 horizontally and 3 vertically gives
					// widthScale 2 and heightScale 3.
					ImGearPDFFixedPoint origin = new ImGearPDFFixedPoint(ImGearPDF.DoubleToFixed(0.0), ImGearPDF.DoubleToFixed(0.0));
					ImGearPDFFixedPoint corner = new ImGearPDFFixedPoint(graphicState.LineWidth, graphicState.LineWidth);
					ImGearDoublePoint deviceOrigin = transform.D(origin, false);
					ImGearDoublePoint deviceCorner = transform.D(corner, false);
					double widthScale = Math.Abs(deviceCorner.X - deviceOrigin.X);
					double heightScale = Math.Abs(deviceCorner.Y - deviceOrigin.Y);
					double thickness;
					// With a six-entry matrix where entries 1 and 4 match, widthScale is used.
					// Where only entries 2 and 5 match, heightScale is used. In every other case
					// the two are averaged, so 2 and 3 from the example give 2.5.
					if (matrix.Length == 6 && (matrix[1] == matrix[4] || matrix[2] == matrix[5]))
					{
						thickness = ((matrix[1] != matrix[4]) ? heightScale : widthScale);
					}
					else
					{
						thickness = (widthScale + heightScale) / 2.0;
					}
					path.SetAttribute("StrokeThickness", thickness.ToString("0.000", CultureInfo.InvariantCulture));
					if (strokeOpacity != 1.0)
					{
						path.SetAttribute("stroke-opacity", strokeOpacity.ToString("0.000", CultureInfo.InvariantCulture));
					}
				}
				else
				{
					path.SetAttribute("Stroke", "#00000000");
					if (strokeOpacity != 1.0)
					{
						path.SetAttribute("stroke-opacity", strokeOpacity.ToString("0.000", CultureInfo.InvariantCulture));
					}
				}
			}
			// When a group was created, for a blend mode or a pattern fill, the path goes inside
			// it and only the group is attached to the current element.
			if (group != null)
			{
				group.AppendChild(path);
				this.currentElement.AppendChild(group);
			}
			else
			{
				this.currentElement.AppendChild(path);
			}
		}

		/// <summary>
		/// Reads the dictionary's Matrix array into 16.16 fixed-point fields. It starts from the
		/// identity matrix, where 65536 stands for 1.0. Any exception is swallowed, and the entries
		/// copied before it remain.
		/// </summary>
		private ImGearPDFFixedMatrix GetShadingMatrix(ImageGear.Formats.PDF.ImGearPDFBasDict dictionary)
		{
			ImGearPDFFixedMatrix matrix = new ImGearPDFFixedMatrix();
			matrix.A = 65536;
			matrix.D = 65536;
			try
			{
				using (ImGearPDFBasObj matrixObject = dictionary.Get(new ImGearPDFAtom("Matrix")))
				{
					if (matrixObject.Type == ImGearPDFBasicType.ARRAY)
					{
						ImageGear.Formats.PDF.ImGearPDFBasArray values = matrixObject as ImageGear.Formats.PDF.ImGearPDFBasArray;
						matrix.A = ZPC.C(values, 0u);
						matrix.B = ZPC.C(values, 1u);
						matrix.C = ZPC.C(values, 2u);
						matrix.D = ZPC.C(values, 3u);
						matrix.H = ZPC.C(values, 4u);
						matrix.V = ZPC.C(values, 5u);
					}
				}
			}
			catch (Exception)
			{
			}
			return matrix;
		}

		/// <summary>
		/// Returns the identity matrix in fixed point: fields are cleared with Empty, then A and D
		/// are set to 1.
		/// </summary>
		internal ImGearPDFFixedMatrix DB()
		{
			ImGearPDFFixedMatrix matrix = new ImGearPDFFixedMatrix();
			matrix.Empty();
			matrix.A = matrix.D = ImGearPDF.IntToFixed(1);
			return matrix;
		}

		/// <summary>
		/// Finds a DefinitionList anywhere in the document. If none exists it inserts one as the
		/// root's first child, then returns the first match from the node list.
		/// </summary>
		internal XmlNode EB()
		{
			XmlNodeList elementsByTagName = this.SvgDocument.GetElementsByTagName("DefinitionList");
			if (elementsByTagName == null || elementsByTagName.Count == 0)
			{
				XmlElement definitions = this.SvgDocument.CreateElement("DefinitionList", this.SvgDocument.DocumentElement.NamespaceURI);
				this.SvgDocument.DocumentElement.InsertBefore(definitions, this.SvgDocument.DocumentElement.FirstChild);
			}
			return elementsByTagName[0];
		}

		/// <summary>
		/// Handles a pattern fill: reads the pattern dictionary from the colour object and, when
		/// its Type entry is the integer 2, rasterises its Function through IB. The shading's own
		/// Matrix supplies the transform. A resulting image is stored as a named brush through PB,
		/// and "url(#name)" is returned; otherwise the result stays transparent.
		/// </summary>
		private string GetPatternFill(WOC color)
		{
			string fill = "#00000000";
			ImGearPDFBasObj pattern = null;
			ImGearPDFBasInt patternType = null;
			ImGearPDFBasObj function = null;
			try
			{
				pattern = color.FJ();
				if (pattern.Type == ImGearPDFBasicType.DICTIONARY)
				{
					ImageGear.Formats.PDF.ImGearPDFBasDict dictionary = pattern as ImageGear.Formats.PDF.ImGearPDFBasDict;
					patternType = dictionary.Get(new ImGearPDFAtom("Type")) as ImGearPDFBasInt;
					if (patternType.Value == 2)
					{
						// The counter advances before rendering, so a failed render still consumes
						// a brush number.
						int index = this.brushCounter;
						this.brushCounter = index + 1;
						string brushName = "XpsSolidColorBrush" + index.ToString();
						function = dictionary.Get(new ImGearPDFAtom("Function"));
						ImGearPDFFixedMatrix matrix = this.GetShadingMatrix(dictionary);
						ImGearRasterPage image = null;
						ImGearRasterPage mask = null;
						this.IB(function, XTC.K(matrix), ref image, ref mask);
						if (image != null)
						{
							this.PB(image, brushName);
							fill = "url(#" + brushName + ")";
						}
					}
				}
			}
			finally
			{
				// The pattern, type and function objects are disposed on every path, including
				// exceptions, since each was fetched from the dictionary.
				if (pattern != null)
				{
					pattern.Dispose();
				}
				if (patternType != null)
				{
					patternType.Dispose();
				}
				if (function != null)
				{
					function.Dispose();
				}
			}
			return fill;
		}

		/// <summary>
		/// Draws a shading operation: XTC combines the page, the matrix stack and the shading
		/// matrix into a device matrix, and IB rasterises with it. When a mask comes back, its
		/// bytes are merged into an alpha channel before the image is embedded in a new group at
		/// the rounded F position.
		/// </summary>
		internal void GB(ImGearPDFBasObj shading, ImGearPDFFixedMatrix matrix, string blendMode, ImGearPDFFixedMatrix[] matrices)
		{
			XTC transform = new XTC(this.L, matrices, matrix);
			double[,] deviceMatrix = transform.S();
			ImGearRasterPage image = null;
			ImGearRasterPage mask = null;
			this.IB(shading, deviceMatrix, ref image, ref mask);
			if (image != null)
			{
				XmlElement group = this.SvgDocument.CreateElement("g", this.SvgDocument.DocumentElement.NamespaceURI);
				this.SetBlendMode(group, blendMode);
				// Rounds half up for positive coordinates, so 12.5 becomes 13. The cast truncates
				// toward zero, so -0.7 becomes 0.
				int x = (int)(this.F.X + 0.5);
				int y = (int)(this.F.Y + 0.5);
				try
				{
					if (mask != null)
					{
						// After conversion the loop treats every pixel as four bytes with alpha
						// last, so the write offset starts at 3 and steps by 4 while the mask
						// advances one byte per pixel. For example, pixel 2 of a row gets its
						// alpha at offset+11.
						ImGearRasterProcessing.ConvertColorSpace(image, new ImGearColorSpace(ImGearColorSpaceIDs.RGB | ImGearColorSpaceIDs.Alpha));
						for (int row = 0; row < image.DIB.Height; row++)
						{
							int width = image.DIB.Width;
							ImGearArrayRef imageRow = image.DIB.GetRaster(row);
							ImGearArrayRef maskRow = mask.DIB.GetRaster(row);
							byte[] imageBytes = (byte[])imageRow.Content;
							int imageOffset = imageRow.Offset + 3;
							byte[] maskBytes = (byte[])maskRow.Content;
							int maskOffset = maskRow.Offset;
							for (int column = 0; column < width; column++)
							{
								imageBytes[imageOffset] = maskBytes[maskOffset];
								imageOffset += 4;
								maskOffset++;
							}
						}
					}
				}
				catch (Exception)
				{
				}
				// Any failure in the conversion or copy is swallowed, and the image is still
				// embedded, possibly without transparency.
				this.OB(group, image, x, y);
				this.currentElement.AppendChild(group);
			}
		}

		/// <summary>
		/// Counts the leading non-NaN entries, which the render methods use as the channel count of
		/// a function result. For example, [0.2, 0.5, NaN, NaN] gives 2, and an empty array gives
		/// 0.
		/// </summary>
		internal int HB(float[] values)
		{
			int count;
			for (count = 0; count < values.Length; count++)
			{
				if (float.IsNaN(values[count]))
				{
					break;
				}
			}
			return count;
		}

		/// <summary>
		/// Reads FunctionType and rasterises only types 1, 2 and 3. It sizes an 8-bit raster in the
		/// shading's colour space plus an 8-bit single-channel mask, then hands both to the
		/// matching renderer. Any other type returns early and leaves image and mask as the caller
		/// passed them.
		/// </summary>
		internal void IB(ImGearPDFBasObj shading, double[,] transform, ref ImGearRasterPage image, ref ImGearRasterPage mask)
		{
			ImGearPDFBasObj shadingTypeObject = null;
			ImGearPDFBasObj domain = null;
			ImGearPDFBasObj function = null;
			UTC colorSpace = null;
			try
			{
				ImageGear.Formats.PDF.ImGearPDFBasDict dictionary = shading as ImageGear.Formats.PDF.ImGearPDFBasDict;
				shadingTypeObject = dictionary.BG(new ImGearPDFAtom("FunctionType"));
				int shadingType = ZPC.A(shadingTypeObject);
				if (shadingType != 1 && shadingType != 2 && shadingType != 3)
				{
					return;
				}
				domain = dictionary.BG(new ImGearPDFAtom("Domain"));
				function = dictionary.BG(new ImGearPDFAtom("Function"));
				colorSpace = new UTC(dictionary.BG(new ImGearPDFAtom("ColorSpace")));
				int width;
				int height;
				if (!this.E.IsEmpty())
				{
					double rectWidth = this.E.Right - this.E.Left;
					double rectHeight = this.E.Bottom - this.E.Top;
					// Rounds half away from zero, so 99.6 becomes 100 and -99.6 becomes -100. The
					// checks below then turn 0 into 1 and negatives into their absolute value, so
					// the raster is never empty.
					width = (int)((rectWidth < 0.0) ? (rectWidth - 0.5) : (rectWidth + 0.5));
					height = (int)((rectHeight < 0.0) ? (rectHeight - 0.5) : (rectHeight + 0.5));
				}
				else
				{
					width = this.L.SD.Width;
					height = this.L.SD.Height;
				}
				if (width == 0)
				{
					width = 1;
				}
				if (height == 0)
				{
					height = 1;
				}
				if (width < 0)
				{
					width = -width;
				}
				if (height < 0)
				{
					height = -height;
				}
				ImGearColorSpace space = colorSpace.M();
				// An unrecognised colour space nulls the image but leaves mask as passed.
				if (space.Value == ImGearColorSpaceIDs.Unknown)
				{
					image = null;
					return;
				}
				int[] channelDepths = new int[space.ColorChannelCount];
				for (int i = 0; i < channelDepths.Length; i++)
				{
					channelDepths[i] = 8;
				}
				// The image and mask share width and height, so row n of the mask lines up with
				// row n of the image.
				image = new ImGearRasterPage(width, height, space, channelDepths, true);
				int[] maskDepths = new int[]
				{
					8
				};
				mask = new ImGearRasterPage(width, height, new ImGearColorSpace(ImGearColorSpaceIDs.I), maskDepths, true);
				// The renderers' return values are ignored; their results reach the caller only
				// through the ref parameters.
				switch (shadingType)
				{
				case 1:
					this.RenderFunctionShading(dictionary, transform, colorSpace, domain, function, ref image, ref mask);
					break;
				case 2:
					this.RenderAxialShading(dictionary, transform, colorSpace, domain, function, ref image, ref mask);
					break;
				case 3:
					this.RenderRadialShading(dictionary, transform, colorSpace, domain, function, ref image, ref mask);
					break;
				}
			}
			finally
			{
				if (colorSpace != null)
				{
					colorSpace.Dispose();
				}
				if (shadingTypeObject != null)
				{
					shadingTypeObject.Dispose();
				}
				if (domain != null)
				{
					domain.Dispose();
				}
				if (function != null)
				{
					function.Dispose();
				}
			}
		}

		/// <summary>
		/// A single function (dictionary or stream) is evaluated once through TOC.FG. An array of
		/// functions is evaluated with the same input, and the first output of each becomes one
		/// channel, so three functions give a three-channel colour. Any other type returns null.
		/// </summary>
		private float[] EvaluateFunction(ImGearPDFBasObj function, float[] input)
		{
			float[] result = null;
			if (function.Type == ImGearPDFBasicType.DICTIONARY || function.Type == ImGearPDFBasicType.STREAM)
			{
				result = TOC.FG(function.S, input);
			}
			else if (function.Type == ImGearPDFBasicType.ARRAY)
			{
				ImageGear.Formats.PDF.ImGearPDFBasArray functions = function as ImageGear.Formats.PDF.ImGearPDFBasArray;
				int length = functions.Length;
				result = new float[length];
				for (int i = 0; i < length; i++)
				{
					using (ImGearPDFBasObj item = functions.Get((uint)i))
					{
						float[] output = TOC.FG(item.S, input);
						result[i] = output[0];
					}
				}
			}
			return result;
		}

		/// <summary>
		/// Samples the two-input function on a 101 by 101 grid over the Domain [xMin xMax yMin
		/// yMax], defaulting to 0..1 on both axes. Each device pixel is mapped back into domain
		/// space through the transform combined with the shading's Matrix. Pixels just outside are
		/// clamped, those further out are masked, and the rest are bilinearly interpolated from the
		/// four surrounding samples.
		/// </summary>
		private ImGearPage RenderFunctionShading(ImageGear.Formats.PDF.ImGearPDFBasDict shading, double[,] transform, UTC colorSpace, ImGearPDFBasObj domain, ImGearPDFBasObj function, ref ImGearRasterPage image, ref ImGearRasterPage mask)
		{
			ImGearColorSpace space = colorSpace.M();
			if (space.Value == ImGearColorSpaceIDs.Unknown)
			{
				return null;
			}
			ImGearPDFBasObj domainObject = null;
			ImGearPDFBasObj functionObject = null;
			try
			{
				domainObject = shading.BG(new ImGearPDFAtom("Domain"));
				ImGearPDFFixedMatrix matrix = this.GetShadingMatrix(shading);
				functionObject = shading.BG(new ImGearPDFAtom("Function"));
				double xMin = 0.0;
				double xMax = 1.0;
				double yMin = 0.0;
				double yMax = 1.0;
				if (domainObject is ImageGear.Formats.PDF.ImGearPDFBasArray)
				{
					ImageGear.Formats.PDF.ImGearPDFBasArray domainArray = domainObject as ImageGear.Formats.PDF.ImGearPDFBasArray;
					xMin = ImGearPDF.FixedToDouble(ZPC.C(domainArray, 0u));
					xMax = ImGearPDF.FixedToDouble(ZPC.C(domainArray, 1u));
					yMin = ImGearPDF.FixedToDouble(ZPC.C(domainArray, 2u));
					yMax = ImGearPDF.FixedToDouble(ZPC.C(domainArray, 3u));
				}
				// 100 intervals per axis give 101 samples each, stored row-major with y outer.
				// Sample (x=3, y=2) therefore sits at index 2*101+3 = 205.
				int steps = 100;
				double xStep = (xMax - xMin) / (double)steps;
				double yStep = (yMax - yMin) / (double)steps;
				float[] input = new float[2];
				List<float[]> samples = new List<float[]>();
				for (int i = 0; i <= steps; i++)
				{
					input[1] = (float)(yMin + (double)i * yStep);
					for (int j = 0; j <= steps; j++)
					{
						input[0] = (float)(xMin + (double)j * xStep);
						float[] sample = this.EvaluateFunction(functionObject, input);
						samples.Add(sample);
					}
				}
				int channelCount = this.HB(samples[0]);
				// XTC.Q joins the device transform with the shading matrix, and XTC.R is applied
				// to the result. The final matrix maps a device pixel to domain coordinates in
				// row-vector form: u = x*m00 + y*m10 + m20.
				double[,] inverse = XTC.Q(transform, XTC.K(matrix));
				int left;
				int top;
				if (!this.E.IsEmpty())
				{
					// The smaller corner of E is truncated toward zero, so raster column 0
					// corresponds to device x equal to that truncated left edge.
					left = ((this.E.Left < this.E.Right) ? ((int)this.E.Left) : ((int)this.E.Right));
					top = ((this.E.Top < this.E.Bottom) ? ((int)this.E.Top) : ((int)this.E.Bottom));
				}
				else
				{
					left = 0;
					top = 0;
				}
				inverse = XTC.R(inverse);
				int width = image.DIB.Width;
				int height = image.DIB.Height;
				float[][] colors = new float[width][];
				for (int k = 0; k < colors.Length; k++)
				{
					colors[k] = new float[channelCount];
				}
				bool clipped = false;
				byte[] maskRow = new byte[mask.DIB.Width];
				// The tolerance is one twentieth of each range. With domain 0..1 it is 0.05, so u
				// = -0.03 clamps to 0 while u = -0.06 is masked.
				double xTolerance = (xMax - xMin) / 20.0;
				double yTolerance = (yMax - yMin) / 20.0;
				for (int row = 0; row < height; row++)
				{
					int deviceY = row + top;
					for (int column = 0; column < width; column++)
					{
						int deviceX = column + left;
						double u = inverse[0, 0] * (double)deviceX + inverse[1, 0] * (double)deviceY + inverse[2, 0];
						double v = inverse[0, 1] * (double)deviceX + inverse[1, 1] * (double)deviceY + inverse[2, 1];
						maskRow[column] = byte.MaxValue;
						if (u < xMin)
						{
							if (u > xMin - xTolerance)
							{
								u = xMin;
							}
							else
							{
								maskRow[column] = 0;
							}
						}
						else if (u > xMax)
						{
							if (u < xMax + xTolerance)
							{
								u = xMax;
							}
							else
							{
								maskRow[column] = 0;
							}
						}
						if (v < yMin)
						{
							if (v > yMin - yTolerance)
							{
								v = yMin;
							}
							else
							{
								maskRow[column] = 0;
							}
						}
						else if (v > yMax)
						{
							if (v < yMax + yTolerance)
							{
								v = yMax;
							}
							else
							{
								maskRow[column] = 0;
							}
						}
						// A masked pixel keeps whatever colour its column slot last held; the zero
						// mask byte hides it, and clipped ensures the mask is returned.
						if (maskRow[column] == 0)
						{
							clipped = true;
						}
						else
						{
							// Converts u and v to fractional grid positions. With xStep 0.01, u =
							// 0.253 gives position 25.3, so xIndex is 25 and xFraction is about
							// 0.3.
							double xPosition = (u - xMin) / xStep;
							double yPosition = (v - yMin) / yStep;
							int xIndex = (int)xPosition;
							int yIndex = (int)yPosition;
							double xFraction = xPosition - (double)xIndex;
							double yFraction = yPosition - (double)yIndex;
							int x0;
							int x1;
							// A zero fraction uses one sample twice. A position at or past the
							// last interval clamps both ends to index 100, so u equal to xMax
							// stays inside the 101-sample grid.
							if (xFraction == 0.0)
							{
								x0 = (x1 = xIndex);
							}
							else if (xIndex < steps)
							{
								x0 = xIndex;
								x1 = xIndex + 1;
							}
							else
							{
								x0 = (x1 = steps);
							}
							int y0;
							int y1;
							if (yFraction == 0.0)
							{
								y0 = (y1 = yIndex);
							}
							else if (yIndex < steps)
							{
								y0 = yIndex;
								y1 = yIndex + 1;
							}
							else
							{
								y0 = (y1 = steps);
							}
							// Bilinear blend: the y0 row and the y1 row are each interpolated
							// along x, and the two results are then mixed by yFraction.
							float[] color00 = samples[y0 * (steps + 1) + x0];
							float[] color01 = samples[y0 * (steps + 1) + x1];
							float[] color10 = samples[y1 * (steps + 1) + x0];
							float[] color11 = samples[y1 * (steps + 1) + x1];
							for (int n = 0; n < colors[column].Length; n++)
							{
								double upper = (double)color00[n] * (1.0 - xFraction) + (double)color01[n] * xFraction;
								double lower = (double)color10[n] * (1.0 - xFraction) + (double)color11[n] * xFraction;
								colors[column][n] = (float)(upper * (1.0 - yFraction) + lower * yFraction);
							}
						}
					}
					// colorSpace.K packs the float row into 8-bit bytes. The image row and mask
					// row are then written at the same row index.
					byte[] pixels = colorSpace.K(colors);
					ImGearPixelArray pixelArray = new ImGearPixelArray(width, space.ColorChannelCount, 8, pixels);
					image.DIB.UpdateRowFrom(0, row, pixelArray);
					pixelArray = new ImGearPixelArray(width, 1, 8, maskRow);
					mask.DIB.UpdateRowFrom(0, row, pixelArray);
				}
				// When no pixel was masked, the mask is dropped so callers skip the alpha merge
				// entirely.
				if (!clipped)
				{
					mask = null;
				}
			}
			finally
			{
				if (domainObject != null)
				{
					domainObject.Dispose();
				}
				if (functionObject != null)
				{
					functionObject.Dispose();
				}
			}
			return image;
		}

		/// <summary>
		/// Samples the one-input function at 101 points across the Domain, default 0..1, and reads
		/// the Extend flags and the axis endpoints from Coords. It maps each device pixel through
		/// the transform alone, unlike the function shading, which also folds in the Matrix. The
		/// pixel is projected onto the axis and its colour interpolated linearly between
		/// neighbouring samples.
		/// </summary>
		private ImGearRasterPage RenderAxialShading(ImageGear.Formats.PDF.ImGearPDFBasDict shading, double[,] transform, UTC colorSpace, ImGearPDFBasObj domain, ImGearPDFBasObj function, ref ImGearRasterPage image, ref ImGearRasterPage mask)
		{
			ImGearColorSpace space = colorSpace.M();
			if (space.Value == ImGearColorSpaceIDs.Unknown)
			{
				return null;
			}
			ImGearPDFBasObj coordsObject = null;
			ImGearPDFBasObj domainObject = null;
			ImGearPDFBasObj functionObject = null;
			ImGearPDFBasObj extendObject = null;
			try
			{
				coordsObject = shading.BG(new ImGearPDFAtom("Coords"));
				domainObject = shading.BG(new ImGearPDFAtom("Domain"));
				functionObject = shading.BG(new ImGearPDFAtom("Function"));
				extendObject = shading.BG(new ImGearPDFAtom("Extend"));
				// Both Extend flags default to false when the array is absent or an entry is not a
				// boolean.
				bool[] extend = new bool[2];
				if (extendObject is ImageGear.Formats.PDF.ImGearPDFBasArray)
				{
					using (ImGearPDFBasObj extendStart = (extendObject as ImageGear.Formats.PDF.ImGearPDFBasArray).Get(0u))
					{
						if (extendStart is ImageGear.Formats.PDF.ImGearPDFBasBool)
						{
							extend[0] = (extendStart as ImageGear.Formats.PDF.ImGearPDFBasBool).Value;
						}
					}
					using (ImGearPDFBasObj extendEnd = (extendObject as ImageGear.Formats.PDF.ImGearPDFBasArray).Get(1u))
					{
						if (extendEnd is ImageGear.Formats.PDF.ImGearPDFBasBool)
						{
							extend[1] = (extendEnd as ImageGear.Formats.PDF.ImGearPDFBasBool).Value;
						}
					}
				}
				double domainStart = 0.0;
				double domainEnd = 1.0;
				if (domainObject is ImageGear.Formats.PDF.ImGearPDFBasArray)
				{
					domainStart = ImGearPDF.FixedToDouble(ZPC.C(domainObject as ImageGear.Formats.PDF.ImGearPDFBasArray, 0u));
					domainEnd = ImGearPDF.FixedToDouble(ZPC.C(domainObject as ImageGear.Formats.PDF.ImGearPDFBasArray, 1u));
				}
				// Without a Coords array both image and mask are nulled, so the caller embeds
				// nothing.
				if (!(coordsObject is ImageGear.Formats.PDF.ImGearPDFBasArray))
				{
					image = null;
					mask = null;
					return image;
				}
				ImageGear.Formats.PDF.ImGearPDFBasArray coords = coordsObject as ImageGear.Formats.PDF.ImGearPDFBasArray;
				double x0 = ZPC.F(coords, 0);
				double y0 = ZPC.F(coords, 1);
				double x1 = ZPC.F(coords, 2);
				double y1 = ZPC.F(coords, 3);
				List<float[]> samples = new List<float[]>();
				int steps = 100;
				double step = (domainEnd - domainStart) / (double)steps;
				float[] input = new float[1];
				for (int i = 0; i <= steps; i++)
				{
					input[0] = (float)(domainStart + (double)i * step);
					float[] sample = this.EvaluateFunction(functionObject, input);
					samples.Add(sample);
				}
				int channelCount = this.HB(samples[0]);
				double[,] inverse = XTC.R(transform);
				int left;
				int top;
				if (!this.E.IsEmpty())
				{
					double minX = (this.E.Left < this.E.Right) ? this.E.Left : this.E.Right;
					double minY = (this.E.Top < this.E.Bottom) ? this.E.Top : this.E.Bottom;
					// Unlike the function and radial shadings, the smaller corner is rounded half
					// away from zero here, so 10.6 gives 11 and -10.6 gives -11.
					left = ((minX < 0.0) ? ((int)(minX - 0.5)) : ((int)(minX + 0.5)));
					top = ((minY < 0.0) ? ((int)(minY - 0.5)) : ((int)(minY + 0.5)));
				}
				else
				{
					left = 0;
					top = 0;
				}
				int width = image.DIB.Width;
				int height = image.DIB.Height;
				float[][] colors = new float[width][];
				for (int j = 0; j < colors.Length; j++)
				{
					colors[j] = new float[channelCount];
				}
				ShadingVector start = new ShadingVector(x0, y0);
				ShadingVector end = new ShadingVector(x1, y1);
				double axisLength = (end - start).Length();
				// direction becomes the unit vector from the start point to the end point, used in
				// the projection below.
				ShadingVector direction = (end - start) / axisLength;
				direction = direction.Normalize();
				bool clipped = false;
				byte[] maskRow = new byte[mask.DIB.Width];
				// step is reused as a tolerance of one twentieth of the domain. With domain 0..1,
				// t = -0.03 clamps to the start colour even without extension, while t = -0.06 is
				// masked unless Extend[0] is true.
				step = (domainEnd - domainStart) / 20.0;
				for (int row = 0; row < height; row++)
				{
					int deviceY = row + top;
					for (int column = 0; column < width; column++)
					{
						int deviceX = column + left;
						double u = inverse[0, 0] * (double)deviceX + inverse[1, 0] * (double)deviceY + inverse[2, 0];
						double v = inverse[0, 1] * (double)deviceX + inverse[1, 1] * (double)deviceY + inverse[2, 1];
						// Projects the device pixel onto the unit axis and divides by the axis
						// length, so t runs from the domain start at the start point to the domain
						// end at the end point. For example, with an axis from (0,0) to (200,0), domain 0..1
						// and a pixel at u=50, t = 50 / 200 = 0.25.
						double t = domainStart + (new ShadingVector(u, v) - start) * direction / axisLength * (domainEnd - domainStart);
						maskRow[column] = byte.MaxValue;
						if (t < domainStart)
						{
							if (!extend[0] && t <= domainStart - step)
							{
								maskRow[column] = 0;
								clipped = true;
								continue;
							}
							t = domainStart;
						}
						else if (t > domainEnd)
						{
							if (!extend[1] && t >= domainEnd + step)
							{
								maskRow[column] = 0;
								clipped = true;
								continue;
							}
							t = domainEnd;
						}
						// This index math measures t from the domain start, with 100 intervals
						// covering the domain. For example, for domain 0..1, t=0.253 gives position 25.3, so the colour is
						// 70% of sample 25 and 30% of sample 26.
						double position = (t - domainStart) / (domainEnd - domainStart) * (double)steps;
						int index = (int)position;
						double fraction = position - (double)index;
						// A zero fraction copies one sample exactly, which also covers t at the
						// domain end (position 100). A non-zero fraction at index 100 or above
						// falls through to the last sample.
						if (fraction == 0.0)
						{
							Array.Copy(samples[index], colors[column], colors[column].Length);
						}
						else if (index < samples.Count - 1)
						{
							float[] lowerColor = samples[index];
							float[] upperColor = samples[index + 1];
							for (int n = 0; n < colors[column].Length; n++)
							{
								colors[column][n] = (float)((double)lowerColor[n] * (1.0 - fraction) + (double)upperColor[n] * fraction);
							}
						}
						else
						{
							Array.Copy(samples[samples.Count - 1], colors[column], colors[column].Length);
						}
					}
					byte[] pixels = colorSpace.K(colors);
					ImGearPixelArray pixelArray = new ImGearPixelArray(width, space.ColorChannelCount, 8, pixels);
					image.DIB.UpdateRowFrom(0, row, pixelArray);
					pixelArray = new ImGearPixelArray(width, 1, 8, maskRow);
					mask.DIB.UpdateRowFrom(0, row, pixelArray);
				}
				if (!clipped)
				{
					mask = null;
				}
			}
			finally
			{
				if (extendObject != null)
				{
					extendObject.Dispose();
				}
				if (coordsObject != null)
				{
					coordsObject.Dispose();
				}
				if (domainObject != null)
				{
					domainObject.Dispose();
				}
				if (functionObject != null)
				{
					functionObject.Dispose();
				}
			}
			return image;
		}

		/// <summary>
		/// Reads two circles (x0, y0, r0 and x1, y1, r1) from Coords and samples the function at
		/// 101 points over the Domain. For each device pixel it builds coefficients a, b and c from
		/// the pixel's offset, the centre offset and the radius change. It takes the larger root of
		/// a*t*t + b*t + c = 0 as the interpolation parameter, then clamps, masks and interpolates
		/// as the axial shading does.
		/// </summary>
		private ImGearPage RenderRadialShading(ImageGear.Formats.PDF.ImGearPDFBasDict shading, double[,] transform, UTC colorSpace, ImGearPDFBasObj domain, ImGearPDFBasObj function, ref ImGearRasterPage image, ref ImGearRasterPage mask)
		{
			ImGearColorSpace space = colorSpace.M();
			if (space.Value == ImGearColorSpaceIDs.Unknown)
			{
				return null;
			}
			ImGearPDFBasObj coordsObject = null;
			ImGearPDFBasObj domainObject = null;
			ImGearPDFBasObj functionObject = null;
			ImGearPDFBasObj extendObject = null;
			try
			{
				coordsObject = shading.BG(new ImGearPDFAtom("Coords"));
				domainObject = shading.BG(new ImGearPDFAtom("Domain"));
				functionObject = shading.BG(new ImGearPDFAtom("Function"));
				double domainStart = 0.0;
				double domainEnd = 1.0;
				if (domainObject is ImageGear.Formats.PDF.ImGearPDFBasArray)
				{
					domainStart = ImGearPDF.FixedToDouble(ZPC.C(domainObject as ImageGear.Formats.PDF.ImGearPDFBasArray, 0u));
					domainEnd = ImGearPDF.FixedToDouble(ZPC.C(domainObject as ImageGear.Formats.PDF.ImGearPDFBasArray, 1u));
				}
				extendObject = shading.BG(new ImGearPDFAtom("Extend"));
				bool[] extend = new bool[2];
				if (extendObject is ImageGear.Formats.PDF.ImGearPDFBasArray)
				{
					using (ImGearPDFBasObj extendStart = (extendObject as ImageGear.Formats.PDF.ImGearPDFBasArray).Get(0u))
					{
						if (extendStart is ImageGear.Formats.PDF.ImGearPDFBasBool)
						{
							extend[0] = (extendStart as ImageGear.Formats.PDF.ImGearPDFBasBool).Value;
						}
					}
					using (ImGearPDFBasObj extendEnd = (extendObject as ImageGear.Formats.PDF.ImGearPDFBasArray).Get(1u))
					{
						if (extendEnd is ImageGear.Formats.PDF.ImGearPDFBasBool)
						{
							extend[1] = (extendEnd as ImageGear.Formats.PDF.ImGearPDFBasBool).Value;
						}
					}
				}
				if (!(coordsObject is ImageGear.Formats.PDF.ImGearPDFBasArray))
				{
					image = null;
					mask = null;
					return image;
				}
				ImageGear.Formats.PDF.ImGearPDFBasArray coords = coordsObject as ImageGear.Formats.PDF.ImGearPDFBasArray;
				double x0 = ZPC.F(coords, 0);
				double y0 = ZPC.F(coords, 1);
				double r0 = ZPC.F(coords, 2);
				double x1 = ZPC.F(coords, 3);
				double y1 = ZPC.F(coords, 4);
				double r1 = ZPC.F(coords, 5);
				List<float[]> samples = new List<float[]>();
				int steps = 100;
				double step = (domainEnd - domainStart) / (double)steps;
				float[] input = new float[1];
				for (int i = 0; i <= steps; i++)
				{
					input[0] = (float)(domainStart + (double)i * step);
					float[] sample = this.EvaluateFunction(functionObject, input);
					samples.Add(sample);
				}
				int channelCount = this.HB(samples[0]);
				double[,] inverse = XTC.R(transform);
				int left;
				int top;
				if (!this.E.IsEmpty())
				{
					// As in the function shading, the smaller corner of E is truncated rather than
					// rounded.
					left = ((this.E.Left < this.E.Right) ? ((int)this.E.Left) : ((int)this.E.Right));
					top = ((this.E.Top < this.E.Bottom) ? ((int)this.E.Top) : ((int)this.E.Bottom));
				}
				else
				{
					left = 0;
					top = 0;
				}
				int width = image.DIB.Width;
				int height = image.DIB.Height;
				float[][] colors = new float[width][];
				for (int j = 0; j < colors.Length; j++)
				{
					colors[j] = new float[channelCount];
				}
				bool clipped = false;
				byte[] maskRow = new byte[mask.DIB.Width];
				// The tolerance is again one twentieth of the domain, used only on the far side
				// below.
				step = (domainEnd - domainStart) / 20.0;
				for (int row = 0; row < height; row++)
				{
					int deviceY = row + top;
					for (int column = 0; column < width; column++)
					{
						int deviceX = column + left;
						double u = inverse[0, 0] * (double)deviceX + inverse[1, 0] * (double)deviceY + inverse[2, 0];
						double v = inverse[0, 1] * (double)deviceX + inverse[1, 1] * (double)deviceY + inverse[2, 1];
						double t;
						double dx = u - x0;
						double dy = v - y0;
						double centerDx = x1 - x0;
						double centerDy = y1 - y0;
						double radiusDelta = r1 - r0;
						double a = centerDx * centerDx + centerDy * centerDy - radiusDelta * radiusDelta;
						double b = dx * centerDx + dy * centerDy - r0 * radiusDelta;
						double c = dx * dx + dy * dy - r0 * r0;
						// When the radius changes exactly as fast as the centre moves, the
						// equation is linear. A zero b then has no solution, and the pixel is
						// masked out.
						if (a == 0.0)
						{
							if (b == 0.0)
							{
								maskRow[column] = 0;
								clipped = true;
								continue;
							}
							t = -c / b;
						}
						else
						{
							double discriminant = b * b - 4.0 * a * c;
							// No real root means no circle passes through this pixel. The pixel is
							// masked out.
							if (discriminant < 0.0)
							{
								maskRow[column] = 0;
								clipped = true;
								continue;
							}
							discriminant = Math.Sqrt(discriminant);
							double first = (0.0 - b + discriminant) / (2.0 * a);
							double second = (0.0 - b - discriminant) / (2.0 * a);
							// Of two real roots the larger is kept, so where both parameters land
							// on the pixel, the one with the larger parameter supplies its colour.
							t = Math.Max(first, second);
						}
						maskRow[column] = byte.MaxValue;
						// The parameter is scaled into the domain. Values below the start always
						// clamp to the start colour, whatever Extend[0] says. Above the end, with
						// domain 0..1, 1.03 clamps to 1, while 1.06 is masked unless Extend[1] is
						// true.
						double value = t * (domainEnd - domainStart) + domainStart;
						if (value < domainStart)
						{
							value = domainStart;
						}
						else if (value > domainEnd)
						{
							if (!extend[1] && value >= domainEnd + step)
							{
								maskRow[column] = 0;
								clipped = true;
								continue;
							}
							value = domainEnd;
						}
						// Same 100-interval lookup as the axial shading. For example, value 0.42
						// in domain 0..1 gives position 42, which has zero fraction and copies
						// sample 42 directly.
						double position = (value - domainStart) / (domainEnd - domainStart) * (double)steps;
						int index = (int)position;
						double fraction = position - (double)index;
						if (fraction == 0.0)
						{
							Array.Copy(samples[index], colors[column], colors[column].Length);
						}
						else if (index < samples.Count - 1)
						{
							float[] lowerColor = samples[index];
							float[] upperColor = samples[index + 1];
							for (int n = 0; n < colors[column].Length; n++)
							{
								colors[column][n] = (float)((double)lowerColor[n] * (1.0 - fraction) + (double)upperColor[n] * fraction);
							}
						}
						else
						{
							Array.Copy(samples[samples.Count - 1], colors[column], colors[column].Length);
						}
					}
					byte[] pixels = colorSpace.K(colors);
					ImGearPixelArray pixelArray = new ImGearPixelArray(width, space.ColorChannelCount, 8, pixels);
					image.DIB.UpdateRowFrom(0, row, pixelArray);
					pixelArray = new ImGearPixelArray(width, 1, 8, maskRow);
					mask.DIB.UpdateRowFrom(0, row, pixelArray);
				}
				if (!clipped)
				{
					mask = null;
				}
			}
			finally
			{
				if (extendObject != null)
				{
					extendObject.Dispose();
				}
				if (coordsObject != null)
				{
					coordsObject.Dispose();
				}
				if (domainObject != null)
				{
					domainObject.Dispose();
				}
				if (functionObject != null)
				{
					functionObject.Dispose();
				}
			}
			return image;
		}

		/// <summary>
		/// Writes an isolation and mix-blend-mode style, replacing any style already present. An
		/// empty string leaves the element unchanged.
		/// </summary>
		private void SetBlendMode(XmlElement element, string blendMode)
		{
			if (blendMode != string.Empty)
			{
				element.SetAttribute("style", "isolation: isolate; mix-blend-mode: " + blendMode + ")");
			}
		}

		/// <summary>
		/// Embeds a raster as an imagebrush element with x, y, w and h. A CMYK or CMY page is first
		/// converted to RGB in place, which changes the caller's page too. The pixels are then
		/// encoded as a base64 data URI in xlink:href and the element is appended to parent.
		/// </summary>
		internal void OB(XmlNode parent, ImGearPage page, int x, int y)
		{
			int width = page.DIB.Width;
			int height = page.DIB.Height;
			XmlElement element = this.SvgDocument.CreateElement("imagebrush", this.SvgDocument.DocumentElement.NamespaceURI);
			element.SetAttribute("x", x.ToString());
			element.SetAttribute("y", y.ToString());
			element.SetAttribute("w", page.DIB.Width.ToString(CultureInfo.InvariantCulture));
			element.SetAttribute("h", page.DIB.Height.ToString(CultureInfo.InvariantCulture));
			ImGearColorSpace colorSpace = page.DIB.ColorSpace;
			if (colorSpace.Value == ImGearColorSpaceIDs.CMYK || colorSpace.Value == ImGearColorSpaceIDs.CMY)
			{
				ImGearRasterProcessing.ConvertColorSpace(page as ImGearRasterPage, new ImGearColorSpace(ImGearColorSpaceIDs.RGB));
			}
			ImGearSavingFormats saveFormat;
			string formatName;
			// Rasters under 128 pixels without alpha use uncompressed BMP; all others use PNG. A
			// 10 by 12 raster (120 pixels) becomes BMP, while 16 by 8 (128 pixels) becomes PNG.
			if (width * height < 128 && !page.DIB.ColorSpace.ContainsAlpha)
			{
				saveFormat = ImGearSavingFormats.BMP_UNCOMP;
				formatName = "BMP";
			}
			else
			{
				saveFormat = ImGearSavingFormats.PNG;
				formatName = "PNG";
			}
			StringBuilder stringBuilder = new StringBuilder();
			stringBuilder.Append("data:image/");
			stringBuilder.Append(formatName);
			stringBuilder.Append(";base64,");
			ImGearSaveOptions saveOptions = new ImGearSaveOptions();
			// The colour profile is left out of the encoded bytes, so the data URI carries pixels
			// only.
			saveOptions.EmbedColorProfile = false;
			using (MemoryStream memoryStream = new MemoryStream())
			{
				ImGearFileFormats.I(page, memoryStream, 0, ImGearSavingModes.OVERWRITE, saveFormat, saveOptions);
				stringBuilder.Append(Convert.ToBase64String(memoryStream.ToArray()));
			}
			// Created in the xlink namespace so it serialises as xlink:href under the prefix the
			// root declares.
			XmlAttribute link = this.SvgDocument.CreateAttribute("xlink", "href", "http://www.w3.org/1999/xlink");
			link.InnerText = stringBuilder.ToString();
			element.Attributes.Append(link);
			parent.AppendChild(element);
		}

		/// <summary>
		/// Creates a tiling ImageBrush named by CacheName at the truncated F position. The pixels
		/// are embedded inside the brush at offset 0,0 through OB, and the brush is placed in the
		/// DefinitionList found or created by EB.
		/// </summary>
		internal void PB(ImGearPage page, string name)
		{
			int x = (int)this.F.X;
			int y = (int)this.F.Y;
			int width = page.DIB.Width;
			int height = page.DIB.Height;
			XmlElement brush = this.SvgDocument.CreateElement("ImageBrush", this.SvgDocument.DocumentElement.NamespaceURI);
			brush.SetAttribute("CacheName", name);
			brush.SetAttribute("x", x.ToString());
			brush.SetAttribute("y", y.ToString());
			brush.SetAttribute("w", width.ToString());
			brush.SetAttribute("h", height.ToString());
			brush.SetAttribute("TileMode", "Tile");
			XmlNode definitions = this.EB();
			this.OB(brush, page, 0, 0);
			definitions.AppendChild(brush);
		}

		/// <summary>
		/// Emits a Rect sized from the absolute width and height of the item's rectangle,
		/// positioned by the item's transform string, and filled through NTC.L. A non-empty
		/// renderTransform is written as a RenderTransform attribute using the blend style format.
		/// A non-empty blend mode wraps the Rect in a group.
		/// </summary>
		internal void QB(BUC item, string blendMode, string renderTransform, ImGearPDEGraphicState graphicState)
		{
			XmlElement rect = this.SvgDocument.CreateElement("Rect", this.SvgDocument.DocumentElement.NamespaceURI);
			ImGearDoubleRectangle rectangle = item.Rectangle;
			rect.SetAttribute("w", Math.Abs(rectangle.Width).ToString("0.000", CultureInfo.InvariantCulture));
			rect.SetAttribute("h", Math.Abs(rectangle.Height).ToString("0.000", CultureInfo.InvariantCulture));
			rect.SetAttribute("transform", item.Transform);
			// graphicState is used without a null check, unlike in BB, so callers must supply one.
			string fill = this.B.L(graphicState.FillColorSpec);
			rect.SetAttribute("Fill", fill);
			if (!string.IsNullOrEmpty(renderTransform))
			{
				rect.SetAttribute("RenderTransform", "isolation: isolate; mix-blend-mode: " + renderTransform + ")");
			}
			if (blendMode != string.Empty)
			{
				XmlElement group = this.SvgDocument.CreateElement("g", this.SvgDocument.DocumentElement.NamespaceURI);
				this.SetBlendMode(group, blendMode);
				group.AppendChild(rect);
				this.currentElement.AppendChild(group);
			}
			else
			{
				this.currentElement.AppendChild(rect);
			}
		}

		/// <summary>
		/// Emits an Image that references image data by "#" plus the item's ImageDataId through
		/// xlink:href. Its CacheName is numbered by imageCounter, so the third call produces
		/// "Image2". Blend handling matches QB, except that renderTransform is compared only with
		/// the empty string.
		/// </summary>
		internal void RB(BUC item, string blendMode, string renderTransform)
		{
			XmlElement image = this.SvgDocument.CreateElement("Image", this.SvgDocument.DocumentElement.NamespaceURI);
			ImGearDoubleRectangle rectangle = item.Rectangle;
			image.SetAttribute("w", Math.Abs(rectangle.Width).ToString("0.000", CultureInfo.InvariantCulture));
			image.SetAttribute("h", Math.Abs(rectangle.Height).ToString("0.000", CultureInfo.InvariantCulture));
			image.SetAttribute("CacheName", "Image" + this.imageCounter.ToString());
			image.SetAttribute("transform", item.Transform);
			image.SetAttribute("opacity", "#00000000");
			this.imageCounter++;
			StringBuilder stringBuilder = new StringBuilder();
			stringBuilder.Append("#");
			stringBuilder.Append(item.ImageDataId);
			XmlAttribute link = this.SvgDocument.CreateAttribute("xlink", "href", "http://www.w3.org/1999/xlink");
			link.InnerText = stringBuilder.ToString();
			image.Attributes.Append(link);
			if (renderTransform != string.Empty)
			{
				image.SetAttribute("RenderTransform", "isolation: isolate; mix-blend-mode: " + renderTransform + ")");
			}
			if (blendMode != string.Empty)
			{
				XmlElement group = this.SvgDocument.CreateElement("g", this.SvgDocument.DocumentElement.NamespaceURI);
				this.SetBlendMode(group, blendMode);
				group.AppendChild(image);
				this.currentElement.AppendChild(group);
			}
			else
			{
				this.currentElement.AppendChild(image);
			}
		}

		/// <summary>
		/// Formats a 3x2 row-vector affine matrix as matrix(a,b,c,d,e,f), with six decimals for the
		/// linear part and three for the translation. Identity with translation (10.5, 20) gives
		/// "matrix(1.000000,0.000000,0.000000,1.000000,10.500,20.000)".
		/// </summary>
		public static string SB(double[,] matrix)
		{
			return "matrix(" + matrix[0, 0].ToString("0.000000", CultureInfo.InvariantCulture) + "," + matrix[0, 1].ToString("0.000000", CultureInfo.InvariantCulture) + "," + matrix[1, 0].ToString("0.000000", CultureInfo.InvariantCulture) + "," + matrix[1, 1].ToString("0.000000", CultureInfo.InvariantCulture) + "," + matrix[2, 0].ToString("0.000", CultureInfo.InvariantCulture) + "," + matrix[2, 1].ToString("0.000", CultureInfo.InvariantCulture) + ")";
		}

		/// <summary>
		/// Builds a Setter.Value element whose text is a XAML ResourceDictionary header followed by
		/// one DrawingImage entry per resource with non-empty byte data. Resources whose C is null
		/// or empty are skipped. Because the markup is assigned as InnerText, it is escaped on
		/// output rather than parsed into child elements.
		/// </summary>
		public void TB(WTC resources)
		{
			XmlElement setter = this.SvgDocument.CreateElement("Setter.Value", this.SvgDocument.DocumentElement.NamespaceURI);
			setter.InnerText = "<ResourceDictionary xmlns=\"http://schemas.microsoft.com/winfx/2006/xaml/presentation\" xmlns:x=\"http://schemas.microsoft.com/winfx/2006/xaml\">\r\n";
			StringBuilder stringBuilder = new StringBuilder();
			foreach (KeyValuePair<string, VTC> item in resources)
			{
				if (item.Value.C == null)
				{
					continue;
				}
				if (item.Value.C.GetLength(0) > 0)
				{
					stringBuilder.Append("<ImageBrush.ImageSource>\n");
					stringBuilder.AppendFormat("<DrawingImage x:Key=\"{0}\">\n", item.Key);
					string imageData = Convert.ToBase64String(item.Value.C);
					stringBuilder.AppendFormat("<DrawingImage.Drawing><ImageDrawing>{0}</ImageDrawing></DrawingImage.Drawing>\n</DrawingImage>\n</ImageBrush.ImageSource>\n", imageData);
				}
			}
			if (stringBuilder.Length > 0)
			{
				setter.InnerText += stringBuilder.ToString();
			}
			this.currentElement.AppendChild(setter);
		}

		/// <summary>
		/// Collects each glyph's existing StateXml element under a new Glyphs element after setting
		/// its text, x and y. AppendChild moves these elements out of any earlier parent, and they
		/// must already belong to this document. The blend style goes on the Glyphs element itself,
		/// not on a wrapping group.
		/// </summary>
		internal void UB(EUC textRun, string blendMode)
		{
			XmlElement glyphs = this.SvgDocument.CreateElement("Glyphs", this.SvgDocument.DocumentElement.NamespaceURI);
			foreach (EUC.DUC glyph in textRun.H)
			{
				XmlElement stateXml = glyph.StateXml;
				stateXml.InnerText = glyph.Text.ToString();
				stateXml.SetAttribute("x", glyph.X.ToString().Trim());
				stateXml.SetAttribute("y", glyph.Y.ToString().Trim());
				stateXml.SetAttribute("CacheName", "1.000");
				glyphs.AppendChild(stateXml);
			}
			if (blendMode != string.Empty)
			{
				this.SetBlendMode(glyphs, blendMode);
			}
			this.currentElement.AppendChild(glyphs);
		}

		/// <summary>
		/// Normalises two corners into a left, top, width and height Rect, with a transparent
		/// stroke and the page background as an RRGGBB fill. For example, red 255, green 128, blue
		/// 0 gives "#FF8000". It also stamps the same width and height onto the current element.
		/// </summary>
		internal void VB(JTC page, ImGearDoublePoint first, ImGearDoublePoint second)
		{
			double left = Math.Min(first.X, second.X);
			double top = Math.Min(first.Y, second.Y);
			double right = Math.Max(first.X, second.X);
			double bottom = Math.Max(first.Y, second.Y);
			XmlElement rect = this.SvgDocument.CreateElement("Rect", this.SvgDocument.DocumentElement.NamespaceURI);
			rect.SetAttribute("x", left.ToString("0.000", CultureInfo.InvariantCulture));
			rect.SetAttribute("y", top.ToString("0.000", CultureInfo.InvariantCulture));
			rect.SetAttribute("w", (right - left).ToString("0.000", CultureInfo.InvariantCulture));
			rect.SetAttribute("h", (bottom - top).ToString("0.000", CultureInfo.InvariantCulture));
			rect.SetAttribute("Stroke", "#00000000");
			string fill = $"#{(int)page.BackgroundColor.Red:X2}{(int)page.BackgroundColor.Green:X2}{(int)page.BackgroundColor.Blue:X2}";
			rect.SetAttribute("Fill", fill);
			this.currentElement.SetAttribute("w", (right - left).ToString("0.000", CultureInfo.InvariantCulture));
			this.currentElement.SetAttribute("h", (bottom - top).ToString("0.000", CultureInfo.InvariantCulture));
			this.currentElement.AppendChild(rect);
		}

		/// <summary>
		/// Appends every element with CacheName set to its key, in the dictionary's enumeration
		/// order.
		/// </summary>
		internal void WB(Dictionary<string, XmlElement> elements)
		{
			foreach (KeyValuePair<string, XmlElement> item in elements)
			{
				XmlElement element = item.Value;
				element.SetAttribute("CacheName", item.Key);
				this.currentElement.AppendChild(element);
			}
		}

		/// <summary>
		/// Created once per instance under whichever element is current on the first call. Later
		/// calls return the same element even after the insertion point has moved.
		/// </summary>
		private XmlElement GetDefinitionList()
		{
			if (this.definitionList == null)
			{
				this.definitionList = this.SvgDocument.CreateElement("DefinitionList", this.SvgDocument.DocumentElement.NamespaceURI);
				this.currentElement.AppendChild(this.definitionList);
			}
			return this.definitionList;
		}

		/// <summary>
		/// For every brush in every list, adds an imagebrush to the cached definition list. Its
		/// href is a data URI built from D as the format name and B as the already-encoded base64
		/// text. A null or empty dictionary adds nothing and does not create the list.
		/// </summary>
		internal void YB(Dictionary<string, List<YPC.VPC>> brushes)
		{
			if (brushes != null && brushes.Count > 0)
			{
				XmlElement definitions = this.GetDefinitionList();
				foreach (KeyValuePair<string, List<YPC.VPC>> item in brushes)
				{
					foreach (YPC.VPC brush in item.Value)
					{
						XmlElement element = this.SvgDocument.CreateElement("imagebrush", this.SvgDocument.DocumentElement.NamespaceURI);
						element.SetAttribute("CacheName", brush.C);
						element.SetAttribute("opacity", "#00000000");
						element.SetAttribute("w", Math.Abs(brush.E).ToString("0.000", CultureInfo.InvariantCulture));
						element.SetAttribute("h", Math.Abs(brush.F).ToString("0.000", CultureInfo.InvariantCulture));
						StringBuilder stringBuilder = new StringBuilder();
						stringBuilder.Append("data:image/");
						stringBuilder.Append(brush.D);
						stringBuilder.Append(";base64,");
						stringBuilder.Append(brush.B);
						XmlAttribute link = this.SvgDocument.CreateAttribute("xlink", "href", "http://www.w3.org/1999/xlink");
						link.InnerText = stringBuilder.ToString();
						element.Attributes.Append(link);
						definitions.AppendChild(element);
					}
				}
			}
		}

		/// <summary>
		/// For each image, adds a PNG brush named "DrawingImage" plus the key, then a
		/// RenderTransform element keyed by the plain key. That element holds an Image linking to
		/// the brush. Key "7" yields brush CacheName "DrawingImage7" and Image href
		/// "#DrawingImage7".
		/// </summary>
		internal void ZB(Dictionary<string, YTC> images)
		{
			if (images != null && images.Count > 0)
			{
				XmlElement definitions = this.GetDefinitionList();
				foreach (KeyValuePair<string, YTC> item in images)
				{
					XmlElement transformElement = this.SvgDocument.CreateElement("RenderTransform", this.SvgDocument.DocumentElement.NamespaceURI);
					XmlElement imageElement = this.SvgDocument.CreateElement("Image", this.SvgDocument.DocumentElement.NamespaceURI);
					XmlElement brushElement = this.SvgDocument.CreateElement("imagebrush", this.SvgDocument.DocumentElement.NamespaceURI);
					transformElement.SetAttribute("CacheName", item.Key);
					string imageName = "DrawingImage" + item.Key;
					XmlAttribute reference = this.SvgDocument.CreateAttribute("xlink", "href", "http://www.w3.org/1999/xlink");
					reference.Value = "#" + imageName;
					imageElement.Attributes.Append(reference);
					transformElement.AppendChild(imageElement);
					brushElement.SetAttribute("CacheName", imageName);
					brushElement.SetAttribute("w", Math.Abs(item.Value.Width).ToString("0.000", CultureInfo.InvariantCulture));
					brushElement.SetAttribute("h", Math.Abs(item.Value.Height).ToString("0.000", CultureInfo.InvariantCulture));
					brushElement.SetAttribute("opacity", "#00000000");
					StringBuilder stringBuilder = new StringBuilder();
					stringBuilder.Append("data:image/");
					stringBuilder.Append("PNG");
					stringBuilder.Append(";base64,");
					stringBuilder.Append(item.Value.ImageBase64);
					XmlAttribute link = this.SvgDocument.CreateAttribute("xlink", "href", "http://www.w3.org/1999/xlink");
					link.InnerText = stringBuilder.ToString();
					brushElement.Attributes.Append(link);
					definitions.AppendChild(brushElement);
					definitions.AppendChild(transformElement);
				}
			}
		}

		/// <summary>
		/// True when the current element already has a style attribute, such as one written by X or
		/// SetBlendMode, which tells callers a blend mode is set.
		/// </summary>
		internal bool AC()
		{
			return this.currentElement.HasAttribute("style");
		}

		internal void BC(string blendMode)
		{
			this.SetBlendMode(this.currentElement, blendMode);
		}

		/// <summary>
		/// Joins the six entries row by row ([0,0], [0,1], [1,0], [1,1], [2,0], [2,1]) with three
		/// decimals, drops the trailing comma, and sets the result as the current element's
		/// transform. The identity matrix gives "matrix(1.000,0.000,0.000,1.000,0.000,0.000)".
		/// </summary>
		internal void CC(double[,] matrix)
		{
			string text = string.Empty;
			for (int i = 0; i < 3; i++)
			{
				for (int j = 0; j < 2; j++)
				{
					text += matrix[i, j].ToString("0.000", CultureInfo.InvariantCulture);
					text += ",";
				}
			}
			text = text.Remove(text.Length - 1);
			this.currentElement.SetAttribute("transform", "matrix(" + text + ")");
		}

		/// <summary>
		/// Minimal 2D vector for the axial projection. Multiplying two vectors yields their dot
		/// product, while multiplying by a double scales the vector.
		/// </summary>
		internal class ShadingVector
		{
			public double X;

			public double Y;

			public ShadingVector(double x, double y)
			{
				this.X = x;
				this.Y = y;
			}

			public static ShadingVector operator +(ShadingVector left, ShadingVector right)
			{
				return new ShadingVector(left.X + right.X, left.Y + right.Y);
			}

			public static ShadingVector operator -(ShadingVector left, ShadingVector right)
			{
				return new ShadingVector(left.X - right.X, left.Y - right.Y);
			}

			public static ShadingVector operator *(ShadingVector vector, double factor)
			{
				return new ShadingVector(vector.X * factor, vector.Y * factor);
			}

			public static ShadingVector operator /(ShadingVector vector, double divisor)
			{
				return new ShadingVector(vector.X / divisor, vector.Y / divisor);
			}

			public static double operator *(ShadingVector left, ShadingVector right)
			{
				return left.X * right.X + left.Y * right.Y;
			}

			public double Length()
			{
				return Math.Sqrt(this * this);
			}

			/// <summary>
			/// A zero-length vector returns the diagonal unit vector (√0.5, √0.5) instead of
			/// dividing by zero.
			/// </summary>
			public ShadingVector Normalize()
			{
				double length = this.Length();
				if (length == 0.0)
				{
					return new ShadingVector(Math.Sqrt(0.5), Math.Sqrt(0.5));
				}
				return new ShadingVector(this.X / length, this.Y / length);
			}
		}
	}
}
