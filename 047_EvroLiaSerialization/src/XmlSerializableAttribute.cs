/*
 * Describes how one class maps to an XML element and does the element-level reading and writing
 * for it. Compile reflects over the class once, registers it with XmlStore, and sorts member
 * descriptors into attribute, element, children and add-child slots. WriteTo and ReadFrom then
 * walk those slots in the same order, handing each member to its descriptor. References between
 * objects go through the identifier tables of the writer and reader: WriteTo emits an id when the
 * pre-write pass numbered the instance, and ReadFrom declares that id before reading members.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.Reflection;

namespace EvroLia.Serialization
{
	[AttributeUsage(AttributeTargets.All)]
	public class XmlSerializableAttribute : Attribute, ISerializationExceptionSource
	{
		/// <summary>
		/// Name of an extra attribute that carries m_Number. Nothing is written while Numbering is
		/// empty or m_Number is still negative.
		/// </summary>
		public string Numbering { get; set; }
		private int m_Number = -1;

		private string m_ProgramAttributeName;
		private MemberInfo m_MemberInfo;
		private string m_ElementName;
		private ConstructorInfo m_ConstructorInfo;
		private XmlChildrenAttribute m_Children;
		private XmlAddChildMethodAttribute m_AddChildMethod;
		/// <summary>
		/// Keyed by MemberName. The first descriptor seen for a name is kept, so repeats reached
		/// through base types or interfaces are ignored.
		/// </summary>
		private Dictionary<string, IXmlDescriptor> m_XmlAttributes =
			new Dictionary<string, IXmlDescriptor>();
		private Dictionary<string, IXmlDescriptor> m_XmlElements =
			new Dictionary<string, IXmlDescriptor>();

		public XmlSerializableAttribute()
		{
			m_ProgramAttributeName = "XmlSerializable";
		}

		public XmlSerializableAttribute(
			string elementName
		)
		{
			m_ProgramAttributeName = "XmlSerializable";
			m_ElementName = elementName;
		}

		public override string ToString()
		{
			return string.Format("[{0}(\"{1}\")]", m_ProgramAttributeName, m_ElementName);
		}

		public string FormatSource()
		{
			return ToString();
		}

		internal string ElementName
		{
			get { return m_ElementName; }
		}

		internal void SetNumber(int number)
		{
			m_Number = number;
		}

		internal void Compile(MemberInfo memberInfo)
		{
			// Compiles once per attribute instance; later calls return immediately.
			if (m_MemberInfo != null)
				return;

			m_MemberInfo = memberInfo;

			Type memberType = m_MemberInfo as Type;
			if (memberType == null)
				throw new SerializationException(this, "[XmlSerializable] must be used at class-scope only.");

			// Without an explicit name, the element is the type's full name; for example, a class
			// Shapes.Circle becomes <Shapes.Circle>.
			if (m_ElementName == null)
				m_ElementName = memberType.FullName;

			XmlStore.RegisterSerializer(memberType, this);

			// check constructor
			m_ConstructorInfo = memberType.GetConstructor(Type.EmptyTypes);
			if (m_ConstructorInfo == null)
				throw new SerializationException(this, "Missing default constructor for class {0}.", memberType.FullName);

			// compile members and look for errors
			CompileMembers(memberType);
			// Children need a way to be added: either an [XmlAddChildMethod] member or an add
			// method found by the children descriptor itself. An add-child method without children
			// is an error.
			if (m_AddChildMethod != null)
			{
				if (m_Children == null)
					throw new SerializationException(this, "[XmlAddChildMethod] used without [XmlChildren].");
			}
			else
			{
				if (m_Children != null && !m_Children.HasAddMethod)
					throw new SerializationException(this, "Missing [XmlAddChildMethod].");
			}
		}

		/// <summary>
		/// Gives every descriptor a chance to number the objects it references before anything is
		/// written, in the same slot order that WriteTo uses.
		/// </summary>
		internal void RunPreWriteSteps(XmlWriter writer, object instance)
		{
			foreach (IXmlDescriptor descriptor in m_XmlAttributes.Values)
			{
				descriptor.PreWriteStep(writer, instance);
			}

			foreach (IXmlDescriptor descriptor in m_XmlElements.Values)
			{
				descriptor.PreWriteStep(writer, instance);
			}

			if (m_Children != null)
				m_Children.PreWriteStep(writer, instance);
		}

		internal void WriteTo(XmlWriter writer, object instance)
		{
			writer.Writer.WriteStartElement(ElementName);

			int id = writer.GetIdentifier(instance);
			// A negative id means nothing referenced this instance during the pre-write pass, so
			// no id attribute is written.
			if (id >= 0)
				writer.Writer.WriteAttributeString("id", id.ToString());

			if ((m_Number >= 0) && !string.IsNullOrEmpty(Numbering))
				writer.Writer.WriteAttributeString(Numbering, m_Number.ToString());

			foreach (IXmlDescriptor descriptor in m_XmlAttributes.Values)
			{
				descriptor.WriteTo(writer, instance);
			}

			foreach (IXmlDescriptor descriptor in m_XmlElements.Values)
			{
				descriptor.WriteTo(writer, instance);
			}

			if (m_Children != null)
				m_Children.WriteTo(writer, instance);

			writer.Writer.WriteEndElement();
		}

		internal object ReadFrom(
			XmlReader reader,
			object instance = null
		)
		{
			// Saved now because the reader moves on; the closing tag is checked against this name.
			string elementName = reader.Name;

			// A supplied instance is filled in place; otherwise a new one is built with the
			// default constructor found in Compile.
			if (instance == null)
				instance = m_ConstructorInfo.Invoke(null);

			if (reader.Reader.HasAttributes)
			{
				// The id is declared before members are read, so references from nested elements
				// back to this object resolve at once instead of being queued.
				string idAttribute = reader.GetAttribute("id");
				if (idAttribute != null)
					reader.DeclareIdentifier(idAttribute, instance);

				foreach (IXmlDescriptor descriptor in m_XmlAttributes.Values)
				{
					descriptor.ReadFrom(reader, instance);
				}
			}

			// A self-closing element has no end tag to check, so the reader just steps past it.
			if (reader.Reader.IsEmptyElement)
			{
				reader.Reader.Read();
				return instance;
			}

			// move to first child
			reader.Reader.Read();

			// Each child handler must leave the reader after its element, or this loop would not
			// advance. Known member element names take precedence; any other element goes to the
			// add-child method if there is one, otherwise to the children descriptor.
			while (reader.Reader.NodeType != XmlNodeType.EndElement)
			{
				reader.ExpectNodeType(XmlNodeType.Element, null);

				if (m_XmlElements.ContainsKey(reader.Name))
				{
					string memberName = reader.Name;
					m_XmlElements[memberName].ReadFrom(reader, instance);
				}
				else
				{
					if (m_Children != null)
					{
						if (m_AddChildMethod != null)
							m_AddChildMethod.ReadFrom(reader, instance);
						else
							m_Children.ReadFrom(reader, instance);
					}
					else
					{
						throw new SerializationException(this, "Unknown member: <{0}>", reader.Name);
					}
				}
			}

			reader.ExpectEndElement(elementName, this);
			reader.Reader.Read();

			return instance;
		}

		private void CompileMembers(Type owner)
		{
			// GetMembers returns public members including inherited ones, and the recursion over
			// the base type and interfaces visits more. Attribute and element slots keep the first
			// descriptor found for each name.
			foreach (MemberInfo memberInfo in owner.GetMembers())
			{
				CompileMember(memberInfo);
			}

			if (owner.BaseType != null)
				CompileMembers(owner.BaseType);

			foreach (Type interfaceType in owner.GetInterfaces())
			{
				CompileMembers(interfaceType);
			}
		}

		private void CompileMember(
			MemberInfo memberInfo
		)
		{
			IXmlDescriptor descriptor = SearchXmlDesriptor(memberInfo);
			if (descriptor == null)
				return;

			descriptor.Compile(memberInfo);

			switch (descriptor.SerializationScheme)
			{
				case SerializationScheme.Attribute:
					if (!m_XmlAttributes.ContainsKey(descriptor.MemberName))
						m_XmlAttributes.Add(descriptor.MemberName, descriptor);
					break;

				case SerializationScheme.Element:
					if (!m_XmlElements.ContainsKey(descriptor.MemberName))
						m_XmlElements.Add(descriptor.MemberName, descriptor);
					break;

				case SerializationScheme.Children:
					// For children and the add-child method, the last descriptor visited replaces
					// any earlier one.
					if (m_Children != null)
						m_Children = null;

					m_Children = descriptor as XmlChildrenAttribute;
					break;

				case SerializationScheme.AddChildMethod:
					if (m_AddChildMethod != null)
						m_AddChildMethod = null;

					m_AddChildMethod = descriptor as XmlAddChildMethodAttribute;
					break;
			}
		}

		private IXmlDescriptor SearchXmlDesriptor(MemberInfo memberInfo)
		{
			// Only one attribute implementing IXmlDescriptor is used per member: the first one
			// GetCustomAttributes returns.
			foreach (object o in memberInfo.GetCustomAttributes(false))
			{
				IXmlDescriptor descriptor = o as IXmlDescriptor;
				if (descriptor != null)
					return descriptor;
			}

			return null;
		}
	}
}
