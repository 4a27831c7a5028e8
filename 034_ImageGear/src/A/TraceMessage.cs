namespace A
{
    /// <summary>
    /// Message holder
    /// </summary>
    internal class TraceMessage
    {
        //The message
        private string _message;
        //the id of this type of message
        private int _logId;
        //whether or not we've already tried to log this message
        private bool _logged;

        /// <summary>
        /// Full constructor
        /// </summary>
        /// <param name="logId">The numeric Id of this log message</param>
        /// <param name="message">The message</param>
        internal TraceMessage(int logId, string message)
        {
            // _logged starts false.
            this._message = message;
            this._logId = logId;
        }

        /// <summary>
        /// Null log id constructor
        /// </summary>
        /// <param name="header">The header to add before the value</param>
        /// <param name="value">The rest of the message</param>
        internal TraceMessage(string header, string value)
        {
            // The log ID stays 0. The separator between header and value comes from GHE.
            this._message = header + GHE.B(22001) + value;
        }

        /// <summary>
        /// Whether or not we've already tried to log this message
        /// </summary>
        internal bool D
        {
            // The caller sets this after a log attempt so the same message is not logged twice.
            get { return _logged; }
            set { _logged = value; }
        }
        /// <summary>
        /// The message
        /// </summary>
        internal string E
        {
            get { return this._message; }
        }
    }
}
