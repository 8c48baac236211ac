/*
 * Shows the full paths of the loaded raw data and result files as shortened label text, and lets
 * the user pick a recording; each pick is reported as a recording ID through the `EvtRecording`
 * event. `PanelRecordingControl` offers a combo box of IDs with previous and next buttons on a
 * bottom tool strip. `PanelRecordingControlWithTable` fills a sortable list view from an
 * experiment description instead. Both keep the full path in a field and recompute the label text
 * from it on every resize. Both use a flag to mute the event while the selection is changed in
 * code. `ColHeader` stores the sort direction of each list view column.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using CardioPlots;

namespace Cardio2DPlus
{
  /// <summary>Panel displaying raw data and result file names in tool strip and controlling the selection of recordings.</summary>
  internal class PanelRecordingControl : PanelToolStrip
  {
    /// <summary>
    /// Used on both sides: labels start at x = 20 and are sized to Width - 40 in OnSizeChanged.
    /// </summary>
    private const int textBoxMargin = 20; // margin at left and right of text.

    /// <summary>Event arguments for clicking on the 'PreviousRecording' or 'NextRecording' button.</summary>
    public class RecordingEventArgs : EventArgs
    {
      private int recordingID;
      /// <summary>Selected recording ID.</summary>
      public int RecordingID { get { return recordingID; } }
      /// <summary>Click event arguments.</summary>
      /// <param name="recordingID">New recording ID.</param>
      public RecordingEventArgs(int recordingID)
      {
        this.recordingID = recordingID;
      }
    }
    /// <summary>Delegate for click event handling.</summary>
    /// <param name="sender">Sending object.</param>
    /// <param name="e">Event arguments.</param>
    public delegate void RecordingEventHandler(object sender, RecordingEventArgs e);
    /// <summary>Event for clicking on the 'PreviousRecording' or 'NextRecording' buttons.</summary>
    public event RecordingEventHandler EvtRecording;

    /// <summary>
    /// Cleared by the RecordingIDs setter while it rebuilds the combo box, so selection changes
    /// made in code do not raise EvtRecording.
    /// </summary>
    private bool notify = true; // property to control the call for an event.

    private System.Windows.Forms.ToolStripButton buttonPreviousRecording;
    private System.Windows.Forms.ToolStripButton buttonNextRecording;
    private System.Windows.Forms.ToolStripComboBox comboBoxRecording;

    /// <summary>The name of the currently loaded raw data file.</summary>
    public string RawDataFileName
    {
      // The full path is kept in the field because OnSizeChanged recomputes the label text from it
      // whenever the width changes.
      set
      {
        rawDataFileName = value;
        labelRawDataFileName.Text = Branelor.FormsTools.StringTools.PathShorten(rawDataFileName, labelRawDataFileName.Width, labelRawDataFileName.Font);
      }
    }
    private string rawDataFileName;
    private System.Windows.Forms.Label labelRawDataFileName; // displaying rawDataFileName.

    /// <summary>The name of the currently loaded result file.</summary>
    public string ResultFileName
    {
      set
      {
        resultFileName = value;
        labelResultFileName.Text = Branelor.FormsTools.StringTools.PathShorten(resultFileName, labelResultFileName.Width, labelResultFileName.Font);
      }
    }
    private string resultFileName;
    private System.Windows.Forms.Label labelResultFileName; // displaying resultFileName.

    /// <summary>The selectable recording IDs.</summary>
    public List<int> RecordingIDs
    {
      // Builds a new list on each call, so changing the returned list does not change the combo
      // box. The cast to int holds because the setter only adds ints.
      get
      {
        List<int> recordingIDs = new List<int>();
        for (int i = 0; i < comboBoxRecording.Items.Count; ++i) {
          recordingIDs.Add((int)comboBoxRecording.Items[i]);
        }
        return recordingIDs;
      }
      set
      {
        // Clearing the items can reset the selection to -1 and raise SelectedIndexChanged; with
        // notify off, the handler does not index Items with that value and no event goes out.
        notify = false;
        comboBoxRecording.Items.Clear();
        for (int i = 0; i < value.Count; ++i) {
          comboBoxRecording.Items.Add(value[i]);
        }
        // An empty list leaves nothing selected.
        if (value.Count > 0) {
          // SelectedItem finds the boxed int by value equality, so the first ID is selected
          // silently, before notify is set back.
          comboBoxRecording.SelectedItem = value[0];
        }
        notify = true;
      }
    }

    /// <summary>Constructor which initializes all used controls.</summary>
    public PanelRecordingControl()
    {
      Initialize();
    }
    private void Initialize()
    {
      // create label controls
      labelRawDataFileName = new Label();
      labelRawDataFileName.TextAlign = ContentAlignment.MiddleCenter;
      labelRawDataFileName.BorderStyle = BorderStyle.None;
      labelRawDataFileName.Left = textBoxMargin;
      labelRawDataFileName.Top = 30;
      // Six pixels above the font height leave room around the text; the two labels sit at y = 30
      // and y = 60, so they do not overlap.
      labelRawDataFileName.Height = labelRawDataFileName.Font.Height + 6;

      labelResultFileName = new Label();
      labelResultFileName.TextAlign = ContentAlignment.MiddleCenter;
      labelResultFileName.BorderStyle = BorderStyle.None;
      labelResultFileName.Left = textBoxMargin;
      labelResultFileName.Top = 60;
      labelResultFileName.Height = labelResultFileName.Font.Height + 6;

      // add controls
      Controls.Add(labelRawDataFileName);
      Controls.Add(labelResultFileName);

      // add tool strip buttons
      int toolStrip = AddToolStrip(DockStyle.Bottom, true);

      buttonPreviousRecording = new ToolStripButton();
      buttonPreviousRecording.ToolTipText = "Previous Recording";
      buttonPreviousRecording.Image = Properties.Resources.ToolbarMoveBackward;
      buttonPreviousRecording.Click += new System.EventHandler(OnButtonPreviousRecordingClick);
      AddToolStripItem(toolStrip, buttonPreviousRecording, 0, 0);

      comboBoxRecording = new ToolStripComboBox();
      // DropDownList allows picking only from the list, so every selected item is one of the ints
      // added by RecordingIDs.
      comboBoxRecording.DropDownStyle = ComboBoxStyle.DropDownList;
      comboBoxRecording.ToolTipText = "Select Recording";
      // Both buttons change SelectedIndex, so this handler is the single place where EvtRecording
      // is raised.
      comboBoxRecording.SelectedIndexChanged += new EventHandler(OnComboBoxRecordingSelectedIndexChanged);
      AddToolStripItem(toolStrip, comboBoxRecording, defaultComboboxSize);

      buttonNextRecording = new ToolStripButton();
      buttonNextRecording.ToolTipText = "Next Recording";
      buttonNextRecording.Image = Properties.Resources.ToolbarMoveForward;
      buttonNextRecording.Click += new System.EventHandler(OnButtonNextRecordingClick);
      AddToolStripItem(toolStrip, buttonNextRecording, 0, 0);
    }

    private void OnButtonNextRecordingClick(object sender, EventArgs e)
    {
      // Stops at the last entry. With an empty list, SelectedIndex is -1 and Count - 1 is -1, so
      // nothing happens. The increment raises SelectedIndexChanged, which notifies listeners.
      if (comboBoxRecording.SelectedIndex < comboBoxRecording.Items.Count - 1) {
        ++comboBoxRecording.SelectedIndex;
      }
    }

    private void OnButtonPreviousRecordingClick(object sender, EventArgs e)
    {
      // Stops at the first entry; an unselected combo box (index -1) also fails the test.
      if (comboBoxRecording.SelectedIndex > 0) {
        --comboBoxRecording.SelectedIndex;
      }
    }

    private void OnComboBoxRecordingSelectedIndexChanged(object sender, EventArgs e)
    {
      // Skips the event while RecordingIDs is rebuilding the list and when no listener is
      // attached.
      if (notify && EvtRecording != null) {
        EvtRecording(this, new RecordingEventArgs((int)comboBoxRecording.Items[((ToolStripComboBox)sender).SelectedIndex]));
      }
    }

    /// <summary>Resize controls when this control's size has changed.</summary>
    /// <param name="e">Event arguments, ignored.</param>
    protected override void OnSizeChanged(EventArgs e)
    {
      // The base call runs first so the usual resize handling happens before the labels are
      // recomputed.
      base.OnSizeChanged(e);

      // Labels fill the width between the two margins, for example 400 - 2 * 20 = 360 pixels.
      labelRawDataFileName.Width = Width - 2 * textBoxMargin;
      labelResultFileName.Width = Width - 2 * textBoxMargin;

      // adjust strings output in labels
      if (rawDataFileName != null) {
        // Skipped until a path has been assigned, because before that the field is still null.
        labelRawDataFileName.Text = Branelor.FormsTools.StringTools.PathShorten(rawDataFileName, labelRawDataFileName.Width, labelRawDataFileName.Font);
      }
      if (resultFileName != null) {
        labelResultFileName.Text = Branelor.FormsTools.StringTools.PathShorten(resultFileName, labelResultFileName.Width, labelResultFileName.Font);
      }
    }
  } // class PanelRecordingControl

  /// <summary>Panel displaying raw data and result file names in tool strip and with been able to control the selection of recordings.</summary>
  internal class PanelRecordingControlWithTable : Panel
  {
    /// <summary>
    /// Same margin rule as above; it also sets the list view's left edge and bottom gap.
    /// </summary>
    private const int textBoxMargin = 20; // margin at left and right of text.

    /// <summary>Event arguments for selecting a recording.</summary>
    public class RecordingEventArgs : EventArgs
    {
      /// <summary>Selected recording ID.</summary>
      public int RecordingID { get; private set; }
      /// <summary>Click event arguments.</summary>
      /// <param name="recordingID">New recording ID.</param>
      public RecordingEventArgs(int recordingID)
      {
        // The setter is private, so the ID is fixed once the arguments are built.
        RecordingID = recordingID;
      }
    }
    /// <summary>Delegate for click event handling.</summary>
    /// <param name="sender">Sending object.</param>
    /// <param name="e">Event arguments.</param>
    public delegate void RecordingEventHandler(object sender, RecordingEventArgs e);
    /// <summary>Event for selecting a recording in the list.</summary>
    public event RecordingEventHandler EvtRecording;

    /// <summary>Notify of a new selected recording.</summary>
    public bool Notify { get; set; }

    /// <summary>The name of the currently loaded raw data file.</summary>
    public string RawDataFileName
    {
      get
      {
        return rawDataFileName;
      }
      set
      {
        // The tooltip gets the full path each time; OnLabelRawDataFileNameTextChanged decides
        // whether it is shown.
        rawDataFileName = value;
        labelRawDataFileName.Text = Branelor.FormsTools.StringTools.PathShorten(rawDataFileName, labelRawDataFileName.Width, labelRawDataFileName.Font);
        toolTipRawDataFileName.SetToolTip(labelRawDataFileName, value);
      }
    }
    private string rawDataFileName;
    private System.Windows.Forms.Label labelRawDataFileName; // displaying rawDataFileName.
    private ToolTip toolTipRawDataFileName; // tooltip for showing full file name.

    /// <summary>The name of the currently loaded result file.</summary>
    public string ResultFileName
    {
      get
      {
        return resultFileName;
      }
      set
      {
        // Same scheme as RawDataFileName: the stored full path, fitted label text, and the full
        // path as tooltip.
        resultFileName = value;
        labelResultFileName.Text = Branelor.FormsTools.StringTools.PathShorten(resultFileName, labelResultFileName.Width, labelResultFileName.Font);
        toolTipResultFileName.SetToolTip(labelResultFileName, value);
      }
    }
    private string resultFileName;
    private System.Windows.Forms.Label labelResultFileName; // displaying resultFileName.
    private ToolTip toolTipResultFileName; // tooltip for showing full file name.

    private Branelor.CardioFileIO.PropertyExperiment experimentInfo;
    /// <summary>The experiment information which can be displayed.</summary>
    public Branelor.CardioFileIO.PropertyExperiment ExperimentInfo
    {
      get
      {
        return experimentInfo;
      }
      set
      {
        // Each assignment rebuilds the table, which also selects the first row without raising
        // EvtRecording.
        experimentInfo = value;
        SetListViewRecordings();
      }
    }
    private ListView listViewRecordings;

    /// <summary>Constructor which initializes all used controls.</summary>
    public PanelRecordingControlWithTable()
    {
      Initialize();
    }
    private void Initialize()
    {
      // Notify also mutes EvtRecording during table rebuilds and column sorts; callers may set it
      // themselves.
      Notify = true;
      Dock = DockStyle.Fill;
      // Starting from empty strings, rather than null, gives the null checks in OnSizeChanged and
      // the tooltip comparisons a value before any file is loaded.
      rawDataFileName = "";
      resultFileName = "";
      // An empty experiment keeps SetListViewRecordings from reading a null object.
      experimentInfo = new Branelor.CardioFileIO.PropertyExperiment();

      // label controls and tool tips
      labelRawDataFileName = new Label();
      labelRawDataFileName.TextAlign = ContentAlignment.MiddleCenter;
      labelRawDataFileName.BorderStyle = BorderStyle.None;
      labelRawDataFileName.Left = textBoxMargin;
      labelRawDataFileName.Top = 30;
      labelRawDataFileName.Height = labelRawDataFileName.Font.Height + 6;
      // Fires on every label text change, including those made by OnSizeChanged, so the tooltip
      // state follows the current width.
      labelRawDataFileName.TextChanged += OnLabelRawDataFileNameTextChanged;
      toolTipRawDataFileName = new ToolTip();
      // Placeholder text; it is replaced by the real path in the property setter, and the tooltip
      // stays inactive until the label text differs from that path.
      toolTipRawDataFileName.SetToolTip(labelRawDataFileName, "rawdata");
      toolTipRawDataFileName.Active = false;

      labelResultFileName = new Label();
      labelResultFileName.TextAlign = ContentAlignment.MiddleCenter;
      labelResultFileName.BorderStyle = BorderStyle.None;
      labelResultFileName.Left = textBoxMargin;
      labelResultFileName.Top = 60;
      labelResultFileName.Height = labelResultFileName.Font.Height + 6;
      labelResultFileName.TextChanged += OnLabelResultFileNameTextChanged;
      toolTipResultFileName = new ToolTip();
      toolTipResultFileName.SetToolTip(labelResultFileName, "resultfile");
      toolTipResultFileName.Active = false;

      // ListView with recording infos
      listViewRecordings = new ListView();
      listViewRecordings.Left = textBoxMargin;
      listViewRecordings.Top = 90;
      listViewRecordings.Height = 100;
      listViewRecordings.GridLines = true;
      listViewRecordings.FullRowSelect = true;
      listViewRecordings.MultiSelect = false;
      listViewRecordings.Scrollable = true;
      // Keeps the selected row highlighted while another control has focus.
      listViewRecordings.HideSelection = false;
      listViewRecordings.View = View.Details;
      // Stays hidden until SetListViewRecordings finds at least one recording.
      listViewRecordings.Visible = false;
      listViewRecordings.Font = new Font("Microsoft Sans Serif", 9);
      // Every column starts with Ascending true; the column-click handler flips it before sorting,
      // so the first click sorts descending.
      listViewRecordings.Columns.Add(new ColHeader("ID", HorizontalAlignment.Right, true));
      listViewRecordings.Columns.Add(new ColHeader("Type", HorizontalAlignment.Right, true));
      listViewRecordings.Columns.Add(new ColHeader("Dose", HorizontalAlignment.Right, true));
      listViewRecordings.Columns.Add(new ColHeader("Compound", HorizontalAlignment.Right, true));
      listViewRecordings.Columns.Add(new ColHeader("Duration", HorizontalAlignment.Right, true));
      listViewRecordings.SelectedIndexChanged += new System.EventHandler(this.OnListViewRecordingsSelectedIndexChanged);
      // Header clicks re-sort the rows by the clicked column.
      listViewRecordings.ColumnClick += new ColumnClickEventHandler(this.OnListViewRecordingsColumnClick);

      // add components
      Controls.Add(labelRawDataFileName);
      Controls.Add(labelResultFileName);
      Controls.Add(listViewRecordings);
    }

    private void SetListViewRecordings()
    {
      listViewRecordings.Items.Clear();
      // With no recordings the table is left empty and hidden, and no row is selected.
      if (experimentInfo.InfoRecordings.Count <= 0) {
        listViewRecordings.Visible = false;
        return;
      }
      listViewRecordings.Visible = true;
      foreach (Branelor.CardioFileIO.PropertyExperiment.InfoRecording info in experimentInfo.InfoRecordings) {
        string id = info.RecordingID.ToString();
        string type = "";
        // Only the two known types get a letter; any other type leaves the cell empty.
        if (info.RecordingType == Branelor.CardioFileIO.enRecordingType.Agonist) {
          type = "A";
        }
        else if (info.RecordingType == Branelor.CardioFileIO.enRecordingType.Antagonist) {
          type = "M";
        }
        string dose = "";
        // Doses are shown only for cumulative dose-response experiments; other experiments show
        // n/a.
        if (experimentInfo.Experiment == Branelor.CardioFileIO.enExperiment.CumulativeDoseResponse) {
          double d = info.Dose; // in pM
          // The unit is picked by size, then rounded half away from zero. For example, 2,500 pM is
          // divided to 2.5 and rounds to 3, shown as "3 nM"; 999.6 pM is shown as "1000 pM".
          if (d < 1000) {
            dose = ((long)Math.Round(d, MidpointRounding.AwayFromZero)).ToString() + " pM";
          }
          else if (d < 1000000) {
            d /= 1000;
            dose = ((long)Math.Round(d, MidpointRounding.AwayFromZero)).ToString() + " nM";
          }
          else if (d < 1000000000) {
            d /= 1000000;
            dose = ((long)Math.Round(d, MidpointRounding.AwayFromZero)).ToString() + " µM";
          }
        }
        else {
          dose = "n/a";
        }
        string compound = info.Compound;
        // Scaled by 0.001 and truncated toward zero. For example, 1,499,999 gives 1499, which is
        // 1000 or more, so it becomes 1.499, rounded to "1 s"; 750,000 gives "750 ms".
        long duration = (long)(info.Duration * 0.001); // in ms
        string durationHuman = "";
        if (duration < 1000) {
          durationHuman = duration.ToString() + " ms";
        }
        else {
          durationHuman = Math.Round(duration / 1000.0).ToString() + " s";
        }
        string[] item =  { id, type, dose, compound, durationHuman };
        listViewRecordings.Items.Add(new ListViewItem(item));
      }
      ((ColHeader)listViewRecordings.Columns[0]).Ascending = true;
      SizeListViewRecordings();

      // Items[0] exists because the count was checked above. Notify is turned off so this initial
      // selection does not raise EvtRecording.
      Notify = false;
      listViewRecordings.Items[0].Selected = true; // select first recording without notification
      Notify = true;
    }

    private void SizeListViewRecordings()
    {
      // sizing ListView columns
      listViewRecordings.Columns[0].AutoResize(ColumnHeaderAutoResizeStyle.HeaderSize);
      listViewRecordings.Columns[1].AutoResize(ColumnHeaderAutoResizeStyle.HeaderSize);
      // ID and Type are fitted to their headers, and the other three share the rest with integer
      // division. For example, a client width of 400 with columns of 30 and 40 gives (400 - 30 -
      // 40) / 3 = 110 each.
      int width = (listViewRecordings.ClientSize.Width - listViewRecordings.Columns[0].Width - listViewRecordings.Columns[1].Width) / 3;
      listViewRecordings.Columns[2].Width = width;
      listViewRecordings.Columns[3].Width = width;
      listViewRecordings.Columns[4].Width = width;
    }

    /// <summary>Resize controls when this control's size has changed.</summary>
    /// <param name="e">Event arguments, ignored.</param>
    protected override void OnSizeChanged(EventArgs e)
    {
      base.OnSizeChanged(e);

      labelRawDataFileName.Width = Width - 2 * textBoxMargin;
      labelResultFileName.Width = Width - 2 * textBoxMargin;

      // adjust strings output in labels
      if (rawDataFileName != null) {
        // Both labels are recomputed from their full paths, so shortening follows the new width.
        labelRawDataFileName.Text = Branelor.FormsTools.StringTools.PathShorten(rawDataFileName, labelRawDataFileName.Width, labelRawDataFileName.Font);
        labelResultFileName.Text = Branelor.FormsTools.StringTools.PathShorten(resultFileName, labelResultFileName.Width, labelResultFileName.Font);
      }

      // size list view
      listViewRecordings.Width = Width - 2 * textBoxMargin;
      // The list starts at y = 90 and keeps a 20-pixel gap at the bottom; for example, Height 300
      // gives 300 - 90 - 20 = 190.
      listViewRecordings.Height = Height - listViewRecordings.Location.Y - textBoxMargin;

      // sizing ListView columns
      SizeListViewRecordings();
    }

    private void OnLabelRawDataFileNameTextChanged(object sender, EventArgs e)
    {
      // The tooltip is active only when the label shows a shortened form, so hovering a fully
      // visible path shows nothing.
      if (rawDataFileName != labelRawDataFileName.Text) {
        toolTipRawDataFileName.Active = true;
      }
      else {
        toolTipRawDataFileName.Active = false;
      }
    }

    private void OnLabelResultFileNameTextChanged(object sender, EventArgs e)
    {
      // Same rule for the result file: a tooltip only when the label text is not the full path.
      if (resultFileName != labelResultFileName.Text) {
        toolTipResultFileName.Active = true;
      }
      else {
        toolTipResultFileName.Active = false;
      }
    }

    private void OnListViewRecordingsColumnClick(object sender, ColumnClickEventArgs e)
    {
      // Clearing and re-adding the rows below changes the selection; muting Notify keeps that from
      // raising EvtRecording.
      Notify = false;
      ColHeader colHeader = (ColHeader)listViewRecordings.Columns[e.Column];
      // The direction is flipped before sorting, so each click reverses the previous order of this
      // column.
      colHeader.Ascending = !colHeader.Ascending;

      // BeginUpdate and EndUpdate bracket the rebuild so the list redraws once instead of once per
      // row.
      listViewRecordings.BeginUpdate();
      List<ListViewItem> listViewItems = new List<ListViewItem>();
      // Selects the comparison by header text, so these strings must match the names given in
      // Initialize.
      if (listViewRecordings.Columns[e.Column].Text == "ID") {
        // sort according to ID as integer
        for (int i = 0; i < listViewRecordings.Items.Count; ++i) {
          // Insertion sort into a new list: each row goes before the first row it ranks below, or
          // at the end. For example, IDs 3, 1, 2 ascending give [3], then [1, 3], then [1, 2, 3].
          // Equal values go after existing ones, so rows with equal keys keep their current
          // relative order.
          if (listViewItems.Count == 0) {
            listViewItems.Add(listViewRecordings.Items[i]);
          }
          else {
            int count = listViewItems.Count;
            // IDs are compared as integers, so 10 sorts after 9 rather than after 1.
            int newItemID = int.Parse(listViewRecordings.Items[i].SubItems[e.Column].Text);
            for (int j = 0; j < count; ++j) {
              int itemID = int.Parse(listViewItems[j].SubItems[e.Column].Text);
              // Multiplying by -1 when descending turns "greater" into -1, so the same insertion
              // loop serves both directions.
              if (newItemID.CompareTo(itemID) * (colHeader.Ascending ? 1 : -1) == -1) {
                listViewItems.Insert(j, listViewRecordings.Items[i]);
                break;
              }
              else if (j + 1 == count) {
                listViewItems.Add(listViewRecordings.Items[i]);
                break;
              }
            }
          }
        }
      }
      else if  (listViewRecordings.Columns[e.Column].Text == "Type" || listViewRecordings.Columns[e.Column].Text == "Compound") {
        // sort as strings
        for (int i = 0; i < listViewRecordings.Items.Count; ++i) {
          if (listViewItems.Count == 0) {
            listViewItems.Add(listViewRecordings.Items[i]);
          }
          else {
            int count = listViewItems.Count;
            // Type and Compound compare with string CompareTo, which follows the current culture's
            // ordering.
            string newItem = listViewRecordings.Items[i].SubItems[e.Column].Text;
            for (int j = 0; j < count; ++j) {
              string item = listViewItems[j].SubItems[e.Column].Text;
              if (newItem.CompareTo(item) * (colHeader.Ascending ? 1 : -1) == -1) {
                listViewItems.Insert(j, listViewRecordings.Items[i]);
                break;
              }
              else if (j + 1 == count) {
                listViewItems.Add(listViewRecordings.Items[i]);
                break;
              }
            }
          }
        }
      }
      else if  (listViewRecordings.Columns[e.Column].Text == "Dose") {
        // use conversion tools to convert dose strings into pM
        for (int i = 0; i < listViewRecordings.Items.Count; ++i) {
          if (listViewItems.Count == 0) {
            listViewItems.Add(listViewRecordings.Items[i]);
          }
          else {
            int count = listViewItems.Count;
            // Dose texts with mixed units are converted to a single number first, so "3 nM" ranks
            // above "900 pM".
            long newDose = Branelor.Tools.Convert.Dose(listViewRecordings.Items[i].SubItems[e.Column].Text);
            for (int j = 0; j < count; ++j) {
              long doseItem = Branelor.Tools.Convert.Dose(listViewItems[j].SubItems[e.Column].Text);
              if (newDose.CompareTo(doseItem) * (colHeader.Ascending ? 1 : -1) == -1) {
                listViewItems.Insert(j, listViewRecordings.Items[i]);
                break;
              }
              else if (j + 1 == count) {
                listViewItems.Add(listViewRecordings.Items[i]);
                break;
              }
            }
          }
        }
      }
      else if (listViewRecordings.Columns[e.Column].Text == "Duration") {
        // use conversion tools to convert duration strings into numbers
        for (int i = 0; i < listViewRecordings.Items.Count; ++i) {
          if (listViewItems.Count == 0) {
            listViewItems.Add(listViewRecordings.Items[i]);
          }
          else {
            int count = listViewItems.Count;
            // Duration texts mixing ms and s are converted to numbers before comparing.
            long newDuration = Branelor.Tools.Convert.Time(listViewRecordings.Items[i].SubItems[e.Column].Text);
            for (int j = 0; j < count; ++j) {
              long itemDuration = Branelor.Tools.Convert.Time(listViewItems[j].SubItems[e.Column].Text);
              if (newDuration.CompareTo(itemDuration) * (colHeader.Ascending ? 1 : -1) == -1) {
                listViewItems.Insert(j, listViewRecordings.Items[i]);
                break;
              }
              else if (j + 1 == count) {
                listViewItems.Add(listViewRecordings.Items[i]);
                break;
              }
            }
          }
        }

      }

      // Rows are re-added in sorted order; the earlier selection can be lost in the rebuild, which
      // Notify keeps silent.
      listViewRecordings.Items.Clear();
      foreach (ListViewItem item in listViewItems) {
        listViewRecordings.Items.Add(item);
      }
      listViewRecordings.EndUpdate();
      // Notify is switched back on after the rebuild, so later user selections raise EvtRecording
      // again.
      Notify = true;
    }

    private void OnListViewRecordingsSelectedIndexChanged(object sender, EventArgs e)
    {
      // Changing the selection also raises this event while nothing is selected, so the empty case
      // is skipped.
      if (listViewRecordings.SelectedIndices.Count > 0) {
        int index = listViewRecordings.SelectedIndices[0];
        // The ID is read from the first column's text, so it works regardless of the current sort
        // order.
        int recordingID = System.Convert.ToInt32(listViewRecordings.Items[index].SubItems[0].Text);
        if (EvtRecording != null && Notify) {
          EvtRecording(this, new RecordingEventArgs(recordingID)); // notify
        }
      }
    }

    /// <summary>Focus this control and the ListView.</summary>
    public new void Focus()
    {
      // `new` hides the base method, so this version runs only when called through this type; it
      // moves focus on to the list.
      base.Focus();
      listViewRecordings.Focus();
    }

    /// <summary>Make this control and the ListView the active control.</summary>
    public new void Select()
    {
      // Like Focus, this hides the base method and also makes the list the active control.
      base.Select();
      listViewRecordings.Select();
    }

    /// <summary>Selected recording by ID.</summary>
    /// <param name="recordingID">Recording ID.</param>
    public void SetSelectedRecording(int recordingID)
    {
      // Row order depends on the last column sort, so every row is checked in turn.
      for (int i = 0; i < listViewRecordings.Items.Count; ++i) { // not sorted, linear search
        ListViewItem item = listViewRecordings.Items[i];
        // An already selected match is skipped, so selecting the current recording again raises
        // nothing. An ID not in the list changes nothing.
        if (!item.Selected && int.Parse(item.SubItems[0].Text) == recordingID) {
          // With MultiSelect off, this deselects the previous row; the change raises EvtRecording
          // when Notify is true.
          item.Selected = true;
          break;
        }
      }
    }

  } // PanelRecordingControlWithTable

  /// <summary>ListView header that keeps track of which direction the items are sorted.</summary>
  internal class ColHeader : ColumnHeader
  {
    /// <summary>
    /// Read and flipped by the column-click handler before each sort; it says which direction the
    /// next sort uses.
    /// </summary>
    public bool Ascending;
    public ColHeader(string Text, HorizontalAlignment Align, bool Ascending)
    {
      this.Text = Text;
      this.TextAlign = Align;
      this.Ascending = Ascending;
    }
  }
}
