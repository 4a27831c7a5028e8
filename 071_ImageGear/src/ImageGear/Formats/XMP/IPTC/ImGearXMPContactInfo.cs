using System.Collections.Generic;

using App.ByteConversion;

namespace ImageGear.Formats.XMP.IPTC
{
	/// <summary>
	/// The ImGearXMPContactInfo class contains information about an entity (generally a person) who
	/// has some contact role with the provider of a particular resource, such as creator,
	/// webmaster, infosource, contactInfo. This structure is taken from the Creator Contact
	/// Info schema.
	/// </summary>
	public class ImGearXMPContactInfo : ImGearXMPStructure
	{
		/// <summary>
		/// Namespace and prefix written with these contact fields when the structure is saved.
		/// </summary>
		internal const string NamespaceUri = "http://iptc.org/std/Iptc4xmpCore/1.0/xmlns/";
		internal const string Prefix = "Iptc4xmpCore";

		internal override void SetName(string stringValue)
		{
		}



		internal ImGearXMPContactInfo(StructField[] xmpAttributes)
			: base(xmpAttributes)
		{
		}



		/// <summary>
		/// Unknown names are skipped. If a name appears twice, the later value overwrites the
		/// earlier one.
		/// </summary>
		internal override void LoadEntries(StructField[] xmpAttrs)
		{
			foreach (var xmpAttr in xmpAttrs)
			{
				// The hash only narrows the candidates. The exact name comparison inside each case
				// decides, so a different name that shares a hash drops out of the switch
				// unassigned.
				switch (global::Annotations.Attributes.StringHasher.Fnv1aHash(xmpAttr.Name))
				{
					case 2103958829:
						{
							if (xmpAttr.Name == Resources.ResourceStrings.CiAdrCityName())
							{
								CiAdrCity = ImGearXMPString.FromString(xmpAttr.Value);
								// continue moves on to the next attribute once a field is matched;
								// break only leaves the switch, and the loop then goes on.
								continue;
							}

							break;
						}

					case 830781900:
						{
							if (xmpAttr.Name == Resources.ResourceStrings.CiAdrCtryName())
							{
								CiAdrCtry = ImGearXMPString.FromString(xmpAttr.Value);
								continue;
							}

							break;
						}

					case 1337943226:
						{
							if (xmpAttr.Name == Resources.ResourceStrings.CiAdrExtadrName())
							{
								CiAdrExtadr = ImGearXMPString.FromString(xmpAttr.Value);
								continue;
							}

							break;
						}

					case 1944499043:
						{
							if (xmpAttr.Name == Resources.ResourceStrings.CiAdrPcodeName())
							{
								CiAdrPcode = ImGearXMPString.FromString(xmpAttr.Value);
								continue;
							}

							break;
						}

					case 80207782:
						{
							if (xmpAttr.Name == Resources.ResourceStrings.CiAdrRegionName())
							{
								CiAdrRegion = ImGearXMPString.FromString(xmpAttr.Value);
								continue;
							}

							break;
						}
					
					case 2486806318:
						{
							if (xmpAttr.Name == Resources.ResourceStrings.CiEmailWorkName())
							{
								CiEmailWork = ImGearXMPString.FromString(xmpAttr.Value);
								continue;
							}

							break;
						}
					
					case 1393811963:
						{
							if (xmpAttr.Name == Resources.ResourceStrings.CiTelWorkName())
							{
								CiTelWork = ImGearXMPString.FromString(xmpAttr.Value);
								continue;
							}

							break;
						}

					case 502334999:
						{
							if (xmpAttr.Name == Resources.ResourceStrings.CiURLWorkName())
							{
								CiURLWork = ImGearXMPString.FromString(xmpAttr.Value);
								continue;
							}

							break;
						}
				}
			}
		}



		/// <summary>
		/// Fields are written in a fixed order, and only those that are set. A null property means
		/// the field is absent.
		/// </summary>
		internal override StructField[] SaveEntries()
		{
			List<StructField> xmpAttrs = new List<StructField>();

			if (CiAdrCity != null)
			{
				xmpAttrs.Add(new StructField(Resources.ResourceStrings.CiAdrCityName(), this.CiAdrCity.Value.ToString()));
			}

			if (CiAdrCtry != null)
			{
				xmpAttrs.Add(new StructField(Resources.ResourceStrings.CiAdrCtryName(), this.CiAdrCtry.Value.ToString()));
			}

			if (CiAdrExtadr != null)
			{
				xmpAttrs.Add(new StructField(Resources.ResourceStrings.CiAdrExtadrName(), this.CiAdrExtadr.Value.ToString()));
			}

			if (CiAdrPcode != null)
			{
				xmpAttrs.Add(new StructField(Resources.ResourceStrings.CiAdrPcodeName(), this.CiAdrPcode.Value.ToString()));
			}

			if (CiAdrRegion != null)
			{
				xmpAttrs.Add(new StructField(Resources.ResourceStrings.CiAdrRegionName(), this.CiAdrRegion.Value.ToString()));
			}

			if (CiEmailWork != null)
			{
				xmpAttrs.Add(new StructField(Resources.ResourceStrings.CiEmailWorkName(), this.CiEmailWork.Value.ToString()));
			}

			if (CiTelWork != null)
			{
				xmpAttrs.Add(new StructField(Resources.ResourceStrings.CiTelWorkName(), this.CiTelWork.Value.ToString()));
			}

			if (CiURLWork != null)
			{
				xmpAttrs.Add(new StructField(Resources.ResourceStrings.CiURLWorkName(), this.CiURLWork.Value.ToString()));
			}

			// Returns null instead of an empty array, so a contact info with no fields set reaches
			// the tree the same way as a null value.
			if (xmpAttrs.Count > 0)
				return xmpAttrs.ToArray();
			else
				return null;
		}

		/// <summary>
		/// Backing fields start as null, so a newly constructed instance saves nothing until a
		/// property is assigned.
		/// </summary>
		private ImGearXMPString _contactInfoCIAdrCity;
		private ImGearXMPString _contactInfoCIAdrCtry;
		private ImGearXMPString _contactInfoCIAdrExtadr;
		private ImGearXMPString _contactInfoCIAdrPcode;
		private ImGearXMPString _contactInfoCIAdrRegion;
		private ImGearXMPString _contactInfoCIEmailWork;
		private ImGearXMPString _contactInfoCITelWork;
		private ImGearXMPString _contactInfoCIURLWork;

		/// <summary>
		/// Instantiates a new instance of ImGearXMPContactInfo class.
		/// </summary>
		public ImGearXMPContactInfo() : base()
		{
		}



		/// <summary>
		/// Gets or sets the city component of the work address.
		/// </summary>
		public ImGearXMPString CiAdrCity
		{
			get
			{
				return _contactInfoCIAdrCity;
			}
			set
			{
				_contactInfoCIAdrCity = value;
			}
		}

		/// <summary>
		/// Gets or sets the country component of the work address.
		/// </summary>
		public ImGearXMPString CiAdrCtry
		{
			get
			{
				return _contactInfoCIAdrCtry;
			}
			set
			{
				_contactInfoCIAdrCtry = value;
			}
		}

		/// <summary>
		/// Gets or sets the extended address, such as the number and street name, of the work address.
		/// </summary>
		public ImGearXMPString CiAdrExtadr
		{
			get
			{
				return _contactInfoCIAdrExtadr;
			}
			set
			{
				_contactInfoCIAdrExtadr = value;
			}
		}

		/// <summary>
		/// Gets or sets the postal code component of the work address.
		/// </summary>
		public ImGearXMPString CiAdrPcode
		{
			get
			{
				return _contactInfoCIAdrPcode;
			}
			set
			{
				_contactInfoCIAdrPcode = value;
			}
		}

		/// <summary>
		/// Gets or sets the region, such as state or province, of the work address. 
		/// </summary>
		public ImGearXMPString CiAdrRegion
		{
			get
			{
				return _contactInfoCIAdrRegion;
			}
			set
			{
				_contactInfoCIAdrRegion = value;
			}
		}

		/// <summary>
		/// Gets or sets the list of work email addresses.
		/// </summary>
		public ImGearXMPString CiEmailWork
		{
			get
			{
				return _contactInfoCIEmailWork;
			}
			set
			{
				_contactInfoCIEmailWork = value;
			}
		}

		/// <summary>
		/// Gets or sets the list of work telephone numbers.
		/// </summary>
		public ImGearXMPString CiTelWork
		{
			get
			{
				return _contactInfoCITelWork;
			}
			set
			{
				_contactInfoCITelWork = value;
			}
		}

		/// <summary>
		/// Gets or sets the list of work web URLs.
		/// </summary>
		public ImGearXMPString CiURLWork
		{
			get
			{
				return _contactInfoCIURLWork;
			}
			set
			{
				_contactInfoCIURLWork = value;
			}
		}
	}
}
