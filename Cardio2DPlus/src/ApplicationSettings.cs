/*
 * Saves and loads the application's settings as an XML file whose root element has a fixed name,
 * with the file-location settings written and read inside that root by PropertyFileLocations. Read
 * accepts only a file whose first element has that name, loads the file locations, then raises
 * EvtReset.
 */
using System;
using System.Windows.Forms;
using System.Xml;

namespace Cardio2DPlus
{
  internal class ApplicationSettings
  {
    private const string name = "Cardio2DPlus-ApplicationSettings";
    private string fileName;

    public delegate void ResetEventHandler(object sender);
    public event ResetEventHandler EvtReset;

    private PropertyFileLocations fileLocations = new PropertyFileLocations();
    public PropertyFileLocations FileLocations { get { return fileLocations; } }

    public ApplicationSettings(string fileName)
    {
      this.fileName = fileName;
    }

    public bool Write()
    {
      // An empty file name writes nothing and returns false instead of throwing.
      if (fileName.Length == 0)
        return false;

      var settings = new XmlWriterSettings();
      settings.Indent = true;
      settings.IndentChars = ("    ");
      using (var writer = XmlWriter.Create(fileName, settings))
      {
        writer.WriteStartElement(name);
        fileLocations.Write(writer);
        writer.WriteEndElement();
        writer.Flush();
        writer.Close();
      }
      return true;
    }

    public bool Read()
    {
      var settings = new XmlReaderSettings();
      using (var reader = XmlReader.Create(fileName, settings))
      {

        reader.Read();
        // IsStartElement skips the XML declaration and whitespace before checking, so a file
        // written by Write matches here; any other root element throws.
        if (reader.IsStartElement() && name == reader.Name)
        {
          fileLocations.Read(reader);

          // Raised only after the file locations have loaded.
          if (EvtReset != null)
            EvtReset(this);
        }
        else
          throw new System.FieldAccessException("Wrong settings file.");
      }
      return true;
    }
  }
}
