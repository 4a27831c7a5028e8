/*
 * Ordered list of NamedRecord entries keyed by name, backed by an ArrayList and searched linearly.
 * Out-of-range indices are ignored or give null instead of throwing.
 */
using System.Collections;

namespace AnnotationCollections;

internal class RecordList : IEnumerable {
	internal RecordList() {
	}

	/// <summary>
	/// Returns the entry's index, replacing an entry with the same name in place. A null name
	/// stores nothing and returns -1.
	/// </summary>
	public int AddOrReplace(NamedRecord record) {
		int index = -1;
		if (record.Name != null) {
			index = IndexOfName(record.Name);
			if (index == -1) {
				index = items.Add(record);
			} else {
				items[index] = record;
			}
		}
		return index;
	}

	public void RemoveAt(int index) {
		if (index >= 0 && index < items.Count) {
			items.RemoveAt(index);
		}
	}

	public void Clear() {
		if (items != null) {
			items.Clear();
		}
	}

	public NamedRecord this[int index] {
		get {
			if (index >= 0 && index < items.Count) {
				return (NamedRecord)items[index];
			}
			return null;
		}
		set {
			if (index >= 0 && index < items.Count) {
				items[index] = value;
			}
		}
	}

	/// <summary>
	/// Returns the first match, or -1 for a null or absent name.
	/// </summary>
	public int IndexOfName(string name) {
		if (name != null) {
			for (int index = 0; index < items.Count; index++) {
				if (((NamedRecord)items[index]).Name == name) {
					return index;
				}
			}
		}
		return -1;
	}

	public NamedRecord this[string name] {
		get {
			int index = IndexOfName(name);
			if (index != -1) {
				return this[index];
			}
			return null;
		}
	}

	public int Count {
		get {
			return items.Count;
		}
	}

	/// <summary>
	/// Enumerates the ArrayList directly, so adding or removing entries during a foreach throws
	/// InvalidOperationException.
	/// </summary>
	public IEnumerator GetEnumerator() {
		return items.GetEnumerator();
	}

	private ArrayList items = new ArrayList();
}
