/*
 * Carries one operator state report: function type, operator index, thread index, managed thread
 * id and a state code. ImGearWebSvrContext copies these into the matching properties entry, and a
 * state of -2 makes it rebuild the thread at ThreadIndex.
 */
using System;

namespace A
{
    internal class OperatorStateChangedEventArgs : System.EventArgs
    {
        private IFE functionType;
        private int state;
        private int threadIndex;
        private int threadId;
        private int operatorIndex;
        /// <summary>
        /// Arguments come in a different order from the fields. operatorIndex is second and state
        /// is last.
        /// </summary>
        internal OperatorStateChangedEventArgs(IFE functionType, int operatorIndex, int threadIndex, int threadId, int state)
        {
            this.functionType = functionType;
            this.state = state;
            this.threadIndex = threadIndex;
            this.threadId = threadId;
            this.operatorIndex = operatorIndex;
        }
        internal IFE FunctionType
        {
            get { return this.functionType; }
        }

        /// <summary>
        /// Read-only once built. The handler treats -2 as a rebuild request and stores any other
        /// value.
        /// </summary>
        internal int State
        {
            get { return state; }
        }

        internal int ThreadIndex
        {
            get { return threadIndex; }
            set { threadIndex = value; }
        }

        internal int OperatorIndex
        {
            get { return operatorIndex; }
            set { operatorIndex = value; }
        }

        internal int ThreadId
        {
            get { return threadId; }
            set { threadId = value; }
        }
    }
}
