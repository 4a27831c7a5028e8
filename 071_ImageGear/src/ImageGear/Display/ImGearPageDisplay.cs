/*
 * Draws an ImGearPage, raster or vector, together with its annotation pages into a
 * System.Drawing.Graphics, and keeps zoom, fit, alignment, orientation and scroll state for that
 * page. Draw, DrawEx and Print go through _DrawBxs, which picks the drawing device and then calls
 * _Draw. _Draw builds a working layout from m_defaultLayout and the page with
 * _Draw_GetCurrentDisplayInformation, then gets its rectangles from _Draw_UpdateRectangles. That
 * method translates into oriented space, computes the image rectangle, maps it back and repeats
 * while the scroll bar state keeps changing. Raster pages are rendered band by band through
 * renderState, rotated or flipped to the device orientation and then drawn, with annotations
 * painted on top. Coordinate conversion, zoom and scroll queries reuse the same rectangle
 * pipeline, so they agree with what was drawn. The Contrast, Brightness and Gamma properties
 * rebuild an 8-bit RGB look-up table.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;
using System.ComponentModel;

using ImageGear.Core;
using ImageGear.Processing;
using A;

namespace ImageGear.Display
{
	//*******************************************************************
	/// <summary>
	///		This class implements the display of ImGearPage objects, including
	///		raster and vector pages, as well as pages which carry annotations.
	/// </summary>
	/// <remarks>
	///		<p>To display ImGearPage objects you must create an instance
	///		of ImGearPageDisplay. Once you create the page displayer, you
	///		will typically set its ImGearPageDisplay.Page property to the ImGearPage
	///		object that you want to display. Then, when Windows notifies you
	///		that the page has to be rendered, simply call
	///		ImGearPageDisplay.Draw with the appropriate parameters.</p>
	///		
	///	  <p>The following member properties are used to set ImGearPageDisplay modes:
	///		(The * indicates the parameters that apply only to raster images)
	///	    </p>
	///	    
	///	    <list type="number">
	///     <item>AntiAliasing*</item>
	///     <item>ColorAntiAliasing*</item>
	///     <item>Resampling*</item>
	///     <item>Background</item>       
	///	    <item>Layout</item>
	///	    <item>Orientation</item>
	///	    </list>
	///
	///     <para>The ImGearResampleOptions class represents different ways of resizing images. 
	///     There are two modes of resampling currently supported: Nearest neighbor 
	///     (ImGearResampleModes.NEAREST_NEIGHBOR) and simple Bilinear (ImGearResampleModes.BILINEAR).</para>
	///     
	///     <para>The orientation combines the effects of rotation and flip horizontal or vertical.</para>
	/// </remarks>
	///
	[TypeConverter(typeof(ImGearPageDisplayConverter))]
	public class ImGearPageDisplay : 
		IImGearPageDisplay, ICloneable, INotifyPropertyChanged
	{
		/// <summary>
		/// Backs Name. Only the internal name-taking constructor and CopyFrom set it in this class.
		/// IsThisPageArt tests it for the art prefix.
		/// </summary>
		internal string m_displaySettingsUniqueString = null;

		/// <summary>
		/// Prefix that FormUniqueString() puts in front of a GUID. IsThisPageArt looks for this
		/// prefix, and a display whose name starts with it takes the 32-bit art-image path in
		/// _Draw.
		/// </summary>
		private const string ART_DISPLAY_STRING = "artImage";

		/// <summary>
		/// Together with brightness 0.0 and gamma 1.0, this default makes
		/// ImGearApplyContrastSettings produce the identity mapping: 1.0 * c + 0 = c, and 255 * (c
		/// / 255)^1 = c.
		/// </summary>
		private double contrast = 1.0;
		private double brightness = 0.0;
		private double gamma = 1.0;
		/// <summary>
		/// Identity source table for RefreshLUT. Contrast changes are always computed from it, so
		/// repeated Contrast, Brightness or Gamma changes do not build on each other.
		/// </summary>
		private ImGearRGBLUT colorCtrlsLUT = null;

		/// <summary>
		/// _Draw reads this flag after drawing; the license calls run only while it is false.
		/// </summary>
		internal bool m_DoPrint = false;
		/// <summary>Set by the annotations' burn-in (012 ImGearART.BurnIn) on the display it draws the page through.</summary>
		internal bool UseLegacyAnnoSettings = false;
		/// <summary>
		/// Upper limit that UpdateZoomFrom applies to each zoom value. For example, a requested
		/// zoom of 20000 is stored as 10000.
		/// </summary>
		private const int MAX_ZOOM_VALUE = 10000;

		/// <summary>
		/// Backs the LUT property. _Draw passes it to the renderer with every band, next to the
		/// summary LUT.
		/// </summary>
		internal ImGearMultichannelLUT m_raster_lut = null;
		/// <summary>
		/// When set, _Draw uses its DisplaySummaryLUT instead of the raster page's own summary LUT.
		/// </summary>
		internal IImGearDICOMDisplaySettings m_dicomDisplaySettings = null;
		internal ImGearPage page = null;
		internal ImGearAnnotationPage artpage = null;
		internal ImGearAnnotationPage internalARTPage = null;
		/// <summary>
		/// Kept across draws. _Draw gives it a new Request on every call and moves
		/// Request.Band.Position forward one band height at a time.
		/// </summary>
		internal ImageRenderer.RenderState renderState = ImageRenderer.CreateState();
		/// <summary>
		/// Holds reusable interpolation option objects. Options are chosen per band from the DIB
		/// and the layout's anti-alias and resample settings.
		/// </summary>
		internal InterpolationSelector interpolationSelector = new InterpolationSelector();
		/// <summary>
		/// User-set display settings. Each computation first copies them into a working
		/// DisplayLayout with CopyFrom, so the orientation swaps made by _Draw_OrientLayout land on
		/// the copy and not on these defaults.
		/// </summary>
		internal DisplayLayout m_defaultLayout;
		/// <summary>
		/// Current scroll ranges and positions in device space. Each rectangle pass starts from it;
		/// _Draw_UpdateRectangles, _Draw_HandleScroll, ScrollTo and UpdateScrollFrom write it.
		/// </summary>
		internal ImGearScrollInfo m_scrollInfo;
		/// <summary>
		/// Built from page.DIB by Init and by the Page setter, only when the page is not null.
		/// Passed to the renderer with each band.
		/// </summary>
		internal ImGearDisplayChannels channels = null;

		// Buffer size used when printing.
		private const int PRINT_BUFFER_SIZE = 4194304;

		/// <summary>
		/// Holds the vector page while _DrawBxs draws its rendered raster page for printing.
		/// _DrawBxs puts it back into page right after _Draw returns.
		/// </summary>
		internal ImGearPage gsPage = null;
		/// <summary>
		/// Set by the raster branch of _Draw to the device-space clip rectangle. _DrawBxs reads it
		/// afterwards as the area passed to annotation DrawMarks.
		/// </summary>
		internal ImGearRectangle drawnImageBounds;
		/// <summary>
		/// Holds the device's K value between SETPRINTFLAGLAYOUT and RESETPRINTFLAGLAYOUT. The two
		/// calls must stay paired around _Draw so the value is restored.
		/// </summary>
		internal GraphicsUnit savedGraphicsPageUnit = GraphicsUnit.Display;

		/// <summary>
		/// Creates a display with no page. Page can be assigned later; until then channels stays
		/// null and _Draw only paints the background.
		/// </summary>
		public ImGearPageDisplay()
		{
			this.Init();
		}

		/// <summary>
		/// The page is stored before Init runs so that Init can build the display channels from its
		/// DIB.
		/// </summary>
		public ImGearPageDisplay(ImGearPage page)
		{
			this.page = page;
			this.Init();
		}

		/// <summary>
		/// The name becomes Name. A name made by FormUniqueString() makes IsThisPageArt true for
		/// this display.
		/// </summary>
		internal ImGearPageDisplay(ImGearPage page, string name)
		{
			this.page = page;
			this.m_displaySettingsUniqueString = name;
			this.Init();
		}

		/// <summary>
		/// The annotation page given here is drawn over the page by _DrawBxs after every draw.
		/// </summary>
		public ImGearPageDisplay(ImGearPage page, ImGearAnnotationPage artPage)
		{
			this.page = page;
			this.artpage = artPage;
			this.Init();
		}

		// Used to consolidate code
		internal static string FormUniqueString()
		{
			// Uses the art prefix, so a display named with the result is treated as an art display
			// by IsThisPageArt and _Draw.
			return (FormUniqueString(ART_DISPLAY_STRING));
		}

		/// <summary>
		/// Returns baseString followed by a freshly generated GUID in its default string form.
		/// Every call yields a different name with the same prefix.
		/// </summary>
		internal static string FormUniqueString(string baseString)
		{
			Guid fileGuid = new Guid();
			fileGuid = System.Guid.NewGuid();
			return (baseString + fileGuid.ToString());
		}
		
		internal bool IsThisPageArt()
		{
			// Ordinal comparison of the first ART_DISPLAY_STRING.Length characters of Name against
			// the prefix. A result of zero means Name begins with the prefix.
			if (0 == string.CompareOrdinal(
				this.Name
				, 0
				, ART_DISPLAY_STRING
				, 0
				, ART_DISPLAY_STRING.Length))
			{
				return (true);
			}
			return (false);
		}

		/// <summary>
		///		Gets/Sets the DICOM display settings for the current page.
		/// </summary>
		public IImGearDICOMDisplaySettings DICOMDisplaySettings { 
			get { return m_dicomDisplaySettings; }
			set { 
				// Raises PropertyChanged only when a different object is assigned. Changes made
				// inside the same settings object are not reported here.
				if (m_dicomDisplaySettings != value) {
					m_dicomDisplaySettings = value;
					this.OnPropertyChanged("DICOMDisplaySettings");
				}
			}
		}

		/// <summary>
		///		Gets/Sets the LUT for raster display.  Only ImGearRGBLUT instances are accepted.
		/// </summary>
		public ImGearMultichannelLUT LUT
		{
			get { return m_raster_lut; }
			set
			{
				// Values that are not ImGearRGBLUT, null included, are ignored with no event, so
				// this property can neither clear the LUT nor store another LUT type.
				if (((value as ImGearRGBLUT) != null) && (m_raster_lut != value))
				{
					m_raster_lut = value;
					this.OnPropertyChanged("LUT");
				}
			}
		}

		/// <summary>
		///		IImGearContrastSettings.Contrast property
		/// </summary>
		public virtual double Contrast
		{
			get { return contrast; }
			set 
			{
				if (value != contrast)
				{
					contrast = value;
					// The LUT is rebuilt before PropertyChanged is raised, so listeners already
					// see the new table. Assigning the current value does nothing at all.
					RefreshLUT();
					this.OnPropertyChanged("Contrast");
				}
			}
		}

		/// <summary>
		///		IImGearContrastSettings.Brightness property
		/// </summary>
		public virtual double Brightness
		{
			get { return brightness; }
			set 
			{ 
				if (value != brightness)
				{
					brightness = value;
					// Same order as Contrast: the LUT is recomputed from the identity source, then
					// the change is reported.
					RefreshLUT();
					this.OnPropertyChanged("Brightness");
				}
			}
		}

		/// <summary>
		///		IImGearContrastSettings.Gamma property
		/// </summary>
		public virtual double Gamma
		{
			get { return gamma; }
			set 
			{ 
				if (value != gamma)
				{
					gamma = value;
					// Negative gamma values are not checked here; ImGearApplyContrastSettings
					// throws for them during RefreshLUT, after the field has already been
					// assigned.
					RefreshLUT();
					this.OnPropertyChanged("Gamma");
				}
			}
		}

		/// <summary>
		/// Makes sure both 8-bit RGB tables exist, then maps the identity source through the
		/// current contrast, brightness and gamma into this.LUT. The tables are recreated when
		/// there is no source yet, no LUT, or the channel counts differ. Because
		/// ImGearApplyContrastSettings reads from colorCtrlsLUT and writes into this.LUT, each
		/// change starts again from identity values.
		/// </summary>
		private void RefreshLUT()
		{
			// Check that the colorCtrlsLUT is sufficient for the LUT
			// (It doesn't have to be exactly equal)
			if ((colorCtrlsLUT == null)||(this.LUT == null)||(this.LUT.ChannelCount != colorCtrlsLUT.ChannelCount))
			{
				// Recreate the colorCtrlsLUT object
				colorCtrlsLUT = new ImGearRGBLUT();
				// ImGearApplyContrastSettings only touches ImGearFullLUT channels whose InputDepth
				// and OutputDepth are 8, so these tables must be built to report 8 for both.
				colorCtrlsLUT.RedLUT = new ImGearFullLUT(8, false, 8, false);
				colorCtrlsLUT.GreenLUT = new ImGearFullLUT(8, false, 8, false);
				colorCtrlsLUT.BlueLUT = new ImGearFullLUT(8, false, 8, false);

				// Setup and apply a input LUT for all LUT channels
				ImGearRGBLUT inputLUT = new ImGearRGBLUT();
				inputLUT.RedLUT = new ImGearFullLUT(8, false, 8, false);
				inputLUT.GreenLUT = new ImGearFullLUT(8, false, 8, false);
				inputLUT.BlueLUT = new ImGearFullLUT(8, false, 8, false);

				// Fills entries 0 to 255 with their own index in both tables. This is the identity
				// mapping that later contrast settings are computed from.
				for (int i = 0; i < 256; i++)
				{
					colorCtrlsLUT.RedLUT[i] = colorCtrlsLUT.GreenLUT[i] = colorCtrlsLUT.BlueLUT[i] = i;
					inputLUT.RedLUT[i] = inputLUT.GreenLUT[i] = inputLUT.BlueLUT[i] = i;
				}
				// Goes through the LUT setter: an ImGearRGBLUT is accepted and
				// PropertyChanged("LUT") is raised before the contrast step runs.
				this.LUT = inputLUT;
			}
			ImGearContrastSettings contrastSettings = new ImGearContrastSettings();
			contrastSettings.Brightness = brightness;
			contrastSettings.Contrast = contrast;
			contrastSettings.Gamma = gamma;

			// colorCtrlsLUT is passed as the source; the resulting values are stored in this.LUT,
			// the table used for drawing.
			ImGearApplyContrastSettings(contrastSettings, colorCtrlsLUT);
		}

		/// <summary>
		/// 	Updates the display (color) LUT used when raster images are displayed.
		/// </summary>
		/// <param name="colorLUT">The new display color look-up-table</param>
		/// <param name="contrastSettings">The new display contrast setting</param>
		/// <remarks>
		///		<para>
		///		    This method is useful for applications that need to display the same document in multiple views, 
		///		    and synchronize all other display attributes.</para>
		/// </remarks>
		public void UpdateLUT(ImGearMultichannelLUT colorLUT, IImGearContrastSettings contrastSettings)
		{
			// Throws when no LUT exists yet, for example before any LUT has been assigned or any
			// contrast property has been set.
			if (LUT == null)
			{
				ImGearException.ThrowError(ImGearErrorCodes.INVALID_LOOK_UP_TABLE,
					"This image display object does not support LUT updates");
			}
			if (colorLUT != null)
			{
				// Channel counts must match, because each channel is copied into the existing LUT
				// in place.
				if (LUT.ChannelCount != colorLUT.ChannelCount)
				{
					ImGearException.ThrowError(ImGearErrorCodes.PARAMETER_HAS_INVALID_VALUE,
						"The LUT channel count does not match the current LUT");
				}

				for (int chan = 0; chan < LUT.ChannelCount; chan++)
				{
					// Copies into the existing channel objects, so any other holder of this LUT
					// sees the new values.
					LUT[chan].CopyFrom(colorLUT[chan]);
				}
			}
			if (contrastSettings != null)
			{
				// Here the current LUT is both source and destination. The settings therefore act
				// on the values just copied in, not on the identity table that RefreshLUT uses.
				ImGearApplyContrastSettings(contrastSettings, LUT);
				if (contrast != contrastSettings.Contrast)
				{
					// The fields are assigned directly instead of through the properties. That
					// skips RefreshLUT, which would overwrite the LUT built above with
					// identity-based values.
					contrast = contrastSettings.Contrast;
					this.OnPropertyChanged("Contrast");
				}
				if (brightness != contrastSettings.Brightness)
				{
					brightness = contrastSettings.Brightness;
					this.OnPropertyChanged("Brightness");
				}
				if (gamma != contrastSettings.Gamma)
				{
					gamma = contrastSettings.Gamma;
					this.OnPropertyChanged("Gamma");
				}
			}
			// Raised on every call, even when both arguments are null and nothing changed.
			this.OnLUTUpdated(EventArgs.Empty);
		}

		/// <summary>
		/// For each 8-bit ImGearFullLUT channel of lut, maps every entry c to 255 * ((|contrast| *
		/// lut[c] + brightness) / 255)^gamma, clamped to 0 to 255 and cast to a byte. The result
		/// goes into the same channel of this.LUT. Example with contrast 1.5, brightness -10 and
		/// gamma 2: entry 100 gives 140, then 255 * (140 / 255)^2 = 76.86, stored as 76. Channels
		/// of other types or depths are skipped.
		/// </summary>
		private void ImGearApplyContrastSettings(
			IImGearContrastSettings contrastSettings
			, ImGearMultichannelLUT lut)
		{
			// A negative gamma throws before any entry is changed.
			if (contrastSettings.Gamma < 0.0)
			{
				ImGearException.ThrowError(
					ImGearErrorCodes.PARAMETER_HAS_INVALID_VALUE,
					"Applying a negative gamma value");
			}
			double contrast = contrastSettings.Contrast;

			// Only the magnitude of the contrast scales the values. The sign is handled at the
			// store step, where a non-positive contrast reverses the table.
			if (contrast < 0.0) 
				contrast = -contrastSettings.Contrast;
		
			for (int nc = 0; nc < lut.ChannelCount; ++nc)
			{
				if (lut[nc] is ImGearFullLUT)
				{
					if (lut[nc].InputDepth == 8)
					{
						if (lut[nc].OutputDepth == 8)
						{
							ImGearFullLUT colorLut = (ImGearFullLUT)lut[nc];

							//Array required for a faster conversion and gamma correction
							byte[] gammaTable = new byte[256];
							for (int c = 0; c < 256; ++c)
							{
								double val = contrast * colorLut[c] + contrastSettings.Brightness;
								// A negative value with a non-integer gamma is set to 0, since
								// Math.Pow of a negative base with a fractional exponent returns
								// NaN.
								if ((val < 0.0) && ((contrastSettings.Gamma - (int)contrastSettings.Gamma) > 0.0))
								{
									val = 0.0;
								}
								else
								{
									val = 255 * Math.Pow((val)/255.0, contrastSettings.Gamma);
								}
							
								// Clamps to 0 to 255; the byte cast then truncates, so 76.86
								// becomes 76.
								val = val < 0.0 ? 0.0: val > 255.0? 255.0 : val;

								// A non-positive contrast stores entry c at index 255 - c, which
								// inverts the table. With contrast exactly 0 every entry equals
								// the clamped brightness, so the reversal changes nothing.
								if (contrastSettings.Contrast > 0.0)
									gammaTable[c] = (byte)val;
								else
									gammaTable[255 - c] = (byte)val;
							}				

							// Writes into this display's LUT channel nc, whichever lut was passed
							// in. this.LUT needs at least as many channels as lut, and they must
							// be ImGearFullLUT, or this cast and the indexing fail.
							ImGearFullLUT newLut = (ImGearFullLUT)this.LUT[nc];
							for (int c = 0; c < 256; ++c)
							{
								newLut[c] = gammaTable[c];
							}
						} // Output depth == 8
					} // Inputdepth == 8
				} // if lut[n] is full lut
			} // for (n lut.ChannelCount)
		}

		/// <summary>
		///		Gets the display name of this ImageDisplay object.  The 
		///		name is typically set by the ImageDisplay creator.
		/// </summary>
		internal string Name
		{
			// Null unless the display was built with the internal name-taking constructor or
			// copied from a named display.
			get { return m_displaySettingsUniqueString; }
		}

		/// <summary>
		///		Gets the display channel information for this page.
		/// </summary>
		public ImGearDisplayChannels Channels
		{
			// Null when the display has no page, and after the Page setter is given null it keeps
			// the previous channels.
			get { return channels; }
		}

		/// <summary>
		/// Called by every constructor after page is assigned. It locks the CORE license, resets
		/// the default layout and the scroll state, and builds the channels only when a page is
		/// present.
		/// </summary>
		internal void Init()
		{
			ImGearLicense.LockLicense(ImGearLicenseFeature.CORE, "ImGearPageDisplay");
			m_defaultLayout.Init();
			m_scrollInfo.InitToDefault();

			if (page != null)
				channels = new ImGearDisplayChannels(page.DIB);
		}

		/// <summary>
		/// Computes where the image lands inside refRect, in oriented space, from the fit mode, the
		/// fixed zooms, the alignment and the scroll position. It does not touch any scroll bar. It
		/// returns the inclusive draw rectangle, the effective zoom factors and, when a clip is
		/// given, the clip narrowed to the image plus the same area relative to the image origin.
		/// It returns false and leaves every output unchanged when either input rectangle is empty.
		/// </summary>
		private bool _Draw_ComputeAndSetScrollbars(
			ImGearPage page
			, bool doPrint
			, IImGearRectangle imageRect
			, IImGearRectangle refRect
			, ref ImGearRectangle resultImgRect
			, ImGearFitModes fitMode
			, ImGearAlignmentHModes alignHMode
			, ImGearAlignmentVModes alignVMode
			, bool fitModeFixed
			, double fitModeValue
			, bool hZoomFixed
			, bool vZoomFixed
			, double hZoomFactor
			, double vZoomFactor
			, ImGearScrollInfo scrollInfo
			, ref ImGearRectangle resultDrawImgRect
			, ref ImGearRectangle resultPageImgRect
			, ref double validHZoomFactor
			, ref double validVZoomFactor
			)
		{
			long resultImgWidth;
			long resultImgHeight;
			long resultImgLeft;
			long resultImgTop;
			// AutoFitMode.Value multiplies the aspect ratio in the fit calculations. At 1.0 the
			// image keeps its own proportions.
			double aspectCorrection = fitModeValue;
			double aspectRatio = (double)(imageRect.Width) / (double)(imageRect.Height);
			// Defaults to filling refRect. A direction that neither a fit mode nor a fixed zoom
			// sizes keeps the full reference extent, which stretches the image.
			resultImgLeft = refRect.Left;
			resultImgTop = refRect.Top;
			resultImgWidth  = refRect.Width;
			resultImgHeight = refRect.Height;
				
			// When printing, correct the aspect ratio of the image using its resolution
			if (doPrint)
			{
				// When printing, these values come from this.page, not from the page argument.
				int imgResoultionXNumerator = this.page.DIB.ImageResolution.XNumerator;
				int imgResoultionXDenominator = this.page.DIB.ImageResolution.XDenominator;
				int imgResoultionYNumerator = this.page.DIB.ImageResolution.YNumerator;
				int imgResoultionYDenominator = this.page.DIB.ImageResolution.YDenominator;

				if ((imgResoultionXNumerator > 0) && (imgResoultionYNumerator > 0))
				{
					// The ratio of vertical to horizontal resolution corrects the aspect ratio.
					// With X at 300/1 and Y at 150/1 it is 0.5, so a 1000 x 1000 image prints as
					// if it were 0.5 wide per unit of height, twice as tall as wide. It is applied
					// only when both numerators are positive.
					double imageAspectRatio = ((double)imgResoultionYNumerator / (double)imgResoultionYDenominator) / ((double)imgResoultionXNumerator / (double)imgResoultionXDenominator);
					if (imageAspectRatio < 0)
					{
						imageAspectRatio = -imageAspectRatio;
					}
					aspectRatio *= imageAspectRatio;
				}
			}

			if ((imageRect.IsEmpty()) || (refRect.IsEmpty()))
			{
				return (false);
			}

			if (fitModeFixed || 
				(fitMode == ImGearFitModes.ACTUAL_SIZE))
			{
				// With auto-fit fixed and a fixed horizontal zoom, FIT_TO_WIDTH is forced. The
				// fixed zoom then sets the width and the height follows from the aspect ratio.
				if ((fitModeFixed && fitMode != ImGearFitModes.ACTUAL_SIZE) && hZoomFixed)
					fitMode = ImGearFitModes.FIT_TO_WIDTH;
					
				// Picks the limiting direction. An image 1000 x 2000 (aspect 0.5) in an 800 x 600
				// reference (1.33) becomes FIT_TO_HEIGHT, so the height is 600 and the width is
				// 300.
				if (fitMode == ImGearFitModes.FIT_TO_DEVICE) 
				{
					/* Fit to the larger direction */
					if ((aspectRatio * aspectCorrection) < 
                        ((double)refRect.Width / (double)refRect.Height)) 
					{
						fitMode = ImGearFitModes.FIT_TO_HEIGHT;
					}
					else 
					{
						fitMode = ImGearFitModes.FIT_TO_WIDTH;
					}
				}      
         
				switch (fitMode)
				{
					case ImGearFitModes.FIT_TO_WIDTH:
						if (hZoomFixed) 
						{
							// The fixed zoom overrides the reference width: a zoom of 0.5 on a
							// 1000-pixel image gives 500.
							resultImgWidth = (long)(hZoomFactor * imageRect.Width + 0.5);
						}
						else 
						{
							resultImgWidth = refRect.Width;
						}
						// The height follows the width through the aspect ratio, rounded half up.
						// For example, width 800 with aspect 1.6 gives 500.
						resultImgHeight = (long)((resultImgWidth / (aspectRatio * aspectCorrection)) + 0.5);

						break;
					case ImGearFitModes.FIT_TO_HEIGHT:
						// FIT_TO_HEIGHT ignores both zoom flags and always uses the full reference
						// height.
						resultImgHeight = (long)refRect.Height;
						resultImgWidth = (long)(resultImgHeight * aspectRatio * aspectCorrection + 0.5);

						break;
					case ImGearFitModes.ACTUAL_SIZE:
						// Actual size sizes each direction independently: the fixed zoom when set,
						// otherwise one device pixel per image pixel.
						if (hZoomFixed)
						{
							resultImgWidth = (long)(hZoomFactor * imageRect.Width + 0.5);
						}
						else 
						{
							resultImgWidth = imageRect.Width;
						}
						if (vZoomFixed) 
						{
							resultImgHeight = (long)(vZoomFactor * imageRect.Height + 0.5);
						}
						else 
						{
							resultImgHeight = imageRect.Height;
						}
						break;
				}

				/* HORZ */
				switch(alignHMode)
				{
					case ImGearAlignmentHModes.CENTER:
						// Integer centering. A 500-pixel image in an 800-pixel reference moves
						// right by 150; a 1000-pixel image moves by -100 and overhangs both sides
						// equally.
						resultImgLeft += (refRect.Width - resultImgWidth) / 2;
						break;

					case ImGearAlignmentHModes.RIGHT:
						// Right alignment puts the image's right edge on the reference's right
						// edge; an oversize image gets a negative offset.
						resultImgLeft += refRect.Width - resultImgWidth;
						break;

					case ImGearAlignmentHModes.LEFT:
						break;
				}

				/* VERT */
				switch(alignVMode)
				{
					case ImGearAlignmentVModes.TOP:
						break;

					case ImGearAlignmentVModes.CENTER:
						// Same centering rule vertically: the offset is (reference height - image
						// height) / 2, and it is negative for an image taller than the reference.
						resultImgTop += (refRect.Height - resultImgHeight) / 2;
						break;

					case ImGearAlignmentVModes.BOTTOM:
						resultImgTop += refRect.Height - resultImgHeight;
						break;
				}
			}
			else 
			{
				// Neither fit nor actual size: only directions with a fixed zoom are resized and
				// aligned. The other directions keep the reference extent with no offset.
				if (hZoomFixed) 
				{
					resultImgWidth = (long)(hZoomFactor * imageRect.Width + 0.5);
				
					switch(alignHMode)
					{
						case ImGearAlignmentHModes.LEFT:
							break;

						case ImGearAlignmentHModes.CENTER:
							resultImgLeft += (refRect.Width - resultImgWidth) / 2;
							break;

						case ImGearAlignmentHModes.RIGHT:
							resultImgLeft += refRect.Width - resultImgWidth;
							break;
					}
				}
				if (vZoomFixed) 
				{
					resultImgHeight = (long)(vZoomFactor * imageRect.Height + 0.5);
					
					switch(alignVMode)
					{
						case ImGearAlignmentVModes.TOP:
							break;

						case ImGearAlignmentVModes.CENTER:
							resultImgTop += (refRect.Height - resultImgHeight) / 2;
							break;

						case ImGearAlignmentVModes.BOTTOM:
							resultImgTop += refRect.Height - resultImgHeight;
							break;
					}
				}
			}
                    
			// Shift the rectangle by the scroll-position.
			resultImgLeft -= scrollInfo.Horizontal.Pos;
			resultImgTop -= scrollInfo.Vertical.Pos;
      
			// Now return it. 
            resultDrawImgRect.Left = (int)resultImgLeft;
            resultDrawImgRect.Top = (int)resultImgTop;
            // Right and Bottom are inclusive. A left edge of 150 with width 500 gives Right = 649.
            resultDrawImgRect.Right = resultDrawImgRect.Left + (int)resultImgWidth - 1;
            resultDrawImgRect.Bottom = resultDrawImgRect.Top + (int)resultImgHeight - 1;

            // Effective zoom, drawn size over image size. For example, 500 / 1000 = 0.5.
            // GetZoomInfo reports this value through _Draw_ComputeZoomValue, so fit modes report
            // the scale they actually produced.
            validHZoomFactor = (double) resultImgWidth/ (double) imageRect.Width;
            validVZoomFactor = (double) resultImgHeight/ (double) imageRect.Height;

            // Adjust page clip rectangle
            if (!resultImgRect.IsEmpty())
            {
                // The clip is narrowed to the image. resultPageImgRect then gets that same area
                // relative to the image's top-left corner: a draw left edge of -100 and a clip
                // left edge of 0 give a page-relative left edge of 100.
                resultImgRect.Intersect(resultDrawImgRect);
                resultPageImgRect.Left = resultImgRect.Left - resultDrawImgRect.Left;
                resultPageImgRect.Top = resultImgRect.Top - resultDrawImgRect.Top;
                resultPageImgRect.Right = resultPageImgRect.Left + resultImgRect.Width - 1;
                resultPageImgRect.Bottom = resultPageImgRect.Top + resultImgRect.Height - 1;
            }
			return (true);
		}

		/// <summary>
		/// Works out from the computed scroll ranges and the scroll bar modes whether each bar
		/// should be visible and enabled. Bit 0x01 stands for horizontal and 0x02 for vertical;
		/// flags holds what the view shows now and flags2 what it should show. Changed ranges,
		/// visibility and enabled state are announced through ScrollChanged. stateChanged is set
		/// when visibility changes, which makes _Draw_UpdateRectangles run another pass.
		/// </summary>
		private void _Draw_ComputeNewScrollState(
			ImGearPage page
			, IImGearScrollableView pageView
			, MBB device
			, ImGearScrollBarModes hScrollMode
			, ImGearScrollBarModes vScrollMode
			, ref ImGearScrollInfo scrollInfo
			, ref bool stateChanged
			)
		{
			ImGearScrollInfo msi = new ImGearScrollInfo();
			msi.InitToDefault();

			// Confirmation of visible state and enable state.
			bool flagHVisible = pageView.IsScrollBarVisible(ImGearScrollBarType.HORIZONTAL);
			bool flagVVisible = pageView.IsScrollBarVisible(ImGearScrollBarType.VERTICAL);
			bool flagHEnabled = true;
			bool flagVEnabled = true;
			bool fVisible;

			long flags = 0;
			if (flagHVisible) flags |= 0x01;
			if (flagVVisible) flags |= 0x02;
			long flags2 = flags;

			// A non-zero range means the content overflows, so the bar is wanted unless its mode
			// includes SCROLLBAR_DISABLE.
			if (scrollInfo.Horizontal.Max - scrollInfo.Horizontal.Min != 0)
			{
				// change state only when it is required
				if ((hScrollMode & ImGearScrollBarModes.SCROLLBAR_DISABLE) == 0)
				{
					flags2 |= 0x01;
					_Draw_GetScrollParams(pageView, ScrollBarSide.Horizontal, ref msi);
					// The view works with zero-based ranges. A range of Min -50, Pos 0, Max 200 is
					// compared and sent as Min 0, Pos 50, Max 250, and only when the view's values
					// differ.
					if ((msi.Horizontal.Pos != (scrollInfo.Horizontal.Pos - scrollInfo.Horizontal.Min))
						|| (msi.Horizontal.Max != (scrollInfo.Horizontal.Max - scrollInfo.Horizontal.Min)))
					{
						msi.Horizontal.Min = 0;
						msi.Horizontal.Pos = scrollInfo.Horizontal.Pos - scrollInfo.Horizontal.Min;
						msi.Horizontal.Max = scrollInfo.Horizontal.Max - scrollInfo.Horizontal.Min;
						msi.Horizontal.Page = scrollInfo.Horizontal.Page;
						fVisible = (flags | 0x01) == 0;
						_Draw_SetScrollParams(pageView, ScrollBarSide.Horizontal, msi, fVisible);
					}
				}
			}
			else
			{
				// No overflow: SCROLLBAR_ENABLE keeps the bar shown. A mode without
				// SCROLLBAR_DISABLE hides it, and SCROLLBAR_DISABLE leaves visibility as it is. In
				// all three cases the bar is marked disabled.
				if ((hScrollMode & ImGearScrollBarModes.SCROLLBAR_ENABLE) != 0)
				{
					flags2 |= 0x01;
				}
				else if ((hScrollMode & ImGearScrollBarModes.SCROLLBAR_DISABLE) == 0)
				{
					flags2 &= ~0x01;
				}
				flagHEnabled = false;
			}

			if (scrollInfo.Vertical.Max - scrollInfo.Vertical.Min != 0)
			{
				if ((vScrollMode & ImGearScrollBarModes.SCROLLBAR_DISABLE) == 0)
				{
					flags2 |= 0x02;
					_Draw_GetScrollParams(pageView, ScrollBarSide.Vertical, ref msi);
					if ((msi.Vertical.Pos != (scrollInfo.Vertical.Pos - scrollInfo.Vertical.Min)) ||
						(msi.Vertical.Max != (scrollInfo.Vertical.Max - scrollInfo.Vertical.Min)))
					{
						msi.Vertical.Min = 0;
						msi.Vertical.Pos = scrollInfo.Vertical.Pos - scrollInfo.Vertical.Min;
						msi.Vertical.Max = scrollInfo.Vertical.Max - scrollInfo.Vertical.Min;
						msi.Vertical.Page = scrollInfo.Vertical.Page;
						fVisible = (flags | 0x02) == 0;
						_Draw_SetScrollParams(pageView, ScrollBarSide.Vertical, msi, fVisible);
					}
				}
			}
			else
			{
				if ((vScrollMode & ImGearScrollBarModes.SCROLLBAR_ENABLE) != 0)
				{
					flags2 |= 0x02;
				}
				else if ((vScrollMode & ImGearScrollBarModes.SCROLLBAR_DISABLE) == 0)
				{
					flags2 &= ~0x02;
				}
				flagVEnabled = false;
			}

			// Hiding a bar enlarges the client area, which changes the layout. Before hiding, the
			// draw rectangle is recomputed with the client rectangle sized for the flags2 state.
			// Any bar whose content would still overflow is switched back on. This step only adds
			// bars back.
			if ((flags & 0x01) != 0 && (flags2 & 0x01) == 0
				|| (flags & 0x02) != 0 && (flags2 & 0x02) == 0)
			{
				DisplayLayout layout1 = new DisplayLayout();
				layout1.Init();
				ImGearScrollInfo scrollInfo1 = scrollInfo;
				ImGearScrollInfo scrollInfo2 = scrollInfo;

				ImGearRectangle imgRect = new ImGearRectangle();
				ImGearRectangle refRect = new ImGearRectangle();
				double hZoomFactor = 0.0, vZoomFactor = 0.0;
				ImGearRectangle imgPageRect = new ImGearRectangle();
				ImGearRectangle clipRect = new ImGearRectangle();
				clipRect.Empty();

				// adjustForScrollBars is true with flags2, so the client rectangle grows or
				// shrinks by the bars that are about to disappear or appear.
				_Draw_GetCurrentDisplayInformation(page, pageView, null, device, ref layout1, true, flags2);
				refRect = new ImGearRectangle(layout1.ReferenceRectangle);
				_Draw_OrientLayout(ref layout1, refRect, null, ref scrollInfo2);
				_Draw_ComputeAndSetScrollbars(page
					, layout1.DoPrint
					, layout1.ImageRectangle
					, layout1.ReferenceRectangle
					, ref clipRect
					, layout1.FitMode
					, layout1.HorizontalAlignment
					, layout1.VerticalAlignment
					, layout1.AutoFitMode.Fixed
					, layout1.AutoFitMode.Value
					, layout1.HorizontalZoom.Fixed
					, layout1.VerticalZoom.Fixed
					, layout1.HorizontalZoom.Value
					, layout1.VerticalZoom.Value
					, scrollInfo2
					, ref imgRect
					, ref imgPageRect
					, ref hZoomFactor
					, ref vZoomFactor);
				// Mapped back to device space before the ranges are computed, because scroll
				// ranges are measured against the unrotated client rectangle.
				untranslateRectangle(layout1.Orientation.Value, refRect, ref imgRect);
				_Draw_ComputeScrollInfo(layout1.ClientRectangle, imgRect, ref scrollInfo1);

				if (scrollInfo1.Horizontal.Max - scrollInfo1.Horizontal.Min != 0
					&& (hScrollMode & ImGearScrollBarModes.SCROLLBAR_DISABLE) == 0)
				{
					flags2 |= 0x01;
				}
				if (scrollInfo1.Vertical.Max - scrollInfo1.Vertical.Min != 0
					&& (vScrollMode & ImGearScrollBarModes.SCROLLBAR_DISABLE) == 0)
				{
					flags2 |= 0x02;
				}
			}

			// A visibility event is sent only for a bar whose wanted state differs from what the
			// view shows.
			if ((flags & 0x01) != (flags2 & 0x01))
			{
				_Draw_SetScrollbarVisible(pageView, ScrollBarSide.Horizontal, (flags2 & 0x01) != 0);
			}
			if ((flags & 0x02) != (flags2 & 0x02))
			{
				_Draw_SetScrollbarVisible(pageView, ScrollBarSide.Vertical, (flags2 & 0x02) != 0);
			}
			// _Draw_SetScrollbarEnabled raises an event only when the view's enabled state
			// differs, so repeated passes do not produce repeated events.
			_Draw_SetScrollbarEnabled(pageView, ScrollBarSide.Horizontal, flagHEnabled);
			_Draw_SetScrollbarEnabled(pageView, ScrollBarSide.Vertical, flagVEnabled);

			// Only a change in visibility counts as a state change. Range or enabled changes alone
			// do not trigger another layout pass.
			stateChanged = (flags != flags2);
		}

		/// <summary>
		/// Produces the final rectangles for drawing and conversions. Device-space outputs are
		/// resultDrawRect (oriented), resultPageDrawRect, the device rectangle and resultClipRect;
		/// resultPageRect is the oriented clip. With a view it also updates m_scrollInfo and the
		/// scroll bar state. It repeats, because showing or hiding a bar resizes the client area,
		/// and any such change calls for a new layout.
		/// </summary>
		internal void _Draw_UpdateRectangles(
			ImGearPage page
			, IImGearScrollableView pageView
			, MBB device
			, ref DisplayLayout layout
			, ref ImGearRectangle resultDrawRect
			, ref ImGearRectangle resultPageDrawRect
			, ref ImGearRectangle resultDeviceRect
			, ref ImGearRectangle resultClipRect
			, ref ImGearRectangle resultPageRect
			)
		{
			ImGearScrollInfo scrollInfo = new ImGearScrollInfo();
			scrollInfo.InitToDefault();
			ImGearScrollInfo orientedScrollInfo = new ImGearScrollInfo();
			orientedScrollInfo.InitToDefault();
			ImGearRectangle deviceRect = new ImGearRectangle();
			ImGearRectangle clipRect = new ImGearRectangle();
			ImGearRectangle refRect = new ImGearRectangle();
			ImGearRectangle drawRect = new ImGearRectangle();
			ImGearRectangle pageDrawRect = new ImGearRectangle();
			ImGearRectangle pageImgRect = new ImGearRectangle();
			bool stateChanged = true;
			int pass;
			double hZoomFactor = 0.0, vZoomFactor = 0.0;

			// Repeat while the scroll bar state changes (at most four times).
			for (pass = 0; pass < 4 && stateChanged; pass++)
			{
				scrollInfo = m_scrollInfo;
				orientedScrollInfo = scrollInfo;
				// The device bounds are clipped to the client rectangle. With a null device the
				// rectangle is empty, and so is the clip.
				_Draw_GetDeviceRectangle(layout, pageView, device, ref deviceRect);
				deviceRect.Intersect(layout.ClientRectangle);
				clipRect = deviceRect;
				// The unoriented reference rectangle is kept here. _Draw_OrientLayout overwrites
				// layout.ReferenceRectangle, and it is put back once the loop ends.
				refRect.CopyFrom(layout.ReferenceRectangle);
				IImGearRectangle orientedClipRect = new ImGearRectangle();
				orientedClipRect.CopyFrom(clipRect);
				_Draw_OrientLayout(ref layout, refRect, orientedClipRect, ref orientedScrollInfo);
				clipRect.CopyFrom(orientedClipRect);
				_Draw_ComputeAndSetScrollbars(page
					, layout.DoPrint
					, layout.ImageRectangle
					, layout.ReferenceRectangle
					, ref clipRect
					, layout.FitMode
					, layout.HorizontalAlignment
					, layout.VerticalAlignment
					, layout.AutoFitMode.Fixed
					, layout.AutoFitMode.Value
					, layout.HorizontalZoom.Fixed
					, layout.VerticalZoom.Fixed
					, layout.HorizontalZoom.Value
					, layout.VerticalZoom.Value
					, orientedScrollInfo
					, ref drawRect
					, ref pageImgRect
					, ref hZoomFactor
					, ref vZoomFactor);
				// The oriented clip is saved before clipRect is mapped back to device space; _Draw
				// uses it as the band area in oriented coordinates.
				resultPageRect = clipRect;
				pageDrawRect = drawRect;
				untranslateRectangle(layout.Orientation.Value, refRect, ref clipRect);
				untranslateRectangle(layout.Orientation.Value, refRect, ref pageDrawRect);
				// Without a view there are no scroll bars to reconcile, so a single pass is
				// enough.
				if (pageView != null)
				{
					// True when any range, page or position changed, for example when a zoom
					// widens the range. The rectangles are then recomputed with the corrected
					// scroll position.
					if (_Draw_ComputeScrollInfo(layout.ClientRectangle, pageDrawRect, ref scrollInfo))
					{
						// The scroll position changed; compute the rectangles again.
						orientedScrollInfo = scrollInfo;
						// The new device-space scroll positions are turned into oriented ones
						// before the image rectangle is placed again.
						translateScrollInfo(layout.Orientation.Value, ref orientedScrollInfo);
						clipRect = deviceRect;
						translateRectangle(layout.Orientation.Value, refRect, ref clipRect);
						orientedClipRect.CopyFrom(clipRect);
						_Draw_ComputeAndSetScrollbars(page
							, layout.DoPrint
							, layout.ImageRectangle
							, layout.ReferenceRectangle
							, ref clipRect
							, layout.FitMode
							, layout.HorizontalAlignment
							, layout.VerticalAlignment
							, layout.AutoFitMode.Fixed
							, layout.AutoFitMode.Value
							, layout.HorizontalZoom.Fixed
							, layout.VerticalZoom.Fixed
							, layout.HorizontalZoom.Value
							, layout.VerticalZoom.Value
							, orientedScrollInfo
							, ref drawRect
							, ref pageImgRect
							, ref hZoomFactor
							, ref vZoomFactor);
						pageDrawRect = drawRect;
						resultPageRect = clipRect;
						untranslateRectangle(layout.Orientation.Value, refRect, ref clipRect);
						untranslateRectangle(layout.Orientation.Value, refRect, ref pageDrawRect);
						_Draw_ComputeScrollInfo(layout.ClientRectangle, pageDrawRect, ref scrollInfo);
						// The recomputed scroll state becomes the shared state that later draws
						// and scroll calls start from.
						m_scrollInfo = scrollInfo;
					}
					_Draw_ComputeNewScrollState(page, pageView, device, layout.HorizontalScroll, layout.VerticalScroll, ref scrollInfo, ref stateChanged);
					if (stateChanged)
					{
						// A visibility change alters the client rectangle, so the working layout
						// is rebuilt from the defaults before the next pass.
						_Draw_GetCurrentDisplayInformation(page, pageView, null, device, ref layout, false, 0L);
					}
				}
				else
				{
					stateChanged = false;
				}
			}
			// Restores the unoriented reference rectangle so callers get it in device space.
			layout.ReferenceRectangle.CopyFrom(refRect);
			resultDrawRect = drawRect;
			resultPageDrawRect = pageDrawRect;
			resultDeviceRect = deviceRect;
			resultClipRect = clipRect;
		}

		/// <summary>
		/// Turns a working layout into oriented space. The reference rectangle, the optional clip
		/// and the scroll positions are translated. For the four transposed orientations,
		/// FIT_TO_WIDTH and FIT_TO_HEIGHT are swapped along with the horizontal and vertical zoom
		/// flags and values. The alignment is remapped as well. Calling it twice on one layout
		/// swaps the zooms back, so every caller uses it once on a fresh copy.
		/// </summary>
		private void _Draw_OrientLayout(
			ref DisplayLayout layout
			, ImGearRectangle refRect
			, IImGearRectangle clipRect
			, ref ImGearScrollInfo scrollInfo)
		{
			double swapValue;
			ImGearRectangle rect = new ImGearRectangle();
			rect.CopyFrom(layout.ReferenceRectangle);
			// refRect is both the rectangle and its reference, so a transposed orientation turns
			// it about its own center. For 0,0 to 799,599, LEFT_TOP gives left 400 + (0 - 300) =
			// 100 and top 300 + (0 - 400) = -100, with width 600 and height 800.
			translateRectangle(layout.Orientation.Value, refRect, ref rect);
			layout.ReferenceRectangle.CopyFrom(rect);
			if (clipRect != null)
			{
				rect.CopyFrom(clipRect);
				translateRectangle(layout.Orientation.Value, refRect, ref rect);
				clipRect.CopyFrom(rect);
			}
			translateScrollInfo(layout.Orientation.Value, ref scrollInfo);

			int alignment;
			switch (layout.Orientation.Value)
			{
				case ImGearOrientationModes.LEFT_TOP:
				case ImGearOrientationModes.RIGHT_TOP:
				case ImGearOrientationModes.RIGHT_BOTTOM:
				case ImGearOrientationModes.LEFT_BOTTOM:
					if (layout.FitMode == ImGearFitModes.FIT_TO_WIDTH)
					{
						layout.FitMode = ImGearFitModes.FIT_TO_HEIGHT;
					}
					else if (layout.FitMode == ImGearFitModes.FIT_TO_HEIGHT)
					{
						layout.FitMode = ImGearFitModes.FIT_TO_WIDTH;
					}
					// For transposed orientations the fixed flags and zoom values move with the
					// axes, so the horizontal zoom in oriented space is the vertical zoom on
					// screen.
					bool hFixed = layout.HorizontalZoom.Fixed;
					bool vFixed = layout.VerticalZoom.Fixed;
					layout.HorizontalZoom.Fixed = vFixed;
					layout.VerticalZoom.Fixed = hFixed;
					swapValue = layout.HorizontalZoom.Value;
					layout.HorizontalZoom.Value = layout.VerticalZoom.Value;
					layout.VerticalZoom.Value = swapValue;
					break;
			}

			// Horizontal alignment in the high nibble, vertical in the low one.
			alignment = (int)layout.Layout.Alignment.Horizontal | (int)layout.Layout.Alignment.Vertical;
			switch (layout.Orientation.Value)
			{
				case ImGearOrientationModes.LEFT_TOP:
					// Swaps the nibbles, so the horizontal value becomes the vertical one and the
					// other way round. A combined value of 0x20 becomes 0x02.
					alignment = alignment >> 4 | alignment << 4 & 0xF0;
					break;
				case ImGearOrientationModes.RIGHT_TOP:
					// The vertical value moves to the high nibble; the horizontal one moves to the
					// low nibble mirrored as 2 - h, which maps 0 and 2 onto each other and keeps
					// 1.
					alignment = (alignment & 0x0F) << 4 | 2 - (alignment >> 4);
					break;
				case ImGearOrientationModes.TOP_RIGHT:
					// Mirrors only the horizontal value with 32 - h, which maps 0x00 and 0x20 onto
					// each other and keeps 0x10. The vertical value stays.
					alignment = 32 - (alignment & 0xF0) | alignment & 0x0F;
					break;
				case ImGearOrientationModes.BOTTOM_RIGHT:
					alignment = 32 - (alignment & 0xF0) | 2 - (alignment & 0x0F);
					break;
				case ImGearOrientationModes.RIGHT_BOTTOM:
					alignment = 2 - (alignment & 0x0F) << 4 | 2 - (alignment >> 4);
					break;
				case ImGearOrientationModes.LEFT_BOTTOM:
					alignment = 2 - (alignment & 0x0F) << 4 | alignment >> 4;
					break;
				case ImGearOrientationModes.BOTTOM_LEFT:
					alignment = alignment & 0xF0 | 2 - (alignment & 0x0F);
					break;
				case ImGearOrientationModes.TOP_LEFT:
					break;
			}
			// Splits the remapped value back into the horizontal and vertical alignment fields.
			layout.Layout.Alignment.Horizontal = (ImGearAlignmentHModes)(alignment & 0xF0);
			layout.Layout.Alignment.Vertical = (ImGearAlignmentVModes)(alignment & 0x0F);
		}

		// Maps a rectangle from oriented coordinates back to device coordinates.
		private void untranslateRectangle(ImGearOrientationModes orientation, ImGearRectangle refRect, ref ImGearRectangle rect)
		{
			// Exact inverse of translateRectangle for the same orientation and refRect. Transposed
			// cases turn about the center of refRect and swap width and height; mirrored cases
			// reflect the far edge with 2 * ref left + ref width - x. With ref 0 to 799, the
			// rectangle 100 to 299 maps under TOP_RIGHT to 501 to 700.
			int centerX, centerY, temp;
			int refLeft = refRect.Left;
			int refTop = refRect.Top;
			int refWidth = refRect.Width;
			int refHeight = refRect.Height;
			int left = rect.Left;
			int top = rect.Top;
			int width = rect.Width;
			int height = rect.Height;
			switch (orientation)
			{
				case ImGearOrientationModes.LEFT_TOP:
				{
					centerX = refLeft + refWidth / 2;
					centerY = refTop + refHeight / 2;
					temp = centerX + (top - centerY);
					int newTop = centerY + (left - centerX);
					left = temp;
					top = newTop;
					temp = width;
					width = height;
					height = temp;
					break;
				}
				case ImGearOrientationModes.RIGHT_TOP:
				{
					centerX = refLeft + refWidth / 2;
					centerY = refTop + refHeight / 2;
					// The bottom edge is used here, so the turned rectangle's left edge is
					// computed from its far side and comes out in the right place.
					top = top + height - 1;
					temp = centerX + (centerY - top);
					int newTop = centerY + (left - centerX);
					left = temp;
					top = newTop;
					temp = width;
					width = height;
					height = temp;
					break;
				}
				case ImGearOrientationModes.TOP_RIGHT:
					left = left + width - 1;
					left = 2 * refLeft + refWidth - left;
					break;
				case ImGearOrientationModes.BOTTOM_RIGHT:
					left = left + width - 1;
					left = 2 * refLeft + refWidth - left;
					top = top + height - 1;
					top = 2 * refTop + refHeight - top;
					break;
				case ImGearOrientationModes.RIGHT_BOTTOM:
				{
					centerX = refLeft + refWidth / 2;
					centerY = refTop + refHeight / 2;
					left = left + width - 1;
					top = top + height - 1;
					temp = centerX + (centerY - top);
					int newTop = centerY + (centerX - left);
					left = temp;
					top = newTop;
					temp = width;
					width = height;
					height = temp;
					break;
				}
				case ImGearOrientationModes.LEFT_BOTTOM:
				{
					centerX = refLeft + refWidth / 2;
					centerY = refTop + refHeight / 2;
					left = left + width - 1;
					temp = centerX + (top - centerY);
					int newTop = centerY + (centerX - left);
					left = temp;
					top = newTop;
					temp = width;
					width = height;
					height = temp;
					break;
				}
				case ImGearOrientationModes.BOTTOM_LEFT:
					top = top + height - 1;
					top = 2 * refTop + refHeight - top;
					break;
				case ImGearOrientationModes.TOP_LEFT:
					break;
			}
			// The rectangle is rebuilt from left, top, width and height with inclusive Right and
			// Bottom, so swapped sizes carry over.
			rect.Left = left;
			rect.Right = rect.Left + width - 1;
			rect.Top = top;
			rect.Bottom = rect.Top + height - 1;
		}

		// Maps a rectangle from device coordinates into oriented coordinates.
		private void translateRectangle(ImGearOrientationModes orientation, ImGearRectangle refRect, ref ImGearRectangle rect)
		{
			// Maps device space into oriented space. Each case is undone by the matching case of
			// untranslateRectangle; for example RIGHT_TOP starts from the right edge here and from
			// the bottom edge there.
			int centerX, centerY, temp;
			int refLeft = refRect.Left;
			int refTop = refRect.Top;
			int refWidth = refRect.Width;
			int refHeight = refRect.Height;
			int left = rect.Left;
			int top = rect.Top;
			int width = rect.Width;
			int height = rect.Height;
			switch (orientation)
			{
				case ImGearOrientationModes.LEFT_TOP:
				{
					centerX = refLeft + refWidth / 2;
					centerY = refTop + refHeight / 2;
					temp = centerX + (top - centerY);
					int newTop = centerY + (left - centerX);
					left = temp;
					top = newTop;
					temp = width;
					width = height;
					height = temp;
					break;
				}
				case ImGearOrientationModes.RIGHT_TOP:
				{
					centerX = refLeft + refWidth / 2;
					centerY = refTop + refHeight / 2;
					// The right edge becomes the top after the turn, so it is used to place the
					// rotated rectangle.
					left = left + width - 1;
					temp = centerX + (top - centerY);
					int newTop = centerY + (centerX - left);
					left = temp;
					top = newTop;
					temp = width;
					width = height;
					height = temp;
					break;
				}
				case ImGearOrientationModes.TOP_RIGHT:
					left = left + width - 1;
					left = 2 * refLeft + refWidth - left;
					break;
				case ImGearOrientationModes.BOTTOM_RIGHT:
					left = left + width - 1;
					left = 2 * refLeft + refWidth - left;
					top = top + height - 1;
					top = 2 * refTop + refHeight - top;
					break;
				case ImGearOrientationModes.RIGHT_BOTTOM:
				{
					centerX = refLeft + refWidth / 2;
					centerY = refTop + refHeight / 2;
					left = left + width - 1;
					top = top + height - 1;
					temp = centerX + (centerY - top);
					int newTop = centerY + (centerX - left);
					left = temp;
					top = newTop;
					temp = width;
					width = height;
					height = temp;
					break;
				}
				case ImGearOrientationModes.LEFT_BOTTOM:
				{
					centerX = refLeft + refWidth / 2;
					centerY = refTop + refHeight / 2;
					top = top + height - 1;
					temp = centerX + (centerY - top);
					int newTop = centerY + (left - centerX);
					left = temp;
					top = newTop;
					temp = width;
					width = height;
					height = temp;
					break;
				}
				case ImGearOrientationModes.BOTTOM_LEFT:
					top = top + height - 1;
					top = 2 * refTop + refHeight - top;
					break;
				case ImGearOrientationModes.TOP_LEFT:
					break;
			}
			rect.Left = left;
			rect.Right = rect.Left + width - 1;
			rect.Top = top;
			rect.Bottom = rect.Top + height - 1;
		}

		/// <summary>
		/// The point form of untranslateRectangle. For the transposed cases it has no width or
		/// height to swap, and it inverts TranslatePoint exactly.
		/// </summary>
		internal static ImGearPoint UntranslatePoint(ImGearOrientationModes orientation, IImGearPoint point, ImGearRectangle refRect)
		{
			int centerX, centerY, temp;
			int refLeft = refRect.Left;
			int refTop = refRect.Top;
			int refWidth = refRect.Width;
			int refHeight = refRect.Height;
			int x = point.X;
			int y = point.Y;
			switch (orientation)
			{
				case ImGearOrientationModes.LEFT_TOP:
				{
					// Example: refRect 0,0 to 799,599 has center 400,300. Under LEFT_TOP the
					// oriented point 120,-90 maps back to 10,20.
					centerX = refLeft + refWidth / 2;
					centerY = refTop + refHeight / 2;
					temp = centerX + (y - centerY);
					int newY = centerY + (x - centerX);
					x = temp;
					y = newY;
					break;
				}
				case ImGearOrientationModes.RIGHT_TOP:
				{
					centerX = refLeft + refWidth / 2;
					centerY = refTop + refHeight / 2;
					temp = centerX + (centerY - y);
					int newY = centerY + (x - centerX);
					x = temp;
					y = newY;
					break;
				}
				case ImGearOrientationModes.TOP_RIGHT:
					x = 2 * refLeft + refWidth - x;
					break;
				case ImGearOrientationModes.BOTTOM_RIGHT:
					x = 2 * refLeft + refWidth - x;
					y = 2 * refTop + refHeight - y;
					break;
				case ImGearOrientationModes.RIGHT_BOTTOM:
				{
					centerX = refLeft + refWidth / 2;
					centerY = refTop + refHeight / 2;
					temp = centerX + (centerY - y);
					int newY = centerY + (centerX - x);
					x = temp;
					y = newY;
					break;
				}
				case ImGearOrientationModes.LEFT_BOTTOM:
				{
					centerX = refLeft + refWidth / 2;
					centerY = refTop + refHeight / 2;
					temp = centerX + (y - centerY);
					int newY = centerY + (centerX - x);
					x = temp;
					y = newY;
					break;
				}
				case ImGearOrientationModes.BOTTOM_LEFT:
					y = 2 * refTop + refHeight - y;
					break;
				case ImGearOrientationModes.TOP_LEFT:
					break;
			}
			return new ImGearPoint(x, y);
		}

		/// <summary>
		/// Turns a device point into oriented space so it can be measured against the oriented draw
		/// rectangle. Example: under LEFT_TOP, with center 400,300, the point 10,20 becomes 400 +
		/// (20 - 300) = 120 and 300 + (10 - 400) = -90.
		/// </summary>
		internal static ImGearPoint TranslatePoint(ImGearOrientationModes orientation, IImGearPoint point, ImGearRectangle refRect)
		{
			int centerX, centerY, temp;
			int refLeft = refRect.Left;
			int refTop = refRect.Top;
			int refWidth = refRect.Width;
			int refHeight = refRect.Height;
			int x = point.X;
			int y = point.Y;
			switch (orientation)
			{
				case ImGearOrientationModes.LEFT_TOP:
				{
					centerX = refLeft + refWidth / 2;
					centerY = refTop + refHeight / 2;
					temp = centerX + (y - centerY);
					int newY = centerY + (x - centerX);
					x = temp;
					y = newY;
					break;
				}
				case ImGearOrientationModes.RIGHT_TOP:
				{
					centerX = refLeft + refWidth / 2;
					centerY = refTop + refHeight / 2;
					temp = centerX + (y - centerY);
					int newY = centerY + (centerX - x);
					x = temp;
					y = newY;
					break;
				}
				case ImGearOrientationModes.TOP_RIGHT:
					x = 2 * refLeft + refWidth - x;
					break;
				case ImGearOrientationModes.BOTTOM_RIGHT:
					x = 2 * refLeft + refWidth - x;
					y = 2 * refTop + refHeight - y;
					break;
				case ImGearOrientationModes.RIGHT_BOTTOM:
				{
					centerX = refLeft + refWidth / 2;
					centerY = refTop + refHeight / 2;
					temp = centerX + (centerY - y);
					int newY = centerY + (centerX - x);
					x = temp;
					y = newY;
					break;
				}
				case ImGearOrientationModes.LEFT_BOTTOM:
				{
					centerX = refLeft + refWidth / 2;
					centerY = refTop + refHeight / 2;
					temp = centerX + (centerY - y);
					int newY = centerY + (x - centerX);
					x = temp;
					y = newY;
					break;
				}
				case ImGearOrientationModes.BOTTOM_LEFT:
					y = 2 * refTop + refHeight - y;
					break;
				case ImGearOrientationModes.TOP_LEFT:
					break;
			}
			return new ImGearPoint(x, y);
		}

		/// <summary>
		/// Only the positions are swapped or negated to follow the orientation. Min, Max and Page
		/// are left as they are, because the draw rectangle placement uses only the positions.
		/// </summary>
		private void translateScrollInfo(ImGearOrientationModes orientation, ref ImGearScrollInfo scrollInfo)
		{
			int temp;
			switch (orientation)
			{
				case ImGearOrientationModes.LEFT_TOP:
					temp = scrollInfo.Horizontal.Pos;
					scrollInfo.Horizontal.Pos = scrollInfo.Vertical.Pos;
					scrollInfo.Vertical.Pos = temp;
					break;
				case ImGearOrientationModes.RIGHT_TOP:
					temp = scrollInfo.Horizontal.Pos;
					scrollInfo.Horizontal.Pos = scrollInfo.Vertical.Pos;
					scrollInfo.Vertical.Pos = -temp;
					break;
				case ImGearOrientationModes.TOP_RIGHT:
					scrollInfo.Horizontal.Pos = -scrollInfo.Horizontal.Pos;
					break;
				case ImGearOrientationModes.BOTTOM_RIGHT:
					scrollInfo.Horizontal.Pos = -scrollInfo.Horizontal.Pos;
					scrollInfo.Vertical.Pos = -scrollInfo.Vertical.Pos;
					break;
				case ImGearOrientationModes.RIGHT_BOTTOM:
					temp = scrollInfo.Horizontal.Pos;
					scrollInfo.Horizontal.Pos = -scrollInfo.Vertical.Pos;
					scrollInfo.Vertical.Pos = -temp;
					break;
				case ImGearOrientationModes.LEFT_BOTTOM:
					temp = scrollInfo.Horizontal.Pos;
					scrollInfo.Horizontal.Pos = -scrollInfo.Vertical.Pos;
					scrollInfo.Vertical.Pos = temp;
					break;
				case ImGearOrientationModes.BOTTOM_LEFT:
					scrollInfo.Vertical.Pos = -scrollInfo.Vertical.Pos;
					break;
				case ImGearOrientationModes.TOP_LEFT:
					break;
			}
		}

		// Computes the scroll ranges from the view and the drawn image; returns true when they changed.
		private bool _Draw_ComputeScrollInfo(IImGearRectangle viewRect, ImGearRectangle drawRect, ref ImGearScrollInfo scrollInfo)
		{
			long hMin, hPos, hMax, vMin, vPos, vMax;
			ImGearScrollInfo oldScrollInfo = scrollInfo;

			// The draw rectangle already has the scroll position subtracted, so adding Pos back
			// gives the unscrolled edge. Min is how far that edge starts left of the view,
			// negated. Example: a 1400-pixel image centered in a 1000-pixel view starts at -200,
			// so Min is -200 and Max is -200 + 1400 - 1000 = 200.
			hMin = viewRect.Left - (drawRect.Left + scrollInfo.Horizontal.Pos);
			if (hMin < 0)
			{
				hMin = 0;
			}
			hMin = -hMin;
			hMax = drawRect.Left + drawRect.Width + scrollInfo.Horizontal.Pos - (viewRect.Left + viewRect.Width);
			if (hMax < 0)
			{
				hMax = 0;
			}
			hPos = scrollInfo.Horizontal.Pos;
			if (scrollInfo.Horizontal.Max - scrollInfo.Horizontal.Min != 0)
			{
				// When the range changes, the position is moved so the view's center keeps its
				// relative place. With old range -200 to 200, Pos 0 and width 1000, the ratio is
				// (0 + 500 + 200) / 1400 = 0.5. A new range of -700 to 700 then gives -700 + 2400
				// * 0.5 - 500 + 0.5, which truncates to 0.
				if (scrollInfo.Horizontal.Max != hMax || scrollInfo.Horizontal.Min != hMin)
				{
					// Keep the relative position of the view center.
					double ratio = (double)(scrollInfo.Horizontal.Pos + viewRect.Width / 2 - scrollInfo.Horizontal.Min)
						/ (double)(scrollInfo.Horizontal.Max - scrollInfo.Horizontal.Min + viewRect.Width);
					hPos = (long)(hMin + (hMax - hMin + viewRect.Width) * ratio - viewRect.Width / 2.0 + 0.5);
				}
			}
			scrollInfo.Horizontal.Min = (int)hMin;
			// The position is clamped into Min to Max. When the old range was zero, the old
			// position is simply clamped.
			scrollInfo.Horizontal.Pos = (int)Math.Min(Math.Max(hPos, hMin), hMax);
			scrollInfo.Horizontal.Max = (int)hMax;
			scrollInfo.Horizontal.Page = viewRect.Width;

			// Same rule vertically: the top edge before scrolling gives Min and the bottom
			// overhang gives Max; both are 0 when the image fits.
			vMin = -Math.Max(viewRect.Top - (drawRect.Top + scrollInfo.Vertical.Pos), 0);
			vMax = Math.Max(drawRect.Top + drawRect.Height + scrollInfo.Vertical.Pos - (viewRect.Top + viewRect.Height), 0);
			vPos = scrollInfo.Vertical.Pos;
			if (scrollInfo.Vertical.Max - scrollInfo.Vertical.Min != 0)
			{
				if (scrollInfo.Vertical.Max != vMax || scrollInfo.Vertical.Min != vMin)
				{
					double ratio = (double)(scrollInfo.Vertical.Pos + viewRect.Height / 2.0 - scrollInfo.Vertical.Min)
						/ (scrollInfo.Vertical.Max - scrollInfo.Vertical.Min + viewRect.Height);
					vPos = (long)(vMin + (vMax - vMin + viewRect.Height) * ratio - viewRect.Height / 2.0 + 0.5);
				}
			}
			scrollInfo.Vertical.Min = (int)vMin;
			scrollInfo.Vertical.Pos = (int)Math.Min(Math.Max(vPos, vMin), vMax);
			scrollInfo.Vertical.Max = (int)vMax;
			scrollInfo.Vertical.Page = viewRect.Height;

			// True when any field changed, Page included. _Draw_UpdateRectangles uses this to
			// recompute the rectangles with the new position.
			return scrollInfo.Horizontal.Max != oldScrollInfo.Horizontal.Max
				|| scrollInfo.Horizontal.Min != oldScrollInfo.Horizontal.Min
				|| scrollInfo.Horizontal.Page != oldScrollInfo.Horizontal.Page
				|| scrollInfo.Horizontal.Pos != oldScrollInfo.Horizontal.Pos
				|| scrollInfo.Vertical.Max != oldScrollInfo.Vertical.Max
				|| scrollInfo.Vertical.Min != oldScrollInfo.Vertical.Min
				|| scrollInfo.Vertical.Page != oldScrollInfo.Vertical.Page
				|| scrollInfo.Vertical.Pos != oldScrollInfo.Vertical.Pos;
		}

		/// <summary>
		/// Works out the scroll ranges for a working layout without changing m_scrollInfo or the
		/// view. It starts from the stored positions, places the image with no clip, maps the
		/// result to device space and recomputes the ranges.
		/// </summary>
		private void _Draw_GetScrollInfo(ImGearPage page, ref DisplayLayout layout, ref ImGearScrollInfo scrollInfo)
		{
			ImGearRectangle drawRect = new ImGearRectangle();
			ImGearRectangle refRect = new ImGearRectangle();
			ImGearScrollInfo orientedScrollInfo = new ImGearScrollInfo();
			orientedScrollInfo.InitToDefault();
			ImGearRectangle pageRect = new ImGearRectangle();
			ImGearRectangle clipRect = new ImGearRectangle();
			clipRect.Empty();
			double hZoomFactor, vZoomFactor;
			hZoomFactor = vZoomFactor = 1.0;

			scrollInfo = m_scrollInfo;
			orientedScrollInfo = scrollInfo;
			refRect.CopyFrom(layout.ReferenceRectangle);
			_Draw_OrientLayout(ref layout, refRect, null, ref orientedScrollInfo);
			_Draw_ComputeAndSetScrollbars(page
				, layout.DoPrint
				, layout.ImageRectangle
				, layout.ReferenceRectangle
				, ref clipRect
				, layout.FitMode
				, layout.HorizontalAlignment
				, layout.VerticalAlignment
				, layout.AutoFitMode.Fixed
				, layout.AutoFitMode.Value
				, layout.HorizontalZoom.Fixed
				, layout.VerticalZoom.Fixed
				, layout.HorizontalZoom.Value
				, layout.VerticalZoom.Value
				, orientedScrollInfo
				, ref drawRect
				, ref pageRect
				, ref hZoomFactor
				, ref vZoomFactor);
			untranslateRectangle(layout.Orientation.Value, refRect, ref drawRect);
			_Draw_ComputeScrollInfo(layout.ClientRectangle, drawRect, ref scrollInfo);
		}

		/// <summary>
		/// Builds the working layout for one computation. It copies the defaults, combines the
		/// display orientation with the page orientation, and defaults the image rectangle to the
		/// whole DIB, clipped to the DIB in every case. It picks the client rectangle and defaults
		/// the reference rectangle to it. Client and reference rectangles already set in the
		/// defaults are kept. The result is always true.
		/// </summary>
		internal bool _Draw_GetCurrentDisplayInformation(
			ImGearPage page
			, IImGearScrollableView pageView
			, IImGearRectangle deviceRectangle
			, MBB device
			, ref DisplayLayout layout
			, bool adjustForScrollBars
			, long scrollBarFlags)
		{
			ImGearRectangle rect = new ImGearRectangle();
			layout.CopyFrom(ref m_defaultLayout);
			layout.Orientation.Value = ImGearOrientation.Combine(layout.Orientation, page.Orientation).Value;
			if (layout.ImageRectangle.IsEmpty())
			{
				layout.ImageRectangle.Left = 0;
				layout.ImageRectangle.Top = 0;
				// Inclusive bounds: a 640 x 480 DIB gives 0,0 to 639,479.
				layout.ImageRectangle.Right = layout.ImageRectangle.Left + page.DIB.Width - 1;
				layout.ImageRectangle.Bottom = layout.ImageRectangle.Top + page.DIB.Height - 1;
			}
			rect.Left = 0;
			rect.Top = 0;
			rect.Right = rect.Left + page.DIB.Width - 1;
			rect.Bottom = rect.Top + page.DIB.Height - 1;
			layout.ImageRectangle.Intersect(rect);

			if (pageView != null || deviceRectangle == null)
			{
				// With no view and a preset reference rectangle but no client rectangle, the
				// client area takes the reference rectangle.
				if (layout.ClientRectangle.IsEmpty() && pageView == null && !layout.ReferenceRectangle.IsEmpty())
				{
					rect.CopyFrom(layout.ReferenceRectangle);
				}
				else
				{
					_Draw_GetClientRectangle(pageView, device, adjustForScrollBars, scrollBarFlags, ref rect);
				}
			}
			else
			{
				// An explicit device rectangle is used only when there is no view.
				rect.Left = deviceRectangle.Left;
				rect.Top = deviceRectangle.Top;
				rect.Right = deviceRectangle.Right;
				rect.Bottom = deviceRectangle.Bottom;
			}

			if (layout.ClientRectangle.IsEmpty())
			{
				layout.ClientRectangle.CopyFrom(rect);
			}
			if (layout.ReferenceRectangle.IsEmpty())
			{
				layout.ReferenceRectangle.CopyFrom(layout.ClientRectangle);
			}
			return true;
		}

		/// <summary>
		/// The four orientations whose names start with LEFT or RIGHT swap the axes. These are the
		/// same cases that _Draw_OrientLayout and _Draw_ComputeZoomValue treat as swapped.
		/// </summary>
		internal static bool IsTransposed(ImGearOrientationModes orientation)
		{
			switch (orientation)
			{
				case ImGearOrientationModes.TOP_LEFT:
					return false;
				case ImGearOrientationModes.TOP_RIGHT:
					return false;
				case ImGearOrientationModes.BOTTOM_RIGHT:
					return false;
				case ImGearOrientationModes.BOTTOM_LEFT:
					return false;
				case ImGearOrientationModes.LEFT_TOP:
					return true;
				case ImGearOrientationModes.RIGHT_TOP:
					return true;
				case ImGearOrientationModes.RIGHT_BOTTOM:
					return true;
				case ImGearOrientationModes.LEFT_BOTTOM:
					return true;
				default:
					return false;
			}
		}

		/// <summary>
		/// Maps the combined orientation to the GDI+ RotateFlip that _Draw applies to each rendered
		/// band before drawing it. Any value not listed maps to no rotation.
		/// </summary>
		internal static RotateFlipType mappingRotateFlipType(ImGearOrientationModes orientation)
		{
			RotateFlipType flipType = RotateFlipType.RotateNoneFlipNone;
			switch (orientation)
			{
				case ImGearOrientationModes.TOP_LEFT:
					flipType = RotateFlipType.RotateNoneFlipNone;
					break;
				case ImGearOrientationModes.TOP_RIGHT:
					flipType = RotateFlipType.RotateNoneFlipX;
					break;
				case ImGearOrientationModes.BOTTOM_RIGHT:
					flipType = RotateFlipType.Rotate180FlipNone;
					break;
				case ImGearOrientationModes.BOTTOM_LEFT:
					flipType = RotateFlipType.Rotate180FlipX;
					break;
				case ImGearOrientationModes.LEFT_TOP:
					flipType = RotateFlipType.Rotate90FlipX;
					break;
				case ImGearOrientationModes.RIGHT_TOP:
					flipType = RotateFlipType.Rotate90FlipNone;
					break;
				case ImGearOrientationModes.RIGHT_BOTTOM:
					flipType = RotateFlipType.Rotate270FlipX;
					break;
				case ImGearOrientationModes.LEFT_BOTTOM:
					flipType = RotateFlipType.Rotate270FlipNone;
					break;
			}
			return flipType;
		}

		internal void _Draw_DrawWindowBackground(MBB device, IImGearRGBQuad colorQuad, IImGearRectangle invalidRectangle)
		{
            // Color.FromArgb with three components gives an opaque color, so the fill fully covers
            // the invalid area.
            Color color = Color.FromArgb(colorQuad.Red, colorQuad.Green, colorQuad.Blue);

            ImGearRectangle destRect = new ImGearRectangle();
            destRect.CopyFrom(invalidRectangle);
            _Draw_FillRectangle(device, destRect, color);
		}

        /// <summary>
        /// Fills up to four strips of bounds that lie outside imgArea and never paints inside it.
        /// The left and right strips span the full height; the top and bottom strips span only the
        /// image width. Example: bounds 0 to 999 by 0 to 799 and image 200 to 599 by 100 to 499
        /// give left 0-199, top 200-599 by 0-99, right 600-999 and bottom 200-599 by 500-799.
        /// </summary>
        internal void _Draw_DrawPageBackground(MBB device, DisplayLayout layout, IImGearRGBQuad colorQuad, IImGearRectangle bounds, IImGearRectangle imgArea)
        {
            Color color = Color.FromArgb(colorQuad.Red, colorQuad.Green, colorQuad.Blue);

            ImGearRectangle destRect = new ImGearRectangle();

            // Fill the left, right, top, bottom so that clipping does the right thing.
            // Avoid drawing in the middle -- this area will be drawn by the 
            // 2-D renderer.
            if (bounds.Left < imgArea.Left)
            {
                destRect.Top = bounds.Top;
                destRect.Left = bounds.Left;
                destRect.Right = destRect.Left - 1 + imgArea.Left - bounds.Left;
                destRect.Bottom = destRect.Top - 1 + bounds.Height;
                _Draw_FillRectangle(device, destRect, color);
            }

            if (bounds.Top < imgArea.Top)
            {
                destRect.Top = bounds.Top;
                destRect.Left = imgArea.Left;
                destRect.Right = destRect.Left - 1 + imgArea.Width;
                destRect.Bottom = destRect.Top - 1 + imgArea.Top - bounds.Top;
                _Draw_FillRectangle(device, destRect, color);
            }

            if (bounds.Left + bounds.Width > imgArea.Left + imgArea.Width)
            {
                destRect.Top = bounds.Top;
                destRect.Left = imgArea.Left + imgArea.Width;
                destRect.Right = destRect.Left - 1 + bounds.Left + bounds.Width - (imgArea.Left + imgArea.Width);
                destRect.Bottom = destRect.Top - 1 + bounds.Height;
                _Draw_FillRectangle(device, destRect, color);
            }

            if (bounds.Top + bounds.Height > imgArea.Top + imgArea.Height)
            {
                destRect.Left = imgArea.Left;
                destRect.Right = destRect.Left - 1 + imgArea.Width;
                destRect.Top = imgArea.Top + imgArea.Height;
                destRect.Bottom = destRect.Top - 1 + bounds.Top + bounds.Height - (imgArea.Top + imgArea.Height);
                _Draw_FillRectangle(device, destRect, color);
            }
        }

		/// <summary>
		/// Applies a scroll bar value. It computes the current ranges, clamps the zero-based value
		/// into them, sends the position to the view, and stores the result as the shared scroll
		/// state.
		/// </summary>
		private void _Draw_HandleScroll(
			ImGearPage page
			, IImGearScrollableView pageView
			, ImGearScrollBarType type
			, int value
			, ref DisplayLayout layout
			, ref ImGearScrollInfo newScrollInfo)
		{
			ImGearScrollInfo curScrollInfo = new ImGearScrollInfo();
			curScrollInfo.InitToDefault();
			_Draw_GetScrollInfo(page, ref layout, ref curScrollInfo);
			_Draw_ComputeScrollbarInfo(pageView, curScrollInfo, type, value, ref newScrollInfo);
			_Draw_UpdateScrollbar(pageView, ref curScrollInfo, ref layout, ref newScrollInfo);
			// m_scrollInfo ends up as newScrollInfo, replacing the view-based values that
			// _Draw_UpdateScrollbar had just written.
			m_scrollInfo = newScrollInfo;
		}
		
		/// <summary>
		/// Used when there is nothing to draw. Each bar the view currently shows is announced again
		/// with the stored scroll state and with the enabled flags set to true.
		/// </summary>
		internal void raiseScrollBarNotification(IImGearScrollableView pageView)
		{
			if (pageView != null)
			{
				if (pageView.IsScrollBarVisible(ImGearScrollBarType.HORIZONTAL))
				{
					OnScrollChanged(
						new ImGearScrollChangedEventArgs(
							ImGearScrollChangeType.ScrollBarVisibleChanged
							, ImGearScrollBarType.HORIZONTAL
							, m_scrollInfo
							, true
							, true
							, false
							)
						);
				}
				if (pageView.IsScrollBarVisible(ImGearScrollBarType.VERTICAL))
				{
					OnScrollChanged(
						new ImGearScrollChangedEventArgs(
							ImGearScrollChangeType.ScrollBarVisibleChanged
							, ImGearScrollBarType.VERTICAL
							, m_scrollInfo
							, true
							, true
							, false
							)
						);
				}
			}
		}

		/// <summary>
		/// Uses this.page, not the page argument. No device is passed, so only the view's client
		/// rectangle drives the layout.
		/// </summary>
		private void _Draw_GetZoomValue(ImGearPage page, IImGearScrollableView pageView, ref double hZoomFactor, ref double vZoomFactor)
		{
			DisplayLayout layout = new DisplayLayout();
			layout.Init();
			double hValue = 0.0;
			double vValue = 0.0;
			_Draw_GetCurrentDisplayInformation(this.page, pageView, null, null, ref layout, false, 0L);
			_Draw_ComputeZoomValue(this.page, ref layout, ref hValue, ref vValue);
			hZoomFactor = hValue;
			vZoomFactor = vValue;
		}

		/// <summary>
		/// Computes the effective zoom with the scroll reset, since the zoom does not depend on the
		/// position. The factors come out in oriented axes, so transposed orientations swap them
		/// back into screen axes, as stored in the default layout.
		/// </summary>
		private void _Draw_ComputeZoomValue(ImGearPage page, ref DisplayLayout layout, ref double hZoomFactor, ref double vZoomFactor)
		{
			ImGearRectangle refRect = new ImGearRectangle();
			ImGearRectangle drawRect = new ImGearRectangle();
			double swapValue;
			ImGearScrollInfo scrollInfo = new ImGearScrollInfo();
			scrollInfo.InitToDefault();
			ImGearRectangle clipRect = new ImGearRectangle();
			ImGearRectangle pageRect = new ImGearRectangle();

			refRect.CopyFrom(layout.ReferenceRectangle);
			_Draw_OrientLayout(ref layout, refRect, null, ref scrollInfo);
			scrollInfo.InitToDefault();
			_Draw_ComputeAndSetScrollbars(page
				, layout.DoPrint
				, layout.ImageRectangle
				, layout.ReferenceRectangle
				, ref clipRect
				, layout.FitMode
				, layout.HorizontalAlignment
				, layout.VerticalAlignment
				, layout.AutoFitMode.Fixed
				, layout.AutoFitMode.Value
				, layout.HorizontalZoom.Fixed
				, layout.VerticalZoom.Fixed
				, layout.HorizontalZoom.Value
				, layout.VerticalZoom.Value
				, scrollInfo
				, ref drawRect
				, ref pageRect
				, ref hZoomFactor
				, ref vZoomFactor);
			switch (layout.Orientation.Value)
			{
				case ImGearOrientationModes.LEFT_TOP:
				case ImGearOrientationModes.RIGHT_TOP:
				case ImGearOrientationModes.RIGHT_BOTTOM:
				case ImGearOrientationModes.LEFT_BOTTOM:
					swapValue = hZoomFactor;
					hZoomFactor = vZoomFactor;
					vZoomFactor = swapValue;
					break;
			}
		}

		private void _Draw_GetDeviceRectangle(DisplayLayout layout, IImGearScrollableView pageView, MBB device, ref ImGearRectangle rect)
		{
			if (device == null)
			{
				rect.Empty();
				return;
			}
			// Copies the four edges of device.Q into the caller's rectangle.
			ImGearRectangle bounds = device.Q;
			rect.Left = bounds.Left;
			rect.Top = bounds.Top;
			rect.Right = bounds.Right;
			rect.Bottom = bounds.Bottom;
		}

		/// <summary>
		/// Converts the internal range, where Max is the last position, into the view's form, where
		/// Max covers the page too. With Min 0, Max 400 and Page 1000 the view gets Max 1399. A
		/// zero range is sent with Page 0. It raises the obsolete PageScrolled and then
		/// ScrollChanged, carrying the view's current enabled and visible state.
		/// </summary>
		private void _Draw_SetScrollParams(IImGearScrollableView pageView, ScrollBarSide side, ImGearScrollInfo scrollInfo, bool enabled)
		{
			ImGearScrollInfo newScrollInfo = new ImGearScrollInfo();
			newScrollInfo.InitToDefault();
			if (side == ScrollBarSide.Horizontal)
			{
				newScrollInfo.Horizontal.Pos = scrollInfo.Horizontal.Pos;
				newScrollInfo.Horizontal.Min = scrollInfo.Horizontal.Min;
				newScrollInfo.Horizontal.Max = scrollInfo.Horizontal.Max;
				newScrollInfo.Horizontal.Page = 0;
				if (scrollInfo.Horizontal.Max - scrollInfo.Horizontal.Min > 0)
				{
					newScrollInfo.Horizontal.Max += scrollInfo.Horizontal.Page - 1;
					newScrollInfo.Horizontal.Page = scrollInfo.Horizontal.Page;
				}
				OnPageScrolled(EventArgs.Empty);
				OnScrollChanged(new ImGearScrollChangedEventArgs(
					ImGearScrollChangeType.PageScrolled
					, ImGearScrollBarType.HORIZONTAL
					, newScrollInfo
					, enabled
					, pageView.IsScrollBarEnabled(ImGearScrollBarType.HORIZONTAL)
					, pageView.IsScrollBarVisible(ImGearScrollBarType.HORIZONTAL)));
			}
			else if (side == ScrollBarSide.Vertical)
			{
				newScrollInfo.Vertical.Pos = scrollInfo.Vertical.Pos;
				newScrollInfo.Vertical.Min = scrollInfo.Vertical.Min;
				newScrollInfo.Vertical.Max = scrollInfo.Vertical.Max;
				newScrollInfo.Vertical.Page = 0;
				if (scrollInfo.Vertical.Max - scrollInfo.Vertical.Min > 0)
				{
					newScrollInfo.Vertical.Max += scrollInfo.Vertical.Page - 1;
					newScrollInfo.Vertical.Page = scrollInfo.Vertical.Page;
				}
				OnPageScrolled(EventArgs.Empty);
				OnScrollChanged(new ImGearScrollChangedEventArgs(
					ImGearScrollChangeType.PageScrolled
					, ImGearScrollBarType.VERTICAL
					, newScrollInfo
					, enabled
					, pageView.IsScrollBarEnabled(ImGearScrollBarType.VERTICAL)
					, pageView.IsScrollBarVisible(ImGearScrollBarType.VERTICAL)));
			}
		}

		/// <summary>
		/// Inverse of the conversion in _Draw_SetScrollParams: a view Max of 1399 with Page 1000
		/// reads back as 400. When Page is 0, Max is left as it is.
		/// </summary>
		private void _Draw_GetScrollParams(IImGearScrollableView pageView, ScrollBarSide side, ref ImGearScrollInfo scrollInfo)
		{
			ImGearScrollInfo msi = new ImGearScrollInfo();
			msi.InitToDefault();
			switch (side)
			{
				case ScrollBarSide.Horizontal:
					pageView.GetScrollParams(ImGearScrollBarType.HORIZONTAL, ref msi);
					scrollInfo.Horizontal.Pos = msi.Horizontal.Pos;
					scrollInfo.Horizontal.Min = msi.Horizontal.Min;
					scrollInfo.Horizontal.Max = msi.Horizontal.Max;
					scrollInfo.Horizontal.Page = msi.Horizontal.Page;
					if (scrollInfo.Horizontal.Page > 0)
					{
						scrollInfo.Horizontal.Max -= scrollInfo.Horizontal.Page - 1;
					}
					break;
				case ScrollBarSide.Vertical:
					pageView.GetScrollParams(ImGearScrollBarType.VERTICAL, ref msi);
					scrollInfo.Vertical.Pos = msi.Vertical.Pos;
					scrollInfo.Vertical.Min = msi.Vertical.Min;
					scrollInfo.Vertical.Max = msi.Vertical.Max;
					scrollInfo.Vertical.Page = msi.Vertical.Page;
					if (scrollInfo.Vertical.Page > 0)
					{
						scrollInfo.Vertical.Max -= scrollInfo.Vertical.Page - 1;
					}
					break;
			}
		}

		/// <summary>
		/// The view's client rectangle is preferred. Otherwise a device-sized rectangle at the
		/// origin is used; with neither, rect is left unchanged. The scroll bar adjustment
		/// dereferences pageView, so adjustForScrollBars may only be true when a view is given.
		/// </summary>
		private void _Draw_GetClientRectangle(
			IImGearScrollableView pageView
			, MBB device
			, bool adjustForScrollBars
			, long scrollBarFlags
			, ref ImGearRectangle rect)
		{
			if (pageView != null)
			{
				rect = pageView.ClientRectangle;
			}
			else if (device != null)
			{
				rect.Left = 0;
				rect.Top = 0;
				ImGearRectangle bounds = device.Q;
				rect.Right = rect.Left + bounds.Width - 1;
				rect.Bottom = rect.Top + bounds.Height - 1;
			}
			if (adjustForScrollBars)
			{
				// Account for scroll bars that are about to appear or disappear.
				bool hVisible = pageView.IsScrollBarVisible(ImGearScrollBarType.HORIZONTAL);
				bool vVisible = pageView.IsScrollBarVisible(ImGearScrollBarType.VERTICAL);
				ImGearSize hSize = pageView.GetScrollBarDimensions(ImGearScrollBarType.HORIZONTAL);
				ImGearSize vSize = pageView.GetScrollBarDimensions(ImGearScrollBarType.VERTICAL);
				int hScrollHeight = hSize.Height;
				int vScrollWidth = vSize.Width;
				// Bit set but bar hidden means the bar is about to appear, so the area shrinks by
				// the bar's thickness. For example, a 17-pixel bar moves Bottom from 599 to 582.
				// Bit clear but bar shown makes the area grow.
				if (!hVisible && (scrollBarFlags & 0x01) != 0)
				{
					rect.Bottom -= hScrollHeight;
				}
				else if (hVisible && (scrollBarFlags & 0x01) == 0)
				{
					rect.Bottom = rect.Bottom + hScrollHeight;
				}
				if (!vVisible && (scrollBarFlags & 0x02) != 0)
				{
					rect.Right = rect.Right - vScrollWidth;
				}
				else if (vVisible && (scrollBarFlags & 0x02) == 0)
				{
					rect.Right = rect.Right + vScrollWidth;
				}
			}
		}

		/// <summary>
		/// Raises ScrollChanged only when the view's enabled state differs. It does not call the
		/// view to change the bar.
		/// </summary>
		private void _Draw_SetScrollbarEnabled(IImGearScrollableView pageView, ScrollBarSide side, bool enabled)
		{
			switch (side)
			{
				case ScrollBarSide.Horizontal:
					if (pageView.IsScrollBarEnabled(ImGearScrollBarType.HORIZONTAL) != enabled)
					{
						OnScrollChanged(new ImGearScrollChangedEventArgs(
							ImGearScrollChangeType.ScrollBarEnabledChanged
							, ImGearScrollBarType.HORIZONTAL
							, m_scrollInfo
							, enabled
							, enabled
							, pageView.IsScrollBarVisible(ImGearScrollBarType.HORIZONTAL)));
					}
					break;
				case ScrollBarSide.Vertical:
					if (pageView.IsScrollBarEnabled(ImGearScrollBarType.VERTICAL) != enabled)
					{
						OnScrollChanged(new ImGearScrollChangedEventArgs(
							ImGearScrollChangeType.ScrollBarEnabledChanged
							, ImGearScrollBarType.VERTICAL
							, m_scrollInfo
							, enabled
							, enabled
							, pageView.IsScrollBarVisible(ImGearScrollBarType.VERTICAL)));
					}
					break;
			}
		}

		/// <summary>
		/// Raises ScrollChanged with the wanted visibility only when it differs from the view's.
		/// The view's own state is not set here.
		/// </summary>
		private void _Draw_SetScrollbarVisible(IImGearScrollableView pageView, ScrollBarSide side, bool visible)
		{
			switch (side)
			{
				case ScrollBarSide.Horizontal:
					if (pageView.IsScrollBarVisible(ImGearScrollBarType.HORIZONTAL) != visible)
					{
						OnScrollChanged(new ImGearScrollChangedEventArgs(
							ImGearScrollChangeType.ScrollBarVisibleChanged
							, ImGearScrollBarType.HORIZONTAL
							, m_scrollInfo
							, true
							, pageView.IsScrollBarEnabled(ImGearScrollBarType.HORIZONTAL)
							, visible));
					}
					break;
				case ScrollBarSide.Vertical:
					if (pageView.IsScrollBarVisible(ImGearScrollBarType.VERTICAL) != visible)
					{
						OnScrollChanged(new ImGearScrollChangedEventArgs(
							ImGearScrollChangeType.ScrollBarVisibleChanged
							, ImGearScrollBarType.VERTICAL
							, m_scrollInfo
							, true
							, pageView.IsScrollBarEnabled(ImGearScrollBarType.VERTICAL)
							, visible));
					}
					break;
			}
		}

		/// <summary>
		/// For each axis whose position changed and whose mode is not exactly SCROLLBAR_DISABLE, it
		/// reads the view's parameters and sets the zero-based position. It copies the result into
		/// m_scrollInfo and raises both scroll events.
		/// </summary>
		private void _Draw_UpdateScrollbar(
			IImGearScrollableView pageView
			, ref ImGearScrollInfo curScrollInfo
			, ref DisplayLayout layout
			, ref ImGearScrollInfo newScrollInfo)
		{
			ImGearScrollInfo msi = new ImGearScrollInfo();
			msi.InitToDefault();
			if (curScrollInfo.Horizontal.Pos - newScrollInfo.Horizontal.Pos != 0)
			{
				// Tests equality with SCROLLBAR_DISABLE, while the other scroll code tests the
				// flag bit, so a mode that combines DISABLE with other bits still updates here.
				if (layout.HorizontalScroll != ImGearScrollBarModes.SCROLLBAR_DISABLE)
				{
					pageView.GetScrollParams(ImGearScrollBarType.HORIZONTAL, ref msi);
					msi.Horizontal.Pos = newScrollInfo.Horizontal.Pos - newScrollInfo.Horizontal.Min;
					m_scrollInfo.Horizontal.Max = msi.Horizontal.Max;
					m_scrollInfo.Horizontal.Min = msi.Horizontal.Min;
					m_scrollInfo.Horizontal.Mode = msi.Horizontal.Mode;
					m_scrollInfo.Horizontal.Page = msi.Horizontal.Page;
					m_scrollInfo.Horizontal.Pos = msi.Horizontal.Pos;
					OnPageScrolled(EventArgs.Empty);
					OnScrollChanged(new ImGearScrollChangedEventArgs(
						ImGearScrollChangeType.PageScrolled
						, ImGearScrollBarType.HORIZONTAL
						, msi
						, true
						, pageView.IsScrollBarEnabled(ImGearScrollBarType.HORIZONTAL)
						, pageView.IsScrollBarVisible(ImGearScrollBarType.HORIZONTAL)));
				}
			}
			if (curScrollInfo.Vertical.Pos - newScrollInfo.Vertical.Pos != 0
				&& layout.VerticalScroll != ImGearScrollBarModes.SCROLLBAR_DISABLE)
			{
				pageView.GetScrollParams(ImGearScrollBarType.VERTICAL, ref msi);
				msi.Vertical.Pos = newScrollInfo.Vertical.Pos - newScrollInfo.Vertical.Min;
				m_scrollInfo.Vertical.Max = msi.Vertical.Max;
				m_scrollInfo.Vertical.Min = msi.Vertical.Min;
				m_scrollInfo.Vertical.Mode = msi.Vertical.Mode;
				m_scrollInfo.Vertical.Page = msi.Vertical.Page;
				m_scrollInfo.Vertical.Pos = msi.Vertical.Pos;
				OnPageScrolled(EventArgs.Empty);
				OnScrollChanged(new ImGearScrollChangedEventArgs(
					ImGearScrollChangeType.PageScrolled
					, ImGearScrollBarType.VERTICAL
					, msi
					, true
					, pageView.IsScrollBarEnabled(ImGearScrollBarType.VERTICAL)
					, pageView.IsScrollBarVisible(ImGearScrollBarType.VERTICAL)));
			}
		}

		private void _Draw_ComputeScrollbarInfo(
			IImGearScrollableView pageView
			, ImGearScrollInfo curScrollInfo
			, ImGearScrollBarType scrollbarType
			, int value
			, ref ImGearScrollInfo newScrollInfo)
		{
			ImGearScrollInfo msi = new ImGearScrollInfo();
			msi.InitToDefault();
			newScrollInfo = curScrollInfo;
			int min;
			int max;
			int pos;
			switch (scrollbarType)
			{
				case ImGearScrollBarType.HORIZONTAL:
					min = curScrollInfo.Horizontal.Min;
					max = curScrollInfo.Horizontal.Max;
					pos = curScrollInfo.Horizontal.Pos;
					pageView.GetScrollParams(ImGearScrollBarType.HORIZONTAL, ref msi);
					break;
				case ImGearScrollBarType.VERTICAL:
					min = curScrollInfo.Vertical.Min;
					max = curScrollInfo.Vertical.Max;
					pos = curScrollInfo.Vertical.Pos;
					pageView.GetScrollParams(ImGearScrollBarType.VERTICAL, ref msi);
					break;
				default:
					min = 0;
					pos = 0;
					max = 0;
					break;
			}
			// The value is zero-based, so Min is added back before clamping. With Min -200, Max
			// 200 and value 450 the result is 250, clamped to 200.
			pos = System.Math.Min(max, value + min);
			pos = System.Math.Max(min, pos);

			// A scroll bar type that is not listed changes neither position and returns the
			// current state unchanged.
			switch (scrollbarType)
			{
				case ImGearScrollBarType.HORIZONTAL:
					newScrollInfo.Horizontal.Pos = pos;
					break;

				case ImGearScrollBarType.VERTICAL:
					newScrollInfo.Vertical.Pos = pos;
					break;
			}
		}

		/*
		 * Draws a colored rectangle within a device object.
		 */
		private long _Draw_FillRectangle(MBB device, IImGearRectangle rect, Color color)
		{
			device.J(color, rect.Left, rect.Top, rect.Width, rect.Height);
			return 0;
		}

		/// <summary>
		///		Implements ICloneable, making a copy of all the display settings.
		/// </summary>
		/// <returns>The cloned object.</returns>
		object ICloneable.Clone()
		{
			return this.Clone();
		}

		/// <summary>
		/// Copy all of the display settings of this instance to a new instance.
		/// </summary>
		/// <returns>The new instance.</returns>
		public ImGearPageDisplay Clone()
		{
			// The copy starts without a page, so Init builds no channels. CopyFrom then brings
			// over the layout, the scroll state, the DICOM settings and the name. Page, annotation
			// pages, LUT and contrast fields are not copied.
			ImGearPageDisplay newObject = new ImGearPageDisplay(null);
			newObject.CopyFrom(this);
			return (newObject);
		}

		/// <summary>
		///		Copy the display settings of another instance into this instance.
		/// </summary>
		/// <param name="source">Instance to copy from.</param>
		internal void CopyFrom(ImGearPageDisplay source)
		{
			m_defaultLayout.CopyFrom(ref source.m_defaultLayout);
			m_scrollInfo.CopyFrom(source.m_scrollInfo);
			if (source.DICOMDisplaySettings != null)
			{
				// Assigned through the property, so PropertyChanged("DICOMDisplaySettings") is
				// raised on the target.
				DICOMDisplaySettings = source.DICOMDisplaySettings.Clone();
				// When the source has a summary LUT, the cloned settings rebuild theirs from the
				// source's page DIB. Without a source page this step is skipped.
				if (source.DICOMDisplaySettings.DisplaySummaryLUT != null)
				{
					// Recreate summary LUT
					ImGearDIB drivingDIB = (source.Page != null ? source.Page.DIB : null);
					if (drivingDIB != null)
					{
						DICOMDisplaySettings.UpdateDisplaySummaryLUT(drivingDIB);
					}
				}
			}
			// Copying the name keeps an art display recognized by IsThisPageArt after cloning.
			m_displaySettingsUniqueString = source.m_displaySettingsUniqueString;
		}

		/// <summary>
		/// Gets the anti-aliasing options.
		/// </summary>
		public IImGearAntiAlias AntiAliasing
		{
			// Like the properties below, this returns a member of m_defaultLayout, the settings
			// every later draw copies.
			get { return m_defaultLayout.AntiAlias; }
		}

		/// <summary>
		/// Gets the color anti-aliasing options.
		/// </summary>
		public IImGearColorAntiAlias ColorAntiAliasing
		{
			get { return m_defaultLayout.ColorAntiAlias; }
		}

		/// <summary>
		/// Gets the resampling options.
		/// </summary>
		public IImGearResample Resampling
		{
			get { return m_defaultLayout.Resample; }
		}

		/// <summary>
		/// Gets the background options.
		/// </summary>
		public IImGearBackground Background
		{
			get { return m_defaultLayout.Background; }
		}

		/// <summary>
		/// Gets the layout options.
		/// </summary>
		public IImGearLayout Layout
		{
			get { return m_defaultLayout.Layout; }
		}

		/// <summary>
		/// &nbsp;
		/// </summary>
		public ImGearPage Page
		{
			get { return page; }
			set
			{
				if (page != value)
				{
					// Channels are rebuilt only for a non-null page, and PropertyChanged("Page")
					// is raised after that rebuild.
					page = value;
					if (page != null)
						channels = new ImGearDisplayChannels(page.DIB);
					this.OnPropertyChanged("Page");
				}
			}
		}

		/// <summary>
		/// &nbsp;
		/// </summary>
		public ImGearAnnotationPage ARTPage
		{
			get { return artpage; }
			set
			{
				if (artpage != value)
				{
					// The new annotation page is drawn over the page by _DrawBxs from the next
					// draw on.
					artpage = value;
					this.OnPropertyChanged("ARTPage");
				}
			}
		}

		internal ImGearAnnotationPage InternalARTPage
		{
			get { return internalARTPage; }
			set
			{
				if (internalARTPage != value)
				{
					internalARTPage = value;
					this.OnPropertyChanged("InternalARTPage");
				}
			}
		}

		/// <summary>
		///		Gets the display orientation of the page.
		/// </summary>
		public IImGearOrientation Orientation
		{
			// This is the display's own orientation only. Drawing combines it with the page's
			// orientation.
			get { return this.m_defaultLayout.Orientation; }
		}

		/// <summary>
		/// Implements IImGearDisplayObject.InternalUseOnly
		/// </summary>
		/// <returns>This instance.</returns>
		public object InternalUseOnly()
		{
			return this;
		}

        /// <summary>
        /// Draws for the screen with no band buffer: one band covers the whole clip.
        /// </summary>
        public void Draw(IImGearScrollableView pageView, System.Drawing.Graphics graphics)
        {
            this.DrawEx(pageView, graphics, false);
        }

		/// <summary>
		/// Prints with no view, so no off-screen bitmap and no scroll reconciliation are used.
		/// PRINT_BUFFER_SIZE limits the band height; see the band size calculation in _Draw.
		/// </summary>
		public void Print(System.Drawing.Graphics graphics)
		{
			_DrawBxs(null, graphics, true, true, PRINT_BUFFER_SIZE);
		}

		private void SETPRINTFLAGLAYOUT(IImGearScrollableView view, MBB device, bool doPrint)
		{
			// The current value is saved first so RESETPRINTFLAGLAYOUT can put it back. The view
			// and doPrint arguments are not used.
			savedGraphicsPageUnit = device.K;
			device.K = GraphicsUnit.Pixel;
		}

		private void RESETPRINTFLAGLAYOUT(IImGearScrollableView view, MBB device, bool doPrint)
		{
			device.K = savedGraphicsPageUnit;
		}

		private ImGearColorProfile GetPageColorProfile()
		{
			// Only raster pages carry a color profile; any other page type gets null.
			if (page is ImGearRasterPage == false)
				return null;
				    
			return ((ImGearRasterPage)page).ColorProfile;
		}

		/// <summary>
		/// Places the rectangle one band outside its starting edge: above for TOP_LEFT and
		/// TOP_RIGHT, below for the BOTTOM cases, left of it for LEFT_TOP and LEFT_BOTTOM, right of
		/// it otherwise. It returns the shift that _Draw applies once per band. For transposed
		/// orientations an image band runs across the device, so the band height becomes a
		/// horizontal step.
		/// </summary>
		private void _DrawImage_DetermineShift(int bufferHeight, 
			ImGearOrientationModes orientVal, ref ImGearRectangle invalid, 
			ref int Horizontal, ref int Vertical)
		{
			if (orientVal == ImGearOrientationModes.TOP_LEFT || orientVal ==  ImGearOrientationModes.TOP_RIGHT)
				{
					Horizontal = 0;
					Vertical = bufferHeight;
					invalid.Top -= bufferHeight;
					invalid.Bottom = invalid.Top + bufferHeight - 1;
				}
				else if (orientVal == ImGearOrientationModes.BOTTOM_RIGHT || 
					orientVal == ImGearOrientationModes.BOTTOM_LEFT)
				{
					Horizontal = 0;
					Vertical = -bufferHeight;
					invalid.Bottom += bufferHeight;
					invalid.Top = invalid.Bottom - bufferHeight + 1;
				}
				else if (orientVal == ImGearOrientationModes.LEFT_TOP || 
					orientVal == ImGearOrientationModes.LEFT_BOTTOM)
				{
					Horizontal = bufferHeight;
					Vertical = 0; 
					invalid.Left = invalid.Left - bufferHeight;
					invalid.Right = invalid.Left + bufferHeight - 1;
				}
				else
				{
					Horizontal = -bufferHeight;
					Vertical = 0;
					invalid.Right += bufferHeight;
					invalid.Left = invalid.Right - bufferHeight + 1;
				}
		}

		/// <summary>
		/// Draws one page onto the device. When there is no page or the raster DIB is empty, it
		/// only raises scroll notifications and fills the background. Otherwise it builds the
		/// layout and rectangles and paints the background. Vector pages are handed to DrawVector.
		/// Raster pages are rendered in bands of oriented rows; each band is rotated or flipped to
		/// the device and drawn directly or through a buffer. The license calls follow unless
		/// printing.
		/// </summary>
		private void _Draw(IImGearScrollableView pageView, MBB device, bool doPrint, bool useView, int viewBufferSize)
		{
			DisplayLayout layout = new DisplayLayout();
			layout.Init();
			ImGearRectangle drawRect = new ImGearRectangle();
			ImGearRectangle pageDrawRect = new ImGearRectangle();
			ImGearRectangle deviceRect = new ImGearRectangle();
			ImGearRectangle clipRect = new ImGearRectangle();
			ImGearRectangle orientedClipRect = new ImGearRectangle();
			bool isEmptyPage = false;
			// Only raster pages are checked for an empty DIB; other pages go on to the layout.
			if (page is ImGearRasterPage)
			{
				isEmptyPage = page.DIB.IsEmpty();
			}

			if (page != null && !isEmptyPage)
			{
				_Draw_GetCurrentDisplayInformation(page, pageView, null, device, ref layout, false, 0L);
				if (!layout.ClientRectangle.IsEmpty())
				{
					// With useView false the view is not passed. This gives a single pass with no
					// scroll bar updates, and m_scrollInfo is read but not stored.
					_Draw_UpdateRectangles(page, useView ? pageView : null, device, ref layout,
						ref drawRect, ref pageDrawRect, ref deviceRect, ref clipRect, ref orientedClipRect);
					// Copied before the band loop overwrites clipRect, so the license check
					// receives the whole clip area.
					ImGearRectangle restrictionRect = new ImGearRectangle(clipRect);
					if (!drawRect.IsEmpty())
					{
						#region	Page background
						// BEYOND_IMAGE fills the device area around the clip, and UNDER_IMAGE
						// fills the clip itself. Both need the page to report NeedsBackground, and
						// both are drawn before the image.
						if ((m_defaultLayout.Background.Mode & ImGearBackgroundModes.BEYOND_IMAGE) != 0 && page.NeedsBackground())
						{
							_Draw_DrawPageBackground(device, layout, layout.Background.Color, deviceRect, clipRect);
						}
						if ((m_defaultLayout.Background.Mode & ImGearBackgroundModes.UNDER_IMAGE) != 0)
						{
							if (page.NeedsBackground())
							{
								_Draw_DrawWindowBackground(device, layout.Background.Color, clipRect);
							}
						}
						#endregion

						ImGearOrientationModes orientVal;
						// Gives the same combined orientation as the layout's, because
						// _Draw_GetCurrentDisplayInformation combined the same two values.
						ImGearOrientation resultOrientation = ImGearOrientation.Combine(m_defaultLayout.Orientation, page.Orientation);
						orientVal = resultOrientation.Value;

						// A page counts as vector when its class derives from ImGearVectorPage,
						// directly or further down.
						if (page.GetType().BaseType == typeof(ImGearVectorPage)
							|| typeof(ImGearVectorPage).IsAssignableFrom(page.GetType()))
						{
							#region Vector page drawing
							// The vector renderer gets the device-space page rectangle and the
							// combined orientation and does its own rotation.
							VectorParams _Params = new VectorParams(device, pageDrawRect, orientVal);

							if ((pageView != null) && useView)
							{
								_Params.ClipRectangle.Left = 0;
								_Params.ClipRectangle.Top = 0;
								// With a view, the clip covers the view's client area from the
								// origin and the layout's background color is used. A view that is
								// a WinForms Control also passes its window handle.
								_Params.ClipRectangle.Right = pageView.ClientRectangle.Right + 1;
								_Params.ClipRectangle.Bottom = pageView.ClientRectangle.Bottom + 1;
								_Params.BackgroundRed = layout.Background.Color.Red;
								_Params.BackgroundGreen = layout.Background.Color.Green;
								_Params.BackgroundBlue = layout.Background.Color.Blue;
								_Params.UseBackground = layout.Background.Mode != ImGearBackgroundModes.NONE;

								if (pageView is System.Windows.Forms.Control)
								{
									System.Windows.Forms.Control controlView = (System.Windows.Forms.Control)pageView;
									_Params.WindowHandle = controlView.Handle;
								}
							}
							else
							{
								// Without a view, the clip is the reference rectangle and the
								// background is white.
								_Params.ClipRectangle.Left = layout.ReferenceRectangle.Left;
								_Params.ClipRectangle.Top = layout.ReferenceRectangle.Top;
								_Params.ClipRectangle.Right = layout.ReferenceRectangle.Right;
								_Params.ClipRectangle.Bottom = layout.ReferenceRectangle.Bottom;
								_Params.BackgroundRed = 0xff;
								_Params.BackgroundGreen = 0xff;
								_Params.BackgroundBlue = 0xff;
							}
							((ImGearVectorPage)page).DrawVector(_Params);
							#endregion
						}
						else
						{
							#region Raster page drawing
							ImGearRectangle imageRect = new ImGearRectangle(layout.ImageRectangle);
							// Recorded before the loop changes clipRect. _DrawBxs later gives this
							// area to the annotation pages.
							drawnImageBounds = clipRect;
							ImGearRectangle destRect = new ImGearRectangle(clipRect);
							// invalid moves through the oriented clip one band at a time, and
							// saved_bottom marks where the loop stops.
							ImGearRectangle invalid = new ImGearRectangle(orientedClipRect);
							int saved_bottom = invalid.Bottom;
							int height;
							int sx;
							int sy;
							Bitmap bufferBitmap;
							Graphics bufferGraphics;
							HAB bufferDevice;
							ImGearRectangle localInvalidRect;

							if (viewBufferSize <= 0)
							{
								// A band budget of zero or less draws the whole oriented clip in
								// one band.
								height = orientedClipRect.Height;
							}
							else
							{
								// A zero width would divide by zero below, so nothing is drawn.
								if (orientedClipRect.Width <= 0) { return; }
								int bitsPerPixel = RasterBuffer.CalculateBitsPerPixel(
									page.DIB.ColorSpace
									, page.DIB.ChannelDepths
									, interpolationSelector.GetInterpolationOptions(page.DIB, layout.AntiAlias, layout.ColorAntiAlias)
									, interpolationSelector.GetScaleMode(layout.Resample));
								// Rows per band: the byte budget times 8, divided by the bits per
								// pixel and by the clip width. With Print's 4194304, 24 bits per
								// pixel and a 2000-pixel-wide clip: 33554432 / 24 = 1398101, then
								// / 2000 = 699 rows. The result is clamped to at least 1 and at
								// most the clip height.
								height = viewBufferSize * 8 / bitsPerPixel / orientedClipRect.Width;
								if (height < 1)
								{
									height = 1;
								}
								if (height > orientedClipRect.Height)
								{
									height = orientedClipRect.Height;
								}
							}

							sx = 0;
							sy = 0;
							// Puts invalid one band before the clip's top, so the first offset
							// inside the loop lands on the first band.
							invalid.Top = invalid.Top - height;
							invalid.Bottom = invalid.Top + height - 1;
							_DrawImage_DetermineShift(height, orientVal, ref destRect, ref sx, ref sy);

							bufferBitmap = null;
							bufferGraphics = null;
							bufferDevice = null;
							localInvalidRect = new ImGearRectangle(drawRect);

							renderState.Request = new ImageRenderer.RenderRequest();
							// The request's band covers the oriented clip, moved by drawRect's
							// origin and intersected with a moved copy of drawRect. Band.Height is
							// the band size and Band.Position advances by it after each band.
							renderState.Request.Band.Rectangle = new ImGearRectangle(orientedClipRect);
							renderState.Request.Band.Rectangle.Offset(localInvalidRect.Left, localInvalidRect.Top);
							localInvalidRect.Offset(localInvalidRect.Left, localInvalidRect.Top);
							renderState.Request.Band.Rectangle.Intersect(localInvalidRect);
							renderState.Request.Band.Height = height;

							// Draw the image band by band.
							while (invalid.Bottom < saved_bottom)
							{
								invalid.Offset(0, -height);
								// The last band is trimmed to the clip. With a 1000-row clip and
								// 699-row bands, the second band overshoots by 398 rows and gets a
								// height of 301.
								if (invalid.Bottom > saved_bottom)
								{
									renderState.Request.Band.Height -= invalid.Bottom - saved_bottom;
								}
								destRect.Offset(-sx, -sy);
								clipRect.CopyFrom(destRect);
								orientedClipRect.CopyFrom(invalid);

								renderState.BuildImage(
									page.DIB
									, imageRect
									, drawRect
									, orientedClipRect
									, interpolationSelector.GetInterpolationOptions(page.DIB, layout.AntiAlias, layout.ColorAntiAlias)
									, interpolationSelector.GetScaleMode(layout.Resample)
									, (int)device.L
									, (int)device.M);

								ImGearLUT lut = null;
								if (page is ImGearRasterPage)
								{
									lut = ((ImGearRasterPage)page).DisplaySummaryLUT;
								}
								// The DICOM summary LUT, when present, takes precedence over the
								// raster page's own summary LUT.
								if (m_dicomDisplaySettings != null)
								{
									lut = m_dicomDisplaySettings.DisplaySummaryLUT;
								}

								Bitmap retBitmap = null;
								// On an art display with a 32-bit DIB, an RGBA buffer is built and
								// copied directly into a 32bppArgb bitmap. A null result falls
								// through to the general renderer.
								if (IsThisPageArt() && page.DIB.BitDepth == 32)
								{
									RasterBuffer artImage = ImageRenderer.CreateArtImage(renderState, lut, m_raster_lut, channels);
									if (artImage != null)
									{
										HAB windowDevice = device as HAB;
										retBitmap = ArtDisplayMapping_ArtDisplayToBitmap(artImage, windowDevice != null ? windowDevice.Z() : null);
									}
								}
								if (null == retBitmap)
								{
									retBitmap = ImageRenderer.CreateBitmap(renderState
										, lut
										, m_raster_lut
										, layout.Background.Color
										, channels 
										, GetPageColorProfile());
									// If no bitmap can be produced, _Draw returns at once,
									// skipping the remaining bands and the license calls.
									if (null == retBitmap)
									{
										return;
									}
								}

								// Each band bitmap is disposed once it has been drawn.
								using (retBitmap)
								{
									RotateFlipType flipType = RotateFlipType.RotateNoneFlipNone;
									flipType = mappingRotateFlipType(layout.Orientation.Value);
									// The renderer produces the band in image orientation;
									// RotateFlip turns it to the device orientation before it is
									// drawn.
									retBitmap.RotateFlip(flipType);

									IImGearRGBQuad transparentQuad = null;
									if (page.Transparency != null)
										transparentQuad = page.Transparency.DisplayColor;

									HAB param_Win32Window;
									Graphics difBitmap;
									if (transparentQuad != null)
									{
										ImGearRGBQuad tempQuad = new ImGearRGBQuad(transparentQuad);
										Color transparentColor = Color.FromArgb((int)tempQuad.Red, (int)tempQuad.Green, (int)tempQuad.Blue);

										// The resolution is read before MakeTransparent and set
										// back if it changed, so the band keeps its original scale
										// when drawn.
										float horzRes = retBitmap.HorizontalResolution;
										float vertRes = retBitmap.VerticalResolution;

										retBitmap.MakeTransparent(transparentColor);

										if ((horzRes != retBitmap.HorizontalResolution) || (vertRes != retBitmap.VerticalResolution))
										{
											retBitmap.SetResolution(horzRes, vertRes);
										}
									}
									// _DrawBxs always passes a HAB, so this cast holds on that
									// path.
									param_Win32Window = device as HAB;
									difBitmap = param_Win32Window.Z();

									if (viewBufferSize <= 0)
									{
										// The Graphics clip is limited to the band's device
										// rectangle while the band is drawn and then restored, so
										// a band cannot draw outside its own area.
										Region currentDrawingClip = difBitmap.Clip;
										difBitmap.Clip = new Region(new Rectangle(destRect.Left, destRect.Top, destRect.Width, destRect.Height));
										device.N(retBitmap, clipRect.Left, clipRect.Top);
										difBitmap.Clip = currentDrawingClip;
									}
									else
									{
										int xSize = retBitmap.Width;
										int ySize = retBitmap.Height;
										// The buffer is reused across bands while its height and
										// pixel format match. A trimmed last band, such as 301
										// rows after 699, causes it to be recreated.
										if (bufferBitmap == null || bufferBitmap.Height != ySize || bufferBitmap.PixelFormat != retBitmap.PixelFormat)
										{
											if (bufferBitmap != null)
											{
												bufferBitmap.Dispose();
												bufferGraphics.Dispose();
											}

											bufferBitmap = new Bitmap(xSize, ySize, difBitmap);
											bufferGraphics = Graphics.FromImage(bufferBitmap);

											bufferDevice = new HAB(bufferGraphics, pageView);
											bufferDevice.AB = bufferBitmap;
											bufferDevice.K = param_Win32Window.K;
										}

										_Draw_ViewDrawWindow(pageView, param_Win32Window, bufferBitmap, bufferGraphics, bufferDevice, retBitmap, xSize, ySize, viewBufferSize, clipRect.Left, clipRect.Top, doPrint);
									}
									renderState.Request.Band.Position += height;
								}
							} // End of while loop (to complete the image drawing.

							// The band buffer lives across all bands and is disposed only after
							// the loop.
							if (bufferBitmap != null)
							{
								bufferBitmap.Dispose();
								bufferGraphics.Dispose();
							}
							#endregion
						}

						if (!m_DoPrint)
						{
							// Skipped when m_DoPrint is set. The full clip saved in
							// restrictionRect is passed, not the last band.
							ImGearLicense.NonCommercialVersion(false);
							ImGearLicense.CheckRestrictions(device, restrictionRect, layout.Orientation.Value);
						}
					}
				}
			}
			else	/* Nothing to draw: fill the window background. */ 
			{
				// Nothing to draw: the visible bars are announced again and the client area is
				// filled with the default background color.
				raiseScrollBarNotification(pageView);
				layout.Background.CopyFrom(m_defaultLayout.Background);
				ImGearRectangle backgroundRect = new ImGearRectangle();
				_Draw_GetClientRectangle(pageView, device, false, 0L, ref backgroundRect);
				_Draw_DrawWindowBackground(device, layout.Background.Color, backgroundRect);
			}
		}

		/// <summary>
		/// Copies one rendered band into the buffer and draws both annotation pages onto it,
		/// limited to the band's window area. The buffer is then transferred to the window at xPos,
		/// yPos with a GDI BitBlt.
		/// </summary>
		private void _Draw_ViewDrawWindow(
			IImGearScrollableView pageView
			, HAB param_Win32Window
			, Bitmap bufferBitmap
			, Graphics bufferGraphics
			, HAB bufferDevice
			, Bitmap retBitmap
			, int xSize
			, int ySize
			, int viewBufferSize
			, int xPos
			, int yPos
			, bool doPrint
			)
		{
			bufferGraphics.DrawImage(retBitmap, 0, 0);
			ImGearAnnotationPage annotationDisplay1 = this.artpage;
			ImGearAnnotationPage annotationDisplay2 = this.internalARTPage;
			IntPtr windowHdc, bufferHdc, hBitmap;

			// Draw the annotations on the buffer before transferring it.
			if (annotationDisplay1 != null)
			{
				ImGearRectangle rect = new ImGearRectangle(xPos, yPos, xSize, ySize);
				annotationDisplay1.DrawMarksInRectangle(pageView, this, bufferDevice, param_Win32Window, xPos, yPos, doPrint, null, viewBufferSize, rect);
			}

			if (annotationDisplay2 != null)
			{
				ImGearRectangle rect = new ImGearRectangle(xPos, yPos, xSize, ySize);
				annotationDisplay2.DrawMarksInRectangle(pageView, this, bufferDevice, param_Win32Window, xPos, yPos, doPrint, null, viewBufferSize, rect);
			}

			// Transfer the buffer into the window at "xPos, yPos".
			Graphics localGraphics = param_Win32Window.Z();
			// While an HDC is taken from a Graphics, that Graphics must not be used for GDI+
			// drawing. Both HDCs are therefore released only after the transfer.
			windowHdc = localGraphics.GetHdc();
			bufferHdc = bufferGraphics.GetHdc();
			// GetHbitmap creates a new GDI bitmap each call. It is selected into the buffer's DC
			// for the copy, the old object is selected back, and the new one is deleted.
			hBitmap = bufferBitmap.GetHbitmap();
			IntPtr oldBitmap = Memory_Graphics.SelectObject(bufferHdc, hBitmap);
			Memory_Graphics.BitBlt(windowHdc, xPos, yPos, xSize, ySize, bufferHdc, 0, 0, Memory_Graphics.SRCCOPY);
			Memory_Graphics.SelectObject(bufferHdc, oldBitmap);
			Memory_Graphics.DeleteObject(hBitmap);
			localGraphics.ReleaseHdc(windowHdc);
			bufferGraphics.ReleaseHdc(bufferHdc);
		}

		/// <summary>
		/// Draws in a single band, since -1 means no band buffer, and uses the view for layout and
		/// scroll bars.
		/// </summary>
		public void DrawEx(IImGearScrollableView pageView, System.Drawing.Graphics graphics, bool doPrint)
		{
			_DrawBxs(pageView, graphics, doPrint, true, -1);
		}

		/// <summary>
		/// Chooses the drawing target and wraps _Draw. When annotations exist and a view is given,
		/// drawing goes to an off-screen bitmap of the view's client size that shares the target's
		/// DPI and clip. That bitmap is copied to graphics at 0,0 at the end. Otherwise it draws
		/// straight onto graphics. Annotation pages are drawn after the page so they appear on top.
		/// </summary>
		internal void _DrawBxs(IImGearScrollableView pageView, Graphics graphics, bool doPrint, bool useView, int viewBufferSize)
		{
			HAB memDevice;
			Bitmap memBitmap = null;
			Graphics memGraphics = null;
			if ((this.page != null && this.page.ContainsAnnotations() || (this.artpage != null || this.internalARTPage != null))
				&& pageView != null)
			{
				// Draw into an off-screen bitmap first.
				memBitmap = new Bitmap(pageView.ClientRectangle.Width, pageView.ClientRectangle.Height);
				memBitmap.SetResolution(graphics.DpiX, graphics.DpiY);
				memGraphics = Graphics.FromImage(memBitmap);
				memGraphics.Clip = graphics.Clip;
				memDevice = new HAB(memGraphics, pageView);
				memDevice.AB = memBitmap;
			}
			else
			{
				memDevice = new HAB(graphics, pageView);
			}
			
			// Must be paired with RESETPRINTFLAGLAYOUT below; every path through this method
			// reaches both.
			SETPRINTFLAGLAYOUT(pageView, memDevice, doPrint);
			
			if (doPrint
				&& (pageView == null)
				&& (this.page is ImGearVectorPage))
			{
				// Printing a vector page without a view draws its rendered raster page instead.
				// The vector page is kept in gsPage and put back after _Draw.
				ImGearRasterPage rasterPage = ((ImGearVectorPage)page).GetRenderedPage();
				if (rasterPage != null)
				{
					gsPage = page;
					page = rasterPage;
				}
			}

			_Draw(pageView, memDevice, doPrint, useView, viewBufferSize);

			if (gsPage != null)
			{
				page = gsPage;
				gsPage = null;
			}
			ImGearAnnotationPage annotationDisplay1 = this.artpage;
			ImGearAnnotationPage annotationDisplay2 = this.internalARTPage;
			if (annotationDisplay1 != null)
			{
				// drawnImageBounds comes from the raster branch of _Draw, so the marks are
				// positioned against the area the image was drawn into.
				annotationDisplay1.DrawMarks(pageView, this, memDevice, drawnImageBounds.Left, drawnImageBounds.Top, drawnImageBounds.Width, drawnImageBounds.Height, doPrint, null, viewBufferSize);
			}

			if (annotationDisplay2 != null)
			{
				annotationDisplay2.DrawMarks(pageView, this, memDevice, drawnImageBounds.Left, drawnImageBounds.Top, drawnImageBounds.Width, drawnImageBounds.Height, doPrint, null, viewBufferSize);
			}

			RESETPRINTFLAGLAYOUT(pageView, memDevice, doPrint);

			if (memBitmap != null)
			{
				graphics.DrawImage(memBitmap, 0, 0);
				memGraphics.Dispose();
				memBitmap.Dispose();
			}
		}
        
        /// <summary>
        /// The fixed flags are always copied. Values are applied only when positive and are capped
        /// at MAX_ZOOM_VALUE, so a zero keeps the previous zoom. PageZoomed is raised in every
        /// case.
        /// </summary>
        public void UpdateZoomFrom(ImGearZoomInfo zoomInfo)
		{
                m_defaultLayout.HorizontalZoom.Fixed = zoomInfo.Horizontal.Fixed;
                m_defaultLayout.VerticalZoom.Fixed = zoomInfo.Vertical.Fixed;

                if (zoomInfo.Horizontal.Value > 0.0)
                    m_defaultLayout.HorizontalZoom.Value =
                        Math.Min(MAX_ZOOM_VALUE, zoomInfo.Horizontal.Value);
                if (zoomInfo.Vertical.Value > 0.0)
                    m_defaultLayout.VerticalZoom.Value =
                        Math.Min(MAX_ZOOM_VALUE, zoomInfo.Vertical.Value);

                OnPageZoomed(EventArgs.Empty);
		}

        /// <summary>
        /// Without a page or a view this returns the stored zoom values. Otherwise it returns the
        /// effective scale of the current layout, so a fit-to-width page with an 800-pixel client
        /// and a 1000-pixel image reports 0.8.
        /// </summary>
        public ImGearZoomInfo GetZoomInfo(IImGearScrollableView pageView)
		{
            double hValue = 1.0;
            double vValue = 1.0;

            if ((this.page == null) || (pageView == null))
            {
                hValue = this.m_defaultLayout.HorizontalZoom.Value;
                vValue = this.m_defaultLayout.VerticalZoom.Value;
            }
            else
			{
                _Draw_GetZoomValue(this.page, pageView, ref hValue, ref vValue);
			}

            return new ImGearZoomInfo(
                hValue,
                vValue,
                m_defaultLayout.HorizontalZoom.Fixed,
                m_defaultLayout.VerticalZoom.Fixed);
		}

		/// <summary>
		///		Zooms and scrolls the page so that the given device rectangle fills the view.
		/// </summary>
		public void ZoomToRectangle(IImGearScrollableView pageView, ImGearRectangle rect)
		{
   			// The corners are converted to image coordinates before auto-fit is switched on, then
   			// back to device coordinates under the new layout. The zoom is then computed on where
   			// that rectangle now lies.
   			ImGearPoint[] apos = new ImGearPoint[2];
            apos[0].X = rect.Left;
            apos[0].Y = rect.Top;
            apos[1].X = rect.Right;
            apos[1].Y = rect.Bottom;

			_Draw_ConvertDeviceToImage(pageView, null, apos);

			_DrawBxs_RedrawImages(page, DisplayCommand.Zoom,
                null, null, null,          // Cannot use any rectangles
                ImGearFitModes.FIT_TO_DEVICE,
                ImGearAlignmentHModes.LEFT, ImGearAlignmentVModes.TOP,
                true,
                0.0);
			_Draw_ConvertImageToDevice(pageView, null, apos);

            ImGearRectangle imgRect = new ImGearRectangle();
            imgRect.Left = apos[0].X;
            imgRect.Top = apos[0].Y;
            imgRect.Right = apos[1].X;
            imgRect.Bottom = apos[1].Y;
			double hZoomFactor = 0.0;
			double vZoomFactor = 0.0;
			_Draw_ZoomToRectangle(pageView, imgRect, ref hZoomFactor, ref vZoomFactor);

			OnPageZoomed(EventArgs.Empty);
		}

		/// <summary>
		/// Only the Zoom command has an effect. It writes AutoFitMode.Fixed back to the defaults
		/// when it changes; the rectangle, fit, alignment and zoom arguments are not used.
		/// </summary>
		private void _DrawBxs_RedrawImages(
			ImGearPage pPgObj,
			DisplayCommand command,
			IImGearRectangle pWndRect,
			IImGearRectangle pDstImgRect,
			IImGearRectangle pSrcImgRect,
			ImGearFitModes fitMode,
			ImGearAlignmentHModes halign,
			ImGearAlignmentVModes valign,
			bool bJustify,
			double dZoomFactor)
		{
			bool justifyAllowed = true;
			DisplayLayout layout = new DisplayLayout();
			layout.Init();
			bool changed = false;
			layout.CopyFrom(ref m_defaultLayout);
			if (command == DisplayCommand.Zoom)
			{
				if (!bJustify || bJustify == justifyAllowed)
				{
					if (bJustify != layout.AutoFitMode.Fixed)
					{
						layout.AutoFitMode.Fixed = bJustify;
						changed = true;
					}
				}
			}
			if (changed)
			{
				m_defaultLayout.CopyFrom(ref layout);
			}
		}

		/// <summary>
		///		Gets the current scroll information for the view.
		/// </summary>
		public ImGearScrollInfo GetScrollInfo(IImGearScrollableView pageView)
		{
			// Without a page the default scroll state is returned. The result is computed fresh
			// and not stored.
			ImGearScrollInfo scrollInfo = new ImGearScrollInfo();
			scrollInfo.InitToDefault();
			if (page != null)
			{
				DisplayLayout layout = new DisplayLayout();
				layout.Init();
				if (_Draw_GetCurrentDisplayInformation(page, pageView, null, null, ref layout, false, 0L))
				{
					_Draw_GetScrollInfo(page, ref layout, ref scrollInfo);
				}
			}
			return scrollInfo;
		}

		/// <summary>
		///		Applies scroll modes, pages and positions from the given scroll information.
		/// </summary>
		public void UpdateScrollFrom(IImGearScrollableView pageView, ImGearScrollInfo scrollInfo)
		{
			DisplayLayout layout = new DisplayLayout();
			layout.Init();
			DisplayLayout newLayout = new DisplayLayout();
			newLayout.Init();
			ImGearScrollInfo curScrollInfo = new ImGearScrollInfo();
			curScrollInfo.InitToDefault();
			newLayout.CopyFrom(ref m_defaultLayout);
			_Draw_GetCurrentDisplayInformation(page, pageView, null, null, ref layout, false, 0L);
			_Draw_GetScrollInfo(page, ref layout, ref curScrollInfo);
			newLayout.HorizontalScroll = scrollInfo.Horizontal.Mode;
			newLayout.VerticalScroll = scrollInfo.Vertical.Mode;
			curScrollInfo.Horizontal.Page = scrollInfo.Horizontal.Page;
			curScrollInfo.Vertical.Page = scrollInfo.Vertical.Page;
			curScrollInfo.Horizontal.Mode = scrollInfo.Horizontal.Mode;
			curScrollInfo.Vertical.Mode = scrollInfo.Vertical.Mode;
			m_scrollInfo = curScrollInfo;
			m_defaultLayout.CopyFrom(ref newLayout);
			if (curScrollInfo.Horizontal.Pos != scrollInfo.Horizontal.Pos || curScrollInfo.Vertical.Pos != scrollInfo.Vertical.Pos)
			{
				ScrollTo(pageView, scrollInfo.Horizontal.Pos, scrollInfo.Vertical.Pos);
			}
		}

		/// <summary>
		///		Scrolls the page to the given position, limited to the scroll ranges.
		/// </summary>
		public ImGearScrollInfo ScrollTo(IImGearScrollableView pageView, int positionX, int positionY)
		{
			DisplayLayout layout = new DisplayLayout();
			layout.Init();
			ImGearScrollInfo curScrollInfo = new ImGearScrollInfo();
			ImGearScrollInfo newScrollInfo = new ImGearScrollInfo();
			if (page != null)
			{
				_Draw_GetCurrentDisplayInformation(page, pageView, null, null, ref layout, false, 0L);
				_Draw_GetScrollInfo(page, ref layout, ref curScrollInfo);
				newScrollInfo = curScrollInfo;
				newScrollInfo.Horizontal.Pos = Math.Min(Math.Max(positionX, curScrollInfo.Horizontal.Min), curScrollInfo.Horizontal.Max);
				newScrollInfo.Vertical.Pos = Math.Min(Math.Max(positionY, curScrollInfo.Vertical.Min), curScrollInfo.Vertical.Max);
				m_scrollInfo = newScrollInfo;
			}
			return newScrollInfo;
		}

		/// <summary>
		///		Handles a scroll bar change of the view.
		/// </summary>
		public void HandleScroll(IImGearScrollableView pageView, ImGearScrollBarType scrollBarType, int scrollValue)
		{
			if (page != null)
			{
				ImGearScrollInfo newScrollInfo = new ImGearScrollInfo();
				newScrollInfo.InitToDefault();
				DisplayLayout layout = new DisplayLayout();
				layout.Init();
				if (_Draw_GetCurrentDisplayInformation(page, pageView, null, null, ref layout, false, 0L))
				{
					_Draw_HandleScroll(page, pageView, scrollBarType, scrollValue, ref layout, ref newScrollInfo);
				}
			}
		}

		/// <summary>
		///		Updates the visibility of the scroll bars of the view.
		/// </summary>
		public void HandleUpdate(IImGearScrollableView pageView)
		{
			ImGearScrollInfo scrollInfo = GetScrollInfo(pageView);
			ImGearScrollBarModes hScrollMode = scrollInfo.Horizontal.Mode;
			ImGearScrollBarModes vScrollMode = scrollInfo.Vertical.Mode;
			long flags = 0;
			long flags2 = 0;
			if (pageView.IsScrollBarVisible(ImGearScrollBarType.HORIZONTAL)) flags |= 0x01;
			if (pageView.IsScrollBarVisible(ImGearScrollBarType.VERTICAL)) flags |= 0x02;
			flags2 = flags;

			if (scrollInfo.Horizontal.Max - scrollInfo.Horizontal.Min != 0)
			{
				if ((hScrollMode & ImGearScrollBarModes.SCROLLBAR_DISABLE) == 0)
				{
					flags2 |= 0x01;
				}
			}
			else if ((hScrollMode & ImGearScrollBarModes.SCROLLBAR_ENABLE) != 0)
			{
				flags2 |= 0x01;
			}
			else if ((hScrollMode & ImGearScrollBarModes.SCROLLBAR_DISABLE) == 0)
			{
				flags2 &= ~0x01;
			}

			if (scrollInfo.Vertical.Max - scrollInfo.Vertical.Min != 0)
			{
				if ((vScrollMode & ImGearScrollBarModes.SCROLLBAR_DISABLE) == 0)
				{
					flags2 |= 0x02;
				}
			}
			else if ((vScrollMode & ImGearScrollBarModes.SCROLLBAR_ENABLE) != 0)
			{
				flags2 |= 0x02;
			}
			else if ((vScrollMode & ImGearScrollBarModes.SCROLLBAR_DISABLE) == 0)
			{
				flags2 &= ~0x02;
			}

			if (Page != null)
			{
				// Before a bar is hidden, the layout is recomputed with the client area resized
				// for the new bar set, and any bar whose content still overflows is switched back
				// on.
				if ((flags & 0x01) != 0 && (flags2 & 0x01) == 0
					|| (flags & 0x02) != 0 && (flags2 & 0x02) == 0)
				{
					DisplayLayout layout = new DisplayLayout();
					layout.Init();
					ImGearScrollInfo newScrollInfo = scrollInfo;
					ImGearScrollInfo orientedScrollInfo = scrollInfo;
					ImGearRectangle drawRect = new ImGearRectangle();
					ImGearRectangle refRect = new ImGearRectangle();
					double hZoomFactor, vZoomFactor;
					hZoomFactor = vZoomFactor = 0.0;
					ImGearRectangle pageRect = new ImGearRectangle();
					ImGearRectangle clipRect = new ImGearRectangle();
					clipRect.Empty();

					_Draw_GetCurrentDisplayInformation(Page, pageView, null, null, ref layout, true, flags2);
					refRect = new ImGearRectangle(layout.ReferenceRectangle);
					_Draw_OrientLayout(ref layout, refRect, null, ref orientedScrollInfo);
					_Draw_ComputeAndSetScrollbars(Page
						, layout.DoPrint
						, layout.ImageRectangle
						, layout.ReferenceRectangle
						, ref clipRect
						, layout.FitMode
						, layout.HorizontalAlignment
						, layout.VerticalAlignment
						, layout.AutoFitMode.Fixed
						, layout.AutoFitMode.Value
						, layout.HorizontalZoom.Fixed
						, layout.VerticalZoom.Fixed
						, layout.HorizontalZoom.Value
						, layout.VerticalZoom.Value
						, orientedScrollInfo
						, ref drawRect
						, ref pageRect
						, ref hZoomFactor
						, ref vZoomFactor);
					untranslateRectangle(layout.Orientation.Value, refRect, ref drawRect);
					_Draw_ComputeScrollInfo(layout.ClientRectangle, drawRect, ref newScrollInfo);

					if (newScrollInfo.Horizontal.Max - newScrollInfo.Horizontal.Min != 0
						&& (hScrollMode & ImGearScrollBarModes.SCROLLBAR_DISABLE) == 0)
					{
						flags2 |= 0x01;
					}
					if (newScrollInfo.Vertical.Max - newScrollInfo.Vertical.Min != 0
						&& (vScrollMode & ImGearScrollBarModes.SCROLLBAR_DISABLE) == 0)
					{
						flags2 |= 0x02;
					}
				}
			}

			if ((flags & 0x01) != (flags2 & 0x01))
			{
				_Draw_SetScrollbarVisible(pageView, ScrollBarSide.Horizontal, (flags2 & 0x01) != 0);
			}
			if ((flags & 0x02) != (flags2 & 0x02))
			{
				_Draw_SetScrollbarVisible(pageView, ScrollBarSide.Vertical, (flags2 & 0x02) != 0);
			}
		}

		/// <summary>
		///		Converts an array of ImGearPoint or ImGearDoublePoint between image and device coordinates.
		/// </summary>
		public void ConvertCoordinates(IImGearScrollableView pageView, System.Drawing.Graphics graphics, ImGearCoordConvModes mode, System.Array array)
		{
			if (array is ImGearPoint[] || array is ImGearDoublePoint[])
			{
				HAB device = new HAB(graphics, pageView);
				if (mode == ImGearCoordConvModes.IMAGE_TO_DEVICE)
				{
					_Draw_ConvertImageToDevice(pageView, device, array);
				}
				else if (mode == ImGearCoordConvModes.DEVICE_TO_IMAGE)
				{
					_Draw_ConvertDeviceToImage(pageView, device, array);
				}
			}
		}

		/// <summary>
		/// Scales a size by drawn size over image size, rounded half up. With a 1000-pixel image
		/// drawn 500 wide, a width of 15 becomes 8. Without a page the size is returned unchanged.
		/// </summary>
		internal System.Drawing.Size ConvertSize(IImGearScrollableView pageView, System.Drawing.Graphics graphics, ImGearCoordConvModes mode, IImGearSize size)
		{
			System.Drawing.Size result = new System.Drawing.Size(size.Width, size.Height);
			if (page == null)
			{
				return result;
			}
			HAB device = new HAB(graphics, pageView);
			DisplayLayout layout = new DisplayLayout();
			layout.Init();
			if (_Draw_GetCurrentDisplayInformation(page, pageView, null, device, ref layout, false, 0L))
			{
				ImGearRectangle drawRect = new ImGearRectangle();
				ImGearRectangle pageDrawRect = new ImGearRectangle();
				ImGearRectangle deviceRect = new ImGearRectangle();
				ImGearRectangle clipRect = new ImGearRectangle();
				ImGearRectangle pageRect = new ImGearRectangle();
				_Draw_UpdateRectangles(page, pageView, device, ref layout, ref drawRect, ref pageDrawRect, ref deviceRect, ref clipRect, ref pageRect);
				double xScale = (double)drawRect.Width / (double)layout.ImageRectangle.Width;
				double yScale = (double)drawRect.Height / (double)layout.ImageRectangle.Height;
				result.Width = (int)(xScale * size.Width + 0.5);
				result.Height = (int)(yScale * size.Height + 0.5);
			}
			return result;
		}

		/// <summary>
		///		Converts an array of ImGearPoint or ImGearDoublePoint between image and device coordinates.
		/// </summary>
		public void ConvertCoordinates(IImGearScrollableView pageView, ImGearCoordConvModes mode, System.Array array)
		{
			if (array is ImGearPoint[] || array is ImGearDoublePoint[])
			{
				// Same as the overload above, but the device is built with a null Graphics;
				// conversion relies on the view's client rectangle.
				HAB device = new HAB(null, pageView);
				if (mode == ImGearCoordConvModes.IMAGE_TO_DEVICE)
				{
					_Draw_ConvertImageToDevice(pageView, device, array);
				}
				else if (mode == ImGearCoordConvModes.DEVICE_TO_IMAGE)
				{
					_Draw_ConvertDeviceToImage(pageView, device, array);
				}
			}
		}

		/// <summary>
		/// Converts against a device the caller already has, instead of creating one from a
		/// Graphics.
		/// </summary>
		internal void ConvertDeviceCoordinates(IImGearScrollableView pageView, MBB device, ImGearCoordConvModes mode, System.Array array)
		{
			if (array is ImGearPoint[] || array is ImGearDoublePoint[])
			{
				if (mode == ImGearCoordConvModes.IMAGE_TO_DEVICE)
				{
					_Draw_ConvertImageToDevice(pageView, device, array);
				}
				else if (mode == ImGearCoordConvModes.DEVICE_TO_IMAGE)
				{
					_Draw_ConvertDeviceToImage(pageView, device, array);
				}
			}
		}

		/// <summary>
		/// With no page the points are left unchanged. Otherwise the full rectangle pipeline runs
		/// first, so the conversion matches what the last draw produced for the same state.
		/// </summary>
		internal void _Draw_ConvertDeviceToImage(IImGearScrollableView pageView, MBB device, System.Array points)
		{
			DisplayLayout layout = new DisplayLayout();
			layout.Init();
			if (page != null)
			{
				if (_Draw_GetCurrentDisplayInformation(page, pageView, null, device, ref layout, false, 0L))
				{
					_Draw_DeviceToImagePoints(pageView, device, ref layout, points);
				}
			}
		}

		internal void _Draw_ConvertImageToDevice(IImGearScrollableView pageView, MBB device, System.Array points)
		{
			DisplayLayout layout = new DisplayLayout();
			layout.Init();
			if (page != null)
			{
				if (_Draw_GetCurrentDisplayInformation(page, pageView, null, device, ref layout, false, 0L))
				{
					_Draw_ImageToDevicePoints(pageView, device, ref layout, points);
				}
			}
		}

		/// <summary>
		/// Builds a working layout from the defaults and computes the zoom and scroll that make
		/// rect fill the client area.
		/// </summary>
		private void _Draw_ZoomToRectangle(IImGearScrollableView pageView, IImGearRectangle rect, ref double hZoomFactor, ref double vZoomFactor)
		{
			DisplayLayout layout = new DisplayLayout();
			layout.Init();
			if (_Draw_GetCurrentDisplayInformation(page, pageView, null, null, ref layout, false, 0L))
			{
				_Draw_ComputeZoomToRectangle(page, pageView, ref layout, rect, ref hZoomFactor, ref vZoomFactor);
			}
		}

		/// <summary>
		/// Sets a fixed zoom and a scroll position so the device rectangle rect fills the client
		/// area. The current zoom, page width over image width, is multiplied by the client-to-rect
		/// ratio. With auto-fit fixed, one scale is used for both axes and the leftover space is
		/// subtracted from the other scroll position. Example: client 1000 x 800 and rect 200 x 100
		/// give 0.125 &lt; 0.2, so hScale is 5; a current zoom of 0.5 becomes 2.5.
		/// </summary>
		private void _Draw_ComputeZoomToRectangle(
			ImGearPage page
			, IImGearScrollableView pageView
			, ref DisplayLayout layout
			, IImGearRectangle rect
			, ref double hZoomFactor
			, ref double vZoomFactor)
		{
			ImGearRectangle drawRect = new ImGearRectangle();
			ImGearRectangle pageDrawRect = new ImGearRectangle();
			ImGearRectangle deviceRect = new ImGearRectangle();
			ImGearRectangle clipRect = new ImGearRectangle();
			ImGearRectangle pageRect = new ImGearRectangle();
			ImGearRectangle imageRect = new ImGearRectangle();
			ImGearRectangle refRect = new ImGearRectangle();
			double hZoom, vZoom, hScale, vScale;
			int scrollX, scrollY;
			ImGearScrollInfo scrollInfo = new ImGearScrollInfo();
			scrollInfo.InitToDefault();

			// No device is passed, so the device and clip rectangles are empty; only the draw
			// rectangles are used.
			_Draw_UpdateRectangles(page, pageView, null, ref layout, ref drawRect, ref pageDrawRect, ref deviceRect, ref clipRect, ref pageRect);
			imageRect.CopyFrom(layout.ImageRectangle);
			refRect.CopyFrom(layout.ReferenceRectangle);
			// Translating gives the image rectangle the same axis order as the device-space page
			// rectangle, so width is divided by width even for transposed orientations.
			translateRectangle(layout.Orientation.Value, refRect, ref imageRect);
			if (layout.AutoFitMode.Fixed)
			{
				// Keep the aspect ratio; fit the rectangle in the limiting direction.
				if ((double)rect.Height / (double)layout.ClientRectangle.Height < (double)rect.Width / (double)layout.ClientRectangle.Width)
				{
					hScale = (double)layout.ClientRectangle.Width / (double)rect.Width;
					hZoom = (double)pageDrawRect.Width / (double)imageRect.Width * hScale;
					vZoom = (double)pageDrawRect.Height / (double)imageRect.Height * hScale;
					scrollX = (int)((rect.Left - pageDrawRect.Left) * hScale);
					scrollY = (int)((rect.Top - pageDrawRect.Top) * hScale - (layout.ClientRectangle.Height - rect.Height * hScale));
				}
				else
				{
					vScale = (double)layout.ClientRectangle.Height / (double)rect.Height;
					vZoom = (double)pageDrawRect.Height / (double)imageRect.Height * vScale;
					hZoom = (double)pageDrawRect.Width / (double)imageRect.Width * vScale;
					scrollY = (int)((rect.Top - pageDrawRect.Top) * vScale);
					scrollX = (int)((rect.Left - pageDrawRect.Left) * vScale - (layout.ClientRectangle.Width - rect.Width * vScale));
				}
			}
			else
			{
				hZoom = (double)pageDrawRect.Width / (double)imageRect.Width * ((double)layout.ClientRectangle.Width / (double)rect.Width);
				vZoom = (double)pageDrawRect.Height / (double)imageRect.Height * ((double)layout.ClientRectangle.Height / (double)rect.Height);
				hScale = (double)layout.ClientRectangle.Width / (double)rect.Width;
				vScale = (double)layout.ClientRectangle.Height / (double)rect.Height;
				scrollX = (int)((rect.Left - pageDrawRect.Left) * hScale);
				scrollY = (int)((rect.Top - pageDrawRect.Top) * vScale);
			}

			ImGearZoomInfo zoomInfo = new ImGearZoomInfo();
			zoomInfo.InitToDefault();
			zoomInfo.Horizontal.Fixed = true;
			zoomInfo.Horizontal.Value = hZoom;
			zoomInfo.Vertical.Fixed = true;
			zoomInfo.Vertical.Value = vZoom;
			// UpdateZoomFrom caps each value at MAX_ZOOM_VALUE and raises PageZoomed;
			// ZoomToRectangle raises it once more afterwards.
			UpdateZoomFrom(zoomInfo);

			scrollInfo = GetScrollInfo(pageView);
			// The scroll positions are taken relative to the new Min, which reflects the zoom just
			// applied, and are then applied through UpdateScrollFrom, which clamps them.
			scrollInfo.Horizontal.Pos = scrollInfo.Horizontal.Min + scrollX;
			scrollInfo.Vertical.Pos = scrollInfo.Vertical.Min + scrollY;
			UpdateScrollFrom(pageView, scrollInfo);

			hZoomFactor = hZoom;
			vZoomFactor = vZoom;
		}

		/// <summary>
		/// Each point is translated to oriented space, measured from the draw rectangle's corner,
		/// scaled by image size over drawn size, and shifted by the image rectangle's origin.
		/// Example: a 1000-pixel image drawn 500 wide gives a scale of 2, so device x 250 with
		/// drawRect.Left 50 maps to 400 plus the image left edge. Double points are truncated to
		/// integers first.
		/// </summary>
		private void _Draw_DeviceToImagePoints(IImGearScrollableView pageView, MBB device, ref DisplayLayout layout, System.Array array)
		{
			int index;
			double xScale, yScale;
			ImGearRectangle drawRect = new ImGearRectangle();
			ImGearRectangle pageDrawRect = new ImGearRectangle();
			ImGearRectangle deviceRect = new ImGearRectangle();
			ImGearRectangle clipRect = new ImGearRectangle();
			ImGearRectangle pageRect = new ImGearRectangle();
			ImGearRectangle refRect = new ImGearRectangle();
			ImGearPoint[] points = null;
			ImGearDoublePoint[] doublePoints = null;
			bool isDouble = false;
			if (array is ImGearPoint[])
			{
				points = (ImGearPoint[])array;
			}
			else if (array is ImGearDoublePoint[])
			{
				doublePoints = (ImGearDoublePoint[])array;
				isDouble = true;
			}
			else
			{
				// Reached only through the internal callers; the public conversions filter array
				// types before getting here.
				ImGearException.ThrowError(ImGearErrorCodes.PARAMETER_HAS_INVALID_VALUE,
					"Unsupported point array type: " + typeof(System.Array).ToString() + ".");
			}

			_Draw_UpdateRectangles(page, pageView, device, ref layout, ref drawRect, ref pageDrawRect, ref deviceRect, ref clipRect, ref pageRect);
			refRect.CopyFrom(layout.ReferenceRectangle);
			xScale = (double)layout.ImageRectangle.Width / (double)drawRect.Width;
			yScale = (double)layout.ImageRectangle.Height / (double)drawRect.Height;
			for (index = 0; index < array.GetLength(0); index++)
			{
				ImGearPoint point = isDouble
					? new ImGearPoint((int)doublePoints[index].X, (int)doublePoints[index].Y)
					: points[index];
				point = TranslatePoint(layout.Orientation.Value, point, refRect);
				double x = (point.X - drawRect.Left) * xScale;
				double y = (point.Y - drawRect.Top) * yScale;
				// Positive values truncate toward zero; other values have 1 subtracted before
				// truncation. So 3.7 gives 3 and -1.5 gives -2.
				double xRound = x > 0.0 ? 0 : -1;
				double yRound = y > 0.0 ? 0 : -1;
				if (isDouble)
				{
					doublePoints[index].X = (int)(x + xRound) + layout.ImageRectangle.Left;
					doublePoints[index].Y = (int)(y + yRound) + layout.ImageRectangle.Top;
				}
				else
				{
					points[index].X = (int)(x + xRound) + layout.ImageRectangle.Left;
					points[index].Y = (int)(y + yRound) + layout.ImageRectangle.Top;
				}
			}
		}

		/// <summary>
		/// Reverse of _Draw_DeviceToImagePoints. Each point is offset from the image origin, scaled
		/// by drawn size over image size and placed relative to the draw rectangle. It is then
		/// mapped from oriented space back to the device with UntranslatePoint.
		/// </summary>
		private void _Draw_ImageToDevicePoints(IImGearScrollableView pageView, MBB device, ref DisplayLayout layout, System.Array array)
		{
			int index;
			double xScale, yScale;
			ImGearRectangle drawRect = new ImGearRectangle();
			ImGearRectangle pageDrawRect = new ImGearRectangle();
			ImGearRectangle deviceRect = new ImGearRectangle();
			ImGearRectangle clipRect = new ImGearRectangle();
			ImGearRectangle pageRect = new ImGearRectangle();
			ImGearRectangle imageRect = new ImGearRectangle();
			ImGearRectangle refRect = new ImGearRectangle();
			ImGearPoint[] points = null;
			ImGearDoublePoint[] doublePoints = null;
			bool isDouble = false;
			if (array is ImGearPoint[])
			{
				points = (ImGearPoint[])array;
			}
			else if (array is ImGearDoublePoint[])
			{
				doublePoints = (ImGearDoublePoint[])array;
				isDouble = true;
			}
			else
			{
				ImGearException.ThrowError(ImGearErrorCodes.PARAMETER_HAS_INVALID_VALUE,
					"Unsupported point array type: " + typeof(System.Array).ToString() + ".");
			}

			_Draw_UpdateRectangles(page, pageView, device, ref layout, ref drawRect, ref pageDrawRect, ref deviceRect, ref clipRect, ref pageRect);
			imageRect.CopyFrom(layout.ImageRectangle);
			refRect.CopyFrom(layout.ReferenceRectangle);
			xScale = (double)drawRect.Width / (double)imageRect.Width;
			yScale = (double)drawRect.Height / (double)imageRect.Height;
			ImGearPoint point = new ImGearPoint();
			for (index = 0; index < array.GetLength(0); index++)
			{
				double x, y;
				if (isDouble)
				{
					x = ((int)doublePoints[index].X - imageRect.Left) * xScale;
					y = ((int)doublePoints[index].Y - imageRect.Top) * yScale;
				}
				else
				{
					x = (points[index].X - imageRect.Left) * xScale;
					y = (points[index].Y - imageRect.Top) * yScale;
				}
				double xRound = x > 0.0 ? 0 : -1;
				double yRound = y > 0.0 ? 0 : -1;
				point.X = (int)(x + xRound) + drawRect.Left;
				point.Y = (int)(y + yRound) + drawRect.Top;
				point = UntranslatePoint(layout.Orientation.Value, point, refRect);
				if (isDouble)
				{
					doublePoints[index] = new ImGearDoublePoint((double)point.X, (double)point.Y);
				}
				else
				{
					points[index] = point;
				}
			}
		}

		/// <summary>
		/// Handles only Rgba32RasterBuffer and returns null for any other buffer, which sends _Draw
		/// to the general renderer. The bitmap takes the target's DPI when a Graphics is available.
		/// </summary>
		private Bitmap ArtDisplayMapping_ArtDisplayToBitmap(RasterBuffer image, Graphics graphics)
		{
			if (image is Rgba32RasterBuffer)
			{
				Bitmap bitmap = new Bitmap(image.Width, image.Height, PixelFormat.Format32bppArgb);
				if (graphics != null)
				{
					bitmap.SetResolution(graphics.DpiX, graphics.DpiY);
				}
				BitmapData bitmapData = bitmap.LockBits(
					new Rectangle(0, 0, image.Width, image.Height),
					ImageLockMode.WriteOnly,
					PixelFormat.Format32bppArgb);
				try
				{
					// Copies image.Length elements from image.Data to Scan0 in one block. The
					// buffer's rows must therefore match the bitmap's stride and pixel layout.
					Marshal.Copy(image.Data, 0, bitmapData.Scan0, image.Length);
				}
				finally
				{
					// Unlocking in finally keeps the bitmap usable even when the copy throws.
					bitmap.UnlockBits(bitmapData);
				}
				return bitmap;
			}
			return null;
		}
		
		/// <summary>
		/// Raised when the display LUT of this object has been changed.
		/// </summary>
		public event System.EventHandler LUTUpdated;

		/// <summary>
		///		Called when a LUTUpdated event is raised.
		/// </summary>
		/// <param name="e">The event data.</param>
		protected void OnLUTUpdated(EventArgs e)
		{
			if (this.LUTUpdated != null)
			{
				// Raised at the end of UpdateLUT on every call, after any PropertyChanged events
				// for the contrast values.
				LUTUpdated(this, e);
			}
		}

		/// <summary>
		///		Raised when the page is zoomed.
		/// </summary>
		public event System.EventHandler PageZoomed;

		/// <summary>
		///		Called when the page is zoomed.
		/// </summary>
        /// <param name="e">The event data.</param>
		protected void OnPageZoomed(EventArgs e)
		{
			if (this.PageZoomed != null)
			{
				// Raised by UpdateZoomFrom and ZoomToRectangle, so a single ZoomToRectangle call
				// raises it twice.
				PageZoomed(this, e);
			}
		}

		/// <summary>
		///		Raised when the page is scrolled.
		/// </summary>
		[Obsolete("Use the ScrollChanged event instead.")]
		public event System.EventHandler PageScrolled;

		/// <summary>
		///		Called when the page is scrolled.
		/// </summary>
		/// <param name="e">The event data.</param>
		protected void OnPageScrolled(EventArgs e)
		{
			if (this.PageScrolled != null)
			{
				// Raised together with ScrollChanged wherever a scroll position is sent to the
				// view.
				PageScrolled(this, e);
			}
		}

		/// <summary>
		///		Raised when the page is scrolled in any way.
		/// </summary>
		public event ImGearScrollChangedEventHandler ScrollChanged;

		/// <summary>
		///		Called when the page is scrolled in any way.
		/// </summary>
		/// <param name="e">The event data.</param>
		protected void OnScrollChanged(ImGearScrollChangedEventArgs e)
		{
			if (this.ScrollChanged != null)
			{
				// Carries the scroll state, the bar type and the enabled and visible flags. The
				// display itself never changes a view's bars; this event is how changes are
				// announced.
				ScrollChanged(this, e);
			}
		}

		/// <summary>
		/// 	Event raised when a property value changes.
		/// </summary>
		/// <remarks>
		/// 	<para>The following are changeable properties that,
		/// 	when changed, will cause the PropertyChanged
		/// 	event to be raised.
		/// 	<list type="bullet">
		/// 		<item>
		/// 			<description>Contrast</description>
		/// 		</item>
		/// 		<item>
		/// 			<description>Brightness</description>
		/// 		</item>
		/// 		<item>
		/// 			<description>Gamma</description>
		/// 		</item>
		/// 		<item>
		/// 			<description>LUT</description>
		/// 		</item>
		/// 		<item>
		/// 			<description>Page</description>
		/// 		</item>
		/// 		<item>
		/// 			<description>ARTPage</description>
		/// 		</item>
		/// 		<item>
		/// 			<description>InternalARTPage</description>
		/// 		</item>
		/// 		<item>
		/// 			<description>DICOMDisplaySettings</description>
		/// 		</item>
		/// 	</list>
		/// 	</para>
		/// </remarks>
		public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

		/// <summary>
		///		Called when a property value changes.
		/// </summary>
		/// <param name="name">The name of the property which has changed</param>
		protected void OnPropertyChanged(string name)
		{
			if (this.PropertyChanged != null)
			{
				// Raised synchronously for each changed property named in the event's remarks.
				PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(name));
			}
		}

		/// <summary>
		///		Chooses the interpolation and scaling used for raster display.
		/// </summary>
		internal class InterpolationSelector
		{
			/// <summary>
			/// These option objects are created once and changed on every call, so an instance
			/// returned earlier reflects later threshold or quality changes.
			/// </summary>
			private ImGearPreserveBlackInterpolationOptions preserveBlackOptions = new ImGearPreserveBlackInterpolationOptions(0);
			private ImGearPreserveWhiteInterpolationOptions preserveWhiteOptions = new ImGearPreserveWhiteInterpolationOptions(0);
			private ImGearGrayScaleInterpolationOptions grayScaleOptions = new ImGearGrayScaleInterpolationOptions(0);
			private ImGearColorInterpolationOptions colorOptions = new ImGearColorInterpolationOptions(0u);

			public InterpolationSelector()
			{
			}

			internal ImageScaleMode GetScaleMode(IImGearResample resample)
			{
				// Only BILINEAR selects bilinear scaling; NONE and every other method give nearest
				// neighbor.
				switch (resample.Method)
				{
					case ImGearResampleModes.NONE:
						return ImageScaleMode.NearestNeighbor;
					case ImGearResampleModes.BILINEAR:
						return ImageScaleMode.Bilinear;
					default:
						return ImageScaleMode.NearestNeighbor;
				}
			}

			private ImGearInterpolations GetInterpolation(IImGearAntiAlias antiAlias)
			{
				// Maps the anti-alias method to an interpolation kind. Any method not listed gets
				// no interpolation.
				switch (antiAlias.Method)
				{
					case ImGearAliasModes.NONE:
						return ImGearInterpolations.NONE;
					case ImGearAliasModes.SCALE_TO_GRAY:
						return ImGearInterpolations.GRAYSCALE;
					case ImGearAliasModes.PRESERVE_BLACK:
						return ImGearInterpolations.PRESERVE_BLACK;
					case ImGearAliasModes.PRESERVE_WHITE:
						return ImGearInterpolations.PRESERVE_WHITE;
					default:
						return ImGearInterpolations.NONE;
				}
			}

			public ImGearInterpolationOptions GetInterpolationOptions(ImGearDIB dib, IImGearAntiAlias antiAlias, IImGearColorAntiAlias colorAntiAlias)
			{
				ImGearInterpolations interpolation = GetInterpolation(antiAlias);
				// Bits per channel by integer division: 24 bits over 3 channels is 8, so color
				// interpolation can apply; 1 bit over 1 channel is 1, so only the anti-alias
				// options are used.
				bool lowDepth = dib.BitDepth / dib.ChannelCount < 4;
				// Color interpolation is used only for a DIB that is not a ProxyDIB, has at least
				// 4 bits per channel and has INTERPOLATE as its color anti-alias method.
				if (!(dib is ProxyDIB))
				{
					if (!lowDepth)
					{
						if (colorAntiAlias.Method == ImGearColorAliasModes.INTERPOLATE)
						{
							colorOptions.Quality = colorAntiAlias.Quality;
							return colorOptions;
						}
					}
				}
				// Otherwise the anti-alias method decides, and its threshold is copied into the
				// shared options object. Without anti-aliasing the default options for NONE are
				// returned.
				switch (interpolation)
				{
					case ImGearInterpolations.PRESERVE_BLACK:
						preserveBlackOptions.Threshold = antiAlias.Threshold;
						return preserveBlackOptions;
					case ImGearInterpolations.PRESERVE_WHITE:
						preserveWhiteOptions.Threshold = antiAlias.Threshold;
						return preserveWhiteOptions;
					case ImGearInterpolations.GRAYSCALE:
						grayScaleOptions.Threshold = antiAlias.Threshold;
						return grayScaleOptions;
					default:
						return ImGearInterpolationOptions.GetDefault(ImGearInterpolations.NONE);
				}
			}
		}

		/// <summary>
		///    Helper class for GDI32.DLL functions.
		/// </summary>
		private class Memory_Graphics
		{
			/// <summary>
			///    The interface to Win32 GDI32.DLL SelectObject.
			/// </summary>
			[DllImport("gdi32", EntryPoint = "SelectObject")]
			public static extern IntPtr SelectObject(IntPtr hDC, IntPtr hObjectHandle);

			/// <summary>
			///    The interface to Win32 GDI32.DLL DeleteObject.
			/// </summary>
			[DllImport("gdi32", EntryPoint = "DeleteObject")]
			public static extern bool DeleteObject(IntPtr hObjectHandle);

			/// <summary>
			///    The interface to Win32 GDI32.DLL BitBlt.
			/// </summary>
			[DllImport("gdi32", EntryPoint = "BitBlt")]
			public static extern bool BitBlt(
				IntPtr hdcDest
				, int nXDest, int nYDest
				, int nWidth, int nHeight
				, IntPtr hdcSrc
				, int nXSrc, int nYSrc
				, int dwRop
				);

			public Memory_Graphics()
			{
			}

			/// <summary>
			///    Operation for dwRop argument of BitBlt:
			///    copies the source rectangle directly to the destination rectangle.
			/// </summary>
			public static int SRCCOPY = 0xCC0020;
		}
	}
}
