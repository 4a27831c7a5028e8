/*
 * Walks a page's groups in order and yields the id of each member whose mark the caller may view,
 * for users of the mark-id interface. MoveNext keeps a group cursor and a member cursor, and Reset
 * returns both to the start.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Windows.Forms;

using ImageGear.Core;
using ImageGear.ART;

namespace ImageGear.ART.Internal
{
    internal class PageMarkIDEnumerator: IImGearARTMarkIDEnumerator, IEnumerator
    {
        int member_index = -1;
        int group_index = 0;
        ImGearARTPage ART;

        public PageMarkIDEnumerator(ImGearARTPage page)
        {
            ART = page;
            member_index = -1;
            group_index = 0;
        }

        public bool MoveNext()
        {
            member_index ++;
            while(group_index < ART.groups.Count)
            {
                ImGearARTGroup group = ART.groups[group_index];
                while(member_index < group.list.Count)
                {
                    // A group without a controller yields all of its members.
                    if (group.AccessController == null || 
                                group.AccessController.IsAccessAllowed(ImGearARTAccessRights.View, group.InternalGet(member_index).list_item))
                        return true;
                    else
                        member_index ++;
                }
                // The member cursor restarts at 0, not -1, because MoveNext increments it only
                // once, on entry, before scanning.
                group_index ++;
                member_index = 0;
            }
            return false;
        }

        public Object Current
        {
            get
            {
                return ART.Groups[group_index].InternalGet(member_index).list_item_id;
            }
        }

        public void Reset()
        {
            member_index = -1;
            group_index = 0;
        }
    }
}
