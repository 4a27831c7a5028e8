/*
 * Combines two lists of alternative versions of one document object into a new list under a chosen
 * merge strategy, and neither input list gains or loses entries. Merge picks the strategy. Each of
 * the two Extend helpers first copies this list's entries and then walks the other list. It tests
 * each incoming object with HasEqualDataAs against every entry gathered so far, so an incoming
 * object can also match one added earlier from the same other list.
 */
using System.Collections.Generic;


using EvroLia.Serialization;
using EvroLia.Messaging;

namespace EvroLia.DocumentObjects.Generic
{
    /// <summary>
    /// AlternativeDocumentObjectList is designed to hold several versions of the "same" object.
    /// They may be similar pitch orientation and pitch size, for example.
    /// It realized by a simple list with a maximum of 10 alternatives allowed.
    /// </summary>
    public class AlternativeDocumentObjectList<T> : DocumentObjectList<T> where T: IDocumentObjectWithDataComparisonAndSource
    {
        public const int Limit = 10;

        /// <summary>
        /// Returns a new list. EnforceOther yields only the entries of other, the two Extend
        /// strategies append other to a copy of this list, and any other strategy value yields a
        /// copy of this list alone.
        /// </summary>
        public AlternativeDocumentObjectList<T> Merge(AlternativeDocumentObjectList<T> other, MergeStrategy strategy)
        {
            AlternativeDocumentObjectList<T> mergedList = new AlternativeDocumentObjectList<T>();
            switch (strategy)
            {
                case MergeStrategy.EnforceOther:
                    mergedList.AddRange(other);
                    break;
                case MergeStrategy.ExtendAndUpdateSourceInfo:
                    ExtendAndUpdateSourceInfo(other, mergedList);
                    break;
                case MergeStrategy.ExtendAndKeepSourcesSeparately:
                    ExtendAndKeepSourcesSeparately(other, mergedList);
                    break;
                default:
                    mergedList.AddRange(this);
                    break;
            }
            return mergedList;
        }

        private void ExtendAndUpdateSourceInfo(AlternativeDocumentObjectList<T> other, AlternativeDocumentObjectList<T> mergedList)
        {
            foreach (T obj in this)
                mergedList.Add(obj);

            // An incoming object whose data matches an entry is not added. Only the first matching
            // entry gets its source, and a merged entry may be cloned again by a later match.
            foreach(T otherObject in other)
            {
                bool nonEqualDataWithOtherObjectFound = false;
                for (int i = 0; i < mergedList.Count; i++)
                {
                    if (mergedList[i].HasEqualDataAs(otherObject))
                    {
                        // mergedList shares the instances of this list and other, so the entry
                        // is cloned before AddSource changes it.
                        mergedList[i] = (T)mergedList[i].CloneData();
                        mergedList[i].AddSource(otherObject.CodeSource);
                        nonEqualDataWithOtherObjectFound = true;
                        break;
                    }
                }
                if (!nonEqualDataWithOtherObjectFound)
                    mergedList.Add(otherObject);
            }
        }

        private void ExtendAndKeepSourcesSeparately(AlternativeDocumentObjectList<T> other, AlternativeDocumentObjectList<T> mergedList)
        {
            foreach (T obj in this)
                mergedList.Add(obj);

            foreach (T otherObject in other)
            {
                bool nonEqualDataWithOtherObjectFound = false;
                for (int i = 0; i < mergedList.Count; i++)
                {
                    if (mergedList[i].HasEqualDataAs(otherObject))
                    {
                        // Equal data alone does not drop the incoming object; its source must
                        // match too. Example: this = [A from s1] and other = [B from s2, C from
                        // s1], all with equal data. B is added and C is dropped, giving [A, B].
                        if (mergedList[i].CodeSource == otherObject.CodeSource)
                        {
                            nonEqualDataWithOtherObjectFound = true;
                            break;
                        }
                    }
                }
                if (!nonEqualDataWithOtherObjectFound)
                    mergedList.Add(otherObject);
            }
        }
    }
}
