using System;

using ImageGear.Formats.PDF;

namespace A
{
	internal partial class SPC : ImGearPDFObject
	{

		/// <summary>
		/// Change flags for a text annotation. Text opacity is tracked separately from the overall
		/// opacity.
		/// </summary>
		internal class PPC : IPC, LD
		{
			/// <summary>
			/// Gets whether any property has changed
			/// </summary>
			/// <returns>Value of <c>System.Boolean</c></returns>
			public bool LB
			{
				get
				{
					// True when any of the fourteen flags is set. A new flag must be added here
					// and to MB.
					return IsVisibilityChanged || IsPositionChanged ||
						IsSizeChanged || IsOrientationChanged ||
						IsAlignmentChanged || IsTextChanged ||
						IsTextColorChanged || IsFillColorChanged ||
						IsBorderChanged || IsOpacityChanged ||
						IsTextOpacityChanged || IsFontChanged ||
						IsPinChanged || IsCalloutChanged;
				}
			}
			/// <summary>
			/// Gets whether only the visibility has changed
			/// </summary>
			/// <returns>Value of <c>System.Boolean</c></returns>
			public bool MB
			{
				get
				{
					// True only when visibility is the one flag set. A text edit together with a
					// visibility change gives false, so callers take the full path. The group must
					// list every LB flag except visibility. MB true implies LB true.
					return IsVisibilityChanged && !(IsPositionChanged || 
						IsSizeChanged || IsOrientationChanged || 
						IsAlignmentChanged || IsTextChanged ||
						IsTextColorChanged || IsFillColorChanged || 
						IsBorderChanged || IsOpacityChanged || 
						IsTextOpacityChanged || IsFontChanged ||
						IsPinChanged || IsCalloutChanged);
				}
			}

			/// <summary>
			/// Gets or sets whether the position has changed
			/// </summary>
			/// <returns>Value of <c>System.Boolean</c></returns>
			public bool IsPositionChanged
			{
				get { return m_positionChanged; }
				set { m_positionChanged = value; }
			}
			/// <summary>
			/// Gets or sets whether the size has changed
			/// </summary>
			/// <returns>Value of <c>System.Boolean</c></returns>
			public bool IsSizeChanged
			{
				get { return m_sizeChanged; }
				set { m_sizeChanged = value; }
			}
			/// <summary>
			/// Gets or sets whether the visibility has changed
			/// </summary>
			/// <returns>Value of <c>System.Boolean</c></returns>
			public bool IsVisibilityChanged
			{
				get { return m_visibilityChanged; }
				set { m_visibilityChanged = value; }
			}
			/// <summary>
			/// Gets or sets whether the orientation has changed
			/// </summary>
			/// <returns>Value of <c>System.Boolean</c></returns>
			public bool IsOrientationChanged
			{
				get { return m_orientationChanged; }
				set { m_orientationChanged = value; }
			}
			/// <summary>
			/// Gets or sets whether the alignment has changed
			/// </summary>
			/// <returns>Value of <c>System.Boolean</c></returns>
			public bool IsAlignmentChanged
			{
				get { return m_alignmentChanged; }
				set { m_alignmentChanged = value; }
			}
			/// <summary>
			/// Gets or sets whether the text has changed
			/// </summary>
			/// <returns>Value of <c>System.Boolean</c></returns>
			public bool IsTextChanged
			{
				get { return m_textChanged; }
				set { m_textChanged = value; }
			}
			/// <summary>
			/// Gets or sets whether the text color has changed
			/// </summary>
			/// <returns>Value of <c>System.Boolean</c></returns>
			public bool IsTextColorChanged
			{
				get { return m_textColorChanged; }
				set { m_textColorChanged = value; }
			}
			/// <summary>
			/// Gets or sets whether the fill color has changed
			/// </summary>
			/// <returns>Value of <c>System.Boolean</c></returns>
			public bool IsFillColorChanged
			{
				get { return m_fillColorChanged; }
				set { m_fillColorChanged = value; }
			}
			/// <summary>
			/// Gets or sets whether the border has changed
			/// </summary>
			/// <returns>Value of <c>System.Boolean</c></returns>
			public bool IsBorderChanged
			{
				get { return m_borderChanged; }
				set { m_borderChanged = value; }
			}
			/// <summary>
			/// Gets or sets whether the opacity has changed
			/// </summary>
			/// <returns>Value of <c>System.Boolean</c></returns>
			public bool IsOpacityChanged
			{
				get { return m_opacityChanged; }
				set { m_opacityChanged = value; }
			}
			/// <summary>
			/// Gets or sets whether the text opacity has changed
			/// </summary>
			/// <returns>Value of <c>System.Boolean</c></returns>
			public bool IsTextOpacityChanged
			{
				// Text opacity is separate from IsOpacityChanged. Setting either one makes LB
				// true.
				get { return m_textOpacityChanged; }
				set { m_textOpacityChanged = value; }
			}
			/// <summary>
			/// Gets or sets whether the font has changed
			/// </summary>
			/// <returns>Value of <c>System.Boolean</c></returns>
			public bool IsFontChanged
			{
				get { return m_fontChanged; }
				set { m_fontChanged = value; }
			}
			/// <summary>
			/// Gets or sets whether the pin has changed
			/// </summary>
			/// <returns>Value of <c>System.Boolean</c></returns>
			public bool IsPinChanged
			{
				get { return m_pinChanged; }
				set { m_pinChanged = value; }
			}
			/// <summary>
			/// Gets or sets whether the callout has changed
			/// </summary>
			/// <returns>Value of <c>System.Boolean</c></returns>
			public bool IsCalloutChanged
			{
				get { return m_calloutChanged; }
				set { m_calloutChanged = value; }
			}

			/// <summary>
			/// These backing fields default to false. Nothing here clears them.
			/// </summary>
			private bool m_positionChanged;
			private bool m_sizeChanged;
			private bool m_visibilityChanged;
			private bool m_orientationChanged;
			private bool m_alignmentChanged;
			private bool m_textChanged;
			private bool m_textColorChanged;
			private bool m_fillColorChanged;
			private bool m_borderChanged;
			private bool m_opacityChanged;
			private bool m_textOpacityChanged;
			private bool m_fontChanged;
			private bool m_pinChanged;
			private bool m_calloutChanged;

			#region Constructors

			/// <summary>
			/// This class constructor
			/// </summary>
			/// <param name="p_owner">Annotation the structure belongs to</param>
			/// <param name="p_pdfName">Parent object of the structure</param>
			public PPC(ImGearPDFAnnotation p_owner, SPC p_pdfName)
				: base(p_owner, p_pdfName)
			{
				
			}

			#endregion

		}
	}
}
