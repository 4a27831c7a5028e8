using System;

using ImageGear.Formats.PDF;

namespace A
{
	internal partial class SPC : ImGearPDFObject
	{

		/// <summary>
		/// Change flags for a shape annotation. Border is a single flag, and fill rule is tracked
		/// on its own.
		/// </summary>
		internal class OPC : IPC, YC
		{
			/// <summary>
			/// Gets whether any property has changed
			/// </summary>
			/// <returns>Value of <c>System.Boolean</c></returns>
			public bool LB
			{
				get
				{
					// True when any of the six flags is set, and false when all are clear.
					return IsVisibilityChanged ||
						IsPointChanged || IsFillColorChanged ||
						IsBorderChanged || IsOpacityChanged ||
						IsFillRuleChanged;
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
					// True only for a visibility-only change. Visibility plus fill rule gives
					// false. The group must match LB minus visibility.
					return IsVisibilityChanged && !(IsPointChanged ||
						IsFillColorChanged || IsBorderChanged ||
						IsOpacityChanged || IsFillRuleChanged);
				}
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
			/// Gets or sets whether the points have changed
			/// </summary>
			/// <returns>Value of <c>System.Boolean</c></returns>
			public bool IsPointChanged
			{
				get { return m_pointChanged; }
				set { m_pointChanged = value; }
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
			/// Gets or sets whether the fill rule has changed
			/// </summary>
			/// <returns>Value of <c>System.Boolean</c></returns>
			public bool IsFillRuleChanged
			{
				get { return m_fillRuleChanged; }
				set { m_fillRuleChanged = value; }
			}

			/// <summary>
			/// These backing fields default to false when constructed.
			/// </summary>
			private bool m_visibilityChanged;
			private bool m_pointChanged;
			private bool m_fillColorChanged;
			private bool m_borderChanged;
			private bool m_opacityChanged;
			private bool m_fillRuleChanged;

			#region Constructors

			/// <summary>
			/// This class constructor
			/// </summary>
			/// <param name="p_owner">Annotation the structure belongs to</param>
			/// <param name="p_pdfName">Parent object of the structure</param>
			public OPC(ImGearPDFAnnotation p_owner, SPC p_pdfName)
				: base(p_owner, p_pdfName)
			{

			}

			#endregion

		}
	}
}
