/*
 * Holds a contact-info structure of eight optional XMP strings: city, country, extended address,
 * postal code, region, work email, work phone and work URL, each under its Ci-prefixed name.
 * AssignFields fills them from StructureField name/value pairs using a string switch. GetFields
 * turns the set ones back into pairs under the same names, so the two round-trip.
 * ImGearIPTC4XMPCoreMetadata builds one from fields for CreatorContactInfo and writes it back
 * through GetFields.
 */
using ImageGear.Formats.Common;
using System.Collections.Generic;
using A;
namespace ImageGear.Formats.XMP.IPTC
{
	public class ImGearXMPContactInfo : ImGearXMPStructure
	{
		internal const string K = "http://iptc.org/std/Iptc4xmpCore/1.0/xmlns/";
		internal const string L = "Iptc4xmpCore";
		/// <summary>
		/// Each field stays null until it is set through its property or AssignFields, and null
		/// fields are left out of GetFields.
		/// </summary>
		private ImGearXMPString city;
		private ImGearXMPString country;
		private ImGearXMPString extendedAddress;
		private ImGearXMPString postalCode;
		private ImGearXMPString region;
		private ImGearXMPString workEmail;
		private ImGearXMPString workPhone;
		private ImGearXMPString workUrl;
		public ImGearXMPContactInfo()
		{
		}
		internal ImGearXMPContactInfo(StructureField[] values) : base(values)
		{
		}
		public ImGearXMPString CiAdrCity
		{
			get
			{
				return city;
			}
			set
			{
				city = value;
			}
		}
		public ImGearXMPString CiAdrCtry
		{
			get
			{
				return country;
			}
			set
			{
				country = value;
			}
		}
		public ImGearXMPString CiAdrExtadr
		{
			get
			{
				return extendedAddress;
			}
			set
			{
				extendedAddress = value;
			}
		}
		public ImGearXMPString CiAdrPcode
		{
			get
			{
				return postalCode;
			}
			set
			{
				postalCode = value;
			}
		}
		public ImGearXMPString CiAdrRegion
		{
			get
			{
				return region;
			}
			set
			{
				region = value;
			}
		}
		public ImGearXMPString CiEmailWork
		{
			get
			{
				return workEmail;
			}
			set
			{
				workEmail = value;
			}
		}
		public ImGearXMPString CiTelWork
		{
			get
			{
				return workPhone;
			}
			set
			{
				workPhone = value;
			}
		}
		public ImGearXMPString CiURLWork
		{
			get
			{
				return workUrl;
			}
			set
			{
				workUrl = value;
			}
		}
		internal override void SetValue(string value)
		{
		}
		internal override void AssignFields(StructureField[] values)
		{
			for (int i = 0; i < values.Length; i++)
			{
				string name = values[i].Property;
				// A string switch compares ordinally and case-sensitively, and a null or unknown
				// Property matches no case and is skipped without error. Duplicates overwrite
				// earlier ones, and names that are missing leave their fields as they were.
				switch (name)
				{
					case "CiAdrCity":
						city = ImGearXMPString.Create(values[i].Value);
						break;
					case "CiAdrCtry":
						country = ImGearXMPString.Create(values[i].Value);
						break;
					case "CiAdrExtadr":
						extendedAddress = ImGearXMPString.Create(values[i].Value);
						break;
					case "CiAdrPcode":
						postalCode = ImGearXMPString.Create(values[i].Value);
						break;
					case "CiAdrRegion":
						region = ImGearXMPString.Create(values[i].Value);
						break;
					case "CiEmailWork":
						workEmail = ImGearXMPString.Create(values[i].Value);
						break;
					case "CiTelWork":
						workPhone = ImGearXMPString.Create(values[i].Value);
						break;
					case "CiURLWork":
						workUrl = ImGearXMPString.Create(values[i].Value);
						break;
				}
			}
		}
		/// <summary>
		/// Output order is fixed by the checks below, not by assignment order. For example, with
		/// only workUrl and city set the result is [CiAdrCity, CiURLWork].
		/// </summary>
		internal override StructureField[] GetFields()
		{
			List<StructureField> list = new List<StructureField>();
			if (city != null)
			{
				list.Add(new StructureField("CiAdrCity", city.Value.ToString()));
			}
			if (country != null)
			{
				list.Add(new StructureField("CiAdrCtry", country.Value.ToString()));
			}
			if (extendedAddress != null)
			{
				list.Add(new StructureField("CiAdrExtadr", extendedAddress.Value.ToString()));
			}
			if (postalCode != null)
			{
				list.Add(new StructureField("CiAdrPcode", postalCode.Value.ToString()));
			}
			if (region != null)
			{
				list.Add(new StructureField("CiAdrRegion", region.Value.ToString()));
			}
			if (workEmail != null)
			{
				list.Add(new StructureField("CiEmailWork", workEmail.Value.ToString()));
			}
			if (workPhone != null)
			{
				list.Add(new StructureField("CiTelWork", workPhone.Value.ToString()));
			}
			if (workUrl != null)
			{
				list.Add(new StructureField("CiURLWork", workUrl.Value.ToString()));
			}
			// With every field null the method returns null, so an empty ImGearXMPContactInfo
			// reaches the metadata setter the same way a null one does.
			if (list.Count > 0)
			{
				return list.ToArray();
			}
			return null;
		}
	}
}
