/*
 * Stores a rooted tree as one list of nodes addressed by integer index, where each node keeps its
 * data, its costs, its parent's index and a list of its children's indices. The constructors
 * create the root first, so it sits at index 0. InsertNode appends each new node to the end of the
 * list, and nothing shown here takes entries out, so an index stays fixed once handed out.
 * RemoveNode unlinks a node and hands its children to its parent but leaves its slot in the list.
 * The two iterators follow the child links from index 0 and lazily yield each reached node's data.
 */
namespace EvroLia.Tree
{
    //similar to Tree_ReferenceBased
    //most important difference: class reference -> integer reference
    //Adjacency List: = list/vector of nodes (including links between them)
    public class Tree_AdjacencyList<TData, TCosts>
    {
        /// <summary>
        /// Bookkeeping for one entry on the depth-first stack: the node's index and a cursor into
        /// its children.
        /// </summary>
        private class NodeInfo
        {
            internal int _TreeNode; //index of tree node
            /// <summary>
            /// Position in the node's Children of the next child to look at. DepthFirstIterator
            /// advances it in place, which works because NodeInfo is a class and the stack holds
            /// references to it.
            /// </summary>
            internal int _ActiveChildIndex;

            internal NodeInfo(int treeNode, int activeChildIndex)
            {
                _TreeNode = treeNode;
                _ActiveChildIndex = activeChildIndex;
            }
        }

        /// <summary>
        /// One slot in the tree's list; its links are indices into that list, and Children stays
        /// null until the first child is inserted.
        /// </summary>
        protected class Tree_AdjacencyList_Node
        {
            protected TData _data;
            protected TCosts _costs;
            /// <summary>
            /// Index of the parent node, or UnsetParent for the root and for a removed node.
            /// </summary>
            protected int _parent;
            protected System.Collections.Generic.List<int> _children;

            public Tree_AdjacencyList_Node()
            {
                Initialize(default(TData), default(TCosts), UnsetParent);
            }

            public Tree_AdjacencyList_Node(TData data, TCosts costs)
            {
                Initialize(data, costs, UnsetParent);
            }
            
            public Tree_AdjacencyList_Node(TData data, TCosts costs, int parentIndex)
            {
                Initialize(data, costs, parentIndex);
            }

            public TData Data
            {
                get { return _data; }
                // Data and Costs are fixed after construction, since only Initialize inside the
                // node sets them.
                private set { _data = value; }
            }
            
            public TCosts Costs
            {
                get { return _costs; }
                private set { _costs = value; }
            }

            public int Parent
            {
                get { return _parent; }
                internal set { _parent = value; }
            }

            public System.Collections.Generic.List<int> Children
            {
                get { return _children; }
                internal set { _children = value; }
            }

            protected  void Initialize(TData data, TCosts costs, int parentIndex)
            {
                Data = data;
                Costs = costs;
                Parent = parentIndex;
            }
        }

        /// <summary>
        /// A capacity of -1 (the same value as UnsetParent) tells the capacity constructor to let
        /// the list grow from its default size.
        /// </summary>
        public const int DefaultCapacity = UnsetParent;
        public const int UnsetParent = -1;
        public const int RootIndex = 0;
        /// <summary>
        /// Taken from the other tree by the copy constructor; the other constructors leave it null.
        /// </summary>
        protected System.Collections.Generic.List<int> _RemovedNodeIndices;
        protected System.Collections.Generic.List<Tree_AdjacencyList_Node> _Nodes;

        public Tree_AdjacencyList()
        {
            _Nodes = new System.Collections.Generic.List<Tree_AdjacencyList_Node>();
            Tree_AdjacencyList_Node newNode = new Tree_AdjacencyList_Node();
            _Nodes.Add(newNode);
        }

        public Tree_AdjacencyList(
            TData data, TCosts costs, int capacity)
        {
            // Example: capacity 100 preallocates room for 100 nodes, while -1 uses the
            // parameterless List constructor. Other negative values make the List constructor
            // throw ArgumentOutOfRangeException.
            if(capacity == DefaultCapacity)
            {
                _Nodes = new System.Collections.Generic.List<Tree_AdjacencyList_Node>();
            }
            else
            {
                _Nodes = new System.Collections.Generic.List<Tree_AdjacencyList_Node>(capacity);
            }
            Tree_AdjacencyList_Node newNode = new Tree_AdjacencyList_Node(data, costs);
            _Nodes.Add(newNode);
        }

        public Tree_AdjacencyList(TData data, TCosts costs)
        {
            _Nodes = new System.Collections.Generic.List<Tree_AdjacencyList_Node>();
            Tree_AdjacencyList_Node newNode = new Tree_AdjacencyList_Node(data, costs);
            _Nodes.Add(newNode);
        }

        public Tree_AdjacencyList(TData data)
        {
            _Nodes = new System.Collections.Generic.List<Tree_AdjacencyList_Node>();
            Tree_AdjacencyList_Node newNode = new Tree_AdjacencyList_Node(data, default(TCosts));
            _Nodes.Add(newNode);
        }

        /// <summary>
        /// The new tree uses the same node list and removed-index list as other, not copies, so
        /// inserts or removals through either tree show in both.
        /// </summary>
        public Tree_AdjacencyList(Tree_AdjacencyList<TData, TCosts> other)
        {
            this.Initialize(other._Nodes, other._RemovedNodeIndices);
        }

        /// <summary>
        /// Returns the new node's list position, which is the count minus one after the append. For
        /// example, with nodes 0..2 present the new node gets index 3 and is added at the end of
        /// the parent's Children. parentIndex must be an existing index or the indexer throws.
        /// </summary>
        public int InsertNode(int parentIndex, TData data, TCosts costs)
        {
            Tree_AdjacencyList_Node newNode = new Tree_AdjacencyList_Node(data, costs);
            // Children is created lazily, so leaf nodes carry null rather than an empty list.
            if (_Nodes[parentIndex].Children == null)
            {
                _Nodes[parentIndex].Children = new System.Collections.Generic.List<int>();
            }
            _Nodes.Add(newNode);

            int newNodeIndex = _Nodes.Count - 1;
            newNode.Parent = parentIndex;
            _Nodes[parentIndex].Children.Add(newNodeIndex);
            return newNodeIndex;
        }
        /// <summary>
        /// Same as the overload above, but the new node holds default data and costs.
        /// </summary>
        public int InsertNode(int parentIndex)
        {
            Tree_AdjacencyList_Node newNode = new Tree_AdjacencyList_Node();
            if (_Nodes[parentIndex].Children == null)
            {
                _Nodes[parentIndex].Children = new System.Collections.Generic.List<int>();
            }
            _Nodes.Add(newNode);

            int newNodeIndex = _Nodes.Count - 1;
            newNode.Parent = parentIndex;
            _Nodes[parentIndex].Children.Add(newNodeIndex);
            return newNodeIndex;
        }

        /// <summary>
        /// Reattaches the removed node's children after the parent's remaining children. Example:
        /// root 0 with children [1,2] and node 1 with children [3,4]; RemoveNode(1) leaves root
        /// children [2,3,4], with 3 and 4 now pointing to 0. The root can't be removed, because its
        /// parent is UnsetParent and indexing with -1 throws.
        /// </summary>
        public void RemoveNode(int wasteIndex)
        {
            int temp1 = _Nodes[wasteIndex].Parent;
            // The slot stays in the list so later indices don't shift; the removed node is left
            // with no parent and no children.
            _Nodes[wasteIndex].Parent = UnsetParent;
            System.Collections.Generic.List<int> temp2 = null;
            if(_Nodes[wasteIndex].Children != null)
            {
                temp2 = _Nodes[wasteIndex].Children;
                _Nodes[wasteIndex].Children = null;
            }
            _Nodes[temp1].Children.Remove(wasteIndex);
            if(temp2 != null)
            {
                foreach (int child in temp2)
                {
                    _Nodes[temp1].Children.Add(child);
                    _Nodes[child].Parent = temp1;
                }
            }
        }

        public TData GetData(int index)
        {
            return _Nodes[index].Data;
        }

        public TCosts GetCosts(int index)
        {
            return _Nodes[index].Costs;
        }

        public int GetParentIndex(int index)
        {
            return _Nodes[index].Parent;
        }

        public int GetNumberOfChildren(int index)
        {
            int result = 0;
            if(_Nodes[index].Children != null)
            {
                result = _Nodes[index].Children.Count;
            }
            return result;
        }

        /// <summary>
        /// Returns the node's own list rather than a copy, and null for a leaf.
        /// </summary>
        public System.Collections.Generic.ICollection<int> GetChildren(int index)
        {
            return _Nodes[index].Children;
        }

        /// <summary>
        /// Yields data in pre-order starting at index 0, as non-generic objects. Each pass peeks at
        /// the top entry. If its cursor has children left, it takes the next child and, unless that
        /// child is on the stack or closed, yields and pushes it. Otherwise it closes and pops the
        /// entry. Example: root 0 with children [1,2] and node 1 with child [3] yields 0, 1, 3, 2.
        /// </summary>
        public System.Collections.IEnumerable DepthFirstIterator()
        {
    		System.Collections.Generic.Stack<NodeInfo> openNodes = new System.Collections.Generic.Stack<NodeInfo>();
    		NodeInfo rootInfo = new NodeInfo(RootIndex, 0);
    		openNodes.Push(rootInfo);

    		yield return _Nodes[RootIndex].Data;

    		System.Collections.Generic.List<int> closedNodeIndices = new System.Collections.Generic.List<int>();

    		while (openNodes.Count > 0)
    		{
    			NodeInfo currentInfo = openNodes.Peek();

    			int numOfChilds = 0;
    			if(_Nodes[currentInfo._TreeNode].Children != null)
    			{
    				numOfChilds = _Nodes[currentInfo._TreeNode].Children.Count;
    			}

    			if (currentInfo._ActiveChildIndex < numOfChilds)
    			{
    				int childIndex = _Nodes[currentInfo._TreeNode].Children[currentInfo._ActiveChildIndex];
    				currentInfo._ActiveChildIndex++;
    				// A child already on the stack or already closed is passed over, so a node
    				// listed under more than one parent is yielded once.
    				bool skip = false;
    				foreach (NodeInfo info in openNodes)
    				{
    					if (info._TreeNode == childIndex)
    					{
    						skip = true;
    						break;
    					}
    				}
    				if (closedNodeIndices.Contains(childIndex))
    				{
    					skip = true;
    				}
    				if (!skip)
    				{
    					yield return _Nodes[childIndex].Data;
    					NodeInfo newInfo = new NodeInfo(childIndex, 0);
    					openNodes.Push(newInfo);
    				}
    			}
    			else
    			{
    				closedNodeIndices.Add(currentInfo._TreeNode);
    				openNodes.Pop();
    			}
    		}
    	}

        /// <summary>
        /// Yields data level by level from index 0, yielding each node when it is queued rather
        /// than when it is dequeued. The example above gives 0, 1, 2, 3.
        /// </summary>
        public System.Collections.IEnumerable BreadthFirstIterator()
        {
            System.Collections.Generic.Queue<int> openNodes = new System.Collections.Generic.Queue<int>();
            openNodes.Enqueue(RootIndex);
            yield return _Nodes[RootIndex].Data;

            System.Collections.Generic.List<int> closedNodeIndices = new System.Collections.Generic.List<int>();

            while(openNodes.Count > 0)
            {
                int currentIndex = openNodes.Dequeue();
                closedNodeIndices.Add(currentIndex);

                if(_Nodes[currentIndex].Children != null)
                {
                    foreach(int child in _Nodes[currentIndex].Children)
                    {
                        // Both checks make a node reached twice be queued and yielded only once.
                        if(!openNodes.Contains(child) && !closedNodeIndices.Contains(child))
                        {
                            openNodes.Enqueue(child);
                            yield return _Nodes[child].Data;
                        }
                    }
                }
            }
        }


        protected void Initialize(
            System.Collections.Generic.List<Tree_AdjacencyList_Node> nodes,
            System.Collections.Generic.List<int> removedNodeIndices)
        {
            _Nodes = nodes;
            _RemovedNodeIndices = removedNodeIndices;
        }
    }
}
