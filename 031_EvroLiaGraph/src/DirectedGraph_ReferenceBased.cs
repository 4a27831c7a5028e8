/*
 * Keeps a directed graph as linked node objects hung between two fixed nodes, Start and End, which
 * are created once and never replaced. Nodes are attached with the Insert methods and wired with
 * AddEdge, which records each edge on both ends. RemoveNode bypasses a node by linking its
 * predecessors to its successors. Both iterators walk from Start, yield data lazily and never
 * yield Start or End. GetTotalNumberOfNodes counts nodes by running the depth-first walk.
 */
namespace EvroLia.Graph
{
  using EvroLia.Messaging;
  using System;
  using System.Collections;
  using System.Collections.Generic;

  public class DirectedGraph_ReferenceBased<TData, TCosts>
    : IDirectedGraph_ReferenceBased<TData, TCosts>, IGraph
  {
    /// <summary>
    /// Stack entry for DepthFirstDataIterator: a node plus a cursor into its successor list.
    /// </summary>
    private class NodeInfo
    {
      internal IDirectedGraph_ReferenceBased_Node<TData, TCosts> _graphNode;
      internal int _activeSuccessorIndex;

      internal NodeInfo(IDirectedGraph_ReferenceBased_Node<TData, TCosts> graphNode, int activeSuccessorIndex)
      {
        this._graphNode = graphNode;
        this._activeSuccessorIndex = activeSuccessorIndex;
      }
    }

    /// <summary>
    /// Readonly, so only a constructor sets them; the protected constructor lets a subclass supply
    /// its own pair.
    /// </summary>
    protected readonly IDirectedGraph_ReferenceBased_Node<TData, TCosts> _start;
    protected readonly IDirectedGraph_ReferenceBased_Node<TData, TCosts> _end;

    public DirectedGraph_ReferenceBased()
    {
      this._start = new DirectedGraph_ReferenceBased_Node<TData, TCosts>();
      this._end = new DirectedGraph_ReferenceBased_Node<TData, TCosts>();
    }

    public IDirectedGraph_ReferenceBased_Node<TData, TCosts> Start { get => _start; }
    public IDirectedGraph_ReferenceBased_Node<TData, TCosts> End { get => _end; }

    /// <summary>
    /// The graph counts as empty exactly when Start has no outgoing edge.
    /// </summary>
    public bool IsEmpty()
    {
      bool isEmpty = false;
      if(this._start.Successors.Count == 0)
      {
        isEmpty = true;
      }
      return isEmpty;
    }

    /// <summary>
    /// Links predecessor → new → successor on both sides without duplicate checks and without
    /// removing an existing predecessor → successor edge. Inserting X between A and B where A → B
    /// exists leaves A with both B and X as successors.
    /// </summary>
    public virtual IDirectedGraph_ReferenceBased_Node<TData, TCosts> InsertNodeBetween(TData data, TCosts costs,
      IDirectedGraph_ReferenceBased_Node<TData, TCosts> predecessor, IDirectedGraph_ReferenceBased_Node<TData, TCosts> successor)
    {
      IDirectedGraph_ReferenceBased_Node<TData, TCosts> newNode = new DirectedGraph_ReferenceBased_Node<TData, TCosts>(data, costs);
      newNode.Predecessors.Add(predecessor);
      newNode.Successors.Add(successor);
      predecessor.Successors.Add(newNode);
      successor.Predecessors.Add(newNode);
      return newNode;
    }

    public virtual IDirectedGraph_ReferenceBased_Node<TData, TCosts> InsertNodeBetween(TData data, 
      IDirectedGraph_ReferenceBased_Node<TData, TCosts> predecessor, IDirectedGraph_ReferenceBased_Node<TData, TCosts> successor)
    {
      return this.InsertNodeBetween(data, default(TCosts), predecessor, successor);
    }

    /// <summary>
    /// The new node gets only an incoming edge. Until it has a successor, a beam search path ending
    /// there has no extensions and is dropped.
    /// </summary>
    public virtual IDirectedGraph_ReferenceBased_Node<TData, TCosts> InsertNodeAfter(TData data, TCosts costs, 
      IDirectedGraph_ReferenceBased_Node<TData, TCosts> predecessor)
    {
      DirectedGraph_ReferenceBased_Node<TData, TCosts> newNode = new DirectedGraph_ReferenceBased_Node<TData, TCosts>(data, costs);
      newNode.Predecessors.Add(predecessor);
      predecessor.Successors.Add(newNode);
      return newNode;
    }

    public virtual IDirectedGraph_ReferenceBased_Node<TData, TCosts> InsertNodeAfter(TData data,
      IDirectedGraph_ReferenceBased_Node<TData, TCosts> predecessor)
    {
      return this.InsertNodeAfter(data, default(TCosts), predecessor); 
    }

    /// <summary>
    /// Counts what the depth-first walk yields: nodes reachable from Start, other than Start and
    /// End. Start → A → B → End gives 2, and BeamSearch_ReferenceBased uses this number as its
    /// round limit.
    /// </summary>
    public virtual int GetTotalNumberOfNodes()
    {
      int numberOfNodes = 0;
      foreach(TData node in this.DepthFirstDataIterator())
      {
        numberOfNodes++;
      }
      return numberOfNodes;
    }

    /// <summary>
    /// == on the interface compares references, so two distinct nodes with equal data are different
    /// endpoints. An existing edge is left alone, so each edge appears once per list.
    /// </summary>
    public void AddEdge(IDirectedGraph_ReferenceBased_Node<TData, TCosts> edgeStart, IDirectedGraph_ReferenceBased_Node<TData, TCosts> edgeEnd)
    {
      //Check if the Edge already exists
      bool existsEdge = false;
      foreach (IDirectedGraph_ReferenceBased_Node<TData, TCosts> node in edgeStart.Successors)
      {
        if (node == edgeEnd)
        {
          existsEdge = true;
          break;
        }
      }
      if (!existsEdge)
      {
        edgeStart.Successors.Add(edgeEnd);
        edgeEnd.Predecessors.Add(edgeStart);
      }
    }

    /// <summary>
    /// An edge missing from both lists is ignored, while one listed on only one side throws a Hint,
    /// since AddEdge always records both.
    /// </summary>
    public void RemoveEdge(IDirectedGraph_ReferenceBased_Node<TData, TCosts> edgeStart, IDirectedGraph_ReferenceBased_Node<TData, TCosts> edgeEnd)
    {
      bool hasSuccessor = false;
      bool hasPredecessor = false;
      if(edgeEnd.Predecessors.Contains(edgeStart))
      {
        hasPredecessor = true;
      }
      if(edgeStart.Successors.Contains(edgeEnd))
      {
        hasSuccessor = true;
      }
      if (hasPredecessor)
      {
        if (!hasSuccessor)
        {
          throw new Hint(HintType.ImplementationError);
        }
        edgeStart.Successors.Remove(edgeEnd);
        edgeEnd.Predecessors.Remove(edgeStart);
      }
      else if (hasSuccessor)
      {
        throw new Hint(HintType.ImplementationError);
      }
    }

    /// <summary>
    /// Each predecessor is unlinked and wired to every successor, then each successor is unlinked
    /// and wired from every saved predecessor, and AddEdge skips pairs already made. Index 0 is
    /// read each round because RemoveEdge shrinks the list, so the counts are taken first. Example
    /// A → W → B: the first loop removes A → W and adds A → B, and the second removes W → B and
    /// asks for A → B again. Afterwards the waste node has no edges.
    /// </summary>
    public void RemoveNode(IDirectedGraph_ReferenceBased_Node<TData, TCosts> waste)
    {
      List<IDirectedGraph_ReferenceBased_Node<TData, TCosts>> predecessors = new List<IDirectedGraph_ReferenceBased_Node<TData, TCosts>>();
      int wastePredecessorCount = waste.Predecessors.Count;
      int wasteSuccessorCount = waste.Successors.Count;
      for (int i = 0; i < wastePredecessorCount; i++ )
      {
        IDirectedGraph_ReferenceBased_Node<TData, TCosts> predecessorOfWaste = waste.Predecessors[0];
        predecessors.Add(predecessorOfWaste);
        this.RemoveEdge(predecessorOfWaste, waste);
        foreach (IDirectedGraph_ReferenceBased_Node<TData, TCosts> successorOfWaste in waste.Successors)
        {
          this.AddEdge(predecessorOfWaste, successorOfWaste);
        }
      }
      for(int i = 0; i  < wasteSuccessorCount; i++)
      {
        IDirectedGraph_ReferenceBased_Node<TData, TCosts> successorOfWaste = waste.Successors[0];
        this.RemoveEdge(waste, successorOfWaste);
        foreach (IDirectedGraph_ReferenceBased_Node<TData, TCosts> predecessorOfWaste in predecessors)
        {
          this.AddEdge(predecessorOfWaste, successorOfWaste);
        }
      }
    }

    /// <summary>
    /// Uses the same stack-and-cursor walk as the index-based graph, starting at Start. A successor
    /// already on the stack or finished is skipped. End is pushed but not yielded, and each other
    /// reachable node's data is yielded once.
    /// </summary>
    public IEnumerable DepthFirstDataIterator()
    {
      Stack<NodeInfo> openNodes = new Stack<NodeInfo>();
      NodeInfo initialNodeInfo = new NodeInfo(this._start, 0);
      openNodes.Push(initialNodeInfo);
      List<IDirectedGraph_ReferenceBased_Node<TData, TCosts>> closedNodes = new List<IDirectedGraph_ReferenceBased_Node<TData, TCosts>>();
      while (openNodes.Count > 0)
      {
        NodeInfo activeNodeInfo = openNodes.Peek();
        int amountOfSuccessors = 0;
        if (activeNodeInfo._graphNode.Successors != null)
        {
          amountOfSuccessors = activeNodeInfo._graphNode.Successors.Count;
        }
        if (activeNodeInfo._activeSuccessorIndex < amountOfSuccessors)
        {
          IDirectedGraph_ReferenceBased_Node<TData, TCosts> successorGraphNode = activeNodeInfo._graphNode.Successors[activeNodeInfo._activeSuccessorIndex];
          activeNodeInfo._activeSuccessorIndex++;
          //Check if successor is contained in the open list
          bool successorIsInOpenList = false; ;
          foreach (NodeInfo nodeInfo in openNodes)
          {
            if (nodeInfo._graphNode == successorGraphNode)
            {
              successorIsInOpenList = true;
              break;
            }
          }
          //Check if the successor is contained in the closed list
          if (closedNodes.Contains(successorGraphNode))
          {
            successorIsInOpenList = true;
          }

          if (!successorIsInOpenList)
          {
            if (successorGraphNode != this._end)
            {
              yield return successorGraphNode.Data;
            }
            //Add successor to openlist
            NodeInfo successorNodeInfo = new NodeInfo(successorGraphNode, 0);
            openNodes.Push(successorNodeInfo);
          }
        }
        else
        {
          //All the successors of the node were visited, so remove the node and add it to the closed list
          closedNodes.Add(activeNodeInfo._graphNode);
          openNodes.Pop();
        }

      }
    }

    /// <summary>
    /// Yields data when a node is enqueued. End is never enqueued, so the walk does not go past it,
    /// and Start only seeds the queue.
    /// </summary>
    public IEnumerable BreadthFirstDataIterator()
    {
      Queue<IDirectedGraph_ReferenceBased_Node<TData, TCosts>> openNodes = new Queue<IDirectedGraph_ReferenceBased_Node<TData, TCosts>>();
      openNodes.Enqueue(this._start);
      List<IDirectedGraph_ReferenceBased_Node<TData, TCosts>> closedNodes = new List<IDirectedGraph_ReferenceBased_Node<TData, TCosts>>();
      while (openNodes.Count > 0)
      {
        IDirectedGraph_ReferenceBased_Node<TData, TCosts> active = openNodes.Dequeue();
        closedNodes.Add(active);
        if (active.Successors != null)
        {
          foreach (IDirectedGraph_ReferenceBased_Node<TData, TCosts> nodeItem in active.Successors)
          {
            if (!openNodes.Contains(nodeItem) && !closedNodes.Contains(nodeItem) && nodeItem != this._end)
            {
              openNodes.Enqueue(nodeItem);
              yield return nodeItem.Data;
            }
          }
        }
      }
    }

    #region Protected Interface
    /// <summary>
    /// Takes concrete node instances, so a subclass can seed the graph with start and end nodes it
    /// creates itself.
    /// </summary>
    protected DirectedGraph_ReferenceBased(DirectedGraph_ReferenceBased_Node<TData, TCosts> start, 
      DirectedGraph_ReferenceBased_Node<TData, TCosts> end)
    {
      this._start = start;
      this._end = end;
    }
    #endregion
  }
}
