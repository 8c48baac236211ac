using System;
using System.Globalization;
using System.Xml;

namespace Branelor.CardioFileIO
{
  /// <summary>How the raw data was sampled and how a raw value becomes a physical one.</summary>
  public class PropertyDataSource
  {
    /// <summary>Name of the XML element that Write produces and Read expects.</summary>
    private const string name = "DataSource";

    /// <summary>The sample interval in µs.</summary>
    public long Tick { get; set; } = 100;
    /// <summary>nV per raw value: a raw value times ConversionFactor is the voltage in nV.</summary>
    public long ConversionFactor { get; set; } = 1000;
  }
}
