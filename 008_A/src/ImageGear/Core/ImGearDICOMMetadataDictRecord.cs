using ImageGear.Formats;
using ImageGear.Formats.DICOM;
namespace ImageGear.Core
{
	/// <summary>
	/// Dictionary meta data record
	/// </summary>
	public class ImGearDICOMMetadataDictRecord : IImGearMetadataDictRecord
	{
		/// <summary>
		/// Tag value
		/// </summary>
		private int m_nTag = 0;

		/// <summary>
		/// Value representation 
		/// </summary>
		public ImGearDICOMValueRepresentations ValueRepresentation;

		/// <summary>
		/// Maximum value multiplicity 
		/// </summary>
		public int MaxMultiplicity;
		
		/// <summary>
		/// Name
		/// </summary>
		private string m_sName = null;

		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="tag">
		/// Tag value. The upper 16 bits are the group number and the lower 16 bits are the element number.
		/// </param>
		/// <param name="name">
		/// Text description or name of meta data. For DICOM meta data this is a descriptive name or 
		/// keyword for the DICOM data element.
		/// </param>
		/// <param name="valueRepresentation">
		/// Data element value representation according to DICOM part 5 table 6.2-1.
		/// </param>
		/// <param name="maxValueMultiplicity">
		/// Maximum value multiplicity, i.e. maximum allowed number of values for this data element.
		/// </param>
		public ImGearDICOMMetadataDictRecord(int tag, string name, ImGearDICOMValueRepresentations valueRepresentation, int maxValueMultiplicity)
		{
			// Fields are assigned as given, with no check on the tag layout, name or multiplicity;
			// a null name is stored as null.
			m_nTag = tag;
			m_sName = name;
			ValueRepresentation = valueRepresentation;
			MaxMultiplicity = maxValueMultiplicity;
		}

		#region IImGearMetadataDictRecord Members

		/// <summary>
		/// Meta data tag. 
		/// </summary>
		public int Tag
		{
			get
			{
				return m_nTag;
			}
			// The tag is settable after construction, so a record already placed in a lookup table
			// can change the key it is found under.
			set
			{
				m_nTag = value;
			}
		}

		/// <summary>
		/// Meta data name
		/// </summary>
		public string Name
		{
			get
			{
				return m_sName;
			}
			// The name is stored by reference, and the expanded copies made by the dictionary all
			// receive the same string instance.
			set
			{
				m_sName = value;
			}
		}

		#endregion

	}
}
