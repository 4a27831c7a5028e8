using System;
using System.Collections.Generic;
using System.Windows.Input;

namespace WebConfigEditor.Commands
{
       /// <summary>
       /// Holds event handlers through WeakReference, so a list entry does not by itself keep a
       /// handler alive. Dead entries are pruned whenever they are met.
       /// </summary>
       internal class WeakEventHelper
    {
        private WeakEventHelper() { }

        /// <summary>
        /// This method adds a weak reference to the list. 
        /// If the list hasn't been created yet or the list has no capacity, specify a 
        /// default capacity for the list.
        /// </summary>
        /// <param name="list">List of weak references to be added.</param>
        /// <param name="handler">The event handler to be added.</param>
        /// <param name="capacity">The default capacity for the list.</param>
        internal static void AddWeakEventHandler(ref List<WeakReference> list, EventHandler handler, int capacity)
        {
            // The list is passed by ref so it can be created on first use and handed back. A
            // capacity of zero or less uses the List default.
            if (list == null)
            {
                list = (capacity > 0) ? new List<WeakReference>(capacity) : new List<WeakReference>();
            }

            list.Add(new WeakReference(handler));
        }

        /// <summary>
        /// This method removes the weak references to the given handler
        /// together with all dead or null event handlers.
        /// </summary>
        /// <param name="list">List of weak references to be removed from. Could be null.</param>
        /// <param name="handler">The handler to be removed.</param>
        internal static void RemoveWeakEventHandler(List<WeakReference> list, EventHandler handler)
        {
            if (list != null)
            {
                // Walks backwards so RemoveAt does not shift entries not yet visited. Every copy
                // of the handler is removed, not only the first.
                for (int i = list.Count - 1; i >= 0; i--)
                {
                    EventHandler handlerReal = list[i].Target as EventHandler;
                    if ((handlerReal == null) || (handlerReal == handler))
                    {
                        list.RemoveAt(i);
                    }
                }
            }
        }

        /// <summary>
        /// This method iterates through the list and calls EventHandler.Invoke 
        /// on each object in the list whose weak reference is still alive.
        /// </summary>
        /// <param name="list">List being iterated over to invoke. Could be null.</param>
        internal static void InvokeHandlers(List<WeakReference> list)
        {
            if (list != null)
            {
                EventHandler[] handlers = new EventHandler[list.Count];
                int handlerCount = 0;
                // Live handlers are copied out before any is called, so a handler that subscribes
                // or unsubscribes during the call cannot change the list being walked. The copy
                // runs from the end, so handlers fire newest first, always with a null sender.
                for (int i = list.Count - 1; i >= 0; --i)
                {
                    EventHandler handler = list[i].Target as EventHandler;
                    if (handler == null)
                    {
                        // The weakly-referenced object has been reclaimed, so remove this item.
                        list.RemoveAt(i);
                    }
                    else
                    {
                        handlers[handlerCount] = handler;
                        handlerCount++;
                    }
                }

                for (int i = 0; i < handlerCount; ++i)
                {
                    handlers[i](null, EventArgs.Empty);
                }                
            }
        }

        internal static void AddHandlersToRequerySuggested(List<WeakReference> list)
        {
            if (list != null)
            {
                // Only handlers still alive are registered, and the list itself is left unchanged.
                foreach (WeakReference weakRef in list)
                {
                    EventHandler handler = weakRef.Target as EventHandler;
                    if (handler != null)
                    {
                        CommandManager.RequerySuggested += handler;
                    }
                }
            }
        }

        internal static void RemoveHandlersFromRequerySuggested(List<WeakReference> list)
        {
            if (list != null)
            {
                foreach (WeakReference weakRef in list)
                {
                    EventHandler handler = weakRef.Target as EventHandler;
                    if (handler != null)
                    {
                        CommandManager.RequerySuggested -= handler;
                    }
                }
            }
        }
    }
}
