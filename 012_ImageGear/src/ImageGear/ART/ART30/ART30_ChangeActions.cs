using System;
using System.IO;
using System.Reflection;
using System.Xml.Serialization;

using ImageGear.ART.XML;
using ImageGear.Core;

namespace ImageGear.ART.ART30
{
	/// <summary>
	/// Sets a named property on a mark, group or page; an int read back from a record is turned into the
	/// property's enum type.
	/// </summary>
	static class ActionProperty
	{
		internal static void Set(object target, string name, object value)
		{
			if (target == null || name == null)
				return;
			PropertyInfo pi = target.GetType().GetProperty(name);
			if (pi == null || !pi.CanWrite)
				return;
			if (value != null && pi.PropertyType.IsEnum && !(value.GetType().IsEnum))
				value = Enum.ToObject(pi.PropertyType, value);
			pi.SetValue(target, value, null);
		}

		internal static ImGearRotationValues Inverse(ImGearRotationValues angle)
		{
			switch (angle)
			{
				case ImGearRotationValues.VALUE_90: return ImGearRotationValues.VALUE_270;
				case ImGearRotationValues.VALUE_270: return ImGearRotationValues.VALUE_90;
			}
			return angle;
		}
	}

	class MarkPropChgAction : ART30.Action
	{
		int m_wMarkID;
		string m_property;
		object m_oldValue;
		object m_newValue;

		internal MarkPropChgAction()
		{
		}

		internal MarkPropChgAction(string s, ImGearARTMark m, string psprop, object oprevvalue, object onewvalue)
		{
			RecordGUID = s;
			m_wMarkID = m.Id;
			m_property = psprop;
			m_oldValue = oprevvalue;
			m_newValue = onewvalue;
		}

		protected override Action Create()
		{
			return new MarkPropChgAction();
		}

		internal override void Serialize(Stream stm)
		{
			var action = new ImGearARTHistoryChangeMarkActionXML();
			action.RecordGUID = RecordGUID;
			action.MarkID = m_wMarkID;
			action.PropertyName = m_property;
			action.OldValue = new ImGearARTPropertyXML() { Item = XmlConvert_ToXml(m_oldValue) };
			action.NewValue = new ImGearARTPropertyXML() { Item = XmlConvert_ToXml(m_newValue) };

			var ser = new XmlSerializer(typeof(ImGearARTHistoryChangeMarkActionXML));
			ser.Serialize(stm, action);
		}

		internal override void Deserialize(Stream stm)
		{
			var ser = new XmlSerializer(typeof(ImGearARTHistoryChangeMarkActionXML));
			var action = (ImGearARTHistoryChangeMarkActionXML)ser.Deserialize(stm);

			RecordGUID = action.RecordGUID;
			m_wMarkID = action.MarkID;
			m_property = action.PropertyName;
			m_oldValue = action.OldValue == null ? null : XmlConvert_ToNative(action.OldValue.Item);
			m_newValue = action.NewValue == null ? null : XmlConvert_ToNative(action.NewValue.Item);
		}

		internal override bool Undo(ImGearARTPage p)
		{
			ActionProperty.Set(p.MarkGet(m_wMarkID), m_property, m_oldValue);
			return true;
		}

		internal override bool Redo(ImGearARTPage p)
		{
			ActionProperty.Set(p.MarkGet(m_wMarkID), m_property, m_newValue);
			return true;
		}
	}

	class ZOChgAction : ART30.Action
	{
		string m_newZOrder;
		string m_oldZOrder;

		internal ZOChgAction()
		{
		}

		internal ZOChgAction(string s, string psnewzorder, string psoldzorder)
		{
			RecordGUID = s;
			m_newZOrder = psnewzorder;
			m_oldZOrder = psoldzorder;
		}

		protected override Action Create()
		{
			return new ZOChgAction();
		}

		internal override void Serialize(Stream stm)
		{
			var action = new ImGearARTHistoryChangeZOrderActionXML();
			action.RecordGUID = RecordGUID;
			action.NewZOrder = m_newZOrder;
			action.OldZOrder = m_oldZOrder;

			var ser = new XmlSerializer(typeof(ImGearARTHistoryChangeZOrderActionXML));
			ser.Serialize(stm, action);
		}

		internal override void Deserialize(Stream stm)
		{
			var ser = new XmlSerializer(typeof(ImGearARTHistoryChangeZOrderActionXML));
			var action = (ImGearARTHistoryChangeZOrderActionXML)ser.Deserialize(stm);

			RecordGUID = action.RecordGUID;
			m_newZOrder = action.NewZOrder;
			m_oldZOrder = action.OldZOrder;
		}

		// The page writes its z-order as "3,7,1,"; the mark list reorders from ids separated by ';'.
		internal override bool Undo(ImGearARTPage p)
		{
			if (m_oldZOrder != null)
				p.markList.Reorder(m_oldZOrder.Replace(',', ';'));
			return true;
		}

		internal override bool Redo(ImGearARTPage p)
		{
			if (m_newZOrder != null)
				p.markList.Reorder(m_newZOrder.Replace(',', ';'));
			return true;
		}
	}

	class RotateAction : ART30.Action
	{
		int m_wMarkID;
		ImGearPoint m_center;
		ImGearRotationValues m_angle;

		internal RotateAction()
		{
		}

		internal RotateAction(string s, ImGearARTMark m, ImGearPoint pt, ImGearRotationValues wAng)
		{
			RecordGUID = s;
			m_wMarkID = m.Id;
			m_center = pt;
			m_angle = wAng;
		}

		protected override Action Create()
		{
			return new RotateAction();
		}

		internal override void Serialize(Stream stm)
		{
			var action = new ImGearARTHistoryRotateMarkActionXML();
			action.RecordGUID = RecordGUID;
			action.MarkID = m_wMarkID;
			action.Center = A.F.CreateXMLpoint(m_center);
			action.RotationAngle = (int)m_angle;

			var ser = new XmlSerializer(typeof(ImGearARTHistoryRotateMarkActionXML));
			ser.Serialize(stm, action);
		}

		internal override void Deserialize(Stream stm)
		{
			var ser = new XmlSerializer(typeof(ImGearARTHistoryRotateMarkActionXML));
			var action = (ImGearARTHistoryRotateMarkActionXML)ser.Deserialize(stm);

			RecordGUID = action.RecordGUID;
			m_wMarkID = action.MarkID;
			m_center = A.F.CreatePoint(action.Center);
			m_angle = (ImGearRotationValues)action.RotationAngle;
		}

		internal override bool Undo(ImGearARTPage p)
		{
			ImGearARTMark mark = p.MarkGet(m_wMarkID);
			if (mark != null)
				mark.Rotate(m_center, ActionProperty.Inverse(m_angle));
			return true;
		}

		internal override bool Redo(ImGearARTPage p)
		{
			ImGearARTMark mark = p.MarkGet(m_wMarkID);
			if (mark != null)
				mark.Rotate(m_center, m_angle);
			return true;
		}
	}

	class FlipAction : ART30.Action
	{
		int m_wMarkID;
		ImGearPoint m_center;
		ImGearFlipModes m_flipMode;

		internal FlipAction()
		{
		}

		internal FlipAction(string s, ImGearARTMark m, ImGearPoint pt, ImGearFlipModes wFlipType)
		{
			RecordGUID = s;
			m_wMarkID = m.Id;
			m_center = pt;
			m_flipMode = wFlipType;
		}

		protected override Action Create()
		{
			return new FlipAction();
		}

		internal override void Serialize(Stream stm)
		{
			var action = new ImGearARTHistoryFlipMarkActionXML();
			action.RecordGUID = RecordGUID;
			action.MarkID = m_wMarkID;
			action.Center = A.F.CreateXMLpoint(m_center);
			action.FlipMode = (int)m_flipMode;

			var ser = new XmlSerializer(typeof(ImGearARTHistoryFlipMarkActionXML));
			ser.Serialize(stm, action);
		}

		internal override void Deserialize(Stream stm)
		{
			var ser = new XmlSerializer(typeof(ImGearARTHistoryFlipMarkActionXML));
			var action = (ImGearARTHistoryFlipMarkActionXML)ser.Deserialize(stm);

			RecordGUID = action.RecordGUID;
			m_wMarkID = action.MarkID;
			m_center = A.F.CreatePoint(action.Center);
			m_flipMode = (ImGearFlipModes)action.FlipMode;
		}

		// A flip about the same point undoes itself.
		internal override bool Undo(ImGearARTPage p)
		{
			return Redo(p);
		}

		internal override bool Redo(ImGearARTPage p)
		{
			ImGearARTMark mark = p.MarkGet(m_wMarkID);
			if (mark != null)
				mark.Flip(m_center, m_flipMode);
			return true;
		}
	}

	class SelChgAction : ART30.Action
	{
		int m_wMarkID;
		bool m_selected;

		internal SelChgAction()
		{
		}

		internal SelChgAction(string s, Internal.ImGearARTGroupMember o)
		{
			RecordGUID = s;
			m_wMarkID = o.ID;
			m_selected = o.SELECTED;
		}

		protected override Action Create()
		{
			return new SelChgAction();
		}

		internal override void Serialize(Stream stm)
		{
			var action = new ImGearARTHistorySelectMarkActionXML();
			action.RecordGUID = RecordGUID;
			action.MarkID = m_wMarkID;
			action.IsSelected = m_selected;

			var ser = new XmlSerializer(typeof(ImGearARTHistorySelectMarkActionXML));
			ser.Serialize(stm, action);
		}

		internal override void Deserialize(Stream stm)
		{
			var ser = new XmlSerializer(typeof(ImGearARTHistorySelectMarkActionXML));
			var action = (ImGearARTHistorySelectMarkActionXML)ser.Deserialize(stm);

			RecordGUID = action.RecordGUID;
			m_wMarkID = action.MarkID;
			m_selected = action.IsSelected;
		}

		// The record holds the state after the change.
		internal override bool Undo(ImGearARTPage p)
		{
			p.MarkSelect(m_wMarkID, !m_selected);
			return true;
		}

		internal override bool Redo(ImGearARTPage p)
		{
			p.MarkSelect(m_wMarkID, m_selected);
			return true;
		}
	}

	class GroupRedConcealChgAction : ART30.Action
	{
		string m_groupName;
		string m_property;
		object m_oldValue;
		object m_newValue;

		internal GroupRedConcealChgAction()
		{
		}

		internal GroupRedConcealChgAction(string s, ImGearARTGroup g, string psprop, object pnprevvalue, object pnnewvalue)
		{
			RecordGUID = s;
			m_groupName = g.Name;
			m_property = psprop;
			m_oldValue = pnprevvalue;
			m_newValue = pnnewvalue;
		}

		protected override Action Create()
		{
			return new GroupRedConcealChgAction();
		}

		internal override void Serialize(Stream stm)
		{
			var action = new ImGearARTHistoryChangeGroupActionXML();
			action.RecordGUID = RecordGUID;
			action.GroupName = m_groupName;
			action.PropertyName = m_property;
			action.OldValue = new ImGearARTPropertyXML() { Item = XmlConvert_ToXml(m_oldValue) };
			action.NewValue = new ImGearARTPropertyXML() { Item = XmlConvert_ToXml(m_newValue) };

			var ser = new XmlSerializer(typeof(ImGearARTHistoryChangeGroupActionXML));
			ser.Serialize(stm, action);
		}

		internal override void Deserialize(Stream stm)
		{
			var ser = new XmlSerializer(typeof(ImGearARTHistoryChangeGroupActionXML));
			var action = (ImGearARTHistoryChangeGroupActionXML)ser.Deserialize(stm);

			RecordGUID = action.RecordGUID;
			m_groupName = action.GroupName;
			m_property = action.PropertyName;
			m_oldValue = action.OldValue == null ? null : XmlConvert_ToNative(action.OldValue.Item);
			m_newValue = action.NewValue == null ? null : XmlConvert_ToNative(action.NewValue.Item);
		}

		internal override bool Undo(ImGearARTPage p)
		{
			ActionProperty.Set(p.Groups.GetGroup(m_groupName), m_property, m_oldValue);
			return true;
		}

		internal override bool Redo(ImGearARTPage p)
		{
			ActionProperty.Set(p.Groups.GetGroup(m_groupName), m_property, m_newValue);
			return true;
		}
	}

	class GroupNameChgAction : ART30.Action
	{
		string m_oldName;
		string m_newName;

		internal GroupNameChgAction()
		{
		}

		internal GroupNameChgAction(string s, string psprev, string psnew)
		{
			RecordGUID = s;
			m_oldName = psprev;
			m_newName = psnew;
		}

		protected override Action Create()
		{
			return new GroupNameChgAction();
		}

		// Written as a group change record of the group under its new name, old and new names as the values.
		internal override void Serialize(Stream stm)
		{
			var action = new ImGearARTHistoryChangeGroupActionXML();
			action.RecordGUID = RecordGUID;
			action.GroupName = m_newName;
			action.OldValue = new ImGearARTPropertyXML() { Item = m_oldName };
			action.NewValue = new ImGearARTPropertyXML() { Item = m_newName };

			var ser = new XmlSerializer(typeof(ImGearARTHistoryChangeGroupActionXML));
			ser.Serialize(stm, action);
		}

		internal override void Deserialize(Stream stm)
		{
			var ser = new XmlSerializer(typeof(ImGearARTHistoryChangeGroupActionXML));
			var action = (ImGearARTHistoryChangeGroupActionXML)ser.Deserialize(stm);

			RecordGUID = action.RecordGUID;
			m_oldName = action.OldValue == null ? null : action.OldValue.Item as string;
			m_newName = action.NewValue == null ? null : action.NewValue.Item as string;
		}

		internal override bool Undo(ImGearARTPage p)
		{
			ImGearARTGroup group = p.Groups.GetGroup(m_newName);
			if (group != null)
				group.Name = m_oldName;
			return true;
		}

		internal override bool Redo(ImGearARTPage p)
		{
			ImGearARTGroup group = p.Groups.GetGroup(m_oldName);
			if (group != null)
				group.Name = m_newName;
			return true;
		}
	}

	class PageZoomChgAction : ART30.Action
	{
		string m_property;
		object m_oldValue;
		object m_newValue;

		internal PageZoomChgAction()
		{
		}

		internal PageZoomChgAction(string s, ImGearARTPage p, string psprop, object pnprevvalue, object pnnewvalue)
		{
			RecordGUID = s;
			m_property = psprop;
			m_oldValue = pnprevvalue;
			m_newValue = pnnewvalue;
		}

		protected override Action Create()
		{
			return new PageZoomChgAction();
		}

		internal override void Serialize(Stream stm)
		{
			var action = new ImGearARTHistoryChangePageActionXML();
			action.RecordGUID = RecordGUID;
			action.PropertyName = m_property;
			action.OldValue = new ImGearARTPropertyXML() { Item = XmlConvert_ToXml(m_oldValue) };
			action.NewValue = new ImGearARTPropertyXML() { Item = XmlConvert_ToXml(m_newValue) };

			var ser = new XmlSerializer(typeof(ImGearARTHistoryChangePageActionXML));
			ser.Serialize(stm, action);
		}

		internal override void Deserialize(Stream stm)
		{
			var ser = new XmlSerializer(typeof(ImGearARTHistoryChangePageActionXML));
			var action = (ImGearARTHistoryChangePageActionXML)ser.Deserialize(stm);

			RecordGUID = action.RecordGUID;
			m_property = action.PropertyName;
			m_oldValue = action.OldValue == null ? null : XmlConvert_ToNative(action.OldValue.Item);
			m_newValue = action.NewValue == null ? null : XmlConvert_ToNative(action.NewValue.Item);
		}

		internal override bool Undo(ImGearARTPage p)
		{
			ActionProperty.Set(p, m_property, m_oldValue);
			return true;
		}

		internal override bool Redo(ImGearARTPage p)
		{
			ActionProperty.Set(p, m_property, m_newValue);
			return true;
		}
	}

	class MoveAction : ART30.Action
	{
		int m_wMarkID;
		ImGearPoint m_offset;

		internal MoveAction()
		{
		}

		internal MoveAction(string s, ImGearARTMark m, ImGearPoint pt)
		{
			RecordGUID = s;
			m_wMarkID = m.Id;
			m_offset = pt;
		}

		protected override Action Create()
		{
			return new MoveAction();
		}

		internal override void Serialize(Stream stm)
		{
			var action = new ImGearARTHistoryMoveMarkActionXML();
			action.RecordGUID = RecordGUID;
			action.MarkID = m_wMarkID;
			action.OffsetX = m_offset.X;
			action.OffsetY = m_offset.Y;

			var ser = new XmlSerializer(typeof(ImGearARTHistoryMoveMarkActionXML));
			ser.Serialize(stm, action);
		}

		internal override void Deserialize(Stream stm)
		{
			var ser = new XmlSerializer(typeof(ImGearARTHistoryMoveMarkActionXML));
			var action = (ImGearARTHistoryMoveMarkActionXML)ser.Deserialize(stm);

			RecordGUID = action.RecordGUID;
			m_wMarkID = action.MarkID;
			m_offset = new ImGearPoint(action.OffsetX, action.OffsetY);
		}

		internal override bool Undo(ImGearARTPage p)
		{
			ImGearARTMark mark = p.MarkGet(m_wMarkID);
			if (mark != null)
				mark.Move(-m_offset.X, -m_offset.Y);
			return true;
		}

		internal override bool Redo(ImGearARTPage p)
		{
			ImGearARTMark mark = p.MarkGet(m_wMarkID);
			if (mark != null)
				mark.Move(m_offset.X, m_offset.Y);
			return true;
		}
	}

	class BulkMoveAction : ART30.Action
	{
		int m_wMarkID;
		ImGearPoint[] m_offsets;

		internal BulkMoveAction()
		{
		}

		internal BulkMoveAction(string s, ImGearARTMark m, int wcount, ImGearPoint[] pt)
		{
			RecordGUID = s;
			m_wMarkID = m.Id;
			m_offsets = new ImGearPoint[wcount];
			Array.Copy(pt, m_offsets, wcount);
		}

		protected override Action Create()
		{
			return new BulkMoveAction();
		}

		// There is no record type of its own: it is written as a points record whose new points are the offsets.
		internal override void Serialize(Stream stm)
		{
			var action = new ImGearARTHistoryChangePointsActionXML();
			action.RecordGUID = RecordGUID;
			action.MarkID = m_wMarkID;
			action.Index = m_offsets.Length;
			action.NewPoints = new ImGearARTXMLpoint[m_offsets.Length];
			for (int i = 0; i < m_offsets.Length; i++)
				action.NewPoints[i] = A.F.CreateXMLpoint(m_offsets[i]);

			var ser = new XmlSerializer(typeof(ImGearARTHistoryChangePointsActionXML));
			ser.Serialize(stm, action);
		}

		internal override void Deserialize(Stream stm)
		{
			var ser = new XmlSerializer(typeof(ImGearARTHistoryChangePointsActionXML));
			var action = (ImGearARTHistoryChangePointsActionXML)ser.Deserialize(stm);

			RecordGUID = action.RecordGUID;
			m_wMarkID = action.MarkID;
			m_offsets = new ImGearPoint[action.NewPoints == null ? 0 : action.NewPoints.Length];
			for (int i = 0; i < m_offsets.Length; i++)
				m_offsets[i] = A.F.CreatePoint(action.NewPoints[i]);
		}

		internal override bool Undo(ImGearARTPage p)
		{
			ImGearARTMark mark = p.MarkGet(m_wMarkID);
			if (mark != null)
				for (int i = m_offsets.Length - 1; i >= 0; i--)
					mark.Move(-m_offsets[i].X, -m_offsets[i].Y);
			return true;
		}

		internal override bool Redo(ImGearARTPage p)
		{
			ImGearARTMark mark = p.MarkGet(m_wMarkID);
			if (mark != null)
				for (int i = 0; i < m_offsets.Length; i++)
					mark.Move(m_offsets[i].X, m_offsets[i].Y);
			return true;
		}
	}

	class PointChgAction : ART30.Action
	{
		int m_wMarkID;
		int m_index;
		ImGearPoint m_oldPoint;
		ImGearPoint m_newPoint;

		internal PointChgAction()
		{
		}

		internal PointChgAction(string s, ImGearARTMark m, int windex, ImGearPoint poldpt, ImGearPoint pnewpt)
		{
			RecordGUID = s;
			m_wMarkID = m.Id;
			m_index = windex;
			m_oldPoint = poldpt;
			m_newPoint = pnewpt;
		}

		protected override Action Create()
		{
			return new PointChgAction();
		}

		internal override void Serialize(Stream stm)
		{
			var action = new ImGearARTHistoryChangePointsActionXML();
			action.RecordGUID = RecordGUID;
			action.MarkID = m_wMarkID;
			action.Index = m_index;
			action.OldPoints = new ImGearARTXMLpoint[] { A.F.CreateXMLpoint(m_oldPoint) };
			action.NewPoints = new ImGearARTXMLpoint[] { A.F.CreateXMLpoint(m_newPoint) };

			var ser = new XmlSerializer(typeof(ImGearARTHistoryChangePointsActionXML));
			ser.Serialize(stm, action);
		}

		internal override void Deserialize(Stream stm)
		{
			var ser = new XmlSerializer(typeof(ImGearARTHistoryChangePointsActionXML));
			var action = (ImGearARTHistoryChangePointsActionXML)ser.Deserialize(stm);

			RecordGUID = action.RecordGUID;
			m_wMarkID = action.MarkID;
			m_index = action.Index;
			m_oldPoint = A.F.CreatePoint(action.OldPoints[0]);
			m_newPoint = A.F.CreatePoint(action.NewPoints[0]);
		}

		internal override bool Undo(ImGearARTPage p)
		{
			SetPoint(p.MarkGet(m_wMarkID), m_oldPoint);
			return true;
		}

		internal override bool Redo(ImGearARTPage p)
		{
			SetPoint(p.MarkGet(m_wMarkID), m_newPoint);
			return true;
		}

		// Every mark with points has SetPoint(int, ImGearPoint).
		void SetPoint(ImGearARTMark mark, ImGearPoint point)
		{
			if (mark == null)
				return;
			MethodInfo mi = mark.GetType().GetMethod("SetPoint", new Type[] { typeof(int), typeof(ImGearPoint) });
			if (mi != null)
				mi.Invoke(mark, new object[] { m_index, point });
		}
	}
}
