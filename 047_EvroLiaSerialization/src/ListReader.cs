/*
 * Reads one integer from the parser's text per call and resolves its decimal string to an object
 * through the XmlReader.
 */
namespace EvroLia.Serialization {
	internal class ListReader : StringParser
	{
		private IXmlDescriptor						m_Descriptor;
		private XmlReader							m_Reader;

		public ListReader(IXmlDescriptor descriptor, XmlReader reader)
		{
			m_Descriptor = descriptor;
			m_Reader = reader;
		}


		public object ReadItem()
		{
			int index = ReadInt();
			return m_Reader.ResolveReference(index.ToString());
		}

    }

}
