/*
 * Abstract base for the state objects that GuardedNode subclasses return from GetState and accept
 * in SetState.
 */
namespace Annotations.Attributes {
    internal abstract class NodeState {
        protected NodeState() {
        }
    }
}
