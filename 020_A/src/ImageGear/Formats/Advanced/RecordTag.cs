/*
 * Each name is the hexadecimal form of its int value; for example, Tag70 is 112, which is 0x70.
 */
namespace ImageGear.Formats.Advanced {
	internal enum RecordTag : int {
		Tag70 = 112, Tag71 = 113, Tag91 = 145, Tag92 = 146, Tag93 = 147, Tag94 = 148,
		Tag95 = 149, Tag96 = 150, Tag97 = 151, Tag98 = 152,
		Tag9B = 155, Tag9C = 156, Tag9D = 157, Tag9F = 159,
		TagFE = 254
	}
}
