/*
 * Parses the pickled graph text that GraphWriter produces back into one flat list: for each
 * vertex, its id (unless the style omits vertex ids), then its edge targets, then a terminator.
 * Index styles store plain ints and end each vertex with TerminatorIndex. Reference styles resolve
 * each number through the XmlReader and end each vertex with null, while the start and end indices
 * stay ints. A caller may preset List to fill an existing list; otherwise a new one is made.
 */
using System.Collections.Generic;

namespace EvroLia.Serialization {
	internal class GraphReader :StringParser
	{
		private XmlGraphAttribute					m_Descriptor;
		private XmlReader							m_Reader;
		private int									m_VertexCount;

		public List<object>							List { get; set; }

		public GraphReader(XmlGraphAttribute descriptor, XmlReader reader)
        {
			m_Descriptor = descriptor;
			m_Reader = reader;
        }

		public XmlGraphAttribute					GraphDescriptor
        {
			get { return m_Descriptor; }
        }

		public void ReadPickledGraph(string pickledGraph)
		{
			m_VertexCount = 0;
			Open(pickledGraph);

			if(List == null) {
				List = new List<object>();
			}

			SkipWhiteSpace();
			while(HasUnreadText) {
				// Example with vertex ids and TerminatorIndex -1: the text "7[1 2]" adds 7, 1, 2
				// and -1.
				BeginVertex(ReadVertexIndex());
				ReadEdges();
				SkipWhiteSpace();
				EndVertex();
				m_VertexCount++;
			}
		}

		int ReadVertexIndex()
		{
			if(TrySkip("start")) {
				return GraphDescriptor.StartVertexIndex;
			}
			if(TrySkip("end")) {
				return GraphDescriptor.EndVertexIndex;
			}
			return ReadInt();
		}

		int ReadEdgeIndex()
		{
			if(TrySkip("end")) {
				return GraphDescriptor.EndVertexIndex;
			}
			if(TrySkip("start")) {
				return GraphDescriptor.StartVertexIndex;
			}
			return ReadInt();
		}

		void BeginVertex(int vertexIndex)
		{
			if(GraphDescriptor.NoVertexIds) {
				// Without stored ids the written index must match the running count, so "0[..]
				// 1[..]" passes but a gap or reordering throws.
				if(vertexIndex != m_VertexCount) {
					throw new SerializationException("Unexpected vertex index: {0}", vertexIndex.ToString());
				}
			}
			else {
				List.Add(GetObject(vertexIndex));
			}
		}

		void AddEdge(int edgeIndex)
		 {
			List.Add(GetObject(edgeIndex));
		}

		void EndVertex()
        {
			if(GraphDescriptor.IsIndexGraph) {
				List.Add(GraphDescriptor.TerminatorIndex);
			}
			else {
				List.Add(null);
			}
		}

		object GetObject(int index)
		{
			if(GraphDescriptor.IsIndexGraph) {
				return index;
			}
			if(GraphDescriptor.HasStartAndEnd) {
				if(index == GraphDescriptor.StartVertexIndex) {
					return index;
				}
				if(index == GraphDescriptor.EndVertexIndex) {
					return index;
				}
				return m_Reader.ResolveReference(index.ToString());
			}
			else {
				return m_Reader.ResolveReference(index.ToString());
			}
		}

		protected void ReadEdges()
		{
			SkipWhiteSpace();
			if(!TrySkip('[')) {
				TellError("Missing '[' of edge list.");
			}
			SkipWhiteSpace();
			while(HasUnreadText) {
				if(TrySkip(']')) {
					return;
				}
				AddEdge(ReadEdgeIndex());
				SkipWhiteSpace();
			}
			TellError("Missing ']' of edge list.");
		}

    }

}
