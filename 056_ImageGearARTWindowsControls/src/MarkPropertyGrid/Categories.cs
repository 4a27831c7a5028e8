/*
 * Property-grid adapters for four kinds of annotation mark: image, ruler, polyline ruler and
 * protractor. Each constructor stores the page and the mark in the base class's shared fields,
 * keeps a typed copy of the mark, and sets the display name. Each property reads from or writes to
 * that typed mark and then raises OnPropertyChanged so the grid refreshes. The Category,
 * DisplayName and MinMaxValue attributes control how the grid groups, labels and limits each
 * value. The two ruler wrappers turn the mark's label into a unit by abbreviation, and when the
 * unit changes they recompute the mark's scale from the page resolution.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using ImageGear.Core;
using ImageGear.Display;
using ImageGear.Formats;
using ImageGear.Windows.Controls;
using ImageGear.Presentation;

namespace ImageGear.ART.Windows.Controls.MarkPropertyGrid
{
	#region PropertyWrapperImage
	internal sealed class PropertyWrapperImage : ArtMarkPropertyWrapper
	{
		/// <summary>
		/// Typed reference to the same object that the base class holds as untypedMark, so
		/// image-specific members can be reached without casting each time.
		/// </summary>
		ImGearARTImage mark;

		/// <summary>
		/// Creates new instance of PropertyWrapperImage class.
		/// </summary>
		/// <param name="mark">Image mark to use.</param>
		/// <param name="page">Image of the page</param>
		public PropertyWrapperImage(ImGearARTMark mark, ImGearPage page)
		{
			this.page = page;
			this.untypedMark = mark;
			// The explicit cast throws InvalidCastException if the caller passes a mark that is
			// not an ImGearARTImage, so the factory choosing the wrapper must match it to the
			// mark's type.
			this.mark = (ImGearARTImage)mark;
		
			MarkTypeName = "Image";
		}

		[Category("General")]
		[DisplayName("Visibility")]
		public bool Visibility
		{
			get
			{
				return mark.Visible;
			}
			set
			{
				mark.Visible = value;
				OnPropertyChanged();
			}
		}

		[Category("General")]
		[DisplayName("Aspect Ratio")]
		[MinMaxValue(1, 20)]
		public int AspectRatio
		{
			get
			{
				return (int)mark.AspectRatio;
			}
			set
			{
				mark.AspectRatio = (int)value;
				OnPropertyChanged();
			}
		}

		[Category("General")]
		[DisplayName("Alignment, Horizontal")]
		public ImGearAlignmentHModes AlignmentH
		{
			get
			{
				return mark.AlignmentH;
			}
			set
			{
				mark.AlignmentH = value;
				OnPropertyChanged();
			}
		}

		[Category("General")]
		[DisplayName("Alignment, Vertical")]
		public ImGearAlignmentVModes AlignmentV
		{
			get
			{
				return mark.AlignmentV;
			}
			set
			{
				mark.AlignmentV = value;
				OnPropertyChanged();
			}
		}

		[Category("General")]
		[DisplayName("Orientation")]
		public ImGearOrientationModes Orientation
		{
			get
			{
				return mark.Orientation;
			}
			set
			{
				mark.Orientation = value;
				OnPropertyChanged();
			}
		}

		[Category("General")]
		[DisplayName("Fit Mode")]
		public ImGearFitModes FitMode
		{
			get
			{
				return mark.FitMode;
			}
			set
			{
				mark.FitMode = value;
				OnPropertyChanged();
			}
		}

		[Editor("ImageGear.ART.Windows.Controls.MarkPropertyGrid.FileNameEditor")]
		[Category("General")]
		[DisplayName("File Name")]
		public string FileName
		{
			get
			{
				// A null file name is reported as an empty string, so the grid's editor never
				// receives null.
				return mark.FileName != null ? mark.FileName : "" ;
			}
			set
			{
				// Both image sources are cleared first. An empty or null value therefore leaves
				// the mark with neither an embedded page nor a linked file.
				mark.Page = null;
				mark.FileName = "";
				if ( value != null && value.Length > 0 )
				{
					// The user's answer picks the storage mode. Yes decodes the file and embeds
					// its pixels in the mark. No keeps only the path, so the mark refers to the
					// file on disk.
					if ( 
						MessageBox.Show
						(
							"Do you want to embed the Image file?",
							"Annotator",
							MessageBoxButton.YesNo
						) == MessageBoxResult.Yes )
					{
						using ( System.IO.Stream stream = System.IO.File.Open( value, System.IO.FileMode.Open, System.IO.FileAccess.Read ) )
						{
							try
							{
								// Only the first page (index 0) of the file is decoded, even for a
								// multi-page file.
								ImGearPage imagePage = ImGearFileFormats.LoadPageUntracked( stream, 0 );
								// The loaded page is attached only after decoding succeeds.
								mark.Page = imagePage;
							}
							catch ( Exception ) { }	// Failed to load as embedded Image
						}
					}
					else
					{
						mark.FileName = value;
					}
				}

				// The notification is raised in every branch, including after a failed load, so
				// the grid rereads FileName and shows the now-empty value.
				OnPropertyChanged("FileName");
			}
		}
	}
	#endregion

	#region PropertyWrapperRuler
	internal sealed class PropertyWrapperRuler : ArtMarkPropertyWrapper
	{
		ImGearARTRuler mark;
		/// <summary>
		/// Maps unit abbreviations to unit values. Only the MeasurementUnits getter uses it, to
		/// turn the mark's label back into a unit.
		/// </summary>
		MeasurementUnitCollection measurementUnits;

		/// <summary>
		/// Creates new instance of PropertyWrapperRuler class.
		/// </summary>
		/// <param name="mark">Ruler mark to use.</param>
		/// <param name="page">Image of the page</param>
		public PropertyWrapperRuler(ImGearARTMark mark, ImGearPage page)
		{
			this.page = page;
			this.untypedMark = mark;
			this.mark = (ImGearARTRuler)mark;

			MarkTypeName = "Ruler";
			// The lookup collection is created once for each wrapper and reused for every read of
			// MeasurementUnits.
			measurementUnits = new MeasurementUnitCollection();
		}

		/// <summary>
		/// The 0 to 255 limit on Opacity is enforced by the grid through MinMaxValue, not by this
		/// setter.
		/// </summary>
		[Category("General")]
		[MinMaxValue(0, 255)]
		public int Opacity
		{
			get
			{
				return mark.Opacity;
			}
			set
			{
				mark.Opacity = (int)value;
				OnPropertyChanged();
			}
		}

		[Category("General")]
		[DisplayName("Color")]
		public System.Windows.Media.Color Color
		{
			get
			{
				return ToWPFColor(mark.Color);
			}
			set
			{
				mark.Color = ToImGearColor(value);
				OnPropertyChanged();
			}
		}

		[Category("General")]
		[DisplayName("Style")]
		public ImGearARTPenStyle Style
		{
			get
			{
				return mark.Style;
			}
			set
			{
				mark.Style = value;
				OnPropertyChanged();
			}
		}

		[Category("General")]
		[MinMaxValue(0, 10)]
		public int Width
		{
			get
			{
				return mark.Width;
			}
			set
			{
				mark.Width = (int)value;
				OnPropertyChanged();
			}
		}

		[Category("General")]
		[DisplayName("Visibility")]
		public bool Visibility
		{
			get
			{
				return mark.Visible;
			}
			set
			{
				mark.Visible = value;
				OnPropertyChanged();
			}
		}

		[Category("Ruler")]
		[DisplayName("Start Line Length")]
		[MinMaxValue(0, 100)]
		public int StartLineLength
		{
			get
			{
				return mark.StartLineLength;
			}
			set
			{
				mark.StartLineLength = (int)value;
				OnPropertyChanged();
			}
		}

		[Category("Ruler")]
		[DisplayName("End Line Length")]
		[MinMaxValue(0, 100)]
		public int EndLineLength
		{
			get
			{
				return mark.EndLineLength;
			}
			set
			{
				mark.EndLineLength = (int)value;
				OnPropertyChanged();
			}
		}

		[Category("Ruler")]
		[DisplayName("Measurement Units")]
		public ImGearARTMeasurementUnit MeasurementUnits
		{
			get
			{
				// The label can hold a number placeholder before the unit. For example, "%d mm"
				// becomes "mm" after the Replace, which is the key form the collection expects.
				string abbreviation = mark.Label;
				abbreviation = abbreviation.Replace("%d ", "");
				try
				{
					return measurementUnits[abbreviation];
				}
				catch (KeyNotFoundException)
				{
					return ImGearARTMeasurementUnit.Inch;
				}
			}
			set
			{
				// The label is set to the bare abbreviation, without the "%d " prefix that the
				// getter strips.
				mark.Label = value.Abbreviation;
				// The converter derives the mark's X and Y scale from the page's DIB resolution
				// and the chosen unit. Resolution and Unit must both be set before Apply, and its
				// results are read only afterwards. A page without a DIB would fail here.
				MeasurementUnitConverter converter = new MeasurementUnitConverter();
				converter.Resolution = page.DIB.ImageResolution;
				converter.Unit = value;
				converter.Apply();
				// In this class the four aspect values are written only here, so a later change to
				// the page resolution does not rescale the ruler until the unit is set again.
				mark.AspectNumeratorX = converter.AspectNumeratorX;
				mark.AspectDenominatorX = converter.AspectDenominatorX;
				mark.AspectNumeratorY = converter.AspectNumeratorY;
				mark.AspectDenominatorY = converter.AspectDenominatorY;
				OnPropertyChanged();
			}
		}

		[Category("Ruler")]
		[DisplayName("Precision")]
		[MinMaxValue(0, 10)]
		public int Precision
		{
			get
			{
				return mark.Precision;
			}
			set
			{
				mark.Precision = (int)value;
				OnPropertyChanged();
			}
		}

		[Category("Font")]
		[DisplayName("Name")]
		public string FontName
		{
			get
			{
				return mark.FontName;
			}
			set
			{
				mark.FontName = value;
				OnPropertyChanged();
			}
		}

		[Category("Font")]
		[DisplayName("Size")]
		[MinMaxValue(0.1, 300)]
		public float FontSize
		{
			get
			{
				return mark.FontSize;
			}
			set
			{
				mark.FontSize = (float)value;
				OnPropertyChanged();
			}
		}

		[Category("Font")]
		[DisplayName("Style, Bold")]
		public bool StyleBoldFont
		{
			get
			{
				// Tests a single flag in the combined font style, so Bold reads true whatever
				// Italic or Underline are set to.
				return (mark.FontStyleART & ImGearARTFontStyles.ImGearARTFontStyleBold) == ImGearARTFontStyles.ImGearARTFontStyleBold;
			}
			set
			{
				// Setting ORs the flag in and clearing ANDs with its complement, so the other
				// style bits are kept. For example, Bold|Italic with Bold cleared leaves Italic.
				if ( (bool)value )
				{
					mark.FontStyleART |= ImGearARTFontStyles.ImGearARTFontStyleBold;
				}
				else
				{
					mark.FontStyleART &= ~ImGearARTFontStyles.ImGearARTFontStyleBold;
				}
				OnPropertyChanged();
			}
		}

		[Category("Font")]
		[DisplayName("Style, Italic")]
		public bool StyleItalicFont
		{
			get
			{
				// Same single-flag test as the Bold property, applied to the Italic bit.
				return (mark.FontStyleART & ImGearARTFontStyles.ImGearARTFontStyleItalic) == ImGearARTFontStyles.ImGearARTFontStyleItalic;
			}
			set
			{
				if ( (bool)value )
				{
					mark.FontStyleART |= ImGearARTFontStyles.ImGearARTFontStyleItalic;
				}
				else
				{
					mark.FontStyleART &= ~ImGearARTFontStyles.ImGearARTFontStyleItalic;
				}
				OnPropertyChanged();
			}
		}

		[Category("Font")]
		[DisplayName("Style, Underline")]
		public bool StyleUnderlineFont
		{
			get
			{
				// Same single-flag test, applied to the Underline bit.
				return (mark.FontStyleART & ImGearARTFontStyles.ImGearARTFontStyleUnderline) == ImGearARTFontStyles.ImGearARTFontStyleUnderline;
			}
			set
			{
				if ( (bool)value )
				{
					mark.FontStyleART |= ImGearARTFontStyles.ImGearARTFontStyleUnderline;
				}
				else
				{
					mark.FontStyleART &= ~ImGearARTFontStyles.ImGearARTFontStyleUnderline;
				}
				OnPropertyChanged();
			}
		}
	}
	#endregion

	#region PropertyWrapperPolyRuler
	internal sealed class PropertyWrapperPolyRuler : ArtMarkPropertyWrapper
	{
		/// <summary>
		/// Typed reference to the polyline ruler, the same object as untypedMark.
		/// </summary>
		ImGearARTPolyRuler mark;
		/// <summary>
		/// Abbreviation-to-unit lookup, used the same way as in PropertyWrapperRuler.
		/// </summary>
		MeasurementUnitCollection measurementUnits;

		/// <summary>
		/// Creates new instance of PropertyWrapperPolyRuler class.
		/// </summary>
		/// <param name="mark">PolyRuler mark to use.</param>
		/// <param name="page">Image of the page</param>
		public PropertyWrapperPolyRuler(ImGearARTMark mark, ImGearPage page)
		{
			// The cast throws if the mark is not an ImGearARTPolyRuler. Here the fields are
			// assigned in a different order from the other constructors, but none of them depends
			// on another.
			this.mark = (ImGearARTPolyRuler)mark;
			this.untypedMark = mark;

			MarkTypeName = "Polyline Ruler";
			this.page = page;
			measurementUnits = new MeasurementUnitCollection();
		}

		[Category("General")]
		[MinMaxValue(0, 255)]
		public int Opacity
		{
			get
			{
				return mark.Opacity;
			}
			set
			{
				mark.Opacity = (int)value;
				OnPropertyChanged();
			}
		}

		[Category("General")]
		[DisplayName("Color")]
		public System.Windows.Media.Color Color
		{
			get
			{
				return ToWPFColor(mark.Color);
			}
			set
			{
				mark.Color = ToImGearColor(value);
				OnPropertyChanged();
			}
		}

		[Category("General")]
		[DisplayName("Style")]
		public ImGearARTPenStyle Style
		{
			get
			{
				return mark.Style;
			}
			set
			{
				mark.Style = value;
				OnPropertyChanged();
			}
		}

		[Category("General")]
		[MinMaxValue(0, 10)]
		public int Width
		{
			get
			{
				return mark.Width;
			}
			set
			{
				mark.Width = (int)value;
				OnPropertyChanged();
			}
		}

		[Category("General")]
		[DisplayName("Visibility")]
		public bool Visibility
		{
			get
			{
				return mark.Visible;
			}
			set
			{
				mark.Visible = value;
				OnPropertyChanged();
			}
		}

		[Category("Ruler")]
		[DisplayName("Start Line Length")]
		[MinMaxValue(0, 100)]
		public int StartLineLength
		{
			get
			{
				return mark.StartLineLength;
			}
			set
			{
				mark.StartLineLength = (int)value;
				OnPropertyChanged();
			}
		}

		[Category("Ruler")]
		[DisplayName("End Line Length")]
		[MinMaxValue(0, 100)]
		public int EndLineLength
		{
			get
			{
				return mark.EndLineLength;
			}
			set
			{
				mark.EndLineLength = (int)value;
				OnPropertyChanged();
			}
		}

		[Category("Ruler")]
		[DisplayName("Measurement Units")]
		public ImGearARTMeasurementUnit MeasurementUnits
		{
			get
			{
				// Strips the "%d " placeholder so the label matches a collection key. For example,
				// "%d cm" becomes "cm". PropertyWrapperRuler uses the same logic, so a change here
				// should be made there too.
				string abbreviation = mark.Label;
				abbreviation = abbreviation.Replace("%d ", "");
				try
				{
					return measurementUnits[abbreviation];
				}
				catch (KeyNotFoundException)
				{
					return ImGearARTMeasurementUnit.Inch;
				}
			}
			set
			{
				mark.Label = value.Abbreviation;
				// Recomputes the polyline ruler's X and Y scale from the page resolution and the
				// new unit. The page must have a DIB. The four results are copied only after Apply
				// has run.
				MeasurementUnitConverter converter = new MeasurementUnitConverter();
				converter.Resolution = page.DIB.ImageResolution;
				converter.Unit = value;
				converter.Apply();
				mark.AspectNumeratorX = converter.AspectNumeratorX;
				mark.AspectDenominatorX = converter.AspectDenominatorX;
				mark.AspectNumeratorY = converter.AspectNumeratorY;
				mark.AspectDenominatorY = converter.AspectDenominatorY;
				OnPropertyChanged();
			}
		}

		[Category("Ruler")]
		[DisplayName("Precision")]
		[MinMaxValue(0, 10)]
		public int Precision
		{
			get
			{
				return mark.Precision;
			}
			set
			{
				mark.Precision = (int)value;
				OnPropertyChanged();
			}
		}

		[Category("Font")]
		[DisplayName("Name")]
		public string FontName
		{
			get
			{
				return mark.FontName;
			}
			set
			{
				mark.FontName = value;
				OnPropertyChanged();
			}
		}

		[Category("Font")]
		[DisplayName("Size")]
		[MinMaxValue(0.1, 300)]
		public float FontSize
		{
			get
			{
				return mark.FontSize;
			}
			set
			{
				mark.FontSize = (float)value;
				OnPropertyChanged();
			}
		}

		[Category("Font")]
		[DisplayName("Style, Bold")]
		public bool StyleBoldFont
		{
			get
			{
				// Reads only the Bold bit of the combined style flags.
				return (mark.FontStyleART & ImGearARTFontStyles.ImGearARTFontStyleBold) == ImGearARTFontStyles.ImGearARTFontStyleBold;
			}
			set
			{
				// Sets or clears only the Bold bit, leaving Italic and Underline as they were.
				if ( (bool)value )
				{
					mark.FontStyleART |= ImGearARTFontStyles.ImGearARTFontStyleBold;
				}
				else
				{
					mark.FontStyleART &= ~ImGearARTFontStyles.ImGearARTFontStyleBold;
				}
				OnPropertyChanged();
			}
		}

		[Category("Font")]
		[DisplayName("Style, Italic")]
		public bool StyleItalicFont
		{
			get
			{
				return (mark.FontStyleART & ImGearARTFontStyles.ImGearARTFontStyleItalic) == ImGearARTFontStyles.ImGearARTFontStyleItalic;
			}
			set
			{
				if ( (bool)value )
				{
					// Sets or clears only the Italic bit, preserving the other style flags.
					mark.FontStyleART |= ImGearARTFontStyles.ImGearARTFontStyleItalic;
				}
				else
				{
					mark.FontStyleART &= ~ImGearARTFontStyles.ImGearARTFontStyleItalic;
				}
				OnPropertyChanged();
			}
		}

		[Category("Font")]
		[DisplayName("Style, Underline")]
		public bool StyleUnderlineFont
		{
			get
			{
				return (mark.FontStyleART & ImGearARTFontStyles.ImGearARTFontStyleUnderline) == ImGearARTFontStyles.ImGearARTFontStyleUnderline;
			}
			set
			{
				if ( (bool)value )
				{
					// Sets or clears only the Underline bit, preserving the other style flags.
					mark.FontStyleART |= ImGearARTFontStyles.ImGearARTFontStyleUnderline;
				}
				else
				{
					mark.FontStyleART &= ~ImGearARTFontStyles.ImGearARTFontStyleUnderline;
				}
				OnPropertyChanged();
			}
		}
	}
	#endregion

	#region PropertyWrapperProtractor
	internal sealed class PropertyWrapperProtractor : ArtMarkPropertyWrapper
	{
		/// <summary>
		/// Typed reference to the protractor, the same object as untypedMark.
		/// </summary>
		ImGearARTProtractor mark;

		/// <summary>
		/// Creates new instance of PropertyWrapperProtractor class.
		/// </summary>
		/// <param name="mark">Protractor mark to use.</param>
		/// <param name="page">Image of the page</param>
		public PropertyWrapperProtractor(ImGearARTMark mark, ImGearPage page)
		{
			this.page = page;
			this.untypedMark = mark;
			// The cast throws if the mark is not an ImGearARTProtractor.
			this.mark = (ImGearARTProtractor)mark;

			// Unlike the ruler wrappers, this one keeps no unit collection, because the protractor
			// exposes its aspect values directly instead of deriving them from a unit.
			MarkTypeName = "Protractor";
		}

		[Category("General")]
		[MinMaxValue(0, 255)]
		public int Opacity
		{
			get
			{
				return mark.Opacity;
			}
			set
			{
				mark.Opacity = (int)value;
				OnPropertyChanged();
			}
		}

		[Category("General")]
		[DisplayName("Color")]
		public System.Windows.Media.Color Color
		{
			get
			{
				return ToWPFColor(mark.Color);
			}
			set
			{
				mark.Color = ToImGearColor(value);
				OnPropertyChanged();
			}
		}

		[Category("General")]
		[DisplayName("Style")]
		public ImGearARTPenStyle Style
		{
			get
			{
				return mark.Style;
			}
			set
			{
				mark.Style = value;
				OnPropertyChanged();
			}
		}

		[Category("General")]
		[MinMaxValue(0, 10)]
		public int Width
		{
			get
			{
				return mark.Width;
			}
			set
			{
				mark.Width = (int)value;
				OnPropertyChanged();
			}
		}

		[Category("General")]
		[DisplayName("Visibility")]
		public bool Visibility
		{
			get
			{
				return mark.Visible;
			}
			set
			{
				mark.Visible = value;
				OnPropertyChanged();
			}
		}

		[Category("Protractor")]
		[DisplayName("Arc Radius")]
		[MinMaxValue(0, 100)]
		public int ArcRadius
		{
			get
			{
				// The arc radius is passed straight through. The grid limits it to 0 to 100.
				return mark.ArcRadius;
			}
			set
			{
				mark.ArcRadius = (int)value;
				OnPropertyChanged();
			}
		}

		[Category("Aspect ratio")]
		[DisplayName("Aspect Denominator X")]
		[MinMaxValue(0, 100)]
		public int AspectDenominatorX
		{
			get
			{
				// The protractor's four aspect values are edited one at a time, and nothing here
				// recomputes them from the page resolution as the ruler setters do.
				return mark.AspectDenominatorX;
			}
			set
			{
				mark.AspectDenominatorX = (int)value;
				OnPropertyChanged();
			}
		}

		[Category("Aspect ratio")]
		[DisplayName("Aspect Denominator Y")]
		[MinMaxValue(0, 100)]
		public int AspectDenominatorY
		{
			get
			{
				return mark.AspectDenominatorY;
			}
			set
			{
				mark.AspectDenominatorY = (int)value;
				OnPropertyChanged();
			}
		}

		[Category("Aspect ratio")]
		[DisplayName("Aspect Numerator X")]
		[MinMaxValue(0, 100)]
		public int AspectNumeratorX
		{
			get
			{
				return mark.AspectNumeratorX;
			}
			set
			{
				mark.AspectNumeratorX = (int)value;
				OnPropertyChanged();
			}
		}

		[Category("Aspect ratio")]
		[DisplayName("Aspect Numerator Y")]
		[MinMaxValue(0, 100)]
		public int AspectNumeratorY
		{
			get
			{
				return mark.AspectNumeratorY;
			}
			set
			{
				mark.AspectNumeratorY = (int)value;
				OnPropertyChanged();
			}
		}

		[Category("Protractor")]
		[DisplayName("Precision")]
		[MinMaxValue(0, 10)]
		public int Precision
		{
			get
			{
				// The grid limits Precision to 0 to 10.
				return mark.Precision;
			}
			set
			{
				mark.Precision = (int)value;
				OnPropertyChanged();
			}
		}

		[Category("Font")]
		[DisplayName("Name")]
		public string FontName
		{
			get
			{
				return mark.FontName;
			}
			set
			{
				mark.FontName = value;
				OnPropertyChanged();
			}
		}

		[Category("Font")]
		[DisplayName("Size")]
		[MinMaxValue(0.1, 300)]
		public float FontSize
		{
			get
			{
				return mark.FontSize;
			}
			set
			{
				mark.FontSize = (float)value;
				OnPropertyChanged();
			}
		}

		[Category("Font")]
		[DisplayName("Style, Bold")]
		public bool StyleBoldFont
		{
			get
			{
				// Tests only the Bold bit of the protractor's combined font style.
				return (mark.FontStyleART & ImGearARTFontStyles.ImGearARTFontStyleBold) == ImGearARTFontStyles.ImGearARTFontStyleBold;
			}
			set
			{
				if ( (bool)value )
				{
					// Sets or clears only the Bold bit. For example, Bold|Underline with Bold
					// cleared leaves Underline.
					mark.FontStyleART |= ImGearARTFontStyles.ImGearARTFontStyleBold;
				}
				else
				{
					mark.FontStyleART &= ~ImGearARTFontStyles.ImGearARTFontStyleBold;
				}
				OnPropertyChanged();
			}
		}

		[Category("Font")]
		[DisplayName("Style, Italic")]
		public bool StyleItalicFont
		{
			get
			{
				return (mark.FontStyleART & ImGearARTFontStyles.ImGearARTFontStyleItalic) == ImGearARTFontStyles.ImGearARTFontStyleItalic;
			}
			set
			{
				if ( (bool)value )
				{
					// Sets or clears only the Italic bit, preserving the other style flags.
					mark.FontStyleART |= ImGearARTFontStyles.ImGearARTFontStyleItalic;
				}
				else
				{
					mark.FontStyleART &= ~ImGearARTFontStyles.ImGearARTFontStyleItalic;
				}
				OnPropertyChanged();
			}
		}

		[Category("Font")]
		[DisplayName("Style, Underline")]
		public bool StyleUnderlineFont
		{
			get
			{
				return (mark.FontStyleART & ImGearARTFontStyles.ImGearARTFontStyleUnderline) == ImGearARTFontStyles.ImGearARTFontStyleUnderline;
			}
			set
			{
				if ( (bool)value )
				{
					// Sets or clears only the Underline bit, preserving the other style flags.
					mark.FontStyleART |= ImGearARTFontStyles.ImGearARTFontStyleUnderline;
				}
				else
				{
					mark.FontStyleART &= ~ImGearARTFontStyles.ImGearARTFontStyleUnderline;
				}
				OnPropertyChanged();
			}
		}
	}
	#endregion
}
