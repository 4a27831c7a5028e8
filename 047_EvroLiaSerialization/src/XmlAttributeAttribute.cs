/*
 * Serializes a field or property as an XML attribute named after the member. Compile takes a
 * custom stringizer from XmlStore for the member type if one exists. Otherwise only string, int,
 * char, bool, byte and enum types are accepted, so the final branch of ReadFrom sees only enums.
 * Chars get a hex escape form when they are not valid as text.
 */
using System;
using System.Reflection;

namespace EvroLia.Serialization {
	[AttributeUsageAttribute(AttributeTargets.All)]
	public class XmlAttributeAttribute : XmlAttributeBaseClass
	{
		private XmlStringizableAttribute 			m_Stringizer;

		//============================================================
        #region Construction

        /// <summary>
        ///   Creates a serializable XML attribute.
        /// </summary>
        public XmlAttributeAttribute()
        {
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

            // Look if the value type is already a class with 
            // an XmlStringize attribute
            m_Stringizer = XmlStore.TryGetOrCreateXmlStringizer(m_ValueType);
            if(m_Stringizer == null) {
				CompileSimpleValueType();
			}
		}

		void WriteChar(XmlWriter writer, object instance)
		{
			string xmlValue = GetValue(instance).ToString();
			try {
				xmlValue.IsNormalized();
			}
			catch(Exception) {
				xmlValue = string.Format("0x{0:X4}", (int)(xmlValue[0]));
			}
			writer.Writer.WriteAttributeString(MemberName, xmlValue);
		}

		public override void WriteTo(XmlWriter writer, object instance)
		{
			if(m_ValueType == typeof(char)) {
				WriteChar(writer, instance);
				return;
			}

			object value = GetValue(instance);
			// A null value is an error for non-class member types; for class types it simply
			// writes no attribute.
			if(value == null && !m_ValueType.IsClass) {
				throw new SerializationException(this, "Cannot retrieve value for attribute {0}.", m_MemberInfo.Name);
			}
			string xmlValue = null;
			if(m_Stringizer != null) {
				// Let custom class do the formatting
				xmlValue = m_Stringizer.FormatXmlValue(value);
			}
			else if(value != null) {
				xmlValue = value.ToString();
			}
			if(xmlValue != null) {
				writer.Writer.WriteAttributeString(MemberName, xmlValue);
			}
		}

		char ParseChar(string xmlValue)
		{
			try {	
				// Accepts a single character or the "0x" hex form that WriteChar writes; anything
				// else, or unparsable hex, becomes 0x7F.
				if(xmlValue.Length == 1) {
					return xmlValue[0];
				}
				if(xmlValue.StartsWith("0x")) {
					return (char)int.Parse(xmlValue.Substring(2), System.Globalization.NumberStyles.HexNumber);
				}
				return (char)0x7F;
			}
			catch(Exception) {
				return (char)0x7F;
			}
		}

		public override void ReadFrom(XmlReader reader, object instance)
		{
			string xmlValue = reader.Reader.GetAttribute(MemberName);
			// A missing attribute leaves the member's current value untouched.
			if(xmlValue == null) { 
				// Use default value
				return;
			}

			if(m_Stringizer != null) {
				// Custom class does the parsing
				object value = GetValue(instance);
				object newValue = m_Stringizer.ParseXmlValue(value, xmlValue);
				if(m_ValueType.IsValueType || newValue != value) {
					SetValue(instance, newValue);
				}
			}
			else
			if(m_ValueType == typeof(string)) {
				SetValue(instance, xmlValue);
			}
			else
			if(m_ValueType == typeof(int)) {
				SetValue(instance, System.Convert.ToInt32(xmlValue));
			}
			else
			if(m_ValueType == typeof(char)) {
				SetValue(instance, ParseChar(xmlValue));
			}
			else
			if(m_ValueType == typeof(bool)) {
				SetValue(instance, System.Convert.ToBoolean(xmlValue));
			}
			else
			if(m_ValueType == typeof(byte)) {
				SetValue(instance, System.Convert.ToByte(xmlValue));
			}
			else { // Enum
				// Enum.Parse accepts member names and numeric strings; unknown names throw.
				object enumValue = Enum.Parse(m_ValueType, xmlValue);
				SetValue(instance, enumValue);
			}
		}

		void CompileSimpleValueType()
		{
			if(m_ValueType == typeof(string)) { return; }
			if(m_ValueType == typeof(int)) { return; }
			if(m_ValueType == typeof(char)) { return; }
			if(m_ValueType == typeof(bool)) { return; }
			if(m_ValueType == typeof(byte)) { return; }
			if(m_ValueType.IsEnum) { return; }

			throw new SerializationException(this, "Serialization of type is not implemented: {0}", m_ValueType.ToString());
		}

		#endregion
	}

}
