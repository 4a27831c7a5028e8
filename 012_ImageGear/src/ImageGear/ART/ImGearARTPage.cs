/*
 * Holds the annotation marks of one image page and performs page-level work on them, such as
 * adding, finding, selecting, removing, reordering, drawing, hit-testing, burning in, transforming
 * and clipboard copy and paste. Each mark is stored twice: as a member of a group in groups, which
 * gives membership and visibility, and in markList, whose order is the z-order. Public members
 * usually call CheckAccess against the optional access controller first, and changes are logged to
 * History when it is enabled. Marks added to the page are hooked through
 * AddMarkToPageWithoutZorderRecord, so their edits become MarkChanged events and history records.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Threading;
using System.Xml.Serialization;
using System.Windows.Forms;
using ImageGear.Core;
using ImageGear.Display;
using ImageGear.Formats;
using ImageGear.ART.XML;
using ImageGear.ART.Internal;
namespace ImageGear.ART
{
    #region ImGearARTPage
	/// <include file='XMLdoc.xml' path='docs/ImGearARTPage/*'/>
    public partial class ImGearARTPage : ImageGear.Display.ImGearAnnotationPage,IImGearARTMarkIDEnumerable
    {
        #region Delegate events
        /// <include file='XMLdoc.xml' path='docs/MarkAddEvent/*'/>
		public event ImGearARTMarkEventHandler MarkAdded;
        /// <include file='XMLdoc.xml' path='docs/MarkZOrderEvent/*'/>
		public event ImGearARTMarkEventHandler MarkZOrderChanged;
        /// <include file='XMLdoc.xml' path='docs/MarkRemoveEvent/*'/>
		public event ImGearARTMarkEventHandler MarkRemoved;
        /// <include file='XMLdoc.xml' path='docs/MarkSelectEvent/*'/>
		public event ImGearARTMarkEventHandler MarkSelectionChanged;
        /// <include file='XMLdoc.xml' path='docs/MarkChangeEvent/*'/>
		public event ImGearARTMarkEventHandler MarkChanged;
        #endregion

        internal ImGearARTPageXML pageXml;
        // The renderer marks draw and hit-test through (A.IMarkRenderer); null until a host sets one.
        internal static A.IMarkRenderer MarkRenderer;
        /// <summary>
        /// Every member of the page in drawing order. DrawMarks walks it from first to last, so
        /// later entries paint over earlier ones; HitTest walks it backward; ZOrder lists its IDs
        /// in this order. AddMark appends to it, so a new mark starts on top, and InitPage replaces
        /// it with an empty list.
        /// </summary>
        internal ImGearARTMarkList markList = new ImGearARTMarkList();
        /// <summary>
        /// Dirty flag. Each of the protected On... raisers below sets it through
        /// MarksChangedNoAccessCheck before notifying; it goes back to false through MarksChanged,
        /// MarksChangedNoAccessCheck or InitPage.
        /// </summary>
        private bool marksChanged;
        /// <summary>
        /// Null means no restriction. Both CheckAccess overloads, and the drawing and hit-test
        /// loops, test for null before asking it anything.
        /// </summary>
        private ImGearARTAccessController accessController;
        /// <summary>
        /// Normalization area. It is null until a caller sets it, and while it is null
        /// GetPageBounds falls back to the image size or to the view's client rectangle.
        /// </summary>
        private IImGearRectangle bounds;
        private ImGearOrientation orientation;
        /// <summary>
        /// Last ID handed out by NextFreeId. Starting at -1 makes 0 the first ID given on an empty
        /// page.
        /// </summary>
        private int startIndex = -1;

        /// <summary>
        /// Looking for mark by ID
        /// </summary>
        /// <param name="id">ID to find.</param>
        /// <returns>Mark with ID.</returns>
        internal ImGearARTGroupMember GetMarkById(int id)
        {
            // View access is checked only on the matching mark, so denied marks that are passed
            // over never throw.
            foreach (ImGearARTGroup group in groups.list)
            {
                foreach (ImGearARTGroupMember markEnvelop in group.list)
                {
                    if (markEnvelop.ID == id)
                    {
                        CheckAccess(ImGearARTAccessRights.View, markEnvelop.Mark);
                        return markEnvelop;
                    }
                }
            }
            // Null when no member carries the ID. Callers such as MarkGet, MarkSelect,
            // MarkSetCoordType and MarkIsValid treat this as "not found" and do not throw.
            return null;
        }

        /// <summary>
        /// Looking for mark by ID and returns the name of its group
        /// </summary>
        internal ImGearARTGroupMember FindMark(int id, ref string groupName)
        {
            // As in GetMarkById, access is checked only on the matching mark.
            foreach (ImGearARTGroup group in groups.list)
            {
                foreach (ImGearARTGroupMember markEnvelop in group.list)
                {
                    if (markEnvelop.ID == id)
                    {
                        CheckAccess(ImGearARTAccessRights.View, markEnvelop.Mark);
                        // groupName is written only on a match, so on a miss the caller's variable
                        // keeps whatever value it was given.
                        groupName = group.Name;
                        return markEnvelop;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Looking for mark and returns the name of its group
        /// </summary>
        internal ImGearARTGroupMember FindMark(ImGearARTMark mark, ref string groupName)
        {
            foreach (ImGearARTGroup group in groups.list)
            {
                foreach (ImGearARTGroupMember markEnvelop in group.list)
                {
                    // Matches by reference, not by ID, so a clone of a page mark is not found here
                    // even though it looks the same.
                    if (markEnvelop.Mark == mark)
                    {
                        CheckAccess(ImGearARTAccessRights.View, markEnvelop.Mark);
                        groupName = group.Name;
                        return markEnvelop;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Looking for the envelope of a mark
        /// </summary>
        internal ImGearARTGroupMember GetMarkEnvelopByMark(ImGearARTMark mark)
        {
            // As in GetMarkById, only the matching mark must pass the View check.
            foreach (ImGearARTGroup group in groups.list)
            {
                foreach (ImGearARTGroupMember markEnvelop in group.list)
                {
                    if (markEnvelop.Mark == mark)
                    {
                        CheckAccess(ImGearARTAccessRights.View, markEnvelop.Mark);
                        return markEnvelop;
                    }
                }
            }
            // MarkIsValid(mark) and the z-order methods rely on this null to do nothing for a mark
            // that is not on the page.
            return null;
        }

        /// <summary>
        /// Get ZOrder for all marks as string
        /// </summary>
        internal string ZOrder
        {
            get
            {                
                // Builds a comma-terminated list of IDs in markList order. For marks 3, 7 and 5
                // drawn bottom to top, the result is "3,7,5,". The z-order methods take this
                // string before and after a move and pass both to History.AddZoChg.
                string retValue = string.Empty;
                foreach (ImGearARTGroupMember markWrapper in markList)
                    retValue = string.Format("{0}{1},",retValue,markWrapper.ID);
                return retValue;
            }
        }
        #region page properties
        /// <summary>
        /// Built by InitPage with this page as owner. The public Groups property returns this same
        /// array after a View check, while internal code reads the field directly and so skips that
        /// check.
        /// </summary>
        internal ImGearARTGroupArray groups = null;
        /// <summary>Gets the groups of the page.</summary>
        public ImGearARTGroupArray Groups { get { CheckAccess(ImGearARTAccessRights.View); return groups; } }

        /// <include file='XMLdoc.xml' path='docs/MarkCount/*'/>
		public int MarkCount
        {
            get
            {
                CheckAccess(ImGearARTAccessRights.View);
                int retValue = 0;
                // Sums the member counts of all groups without reading markList; groups holding 2
                // and 3 marks give 5. BurnInMarks uses the figure to size its buffer, and
                // NP_CopyMarksToClipboard stores it as the paste count.
                foreach(ImGearARTGroup group in groups)
                    retValue+=group.list.Count;
                return retValue;
            }
        }


        /// <include file='XMLdoc.xml' path='docs/MarkChanged/*'/>
		public bool MarksChanged
        {
            get { CheckAccess(ImGearARTAccessRights.View); return marksChanged; }
            set { CheckAccess(ImGearARTAccessRights.Edit); marksChanged = value; }
        }
        /// <summary>
        /// Twin of MarksChanged without access checks. The event raisers set the flag through here,
        /// so raising an event never needs Edit rights.
        /// </summary>
        internal bool MarksChangedNoAccessCheck { get { return marksChanged; } set { marksChanged = value; } }

        /// <summary>
        /// Gets or sets the value after which new mark IDs are searched.
        /// </summary>
        public int StartIndex
        {
            get { CheckAccess(ImGearARTAccessRights.View); return startIndex; }
            set
            {
                CheckAccess(ImGearARTAccessRights.Edit);
                // History and the property-changed notice fire only when the value really changes,
                // so assigning the current value does nothing.
                if (startIndex != value)
                {
                    // Reads through the public getter, which repeats the View check before the old
                    // value is captured for History.
                    int originalStartIndex = StartIndex;
                    startIndex = value;
                    if (History.IsEnabled)
                        History.AddPageZoomChg(this, propertyStartIndex, originalStartIndex, value);
                    OnPropertyChanged(propertyStartIndex);
                }
            }
        }

        /// <summary>
        /// Returns the next ID that is not used by any mark.
        /// </summary>
        internal int NextFreeId()
        {
            // Increments startIndex until GetMarkById finds nothing. With startIndex -1 and marks
            // 0 and 1 present, it tries 0, then 1, then returns 2 and leaves startIndex at 2. IDs
            // at or below startIndex are never reused: after mark 0 is removed, the next add still
            // gets 3. The field is moved directly, so no history entry or property notice is made.
            // A probed ID held by a View-denied mark makes GetMarkById throw here.
            do
            {
                startIndex++;
            } while (GetMarkById(startIndex) != null);
            return startIndex;
        }

        private string author = null;
        /// <summary>Gets or sets the author of the page.</summary>
        public string Author
        {
            get { CheckAccess(ImGearARTAccessRights.View); return author; }
            set
            {
                CheckAccess(ImGearARTAccessRights.Edit);
                // Unlike StartIndex, there is no equality check here, so assigning the current
                // value still writes a history record when History is enabled. Comments, Subject
                // and Title setters behave the same way.
                string originalAuthor = Author;
                author = value;
                if (History.IsEnabled)
                    History.AddPageZoomChg(this, strAuthor, originalAuthor, value);
            }
        }
        internal string AuthorNoAccessCheck
        {
            get { return author; }
            set
            {
                // Records the change under a property-name constant different from the public
                // setter's, and checks no access. The other ...NoAccessCheck string properties
                // follow the same pattern.
                string originalAuthor = author;
                author = value;
                if (History.IsEnabled)
                    History.AddPageZoomChg(this, strAuthorNoAccessCheck, originalAuthor, value);
            }
        }

        private string comments = null;
        /// <summary>Gets or sets the comments of the page.</summary>
        public string Comments
        {
            get { CheckAccess(ImGearARTAccessRights.View); return comments; }
            set
            {
                CheckAccess(ImGearARTAccessRights.Edit);
                string originalComments = Comments;
                comments = value;
                if (History.IsEnabled)
                    History.AddPageZoomChg(this, strComments, originalComments, value);
            }
        }
        internal string CommentsNoAccessCheck
        {
            get { return comments; }
            set
            {
                string originalComments = comments;
                comments = value;
                if (History.IsEnabled)
                    History.AddPageZoomChg(this, strCommentsNoAccessCheck, originalComments, value);
            }
        }

        private string subject = null;
        /// <summary>Gets or sets the subject of the page.</summary>
        public string Subject
        {
            get { CheckAccess(ImGearARTAccessRights.View); return subject; }
            set
            {
                CheckAccess(ImGearARTAccessRights.Edit);
                string originalSubject = Subject;
                subject = value;
                if (History.IsEnabled)
                    History.AddPageZoomChg(this, strSubject, originalSubject, value);
            }
        }
        internal string SubjectNoAccessCheck
        {
            get { return subject; }
            set
            {
                string originalSubject = subject;
                subject = value;
                if (History.IsEnabled)
                    History.AddPageZoomChg(this, strSubjectNoAccessCheck, originalSubject, value);
            }
        }
        private string title = null;
        /// <summary>Gets or sets the title of the page.</summary>
        public string Title 
        {
            get { CheckAccess(ImGearARTAccessRights.View); return title; }
            set 
            {
                CheckAccess(ImGearARTAccessRights.Edit);
                string originalTitle = Title;
                title = value;
                if (History.IsEnabled)
                    History.AddPageZoomChg(this, strTitle, originalTitle, value);
            }
        }
        internal string TitleNoAccessCheck
        {
            get { return title; }
            set
            {
                string originalTitle = title;
                title = value;
                if (History.IsEnabled)
                    History.AddPageZoomChg(this, strTitleNoAccessCheck, originalTitle, value);
            }
        }

        private IDictionary<string, string> userDataAttributes = new Dictionary<string, string>();
        /// <summary>Gets the user data attributes of the page.</summary>
        public IDictionary<string, string> UserDataAttributes 
        {
            // Returns the dictionary field itself. Callers add or change entries on it directly,
            // with only this View check: there is no Edit check and no history entry for those
            // edits.
            get { CheckAccess(ImGearARTAccessRights.View); return userDataAttributes; }
        }
        internal IDictionary<string, string> UserDataAttributesNoAccessCheck
        {
            get { return userDataAttributes; }
        }
        
        /// <summary>
        /// Starts as Absolute. DrawMarks and DrawMarksInRectangle copy it into every A.MB they
        /// build.
        /// </summary>
        private ImGearARTAspectKind aspectKind = ImGearARTAspectKind.Absolute;
        /// <summary>Gets or sets the aspect kind of the page.</summary>
        public ImGearARTAspectKind AspectKind
        {
            get { CheckAccess(ImGearARTAccessRights.View); return aspectKind; }
            set 
            {
                CheckAccess(ImGearARTAccessRights.Edit);
                // An equal value returns here, before any history group is opened, so nothing is
                // recorded.
                if (aspectKind == value) return;
                
                // The ruler updates below may each record history; opening a group lets them be
                // undone as one step. The group is closed before the page's own aspect change is
                // recorded, so that change is logged as a separate entry.
                History.BeginGroupingHistory();
                if (markList.Count != 0)
                {
                    foreach (ImGearARTGroupMember markWrapper in markList)
                    {
                        if (markWrapper.Mark is ImGearARTRuler)
                        {
                            ImGearARTRuler ruler = (ImGearARTRuler)markWrapper.Mark;
                            ImGearARTMeasurementUnit mu = ruler.MeasurementUnit;
                            // Each ruler and polyruler gets its own current measurement unit
                            // passed back with the new aspect kind. At this point the aspectKind
                            // field still holds the old value.
                            ruler.JC(mu, value);
                        }
                        else if (markWrapper.Mark is ImGearARTPolyRuler)
                        {
                            ImGearARTPolyRuler ruler = (ImGearARTPolyRuler)markWrapper.Mark;
                            ImGearARTMeasurementUnit mu = ruler.MeasurementUnit;
                            ruler.SetMeasurementUnit(mu, value);
                        }
                    }
                }
                // Read through the getter, so the View check runs again. The captured value is the
                // old kind because the field is assigned only on the next line.
                ImGearARTAspectKind originalKind = AspectKind;
                aspectKind = value;
                History.EndGroupingHistory();
                if (History.IsEnabled)
                    History.AddPageZoomChg(this, propertyAspectKind, originalKind, value);
                OnPropertyChanged(propertyAspectKind);
            }
        }
        internal ImGearARTAspectKind AspectKindNoAccessCheck
        {
            get { return aspectKind; }
            set 
            {       
                ImGearARTAspectKind originalKind = aspectKind;
                aspectKind = value;
                if (History.IsEnabled)
                    History.AddPageZoomChg(this, propertyAspectKindNoAccessCheck, originalKind, value);
            }
        }

        private ImageGear.Core.ImGearRasterPage popupTextIcon = null;
        /// <summary>Gets or sets the icon of popup text marks.</summary>
        public ImageGear.Core.ImGearRasterPage PopupTextIcon
        {
            get { CheckAccess(ImGearARTAccessRights.View); return popupTextIcon; }
            set 
            {
                CheckAccess(ImGearARTAccessRights.Edit);
                ImageGear.Core.ImGearRasterPage originalPopupTextIcon = PopupTextIcon;
                popupTextIcon = value;
                if (History.IsEnabled)
                    History.AddPageZoomChg(this, propertyPopupTextIcon, originalPopupTextIcon, value);
                OnPropertyChanged(propertyPopupTextIcon);
            }
        }

        /// <include file='XMLdoc.xml' path='docs/AccessController/*'/>
        public ImGearARTAccessController AccessController
        {
            get { return accessController; }
            set 
            {
                // The old controller is detached from this page first. The new one is then spread
                // over the groups array, every group and every mark, and the new controller is
                // told its page last. The setter checks no access itself, and assigning null
                // leaves CheckAccess allowing everything.
                if (accessController != null) accessController.Page = null;
                accessController = value;
                groups.AccessController = value;
                foreach (ImGearARTGroup group in groups.list)
                {
                    group.AccessController = accessController;
                    foreach (ImGearARTGroupMember wrapper in group.list)
                        wrapper.Mark.AccessController = value;
                }
                if (accessController != null) accessController.Page = this;
            }
        }

        private ImGearARTSecureObjectData secObjData = null;
        /// <summary>Gets or sets the secure object data of the page.</summary>
        public ImGearARTSecureObjectData SecureObjectData { get { return secObjData; } set { secObjData = value; } }

        private IImGearResolution resolution = null;
        /// <include file='XMLdoc.xml' path='docs/Resolution/*'/>
        public IImGearResolution Resolution
        {
            get { return resolution; }
            set
            {
                // Neither accessor checks access. The change is logged and announced even when the
                // new value equals the old one.
                IImGearResolution originalResolution = Resolution;
                resolution = value;
                if (History.IsEnabled)
                    History.AddPageZoomChg(this, propertyResolution, originalResolution, value);
                OnPropertyChanged(propertyResolution);
            }
        }

        ImGearARTHistory history;
        /// <include file='XMLdoc.xml' path='docs/History/*'/>
        public ImGearARTHistory History
        {
            // Created once in the constructor. InitPage does not touch it, so RemoveMarks keeps
            // the same history object.
            get { return history; }
        }
        #endregion

        #region Page impl

        public ImGearARTPage()
        {
            // InitPage builds groups and markList before the history object exists. History is the
            // only field the constructor sets beyond InitPage and the field initializers.
            InitPage();
            history = new ImGearARTHistory(this);
        }

        internal void InitPage()
		{
            // Resets structural state only: new groups and markList, top-left orientation, no
            // bounds and a clear dirty flag. Author, title, comments, subject, startIndex, aspect
            // kind, the access controller field and history keep their values, so after
            // RemoveMarks new IDs continue from the old startIndex.
            groups = new ImGearARTGroupArray(this);
            markList = new ImGearARTMarkList();
            orientation = new ImGearOrientation(ImageGear.Core.ImGearOrientationModes.TOP_LEFT);
            bounds = null;
            marksChanged = false;
		}

        /// <summary>
        /// Applies the encryption marks of the page to the image.
        /// An encryption mark that overlaps an already applied one is skipped.
        /// </summary>
        /// <param name="image">Image page to encrypt.</param>
        public void ApplyToImage(ImGearPage image)
        {
            // A null image returns quietly, but only after the View check. Encryption marks are
            // taken in the order the page enumerator yields them, and each is compared only with
            // those already applied. With A at (0,0)-(10,10) applied, B at (5,5)-(20,20) is
            // skipped and C at (30,30)-(40,40) is applied, because the skipped B is not in
            // appliedMarks.
            CheckAccess(ImGearARTAccessRights.View);
            if (image == null) return;
            ArrayList appliedMarks = new ArrayList();
            ImGearARTPageEnumerator aPe = GetEnumerator();
            while (aPe.MoveNext())
            {
                ImGearARTMark mark = aPe.Current;
                if (mark.Type != ImGearARTMarkType.ENCRYPTION) continue;
                ImGearARTEncryption encryption = (ImGearARTEncryption)mark;
                bool overlaps = false;
                foreach (ImGearARTEncryption applied in appliedMarks)
                {
                    ImGearRectangle appliedBounds = applied.Bounds;
                    if (appliedBounds.Intersect(encryption.Bounds))
                    {
                        overlaps = true;
                        break;
                    }
                }
                if (!overlaps)
                {
                    encryption.Encrypt(image);
                    appliedMarks.Add(encryption);
                }
            }
        }

        /// <summary>
        /// Burn marks into specific image page.
        /// </summary>
        /// <param name="image">Page to draw the marks. If mode has the ImGearARTBurnInOptions.DELETE_MARKS 
        /// value, these marks will be deleted from the ART page.</param>
        /// <param name="bitmap">Bitmap of the page; nothing is drawn when it is null.</param>
        /// <param name="pageView">View of the page.</param>
        /// <param name="pageDisplay">Display of the page.</param>
        /// <param name="memoryHandle">Memory handle to draw on.</param>
        /// <param name="mode">Specifies what marks to burn in</param>
        /// <param name="groupIndices">Specifies the groups from which to burn marks</param>
        internal void BurnInMarks(ImGearPage image, Bitmap bitmap, IImGearScrollableView pageView, ImGearPageDisplay pageDisplay,
            A.HAB memoryHandle, ImGearARTBurnInOptions mode, int[]groupIndices)
        {
            int offsetLeft = 0;
            int offsetTop = 0;

            // A null group list means all groups: with three groups it becomes {0, 1, 2}.
            if (groupIndices == null)
            {
                groupIndices = new int[groups.Count];
                for (int i = 0; i < Groups.Count; i++)
                    groupIndices[i] = i;
            }

            // Sized to the page's total mark count, which is the most marks one pass can burn and
            // record.
            ImGearARTMark[] marksToDelete = new ImGearARTMark[MarkCount];
            int markCount=0;

            // With no bitmap nothing is drawn. Deletion also sits inside this block, so
            // DELETE_MARKS then removes nothing either.
            if (bitmap != null)
            {
                A.Q imageConv = new PageCoordinateConverter(
                    pageView, pageDisplay, this, memoryHandle.Z(), offsetLeft, offsetTop);
                A.MB coordsConversion = 
                    new A.MB(pageView, memoryHandle, imageConv); 
                coordsConversion.PopupTextIcon = popupTextIcon;

                foreach (ImGearARTGroupMember aMw in markList)
                {
                    // The mode flags narrow the set independently. VISIBLE skips hidden marks and
                    // SELECTED skips unselected ones; with both set, a mark must be visible and
                    // selected to be burned.
                    if ((ImGearARTBurnInOptions.VISIBLE & mode) != 0)
                        if (!aMw.Mark.Visible) continue;
                    if ((ImGearARTBurnInOptions.SELECTED & mode) != 0)
                        if (!aMw.IsSelected) continue;
                    // Only marks of the chosen groups are burned.
                    if (Array.IndexOf(groupIndices, groups.list.IndexOf(aMw.Mark.ParentGroup)) < 0) continue;
                    // Only image-coordinate marks are burned, and only when an image page is
                    // given. Placement-coordinate marks are neither drawn nor recorded, so they
                    // stay on the ART page even with DELETE_MARKS.
                    if (aMw.CoordinatesType == ImGearARTCoordinatesType.IMAGE_COORD)
                    {
                        if (image != null)
                        {
                            // Custom marks are drawn by the controller registered for their
                            // UserType, with selection drawing turned off. With no such controller
                            // the mark draws nothing but is still recorded for deletion.
                            if (aMw.Mark.Type == ImGearARTMarkType.CUSTOM)
                            {
                                string uType = ((ImGearARTCustomMark)aMw.Mark).UserType;
                                ImGearARTCustomDrawingController cdController = null;
                                cdController = ImGearARTCustomDrawingController.GetCustomController(uType);
                                if (cdController != null) cdController.Draw((ImGearARTCustomMark)aMw.Mark, coordsConversion,
                                    coordsConversion.Host.Z(), false);
                            }
                            else aMw.Mark.Draw(coordsConversion);

                            marksToDelete[markCount++] = aMw.Mark;
                        }
                    }
                }
                // Deletion runs after the loop, over the recorded marks, so nothing is removed
                // while markList is being enumerated. MarkRemove applies its Delete access check
                // to each mark.
                if ((ImGearARTBurnInOptions.DELETE_MARKS & mode) != 0)
                    for (int i = 0; i < markCount; i++)
                        MarkRemove(marksToDelete[i]);
            }
        }

        /// <summary>
        /// Draws the marks of the page.
        /// </summary>
        internal override void DrawMarks(IImGearScrollableView pageView, ImGearPageDisplay pageDisplay, A.MBB memoryHandleBase,
            int offsetLeft, int offsetTop, int width, int height, bool highQuality, object context, int drawingPass)
        {
            // Only A.HAB handles are drawn on; any other handle leaves the call with no output.
            // Two A.MB objects are built on the same handle: one over the page converter for
            // image-coordinate marks and one over the direct converter for the rest. Both get the
            // same quality, aspect kind, icon, background and, when the page has a DIB, its
            // resolution.
            if (!(memoryHandleBase is A.HAB)) return;
            A.HAB mH = memoryHandleBase as A.HAB;
            A.Q imageConv = new PageCoordinateConverter(
                pageView, pageDisplay, this, mH.Z(), offsetLeft, offsetTop);
            A.Q placementConv = new DirectCoordinateConverter(
                pageView, pageDisplay, mH.Z());

            A.MB imageDrawing = new A.MB(
                pageView, mH, imageConv, drawingPass);
            imageDrawing.HighQuality = highQuality;
            imageDrawing.AspectKind = AspectKind;
            imageDrawing.PopupTextIcon = popupTextIcon;
            imageDrawing.DisplayBackground = pageDisplay.Background.Color;
            if (pageDisplay != null && pageDisplay.Page != null && pageDisplay.Page.DIB != null)
                imageDrawing.ImageResolution = new ImGearResolution(pageDisplay.Page.DIB.ImageResolution);

            A.MB placementDrawing = new A.MB(
                pageView, mH, placementConv, drawingPass);
            placementDrawing.HighQuality = highQuality;
            placementDrawing.AspectKind = AspectKind;
            placementDrawing.PopupTextIcon = popupTextIcon;
            placementDrawing.DisplayBackground = pageDisplay.Background.Color;
            if (pageDisplay != null && pageDisplay.Page != null && pageDisplay.Page.DIB != null)
                placementDrawing.ImageResolution = new ImGearResolution(pageDisplay.Page.DIB.ImageResolution);

            // Sorted IDs of marks in invisible groups, or null. It is read through Groups, so
            // drawing requires View rights on the page.
            List<int> hiddenMarkIds = GetHiddenMarkIds(Groups);
            Region originalClip = null;
            Rectangle excludedArea = new Rectangle(offsetLeft, offsetTop, width, height);
            // For any pass other than -1, the clip becomes everything except the rectangle at the
            // offsets. Offsets 10,20 with size 100x50 keep marks off x 10 to 110 and y 20 to 70.
            // The finally block restores the saved clip even if a mark throws while drawing.
            if (drawingPass != -1)
            {
                Graphics graphics = mH.Z();
                originalClip = graphics.Clip;
                Region clip = new Region();
                clip.Exclude(excludedArea);
                graphics.Clip = clip;
            }
            try
            {
                foreach (ImGearARTGroupMember markEnvelop in markList)
                {
                    if (AccessController != null && !AccessController.IsAccessAllowed(ImGearARTAccessRights.View, markEnvelop.Mark))
                        continue;
                    if (hiddenMarkIds != null && hiddenMarkIds.Count > 0)
                    {
                        // BinarySearch depends on the sort done in GetHiddenMarkIds. A found ID is
                        // removed because each member is visited once, which shortens later
                        // searches: hidden {2,5,9} becomes {2,9} after mark 5 is skipped.
                        int indexOfId = hiddenMarkIds.BinarySearch(markEnvelop.ID);
                        if (indexOfId >= 0)
                        {
                            hiddenMarkIds.RemoveAt(indexOfId);
                            continue;
                        }
                    }
                    // A mark is drawn only if its group is visible and its own Visible flag is
                    // set.
                    if (!markEnvelop.Mark.Visible) continue;

                    A.MB drawing = placementDrawing;
                    // Image-coordinate marks use the page converter only when the display has a
                    // page; otherwise they use the direct converter like placement marks.
                    if (markEnvelop.CoordinatesType == ImGearARTCoordinatesType.IMAGE_COORD && pageDisplay.Page != null)
                        drawing = imageDrawing;
                    // A custom mark's controller receives the selection state and draws it. Other
                    // marks draw their selection themselves, right after their body, so the
                    // selection appears over the mark.
                    if (markEnvelop.Mark.Type == ImGearARTMarkType.CUSTOM)
                    {
                        ImGearARTCustomDrawingController cdController = ImGearARTCustomDrawingController.GetCustomController(
                            ((ImGearARTCustomMark)markEnvelop.Mark).UserType);
                        if (cdController != null) cdController.Draw((ImGearARTCustomMark)markEnvelop.Mark, drawing,
                            drawing.Host.Z(), markEnvelop.IsSelected);
                    }
                    else
                    {
                        markEnvelop.Mark.Draw(drawing);
                        if (markEnvelop.IsSelected) markEnvelop.Mark.DrawSelection(drawing);
                    }
                }
            }
            finally
            {
                if (drawingPass != -1)
                    mH.Z().Clip = originalClip;
            }
        }

        /// <summary>
        /// Draws the marks of the page that fall into the clip rectangle.
        /// </summary>
        internal override void DrawMarksInRectangle(IImGearScrollableView pageView, ImGearPageDisplay pageDisplay,
            A.MBB drawingHandleBase, A.MBB coordsHandleBase, int offsetLeft, int offsetTop,
            bool highQuality, object context, int drawingPass, IImGearRectangle clipRectangle)
        {
            // Both handles must be A.HAB. The converters are built on coordsHandle while drawing
            // goes to drawingHandle, so measuring and output may use different surfaces. Unlike
            // DrawMarks, no clip region is changed; the offset clip rectangle is given to both
            // A.MB objects as their destination rectangle instead.
            if (!(drawingHandleBase is A.HAB) || !(coordsHandleBase is A.HAB)) return;
            // Offset is called on a new rectangle built from the argument, not on the argument
            // itself, and shifts it by the page offsets.
            clipRectangle = new ImGearRectangle(clipRectangle);
            clipRectangle.Offset(offsetLeft, offsetTop);
            A.HAB drawingHandle = drawingHandleBase as A.HAB;
            A.HAB coordsHandle = coordsHandleBase as A.HAB;
            A.Q imageConv = new PageCoordinateConverter(
                pageView, pageDisplay, this, coordsHandle.Z(), offsetLeft, offsetTop);
            A.Q placementConv = new DirectCoordinateConverter(
                pageView, pageDisplay, coordsHandle.Z());
            // Both converters get the page offsets as their Origin, a step DrawMarks does not
            // take.
            imageConv.Origin = new ImGearPoint(offsetLeft, offsetTop);
            placementConv.Origin = new ImGearPoint(offsetLeft, offsetTop);

            A.MB imageDrawing = new A.MB(
                pageView, drawingHandle, imageConv, drawingPass);
            imageDrawing.HighQuality = highQuality;
            imageDrawing.AspectKind = AspectKind;
            imageDrawing.PopupTextIcon = popupTextIcon;
            imageDrawing.DestinationRectangle = clipRectangle;
            imageDrawing.DisplayBackground = pageDisplay.Background.Color;
            if (pageDisplay != null && pageDisplay.Page != null && pageDisplay.Page.DIB != null)
                imageDrawing.ImageResolution = new ImGearResolution(pageDisplay.Page.DIB.ImageResolution);

            A.MB placementDrawing = new A.MB(
                pageView, drawingHandle, placementConv, drawingPass);
            placementDrawing.HighQuality = highQuality;
            placementDrawing.AspectKind = AspectKind;
            placementDrawing.PopupTextIcon = popupTextIcon;
            placementDrawing.DestinationRectangle = clipRectangle;
            placementDrawing.DisplayBackground = pageDisplay.Background.Color;
            if (pageDisplay != null && pageDisplay.Page != null && pageDisplay.Page.DIB != null)
                placementDrawing.ImageResolution = new ImGearResolution(pageDisplay.Page.DIB.ImageResolution);

            // Filters the same way as DrawMarks: View access on the mark, group visibility through
            // the sorted hidden-ID list, then the mark's Visible flag.
            List<int> hiddenMarkIds = GetHiddenMarkIds(Groups);
            foreach (ImGearARTGroupMember markEnvelop in markList)
            {
                if (AccessController != null && !AccessController.IsAccessAllowed(ImGearARTAccessRights.View, markEnvelop.Mark))
                    continue;
                if (hiddenMarkIds != null && hiddenMarkIds.Count > 0)
                {
                    int indexOfId = hiddenMarkIds.BinarySearch(markEnvelop.ID);
                    if (indexOfId >= 0)
                    {
                        hiddenMarkIds.RemoveAt(indexOfId);
                        continue;
                    }
                }
                if (!markEnvelop.Mark.Visible) continue;

                A.MB drawing = placementDrawing;
                if (markEnvelop.CoordinatesType == ImGearARTCoordinatesType.IMAGE_COORD && pageDisplay.Page != null)
                    drawing = imageDrawing;
                if (markEnvelop.Mark.Type == ImGearARTMarkType.CUSTOM)
                {
                    ImGearARTCustomDrawingController cdController = ImGearARTCustomDrawingController.GetCustomController(
                        ((ImGearARTCustomMark)markEnvelop.Mark).UserType);
                    if (cdController != null) cdController.Draw((ImGearARTCustomMark)markEnvelop.Mark, drawing,
                        drawing.Host.Z(), markEnvelop.IsSelected);
                }
                else
                {
                    markEnvelop.Mark.Draw(drawing);
                    if (markEnvelop.IsSelected) markEnvelop.Mark.DrawSelection(drawing);
                }
            }
        }

        /// <summary>
        /// Returns the sorted IDs of the marks which belong to invisible groups, or null if there are none.
        /// </summary>
        private List<int> GetHiddenMarkIds(ImGearARTGroupArray groupArray)
        {
            // Stays null when every group is visible, so callers test for null before searching.
            // Sorting allows the BinarySearch in the drawing and hit-test loops: invisible groups
            // holding IDs 9, 2 and 5 give {2,5,9}.
            List<int> hiddenMarkIds = null;
            foreach (ImGearARTGroup group in groupArray)
            {
                if (!group.Visible)
                {
                    if (hiddenMarkIds == null)
                        hiddenMarkIds = new List<int>();
                    for (int i = 0; i < group.Count; i++)
                        hiddenMarkIds.Add(group.InternalGet(i).ID);
                }
            }
            if (hiddenMarkIds != null && hiddenMarkIds.Count > 0)
                hiddenMarkIds.Sort();
            return hiddenMarkIds;
        }

        /// <summary>
        /// A plain property change raises MarkChanged only; this handler writes nothing to History.
        /// </summary>
        private void MarkOn_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (sender is ImGearARTMark) OnMarkChanged(new ImGearARTMarkEventArgs((ImGearARTMark)sender));
        }
        private void MarkOn_PointPropertyChanged(object sender, ImGearARTMarkPointEventArgs e)
        {
            if (sender is ImGearARTMark)
            {
                // The event carries e.Mark. The point change is recorded only when the arguments
                // are an ImGearARTPointEventArgs, which carries the index and the original and
                // current points.
                OnMarkChanged(new ImGearARTMarkEventArgs(e.Mark));
                ImGearARTPointEventArgs peE = e as ImGearARTPointEventArgs;
                if (peE != null && History.IsEnabled)
                    History.AddPointChg(peE.Mark, peE.Index, peE.OriginalPoint, peE.CurrentPoint);
            }
        }
        private void MarkOn_PointAdded(object sender, ImGearARTMarkPointEventArgs e)
        {
            if (sender is ImGearARTMark)
            {
                OnMarkChanged(new ImGearARTMarkEventArgs((ImGearARTMark)sender));
                if (History.IsEnabled) History.RecordAddPoint(e.Mark, e.Point);
            }
        }
        private void MarkOn_PointsRemoved(object sender, ImGearARTMarkEventArgs e)
        {
            // MarkChanged is raised even when History is off. The removed points are recorded only
            // when the arguments are an ImGearARTPointsRemovedEventArgs that carries them.
            OnMarkChanged(e);
            ImGearARTPointsRemovedEventArgs prE = e as ImGearARTPointsRemovedEventArgs;
            if (prE != null && History.IsEnabled)
                History.RecordRemovePoints(prE.Mark, prE.Index, prE.RemovedPoints);
        }
        private void MarkOn_ARTPropertyChanged(object sender, ImGearARTPropertyChangedEventArgs e)
        {
            // The ARTPropertyChanged, move, rotate and flip handlers only feed History. They raise
            // no page event, so they do not set the dirty flag.
            ImGearARTMark m = sender as ImGearARTMark;
            if (m != null)
                if (History.IsEnabled)
                    History.AddPropChange(m, e.PropertyName, e.OldPropertyValue,
                        e.NewPropertyValue);
        }
        private void MarkOn_MarkMoved(object sender, ImGearARTMarkMoveEventArgs e)
        {
            ImGearARTMark m = sender as ImGearARTMark;
            if (m != null) if (History.IsEnabled) History.AddMove(m, new ImGearPoint(e.OffsetX, e.OffsetY));
        }

        private void MarkOn_MarkRotated(object sender, ImGearARTMarkRotateEventArgs e)
        {
            ImGearARTMark m = sender as ImGearARTMark;
            if (m != null) if (History.IsEnabled) History.AddRotate(m, e.Center, e.RotationAngle);
        }

        private void MarkOn_MarkFlipped(object sender, ImGearARTMarkFlipEventArgs e)
        {
            ImGearARTMark m = sender as ImGearARTMark;
            if (m != null) if (History.IsEnabled) History.AddFlip(m, e.Center, e.FlipMode);
        }


		internal void AddMarkToPageWithoutZorderRecord(ImGearARTGroupMember markEnvelop)
		{
            // Subscribes the page to the five events every mark has, then to the point events of
            // the seven point-based types; other types get only the common five.
            // RemoveMarkFromPage must mirror this list exactly, or a removed mark keeps calling
            // into this page.
            markEnvelop.Mark.PropertyChanged += new PropertyChangedEventHandler(MarkOn_PropertyChanged);
            markEnvelop.Mark.ARTPropertyChanged += 
                new ARTPropertyChangedEventHandler(MarkOn_ARTPropertyChanged);
            markEnvelop.Mark.MarkMoved += new ImGearARTMarkMoveEventHandler(MarkOn_MarkMoved);
            markEnvelop.Mark.MarkRotated += new ImGearARTMarkRotateEventHandler(MarkOn_MarkRotated);
            markEnvelop.Mark.MarkFlipped += new ImGearARTMarkFlipEventHandler(MarkOn_MarkFlipped); 
            switch (markEnvelop.Mark.Type)
            {
                case ImGearARTMarkType.CURVE:
                    ((ImGearARTCurve)markEnvelop.Mark).PointAdded += new ImGearARTMarkPointEventHandler(MarkOn_PointAdded);
                    ((ImGearARTCurve)markEnvelop.Mark).PointChanged += new ImGearARTMarkPointEventHandler(MarkOn_PointPropertyChanged);
                    ((ImGearARTCurve)markEnvelop.Mark).PointsRemoved += new ImGearARTMarkEventHandler(MarkOn_PointsRemoved);
                    break;
                case ImGearARTMarkType.POLYGON:
                    ((ImGearARTPolygon)markEnvelop.Mark).PointAdded += new ImGearARTMarkPointEventHandler(MarkOn_PointAdded);
                    ((ImGearARTPolygon)markEnvelop.Mark).PointChanged += new ImGearARTMarkPointEventHandler(MarkOn_PointPropertyChanged);
                    ((ImGearARTPolygon)markEnvelop.Mark).PointsRemoved += new ImGearARTMarkEventHandler(MarkOn_PointsRemoved);
                    break;
                case ImGearARTMarkType.FILLED_POLYGON:
                    ((ImGearARTFilledPolygon)markEnvelop.Mark).PointAdded += new ImGearARTMarkPointEventHandler(MarkOn_PointAdded);
                    ((ImGearARTFilledPolygon)markEnvelop.Mark).PointChanged += new ImGearARTMarkPointEventHandler(MarkOn_PointPropertyChanged);
                    ((ImGearARTFilledPolygon)markEnvelop.Mark).PointsRemoved += new ImGearARTMarkEventHandler(MarkOn_PointsRemoved);
                    break;
                case ImGearARTMarkType.FREEHAND_LINE:
                    ((ImGearARTFreeLine)markEnvelop.Mark).PointAdded += new ImGearARTMarkPointEventHandler(MarkOn_PointAdded);
                    ((ImGearARTFreeLine)markEnvelop.Mark).PointChanged += new ImGearARTMarkPointEventHandler(MarkOn_PointPropertyChanged);
                    ((ImGearARTFreeLine)markEnvelop.Mark).PointsRemoved += new ImGearARTMarkEventHandler(MarkOn_PointsRemoved);
                    break;
                case ImGearARTMarkType.HOLLOW_POLYGON:
                    ((ImGearARTHollowPolygon)markEnvelop.Mark).PointAdded += new ImGearARTMarkPointEventHandler(MarkOn_PointAdded);
                    ((ImGearARTHollowPolygon)markEnvelop.Mark).PointChanged += new ImGearARTMarkPointEventHandler(MarkOn_PointPropertyChanged);
                    ((ImGearARTHollowPolygon)markEnvelop.Mark).PointsRemoved += new ImGearARTMarkEventHandler(MarkOn_PointsRemoved);                        
                    break;
                case ImGearARTMarkType.POLYRULER:
                    ((ImGearARTPolyRuler)markEnvelop.Mark).PointAdded += new ImGearARTMarkPointEventHandler(MarkOn_PointAdded);
                    ((ImGearARTPolyRuler)markEnvelop.Mark).PointChanged += new ImGearARTMarkPointEventHandler(MarkOn_PointPropertyChanged);
                    ((ImGearARTPolyRuler)markEnvelop.Mark).PointsRemoved += new ImGearARTMarkEventHandler(MarkOn_PointsRemoved);
                    break;
                case ImGearARTMarkType.POLYLINE:
                    ((ImGearARTPolyline)markEnvelop.Mark).PointAdded += new ImGearARTMarkPointEventHandler(MarkOn_PointAdded);
                    ((ImGearARTPolyline)markEnvelop.Mark).PointChanged += new ImGearARTMarkPointEventHandler(MarkOn_PointPropertyChanged);
                    ((ImGearARTPolyline)markEnvelop.Mark).PointsRemoved += new ImGearARTMarkEventHandler(MarkOn_PointsRemoved);
                    break;
            }
		}

        internal void RemoveMarkFromPage(ImGearARTGroupMember markEnvelop)
		{
            // Unsubscribing with new delegate instances works because delegates compare equal when
            // their target and method match.
            markEnvelop.Mark.PropertyChanged -= new PropertyChangedEventHandler(MarkOn_PropertyChanged);
            markEnvelop.Mark.ARTPropertyChanged -=
                new ARTPropertyChangedEventHandler(MarkOn_ARTPropertyChanged);
            markEnvelop.Mark.MarkMoved -= new ImGearARTMarkMoveEventHandler(MarkOn_MarkMoved);
            markEnvelop.Mark.MarkRotated -= new ImGearARTMarkRotateEventHandler(MarkOn_MarkRotated);
            markEnvelop.Mark.MarkFlipped -= new ImGearARTMarkFlipEventHandler(MarkOn_MarkFlipped); 
            switch (markEnvelop.Mark.Type)
            {
                case ImGearARTMarkType.CURVE:
                    ((ImGearARTCurve)markEnvelop.Mark).PointAdded -= new ImGearARTMarkPointEventHandler(MarkOn_PointAdded);
                    ((ImGearARTCurve)markEnvelop.Mark).PointChanged -= new ImGearARTMarkPointEventHandler(MarkOn_PointPropertyChanged);
                    ((ImGearARTCurve)markEnvelop.Mark).PointsRemoved -= new ImGearARTMarkEventHandler(MarkOn_PointsRemoved);
                    break;
                case ImGearARTMarkType.POLYGON:
                    ((ImGearARTPolygon)markEnvelop.Mark).PointAdded -= new ImGearARTMarkPointEventHandler(MarkOn_PointAdded);
                    ((ImGearARTPolygon)markEnvelop.Mark).PointChanged -= new ImGearARTMarkPointEventHandler(MarkOn_PointPropertyChanged);
                    ((ImGearARTPolygon)markEnvelop.Mark).PointsRemoved -= new ImGearARTMarkEventHandler(MarkOn_PointsRemoved);
                    break;
                case ImGearARTMarkType.FILLED_POLYGON:
                    ((ImGearARTFilledPolygon)markEnvelop.Mark).PointAdded -= new ImGearARTMarkPointEventHandler(MarkOn_PointAdded);
                    ((ImGearARTFilledPolygon)markEnvelop.Mark).PointChanged -= new ImGearARTMarkPointEventHandler(MarkOn_PointPropertyChanged);
                    ((ImGearARTFilledPolygon)markEnvelop.Mark).PointsRemoved -= new ImGearARTMarkEventHandler(MarkOn_PointsRemoved);
                    break;
                case ImGearARTMarkType.FREEHAND_LINE:
                    ((ImGearARTFreeLine)markEnvelop.Mark).PointAdded -= new ImGearARTMarkPointEventHandler(MarkOn_PointAdded);
                    ((ImGearARTFreeLine)markEnvelop.Mark).PointChanged -= new ImGearARTMarkPointEventHandler(MarkOn_PointPropertyChanged);
                    ((ImGearARTFreeLine)markEnvelop.Mark).PointsRemoved -= new ImGearARTMarkEventHandler(MarkOn_PointsRemoved);
                    break;
                case ImGearARTMarkType.HOLLOW_POLYGON:
                    ((ImGearARTHollowPolygon)markEnvelop.Mark).PointAdded -= new ImGearARTMarkPointEventHandler(MarkOn_PointAdded);
                    ((ImGearARTHollowPolygon)markEnvelop.Mark).PointChanged -= new ImGearARTMarkPointEventHandler(MarkOn_PointPropertyChanged);
                    ((ImGearARTHollowPolygon)markEnvelop.Mark).PointsRemoved -= new ImGearARTMarkEventHandler(MarkOn_PointsRemoved);                        
                    break;
                case ImGearARTMarkType.POLYRULER:
                    ((ImGearARTPolyRuler)markEnvelop.Mark).PointAdded -= new ImGearARTMarkPointEventHandler(MarkOn_PointAdded);
                    ((ImGearARTPolyRuler)markEnvelop.Mark).PointChanged -= new ImGearARTMarkPointEventHandler(MarkOn_PointPropertyChanged);
                    ((ImGearARTPolyRuler)markEnvelop.Mark).PointsRemoved -= new ImGearARTMarkEventHandler(MarkOn_PointsRemoved);
                    break;
                case ImGearARTMarkType.POLYLINE:
                    ((ImGearARTPolyline)markEnvelop.Mark).PointAdded -= new ImGearARTMarkPointEventHandler(MarkOn_PointAdded);
                    ((ImGearARTPolyline)markEnvelop.Mark).PointChanged -= new ImGearARTMarkPointEventHandler(MarkOn_PointPropertyChanged);
                    ((ImGearARTPolyline)markEnvelop.Mark).PointsRemoved -= new ImGearARTMarkEventHandler(MarkOn_PointsRemoved);
                    break;
            }
		}

		/// <summary>
		/// Takes a member off the group it stands in before a group adds it (a mark stands in one group
		/// only); a new member stands nowhere yet.
		/// </summary>
		internal void DetachMember(ImGearARTGroupMember member)
		{
			// A member without a mark, or one whose parent group no longer lists it, is left as it
			// is.
			ImGearARTGroup previous = member.Mark == null ? null : member.Mark.ParentGroup;
			if (previous != null && previous.list.Contains(member))
				previous.list.Remove(member);
		}

		/// <summary>
		/// Puts a mark a group has just taken under the page: the page's access controller governs it,
		/// the page follows its events (AddMarkToPageWithoutZorderRecord) and raises MarkAdded.
		/// </summary>
		internal void AddMarkToAccessController(ImGearARTMark mark)
		{
			// Requires mark.ParentGroup to be set already, so the group must have taken the mark
			// before calling. The member is found by reference in that group's list.
			mark.AccessController = accessController;
			foreach (ImGearARTGroupMember member in mark.ParentGroup.list)
			{
				if (member.Mark == mark)
				{
					AddMarkToPageWithoutZorderRecord(member);
					break;
				}
			}
			// MarkAdded is raised even when no member matched and therefore no events were hooked.
			OnMarkAdded(mark);
		}

		/// <summary>
		/// Takes a member a group is removing off the page: the page stops following its events
		/// (RemoveMarkFromPage) and raises MarkRemoved.
		/// </summary>
		internal void UnlinkMark(ImGearARTGroupMember member)
		{
			// Events are unhooked before MarkRemoved fires, so handlers receive a mark the page no
			// longer follows.
			RemoveMarkFromPage(member);
			OnMarkRemove(member.Mark);
		}

		/// <summary>The page's access controller no longer governs the removed mark.</summary>
		internal void RemoveMarkFromAccessController(ImGearARTMark mark)
		{
			mark.AccessController = null;
		}

		/// <summary>
		/// Add mark to specific group
		/// </summary>
		/// <param name="mark">Mark to be added</param>
		/// <param name="groupName">Group name to be added mark</param>
		/// <returns>Mark ID</returns>
		internal int AddMark(ImGearARTGroupMember mark, string groupName)
		{
  			// The mark is added to the group first and to markList second, so the new member ends
  			// up last in markList and is drawn on top. The returned value is the ID already stored
  			// in the member, not a list index.
  			ImGearARTGroup group = groups.GetGroup(groupName);
			group.InternalAdd(mark); 

			int newId = markList.Add(mark);
			return mark.ID;
		}
        
        /// <summary>
        /// Add mark to specific group with new ZOrder
        /// </summary>
        /// <param name="tm">Temp structure for added mark</param>
        /// <param name="groupIndex">Group where mark will be added</param>
        /// <returns>Mark ID</returns>
		private int AddMark(ImGearARTGroupMember tm, int groupIndex)
		{
			// Index-based twin of the method above. The public caller creates a group when there
			// is none, so index 0 exists there.
			int idxMark = groups[groupIndex].InternalAdd(tm); //method to add mark to group
			int newId = markList.Add(tm);
			return tm.ID;
		}

        #region AddMark (public method)
        /// <include file='XMLdoc.xml' path='docs/AddMark/*'/>
        public int AddMark(ImGearARTMark mark, ImGearARTCoordinatesType type, string groupName)
        {
            // A mark that already has a parent group is refused. The message depends on whether
            // that group has a parent page.
            ImGearART.CheckEval();
            if (mark.ParentGroup != null)
                ImGearException.ThrowError(ImGearErrorCodes.ART_CANNOT_ADD_ADDED_MARK, 
                    (mark.ParentGroup.ParentPage == null) ? strMarkAssignedToPage : strMarkAssignedToGroup);
            // A null group name goes to AddMark(mark, type), which uses group index 0.
            if (groupName == null) return AddMark(mark, type); //groupName unspecified, use simple variant.
            // NextFreeId runs before the Create check, so startIndex has already advanced if that
            // check throws, and later adds skip that ID.
            int newId = NextFreeId();
            ImGearARTGroupMember target = new ImGearARTGroupMember(mark, type, newId);//temp mark struct
            CheckAccess(ImGearARTAccessRights.Create, target.Mark);
            // The mark takes the page's controller before it joins a group, so later checks on it
            // follow the page's rules.
            target.Mark.AccessController = AccessController;
            return AddMark(target, groupName);
        }
        /// <include file='XMLdoc.xml' path='docs/AddMark/*'/>
        public int AddMark(ImGearARTMark mark, ImGearARTCoordinatesType type, int groupIndex)
        {
            ImGearART.CheckEval();

            if (mark.ParentGroup != null)
                ImGearException.ThrowError(ImGearErrorCodes.ART_CANNOT_ADD_ADDED_MARK, 
                    (mark.ParentGroup.ParentPage == null) ? strMarkAssignedToPage : strMarkAssignedToGroup);
            // An empty page gets a default group so that index 0 exists. The new group is given
            // the page's controller.
            if (groups.Count == 0)
                groups.Add(new ImGearARTGroup(strNewGroupName, null) { AccessController=accessController});
            int newId = NextFreeId();
            ImGearARTGroupMember target = new ImGearARTGroupMember(mark, type, newId);//temp mark struct
            CheckAccess(ImGearARTAccessRights.Create, target.Mark);
            target.Mark.AccessController = AccessController;
            return AddMark(target, groupIndex);
        }
        /// <include file='XMLdoc.xml' path='docs/AddMark/*'/>
        public int AddMark(ImGearARTMark mark, ImGearARTCoordinatesType type)
        {
            ImGearART.CheckEval();
            return AddMark(mark, type, 0);
        }
        #endregion //AddMark

        #region HitTest (public method)
        /// <include file='XMLdoc.xml' path='docs/HitTest/*'/>
        public int HitTest(ImGearPoint devicePoint, IImGearScrollableView pageView, ImGearPageDisplay pageDisplay, Graphics graphics,
            int offsetLeft, int offsetTop)
        {
            // Wraps the caller's Graphics in an A.HAB and hands it to the internal overload.
            A.HAB mH = new A.HAB(graphics, pageView);
            return HitTest(devicePoint, pageView, pageDisplay, mH, offsetLeft, offsetTop);
        }
        /// <summary>
        /// HitTest method
        /// </summary>
        /// <param name="offsetLeft">X-coord of page left upper corner</param>
        /// <param name="offsetTop">Y-coord of page left upper corner</param>
        /// <returns>Mark ID </returns>
        internal int HitTest(ImGearPoint devicePoint, IImGearScrollableView pageView, ImGearPageDisplay pageDisplay, 
            A.HAB mH, int offsetLeft, int offsetTop)
        {
            // Returns the ID of the topmost visible mark whose own HitTest reports ONMARK, or -1
            // when there is none. Marks the controller hides, or that sit in invisible groups, are
            // never hit even when they lie under the point.
            CheckAccess(ImGearARTAccessRights.View);

            A.Q imageConv = new PageCoordinateConverter(
                pageView, pageDisplay, this, mH.Z(), offsetLeft, offsetTop);
            A.Q placementConv = new DirectCoordinateConverter(
                pageView, pageDisplay, mH.Z());

            A.MB imageResolutionConv = new A.MB(
                pageView, mH, imageConv);
            imageResolutionConv.PopupTextIcon = popupTextIcon;
            A.MB placementResolutionConv = new A.MB(
                pageView, mH, placementConv);
            placementResolutionConv.PopupTextIcon = popupTextIcon;
            
            // We traverse in reverse order, because the last mark are drawn on the top.
            List<int> visibleIndexesOfMarks = GetHiddenMarkIds(Groups);
            // visibleIndexesOfMarks holds the sorted IDs of marks in invisible groups. As in
            // DrawMarks, a found ID is removed and that mark is skipped.
            for (int i = markList.Count - 1; i >= 0; i--)
            {
                ImGearARTGroupMember markWrapper = markList[i];
                if (AccessController != null)
                    if (!AccessController.IsAccessAllowed(ImGearARTAccessRights.View, markWrapper.Mark))
                        continue;
                if (visibleIndexesOfMarks!=null && visibleIndexesOfMarks.Count > 0)
                {
                    int indexOfId = visibleIndexesOfMarks.BinarySearch(markWrapper.ID);
                    if (indexOfId >= 0)
                    {
                        visibleIndexesOfMarks.RemoveAt(indexOfId);
                        continue;
                    }
                }
                if (markWrapper.Mark.Visible)
                {
                    ImGearARTMarkHitTest hitTestResult = ImGearARTMarkHitTest.OUTSIDE;

                    // The mark's HitTest receives its selection state and the A.MB that matches
                    // its coordinate type.
                    if (markWrapper.CoordinatesType == ImGearARTCoordinatesType.IMAGE_COORD)
                        hitTestResult = markWrapper.Mark.HitTest(devicePoint, imageResolutionConv, markWrapper.IsSelected);
                    else
                        hitTestResult = markWrapper.Mark.HitTest(devicePoint, placementResolutionConv, markWrapper.IsSelected);
                    // Any other result keeps the search moving down the stack, so the first ONMARK
                    // from the top decides the answer.
                    if (hitTestResult == ImGearARTMarkHitTest.ONMARK)
                        return markWrapper.ID;
                }
            }
            return -1;
        }
        #endregion //HitTest

        /// <summary>
        /// Converts the specified points from one coordinate system 
        /// to another that takes into account the paged view, DPI resolution, 
        /// transforming graphics (via a matrix holding translation, scaling and rotation)... 
        /// which will result in accurately converted coordinates. 
        /// </summary>
        /// <param name="pageView">Administers the view in which a scrollable ImGearAnnotationPage will be utilized.</param>
        /// <param name="pageDisplay">Represents a page utilised in the display of ImAnnotation marks.</param>
        /// <param name="graphics">GDI+ graphics instance.</param>
        /// <param name="mode">Specifying that the incoming points are either image to control or control to image coordinates.</param>
        /// <param name="points">Specifies the points to be converted between the given points array.</param>
        public void ConvertCoordinates(IImGearScrollableView pageView, ImGearPageDisplay pageDisplay, System.Drawing.Graphics graphics, ImGearCoordConvModes mode, System.Array points)
        {
            CheckAccess(ImGearARTAccessRights.View);
            // Uses zero offsets. The method returns nothing, so results come back in the same
            // array; modes other than the two below leave it untouched.
            PageCoordinateConverter imageTraits = new PageCoordinateConverter(
                pageView, pageDisplay, this, graphics, 0, 0);
            switch (mode)
            {
                case ImGearCoordConvModes.DEVICE_TO_IMAGE:
                    imageTraits.ConvertPointsFromDeviceToLogical(points);
                    break;
                case ImGearCoordConvModes.IMAGE_TO_DEVICE:
                    imageTraits.ConvertPointsFromLogicalToDevice(points);
                    break;
            }
        }

        public void ConvertCoordinates(IImGearScrollableView pageView, IImGearPageDisplay pageDisplay, ImGearCoordConvModes mode, System.Array points)
        {
            CheckAccess(ImGearARTAccessRights.View);
            ImGearPageDisplay pageDisplay_ = null;
            // Only displays whose InternalUseOnly yields an ImGearPageDisplay are converted;
            // others return and leave the points unchanged. This overload passes no Graphics to
            // the converter.
            if (pageDisplay.InternalUseOnly() is ImGearPageDisplay)
                pageDisplay_ = (ImGearPageDisplay)pageDisplay.InternalUseOnly();
            else return;
            PageCoordinateConverter imageTraits = new PageCoordinateConverter(
                pageView, pageDisplay_, this, null, 0, 0);
            switch (mode)
            {
                case ImGearCoordConvModes.DEVICE_TO_IMAGE:
                    imageTraits.ConvertPointsFromDeviceToLogical(points);
                    return; 
                case ImGearCoordConvModes.IMAGE_TO_DEVICE:
                    imageTraits.ConvertPointsFromLogicalToDevice(points);
                    return;
            }
        }

        #region mark coord convert (public method)
        /// <include file='XMLdoc.xml' path='docs/MarkSetCoordType/*'/>
        public void MarkSetCoordType(int markId, ImGearARTCoordinatesType type)
        {
            // View is checked inside GetMarkById and Edit here. An unknown ID is ignored.
            ImGearARTGroupMember markEnvelop = GetMarkById(markId);
            if (markEnvelop != null)
            {
                CheckAccess(ImGearARTAccessRights.Edit, markEnvelop.Mark);
                markEnvelop.CoordinatesType = type;
            }
        }

        /// <include file='XMLdoc.xml' path='docs/MarkSetCoordType/*'/>
        public void MarkSetCoordType(ImGearARTMark mark, ImGearARTCoordinatesType type)
        {
		    // Edit is checked even if the mark is not on the page. The loop does not stop at the
		    // first match.
		    CheckAccess(ImGearARTAccessRights.Edit, mark);
            foreach( ImGearARTGroup group in groups)
                foreach (ImGearARTGroupMember mw in group.list)
                    if (mw.Mark == mark) mw.CoordinatesType = type;
        }
        /// <summary>
        /// Sets the coordinates type for all groups
        /// </summary>
        /// <param name="type">New coordinates type</param>
        public void SetCoordType(ImGearARTCoordinatesType type)
        {
            // Groups makes a page View check. After that, groups without View and marks without
            // Edit are skipped silently, whereas the single-mark overloads throw.
            ImGearARTGroupArray groups = Groups;
            for (int i = 0; i < groups.Count; i++)
            {
                ImGearARTGroup grp = groups[i];
                if (AccessController == null || AccessController.IsAccessAllowed(ImGearARTAccessRights.View, grp))
                {
                    foreach(ImGearARTGroupMember markWrapper in grp.list)
                    {
                        if (AccessController != null)
                            if (!AccessController.IsAccessAllowed(ImGearARTAccessRights.Edit, markWrapper.Mark))
                                continue;
                        markWrapper.CoordinatesType = type;
                    }
                }
            }
        }
        #endregion // markcoordconverttype

        #region MarkRemove (public method)
        /// <include file='XMLdoc.xml' path='docs/RemoveAllMarks/*'/>
		public void RemoveMarks()
		{
			// RemoveAll clears the old groups. InitPage then replaces groups and markList
			// outright, leaving author, title, comments, subject, startIndex, aspect kind and
			// history in place.
			Groups.RemoveAll();
            InitPage();
		}
        /// <include file='XMLdoc.xml' path='docs/RemoveMarks/*'/>
        public void RemoveMarks(ArrayList marks)
        {
            // Each mark goes through MarkRemove with its own Delete check. A denial stops the loop
            // with the earlier marks already removed.
            foreach (ImGearARTMark iM in marks)
                MarkRemove(iM);
        }
        /// <include file='XMLdoc.xml' path='docs/RemoveMarks/*'/>
        public void RemoveMarks(int[] marksIds)
        {
            foreach (int iId in marksIds)
                MarkRemove(iId);
        }
        /// <include file='XMLdoc.xml' path='docs/MarkSelect/*'/>
        public void SelectMarks(bool state)
        {
            // A history group is opened only when selection is recorded and no caller has a group
            // open. A call inside an outer group therefore joins it, and the closing step below
            // uses the same condition.
            bool groupingHistoryWasOn = History.IsGroupingHistoryOn;

            if (History.IsEnabled)
            {
                if (History.IsSelectionRecorded && !groupingHistoryWasOn)
                    History.BeginGroupingHistory();
            }
            foreach (ImGearARTGroup group in Groups)
                foreach (ImGearARTGroupMember markWrapper in group.list)
                {
                    // Only members whose state changes are recorded and raise
                    // MarkSelectionChanged. Apart from the page View check in Groups, no per-mark
                    // access check is made.
                    if (markWrapper.IsSelected != state)
                    {
                        markWrapper.IsSelected = state;
                        if (History.IsEnabled)
                        {
                            if (History.IsSelectionRecorded)
                                History.AddSelect(markWrapper);
                        }
                        OnMarkSelectionChanged(new ImGearARTMarkEventArgs(markWrapper.Mark));
                    }
                }
            if (History.IsEnabled)
            {
                if (History.IsSelectionRecorded && !groupingHistoryWasOn)
                    History.EndGroupingHistory();
            }
        }
        /// <include file='XMLdoc.xml' path='docs/MarkGet/*'/>
        public ImGearARTMark MarkGet(int markId)
		{
            // An unknown ID gives null, not an exception.
            ImGearARTGroupMember markEnvelop = GetMarkById(markId);
            if (markEnvelop != null)
            {
                CheckAccess(ImGearARTAccessRights.View, markEnvelop.Mark);
                return markEnvelop.Mark;
            }
            else return null;
		}
        /// <include file='XMLdoc.xml' path='docs/MarkSelect/*'/>
        public void MarkSelect(int markId, bool state)
        {
            // The mark needs View, checked inside GetMarkById, and Edit. Selecting a mark to the
            // state it already has does nothing.
            ImGearARTGroupMember iM = GetMarkById(markId);
            if (iM != null)
            {
                CheckAccess(ImGearARTAccessRights.Edit, iM.Mark);
                if (iM.IsSelected != state)
                {
                    iM.IsSelected = state;
                    if (History.IsEnabled && History.IsSelectionRecorded)
                        History.AddSelect(iM);
                    OnMarkSelectionChanged(new ImGearARTMarkEventArgs(iM.Mark));
                }
            }
        }
              
        /// <include file='XMLdoc.xml' path='docs/MarkSelect/*'/>
        public void MarkSelect(ImGearARTMark mark, bool state)
        {
            // Edit is checked even when the mark is not on the page.
            CheckAccess(ImGearARTAccessRights.Edit, mark);
            foreach (ImGearARTGroup group in this.Groups)
                foreach (ImGearARTGroupMember markw in group.list)
                    if (markw.Mark == mark)
                    {
                        if (markw.IsSelected != state)
                        {
                            markw.IsSelected = state;
                            if (History.IsEnabled)
                            {
                                if (History.IsSelectionRecorded)
                                    History.AddSelect(markw);
                            }
                            OnMarkSelectionChanged(new ImGearARTMarkEventArgs(mark));
                        }
                    }
         }
        /// <include file='XMLdoc.xml' path='docs/MarkRemove/*'/>
        public void MarkRemove(int markId)
        {
            // Delete is checked only on the matching member, and group.RemoveAt takes it off its
            // group. The mark is then cut loose: no controller and Id -1. Only the first match is
            // removed, and an unknown ID is ignored.
            foreach (ImGearARTGroup group in this.Groups)
            {
                for (int markInd = 0; markInd < group.Count; markInd++)
                {
                    ImGearARTGroupMember markw = (ImGearARTGroupMember)group.list[markInd];
                    if (markw.ID == markId)
                    {
                        CheckAccess(ImGearARTAccessRights.Delete, markw.Mark);
                        ImGearARTMark mark = markw.Mark;
                        group.RemoveAt(markInd);
                        if (mark != null)
                        {
                            mark.AccessController = null;
                            mark.Id = -1;
                        }
                        return; 
                    }
                }
            }
        }
        /// <include file='XMLdoc.xml' path='docs/MarkRemove/*'/>
        public void MarkRemove(ImGearARTMark mark)
        {
            // Works like the ID overload but matches by reference, and Delete is checked before
            // the search even for marks not on the page.
            CheckAccess(ImGearARTAccessRights.Delete, mark);
            foreach (ImGearARTGroup group in groups)
            {
                for (int i = 0; i < group.list.Count; i++)
                {
                    ImGearARTGroupMember markw = (ImGearARTGroupMember)group.list[i];
                    if (markw.Mark == mark)
                    {
                        group.RemoveAt(i);
                        if (mark != null)
                        {
                            mark.AccessController = null;
                            mark.Id = -1;
                        }
                        return;
                    }
                }
            }
        }
        #endregion //MarkRemove
                
        #region Is (mark is valid/selected/etc - public methods)
        /// <include file='XMLdoc.xml' path='docs/MarkIsSelected/*'/>
        public bool MarkIsSelected(ImGearARTMark mark)
        {
            // Makes only a page View check; the mark's own View rights are not asked. A mark not
            // on the page reports false.
            CheckAccess(ImGearARTAccessRights.View);
            foreach (ImGearARTGroup group in Groups)
                foreach (ImGearARTGroupMember iM in group.list)
                    if (iM.Mark == mark) return iM.IsSelected;
            return false;
        }

        /// <include file='XMLdoc.xml' path='docs/MarkIsSelected/*'/>
        public bool MarkIsSelected(int markId)
        {
            CheckAccess(ImGearARTAccessRights.View);
            ImGearARTGroupMember iM = GetMarkById(markId);
            if (iM != null) return iM.IsSelected;
            else return false;
        }
        /// <include file='XMLdoc.xml' path='docs/MarkIsValid/*'/>
        public bool MarkIsValid(int markId)
        {
            // Checks page View here, plus mark View inside GetMarkById on a match, so a hidden
            // mark throws instead of returning false.
            CheckAccess(ImGearARTAccessRights.View);
            return (GetMarkById(markId) != null);
        }
        /// <include file='XMLdoc.xml' path='docs/MarkIsValid/*'/>
        public bool MarkIsValid(ImGearARTMark mark)
        {
            CheckAccess(ImGearARTAccessRights.View);

            return (GetMarkEnvelopByMark(mark) != null);
        }
        #endregion isMarkIsValid
        #region Enumerators
        /// <summary>
        /// Both the non-generic interface and the mark-ID interface yield
        /// ImGearARTMarkIDEnumerator, without the View check the public GetEnumerator makes.
        /// </summary>
        IEnumerator IEnumerable.GetEnumerator()
        {
            return new ImGearARTMarkIDEnumerator(this);
        }

        IImGearARTMarkIDEnumerator IImGearARTMarkIDEnumerable.GetEnumerator()
        {
            return new ImGearARTMarkIDEnumerator(this);
        }

        #region GetEnumerator()
        /// <include file='XMLdoc.xml' path='docs/GetEnumerator/*'/>
		public ImGearARTPageEnumerator GetEnumerator()
		{
            // C# foreach over an ImGearARTPage binds to this public method, so Flip's foreach goes
            // through it and through its View check.
            CheckAccess(ImGearARTAccessRights.View);
            return new ImGearARTPageEnumerator(this);
		}
        
        #endregion //GetEnumerator

        #endregion //Enumerators

        #region Transformations
        
        /// <include file='XMLdoc.xml' path='docs/Rotate/*'/>
        public void Rotate(ImGearPoint center, ImGearRotationValues rotationValue)
        {
            // The history group is opened only when none is open. A whole-page rotation therefore
            // undoes as one unit, or joins the caller's group. Flip and Scale follow the same
            // pattern.
            bool wasGroupingHistoryOn = History.IsGroupingHistoryOn;

            if (!wasGroupingHistoryOn) History.BeginGroupingHistory();
            ImGearARTPageEnumerator aPe = GetEnumerator();
            while (aPe.MoveNext())
                aPe.Current.Rotate(center, rotationValue);
            if (!wasGroupingHistoryOn) History.EndGroupingHistory();
        }

        /// <summary>
        /// Flip all marks
        /// </summary>
        /// <param name="center">Center of flip</param>
        /// <param name="flipMode">Flip mode (vertical/horizontal)</param>
        public void Flip(ImGearPoint center, ImGearFlipModes flipMode)
        {
            bool wasGroupingHistoryOn = History.IsGroupingHistoryOn;

            if (!wasGroupingHistoryOn) History.BeginGroupingHistory();
            foreach (ImGearARTMark mark in this)
                mark.Flip(center, flipMode);
            if (!wasGroupingHistoryOn) History.EndGroupingHistory();
        }

        /// <include file='XMLdoc.xml' path='docs/Scale/*'/>
        public void Scale(double scaleX, double scaleY)
        {
            bool wasGroupingHistoryOn = History.IsGroupingHistoryOn;
            if (!wasGroupingHistoryOn) History.BeginGroupingHistory();

            ImGearARTPageEnumerator aPe = GetEnumerator();
            while (aPe.MoveNext())
                aPe.Current.Scale(scaleX, scaleY);

            if (!wasGroupingHistoryOn) History.EndGroupingHistory();
        }
        #endregion //transformations

        #region ZOrder methods (public)
        /// <include file='XMLdoc.xml' path='docs/MarkBringToFront/*'/>
        public void MarkBringToFront(ImGearARTMark mark)
        {
            CheckAccess(ImGearARTAccessRights.Edit, mark);

            ImGearARTGroupMember markEnvelop = GetMarkEnvelopByMark(mark);
            if (markEnvelop != null)
            {
                // The old order string is built only when z-order is recorded.
                string originalZOrder = (History.IsEnabled && History.IsZOrderRecorded) ? ZOrder : string.Empty;

                // Moving the member to the end of markList puts it on top: order "3,7,5," with
                // mark 3 brought forward becomes "7,5,3,". AddZoChg receives the new order first
                // and the old one second.
                markList.Remove(markEnvelop);
                markList.Add(markEnvelop);
                OnMarkZOrderChanged(new ImGearARTMarkEventArgs(markEnvelop.Mark));

                if (History.IsEnabled && History.IsZOrderRecorded) 
                    History.AddZoChg(ZOrder, originalZOrder);
            }
        }

        /// <include file='XMLdoc.xml' path='docs/MarkBringToFront/*'/>
        public void MarkBringToFront(int markId)
        {
            // This overload checks page Edit first, then mark View inside GetMarkById, then mark
            // Edit.
            CheckAccess(ImGearARTAccessRights.Edit);
            ImGearARTGroupMember markEnvelop = GetMarkById(markId);
            if (markEnvelop != null)
            {
                string originalZOrder = 
                    (History.IsEnabled && History.IsZOrderRecorded) ?ZOrder : string.Empty;
            
                CheckAccess(ImGearARTAccessRights.Edit, markEnvelop.Mark);
                markList.Remove(markEnvelop);
                markList.Add(markEnvelop);
                OnMarkZOrderChanged(new ImGearARTMarkEventArgs(markEnvelop.Mark));

                if (History.IsEnabled && History.IsZOrderRecorded) History.AddZoChg(ZOrder, originalZOrder);       
            }
        }

        /// <include file='XMLdoc.xml' path='docs/MarkSendToBack/*'/>
        public void MarkSendToBack(ImGearARTMark mark)
        {
            // Unlike MarkBringToFront(mark), this overload checks page Edit as well as mark Edit.
            CheckAccess(ImGearARTAccessRights.Edit);
            CheckAccess(ImGearARTAccessRights.Edit, mark);
            
            ImGearARTGroupMember markEnvelop = GetMarkEnvelopByMark(mark);
            if (markEnvelop != null)
            {
                string originalZOrder =
                    (History.IsEnabled && History.IsZOrderRecorded) ? ZOrder : string.Empty;

                // Inserting at index 0 puts the member at the bottom: order "3,7,5," with mark 5
                // sent back becomes "5,3,7,".
                markList.Remove(markEnvelop);
                markList.Insert(0, markEnvelop);
                OnMarkZOrderChanged(new ImGearARTMarkEventArgs(markEnvelop.Mark));

                if (History.IsEnabled && History.IsZOrderRecorded)
                    History.AddZoChg(ZOrder, originalZOrder);
            }
        }

        /// <include file='XMLdoc.xml' path='docs/MarkSendToBack/*'/>
        public void MarkSendToBack(int markId)
        {
            CheckAccess(ImGearARTAccessRights.Edit);
            ImGearARTGroupMember markEnvelop = GetMarkById(markId);
            if (markEnvelop != null)
            {
                string originalZOrder = 
                    (History.IsEnabled && History.IsZOrderRecorded) ? ZOrder : string.Empty;
            
                CheckAccess(ImGearARTAccessRights.Edit, markEnvelop.Mark);
                markList.Remove(markEnvelop);
                markList.Insert(0, markEnvelop);
                OnMarkZOrderChanged(new ImGearARTMarkEventArgs(markEnvelop.Mark));

                if (History.IsEnabled)
                {
                    if (History.IsZOrderRecorded) History.AddZoChg(ZOrder, originalZOrder);
                }
            }
        }
        #endregion //Zorder (public)

        #region Cut/Copy/Paste

        #region Cut/Copy implementation
        static internal void NP_CopyMarksToClipboard(ImGearARTPage markPage)
        {
            // A null page, which NP_CopyMarksToNewPage returns when nothing was copied, leaves the
            // clipboard as it was.
            if (markPage == null) return;
            MemoryStream ms = new MemoryStream();
            // The page is saved in LEGACY form into memory. Its bytes go on the clipboard under
            // the mark-storage format, and the mark count goes under a second format that
            // PasteCount reads.
            ImGearART.SavePage(markPage, ms, 0, ImGearSavingModes.OVERWRITE, ImGearARTSaveType.LEGACY);
            A.VDB mh = A.VDB.VB(ms);
            long resPosition = mh.OB(0, A.RDB.End);
            int len = (int)mh.GB;
            mh.OB(0, A.RDB.Begin);
            byte[] markBuf = mh.LC(len);
            DataFormats.Format frmt = DataFormats.GetFormat(ImGearARTScenario.S_ImageGearClipboardARTMarkStorageType);
            DataFormats.Format countFormat = DataFormats.GetFormat(ImGearARTScenario.S_ImageGearClipboardARTMarkStorageMarkCountType);
            DataObject dO = new DataObject(frmt.Name, markBuf);
            int markCount = markPage.MarkCount;
            dO.SetData(countFormat.Name, (Object)markCount);
            // Clipboard access throws ThreadStateException when it is not on an STA thread; here
            // that becomes an ImGear clipboard error.
            try { Clipboard.SetDataObject(dO); }
            catch (ThreadStateException)
            {
                ImGearException.ThrowError(ImGearErrorCodes.CLIPBOARD_OPERATION_EXCEPTION, 
                    strCanPasteOnlyInStaThread);
            }

        }
        
        static internal ImGearARTPage NP_PasteMarksFromClipboard()
        {
            ImGearARTPage retVal = null;
            IDataObject clpbrdData = Clipboard.GetDataObject();
            // A null data object is reported with the same STA-thread clipboard error.
            if (clpbrdData == null)
                ImGearException.ThrowError(ImGearErrorCodes.CLIPBOARD_OPERATION_EXCEPTION, 
                    strCanPasteOnlyInStaThread);
            
            DataFormats.Format markFormat = DataFormats.GetFormat(ImGearARTScenario.S_ImageGearClipboardARTMarkStorageType);
            DataFormats.Format countFormat = DataFormats.GetFormat(ImGearARTScenario.S_ImageGearClipboardARTMarkStorageMarkCountType);

            byte[] markSerializationBuf = (byte[])clpbrdData.GetData(markFormat.Name);
            // Returns null when the clipboard holds no mark data in that format, and PasteMarks
            // then does nothing.
            if (markSerializationBuf != null)
                retVal = ImGearART.LoadPage(
                    new MemoryStream(markSerializationBuf, false), 0);
            return retVal;
        }

        /// <summary>
        /// Paste marks from one page to another
        /// </summary>
        /// <param name="markPage">Source</param>
        /// <param name="target">Target</param>
        static internal void NP_PasteMarksFromPageToPage(ImGearARTPage target, ImGearARTPage markPage)
        {
            // Each source mark is cloned and added through the public AddMark into the target
            // group of the same name. It passes the target's Create check and gets a new ID from
            // the target's NextFreeId. The source page keeps its own marks.
            IEnumerator groupsEnum = markPage.Groups.GetEnumerator();
            while (groupsEnum.MoveNext())
            {
                ImGearARTGroup tmpgr = (ImGearARTGroup)groupsEnum.Current;
                IEnumerator iEM = tmpgr.list.GetEnumerator();
                while (iEM.MoveNext())
                {
                    ImGearARTGroupMember k = (ImGearARTGroupMember)iEM.Current;
                    int newId = target.AddMark((ImGearARTMark)k.Mark.Clone(),
                        k.CoordinatesType, tmpgr.Name);
                }
            }
        }

        static internal ImGearARTPage NP_CopyGroupToNewPage(ImGearARTGroup group, bool remove)
        {
            ImGearARTPage parentPage = group.ParentPage;
            // Marks are cloned into a new page under the group's name. With remove set, the whole
            // group is then taken off its parent page. An empty group yields null.
            ImGearARTPage targetPage = new ImGearARTPage();
            for (int i = 0; i < group.Count; i++)
            {
                ImGearARTGroupMember markw = group.InternalGet(i);
                targetPage.AddMark((ImGearARTMark)markw.Mark.Clone(), markw.CoordinatesType, group.Name);
            }
            if (remove) parentPage.Groups.Remove(group);            
            return targetPage.MarkCount > 0 ? targetPage : null;
        }
        static internal ImGearARTPage NP_CopyMarksToNewPage(ImGearARTPage page,
            ArrayList marks, bool remove)
        {
            // Marks FindMark does not find are skipped. Found ones keep their group name and
            // coordinate type in the new page.
            ImGearARTPage targetPage = new ImGearARTPage();
            IEnumerator enumM = marks.GetEnumerator();
            while(enumM.MoveNext())
            {
                ImGearARTMark tmp_mark = (ImGearARTMark)enumM.Current;
                string groupName = "";
                ImGearARTGroupMember markw = page.FindMark(tmp_mark, ref groupName);
                if (markw != null)
                    targetPage.AddMark((ImGearARTMark)markw.Mark.Clone(), markw.CoordinatesType, groupName);
            }
            // Removal runs only after every copy is made. A Delete denial therefore leaves the
            // copy page built but never placed on the clipboard, with earlier marks already
            // removed.
            if (remove)
            {
                enumM = marks.GetEnumerator();
                while (enumM.MoveNext())
                {
                    ImGearARTMark tmp_mark = (ImGearARTMark)enumM.Current;
                    page.MarkRemove(tmp_mark);
                }
            }
            return targetPage.MarkCount > 0 ? targetPage : null;
        }

        static internal ImGearARTPage NP_CopyMarksToNewPage(ImGearARTPage page, int[] marks, bool remove)
        {
            ImGearARTPage targetPage = new ImGearARTPage();
            foreach (int id in marks)
            {
                string groupName = "";
                // The ID version works the same way. FindMark's View check applies to each ID
                // found, and unknown IDs are skipped.
                ImGearARTGroupMember markw = page.FindMark(id, ref groupName);
                if (markw != null)
                    targetPage.AddMark((ImGearARTMark)markw.Mark.Clone(), markw.CoordinatesType, groupName);
            }

            if (remove)
            {
                foreach (int id in marks)
                {
                    page.MarkRemove(id);
                }
            }
            return targetPage.MarkCount > 0 ? targetPage : null;
        }
        #endregion //Cut/Copy implementation

        #region Cut/Copy
        /// <include file='XMLdoc.xml' path='docs/MarkCopy/*'/>
        public void MarkCopy(ImGearARTMark mark)
        {
            // The single-mark copy checks View on the mark first. The ID overload relies on
            // FindMark's check instead.
            CheckAccess(ImGearARTAccessRights.View, mark);

            ArrayList selectedMarksIdsList = new ArrayList();
            int markIdxToCopy = selectedMarksIdsList.Add(mark);

            ImGearARTPage targetPage = NP_CopyMarksToNewPage(this, selectedMarksIdsList, false);
            NP_CopyMarksToClipboard(targetPage);
        }
        /// <include file='XMLdoc.xml' path='docs/MarkCopy/*'/>
        public void MarkCopy(int markId)
        {
            int[] ids = new int[1];
            ids[0] = markId;
            ImGearARTPage targetPage = NP_CopyMarksToNewPage(this, ids, false);
            NP_CopyMarksToClipboard(targetPage);
        }
        /// <include file='XMLdoc.xml' path='docs/MarkCut/*'/>
        public void MarkCut(ImGearARTMark mark)
        {
            // Cut is a copy followed by removal. The mark must pass Delete in MarkRemove before
            // the clipboard is written.
            ArrayList selectedMarksIdsList = new ArrayList();
            int markIdxToCopy = selectedMarksIdsList.Add(mark);
            ImGearARTPage targetPage = NP_CopyMarksToNewPage(this, selectedMarksIdsList, true);
            NP_CopyMarksToClipboard(targetPage);
        }
        /// <include file='XMLdoc.xml' path='docs/MarkCut/*'/>
        public void MarkCut(int markId)
        {
            int[] ids = new int[1];
            ids[0] = markId;
            ImGearARTPage targetPage = NP_CopyMarksToNewPage(this, ids, true);
            NP_CopyMarksToClipboard(targetPage);
        }
        /// <include file='XMLdoc.xml' path='docs/CopyMarks/*'/>
        public void CopyMarks(ArrayList marks)
        {
            ImGearARTPage targetPage = NP_CopyMarksToNewPage(this, marks, false);
            NP_CopyMarksToClipboard(targetPage);
        }
        /// <include file='XMLdoc.xml' path='docs/CopyMarks/*'/>
        public void CopyMarks(int[]marksIds)
        {
            ImGearARTPage targetPage = NP_CopyMarksToNewPage(this, marksIds, false);
            NP_CopyMarksToClipboard(targetPage);
        }
        /// <include file='XMLdoc.xml' path='docs/CutMarks/*'/>
        public void CutMarks(ArrayList marks)
        {
            ImGearARTPage targetPage = NP_CopyMarksToNewPage(this, marks, true);
            NP_CopyMarksToClipboard(targetPage);
        }
        /// <include file='XMLdoc.xml' path='docs/CutMarks/*'/>
        public void CutMarks(int[]markIds)
        {
            ImGearARTPage targetPage = NP_CopyMarksToNewPage(this, markIds, true);
            NP_CopyMarksToClipboard(targetPage);
        }
        #endregion //Cut/Copy (public)

        #region Paste
        /// <include file='XMLdoc.xml' path='docs/PasteMarks/*'/>
        public void PasteMarks()
        {
            // Nothing is pasted when the clipboard has no mark data.
            ImGearARTPage targetPage = NP_PasteMarksFromClipboard();
            if (targetPage != null) NP_PasteMarksFromPageToPage(this, targetPage);
        }
        #endregion //Paste

        #region Paste count
        /// <include file='XMLdoc.xml' path='docs/properties/PasteCount/*'/>
        public int PasteCount
        {
            get
            {
                // Returns 0 when the clipboard holds no count entry. A null data object raises the
                // clipboard error instead.
                int retVal=0;
                IDataObject clpbrdData = Clipboard.GetDataObject();
                if (clpbrdData != null)
                {
                    DataFormats.Format countFormat = DataFormats.GetFormat(ImGearARTScenario.S_ImageGearClipboardARTMarkStorageMarkCountType);
                    Object objMarkCount = clpbrdData.GetData(countFormat.Name);
                    if (objMarkCount != null) retVal = (int)objMarkCount;
                    return retVal;
                }
                ImGearException.ThrowError(ImGearErrorCodes.CLIPBOARD_OPERATION_EXCEPTION, 
                    strCanPasteOnlyInStaThread);
                return retVal;
            }
        }
        #endregion //Paste count
        #endregion //Cut/Copy/Paste

        #region Bounds
        /// <summary>
        /// Get page Bounds (non-scrolled)
        /// </summary>
        /// <param name="page">Current image page</param>
        /// <param name="pageView">Current image view</param>
        /// <returns>Page bounds</returns>
        internal ImGearRectangle GetPageBounds(ImGearPage page, IImGearScrollableView pageView)
        {
            // Checks sources in order: the page's own Bounds, read through its View-checked
            // getter; then the whole image, where an 800x600 DIB gives (0,0)-(799,599) with
            // inclusive right and bottom; then the view's client rectangle. With none of these, a
            // default-constructed ImGearRectangle is returned.
            ImGearRectangle retVal = new ImGearRectangle();
            if(Bounds != null)
                retVal.CopyFrom(Bounds);
            else if (page != null)
            {
                retVal.Left = 0;
                retVal.Top = 0;
                retVal.Right = page.DIB.Width - 1;
                retVal.Bottom = page.DIB.Height - 1;
            }
            else if (pageView != null)
                retVal = pageView.ClientRectangle;

            return retVal;
        }
        /// <summary>Specifies the area used for normalization</summary>
        /// <remarks>Setting a new value causes the History method which record the changes to be called</remarks>
        public IImGearRectangle Bounds
        {
            get { CheckAccess(ImGearARTAccessRights.View); return bounds; }
            set
            {
                if (bounds != value)// we need this comparison because we not should call Record method if values are equal
                {
                    // The comparison is by reference through the interface, so an equal rectangle
                    // in another object still counts as a change. Edit is checked only once a
                    // change is seen.
                    CheckAccess(ImGearARTAccessRights.Edit);
                    IImGearRectangle originalBounds = Bounds;
                    // A new ImGearRectangle built from the value is stored, not the caller's
                    // object. History receives the caller's value as the new state.
                    bounds = new ImGearRectangle(value);
                    if (History.IsEnabled)
                        History.AddPageZoomChg(this, propertyBounds, originalBounds, value);
                    OnPropertyChanged(propertyBounds);
                }
            }
        }
        internal IImGearRectangle BoundsNoAccessCheck
        {
            get { return bounds; }
            set
            {
                if (bounds != value)// we need this comparison because we not should call Record method if values are equal
                {
                    IImGearRectangle originalBounds = bounds;
                    bounds = new ImGearRectangle(value);
                    if (History.IsEnabled)
                        History.AddPageZoomChg(this, propertyBoundsNoAccessCheck, originalBounds, value);
                    // Raises the same notification name as the public setter, although History
                    // records it under its own name.
                    OnPropertyChanged(propertyBounds);
                }
            }
        }
        #endregion //Bounds

        #region Orientation (for normalization)
        /// <include file='XMLdoc.xml' path='docs/NormalizationOrientation/*'/>
        public IImGearOrientation Orientation
        {
            get { CheckAccess(ImGearARTAccessRights.View); return orientation; }
            set
            {
                CheckAccess(ImGearARTAccessRights.Edit);
                if (orientation.Value != value.Value)// we need this comparison because we not call Record method if values are equal
                {
                    IImGearOrientation originalOrientation = Orientation;
                    // Orientations are compared by Value, and a new ImGearOrientation is stored
                    // instead of the caller's object.
                    orientation = new ImGearOrientation(value.Value);
                    if (History.IsEnabled)
                        History.AddPageZoomChg(this, strOrientation, originalOrientation, value);
                    OnPropertyChanged(strOrientation);
                }
            }
        }
        internal IImGearOrientation OrientationNoCheckAccess
        {
            get { return orientation; }
            set
            {
                if (orientation.Value != value.Value)// we need this comparison because we not call Record method if values are equal
                {
                    IImGearOrientation originalOrientation = orientation;
                    orientation = new ImGearOrientation(value.Value);
                    if (History.IsEnabled)
                        History.AddPageZoomChg(this, propertyOrientation, originalOrientation, value);
                    OnPropertyChanged(strOrientation);
                }
            }
        }
        #endregion //Orientation

        #region Internal event raisers

        /// <summary>
        /// Raising MarkAdded event
        /// </summary>
        /// <param name="e">ImGearARTMarkEventArgs class instance</param>
        /// <remarks>Mark property is filled by last added mark</remarks>
        protected void OnMarkAdded(ImGearARTMarkEventArgs e)
        {
            // Each raiser marks the page dirty through the unchecked setter before notifying, so
            // the flag is set even when there are no subscribers.
            MarksChangedNoAccessCheck = true;
            if (MarkAdded != null)
                MarkAdded(this, e);
        }
        
        /// <summary>
        /// The internal overloads only wrap the mark in event arguments for the protected raisers.
        /// </summary>
        internal void OnMarkAdded(ImGearARTMark markAdded)
        {
            OnMarkAdded(new ImGearARTMarkEventArgs(markAdded));
        }

        protected void OnMarkZOrderChanged(ImGearARTMarkEventArgs e)
        {
            MarksChangedNoAccessCheck = true;
            if (MarkZOrderChanged != null)
                MarkZOrderChanged(this, e);
        }
        internal void OnMarkZOrderChanged(ImGearARTMark markZOrderChanged)
        {
            OnMarkZOrderChanged(new ImGearARTMarkEventArgs(markZOrderChanged));
        }


        protected void OnMarkRemoved(ImGearARTMarkEventArgs e)
        {
            MarksChangedNoAccessCheck = true;
            if (MarkRemoved != null)
                MarkRemoved(this, e);
        }
        internal void OnMarkRemove(ImGearARTMark markRemoved)
        {
            OnMarkRemoved(new ImGearARTMarkEventArgs(markRemoved));
        }

        protected void OnMarkSelectionChanged(ImGearARTMarkEventArgs e)
        {
            MarksChangedNoAccessCheck = true;
            if (MarkSelectionChanged != null)
                MarkSelectionChanged(this, e);
        }

        internal void OnMarkSelectionChanged(ImGearARTMark markChanged)
        {
            OnMarkSelectionChanged(new ImGearARTMarkEventArgs(markChanged));
        }

        protected void OnMarkChanged(ImGearARTMarkEventArgs e)
        {
            MarksChangedNoAccessCheck = true;
            if (MarkChanged != null)
                MarkChanged(this, e);
        }

        #endregion //internal event raisers

        #region Security

        private void CheckAccess(ImGearARTAccessRights accessKind)
        {
            // With no controller, every action is allowed. The page overload names the page as
            // both source and target of a denial; the mark overload names the mark as the target.
            if (accessController != null)
                if(!accessController.IsAccessAllowed(accessKind))
                    throw new ImGearARTAccessDeniedException(accessKind, this, this);
        }
        private void CheckAccess(ImGearARTAccessRights accessKind, ImGearARTMark mark)
        {
            if (accessController != null)
                if (!accessController.IsAccessAllowed(accessKind, mark))
                    throw new ImGearARTAccessDeniedException(accessKind, this, mark);
        }

        #endregion Security
        #endregion //page impl
    }
    #endregion
}
