using System;

using ImageGear.Formats.PDF;

namespace A
{
	internal partial class SPC : ImGearPDFObject
	{

		/// <summary>
		/// Change flags for a polyline annotation. This is the line set plus the closed state and
		/// the join style. Every flag starts false.
		/// </summary>
		internal class NPC : IPC, ZC
		{
			/// <summary>
			/// Gets whether any property has changed
			/// </summary>
			/// <returns>Value of <c>System.Boolean</c></returns>
			public bool LB
			{
				get
				{
					// True when any flag is set. A new flag has to be added here and to the
					// negated group in MB, or callers will not see it.
					return IsVisibilityChanged ||
						IsPointChanged || IsColorChanged ||
						IsWidthChanged || IsStyleChanged ||
						IsClosedChanged || IsOpacityChanged ||
						IsHeadFillColorChanged || IsEndHeadTypeChanged ||
						IsEndHeadAngleChanged || IsEndHeadLengthChanged ||
						IsStartHeadTypeChanged || IsStartHeadAngleChanged ||
						IsStartHeadLengthChanged || IsCapStyleChanged ||
						IsJoinStyleChanged;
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
					// True only when visibility changed and nothing else did. This includes closed
					// state and join style, so toggling the closed state with visibility gives
					// false. The group must mirror LB minus visibility. Whenever this is true, LB
					// is true as well.
					return IsVisibilityChanged && !(IsPointChanged ||
						IsColorChanged || IsWidthChanged ||
						IsStyleChanged || IsClosedChanged ||
						IsOpacityChanged || IsHeadFillColorChanged ||
						IsEndHeadTypeChanged || IsEndHeadAngleChanged ||
						IsEndHeadLengthChanged || IsStartHeadTypeChanged ||
						IsStartHeadAngleChanged || IsStartHeadLengthChanged ||
						IsCapStyleChanged || IsJoinStyleChanged);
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
			/// Gets or sets whether the color has changed
			/// </summary>
			/// <returns>Value of <c>System.Boolean</c></returns>
			public bool IsColorChanged
			{
				get { return m_colorChanged; }
				set { m_colorChanged = value; }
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
			/// Gets or sets whether the style has changed
			/// </summary>
			/// <returns>Value of <c>System.Boolean</c></returns>
			public bool IsStyleChanged
			{
				get { return m_styleChanged; }
				set { m_styleChanged = value; }
			}
			/// <summary>
			/// Gets or sets whether the closed state has changed
			/// </summary>
			/// <returns>Value of <c>System.Boolean</c></returns>
			public bool IsClosedChanged
			{
				// A change to the closed state counts as a full change in LB, not as a
				// visibility-only change.
				get { return m_closedChanged; }
				set { m_closedChanged = value; }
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
			/// Gets or sets whether the end head type has changed
			/// </summary>
			/// <returns>Value of <c>System.Boolean</c></returns>
			public bool IsEndHeadTypeChanged
			{
				get { return m_endHeadTypeChanged; }
				set { m_endHeadTypeChanged = value; }
			}
			/// <summary>
			/// Gets or sets whether the start head angle has changed
			/// </summary>
			/// <returns>Value of <c>System.Boolean</c></returns>
			public bool IsStartHeadAngleChanged
			{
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
			/// Gets or sets whether the start head type has changed
			/// </summary>
			/// <returns>Value of <c>System.Boolean</c></returns>
			public bool IsStartHeadTypeChanged
			{
				get { return m_startHeadTypeChanged; }
				set { m_startHeadTypeChanged = value; }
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
			/// Gets or sets whether the join style has changed
			/// </summary>
			/// <returns>Value of <c>System.Boolean</c></returns>
			public bool IsJoinStyleChanged
			{
				// Join style exists here but not for the line annotation. It is included in both
				// LB and MB.
				get { return m_joinStyleChanged; }
				set { m_joinStyleChanged = value; }
			}

			/// <summary>
			/// These backing fields default to false. Nothing in this class resets them.
			/// </summary>
			private bool m_visibilityChanged;
			private bool m_pointChanged;
			private bool m_colorChanged;
			private bool m_widthChanged;
			private bool m_styleChanged;
			private bool m_closedChanged;
			private bool m_opacityChanged;
			private bool m_headFillColorChanged;
			private bool m_endHeadAngleChanged;
			private bool m_endHeadLengthChanged;
			private bool m_endHeadTypeChanged;
			private bool m_startHeadAngleChanged;
			private bool m_startHeadLengthChanged;
			private bool m_startHeadTypeChanged;
			private bool m_capStyleChanged;
			private bool m_joinStyleChanged;

			#region Constructors

			/// <summary>
			/// This class constructor
			/// </summary>
			/// <param name="p_owner">Annotation the structure belongs to</param>
			/// <param name="p_pdfName">Parent object of the structure</param>
			public NPC(ImGearPDFAnnotation p_owner, SPC p_pdfName)
				: base(p_owner, p_pdfName)
			{

			}

			#endregion

		}
	}
}
