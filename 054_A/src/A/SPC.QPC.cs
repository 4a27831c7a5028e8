using System;

using ImageGear.Formats.PDF;

namespace A
{
	internal partial class SPC : ImGearPDFObject
	{

		/// <summary>
		/// Change flags for a stamp annotation. Content, position, size and orientation are tracked
		/// separately.
		/// </summary>
		internal class QPC : IPC, JD
		{
			/// <summary>
			/// Gets whether any property has changed
			/// </summary>
			/// <returns>Value of <c>System.Boolean</c></returns>
			public bool LB
			{
				get
				{
					// True when any of the eight flags is set, and false when none are.
					return IsVisibilityChanged || IsPositionChanged ||
						IsSizeChanged || IsContentChanged ||
						IsOrientationChanged || IsOpacityChanged ||
						IsFillColorChanged || IsBorderChanged;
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
					// True only when visibility changed alone. For example, visibility plus
					// content gives false. The group must match LB minus visibility, or a missed
					// flag would be applied as a light update.
					return IsVisibilityChanged && !(IsPositionChanged ||
						IsSizeChanged || IsContentChanged ||
						IsOrientationChanged || IsOpacityChanged ||
						IsFillColorChanged || IsBorderChanged);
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
			/// Gets or sets whether the content has changed
			/// </summary>
			/// <returns>Value of <c>System.Boolean</c></returns>
			public bool IsContentChanged
			{
				get { return m_contentChanged; }
				set { m_contentChanged = value; }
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
			/// Gets or sets whether the opacity has changed
			/// </summary>
			/// <returns>Value of <c>System.Boolean</c></returns>
			public bool IsOpacityChanged
			{
				get { return m_opacityChanged; }
				set { m_opacityChanged = value; }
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
			/// These backing fields default to false when constructed.
			/// </summary>
			private bool m_positionChanged;
			private bool m_sizeChanged;
			private bool m_visibilityChanged;
			private bool m_contentChanged;
			private bool m_orientationChanged;
			private bool m_opacityChanged;
			private bool m_fillColorChanged;
			private bool m_borderChanged;

			#region Constructors

			/// <summary>
			/// This class constructor
			/// </summary>
			/// <param name="p_owner">Annotation the structure belongs to</param>
			/// <param name="p_pdfName">Parent object of the structure</param>
			public QPC(ImGearPDFAnnotation p_owner, SPC p_pdfName)
				: base(p_owner, p_pdfName)
			{

			}

			#endregion

		}
	}
}
