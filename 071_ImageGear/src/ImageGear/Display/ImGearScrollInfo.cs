namespace ImageGear.Display
{
	/// <summary>
	/// The ImGearScrollInfo Structure.
	/// </summary>
	///
	///	<remarks>
	///	    The ImGearScrollInfo structure holds ImGearScrollComponentInfo structures.
	///		
	///		The ImGearScrollComponentInfo describes the current state of a horizontal
	///		and vertical scroll bar.
	/// </remarks>
	///		
	/// <since>ImageGear .NET 25.0.3144.2625</since>
	public struct ImGearScrollInfo : IImGearDisplayObject
	{
		/// <summary>
		/// Represents the horizontal scroll bar's ImGearScrollComponentInfo
		/// </summary>
		///	<remarks>
		///	    This variable represents the horizontal scroll bar's 
		///		ImGearScrollComponentInfo structure.
		///	</remarks>
		///			
		/// <since>ImageGear .NET 25.0.3144.2625</since>
		public ImGearScrollComponentInfo Horizontal;

		/// <summary>
		/// Represents the vertical scroll bar's ImGearScrollComponentInfo
		/// </summary>
		///	<remarks>
		///	    This variable represents the vertical scroll bar's 
		///		ImGearScrollComponentInfo structure.
		///	</remarks>
		///		
		/// <since>ImageGear .NET 25.0.3144.2625</since>
		public ImGearScrollComponentInfo Vertical;

		/// <summary>
		/// Initializes the scroll bar to default values
		/// </summary>
		///	<remarks>
		///	    This method initializes the default scroll bar values
		///	</remarks>
		///		
		/// <since>ImageGear .NET 25.0.3144.2625</since>
		public void InitToDefault()
		{
			// Defaults are an empty range at position 0 with automatic scroll bars on both axes.
			Horizontal.Max = Horizontal.Min = Horizontal.Pos = Horizontal.Page = 0;
			Horizontal.Mode = ImGearScrollBarModes.SCROLLBAR_AUTO;

			Vertical.Max = Vertical.Min = Vertical.Pos = Vertical.Page = 0;
			Vertical.Mode = ImGearScrollBarModes.SCROLLBAR_AUTO;
		}

		/// <summary>
		/// Copies the scroll information from the passed structure
		/// </summary>
		///	<remarks>
		///	    This method copies the contents of the passed structure
		///		into this structure
		///	</remarks>
		///		
		/// <since>ImageGear .NET 25.0.3144.2625</since>
		public void CopyFrom(IImGearDisplayObject value)
		{
			// The cast throws InvalidCastException when value is not an ImGearScrollInfo, before
			// this instance is touched.
			var scrollinfo = (ImGearScrollInfo)value;
			// Both fields are overwritten right after, so the reset leaves no trace in the result.
			InitToDefault();

			// Each ImGearScrollComponentInfo is assigned as a whole, so a struct copy replaces
			// every field at once.
			this.Horizontal = scrollinfo.Horizontal;
			this.Vertical = scrollinfo.Vertical;
		}
	} // public struct ImGearScrollInfo : IImGearDisplayObject
} // namespace ImageGear.Display
