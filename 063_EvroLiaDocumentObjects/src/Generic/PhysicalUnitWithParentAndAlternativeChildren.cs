/*
 * Generic container node that keeps its children in an AlternativeDocumentObjectList and maintains
 * a two-way link with them. Adding a child detaches it from any former parent and sets its Parent
 * to this unit; removing a child clears that link. Children must also support source tracking and
 * data comparison, which lets Merge combine this unit's children with another's under a
 * MergeStrategy.
 */
using System.Collections.Generic;
using EvroLia.Messaging;
using EvroLia.Serialization;

namespace EvroLia.DocumentObjects.Generic
{

  [XmlSerializable]
  public class PhysicalUnitWithParentAndAlternativeChildren<ParentT, ChildT> 
    : PhysicalUnitWithParent<ParentT>, IDocumentObjectWithChildren where ParentT : class, IDocumentObjectWithChildren
                                                                   where ChildT : class, IDocumentObjectWithParent, IDocumentObjectWithDataComparisonAndSource
  {
    protected AlternativeDocumentObjectList<ChildT> _children = new AlternativeDocumentObjectList<ChildT>();


    public PhysicalUnitWithParentAndAlternativeChildren() { }

    /// <summary>
    /// Produces a new unit of this exact generic class that holds a CloneData copy of every child,
    /// in the same order.
    /// </summary>
    public override IDocumentObject CloneData()
    {
      PhysicalUnitWithParentAndAlternativeChildren<ParentT, ChildT> newPhysU = new PhysicalUnitWithParentAndAlternativeChildren<ParentT, ChildT>();
      foreach (ChildT child in _children)
      {
        ChildT childClone = (ChildT) child.CloneData();
        newPhysU.AddChild(childClone);
      }
      return newPhysU;
    }
    
    /// <summary>
    /// Empty when there is no list, no child, or only empty children. The scan stops at the first
    /// non-empty child, so with three children whose second is non-empty it returns false after two
    /// calls.
    /// </summary>
    public override bool FinalResultEmpty()
    {
      bool empty = false;
      if (_children == null)
      {
        empty = true;
      } 
      else if (_children.Count == 0)
      {
        empty = true;
      }
      else
      {
        bool contentNonempty = false;
        foreach(ChildT child in _children)
        {
          if (!child.FinalResultEmpty())
          {
            contentNonempty = true; // at least some child is non-empty 
            break;
          }
        }
        empty = !contentNonempty;
      }
      return empty;
    }

    public override string ToString()
    {
      return $"{GetType()}: {_children.Count} Child(ren)";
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
    /// Any current parent, this unit included, is asked to remove the child first, so re-adding an
    /// existing child moves it to the end; objects of the wrong type raise a NotApplicable Hint.
    /// </summary>
    [XmlAddChildMethod]
    public virtual void AddChild(IDocumentObject child)
    {
      if (!(child is IDocumentObjectWithParent childP))
      {
        throw new Hint(hintType: HintType.NotApplicable);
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
    }
    /// <summary>
    /// Detaching happens before insertion, so for children [a, b, c], InsertChild(0, c) first
    /// yields [a, b] and then [c, a, b].
    /// </summary>
    public virtual void InsertChild(int position, IDocumentObject child)
    {
      if (!(child is IDocumentObjectWithParent childP))
      {
        throw new Hint(hintType: HintType.NotApplicable);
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
    }
    public bool RemoveChild(IDocumentObject childCandidate)
    {
      if (!(childCandidate is ChildT child))
      {
        return false;
      }
      child.Parent = null;
      return _children.Remove(child);
    }
    public void RemoveChild(int i)
    {
      _children[i].Parent = null;
      _children.RemoveAt(i);
    }

    /// <summary>
    /// Delegates to the candidate's own ancestor search, so the candidate must implement
    /// IDocumentObjectWithParent.
    /// </summary>
    public bool HasDescendant(IDocumentObject otherDocObj)
    {
      return (otherDocObj as IDocumentObjectWithParent).HasAncestor(this);
    }

    #endregion

    /// <summary>
    /// Rebuilds the child list from the list-level merge result, adding a clone of each merged
    /// child so this unit owns fresh instances.
    /// </summary>
    public void Merge(PhysicalUnitWithParentAndAlternativeChildren<ParentT,ChildT> other, MergeStrategy strategy)
    {
      AlternativeDocumentObjectList<ChildT> mergedChildren = _children.Merge(other._children, strategy);
      _children.Clear();
      foreach (ChildT child in mergedChildren)
      {
        var childClone = (ChildT) child.CloneData();
        AddChild(childClone);
      }
    }
  }
}
