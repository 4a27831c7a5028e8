/*
 * Implements a rectangular annotation mark whose rich-text (RTF) content lives in a hidden
 * rich-text control, and that control also owns the mark's serializable info record returned by
 * Info(). Constructors build the mark from an XML record, from legacy block data, or from a
 * rectangle and an RTF string. Property setters check access rights, write the record, set a
 * change-tracker flag when the mark's internal data supports one, and raise a property-changed
 * event carrying old and new values. Draw renders the text into an offscreen bitmap through the
 * control, rotates it to the combined view and mark orientation, and composites it with opacity,
 * fill and border. BeginEdit places the control over the page view for in-place editing and
 * EndEdit removes it and reports any RTF change; Draw paints nothing in between.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using ImageGear.Display;
using ImageGear.ART.XML;
using ImageGear.Core;

namespace ImageGear.ART
{
	/// <include file="ImGear.Doc.xml" path="ImGear/ImGearARTRichText/class/*" />
	public class ImGearARTRichText : ImGearARTMark
	{
		/// <summary>
		/// Set by BeginEdit and cleared by EndEdit; Draw returns early while it is true so the
		/// static rendering is not painted under the live control.
		/// </summary>
		private bool m_inEditing;
		/// <summary>
		/// Holds both the text and the mark's info record, so every property read and write goes
		/// through this control; it is assigned only here.
		/// </summary>
		private ImGearARTRichTextControl m_richTextBox = new ImGearARTRichTextControl();
		/// <summary>
		/// RTF snapshot taken when editing starts; EndEdit compares against it to decide whether to
		/// raise a text change.
		/// </summary>
		private string m_curRTF = string.Empty;

		/// <summary>
		/// Rebuilds a mark from a deserialized record: the record becomes the control's Info, the
		/// fill color becomes the control background (white when absent), and the stored RTF bytes
		/// are decoded as ASCII.
		/// </summary>
		internal ImGearARTRichText(ImageGear.ART.XML.ImGearARTRichTextXML info)
		: base(ImGearARTMarkType.RICH_TEXT)
		{
			// Must come first: Info() reads this record, and TextChanged events from the RTF
			// assignment below write into it.
			m_richTextBox.Info = info;
			if (info.FillColor != null)
			{
				m_richTextBox.BackColor = Color.FromArgb((int)info.FillColor.Red, (int)info.FillColor.Green, (int)info.FillColor.Blue);
			}
			else
			{
				m_richTextBox.BackColor = Color.White;
			}

			// Malformed RTF raises ArgumentException, which is swallowed so loading continues with
			// empty text instead of failing.
			try
			{
				if (info.RTF != null)
				{
					m_richTextBox.Rtf = System.Text.Encoding.ASCII.GetString(info.RTF);
				}
			}
			catch (System.ArgumentException)
			{
			}
		}

		/// <summary>
		/// Rebuilds a mark from legacy block data: bounds are copied, then each Unicode or ANSI
		/// text block is assigned in turn, so a later block that parses replaces an earlier one.
		/// </summary>
		internal ImGearARTRichText(ImGearARTMarkInfo data)
		: base(ImGearARTMarkType.RICH_TEXT)
		{
			Info().Bounds = A.F.CreateXMLRect((IImGearRectangle)data.Bounds);
			foreach (A.NamedBlock property in data.DB)
			{
				if (property.B is A.UnicodeTextBlock || property.B is A.AnsiTextBlock)
				{
					string richTextData = property.B is A.UnicodeTextBlock ? ((A.UnicodeTextBlock)property.B).LB : ((A.AnsiTextBlock)property.B).LB;
					try
					{
						m_richTextBox.Rtf = richTextData;
					}
					catch (System.ArgumentException)
					{
					}
				}
			}

			// Legacy appearance has no fill color, so the background is forced to white.
			if (IsLegacyAppearanceModeEnabled)
			{
				m_richTextBox.BackColor = Color.White;
			}
		}

		/// <include file="ImGear.Doc.xml" path="ImGear/ImGearARTRichText/constructor[@name='Default']/*" />
		public ImGearARTRichText(IImGearRectangle rect, string richText)
		: base(ImGearARTMarkType.RICH_TEXT)
		{
			Info().Bounds = A.F.CreateXMLRect(rect);
			// Unlike the loading constructors, malformed RTF here is reported as an
			// InvalidArgument error by SetRichTextProperty.
			SetRichTextProperty(richText);

			if (IsLegacyAppearanceModeEnabled)
			{
				//! In legacy mode rendering mode color is BLACK.
				//  For user-defined marks black shouldn't be filtered when text is rendered
				//  using RichTextBox control (which was used in ImageGear for Windows .Net v18)
				//  due to it's default BLACK foreground color.
				//  So redefining
				m_richTextBox.BackColor = Color.White;
			}
		}

		/// <include file="ImGear.Doc.xml" path="ImGear/ImGearARTRichText/constructor[@name='Init']/*" />
		public ImGearARTRichText(IImGearRectangle rect, string richText,  IImGearRGBQuad fillColor,
						 ImGearARTBorder border, int opacity)
			: base(ImGearARTMarkType.RICH_TEXT)
		{
			Info().Bounds = A.F.CreateXMLRect(rect);
			SetRichTextProperty(richText);
			// Assigned through the public setters, so access checks, change flags and events run
			// as for a later edit; in legacy mode the FillColor setter discards the value.
			this.FillColor = fillColor;
			this.Border = border;
			this.Opacity = opacity;

			if (IsLegacyAppearanceModeEnabled)
			{
				//! In legacy mode rendering mode color is BLACK.
				//  For user-defined marks black shouldn't be filtered when text is rendered
				//  using RichTextBox control (which was used in ImageGear for Windows .Net v18)
				//  due to it's default BLACK foreground color.
				//  So redefining
				m_richTextBox.BackColor = Color.White;
			}
		}

		/// <include file="ImGear.Doc.xml" path="ImGear/ImGearARTRichText/prop[@name='SelectionType']/*" />
		public override ImGearARTSelectionType SelectionType
		{
			get
			{
				// Each accessor starts with SecureCall for the right it needs (View for reads;
				// Move, Resize or Edit for writes) before touching state.
				SecureCall(ImGearARTAccessRights.View);
				return ImGearARTSelectionType.Rectangle;
			}
		}

		/// <include file="ImGear.Doc.xml" path="ImGear/ImGearARTRichText/prop[@name='X']/*" />
		public int X
		{
			get
			{
				SecureCall(ImGearARTAccessRights.View);
				return Info().Bounds.X;
			}
			set
			{
				SecureCall(ImGearARTAccessRights.Move);
				// An equal value returns early, so no change flag is set and no event is raised.
				if (Info().Bounds.X == value)
				{
					return;
				}

				// The old value is captured before the write so the event carries both; e.g.
				// moving X from 10 to 25 raises the location event with 10 and 25.
				int x = X;
				Info().Bounds.X = value;

				// Each change flag is set only when the internal data is a A.IContentMarkChangeTracker. A
				// change event is raised in every case.
				A.IContentMarkChangeTracker markData = Info().Mark.InternalData as A.IContentMarkChangeTracker;
				if (markData != null)
				{
					markData.IsPositionChanged = true;
				}

				OnPropertyChanged(ImGearDynamicString.GetString(ImGearARTDString.DIXLocation), x, value);
			}
		}

		/// <include file="ImGear.Doc.xml" path="ImGear/ImGearARTRichText/prop[@name='Y']/*" />
		public int Y
		{
			get
			{
				SecureCall(ImGearARTAccessRights.View);
				return Info().Bounds.Y;
			}
			set
			{
				SecureCall(ImGearARTAccessRights.Move);
				if (Info().Bounds.Y == value)
				{
					return;
				}

				int y = Y;
				Info().Bounds.Y = value;

				A.IContentMarkChangeTracker markData = Info().Mark.InternalData as A.IContentMarkChangeTracker;
				if (markData != null)
				{
					markData.IsPositionChanged = true;
				}

				OnPropertyChanged(ImGearDynamicString.GetString(ImGearARTDString.DIYLocation), y, value);
			}
		}

		/// <include file="ImGear.Doc.xml" path="ImGear/ImGearARTRichText/prop[@name='Width']/*" />
		public int Width
		{
			get
			{
				SecureCall(ImGearARTAccessRights.View);
				return Info().Bounds.Width;
			}
			set
			{
				// Size changes need the Resize right rather than Move, and set IsSizeChanged
				// instead of IsPositionChanged.
				SecureCall(ImGearARTAccessRights.Resize);
				if (Info().Bounds.Width == value)
				{
					return;
				}

				int width = Width;
				Info().Bounds.Width = value;

				A.IContentMarkChangeTracker markData = Info().Mark.InternalData as A.IContentMarkChangeTracker;
				if (markData != null)
				{
					markData.IsSizeChanged = true;
				}

				OnPropertyChanged(ImGearDynamicString.GetString(ImGearARTDString.DIWidth), width, value);
			}
		}

		/// <include file="ImGear.Doc.xml" path="ImGear/ImGearARTRichText/prop[@name='Height']/*" />
		public int Height
		{
			get
			{
				SecureCall(ImGearARTAccessRights.View);
				return Info().Bounds.Height;
			}
			set
			{
				SecureCall(ImGearARTAccessRights.Resize);
				if (Info().Bounds.Height == value)
				{
					return;
				}

				int height = Height;
				Info().Bounds.Height = value;

				A.IContentMarkChangeTracker markData = Info().Mark.InternalData as A.IContentMarkChangeTracker;
				if (markData != null)
				{
					markData.IsSizeChanged = true;
				}

				OnPropertyChanged(ImGearDynamicString.GetString(ImGearARTDString.DIHeight), height, value);
			}
		}

		/// <include file="ImGear.Doc.xml" path="ImGear/ImGearARTRichText/prop[@name='Visible']/*" />
		public override bool Visible
		{
			get
			{
				SecureCall(ImGearARTAccessRights.View);
				return Info().Mark.Visible;
			}
			set
			{
				// Changing visibility counts as an edit, not a move.
				SecureCall(ImGearARTAccessRights.Edit);
				if (Info().Mark.Visible == value)
				{
					return;
				}

				bool visible = Visible;
				Info().Mark.Visible = value;

				A.IContentMarkChangeTracker markData = Info().Mark.InternalData as A.IContentMarkChangeTracker;
				if (markData != null)
				{
					markData.IsVisibilityChanged = true;
				}

				OnPropertyChanged(ImGearDynamicString.GetString(ImGearARTDString.DIVisible), visible, value);
			}
		}

		/// <include file="ImGear.Doc.xml" path="ImGear/ImGearARTRichText/prop[@name='Rtf']/*" />
		public string Rtf
		{
			get
			{
				SecureCall(ImGearARTAccessRights.View);
				// The value comes from the control, not from the record's stored bytes.
				if (m_richTextBox != null)
				{
					return m_richTextBox.Rtf;
				}
				return "";
			}
			set
			{
				SecureCall(ImGearARTAccessRights.Edit);
				if (m_richTextBox == null)
					return;
				// Compared with the control's current RTF; an equal string returns with no flag or
				// event.
				if (m_richTextBox.Rtf == value)
					return;

				string text = Rtf;
				// Malformed RTF throws from SetRichTextProperty before any change flag is set or
				// event raised.
				SetRichTextProperty(value);

				A.IContentMarkChangeTracker markData = Info().Mark.InternalData as A.IContentMarkChangeTracker;
				if (markData != null)
				{
					markData.IsContentChanged = true;
				}

				OnPropertyChanged(ImGearDynamicString.GetString(ImGearARTDString.DIText), text, value);
			}
		}

		/// <include file="ImGear.Doc.xml" path="ImGear/ImGearARTRichText/prop[@name='Type']/*" />
		public override ImGearARTMarkType Type
		{
			get
			{
				SecureCall(ImGearARTAccessRights.View);
				return (ImGearARTMarkType)Info().Mark.Type;
			}
		}

		/// <include file="ImGear.Doc.xml" path="ImGear/ImGearARTRichText/prop[@name='Bounds']/*" />
		public override ImGearRectangle Bounds
		{
			get
			{
				SecureCall(ImGearARTAccessRights.View);
				return A.F.CreateRect(Info().Bounds);
			}
		}

		/// <include file="ImGear.Doc.xml" path="ImGear/ImGearARTRichText/prop[@name='RichTextControl']/*" />
		[Obsolete("This property's type depends on System.Windows.Forms and will be removed from the public API in a future release. Use Rtf property instead.")]
		public ImGearARTRichTextControl Control
		{
			get
			{
				SecureCall(ImGearARTAccessRights.View);
				// Returns the live control, so changes made through it skip this class's access
				// checks, change flags and events; only TextChanged keeps the record's RTF in
				// step.
				return m_richTextBox;
			}
		}

		/// <include file="ImGear.Doc.xml" path="ImGear/ImGearARTRichText/prop[@name='Orientation']/*" />
		public ImageGear.Core.ImGearOrientationModes Orientation
		{
			get
			{
				SecureCall(ImGearARTAccessRights.View);
				return (ImageGear.Core.ImGearOrientationModes)Info().Orientation;
			}
			set
			{
				SecureCall(ImGearARTAccessRights.Edit);
				// Orientation is stored as an int in the record and cast to and from the enum.
				if (Info().Orientation == (int)value)
				{
					return;
				}

				ImageGear.Core.ImGearOrientationModes orientation = Orientation;
				Info().Orientation = (int)value;

				A.IContentMarkChangeTracker markData = Info().Mark.InternalData as A.IContentMarkChangeTracker;
				if (markData != null)
				{
					markData.IsOrientationChanged = true;
				}

				OnPropertyChanged(ImGearDynamicString.GetString(ImGearARTDString.DIOrientation), orientation, value);
			}
		}

		/// <include file="ImGear.Doc.xml" path="ImGear/ImGearARTRichText/prop[@name='Opacity']/*" />
		public int Opacity
		{
			get
			{
				SecureCall(ImGearARTAccessRights.View);
				// Draw divides this by 255 for the alpha scale, so 255 is fully opaque and 128
				// about half.
				return Info().Opacity;
			}
			set
			{
				SecureCall(ImGearARTAccessRights.Edit);
				if (Info().Opacity == value)
				{
					return;
				}

				int opacity = Opacity;
				Info().Opacity = value;

				A.IContentMarkChangeTracker markData = Info().Mark.InternalData as A.IContentMarkChangeTracker;
				if (markData != null)
				{
					markData.IsOpacityChanged = true;
				}

				OnPropertyChanged(ImGearDynamicString.GetString(ImGearARTDString.DIOpacity), opacity, value);
			}
		}

		/// <include file="ImGear.Doc.xml" path="ImGear/ImGearARTRichText/prop[@name='FillColor']/*" />
		public IImGearRGBQuad FillColor
		{
			get
			{
				SecureCall(ImGearARTAccessRights.View);
				// Built from the record, not from the control background.
				return A.F.CreateColor(Info().FillColor);
			}
			set
			{
				SecureCall(ImGearARTAccessRights.Edit);
				if (IsLegacyAppearanceModeEnabled)
				{
					//! Legacy bahavior: RichText marks don't have FillColor properties
					//  that's why it is ignored by Rich Text marks when property setter is called.

					return;
				}
				else if (value != null)
				{
					// Alpha is dropped; the change test compares against the control background
					// color rather than the record.
					Color color = Color.FromArgb((int)value.Red, (int)value.Green, (int)value.Blue);
					if (m_richTextBox.BackColor != color)
					{
						IImGearRGBQuad fillColor = FillColor;
						Info().FillColor = A.F.CreateXMLrgb(value);
						m_richTextBox.BackColor = color;

						A.IContentMarkChangeTracker markData = Info().Mark.InternalData as A.IContentMarkChangeTracker;
						if (markData != null)
						{
							markData.IsFillColorChanged = true;
						}

						OnPropertyChanged(ImGearDynamicString.GetString(ImGearARTDString.DIFillColor), fillColor, value);
					}
				}
				else if (Info().FillColor != null)
				{
					IImGearRGBQuad fillColor = FillColor;
					Info().FillColor = null;
					m_richTextBox.BackColor = System.Drawing.Color.White;

					A.IContentMarkChangeTracker markData = Info().Mark.InternalData as A.IContentMarkChangeTracker;
					if (markData != null)
					{
						markData.IsFillColorChanged = true;
					}

					OnPropertyChanged(ImGearDynamicString.GetString(ImGearARTDString.DIFillColor), fillColor, value);
				}
			}
		}

		/// <include file="ImGear.Doc.xml" path="ImGear/ImGearARTRichText/prop[@name='Border']/*" />
		public ImGearARTBorder Border
		{
			get
			{
				SecureCall(ImGearARTAccessRights.View);
				// Each read builds a new wrapper around the stored line and subscribes this mark
				// to it, so edits made on the returned object are reported by the mark.
				ImGearARTBorder border = A.F.CreateBorder(Info().Border);
				if (border != null)
				{
					border.PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(OnBorderPropertyChanged);
					border.ARTPropertyChanged += new ARTPropertyChangedEventHandler(OnARTBorderPropertyChanged);
				}

				return border;
			}
			set
			{
				SecureCall(ImGearARTAccessRights.Edit);
				if (value != null)
				{
					// Changes are detected by reference on the underlying line, so assigning a
					// wrapper around the same line does nothing.
					if ((object)Info().Border == (object)value.Line)
					{
						// There is no property changes happened.
						return;
					}
				}
				else if (Info().Border == null)
				{
					// There is no property changes happened.
					return;
				}

				// The old border is read through the getter, which also subscribes it to this
				// mark's handlers.
				ImGearARTBorder oldBorder = this.Border;
				Info().Border = (value == null) ? null : value.Line;

				A.IContentMarkChangeTracker markData = Info().Mark.InternalData as A.IContentMarkChangeTracker;
				if (markData != null)
				{
					markData.IsBorderChanged = true;
				}

				OnPropertyChanged(ImGearDynamicString.GetString(ImGearARTDString.DIBorder), oldBorder, value);
			}
		}

        /// <summary>
        /// Reacts only when the sender still wraps the current line, so wrappers left from a
        /// replaced border raise nothing.
        /// </summary>
        void OnBorderPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if ((object)((ImGearARTBorder)sender).Line == (object)Info().Border)
            {
                A.IContentMarkChangeTracker markData = Info().Mark.InternalData as A.IContentMarkChangeTracker;
                if (markData != null)
                {
                    markData.IsBorderChanged = true;
                }

                OnPropertyChanged(ImGearDynamicString.GetString(ImGearARTDString.DIBorder));
            }
        }

        /// <summary>
        /// Forwards a border sub-property change, naming it as the border name followed by the
        /// sub-property name, with its old and new values; no change flag is set here.
        /// </summary>
        void OnARTBorderPropertyChanged(object sender, ImGearARTPropertyChangedEventArgs e)
        {
            if((object)((ImGearARTBorder)sender).Line == (object)Info().Border)
            {
                this.OnPropertyChanged(ImGearDynamicString.GetString(ImGearARTDString.DIBorder) + e.PropertyName, e.OldPropertyValue, e.NewPropertyValue);
            }
        }

        /// <summary>
        /// Serializes to legacy block data: the bounds plus the control's RTF as a Unicode text
        /// block, the form the legacy-data constructor reads back.
        /// </summary>
        internal override void WriteToXml(ImGearARTMarkInfo internalData)
        {
			internalData.Bounds = A.F.CreateRect(Info().Bounds);

			A.UnicodeTextBlock data = new A.UnicodeTextBlock();
			data.LB = m_richTextBox.Rtf;
			internalData.GB(A.DE.B(2378), data);
        }

		/// <summary>
		/// The record lives on the control: the control constructor creates one, and the XML
		/// constructor replaces it with the loaded one.
		/// </summary>
		internal ImageGear.ART.XML.ImGearARTRichTextXML Info()
		{
			return m_richTextBox.Info;
		}

		/// <summary>
		/// The state object is the live record itself.
		/// </summary>
		internal override System.Object GetState()
		{
			return Info();
		}

		internal override void Draw(A.MB state, Graphics gr)
		{
			// Bounds are in image coordinates; the context converts them to device pixels for
			// rect.
			ImGearRectangle ll_V_RectL = new ImGearRectangle(this.Bounds);

			Rectangle rect = state.Context.R(ll_V_RectL);
			Point ll_V_Start;
			// Device coordinates are later shifted by the destination origin so drawing is
			// relative to the target area.
			if (state.DestinationRectangle != null)
			{
				ll_V_Start = new Point(state.DestinationRectangle.Left, state.DestinationRectangle.Top);
			}
			else
			{
				ll_V_Start = new Point();
			}

			if (m_inEditing)
				return;

			// When a position and a destination are given, a mark whose border-inflated device
			// bounds miss the destination is skipped.
			if (state.Position != -1 && state.DestinationRectangle != null)
			{
				Rectangle bound = GetBorderBounds(state);
				if (!bound.IntersectsWith(new Rectangle(state.DestinationRectangle.Left, state.DestinationRectangle.Top, state.DestinationRectangle.Width, state.DestinationRectangle.Height)))
				{
					return;
				}
			}
			rect.Offset(-ll_V_Start.X, -ll_V_Start.Y);

			// View and mark orientations are combined; when the result is transposed, width and
			// height swap so the text lays out in the unrotated frame before the bitmap is turned.
			ImGearOrientation orientation = ImGearOrientation.Combine(new ImGearOrientation(state.Context.AB), new ImGearOrientation(Orientation));

			int w, h;
			if (ImageGear.Display.ImGearPageDisplay.IsTransposed(orientation.Value))
			{
				w = ll_V_RectL.Height;
				h = ll_V_RectL.Width;
			}
			else
			{
				w = ll_V_RectL.Width;
				h = ll_V_RectL.Height;
			}

			// The text bitmap is sized from image units scaled against a reference resolution, not
			// device pixels; DrawImage stretches it to rect later.
			Rectangle ll_V_dstRect = new Rectangle(0, 0, w, h);
			if (ImGearART.DisablePPM)
			{
				// Scale is the graphics DPI over A.G.A, and the resulting size then passes through
				// the context's value conversion.
				float myScale =  gr.DpiX / A.G.A;
				ll_V_dstRect.Width = state.Context.V((int)(ll_V_dstRect.Width / myScale));
				ll_V_dstRect.Height = state.Context.V((int)(ll_V_dstRect.Height / myScale));
			}
			else
			{
				// Scale is the image's pixels per millimetre over the reference's; e.g. an image
				// at three times the reference resolution turns 600 pixels into a 200-pixel
				// bitmap, and Max keeps each side at least 1.
				float myScale = PixelsPerMillimeter(state.ImageResolution) / (A.G.A / 25.4f);
				ll_V_dstRect.Width = System.Math.Max(1, (int)(ll_V_dstRect.Width / myScale));
				ll_V_dstRect.Height = System.Math.Max(1, (int)(ll_V_dstRect.Height / myScale));
			}

			Bitmap bitmap = new Bitmap(ll_V_dstRect.Width, ll_V_dstRect.Height, gr);
			Graphics g = System.Drawing.Graphics.FromImage(bitmap);
			// The control paints its full text into the bitmap's device context through
			// EM_FORMATRANGE.
			int lastCharIndex = m_richTextBox.Draw(g, ll_V_dstRect);

			// The rendered bitmap is rotated and flipped so the text follows the combined
			// orientation.
			RotateFlipType rotate = ImGearPageDisplay.mappingRotateFlipType(orientation.Value);
			bitmap.RotateFlip(rotate);

			System.Drawing.Imaging.ImageAttributes imageAtt = new System.Drawing.Imaging.ImageAttributes();
			System.Drawing.Imaging.ColorMatrix matrix = new System.Drawing.Imaging.ColorMatrix();
			// Identity color matrix with alpha scaled by Opacity/255, applied when the bitmap is
			// drawn.
			matrix.Matrix00 = matrix.Matrix11 = matrix.Matrix22 = 1;
			matrix.Matrix33 = Opacity / 255.0F;
			matrix.Matrix44 = 1.0F;
			imageAtt.SetColorMatrix(matrix, System.Drawing.Imaging.ColorMatrixFlag.Default, System.Drawing.Imaging.ColorAdjustType.Bitmap);

			// Outside legacy mode the fill is painted under the text with the mark's opacity; in
			// legacy mode the text bitmap is instead blended with the display background, except
			// when printing.
			if (!IsLegacyAppearanceModeEnabled)
			{
				if (FillColor != null)
				{
					System.Drawing.Color color = state.CreateColor(Info().Opacity, (int)FillColor.Red, (int)FillColor.Green, (int)FillColor.Blue);

					System.Drawing.SolidBrush myBrush = new System.Drawing.SolidBrush(color);

					gr.FillRectangle(myBrush, rect);
				}
			}
			else if (!m_inEditing)
			{
				if (state.Target != A.MB.DrawMode.Print)
				{
					// The bitmap is first resized to the device rect and then blended; the blend
					// result replaces the original bitmap, which is disposed first.
					using (Bitmap bitmap2 = new Bitmap(bitmap, rect.Width, rect.Height))
					{
						using (HighlighterBlender transp = new HighlighterBlender(state.Host, rect, state.DisplayBackground))
						{
							bitmap.Dispose();
							bitmap = transp.Blend(bitmap2);
							ll_V_dstRect = new Rectangle(0, 0, bitmap2.Width, bitmap2.Height);
						}
					}
				}
			}

			gr.DrawImage(bitmap, rect, 0, 0, bitmap.Width, bitmap.Height, GraphicsUnit.Pixel, imageAtt);

			// A border is drawn only outside legacy mode and only when it has a color and a
			// nonzero width, converted to device units.
			if (!IsLegacyAppearanceModeEnabled)
			{
				if (Border != null)
				{
					if (Border.Color != null && Border.Width != 0)
					{
						System.Drawing.Color printColor = state.CreateColor(Info().Opacity, (int)Border.Color.Red, (int)Border.Color.Green, (int)Border.Color.Blue);

						float ll_V_w = state.Context.V(Border.Width);
						System.Drawing.Pen myBorder = new Pen(printColor, ll_V_w);

						ImGearARTBorder.DASHSTYLE(myBorder, Border.Style);

						gr.DrawRectangle(myBorder, rect);
					}
				}
			}
			g.Dispose();
			bitmap.Dispose();
			// The control's bounds follow the last drawn device rectangle.
			m_richTextBox.Bounds = new Rectangle(rect.X, rect.Y, rect.Width, rect.Height);
		}

		/// <summary>
		/// Pixels per millimeter of a resolution; a missing or unit-less one counts as the screen's.
		/// </summary>
		private static float PixelsPerMillimeter(IImGearResolution resolution)
		{
			// E.g. 300 dots per inch converts to about 11811 per metre, giving about 11.8 pixels
			// per millimetre.
			if (resolution == null || resolution.Units == ImGearResolutionUnits.NO_ABS || resolution.XDenominator == 0)
				return A.G.A / 25.4f;
			ImGearResolution metric = new ImGearResolution(resolution);
			metric.ConvertUnits(ImGearResolutionUnits.METERS);
			return (float)metric.XNumerator / metric.XDenominator / 1000f;
		}

		/// <summary>
		/// Device rectangle inflated on every side by the border width (one unit when there is no
		/// border), used for Draw's visibility test.
		/// </summary>
		private Rectangle GetBorderBounds(A.MB state)
		{
			Rectangle rect = state.Context.R(this.Bounds);

			int borderWidth = (Border == null) ? 1 : Border.Width;
			borderWidth = state.Context.V(borderWidth);

			return new Rectangle(rect.Left - borderWidth, rect.Top - borderWidth, rect.Width + 2 * borderWidth, rect.Height + 2 * borderWidth);
		}

		/// <summary>
		/// The point is mapped from view to image coordinates and tested against the unrotated
		/// bounds; the border and the selected flag play no part.
		/// </summary>
		internal override ImGearARTMarkHitTest HitTest(ImageGear.Core.ImGearPoint pt, A.MB state, bool isSelected)
		{
			ImageGear.Core.ImGearPoint point = state.Context.ViewToImage(pt);

			if (Bounds.Contains(point))
			{
				return ImGearARTMarkHitTest.ONMARK;
			}
			else
			{
				return ImGearARTMarkHitTest.OUTSIDE;
			}
		}

		internal override void VersionInitialize(ImGearARTMarkType type)
		{
			Info().Mark.Type = (int)type;
		}

		/// <include file="ImGear.Doc.xml" path="ImGear/ImGearARTRichText/method[@name='Move']/*" />
		public override void Move(int offsetX, int offsetY)
		{
			// Bounds change directly rather than through the X and Y setters, so events fire once
			// per nonzero axis without old values, and OnMarkMoved runs even for a zero offset.
			SecureCall(ImGearARTAccessRights.Move);
			Info().Bounds.X += offsetX;
			Info().Bounds.Y += offsetY;

			if (offsetX != 0)
			{
				OnPropertyChanged(ImGearDynamicString.GetString(ImGearARTDString.DIXLocation));
			}

			if (offsetY != 0)
			{
				OnPropertyChanged(ImGearDynamicString.GetString(ImGearARTDString.DIYLocation));
			}

			if (offsetX != 0 || offsetY != 0)
			{
				A.IContentMarkChangeTracker markData = Info().Mark.InternalData as A.IContentMarkChangeTracker;
				if (markData != null)
				{
					markData.IsPositionChanged = true;
				}
			}

			OnMarkMoved(offsetX, offsetY);
		}

		/// <include file="ImGear.Doc.xml" path="ImGear/ImGearARTRichText/method[@name='Rotate']/*" />
		public override void Rotate(ImGearPoint center, ImGearRotationValues rotationAngle)
		{
			// The new rectangle is computed first; the property writes then run between
			// BeginChange and EndChange so they form one change, and the orientation advances by
			// the same angle so the text turns with the box.
			ImGearRectangle ll_V_rect = A.F.CreateRect(Info().Bounds);
			ll_V_rect = ImGearARTMark.RotateRectangleCounterClockwise(center, ll_V_rect, rotationAngle);

			BeginChange();

			this.X = ll_V_rect.Left;
			this.Y = ll_V_rect.Top;
			this.Width = ll_V_rect.Width;
			this.Height = ll_V_rect.Height;

			this.Orientation = ImGearARTMark.NextOrientationClockwise((ImageGear.Core.ImGearOrientationModes)Info().Orientation, rotationAngle);

			bool ll_V_nVertFlipChanged = EndChange();

			OnMarkRotated(center, rotationAngle);
		}

		/// <include file="ImGear.Doc.xml" path="ImGear/ImGearARTRichText/method[@name='Flip']/*" />
		public override void Flip(ImGearPoint center, ImGearFlipModes flipMode)
		{
			// Same pattern as Rotate, with the flip mode also advancing the orientation.
			ImGearRectangle ll_V_rect = A.F.CreateRect(Info().Bounds);
			ll_V_rect = ImGearARTMark.FlipRectangle(center, ll_V_rect, flipMode);

			BeginChange();

			this.X = ll_V_rect.Left;
			this.Y = ll_V_rect.Top;
			this.Width = ll_V_rect.Width;
			this.Height = ll_V_rect.Height;

			this.Orientation = ImGearARTMark.NextOrientationClockwise((ImageGear.Core.ImGearOrientationModes)Info().Orientation, flipMode);

			EndChange();

			OnMarkFlipped(center, flipMode);
		}

		/// <include file="ImGear.Doc.xml" path="ImGear/ImGearARTRichText/method[@name='Scale']/*" />
		public override void Scale(double scaleX, double scaleY)
		{
			// Here BeginChange runs before the rectangle is computed, and EndChange runs only when
			// BeginChange returned true.
			bool ll_V_nVertFlipChanged = BeginChange();

			ImGearRectangle ll_V_rect = A.F.CreateRect(Info().Bounds);
			ll_V_rect = ImGearARTMark.ScaleRectangle(ll_V_rect, scaleX, scaleY);

			this.X = ll_V_rect.Left;
			this.Y = ll_V_rect.Top;
			this.Width = ll_V_rect.Width;
			this.Height = ll_V_rect.Height;

			if (Info().Border != null)
			{
				// Border width is scaled through EnlargeLine and written to a wrapper from the
				// Border getter, which is subscribed to this mark's handlers.
				this.Border.Width = ImGearARTMark.EnlargeLine(Info().Border.Width, scaleX, scaleY);
			}
			if (ll_V_nVertFlipChanged)
			{
				EndChange();
			}

			OnMarkScaled(scaleX, scaleY);
		}

		/// <include file="ImGear.Doc.xml" path="ImGear/ImGearARTRichText/method[@name='GetRenderBounds']/*" />
		public override ImGearRectangle GetRenderBounds(IImGearPageDisplay pageDisplay)
		{
			A.N state = new A.N(pageDisplay);

			// With a colored border of positive width, half the width plus one is added on each
			// side; e.g. width 5 gives 3, so a box at X=10 starts at 7.
			int lineWidth = 0;
			if (Border != null)
			{
				if (Border.Color != null)
				{
					if (Border.Width > 0)
					{
						lineWidth = Border.Width / 2 + 1;
					}
				}
			}

			state.I(new ImGearPoint(X - lineWidth, Y - lineWidth));
			state.I(new ImGearPoint(X + Width + lineWidth, Y + Height + lineWidth));

			// Take in to account rotation state
			state.H(SelectionType, SelectionPoints, 4, Bounds, 4);

			return state.C();
		}

		/// <include file="ImGear.Doc.xml" path="ImGear/ImGearARTRichText/method[@name='SetUserDataInternal']/*" />
		internal override void ResetState()
		{
			// Copies the user data into the mark record before XC processes it; returns silently
			// when the record or its mark is missing.
			if (Info() == null)
				return;

			if (Info().Mark == null)
				return;

			Info().Mark.UserData = GetUserData();
			XC(Info().Mark);
		}

		/// <include file="ImGear.Doc.xml" path="ImGear/ImGearARTRichText/method[@name='SetUserDataInternal2']/*" />
		internal override void ApplyState(A.NB page)
		{
			// The user data is cleared first, even when there is no user data to apply.
			m_UserData = null;
			// Nothing more happens when there is no record or the stored user data is null or
			// empty.
			if (Info() == null || Info().Mark == null || Info().Mark.UserData == null || Info().Mark.UserData.Length <= 0)
				return;

			SetUserData(Info().Mark.UserData);
			VC(Info().Mark);
		}

		/// <include file="ImGear.Doc.xml" path="ImGear/ImGearARTRichText/method[@name='BeginEdit']/*" />
		public bool BeginEdit(IImGearScrollableView pageView, ImGearPageDisplay pageDisplay)
		{
			// Maps the bounds to view pixels, zooms the control by view width over image width
			// (e.g. 400 pixels for a 200-wide mark gives 2.0), adds the control to the view and
			// focuses it, then takes the RTF snapshot.
			SecureCall(ImGearARTAccessRights.Edit);
			bool ret = true;
			m_inEditing = true;
			try
			{
				// The view is used as a UserControl both for a drawing context and as the
				// control's parent.
				Rectangle rect = ((A.Q)new ImageGear.ART.Internal.PageCoordinateConverter(pageView, pageDisplay, (ImGearARTPage)(object)pageDisplay.ARTPage, 
					((UserControl)(object)pageView).CreateGraphics(), 0, 0)).R(Bounds);
			
				m_richTextBox.Bounds = rect;
				m_richTextBox.ZoomFactor = (float)rect.Width / Bounds.Width;
				m_richTextBox.Visible = true;
				((UserControl)(object)pageView).Controls.Add(m_richTextBox);
				((UserControl)(object)pageView).Update();
				bool ok = m_richTextBox.Focus();

				m_curRTF = Rtf;
			}
			catch (System.Exception)
			{
				// Any failure leaves editing through EndEdit and returns false.
				ret = false;

				EndEdit(pageView);
			}
			return ret;
		}

		/// <include file="ImGear.Doc.xml" path="ImGear/ImGearARTRichText/method[@name='EndEdit']/*" />
		public void EndEdit(IImGearScrollableView pageView)
		{
			// Hides and detaches the control, then raises a text change if the RTF differs from
			// the snapshot; the snapshot is updated so a second EndEdit raises nothing, and unlike
			// the Rtf setter no change flag is set.
			SecureCall(ImGearARTAccessRights.Edit);
			m_inEditing = false;
			m_richTextBox.Visible = false;
			((UserControl)(object)pageView).Controls.Remove(m_richTextBox);
			((UserControl)(object)pageView).Update();

			if (m_curRTF != Rtf)
			{
				OnPropertyChanged(ImGearDynamicString.GetString(ImGearARTDString.DIText), m_curRTF, Rtf);
				m_curRTF = Rtf;
			}
		}

		/// <summary>
		/// Malformed RTF surfaces as an InvalidArgument error whose message contains the rejected
		/// string.
		/// </summary>
		private void SetRichTextProperty(string richText)
		{
			try
			{
				m_richTextBox.Rtf = richText;
			}
			catch (System.ArgumentException)
			{
				ImGearException.ThrowError(ImGearErrorCodes.InvalidArgument, 
				           ImGearDynamicString.GetString(ImGearARTDString.DIARTRichText_ExceptionMessage) + richText + 
				           ImGearDynamicString.GetString(ImGearARTDString.DIARTRichText_ExceptionRTFFormat));
			}
		}
	}
}
