namespace ImageGear.Web {
	using System;
	using System.Diagnostics;
	using System.Configuration;
    using System.Web;

	/// <summary>Singleton implementation of custom tracing class, to track information, debug, and error messages.
	///  </summary>
	internal class TraceLogger {
		/// <summary>
		/// Static and shared by the single instance; every write is serialized on syncRoot.
		/// </summary>
		private static TraceSource ts;
		
		// Private constructor for the Singleton pattern
		private TraceLogger() {
            ts = new TraceSource(global::A.GHE.B(23119));
		}

		// The single instance
		private static TraceLogger _instance = null;

		// A locking object
		private static Object syncRoot = new object();
		internal static TraceLogger Instance {
			get {
				// Double-checked locking creates the instance only once even if several threads
				// ask for it together.
				if (_instance == null) {
					lock (syncRoot) {
						if (_instance == null) {
							_instance = new TraceLogger();
						}
					}
				}
				return _instance;
			}
		}

        /// <summary>Writes a trace message using our custom tracing class.
        /// </summary>
        internal void Write( TraceEventType tet, int id, string message, params Object[] args ) {
            // Formatting is done only when arguments are given, so a message with braces and no
            // arguments is written unchanged.
            if (args.Length != 0)
                message = String.Format( message, args );
            lock (syncRoot)
            {
                try
                {
                    switch (tet)
                    {
                        case TraceEventType.Critical:
                            ts.TraceEvent( tet, id, message );
                            ts.Flush();
                            break;
                        case TraceEventType.Error:
                            ts.TraceEvent( tet, id, message );
                            ts.Flush();
                            break;
                        // Information is written with TraceInformation, at Information level.
                        case TraceEventType.Information:
                            ts.TraceInformation( message );
                            ts.Flush();
                            break;
                        case TraceEventType.Warning:
                            ts.TraceEvent( tet, id, message );
                            ts.Flush();
                            break;
                        case TraceEventType.Verbose:
                            ts.TraceEvent( tet, id, message );
                            ts.Flush();
                            break;
                        default:
                            break;
                    }
                }
                catch
                {
                    // A tracing failure is turned into a configuration exception, or an HTTP 500
                    // if no trace source exists.
                    if (ts != null)
                     {
                        throw new ConfigurationErrorsException( "The KFE.E function encountered an error performing its file operations." );
                    }
                    else
                     {
                        throw new HttpException( 500, "The KFE.E function encountered an error performing its file operations." );
                    }
                }
            }
        }

        /// <summary>Writes a trace error message using our custom tracing class.
        /// </summary>
        internal void Error( int id, string message, params Object[] args ) {
            Write( System.Diagnostics.TraceEventType.Error, id, message, args );
        }

        /// <summary>Writes a trace critical error message using our custom tracing class.
        /// </summary>
        internal void Critical( int id, string message, params Object[] args ) {
            Write( System.Diagnostics.TraceEventType.Critical, id, message, args );
        }

        /// <summary>Writes a trace warning error message using our custom tracing class.
        /// </summary>
        internal void Warning( int id, string message, params Object[] args ) {
            Write( System.Diagnostics.TraceEventType.Warning, id, message, args );
        }

        /// <summary>Writes an information trace message using our custom tracing class.
        /// </summary>
        internal void Information( string message, params Object[] args ) {
            Write( System.Diagnostics.TraceEventType.Information, 0, message, args );
        }

        /// <summary>Writes a verbose trace message using our custom tracing class.
        /// </summary>
        internal void Verbose( string message, params Object[] args ) {
            Write( System.Diagnostics.TraceEventType.Verbose, 0, message, args );
        }

        /// <summary>
        /// <para>Accepts a failure message; nothing is written.</para>
        /// </summary>
        internal void Fail( int id, string message, params Object[] args ) {
        }

        /// <summary>
        /// <para>Accepts a deprecation message; nothing is written.</para>
        /// </summary>
        internal void Deprecation( int id, string message, params Object[] args ) {
        }

        /// <summary>
        /// <para>Accepts a file not found message; nothing is written.</para>
        /// </summary>
        internal void FileNotFound( int id, string message, params Object[] args ) {
        }

        /// <summary>
        /// <para>Accepts a failure message; nothing is written.</para>
        /// </summary>
        internal void Fail( string message, params Object[] args ) {
        }

        /// <summary>
        /// <para>Accepts a debug message; nothing is written.</para>
        /// </summary>
        internal void Debug( string message, params Object[] args ) {
        }

        /// <summary>
        /// <para>Determines whether the trace switch level is at or above the given level.</para>
        /// </summary>
        internal bool IsEnabled( System.Diagnostics.SourceLevels level ) {
            // Returns true when the switch level contains every flag of the given level.
            if ((ts.Switch.Level & level) == level)
                return true;
            return false;
        }

        // The names the component pool and the reflection loader (K.cs) call this logger by.
        internal static TraceLogger Default { get { return Instance; } }
        internal void TraceError( int id, string message, params Object[] args ) { Error( id, message, args ); }
        internal void TraceCritical( int id, string message, params Object[] args ) { Critical( id, message, args ); }
        internal void TraceWarning( string message, params Object[] args ) { Warning( 0, message, args ); }
        internal void TraceInformation( string message, params Object[] args ) { Information( message, args ); }
        internal bool ShouldTrace( System.Diagnostics.SourceLevels level ) { return IsEnabled( level ); }

    }
}
