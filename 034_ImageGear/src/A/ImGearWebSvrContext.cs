/*
 * Keeps a process-wide pool of worker operators, each running on its own thread, and hands them
 * out to callers by function type. GetInstance builds the singleton lazily under syncRoot: it
 * sizes maxThreads from the credential settings, hooks domain unload, and loads ImageGear formats
 * and PDF support. CreateOperator handles one request at a time under the same lock, blocks on
 * operatorReleased while activeOperators has reached maxOperators, and then asks TryCreateOperator
 * for an operator. TryCreateOperator takes an entry from AcquireProperties and either starts a new
 * thread for it or returns the operator already bound to that entry. ReleaseOperator lowers the
 * count and wakes a waiter. OperatorStateChangedHandler records state reports and rebuilds a
 * thread that reports state -2. Shutdown, reached through Dispose, the finalizer or domain unload,
 * wakes and joins the threads and clears all shared state.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Hosting;
using System.Threading;
using System.Configuration;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using ImageGear.Core;
using ImageGear.Web;
using ImageGear.Formats;
using ImageGear.Formats.PDF;
using Microsoft.Win32;


namespace A
{
    /// <summary>
    /// All pool state is static, so it is shared by every caller in the app domain. An instance
    /// exists only to give Dispose and the finalizer a way to reach Shutdown.
    /// </summary>
    internal class ImGearWebSvrContext : IDisposable
    {
        /// <summary>
        /// The maximum number of operators
        /// </summary>
        private static int maxOperators;
        /// <summary>
        /// The number of operator threads created
        /// </summary>
        private static int threadCount;
        /// <summary>
        /// Total number of threads that can be available
        /// </summary>
        private static int maxThreads;
        /// <summary>
        /// The number of active operators
        /// </summary>
        private static int activeOperators;
        /// <summary>
        /// Operator properties for the E function type
        /// </summary>
        private static List<HFE> typeEOperators;
        /// <summary>
        /// Operator properties for the C function type
        /// </summary>
        private static List<HFE> typeCOperators;
        /// <summary>
        /// Operator properties shared by the B and D function types
        /// </summary>
        private static List<HFE> sharedOperators;
        /// <summary>
        /// The web operators, one per thread
        /// </summary>
        private static List<BFE> operators;
        /// <summary>
        /// The threads being used
        /// </summary>
        private static List<Thread> threads;
        /// <summary>
        /// Signals used to wake the operator threads
        /// </summary>
        private static AutoResetEvent[] threadSignals;
        /// <summary>
        /// The singleton instance
        /// </summary>
        private static ImGearWebSvrContext instance;
        /// <summary>
        /// Signalled when an operator is released
        /// </summary>
        private static AutoResetEvent operatorReleased;
        /// <summary>
        /// 	For logging messages.
        /// </summary>
        private static KFE log;
        /// <summary>
        /// The current version of the product
        /// </summary>
        private static string productVersion;

        /// <summary>
        /// Number of configured credential settings
        /// </summary>
        private static int credentialCount = 0;
        /// <summary>
        /// Allow thread control when instantiating this class
        /// </summary>
        private static System.Object syncRoot = new Object();
        /// <summary>
        /// The program's ApplicationDomain
        /// </summary>		
        private static System.AppDomain appDomain = null;
        /// <summary>
        /// Set by Shutdown while it tears the pool down, and by MakeThread when rebuilding fails.
        /// While it is true, CreateOperator returns null and OperatorStateChangedHandler does not
        /// rebuild threads.
        /// </summary>
        private static bool shuttingDown = false;
        /// <summary>
        /// Holds the result of FFE.I(). It decides whether LoadImageGear runs, and it is passed to
        /// every BFE constructor.
        /// </summary>
        private static bool imageGearAvailable = false;
        /// <summary>
        /// Stops ImGearPDFInit from running more than once. Shutdown calls ImGearPDF.Terminate only
        /// while this is true.
        /// </summary>
        private static bool pdfInitialized = false;

        /// <summary>
        /// 	Initializes a new instance of the ImGearWebSvrContext class.
        /// </summary>
        private ImGearWebSvrContext()
        {
            // credentialCount ends up as 0, 1 or 2, one for each of the two app settings that
            // holds a non-empty value.
            try
            {
                credentialCount = 0;
                if (!string.IsNullOrEmpty(
                    ConfigurationManager.AppSettings["ImageGearWeb_PUB"])) 
                        credentialCount++;
                if (!string.IsNullOrEmpty(
                    ConfigurationManager.AppSettings["ImgGearWeb_PUB"]))
                    credentialCount++;
            }
            catch
            {
                // log is not assigned until the finally block runs, so this error is written
                // through KFE.D directly.
                KFE txtStream=KFE.D; 
                if (txtStream!=null)
                    txtStream.F(0, "Error trying to validate proper credentials when instantiating ImGearWebSvrContext", new object[] { });
            }
            finally
            {
                // This runs even when the configuration read throws, so the counters, the release
                // event and log are always set up. Example: both settings present gives maxThreads
                // = 8 * 2 = 16, and only one gives 8.
                threadCount=0;maxOperators=8;maxThreads=maxOperators*credentialCount;operatorReleased=new AutoResetEvent(false);log=KFE.D;
            }
        }

        /// <summary>
        /// If Dispose was never called, the finalizer still reaches Shutdown through
        /// Dispose(false).
        /// </summary>
        ~ImGearWebSvrContext()
        {
            Dispose(false);
        }

        public static KFE Log
        {
            get { return log; }
        }

        internal static int MaxOperators
        {
            get { return maxOperators; }

            // Recomputes maxThreads so it stays maxOperators * credentialCount. Lists and arrays
            // that already exist keep their size.
            set 
            {
                maxOperators = value;
                maxThreads = maxOperators * credentialCount;
            }
        }

        internal static int ThreadCount
        {
            get { return threadCount; }
            set { threadCount = value; }
        }

        /// <summary>
        /// CreateOperator compares this count with maxOperators to decide whether to block.
        /// TryCreateOperator and ReleaseOperator change it with Interlocked calls.
        /// </summary>
        internal static int ActiveOperators
        {
            get { return activeOperators; }
            set { activeOperators = value; }
        }

        /// <summary>
        /// 	Implementation of the IDisposable interface.
        /// </summary>
        public void Dispose()
        {
            // Clearing instance after Shutdown means the next GetInstance builds a fresh context
            // and loads ImageGear again.
            Dispose(true);
            instance = null;
            //Take yourself off the Finalization queue 
            //to prevent finalization code for this object
            //from executing a second time.
            GC.SuppressFinalize(this);
        }
        /// <summary>
        /// 	Return the ImGearWebSvrContext singleton.
        /// </summary>
        /// <returns>ImGearWebSvrContext.</returns>
        internal static ImGearWebSvrContext GetInstance()
        {
            // Double-checked creation. The outer test skips the lock once the instance exists, and
            // the inner test stops two threads that both saw null from building it twice.
            if (instance == null)
            {
                lock (syncRoot)
                {
                    if (instance == null)
                    {
                        // The constructor must run first because it assigns log, which the lines
                        // below use.
                        ImGearWebSvrContext created = new ImGearWebSvrContext();
                        //products version
                        productVersion = PegasusComponent.ProductVersion();
                        //Make sure the context is being destroyed
                        appDomain = System.AppDomain.CurrentDomain;
                        // Ensures Shutdown runs and the threads are stopped when the app domain
                        // unloads, even if Dispose is never called.
                        appDomain.DomainUnload += new System.EventHandler(DomainUnloadHandler);
                        if (log != null && log.P(SourceLevels.Information)) 
                        {
                            string d="ImGearWebSvrContext - ImageGear version "+productVersion;
                            log.I(d, new object[] { });
                        }
                        //Load the ImageGear formats when available
                        imageGearAvailable = FFE.I();
                        // Formats and PDF support load only when FFE.I() reports that ImageGear is
                        // available.
                        if (imageGearAvailable)
                            LoadImageGear();
                        // instance is assigned only after version logging and format loading
                        // finish.
                        instance = created;
                    }
                }
            }
            if (log != null) 
            {
                if (log.P(SourceLevels.Error)) 
                {
                    if (instance == null)
                    {
                        string lastMsg = "FormatListener: " + imageGearAvailable.ToString(CultureInfo.InvariantCulture) + " : Could not create the ImageGearServer instance";
                        log.F(0, lastMsg, new object[] { });
                    }
                }
            }
            return instance;
        }

        /// <summary>
        /// 	Close all threads and processes
        /// <para>
        ///     Releases the web operators including any active threads.
        ///     Called by Dispose and when the application domain unloads.
        /// </para>
        /// </summary>
        internal static void Shutdown()
        {
            // Takes syncRoot, so teardown never interleaves with CreateOperator or with instance
            // creation.
            lock (syncRoot)
            {
                if (log!=null) 
                {
                    string d="";
                    log.J(d, new object[] { });
                }
                // Set before the threads are woken. If a thread reports state -2 while stopping,
                // OperatorStateChangedHandler sees the flag and does not rebuild it.
                shuttingDown = true;
                //Set thread synchronization flags so that they may continue processing
                if (operators!=null) 
                {
                    // Every operator gets S set to true before any thread is woken, so a woken
                    // thread already sees the new value.
                    foreach (BFE op in operators)
                    {
                        op.S=true;
                    }
                    // Each thread is woken through its own signal. Slots that are already null are
                    // skipped.
                    foreach (AutoResetEvent signal in threadSignals)
                    {
                        if (signal != null)
                        {
                            signal.Set();
                        }
                    }
                    //Give each thread a chance to wrap up
                    for (int index = 0; index < threadCount; index++) 
                    {
                        try 
                        {
                            if (threads != null && threads.Count > index && !threads[index].Join(10000))
                            {
                                threads[index].Abort();
                                System.Threading.Thread.Sleep(100);
                            }
                            threadSignals[index]=null;activeOperators=0;
                        }
                        catch (System.Exception r) 
                        {
                            if (log!=null) 
                            {
                                string message=string.Format(CultureInfo.InvariantCulture, "Problem saying good bye to operator thread: {0} : {1}", index, r.Message);
                                log.F(0, message, new object[] { });
                            }
                        } // end try

                    }
                    // end for each
                    if (threads!=null) 
                    {
                        // Setting threads to null is what makes the next TryCreateOperator rebuild
                        // the pool from thread index 0.
                        threads.Clear();threads=null;
                    }
                    if (sharedOperators!=null) 
                    {
                        sharedOperators.Clear();sharedOperators=null;
                    }
                    if (typeEOperators!=null) 
                    {
                        typeEOperators.Clear();typeEOperators=null;
                    }
                    if (typeCOperators!=null) 
                    {
                        typeCOperators.Clear();typeCOperators=null;
                    } // end if
                    if (operators!=null) 
                    {
                        operators.Clear();operators=null;
                    } // end if
                    threadSignals=null;
                    threadCount=0;

                } // end if
                // Cleared again so that requests can be served by a new pool after shutdown.
                shuttingDown=false;
                if (pdfInitialized)
                {
                    try
                    {
                        // Errors from ImGearPDF.Terminate are swallowed. The finally block still
                        // clears the flag, so a later LoadImageGear initialises PDF again.
                        ImGearPDFUnInit();
                    }
                    catch
                    {
                    }
                    finally
                    {
                        pdfInitialized = false;
                    }
                }
            }
        }

        /// <summary>
        /// 	Instantiate a new ImGear web operator.
        /// <para>
        ///     Attemps to create a new operator if it hasn't reached the capacity 
        ///     specified by the maximum number of operators or returns the stored ImGear web operator.
        ///     Return null if neither option is successful.
        ///     Called by CreateOperator.
        /// </para>
        /// </summary>
        /// <param name="functionType">The ImGear service type.</param>
        /// <returns>IImGearWebOperator.</returns>
        internal static BFE TryCreateOperator(IFE functionType)
        {
            HFE properties=null;
            // Returns a free or new entry already marked as taken (K true), or null when this
            // type's list holds maxOperators entries and all of them are taken.
            properties=AcquireProperties(functionType);
            // This branch runs on the first call ever and on the first call after Shutdown. It
            // creates the shared lists and the signal array and starts thread 0. threadCount and
            // activeOperators both go from 0 to 1.
            if (threads==null)
            {
                threadCount++;
                System.Threading.Interlocked.Increment(ref activeOperators);
                threads=new List<Thread>(maxThreads);
                operators=new List<BFE>(maxThreads);
                threadSignals=new AutoResetEvent[maxThreads];
                AutoResetEvent signal=new AutoResetEvent(false);
                threadSignals[0]=signal;
                // Each operator gets its own signal, its entry index H and its thread index. The
                // signal is kept in threadSignals at that same index so Shutdown and MakeThread
                // can reach it.
                BFE op=new BFE(signal, functionType, properties.H, 0, imageGearAvailable);
                // Registers OperatorStateChangedHandler so that state reports and -2 rebuild
                // requests from this operator come back here.
                op.BB(new VEE(OperatorStateChangedHandler));
                operators.Add(op);
                threads.Add(new System.Threading.Thread(new System.Threading.ThreadStart(op.O)));
                threads[0].Name=string.Format("ImGearWebSvrContext.CreateOperator | {0}", threads[0].ManagedThreadId);
                threads[0].Start();
                properties.J=0;properties.I=threads[0].ManagedThreadId;op.T=properties.I;
                if (log!=null && log.P(SourceLevels.Information)) 
                {
                    string message=string.Format(CultureInfo.InvariantCulture, "ImGearWebSvrContext.CreateOperator (WSD {0}) ops {1} (threads {2} - max {3} )", properties.I, activeOperators, threadCount, maxOperators);
                    log.I(message, new object[] { });
                }
                return op;
            } // end if
            // No entry was free, so null is returned and CreateOperator counts a failed attempt.
            if (properties==null)
            {
                if (log!=null && log.P(SourceLevels.Information)) 
                {
                    string message=string.Format(CultureInfo.InvariantCulture, "ImGearWebSvrContext.CreateOperator - make a wait (active ops {0} none being used - threads {1} - max {2})", activeOperators, threadCount, maxOperators);
                    log.I(message, new object[] { });
                }
                return null;
            } // end if
            if (properties.I==0)
            {
                AutoResetEvent signal=new AutoResetEvent(false);
                // The signal array grows by one slot when it is full. Example: maxThreads 16 with
                // 16 threads already started resizes it to 17 before slot 16 is written.
                if (threadCount>=threadSignals.Length) Array.Resize(ref threadSignals, threadCount+1);
                threadSignals[threadCount]=signal;BFE op=new BFE(signal, functionType, properties.H, threadCount, imageGearAvailable);op.BB(new VEE(OperatorStateChangedHandler));operators.Add(op);
                threads.Add(new System.Threading.Thread(new System.Threading.ThreadStart(op.O)));
                threads[threadCount].Name=string.Format("ImGearWebSvrContext.CreateOperator | {0}", threads[threadCount].ManagedThreadId);
                threads[threadCount].Start();
                // threadCount is incremented only after the slot is used, so the next new thread
                // takes the following index.
                properties.J=threadCount;properties.I=threads[threadCount].ManagedThreadId;threadCount++;op.T=properties.I;
                System.Threading.Interlocked.Increment(ref activeOperators);
                if (log!=null && log.P(SourceLevels.Information)) 
                {
                    string message = string.Format(CultureInfo.InvariantCulture, "ImGearWebSvrContext.CreateOperator (WSD {0}) ops {1} (threads {2} - max {3} )", properties.I, activeOperators, threadCount, maxOperators);
                    log.I(message, new object[] { });
                }
                return op;
            } // end if
            // The entry is already bound to a thread, so the operator at its thread index J is
            // returned. The count is raised first and lowered again if that slot is empty.
            System.Threading.Interlocked.Increment(ref activeOperators);BFE existing=operators[properties.J];
            if (existing==null)
            {
                System.Threading.Interlocked.Decrement(ref activeOperators);
                if (log!=null && log.P(SourceLevels.Information))
                {
                    string message=string.Format(CultureInfo.InvariantCulture, "ImGearWebSvrContext.CreateOperator - make a wait (active ops {0} none being used - threads {1} - max {2})", activeOperators, threadCount, maxOperators);
                    log.I(message, new object[] { });
                }
                return null;
            } // end if
            // Loops while existing.U is above zero, sleeping 10 ms per pass, with no timeout. All
            // of this happens while CreateOperator still holds syncRoot.
            while (existing.U>0)
            {
                if (log!=null && log.P(SourceLevels.Information))
                {
                    string message=string.Format(CultureInfo.InvariantCulture, "ImGearWebSvrContext.CreateOperator - sleep thread (ImGearWSD busy {0}) ops {1} (threads {2} - max {3} )", properties.I, activeOperators, threadCount, maxOperators);
                    log.I(message, new object[] { });
                }
                Thread.Sleep(10);
            } // end while
            if (log!=null && log.P(SourceLevels.Information)) 
            {
                string message=string.Format(CultureInfo.InvariantCulture, "ImGearWebSvrContext.CreateOperator - createdOp (ImGearWSD {0}) ops {1} (threads {2} - max {3} )", properties.I, activeOperators, threadCount, maxOperators);
                log.I(message, new object[] { });
            } // end if
            return existing;
        }

        /// <summary>
        /// 	Create a new ImGear web operator.
        /// <para>
        ///     Return a new ImGear web operator upto the 
        ///     specified max (default or property).
        /// </para>
        /// </summary>
        /// <param name="functionType">The ImGear service type.</param>
        /// <param name="waitSeconds">Seconds to wait for reply.</param>
        /// <returns>IImGearWebOperator.</returns>
        internal static BFE CreateOperator(IFE functionType, long waitSeconds)
        {
            // The whole request runs under syncRoot, so only one caller at a time picks or builds
            // an operator. This includes any time spent waiting for a release.
            lock (syncRoot)
            {
                // Allows five null results from TryCreateOperator before giving up. There is no
                // delay between attempts.
                BFE op=null;int attempts=5;
                while (op==null) 
                {
                    if (shuttingDown)
                    {
                        return null;
                    } // end if
                    // operatorReleased is an AutoResetEvent, so each Set wakes one waiter. The
                    // loop then checks the count again before going on. waitSeconds is used only
                    // in the log text.
                    while (activeOperators>=maxOperators)
                    {
                        operatorReleased.WaitOne();
                    } // end while
                    try 
                    {
                        op=TryCreateOperator(functionType);
                        // log is checked for null here, as in the other uses in this
                        // method.
                        if (log!=null && log.P(SourceLevels.Verbose)) 
                        {
                            log.J(string.Format(CultureInfo.InvariantCulture, "WaitForOperator {0} seconds: operator {1} created now",
                                waitSeconds, activeOperators), new object[] { });
                        }
                        if (op!=null) 
                        {
                            return op;
                        }
                        if (log!=null && log.P(System.Diagnostics.SourceLevels.Warning)) 
                        {
                            string message=string.Format(CultureInfo.InvariantCulture, "Could NOT get a WebOperator ({0} of {1}) - waiting additional seconds", 
                                activeOperators, maxOperators);
                            log.H(0, message, new object[] { });
                        }
                        // The counter is decremented on each null result, so the fifth null
                        // returns null to the caller.
                        if ((attempts=attempts-1)<=0) 
                        {
                            return null;
                        }
                        // end if

                    }
                    catch (System.Exception ex) 
                    {
                        // Any exception becomes a null result after it is logged.
                        if (log!=null)
                            log.F(0, "ImGearWebSvrContext - error accessing new operator: " + ex.Message, new object[] { });
                        return null;
                    } // end try
                }
                // end while
                return null;
            }
            // end lock
        }
 
        /// <summary>
        /// Rebuilds the worker in slot threadIndex after an operator reports state -2. The new
        /// operator reuses the slot's existing signal and replaces the slot's entries in operators
        /// and threads. Its entry is then marked free again.
        /// </summary>
        internal static void MakeThread(int threadIndex, IFE functionType, int operatorIndex)
        {
            try 
            {
                if (log.P(SourceLevels.Information)) 
                {
                    log.I(string.Format(CultureInfo.InvariantCulture, "ImGearWebSvrContext.MakeThread: Begin ____: index {0}",
                            threadIndex), new object[] { });
                }
                HFE properties=null;BFE op=new BFE(threadSignals[threadIndex], functionType, operatorIndex, threadIndex, imageGearAvailable);
                op.BB(new VEE(OperatorStateChangedHandler));
                operators[threadIndex]=op;
                // The old thread is interrupted if it is still alive but is not joined. The new
                // thread starts right away.
                if (threads[threadIndex] != null && threads[threadIndex].IsAlive)
                {
                    threads[threadIndex].Interrupt();
                }
                threads[threadIndex]=new System.Threading.Thread(new System.Threading.ThreadStart(op.O));
                threads[threadIndex].Start();
                // The entry is found by operatorIndex and moved to the new thread. K is cleared,
                // so AcquireProperties can hand the entry out again, and M is set to true.
                properties=GetProperties(functionType, operatorIndex);
                properties.J=threadIndex;properties.I=threads[threadIndex].ManagedThreadId;op.T=properties.I;
                properties.K=false;
                properties.M=true;
            }
            catch (System.Exception ex) 
            {
                // A failed rebuild sets shuttingDown, so every later CreateOperator returns null
                // until Shutdown clears the flag.
                shuttingDown=true;
                if (log!=null) 
                {
                    string message=string.Format(CultureInfo.InvariantCulture, "ImGearWebSvrContext - error making thread: {0}", ex.Message);
                    log.G(0, message, new object[] { });
                }
            }
        }

        // Start control

        internal static HFE GetProperties(IFE functionType, int index)
        {
            HFE properties=null;
            // B, D and any unlisted value share sharedOperators. index must already exist in the
            // chosen list.
            switch (functionType)
            {
                case IFE.B:
                default:
                    properties=sharedOperators[index];
                    break;

                case IFE.C:
                    properties=typeCOperators[index];
                    break;

                case IFE.D:
                    properties=sharedOperators[index];
                    break;

                case IFE.E:
                    properties=typeEOperators[index];
                    break;

            }
            // end switch
            return properties;
        }

        /// <summary>
        /// 	Call when done with a web operator (crashed, returned, etc...).
        /// </summary>
        internal static void ReleaseOperator(ref HFE properties)
        {
            // When both M and K are false, the release is logged and ignored, and the count is
            // left unchanged. When M is false but K is true, the release still goes ahead.
            if (!properties.M)
            {
                if (log!=null) 
                {
                    string message=string.Format(CultureInfo.InvariantCulture, "ImGearWebSvrContext - not processing abe.Active {0}: id{1} T:{2} - T:{3} - {4}", properties.L, properties.I, properties.J, properties.N, properties.K);
                    log.F(0, message, new object[] { });
                }
                if (!properties.K)
                {
                    return;
                } // end if
            } // end if
            // Clearing both flags lets AcquireProperties hand this entry out again.
            properties.K=false;properties.M=false;
            if (log!=null && log.P(System.Diagnostics.SourceLevels.Information)) 
            {
                // Used only in the log message. It shows the count as it will be after the
                // decrement, never below 0.
                int remaining=(activeOperators>0) ? activeOperators-1 : activeOperators;
                string message=string.Format(CultureInfo.InvariantCulture, "ImGearWebSvrContext - associated operator (WSD {0}) done - ops {1} - T:{2}", properties.I, remaining, properties.N);
                log.I(message, new object[] { });
            } // end if
            // At or above the maximum, a CreateOperator caller may be blocked, so the count is
            // lowered and operatorReleased is set. Example: maxOperators 8 and activeOperators 8
            // gives 7, and one waiter wakes.
            if (activeOperators>= maxOperators)
            {
                System.Threading.Interlocked.Decrement(ref activeOperators);
                if (log!=null && log.P(System.Diagnostics.SourceLevels.Information)) 
                {
                    int remaining=activeOperators;
                    string message=string.Format(CultureInfo.InvariantCulture, "ImGearWebSvrContext-{0} (max) - reset the ABE ops {1} - the wait thread T:{2}", properties.I, remaining, properties.N);log.I(message, new object[] { });
                } // end if
                operatorReleased.Set();
            }
            else 
            {
                // Below the maximum, the count is lowered without signalling, and it never goes
                // below 0.
                if (activeOperators>0) 
                {
                    System.Threading.Interlocked.Decrement(ref activeOperators);
                }
            } // end if
            
        }

        internal static void LoadImageGear()
        {
            // The working directory is saved so it can be restored after the search path is
            // applied.
            string currentDirectory = System.IO.Directory.GetCurrentDirectory();
            bool flag = false;
            //setup PDF support
            bool isPDFSupported = true;
            try
            {
                string str = ConfigurationManager.AppSettings["ImgGearWeb_Resource"];
                string text2 = ConfigurationManager.AppSettings["ImgGearWeb_Dir"];
                // The registry is read only when either setting is missing. It fills in only the
                // values that are still empty, and the key path includes the major product
                // version.
                if (string.IsNullOrEmpty(text2) || string.IsNullOrEmpty(str))
                {
                    string text3 = PegasusComponent.MajorProductVersion();
                    string resourceFolder = string.Format("ImageGear PDF Resource Files (x86)", text3);
                    string subKeyToOpen = string.Format(
                        @"SOFTWARE\Drarivan Corporation\{0}Imaging Framework\ImageGear.NET\ImageGearWeb", text3);
                    RegistryKey registryKey = Registry.LocalMachine.OpenSubKey(subKeyToOpen);
                    if (registryKey != null)
                    {
                        if (string.IsNullOrEmpty(str))
                        {
                            str = (string)registryKey.GetValue("resources",
                                resourceFolder + "\\Full White List Resource files");
                        }
                        if (string.IsNullOrEmpty(text2))
                        { 
                            text2 = (string)registryKey.GetValue("searchpath", "");
                        }
                    }
                }
                // Paths starting with '~' are application-relative and are mapped to physical
                // paths through HostingEnvironment.MapPath.
                if (!string.IsNullOrEmpty(text2) && text2[0] == '~')
                {
                    text2 = HostingEnvironment.MapPath(text2);
                }
                if ((!string.IsNullOrEmpty(text2)) && ((text2.Length) > 0))
                {
                    // ImageGear initialisation runs with the search path as the current directory.
                    // flag tells the catch and finally blocks to restore the saved directory.
                    System.IO.Directory.SetCurrentDirectory(text2);
                    flag = true;
                }
                if (!string.IsNullOrEmpty(str))
                {
                    if (str.Length > 0 && (str[0] == '~'))
                    {
                        str = HostingEnvironment.MapPath(str);
                    }
                }
                // The lowercased ImageGear_Lib value is searched for substrings. Camera raw
                // formats load unless both "pdf" and "tif" appear. PNG and JPEG filters are added
                // unless "png" appears. The PS filter is skipped when "psd" appears. "exc" returns
                // before any PDF setup. Example: "pdf,tif,exc" skips camera raw, loads common
                // formats plus PNG and JPEG, and then returns.
                string lib = ConfigurationManager.AppSettings["ImageGear_Lib"];
                if (!string.IsNullOrEmpty(lib))
                {
                    lib = lib.ToLower(CultureInfo.InvariantCulture);
                    if (!lib.Contains("pdf") || !lib.Contains("tif"))
                    {
                        InitFileFormats();
                    }
                    InitImGearCommonFormats(text2);
                    if (!lib.Contains("png"))
                    {
                        ImGearFileFormats.Filters.Set(ImGearCommonFormats.CreatePngFormat());
                        IImGearFormat jpeg_tif = ImGearFileFormats.Filters.Set(ImGearCommonFormats.CreateJpegFormat());
                    }
                    isPDFSupported = !lib.Contains("psd");
                    if (lib.Contains("exc"))
                        return;
                }
                else
                {
                    // With no ImageGear_Lib setting, camera raw, common, PNG and JPEG formats all
                    // load, followed by PDF and PS.
                    InitFileFormats();
                    InitImGearCommonFormats(text2);
                    ImGearFileFormats.Filters.Set(ImGearCommonFormats.CreatePngFormat());
                    ImGearFileFormats.Filters.Set(ImGearCommonFormats.CreateJpegFormat());
                }
                //Insert PDF functionality at top of filters.
                SetPDF(str, isPDFSupported);


                // PDF is initialised at most once until Shutdown terminates it and clears
                // pdfInitialized.
                if (!pdfInitialized)
                    ImGearPDFInit(str);
                pdfInitialized = true;

                bool flag1 = false;
                // GIF NoClippingPath is changed only when ImgGear_NCP parses as a boolean. A
                // missing or invalid value leaves the filter's setting as it is.
                if (bool.TryParse(ConfigurationManager.AppSettings["ImgGear_NCP"],out flag1))
                {
                    ImGearFileFormats.Filters.Get(ImGearFormats.GIF).Parameters.GetByName("NoClippingPath").Value = flag1;
                }  
            }
            catch (System.Exception ex)
            {
                // On failure, the directory is restored and the error is logged, but the exception
                // is not rethrown. Clearing flag here stops the finally block from restoring the
                // directory a second time.
                if (flag)
                {
                    System.IO.Directory.SetCurrentDirectory(currentDirectory);
                    flag = false;
                }
                KFE propertyLog_X = KFE.D;
                if (propertyLog_X != null)
                {
                    string text5 = string.Format(CultureInfo.InvariantCulture, "ImageGearWeb - loadimagegear value exception {0}", ex.Message);
                    propertyLog_X.F(0, text5, new object[] { });
                }
            }
            finally
            {
                if (flag)
                {
                    System.IO.Directory.SetCurrentDirectory(currentDirectory);
                    flag = false;
                }
            }
        }

        /// <summary>
        /// disposing is not used. Both Dispose and the finalizer run the same Shutdown.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            Shutdown();
        }
        // End control
        // Start utility
        /// <summary>
        /// 	Return an already running operator or a new
        ///     operator as determined by the abe properties.
        /// <para>
        ///     NOTE: this does not consider the user to be 
        ///     associated with the operator - just a means
        ///     to associate and to hold properties.
        /// </para>
        /// </summary>
        private static HFE AcquireProperties(IFE functionType)
        {
            // The list is chosen by function type and created on first use with capacity
            // maxOperators. B, D and unlisted types share sharedOperators.
            List<HFE> list;
            switch (functionType)
            {
                case IFE.B:
                default:
                    if (sharedOperators==null) 
                    {
                        sharedOperators=new List<HFE>(maxOperators);
                    } // end if
                    list = sharedOperators;
                    break;

                case IFE.C:
                    if (typeCOperators==null) 
                    {
                        typeCOperators=new List<HFE>(maxOperators);
                    } // end if
                    list = typeCOperators;
                    break;

                case IFE.D:
                    if (sharedOperators==null) 
                    {
                        sharedOperators=new List<HFE>(maxOperators);
                    } // end if
                    list = sharedOperators;
                    break;

                case IFE.E:
                    if (typeEOperators==null) 
                    {
                        typeEOperators=new List<HFE>(maxOperators);
                    } // end if
                    list = typeEOperators;
                    break;

            }
            // end switch

            for (int index=0; index<list.Count; index++)
            {
                if (!list[index].K)
                {
                    list[index].K=true;list[index].M=false;
                    return list[index];
                } // end if
            } // end for
            // A new entry is added only while the list holds fewer than maxOperators entries.
            // Example: with 3 entries all taken and a maximum of 8, the new entry gets H = 3. I =
            // 0 marks it as not yet bound to a thread.
            if (list.Count<maxOperators)
            {
                HFE properties=new HFE();
                properties.J=0;properties.K=true;
                switch (functionType)
                {
                    case IFE.C:
                        properties.L=IFE.C;
                        break;

                    case IFE.D:
                        properties.L=IFE.D;
                        break;

                    case IFE.B:
                        properties.L=IFE.B;
                        break;

                    case IFE.E:
                        properties.L=IFE.E;
                        break;

                    default:
                        // An unlisted type reaches the shared list in the first switch, but it
                        // fails here when a new entry would be needed.
                        throw new HttpException(500, "Invalid Function Type");

                }
                // end switch
                properties.I=0;properties.H=list.Count;
                list.Add(properties);
                return properties;
            } // end if
            // null means every entry is taken and the list is full.
            return null;
        }
        // End utility
        // Start eventhandlers
        private static void OperatorStateChangedHandler(object sender, OperatorStateChangedEventArgs args)
        {
            try 
            {
                if (log.P(SourceLevels.Information)) 
                {
                    log.I(
                        string.Format(CultureInfo.InvariantCulture,
                        "ImGearWebSvrContext.OperatorStateChangedHandler {0} {1}",
                        args.ThreadId, args.FunctionType), new object[] { });
                }
                // Any state other than -2 marks the entry M true and copies the type, thread
                // index, thread id and state into it. State -2 makes the handler rebuild the
                // thread in place instead, unless shutdown is in progress.
                if (args.State != -2)
                {
                    switch (args.FunctionType)
                    {
                        case IFE.B:
                        default:
                            if (sharedOperators!=null) 
                            {
                                sharedOperators[args.OperatorIndex].M=true;
                                UpdateProperties(sharedOperators, args);
                            }
                            break;

                        case IFE.C:
                            if (typeCOperators!=null) 
                            {
                                typeCOperators[args.OperatorIndex].M=true;
                                UpdateProperties(typeCOperators, args);
                            }
                            break;

                        case IFE.D:
                            if (sharedOperators!=null) 
                            {
                                sharedOperators[args.OperatorIndex].M=true;
                                UpdateProperties(sharedOperators, args);
                            }
                            break;

                        case IFE.E:
                            if (typeEOperators != null)
                            {
                                typeEOperators[args.OperatorIndex].M = true;
                                UpdateProperties(typeEOperators, args);
                            }
                            break;
                    }
                    // end switch
                }
                else 
                {
                    if (log.P(SourceLevels.Information)) 
                    {
                        log.I(
                            string.Format(CultureInfo.InvariantCulture,
                            "ImGearWebSvrContext.OperatorStateChangedHandler {0} peg the bad one",
                            args.ThreadId), new object[] { });
                    }
                    if (!shuttingDown)
                    {
                        MakeThread(args.ThreadIndex, args.FunctionType, args.OperatorIndex);
                    } // end if
                } // end if
            }
            catch (System.Exception ex) 
            {
                // Exceptions are logged and not rethrown, so a failure here does not reach the
                // operator that raised the event.
                log.G(0, string.Format(CultureInfo.InvariantCulture, "ImGearWebSvrContext.OperatorStateChangedHandler {0} {1} - {2}", args.ThreadId, args.FunctionType, ex.Message), new object[] { });

            } // end try
            
        }

        private static void DomainUnloadHandler(object sender, EventArgs e)
        {
            // Clearing instance lets a later GetInstance in a new domain start a fresh context.
            Shutdown();
            instance = null;
        }

        private static void UpdateProperties(List<HFE> list, OperatorStateChangedEventArgs args)
        {
            // N keeps the last reported state, which ReleaseOperator writes to its log messages.
            list[args.OperatorIndex].L=args.FunctionType;
            list[args.OperatorIndex].J=args.ThreadIndex;
            list[args.OperatorIndex].I=args.ThreadId;
            list[args.OperatorIndex].N=args.State;
        }
        // End eventhandlers

       private static void InitFileFormats()
        {
            ImGearCameraRawFormats.Initialize();
        }

        private static void InitImGearCommonFormats(string text = null)
        {
            // An empty path falls back to the parameterless Initialize.
            if (string.IsNullOrEmpty(text))
            {
                ImGearCommonFormats.Initialize();
                return;
            }
            ImGearCommonFormats.Initialize(text);
        }

        private static void ImGearPDFInit(string text = null)
        {
            if (!string.IsNullOrEmpty(text))
            {
                // Resource path given: PDF is initialised with it. Otherwise the parameterless
                // overload is used.
                ImGearPDF.Initialize(text);
                return;
            }
            ImGearPDF.Initialize();
        }

        private static void ImGearPDFUnInit()
        {
            ImGearPDF.Terminate();
        }

        /// <summary>
        /// Each filter is inserted at position 0. When isPdfSupported is true, the PS filter is
        /// inserted after the PDF one and so ends up ahead of it at the top of the filter list.
        /// </summary>
        private static void SetPDF(string text = null, bool isPdfSupported = false)
        {
            if (!string.IsNullOrEmpty(text))
            {
                ImGearFileFormats.Filters.Insert(0, ImGearPDF.CreatePDFFormat(text));
                if (isPdfSupported)
                {
                    ImGearFileFormats.Filters.Insert(0, ImGearPDF.CreatePSFormat(text));
                    return;
                }
            }
            else
            {
                ImGearFileFormats.Filters.Insert(0, ImGearPDF.CreatePDFFormat());
                if (isPdfSupported)
                {
                    ImGearFileFormats.Filters.Insert(0, ImGearPDF.CreatePSFormat());
                }
            }
        }
    }

}
