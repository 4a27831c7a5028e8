/*
 * Builds static tables of MetadataDefinition entries. Each entry holds a metadata format, a tag
 * number and three strings, most of them from KLE.B, and some entries also pass true as a sixth
 * argument. Most tables give one KLE.B key as the third argument of all their entries. An entry's
 * fifth argument can repeat another table's key, which ties BaseTags to ExifTags, GpsTags,
 * IptcTags and PhotoshopTags, ExifTags to InteropTags, and PhotoshopTags to IptcTags. The type
 * initializer builds every table, and so runs every KLE.B call, before the first static field
 * read; an exception there becomes a TypeInitializationException and leaves every table
 * unreadable.
 */
using ImageGear.Formats;

namespace A
{
    /// <summary>
    /// All members except the empty constructor are static, so an instance carries no data and the
    /// tables are read through the type name.
    /// </summary>
    internal class HDPhotoMetadataTags
    {
        /// <summary>
        /// Empty, because there is no instance state to set up; creating an object only allocates
        /// it.
        /// </summary>
        public HDPhotoMetadataTags()
        {
        }

        /// <summary>
        /// These format values are compile-time constants, so the table initializers below can use
        /// them regardless of declaration order; all of them except SupplementalFormat are named
        /// members of ImGearMetadataFormats.
        /// </summary>
        private const ImGearMetadataFormats TiffFormat = ImGearMetadataFormats.TIF;

        /// <summary>
        /// Used by BaseTags entries and by the last PhotoshopTags entry, so an entry's format alone
        /// does not tell which table holds it.
        /// </summary>
        private const ImGearMetadataFormats HDPhotoFormat = ImGearMetadataFormats.WMP;

        /// <summary>
        /// Made by casting the integer 63 instead of naming an enum member, so it keeps that
        /// numeric value even if the enum's members are renumbered; only SupplementalTags uses it.
        /// </summary>
        private const ImGearMetadataFormats SupplementalFormat = (ImGearMetadataFormats)63;

        /// <summary>
        /// Used only by ExifTags; the GPS and interop groups each have their own constant, so
        /// entries in those tables never carry this format.
        /// </summary>
        private const ImGearMetadataFormats ExifFormat = ImGearMetadataFormats.EXIF;

        private const ImGearMetadataFormats GpsFormat = ImGearMetadataFormats.EXIF_GPS;

        private const ImGearMetadataFormats InteropFormat = ImGearMetadataFormats.EXIF_InterOp;

        /// <summary>
        /// The five IPTC constants are used only in IptcTags, whose entries appear grouped by them
        /// in the order envelope, application, pre-object, object and post-object.
        /// </summary>
        private const ImGearMetadataFormats IptcEnvelopeFormat = ImGearMetadataFormats.IPTC_EnvDataset;

        private const ImGearMetadataFormats IptcApplicationFormat = ImGearMetadataFormats.IPTC_AppDataset;

        private const ImGearMetadataFormats IptcPreObjectFormat = ImGearMetadataFormats.IPTC_PreObjDataset;

        private const ImGearMetadataFormats IptcObjectFormat = ImGearMetadataFormats.IPTC_ObjDataset;

        private const ImGearMetadataFormats IptcPostObjectFormat = ImGearMetadataFormats.IPTC_PostObjDataset;

        /// <summary>
        /// Used only by the first two PhotoshopTags entries, which both carry number 1028.
        /// </summary>
        private const ImGearMetadataFormats PhotoshopFormat = ImGearMetadataFormats.PhotoshopResources;

        /// <summary>
        /// Every entry has KLE.B(2224) as its third argument, a key no other table uses. The last
        /// four TIFF entries set a fifth string equal to another table's key: 2198 for IptcTags,
        /// 2265 for the first PhotoshopTags entry, 2272 for ExifTags and 2281 for GpsTags. HDPhoto
        /// entry 51 is the only one here that sets both the fourth and fifth strings. The sixth
        /// argument is true only on TIFF 34675 and on HDPhoto numbers 48129 and above.
        /// </summary>
        public static MetadataDefinition[] BaseTags = new MetadataDefinition[]
        {
            new MetadataDefinition(TiffFormat, 269, KLE.B(2224), "", ""),
            new MetadataDefinition(TiffFormat, 270, KLE.B(2224), "", ""),
            new MetadataDefinition(TiffFormat, 271, KLE.B(2224), "", ""),
            new MetadataDefinition(TiffFormat, 272, KLE.B(2224), "", ""),
            new MetadataDefinition(TiffFormat, 285, KLE.B(2224), "", ""),
            new MetadataDefinition(TiffFormat, 297, KLE.B(2224), "", ""),
            new MetadataDefinition(TiffFormat, 305, KLE.B(2224), "", ""),
            new MetadataDefinition(TiffFormat, 306, KLE.B(2224), "", ""),
            new MetadataDefinition(TiffFormat, 315, KLE.B(2224), "", ""),
            new MetadataDefinition(TiffFormat, 316, KLE.B(2224), "", ""),
            new MetadataDefinition(TiffFormat, 33432, KLE.B(2224), "", ""),
            new MetadataDefinition(TiffFormat, 34675, KLE.B(2224), "", "", true),
            new MetadataDefinition(HDPhotoFormat, 18249, KLE.B(2224), "", ""),
            new MetadataDefinition(HDPhotoFormat, 18246, KLE.B(2224), "", ""),
            new MetadataDefinition(HDPhotoFormat, 48258, KLE.B(2224), "", "", true),
            new MetadataDefinition(HDPhotoFormat, 48129, KLE.B(2224), "", "", true),
            new MetadataDefinition(HDPhotoFormat, 48130, KLE.B(2224), "", "", true),
            new MetadataDefinition(HDPhotoFormat, 48131, KLE.B(2224), "", "", true),
            new MetadataDefinition(HDPhotoFormat, 48132, KLE.B(2224), "", "", true),
            new MetadataDefinition(HDPhotoFormat, 48256, KLE.B(2224), "", "", true),
            new MetadataDefinition(HDPhotoFormat, 48257, KLE.B(2224), "", "", true),
            new MetadataDefinition(HDPhotoFormat, 48258, KLE.B(2224), "", "", true),
            new MetadataDefinition(HDPhotoFormat, 48259, KLE.B(2224), "", "", true),
            new MetadataDefinition(HDPhotoFormat, 48320, KLE.B(2224), "", "", true),
            new MetadataDefinition(HDPhotoFormat, 48321, KLE.B(2224), "", "", true),
            new MetadataDefinition(HDPhotoFormat, 48322, KLE.B(2224), "", "", true),
            new MetadataDefinition(HDPhotoFormat, 48323, KLE.B(2224), "", "", true),
            new MetadataDefinition(HDPhotoFormat, 48324, KLE.B(2224), "", "", true),
            new MetadataDefinition(HDPhotoFormat, 48325, KLE.B(2224), "", "", true),
            new MetadataDefinition(HDPhotoFormat, 51, KLE.B(2224), KLE.B(2231), KLE.B(2258)),
            new MetadataDefinition(TiffFormat, 33723, KLE.B(2224), "", KLE.B(2198)),
            new MetadataDefinition(TiffFormat, 34377, KLE.B(2224), "", KLE.B(2265)),
            new MetadataDefinition(TiffFormat, 34665, KLE.B(2224), "", KLE.B(2272)),
            new MetadataDefinition(TiffFormat, 34853, KLE.B(2224), "", KLE.B(2281))
        };

        /// <summary>
        /// Every entry has KLE.B(2272), which is also the fifth argument of BaseTags TIFF entry
        /// 34665, so both must change together to stay equal. Numbers ascend from 33434 to 59935
        /// with no repeats. Only 40965 sets a fifth string, KLE.B(2288), which is the third
        /// argument of every InteropTags entry. No entry here sets the fourth string or the sixth
        /// argument.
        /// </summary>
        public static MetadataDefinition[] ExifTags = new MetadataDefinition[]
        {
            new MetadataDefinition(ExifFormat, 33434, KLE.B(2272), "", ""),
            new MetadataDefinition(ExifFormat, 33437, KLE.B(2272), "", ""),
            new MetadataDefinition(ExifFormat, 34850, KLE.B(2272), "", ""),
            new MetadataDefinition(ExifFormat, 34852, KLE.B(2272), "", ""),
            new MetadataDefinition(ExifFormat, 34855, KLE.B(2272), "", ""),
            new MetadataDefinition(ExifFormat, 34856, KLE.B(2272), "", ""),
            new MetadataDefinition(ExifFormat, 36864, KLE.B(2272), "", ""),
            new MetadataDefinition(ExifFormat, 36867, KLE.B(2272), "", ""),
            new MetadataDefinition(ExifFormat, 36868, KLE.B(2272), "", ""),
            new MetadataDefinition(ExifFormat, 37121, KLE.B(2272), "", ""),
            new MetadataDefinition(ExifFormat, 37122, KLE.B(2272), "", ""),
            new MetadataDefinition(ExifFormat, 37377, KLE.B(2272), "", ""),
            new MetadataDefinition(ExifFormat, 37378, KLE.B(2272), "", ""),
            new MetadataDefinition(ExifFormat, 37379, KLE.B(2272), "", ""),
            new MetadataDefinition(ExifFormat, 37380, KLE.B(2272), "", ""),
            new MetadataDefinition(ExifFormat, 37381, KLE.B(2272), "", ""),
            new MetadataDefinition(ExifFormat, 37382, KLE.B(2272), "", ""),
            new MetadataDefinition(ExifFormat, 37383, KLE.B(2272), "", ""),
            new MetadataDefinition(ExifFormat, 37384, KLE.B(2272), "", ""),
            new MetadataDefinition(ExifFormat, 37385, KLE.B(2272), "", ""),
            new MetadataDefinition(ExifFormat, 37386, KLE.B(2272), "", ""),
            new MetadataDefinition(ExifFormat, 37396, KLE.B(2272), "", ""),
            new MetadataDefinition(ExifFormat, 37500, KLE.B(2272), "", ""),
            new MetadataDefinition(ExifFormat, 37510, KLE.B(2272), "", ""),
            new MetadataDefinition(ExifFormat, 37520, KLE.B(2272), "", ""),
            new MetadataDefinition(ExifFormat, 37521, KLE.B(2272), "", ""),
            new MetadataDefinition(ExifFormat, 37522, KLE.B(2272), "", ""),
            new MetadataDefinition(ExifFormat, 40960, KLE.B(2272), "", ""),
            new MetadataDefinition(ExifFormat, 40961, KLE.B(2272), "", ""),
            new MetadataDefinition(ExifFormat, 40962, KLE.B(2272), "", ""),
            new MetadataDefinition(ExifFormat, 40963, KLE.B(2272), "", ""),
            new MetadataDefinition(ExifFormat, 40964, KLE.B(2272), "", ""),
            new MetadataDefinition(ExifFormat, 40965, KLE.B(2272), "", KLE.B(2288)),
            new MetadataDefinition(ExifFormat, 41483, KLE.B(2272), "", ""),
            new MetadataDefinition(ExifFormat, 41484, KLE.B(2272), "", ""),
            new MetadataDefinition(ExifFormat, 41486, KLE.B(2272), "", ""),
            new MetadataDefinition(ExifFormat, 41487, KLE.B(2272), "", ""),
            new MetadataDefinition(ExifFormat, 41488, KLE.B(2272), "", ""),
            new MetadataDefinition(ExifFormat, 41492, KLE.B(2272), "", ""),
            new MetadataDefinition(ExifFormat, 41493, KLE.B(2272), "", ""),
            new MetadataDefinition(ExifFormat, 41495, KLE.B(2272), "", ""),
            new MetadataDefinition(ExifFormat, 41728, KLE.B(2272), "", ""),
            new MetadataDefinition(ExifFormat, 41729, KLE.B(2272), "", ""),
            new MetadataDefinition(ExifFormat, 41730, KLE.B(2272), "", ""),
            new MetadataDefinition(ExifFormat, 41985, KLE.B(2272), "", ""),
            new MetadataDefinition(ExifFormat, 41986, KLE.B(2272), "", ""),
            new MetadataDefinition(ExifFormat, 41987, KLE.B(2272), "", ""),
            new MetadataDefinition(ExifFormat, 41988, KLE.B(2272), "", ""),
            new MetadataDefinition(ExifFormat, 41989, KLE.B(2272), "", ""),
            new MetadataDefinition(ExifFormat, 41990, KLE.B(2272), "", ""),
            new MetadataDefinition(ExifFormat, 41991, KLE.B(2272), "", ""),
            new MetadataDefinition(ExifFormat, 41992, KLE.B(2272), "", ""),
            new MetadataDefinition(ExifFormat, 41993, KLE.B(2272), "", ""),
            new MetadataDefinition(ExifFormat, 41994, KLE.B(2272), "", ""),
            new MetadataDefinition(ExifFormat, 41995, KLE.B(2272), "", ""),
            new MetadataDefinition(ExifFormat, 41996, KLE.B(2272), "", ""),
            new MetadataDefinition(ExifFormat, 42016, KLE.B(2272), "", ""),
            new MetadataDefinition(ExifFormat, 59935, KLE.B(2272), "", "")
        };

        /// <summary>
        /// Five entries, all under KLE.B(2288). That key appears elsewhere only as the fifth
        /// argument of ExifTags entry 40965, so this table connects to the others through that
        /// single entry.
        /// </summary>
        public static MetadataDefinition[] InteropTags = new MetadataDefinition[]
        {
            new MetadataDefinition(InteropFormat, 1, KLE.B(2288), "", ""),
            new MetadataDefinition(InteropFormat, 2, KLE.B(2288), "", ""),
            new MetadataDefinition(InteropFormat, 4096, KLE.B(2288), "", ""),
            new MetadataDefinition(InteropFormat, 4097, KLE.B(2288), "", ""),
            new MetadataDefinition(InteropFormat, 4098, KLE.B(2288), "", "")
        };

        /// <summary>
        /// Lists every number from 0 through 30 exactly once under KLE.B(2281), which BaseTags
        /// gives as the fifth argument of TIFF entry 34853. Here 0 is an ordinary entry like the
        /// rest, and all fourth and fifth strings are empty.
        /// </summary>
        public static MetadataDefinition[] GpsTags = new MetadataDefinition[]
        {
            new MetadataDefinition(GpsFormat, 0, KLE.B(2281), "", ""),
            new MetadataDefinition(GpsFormat, 1, KLE.B(2281), "", ""),
            new MetadataDefinition(GpsFormat, 2, KLE.B(2281), "", ""),
            new MetadataDefinition(GpsFormat, 3, KLE.B(2281), "", ""),
            new MetadataDefinition(GpsFormat, 4, KLE.B(2281), "", ""),
            new MetadataDefinition(GpsFormat, 5, KLE.B(2281), "", ""),
            new MetadataDefinition(GpsFormat, 6, KLE.B(2281), "", ""),
            new MetadataDefinition(GpsFormat, 7, KLE.B(2281), "", ""),
            new MetadataDefinition(GpsFormat, 8, KLE.B(2281), "", ""),
            new MetadataDefinition(GpsFormat, 9, KLE.B(2281), "", ""),
            new MetadataDefinition(GpsFormat, 10, KLE.B(2281), "", ""),
            new MetadataDefinition(GpsFormat, 11, KLE.B(2281), "", ""),
            new MetadataDefinition(GpsFormat, 12, KLE.B(2281), "", ""),
            new MetadataDefinition(GpsFormat, 13, KLE.B(2281), "", ""),
            new MetadataDefinition(GpsFormat, 14, KLE.B(2281), "", ""),
            new MetadataDefinition(GpsFormat, 15, KLE.B(2281), "", ""),
            new MetadataDefinition(GpsFormat, 16, KLE.B(2281), "", ""),
            new MetadataDefinition(GpsFormat, 17, KLE.B(2281), "", ""),
            new MetadataDefinition(GpsFormat, 18, KLE.B(2281), "", ""),
            new MetadataDefinition(GpsFormat, 19, KLE.B(2281), "", ""),
            new MetadataDefinition(GpsFormat, 20, KLE.B(2281), "", ""),
            new MetadataDefinition(GpsFormat, 21, KLE.B(2281), "", ""),
            new MetadataDefinition(GpsFormat, 22, KLE.B(2281), "", ""),
            new MetadataDefinition(GpsFormat, 23, KLE.B(2281), "", ""),
            new MetadataDefinition(GpsFormat, 24, KLE.B(2281), "", ""),
            new MetadataDefinition(GpsFormat, 25, KLE.B(2281), "", ""),
            new MetadataDefinition(GpsFormat, 26, KLE.B(2281), "", ""),
            new MetadataDefinition(GpsFormat, 27, KLE.B(2281), "", ""),
            new MetadataDefinition(GpsFormat, 28, KLE.B(2281), "", ""),
            new MetadataDefinition(GpsFormat, 29, KLE.B(2281), "", ""),
            new MetadataDefinition(GpsFormat, 30, KLE.B(2281), "", "")
        };

        /// <summary>
        /// Every entry uses KLE.B(2198), which is also the fifth argument of BaseTags TIFF entry
        /// 33723 and of the second PhotoshopTags entry. Unlike ExifTags, GpsTags and InteropTags,
        /// each entry here sets its own fourth string, with keys rising from 2303 to 5773, and
        /// leaves the fifth empty. Numbers repeat across the IPTC formats: 10 appears under the
        /// pre-object, object and post-object formats, and 0 under both envelope and application.
        /// Only format and number together pick out one entry.
        /// </summary>
        public static MetadataDefinition[] IptcTags = new MetadataDefinition[]
        {
            new MetadataDefinition(IptcEnvelopeFormat, 0, KLE.B(2198), KLE.B(2303), ""),
            new MetadataDefinition(IptcEnvelopeFormat, 5, KLE.B(2198), KLE.B(2344), ""),
            new MetadataDefinition(IptcEnvelopeFormat, 20, KLE.B(2198), KLE.B(2381), ""),
            new MetadataDefinition(IptcEnvelopeFormat, 22, KLE.B(2198), KLE.B(2418), ""),
            new MetadataDefinition(IptcEnvelopeFormat, 30, KLE.B(2198), KLE.B(2471), ""),
            new MetadataDefinition(IptcEnvelopeFormat, 40, KLE.B(2198), KLE.B(2522), ""),
            new MetadataDefinition(IptcEnvelopeFormat, 50, KLE.B(2198), KLE.B(2567), ""),
            new MetadataDefinition(IptcEnvelopeFormat, 60, KLE.B(2198), KLE.B(2606), ""),
            new MetadataDefinition(IptcEnvelopeFormat, 70, KLE.B(2198), KLE.B(2655), ""),
            new MetadataDefinition(IptcEnvelopeFormat, 80, KLE.B(2198), KLE.B(2688), ""),
            new MetadataDefinition(IptcEnvelopeFormat, 90, KLE.B(2198), KLE.B(2721), ""),
            new MetadataDefinition(IptcEnvelopeFormat, 100, KLE.B(2198), KLE.B(2774), ""),
            new MetadataDefinition(IptcEnvelopeFormat, 120, KLE.B(2198), KLE.B(2795), ""),
            new MetadataDefinition(IptcEnvelopeFormat, 122, KLE.B(2198), KLE.B(2838), ""),
            new MetadataDefinition(IptcApplicationFormat, 0, KLE.B(2198), KLE.B(2875), ""),
            new MetadataDefinition(IptcApplicationFormat, 3, KLE.B(2198), KLE.B(2918), ""),
            new MetadataDefinition(IptcApplicationFormat, 4, KLE.B(2198), KLE.B(2975), ""),
            new MetadataDefinition(IptcApplicationFormat, 5, KLE.B(2198), KLE.B(3042), ""),
            new MetadataDefinition(IptcApplicationFormat, 7, KLE.B(2198), KLE.B(3079), ""),
            new MetadataDefinition(IptcApplicationFormat, 8, KLE.B(2198), KLE.B(3116), ""),
            new MetadataDefinition(IptcApplicationFormat, 10, KLE.B(2198), KLE.B(3163), ""),
            new MetadataDefinition(IptcApplicationFormat, 12, KLE.B(2198), KLE.B(3192), ""),
            new MetadataDefinition(IptcApplicationFormat, 15, KLE.B(2198), KLE.B(3241), ""),
            new MetadataDefinition(IptcApplicationFormat, 20, KLE.B(2198), KLE.B(3272), ""),
            new MetadataDefinition(IptcApplicationFormat, 22, KLE.B(2198), KLE.B(3329), ""),
            new MetadataDefinition(IptcApplicationFormat, 25, KLE.B(2198), KLE.B(3380), ""),
            new MetadataDefinition(IptcApplicationFormat, 26, KLE.B(2198), KLE.B(3411), ""),
            new MetadataDefinition(IptcApplicationFormat, 27, KLE.B(2198), KLE.B(3468), ""),
            new MetadataDefinition(IptcApplicationFormat, 30, KLE.B(2198), KLE.B(3525), ""),
            new MetadataDefinition(IptcApplicationFormat, 35, KLE.B(2198), KLE.B(3564), ""),
            new MetadataDefinition(IptcApplicationFormat, 37, KLE.B(2198), KLE.B(3603), ""),
            new MetadataDefinition(IptcApplicationFormat, 38, KLE.B(2198), KLE.B(3648), ""),
            new MetadataDefinition(IptcApplicationFormat, 40, KLE.B(2198), KLE.B(3693), ""),
            new MetadataDefinition(IptcApplicationFormat, 42, KLE.B(2198), KLE.B(3748), ""),
            new MetadataDefinition(IptcApplicationFormat, 45, KLE.B(2198), KLE.B(3791), ""),
            new MetadataDefinition(IptcApplicationFormat, 47, KLE.B(2198), KLE.B(3840), ""),
            new MetadataDefinition(IptcApplicationFormat, 50, KLE.B(2198), KLE.B(3883), ""),
            new MetadataDefinition(IptcApplicationFormat, 55, KLE.B(2198), KLE.B(3930), ""),
            new MetadataDefinition(IptcApplicationFormat, 60, KLE.B(2198), KLE.B(3969), ""),
            new MetadataDefinition(IptcApplicationFormat, 62, KLE.B(2198), KLE.B(4008), ""),
            new MetadataDefinition(IptcApplicationFormat, 63, KLE.B(2198), KLE.B(4065), ""),
            new MetadataDefinition(IptcApplicationFormat, 65, KLE.B(2198), KLE.B(4122), ""),
            new MetadataDefinition(IptcApplicationFormat, 70, KLE.B(2198), KLE.B(4175), ""),
            new MetadataDefinition(IptcApplicationFormat, 75, KLE.B(2198), KLE.B(4220), ""),
            new MetadataDefinition(IptcApplicationFormat, 80, KLE.B(2198), KLE.B(4259), ""),
            new MetadataDefinition(IptcApplicationFormat, 85, KLE.B(2198), KLE.B(4288), ""),
            new MetadataDefinition(IptcApplicationFormat, 90, KLE.B(2198), KLE.B(4329), ""),
            new MetadataDefinition(IptcApplicationFormat, 92, KLE.B(2198), KLE.B(4352), ""),
            new MetadataDefinition(IptcApplicationFormat, 95, KLE.B(2198), KLE.B(4391), ""),
            new MetadataDefinition(IptcApplicationFormat, 100, KLE.B(2198), KLE.B(4434), ""),
            new MetadataDefinition(IptcApplicationFormat, 101, KLE.B(2198), KLE.B(4507), ""),
            new MetadataDefinition(IptcApplicationFormat, 103, KLE.B(2198), KLE.B(4580), ""),
            new MetadataDefinition(IptcApplicationFormat, 105, KLE.B(2198), KLE.B(4657), ""),
            new MetadataDefinition(IptcApplicationFormat, 110, KLE.B(2198), KLE.B(4688), ""),
            new MetadataDefinition(IptcApplicationFormat, 115, KLE.B(2198), KLE.B(4715), ""),
            new MetadataDefinition(IptcApplicationFormat, 116, KLE.B(2198), KLE.B(4742), ""),
            new MetadataDefinition(IptcApplicationFormat, 118, KLE.B(2198), KLE.B(4789), ""),
            new MetadataDefinition(IptcApplicationFormat, 120, KLE.B(2198), KLE.B(4818), ""),
            new MetadataDefinition(IptcApplicationFormat, 122, KLE.B(2198), KLE.B(4847), ""),
            new MetadataDefinition(IptcApplicationFormat, 125, KLE.B(2198), KLE.B(4888), ""),
            new MetadataDefinition(IptcApplicationFormat, 130, KLE.B(2198), KLE.B(4939), ""),
            new MetadataDefinition(IptcApplicationFormat, 131, KLE.B(2198), KLE.B(4974), ""),
            new MetadataDefinition(IptcApplicationFormat, 135, KLE.B(2198), KLE.B(5023), ""),
            new MetadataDefinition(IptcApplicationFormat, 150, KLE.B(2198), KLE.B(5076), ""),
            new MetadataDefinition(IptcApplicationFormat, 151, KLE.B(2198), KLE.B(5111), ""),
            new MetadataDefinition(IptcApplicationFormat, 152, KLE.B(2198), KLE.B(5164), ""),
            new MetadataDefinition(IptcApplicationFormat, 153, KLE.B(2198), KLE.B(5229), ""),
            new MetadataDefinition(IptcApplicationFormat, 154, KLE.B(2198), KLE.B(5272), ""),
            new MetadataDefinition(IptcApplicationFormat, 200, KLE.B(2198), KLE.B(5311), ""),
            new MetadataDefinition(IptcApplicationFormat, 201, KLE.B(2198), KLE.B(5386), ""),
            new MetadataDefinition(IptcApplicationFormat, 202, KLE.B(2198), KLE.B(5477), ""),
            new MetadataDefinition(IptcPreObjectFormat, 10, KLE.B(2198), KLE.B(5538), ""),
            new MetadataDefinition(IptcPreObjectFormat, 20, KLE.B(2198), KLE.B(5571), ""),
            new MetadataDefinition(IptcPreObjectFormat, 90, KLE.B(2198), KLE.B(5618), ""),
            new MetadataDefinition(IptcPreObjectFormat, 95, KLE.B(2198), KLE.B(5683), ""),
            new MetadataDefinition(IptcObjectFormat, 10, KLE.B(2198), KLE.B(5744), ""),
            new MetadataDefinition(IptcPostObjectFormat, 10, KLE.B(2198), KLE.B(5773), "")
        };

        /// <summary>
        /// The first entry's third argument, KLE.B(2265), is BaseTags' fifth argument for TIFF
        /// 34377. Its fifth argument, KLE.B(5893), is the third argument of the next two entries.
        /// The second entry repeats PhotoshopFormat and 1028 and differs only in its strings; its
        /// fifth argument is KLE.B(2198), the key of every IptcTags entry. The last entry uses
        /// HDPhotoFormat with number 53, so this table mixes formats.
        /// </summary>
        public static MetadataDefinition[] PhotoshopTags = new MetadataDefinition[]
        {
            new MetadataDefinition(PhotoshopFormat, 1028, KLE.B(2265), KLE.B(5838), KLE.B(5893)),
            new MetadataDefinition(PhotoshopFormat, 1028, KLE.B(5893), KLE.B(5910), KLE.B(2198)),
            new MetadataDefinition(HDPhotoFormat, 53, KLE.B(5893), KLE.B(5933), "")
        };

        /// <summary>
        /// A zero-length table; it has no elements to change, so this one instance can be shared
        /// wherever a table with no entries is wanted.
        /// </summary>
        public static MetadataDefinition[] NoTags = new MetadataDefinition[0];

        /// <summary>
        /// Numbers run from 64 through 79 without gaps under SupplementalFormat. Unlike every other
        /// table, each entry leaves the third argument as the empty string and sets only the
        /// fourth. None of these fourth-argument keys appears in any other table, so these entries
        /// join none of the links formed by third and fifth arguments elsewhere.
        /// </summary>
        public static MetadataDefinition[] SupplementalTags = new MetadataDefinition[]
        {
            new MetadataDefinition(SupplementalFormat, 64, "", KLE.B(5962), ""),
            new MetadataDefinition(SupplementalFormat, 65, "", KLE.B(5979), ""),
            new MetadataDefinition(SupplementalFormat, 66, "", KLE.B(6006), ""),
            new MetadataDefinition(SupplementalFormat, 67, "", KLE.B(6029), ""),
            new MetadataDefinition(SupplementalFormat, 68, "", KLE.B(6044), ""),
            new MetadataDefinition(SupplementalFormat, 69, "", KLE.B(6059), ""),
            new MetadataDefinition(SupplementalFormat, 70, "", KLE.B(6082), ""),
            new MetadataDefinition(SupplementalFormat, 71, "", KLE.B(6103), ""),
            new MetadataDefinition(SupplementalFormat, 72, "", KLE.B(6120), ""),
            new MetadataDefinition(SupplementalFormat, 73, "", KLE.B(6137), ""),
            new MetadataDefinition(SupplementalFormat, 74, "", KLE.B(6166), ""),
            new MetadataDefinition(SupplementalFormat, 75, "", KLE.B(6189), ""),
            new MetadataDefinition(SupplementalFormat, 76, "", KLE.B(6206), ""),
            new MetadataDefinition(SupplementalFormat, 77, "", KLE.B(6223), ""),
            new MetadataDefinition(SupplementalFormat, 78, "", KLE.B(286), ""),
            new MetadataDefinition(SupplementalFormat, 79, "", KLE.B(6238), "")
        };
    }
}
