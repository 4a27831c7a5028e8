/*
 * Implementers describe themselves for SerializationException messages through FormatSource.
 */
namespace EvroLia.Serialization
{
	public interface ISerializationExceptionSource
	{
		string FormatSource();
	}
}
