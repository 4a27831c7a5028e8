using System;

namespace ImageGear.ART
{
	/// <summary>
	/// Names the page hands to its history and change events: each property name is the property's own
	/// (the history's page actions set a property back by its name); messages are stable tokens of their
	/// own names.
	/// </summary>
	public partial class ImGearARTPage
	{
		private const string propertyStartIndex = nameof(StartIndex);
		private const string propertyResolution = nameof(Resolution);
		private const string propertyPopupTextIcon = nameof(PopupTextIcon);
		private const string propertyBounds = nameof(Bounds);
		private const string propertyBoundsNoAccessCheck = nameof(BoundsNoAccessCheck);
		private const string strOrientation = nameof(Orientation);
		private const string propertyOrientation = nameof(OrientationNoCheckAccess);
		private const string propertyAspectKind = nameof(AspectKind);
		private const string propertyAspectKindNoAccessCheck = nameof(AspectKindNoAccessCheck);
		private const string strAuthor = nameof(Author);
		private const string strAuthorNoAccessCheck = nameof(AuthorNoAccessCheck);
		private const string strComments = nameof(Comments);
		private const string strCommentsNoAccessCheck = nameof(CommentsNoAccessCheck);
		private const string strSubject = nameof(Subject);
		private const string strSubjectNoAccessCheck = nameof(SubjectNoAccessCheck);
		private const string strTitle = nameof(Title);
		private const string strTitleNoAccessCheck = nameof(TitleNoAccessCheck);

		private const string strMarkAssignedToPage = "ImGearARTPage.strMarkAssignedToPage";
		private const string strMarkAssignedToGroup = "ImGearARTPage.strMarkAssignedToGroup";
		private const string strNewGroupName = "ImGearARTPage.strNewGroupName";
		private const string strCanPasteOnlyInStaThread = "ImGearARTPage.strCanPasteOnlyInStaThread";
	}
}
