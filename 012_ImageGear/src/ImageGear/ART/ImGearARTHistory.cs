using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;

using ImageGear.Core;

namespace ImageGear.ART
{
	/// <summary>
	/// Provides data for the HistoryChanged event.
	/// </summary>
	public class ImGearARTHistoryEventArgs : EventArgs
	{
		/// <summary>
		/// Creates a new instance of the ImGearARTHistoryEventArgs class.
		/// </summary>
		public ImGearARTHistoryEventArgs()
		{
		}
	}

	/// <summary>
	/// Represents a history of modifications made to the ART page.
	/// </summary>
	public class ImGearARTHistory
	{
		/// <summary>
		/// Default constructor
		/// </summary>
		/// <param name="page">The ART page whose history to log.</param>
		internal ImGearARTHistory(ImGearARTPage page)
		{
			m_Page = page;

			m_Actions = new List<ART30.Action>();
			IsEnabled = true;
			IsSelectionRecorded = false;
			IsZOrderRecorded = false;
			RecordGUID = null;
			Limit = 0; // no limit by default
		}

		/// <summary>
		/// Event which is fired whenever the history is modified.
		/// </summary>
		public event ImGearARTHistoryEventHandler HistoryChanged
		{
			// Lock-free subscription: the combined delegate is published only if no other thread
			// changed the field in the meantime; otherwise the loop tries again with the newer
			// value.
			add
			{
				ImGearARTHistoryEventHandler hist = m_EventHistoryChanged;
				ImGearARTHistoryEventHandler assumed;
				do
				{
					assumed = hist;
					ImGearARTHistoryEventHandler newHist = (ImGearARTHistoryEventHandler)Delegate.Combine(assumed, value);
					hist = Interlocked.CompareExchange<ImGearARTHistoryEventHandler>(ref m_EventHistoryChanged, newHist, assumed);
				} while (hist != assumed);
			}
			remove
			{
				ImGearARTHistoryEventHandler hist = m_EventHistoryChanged;
				ImGearARTHistoryEventHandler assumed;
				do
				{
					assumed = hist;
					ImGearARTHistoryEventHandler newHist = (ImGearARTHistoryEventHandler)Delegate.Remove(assumed, value);
					hist = Interlocked.CompareExchange<ImGearARTHistoryEventHandler>(ref m_EventHistoryChanged, newHist, assumed);
				} while (hist != assumed);
			}
		}

		/// <summary>
		/// Gets or sets a Boolean value indicating whether to log modifications made to the ART page.
		/// </summary>
		/// <remarks>
		/// The default value is true.
		/// </remarks>
		public bool IsEnabled
		{
			get { return m_IsEnabled; }
			set { m_IsEnabled = value; }
		}

		/// <summary>
		/// Gets or sets a Boolean value indicating whether to log selections changes
		/// </summary>
		/// <remarks>
		/// The default is false
		/// </remarks>
		public bool IsSelectionRecorded
		{
			get { return m_IsSelectionRecorded; }
			set { m_IsSelectionRecorded = value; }
		}

		/// <summary>
		/// Gets or sets a Boolean value indicating whether to log zorder changes
		/// </summary>
		/// <remarks>
		/// The default is false
		/// </remarks>
		public bool IsZOrderRecorded
		{
			get { return m_IsZOrderRecorded; }
			set { m_IsZOrderRecorded = value; }
		}


		/// <summary>
		/// Gets a Boolean value indicating whether grouping is active.
		/// </summary>
		/// <remarks>
		/// The default value is false.
		/// </remarks>
		public bool IsGroupingHistoryOn
		{
			// Grouping is on exactly while a record GUID is set, that is, between
			// BeginGroupingHistory and EndGroupingHistory.
			get { return RecordGUID != null; }
		}

		/// <summary>
		/// Gets or sets the Stream to which to log changes to the ART page.
		/// </summary>
		/// <remarks>
		/// If this value is null changes will simply be kept in memory.
		/// </remarks>
		public Stream Stream
		{
			get { return m_Stream; }
			set
			{
				// Giving a different stream clears the history, because the stored positions
				// belong to the old stream. Assigning the same stream again keeps the history.
				if (value != m_Stream)
				{
					m_Stream = value;
					Clear();
				}
			}
		}

		/// <summary>
		/// Gets or sets the maximum number of undo actions supported.
		/// </summary>
		/// <remarks>
		/// Default value is 0, meaning there is no limit on the number of undo actions kept.
		/// </remarks>
		public uint Limit
		{
			get { return m_Limit; }
			set { m_Limit = value; }
		}

		/// <summary>
		/// Gets the number of undo operations available.
		/// </summary>
		public uint UndoCount
		{
			get
			{
				uint cnt = 0;

				if (IsEnabled)
				{
					string recGuid = null;
					// A run of consecutive actions that share a non-null GUID counts as one undo
					// step. Each action with a null GUID counts by itself. For example, the GUIDs
					// [null, A, A, null, B] give 4.
					for (int i = 0; i <= m_CurrentAction; ++i)
					{
						if (m_Actions[i].RecordGUID != null && m_Actions[i].RecordGUID == recGuid)
							continue;

						recGuid = m_Actions[i].RecordGUID;
						++cnt;
					}
				}

				return cnt;
			}
		}

		/// <summary>
		/// Gets the number of redo operations available.
		/// </summary>
		public uint RedoCount
		{
			get
			{
				uint cnt = 0;

				if (IsEnabled)
				{
					string recGuid = null;
					// Counted the same way as UndoCount, over the actions after the current one.
					for (int i = m_CurrentAction + 1; i < m_Actions.Count; ++i)
					{
						if (m_Actions[i].RecordGUID == null || 
							m_Actions[i].RecordGUID != recGuid)
						{
							recGuid = m_Actions[i].RecordGUID;
							++cnt;
						}
					}
				}

				return cnt;
			}
		}

		/// <summary>
		/// Marks the beginning of a set of related changes to the page.
		/// </summary>
		/// <remarks>
		/// The net effect of all the changes is traceable to the BeginGroupingHistory call.
		/// This way, multiple modifications to the page resulting from a single user action
		/// can be recorded and undone/redone as a single action. Note that if IsGroupingHistoryOn
		/// is already true at the time Undo is called, we will undo the last set of modifications
		/// according to the state the history was in when BeginGroupingHistory was invoked.
		/// </remarks>
		public void BeginGroupingHistory()
		{
			// Each call starts a new group. Calling it again before EndGroupingHistory starts a
			// fresh group rather than nesting.
			RecordGUID = Guid.NewGuid().ToString();

			// Kick off an event to update the UI for instances when enable state of undolist item
			// depends upon number of undo/redos available
			NotifyOfEvent();
		}

		/// <summary>
		/// Marks the end of a set of related changes to the page.
		/// </summary>
		public void EndGroupingHistory()
		{
			RecordGUID = null;

			// Kick off an event to update the UI for instances when enable state of undolist item
			// depends upon number of undo/redos available
			NotifyOfEvent();
		}

		/// <summary>
		/// Clears the list of actions (undo and redo) for this history
		/// </summary>
		/// <remarks>
		/// Note that this has to be called if the underlying stream is modified by some other agent.
		/// We do not monitor it and we also do not check if it has changed in our Undo and Redo methods
		/// for the sheer performance penalty.
		/// </remarks>
		public void Clear()
		{
			m_Actions.Clear();
			m_CurrentAction = -1;

			if (m_Stream != null)
				m_Stream.SetLength(0);

			// Kick off an event to update the UI
			NotifyOfEvent();
		}

		/// <summary>
		/// Performs an "undo" of the last item entered
		/// </summary>
		public void Undo()
		{
			if (!IsEnabled || m_CurrentAction < 0)
				return;

			// Page changes made while undoing must not be logged as new actions; logging is turned
			// back on at the end.
			m_Logging = false;

			ART30.Action action;
			// Actions are undone backwards for as long as they share the GUID of the first one. A
			// null GUID means just that single action is undone.
			string initGUID = m_Actions[m_CurrentAction].RecordGUID;
			do
			{
				action = m_Actions[m_CurrentAction];

				if (m_Stream != null)
				{
					// StreamLength includes the newline separator that Enter writes after each
					// record, so the separator is left out before the XML is deserialized.
					byte[] buffer = new byte[action.StreamLength - 1];
					m_Stream.Position = action.StreamPosition;
					int cRead = m_Stream.Read(buffer, 0, (int)action.StreamLength - 1);

					using (MemoryStream ms = new MemoryStream(buffer))
						action.Deserialize(ms);
				}

				bool bNoError = action.Undo(m_Page);

				--m_CurrentAction;

				// The loop stops before indexing below 0, and after a single step when the action
				// has no GUID.
				if (initGUID == null || m_CurrentAction < 0)
					break;
			} while (initGUID == m_Actions[m_CurrentAction].RecordGUID);

			m_Logging = true;

			// Kick off an event to update the UI
			NotifyOfEvent();
		}

		/// <summary>
		/// Performs an "redo" of the last item undone
		/// </summary>
		public void Redo()
		{
			if (!IsEnabled || m_CurrentAction + 1 >= m_Actions.Count)
				return;

			m_Logging = false;

			ART30.Action action;
			// Mirrors Undo: actions are redone forward for as long as they share the GUID of the
			// next action.
			string initGUID = m_Actions[m_CurrentAction + 1].RecordGUID;
			do
			{
				action = m_Actions[m_CurrentAction + 1];

				if (m_Stream != null)
				{
					byte[] buffer = new byte[action.StreamLength - 1];
					m_Stream.Position = action.StreamPosition;
					int cRead = m_Stream.Read(buffer, 0, (int)action.StreamLength - 1);

					using (MemoryStream ms = new MemoryStream(buffer))
						action.Deserialize(ms);
				}

				bool bNoError = action.Redo(m_Page);

				++m_CurrentAction;

				if (initGUID == null || m_CurrentAction + 1 >= m_Actions.Count)
					break;
			} while (m_Actions[m_CurrentAction + 1].RecordGUID == initGUID);

			m_Logging = true;

			// Kick off an event to update the UI
			NotifyOfEvent();
		}

		/// <summary>
		/// Issues a notification from the history.
		/// </summary>
		internal void NotifyOfEvent()
		{
			if (m_EventHistoryChanged != null)
				m_EventHistoryChanged(this, new ImGearARTHistoryEventArgs());
		}

		/// <summary>
		/// Disable logging to the history.
		/// </summary>
		/// <returns>True if logging was disabled by this operation</returns>
		internal bool HoldoffLogging()
		{
			// If logging is already disabled, it returns false and records nothing, so
			// ResumeLogging will not turn it on.
			if (!IsEnabled)
			{
				return m_bPreservedLogEnabled = false;
			}

			m_bPreservedLogEnabled = IsEnabled;
			IsEnabled = false;
			return true;
		}

		/// <summary>
		/// Enable logging to the history.
		/// </summary>
		/// <returns>True if logging was enabled by this operation</returns>
		internal bool ResumeLogging()
		{
			// Logging is switched on again only when the matching HoldoffLogging call was the one
			// that switched it off.
			if (!m_bPreservedLogEnabled)
				return false;

			IsEnabled = m_bPreservedLogEnabled;
			m_bPreservedLogEnabled = false;
			return true;
		}

		/// <summary>
		/// Logs a mark added action.
		/// </summary>
		/// <param name="o">Description of the action.</param>
		/// <param name="psgroupname">Group the mark was added into.</param>
		internal void AddAdd(Internal.ImGearARTGroupMember o, string psgroupname)
		{
			if (!LoggingIsOn)
				return;

			// Only in-memory history needs a copy. With a stream, the action is serialized right
			// away in Enter.
			if (m_Stream == null)
			{
				// Make a "deep" copy of the mark to prevent modifications of it from affecting
				// the stored object.
				Internal.ImGearARTGroupMember markOwner = new Internal.ImGearARTGroupMember(
					(ImGearARTMark)o.Mark.Clone(), o.COORDINATES, o.ID);
				// The copy gets a new group holding only the name and description, so it is not
				// tied to the live group.
				ImGearARTGroup group = new ImGearARTGroup(o.Mark.ParentGroup.Name, o.Mark.ParentGroup.Description);
				markOwner.Mark.ParentGroup = group;
				markOwner.SELECTED = o.SELECTED;

				o = markOwner;
			}

			Enter(new ART30.AddAction(RecordGUID, o, psgroupname));
			NotifyOfEvent();
		}

		/// <summary>
		/// Logs a mark removed action.
		/// </summary>
		/// <param name="o">Description of the action.</param>
		/// <param name="psgroupname">Group the mark was removed from.</param>
		internal void AddRemove(Internal.ImGearARTGroupMember o, string psgroupname)
		{
			if (!LoggingIsOn)
				return;

			Enter(new ART30.RemoveAction(RecordGUID, o, psgroupname));
			NotifyOfEvent();
		}

		/// <summary>
		/// Logs a mark property change action.
		/// </summary>
		/// <param name="m">Mark whose property changed.</param>
		/// <param name="psprop">Property that was changed.</param>
		/// <param name="oprevvalue">Previous property value.</param>
		/// <param name="onewvalue">New property value.</param>
		internal void AddPropChange(ImGearARTMark m, string psprop,
			object oprevvalue, object onewvalue)
		{
			if (!LoggingIsOn)
				return;

			Enter(new ART30.MarkPropChgAction(RecordGUID, m, psprop, oprevvalue, onewvalue));
			NotifyOfEvent();
		}

		/// <summary>
		/// Logs a mark zorder change action.
		/// </summary>
		/// <param name="psnewzorder">New z-order of the page's marks.</param>
		/// <param name="psoldzorder">Previous z-order of the page's marks.</param>
		internal void AddZoChg(string psnewzorder, string psoldzorder)
		{
			if (!LoggingIsOn)
				return;

			Enter(new ART30.ZOChgAction(RecordGUID, psnewzorder, psoldzorder));
			NotifyOfEvent();
		}

		/// <summary>
		/// Logs a mark rotate action.
		/// </summary>
		/// <param name="m">Description of the action.</param>
		/// <param name="pt">Point the mark is rotated.</param>
		/// <param name="wAng">Rotation angle.</param>
		internal void AddRotate(ImGearARTMark m, ImGearPoint pt, ImGearRotationValues wAng)
		{
			if (!LoggingIsOn)
				return;

			Enter(new ART30.RotateAction(RecordGUID, m, pt, wAng));
			NotifyOfEvent();
		}

		/// <summary>
		/// Logs a mark flip action.
		/// </summary>
		/// <param name="m">Description of the action.</param>
		/// <param name="pt">Point the mark is flipped.</param>
		/// <param name="wFlipType">Flip type.</param>
		internal void AddFlip(ImGearARTMark m, ImGearPoint pt, ImGearFlipModes wFlipType)
		{
			if (!LoggingIsOn)
				return;

			Enter(new ART30.FlipAction(RecordGUID, m, pt, wFlipType));
			NotifyOfEvent();
		}

		/// <summary>
		/// Logs a mark selection status action.
		/// </summary>
		/// <param name="o">Description of the action.</param>
		internal void AddSelect(Internal.ImGearARTGroupMember o)
		{
			if (!LoggingIsOn)
				return;

			// Selection changes are logged only when IsSelectionRecorded is set.
			if (!IsSelectionRecorded)
				return;

			Enter(new ART30.SelChgAction(RecordGUID, o));
			NotifyOfEvent();
		}

		/// <summary>
		/// Logs a group red conceal changed action.
		/// </summary>
		/// <param name="g">Group whose redaction is being modified.</param>
		/// <param name="psprop">Property of the redaction.</param>
		/// <param name="pnprevvalue">Previous property value.</param>
		/// <param name="pnnewvalue">New property value.</param>
		internal void AddRedConcealChg(ImGearARTGroup g,
			string psprop, object pnprevvalue, object pnnewvalue)
		{
			if (!LoggingIsOn)
				return;

			Enter(new ART30.GroupRedConcealChgAction(RecordGUID, g, psprop, pnprevvalue, pnnewvalue));
			NotifyOfEvent();
		}

		/// <summary>
		/// Logs a page zoom changed action.
		/// </summary>
		/// <param name="p">Page whose zoom is being modified.</param>
		/// <param name="psprop">Property of the zoom.</param>
		/// <param name="pnprevvalue">Previous property value.</param>
		/// <param name="pnnewvalue">New property value.</param>
		internal void AddPageZoomChg(ImGearARTPage p,
			string psprop, object pnprevvalue, object pnnewvalue)
		{
			if (!LoggingIsOn)
				return;

			Enter(new ART30.PageZoomChgAction(RecordGUID, p, psprop, pnprevvalue, pnnewvalue));
			NotifyOfEvent();
		}

		/// <summary>
		/// Logs a group name changed action.
		/// </summary>
		/// <param name="psprev">Original group name.</param>
		/// <param name="psnew">New group name.</param>
		internal void AddNameChg(string psprev, string psnew)
		{
			if (!LoggingIsOn)
				return;

			// A rename to the same name records nothing.
			if (psprev == psnew)
				return;

			Enter(new ART30.GroupNameChgAction(RecordGUID, psprev, psnew));
			NotifyOfEvent();
		}

		/// <summary>
		/// Logs a mark move action.
		/// </summary>
		/// <param name="m">Mark that was moved.</param>
		/// <param name="pt">Offset the mark was moved by.</param>
		internal void AddMove(ImGearARTMark m, ImGearPoint pt)
		{
			if (!LoggingIsOn)
				return;

			Enter(new ART30.MoveAction(RecordGUID, m, pt));
			NotifyOfEvent();
		}

		/// <summary>
		/// Logs a "bulk" move - several marks all being moved.
		/// </summary>
		/// <param name="m">Marks moved.</param>
		/// <param name="wcount">Number of marks.</param>
		/// <param name="pt">Offset the marks were moved.</param>
		internal void AddBulkMove(ImGearARTMark m, int wcount, ImGearPoint[] pt)
		{
			if (!LoggingIsOn)
				return;

			Enter(new ART30.BulkMoveAction(RecordGUID, m, wcount, pt));
			NotifyOfEvent();
		}

		/// <summary>
		/// Logs a point value changed action.
		/// </summary>
		/// <param name="m">Mark that was modified.</param>
		/// <param name="windex">Index of the point modified.</param>
		/// <param name="poldpt">Old point value.</param>
		/// <param name="pnewpt">New point value.</param>
		internal void AddPointChg(ImGearARTMark m, int windex,
			ImGearPoint poldpt, ImGearPoint pnewpt)
		{
			if (!LoggingIsOn)
				return;

			Enter(new ART30.PointChgAction(RecordGUID, m, windex, poldpt, pnewpt));
			NotifyOfEvent();
		}

		/// <summary>
		/// Logs a point added to a mark's point list, as a change of its Points from the list without
		/// the point (its last occurrence) to the list with it.
		/// </summary>
		internal void RecordAddPoint(ImGearARTMark m, ImGearPoint pt)
		{
			ImGearPoint[] current = MarkPoints(m);
			if (!LoggingIsOn || current == null)
				return;

			List<ImGearPoint> previous = new List<ImGearPoint>(current);
			int at = previous.FindLastIndex(p => p.X == pt.X && p.Y == pt.Y);
			if (at >= 0)
				previous.RemoveAt(at);
			AddPropChange(m, "Points", previous.ToArray(), current);
		}

		/// <summary>
		/// Logs points removed from a mark's point list at index, as a change of its Points from the
		/// list with them back in place to the list without them.
		/// </summary>
		internal void RecordRemovePoints(ImGearARTMark m, int index, ImGearPoint[] removed)
		{
			ImGearPoint[] current = MarkPoints(m);
			if (!LoggingIsOn || current == null || removed == null)
				return;

			List<ImGearPoint> previous = new List<ImGearPoint>(current);
			previous.InsertRange(Math.Max(0, Math.Min(index, previous.Count)), removed);
			AddPropChange(m, "Points", previous.ToArray(), current);
		}

		/// <summary>The mark's Points, for the marks that have a point list; null for the others.</summary>
		private static ImGearPoint[] MarkPoints(ImGearARTMark m)
		{
			System.Reflection.PropertyInfo pi = m == null ? null : m.GetType().GetProperty("Points");
			return pi == null ? null : pi.GetValue(m, null) as ImGearPoint[];
		}

		/// <summary>
		/// Put the action on the list.
		/// </summary>
		/// <param name="o">The action to put on the list.</param>
		private void Enter(ART30.Action o)
		{
			if (!LoggingIsOn)
				return;

			// Clear out all the actions up to the last "done" one
			if (m_CurrentAction + 1 < m_Actions.Count)
				m_Actions.RemoveRange(m_CurrentAction + 1, m_Actions.Count - m_CurrentAction - 1);

			// Save the action to the stream
			if (m_Stream != null)
			{
				// The new record goes right after the current action's record, and the stream is
				// cut off there. For example, a current record at 100 with length 50 puts the new
				// one at 150.
				long mainPos = m_CurrentAction >= 0 ? m_Actions[m_CurrentAction].StreamPosition + m_Actions[m_CurrentAction].StreamLength : 0;

				m_Stream.SetLength(mainPos);
				m_Stream.Position = mainPos;
				o.Serialize(m_Stream);

				// A newline separates records. It is counted in the stored length and removed
				// again when the record is read back.
				m_Stream.WriteByte((byte)10);
				// The list holds only an empty action that records its GUID, position and length.
				// Its contents are read back from the stream on every undo or redo.
				m_Actions.Add(o.Clone(o.RecordGUID, mainPos, m_Stream.Length - mainPos));
				++m_CurrentAction;

				// Limit is not applied when the history uses a stream.
				return;
			}

			// keep the # of history actions at the limit
			if (Limit > 0)
			{
				// The history is trimmed to Limit - 1 undo steps, so there are Limit steps once
				// the new action is added. For example, with Limit 3 the oldest actions are
				// removed until UndoCount is 2.
				uint uiControl = Limit - 1;	// create a control index

				// while there are still items to delete and the number
				// of actions exceeds the control index; delete items
				while (m_Actions.Count > 0 && UndoCount > uiControl)
				{
					m_Actions.RemoveAt(0);
					--m_CurrentAction;
				}
			}

			m_Actions.Add(o);
			++m_CurrentAction;
		}

		/// <summary>
		/// Returns true if we should record history.
		/// </summary>
		private bool LoggingIsOn
		{
			get { return IsEnabled && m_Logging; }
		}

		/// <summary>
		/// Gets or sets the history recording GUID.
		/// </summary>
		private string RecordGUID
		{
			get { return m_RecordGUID; }
			set { m_RecordGUID = value; }
		}

		// Data members
		ImGearARTPage m_Page;
		List<ART30.Action> m_Actions;
		/// <summary>
		/// -1 means there is nothing to undo. Actions after this index can be redone.
		/// </summary>
		int m_CurrentAction = -1;				// index of current action
		Stream m_Stream = null;				// if specified, a Stream to which to save changes
		/// <summary>
		/// False only while Undo or Redo is running.
		/// </summary>
		bool m_Logging = true;					// true, when the Undo and Redo methods are not executed

		bool m_bPreservedLogEnabled = false;	// used to keep the setting between HoldoffLogging and ResumeLogging

		ImGearARTHistoryEventHandler m_EventHistoryChanged = null;

		bool m_IsEnabled = true;
		bool m_IsSelectionRecorded = false;
		bool m_IsZOrderRecorded = false;
		uint m_Limit = 0;
		string m_RecordGUID = null;
	}
}
