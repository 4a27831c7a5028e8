using System;
using System.Collections;

using ImageGear.Core;
using Annotations;
using Annotations.Attributes;
using HistoryActions;

namespace AnnotationCollections
{
  /// <summary>
  /// <para>An <see cref="AnnotationGroupCollection"/> container holds all annotation groups of a page collection.</para>
  /// </summary>
  internal class AnnotationGroupCollection : IEnumerable
  {
    private PageCollection _owner;
    private GuardedNode _access_policy;
    internal ArrayList groups = new ArrayList();

    internal AnnotationGroupCollection( PageCollection owner )
    {
      _owner = owner;
    }

    /// <summary>
    /// <para>Adds the group <paramref name="group"/> to the list.</para>
    /// </summary>
    /// <returns>
    /// <para>An int that represents the position of the added group in the list, or -1 if the group cannot be added.</para>
    /// </returns>
    internal int AddGroup( AnnotationGroup group )
    {
      // Adding a group is checked with ViewAccess for that group, not with EditAccess.
      CheckAccess( Annotations.Attributes.AccessFlags.ViewAccess(), group );
      int pos = -1;

      if( group.NameInternal != null )
      {
        // A group already owned by a collection is rejected, so the same group cannot sit in two
        // collections.
        if( group.Owner != null )
          ImGearException.ThrowError( ImGearErrorCodes.OWNER_ALREADY_ASSIGNED, Resources.ResourceStrings.qY() );

        // A duplicate name is not an error: the group is not added, it stays unowned and -1 is
        // returned.
        if( FindGroupByName( group.NameInternal ) == null )
        {
          pos = groups.Add( group );
          group.Owner = _owner;
          // The collection policy replaces any policy the group already had, so group checks
          // follow the collection from this point on.
          group.AccessPolicy = _access_policy;
          // Marks already in the group are registered with the owner so that page order and
          // enumeration include them.
          foreach( SelectionItem entry in group.items )
            _owner.itemSet.A( entry );
        }
      }
      else
        ImGearException.ThrowError( ImGearErrorCodes.ART_NONAME_GROUP, Resources.ResourceStrings.qy() );

      return pos;
    }

    /// <summary>
    /// <para>Removes the group at location <paramref name="index"/>.</para>
    /// </summary>
    public void RemoveGroupAt( int index )
    {
      if( groups != null && index >= 0 && index < groups.Count )
      {
        CheckAccess( Annotations.Attributes.AccessFlags.CopyAccess(), groups[index] as AnnotationGroup );

        if( _owner != null )
        {
          // Refused marks stay inside the group, yet the group is still unowned and dropped from
          // the list.
          _owner.groups[index].RemoveAllItems();
          _owner.groups[index].Owner = null;
          groups.RemoveAt( index );
        }
      }
    }

    /// <summary>
    /// <para>Removes the group <paramref name="group"/>.</para>
    /// </summary>
    public void RemoveGroup( AnnotationGroup group )
    {
      if( groups != null && _owner != null )
      {
        CheckAccess( Annotations.Attributes.AccessFlags.CopyAccess(), group );
        group.RemoveAllItems();
        group.Owner = null;
        groups.Remove( group );
      }
    }

    /// <summary>
    /// <para>Removes the group named <paramref name="name"/>.</para>
    /// </summary>
    public void RemoveGroupByName( string name )
    {
      if( groups != null && _owner != null )
      {
        // The lookup runs FindGroup's read check first, so a caller without read access fails
        // before the removal check.
        AnnotationGroup group = _owner.groups[name];
        CheckAccess( Annotations.Attributes.AccessFlags.CopyAccess(), group );
        if( group != null )
          RemoveGroup( group );
      }
    }

    /// <summary>
    /// <para>Removes all groups from the list</para>
    /// </summary>
    public void RemoveAllGroups()
    {
      if( groups != null )
        for( int i = groups.Count - 1; i >= 0; i-- )
        {
          try
          {
            RemoveGroupAt( i );
          }
          catch( AccessDeniedException )
          {
          }
        }
    }

    /// <value>
    /// <para>Gets or sets the group at the specified index in the list.</para>
    /// </value>
    public AnnotationGroup this[int index]
    {
      get
      {
        CheckAccess( Annotations.Attributes.AccessFlags.ReadAccess() );
        if( index >= 0 && index < groups.Count )
          return ( AnnotationGroup )groups[index];

        // The read check runs even when the index is out of range and null is returned.
        return null;
      }
      set
      {
        if( index >= 0 && index < groups.Count )
        {
          AnnotationGroup oldObj = groups[index] as AnnotationGroup;
          CheckAccess( Annotations.Attributes.AccessFlags.CopyAccess(), oldObj );

          // The old group is released before the new value is checked, so if that check or the
          // ownership check throws, the slot still holds a group that no longer has an owner.
          if( oldObj != null )
            oldObj.Owner = null;

          // A null value is allowed and leaves an empty slot in the list.
          CheckAccess( Annotations.Attributes.AccessFlags.ViewAccess(), value );
          if( value != null )
          {
            if( value.Owner != null )
              ImGearException.ThrowError( ImGearErrorCodes.OWNER_ALREADY_ASSIGNED, Resources.ResourceStrings.qY() );

            value.Owner = _owner;
          }
          groups[index] = value;
        }
      }
    }

    /// <summary>
    /// <para>Finds a group with a name specified. Null if the group is not found.</para>
    /// </summary>
    public AnnotationGroup FindGroup( string name )
    {
      CheckAccess( Annotations.Attributes.AccessFlags.ReadAccess() );
      return FindGroupByName( name );
    }
    internal AnnotationGroup FindGroupByName( string name )
    {
      // Compares through the group's public Name getter, which runs that group's own read check
      // and can throw for a group the caller cannot read.
      if( name != null )
        foreach( AnnotationGroup group in groups )
          if( group.Name == name )
            return group;
      return null;
    }

    internal int IndexOfGroup( string name )
    {
      if( name != null )
        for( int i = 0; i < groups.Count; i++ )
          if( ( ( AnnotationGroup )groups[i] ).Name == name )
            return i;
      return -1;
    }

    /// <summary>
    /// <para>Fetches a group from the collection by name; if it is not found it will be created.</para>
    /// </summary>
    public AnnotationGroup GetOrCreateGroup( string name )
    {
      AnnotationGroup group = FindGroup( name );
      if( group == null )
      {
        group = new AnnotationGroup( name, null );
        // The check runs on the new group before it has a policy, so it tests the collection
        // policy; AddGroup checks again.
        CheckAccess( Annotations.Attributes.AccessFlags.ViewAccess(), group );
        group.AccessPolicy = _access_policy;
        // When name is null, AddGroup throws ART_NONAME_GROUP.
        AddGroup( group );
      }
      return group;
    }

    /// <value>
    /// <para>Gets the group with the specified name.</para>
    /// </value>
    public AnnotationGroup this[string name]
    {
      get { return FindGroup( name ); }
    }

    /// <value>
    /// <para>Gets the count of groups in the list.</para>
    /// </value>
    public int GroupCount
    {
      get
      {
        CheckAccess( Annotations.Attributes.AccessFlags.ReadAccess() );
        return groups.Count;
      }
    }

    public IEnumerator GetEnumerator()
    {
      CheckAccess( Annotations.Attributes.AccessFlags.ReadAccess() );
      return groups.GetEnumerator();
    }

    /// <summary>
    /// <para>Gets the object that performs the access check.</para>
    /// </summary>
    public GuardedNode AccessPolicy
    {
      get { return _access_policy; }
      internal set { _access_policy = value; }
    }

    private void CheckAccess( Annotations.Attributes.AccessFlags access )
    {
      if( _access_policy != null && !_access_policy.Apply( access ) )
        throw new AccessDeniedException( access, _owner, this );
    }
    private void CheckAccess( Annotations.Attributes.AccessFlags access, AnnotationGroup group )
    {
      if( _access_policy != null && !_access_policy.Apply( access, group ) )
        throw new AccessDeniedException( access, _owner, this );
    }
  }

  /// <summary>
  /// The cursor over the accessible marks of all groups.
  /// </summary>
  internal class ItemCursor2
  {
    private int _root_index;
    private int _index;
    private PageCollection _pages;

    public ItemCursor2( PageCollection pages )
    {
      _pages = pages;

      _root_index = 0;
      _index = -1;
    }

    /// <summary>Finds the next accessible mark</summary>
    /// <returns>True if the index is not out of group range</returns>
    public bool AdvanceToNext()
    {
      _index++;
      // Calls GroupCount and the indexer on every step, so each advance also runs the collection's
      // read check.
      while( _root_index < _pages.groups.GroupCount )
      {
        AnnotationGroup group = _pages.groups[_root_index];
        while( _index < group.items.Count )
        {
          if( group.AccessPolicy == null ||
            group.AccessPolicy.Apply( Annotations.Attributes.AccessFlags.ReadAccess(), group.GetEntry( _index ).item ) )
            return true;
          _index++;
        }
        _root_index++;
        _index = 0;
      }
      return false;
    }

    /// <summary>Gets the current mark</summary>
    public Mark CurrentItem
    {
      // Only valid after AdvanceToNext has returned true; before that _index is -1, and after the
      // end _root_index is past the last group.
      get { return _pages.Groups()[_root_index].GetEntry( _index ).item; }
    }
  }
}
