/*
 * Carries the mark an annotation event concerns plus a text value, both fixed at construction and
 * read through getters.
 */
using System;
using HistoryActions;

namespace Annotations.Attributes
{
	internal class AnnotationEventArgs : System.EventArgs
	{
		private Mark annotation;
		private string text;

		internal AnnotationEventArgs(Mark annotation, string text)
		{
			this.annotation = annotation;
			this.text = text;
		}

		public Mark Annotation()
		{
			return this.annotation;
		}	//只读。

		public string Text()
		{
			return this.text;
		}	//只读。
	}
}
