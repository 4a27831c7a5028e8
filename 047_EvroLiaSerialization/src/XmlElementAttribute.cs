using System;
using System.Reflection;
using System.Xml;

namespace EvroLia.Serialization {
	/// <summary>
	///   Implements serialization as nested child element.
	///   Possible field and property types are defined by XmlStore.
	/// </summary>
    /// <remarks>
    ///  Note that any cycles are converted to reference elements
    ///  pointing to existing elements.
    /// </remarks>
	[AttributeUsageAttribute(AttributeTargets.All)]
	public class XmlElementAttribute : XmlAttributeBaseClass
	{
		XmlSerializableAttribute					m_XmlSerializableAttribute;

        //============================================================
        #region Construction

        /// <summary>
        ///   Creates a serializable XML element attribute.
        /// </summary>
        public XmlElementAttribute()
        {
		}

		public override SerializationScheme SerializationScheme
		{
			get
			{
				return SerializationScheme.Element;
			}
		}
		#endregion

		#region Code generation

		public override void Compile(MemberInfo memberInfo)
		{
			if(m_MemberInfo != null) {
				return;
			}
			m_MemberInfo = memberInfo;

			// Find out field or property type
			CompileValueType();

			// Compile a handler for this type, and all required subtypes
			m_XmlSerializableAttribute = XmlStore.GetOrCreateXmlSerializer(m_ValueType);
		}

		/// <summary>
		/// Must run before WriteTo so objects met twice already hold identifiers.
		/// </summary>
		public override void PreWriteStep(XmlWriter writer, object instance)
        {
            // Associate all 'IXmlSerializable' instances with an identifier
            // so a second reference leads to a 'Reference' XML element
			object element = GetValue(instance);
            if(element != null) {
                m_XmlSerializableAttribute.RunPreWriteSteps(writer, element);
            }
        }

		public override void WriteTo(XmlWriter writer, object instance)
		{
			object element = GetValue(instance);
            if(element != null) {
                // The member name wraps the value's own element, so the nested element names the
                // serializer on read.
                writer.Writer.WriteStartElement(MemberName);
                m_XmlSerializableAttribute.WriteTo(writer, element);
                writer.Writer.WriteEndElement();
            }
		}

		public override void ReadFrom(XmlReader reader, object instance)
		{
			// Consumes the wrapper element: empty wrapper leaves the value unchanged; otherwise
			// the inner element's name picks the serializer, which may refill the old object.
			string elementName = reader.Name;
			reader.Reader.Read();
			if(reader.Reader.NodeType == XmlNodeType.Element) {
				object oldValue = GetValue(instance);
				object newValue = XmlStore.GetXmlSerializer(reader.Reader.Name).ReadFrom(reader, oldValue);
				if(newValue != oldValue) {
					SetValue(instance, newValue);
				}
			}
			reader.ExpectEndElement(elementName, this);
			// Moves past the wrapper's end tag so the next member starts on its own node.
			reader.Reader.Read();
		}

		#endregion
	}

}
