using System;
using System.Collections.Generic;
using System.Linq;

namespace Branelor.MathTools
{
  /// <summary>Fills in values of channels that have none from their neighbours in the grid.</summary>
  public class Interpolate
  {
    /// <summary>What a map does with a channel or value that is missing.</summary>
    public enum enMissingData { interpolate, mask }

    /// <summary>
    /// Gives a value for every channel of channelsAvailable that data holds no value for, weighted
    /// by the inverse square of its grid distance to each channel of data. Nothing is given when
    /// data is empty.
    /// </summary>
    /// <param name="data">The measured values with their grid positions.</param>
    /// <param name="channelsAvailable">The channels (with positions) a value is wanted for.</param>
    public static IEnumerable<DataXY> InterpolateMissingData(List<DataXY> data, List<DataXY> channelsAvailable)
    {
      var result = new List<DataXY>();
      if (data.Count == 0)
        return result;

      var measured = new HashSet<int>(data.Select(d => d.ChID));
      foreach (DataXY channel in channelsAvailable) {
        if (measured.Contains(channel.ChID))
          continue;
        double sum = 0, weights = 0;
        foreach (DataXY d in data) {
          double w = 1.0 / ((d.X - channel.X) * (d.X - channel.X) + (d.Y - channel.Y) * (d.Y - channel.Y));
          sum += w * d.Value;
          weights += w;
        }
        result.Add(new DataXY { ChID = channel.ChID, X = channel.X, Y = channel.Y, Value = (long)Math.Round(sum / weights) });
      }
      return result;
    }
  }
}
