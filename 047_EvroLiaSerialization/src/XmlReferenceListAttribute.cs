/*
 * Serializes a list as one element whose text is the items' identifiers separated by spaces, with
 * -1 for null, as in "3 -1 7". Reading is deferred: the text is queued on the reader, and Assign
 * parses each number, resolves it through the reader and appends the result.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;

namespace EvroLia.Serialization {
	[AttributeUsageAttribute(AttributeTargets.All)]
	public class XmlReferenceListAttribute : XmlListBaseClass
	{
        //============================================================
        #region Construction

        /// <summary>
        ///   Creates a serializable XML element attribute.
        /// </summary>
        public XmlReferenceListAttribute()
        {
			m_IsReferenceList = true;
		}
		#endregion

		public override void WriteTo(XmlWriter writer, object instance)
		{
            // If no children: no XML output
			IEnumerable list = GetFilledList(instance);
            if(list == null) {
                return;
            }

			writer.Writer.WriteStartElement(MemberName);
            StringBuilder identifierString = new StringBuilder();

			bool isFirst = true;
            foreach(object listItem in list) {
                if(isFirst) {
                    isFirst = false;
                }
                else {
                    identifierString.Append(' ');
                }
                // Non-primitive items receive their identifiers in PreWriteStep.
                int index = listItem == null ? -1 : writer.GetIdentifier(listItem);
                identifierString.Append(index);
            }
			writer.Writer.WriteString(identifierString.ToString());
            writer.Writer.WriteEndElement();
		}

		public override void ReadFrom(XmlReader reader, object instance)
		{
			// Delayed reference resolution:
			string xmlValue = reader.ReadText(this);
			reader.AddDelayedAssignment(this, instance, xmlValue);
		}

		public override void Assign(XmlReader reader, object instance, string xmlString)
		{
			// Array items are gathered first, as the array's length is fixed
			object list = m_IsArray ? new ArrayList() : GetOrCreateList(instance);

			ListReader listReader = new ListReader(this, reader);
			listReader.Open(xmlString);
			// Whitespace before and after each number is skipped, so an empty or blank text adds
			// nothing but still clears an existing list.
			listReader.SkipWhiteSpace();
			while(listReader.HasUnreadText) {
				if(m_IsArray) {
					((ArrayList)list).Add(listReader.ReadItem());
				}
				else {
					m_InvokeParameter[0] = listReader.ReadItem();
					m_AddMethod.Invoke(list, m_InvokeParameter);
				}
				listReader.SkipWhiteSpace();
			}
			if(m_IsArray) {
				ArrayList items = (ArrayList)list;
				// The array is sized exactly: the text "3 7" gives a length-2 array.
				items.CopyTo(GetOrCreateArray(instance, items.Count));
			}
		}
	}

}
