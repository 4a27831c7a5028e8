/*
 * Contract for member descriptors: Compile binds a member, XmlSerializableAttribute calls
 * PreWriteStep in its pre-write pass and then WriteTo, ReadFrom reads during parsing, and Assign
 * completes a queued reference once all identifiers are known.
 */
using System.Xml;
using System.Reflection;

namespace EvroLia.Serialization
{
	internal interface IXmlDescriptor : ISerializationExceptionSource
	{
		MemberInfo MemberInfo { get; }
		string ProgramAttributeName { get; }
		string MemberName { get; }
		string ElementName { get; }
		SerializationScheme SerializationScheme { get; }

		void Compile(
			MemberInfo memberInfo
		);

		object GetValue(
			object instance
		);

		void SetValue(
			object instance,
			object value
		);

		void PreWriteStep(
			XmlWriter writer,
			object instance
		);

		void WriteTo(
			XmlWriter writer,
			object instance
		);

		void ReadFrom(
			XmlReader reader,
			object instance
		);

		void Assign(
			XmlReader reader,
			object instance,
			string xmlString
		);
	}
}
