using System;
using System.Diagnostics;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml;
using System.Xml.Linq;
using BranelorSDK.Core.Instruments.TriggerHandling;
using BranelorSDK.Core.Streams;
using Branelor.Tools;
using Branelor.DeviceToolsLib;

namespace Branelor.DataInterface
{
    /// <summary>
    /// Handles settings files.
    /// </summary>
    public partial class SettingsFileHandler
	{
		#region Constants

		/// <summary>
		/// Extension of the settings file in use.
		/// </summary>
		public static readonly string SettingsExtension = ".msrx";

		#endregion


		#region AttributeSection

		/// <summary>
		/// The folder where the settings file is located.
		/// </summary>
		private string m_filePathBase;

		/// <summary>
		/// The path to the configurations.
		/// </summary>
		private string m_cfgFilePath;

		/// <summary>
		/// The header information of the recorder settings file.
		/// </summary>
		private RecorderSettingsXmlHeader m_recorderSettingsHeader;

		#endregion


		#region Properties

		/// <summary>
		/// Exposes the file's header.
		/// </summary>
		public RecorderSettingsXmlHeader RecorderSettingsHeader
		{
			get { return m_recorderSettingsHeader; }
		}

		#endregion

		#region Constructors

		/// <summary>
		/// Default constructor taking the path to the files.
		/// </summary>
		/// <param name="filePath">Path to the settings file</param>
		/// <param name="cfgFilePath">Path to the configuration files</param>
		public SettingsFileHandler(string filePath, string cfgFilePath)
		{
			m_filePathBase = filePath;
			m_cfgFilePath = cfgFilePath;
			m_recorderSettingsHeader = new RecorderSettingsXmlHeader();
		}

		#endregion

		#region Methods

		/// <summary>
		/// Parsing the settings file xml file to get the filename of the original file, since it can be
		/// changed by the user.
		/// </summary>
		/// <param name="baseFileName">File name that was given by the user without any file extension.
		/// (Not the same as in the settings file.)</param>
		/// <param name="originalFileName">Returns the original file name.</param>
		/// <returns>Tuple that provides information about a valid read or detailed information about the failure.</returns>
		public ResultTuple GetOriginalFileName(string baseFileName, out string originalFileName)
		{
			// baseFileName comes without extension; the settings extension is always appended
			// here.
			string baseFile = baseFileName + SettingsExtension;
			string filePath = Path.Combine(m_filePathBase, baseFile);
			originalFileName = string.Empty;
			try
			{
				XDocument settingsDoc = XDocument.Load(filePath);

				//Header-Section
				if (settingsDoc.Root.Element("RecorderSettingsHeader") == null)
					return ResultTuple.CreateFailTuple("Recorder settings header missing!");

				// The parsed header is stored in the field even when parsing fails, so
				// RecorderSettingsHeader shows the last attempt.
				ResultTuple resTuple = RecorderSettingsXmlHeader.FromXmlString(settingsDoc.Root.Element("RecorderSettingsHeader").ToString(), out m_recorderSettingsHeader);
				if (resTuple.IsOK())
				{
					try
					{
						// A file without experiment settings yields an empty name. A missing file
						// name element inside them throws, is logged, and still returns the header
						// result as success with an empty name.
						originalFileName = GetOriginalFilenameInsideSettings(settingsDoc.Root);
					}
					catch (NullReferenceException nr)
					{
						Trace.TraceWarning("No experiment settings available: " + nr.Message);
					}
				}
				return resTuple;
			}
			catch (XmlException xmlEx)
			{
				originalFileName = string.Empty;
				return ResultTuple.CreateFailTuple("Failed to load settings file: " + filePath + "\n" + xmlEx.Message);
			}
			catch (NullReferenceException nrEx)
			{
				originalFileName = string.Empty;
				return ResultTuple.CreateFailTuple("Failed to parse settings file (null reference exception): " + filePath + "\n" + nrEx.Message);
			}
			catch (Exception ex)
			{
				originalFileName = string.Empty;
				return ResultTuple.CreateFailTuple(ex.Message);
			}
		}

		/// <summary>
		/// Loads the file with the given name without extension.
		/// </summary>
		/// <param name="baseFileName">File name without settings file extension.</param>
		/// <param name="streamSettingsPersistent">File type specific stream collection.</param>
		/// <param name="doLoadExperiment">Indicates whether or not the experiment settings should be loaded from the settings file.</param>
		/// <param name="esi">Returns the experiment settings information if requested.</param>
		/// <returns>Returns the information about a successful read or about the failure.</returns>
		public ResultTuple OpenSettingsFile(string baseFileName, out StreamSettingsPersistent streamSettingsPersistent, bool doLoadExperiment, out ExperimentSettingsInfo esi)
		{
			esi = null;
			string baseFile = baseFileName + SettingsExtension;
			string filePath = Path.Combine(m_filePathBase, baseFile);
			streamSettingsPersistent = null;

			try
			{
				XDocument settingsDoc = XDocument.Load(filePath);

				//Header-Section
				if (settingsDoc.Root.Element("RecorderSettingsHeader") == null)
					return ResultTuple.CreateFailTuple("Recorder settings header missing!");

				ResultTuple resTuple = RecorderSettingsXmlHeader.FromXmlString(settingsDoc.Root.Element("RecorderSettingsHeader").ToString(), out m_recorderSettingsHeader);
				if (!resTuple.IsOK())
					return resTuple;

				// Here StreamSettings are loaded
				ResultTuple resSubTuple = StreamSettingsPersistent.FromXmlString(settingsDoc.Root.Element(m_streamSettingsPersistentXmlName).ToString(), out streamSettingsPersistent, m_cfgFilePath);

				#region TranslateSettingsVersion1


				// Settings written in format version 1 carry no per-stream channel layout, so each
				// stream gets one from the recorder file settings by its type. Spike-channel
				// layout goes to filter, spike timestamp, analog-in raw and spike statistic
				// streams, analog layout to analog streams, digital layout to recorder event, raw
				// and digital streams. Any other stream keeps the layout it was loaded with.
				if (streamSettingsPersistent.Version == 1)
				{
					foreach (StreamSettings streamSettings in streamSettingsPersistent.AllSettings)
					{
						StreamID sID = streamSettings.StreamID;
						EnStreamType stype = sID.StreamType;
						EnStreamSpecificType subtype = sID.SpecificType;

						if (stype == EnStreamType.Filter && (subtype == EnStreamSpecificType.FilterEvent ||
							subtype == EnStreamSpecificType.FilterRaw ||
							subtype == EnStreamSpecificType.FilterDownsampling))
						{
							streamSettings.MeaLayout = streamSettingsPersistent.RecorderDataFileSettings.GetSpikeChMeaLayout();
							continue;
						}

						if (stype == EnStreamType.SpikeDetector && subtype == EnStreamSpecificType.SpikeDetectorTimestamps)
						{
							streamSettings.MeaLayout = streamSettingsPersistent.RecorderDataFileSettings.GetSpikeChMeaLayout();
							continue;
						}

						if (stype == EnStreamType.Analog)
						{
							streamSettings.MeaLayout = streamSettingsPersistent.RecorderDataFileSettings.GetAnalogChMeaLayout();
							continue;
						}

						if (stype == EnStreamType.Recorder &&
							(subtype == EnStreamSpecificType.RecorderEvent || subtype == EnStreamSpecificType.RecorderRaw ||
							subtype == EnStreamSpecificType.RecorderDigital))
						{
							streamSettings.MeaLayout = streamSettingsPersistent.RecorderDataFileSettings.GetDigitalChMeaLayout();
							continue;
						}

						if (stype == EnStreamType.AnalogIn && subtype == EnStreamSpecificType.AnalogInRaw)
						{
							streamSettings.MeaLayout = streamSettingsPersistent.RecorderDataFileSettings.GetSpikeChMeaLayout();
							continue;
						}

						if (stype == EnStreamType.Statistic && subtype == EnStreamSpecificType.StatisticSpikes)
						{
							streamSettings.MeaLayout = streamSettingsPersistent.RecorderDataFileSettings.GetSpikeChMeaLayout();
							continue;
						}
					}
				}

				#endregion // TranslateSettingsVersion1

				// These header values are copied even when the stream settings load reported a
				// failure, so they need the object to exist.
				streamSettingsPersistent.RecorderDataFileSettings.FileGuid = m_recorderSettingsHeader.Guid;
				streamSettingsPersistent.RecorderDataFileSettings.FileDate = m_recorderSettingsHeader.FileDate;
				streamSettingsPersistent.RecorderDataFileSettings.CultureName = m_recorderSettingsHeader.CultureName;

				if (resSubTuple.IsOK() == false)
				{
					resTuple = ResultTuple.CreateFailTuple("Failed to load stream settings file!\r\n" + resSubTuple.Message);
				}
				else
				{
					resTuple = ResultTuple.CreateOkTuple();
				}

				#region ExperimentSettings

				// Trigger parsing failures caused by missing elements are only logged. The
				// recording still opens with whatever trigger values were set before the failure.
				try
				{
					XElement exSettingsElem = settingsDoc.Root.Element("ExperimentSettings");
					if (exSettingsElem != null)
					{
						ParseTriggerFromSettignsFile(exSettingsElem, streamSettingsPersistent);
					}
				}
				catch (NullReferenceException nr)
				{
					Trace.TraceWarning("Failed to load trigger settings from '" + filePath + "'.\n" + nr.Message);
				}

				#endregion // ExperimentSettings

				#region Experiment

				// Trigger settings are applied in every case; only the instrument and device
				// details depend on this flag.
				if (doLoadExperiment == false)
					return resTuple;

				try
				{
					XElement exSettingsElem = settingsDoc.Root.Element("ExperimentSettings");
					if (exSettingsElem != null)
					{
						XElement2ExperimentSettings(exSettingsElem, out esi);
					}
				}
				catch (NullReferenceException nr)
				{
					Trace.TraceWarning("Failed to load experiment settings from '" + filePath + "'.\n" + nr.Message);
				}
				#endregion // Experiment
				return resTuple;
			}
			catch (XmlException xmlEx)
			{
				streamSettingsPersistent = null;
				return ResultTuple.CreateFailTuple("Failed to load settings file: " + filePath + "\n" + xmlEx.Message);
			}
			catch (NullReferenceException nrEx)
			{
				streamSettingsPersistent = null;
				return ResultTuple.CreateFailTuple("Failed to parse settings file (null reference exception): " + filePath + "\n" + nrEx.Message);
			}
			catch (Exception ex)
			{
				streamSettingsPersistent = null;
				return ResultTuple.CreateFailTuple(ex.Message);
			}
		}

		/// <summary>
		/// Parses the XML document.
		/// </summary>
		/// <param name="el">The root of the XML file the settings are in.</param>
		/// <returns>Returns the original file name parsed from the XML .</returns>
		private string GetOriginalFilenameInsideSettings(XElement el)
		{
			XElement experimentSettingsXElement = el.Element(m_experimentSettingsXmlName);
			if (experimentSettingsXElement != null)
			{
				// The file name element must exist once experiment settings are present; otherwise
				// Value on null throws.
				return experimentSettingsXElement.Element(m_filenameXmlName).Value;
			}
			return string.Empty;
		}

		/// <summary>
		/// Checks for trigger stream settings and transfers information if provided.
		/// </summary>
		/// <param name="exSettingsElem">XElement that holds the recorder</param>
		/// <param name="settingsTemplate">Recorder stream settings. Additional information may be transferred</param>
		private void ParseTriggerFromSettignsFile(XElement exSettingsElem, StreamSettingsPersistent settingsTemplate)
		{
			// A missing instrument list, instrument info or unique name throws
			// NullReferenceException. The caller catches and logs it.
			foreach (XElement instElm in exSettingsElem.Element(m_instrumentsListXmlName).Elements(m_instrumentXmlName))
			{
				// Only the instrument whose unique name matches the recorder is used. If several
				// match, the later ones overwrite the trigger values of earlier ones.
				bool doParse = (instElm.Element(m_instrumentInfoXmlName).Element(m_uniqueNameXmlName).Value == m_recorderUniqueName);

				if (doParse == false)
					continue;

				// Any missing link in this chain makes tSettingsElement null. The trigger parsers
				// then throw on their first Element call.
				XElement tSettingsElement = instElm.Element(m_instrumentSettingsXmlName).Element(m_experimentXmlName).Element(m_triggerSettingsXmlName);

				ParseTriggerFromRecorderSettings(settingsTemplate, tSettingsElement);
				ParseTriggerFromRecorderSettingsStopTrigger(settingsTemplate, tSettingsElement);

			}//EndForeach
		}

		/// <summary>
		/// Executes the actual parsing of the information. Start trigger is checked.
		/// </summary>
		/// <param name="settings">Recorder stream settings. Additional information may be transferred</param>
		/// <param name="tSettingsElement">XML element that holds the information to be parsed</param>
		private void ParseTriggerFromRecorderSettings(StreamSettingsPersistent settings, XElement tSettingsElement)
		{
			XElement sTriggerElement = null;
			// The loop runs at most once because it always ends with break. It acts as an "if the
			// start trigger element exists" block.
			for (XElement triggerElement = tSettingsElement.Element(m_startTriggerSettingsXmlName); triggerElement != null; triggerElement = sTriggerElement)
			{
				XElement miscTriggerElement = triggerElement.Element(m_miscTriggerSettingsXmlName);
				// A name that is not in EnTriggerType is skipped, so the trigger type keeps its
				// previous value.
				if (miscTriggerElement != null && miscTriggerElement.Value != "" && Enum.TryParse(miscTriggerElement.Value, out EnTriggerType typ))
				{
					settings.RecorderDataFileSettings.StartTriggerType = typ;
				}

				XElement tstreamElem = triggerElement.Element(m_triggerStreamSettingsXmlName)?.Element(m_streamGuidXmlName);
				if (tstreamElem != null)
				{
					// Guid.Parse throws FormatException on a malformed value, which fails the
					// whole load through the outer catch.
					Guid streamGuid = Guid.Parse(tstreamElem.Value);
					settings.RecorderDataFileSettings.StartTriggerStreamGuid = streamGuid;
				}
				break;
			}
		}

		/// <summary>
		/// Executes the actual parsing of the information. Stop trigger is checked.
		/// </summary>
		/// <param name="settings">Recorder stream settings. Additional information may be transferred</param>
		/// <param name="tSettingsElement">XML element that holds the information to be parsed</param>
		private void ParseTriggerFromRecorderSettingsStopTrigger(StreamSettingsPersistent settings, XElement tSettingsElement)
		{
			XElement sTriggerElement = tSettingsElement.Element(m_stopTriggerSettingsXmlName);

			// Like the start trigger, this runs at most once. It reads the stream guid from the
			// stop-specific stream element name, not the one used for the start trigger.
			for (XElement triggerElement = sTriggerElement; triggerElement != null; triggerElement = sTriggerElement)
			{
				XElement miscTriggerElement = triggerElement.Element(m_miscTriggerSettingsXmlName);
				if (miscTriggerElement != null && miscTriggerElement.Value != "" && Enum.TryParse(miscTriggerElement.Value, out EnTriggerType typ))
				{
					settings.RecorderDataFileSettings.StopTriggerType = typ;
				}

				XElement tstreamElem = triggerElement.Element(m_triggerStreamSettingsStopXmlName)?.Element(m_streamGuidXmlName);
				if (tstreamElem != null)
				{
					Guid streamGuid = Guid.Parse(tstreamElem.Value);
					settings.RecorderDataFileSettings.StopTriggerStreamGuid = streamGuid;
				}
				break;
			}
		}

		/// <summary>
		/// Loads experiment information from the settings file.
		/// </summary>
		/// <param name="exSettingsElem">The element the experiment information is in.</param>
		/// <param name="esi">Returns the experiment information.</param>
		private void XElement2ExperimentSettings(XElement exSettingsElem, out ExperimentSettingsInfo esi)
		{
			esi = new ExperimentSettingsInfo();

			XElement instListElem = exSettingsElem.Element(m_instrumentsListXmlName);
			IEnumerable<XElement> instElements = instListElem?.Elements(m_instrumentXmlName);

			if (instElements == null)
				return;

			foreach (XElement instElm in instElements)
			{
				ExperimentSettingsInfo.InstrumentInfo ii = new ExperimentSettingsInfo.InstrumentInfo();

				// General Infos
				XElement elem = instElm.Element(m_instrumentInfoXmlName).Element(m_uniqueNameXmlName);
				// The unique name is required; only display name and instance are read with null
				// checks.
				ii.UniqueName = elem.Value;
				elem = instElm.Element(m_instrumentInfoXmlName).Element(m_displayNameXmlName);
				ii.DisplayName = elem?.Value;
				elem = instElm.Element(m_instrumentInfoXmlName).Element(m_instanceXmlName);
				// A missing instance element leaves Instance at 0.
				if (elem != null)
					ii.Instance = int.Parse(elem.Value);

				// DataSource Infos
				XElement dataSourceElement = instElm.Element(m_dataSourceXmlName);

				// An empty DataSource element such as <DataSource /> marks a non-source
				// instrument. IsDataSource stays at its default value.
				if (dataSourceElement != null && !dataSourceElement.IsEmpty)
				{
					if (dataSourceElement.Element(m_dataSourceSettingsXmlName) != null)
					{
						ii.IsDataSource = true;
						ExperimentSettingsInfo.DataSourceInfo di = new ExperimentSettingsInfo.DataSourceInfo();

						di.DeviceName = dataSourceElement.Element(m_dataSourceSettingsXmlName).Element(m_deviceInfoXmlName).Element(m_deviceNameXmlName).Value;
						di.SerialNumber = dataSourceElement.Element(m_dataSourceSettingsXmlName).Element(m_deviceInfoXmlName).Element(m_serialNumberXmlName).Value;
						XElement tmp = dataSourceElement.Element(m_dataSourceSettingsXmlName).Element(m_frontendProfileXmlName)?.Element(m_samplerateXmlName);
						if (tmp != null)
						{
							// The sample rate is parsed with the culture named in the header, the one
							// the file was written under.
							di.SampleRateElectrodes = decimal.Parse(tmp.Value, CultureInfo.GetCultureInfo(m_recorderSettingsHeader.CultureName));
						}

						tmp = dataSourceElement.Element(m_dataSourceSettingsXmlName).Element(m_frontendProfileXmlName)?.Element(m_tickXmlName);
						if (tmp != null)
						{
							di.Tick = int.Parse(tmp.Value);
						}
						ii.DataSourceInfo = di;
					}
				}

				// Recorder Infos
				XElement userDefElem = instElm.Element(m_instrumentSettingsXmlName);
				if (userDefElem != null)
				{
					XElement expSettElem = userDefElem.Element(m_dataAcquisitionSettingsXmlName);
					if (expSettElem != null)
					{
						// Try detailed experiment settings first
						ExperimentSettingsInfo.DataAcquisitionSettingsInfo dasi = new ExperimentSettingsInfo.DataAcquisitionSettingsInfo();

						XElement vSyncElement = expSettElem.Element(m_videoSyncSettingsXmlName);
						if (vSyncElement != null)
						{
							// The Enabled child is required once the video sync element exists;
							// bool.Parse accepts only "True" or "False", ignoring case.
							dasi.VideoSyncEnabled = bool.Parse(vSyncElement.Element(m_enabledSettingsXmlName).Value);
						}
						
						XElement recorderCustomName = expSettElem.Element(m_recorderCustomNameSettingsXmlName);
						ii.UserDefinedName = recorderCustomName?.Value;

						ii.DataAcquisitionSettingsInfo = dasi;
					}
					else
					{
						// Old BrainWave.rus, user name is contained in unknown xml section
						ii.UserDefinedName = userDefElem.Descendants(XName.Get(m_recorderCustomNameSettingsXmlName)).FirstOrDefault()?.Value;
					}
				}

				esi.AddInstrumentSettingsInfo(ii);
			} // EndForeach
		}

		#endregion
	}
}
