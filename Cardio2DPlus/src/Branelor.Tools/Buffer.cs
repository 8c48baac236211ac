using System;
using System.Collections.Generic;
using System.Linq;

namespace Branelor.Tools
{
  /// <summary>
  /// Raw samples of a time window [From, To) in µs for a set of channels. Missing data is asked
  /// for through EvtNeedUpdate and handed back with AddData; EvtUpdateFinished tells when every
  /// channel covers the whole window.
  /// </summary>
  public class Buffer
  {
    public delegate void NeedUpdateEventHandler(object sender, NeedUpdateEventArgs e);
    public delegate void UpdateFinishedEventHandler(object sender, UpdateFinishedEventArgs e);

    /// <summary>The samples from From to To (µs, end exclusive) that the buffer lacks.</summary>
    public class NeedUpdateEventArgs : EventArgs
    {
      public NeedUpdateEventArgs(long from, long to)
      {
        From = from;
        To = to;
      }
      public long From { get; }
      public long To { get; }
    }

    public class UpdateFinishedEventArgs : EventArgs
    {
    }

    public event NeedUpdateEventHandler EvtNeedUpdate;
    public event UpdateFinishedEventHandler EvtUpdateFinished;

    private readonly object sync = new object();
    // Per channel the window's samples and how many of them, counted from From, are filled.
    private Dictionary<int, int[]> data = new Dictionary<int, int[]>();
    private Dictionary<int, long> filled = new Dictionary<int, long>();

    /// <summary>µs per sample.</summary>
    public long Tick { get; set; }

    /// <summary>Start of the window in µs.</summary>
    public long From { get; private set; }

    /// <summary>End of the window in µs (exclusive).</summary>
    public long To { get; private set; }

    public int[] ChIDs
    {
      get
      {
        lock (sync) {
          return data.Keys.ToArray();
        }
      }
    }

    private long Length
    {
      get { return Tick > 0 ? (To - From) / Tick : 0; }
    }

    private bool Complete
    {
      get
      {
        lock (sync) {
          return filled.Values.All(n => n >= Length);
        }
      }
    }

    /// <summary>Drops every channel and its data.</summary>
    public void Remove()
    {
      lock (sync) {
        data.Clear();
        filled.Clear();
      }
    }

    public void Remove(int chID)
    {
      lock (sync) {
        data.Remove(chID);
        filled.Remove(chID);
      }
    }

    /// <summary>Adds an empty channel; its data comes with AddData.</summary>
    public void AddChannel(int chID)
    {
      lock (sync) {
        data[chID] = new int[Length];
        filled[chID] = 0;
      }
    }

    public bool Exist(int chID)
    {
      lock (sync) {
        return data.ContainsKey(chID);
      }
    }

    /// <summary>
    /// Sets the window and asks for the missing samples until every channel is full or no more
    /// data comes. Without forceUpdate the samples already held for the new window are kept
    /// (when the window starts at or after the old start).
    /// </summary>
    public void ResizeBuffer(long from, long to, bool forceUpdate)
    {
      lock (sync) {
        long shift = Tick > 0 ? (from - From) / Tick : 0;
        bool keep = !forceUpdate && from >= From;
        From = from;
        To = Math.Max(from, to);
        foreach (int chID in data.Keys.ToArray()) {
          int[] samples = new int[Length];
          long n = keep ? Math.Min(filled[chID] - shift, Length) : 0;
          if (n > 0) {
            Array.Copy(data[chID], shift, samples, 0, n);
          }
          data[chID] = samples;
          filled[chID] = Math.Max(n, 0);
        }
      }
      if (Complete) {
        EvtUpdateFinished?.Invoke(this, new UpdateFinishedEventArgs());
        return;
      }
      long missing = -1;
      while (!Complete) {
        long first;
        lock (sync) {
          first = filled.Values.Min();
        }
        if (first == missing) {
          break; // nothing came for the last request
        }
        missing = first;
        EvtNeedUpdate?.Invoke(this, new NeedUpdateEventArgs(From + first * Tick, To));
      }
    }

    /// <summary>
    /// Stores samples of one channel starting at from (µs). Samples outside the window are
    /// dropped, and so are samples of a channel the buffer does not hold. Raises EvtUpdateFinished
    /// when this completes the buffer.
    /// </summary>
    public void AddData(int chID, long from, int[] samples)
    {
      bool finished;
      lock (sync) {
        if (!data.ContainsKey(chID)) {
          return;
        }
        bool complete = Complete;
        int[] target = data[chID];
        long offset = (from - From) / Tick;
        long start = Math.Max(offset, 0);
        long end = Math.Min(offset + samples.Length, target.Length);
        if (end > start) {
          Array.Copy(samples, start - offset, target, start, end - start);
          if (start <= filled[chID]) {
            filled[chID] = Math.Max(filled[chID], end);
          }
        }
        finished = !complete && Complete;
      }
      if (finished) {
        EvtUpdateFinished?.Invoke(this, new UpdateFinishedEventArgs());
      }
    }

    /// <summary>The filled samples of one channel, starting at From.</summary>
    public int[] Get(int chID)
    {
      lock (sync) {
        int[] samples = new int[filled[chID]];
        Array.Copy(data[chID], samples, samples.Length);
        return samples;
      }
    }

    /// <summary>The sample at timeStamp (µs) of each listed channel that holds one.</summary>
    public Dictionary<int, int> Get(List<int> chIDs, long timeStamp)
    {
      Dictionary<int, int> values = new Dictionary<int, int>();
      lock (sync) {
        long index = Tick > 0 ? (timeStamp - From) / Tick : -1;
        foreach (int chID in chIDs) {
          if (data.ContainsKey(chID) && index >= 0 && index < filled[chID]) {
            values.Add(chID, data[chID][index]);
          }
        }
      }
      return values;
    }

    /// <summary>Largest buffered sample, 0 when there is none.</summary>
    public int Max()
    {
      lock (sync) {
        return Filled().Max();
      }
    }

    /// <summary>Smallest buffered sample, 0 when there is none.</summary>
    public int Min()
    {
      lock (sync) {
        return Filled().Min();
      }
    }

    /// <summary>Every filled sample of every channel, a single 0 when there is none; call under sync.</summary>
    private IEnumerable<int> Filled()
    {
      return data.Keys.SelectMany(ch => data[ch].Take((int)filled[ch])).DefaultIfEmpty();
    }
  }
}
