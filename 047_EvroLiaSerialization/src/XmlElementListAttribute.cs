using System;
using System.Collections;
using System.Collections.Generic;
using System.Xml;

namespace EvroLia.Serialization {
	/// <summary>
	/// Writes all items inside one element named after the member; reading clears or creates the
	/// collection and adds each child element in order.
	/// </summary>
	[AttributeUsageAttribute(AttributeTargets.All)]
	public class XmlElementListAttribute : XmlListBaseClass
	{
        //============================================================
        #region Construction

        /// <summary>
        ///   Creates a serializable XML element attribute.
        /// </summary>
        public XmlElementListAttribute()
        {
		}

		public override void WriteTo(XmlWriter writer, object instance)
		{
            // If no children: no XML output
			IEnumerable list = GetFilledList(instance);
            if(list == null) {
                return;
            }

            writer.Writer.WriteStartElement(MemberName);
			int n = 0;
            foreach(object listItem in list) {
				if(listItem == null) {
					continue;
				}
				XmlSerializableAttribute xmlValue = XmlStore.GetXmlSerializer(listItem.GetType());
				xmlValue.SetNumber(n++);
                xmlValue.WriteTo(writer, listItem);
            }
            writer.Writer.WriteEndElement();
		}

		public override void ReadFrom(XmlReader reader, object instance)
		{
			// Skip child list tag
			reader.Reader.Read();

            // Create a new list if it doesn't exist yet
            // otherwise clear the already existing list;
            // array items are gathered first, as the array's length is fixed
			object list = m_IsArray ? new ArrayList() : GetOrCreateList(instance);

			// Read all child elements
			while(reader.Reader.NodeType != XmlNodeType.EndElement) {
				// Only elements may appear between the list tags; anything else stops reading with
				// an error.
				reader.ExpectNodeType(XmlNodeType.Element, this);
				object itemInstance = XmlStore.GetXmlSerializer(reader.Name).ReadFrom(reader, null);
				if(m_IsArray) {
					((ArrayList)list).Add(itemInstance);
				}
				else {
					m_InvokeParameter[0] = itemInstance;
					m_AddMethod.Invoke(list, m_InvokeParameter);
				}
			}
			if(m_IsArray) {
				ArrayList items = (ArrayList)list;
				items.CopyTo(GetOrCreateArray(instance, items.Count));
			}

			// Skip the "end of list element" tag
			reader.Reader.Read();
		}

		#endregion
	}
}
