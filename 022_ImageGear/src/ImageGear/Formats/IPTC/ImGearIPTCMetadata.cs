/*
 * Exposes IPTC metadata as typed properties over a metadata tree whose children are numbered
 * records; records 1, 2, 3, 7 and 9 are used here. Each getter finds its record with Record and
 * returns null when that record is missing. Each setter first calls AddRecordNode for a non-null
 * value, so a record node is created only on first write, and then stores the dataset under that
 * record's tag. Datasets are held as strings, string arrays, ushort or uint arrays, or raw bytes.
 * The translation helpers at the end convert between those stored forms and the typed structs and
 * enums, taking the first element of an array on read and wrapping a scalar in a one-element array
 * on write.
 */
using System;
using System.Text;
using ImageGear.Core;

namespace ImageGear.Formats.IPTC
{
	/// <summary>
	/// The Element that Record and AddRecordNode work on comes from the base class, and every
	/// record node is looked up in or added to its Children.
	/// </summary>
	public class ImGearIPTCMetadata : ImGearFormatMetadata
	{
		/// <summary>
		/// Builds a new tree tagged with the simplified IPTC format, with the all-tags enum value
		/// converted to int as its second argument.
		/// </summary>
		public ImGearIPTCMetadata()
			: base(new ImGearMetadataTree(
				ImGearMetadataFormats.ImGearFormatIPTCSimplified,
				Convert.ToInt32(ImGearIPTCTags.ImGearIPTCTagsAll)))
		{
		}

		/// <summary>
		/// Wraps a tree handed in from inside the assembly instead of building a new one; all
		/// properties then read and write through that tree.
		/// </summary>
		internal ImGearIPTCMetadata(ImGearMetadataTree m)
			: base(m)
		{
		}
		
		/// <summary>
		/// Record 1 dataset held as a ushort array: the getter returns only the first element, and
		/// the setter stores the value as a one-element array.
		/// </summary>
		public ushort? ModelVersion
		{
			get
			{
				// Record returns null while record 1 has not been created, which makes the getter
				// return null instead of reaching GetUInt16Array.
				ImGearMetadataTree rec1 = Record(1);
				if (rec1 != null)
					return ToUInt16(rec1.GetUInt16Array(ImGearIPTCRecord1EnvDatasetTags.ModelVersion));
				return null;
			}
			set
			{
				// Only a non-null value creates record 1; assigning null when the record is
				// missing does nothing, because Record then returns null and the store below is
				// skipped.
				if (value != null)
					AddRecordNode(1);
				// Looked up again after AddRecordNode so that a node created just above is found.
				ImGearMetadataTree rec1 = Record(1);
				// When record 1 already exists, a null value still reaches SetUInt16Array, as a
				// null array, since FromUInt16 maps null to null.
				if (rec1 != null)
					rec1.SetUInt16Array(ImGearMetadataFormats.ImGearFormatIPTCEnvelopeData,
						ImGearIPTCRecord1EnvDatasetTags.ModelVersion,
						FromUInt16((ushort?)value));
			}
		}
	
		/// <summary>
		/// Repeatable record 1 dataset, read and written as a whole string array with no
		/// conversion; element count and order are passed on as they are.
		/// </summary>
		public string[] Destination
		{
			get
			{
				ImGearMetadataTree rec1 = Record(1);
				if (rec1 != null)
					return rec1.GetStringArray(ImGearIPTCRecord1EnvDatasetTags.Destination);
				return null;
			}
			set
			{
				if (value != null)
					AddRecordNode(1);
				ImGearMetadataTree rec1 = Record(1);
				if (rec1 != null)
					rec1.SetStringArray(ImGearMetadataFormats.ImGearFormatIPTCEnvelopeData,
						ImGearIPTCRecord1EnvDatasetTags.Destination,
						value);
			}
		}
		
		/// <summary>
		/// Stored as a ushort and cast to ImGearIPTCFileFormatID; the cast does not check that the
		/// number names a defined member, so any stored number comes back as an enum value.
		/// </summary>
		public ImGearIPTCFileFormatID? FileFormat
		{
			get
			{
				ImGearMetadataTree rec1 = Record(1);
				if (rec1 != null)
				{
					// A missing dataset or an empty array gives null here, and the check below
					// turns that into a null result instead of a cast.
					ushort? uint16 = ToUInt16(rec1.GetUInt16Array(ImGearIPTCRecord1EnvDatasetTags.FileFormat));
					if (uint16 != null)
						return (ImGearIPTCFileFormatID)uint16;
					return null;
				}
				return null;
			}
			set
			{
				if (value != null)
					AddRecordNode(1);
				ImGearMetadataTree rec1 = Record(1);
				if (rec1 != null)
				{
					// A null value becomes a null array; a non-null one is stored as its
					// underlying number, e.g. a member whose value is 3 is written as {3}.
					rec1.SetUInt16Array(ImGearMetadataFormats.ImGearFormatIPTCEnvelopeData,
						ImGearIPTCRecord1EnvDatasetTags.FileFormat,
						FromUInt16(value!=null ? (ushort?)value : null));
				}
			}
		}
		
		/// <summary>
		/// Record 1 version number kept with the same first-element ushort handling as
		/// ModelVersion.
		/// </summary>
		public ushort? FileFormatVersion
		{
			get
			{
				ImGearMetadataTree rec1 = Record(1);
				if (rec1 != null)
					return ToUInt16(rec1.GetUInt16Array(ImGearIPTCRecord1EnvDatasetTags.FileFormatVersion));
				return null;
			}
			set
			{
				if (value != null)
					AddRecordNode(1);
				ImGearMetadataTree rec1 = Record(1);
				if (rec1 != null)
					rec1.SetUInt16Array(ImGearMetadataFormats.ImGearFormatIPTCEnvelopeData,
						ImGearIPTCRecord1EnvDatasetTags.FileFormatVersion,
						FromUInt16((ushort?)value));
			}
		}
		
		/// <summary>
		/// Single string dataset in record 1, passed through unchanged in both directions.
		/// </summary>
		public string ServiceIdentifier
		{
			get
			{
				ImGearMetadataTree rec1 = Record(1);
				if (rec1 != null)
					return rec1.GetString(ImGearIPTCRecord1EnvDatasetTags.ServiceIdentifier);
				return null;
			}
			set
			{
				if (value != null)
					AddRecordNode(1);
				ImGearMetadataTree rec1 = Record(1);
				if (rec1 != null)
					rec1.SetString(ImGearMetadataFormats.ImGearFormatIPTCEnvelopeData,
						ImGearIPTCRecord1EnvDatasetTags.ServiceIdentifier,
						value);
			}
		}

		/// <summary>
		/// Kept as a plain string in record 1; no numeric parsing or range check is done here.
		/// </summary>
		public string EnvelopeNumber
		{
			get
			{
				ImGearMetadataTree rec1 = Record(1);
				if (rec1 != null)
					return rec1.GetString(ImGearIPTCRecord1EnvDatasetTags.EnvelopeNumber);
				return null;
			}
			set
			{
				if (value != null)
					AddRecordNode(1);
				ImGearMetadataTree rec1 = Record(1);
				if (rec1 != null)
					rec1.SetString(ImGearMetadataFormats.ImGearFormatIPTCEnvelopeData,
						ImGearIPTCRecord1EnvDatasetTags.EnvelopeNumber,
						value);
			}
		}

		/// <summary>
		/// Repeatable string dataset in record 1; an empty array is passed on as is and, being
		/// non-null, still creates the record.
		/// </summary>
		public string[] ProductID
		{
			get
			{
				ImGearMetadataTree rec1 = Record(1);
				if (rec1 != null)
					return rec1.GetStringArray(ImGearIPTCRecord1EnvDatasetTags.ProductID);
				return null;
			}
			set
			{
				if (value != null)
					AddRecordNode(1);
				ImGearMetadataTree rec1 = Record(1);
				if (rec1 != null)
					rec1.SetStringArray(ImGearMetadataFormats.ImGearFormatIPTCEnvelopeData,
						ImGearIPTCRecord1EnvDatasetTags.ProductID,
						value);
			}
		}
		
		/// <summary>
		/// A plain string; this class does not restrict it to any set of characters.
		/// </summary>
		public string EnvelopePriority
		{
			get
			{
				ImGearMetadataTree rec1 = Record(1);
				if (rec1 != null)
					return rec1.GetString(ImGearIPTCRecord1EnvDatasetTags.EnvelopePriority);
				return null;
			}
			set
			{
				if (value != null)
					AddRecordNode(1);
				ImGearMetadataTree rec1 = Record(1);
				if (rec1 != null)
					rec1.SetString(ImGearMetadataFormats.ImGearFormatIPTCEnvelopeData,
						ImGearIPTCRecord1EnvDatasetTags.EnvelopePriority,
						value);
			}
		}

		/// <summary>
		/// Kept as the raw string in record 1; no date parsing or format check happens in this
		/// class.
		/// </summary>
		public string DateSent
		{
			get
			{
				ImGearMetadataTree rec1 = Record(1);
				if (rec1 != null)
					return rec1.GetString(ImGearIPTCRecord1EnvDatasetTags.DateSent);
				return null;
			}
			set
			{
				if (value != null)
					AddRecordNode(1);
				ImGearMetadataTree rec1 = Record(1);
				if (rec1 != null)
					rec1.SetString(ImGearMetadataFormats.ImGearFormatIPTCEnvelopeData,
						ImGearIPTCRecord1EnvDatasetTags.DateSent,
						value);
			}
		}
        
		/// <summary>
		/// Raw string in record 1, handled like DateSent with no time parsing.
		/// </summary>
		public string TimeSent
		{
			get
			{
				ImGearMetadataTree rec1 = Record(1);
				if (rec1 != null)
					return rec1.GetString(ImGearIPTCRecord1EnvDatasetTags.TimeSent);
				return null;
			}
			set
			{
				if (value != null)
					AddRecordNode(1);
				ImGearMetadataTree rec1 = Record(1);
				if (rec1 != null)
					rec1.SetString(ImGearMetadataFormats.ImGearFormatIPTCEnvelopeData,
							ImGearIPTCRecord1EnvDatasetTags.TimeSent,
							value);
			}
		}

		/// <summary>
		/// Returned exactly as stored; nothing in this class uses it when reading or writing the
		/// other string datasets.
		/// </summary>
		public string CodedCharacterSet
		{
			get
			{
				ImGearMetadataTree rec1 = Record(1);
				if (rec1 != null)
					return rec1.GetString(ImGearIPTCRecord1EnvDatasetTags.CodedCharacterSet);
				return null;
			}
			set
			{
				if (value != null)
					AddRecordNode(1);
				ImGearMetadataTree rec1 = Record(1);
				if (rec1 != null)
					rec1.SetString(ImGearMetadataFormats.ImGearFormatIPTCEnvelopeData,
							ImGearIPTCRecord1EnvDatasetTags.CodedCharacterSet,
							value);
			}
		}

		/// <summary>
		/// Stored as one colon-separated string: ToUNO parses it on read and returns null for any
		/// string that fails its checks, and FromUNO joins the four fields on write.
		/// </summary>
		public ImGearIPTCUNO? UNO
		{
			get
			{
				ImGearMetadataTree rec1 = Record(1);
				if (rec1 != null)
					return ToUNO(rec1.GetString(ImGearIPTCRecord1EnvDatasetTags.UNO));
				return null;
			}
			set
			{
				if (value != null)
					AddRecordNode(1);
				ImGearMetadataTree rec1 = Record(1);
				if (rec1 != null)
					rec1.SetString(ImGearMetadataFormats.ImGearFormatIPTCEnvelopeData,
						ImGearIPTCRecord1EnvDatasetTags.UNO,
						FromUNO(value));
			}
		}
		/// <summary>
		/// First-element ushort dataset in record 1, handled like ModelVersion.
		/// </summary>
		public ushort? ARMIdentifier
		{
			get
			{
				ImGearMetadataTree rec1 = Record(1);
				if (rec1 != null)
					return ToUInt16(rec1.GetUInt16Array(ImGearIPTCRecord1EnvDatasetTags.ARMIdentifier));
				return null;
			}
			set
			{
				if (value != null)
					AddRecordNode(1);
				ImGearMetadataTree rec1 = Record(1);
				if (rec1 != null)
					rec1.SetUInt16Array(ImGearMetadataFormats.ImGearFormatIPTCEnvelopeData,
						ImGearIPTCRecord1EnvDatasetTags.ARMIdentifier,
						FromUInt16((ushort?)value));
			}
		}

		/// <summary>
		/// First-element ushort dataset in record 1 stored next to ARMIdentifier; the two are set
		/// independently and neither setter touches the other.
		/// </summary>
		public ushort? ARMVersion
		{
			get
			{
				ImGearMetadataTree rec1 = Record(1);
				if (rec1 != null)
					return ToUInt16(rec1.GetUInt16Array(ImGearIPTCRecord1EnvDatasetTags.ARMVersion));
				return null;
			}
			set
			{
				if (value != null)
					AddRecordNode(1);
				ImGearMetadataTree rec1 = Record(1);
				if (rec1 != null)
					rec1.SetUInt16Array(ImGearMetadataFormats.ImGearFormatIPTCEnvelopeData,
						ImGearIPTCRecord1EnvDatasetTags.ARMVersion,
						FromUInt16((ushort?)value));
			}
		}

		/// <summary>
		/// First record 2 property; from here on the setters create record 2 when needed and store
		/// with the object data format.
		/// </summary>
		public ushort? Record2Version
		{
			get
			{
				ImGearMetadataTree rec2 = Record(2);
				if (rec2 != null)
					return ToUInt16(rec2.GetUInt16Array(ImGearIPTCRecord2AppDatasetTags.Record2Version));
				return null;
			}
			set
			{
				if (value != null)
					AddRecordNode(2);
				ImGearMetadataTree rec2 = Record(2);
				if (rec2 != null)
					rec2.SetUInt16Array(ImGearMetadataFormats.ImGearFormatIPTCObjectData,
						ImGearIPTCRecord2AppDatasetTags.Record2Version,
						FromUInt16((ushort?)value));
			}
		}

		/// <summary>
		/// Text is parsed by ImGearIPTCObjectTypeReference.Parse on read and rebuilt from the
		/// struct's ToString on write, so the stored form is whatever that ToString produces.
		/// </summary>
		public ImGearIPTCObjectTypeReference? ObjectTypeReference
		{
			get
			{
				ImGearMetadataTree rec2 = Record(2);
				if (rec2 != null)
					return ToObjectTypeReference(rec2.GetString(ImGearIPTCRecord2AppDatasetTags.ObjectTypeReference));
				return null;
			}
			set
			{
				if (value != null)
					AddRecordNode(2);
				ImGearMetadataTree rec2 = Record(2);
				if (rec2 != null)
					rec2.SetString(ImGearMetadataFormats.ImGearFormatIPTCObjectData,
						ImGearIPTCRecord2AppDatasetTags.ObjectTypeReference,
						FromObjectTypeReference(value));
			}
		}

		/// <summary>
		/// Each string in the stored array is parsed on its own into one struct, so the returned
		/// array has as many entries as the stored one.
		/// </summary>
		public ImGearIPTCObjectAttributeReference[] ObjectAttributeReference
		{
			get
			{
				ImGearMetadataTree rec2 = Record(2);
				if (rec2 != null)
					return ToObjectAttributeReference(rec2.GetStringArray(ImGearIPTCRecord2AppDatasetTags.ObjectAttributeReference));
				return null;
			}
			set
			{
				if (value != null)
					AddRecordNode(2);
				ImGearMetadataTree rec2 = Record(2);
				if (rec2 != null)
					rec2.SetStringArray(ImGearMetadataFormats.ImGearFormatIPTCObjectData,
						ImGearIPTCRecord2AppDatasetTags.ObjectAttributeReference,
						FromObjectAttributeReference(value));
			}
		}

        /// <summary>
        /// Single string dataset in record 2, passed through without conversion.
        /// </summary>
        public string ObjectName
        {
            get
			{
				ImGearMetadataTree rec2 = Record(2);
				if (rec2 != null)
					return rec2.GetString(ImGearIPTCRecord2AppDatasetTags.ObjectName);
				return null;
			}
			set
			{
				if (value != null)
					AddRecordNode(2);
				ImGearMetadataTree rec2 = Record(2);
                if (rec2 != null)
					rec2.SetString(ImGearMetadataFormats.ImGearFormatIPTCObjectData,
						ImGearIPTCRecord2AppDatasetTags.ObjectName,
						value);
			}
        }

        /// <summary>
        /// Plain string in record 2; no list of allowed values is checked here.
        /// </summary>
        public string EditStatus
        {
            get
			{
				ImGearMetadataTree rec2 = Record(2);
				if (rec2 != null)
					return rec2.GetString(ImGearIPTCRecord2AppDatasetTags.EditStatus);
				return null;
			}
			set
			{
				if (value != null)
					AddRecordNode(2);
				ImGearMetadataTree rec2 = Record(2);
                if (rec2 != null)
					rec2.SetString(ImGearMetadataFormats.ImGearFormatIPTCObjectData,
						ImGearIPTCRecord2AppDatasetTags.EditStatus,
						value);
			}
        }

		/// <summary>
		/// Plain string in record 2, stored as given.
		/// </summary>
		public string EditorialUpdate
		{
			get
			{
				ImGearMetadataTree rec2 = Record(2);
				if (rec2 != null)
					return rec2.GetString(ImGearIPTCRecord2AppDatasetTags.EditorialUpdate);
				return null;
			}
			set
			{
				if (value != null)
					AddRecordNode(2);
				ImGearMetadataTree rec2 = Record(2);
				if (rec2 != null)
					rec2.SetString(ImGearMetadataFormats.ImGearFormatIPTCObjectData,
						ImGearIPTCRecord2AppDatasetTags.EditorialUpdate,
						value);
			}
		}

		/// <summary>
		/// Kept as a string, not a number, so nothing here checks that it holds a single digit or
		/// any range.
		/// </summary>
		public string Urgency
		{
			get
			{
				ImGearMetadataTree rec2 = Record(2);
				if (rec2 != null)
					return rec2.GetString(ImGearIPTCRecord2AppDatasetTags.Urgency);
				return null;
			}
			set
			{
				if (value != null)
					AddRecordNode(2);
				ImGearMetadataTree rec2 = Record(2);
				if (rec2 != null)
					rec2.SetString(ImGearMetadataFormats.ImGearFormatIPTCObjectData,
						ImGearIPTCRecord2AppDatasetTags.Urgency,
						value);
			}
		}

		/// <summary>
		/// Converted element by element through ImGearIPTCSubjectReference.Parse on read and
		/// ToString on write; the array length is kept both ways.
		/// </summary>
		public ImGearIPTCSubjectReference[] SubjectReference
		{
			get
			{
				ImGearMetadataTree rec2 = Record(2);
				if (rec2 != null)
					return ToSubjectReference(rec2.GetStringArray(ImGearIPTCRecord2AppDatasetTags.SubjectReference));
				return null;
			}
			set
			{
				if (value != null)
					AddRecordNode(2);
				ImGearMetadataTree rec2 = Record(2);
				if (rec2 != null)
					rec2.SetStringArray(ImGearMetadataFormats.ImGearFormatIPTCObjectData,
						ImGearIPTCRecord2AppDatasetTags.SubjectReference,
						FromSubjectReference(value));
			}
		}
		
		/// <summary>
		/// Single string in record 2 with no length or character check in this class.
		/// </summary>
		public string Category
		{
			get
			{
				ImGearMetadataTree rec2 = Record(2);
				if (rec2 != null)
					return rec2.GetString(ImGearIPTCRecord2AppDatasetTags.Category);
				return null;
			}
			set
			{
				if (value != null)
					AddRecordNode(2);
				ImGearMetadataTree rec2 = Record(2);
				if (rec2 != null)
					rec2.SetString(ImGearMetadataFormats.ImGearFormatIPTCObjectData,
						ImGearIPTCRecord2AppDatasetTags.Category,
						value);
			}
		}

		/// <summary>
		/// Repeatable string dataset; the whole array is replaced on each assignment, not appended
		/// to.
		/// </summary>
		public string[] SupplementalCategory
		{
			get
			{
				ImGearMetadataTree rec2 = Record(2);
				if (rec2 != null)
					return rec2.GetStringArray(ImGearIPTCRecord2AppDatasetTags.SupplementalCategory);
				return null;
			}
			set
			{
				if (value != null)
					AddRecordNode(2);
				ImGearMetadataTree rec2 = Record(2);
				if (rec2 != null)
					rec2.SetStringArray(ImGearMetadataFormats.ImGearFormatIPTCObjectData,
						ImGearIPTCRecord2AppDatasetTags.SupplementalCategory,
						value);
			}
		}

		/// <summary>
		/// Plain string in record 2, passed through unchanged.
		/// </summary>
		public string FixtureIdentifier
		{
			get
			{
				ImGearMetadataTree rec2 = Record(2);
				if (rec2 != null)
					return rec2.GetString(ImGearIPTCRecord2AppDatasetTags.FixtureIdentifier);
				return null;
			}
			set
			{
				if (value != null)
					AddRecordNode(2);
				ImGearMetadataTree rec2 = Record(2);
				if (rec2 != null)
					rec2.SetString(ImGearMetadataFormats.ImGearFormatIPTCObjectData,
						ImGearIPTCRecord2AppDatasetTags.FixtureIdentifier,
						value);
			}
		}

		/// <summary>
		/// Repeatable string dataset; assigning a new array replaces the previous keywords as a
		/// whole, and null with an existing record passes null to SetStringArray.
		/// </summary>
		public string[] Keywords
		{
			get
			{
				ImGearMetadataTree rec2 = Record(2);
				if (rec2 != null)
					return rec2.GetStringArray(ImGearIPTCRecord2AppDatasetTags.Keywords);
				return null;
			}
			set
			{
				if (value != null)
					AddRecordNode(2);
				ImGearMetadataTree rec2 = Record(2);
				if (rec2 != null)
					rec2.SetStringArray(ImGearMetadataFormats.ImGearFormatIPTCObjectData,
						ImGearIPTCRecord2AppDatasetTags.Keywords,
						value);
			}
		}

		/// <summary>
		/// Array of code strings in record 2, kept separate from ContentLocationName; the two
		/// arrays are not kept in step by this class.
		/// </summary>
		public string[] ContentLocationCode
		{
			get
			{
				ImGearMetadataTree rec2 = Record(2);
				if (rec2 != null)
					return rec2.GetStringArray(ImGearIPTCRecord2AppDatasetTags.ContentLocationCode);
				return null;
			}
			set
			{
				if (value != null)
					AddRecordNode(2);
				ImGearMetadataTree rec2 = Record(2);
				if (rec2 != null)
					rec2.SetStringArray(ImGearMetadataFormats.ImGearFormatIPTCObjectData,
						ImGearIPTCRecord2AppDatasetTags.ContentLocationCode,
						value);
			}
		}

		/// <summary>
		/// Array of name strings in record 2, stored independently of ContentLocationCode.
		/// </summary>
		public string[] ContentLocationName
		{
			get
			{
				ImGearMetadataTree rec2 = Record(2);
				if (rec2 != null)
					return rec2.GetStringArray(ImGearIPTCRecord2AppDatasetTags.ContentLocationName);
				return null;
			}
			set
			{
				if (value != null)
					AddRecordNode(2);
				ImGearMetadataTree rec2 = Record(2);
				if (rec2 != null)
					rec2.SetStringArray(ImGearMetadataFormats.ImGearFormatIPTCObjectData,
						ImGearIPTCRecord2AppDatasetTags.ContentLocationName,
						value);
			}
		}

		/// <summary>
		/// Raw date text in record 2; no parsing or validation is done.
		/// </summary>
		public string ReleaseDate
		{
			get
			{
				ImGearMetadataTree rec2 = Record(2);
				if (rec2 != null)
					return rec2.GetString(ImGearIPTCRecord2AppDatasetTags.ReleaseDate);
				return null;
			}
			set
			{
				if (value != null)
					AddRecordNode(2);
				ImGearMetadataTree rec2 = Record(2);
				if (rec2 != null)
					rec2.SetString(ImGearMetadataFormats.ImGearFormatIPTCObjectData,
						ImGearIPTCRecord2AppDatasetTags.ReleaseDate,
						value);
			}
		}

		/// <summary>
		/// Raw time text in record 2, stored independently of ReleaseDate.
		/// </summary>
		public string ReleaseTime
		{
			get
			{
				ImGearMetadataTree rec2 = Record(2);
				if (rec2 != null)
					return rec2.GetString(ImGearIPTCRecord2AppDatasetTags.ReleaseTime);
				return null;
			}
			set
			{
				if (value != null)
					AddRecordNode(2);
				ImGearMetadataTree rec2 = Record(2);
				if (rec2 != null)
					rec2.SetString(ImGearMetadataFormats.ImGearFormatIPTCObjectData,
						ImGearIPTCRecord2AppDatasetTags.ReleaseTime,
						value);
			}
		}

		/// <summary>
		/// Raw date text in record 2, not compared with ReleaseDate or checked in any way.
		/// </summary>
		public string ExpirationDate
		{
			get
			{
				ImGearMetadataTree rec2 = Record(2);
				if (rec2 != null)
					return rec2.GetString(ImGearIPTCRecord2AppDatasetTags.ExpirationDate);
				return null;
			}
			set
			{
				if (value != null)
					AddRecordNode(2);
				ImGearMetadataTree rec2 = Record(2);
				if (rec2 != null)
					rec2.SetString(ImGearMetadataFormats.ImGearFormatIPTCObjectData,
						ImGearIPTCRecord2AppDatasetTags.ExpirationDate,
						value);
			}
		}

		/// <summary>
		/// Raw time text in record 2, stored as given.
		/// </summary>
		public string ExpirationTime
		{
			get
			{
				ImGearMetadataTree rec2 = Record(2);
				if (rec2 != null)
					return rec2.GetString(ImGearIPTCRecord2AppDatasetTags.ExpirationTime);
				return null;
			}
			set
			{
				if (value != null)
					AddRecordNode(2);
				ImGearMetadataTree rec2 = Record(2);
				if (rec2 != null)
					rec2.SetString(ImGearMetadataFormats.ImGearFormatIPTCObjectData,
						ImGearIPTCRecord2AppDatasetTags.ExpirationTime,
						value);
			}
		}

		/// <summary>
		/// Free text in record 2, passed through unchanged.
		/// </summary>
		public string SpecialInstructions
		{
			get
			{
				ImGearMetadataTree rec2 = Record(2);
				if (rec2 != null)
					return rec2.GetString(ImGearIPTCRecord2AppDatasetTags.SpecialInstructions);
				return null;
			}
			set
			{
				if (value != null)
					AddRecordNode(2);
				ImGearMetadataTree rec2 = Record(2);
				if (rec2 != null)
					rec2.SetString(ImGearMetadataFormats.ImGearFormatIPTCObjectData,
						ImGearIPTCRecord2AppDatasetTags.SpecialInstructions,
						value);
			}
		}

		/// <summary>
		/// Stored as a two-digit string: FromActionAdvised writes a member whose value is 2 as
		/// "02", and ToActionAdvised reads it back through Convert.ToInt32, which throws on
		/// non-numeric text.
		/// </summary>
		public ImGearIPTCActionAdvised? ActionAdvised
		{
			get
			{
				ImGearMetadataTree rec2 = Record(2);
				if (rec2 != null)
					return ToActionAdvised(rec2.GetString(ImGearIPTCRecord2AppDatasetTags.ActionAdvised));
				return null;
			}
			set
			{
				if (value != null)
					AddRecordNode(2);
				ImGearMetadataTree rec2 = Record(2);
				if (rec2 != null)
					rec2.SetString(ImGearMetadataFormats.ImGearFormatIPTCObjectData,
						ImGearIPTCRecord2AppDatasetTags.ActionAdvised,
						FromActionAdvised(value));
			}
		}

		/// <summary>
		/// Repeatable string dataset in record 2, stored as a whole array.
		/// </summary>
		public string[] ReferenceService
		{
			get
			{
				ImGearMetadataTree rec2 = Record(2);
				if (rec2 != null)
					return rec2.GetStringArray(ImGearIPTCRecord2AppDatasetTags.ReferenceService);
				return null;
			}
			set
			{
				if (value != null)
					AddRecordNode(2);
				ImGearMetadataTree rec2 = Record(2);
				if (rec2 != null)
					rec2.SetStringArray(ImGearMetadataFormats.ImGearFormatIPTCObjectData,
						ImGearIPTCRecord2AppDatasetTags.ReferenceService,
						value);
			}
		}

		/// <summary>
		/// Repeatable string dataset holding raw date text; elements are not parsed.
		/// </summary>
		public string[] ReferenceDate
		{
			get
			{
				ImGearMetadataTree rec2 = Record(2);
				if (rec2 != null)
					return rec2.GetStringArray(ImGearIPTCRecord2AppDatasetTags.ReferenceDate);
				return null;
			}
			set
			{
				if (value != null)
					AddRecordNode(2);
				ImGearMetadataTree rec2 = Record(2);
				if (rec2 != null)
					rec2.SetStringArray(ImGearMetadataFormats.ImGearFormatIPTCObjectData,
						ImGearIPTCRecord2AppDatasetTags.ReferenceDate,
						value);
			}
		}
		
		/// <summary>
		/// Repeatable string dataset in record 2; the three Reference arrays are stored separately
		/// and their lengths are not matched here.
		/// </summary>
		public string[] ReferenceNumber
		{
			get
			{
				ImGearMetadataTree rec2 = Record(2);
				if (rec2 != null)
					return rec2.GetStringArray(ImGearIPTCRecord2AppDatasetTags.ReferenceNumber);
				return null;
			}
			set
			{
				if (value != null)
					AddRecordNode(2);
				ImGearMetadataTree rec2 = Record(2);
				if (rec2 != null)
					rec2.SetStringArray(ImGearMetadataFormats.ImGearFormatIPTCObjectData,
						ImGearIPTCRecord2AppDatasetTags.ReferenceNumber,
						value);
			}
		}

		/// <summary>
		/// Raw date text in record 2, not parsed.
		/// </summary>
		public string DateCreated
		{
			get
			{
				ImGearMetadataTree rec2 = Record(2);
				if (rec2 != null)
					return rec2.GetString(ImGearIPTCRecord2AppDatasetTags.DateCreated);
				return null;
			}
			set
			{
				if (value != null)
					AddRecordNode(2);
				ImGearMetadataTree rec2 = Record(2);
				if (rec2 != null)
					rec2.SetString(ImGearMetadataFormats.ImGearFormatIPTCObjectData,
						ImGearIPTCRecord2AppDatasetTags.DateCreated,
						value);
			}
		}

		/// <summary>
		/// Raw time text in record 2, stored independently of DateCreated.
		/// </summary>
		public string TimeCreated
		{
			get
			{
				ImGearMetadataTree rec2 = Record(2);
				if (rec2 != null)
					return rec2.GetString(ImGearIPTCRecord2AppDatasetTags.TimeCreated);
				return null;
			}
			set
			{
				if (value != null)
					AddRecordNode(2);
				ImGearMetadataTree rec2 = Record(2);
				if (rec2 != null)
					rec2.SetString(ImGearMetadataFormats.ImGearFormatIPTCObjectData,
						ImGearIPTCRecord2AppDatasetTags.TimeCreated,
						value);
			}
		}

		/// <summary>
		/// Raw date text in record 2, passed through unchanged.
		/// </summary>
		public string DigitalCreationDate
		{
			get
			{
				ImGearMetadataTree rec2 = Record(2);
				if (rec2 != null)
					return rec2.GetString(ImGearIPTCRecord2AppDatasetTags.DigitalCreationDate);
				return null;
			}
			set
			{
				if (value != null)
					AddRecordNode(2);
				ImGearMetadataTree rec2 = Record(2);
				if (rec2 != null)
					rec2.SetString(ImGearMetadataFormats.ImGearFormatIPTCObjectData,
						ImGearIPTCRecord2AppDatasetTags.DigitalCreationDate,
						value);
			}
		}
		/// <summary>
		/// Raw time text in record 2, stored as given.
		/// </summary>
		public string DigitalCreationTime
		{
			get
			{
				ImGearMetadataTree rec2 = Record(2);
				if (rec2 != null)
					return rec2.GetString(ImGearIPTCRecord2AppDatasetTags.DigitalCreationTime);
				return null;
			}
			set
			{
				if (value != null)
					AddRecordNode(2);
				ImGearMetadataTree rec2 = Record(2);
				if (rec2 != null)
					rec2.SetString(ImGearMetadataFormats.ImGearFormatIPTCObjectData,
						ImGearIPTCRecord2AppDatasetTags.DigitalCreationTime,
						value);
			}
		}

		/// <summary>
		/// Plain string in record 2.
		/// </summary>
		public string OriginatingProgram
		{
			get
			{
				ImGearMetadataTree rec2 = Record(2);
				if (rec2 != null)
					return rec2.GetString(ImGearIPTCRecord2AppDatasetTags.OriginatingProgram);
				return null;
			}
			set
			{
				if (value != null)
					AddRecordNode(2);
				ImGearMetadataTree rec2 = Record(2);
				if (rec2 != null)
					rec2.SetString(ImGearMetadataFormats.ImGearFormatIPTCObjectData,
						ImGearIPTCRecord2AppDatasetTags.OriginatingProgram,
						value);
			}
		}

		/// <summary>
		/// Version kept as a string, so it is not parsed into numbers.
		/// </summary>
		public string ProgramVersion
		{
			get
			{
				ImGearMetadataTree rec2 = Record(2);
				if (rec2 != null)
					return rec2.GetString(ImGearIPTCRecord2AppDatasetTags.ProgramVersion);
				return null;
			}
			set
			{
				if (value != null)
					AddRecordNode(2);
				ImGearMetadataTree rec2 = Record(2);
				if (rec2 != null)
					rec2.SetString(ImGearMetadataFormats.ImGearFormatIPTCObjectData,
						ImGearIPTCRecord2AppDatasetTags.ProgramVersion,
						value);
			}
		}

		/// <summary>
		/// Stored as a single letter, Morning as "a", Evening as "p" and Both as "b"; other stored
		/// text reads back as null.
		/// </summary>
		public ImGearIPTCObjectCycle? ObjectCycle
		{
			get
			{
				ImGearMetadataTree rec2 = Record(2);
				if (rec2 != null)
					return ToObjectCycle(rec2.GetString(ImGearIPTCRecord2AppDatasetTags.ObjectCycle));
				return null;
			}
			set
			{
				if (value != null)
					AddRecordNode(2);
				ImGearMetadataTree rec2 = Record(2);
				if (rec2 != null)
					rec2.SetString(ImGearMetadataFormats.ImGearFormatIPTCObjectData,
						ImGearIPTCRecord2AppDatasetTags.ObjectCycle,
						FromObjectCycle(value));
			}
		}

		/// <summary>
		/// Repeatable string dataset; ByLine and ByLineTitle are separate arrays and nothing here
		/// pairs their entries.
		/// </summary>
		public string[] ByLine
		{
			get
			{
				ImGearMetadataTree rec2 = Record(2);
				if (rec2 != null)
					return rec2.GetStringArray(ImGearIPTCRecord2AppDatasetTags.ByLine);
				return null;
			}
			set
			{
				if (value != null)
					AddRecordNode(2);
				ImGearMetadataTree rec2 = Record(2);
				if (rec2 != null)
					rec2.SetStringArray(ImGearMetadataFormats.ImGearFormatIPTCObjectData,
						ImGearIPTCRecord2AppDatasetTags.ByLine,
						value);
			}
		}

		/// <summary>
		/// Repeatable string dataset, stored as a whole array.
		/// </summary>
		public string[] ByLineTitle
		{
			get
			{
				ImGearMetadataTree rec2 = Record(2);
				if (rec2 != null)
					return rec2.GetStringArray(ImGearIPTCRecord2AppDatasetTags.ByLineTitle);
				return null;
			}
			set
			{
				if (value != null)
					AddRecordNode(2);
				ImGearMetadataTree rec2 = Record(2);
				if (rec2 != null)
					rec2.SetStringArray(ImGearMetadataFormats.ImGearFormatIPTCObjectData,
						ImGearIPTCRecord2AppDatasetTags.ByLineTitle,
						value);
			}
		}

		/// <summary>
		/// Plain string in record 2.
		/// </summary>
		public string City
        {
            get
			{
				ImGearMetadataTree rec2 = Record(2);
				if (rec2 != null)
					return rec2.GetString(ImGearIPTCRecord2AppDatasetTags.City);
				return null;
			}
			set
			{
				if (value != null)
					AddRecordNode(2);
				ImGearMetadataTree rec2 = Record(2);
                if (rec2 != null)
					rec2.SetString(ImGearMetadataFormats.ImGearFormatIPTCObjectData,
						ImGearIPTCRecord2AppDatasetTags.City,
						value);
			}
        }

        /// <summary>
        /// Plain string in record 2, passed through unchanged.
        /// </summary>
        public string Sublocation
        {
            get
			{
				ImGearMetadataTree rec2 = Record(2);
				if (rec2 != null)
					return rec2.GetString(ImGearIPTCRecord2AppDatasetTags.Sublocation);
				return null;
			}
			set
			{
				if (value != null)
					AddRecordNode(2);
				ImGearMetadataTree rec2 = Record(2);
                if (rec2 != null)
					rec2.SetString(ImGearMetadataFormats.ImGearFormatIPTCObjectData,
						ImGearIPTCRecord2AppDatasetTags.Sublocation,
						value);
			}
        }

		/// <summary>
		/// Plain string in record 2 with no check against a list of regions.
		/// </summary>
		public string ProvinceState
        {
            get
			{
				ImGearMetadataTree rec2 = Record(2);
				if (rec2 != null)
					return rec2.GetString(ImGearIPTCRecord2AppDatasetTags.ProvinceState);
				return null;
			}
			set
			{
				if (value != null)
					AddRecordNode(2);
				ImGearMetadataTree rec2 = Record(2);
                if (rec2 != null)
					rec2.SetString(ImGearMetadataFormats.ImGearFormatIPTCObjectData,
						ImGearIPTCRecord2AppDatasetTags.ProvinceState,
						value);
			}
        }

		/// <summary>
		/// Stored as a string array even though it is read as a repeatable dataset; codes are not
		/// validated here.
		/// </summary>
		public string[] CountryPrimaryLocationCode
		{
			get
			{
				ImGearMetadataTree rec2 = Record(2);
				if (rec2 != null)
					return rec2.GetStringArray(ImGearIPTCRecord2AppDatasetTags.CountryPrimaryLocationCode);
				return null;
			}
			set
			{
				if (value != null)
					AddRecordNode(2);
				ImGearMetadataTree rec2 = Record(2);
				if (rec2 != null)
					rec2.SetStringArray(ImGearMetadataFormats.ImGearFormatIPTCObjectData,
						ImGearIPTCRecord2AppDatasetTags.CountryPrimaryLocationCode,
						value);
			}
		}

		/// <summary>
		/// String array in record 2, kept separately from CountryPrimaryLocationCode.
		/// </summary>
		public string[] CountryPrimaryLocationName
		{
			get
			{
				ImGearMetadataTree rec2 = Record(2);
				if (rec2 != null)
					return rec2.GetStringArray(ImGearIPTCRecord2AppDatasetTags.CountryPrimaryLocationName);
				return null;
			}
			set
			{
				if (value != null)
					AddRecordNode(2);
				ImGearMetadataTree rec2 = Record(2);
				if (rec2 != null)
					rec2.SetStringArray(ImGearMetadataFormats.ImGearFormatIPTCObjectData,
						ImGearIPTCRecord2AppDatasetTags.CountryPrimaryLocationName,
						value);
			}
		}

		/// <summary>
		/// Plain string in record 2.
		/// </summary>
		public string OriginalTransmissionReference
        {
            get
			{
				ImGearMetadataTree rec2 = Record(2);
				if (rec2 != null)
					return rec2.GetString(ImGearIPTCRecord2AppDatasetTags.OriginalTransmissionReference);
				return null;
			}
			set
			{
				if (value != null)
					AddRecordNode(2);
				ImGearMetadataTree rec2 = Record(2);
                if (rec2 != null)
					rec2.SetString(ImGearMetadataFormats.ImGearFormatIPTCObjectData,
						ImGearIPTCRecord2AppDatasetTags.OriginalTransmissionReference,
						value);
			}
        }

        /// <summary>
        /// Plain string in record 2; no length limit is applied in this class.
        /// </summary>
        public string Headline
        {
            get
			{
				ImGearMetadataTree rec2 = Record(2);
				if (rec2 != null)
					return rec2.GetString(ImGearIPTCRecord2AppDatasetTags.Headline);
				return null;
			}
			set
			{
				if (value != null)
					AddRecordNode(2);
                ImGearMetadataTree rec2 = Record(2);
				if (rec2 != null)
					rec2.SetString(ImGearMetadataFormats.ImGearFormatIPTCObjectData,
						ImGearIPTCRecord2AppDatasetTags.Headline,
						value);
			}
        }

        /// <summary>
        /// Plain string in record 2.
        /// </summary>
        public string Credit
        {
            get
			{
				ImGearMetadataTree rec2 = Record(2);
				if (rec2 != null)
					return rec2.GetString(ImGearIPTCRecord2AppDatasetTags.Credit);
				return null;
			}
			set
			{
				if (value != null)
					AddRecordNode(2);
                ImGearMetadataTree rec2 = Record(2);
				if (rec2 != null)
					rec2.SetString(ImGearMetadataFormats.ImGearFormatIPTCObjectData,
						ImGearIPTCRecord2AppDatasetTags.Credit,
						value);
			}
        }

        /// <summary>
        /// Plain string in record 2.
        /// </summary>
        public string Source
        {
            get
			{
				ImGearMetadataTree rec2 = Record(2);
				if (rec2 != null)
					return rec2.GetString(ImGearIPTCRecord2AppDatasetTags.Source);
				return null;
			}
			set
			{
				if (value != null)
					AddRecordNode(2);
				ImGearMetadataTree rec2 = Record(2);
				if (rec2 != null)
					rec2.SetString(ImGearMetadataFormats.ImGearFormatIPTCObjectData,
						ImGearIPTCRecord2AppDatasetTags.Source,
						value);
			}
        }

        /// <summary>
        /// Plain string in record 2, stored as given.
        /// </summary>
        public string CopyrightNotice
        {
            get
			{
				ImGearMetadataTree rec2 = Record(2);
				if (rec2 != null)
					return rec2.GetString(ImGearIPTCRecord2AppDatasetTags.CopyrightNotice);
				return null;
			}
			set
			{
				if (value != null)
					AddRecordNode(2);
                ImGearMetadataTree rec2 = Record(2);
				if (rec2 != null)
					rec2.SetString(ImGearMetadataFormats.ImGearFormatIPTCObjectData,
						ImGearIPTCRecord2AppDatasetTags.CopyrightNotice,
						value);
			}
        }

		/// <summary>
		/// Repeatable string dataset in record 2.
		/// </summary>
		public string[] Contact
		{
			get
			{
				ImGearMetadataTree rec2 = Record(2);
				if (rec2 != null)
					return rec2.GetStringArray(ImGearIPTCRecord2AppDatasetTags.Contact);
				return null;
			}
			set
			{
				if (value != null)
					AddRecordNode(2);
				ImGearMetadataTree rec2 = Record(2);
				if (rec2 != null)
					rec2.SetStringArray(ImGearMetadataFormats.ImGearFormatIPTCObjectData,
						ImGearIPTCRecord2AppDatasetTags.Contact,
						value);
			}
		}

        /// <summary>
        /// Single string in record 2, read and written under the Caption__Abstract tag.
        /// </summary>
        public string Caption_Abstract
        {
            get
			{
				ImGearMetadataTree rec2 = Record(2);
				if (rec2 != null)
					return rec2.GetString(ImGearIPTCRecord2AppDatasetTags.Caption__Abstract);
				return null;
			}
			set
			{
				if (value != null)
					AddRecordNode(2);
                ImGearMetadataTree rec2 = Record(2);
				if (rec2 != null)
					rec2.SetString(ImGearMetadataFormats.ImGearFormatIPTCObjectData,
						ImGearIPTCRecord2AppDatasetTags.Caption__Abstract,
						value);
			}
        }

		/// <summary>
		/// Repeatable string dataset in record 2, using the Writer__Editor tag.
		/// </summary>
		public string[] Writer_Editor
		{
			get
			{
				ImGearMetadataTree rec2 = Record(2);
				if (rec2 != null)
					return rec2.GetStringArray(ImGearIPTCRecord2AppDatasetTags.Writer__Editor);
				return null;
			}
			set
			{
				if (value != null)
					AddRecordNode(2);
				ImGearMetadataTree rec2 = Record(2);
				if (rec2 != null)
					rec2.SetStringArray(ImGearMetadataFormats.ImGearFormatIPTCObjectData,
						ImGearIPTCRecord2AppDatasetTags.Writer__Editor,
						value);
			}
		}

        /// <summary>
        /// Raw bytes stored and returned without conversion; only a non-null array creates record
        /// 2.
        /// </summary>
        public byte[] RasterizedCaption
        {
            get 
			{
				ImGearMetadataTree rec2 = Record(2);
				if (rec2 != null)
					return rec2.GetBinary(ImGearIPTCRecord2AppDatasetTags.RasterizedCaption);
				return null;
			}
			set
			{
				if (value != null)
					AddRecordNode(2);
                ImGearMetadataTree rec2 = Record(2);
				if (rec2 != null)
					rec2.SetBinary(ImGearMetadataFormats.ImGearFormatIPTCObjectData,
						ImGearIPTCRecord2AppDatasetTags.RasterizedCaption,
						value);
			}
        }

        /// <summary>
        /// Stored as a two-character code; ToImageType builds the struct and may adjust the
        /// component when the colour is TextOnly, so a read can differ from what was written.
        /// </summary>
        public ImGearIPTCImageType? ImageType
        {
            get
			{
				ImGearMetadataTree rec2 = Record(2);
				if (rec2 != null)
					return ToImageType(rec2.GetString(ImGearIPTCRecord2AppDatasetTags.ImageType));
				return null;
			}
			set
			{
				if (value != null)
					AddRecordNode(2);
                ImGearMetadataTree rec2 = Record(2);
				if (rec2 != null)
					rec2.SetString(ImGearMetadataFormats.ImGearFormatIPTCObjectData,
						ImGearIPTCRecord2AppDatasetTags.ImageType,
						FromImageType(value));
			}
        }

        /// <summary>
        /// Stored as one letter, "L", "P" or "S"; other stored text reads back as null.
        /// </summary>
        public ImGearIPTCImageOrientation? ImageOrientation
        {
            get
			{
				ImGearMetadataTree rec2 = Record(2);
				if (rec2 != null)
					return ToImageOrientation(rec2.GetString(ImGearIPTCRecord2AppDatasetTags.ImageOrientation));
				return null;
			}
			set
			{
				if (value != null)
					AddRecordNode(2);
                ImGearMetadataTree rec2 = Record(2);
				if (rec2 != null)
					rec2.SetString(ImGearMetadataFormats.ImGearFormatIPTCObjectData,
						ImGearIPTCRecord2AppDatasetTags.ImageOrientation,
						FromImageOrientation(value));
			}
        }

		/// <summary>
		/// Plain string in record 2, not checked against any list of language codes.
		/// </summary>
		public string LanguageIdentifier
		{
			get
			{
				ImGearMetadataTree rec2 = Record(2);
				if (rec2 != null)
					return rec2.GetString(ImGearIPTCRecord2AppDatasetTags.LanguageIdentifier);
				return null;
			}
			set
			{
				if (value != null)
					AddRecordNode(2);
				ImGearMetadataTree rec2 = Record(2);
				if (rec2 != null)
					rec2.SetString(ImGearMetadataFormats.ImGearFormatIPTCObjectData,
						ImGearIPTCRecord2AppDatasetTags.LanguageIdentifier,
						value);
			}
		}

		/// <summary>
		/// Stored as a two-character code of channel mode then content type, converted by
		/// ToAudioType and FromAudioType.
		/// </summary>
		public ImGearIPTCAudioType? AudioType
		{
			get
			{
				ImGearMetadataTree rec2 = Record(2);
				if (rec2 != null)
					return ToAudioType(rec2.GetString(ImGearIPTCRecord2AppDatasetTags.AudioType));
				return null;
			}
			set
			{
				if (value != null)
					AddRecordNode(2);
				ImGearMetadataTree rec2 = Record(2);
				if (rec2 != null)
					rec2.SetString(ImGearMetadataFormats.ImGearFormatIPTCObjectData,
						ImGearIPTCRecord2AppDatasetTags.AudioType,
						FromAudioType(value));
			}
		}

		/// <summary>
		/// Kept as a string, so the rate is not parsed into a number.
		/// </summary>
		public string AudioSamplingRate
		{
			get
			{
				ImGearMetadataTree rec2 = Record(2);
				if (rec2 != null)
					return rec2.GetString(ImGearIPTCRecord2AppDatasetTags.AudioSamplingRate);
				return null;
			}
			set
			{
				if (value != null)
					AddRecordNode(2);
				ImGearMetadataTree rec2 = Record(2);
				if (rec2 != null)
					rec2.SetString(ImGearMetadataFormats.ImGearFormatIPTCObjectData,
						ImGearIPTCRecord2AppDatasetTags.AudioSamplingRate,
						value);
			}
		}

		/// <summary>
		/// Kept as a string in record 2.
		/// </summary>
		public string AudioSamplingResolution
		{
			get
			{
				ImGearMetadataTree rec2 = Record(2);
				if (rec2 != null)
					return rec2.GetString(ImGearIPTCRecord2AppDatasetTags.AudioSamplingResolution);
				return null;
			}
			set
			{
				if (value != null)
					AddRecordNode(2);
				ImGearMetadataTree rec2 = Record(2);
				if (rec2 != null)
					rec2.SetString(ImGearMetadataFormats.ImGearFormatIPTCObjectData,
						ImGearIPTCRecord2AppDatasetTags.AudioSamplingResolution,
						value);
			}
		}

		/// <summary>
		/// Kept as a string; no time parsing is done.
		/// </summary>
		public string AudioDuration
		{
			get
			{
				ImGearMetadataTree rec2 = Record(2);
				if (rec2 != null)
					return rec2.GetString(ImGearIPTCRecord2AppDatasetTags.AudioDuration);
				return null;
			}
			set
			{
				if (value != null)
					AddRecordNode(2);
				ImGearMetadataTree rec2 = Record(2);
				if (rec2 != null)
					rec2.SetString(ImGearMetadataFormats.ImGearFormatIPTCObjectData,
						ImGearIPTCRecord2AppDatasetTags.AudioDuration,
						value);
			}
		}

		/// <summary>
		/// Free text in record 2.
		/// </summary>
		public string AudioOutcue
		{
			get
			{
				ImGearMetadataTree rec2 = Record(2);
				if (rec2 != null)
					return rec2.GetString(ImGearIPTCRecord2AppDatasetTags.AudioOutcue);
				return null;
			}
			set
			{
				if (value != null)
					AddRecordNode(2);
				ImGearMetadataTree rec2 = Record(2);
				if (rec2 != null)
					rec2.SetString(ImGearMetadataFormats.ImGearFormatIPTCObjectData,
						ImGearIPTCRecord2AppDatasetTags.AudioOutcue,
						value);
			}
		}

		/// <summary>
		/// Same ushort-to-enum handling as FileFormat, but kept in record 2 with the object data
		/// format.
		/// </summary>
		public ImGearIPTCFileFormatID? ObjectDataPreviewFileFormat
		{
			get
			{
				ImGearMetadataTree rec2 = Record(2);
				if (rec2 != null)
				{
					// An empty or missing array gives null here and stops the cast below.
					ushort? uint16 = ToUInt16(rec2.GetUInt16Array(ImGearIPTCRecord2AppDatasetTags.ObjectDataPreviewFileFormat));
					if (uint16 != null)
						return (ImGearIPTCFileFormatID)uint16;
					return null;
				}
				return null;
			}
			set
			{
				if (value != null)
					AddRecordNode(2);
				ImGearMetadataTree rec2 = Record(2);
				if (rec2 != null)
				{
					rec2.SetUInt16Array(ImGearMetadataFormats.ImGearFormatIPTCObjectData,
						ImGearIPTCRecord2AppDatasetTags.ObjectDataPreviewFileFormat,
						FromUInt16(value != null ? (ushort?)value : null));
				}
			}
		}

		/// <summary>
		/// First-element ushort dataset in record 2.
		/// </summary>
		public ushort? ObjectDataPreviewFileFormatVersion
		{
			get
			{
				ImGearMetadataTree rec2 = Record(2);
				if (rec2 != null)
					return ToUInt16(rec2.GetUInt16Array(ImGearIPTCRecord2AppDatasetTags.ObjectDataPreviewFileFormatVersion));
				return null;
			}
			set
			{
				if (value != null)
					AddRecordNode(2);
				ImGearMetadataTree rec2 = Record(2);
				if (rec2 != null)
					rec2.SetUInt16Array(ImGearMetadataFormats.ImGearFormatIPTCObjectData,
						ImGearIPTCRecord2AppDatasetTags.ObjectDataPreviewFileFormatVersion,
						FromUInt16((ushort?)value));
			}
		}

		/// <summary>
		/// Raw bytes in record 2, stored and returned as they are.
		/// </summary>
		public byte[] ObjectDataPreviewData
		{
			get 
			{
				ImGearMetadataTree rec2 = Record(2);
				if (rec2 != null)
					return rec2.GetBinary(ImGearIPTCRecord2AppDatasetTags.ObjectDataPreviewData);
				return null;
			}
			set
			{
				if (value != null)
					AddRecordNode(2);
                ImGearMetadataTree rec2 = Record(2);
				if (rec2 != null)
					rec2.SetBinary(ImGearMetadataFormats.ImGearFormatIPTCObjectData,
						ImGearIPTCRecord2AppDatasetTags.ObjectDataPreviewData,
						value);
			}
        }

		/// <summary>
		/// First record 3 property; from here the setters create record 3 when needed and store
		/// with the photo data format.
		/// </summary>
		public ushort? Record3Version
		{
			get
			{
				ImGearMetadataTree rec3 = Record(3);
				if (rec3 != null)
					return ToUInt16(rec3.GetUInt16Array(ImGearIPTCRecord3PhotoDatasetTags.Record3Version));
				return null;
			}
			set
			{
				if (value != null)
					AddRecordNode(3);
				ImGearMetadataTree rec3 = Record(3);
				if (rec3 != null)
					rec3.SetUInt16Array(ImGearMetadataFormats.ImGearFormatIPTCPhotoData,
						ImGearIPTCRecord3PhotoDatasetTags.Record3Version,
						FromUInt16((ushort?)value));
			}
		}

		/// <summary>
		/// Stored as raw bytes; ToPictureNumber reads them through their hex text, and
		/// FromPictureNumber builds that text from the struct's fields.
		/// </summary>
		public ImGearIPTCPictureNumber? PictureNumber
		{
			get
			{
				ImGearMetadataTree rec3 = Record(3);
				if (rec3 != null)
					return ToPictureNumber(rec3.GetBinary(ImGearIPTCRecord3PhotoDatasetTags.PictureNumber));
				return null;
			}
			set
			{
				if (value != null)
					AddRecordNode(3);
				ImGearMetadataTree rec3 = Record(3);
				if (rec3 != null)
					rec3.SetBinary(ImGearMetadataFormats.ImGearFormatIPTCPhotoData,
						ImGearIPTCRecord3PhotoDatasetTags.PictureNumber,
						FromPictureNumber(value));
			}
		}

		/// <summary>
		/// First-element ushort dataset in record 3, with no range check.
		/// </summary>
		public ushort? PixelsPerLine
		{
			get
			{
				ImGearMetadataTree rec3 = Record(3);
				if (rec3 != null)
					return ToUInt16(rec3.GetUInt16Array(ImGearIPTCRecord3PhotoDatasetTags.PixelsPerLine));
				return null;
			}
			set
			{
				if (value != null)
					AddRecordNode(3);
				ImGearMetadataTree rec3 = Record(3);
				if (rec3 != null)
					rec3.SetUInt16Array(ImGearMetadataFormats.ImGearFormatIPTCPhotoData,
						ImGearIPTCRecord3PhotoDatasetTags.PixelsPerLine,
						FromUInt16((ushort?)value));
			}
		}

		/// <summary>
		/// First-element ushort dataset in record 3.
		/// </summary>
		public ushort? NumberOfLines
		{
			get
			{
				ImGearMetadataTree rec3 = Record(3);
				if (rec3 != null)
					return ToUInt16(rec3.GetUInt16Array(ImGearIPTCRecord3PhotoDatasetTags.NumberOfLines));
				return null;
			}
			set
			{
				if (value != null)
					AddRecordNode(3);
				ImGearMetadataTree rec3 = Record(3);
				if (rec3 != null)
					rec3.SetUInt16Array(ImGearMetadataFormats.ImGearFormatIPTCPhotoData,
						ImGearIPTCRecord3PhotoDatasetTags.NumberOfLines,
						FromUInt16((ushort?)value));
			}
		}

		/// <summary>
		/// First-element ushort dataset in record 3.
		/// </summary>
		public ushort? PixelSizeInScanningDirection
		{
			get
			{
				ImGearMetadataTree rec3 = Record(3);
				if (rec3 != null)
					return ToUInt16(rec3.GetUInt16Array(ImGearIPTCRecord3PhotoDatasetTags.PixelSizeInScanningDirection));
				return null;
			}
			set
			{
				if (value != null)
					AddRecordNode(3);
				ImGearMetadataTree rec3 = Record(3);
				if (rec3 != null)
					rec3.SetUInt16Array(ImGearMetadataFormats.ImGearFormatIPTCPhotoData,
						ImGearIPTCRecord3PhotoDatasetTags.PixelSizeInScanningDirection,
						FromUInt16((ushort?)value));
			}
		}

		/// <summary>
		/// First-element ushort dataset in record 3, stored independently of
		/// PixelSizeInScanningDirection.
		/// </summary>
		public ushort? PixelSizePerpendicularToScanningDirection
		{
			get
			{
				ImGearMetadataTree rec3 = Record(3);
				if (rec3 != null)
					return ToUInt16(rec3.GetUInt16Array(ImGearIPTCRecord3PhotoDatasetTags.PixelSizePerpendicularToScanningDirection));
				return null;
			}
			set
			{
				if (value != null)
					AddRecordNode(3);
				ImGearMetadataTree rec3 = Record(3);
				if (rec3 != null)
					rec3.SetUInt16Array(ImGearMetadataFormats.ImGearFormatIPTCPhotoData,
						ImGearIPTCRecord3PhotoDatasetTags.PixelSizePerpendicularToScanningDirection,
						FromUInt16((ushort?)value));
			}
		}

		/// <summary>
		/// Stored as a single byte; the getter takes the first byte and casts it to the enum
		/// without checking that the value is defined.
		/// </summary>
		public ImGearIPTCSupplementType? SupplementType
		{
			get
			{
				ImGearMetadataTree rec3 = Record(3);
				if (rec3 != null)
				{
					byte? b = ToByte(rec3.GetBinary(ImGearIPTCRecord3PhotoDatasetTags.SupplementType));
					if (b != null)
						return (ImGearIPTCSupplementType)b;
					return null;
				}
				return null;
			}
			set
			{
				if (value != null)
					AddRecordNode(3);
				ImGearMetadataTree rec3 = Record(3);
				if (rec3 != null)
				{
					// b stays null when value is null, so FromByte returns null and SetBinary
					// receives a null array.
					byte? b = null;
					if (value != null)
						b = (byte)value;
					rec3.SetBinary(ImGearMetadataFormats.ImGearFormatIPTCPhotoData,
						ImGearIPTCRecord3PhotoDatasetTags.SupplementType,
						FromByte(b));
				}
			}
		}

		/// <summary>
		/// Stored as two bytes, the component count then the build-up structure;
		/// ToColourRepresentation accepts only pairs listed in its table.
		/// </summary>
		public ImGearIPTCColourRepresentation? ColourRepresentation
		{
			get
			{
				ImGearMetadataTree rec3 = Record(3);
				if (rec3 != null)
					return ToColourRepresentation(rec3.GetBinary(ImGearIPTCRecord3PhotoDatasetTags.ColourRepresentation));
				return null;
			}
			set
			{
				if (value != null)
					AddRecordNode(3);
				ImGearMetadataTree rec3 = Record(3);
				if (rec3 != null)
					rec3.SetBinary(ImGearMetadataFormats.ImGearFormatIPTCPhotoData,
						ImGearIPTCRecord3PhotoDatasetTags.ColourRepresentation,
						FromColourRepresentation(value));
			}
		}

		/// <summary>
		/// Stored as a single byte, read through ToByte and written through FromByte.
		/// </summary>
		public ImGearIPTCInterchangeColourSpace? InterchangeColourSpace
		{
			get
			{
				ImGearMetadataTree rec3 = Record(3);
				if (rec3 != null)
				{
					byte? b = ToByte(rec3.GetBinary(ImGearIPTCRecord3PhotoDatasetTags.InterchangeColourSpace));
					if (b != null)
						return (ImGearIPTCInterchangeColourSpace)b;
					return null;
				}
				return null;
			}
			set
			{
				if (value != null)
					AddRecordNode(3);
				ImGearMetadataTree rec3 = Record(3);
				if (rec3 != null)
				{
					// The enum is narrowed to its byte value; a null value leaves b null so a null
					// array is stored.
					byte? b = null;
					if (value != null)
						b = (byte)value;
				
					rec3.SetBinary(ImGearMetadataFormats.ImGearFormatIPTCPhotoData,
						ImGearIPTCRecord3PhotoDatasetTags.InterchangeColourSpace,
						FromByte(b));
				}
			}
		}

		/// <summary>
		/// Raw bytes in record 3, passed through unchanged.
		/// </summary>
		public byte[] ColourSequence
		{
			get
			{
				ImGearMetadataTree rec3 = Record(3);
				if (rec3 != null)
					return rec3.GetBinary(ImGearIPTCRecord3PhotoDatasetTags.ColourSequence);
				return null;
			}
			set
			{
				if (value != null)
					AddRecordNode(3);
				ImGearMetadataTree rec3 = Record(3);
				if (rec3 != null)
					rec3.SetBinary(ImGearMetadataFormats.ImGearFormatIPTCPhotoData,
						ImGearIPTCRecord3PhotoDatasetTags.ColourSequence,
						value);
			}
		}

		/// <summary>
		/// Raw profile bytes in record 3; this class does not parse or check them.
		/// </summary>
		public byte[] ICCInputColourProfile
		{
			get
			{
				ImGearMetadataTree rec3 = Record(3);
				if (rec3 != null)
					return rec3.GetBinary(ImGearIPTCRecord3PhotoDatasetTags.ICCInputColourProfile);
				return null;
			}
			set
			{
				if (value != null)
					AddRecordNode(3);
				ImGearMetadataTree rec3 = Record(3);
				if (rec3 != null)
					rec3.SetBinary(ImGearMetadataFormats.ImGearFormatIPTCPhotoData,
						ImGearIPTCRecord3PhotoDatasetTags.ICCInputColourProfile,
						value);
			}
		}

		/// <summary>
		/// Raw bytes in record 3, stored as given.
		/// </summary>
		public byte[] ColourCalibrationMatrixTable
		{
			get
			{
				ImGearMetadataTree rec3 = Record(3);
				if (rec3 != null)
					return rec3.GetBinary(ImGearIPTCRecord3PhotoDatasetTags.ColourCalibrationMatrixTable);
				return null;
			}
			set
			{
				if (value != null)
					AddRecordNode(3);
				ImGearMetadataTree rec3 = Record(3);
				if (rec3 != null)
					rec3.SetBinary(ImGearMetadataFormats.ImGearFormatIPTCPhotoData,
						ImGearIPTCRecord3PhotoDatasetTags.ColourCalibrationMatrixTable,
						value);
			}
		}

		/// <summary>
		/// Raw bytes in record 3, stored as given.
		/// </summary>
		public byte[] LookupTable
		{
			get
			{
				ImGearMetadataTree rec3 = Record(3);
				if (rec3 != null)
					return rec3.GetBinary(ImGearIPTCRecord3PhotoDatasetTags.LookupTable);
				return null;
			}
			set
			{
				if (value != null)
					AddRecordNode(3);
				ImGearMetadataTree rec3 = Record(3);
				if (rec3 != null)
					rec3.SetBinary(ImGearMetadataFormats.ImGearFormatIPTCPhotoData,
						ImGearIPTCRecord3PhotoDatasetTags.LookupTable,
						value);
			}
		}

		/// <summary>
		/// First-element ushort dataset in record 3; it is not checked against the size of
		/// ColourPalette.
		/// </summary>
		public ushort? NumberOfIndexEntries
		{
			get
			{
				ImGearMetadataTree rec3 = Record(3);
				if (rec3 != null)
					return ToUInt16(rec3.GetUInt16Array(ImGearIPTCRecord3PhotoDatasetTags.NumberOfIndexEntries));
				return null;
			}
			set
			{
				if (value != null)
					AddRecordNode(3);
				ImGearMetadataTree rec3 = Record(3);
				if (rec3 != null)
					rec3.SetUInt16Array(ImGearMetadataFormats.ImGearFormatIPTCPhotoData,
						ImGearIPTCRecord3PhotoDatasetTags.NumberOfIndexEntries,
						FromUInt16((ushort?)value));
			}
		}

		/// <summary>
		/// Raw bytes in record 3, not parsed here.
		/// </summary>
		public byte[] ColourPalette
		{
			get
			{
				ImGearMetadataTree rec3 = Record(3);
				if (rec3 != null)
					return rec3.GetBinary(ImGearIPTCRecord3PhotoDatasetTags.ColourPalette);
				return null;
			}
			set
			{
				if (value != null)
					AddRecordNode(3);
				ImGearMetadataTree rec3 = Record(3);
				if (rec3 != null)
					rec3.SetBinary(ImGearMetadataFormats.ImGearFormatIPTCPhotoData,
						ImGearIPTCRecord3PhotoDatasetTags.ColourPalette,
						value);
			}
		}

		/// <summary>
		/// Single-byte dataset: the getter returns the first stored byte and the setter wraps the
		/// value in a one-byte array.
		/// </summary>
		public byte? NumberOfBitsPerSample
		{
			get
			{
				ImGearMetadataTree rec3 = Record(3);
				if (rec3 != null)
					return ToByte(rec3.GetBinary(ImGearIPTCRecord3PhotoDatasetTags.NumberOfBitsPerSample));
				return null;
			}
			set
			{
				if (value != null)
					AddRecordNode(3);
				ImGearMetadataTree rec3 = Record(3);
				if (rec3 != null)
					rec3.SetBinary(ImGearMetadataFormats.ImGearFormatIPTCPhotoData,
						ImGearIPTCRecord3PhotoDatasetTags.NumberOfBitsPerSample,
						FromByte(value!=null ? (byte?)value : null));
			}
		}

		/// <summary>
		/// Single byte cast to the enum on read, without checking that it names a defined member.
		/// </summary>
		public ImGearIPTCSamplingStructure? SamplingStructure
		{
			get
			{
				ImGearMetadataTree rec3 = Record(3);
				if (rec3 != null)
				{
					byte? b = ToByte(rec3.GetBinary(ImGearIPTCRecord3PhotoDatasetTags.SamplingStructure));
					if (b != null)
						return (ImGearIPTCSamplingStructure)b;
					return null;
				}
				return null;
			}
			set
			{
				if (value != null)
					AddRecordNode(3);
				ImGearMetadataTree rec3 = Record(3);
				if (rec3 != null)
					rec3.SetBinary(ImGearMetadataFormats.ImGearFormatIPTCPhotoData,
						ImGearIPTCRecord3PhotoDatasetTags.SamplingStructure,
						FromByte(value != null ? (byte?)value : null));
			}
		}

		/// <summary>
		/// Single byte cast to the enum on read; the enum's byte value is stored on write.
		/// </summary>
		public ImGearIPTCScanningDirection? ScanningDirection
		{
			get
			{
				ImGearMetadataTree rec3 = Record(3);
				if (rec3 != null)
				{
					byte? b = ToByte(rec3.GetBinary(ImGearIPTCRecord3PhotoDatasetTags.ScanningDirection));
					if (b != null)
						return (ImGearIPTCScanningDirection)b;
					return null;
				}
				return null;
			}
			set
			{
				if (value != null)
					AddRecordNode(3);
				ImGearMetadataTree rec3 = Record(3);
				if (rec3 != null)
					rec3.SetBinary(ImGearMetadataFormats.ImGearFormatIPTCPhotoData,
						ImGearIPTCRecord3PhotoDatasetTags.ScanningDirection,
						FromByte(value != null ? (byte?)value : null));
			}
		}

		/// <summary>
		/// Single byte cast to the enum on read and narrowed back to a byte on write.
		/// </summary>
		public ImGearIPTCImageRotation? ImageRotation
		{
			get
			{
				ImGearMetadataTree rec3 = Record(3);
				if (rec3 != null)
				{
					byte? b = ToByte(rec3.GetBinary(ImGearIPTCRecord3PhotoDatasetTags.ImageRotation));
					if (b != null)
						return (ImGearIPTCImageRotation)b;
					return null;
				}
				return null;
			}
			set
			{
				if (value != null)
					AddRecordNode(3);
				ImGearMetadataTree rec3 = Record(3);
				if (rec3 != null)
					rec3.SetBinary(ImGearMetadataFormats.ImGearFormatIPTCPhotoData,
						ImGearIPTCRecord3PhotoDatasetTags.ImageRotation,
						FromByte(value != null ? (byte?)value : null));
			}
		}

		/// <summary>
		/// Stored as exactly four big-endian bytes; the getter returns null unless the stored array
		/// has length 4, e.g. {0x00,0x00,0x01,0x02} reads as 258 before the cast.
		/// </summary>
		public ImGearIPTCDataCompressionMethod? DataCompressionMethod
		{
			get
			{
				ImGearMetadataTree rec3 = Record(3);
				if (rec3 != null)
				{
					// The byte-array argument selects the ToUInt32(byte[]) overload, not the
					// uint-array one used by the record 7 properties.
					uint? ui32 = ToUInt32(rec3.GetBinary(ImGearIPTCRecord3PhotoDatasetTags.DataCompressionMethod));
					if (ui32 != null)
						return (ImGearIPTCDataCompressionMethod)ui32;
					return null;
				}
				return null;
			}
			set
			{
				if (value != null)
					AddRecordNode(3);
				ImGearMetadataTree rec3 = Record(3);
				if (rec3 != null)
					rec3.SetBinary(ImGearMetadataFormats.ImGearFormatIPTCPhotoData,
						ImGearIPTCRecord3PhotoDatasetTags.DataCompressionMethod,
						BytesFromUInt32(value != null ? (uint?)value : null));
			}
		}

		/// <summary>
		/// Single byte cast to the enum on read, stored as one byte on write.
		/// </summary>
		public ImGearIPTCQuantisationMethod? QuantisationMethod
		{
			get
			{
				ImGearMetadataTree rec3 = Record(3);
				if (rec3 != null)
				{
					byte? b = ToByte(rec3.GetBinary(ImGearIPTCRecord3PhotoDatasetTags.QuantisationMethod));
					if (b != null)
						return (ImGearIPTCQuantisationMethod)b;
					return null;
				}
				return null;
			}
			set
			{
				if (value != null)
					AddRecordNode(3);
				ImGearMetadataTree rec3 = Record(3);
				if (rec3 != null)
					rec3.SetBinary(ImGearMetadataFormats.ImGearFormatIPTCPhotoData,
						ImGearIPTCRecord3PhotoDatasetTags.QuantisationMethod,
						FromByte(value != null ? (byte?)value : null));
			}
		}

		/// <summary>
		/// Raw bytes in record 3, stored as given.
		/// </summary>
		public byte[] EndPoints
		{
			get
			{
				ImGearMetadataTree rec3 = Record(3);
				if (rec3 != null)
					return rec3.GetBinary(ImGearIPTCRecord3PhotoDatasetTags.EndPoints);
				return null;
			}
			set
			{
				if (value != null)
					AddRecordNode(3);
				ImGearMetadataTree rec3 = Record(3);
				if (rec3 != null)
					rec3.SetBinary(ImGearMetadataFormats.ImGearFormatIPTCPhotoData,
						ImGearIPTCRecord3PhotoDatasetTags.EndPoints,
						value);
			}
		}
		
		/// <summary>
		/// Single byte cast to the enum on read, stored as one byte on write.
		/// </summary>
		public ImGearIPTCExcursionTolerance? ExcursionTolerance
		{
			get
			{
				ImGearMetadataTree rec3 = Record(3);
				if (rec3 != null)
				{
					byte? b = ToByte(rec3.GetBinary(ImGearIPTCRecord3PhotoDatasetTags.ExcursionTolerance));
					if (b != null)
						return (ImGearIPTCExcursionTolerance)b;
					return null;
				}
				return null;
			}
			set
			{
				if (value != null)
					AddRecordNode(3);
				ImGearMetadataTree rec3 = Record(3);
				if (rec3 != null)
					rec3.SetBinary(ImGearMetadataFormats.ImGearFormatIPTCPhotoData,
						ImGearIPTCRecord3PhotoDatasetTags.ExcursionTolerance,
						FromByte(value != null ? (byte?)value : null));
			}
		}

		/// <summary>
		/// Single-byte dataset handled like NumberOfBitsPerSample, passing the byte? straight to
		/// FromByte.
		/// </summary>
		public byte? BitsPerComponent
		{
			get
			{
				ImGearMetadataTree rec3 = Record(3);
				if (rec3 != null)
					return ToByte(rec3.GetBinary(ImGearIPTCRecord3PhotoDatasetTags.BitsPerComponent));
				return null;
			}
			set
			{
				if (value != null)
					AddRecordNode(3);
				ImGearMetadataTree rec3 = Record(3);
				if (rec3 != null)
					rec3.SetBinary(ImGearMetadataFormats.ImGearFormatIPTCPhotoData,
						ImGearIPTCRecord3PhotoDatasetTags.BitsPerComponent,
						FromByte(value));
			}
		}

		/// <summary>
		/// First-element ushort dataset in record 3.
		/// </summary>
		public ushort? MaximumDensityRange
		{
			get
			{
				ImGearMetadataTree rec3 = Record(3);
				if (rec3 != null)
					return ToUInt16(rec3.GetUInt16Array(ImGearIPTCRecord3PhotoDatasetTags.MaximumDensityRange));
				return null;
			}
			set
			{
				if (value != null)
					AddRecordNode(3);
				ImGearMetadataTree rec3 = Record(3);
				if (rec3 != null)
					rec3.SetUInt16Array(ImGearMetadataFormats.ImGearFormatIPTCPhotoData,
						ImGearIPTCRecord3PhotoDatasetTags.MaximumDensityRange,
						FromUInt16((ushort?)value));
			}
		}

		/// <summary>
		/// First-element ushort dataset in record 3.
		/// </summary>
		public ushort? GammaCompensatedValue
		{
			get
			{
				ImGearMetadataTree rec3 = Record(3);
				if (rec3 != null)
					return ToUInt16(rec3.GetUInt16Array(ImGearIPTCRecord3PhotoDatasetTags.GammaCompensatedValue));
				return null;
			}
			set
			{
				if (value != null)
					AddRecordNode(3);
				ImGearMetadataTree rec3 = Record(3);
				if (rec3 != null)
					rec3.SetUInt16Array(ImGearMetadataFormats.ImGearFormatIPTCPhotoData,
						ImGearIPTCRecord3PhotoDatasetTags.GammaCompensatedValue,
						FromUInt16((ushort?)value));
			}
		}

		/// <summary>
		/// Record 7 dataset stored as a single byte and cast to the enum on read without a
		/// defined-member check.
		/// </summary>
		public ImGearIPTCSizeMode? SizeMode
		{
			get
			{
				ImGearMetadataTree rec7 = Record(7);
				if (rec7 != null)
				{
					byte? b = ToByte(rec7.GetBinary(ImGearIPTCRecord7PreObjDatasetTags.SizeMode));
					if (b != null)
						return (ImGearIPTCSizeMode)b;
					return null;
				}
				return null;
			}
			set
			{
				if (value != null)
					AddRecordNode(7);
				ImGearMetadataTree rec7 = Record(7);
				if (rec7 != null)
					rec7.SetBinary(ImGearMetadataFormats.ImGearFormatIPTCPreObjectData,
						ImGearIPTCRecord7PreObjDatasetTags.SizeMode,
						FromByte(value != null ? (byte?)value : null));
			}
		}

		/// <summary>
		/// Exposed as ulong but stored in record 7 as a uint array, so only values that fit in 32
		/// bits keep their value.
		/// </summary>
		public ulong? MaxSubfileSize
		{
			get
			{
				ImGearMetadataTree rec7 = Record(7);
				// A missing record 7 short-circuits to null without calling GetUInt32Array;
				// otherwise the first array element is taken.
				uint? u = (rec7 == null) ? null : ToUInt32(rec7.GetUInt32Array(ImGearIPTCRecord7PreObjDatasetTags.MaxSubfileSize));
				// The stored uint widens to ulong without loss.
				if (u != null)
					return (ulong)u;
				return null;
			}
			set
			{
				if (value != null)
					AddRecordNode(7);
				ImGearMetadataTree rec7 = Record(7);
				// The explicit (uint?) cast keeps only the low 32 bits of a larger value when it
				// runs unchecked, e.g. 0x100000005 would be stored as 5.
				if (rec7 != null)
					rec7.SetUInt32Array(ImGearMetadataFormats.ImGearFormatIPTCPhotoData,
						ImGearIPTCRecord7PreObjDatasetTags.MaxSubfileSize,
						FromUInt32(value != null ? (uint?)value : null));
			}
		}

		/// <summary>
		/// Same uint-backed ulong handling as MaxSubfileSize, in record 7.
		/// </summary>
		public ulong? ObjectDataSizeAnnounced
		{
			get
			{
				ImGearMetadataTree rec7 = Record(7);
				uint? u = (rec7 == null) ? null : ToUInt32(rec7.GetUInt32Array(ImGearIPTCRecord7PreObjDatasetTags.ObjectDataSizeAnnounced));
				if (u != null)
					return (ulong)u;
				return null;
			}
			set
			{
				if (value != null)
					AddRecordNode(7);
				ImGearMetadataTree rec7 = Record(7);
				if (rec7 != null)
					rec7.SetUInt32Array(ImGearMetadataFormats.ImGearFormatIPTCPhotoData,
						ImGearIPTCRecord7PreObjDatasetTags.ObjectDataSizeAnnounced,
						FromUInt32(value != null ? (uint?)value : null));
			}
		}

		/// <summary>
		/// Same uint-backed ulong handling as MaxSubfileSize, in record 7.
		/// </summary>
		public ulong? MaximumObjectDataSize
		{
			get
			{
				ImGearMetadataTree rec7 = Record(7);
				uint? u = (rec7 == null) ? null : ToUInt32(rec7.GetUInt32Array(ImGearIPTCRecord7PreObjDatasetTags.MaximumObjectDataSize));
				if (u != null)
					return (ulong)u;
				return null;
			}
			set
			{
				if (value != null)
					AddRecordNode(7);
				ImGearMetadataTree rec7 = Record(7);
				if (rec7 != null)
					rec7.SetUInt32Array(ImGearMetadataFormats.ImGearFormatIPTCPhotoData,
						ImGearIPTCRecord7PreObjDatasetTags.MaximumObjectDataSize,
						FromUInt32(value != null ? (uint?)value : null));
			}
		}

		/// <summary>
		/// The only record 9 property; it uses the same uint-backed ulong handling as the record 7
		/// sizes.
		/// </summary>
		public ulong? ConfirmedObjectDataSize
		{
			get
			{
				ImGearMetadataTree rec9 = Record(9);
				uint? u = (rec9 == null) ? null : ToUInt32(rec9.GetUInt32Array(ImGearIPTCRecord9PostObjDatasetTags.ConfirmedObjectDataSize));
				if (u != null)
					return (ulong)u;
				return null;
			}
			set
			{
				if (value != null)
					AddRecordNode(9);
				ImGearMetadataTree rec9 = Record(9);
				if (rec9 != null)
					rec9.SetUInt32Array(ImGearMetadataFormats.ImGearFormatIPTCPhotoData,
						ImGearIPTCRecord9PostObjDatasetTags.ConfirmedObjectDataSize,
						FromUInt32(value != null ? (uint?)value : null));
			}
		}
		#region Internal Helper Functions
		/// <summary>
		/// Finds the child for record number n; the as cast turns a null result, or a child that is
		/// not an ImGearMetadataTree, into null, which every getter treats as a missing record.
		/// </summary>
		private ImGearMetadataTree Record(int n)
		{
            return Element.Children.GetMetadataNode(n) as ImGearMetadataTree;
		}

		/// <summary>
		/// Checks first, so repeated setter calls never add a second node for the same record; a
		/// new node is built with the plain IPTC format and n as its second constructor argument.
		/// </summary>
		private void AddRecordNode(int n)
		{
            if (Record(n) == null)
                Element.Children.Add(new ImGearMetadataTree(ImGearMetadataFormats.ImGearFormatIPTC, n));
        }
        #region translation functions
        /// <summary>
        /// Parses the colon-separated form that FromUNO writes; null, fewer than 14 characters, no
        /// colon at index 8, fewer than four parts or any empty part all give null.
        /// </summary>
        internal ImGearIPTCUNO? ToUNO(string s)
        {
            if (s == null)
                return null;
            if (s.Length < 14)
                return null;
            // A first field of eight characters followed by a colon passes this check.
            if (s[8] != ':')
                return null;
            // Splits on every colon; parts after the fourth are not used, so "AAAAAAAA:B:C:D:E"
            // parses with OVI "D".
            string[] sa = s.Split(':');
            if (sa.Length < 4)
                return null;
            // The empty-part check covers every part, extra ones included, so a trailing colon
            // after the fourth field makes the whole string give null.
            for (int i = 0; i < sa.Length; i++)
            {
                if (sa[i].Length < 1)
                    return null;
            }
            ImGearIPTCUNO uno = new ImGearIPTCUNO();
            uno.UCD = string.Copy(sa[0]);
            // IPR keeps at most 32 characters and ODE at most 60 minus IPR's length, so a
            // 32-character IPR leaves room for 28 ODE characters; OVI keeps at most 9.
            uno.IPR = sa[1].Substring(0, Math.Min(32, sa[1].Length));
            uno.ODE = sa[2].Substring(0, Math.Min(60 - uno.IPR.Length, sa[2].Length));
            uno.OVI = sa[3].Substring(0, Math.Min(9, sa[3].Length));
            return uno;
        }

        /// <summary>
        /// Joins the four fields with colons in UCD, IPR, ODE, OVI order, the order ToUNO reads
        /// them back; null gives null, and no field is checked or shortened here.
        /// </summary>
        internal string FromUNO(ImGearIPTCUNO? uno)
        {
            if (uno != null)
            {
                if (uno != null)
                    return string.Format("{0}:{1}:{2}:{3}", uno.Value.UCD, uno.Value.IPR, uno.Value.ODE, uno.Value.OVI);
                else
                    return null;
            }
            else
                return null;
        }

        /// <summary>
        /// Parse returns an object; a null result maps to null, and anything else is cast to the
        /// struct.
        /// </summary>
        internal ImGearIPTCObjectTypeReference? ToObjectTypeReference(string s)
        {
            object o = ImGearIPTCObjectTypeReference.Parse(s);
            if (o != null)
                return (ImGearIPTCObjectTypeReference)o;
            return null;
        }

        /// <summary>
        /// Writes the struct's ToString form; null gives null.
        /// </summary>
        internal string FromObjectTypeReference(ImGearIPTCObjectTypeReference? otr)
        {
            if (otr != null)
                return otr.ToString();
            return null;
        }

        /// <summary>
        /// Accepts only a single character from goodChars. "p" gives Evening, "b" gives Both, and
        /// "a" keeps the Morning default.
        /// </summary>
        internal ImGearIPTCObjectCycle? ToObjectCycle(string s)
        {
            string goodChars = "apb";
            if (s == null)
                return null;
            // Longer strings are rejected before the membership test, because IndexOf would
            // otherwise accept a substring such as "pb".
            if (s.Length > 1)
                return null;
            // An empty string is not rejected here, because IndexOf of an empty string returns 0,
            // so "" reads as Morning.
            if (goodChars.IndexOf(s) == -1)
                return null;
            ImGearIPTCObjectCycle cycle = ImGearIPTCObjectCycle.Morning;
            if (s.IndexOf('p') == 0)
                cycle = ImGearIPTCObjectCycle.Evening;
            else if (s.IndexOf('b') == 0)
                cycle = ImGearIPTCObjectCycle.Both;
            return cycle;
        }

        /// <summary>
        /// Inverse of ToObjectCycle; an enum value outside the three cases also returns null.
        /// </summary>
        internal string FromObjectCycle(ImGearIPTCObjectCycle? cycle)
        {
            if (cycle == null)
                return null;
            if (cycle != null)
            {
                switch (cycle.Value)
                {
                    case ImGearIPTCObjectCycle.Morning:
                        return "a";
                    case ImGearIPTCObjectCycle.Evening:
                        return "p";
                    case ImGearIPTCObjectCycle.Both:
                        return "b";
                }
            }
            return null;
        }

        /// <summary>
        /// The member's integer is formatted with at least two digits, e.g. 2 becomes "02" and 12
        /// stays "12".
        /// </summary>
        internal string FromActionAdvised(ImGearIPTCActionAdvised? aa)
        {
            if (aa != null)
            {
                if (aa != null)
                    return ((int)aa).ToString("00");
                else
                    return null;
            }
            else
                return null;
        }

        /// <summary>
        /// Null or empty text gives null; other text goes through Convert.ToInt32, so "02" gives 2
        /// and non-numeric text throws FormatException; the cast does not check for a defined
        /// member.
        /// </summary>
        internal ImGearIPTCActionAdvised? ToActionAdvised(String s)
        {
            if (s == null)
                return null;
            if (s.Length == 0)
                return null;
            return (ImGearIPTCActionAdvised)Convert.ToInt32(s);
        }

        /// <summary>
        /// Reads a two-character code. The first character gives the component mode and must be one of
        /// '0' to '4' or '9'. The second gives the colour and must appear in goodColr. Any characters after
        /// the second are ignored.
        /// </summary>
        internal ImGearIPTCImageType? ToImageType(string s)
        {
            string goodComps = "012349";
            string goodColr = "000123456789:;?@ABC";
            if (s == null)
                return null;
            if (s.Length < 2)
                return null;
            // The first character must be listed in goodComps, so Convert.ToInt32 below only ever
            // sees one of those digits.
            if (goodComps.IndexOf(s.Substring(0, 1)) < 0)
                return null;
            if (goodColr.IndexOf(s.Substring(1, 1)) < 0)
                return null;
            ImGearIPTCImageType it = new ImGearIPTCImageType();
            // The digit becomes the component mode directly, e.g. "3" gives the member whose value
            // is 3.
            it.Component = (ImGearIPTCImageComponentMode)Convert.ToInt32(s.Substring(0, 1));
            // This TextOnly preset only survives when the second character matches no case of the
            // switch, because every case assigns Colour.
            if (it.Component == ImGearIPTCImageComponentMode.NoObjectData)
                it.Colour = ImGearIPTCImageColourMode.TextOnly;
            switch (s.Substring(1, 1))
            {
                case "0":
                    it.Colour = ImGearIPTCImageColourMode.Monochrome;
                    break;
                case "1":
                    it.Colour = ImGearIPTCImageColourMode.YellowComponent;
                    break;
                case "2":
                    it.Colour = ImGearIPTCImageColourMode.MagentaComponent;
                    break;
                case "3":
                    it.Colour = ImGearIPTCImageColourMode.CyanComponent;
                    break;
                case "4":
                    it.Colour = ImGearIPTCImageColourMode.BlackComponent;
                    break;
                case "5":
                    it.Colour = ImGearIPTCImageColourMode.RedComponent;
                    break;
                case "6":
                    it.Colour = ImGearIPTCImageColourMode.GreenComponent;
                    break;
                case "7":
                    it.Colour = ImGearIPTCImageColourMode.BlueComponent;
                    break;
                case "8":
                    it.Colour = ImGearIPTCImageColourMode.TextOnly;
                    break;
                case "9":
                    it.Colour = ImGearIPTCImageColourMode.FullColourCompositeFrameSequential;
                    break;
                case ":":
                    it.Colour = ImGearIPTCImageColourMode.FullColourCompositeLineSequential;
                    break;
                case ";":
                    it.Colour = ImGearIPTCImageColourMode.FullColourCompositePixelSequential;
                    break;
                case "?":
                    it.Colour = ImGearIPTCImageColourMode.FullColourCompositeSpecialInterleaving;
                    break;
            }
            // Keeps the pair consistent: a TextOnly colour forces the component to NoObjectData,
            // e.g. "38" starts as component 3 with colour "8" and ends as NoObjectData with
            // TextOnly.
            if (it.Colour == ImGearIPTCImageColourMode.TextOnly)
                it.Component = ImGearIPTCImageComponentMode.NoObjectData;
            return it;
        }

        /// <summary>
        /// Writes the component number then one colour character, the layout ToImageType reads;
        /// null gives null.
        /// </summary>
        internal string FromImageType(ImGearIPTCImageType? it)
        {
            if (it == null)
                return null;
            if (it != null)
            {
                string colour = null;
                switch (it.Value.Colour)
                {
                    case ImGearIPTCImageColourMode.Monochrome:
                        colour = "0";
                        break;
                    case ImGearIPTCImageColourMode.YellowComponent:
                        colour = "1";
                        break;
                    case ImGearIPTCImageColourMode.MagentaComponent:
                        colour = "2";
                        break;
                    case ImGearIPTCImageColourMode.CyanComponent:
                        colour = "3";
                        break;
                    case ImGearIPTCImageColourMode.BlackComponent:
                        colour = "4";
                        break;
                    case ImGearIPTCImageColourMode.RedComponent:
                        colour = "5";
                        break;
                    case ImGearIPTCImageColourMode.GreenComponent:
                        colour = "6";
                        break;
                    case ImGearIPTCImageColourMode.BlueComponent:
                        colour = "7";
                        break;
                    case ImGearIPTCImageColourMode.TextOnly:
                        colour = "8";
                        break;
                    case ImGearIPTCImageColourMode.FullColourCompositeFrameSequential:
                        colour = "9";
                        break;
                    case ImGearIPTCImageColourMode.FullColourCompositeLineSequential:
                        colour = ":";
                        break;
                    case ImGearIPTCImageColourMode.FullColourCompositePixelSequential:
                        colour = ";";
                        break;
                    case ImGearIPTCImageColourMode.FullColourCompositeSpecialInterleaving:
                        colour = "?";
                        break;
                }
                // Component is written as its decimal integer; a colour with no case leaves colour
                // null, which string.Format renders as empty, so only the digit comes back.
                return string.Format("{0}{1}", ((int)it.Value.Component).ToString(), colour);
            }
            else
                return null;
        }

        /// <summary>
        /// Only the first character is examined, so "Px" reads as Portrait; empty text and
        /// lowercase letters give null.
        /// </summary>
        internal ImGearIPTCImageOrientation? ToImageOrientation(String s)
        {
            string goodChars = "LPS";
            if (s == null)
                return null;
            if (s.Length == 0)
                return null;
            string ors = s.Substring(0, 1);
            if (goodChars.IndexOf(ors) < 0)
                return null;
            ImGearIPTCImageOrientation orient = ImGearIPTCImageOrientation.Landscape;
            if (ors == "P")
                orient = ImGearIPTCImageOrientation.Portrait;
            else if (ors == "S")
                orient = ImGearIPTCImageOrientation.Square;
            return orient;
        }

        /// <summary>
        /// Writes the single uppercase letter that ToImageOrientation accepts; a value outside the
        /// three cases gives null.
        /// </summary>
        internal string FromImageOrientation(ImGearIPTCImageOrientation? orient)
        {
            if (orient == null)
                return null;
            if (orient != null)
            {
                switch (orient)
                {
                    case ImGearIPTCImageOrientation.Landscape:
                        return "L";
                    case ImGearIPTCImageOrientation.Portrait:
                        return "P";
                    case ImGearIPTCImageOrientation.Square:
                        return "S";
                }
            }
            return null;
        }

        /// <summary>
        /// Reads a two-character code. The first character is the channel mode and must be '0', '1'
        /// or '2'. The second is the content type and must appear in goodConts.
        /// </summary>
        internal ImGearIPTCAudioType? ToAudioType(string s)
        {
            string goodConts = "012345:?W";
            if (s == null)
                return null;
            if (s.Length < 2)
                return null;
            string typ = s.Substring(0, 1);
            if (typ != "0" && typ != "1" && typ != "2")
                return null;
            if (goodConts.IndexOf(s.Substring(1, 1)) < 0)
                return null;
            ImGearIPTCAudioType at = new ImGearIPTCAudioType();
            // typ is already limited to "0", "1" or "2", so this conversion cannot throw; e.g.
            // "1W" gives channel mode 1 and ContentType Wrap.
            at.ChannelMode = (ImGearIPTCAudioChannelMode)Convert.ToInt32(typ);
            switch (s.Substring(1, 1))
            {
                case "0":
                    at.ContentType = ImGearIPTCAudioContentType.Actuality;
                    break;
                case "1":
                    at.ContentType = ImGearIPTCAudioContentType.QuestionAndAnswerSession;
                    break;
                case "2":
                    at.ContentType = ImGearIPTCAudioContentType.MusicTransmittedByItself;
                    break;
                case "3":
                    at.ContentType = ImGearIPTCAudioContentType.ResponseToAQuestion;
                    break;
                case "4":
                    at.ContentType = ImGearIPTCAudioContentType.RawSound;
                    break;
                case "5":
                    at.ContentType = ImGearIPTCAudioContentType.Scener;
                    break;
                case ":":
                    at.ContentType = ImGearIPTCAudioContentType.TextOnly;
                    break;
                case "?":
                    at.ContentType = ImGearIPTCAudioContentType.Voicer;
                    break;
                case "W":
                    at.ContentType = ImGearIPTCAudioContentType.Wrap;
                    break;
            }
            return at;
        }

        /// <summary>
        /// Writes the channel mode number then one content character, the layout ToAudioType reads;
        /// null gives null.
        /// </summary>
        internal string FromAudioType(ImGearIPTCAudioType? at)
        {
            if (at == null)
                return null;
            if (at != null)
            {
                string content = null;
                switch (at.Value.ContentType)
                {
                    case ImGearIPTCAudioContentType.Actuality:
                        content = "0";
                        break;
                    case ImGearIPTCAudioContentType.QuestionAndAnswerSession:
                        content = "1";
                        break;
                    case ImGearIPTCAudioContentType.MusicTransmittedByItself:
                        content = "2";
                        break;
                    case ImGearIPTCAudioContentType.ResponseToAQuestion:
                        content = "3";
                        break;
                    case ImGearIPTCAudioContentType.RawSound:
                        content = "4";
                        break;
                    case ImGearIPTCAudioContentType.Scener:
                        content = "5";
                        break;
                    case ImGearIPTCAudioContentType.TextOnly:
                        content = ":";
                        break;
                    case ImGearIPTCAudioContentType.Voicer:
                        content = "?";
                        break;
                    case ImGearIPTCAudioContentType.Wrap:
                        content = "W";
                        break;
                }
                // The channel mode is written as its number, e.g. mode 1 with Wrap gives "1W"; a
                // content type with no case adds nothing, leaving only the digit.
                return string.Format("{0}{1}", ((ushort)at.Value.ChannelMode).ToString(), content);
            }
            else
                return null;
        }

        /// <summary>
        /// Needs at least 8 bytes. The bytes are turned into a hex string, and only its first 16
        /// characters are parsed: 6 for the device, 8 for the date and 2 for the number. That uses
        /// the hex of the first 8 bytes.
        /// </summary>
        internal ImGearIPTCPictureNumber? ToPictureNumber(byte[] b)
        {
            if (b == null)
                return null;
            if (b.Length < 8)
                return null;
            // Bytes after the eighth are still turned into text here but nothing below reads that
            // part.
            string s = ImGearCTools.Utils.HexStringFromArray(b);
            ImGearIPTCPictureNumber pn = new ImGearIPTCPictureNumber();
            // Convert.ToInt32 reads the six hex characters as a decimal number, so bytes 00 01 23
            // give 123 and a hex letter in this range throws FormatException.
            pn.DeviceIdentifier = Convert.ToInt32(s.Substring(0, 6));
            // The date part stays as text, the hex of bytes 4 to 7, with no parsing.
            pn.DateIdentifier = string.Copy(s.Substring(6, 8));
            // The last two characters, the hex of the eighth byte, are also read as decimal, so a
            // letter there throws as well.
            pn.NumericIdentifier = Convert.ToInt32(s.Substring(14, 2));
            return pn;
        }

        internal byte[] FromPictureNumber(ImGearIPTCPictureNumber? pn)
        {
            if (pn == null)
                return null;
            if (pn != null)
            {
                // Builds the layout ToPictureNumber reads: device padded to six digits, the date
                // text as is, and the number padded to two, e.g. device 123 and number 5 give
                // "000123", the date, then "05".
                string s = pn.Value.DeviceIdentifier.ToString("000000") + pn.Value.DateIdentifier + pn.Value.NumericIdentifier.ToString("00");
                return ImGearCTools.Utils.ArrayFromHexString(s);
            }
            else
                return null;
        }

        internal ImGearIPTCColourRepresentation? ToColourRepresentation(byte[] b)
        {
            int[] goodTable = { 0, 0x100, 0x300, 0x400, 0x301, 0x302, 0x302, 0x303, 
							    0x304, 0x305, 0x401, 0x402, 0x402, 0x403, 0x404, 0x405 };
            if (b == null)
                return null;
            if (b.Length < 2)
                return null;
            // b[0] is the high byte, so bytes {0x03, 0x01} combine to 0x0301.
            ushort value = (ushort)((b[0] << 8) | b[1]);
            // Linear search through goodTable; a value not found there falls through to the null
            // return.
            for (int i = 0; i < goodTable.Length; i++)
            {
                if (goodTable[i] == value)
                {
                    ImGearIPTCColourRepresentation rep = new ImGearIPTCColourRepresentation();
                    // On a match the two bytes are used separately, so {0x03, 0x01} gives
                    // NumberOfComponents 3 and a BuildUpStructure cast from 1.
                    rep.NumberOfComponents = Convert.ToInt32((int)b[0]);
                    rep.BuildUpStructure = (ImGearIPTCImageBuildUpStructure)Convert.ToInt32((int)b[1]);
                    return rep;
                }
            }
            return null;
        }

        /// <summary>
        /// Writes the same two-byte layout without checking it against the table
        /// ToColourRepresentation uses; null gives null.
        /// </summary>
        internal byte[] FromColourRepresentation(ImGearIPTCColourRepresentation? rep)
        {
            if (rep == null)
                return null;
            if (rep != null)
            {
                byte[] b = new byte[2];
                // The explicit byte casts keep only the low eight bits of each field when they run
                // unchecked.
                b[0] = (byte)rep.Value.NumberOfComponents;
                b[1] = (byte)(int)rep.Value.BuildUpStructure;
                return b;
            }
            else
                return null;
        }

        /// <summary>
        /// Reads only the first character as a decimal number, so "7x" gives 7 and a non-digit
        /// first character makes Convert.ToInt32 throw.
        /// </summary>
        internal ImGearIPTCInterchangeColourSpace? ToInterchangeColourSpace(String s)
        {
            if (s == null)
                return null;
            if (s.Length < 1)
                return null;
            return (ImGearIPTCInterchangeColourSpace)Convert.ToInt32(s.Substring(0, 1));
        }

        /// <summary>
        /// Writes the member's integer through ToString; null gives null.
        /// </summary>
        internal string FromInterchangeColourSpace(ImGearIPTCInterchangeColourSpace? ics)
        {
            if (ics != null)
            {
                if (ics != null)
                    return string.Format("{0:00}", ((int)ics).ToString());
                else
                    return null;
            }
            else
                return null;
        }

        /// <summary>
        /// Keeps the input length and order; each string is parsed separately and the result cast
        /// to the struct.
        /// </summary>
        internal ImGearIPTCObjectAttributeReference[] ToObjectAttributeReference(string[] ss)
        {
            if (ss == null)
                return null;
            ImGearIPTCObjectAttributeReference[] oars = new ImGearIPTCObjectAttributeReference[ss.Length];
            for (int i = 0; i < ss.Length; i++)
                oars[i] = (ImGearIPTCObjectAttributeReference)ImGearIPTCObjectAttributeReference.Parse(ss[i]);
            return oars;
        }

        /// <summary>
        /// Inverse of ToObjectAttributeReference: each element's ToString goes to the same index,
        /// and null gives null.
        /// </summary>
        internal string[] FromObjectAttributeReference(ImGearIPTCObjectAttributeReference[] oars)
        {
            if (oars == null)
                return null;
            string[] ss = new string[oars.Length];
            for (int i = 0; i < oars.Length; i++)
                ss[i] = oars[i].ToString();
            return ss;
        }

        /// <summary>
        /// Keeps the input length and order; each string is parsed separately by
        /// ImGearIPTCSubjectReference.Parse and cast to the struct.
        /// </summary>
        internal ImGearIPTCSubjectReference[] ToSubjectReference(string[] ss)
        {
            if (ss == null)
                return null;
            ImGearIPTCSubjectReference[] srs = new ImGearIPTCSubjectReference[ss.Length];
            for (int i = 0; i < ss.Length; i++)
                srs[i] = (ImGearIPTCSubjectReference)ImGearIPTCSubjectReference.Parse(ss[i]);
            return srs;
        }

        /// <summary>
        /// Inverse of ToSubjectReference: each element's ToString goes to the same index, and null
        /// gives null.
        /// </summary>
        internal string[] FromSubjectReference(ImGearIPTCSubjectReference[] srs)
        {
            if (srs == null)
                return null;
            string[] ss = new string[srs.Length];
            for (int i = 0; i < srs.Length; i++)
                ss[i] = srs[i].ToString();
            return ss;
        }

        /// <summary>
        /// Returns the first byte and ignores any others; null or empty input gives null, which is
        /// how a missing binary dataset reads as null.
        /// </summary>
        internal byte? ToByte(byte[] b)
        {
            if (b == null) return null;
            if (b.Length == 0) return null;
            return b[0];
        }

        /// <summary>
        /// Returns the first ushort and ignores the rest; null or empty input gives null.
        /// </summary>
        internal ushort? ToUInt16(ushort[] u)
        {
            if (u == null) return null;
            if (u.Length == 0) return null;
            return u[0];
        }

        /// <summary>
        /// Array overload, picked for uint arrays from GetUInt32Array: returns the first element,
        /// or null for a null or empty array.
        /// </summary>
        internal uint? ToUInt32(uint[] u)
        {
            if (u == null) return null;
            if (u.Length == 0) return null;
            return u[0];
        }

        /// <summary>
        /// Same first-element rule for ulong arrays.
        /// </summary>
        internal ulong? ToUInt64(ulong[] u)
        {
            if (u == null) return null;
            if (u.Length == 0) return null;
            return u[0];
        }

        /// <summary>
        /// Unlike the array overload, this needs exactly four bytes, read big-endian, e.g.
        /// {0x00,0x00,0x01,0x02} gives 258; any other length gives null.
        /// </summary>
        internal uint? ToUInt32(byte[] b)
        {
            if (b == null || b.Length != 4) return null;
            return ImGearCTools.Utils.GetUInt32Array(b, 0, ByteOrder.BigEndian);
        }

        /// <summary>
        /// Wraps a byte in a one-element array; null gives null, so the setters hand a null array
        /// on.
        /// </summary>
        internal byte[] FromByte(byte? u)
        {
            if (u == null)
                return null;
            byte[] b = { (byte)u };
            return b;
        }

        /// <summary>
        /// Wraps a ushort in a one-element array; null gives null.
        /// </summary>
        internal ushort[] FromUInt16(ushort? u)
        {
            if (u == null) return null;
            ushort[] b = { (ushort)u };
            return b;
        }

        /// <summary>
        /// Wraps a uint in a one-element array; null gives null.
        /// </summary>
        internal uint[] FromUInt32(uint? u)
        {
            if (u == null) return null;
            uint[] b = { (uint)u };
            return b;
        }

        /// <summary>
        /// Wraps a ulong in a one-element array; null gives null.
        /// </summary>
        internal ulong[] FromUInt64(ulong? u)
        {
            if (u == null) return null;
            ulong[] b = { (ulong)u };
            return b;
        }

        /// <summary>
        /// Writes the four bytes high byte first, the layout ToUInt32(byte[]) reads back, e.g. 258
        /// becomes {0x00,0x00,0x01,0x02}.
        /// </summary>
        internal byte[] BytesFromUInt32(uint? u)
        {
            if (u == null) return null;
            byte[] b = new byte[4];
            ImGearCTools.Utils.SetUInt32Array((uint)u, b, 0, ByteOrder.BigEndian);
            return b;
        }
        #endregion
        #endregion
    }
}
