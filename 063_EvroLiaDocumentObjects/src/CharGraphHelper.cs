/*
 * Builds a directed graph whose inner nodes each wrap one CharacterProposal. It can start from a
 * graph of Character nodes or from a flat character list plus an integer topology. Both builders
 * start from the new graph's own start node and add edges so that every proposal node of a
 * character follows every proposal node of each predecessor character, and the last characters
 * link to the new end node. The graph-based path walks breadth-first with a queue and a map from
 * character nodes to their proposal nodes. The topology path keeps a set of active predecessor
 * nodes and a map from 1-based character positions to node indices, and flags each proposal with
 * the result of a horizontal-overlap pass over the characters.
 */
using System.Collections.Generic;
using EvroLia.Geometry;

namespace EvroLia.DocumentObjects
{
    public static class CharGraphHelper
    {
        #region public methods

        /// <summary>
        /// Each reachable character node other than the end node is processed once: it enters the
        /// queue only when it is first added to the map, and the start node is mapped before the
        /// loop, so shared successors or cycles never queue a node again.
        /// </summary>
        public static void GenerateProposalGraph(Graph.DirectedGraph_ReferenceBased_WithNodeList<Character, int> characterGraph, out Graph.DirectedGraph_ReferenceBased_WithNodeList<CharacterProposalWithGraphInfo, int> proposalGraph)
        {
            //initialize the new graph with one node for the new start node and one for the new end node
            proposalGraph = new Graph.DirectedGraph_ReferenceBased_WithNodeList<CharacterProposalWithGraphInfo, int>();

            Graph.DirectedGraph_ReferenceBased_Node<Character, int> characterGraphStartNode = characterGraph.Start;
            Graph.DirectedGraph_ReferenceBased_Node<CharacterProposalWithGraphInfo, int> proposalGraphStartNode = proposalGraph.Start;

            //initialize the dictionary to find the proposal nodes that belong to a certain character node
            Queue<Graph.DirectedGraph_ReferenceBased_Node<Character, int>> openCharGraphNodes = new Queue<Graph.DirectedGraph_ReferenceBased_Node<Character, int>>();
            openCharGraphNodes.Enqueue(characterGraphStartNode);
            // Maps each visited character node to the proposal nodes created for it; the start
            // node maps to a one-element list holding the new graph's start node, so the first
            // successors hang off it.
            Dictionary<Graph.DirectedGraph_ReferenceBased_Node<Character, int>, List<Graph.DirectedGraph_ReferenceBased_Node<CharacterProposalWithGraphInfo, int>>> charGraphNodeToProposalNode = new Dictionary<Graph.DirectedGraph_ReferenceBased_Node<Character, int>, List<Graph.DirectedGraph_ReferenceBased_Node<CharacterProposalWithGraphInfo, int>>>();
            List<Graph.DirectedGraph_ReferenceBased_Node<CharacterProposalWithGraphInfo, int>> startProposalList = new List<Graph.DirectedGraph_ReferenceBased_Node<CharacterProposalWithGraphInfo, int>>();
            startProposalList.Add(proposalGraphStartNode);
            charGraphNodeToProposalNode.Add(characterGraphStartNode, startProposalList);

            while (openCharGraphNodes.Count > 0)
            {
                Graph.DirectedGraph_ReferenceBased_Node<Character, int> currentOpenCharGraphNode = openCharGraphNodes.Dequeue();
                // startProposalList is reused to hold the dequeued node's proposal nodes, which
                // become the predecessors for all of its successors.
                startProposalList = charGraphNodeToProposalNode[currentOpenCharGraphNode];

                ProcessSuccessors(characterGraph, proposalGraph, currentOpenCharGraphNode, startProposalList, ref charGraphNodeToProposalNode, ref openCharGraphNodes);
            }
        }

        /// <summary>
        /// Reads graphTopology as consecutive successor lists: values before the first -1 are the
        /// successors of the start node, and after the n-th -1 come the successors of
        /// characters[n-1]. A value k from 1 to characters.Count names characters[k-1], and 0 names
        /// the end node. Example: characters [A, B] with topology [1, -1, 2, -1, 0] links Start to
        /// A's proposals, A's proposals to B's, and B's proposals to End.
        /// </summary>
        public static void GenerateProposalGraph(List<Character> characters, List<int> graphTopology, out Graph.DirectedGraph_ReferenceBased_WithNodeList<CharacterProposalWithGraphInfo, int> proposalGraph)
        {
            proposalGraph = new Graph.DirectedGraph_ReferenceBased_WithNodeList<CharacterProposalWithGraphInfo, int>();

            Graph.DirectedGraph_ReferenceBased_Node<CharacterProposalWithGraphInfo, int> proposalGraphStartNode = proposalGraph.Start;

            // Computed over the whole list before any node is created, so each character already
            // has an entry when ProcessSuccessorIndexFromTopology looks it up.
            Dictionary<Character, bool> characterNonSpaceParallelDictionary = GenerateNoSpaceParallelDictionary(characters, graphTopology);

            // Keys are 1-based character positions as used in the topology; values are the
            // positions of that character's proposal nodes in the graph's node list.
            Dictionary<int, List<int>> characterListIndexToProposalGraphIndices = new Dictionary<int, List<int>>();
            // Starts at -1 so that the first -1 in the topology moves to character position 0.
            int characterListIndex = -1;
            // Predecessors for the next successor values; holds only the start node at first and
            // is replaced at each -1.
            List<Graph.IDirectedGraph_ReferenceBased_Node<CharacterProposalWithGraphInfo, int>> activeProposalGraphNodes = new List<Graph.IDirectedGraph_ReferenceBased_Node<CharacterProposalWithGraphInfo, int>>();
            activeProposalGraphNodes.Add(proposalGraphStartNode);

            //now process the graph topology
            foreach (int index in graphTopology)
            {
                // Only values above characters.Count are rejected here; 0 and -1 are the end-node
                // and separator markers.
                if (index > characters.Count)
                {
                    throw new Messaging.Hint(Messaging.HintType.invalidParameters);
                }

                if (index != -1)
                {
                    ProcessSuccessorIndexFromTopology(characters, proposalGraph, characterListIndexToProposalGraphIndices, activeProposalGraphNodes, index, characterNonSpaceParallelDictionary);
                }
                else
                {
                    characterListIndex++;

                    StartNewSuccessorList(characters, proposalGraph, characterListIndexToProposalGraphIndices, characterListIndex, activeProposalGraphNodes);
                }

            }
        }

        #endregion

        #region private methods

        /// <summary>
        /// Links the proposal nodes of one dequeued character node to those of each of its
        /// successors, creating and queueing nodes for successors not seen before.
        /// </summary>
        private static void ProcessSuccessors(Graph.DirectedGraph_ReferenceBased_WithNodeList<Character, int> characterGraph,
                                                                 Graph.DirectedGraph_ReferenceBased_WithNodeList<CharacterProposalWithGraphInfo, int> proposalGraph,
                                                                 Graph.DirectedGraph_ReferenceBased_Node<Character, int> currentOpenCharGraphNode,
                                                                 List<Graph.DirectedGraph_ReferenceBased_Node<CharacterProposalWithGraphInfo, int>> correspondingProposalList,
                                                                 ref Dictionary<Graph.DirectedGraph_ReferenceBased_Node<Character, int>, List<Graph.DirectedGraph_ReferenceBased_Node<CharacterProposalWithGraphInfo, int>>> charToProp,
                                                                 ref Queue<Graph.DirectedGraph_ReferenceBased_Node<Character, int>> openCharGraphNodes)
        {
            Graph.DirectedGraph_ReferenceBased_Node<Character, int> characterGraphEndNode = characterGraph.End;
            Graph.DirectedGraph_ReferenceBased_Node<CharacterProposalWithGraphInfo, int> proposalGraphEndNode = proposalGraph.End;
            foreach (Graph.IDirectedGraph_ReferenceBased_Node<Character, int> successorNode in currentOpenCharGraphNode.Successors)
            {
                Graph.DirectedGraph_ReferenceBased_Node<Character, int> currentSuccessorCharGraphNode = (Graph.DirectedGraph_ReferenceBased_Node<Character, int>)successorNode;

                // The source end node is never put into the map or the queue; the current proposal
                // nodes link straight to the new graph's end node instead.
                if (currentSuccessorCharGraphNode != characterGraphEndNode)
                {
                    if (!charToProp.ContainsKey(currentSuccessorCharGraphNode))
                    {
                        AddNewProposals(proposalGraph, currentSuccessorCharGraphNode, correspondingProposalList, ref charToProp, ref openCharGraphNodes);
                    }
                    else
                    {
                        // A successor already reached from another character keeps its existing
                        // proposal nodes; every current proposal node gets an edge to each of
                        // them, so 2 current nodes and 3 existing ones add 6 edges.
                        List<Graph.DirectedGraph_ReferenceBased_Node<CharacterProposalWithGraphInfo, int>> tmpList = new List<Graph.DirectedGraph_ReferenceBased_Node<CharacterProposalWithGraphInfo, int>>();
                        if (charToProp.TryGetValue(currentSuccessorCharGraphNode, out tmpList))
                        {
                            foreach (Graph.DirectedGraph_ReferenceBased_Node<CharacterProposalWithGraphInfo, int> successorNode2 in tmpList)
                            {
                                foreach (Graph.DirectedGraph_ReferenceBased_Node<CharacterProposalWithGraphInfo, int> predecessorNode in correspondingProposalList)
                                {
                                    proposalGraph.AddEdge(predecessorNode, successorNode2);
                                }
                            }
                        }
                    }
                }
                else
                {
                    foreach (Graph.DirectedGraph_ReferenceBased_Node<CharacterProposalWithGraphInfo, int> predecessorNode in correspondingProposalList)
                    {
                        proposalGraph.AddEdge(predecessorNode, proposalGraphEndNode);
                    }
                }
            }
        }

        /// <summary>
        /// Creates one proposal node per CharacterProposal of the successor character: the first
        /// predecessor gets it through InsertNodeAfter, with the proposal's total confidence as the
        /// int value, and each further predecessor gets a plain edge to that same node. With an
        /// empty predecessor list no node is made for any proposal, the character maps to an empty
        /// list, and its own successors then get no edges from it.
        /// </summary>
        private static void AddNewProposals(Graph.DirectedGraph_ReferenceBased_WithNodeList<CharacterProposalWithGraphInfo, int> proposalGraph,
                                                                Graph.DirectedGraph_ReferenceBased_Node<Character, int> currentSuccessorCharGraphNode,
                                                                List<Graph.DirectedGraph_ReferenceBased_Node<CharacterProposalWithGraphInfo, int>> correspondingProposalList,
                                                                ref Dictionary<Graph.DirectedGraph_ReferenceBased_Node<Character, int>, List<Graph.DirectedGraph_ReferenceBased_Node<CharacterProposalWithGraphInfo, int>>> charToProp,
                                                                ref Queue<Graph.DirectedGraph_ReferenceBased_Node<Character, int>> openCharGraphNodes)
        {
            //create list for new proposals
            List<Graph.DirectedGraph_ReferenceBased_Node<CharacterProposalWithGraphInfo, int>> proposalNodes = new List<Graph.DirectedGraph_ReferenceBased_Node<CharacterProposalWithGraphInfo, int>>();

            foreach (CharacterProposal proposal in currentSuccessorCharGraphNode.Data.Proposals)
            {
                CharacterProposalWithGraphInfo proposalWithNoSpaceParaInfo = new CharacterProposalWithGraphInfo(proposal, false);                             //always false, since overlapping characters are not linked together

                //add new node after node
                Graph.DirectedGraph_ReferenceBased_Node<CharacterProposalWithGraphInfo, int> proposalNodeToUse = null;

                foreach (Graph.DirectedGraph_ReferenceBased_Node<CharacterProposalWithGraphInfo, int> activeProposalPredecessorNode in correspondingProposalList)
                {
                    if (proposalNodeToUse == null)
                    {
                        proposalNodeToUse = (Graph.DirectedGraph_ReferenceBased_Node<CharacterProposalWithGraphInfo, int>)proposalGraph.InsertNodeAfter(proposalWithNoSpaceParaInfo, proposal.GetTotalConfidence(), activeProposalPredecessorNode);
                        proposalNodes.Add(proposalNodeToUse);
                    }
                    else
                    {
                        proposalGraph.AddEdge(activeProposalPredecessorNode, proposalNodeToUse);
                    }
                }
            }
            // The map entry is added before the node is queued, which sends every later visit of
            // this character to the existing-node branch of ProcessSuccessors.
            charToProp.Add(currentSuccessorCharGraphNode, proposalNodes);
            openCharGraphNodes.Enqueue(currentSuccessorCharGraphNode);
        }

        /// <summary>
        /// Handles one topology value of 0 or above for the current active nodes. A character
        /// position seen for the first time gets one new node per child proposal, each flagged from
        /// characterNonSpaceParallelDictionary and linked from every active node; a position seen
        /// before only gets new edges from the active nodes to its stored nodes.
        /// </summary>
        private static void ProcessSuccessorIndexFromTopology(List<Character> characters,
                                                              Graph.DirectedGraph_ReferenceBased_WithNodeList<CharacterProposalWithGraphInfo, int> proposalGraph,
                                                              Dictionary<int, List<int>> indexTranslator,
                                                              List<Graph.IDirectedGraph_ReferenceBased_Node<CharacterProposalWithGraphInfo, int>> activeProposalGraphNodes,
                                                              int index,
                                                              Dictionary<Character, bool> characterNonSpaceParallelDictionary)
        {
            if (index != 0)
            {
                if (!indexTranslator.ContainsKey(index))
                {
                    //no index to index mapping for index yet --> create
                    Character character = characters[index - 1];
                    bool characterHasNoSpaceParallel = characterNonSpaceParallelDictionary[character];
                    List<int> newSuccessorProposalGraphIndices = new List<int>();
                    foreach (IDocumentObject childObj in character.Children)
                    {
                        // Every child of the Character is cast to CharacterProposal; a child of
                        // another type throws InvalidCastException.
                        CharacterProposal newProposal = (CharacterProposal)(childObj);
                        //create new CharacterProposalWithGraphInfo
                        CharacterProposalWithGraphInfo newProposalWithGraphInfo = new CharacterProposalWithGraphInfo(newProposal, characterHasNoSpaceParallel);
                        proposalGraph.InsertNode(newProposalWithGraphInfo);
                        // The new node's index is taken as the last position in the node list,
                        // count minus one, right after the insert, so nothing may be inserted
                        // between these two calls.
                        int indexOfLastInsertedNode = proposalGraph.GetTotalNumberOfNodes() - 1;
                        newSuccessorProposalGraphIndices.Add(indexOfLastInsertedNode);
                        //link this new proposal to the predecessors
                        foreach (Graph.IDirectedGraph_ReferenceBased_Node<CharacterProposalWithGraphInfo, int> activeProposalNode in activeProposalGraphNodes)
                        {
                            proposalGraph.AddEdge(activeProposalNode, proposalGraph.GetNode(indexOfLastInsertedNode));
                        }
                    }
                    indexTranslator.Add(index, newSuccessorProposalGraphIndices);
                }
                else
                {
                    List<int> successorGraphIndices = indexTranslator[index];
                    foreach (int successorProposalGraphIndex in successorGraphIndices)
                    {
                        //link this proposal to the predecessors
                        foreach (Graph.IDirectedGraph_ReferenceBased_Node<CharacterProposalWithGraphInfo, int> activeProposalNode in activeProposalGraphNodes)
                        {
                            proposalGraph.AddEdge(activeProposalNode, proposalGraph.GetNode(successorProposalGraphIndex));
                        }
                    }
                }
            }
            else //the successor is the end node
            {
                // The active nodes stay as they are, so further values in the same list still link
                // from them.
                foreach (Graph.IDirectedGraph_ReferenceBased_Node<CharacterProposalWithGraphInfo, int> activeProposalNode in activeProposalGraphNodes)
                {
                    proposalGraph.AddEdge(activeProposalNode, proposalGraph.End);
                }
            }
        }

        /// <summary>
        /// Called at each -1 to make characters[characterListIndex] the new predecessor set. Its
        /// nodes live under key characterListIndex + 1, the same 1-based key a topology value uses,
        /// so a character already reached as a successor reuses its nodes; otherwise nodes are
        /// created here with the flag false and no incoming edges.
        /// </summary>
        private static void StartNewSuccessorList(List<Character> characters,
                                                  Graph.DirectedGraph_ReferenceBased_WithNodeList<CharacterProposalWithGraphInfo, int> proposalGraph,
                                                  Dictionary<int, List<int>> indexTranslator,
                                                  int characterListIndex,
                                                  List<Graph.IDirectedGraph_ReferenceBased_Node<CharacterProposalWithGraphInfo, int>> activeProposalGraphNodes)
        {
            // Past the last character, activeProposalGraphNodes is left untouched.
            if (characterListIndex < characters.Count)              //otherwise character list ended in -1 which is all right
            {
                if (!indexTranslator.ContainsKey(characterListIndex + 1))
                {
                    Character character = characters[characterListIndex];
                    List<int> newSuccessorProposalGraphIndices = new List<int>();
                    foreach (IDocumentObject childObj in character.Children)
                    {
                        CharacterProposal newProposal = (CharacterProposal)(childObj);
                        //create new CharacterProposalWithGraphInfo
                        CharacterProposalWithGraphInfo newProposalWithGraphInfo = new CharacterProposalWithGraphInfo(newProposal, false);
                        proposalGraph.InsertNode(newProposalWithGraphInfo);
                        int indexOfLastInsertedNode = proposalGraph.GetTotalNumberOfNodes() - 1;
                        newSuccessorProposalGraphIndices.Add(indexOfLastInsertedNode);
                    }
                    indexTranslator.Add(characterListIndex + 1, newSuccessorProposalGraphIndices);
                }
                //now go on with the successors
                List<int> successorGraphIndices = indexTranslator[characterListIndex + 1];
                // The list is cleared and refilled in place because the caller keeps using the
                // same list object.
                activeProposalGraphNodes.Clear();
                foreach (int successorProposalGraphIndex in successorGraphIndices)
                {
                    activeProposalGraphNodes.Add(proposalGraph.GetNode(successorProposalGraphIndex));
                }
            }
        }

        /// <summary>
        /// Maps a character to true when it has at least one non-space proposal, or when all its
        /// proposals are spaces and another character overlaps it horizontally; that partner is
        /// then also marked true if it is still waiting. The copy is used as a stack from its end,
        /// so characters are decided in reverse input order, and a partner marked early leaves the
        /// stack so it is not added twice. Each character must appear only once in inputList, since
        /// Dictionary.Add throws on a repeated key.
        /// </summary>
        private static Dictionary<Character, bool> GenerateNoSpaceParallelDictionary(List<Character> inputList, List<int> graphTopology)
        {
            //copy list
            List<Character> stack = new List<Character>();
            foreach (Character c in inputList)
            {
                stack.Add(c);
            }

            Dictionary<Character, bool> dictionary = new Dictionary<Character, bool>();

            // Example: for [X, S] where S holds only spaces and overlaps X, S is popped first, X
            // is found as its partner and removed from the stack, and both map to true.
            while (stack.Count > 0)
            {
                //pop from stack
                int position = stack.Count - 1;
                Character currentChar = stack[position];

                bool addToDictionary = false;
                if (currentChar != null)
                {
                    foreach (CharacterProposal proposal in currentChar.Proposals)
                    {
                        if (!proposal.IsSpace())
                        {
                            addToDictionary = true;
                            stack.RemoveAt(position);
                            break;
                        }
                    }

                    // Reached when the character has no proposals or only space proposals.
                    if (!addToDictionary)
                    {
                        foreach (Character otherChar in inputList)
                        {
                            // Only the first overlapping character is used; the loop breaks after
                            // it whether or not it is still on the stack.
                            if (otherChar != currentChar && OverlapsHorizontally(otherChar, currentChar))
                            {
                                addToDictionary = true;
                                stack.RemoveAt(position);
                                int i = stack.IndexOf(otherChar);
                                // The partner was already decided earlier in the pass, so its
                                // entry stays as it is.
                                if (i == -1)
                                {
                                    break;
                                }
                                else
                                {
                                    stack.RemoveAt(i);
                                    dictionary.Add(otherChar, addToDictionary);
                                    break;
                                }
                            }
                        }
                    }
                }

                // A character that is neither non-space nor overlapping is still popped here and
                // stored as false.
                if (!addToDictionary)
                {
                    stack.RemoveAt(position);
                }

                dictionary.Add(currentChar, addToDictionary);

            }

            return dictionary;
        }

        /// <summary>
        /// Passes 0.9 as the minOverlap argument, calling char1's geometry method with char2's
        /// geometry as the argument.
        /// </summary>
        private static bool OverlapsHorizontally(Character char1, Character char2)
        {
            double minOverlap = 0.9;
            return char1.Geometry.OverlapsParallelRectangleInHorizontalDirection(char2.Geometry, minOverlap);
        }
        #endregion
    }
}
