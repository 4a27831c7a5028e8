/*
 * Central entry point for saving and loading object graphs as XML, and the process-wide registry
 * of serializers and stringizers kept in static dictionaries. Serializers are created lazily from
 * the [XmlSerializable] attribute on a type. Each one is compiled and indexed both by type and by
 * element name, so reading can pick it from the XML element alone. Saving runs a pre-write pass
 * that numbers referenced objects before the write pass. Loading reads the tree and then replays
 * any references that pointed forward.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Xml;
using System.Reflection;

namespace EvroLia.Serialization
{
	public class XmlStore
	{
		/// <summary>
		/// Filled only through RegisterSerializer, which keeps each element name bound to a single
		/// serializer.
		/// </summary>
		private static Dictionary<string, XmlSerializableAttribute> m_SerializerByElementName =
			new Dictionary<string, XmlSerializableAttribute>();

		private static Dictionary<Type, XmlSerializableAttribute> m_SerializerByType =
			new Dictionary<Type, XmlSerializableAttribute>();

		/// <summary>
		/// Also caches null for types that lack the attribute, so CreateXmlStringizer scans each
		/// type only once.
		/// </summary>
		private static Dictionary<Type, XmlStringizableAttribute> m_StringizerByType =
			new Dictionary<Type, XmlStringizableAttribute>();

		#region Save & Load Public Interface

		public static bool CanSerialize(Type type)
		{
			XmlSerializableAttribute serializer = null;
			// Creating the serializer compiles it, which registers it. For a marked type without a
			// default constructor this throws rather than returning false.
			if (!m_SerializerByType.TryGetValue(type, out serializer))
				serializer = TryCreateXmlSerializer(type);

			return (serializer != null);
		}

		public static void ToFile(string fileName, object root)
		{
			try
			{
				using (Stream stream = File.Open(fileName, FileMode.Create))
				{
					ToStream(stream, root);
				}
			}
			catch (Exception)
			{
				throw;
			}
		}

		public static string ToString(object root)
		{
			StringBuilder sb = new StringBuilder();

			using (MemoryStream memory = new MemoryStream())
			{
				ToStream(memory, root);
				memory.Seek(0, SeekOrigin.Begin);

				using (StreamReader sr = new StreamReader(memory))
				{
					// Reading line by line rejoins the lines with Environment.NewLine and ends the
					// result with one.
					string line = sr.ReadLine();
					while (line != null)
					{
						sb.AppendLine(line);
						line = sr.ReadLine();
					}
				}
			}

			return sb.ToString();
		}

		public static void ToStream(Stream stream, object root)
		{
			XmlSerializableAttribute serializer = GetOrCreateXmlSerializer(root.GetType());
			using (XmlWriter writer = new XmlWriter())
			{
				writer.Open(stream);
				writer.Writer.WriteStartDocument();

				// The pre-write pass must come first: it numbers every referenced object, so the
				// write pass can emit id attributes even on targets that appear before their
				// referrers.
				serializer.RunPreWriteSteps(writer, root);
				serializer.WriteTo(writer, root);
			}
		}

		public static object FromFile(string fileName, Type type)
		{
			using (Stream stream = File.OpenRead(fileName))
			{
				return FromStream(stream, type);
			}
		}

		public static object FromString(string xml, Type type)
		{
			using (MemoryStream memory = new MemoryStream())
			{
				using (StreamWriter sw = new StreamWriter(memory))
				{
					sw.Write(xml);
					// Flush and rewind are both needed, or FromStream would start at the end of
					// the stream and find no XML.
					sw.Flush();
					memory.Seek(0, SeekOrigin.Begin);
					return FromStream(memory, type);
				}
			}
		}

		public static object FromStream(Stream stream, Type type)
		{
			// Registering the expected type makes its element name known. The root serializer is
			// still chosen by the root element's name, so type may be null if that element's type
			// was registered earlier.
			if (type != null)
				RegisterType(type);

			using (XmlReader reader = new XmlReader())
			{
				reader.Open(stream);
				object root = GetXmlSerializer(reader.Reader.Name).ReadFrom(reader);
				// Runs after the whole tree is read, so references to elements that appear later
				// in the document can now be resolved.
				reader.CatchUpDelayedAssignments();
				return root;
			}
		}

		public static bool RegisterType(Type type)
		{
			if (m_SerializerByType.ContainsKey(type))
				return true;

			return (GetOrCreateXmlSerializer(type) != null);
		}
		#endregion

		#region Serializer Management

		internal static void RegisterSerializer(
			Type type,
			XmlSerializableAttribute serializer
		)
		{
			string elementName = serializer.ElementName;

			// A type and an element name each map to exactly one serializer, and registering the
			// same instance again changes nothing. Example: two classes both marked
			// [XmlSerializable("Node")] register fine by type, but the second fails on the element
			// name.
			if (m_SerializerByType.ContainsKey(type))
			{
				if (m_SerializerByType[type] != serializer)
					throw new SerializationException(serializer, "Type {0} already has another description.", type.FullName);
			}
			else
			{
				m_SerializerByType.Add(type, serializer);
			}

			if (m_SerializerByElementName.ContainsKey(elementName))
			{
				if (m_SerializerByElementName[elementName] != serializer)
					throw new SerializationException(serializer, "XML element <{0}> already has another description.", elementName);
			}
			else
			{
				m_SerializerByElementName.Add(elementName, serializer);
			}
		}


		internal static XmlSerializableAttribute GetXmlSerializer(
			string elementName
		)
		{
			XmlSerializableAttribute serializer = null;
			if (!m_SerializerByElementName.TryGetValue(elementName, out serializer))
				throw new SerializationException("No serialization registered for <{0}>.", elementName);

			return serializer;
		}


		internal static XmlSerializableAttribute GetXmlSerializer(
			Type type
		)
		{
			XmlSerializableAttribute serializer = null;
			// On a miss, registration compiles the type's attribute. A type that is not marked
			// makes GetOrCreateXmlSerializer throw from inside RegisterType.
			if (!m_SerializerByType.TryGetValue(type, out serializer))
				RegisterType(type);

			if (!m_SerializerByType.TryGetValue(type, out serializer))
				throw new SerializationException("No serialization registered for type {0}.", type.FullName);

			return serializer;
		}

		internal static XmlSerializableAttribute GetOrCreateXmlSerializer(
			Type type
		)
		{
			XmlSerializableAttribute serializer = null;
			if (!m_SerializerByType.TryGetValue(type, out serializer))
				serializer = TryCreateXmlSerializer(type);

			if (serializer == null)
				throw new SerializationException("Type {0} is not XML serializable.", type.FullName);

			return serializer;
		}

		private static XmlSerializableAttribute TryCreateXmlSerializer(
			Type type
		)
		{
			// Only the first [XmlSerializable] found is used; compiling it also registers it under
			// its type and element name.
			foreach (object o in type.GetCustomAttributes(false))
			{
				XmlSerializableAttribute serializer = o as XmlSerializableAttribute;
				if (serializer != null)
				{
					serializer.Compile(type);
					return serializer;
				}
			}

			return null;
		}
		#endregion

		#region Stringizer Management

		internal static XmlStringizableAttribute TryGetOrCreateXmlStringizer(
			Type type
		)
		{
			XmlStringizableAttribute stringizer = null;
			// A cached null counts as a hit, so unmarked types return null without rescanning
			// their attributes.
			if (!m_StringizerByType.TryGetValue(type, out stringizer))
				stringizer = CreateXmlStringizer(type);

			return stringizer;
		}

		private static XmlStringizableAttribute SearchXmlStringizer(
			Type type
		)
		{
			foreach (object o in type.GetCustomAttributes(false))
			{
				XmlStringizableAttribute stringizer = o as XmlStringizableAttribute;
				if (stringizer != null)
					return stringizer;
			}

			return null;
		}

		private static XmlStringizableAttribute CreateXmlStringizer(
			Type type
		)
		{
			foreach (object o in type.GetCustomAttributes(false))
			{
				XmlStringizableAttribute stringizer = o as XmlStringizableAttribute;
				if (stringizer != null)
				{
					m_StringizerByType.Add(type, stringizer);
					stringizer.Compile(type);
					return stringizer;
				}
			}

			m_StringizerByType.Add(type, null);
			return null;
		}
		#endregion
	}
}
