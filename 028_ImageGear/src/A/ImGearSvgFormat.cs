using MY = App.Core.PageMode;
using System.Security;
using System.Security.Permissions;
using System.Windows;
using System.Windows.Controls;

using ImageGear.Core;
using ImageGear.Formats;
using ImageGear.Vector;

namespace A
{
	class ImGearSvgFormat : HY
	{
		/// <summary>
		/// The embedded-image option defaults to false, so images stay vector content unless the
		/// application enables it.
		/// </summary>
		public ImGearSvgFormat()
		{
			Initialize();
			G.B(new ImGearControlParameter(KSD.B(37001), false));// extract internal, embedded Image, use Image objects instead of Vector if possible
		}

        #region Virtual Methods
        public override BY PP()
		{
			return new SvgOptions();
		}

		public override int WO(VDB B, BY cZ)
		{
			// Zero pages means the stream is not SVG, and one page means it is, since only one
			// page is supported.
			return JP(B) ? 1 : 0;
		}

		public override bool JP(VDB B)
		{
			return OQD.LF(B);
		}

		public override ImGearPage KP(VDB B, int index, MY attributes, BY cZ)
		{
			// The index, attributes and options are ignored, because the document always has a
			// single page.
			return OQD.MF(B);
		}

		public override ImGearRasterPage LP(VDB B, int index, MY attributes, BY cZ)
		{
			return null;
		}

		public override ImGearDocument MP(VDB B, int index, int count, MY attributes, BY cZ)
		{
			OQD svgPage = OQD.MF(B);
			if (svgPage == null)
				return null;

			ImGearDocument oGearTDoc = new ImGearDocument();
			int nIndex = oGearTDoc.Pages.Add(svgPage);

			return oGearTDoc;
		}

		/// <summary>
		/// A page is saveable if it holds original SVG data or carries an SVG render item with
		/// content. Any non-vector page is refused.
		/// </summary>
		public override bool CP(ImGearPage page, ImGearCompressions C, ImGearSaveOptions F)
		{
			ImGearVectorPage mainpage = page as ImGearVectorPage;
			if (mainpage == null)
				return false;

			// ImageGear SVG original page or non-SVG page with extracted original data
			if (mainpage.OC(ImGearSavingFormats.RT_SVG))
				return true;

			// ImageGear SVG Viewer Common RenderItem (was extracted from non-SVG page or taken w/o extraction).
			OQD svgItem = mainpage.NC as OQD;
			return (svgItem != null && svgItem.Content != null);
		}

		public override void NP(ImGearPage page, VDB B, int index, ImGearCompressions C, ImGearSavingModes D, ImGearSaveOptions E, BY cZ)
		{
			ImGearVectorPage mainpage = page as ImGearVectorPage;
			if (mainpage == null)
				return;

			// ImageGear SVG Viewer Common RenderItem (was extracted from non-SVG page or taken w/o extraction).
			OQD effItem = mainpage.NC as OQD;

			// An attached SVG item is written directly. Otherwise the page saves itself as SVG.
			if (effItem != null)
			{
				effItem.NF(B);
			}
			else
			{
				mainpage.AC(B, index, (int)D, (int)ImGearFormats.RT_SVG);
			}
		}

		/// <summary>
		/// Only the first page is written. An attached SVG item is written directly; otherwise the
		/// page saves itself as SVG.
		/// </summary>
		public override void OP(ImGearDocument document, VDB B, int index, ImGearCompressions C, ImGearSavingModes D, ImGearSaveOptions E, BY cZ)
		{
			if (document.Pages.Count == 0)
				return;

			ImGearVectorPage page = document.Pages[0] as ImGearVectorPage;
			if (null == page)
				return;

			// ImageGear SVG Viewer Common RenderItem (was extracted from non-SVG page or taken w/o extraction).
			OQD item = page.NC as OQD;

			if (null != item)
			{
				item.NF(B);
			}
			else
			{
				page.AC(B, index, (int)D, (int)ImGearFormats.RT_SVG);
			}
		}
        #endregion Virtual Methods

        private void Initialize()
        {
            A = ImGearFormats.RT_SVG;
            B = KSD.B(36934);
            C = KSD.B(36941);
            D = KSD.B(36990);
            F = KSD.B(11967);
        }

		private class SvgOptions : BY
		{
			public SvgOptions()
			{
			}
		}
	}
}
