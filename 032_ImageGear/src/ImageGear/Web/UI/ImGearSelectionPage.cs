/*
 * Pairs a document identifier with an integer page number as a public, mutable value object.
 */
namespace ImageGear.Web.UI {
	public class ImGearSelectionPage {
		private string documentIdentifier;

		private int pageNumber;

		public ImGearSelectionPage() {
			this.DocumentIdentifier = "";
			this.PageNumber = 0;
		}

		/// <summary>
		/// A null identifier is replaced by the empty string, so both constructors start
		/// DocumentIdentifier non-null; the property setter itself still accepts null.
		/// </summary>
		public ImGearSelectionPage(string documentIdentifier, int pageNumber) {
			this.DocumentIdentifier = "";
			this.PageNumber = 0;
			if (documentIdentifier != null)
				this.DocumentIdentifier = documentIdentifier;
			this.PageNumber = pageNumber;
		}

		public string DocumentIdentifier {
			get {
				return this.documentIdentifier;
			}

			set {
				this.documentIdentifier = value;
			}
		}

		public int PageNumber {
			get {
				return pageNumber;
			}

			set {
				pageNumber = value;
			}
		}
	}
}
