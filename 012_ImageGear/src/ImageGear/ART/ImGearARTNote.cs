using System;
using System.Drawing;
using System.Xml.Serialization;
using ImageGear.Core;
using ImageGear.Display;
using ImageGear.Formats;

namespace ImageGear.ART
{
	/// <span class="code-SummaryComment"><summary></span>
	/// The ImGearARTNote object is derived from ImGearARTMark 
	/// and used to attach notes on the image.
	/// The main property of the note is the ImGearARTBorder - a structure 
	/// describing the drawing attributes for the note border.
	/// <span class="code-SummaryComment"></summary></span>
	public class ImGearARTNote: ImGearARTMark
	{

		/// <summary>
		/// Every property and method of the note delegates to this inner text mark. The note adds
		/// only access checks and change events on top of it.
		/// </summary>
		internal ImGearARTText textMark;
		/// <summary>The mark of the current version this legacy mark stands for (ImGearARTMark.FromLegacyMark).</summary>
		internal ImGearARTText ConvertedMark { get { return textMark; } }

		#region Constructors

		/// <span class="code-SummaryComment"><summary></span>
		/// Internal constructor.
		/// <span class="code-SummaryComment"></summary></span>
		internal ImGearARTNote(ImGearARTMarkInfo markData)
		{
			// Marks rebuilt from stored mark data get their text attributes from that data, so
			// only the padding is set here.
			textMark = new ImGearARTText(markData);
			// Legacy appearance keeps a 2-pixel inset on all four sides. Otherwise text touches
			// the border. All three constructors must apply the same rule, or restored and newly
			// created notes will lay out differently.
			if (IsLegacyAppearanceModeEnabled)
				textMark.Padding = new ImGearARTThickness(2, 2, 2, 2);
			else textMark.Padding = new ImGearARTThickness(0);
		} // ImGearARTNote / ctor




		/// <span class="code-SummaryComment"><summary></span>
		/// Constructs a new instance of the ImGearARTNote class.
		/// <para></para><span class="code-SummaryComment"></summary></span>
		/// <param name="rect"> A rectangle representing the 
		///   note bounds.
		/// <para></para></span>
		/// <param name="text"> A string containing text of the note.
		/// <para></para></span>
		/// <param name="textColor"> An ImGearRGBQuad representing text color.
		/// <para></para></span>
		/// <param name="fillColor"> An ImGearRGBQuad representing fill color.
		/// <para></para><span class="code-SummaryComment"></param></span>
		/// <span class="code-HTMLCallout"><pre lang="cs"></param></span>
		/// // Example is placed in the ImGearARTPage.Add method help.                
		/// <span class="code-HTMLCallout"></pre></span>
		public ImGearARTNote(IImGearRectangle rect, string text,
								 IImGearRGBQuad textColor, IImGearRGBQuad fillColor)
		{

			// The text mark holds the bounds, text and text colour. The fill and border set below
			// are what make it look like a note rather than plain text.
			textMark = new ImGearARTText(rect, text, textColor);
			textMark.FillColor = fillColor;
			// A note always starts with a solid black border one unit thick. Callers change it
			// later through the text mark if needed.
			textMark.Border = new ImGearARTBorder(new ImGearRGBQuad(0, 0, 0) /* color */,
											 1 /* thickness */,
											 ImGearARTPenStyle.SOLID /* style */);
			// Border shading is switched on here. The font-aware constructor passes the same flag
			// as true, so both public constructors give the same look.
			textMark.BorderShading = true;
			// This padding is applied after the border is set, matching the other constructors.
			if (IsLegacyAppearanceModeEnabled)
				textMark.Padding = new ImGearARTThickness(2, 2, 2, 2);
			else textMark.Padding = new ImGearARTThickness(0);

		} // ImGearARTNote / ctor

		/// <span class="code-SummaryComment"><summary></span>
		/// Construct a new instance of the ImGearARTNote class.
		/// <para></para><span class="code-SummaryComment"></summary></span>
		/// <param name="rect"> A rectangle representing the 
		///   note bounds.
		/// <para></para></span>
		/// <param name="text"> A string containing text of the note.
		/// <para></para></span>
		/// <param name="textColor"> An IImGearRGBQuad representing text color.
		/// <para></para></span>
		/// <param name="fillColor"> An IImGearRGBQuad representing fill color.
		/// <para></para></span>
		/// <param name="fontName"> A String containing font name.
		/// <para></para></span>
		/// <param name="fontSize"> A Floating point value containing font size.
		/// <para></para></span>
		/// <param name="fontStyle"> An ImGearARTFontStyles enumerated value 
		///   containing font style.
		/// <para></para><span class="code-SummaryComment"></param></span>
		/// <span class="code-HTMLCallout"><pre lang="cs"></param></span>
		/// // Example is placed in the ImGearARTText.AutoFit method help.
		/// <span class="code-HTMLCallout"></pre></span>
		public ImGearARTNote(IImGearRectangle rect, string text,
								 IImGearRGBQuad textColor, IImGearRGBQuad fillColor,
								 string fontName, float fontSize, ImGearARTFontStyles fontStyle)
		{

			// This passes the same defaults as the shorter constructor in a single call: direct
			// text, black solid 1-unit border, shading on. The 255 is passed through unchanged.
			// The two trailing nulls leave out the pin and the last optional argument, so a note
			// has no pin line.
			textMark = new ImGearARTText(rect, text, textColor, ImGearARTTextType.DIRECT_TEXT,
									-1, fillColor,
									new ImGearARTBorder(new ImGearRGBQuad(0, 0, 0),
											 1, ImGearARTPenStyle.SOLID),
									true, 255, fontName, fontSize, fontStyle,
									null, null);
			// Padding is not part of the argument list, so it must still be set after
			// construction.
			if (IsLegacyAppearanceModeEnabled)
				textMark.Padding = new ImGearARTThickness(2, 2, 2, 2);
			else textMark.Padding = new ImGearARTThickness(0);

		} // ImGearARTNote / ctor

		#endregion Constructors

		#region Properties

		/// <span class="code-SummaryComment"><summary></span>
		/// <p>Gets type of selection algorithm which this mark allows.</p>
		/// <span class="code-SummaryComment"></summary></span>
		public override ImGearARTSelectionType SelectionType
		{
			get
			{
				// Every getter checks the View right before it reads. Every setter checks Edit,
				// Move or Resize according to what it changes.
				BarcodeMeta(ImGearARTAccessRights.View);
				return textMark.SelectionType;
			}
		} // ImGearARTNote / SelectionType



		/// <span class="code-SummaryComment"><summary></span>
		/// Gets or sets a property that a user may use for any purpose.
		/// <span class="code-SummaryComment"></summary></span>
		public override object UserData
		{
			get
			{
				BarcodeMeta(ImGearARTAccessRights.View);
				return textMark.UserData;
			}
			set
			{
				BarcodeMeta(ImGearARTAccessRights.Edit);
				// The event is raised only when the value actually differs, so setting the same
				// value twice raises no second event. For reference types this compares references
				// only.
				if (textMark.UserData != value)
				{
					// This reads through the public getter, so it performs a second View check in
					// addition to the Edit check above.
					object oldValue = UserData;
					textMark.UserData = value;
					OnPropertyChanged(A.DE.B(2733), oldValue, value);
				}
			}
		} // ImGearARTNote / UserData




		/// <span class="code-SummaryComment"><summary></span>
		/// Gets or sets a value indicating whether a mark is visible.
		/// <span class="code-SummaryComment"></summary></span>
		public override bool Visible
		{
			get
			{
				BarcodeMeta(ImGearARTAccessRights.View);
				return textMark.Visible;
			}
			set
			{
				BarcodeMeta(ImGearARTAccessRights.Edit);
				// The old value is captured before assignment so that listeners receive both the
				// old and new states.
				if (textMark.Visible != value)
				{
					bool oldValue = textMark.Visible;
					textMark.Visible = value;
					OnPropertyChanged(A.DE.B(800), oldValue, value);
				}
			}
		} // ImGearARTNote / Visible



		/// <span class="code-SummaryComment"><summary></span>
		/// Gets the type of the mark.
		/// <span class="code-SummaryComment"></summary></span>
		public override ImGearARTMarkType Type
		{
			get
			{
				BarcodeMeta(ImGearARTAccessRights.View);
				return ImGearARTMarkType.ATTACH_A_NOTE;
			}
		} // ImGearARTNote / Type




		/// <span class="code-SummaryComment"><summary></span>
		/// Gets or sets text of the note.
		/// <span class="code-SummaryComment"></summary></span>
		public string Text
		{
			get
			{
				BarcodeMeta(ImGearARTAccessRights.View);
				return textMark.Text;
			}
			set
			{
				BarcodeMeta(ImGearARTAccessRights.Edit);
				// String inequality compares contents, so assigning an equal string raises no
				// event. Null and an empty string count as different.
				if (textMark.Text != value)
				{
					string oldValue = textMark.Text;
					textMark.Text = value;
					OnPropertyChanged(A.DE.B(2204), oldValue, value);
				}
			}
		} // ImGearARTNote / Text




		/// <span class="code-SummaryComment"><summary></span>
		/// Gets or sets color of the note text.
		/// <span class="code-SummaryComment"></summary></span>
		public IImGearRGBQuad TextColor
		{
			get
			{
				BarcodeMeta(ImGearARTAccessRights.View);
				return textMark.TextColor;
			}
			set
			{
				BarcodeMeta(ImGearARTAccessRights.Edit);
				// Both sides are interface-typed, so this is reference inequality. A new colour
				// object with the same channels still counts as a change and raises an event.
				if (textMark.TextColor != value)
				{
					IImGearRGBQuad oldValue = textMark.TextColor;
					textMark.TextColor = value;
					OnPropertyChanged(A.DE.B(2251), oldValue, value);
				}
			}
		} // ImGearARTNote / TextColor




		/// <span class="code-SummaryComment"><summary></span>
		/// Gets or sets a new x-coordinate in the top left note corner.
		/// <span class="code-SummaryComment"></summary></span>
		public int X
		{
			get
			{
				BarcodeMeta(ImGearARTAccessRights.View);
				return textMark.X;
			}
			set
			{
				// Position changes require the Move right instead of Edit. This lets a mark be
				// locked in place while still being editable.
				BarcodeMeta(ImGearARTAccessRights.Move);
				if (textMark.X != value)
				{
					int oldValue = textMark.X;
					textMark.X = value;
					OnPropertyChanged(A.DE.B(2058), oldValue, value);
				}
			}
		} // ImGearARTNote / X




		/// <span class="code-SummaryComment"><summary></span>
		/// Gets or sets a new y-coordinate in the top left mark corner.
		/// <span class="code-SummaryComment"></summary></span>
		public int Y
		{
			get
			{
				BarcodeMeta(ImGearARTAccessRights.View);
				return textMark.Y;
			}
			set
			{
				BarcodeMeta(ImGearARTAccessRights.Move);
				if (textMark.Y != value)
				{
					int oldValue = textMark.Y;
					textMark.Y = value;
					OnPropertyChanged(A.DE.B(2061), oldValue, value);
				}
			}
		} // ImGearARTNote / Y




		/// <span class="code-SummaryComment"><summary></span>
		/// Gets or sets the width of the note.
		/// <span class="code-SummaryComment"></summary></span>
		public int Width
		{
			get
			{
				BarcodeMeta(ImGearARTAccessRights.View);
				return textMark.Width;
			}
			set
			{
				// Size changes require the Resize right, separately from Move and Edit.
				BarcodeMeta(ImGearARTAccessRights.Resize);
				if (textMark.Width != value)
				{
					int oldValue = textMark.Width;
					textMark.Width = value;
					OnPropertyChanged(A.DE.B(980), oldValue, value);
				}
			}
		} // ImGearARTNote / Width




		/// <span class="code-SummaryComment"><summary></span>
		/// Gets or sets the heigth of the note.
		/// <span class="code-SummaryComment"></summary></span>
		public int Height
		{
			get
			{
				BarcodeMeta(ImGearARTAccessRights.View);
				return textMark.Height;
			}
			set
			{
				BarcodeMeta(ImGearARTAccessRights.Resize);
				if (textMark.Height != value)
				{
					int oldValue = textMark.Height;
					textMark.Height = value;
					OnPropertyChanged(A.DE.B(2064), oldValue, value);
				}
			}
		} // ImGearARTNote / Height




		/// <span class="code-SummaryComment"><summary></span>
		/// Gets a rectangle containing the mark.
		/// <span class="code-SummaryComment"></summary></span>
		public override ImGearRectangle Bounds
		{
			get
			{
				BarcodeMeta(ImGearARTAccessRights.View);
				return textMark.Bounds;
			}
		} // ImGearARTNote / Bounds




		/// <span class="code-SummaryComment"><summary></span>
		/// Gets or sets color to fill the note.
		/// <span class="code-SummaryComment"></summary></span>
		public IImGearRGBQuad FillColor
		{
			get
			{
				BarcodeMeta(ImGearARTAccessRights.View);
				return textMark.FillColor;
			}
			set
			{
				BarcodeMeta(ImGearARTAccessRights.Edit);
				if (textMark.FillColor != value)
				{
					IImGearRGBQuad oldValue = textMark.FillColor;
					textMark.FillColor = value;
					OnPropertyChanged(A.DE.B(2270), oldValue, value);
				}
			}
		} // ImGearARTNote / FillColor




		/// <span class="code-SummaryComment"><summary></span>
		/// Gets or sets font name to display note text.
		/// <span class="code-SummaryComment"></summary></span>
		public string FontName
		{
			get
			{
				BarcodeMeta(ImGearARTAccessRights.View);
				return textMark.FontName;
			}
			set
			{
				BarcodeMeta(ImGearARTAccessRights.Edit);
				if (textMark.FontName != value)
				{
					string oldValue = textMark.FontName;
					textMark.FontName = value;
					OnPropertyChanged(A.DE.B(1245), oldValue, value);
				}
			}
		} // ImGearARTNote / FontName



		/// <span class="code-SummaryComment"><summary></span>
		/// Gets or sets size of the font to display note text.
		/// <span class="code-SummaryComment"></summary></span>
		public float FontSize
		{
			get
			{
				BarcodeMeta(ImGearARTAccessRights.View);
				return textMark.FontSize;
			}
			set
			{
				BarcodeMeta(ImGearARTAccessRights.Edit);
				// This is an exact float comparison. A size that differs only by rounding, such as
				// one produced by Scale, still raises an event.
				if (textMark.FontSize != value)
				{
					float oldValue = textMark.FontSize;
					textMark.FontSize = value;
					OnPropertyChanged(A.DE.B(1262), oldValue, value);
				}
			}
		} // ImGearARTNote / FontSize



		/// <span class="code-SummaryComment"><summary></span>
		/// Gets or sets font style to display note text.
		/// <span class="code-SummaryComment"></summary></span>
		public ImGearARTFontStyles FontStyleART
		{
			get
			{
				BarcodeMeta(ImGearARTAccessRights.View);
				return textMark.FontStyleART;
			}
			set
			{
				BarcodeMeta(ImGearARTAccessRights.Edit);
				if (textMark.FontStyleART != value)
				{
					ImGearARTFontStyles oldValue = textMark.FontStyleART;
					textMark.FontStyleART = value;
					OnPropertyChanged(A.DE.B(1279), oldValue, value);
				}
			}
		} // ImGearARTNote / FontStyle




		/// <span class="code-SummaryComment"><summary></span>
		/// Gets or sets a property that disables
		/// Pixel point mode.
		/// <para></para><span class="code-SummaryComment"></summary></span>
		/// <span class="code-HTMLCallout"><table border="0" cellpadding="2" cellspacing="0" width="82%"></span>
		/// <span class="code-HTMLCallout"><td width="1%" nowrap class="code-TableHL"><img src="../../html/art/ted.gif"></td></span>
		/// <span class="code-HTMLCallout"><td class="code-TableHL"><nobr><b>Tech Note</b></span>
		/// <span class="code-HTMLCallout"><img src="../../html/art/tri-blue.gif"></nobr></span>
		/// <span class="code-HTMLCallout"></td></span>
		/// <span class="code-HTMLCallout"></table></span>
		/// <span class="code-HTMLCallout"><span class="CalloutText">In the Pixel point mode, font size
		/// is always the same, regardless of zoom factor. But if this mode is disabled, font
		/// size changes according to the zoom factor.</span></span>
		/// <p><br></br></span>
		/// </p>
		/// <span class="code-SummaryComment"></summary></span>
		public bool FontDisablePPM
		{
			get
			{
				BarcodeMeta(ImGearARTAccessRights.View);
				return textMark.FontDisablePPM;
			}
			set
			{
				BarcodeMeta(ImGearARTAccessRights.Edit);
				if (textMark.FontDisablePPM != value)
				{
					bool oldValue = textMark.FontDisablePPM;
					textMark.FontDisablePPM = value;
					OnPropertyChanged(A.DE.B(1304), oldValue, value);
				}
			}
		} // ImGearARTNote / FontDisablePPM





		#endregion Properties
		#region Methods

		/// <summary>
		/// This writes the note's state into the mark data record by delegating entirely to the
		/// text mark.
		/// </summary>
		internal override void WriteToXml(ImGearARTMarkInfo markData)
		{
			textMark.WriteToXml(markData);
		} // ImGearARTNote / WriteToXml





		/// <summary>
		/// The returned object comes from the text mark, so a saved note stores the text mark's
		/// data.
		/// </summary>
		internal override object GetState()
		{
			return textMark.GetState();
		} // ImGearARTNote / GetState




		/// <summary>
		/// Drawing is left to the text mark. The note's fill, border and padding were all set on it
		/// at construction.
		/// </summary>
		internal override void Draw(A.MB context, Graphics graphics)
		{
			textMark.Draw(context, graphics);
		} // ImGearARTNote / Draw



		/// <summary>
		/// This is intentionally empty: a note does not store a changed mark type.
		/// </summary>
		internal override void VersionInitialize(ImGearARTMarkType markType)
		{
		} // ImGearARTNote / VersionInitialize



		/// <span class="code-SummaryComment"><summary></span>
		/// Moves an note by offsets.
		/// <span class="code-SummaryComment"></summary></span>
		/// <span class="code-SummaryComment"><param name="offsetX"></span>
		/// The distance to move along the X axis relative to
		/// the current position. The value can be negative.
		/// <span class="code-SummaryComment"></param></span>
		/// <span class="code-SummaryComment"><param name="offsetY"></span>
		/// The distance to move along the Y axis relative to
		/// the current position. The value can be negative.
		/// <span class="code-SummaryComment"></param></span>
		/// <span class="code-HTMLCallout"><pre lang="cs"></span>
		/// - Example is placed in the ImGearARTPage.Add method help.
		/// <span class="code-HTMLCallout"></pre></span>
		public override void Move(int offsetX, int offsetY)
		{
			// One Move check covers both axes. The text mark is then moved directly, not through X
			// and Y, so no per-axis check or old/new value is produced.
			BarcodeMeta(ImGearARTAccessRights.Move);
			textMark.Move(offsetX, offsetY);
			// An axis with a zero offset raises no property event. A call of Move(0, 0) still
			// raises the moved event below.
			if (offsetX != 0) OnPropertyChanged(A.DE.B(2058));
			if (offsetY != 0) OnPropertyChanged(A.DE.B(2061));
			// The moved event fires after the position has changed, so handlers see the new
			// bounds.
			OnMarkMoved(offsetX, offsetY);
		} // ImGearARTNote / Move




		/// <span class="code-SummaryComment"><summary></span>
		/// <p>
		/// Rotates the note on a result of the
		/// Rotate image function.</p>
		/// <span class="code-SummaryComment"></summary></span>
		/// <span class="code-SummaryComment"><param name="center"></span>
		/// An ImGearPoint, representing the rotation center.
		/// <para></para></span>
		/// <span class="code-SummaryComment"><param name="rotationAngle"></span>
		/// An ImGearRotationValues enumerated value, representing
		/// the rotation angle.
		/// <span class="code-SummaryComment"></param></span>
		/// <span class="code-HTMLCallout"><pre lang="cs"></span>
		/// - Example is placed in the ImGearARTPage.Add method help.
		/// <span class="code-HTMLCallout"></pre></span>
		public override void Rotate(ImGearPoint center,
									 ImGearRotationValues rotationAngle)
		{
			// Rotate performs no access check. It is meant to follow a rotation of the whole
			// image, not a user edit.
			textMark.Rotate(center, rotationAngle);
			OnMarkRotated(center, rotationAngle);
		} // ImGearARTNote / Rotate




		/// <span class="code-SummaryComment"><summary></span>
		/// <p>
		/// Flips the note on a result of the
		/// Flip image function.</p>
		/// <span class="code-SummaryComment"></summary></span>
		/// <span class="code-SummaryComment"><param name="center"></span>
		/// An ImGearPoint, representing the flipping center.
		/// <para></para></span>
		/// <span class="code-SummaryComment"><param name="flipMode"></span>
		/// An ImGearFlipModes enumerated value, representing
		/// the flip mode.
		/// <span class="code-SummaryComment"></param></span>
		/// <span class="code-HTMLCallout"><pre lang="cs"></span>
		/// - Example is placed in the ImGearARTPage.Add method help.
		/// <span class="code-HTMLCallout"></pre></span>
		public override void Flip(ImGearPoint center,
								   ImGearFlipModes flipMode)
		{

			textMark.Flip(center, flipMode);
			// Like Rotate, Flip is not gated by a right and only forwards to the text mark before
			// raising its event.
			OnMarkFlipped(center, flipMode);
		} // ImGearARTNote / Flip




		/// <span class="code-SummaryComment"><summary></span>
		/// <p>
		/// Scales the note on a result of the
		/// ResizeImageFast() function.</p>
		/// <span class="code-SummaryComment"></summary></span>
		/// <span class="code-SummaryComment"><param name="scaleX"></span>
		/// A floating point value representing the resizing
		/// factor along the X axis. A value less than 1 is for
		/// compression, and greater than 1 for stretching.
		/// <para></para></span>
		/// <span class="code-SummaryComment"><param name="scaleY"></span>
		/// A floating point value representing the resizing
		/// factor along the Y axis. A value less than 1 is for
		/// compression, and greater than 1 for stretching.
		/// <span class="code-SummaryComment"></param></span>
		/// <span class="code-HTMLCallout"><pre lang="cs"></span>
		/// - Example is placed in the ImGearARTPage.Add method help.
		/// <span class="code-HTMLCallout"></pre></span>
		public override void Scale(double scaleX, double scaleY)
		{
			// The grouped history entry is opened before anything changes, so the scale undoes as
			// one step.
			bool selBoundsExists = BeginChange();
			ImGearRectangle r = textMark.Bounds;
			// The scaled rectangle is computed once from the current bounds, then applied field by
			// field.
			r = ImGearARTMark.ND(r, scaleX, scaleY);
			// These assignments go through the public setters. Each one checks Move or Resize and
			// raises its own event, so Scale needs those rights and produces up to four property
			// events before the scaled event.
			X = r.Left;
			Y = r.Top;
			Width = r.Width;
			Height = r.Height;
			// The font scales with the box, so text keeps roughly the same fit. The FontSize
			// setter also checks Edit.
			FontSize = ImGearARTMark.PD(textMark.FontSize, scaleX, scaleY);
			// The entry is closed only after position, size and font are final, and only if this
			// call opened it.
			if (selBoundsExists) EndChange();
			OnMarkScaled(scaleX, scaleY);
		} // ImGearARTNote / Scale




		/// <span class="code-SummaryComment"><summary></span>
		/// <p>
		/// Computes bounds of the note in pixels,
		/// including additional pixels required
		/// to draw the note if zoom factor is low.</p>
		/// <span class="code-SummaryComment"></summary></span>
		/// <span class="code-SummaryComment"><param name="pageDisplay"></span>
		/// A IImGearPageDisplay interface object.
		/// <span class="code-SummaryComment"></param></span>
		/// <returns>An ImGearRectangle object containing
		/// the mark bounds.</returns>
		public override ImGearRectangle GetRenderBounds(IImGearPageDisplay pageDisplay)
		{
			// Render bounds come from the text mark, which accounts for the border and padding.
			return textMark.GetRenderBounds(pageDisplay);
		} // ImGearARTNote / GetRenderBounds



		/// <span class="code-SummaryComment"><summary></span>
		/// Calculates the size which will be required to display
		/// text correctly according to specified AutoFit mode.
		/// This method does not change any properties of the note.
		/// <span class="code-SummaryComment"></summary></span>
		/// <span class="code-SummaryComment"><param name="pageView"></span>
		/// A IImGearScrollableView interface object.
		/// <para></para></span>
		/// <span class="code-SummaryComment"><param name="pageDisplay"></span>
		/// A IImGearPageDisplay interface object.
		/// <para></para></span>
		/// <span class="code-SummaryComment"><param name="autoFitMode"></span>
		/// ImGearARTTextAutoFitMode enumerated value.
		/// <span class="code-SummaryComment"></param></span>
		/// <returns>An ImGearSize object containing size to be set
		/// for the note "as is" to display text according
		/// to the specified AutoFit mode.</returns>
		public ImGearSize GetAutoFitSize(IImGearScrollableView pageView,
										  IImGearPageDisplay pageDisplay,
										  ImGearARTTextAutoFitMode autoFitMode)
		{
			// This only measures. It changes nothing and raises no event.
			return textMark.GetAutoFitSize(pageView, pageDisplay, autoFitMode);
		} // ImGearARTNote / GetAutoFitSize






		/// <span class="code-SummaryComment"><summary></span>
		/// Calculates how many symbols of the note text do not
		/// place in the current note bounds and will be cut off.
		/// <span class="code-SummaryComment"></summary></span>
		/// <span class="code-SummaryComment"><param name="pageView"></span>
		/// A IImGearScrollableView interface object.
		/// <para></para></span>
		/// <span class="code-SummaryComment"><param name="pageDisplay"></span>
		/// A IImGearPageDisplay interface object.
		/// <span class="code-SummaryComment"></param></span>
		/// <returns>Count of characters that are not placed in
		/// the note and will be cut off.</returns>
		public int GetOverflowedTextLength(IImGearScrollableView pageView,
											IImGearPageDisplay pageDisplay)
		{
			// The count refers to the current text and bounds. It changes after a resize or font
			// change.
			return textMark.GetOverflowedTextLength(pageView, pageDisplay);
		} // ImGearARTNote / GetOverflowedTextLength



		internal override void ResetState()
		{
			// Saving and restoring of the note's extra data are handled by the text mark.
			textMark.ResetState();
		} // ImGearARTNote / ResetState




		internal override void ApplyState(A.NB data)
		{
			textMark.ApplyState(data);
		} // ImGearARTNote / ApplyState



		/// <span class="code-SummaryComment"><summary></span>
		/// Begin editing the note text.
		/// <span class="code-SummaryComment"></summary></span>
		/// <span class="code-SummaryComment"><param name="pageView"></span>
		/// A IImGearScrollableView interface object.
		/// <para></para></span>
		/// <span class="code-SummaryComment"><param name="pageDisplay"></span>
		/// A ImGearPageDisplay object.
		/// <span class="code-SummaryComment"></param></span>
		/// <returns>A boolean value, indicating whether
		/// editing the note is started or not.</returns>
		public bool BeginEdit(IImGearScrollableView pageView, ImGearPageDisplay pageDisplay)
		{
			BarcodeMeta(ImGearARTAccessRights.Edit);
			// Starting an edit needs the Edit right. The text mark decides whether editing
			// actually begins.
			return textMark.BeginEdit(pageView, pageDisplay);
		} // ImGearARTNote / BeginEdit



		/// <span class="code-SummaryComment"><summary></span>
		/// Ends editing the note text.
		/// <span class="code-SummaryComment"></summary></span>
		/// <span class="code-SummaryComment"><param name="pageView"></span>
		/// A IImGearScrollableView interface object.
		/// <span class="code-SummaryComment"></param></span>
		public void EndEdit(IImGearScrollableView pageView)
		{
			BarcodeMeta(ImGearARTAccessRights.Edit);
			// The text is captured before editing ends, because ending the edit is what writes the
			// typed text into the mark.
			string oldText = textMark.Text;
			textMark.EndEdit(pageView);
			// Unlike the Text setter, this raises the text event even when the text did not
			// change.
			OnPropertyChanged(A.DE.B(2204), oldText, textMark.Text);
		} // ImGearARTNote / EndEdit

		#endregion Methods
	} // ImGearARTNote
} // ImageGear.ART
