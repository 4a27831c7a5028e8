/*
 * Builds a fixed set of format switches over one disable-formats node, keyed by each format's Key.
 */
using System.Collections.ObjectModel;
using System.Xml.XPath;

namespace WebConfigEditor.Models
{
	public class DisabledFormatCollection : KeyedCollection<string, DisabledFormat>
	{
		public DisabledFormatCollection(IXPathNavigable node)
		{
			Add(new DisabledFormat("Adobe Photoshop Mutilayer", "04C", node));
			Add(new DisabledFormat("AutoCAD DWG", "05C", node));
			Add(new DisabledFormat("JPEG", "09C", node));
			Add(new DisabledFormat("JPEG 2000 family", "09H", node));
			Add(new DisabledFormat("PNG", "11A", node));
			Add(new DisabledFormat("TGA", "12C", node));
			// Looks up "12C" by key, so that entry must already be added; this format then depends
			// on it.
			Add(new DisabledFormat("TIFF Multipage", "134", this["12C"], node));
			Add(new DisabledFormat("PDF", "140", node));
		}

		protected override string GetKeyForItem(DisabledFormat item)
		{
			if (item != null)
			{
				return item.Key;
			}
			return string.Empty;
		}
	}
}
