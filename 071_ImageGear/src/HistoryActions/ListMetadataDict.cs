/*
 * Builds a metadata dictionary at run time in an ArrayList that starts empty, so Lookup returns
 * null until records are added.
 */
using System;
using System.Collections;

using App.ByteConversion;
using ImageGear.Core;
using ImageGear.Formats;

namespace HistoryActions
{
	internal class ListMetadataDict : MetadataDictionaryBase
	{
		private ArrayList items;

		public ListMetadataDict(ImGearMetadataFormats format, String name)
			: base(format, name)
		{
			items = new ArrayList();
		}

		/// <summary>
		/// Removes the first record with the same tag before appending the new one. A replaced tag
		/// therefore moves to the end, and when records enter only through Add, each tag appears
		/// once.
		/// </summary>
		public void Add(IImGearMetadataDictRecord item)
		{
			for (Int32 i = 0, cnt = items.Count; i < cnt; i++)
			{
				if (((IImGearMetadataDictRecord)items[i]).Tag == item.Tag)
				{
					items.RemoveAt(i);
					break;
				}
			}
			items.Add(item);
		}

		protected override IImGearMetadataDictRecord GetAt(Int32 index)
		{
			return (IImGearMetadataDictRecord)items[index];
		}

		protected override Int32 GetCount()
		{
			return items.Count;
		}
	}
}
