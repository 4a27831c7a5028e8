/*
 * Guards against re-entrant access checks. Apply records the node in a per-thread list, runs the
 * matching abstract ApplyCore overload, and removes the node in a finally block. If the same
 * node's Apply is reached again on that thread while it is still running, it returns true at once
 * instead of recursing. For example, A.Apply leads through ApplyCore to B.Apply and then back to
 * A.Apply, and that last call returns true. Each node also keeps a PageCollection owner.
 */
namespace Annotations.Attributes {
    using System;
    using System.Collections.Generic;
    using Annotations;

    internal abstract class GuardedNode {
        /// <summary>
        /// ThreadStatic fields are null on each new thread, so every Apply overload creates the
        /// list lazily rather than relying on an initializer.
        /// </summary>
        [ThreadStatic]
        private static List<GuardedNode> activeNodes;
        private PageCollection owner;

        [System.Runtime.CompilerServices.SpecialName]
        internal abstract NodeState GetState();

        [System.Runtime.CompilerServices.SpecialName]
        internal abstract void SetState(NodeState state);

        /// <summary>
        /// The three overloads match the three Apply entry points: no context, an AnnotationGroup,
        /// or a Mark.
        /// </summary>
        protected abstract bool ApplyCore(AccessFlags q);
        protected abstract bool ApplyCore(AccessFlags q, AnnotationGroup group);
        protected abstract bool ApplyCore(AccessFlags q, HistoryActions.Mark mark);

        public bool Apply(AccessFlags q) {
            if (activeNodes == null) {
                activeNodes = new List<GuardedNode>();
            }
            // Contains uses Equals, so a node already running on this thread short-circuits with
            // true.
            if (activeNodes.Contains(this)) {
                return true;
            }
            try {
                activeNodes.Add(this);
                return this.ApplyCore(q);
            }
            finally {
                // Runs even when ApplyCore throws, so a failed check does not leave the node
                // marked active.
                activeNodes.Remove(this);
            }
        }

        /// <summary>
        /// Same guard as the single-argument overload, passing the group through.
        /// </summary>
        public bool Apply(AccessFlags q, AnnotationGroup group) {
            if (activeNodes == null) {
                activeNodes = new List<GuardedNode>();
            }
            if (activeNodes.Contains(this)) {
                return true;
            }
            try {
                activeNodes.Add(this);
                return this.ApplyCore(q, group);
            }
            finally {
                activeNodes.Remove(this);
            }
        }

        /// <summary>
        /// Same guard, passing the mark through.
        /// </summary>
        public bool Apply(AccessFlags q, HistoryActions.Mark mark) {
            if (activeNodes == null) {
                activeNodes = new List<GuardedNode>();
            }
            if (activeNodes.Contains(this)) {
                return true;
            }
            try {
                activeNodes.Add(this);
                return this.ApplyCore(q, mark);
            }
            finally {
                activeNodes.Remove(this);
            }
        }

        [System.Runtime.CompilerServices.SpecialName]
        public PageCollection GetOwner() {
            return owner;
        }

        /// <summary>
        /// Plain assignment; null is accepted.
        /// </summary>
        [System.Runtime.CompilerServices.SpecialName]
        public void SetOwner(PageCollection b) {
            owner = b;
        }

        protected GuardedNode() {
        }
    }
}
