/*
 * Records the addition of one mark so it can be undone and redone. The entry is written to and
 * read from the history stream as XML, together with its id, group name and session id. Undo,
 * through Apply, removes the mark by its index; redo, through Revert, inserts it again under the
 * stored group name.
 */
using System.IO;
using System.Xml.Serialization;
using Annotations;
using ImageGear.ART.XML;
using ImageGear.Core;
using Palettes;

namespace HistoryActions
{
	internal class AddMarkAction : AnnotationCollections.HistoryAction
	{
		internal AddMarkAction()
		{
		}

		internal AddMarkAction(string markGroup, AnnotationCollections.SelectionItem entry, string groupName)
		{
			this.MarkGroup = markGroup;
			this.markId = entry.index;
			this.groupName = groupName;
			this.entry = entry;
		}

		protected override AnnotationCollections.HistoryAction CreateNew()
		{
			return new AddMarkAction();
		}

		internal override void WriteTo(Stream stream)
		{
			ImGearARTHistoryAddMarkActionXML imgearartHistoryAddMarkActionXML = new ImGearARTHistoryAddMarkActionXML();
			imgearartHistoryAddMarkActionXML.MarkID = this.markId;
			imgearartHistoryAddMarkActionXML.GroupName = this.groupName;
			imgearartHistoryAddMarkActionXML.RecordGUID = this.MarkGroup;
			imgearartHistoryAddMarkActionXML.MarkObj = ArtPageConverter.ToMarkObjectXml(this.entry);
			XmlSerializer xmlSerializer = new XmlSerializer(typeof(ImGearARTHistoryAddMarkActionXML));
			xmlSerializer.Serialize(stream, imgearartHistoryAddMarkActionXML);
		}

		internal override void ReadFrom(Stream stream)
		{
			XmlSerializer xmlSerializer = new XmlSerializer(typeof(ImGearARTHistoryAddMarkActionXML));
			ImGearARTHistoryAddMarkActionXML imgearartHistoryAddMarkActionXML = (ImGearARTHistoryAddMarkActionXML)xmlSerializer.Deserialize(stream);
			this.markId = imgearartHistoryAddMarkActionXML.MarkID;
			this.groupName = imgearartHistoryAddMarkActionXML.GroupName;
			this.MarkGroup = imgearartHistoryAddMarkActionXML.RecordGUID;
			this.entry = new ArtPageConverter().ConvertMarkObject(imgearartHistoryAddMarkActionXML.MarkObj);
		}

		internal override bool Apply(PageCollection page)
		{
			page.RemoveById(this.entry.index);
			return true;
		}

		/// <summary>
		/// With a stream, the entry was just rebuilt by ReadFrom and can be inserted as it is.
		/// Without one, the same in-memory entry is reused on every redo, so a clone of its mark is
		/// inserted and the stored copy stays separate from the page.
		/// </summary>
		internal override bool Revert(PageCollection page)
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

		private int markId;

		private string groupName;

		private AnnotationCollections.SelectionItem entry;
	}
}
