/*
 * Stores an object reference as an attribute holding the target's numeric identifier rather than
 * the object itself. Before writing, PreWriteStep asks the writer to number the target, so the
 * target's own element later carries a matching id attribute. When reading, a target that has not
 * been seen yet is queued as a delayed assignment, and Assign resolves it after the whole document
 * has been read.
 */
using System;
using System.Reflection;
using System.Xml;

namespace EvroLia.Serialization
{
	[AttributeUsage(AttributeTargets.All)]
	public class XmlReferenceAttribute : XmlAttributeAttribute
	{
		public XmlReferenceAttribute()
		{
		}

		public override SerializationScheme SerializationScheme
		{
			get { return SerializationScheme.Attribute; }
		}

		public override void Compile(MemberInfo memberInfo)
		{
			if (m_MemberInfo != null)
				return;

			m_MemberInfo = memberInfo;
			CompileValueType();
		}

		public override void PreWriteStep(XmlWriter writer, object instance)
		{
			object reference = GetValue(instance);
			if (reference != null)
				writer.CreateIdentifier(reference);
		}

		public override void WriteTo(XmlWriter writer, object instance)
		{
			object reference = GetValue(instance);
			if (reference != null)
			{
				int id = writer.GetIdentifier(reference);
				// A negative id means the pre-write pass never numbered this target. Example: a
				// target numbered 2 is written as MemberName="2".
				if (id < 0)
					throw new SerializationException(this, "Object has no identifier: {0}", reference.ToString());

				writer.Writer.WriteAttributeString(MemberName, id.ToString());
			}
		}

		public override void ReadFrom(XmlReader reader, object instance)
		{
			string attributeValue = reader.Reader.GetAttribute(MemberName);
			// When the attribute is absent, the member keeps whatever the default constructor set.
			if (attributeValue == null)
				return;

			object reference = reader.ResolveReference(attributeValue);
			if (reference == null)
				reader.AddDelayedAssignment(this, instance, attributeValue);
			else
				SetValue(instance, reference);
		}

		public override void Assign(XmlReader reader, object instance, string xmlString)
		{
			object reference = reader.ResolveReference(xmlString);
			if (reference == null)
				throw new SerializationException(this, "Cannot resolve reference: {0}", xmlString);

			SetValue(instance, reference);
		}
	}
}
