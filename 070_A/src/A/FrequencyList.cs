/*
 * Keeps a per-value pixel histogram as a doubly linked list sorted by ascending count, between a
 * head and a rear sentinel, so the node just before rear holds the highest count. Increment and
 * Decrement find a value's node through the nodes array, using the index GetIndex returns, and
 * slide it along the list to keep that order. Subclasses supply GetIndex, SetSource and
 * StoreMostFrequent for one sample type. Reset must run before the first Increment, because only
 * Reset links head to rear.
 */
using System;
using ImageGear.Core;

namespace A
{
	internal class FrequencyList
	{
        /// <summary>
        /// Indexed by sample value: 256 slots up to 8 bits per channel, otherwise 65536. A null
        /// slot means the value has not been counted since the last Reset.
        /// </summary>
        protected FrequencyNode[] nodes;
        protected FrequencyNode head; // Head
        protected FrequencyNode rear; // Rear

        public FrequencyList(Annotations.Model.AlignedDib dib)
        {
            int count = (dib.BitsPerChannel<=8) ? 256 : 65536;
            this.nodes = new FrequencyNode[count];
            
            this.rear = new FrequencyNode();
            this.head = new FrequencyNode();
            // The sentinel counts 0 and 0xFFFFFF bound both scans. Increment stops before rear
            // unless a count exceeds 0xFFFFFF, and Decrement stops at head because no count is
            // below 0.
            this.rear.Count = 0xFFFFFF;
            this.rear.Next = null;
            this.head.Count = 0;
            this.head.Previous = null;
        }

        public void Reset ()
        {
            // Nulling the slots drops every node and count at once, so the old links need no
            // undoing. Increment creates a fresh node on first use.
            System.Array.Clear(nodes, 0, nodes.Length);
            head.Next = rear;
            rear.Previous = head;
        }

        // Return lookup idex for current pixel
        public virtual int GetIndex (int index)
        {
            return 0;
        }

        // Remove an element from double linked list
        public void Unlink ( FrequencyNode node)
        {
            node.Previous.Next = node.Next;
            node.Next.Previous = node.Previous;
        }

        // Insert an element to double linked list
        public void Insert ( FrequencyNode node, FrequencyNode next, FrequencyNode previous)
        {
            // Links node between previous and next; the caller must unlink it first if it is
            // already in the list.
            next.Previous = previous.Next = node;
            node.Previous = previous;
            node.Next = next;
        }

        // Decrement current pixel
        public void Decrement ( int index )
        {
            // Expects the value to have been counted by Increment since the last Reset, so that
            // its slot is not null.
            FrequencyNode node = this.nodes[GetIndex(index)];

            // Remove the element containing pixel value.
            if (--node.Count == 0) {
                Unlink ( node );
                // The node stays in its slot with count 0, so a later Increment sees count 1 and
                // re-links it after head.
                node.Previous = node.Next = null;
            }
            else 
            {
                // Moves the element containing pixel value to the left.
                FrequencyNode place = node;
                // Walks left past nodes with a strictly higher count and reinserts before them.
                // For example, counts a=2, b=3, c=3 with c dropping to 2 end up ordered a, c, b.
                while (place.Previous != null && node.Count < place.Previous.Count) 
                    place = place.Previous;

                if (place != node)
                {
                    Unlink ( node );
                    Insert ( node, place, place.Previous );
                }
            }
        }

        public    virtual void SetSource ( Array values )
        {
        }

        public virtual void StoreMostFrequent ( int index )
        {
        }

        // Increment current pixel
        public void Increment ( int index )
        {
            int value = GetIndex(index);
            if ( this.nodes[value] == null )
            {
                this.nodes[value] = new FrequencyNode ();
            }

            this.nodes[value].Value = value;

            // A value counted for the first time has count 1, the lowest possible, so it goes
            // straight after head.
            if (++this.nodes[value].Count == 1)
            {
                Insert ( this.nodes[value], head.Next, head );
                return;
            }

            // Moves the element containing pixel value to the right
            FrequencyNode place = this.nodes[value];
            // Moves right only past strictly lower counts, so the node lands before any node with
            // an equal count.
            while (place.Next != null && this.nodes[value].Count > place.Next.Count) 
                place = place.Next;
            if (place != this.nodes[value])
            {
                Unlink ( this.nodes[value] );
                Insert ( this.nodes[value], place.Next, place );
            }
        }
    }
}
