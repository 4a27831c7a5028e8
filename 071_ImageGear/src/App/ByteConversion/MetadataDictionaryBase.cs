/*
 * Base for tag-indexed metadata dictionaries. Derived types supply the records through GetCount
 * and GetAt. Lookup walks them in index order and returns the first record whose Tag equals the
 * requested tag, or null when none does.
 */
using System;

using ImageGear.Core;
using ImageGear.Formats;

namespace App.ByteConversion
{
	internal abstract class MetadataDictionaryBase
	{
		public ImGearMetadataFormats m_format;
		public String m_name;

		protected abstract IImGearMetadataDictRecord GetAt(Int32 index);
		protected abstract Int32 GetCount();

		public MetadataDictionaryBase(ImGearMetadataFormats format, String name)
        {
		    m_format = format;
		    m_name = name;
		}

		public IImGearMetadataDictRecord Lookup(Int32 tag)
		{
			IImGearMetadataDictRecord result = null;
			for (Int32 i = 0, cnt = GetCount(); i < cnt; i++)
			{
				IImGearMetadataDictRecord iteration = GetAt(i);

				if (iteration.Tag == tag)
				{
					result = iteration;
					break;
				}
			}

			return result;
		}
	}
}
