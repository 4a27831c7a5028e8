/*
 * Event arguments naming a page: the page collection, the annotation group and a page name, all
 * set once by the internal constructor and read through getters.
 */
using System;

namespace Annotations.Attributes
{
	internal class PageNameEventArgs : System.EventArgs
	{
		private PageCollection document;
		private AnnotationGroup page;
		private string pageName;

		internal PageNameEventArgs(PageCollection document, AnnotationGroup page, string pageName)
		{
			this.document = document;
			this.page = page;
			this.pageName = pageName;
		}

		public PageCollection Document()
		{
			return this.document;
		}	//只读。

		public AnnotationGroup Page()
		{
			return this.page;
		}	//只读。

		public string PageName()
		{
			return this.pageName;
		}	//只读。
	}
}
