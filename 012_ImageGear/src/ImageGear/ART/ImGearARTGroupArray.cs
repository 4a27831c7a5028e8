/*
 * Keeps a page's groups in order and refuses a second group with a name already present. Adding a
 * group attaches it to the page, hands it the array's access controller and appends its members to
 * the page's mark list. Removing a group deletes every mark it is allowed to delete and then
 * detaches it. Public members check rights through the array's access controller, which passes
 * everything when none is set.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using ImageGear.Core;
using ImageGear.ART;
using ImageGear.ART.Internal;
namespace ImageGear.ART
{
    public class ImGearARTGroupArray : IEnumerable
    {
        private ImGearARTPage parentPage;
        private ImGearARTAccessController accessController;
        internal ArrayList list = new ArrayList();

        internal ImGearARTGroupArray(ImGearARTPage page)
        {
            this.parentPage = page;
        }

        /// <summary>
        /// A group without a name raises one error, and a group already on a page raises another.
        /// If a group with the same name is already here, nothing is added and -1 is returned.
        /// Otherwise the new index is returned. Example: adding a second group named A returns -1
        /// and leaves the first in place.
        /// </summary>
        public int Add(ImGearARTGroup group)
        {
            Rights(ImGearARTAccessRights.Create, group);

            int i = -1;
            if (group.InternalName != null)
            {
                if (group.ParentPage != null)
                    ImGearException.ThrowError(ImGearErrorCodes.OBJECT_ALREADY_HAS_PARENT, StringTable.Get(3232));

                if (this.InternalFind(group.InternalName) == null)
                {
                    i = list.Add(group);
                    group.ParentPage = parentPage;
                    group.AccessController = accessController;
                    // Appending puts the group's marks after those already on the page, which is
                    // the top of the stack in the group's own z-order code.
                    foreach (ImGearARTGroupMember member in group.list)
                    {
                        int j = parentPage.markList.Add(member);
                    }
                }
            }
            else
            {
                ImGearException.ThrowError(ImGearErrorCodes.NO_PREDEFINED_GROUP_NAME, StringTable.Get(3301));
            }
            return i;

        } // Add
        
        // Remove this group - render all marks inside invisible
        public void RemoveAt(int index)
        {
            // An out-of-range index does nothing. Marks whose deletion is denied stay in the
            // group, which is detached from the page all the same.
            if (list != null && index >= 0 && index < list.Count)
            {
                Rights(ImGearARTAccessRights.Delete, list[index] as ImGearARTGroup);
                if (parentPage != null)
                {
                    parentPage.groups[index].RemoveAll();
                    parentPage.groups[index].ParentPage = null;
                    list.RemoveAt(index);
                }
            }
        }

        public void Remove(ImGearARTGroup group)
        {
            if (list != null && parentPage != null)
            {
                Rights(ImGearARTAccessRights.Delete, group);

                group.RemoveAll();
                group.ParentPage = null;
                list.Remove(group);
            }
        }

        public void Remove(string name)
        {
            if (list != null && parentPage != null)
            {
                // A missing name gives null here, and nothing is removed.
                ImGearARTGroup g = parentPage.groups[name];
                if (g == null)
                    return;
                Rights(ImGearARTAccessRights.Delete, g);

                Remove(g);
            }
        }
        // Remove all groups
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

        // property[int]
        public ImGearARTGroup this[int index]
        {
            // View rights are checked before the bounds check. An out-of-range index returns null.
            get
            {
                Rights(ImGearARTAccessRights.View);

                if (index >= 0 && index < list.Count)
                    return (ImGearARTGroup)list[index];
                else
                    return null;
            }
            // An out-of-range index does nothing. If another slot already holds a group of the
            // same name, the assignment is dropped without an error. The same name at this slot is
            // allowed, so a group can be replaced by one with an equal name.
            set
            {
                if (index >= 0 && index < list.Count)
                {
                    if (value != null && value.InternalName != null)
                    {
                        int k = IndexOf(value.InternalName);
                        if (k >= 0 && k != index)
                            return;
                    }
                    ImGearARTGroup group = list[index] as ImGearARTGroup;
                    Rights(ImGearARTAccessRights.Delete, group);
                    if (group != null)
                    {
                        group.ParentPage = null;
                    }
                    // Null can be stored, leaving an empty slot. A non-null value must not already
                    // be on a page, and it joins as it would through Add.
                    Rights(ImGearARTAccessRights.Create, value);
                    if (value != null)
                    {
                        if (value.ParentPage != null)
                            ImGearException.ThrowError(ImGearErrorCodes.OBJECT_ALREADY_HAS_PARENT, StringTable.Get(3232));
                        value.ParentPage = this.parentPage;
                        value.AccessController = accessController;
                        foreach (ImGearARTGroupMember member in value.list)
                        {
                            parentPage.markList.Add(member);
                        }
                    }
                    list[index] = value;
                }
            }
        } // indexer

        public ImGearARTGroup Find(string name)
        {
            Rights(ImGearARTAccessRights.View);
            return InternalFind(name);
        }  // indexer, by name

        /// <summary>
        /// Compares through each group's public Name, so a group whose own controller denies View
        /// throws here. A null name returns null, and the first match wins.
        /// </summary>
        internal ImGearARTGroup InternalFind(string name)
        {
            if (name != null)
            {
                foreach (ImGearARTGroup group in list)
                {
                    if (group.Name == name)
                    {
                        return group;
                    }
                }
            }
            return null;
        } // Find

        /// <summary>
        /// Uses the same match as InternalFind but returns the position, or -1.
        /// </summary>
        internal int IndexOf(string name)
        {
            if (name != null)
            {
                int i = 0;
                while (i < list.Count)
                {
                    if ((((ImGearARTGroup)list[i]).Name) == name)
                    {
                        return i;
                    }
                    i++;
                }
            } // end if
            return -1;

        } // IndexOf

        // Gets an existing group or creates a new one if it does not already exist.
        public ImGearARTGroup GetGroup(string name)
        {
            // Find needs View rights. A new group gets a null description and the array's
            // controller before Add, which checks Create again and attaches it.
            ImGearARTGroup result = Find(name);
            if (result == null)
            {
                result = new ImGearARTGroup(name, null);
                Rights(ImGearARTAccessRights.Create, result);
                result.AccessController = accessController;
                int i = Add(result);
            }

            return result;
        }

        // returns with null if there is no such group
        public ImGearARTGroup this[string name]
        {
            get
            {
                return Find(name);
            }
        }

        public int Count
        {
            get
            {
                Rights(ImGearARTAccessRights.View);
                return list.Count;
            }
        }

        /// <summary>
        /// Yields the groups themselves in array order, after a View check.
        /// </summary>
        public IEnumerator GetEnumerator() // implement IEnumerable
        {
            Rights(ImGearARTAccessRights.View);
            return list.GetEnumerator();
        }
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
        // Security
        void Rights(ImGearARTAccessRights rights)
        {
            // With no controller, every call passes.
            if (accessController != null)
            {
                if (!accessController.IsAccessAllowed(rights))
                    throw new ImGearARTAccessDeniedException(rights, parentPage, this);
            }
        }

        /// <summary>
        /// Checks a right on one group. The exception names the array, not the group.
        /// </summary>
        void Rights(ImGearARTAccessRights rights, ImGearARTGroup group)
        {
            if ((accessController != null) && (!accessController.IsAccessAllowed(rights, group)))
                throw new ImGearARTAccessDeniedException(rights, parentPage, this);
        }
    } // class ImGearARTGroupArray
}
