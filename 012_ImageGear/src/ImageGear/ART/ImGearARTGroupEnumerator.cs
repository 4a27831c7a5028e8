/*
 * Walks a group's marks by position for foreach. MoveNext advances from -1 and compares with the
 * group's Count, and Current reads the group's indexer, so both go through the group's View check.
 */
using System;
using ImageGear.Core;
using ImageGear.ART;

namespace ImageGear.ART
{
    public class ImGearARTGroupEnumerator
    {
        private int index = -1;
        private ImGearARTGroup artGroup; // the group being enumerated
        public ImGearARTGroupEnumerator(ImGearARTGroup artGroup)
        {
            this.artGroup = artGroup;
            index = -1;
        }

        public bool MoveNext()
        {
            index++;
            return (index < artGroup.Count);
        }

        public ImGearARTMark Current
        {
            get
            {
                return artGroup[index];
            }
        }
    }
}
