/*
 * One histogram entry: a sample value, its count, and its neighbours in the count-sorted list.
 */
using ImageGear.Core;

namespace A
{
	internal class FrequencyNode
	{
        public int Value;
        public int Count;
        public FrequencyNode Next;
        public FrequencyNode Previous;

        public FrequencyNode ( )
        {
            Count = 0;
        }
	}
}
