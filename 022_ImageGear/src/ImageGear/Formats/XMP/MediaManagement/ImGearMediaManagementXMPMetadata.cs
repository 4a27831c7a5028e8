/*
 * Exposes an XMP schema's properties as typed C# properties over a metadata tree node, reading the
 * node name from MVC.B(4150) on each use rather than storing it. OC and PC attach or replace the
 * matching child in a parent tree. Simple values go through base-class accessor pairs by key
 * string. Reference properties go through QC and RC, single events through SC and TC, and the
 * History and Version sequences through ZB and DC with their own structure keys.
 */
using ImageGear.Core;
using System;
using A;
namespace ImageGear.Formats.XMP.MediaManagement
{
	public class ImGearMediaManagementXMPMetadata : ImGearXMPFormatMetadata
	{
		private const string NamespaceUri = "http://ns.adobe.com/xap/1.0/mm/";
		private const string NamespacePrefix = "xmpMM";
		internal ImGearMediaManagementXMPMetadata(ImGearMetadataTree tree) : base(tree)
		{
		}
		public ImGearMediaManagementXMPMetadata()
		{
		}
		internal override string Uri
		{
			get
			{
				return MVC.B(4150);
			}
		}
		internal override string Prefix
		{
			get
			{
				return MVC.B(4213);
			}
		}
		/// <summary>
		/// Takes the child that M returns for MVC.B(4150) and keeps its F if that is already this
		/// type; otherwise a new wrapper is stored there, so repeated calls share one object.
		/// Returns null when M returns null.
		/// </summary>
		internal static ImGearMediaManagementXMPMetadata OC(ImGearMetadataTree tree)
		{
			ImGearMetadataTree imGearMetadataTree = tree.Children.M(MVC.B(4150));
			if (imGearMetadataTree != null)
			{
				if (imGearMetadataTree.F == null || !(imGearMetadataTree.F is ImGearMediaManagementXMPMetadata))
				{
					imGearMetadataTree.F = new ImGearMediaManagementXMPMetadata(imGearMetadataTree);
				}
				return imGearMetadataTree.F as ImGearMediaManagementXMPMetadata;
			}
			return null;
		}
		internal static void PC(ImGearMetadataTree tree, ImGearMediaManagementXMPMetadata metadata)
		{
			// The name check runs before removal, so a mismatched node throws and leaves the tree
			// as it was, while null metadata only removes the child.
			if (metadata != null && metadata.I.Name != MVC.B(4150))
			{
				ImGearException.ThrowError(ImGearErrorCodes.PARAMETER_HAS_INVALID_VALUE, "Unable to add node to the tree. Node has incorrect name.");
			}
			ImGearMetadataNodeList children = tree.Children;
			string name = MVC.B(4150);
			children.Remove(name);
			if (metadata != null)
			{
				int num = tree.Children.Add(metadata.I);
			}
		}
		internal ImGearXMPResourceReference QC(string name)
		{
			string text = J(MVC.B(4150));
			string text2 = MVC.B(4224);
			string text3 = J(text2);
			// When J returns null for the MVC.B(4224) string, the fixed MVC.B(4317) string is
			// passed to JC instead.
			if (text3 == null)
			{
				text3 = MVC.B(4317);
			}
			StructureField[] array = JC(text, name, text3);
			if (array != null)
			{
				// A new ImGearXMPResourceReference is built on each call, so DerivedFrom,
				// ManagedFrom and RenditionOf return a fresh object on every read.
				return new ImGearXMPResourceReference(array);
			}
			return null;
		}
		internal void RC(string name, ImGearXMPResourceReference reference)
		{
			StructureField[] vals = reference?.GetFields();
			string text = J(MVC.B(4150));
			string text2 = MVC.B(4224);
			string text3 = J(text2);
			if (text3 == null)
			{
				text3 = MVC.B(4317);
			}
			// Passes the resolved string and then the raw MVC.B(4224) string to LC, and a null
			// reference gives null fields.
			LC(text, name, text3, text2, vals);
		}
		internal ImGearXMPResourceEvent SC(string name)
		{
			string text = J(MVC.B(4150));
			string text2 = MVC.B(4328);
			string text3 = J(text2);
			if (text3 == null)
			{
				text3 = MVC.B(4425);
			}
			// Mirrors QC with the strings MVC.B(4328) and MVC.B(4425), wrapping the result in
			// ImGearXMPResourceEvent.
			StructureField[] array = JC(text, name, text3);
			if (array != null)
			{
				return new ImGearXMPResourceEvent(array);
			}
			return null;
		}
		internal void TC(string name, ImGearXMPResourceEvent resourceEvent)
		{
			StructureField[] vals = resourceEvent?.GetFields();
			string text = J(MVC.B(4150));
			string text2 = MVC.B(4328);
			string text3 = J(text2);
			if (text3 == null)
			{
				text3 = MVC.B(4425);
			}
			LC(text, name, text3, MVC.B(4328), vals);
		}
		public ImGearXMPResourceReference DerivedFrom
		{
			get
			{
				return QC("DerivedFrom");
			}
			set
			{
				RC("DerivedFrom", value);
			}
		}
		public ImGearXMPString DocumentID
		{
			get
			{
				return IB("DocumentID");
			}
			set
			{
				JB("DocumentID", value);
			}
		}
		public ImGearXMPSeq<ImGearXMPResourceEvent> History
		{
			get
			{
				return ZB<ImGearXMPResourceEvent>("History", MVC.B(4328));
			}
			set
			{
				// Passes the same two strings as TC, in the same order, so History is written with
				// the strings TC uses for a single event.
				DC<ImGearXMPResourceEvent>("History", MVC.B(4425), MVC.B(4328), value);
			}
		}
		public ImGearXMPString InstanceID
		{
			get
			{
				return IB("InstanceID");
			}
			set
			{
				JB("InstanceID", value);
			}
		}
		public ImGearXMPResourceReference ManagedFrom
		{
			get
			{
				return QC("ManagedFrom");
			}
			set
			{
				RC("ManagedFrom", value);
			}
		}
		public ImGearXMPString Manager
		{
			get
			{
				return IB("Manager");
			}
			set
			{
				JB("Manager", value);
			}
		}
		public ImGearXMPString ManageTo
		{
			get
			{
				return IB("ManageTo");
			}
			set
			{
				JB("ManageTo", value);
			}
		}
		public ImGearXMPString ManageUI
		{
			get
			{
				return IB("ManageUI");
			}
			set
			{
				JB("ManageUI", value);
			}
		}
		public ImGearXMPString ManagerVariant
		{
			get
			{
				return IB("ManagerVariant");
			}
			set
			{
				JB("ManagerVariant", value);
			}
		}
		public ImGearXMPString RenditionClass
		{
			get
			{
				return IB("RenditionClass");
			}
			set
			{
				JB("RenditionClass", value);
			}
		}
		public ImGearXMPString RenditionParams
		{
			get
			{
				return IB("RenditionParams");
			}
			set
			{
				JB("RenditionParams", value);
			}
		}
		public ImGearXMPString VersionID
		{
			get
			{
				return IB("VersionID");
			}
			set
			{
				JB("VersionID", value);
			}
		}
		public ImGearXMPSeq<ImGearXMPVersion> Version
		{
			get
			{
				return ZB<ImGearXMPVersion>("Version", MVC.B(4696));
			}
			set
			{
				// Version uses its own pair, MVC.B(4781) then MVC.B(4696), in the same argument
				// order as History.
				DC<ImGearXMPVersion>("Version", MVC.B(4781), MVC.B(4696), value);
			}
		}
		public ImGearXMPString LastURL
		{
			get
			{
				return IB("LastURL");
			}
			set
			{
				JB("LastURL", value);
			}
		}
		public ImGearXMPResourceReference RenditionOf
		{
			get
			{
				return QC("RenditionOf");
			}
			set
			{
				RC("RenditionOf", value);
			}
		}
		public ImGearXMPInteger SaveID
		{
			// SaveID is the only integer property here, read and written through W and X.
			get
			{
				return W("SaveID");
			}
			set
			{
				X("SaveID", value);
			}
		}
	}
}
