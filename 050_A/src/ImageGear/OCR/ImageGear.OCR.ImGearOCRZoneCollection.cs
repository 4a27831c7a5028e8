/*
 * Ordered list of OCR zones with list-style editing, plus file load and save through a
 * ZoneCollectionXml bound to the resolution given at construction. Index-based members throw as
 * List does when an index is out of range. LoadFromFile parses the whole file before clearing, so
 * a read or parse failure leaves the current zones untouched. SaveToFile writes the zones in
 * enumeration order.
 */
namespace ImageGear.OCR {
	public class ImGearOCRZoneCollection : System.Collections.Generic.IEnumerable<ImGearOCRZone>, System.Collections.IEnumerable {
		private System.Collections.Generic.List<ImGearOCRZone> _list;
		private A.ZoneCollectionXml _IO;
		/// <summary>
		/// The resolution is fixed for the collection's lifetime and is passed to the XML reader
		/// and writer.
		/// </summary>
		internal ImGearOCRZoneCollection(ImageGear.Core.IImGearResolution resolution) {
			_IO = new A.ZoneCollectionXml (resolution);
			_list = new System.Collections.Generic.List<ImGearOCRZone> ();
		}
		public System.Collections.Generic.IEnumerator<ImGearOCRZone> GetEnumerator() {
			return _list.GetEnumerator ();
		}
		System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() {
			return _list.GetEnumerator ();
		}
		public ImGearOCRZone this[int index] {
			get {
				return _list [index];
			}
		}
		public int Count {
			get {
				return _list.Count;
			}
		}
		public void Clear() {
			_list.Clear ();
		}
		public void Add(ImGearOCRZone zone) {
			_list.Add (zone);
		}
		public void Insert(int index, ImGearOCRZone zone) {
			_list.Insert (index, zone);
		}
		public void RemoveAt(int index) {
			_list.RemoveAt (index);
		}
		public void Remove(ImGearOCRZone zone) {
			_list.Remove (zone);
		}
		/// <summary>
		/// Replaces the contents with the parsed zones, in parsed order. The list is cleared only
		/// after parsing returns.
		/// </summary>
		public void LoadFromFile(string path) {
			string text = System.IO.File.ReadAllText (path);
			System.Collections.Generic.List<ImGearOCRZone> zones = _IO.B (text);
			Clear ();
			using (System.Collections.Generic.List<ImGearOCRZone>.Enumerator enumerator = zones.GetEnumerator()) {
				while (enumerator.MoveNext()) {
					ImGearOCRZone zone = enumerator.Current;
					Add (zone);
				}
			}
		}
		/// <summary>
		/// Copies the zones into a new list, serializes it, and writes the text as UTF-16,
		/// replacing any existing file.
		/// </summary>
		public void SaveToFile(string path) {
			System.Collections.Generic.List<ImGearOCRZone> zones = new System.Collections.Generic.List<ImGearOCRZone>();
			using (System.Collections.Generic.IEnumerator<ImGearOCRZone> enumerator = GetEnumerator()) {
				while (enumerator.MoveNext()) {
					ImGearOCRZone zone = enumerator.Current;
					zones.Add (zone);
				}
			}
			string text = _IO.F (zones);
			System.IO.File.WriteAllText (path, text, System.Text.Encoding.Unicode);
		}
	}
}
