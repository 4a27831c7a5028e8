/*
 * Exposes one XMP schema's properties as typed C# properties over a metadata tree node. A static
 * constructor fetches the node name and prefix once from MVC.B; Uri and Prefix return them, and OC
 * and PC use the name to attach a wrapper to, or replace, the matching child of a parent tree.
 * Each public property passes its key string to a base-class accessor pair chosen by value type.
 * CreatorContactInfo goes through UC and VC, which move a contact-info structure in and out as
 * StructureField arrays.
 */
using ImageGear.Core;
using ImageGear.Formats.Common;
using System.Collections.Generic;
using A;
namespace ImageGear.Formats.XMP.IPTC
{
	public class ImGearIPTC4XMPCoreMetadata : ImGearXMPFormatMetadata
	{
		private static string nodeName;
		private static string nodePrefix;
		static ImGearIPTC4XMPCoreMetadata()
		{
			nodeName = MVC.B(5009);
			nodePrefix = MVC.B(5096);
		}
		internal ImGearIPTC4XMPCoreMetadata(ImGearMetadataTree tree) : base(tree)
		{
		}
		public ImGearIPTC4XMPCoreMetadata()
		{
		}
		internal override string Uri
		{
			get
			{
				return ImGearIPTC4XMPCoreMetadata.nodeName;
			}
		}
		internal override string Prefix
		{
			get
			{
				return ImGearIPTC4XMPCoreMetadata.nodePrefix;
			}
		}
		/// <summary>
		/// Takes the child that M returns for nodeName. If that child's F is null or of another
		/// type, a new wrapper is stored there, so repeated calls return the same object. Returns
		/// null when M returns null.
		/// </summary>
		internal static ImGearIPTC4XMPCoreMetadata OC(ImGearMetadataTree tree)
		{
			ImGearMetadataTree imGearMetadataTree = tree.Children.M(ImGearIPTC4XMPCoreMetadata.nodeName);
			if (imGearMetadataTree != null)
			{
				if (imGearMetadataTree.F == null || !(imGearMetadataTree.F is ImGearIPTC4XMPCoreMetadata))
				{
					imGearMetadataTree.F = new ImGearIPTC4XMPCoreMetadata(imGearMetadataTree);
				}
				return imGearMetadataTree.F as ImGearIPTC4XMPCoreMetadata;
			}
			return null;
		}
		internal static void PC(ImGearMetadataTree tree, ImGearIPTC4XMPCoreMetadata metadata)
		{
			// A non-null metadata whose I.Name differs from nodeName is rejected before anything
			// is removed, so a bad argument leaves the tree untouched.
			if (metadata != null && metadata.I.Name != ImGearIPTC4XMPCoreMetadata.nodeName)
			{
				ImGearException.ThrowError(ImGearErrorCodes.PARAMETER_HAS_INVALID_VALUE, "Unable to add node to the tree. Node has incorrect name.");
			}
			ImGearMetadataNodeList children = tree.Children;
			string name = ImGearIPTC4XMPCoreMetadata.nodeName;
			// Removal comes first, so passing null only removes the child, and a non-null value is
			// added after the old entry is gone.
			children.Remove(name);
			if (metadata != null)
			{
				int num = tree.Children.Add(metadata.I);
			}
		}
		internal ImGearXMPContactInfo UC(string name)
		{
			string text = J(ImGearIPTC4XMPCoreMetadata.nodeName);
			string text2 = MVC.B(5009);
			string text3 = J(text2);
			// When J returns null for the MVC.B(5009) string, the fixed MVC.B(5096) string is
			// passed to JC instead.
			if (text3 == null)
			{
				text3 = MVC.B(5096);
			}
			StructureField[] array = JC(text, name, text3);
			if (array != null)
			{
				// Each call builds a new ImGearXMPContactInfo from the fields. Editing it does not
				// change the tree until it is assigned back through CreatorContactInfo.
				return new ImGearXMPContactInfo(array);
			}
			return null;
		}
		internal void VC(string name, ImGearXMPContactInfo contactInfo)
		{
			// A null contactInfo passes null fields on to LC.
			StructureField[] vals = contactInfo?.GetFields();
			string text = J(ImGearIPTC4XMPCoreMetadata.nodeName);
			string text2 = MVC.B(5009);
			string text3 = J(text2);
			if (text3 == null)
			{
				text3 = MVC.B(5096);
			}
			LC(text, name, text3, MVC.B(5009), vals);
		}
		public ImGearXMPString City
		{
			get
			{
				return IB("City");
			}
			set
			{
				JB("City", value);
			}
		}
		public ImGearXMPLangAlt CopyrightNotice
		{
			get
			{
				return XB("CopyrightNotice");
			}
			set
			{
				YB("CopyrightNotice", value);
			}
		}
		public ImGearXMPString Country
		{
			get
			{
				return IB("Country");
			}
			set
			{
				JB("Country", value);
			}
		}
		public ImGearXMPString CountryCode
		{
			get
			{
				return IB("CountryCode");
			}
			set
			{
				JB("CountryCode", value);
			}
		}
		public ImGearXMPSeq<ImGearXMPString> Creator
		{
			get
			{
				return OB("Creator");
			}
			set
			{
				QB("Creator", value);
			}
		}
		public ImGearXMPContactInfo CreatorContactInfo
		{
			get
			{
				return UC("CreatorContactInfo");
			}
			set
			{
				VC("CreatorContactInfo", value);
			}
		}
		/// <summary>
		/// Reads and writes the lowercase key "jobTitle", unlike most keys in this class.
		/// </summary>
		public ImGearXMPString JobTitle
		{
			get
			{
				return IB("jobTitle");
			}
			set
			{
				JB("jobTitle", value);
			}
		}
		public ImGearXMPDate DateCreated
		{
			get
			{
				return EB("DateCreated");
			}
			set
			{
				FB("DateCreated", value);
			}
		}
		public ImGearXMPLangAlt Description
		{
			get
			{
				return XB("Description");
			}
			set
			{
				YB("Description", value);
			}
		}
		public ImGearXMPString DescriptionWriter
		{
			get
			{
				return IB("DescriptionWriter");
			}
			set
			{
				JB("DescriptionWriter", value);
			}
		}
		/// <summary>
		/// The key is "Headline", spelled differently from the property name HeadLine.
		/// </summary>
		public ImGearXMPString HeadLine
		{
			get
			{
				return IB("Headline");
			}
			set
			{
				JB("Headline", value);
			}
		}
		public ImGearXMPString Instructions
		{
			get
			{
				return IB("Instructions");
			}
			set
			{
				JB("Instructions", value);
			}
		}
		public ImGearXMPString IntellectualGenre
		{
			get
			{
				return IB("IntellectualGenre");
			}
			set
			{
				JB("IntellectualGenre", value);
			}
		}
		public ImGearXMPString JobID
		{
			get
			{
				return IB("JobID");
			}
			set
			{
				JB("JobID", value);
			}
		}
		public ImGearXMPBag<ImGearXMPString> Keywords
		{
			get
			{
				return MB("Keywords");
			}
			set
			{
				NB("Keywords", value);
			}
		}
		public ImGearXMPString Location
		{
			get
			{
				return IB("Location");
			}
			set
			{
				JB("Location", value);
			}
		}
		public ImGearXMPString Provider
		{
			get
			{
				return IB("Provider");
			}
			set
			{
				JB("Provider", value);
			}
		}
		public ImGearXMPString ProvinceState
		{
			get
			{
				return IB("ProvinceState");
			}
			set
			{
				JB("ProvinceState", value);
			}
		}
		public ImGearXMPLangAlt RightsUsageTerms
		{
			get
			{
				return XB("RightsUsageTerms");
			}
			set
			{
				YB("RightsUsageTerms", value);
			}
		}
		/// <summary>
		/// The property name differs from its key: values are stored under "Scene".
		/// </summary>
		public ImGearXMPBag<ImGearXMPString> Scene2
		{
			get
			{
				return MB("Scene");
			}
			set
			{
				NB("Scene", value);
			}
		}
		public ImGearXMPString Source
		{
			get
			{
				return IB("Source");
			}
			set
			{
				JB("Source", value);
			}
		}
		public ImGearXMPBag<ImGearXMPString> SubjectCode
		{
			get
			{
				return MB("SubjectCode");
			}
			set
			{
				NB("SubjectCode", value);
			}
		}
		/// <summary>
		/// Uses the lowercase key "title" with the ImGearXMPLangAlt accessors XB and YB.
		/// </summary>
		public ImGearXMPLangAlt Title
		{
			get
			{
				return XB("title");
			}
			set
			{
				YB("title", value);
			}
		}
	}
}
