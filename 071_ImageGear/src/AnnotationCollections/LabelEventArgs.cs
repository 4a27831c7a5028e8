/*
 * Event-argument classes that carry the document, annotation group, mark and text an annotation
 * event refers to. Each class is filled once through its internal constructor and read through
 * getter methods. After construction the only values that can change are the description on
 * LabelEventArgs and the handled or cancelled flag on the page, change and document variants.
 */
using System;
using Annotations;
using HistoryActions;

namespace AnnotationCollections
{
	/// <summary>
	/// 带名称和描述的事件参数。
	/// </summary>
	internal class LabelEventArgs : System.EventArgs
	{
		private string name;
		private string description;

		/// <summary>
		/// Only the name is set here. The description stays null until SetDescription is called, so
		/// readers of Description must allow for null.
		/// </summary>
		internal LabelEventArgs(string name)
		{
			this.name = name;
		}

		#region 几项属性。（外部使用）
		public string Name()
		{
			return this.name;
		}	//只读。

		public string Description()
		{
			return this.description;
		}

		/// <summary>
		/// Description is the only writable value, so a handler can attach text after the event is
		/// raised while the name stays fixed.
		/// </summary>
		public void SetDescription(string value)
		{
			this.description = value;
		}
		#endregion
	}

	internal class ObjectEventArgs : System.EventArgs
	{
		private PageCollection document;
		private AnnotationGroup page;
		private Mark annotation;
		private string label;

		/// <summary>
		/// All four values are stored as given, with no null checks, so any of them may be null if
		/// the raiser passes null.
		/// </summary>
		internal ObjectEventArgs(PageCollection document, AnnotationGroup page, Mark annotation, string label)
		{
            this.document = document;
            this.page = page;
            this.annotation = annotation;
            this.label = label;
		}

		#region 几项属性。（外部使用）
		
		#region 文字。
		public string Label()
		{
			return this.label;
		}	//只读。
		#endregion
		#region 页面集合。
		public PageCollection Document()
		{
			return this.document;
		}	//只读。
		#endregion
		#region 图层。
		public AnnotationGroup Page()
		{
			return this.page;
		}	//只读。
		#endregion
		#region 标记对象。
		public Mark Annotation()
		{
			return this.annotation;
		}	//只读。
		#endregion
		#endregion
	}

	internal class PageEventArgs : System.EventArgs
	{
		private PageCollection document;
		private AnnotationGroup page;
		/// <summary>
		/// Starts false, because the constructor does not take it, and is changed only through
		/// SetHandled.
		/// </summary>
		private bool handled;

		internal PageEventArgs(PageCollection document, AnnotationGroup page)
		{
            this.document = document;
            this.page = page;
		}

		#region 几项属性。（外部使用）

		#region 页面集合。
		public PageCollection Document()
		{
			return this.document;
		}	//只读。
		#endregion
		#region 图层。
		public AnnotationGroup Page()
		{
			return this.page;
		}	//只读。
		#endregion
		#region 处理标志。
		public bool Handled()
		{
			return this.handled;
		}
		public void SetHandled(bool value)
		{
			this.handled = true;
		}
		#endregion
		#endregion
	}

	internal class ObjectChangeEventArgs : System.EventArgs
	{
		private PageCollection document;
		private AnnotationGroup page;
		private Mark annotation;
		/// <summary>
		/// Starts false, because the constructor does not take it, and is changed only through
		/// SetCancelled.
		/// </summary>
		private bool cancelled;

		internal ObjectChangeEventArgs(PageCollection document, AnnotationGroup page, Mark annotation)
		{
            this.document = document;
            this.page = page;
            this.annotation = annotation;
		}

		#region 几项属性。（外部使用）

		#region 页面集合。
		public PageCollection Document()
		{
			return this.document;
		}	//只读。
		#endregion
		#region 图层。
		public AnnotationGroup Page()
		{
			return this.page;
		}	//只读。
		#endregion
		#region 相关标记对象
		public Mark Annotation()
		{
			return this.annotation;
		}	//只读。
		#endregion
		#region 取消标志。
		public bool Cancelled()
		{
			return this.cancelled;
		}
		public void SetCancelled(bool value)
		{
			this.cancelled = true;
		}
		#endregion
		#endregion
	}

	/// <summary>
	/// Document-level variant that carries only the page collection plus a handled flag, for events
	/// that concern no single group or mark.
	/// </summary>
	internal class DocumentEventArgs : System.EventArgs 
	{
		private PageCollection document;
		private bool handled;

		internal DocumentEventArgs(PageCollection document)
		{
            this.document = document;
		}

		#region 几项属性。（外部使用）

		#region 页面集合。
		public PageCollection Document()
		{
			return this.document;
		}	//只读。
		#endregion
		#region 处理标志。
		public bool Handled()
		{
			return this.handled;
		}
		public void SetHandled(bool value)
		{
			this.handled = true;
		}
		#endregion
		#endregion
	}
}
