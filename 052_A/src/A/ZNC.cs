using A;
using ImageGear.Formats;
using ImageGear.Formats.Office;
using ImageGear.Formats.PDF;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace A
{
  internal class ZNC
  {
    private const int MaxWorkers = 4;
    private readonly Queue<ZNC.WNC> tasks = new Queue<ZNC.WNC>();
    private readonly Thread worker;
    private static readonly List<ZNC> Workers = new List<ZNC>();
    private bool stopped;

    static ZNC()
    {
      // Registers the shutdown handlers, then adds the PDF format filter only when it is not
      // already present.
      if (AppDomain.CurrentDomain != null)
      {
        AppDomain.CurrentDomain.DomainUnload += new EventHandler(ZNC.ShutdownHandlers.Instance.OnDomainUnload);
        AppDomain.CurrentDomain.ProcessExit += new EventHandler(ZNC.ShutdownHandlers.Instance.OnProcessExit);
      }
      if (ImGearFileFormats.Filters.Contains(ImGearFormats.PDF))
        return;
      int num = ImGearFileFormats.Filters.Add(ImGearPDF.CreatePDFFormat());
    }

    protected ZNC()
    {
      this.stopped = false;
      this.worker = new Thread(new ThreadStart(this.Run));
      this.worker.Name = NOC.B(9316);
      // A background thread, so an idle worker does not keep the process alive; it starts running
      // at once.
      this.worker.IsBackground = true;
      this.worker.Start();
    }

    public static ZNC G()
    {
      ZNC zNc1 = (ZNC) null;
      lock (ZNC.Workers)
      {
        // Below four workers a new one is always created. After that, the first worker with
        // nothing tracked wins, otherwise the one tracking fewest, e.g. counts 3, 1, 1 pick the
        // second. Queue length is not considered.
        if (ZNC.Workers.Count < ZNC.MaxWorkers)
        {
          zNc1 = new ZNC();
          ZNC.Workers.Add(zNc1);
        }
        else
        {
          int num = int.MaxValue;
          foreach (ZNC zNc2 in ZNC.Workers)
          {
            lock (zNc2.tracked)
            {
              if (zNc2.tracked.Count == 0)
              {
                zNc1 = zNc2;
                break;
              }
              if (zNc2.tracked.Count < num)
              {
                num = zNc2.tracked.Count;
                zNc1 = zNc2;
              }
            }
          }
        }
      }
      return zNc1;
    }

    public void H(object item)
    {
      ZNC.ReferenceMatch match = new ZNC.ReferenceMatch();
      match.Target = item;
      lock (this.tracked)
      {
        // Reference equality: an object already tracked is not added twice.
        if (this.tracked.Exists(new Predicate<object>(match.Matches)))
          return;
        this.tracked.Add(match.Target);
      }
    }

    public void I(object item)
    {
      lock (this.tracked)
      {
        this.tracked.Remove(item);
      }
    }

    /// <summary>
    /// Must not be called from the worker's own thread, since that thread would wait for a task
    /// only it can run.
    /// </summary>
    public void J(ZNC.WNC task)
    {
      ZNC.SynchronousTask synchronousTask = new ZNC.SynchronousTask();
      synchronousTask.Task = task;
      synchronousTask.Done = (EventWaitHandle) new AutoResetEvent(false);
      synchronousTask.Error = (Exception) null;
      this.Enqueue(new ZNC.WNC(synchronousTask.Run));
      synchronousTask.Done.WaitOne();
      if (synchronousTask.Error == null)
        return;
      // An exception from the task is captured on the worker and rethrown here on the caller's
      // thread.
      throw synchronousTask.Error;
    }

    protected static void Shutdown(object sender, EventArgs args)
    {
      lock (ZNC.Workers)
      {
        foreach (ZNC zNc in ZNC.Workers)
        {
          zNc.ReleaseTracked();
          // Run checks the flag only between polls, so a task already running finishes before the
          // loop ends.
          zNc.stopped = true;
        }
      }
    }

    protected void Run()
    {
      try
      {
        // PDF initialization and termination run on this worker thread, and their failures are
        // ignored.
        ImGearPDF.Initialize(ImGearOffice.PDFResourcePath);
      }
      catch (Exception)
      {
      }
      ZNC.WNC wnc = (ZNC.WNC) null;
      while (!this.stopped)
      {
        lock (this.tasks)
        {
          if (this.tasks.Count > 0)
            wnc = this.tasks.Dequeue();
          else
            wnc = (ZNC.WNC) null;
        }
        if (wnc != null)
          wnc();
        // Sleeps 1 ms on every pass, even after running a task, so an idle worker polls instead of
        // blocking.
        Thread.Sleep(1);
      }
      try
      {
        ImGearPDF.Terminate();
      }
      catch (Exception)
      {
      }
    }

    protected void Enqueue(ZNC.WNC task)
    {
      lock (this.tasks)
        this.tasks.Enqueue(task);
    }

    private void ReleaseTracked()
    {
      lock (this.tracked)
      {
        // Each object leaves the list before it is released; IDisposable takes precedence over the
        // page-type FD calls.
        while (this.tracked.Count > 0)
        {
          object obj = this.tracked[0];
          this.tracked.RemoveAt(0);
          if (obj != null && obj is IDisposable)
            (obj as IDisposable).Dispose();
          else if (obj is ImGearWordPage)
            (obj as ImGearWordPage).FD();
          else if (obj is ImGearExcelBookPage)
            (obj as ImGearExcelBookPage).FD();
          else if (obj is ImGearExcelSheetPage)
            (obj as ImGearExcelSheetPage).FD();
          else if (obj is ImGearPowerPointPage)
            (obj as ImGearPowerPointPage).FD();
        }
      }
    }

    /// <summary>
    /// Every access locks this list itself; G also reads its Count to choose a worker.
    /// </summary>
    private readonly List<object> tracked = new List<object>();

    [Serializable]
    private sealed class ShutdownHandlers
    {
      public static readonly ZNC.ShutdownHandlers Instance = new ZNC.ShutdownHandlers();

      internal void OnDomainUnload(object sender, EventArgs args) => ZNC.Shutdown(sender, args);

      internal void OnProcessExit(object sender, EventArgs args) => ZNC.Shutdown(sender, args);
    }

    private sealed class ReferenceMatch
    {
      public object Target;

      internal bool Matches(object candidate) => candidate == this.Target;
    }

    private sealed class SynchronousTask
    {
      public ZNC.WNC Task;
      public Exception Error;
      public EventWaitHandle Done;

      internal void Run()
      {
        try
        {
          this.Task();
        }
        catch (Exception ex)
        {
          this.Error = ex;
        }
        this.Done.Set();
      }
    }

    public delegate void WNC();
  }
}
