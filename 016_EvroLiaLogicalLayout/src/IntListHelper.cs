using System.Collections.Generic;

namespace EvroLia.LogicalLayout
{
    /// <summary>
    /// Compares int lists element by element, like version numbers. The ordering comparisons pad
    /// copies of the lists with zeros, so the callers' lists stay as they are.
    /// </summary>
    public static class IntListHelper
    {
        /// <summary>
        /// Not used by the methods here.
        /// </summary>
        public const int UnsetValue = int.MinValue;

        /// <summary>
        /// Lists of different length are unequal here, while GreaterThan and LessThan treat missing
        /// entries as 0. So [1] and [1,0] are neither equal nor ordered, and GreaterEqualThan
        /// returns false for them.
        /// </summary>
        public static bool Equals(List<int> list1, List<int> list2)
        {
            bool returnValue = true;
            if (list1.Count != list2.Count)
            {
                returnValue = false;
            }
            else
            {
                for (int i = 0; i < list1.Count; i++)
                {
                    if (list1[i] != list2[i])
                    {
                        returnValue = false;
                        break;
                    }
                }
            }
            return returnValue;
        }

        public static bool GreaterThan(List<int> list1, List<int> list2)
        {
            bool returnValue = false;
            // maxListCount is taken before padding, but after padding both copies reach that length
            // anyway.
            List<int> copyList1 = new List<int>(list1);//read even if copy becomes longer after equalizelistlengths
            List<int> copyList2 = new List<int>(list2);
            int maxListCount = (copyList1.Count > copyList2.Count) ? copyList1.Count : copyList2.Count;
            // Example: [1,2] against [1,2,3] pads the first copy to [1,2,0], which compares as
            // smaller.
            EqualizeListLengths(copyList1, copyList2);
            for (int i = 0; i < maxListCount; i++)
            {
                if (copyList1[i] > copyList2[i])
                {
                    returnValue = true;
                    break;
                }
                else if (copyList1[i] < copyList2[i])
                {
                    break;
                }
            }
            return returnValue;
        }

        public static bool GreaterEqualThan(List<int> list1, List<int> list2)
        {
            bool returnValue = false;
            if (Equals(list1, list2))
            {
                returnValue = true;
            }
            else if (GreaterThan(list1, list2))
            {
                returnValue = true;
            }
            return returnValue;
        }

        public static bool LessThan(List<int> list1, List<int> list2)
        {
            bool returnValue = false;
            List<int> copyList1 = new List<int>(list1);//read even if copy becomes longer after equalizelistlengths
            List<int> copyList2 = new List<int>(list2);
            int maxListCount = (copyList1.Count > copyList2.Count) ? copyList1.Count : copyList2.Count;
            EqualizeListLengths(copyList1, copyList2);
            for (int i = 0; i < maxListCount; i++)
            {
                if (copyList1[i] < copyList2[i])
                {
                    returnValue = true;
                    break;
                }
                else if (copyList1[i] > copyList2[i])
                {
                    break;
                }
            }
            return returnValue;
        }

        public static bool LessEqualThan(List<int> list1, List<int> list2)
        {
            bool returnValue = false;
            if (Equals(list1, list2))
            {
                returnValue = true;
            }
            else if (LessThan(list1, list2))
            {
                returnValue = true;
            }
            return returnValue;
        }

        //Make lists equally long by adding a zero at the end
        //Algorithm is made safe so that no run-time error is thrown when references are the same
        private static void EqualizeListLengths(List<int> copyList1, List<int> copyList2)
        {
            List<int> shortList = (copyList1.Count < copyList2.Count) ? copyList1 : copyList2;
            if (shortList == copyList1)
            {
                for (int i = 0, max = copyList2.Count - copyList1.Count; i < max; i++)
                {
                    copyList1.Add(0);
                }
            }
            else
            {
                for (int i = 0, max = copyList1.Count - copyList2.Count; i < max; i++)
                {
                    copyList2.Add(0);
                }
            }
        }
    }
}
