/*
 * Serializes a list member as a pickled graph held in one element's text, using GraphWriter to
 * write and GraphReader to read. The Style sets three flags: whether vertex ids are written,
 * whether the start and end indices are named, and whether items are ints or object references.
 * Index graphs are parsed at once; reference graphs are queued on the reader with their text and
 * parsed in Assign.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Xml;
using System.Xml.Serialization;

namespace EvroLia.Serialization {
	[AttributeUsageAttribute(AttributeTargets.All)]
	public class XmlGraphAttribute : XmlListBaseClass
	{
        //============================================================
        #region Construction

		private const int							c_InvalidIndex = int.MinValue;

		PickledGraphStyle							m_Style;
		public PickledGraphStyle					Style
		{
			get
			{
				return m_Style;
			}
			set
			{
				m_Style = value;
				// The EdgeIndices styles omit vertex ids, the StartEnd styles name start and end,
				// and only the References styles resolve objects.
				switch(m_Style) {
				case PickledGraphStyle.EdgeIndices:
					NoVertexIds = true;
					HasStartAndEnd = false;
					IsIndexGraph = true;
					break;
				case PickledGraphStyle.StartEndEdgeIndices:
					NoVertexIds = true;
					HasStartAndEnd = true;
					IsIndexGraph = true;
					break;
				case PickledGraphStyle.Indices:
					NoVertexIds = false;
					HasStartAndEnd = false;
					IsIndexGraph = true;
					break;
				case PickledGraphStyle.StartEndIndices:
					NoVertexIds = false;
					HasStartAndEnd = true;
					IsIndexGraph = true;
					break;
				case PickledGraphStyle.References:
					NoVertexIds = false;
					HasStartAndEnd = false;
					IsIndexGraph = false;
					break;
				case PickledGraphStyle.StartEndReferences:
					NoVertexIds = false;
					HasStartAndEnd = true;
					IsIndexGraph = false;
					break;
				}
			}
		}
		public bool									NoVertexIds
		{
			get;
			internal set;
		}
		public bool									HasStartAndEnd
		{
			get;
			internal set;
		}
		public bool									IsIndexGraph
		{
			get;
			internal set;
		}

		/// <summary>
		/// Start and end indices are 0 unless set, since auto properties default to zero.
		/// </summary>
		public int									StartVertexIndex { get; set; }
		public int									EndVertexIndex { get; set; }
		public int									TerminatorIndex { get; set; }


		/// <summary>
		///   Creates a serializable XML element attribute.
		/// </summary>
		public XmlGraphAttribute()
		{
			// As a reference list, pre-writing only registers identifiers for the items; -1
			// becomes the terminator.
			m_IsReferenceList = true;
			TerminatorIndex = -1;
			Style = PickledGraphStyle.StartEndEdgeIndices;
		}

		public XmlGraphAttribute(PickledGraphStyle style)
		{
			m_IsReferenceList = true;
			TerminatorIndex = -1;
			Style = style;
		}
		#endregion

		public override void WriteTo(XmlWriter writer, object instance)
		{
            // If no children: no XML output
			IEnumerable list = GetFilledList(instance);
            // A null or empty member writes no element at all.
            if(list == null) {
                return;
            }
            
			// Collect vertices and edges into a pickled graph
			GraphWriter graphWriter = new GraphWriter(this, writer);
			graphWriter.Open();
			foreach(object listItem in list) {
                graphWriter.Write(listItem);
            }

            writer.Writer.WriteStartElement(MemberName);
			writer.Writer.WriteString(graphWriter.Close());
            writer.Writer.WriteEndElement();
		}

		public override void ReadFrom(XmlReader reader, object instance)
		{
			string pickledGraph = reader.ReadText(this);
			// Ints need no resolving, so index graphs are parsed now; for references, the text is
			// queued on the reader with this attribute and the instance.
			if(IsIndexGraph) {
				ParseGraph(reader, pickledGraph, instance);
			}
			else {
				reader.AddDelayedAssignment(this, instance, pickledGraph);
			}
		}

		public override void Assign(XmlReader reader, object instance, string xmlString)
		{
			ParseGraph(reader, xmlString, instance);
		}

		protected void ParseGraph(XmlReader reader, string pickledGraph, object instance)
        {
			GraphReader graphReader = new GraphReader(this, reader);

			object oldValue = GetValue(instance);
			// An existing List<object> is cleared and filled in place, so no SetValue is needed;
			// any other member type gets a fresh list that FillList copies in.
			if(oldValue is List<object>) {
				graphReader.List = oldValue as List<object>;
				graphReader.List.Clear();
				graphReader.ReadPickledGraph(pickledGraph);
			}
			else {
				graphReader.ReadPickledGraph(pickledGraph);
				FillList(instance, graphReader.List, graphReader.List.Count);
			}
		}

		protected void FillList(object instance, IEnumerable items, int itemCount)
		{
			if(m_IsArray) {
				// Arrays are reused only when their length already matches the item count.
				Array array = GetOrCreateArray(instance, itemCount);
				int n = 0;
				foreach(object listItem in items) {
					array.SetValue(listItem, n++);
				}
			}
			else {
				object list = GetOrCreateList(instance);

				foreach(object listItem in items) {
					m_InvokeParameter[0] = listItem;
					m_AddMethod.Invoke(list, m_InvokeParameter);
				}
			}
		}


    }
}
