using System.Text.RegularExpressions;

namespace ImageGear.Web.DataProviders
{
	/// <summary>
	/// The naming patterns of the markup file provider. A file name format names its parts with the tokens
	/// {DocID}, {Sep} and {MarkID} (Constants.DefaultArtDataFileNameFormat: "{DocID}{Sep}{MarkID}.xml"); to build
	/// a name the tokens become the String.Format items {0}, {1}, {2}; to parse one, the tokens of the escaped
	/// format become named groups.
	/// </summary>
	public partial class MarkupFileImageDataProvider
	{
		/// <summary>A path starting with this is mapped through the current request.</summary>
		private const string VirtualPathPrefix = "~";

		// building a name: token -> format item
		private const string ArtFormatDocIdPattern = @"\{DocID\}";
		private const string ArtFormatSeparatorPattern = @"\{Sep\}";
		private const string ArtFormatMarkIdPattern = @"\{MarkID\}";
		private const string IndexFormatDocIdPattern = @"\{DocID\}";
		private const string FormatItemDocId = "{0}";
		private const string FormatItemSeparator = "{1}";
		private const string FormatItemMarkId = "{2}";

		// parsing a name: token of the escaped format (Regex.Escape turns "{" into "\{") -> named group
		private const string ParseDocIdPattern = @"\\\{DocID}";
		private const string ParseSeparatorPattern = @"\\\{Sep}";
		private const string ParseMarkIdPattern = @"\\\{MarkID}";
		private const string RegexGroupNameDocId = "DocID";
		private const string RegexGroupNameMarkId = "MarkID";
		private const string ParseDocIdGroupPattern = "(?<" + RegexGroupNameDocId + ">.+?)";
		private const string ParseMarkIdGroupPattern = "(?<" + RegexGroupNameMarkId + ">.+?)";

		// checking a format: a name made of these placeholders must parse back to them, and have the separator
		// between two parts and an extension
		private const string PlaceholderDocId = "DocumentId";
		private const string PlaceholderMarkId = "MarkupLayerId";
		private const string ArtFileExtensionPatternStart = "^.+";
		private const string ArtFileExtensionPatternEnd = @".+\.[A-Za-z0-9]+$";
	}

	/// <summary>
	/// A list of regular expression replacements applied in the order they were added.
	/// </summary>
	internal class RegexReplacer
	{
		private readonly System.Collections.Generic.List<System.Collections.Generic.KeyValuePair<Regex, string>> _replacements =
			new System.Collections.Generic.List<System.Collections.Generic.KeyValuePair<Regex, string>>();

		internal RegexReplacer Add(string pattern, string replacement, RegexOptions options)
		{
			_replacements.Add(new System.Collections.Generic.KeyValuePair<Regex, string>(new Regex(pattern, options), replacement));
			return this;
		}

		internal string Replace(string input)
		{
			foreach (var replacement in _replacements)
				input = replacement.Key.Replace(input, replacement.Value);
			return input;
		}
	}
}
