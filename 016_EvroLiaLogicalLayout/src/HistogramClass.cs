/*
 * Groups objects by integer size in an ascending-keyed table and answers questions about the
 * resulting distribution: counts per size, the extremes, the most frequent size, runs of nearby
 * sizes and their statistics. Callers fill the table with UpdateEntry or OverwriteEntry before
 * querying it. GetClusterCandidates splits the occupied sizes into runs wherever the gap between
 * neighbouring sizes exceeds a share of the overall range. AnalyzeCluster then walks one such run
 * to compute its mean, variance and peak, using the same sorted order.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace EvroLia.LogicalLayout
{
	public class IntSizeHistogram
	{
        /// <summary>
        /// Keys stay in ascending order because of the SortedDictionary, and each value is the list
        /// of objects filed under that size; the list's Count is the height of the histogram at
        /// that size.
        /// </summary>
        protected SortedDictionary<int, List<object>> _entries;

		
        public IntSizeHistogram()
		{
			_entries = new SortedDictionary<int, List<object>>();
		}

        /// <summary>
        /// Produces one "size:count" line per size in ascending order, each ending in a newline; an
        /// empty histogram gives an empty string.
        /// </summary>
        public override string ToString()
		{
			string result = "";
            foreach (KeyValuePair<int, List<object>> entry in _entries)
			{
                result += entry.Key.ToString() + ":" + entry.Value.Count.ToString() + "\n";
			}

			return result;
		}

        /// <summary>
        /// Appends to the list already stored for the size, or starts a one-element list; adding
        /// the same object twice counts it twice.
        /// </summary>
        public void UpdateEntry(int size, object newObject)
        {
            if (_entries.ContainsKey(size) == true)
            {
                _entries[size].Add(newObject);
            }
            else
            {
                List<object> newList = new List<object>();
                newList.Add(newObject);
                _entries.Add(size, newList);
            }
        }

        /// <summary>
        /// Stores the given list itself rather than a copy and replaces any earlier list for that
        /// size, so later UpdateEntry calls for the size append to the caller's list.
        /// </summary>
        public void OverwriteEntry(int size, List<object> objectList)
        {
            if (_entries.ContainsKey(size) == true)
            {
                _entries[size] = objectList;
            }
            else
            {
                _entries.Add(size, objectList);
            }
        }

        /// <summary>
        /// Sizes that were never entered report 0 instead of throwing.
        /// </summary>
        public int GetCountOfSize(int size)
        {
            int result = 0;

            if (_entries.ContainsKey(size))
            {
                result = _entries[size].Count;
            }

            return result;
        }

        public int GetTotalCount()
        {
            int result = 0;

            foreach (KeyValuePair<int, List<object>> entry in _entries)
            {
                result += entry.Value.Count;
            }

            return result;
        }

        /// <summary>
        /// The first and last keys of the sorted dictionary are the smallest and largest sizes;
        /// this method and the next two return -1 when nothing has been entered.
        /// </summary>
        public int GetMinimalSize()
        {
            if (_entries.Count > 0)
            {
                return _entries.Keys.First();
            }
            else
            {
                return -1;
            }
        }

        public int GetMaximalSize()
        {
            if (_entries.Count > 0)
            {
                return _entries.Keys.Last();
            }
            else
            {
                return -1;
            }
        }

        /// <summary>
        /// For example, sizes 8 and 20 give a range of 12.
        /// </summary>
        public int GetSizeRange()
        {
            if (_entries.Count > 0)
            {
                return _entries.Keys.Last() - _entries.Keys.First();
            }
            else
            {
                return -1;
            }
        }

        /// <summary>
        /// Returns the stored list itself, so changing it changes the histogram; returns null when
        /// the size has no entry.
        /// </summary>
        public List<object> GetAllObjectsOfSize(int size)
        {
            List<object> result = null;
            if (_entries.ContainsKey(size))
            {
                result = _entries[size];
            }

            return result;
        }

        /// <summary>
        /// The strict greater-than keeps the smallest of several equally frequent sizes, because
        /// keys arrive in ascending order. First() throws on an empty histogram.
        /// </summary>
        public int GetMostFrequentSize()
        {
            int mostFrequentSize = _entries.Keys.First();
            int biggestCount = 0;

            foreach (KeyValuePair<int, List<object>> entry in _entries)
            {
                int count = entry.Value.Count;
                if (count > biggestCount)
                {
                    biggestCount = count;
                    mostFrequentSize = entry.Key;
                }
            }

            return mostFrequentSize;
        }

        /// <summary>
        /// Builds runs of sizes that are close together. Example: sizes 10, 11, 12, 30, 31 with the
        /// default factor of 0.1 give range 21 and threshold (int)2.1 = 2. Size 10 opens a run, and
        /// 11 and 12 extend it. Then 30 - 12 = 18 &gt; 2 closes [10,12] and opens [30,30], and 31
        /// extends it to [30,31], which is added after the loop.
        /// </summary>
        public List<SizeCluster> GetClusterCandidates(double significantDistanceRelativeToSizeRange = 0.1, int countThreshold = 0)
        {
            List<SizeCluster> candidates = new List<SizeCluster>();

            int lastKey = Int16.MinValue;
            SizeCluster sizeCluster = new SizeCluster(lastKey, lastKey);
            bool clusterOpenFlag = false;
            // The threshold uses the full range, including sizes that countThreshold later filters
            // out. On an empty histogram it truncates to 0 and the loop never runs, so an empty
            // list is returned.
            int distanceThreshold = (int)(significantDistanceRelativeToSizeRange * this.GetSizeRange());

            foreach (KeyValuePair<int, List<object>> entry in _entries)
            {
                int key = entry.Key;
                List<object> list = entry.Value;
                // Sizes whose count is at or below countThreshold are skipped entirely and do not
                // move lastKey, so gaps are measured only between the sizes that are kept.
                if (list != null && list.Count > countThreshold)
                {
                    if (clusterOpenFlag)
                    {
                        // A gap larger than the threshold ends the current run; a gap equal to the
                        // threshold still joins it.
                        if (key - lastKey > distanceThreshold)
                        {
                            candidates.Add(sizeCluster);
                            sizeCluster = new SizeCluster(key, key);
                        }
                        else
                        {
                            sizeCluster.Max = key;
                        }
                    }
                    else
                    {
                        sizeCluster = new SizeCluster(key, key);
                        clusterOpenFlag = true;
                    }

                    lastKey = key;
                }
            }

            // The final open run is never closed inside the loop, so it is added here.
            if (clusterOpenFlag)
            {
                candidates.Add(sizeCluster);
            }

            return candidates;
        }

        /// <summary>
        /// Sums count-weighted sizes and squared sizes over the entries from cluster.Min to
        /// cluster.Max inclusive, then turns the sums into a mean and a variance. Width is Max -
        /// Min and MostFrequentSize starts at Min. Accumulation only starts on an entry whose key
        /// equals Min exactly, as is the case for clusters from GetClusterCandidates; if Min is not
        /// a key, nothing is summed.
        /// </summary>
        public SizeClusterStatistics AnalyzeCluster(SizeCluster cluster)
        {
            SizeClusterStatistics result = new SizeClusterStatistics(0, 0, cluster.Max - cluster.Min, 0,
                                                                     cluster.Min, 0);

            bool clusterOpen = false;

            foreach (KeyValuePair<int, List<object>> entry in _entries)
            {
                if (!clusterOpen)
                {
                    // A cluster whose Min equals its Max covers a single size and stops right
                    // after it.
                    if (entry.Key == cluster.Min)
                    {
                        clusterOpen = true;
                        this.UpdateClusterStatistics(ref result, entry);

                        if (entry.Key == cluster.Max)
                        {
                            break;
                        }
                    }
                }
                else if (clusterOpen)
                {
                    this.UpdateClusterStatistics(ref result, entry);

                    if (entry.Key == cluster.Max)
                    {
                        break;
                    }
                }
            }

            // Compute mean and variance:
            result.Average /= result.TotalObjectCount;
            result.Variance /= result.TotalObjectCount;
            // Mean of squares minus the square of the mean. Example: two objects of size 10 and
            // one of size 12 give sums 32 and 344 over 3 objects, so the mean is 10.667 and the
            // variance is 114.667 - 113.778 = 0.889.
            result.Variance -= result.Average*result.Average;

            return result;
        }

        /// <summary>
        /// Takes the statistics by ref because SizeClusterStatistics is a struct; without ref the
        /// running sums would be added to a copy and lost.
        /// </summary>
        private void UpdateClusterStatistics(ref SizeClusterStatistics resultStatistics,
                                             KeyValuePair<int, List<object>> entry)
        {
            resultStatistics.Average += entry.Value.Count * entry.Key;
            resultStatistics.Variance += (double)entry.Value.Count * entry.Key * entry.Key;
            resultStatistics.TotalObjectCount += entry.Value.Count;

            // Update max and min, if necessary:
            if (entry.Value.Count > resultStatistics.MaxObjectCount)
            {
                // The strict comparison keeps the smallest size among sizes with equal counts,
                // since entries are visited in ascending order.
                resultStatistics.MaxObjectCount = entry.Value.Count;
                resultStatistics.MostFrequentSize = entry.Key;
            }
        }
	}


    /// <summary>
    /// Inclusive bounds of a run of sizes. As a struct it is copied on assignment, so setting Max
    /// on a copy leaves the original unchanged.
    /// </summary>
    public struct SizeCluster
    {
        private int _min, _max;

        public SizeCluster(int min, int max)
        {
            _min = min;
            _max = max;
        }

        public int Min
        {
            get { return _min; }
            set { _min = value; }
        }

        public int Max
        {
            get { return _max; }
            set { _max = value; }
        }
    }


    /// <summary>
    /// During AnalyzeCluster, Average and Variance temporarily hold the weighted sum and the
    /// weighted sum of squares, and become a mean and a variance only after the final division. The
    /// setters are internal, so other assemblies can only read the values.
    /// </summary>
    public struct SizeClusterStatistics
    {
        private double _average, _variance;
        private int _width, _maxObjectCount, _mostFrequentSize, _totalObjectCount;

        public SizeClusterStatistics(double mean, double variance, int width, int maxObjectCount,
                                     int mostFrequentSize, int totalObjectCount)
        {
            _average = mean;
            _variance = variance;
            _width = width;
            _maxObjectCount = maxObjectCount;
            _mostFrequentSize = mostFrequentSize;
            _totalObjectCount = totalObjectCount;
        }

        public double Average
        {
            get { return _average; }
            internal set { _average = value; }
        }

        public double Variance
        {
            get { return _variance; }
            internal set { _variance = value; }
        }

        public int Width
        {
            get { return _width; }
            internal set { _width = value; }
        }

        public int MaxObjectCount
        {
            get { return _maxObjectCount; }
            internal set { _maxObjectCount = value; }
        }

        public int MostFrequentSize
        {
            get { return _mostFrequentSize; }
            internal set { _mostFrequentSize = value; }
        }

        public int TotalObjectCount
        {
            get { return _totalObjectCount; }
            internal set { _totalObjectCount = value; }
        }
    }
}
