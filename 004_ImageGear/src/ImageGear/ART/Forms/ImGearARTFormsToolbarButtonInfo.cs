namespace ImageGear.ART.Forms
{
	using System.Drawing;

	/// <summary>
	/// ImGearARTFormsToolbarButtonInfo class declaration.
	/// </summary>
	/// 
	/// <remarks>
	/// The ImGearARTFormsToolbarButtonInfo class enables you to specify the image file, the tooltip text,
	/// and the user string type of a button displayed in the default ImGearARTFormsToolBar.
	/// Use the ImGearARTFormsToolBar.ButtonInformation public property to specify this information
	/// for each button in the default toolbar.
	///
	/// <para><b>Hierarchy</b></para>
	///
	/// ImGearARTFormsToolbarButtonInfo
	/// 
	/// <para><b>Remarks</b></para>
	///
	/// Instantiate this class as needed, and populate the members with the desired information.
	/// Store these instances in an array.  Supply this array to the ImGearARTFormsToolBar.ButtonInformation property
	/// to customize the buttons of the default ImGearARTFormsToolBar.
	/// </remarks>
	///
	/// <example>
	/// <para><b>Code sample</b></para>
	/// 
	/// Assume in this example that the files freehand.jpg, line.jpg, square.jpg, circle.jpg,
	/// and hotspot.jpg exist in your working directory.
	/// This example creates an array of ImGearARTFormsToolbarButtonInfo instances that are each populated with
	/// the proper UserString type for the annotation, the proper tooltip text, and each with the
	/// proper JPG file that will be used for each of the buttons in the default ImGearARTFormsToolBar instance.
	/// This array is supplied to the ImGearARTFormsAnnotator instance's ART forms toolbar, which modifies the image
	/// for each button and the tooltip that is shown when the user hovers over each button.
	/// Notice that the proper orientation is assigned to the rotate left and rotate right buttons upon
	/// construction of the buttons.
	/// As a note to the rectangle button creation you would notice that there are two very similar types
	/// of rectangle - one is transparent and one isn't.  The names of the two are RectangleBorder and Rectangle.
	/// We used the transparent one here as it is the one you would most likely want to use over an opaque one.
	/// To learn more about the differences, see the ImGearARTFormsRectangleController class and other 
	/// FormsMarkControllers as well as ImGearARTRectangle and ImGearARTRectangleBorder ART marks.
	/// 
	/// <code language="c#" source="Art\Formssamples\Cs\VS_AnnotatingAnImage_Win\VS_AnnotatingAnImage_WinDlg.cs#68" region="ToolbarButtonInfo" title="Demonstrates how to instantiate ImGearARTFormsToolbarButtonInfo instances and then supply them to an ImGearARTFormsToolBar instance.">
	/// </code>
	/// </example>
	public class ImGearARTFormsToolbarButtonInfo
	{
		/// <summary>
		/// The three values are kept as given, with no checks; a null in any of them is stored
		/// unchanged.
		/// </summary>
		private string m_userType;
		private string m_tooltip;
		/// <summary>
		/// The bitmap is held by reference and never disposed by this class, so whoever creates it
		/// owns it.
		/// </summary>
		private Bitmap m_image;

		/// <summary>
		/// Instantiates an instance of the ImGearARTFormsToolbarButtonInfo class.
		/// </summary>
		public ImGearARTFormsToolbarButtonInfo()
		{
		}

		/// <summary>
		/// Gets or sets the string that uniquely identifies the ART mark type.
		/// </summary>
		///
		/// <remarks>
		/// This is useful in code when you would like to know which ART mark type
		/// was selected within your actions in the ImGearARTFormsToolBar.
		/// </remarks>
		///
		/// <seealso cref="ImGearARTFormsToolBar.ArtMarkSelected"/>
		public string UserType
		{
			// Other code matches on this text to tell which mark type was chosen, so it must be
			// unique among the buttons.
			get { return this.m_userType; }
			set { this.m_userType = value; }
		}

		/// <summary>
		/// Gets or sets the text for the tooltip to be shown when the mouse is hovered over
		/// the button in the ImGearARTFormsToolBar instance.
		/// </summary>
		public string Tooltip
		{
			get { return m_tooltip; }
			set { m_tooltip = value; }
		}

		/// <summary>
		/// Gets or sets the Bitmap that will be shown as the button in the ImGearARTFormsToolBar
		/// instance.
		/// </summary>
		public Bitmap Image
		{
			get { return m_image; }
			set { m_image = value; }
		}
	}
}
