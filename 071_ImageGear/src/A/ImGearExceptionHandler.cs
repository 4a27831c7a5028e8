/*
 * Wraps a System.Net.WebClient and re-raises its string-download completion as its own
 * DownloadStringCompleted event, whose arguments carry the downloaded text in a settable Result
 * property. The constructor subscribes one private handler to the inner client. When a download
 * started through DownloadStringAsync finishes, that handler copies error, cancellation and user
 * state into the new arguments, reads the result defensively and calls the subscribers. The other
 * members forward straight to the inner client.
 */
using System;
using System.Collections.Generic;
using System.Net;

namespace A
{
    internal class ImGearWebClient
    {
        readonly WebClient webClient;
        private EventHandler<ImGearDownloadStringCompletedEventArgs> downloadStringCompleted;

        public ImGearWebClient()
        {
            this.webClient = new WebClient();
            // Subscribed for the wrapper's whole life, so completions reach the private handler
            // even before anyone subscribes to the wrapper.
            this.webClient.DownloadStringCompleted += DownloadStringCompletedEventHandler;
        }

        public virtual event EventHandler<ImGearDownloadStringCompletedEventArgs> DownloadStringCompleted
        {
            add
            {
                // Lock-free add: it combines against a snapshot and publishes with CompareExchange
                // only if the field still holds that snapshot. If another thread changed the field
                // meanwhile, the returned value differs and the loop retries with it, so no
                // concurrent subscription is lost.
                EventHandler<ImGearDownloadStringCompletedEventArgs> handler = this.downloadStringCompleted;
                EventHandler<ImGearDownloadStringCompletedEventArgs> comparand;
                do
                {
                    comparand = handler;
                    EventHandler<ImGearDownloadStringCompletedEventArgs> value2 = (EventHandler<ImGearDownloadStringCompletedEventArgs>)Delegate.Combine(comparand, value);
                    handler = System.Threading.Interlocked.CompareExchange(ref this.downloadStringCompleted, value2, comparand);
                }
                while (handler != comparand);
            }
            remove
            {
                EventHandler<ImGearDownloadStringCompletedEventArgs> handler = this.downloadStringCompleted;
                EventHandler<ImGearDownloadStringCompletedEventArgs> comparand;
                do
                {
                    comparand = handler;
                    // Same retry loop as add; Delegate.Remove returns the list unchanged when the
                    // handler was never added.
                    EventHandler<ImGearDownloadStringCompletedEventArgs> value2 = (EventHandler<ImGearDownloadStringCompletedEventArgs>)Delegate.Remove(comparand, value);
                    handler = System.Threading.Interlocked.CompareExchange(ref this.downloadStringCompleted, value2, comparand);
                }
                while (handler != comparand);
            }
        }

        void DownloadStringCompletedEventHandler(object sender, DownloadStringCompletedEventArgs e)
        {
            // With no subscribers the completion is dropped without building arguments.
            if (this.downloadStringCompleted != null)
            {
                ImGearDownloadStringCompletedEventArgs args = new ImGearDownloadStringCompletedEventArgs(e.Error, e.Cancelled, e.UserState);
                try
                {
                    // DownloadStringCompletedEventArgs.Result throws when the operation failed or
                    // was cancelled, so Result becomes null in those cases; subscribers should
                    // check Error and Cancelled first.
                    args.Result = e.Result;
                }
                catch (Exception)
                {
                    args.Result = null;
                }
                // The sender passed to subscribers is the wrapper, not the inner WebClient.
                this.downloadStringCompleted(this, args);
            }
        }
        #region WebClient
        public virtual bool IsBusy
        {
            get
            {
                return this.webClient.IsBusy;
            }
        }

        public virtual void CancelAsync()
        {
            this.webClient.CancelAsync();
        }

        public virtual string DownloadString(string address)
        {
            return this.webClient.DownloadString(address);
        }

        public virtual string DownloadString(Uri address)
        {
            return this.webClient.DownloadString(address);
        }

        public virtual void Dispose()
        {
            this.webClient.Dispose();
        }

        public virtual void DownloadStringAsync(Uri address)
        {
            this.webClient.DownloadStringAsync(address);
        }

        public virtual void DownloadStringAsync(Uri address, object userToken)
        {
            this.webClient.DownloadStringAsync(address, userToken);
        }
        #endregion
    }

    internal class ImGearDownloadStringCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs
    {

        string result;
        #region Constructors
        public ImGearDownloadStringCompletedEventArgs(Exception error, bool cancelled, object userState) :
            base(error, cancelled, userState)
            {
               
            } 
        #endregion

        #region Properties Getter/Setter
        public string Result
        {
            get { return this.result; }
            // Only code in this assembly can set it; the wrapper fills it after construction, so
            // it stays null until then.
            internal set { this.result = value; }
        }
        #endregion
    }
}
