/*
 * Renders one document page as an ASP.NET AJAX script control and keeps its state in step with the
 * browser. When DocumentIdentifier is set, the rendered div holds a noscript img fallback from the
 * image service and a startup script with the page data and any stored annotations.
 * GetScriptDescriptors passes the service URL, PageViewID, debug settings, handler names and art
 * mode to the client object. On postback, the OnInit registration makes ASP.NET call LoadPostData,
 * which reads the hidden field that OnPreRender declared under ClientViewerStateKey.
 * LoadClientViewerState then restores identifier, page and selection, and may save posted
 * annotations.
 */
namespace ImageGear.Web.UI {
	using System;
	using System.Collections.Generic;
	using System.ComponentModel;
	using System.Drawing;
	using System.Globalization;
	using System.Text;
	using System.Web;
	using System.Web.Script.Serialization;
	using System.Web.UI;
	using A;
	// GetString is ImageGear.Web.StringTable's; A.StringTable (imported above) has Get
	using StringTable = ImageGear.Web.StringTable;

	/// <summary>
	/// The toolbox markup sets Width 140px and Height 110px; RenderContents copies Width and Height
	/// onto its inner div.
	/// </summary>
	[ToolboxData("<{0}:ThumbnailView runat=server Width=\"140px\" Height=\"110px\" ></{0}:ThumbnailView>")]
	[ToolboxBitmap(typeof(ThumbnailView), "ThumbnailView.ico")]
	[Designer("ImageGear.Web.UI.ViewerDesigner,ImageGear.Web")]
	public class ThumbnailView : ScriptControl, INamingContainer, IPostBackDataHandler {
		/// <summary>
		/// Null until the ClientViewerState property first creates it.
		/// </summary>
		private Dictionary<string, object> clientViewerState;

		/// <summary>
		/// Holds the annotation string decoded from posted state; in ReadWrite mode
		/// LoadClientViewerState writes it to the art store for the current identifier and page.
		/// </summary>
		private string artData;

		private string documentIdentifier;

		private int pageNumber;

		private bool selected;

		private string imageHandlerUrl;

		private string pageViewId;

		private ArtEnableOption artEnableMode;

		private ClientDebugErrorLevel clientDebugErrorLevel;

		private string onPropertyChanged;

		private string onPageOpening;

		private string onPageOpened;

		private string onPageOpenFailed;

		private string onArtPageOpenFailed;

		private string onPageClosed;

		private string onMouseDown;

		private string onMouseUp;

		private string onMouseMove;

		private bool clientDebug;

		/// <summary>
		/// Set to empty by the constructor. LoadPostData compares the posted value against it, so
		/// while it holds the initial empty string, a change is reported unless the posted value is
		/// also empty.
		/// </summary>
		private string postedState;

		[EditorBrowsable(EditorBrowsableState.Never)]
		public ThumbnailView() {
			this.postedState = string.Empty;
			// ImageHandlerUrl starts with a table value rather than null, which
			// GetScriptDescriptors and RenderContents need because they call StartsWith on it.
			this.ImageHandlerUrl = StringTable.GetString(2530);
			this.ArtEnableMode = ArtEnableOption.ReadWrite;
			// The HttpContext.Current check comes first so that this.Context.Request is only
			// touched during a request, and the message is only formatted when Information-level
			// tracing is on.
			if (HttpContext.Current != null && TraceLogger.Instance != null && TraceLogger.Instance.IsEnabled(System.Diagnostics.SourceLevels.Information)) {
				string message = string.Format(CultureInfo.InvariantCulture, StringTable.GetString(5149), new object[]{this.Context.Request.UserAgent});
				TraceLogger.Instance.Information(message, new object[0]);
			}
		}

		[Description("This property refers to the image file path or database field value."), Category("ThumbnailView Properties"), Browsable(true)]
		public string DocumentIdentifier {
			get {
				return documentIdentifier;
			}

			set {
				this.documentIdentifier = value;
			}
		}

		[Browsable(true), Category("ThumbnailView Properties"), Description("A read only encoded DocumentIdentifier value.")]
		public string EncodedDocumentIdentifier {
			get {
				if (!string.IsNullOrEmpty(DocumentIdentifier))
					return EncodingHelper.EncodeUrlToken(DocumentIdentifier);
				return null;
			}
		}

		/// <summary>
		/// Sent to the client as an invariant-culture number and restored from posted state by
		/// LoadClientViewerState.
		/// </summary>
		[Description("The page number of a multipage document to be displayed. A single page document has a value zero(0)."), Category("ThumbnailView Properties"), DefaultValue(0), Browsable(true)]
		public int PageNumber {
			get {
				return pageNumber;
			}

			set {
				this.pageNumber = value;
			}
		}

		/// <summary>
		/// Sent to the client as a descriptor property and overwritten from posted state when that
		/// state carries the matching key.
		/// </summary>
		[Browsable(true), DefaultValue(false), Description(" Gets or sets a value indicating whether this thumbnail is required to be displayed in the asosciated PageView window."), Category("ThumbnailView Properties")]
		public bool Selected {
			get {
				return selected;
			}

			set {
				this.selected = value;
			}
		}

		[Category("ThumbnailView Properties"), Browsable(true), DefaultValue(""), Description("A fully qualified URL(absolute URL) to the Image Service (ImageGearService.svc). A relative URL is not recommended.")]
		public string ImageHandlerUrl {
			get {
				return imageHandlerUrl;
			}

			set {
				this.imageHandlerUrl = value;
			}
		}

		[Category("ThumbnailView Properties"), Browsable(true), DefaultValue(""), Description("PageView control ID where the thumbnail image when selected will be displayed.")]
		public string PageViewID {
			get {
				return pageViewId;
			}

			set {
				this.pageViewId = value;
			}
		}

		[Category("ThumbnailView Properties"), Browsable(true), DefaultValue(ArtEnableOption.ReadWrite), Description("An enumeration value representing options for displaying and/or saving annotations.")]
		public ArtEnableOption ArtEnableMode {
			get {
				return artEnableMode;
			}

			set {
				this.artEnableMode = value;
			}
		}

		[Category("ThumbnailView Client Events"), Description("A user defined Javascript event handler to receive a call to the propertyChanged event.")]
		public string OnPropertyChanged {
			get {
				return onPropertyChanged;
			}

			set {
				this.onPropertyChanged = value;
			}
		}

		[Description("A user defined Javascript event handler to receive a call to the Client pageOpening Event."), Category("ThumbnailView Client Events")]
		public string OnPageOpening {
			get {
				return onPageOpening;
			}

			set {
				this.onPageOpening = value;
			}
		}

		[Category("ThumbnailView Client Events"), Description("A user defined Javascript event handler to receive a call to the Client pageOpened Event.")]
		public string OnPageOpened {
			get {
				return onPageOpened;
			}

			set {
				this.onPageOpened = value;
			}
		}

		[Description("A user defined Javascript event handler to receive a call to the Client pageOpenFailed Event."), Category("ThumbnailView Client Events")]
		public string OnPageOpenFailed {
			get {
				return onPageOpenFailed;
			}

			set {
				this.onPageOpenFailed = value;
			}
		}

		[Description("A user defined Javascript event handler to receive a call to the Client artPageOpenFailed Event."), Category("Client PageView Control Events")]
		public string OnArtPageOpenFailed {
			get {
				return onArtPageOpenFailed;
			}

			set {
				this.onArtPageOpenFailed = value;
			}
		}

		[Category("ThumbnailView Client Events"), Description("A user defined Javascript event handler to receive a call to the Client pageClosed Event.")]
		public string OnPageClosed {
			get {
				return onPageClosed;
			}

			set {
				this.onPageClosed = value;
			}
		}

		[Description("A user defined Javascript event handler to receive a call to the Client mouseDown Event."), Category("ThumbnailView Client Events")]
		public string OnMouseDown {
			get {
				return onMouseDown;
			}

			set {
				this.onMouseDown = value;
			}
		}

		[Description("A user defined Javascript event handler to receive a call to the Client mouseUp Event."), Category("ThumbnailView Client Events")]
		public string OnMouseUp {
			get {
				return onMouseUp;
			}

			set {
				this.onMouseUp = value;
			}
		}

		[Description("A user defined Javascript event handler to receive a call to the Client mouseMove Event."), Category("ThumbnailView Client Events")]
		public string OnMouseMove {
			get {
				return onMouseMove;
			}

			set {
				this.onMouseMove = value;
			}
		}

		[Browsable(true), DefaultValue(false), Category("Clientside Error logging Properties"), Description("Gets or sets a value indicating whether client side error logging is enabled.")]
		public bool ClientDebug {
			get {
				return clientDebug;
			}

			set {
				this.clientDebug = value;
			}
		}

		[Category("Clientside Error logging Properties"), Browsable(true), DefaultValue(ClientDebugErrorLevel.Production), Description("An enumeration value representing the amount of information the Client PageView control will log.")]
		public ClientDebugErrorLevel ClientDebugErrorLevel {
			get {
				return clientDebugErrorLevel;
			}

			set {
				// Only the three named levels are accepted; any other value cast to the enum
				// throws ArgumentOutOfRangeException, and the field keeps its old value.
				if (value != ClientDebugErrorLevel.Production && value != ClientDebugErrorLevel.Development && value != ClientDebugErrorLevel.Detailed) {
					throw new ArgumentOutOfRangeException(StringTable.GetString(290), StringTable.GetString(909));
				}
				else {
					clientDebugErrorLevel = value;
				}
			}
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		protected Dictionary<string, object> ClientViewerState {
			get {
				if (clientViewerState == null)
					clientViewerState = new Dictionary<string, object>();
				return clientViewerState;
			}
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		protected override HtmlTextWriterTag TagKey {
			get {
				return HtmlTextWriterTag.Div;
			}
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		protected string ClientViewerStateKey {
			// ClientID plus a fixed table suffix. OnPreRender registers the hidden field under
			// this name, LoadPostData reads it, and the client is told it through a descriptor
			// property, so all three must use the same composition.
			get {
				return this.ClientID + StringTable.GetString(1125);
			}
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public virtual void RaisePostDataChangedEvent() {
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public virtual bool LoadPostData(string postDataKey, System.Collections.Specialized.NameValueCollection postCollection) {
			string formState = this.Context.Request.Form[this.ClientID.ToString() + StringTable.GetString(1125)];
			// Client state is parsed only when the hidden field has a non-empty value. Because
			// parsing can also write annotations, that happens during post-data loading, before
			// the change check below.
			if (!string.IsNullOrEmpty(postCollection[ClientViewerStateKey]))
				LoadClientViewerState(postCollection[ClientViewerStateKey]);
			string previousValue = this.postedState;
			string postedValue = postCollection[postDataKey + StringTable.GetString(1125)];
			// Returning true makes ASP.NET call RaisePostDataChangedEvent, which does nothing
			// here.
			if (previousValue == null || !previousValue.Equals(postedValue)) {
				this.postedState = postedValue;
				return true;
			}
			return false;
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		internal string BuildClientData() {
			StringBuilder script = new StringBuilder();
			script.Append(StringTable.GetString(4190));
			script.Append(this.EncodedDocumentIdentifier);
			script.Append(StringTable.GetString(4247));
			script.Append(this.PageNumber.ToString(CultureInfo.InvariantCulture));
			if (ArtEnableMode == ArtEnableOption.ReadOnly || ArtEnableMode == ArtEnableOption.ReadWrite)
				try {
					// Element 1 of the split identifier opens the ArtConnection, and element 0
					// with the page number selects what to read. The using block disposes the
					// connection even when Read throws.
					string[] identifierParts = ImGearService.UnencodeIdentifier(DocumentIdentifier, false);
					string art;
					string encodedArt;
					using(ArtConnection connection = new ArtConnection(identifierParts[1])) {
						art = connection.Read(identifierParts[0], this.PageNumber);
					}
					encodedArt = EncodingHelper.QuoteJsonString(art);
					script.Append(StringTable.GetString(4274));
					script.Append(encodedArt);
				}
				catch (Exception ex) {
					script.Append(StringTable.GetString(4301));
					script.Append(StringTable.GetString(114));
					script.Append(HttpUtility.JavaScriptStringEncode(ex.Message));
					script.Append(StringTable.GetString(114));
					TraceLogger.Instance.Error((-4), StringTable.GetString(4330) + ex.Message);
				}
			script.Append(StringTable.GetString(1486));
			return script.ToString();
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		protected override IEnumerable<ScriptDescriptor> GetScriptDescriptors() {
			ScriptControlDescriptor descriptor = new ScriptControlDescriptor(StringTable.GetString(4439), this.ClientID);
			ScriptDescriptor[] descriptors = new ScriptDescriptor[]{descriptor};
			// Default service URL: the table path resolved against the current request URL, so
			// HttpContext.Current must be non-null here.
			Uri serviceUri = new Uri(HttpContext.Current.Request.Url, StringTable.GetString(1562));
			string serviceUrl = serviceUri.AbsoluteUri;
			// ImageHandlerUrl overrides the default. If it ends with the same path and lacks the
			// first prefix, values that start with either of the two other prefixes go through
			// ResolveUrl, and the rest go through PageView.BuildAbsoluteUrl. Any other non-empty
			// value also uses BuildAbsoluteUrl, and an empty one keeps the default.
			if (!ImageHandlerUrl.StartsWith(StringTable.GetString(1603), StringComparison.Ordinal) && ImageHandlerUrl.EndsWith(StringTable.GetString(1562), StringComparison.OrdinalIgnoreCase)) {
				if (ImageHandlerUrl.StartsWith(StringTable.GetString(1606), StringComparison.OrdinalIgnoreCase) || ImageHandlerUrl.StartsWith(StringTable.GetString(1615), StringComparison.OrdinalIgnoreCase))
					serviceUrl = this.ResolveUrl(ImageHandlerUrl);
				else
					serviceUrl = PageView.BuildAbsoluteUrl(ImageHandlerUrl);
			}
			else if (!string.IsNullOrEmpty(ImageHandlerUrl))
				serviceUrl = PageView.BuildAbsoluteUrl(ImageHandlerUrl);
			descriptor.AddProperty(StringTable.GetString(4500), serviceUrl);
			descriptor.AddProperty(StringTable.GetString(4531), PageViewID);
			descriptor.AddProperty(StringTable.GetString(1659), ClientDebug);
			descriptor.AddProperty(StringTable.GetString(1670), this.ClientDebugErrorLevel);
			// A handler is registered only when its property is non-null; an empty string is not
			// null and is still passed to the client.
			if (OnMouseDown != null)
				descriptor.AddEvent(StringTable.GetString(2144), OnMouseDown);
			if (OnMouseUp != null)
				descriptor.AddEvent(StringTable.GetString(2163), OnMouseUp);
			if (OnMouseMove != null)
				descriptor.AddEvent(StringTable.GetString(4564), OnMouseMove);
			if (OnPropertyChanged != null)
				descriptor.AddEvent(StringTable.GetString(2178), OnPropertyChanged);
			if (OnPageOpening != null)
				descriptor.AddEvent(StringTable.GetString(4583), OnPageOpening);
			if (OnPageOpened != null)
				descriptor.AddEvent(StringTable.GetString(4606), OnPageOpened);
			if (OnPageClosed != null)
				descriptor.AddEvent(StringTable.GetString(4627), OnPageClosed);
			if (OnPageOpenFailed != null)
				descriptor.AddEvent(StringTable.GetString(4648), OnPageOpenFailed);
			if (OnArtPageOpenFailed != null)
				descriptor.AddEvent(StringTable.GetString(4677), OnArtPageOpenFailed);
			// The client receives the hidden-field name so it writes the same field that
			// LoadPostData reads on the next postback.
			descriptor.AddProperty(StringTable.GetString(2277), ClientViewerStateKey);
			descriptor.AddProperty(StringTable.GetString(4712), Selected);
			// The last flag is true only for ReadWrite; ReadOnly and every other mode send false.
			// Both paths return the same one-element array.
			if (ArtEnableMode == ArtEnableOption.ReadWrite) {
				descriptor.AddProperty(StringTable.GetString(4729), true);
				return descriptors;
			}
			descriptor.AddProperty(StringTable.GetString(4729), false);
			return descriptors;
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		protected override IEnumerable<ScriptReference> GetScriptReferences() {
			// Three scripts embedded in this control's own assembly are yielded lazily, named by
			// the assembly's full name, in this order.
			yield return new ScriptReference(StringTable.GetString(28325), this.GetType().Assembly.FullName);
			yield return new ScriptReference(StringTable.GetString(28374), this.GetType().Assembly.FullName);
			yield return new ScriptReference(StringTable.GetString(28439), this.GetType().Assembly.FullName);
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		protected void LoadClientViewerState(string fieldsValue) {
			JavaScriptSerializer serializer = new JavaScriptSerializer();
			Dictionary<string, object> state = serializer.DeserializeObject(fieldsValue) as Dictionary<string, object>;
			if (state.ContainsKey(StringTable.GetString(2347)))
			{
				// The identifier arrives in URL-token form and is decoded before assignment.
				DocumentIdentifier = EncodingHelper.DecodeUrlToken(state[StringTable.GetString(2347)] as string);
			}
			if (state.ContainsKey(StringTable.GetString(2398)))
				PageNumber = (int) state[StringTable.GetString(2398)];
			if (state.ContainsKey(StringTable.GetString(4712)))
				Selected = (bool) state[StringTable.GetString(4712)];
			if (state.ContainsKey(StringTable.GetString(4770)))
			{
				// ToString lets a non-string annotation value through before it is decoded.
				artData = EncodingHelper.DecodeUrlToken(state[StringTable.GetString(4770)].ToString());
				// Only ReadWrite persists posted annotations. Identifier and page are applied
				// earlier from the same payload, so the write goes to the page the client
				// reported. Failures are logged and swallowed, so the postback continues.
				if (ArtEnableMode == ArtEnableOption.ReadWrite) {
					try {
						string[] identifierParts = ImGearService.UnencodeIdentifier(DocumentIdentifier, false);
						ArtConnection connection = new ArtConnection(identifierParts[1]);
						connection.Write(identifierParts[0], PageNumber, artData);
						connection.Close();
					}
					catch (Exception ex) {
						TraceLogger.Instance.Error((-4), StringTable.GetString(4793) + ex.Message);
					}
				}
			}
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		protected override void OnInit(EventArgs e) {
			base.OnInit(e);
			// Registration makes the page call LoadPostData on each postback, which is how the
			// hidden state field gets read.
			this.Page.RegisterRequiresPostBack(this);
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		protected override void OnPreRender(EventArgs e) {
			// The header link to the embedded resource is added only when HttpContext.Current is
			// null. It goes in at position 0, and the ID scan prevents a second copy when several
			// controls share the page.
			if (HttpContext.Current == null) {
				var link = new System.Web.UI.HtmlControls.HtmlLink();
				link.ID = StringTable.GetString(4906);
				link.Href = this.Page.ClientScript.GetWebResourceUrl(this.GetType(), StringTable.GetString(4929));
				link.Attributes.Add(StringTable.GetString(4988), StringTable.GetString(4995));
				link.Attributes.Add(StringTable.GetString(5016), StringTable.GetString(5025));
				bool exists = false;
				foreach (var control in this.Page.Header.Controls)
					if (((System.Web.UI.Control)control).ID == link.ID) {
						exists = true;
						break;
					}
				if (!exists)
					this.Page.Header.Controls.AddAt(0, link);
			}
			// Declares, with an empty initial value, the hidden field whose posted content
			// LoadPostData and LoadClientViewerState consume.
			ScriptManager.RegisterHiddenField(this, ClientViewerStateKey, string.Empty);
			base.OnPreRender(e);
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		protected override void RenderContents(System.Web.UI.HtmlTextWriter writer) {
			// Nothing is written outside a request. Inside one, an inner div sized from Width and
			// Height wraps the fallback image and is closed before base.RenderContents renders any
			// child controls.
			if (HttpContext.Current != null) {
				writer.AddAttribute(HtmlTextWriterAttribute.Width, this.Width.ToString());
				writer.AddAttribute(HtmlTextWriterAttribute.Height, this.Height.ToString());
				writer.RenderBeginTag(HtmlTextWriterTag.Div);
				if (!string.IsNullOrEmpty(DocumentIdentifier)) {
					writer.RenderBeginTag(HtmlTextWriterTag.Noscript);
					// Same default as GetScriptDescriptors: the table path made absolute against
					// the request URL.
					string serviceUrl = StringTable.GetString(1562);
					if (HttpContext.Current != null) {
						Uri serviceUri = new Uri(HttpContext.Current.Request.Url, StringTable.GetString(1562));
						serviceUrl = serviceUri.AbsoluteUri;
					}
					else
						serviceUrl = this.ResolveUrl(StringTable.GetString(1562));
					// These override rules repeat GetScriptDescriptors, so the fallback image and
					// the client object use one service URL; a change to one must be made to the
					// other.
					if (!ImageHandlerUrl.StartsWith(StringTable.GetString(1603), StringComparison.Ordinal) && ImageHandlerUrl.EndsWith(StringTable.GetString(1562), StringComparison.OrdinalIgnoreCase)) {
						if (ImageHandlerUrl.StartsWith(StringTable.GetString(1606), StringComparison.OrdinalIgnoreCase) || ImageHandlerUrl.StartsWith(StringTable.GetString(1615), StringComparison.OrdinalIgnoreCase))
							serviceUrl = this.ResolveUrl(ImageHandlerUrl);
						else
							serviceUrl = PageView.BuildAbsoluteUrl(ImageHandlerUrl);
					}
					else if (!string.IsNullOrEmpty(ImageHandlerUrl))
						serviceUrl = PageView.BuildAbsoluteUrl(ImageHandlerUrl);
					// The img source joins the service URL, table fragments, the encoded
					// identifier and the invariant-culture page number.
					writer.AddAttribute(HtmlTextWriterAttribute.Src, serviceUrl + StringTable.GetString(5042) + this.EncodedDocumentIdentifier + StringTable.GetString(5055) + this.PageNumber.ToString(CultureInfo.InvariantCulture) + StringTable.GetString(5058));
					writer.RenderBeginTag(HtmlTextWriterTag.Img);
					writer.RenderEndTag();
					writer.RenderEndTag();
				}
				// Startup data is registered only for a non-empty identifier, so an empty control
				// renders just the sized div.
				if (!string.IsNullOrEmpty(DocumentIdentifier)) {
					if (HttpContext.Current != null)
						RegisterClientData();
				}
				writer.RenderEndTag();
				base.RenderContents(writer);
			}
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		private void RegisterClientData() {
			string clientData = BuildClientData();
			Guid id = Guid.NewGuid();
			string key = id.ToString(StringTable.GetString(3832));
			string assignment = StringTable.GetString(3009) + this.ClientID + StringTable.GetString(5117) + clientData + StringTable.GetString(5142);
			string handler = StringTable.GetString(3835) + key + StringTable.GetString(3872) + assignment + StringTable.GetString(3881) + key + StringTable.GetString(3958);
			string registration = StringTable.GetString(3969) + key + StringTable.GetString(2960);
			string script = handler + StringTable.GetString(4038) + registration;
			ScriptManager.RegisterStartupScript(this, typeof(string), StringTable.GetString(4041) + key, script, true);
		}
	}
}
