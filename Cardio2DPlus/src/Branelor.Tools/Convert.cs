using System;
using System.Globalization;

namespace Branelor.Tools
{
  /// <summary>Converts doses and times between numbers and the texts shown to the user.</summary>
  public static class Convert
  {
    private static readonly string[] doseUnits = { "pM", "nM", "µM", "mM", "M" };

    /// <summary>A dose in pM as text in the largest unit below 1000, e.g. 2500000 gives "2.5 µM".</summary>
    public static string Dose(long pM)
    {
      double d = pM;
      int unit = 0;
      while (Math.Abs(d) >= 1000 && unit < doseUnits.Length - 1) {
        d /= 1000;
        unit++;
      }
      return d.ToString("0.###", CultureInfo.InvariantCulture) + " " + doseUnits[unit];
    }

    /// <summary>A dose text such as "3 nM" in pM; a text without a number ("n/a") gives 0.</summary>
    public static long Dose(string text)
    {
      double value;
      string unit = Split(text, out value);
      int i = Array.IndexOf(doseUnits, unit);
      return (long)Math.Round(value * Math.Pow(1000, Math.Max(i, 0)), MidpointRounding.AwayFromZero);
    }

    /// <summary>A time text such as "100 µs", "± 5 ms" or "30 s" in µs; a text without a number gives 0.</summary>
    public static long Time(string text)
    {
      double value;
      string unit = Split(text, out value);
      double factor = 1;
      switch (unit) {
        case "ms": factor = 1e3; break;
        case "s": factor = 1e6; break;
        case "min": factor = 60e6; break;
        case "h": factor = 3600e6; break;
      }
      return (long)Math.Round(value * factor, MidpointRounding.AwayFromZero);
    }

    /// <summary>A voltage text such as "-50 µV" or "-1 mV" in nV; a text without a number gives 0.</summary>
    internal static long Voltage(string text)
    {
      double value;
      string unit = Split(text, out value);
      double factor = unit == "µV" ? 1e3 : unit == "mV" ? 1e6 : unit == "V" ? 1e9 : 1;
      return (long)Math.Round(value * factor, MidpointRounding.AwayFromZero);
    }

    /// <summary>Splits "± 1.5 ms" into the number 1.5 and the unit "ms".</summary>
    private static string Split(string text, out double value)
    {
      string[] parts = text.Replace("±", "").Trim().Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
      value = 0;
      if (parts.Length == 0 || !double.TryParse(parts[0], NumberStyles.Float, CultureInfo.InvariantCulture, out value))
        return "";
      return parts.Length > 1 ? parts[1] : "";
    }
  }
}
