/*
 * Keeps the annotation marks of one page. Each mark is wrapped in a SelectionItem that carries an
 * integer id, a Visibility and a selected flag. Each entry is stored both in a group of the group
 * collection and in the ordered list itemSet. Public calls check access through the optional
 * GuardedNode owner, and most edits are written to the HistoryManager when it is enabled, either
 * by the setters here or by the mark event handlers that Attach subscribes. Marks get a fresh id
 * from NextId and are found by id or by reference with linear scans over all groups; they can be
 * reordered within itemSet or removed from their group. Changes go out through five handler lists
 * whose Raise methods also set the dirty flag, and the bulk edits wrap their per-mark calls in a
 * history session.
 */
using AnnotationCollections;
using Annotations.Attributes;
using AnnotationMarks;
using AnnotationModels;
using App.ByteConversion;
using HistoryActions;
using ImageGear.ART.XML;
using ImageGear.Core;
using Palettes;
using Resources;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Threading;
using AccessFlags = Annotations.Attributes.AccessFlags;

namespace Annotations
{
    /// <summary>
    /// Implements IPixelSource and the untyped IEnumerable by handing out an ObjectEnumerator.
    /// Typed enumeration goes through the public GetEnumerator, which returns an ItemCursor2 and
    /// needs read access.
    /// </summary>
    internal class PageCollection : NotifyBase, IPixelSource, IEnumerable
    {
        /// <summary>
        /// Source of truth for lookups, counts and removal: FindById, FindByItem, ItemCount and the
        /// Remove methods all walk these groups. Reset replaces this collection with a new empty
        /// one.
        /// </summary>
        internal AnnotationGroupCollection groups;

        /// <summary>
        /// Ordered list of the same entries as the groups. InsertNamed and InsertIntoGroup append
        /// to it. InsertFirst and RemoveItem rearrange it, BuildIdList writes it out in this order,
        /// and SetActiveGroup walks it.
        /// </summary>
        internal ItemList itemSet = new ItemList();

        internal ImGearARTPageXML xmlPage;

        /// <summary>
        /// Set to true by every Raise method and cleared by Reset. SetIsDirty writes it directly,
        /// with no history record.
        /// </summary>
        private bool isDirty;

        private string name;

        private string author;

        private string subject;

        private string description;

        /// <summary>
        /// Starts at SortOrder.AscendingAlt. Reset does not touch it, so it keeps its value through
        /// ClearAll.
        /// </summary>
        private SortOrder activeGroup = SortOrder.AscendingAlt;

        private ImGearRasterPage rasterPage;

        /// <summary>
        /// Access guard for the whole page. While it is null every CheckAccess call passes, and
        /// SetStateForAll updates every entry.
        /// </summary>
        private GuardedNode owner;

        /// <summary>
        /// Created once in the constructor and never replaced, so the same history manager outlives
        /// ClearAll and Reset.
        /// </summary>
        private HistoryManager changeTracker;

        /// <summary>
        /// Returned live by both Attributes() and Metadata(), so changes made through the returned
        /// dictionary are neither recorded nor announced.
        /// </summary>
        private Dictionary<string, string> attributes = new Dictionary<string, string>();

        private IImGearResolution resolution;

        private CloneableRecord session;

        private MutableRectangle rectangle;

        private ImageOrientation orientation;

        /// <summary>
        /// Last id handed out by NextId. It starts at -1 so the first id is 0 when that id is free.
        /// Reset does not restore it, so ids keep rising after ClearAll.
        /// </summary>
        private int currentIndex = -1;

        /// <summary>
        /// First of five independent handler lists. Each has its own lock-free Add/Remove pair
        /// below and a Raise method that marks the page dirty before calling the handlers.
        /// </summary>
        private ReferenceChangedHandler contentChanged;

        private ReferenceChangedHandler structureChanged;

        private ReferenceChangedHandler invalidated;

        private ReferenceChangedHandler itemModified;

        private ReferenceChangedHandler itemRemoved;

        /// <summary>
        /// Reset builds the empty group collection, the empty list and the TOP_LEFT orientation;
        /// only then is the history manager created for this instance.
        /// </summary>
        public PageCollection()
        {
            Reset();
            changeTracker = new HistoryManager(this);
        }

        /// <summary>
        /// Swaps in new empty group and list objects rather than clearing the old ones, so anyone
        /// still holding the old objects keeps them as they were. It also resets orientation to
        /// TOP_LEFT, drops the rectangle and clears the dirty flag. Name, author, subject,
        /// description, owner, attributes, activeGroup, currentIndex and history are all left
        /// unchanged.
        /// </summary>
        internal void Reset()
        {
            groups = new AnnotationGroupCollection(this);
            itemSet = new ItemList();
            orientation = new ImageOrientation(ImGearOrientationModes.TOP_LEFT);
            rectangle = null;
            isDirty = false;
        }

        /// <summary>
        /// Applies the encrypted marks to the given page. Every mark of kind Encryption is taken in
        /// cursor order and applied with ApplyToPage unless its bounds intersect a mark already
        /// applied. With overlapping marks A then B, only A is applied. A third mark C that
        /// overlaps B but not A is still applied, because B never entered the applied list.
        /// </summary>
        public void AddPage(ImGearPage page)
        {
            // Read access on the page is checked first, so a refused caller throws even when page
            // is null. A null page then returns without doing anything.
            CheckAccess(AccessFlags.ReadAccess());
            if (page == null)
            {
                return;
            }
            // Holds only the marks actually written to the page; a later mark is tested against
            // these bounds and not against marks that were skipped.
            ArrayList applied = new ArrayList();
            ItemCursor2 cursor = GetEnumerator();
            try
            {
                while (cursor.AdvanceToNext())
                {
                    Mark mark = cursor.CurrentItem;
                    // Marks of any other kind are passed over and do not take part in the overlap
                    // test.
                    if (mark.GetKind() == ConversionCode.Encryption)
                    {
                        EncryptedAnnotation encrypted = (EncryptedAnnotation)mark;
                        bool overlaps = false;
                        // Linear scan: with n encrypted marks the intersection tests grow roughly
                        // as n squared.
                        foreach (EncryptedAnnotation other in applied)
                        {
                            ImGearRectangle bounds = other.GetBounds();
                            if (bounds.Intersect((IImGearRectangle)encrypted.GetBounds()))
                            {
                                overlaps = true;
                                break;
                            }
                        }
                        if (!overlaps)
                        {
                            encrypted.ApplyToPage(page);
                            applied.Add(encrypted);
                        }
                    }
                }
            }
            finally
            {
                // Disposes the cursor if it implements IDisposable, the same cleanup a foreach
                // loop would do, and it also runs when ApplyToPage throws.
                IDisposable disposable = cursor as IDisposable;
                if (disposable != null)
                {
                    disposable.Dispose();
                }
            }
        }

        /// <summary>
        /// Adds the entry to the group named groupName, creating that group through
        /// GetOrCreateGroup if needed, and appends it to the end of itemSet. Returns the id already
        /// stored in the entry. No access check, history record or event happens here; AddItemNamed
        /// does the checks before calling it.
        /// </summary>
        internal int InsertNamed(SelectionItem entry, string groupName)
        {
            groups.GetOrCreateGroup(groupName).AddItem(entry);
            itemSet.Add(entry);
            return entry.index;
        }

        /// <summary>
        /// Same as InsertNamed but picks the group by position. What happens for an index outside
        /// the collection is up to GetGroupAt.
        /// </summary>
        private int InsertIntoGroup(SelectionItem entry, int groupIndex)
        {
            groups.GetGroupAt(groupIndex).AddItem(entry);
            itemSet.Add(entry);
            return entry.index;
        }

        /// <summary>
        /// Subscribes this page to a mark's events. First come the five common ones
        /// (PropertyChanged, attribute, position, rotation, flip), then three more chosen by
        /// GetKind for the point-based kinds. Kinds not listed in the switch get only the common
        /// handlers. The handlers raise itemRemoved and feed the change tracker, so changes on a
        /// mark that was never attached produce neither from this class.
        /// </summary>
        internal void Attach(SelectionItem entry)
        {
            entry.item.PropertyChanged += OnMarkPropertyChanged;
            entry.item.AddAttributeChanged(new GroupChangedHandler(OnAttributeChanged));
            entry.item.AddPositionChanged(new ItemChangedHandler(OnPositionChanged));
            entry.item.AddRotated(new IndexChangedHandler(OnRotated));
            entry.item.AddFlipped(new KeyChangedHandler(OnFlipped));
            // Each kind is cast to its own class and uses its own event names: Polygon uses
            // Changing and Reshaped, FilledPolygon uses Refreshed and StyleChanged, and PolyRuler
            // uses Transformed. Any change here must be mirrored case for case in Detach.
            switch (entry.item.GetKind())
            {
                case ConversionCode.Curve:
                    ((CurveMark)entry.item).AddChanged(new CallbackHandler(OnMarkChanged));
                    ((CurveMark)entry.item).AddMoved(new CallbackHandler(OnPointChanged));
                    ((CurveMark)entry.item).AddPointsChanged(new ReferenceChangedHandler(OnPointsReplaced));
                    return;
                case ConversionCode.Polyline:
                    ((FilledPolygonAnnotation)entry.item).AddChanged(new CallbackHandler(OnMarkChanged));
                    ((FilledPolygonAnnotation)entry.item).AddMoved(new CallbackHandler(OnPointChanged));
                    ((FilledPolygonAnnotation)entry.item).AddPointsChanged(new ReferenceChangedHandler(OnPointsReplaced));
                    return;
                case ConversionCode.Polygon:
                    ((PolygonAnnotation)entry.item).AddChanged(new CallbackHandler(OnMarkChanged));
                    ((PolygonAnnotation)entry.item).AddChanging(new CallbackHandler(OnPointChanged));
                    ((PolygonAnnotation)entry.item).AddReshaped(new ReferenceChangedHandler(OnPointsReplaced));
                    return;
                case ConversionCode.Freehand:
                    ((FreehandAnnotation)entry.item).AddChanged(new CallbackHandler(OnMarkChanged));
                    ((FreehandAnnotation)entry.item).AddMoved(new CallbackHandler(OnPointChanged));
                    ((FreehandAnnotation)entry.item).AddPointsChanged(new ReferenceChangedHandler(OnPointsReplaced));
                    return;
                case ConversionCode.FilledPolygon:
                    ((PolygonElement)entry.item).AddChanged(new CallbackHandler(OnMarkChanged));
                    ((PolygonElement)entry.item).AddRefreshed(new CallbackHandler(OnPointChanged));
                    ((PolygonElement)entry.item).AddStyleChanged(new ReferenceChangedHandler(OnPointsReplaced));
                    return;
                case ConversionCode.Protractor:
                    ((PolygonData)entry.item).AddChanged(new CallbackHandler(OnMarkChanged));
                    ((PolygonData)entry.item).AddMoved(new CallbackHandler(OnPointChanged));
                    ((PolygonData)entry.item).AddPointsChanged(new ReferenceChangedHandler(OnPointsReplaced));
                    return;
                case ConversionCode.PolyRuler:
                    ((PolyRulerAnnotation)entry.item).AddChanged(new CallbackHandler(OnMarkChanged));
                    ((PolyRulerAnnotation)entry.item).AddMoved(new CallbackHandler(OnPointChanged));
                    ((PolyRulerAnnotation)entry.item).AddTransformed(new ReferenceChangedHandler(OnPointsReplaced));
                    return;
            }
        }

        /// <summary>
        /// Mirror of Attach. It builds new delegate instances for removal; this works because .NET
        /// delegate equality compares target and method, so each one matches the handler Attach
        /// added for this page.
        /// </summary>
        internal void Detach(SelectionItem entry)
        {
            entry.item.PropertyChanged -= OnMarkPropertyChanged;
            entry.item.RemoveAttributeChanged(new GroupChangedHandler(OnAttributeChanged));
            entry.item.RemovePositionChanged(new ItemChangedHandler(OnPositionChanged));
            entry.item.RemoveRotated(new IndexChangedHandler(OnRotated));
            entry.item.RemoveFlipped(new KeyChangedHandler(OnFlipped));
            switch (entry.item.GetKind())
            {
                case ConversionCode.Curve:
                    ((CurveMark)entry.item).RemoveChanged(new CallbackHandler(OnMarkChanged));
                    ((CurveMark)entry.item).RemoveMoved(new CallbackHandler(OnPointChanged));
                    ((CurveMark)entry.item).RemovePointsChanged(new ReferenceChangedHandler(OnPointsReplaced));
                    return;
                case ConversionCode.Polyline:
                    ((FilledPolygonAnnotation)entry.item).RemoveChanged(new CallbackHandler(OnMarkChanged));
                    ((FilledPolygonAnnotation)entry.item).RemoveMoved(new CallbackHandler(OnPointChanged));
                    ((FilledPolygonAnnotation)entry.item).RemovePointsChanged(new ReferenceChangedHandler(OnPointsReplaced));
                    return;
                case ConversionCode.Polygon:
                    ((PolygonAnnotation)entry.item).RemoveChanged(new CallbackHandler(OnMarkChanged));
                    ((PolygonAnnotation)entry.item).RemoveChanging(new CallbackHandler(OnPointChanged));
                    ((PolygonAnnotation)entry.item).RemoveReshaped(new ReferenceChangedHandler(OnPointsReplaced));
                    return;
                case ConversionCode.Freehand:
                    ((FreehandAnnotation)entry.item).RemoveChanged(new CallbackHandler(OnMarkChanged));
                    ((FreehandAnnotation)entry.item).RemoveMoved(new CallbackHandler(OnPointChanged));
                    ((FreehandAnnotation)entry.item).RemovePointsChanged(new ReferenceChangedHandler(OnPointsReplaced));
                    return;
                case ConversionCode.FilledPolygon:
                    ((PolygonElement)entry.item).RemoveChanged(new CallbackHandler(OnMarkChanged));
                    ((PolygonElement)entry.item).RemoveRefreshed(new CallbackHandler(OnPointChanged));
                    ((PolygonElement)entry.item).RemoveStyleChanged(new ReferenceChangedHandler(OnPointsReplaced));
                    return;
                case ConversionCode.Protractor:
                    ((PolygonData)entry.item).RemoveChanged(new CallbackHandler(OnMarkChanged));
                    ((PolygonData)entry.item).RemoveMoved(new CallbackHandler(OnPointChanged));
                    ((PolygonData)entry.item).RemovePointsChanged(new ReferenceChangedHandler(OnPointsReplaced));
                    return;
                case ConversionCode.PolyRuler:
                    ((PolyRulerAnnotation)entry.item).RemoveChanged(new CallbackHandler(OnMarkChanged));
                    ((PolyRulerAnnotation)entry.item).RemoveMoved(new CallbackHandler(OnPointChanged));
                    ((PolyRulerAnnotation)entry.item).RemoveTransformed(new ReferenceChangedHandler(OnPointsReplaced));
                    return;
            }
        }

        /// <summary>
        /// Handles the per-point event of point-based marks. It copies the event's payload into a
        /// fresh PayloadEventArgs and raises itemRemoved with it, which also sets the dirty flag.
        /// History is written only when the args are IndexedPointEventArgs and tracking is enabled;
        /// the record holds the payloads and the first point. Senders that are not marks are
        /// ignored entirely.
        /// </summary>
        private void OnPointChanged(object sender, PointEventArgs e)
        {
            if (sender is Mark)
            {
                PayloadEventArgs args = new PayloadEventArgs(((PayloadEventArgs)e).Payload);
                RaiseItemRemoved(args);
                IndexedPointEventArgs indexed = e as IndexedPointEventArgs;
                if (indexed != null && ChangeTracker().IsEnabled)
                {
                    ChangeTracker().Record(((PayloadEventArgs)indexed).Payload, indexed.Payload, indexed.FirstPoint, ((PointEventArgs)indexed).Payload);
                }
            }
        }

        /// <summary>
        /// Uses the sender mark, not the args, as the event payload. The history record takes its
        /// two values from the args.
        /// </summary>
        private void OnMarkChanged(object sender, PointEventArgs e)
        {
            if (sender is Mark)
            {
                PayloadEventArgs args = new PayloadEventArgs((Mark)sender);
                RaiseItemRemoved(args);
                if (ChangeTracker().IsEnabled)
                {
                    ChangeTracker().Record(((PayloadEventArgs)e).Payload, e.Payload);
                }
            }
        }

        /// <summary>
        /// Forwards the received args unchanged to itemRemoved, without checking that the sender is
        /// a mark. It then records the new point array when the args are PointArrayEventArgs and
        /// tracking is on.
        /// </summary>
        private void OnPointsReplaced(object sender, PayloadEventArgs e)
        {
            RaiseItemRemoved(e);
            PointArrayEventArgs arrayArgs = e as PointArrayEventArgs;
            if (arrayArgs != null && ChangeTracker().IsEnabled)
            {
                ChangeTracker().Record(((PayloadEventArgs)arrayArgs).Payload, arrayArgs.Payload, arrayArgs.Points);
            }
        }

        /// <summary>
        /// Any PropertyChanged from an attached mark raises itemRemoved with that mark and makes
        /// the page dirty. Nothing is recorded here; attribute history comes from
        /// OnAttributeChanged.
        /// </summary>
        private void OnMarkPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (sender is Mark)
            {
                PayloadEventArgs args = new PayloadEventArgs((Mark)sender);
                RaiseItemRemoved(args);
            }
        }

        /// <summary>
        /// This handler and the position, rotation and flip handlers below only write history, and
        /// only when tracking is enabled. They raise no page event and leave the dirty flag alone.
        /// </summary>
        private void OnAttributeChanged(object sender, PropertyChangeArgs e)
        {
            Mark mark = sender as Mark;
            if (mark != null && ChangeTracker().IsEnabled)
            {
                ChangeTracker().Record(mark, e.PropertyName, e.Key, e.Value);
            }
        }

        private void OnPositionChanged(object sender, GridPositionArgs e)
        {
            Mark mark = sender as Mark;
            if (mark != null && ChangeTracker().IsEnabled)
            {
                ChangeTracker().Record(mark, e.Column, e.Row);
            }
        }

        private void OnRotated(object sender, PointRotationArgs e)
        {
            Mark mark = sender as Mark;
            if (mark != null && ChangeTracker().IsEnabled)
            {
                ChangeTracker().Record(mark, e.Point, e.Rotation);
            }
        }

        private void OnFlipped(object sender, PointFlipArgs e)
        {
            Mark mark = sender as Mark;
            if (mark != null && ChangeTracker().IsEnabled)
            {
                ChangeTracker().Record(mark, e.Point, e.FlipMode);
            }
        }

        /// <summary>
        /// Advances currentIndex until FindById finds no entry with that id, and returns it.
        /// Example: currentIndex is -1 and entries with ids 0 and 1 exist; the loop tries 0, then
        /// 1, then returns 2 and leaves currentIndex at 2. FindById checks read access on each
        /// entry it scans, so this can throw AccessDeniedException when the owner refuses a mark.
        /// </summary>
        internal int NextId()
        {
            do
            {
                currentIndex++;
            }
            while (FindById(currentIndex) != null);
            return currentIndex;
        }

        /// <summary>
        /// Returns the last id handed out, which is not a count of entries.
        /// </summary>
        [SpecialName]
        public virtual int GetIndex()
        {
            CheckAccess(AccessFlags.ReadAccess());
            return currentIndex;
        }

        /// <summary>
        /// Moves the id counter. NextId then continues from the new value and still skips ids in
        /// use. GetIndex is used for the old value, so read access is needed as well as edit
        /// access. An equal value causes no record and no PropertyChanged.
        /// </summary>
        [SpecialName]
        public virtual void SetIndex(int value)
        {
            CheckAccess(AccessFlags.EditAccess());
            if (currentIndex != value)
            {
                int oldValue = GetIndex();
                currentIndex = value;
                if (ChangeTracker().IsEnabled)
                {
                    ChangeTracker().Record(this, ResourceStrings.IndexKey(), oldValue, value);
                }
                RaisePropertyChanged(ResourceStrings.IndexKey());
            }
        }

        /// <summary>
        /// Scans the groups in order for the entry with this id. It returns the entry and writes
        /// its group's name into groupName. Read access is checked only on the matching mark. On no
        /// match it returns null and leaves groupName as the caller passed it.
        /// </summary>
        internal SelectionItem LoadPage(int id, ref string groupName)
        {
            foreach (AnnotationGroup group in groups.groups)
            {
                foreach (SelectionItem entry in group.items)
                {
                    if (entry.index == id)
                    {
                        CheckAccess(AccessFlags.ReadAccess(), entry.item);
                        groupName = group.GetName();
                        return entry;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Unlike LoadPage, read access is checked on every entry visited before the comparison. A
        /// refused mark earlier in the scan therefore throws even when it is not the one sought.
        /// Returns the first match in group order, or null.
        /// </summary>
        internal SelectionItem FindById(int id)
        {
            foreach (AnnotationGroup group in groups.groups)
            {
                foreach (SelectionItem entry in group.items)
                {
                    CheckAccess(AccessFlags.ReadAccess(), entry.item);
                    if (entry.index == id)
                    {
                        return entry;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Same as LoadPage but matches the mark by reference.
        /// </summary>
        internal SelectionItem LoadPageByItem(Mark mark, ref string groupName)
        {
            foreach (AnnotationGroup group in groups.groups)
            {
                foreach (SelectionItem entry in group.items)
                {
                    if (entry.item == mark)
                    {
                        CheckAccess(AccessFlags.ReadAccess(), entry.item);
                        groupName = group.GetName();
                        return entry;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Reference match with the same per-entry access check as FindById. Used by ContainsItem,
        /// RemoveItem and InsertFirst.
        /// </summary>
        internal SelectionItem FindByItem(Mark mark)
        {
            foreach (AnnotationGroup group in groups.groups)
            {
                foreach (SelectionItem entry in group.items)
                {
                    CheckAccess(AccessFlags.ReadAccess(), entry.item);
                    if (entry.item == mark)
                    {
                        return entry;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Read-checked getter. The Read...Internal and ...Silently pairs below skip all access
        /// checks but still write history, under a key of their own.
        /// </summary>
        [SpecialName]
        public string Name()
        {
            CheckAccess(AccessFlags.ReadAccess());
            return name;
        }

        /// <summary>
        /// Records the old and new value even when they are equal, and raises no PropertyChanged,
        /// unlike SetIndex. The old value comes from Name(), so read access is needed along with
        /// edit access.
        /// </summary>
        [SpecialName]
        public void SetName(string value)
        {
            CheckAccess(AccessFlags.EditAccess());
            string oldValue = Name();
            name = value;
            if (ChangeTracker().IsEnabled)
            {
                ChangeTracker().Record(this, ResourceStrings.NameKey(), oldValue, value);
            }
        }

        [SpecialName]
        internal string ReadNameInternal()
        {
            return name;
        }

        /// <summary>
        /// No access check. The change is recorded under NameSilentKey, so these records stay apart
        /// from those made by SetName.
        /// </summary>
        [SpecialName]
        internal void SetNameSilently(string value)
        {
            string oldValue = name;
            name = value;
            if (ChangeTracker().IsEnabled)
            {
                ChangeTracker().Record(this, ResourceStrings.NameSilentKey(), oldValue, value);
            }
        }

        [SpecialName]
        public string Author()
        {
            CheckAccess(AccessFlags.ReadAccess());
            return author;
        }

        /// <summary>
        /// Same pattern as SetName: edit and read access, a history record on every call, no
        /// PropertyChanged.
        /// </summary>
        [SpecialName]
        public void SetAuthor(string value)
        {
            CheckAccess(AccessFlags.EditAccess());
            string oldValue = Author();
            author = value;
            if (ChangeTracker().IsEnabled)
            {
                ChangeTracker().Record(this, ResourceStrings.AuthorKey(), oldValue, value);
            }
        }

        [SpecialName]
        internal string ReadAuthorInternal()
        {
            return author;
        }

        /// <summary>
        /// Unchecked variant recorded under AuthorSilentKey.
        /// </summary>
        [SpecialName]
        internal void SetAuthorSilently(string value)
        {
            string oldValue = author;
            author = value;
            if (ChangeTracker().IsEnabled)
            {
                ChangeTracker().Record(this, ResourceStrings.AuthorSilentKey(), oldValue, value);
            }
        }

        [SpecialName]
        public string Subject()
        {
            CheckAccess(AccessFlags.ReadAccess());
            return subject;
        }

        /// <summary>
        /// Same checks and recording as SetName, under SubjectKey.
        /// </summary>
        [SpecialName]
        public void SetSubject(string value)
        {
            CheckAccess(AccessFlags.EditAccess());
            string oldValue = Subject();
            subject = value;
            if (ChangeTracker().IsEnabled)
            {
                ChangeTracker().Record(this, ResourceStrings.SubjectKey(), oldValue, value);
            }
        }

        [SpecialName]
        internal string ReadSubjectInternal()
        {
            return subject;
        }

        [SpecialName]
        internal void SetSubjectSilently(string value)
        {
            string oldValue = subject;
            subject = value;
            if (ChangeTracker().IsEnabled)
            {
                ChangeTracker().Record(this, ResourceStrings.SubjectSilentKey(), oldValue, value);
            }
        }

        [SpecialName]
        public string Description()
        {
            CheckAccess(AccessFlags.ReadAccess());
            return description;
        }

        /// <summary>
        /// Same checks and recording as SetName, under DescriptionKey. The silent variant below
        /// uses DescriptionSilentKey.
        /// </summary>
        [SpecialName]
        public void SetDescription(string value)
        {
            CheckAccess(AccessFlags.EditAccess());
            string oldValue = Description();
            description = value;
            if (ChangeTracker().IsEnabled)
            {
                ChangeTracker().Record(this, ResourceStrings.DescriptionKey(), oldValue, value);
            }
        }

        [SpecialName]
        internal string ReadDescriptionInternal()
        {
            return description;
        }

        [SpecialName]
        internal void SetDescriptionSilently(string value)
        {
            string oldValue = description;
            description = value;
            if (ChangeTracker().IsEnabled)
            {
                ChangeTracker().Record(this, ResourceStrings.DescriptionSilentKey(), oldValue, value);
            }
        }

        /// <summary>
        /// Returns the live collection itself, not a copy.
        /// </summary>
        [SpecialName]
        public AnnotationGroupCollection Groups()
        {
            CheckAccess(AccessFlags.ReadAccess());
            return groups;
        }

        /// <summary>
        /// Counts by summing every group's items rather than using itemSet.Count, so the result
        /// follows group membership. A page with no groups gives 0.
        /// </summary>
        [SpecialName]
        public int ItemCount()
        {
            CheckAccess(AccessFlags.ReadAccess());
            int count = 0;
            foreach (AnnotationGroup group in groups)
            {
                count += group.items.Count;
            }
            return count;
        }

        [SpecialName]
        public bool IsDirty()
        {
            CheckAccess(AccessFlags.ReadAccess());
            return isDirty;
        }

        /// <summary>
        /// Plain assignment with no history and no event. The next Raise call sets the flag back to
        /// true.
        /// </summary>
        [SpecialName]
        public void SetIsDirty(bool value)
        {
            CheckAccess(AccessFlags.EditAccess());
            isDirty = value;
        }

        [SpecialName]
        internal bool ReadIsDirtyInternal()
        {
            return isDirty;
        }

        /// <summary>
        /// Same as SetIsDirty without the edit check.
        /// </summary>
        [SpecialName]
        internal void SetIsDirtySilently(bool value)
        {
            isDirty = value;
        }

        [SpecialName]
        public SortOrder ActiveGroup()
        {
            CheckAccess(AccessFlags.ReadAccess());
            return activeGroup;
        }

        /// <summary>
        /// Returns early when the value is unchanged. Otherwise, between BeginGroup and EndGroup on
        /// the tracker, each RulerAnnotation in itemSet gets ApplyScale with its current ScaleValue
        /// and the new value. Each PolyRulerAnnotation gets ApplyAspect with its current aspect and
        /// the new value. Other marks are untouched. The page's own change is recorded after
        /// EndGroup, and PropertyChanged is raised last.
        /// </summary>
        [SpecialName]
        public void SetActiveGroup(SortOrder value)
        {
            CheckAccess(AccessFlags.EditAccess());
            if (activeGroup == value)
            {
                return;
            }
            ChangeTracker().BeginGroup();
            if (itemSet.Count != 0)
            {
                foreach (SelectionItem entry in itemSet)
                {
                    RulerAnnotation ruler = entry.item as RulerAnnotation;
                    if (ruler != null)
                    {
                        MeasureUnit unit = ruler.ScaleValue;
                        ruler.ApplyScale(unit, value);
                    }
                    else
                    {
                        PolyRulerAnnotation polyRuler = entry.item as PolyRulerAnnotation;
                        if (polyRuler != null)
                        {
                            MeasureUnit aspect = polyRuler.GetAspect();
                            polyRuler.ApplyAspect(aspect, value);
                        }
                    }
                }
            }
            // Read through ActiveGroup(), so read access is needed too. The field still holds the
            // old value at this point because it is assigned only on the next line.
            SortOrder oldValue = ActiveGroup();
            activeGroup = value;
            ChangeTracker().EndGroup();
            if (ChangeTracker().IsEnabled)
            {
                ChangeTracker().Record(this, ResourceStrings.ActiveGroupKey(), oldValue, value);
            }
            RaisePropertyChanged(ResourceStrings.ActiveGroupKey());
        }

        [SpecialName]
        internal SortOrder GetActiveGroup()
        {
            return activeGroup;
        }

        /// <summary>
        /// Only stores and records the value. Rulers are not updated and no event is raised, so the
        /// marks keep whatever ApplyScale and ApplyAspect last gave them.
        /// </summary>
        [SpecialName]
        internal void SetActiveGroupSilently(SortOrder value)
        {
            SortOrder oldValue = activeGroup;
            activeGroup = value;
            if (ChangeTracker().IsEnabled)
            {
                ChangeTracker().Record(this, ResourceStrings.ActiveGroupSilentKey(), oldValue, value);
            }
        }

        [SpecialName]
        public ImGearRasterPage RasterPage()
        {
            CheckAccess(AccessFlags.ReadAccess());
            return rasterPage;
        }

        /// <summary>
        /// Records and raises PropertyChanged on every call, even when the same page is set again.
        /// </summary>
        [SpecialName]
        public void SetRasterPage(ImGearRasterPage value)
        {
            CheckAccess(AccessFlags.EditAccess());
            ImGearRasterPage oldValue = RasterPage();
            rasterPage = value;
            if (ChangeTracker().IsEnabled)
            {
                ChangeTracker().Record(this, ResourceStrings.RasterPageKey(), oldValue, value);
            }
            RaisePropertyChanged(ResourceStrings.RasterPageKey());
        }

        /// <summary>
        /// Both this and Metadata return the same live dictionary; Metadata skips the read check.
        /// </summary>
        [SpecialName]
        public IDictionary<string, string> Attributes()
        {
            CheckAccess(AccessFlags.ReadAccess());
            return attributes;
        }

        [SpecialName]
        internal IDictionary<string, string> Metadata()
        {
            return attributes;
        }

        /// <summary>
        /// Neither accessor for the owner checks access.
        /// </summary>
        [SpecialName]
        public GuardedNode Owner()
        {
            return owner;
        }

        /// <summary>
        /// First unlinks the previous owner by calling its SetOwner(null). It then pushes the new
        /// value as validator to the group collection, every group and every mark in the groups.
        /// Finally it links the new owner back to this page. Passing null detaches everything,
        /// after which every CheckAccess call passes.
        /// </summary>
        [SpecialName]
        public void SetOwner(GuardedNode value)
        {
            if (owner != null)
            {
                owner.SetOwner(null);
            }
            owner = value;
            groups.SetValidator(value);
            foreach (AnnotationGroup group in groups.groups)
            {
                group.SetValidator(owner);
                foreach (SelectionItem entry in group.items)
                {
                    entry.item.SetValidator(value);
                }
            }
            if (owner != null)
            {
                owner.SetOwner(this);
            }
        }

        /// <summary>
        /// Plain field with no checks, history or events on either accessor.
        /// </summary>
        [SpecialName]
        public CloneableRecord Session()
        {
            return session;
        }

        [SpecialName]
        public void SetSession(CloneableRecord value)
        {
            session = value;
        }

        [SpecialName]
        public IImGearResolution Resolution()
        {
            return resolution;
        }

        /// <summary>
        /// No access check, but the change is recorded and announced like the checked setters, even
        /// when the value is unchanged.
        /// </summary>
        [SpecialName]
        public void SetResolution(IImGearResolution value)
        {
            IImGearResolution oldValue = Resolution();
            resolution = value;
            if (ChangeTracker().IsEnabled)
            {
                ChangeTracker().Record(this, ResourceStrings.ResolutionKey(), oldValue, value);
            }
            RaisePropertyChanged(ResourceStrings.ResolutionKey());
        }

        /// <summary>
        /// Always the instance created in the constructor.
        /// </summary>
        [SpecialName]
        public HistoryManager ChangeTracker()
        {
            return changeTracker;
        }

        /// <summary>
        /// Adds a mark that has no context yet. A mark that already has one throws
        /// OWNER_ALREADY_ASSIGNED, with the message chosen by whether that context has a validator.
        /// A null groupName falls back to AddItem and so to group 0. Otherwise the mark gets a
        /// fresh id and view access is checked on it. It then receives the page owner as validator
        /// and joins the named group and the end of itemSet. Returns the new id.
        /// </summary>
        public int AddItemNamed(Mark mark, Visibility visibility, string groupName)
        {
            ImageCodec.InitializeLicense();
            if (mark.GetContext() != null)
            {
                ImGearException.ThrowError(ImGearErrorCodes.OWNER_ALREADY_ASSIGNED, (mark.GetContext().GetValidator() != null) ? ResourceStrings.GroupOwnerAssignedMessage() : ResourceStrings.OwnerAssignedMessage());
            }
            if (groupName == null)
            {
                return AddItem(mark, visibility);
            }
            int id = NextId();
            SelectionItem entry = new SelectionItem(mark, visibility, id);
            CheckAccess(AccessFlags.ViewAccess(), entry.item);
            entry.item.SetValidator(Owner());
            return InsertNamed(entry, groupName);
        }

        /// <summary>
        /// Same checks as AddItemNamed, but the group is chosen by index. An empty page first gets
        /// a group with the default name and the current owner as validator, which is what lets
        /// AddItem use index 0 on an empty page.
        /// </summary>
        public int AddItemAt(Mark mark, Visibility visibility, int groupIndex)
        {
            ImageCodec.InitializeLicense();
            if (mark.GetContext() != null)
            {
                ImGearException.ThrowError(ImGearErrorCodes.OWNER_ALREADY_ASSIGNED, (mark.GetContext().GetValidator() != null) ? ResourceStrings.GroupOwnerAssignedMessage() : ResourceStrings.OwnerAssignedMessage());
            }
            // Only the no-groups case is covered; any other groupIndex is passed straight through
            // to GetGroupAt.
            if (groups.GroupCount == 0)
            {
                AnnotationGroupCollection collection = groups;
                AnnotationGroup group = new AnnotationGroup(ResourceStrings.DefaultGroupName(), null);
                group.SetValidator(owner);
                collection.AddGroup(group);
            }
            int id = NextId();
            SelectionItem entry = new SelectionItem(mark, visibility, id);
            CheckAccess(AccessFlags.ViewAccess(), entry.item);
            entry.item.SetValidator(Owner());
            return InsertIntoGroup(entry, groupIndex);
        }

        /// <summary>
        /// Always targets the first group, which AddItemAt creates when needed.
        /// </summary>
        public int AddItem(Mark mark, Visibility visibility)
        {
            ImageCodec.InitializeLicense();
            return AddItemAt(mark, visibility, 0);
        }

        /// <summary>
        /// Changes only the entry's Visibility (stored in its page field). Unknown ids are ignored.
        /// No history record or event is made.
        /// </summary>
        public void SetItemState(int id, Visibility visibility)
        {
            SelectionItem entry = FindById(id);
            if (entry != null)
            {
                CheckAccess(AccessFlags.EditAccess(), entry.item);
                entry.page = visibility;
            }
        }

        /// <summary>
        /// Checks edit access on the mark before searching. Unlike the id version, it keeps
        /// scanning, so every entry holding this mark is updated.
        /// </summary>
        public void SetItemStateByItem(Mark mark, Visibility visibility)
        {
            CheckAccess(AccessFlags.EditAccess(), mark);
            foreach (AnnotationGroup group in groups)
            {
                foreach (SelectionItem entry in group.items)
                {
                    if (entry.item == mark)
                    {
                        entry.page = visibility;
                    }
                }
            }
        }

        /// <summary>
        /// Groups the owner refuses read access to, and marks it refuses edit access to, are
        /// skipped instead of throwing. Without an owner every entry gets the new visibility.
        /// </summary>
        public void SetStateForAll(Visibility visibility)
        {
            AnnotationGroupCollection collection = Groups();
            for (int i = 0; i < collection.GroupCount; i++)
            {
                AnnotationGroup group = collection.GetGroupAt(i);
                if (Owner() != null && !Owner().Apply(AccessFlags.ReadAccess(), group))
                {
                    continue;
                }
                foreach (SelectionItem entry in group.items)
                {
                    if (Owner() == null || Owner().Apply(AccessFlags.EditAccess(), entry.item))
                    {
                        entry.page = visibility;
                    }
                }
            }
        }

        /// <summary>
        /// Empties the current group collection, then Reset swaps in new empty containers.
        /// currentIndex is not reset, so new ids continue after the highest one handed out so far.
        /// No history record or event is made here.
        /// </summary>
        public void ClearAll()
        {
            Groups().RemoveAllGroups();
            Reset();
        }

        /// <summary>
        /// Calls RemoveByItem for each mark, in list order. Each call needs copy access on that
        /// mark, and an element that is not a Mark throws InvalidCastException.
        /// </summary>
        public void AddItems(ArrayList marks)
        {
            foreach (Mark mark in marks)
            {
                RemoveByItem(mark);
            }
        }

        /// <summary>
        /// Removes each id in turn. Unknown ids are ignored; a refused access throws and stops the
        /// loop, with the earlier ids already removed.
        /// </summary>
        public void RemoveIds(int[] ids)
        {
            foreach (int id in ids)
            {
                RemoveById(id);
            }
        }

        /// <summary>
        /// Sets the selected flag of every entry in every group, touching only entries whose flag
        /// differs. When tracking is enabled and recording and no session is open, a session is
        /// started here and cleared at the end. A session that is already open belongs to the
        /// caller and is left alone. Each changed entry is recorded and raises itemModified. No
        /// access check is made.
        /// </summary>
        public void SetAllChecked(bool value)
        {
            // Captured before anything starts, so the end of the method closes only a session it
            // opened itself.
            bool inSession = ChangeTracker().IsSessionOpen;
            if (ChangeTracker().IsEnabled && ChangeTracker().IsRecording && !inSession)
            {
                ChangeTracker().StartNewSession();
            }
            foreach (AnnotationGroup group in Groups())
            {
                foreach (SelectionItem entry in group.items)
                {
                    if (entry.IsSelected() != value)
                    {
                        entry.SetSelected(value);
                        if (ChangeTracker().IsEnabled && ChangeTracker().IsRecording)
                        {
                            ChangeTracker().Record(entry);
                        }
                        RaiseItemModified(new PayloadEventArgs(entry.item));
                    }
                }
            }
            if (ChangeTracker().IsEnabled && ChangeTracker().IsRecording && !inSession)
            {
                ChangeTracker().ClearSession();
            }
        }

        /// <summary>
        /// Returns null for unknown ids. Read access is checked on every entry FindById scans and
        /// again on the found mark.
        /// </summary>
        public Mark GetItem(int id)
        {
            SelectionItem entry = FindById(id);
            if (entry != null)
            {
                CheckAccess(AccessFlags.ReadAccess(), entry.item);
                return entry.item;
            }
            return null;
        }

        /// <summary>
        /// Does nothing for an unknown id or a flag that already has the requested value. Otherwise
        /// it records the entry and raises itemModified.
        /// </summary>
        public void SetCheckedById(int id, bool value)
        {
            SelectionItem entry = FindById(id);
            if (entry != null)
            {
                CheckAccess(AccessFlags.EditAccess(), entry.item);
                if (entry.IsSelected() != value)
                {
                    entry.SetSelected(value);
                    if (ChangeTracker().IsEnabled && ChangeTracker().IsRecording)
                    {
                        ChangeTracker().Record(entry);
                    }
                    RaiseItemModified(new PayloadEventArgs(entry.item));
                }
            }
        }

        /// <summary>
        /// Updates every entry holding this mark whose flag differs. The event payload is the
        /// passed mark.
        /// </summary>
        public void SetCheckedByItem(Mark mark, bool value)
        {
            CheckAccess(AccessFlags.EditAccess(), mark);
            foreach (AnnotationGroup group in Groups())
            {
                foreach (SelectionItem entry in group.items)
                {
                    if (entry.item == mark && entry.IsSelected() != value)
                    {
                        entry.SetSelected(value);
                        if (ChangeTracker().IsEnabled && ChangeTracker().IsRecording)
                        {
                            ChangeTracker().Record(entry);
                        }
                        RaiseItemModified(new PayloadEventArgs(mark));
                    }
                }
            }
        }

        /// <summary>
        /// Removes the first entry with this id from its group, which needs copy access on its
        /// mark. It then clears the mark's validator and sets its z-order to -1. Unknown ids are
        /// ignored.
        /// </summary>
        public void RemoveById(int id)
        {
            foreach (AnnotationGroup group in Groups())
            {
                for (int i = 0; i < group.Count; i++)
                {
                    SelectionItem entry = (SelectionItem)group.items[i];
                    if (entry.index == id)
                    {
                        CheckAccess(AccessFlags.CopyAccess(), entry.item);
                        Mark mark = entry.item;
                        group.RemoveItemAt(i);
                        // An entry without a mark is still removed; only the validator and z-order
                        // reset are skipped.
                        if (mark != null)
                        {
                            mark.SetValidator(null);
                            mark.SetZOrder(-1);
                        }
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// Checks copy access on the mark before searching, so a refused mark throws even when it
        /// is not on this page. Only the first matching entry is removed.
        /// </summary>
        public void RemoveByItem(Mark mark)
        {
            CheckAccess(AccessFlags.CopyAccess(), mark);
            foreach (AnnotationGroup group in groups)
            {
                for (int i = 0; i < group.items.Count; i++)
                {
                    if (((SelectionItem)group.items[i]).item == mark)
                    {
                        group.RemoveItemAt(i);
                        if (mark != null)
                        {
                            mark.SetValidator(null);
                            mark.SetZOrder(-1);
                        }
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// Returns false when the mark is not on the page. Only the page-level read check is made,
        /// not one on the mark.
        /// </summary>
        public bool IsItemChecked(Mark mark)
        {
            CheckAccess(AccessFlags.ReadAccess());
            foreach (AnnotationGroup group in Groups())
            {
                foreach (SelectionItem entry in group.items)
                {
                    if (entry.item == mark)
                    {
                        return entry.IsSelected();
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Returns false for an unknown id as well as for an unselected entry.
        /// </summary>
        public bool IsCheckedById(int id)
        {
            CheckAccess(AccessFlags.ReadAccess());
            SelectionItem entry = FindById(id);
            return entry != null && entry.IsSelected();
        }

        public bool ContainsId(int id)
        {
            CheckAccess(AccessFlags.ReadAccess());
            return FindById(id) != null;
        }

        public bool ContainsItem(Mark mark)
        {
            CheckAccess(AccessFlags.ReadAccess());
            return FindByItem(mark) != null;
        }

        /// <summary>
        /// Typed cursor used by AddPage and the bulk transforms. Callers advance with AdvanceToNext
        /// and read CurrentItem. Read access is checked when the cursor is created.
        /// </summary>
        public ItemCursor2 GetEnumerator()
        {
            CheckAccess(AccessFlags.ReadAccess());
            return new ItemCursor2(this);
        }

        /// <summary>
        /// Rotates every mark around point. A history session is opened when none is open and
        /// cleared afterwards; unlike SetAllChecked, this does not depend on the tracker being
        /// enabled. The records themselves come from each mark's rotation event through OnRotated,
        /// for marks this page has attached.
        /// </summary>
        public void RotateAll(ImGearPoint point, ImGearRotationValues rotation)
        {
            bool inSession = ChangeTracker().IsSessionOpen;
            if (!inSession)
            {
                ChangeTracker().StartNewSession();
            }
            ItemCursor2 cursor = GetEnumerator();
            try
            {
                while (cursor.AdvanceToNext())
                {
                    cursor.CurrentItem.Rotate(point, rotation);
                }
            }
            finally
            {
                IDisposable disposable = cursor as IDisposable;
                if (disposable != null)
                {
                    disposable.Dispose();
                }
            }
            if (!inSession)
            {
                ChangeTracker().ClearSession();
            }
        }

        /// <summary>
        /// Same structure as RotateAll, calling Flip on each mark. Records come through OnFlipped
        /// for attached marks.
        /// </summary>
        public void FlipAll(ImGearPoint point, ImGearFlipModes flipMode)
        {
            bool inSession = ChangeTracker().IsSessionOpen;
            if (!inSession)
            {
                ChangeTracker().StartNewSession();
            }
            ItemCursor2 cursor = GetEnumerator();
            try
            {
                while (cursor.AdvanceToNext())
                {
                    cursor.CurrentItem.Flip(point, flipMode);
                }
            }
            finally
            {
                IDisposable disposable = cursor as IDisposable;
                if (disposable != null)
                {
                    disposable.Dispose();
                }
            }
            if (!inSession)
            {
                ChangeTracker().ClearSession();
            }
        }

        /// <summary>
        /// Same structure as RotateAll, calling Scale with both factors on each mark. No handler in
        /// this class is tied to scaling, so any record depends on the events the mark itself
        /// raises.
        /// </summary>
        public void ScaleAll(double scaleX, double scaleY)
        {
            bool inSession = ChangeTracker().IsSessionOpen;
            if (!inSession)
            {
                ChangeTracker().StartNewSession();
            }
            ItemCursor2 cursor = GetEnumerator();
            try
            {
                while (cursor.AdvanceToNext())
                {
                    cursor.CurrentItem.Scale(scaleX, scaleY);
                }
            }
            finally
            {
                IDisposable disposable = cursor as IDisposable;
                if (disposable != null)
                {
                    disposable.Dispose();
                }
            }
            if (!inSession)
            {
                ChangeTracker().ClearSession();
            }
        }

        /// <summary>
        /// Both untyped enumerators, for foreach and for IPixelSource, return ObjectEnumerator and
        /// do not call CheckAccess here.
        /// </summary>
        IEnumerator IEnumerable.GetEnumerator()
        {
            return new ObjectEnumerator(this);
        }

        IItemEnumerator IPixelSource.Items()
        {
            return new ObjectEnumerator(this);
        }

        /// <summary>
        /// Moves the mark's entry from its place in itemSet to the end; group membership is
        /// unchanged. Unknown marks do nothing after the edit check. It raises structureChanged
        /// and, when tracking is enabled and IsReplaying is true, records the id list after the
        /// move together with the list from before it.
        /// </summary>
        public void RemoveItem(Mark mark)
        {
            CheckAccess(AccessFlags.EditAccess(), mark);
            SelectionItem entry = FindByItem(mark);
            if (entry != null)
            {
                // Holds the id list before the move. It stays empty when no record will be made.
                string value = string.Empty;
                if (ChangeTracker().IsEnabled && ChangeTracker().IsReplaying)
                {
                    value = BuildIdList();
                }
                itemSet.Remove(entry);
                // Remove then Add moves the entry to the end: order 3,5,7 moving id 3 gives 5,7,3.
                // An entry already last keeps the same order.
                itemSet.Add(entry);
                RaiseStructureChanged(new PayloadEventArgs(entry.item));
                if (ChangeTracker().IsEnabled && ChangeTracker().IsReplaying)
                {
                    ChangeTracker().Record(BuildIdList(), value);
                }
            }
        }

        /// <summary>
        /// Id-based version of RemoveItem. It checks page edit access first, then edit access on
        /// the found mark, then makes the same move to the end of itemSet. An unknown id does
        /// nothing after the page check.
        /// </summary>
        public void RemoveAt(int id)
        {
            CheckAccess(AccessFlags.EditAccess());
            SelectionItem entry = FindById(id);
            if (entry != null)
            {
                string value = string.Empty;
                if (ChangeTracker().IsEnabled && ChangeTracker().IsReplaying)
                {
                    value = BuildIdList();
                }
                CheckAccess(AccessFlags.EditAccess(), entry.item);
                itemSet.Remove(entry);
                itemSet.Add(entry);
                RaiseStructureChanged(new PayloadEventArgs(entry.item));
                if (ChangeTracker().IsEnabled && ChangeTracker().IsReplaying)
                {
                    ChangeTracker().Record(BuildIdList(), value);
                }
            }
        }

        /// <summary>
        /// Moves the mark's entry to index 0 of itemSet, so BuildIdList lists it first: order 3,5,7
        /// moving id 7 gives 7,3,5. Edit access is checked on both the page and the mark. History
        /// and the event follow the same rules as RemoveItem.
        /// </summary>
        public void InsertFirst(Mark mark)
        {
            CheckAccess(AccessFlags.EditAccess());
            CheckAccess(AccessFlags.EditAccess(), mark);
            SelectionItem entry = FindByItem(mark);
            if (entry != null)
            {
                string value = string.Empty;
                if (ChangeTracker().IsEnabled && ChangeTracker().IsReplaying)
                {
                    value = BuildIdList();
                }
                itemSet.Remove(entry);
                itemSet.Insert(0, entry);
                RaiseStructureChanged(new PayloadEventArgs(entry.item));
                if (ChangeTracker().IsEnabled && ChangeTracker().IsReplaying)
                {
                    ChangeTracker().Record(BuildIdList(), value);
                }
            }
        }

        /// <summary>
        /// Id-based version of InsertFirst. The mark's edit check runs after the pre-move snapshot
        /// has been taken.
        /// </summary>
        public void InsertFirstAt(int id)
        {
            CheckAccess(AccessFlags.EditAccess());
            SelectionItem entry = FindById(id);
            if (entry != null)
            {
                string value = string.Empty;
                if (ChangeTracker().IsEnabled && ChangeTracker().IsReplaying)
                {
                    value = BuildIdList();
                }
                CheckAccess(AccessFlags.EditAccess(), entry.item);
                itemSet.Remove(entry);
                itemSet.Insert(0, entry);
                RaiseStructureChanged(new PayloadEventArgs(entry.item));
                if (ChangeTracker().IsEnabled && ChangeTracker().IsReplaying)
                {
                    ChangeTracker().Record(BuildIdList(), value);
                }
            }
        }

        /// <summary>
        /// Null until a rectangle is set, and again after Reset.
        /// </summary>
        [SpecialName]
        public IImGearRectangle Rectangle()
        {
            CheckAccess(AccessFlags.ReadAccess());
            return rectangle;
        }

        /// <summary>
        /// Compares references. The field always holds a MutableRectangle built in this method, so
        /// only passing back the very object returned by Rectangle(), or null while none is set,
        /// counts as no change. Edit access is checked only inside that branch. The history record
        /// holds the previously stored object and the caller's value, not the new wrapper.
        /// </summary>
        [SpecialName]
        public void SetRectangle(IImGearRectangle value)
        {
            if (rectangle != value)
            {
                CheckAccess(AccessFlags.EditAccess());
                IImGearRectangle oldValue = Rectangle();
                rectangle = new MutableRectangle(value);
                if (ChangeTracker().IsEnabled)
                {
                    ChangeTracker().Record(this, ResourceStrings.RectangleKey(), oldValue, value);
                }
                RaisePropertyChanged(ResourceStrings.RectangleKey());
            }
        }

        [SpecialName]
        internal IImGearRectangle ReadRectangleInternal()
        {
            return rectangle;
        }

        /// <summary>
        /// No access check and a separate history key. Unlike most silent setters, it still raises
        /// PropertyChanged, under the normal RectangleKey.
        /// </summary>
        [SpecialName]
        internal void SetRectangleSilently(IImGearRectangle value)
        {
            if (rectangle != value)
            {
                IImGearRectangle oldValue = rectangle;
                rectangle = new MutableRectangle(value);
                if (ChangeTracker().IsEnabled)
                {
                    ChangeTracker().Record(this, ResourceStrings.RectangleSilentKey(), oldValue, value);
                }
                RaisePropertyChanged(ResourceStrings.RectangleKey());
            }
        }

        [SpecialName]
        public IImGearOrientation Orientation()
        {
            CheckAccess(AccessFlags.ReadAccess());
            return orientation;
        }

        /// <summary>
        /// Edit access is checked even when nothing changes. Compares the orientation values, not
        /// the objects, and stores a new ImageOrientation built from the value, so the caller's
        /// object is never the one stored.
        /// </summary>
        [SpecialName]
        public void SetOrientation(IImGearOrientation value)
        {
            CheckAccess(AccessFlags.EditAccess());
            if (orientation.Value != value.Value)
            {
                IImGearOrientation oldValue = Orientation();
                orientation = new ImageOrientation(value.Value);
                if (ChangeTracker().IsEnabled)
                {
                    ChangeTracker().Record(this, ResourceStrings.OrientationKey(), oldValue, value);
                }
                RaisePropertyChanged(ResourceStrings.OrientationKey());
            }
        }

        [SpecialName]
        internal IImGearOrientation ReadOrientationInternal()
        {
            return orientation;
        }

        /// <summary>
        /// Like SetRectangleSilently: no check and a silent history key, but PropertyChanged is
        /// still raised under OrientationKey.
        /// </summary>
        [SpecialName]
        internal void SetOrientationSilently(IImGearOrientation value)
        {
            if (orientation.Value != value.Value)
            {
                IImGearOrientation oldValue = orientation;
                orientation = new ImageOrientation(value.Value);
                if (ChangeTracker().IsEnabled)
                {
                    ChangeTracker().Record(this, ResourceStrings.OrientationSilentKey(), oldValue, value);
                }
                RaisePropertyChanged(ResourceStrings.OrientationKey());
            }
        }

        /// <summary>
        /// Lock-free subscribe. The handler is combined with the list read last, and
        /// CompareExchange stores the result only if the field still holds that list. If another
        /// thread changed it in between, the loop retries with the newer list, so no subscription
        /// is lost. Remove uses the same loop with Delegate.Remove, and the four other Add/Remove
        /// pairs below differ only in the field.
        /// </summary>
        [SpecialName]
        public void AddContentHandler(ReferenceChangedHandler handler)
        {
            ReferenceChangedHandler current = contentChanged;
            ReferenceChangedHandler previous;
            do
            {
                previous = current;
                ReferenceChangedHandler combined = (ReferenceChangedHandler)Delegate.Combine(previous, handler);
                current = Interlocked.CompareExchange(ref contentChanged, combined, previous);
            }
            while (current != previous);
        }

        [SpecialName]
        public void RemoveContentHandler(ReferenceChangedHandler handler)
        {
            ReferenceChangedHandler current = contentChanged;
            ReferenceChangedHandler previous;
            do
            {
                previous = current;
                ReferenceChangedHandler remaining = (ReferenceChangedHandler)Delegate.Remove(previous, handler);
                current = Interlocked.CompareExchange(ref contentChanged, remaining, previous);
            }
            while (current != previous);
        }

        /// <summary>
        /// Marks the page dirty even when nobody is subscribed, then calls the handlers
        /// synchronously with this page as sender.
        /// </summary>
        protected void RaiseContentChanged(PayloadEventArgs args)
        {
            isDirty = true;
            if (contentChanged != null)
            {
                contentChanged(this, args);
            }
        }

        /// <summary>
        /// Internal wrapper that raises contentChanged for one mark; nothing in this class calls
        /// it.
        /// </summary>
        internal void NotifyItemChanged(Mark mark)
        {
            RaiseContentChanged(new PayloadEventArgs(mark));
        }

        [SpecialName]
        public void AddStructureHandler(ReferenceChangedHandler handler)
        {
            ReferenceChangedHandler current = structureChanged;
            ReferenceChangedHandler previous;
            do
            {
                previous = current;
                ReferenceChangedHandler combined = (ReferenceChangedHandler)Delegate.Combine(previous, handler);
                current = Interlocked.CompareExchange(ref structureChanged, combined, previous);
            }
            while (current != previous);
        }

        [SpecialName]
        public void RemoveStructureHandler(ReferenceChangedHandler handler)
        {
            ReferenceChangedHandler current = structureChanged;
            ReferenceChangedHandler previous;
            do
            {
                previous = current;
                ReferenceChangedHandler remaining = (ReferenceChangedHandler)Delegate.Remove(previous, handler);
                current = Interlocked.CompareExchange(ref structureChanged, remaining, previous);
            }
            while (current != previous);
        }

        /// <summary>
        /// Raised by the four reorder methods with the moved mark as payload.
        /// </summary>
        protected void RaiseStructureChanged(PayloadEventArgs args)
        {
            isDirty = true;
            if (structureChanged != null)
            {
                structureChanged(this, args);
            }
        }

        internal void NotifyStructureChanged(Mark mark)
        {
            RaiseStructureChanged(new PayloadEventArgs(mark));
        }

        [SpecialName]
        public void AddInvalidatedHandler(ReferenceChangedHandler handler)
        {
            ReferenceChangedHandler current = invalidated;
            ReferenceChangedHandler previous;
            do
            {
                previous = current;
                ReferenceChangedHandler combined = (ReferenceChangedHandler)Delegate.Combine(previous, handler);
                current = Interlocked.CompareExchange(ref invalidated, combined, previous);
            }
            while (current != previous);
        }

        [SpecialName]
        public void RemoveInvalidatedHandler(ReferenceChangedHandler handler)
        {
            ReferenceChangedHandler current = invalidated;
            ReferenceChangedHandler previous;
            do
            {
                previous = current;
                ReferenceChangedHandler remaining = (ReferenceChangedHandler)Delegate.Remove(previous, handler);
                current = Interlocked.CompareExchange(ref invalidated, remaining, previous);
            }
            while (current != previous);
        }

        /// <summary>
        /// Dirty-marking raise for the invalidated list, reached only through NotifyInvalidated.
        /// </summary>
        protected void RaiseInvalidated(PayloadEventArgs args)
        {
            isDirty = true;
            if (invalidated != null)
            {
                invalidated(this, args);
            }
        }

        internal void NotifyInvalidated(Mark mark)
        {
            RaiseInvalidated(new PayloadEventArgs(mark));
        }

        [SpecialName]
        public void AddItemModifiedHandler(ReferenceChangedHandler handler)
        {
            ReferenceChangedHandler current = itemModified;
            ReferenceChangedHandler previous;
            do
            {
                previous = current;
                ReferenceChangedHandler combined = (ReferenceChangedHandler)Delegate.Combine(previous, handler);
                current = Interlocked.CompareExchange(ref itemModified, combined, previous);
            }
            while (current != previous);
        }

        [SpecialName]
        public void RemoveItemModifiedHandler(ReferenceChangedHandler handler)
        {
            ReferenceChangedHandler current = itemModified;
            ReferenceChangedHandler previous;
            do
            {
                previous = current;
                ReferenceChangedHandler remaining = (ReferenceChangedHandler)Delegate.Remove(previous, handler);
                current = Interlocked.CompareExchange(ref itemModified, remaining, previous);
            }
            while (current != previous);
        }

        /// <summary>
        /// Raised by the selection methods for each entry whose flag changed.
        /// </summary>
        protected void RaiseItemModified(PayloadEventArgs args)
        {
            isDirty = true;
            if (itemModified != null)
            {
                itemModified(this, args);
            }
        }

        /// <summary>
        /// Wraps the mark and raises itemModified.
        /// </summary>
        internal void NotifyItemRemoved(Mark mark)
        {
            RaiseItemModified(new PayloadEventArgs(mark));
        }

        [SpecialName]
        public void AddItemRemovedHandler(ReferenceChangedHandler handler)
        {
            ReferenceChangedHandler current = itemRemoved;
            ReferenceChangedHandler previous;
            do
            {
                previous = current;
                ReferenceChangedHandler combined = (ReferenceChangedHandler)Delegate.Combine(previous, handler);
                current = Interlocked.CompareExchange(ref itemRemoved, combined, previous);
            }
            while (current != previous);
        }

        [SpecialName]
        public void RemoveItemRemovedHandler(ReferenceChangedHandler handler)
        {
            ReferenceChangedHandler current = itemRemoved;
            ReferenceChangedHandler previous;
            do
            {
                previous = current;
                ReferenceChangedHandler remaining = (ReferenceChangedHandler)Delegate.Remove(previous, handler);
                current = Interlocked.CompareExchange(ref itemRemoved, remaining, previous);
            }
            while (current != previous);
        }

        /// <summary>
        /// Raised by the mark handlers above for point, mark, point-array and property changes.
        /// </summary>
        protected void RaiseItemRemoved(PayloadEventArgs args)
        {
            isDirty = true;
            if (itemRemoved != null)
            {
                itemRemoved(this, args);
            }
        }

        /// <summary>
        /// Folds the ids in itemSet order into one string by applying the IdListFormat resource to
        /// the text so far and the next id. An empty itemSet gives an empty string. The reorder
        /// methods record this before and after a move.
        /// </summary>
        [SpecialName]
        internal string BuildIdList()
        {
            string text = string.Empty;
            foreach (SelectionItem item in itemSet)
            {
                text = string.Format(ResourceStrings.IdListFormat(), text, item.index);
            }
            return text;
        }

        /// <summary>
        /// Page-level check. With no owner everything is allowed; otherwise a refusal throws
        /// AccessDeniedException naming this page as both source and target.
        /// </summary>
        private void CheckAccess(AccessFlags access)
        {
            if (owner != null && !owner.Apply(access))
            {
                throw new AccessDeniedException(access, this, this);
            }
        }

        /// <summary>
        /// Mark-level check. The owner decides for the given mark, and the exception names the page
        /// and the refused mark.
        /// </summary>
        private void CheckAccess(AccessFlags access, Mark mark)
        {
            if (owner != null && !owner.Apply(access, mark))
            {
                throw new AccessDeniedException(access, this, mark);
            }
        }
    }
}
