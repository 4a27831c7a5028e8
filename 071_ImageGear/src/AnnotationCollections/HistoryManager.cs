/*
 * Keeps the undo and redo history for one PageCollection. Each Record method builds a concrete
 * HistoryAction and passes it to AddAction, which drops any redo tail. AddAction then either keeps
 * the action in memory or, when a Stream is set, writes it there and keeps only a placeholder with
 * its byte range. Undo and Redo move currentIndex through the list, reload each record from the
 * stream, call Apply or Revert, and cover whole runs of actions that share a session id. Changes
 * raise the changed event through RaiseChanged.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Annotations;
using HistoryActions;
using ImageGear.Core;

namespace AnnotationCollections
{
	internal class HistoryManager
	{
		internal HistoryManager(PageCollection owner)
		{
			this.page = owner;
			this.actions = new List<HistoryAction>();
			this.IsEnabled = true;
			this.IsRecording = false;
			this.IsReplaying = false;
			this.SessionId = null;
			// Zero means in-memory history has no size limit.
			this.RecordLimit = 0u;
		}

		private event ModeChangedHandler changed;

		public void AddChanged(ModeChangedHandler handler)
		{
			this.changed += handler;
		}

		public void RemoveChanged(ModeChangedHandler handler)
		{
			this.changed -= handler;
		}

		public bool IsEnabled
		{
			get
			{
				return this.enabled;
			}
			set
			{
				this.enabled = value;
			}
		}

		public bool IsRecording
		{
			get
			{
				return this.recording;
			}
			set
			{
				this.recording = value;
			}
		}

		public bool IsReplaying
		{
			get
			{
				return this.replaying;
			}
			set
			{
				this.replaying = value;
			}
		}

		public bool InSession
		{
			get
			{
				return this.SessionId != null;
			}
		}

		/// <summary>
		/// Assigning a different stream calls Reset, which clears the history and truncates the new
		/// stream to zero length, so anything already in it is lost.
		/// </summary>
		public Stream Stream
		{
			get
			{
				return this.stream;
			}
			set
			{
				if (value != this.stream)
				{
					this.stream = value;
					this.Reset();
				}
			}
		}

		public uint RecordLimit
		{
			get
			{
				return this.recordLimit;
			}
			set
			{
				this.recordLimit = value;
			}
		}

		/// <summary>
		/// Counts undo steps up to currentIndex: a run of adjacent actions sharing a non-null
		/// MarkGroup counts once, and each null-group action counts alone. For groups [S, S, null,
		/// T] with currentIndex 3, the result is 3.
		/// </summary>
		public uint UndoCount
		{
			get
			{
				uint num = 0u;
				if (this.IsEnabled)
				{
					string text = null;
					for (int i = 0; i <= this.currentIndex; i++)
					{
						if ((this.actions[i].MarkGroup == null || this.actions[i].MarkGroup != text))
						{
							text = this.actions[i].MarkGroup;
							num += 1u;
						}
					}
				}
				return num;
			}
		}

		/// <summary>
		/// Uses the same counting as UndoCount, applied to the actions after currentIndex that Redo
		/// can reach.
		/// </summary>
		public uint RedoCount
		{
			get
			{
				uint num = 0u;
				if (this.IsEnabled)
				{
					string text = null;
					for (int i = this.currentIndex + 1; i < this.actions.Count; i++)
					{
						if ((this.actions[i].MarkGroup == null || this.actions[i].MarkGroup != text))
						{
							text = this.actions[i].MarkGroup;
							num += 1u;
						}
					}
				}
				return num;
			}
		}

		private string SessionId
		{
			get
			{
				return this.sessionId;
			}
			set
			{
				this.sessionId = value;
			}
		}

		/// <summary>
		/// acceptingRecords is false while Undo or Redo runs, so any Record call made during that
		/// walk is ignored instead of changing the list being walked.
		/// </summary>
		private bool CanRecord
		{
			get
			{
				return this.IsEnabled && this.acceptingRecords;
			}
		}

		/// <summary>
		/// The new id becomes the MarkGroup of every action recorded until ClearSession, so those
		/// actions undo and redo as one step.
		/// </summary>
		public void StartNewSession()
		{
			this.SessionId = Guid.NewGuid().ToString();
			this.RaiseChanged();
		}

		public void ClearSession()
		{
			this.SessionId = null;
			this.RaiseChanged();
		}

		public void Reset()
		{
			this.actions.Clear();
			this.currentIndex = -1;
			if (this.stream != null)
			{
				this.stream.SetLength(0L);
			}
			this.RaiseChanged();
		}

		/// <summary>
		/// Walks backward from currentIndex, calling Apply on each action. It stops after one
		/// action when the group is null; otherwise it continues until the list start is reached or
		/// the previous action's group differs.
		/// </summary>
		public void Undo()
		{
			bool flag = !this.IsEnabled || this.currentIndex < 0;
			if (!flag)
			{
				this.acceptingRecords = false;
				HistoryAction action = this.actions[this.currentIndex];
				string group = this.actions[this.currentIndex].MarkGroup;
				do
				{
					action = this.actions[this.currentIndex];
					bool flag2 = this.stream != null;
					if (flag2)
					{
						// A record spans Length bytes, including the newline separator, so reading
						// Length - 1 bytes yields only the serialized action. For example, a
						// 200-byte record at position 0 has Length 201, so 200 bytes are read
						// starting at 0.
						byte[] buffer = new byte[(int)action.Length - 1];
						this.stream.Position = action.Position;
						this.stream.Read(buffer, 0, (int)action.Length - 1);
						using (MemoryStream recordStream = new MemoryStream(buffer))
						{
							// Loads the stored data into the placeholder before it is applied.
							action.ReadFrom(recordStream);
						}
					}
					action.Apply(this.page);
					this.currentIndex--;
				}
				while (!(group == null || this.currentIndex < 0 || this.actions[this.currentIndex].MarkGroup != group));
				this.acceptingRecords = true;
				this.RaiseChanged();
			}
		}

		/// <summary>
		/// Mirror of Undo: walks forward from currentIndex + 1, calling Revert, and takes a whole
		/// run of actions with the same non-null group.
		/// </summary>
		public void Redo()
		{
			bool flag = !this.IsEnabled || this.currentIndex + 1 >= this.actions.Count;
			if (!flag)
			{
				this.acceptingRecords = false;
				HistoryAction action = this.actions[this.currentIndex + 1];
				string group = this.actions[this.currentIndex + 1].MarkGroup;
				do
				{
					action = this.actions[this.currentIndex + 1];
					bool flag2 = this.stream != null;
					if (flag2)
					{
						byte[] buffer = new byte[(int)action.Length - 1];
						this.stream.Position = action.Position;
						this.stream.Read(buffer, 0, (int)action.Length - 1);
						using (MemoryStream recordStream = new MemoryStream(buffer))
						{
							action.ReadFrom(recordStream);
						}
					}
					action.Revert(this.page);
					this.currentIndex++;
				}
				while (!(group == null || this.currentIndex + 1 >= this.actions.Count || this.actions[this.currentIndex + 1].MarkGroup != group));
				this.acceptingRecords = true;
				this.RaiseChanged();
			}
		}

		internal void RaiseChanged()
		{
			bool flag = this.changed != null;
			if (flag)
			{
				this.changed(this, new HistoryChangedEventArgs());
			}
		}

		/// <summary>
		/// Turns recording off and returns true only if it was on. EndGroup turns recording back on
		/// only when this call saved an enabled state.
		/// </summary>
		internal bool BeginGroup()
		{
			bool flag = !this.IsEnabled;
			bool result;
			if (flag)
			{
				this.savedEnabled = false;
				result = false;
			}
			else
			{
				this.savedEnabled = this.IsEnabled;
				this.IsEnabled = false;
				result = true;
			}
			return result;
		}

		internal bool EndGroup()
		{
			bool flag = !this.savedEnabled;
			bool result;
			if (flag)
			{
				result = false;
			}
			else
			{
				this.IsEnabled = this.savedEnabled;
				this.savedEnabled = false;
				result = true;
			}
			return result;
		}

		/// <summary>
		/// Without a stream, the entry stays in memory. A copy is stored instead, holding a cloned
		/// mark and a new AnnotationGroup built from the mark's context, so the history does not
		/// hold the object the page keeps.
		/// </summary>
		internal void RecordAddMark(SelectionItem entry, string groupName)
		{
			bool flag = !this.CanRecord;
			if (!flag)
			{
				bool flag2 = this.stream == null;
				if (flag2)
				{
					SelectionItem copy = new SelectionItem((Mark)entry.item.Clone(), entry.page, entry.index);
					AnnotationGroup context = new AnnotationGroup(entry.item.GetContext().a(), entry.item.GetContext().b());
					copy.item.SetContext(context);
					copy.SetSelected(entry.IsSelected);
					entry = copy;
				}
				this.AddAction(new AddMarkAction(this.SessionId, entry, groupName));
				this.RaiseChanged();
			}
		}

		internal void RecordRemoveMark(SelectionItem entry, string groupName)
		{
			bool flag = !this.CanRecord;
			if (!flag)
			{
				this.AddAction(new RemoveMarkAction(this.SessionId, entry, groupName));
				this.RaiseChanged();
			}
		}

		internal void RecordMarkPropertyChange(Mark mark, string propertyName, object oldValue, object newValue)
		{
			bool flag = !this.CanRecord;
			if (!flag)
			{
				this.AddAction(new ChangeMarkPropertyAction(this.SessionId, mark, propertyName, oldValue, newValue));
				this.RaiseChanged();
			}
		}

		internal void RecordMove(Mark mark, int dx, int dy)
		{
			bool flag = !this.CanRecord;
			if (!flag)
			{
				this.AddAction(new MoveMarkAction(this.SessionId, mark, dx, dy));
				this.RaiseChanged();
			}
		}

		internal void RecordRotate(Mark mark, ImGearPoint center, ImGearRotationValues rotation)
		{
			bool flag = !this.CanRecord;
			if (!flag)
			{
				this.AddAction(new RotateMarkAction(this.SessionId, mark, center, rotation));
				this.RaiseChanged();
			}
		}

		internal void RecordFlip(Mark mark, ImGearPoint center, ImGearFlipModes flip)
		{
			bool flag = !this.CanRecord;
			if (!flag)
			{
				this.AddAction(new FlipMarkAction(this.SessionId, mark, center, flip));
				this.RaiseChanged();
			}
		}

		/// <summary>
		/// Selection is recorded only while IsRecording is set, on top of the usual CanRecord
		/// check.
		/// </summary>
		internal void RecordSelect(SelectionItem entry)
		{
			bool flag = !this.CanRecord;
			if (!flag)
			{
				bool flag2 = !this.IsRecording;
				if (!flag2)
				{
					this.AddAction(new SelectMarkAction(this.SessionId, entry));
					this.RaiseChanged();
				}
			}
		}

		internal void RecordGroupPropertyChange(AnnotationGroup group, string propertyName, object oldValue, object newValue)
		{
			bool flag = !this.CanRecord;
			if (!flag)
			{
				this.AddAction(new ChangeGroupPropertyAction(this.SessionId, group, propertyName, oldValue, newValue));
				this.RaiseChanged();
			}
		}

		internal void RecordPagePropertyChange(PageCollection owner, string propertyName, object oldValue, object newValue)
		{
			bool flag = !this.CanRecord;
			if (!flag)
			{
				this.AddAction(new ChangePagePropertyAction(this.SessionId, owner, propertyName, oldValue, newValue));
				this.RaiseChanged();
			}
		}

		/// <summary>
		/// An unchanged order adds nothing to the history.
		/// </summary>
		internal void RecordZOrderChange(string oldOrder, string newOrder)
		{
			bool flag = !this.CanRecord;
			if (!flag)
			{
				bool flag2 = oldOrder == newOrder;
				if (!flag2)
				{
					this.AddAction(new ChangeZOrderAction(this.SessionId, oldOrder, newOrder));
					this.RaiseChanged();
				}
			}
		}

		internal void RecordAddPoint(Mark mark, ImGearPoint point)
		{
			bool flag = !this.CanRecord;
			if (!flag)
			{
				this.AddAction(new AddPointAction(this.SessionId, mark, point));
				this.RaiseChanged();
			}
		}

		internal void RecordReplacePoints(Mark mark, int index, ImGearPoint[] points)
		{
			bool flag = !this.CanRecord;
			if (!flag)
			{
				this.AddAction(new ReplacePointsAction(this.SessionId, mark, index, points));
				this.RaiseChanged();
			}
		}

		internal void RecordChangePoint(Mark mark, int index, ImGearPoint oldPoint, ImGearPoint newPoint)
		{
			bool flag = !this.CanRecord;
			if (!flag)
			{
				this.AddAction(new ChangePointAction(this.SessionId, mark, index, oldPoint, newPoint));
				this.RaiseChanged();
			}
		}

		/// <summary>
		/// Discards every action after currentIndex first, so a new edit made after an undo ends
		/// the redo path.
		/// </summary>
		private void AddAction(HistoryAction action)
		{
			bool flag = !this.CanRecord;
			if (!flag)
			{
				this.actions.RemoveRange(this.currentIndex + 1, this.actions.Count - this.currentIndex - 1);
				bool flag2 = this.stream != null;
				if (flag2)
				{
					// The new record starts where the current one ends, or at 0 when nothing is
					// undoable. Truncating the stream there also drops the bytes of the discarded
					// redo records.
					long num = (this.currentIndex >= 0) ? (this.actions[this.currentIndex].Position + this.actions[this.currentIndex].Length) : 0L;
					this.stream.SetLength(num);
					this.stream.Position = num;
					action.WriteTo(this.stream);
					this.stream.WriteByte(10);
					// Only a placeholder of the same type, holding the group and byte range, is
					// kept; its length includes the newline written above.
					this.actions.Add(action.CreateRecord(action.MarkGroup, num, this.stream.Length - num));
					this.currentIndex++;
				}
				else
				{
					// The limit applies only to in-memory history. The oldest actions are removed
					// one at a time until at most RecordLimit - 1 undo steps remain, leaving room
					// for this action. With a limit of 3 and 3 steps, removal continues until 2
					// steps are left.
					bool flag3 = this.RecordLimit > 0u;
					if (flag3)
					{
						uint num2 = this.RecordLimit - 1u;
						while (this.actions.Count > 0 && this.UndoCount > num2)
						{
							this.actions.RemoveAt(0);
							this.currentIndex--;
						}
					}
					this.actions.Add(action);
					this.currentIndex++;
				}
			}
		}

		private Stream stream;

		private PageCollection page;

		/// <summary>
		/// Index of the last applied action; -1 means there is nothing to undo.
		/// </summary>
		private int currentIndex = -1;

		private List<HistoryAction> actions;

		private bool enabled;

		/// <summary>
		/// Remembers whether BeginGroup turned recording off, so that EndGroup knows whether to
		/// turn it back on.
		/// </summary>
		private bool savedEnabled;

		private bool acceptingRecords = true;

		private bool recording;

		private bool replaying;

		private string sessionId;

		private uint recordLimit;
	}
}
