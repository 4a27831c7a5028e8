/*
 * Exception for serialization errors; the message can carry one {0} argument, and when a source is
 * given, its formatted text, such as "[XmlGraph]" for attribute classes, becomes the exception's
 * Source.
 */
namespace EvroLia.Serialization {
using System;
using System.Runtime.Serialization;
using System.Security.Permissions;

	public class SerializationException : System.Exception
	{
		ISerializationExceptionSource		m_Source;

		internal SerializationException(string message)
			: base(message)
		{
		}

		internal SerializationException(string message, string argument)
			: base(string.Format(message, argument))
		{
		}

		internal SerializationException(ISerializationExceptionSource source, string message)
			: base(message)
		{
			m_Source = source;
			Source = m_Source.FormatSource();
		}

		internal SerializationException(ISerializationExceptionSource source, string message, string argument)
			: base(string.Format(message, argument))
		{
			m_Source = source;
			Source = m_Source.FormatSource();
		}
	}
}
