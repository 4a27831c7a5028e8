using ImageGear.Formats;

namespace A
{
    /// <summary>
    /// Holds static lookup tables only. The instance constructor adds nothing, and every table is a
    /// public static array. Any code can change the array elements at runtime, so callers should
    /// treat them as read-only.
    /// </summary>
    internal class HDPhotoMetadataTags
    {
        public HDPhotoMetadataTags()
        {
        }

        /// <summary>
        /// The metadata format ids are written as numeric casts, not enum member names. Each number
        /// must match the value the format handler expects, so renumbering changes which format an
        /// entry belongs to.
        /// </summary>
        private const ImGearMetadataFormats TiffFormat = (ImGearMetadataFormats)20;

        private const ImGearMetadataFormats HDPhotoFormat = (ImGearMetadataFormats)50;

        private const ImGearMetadataFormats SupplementalFormat = (ImGearMetadataFormats)63;

        private const ImGearMetadataFormats ExifFormat = (ImGearMetadataFormats)1100;

        private const ImGearMetadataFormats GpsFormat = (ImGearMetadataFormats)1101;

        private const ImGearMetadataFormats InteropFormat = (ImGearMetadataFormats)1102;

        private const ImGearMetadataFormats IptcEnvelopeFormat = (ImGearMetadataFormats)1108;

        private const ImGearMetadataFormats IptcApplicationFormat = (ImGearMetadataFormats)1109;

        private const ImGearMetadataFormats IptcPreObjectFormat = (ImGearMetadataFormats)1111;

        private const ImGearMetadataFormats IptcObjectFormat = (ImGearMetadataFormats)1112;

        private const ImGearMetadataFormats IptcPostObjectFormat = (ImGearMetadataFormats)1113;

        private const ImGearMetadataFormats PhotoshopFormat = (ImGearMetadataFormats)1121;

        /// <summary>
        /// Base table for the top-level directory. Each entry pairs a metadata format with a
        /// numeric tag id, then three string fields read through KLE.B. An entry whose last string
        /// field is non-empty links to another table: its value matches the first string field used
        /// by IptcTags, PhotoshopTags, ExifTags or GpsTags. This is how a parent tag points at its
        /// child table, so the shared KLE.B argument must stay identical on both sides.
        /// </summary>
        public static BLE[] BaseTags = new BLE[]
        {
            new BLE(TiffFormat, 269, KLE.B(2224), "", ""),
            new BLE(TiffFormat, 270, KLE.B(2224), "", ""),
            new BLE(TiffFormat, 271, KLE.B(2224), "", ""),
            new BLE(TiffFormat, 272, KLE.B(2224), "", ""),
            new BLE(TiffFormat, 285, KLE.B(2224), "", ""),
            new BLE(TiffFormat, 297, KLE.B(2224), "", ""),
            new BLE(TiffFormat, 305, KLE.B(2224), "", ""),
            new BLE(TiffFormat, 306, KLE.B(2224), "", ""),
            new BLE(TiffFormat, 315, KLE.B(2224), "", ""),
            new BLE(TiffFormat, 316, KLE.B(2224), "", ""),
            new BLE(TiffFormat, 33432, KLE.B(2224), "", ""),
            new BLE(TiffFormat, 34675, KLE.B(2224), "", "", true),
            new BLE(HDPhotoFormat, 18249, KLE.B(2224), "", ""),
            new BLE(HDPhotoFormat, 18246, KLE.B(2224), "", ""),
            new BLE(HDPhotoFormat, 48258, KLE.B(2224), "", "", true),
            new BLE(HDPhotoFormat, 48129, KLE.B(2224), "", "", true),
            new BLE(HDPhotoFormat, 48130, KLE.B(2224), "", "", true),
            new BLE(HDPhotoFormat, 48131, KLE.B(2224), "", "", true),
            new BLE(HDPhotoFormat, 48132, KLE.B(2224), "", "", true),
            new BLE(HDPhotoFormat, 48256, KLE.B(2224), "", "", true),
            new BLE(HDPhotoFormat, 48257, KLE.B(2224), "", "", true),
            new BLE(HDPhotoFormat, 48258, KLE.B(2224), "", "", true),
            new BLE(HDPhotoFormat, 48259, KLE.B(2224), "", "", true),
            new BLE(HDPhotoFormat, 48320, KLE.B(2224), "", "", true),
            new BLE(HDPhotoFormat, 48321, KLE.B(2224), "", "", true),
            new BLE(HDPhotoFormat, 48322, KLE.B(2224), "", "", true),
            new BLE(HDPhotoFormat, 48323, KLE.B(2224), "", "", true),
            new BLE(HDPhotoFormat, 48324, KLE.B(2224), "", "", true),
            new BLE(HDPhotoFormat, 48325, KLE.B(2224), "", "", true),
            new BLE(HDPhotoFormat, 51, KLE.B(2224), KLE.B(2231), KLE.B(2258)),
            new BLE(TiffFormat, 33723, KLE.B(2224), "", KLE.B(2198)),
            new BLE(TiffFormat, 34377, KLE.B(2224), "", KLE.B(2265)),
            new BLE(TiffFormat, 34665, KLE.B(2224), "", KLE.B(2272)),
            new BLE(TiffFormat, 34853, KLE.B(2224), "", KLE.B(2281))
        };

        /// <summary>
        /// Every entry here uses the same KLE.B argument as its first string field. That is the
        /// value the base table's matching entry carries as its link, so the two must change
        /// together.
        /// </summary>
        public static BLE[] ExifTags = new BLE[]
        {
            new BLE(ExifFormat, 33434, KLE.B(2272), "", ""),
            new BLE(ExifFormat, 33437, KLE.B(2272), "", ""),
            new BLE(ExifFormat, 34850, KLE.B(2272), "", ""),
            new BLE(ExifFormat, 34852, KLE.B(2272), "", ""),
            new BLE(ExifFormat, 34855, KLE.B(2272), "", ""),
            new BLE(ExifFormat, 34856, KLE.B(2272), "", ""),
            new BLE(ExifFormat, 36864, KLE.B(2272), "", ""),
            new BLE(ExifFormat, 36867, KLE.B(2272), "", ""),
            new BLE(ExifFormat, 36868, KLE.B(2272), "", ""),
            new BLE(ExifFormat, 37121, KLE.B(2272), "", ""),
            new BLE(ExifFormat, 37122, KLE.B(2272), "", ""),
            new BLE(ExifFormat, 37377, KLE.B(2272), "", ""),
            new BLE(ExifFormat, 37378, KLE.B(2272), "", ""),
            new BLE(ExifFormat, 37379, KLE.B(2272), "", ""),
            new BLE(ExifFormat, 37380, KLE.B(2272), "", ""),
            new BLE(ExifFormat, 37381, KLE.B(2272), "", ""),
            new BLE(ExifFormat, 37382, KLE.B(2272), "", ""),
            new BLE(ExifFormat, 37383, KLE.B(2272), "", ""),
            new BLE(ExifFormat, 37384, KLE.B(2272), "", ""),
            new BLE(ExifFormat, 37385, KLE.B(2272), "", ""),
            new BLE(ExifFormat, 37386, KLE.B(2272), "", ""),
            new BLE(ExifFormat, 37396, KLE.B(2272), "", ""),
            new BLE(ExifFormat, 37500, KLE.B(2272), "", ""),
            new BLE(ExifFormat, 37510, KLE.B(2272), "", ""),
            new BLE(ExifFormat, 37520, KLE.B(2272), "", ""),
            new BLE(ExifFormat, 37521, KLE.B(2272), "", ""),
            new BLE(ExifFormat, 37522, KLE.B(2272), "", ""),
            new BLE(ExifFormat, 40960, KLE.B(2272), "", ""),
            new BLE(ExifFormat, 40961, KLE.B(2272), "", ""),
            new BLE(ExifFormat, 40962, KLE.B(2272), "", ""),
            new BLE(ExifFormat, 40963, KLE.B(2272), "", ""),
            new BLE(ExifFormat, 40964, KLE.B(2272), "", ""),
            new BLE(ExifFormat, 40965, KLE.B(2272), "", KLE.B(2288)),
            new BLE(ExifFormat, 41483, KLE.B(2272), "", ""),
            new BLE(ExifFormat, 41484, KLE.B(2272), "", ""),
            new BLE(ExifFormat, 41486, KLE.B(2272), "", ""),
            new BLE(ExifFormat, 41487, KLE.B(2272), "", ""),
            new BLE(ExifFormat, 41488, KLE.B(2272), "", ""),
            new BLE(ExifFormat, 41492, KLE.B(2272), "", ""),
            new BLE(ExifFormat, 41493, KLE.B(2272), "", ""),
            new BLE(ExifFormat, 41495, KLE.B(2272), "", ""),
            new BLE(ExifFormat, 41728, KLE.B(2272), "", ""),
            new BLE(ExifFormat, 41729, KLE.B(2272), "", ""),
            new BLE(ExifFormat, 41730, KLE.B(2272), "", ""),
            new BLE(ExifFormat, 41985, KLE.B(2272), "", ""),
            new BLE(ExifFormat, 41986, KLE.B(2272), "", ""),
            new BLE(ExifFormat, 41987, KLE.B(2272), "", ""),
            new BLE(ExifFormat, 41988, KLE.B(2272), "", ""),
            new BLE(ExifFormat, 41989, KLE.B(2272), "", ""),
            new BLE(ExifFormat, 41990, KLE.B(2272), "", ""),
            new BLE(ExifFormat, 41991, KLE.B(2272), "", ""),
            new BLE(ExifFormat, 41992, KLE.B(2272), "", ""),
            new BLE(ExifFormat, 41993, KLE.B(2272), "", ""),
            new BLE(ExifFormat, 41994, KLE.B(2272), "", ""),
            new BLE(ExifFormat, 41995, KLE.B(2272), "", ""),
            new BLE(ExifFormat, 41996, KLE.B(2272), "", ""),
            new BLE(ExifFormat, 42016, KLE.B(2272), "", ""),
            new BLE(ExifFormat, 59935, KLE.B(2272), "", "")
        };

        /// <summary>
        /// These are reached only through the single linking entry in ExifTags, not from the base
        /// table directly.
        /// </summary>
        public static BLE[] InteropTags = new BLE[]
        {
            new BLE(InteropFormat, 1, KLE.B(2288), "", ""),
            new BLE(InteropFormat, 2, KLE.B(2288), "", ""),
            new BLE(InteropFormat, 4096, KLE.B(2288), "", ""),
            new BLE(InteropFormat, 4097, KLE.B(2288), "", ""),
            new BLE(InteropFormat, 4098, KLE.B(2288), "", "")
        };

        /// <summary>
        /// The ids run consecutively from 0 through 30, with one entry per id. The first string
        /// field matches the link value on the base table's last entry.
        /// </summary>
        public static BLE[] GpsTags = new BLE[]
        {
            new BLE(GpsFormat, 0, KLE.B(2281), "", ""),
            new BLE(GpsFormat, 1, KLE.B(2281), "", ""),
            new BLE(GpsFormat, 2, KLE.B(2281), "", ""),
            new BLE(GpsFormat, 3, KLE.B(2281), "", ""),
            new BLE(GpsFormat, 4, KLE.B(2281), "", ""),
            new BLE(GpsFormat, 5, KLE.B(2281), "", ""),
            new BLE(GpsFormat, 6, KLE.B(2281), "", ""),
            new BLE(GpsFormat, 7, KLE.B(2281), "", ""),
            new BLE(GpsFormat, 8, KLE.B(2281), "", ""),
            new BLE(GpsFormat, 9, KLE.B(2281), "", ""),
            new BLE(GpsFormat, 10, KLE.B(2281), "", ""),
            new BLE(GpsFormat, 11, KLE.B(2281), "", ""),
            new BLE(GpsFormat, 12, KLE.B(2281), "", ""),
            new BLE(GpsFormat, 13, KLE.B(2281), "", ""),
            new BLE(GpsFormat, 14, KLE.B(2281), "", ""),
            new BLE(GpsFormat, 15, KLE.B(2281), "", ""),
            new BLE(GpsFormat, 16, KLE.B(2281), "", ""),
            new BLE(GpsFormat, 17, KLE.B(2281), "", ""),
            new BLE(GpsFormat, 18, KLE.B(2281), "", ""),
            new BLE(GpsFormat, 19, KLE.B(2281), "", ""),
            new BLE(GpsFormat, 20, KLE.B(2281), "", ""),
            new BLE(GpsFormat, 21, KLE.B(2281), "", ""),
            new BLE(GpsFormat, 22, KLE.B(2281), "", ""),
            new BLE(GpsFormat, 23, KLE.B(2281), "", ""),
            new BLE(GpsFormat, 24, KLE.B(2281), "", ""),
            new BLE(GpsFormat, 25, KLE.B(2281), "", ""),
            new BLE(GpsFormat, 26, KLE.B(2281), "", ""),
            new BLE(GpsFormat, 27, KLE.B(2281), "", ""),
            new BLE(GpsFormat, 28, KLE.B(2281), "", ""),
            new BLE(GpsFormat, 29, KLE.B(2281), "", ""),
            new BLE(GpsFormat, 30, KLE.B(2281), "", "")
        };

        /// <summary>
        /// Entries from several IPTC record formats share one array. The same tag id can appear
        /// under more than one format, for example 0 and 10, so a lookup must match on both format
        /// and id. The first string field matches the link field of the base table entry with id
        /// 33723 and of the second Photoshop entry.
        /// </summary>
        public static BLE[] IptcTags = new BLE[]
        {
            new BLE(IptcEnvelopeFormat, 0, KLE.B(2198), KLE.B(2303), ""),
            new BLE(IptcEnvelopeFormat, 5, KLE.B(2198), KLE.B(2344), ""),
            new BLE(IptcEnvelopeFormat, 20, KLE.B(2198), KLE.B(2381), ""),
            new BLE(IptcEnvelopeFormat, 22, KLE.B(2198), KLE.B(2418), ""),
            new BLE(IptcEnvelopeFormat, 30, KLE.B(2198), KLE.B(2471), ""),
            new BLE(IptcEnvelopeFormat, 40, KLE.B(2198), KLE.B(2522), ""),
            new BLE(IptcEnvelopeFormat, 50, KLE.B(2198), KLE.B(2567), ""),
            new BLE(IptcEnvelopeFormat, 60, KLE.B(2198), KLE.B(2606), ""),
            new BLE(IptcEnvelopeFormat, 70, KLE.B(2198), KLE.B(2655), ""),
            new BLE(IptcEnvelopeFormat, 80, KLE.B(2198), KLE.B(2688), ""),
            new BLE(IptcEnvelopeFormat, 90, KLE.B(2198), KLE.B(2721), ""),
            new BLE(IptcEnvelopeFormat, 100, KLE.B(2198), KLE.B(2774), ""),
            new BLE(IptcEnvelopeFormat, 120, KLE.B(2198), KLE.B(2795), ""),
            new BLE(IptcEnvelopeFormat, 122, KLE.B(2198), KLE.B(2838), ""),
            new BLE(IptcApplicationFormat, 0, KLE.B(2198), KLE.B(2875), ""),
            new BLE(IptcApplicationFormat, 3, KLE.B(2198), KLE.B(2918), ""),
            new BLE(IptcApplicationFormat, 4, KLE.B(2198), KLE.B(2975), ""),
            new BLE(IptcApplicationFormat, 5, KLE.B(2198), KLE.B(3042), ""),
            new BLE(IptcApplicationFormat, 7, KLE.B(2198), KLE.B(3079), ""),
            new BLE(IptcApplicationFormat, 8, KLE.B(2198), KLE.B(3116), ""),
            new BLE(IptcApplicationFormat, 10, KLE.B(2198), KLE.B(3163), ""),
            new BLE(IptcApplicationFormat, 12, KLE.B(2198), KLE.B(3192), ""),
            new BLE(IptcApplicationFormat, 15, KLE.B(2198), KLE.B(3241), ""),
            new BLE(IptcApplicationFormat, 20, KLE.B(2198), KLE.B(3272), ""),
            new BLE(IptcApplicationFormat, 22, KLE.B(2198), KLE.B(3329), ""),
            new BLE(IptcApplicationFormat, 25, KLE.B(2198), KLE.B(3380), ""),
            new BLE(IptcApplicationFormat, 26, KLE.B(2198), KLE.B(3411), ""),
            new BLE(IptcApplicationFormat, 27, KLE.B(2198), KLE.B(3468), ""),
            new BLE(IptcApplicationFormat, 30, KLE.B(2198), KLE.B(3525), ""),
            new BLE(IptcApplicationFormat, 35, KLE.B(2198), KLE.B(3564), ""),
            new BLE(IptcApplicationFormat, 37, KLE.B(2198), KLE.B(3603), ""),
            new BLE(IptcApplicationFormat, 38, KLE.B(2198), KLE.B(3648), ""),
            new BLE(IptcApplicationFormat, 40, KLE.B(2198), KLE.B(3693), ""),
            new BLE(IptcApplicationFormat, 42, KLE.B(2198), KLE.B(3748), ""),
            new BLE(IptcApplicationFormat, 45, KLE.B(2198), KLE.B(3791), ""),
            new BLE(IptcApplicationFormat, 47, KLE.B(2198), KLE.B(3840), ""),
            new BLE(IptcApplicationFormat, 50, KLE.B(2198), KLE.B(3883), ""),
            new BLE(IptcApplicationFormat, 55, KLE.B(2198), KLE.B(3930), ""),
            new BLE(IptcApplicationFormat, 60, KLE.B(2198), KLE.B(3969), ""),
            new BLE(IptcApplicationFormat, 62, KLE.B(2198), KLE.B(4008), ""),
            new BLE(IptcApplicationFormat, 63, KLE.B(2198), KLE.B(4065), ""),
            new BLE(IptcApplicationFormat, 65, KLE.B(2198), KLE.B(4122), ""),
            new BLE(IptcApplicationFormat, 70, KLE.B(2198), KLE.B(4175), ""),
            new BLE(IptcApplicationFormat, 75, KLE.B(2198), KLE.B(4220), ""),
            new BLE(IptcApplicationFormat, 80, KLE.B(2198), KLE.B(4259), ""),
            new BLE(IptcApplicationFormat, 85, KLE.B(2198), KLE.B(4288), ""),
            new BLE(IptcApplicationFormat, 90, KLE.B(2198), KLE.B(4329), ""),
            new BLE(IptcApplicationFormat, 92, KLE.B(2198), KLE.B(4352), ""),
            new BLE(IptcApplicationFormat, 95, KLE.B(2198), KLE.B(4391), ""),
            new BLE(IptcApplicationFormat, 100, KLE.B(2198), KLE.B(4434), ""),
            new BLE(IptcApplicationFormat, 101, KLE.B(2198), KLE.B(4507), ""),
            new BLE(IptcApplicationFormat, 103, KLE.B(2198), KLE.B(4580), ""),
            new BLE(IptcApplicationFormat, 105, KLE.B(2198), KLE.B(4657), ""),
            new BLE(IptcApplicationFormat, 110, KLE.B(2198), KLE.B(4688), ""),
            new BLE(IptcApplicationFormat, 115, KLE.B(2198), KLE.B(4715), ""),
            new BLE(IptcApplicationFormat, 116, KLE.B(2198), KLE.B(4742), ""),
            new BLE(IptcApplicationFormat, 118, KLE.B(2198), KLE.B(4789), ""),
            new BLE(IptcApplicationFormat, 120, KLE.B(2198), KLE.B(4818), ""),
            new BLE(IptcApplicationFormat, 122, KLE.B(2198), KLE.B(4847), ""),
            new BLE(IptcApplicationFormat, 125, KLE.B(2198), KLE.B(4888), ""),
            new BLE(IptcApplicationFormat, 130, KLE.B(2198), KLE.B(4939), ""),
            new BLE(IptcApplicationFormat, 131, KLE.B(2198), KLE.B(4974), ""),
            new BLE(IptcApplicationFormat, 135, KLE.B(2198), KLE.B(5023), ""),
            new BLE(IptcApplicationFormat, 150, KLE.B(2198), KLE.B(5076), ""),
            new BLE(IptcApplicationFormat, 151, KLE.B(2198), KLE.B(5111), ""),
            new BLE(IptcApplicationFormat, 152, KLE.B(2198), KLE.B(5164), ""),
            new BLE(IptcApplicationFormat, 153, KLE.B(2198), KLE.B(5229), ""),
            new BLE(IptcApplicationFormat, 154, KLE.B(2198), KLE.B(5272), ""),
            new BLE(IptcApplicationFormat, 200, KLE.B(2198), KLE.B(5311), ""),
            new BLE(IptcApplicationFormat, 201, KLE.B(2198), KLE.B(5386), ""),
            new BLE(IptcApplicationFormat, 202, KLE.B(2198), KLE.B(5477), ""),
            new BLE(IptcPreObjectFormat, 10, KLE.B(2198), KLE.B(5538), ""),
            new BLE(IptcPreObjectFormat, 20, KLE.B(2198), KLE.B(5571), ""),
            new BLE(IptcPreObjectFormat, 90, KLE.B(2198), KLE.B(5618), ""),
            new BLE(IptcPreObjectFormat, 95, KLE.B(2198), KLE.B(5683), ""),
            new BLE(IptcObjectFormat, 10, KLE.B(2198), KLE.B(5744), ""),
            new BLE(IptcPostObjectFormat, 10, KLE.B(2198), KLE.B(5773), "")
        };

        /// <summary>
        /// The first two entries share tag id 1028 but differ in their string fields. The first is
        /// reached from the base table; the second links on to the IPTC table. The pair therefore
        /// forms a chain, and neither entry can be dropped without breaking the other's link.
        /// </summary>
        public static BLE[] PhotoshopTags = new BLE[]
        {
            new BLE(PhotoshopFormat, 1028, KLE.B(2265), KLE.B(5838), KLE.B(5893)),
            new BLE(PhotoshopFormat, 1028, KLE.B(5893), KLE.B(5910), KLE.B(2198)),
            new BLE(HDPhotoFormat, 53, KLE.B(5893), KLE.B(5933), "")
        };

        /// <summary>
        /// A shared zero-length table for callers that need an empty set rather than null. Because
        /// it has no elements, it is harmless to reuse it everywhere.
        /// </summary>
        public static BLE[] NoTags = new BLE[0];

        /// <summary>
        /// These entries leave the first string field empty, unlike every other table. No link
        /// field elsewhere points at this table, so it is not reached through the parent-to-child
        /// chain.
        /// </summary>
        public static BLE[] SupplementalTags = new BLE[]
        {
            new BLE(SupplementalFormat, 64, "", KLE.B(5962), ""),
            new BLE(SupplementalFormat, 65, "", KLE.B(5979), ""),
            new BLE(SupplementalFormat, 66, "", KLE.B(6006), ""),
            new BLE(SupplementalFormat, 67, "", KLE.B(6029), ""),
            new BLE(SupplementalFormat, 68, "", KLE.B(6044), ""),
            new BLE(SupplementalFormat, 69, "", KLE.B(6059), ""),
            new BLE(SupplementalFormat, 70, "", KLE.B(6082), ""),
            new BLE(SupplementalFormat, 71, "", KLE.B(6103), ""),
            new BLE(SupplementalFormat, 72, "", KLE.B(6120), ""),
            new BLE(SupplementalFormat, 73, "", KLE.B(6137), ""),
            new BLE(SupplementalFormat, 74, "", KLE.B(6166), ""),
            new BLE(SupplementalFormat, 75, "", KLE.B(6189), ""),
            new BLE(SupplementalFormat, 76, "", KLE.B(6206), ""),
            new BLE(SupplementalFormat, 77, "", KLE.B(6223), ""),
            new BLE(SupplementalFormat, 78, "", KLE.B(286), ""),
            new BLE(SupplementalFormat, 79, "", KLE.B(6238), "")
        };
    }
}
