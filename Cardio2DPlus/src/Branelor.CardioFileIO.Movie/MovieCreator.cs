using System;
using System.Collections.Generic;
using System.Threading;
using IxvoVex;
using Buffer = Branelor.Tools.Buffer;

namespace Branelor.CardioFileIO.Movie
{
  /// <summary>
  /// Plays the buffered field potentials as maps: steps from the settings' From to To by
  /// SampleInterval on a worker thread and draws one map per step, each after the one before.
  /// </summary>
  public class MovieCreator
  {
    public delegate void StateEventHandler(object sender, StateEventArgs e);

    /// <summary>MovieRun is the play loop (Control waits for it), CreateMovie the movie as a whole (MainForm waits for it); both end together.</summary>
    public enum enTask
    {
      MovieRun,
      CreateMovie,
    }

    public enum enTaskState
    {
      Running,
      Finished,
    }

    public class StateEventArgs : EventArgs
    {
      public StateEventArgs(enTask task, enTaskState taskState)
      {
        Task = task;
        TaskState = taskState;
      }
      public enTask Task { get; }
      public enTaskState TaskState { get; }
    }

    public event StateEventHandler EvtState;

    private readonly Buffer buffer;
    private readonly MapCreator mapCreator;
    private readonly PropertyMovie settings;
    private readonly ManualResetEvent running = new ManualResetEvent(true);
    private readonly AutoResetEvent mapDone = new AutoResetEvent(false);
    private ManualResetEvent stop = new ManualResetEvent(true);

    public MovieCreator(Buffer buffer, MapCreator mapCreator, PropertyMovie settings)
    {
      this.buffer = buffer;
      this.mapCreator = mapCreator;
      this.settings = settings;
      mapCreator.EvtNewMap += (sender, e) => mapDone.Set();
    }

    /// <summary>The buffer channels to read.</summary>
    public List<int> ProcessDataChIDs { private get; set; } = new List<int>();

    /// <summary>The channels to draw.</summary>
    public List<int> ShowChIDs { private get; set; } = new List<int>();

    /// <summary>Raw sample times ConversionFactor gives the map value.</summary>
    public long ConversionFactor { private get; set; } = 1;

    /// <summary>Starts the movie on a worker thread; a running one is stopped first.</summary>
    public void StartMovie()
    {
      StopMovie();
      ManualResetEvent stop = new ManualResetEvent(false);
      this.stop = stop;
      running.Set();
      long from = settings.From;
      long to = settings.To;
      long step = Math.Max(settings.SampleInterval, Math.Max(buffer.Tick, 1));
      List<int> chIDs = new List<int>(ProcessDataChIDs);
      List<int> showChIDs = new List<int>(ShowChIDs);
      long factor = ConversionFactor;
      new Thread(() => Run(from, to, step, chIDs, showChIDs, factor, stop)) { IsBackground = true, Name = "Movie" }.Start();
    }

    /// <summary>Holds (true) or resumes (false) the movie.</summary>
    public void PauseMovie(bool pause)
    {
      if (pause) {
        running.Reset();
      }
      else {
        running.Set();
      }
    }

    /// <summary>Tells the worker to end; it raises the Finished states itself. Does not wait.</summary>
    public void StopMovie()
    {
      stop.Set();
    }

    private void Run(long from, long to, long step, List<int> chIDs, List<int> showChIDs, long factor, ManualResetEvent stop)
    {
      Raise(enTaskState.Running);
      WaitHandle[] go = { stop, running };
      WaitHandle[] drawn = { stop, mapDone };
      for (long t = from; t <= to; t += step) {
        if (WaitHandle.WaitAny(go) == 0) {
          break;
        }
        Dictionary<int, long> values = new Dictionary<int, long>();
        foreach (KeyValuePair<int, int> value in buffer.Get(chIDs, t)) {
          values.Add(value.Key, value.Value * factor);
        }
        mapDone.Reset();
        mapCreator.Create(t, showChIDs, values, new Dictionary<int, long>());
        if (WaitHandle.WaitAny(drawn) == 0) {
          break;
        }
      }
      Raise(enTaskState.Finished);
    }

    private void Raise(enTaskState state)
    {
      EvtState?.Invoke(this, new StateEventArgs(enTask.MovieRun, state));
      EvtState?.Invoke(this, new StateEventArgs(enTask.CreateMovie, state));
    }
  }
}
