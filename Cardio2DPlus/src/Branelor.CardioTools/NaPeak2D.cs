using System;
using System.Collections.Generic;
using System.Linq;
using Branelor.CardioFileIO;

namespace Branelor.CardioTools
{
  /// <summary>One heartbeat seen across the MEA: the NaPeaks of several channels within the
  /// maximum propagation time.</summary>
  public class NaPeak2D
  {
    /// <summary>µs of the earliest channel's beat.</summary>
    public long TimeStamp { get; set; }
    /// <summary>Channel ID → µs after TimeStamp, for the channels with a NaPeak.</summary>
    public Dictionary<int, long> Latencies { get; } = new Dictionary<int, long>();
    /// <summary>Channel ID → µs after TimeStamp, interpolated over the grid for the other channels.</summary>
    public Dictionary<int, long> InterpolatedLatencies { get; } = new Dictionary<int, long>();

    public NaPeak2D(long timeStamp)
    {
      TimeStamp = timeStamp;
    }

    /// <summary>Groups the NaPeaks of each cluster (PropertyChannel.ClusterID): from the earliest
    /// beat not yet used, the first beat of each channel within propagationTimeMax joins it; with
    /// at least minimumChannels channels it is a 2D heartbeat, otherwise that earliest beat is
    /// dropped. Missing channels of the MEA are interpolated. The result is in time order.</summary>
    public static List<NaPeak2D> Group(Dictionary<int, List<NaPeak>> naPeaks, PropertyMEA mea, long propagationTimeMax, int minimumChannels)
    {
      List<NaPeak2D> result = new List<NaPeak2D>();
      var clusters = naPeaks.GroupBy(ch => mea.Channels.ContainsKey(ch.Key) ? mea.Channels[ch.Key].ClusterID : 0);
      foreach (var cluster in clusters)
      {
        var beats = cluster.SelectMany(ch => ch.Value.Select(p => new { ChID = ch.Key, p.TimeStamp })).OrderBy(b => b.TimeStamp).ToList();
        int i = 0;
        while (i < beats.Count)
        {
          NaPeak2D naPeak2D = new NaPeak2D(beats[i].TimeStamp);
          int j = i;
          for (; j < beats.Count && beats[j].TimeStamp - beats[i].TimeStamp <= propagationTimeMax; j++)
          {
            if (!naPeak2D.Latencies.ContainsKey(beats[j].ChID))
              naPeak2D.Latencies.Add(beats[j].ChID, beats[j].TimeStamp - beats[i].TimeStamp);
          }
          if (naPeak2D.Latencies.Count >= Math.Max(1, minimumChannels))
          {
            naPeak2D.Interpolate(mea);
            result.Add(naPeak2D);
            i = j;
          }
          else
            i++;
        }
      }
      return result.OrderBy(n => n.TimeStamp).ToList();
    }

    /// <summary>Fills InterpolatedLatencies for every MEA channel without a latency, weighting the
    /// measured latencies by the inverse square of their grid distance.</summary>
    public void Interpolate(PropertyMEA mea)
    {
      InterpolatedLatencies.Clear();
      foreach (PropertyChannel ch in mea.Channels.Values)
      {
        if (Latencies.ContainsKey(ch.ID))
          continue;
        double weights = 0, value = 0;
        foreach (KeyValuePair<int, long> latency in Latencies)
        {
          if (!mea.Channels.ContainsKey(latency.Key))
            continue;
          PropertyChannel other = mea.Channels[latency.Key];
          double w = 1.0 / (Math.Pow(ch.DisplayGridColumn - other.DisplayGridColumn, 2) + Math.Pow(ch.DisplayGridRow - other.DisplayGridRow, 2));
          weights += w;
          value += w * latency.Value;
        }
        if (weights > 0)
          InterpolatedLatencies.Add(ch.ID, (long)Math.Round(value / weights));
      }
    }
  }
}
