using System;
using System.Collections;
using System.Collections.Generic;

using ImageGear.Core;
using AnnotationCollections;
using Annotations.Attributes;
using AnnotationModels;
using HistoryActions;
using Palettes;
using AccessFlags = Annotations.Attributes.AccessFlags;

namespace Annotations
{
   /// <summary><para>An <see cref="AnnotationGroup"/> class is an annotation group that holds annotation marks.</para>
   /// <para>Acquire a mark by its index. Call <see cref="RemoveItemAt(int)"/> method to remove the mark from the group.</para>
   /// </summary>
   internal class AnnotationGroup : IPixelSource, IEnumerable
   {
      #region Properties and Internal Data
      private PageCollection _owner;
      private string _name;
      private string _description;
      private bool _visible;
      private GuardedNode _access_policy;
      private CloneableRecord _restrictions;

      internal ArrayList items = new ArrayList();
      private Alignment _category = Alignment.Default;
      private Dictionary<string, string> _properties = new Dictionary<string, string>();

      /// <summary>Gets the page collection that owns the group.</summary>
      public PageCollection Owner { get { return _owner; } internal set { _owner = value; } }

      /// <summary>Initializes a new instance of the <see cref="AnnotationGroup"/> class.</summary>
      /// <param name="name">
      /// <para>A string that names the group. </para>
      /// </param>
      /// <param name="description">
      /// <para>A string that provides some comments about the group.</para>
      /// </param>
      public AnnotationGroup( string name, string description )
      {
         _name = name;
         _description = description;

         _category = Alignment.Default;
         _visible = true;
      }

      /// <summary>Gets or sets the name of the group.</summary>
      public string Name
      {
         get
         {
            CheckAccess( AccessFlags.ReadAccess(), this );
            return _name;
         }
         set
         {
            CheckAccess( AccessFlags.EditAccess(), this );
            // Reads through the public getter, so a caller needs read access as well as edit
            // access to rename the group; the old value is read before assignment so the tracker
            // receives the pair before and after.
            string old_value = Name;
            _name = value;
            if( IsTracking )
               _owner.ChangeTracker().A( this, Resources.ResourceStrings.ls(), old_value, value );
         }
      }

      internal string NameInternal
      {
         get { return _name; }
         set
         {
            // Same tracked assignment as Name but with no access check, so internal code can
            // rename a group that the policy would refuse.
            string old_value = _name;
            _name = value;
            if( IsTracking )
               _owner.ChangeTracker().A( this, Resources.ResourceStrings.rZ(), old_value, value );
         }
      }

      /// <summary>Gets or sets a <see cref="string"/> that provides some comments for the group.</summary>
      public string Description
      {
         get
         {
            CheckAccess( AccessFlags.ReadAccess(), this );
            return _description;
         }
         set
         {
            // Unlike Name, Category and Visible, a description change is never reported to the
            // change tracker, so it cannot be undone.
            CheckAccess( AccessFlags.EditAccess(), this );
            _description = value;
         }
      }

      internal string DescriptionInternal
      {
         get { return _description; }
         set { _description = value; }
      }

      /// <summary>Gets or sets the category of the group.</summary>
      public Alignment Category
      {
         get
         {
            CheckAccess( AccessFlags.ReadAccess(), this );
            return _category;
         }
         set
         {
            CheckAccess( AccessFlags.EditAccess(), this );
            Alignment old_value = Category;
            _category = value;
            if( IsTracking )
               _owner.ChangeTracker().A( this, Resources.ResourceStrings.rz(), old_value, value );
         }
      }

      /// <summary>
      /// <para>Gets or sets a <see cref="bool"/> that determines whether the group is visible.</para>
      /// </summary>
      public bool Visible
      {
         get
         {
            CheckAccess( AccessFlags.ReadAccess(), this );
            return _visible;
         }
         set
         {
            CheckAccess( AccessFlags.EditAccess(), this );
            bool old_value = Visible;
            _visible = value;
            if( IsTracking )
               _owner.ChangeTracker().A( this, Resources.ResourceStrings.EI(), old_value, value );
         }
      }

      internal bool VisibleInternal
      {
         get { return _visible; }
         set
         {
            bool old_value = _visible;
            _visible = value;
            if( IsTracking )
               _owner.ChangeTracker().A( this, Resources.ResourceStrings.SA(), old_value, value );
         }
      }

      /// <summary>Gets a collection of custom properties, associated with the group.</summary>
      public IDictionary<string, string> Properties
      {
         get
         {
            CheckAccess( AccessFlags.ReadAccess(), this );
            return _properties;
         }
      }

      /// <summary>
      /// <para>Gets the object that performs the access check.</para>
      /// </summary>
      public GuardedNode AccessPolicy
      {
         get { return _access_policy; }
         internal set { _access_policy = value; }
      }

      /// <summary>
      /// <para>Gets or sets the restrictions of the group.</para>
      /// </summary>
      public CloneableRecord Restrictions
      {
         get { return _restrictions; }
         set { _restrictions = value; }
      }

      /// <summary>
      /// <para>Gets the count of annotation marks in the group.</para>
      /// </summary>
      public int Count
      {
         get
         {
            CheckAccess( AccessFlags.ReadAccess(), this );
            return items.Count;
         }
      }
      #endregion

      #region Private
      /// <summary>
      /// False while the group has no owner, so changes made before the group is added to a
      /// collection are never recorded.
      /// </summary>
      private bool IsTracking { get { return _owner != null && _owner.ChangeTracker().A(); } }

      private void CheckAccess( AccessFlags access )
      {
         if( _access_policy != null && !_access_policy.Apply( access ) )
            throw new AccessDeniedException( access, _owner, this );
      }
      private void CheckAccess( AccessFlags access, AnnotationGroup group )
      {
         if( _access_policy != null && !_access_policy.Apply( access, group ) )
            throw new AccessDeniedException( access, _owner, this );
      }
      private void CheckAccess( AccessFlags access, Mark mark )
      {
         if( _access_policy != null && !_access_policy.Apply( access, mark ) )
            throw new AccessDeniedException( access, _owner, mark );
      }
      #endregion

      #region Indexers and methods
      /// <summary>
      /// <para>Uses this indexer to acquire or change the annotation mark by index.</para>
      /// </summary>
      public Mark this[int index]
      {
         get
         {
            // An index out of range returns null without any access check; only a valid index can
            // throw AccessDeniedException.
            if( index >= 0 && index < items.Count )
            {
               CheckAccess( AccessFlags.ReadAccess(), this );
               return ( ( SelectionItem )items[index] ).item;
            }
            return null;
         }
         set
         {
            if( index >= 0 && index < items.Count )
            {
               CheckAccess( AccessFlags.EditAccess(), this );
               SelectionItem entry = ( SelectionItem )items[index];
               // The previous mark is detached before the new one is validated, so if the next
               // check throws, the old mark has already lost its context while still sitting in
               // the slot.
               if( entry.item != null ) entry.item.SetContext( null );

               if( value != null )
               {
                  // A mark can belong to only one group; a mark that already has a context is
                  // rejected rather than moved.
                  if( value.GetContext() != null )
                     ImGearException.ThrowError( ImGearErrorCodes.OWNER_ALREADY_ASSIGNED,
                        value.GetContext().Owner != null ? Resources.ResourceStrings.SB() :
                        Resources.ResourceStrings.Sa() );
                  value.SetContext( this );
               }
               // The slot keeps its SelectionItem, with its page, index and selection state; only
               // the mark inside it is replaced.
               entry.item = value;
            }
         }
      }

      internal SelectionItem GetEntry( int index ) { return ( SelectionItem )items[index]; }

      internal bool ContainsEntry( SelectionItem entry )
      {
         foreach( SelectionItem p_item in items )
            if( p_item == entry )
               return true;
         return false;
      }

      /// <summary>
      /// <para>Adds the entry to the end of the group.</para>
      /// </summary>
      /// <returns>
      /// <para>The index of the entry in the group.</para>
      /// </returns>
      internal int AddItem( SelectionItem entry )
      {
         CheckAccess( AccessFlags.EditAccess(), this );
         // The owner must be set before this is called, because _owner is dereferenced with no
         // null check.
         _owner.Attach( entry );
         int pos = items.Add( entry );
         entry.item.SetContext( this );
         _owner.NotifyItemChanged( entry.item );
         if( _owner.ChangeTracker().A() )
            _owner.ChangeTracker().A( entry, Name );
         return pos;
      }

      /// <summary>Removes the mark at location <paramref name="index"/>.</summary>
      /// <param name="index">
      /// <para>Location of the mark to remove.</para>
      /// </param>
      public void RemoveItemAt( int index )
      {
         if( items != null && index >= 0 && index < items.Count )
         {
            SelectionItem entry = ( SelectionItem )items[index];
            // Removing a mark is gated on CopyAccess for that mark, not on EditAccess for the
            // group.
            CheckAccess( AccessFlags.CopyAccess(), entry.item );
            if( entry.item.GetKind() == ConversionCode.Encryption )
               ( ( EncryptedAnnotation )( object )entry.item ).GetContext();

            // The clone is taken before the mark is detached and nulled, so notifications and the
            // undo record still have an intact copy.
            Mark removed = ( Mark )entry.item.Clone();
            _owner.Detach( entry );
            _owner.itemSet.A( ( object )entry );
            entry.item.SetContext( null );
            entry.item = null;
            items.RemoveAt( index );
            _owner.NotifyInvalidated( removed );
            if( _owner.ChangeTracker().A() )
            {
               // The undo record rebuilds the entry from the clone with the original page, index
               // and selection, because the live entry's mark has just been set to null.
               SelectionItem copy = new SelectionItem( removed, entry.page, entry.index );
               copy.SetSelected( entry.IsSelected() );
               _owner.ChangeTracker().a( copy, Name );
            }
         }
      }

      /// <summary>
      /// <para>Removes all marks from the group.</para>
      /// </summary>
      public void RemoveAllItems()
      {
         if( items != null )
         {
            // Iterates backwards so RemoveItemAt does not shift the indexes still to be visited;
            // marks the policy refuses are skipped and stay in the group.
            for( int i = items.Count - 1; i >= 0; i-- )
               try
               {
                  RemoveItemAt( i );
               }
               catch( AccessDeniedException )
               {
               }
         }
      }

      internal void MoveSelectedTo( int position )
      {
         // The id list is captured only when tracking is active, so the before and after lists can
         // be recorded as a single reorder step.
         string old_ids = _owner.ChangeTracker().A() && _owner.ChangeTracker().B() ? _owner.BuildIdList() : string.Empty;
         ArrayList moved = new ArrayList();
         // Collected in the owner's page order rather than the group's own order, so the moved
         // marks keep their relative order, e.g. page order x,g1,y,g2 with g1 and g2 in this group
         // moves to g1,g2,x,y at the start.
         foreach( SelectionItem entry in _owner.itemSet )
            if( ContainsEntry( entry ) )
               moved.Add( entry );

         // Every moved entry is taken out of the owner set before reinsertion, so no entry appears
         // twice.
         foreach( SelectionItem entry in moved )
            _owner.itemSet.A( ( object )entry );

         // Only -1 means append to the end; any other value inserts from index 0, not at the given
         // position.
         if( position == -1 )
         {
            foreach( SelectionItem entry in moved )
            {
               _owner.itemSet.A( entry );
               _owner.NotifyStructureChanged( entry.item );
            }
         }
         else
         {
            int pos = 0;
            foreach( SelectionItem entry in moved )
            {
               _owner.itemSet.A( pos++, entry );
               _owner.NotifyStructureChanged( entry.item );
            }
         }

         if( _owner.ChangeTracker().A() && _owner.ChangeTracker().B() )
            _owner.ChangeTracker().A( _owner.BuildIdList(), old_ids );
      }

      /// <summary>
      /// <para>Moves the marks of the group to the end of the page order.</para>
      /// </summary>
      public void MoveToEnd()
      {
         // Needs edit access both without a target and for this group.
         CheckAccess( AccessFlags.EditAccess() );
         CheckAccess( AccessFlags.EditAccess(), this );
         MoveSelectedTo( -1 );
      }

      /// <summary>
      /// <para>Moves the marks of the group to the start of the page order.</para>
      /// </summary>
      public void MoveToStart()
      {
         CheckAccess( AccessFlags.EditAccess() );
         CheckAccess( AccessFlags.EditAccess(), this );
         MoveSelectedTo( 0 );
      }

      /// <summary>
      /// <para>Selects or deselects all marks in the group.</para>
      /// </summary>
      public void SetAllEnabled( bool selected )
      {
         // Opens its own batch only when no batch is already open, so a call inside an outer batch
         // merges into it instead of closing it early.
         bool in_batch = _owner.ChangeTracker().b();
         if( _owner.ChangeTracker().A() && _owner.ChangeTracker().a() && !in_batch )
            _owner.ChangeTracker().F();

         foreach( SelectionItem entry in items )
         {
            // Throws on the first mark the policy refuses, leaving earlier marks already toggled
            // and, if a batch was opened here, leaving it unclosed.
            CheckAccess( AccessFlags.EditAccess(), entry.item );
            // Marks already in the requested state are neither recorded nor reported.
            if( entry.IsSelected() != selected )
            {
               entry.SetSelected( selected );
               if( _owner.ChangeTracker().A() && _owner.ChangeTracker().a() )
                  _owner.ChangeTracker().A( entry );
               _owner.NotifyItemRemoved( entry.item );
            }
         }

         if( _owner.ChangeTracker().A() && _owner.ChangeTracker().a() && !in_batch )
            _owner.ChangeTracker().f();
      }

      /// <summary>
      /// <para>Gets a cursor over the marks of the group.</para>
      /// </summary>
      public ItemCursor GetView()
      {
         CheckAccess( AccessFlags.ReadAccess(), this );
         return new ItemCursor( this );
      }

      /// <summary>
      /// <para>Clones a new instance of the <see cref="AnnotationGroup"/> class.</para>
      /// </summary>
      /// <returns>
      /// <para>A new annotation group with copies of all marks.</para>
      /// </returns>
      public AnnotationGroup DeepCopy()
      {
         // The copy has no owner and no access policy, and its Visible starts as true whatever
         // this group's value is.
         AnnotationGroup newObj = new AnnotationGroup( _name, _description );
         newObj._category = _category;

         for( int nObjItem = 0; nObjItem < items.Count; nObjItem++ )
         {
            SelectionItem itemObj = ( SelectionItem )items[nObjItem];
            Mark source = itemObj.item;
            // Null marks are carried over as null entries, so the copy keeps the same count and
            // indexes as the source.
            Mark cloneObj = source != null ? ( Mark )source.Clone() : null;
            if( cloneObj != null )
               cloneObj.SetContext( newObj );
            SelectionItem newEntry = new SelectionItem( cloneObj, itemObj.page, itemObj.index );
            newEntry.SetSelected( itemObj.IsSelected() );
            newObj.items.Add( newEntry );
         }
         return newObj;
      }
      #endregion

      #region System.Collections.IEnumerable implement
      IEnumerator IEnumerable.GetEnumerator()
      {
         return new RecordEnumerator( this );
      }

      IItemEnumerator IPixelSource.Items()
      {
         return new RecordEnumerator( this );
      }
      #endregion
   }

   /// <summary>The enumerator over the marks of all groups of a page collection.</summary>
   internal class ObjectEnumerator : IItemEnumerator, IEnumerator
   {
      private int _index;
      private int _root_index;
      private PageCollection _pages;

      public ObjectEnumerator( PageCollection pages )
      {
         _pages = pages;

         _index = -1;
         _root_index = 0;
      }

      /// <summary>Finds the next accessible mark</summary>
      /// <returns>True if the index is not over the group range</returns>
      public bool MoveNext()
      {
         // The first call moves from -1 to 0; later calls step past the current mark before
         // searching.
         _index++;
         while( _root_index < _pages.groups.GroupCount )
         {
            AnnotationGroup group = _pages.groups[_root_index];
            while( _index < group.items.Count )
            {
               // Marks the group policy refuses to read are skipped rather than ending the
               // enumeration.
               if( group.AccessPolicy == null ||
                  group.AccessPolicy.Apply( AccessFlags.ReadAccess(), group.GetEntry( _index ).item ) )
                  return true;
               _index++;
            }
            _root_index++;
            // Each next group starts at index 0, because the increment at the top has already been
            // applied.
            _index = 0;
         }
         return false;
      }

      /// <summary>Gets the index of the current entry</summary>
      public object Current
      {
         // Yields the entry's stored index rather than the mark, so the result is only valid after
         // MoveNext has returned true.
         get { return _pages.Groups()[_root_index].GetEntry( _index ).index; }
      }

      /// <summary>Resets the enumerator</summary>
      public void Reset()
      {
         _index = -1;
         _root_index = 0;
      }
   }
}
