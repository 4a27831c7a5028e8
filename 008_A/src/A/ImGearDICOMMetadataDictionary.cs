/*
 * Builds one flat, fixed-size table of DICOM dictionary records and serves it to the base metadata
 * dictionary through GetAt and GetCount. The constructor copies the caller's records first. It
 * then expands a few template records into families of tags, either by ORing a counter into the
 * element bits or by adding multiples of 65536 to step the group. Each record goes into the next
 * slot of m_arrMetadataDict, tracked by one shared index that AddTwo5000sData advances by
 * reference, so the size computed in advance must match the total written. GetRecordByTag wraps
 * the base lookup and builds an unknown-tag record for anything that does not resolve to a DICOM
 * record.
 */
using System;

using ImageGear.Core;
using ImageGear.Formats;
using ImageGear.Formats.DICOM;

namespace A
{
	/// <summary>
	/// Attribute for assembly.
	/// </summary>
	public class AssemblyInfoAttribute : Attribute
	{
		/// <summary>
		/// Discards its string argument: the attribute stores nothing and exposes no members, so
		/// applying it only marks the target.
		/// </summary>
		public AssemblyInfoAttribute(String str) { }
	}


	/// <summary>
	/// Metadata dictionary for DICOM metadata
	/// </summary>
	internal class ImGearDICOMMetadataDictionary : App.ByteConversion.MetadataDictionaryBase
	{

		/// <summary>
		/// Meta data dictionary
		/// </summary>
		private ImGearDICOMMetadataDictRecord[] m_arrMetadataDict;


		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="mainType"></param>
		/// <param name="sName"></param>
		/// <param name="arrMetaData"></param>
		public ImGearDICOMMetadataDictionary(ImGearMetadataFormats mainType,
                                             string sName,
											 ImGearDICOMMetadataDictRecord[] arrMetaData)
			           : base(mainType, sName)
		{
			// Single template; the first loop below uses only element [0], filling its low byte
			// with every value from 0 to 255.
			ImGearDICOMMetadataDictRecord[] arrRecorder0000 = new ImGearDICOMMetadataDictRecord[] 
			{
  				new ImGearDICOMMetadataDictRecord(0x00203100, TR.load("ImGearDICOMTags.Tag1"/*NOXLATE*/), ImGearDICOMValueRepresentations.CodeString, 0)
			};

			// Four templates, each stamped with i << 4 for i from 1 to 15. Because i = 0 is never
			// used, this loop does not emit the templates' own tags 0x00280400 to 0x00280403.
			ImGearDICOMMetadataDictRecord[] arrRecorder0004 = new ImGearDICOMMetadataDictRecord[] 
			{
  				new ImGearDICOMMetadataDictRecord(0x00280400, TR.load("ImGearDICOMTags.Tag2"/*NOXLATE*/), ImGearDICOMValueRepresentations.UnsignedShort, 1),
  				new ImGearDICOMMetadataDictRecord(0x00280401, TR.load("ImGearDICOMTags.Tag3"/*NOXLATE*/), ImGearDICOMValueRepresentations.UnsignedShort, 1),
  				new ImGearDICOMMetadataDictRecord(0x00280402, TR.load("ImGearDICOMTags.Tag4"/*NOXLATE*/), ImGearDICOMValueRepresentations.LongString, 0),
  				new ImGearDICOMMetadataDictRecord(0x00280403, TR.load("ImGearDICOMTags.Tag5"/*NOXLATE*/), ImGearDICOMValueRepresentations.AttributeTag, 0)
			};

			// Five templates expanded with i from 0 to 15, so unlike the list above, each
			// template's own tag is also emitted.
			ImGearDICOMMetadataDictRecord[] arrRecorder0008 = new ImGearDICOMMetadataDictRecord[] 
			{
				new ImGearDICOMMetadataDictRecord(0x00280800, TR.load("ImGearDICOMTags.Tag6"/*NOXLATE*/), ImGearDICOMValueRepresentations.CodeString, 0),
  				new ImGearDICOMMetadataDictRecord(0x00280802, TR.load("ImGearDICOMTags.Tag7"/*NOXLATE*/), ImGearDICOMValueRepresentations.UnsignedShort, 1),
  				new ImGearDICOMMetadataDictRecord(0x00280803, TR.load("ImGearDICOMTags.Tag8"/*NOXLATE*/), ImGearDICOMValueRepresentations.AttributeTag, 0),
  				new ImGearDICOMMetadataDictRecord(0x00280804, TR.load("ImGearDICOMTags.Tag9"/*NOXLATE*/), ImGearDICOMValueRepresentations.UnsignedShort, 1),
				new ImGearDICOMMetadataDictRecord(0x00280808, TR.load("ImGearDICOMTags.Tag10"/*NOXLATE*/), ImGearDICOMValueRepresentations.AttributeTag, 0)
			};

			// Six templates whose bits 4 to 15 are filled with every value from 0 to 4095. Their
			// low nibbles run from 0 to 5 and never collide with the shifted counter.
			ImGearDICOMMetadataDictRecord[] arrRecorder0010 = new ImGearDICOMMetadataDictRecord[] 
			{
  				new ImGearDICOMMetadataDictRecord(0x10000000, TR.load("ImGearDICOMTags.Tag11"/*NOXLATE*/), ImGearDICOMValueRepresentations.UnsignedShort, 3),
				new ImGearDICOMMetadataDictRecord(0x10000001, TR.load("ImGearDICOMTags.Tag12"/*NOXLATE*/), ImGearDICOMValueRepresentations.UnsignedShort, 3),
  				new ImGearDICOMMetadataDictRecord(0x10000002, TR.load("ImGearDICOMTags.Tag13"/*NOXLATE*/), ImGearDICOMValueRepresentations.UnsignedShort, 1),
  				new ImGearDICOMMetadataDictRecord(0x10000003, TR.load("ImGearDICOMTags.Tag14"/*NOXLATE*/), ImGearDICOMValueRepresentations.UnsignedShort, 3),
				new ImGearDICOMMetadataDictRecord(0x10000004, TR.load("ImGearDICOMTags.Tag15"/*NOXLATE*/), ImGearDICOMValueRepresentations.UnsignedShort, 1),
  				new ImGearDICOMMetadataDictRecord(0x10000005, TR.load("ImGearDICOMTags.Tag16"/*NOXLATE*/), ImGearDICOMValueRepresentations.UnsignedShort, 3)
			};

			// Single template expanded over element values 1 to 0xFFFF; the base tag itself is not
			// emitted.
			ImGearDICOMMetadataDictRecord[] arrRecorder001E = new ImGearDICOMMetadataDictRecord[] 
			{
  				new ImGearDICOMMetadataDictRecord(0x10100000, TR.load("ImGearDICOMTags.Tag17"/*NOXLATE*/), ImGearDICOMValueRepresentations.UnsignedShort, 0)
			};


			// --------------
			// Within groups
			// --------------

			ImGearDICOMMetadataDictRecord[] arrRecorder5000 = new ImGearDICOMMetadataDictRecord[] 
			{
 				new ImGearDICOMMetadataDictRecord(0x50000000, TR.load("ImGearDICOMTags.Tag18"/*NOXLATE*/), ImGearDICOMValueRepresentations.UnsignedLong, 1),
				new ImGearDICOMMetadataDictRecord(0x50000005, TR.load("ImGearDICOMTags.Tag19"/*NOXLATE*/), ImGearDICOMValueRepresentations.UnsignedShort, 1),
  				new ImGearDICOMMetadataDictRecord(0x50000010, TR.load("ImGearDICOMTags.Tag20"/*NOXLATE*/), ImGearDICOMValueRepresentations.UnsignedShort, 1),
  				new ImGearDICOMMetadataDictRecord(0x50000020, TR.load("ImGearDICOMTags.Tag21"/*NOXLATE*/), ImGearDICOMValueRepresentations.CodeString, 1),
				new ImGearDICOMMetadataDictRecord(0x50000022, TR.load("ImGearDICOMTags.Tag22"/*NOXLATE*/), ImGearDICOMValueRepresentations.LongString, 1),
  				new ImGearDICOMMetadataDictRecord(0x50000030, TR.load("ImGearDICOMTags.Tag23"/*NOXLATE*/), ImGearDICOMValueRepresentations.ShortString, 0),
  				new ImGearDICOMMetadataDictRecord(0x50000040, TR.load("ImGearDICOMTags.Tag24"/*NOXLATE*/), ImGearDICOMValueRepresentations.ShortString, 0),
  				new ImGearDICOMMetadataDictRecord(0x50000103, TR.load("ImGearDICOMTags.Tag25"/*NOXLATE*/), ImGearDICOMValueRepresentations.UnsignedShort, 1),
  				new ImGearDICOMMetadataDictRecord(0x50000104, TR.load("ImGearDICOMTags.Tag26"/*NOXLATE*/), ImGearDICOMValueRepresentations.UnsignedShort, 0),
  				new ImGearDICOMMetadataDictRecord(0x50000105, TR.load("ImGearDICOMTags.Tag27"/*NOXLATE*/), ImGearDICOMValueRepresentations.UnsignedShort, 0),
  				new ImGearDICOMMetadataDictRecord(0x50000106, TR.load("ImGearDICOMTags.Tag28"/*NOXLATE*/), ImGearDICOMValueRepresentations.ShortString, 0),
				new ImGearDICOMMetadataDictRecord(0x50000110, TR.load("ImGearDICOMTags.Tag29"/*NOXLATE*/), ImGearDICOMValueRepresentations.UnsignedShort, 0),
				new ImGearDICOMMetadataDictRecord(0x50000112, TR.load("ImGearDICOMTags.Tag30"/*NOXLATE*/), ImGearDICOMValueRepresentations.UnsignedShort, 0),
				new ImGearDICOMMetadataDictRecord(0x50000114, TR.load("ImGearDICOMTags.Tag31"/*NOXLATE*/), ImGearDICOMValueRepresentations.UnsignedShort, 0),
				new ImGearDICOMMetadataDictRecord(0x50001001, TR.load("ImGearDICOMTags.Tag32"/*NOXLATE*/), ImGearDICOMValueRepresentations.CodeString, 1),
				new ImGearDICOMMetadataDictRecord(0x50002000, TR.load("ImGearDICOMTags.Tag33"/*NOXLATE*/), ImGearDICOMValueRepresentations.UnsignedShort, 1),
				new ImGearDICOMMetadataDictRecord(0x50002002, TR.load("ImGearDICOMTags.Tag34"/*NOXLATE*/), ImGearDICOMValueRepresentations.UnsignedShort, 1),
				new ImGearDICOMMetadataDictRecord(0x50002004, TR.load("ImGearDICOMTags.Tag35"/*NOXLATE*/), ImGearDICOMValueRepresentations.UnsignedShort, 1),
				new ImGearDICOMMetadataDictRecord(0x50002006, TR.load("ImGearDICOMTags.Tag36"/*NOXLATE*/), ImGearDICOMValueRepresentations.UnsignedLong, 1),
				new ImGearDICOMMetadataDictRecord(0x50002008, TR.load("ImGearDICOMTags.Tag37"/*NOXLATE*/), ImGearDICOMValueRepresentations.UnsignedLong, 1),
				new ImGearDICOMMetadataDictRecord(0x5000200A, TR.load("ImGearDICOMTags.Tag38"/*NOXLATE*/), ImGearDICOMValueRepresentations.UnsignedLong, 1),
				new ImGearDICOMMetadataDictRecord(0x5000200C, TR.load("ImGearDICOMTags.Tag39"/*NOXLATE*/), ImGearDICOMValueRepresentations.OtherWordString, 1),
				new ImGearDICOMMetadataDictRecord(0x5000200E, TR.load("ImGearDICOMTags.Tag40"/*NOXLATE*/), ImGearDICOMValueRepresentations.LongText, 1),
				new ImGearDICOMMetadataDictRecord(0x50002500, TR.load("ImGearDICOMTags.Tag41"/*NOXLATE*/), ImGearDICOMValueRepresentations.LongString, 1),
				new ImGearDICOMMetadataDictRecord(0x50002600, TR.load("ImGearDICOMTags.Tag42"/*NOXLATE*/), ImGearDICOMValueRepresentations.SequenceOfItems, 1),
				new ImGearDICOMMetadataDictRecord(0x50002610, TR.load("ImGearDICOMTags.Tag43"/*NOXLATE*/), ImGearDICOMValueRepresentations.UnsignedShort, 1),
				new ImGearDICOMMetadataDictRecord(0x50003000, TR.load("ImGearDICOMTags.Tag44"/*NOXLATE*/), ImGearDICOMValueRepresentations.OtherWordString, 1)
			};

			// Templates replicated across 256 groups by AddTwo5000sData. The element part of each
			// tag stays fixed while the group steps by one per copy.
			ImGearDICOMMetadataDictRecord[] arrTwo6000sDictList = new ImGearDICOMMetadataDictRecord[] 
			{
				new ImGearDICOMMetadataDictRecord(0x60000000, TR.load("ImGearDICOMTags.Tag45"/*NOXLATE*/), ImGearDICOMValueRepresentations.UnsignedLong, 1),
				new ImGearDICOMMetadataDictRecord(0x60000010, TR.load("ImGearDICOMTags.Tag46"/*NOXLATE*/), ImGearDICOMValueRepresentations.UnsignedShort, 1),
				new ImGearDICOMMetadataDictRecord(0x60000011, TR.load("ImGearDICOMTags.Tag47"/*NOXLATE*/), ImGearDICOMValueRepresentations.UnsignedShort, 1),
				new ImGearDICOMMetadataDictRecord(0x60000012, TR.load("ImGearDICOMTags.Tag48"/*NOXLATE*/), ImGearDICOMValueRepresentations.UnsignedShort, 1),
				new ImGearDICOMMetadataDictRecord(0x60000015, TR.load("ImGearDICOMTags.Tag49"/*NOXLATE*/), ImGearDICOMValueRepresentations.IntegerString, 1),
				new ImGearDICOMMetadataDictRecord(0x60000022, TR.load("ImGearDICOMTags.Tag50"/*NOXLATE*/), ImGearDICOMValueRepresentations.LongString, 1),
				new ImGearDICOMMetadataDictRecord(0x60000040, TR.load("ImGearDICOMTags.Tag51"/*NOXLATE*/), ImGearDICOMValueRepresentations.CodeString, 1),
				new ImGearDICOMMetadataDictRecord(0x60000045, TR.load("ImGearDICOMTags.Tag52"/*NOXLATE*/), ImGearDICOMValueRepresentations.LongString, 1),
				new ImGearDICOMMetadataDictRecord(0x60000050, TR.load("ImGearDICOMTags.Tag53"/*NOXLATE*/), ImGearDICOMValueRepresentations.SignedShort, 2),
				new ImGearDICOMMetadataDictRecord(0x60000051, TR.load("ImGearDICOMTags.Tag54"/*NOXLATE*/), ImGearDICOMValueRepresentations.UnsignedShort, 1),
				new ImGearDICOMMetadataDictRecord(0x60000052, TR.load("ImGearDICOMTags.Tag55"/*NOXLATE*/), ImGearDICOMValueRepresentations.UnsignedShort, 1),
				new ImGearDICOMMetadataDictRecord(0x60000060, TR.load("ImGearDICOMTags.Tag56"/*NOXLATE*/), ImGearDICOMValueRepresentations.CodeString, 1),
				new ImGearDICOMMetadataDictRecord(0x60000061, TR.load("ImGearDICOMTags.Tag57"/*NOXLATE*/), ImGearDICOMValueRepresentations.ShortString, 1),
				new ImGearDICOMMetadataDictRecord(0x60000062, TR.load("ImGearDICOMTags.Tag58"/*NOXLATE*/), ImGearDICOMValueRepresentations.ShortString, 1),
				new ImGearDICOMMetadataDictRecord(0x60000063, TR.load("ImGearDICOMTags.Tag59"/*NOXLATE*/), ImGearDICOMValueRepresentations.CodeString, 1),
				new ImGearDICOMMetadataDictRecord(0x60000066, TR.load("ImGearDICOMTags.Tag60"/*NOXLATE*/), ImGearDICOMValueRepresentations.AttributeTag, 0),
				new ImGearDICOMMetadataDictRecord(0x60000068, TR.load("ImGearDICOMTags.Tag61"/*NOXLATE*/), ImGearDICOMValueRepresentations.UnsignedShort, 1),
				new ImGearDICOMMetadataDictRecord(0x60000069, TR.load("ImGearDICOMTags.Tag62"/*NOXLATE*/), ImGearDICOMValueRepresentations.UnsignedShort, 1),
				new ImGearDICOMMetadataDictRecord(0x60000100, TR.load("ImGearDICOMTags.Tag63"/*NOXLATE*/), ImGearDICOMValueRepresentations.UnsignedShort, 1),
				new ImGearDICOMMetadataDictRecord(0x60000102, TR.load("ImGearDICOMTags.Tag64"/*NOXLATE*/), ImGearDICOMValueRepresentations.UnsignedShort, 1),
				new ImGearDICOMMetadataDictRecord(0x60000110, TR.load("ImGearDICOMTags.Tag65"/*NOXLATE*/), ImGearDICOMValueRepresentations.CodeString, 1),
				new ImGearDICOMMetadataDictRecord(0x60000200, TR.load("ImGearDICOMTags.Tag66"/*NOXLATE*/), ImGearDICOMValueRepresentations.UnsignedShort, 1),
				new ImGearDICOMMetadataDictRecord(0x60000800, TR.load("ImGearDICOMTags.Tag67"/*NOXLATE*/), ImGearDICOMValueRepresentations.CodeString, 0),
				new ImGearDICOMMetadataDictRecord(0x60000802, TR.load("ImGearDICOMTags.Tag68"/*NOXLATE*/), ImGearDICOMValueRepresentations.UnsignedShort, 1),
				new ImGearDICOMMetadataDictRecord(0x60000803, TR.load("ImGearDICOMTags.Tag69"/*NOXLATE*/), ImGearDICOMValueRepresentations.AttributeTag, 0),
				new ImGearDICOMMetadataDictRecord(0x60000804, TR.load("ImGearDICOMTags.Tag70"/*NOXLATE*/), ImGearDICOMValueRepresentations.UnsignedShort, 1),
				new ImGearDICOMMetadataDictRecord(0x60001001, TR.load("ImGearDICOMTags.Tag71"/*NOXLATE*/), ImGearDICOMValueRepresentations.CodeString, 1),
				new ImGearDICOMMetadataDictRecord(0x60001100, TR.load("ImGearDICOMTags.Tag72"/*NOXLATE*/), ImGearDICOMValueRepresentations.UnsignedShort, 1),
				new ImGearDICOMMetadataDictRecord(0x60001101, TR.load("ImGearDICOMTags.Tag73"/*NOXLATE*/), ImGearDICOMValueRepresentations.UnsignedShort, 1),
				new ImGearDICOMMetadataDictRecord(0x60001102, TR.load("ImGearDICOMTags.Tag74"/*NOXLATE*/), ImGearDICOMValueRepresentations.UnsignedShort, 1),
				new ImGearDICOMMetadataDictRecord(0x60001103, TR.load("ImGearDICOMTags.Tag75"/*NOXLATE*/), ImGearDICOMValueRepresentations.UnsignedShort, 1),
				new ImGearDICOMMetadataDictRecord(0x60001200, TR.load("ImGearDICOMTags.Tag76"/*NOXLATE*/), ImGearDICOMValueRepresentations.UnsignedShort, 0),
				new ImGearDICOMMetadataDictRecord(0x60001201, TR.load("ImGearDICOMTags.Tag77"/*NOXLATE*/), ImGearDICOMValueRepresentations.UnsignedShort, 0),
				new ImGearDICOMMetadataDictRecord(0x60001202, TR.load("ImGearDICOMTags.Tag78"/*NOXLATE*/), ImGearDICOMValueRepresentations.UnsignedShort, 0),
				new ImGearDICOMMetadataDictRecord(0x60001203, TR.load("ImGearDICOMTags.Tag79"/*NOXLATE*/), ImGearDICOMValueRepresentations.UnsignedShort, 0),
				new ImGearDICOMMetadataDictRecord(0x60001301, TR.load("ImGearDICOMTags.Tag80"/*NOXLATE*/), ImGearDICOMValueRepresentations.IntegerString, 1),
				new ImGearDICOMMetadataDictRecord(0x60001302, TR.load("ImGearDICOMTags.Tag81"/*NOXLATE*/), ImGearDICOMValueRepresentations.DecimalString, 1),
				new ImGearDICOMMetadataDictRecord(0x60001303, TR.load("ImGearDICOMTags.Tag82"/*NOXLATE*/), ImGearDICOMValueRepresentations.DecimalString, 1),
				new ImGearDICOMMetadataDictRecord(0x60001500, TR.load("ImGearDICOMTags.Tag83"/*NOXLATE*/), ImGearDICOMValueRepresentations.LongString, 1),
				new ImGearDICOMMetadataDictRecord(0x60003000, TR.load("ImGearDICOMTags.Tag84"/*NOXLATE*/), ImGearDICOMValueRepresentations.OtherWordString, 1),
				new ImGearDICOMMetadataDictRecord(0x60004000, TR.load("ImGearDICOMTags.Tag85"/*NOXLATE*/), ImGearDICOMValueRepresentations.LongText, 1)
			};


			// Same group expansion as the two lists above. The last copy of 0x7F000000 becomes
			// 0x7F000000 + 255 * 65536 = 0x7FFF0000, which still fits in a positive int.
			ImGearDICOMMetadataDictRecord[] arrTwo7F0000sDictList = new ImGearDICOMMetadataDictRecord[] 
			{
				new ImGearDICOMMetadataDictRecord(0x7F000000, TR.load("ImGearDICOMTags.Tag86"/*NOXLATE*/), ImGearDICOMValueRepresentations.UnsignedLong, 1),
				new ImGearDICOMMetadataDictRecord(0x7F000010, TR.load("ImGearDICOMTags.Tag87"/*NOXLATE*/), ImGearDICOMValueRepresentations.OtherWordString, 1),
				new ImGearDICOMMetadataDictRecord(0x7F000011, TR.load("ImGearDICOMTags.Tag88"/*NOXLATE*/), ImGearDICOMValueRepresentations.UnsignedShort, 1),
				new ImGearDICOMMetadataDictRecord(0x7F000020, TR.load("ImGearDICOMTags.Tag89"/*NOXLATE*/), ImGearDICOMValueRepresentations.OtherWordString, 1),
				new ImGearDICOMMetadataDictRecord(0x7F000030, TR.load("ImGearDICOMTags.Tag90"/*NOXLATE*/), ImGearDICOMValueRepresentations.OtherWordString, 1),
				new ImGearDICOMMetadataDictRecord(0x7F000040, TR.load("ImGearDICOMTags.Tag91"/*NOXLATE*/), ImGearDICOMValueRepresentations.OtherWordString, 1)
			};

			// The size must equal exactly the number of records the loops below write. A mismatch
			// either throws IndexOutOfRangeException or leaves null slots at the end, which
			// GetCount would still count. The terms are: 256 for the low-byte range; 4 * 15
			// = 60; 5 * 16 = 80; 6 * 4096 - 1 = 24575, because only the first template at i = 0 is
			// skipped; 0xFFFF = 65535; and 256 times the length of the three group lists. Any edit
			// to a template array or to a loop bound has to be matched here.
			m_arrMetadataDict = new ImGearDICOMMetadataDictRecord[arrMetaData.Length + 0x0100 +
																					   arrRecorder0004.Length * 15 +
																					   arrRecorder0008.Length * 16 +
																					   ((arrRecorder0010.Length * 4096) - 1) +
																					   0xffff +
																					   (arrRecorder5000.Length + arrTwo6000sDictList.Length + arrTwo7F0000sDictList.Length)* 256
			];

			// Copy the generic list
			Array.Copy(arrMetaData, m_arrMetadataDict, arrMetaData.Length);

			// Next free slot, starting right after the copied generic records. Every loop below
			// and each AddTwo5000sData call continue from where the previous one stopped, so the
			// order of these steps fixes the layout of the array.
			int iIndex = arrMetaData.Length;

			// Every value of the low byte of the element number
			for (int i = 0; i < 256; i++)
			{
				// OR sets the low byte, which is zero in the template. For example, i = 0x2A gives
				// 0x00203100 | 0x2A = 0x0020312A, with the name, value representation and
				// multiplicity copied unchanged.
				ImGearDICOMMetadataDictRecord addRecord = new ImGearDICOMMetadataDictRecord((arrRecorder0000[0].Tag | i), 
					arrRecorder0000[0].Name, arrRecorder0000[0].ValueRepresentation, 
					arrRecorder0000[0].MaxMultiplicity);
				// Post-increment writes into the current slot and then moves the index on, so
				// after this loop iIndex equals arrMetaData.Length + 256.
				m_arrMetadataDict[iIndex++] = addRecord;
			}

			// 0x10 - 0xf0 
			for (int i = 1; i <= 15; i++)
			{
				// The inner loop runs over templates, so all four tags for one value of i sit next
				// to each other in the array.
				for (int j = 0; j < arrRecorder0004.Length; j++)
				{
					// i << 4 only touches bits 4 to 7 because i is at most 15. For example, the
					// third template 0x00280402 with i = 3 gives 0x00280432.
					ImGearDICOMMetadataDictRecord addRecord = new ImGearDICOMMetadataDictRecord((arrRecorder0004[j].Tag | (i << 4)), 
						arrRecorder0004[j].Name, arrRecorder0004[j].ValueRepresentation, 
						arrRecorder0004[j].MaxMultiplicity);
					// After this loop, 4 * 15 = 60 more slots are filled.
					m_arrMetadataDict[iIndex++] = addRecord;
				}
			}


			// 0x00 - 0xf0
			for (int i = 0; i < 16; i++)
			{
				// Includes i = 0, which reproduces each template tag as is.
				for (int j = 0; j < arrRecorder0008.Length; j++)
				{
					// For example, 0x00280804 with i = 15 gives 0x002808F4, and 0x00280808 with i
					// = 1 gives 0x00280818. The OR keeps the template's low nibble.
					ImGearDICOMMetadataDictRecord addRecord = new ImGearDICOMMetadataDictRecord((arrRecorder0008[j].Tag | (i << 4)), 
						arrRecorder0008[j].Name, arrRecorder0008[j].ValueRepresentation, 
						arrRecorder0008[j].MaxMultiplicity);
					// After this loop, 5 * 16 = 80 more slots are filled.
					m_arrMetadataDict[iIndex++] = addRecord;
				}
			}


			// every element in this group with every tag
			for (int i = 0; i < 4096; i++)
			{
				// The outer counter reaches 4095, so i << 4 peaks at 0xFFF0 and never spills into
				// the group half of the tag.
				for (int j = 0; j < arrRecorder0010.Length; j++)
				{
					// Only the combination i = 0, j = 0 is skipped, so 0x10000000 itself is left
					// out while 0x10000001 to 0x10000005 are still added at i = 0. That single
					// skip is the - 1 in the array size.
					if ((i != 0) || (j != 0))
					{
						// For example, template 0x10000003 with i = 0x123 gives 0x10000003 |
						// 0x1230 = 0x10001233.
						ImGearDICOMMetadataDictRecord addRecord = new ImGearDICOMMetadataDictRecord((arrRecorder0010[j].Tag | (i << 4)), arrRecorder0010[j].Name, arrRecorder0010[j].ValueRepresentation, arrRecorder0010[j].MaxMultiplicity);
						// After this loop, 6 * 4096 - 1 = 24575 more slots are filled.
						m_arrMetadataDict[iIndex++] = addRecord;
					}
				}
			}


			// An offset of 1 is used as no data should be handled in the first element of a group.
			for (int i = 1; i <= 0xffff; i++)
			{
				// The template's element part is zero, so OR places i directly in it. For example,
				// i = 0x1234 gives 0x10101234.
				ImGearDICOMMetadataDictRecord addRecord = new ImGearDICOMMetadataDictRecord((arrRecorder001E[0].Tag | i), arrRecorder001E[0].Name, arrRecorder001E[0].ValueRepresentation, arrRecorder001E[0].MaxMultiplicity);
				// After this loop, 65535 more slots are filled.
				m_arrMetadataDict[iIndex++] = addRecord;
			}


			// Passes 0x100 to match the 256 factor used when sizing the array. Any other count
			// would under-fill the array or run past its end.
			AddTwo5000sData(arrRecorder5000, 0x100, ref iIndex);

			// Continues at the slot where the previous call stopped, because iIndex is passed by
			// reference.
			AddTwo5000sData(arrTwo6000sDictList, 0x100, ref iIndex);
		
			// Last writer. After this call iIndex should equal m_arrMetadataDict.Length, so every
			// slot holds a record.
			AddTwo5000sData(arrTwo7F0000sDictList, 0x100, ref iIndex);


		}

		/// <summary>
		/// Writes nCount * aDictList.Length records starting at iIndex and advances the caller's
		/// index past them. Copy i of each template keeps the element part and adds i to the group
		/// by adding 65536 * i. For example, 0x50000010 at i = 2 becomes 0x50020010. Addition
		/// behaves like ORing into the group here only because the templates' group low bytes are
		/// zero and i stays below 256; a larger nCount would carry into higher group bits.
		/// </summary>
		private void AddTwo5000sData( ImGearDICOMMetadataDictRecord[] aDictList, int nCount, ref int iIndex)
		{
			// Outer loop over group offsets, so each block of aDictList.Length consecutive slots
			// shares one group.
			for (int i = 0; i < nCount; i++)
			{
				// With an empty aDictList nothing is written and iIndex is left unchanged.
				for (int j = 0; j < aDictList.Length; j++)
				{
					// 65536 is 1 << 16, so this shifts i into the upper half of the tag, where the
					// group number sits.
					ImGearDICOMMetadataDictRecord addRecord = new ImGearDICOMMetadataDictRecord((aDictList[j].Tag + (65536 * i)), 
						                                     aDictList[j].Name, 
															 aDictList[j].ValueRepresentation, 
															 aDictList[j].MaxMultiplicity);

					// Throws IndexOutOfRangeException if the array size formula undercounts these
					// writes.
					m_arrMetadataDict[iIndex++] = addRecord;
				}
			}
		}

		#region ... Overwrite functions ...

		/// <summary>
		/// Get data record by index in the list
		/// </summary>
		/// <param name="nIndex">Data record index</param>
		/// <returns>Data record object</returns>
		protected override IImGearMetadataDictRecord GetAt(int nIndex)
		{
			// No bounds check: an index outside 0 to GetCount() - 1 throws
			// IndexOutOfRangeException.
			return m_arrMetadataDict[nIndex];
		}

		/// <summary>
		/// Get data record count
		/// </summary>
		/// <returns></returns>
		protected override int GetCount()
		{
			// Reports the allocated length, not the number of slots written. The two only agree
			// while the constructor's size formula matches its loops exactly.
			return m_arrMetadataDict.Length;
		}

		#endregion


		/// <summary>
		/// Retrieve DICOM data record by tag
		/// </summary>
		/// <param name="nTag">Data record tag</param>
		/// <returns>ImGearDicomMetadataDictRecord object</returns>
		new public ImGearDICOMMetadataDictRecord GetRecordByTag(int nTag)
		{
			// The base lookup may return null or a record of another IImGearMetadataDictRecord
			// type; both cases are handled by the test below.
			IImGearMetadataDictRecord record = base.Lookup(nTag);
			// The is test is false for null as well, so a tag that is not found and a non-DICOM
			// record both take the else branch. That branch builds a new record on every call with
			// multiplicity 0, and nothing is added to m_arrMetadataDict.
			if(record is ImGearDICOMMetadataDictRecord)
				return (ImGearDICOMMetadataDictRecord) record;
			else
				return new ImGearDICOMMetadataDictRecord(nTag, TR.load("ImGearDICOMTags.UnknownTag"/*NOXLATE*/), ImGearDICOMValueRepresentations.ApplicationEntity, 0);
		}


	}

}
