using ImageGear.Core;
using ImageGear.Formats;
using ImageGear.Formats.Office;
using ImageGear.Formats.PDF;
using System;
using System.Collections.Generic;
using System.Threading;

namespace A
{
  /// <summary>
  /// Keeps a pool of at most four worker threads, each draining its own queue of RNC delegates. G
  /// hands callers a new worker until four exist, then reuses the one tracking the fewest objects.
  /// J runs an action on the worker's thread and blocks until it finishes, rethrowing any exception
  /// it raised. The static constructor makes sure a PDF format filter is registered. It also hooks
  /// domain unload and process exit to K, which releases every worker's tracked objects and stops
  /// their loops. Each thread initialises the PDF library before polling its queue and terminates
  /// it once stopped.
  /// </summary>
  internal class UNC
  {
    private const int MaxWorkers = 4;
    private readonly Queue<UNC.RNC> queue;
    private readonly List<object> trackedObjects = new List<object>();
    private readonly Thread workerThread;
    private static readonly List<UNC> Workers = new List<UNC>();
    private bool stopped;

    static UNC()
    {
      if (AppDomain.CurrentDomain != null)
      {
        AppDomain.CurrentDomain.DomainUnload += new EventHandler(UNC.K);
        AppDomain.CurrentDomain.ProcessExit += new EventHandler(UNC.K);
      }
      // The PDF filter is added only when it is missing, so it isn't registered twice.
      if (ImageGear.Formats.ImGearFileFormats.Filters.Contains(ImGearFormats.PDF))
        return;
      ImageGear.Formats.ImGearFileFormats.Filters.Add(ImGearPDF.CreatePDFFormat());
    }

    protected UNC()
    {
      this.queue = new Queue<UNC.RNC>();
      this.stopped = false;
      this.workerThread = new Thread(new ThreadStart(this.L));
      this.workerThread.Name = JOC.B(9316);
      // A background thread doesn't keep the process alive at exit.
      this.workerThread.IsBackground = true;
      this.workerThread.Start();
    }

    ~UNC()
    {
    }

    public static UNC G()
    {
      UNC unc1 = (UNC) null;
      lock (UNC.Workers)
      {
        if (UNC.Workers.Count < UNC.MaxWorkers)
        {
          unc1 = new UNC();
          UNC.Workers.Add(unc1);
        }
        else
        {
          // Picks the first worker with no tracked objects, or else the one with the smallest
          // count. With counts 3, 1, 2 and 1 it takes the second, because a later tie doesn't
          // replace it.
          int num = int.MaxValue;
          foreach (UNC unc2 in UNC.Workers)
          {
            lock (unc2.trackedObjects)
            {
              if (unc2.trackedObjects.Count == 0)
              {
                unc1 = unc2;
                break;
              }
              if (unc2.trackedObjects.Count < num)
              {
                num = unc2.trackedObjects.Count;
                unc1 = unc2;
              }
            }
          }
        }
      }
      return unc1;
    }

    public void H(object item)
    {
      lock (this.trackedObjects)
      {
        // Items are compared by reference, and an item already tracked is not added again.
        if (!this.trackedObjects.Exists(new Predicate<object>(existing => existing == item)))
        {
          this.trackedObjects.Add(item);
        }
      }
    }

    public void I(object item)
    {
      lock (this.trackedObjects)
        this.trackedObjects.Remove(item);
    }

    /// <summary>
    /// Must not be called from this worker's own thread: only that thread drains the queue, so
    /// WaitOne would never return.
    /// </summary>
    public void J(UNC.RNC action)
    {
      EventWaitHandle done = (EventWaitHandle) new AutoResetEvent(false);
      Exception error = (Exception) null;
      this.L(new UNC.RNC(() =>
      {
        try
        {
          action();
        }
        catch (Exception ex)
        {
          error = ex;
        }
        done.Set();
      }));
      done.WaitOne();
      if (error != null)
        throw error;
    }

    protected static void K(object sender, EventArgs e)
    {
      lock (UNC.Workers)
      {
        foreach (UNC unc in UNC.Workers)
        {
          unc.ReleaseTrackedObjects();
          // Setting stopped ends the L loop after its current iteration, and the thread then
          // terminates the PDF library.
          unc.stopped = true;
        }
      }
    }

    protected void L()
    {
      try
      {
        // An initialisation failure is swallowed, so the loop still runs and queued actions still
        // execute.
        ImGearPDF.Initialize(ImageGear.Formats.Office.ImGearOffice.PDFResourcePath);
      }
      catch (Exception ex)
      {
        string message = ex.Message;
      }
      UNC.RNC rnc = (UNC.RNC) null;
      while (!this.stopped)
      {
        lock (this.queue)
        {
          if (this.queue.Count > 0)
            rnc = this.queue.Dequeue();
          else
            rnc = (UNC.RNC) null;
        }
        if (rnc != null)
          rnc();
        // The queue is polled every millisecond, with a sleep after each pass whether or not an
        // action ran.
        Thread.Sleep(1);
      }
      try
      {
        ImGearPDF.Terminate();
      }
      catch (Exception ex)
      {
        string message = ex.Message;
      }
    }

    protected void L(UNC.RNC action)
    {
      lock (this.queue)
        this.queue.Enqueue(action);
    }

    /// <summary>
    /// Runs on the thread that raised the unload or exit event, not on the worker thread. It
    /// empties the list from the front: disposable items are disposed, known Office page types get
    /// FD, and anything else is dropped.
    /// </summary>
    private void ReleaseTrackedObjects()
    {
      lock (this.trackedObjects)
      {
        while (this.trackedObjects.Count > 0)
        {
          object obj = this.trackedObjects[0];
          this.trackedObjects.RemoveAt(0);
          if (obj != null && obj is IDisposable)
          {
            (obj as IDisposable).Dispose();
          }
          else
          {
            if (obj is ImGearWordPage)
            {
              (obj as ImGearWordPage).FD();
              continue;
            }
            if (obj is ImGearExcelBookPage)
            {
              (obj as ImGearExcelBookPage).FD();
              continue;
            }
            if (obj is ImGearExcelSheetPage)
            {
              (obj as ImGearExcelSheetPage).FD();
              continue;
            }
            if (obj is ImGearPowerPointPage)
              (obj as ImGearPowerPointPage).FD();
          }
        }
      }
    }

    public delegate void RNC();
  }
}
