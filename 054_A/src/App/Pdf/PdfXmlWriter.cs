/*
 * Builds an XML document from PDF page content, then writes it to a stream. Callers move a cursor
 * element with BeginElement and EndElement, and the Add methods append paths, rectangles, masks,
 * images and resource entries at that cursor. Shadings of types 1, 2 and 3 are sampled into raster
 * pages, with an optional grayscale mask, then embedded as base64 image data. Color profile
 * settings in ImGearColorProfileManager are global, so each push of settings onto profileStack
 * must be matched by RestoreColorProfiles. Default RGB and CMYK profiles are loaded once per
 * process and guarded by profileLock.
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

namespace App.Pdf
{
	/// <summary>
	/// Holds one XML document for its lifetime along with mutable cursor state. It takes no locks
	/// around instance members, so one instance should be driven from a single thread.
	/// </summary>
	internal class PdfXmlWriter
	{
		/// <summary>
		/// A small mutable 2D vector used by the axial shading math. The operators always return
		/// new instances.
		/// </summary>
		internal class Vector2D
		{
			public double X;

			public double Y;

			public Vector2D(double s, double t)
			{
				this.X = s;
				this.Y = t;
			}

			public static Vector2D operator +(Vector2D s, Vector2D t)
			{
				return new Vector2D(s.X + t.X, s.Y + t.Y);
			}

			public static Vector2D operator -(Vector2D s, Vector2D t)
			{
				return new Vector2D(s.X - t.X, s.Y - t.Y);
			}

			public static Vector2D operator *(Vector2D s, double t)
			{
				return new Vector2D(s.X * t, s.Y * t);
			}

			public static Vector2D operator /(Vector2D s, double t)
			{
				return new Vector2D(s.X / t, s.Y / t);
			}

			/// <summary>
			/// Dot product. For example, (3,4)*(1,2) gives 3*1 + 4*2 = 11.
			/// </summary>
			public static double operator *(Vector2D s, Vector2D t)
			{
				return s.X * t.X + s.Y * t.Y;
			}

			/// <summary>
			/// The length is the square root of the vector's dot product with itself, so (3,4)
			/// gives sqrt(25) = 5.
			/// </summary>
			public double Length()
			{
				return Math.Sqrt(this * this);
			}

			public Vector2D Normalized()
			{
				double num = this.Length();
				// A zero-length vector has no direction. Instead of dividing by zero, it returns
				// the diagonal unit vector (sqrt(0.5), sqrt(0.5)).
				if (num == 0.0)
				{
					return new Vector2D(Math.Sqrt(0.5), Math.Sqrt(0.5));
				}
				return new Vector2D(this.X / num, this.Y / num);
			}
		}

		/// <summary>
		/// Shared by all instances. The profile is read from disk on the first ApplyColorProfiles
		/// call that finds the manager's RGB profile unset and the file present, and it is reused
		/// after that.
		/// </summary>
		private static ImGearColorProfile defaultRgbProfile;

		private static ImGearColorProfile defaultCmykProfile;

		/// <summary>
		/// Serialises the lazy loading of both default profiles across threads. The static
		/// constructor creates it.
		/// </summary>
		private static object profileLock;

		private XmlDocument document;

		/// <summary>
		/// Turns PDF color specs into attribute strings for fills and strokes. It is built over the
		/// same XmlDocument.
		/// </summary>
		internal PdfColorConverter ColorSpaceWriter;

		/// <summary>
		/// Gives each AddMaskElement call a distinct id suffix. It is incremented after each use
		/// and starts at 0.
		/// </summary>
		private int maskCounter;

		/// <summary>
		/// Gives each rendered type-2 pattern a distinct id suffix. GetPatternFill post-increments
		/// it.
		/// </summary>
		private int patternCounter;

		/// <summary>
		/// Device-space area that shadings are rendered into. When it is empty, the page crop size
		/// is used with a zero offset.
		/// </summary>
		internal ImGearDoubleRectangle ClipRectangle;

		/// <summary>
		/// Device offset written as the position of shading images. AddRasterShading rounds it to
		/// the nearest integer, while AddImageElement truncates it.
		/// </summary>
		internal ImGearDoublePoint Origin = new ImGearDoublePoint(0.0, 0.0);

		/// <summary>
		/// Saved color-management settings. ApplyColorProfiles and SetColorProfiles each push one
		/// entry, and RestoreColorProfiles pops one entry and reinstates it.
		/// </summary>
		internal Stack<ColorConversionOptions> profileStack = new Stack<ColorConversionOptions>();

		/// <summary>
		/// Per-content default color space arrays, which may hold nulls. The top entry is read by
		/// ApplyCurrentColorSpaces, and entries are disposed when popped.
		/// </summary>
		internal Stack<ResourceTriple> ColorSpaceStack = new Stack<ResourceTriple>();

		/// <summary>
		/// Page used for PageMatrix construction and for the crop size when ClipRectangle is empty.
		/// It must be set before any shading is rendered.
		/// </summary>
		public ImGearPDFPage Page;

		/// <summary>
		/// Insertion cursor. Most Add methods append here, and BeginElement and EndElement move it
		/// down and up the tree.
		/// </summary>
		private XmlElement currentElement;

		/// <summary>
		/// Cached result of GetDefsElement. It stays null until that method first runs.
		/// </summary>
		private XmlElement resourcesElement;

		internal XmlDocument Document
		{
			get
			{
				return this.document;
			}
			set
			{
				this.document = value;
			}
		}

		/// <summary>
		/// Loads the skeleton XML from a resource string and puts the cursor at its root element.
		/// Every later CreateElement call borrows that root's namespace URI.
		/// </summary>
		public PdfXmlWriter()
		{
			this.Document = new XmlDocument();
			this.Document.InnerXml = hb.ResourceStrings.eV();
			this.ColorSpaceWriter = new PdfColorConverter(this.Document);
			this.currentElement = this.Document.DocumentElement;
			this.resourcesElement = null;
		}

		public XmlElement CurrentElement
		{
			get
			{
				return this.currentElement;
			}
		}

		/// <summary>
		/// Looks for a relative file first beside the assembly's Location and then beside its
		/// CodeBase path. It returns the first path that exists, or null when the file is in
		/// neither place.
		/// </summary>
		public string ResolveFilePath(string s)
		{
			string text = Path.Combine(Path.GetDirectoryName(Assembly.GetAssembly(typeof(PdfXmlWriter)).Location), s);
			if (File.Exists(text))
			{
				return text;
			}
			text = Path.Combine(Path.GetDirectoryName(new Uri(Assembly.GetExecutingAssembly().CodeBase).LocalPath), s);
			if (File.Exists(text))
			{
				return text;
			}
			return null;
		}

		/// <summary>
		/// Pushes the current global profile settings, fills any missing RGB or CMYK profile with
		/// the lazily loaded defaults, and then forces perceptual intent with profiles enabled.
		/// Call RestoreColorProfiles afterwards to undo this.
		/// </summary>
		public void ApplyColorProfiles()
		{
			// The save happens before any change, so the pop in RestoreColorProfiles brings back
			// exactly the caller's prior state, including null profiles.
			this.profileStack.Push(new ColorConversionOptions(ImGearColorProfileManager.EnableProfiles, ImGearColorProfileManager.RgbProfile, ImGearColorProfileManager.CmykProfile, ImGearColorProfileManager.RenderingIntent));
			// The quick unlocked check skips the lock when both profiles are already set. The
			// inner checks repeat the test under the lock.
			if (ImGearColorProfileManager.RgbProfile == null || ImGearColorProfileManager.CmykProfile == null)
			{
				lock (PdfXmlWriter.profileLock)
				{
					if (ImGearColorProfileManager.RgbProfile == null)
					{
						if (PdfXmlWriter.defaultRgbProfile == null)
						{
							// When the file cannot be found, the default stays null and the
							// manager profile is set to null. A later call will try the lookup
							// again.
							string text = this.ResolveFilePath(hb.ResourceStrings.ev());
							if (text != null)
							{
								using (Stream stream = File.OpenRead(text))
								{
									PdfXmlWriter.defaultRgbProfile = new ImGearColorProfile(stream);
								}
							}
						}
						ImGearColorProfileManager.RgbProfile = PdfXmlWriter.defaultRgbProfile;
					}
					if (ImGearColorProfileManager.CmykProfile == null)
					{
						if (PdfXmlWriter.defaultCmykProfile == null)
						{
							string text2 = this.ResolveFilePath(hb.ResourceStrings.eW());
							if (text2 != null)
							{
								using (Stream stream2 = File.OpenRead(text2))
								{
									PdfXmlWriter.defaultCmykProfile = new ImGearColorProfile(stream2);
								}
							}
						}
						ImGearColorProfileManager.CmykProfile = PdfXmlWriter.defaultCmykProfile;
					}
				}
			}
			// These are applied even if the profiles could not be loaded.
			ImGearColorProfileManager.RenderingIntent = ImGearRenderingIntents.Perceptual;
			ImGearColorProfileManager.EnableProfiles = true;
		}

		/// <summary>
		/// Undoes the most recent push by ApplyColorProfiles or SetColorProfiles. Calling it with
		/// no matching push throws, because Stack.Pop on an empty stack throws
		/// InvalidOperationException.
		/// </summary>
		public void RestoreColorProfiles()
		{
			// The saved SourceProfile slot holds the RGB profile and DestinationProfile holds the
			// CMYK profile, matching the argument order used when pushing.
			ColorConversionOptions i = this.profileStack.Pop();
			ImGearColorProfileManager.CmykProfile = i.DestinationProfile;
			ImGearColorProfileManager.RgbProfile = i.SourceProfile;
			ImGearColorProfileManager.RenderingIntent = i.Intent;
			ImGearColorProfileManager.EnableProfiles = i.Enabled;
		}

		/// <summary>
		/// Pushes the current settings and then installs the given RGB (s) and CMYK (t) ICC profile
		/// bytes and the intent u. A null array leaves that profile unchanged. EnableProfiles is
		/// not touched.
		/// </summary>
		public void SetColorProfiles(byte[] s, byte[] t, ImGearRenderingIntents u)
		{
			this.profileStack.Push(new ColorConversionOptions(ImGearColorProfileManager.EnableProfiles, ImGearColorProfileManager.RgbProfile, ImGearColorProfileManager.CmykProfile, ImGearColorProfileManager.RenderingIntent));
			if (s != null)
			{
				// Bytes that fail to parse as a profile are ignored, and the earlier RGB profile
				// stays in effect. The CMYK block below behaves the same way.
				try
				{
					using (MemoryStream stream = new MemoryStream(s))
					{
						ImGearColorProfileManager.RgbProfile = new ImGearColorProfile(stream);
					}
				}
				catch
				{
				}
			}
			if (t != null)
			{
				try
				{
					using (MemoryStream stream2 = new MemoryStream(t))
					{
						ImGearColorProfileManager.CmykProfile = new ImGearColorProfile(stream2);
					}
				}
				catch
				{
				}
			}
			// The intent is set even when neither profile was replaced. The push above still needs
			// a matching RestoreColorProfiles.
			ImGearColorProfileManager.RenderingIntent = u;
		}

		/// <summary>
		/// Reads the content's three default color spaces and keeps the underlying object arrays of
		/// those whose type is known, then pushes them as one ResourceTriple. If a lookup throws,
		/// nothing is pushed and the exception propagates.
		/// </summary>
		internal void PushColorSpaces(ImGearPDEContent s)
		{
			ImGearPDEColorSpace imGearPDEColorSpace = null;
			ImGearPDEColorSpace imGearPDEColorSpace2 = null;
			ImGearPDEColorSpace imGearPDEColorSpace3 = null;
			ResourceTriple item = null;
			try
			{
				ImGearPDFBasObj rgbIccBasObj = null;
				ImGearPDFBasObj cmykIccBasObj = null;
				ImGearPDFBasObj grayIccBasObj = null;
				imGearPDEColorSpace = s.GetDefaultColorSpace(new ImGearPDFAtom(hb.ResourceStrings.eb()));
				imGearPDEColorSpace2 = s.GetDefaultColorSpace(new ImGearPDFAtom(hb.ResourceStrings.eC()));
				imGearPDEColorSpace3 = s.GetDefaultColorSpace(new ImGearPDFAtom(hb.ResourceStrings.ew()));
				// A space whose type is UNKNOWN leaves its slot null in the triple.
				if (imGearPDEColorSpace.Type != ImGearPDEType.UNKNOWN)
				{
					rgbIccBasObj = imGearPDEColorSpace.GetCosObjectArray();
				}
				if (imGearPDEColorSpace2.Type != ImGearPDEType.UNKNOWN)
				{
					cmykIccBasObj = imGearPDEColorSpace2.GetCosObjectArray();
				}
				if (imGearPDEColorSpace3.Type != ImGearPDEType.UNKNOWN)
				{
					grayIccBasObj = imGearPDEColorSpace3.GetCosObjectArray();
				}
				item = new ResourceTriple(rgbIccBasObj, cmykIccBasObj, grayIccBasObj);
			}
			finally
			{
				// The color space wrappers are disposed whether or not reading succeeded. Only the
				// arrays taken from them survive in the triple.
				if (imGearPDEColorSpace != null)
				{
					imGearPDEColorSpace.Dispose();
				}
				if (imGearPDEColorSpace2 != null)
				{
					imGearPDEColorSpace2.Dispose();
				}
				if (imGearPDEColorSpace3 != null)
				{
					imGearPDEColorSpace3.Dispose();
				}
			}
			// The push must be balanced by PopColorSpaces, which disposes the triple.
			this.ColorSpaceStack.Push(item);
		}

		/// <summary>
		/// Pops the entry pushed by the matching PushColorSpaces and releases its resources. The
		/// null check allows for entries that were pushed as null.
		/// </summary>
		internal void PopColorSpaces()
		{
			ResourceTriple i = this.ColorSpaceStack.Pop();
			if (i != null)
			{
				i.Dispose();
			}
		}

		/// <summary>
		/// Installs ICC profiles extracted from the top ResourceTriple's first two entries by
		/// calling SetColorProfiles. Like that method, it pushes state, so RestoreColorProfiles is
		/// needed afterwards.
		/// </summary>
		internal void ApplyCurrentColorSpaces()
		{
			byte[] rgbXml = null;
			byte[] cmykXml = null;
			// Peek throws when no PushColorSpaces call has happened yet.
			ResourceTriple i = this.ColorSpaceStack.Peek();
			if (i != null)
			{
				rgbXml = ColorSpaceDecoder.ExtractIccProfile(i.Primary.Resource);
				cmykXml = ColorSpaceDecoder.ExtractIccProfile(i.Secondary.Resource);
			}
			// When no triple exists or no profile is extracted, null arrays are passed. The
			// current profiles stay, but a push still happens.
			this.SetColorProfiles(rgbXml, cmykXml, ImGearColorProfileManager.RenderingIntent);
		}

		/// <summary>
		/// Decodes the color space stored under key eX in the dictionary. It returns true only when
		/// that space carries an ICC profile and resolves to RGB or CMYK. In that case
		/// SetColorProfiles has pushed state and the caller owes one RestoreColorProfiles. When it
		/// returns false, nothing was pushed.
		/// </summary>
		internal bool TryApplyIccProfile(ImGearPDFBasDict s)
		{
			using (ColorSpaceDecoder e = new ColorSpaceDecoder(s.GetOrNull(new ImGearPDFAtom(hb.ResourceStrings.eX()))))
			{
				byte[] array = e.GetIccProfile();
				if (array != null)
				{
					ImGearColorSpace imGearColorSpace = e.GetColorSpace();
					// The profile bytes go into the RGB slot or the CMYK slot depending on the
					// decoded space. Other spaces, such as gray, fall through and return false.
					if (imGearColorSpace.Value == ImGearColorSpaceIDs.RGB)
					{
						this.SetColorProfiles(array, null, ImGearColorProfileManager.RenderingIntent);
						return true;
					}
					if (imGearColorSpace.Value == ImGearColorSpaceIDs.CMYK)
					{
						this.SetColorProfiles(null, array, ImGearColorProfileManager.RenderingIntent);
						return true;
					}
				}
			}
			return false;
		}

		/// <summary>
		/// Creates a container element as a child of the cursor and moves the cursor into it, so
		/// later Add calls nest inside it until EndElement runs. When s is null, the container gets
		/// no attributes.
		/// </summary>
		public void BeginElement(ImGearPDEElement s, string t)
		{
			XmlElement xmlElement = null;
			// All elements are created in the root element's namespace so that the output stays in
			// a single namespace.
			xmlElement = this.Document.CreateElement(hb.ResourceStrings.aO(), this.Document.DocumentElement.NamespaceURI);
			if (s != null)
			{
				bool flag = false;
				// Only form XObjects read their transparency group, and only form XObjects can
				// receive the name attribute from t.
				if (s is ImGearPDEForm)
				{
					using (ImGearPDEXGroup imGearPDEXGroup = (s as ImGearPDEForm).GetXGroup())
					{
						if (imGearPDEXGroup.Type == ImGearPDEType.XGROUP)
						{
							flag = imGearPDEXGroup.Isolated;
						}
					}
					// The name is skipped when t equals the value of K(). Otherwise it is wrapped
					// as EY() + t + Ey(), the same way SetNameAttribute does it.
					if (t != hb.ResourceStrings.K())
					{
						xmlElement.SetAttribute(hb.ResourceStrings.Ex(), hb.ResourceStrings.EY() + t + hb.ResourceStrings.Ey());
					}
				}
				double num;
				double num2;
				// An isolated transparency group keeps the element's own opacity. Only
				// values other than 1 are written.
				if (flag)
				{
					num = s.GetStrokeOpacity();
					num2 = s.GetFillOpacity();
				}
				else
				{
					num = s.GetStrokeOpacity();
					num2 = s.GetFillOpacity();
				}
				// Full opacity is the default, so it is omitted. For example, a stroke opacity of
				// 0.5 writes an attribute, while 1.0 writes nothing.
				if (num != 1.0)
				{
					xmlElement.SetAttribute(hb.ResourceStrings.ex(), num.ToString(hb.ResourceStrings.H(), CultureInfo.InvariantCulture));
				}
				if (num2 != 1.0)
				{
					xmlElement.SetAttribute(hb.ResourceStrings.eY(), num2.ToString(hb.ResourceStrings.H(), CultureInfo.InvariantCulture));
				}
			}
			// The element is attached before the cursor moves, so the cursor always stays inside
			// the document tree.
			this.currentElement.AppendChild(xmlElement);
			this.currentElement = xmlElement;
		}

		/// <summary>
		/// Moves the cursor back to the parent. Each EndElement must pair with a BeginElement.
		/// Calling it at the root fails because the root's parent is the document node, which is
		/// not an XmlElement.
		/// </summary>
		public void EndElement()
		{
			this.currentElement = (XmlElement)this.currentElement.ParentNode;
		}

		/// <summary>
		/// Detaches the element at the cursor, returns it, and moves the cursor to its former
		/// parent. This lets a caller drop or relocate a group it has just built.
		/// </summary>
		public XmlElement RemoveCurrentElement()
		{
			XmlElement result = this.currentElement;
			this.currentElement = (XmlElement)this.currentElement.ParentNode;
			// The parent reference is taken before RemoveChild runs, because a detached node has
			// no parent.
			this.currentElement.RemoveChild(result);
			return result;
		}

		/// <summary>
		/// Writes the whole document with indentation and an XML declaration. Disposing the
		/// XmlWriter flushes the output. The stream stays open, because CloseOutput defaults to
		/// false.
		/// </summary>
		public void Save(Stream s)
		{
			XmlWriterSettings xmlWriterSettings = new XmlWriterSettings();
			xmlWriterSettings.Indent = true;
			xmlWriterSettings.OmitXmlDeclaration = false;
			using (XmlWriter xmlWriter = XmlWriter.Create(s, xmlWriterSettings))
			{
				this.Document.WriteTo(xmlWriter);
			}
		}

		/// <summary>
		/// Appends one path element with data string t. Fill and stroke come from the op flags u
		/// and the graphic state v, with fill opacity z and stroke opacity aa. s holds the raw path
		/// numbers and ab maps PDF space to device space. A wrapper element is added when a name x
		/// is given or the fill is a pattern.
		/// </summary>
		internal void AddPath(float[] s, string t, ImGearPDEPathOpFlags u, ImGearPDEGraphicState v, string x, double z, double aa, PageMatrix ab)
		{
			XmlElement xmlElement = null;
			// A non-empty name needs a wrapper that carries it, with the path nested inside.
			if (x != string.Empty)
			{
				xmlElement = this.Document.CreateElement(hb.ResourceStrings.aO(), this.Document.DocumentElement.NamespaceURI);
				this.SetNameAttribute(xmlElement, x);
			}
			XmlElement xmlElement2 = this.Document.CreateElement(hb.ResourceStrings.EZ(), this.Document.DocumentElement.NamespaceURI);
			xmlElement2.SetAttribute(hb.ResourceStrings.Ez(), t.Trim());
			// Without a fill flag, or without a graphic state, the path is written with the ey()
			// fill value.
			if ((u & (ImGearPDEPathOpFlags.FILL | ImGearPDEPathOpFlags.EO_FILL)) != 0 && v != null)
			{
				string text = hb.ResourceStrings.ey();
				// For a pattern color space, the fill reference and fill opacity go on the wrapper
				// element, not on the path. The wrapper is created here if no name already created
				// it.
				if (v.FillColorSpec.Space.Name.String == hb.ResourceStrings.ee())
				{
					if (v.FillColorSpec.Value.ColorObj != null)
					{
						text = this.GetPatternFill(v.FillColorSpec.Value.ColorObj as global::DigitalSignatures.Pattern);
						if (xmlElement == null)
						{
							xmlElement = this.Document.CreateElement(hb.ResourceStrings.aO(), this.Document.DocumentElement.NamespaceURI);
						}
						xmlElement.SetAttribute(hb.ResourceStrings.eZ(), text);
						if (z != 1.0)
						{
							xmlElement.SetAttribute(hb.ResourceStrings.eY(), z.ToString(hb.ResourceStrings.H(), CultureInfo.InvariantCulture));
						}
					}
				}
				else
				{
					// A solid fill is written directly on the path element, with the opacity only
					// when it is not 1.
					text = this.ColorSpaceWriter.ToColorString(v.FillColorSpec);
					xmlElement2.SetAttribute(hb.ResourceStrings.eZ(), text);
					if (z != 1.0)
					{
						xmlElement2.SetAttribute(hb.ResourceStrings.eY(), z.ToString(hb.ResourceStrings.H(), CultureInfo.InvariantCulture));
					}
				}
			}
			else
			{
				xmlElement2.SetAttribute(hb.ResourceStrings.eZ(), hb.ResourceStrings.ey());
			}
			// The even-odd flag adds a fill-rule attribute on top of whichever fill was chosen.
			if ((u & ImGearPDEPathOpFlags.EO_FILL) != 0)
			{
				xmlElement2.SetAttribute(hb.ResourceStrings.ez(), hb.ResourceStrings.ea());
			}
			// When stroking, a null graphic state still gives a stroke color from eI() and keeps
			// the opacity, but no width is written.
			if ((u & ImGearPDEPathOpFlags.STROKE) != 0)
			{
				if (v != null)
				{
					string text2 = this.ColorSpaceWriter.ToColorString(v.StrokeColorSpec);
					if (text2 == hb.ResourceStrings.FA())
					{
						text2 = hb.ResourceStrings.FA();
					}
					xmlElement2.SetAttribute(hb.ResourceStrings.Fa(), text2);
					// The line width is measured by mapping the origin and the point (w, w) to
					// device space and taking the absolute x and y differences. This captures
					// scaling but not translation.
					ImGearPDFFixedPoint ptPdf = new ImGearPDFFixedPoint(ImGearPDF.DoubleToFixed(0.0), ImGearPDF.DoubleToFixed(0.0));
					ImGearPDFFixedPoint pt = new ImGearPDFFixedPoint(v.LineWidth, v.LineWidth);
					ImGearDoublePoint imGearDoublePoint = ab.ToDevicePoint(ptPdf, false);
					ImGearDoublePoint imGearDoublePoint2 = ab.ToDevicePoint(pt, false);
					double num = Math.Abs(imGearDoublePoint2.X - imGearDoublePoint.X);
					double num2 = Math.Abs(imGearDoublePoint2.Y - imGearDoublePoint.Y);
					// Paths with other than 6 numbers, or whose pairs s[1],s[4] and s[2],s[5] both
					// differ, use the mean of the x and y extents. For example, extents 2 and 4
					// give 3. A 6-number path with s[1] == s[4] uses the x extent alone. Otherwise
					// the y extent is used.
					double value = ((s.Length != 6 || (s[1] != s[4] && s[2] != s[5])) ? ((num + num2) / 2.0) : ((s[1] != s[4]) ? num2 : num));
					xmlElement2.SetAttribute(hb.ResourceStrings.FB(), value.ToString(hb.ResourceStrings.H(), CultureInfo.InvariantCulture));
					if (aa != 1.0)
					{
						xmlElement2.SetAttribute(hb.ResourceStrings.ex(), aa.ToString(hb.ResourceStrings.H(), CultureInfo.InvariantCulture));
					}
				}
				else
				{
					xmlElement2.SetAttribute(hb.ResourceStrings.Fa(), hb.ResourceStrings.eI());
					if (aa != 1.0)
					{
						xmlElement2.SetAttribute(hb.ResourceStrings.ex(), aa.ToString(hb.ResourceStrings.H(), CultureInfo.InvariantCulture));
					}
				}
			}
			// The wrapper, when present, is what gets attached to the cursor, and the path becomes
			// its child.
			if (xmlElement != null)
			{
				xmlElement.AppendChild(xmlElement2);
				this.currentElement.AppendChild(xmlElement);
			}
			else
			{
				this.currentElement.AppendChild(xmlElement2);
			}
		}

		/// <summary>
		/// Reads six entries from the array under key M() into a 16.16 fixed-point matrix. It
		/// starts from the identity and returns it as is when the value is not an array.
		/// </summary>
		private ImGearPDFFixedMatrix ReadMatrix(ImGearPDFBasDict s)
		{
			ImGearPDFFixedMatrix imGearPDFFixedMatrix = new ImGearPDFFixedMatrix();
			// 65536 is 1.0 in 16.16 fixed point, so A and D start at the identity scale. B, C, H
			// and V start at zero.
			imGearPDFFixedMatrix.A = 65536;
			imGearPDFFixedMatrix.D = 65536;
			// Any exception while reading is swallowed. The result is then the identity with
			// whatever entries were already filled in.
			try
			{
				using (ImGearPDFBasObj imGearPDFBasObj = s.Get(new ImGearPDFAtom(hb.ResourceStrings.M())))
				{
					if (imGearPDFBasObj.Type == ImGearPDFBasicType.ARRAY)
					{
						ImGearPDFBasArray s2 = imGearPDFBasObj as ImGearPDFBasArray;
						imGearPDFFixedMatrix.A = global::Core.BasNumberReader.A(s2, 0u);
						imGearPDFFixedMatrix.B = global::Core.BasNumberReader.A(s2, 1u);
						imGearPDFFixedMatrix.C = global::Core.BasNumberReader.A(s2, 2u);
						imGearPDFFixedMatrix.D = global::Core.BasNumberReader.A(s2, 3u);
						imGearPDFFixedMatrix.H = global::Core.BasNumberReader.A(s2, 4u);
						imGearPDFFixedMatrix.V = global::Core.BasNumberReader.A(s2, 5u);
					}
				}
			}
			catch (Exception)
			{
			}
			return imGearPDFFixedMatrix;
		}

		/// <summary>
		/// Builds a fixed-point identity matrix by clearing every entry and then setting both
		/// diagonal scales to fixed 1.
		/// </summary>
		internal ImGearPDFFixedMatrix CreateIdentityMatrix()
		{
			ImGearPDFFixedMatrix imGearPDFFixedMatrix = new ImGearPDFFixedMatrix();
			imGearPDFFixedMatrix.Empty();
			ImGearPDFFixedMatrix obj = imGearPDFFixedMatrix;
			obj.A = obj.D = ImGearPDF.IntToFixed(1);
			return imGearPDFFixedMatrix;
		}

		/// <summary>
		/// Returns the first element in the whole document with tag Fb(). When there is none, one
		/// is created as the root's first child.
		/// </summary>
		internal XmlNode GetResourcesNode()
		{
			XmlNodeList elementsByTagName = this.Document.GetElementsByTagName(hb.ResourceStrings.Fb());
			// GetElementsByTagName returns a live list, so after the insert below, index 0 refers
			// to the new element. The null test never triggers, because the method returns a list,
			// not null.
			if (elementsByTagName == null || elementsByTagName.Count == 0)
			{
				XmlElement newChild = this.Document.CreateElement(hb.ResourceStrings.Fb(), this.Document.DocumentElement.NamespaceURI);
				this.Document.DocumentElement.InsertBefore(newChild, this.Document.DocumentElement.FirstChild);
			}
			return elementsByTagName[0];
		}

		/// <summary>
		/// Converts a shading pattern into an image resource and returns a fill reference to it.
		/// The default ey() value is returned whenever the pattern is not a dictionary, its FC()
		/// entry is not 2, or rendering produces no raster.
		/// </summary>
		private string GetPatternFill(global::DigitalSignatures.Pattern s)
		{
			string text = hb.ResourceStrings.ey();
			ImGearPDFBasObj imGearPDFBasObj = null;
			ImGearPDFBasInt imGearPDFBasInt = null;
			ImGearPDFBasObj imGearPDFBasObj2 = null;
			try
			{
				imGearPDFBasObj = s.GetFillOpacity();
				// Only a dictionary can hold the type number and the shading entry read below.
				if (imGearPDFBasObj.Type == ImGearPDFBasicType.DICTIONARY)
				{
					imGearPDFBasInt = (imGearPDFBasObj as ImGearPDFBasDict).Get(new ImGearPDFAtom(hb.ResourceStrings.FC())) as ImGearPDFBasInt;
					if (imGearPDFBasInt.Value == 2)
					{
						string text2 = hb.ResourceStrings.ee();
						// The counter advances before rendering, so an id can be used up even when
						// no image is produced. Ids stay unique either way.
						int num = this.patternCounter++;
						string text3 = text2 + num.ToString();
						imGearPDFBasObj2 = (imGearPDFBasObj as ImGearPDFBasDict).Get(new ImGearPDFAtom(hb.ResourceStrings.Fc()));
						ImGearPDFFixedMatrix s2 = this.ReadMatrix(imGearPDFBasObj as ImGearPDFBasDict);
						ImGearRasterPage z = null;
						ImGearRasterPage aa = null;
						// The mask output (aa) is discarded on this path. The pattern image is
						// stored without alpha.
						this.RenderShading(imGearPDFBasObj2, PageMatrix.ToMatrix(s2), ref z, ref aa);
						// The image is stored in the resources node under the new id, and the
						// returned string wraps that id between FD() and Ey().
						if (z != null)
						{
							this.AddImageElement(z, text3);
							text = hb.ResourceStrings.FD() + text3 + hb.ResourceStrings.Ey();
						}
					}
				}
			}
			finally
			{
				if (imGearPDFBasObj != null)
				{
					imGearPDFBasObj.Dispose();
				}
				if (imGearPDFBasInt != null)
				{
					imGearPDFBasInt.Dispose();
				}
				if (imGearPDFBasObj2 != null)
				{
					imGearPDFBasObj2.Dispose();
				}
			}
			return text;
		}

		/// <summary>
		/// Renders shading s through the matrix built from Page, the stack v and the current matrix
		/// t. It then appends a named container holding the raster at Origin. Nothing is appended
		/// when rendering yields no raster.
		/// </summary>
		internal void AddRasterShading(ImGearPDFBasObj s, ImGearPDFFixedMatrix t, string u, ImGearPDFFixedMatrix[] v)
		{
			PageMatrix ab = new PageMatrix(this.Page, v, t);
			double[,] t2 = ab.GetMatrix();
			ImGearRasterPage z = null;
			ImGearRasterPage aa = null;
			this.RenderShading(s, t2, ref z, ref aa);
			if (z != null)
			{
				XmlElement xmlElement = this.Document.CreateElement(hb.ResourceStrings.aO(), this.Document.DocumentElement.NamespaceURI);
				this.SetNameAttribute(xmlElement, u);
				// Adding 0.5 before truncating rounds a non-negative origin to the nearest pixel.
				// For example, 12.6 becomes 13.
				int num = (int)(this.Origin.X + 0.5);
				int num2 = (int)(this.Origin.Y + 0.5);
				try
				{
					// When a mask was produced, the raster is converted to RGBA and the mask bytes
					// become its alpha channel.
					if (aa != null)
					{
						ImGearRasterProcessing.ConvertColorSpace(z, new ImGearColorSpace(ImGearColorSpaceIDs.RGBA));
						for (int i = 0; i < z.DIB.Height; i++)
						{
							int width = z.DIB.Width;
							ImGearArrayRef raster = z.DIB.GetRaster(i);
							ImGearArrayRef raster2 = aa.DIB.GetRaster(i);
							byte[] array = (byte[])raster.Content;
							// In each RGBA row, pixel j's alpha sits at Offset + 3 + 4*j, while in
							// the gray mask row its value sits at Offset + j. For example, pixel 2
							// reads mask byte Offset + 2 into color byte Offset + 11.
							int num3 = raster.Offset + 3;
							byte[] array2 = (byte[])raster2.Content;
							int num4 = raster2.Offset;
							for (int j = 0; j < width; j++)
							{
								array[num3] = array2[num4];
								num3 += 4;
								num4++;
							}
						}
						// Any failure during conversion or copying is swallowed, and the raster is
						// appended as it is.
						aa = null;
					}
				}
				catch (Exception)
				{
				}
				this.AppendImageData(xmlElement, z, num, num2);
				this.currentElement.AppendChild(xmlElement);
			}
		}

		/// <summary>
		/// Counts the leading entries before the first NaN. For example, [0.2, 0.5, NaN, 0.1] gives
		/// 2. An array with no NaN gives its full length.
		/// </summary>
		internal int CountValidFloats(float[] s)
		{
			int result;
			for (result = 0; result < s.Length; result++)
			{
				if (float.IsNaN(s[result]))
				{
					break;
				}
			}
			return result;
		}

		/// <summary>
		/// Renders a shading dictionary into u, a color raster, and v, an 8-bit gray coverage mask.
		/// Both are sized to the clip rectangle or the crop box. t maps shading space to device
		/// space. It returns early, leaving u and v untouched, for shading types other than 1, 2
		/// and 3, and sets u to null for an unknown color space.
		/// </summary>
		internal void RenderShading(ImGearPDFBasObj s, double[,] t, ref ImGearRasterPage u, ref ImGearRasterPage v)
		{
			ImGearPDFBasObj imGearPDFBasObj = null;
			ImGearPDFBasObj imGearPDFBasObj2 = null;
			ImGearPDFBasObj imGearPDFBasObj3 = null;
			ColorSpaceDecoder e = null;
			try
			{
				ImGearPDFBasDict imGearPDFBasDict = s as ImGearPDFBasDict;
				imGearPDFBasObj = imGearPDFBasDict.GetOrNull(new ImGearPDFAtom(hb.ResourceStrings.Fd()));
				// This number picks the renderer in the switch below: 1 is function based, 2 is
				// axial and 3 is radial.
				int num = global::Core.BasNumberReader.A(imGearPDFBasObj);
				if (num != 1 && num != 2 && num != 3)
				{
					return;
				}
				imGearPDFBasObj2 = imGearPDFBasDict.GetOrNull(new ImGearPDFAtom(hb.ResourceStrings.FE()));
				imGearPDFBasObj3 = imGearPDFBasDict.GetOrNull(new ImGearPDFAtom(hb.ResourceStrings.Fe()));
				e = new ColorSpaceDecoder(imGearPDFBasDict.GetOrNull(new ImGearPDFAtom(hb.ResourceStrings.eX())));
				int num2;
				int num3;
				// Clip extents are rounded half away from zero. For example, a width of 10.6
				// becomes 11 and -3.4 becomes -3.
				if (!this.ClipRectangle.IsEmpty())
				{
					double num4 = this.ClipRectangle.Right - this.ClipRectangle.Left;
					double num5 = this.ClipRectangle.Bottom - this.ClipRectangle.Top;
					num2 = (int)((num4 < 0.0) ? (num4 - 0.5) : (num4 + 0.5));
					num3 = (int)((num5 < 0.0) ? (num5 - 0.5) : (num5 + 0.5));
				}
				else
				{
					num2 = this.Page.GetCropRectangle().Width;
					num3 = this.Page.GetCropRectangle().Height;
				}
				// A zero extent becomes 1 and a negative one is made positive, so a raster of at
				// least 1x1 can always be created.
				if (num2 == 0)
				{
					num2 = 1;
				}
				if (num3 == 0)
				{
					num3 = 1;
				}
				if (num2 < 0)
				{
					num2 = -num2;
				}
				if (num3 < 0)
				{
					num3 = -num3;
				}
				// The color space is decoded before allocation, so an unusable space produces no
				// raster.
				ImGearColorSpace imGearColorSpace = e.GetColorSpace();
				if (imGearColorSpace.Value == ImGearColorSpaceIDs.Unknown)
				{
					u = null;
					return;
				}
				int[] array = new int[imGearColorSpace.ColorChannelCount];
				for (int i = 0; i < array.Length; i++)
				{
					array[i] = 8;
				}
				// Each color channel gets 8 bits, and the raster is sized to exactly the device
				// area that the renderer's pixel loop covers.
				u = new ImGearRasterPage(num2, num3, imGearColorSpace, array, true);
				int[] bits = new int[1] { 8 };
				// The mask starts the same size. The renderers set it to null when no pixel was
				// masked, which tells callers to skip alpha.
				v = new ImGearRasterPage(num2, num3, new ImGearColorSpace(ImGearColorSpaceIDs.Gray), bits, true);
				switch (num)
				{
				case 1:
					this.RenderFunctionShading(imGearPDFBasDict, t, e, imGearPDFBasObj2, imGearPDFBasObj3, ref u, ref v);
					break;
				case 2:
					this.RenderAxialShading(imGearPDFBasDict, t, e, imGearPDFBasObj2, imGearPDFBasObj3, ref u, ref v);
					break;
				case 3:
					this.RenderRadialShading(imGearPDFBasDict, t, e, imGearPDFBasObj2, imGearPDFBasObj3, ref u, ref v);
					break;
				}
			}
			finally
			{
				if (e != null)
				{
					e.Dispose();
				}
				if (imGearPDFBasObj != null)
				{
					imGearPDFBasObj.Dispose();
				}
				if (imGearPDFBasObj2 != null)
				{
					imGearPDFBasObj2.Dispose();
				}
				if (imGearPDFBasObj3 != null)
				{
					imGearPDFBasObj3.Dispose();
				}
			}
		}

		/// <summary>
		/// Evaluates the function object s at input t. A dictionary or stream is one function
		/// returning all outputs. An array is read as one function per output, keeping the first
		/// value of each. Other object types return null.
		/// </summary>
		private float[] EvaluateFunction(ImGearPDFBasObj s, float[] t)
		{
			float[] result = null;
			if (s.Type == ImGearPDFBasicType.DICTIONARY || s.Type == ImGearPDFBasicType.STREAM)
			{
				result = GraphicStateHelper.ApplyFunction(s.NativeHandle, t);
			}
			else if (s.Type == ImGearPDFBasicType.ARRAY)
			{
				// For an array of N functions, the result has N entries. Each entry comes from a
				// separate ApplyFunction call with the same input.
				ImGearPDFBasArray imGearPDFBasArray = s as ImGearPDFBasArray;
				int length = imGearPDFBasArray.Length;
				result = new float[length];
				for (int i = 0; i < length; i++)
				{
					using (ImGearPDFBasObj imGearPDFBasObj = imGearPDFBasArray.Get((uint)i))
					{
						float[] array = GraphicStateHelper.ApplyFunction(imGearPDFBasObj.NativeHandle, t);
						result[i] = array[0];
					}
				}
			}
			return result;
		}

		/// <summary>
		/// Fills z by mapping each device pixel back through the inverted matrices into the
		/// function's 2D domain, then interpolating a precomputed 101 by 101 grid of function
		/// samples. Pixels well outside the domain are zeroed in the mask aa. It returns z, or null
		/// when the color space is unknown.
		/// </summary>
		private ImGearPage RenderFunctionShading(ImGearPDFBasDict s, double[,] t, ColorSpaceDecoder u, ImGearPDFBasObj v, ImGearPDFBasObj x, ref ImGearRasterPage z, ref ImGearRasterPage aa)
		{
			ImGearColorSpace imGearColorSpace = u.GetColorSpace();
			if (imGearColorSpace.Value == ImGearColorSpaceIDs.Unknown)
			{
				return null;
			}
			ImGearPDFBasObj imGearPDFBasObj = null;
			ImGearPDFBasObj imGearPDFBasObj2 = null;
			try
			{
				imGearPDFBasObj = s.GetOrNull(new ImGearPDFAtom(hb.ResourceStrings.FF()));
				ImGearPDFFixedMatrix imGearPDFFixedMatrix = this.ReadMatrix(s);
				imGearPDFBasObj2 = s.GetOrNull(new ImGearPDFAtom(hb.ResourceStrings.Ff()));
				double num = 0.0;
				double num2 = 1.0;
				double num3 = 0.0;
				double num4 = 1.0;
				// The domain defaults to [0,1] on both axes when no four-number array is present.
				if (imGearPDFBasObj is ImGearPDFBasArray)
				{
					ImGearPDFBasArray imGearPDFBasArray = imGearPDFBasObj as ImGearPDFBasArray;
					num = ImGearPDF.FixedToDouble(global::Core.BasNumberReader.A(imGearPDFBasArray, 0u));
					num2 = ImGearPDF.FixedToDouble(global::Core.BasNumberReader.A(imGearPDFBasArray, 1u));
					num3 = ImGearPDF.FixedToDouble(global::Core.BasNumberReader.A(imGearPDFBasArray, 2u));
					num4 = ImGearPDF.FixedToDouble(global::Core.BasNumberReader.A(imGearPDFBasArray, 3u));
				}
				// The grid has 100 steps per axis and so 101 sample points per axis. For a domain
				// of [0,2], each step is 0.02.
				int num5 = 100;
				double num6 = (num2 - num) / (double)num5;
				double num7 = (num4 - num3) / (double)num5;
				float[] array = new float[2];
				List<float[]> list = new List<float[]>();
				// Samples are stored row by row, with y in the outer loop. Sample (xi, yi) is
				// therefore at index yi*101 + xi.
				for (int i = 0; i <= num5; i++)
				{
					array[1] = (float)(num3 + (double)i * num7);
					for (int j = 0; j <= num5; j++)
					{
						array[0] = (float)(num + (double)j * num6);
						float[] item = this.EvaluateFunction(imGearPDFBasObj2, array);
						list.Add(item);
					}
				}
				// The first sample's count of values before any NaN sets the channel count for
				// every pixel.
				int num8 = this.CountValidFloats(list[0]);
				// The shading's own matrix is applied first and then the device matrix t. The
				// result is inverted below, so each pixel can be pulled back into domain space.
				double[,] t2 = PageMatrix.Concatenate(t, PageMatrix.ToMatrix(imGearPDFFixedMatrix));
				int num9;
				int num10;
				// The top-left of the clip rectangle is the pixel offset. The coordinates are
				// truncated here, while the size in RenderShading was rounded.
				if (!this.ClipRectangle.IsEmpty())
				{
					num9 = ((!(this.ClipRectangle.Left < this.ClipRectangle.Right)) ? ((int)this.ClipRectangle.Right) : ((int)this.ClipRectangle.Left));
					num10 = ((!(this.ClipRectangle.Top < this.ClipRectangle.Bottom)) ? ((int)this.ClipRectangle.Bottom) : ((int)this.ClipRectangle.Top));
				}
				else
				{
					num9 = 0;
					num10 = 0;
				}
				t2 = PageMatrix.Invert(t2);
				int width = z.DIB.Width;
				int height = z.DIB.Height;
				// One buffer per column is reused for every row, then encoded to bytes and written
				// as that row.
				float[][] array2 = new float[width][];
				for (int i = 0; i < array2.Length; i++)
				{
					array2[i] = new float[num8];
				}
				bool flag = false;
				byte[] array3 = new byte[aa.DIB.Width];
				// The tolerance is one twentieth of each domain width. With a domain of [0,1], x =
				// -0.03 is clamped to 0, while x = -0.07 is masked out.
				double num11 = (num2 - num) / 20.0;
				double num12 = (num4 - num3) / 20.0;
				for (int k = 0; k < height; k++)
				{
					int num13 = k + num10;
					for (int l = 0; l < width; l++)
					{
						int num14 = l + num9;
						// Pixel (x, y) is mapped as a row vector through the inverse. Entries
						// [2,0] and [2,1] hold the translation.
						double num15 = t2[0, 0] * (double)num14 + t2[1, 0] * (double)num13 + t2[2, 0];
						double num16 = t2[0, 1] * (double)num14 + t2[1, 1] * (double)num13 + t2[2, 1];
						array3[l] = byte.MaxValue;
						if (num15 < num)
						{
							if (num15 > num - num11)
							{
								num15 = num;
							}
							else
							{
								array3[l] = 0;
							}
						}
						else if (num15 > num2)
						{
							if (num15 < num2 + num11)
							{
								num15 = num2;
							}
							else
							{
								array3[l] = 0;
							}
						}
						if (num16 < num3)
						{
							if (num16 > num3 - num12)
							{
								num16 = num3;
							}
							else
							{
								array3[l] = 0;
							}
						}
						else if (num16 > num4)
						{
							if (num16 < num4 + num12)
							{
								num16 = num4;
							}
							else
							{
								array3[l] = 0;
							}
						}
						// A masked pixel keeps stale color values from the previous row in its
						// column buffer. They are hidden later only if the mask is applied.
						if (array3[l] == 0)
						{
							flag = true;
							continue;
						}
						// Converting to grid units gives cell index and fraction. For example, y =
						// 0.47 with step 0.01 gives row 47 with fraction 0.7 (allowing for
						// floating-point rounding), so rows 47 and 48 are blended.
						double num17 = (num15 - num) / num6;
						double num18 = (num16 - num3) / num7;
						int num19 = (int)num17;
						int num20 = (int)num18;
						double num21 = num17 - (double)num19;
						double num22 = num18 - (double)num20;
						int num23;
						int num24;
						// A zero fraction samples a grid point exactly. At the far edge, index
						// 100, both neighbours are the last column, so the index stays in range.
						if (num21 == 0.0)
						{
							num24 = (num23 = num19);
						}
						else if (num19 < num5)
						{
							num23 = num19;
							num24 = num19 + 1;
						}
						else
						{
							num24 = (num23 = num5);
						}
						int num25;
						int num26;
						if (num22 == 0.0)
						{
							num26 = (num25 = num20);
						}
						else if (num20 < num5)
						{
							num25 = num20;
							num26 = num20 + 1;
						}
						else
						{
							num26 = (num25 = num5);
						}
						// The four corners of the cell. Blending is done along x first on each
						// row, then between the two rows.
						float[] array4 = list[num25 * (num5 + 1) + num23];
						float[] array5 = list[num25 * (num5 + 1) + num24];
						float[] array6 = list[num26 * (num5 + 1) + num23];
						float[] array7 = list[num26 * (num5 + 1) + num24];
						for (int m = 0; m < array2[l].Length; m++)
						{
							double num27 = (double)array4[m] * (1.0 - num21) + (double)array5[m] * num21;
							double num28 = (double)array6[m] * (1.0 - num21) + (double)array7[m] * num21;
							array2[l][m] = (float)(num27 * (1.0 - num22) + num28 * num22);
						}
					}
					// EncodeSamples packs the per-column float samples into 8-bit channel bytes
					// for one row.
					byte[] array8 = u.EncodeSamples(array2);
					ImGearPixelArray pixels = new ImGearPixelArray(width, imGearColorSpace.ColorChannelCount, 8, array8);
					z.DIB.UpdateRowFrom(0, k, pixels);
					pixels = new ImGearPixelArray(width, 1, 8, array3);
					aa.DIB.UpdateRowFrom(0, k, pixels);
				}
				// When no pixel was masked, dropping the mask lets callers skip the alpha merge.
				if (!flag)
				{
					aa = null;
				}
			}
			finally
			{
				if (imGearPDFBasObj != null)
				{
					imGearPDFBasObj.Dispose();
				}
				if (imGearPDFBasObj2 != null)
				{
					imGearPDFBasObj2.Dispose();
				}
			}
			return z;
		}

		/// <summary>
		/// Renders an axial gradient. Each pixel is projected onto the segment between the two
		/// points read from FG(), mapped linearly into the domain, and then interpolated from 101
		/// precomputed function samples. Extend flags control clamping past each end. It sets z and
		/// aa to null when the coordinate entry is not an array.
		/// </summary>
		private ImGearRasterPage RenderAxialShading(ImGearPDFBasDict s, double[,] t, ColorSpaceDecoder u, ImGearPDFBasObj v, ImGearPDFBasObj x, ref ImGearRasterPage z, ref ImGearRasterPage aa)
		{
			ImGearColorSpace imGearColorSpace = u.GetColorSpace();
			if (imGearColorSpace.Value == ImGearColorSpaceIDs.Unknown)
			{
				return null;
			}
			ImGearPDFBasObj imGearPDFBasObj = null;
			ImGearPDFBasObj imGearPDFBasObj2 = null;
			ImGearPDFBasObj imGearPDFBasObj3 = null;
			ImGearPDFBasObj imGearPDFBasObj4 = null;
			try
			{
				imGearPDFBasObj = s.GetOrNull(new ImGearPDFAtom(hb.ResourceStrings.FG()));
				imGearPDFBasObj2 = s.GetOrNull(new ImGearPDFAtom(hb.ResourceStrings.FF()));
				imGearPDFBasObj3 = s.GetOrNull(new ImGearPDFAtom(hb.ResourceStrings.Ff()));
				imGearPDFBasObj4 = s.GetOrNull(new ImGearPDFAtom(hb.ResourceStrings.Fg()));
				// Both Extend flags default to false, and each is read only when its array element
				// is a boolean.
				bool[] array = new bool[2];
				if (imGearPDFBasObj4 is ImGearPDFBasArray)
				{
					using (ImGearPDFBasObj imGearPDFBasObj6 = (imGearPDFBasObj4 as ImGearPDFBasArray).Get(0u))
					{
						if (imGearPDFBasObj6 is ImGearPDFBasBool)
						{
							array[0] = (imGearPDFBasObj6 as ImGearPDFBasBool).Value;
						}
					}
					using (ImGearPDFBasObj imGearPDFBasObj7 = (imGearPDFBasObj4 as ImGearPDFBasArray).Get(1u))
					{
						if (imGearPDFBasObj7 is ImGearPDFBasBool)
						{
							array[1] = (imGearPDFBasObj7 as ImGearPDFBasBool).Value;
						}
					}
				}
				// The domain defaults to [0,1] when no two-number array is present.
				double num = 0.0;
				double num2 = 1.0;
				if (imGearPDFBasObj2 is ImGearPDFBasArray)
				{
					num = ImGearPDF.FixedToDouble(global::Core.BasNumberReader.A(imGearPDFBasObj2 as ImGearPDFBasArray, 0u));
					num2 = ImGearPDF.FixedToDouble(global::Core.BasNumberReader.A(imGearPDFBasObj2 as ImGearPDFBasArray, 1u));
				}
				if (imGearPDFBasObj is ImGearPDFBasArray)
				{
					ImGearPDFBasArray imGearPDFBasArray = imGearPDFBasObj as ImGearPDFBasArray;
					// Elements 0 and 1 give the start point and elements 2 and 3 give the end
					// point of the axis.
					double num3 = global::Core.BasNumberReader.A(imGearPDFBasArray, 0);
					double num4 = global::Core.BasNumberReader.A(imGearPDFBasArray, 1);
					double num5 = global::Core.BasNumberReader.A(imGearPDFBasArray, 2);
					double num6 = global::Core.BasNumberReader.A(imGearPDFBasArray, 3);
					List<float[]> list = new List<float[]>();
					// The samples are 101 evenly spaced domain values. For a domain of [0,1], they
					// are 0, 0.01, and so on up to 1.
					int num7 = 100;
					double num8 = (num2 - num) / (double)num7;
					float[] array2 = new float[1];
					for (int i = 0; i <= num7; i++)
					{
						array2[0] = (float)(num + (double)i * num8);
						float[] item = this.EvaluateFunction(imGearPDFBasObj3, array2);
						list.Add(item);
					}
					// The channel count comes from the first sample, up to any NaN.
					int num9 = this.CountValidFloats(list[0]);
					// Only t is inverted. The shading's own matrix is not combined in here, unlike
					// the function-based case.
					double[,] t2 = PageMatrix.Invert(t);
					int num10;
					int num11;
					// The clip offset is rounded half away from zero here, not truncated as in the
					// other two renderers.
					if (!this.ClipRectangle.IsEmpty())
					{
						double num12 = ((!(this.ClipRectangle.Left < this.ClipRectangle.Right)) ? this.ClipRectangle.Right : this.ClipRectangle.Left);
						double num13 = ((!(this.ClipRectangle.Top < this.ClipRectangle.Bottom)) ? this.ClipRectangle.Bottom : this.ClipRectangle.Top);
						num10 = (int)((num12 < 0.0) ? (num12 - 0.5) : (num12 + 0.5));
						num11 = (int)((num13 < 0.0) ? (num13 - 0.5) : (num13 + 0.5));
					}
					else
					{
						num10 = 0;
						num11 = 0;
					}
					int width = z.DIB.Width;
					int height = z.DIB.Height;
					float[][] array3 = new float[width][];
					for (int i = 0; i < array3.Length; i++)
					{
						array3[i] = new float[num9];
					}
					// The start point is iR and the end point iR2. num14 is the axis length and i3
					// is the unit direction along it.
					Vector2D iR = new Vector2D(num3, num4);
					Vector2D iR2 = new Vector2D(num5, num6);
					double num14 = (iR2 - iR).Length();
					Vector2D i3 = (iR2 - iR) / num14;
					i3 = i3.Normalized();
					bool flag = false;
					// The mask row buffer is reused for every row. Every pixel writes its byte
					// before any continue, so no stale values remain.
					byte[] array4 = new byte[aa.DIB.Width];
					num8 = (num2 - num) / 20.0;
					for (int k = 0; k < height; k++)
					{
						int num15 = k + num11;
						for (int l = 0; l < width; l++)
						{
							int num16 = l + num10;
							double num17 = t2[0, 0] * (double)num16 + t2[1, 0] * (double)num15 + t2[2, 0];
							double num18 = t2[0, 1] * (double)num16 + t2[1, 1] * (double)num15 + t2[2, 1];
							Vector2D iR3 = new Vector2D(num17, num18);
							// The projection onto the axis, divided by the axis length, gives the
							// fraction along it, which is then scaled into the domain. For an axis
							// from (0,0) to (100,0) with domain [0,1], pixel (25,7) gives 0.25.
							double num19 = (iR3 - iR) * i3 / num14 * (num2 - num) + num;
							array4[l] = byte.MaxValue;
							// Before the start, the value is clamped when Extend[0] is set or the
							// pixel is within 1/20 of the domain width. Otherwise it is masked.
							// The end is handled the same way with Extend[1].
							if (num19 < num)
							{
								if (array[0] || num19 > num - num8)
								{
									num19 = num;
								}
								else
								{
									array4[l] = 0;
									flag = true;
									continue;
								}
							}
							else if (num19 > num2)
							{
								if (array[1] || num19 < num2 + num8)
								{
									num19 = num2;
								}
								else
								{
									array4[l] = 0;
									flag = true;
									continue;
								}
							}
							// The domain value is turned into a fractional sample index. With 100
							// steps, 0.253 gives sample 25 and fraction 0.3 toward sample 26. The
							// value is taken relative to the domain start and width.
							double num20 = (num19 - num) / (num2 - num) * (double)num7;
							int num21 = (int)num20;
							double num22 = num20 - (double)num21;
							// An exact sample index copies that sample. Otherwise the value is
							// blended with the next one, and the last sample is used when no next
							// one exists.
							if (num22 == 0.0)
							{
								Array.Copy(list[num21], array3[l], array3[l].Length);
							}
							else if (num21 < list.Count - 1)
							{
								float[] array5 = list[num21];
								float[] array6 = list[num21 + 1];
								for (int m = 0; m < array3[l].Length; m++)
								{
									array3[l][m] = (float)((double)array5[m] * (1.0 - num22) + (double)array6[m] * num22);
								}
							}
							else
							{
								Array.Copy(list[list.Count - 1], array3[l], array3[l].Length);
							}
						}
						// Encoded color bytes and mask bytes are written at the same row k, so
						// each mask byte lines up with its pixel.
						byte[] array7 = u.EncodeSamples(array3);
						ImGearPixelArray pixels = new ImGearPixelArray(width, imGearColorSpace.ColorChannelCount, 8, array7);
						z.DIB.UpdateRowFrom(0, k, pixels);
						pixels = new ImGearPixelArray(width, 1, 8, array4);
						aa.DIB.UpdateRowFrom(0, k, pixels);
					}
					// When every pixel was inside the gradient or extended, the mask is dropped.
					if (!flag)
					{
						aa = null;
					}
				}
				else
				{
					// Without coordinates, nothing can be drawn, so both outputs are cleared and
					// callers see no raster.
					z = null;
					aa = null;
				}
			}
			finally
			{
				if (imGearPDFBasObj4 != null)
				{
					imGearPDFBasObj4.Dispose();
				}
				if (imGearPDFBasObj != null)
				{
					imGearPDFBasObj.Dispose();
				}
				if (imGearPDFBasObj2 != null)
				{
					imGearPDFBasObj2.Dispose();
				}
				if (imGearPDFBasObj3 != null)
				{
					imGearPDFBasObj3.Dispose();
				}
			}
			return z;
		}

		/// <summary>
		/// Renders a radial gradient by solving, for each pixel, a quadratic in the interpolation
		/// parameter of the two circles given by the six FG() numbers. The larger root is kept,
		/// mapped into the domain, and interpolated from 101 samples. Pixels with no solution, or
		/// past the end without extension, are masked. Missing coordinates null both outputs.
		/// </summary>
		private ImGearPage RenderRadialShading(ImGearPDFBasDict s, double[,] t, ColorSpaceDecoder u, ImGearPDFBasObj v, ImGearPDFBasObj x, ref ImGearRasterPage z, ref ImGearRasterPage aa)
		{
			ImGearColorSpace imGearColorSpace = u.GetColorSpace();
			if (imGearColorSpace.Value == ImGearColorSpaceIDs.Unknown)
			{
				return null;
			}
			ImGearPDFBasObj imGearPDFBasObj = null;
			ImGearPDFBasObj imGearPDFBasObj2 = null;
			ImGearPDFBasObj imGearPDFBasObj3 = null;
			ImGearPDFBasObj imGearPDFBasObj4 = null;
			try
			{
				imGearPDFBasObj = s.GetOrNull(new ImGearPDFAtom(hb.ResourceStrings.FG()));
				imGearPDFBasObj2 = s.GetOrNull(new ImGearPDFAtom(hb.ResourceStrings.FF()));
				imGearPDFBasObj3 = s.GetOrNull(new ImGearPDFAtom(hb.ResourceStrings.Ff()));
				double num = 0.0;
				double num2 = 1.0;
				if (imGearPDFBasObj2 is ImGearPDFBasArray)
				{
					num = ImGearPDF.FixedToDouble(global::Core.BasNumberReader.A(imGearPDFBasObj2 as ImGearPDFBasArray, 0u));
					num2 = ImGearPDF.FixedToDouble(global::Core.BasNumberReader.A(imGearPDFBasObj2 as ImGearPDFBasArray, 1u));
				}
				imGearPDFBasObj4 = s.GetOrNull(new ImGearPDFAtom(hb.ResourceStrings.Fg()));
				bool[] array = new bool[2];
				if (imGearPDFBasObj4 is ImGearPDFBasArray)
				{
					using (ImGearPDFBasObj imGearPDFBasObj5 = (imGearPDFBasObj4 as ImGearPDFBasArray).Get(0u))
					{
						if (imGearPDFBasObj5 is ImGearPDFBasBool)
						{
							array[0] = (imGearPDFBasObj5 as ImGearPDFBasBool).Value;
						}
					}
					using (ImGearPDFBasObj imGearPDFBasObj6 = (imGearPDFBasObj4 as ImGearPDFBasArray).Get(1u))
					{
						if (imGearPDFBasObj6 is ImGearPDFBasBool)
						{
							array[1] = (imGearPDFBasObj6 as ImGearPDFBasBool).Value;
						}
					}
				}
				// In the equation below, elements 0 to 2 act as the first circle's center x,
				// center y and radius, and elements 3 to 5 as the second circle's.
				if (imGearPDFBasObj is ImGearPDFBasArray)
				{
					ImGearPDFBasArray imGearPDFBasArray = imGearPDFBasObj as ImGearPDFBasArray;
					double num3 = global::Core.BasNumberReader.A(imGearPDFBasArray, 0);
					double num4 = global::Core.BasNumberReader.A(imGearPDFBasArray, 1);
					double num5 = global::Core.BasNumberReader.A(imGearPDFBasArray, 2);
					double num6 = global::Core.BasNumberReader.A(imGearPDFBasArray, 3);
					double num7 = global::Core.BasNumberReader.A(imGearPDFBasArray, 4);
					double num8 = global::Core.BasNumberReader.A(imGearPDFBasArray, 5);
					List<float[]> list = new List<float[]>();
					// The samples are 101 evenly spaced domain values, as in the axial case.
					int num9 = 100;
					double num10 = (num2 - num) / (double)num9;
					float[] array2 = new float[1];
					for (int i = 0; i <= num9; i++)
					{
						array2[0] = (float)(num + (double)i * num10);
						float[] item = this.EvaluateFunction(imGearPDFBasObj3, array2);
						list.Add(item);
					}
					int num11 = this.CountValidFloats(list[0]);
					// As in the axial case, only t is inverted. The offset below is truncated.
					double[,] t2 = PageMatrix.Invert(t);
					int num12;
					int num13;
					if (!this.ClipRectangle.IsEmpty())
					{
						num12 = ((!(this.ClipRectangle.Left < this.ClipRectangle.Right)) ? ((int)this.ClipRectangle.Right) : ((int)this.ClipRectangle.Left));
						num13 = ((!(this.ClipRectangle.Top < this.ClipRectangle.Bottom)) ? ((int)this.ClipRectangle.Bottom) : ((int)this.ClipRectangle.Top));
					}
					else
					{
						num12 = 0;
						num13 = 0;
					}
					int width = z.DIB.Width;
					int height = z.DIB.Height;
					float[][] array3 = new float[width][];
					for (int i = 0; i < array3.Length; i++)
					{
						array3[i] = new float[num11];
					}
					bool flag = false;
					byte[] array4 = new byte[aa.DIB.Width];
					// The tolerance past the domain end is one twentieth of the domain width.
					num10 = (num2 - num) / 20.0;
					for (int k = 0; k < height; k++)
					{
						int num14 = k + num13;
						for (int l = 0; l < width; l++)
						{
							int num15 = l + num12;
							double num16 = t2[0, 0] * (double)num15 + t2[1, 0] * (double)num14 + t2[2, 0];
							double num17 = t2[0, 1] * (double)num15 + t2[1, 1] * (double)num14 + t2[2, 1];
							// These are the pixel position relative to the first center, followed
							// by the differences in center and radius between the circles.
							double num18 = num16 - num3;
							double num19 = num17 - num4;
							double num20 = num6 - num3;
							double num21 = num7 - num4;
							double num22 = num8 - num5;
							// a, b and c of the quadratic in the parameter: a from the differences
							// in center and radius, b from the dot products, and c from the
							// pixel's offset and the first radius.
							double num23 = num20 * num20 + num21 * num21 - num22 * num22;
							double s2 = num18 * num20 + num19 * num21 - num5 * num22;
							double num24 = num18 * num18 + num19 * num19 - num5 * num5;
							double num25;
							// When a is zero the equation is linear, so s is -c/b. When b is also
							// zero the pixel is made transparent in the mask.
							if (num23 == 0.0)
							{
								if (s2 == 0.0)
								{
									array4[l] = 0;
									flag = true;
									continue;
								}
								num25 = 0.0 - num24 / s2;
							}
							else
							{
								double num26 = s2 * s2 - 4.0 * num23 * num24;
								// A negative discriminant means no circle passes through this
								// pixel. The pixel is skipped and made transparent in the mask.
								if (num26 < 0.0)
								{
									array4[l] = 0;
									flag = true;
									continue;
								}
								num26 = Math.Sqrt(num26);
								double num27 = (0.0 - s2 + num26) / (2.0 * num23);
								double num28 = (0.0 - s2 - num26) / (2.0 * num23);
								// The larger root is taken, so when two circles pass through a
								// pixel, the one with the greater parameter wins.
								num25 = Math.Max(num27, num28);
							}
							array4[l] = byte.MaxValue;
							// The parameter is scaled into the domain. For example, a parameter of
							// 0.5 with domain [0,2] gives 1.0.
							double num29 = num25 * (num2 - num) + num;
							// Values below the domain start are always clamped to it here, with no
							// check of the Extend flag or tolerance.
							if (num29 < num)
							{
								num29 = num;
							}
							else if (num29 > num2)
							{
								// Past the end, the value is clamped when Extend[1] is set or it
								// is within the 1/20 tolerance. Otherwise the pixel is masked.
								if (array[1] || num29 < num2 + num10)
								{
									num29 = num2;
								}
								else
								{
									array4[l] = 0;
									flag = true;
									continue;
								}
							}
							// Sample lookup and interpolation match the axial renderer.
							double num30 = (num29 - num) / (num2 - num) * (double)num9;
							int num31 = (int)num30;
							double num32 = num30 - (double)num31;
							if (num32 == 0.0)
							{
								Array.Copy(list[num31], array3[l], array3[l].Length);
							}
							else if (num31 < list.Count - 1)
							{
								float[] array5 = list[num31];
								float[] array6 = list[num31 + 1];
								for (int m = 0; m < array3[l].Length; m++)
								{
									array3[l][m] = (float)((double)array5[m] * (1.0 - num32) + (double)array6[m] * num32);
								}
							}
							else
							{
								Array.Copy(list[list.Count - 1], array3[l], array3[l].Length);
							}
						}
						byte[] array7 = u.EncodeSamples(array3);
						ImGearPixelArray pixels = new ImGearPixelArray(width, imGearColorSpace.ColorChannelCount, 8, array7);
						z.DIB.UpdateRowFrom(0, k, pixels);
						pixels = new ImGearPixelArray(width, 1, 8, array4);
						aa.DIB.UpdateRowFrom(0, k, pixels);
					}
					// If no pixel was masked, the mask is dropped so callers skip alpha.
					if (!flag)
					{
						aa = null;
					}
				}
				else
				{
					z = null;
					aa = null;
				}
			}
			finally
			{
				if (imGearPDFBasObj4 != null)
				{
					imGearPDFBasObj4.Dispose();
				}
				if (imGearPDFBasObj != null)
				{
					imGearPDFBasObj.Dispose();
				}
				if (imGearPDFBasObj2 != null)
				{
					imGearPDFBasObj2.Dispose();
				}
				if (imGearPDFBasObj3 != null)
				{
					imGearPDFBasObj3.Dispose();
				}
			}
			return z;
		}

		/// <summary>
		/// Writes the name attribute as EY() + t + Ey(). An empty name writes nothing.
		/// </summary>
		private void SetNameAttribute(XmlElement s, string t)
		{
			if (t != string.Empty)
			{
				s.SetAttribute(hb.ResourceStrings.Ex(), hb.ResourceStrings.EY() + t + hb.ResourceStrings.Ey());
			}
		}

		/// <summary>
		/// Encodes page t as a base64 image element appended to s at position (u, v). It converts
		/// CMYK or HSL pages to RGB in place first, so the caller's page is changed.
		/// </summary>
		internal void AppendImageData(XmlNode s, ImGearPage t, int u, int v)
		{
			int width = t.DIB.Width;
			int height = t.DIB.Height;
			XmlElement xmlElement = this.Document.CreateElement(hb.ResourceStrings.Bg(), this.Document.DocumentElement.NamespaceURI);
			xmlElement.SetAttribute(hb.ResourceStrings.g(), u.ToString());
			xmlElement.SetAttribute(hb.ResourceStrings.h(), v.ToString());
			xmlElement.SetAttribute(hb.ResourceStrings.I(), t.DIB.Width.ToString(CultureInfo.InvariantCulture));
			xmlElement.SetAttribute(hb.ResourceStrings.i(), t.DIB.Height.ToString(CultureInfo.InvariantCulture));
			ImGearColorSpace colorSpace = t.DIB.ColorSpace;
			// Only CMYK and HSL are converted, so other color spaces are saved as they are.
			if (colorSpace.Value == ImGearColorSpaceIDs.CMYK || colorSpace.Value == ImGearColorSpaceIDs.HSL)
			{
				ImGearRasterProcessing.ConvertColorSpace(t as ImGearRasterPage, new ImGearColorSpace(ImGearColorSpaceIDs.RGB));
			}
			ImGearSavingFormats s2;
			string text;
			// Images under 128 pixels with no alpha are saved as uncompressed BMP, for example
			// 10x12 = 120. Everything else is saved as PNG, for example 12x12 = 144.
			if (width * height < 128 && !t.DIB.ColorSpace.ContainsAlpha)
			{
				s2 = ImGearSavingFormats.BMP_UNCOMP;
				text = hb.ResourceStrings.FH();
			}
			else
			{
				s2 = ImGearSavingFormats.PNG;
				text = hb.ResourceStrings.eP();
			}
			// The attribute value is Fh(), then the format name, then FI(), then the base64 bytes.
			StringBuilder stringBuilder = new StringBuilder();
			stringBuilder.Append(hb.ResourceStrings.Fh());
			stringBuilder.Append(text);
			stringBuilder.Append(hb.ResourceStrings.FI());
			ImGearSaveOptions imGearSaveOptions = new ImGearSaveOptions();
			imGearSaveOptions.EmbedColorProfile = false;
			// Profiles are not embedded, which keeps the encoded data smaller.
			using (MemoryStream memoryStream = new MemoryStream())
			{
				global::ImageGear.Formats.ImGearFileFormats.SavePage(t, memoryStream, 0, ImGearSavingModes.OVERWRITE, s2, imGearSaveOptions);
				stringBuilder.Append(Convert.ToBase64String(memoryStream.ToArray()));
			}
			// The data attribute is created with its own prefix and namespace, so it is added as a
			// node rather than through SetAttribute.
			XmlAttribute xmlAttribute = this.Document.CreateAttribute(hb.ResourceStrings.Fi(), hb.ResourceStrings.FJ(), hb.ResourceStrings.Fj());
			xmlAttribute.InnerText = stringBuilder.ToString();
			xmlElement.Attributes.Append(xmlAttribute);
			s.AppendChild(xmlElement);
		}

		/// <summary>
		/// Stores page s as a reusable element with id t inside the resources node, sized to the
		/// raster and placed at Origin. The image data sits inside it at (0,0).
		/// </summary>
		internal void AddImageElement(ImGearPage s, string t)
		{
			// The origin is truncated here, while AddRasterShading rounds it.
			int num = (int)this.Origin.X;
			int num2 = (int)this.Origin.Y;
			int num3 = s.DIB.Width;
			int num4 = s.DIB.Height;
			XmlElement xmlElement = this.Document.CreateElement(hb.ResourceStrings.FK(), this.Document.DocumentElement.NamespaceURI);
			xmlElement.SetAttribute(hb.ResourceStrings.ao(), t);
			xmlElement.SetAttribute(hb.ResourceStrings.g(), num.ToString());
			xmlElement.SetAttribute(hb.ResourceStrings.h(), num2.ToString());
			xmlElement.SetAttribute(hb.ResourceStrings.I(), num3.ToString());
			xmlElement.SetAttribute(hb.ResourceStrings.i(), num4.ToString());
			xmlElement.SetAttribute(hb.ResourceStrings.Fk(), hb.ResourceStrings.FL());
			// Fetching the node may insert it into the document when it does not exist yet.
			XmlNode xmlNode = this.GetResourcesNode();
			this.AppendImageData(xmlElement, s, 0, 0);
			xmlNode.AppendChild(xmlElement);
		}

		/// <summary>
		/// Appends a rectangle sized to the image's absolute width and height, with the encoder's
		/// transform and a solid fill from the graphic state. A non-empty u adds a reference
		/// attribute, and a non-empty t wraps the rectangle in a named container.
		/// </summary>
		internal void AddRectangleElement(PdfImageEncoder s, string t, string u, ImGearPDEGraphicState v)
		{
			XmlElement xmlElement = this.Document.CreateElement(hb.ResourceStrings.G(), this.Document.DocumentElement.NamespaceURI);
			ImGearDoubleRectangle imGearDoubleRectangle = s.ImageSize;
			// Absolute values are used because a flipped image can report a negative width or
			// height.
			xmlElement.SetAttribute(hb.ResourceStrings.I(), Math.Abs(imGearDoubleRectangle.Width).ToString(hb.ResourceStrings.Fl(), CultureInfo.InvariantCulture));
			xmlElement.SetAttribute(hb.ResourceStrings.i(), Math.Abs(imGearDoubleRectangle.Height).ToString(hb.ResourceStrings.Fl(), CultureInfo.InvariantCulture));
			xmlElement.SetAttribute(hb.ResourceStrings.ap(), s.Transform);
			string value = this.ColorSpaceWriter.ToColorString(v.FillColorSpec);
			xmlElement.SetAttribute(hb.ResourceStrings.eZ(), value);
			// An empty or null u writes no reference attribute.
			if (!string.IsNullOrEmpty(u))
			{
				xmlElement.SetAttribute(hb.ResourceStrings.FM(), hb.ResourceStrings.EY() + u + hb.ResourceStrings.Ey());
			}
			// A named wrapper goes on the cursor in place of the bare rectangle.
			if (t != string.Empty)
			{
				XmlElement xmlElement2 = this.Document.CreateElement(hb.ResourceStrings.aO(), this.Document.DocumentElement.NamespaceURI);
				this.SetNameAttribute(xmlElement2, t);
				xmlElement2.AppendChild(xmlElement);
				this.currentElement.AppendChild(xmlElement2);
			}
			else
			{
				this.currentElement.AppendChild(xmlElement);
			}
		}

		/// <summary>
		/// Appends a mask element that carries the encoder's markup as a linked data attribute. It
		/// gets a fresh id from maskCounter and the optional reference u, and is wrapped in a named
		/// container when t is not empty.
		/// </summary>
		internal void AddMaskElement(PdfImageEncoder s, string t, string u)
		{
			XmlElement xmlElement = this.Document.CreateElement(hb.ResourceStrings.Fm(), this.Document.DocumentElement.NamespaceURI);
			ImGearDoubleRectangle imGearDoubleRectangle = s.ImageSize;
			xmlElement.SetAttribute(hb.ResourceStrings.I(), Math.Abs(imGearDoubleRectangle.Width).ToString(hb.ResourceStrings.Fl(), CultureInfo.InvariantCulture));
			xmlElement.SetAttribute(hb.ResourceStrings.i(), Math.Abs(imGearDoubleRectangle.Height).ToString(hb.ResourceStrings.Fl(), CultureInfo.InvariantCulture));
			// The id is FN() followed by the counter, so the first mask gets suffix 0.
			xmlElement.SetAttribute(hb.ResourceStrings.ao(), hb.ResourceStrings.FN() + this.maskCounter);
			xmlElement.SetAttribute(hb.ResourceStrings.ap(), s.Transform);
			xmlElement.SetAttribute(hb.ResourceStrings.Fn(), hb.ResourceStrings.ey());
			// The counter is incremented only after the id is written, so ids run 0, 1, 2 and so
			// on across the writer's lifetime.
			this.maskCounter++;
			StringBuilder stringBuilder = new StringBuilder();
			stringBuilder.Append(hb.ResourceStrings.FO());
			stringBuilder.Append(s.ResultMarkup);
			XmlAttribute xmlAttribute = this.Document.CreateAttribute(hb.ResourceStrings.Fi(), hb.ResourceStrings.FJ(), hb.ResourceStrings.Fj());
			xmlAttribute.InnerText = stringBuilder.ToString();
			xmlElement.Attributes.Append(xmlAttribute);
			if (u != string.Empty)
			{
				xmlElement.SetAttribute(hb.ResourceStrings.FM(), hb.ResourceStrings.EY() + u + hb.ResourceStrings.Ey());
			}
			if (t != string.Empty)
			{
				XmlElement xmlElement2 = this.Document.CreateElement(hb.ResourceStrings.aO(), this.Document.DocumentElement.NamespaceURI);
				this.SetNameAttribute(xmlElement2, t);
				xmlElement2.AppendChild(xmlElement);
				this.currentElement.AppendChild(xmlElement2);
			}
			else
			{
				this.currentElement.AppendChild(xmlElement);
			}
		}

		/// <summary>
		/// Formats a 3x2 matrix as six values in the order [0,0], [0,1], [1,0], [1,1], [2,0],
		/// [2,1]. The four scale and skew entries use format FP() and the two translation entries
		/// use H().
		/// </summary>
		public static string FormatMatrix(double[,] s)
		{
			return hb.ResourceStrings.Fo() + s[0, 0].ToString(hb.ResourceStrings.FP(), CultureInfo.InvariantCulture) + hb.ResourceStrings.W() + s[0, 1].ToString(hb.ResourceStrings.FP(), CultureInfo.InvariantCulture) + hb.ResourceStrings.W() + s[1, 0].ToString(hb.ResourceStrings.FP(), CultureInfo.InvariantCulture) + hb.ResourceStrings.W() + s[1, 1].ToString(hb.ResourceStrings.FP(), CultureInfo.InvariantCulture) + hb.ResourceStrings.W() + s[2, 0].ToString(hb.ResourceStrings.H(), CultureInfo.InvariantCulture) + hb.ResourceStrings.W() + s[2, 1].ToString(hb.ResourceStrings.H(), CultureInfo.InvariantCulture) + hb.ResourceStrings.Ey();
		}

		/// <summary>
		/// Appends a background rectangle spanning two corner points in any order, filled with the
		/// export background color. It also sets the cursor element's width and height to the same
		/// span.
		/// </summary>
		internal void AddColoredRectangle(global::Core.SvgExportOptions s, ImGearDoublePoint t, ImGearDoublePoint u)
		{
			// The min and max normalise the corners. Corners (10,50) and (30,20) give x 10, y 20,
			// width 20 and height 30.
			double val = Math.Min(t.X, u.X);
			double val2 = Math.Min(t.Y, u.Y);
			double val3 = Math.Max(t.X, u.X);
			double val4 = Math.Max(t.Y, u.Y);
			XmlElement xmlElement = this.Document.CreateElement(hb.ResourceStrings.G(), this.Document.DocumentElement.NamespaceURI);
			xmlElement.SetAttribute(hb.ResourceStrings.g(), val.ToString(hb.ResourceStrings.H(), CultureInfo.InvariantCulture));
			xmlElement.SetAttribute(hb.ResourceStrings.h(), val2.ToString(hb.ResourceStrings.H(), CultureInfo.InvariantCulture));
			xmlElement.SetAttribute(hb.ResourceStrings.I(), (val3 - val).ToString(hb.ResourceStrings.H(), CultureInfo.InvariantCulture));
			xmlElement.SetAttribute(hb.ResourceStrings.i(), (val4 - val2).ToString(hb.ResourceStrings.H(), CultureInfo.InvariantCulture));
			xmlElement.SetAttribute(hb.ResourceStrings.Fa(), hb.ResourceStrings.ey());
			string value = string.Format(hb.ResourceStrings.eh(), (int)s.GetBackground().Red, (int)s.GetBackground().Green, (int)s.GetBackground().Blue);
			xmlElement.SetAttribute(hb.ResourceStrings.eZ(), value);
			// The cursor element takes the rectangle's size, so this is expected to run while the
			// cursor is on the container that should be sized.
			this.currentElement.SetAttribute(hb.ResourceStrings.I(), (val3 - val).ToString(hb.ResourceStrings.H(), CultureInfo.InvariantCulture));
			this.currentElement.SetAttribute(hb.ResourceStrings.i(), (val4 - val2).ToString(hb.ResourceStrings.H(), CultureInfo.InvariantCulture));
			this.currentElement.AppendChild(xmlElement);
		}

		/// <summary>
		/// Appends each prepared font element at the cursor after setting its id to the dictionary
		/// key. An element already in the tree is moved rather than copied.
		/// </summary>
		internal void AddFontResources(Dictionary<string, XmlElement> s)
		{
			foreach (KeyValuePair<string, XmlElement> item in s)
			{
				XmlElement value = item.Value;
				value.SetAttribute(hb.ResourceStrings.ao(), item.Key);
				this.currentElement.AppendChild(value);
			}
		}

		/// <summary>
		/// Creates the Fb() element on the first call, as a child of the cursor at that moment.
		/// Every later call returns that same element, wherever the cursor has moved.
		/// </summary>
		private XmlElement GetDefsElement()
		{
			if (this.resourcesElement == null)
			{
				this.resourcesElement = this.Document.CreateElement(hb.ResourceStrings.Fb(), this.Document.DocumentElement.NamespaceURI);
				this.currentElement.AppendChild(this.resourcesElement);
			}
			return this.resourcesElement;
		}

		/// <summary>
		/// Writes one base64 image element into the cached resources element for each cache entry
		/// in every list. It does nothing for a null or empty dictionary.
		/// </summary>
		internal void AddCachedImages(Dictionary<string, List<global::Core.SvgPageExporter.ImageCacheEntry>> s)
		{
			if (s != null && s.Count > 0)
			{
				// The call is made for its side effect of creating resourcesElement, which the
				// loop then uses directly.
				this.GetDefsElement();
				foreach (KeyValuePair<string, List<global::Core.SvgPageExporter.ImageCacheEntry>> item in s)
				{
					foreach (global::Core.SvgPageExporter.ImageCacheEntry item2 in item.Value)
					{
						XmlElement xmlElement = this.Document.CreateElement(hb.ResourceStrings.Bg(), this.Document.DocumentElement.NamespaceURI);
						xmlElement.SetAttribute(hb.ResourceStrings.ao(), item2.Id);
						xmlElement.SetAttribute(hb.ResourceStrings.Fn(), hb.ResourceStrings.ey());
						xmlElement.SetAttribute(hb.ResourceStrings.I(), Math.Abs(item2.Width).ToString(hb.ResourceStrings.Fl(), CultureInfo.InvariantCulture));
						xmlElement.SetAttribute(hb.ResourceStrings.i(), Math.Abs(item2.Height).ToString(hb.ResourceStrings.Fl(), CultureInfo.InvariantCulture));
						StringBuilder stringBuilder = new StringBuilder();
						stringBuilder.Append(hb.ResourceStrings.Fh());
						stringBuilder.Append(item2.Filter);
						stringBuilder.Append(hb.ResourceStrings.FI());
						stringBuilder.Append(item2.ColorSpace);
						XmlAttribute xmlAttribute = this.Document.CreateAttribute(hb.ResourceStrings.Fi(), hb.ResourceStrings.FJ(), hb.ResourceStrings.Fj());
						xmlAttribute.InnerText = stringBuilder.ToString();
						xmlElement.Attributes.Append(xmlAttribute);
						this.resourcesElement.AppendChild(xmlElement);
					}
				}
			}
		}

		/// <summary>
		/// For each resource, adds an image element and a referencing element that points to it,
		/// both in the lazily created resources element. Each image id is Fp() plus the key.
		/// </summary>
		internal void AddResourceImages(Dictionary<string, ResourceInfo> s)
		{
			if (s != null && s.Count > 0)
			{
				XmlElement xmlElement = this.GetDefsElement();
				foreach (KeyValuePair<string, ResourceInfo> item in s)
				{
					// The FM() element takes the key as its id and holds an Fm() child that links
					// to the image id.
					XmlElement xmlElement2 = this.Document.CreateElement(hb.ResourceStrings.FM(), this.Document.DocumentElement.NamespaceURI);
					XmlElement xmlElement3 = this.Document.CreateElement(hb.ResourceStrings.Fm(), this.Document.DocumentElement.NamespaceURI);
					XmlElement xmlElement4 = this.Document.CreateElement(hb.ResourceStrings.Bg(), this.Document.DocumentElement.NamespaceURI);
					xmlElement2.SetAttribute(hb.ResourceStrings.ao(), item.Key);
					string text = hb.ResourceStrings.Fp() + item.Key;
					XmlAttribute xmlAttribute = this.Document.CreateAttribute(hb.ResourceStrings.Fi(), hb.ResourceStrings.FJ(), hb.ResourceStrings.Fj());
					xmlAttribute.Value = hb.ResourceStrings.FO() + text;
					xmlElement3.Attributes.Append(xmlAttribute);
					xmlElement2.AppendChild(xmlElement3);
					xmlElement4.SetAttribute(hb.ResourceStrings.ao(), text);
					// Width and height come from Index and Offset, written as absolute values.
					xmlElement4.SetAttribute(hb.ResourceStrings.I(), Math.Abs(item.Value.Index).ToString(hb.ResourceStrings.Fl(), CultureInfo.InvariantCulture));
					xmlElement4.SetAttribute(hb.ResourceStrings.i(), Math.Abs(item.Value.Offset).ToString(hb.ResourceStrings.Fl(), CultureInfo.InvariantCulture));
					xmlElement4.SetAttribute(hb.ResourceStrings.Fn(), hb.ResourceStrings.ey());
					StringBuilder stringBuilder = new StringBuilder();
					stringBuilder.Append(hb.ResourceStrings.Fh());
					stringBuilder.Append(hb.ResourceStrings.eP());
					stringBuilder.Append(hb.ResourceStrings.FI());
					stringBuilder.Append(item.Value.Name);
					XmlAttribute xmlAttribute2 = this.Document.CreateAttribute(hb.ResourceStrings.Fi(), hb.ResourceStrings.FJ(), hb.ResourceStrings.Fj());
					xmlAttribute2.InnerText = stringBuilder.ToString();
					xmlElement4.Attributes.Append(xmlAttribute2);
					// The image is appended before the element that references it.
					xmlElement.AppendChild(xmlElement4);
					xmlElement.AppendChild(xmlElement2);
				}
			}
		}

		/// <summary>
		/// Tells whether the cursor element already carries a name attribute, so callers can avoid
		/// naming it twice.
		/// </summary>
		internal bool HasNameAttribute()
		{
			return this.currentElement.HasAttribute(hb.ResourceStrings.Ex());
		}

		internal void SetCurrentName(string s)
		{
			this.SetNameAttribute(this.currentElement, s);
		}

		/// <summary>
		/// Sets the cursor element's transform attribute from six matrix values in row-major order,
		/// [0,0] through [2,1], wrapped in Fo() and Ey().
		/// </summary>
		internal void SetCurrentMatrix(double[,] s)
		{
			string text = string.Empty;
			for (int i = 0; i < 3; i++)
			{
				for (int j = 0; j < 2; j++)
				{
					text += s[i, j].ToString(hb.ResourceStrings.H(), CultureInfo.InvariantCulture);
					text += hb.ResourceStrings.FQ();
				}
			}
			// This drops the last two characters, so it removes the trailing separator completely
			// only when FQ() yields two characters.
			text = text.Remove(text.Length - 2);
			this.currentElement.SetAttribute(hb.ResourceStrings.ap(), hb.ResourceStrings.Fo() + text + hb.ResourceStrings.Ey());
		}

		/// <summary>
		/// Starts both default profiles as null so that the first ApplyColorProfiles call loads
		/// them, and creates the shared lock.
		/// </summary>
		static PdfXmlWriter()
		{
			PdfXmlWriter.defaultRgbProfile = null;
			PdfXmlWriter.defaultCmykProfile = null;
			PdfXmlWriter.profileLock = new object();
		}
	}
}
