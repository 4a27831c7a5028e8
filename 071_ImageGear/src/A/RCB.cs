/*
 * Stores metered features in a dictionary keyed by each feature's code, so at most one entry
 * exists per code. Count, enumeration and CopyTo all work over the dictionary's values.
 */
namespace A
{
	using ImageGear.Core;
	using System.Collections;
	using System.Collections.Generic;
	using System.Runtime.CompilerServices;

	internal sealed class RCB : ICollection<QCB>, IEnumerable<QCB>, IEnumerable
	{

		private Dictionary<ImGearLicenseFeature, QCB> features = new Dictionary<ImGearLicenseFeature, QCB>();

		public int Count
		{
			get
			{
				return features.Count;
			}
		}

		[IndexerName("C")]
		public QCB this[ImGearLicenseFeature featureCode]
		{
			get
			{
				return this.features[featureCode];
			}
		}

		public bool IsReadOnly
		{
			get
			{
				return false;
			}
		}

		public void Add(QCB meteredFeature)
		{
			// A feature whose code is already stored is ignored without error, and the first entry
			// is kept.
			if (!features.ContainsKey(meteredFeature.FeatureCode))
			{
				features.Add(meteredFeature.FeatureCode, meteredFeature);
			}
		}

		public void Clear()
		{
			features.Clear();
		}

		public bool Contains(QCB feature)
		{
			return features.ContainsValue(feature);
		}

		public bool D(ImGearLicenseFeature featureCode)
		{
			return this.features.ContainsKey(featureCode);
		}

		public void CopyTo(QCB[] array, int arrayIndex)
		{
			int num = 0;
			using (IEnumerator<QCB> enumerator = GetEnumerator())
			{
				while (enumerator.MoveNext())
				{
					QCB current = enumerator.Current;
					// Nothing checks the array's length, so it must have room for Count items
					// starting at arrayIndex.
					array[num + arrayIndex] = current;
					num++;
				}
			}
		}

		public IEnumerator<QCB> GetEnumerator()
		{
			return features.Values.GetEnumerator();
		}

		public bool Remove(QCB item)
		{
			// The item is removed by its code only after this exact object is found, so a
			// different object with the same code is left in place.
			if (features.ContainsValue(item))
			{
				return features.Remove(item.FeatureCode);
			}
			return false;
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return features.Values.GetEnumerator();
		}
	}

}
