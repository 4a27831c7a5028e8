/*
 * Wraps a System.Xml reader positioned on the document's root element. It also carries the
 * per-document state used while objects are rebuilt: a map from id attribute text to the object
 * that declared it, and a queue of reference assignments whose targets had not been read yet.
 * XmlStore.FromStream opens it, lets the root serializer read the tree, and then calls
 * CatchUpDelayedAssignments. Close discards the reader together with this state.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;

namespace EvroLia.Serialization
{
	public class XmlReader : IDisposable
	{
		#region Reader

		private System.Xml.XmlReader m_Reader = null;

		public override string ToString()
		{
			// Example: on a start element named Node this yields "Element: <Node>".
			if (m_Reader == null)
				return "Not open.";

			if (string.IsNullOrEmpty(Name))
				return NodeType.ToString();
			else
				return string.Format("{0}: <{1}>", NodeType, Name);
		}

		internal System.Xml.XmlNodeType NodeType
		{
			get { return m_Reader.NodeType; }
		}

		internal string Name
		{
			get { return m_Reader.Name; }
		}

		internal System.Xml.XmlReader Reader
		{
			get { return m_Reader; }
		}

		internal void Open(System.IO.Stream stream)
		{
			if (m_Reader != null)
				Close();

			XmlReaderSettings settings = new XmlReaderSettings();
			settings.IgnoreComments = true;
			settings.IgnoreWhitespace = true;
			m_Reader = System.Xml.XmlReader.Create(stream, settings);

			// Comments and whitespace are skipped, so the first node must be the XML declaration
			// and the second the root element. The reader is left on the root start tag, whose
			// name FromStream uses to pick the root serializer.
			m_Reader.Read();
			if (m_Reader.NodeType != XmlNodeType.XmlDeclaration)
				throw new SerializationException("XML declaration not found.");

			m_Reader.Read();
			if (m_Reader.NodeType != XmlNodeType.Element)
				throw new SerializationException("Root element not found.");
		}

		internal void Close()
		{
			if (m_Reader != null)
			{
				m_Reader.Close();
				m_Reader = null;
				// Identifiers and queued assignments belong to one document and must not carry
				// over into the next Open.
				m_ReferenceResolver.Clear();
				m_DelayedAssignments.Clear();
			}
		}

		public void Dispose()
		{
			Close();
		}

		#endregion

		#region Reference Resolver

		Dictionary<string, object> m_ReferenceResolver = new Dictionary<string, object>();

		/// <summary>
		/// Identifiers come from id attributes and are compared as raw strings, so "3" and "03" are
		/// distinct.
		/// </summary>
		internal void DeclareIdentifier(string idString, object reference)
		{
			if (m_ReferenceResolver.ContainsKey(idString))
				throw new SerializationException("Identifier is used twice: {0}", idString);
			else
				m_ReferenceResolver.Add(idString, reference);
		}

		/// <summary>
		/// Null means the identifier is not declared yet, which XmlReferenceAttribute treats as a
		/// forward reference.
		/// </summary>
		internal object ResolveReference(string idString)
		{
			if (m_ReferenceResolver.ContainsKey(idString))
				return m_ReferenceResolver[idString];
			else
				return null;
		}

		#endregion

		#region Delayed Assignments

		List<DelayedAssignment> m_DelayedAssignments = new List<DelayedAssignment>();

		internal void AddDelayedAssignment(IXmlDescriptor descriptor, object instance, string xmlValue)
		{
			m_DelayedAssignments.Add(new DelayedAssignment(descriptor, instance, xmlValue));
		}

		/// <summary>
		/// Must run after the whole document is read; a reference that is still unknown at that
		/// point makes the descriptor's Assign throw.
		/// </summary>
		internal void CatchUpDelayedAssignments()
		{
			foreach (DelayedAssignment assignment in m_DelayedAssignments)
			{
				assignment.Descriptor.Assign(this, assignment.Instance, assignment.XmlValue);
			}
		}

		#endregion

		#region Special Readings

		internal string GetAttribute(string name)
		{
			return m_Reader.GetAttribute(name);
		}

		internal void ExpectNodeType(
			System.Xml.XmlNodeType nodeType,
			ISerializationExceptionSource descriptor
		)
		{
			if (m_Reader.NodeType != nodeType)
				throw new SerializationException(descriptor, "Unexpected node type in XML: {0}", m_Reader.NodeType.ToString());
		}

		internal void ExpectEndElement(
			string elementName,
			ISerializationExceptionSource descriptor
		)
		{
			ExpectNodeType(System.Xml.XmlNodeType.EndElement, descriptor);
			if (m_Reader.Name != elementName)
				throw new SerializationException(descriptor, "Mismatch of end element: {0}", m_Reader.Name);
		}

		internal object ReadElement(IXmlDescriptor descriptor)
		{
			// The serializer is picked from the current element's name, not from the member's
			// declared type.
			string elementName = Name;
			XmlSerializableAttribute serializer = XmlStore.GetXmlSerializer(elementName);
			if (serializer == null)
				throw new SerializationException(descriptor, "No serialization registered for: <{0}>", elementName);

			return serializer.ReadFrom(this);
		}

		internal string ReadText(IXmlDescriptor descriptor)
		{
			// Example: positioned on <Name>abc</Name> it returns "abc" and leaves the reader on
			// the node after </Name>. An empty element throws, because no Text node follows it.
			m_Reader.Read();
			ExpectNodeType(System.Xml.XmlNodeType.Text, descriptor);
			string text = m_Reader.ReadString();
			ExpectNodeType(System.Xml.XmlNodeType.EndElement, descriptor);
			m_Reader.Read();
			return text;
		}

		#endregion
	}
}
