using System;
using System.Collections.Generic;
using System.Linq;
using Branelor.CardioFileIO;

namespace Branelor.CardioTools
{
  /// <summary>How a 2D heartbeat ran along its propagation path: latency from the first to the last
  /// electrode of the path and the velocity along it.</summary>
  public class NaPeak2DPath
  {
    /// <summary>Equals the NaPeak2D's TimeStamp.</summary>
    public long TimeStamp { get; }
    /// <summary>The whole path.</summary>
    public Segment Complete { get; }
    /// <summary>The first and the last electrode of the path.</summary>
    public int FirstChID { get; }
    public int LastChID { get; }

    /// <summary>Complete runs along electrodeIDs (electrodes without a latency are left out);
    /// OnePerElectrode, or a path of fewer than two electrodes, runs from the earliest to the latest
    /// measured electrode.</summary>
    public NaPeak2DPath(NaPeak2D naPeak2D, enPropagationPath path, List<int> electrodeIDs, PropertyMEA mea)
    {
      TimeStamp = naPeak2D.TimeStamp;
      Func<int, long?> latency = id => naPeak2D.Latencies.ContainsKey(id) ? naPeak2D.Latencies[id]
        : naPeak2D.InterpolatedLatencies.ContainsKey(id) ? naPeak2D.InterpolatedLatencies[id] : (long?)null;
      List<int> ids = path == enPropagationPath.Complete && electrodeIDs != null
        ? electrodeIDs.Where(id => latency(id).HasValue && mea.Channels.ContainsKey(id)).ToList() : new List<int>();
      if (ids.Count < 2)
      {
        var order = naPeak2D.Latencies.Where(l => mea.Channels.ContainsKey(l.Key)).OrderBy(l => l.Value).ThenBy(l => l.Key).ToList();
        ids = order.Count == 0 ? new List<int>() : new List<int> { order.First().Key, order.Last().Key };
      }
      if (ids.Count == 0)
      {
        Complete = new Segment(0, double.NaN);
        return;
      }
      FirstChID = ids.First();
      LastChID = ids.Last();
      // µm (mea.ElectrodeDistance between neighbours) per µs is m/s.
      double distance = 0;
      for (int i = 1; i < ids.Count; i++)
      {
        PropertyChannel a = mea.Channels[ids[i - 1]], b = mea.Channels[ids[i]];
        distance += mea.ElectrodeDistance * Math.Sqrt(Math.Pow(a.DisplayGridColumn - b.DisplayGridColumn, 2) + Math.Pow(a.DisplayGridRow - b.DisplayGridRow, 2));
      }
      long time = latency(LastChID).Value - latency(FirstChID).Value;
      Complete = new Segment(time, time == 0 || distance == 0 ? double.NaN : distance / Math.Abs(time));
    }

    /// <summary>Latency in µs, velocity in m/s (NaN when undefined).</summary>
    public class Segment
    {
      public long Latency { get; }
      public double Velocity { get; }

      public Segment(long latency, double velocity)
      {
        Latency = latency;
        Velocity = velocity;
      }
    }
  }
}
