/*
 * Lets operators publish state changes to any number of VEE subscribers, such as
 * ImGearWebSvrContext's handler. The event accessors update the delegate field without locks.
 * RaiseStateChanged packs its arguments into an OperatorStateChangedEventArgs, and OnStateChanged
 * calls whichever subscribers are registered at that moment.
 */
using System;
using System.Collections.Generic;

namespace A
{
    internal class OperatorStateNotifier
    {
        private VEE stateChanged;
        public OperatorStateNotifier()
        {
        }

        /// <summary>
        /// Builds the combined delegate and swaps it in only if the field still holds the value it
        /// was built from. If another thread changed the field in between, it retries with the new
        /// value, so no concurrent add is lost.
        /// </summary>
        internal event VEE StateChanged
        {
            add { 
                VEE current=stateChanged; 
                VEE original; 
                do
                {
                    original=current; 
                    VEE combined=(VEE)System.Delegate.Combine(original, value);
                    current=System.Threading.Interlocked.CompareExchange<VEE>(ref stateChanged, combined, original);
                } while (current!=original); 
            }
            // Same retry loop as add. Removing a delegate that is not subscribed leaves the field
            // unchanged.
            remove { 
                VEE current=stateChanged; 
                VEE original; 
                do
                {
                    original=current; 
                    VEE combined=(VEE)System.Delegate.Remove(original, value);
                    current=System.Threading.Interlocked.CompareExchange<VEE>(ref stateChanged, combined, original);
                } while (current!=original);
            }
        }

        internal void RaiseStateChanged(IFE functionType, int operatorIndex, int threadIndex, int threadId, int state)
        {
            OperatorStateChangedEventArgs args=new OperatorStateChangedEventArgs(functionType, operatorIndex, threadIndex, threadId, state);this.OnStateChanged(args);
        }

        internal void OnStateChanged(OperatorStateChangedEventArgs args)
        {
            // The field is copied to a local first, so a remove between the null test and the call
            // cannot clear it. Handlers run on the raising thread.
            VEE handler=stateChanged;
            if (handler!=null)
            {
                handler(this, args);
            }
        }
    }
}
