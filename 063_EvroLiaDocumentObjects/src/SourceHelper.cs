/*
 * Treats Source as a bit set: Add and Remove set and clear bits through a ref argument, and the
 * queries test membership, count set bits among the lowest eight and classify that count.
 */
namespace EvroLia.DocumentObjects
{
    public static class SourceHelper
    {
        public static void Add(ref Source sourceList, Source specificSource)
        {
            sourceList = sourceList | specificSource;
        }

        public static void Remove(ref Source sourceList, Source specificSource)
        {
            sourceList &= ~specificSource;
        }

        /// <summary>
        /// Zero is handled apart: it is a member only of zero, and nothing nonzero is a member of
        /// zero. Otherwise one shared bit is enough, so a multi-bit specificSource matches if any
        /// of its bits is set.
        /// </summary>
        public static bool IsMember(Source sourceList, Source specificSource)
        {
            if (sourceList == 0 || specificSource == 0)
            {
                return sourceList == specificSource;
            }
            else
            {
                return (sourceList & specificSource) != 0;
            }
        }

        /// <summary>
        /// Tests the single bits 1, 2, 4 up to 128 one at a time; bits above those are not counted.
        /// Example: 1 | 4 counts 2, so IsConfirmed is true and IsUnique false.
        /// </summary>
        public static int NumberOfContributions(Source sourceList)
        {
            ulong segment = 1;
            int length = 8;
            int counter = 0;
            for (int i = 0; i < length; i++)
            {
                if (IsMember(sourceList, (Source)segment))
                {
                    counter++;
                }
                segment <<= 1;
            }
            return counter;
        }

        public static bool IsConfirmed(Source sourceList)
        {
            return NumberOfContributions(sourceList) >= 2;
        }

        public static bool IsUnique(Source sourceList)
        {
            bool unique = false;
            if (NumberOfContributions(sourceList) == 1)
            {
                unique = true;
            }
            return unique;
        }

        public static bool IsUnknown(Source sourceList)
        {
            bool unknown = false;
            if (sourceList == 0)
            {
                unknown = true;
            }
            return unknown;
        }
    }
}
