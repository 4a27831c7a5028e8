/*
 * Records the removal of one mark, the inverse of AddMarkAction. Apply, called on undo, puts the
 * mark back under its stored group name, and Revert, called on redo, removes it again by its
 * index. When a stream is set, the mark and its ids are kept there as XML.
 */
using System.IO;
using System.Xml.Serialization;
using Annotations;
using ImageGear.ART.XML;
using ImageGear.Core;
using Palettes;

namespace HistoryActions
{
	internal class RemoveMarkAction : AnnotationCollections.HistoryAction
	{
		internal RemoveMarkAction()
		{
		}

		/// <summary>
		/// The entry is stored as given; unlike RecordAddMark, HistoryManager passes it here
		/// without making a copy.
		/// </summary>
		internal RemoveMarkAction(string markGroup, AnnotationCollections.SelectionItem entry, string groupName)
		{
			this.MarkGroup = markGroup;
			this.markId = entry.index;
			this.groupName = groupName;
			this.entry = entry;
		}

		protected override AnnotationCollections.HistoryAction CreateNew()
		{
			return new RemoveMarkAction();
		}

		internal override void WriteTo(Stream stream)
		{
			ImGearARTHistoryRemoveMarkActionXML imgearartHistoryRemoveMarkActionXML = new ImGearARTHistoryRemoveMarkActionXML();
			imgearartHistoryRemoveMarkActionXML.MarkID = this.markId;
			imgearartHistoryRemoveMarkActionXML.GroupName = this.groupName;
			imgearartHistoryRemoveMarkActionXML.RecordGUID = this.MarkGroup;
			imgearartHistoryRemoveMarkActionXML.MarkObj = ArtPageConverter.ToMarkObjectXml(this.entry);
			XmlSerializer xmlSerializer = new XmlSerializer(typeof(ImGearARTHistoryRemoveMarkActionXML));
			xmlSerializer.Serialize(stream, imgearartHistoryRemoveMarkActionXML);
		}

		internal override void ReadFrom(Stream stream)
		{
			XmlSerializer xmlSerializer = new XmlSerializer(typeof(ImGearARTHistoryRemoveMarkActionXML));
			ImGearARTHistoryRemoveMarkActionXML imgearartHistoryRemoveMarkActionXML = (ImGearARTHistoryRemoveMarkActionXML)xmlSerializer.Deserialize(stream);
			this.markId = imgearartHistoryRemoveMarkActionXML.MarkID;
			this.groupName = imgearartHistoryRemoveMarkActionXML.GroupName;
			this.MarkGroup = imgearartHistoryRemoveMarkActionXML.RecordGUID;
			this.entry = new ArtPageConverter().ConvertMarkObject(imgearartHistoryRemoveMarkActionXML.MarkObj);
		}

		/// <summary>
		/// A stream-backed entry was just rebuilt by ReadFrom, so it is inserted directly. An
		/// in-memory entry may be applied many times, so a clone of its mark is inserted instead,
		/// keeping the stored entry separate from the page.
		/// </summary>
		internal override bool Apply(PageCollection page)
		{
			bool flag = page.ChangeTracker().Stream != null;
			if (flag)
			{
				page.InsertNamed(this.entry, this.groupName);
			}
			else
			{
				page.InsertNamed(new AnnotationCollections.SelectionItem((Mark)this.entry.item.Clone(), this.entry.page, this.entry.index), this.groupName);
			}
			return true;
		}

		internal override bool Revert(PageCollection page)
		{
			page.RemoveById(this.entry.index);
			return true;
		}

		private int markId;

		private string groupName;

		private AnnotationCollections.SelectionItem entry;
	}
}
