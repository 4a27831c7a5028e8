/*
 * Member records pair a mark with its coordinates type, id and selection flag. The mark list keeps
 * members in an order that can be rebuilt from a list of ids. The Internal properties give the
 * record's fields under the names other code reads. The list compares members by reference and
 * ignores out-of-range removals.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using ImageGear.Core;
using ImageGear.ART;

namespace ImageGear.ART.Internal
{ internal class ImGearARTGroupMember
  { private bool selected; 
    public ImageGear.ART.ImGearARTMark list_item; 
    public ImageGear.ART.ImGearARTCoordinatesType COORDINATES; 
    public int list_item_id; 
    /// <summary>
    /// Writes the id into the mark too, so the two agree. The mark must not be null.
    /// </summary>
    public ImGearARTGroupMember(ImageGear.ART.ImGearARTMark mark, ImageGear.ART.ImGearARTCoordinatesType coordinates, int id)
    { this.list_item = mark; 
      this.COORDINATES = coordinates; 
      this.list_item_id = id; 
      mark.Id = id; 
    }
    public bool SELECTED 
    { get 
      { return this.selected; 
      }
      set 
      { this.selected = value; 
      }
    }
    // the names the page, the history and the readers use for the members above
    internal ImageGear.ART.ImGearARTMark Mark { get { return this.list_item; } set { this.list_item = value; } }
    internal int ID { get { return this.list_item_id; } }
    internal ImageGear.ART.ImGearARTCoordinatesType CoordinatesType { get { return this.COORDINATES; } set { this.COORDINATES = value; } }
    internal bool IsSelected { get { return this.SELECTED; } set { this.SELECTED = value; } }
  }
  
  internal class ImGearARTMarkList: IEnumerable
  { internal ArrayList items = new ArrayList(); 
    public ImGearARTMarkList()
    { }
    
    /// <summary>
    /// Each semicolon-separated id is searched for from its target position onward and moved to
    /// that position. Listed members end at the front in the given order, and the rest keep their
    /// order after them. Example: ids 5, 7, 9 with order "9;5" become 9, 5, 7. Only as many
    /// positions as the shorter list are handled. A missing id, or an entry that isn't a number,
    /// leaves its position as it is.
    /// </summary>
    internal void Reorder(string order)
    { string[] temp; 
      int len; 
      int i; 
      int j; 
      int val; 
      object movedObj = null; 
      
      string p = order.Trim(); 
      
      if (order.Length == 0) 
        return; 
        
      temp = order.Split(new char[]{';'}); 
      len = Math.Min(temp.Length, this.items.Count); 
      
      for (i = 0; i < len; i++) 
      { movedObj = null; 
        
        for (j = i; j < this.items.Count; j++) 
        { val = -1; 
        
          try 
          { val = int.Parse(temp[i]); 
          }
          catch (Exception) 
          { val = -1; 
          }
          if (((ImGearARTGroupMember) this.items[j]).list_item_id == val) 
          { movedObj = this.items[j]; 
            break; 
          }
        }
        
        if (movedObj != null) 
        { this.items.Remove(movedObj); 
          this.items.Insert(i, movedObj); 
        }
      }
    }
    
    internal int Add(ImGearARTGroupMember member)
    { return this.items.Add(member); 
    }
    internal void Insert(int index, ImGearARTGroupMember member)
    { this.items.Insert(index, member); 
    }
    /// <summary>
    /// Negative or too-large indexes are ignored rather than thrown.
    /// </summary>
    public void RemoveAt(int index)
    { if (index >= 0) 
      { if (index < this.items.Count) 
          this.items.RemoveAt(index); 
      }
    }
    
    public void Clear()
    { if (this.items != null) 
        this.items.Clear(); 
    }
    
    /// <summary>
    /// Removes only the first entry that is the same object, and reports whether one was found.
    /// </summary>
    public bool Remove(object member)
    { int i; 
      
      for (i = 0; i < this.items.Count; i++) 
      { if (this.items[i] == member) 
        { this.items.RemoveAt(i); 
          return true; 
        }
      }
      return false; 
    }
    
    public ImGearARTGroupMember this[int index]
    { get 
      { return (ImGearARTGroupMember) this.items[index]; 
      }
    }
    
    internal ImGearARTGroupMember Get(int index)
    {  return (ImGearARTGroupMember) this.items[index]; 
    }
    
    public int Count 
    { get 
      { return this.items.Count; 
      }
    }
    public IEnumerator GetEnumerator()
    { return this.items.GetEnumerator(); 
    }
  }
}
