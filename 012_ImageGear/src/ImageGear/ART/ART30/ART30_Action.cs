/*
 * Undo/redo records for annotation history. The abstract Action stores where its serialized form
 * sits in a history stream and the grouping GUID it was logged under. AddAction and RemoveAction
 * each keep a mark, its ID and its group name, write and read themselves as XML, and apply
 * opposite operations to a page. AddAction's Undo removes the mark and its Redo adds it back,
 * while RemoveAction does the reverse. Clone uses Create to make an empty instance of the same
 * subclass that carries only position, length and GUID; ImGearARTHistory keeps such instances and
 * refills them through Deserialize before calling Undo or Redo.
 */
using System;
using System.IO;
using System.Xml.Serialization;

using ImageGear.ART.XML;
using ImageGear.Core;

namespace ImageGear.ART.ART30
{
	abstract class Action
	{
		/// <summary>
		/// Byte offset of this action's record in the history stream; together with StreamLength it
		/// locates the bytes that are read back into Deserialize.
		/// </summary>
		private long m_streamPosition = 0;
		private long m_streamLength = 0;

		/// <summary>
		/// All actions logged between BeginGroupingHistory and EndGroupingHistory share one GUID
		/// and are undone and redone together; null means the action stands alone.
		/// </summary>
		private string m_recordGUID = null;

		/// <summary>
		/// Each subclass returns a fresh empty instance of itself, which is how Clone keeps the
		/// concrete type without knowing it.
		/// </summary>
		protected abstract Action Create();
		internal abstract void Serialize(Stream stm);
		internal abstract void Deserialize(Stream stm);
		/// <summary>
		/// Applies the action to the page and returns success; both subclasses shown here always
		/// return true.
		/// </summary>
		internal abstract bool Undo(ImGearARTPage p);
		internal abstract bool Redo(ImGearARTPage p);

		protected Action()
		{
		}

		internal long StreamPosition
		{
			get { return m_streamPosition; }
			set { m_streamPosition = value; }
		}

		internal long StreamLength
		{
			get { return m_streamLength; }
			set { m_streamLength = value; }
		}

		internal string RecordGUID
		{
			get { return m_recordGUID; }
			set { m_recordGUID = value; }
		}

		// Creates a new empty action of the same kind that only refers to its place in the stream
		internal Action Clone(string guid, long mainPos, long actionLen)
		{
			Action newObj = Create();

			newObj.RecordGUID = guid;
			newObj.StreamPosition = mainPos;
			newObj.StreamLength = actionLen;

			return newObj;
		}

		/// <summary>
		/// Tests the known XML value types in order and converts the first match; anything else,
		/// including null, is returned unchanged. A thickness is built directly from its four
		/// sides.
		/// </summary>
		protected object XmlConvert_ToNative(object o)
		{
			if (o is ImGearARTXMLpoint)		return A.F.CreatePoint((ImGearARTXMLpoint)o);
			if (o is ImGearARTXMLpin)		return A.F.CreatePin((ImGearARTXMLpin)o);
			if (o is ImGearARTXMLline)		return A.F.CreateBorder((ImGearARTXMLline)o);
			if (o is ImGearARTXMLrect)		return A.F.CreateRect((ImGearARTXMLrect)o);
			if (o is ImGearARTXMLcallout)	return A.F.CreateCallout((ImGearARTXMLcallout)o);
			if (o is ImGearARTXMLrgb)		return A.F.CreateColor((ImGearARTXMLrgb)o);
			if (o is ImGearARTXMLthickness)
			{
				ImGearARTXMLthickness thick = (ImGearARTXMLthickness)o;
				return new ImGearARTThickness(thick.Left, thick.Top, thick.Right, thick.Bottom);
			}
			if (o is ImGearARTXMLresolution)
				return A.F.CreateResolution((ImGearARTXMLresolution)o);

			return o;
		}

		/// <summary>
		/// Reverse of XmlConvert_ToNative. The order matters because several tests are against
		/// interfaces: an object implementing IImGearPoint is converted as a point, and no later
		/// test is reached for it.
		/// </summary>
		protected object XmlConvert_ToXml(object o)
		{
			if (o is IImGearPoint)			return A.F.CreateXMLpoint((IImGearPoint)o);
			if (o is ImGearARTPin)			return A.F.CreateXMLpin((int)((ImGearARTPin)o).Alignment, ((ImGearARTPin)o).Color);
			if (o is ImGearARTBorder)		return A.F.CreateXMLline((ImGearARTBorder)o);
			if (o is IImGearRectangle)
			{
				return A.F.CreateXMLRect((IImGearRectangle)o);
			}
			if (o is ImGearARTCallout)		return A.F.CreateXMLcallout((int)((ImGearARTCallout)o).Type, ((ImGearARTCallout)o).X, ((ImGearARTCallout)o).Y);
			if (o is IImGearRGBQuad)		return A.F.CreateXMLrgb((IImGearRGBQuad)o);
			if (o is ImGearARTThickness)
			{
				ImGearARTThickness thick = (ImGearARTThickness)o;
				return new ImGearARTXMLthickness() { Left = thick.Left, Top = thick.Top, Right = thick.Right, Bottom = thick.Bottom };
			}
			if (o is ImGearResolution)		return A.F.CreateXMLresolution((ImGearResolution)o);
			return o;
		}
	}

	class AddAction : ART30.Action
	{
		int m_wMarkID;
		string m_groupName;
		Internal.ImGearARTGroupMember m_markObject;

		internal AddAction()
		{
		}

		/// <summary>
		/// s is the grouping GUID, which is null outside a group; the mark's ID is captured at this
		/// point.
		/// </summary>
		internal AddAction(string s, Internal.ImGearARTGroupMember o,
			string psgroupname)
		{
			RecordGUID = s;
			m_wMarkID = o.ID;
			m_groupName = psgroupname;
			m_markObject = o;
		}

		protected override Action Create()
		{
			return new AddAction();
		}

		// Serialization/deserialization methods
		internal override void Serialize(Stream stm)
		{
			var action = new ImGearARTHistoryAddMarkActionXML();
			action.MarkID = m_wMarkID;
			action.GroupName = m_groupName;
			action.RecordGUID = RecordGUID;
			action.MarkObj = A.F.CreateXMLObject(m_markObject);

			var ser = new XmlSerializer(typeof(ImGearARTHistoryAddMarkActionXML));
			ser.Serialize(stm, action);
		}

		internal override void Deserialize(Stream stm)
		{
			var ser = new XmlSerializer(typeof(ImGearARTHistoryAddMarkActionXML));
			var action = (ImGearARTHistoryAddMarkActionXML)ser.Deserialize(stm);

			m_wMarkID = action.MarkID;
			m_groupName = action.GroupName;
			RecordGUID = action.RecordGUID;
			m_markObject = new A.F().CreateMarkObject(action.MarkObj);
		}

		// Methods for implementation of Undo/Redo
		internal override bool Undo(ImGearARTPage p)
		{
			// Removal is by the stored member's ID, so the page must still hold a mark with that
			// ID.
			p.MarkRemove(m_markObject.ID);
			return true;
		}

		internal override bool Redo(ImGearARTPage p)
		{
			// With a history stream, m_markObject was rebuilt by Deserialize just before this call
			// and can be handed to the page directly. In memory the same object serves every
			// undo/redo cycle, so a clone of its mark with the same coordinates and ID is added
			// instead, and the stored copy stays unaffected by later edits.
			if (p.History.Stream != null)
			{
				int wRetMarkID = p.AddMark(m_markObject, m_groupName);
			}
			else
			{
				p.AddMark(new Internal.ImGearARTGroupMember((ImGearARTMark)m_markObject.Mark.Clone(), m_markObject.COORDINATES, m_markObject.ID), m_groupName);
			}
			return true;
		}
	}

	class RemoveAction : ART30.Action
	{
		int m_wMarkID;
		string m_groupName;
		private Internal.ImGearARTGroupMember m_markObject;

		internal RemoveAction()
		{
		}

		internal RemoveAction(string s, Internal.ImGearARTGroupMember o,
			string psgroupname)
		{
			RecordGUID = s;
			m_wMarkID = o.ID;
			m_groupName = psgroupname;
			m_markObject = o;
		}

		protected override Action Create()
		{
			return new RemoveAction();
		}

		// Serialization/deserialization methods
		internal override void Serialize(Stream stm)
		{
			var action = new ImGearARTHistoryRemoveMarkActionXML();
			action.MarkID = m_wMarkID;
			action.GroupName = m_groupName;
			action.RecordGUID = RecordGUID;
			action.MarkObj = A.F.CreateXMLObject(m_markObject);

			var ser = new XmlSerializer(typeof(ImGearARTHistoryRemoveMarkActionXML));
			ser.Serialize(stm, action);
		}

		internal override void Deserialize(Stream stm)
		{
			var ser = new XmlSerializer(typeof(ImGearARTHistoryRemoveMarkActionXML));
			var action = (ImGearARTHistoryRemoveMarkActionXML)ser.Deserialize(stm);

			m_wMarkID = action.MarkID;
			m_groupName = action.GroupName;
			RecordGUID = action.RecordGUID;
			m_markObject = new A.F().CreateMarkObject(action.MarkObj);
		}

		// Methods for implementation of Undo/Redo
		internal override bool Undo(ImGearARTPage p)
		{
			// Same split as AddAction.Redo: the freshly deserialized member is used when a stream
			// exists, and a clone with the same coordinates and ID is used when the history is in
			// memory.
			if (p.History.Stream != null)
			{
				int wRetMarkID = p.AddMark(m_markObject, m_groupName);
			}
			else
			{
				int wRetMarkID = p.AddMark(new Internal.ImGearARTGroupMember((ImGearARTMark)m_markObject.Mark.Clone(), m_markObject.COORDINATES, m_markObject.ID), m_groupName);
			}
			return true;
		}

		internal override bool Redo(ImGearARTPage p)
		{
			p.MarkRemove(m_markObject.ID);
			return true;
		}
	}
}
