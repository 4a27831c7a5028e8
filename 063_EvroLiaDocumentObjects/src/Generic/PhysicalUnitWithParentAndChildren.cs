/*
 * Generic container node that keeps typed children in a DocumentObjectList with a two-way parent
 * link. Each add, insert or removal that gets past the argument checks ends by calling
 * PassGeometryChange, so geometry-bearing subclasses learn that their children changed. Unlike the
 * alternative-children variant, adding an object that is already parented here does nothing.
 */
using System.Collections.Generic;
using EvroLia.Messaging;
using EvroLia.Serialization;

namespace EvroLia.DocumentObjects.Generic
{
  [XmlSerializable]
  public class PhysicalUnitWithParentAndChildren<ParentT, ChildT> 
    : PhysicalUnitWithParent<ParentT>, IDocumentObjectWithChildren where ParentT : class, IDocumentObjectWithChildren
                                                                   where ChildT : class, IDocumentObjectWithParent
  {
    protected DocumentObjectList<ChildT> _children = new DocumentObjectList<ChildT>();

    public PhysicalUnitWithParentAndChildren() { }

    /// <summary>
    /// Builds a fresh instance of this exact generic class and attaches a CloneData copy of each
    /// child, in order, through AddChild.
    /// </summary>
    public override IDocumentObject CloneData()
    {
      PhysicalUnitWithParentAndChildren<ParentT, ChildT> newPhysU = new PhysicalUnitWithParentAndChildren<ParentT, ChildT>();
      foreach (ChildT child in _children)
      {
        ChildT childClone = (ChildT) child.CloneData();
        newPhysU.AddChild(childClone);
      }
      return newPhysU;
    }
    /// <summary>
    /// Returns true for a missing or empty list. Otherwise it returns true only when all children
    /// report empty, stopping at the first non-empty one.
    /// </summary>
    public override bool FinalResultEmpty()
    {
      bool empty = false;
      if (_children == null)
      {
        empty = true;
      }
      // none given
      else if (_children.Count == 0)
      {
        empty = true;
      }
      // check children
      else
      {
        bool contentNonempty = false;
        foreach (ChildT child in _children)
        {
          if (!child.FinalResultEmpty())
          {
            // 	at least some child is non-empty
            contentNonempty = true;
            break;
          }
        }
        empty = !contentNonempty;
      }
      return empty;
    }
    #region IDocumentObjectWithChildren members

    [XmlChildren]
    public IEnumerable<IDocumentObject> Children
    {
      get
      {
        return _children;
      }
    }

    public override string ToString()
    {
      return $"{GetType()}: {_children.Count} Child(ren)";
    }

    public int GetNumberOfChildren()
    {
      return _children.Count;
    }


    public IDocumentObject GetChild(int i)
    {
      return _children[i];
    }

    public int GetChildIndex(IDocumentObject childCandidate)
    {
      if (!(childCandidate is ChildT child))
      {
        return -1;
      }
      else
      {
        return _children.IndexOf(child);
      }
    }

    /// <summary>
    /// Wrong-typed objects raise a NotApplicable Hint. An object already parented here stays where
    /// it is; any other current parent gives the object up before it is appended.
    /// </summary>
    [XmlAddChildMethod]
    public virtual void AddChild(IDocumentObject child)
    {
      if (!(child is IDocumentObjectWithParent childP))
      {
        throw new Hint(hintType: HintType.NotApplicable);
      }
	  // check whether the child is actually already contained 
	  if(childP.Parent == this)
	  {
	  	return;
	  }
      // ensure that we have somehow meaningful input 
      if(childP.Parent != null)
      {
        childP.Parent.RemoveChild(child);
      }
      if(!(childP is ChildT childT))
      {
        throw new Hint(hintType: HintType.NotApplicable);
      }
      _children.Add(childT);
      childT.Parent = this;
      PassGeometryChange();
    }
    /// <summary>
    /// Position is ignored for a child this unit already holds: with children [a, b],
    /// InsertChild(0, b) leaves [a, b] unchanged.
    /// </summary>
    public void InsertChild(int position, IDocumentObject child)
    {
      if (!(child is IDocumentObjectWithParent childP))
      {
        throw new Hint(hintType: HintType.NotApplicable);
      }
	  // check whether the child is actually already contained 
	  if(childP.Parent == this)
	  {
	  	return;
	  }
      // ensure that we have somehow meaningful input 
      if(childP.Parent != null)
      {
        childP.Parent.RemoveChild(child);
      }
      if(!(childP is ChildT childT))
      {
        throw new Hint(hintType: HintType.NotApplicable);
      }
      _children.Insert(position, childT);
      childT.Parent = this;
      PassGeometryChange();
    }
    /// <summary>
    /// Clears the parent link and signals a geometry change before reporting whether the list held
    /// the child.
    /// </summary>
    public virtual bool RemoveChild(IDocumentObject childCandidate)
    {
      if (!(childCandidate is ChildT child))
      {
        return false;
      }
      child.Parent = null;
      bool result = _children.Remove(child);
      PassGeometryChange();
      return result;
    }
    /// <summary>
    /// Removes from the end so the remaining indexes never shift, and goes through the virtual
    /// RemoveChild so overrides see each removal.
    /// </summary>
    public virtual void RemoveAllChildren()
    {
      while (_children.Count > 0)
      {
        RemoveChild(_children[_children.Count - 1]);
      }
    }
    public virtual void RemoveChild(int i)
    {
      _children[i].Parent = null;
      _children.RemoveAt(i);
      PassGeometryChange();
    }

    /// <summary>
    /// The candidate must implement IDocumentObjectWithParent, since its own HasAncestor does the
    /// search.
    /// </summary>
    public bool HasDescendant(IDocumentObject otherDocObj)
    {
      return (otherDocObj as IDocumentObjectWithParent).HasAncestor(this);
    }

    #endregion
  }
}
