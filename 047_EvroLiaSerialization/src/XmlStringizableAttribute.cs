/*
 * Converts values of a marked class or struct to and from a single XML string. Compile looks up
 * the constructors and the named getter and setter methods once. FormatXmlValue then calls the
 * getter or ToString, and ParseXmlValue either passes the string to an existing instance's setter
 * or builds a new instance. XmlStore caches one instance per type and compiles it on first lookup.
 */
using System;
using System.Reflection;
using System.Text;

namespace EvroLia.Serialization
{
	[AttributeUsage(AttributeTargets.All)]
	public class XmlStringizableAttribute : Attribute, ISerializationExceptionSource
	{
		private MemberInfo m_MemberInfo;
		private ConstructorInfo m_DefaultConstructorInfo;
		private ConstructorInfo m_InitializingConstructorInfo;
		private MethodInfo m_GetXmlValueMethodInfo;
		private MethodInfo m_SetXmlValueMethodInfo;

		/// <summary>
		/// Optional name of a public method whose result, through ToString, becomes the XML text.
		/// When it is null, the value's own ToString is used.
		/// </summary>
		public string GetXmlValue { get; set; }
		/// <summary>
		/// Name of the method that receives the XML string, settable only through the constructor.
		/// </summary>
		private string SetXmlValue { get; set; }

		/// <summary>
		/// One array, reused by every ParseXmlValue call to pass the string argument.
		/// </summary>
		private object[] m_InvokeParameter = new object[1];

		public XmlStringizableAttribute()
		{
			GetXmlValue = null;
			SetXmlValue = null;
		}

		public XmlStringizableAttribute(
			string setXmlValue
		)
		{
			GetXmlValue = null;
			SetXmlValue = setXmlValue;
		}

		public override string ToString()
		{
			StringBuilder sb = new StringBuilder();

			sb.Append("[XmlStringizable(");

			TellString(sb, SetXmlValue);

			if (GetXmlValue != null)
			{
				sb.Append(", GetXmlValue=");
				TellString(sb, GetXmlValue);
			}

			sb.Append(")]");
			return sb.ToString();
		}

		public string FormatSource()
		{
			return ToString();
		}

		public void Compile(
			MemberInfo memberInfo
		)
		{
			if (m_MemberInfo != null)
				return;

			m_MemberInfo = memberInfo;
			Type memberType = m_MemberInfo as Type;
			if (memberType == null)
				throw new SerializationException("[XmlStringizable] must be used at class- or struct-scope only.");

			// Constructors are looked up for classes only, so a struct can be parsed only into an
			// existing instance passed to ParseXmlValue.
			if (memberType.IsClass)
			{
				m_DefaultConstructorInfo = memberType.GetConstructor(Type.EmptyTypes);
				m_InitializingConstructorInfo = memberType.GetConstructor(new Type[] { typeof(string) });
			}

			// A named method that cannot be found on the type or its interfaces throws here,
			// during compilation instead of while reading.
			m_SetXmlValueMethodInfo = GetMethodInfo(SetXmlValue);
			m_GetXmlValueMethodInfo = GetMethodInfo(GetXmlValue);
		}

		public string FormatXmlValue(
			object value
		)
		{
			if (value == null)
				return null;

			if (m_GetXmlValueMethodInfo == null)
				return value.ToString();

			return m_GetXmlValueMethodInfo.Invoke(value, null).ToString();
		}

		public object ParseXmlValue(
			object stringizable,
			string xmlValue
		)
		{
			// Order: an existing instance gets the setter; otherwise a string constructor is used;
			// otherwise the default constructor and then the setter. Example: a class with both a
			// (string) constructor and a setter, parsed with no instance, uses only the
			// constructor.
			m_InvokeParameter[0] = xmlValue;
			if (stringizable != null)
			{
				m_SetXmlValueMethodInfo.Invoke(stringizable, m_InvokeParameter);
				return stringizable;
			}

			if (m_InitializingConstructorInfo != null)
			{
				stringizable = m_InitializingConstructorInfo.Invoke(m_InvokeParameter);
				return stringizable;
			}

			if (m_DefaultConstructorInfo != null)
			{
				stringizable = m_DefaultConstructorInfo.Invoke(null);
				m_SetXmlValueMethodInfo.Invoke(stringizable, m_InvokeParameter);
				return stringizable;
			}

			throw new SerializationException(this, "Missing constructor for type {0}", m_MemberInfo.ToString());
		}

		private MethodInfo GetMethodInfo(Type type, string methodName)
		{
			// Searches the type's public methods, then recurses into its interfaces.
			// Type.GetMethod throws AmbiguousMatchException when the name is overloaded.
			MethodInfo methodInfo = type.GetMethod(methodName);
			if (methodInfo != null)
				return methodInfo;

			foreach (Type interfaceType in type.GetInterfaces())
			{
				methodInfo = GetMethodInfo(interfaceType, methodName);
				if (methodInfo != null)
					return methodInfo;
			}

			return null;
		}

		private MethodInfo GetMethodInfo(string methodName)
		{
			// A null name means the method is optional and yields null; a named but missing method
			// throws.
			if (methodName == null)
				return null;

			MethodInfo mi = null;

			Type memberType = m_MemberInfo as Type;
			if (memberType != null)
				mi = GetMethodInfo(memberType, methodName);

			if (mi != null)
				return mi;

			throw new SerializationException("Method not found: {0}", methodName);
		}

		private void TellString(StringBuilder sb, string s)
		{
			// Example: SetXmlValue "Parse" and GetXmlValue "Format" render as
			// [XmlStringizable("Parse", GetXmlValue="Format")].
			if (s == null)
			{
				sb.Append("null");
				return;
			}

			sb.Append('"');
			sb.Append(s);
			sb.Append('"');
		}
	}
}
