/*
 * Implements an image annotation mark whose settings live in an ImGearARTImageXML object and whose
 * pixels live in an ImGearPage held beside it. The XML constructor decodes the embedded bytes into
 * the page, or loads the named file if no page results. The FileHeader constructor unpacks
 * orientation, fit mode, alignment and aspect ratio from integers that FillData writes back. The
 * public accessors all call Validate first, and most setters that change a value flag the mark's
 * InternalData option set before reporting old and new values through OnAttributeChanged. Reset
 * writes the page back into the XML as bytes, and ApplyState restores user data from it.
 */
using System;
using AnnotationCollections;
using Annotations;
using Annotations.Attributes;
using Palettes;
using HistoryActions;
using App.ByteConversion;
using Accessors;
using Resources;
using ImageGear;
using ImageGear.Core;
using ImageGear.Formats;
using System.IO;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using AccessFlags = Annotations.Attributes.AccessFlags;

namespace AnnotationMarks
{
	internal class ArtImagePage : Mark
	{
		/// <summary>
		/// Vector pages are loaded and saved through this format only when
		/// ImGearFileFormats.Filters contains it; otherwise the raster path is used for loading,
		/// and nothing is written when saving.
		/// </summary>
		private const ImGearFormats ArtFormat = ImGearFormats.VECTOR_ANNOTATIONS;
		private const ImGearSavingFormats ArtXmlSavingFormat = ImGearSavingFormats.VECTOR_ANNOTATIONS;

		/// <summary>
		/// Holds every persisted setting of the mark; the XML constructor replaces this default
		/// instance with the caller's object.
		/// </summary>
		private ImageGear.ART.XML.ImGearARTImageXML imageXml = ArtPageConverter.CreateImageXml();
		/// <summary>
		/// Stays null until SetPage receives a non-null page; SetPage ignores null, so once a page
		/// is set it cannot be cleared through it.
		/// </summary>
		private ImGearPage page = null;
		/// <summary>
		/// Builds the mark from saved XML, trying the inline Data bytes first and the PagedData
		/// parts second, and keeping the first stream that yields a page.
		/// </summary>
		internal ArtImagePage(ImageGear.ART.XML.ImGearARTImageXML xml) : base(ConversionCode.R)
		{
			this.imageXml = xml;
			System.IO.Stream[] streams = this.GetImageStreams();
			for (int i = 0; i < streams.Length; ++i)
			{
				if (streams[i] != null)
				{
					try
					{
						// When the format filter exists, its parameter named by
						// ResourceStrings.Vu() is set to the stored aspect ratio for this load
						// only. The XML ratio and the parameter are then both set to 1.0.
						if (ImGearFileFormats.Filters.Contains(ArtFormat))
						{
							ImGearControlParameter param = ((IFormatHandler)(ImGearFileFormats.Filters.Get(ArtFormat))).FormatParameters().GetByName(ResourceStrings.Vu());
							float temp = (float)this.imageXml.AspectRatio;
							param.Value = temp;
							this.SetPage(ImGearFileFormats.LoadPageFromStream(streams[i], 0));
							this.imageXml.AspectRatio = 1.0;
							param.Value = (float)this.imageXml.AspectRatio;
						}
						else
						{
							this.SetPage(ImGearFileFormats.LoadPageFromStream(streams[i], 0));
						}
						// Stops at the first stream that produced a page, so PagedData is read
						// only if Data is absent or failed to decode.
						if (this.HasFuture() != null)
							break;
					}
					catch(System.Exception ex)
					{
						// A stream that fails to decode raises a warning instead of an exception,
						// so construction continues with the next stream.
						ImGearWarning.Raise(ImGearErrorCodes.ART_FAILURE, string.Format(ResourceStrings.VV(), ex));
					}
				}
			}
			// With no embedded image decoded, the stored file name is passed to
			// RaisePropertyChanged, which tries to load the page from that file.
			if ((this.HasFuture() == null) && (this.imageXml.FileName != null))
			{
				this.RaisePropertyChanged(this.imageXml.FileName);
			}
			this.SetOrientation((ImGearOrientationModes)this.imageXml.Orientation);
			this.SetFitMode((EdgeSet)this.imageXml.FitMode);
			this.SetAlignmentH((ToolFlags)this.imageXml.AlignmentH);
			this.SetAlignmentV((AnchorPoint)this.imageXml.AlignmentV);
			this.SetAspectRatio(this.imageXml.AspectRatio);
			// The transparent colour is rebuilt from the stored red, green and blue values only
			// when a page exists to carry it.
			if ((this.HasFuture() != null) && (this.imageXml.TransparentColor != null))
			{
				this.HasFuture().Transparency = new ImGearTransparency(this.imageXml.TransparentColor.Red, this.imageXml.TransparentColor.Green,
					this.imageXml.TransparentColor.Blue);
			}
			// The streams are disposed here, after the page and its transparency are set.
			for (int i = 0; i < streams.Length; ++i)
			{
				if (streams[i] != null)
				{
					streams[i].Dispose();
					streams[i] = null;
				}
			}
		}

		/// <summary>
		/// Packs the display settings into an ExtraHeaderRecord stored under the key
		/// ResourceStrings.Rb(); the FileHeader constructor reads it back with the inverse mapping.
		/// </summary>
		internal override void FillData(FileHeader header)
		{
			header.Bounds = ArtPageConverter.ToRectangle(this.imageXml.Bounds);
			ExtraHeaderRecord record = new ExtraHeaderRecord();
			// Maps the eight orientation modes to codes 1 to 8. Any other value leaves FirstValue
			// at its default.
			switch (this.TryRedo())
			{
				case ImGearOrientationModes.TOP_LEFT:
					record.FirstValue = 1;
					break;
				case ImGearOrientationModes.RIGHT_TOP:
					record.FirstValue = 2;
					break;
				case ImGearOrientationModes.BOTTOM_RIGHT:
					record.FirstValue = 3;
					break;
				case ImGearOrientationModes.LEFT_BOTTOM:
					record.FirstValue = 4;
					break;
				case ImGearOrientationModes.TOP_RIGHT:
					record.FirstValue = 5;
					break;
				case ImGearOrientationModes.RIGHT_BOTTOM:
					record.FirstValue = 6;
					break;
				case ImGearOrientationModes.BOTTOM_LEFT:
					record.FirstValue = 7;
					break;
				case ImGearOrientationModes.LEFT_TOP:
					record.FirstValue = 8;
					break;
			}
			// The aspect ratio is stored as a fixed-point integer scaled by 100000; for example
			// 1.5 becomes 150000. A ratio of exactly 1.0 is not written, so Values[2] keeps its
			// default.
			if (this.GetCategory() != 1.0)
			{
				record.Values[2] = (int)(this.GetCategory() * 100000);
			}
			record.Values[0] = (int)this.GetContext();
			// AlignmentV is read back from the low four bits and AlignmentH from bits 4 to 7. The
			// sum therefore round-trips when each value stays within its own nibble, e.g. 0x20 +
			// 0x03 = 0x23.
			record.Values[1] = (int)this.IsLicensed() + (int)this.GetData();					
			header.AddEntry(ResourceStrings.Rb(), record);					
		}
		/// <summary>
		/// Rebuilds the mark from a FileHeader. When embedded is true, the page comes from a
		/// PageRecord; otherwise the file name comes from a BytesRecord. Defaults apply when no
		/// ExtraHeaderRecord is present.
		/// </summary>
		internal ArtImagePage(FileHeader header, bool embedded) : base(ConversionCode.R)
		{
			this.imageXml.Bounds = ArtPageConverter.ToRectXml(header.Bounds);
			ImGearOrientationModes orientMode = ImGearOrientationModes.TOP_LEFT;
			double aspectRatio = 1.0;
			EdgeSet fitMode = EdgeSet.NoEdges;
			ToolFlags alignH = ToolFlags.NoTools;
			AnchorPoint alignV = AnchorPoint.AnchorNone;
			// If the header holds several records of one kind, the last one processed wins.
			foreach (NamedRecord entry in header.dns)
			{
				if (entry.Record is ExtraHeaderRecord)
				{
					ExtraHeaderRecord image = (ExtraHeaderRecord)entry.Record;
					switch (image.FirstValue)
					{
						case 1:
							orientMode = ImGearOrientationModes.TOP_LEFT;
							break;
						case 2:
							orientMode = ImGearOrientationModes.RIGHT_TOP;
							break;
						case 3:
							orientMode = ImGearOrientationModes.BOTTOM_RIGHT;
							break;
						case 4:
							orientMode = ImGearOrientationModes.LEFT_BOTTOM;
							break;
						case 5:
							orientMode = ImGearOrientationModes.TOP_RIGHT;
							break;
						case 6:
							orientMode = ImGearOrientationModes.RIGHT_BOTTOM;
							break;
						case 7:
							orientMode = ImGearOrientationModes.BOTTOM_LEFT;
							break;
						case 8:
							orientMode = ImGearOrientationModes.LEFT_TOP;
							break;
					}
					// A stored value of 0 or less keeps the 1.0 default; 150000 gives 150000 /
					// 100000.0 = 1.5.
					if (image.Values[2] > 0)
					{
						aspectRatio = image.Values[2] / 100000.0;
					}
					fitMode = (EdgeSet)image.Values[0];
					alignV = (AnchorPoint)(image.Values[1] & 0x0000000F);
					alignH = (ToolFlags)(image.Values[1] & 0x000000F0);
				}
				else if (entry.Record is PageRecord && embedded)
				{
					PageRecord oleObj = (PageRecord)entry.Record;
					this.SetPage(oleObj.Page);
				}
				else if (entry.Record is BytesRecord && !embedded)
				{
					BytesRecord storage = (BytesRecord)entry.Record;
					// The file name is written straight into the XML, so no file is opened and no
					// change event is raised here.
					this.imageXml.FileName = storage.Text;
				}
			}
			// The embedded path also tries the streams built from this mark's own XML, stopping at
			// the first one that yields a page.
			if (embedded)
			{
				System.IO.Stream[] streams = this.GetImageStreams();
				for (int i = 0; i < streams.Length; ++i)
				{
					if (streams[i] != null)
					{
						try
						{
							this.SetPage(ImGearFileFormats.LoadPageFromStream(streams[i], 0));
							if (this.HasFuture() != null)
								break;
						}
						catch(System.Exception ex)
						{
							ImGearWarning.Raise(ImGearErrorCodes.ART_FAILURE, string.Format(ResourceStrings.VV(), ex));
						}
					}
				}	
			}
			// The parsed values are applied through the setters, so each one that differs from the
			// XML is flagged and reported.
			this.SetOrientation(orientMode);
			this.SetFitMode(fitMode);
			this.SetAlignmentH(alignH);
			this.SetAlignmentV(alignV);
			this.SetAspectRatio(aspectRatio);
		}
		/// <summary>
		/// The rectangle is converted into the XML bounds; no page or file name is set.
		/// </summary>
		public ArtImagePage(IImGearRectangle rectangle) : base(ConversionCode.R)
		{
			this.imageXml.Bounds = ArtPageConverter.ToRectXml(rectangle);
		}

		public ArtImagePage(IImGearRectangle rectangle, string fileName) : base(ConversionCode.R)
		{
			this.imageXml.Bounds = ArtPageConverter.ToRectXml(rectangle);
			// Routes the file name through RaisePropertyChanged, which stores it and tries to load
			// the page from disk.
			this.RaisePropertyChanged(fileName);		
		}
		
		public ArtImagePage(IImGearRectangle rectangle, ImGearPage image) : base(ConversionCode.R)
		{
			this.imageXml.Bounds = ArtPageConverter.ToRectXml(rectangle);
			this.SetPage(image);		
		}

		/// <summary>
		/// Returns the live XML object without a Validate call, so callers see and can change the
		/// mark's stored state directly.
		/// </summary>
		internal ImageGear.ART.XML.ImGearARTImageXML GetStyle()
		{			
			return this.imageXml;
		}
		internal override object GetValueObject()
		{
			return this.GetStyle();
		}

		[SpecialName]
		public override DataFormat State()
		{
			this.Validate(AccessFlags.ReadAccess());
			return DataFormat.A;
		}
		[SpecialName]
		public int GetZOrder()
		{
			this.Validate(AccessFlags.ReadAccess());
			// GetZOrder returns the X coordinate of the bounds, and SetZOrder below writes it.
			return this.imageXml.Bounds.X;
		}
		[SpecialName]
		public void SetZOrder(int n)
		{
			// Position setters check StyleAccess, while the width and height setters below check
			// LayoutAccess.
			this.Validate(AccessFlags.StyleAccess());
			if (this.imageXml.Bounds.X != n)
			{
				int old = this.GetZOrder();
				this.imageXml.Bounds.X = n;					
				// Sets the d flag of the mark's InternalData only when that object is an
				// IOptionSet; otherwise only the attribute event fires.
				IOptionSet options = this.imageXml.Mark.InternalData as IOptionSet;
				if (options != null)
				{
					options.d(true);
				}
				this.OnAttributeChanged(ResourceStrings.Re(), old, n);
			}
		}
		[SpecialName]
		public int GetUserData()
		{
			this.Validate(AccessFlags.ReadAccess());
			return this.imageXml.Bounds.Y;
		}
		[SpecialName]
		public void SetTop(int n)
		{
			this.Validate(AccessFlags.StyleAccess());
			if (this.imageXml.Bounds.Y != n)
			{
				int old = this.GetUserData();
				this.imageXml.Bounds.Y = n;
				IOptionSet options = this.imageXml.Mark.InternalData as IOptionSet;
				if (options != null)
				{
					options.d(true);
				}
				this.OnAttributeChanged(ResourceStrings.DV(), old, n);
			}
		}
		[SpecialName]
		public int GetValueText()
		{
			this.Validate(AccessFlags.ReadAccess());
			return this.imageXml.Bounds.Width;
		}
		[SpecialName]
		public void SetWidth(int n)
		{
			this.Validate(AccessFlags.LayoutAccess());
			if (this.imageXml.Bounds.Width != n)
			{
				int old = this.GetValueText();
				this.imageXml.Bounds.Width = n;
				IOptionSet options = this.imageXml.Mark.InternalData as IOptionSet;
				if (options != null)
				{
					// Width and height changes set the E flag, whereas position changes set d.
					options.E(true);
				}
				this.OnAttributeChanged(ResourceStrings.Ep(), old, n);
			}
		}
		[SpecialName]
		public int HasHistory()
		{
			this.Validate(AccessFlags.ReadAccess());
			return this.imageXml.Bounds.Height;
		}
		[SpecialName]
		public void SetHeight(int n)
		{
			this.Validate(AccessFlags.LayoutAccess());
			if (this.imageXml.Bounds.Height != n)
			{
				int old = this.HasHistory();
				this.imageXml.Bounds.Height = n;
				IOptionSet options = this.imageXml.Mark.InternalData as IOptionSet;
				if (options != null)
				{
					options.E(true);
				}
				this.OnAttributeChanged(ResourceStrings.EQ(), old, n);
			}
		}
		[SpecialName]
		public override bool IsVisible()
		{
			this.Validate(AccessFlags.ReadAccess());
			return this.imageXml.Mark.Visible;
		}
		[SpecialName]
		public override void SetVisible(bool b)
		{
			this.Validate(AccessFlags.EditAccess());
			// The unchanged case returns early, so setting the same visibility raises no event and
			// sets no flag.
			if (this.imageXml.Mark.Visible != b)
			{
				bool old = this.IsVisible();
				this.imageXml.Mark.Visible = b;
				IOptionSet options = this.imageXml.Mark.InternalData as IOptionSet;
				if (options != null)
				{
					options.D(true);
				}
				this.OnAttributeChanged(ResourceStrings.EI(), old, b);
			}
		}
		[SpecialName]
		public override ConversionCode GetKind()
		{
			this.Validate(AccessFlags.ReadAccess());
			// The kind is kept as an integer in the XML mark; SetKind writes it without access
			// checks or events.
			return (ConversionCode)this.imageXml.Mark.Type;
		}
		[SpecialName]
		public override ImGearRectangle GetBounds()
		{
			this.Validate(AccessFlags.ReadAccess());
			// Builds a new rectangle on each call, so changing the result does not move the mark.
			return new ImGearRectangle(this.imageXml.Bounds.X, this.imageXml.Bounds.Y, this.imageXml.Bounds.Width, this.imageXml.Bounds.Height);
		}
		[SpecialName]
		public ImGearPage HasFuture()
		{
			this.Validate(AccessFlags.ReadAccess());
			return this.page;
		}
		[SpecialName]
		public void SetPage(ImGearPage image)
		{
			this.Validate(AccessFlags.EditAccess());
			// A null page is ignored silently, with no event.
			if (image == null)
			{
				return;
			}
			else
			{
				this.page = image;
			}
			// Raises the base property-changed notification but not OnAttributeChanged, so page
			// replacement is not reported as an attribute change.
			base.RaisePropertyChanged(ResourceStrings.VT());
		}
		[SpecialName]
		public string TryUndo()
		{
			this.Validate(AccessFlags.ReadAccess());
			return this.imageXml.FileName;
		}
		/// <summary>
		/// Despite its name, this method sets the linked file name. Null clears a stored name; any
		/// other value replaces it, drops inline Data, and may reload the page.
		/// </summary>
		[SpecialName]
		public void RaisePropertyChanged(string value)
		{
			this.Validate(AccessFlags.EditAccess());
			if (value == null)
			{
				if (this.imageXml.FileName != null)
				{
					string old = this.TryUndo();				
					this.imageXml.FileName = null;
					this.OnAttributeChanged(ResourceStrings.Vh(), old, value);
					return;
				}
			}
			else
			{
				string old = this.TryUndo();
				bool changed = old != value;
				// Inline image bytes are dropped even when the name is unchanged, so the file
				// becomes the image source.
				this.imageXml.Data = null;
				this.imageXml.FileName = value;					
				if (value != string.Empty)
				{
					// The file is opened only when the name changed or no page is loaded yet, so
					// repeating the same name with a page present skips disk access.
					if (changed || this.HasFuture() == null)
					{
						FileStream fileStream = null;
						try
						{
							fileStream = new FileStream(value, FileMode.Open, FileAccess.Read, FileShare.Read);
							// An empty file leaves the current page in place.
							if (fileStream.Length > 0)
							{
								this.SetPage(ImGearFileFormats.LoadPageFromStream(fileStream, 0));
							}
						}
						catch (System.Exception)
						{
						}
						finally
						{
							if (fileStream != null)
							{
								fileStream.Close();
								fileStream = null;
							}
						}
					}
				}
				// The G flag and the attribute event fire only when the name actually differs from
				// the previous one.
				if (changed)
				{
					IOptionSet internalData = this.imageXml.Mark.InternalData as IOptionSet;
					if (internalData != null)
					{
						internalData.g(true);
					}
					this.OnAttributeChanged(ResourceStrings.Vh(), old, value);
				}
			}
		}
		[SpecialName]
		public ImGearOrientationModes TryRedo()
		{
			this.Validate(AccessFlags.ReadAccess());
			return (ImGearOrientationModes)this.imageXml.Orientation;
		}
		[SpecialName]
		public void SetOrientation(ImGearOrientationModes value)
		{
			this.Validate(AccessFlags.EditAccess());
			if (this.imageXml.Orientation != (int)value)
			{
				ImGearOrientationModes old = this.TryRedo();
				this.imageXml.Orientation = (int)value;
				IOptionSet internalData = this.imageXml.Mark.InternalData as IOptionSet;
				if (internalData != null)
				{
					internalData.G(true);
				}
				this.OnAttributeChanged(ResourceStrings.GF(), old, value);
			}
		}
		[SpecialName]
		public EdgeSet GetContext()
		{
			this.Validate(AccessFlags.ReadAccess());
			return (EdgeSet)this.imageXml.FitMode;
		}
		[SpecialName]
		public void SetFitMode(EdgeSet value)
		{
			this.Validate(AccessFlags.EditAccess());
			if (this.imageXml.FitMode != (int)value)
			{
				EdgeSet old = this.GetContext();
				this.imageXml.FitMode = (int)value;
				IOptionSet internalData = this.imageXml.Mark.InternalData as IOptionSet;
				if (internalData != null)
				{
					internalData.e(true);
				}
				this.OnAttributeChanged(ResourceStrings.VE(), old, value);
			}
		}
		[SpecialName]
		public ToolFlags IsLicensed()
		{
			this.Validate(AccessFlags.ReadAccess());
			return (ToolFlags)this.imageXml.AlignmentH;
		}
		[SpecialName]
		public void SetAlignmentH(ToolFlags value)
		{
			this.Validate(AccessFlags.EditAccess());
			if (this.imageXml.AlignmentH != (int)value)
			{
				ToolFlags old = this.IsLicensed();
				this.imageXml.AlignmentH = (int)value;
				IOptionSet internalData = this.imageXml.Mark.InternalData as IOptionSet;
				if (internalData != null)
				{
					internalData.F(true);
				}
				this.OnAttributeChanged(ResourceStrings.Vt(), old, value);
			}
		}
		[SpecialName]
		public AnchorPoint GetData()
		{
			this.Validate(AccessFlags.ReadAccess());
			return (AnchorPoint)this.imageXml.AlignmentV;
		}
		[SpecialName]
		public void SetAlignmentV(AnchorPoint value)
		{
			this.Validate(AccessFlags.EditAccess());
			if (this.imageXml.AlignmentV != (int)value)
			{
				AnchorPoint old = this.GetData();
				this.imageXml.AlignmentV = (int)value;
				IOptionSet internalData = this.imageXml.Mark.InternalData as IOptionSet;
				if (internalData != null)
				{
					internalData.F(true);
				}
				this.OnAttributeChanged(ResourceStrings.VU(), old, value);
			}
		}
		[SpecialName]
		public double GetCategory()
		{
			this.Validate(AccessFlags.ReadAccess());
			return this.imageXml.AspectRatio;
		}
		[SpecialName]
		public void SetAspectRatio(double value)
		{
			this.Validate(AccessFlags.EditAccess());
			if (this.imageXml.AspectRatio != value)
			{
				double old = this.GetCategory();
				this.imageXml.AspectRatio = value;
				IOptionSet internalData = this.imageXml.Mark.InternalData as IOptionSet;
				if (internalData != null)
				{
					internalData.H(true);
				}
				this.OnAttributeChanged(ResourceStrings.Vu(), old, value);
			}
		}
		#region Border
		[SpecialName]
		public LineAnnotation GetHost()
		{
			this.Validate(AccessFlags.ReadAccess());
			// Each call returns a new wrapper around the XML border and subscribes this mark's
			// handlers to it. Returns null when there is no border.
			LineAnnotation value = ArtPageConverter.WrapLine(this.imageXml.Border);
			if (value != null)
			{
				value.PropertyChanged += new PropertyChangedEventHandler(this.OnBorderPropertyChanged);
				value.AddChangeHandler(new GroupChangedHandler(this.OnBorderChanged));
			}
			return value;
		}
		[SpecialName]
		public void SetBorder(LineAnnotation value)
		{
			this.Validate(AccessFlags.EditAccess());
			if (value != null)
			{
				// Only a different border line counts as a change, so passing a wrapper around the
				// current line does nothing.
				if (this.imageXml.Border != value.line)
				{
					LineAnnotation old = this.GetHost();
					this.imageXml.Border = value.line;
					IOptionSet internalData = this.imageXml.Mark.InternalData as IOptionSet;
					if (internalData != null)
					{
						internalData.f(true);
					}
					this.OnAttributeChanged(ResourceStrings.Vp(), old, value);
				}
			}
			else if (this.imageXml.Border != null)
			{
				LineAnnotation old = this.GetHost();
				this.imageXml.Border = null;
				IOptionSet internalData = this.imageXml.Mark.InternalData as IOptionSet;
				if (internalData != null)
				{
					internalData.f(true);
				}
				this.OnAttributeChanged(ResourceStrings.Vp(), old, value);
			}
		}
		/// <summary>
		/// Border wrappers stay subscribed after the border is replaced, so events are forwarded
		/// only from a wrapper whose line is still the current border.
		/// </summary>
		private void OnBorderPropertyChanged(object obj, PropertyChangedEventArgs e)
		{
			if (((LineAnnotation)obj).line == this.imageXml.Border)
			{
				base.RaisePropertyChanged(ResourceStrings.Vp());
			}
		}
		private void OnBorderChanged(object obj, PropertyChangeArgs e)
		{
			if (((LineAnnotation)obj).line == this.imageXml.Border)
			{
				// Prefixes the border's property name with ResourceStrings.VQ() so the change is
				// reported as a nested attribute of this mark.
				this.OnAttributeChanged(ResourceStrings.VQ() + e.PropertyName, e.Key, e.Value);
			}
		}
		#endregion
		/// <summary>
		/// Always returns a two-element array: slot 0 holds the inline Data bytes and slot 1 holds
		/// the PagedData parts. A slot is null when its source is missing or empty. The caller must
		/// dispose the streams.
		/// </summary>
		private System.IO.Stream[] GetImageStreams()
		{
			System.IO.Stream[] streams = new System.IO.Stream[2];
			if (this.imageXml.Data != null && this.imageXml.Data.Length > 0)
			{
				streams[0] = new MemoryStream(this.imageXml.Data);
			}
			else
			{
				streams[0] = null;
			}
			if (this.imageXml.PagedData != null && this.imageXml.PagedData.DataPart != null && this.imageXml.PagedData.DataPart.Length > 0)
			{
				// Only the first part's length is checked before the parts are wrapped.
				if (this.imageXml.PagedData.DataPart[0].Length > 0)
				{
					streams[1] = new ByteStreamWriter(this.imageXml.PagedData.DataPart);
				}
				else
				{
					streams[1] = null;
				}
			}
			else
			{
				streams[1] = null;
			}
			return streams;
		}
		/// <summary>
		/// Serialises the current page into the XML, overwriting both Data and PagedData. Does
		/// nothing when no page is set.
		/// </summary>
		private void SaveImageData()
		{
			if (this.HasFuture() != null)
			{
				using (ByteStreamWriter imageStream = new ByteStreamWriter())
				{
					if (this.HasFuture() is ImGearVectorPage)
					{
						if (ImGearFileFormats.Filters.Contains(ArtFormat))
						{
							ImGearFileFormats.SavePageToStream(this.HasFuture(), imageStream, 0, ImGearSavingModes.OVERWRITE, ArtXmlSavingFormat);
						}
					}
					else
					{
						ImGearFileFormats.SavePageToStream(this.HasFuture(), imageStream, 0, ImGearSavingModes.OVERWRITE, ImGearSavingFormats.TIF_PACKED);
					}
					if (this.HasFuture().Transparency != null)
					{
						this.imageXml.TransparentColor = ArtPageConverter.ToRgbXml(this.HasFuture().Transparency.DisplayColor);
					}
					// Both fields are cleared before being refilled, so an empty output leaves the
					// XML with no embedded image.
					this.imageXml.Data = null;
					this.imageXml.PagedData = null;
					if (imageStream.Length > 0)
					{	
						byte[][] data = imageStream.A();
						// A single chunk goes into Data; several chunks go into PagedData,
						// matching the order GetImageStreams reads them back.
						if (data.Length == 1)
						{
							this.imageXml.Data = data[0];
						}
						else
						{
							this.imageXml.PagedData = new ImageGear.ART.XML.ImGearBigByteArrayPage();
							this.imageXml.PagedData.DataPart = data;
						}
					}
				}
			}
		}
		public override System.Object Clone()
		{
			this.Validate(AccessFlags.ReadAccess());
			ArtImagePage copy = (ArtImagePage)base.Clone();
			// The transparency is rebuilt from the source page's display colour only when the
			// cloned page is missing one.
			if ((this.HasFuture() != null) && (this.HasFuture().Transparency != null) && (copy.HasFuture() != null) && (copy.HasFuture().Transparency == null))
			{
				copy.HasFuture().Transparency = new ImGearTransparency(this.HasFuture().Transparency.DisplayColor.Red,
					this.HasFuture().Transparency.DisplayColor.Green, this.HasFuture().Transparency.DisplayColor.Blue);
			}
			return copy;
		}
		internal override void SetKind(ConversionCode n)
		{
			this.imageXml.Mark.Type = (int)n;
		}				
		public override void MoveTo(int dx, int dy)
		{
			this.Validate(AccessFlags.StyleAccess());
			// The two coordinate setters run between base.HasHistory() and base.HasFuture(), each
			// raising its own attribute event, before OnPositionChanged fires.
			base.HasHistory();
			this.SetZOrder(this.GetZOrder() + dx);
			this.SetTop(this.GetUserData() + dy);
			base.HasFuture();
			this.OnPositionChanged(dx, dy);
		}
		public override void Rotate(ImGearPoint center, ImGearRotationValues rotation)
		{
			// The new rectangle is computed from the current bounds before any setter runs, so the
			// setters apply one consistent result. Orientation is rotated by the same step.
			ImGearRectangle rectangle = ArtPageConverter.ToRectangle(this.imageXml.Bounds);
			rectangle = Mark.RotateRectangle(center, rectangle, rotation);
			base.HasHistory();
			this.SetZOrder(rectangle.Left);
			this.SetTop(rectangle.Top);
			this.SetWidth(rectangle.Width);
			this.SetHeight(rectangle.Height);
			this.SetOrientation(Mark.RotateOrientation((ImGearOrientationModes)this.imageXml.Orientation, rotation));
			base.HasFuture();
			this.OnRotated(center, rotation);
		}
		public override void Flip(ImGearPoint center, ImGearFlipModes flipMode)
		{
			// Mirrors Rotate, using FlipRectangle and FlipOrientation with the given flip mode.
			ImGearRectangle rectangle = ArtPageConverter.ToRectangle(this.imageXml.Bounds);
			rectangle = Mark.FlipRectangle(center, rectangle, flipMode);
			base.HasHistory();
			this.SetZOrder(rectangle.Left);
			this.SetTop(rectangle.Top);
			this.SetWidth(rectangle.Width);
			this.SetHeight(rectangle.Height);
			this.SetOrientation(Mark.FlipOrientation((ImGearOrientationModes)this.imageXml.Orientation, flipMode));
			base.HasFuture();
			this.OnFlipped(center, flipMode);
		}
		public override void Scale (double xScale, double yScale)
		{
			// The flag returned by base.TryUndo() decides whether base.TryRedo() is called once
			// the bounds and border are updated.
			bool rotate = base.TryUndo();  
			ImGearRectangle r = ArtPageConverter.ToRectangle(this.imageXml.Bounds);
			r = Mark.ScaleRectangle(r, xScale, yScale);
			this.SetZOrder(r.Left);  
			this.SetTop(r.Top);  
			this.SetWidth(r.Width);  
			this.SetHeight(r.Height);  
			// When a border exists, its width is scaled through the wrapper from GetHost, using
			// the same x and y factors as the bounds.
			if (this.imageXml.Border != null)
			{
				this.GetHost().Width = Mark.ScaleLength((float)this.imageXml.Border.Width, xScale, yScale);
			}
			if (rotate)
			{
				base.TryRedo();
			}
			this.OnScaled(xScale, yScale);
		}
		/// <summary>
		/// Prepares the XML for saving. Image bytes are embedded only when no file name is linked,
		/// and the base text value is copied into the mark's UserData.
		/// </summary>
		internal override void Reset()
		{			
			if (this.imageXml != null)
			{
				if (String.IsNullOrEmpty(this.TryUndo()))
				{
					this.SaveImageData();
				}
				if (this.imageXml.Mark != null)
				{
					this.imageXml.Mark.UserData = base.GetValueText();
					this.SaveUserData(this.imageXml.Mark);
				}
			}
		}
		internal override void ApplyState(ViewerEventHolder holder)
		{
			// Clears dit, then restores state from UserData only when it is non-empty. This is the
			// reverse of the UserData step in Reset.
			this.dit = null;
			if ((this.imageXml != null) && (this.imageXml.Mark != null))
			{
				if ((this.imageXml.Mark.UserData != null) && (this.imageXml.Mark.UserData.Length > 0))
				{
					this.SetValueFromText(this.imageXml.Mark.UserData);
					this.LoadUserData(this.imageXml.Mark);
				}
			}
		}
	}
}
