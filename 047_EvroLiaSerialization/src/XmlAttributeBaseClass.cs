/*
 * Common base of the member-marking attributes: it derives a display name from the class name,
 * binds to a field, property or method in Compile, and reads and writes the member's value by
 * reflection. Subclasses implement WriteTo and ReadFrom, may override PreWriteStep and Assign, and
 * use the value-type and method lookup helpers after Compile. The class is also the exception
 * source, so errors carry "[Name]" as their Source.
 */
using System;
using System.Collections.Generic;
using System.Reflection;

namespace EvroLia.Serialization {

	public abstract class XmlAttributeBaseClass :Attribute, IXmlDescriptor, ISerializationExceptionSource 
	{
        //============================================================
        #region Construction

        /// <summary>
        ///   Conventional suffix for attribute names taken from System.Attribute.
        ///   Auto-defaults a XML element name.
        /// </summary>
        public const string ProgramAttributeNameSuffix = "Attribute";

		protected string					m_ProgramAttributeName;


		/// <summary>
		///   Creates a serializable XML element attribute.
		/// </summary>
		public XmlAttributeBaseClass()
		{
			// Strips the "Attribute" suffix: XmlGraphAttribute becomes "XmlGraph", which ToString
			// shows as "[XmlGraph]".
			m_ProgramAttributeName = GetType().Name;
			if(m_ProgramAttributeName.EndsWith(ProgramAttributeNameSuffix)) {
				int len = m_ProgramAttributeName.Length - ProgramAttributeNameSuffix.Length;
				m_ProgramAttributeName = m_ProgramAttributeName.Remove(len);
			}
		}
		#endregion

		public override string ToString()
        {
			return string.Format("[{0}]", m_ProgramAttributeName);
        }

		public virtual MemberInfo MemberInfo
		{
			get
			{
				return m_MemberInfo;
			}
		}

		public virtual string ProgramAttributeName
		{
			get
			{
				return m_ProgramAttributeName;
			}
		}

		public virtual string MemberName
		{
			get
			{
				// Only valid after Compile has bound the member.
				return m_MemberInfo.Name;
			}
		}

		public virtual string ElementName
		{
			get
			{
				return null;
			}
		}

		public virtual SerializationScheme SerializationScheme
		{
			get
			{
				return SerializationScheme.Attribute;
			}
		}

		#region Code generation

		protected MemberInfo							m_MemberInfo;

		/// <summary>
		///   Resolves the attribute into a member info.
		/// </summary>
		/// <param name="memberInfo"> 
		///   The member info of an assumedly marked field or property.
		/// </param>
		public abstract void Compile(MemberInfo memberInfo);

		protected Type								m_ValueType;

		public virtual object GetValue(object instance)
        {
            if(m_MemberInfo as FieldInfo != null) {
                return (m_MemberInfo as FieldInfo).GetValue(instance);
            }
            else
            if(m_MemberInfo as PropertyInfo != null) {
                return (m_MemberInfo as PropertyInfo).GetValue(instance, null);
            }
			// Members that are neither field nor property read as null.
			return null;
		}

        public virtual void SetValue(object instance, object value)
        {
			// Any reflection failure, such as a type mismatch, is rethrown as a
			// SerializationException naming this attribute.
			try { 
				if(m_MemberInfo as FieldInfo != null) {
					(m_MemberInfo as FieldInfo).SetValue(instance, value);
				}
				if(m_MemberInfo as PropertyInfo != null) {
					(m_MemberInfo as PropertyInfo).SetValue(instance, value, null);
				}
			}
			catch(Exception e) {
				throw new SerializationException(this, "Assignment failed: {0}", e.ToString());
            }
		}

        public abstract void WriteTo(XmlWriter writer, object instance);
		public abstract void ReadFrom(XmlReader reader, object instance);

		public virtual void PreWriteStep(XmlWriter writer, object instance)
        {
        }


		/// <summary>
		/// Hook that receives stored XML text for subclasses that read it later; the default does
		/// nothing.
		/// </summary>
		public virtual void Assign(XmlReader reader, object instance, string xmlString)
        {
        }

		public string FormatSource()
		{
			return ToString();
		}

		protected void CompileValueType()
		{
			// Sets m_ValueType, which TryGetMethodInfo and GetMethodInfo search, so it must run
			// before them; methods and other members are rejected.
			if(m_MemberInfo as FieldInfo != null) {
				m_ValueType = (m_MemberInfo as FieldInfo).FieldType;
			}
			else
			if(m_MemberInfo as PropertyInfo != null) {
				m_ValueType = (m_MemberInfo as PropertyInfo).PropertyType;
			}
			else {
				throw new SerializationException(this,
					"[{0}] must be used for properties or fields only.", ProgramAttributeName
					);
			}
		}

		protected void CompileMethod()
		{
			if(m_MemberInfo as MethodInfo == null) {
				throw new SerializationException(this,
					"[{0}] must be used for methods only.", ProgramAttributeName
					);
			}
		}

		protected MethodInfo TryGetMethodInfo(string methodName)
		{
			// A null name means no method is wanted, so it returns null instead of failing.
			if(methodName == null) {
				return null;
			}
			return m_ValueType.GetMethod(methodName);
		}

		protected MethodInfo GetMethodInfo(string methodName)
		{
			if(methodName == null) {
				return null;
			}
			MethodInfo methodInfo = m_ValueType.GetMethod(methodName);
			if(methodInfo == null) {
				throw new SerializationException(this, "Method not found: {0}", methodName);
			}
			return methodInfo;
		}

		/// <summary>
		/// One-element argument array reused for reflective calls; callers set slot 0 just before
		/// each Invoke.
		/// </summary>
		protected object[]						m_InvokeParameter = new object[1];

		#endregion
	}

}
