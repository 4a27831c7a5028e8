using System.Globalization;

namespace EvroLia.DocumentObjects
{
  /// <summary>This interface is meant for decoupling between upcomping higher-level
  /// documentObjects (DataString) and the respective lower-level one (Character).
  /// Thus, as the IConfidence interface, this one is meant for PhysicalUnit type classes.
  /// </summary>
  interface ICharacterProposal
  {
    /// <summary>Similar to char.IsSeparator: Determines whether the character associated
    /// with this instance is considered a separator character, that is, the general category
    /// of this instance is UnicodeCategory.LineSeparator(8), UnicodeCategory.ParagraphSeparator(9),
    /// or UnicodeCategory.SpaceSeparator(10).
    /// </summary>
    /// <returns>true if the character associated with this instance represents a separator; otherwise, false.</returns>
    /// <remarks>
    /// This member is used in classes "Block" and "DataString".
    /// </remarks>
    bool IsSeparator();

    /// <summary>Similar to char.IsSpace: Indicates whether the character associated with
    /// this instance is categorized as white space.
    /// </summary>
    /// <returns>true if the character associated with this instance is white space; otherwise, false.</returns>
    /// <remarks>
    /// This member is used in classes "Block" and "DataString".
    /// </remarks>
    bool IsSpace();

    /// <summary>Similar to char.IsUpper: Indicates whether the character associated with
    /// this instance has been categorized as an uppercase letter.
    /// </summary>
    /// <returns>true if the character associated with this instance is an uppercase letter; otherwise, false.</returns>
    /// <remarks>
    /// This member is used in classes "DataString".
    /// </remarks>
    bool IsUpper();

    /// <summary>Similar to char.IsDigit: Determines whether the character associated
    /// with this instance is categorized as a decimal digit.
    /// </summary>
    /// <returns>true if the character associated with this instance is a decimal digit; otherwise, false.</returns>
    /// <remarks>
    /// This member is used in classes "DataString", "SmallGroup" and "Character".
    /// </remarks>
    bool IsDigit();

    /// <summary>Similar to char.IsLetter: Determines whether the character associated
    /// with this instance is categorized as a Unicode letter.
    /// </summary>
    /// <returns>true if the character associated with this instance is a letter; otherwise, false.</returns>
    /// <remarks>
    /// This member is used in classes "SmallGroup" and "Word".
    /// </remarks>
    bool IsLetter();

    /// <summary>Similar to char.IsLetterOrDigit: Determines whether the character associated
    /// with this instance is categorized as a letter or a decimal digit.
    /// </summary>
    /// <returns>true if the character associated with this instance is a letter or decimal digit; otherwise, false.</returns>
    bool IsLetterOrDigit();

    /// <summary>Similar to char.IsLower: Determines whether the character associated
    /// with this instance is categorized as a lowercase letter.
    /// </summary>
    /// <returns>true if the character associated with this instance is a lowercase letter; otherwise, false.</returns>
    bool IsLower();

    /// <summary>Local version of the function char.GetUnicodeCategory: Gets the Unicode
    /// category of a character.
    /// </summary>
    /// <returns>A System.Globalization.UnicodeCategory value.</returns>
    UnicodeCategory GetUnicodeCategory();

    /// <summary>Determines whether the Unicode = value of the character parameter is the opposite matching character for this character.</summary>
    /// <param name="partner">The Unicode = value to be tested as an opposite matching character.</param>
    /// <returns>true if c is the matching opening character for this instance; otherwise, false.</returns>
    bool Closes(char partner);

    /// <summary>Finds out whether two characters are supposed to be duplicates while reconciling two runs.
    /// </summary>
    /// <param name="other">other that is represents the other char to be compared.</param>
    /// <returns>True if they are supposed to be duplicates, otherwise false.</returns>
    /// <remarks>
    /// This member is used in class "DataString".
    /// </remarks>
    bool IsDuplicate(CharacterProposal other);

    /// <summary>The character code of this proposal.</summary>
    char Code { get; }

    /// <summary>The confidence of the character code.</summary>
    CodeConfidence CodeConfidence { get; }

    /// <summary>The source the character code came from.</summary>
    Source CodeSource { get; }

    /// <summary>The character this proposal belongs to.</summary>
    Character ParentCharacter { get; }

    /// <summary>
    /// Confidence reported by the classifier alone.
    /// </summary>
    int GetClassifierConfidence();

    /// <summary>
    /// Confidence that takes more than the classifier value into account.
    /// </summary>
    int GetTotalConfidence();

    Page GetCorrespondingPage();

    /// <summary>
    /// True when the proposal is rejected as a whole.
    /// </summary>
    bool IsTotalReject();

    string ToString();
  }
}
