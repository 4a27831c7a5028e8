/*
 * Stores a directed graph as a list of nodes addressed by position, each holding data, costs and
 * predecessor and successor index lists that AddEdge keeps mirrored. Initialize() and
 * Initialize(capacity) put two empty nodes at positions 0 and 1. Traversals begin at 0, RemoveNode
 * refuses both, and no iterator yields position 1. Removing a node links its neighbours past it,
 * clears its lists and records its position, so entries never shift and stored indices stay valid.
 * TopSort works on a deep copy made by the copy constructor.
 */
namespace EvroLia.Graph
{
  using System;
  using System.Collections;
  using System.Collections.Generic;
  using EvroLia.Messaging;
  using System.IO;

  public class DirectedGraph_IndexBased<TData, TCosts>
    : IDirectedGraph_AdjacencyList<TData, TCosts>, IDirectedGraph_IndexBased, IGraph
  {
#region Members
    /// <summary>
    /// Stack entry for DepthFirstDataIterator: a node position plus a cursor into its successor
    /// list, so a node resumed from the stack continues with its next successor.
    /// </summary>
    private class NodeInfo
    {
      internal int _graphNodeIndex;
      internal int _activeSuccessorIndex;

      internal NodeInfo(int graphNodeIndex, int activeSuccessorIndex)
      {
        this._graphNodeIndex = graphNodeIndex;
        this._activeSuccessorIndex = activeSuccessorIndex;
      }
    }

    /// <summary>
    /// Per-node storage whose predecessor and successor lists stay null until AddEdge or the
    /// copying Initialize sets them, which is why readers here check for null.
    /// </summary>
    protected class DirectedGraph_AdjacencyList_Node
    {
      protected TData _data;
      protected TCosts _costs;
      protected List<int> _predecessors;
      protected List<int> _successors;

      public DirectedGraph_AdjacencyList_Node()
      {
        this.Initialize(default(TData), default(TCosts));
      }

      public DirectedGraph_AdjacencyList_Node(TData data, TCosts costs)
      {
        this.Initialize(data, costs);
      }

      public DirectedGraph_AdjacencyList_Node(TData data)
      {
        this.Initialize(data, default(TCosts));
      }

      public TData Data { get => this._data; private set => this._data = value; }
      public TCosts Costs { get => this._costs; private set => this._costs = value; }
      public List<int> Predecessors { get => this._predecessors; internal set => this._predecessors = value; }
      public List<int> Successors { get => this._successors; internal set => this._successors = value; }

      protected void Initialize(TData data, TCosts costs)
      {
        this._data = data;
        this._costs = costs;
      }
    }

    /// <summary>
    /// Indexed by node position; entries are appended and never taken out, so a position returned
    /// by AddNode stays valid.
    /// </summary>
    protected List<DirectedGraph_AdjacencyList_Node> _nodes;
    /// <summary>
    /// Positions bypassed by RemoveNode; their entries stay in _nodes with cleared lists and are
    /// skipped by the active-node iterator, GetUnconnectedNodes and QuickPrint.
    /// </summary>
    protected List<int> _removedNodeIndices;
    #endregion

    public DirectedGraph_IndexBased()
    {
      this.Initialize();
    }

    public DirectedGraph_IndexBased(int capacity)
    {
      this.Initialize(capacity);
    }

    /// <summary>
    /// Deep-copies the adjacency lists, so TopSort can strip predecessors from the copy without
    /// touching this graph.
    /// </summary>
    public DirectedGraph_IndexBased(DirectedGraph_IndexBased<TData, TCosts> other)
    {
      this.Initialize(other._nodes, other._removedNodeIndices);
    }

    /// <summary>
    /// Only the entry count is checked: a graph holding just positions 0 and 1 is empty, and
    /// entries of removed nodes still count toward the three needed for false.
    /// </summary>
    public bool IsEmpty()
    {
      bool isEmpty = false;
      if(this._nodes.Count > 2)
      {
        isEmpty = false;
      }
      else
      {
        isEmpty = true;
      }
      return isEmpty;
    }

    /// <summary>
    /// Returns the new node's position; since 0 and 1 are taken at construction, the first added
    /// node gets 2. The node starts without edges.
    /// </summary>
    public int AddNode(TData data, TCosts costs)
    {
      DirectedGraph_AdjacencyList_Node newNode = new DirectedGraph_AdjacencyList_Node(data, costs);
      this._nodes.Add(newNode);
      return this._nodes.Count-1;
    }

    public int AddNode(TData data)
    {
      DirectedGraph_AdjacencyList_Node newNode = new DirectedGraph_AdjacencyList_Node(data, default(TCosts));
      this._nodes.Add(newNode);
      return this._nodes.Count - 1;
    }

    public int AddNode()
    {
      DirectedGraph_AdjacencyList_Node newNode = new DirectedGraph_AdjacencyList_Node(default(TData), default(TCosts));
      this._nodes.Add(newNode);
      return this._nodes.Count - 1;
    }

    /// <summary>
    /// Every node that pointed to the waste node gains edges to its successors, and every node it
    /// pointed to gains edges from its predecessors. Example with 0→5 and 5→7: removing 5 drops it
    /// from node 0's successors and adds 0→7. At node 7, 5 is dropped from its predecessors and
    /// AddEdge(0, 7) is asked again, which the duplicate check ignores.
    /// </summary>
    public void RemoveNode(int wasteIndex)
    {
      int i;
      int j;
      int maxIndex = this._nodes.Count;
      // Positions 0 and 1 cannot be removed, nor can a position outside the list.
      if (wasteIndex <= 1 || wasteIndex >= maxIndex)
      {
        throw new ArgumentOutOfRangeException();
      }
      int amountOfPredecessors = 0;
      if (this._nodes[wasteIndex].Predecessors != null)
      {
        amountOfPredecessors = this._nodes[wasteIndex].Predecessors.Count;
      }
      int amountOfSuccessors = 0;
      if(this._nodes[wasteIndex].Successors != null)
      {
        amountOfSuccessors = this._nodes[wasteIndex].Successors.Count;
      }
      //first delete everywhere the waste parameters predecessors and 
      //successors are connected to the waste node
      for (i = 0; i < maxIndex; i++)
      {
        if (i != wasteIndex)
        {
          //if the node has the waste node as a successor
          if (this._nodes[i].Successors != null)
          {
            if (this._nodes[i].Successors.Contains(wasteIndex))
            {
              //remove waste node as successor
              this._nodes[i].Successors.Remove(wasteIndex);
              //add waste nodes successors as successors of the node
              for (j = 0; j < amountOfSuccessors; j++)
              {
                this.AddEdge(i, this._nodes[wasteIndex].Successors[j]);
              }
            }
          }
          //if the node has the waste node as a predecessor
          if (this._nodes[i].Predecessors != null)
          {
            if (this._nodes[i].Predecessors.Contains(wasteIndex))
            {
              //remove waste node as predecessor
              this._nodes[i].Predecessors.Remove(wasteIndex);
              //add waste nodes predecessors as predecessors of the node
              for (j = 0; j < amountOfPredecessors; j++)
              {
                this.AddEdge(this._nodes[wasteIndex].Predecessors[j], i);
              }
            }
          }
        }
      }
      //now delete the waste nodes predecessors and successors
      this._nodes[wasteIndex].Predecessors?.Clear();
      this._nodes[wasteIndex].Successors?.Clear();
      //add the removed node to the removed nodes list
      this._removedNodeIndices.Add(wasteIndex);
    }

    public int GetNumberOfRemovedNodes()
    {
      return this._removedNodeIndices.Count;
    }

    public int GetTotalNumberOfNodes()
    {
      return this._nodes.Count;
    }

    public int GetNumberOfActiveNodes()
    {
      return this._nodes.Count - this._removedNodeIndices.Count;
    }

    public int GetCapacity()
    {
      return this._nodes.Capacity;
    }

    /// <summary>
    /// Lists are created on first use, and the edge is written to both sides only if index2 is not
    /// yet a successor of index1. Repeated calls therefore leave a single edge, which RemoveNode
    /// relies on when it requests the same bypass edge twice.
    /// </summary>
    public void AddEdge(int index1, int index2)
    {
      if(this._nodes[index1].Successors == null)
      {
        this._nodes[index1].Successors = new List<int>();
      }
      if (this._nodes[index2].Predecessors == null)
      {
        this._nodes[index2].Predecessors = new List<int>();
      }
      //check if the Edge already exists
      bool existsEdge = false;
      foreach(int i in this._nodes[index1].Successors)
      {
        if(i == index2)
        {
          existsEdge = true;
          break;
        }
      }
      if (!existsEdge)
      {
        this._nodes[index1].Successors.Add(index2);
        this._nodes[index2].Predecessors.Add(index1);
      }
    }

    /// <summary>
    /// Removes the edge from both lists when both have it and does nothing when neither does. It
    /// throws a Hint when only one side lists it, since AddEdge writes both.
    /// </summary>
    public void RemoveEdge(int index1, int index2)
    {
      int indexInSuccessorList = this._nodes[index1].Successors.IndexOf(index2);
      int indexInPredecessorList = this._nodes[index2].Predecessors.IndexOf(index1);
      if (indexInSuccessorList != -1 && indexInPredecessorList != -1)
      {
        this._nodes[index1].Successors.RemoveAt(indexInSuccessorList);
        this._nodes[index2].Predecessors.RemoveAt(indexInPredecessorList);
      }
      else if(indexInSuccessorList != -1 || indexInPredecessorList != -1)
      {
        throw new Hint(HintType.ImplementationError);
      }
    }

    /// <summary>
    /// A null list means no edges, so both checks answer false instead of failing.
    /// </summary>
    public bool HasSuccessor(int index1, int index2)
    {
      return this._nodes[index1].Successors != null && this._nodes[index1].Successors.Contains(index2);
    }

    public bool HasPredecessor(int index1, int index2)
    {
      return this._nodes[index1].Predecessors != null && this._nodes[index1].Predecessors.Contains(index2);
    }

    /// <summary>
    /// From position 2 on, lists active nodes lacking incoming or outgoing edges; null and empty
    /// lists both count as lacking, so a node with only predecessors is included.
    /// </summary>
    public List<int> GetUnconnectedNodes()
    {
      List<int> unconnectedNodes = new List<int>();
      {
        int maxIndex = this._nodes.Count;
        for (int i = 2; i < maxIndex; i++)
        {
          if (!this._removedNodeIndices.Contains(i))
          {
            bool isUnconnected = false;
            if (this._nodes[i].Successors == null)
            {
              isUnconnected = true;
            }
            else
            {
              if (this._nodes[i].Successors.Count == 0)
              {
                isUnconnected = true;
              }
            }
            if (this._nodes[i].Predecessors == null)
            {
              isUnconnected = true;
            }
            else
            {
              if (this._nodes[i].Predecessors.Count == 0)
              {
                isUnconnected = true;
              }
            }
            if (isUnconnected)
            {
              unconnectedNodes.Add(i);
            }
          }
        }
      }
      return unconnectedNodes;
    }

    /// <summary>
    /// Kahn-style sort on a deep copy: nodes without predecessors are emitted one by one, each
    /// emitted node is struck from the copy's predecessor lists, and newly freed nodes become
    /// candidates. Example with 0→2 and 2→1: candidates start as [0], emitting 0 frees 2, and
    /// emitting 2 frees 1, giving 0, 2, 1.
    /// </summary>
    public bool TopSort(List<int> sortedList)
    {
      bool isCycleFree;
      // A null argument is replaced by a local list, so the order reaches only a caller that
      // passes its own list.
      if(sortedList == null)
      {
        sortedList = new List<int>();
      }
      DirectedGraph_IndexBased<TData, TCosts> GraphCopy = new DirectedGraph_IndexBased<TData, TCosts>(this);
      List<int> noPredecessorList = new List<int>();
      // Null and empty predecessor lists both mark a start candidate; removed nodes have cleared
      // lists and are emitted too.
      for(int i = 0; i < this._nodes.Count; i++)
      {
        if (this._nodes[i].Predecessors != null)
        {
          if (this._nodes[i].Predecessors.Count == 0)
          {
            noPredecessorList.Add(i);
          }
        }
        else
        {
          noPredecessorList.Add(i);
        }
      }
      // Removing the element at i and stepping i back keeps i at 0, so candidates are taken first
      // in, first out until none remain.
      for(int i = 0; i < noPredecessorList.Count; i++)
      {
        //Add first node without predecessors into sortedList
        int currentIndex = noPredecessorList[i];
        sortedList.Add(currentIndex);
        noPredecessorList.RemoveAt(i);
        i--;
        //Remove every predecessor that is equal to the current node index and update noPredecessorList
        RemoveCurrentIndexAsPredecessorAndUpdateNoPredecessorList(GraphCopy, noPredecessorList, currentIndex);
      }
      isCycleFree = true;
      // A node still holding predecessors was never freed, which happens only on or behind a
      // cycle, so the result is false.
      foreach(DirectedGraph_AdjacencyList_Node node in GraphCopy._nodes)
      {
        if (node.Predecessors != null)
        {
          if (node.Predecessors.Count != 0)
          {
            isCycleFree = false;
            break;
          }
        }
      }
      return isCycleFree;
    }

    /// <summary>
    /// Removes one occurrence of currentIndex from each node's predecessor list in the copy. Only
    /// nodes that still had predecessors are examined, so an already freed node is not queued
    /// twice, and a node joins the candidates when this removal empties its list.
    /// </summary>
    private void RemoveCurrentIndexAsPredecessorAndUpdateNoPredecessorList(
      DirectedGraph_IndexBased<TData, TCosts> GraphCopy, List<int> noPredecessorList, int currentIndex)
    {
      for (int i = 0; i < GraphCopy._nodes.Count; i++)
      {
        if (GraphCopy._nodes[i].Predecessors != null)
        {
          if (GraphCopy._nodes[i].Predecessors.Count > 0)
          {
            for (int j = 0; j < GraphCopy._nodes[i].Predecessors.Count; j++)
            {
              if (GraphCopy._nodes[i].Predecessors[j] == currentIndex)
              {
                GraphCopy._nodes[i].Predecessors.RemoveAt(j);
                break;
              }
            }
            if (GraphCopy._nodes[i].Predecessors.Count == 0)
            {
              noPredecessorList.Add(i);
            }
          }
        }
      }
    }

    /// <summary>
    /// Runs TopSort into a throwaway list and keeps only the verdict.
    /// </summary>
    public bool IsCycleFree()
    {
      List<int> copyList = new List<int>();
      return this.TopSort(copyList);
    }

    public TData GetData(int index)
    {
      return this._nodes[index].Data;
    }

    public TCosts GetCosts(int index)
    {
      return this._nodes[index].Costs;
    }

    public int GetNumberOfPredecessors(int index)
    {
      return this._nodes[index].Predecessors?.Count ?? 0;
    }

    public int GetNumberOfSuccessors(int index)
    {
      return this._nodes[index].Successors?.Count ?? 0;
    }

    /// <summary>
    /// Returns the node's own list, which is null for a node that never had an incoming edge.
    /// </summary>
    public ICollection<int> GetPredecessors(int index)
    {
      return this._nodes[index].Predecessors;
    }

    /// <summary>
    /// Returns the node's own list, so changes by the caller alter the graph; a fresh empty list
    /// stands in for null.
    /// </summary>
    public ICollection<int> GetSuccessors(int index)
    {
      return this._nodes[index].Successors ?? new List<int>();
    }

    public IEnumerable LinearActiveNodeIterator()
    {
      for (int i = 2; i < this._nodes.Count; i++)
      {
        if (!this._removedNodeIndices.Contains(i))
        {
          yield return this.GetData(i);
        }
      }
    }

    /// <summary>
    /// Iterative depth-first walk from position 0. The top entry is peeked and its cursor advanced
    /// by one successor, and a successor already on the stack or finished is skipped. Otherwise the
    /// successor is pushed and its data yielded. When the cursor passes the last successor, the
    /// entry is popped and marked finished. Each reachable node is yielded at most once, and
    /// position 0 is not yielded.
    /// </summary>
    public IEnumerable DepthFirstDataIterator()
    {
      Stack<NodeInfo> openNodeIndices = new Stack<NodeInfo>();
      NodeInfo initialNodeInfo = new NodeInfo(0, 0);
      openNodeIndices.Push(initialNodeInfo);
      List<int> closedNodeIndices = new List<int>();
      while (openNodeIndices.Count > 0)
      {
        NodeInfo activeNodeInfo = openNodeIndices.Peek();
        int amountOfSuccessors = 0;
        if (this._nodes[activeNodeInfo._graphNodeIndex].Successors != null)
        {
          amountOfSuccessors = this._nodes[activeNodeInfo._graphNodeIndex].Successors.Count;
        }
        if (activeNodeInfo._activeSuccessorIndex < amountOfSuccessors)
        {
          int successorGraphNodeIndex = this._nodes[activeNodeInfo._graphNodeIndex].Successors[activeNodeInfo._activeSuccessorIndex];
          activeNodeInfo._activeSuccessorIndex++;
          //Check if successor is contained in the open list
          bool successorIsInOpenList = false;;
          foreach (NodeInfo nodeInfo in openNodeIndices)
          {
            if (nodeInfo._graphNodeIndex == successorGraphNodeIndex)
            {
              successorIsInOpenList = true;
              break;
            }
          }
          //Check if the successor is contained in the closed list
          if (closedNodeIndices.Contains(successorGraphNodeIndex))
          {
            successorIsInOpenList = true;
          }

          if (!successorIsInOpenList)
          {
            // Position 1 is still pushed below, so nodes reachable only through it are walked.
            if (successorGraphNodeIndex != 1)
            {
              yield return this.GetData(successorGraphNodeIndex);
            }
            //Add successor to openlist
            NodeInfo successorNodeInfo = new NodeInfo(successorGraphNodeIndex, 0);
            openNodeIndices.Push(successorNodeInfo);
          }
        }
        else
        {
          //All the successors of the node were visited, so remove the node and add it to the closed list
          closedNodeIndices.Add(activeNodeInfo._graphNodeIndex);
          openNodeIndices.Pop();
        }

      }
    }

    /// <summary>
    /// Breadth-first walk from position 0 that yields each node's data when it is enqueued.
    /// Position 1 is never enqueued, so unlike the depth-first walk it does not continue past that
    /// node.
    /// </summary>
    public IEnumerable BreadthFirstDataIterator()
    {
      Queue<int> openNodeIndices = new Queue<int>();
      openNodeIndices.Enqueue(0);
      List<int> closedNodeIndices = new List<int>();
      while (openNodeIndices.Count > 0)
      {
        int active = openNodeIndices.Dequeue();
        closedNodeIndices.Add(active);
        if(this._nodes[active].Successors != null)
        {
          foreach (int nodeIndex in this._nodes[active].Successors)
          {
            if (!openNodeIndices.Contains(nodeIndex) && !closedNodeIndices.Contains(nodeIndex) && nodeIndex != 1)
            {
              openNodeIndices.Enqueue(nodeIndex);
              yield return this.GetData(nodeIndex);
            }
          }
        }
      }
    }

    /// <summary>
    /// Appends an adjacency listing of every active node from position 2 on to a text file relative
    /// to the working directory, echoing the same lines to the console.
    /// </summary>
    public void QuickPrint()
    {
      StreamWriter writer = new StreamWriter("..\\..\\TestGraph.txt", true);
      for (int i = 2; i < this._nodes.Count; i++)
      {
        if (!this._removedNodeIndices.Contains(i))
        {
          Console.WriteLine();
          Console.WriteLine("Node {0}:", i);
          writer.WriteLine();
          writer.WriteLine("Node {0}:", i);
          int j = 0;
          foreach (int successorIndex in this._nodes[i].Successors ?? new List<int>())
          {
            Console.WriteLine("Successor {0}: {1}", j, successorIndex);
            writer.WriteLine("Successor {0}: {1}", j, successorIndex);
            j++;
          }
          j = 0; 
          foreach (int predecessorIndex in this._nodes[i].Predecessors ?? new List<int>())
          {
            Console.WriteLine("Predecessor {0}: {1}", j, predecessorIndex);
            writer.WriteLine("Predecessor {0}: {1}", j, predecessorIndex);
            j++;
          }
        }
      }
      writer.Close();
    }

    #region Protected Methods
    /// <summary>
    /// Creates positions 0 and 1 with default data and costs; the rest of the class assumes both
    /// entries exist.
    /// </summary>
    protected void Initialize()
    {
      this._nodes = new List<DirectedGraph_AdjacencyList_Node>();
      DirectedGraph_AdjacencyList_Node node1 = new DirectedGraph_AdjacencyList_Node();
      this._nodes.Add(node1);
      DirectedGraph_AdjacencyList_Node node2 = new DirectedGraph_AdjacencyList_Node();
      this._nodes.Add(node2);
      this._removedNodeIndices = new List<int>();
    }

    protected void Initialize(int capacity)
    {
      this._nodes = new List<DirectedGraph_AdjacencyList_Node>(capacity);
      DirectedGraph_AdjacencyList_Node node1 = new DirectedGraph_AdjacencyList_Node();
      this._nodes.Add(node1);
      DirectedGraph_AdjacencyList_Node node2 = new DirectedGraph_AdjacencyList_Node();
      this._nodes.Add(node2);
      this._removedNodeIndices = new List<int>();
    }

    /// <summary>
    /// Data and costs are copied by assignment, so reference-type payloads stay shared. Index lists
    /// are copied into new lists, and null lists stay null.
    /// </summary>
    protected void Initialize(List<DirectedGraph_AdjacencyList_Node> nodes, List<int> removedNodeIndices)
    {
      this._nodes = new List<DirectedGraph_AdjacencyList_Node>(nodes.Count);
      foreach (DirectedGraph_AdjacencyList_Node node in nodes)
      {
        DirectedGraph_AdjacencyList_Node nodeCopy = new DirectedGraph_AdjacencyList_Node(node.Data, node.Costs);
        if (node.Predecessors != null)
        {
          nodeCopy.Predecessors = new List<int>(node.Predecessors);
        }
        if (node.Successors != null)
        {
          nodeCopy.Successors = new List<int>(node.Successors);
        }
        this._nodes.Add(nodeCopy);
      }
      this._removedNodeIndices = new List<int>(removedNodeIndices);
    }

    /// <summary>
    /// The first argument is the position within the list and the second the node's position in the
    /// graph. An out-of-range position, or a null list, throws.
    /// </summary>
    protected int GetPredecessor(int predecessorIndex, int graphIndex)
    {
      return this._nodes[graphIndex].Predecessors[predecessorIndex];
    }

    protected int GetSuccessor(int successorIndex, int graphIndex)
    {
      return this._nodes[graphIndex].Successors[successorIndex];
    }
    #endregion

    #region Public Constants
    public const int DefaultCapacity = -1;
    #endregion
  }
}
