/*
 * Extends the reference-based tree with a flat list of its nodes in insertion order, so a node can
 * also be reached by the integer index that InsertNode reports through its out parameter. Each
 * constructor puts the root at index 0. After that, the list grows only through the InsertNode
 * overloads declared here; the inherited InsertNode and RemoveNode leave it unchanged.
 */
namespace EvroLia {

    public class Tree_ReferenceBased_WithNodeList<TData, TCosts> : Tree.Tree_ReferenceBased<TData, TCosts>
    {
        protected System.Collections.Generic.List<Tree_ReferenceBased_Node> _nodes;

        /// <summary>
        /// The base parameterless constructor runs first and builds its own root, which this
        /// assignment replaces.
        /// </summary>
        public Tree_ReferenceBased_WithNodeList()
        {
            Root = new Tree_ReferenceBased_Node();
            _nodes = new System.Collections.Generic.List<Tree_ReferenceBased_Node>();
            _nodes.Add(Root);
        }

        public Tree_ReferenceBased_WithNodeList(
            TData data, TCosts costs)
        {
            Root = new Tree_ReferenceBased_Node(data, costs);
            _nodes = new System.Collections.Generic.List<Tree_ReferenceBased_Node>();
            _nodes.Add(Root);

        }

        public Tree_ReferenceBased_WithNodeList(TData data)
        {
            Root = new Tree_ReferenceBased_Node(data, default(TCosts));
            _nodes = new System.Collections.Generic.List<Tree_ReferenceBased_Node>();
            _nodes.Add(Root);
        }

        /// <summary>
        /// Shares other's root and node list rather than copying them, so later inserts through
        /// either tree appear in both.
        /// </summary>
        public Tree_ReferenceBased_WithNodeList(Tree_ReferenceBased_WithNodeList<TData, TCosts> other)
        {
            this.Initialize(other.Root);
            _nodes = other._nodes;
        }

        /// <summary>
        /// Links the new node under parent the way the base overload does and also appends it to
        /// the list. index is its list position, for example 1 for the first insert after
        /// construction.
        /// </summary>
        public Tree_ReferenceBased_Node InsertNode(
            out int index, Tree_ReferenceBased_Node parent, TData data, TCosts costs)
        {
            Tree_ReferenceBased_Node newNode = new Tree_ReferenceBased_Node(data, costs);
            if (parent.Children == null)
            {
                parent.Children = new System.Collections.Generic.List<Tree_ReferenceBased_Node>();
            }
            newNode.Parent = parent;
            parent.Children.Add(newNode);
            _nodes.Add(newNode);
            index = _nodes.Count - 1;
            return newNode;
        }

        public Tree_ReferenceBased_Node InsertNode(out int index, Tree_ReferenceBased_Node parent)
        {
            Tree_ReferenceBased_Node newNode = new Tree_ReferenceBased_Node();
            if (parent.Children == null)
            {
                parent.Children = new System.Collections.Generic.List<Tree_ReferenceBased_Node>();
            }
            newNode.Parent = parent;
            parent.Children.Add(newNode);
            _nodes.Add(newNode);
            index = _nodes.Count - 1;
            return newNode;
        }

        protected void Initialize(
            Tree_ReferenceBased_Node root,
            System.Collections.Generic.List<Tree_ReferenceBased_Node> nodes)
        {
            _root = root;
        }
    }
}
