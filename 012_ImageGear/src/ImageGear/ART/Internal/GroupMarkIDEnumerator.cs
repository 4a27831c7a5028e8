/*
 * Yields the ids of a group's members in list order, not the marks. MoveNext compares with the
 * group's Count, which needs View rights, while Current reads the member directly. Reset starts
 * again from -1.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using ImageGear.Core;
using ImageGear.ART;

namespace ImageGear.ART.Internal
{ internal class GroupMarkIDEnumerator: IImGearARTMarkIDEnumerator, IEnumerator 
  { private int index = -1; 
    private ImGearARTGroup group; 
    public GroupMarkIDEnumerator(ImGearARTGroup group)
    { this.group = group; 
      this.index = -1; 
    }
    
    public bool MoveNext()
    { this.index++; 
      return (this.index < this.group.Count); 
    }
    public Object Current
    { get 
     { return this.group.InternalGet(this.index).list_item_id; 
     }
    }
    public void Reset()
    { this.index = -1; 
    }
  }
}
