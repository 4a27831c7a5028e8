namespace A {
    #region Using Directives

    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows.Input;

    #endregion

    /// <summary>
    /// Contains helper methods that support weak event listeners.
    /// </summary>
    internal class CommandManagerHelper {
        /// <summary>
        /// Prevents instantiation.
        /// </summary>
        private CommandManagerHelper() {
        }

        /// <summary>
        /// Invokes the handlers that are still alive. Handlers that have been garbage collected are removed.
        /// </summary>
        internal static void CallWeakReferenceHandlers(List<WeakReference> handlers) {
            if (handlers != null) {
                // Make a copy to guard against sideaffects
                // that could occur when we raise the event.
                EventHandler[] callees = new EventHandler[handlers.Count];
                int count = 0;
                // Walking backwards lets RemoveAt drop dead entries without shifting the indexes
                // still to be visited.
                for (int index = handlers.Count - 1; index >= 0; index--) {
                    EventHandler handler = handlers[index].Target as EventHandler; // Handler may be null because the target has been garbage collected.
                    if (handler == null) {
                        handlers.RemoveAt(index);
                    } else {
                        // The copy fills from the end of the list, so with entries A, B, C all
                        // alive, callees holds C, B, A and handlers run newest first.
                        callees[count] = handler;
                        count++;
                    }
                }

                // Raise the event.
                for (int calleeIndex = 0; calleeIndex < count; calleeIndex++) {
                    // Handlers run from the copy after pruning, so a handler that changes the list
                    // does not disturb this loop. The sender is always null.
                    callees[calleeIndex].Invoke(null, EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// Adds each live handler to the RequerySuggested event.
        /// </summary>
        internal static void AddHandlersToRequerySuggested(List<WeakReference> handlers) {
            if (handlers != null) {
                foreach (WeakReference handlerReference in handlers) {
                    EventHandler handler = handlerReference.Target as EventHandler;
                    if (handler != null) {
                        // Only handlers whose targets are still alive are attached; collected
                        // entries are skipped, not removed.
                        CommandManager.RequerySuggested += handler;
                    }
                }
            }
        }

        /// <summary>
        /// Removes each live handler from the RequerySuggested event.
        /// </summary>
        internal static void RemoveHandlersFromRequerySuggested(List<WeakReference> handlers) {
            if (handlers != null) {
                foreach (WeakReference handlerReference in handlers) {
                    EventHandler handler = handlerReference.Target as EventHandler;
                    if (handler != null) {
                        CommandManager.RequerySuggested -= handler;
                    }
                }
            }
        }

        /// <summary>
        /// Adds a new event handler as a weak event.
        /// </summary>
        internal static void AddWeakReferenceHandler(ref List<WeakReference> handlers, EventHandler handler, int defaultListSize) {
            if (handlers == null) {
                // A non-positive size falls back to the default capacity. The ref parameter lets
                // the caller's field receive the new list.
                handlers = defaultListSize > 0 ? new List<WeakReference>(defaultListSize) : new List<WeakReference>();
            }

            // If a hard referenced event handler is added, it will result in a memory leak (because the event source will own the list of CanExecuteChanged references).
            handlers.Add(new WeakReference(handler));
        }

        /// <summary>
        /// Removes an event handler that is added as weak event.
        /// </summary>
        internal static void RemoveWeakReferenceHandler(List<WeakReference> handlers, EventHandler handler) {
            if (handlers != null) {
                for (int index = handlers.Count - 1; index >= 0; index--) {
                    EventHandler existingHandler = handlers[index].Target as EventHandler;
                    // Equal delegates are removed wherever they occur, so every copy of the
                    // handler goes, together with any collected entries met on the way.
                    if ((existingHandler == null) || (existingHandler == handler)) // Cleanup the garbage collected entries.
                    {
                        handlers.RemoveAt(index);
                    }
                }
            }
        }
    }
}
