/*
 * Holds fixed lists of display strings for the analysis settings: rise times, standard deviation
 * factors, thresholds, search intervals and dead times. Each property returns its static array
 * itself, not a copy, so a change made through one caller is seen by every other user.
 */
namespace Cardio2DPlus
{
  /// <summary>Static settings.</summary>
  internal static class PropertyDlgAnalyze
  {
    /// <summary>Global minimum rise times list.</summary>
    public static string[] MinRiseTimes { get { return minRiseTimes; } }
    /// <summary>
    /// Minimum rise times range from "100 µs" to "2 ms", in increasing order.
    /// </summary>
    private static string[] minRiseTimes =  { "100 µs", "200 µs", "300 µs", "400 µs", "500 µs", "600 µs", "700 µs", "800 µs", "900 µs", "1 ms", "2 ms" };

    /// <summary>Global maximum rise times list.</summary>
    public static string[] MaxRiseTimes { get { return maxRiseTimes; } }
    /// <summary>
    /// Maximum rise times start higher, at "200 µs", and go up to "10 ms".
    /// </summary>
    private static string[] maxRiseTimes = { "200 µs", "300 µs", "400 µs", "500 µs", "600 µs", "700 µs", "800 µs", "900 µs", "1 ms", "2 ms", "5 ms", "10 ms" };

    /// <summary>Standard deviation factors list.</summary>
    public static string[] StdDevFactors { get { return stdDevFactors; } }
    /// <summary>
    /// Factors are stored as negative numbers, for example "-3".
    /// </summary>
    private static string[] stdDevFactors = { "-1", "-2", "-3", "-4", "-5", "-6", "-7", "-8", "-9", "-10", "-15", "-20", "-50" };

    /// <summary>Fixed threshold list.</summary>
    public static string[] FixedThresholds { get { return fixedThresholds; } }
    /// <summary>
    /// Threshold values are negative, from "-10 µV" to "-1 mV", and each carries its unit.
    /// </summary>
    private static string[] fixedThresholds = { "-10 µV", "-20 µV", "-50 µV", "-100 µV", "-200 µV", "-300 µV", "-400 µV", "-500 µV", "-600 µV", "-700 µV", "-800 µV", "-900 µV", "-1 mV" };

    /// <summary>Search intervals list.</summary>
    public static string[] SearchIntervals { get { return searchIntervals; } }
    private static string[] searchIntervals = { "± 1 ms", "± 2 ms", "± 5 ms", "± 10 ms", "± 20 ms", "± 50 ms", "± 100 ms", "± 200 ms" };

    /// <summary>Dead times list.</summary>
    public static string[] DeadTimes { get { return deadTimes; } }
    private static string[] deadTimes = { "1 ms", "2 ms", "5 ms", "10 ms", "20 ms", "50 ms", "100 ms", "200 ms", "500 ms" };

  }
}
