/*
 * Walks every mark on a page, group by group, skipping marks that a group's access controller
 * denies View on. MoveNext advances a group cursor and a member cursor together, and Current reads
 * the mark at both.
 */
using System;
using ImageGear.Core;
using ImageGear.ART;
using ImageGear.ART.Internal;

namespace ImageGear.ART
{
    public class ImGearARTPageEnumerator
    {
        private int current_index = 0;
        private int member_index = -1;
        private ImGearARTPage artPage;
        public ImGearARTPageEnumerator(ImGearARTPage artPage)
        {
            this.artPage = artPage;
            current_index = 0;
            member_index = -1;
        }

        public bool MoveNext()
        {
            member_index++;
            while(current_index < artPage.groups.Count)
            {
                ImGearARTGroup group = artPage.groups[current_index];
                // Example: groups of two marks and one mark, with the second mark denied, give
                // positions (0,0) and (1,0), and then false.
                while(member_index < group.list.Count)
                {
                    if (group.AccessController == null || 
                        group.AccessController.IsAccessAllowed(ImGearARTAccessRights.View, group.InternalGet(member_index).list_item))
                        return true;
                    else
                        member_index ++;
                }
                current_index ++;
                member_index = 0;
            }
            return false;
        }

        public ImGearARTMark Current
        {
            get
            {
                return artPage.Groups[current_index].InternalGet(member_index).list_item;
            }
        }
    }
} // namespace ImageGear.ART
