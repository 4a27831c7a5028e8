using System;

namespace ImageGear.Core
{
	/// <summary>
	/// This is a value type, so copies of a record are independent; an assignment to a copy's Tag
	/// or Name does not alter the original.
	/// </summary>
	public struct ImGearCommonMetadataDictRecord : IImGearMetadataDictRecord
	{
		private Int32 m_tag;
		private String m_name;

		/// <summary>Gets or sets the identifier that represents the meta data entry.</summary>
		/// <value>An <see cref="Int32"/> value.</value>
		/// <remarks>
		///     <para>This property identifies the meaning of the data associated with the meta data entry.</para>
		///     <para>The following values are most commonly used to identify the different categories of meta data entries:</para>
		///     <list type="table">
		///     <listheader>
		///     <term>Meta Data Type</term>
		///     <description>Tag Value bit mask and shift</description>
		///     </listheader>
		///     <item>
		///     <term>Public Tag</term>
		///     <description>0xFFFF, 0</description>
		///     </item>
		///     <item>
		///     <term>Higher-level IFD Tag</term>
		///     <description>0xFFFF, 0</description>
		///     </item>
		///     <item>
		///     <term>IPTC Record Number</term>
		///     <description>0xFF80000, 19</description>
		///     </item>
		///     <item>
		///     <term>IPTC Record Element Number</term>
		///     <description>0x3F800, 11</description>
		///     </item>
		///     </list>
		/// </remarks>
		public Int32 Tag
		{
			get
			{
				return m_tag;
			}
			set
			{
				m_tag = value;
			}
		}
		/// <summary>Gets or sets the user-legible name that identifies the type of data contained within the meta data entry.</summary>
		/// <value>Its value may be <see langword="null" />.</value>
		/// <remarks>
		///     <para>This property identifies the data you are working with whose costant ID is included in the <see cref="Tag" /> property.</para>
		/// </remarks>
		public String Name
		{
			get
			{
				return m_name;
			}
			set
			{
				m_name = value;
			}
		}
		/// <summary>Initializes a new instance of the <see cref="ImGearCommonMetadataDictRecord" /> structure.</summary>
		/// <param name="tag">The tag.</param>
		/// <param name="name">The name.</param>
		public ImGearCommonMetadataDictRecord(Int32 tag, String name)
		{
			m_tag = tag;
			m_name = name;
		}
	}
}
