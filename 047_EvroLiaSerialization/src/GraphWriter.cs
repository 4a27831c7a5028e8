/*
 * Turns a flat item sequence into the pickled graph text: each vertex becomes a line "name[edge
 * edge]", and a null or the descriptor's TerminatorIndex closes the current vertex. Int items are
 * written as they are and other objects as the XmlWriter's identifiers. With start/end styles,
 * those indices are written as "start" or "end". Open must precede the Write calls, and Close
 * returns the text.
 */
using System;
using System.Xml;
using System.Text;

namespace EvroLia.Serialization {
	internal class GraphWriter {
		protected XmlGraphAttribute					m_Descriptor;
		protected XmlWriter							m_Writer;
		protected int								m_VertexCount;
		protected int								m_EdgeCount;
		protected StringBuilder						m_PickledGraph = new StringBuilder();


		public GraphWriter(XmlGraphAttribute descriptor, XmlWriter writer)
		{
			m_Descriptor = descriptor;
			m_Writer = writer;
		}

		public virtual void Open()
		{
			m_VertexCount = 0;
			// -1 marks that no vertex is open; the constructor leaves 0, so Write without Open
			// would treat the first item as an edge.
			m_EdgeCount = -1;
			m_PickledGraph.Clear();
		}

		public virtual void Write(object item)
		{
			if(IsTerminator(item)) {
				EndVertex();
			}
			else
			if(m_EdgeCount < 0) {
				// Begin new vertex
				if(m_Descriptor.NoVertexIds) {
					// Without ids, the vertex is named by its position and the item is already its
					// first edge: items 3, 4, -1 give "0[3 4]".
					BeginVertex(GetName(m_VertexCount, true));
					WriteEdge(GetName(item, false));
				}
				else {
					BeginVertex(GetName(item, true));
				}
			}
			else {
				WriteEdge(GetName(item, false));
			}
		}

		public virtual string Close()
		{
			string graph = m_PickledGraph.ToString();
			// Nothing written yields an empty string; otherwise an open vertex at the end means a
			// terminator was missing.
			if(graph.Length == 0) {
				return graph;
			}
			if(!graph.EndsWith("]")) {
				throw new SerializationException(
					m_Descriptor,
					"Unterminated edge list in pickled graph."
					);
			}
			return graph;
		}

		protected virtual string GetName(object item, bool buildVertexName)
		{
			int index = -1;
			if(item is int) {
				index = (int)item;
			}
			else {
				index = m_Writer.GetIdentifier(item);
			}
			if(m_Descriptor.HasStartAndEnd) {
				string name = GetStartOrEnd(index, buildVertexName);
				if(name != null) {
					return name;
				}
			}
			return index.ToString();
		}

		protected virtual bool IsTerminator(object item)
		{
			if(item == null) {
				return true;
			}
			return item is int && (int)item == m_Descriptor.TerminatorIndex;
		}

		protected virtual void BeginVertex(string name)
		{
			m_PickledGraph.AppendLine();
			m_PickledGraph.Append(name);
			m_PickledGraph.Append('[');
			m_EdgeCount = 0;
		}

		protected virtual void WriteEdge(string name)
		{
			if(m_EdgeCount > 0) {
				m_PickledGraph.Append(' ');
			}
			m_PickledGraph.Append(name);
			m_EdgeCount++;
		}

		protected virtual void EndVertex()
		{
			// A terminator with no open vertex writes an empty vertex "n[]" when ids are omitted.
			if(m_EdgeCount < 0) {
				if(m_Descriptor.NoVertexIds) {
					BeginVertex(GetName(m_VertexCount, true));
				}
				else {
					throw new SerializationException(
						m_Descriptor,
						"Terminator without vertex."
						);
				}
			}
			m_PickledGraph.Append(']');
			m_EdgeCount = -1;
			m_VertexCount++;
		}

		string GetStartOrEnd(int index, bool buildVertexName)
		{
			if(buildVertexName) {
				if(index == m_Descriptor.StartVertexIndex) {
					return "start";
				}
				if(index == m_Descriptor.EndVertexIndex) {
					return "end";
				}
			}
			else {
				if(index == m_Descriptor.EndVertexIndex) {
					return "end";
				}
				if(index == m_Descriptor.StartVertexIndex) {
					return "start";
				}
			}
			return null;
		}

    }

}
