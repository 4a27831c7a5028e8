using System;
using ImageGear.Core;
using App.ByteConversion;
using ResourceStrings = Resources.ResourceStrings;

namespace ImageGear.Formats.IPTC
{
	/// <summary>
	/// Represents the IPTC metadata block as a container for ImGearIPTCMetadataTree metadata (records and datasets)
	/// </summary>
	public class ImGearIPTCMetadata : ImGearFormatMetadata
	{
		#region Class construction

		/// <summary>
		/// Initialize a new instance of the ImGearIPTCMetadata class.
		/// </summary>
		public ImGearIPTCMetadata()
			: base(new ImGearMetadataTree(ImGearMetadataFormats.IPTC, Convert.ToInt32(ImGearIPTCTags.IPTC_FORMAT)))
		{
		}

		/// <summary>
		/// Initialize a new instance of the ImGearIPTCMetadata class over an existing metadata tree.
		/// </summary>
		/// <param name="tree">The metadata tree that holds the IPTC records.</param>
		internal ImGearIPTCMetadata(ImGearMetadataTree tree)
			: base(tree)
		{
		}

		#endregion

		#region Properties

		#region IPTCEnvelopeRecord_Record1

		/// <summary>
		/// Gets or sets model version (*Cannot be set to null after initial value is applied)
		/// </summary>
		public UInt16? ModelVersion
		{
			get
			{
				// Each record is a child tree keyed by its record number, and the getter returns
				// null whenever that child is missing.
				ImGearMetadataTree recordMetadata = GetRecordMetadata(1);
				if (recordMetadata != null)
				{
					// Only the first element is used. Extra stored values are ignored on read and
					// dropped on the next write.
					UInt16[] UInt16s = recordMetadata.GetUInt16Array(ImGearIPTCRecord1EnvDatasetTags.MODEL_VERSION);
					return FirstUInt16(UInt16s);
				}
				return null;
			}
			set
			{
				// A null value never creates the record. If the record is absent, setting null
				// does nothing at all.
				if (value != null)
					CreateRecordMetadata(1);
				// The lookup is repeated after the optional creation, so a non-null value always
				// finds a record here.
				ImGearMetadataTree recordMetadata = GetRecordMetadata(1);
				if (recordMetadata != null)
					recordMetadata.SetUInt16Array(ImGearMetadataFormats.IPTC_EnvDataset, ImGearIPTCRecord1EnvDatasetTags.MODEL_VERSION, GetUInt16s(value));
			}
		}

		/// <summary>
		/// Gets or sets destination (*Cannot be set to null after initial value is applied)
		/// </summary>
		public String[] Destination
		{
			get
			{
				ImGearMetadataTree recordMetadata = GetRecordMetadata(1);
				if (recordMetadata != null)
					return (recordMetadata.CollectStrings(ImGearIPTCRecord1EnvDatasetTags.DESTINATION));
				return null;
			}
			set
			{
				if (value != null)
					CreateRecordMetadata(1);
				ImGearMetadataTree recordMetadata = GetRecordMetadata(1);
				if (recordMetadata != null)
					recordMetadata.ReplaceStrings(ImGearMetadataFormats.IPTC_EnvDataset, ImGearIPTCRecord1EnvDatasetTags.DESTINATION, value);
			}
		}

		/// <summary>
		/// Gets or sets file format ID  (*Cannot be set to null after initial value is applied)
		/// </summary>
		public ImGearIPTCFileFormatID? FileFormat
		{
			get
			{
				ImGearMetadataTree recordMetadata = GetRecordMetadata(1);
				if (recordMetadata != null)
				{
					UInt16[] UInt16s = recordMetadata.GetUInt16Array(ImGearIPTCRecord1EnvDatasetTags.FILE_FORMAT);
					// An absent or empty dataset maps to null before the enum cast, so the cast
					// only ever sees a real value.
					UInt16? n16 = FirstUInt16(UInt16s);
					if (n16 == null)
						return null;

					// The number is cast without checking that it is a defined file format member,
					// so unknown IDs round-trip unchanged.
					return (ImGearIPTCFileFormatID)n16;
				}
				return null;
			}
			set
			{
				if (value != null)
					CreateRecordMetadata(1);
				ImGearMetadataTree recordMetadata = GetRecordMetadata(1);
				if (recordMetadata != null)
				{
					UInt16? n16 = null;
					// A null value is carried through as a null array, which leaves the decision
					// of what null means to SetUInt16Array.
					if (value != null)
						n16 = (UInt16)value;

					recordMetadata.SetUInt16Array(ImGearMetadataFormats.IPTC_EnvDataset, ImGearIPTCRecord1EnvDatasetTags.FILE_FORMAT, GetUInt16s(n16));
				}
			}
		}

		/// <summary>
		/// Gets or sets file format version (*Cannot be set to null after initial value is applied)
		/// </summary>
		public UInt16? FileFormatVersion
		{
			get
			{
				ImGearMetadataTree recordMetadata = GetRecordMetadata(1);
				if (recordMetadata != null)
				{
					UInt16[] UInt16s = recordMetadata.GetUInt16Array(ImGearIPTCRecord1EnvDatasetTags.FILE_FORMAT_VERSION);
					return FirstUInt16(UInt16s);
				}
				return null;
			}
			set
			{
				if (value != null)
					CreateRecordMetadata(1);
				ImGearMetadataTree recordMetadata = GetRecordMetadata(1);
				if (recordMetadata != null)
					recordMetadata.SetUInt16Array(ImGearMetadataFormats.IPTC_EnvDataset, ImGearIPTCRecord1EnvDatasetTags.FILE_FORMAT_VERSION, GetUInt16s(value));
			}
		}

		/// <summary>
		/// Gets or sets service identifier. (*Cannot be set to null after initial value is applied)
		/// </summary>
		public String ServiceIdentifier
		{
			get
			{
				ImGearMetadataTree recordMetadata = GetRecordMetadata(1);
				if (recordMetadata != null)
					return recordMetadata.GetString(ImGearIPTCRecord1EnvDatasetTags.SERVICE_IDENTIFIER);
				return null;
			}
			set
			{
				if (value != null)
					CreateRecordMetadata(1);
				ImGearMetadataTree recordMetadata = GetRecordMetadata(1);
				if (recordMetadata != null)
					recordMetadata.SetString(ImGearMetadataFormats.IPTC_EnvDataset, ImGearIPTCRecord1EnvDatasetTags.SERVICE_IDENTIFIER, value);
			}
		}

		/// <summary>
		/// Gets or sets envelope number. (*Cannot be set to null after initial value is applied)
		/// </summary>
		public String EnvelopeNumber
		{
			get
			{
				ImGearMetadataTree recordMetadata = GetRecordMetadata(1);
				if (recordMetadata != null)
					return recordMetadata.GetString(ImGearIPTCRecord1EnvDatasetTags.ENVELOPE_NUMBER);
				return null;
			}
			set
			{
				if (value != null)
					CreateRecordMetadata(1);
				ImGearMetadataTree recordMetadata = GetRecordMetadata(1);
				if (recordMetadata != null)
					recordMetadata.SetString(ImGearMetadataFormats.IPTC_EnvDataset, ImGearIPTCRecord1EnvDatasetTags.ENVELOPE_NUMBER, value);
			}
		}

		/// <summary>
		/// Gets or sets product ID. (*Cannot be set to null after initial value is applied)
		/// </summary>
		public String[] ProductID
		{
			get
			{
				ImGearMetadataTree recordMetadata = GetRecordMetadata(1);
				if (recordMetadata != null)
					return (recordMetadata.CollectStrings(ImGearIPTCRecord1EnvDatasetTags.PRODUCT_ID));
				return null;
			}
			set
			{
				if (value != null)
					CreateRecordMetadata(1);
				ImGearMetadataTree recordMetadata = GetRecordMetadata(1);
				if (recordMetadata != null)
					recordMetadata.ReplaceStrings(ImGearMetadataFormats.IPTC_EnvDataset, ImGearIPTCRecord1EnvDatasetTags.PRODUCT_ID, value);
			}
		}

		/// <summary>
		/// Gets or sets envelope priority. (*Cannot be set to null after initial value is applied)
		/// </summary>
		public String EnvelopePriority
		{
			get
			{
				ImGearMetadataTree recordMetadata = GetRecordMetadata(1);
				if (recordMetadata != null)
					return recordMetadata.GetString(ImGearIPTCRecord1EnvDatasetTags.ENVELOPE_PRIORITY);
				return null;
			}
			set
			{
				if (value != null)
					CreateRecordMetadata(1);
				ImGearMetadataTree recordMetadata = GetRecordMetadata(1);
				if (recordMetadata != null)
					recordMetadata.SetString(ImGearMetadataFormats.IPTC_EnvDataset, ImGearIPTCRecord1EnvDatasetTags.ENVELOPE_PRIORITY, value);
			}
		}

		/// <summary>
		/// Gets or sets date sent. (*Cannot be set to null after initial value is applied)
		/// </summary>
		public String DateSent
		{
			get
			{
				ImGearMetadataTree recordMetadata = GetRecordMetadata(1);
				if (recordMetadata != null)
					return recordMetadata.GetString(ImGearIPTCRecord1EnvDatasetTags.DATE_SENT);
				return null;
			}
			set
			{
				if (value != null)
					CreateRecordMetadata(1);
				ImGearMetadataTree recordMetadata = GetRecordMetadata(1);
				if (recordMetadata != null)
					recordMetadata.SetString(ImGearMetadataFormats.IPTC_EnvDataset, ImGearIPTCRecord1EnvDatasetTags.DATE_SENT, value);
			}
		}

		/// <summary>
		/// Gets or sets time sent. (*Cannot be set to null after initial value is applied)
		/// </summary>
		public String TimeSent
		{
			get
			{
				ImGearMetadataTree recordMetadata = GetRecordMetadata(1);
				if (recordMetadata != null)
					return recordMetadata.GetString(ImGearIPTCRecord1EnvDatasetTags.TIME_SENT);
				return null;
			}
			set
			{
				if (value != null)
					CreateRecordMetadata(1);
				ImGearMetadataTree recordMetadata = GetRecordMetadata(1);
				if (recordMetadata != null)
					recordMetadata.SetString(ImGearMetadataFormats.IPTC_EnvDataset, ImGearIPTCRecord1EnvDatasetTags.TIME_SENT, value);
			}
		}

		/// <summary>
		/// Gets or sets coded character set. (*Cannot be set to null after initial value is applied)
		/// </summary>
		public String CodedCharacterSet
		{
			get
			{
				ImGearMetadataTree recordMetadata = GetRecordMetadata(1);
				if (recordMetadata != null)
					return recordMetadata.GetString(ImGearIPTCRecord1EnvDatasetTags.CODED_CHARACTER_SET);
				return null;
			}
			set
			{
				if (value != null)
					CreateRecordMetadata(1);
				ImGearMetadataTree recordMetadata = GetRecordMetadata(1);
				if (recordMetadata != null)
					recordMetadata.SetString(ImGearMetadataFormats.IPTC_EnvDataset, ImGearIPTCRecord1EnvDatasetTags.CODED_CHARACTER_SET, value);
			}
		}

		/// <summary>
		/// Gets or sets unique name of object. (*Cannot be set to null after initial value is applied)
		/// </summary>
		public ImGearIPTCUNO? UNO
		{
			get
			{
				ImGearMetadataTree recordMetadata = GetRecordMetadata(1);
				if (recordMetadata != null)
				{
					String s = recordMetadata.GetString(ImGearIPTCRecord1EnvDatasetTags.UNO);
					// Malformed stored strings come back as null instead of throwing.
					return ParseUno(s);
				}
				return null;
			}
			set
			{
				if (value != null)
					CreateRecordMetadata(1);
				ImGearMetadataTree recordMetadata = GetRecordMetadata(1);
				if (recordMetadata != null)
					recordMetadata.SetString(ImGearMetadataFormats.IPTC_EnvDataset, ImGearIPTCRecord1EnvDatasetTags.UNO, GetString(value));
			}
		}

		/// <summary>
		/// Gets or sets a number identifying the Abstract Relationship Method. (*Cannot be set to null after initial value is applied)
		/// </summary>
		public UInt16? ARMIdentifier
		{
			get
			{
				ImGearMetadataTree recordMetadata = GetRecordMetadata(1);
				if (recordMetadata != null)
				{
					UInt16[] UInt16s = recordMetadata.GetUInt16Array(ImGearIPTCRecord1EnvDatasetTags.ARM_IDENTIFIER);
					return FirstUInt16(UInt16s);
				}
				return null;
			}
			set
			{
				if (value != null)
					CreateRecordMetadata(1);
				ImGearMetadataTree recordMetadata = GetRecordMetadata(1);
				if (recordMetadata != null)
					recordMetadata.SetUInt16Array(ImGearMetadataFormats.IPTC_EnvDataset, ImGearIPTCRecord1EnvDatasetTags.ARM_IDENTIFIER, GetUInt16s(value));
			}
		}

		/// <summary>
		/// Gets or sets the Abstract Relationship Method version identifier. (*Cannot be set to null after initial value is applied)
		/// </summary>
		public UInt16? ARMVersion
		{
			get
			{
				ImGearMetadataTree recordMetadata = GetRecordMetadata(1);
				if (recordMetadata != null)
				{
					UInt16[] UInt16s = recordMetadata.GetUInt16Array(ImGearIPTCRecord1EnvDatasetTags.ARM_VERSION);
					return FirstUInt16(UInt16s);
				}
				return null;
			}
			set
			{
				if (value != null)
					CreateRecordMetadata(1);
				ImGearMetadataTree recordMetadata = GetRecordMetadata(1);
				if (recordMetadata != null)
					recordMetadata.SetUInt16Array(ImGearMetadataFormats.IPTC_EnvDataset, ImGearIPTCRecord1EnvDatasetTags.ARM_VERSION, GetUInt16s(value));
			}
		}
		#endregion

		#region IPTCApplicationRecord_Record2

		/// <summary>
		/// Gets or sets the application record version (App record 2, dataset 0). (*Cannot be set to null after initial value is applied)
		/// </summary>
		public UInt16? Record2Version
		{
			get
			{
				ImGearMetadataTree recordMetadata = GetRecordMetadata(2);
				if(recordMetadata != null)
				{
					UInt16[] UInt16s = recordMetadata.GetUInt16Array(ImGearIPTCRecord2AppDatasetTags.RECORD_VERSION);
					return FirstUInt16(UInt16s);
				}
				return null;
			}
			set
			{
				if (value != null)
					CreateRecordMetadata(2);
				ImGearMetadataTree recordMetadata = GetRecordMetadata(2);
				if (recordMetadata != null)
					recordMetadata.SetUInt16Array(ImGearMetadataFormats.IPTC_AppDataset, ImGearIPTCRecord2AppDatasetTags.RECORD_VERSION, GetUInt16s(value));
			}
		}

		/// <summary>
		/// Gets or sets the object type reference. (*Cannot be set to null after initial value is applied)
		/// </summary>
		public ImGearIPTCObjectTypeReference? ObjectTypeReference
		{
			get
			{
				ImGearMetadataTree recordMetadata = GetRecordMetadata(2);
				if (recordMetadata != null)
				{
					String s = recordMetadata.GetString(ImGearIPTCRecord2AppDatasetTags.OBJ_TYPE_REF);
					// Unmapped strings read as null.
					return ParseObjectTypeReference(s);
				}
				return null;
			}
			set
			{
				if (value != null)
					CreateRecordMetadata(2);
				ImGearMetadataTree recordMetadata = GetRecordMetadata(2);
				if (recordMetadata != null)
					recordMetadata.SetString(ImGearMetadataFormats.IPTC_AppDataset, ImGearIPTCRecord2AppDatasetTags.OBJ_TYPE_REF, GetString(value));
			}
		}

		/// <summary>
		/// Gets the array of object attribute references. (*Cannot be set to null after initial value is applied)
		/// </summary>
		public ImGearIPTCObjectAttributeReference[] ObjectAttributeReference
		{
			get
			{
				ImGearMetadataTree recordMetadata = GetRecordMetadata(2);
				if (recordMetadata != null)
				{
					String[] ss = recordMetadata.CollectStrings(ImGearIPTCRecord2AppDatasetTags.OBJ_ATTRIBUTE_REF);
					// One enum element is produced for each stored string, in stored order.
					return ParseObjectAttributeReferences(ss);
				}
				return null;
			}
			set
			{
				if (value != null)
					CreateRecordMetadata(2);
				ImGearMetadataTree recordMetadata = GetRecordMetadata(2);
				if (recordMetadata != null)
					recordMetadata.ReplaceStrings(ImGearMetadataFormats.IPTC_AppDataset, ImGearIPTCRecord2AppDatasetTags.OBJ_ATTRIBUTE_REF, FormatObjectAttributeReferences(value));
			}
		}

		/// <summary>
		/// Gets or sets the object name. (*Cannot be set to null after initial value is applied)
		/// </summary>
		public String ObjectName
		{
			get
			{
				ImGearMetadataTree recordMetadata = GetRecordMetadata(2);
				if (recordMetadata != null)
					return recordMetadata.GetString(ImGearIPTCRecord2AppDatasetTags.OBJ_NAME);
				return null;
			}
			set
			{
				if (value != null)
					CreateRecordMetadata(2);
				ImGearMetadataTree recordMetadata = GetRecordMetadata(2);
				if (recordMetadata != null)
					recordMetadata.SetString(ImGearMetadataFormats.IPTC_AppDataset, ImGearIPTCRecord2AppDatasetTags.OBJ_NAME, value);
			}
		}

		/// <summary>
		/// Gets or sets the editorial status. (*Cannot be set to null after initial value is applied)
		/// </summary>
		public String EditStatus
		{
			get
			{
				ImGearMetadataTree recordMetadata = GetRecordMetadata(2);
				if (recordMetadata != null)
					return recordMetadata.GetString(ImGearIPTCRecord2AppDatasetTags.EDIT_STATUS);
				return null;
			}
			set
			{
				if (value != null)
					CreateRecordMetadata(2);
				ImGearMetadataTree recordMetadata = GetRecordMetadata(2);
				if (recordMetadata != null)
					recordMetadata.SetString(ImGearMetadataFormats.IPTC_AppDataset, ImGearIPTCRecord2AppDatasetTags.EDIT_STATUS, value);
			}
		}

		/// <summary>
		/// Gets or sets the editorial update. (*Cannot be set to null after initial value is applied)
		/// </summary>
		public String EditorialUpdate
		{
			get
			{
				ImGearMetadataTree recordMetadata = GetRecordMetadata(2);
				if (recordMetadata != null)
					return recordMetadata.GetString(ImGearIPTCRecord2AppDatasetTags.EDITORIAL_UPDATE);
				return null;
			}
			set
			{
				if (value != null)
					CreateRecordMetadata(2);
				ImGearMetadataTree recordMetadata = GetRecordMetadata(2);
				if (recordMetadata != null)
					recordMetadata.SetString(ImGearMetadataFormats.IPTC_AppDataset, ImGearIPTCRecord2AppDatasetTags.EDITORIAL_UPDATE, value);
			}
		}

		/// <summary>
		/// Gets or sets the urgency. (*Cannot be set to null after initial value is applied)
		/// </summary>
		public String Urgency
		{
			get
			{
				ImGearMetadataTree recordMetadata = GetRecordMetadata(2);
				if (recordMetadata != null)
					return recordMetadata.GetString(ImGearIPTCRecord2AppDatasetTags.URGENCY);
				return null;
			}
			set
			{
				if (value != null)
					CreateRecordMetadata(2);
				ImGearMetadataTree recordMetadata = GetRecordMetadata(2);
				if (recordMetadata != null)
					recordMetadata.SetString(ImGearMetadataFormats.IPTC_AppDataset, ImGearIPTCRecord2AppDatasetTags.URGENCY, value);
			}
		}

		/// <summary>
		/// Gets subject reference. (*Cannot be set to null after initial value is applied)
		/// </summary>
		public ImGearIPTCSubjectReference[] SubjectReference
		{
			get
			{
				ImGearMetadataTree recordMetadata = GetRecordMetadata(2);
				if (recordMetadata != null)
				{
					String[] ss = recordMetadata.CollectStrings(ImGearIPTCRecord2AppDatasetTags.SUBJECT_REFERENCE);
					return ParseSubjectReferences(ss);
				}
				return null;
			}
			set
			{
				if (value != null)
					CreateRecordMetadata(2);
				ImGearMetadataTree recordMetadata = GetRecordMetadata(2);
				if (recordMetadata != null)
					recordMetadata.ReplaceStrings(ImGearMetadataFormats.IPTC_AppDataset, ImGearIPTCRecord2AppDatasetTags.SUBJECT_REFERENCE, FormatSubjectReferences(value));
			}
		}

		/// <summary>
		/// Gets or sets the object category. (*Cannot be set to null after initial value is applied)
		/// </summary>
		public String Category
		{
			get
			{
				ImGearMetadataTree recordMetadata = GetRecordMetadata(2);
				if (recordMetadata != null)
					return recordMetadata.GetString(ImGearIPTCRecord2AppDatasetTags.CATEGORY);
				return null;
			}
			set
			{
				if (value != null)
					CreateRecordMetadata(2);
				ImGearMetadataTree recordMetadata = GetRecordMetadata(2);
				if (recordMetadata != null)
					recordMetadata.SetString(ImGearMetadataFormats.IPTC_AppDataset, ImGearIPTCRecord2AppDatasetTags.CATEGORY, value);
			}
		}

		/// <summary>
		/// Gets or sets the object suplemental category. (*Cannot be set to null after initial value is applied)
		/// </summary>
		public String[] SupplementalCategory
		{
			get
			{
				ImGearMetadataTree recordMetadata = GetRecordMetadata(2);
				if (recordMetadata != null)
					return recordMetadata.CollectStrings(ImGearIPTCRecord2AppDatasetTags.SUPPLEMENTAL_CATEGORY);
				return null;
			}
			set
			{
				if (value != null)
					CreateRecordMetadata(2);
				ImGearMetadataTree recordMetadata = GetRecordMetadata(2);
				if (recordMetadata != null)
					recordMetadata.ReplaceStrings(ImGearMetadataFormats.IPTC_AppDataset, ImGearIPTCRecord2AppDatasetTags.SUPPLEMENTAL_CATEGORY, value);
			}
		}

		/// <summary>
		/// Gets or sets the fixture identifier. (*Cannot be set to null after initial value is applied)
		/// </summary>
		public String FixtureIdentifier
		{
			get
			{
				ImGearMetadataTree recordMetadata = GetRecordMetadata(2);
				if (recordMetadata != null)
					return recordMetadata.GetString(ImGearIPTCRecord2AppDatasetTags.FIXTURE_IDENTIFIER);
				return null;
			}
			set
			{
				if (value != null)
					CreateRecordMetadata(2);
				ImGearMetadataTree recordMetadata = GetRecordMetadata(2);
				if (recordMetadata != null)
					recordMetadata.SetString(ImGearMetadataFormats.IPTC_AppDataset, ImGearIPTCRecord2AppDatasetTags.FIXTURE_IDENTIFIER, value);
			}
		}

		/// <summary>
		/// Gets or sets the keywords. (*Cannot be set to null after initial value is applied)
		/// </summary>
		public String[] Keywords
		{
			get
			{
				ImGearMetadataTree recordMetadata = GetRecordMetadata(2);
				if (recordMetadata != null)
					return recordMetadata.CollectStrings(ImGearIPTCRecord2AppDatasetTags.KEYWORDS);
				return null;
			}
			set
			{
				if (value != null)
					CreateRecordMetadata(2);
				ImGearMetadataTree recordMetadata = GetRecordMetadata(2);
				if (recordMetadata != null)
					recordMetadata.ReplaceStrings(ImGearMetadataFormats.IPTC_AppDataset, ImGearIPTCRecord2AppDatasetTags.KEYWORDS, value);
			}
		}

		/// <summary>
		/// Gets or sets the code of a content location. (*Cannot be set to null after initial value is applied)
		/// </summary>
		public String[] ContentLocationCode
		{
			get
			{
				ImGearMetadataTree recordMetadata = GetRecordMetadata(2);
				if (recordMetadata != null)
					return recordMetadata.CollectStrings(ImGearIPTCRecord2AppDatasetTags.CONTENT_LOCATION_CODE);
				return null;
			}
			set
			{
				if (value != null)
					CreateRecordMetadata(2);
				ImGearMetadataTree recordMetadata = GetRecordMetadata(2);
				if (recordMetadata != null)
					recordMetadata.ReplaceStrings(ImGearMetadataFormats.IPTC_AppDataset, ImGearIPTCRecord2AppDatasetTags.CONTENT_LOCATION_CODE, value);
			}
		}

		/// <summary>
		/// Gets or sets the name of a content location. (*Cannot be set to null after initial value is applied)
		/// </summary>
		public String[] ContentLocationName
		{
			get
			{
				ImGearMetadataTree recordMetadata = GetRecordMetadata(2);
				if (recordMetadata != null)
					return recordMetadata.CollectStrings(ImGearIPTCRecord2AppDatasetTags.CONTENT_LOCATION_NAME);
				return null;
			}
			set
			{
				if (value != null)
					CreateRecordMetadata(2);
				ImGearMetadataTree recordMetadata = GetRecordMetadata(2);
				if (recordMetadata != null)
					recordMetadata.ReplaceStrings(ImGearMetadataFormats.IPTC_AppDataset, ImGearIPTCRecord2AppDatasetTags.CONTENT_LOCATION_NAME, value);
			}
		}

		/// <summary>
		///  Gets or sets the release date. (*Cannot be set to null after initial value is applied)
		/// </summary>
		public String ReleaseDate
		{
			get
			{
				ImGearMetadataTree recordMetadata = GetRecordMetadata(2);
				if (recordMetadata != null)
					return recordMetadata.GetString(ImGearIPTCRecord2AppDatasetTags.RELEASE_DATE);
				return null;
			}
			set
			{
				if (value != null)
					CreateRecordMetadata(2);
				ImGearMetadataTree recordMetadata = GetRecordMetadata(2);
				if (recordMetadata != null)
					recordMetadata.SetString(ImGearMetadataFormats.IPTC_AppDataset, ImGearIPTCRecord2AppDatasetTags.RELEASE_DATE, value);
			}
		}

		/// <summary>
		///  Gets or sets the release time. (*Cannot be set to null after initial value is applied)
		/// </summary>
		public String ReleaseTime
		{
			get
			{
				ImGearMetadataTree recordMetadata = GetRecordMetadata(2);
				if (recordMetadata != null)
					return recordMetadata.GetString(ImGearIPTCRecord2AppDatasetTags.RELEASE_TIME);
				return null;
			}
			set
			{
				if (value != null)
					CreateRecordMetadata(2);
				ImGearMetadataTree recordMetadata = GetRecordMetadata(2);
				if (recordMetadata != null)
					recordMetadata.SetString(ImGearMetadataFormats.IPTC_AppDataset, ImGearIPTCRecord2AppDatasetTags.RELEASE_TIME, value);
			}
		}

		/// <summary>
		/// Gets or sets the date after which provided information should not be used. (*Cannot be set to null after initial value is applied)
		/// </summary>
		public String ExpirationDate
		{
			get
			{
				ImGearMetadataTree recordMetadata = GetRecordMetadata(2);
				if (recordMetadata != null)
					return recordMetadata.GetString(ImGearIPTCRecord2AppDatasetTags.EXPIRATION_DATE);
				return null;
			}
			set
			{
				if (value != null)
					CreateRecordMetadata(2);
				ImGearMetadataTree recordMetadata = GetRecordMetadata(2);
				if (recordMetadata != null)
					recordMetadata.SetString(ImGearMetadataFormats.IPTC_AppDataset, ImGearIPTCRecord2AppDatasetTags.EXPIRATION_DATE, value);
			}
		}

		/// <summary>
		/// Gets or sets the time after which provided information should not be used. (*Cannot be set to null after initial value is applied)
		/// </summary>
		public String ExpirationTime
		{
			get
			{
				ImGearMetadataTree recordMetadata = GetRecordMetadata(2);
				if (recordMetadata != null)
					return recordMetadata.GetString(ImGearIPTCRecord2AppDatasetTags.EXPIRATION_TIME);
				return null;
			}
			set
			{
				if (value != null)
					CreateRecordMetadata(2);
				ImGearMetadataTree recordMetadata = GetRecordMetadata(2);
				if (recordMetadata != null)
					recordMetadata.SetString(ImGearMetadataFormats.IPTC_AppDataset, ImGearIPTCRecord2AppDatasetTags.EXPIRATION_TIME, value);
			}
		}

		/// <summary>
		/// Gets or sets the special instructions. (*Cannot be set to null after initial value is applied)
		/// </summary>
		public String SpecialInstructions
		{
			get
			{
				ImGearMetadataTree recordMetadata = GetRecordMetadata(2);
				if (recordMetadata != null)
					return recordMetadata.GetString(ImGearIPTCRecord2AppDatasetTags.SPECIAL_INSTRUCTIONS);
				return null;
			}
			set
			{
				if (value != null)
					CreateRecordMetadata(2);
				ImGearMetadataTree recordMetadata = GetRecordMetadata(2);
				if (recordMetadata != null)
					recordMetadata.SetString(ImGearMetadataFormats.IPTC_AppDataset, ImGearIPTCRecord2AppDatasetTags.SPECIAL_INSTRUCTIONS, value);
			}
		}

		/// <summary>
		/// Gets or sets the object disposition information. (*Cannot be set to null after initial value is applied)
		/// </summary>
		public ImGearIPTCActionAdvised? ActionAdvised
		{
			get
			{
				ImGearMetadataTree recordMetadata = GetRecordMetadata(2);
				if (recordMetadata != null)
				{
					String s = recordMetadata.GetString(ImGearIPTCRecord2AppDatasetTags.ACTION_ADVISED);
					// This can throw on non-numeric stored text, unlike most getters here, which
					// return null.
					return ParseActionAdvised(s);
				}
				return null;
			}
			set
			{
				if (value != null)
					CreateRecordMetadata(2);
				ImGearMetadataTree recordMetadata = GetRecordMetadata(2);
				if (recordMetadata != null)
					recordMetadata.SetString(ImGearMetadataFormats.IPTC_AppDataset, ImGearIPTCRecord2AppDatasetTags.ACTION_ADVISED, FormatActionAdvised(value));
			}
		}

		/// <summary>
		/// Gets or sets reference service information. (*Cannot be set to null after initial value is applied)
		/// </summary>
		public String[] ReferenceService
		{
			get
			{
				ImGearMetadataTree recordMetadata = GetRecordMetadata(2);
				if (recordMetadata != null)
					return recordMetadata.CollectStrings(ImGearIPTCRecord2AppDatasetTags.REFERENCE_SERVICE);
				return null;
			}
			set
			{
				if (value != null)
					CreateRecordMetadata(2);
				ImGearMetadataTree recordMetadata = GetRecordMetadata(2);
				if (recordMetadata != null)
					recordMetadata.ReplaceStrings(ImGearMetadataFormats.IPTC_AppDataset, ImGearIPTCRecord2AppDatasetTags.REFERENCE_SERVICE, value);
			}
		}

		/// <summary>
		/// Gets or sets reference date information. (*Cannot be set to null after initial value is applied)
		/// </summary>
		public String[] ReferenceDate
		{
			get
			{
				ImGearMetadataTree recordMetadata = GetRecordMetadata(2);
				if (recordMetadata != null)
					return recordMetadata.CollectStrings(ImGearIPTCRecord2AppDatasetTags.REFERENCE_DATE);
				return null;
			}
			set
			{
				if (value != null)
					CreateRecordMetadata(2);
				ImGearMetadataTree recordMetadata = GetRecordMetadata(2);
				if (recordMetadata != null)
					recordMetadata.ReplaceStrings(ImGearMetadataFormats.IPTC_AppDataset, ImGearIPTCRecord2AppDatasetTags.REFERENCE_DATE, value);
			}
		}

		/// <summary>
		/// Gets reference number information. (*Cannot be set to null after initial value is applied)
		/// </summary>
		public String[] ReferenceNumber
		{
			get
			{
				ImGearMetadataTree recordMetadata = GetRecordMetadata(2);
				if (recordMetadata != null)
					return recordMetadata.CollectStrings(ImGearIPTCRecord2AppDatasetTags.REFERENCE_NUMBER);
				return null;
			}
			set
			{
				if (value != null)
					CreateRecordMetadata(2);
				ImGearMetadataTree recordMetadata = GetRecordMetadata(2);
				if (recordMetadata != null)
					recordMetadata.ReplaceStrings(ImGearMetadataFormats.IPTC_AppDataset, ImGearIPTCRecord2AppDatasetTags.REFERENCE_NUMBER, value);
			}
		}

		/// <summary>
		/// Gets or sets date intellectual content was created. (*Cannot be set to null after initial value is applied)
		/// </summary>
		public String DateCreated
		{
			get
			{
				ImGearMetadataTree recordMetadata = GetRecordMetadata(2);
				if (recordMetadata != null)
					return recordMetadata.GetString(ImGearIPTCRecord2AppDatasetTags.DATE_CREATED);
				return null;
			}
			set
			{
				if (value != null)
					CreateRecordMetadata(2);
				ImGearMetadataTree recordMetadata = GetRecordMetadata(2);
				if (recordMetadata != null)
					recordMetadata.SetString(ImGearMetadataFormats.IPTC_AppDataset, ImGearIPTCRecord2AppDatasetTags.DATE_CREATED, value);
			}
		}

		/// <summary>
		/// Gets or sets time intellectual content was created. (*Cannot be set to null after initial value is applied)
		/// </summary>
		public String TimeCreated
		{
			get
			{
				ImGearMetadataTree recordMetadata = GetRecordMetadata(2);
				if (recordMetadata != null)
					return recordMetadata.GetString(ImGearIPTCRecord2AppDatasetTags.TIME_CREATED);
				return null;
			}
			set
			{
				if (value != null)
					CreateRecordMetadata(2);
				ImGearMetadataTree recordMetadata = GetRecordMetadata(2);
				if (recordMetadata != null)
					recordMetadata.SetString(ImGearMetadataFormats.IPTC_AppDataset, ImGearIPTCRecord2AppDatasetTags.TIME_CREATED, value);
			}
		}

		/// <summary>
		/// Gets or sets data renditions digital creation date. (*Cannot be set to null after initial value is applied)
		/// </summary>
		public String DigitalCreationDate
		{
			get
			{
				ImGearMetadataTree recordMetadata = GetRecordMetadata(2);
				if (recordMetadata != null)
					return recordMetadata.GetString(ImGearIPTCRecord2AppDatasetTags.DIGITAL_CREATION_DATE);
				return null;
			}
			set
			{
				if (value != null)
					CreateRecordMetadata(2);
				ImGearMetadataTree recordMetadata = GetRecordMetadata(2);
				if (recordMetadata != null)
					recordMetadata.SetString(ImGearMetadataFormats.IPTC_AppDataset, ImGearIPTCRecord2AppDatasetTags.DIGITAL_CREATION_DATE, value);
			}
		}

		/// <summary>
		/// Gets or sets data renditions digital creation time. (*Cannot be set to null after initial value is applied)
		/// </summary>
		public String DigitalCreationTime
		{
			get
			{
				ImGearMetadataTree recordMetadata = GetRecordMetadata(2);
				if (recordMetadata != null)
					return recordMetadata.GetString(ImGearIPTCRecord2AppDatasetTags.DIGITAL_CREATION_TIME);
				return null;
			}
			set
			{
				if (value != null)
					CreateRecordMetadata(2);
				ImGearMetadataTree recordMetadata = GetRecordMetadata(2);
				if (recordMetadata != null)
					recordMetadata.SetString(ImGearMetadataFormats.IPTC_AppDataset, ImGearIPTCRecord2AppDatasetTags.DIGITAL_CREATION_TIME, value);
			}
		}

		/// <summary>
		/// Gets or sets originating program. (*Cannot be set to null after initial value is applied)
		/// </summary>
		public String OriginatingProgram
		{
			get
			{
				ImGearMetadataTree recordMetadata = GetRecordMetadata(2);
				if (recordMetadata != null)
					return recordMetadata.GetString(ImGearIPTCRecord2AppDatasetTags.ORIGINATING_PROGRAM);
				return null;
			}
			set
			{
				if (value != null)
					CreateRecordMetadata(2);
				ImGearMetadataTree recordMetadata = GetRecordMetadata(2);
				if (recordMetadata != null)
					recordMetadata.SetString(ImGearMetadataFormats.IPTC_AppDataset, ImGearIPTCRecord2AppDatasetTags.ORIGINATING_PROGRAM, value);
			}
		}

		/// <summary>
		/// Gets or sets program version. (*Cannot be set to null after initial value is applied)
		/// </summary>
		public String ProgramVersion
		{
			get
			{
				ImGearMetadataTree recordMetadata = GetRecordMetadata(2);
				if (recordMetadata != null)
					return recordMetadata.GetString(ImGearIPTCRecord2AppDatasetTags.PROGRAM_VERSION);
				return null;
			}
			set
			{
				if (value != null)
					CreateRecordMetadata(2);
				ImGearMetadataTree recordMetadata = GetRecordMetadata(2);
				if (recordMetadata != null)
					recordMetadata.SetString(ImGearMetadataFormats.IPTC_AppDataset, ImGearIPTCRecord2AppDatasetTags.PROGRAM_VERSION, value);
			}
		}

		/// <summary>
		/// Gets or sets object cycle. (*Cannot be set to null after initial value is applied)
		/// </summary>
		public ImGearIPTCObjectCycle? ObjectCycle
		{
			get
			{
				ImGearMetadataTree recordMetadata = GetRecordMetadata(2);
				if (recordMetadata != null)
				{
					String s = recordMetadata.GetString(ImGearIPTCRecord2AppDatasetTags.OBJECT_CYCLE);
					// Stored codes longer than one character read as null.
					return ParseObjectCycle(s);
				}
				return null;
			}
			set
			{
				if (value != null)
					CreateRecordMetadata(2);
				ImGearMetadataTree recordMetadata = GetRecordMetadata(2);
				if (recordMetadata != null)
					recordMetadata.SetString(ImGearMetadataFormats.IPTC_AppDataset, ImGearIPTCRecord2AppDatasetTags.OBJECT_CYCLE, GetString(value));
			}
		}

		/// <summary>
		/// Gets the by line. (*Cannot be set to null after initial value is applied)
		/// </summary>
		public String[] ByLine
		{
			get
			{
				ImGearMetadataTree recordMetadata = GetRecordMetadata(2);
				if (recordMetadata != null)
					return recordMetadata.CollectStrings(ImGearIPTCRecord2AppDatasetTags.BY_LINE);
				return null;
			}
			set
			{
				if (value != null)
					CreateRecordMetadata(2);
				ImGearMetadataTree recordMetadata = GetRecordMetadata(2);
				if (recordMetadata != null)
					recordMetadata.ReplaceStrings(ImGearMetadataFormats.IPTC_AppDataset, ImGearIPTCRecord2AppDatasetTags.BY_LINE, value);
			}
		}

		/// <summary>
		/// Gets the by line title. (*Cannot be set to null after initial value is applied)
		/// </summary>
		public String[] ByLineTitle
		{
			get
			{
				ImGearMetadataTree recordMetadata = GetRecordMetadata(2);
				if (recordMetadata != null)
					return recordMetadata.CollectStrings(ImGearIPTCRecord2AppDatasetTags.BY_LINE_TITLE);
				return null;
			}
			set
			{
				if (value != null)
					CreateRecordMetadata(2);
				ImGearMetadataTree recordMetadata = GetRecordMetadata(2);
				if (recordMetadata != null)
					recordMetadata.ReplaceStrings(ImGearMetadataFormats.IPTC_AppDataset, ImGearIPTCRecord2AppDatasetTags.BY_LINE_TITLE, value);
			}
		}

		/// <summary>
		/// Gets the city. (*Cannot be set to null after initial value is applied)
		/// </summary>
		public String City
		{
			get
			{
				ImGearMetadataTree recordMetadata = GetRecordMetadata(2);
				if (recordMetadata != null)
					return recordMetadata.GetString(ImGearIPTCRecord2AppDatasetTags.CITY);
				return null;
			}
			set
			{
				if (value != null)
					CreateRecordMetadata(2);
				ImGearMetadataTree recordMetadata = GetRecordMetadata(2);
				if (recordMetadata != null)
					recordMetadata.SetString(ImGearMetadataFormats.IPTC_AppDataset, ImGearIPTCRecord2AppDatasetTags.CITY, value);
			}
		}

		/// <summary>
		/// Gets the sub-location. (*Cannot be set to null after initial value is applied)
		/// </summary>
		public String Sublocation
		{
			get
			{
				ImGearMetadataTree recordMetadata = GetRecordMetadata(2);
				if (recordMetadata != null)
					return recordMetadata.GetString(ImGearIPTCRecord2AppDatasetTags.SUBLOCATION);
				return null;
			}
			set
			{
				if (value != null)
					CreateRecordMetadata(2);
				ImGearMetadataTree recordMetadata = GetRecordMetadata(2);
				if (recordMetadata != null)
					recordMetadata.SetString(ImGearMetadataFormats.IPTC_AppDataset, ImGearIPTCRecord2AppDatasetTags.SUBLOCATION, value);
			}
		}

		/// <summary>
		/// Gets the province state. (*Cannot be set to null after initial value is applied)
		/// </summary>
		public String ProvinceState
		{
			get
			{
				ImGearMetadataTree recordMetadata = GetRecordMetadata(2);
				if (recordMetadata != null)
					return recordMetadata.GetString(ImGearIPTCRecord2AppDatasetTags.PROVINCE_STATE);
				return null;
			}
			set
			{
				if (value != null)
					CreateRecordMetadata(2);
				ImGearMetadataTree recordMetadata = GetRecordMetadata(2);
				if (recordMetadata != null)
					recordMetadata.SetString(ImGearMetadataFormats.IPTC_AppDataset, ImGearIPTCRecord2AppDatasetTags.PROVINCE_STATE, value);
			}
		}

		/// <summary>
		/// Gets the country code. (*Cannot be set to null after initial value is applied)
		/// </summary>
		public String[] CountryPrimaryLocationCode
		{
			get
			{
				ImGearMetadataTree recordMetadata = GetRecordMetadata(2);
				if (recordMetadata != null)
					return recordMetadata.CollectStrings(ImGearIPTCRecord2AppDatasetTags.COUNTRY_PRIMARY_LOC_CODE);
				return null;
			}
			set
			{
				if (value != null)
					CreateRecordMetadata(2);
				ImGearMetadataTree recordMetadata = GetRecordMetadata(2);
				if (recordMetadata != null)
					recordMetadata.ReplaceStrings(ImGearMetadataFormats.IPTC_AppDataset, ImGearIPTCRecord2AppDatasetTags.COUNTRY_PRIMARY_LOC_CODE, value);
			}
		}

		/// <summary>
		/// Gets the country name. (*Cannot be set to null after initial value is applied)
		/// </summary>
		public String[] CountryPrimaryLocationName
		{
			get
			{
				ImGearMetadataTree recordMetadata = GetRecordMetadata(2);
				if (recordMetadata != null)
					return recordMetadata.CollectStrings(ImGearIPTCRecord2AppDatasetTags.COUNTRY_PRIMARY_LOC_NAME);
				return null;
			}
			set
			{
				if (value != null)
					CreateRecordMetadata(2);
				ImGearMetadataTree recordMetadata = GetRecordMetadata(2);
				if (recordMetadata != null)
					recordMetadata.ReplaceStrings(ImGearMetadataFormats.IPTC_AppDataset, ImGearIPTCRecord2AppDatasetTags.COUNTRY_PRIMARY_LOC_NAME, value);
			}
		}

		/// <summary>
		/// Gets or sets original transmission reference. (*Cannot be set to null after initial value is applied)
		/// </summary>
		public String OriginalTransmissionReference
		{
			get
			{
				ImGearMetadataTree recordMetadata = GetRecordMetadata(2);
				if (recordMetadata != null)
					return recordMetadata.GetString(ImGearIPTCRecord2AppDatasetTags.ORIGINAL_TRANSM_REF);
				return null;
			}
			set
			{
				if (value != null)
					CreateRecordMetadata(2);
				ImGearMetadataTree recordMetadata = GetRecordMetadata(2);
				if (recordMetadata != null)
					recordMetadata.SetString(ImGearMetadataFormats.IPTC_AppDataset, ImGearIPTCRecord2AppDatasetTags.ORIGINAL_TRANSM_REF, value);
			}
		}

		/// <summary>
		/// Gets or sets headline. (*Cannot be set to null after initial value is applied)
		/// </summary>
		public String Headline
		{
			get
			{
				ImGearMetadataTree recordMetadata = GetRecordMetadata(2);
				if (recordMetadata != null)
					return recordMetadata.GetString(ImGearIPTCRecord2AppDatasetTags.HEADLINE);
				return null;
			}
			set
			{
				if (value != null)
					CreateRecordMetadata(2);
				ImGearMetadataTree recordMetadata = GetRecordMetadata(2);
				if (recordMetadata != null)
					recordMetadata.SetString(ImGearMetadataFormats.IPTC_AppDataset, ImGearIPTCRecord2AppDatasetTags.HEADLINE, value);
			}
		}

		/// <summary>
		/// Gets or sets credit. (*Cannot be set to null after initial value is applied)
		/// </summary>
		public String Credit
		{
			get
			{
				ImGearMetadataTree recordMetadata = GetRecordMetadata(2);
				if (recordMetadata != null)
					return recordMetadata.GetString(ImGearIPTCRecord2AppDatasetTags.CREDIT);
				return null;
			}
			set
			{
				if (value != null)
					CreateRecordMetadata(2);
				ImGearMetadataTree recordMetadata = GetRecordMetadata(2);
				if (recordMetadata != null)
					recordMetadata.SetString(ImGearMetadataFormats.IPTC_AppDataset, ImGearIPTCRecord2AppDatasetTags.CREDIT, value);
			}
		}

		/// <summary>
		/// Gets or sets source. (*Cannot be set to null after initial value is applied)
		/// </summary>
		public String Source
		{
			get
			{
				ImGearMetadataTree recordMetadata = GetRecordMetadata(2);
				if (recordMetadata != null)
					return recordMetadata.GetString(ImGearIPTCRecord2AppDatasetTags.SOURCE);
				return null;
			}
			set
			{
				if (value != null)
					CreateRecordMetadata(2);
				ImGearMetadataTree recordMetadata = GetRecordMetadata(2);
				if (recordMetadata != null)
					recordMetadata.SetString(ImGearMetadataFormats.IPTC_AppDataset, ImGearIPTCRecord2AppDatasetTags.SOURCE, value);
			}
		}

		/// <summary>
		/// Gets or sets copyright notice. (*Cannot be set to null after initial value is applied)
		/// </summary>
		public String CopyrightNotice
		{
			get
			{
				ImGearMetadataTree recordMetadata = GetRecordMetadata(2);
				if (recordMetadata != null)
					return recordMetadata.GetString(ImGearIPTCRecord2AppDatasetTags.COPYRIGHT_NOTICE);
				return null;
			}
			set
			{
				if (value != null)
					CreateRecordMetadata(2);
				ImGearMetadataTree recordMetadata = GetRecordMetadata(2);
				if (recordMetadata != null)
					recordMetadata.SetString(ImGearMetadataFormats.IPTC_AppDataset, ImGearIPTCRecord2AppDatasetTags.COPYRIGHT_NOTICE, value);
			}
		}

		/// <summary>
		/// Gets the contact. (*Cannot be set to null after initial value is applied)
		/// </summary>
		public String[] Contact
		{
			get
			{
				ImGearMetadataTree recordMetadata = GetRecordMetadata(2);
				if (recordMetadata != null)
					return recordMetadata.CollectStrings(ImGearIPTCRecord2AppDatasetTags.CONTACT);
				return null;
			}
			set
			{
				if (value != null)
					CreateRecordMetadata(2);
				ImGearMetadataTree recordMetadata = GetRecordMetadata(2);
				if (recordMetadata != null)
					recordMetadata.ReplaceStrings(ImGearMetadataFormats.IPTC_AppDataset, ImGearIPTCRecord2AppDatasetTags.CONTACT, value);
			}
		}

		/// <summary>
		/// Gets or sets caption, abstract. (*Cannot be set to null after initial value is applied)
		/// </summary>
		public String Caption_Abstract
		{
			get
			{
				ImGearMetadataTree recordMetadata = GetRecordMetadata(2);
				if (recordMetadata != null)
					return recordMetadata.GetString(ImGearIPTCRecord2AppDatasetTags.CAPTION_ABSTRACT);
				return null;
			}
			set
			{
				if (value != null)
					CreateRecordMetadata(2);
				ImGearMetadataTree recordMetadata = GetRecordMetadata(2);
				if (recordMetadata != null)
					recordMetadata.SetString(ImGearMetadataFormats.IPTC_AppDataset, ImGearIPTCRecord2AppDatasetTags.CAPTION_ABSTRACT, value);
			}
		}

		/// <summary>
		/// Gets the writer editor. (*Cannot be set to null after initial value is applied)
		/// </summary>
		public String[] Writer_Editor
		{
			get
			{
				ImGearMetadataTree recordMetadata = GetRecordMetadata(2);
				if (recordMetadata != null)
					return recordMetadata.CollectStrings(ImGearIPTCRecord2AppDatasetTags.WRITER_EDITOR);
				return null;
			}
			set
			{
				if (value != null)
					CreateRecordMetadata(2);
				ImGearMetadataTree recordMetadata = GetRecordMetadata(2);
				if (recordMetadata != null)
					recordMetadata.ReplaceStrings(ImGearMetadataFormats.IPTC_AppDataset, ImGearIPTCRecord2AppDatasetTags.WRITER_EDITOR, value);
			}
		}

		/// <summary>
		/// Gets or sets rasterized caption. (*Cannot be set to null after initial value is applied)
		/// </summary>
		public Byte[] RasterizedCaption
		{
			get
			{
				ImGearMetadataTree recordMetadata = GetRecordMetadata(2);
				if (recordMetadata != null)
					return recordMetadata.GetUInt8Array(ImGearIPTCRecord2AppDatasetTags.RASTERIZED_CAPTION);
				return null;
			}
			set
			{
				if (value != null)
					CreateRecordMetadata(2);
				ImGearMetadataTree recordMetadata = GetRecordMetadata(2);
				if (recordMetadata != null)
					recordMetadata.SetUInt8Array(ImGearMetadataFormats.IPTC_AppDataset, ImGearIPTCRecord2AppDatasetTags.RASTERIZED_CAPTION, value);
			}
		}

		/// <summary>
		/// Gets or sets image type. (*Cannot be set to null after initial value is applied)
		/// </summary>
		public ImGearIPTCImageType? ImageType
		{
			get
			{
				ImGearMetadataTree recordMetadata = GetRecordMetadata(2);
				if (recordMetadata != null)
				{
					String s = recordMetadata.GetString(ImGearIPTCRecord2AppDatasetTags.IMAGE_TYPE);
					// Values shorter than two characters or with unlisted codes read as null.
					return ParseImageType(s);
				}
				return null;
			}
			set
			{
				if (value != null)
					CreateRecordMetadata(2);
				ImGearMetadataTree recordMetadata = GetRecordMetadata(2);
				if (recordMetadata != null)
					recordMetadata.SetString(ImGearMetadataFormats.IPTC_AppDataset, ImGearIPTCRecord2AppDatasetTags.IMAGE_TYPE, GetString(value));
			}
		}

		/// <summary>
		/// Gets or sets image orientation. (*Cannot be set to null after initial value is applied)
		/// </summary>
		public ImGearIPTCImageOrientation? ImageOrientation
		{
			get
			{
				ImGearMetadataTree recordMetadata = GetRecordMetadata(2);
				if (recordMetadata != null)
				{
					String s = recordMetadata.GetString(ImGearIPTCRecord2AppDatasetTags.IMAGE_ORIENTATION);
					// Only the first stored character decides the orientation.
					return ParseImageOrientation(s);
				}
				return null;
			}
			set
			{
				if (value != null)
					CreateRecordMetadata(2);
				ImGearMetadataTree recordMetadata = GetRecordMetadata(2);
				if (recordMetadata != null)
					recordMetadata.SetString(ImGearMetadataFormats.IPTC_AppDataset, ImGearIPTCRecord2AppDatasetTags.IMAGE_ORIENTATION, GetString(value));
			}
		}

		/// <summary>
		/// Gets or sets language identifier. (*Cannot be set to null after initial value is applied)
		/// </summary>
		public String LanguageIdentifier
		{
			get
			{
				ImGearMetadataTree recordMetadata = GetRecordMetadata(2);
				if (recordMetadata != null)
					return recordMetadata.GetString(ImGearIPTCRecord2AppDatasetTags.LANGUAGE_IDENTIFIER);
				return null;
			}
			set
			{
				if (value != null)
					CreateRecordMetadata(2);
				ImGearMetadataTree recordMetadata = GetRecordMetadata(2);
				if (recordMetadata != null)
					recordMetadata.SetString(ImGearMetadataFormats.IPTC_AppDataset, ImGearIPTCRecord2AppDatasetTags.LANGUAGE_IDENTIFIER, value);
			}
		}

		/// <summary>
		/// Gets or sets audio type.
		/// </summary>
		public ImGearIPTCAudioType? AudioType
		{
			get
			{
				ImGearMetadataTree recordMetadata = GetRecordMetadata(2);
				if (recordMetadata != null)
				{
					String s = recordMetadata.GetString(ImGearIPTCRecord2AppDatasetTags.AUDIO_TYPE);
					// Returns null unless the first character is one of the two channel codes.
					return ParseAudioType(s);
				}
				return null;
			}
			set
			{
				if (value != null)
					CreateRecordMetadata(2);
				ImGearMetadataTree recordMetadata = GetRecordMetadata(2);
				if (recordMetadata != null)
					recordMetadata.SetString(ImGearMetadataFormats.IPTC_AppDataset, ImGearIPTCRecord2AppDatasetTags.AUDIO_TYPE, GetString(value));
			}
		}

		/// <summary>
		/// Gets or sets audio sampling rate. (*Cannot be set to null after initial value is applied)
		/// </summary>
		public String AudioSamplingRate
		{
			get
			{
				ImGearMetadataTree recordMetadata = GetRecordMetadata(2);
				if (recordMetadata != null)
					return recordMetadata.GetString(ImGearIPTCRecord2AppDatasetTags.AUDIO_SAMPLING_RATE);
				return null;
			}
			set
			{
				if (value != null)
					CreateRecordMetadata(2);
				ImGearMetadataTree recordMetadata = GetRecordMetadata(2);
				if (recordMetadata != null)
					recordMetadata.SetString(ImGearMetadataFormats.IPTC_AppDataset, ImGearIPTCRecord2AppDatasetTags.AUDIO_SAMPLING_RATE, value);
			}
		}

		/// <summary>
		/// Gets or sets audio sampling resolution. (*Cannot be set to null after initial value is applied)
		/// </summary>
		public String AudioSamplingResolution
		{
			get
			{
				ImGearMetadataTree recordMetadata = GetRecordMetadata(2);
				if (recordMetadata != null)
					return recordMetadata.GetString(ImGearIPTCRecord2AppDatasetTags.AUDIO_SAMPLING_RESOLUTION);
				return null;
			}
			set
			{
				if (value != null)
					CreateRecordMetadata(2);
				ImGearMetadataTree recordMetadata = GetRecordMetadata(2);
				if (recordMetadata != null)
					recordMetadata.SetString(ImGearMetadataFormats.IPTC_AppDataset, ImGearIPTCRecord2AppDatasetTags.AUDIO_SAMPLING_RESOLUTION, value);
			}
		}

		/// <summary>
		/// Gets or sets audio duration. (*Cannot be set to null after initial value is applied)
		/// </summary>
		public String AudioDuration
		{
			get
			{
				ImGearMetadataTree recordMetadata = GetRecordMetadata(2);
				if (recordMetadata != null)
					return recordMetadata.GetString(ImGearIPTCRecord2AppDatasetTags.AUDIO_DURATION);
				return null;
			}
			set
			{
				if (value != null)
					CreateRecordMetadata(2);
				ImGearMetadataTree recordMetadata = GetRecordMetadata(2);
				if (recordMetadata != null)
					recordMetadata.SetString(ImGearMetadataFormats.IPTC_AppDataset, ImGearIPTCRecord2AppDatasetTags.AUDIO_DURATION, value);
			}
		}

		/// <summary>
		/// Gets or sets audio outcue. (*Cannot be set to null after initial value is applied)
		/// </summary>
		public String AudioOutcue
		{
			get
			{
				ImGearMetadataTree recordMetadata = GetRecordMetadata(2);
				if (recordMetadata != null)
					return recordMetadata.GetString(ImGearIPTCRecord2AppDatasetTags.AUDIO_OUTCUE);
				return null;
			}
			set
			{
				if (value != null)
					CreateRecordMetadata(2);
				ImGearMetadataTree recordMetadata = GetRecordMetadata(2);
				if (recordMetadata != null)
					recordMetadata.SetString(ImGearMetadataFormats.IPTC_AppDataset, ImGearIPTCRecord2AppDatasetTags.AUDIO_OUTCUE, value);
			}
		}

		/// <summary>
		/// Gets or sets object preview file format. (*Cannot be set to null after initial value is applied)
		/// </summary>
		public ImGearIPTCFileFormatID? ObjectDataPreviewFileFormat
		{
			get
			{
				ImGearMetadataTree recordMetadata = GetRecordMetadata(2);
				if (recordMetadata != null)
				{
					UInt16[] UInt16s = recordMetadata.GetUInt16Array(ImGearIPTCRecord2AppDatasetTags.OBJ_DATA_PREV_FILE_FORMAT);
					UInt16? n16 = FirstUInt16(UInt16s);
					if (n16 == null)
						return null;

					return (ImGearIPTCFileFormatID)n16;
				}
				return null;
			}
			set
			{
				if (value != null)
					CreateRecordMetadata(2);
				ImGearMetadataTree recordMetadata = GetRecordMetadata(2);
				if (recordMetadata != null)
				{
					UInt16? n16 = null;
					if (value != null)
						n16 = (UInt16)value;

					recordMetadata.SetUInt16Array(ImGearMetadataFormats.IPTC_AppDataset, ImGearIPTCRecord2AppDatasetTags.OBJ_DATA_PREV_FILE_FORMAT, GetUInt16s(n16));
				}
			}
		}

		/// <summary>
		/// Gets or sets object preview file format version. (*Cannot be set to null after initial value is applied)
		/// </summary>
		public UInt16? ObjectDataPreviewFileFormatVersion
		{
			get
			{
				ImGearMetadataTree recordMetadata = GetRecordMetadata(2);
				if (recordMetadata != null)
				{
					UInt16[] UInt16s = recordMetadata.GetUInt16Array(ImGearIPTCRecord2AppDatasetTags.OBJ_DATA_PREV_FILE_FORMAT_VER);
					return FirstUInt16(UInt16s);
				}
				return null;
			}
			set
			{
				if (value != null)
					CreateRecordMetadata(2);
				ImGearMetadataTree recordMetadata = GetRecordMetadata(2);
				if (recordMetadata != null)
					recordMetadata.SetUInt16Array(ImGearMetadataFormats.IPTC_AppDataset, ImGearIPTCRecord2AppDatasetTags.OBJ_DATA_PREV_FILE_FORMAT_VER, GetUInt16s(value));
			}
		}

		/// <summary>
		/// Gets or sets object preview data. (*Cannot be set to null after initial value is applied)
		/// </summary>
		public Byte[] ObjectDataPreviewData
		{
			get
			{
				ImGearMetadataTree recordMetadata = GetRecordMetadata(2);
				if (recordMetadata != null)
					return recordMetadata.GetUInt8Array(ImGearIPTCRecord2AppDatasetTags.OBJ_DATA_PREV_DATA);
				return null;
			}
			set
			{
				if (value != null)
					CreateRecordMetadata(2);
				ImGearMetadataTree recordMetadata = GetRecordMetadata(2);
				if (recordMetadata != null)
					recordMetadata.SetUInt8Array(ImGearMetadataFormats.IPTC_AppDataset, ImGearIPTCRecord2AppDatasetTags.OBJ_DATA_PREV_DATA, value);
			}
		}
		#endregion

		#region IPTCPhotoRecord_Record3

		/// <summary>
		/// Gets or sets record version.
		/// </summary>
		public UInt16? Record3Version
		{
			get
			{
				ImGearMetadataTree recordMetadata = GetRecordMetadata(3);
				if (recordMetadata != null)
				{
					UInt16[] UInt16s = recordMetadata.GetUInt16Array(ImGearIPTCRecord3PhotoDatasetTags.RECORD_VERSION);
					return FirstUInt16(UInt16s);
				}
				return null;
			}
			set
			{
				if (value != null)
					CreateRecordMetadata(3);
				ImGearMetadataTree recordMetadata = GetRecordMetadata(3);
				if (recordMetadata != null)
					recordMetadata.SetUInt16Array(ImGearMetadataFormats.IPTC_PhotoDataset, ImGearIPTCRecord3PhotoDatasetTags.RECORD_VERSION, GetUInt16s(value));
			}
		}

		/// <summary>
		/// Gets or sets picture number. (*Cannot be set to null after initial value is applied)
		/// </summary>
		public ImGearIPTCPictureNumber? PictureNumber
		{
			get
			{
				ImGearMetadataTree recordMetadata = GetRecordMetadata(3);
				if (recordMetadata != null)
				{
					Byte[] Bytes = recordMetadata.GetUInt8Array(ImGearIPTCRecord3PhotoDatasetTags.PICTURE_NUMBER);
					// Data shorter than 16 bytes reads as null. Non-digit fields throw.
					return ParsePictureNumber(Bytes);
				}
				return null;
			}
			set
			{
				if (value != null)
					CreateRecordMetadata(3);
				ImGearMetadataTree recordMetadata = GetRecordMetadata(3);
				if (recordMetadata != null)
					recordMetadata.SetUInt8Array(ImGearMetadataFormats.IPTC_PhotoDataset, ImGearIPTCRecord3PhotoDatasetTags.PICTURE_NUMBER, GetBytes(value));
			}
		}

		/// <summary>
		/// Gets or sets pixels per line. (*Cannot be set to null after initial value is applied)
		/// </summary>
		public UInt16? PixelsPerLine
		{
			get
			{
				ImGearMetadataTree recordMetadata = GetRecordMetadata(3);
				if (recordMetadata != null)
				{
					UInt16[] UInt16s = recordMetadata.GetUInt16Array(ImGearIPTCRecord3PhotoDatasetTags.PIXELS_PER_LINE);
					return FirstUInt16(UInt16s);
				}
				return null;
			}
			set
			{
				if (value != null)
					CreateRecordMetadata(3);
				ImGearMetadataTree recordMetadata = GetRecordMetadata(3);
				if (recordMetadata != null)
					recordMetadata.SetUInt16Array(ImGearMetadataFormats.IPTC_PhotoDataset, ImGearIPTCRecord3PhotoDatasetTags.PIXELS_PER_LINE, GetUInt16s(value));
			}
		}

		/// <summary>
		/// Gets or sets the number of lines. (*Cannot be set to null after initial value is applied)
		/// </summary>
		public UInt16? NumberOfLines
		{
			get
			{
				ImGearMetadataTree recordMetadata = GetRecordMetadata(3);
				if (recordMetadata != null)
				{
					UInt16[] UInt16s = recordMetadata.GetUInt16Array(ImGearIPTCRecord3PhotoDatasetTags.NUMBER_OF_LINE);
					return FirstUInt16(UInt16s);
				}
				return null;
			}
			set
			{
				if (value != null)
					CreateRecordMetadata(3);
				ImGearMetadataTree recordMetadata = GetRecordMetadata(3);
				if (recordMetadata != null)
					recordMetadata.SetUInt16Array(ImGearMetadataFormats.IPTC_PhotoDataset, ImGearIPTCRecord3PhotoDatasetTags.NUMBER_OF_LINE, GetUInt16s(value));
			}
		}

		/// <summary>
		/// Gets or sets pixel size in scanning direction. (*Cannot be set to null after initial value is applied)
		/// </summary>
		public UInt16? PixelSizeInScanningDirection
		{
			get
			{
				ImGearMetadataTree recordMetadata = GetRecordMetadata(3);
				if (recordMetadata != null)
				{
					UInt16[] UInt16s = recordMetadata.GetUInt16Array(ImGearIPTCRecord3PhotoDatasetTags.PIXEL_SIZE_SCAN_DIR);
					return FirstUInt16(UInt16s);
				}
				return null;
			}
			set
			{
				if (value != null)
					CreateRecordMetadata(3);
				ImGearMetadataTree recordMetadata = GetRecordMetadata(3);
				if (recordMetadata != null)
					recordMetadata.SetUInt16Array(ImGearMetadataFormats.IPTC_PhotoDataset, ImGearIPTCRecord3PhotoDatasetTags.PIXEL_SIZE_SCAN_DIR, GetUInt16s(value));
			}
		}

		/// <summary>
		/// Gets or sets the macro Retinal Pixel Size in scanning direction. (*Cannot be set to null after initial value is applied)
		/// </summary>
		public UInt16? PixelSizePerpendicularToScanningDirection
		{
			get
			{
				ImGearMetadataTree recordMetadata = GetRecordMetadata(3);
				if (recordMetadata != null)
				{
					UInt16[] UInt16s = recordMetadata.GetUInt16Array(ImGearIPTCRecord3PhotoDatasetTags.PIXEL_SIZE_PERP_DIR);
					return FirstUInt16(UInt16s);
				}
				return null;
			}
			set
			{
				if (value != null)
					CreateRecordMetadata(3);
				ImGearMetadataTree recordMetadata = GetRecordMetadata(3);
				if (recordMetadata != null)
					recordMetadata.SetUInt16Array(ImGearMetadataFormats.IPTC_PhotoDataset, ImGearIPTCRecord3PhotoDatasetTags.PIXEL_SIZE_PERP_DIR, GetUInt16s(value));
			}
		}

		/// <summary>
		/// Gets or sets type of supplements used. (*Cannot be set to null after initial value is applied)
		/// </summary>
		public ImGearIPTCSupplementType? SupplementType
		{
			get
			{
				ImGearMetadataTree recordMetadata = GetRecordMetadata(3);
				if (recordMetadata != null)
				{
					Byte[] Bytes = recordMetadata.GetUInt8Array(ImGearIPTCRecord3PhotoDatasetTags.SUPPLEMENT_TYPE);
					// The enum is read from the first byte only.
					Byte? nb = ToNullableByte(Bytes);
					if (nb == null)
						return null;

					return (ImGearIPTCSupplementType)nb;
				}
				return null;
			}
			set
			{
				if (value != null)
					CreateRecordMetadata(3);
				ImGearMetadataTree recordMetadata = GetRecordMetadata(3);
				if (recordMetadata != null)
				{
					Byte? nb = null;
					// The enum is narrowed to one byte for storage.
					if (value != null)
						nb = (Byte)value;

					recordMetadata.SetUInt8Array(ImGearMetadataFormats.IPTC_PhotoDataset, ImGearIPTCRecord3PhotoDatasetTags.SUPPLEMENT_TYPE, GetBytes(nb));
				}
			}
		}

		/// <summary>
		/// Gets or sets the representation of colour or of old-bit mapped image handling. (*Cannot be set to null after initial value is applied)
		/// </summary>
		public ImGearIPTCColourRepresentation? ColourRepresentation
		{
			get
			{
				ImGearMetadataTree recordMetadata = GetRecordMetadata(3);
				if (recordMetadata != null)
				{
					Byte[] Bytes = recordMetadata.GetUInt8Array(ImGearIPTCRecord3PhotoDatasetTags.COLOUR_REPRESENTATION);
					// Returns null unless the two bytes form one of the listed combinations.
					return ParseColourRepresentation(Bytes);
				}
				return null;
			}
			set
			{
				if (value != null)
					CreateRecordMetadata(3);
				ImGearMetadataTree recordMetadata = GetRecordMetadata(3);
				if (recordMetadata != null)
					recordMetadata.SetUInt8Array(ImGearMetadataFormats.IPTC_PhotoDataset, ImGearIPTCRecord3PhotoDatasetTags.COLOUR_REPRESENTATION, GetBytes(value));
			}
		}

		/// <summary>
		/// Gets or sets the code identifying the colour space which shall be used when the given object is to be reproduced. (*Cannot be set to null after initial value is applied)
		/// </summary>
		public ImGearIPTCInterchangeColourSpace? InterchangeColourSpace
		{
			get
			{
				ImGearMetadataTree recordMetadata = GetRecordMetadata(3);
				if (recordMetadata != null)
				{
					Byte[] Bytes = recordMetadata.GetUInt8Array(ImGearIPTCRecord3PhotoDatasetTags.INTERCHANGE_COLOUR_SPACE);
					Byte? nb = ToNullableByte(Bytes);
					if (nb == null)
						return null;

					return (ImGearIPTCInterchangeColourSpace)nb;
				}
				return null;
			}
			set
			{
				if (value != null)
					CreateRecordMetadata(3);
				ImGearMetadataTree recordMetadata = GetRecordMetadata(3);
				if (recordMetadata != null)
				{
					Byte? nb = null;
					if (value != null)
						nb = (Byte)value;

					recordMetadata.SetUInt8Array(ImGearMetadataFormats.IPTC_PhotoDataset, ImGearIPTCRecord3PhotoDatasetTags.INTERCHANGE_COLOUR_SPACE, GetBytes(nb));
				}
			}
		}

		/// <summary>
		/// Gets or sets the succession in which the ICC Input colour Table entries are arranged. (*Cannot be set to null after initial value is applied)
		/// </summary>
		public Byte[] ColourSequence
		{
			get
			{
				ImGearMetadataTree recordMetadata = GetRecordMetadata(3);
				if (recordMetadata != null)
					return recordMetadata.GetUInt8Array(ImGearIPTCRecord3PhotoDatasetTags.COLOUR_SEQUENCE);
				return null;
			}
			set
			{
				if (value != null)
					CreateRecordMetadata(3);
				ImGearMetadataTree recordMetadata = GetRecordMetadata(3);
				if (recordMetadata != null)
					recordMetadata.SetUInt8Array(ImGearMetadataFormats.IPTC_PhotoDataset, ImGearIPTCRecord3PhotoDatasetTags.COLOUR_SEQUENCE, value);
			}
		}

		/// <summary>
		/// Gets or sets ICC profile. (*Cannot be set to null after initial value is applied)
		/// </summary>
		public Byte[] ICCInputColourProfile
		{
			get
			{
				ImGearMetadataTree recordMetadata = GetRecordMetadata(3);
				if (recordMetadata != null)
					return recordMetadata.GetUInt8Array(ImGearIPTCRecord3PhotoDatasetTags.ICC_INPUT_COLOUR_PROFILE);
				return null;
			}
			set
			{
				if (value != null)
					CreateRecordMetadata(3);
				ImGearMetadataTree recordMetadata = GetRecordMetadata(3);
				if (recordMetadata != null)
					recordMetadata.SetUInt8Array(ImGearMetadataFormats.IPTC_PhotoDataset, ImGearIPTCRecord3PhotoDatasetTags.ICC_INPUT_COLOUR_PROFILE, value);
			}
		}

		/// <summary>
		/// Gets or sets the matrix-form Red/Green/Blue colour value which represents colour primaries. (*Cannot be set to null after initial value is applied)
		/// </summary>
		public Byte[] ColourCalibrationMatrixTable
		{
			get
			{
				ImGearMetadataTree recordMetadata = GetRecordMetadata(3);
				if (recordMetadata != null)
					return recordMetadata.GetUInt8Array(ImGearIPTCRecord3PhotoDatasetTags.COLOUR_MATRIX_TABLE);
				return null;
			}
			set
			{
				if (value != null)
					CreateRecordMetadata(3);
				ImGearMetadataTree recordMetadata = GetRecordMetadata(3);
				if (recordMetadata != null)
					recordMetadata.SetUInt8Array(ImGearMetadataFormats.IPTC_PhotoDataset, ImGearIPTCRecord3PhotoDatasetTags.COLOUR_MATRIX_TABLE, value);
			}
		}

		/// <summary>
		/// Gets or sets lookup table for greyscale. (*Cannot be set to null after initial value is applied)
		/// </summary>
		public Byte[] LookupTable
		{
			get
			{
				ImGearMetadataTree recordMetadata = GetRecordMetadata(3);
				if (recordMetadata != null)
					return recordMetadata.GetUInt8Array(ImGearIPTCRecord3PhotoDatasetTags.LOOKUP_TABLE);
				return null;
			}
			set
			{
				if (value != null)
					CreateRecordMetadata(3);
				ImGearMetadataTree recordMetadata = GetRecordMetadata(3);
				if (recordMetadata != null)
					recordMetadata.SetUInt8Array(ImGearMetadataFormats.IPTC_PhotoDataset, ImGearIPTCRecord3PhotoDatasetTags.LOOKUP_TABLE, value);
			}
		}

		/// <summary>
		/// Gets or sets the number of index entries contained within the Colour Indexed Table. (*Cannot be set to null after initial value is applied)
		/// </summary>
		public UInt16? NumberOfIndexEntries
		{
			get
			{
				ImGearMetadataTree recordMetadata = GetRecordMetadata(3);
				if (recordMetadata != null)
				{
					UInt16[] UInt16s = recordMetadata.GetUInt16Array(ImGearIPTCRecord3PhotoDatasetTags.NUMBER_OF_INDEX_ENTRIES);
					return FirstUInt16(UInt16s);
				}
				return null;
			}
			set
			{
				if (value != null)
					CreateRecordMetadata(3);
				ImGearMetadataTree recordMetadata = GetRecordMetadata(3);
				if (recordMetadata != null)
					recordMetadata.SetUInt16Array(ImGearMetadataFormats.IPTC_PhotoDataset, ImGearIPTCRecord3PhotoDatasetTags.NUMBER_OF_INDEX_ENTRIES, GetUInt16s(value));
			}
		}

		/// <summary>
		/// Gets or sets colour space represented in colour indexed table. (*Cannot be set to null after initial value is applied)
		/// </summary>
		public Byte[] ColourPalette
		{
			get
			{
				ImGearMetadataTree recordMetadata = GetRecordMetadata(3);
				if (recordMetadata != null)
					return recordMetadata.GetUInt8Array(ImGearIPTCRecord3PhotoDatasetTags.COLOUR_PALETTE);
				return null;
			}
			set
			{
				if (value != null)
					CreateRecordMetadata(3);
				ImGearMetadataTree recordMetadata = GetRecordMetadata(3);
				if (recordMetadata != null)
					recordMetadata.SetUInt8Array(ImGearMetadataFormats.IPTC_PhotoDataset, ImGearIPTCRecord3PhotoDatasetTags.COLOUR_PALETTE, value);
			}
		}

		/// <summary>
		/// Gets or sets number bits per sample. (*Cannot be set to null after initial value is applied)
		/// </summary>
		public Byte? NumberOfBitsPerSample
		{
			get
			{
				ImGearMetadataTree recordMetadata = GetRecordMetadata(3);
				if (recordMetadata != null)
				{
					Byte[] Bytes = recordMetadata.GetUInt8Array(ImGearIPTCRecord3PhotoDatasetTags.NUMBER_OF_BITS_PER_SAMPLE);
					return ToNullableByte(Bytes);
				}
				return null;
			}
			set
			{
				if (value != null)
					CreateRecordMetadata(3);
				ImGearMetadataTree recordMetadata = GetRecordMetadata(3);
				if (recordMetadata != null)
					recordMetadata.SetUInt8Array(ImGearMetadataFormats.IPTC_PhotoDataset, ImGearIPTCRecord3PhotoDatasetTags.NUMBER_OF_BITS_PER_SAMPLE, GetBytes(value));
			}
		}

		/// <summary>
		/// Gets or sets the method of arrangement of the samples. (*Cannot be set to null after initial value is applied)
		/// </summary>
		public ImGearIPTCSamplingStructure? SamplingStructure
		{
			get
			{
				ImGearMetadataTree recordMetadata = GetRecordMetadata(3);
				if (recordMetadata != null)
				{
					Byte[] Bytes = recordMetadata.GetUInt8Array(ImGearIPTCRecord3PhotoDatasetTags.SAMPLING_STRUCTURE);
					Byte? nb = ToNullableByte(Bytes);
					if (nb == null)
						return null;

					return (ImGearIPTCSamplingStructure)nb;
				}
				return null;
			}
			set
			{
				if (value != null)
					CreateRecordMetadata(3);
				ImGearMetadataTree recordMetadata = GetRecordMetadata(3);
				if (recordMetadata != null)
				{
					Byte? nb = null;
					if (value != null)
						nb = (Byte)value;

					recordMetadata.SetUInt8Array(ImGearMetadataFormats.IPTC_PhotoDataset, ImGearIPTCRecord3PhotoDatasetTags.SAMPLING_STRUCTURE, GetBytes(nb));
				}
			}
		}

		/// <summary>
		/// Gets or sets the direction relative to the screen in which the Retinal Pixels are laid out in a row. (*Cannot be set to null after initial value is applied)
		/// </summary>
		public ImGearIPTCScanningDirection? ScanningDirection
		{
			get
			{
				ImGearMetadataTree recordMetadata = GetRecordMetadata(3);
				if (recordMetadata != null)
				{
					Byte[] Bytes = recordMetadata.GetUInt8Array(ImGearIPTCRecord3PhotoDatasetTags.SCANNING_DIRECTION);
					Byte? nb = ToNullableByte(Bytes);
					if (nb == null)
						return null;

					return (ImGearIPTCScanningDirection)nb;
				}
				return null;
			}
			set
			{
				if (value != null)
					CreateRecordMetadata(3);
				ImGearMetadataTree recordMetadata = GetRecordMetadata(3);
				if (recordMetadata != null)
				{
					Byte? nb = null;
					if (value != null)
						nb = (Byte)value;

					recordMetadata.SetUInt8Array(ImGearMetadataFormats.IPTC_PhotoDataset, ImGearIPTCRecord3PhotoDatasetTags.SCANNING_DIRECTION, GetBytes(nb));
				}
			}
		}

		/// <summary>
		/// Gets or sets the angle of rotation of the raster relative to the screen or scanner. (*Cannot be set to null after initial value is applied)
		/// </summary>
		public ImGearIPTCImageRotation? ImageRotation
		{
			get
			{
				ImGearMetadataTree recordMetadata = GetRecordMetadata(3);
				if (recordMetadata != null)
				{
					Byte[] Bytes = recordMetadata.GetUInt8Array(ImGearIPTCRecord3PhotoDatasetTags.IMAGE_ROTATION);
					Byte? nb = ToNullableByte(Bytes);

					if (nb == null)
						return null;

					return (ImGearIPTCImageRotation)nb;
				}
				return null;
			}
			set
			{
				if (value != null)
					CreateRecordMetadata(3);
				ImGearMetadataTree recordMetadata = GetRecordMetadata(3);
				if (recordMetadata != null)
				{
					Byte? nb = null;
					if (value != null)
						nb = (Byte)value;

					recordMetadata.SetUInt8Array(ImGearMetadataFormats.IPTC_PhotoDataset, ImGearIPTCRecord3PhotoDatasetTags.IMAGE_ROTATION, GetBytes(nb));
				}
			}
		}

		/// <summary>
		/// Gets or sets identification of type and algorithm used for the compression of Retinal Pixel data within the object. (*Cannot be set to null after initial value is applied)
		/// </summary>
		public ImGearIPTCDataCompressionMethod? DataCompressionMethod
		{
			get
			{
				ImGearMetadataTree recordMetadata = GetRecordMetadata(3);
				if (recordMetadata != null)
				{
					Byte[] Bytes = recordMetadata.GetUInt8Array(ImGearIPTCRecord3PhotoDatasetTags.DATA_COMPRESSION_METHOD);
					// The compression method occupies exactly four bytes. Any other length reads
					// as null.
					UInt32? n32 = ReadUInt32(Bytes);
					if (n32 == null)
						return null;

					return (ImGearIPTCDataCompressionMethod)n32;
				}
				return null;
			}
			set
			{
				if (value != null)
					CreateRecordMetadata(3);
				ImGearMetadataTree recordMetadata = GetRecordMetadata(3);
				if (recordMetadata != null)
				{
					UInt32? n32 = null;
					// The enum is stored as a 32-bit value.
					if (value != null)
						n32 = (UInt32)value;

					// The value is stored as a byte array, not a UInt32 array, with the byte order
					// set by WriteUInt32Bytes.
					recordMetadata.SetUInt8Array(ImGearMetadataFormats.IPTC_PhotoDataset, ImGearIPTCRecord3PhotoDatasetTags.DATA_COMPRESSION_METHOD, WriteUInt32Bytes(n32));
				}
			}
		}

		/// <summary>
		/// Gets or sets the method of colour specification which has been used when quantising colour image original. (*Cannot be set to null after initial value is applied)
		/// </summary>
		public ImGearIPTCQuantisationMethod? QuantisationMethod
		{
			get
			{
				ImGearMetadataTree recordMetadata = GetRecordMetadata(3);
				if (recordMetadata != null)
				{
					Byte[] Bytes = recordMetadata.GetUInt8Array(ImGearIPTCRecord3PhotoDatasetTags.QUANTISATION_METHOD);
					Byte? nb = ToNullableByte(Bytes);
					if (nb == null)
						return null;

					return (ImGearIPTCQuantisationMethod)nb;
				}
				return null;
			}
			set
			{
				if (value != null)
					CreateRecordMetadata(3);
				ImGearMetadataTree recordMetadata = GetRecordMetadata(3);
				if (recordMetadata != null)
				{
					Byte? nb = null;
					if (value != null)
						nb = (Byte)value;

					recordMetadata.SetUInt8Array(ImGearMetadataFormats.IPTC_PhotoDataset, ImGearIPTCRecord3PhotoDatasetTags.QUANTISATION_METHOD, GetBytes(nb));
				}
			}
		}

		/// <summary>
		/// Gets or sets information which defines the start and the end of each data field within a line. (*Cannot be set to null after initial value is applied)
		/// </summary>
		public Byte[] EndPoints
		{
			get
			{
				ImGearMetadataTree recordMetadata = GetRecordMetadata(3);
				if (recordMetadata != null)
					return recordMetadata.GetUInt8Array(ImGearIPTCRecord3PhotoDatasetTags.END_POINTS);
				return null;
			}
			set
			{
				if (value != null)
					CreateRecordMetadata(3);
				ImGearMetadataTree recordMetadata = GetRecordMetadata(3);
				if (recordMetadata != null)
					recordMetadata.SetUInt8Array(ImGearMetadataFormats.IPTC_PhotoDataset, ImGearIPTCRecord3PhotoDatasetTags.END_POINTS, value);
			}
		}

		/// <summary>
		/// Gets or sets the level of compromise which an amplification processor built into the scanner, processor or display has introduced. (*Cannot be set to null after initial value is applied)
		/// </summary>
		public ImGearIPTCExcursionTolerance? ExcursionTolerance
		{
			get
			{
				ImGearMetadataTree recordMetadata = GetRecordMetadata(3);
				if (recordMetadata != null)
				{
					Byte[] Bytes = recordMetadata.GetUInt8Array(ImGearIPTCRecord3PhotoDatasetTags.EXCURSION_TOLERANCE);
					Byte? nb = ToNullableByte(Bytes);
					if (nb == null)
						return null;

					return (ImGearIPTCExcursionTolerance)nb;
				}
				return null;
			}
			set
			{
				if (value != null)
					CreateRecordMetadata(3);
				ImGearMetadataTree recordMetadata = GetRecordMetadata(3);
				if (recordMetadata != null)
				{
					Byte? nb = null;
					if (value != null)
						nb = (Byte)value;

					recordMetadata.SetUInt8Array(ImGearMetadataFormats.IPTC_PhotoDataset, ImGearIPTCRecord3PhotoDatasetTags.EXCURSION_TOLERANCE, GetBytes(nb));
				}
			}
		}

		/// <summary>
		/// Gets or sets the number of bits per colour component per Retinal Pixel for encoded data. (*Cannot be set to null after initial value is applied)
		/// </summary>
		public Byte? BitsPerComponent
		{
			get
			{
				ImGearMetadataTree recordMetadata = GetRecordMetadata(3);
				if (recordMetadata != null)
				{
					Byte[] Bytes = recordMetadata.GetUInt8Array(ImGearIPTCRecord3PhotoDatasetTags.BITS_PER_COMPONENT);
					return ToNullableByte(Bytes);
				}
				return null;
			}
			set
			{
				if (value != null)
					CreateRecordMetadata(3);
				ImGearMetadataTree recordMetadata = GetRecordMetadata(3);
				if (recordMetadata != null)
					recordMetadata.SetUInt8Array(ImGearMetadataFormats.IPTC_PhotoDataset, ImGearIPTCRecord3PhotoDatasetTags.BITS_PER_COMPONENT, GetBytes(value));
			}
		}

		/// <summary>
		/// Gets or sets the maximum density range encoded in the object as a normalised value. (*Cannot be set to null after initial value is applied)
		/// </summary>
		public UInt16? MaximumDensityRange
		{
			get
			{
				ImGearMetadataTree recordMetadata = GetRecordMetadata(3);
				if (recordMetadata != null)
				{
					UInt16[] UInt16s = recordMetadata.GetUInt16Array(ImGearIPTCRecord3PhotoDatasetTags.MAXIMUM_DENSITY_RANGE);
					return FirstUInt16(UInt16s);
				}
				return null;
			}
			set
			{
				if (value != null)
					CreateRecordMetadata(3);
				ImGearMetadataTree recordMetadata = GetRecordMetadata(3);
				if (recordMetadata != null)
					recordMetadata.SetUInt16Array(ImGearMetadataFormats.IPTC_PhotoDataset, ImGearIPTCRecord3PhotoDatasetTags.MAXIMUM_DENSITY_RANGE, GetUInt16s(value));
			}
		}

		/// <summary>
		/// Gets or sets the numeric value encoded in each Pixel to enable Artifacts resulting from compression algorithms to be minimised. (*Cannot be set to null after initial value is applied)
		/// </summary>
		public UInt16? GammaCompensatedValue
		{
			get
			{
				ImGearMetadataTree recordMetadata = GetRecordMetadata(3);
				if (recordMetadata != null)
				{
					UInt16[] UInt16s = recordMetadata.GetUInt16Array(ImGearIPTCRecord3PhotoDatasetTags.GAMMA_COMPENSATED_VALUE);
					return FirstUInt16(UInt16s);
				}
				return null;
			}
			set
			{
				if (value != null)
					CreateRecordMetadata(3);
				ImGearMetadataTree recordMetadata = GetRecordMetadata(3);
				if (recordMetadata != null)
					recordMetadata.SetUInt16Array(ImGearMetadataFormats.IPTC_PhotoDataset, ImGearIPTCRecord3PhotoDatasetTags.GAMMA_COMPENSATED_VALUE, GetUInt16s(value));
			}
		}
		#endregion

		#region IPTCObjectPreviewRecord_Record7
		/// <summary>
		/// Gets or sets the mode in which the aggregate object shall be sent. (*Cannot be set to null after initial value is applied)
		/// </summary>
		public ImGearIPTCSizeMode? SizeMode
		{
			get
			{
				ImGearMetadataTree recordMetadata = GetRecordMetadata(7);
				if (recordMetadata != null)
				{
					Byte[] Bytes = recordMetadata.GetUInt8Array(ImGearIPTCRecord7PreObjDatasetTags.SIZE_MODE);
					Byte? nb = ToNullableByte(Bytes);
					if (nb == null)
						return null;

					// The first byte is cast to the size mode without a range check.
					return (ImGearIPTCSizeMode)nb;
				}
				return null;
			}
			set
			{
				if (value != null)
					CreateRecordMetadata(7);
				ImGearMetadataTree recordMetadata = GetRecordMetadata(7);
				if (recordMetadata != null)
				{
					Byte? nb = null;
					if (value != null)
						nb = (Byte)value;

					recordMetadata.SetUInt8Array(ImGearMetadataFormats.IPTC_PreObjectDataset, ImGearIPTCRecord7PreObjDatasetTags.SIZE_MODE, GetBytes(nb));
				}
			}
		}

		/// <summary>
		/// Gets or sets the maximum size permitted to any differentiable part of the aggregate object, if the aggregate object is to be sent in Segmented Mode. (*Cannot be set to null after initial value is applied)
		/// </summary>
		public UInt64? MaxSubfileSize
		{
			get
			{
				ImGearMetadataTree recordMetadata = GetRecordMetadata(7);
				if (recordMetadata != null)
				{
					UInt32[] UInt32s = recordMetadata.GetUInt32Array(ImGearIPTCRecord7PreObjDatasetTags.MAX_SUBFILE_SIZE);
					// The stored width is 32 bits, and it widens to the UInt64 property type
					// without loss.
					UInt32? u = FirstUInt32(UInt32s);
					if (u == null)
						return null;

					return u;
				}
				return null;
			}
			set
			{
				if (value != null)
					CreateRecordMetadata(7);
				ImGearMetadataTree recordMetadata = GetRecordMetadata(7);
				if (recordMetadata != null)
				{
					UInt32? u = null;
					// The explicit cast keeps only 32 bits, so the property's 64-bit range is not
					// preserved on write.
					if (value != null)
						u = (UInt32)value;

					// The dataset node here is written with the photo dataset format, unlike the
					// pre-object format used for SizeMode.
					recordMetadata.SetUInt32Array(ImGearMetadataFormats.IPTC_PhotoDataset, ImGearIPTCRecord7PreObjDatasetTags.MAX_SUBFILE_SIZE, GetUInt32s(u));
				}
			}
		}

		/// <summary>
		/// Gets or sets the object data size announced of a document which is to b sent in parts through the Copyright-Glip-Marketplace system. (*Cannot be set to null after initial value is applied)
		/// </summary>
		public UInt64? ObjectDataSizeAnnounced
		{
			get
			{
				ImGearMetadataTree recordMetadata = GetRecordMetadata(7);
				if (recordMetadata != null)
				{
					UInt32[] UInt32s = recordMetadata.GetUInt32Array(ImGearIPTCRecord7PreObjDatasetTags.OBJ_DATA_SIZE_ANN);
					UInt32? u = FirstUInt32(UInt32s);
					// A missing or empty dataset reads as null.
					if (u == null)
						return null;

					return u;
				}
				return null;
			}
			set
			{
				if (value != null)
					CreateRecordMetadata(7);
				ImGearMetadataTree recordMetadata = GetRecordMetadata(7);
				if (recordMetadata != null)
				{
					UInt32? u = null;
					// The cast narrows to 32 bits, as in MaxSubfileSize.
					if (value != null)
						u = (UInt32)value;

					recordMetadata.SetUInt32Array(ImGearMetadataFormats.IPTC_PhotoDataset, ImGearIPTCRecord7PreObjDatasetTags.OBJ_DATA_SIZE_ANN, GetUInt32s(u));
				}
			}
		}

		/// <summary>
		/// Gets or sets the maximum size permitted to the total aggregate object, if the aggregate object is not to be sent in Segmented Mode. (*Cannot be set to null after initial value is applied)
		/// </summary>
		public UInt64? MaximumObjectDataSize
		{
			get
			{
				ImGearMetadataTree recordMetadata = GetRecordMetadata(7);
				if (recordMetadata != null)
				{
					UInt32[] UInt32s = recordMetadata.GetUInt32Array(ImGearIPTCRecord7PreObjDatasetTags.MAX_OBJ_DATA_SIZE);
					UInt32? u = FirstUInt32(UInt32s);
					// A missing or empty dataset reads as null.
					if (u == null)
						return null;

					return u;
				}
				return null;
			}
			set
			{
				if (value != null)
					CreateRecordMetadata(7);
				ImGearMetadataTree recordMetadata = GetRecordMetadata(7);
				if (recordMetadata != null)
				{
					UInt32? u = null;
					// The cast narrows to 32 bits before storing.
					if (value != null)
						u = (UInt32)value;

					recordMetadata.SetUInt32Array(ImGearMetadataFormats.IPTC_PhotoDataset, ImGearIPTCRecord7PreObjDatasetTags.MAX_OBJ_DATA_SIZE, GetUInt32s(u));
				}
			}
		}
		#endregion

		#region IPTCObjectPostviewRecord_Record9
		/// <summary>
		/// Gets or sets the size in bytes of a Aggregate Object which was not known at the time when the Aggregate Object Preview was sent, but which is known at the time the Aggregate Object is sent. (*Cannot be set to null after initial value is applied)
		/// </summary>
		public UInt64? ConfirmedObjectDataSize
		{
			get
			{
				ImGearMetadataTree recordMetadata = GetRecordMetadata(9);
				if (recordMetadata != null)
				{
					UInt32[] UInt32s = recordMetadata.GetUInt32Array(ImGearIPTCRecord9PostObjDatasetTags.CONFIRMED_OBJ_DATA_SIZE);
					// Record 9 stores this size as a single 32-bit value.
					UInt32? u = FirstUInt32(UInt32s);
					if (u == null)
						return null;

					return u;
				}
				return null;
			}
			set
			{
				if (value != null)
					CreateRecordMetadata(9);
				ImGearMetadataTree recordMetadata = GetRecordMetadata(9);
				if (recordMetadata != null)
				{
					UInt32? u = null;
					// The cast narrows to 32 bits, as in the record 7 sizes.
					if (value != null)
						u = (UInt32)value;

					// This uses the same photo dataset format argument as the record 7 size
					// setters.
					recordMetadata.SetUInt32Array(ImGearMetadataFormats.IPTC_PhotoDataset, ImGearIPTCRecord9PostObjDatasetTags.CONFIRMED_OBJ_DATA_SIZE, GetUInt32s(u));
				}
			}
		}
		#endregion

		#endregion

		#region Internal functions

		/// <summary>
		/// Determines if the record with the given id already exists.
		/// </summary>
		/// <param name="i">The id of the record.</param>
		/// <returns>Returns the ImGearMetadataTree that references the record that was found with the given id. Returns null if no record was found.</returns>
		private ImGearMetadataTree GetRecordMetadata(int i)
		{
			// Records are found by id among the root's direct children only. The root itself is
			// never matched.
			return (GetRootTree().Children.Find(i));
		}

		/// <summary>
		/// Creates a record with the given id, if a record with the given id does not already exist.
		/// </summary>
		/// <param name="i">The id of the record.</param>
		private void CreateRecordMetadata(int i)
		{
			// The existence check makes creation idempotent, so repeated setters never add a
			// duplicate record of the same id.
			if (GetRecordMetadata(i) == null)
				GetRootTree().Children.Add(new ImGearMetadataTree(ImGearMetadataFormats.IPTC_Record, i));
		}

		/// <summary>
		/// Converts the given UNO string to its corresponding object representation.
		/// </summary>
		/// <param name="s">The UNO string to convert.</param>
		/// <returns>Returns the object representation.</returns>
		internal ImGearIPTCUNO? ParseUno(String s)
		{
			// Parses a unique object name of the form UCD:IPR:ODE:OVI. Any input that fails a
			// shape check returns null rather than throwing, so a malformed stored value reads
			// back as if the dataset were absent.
			if (s == null)
				return null;
			// Fourteen characters is the shortest string accepted. The check runs before indexing
			// position 8, so that index is always in range.
			if (s.Length < 14)
				return null;
			// The first field must be exactly eight characters long, because the first colon has
			// to sit at index 8.
			if (s[8] != ':')
				return null;

			String[] strs;
			// Every colon splits the string. A string with more than four parts passes the check
			// below, but only the first four parts are used, so anything after the fourth colon is
			// dropped.
			strs = s.Split(':');
			if (strs.Length < 4)
				return null;

			// An empty field, as in "12345678::x:y", rejects the whole value instead of producing
			// a blank component.
			for (int i = 0; i < strs.Length; i++)
			{
				if (strs[i].Length < 1)
					return null;
			}

			ImGearIPTCUNO uno = new ImGearIPTCUNO();
			uno.UCD = string.Copy(strs[0]);
			// IPR is capped at 32 characters. Longer input is cut off silently, not rejected.
			uno.IPR = strs[1].Substring(0, Math.Min(32, strs[1].Length));
			// The ODE limit depends on the IPR already kept, so IPR and ODE together never exceed
			// 60 characters. For example, a 10-character IPR leaves room for at most 50 ODE
			// characters. This line relies on IPR being assigned first.
			uno.ODE = strs[2].Substring(0, Math.Min(60 - uno.IPR.Length, strs[2].Length));
			// OVI is capped at nine characters.
			uno.OVI = strs[3].Substring(0, Math.Min(9, strs[3].Length));

			return uno;
		}

		/// <summary>
		/// Converts the given object representation to its corresponding UNO string representation.
		/// </summary>
		/// <param name="uno">The UNO object to convert.</param>
		/// <returns>Returns a string representing the UNO.</returns>
		internal String GetString(ImGearIPTCUNO? uno)
		{
			if (uno == null)
				return null;
			if (uno != null)
			{
				// The UNO format string decides the separators. ParseUno expects colons, so
				// changing that format would stop stored values from round-tripping.
				return String.Format(ResourceStrings.UnoFormat(), uno.Value.UCD, uno.Value.IPR, uno.Value.ODE, uno.Value.OVI);
			}
			return null;
		}

		/// <summary>
		/// Converts the given string to its corresponding object reference.
		/// </summary>
		/// <param name="s">The string to convert.</param>
		/// <returns>Returns the object reference representation.</returns>
		internal ImGearIPTCObjectTypeReference? ParseObjectTypeReference(String s)
		{
			// A string that GetEnum cannot map gives null, so an unrecognised reference reads as
			// absent.
			object i = ImGearIPTCObjectTypeReference.GetEnum(s);
			if (i == null)
				return null;
			return (ImGearIPTCObjectTypeReference)i;
		}

		/// <summary>
		/// Converts the given object reference to its corresponding string representation.
		/// </summary>
		/// <param name="u">The object reference to convert.</param>
		/// <returns>Returns a string representing the object reference.</returns>
		internal String GetString(ImGearIPTCObjectTypeReference? u)
		{
			if (u == null)
				return null;
			if(u != null)
				return u.ToString();
			return null;
		}

		/// <summary>
		/// Converts the given string to its corresponding object cycle.
		/// </summary>
		/// <param name="s">The string to convert.</param>
		/// <returns>Returns the object cycle representation.</returns>
		internal ImGearIPTCObjectCycle? ParseObjectCycle(String s)
		{
			// The object cycle is a single-character code checked against the allowed code list.
			String cycle = ResourceStrings.ObjectCycleCodes();
			if (s == null)
				return null;
			// Only one-character values are accepted. Note that String.IndexOf with an empty
			// string returns 0, so an empty stored value passes the membership check and decodes
			// as Morning.
			if (s.Length > 1)
				return null;
			if (cycle.IndexOf(s) < 0)
				return null;

			// Morning is the fallback for any allowed code other than 'p' or 'b'. The 'p' and 'b'
			// checks are case-sensitive.
			ImGearIPTCObjectCycle con = ImGearIPTCObjectCycle.Morning;
			if (s.IndexOf('p') == 0)
				con = ImGearIPTCObjectCycle.Evening;
			else if (s.IndexOf('b') == 0)
				con = ImGearIPTCObjectCycle.Both;

			return (con);
		}

		/// <summary>
		/// Converts the given object cycle to its corresponding string representation.
		/// </summary>
		/// <param name="o">The object cycle to convert.</param>
		/// <returns>Returns a string representing the object cycle.</returns>
		internal String GetString(ImGearIPTCObjectCycle? o)
		{
			if (o!=null)
			{
				String s = null;
				if (o != null)
				{
					// An enum value outside the three handled cases leaves s null, and the method
					// then returns null. In that case the setter passes null to SetString.
					switch (o.Value)
					{
						case ImGearIPTCObjectCycle.Morning:
							s = ResourceStrings.ObjectCycleMorning();
							break;
						case ImGearIPTCObjectCycle.Evening:
							s = ResourceStrings.ObjectCycleEvening();
							break;
						case ImGearIPTCObjectCycle.Both:
							s = ResourceStrings.ObjectCycleBoth();
							break;
					}
				}
				if (s != null)
					return (s);
			}
			return (null);
		}

		/// <summary>
		/// Converts the given Action Advised value to its corresponding String representation.
		/// </summary>
		/// <param name="a">The Action Advised value to convert.</param>
		/// <returns>The String representation to return.</returns>
		internal String FormatActionAdvised(ImGearIPTCActionAdvised? a)
		{
			if (a != null)
			{
				if (a != null)
				{
					// The value is written as a zero-padded number using the two-digit format, so
					// enum value 2 becomes a two-character string.
					return Convert.ToInt32(a).ToString(ResourceStrings.TwoDigitFormat());
				}
			}
			return (null);
		}

		/// <summary>
		/// Converts the given String to its corresponding ImGearIPTCActionAdvised value.
		/// </summary>
		/// <param name="s">the String to convert from.</param>
		/// <returns>The converted ImGearIPTCActionAdvised value.</returns>
		internal ImGearIPTCActionAdvised? ParseActionAdvised(String s)
		{
			if (s == null)
				return (null);
			// An empty string is treated as absent. A non-numeric string instead makes
			// Convert.ToInt32 throw a FormatException out of the ActionAdvised getter.
			if (s.Length == 0)
				return (null);
			// The integer is cast without checking that it is a defined ImGearIPTCActionAdvised
			// member, so any number round-trips as an undefined enum value.
			return (ImGearIPTCActionAdvised)Convert.ToInt32(s);
		}

		/// <summary>
		/// Converts the given string to its corresponding Image Type representation.
		/// </summary>
		/// <param name="s">The string to convert.</param>
		/// <returns>Returns the Image Type representation.</returns>
		internal ImGearIPTCImageType? ParseImageType(String s)
		{
			// An image type is two characters: a component digit first, then a colour code.
			String comp = ResourceStrings.ImageComponentCodes();
			String col = ResourceStrings.ImageColourCodes();
			if (s == null)
				return null;
			if (s.Length < 2)
				return null;
			// Both characters must appear in their respective code lists before any conversion, so
			// Convert.ToInt32 below only ever sees an allowed component character.
			if (comp.IndexOf(s.Substring(0, 1)) < 0)
				return null;
			if (col.IndexOf(s.Substring(1, 1)) < 0)
				return null;

			ImGearIPTCImageType i = new ImGearIPTCImageType();
			// The component character is converted as a decimal digit and cast straight to the
			// enum.
			i.Component = (ImGearIPTCImageComponentMode)Convert.ToInt32(s.Substring(0, 1));
			// A component count meaning no object data forces text-only colour. The colour chain
			// below can still overwrite this.
			if (i.Component == ImGearIPTCImageComponentMode.NoObjectData)
				i.Colour = ImGearIPTCImageColourMode.TextOnly; //must be text only if components = 0

			String str = s.Substring(1, 1);
			// A colour code that is in the allowed list but matches none of these branches keeps
			// whatever Colour already holds: text-only if set above, otherwise the struct default.
			if (str == ResourceStrings.MonochromeCode())
				i.Colour = ImGearIPTCImageColourMode.Monochrome;
			else if (str == ResourceStrings.YellowCode())
				i.Colour = ImGearIPTCImageColourMode.YellowComponent;
			else if (str == ResourceStrings.MagentaCode())
				i.Colour = ImGearIPTCImageColourMode.MagentaComponent;
			else if (str == ResourceStrings.CyanCode())
				i.Colour = ImGearIPTCImageColourMode.CyanComponent;
			else if (str == ResourceStrings.BlackCode())
				i.Colour = ImGearIPTCImageColourMode.BlackComponent;
			else if (str == ResourceStrings.RedCode())
				i.Colour = ImGearIPTCImageColourMode.RedComponent;
			else if (str == ResourceStrings.GreenCode())
				i.Colour = ImGearIPTCImageColourMode.GreenComponent;
			else if (str == ResourceStrings.BlueCode())
				i.Colour = ImGearIPTCImageColourMode.BlueComponent;
			else if (str == ResourceStrings.TextOnlyCode())
				i.Colour = ImGearIPTCImageColourMode.TextOnly;
			else if (str == ResourceStrings.FrameSequentialCode())
				i.Colour = ImGearIPTCImageColourMode.FullColourCompositeFrameSequential;
			else if (str == ResourceStrings.LineSequentialCode())
				i.Colour = ImGearIPTCImageColourMode.FullColourCompositeLineSequential;
			else if (str == ResourceStrings.PixelSequentialCode())
				i.Colour = ImGearIPTCImageColourMode.FullColourCompositePixelSequential;
			else if (str == ResourceStrings.SpecialInterleavingCode())
				i.Colour = ImGearIPTCImageColourMode.FullColourCompositeSpecialInterleaving;

			// This runs after the colour chain, so a text-only colour always ends with
			// NoObjectData components, whatever digit was stored. Moving it earlier would let the
			// two fields disagree.
			if (i.Colour == ImGearIPTCImageColourMode.TextOnly) //number of components must be = 0 for text only
				i.Component = ImGearIPTCImageComponentMode.NoObjectData;

			return i;
		}

		/// <summary>
		/// Converts the given Image Type representation to its corresponding string representation.
		/// </summary>
		/// <param name="i">The Image Type representation to convert.</param>
		/// <returns>Returns a string representing the Image Type representation.</returns>
		internal String GetString(ImGearIPTCImageType? i)
		{
			if (i == null)
				return null;
			if (i != null)
			{
				String s = null;
				// A colour value that no case handles leaves s null. The type code format then
				// receives null as its second argument.
				switch (i.Value.Colour)
				{
					case ImGearIPTCImageColourMode.Monochrome:
						s = ResourceStrings.MonochromeCode();
						break;
					case ImGearIPTCImageColourMode.YellowComponent:
						s = ResourceStrings.YellowCode();
						break;
					case ImGearIPTCImageColourMode.MagentaComponent:
						s = ResourceStrings.MagentaCode();
						break;
					case ImGearIPTCImageColourMode.CyanComponent:
						s = ResourceStrings.CyanCode();
						break;
					case ImGearIPTCImageColourMode.BlackComponent:
						s = ResourceStrings.BlackCode();
						break;
					case ImGearIPTCImageColourMode.RedComponent:
						s = ResourceStrings.RedCode();
						break;
					case ImGearIPTCImageColourMode.GreenComponent:
						s = ResourceStrings.GreenCode();
						break;
					case ImGearIPTCImageColourMode.BlueComponent:
						s = ResourceStrings.BlueCode();
						break;
					case ImGearIPTCImageColourMode.TextOnly:
						s = ResourceStrings.TextOnlyCode();
						break;
					case ImGearIPTCImageColourMode.FullColourCompositeFrameSequential:
						s = ResourceStrings.FrameSequentialCode();
						break;
					case ImGearIPTCImageColourMode.FullColourCompositeLineSequential:
						s = ResourceStrings.LineSequentialCode();
						break;
					case ImGearIPTCImageColourMode.FullColourCompositePixelSequential:
						s = ResourceStrings.PixelSequentialCode();
						break;
					case ImGearIPTCImageColourMode.FullColourCompositeSpecialInterleaving:
						s = ResourceStrings.SpecialInterleavingCode();
						break;
				}
				// The component is written as its integer value followed by the colour code, which
				// mirrors the two-character layout ParseImageType reads.
				return String.Format(ResourceStrings.TypeCodeFormat(), ((int)i.Value.Component).ToString(), s);
			}
			return (null);
		}

		/// <summary>
		/// Converts the String to its corresponding Image Orientation value.
		/// </summary>
		/// <param name="s">The string to convert.</param>
		/// <returns>Returns an Image Orientation value.</returns>
		internal ImGearIPTCImageOrientation? ParseImageOrientation(String s)
		{
			// Only the first character is examined. Any trailing characters are ignored.
			String or = ResourceStrings.OrientationCodes();
			if (s == null)
				return null;
			if (s.Length == 0)
				return null;
			String str = s.Substring(0, 1);
			if (or.IndexOf(str) < 0)
				return null;

			// Landscape is the fallback for any allowed orientation code not matched below.
			// Orientation shares its code constants with the image colour codes, so changing those
			// constants changes both fields.
			ImGearIPTCImageOrientation o = ImGearIPTCImageOrientation.Landscape;
			if (str == ResourceStrings.PixelSequentialCode())
				o = ImGearIPTCImageOrientation.Portrait;
			else if (str == ResourceStrings.SpecialInterleavingCode())
				o = ImGearIPTCImageOrientation.Square;

			return o;
		}

		/// <summary>
		/// Converts the given Image Orientation value to its corresponding string representation.
		/// </summary>
		/// <param name="o">The Image Orientation value to convert.</param>
		/// <returns>Returns a string representing the Image Orientation representation.</returns>
		internal String GetString(ImGearIPTCImageOrientation? o)
		{
			if (o == null)
				return null;
			if (o != null)
			{
				String s = null;
				if (o != null)
				{
					// Landscape is written with the line-sequential code, and
					// ParseImageOrientation reads that code back through its Landscape fallback.
					switch (o.Value)
					{
						case ImGearIPTCImageOrientation.Landscape:
							s = ResourceStrings.LineSequentialCode();
							break;
						case ImGearIPTCImageOrientation.Portrait:
							s = ResourceStrings.PixelSequentialCode();
							break;
						case ImGearIPTCImageOrientation.Square:
							s = ResourceStrings.SpecialInterleavingCode();
							break;
					}
				}
				return (s);
			}
			return (null);
		}

		/// <summary>
		/// Converts the String to its corresponding Audio Type representation.
		/// </summary>
		/// <param name="s">The string to convert.</param>
		/// <returns>Returns an Audio Type value.</returns>
		internal ImGearIPTCAudioType? ParseAudioType(String s)
		{
			// An audio type is two characters: a channel code that must be one of the two channel
			// constants, then a content code from the allowed list.
			String at = ResourceStrings.AudioContentCodes();
			if (s == null)
				return null;
			if (s.Length < 2)
				return null;
			String seg = s.Substring(0, 1);
			if (seg != ResourceStrings.FirstAudioChannelCode() && seg != ResourceStrings.SecondAudioChannelCode())
				return null;
			if (at.IndexOf(s.Substring(1, 1)) < 0)
				return null;

			ImGearIPTCAudioType a = new ImGearIPTCAudioType();
			// The channel character is converted as a decimal number and cast to the channel mode
			// enum.
			a.ChannelMode = (ImGearIPTCAudioChannelMode)Convert.ToInt32(seg);
			String str = s.Substring(1, 1);
			// Several content types reuse colour-code constants, so editing a colour constant also
			// changes the audio encoding. An allowed code with no matching branch leaves
			// ContentType at its default value.
			if (str == ResourceStrings.ActualityCode())
				a.ContentType = ImGearIPTCAudioContentType.Actuality;
			else if (str == ResourceStrings.CyanCode())
				a.ContentType = ImGearIPTCAudioContentType.QuestionAndAnswerSession;
			else if (str == ResourceStrings.MagentaCode())
				a.ContentType = ImGearIPTCAudioContentType.MusicTransmittedByItself;
			else if (str == ResourceStrings.ResponseCode())
				a.ContentType = ImGearIPTCAudioContentType.ResponseToAQuestion;
			else if (str == ResourceStrings.RedCode())
				a.ContentType = ImGearIPTCAudioContentType.RawSound;
			else if (str == ResourceStrings.SpecialInterleavingCode())
				a.ContentType = ImGearIPTCAudioContentType.Scener;
			else if (str == ResourceStrings.TextOnlyCode())
				a.ContentType = ImGearIPTCAudioContentType.TextOnly;
			else if (str == ResourceStrings.VoicerCode())
				a.ContentType = ImGearIPTCAudioContentType.Voicer;
			else if (str == ResourceStrings.MonochromeCode())
				a.ContentType = ImGearIPTCAudioContentType.Wrap;

			return a;
		}

		/// <summary>
		/// Converts the given Audio Type representation to its corresponding string representation.
		/// </summary>
		/// <param name="i">The Audio Type representation to convert.</param>
		/// <returns>Returns a string representing the Audio Type representation.</returns>
		internal String GetString(ImGearIPTCAudioType? i)
		{
			if (i == null)
				return null;
			if (i != null)
			{
				String s = null;
				// An unhandled content type leaves s null. The channel digit is still written,
				// followed by whatever the format produces for null.
				switch (i.Value.ContentType)
				{
					case ImGearIPTCAudioContentType.Actuality:
						s = ResourceStrings.ActualityCode();
						break;
					case ImGearIPTCAudioContentType.QuestionAndAnswerSession:
						s = ResourceStrings.CyanCode();
						break;
					case ImGearIPTCAudioContentType.MusicTransmittedByItself:
						s = ResourceStrings.MagentaCode();
						break;
					case ImGearIPTCAudioContentType.ResponseToAQuestion:
						s = ResourceStrings.ResponseCode();
						break;
					case ImGearIPTCAudioContentType.RawSound:
						s = ResourceStrings.RedCode();
						break;
					case ImGearIPTCAudioContentType.Scener:
						s = ResourceStrings.SpecialInterleavingCode();
						break;
					case ImGearIPTCAudioContentType.TextOnly:
						s = ResourceStrings.TextOnlyCode();
						break;
					case ImGearIPTCAudioContentType.Voicer:
						s = ResourceStrings.VoicerCode();
						break;
					case ImGearIPTCAudioContentType.Wrap:
						s = ResourceStrings.MonochromeCode();
						break;
				}
				return String.Format(ResourceStrings.TypeCodeFormat(), ((int)i.Value.ChannelMode).ToString(), s);
			}
			return (null);
		}

		/// <summary>
		/// Converts the Byte array to its corresponding Picture Number value.
		/// </summary>
		/// <param name="b">The Byte array to convert.</param>
		/// <returns>Returns a ImGearIPTCPictureNumber value.</returns>
		internal ImGearIPTCPictureNumber? ParsePictureNumber(Byte[] b)
		{
			if (b == null)
				return null;
			// A picture number needs at least 16 bytes: 6 for the device, 8 for the date, and 2
			// for the number. Any bytes after the 16th are ignored.
			if (b.Length < 16)
				return null;
			String s = ByteStringCodec.GetRawString(b);

			ImGearIPTCPictureNumber i = new ImGearIPTCPictureNumber();
			// Non-digit characters in the device or number fields make Convert.ToInt32 throw out
			// of the PictureNumber getter. Only input shorter than 16 bytes returns null.
			i.DeviceIdentifier = Convert.ToInt32(s.Substring(0, 6));
			// The date is kept as raw text with no validation, so its length on write is whatever
			// the caller supplies.
			i.DateIdentifier = string.Copy(s.Substring(6, 8));
			i.NumericIdentifier = Convert.ToInt32(s.Substring(14, 2));
			return i;
		}

		/// <summary>
		/// Converts the given Picture Number value to its corresponding Byte representation.
		/// </summary>
		/// <param name="i">The Picture Number value to convert.</param>
		/// <returns>Returns an array of Bytes representing the Picture Number representation.</returns>
		internal Byte[] GetBytes(ImGearIPTCPictureNumber? i)
		{
			if (i == null)
				return null;
			if (i != null)
			{
				String dev = i.Value.DeviceIdentifier.ToString(ResourceStrings.DeviceIdentifierFormat());
				String date = i.Value.DateIdentifier;
				// The device is padded by its format and the number to two digits. Reading back
				// depends on DateIdentifier being exactly eight characters, so that the number
				// lands at offset 14.
				return ByteStringCodec.GetBytes(dev + date + i.Value.NumericIdentifier.ToString(ResourceStrings.TwoDigitFormat()));
			}
			return (null);
		}

		/// <summary>
		/// Converts the Byte array to its corresponding Colour Representation value.
		/// </summary>
		/// <param name="b">The Byte array to convert.</param>
		/// <returns>Returns a ImGearIPTCColourRepresentation value.</returns>
		internal ImGearIPTCColourRepresentation? ParseColourRepresentation(Byte[] b)
		{
			// These are the only accepted two-byte combinations, each compared as a big-endian
			// pair. Some entries appear twice, which has no effect on the lookup.
			int[] colrepval = new int[] { 0, 0x0100, 0x0300, 0x0400, 0x0301, 0x0302, 0x0302,
				0x0303, 0x0304, 0x0305, 0x0401, 0x0402, 0x0402, 0x0403, 0x0404, 0x0405 };
			if (b == null)
				return (null);
			// A value needs at least two bytes. Any extra bytes are ignored.
			if (b.Length < 2)
				return (null);
			// The first byte is the high byte. For example, bytes 0x03 and 0x01 give 0x0301.
			UInt16 num = (UInt16)((b[0] << 8) | b[1]);
			for (int j=0; j<colrepval.Length; j++)
			{
				// On a match, the two bytes are split back into a component count and a build-up
				// structure. A pair that is not in the table reads as null.
				if (colrepval[j] == num)
					return new ImGearIPTCColourRepresentation() { NumberOfComponents = Convert.ToInt32(b[0]), BuildUpStructure = (ImGearIPTCImageBuildUpStructure)Convert.ToInt32(b[1]) };
			}
			return null;
		}

		/// <summary>
		/// Converts the given Colour Representation value to its corresponding Byte representation.
		/// </summary>
		/// <param name="i">The Colour Representation value to convert.</param>
		/// <returns>Returns an array of Bytes representing the Colour Representation representation.</returns>
		internal Byte[] GetBytes(ImGearIPTCColourRepresentation? i)
		{
			if (i == null)
				return null;
			if (i != null)
			{
				// Write casts both fields to bytes with no table check, so a pair
				// ParseColourRepresentation rejects can be stored and then read back as null.
				return new Byte[] { (Byte)i.Value.NumberOfComponents, (Byte)(Int32)(i.Value.BuildUpStructure) };
			}
			return (null);
		}

		/// <summary>
		/// Converts the given String to its corresponding Interchange Colour Space value.
		/// </summary>
		/// <param name="s">The String to convert.</param>
		/// <returns>Returns an Interchange Colour Space value.</returns>
		internal ImGearIPTCInterchangeColourSpace? ParseInterchangeColourSpace(String s)
		{
			if (s == null)
				return (null);
			if (s.Length < 1)
				return (null);
			// Only the first character is parsed. A non-digit makes Convert.ToInt32 throw.
			return (ImGearIPTCInterchangeColourSpace)Convert.ToInt32(s.Substring(0, 1));
		}

		/// <summary>
		/// Converts the given Interchange Colour Space value to its corresponding String representation.
		/// </summary>
		/// <param name="i">The Interchange Colour Space value to convert.</param>
		/// <returns>Returns a string representing the Interchange Colour Space representation.</returns>
		internal String GetString(ImGearIPTCInterchangeColourSpace? i)
		{
			if (i != null)
			{
				if (i != null)
				{
					return String.Format(ResourceStrings.InterchangeColourSpaceFormat(), ((int)i.Value).ToString());
				}
			}
			return (null);
		}

		/// <summary>
		/// Converts the given string array to its corresponding object representation.
		/// </summary>
		/// <param name="sa">The string array to convert.</param>
		/// <returns>Returns the object representation of type ImGearIPTCObjectAttributeReference[] .</returns>
		internal ImGearIPTCObjectAttributeReference[] ParseObjectAttributeReferences(String[] sa)
		{
			if (sa == null)
				return null;
			ImGearIPTCObjectAttributeReference[] oa = new ImGearIPTCObjectAttributeReference[sa.Length];
			for (int i = 0; i < sa.Length; i++)
			{
				// Each string is cast from the GetEnum result. The output array has the same
				// length and order as the stored strings.
				oa[i] = (ImGearIPTCObjectAttributeReference)ImGearIPTCObjectAttributeReference.GetEnum(sa[i]);
			}
			return oa;
		}

		/// <summary>
		/// Converts the given object array to its corresponding string representation.
		/// </summary>
		/// <param name="oa">The object array to convert, of type ImGearIPTCObjectAttributeReference[].</param>
		/// <returns>Returns a string array representing the object array representation.</returns>
		internal String[] FormatObjectAttributeReferences(ImGearIPTCObjectAttributeReference[] oa)
		{
			if (oa == null)
				return null;
			String[] sa = new String[oa.Length];
			for (int i = 0; i < oa.Length; i++)
			{
				// The output keeps the input order, so reading back returns the references in the
				// order they were set.
				sa[i] = oa[i].ToString();
			}
			return sa;
		}

		/// <summary>
		/// Converts the given string array to its corresponding object representation.
		/// </summary>
		/// <param name="sa">The string array to convert.</param>
		/// <returns>Returns the object representation of type ImGearIPTCSubjectReference[] .</returns>
		internal ImGearIPTCSubjectReference[] ParseSubjectReferences(String[] sa)
		{
			if (sa == null)
				return null;
			ImGearIPTCSubjectReference[] oa = new ImGearIPTCSubjectReference[sa.Length];
			for (int i = 0; i < sa.Length; i++)
			{
				oa[i] = (ImGearIPTCSubjectReference)ImGearIPTCSubjectReference.GetEnum(sa[i]);
			}
			return oa;
		}

		/// <summary>
		/// Converts the given object array to its corresponding string representation.
		/// </summary>
		/// <param name="oa">The object array to convert, of type ImGearIPTCSubjectReference[].</param>
		/// <returns>Returns a string array representing the object array representation.</returns>
		internal String[] FormatSubjectReferences(ImGearIPTCSubjectReference[] oa)
		{
			if (oa == null)
				return null;
			String[] sa = new String[oa.Length];
			for (int i = 0; i < oa.Length; i++)
			{
				sa[i] = oa[i].ToString();
			}
			return sa;
		}

		/// <summary>
		/// Converts the given Byte array to its corresponding Byte value.
		/// </summary>
		/// <param name="b">The Byte array to convert.</param>
		/// <returns>Returns a Byte value.</returns>
		internal Byte? ToNullableByte(Byte[] b)
		{
			// Null and empty arrays both read as absent. Only the first byte is used.
			if (b == null || b.Length == 0)
				return null;
			return (b[0]);
		}

		/// <summary>
		/// Converts the given UInt16 array to its corresponding UInt16 value.
		/// </summary>
		/// <param name="u">The UInt16 array to convert.</param>
		/// <returns>Returns an UInt16 value.</returns>
		internal UInt16? FirstUInt16(UInt16[] u)
		{
			if (u == null || u.Length == 0)
				return null;
			return (u[0]);
		}

		/// <summary>
		/// Converts the given UInt32 array to its corresponding UInt32 value.
		/// </summary>
		/// <param name="u">The UInt32 array to convert.</param>
		/// <returns>Returns an UInt32 value.</returns>
		internal UInt32? FirstUInt32(UInt32[] u)
		{
			if (u == null || u.Length == 0)
				return null;
			return (u[0]);
		}

		/// <summary>
		/// Converts the given UInt64 array to its corresponding UInt64 value.
		/// </summary>
		/// <param name="u">The UInt64 array to convert.</param>
		/// <returns>Returns an UInt64 value.</returns>
		internal UInt64? FirstUInt64(UInt64[] u)
		{
			if (u == null || u.Length == 0)
				return null;
			return (u[0]);
		}

		/// <summary>
		/// Converts the given Byte array to its corresponding UInt32 value, assumes 4 bytes.
		/// </summary>
		/// <param name="b">The Byte array to convert.</param>
		/// <returns>Returns an UInt32 value.</returns>
		internal UInt32? ReadUInt32(Byte[] b)
		{
			// Anything other than exactly four bytes reads as absent, including longer arrays.
			if (b == null || b.Length != 4)
				return null;
			// This read and WriteUInt32Bytes use the same DrawMode, so a value round-trips only if
			// both keep that mode.
			return (EndianConverter.ReadUInt32(b, 0, DrawMode.DrawAlt));
		}

		/// <summary>
		/// Converts the given Byte value to its corresponding Byte[] value.
		/// </summary>
		/// <param name="b">The Byte to convert.</param>
		/// <returns>Returns a Byte[] value.</returns>
		internal Byte[] GetBytes(Byte? b)
		{
			if (b == null)
				return (null);
			return (new Byte[] { (Byte)b });
		}

		/// <summary>
		/// Converts the given UInt16 value to its corresponding UInt16[] value.
		/// </summary>
		/// <param name="u">The UInt16 value to convert.</param>
		/// <returns>Returns a UInt16[] value.</returns>
		internal UInt16[] GetUInt16s(UInt16? u)
		{
			if (u == null)
				return (null);
			return (new UInt16[] { (UInt16)u });
		}

		/// <summary>
		/// Converts the given UInt32 value to its corresponding UInt32[] value.
		/// </summary>
		/// <param name="u">The UInt32 value to convert.</param>
		/// <returns>Returns a UInt32[] value.</returns>
		internal UInt32[] GetUInt32s(UInt32? u)
		{
			if (u == null)
				return (null);
			return (new UInt32[] { (UInt32)u });
		}

		/// <summary>
		/// Converts the given UInt64 value to its corresponding UInt64[] value.
		/// </summary>
		/// <param name="u">The UInt64 value to convert.</param>
		/// <returns>Returns a UInt64[] value.</returns>
		internal UInt64[] GetUInt64s(UInt64? u)
		{
			if (u == null)
				return (null);
			return (new UInt64[] { (UInt64)u });
		}

		/// <summary>
		/// Converts the given UInt32 value to its corresponding Byte[] value, assumes 4 bytes.
		/// </summary>
		/// <param name="u">The UInt32 value to convert.</param>
		/// <returns>Returns a Byte[] value.</returns>
		internal Byte[] WriteUInt32Bytes(UInt32? u)
		{
			if (u == null)
				return (null);
			Byte[] b = new Byte[4];
			// The byte order must match ReadUInt32. Changing only one side would reorder the
			// stored compression method value.
			EndianConverter.WriteUInt32(u.Value, b, 0, DrawMode.DrawAlt);
			return b;
		}
		#endregion
	}
}
