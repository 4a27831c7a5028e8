/*
 * Stores a rooted tree as linked node objects, where each node holds its data, its costs, a
 * reference to its parent and a list of references to its children. InsertNode attaches a new node
 * under a given parent. RemoveNode splices a node out and hands its children to that node's
 * parent. The two iterators follow the links from Root and lazily yield each node's data. The
 * visited checks compare nodes through the default Equals, which for this node class is reference
 * equality.
 */
namespace EvroLia.Tree
{
    //similar to Tree_AdjacencyList
    //most important difference: class reference -> integer reference
    //Reference-Based-Tree: - root points to several children, children point at their parent, ...
    public class Tree_ReferenceBased<TData, TCosts>
    {
        /// <summary>
        /// A node starts with a null parent and a null Children list; the tree's insert and remove
        /// methods set both through the internal setters.
        /// </summary>
        public class Tree_ReferenceBased_Node
        {
            protected TData _data;
            protected TCosts _costs;
            protected Tree_ReferenceBased_Node _parent;
            protected System.Collections.Generic.List<Tree_ReferenceBased_Node> _children;

            public Tree_ReferenceBased_Node()
            {
                Initialize(default(TData), default(TCosts));
            }

            public Tree_ReferenceBased_Node(TData data, TCosts costs)
            {
                Initialize(data, costs);
            }

            public TData Data
            {
                get { return _data; }
                private set { _data = value; }
            }

            public TCosts Costs
            {
                get { return _costs; }
                private set { _costs = value; }
            }

            public Tree_ReferenceBased_Node Parent
            {
                get { return _parent; }
                internal set { _parent = value; }
            }

            public System.Collections.Generic.List<Tree_ReferenceBased_Node> Children
            {
                get { return _children; }
                internal set { _children = value; }
            }

            /// <summary>
            /// Sets only data and costs, so _parent and _children keep their null defaults.
            /// </summary>
            protected void Initialize(TData data, TCosts costs)
            {
                _data = data;
                _costs = costs;
            }

        }

        private class NodeInfo
        {
            internal Tree_ReferenceBased_Node _TreeNode;
            /// <summary>
            /// Index into the node's Children of the next child to try; the depth-first loop
            /// advances it through the reference held on the stack.
            /// </summary>
            internal int _ActiveChildIndex;

            internal NodeInfo(Tree_ReferenceBased_Node treeNode, int activeChildIndex)
            {
                _TreeNode = treeNode;
                _ActiveChildIndex = activeChildIndex;
            }
        }

        /// <summary>
        /// Root has a public setter, so a caller can swap in another node as the whole tree.
        /// </summary>
        protected Tree_ReferenceBased_Node _root;

        public Tree_ReferenceBased()
        {
            Root = new Tree_ReferenceBased_Node();
        }

        public Tree_ReferenceBased(TData data, TCosts costs)
        {
            Root = new Tree_ReferenceBased_Node(data, costs);
        }

        public Tree_ReferenceBased(TData data)
        {
            Root = new Tree_ReferenceBased_Node(data, default(TCosts));
        }

        //Methods
        public Tree_ReferenceBased_Node InsertNode(Tree_ReferenceBased_Node parent, TData data, TCosts costs)
        {
            // Creates the node, creates the parent's child list if needed, links parent and child
            // both ways and returns the new node. parent must not be null.
            Tree_ReferenceBased_Node newNode = new Tree_ReferenceBased_Node(data, costs);
            if (parent.Children == null)
            {
                parent.Children = new System.Collections.Generic.List<Tree_ReferenceBased_Node>();
            }
            newNode.Parent = parent;
            parent.Children.Add(newNode);
            return newNode;
        }

        /// <summary>
        /// Same as above, but the new node holds default data and costs.
        /// </summary>
        public Tree_ReferenceBased_Node InsertNode(Tree_ReferenceBased_Node parent)
        {
            Tree_ReferenceBased_Node newNode = new Tree_ReferenceBased_Node();
            if(parent.Children == null)
            {
                parent.Children = new System.Collections.Generic.List<Tree_ReferenceBased_Node>();
            }
            newNode.Parent = parent;
            parent.Children.Add(newNode);
            return newNode;
        }

        /// <summary>
        /// Moves waste's children, in their order, to the end of its parent's child list and
        /// repoints each one to that parent. waste must have a parent: for Root, temp1 is null and
        /// the call throws NullReferenceException.
        /// </summary>
        public void RemoveNode(Tree_ReferenceBased_Node waste)
        {
            Tree_ReferenceBased_Node temp1 = waste.Parent;
            waste.Parent = null;
            System.Collections.Generic.List<Tree_ReferenceBased_Node> temp2 = null;
            if(waste.Children != null)
            {
                temp2 = waste.Children;
                waste.Children = null;
            }
            // Removes the first entry equal by reference to waste.
            temp1.Children.Remove(waste);
            if(temp2 != null)
            {
                foreach (Tree_ReferenceBased_Node child in temp2)
                {
                    temp1.Children.Add(child);
                    child.Parent = temp1;
                }
            }
        }

        public Tree_ReferenceBased_Node Root
        {
            get
            {
                return _root;
            }
            set
            {
                _root = value;
            }
        }

        /// <summary>
        /// Pre-order walk that uses a stack of cursors: peek, take the next unvisited child, yield
        /// it and push it, and close and pop a node once its children are exhausted. Example: Root
        /// A with children [B,C] and B with child D yields A, B, D, C.
        /// </summary>
        public System.Collections.IEnumerable DepthFirstIterator()
        {
		    System.Collections.Generic.Stack<NodeInfo> openNodes = new System.Collections.Generic.Stack<NodeInfo>();
		    NodeInfo rootInfo = new NodeInfo(Root, 0);
		    openNodes.Push(rootInfo);
		    yield return Root.Data;

		    System.Collections.Generic.List<Tree_ReferenceBased_Node> closedNodes = new System.Collections.Generic.List<Tree_ReferenceBased_Node>();

		    while (openNodes.Count > 0)
		    {
			    NodeInfo currentInfo = openNodes.Peek();

                int numOfChildren = 0;
                if(currentInfo._TreeNode.Children != null)
                {
                    numOfChildren = currentInfo._TreeNode.Children.Count;
                }

    			if (currentInfo._ActiveChildIndex < numOfChildren)
    			{
    				Tree_ReferenceBased_Node child = currentInfo._TreeNode.Children[currentInfo._ActiveChildIndex];
                    currentInfo._ActiveChildIndex++;
                    // Passing over children already on the stack or closed keeps a node shared by
                    // several parents from being yielded twice.
                    bool skip = false;
                    foreach(NodeInfo info in openNodes)
                    {
                        if(info._TreeNode == child)
                        {
                            skip = true;
                            break;
                        }
                    }
                    if(closedNodes.Contains(child))
                    {
                        skip = true;
                    }
                    if(!skip)
                    {
                        yield return child.Data;
                        NodeInfo newInfo = new NodeInfo(child, 0);
                        openNodes.Push(newInfo);
                    }
    			}
    			else
    			{
                    closedNodes.Add(currentInfo._TreeNode);
    				openNodes.Pop();
    			}
    		}
        }

        /// <summary>
        /// Level-order walk that yields each node when it is enqueued; for the example above it
        /// gives A, B, C, D.
        /// </summary>
        public System.Collections.IEnumerable BreadthFirstIterator()
        {
            System.Collections.Generic.Queue<Tree_ReferenceBased_Node> openNodes = new System.Collections.Generic.Queue<Tree_ReferenceBased_Node>();
            openNodes.Enqueue(Root);
            yield return Root.Data;

            System.Collections.Generic.List<Tree_ReferenceBased_Node> closedNodes = new System.Collections.Generic.List<Tree_ReferenceBased_Node>();

            while(openNodes.Count > 0)
            {
                Tree_ReferenceBased_Node current = openNodes.Dequeue();
                closedNodes.Add(current);

                if(current.Children != null)
                {
                    foreach (Tree_ReferenceBased_Node child in current.Children)
                    {
                        if(!openNodes.Contains(child) && !closedNodes.Contains(child))
                        {
                            openNodes.Enqueue(child);
                            yield return child.Data;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Sets only the root reference; the subclass's copy constructor calls it.
        /// </summary>
        protected void Initialize(Tree_ReferenceBased_Node root)
        {
            _root = root;
        }
    }

}
