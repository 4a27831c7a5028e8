/*
 * Holds a named set of annotation marks for one page, wrapping each mark in a member record.
 * Public properties and methods first check rights with the group's access controller. The
 * Internal members skip those checks. Changes to name, access, visibility and membership are
 * recorded in the parent page's history when it is enabled. Adding and removing members also
 * updates the page's mark list and access controller, so membership changes go through InternalAdd
 * and RemoveAt. Z-order, copy, cut and select act on all members at once.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using ImageGear.Core;
using ImageGear.ART;
using ImageGear.ART.Internal;

namespace ImageGear.ART
{
    public class ImGearARTGroup : IImGearARTMarkIDEnumerable, IEnumerable
    {
        private ImGearARTPage parentPage;
        private string name;
        private string description;
        private bool visible;
        private ImGearARTAccessController accessController;
        private ImGearARTSecureObjectData secureObjectData;
        /// <summary>
        /// Member records in the order they were added. A member's position here is the index that
        /// RemoveAt and the indexer take.
        /// </summary>
        internal ArrayList list = new ArrayList();
        private ImGearARTAccess access = ImGearARTAccess.UNLOCKED;
        private Dictionary<string, string> userDataAttributes = new Dictionary<string, string>();

        /// <summary>
        /// A new group has no page and no access controller. Its setters therefore record no
        /// history, and every access check passes until a group array attaches it.
        /// </summary>
        public ImGearARTGroup(string name, string description)
        {
            this.name = name;
            this.description = description;
            access = ImGearARTAccess.UNLOCKED;
            this.visible = true;
        } // ImGearARTGroup constructor

        public ImGearARTPage ParentPage
        {
            get
            {
                return parentPage;
            }
            internal set
            {
                parentPage = value;
            }
        }

        public string Name
        {
            get
            {
                CheckAccessAllowed(ImGearARTAccessRights.View, this);
                return name;
            }
            set
            {
                CheckAccessAllowed(ImGearARTAccessRights.Edit, this);
                // The old value is read through the public getter, so this setter needs View
                // rights as well as Edit. The history entry then holds both the old and the new
                // name.
                string oldName = this.Name;
                name = value;
                // sync up history
                if (HistoryIsOn)
                {
                    parentPage.History.AddRedConcealChg(this, StringTable.Get(2750), oldName, value);
                }
            }
        }
        /// <summary>
        /// Same as Name but without access checks. It records history under its own string-table
        /// entry.
        /// </summary>
        internal string InternalName
        {
            get
            {
                return name;
            }
            set
            {
                string oldName = name;
                name = value;
                // sync up history
                if (HistoryIsOn)
                {
                    parentPage.History.AddRedConcealChg(this, StringTable.Get(3007), oldName, value);
                }
            }
        }
        public string Description
        {
            get
            {
                CheckAccessAllowed(ImGearARTAccessRights.View, this);
                return description;
            }
            set
            {
                // Unlike Name, a description change is not recorded in history.
                CheckAccessAllowed(ImGearARTAccessRights.Edit, this);
                description = value;
            }
        }
        internal string InternalDescription
        {
            get
            {
                return description;
            }
            set
            {
                description = value;
            }
        }
        public ImGearARTAccess Access
        {
            get
            {
                CheckAccessAllowed(ImGearARTAccessRights.View, this);
                return access;
            }
            set
            {
                CheckAccessAllowed(ImGearARTAccessRights.Edit, this);
                // As with Name, reading the old value through Access also needs View rights.
                ImGearARTAccess oldaccess = this.Access;
                access = value;
                // sync up history
                if (HistoryIsOn)
                    parentPage.History.AddRedConcealChg(this, StringTable.Get(3042), oldaccess, value);
            }
        }
        public bool Visible
        {
            get
            {
                CheckAccessAllowed(ImGearARTAccessRights.View, this);
                return visible;
            }
            set
            {
                CheckAccessAllowed(ImGearARTAccessRights.Edit, this);
                bool oldvis = this.Visible;
                visible = value;
                // sync up history
                if (HistoryIsOn)
                    parentPage.History.AddRedConcealChg(this, StringTable.Get(800), oldvis, value);
            }
        }
        internal bool InternalVisible
        {
            get
            {
                return visible;
            }
            set
            {
                bool oldvis = visible;
                visible = value;
                // sync up history
                if (HistoryIsOn)
                    parentPage.History.AddRedConcealChg(this, StringTable.Get(3055),
                        oldvis, value);
            }
        }
        /// <summary>
        /// Returns the live dictionary, so callers edit the group's own data. Clone copies its
        /// entries.
        /// </summary>
        public IDictionary<string, string> UserDataAttributes
        {
            get
            {
                CheckAccessAllowed(ImGearARTAccessRights.View, this);
                return userDataAttributes;
            }
        }

        /// <summary>
        /// Detaches the member from wherever the page holds it before appending it. It then points
        /// the mark at this group and registers the mark with the page's access controller. It
        /// needs a parent page, because it uses the page's history without the null check that
        /// HistoryIsOn makes. Returns the member's index in this group.
        /// </summary>
        internal int InternalAdd(ImGearARTGroupMember member)
        {
            CheckAccessAllowed(ImGearARTAccessRights.Edit, this);

            parentPage.DetachMember(member);
            int index = list.Add(member);
            member.list_item.ParentGroup = this;
            parentPage.AddMarkToAccessController(member.list_item);

            if (parentPage.History.IsEnabled)
                parentPage.History.AddAdd(member, Name);
            return index;
        }
        
        /// <summary>
        /// An out-of-range index does nothing. Delete rights are checked on the mark first, and
        /// encryption marks are decrypted. The mark is cloned before it is unlinked, because the
        /// member's own mark reference is then set to null. The access controller removal and the
        /// history entry both use the clone.
        /// </summary>
        public void RemoveAt(int index)
        {
            if (list != null)
            {
                if (index >= 0 && index < list.Count)
                {
                    ImGearARTGroupMember remove = (ImGearARTGroupMember)list[index];

                    // check if user can delete
                    CheckAccessAllowed(ImGearARTAccessRights.Delete, remove.list_item);

                    // automatically decrypt when removing
                    if (remove.list_item.Type == ImGearARTMarkType.ENCRYPTION)
                        ((ImGearARTEncryption)remove.list_item).Decrypt();

                    ImGearARTMark removedMark = (ImGearARTMark)remove.list_item.Clone();
                    parentPage.UnlinkMark(remove);
                    
                    parentPage.markList.Remove(remove);

                    remove.list_item.ParentGroup = null;
                    remove.list_item = null;
                    list.RemoveAt(index);
                    parentPage.RemoveMarkFromAccessController(removedMark);

                    if (parentPage.History.IsEnabled)
                    {
                        ImGearARTGroupMember mem = new ImGearARTGroupMember(removedMark, remove.COORDINATES, remove.list_item_id);
                        mem.SELECTED = remove.SELECTED;
                        parentPage.History.AddRemove(mem, Name);
                    }
                }
            }
        }

        /// <summary>
        /// Walks from the end so each removal doesn't shift the indexes still to visit. Marks whose
        /// deletion is denied are skipped and stay. Example: with three marks and the middle one
        /// denied, indexes 2 and 0 are removed, and the denied mark ends at index 0.
        /// </summary>
        public void RemoveAll()
        {
            if (list != null)
            {
                for (int i = list.Count - 1; i >= 0; i--)
                {
                    try
                    {
                        RemoveAt(i);
                    }
                    catch (ImGearARTAccessDeniedException)
                    { }
                }
            }
        }

        /// <summary>
        /// Reads a member without any access check. An out-of-range index throws from the
        /// ArrayList.
        /// </summary>
        internal ImGearARTGroupMember InternalGet(int index)
        {
            return (ImGearARTGroupMember)list[index];
        }
        internal bool InternalContains(ImGearARTGroupMember o)
        {
            foreach(ImGearARTGroupMember mem in list)
            {
                if (mem == o)
                    return true;
            }
            return false;
        }

        // property[]
        public ImGearARTMark this[int index]
        {
            // An out-of-range index returns null without any access check. In range, it needs View
            // rights on the group.
            get
            {
                if (index >= 0 && index < list.Count)
                {
                    CheckAccessAllowed(ImGearARTAccessRights.View, this);
                    return ((ImGearARTGroupMember)list[index]).list_item;
                }
                else
                    return null;
            }
            // An out-of-range index does nothing. The old mark loses its group link first. A new
            // mark that already has a group raises an error, whose message depends on whether that
            // group sits on a page. Null empties the slot but keeps the member record.
            set
            {
                if (index >= 0 && index < list.Count)
                {
                    CheckAccessAllowed(ImGearARTAccessRights.Edit, this);

                    ImGearARTGroupMember member = (ImGearARTGroupMember)list[index];
                    if (member.list_item != null)
                        member.list_item.ParentGroup = null;
                    
                    if (value != null)
                    {
                        if (value.ParentGroup != null)
                            ImGearException.ThrowError(ImGearErrorCodes.OBJECT_ALREADY_HAS_PARENT, value.ParentGroup.ParentPage != null ? StringTable.Get(3165) : StringTable.Get(3096));
                        value.ParentGroup = this;
                    }
                    member.list_item = value;
                }
            }
        } // []

        public int Count
        {
            get
            {
                CheckAccessAllowed(ImGearARTAccessRights.View, this);
                return list.Count;
            }
        }

        /// <summary>
        /// Moves all of this group's members as a block within the page's mark list. Any index
        /// other than -1 sends them to the back. Example: page order a, x, b, y with members a and
        /// b becomes x, y, a, b for -1 and a, b, x, y otherwise. The old z-order is read before any
        /// change, and only when z-order history is recorded.
        /// </summary>
        internal void InternalZOrder(int index) // index == -1 means at top of stack
        {
            string oldZOrder;
            if (!parentPage.History.IsEnabled || !parentPage.History.IsZOrderRecorded)
                oldZOrder = String.Empty;
            else
                oldZOrder = parentPage.ZOrder;

            // Members are collected in page order rather than group order, so their stacking among
            // themselves is kept.
            ArrayList members = new ArrayList();
            foreach (ImGearARTGroupMember mark in parentPage.markList)
            {
                if (InternalContains(mark))
                    members.Add(mark);
            }
            foreach (ImGearARTGroupMember mark in members)
            {
                parentPage.markList.Remove(mark);
            }
            if (index == -1) // bring to front
            {
                foreach (ImGearARTGroupMember mark in members)
                {
                    int j = parentPage.markList.Add(mark);
                    parentPage.OnMarkZOrderChanged(mark.list_item);
                }
            }
            else // send to back
            {
                // Inserting at a rising index keeps the members in the same order at the bottom.
                int j = 0;
                foreach (ImGearARTGroupMember mark in members)
                {
                    parentPage.markList.Insert(j++, mark);
                    parentPage.OnMarkZOrderChanged(mark.list_item);
                }
            }
            
            if (parentPage.History.IsEnabled && parentPage.History.IsZOrderRecorded)
                parentPage.History.AddZoChg(parentPage.ZOrder, oldZOrder);
        }
        public void BringToFront()
        {
            // Edit rights are needed both on their own and for this group.
            CheckAccessAllowed(ImGearARTAccessRights.Edit);
            CheckAccessAllowed(ImGearARTAccessRights.Edit, this);
            InternalZOrder(-1);
        }

        public void SendToBack() 
        {
            CheckAccessAllowed(ImGearARTAccessRights.Edit);
            CheckAccessAllowed(ImGearARTAccessRights.Edit, this);
            InternalZOrder(0);
        }

        public void Copy()
        {
            CheckAccessAllowed(ImGearARTAccessRights.View);
            CheckAccessAllowed(ImGearARTAccessRights.View, this);

            // Cut passes true where Copy passes false to the same page builder. Both then copy the
            // resulting page's marks to the clipboard.
            ImGearARTPage clipboard = ImGearARTPage.NP_CopyGroupToNewPage(this, false);
            ImGearARTPage.NP_CopyMarksToClipboard(clipboard);
        }
        public void Cut()
        {
            CheckAccessAllowed(ImGearARTAccessRights.Edit);
            CheckAccessAllowed(ImGearARTAccessRights.Edit, this);

            ImGearARTPage clipboard = ImGearARTPage.NP_CopyGroupToNewPage(this, true);
            ImGearARTPage.NP_CopyMarksToClipboard(clipboard);
        }
        public void Select(bool state)
        {
            // Whether a grouping is already open is read first. Select then opens and closes a
            // grouping only when none is open, so it nests inside a caller's grouping.
            bool isGroupingHistory = parentPage.History.IsGroupingHistoryOn;

            // Access is checked for every mark before any change, so a denial leaves nothing
            // changed and no grouping opened.
            foreach (object o in list)
                CheckAccessAllowed(ImGearARTAccessRights.Edit, ((ImGearARTGroupMember)o).list_item);

            if (parentPage.History.IsEnabled && parentPage.History.IsSelectionRecorded && !isGroupingHistory)
                parentPage.History.BeginGroupingHistory();
            foreach (object o in list)
            {
                ImGearARTGroupMember member = (ImGearARTGroupMember)o;

                CheckAccessAllowed(ImGearARTAccessRights.Edit, member.list_item);

                // Only members whose state actually changes get a history entry and a
                // selection-changed event. A second Select(true) in a row records nothing.
                if (member.SELECTED != state)
                {
                    member.SELECTED = state;

                    if (parentPage.History.IsEnabled && parentPage.History.IsSelectionRecorded)
                        parentPage.History.AddSelect(member);
                    parentPage.OnMarkSelectionChanged(member.list_item);
                }
            }
            if (parentPage.History.IsEnabled && parentPage.History.IsSelectionRecorded && !isGroupingHistory)
                parentPage.History.EndGroupingHistory();
        }

        /// <summary>
        /// A foreach over a group uses this public method and yields marks. The two interface
        /// versions below yield member ids instead and skip this View check.
        /// </summary>
        public ImGearARTGroupEnumerator GetEnumerator()
        {
            CheckAccessAllowed(ImGearARTAccessRights.View, this);
            return new ImGearARTGroupEnumerator(this);
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return new GroupMarkIDEnumerator(this);
        }
        IImGearARTMarkIDEnumerator IImGearARTMarkIDEnumerable.GetEnumerator()
        {
            return new GroupMarkIDEnumerator(this);
        }

        /// <summary>
        /// The clone copies name, description, access, visibility, user data and every member. Each
        /// mark is cloned and pointed at the new group, and member ids, coordinates and selection
        /// carry over. The clone gets no parent page and no access controller, so it records no
        /// history and passes every check until it is added to a group array.
        /// </summary>
        public ImGearARTGroup Clone()
        {
            ImGearARTGroup clone = new ImGearARTGroup(name, description);
            clone.access = access;
            clone.visible = visible;
            foreach (KeyValuePair<string, string> pair in userDataAttributes)
                clone.userDataAttributes[pair.Key] = pair.Value;

            for (int i = 0; i < list.Count; i++)
            {
                ImGearARTGroupMember member = (ImGearARTGroupMember)list[i];
                ImGearARTMark mark = member.list_item;
                ImGearARTMark markClone = (mark != null) ? (ImGearARTMark)mark.Clone() : null;
                if (markClone != null)
                {
                    markClone.ParentGroup = clone;
                }
                ImGearARTGroupMember clonedMember = new ImGearARTGroupMember(markClone, member.COORDINATES, member.list_item_id);
                clonedMember.SELECTED = member.SELECTED;
                int new_j = clone.list.Add(clonedMember);
            }
            return clone;
        } // Clone()

        public ImGearARTAccessController AccessController
        {
            get
            {
                return accessController;
            }
            internal set
            {
                accessController = value;
            }
        }
        public ImGearARTSecureObjectData SecureObjectData
        {
            get
            {
                return secureObjectData;
            }
            set
            {
                secureObjectData = value;
            }
        }
        /// <summary>
        /// False for a group with no page, so the setters of a detached group change their values
        /// without touching history.
        /// </summary>
        bool HistoryIsOn 
        {
            get
            {
                if (parentPage != null)
                    return parentPage.History.IsEnabled;
                return false;
            }
        }
        // Security
        void CheckAccessAllowed(ImGearARTAccessRights rights)
        {
            // With no controller, every check passes. This form asks the controller about the
            // right alone, without naming an object.
            if (accessController != null)
            {
                if (!accessController.IsAccessAllowed(rights))
                    throw new ImGearARTAccessDeniedException(rights, parentPage, this);
            }
        }
        
        /// <summary>
        /// Checks the right on a given group. A denial names this group in the exception.
        /// </summary>
        void CheckAccessAllowed(ImGearARTAccessRights rights, ImGearARTGroup group)
        {
            if ((accessController != null) && (!accessController.IsAccessAllowed(rights, group)))
                throw new ImGearARTAccessDeniedException(rights, parentPage, this);
        }

        /// <summary>
        /// Checks the right on one mark, and the exception names that mark rather than the group.
        /// </summary>
        void CheckAccessAllowed(ImGearARTAccessRights rights, ImGearARTMark mark)
        {
            if (accessController != null)
            {
                if (!accessController.IsAccessAllowed(rights, mark))
                    throw new ImGearARTAccessDeniedException(rights, parentPage, mark);
            }
        }
    } // class ImGearARTGroup
}
