/*
 * Holds one document or page entry as four strings: identifier, page number, page caption and
 * document caption. The two-argument constructor leaves PageNumber and PageCaption null, so only
 * the document fields are set on items built with it.
 */
namespace A {
	internal  class DocumentPageItem {
		private string documentIdentifier;

		private string pageCaption;

		private string documentCaption;

		private string pageNumber;

		public DocumentPageItem() {
		}

		public DocumentPageItem(string documentIdentifier, string pageNumber, string pageCaption, string documentCaption) {
			this.DocumentIdentifier = documentIdentifier;
			this.PageNumber = pageNumber;
			PageCaption = pageCaption;
			this.DocumentCaption = documentCaption;
		}

		public DocumentPageItem(string documentIdentifier, string documentCaption) {
			this.DocumentIdentifier = documentIdentifier;
			this.DocumentCaption = documentCaption;
		}

		internal string DocumentIdentifier {
			get {
				return this.documentIdentifier;
			}

			set {
				this.documentIdentifier = value;
			}
		}

		/// <summary>
		/// Returns null, not an encoded empty token, when the identifier is null or empty, so
		/// callers must handle null. Any other value goes through EncodingHelper.EncodeUrlToken on
		/// every read; nothing is cached.
		/// </summary>
		internal string EncodedDocumentIdentifier {
			get {
				if (!string.IsNullOrEmpty(DocumentIdentifier))
					return EncodingHelper.EncodeUrlToken(DocumentIdentifier);
				return null;
			}
		}

		internal string PageCaption {
			get {
				return pageCaption;
			}

			set {
				pageCaption = value;
			}
		}

		internal string DocumentCaption {
			get {
				return documentCaption;
			}

			set {
				documentCaption = value;
			}
		}

		internal string PageNumber {
			get {
				return pageNumber;
			}

			set {
				pageNumber = value;
			}
		}
	}
}
