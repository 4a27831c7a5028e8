/*
 * Tag-keyed metadata record collections, each tied to a metadata format and a name. The abstract
 * base looks records up by tag with a linear scan over two abstract accessors, GetCount and
 * GetRecord. One subclass serves these from a fixed array, the other from a growable list that
 * replaces records with a matching tag.
 */
using System.Collections;

namespace A
{
    abstract class ImGearMetadataDictionary
    {
        public ImageGear.Formats.ImGearMetadataFormats Format;
        public string Name;

        public ImGearMetadataDictionary(ImageGear.Formats.ImGearMetadataFormats format, string name) 
        {
            this.Format = format;
            this.Name = name;
        }

        /// <summary>
        /// Returns the first record whose Tag equals tag, or null when none matches or the
        /// dictionary is empty; the cost grows linearly with the record count.
        /// </summary>
        public ImageGear.Core.IImGearMetadataDictRecord FindByTag(int tag) 
        {
            ImageGear.Core.IImGearMetadataDictRecord result = null;

            int count = GetCount();

            for (int i = 0; i < count; ++i)
            {
                ImageGear.Core.IImGearMetadataDictRecord record = GetRecord(i);

                if (record.Tag == tag)
                {
                    result = record;
                    break;
                }
            }

            return result;
        }

        protected abstract ImageGear.Core.IImGearMetadataDictRecord GetRecord(int index);
        protected abstract int GetCount();
    }

    class ImGearStaticMetadataDictionary : ImGearMetadataDictionary
    {
        ImageGear.Core.ImGearCommonMetadataDictRecord[] records;

        public ImGearStaticMetadataDictionary(ImageGear.Formats.ImGearMetadataFormats format, string name, ImageGear.Core.ImGearCommonMetadataDictRecord[] records) 
            : base(format, name)
        {
            // Keeps the caller's array reference, so later changes to that array show up in
            // lookups; a null array makes GetCount throw.
            this.records = records;
        }

        protected override ImageGear.Core.IImGearMetadataDictRecord GetRecord(int index)
        {
            return (ImageGear.Core.IImGearMetadataDictRecord)records[index];
        }

        protected override int GetCount()
        {
            return records.Length;
        }
    }

    class ImGearDynamicMetadataDictionary : ImGearMetadataDictionary
    {
        ArrayList records;

        public ImGearDynamicMetadataDictionary(ImageGear.Formats.ImGearMetadataFormats format, string name)
            : base(format, name)
        {
            records = new ArrayList();
        }

        /// <summary>
        /// Removes the first record with the same tag, if any, then appends, so a replaced record
        /// moves to the end. While records enter only through this method, each tag appears at most
        /// once.
        /// </summary>
        public void AddOrReplace(ImageGear.Core.IImGearMetadataDictRecord record)
        {
            for (var i = 0; i < records.Count; i++)
            {
                if (((ImageGear.Core.IImGearMetadataDictRecord)records[i]).Tag == record.Tag)
                {
                    records.RemoveAt(i);
                    break;
                }
            }

            records.Add(record);
        }

        protected override ImageGear.Core.IImGearMetadataDictRecord GetRecord(int index)
        {
            return (ImageGear.Core.IImGearMetadataDictRecord) records[index];
        }

        protected override int GetCount()
        {
            return records.Count;
        }
    }
}
