using System;
using System.Xml;
using Branelor.CardioFileIO.Movie;
using IxvoVex;

namespace Branelor.CardioFileIO
{
  /// <summary>
  /// The settings of a recording: MEA layout, experiment, data source and analysis parameters,
  /// plus the map and movie settings. The sections are created once and read in place, so holders
  /// of a section keep it for the life of the program.
  /// </summary>
  public class SettingsMEA
  {
    /// <summary>Written as the root element and checked on read to recognise the file.</summary>
    private const string name = "Cardio2D-Settings";

    /// <summary>The GUID of the raw data file the settings belong to.</summary>
    public Guid GUID { get; set; } = Guid.Empty;

    public PropertyEnvironment Environment { get; } = new PropertyEnvironment();
    public PropertyDataSource DataSource { get; } = new PropertyDataSource();
    public PropertyMEA MEA { get; } = new PropertyMEA();
    public PropertyExperiment Experiment { get; } = new PropertyExperiment();
    public PropertyAnalyze Analyze { get; } = new PropertyAnalyze();
    public MapCreatorProperty MapFieldPotential { get; } = new MapCreatorProperty();
    public MapCreatorProperty MapPropagation { get; } = new MapCreatorProperty();
    public PropertyMovie MovieFieldPotential { get; } = new PropertyMovie();
    public PropertyMovie MoviePropagation { get; } = new PropertyMovie();
  }
}
