/*
 * Selects which slot XmlSerializableAttribute.CompileMember files a member descriptor into.
 */
namespace EvroLia.Serialization
{
	public enum SerializationScheme
	{
		Attribute,
		Element,
		Children,
		AddChildMethod
	}
}
