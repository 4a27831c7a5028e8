/*
 * Serves lookup records from an array given to the constructor. Only the reference is stored, so
 * later changes to that array show in lookups, and a null array throws on Lookup.
 */
using System;

using App.ByteConversion;
using ImageGear.Core;
using ImageGear.Formats;

namespace HistoryActions
{
	internal class ArrayMetadataDict : MetadataDictionaryBase
	{
		private ImGearCommonMetadataDictRecord[] items;

		public ArrayMetadataDict(ImGearMetadataFormats format, String name, ImGearCommonMetadataDictRecord[] items)
			: base(format, name)
		{
			this.items = items;
		}
		protected override IImGearMetadataDictRecord GetAt(Int32 index)
		{
			return items[index];
		}
		protected override Int32 GetCount()
		{
			return items.Length;
		}
	}
}
