/*
 * Holds a ruler mark whose attributes live in one XML ruler object, read and written through
 * properties that check access and report each real change with its old and new value. A ruler is
 * built from an XML object, from a file header, or from two points with an optional resolution or
 * full style settings. FillData writes the same values back into a header, storing the points
 * relative to the ruler's bounds. Length and ScaleValue need a context with an owner, and combine
 * the X and Y aspect ratios with the owner's resolution to turn pixel offsets into measured units.
 * Move, rotate, flip and scale change the two points, and Reset and ApplyState keep the stored
 * bounds and user data in step with them.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Annotations;
using Annotations.Attributes;
using AnnotationCollections;
using HistoryActions;
using ImageGear.ART.XML;
using ImageGear.Core;
using Palettes;
using Resources;
using AccessFlags = Annotations.Attributes.AccessFlags;

namespace AnnotationMarks
{
	/// <summary>
	/// Ruler mark that measures the distance between StartPoint and EndPoint. Before the distance
	/// is taken, the X and Y aspect ratios scale the horizontal and vertical pixel offsets.
	/// </summary>
	internal class RulerAnnotation : Mark, IAnnotationAttributes
	{
		#region Constructors

		/// <summary>
		/// Wraps an existing XML ruler object as it is, replacing the default one made by the field
		/// initializer, so later property changes write into the caller's object.
		/// </summary>
		internal RulerAnnotation( ImGearARTRulerXML xml) : base( ConversionCode.Ruler)
		{
			this.xml = xml;
		}

		/// <summary>
		/// Rebuilds a ruler from a header in the layout FillData writes. Header fields give the
		/// bounds, color, width and style, and the named entries give the points, aspect ratios,
		/// line lengths, precision and label.
		/// </summary>
		internal RulerAnnotation( FileHeader header) : base( ConversionCode.Ruler)
		{			
			this.xml.Bounds = ArtPageConverter.ToRectXml( header.Bounds);
			this.LineColor = header.Palette;
			// Both points start at the bounds' top-left corner, so GetBounds has a value before
			// any point entry is read.
			this.StartPoint = new ImGearPoint(this.xml.Bounds.X, this.xml.Bounds.Y);
			this.EndPoint = this.StartPoint;
			this.LineWidth = header.ValueC;			
			this.LineStyle = (PaperSize)header.ValueD;
			// A nonzero ValueA is the flag FillData sets when opacity is below 255.
			if( header.ValueA != 0)
				this.Opacity = FileHeader.MaxEntries;
			// The cap style is set to the default role only when IsLicensed returns true;
			// otherwise the XML default stays.
			if( this.IsLicensed())
				this.CapStyle = Role.RoleDefault;
			// Entries are matched by record type, not by name or position, so a later entry of the
			// same type overwrites an earlier one.
			foreach( NamedRecord entry in header.Entries)
			{
				if( entry.Record is TwoPointRecord)
				{					
					TwoPointRecord pointRecord = (TwoPointRecord)entry.Record;
					// Stored points are relative to the bounds' top-left corner, so that offset is
					// added back here.
					ImGearPoint labelPoint = pointRecord.Points[0];					
					labelPoint.Offset( GetBounds().Left, GetBounds().Top);
					this.StartPoint = labelPoint;
					labelPoint = pointRecord.Points[1];
					labelPoint.Offset( GetBounds().Left, GetBounds().Top);
					this.EndPoint = labelPoint;
					this.AspectNumeratorX = pointRecord.FirstValue;
					this.AspectDenominatorX = pointRecord.SecondValue;
					this.AspectNumeratorY = pointRecord.ThirdValue;
					this.AspectDenominatorY = pointRecord.FourthValue;
					this.StartLineLength = pointRecord.FifthValue;
					this.EndLineLength = pointRecord.SixthValue;
					this.Precision = pointRecord.SeventhValue;
				}
				else if( entry.Record is NameRecord)
				{
					NameRecord nameRecord = (NameRecord)entry.Record;
					this.Label = nameRecord.Text;
				}
			}
			this.xml.Font = ArtPageConverter.ToFontXml( header);
		}

		/// <summary>
		/// Builds a ruler between two points with the default label, leaving the aspect fields as
		/// the default XML object has them, which GetDistance treats as uncalibrated when all four
		/// are zero.
		/// </summary>
		public RulerAnnotation( ImGearPoint start, ImGearPoint end, IImGearRGBQuad color) : base( ConversionCode.Ruler)
		{
			this.xml.Bounds = ArtPageConverter.ToRectXmlFromPoints( start, end);
			this.StartPoint = new ImGearPoint( start.X, start.Y);
			this.EndPoint = new ImGearPoint( end.X, end.Y);
			this.LineColor = color;
			if( this.IsLicensed())
				this.CapStyle = Role.RoleDefault;
			this.Label = ResourceStrings.DefaultRulerLabel;
		}

		public RulerAnnotation( ImGearPoint start, ImGearPoint end, IImGearRGBQuad color,
			IImGearResolution resolution) : base( ConversionCode.Ruler)
		{
			this.xml.Bounds = ArtPageConverter.ToRectXmlFromPoints( start, end);
			this.StartPoint = new ImGearPoint( start.X, start.Y);
			this.EndPoint = new ImGearPoint( end.X, end.Y);
			this.LineColor = color;
			this.Label = ResourceStrings.DefaultRulerLabel;
			// Both aspect ratios become 1000 over the resolution in metre units, rounded to an
			// integer. For example, a converted X resolution of 11811/1 gives an X ratio of
			// 1000/11811.
			resolution.ConvertUnits( ImGearResolutionUnits.METERS);
			this.AspectNumeratorX = this.AspectNumeratorY = 1000;
			this.AspectDenominatorX = (int)Math.Round( (double)resolution.XNumerator / (double)resolution.XDenominator);
			this.AspectDenominatorY = (int)Math.Round( (double)resolution.YNumerator / (double)resolution.YDenominator);
			if( this.IsLicensed())
				this.CapStyle = Role.RoleDefault;
		}

		/// <summary>
		/// Sets every style and measurement attribute through its property setter, so each value
		/// that differs from the XML default raises its own change notice.
		/// </summary>
		public RulerAnnotation( ImGearPoint start, ImGearPoint end, IImGearRGBQuad color, PaperSize lineStyle,
			int lineWidth, int opacity, int aspectNumeratorX, int aspectDenominatorX, int aspectNumeratorY,
			int aspectDenominatorY, int startLineLength, int endLineLength, int precision, string label,
			string fontName, float fontSize, Capabilities fontStyle) : base( ConversionCode.Ruler)
		{
			this.xml.Bounds = ArtPageConverter.ToRectXmlFromPoints( start, end);
			this.StartPoint = new ImGearPoint( start.X, start.Y);
			this.EndPoint = new ImGearPoint( end.X, end.Y);
			this.LineColor = color;
			this.LineWidth = lineWidth;
			this.LineStyle = lineStyle;
			this.Opacity = opacity;
			this.AspectNumeratorX = aspectNumeratorX;
			this.AspectDenominatorX = aspectDenominatorX;
			this.AspectNumeratorY = aspectNumeratorY;
			this.AspectDenominatorY = aspectDenominatorY;
			this.StartLineLength = startLineLength;
			this.EndLineLength = endLineLength;
			this.Precision = precision;
			this.Label = label;
			this.FontName = fontName;
			this.FontSize = fontSize;
			this.FontStyle = fontStyle;
			if( this.IsLicensed())
				this.CapStyle = Role.RoleDefault;
		}

		/// <summary>
		/// Writes the ruler in the layout the header constructor reads back: line attributes go
		/// into header fields, then a point record and a label record are added as named entries,
		/// with the font applied between them.
		/// </summary>
		internal override void FillData( FileHeader header)
		{
			header.Bounds = ArtPageConverter.ToRectangle( this.xml.Bounds);
			header.Palette = new ImGearRGBQuad( this.LineColor);
			header.ValueC = this.LineWidth;
			header.ValueD = (int)this.LineStyle;
			// Only an opacity below 255 sets ValueA; at 255 or above, the field is left as the
			// header already has it.
			if( this.Opacity < 255)
				header.ValueA = 1;
			TwoPointRecord pointRecord = new TwoPointRecord();
			pointRecord.Points[0] = this.StartPoint;
			pointRecord.Points[1] = this.EndPoint;
			// Points are stored relative to the top-left corner of GetBounds. For example, with
			// that corner at (40,50), a start point at (110,50) is stored as (70,0).
			pointRecord.Points[0].Offset( -GetBounds().Left, -GetBounds().Top);
			pointRecord.Points[1].Offset( -GetBounds().Left, -GetBounds().Top);
			pointRecord.FirstValue = this.AspectNumeratorX;
			pointRecord.SecondValue = this.AspectDenominatorX;
			pointRecord.ThirdValue = this.AspectNumeratorY;
			pointRecord.FourthValue = this.AspectDenominatorY;
			pointRecord.FifthValue = this.StartLineLength;
			pointRecord.SixthValue = this.EndLineLength;
			pointRecord.SeventhValue = this.Precision;
			header.AddEntry( ResourceStrings.RulerEntryName, pointRecord);
			ArtPageConverter.ApplyFontXml( this.xml.Font, header);
			NameRecord nameRecord = new NameRecord();
			nameRecord.Text = this.Label;
			header.AddEntry( ResourceStrings.LabelEntryName, nameRecord);
		}

		/// <summary>
		/// Returns the live XML object itself, so a caller that changes it skips access validation
		/// and change notices.
		/// </summary>
		internal new ImGearARTRulerXML GetZOrder()
		{
			return (this.xml);
		}

		/// <summary>
		/// Hands the same XML object to base-class code through GetZOrder.
		/// </summary>
		internal override object GetValueObject()
		{
			return GetZOrder();
		}

		#endregion

		#region Mark Members

		/// <summary>
		/// Getters check read access before touching the XML.
		/// </summary>
		public override bool IsVisible()
		{
			Validate( AccessFlags.ReadAccess());
			return ( this.xml.Mark.Visible);
		}

		public override void SetVisible( bool value)
		{
			Validate( AccessFlags.EditAccess());
			if( this.xml.Mark.Visible != value)
			{
				// The old value is read before the write so the notice carries both values, and no
				// notice is raised when the value is unchanged.
				bool oldVisible = IsVisible();
				this.xml.Mark.Visible = value;
				OnAttributeChanged( ResourceStrings.Visible, oldVisible, value);
			}
		}

		public override ConversionCode GetKind()
		{
			Validate( AccessFlags.ReadAccess());
			return (ConversionCode)this.xml.Mark.Type;
		}

		/// <summary>
		/// Bounds are computed from the two points on each call, not taken from the stored XML
		/// bounds, which only the constructors, MoveTo and Reset set.
		/// </summary>
		public override ImGearRectangle GetBounds()
		{
			Validate( AccessFlags.ReadAccess());
			return new ImGearRectangle( this.StartPoint, this.EndPoint);
		}

		public override DataFormat State()
		{
				Validate( AccessFlags.ReadAccess());
				return DataFormat.Xml;
		}

		/// <summary>
		/// Returns a new two-item list, start point first, built from the current XML points.
		/// </summary>
		public override ReadOnlyCollection<ImGearPoint> Points()
		{
				Validate( AccessFlags.ReadAccess());
				return new ReadOnlyCollection<ImGearPoint>(
					new List<ImGearPoint>() { this.StartPoint, this.EndPoint });
		}

		#endregion

		#region IAnnotationAttributes Members

		/// <summary>
		/// Point setters need layout access, while the other attribute setters need edit access.
		/// The new point is converted to its XML form before the comparison.
		/// </summary>
		public ImGearPoint StartPoint
		{
			get
			{
				Validate( AccessFlags.ReadAccess());
				return ( ArtPageConverter.ToPoint( this.xml.Points[0]));
			}

			set
			{
				Validate( AccessFlags.LayoutAccess());
				ImGearARTXMLpoint xmlPoint = ArtPageConverter.ToPointXml( value);
				if( (object)this.xml.Points[0] != (object)xmlPoint)
				{
					// The old point is read through the getter before the XML slot is replaced, so
					// the change notice gets the previous value.
					ImGearPoint oldStartPoint = this.StartPoint;
					this.xml.Points[0] = xmlPoint;
					OnAttributeChanged( ResourceStrings.StartPoint, oldStartPoint, value);
				}
			}
		}

		public ImGearPoint EndPoint
		{
			get
			{
				Validate( AccessFlags.ReadAccess());
				return ( ArtPageConverter.ToPoint( this.xml.Points[1]));
			}

			set
			{
				Validate( AccessFlags.LayoutAccess());
				ImGearARTXMLpoint xmlPoint = ArtPageConverter.ToPointXml( value);
				if( (object)this.xml.Points[1] != (object)xmlPoint)
				{
					ImGearPoint oldEndPoint = this.EndPoint;
					this.xml.Points[1] = xmlPoint;
					OnAttributeChanged( ResourceStrings.EndPoint, oldEndPoint, value);
				}
			}
		}

		public IImGearRGBQuad LineColor
		{
			get
			{
				Validate( AccessFlags.ReadAccess());
				return ( ArtPageConverter.ToRgbQuad( this.xml.Line.Color));
			}

			set
			{
				Validate( AccessFlags.EditAccess());
				ImGearARTXMLrgb xmlRGB = ArtPageConverter.ToRgbXml( value);
				if( (object)this.xml.Line.Color != (object)xmlRGB)
				{
					IImGearRGBQuad oldLineColor = this.LineColor;
					this.xml.Line.Color = xmlRGB;
					OnAttributeChanged( ResourceStrings.Color, oldLineColor, value);
				}
			}
		}

		public int LineWidth
		{
			get
			{
				Validate( AccessFlags.ReadAccess());
				return (this.xml.Line.Width);
			}

			set
			{
				Validate( AccessFlags.EditAccess());
				if( this.xml.Line.Width != value)
				{
					int oldThickness = this.LineWidth;
					this.xml.Line.Width = value;
					OnAttributeChanged( ResourceStrings.LineAnnotationThickness, oldThickness, value);
				}
			}
		}

		public PaperSize LineStyle
		{
			get
			{
				Validate( AccessFlags.ReadAccess());
				return ( PaperSize)(this.xml.Line.Style);
			}

			set
			{
				Validate( AccessFlags.EditAccess());
				if( this.xml.Line.Style != ( int) value)
				{
					PaperSize oldLineStyle = this.LineStyle;
					this.xml.Line.Style = ( int) value;
					OnAttributeChanged( ResourceStrings.LineAnnotationLineStyle, oldLineStyle, value);
				}
			}
		}

		public int Opacity
		{
			get
			{
				Validate( AccessFlags.ReadAccess());
				return (this.xml.Opacity);
			}

			set
			{
				Validate( AccessFlags.EditAccess());
				if( this.xml.Opacity != value)
				{
					int oldOpacity = this.Opacity;
					this.xml.Opacity = value;
					OnAttributeChanged( ResourceStrings.Opacity, oldOpacity, value);
				}
			}
		}

		/// <summary>
		/// The four aspect fields form two ratios, numerator over denominator, one for X and one
		/// for Y. GetDistance multiplies each pixel offset by its ratio, and all four at zero mean
		/// raw pixels.
		/// </summary>
		public int AspectNumeratorX
		{
			get
			{
				Validate( AccessFlags.ReadAccess());
				return (this.xml.AspectNumeratorX);
			}

			set
			{
				Validate( AccessFlags.EditAccess());
				if( this.xml.AspectNumeratorX != value)
				{
					int oldAspectNumeratorX = this.AspectNumeratorX;
					this.xml.AspectNumeratorX = value;
					OnAttributeChanged( ResourceStrings.AspectNumeratorX, oldAspectNumeratorX, value);
				}
			}
		}

		public int AspectDenominatorX
		{
			get
			{
				Validate( AccessFlags.ReadAccess());
				return (this.xml.AspectDenominatorX);
			}

			set
			{
				Validate( AccessFlags.EditAccess());
				if( this.xml.AspectDenominatorX != value)
				{
					int oldAspectDenominatorX = this.AspectDenominatorX;
					this.xml.AspectDenominatorX = value;
					OnAttributeChanged( ResourceStrings.AspectDenominatorX, oldAspectDenominatorX, value);
				}
			}
		}

		public int AspectNumeratorY
		{
			get
			{
				Validate( AccessFlags.ReadAccess());
				return (this.xml.AspectNumeratorY);
			}

			set
			{
				Validate( AccessFlags.EditAccess());
				if( this.xml.AspectNumeratorY != value)
				{
					int oldAspectNumeratorY = this.AspectNumeratorY;
					this.xml.AspectNumeratorY = value;
					OnAttributeChanged( ResourceStrings.AspectNumeratorY, oldAspectNumeratorY, value);
				}
			}
		}

		public int AspectDenominatorY
		{
			get
			{
				Validate( AccessFlags.ReadAccess());
				return (this.xml.AspectDenominatorY);
			}

			set
			{
				Validate( AccessFlags.EditAccess());
				if( this.xml.AspectDenominatorY != value)
				{
					int oldAspectDenominatorY = this.AspectDenominatorY;
					this.xml.AspectDenominatorY = value;
					OnAttributeChanged( ResourceStrings.AspectDenominatorY, oldAspectDenominatorY, value);
				}
			}
		}

		/// <summary>
		/// Scale resizes both line lengths along with the points.
		/// </summary>
		public int StartLineLength
		{
			get
			{
				Validate( AccessFlags.ReadAccess());
				return (this.xml.StartLineLength);
			}

			set
			{
				Validate( AccessFlags.EditAccess());
				if( this.xml.StartLineLength != value)
				{
					int oldStartLineLength = this.StartLineLength;
					this.xml.StartLineLength = value;
					OnAttributeChanged( ResourceStrings.StartLineLength, oldStartLineLength, value);
				}
			}
		}

		public int EndLineLength
		{
			get
			{
				Validate( AccessFlags.ReadAccess());
				return (this.xml.EndLineLength);
			}

			set
			{
				Validate( AccessFlags.EditAccess());
				if( this.xml.EndLineLength != value)
				{
					int oldEndLineLength = this.EndLineLength;
					this.xml.EndLineLength = value;
					OnAttributeChanged( ResourceStrings.EndLineLength, oldEndLineLength, value);
				}
			}
		}

		public int Precision
		{
			get
			{
				Validate( AccessFlags.ReadAccess());
				return ( this.xml.Precision);
			}

			set
			{
				Validate( AccessFlags.EditAccess());
				if( this.xml.Precision != value)
				{
					int oldPrecision = this.Precision;
					this.xml.Precision = value;
					OnAttributeChanged( ResourceStrings.Precision, oldPrecision, value);
				}
			}
		}

		public string Label
		{
			get
			{
				Validate( AccessFlags.ReadAccess());
				return ( this.xml.Label);
			}

			set
			{
				Validate( AccessFlags.EditAccess());
				if( this.xml.Label != value)
				{
					string oldLabel = this.Label;
					this.xml.Label = value;
					OnAttributeChanged( ResourceStrings.Label, oldLabel, value);
				}
			}
		}

		public string FontName
		{
			get
			{
				Validate( AccessFlags.ReadAccess());
				return ( this.xml.Font.Name);
			}

			set
			{
				Validate( AccessFlags.EditAccess());
				if( this.xml.Font.Name != value)
				{
					string oldFontName = this.FontName;
					this.xml.Font.Name = value;
					OnAttributeChanged( ResourceStrings.FontName, oldFontName, value);
				}
			}
		}

		public float FontSize
		{
			get
			{
				Validate( AccessFlags.ReadAccess());
				return ( this.xml.Font.Size);
			}

			set
			{
				Validate( AccessFlags.EditAccess());
				if( this.xml.Font.Size != value)
				{
					float oldFontSize= this.FontSize;
					this.xml.Font.Size = value;
					OnAttributeChanged( ResourceStrings.FontSize, oldFontSize, value);
				}
			}
		}

		public Capabilities FontStyle
		{
			get
			{
				Validate( AccessFlags.ReadAccess());
				return ( Capabilities)( this.xml.Font.Style);
			}

			set
			{
				Validate( AccessFlags.EditAccess());
				if( this.xml.Font.Style != ( int) value)
				{
					Capabilities oldFontStyle = this.FontStyle;
					this.xml.Font.Style = ( int) value;
					OnAttributeChanged( ResourceStrings.FontStyle, oldFontStyle, value);
				}
			}
		}

		public bool FontDisablePpm
		{
			get
			{
				Validate( AccessFlags.ReadAccess());
				return ( this.xml.Font.DisablePPM);
			}

			set
			{
				Validate( AccessFlags.EditAccess());
				if( this.xml.Font.DisablePPM != value)
				{
					bool oldDisablePPM = this.FontDisablePpm;
					this.xml.Font.DisablePPM = value;
					OnAttributeChanged( ResourceStrings.DisablePPM, oldDisablePPM, value);
				}
			}
		}

		public bool IsLabelVisible
		{
			get
			{
				Validate( AccessFlags.ReadAccess());
				return ( this.xml.IsLabelVisible);
			}

			set
			{
				Validate( AccessFlags.EditAccess());
				if( this.xml.IsLabelVisible != value)
				{
					bool oldLabel = this.IsLabelVisible;
					this.xml.IsLabelVisible = value;
					OnAttributeChanged( ResourceStrings.IsLabelVisible, oldLabel, value);
				}
			}
		}

		/// <summary>
		/// Cap style is stored in the XML as its integer value and cast back on read.
		/// </summary>
		public Role CapStyle
		{
			get
			{
				Validate( AccessFlags.ReadAccess());
				return (Role)this.xml.CapStyle;
			}

			set
			{
				Validate( AccessFlags.EditAccess());
				int capType = (int)value;
				if( this.xml.CapStyle != capType)
				{
					Role oldCapType = this.CapStyle;
					this.xml.CapStyle = capType;
					OnAttributeChanged( ResourceStrings.CapType, oldCapType, value);
				}
			}
		}

		/// <summary>
		/// Throws when there is no context or owner. The owner's resolution is fetched, and must be
		/// present, only for the AscendingAlt image type, which makes GetDistance convert the
		/// result further.
		/// </summary>
		public double Length
		{
			get
			{
				if( GetContext() == null || GetContext().Owner == null)	
					ImGearException.ThrowError(ImGearErrorCodes.OWNER_NOT_ASSIGNED,
						ResourceStrings.RulerOwnerNotAssigned);
				IImGearResolution resolution = null;
				if( GetContext().Owner.ImageType == SortOrder.AscendingAlt)
				{
					resolution = GetContext().Owner.Resolution();
					if(resolution==null)
						ImGearException.ThrowError( ImGearErrorCodes.ART_FAILURE,
							ResourceStrings.RulerDefaultResolutionFailed);
				}
				return GetDistance( this.StartPoint, this.EndPoint, resolution);
			}
		}

		public new MeasureUnit ScaleValue
		{
			get
			{
				if( GetContext() == null || GetContext().Owner == null)	
					ImGearException.ThrowError(ImGearErrorCodes.OWNER_NOT_ASSIGNED,
						ResourceStrings.RulerOwnerNotAssigned);
				// When the X and Y ratios differ, returns a unit marked as not uniform that holds
				// the larger numerator and the larger denominator; for example, 1/2 and 3/1 give
				// 3/2.
				if( AspectNumeratorX != AspectNumeratorY || AspectDenominatorX != AspectDenominatorY)
					return new MeasureUnit( ResourceStrings.RulerAspectNotUniform,
						string.Empty, Math.Max( AspectNumeratorX, AspectNumeratorY),
						Math.Max( AspectDenominatorX, AspectDenominatorY));

				int aspectDenominator = AspectDenominatorX;
				// For other image types the denominator is divided, with integer division, by the
				// rounded resolution in use: 600 over a resolution of 300 gives 2, and 700 also
				// gives 2.
				if( GetContext().Owner.ImageType != SortOrder.AscendingAlt)
				{
					IImGearResolution resolution = GetContext().Owner.Resolution();
					if(resolution==null)
						ImGearException.ThrowError( ImGearErrorCodes.ART_FAILURE,
							ResourceStrings.RulerDefaultResolutionFailed);					
					DpiSettings dpiSettings = new DpiSettings();
					dpiSettings.SetResolution( resolution);
					int resolutionInUse = (int)Math.Round( (double)dpiSettings.Resolution().XNumerator /(double)
						dpiSettings.Resolution().XDenominator);
					// A resolution that rounds to zero leaves the denominator unchanged instead of
					// dividing by zero.
					if( resolutionInUse != 0)
						aspectDenominator /= resolutionInUse;
				}
				return MeasureUnit.FromRatio( AspectNumeratorX, aspectDenominator);
			}

			// Needs an owner. ApplyScale writes the ratios and label through their setters, each
			// raising its own notice, and one aspect property-changed event follows.
			set
			{
				if( GetContext() == null || GetContext().Owner == null)	
					ImGearException.ThrowError(ImGearErrorCodes.OWNER_NOT_ASSIGNED,
						ResourceStrings.RulerAspectOwnerNotAssigned);
				ApplyScale( value, GetContext().Owner.ImageType);
				RaisePropertyChanged( ResourceStrings.RulerAspect);
			}
		}
		
		/// <summary>
		/// Shifts the stored bounds and each XML point in place, bypassing the point setters and
		/// their layout check. For a nonzero offset, property-changed events for both points and a
		/// position change are raised instead.
		/// </summary>
		public override void MoveTo(int dx, int dy)
		{
			Validate( AccessFlags.StyleAccess());
			this.xml.Bounds.X += dx;
			this.xml.Bounds.Y += dy;
			foreach( ImGearARTXMLpoint point in this.xml.Points)
			{
				point.X += dx;
				point.Y += dy;
			}
			if( dx != 0 || dy !=0)
			{
				RaisePropertyChanged( ResourceStrings.StartPoint);
				RaisePropertyChanged( ResourceStrings.EndPoint);
				OnPositionChanged( dx, dy);
			}
		}

		#endregion

		#region Transformations

        /// <summary>
        /// HasHistory and HasFuture bracket the two point setters. Each point is read straight from
        /// the XML and turned around overlayOffset by Mark.RotatePoint.
        /// </summary>
        public override void Rotate(ImGearPoint overlayOffset, 
            ImGearRotationValues rotationAngle)
        {
			HasHistory();
			this.StartPoint = Mark.RotatePoint( overlayOffset,
				ArtPageConverter.ToPoint(this.xml.Points[0]),
				rotationAngle);
			this.EndPoint = Mark.RotatePoint( overlayOffset,
				ArtPageConverter.ToPoint(this.xml.Points[1]),
				rotationAngle);
			HasFuture();
            OnRotated(overlayOffset, rotationAngle);			
        }

        /// <summary>
        /// Same pattern as Rotate, with each point mirrored by Mark.FlipPoint in the given
        /// direction.
        /// </summary>
        public override void Flip( ImGearPoint overlayOffset, 
            ImGearFlipModes flipDirection)
        {
			HasHistory();
			this.StartPoint = Mark.FlipPoint( overlayOffset,
				ArtPageConverter.ToPoint(this.xml.Points[0]), flipDirection);
			this.EndPoint = Mark.FlipPoint( overlayOffset,
				ArtPageConverter.ToPoint(this.xml.Points[1]), flipDirection);			
			HasFuture();
            OnFlipped(overlayOffset, flipDirection);			
		}

		/// <summary>
		/// TryRedo runs after the changes only when TryUndo returned true. The points, both line
		/// lengths, the font size and, when a line exists, the line width are all scaled.
		/// </summary>
		public override void Scale( double scaleX, double scaleY)
		{
            bool hadUndo = TryUndo();
			this.StartPoint = Mark.ScalePoint(
				ArtPageConverter.ToPoint(this.xml.Points[0]),
				scaleX, scaleY);
			this.EndPoint = Mark.ScalePoint(
				ArtPageConverter.ToPoint(this.xml.Points[1]),
				scaleX, scaleY);
			// Lengths pass through float before ScaleLength, and each result is assigned back
			// through its setter, so each raises its own notice.
			this.StartLineLength = Mark.ScaleLength( (float)this.xml.StartLineLength, scaleX, scaleY);
			this.EndLineLength = Mark.ScaleLength( (float)this.xml.EndLineLength, scaleX, scaleY);
			this.FontSize = Mark.ScaleValue( this.xml.Font.Size, scaleX, scaleY);
			if( this.xml.Line != null)
				this.LineWidth = Mark.ScaleLength( (float)this.xml.Line.Width, scaleX, scaleY);
            if (hadUndo)
			{
				TryRedo();
			}		
			OnScaled( scaleX, scaleY);
		}

		#endregion

		#region State

		/// <summary>
		/// Refreshes the stored XML bounds from the current points, then saves the value text into
		/// the mark's user data. Each step is skipped when the XML, or its mark, is null.
		/// </summary>
		internal override void Reset()
		{
			if( this.xml != null)
				this.xml.Bounds = ArtPageConverter.ToRectXml( this.GetBounds());
			if( this.xml != null && this.xml.Mark !=null)
			{
				this.xml.Mark.UserData = GetValueText();
				SaveUserData( this.xml.Mark);
			}
		}

		/// <summary>
		/// Clears the mark field first, then restores the value and user data only when the XML
		/// mark holds non-empty user data.
		/// </summary>
		internal override void ApplyState( ViewerEventHolder holder)
		{
			this.mark = null;
			if( this.xml != null && this.xml.Mark !=null && this.xml.Mark.UserData !=null &&
				this.xml.Mark.UserData.Length > 0)
			{
				SetValueFromText( this.xml.Mark.UserData);
				base.LoadUserData( this.xml.Mark);
			}
		}

		#endregion

		#region Private Members

		/// <summary>
		/// Backing XML for the ruler. The initializer runs before every constructor body, so all
		/// constructors except the XML-wrapping one fill in this default object.
		/// </summary>
		private ImGearARTRulerXML xml = ArtPageConverter.CreateRulerXml();

		private bool strictMode = ImageCodec.StrictMode;

		private double GetDistance(  ImGearPoint start, ImGearPoint end, IImGearResolution resolution)
		{
			const double inchesPerMeter = 39.37;
			double calculatedDistanceX, calculatedDistanceY;
			// All four aspect fields at zero mean uncalibrated, so raw pixel offsets are used:
			// (0,0) to (300,400) measures 500.
			if( this.AspectNumeratorX == 0 && this.AspectDenominatorX == 0 &&
				this.AspectNumeratorY == 0 && this.AspectDenominatorY == 0)
			{
				calculatedDistanceX = Math.Abs( start.X-end.X);
				calculatedDistanceY = Math.Abs( start.Y-end.Y);
			}
			else
			{
				// calculate our distance
				calculatedDistanceX = Math.Abs( start.X-end.X) *
					(double)this.AspectNumeratorX / this.AspectDenominatorX;
				calculatedDistanceY = Math.Abs( start.Y-end.Y) *
					(double)this.AspectNumeratorY / this.AspectDenominatorY;
				// With a resolution, each scaled offset is divided by pixels per inch and then by
				// 39.37. For example, offsets 300 and 400 at ratio 1/1 with 300/1 give 1 and
				// 1.333, then about 0.0254 and 0.0339, for a length near 0.0423.
				if( resolution != null)
				{	
					ImGearResolution useResolution = ConvertResolutionToInches(resolution);
					calculatedDistanceX *= (double)useResolution.XDenominator/useResolution.XNumerator;
					calculatedDistanceY *= (double)useResolution.YDenominator/useResolution.YNumerator;
					calculatedDistanceX /= inchesPerMeter;
					calculatedDistanceY /= inchesPerMeter;
				}
			}
			// The two calibrated offsets are combined as a Euclidean distance.
			return Math.Sqrt( calculatedDistanceX *calculatedDistanceX + 
				calculatedDistanceY * calculatedDistanceY );
		}

		/// <summary>
		/// Writes the kind straight into the XML mark type, with no access check and no change
		/// notice.
		/// </summary>
		internal override void SetKind( ConversionCode kind)
		{
			this.xml.Mark.Type = (int)kind;
		}

		// Applies the numerator and denominator of the given unit to the current ruler.
		internal void ApplyScale( MeasureUnit unit, SortOrder imageType)
		{
			if( imageType == SortOrder.AscendingAlt)
			{
                // Recording starts only when history is recording and no outer recording state is
                // open. The assignments below then become one history state, and a caller's open
                // recording absorbs them instead.
                bool saveState = (GetContext().Owner.History.Record && !GetContext().Owner.History.IsRecordingState);
                if (saveState)
                {
                    GetContext().Owner.History.BeginRecordingState();
                }				
				AspectNumeratorX = unit.GetNumerator();
				AspectDenominatorX = unit.GetDenominator();
				AspectNumeratorY = unit.GetNumerator();
				AspectDenominatorY = unit.GetDenominator();
				Label = unit.GetShortName();
				if( saveState)
					GetContext().Owner.History.EndRecordingState();
			}
			else
			{
				// The resolution check and the DpiSettings calculation run before recording
				// begins, so a missing resolution throws with no recording state left open.
				IImGearResolution resolution = GetContext().Owner.Resolution();
				if(resolution==null)
					ImGearException.ThrowError( ImGearErrorCodes.ART_FAILURE,
						ResourceStrings.RulerDefaultResolutionFailed);

				DpiSettings dpiSettings = new DpiSettings();
				dpiSettings.SetResolution( resolution);
				dpiSettings.SetSource( unit);
				dpiSettings.Recalculate();
                bool saveState = (GetContext().Owner.History.Record && !GetContext().Owner.History.IsRecordingState);
                if (saveState)
                {
                    GetContext().Owner.History.BeginRecordingState();
                }

				// X takes the base value over the horizontal value, and Y takes the source value
				// over the vertical value, as DpiSettings computes them after Recalculate.
				AspectNumeratorX = dpiSettings.BaseDpi();
				AspectDenominatorX = dpiSettings.HorizontalDpi();
				AspectNumeratorY = dpiSettings.SourceDpi();
				AspectDenominatorY = dpiSettings.VerticalDpi();
				Label = unit.GetShortName();

                if( saveState)
					GetContext().Owner.History.EndRecordingState();
			}
		}

		// Copies the resolution, falling back to 300 pixels per inch when it is not set.
		internal static ImGearResolution ConvertResolutionToInches( 
			IImGearResolution resolution)
		{
			ImGearResolution result = new ImGearResolution( resolution);
			// The fallback applies only when both numerators are zero; a resolution with just one
			// zero numerator is returned as copied.
			if( result.XNumerator == 0 && result.YNumerator == 0)
			{
				result.XNumerator = 300;
				result.YNumerator = 300;
				result.XDenominator = result.YDenominator = 1;
				result.Units = ImGearResolutionUnits.INCHES;
			}
			return result;
		}

		#endregion
    }
}
