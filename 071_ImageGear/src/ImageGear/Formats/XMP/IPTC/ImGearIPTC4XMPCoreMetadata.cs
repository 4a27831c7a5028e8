using System.Collections.Generic;

using App.ByteConversion;
using ImageGear.Core;

namespace ImageGear.Formats.XMP.IPTC
{
	/// <summary>
	/// Encapsulates the IPTC Core XMP metadata and allows read, modify, add and deletion
	/// of the data in an XMP Block.
	/// </summary>
	public class ImGearIPTC4XMPCoreMetadata : ImGearXMPFormatMetadata
	{
		/// <summary>
		/// Read once in the static constructor and shared by every instance and by the static
		/// FromTree and SetOnTree.
		/// </summary>
		private static string _iptc4XMPCoreName;
		private static string _iptc4XMPCoreMetadataNamespace;

		internal override string NamespacePrefix()
		{
			return _iptc4XMPCoreMetadataNamespace;
		}



		internal override string NamespaceUri()
		{
			return _iptc4XMPCoreName;
		}



		/// <summary>
		/// Runs before any static member is used, so FromTree and SetOnTree always see the resolved
		/// names.
		/// </summary>
		static ImGearIPTC4XMPCoreMetadata()
		{
			_iptc4XMPCoreName = Resources.ResourceStrings.IPTC4XMPCoreName();
			_iptc4XMPCoreMetadataNamespace = Resources.ResourceStrings.IPTC4XMPCoreNamespacePrefix();
		}



		internal ImGearIPTC4XMPCoreMetadata(ImGearMetadataTree metadataTree) : base(metadataTree)
		{
		}



		/// <summary>
		/// Extracts the IPTCCoreXMP metadata from the specified metadata tree.
		/// </summary>
		/// <param name="metadataTree">The metadata tree from which to extract the IPTCCoreXMP metadata.</param>
		/// <returns>The IPTCCoreXMP metadata.</returns>
		internal static ImGearIPTC4XMPCoreMetadata FromTree(ImGearMetadataTree metadataTree)
		{
			// Lookup is by name, so only the first child with this name is reached; returns null
			// when the block is missing.
			ImGearMetadataTree metadataTreeXMP = metadataTree.Children.Find(_iptc4XMPCoreName);
			if (metadataTreeXMP != null)
			{
				// The wrapper is cached on the node, so later calls return the same instance. A
				// foreign UserData object is replaced.
				if ((metadataTreeXMP.UserData == null) || !(metadataTreeXMP.UserData is ImGearIPTC4XMPCoreMetadata))
				{
					metadataTreeXMP.UserData = new ImGearIPTC4XMPCoreMetadata(metadataTreeXMP);
				}

				return metadataTreeXMP.UserData as ImGearIPTC4XMPCoreMetadata;
			}
			else
				return null;
		}



		/// <summary>
		/// Applies the specified IPTCCore metadata to the specified metadata tree.
		/// </summary>
		/// <param name="metadataTree">The target metadata tree to which to apply the IPTCCore metadata.</param>
		/// <param name="iptcCoreMetadata">The IPTCCore metadata</param>
		internal static void SetOnTree(ImGearMetadataTree metadataTree, ImGearIPTC4XMPCoreMetadata iptcCoreMetadata)
		{
			// The name is checked before removal, so an invalid argument throws without touching
			// the target tree.
			if (iptcCoreMetadata != null && iptcCoreMetadata.MetadataTree.Name != _iptc4XMPCoreName)
			{
				ImGearException.ThrowError(ImGearErrorCodes.PARAMETER_HAS_INVALID_VALUE, Resources.ResourceStrings.ImGearArgumentExceptionMessage());
			}

			// Removing before adding keeps a single IPTC Core block; a null argument just removes
			// it.
			metadataTree.Children.Remove(_iptc4XMPCoreName);

			if (iptcCoreMetadata != null)
			{
				metadataTree.Children.Add(iptcCoreMetadata.MetadataTree);
			}
		}



		/// <summary>
		/// Instantiates a new instance of ImGearIPTC4XMPCoreMetadata class.
		/// </summary>
		public ImGearIPTC4XMPCoreMetadata()
		{
		}



		/// <summary>
		/// Returns a new contact info object on each call. Edits to it are stored only when it is
		/// assigned back to CreatorContactInfo.
		/// </summary>
		internal ImGearXMPContactInfo GetContactInfo(string name)
		{
			string metadataNamespace = ResolveNamespace(_iptc4XMPCoreName);
			string valueInSchemeNS = Resources.ResourceStrings.IPTC4XMPCoreName();
			// The IPTC Core name serves both as the node name and as the scheme looked up for the
			// struct prefix. When that scheme is not declared, the default prefix is used.
			string metadataPrefix = ResolveNamespace(valueInSchemeNS);
			if (metadataPrefix == null)
				metadataPrefix = Resources.ResourceStrings.IPTC4XMPCoreNamespacePrefix();
			StructField[] xmpAttrs = GetStructFields(metadataNamespace, name, metadataPrefix);
			if (xmpAttrs != null)
				return new ImGearXMPContactInfo(xmpAttrs);
			else
				return null;
		}



		internal void SetContactInfo(string name, ImGearXMPContactInfo value)
		{
			// SaveEntries returns null when no field is set, so an empty contact info takes the
			// same path as null.
			StructField[] xmpAttrs = value == null ? null : value.SaveEntries();

			string metadataNamespace = ResolveNamespace(_iptc4XMPCoreName);
			string valueInSchemeNS = Resources.ResourceStrings.IPTC4XMPCoreName();
			string metadataPrefix = ResolveNamespace(valueInSchemeNS);
			if (metadataPrefix == null)
				metadataPrefix = Resources.ResourceStrings.IPTC4XMPCoreNamespacePrefix();
			SetStructValue(metadataNamespace, name, metadataPrefix, Resources.ResourceStrings.IPTC4XMPCoreName(), xmpAttrs);
		}



		/// <summary>
		/// Gets or sets the city of Location Shown.
		/// </summary>
		public ImGearXMPString City
		{
			get
			{
				return GetStringProperty(Resources.ResourceStrings.CityName());
			}
			set
			{
				SetStringProperty(Resources.ResourceStrings.CityName(), value);
			}
		}
	
		/// <summary>
		/// Gets or sets the copyright notice associated with this image. This field is language-qualified via the
		/// xml:lang attribute. Hence, a single image can include multiple values in multiple
		/// languages.
		/// </summary>
		public ImGearXMPLangAlt CopyrightNotice
		{
			get
			{
				// A language alternative holding one value per xml:lang.
				return GetLangAlt(Resources.ResourceStrings.CopyrightNoticeName());
			}
			set
			{
				SetLangAlt(Resources.ResourceStrings.CopyrightNoticeName(), value);
			}
		}
	
		/// <summary>
		/// Gets or sets the country in which image was taken.
		/// </summary>
		public ImGearXMPString Country
		{
			get
			{
				return GetStringProperty(Resources.ResourceStrings.CountryName());
			}
			set
			{
				SetStringProperty(Resources.ResourceStrings.CountryName(), value);
			}
		}

		/// <summary>
		/// Gets or sets the ISO 3166 Country Code.
		/// </summary>
		public ImGearXMPString CountryCode
		{
			get
			{
				return GetStringProperty(Resources.ResourceStrings.CountryCodeName());
			}
			set
			{
				SetStringProperty(Resources.ResourceStrings.CountryCodeName(), value);
			}
		}
	
		/// <summary>
		/// Gets or sets the name of the person or organization that created the document.
		/// This property holds an ordered array of zero or more names.
		/// </summary>
		public ImGearXMPSeq<ImGearXMPString> Creator
		{
			get
			{
				// An ordered sequence, so the order of names is kept.
				return GetStringSeq(Resources.ResourceStrings.CreatorName());
			}
			set
			{
				SetIntegerSeq(Resources.ResourceStrings.CreatorName(), value);
			}
		}
	
		/// <summary>
		/// Gets or sets the creator contact information.
		/// </summary>
		public ImGearXMPContactInfo CreatorContactInfo
		{
			get
			{
				// Each read builds a fresh object from the stored fields, so changes must be
				// assigned back to take effect.
				return GetContactInfo(Resources.ResourceStrings.CreatorContactInfoName());
			}
			set
			{
				SetContactInfo(Resources.ResourceStrings.CreatorContactInfoName(), value);
			}
		}
	
		/// <summary>
		/// Gets or sets the job title of the person or organization that created the document.
		/// </summary>
		public ImGearXMPString JobTitle
		{
			get
			{
				return GetStringProperty(Resources.ResourceStrings.JobTitleName());
			}
			set
			{
				SetStringProperty(Resources.ResourceStrings.JobTitleName(), value);
			}
		}
	
		/// <summary>
		/// Gets or sets the date and time at which the document was created.
		/// </summary>
		public ImGearXMPDate DateCreated
		{
			get
			{
				// Stored as an XMP date rather than a plain string.
				return GetDateProperty(Resources.ResourceStrings.DateCreatedName());
			}
			set
			{
				SetDateProperty(Resources.ResourceStrings.DateCreatedName(), value);
			}
		}

		/// <summary>
		/// Gets or sets a brief description of the document, such as an abstract.
		/// The description is language-qualified through the "xml:lang" attribute.
		/// Hence, a single document can include descriptions in multiple languages.
		/// </summary>
		public ImGearXMPLangAlt Description
		{
			get
			{
				return GetLangAlt(Resources.ResourceStrings.DescriptionName());
			}
			set
			{
				SetLangAlt(Resources.ResourceStrings.DescriptionName(), value);
			}
		}
	
		/// <summary>
		/// Gets or sets the name of the person who wrote the value of Description.
		/// </summary>
		public ImGearXMPString DescriptionWriter
		{
			get
			{
				return GetStringProperty(Resources.ResourceStrings.DescriptionWriterName());
			}
			set
			{
				SetStringProperty(Resources.ResourceStrings.DescriptionWriterName(), value);
			}
		}
	
		/// <summary>
		/// Gets or sets the Headline.
		/// </summary>
		public ImGearXMPString HeadLine
		{
			get
			{
				return GetStringProperty(Resources.ResourceStrings.HeadLineName());
			}
			set
			{
				SetStringProperty(Resources.ResourceStrings.HeadLineName(), value);
			}
		}
	
		/// <summary>
		/// Gets or sets Miscellaneous instructions about the use of the image.
		/// </summary>
		public ImGearXMPString Instructions
		{
			get
			{
				return GetStringProperty(Resources.ResourceStrings.InstructionsName());
			}
			set
			{
				SetStringProperty(Resources.ResourceStrings.InstructionsName(), value);
			}
		}
	
		/// <summary>
		/// Gets or sets a term describing the nature of the digital source.
		/// </summary>
		public ImGearXMPString IntellectualGenre
		{
			get
			{
				return GetStringProperty(Resources.ResourceStrings.IntellectualGenreName());
			}
			set
			{
				SetStringProperty(Resources.ResourceStrings.IntellectualGenreName(), value);
			}
		}

		/// <summary>
		/// Gets or sets a number or identifier for a specific job, assignment or
		/// task.
		/// </summary>
		public ImGearXMPString JobID
		{
			get
			{
				return GetStringProperty(Resources.ResourceStrings.JobIDName());
			}
			set
			{
				SetStringProperty(Resources.ResourceStrings.JobIDName(), value);
			}
		}
	
		/// <summary>
		/// Gets or sets keywords to express the subject of the document, such as "Salon, Paris, 1889".
		/// </summary>
		public ImGearXMPBag<ImGearXMPString> Keywords
		{
			get
			{
				// A bag, so the order of keywords is not significant.
				return GetStringBag(Resources.ResourceStrings.KeyWordsName());
			}
			set
			{
				SetStringBag(Resources.ResourceStrings.KeyWordsName(), value);
			}
		}
	
		/// <summary>
		/// Gets or sets the location which is the where the information provided in the photo takes place.
		/// </summary>
		public ImGearXMPString Location
		{
			get
			{
				return GetStringProperty(Resources.ResourceStrings.LocationName());
			}
			set
			{
				SetStringProperty(Resources.ResourceStrings.LocationName(), value);
			}
		}
	
		/// <summary>
		/// Gets or sets Entity responsible for making the photograph available to others, this can be a person or an organisation.
		/// </summary>
		public ImGearXMPString Provider
		{
			get
			{
				return GetStringProperty(Resources.ResourceStrings.ProviderName());
			}
			set
			{
				SetStringProperty(Resources.ResourceStrings.ProviderName(), value);
			}
		}
	
		/// <summary>
		/// Gets or sets the state/province where the image was taken.
		/// </summary>
		public ImGearXMPString ProvinceState
		{
			get
			{
				return GetStringProperty(Resources.ResourceStrings.ProvinceStateName());
			}
			set
			{
				SetStringProperty(Resources.ResourceStrings.ProvinceStateName(), value);
			}
		}
	
		/// <summary>
		/// Gets or sets Instructions on how the image can be used.
		/// </summary>
		public ImGearXMPLangAlt RightsUsageTerms
		{
			get
			{
				return GetLangAlt(Resources.ResourceStrings.RightsUsageTermsName());
			}
			set
			{
				SetLangAlt(Resources.ResourceStrings.RightsUsageTermsName(), value);
			}
		}
	
		/// <summary>
		/// Gets or sets the identified of the scene of the photo.
		/// </summary>
		public ImGearXMPBag<ImGearXMPString> Scene2
		{
			get
			{
				// A bag of scene identifiers, unordered like Keywords.
				return GetStringBag(Resources.ResourceStrings.Scene2Name());
			}
			set
			{
				SetStringBag(Resources.ResourceStrings.Scene2Name(), value);
			}
		}
	
		/// <summary>
		/// Gets or sets the source of originating party.
		/// </summary>
		public ImGearXMPString Source
		{
			get
			{
				return GetStringProperty(Resources.ResourceStrings.SourceName());
			}
			set
			{
				SetStringProperty(Resources.ResourceStrings.SourceName(), value);
			}
		}
	
		/// <summary>
		/// Gets or sets the subject of the image in more detail.
		/// </summary>
		public ImGearXMPBag<ImGearXMPString> SubjectCode
		{
			get
			{
				// A bag of subject codes, unordered.
				return GetStringBag(Resources.ResourceStrings.SubjectCodeName());
			}
			set
			{
				SetStringBag(Resources.ResourceStrings.SubjectCodeName(), value);
			}
		}
	
		/// <summary>
		/// Gets or sets the meaningful name for the image.
		/// </summary>
		public ImGearXMPLangAlt Title
		{
			get
			{
				return GetLangAlt(Resources.ResourceStrings.TitleName());
			}
			set
			{
				SetLangAlt(Resources.ResourceStrings.TitleName(), value);
			}
		}
	}
}
