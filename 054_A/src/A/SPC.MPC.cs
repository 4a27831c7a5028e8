using System;

using ImageGear.Formats.PDF;

namespace A
{
	internal partial class SPC : ImGearPDFObject
	{

		/// <summary>
		/// Change flags for a line annotation. Every flag starts false, so a newly built instance
		/// reports no change until a setter marks one. Each flag has to be checked in both LB and
		/// MB.
		/// </summary>
		internal class MPC : IPC, XC
		{
			/// <summary>
			/// Gets whether any property has changed
			/// </summary>
			/// <returns>Value of <c>System.Boolean</c></returns>
			public bool LB
			{
				get
				{
					// True when at least one flag is set, and false when none are. A flag added to
					// this class counts toward a rebuild only if it is also added to this
					// expression.
					return IsVisibilityChanged ||
						IsPointChanged ||
						IsWidthChanged || IsStyleChanged ||
						IsColorChanged || IsOpacityChanged ||
						IsHeadFillColorChanged ||
						IsStartHeadTypeChanged || IsStartAngleHeadChanged ||
						IsStartHeadLengthChanged || IsEndHeadTypeChanged ||
						IsEndHeadAngleChanged || IsEndHeadLengthChanged ||
						IsCapStyleChanged;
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
					// True only when visibility is the single flag set. For example, visibility
					// plus width gives false here, while LB still gives true. MB true always
					// implies LB true. The negated group must list every flag from LB except
					// visibility. Otherwise a change left out of it would be treated as a
					// visibility-only change, and the light update would miss it.
					return IsVisibilityChanged && !(IsPointChanged ||
						IsWidthChanged || IsStyleChanged ||
						IsColorChanged || IsOpacityChanged ||
						IsHeadFillColorChanged ||
						IsStartHeadTypeChanged || IsStartAngleHeadChanged ||
						IsStartHeadLengthChanged || IsEndHeadTypeChanged ||
						IsEndHeadAngleChanged || IsEndHeadLengthChanged ||
						IsCapStyleChanged);
				}
			}

			/// <summary>
			/// Gets or sets whether the visibility has changed
			/// </summary>
			/// <returns>Value of <c>System.Boolean</c></returns>
			public bool IsVisibilityChanged
			{
				// A plain stored flag. Nothing here clears it, so it stays set until a caller sets
				// it back to false.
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
			/// Gets or sets whether the width has changed
			/// </summary>
			/// <returns>Value of <c>System.Boolean</c></returns>
			public bool IsWidthChanged
			{
				get { return m_widthChanged; }
				set { m_widthChanged = value; }
			}
			/// <summary>
			/// Gets or sets whether the color has changed
			/// </summary>
			/// <returns>Value of <c>System.Boolean</c></returns>
			public bool IsColorChanged
			{
				get { return m_colorChanged; }
				set { m_colorChanged = value; }
			}
			/// <summary>
			/// Gets or sets whether the style has changed
			/// </summary>
			/// <returns>Value of <c>System.Boolean</c></returns>
			public bool IsStyleChanged
			{
				get { return m_styleChanged; }
				set { m_styleChanged = value; }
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
			/// Gets or sets whether the head fill color has changed
			/// </summary>
			/// <returns>Value of <c>System.Boolean</c></returns>
			public bool IsHeadFillColorChanged
			{
				get { return m_headFillColorChanged; }
				set { m_headFillColorChanged = value; }
			}
			/// <summary>
			/// Gets or sets whether the start head type has changed
			/// </summary>
			/// <returns>Value of <c>System.Boolean</c></returns>
			public bool IsStartHeadTypeChanged
			{
				get { return m_startHeadTypeChanged; }
				set { m_startHeadTypeChanged = value; }
			}
			/// <summary>
			/// Gets or sets whether the start head angle has changed
			/// </summary>
			/// <returns>Value of <c>System.Boolean</c></returns>
			public bool IsStartAngleHeadChanged
			{
				// This property's name puts "Angle" before "Head", but it reads and writes the
				// start head angle flag used below.
				get { return m_startHeadAngleChanged; }
				set { m_startHeadAngleChanged = value; }
			}
			/// <summary>
			/// Gets or sets whether the start head length has changed
			/// </summary>
			/// <returns>Value of <c>System.Boolean</c></returns>
			public bool IsStartHeadLengthChanged
			{
				get { return m_startHeadLengthChanged; }
				set { m_startHeadLengthChanged = value; }
			}
			/// <summary>
			/// Gets or sets whether the end head type has changed
			/// </summary>
			/// <returns>Value of <c>System.Boolean</c></returns>
			public bool IsEndHeadTypeChanged
			{
				get { return m_endHeadTypeChanged; }
				set { m_endHeadTypeChanged = value; }
			}
			/// <summary>
			/// Gets or sets whether the end head angle has changed
			/// </summary>
			/// <returns>Value of <c>System.Boolean</c></returns>
			public bool IsEndHeadAngleChanged
			{
				get { return m_endHeadAngleChanged; }
				set { m_endHeadAngleChanged = value; }
			}
			/// <summary>
			/// Gets or sets whether the end head length has changed
			/// </summary>
			/// <returns>Value of <c>System.Boolean</c></returns>
			public bool IsEndHeadLengthChanged
			{
				get { return m_endHeadLengthChanged; }
				set { m_endHeadLengthChanged = value; }
			}
			/// <summary>
			/// Gets or sets whether the cap style has changed
			/// </summary>
			/// <returns>Value of <c>System.Boolean</c></returns>
			public bool IsCapStyleChanged
			{
				get { return m_capStyleChanged; }
				set { m_capStyleChanged = value; }
			}

			/// <summary>
			/// These backing fields default to false. No constructor code touches them.
			/// </summary>
			private bool m_visibilityChanged;
			private bool m_pointChanged;
			private bool m_widthChanged;
			private bool m_colorChanged;
			private bool m_styleChanged;
			private bool m_opacityChanged;
			private bool m_headFillColorChanged;
			private bool m_startHeadTypeChanged;
			private bool m_startHeadAngleChanged;
			private bool m_startHeadLengthChanged;
			private bool m_endHeadTypeChanged;
			private bool m_endHeadAngleChanged;
			private bool m_endHeadLengthChanged;
			private bool m_capStyleChanged;

			#region Constructors

			/// <summary>
			/// This class constructor
			/// </summary>
			/// <param name="p_owner">Annotation the structure belongs to</param>
			/// <param name="p_pdfName">Parent object of the structure</param>
			public MPC(ImGearPDFAnnotation p_owner, SPC p_pdfName)
				: base(p_owner, p_pdfName)
			{

			}

			#endregion

		}
	}
}
