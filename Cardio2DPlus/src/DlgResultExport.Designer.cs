namespace Cardio2DPlus {
    partial class DlgResultExport {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing) {
            // components is null when the form holds no designer components. Event subscriptions
            // to the control are removed in OnButtonCloseClick, not here.
            if (disposing && (components != null)) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent() {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DlgResultExport));
            this.groupBoxNaPeaks = new System.Windows.Forms.GroupBox();
            this.checkBoxHBAmplitude = new System.Windows.Forms.CheckBox();
            this.checkBoxHBSlope = new System.Windows.Forms.CheckBox();
            this.checkBoxHBDuration = new System.Windows.Forms.CheckBox();
            this.checkBoxHBMaxSlope = new System.Windows.Forms.CheckBox();
            this.checkBoxHBMin = new System.Windows.Forms.CheckBox();
            this.checkBoxHBMax = new System.Windows.Forms.CheckBox();
            this.groupBoxAverageHB = new System.Windows.Forms.GroupBox();
            this.checkBoxAverageStdDev = new System.Windows.Forms.CheckBox();
            this.checkBoxAverageAve = new System.Windows.Forms.CheckBox();
            this.checkBoxHBIBI = new System.Windows.Forms.CheckBox();
            this.checkBoxHBFrequency = new System.Windows.Forms.CheckBox();
            this.groupBoxHeartBeat2D = new System.Windows.Forms.GroupBox();
            this.checkBox2DActiveElectrodes = new System.Windows.Forms.CheckBox();
            this.checkBox2DLastEl = new System.Windows.Forms.CheckBox();
            this.checkBox2DFirstEl = new System.Windows.Forms.CheckBox();
            this.checkBox2DTimeStamps = new System.Windows.Forms.CheckBox();
            this.checkBox2DVelocity = new System.Windows.Forms.CheckBox();
            this.checkBox2DLatency = new System.Windows.Forms.CheckBox();
            this.buttonExportHB2DData = new System.Windows.Forms.Button();
            this.groupBoxDoseResponseNaPeakRaw = new System.Windows.Forms.GroupBox();
            this.checkBoxDoseResponseMaxSlope = new System.Windows.Forms.CheckBox();
            this.checkBoxDoseResponseSlope = new System.Windows.Forms.CheckBox();
            this.checkBoxDoseResponseDuration = new System.Windows.Forms.CheckBox();
            this.checkBoxDoseResponseAmplitude = new System.Windows.Forms.CheckBox();
            this.checkBoxDoseResponseIBI = new System.Windows.Forms.CheckBox();
            this.checkBoxDoseResponseBeatRate = new System.Windows.Forms.CheckBox();
            this.groupBoxHeartRate = new System.Windows.Forms.GroupBox();
            this.groupBoxDoseResponseAverages = new System.Windows.Forms.GroupBox();
            this.checkBoxDoseResponseQTAmp = new System.Windows.Forms.CheckBox();
            this.checkBoxDoseResponseQT = new System.Windows.Forms.CheckBox();
            this.tabControlSelectCategory = new System.Windows.Forms.TabControl();
            this.tabPageHB = new System.Windows.Forms.TabPage();
            this.buttonExportHBSingle = new System.Windows.Forms.Button();
            this.tabPageHB2D = new System.Windows.Forms.TabPage();
            this.tabPageAverageHB = new System.Windows.Forms.TabPage();
            this.buttonExportAverage = new System.Windows.Forms.Button();
            this.tabPageDoseResponse = new System.Windows.Forms.TabPage();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.buttonExportDoseResponse = new System.Windows.Forms.Button();
            this.tabPageDoseResponse2D = new System.Windows.Forms.TabPage();
            this.groupBoxDoseRepsonse2D = new System.Windows.Forms.GroupBox();
            this.checkBoxDoseResponse2DActiveElectrodes = new System.Windows.Forms.CheckBox();
            this.checkBoxDoseResponse2DLatency = new System.Windows.Forms.CheckBox();
            this.checkBoxDoseResponse2DVelocity = new System.Windows.Forms.CheckBox();
            this.buttonExportDoseResponse2D = new System.Windows.Forms.Button();
            this.panelMEA = new System.Windows.Forms.Panel();
            this.buttonClose = new System.Windows.Forms.Button();
            this.labelSelectRecording = new System.Windows.Forms.Label();
            this.comboBoxRecording = new System.Windows.Forms.ComboBox();
            this.groupBoxNaPeaks.SuspendLayout();
            this.groupBoxAverageHB.SuspendLayout();
            this.groupBoxHeartBeat2D.SuspendLayout();
            this.groupBoxDoseResponseNaPeakRaw.SuspendLayout();
            this.groupBoxHeartRate.SuspendLayout();
            this.groupBoxDoseResponseAverages.SuspendLayout();
            this.tabControlSelectCategory.SuspendLayout();
            this.tabPageHB.SuspendLayout();
            this.tabPageHB2D.SuspendLayout();
            this.tabPageAverageHB.SuspendLayout();
            this.tabPageDoseResponse.SuspendLayout();
            this.groupBox1.SuspendLayout();
            this.tabPageDoseResponse2D.SuspendLayout();
            this.groupBoxDoseRepsonse2D.SuspendLayout();
            this.SuspendLayout();
            // 
            // groupBoxNaPeaks
            // 
            this.groupBoxNaPeaks.Controls.Add(this.checkBoxHBAmplitude);
            this.groupBoxNaPeaks.Controls.Add(this.checkBoxHBSlope);
            this.groupBoxNaPeaks.Controls.Add(this.checkBoxHBDuration);
            this.groupBoxNaPeaks.Controls.Add(this.checkBoxHBMaxSlope);
            this.groupBoxNaPeaks.Controls.Add(this.checkBoxHBMin);
            this.groupBoxNaPeaks.Controls.Add(this.checkBoxHBMax);
            this.groupBoxNaPeaks.Location = new System.Drawing.Point(304, 6);
            this.groupBoxNaPeaks.Name = "groupBoxNaPeaks";
            this.groupBoxNaPeaks.Size = new System.Drawing.Size(215, 168);
            this.groupBoxNaPeaks.TabIndex = 0;
            this.groupBoxNaPeaks.TabStop = false;
            this.groupBoxNaPeaks.Text = "Na Peaks";
            // 
            // checkBoxHBAmplitude
            // 
            this.checkBoxHBAmplitude.AutoSize = true;
            this.checkBoxHBAmplitude.Checked = true;
            this.checkBoxHBAmplitude.CheckState = System.Windows.Forms.CheckState.Checked;
            this.checkBoxHBAmplitude.Location = new System.Drawing.Point(13, 70);
            this.checkBoxHBAmplitude.Name = "checkBoxHBAmplitude";
            this.checkBoxHBAmplitude.Size = new System.Drawing.Size(140, 17);
            this.checkBoxHBAmplitude.TabIndex = 2;
            this.checkBoxHBAmplitude.Text = "Peak-to-Peak Amplitude";
            this.checkBoxHBAmplitude.UseVisualStyleBackColor = true;
            this.checkBoxHBAmplitude.CheckedChanged += new System.EventHandler(this.OnAnyCheckBoxCheckedChanged);
            // 
            // checkBoxHBSlope
            // 
            this.checkBoxHBSlope.AutoSize = true;
            this.checkBoxHBSlope.Checked = true;
            this.checkBoxHBSlope.CheckState = System.Windows.Forms.CheckState.Checked;
            this.checkBoxHBSlope.Location = new System.Drawing.Point(13, 118);
            this.checkBoxHBSlope.Name = "checkBoxHBSlope";
            this.checkBoxHBSlope.Size = new System.Drawing.Size(121, 17);
            this.checkBoxHBSlope.TabIndex = 4;
            this.checkBoxHBSlope.Text = "Peak-to-Peak Slope";
            this.checkBoxHBSlope.UseVisualStyleBackColor = true;
            this.checkBoxHBSlope.CheckedChanged += new System.EventHandler(this.OnAnyCheckBoxCheckedChanged);
            // 
            // checkBoxHBDuration
            // 
            this.checkBoxHBDuration.AutoSize = true;
            this.checkBoxHBDuration.Checked = true;
            this.checkBoxHBDuration.CheckState = System.Windows.Forms.CheckState.Checked;
            this.checkBoxHBDuration.Location = new System.Drawing.Point(13, 94);
            this.checkBoxHBDuration.Name = "checkBoxHBDuration";
            this.checkBoxHBDuration.Size = new System.Drawing.Size(134, 17);
            this.checkBoxHBDuration.TabIndex = 3;
            this.checkBoxHBDuration.Text = "Peak-to-Peak Duration";
            this.checkBoxHBDuration.UseVisualStyleBackColor = true;
            this.checkBoxHBDuration.CheckedChanged += new System.EventHandler(this.OnAnyCheckBoxCheckedChanged);
            // 
            // checkBoxHBMaxSlope
            // 
            this.checkBoxHBMaxSlope.AutoSize = true;
            this.checkBoxHBMaxSlope.Checked = true;
            this.checkBoxHBMaxSlope.CheckState = System.Windows.Forms.CheckState.Checked;
            this.checkBoxHBMaxSlope.Location = new System.Drawing.Point(13, 142);
            this.checkBoxHBMaxSlope.Name = "checkBoxHBMaxSlope";
            this.checkBoxHBMaxSlope.Size = new System.Drawing.Size(79, 17);
            this.checkBoxHBMaxSlope.TabIndex = 5;
            this.checkBoxHBMaxSlope.Text = "Max. Slope";
            this.checkBoxHBMaxSlope.UseVisualStyleBackColor = true;
            this.checkBoxHBMaxSlope.CheckedChanged += new System.EventHandler(this.OnAnyCheckBoxCheckedChanged);
            // 
            // checkBoxHBMin
            // 
            this.checkBoxHBMin.AutoSize = true;
            this.checkBoxHBMin.Checked = true;
            this.checkBoxHBMin.CheckState = System.Windows.Forms.CheckState.Checked;
            this.checkBoxHBMin.Location = new System.Drawing.Point(13, 46);
            this.checkBoxHBMin.Name = "checkBoxHBMin";
            this.checkBoxHBMin.Size = new System.Drawing.Size(67, 17);
            this.checkBoxHBMin.TabIndex = 1;
            this.checkBoxHBMin.Text = "Minimum";
            this.checkBoxHBMin.UseVisualStyleBackColor = true;
            this.checkBoxHBMin.CheckedChanged += new System.EventHandler(this.OnAnyCheckBoxCheckedChanged);
            // 
            // checkBoxHBMax
            // 
            this.checkBoxHBMax.AutoSize = true;
            this.checkBoxHBMax.Checked = true;
            this.checkBoxHBMax.CheckState = System.Windows.Forms.CheckState.Checked;
            this.checkBoxHBMax.Location = new System.Drawing.Point(13, 22);
            this.checkBoxHBMax.Name = "checkBoxHBMax";
            this.checkBoxHBMax.Size = new System.Drawing.Size(70, 17);
            this.checkBoxHBMax.TabIndex = 0;
            this.checkBoxHBMax.Text = "Maximum";
            this.checkBoxHBMax.UseVisualStyleBackColor = true;
            this.checkBoxHBMax.CheckedChanged += new System.EventHandler(this.OnAnyCheckBoxCheckedChanged);
            // 
            // groupBoxAverageHB
            // 
            this.groupBoxAverageHB.Controls.Add(this.checkBoxAverageStdDev);
            this.groupBoxAverageHB.Controls.Add(this.checkBoxAverageAve);
            this.groupBoxAverageHB.Location = new System.Drawing.Point(304, 6);
            this.groupBoxAverageHB.Name = "groupBoxAverageHB";
            this.groupBoxAverageHB.Size = new System.Drawing.Size(215, 72);
            this.groupBoxAverageHB.TabIndex = 2;
            this.groupBoxAverageHB.TabStop = false;
            this.groupBoxAverageHB.Text = "Averaged Heartbeat Intervals";
            // 
            // checkBoxAverageStdDev
            // 
            this.checkBoxAverageStdDev.AutoSize = true;
            this.checkBoxAverageStdDev.Checked = true;
            this.checkBoxAverageStdDev.CheckState = System.Windows.Forms.CheckState.Checked;
            this.checkBoxAverageStdDev.Location = new System.Drawing.Point(13, 46);
            this.checkBoxAverageStdDev.Name = "checkBoxAverageStdDev";
            this.checkBoxAverageStdDev.Size = new System.Drawing.Size(65, 17);
            this.checkBoxAverageStdDev.TabIndex = 1;
            this.checkBoxAverageStdDev.Text = "Std Dev";
            this.checkBoxAverageStdDev.UseVisualStyleBackColor = true;
            this.checkBoxAverageStdDev.CheckedChanged += new System.EventHandler(this.OnAnyCheckBoxCheckedChanged);
            // 
            // checkBoxAverageAve
            // 
            this.checkBoxAverageAve.AutoSize = true;
            this.checkBoxAverageAve.Checked = true;
            this.checkBoxAverageAve.CheckState = System.Windows.Forms.CheckState.Checked;
            this.checkBoxAverageAve.Location = new System.Drawing.Point(13, 22);
            this.checkBoxAverageAve.Name = "checkBoxAverageAve";
            this.checkBoxAverageAve.Size = new System.Drawing.Size(66, 17);
            this.checkBoxAverageAve.TabIndex = 0;
            this.checkBoxAverageAve.Text = "Average";
            this.checkBoxAverageAve.UseVisualStyleBackColor = true;
            this.checkBoxAverageAve.CheckedChanged += new System.EventHandler(this.OnAnyCheckBoxCheckedChanged);
            // 
            // checkBoxHBIBI
            // 
            this.checkBoxHBIBI.AutoSize = true;
            this.checkBoxHBIBI.Checked = true;
            this.checkBoxHBIBI.CheckState = System.Windows.Forms.CheckState.Checked;
            this.checkBoxHBIBI.Location = new System.Drawing.Point(13, 46);
            this.checkBoxHBIBI.Name = "checkBoxHBIBI";
            this.checkBoxHBIBI.Size = new System.Drawing.Size(110, 17);
            this.checkBoxHBIBI.TabIndex = 6;
            this.checkBoxHBIBI.Text = "Inter-Beat-Interval";
            this.checkBoxHBIBI.UseVisualStyleBackColor = true;
            this.checkBoxHBIBI.CheckedChanged += new System.EventHandler(this.OnAnyCheckBoxCheckedChanged);
            // 
            // checkBoxHBFrequency
            // 
            this.checkBoxHBFrequency.AutoSize = true;
            this.checkBoxHBFrequency.Checked = true;
            this.checkBoxHBFrequency.CheckState = System.Windows.Forms.CheckState.Checked;
            this.checkBoxHBFrequency.Location = new System.Drawing.Point(13, 22);
            this.checkBoxHBFrequency.Name = "checkBoxHBFrequency";
            this.checkBoxHBFrequency.Size = new System.Drawing.Size(76, 17);
            this.checkBoxHBFrequency.TabIndex = 7;
            this.checkBoxHBFrequency.Text = "Frequency";
            this.checkBoxHBFrequency.UseVisualStyleBackColor = true;
            this.checkBoxHBFrequency.CheckedChanged += new System.EventHandler(this.OnAnyCheckBoxCheckedChanged);
            // 
            // groupBoxHeartBeat2D
            // 
            this.groupBoxHeartBeat2D.Controls.Add(this.checkBox2DActiveElectrodes);
            this.groupBoxHeartBeat2D.Controls.Add(this.checkBox2DLastEl);
            this.groupBoxHeartBeat2D.Controls.Add(this.checkBox2DFirstEl);
            this.groupBoxHeartBeat2D.Controls.Add(this.checkBox2DTimeStamps);
            this.groupBoxHeartBeat2D.Controls.Add(this.checkBox2DVelocity);
            this.groupBoxHeartBeat2D.Controls.Add(this.checkBox2DLatency);
            this.groupBoxHeartBeat2D.Location = new System.Drawing.Point(304, 6);
            this.groupBoxHeartBeat2D.Name = "groupBoxHeartBeat2D";
            this.groupBoxHeartBeat2D.Size = new System.Drawing.Size(215, 168);
            this.groupBoxHeartBeat2D.TabIndex = 3;
            this.groupBoxHeartBeat2D.TabStop = false;
            this.groupBoxHeartBeat2D.Text = "2D Heartbeat Data";
            // 
            // checkBox2DActiveElectrodes
            // 
            this.checkBox2DActiveElectrodes.AutoSize = true;
            this.checkBox2DActiveElectrodes.Checked = true;
            this.checkBox2DActiveElectrodes.CheckState = System.Windows.Forms.CheckState.Checked;
            this.checkBox2DActiveElectrodes.Location = new System.Drawing.Point(13, 70);
            this.checkBox2DActiveElectrodes.Name = "checkBox2DActiveElectrodes";
            this.checkBox2DActiveElectrodes.Size = new System.Drawing.Size(161, 17);
            this.checkBox2DActiveElectrodes.TabIndex = 5;
            this.checkBox2DActiveElectrodes.Text = "Number of Active Electrodes";
            this.checkBox2DActiveElectrodes.UseVisualStyleBackColor = true;
            this.checkBox2DActiveElectrodes.CheckedChanged += new System.EventHandler(this.OnAnyCheckBoxCheckedChanged);
            // 
            // checkBox2DLastEl
            // 
            this.checkBox2DLastEl.AutoSize = true;
            this.checkBox2DLastEl.Checked = true;
            this.checkBox2DLastEl.CheckState = System.Windows.Forms.CheckState.Checked;
            this.checkBox2DLastEl.Location = new System.Drawing.Point(13, 118);
            this.checkBox2DLastEl.Name = "checkBox2DLastEl";
            this.checkBox2DLastEl.Size = new System.Drawing.Size(94, 17);
            this.checkBox2DLastEl.TabIndex = 3;
            this.checkBox2DLastEl.Text = "Last Electrode";
            this.checkBox2DLastEl.UseVisualStyleBackColor = true;
            this.checkBox2DLastEl.CheckedChanged += new System.EventHandler(this.OnAnyCheckBoxCheckedChanged);
            // 
            // checkBox2DFirstEl
            // 
            this.checkBox2DFirstEl.AutoSize = true;
            this.checkBox2DFirstEl.Checked = true;
            this.checkBox2DFirstEl.CheckState = System.Windows.Forms.CheckState.Checked;
            this.checkBox2DFirstEl.Location = new System.Drawing.Point(13, 94);
            this.checkBox2DFirstEl.Name = "checkBox2DFirstEl";
            this.checkBox2DFirstEl.Size = new System.Drawing.Size(93, 17);
            this.checkBox2DFirstEl.TabIndex = 2;
            this.checkBox2DFirstEl.Text = "First Electrode";
            this.checkBox2DFirstEl.UseVisualStyleBackColor = true;
            this.checkBox2DFirstEl.CheckedChanged += new System.EventHandler(this.OnAnyCheckBoxCheckedChanged);
            // 
            // checkBox2DTimeStamps
            // 
            this.checkBox2DTimeStamps.AutoSize = true;
            this.checkBox2DTimeStamps.Checked = true;
            this.checkBox2DTimeStamps.CheckState = System.Windows.Forms.CheckState.Checked;
            this.checkBox2DTimeStamps.Location = new System.Drawing.Point(13, 142);
            this.checkBox2DTimeStamps.Name = "checkBox2DTimeStamps";
            this.checkBox2DTimeStamps.Size = new System.Drawing.Size(120, 17);
            this.checkBox2DTimeStamps.TabIndex = 4;
            this.checkBox2DTimeStamps.Text = "Electrode Latencies";
            this.checkBox2DTimeStamps.UseVisualStyleBackColor = true;
            this.checkBox2DTimeStamps.CheckedChanged += new System.EventHandler(this.OnAnyCheckBoxCheckedChanged);
            // 
            // checkBox2DVelocity
            // 
            this.checkBox2DVelocity.AutoSize = true;
            this.checkBox2DVelocity.Checked = true;
            this.checkBox2DVelocity.CheckState = System.Windows.Forms.CheckState.Checked;
            this.checkBox2DVelocity.Location = new System.Drawing.Point(13, 46);
            this.checkBox2DVelocity.Name = "checkBox2DVelocity";
            this.checkBox2DVelocity.Size = new System.Drawing.Size(63, 17);
            this.checkBox2DVelocity.TabIndex = 1;
            this.checkBox2DVelocity.Text = "Velocity";
            this.checkBox2DVelocity.UseVisualStyleBackColor = true;
            this.checkBox2DVelocity.CheckedChanged += new System.EventHandler(this.OnAnyCheckBoxCheckedChanged);
            // 
            // checkBox2DLatency
            // 
            this.checkBox2DLatency.AutoSize = true;
            this.checkBox2DLatency.Checked = true;
            this.checkBox2DLatency.CheckState = System.Windows.Forms.CheckState.Checked;
            this.checkBox2DLatency.Location = new System.Drawing.Point(13, 22);
            this.checkBox2DLatency.Name = "checkBox2DLatency";
            this.checkBox2DLatency.Size = new System.Drawing.Size(64, 17);
            this.checkBox2DLatency.TabIndex = 0;
            this.checkBox2DLatency.Text = "Latency";
            this.checkBox2DLatency.UseVisualStyleBackColor = true;
            this.checkBox2DLatency.CheckedChanged += new System.EventHandler(this.OnAnyCheckBoxCheckedChanged);
            // 
            // buttonExportHB2DData
            // 
            this.buttonExportHB2DData.Location = new System.Drawing.Point(317, 292);
            this.buttonExportHB2DData.Name = "buttonExportHB2DData";
            this.buttonExportHB2DData.Size = new System.Drawing.Size(192, 28);
            this.buttonExportHB2DData.TabIndex = 10;
            this.buttonExportHB2DData.Text = "Export 2D Heartbeat Data";
            this.buttonExportHB2DData.UseVisualStyleBackColor = true;
            this.buttonExportHB2DData.Click += new System.EventHandler(this.OnButtonExportHB2DDataClick);
            // 
            // groupBoxDoseResponseNaPeakRaw
            // 
            this.groupBoxDoseResponseNaPeakRaw.Controls.Add(this.checkBoxDoseResponseMaxSlope);
            this.groupBoxDoseResponseNaPeakRaw.Controls.Add(this.checkBoxDoseResponseSlope);
            this.groupBoxDoseResponseNaPeakRaw.Controls.Add(this.checkBoxDoseResponseDuration);
            this.groupBoxDoseResponseNaPeakRaw.Controls.Add(this.checkBoxDoseResponseAmplitude);
            this.groupBoxDoseResponseNaPeakRaw.Location = new System.Drawing.Point(304, 6);
            this.groupBoxDoseResponseNaPeakRaw.Name = "groupBoxDoseResponseNaPeakRaw";
            this.groupBoxDoseResponseNaPeakRaw.Size = new System.Drawing.Size(215, 120);
            this.groupBoxDoseResponseNaPeakRaw.TabIndex = 0;
            this.groupBoxDoseResponseNaPeakRaw.TabStop = false;
            this.groupBoxDoseResponseNaPeakRaw.Text = "NaPeak from Raw Data";
            // 
            // checkBoxDoseResponseMaxSlope
            // 
            this.checkBoxDoseResponseMaxSlope.AutoSize = true;
            this.checkBoxDoseResponseMaxSlope.Checked = true;
            this.checkBoxDoseResponseMaxSlope.CheckState = System.Windows.Forms.CheckState.Checked;
            this.checkBoxDoseResponseMaxSlope.Location = new System.Drawing.Point(13, 94);
            this.checkBoxDoseResponseMaxSlope.Name = "checkBoxDoseResponseMaxSlope";
            this.checkBoxDoseResponseMaxSlope.Size = new System.Drawing.Size(79, 17);
            this.checkBoxDoseResponseMaxSlope.TabIndex = 3;
            this.checkBoxDoseResponseMaxSlope.Text = "Max. Slope";
            this.checkBoxDoseResponseMaxSlope.UseVisualStyleBackColor = true;
            this.checkBoxDoseResponseMaxSlope.CheckedChanged += new System.EventHandler(this.OnAnyCheckBoxCheckedChanged);
            // 
            // checkBoxDoseResponseSlope
            // 
            this.checkBoxDoseResponseSlope.AutoSize = true;
            this.checkBoxDoseResponseSlope.Checked = true;
            this.checkBoxDoseResponseSlope.CheckState = System.Windows.Forms.CheckState.Checked;
            this.checkBoxDoseResponseSlope.Location = new System.Drawing.Point(13, 70);
            this.checkBoxDoseResponseSlope.Name = "checkBoxDoseResponseSlope";
            this.checkBoxDoseResponseSlope.Size = new System.Drawing.Size(118, 17);
            this.checkBoxDoseResponseSlope.TabIndex = 2;
            this.checkBoxDoseResponseSlope.Text = "Peak-toPeak Slope";
            this.checkBoxDoseResponseSlope.UseVisualStyleBackColor = true;
            this.checkBoxDoseResponseSlope.CheckedChanged += new System.EventHandler(this.OnAnyCheckBoxCheckedChanged);
            // 
            // checkBoxDoseResponseDuration
            // 
            this.checkBoxDoseResponseDuration.AutoSize = true;
            this.checkBoxDoseResponseDuration.Checked = true;
            this.checkBoxDoseResponseDuration.CheckState = System.Windows.Forms.CheckState.Checked;
            this.checkBoxDoseResponseDuration.Location = new System.Drawing.Point(13, 46);
            this.checkBoxDoseResponseDuration.Name = "checkBoxDoseResponseDuration";
            this.checkBoxDoseResponseDuration.Size = new System.Drawing.Size(131, 17);
            this.checkBoxDoseResponseDuration.TabIndex = 1;
            this.checkBoxDoseResponseDuration.Text = "Peak-toPeak Duration";
            this.checkBoxDoseResponseDuration.UseVisualStyleBackColor = true;
            this.checkBoxDoseResponseDuration.CheckedChanged += new System.EventHandler(this.OnAnyCheckBoxCheckedChanged);
            // 
            // checkBoxDoseResponseAmplitude
            // 
            this.checkBoxDoseResponseAmplitude.AutoSize = true;
            this.checkBoxDoseResponseAmplitude.Checked = true;
            this.checkBoxDoseResponseAmplitude.CheckState = System.Windows.Forms.CheckState.Checked;
            this.checkBoxDoseResponseAmplitude.Location = new System.Drawing.Point(13, 22);
            this.checkBoxDoseResponseAmplitude.Name = "checkBoxDoseResponseAmplitude";
            this.checkBoxDoseResponseAmplitude.Size = new System.Drawing.Size(140, 17);
            this.checkBoxDoseResponseAmplitude.TabIndex = 0;
            this.checkBoxDoseResponseAmplitude.Text = "Peak-to-Peak Amplitude";
            this.checkBoxDoseResponseAmplitude.UseVisualStyleBackColor = true;
            this.checkBoxDoseResponseAmplitude.CheckedChanged += new System.EventHandler(this.OnAnyCheckBoxCheckedChanged);
            // 
            // checkBoxDoseResponseIBI
            // 
            this.checkBoxDoseResponseIBI.AutoSize = true;
            this.checkBoxDoseResponseIBI.Checked = true;
            this.checkBoxDoseResponseIBI.CheckState = System.Windows.Forms.CheckState.Checked;
            this.checkBoxDoseResponseIBI.Location = new System.Drawing.Point(13, 22);
            this.checkBoxDoseResponseIBI.Name = "checkBoxDoseResponseIBI";
            this.checkBoxDoseResponseIBI.Size = new System.Drawing.Size(110, 17);
            this.checkBoxDoseResponseIBI.TabIndex = 4;
            this.checkBoxDoseResponseIBI.Text = "Inter-Beat-Interval";
            this.checkBoxDoseResponseIBI.UseVisualStyleBackColor = true;
            this.checkBoxDoseResponseIBI.CheckedChanged += new System.EventHandler(this.OnAnyCheckBoxCheckedChanged);
            // 
            // checkBoxDoseResponseBeatRate
            // 
            this.checkBoxDoseResponseBeatRate.AutoSize = true;
            this.checkBoxDoseResponseBeatRate.Checked = true;
            this.checkBoxDoseResponseBeatRate.CheckState = System.Windows.Forms.CheckState.Checked;
            this.checkBoxDoseResponseBeatRate.Location = new System.Drawing.Point(13, 46);
            this.checkBoxDoseResponseBeatRate.Name = "checkBoxDoseResponseBeatRate";
            this.checkBoxDoseResponseBeatRate.Size = new System.Drawing.Size(74, 17);
            this.checkBoxDoseResponseBeatRate.TabIndex = 5;
            this.checkBoxDoseResponseBeatRate.Text = "Beat Rate";
            this.checkBoxDoseResponseBeatRate.UseVisualStyleBackColor = true;
            this.checkBoxDoseResponseBeatRate.CheckedChanged += new System.EventHandler(this.OnAnyCheckBoxCheckedChanged);
            // 
            // groupBoxHeartRate
            // 
            this.groupBoxHeartRate.Controls.Add(this.checkBoxHBIBI);
            this.groupBoxHeartRate.Controls.Add(this.checkBoxHBFrequency);
            this.groupBoxHeartRate.Location = new System.Drawing.Point(304, 179);
            this.groupBoxHeartRate.Name = "groupBoxHeartRate";
            this.groupBoxHeartRate.Size = new System.Drawing.Size(215, 72);
            this.groupBoxHeartRate.TabIndex = 1;
            this.groupBoxHeartRate.TabStop = false;
            this.groupBoxHeartRate.Text = "Heart Rate";
            // 
            // groupBoxDoseResponseAverages
            // 
            this.groupBoxDoseResponseAverages.Controls.Add(this.checkBoxDoseResponseQTAmp);
            this.groupBoxDoseResponseAverages.Controls.Add(this.checkBoxDoseResponseQT);
            this.groupBoxDoseResponseAverages.Location = new System.Drawing.Point(304, 210);
            this.groupBoxDoseResponseAverages.Name = "groupBoxDoseResponseAverages";
            this.groupBoxDoseResponseAverages.Size = new System.Drawing.Size(215, 72);
            this.groupBoxDoseResponseAverages.TabIndex = 1;
            this.groupBoxDoseResponseAverages.TabStop = false;
            this.groupBoxDoseResponseAverages.Text = "QT from Averages";
            // 
            // checkBoxDoseResponseQTAmp
            // 
            this.checkBoxDoseResponseQTAmp.AutoSize = true;
            this.checkBoxDoseResponseQTAmp.Checked = true;
            this.checkBoxDoseResponseQTAmp.CheckState = System.Windows.Forms.CheckState.Checked;
            this.checkBoxDoseResponseQTAmp.Location = new System.Drawing.Point(13, 46);
            this.checkBoxDoseResponseQTAmp.Name = "checkBoxDoseResponseQTAmp";
            this.checkBoxDoseResponseQTAmp.Size = new System.Drawing.Size(142, 17);
            this.checkBoxDoseResponseQTAmp.TabIndex = 1;
            this.checkBoxDoseResponseQTAmp.Text = "Repolarization Amplitude";
            this.checkBoxDoseResponseQTAmp.UseVisualStyleBackColor = true;
            this.checkBoxDoseResponseQTAmp.CheckedChanged += new System.EventHandler(this.OnAnyCheckBoxCheckedChanged);
            // 
            // checkBoxDoseResponseQT
            // 
            this.checkBoxDoseResponseQT.AutoSize = true;
            this.checkBoxDoseResponseQT.Checked = true;
            this.checkBoxDoseResponseQT.CheckState = System.Windows.Forms.CheckState.Checked;
            this.checkBoxDoseResponseQT.Location = new System.Drawing.Point(13, 22);
            this.checkBoxDoseResponseQT.Name = "checkBoxDoseResponseQT";
            this.checkBoxDoseResponseQT.Size = new System.Drawing.Size(135, 17);
            this.checkBoxDoseResponseQT.TabIndex = 0;
            this.checkBoxDoseResponseQT.Text = "Field Potential Duration";
            this.checkBoxDoseResponseQT.UseVisualStyleBackColor = true;
            this.checkBoxDoseResponseQT.CheckedChanged += new System.EventHandler(this.OnAnyCheckBoxCheckedChanged);
            // 
            // tabControlSelectCategory
            // 
            this.tabControlSelectCategory.Controls.Add(this.tabPageHB);
            this.tabControlSelectCategory.Controls.Add(this.tabPageHB2D);
            this.tabControlSelectCategory.Controls.Add(this.tabPageAverageHB);
            this.tabControlSelectCategory.Controls.Add(this.tabPageDoseResponse);
            this.tabControlSelectCategory.Controls.Add(this.tabPageDoseResponse2D);
            this.tabControlSelectCategory.Dock = System.Windows.Forms.DockStyle.Top;
            this.tabControlSelectCategory.Location = new System.Drawing.Point(0, 0);
            this.tabControlSelectCategory.Multiline = true;
            this.tabControlSelectCategory.Name = "tabControlSelectCategory";
            this.tabControlSelectCategory.SelectedIndex = 0;
            this.tabControlSelectCategory.Size = new System.Drawing.Size(537, 357);
            this.tabControlSelectCategory.TabIndex = 9;
            this.tabControlSelectCategory.SelectedIndexChanged += new System.EventHandler(this.OnTabControlSelectCategorySelectedIndexChanged);
            // 
            // tabPageHB
            // 
            this.tabPageHB.BackColor = System.Drawing.SystemColors.Window;
            this.tabPageHB.Controls.Add(this.buttonExportHBSingle);
            this.tabPageHB.Controls.Add(this.groupBoxNaPeaks);
            this.tabPageHB.Controls.Add(this.groupBoxHeartRate);
            this.tabPageHB.Location = new System.Drawing.Point(4, 22);
            this.tabPageHB.Name = "tabPageHB";
            this.tabPageHB.Padding = new System.Windows.Forms.Padding(3);
            this.tabPageHB.Size = new System.Drawing.Size(529, 331);
            this.tabPageHB.TabIndex = 0;
            this.tabPageHB.Text = "Heartbeat";
            // 
            // buttonExportHBSingle
            // 
            this.buttonExportHBSingle.Location = new System.Drawing.Point(317, 292);
            this.buttonExportHBSingle.Name = "buttonExportHBSingle";
            this.buttonExportHBSingle.Size = new System.Drawing.Size(192, 28);
            this.buttonExportHBSingle.TabIndex = 20;
            this.buttonExportHBSingle.Text = "Export Heartbeats";
            this.buttonExportHBSingle.UseVisualStyleBackColor = true;
            this.buttonExportHBSingle.Click += new System.EventHandler(this.OnButtonExportHBClick);
            // 
            // tabPageHB2D
            // 
            this.tabPageHB2D.BackColor = System.Drawing.SystemColors.Window;
            this.tabPageHB2D.Controls.Add(this.groupBoxHeartBeat2D);
            this.tabPageHB2D.Controls.Add(this.buttonExportHB2DData);
            this.tabPageHB2D.Location = new System.Drawing.Point(4, 22);
            this.tabPageHB2D.Name = "tabPageHB2D";
            this.tabPageHB2D.Padding = new System.Windows.Forms.Padding(3);
            this.tabPageHB2D.Size = new System.Drawing.Size(529, 331);
            this.tabPageHB2D.TabIndex = 1;
            this.tabPageHB2D.Text = "Heartbeat 2D";
            // 
            // tabPageAverageHB
            // 
            this.tabPageAverageHB.BackColor = System.Drawing.SystemColors.Window;
            this.tabPageAverageHB.Controls.Add(this.buttonExportAverage);
            this.tabPageAverageHB.Controls.Add(this.groupBoxAverageHB);
            this.tabPageAverageHB.Location = new System.Drawing.Point(4, 22);
            this.tabPageAverageHB.Name = "tabPageAverageHB";
            this.tabPageAverageHB.Padding = new System.Windows.Forms.Padding(3);
            this.tabPageAverageHB.Size = new System.Drawing.Size(529, 331);
            this.tabPageAverageHB.TabIndex = 2;
            this.tabPageAverageHB.Text = "Averaged Heartbeat";
            // 
            // buttonExportAverage
            // 
            this.buttonExportAverage.Location = new System.Drawing.Point(317, 292);
            this.buttonExportAverage.Name = "buttonExportAverage";
            this.buttonExportAverage.Size = new System.Drawing.Size(192, 28);
            this.buttonExportAverage.TabIndex = 20;
            this.buttonExportAverage.Text = "Export Averaged Heartbeat Interval";
            this.buttonExportAverage.UseVisualStyleBackColor = true;
            this.buttonExportAverage.Click += new System.EventHandler(this.OnButtonExportAverageClick);
            // 
            // tabPageDoseResponse
            // 
            this.tabPageDoseResponse.BackColor = System.Drawing.SystemColors.Window;
            this.tabPageDoseResponse.Controls.Add(this.groupBox1);
            this.tabPageDoseResponse.Controls.Add(this.groupBoxDoseResponseNaPeakRaw);
            this.tabPageDoseResponse.Controls.Add(this.groupBoxDoseResponseAverages);
            this.tabPageDoseResponse.Controls.Add(this.buttonExportDoseResponse);
            this.tabPageDoseResponse.Location = new System.Drawing.Point(4, 22);
            this.tabPageDoseResponse.Name = "tabPageDoseResponse";
            this.tabPageDoseResponse.Padding = new System.Windows.Forms.Padding(3);
            this.tabPageDoseResponse.Size = new System.Drawing.Size(529, 331);
            this.tabPageDoseResponse.TabIndex = 3;
            this.tabPageDoseResponse.Text = "Dose-Response";
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.checkBoxDoseResponseIBI);
            this.groupBox1.Controls.Add(this.checkBoxDoseResponseBeatRate);
            this.groupBox1.Location = new System.Drawing.Point(304, 132);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(215, 72);
            this.groupBox1.TabIndex = 22;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "Heartbeats";
            // 
            // buttonExportDoseResponse
            // 
            this.buttonExportDoseResponse.Location = new System.Drawing.Point(317, 292);
            this.buttonExportDoseResponse.Name = "buttonExportDoseResponse";
            this.buttonExportDoseResponse.Size = new System.Drawing.Size(192, 28);
            this.buttonExportDoseResponse.TabIndex = 20;
            this.buttonExportDoseResponse.Text = "Export Dose-Response Results\r\n";
            this.buttonExportDoseResponse.UseVisualStyleBackColor = true;
            this.buttonExportDoseResponse.Click += new System.EventHandler(this.OnButtonExportDoseResponseClick);
            // 
            // tabPageDoseResponse2D
            // 
            this.tabPageDoseResponse2D.BackColor = System.Drawing.SystemColors.Window;
            this.tabPageDoseResponse2D.Controls.Add(this.groupBoxDoseRepsonse2D);
            this.tabPageDoseResponse2D.Controls.Add(this.buttonExportDoseResponse2D);
            this.tabPageDoseResponse2D.Location = new System.Drawing.Point(4, 22);
            this.tabPageDoseResponse2D.Name = "tabPageDoseResponse2D";
            this.tabPageDoseResponse2D.Size = new System.Drawing.Size(529, 331);
            this.tabPageDoseResponse2D.TabIndex = 4;
            this.tabPageDoseResponse2D.Text = "Dose-Response 2D";
            // 
            // groupBoxDoseRepsonse2D
            // 
            this.groupBoxDoseRepsonse2D.Controls.Add(this.checkBoxDoseResponse2DActiveElectrodes);
            this.groupBoxDoseRepsonse2D.Controls.Add(this.checkBoxDoseResponse2DLatency);
            this.groupBoxDoseRepsonse2D.Controls.Add(this.checkBoxDoseResponse2DVelocity);
            this.groupBoxDoseRepsonse2D.Location = new System.Drawing.Point(304, 6);
            this.groupBoxDoseRepsonse2D.Name = "groupBoxDoseRepsonse2D";
            this.groupBoxDoseRepsonse2D.Size = new System.Drawing.Size(215, 96);
            this.groupBoxDoseRepsonse2D.TabIndex = 2;
            this.groupBoxDoseRepsonse2D.TabStop = false;
            this.groupBoxDoseRepsonse2D.Text = "2D Signal Propagation";
            // 
            // checkBoxDoseResponse2DActiveElectrodes
            // 
            this.checkBoxDoseResponse2DActiveElectrodes.AutoSize = true;
            this.checkBoxDoseResponse2DActiveElectrodes.Checked = true;
            this.checkBoxDoseResponse2DActiveElectrodes.CheckState = System.Windows.Forms.CheckState.Checked;
            this.checkBoxDoseResponse2DActiveElectrodes.Location = new System.Drawing.Point(13, 70);
            this.checkBoxDoseResponse2DActiveElectrodes.Name = "checkBoxDoseResponse2DActiveElectrodes";
            this.checkBoxDoseResponse2DActiveElectrodes.Size = new System.Drawing.Size(161, 17);
            this.checkBoxDoseResponse2DActiveElectrodes.TabIndex = 2;
            this.checkBoxDoseResponse2DActiveElectrodes.Text = "Number of Active Electrodes";
            this.checkBoxDoseResponse2DActiveElectrodes.UseVisualStyleBackColor = true;
            this.checkBoxDoseResponse2DActiveElectrodes.CheckedChanged += new System.EventHandler(this.OnAnyCheckBoxCheckedChanged);
            // 
            // checkBoxDoseResponse2DLatency
            // 
            this.checkBoxDoseResponse2DLatency.AutoSize = true;
            this.checkBoxDoseResponse2DLatency.Checked = true;
            this.checkBoxDoseResponse2DLatency.CheckState = System.Windows.Forms.CheckState.Checked;
            this.checkBoxDoseResponse2DLatency.Location = new System.Drawing.Point(13, 22);
            this.checkBoxDoseResponse2DLatency.Name = "checkBoxDoseResponse2DLatency";
            this.checkBoxDoseResponse2DLatency.Size = new System.Drawing.Size(64, 17);
            this.checkBoxDoseResponse2DLatency.TabIndex = 0;
            this.checkBoxDoseResponse2DLatency.Text = "Latency";
            this.checkBoxDoseResponse2DLatency.UseVisualStyleBackColor = true;
            this.checkBoxDoseResponse2DLatency.CheckedChanged += new System.EventHandler(this.OnAnyCheckBoxCheckedChanged);
            // 
            // checkBoxDoseResponse2DVelocity
            // 
            this.checkBoxDoseResponse2DVelocity.AutoSize = true;
            this.checkBoxDoseResponse2DVelocity.Checked = true;
            this.checkBoxDoseResponse2DVelocity.CheckState = System.Windows.Forms.CheckState.Checked;
            this.checkBoxDoseResponse2DVelocity.Location = new System.Drawing.Point(13, 46);
            this.checkBoxDoseResponse2DVelocity.Name = "checkBoxDoseResponse2DVelocity";
            this.checkBoxDoseResponse2DVelocity.Size = new System.Drawing.Size(63, 17);
            this.checkBoxDoseResponse2DVelocity.TabIndex = 1;
            this.checkBoxDoseResponse2DVelocity.Text = "Velocity";
            this.checkBoxDoseResponse2DVelocity.UseVisualStyleBackColor = true;
            this.checkBoxDoseResponse2DVelocity.CheckedChanged += new System.EventHandler(this.OnAnyCheckBoxCheckedChanged);
            // 
            // buttonExportDoseResponse2D
            // 
            this.buttonExportDoseResponse2D.Location = new System.Drawing.Point(317, 292);
            this.buttonExportDoseResponse2D.Name = "buttonExportDoseResponse2D";
            this.buttonExportDoseResponse2D.Size = new System.Drawing.Size(192, 28);
            this.buttonExportDoseResponse2D.TabIndex = 21;
            this.buttonExportDoseResponse2D.Text = "Export 2D Dose-Response Results\r\n";
            this.buttonExportDoseResponse2D.UseVisualStyleBackColor = true;
            this.buttonExportDoseResponse2D.Click += new System.EventHandler(this.OnButtonExportDoseResponse2DClick);
            // 
            // panelMEA
            // 
            this.panelMEA.BackColor = System.Drawing.Color.Transparent;
            this.panelMEA.Location = new System.Drawing.Point(4, 58);
            this.panelMEA.Name = "panelMEA";
            this.panelMEA.Size = new System.Drawing.Size(295, 295);
            this.panelMEA.TabIndex = 17;
            // 
            // buttonClose
            // 
            this.buttonClose.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.buttonClose.Location = new System.Drawing.Point(231, 379);
            this.buttonClose.Name = "buttonClose";
            this.buttonClose.Size = new System.Drawing.Size(75, 23);
            this.buttonClose.TabIndex = 20;
            this.buttonClose.Text = "Close";
            this.buttonClose.UseVisualStyleBackColor = true;
            this.buttonClose.Click += new System.EventHandler(this.OnButtonCloseClick);
            // 
            // labelSelectRecording
            // 
            this.labelSelectRecording.AutoSize = true;
            this.labelSelectRecording.Location = new System.Drawing.Point(11, 37);
            this.labelSelectRecording.Name = "labelSelectRecording";
            this.labelSelectRecording.Size = new System.Drawing.Size(92, 13);
            this.labelSelectRecording.TabIndex = 19;
            this.labelSelectRecording.Text = "Select Recording:";
            // 
            // comboBoxRecording
            // 
            this.comboBoxRecording.FormattingEnabled = true;
            this.comboBoxRecording.Location = new System.Drawing.Point(107, 34);
            this.comboBoxRecording.Name = "comboBoxRecording";
            this.comboBoxRecording.Size = new System.Drawing.Size(192, 21);
            this.comboBoxRecording.TabIndex = 18;
            this.comboBoxRecording.SelectedIndexChanged += new System.EventHandler(this.OnComboBoxRecordingSelectedIndexChanged);
            // 
            // DlgResultExport
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoSize = true;
            this.ClientSize = new System.Drawing.Size(537, 412);
            this.Controls.Add(this.labelSelectRecording);
            this.Controls.Add(this.panelMEA);
            this.Controls.Add(this.comboBoxRecording);
            this.Controls.Add(this.tabControlSelectCategory);
            this.Controls.Add(this.buttonClose);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "DlgResultExport";
            this.Text = "Result Export";
            this.groupBoxNaPeaks.ResumeLayout(false);
            this.groupBoxNaPeaks.PerformLayout();
            this.groupBoxAverageHB.ResumeLayout(false);
            this.groupBoxAverageHB.PerformLayout();
            this.groupBoxHeartBeat2D.ResumeLayout(false);
            this.groupBoxHeartBeat2D.PerformLayout();
            this.groupBoxDoseResponseNaPeakRaw.ResumeLayout(false);
            this.groupBoxDoseResponseNaPeakRaw.PerformLayout();
            this.groupBoxHeartRate.ResumeLayout(false);
            this.groupBoxHeartRate.PerformLayout();
            this.groupBoxDoseResponseAverages.ResumeLayout(false);
            this.groupBoxDoseResponseAverages.PerformLayout();
            this.tabControlSelectCategory.ResumeLayout(false);
            this.tabPageHB.ResumeLayout(false);
            this.tabPageHB2D.ResumeLayout(false);
            this.tabPageAverageHB.ResumeLayout(false);
            this.tabPageDoseResponse.ResumeLayout(false);
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.tabPageDoseResponse2D.ResumeLayout(false);
            this.groupBoxDoseRepsonse2D.ResumeLayout(false);
            this.groupBoxDoseRepsonse2D.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        /// <summary>
        /// Declared here but instantiated in the constructor, outside designer-generated code.
        /// </summary>
        private System.Windows.Forms.SaveFileDialog dlgSaveFile;
        /// <summary>
        /// Holds the heartbeat tab's peak measures. Every measure check box starts checked, so
        /// export buttons are enabled as soon as recordings exist.
        /// </summary>
        private System.Windows.Forms.GroupBox groupBoxNaPeaks;
        private System.Windows.Forms.CheckBox checkBoxHBSlope;
        private System.Windows.Forms.CheckBox checkBoxHBDuration;
        private System.Windows.Forms.CheckBox checkBoxHBMaxSlope;
        private System.Windows.Forms.CheckBox checkBoxHBMin;
        private System.Windows.Forms.CheckBox checkBoxHBMax;
        private System.Windows.Forms.GroupBox groupBoxAverageHB;
        private System.Windows.Forms.CheckBox checkBoxAverageStdDev;
        private System.Windows.Forms.CheckBox checkBoxAverageAve;
        private System.Windows.Forms.CheckBox checkBoxHBFrequency;
        private System.Windows.Forms.CheckBox checkBoxHBIBI;
        private System.Windows.Forms.GroupBox groupBoxHeartBeat2D;
        private System.Windows.Forms.CheckBox checkBox2DVelocity;
        private System.Windows.Forms.CheckBox checkBox2DLatency;
        private System.Windows.Forms.GroupBox groupBoxDoseResponseNaPeakRaw;
        private System.Windows.Forms.CheckBox checkBoxDoseResponseDuration;
        private System.Windows.Forms.CheckBox checkBoxDoseResponseAmplitude;
        private System.Windows.Forms.CheckBox checkBoxHBAmplitude;
        private System.Windows.Forms.CheckBox checkBoxDoseResponseMaxSlope;
        private System.Windows.Forms.CheckBox checkBoxDoseResponseSlope;
        private System.Windows.Forms.GroupBox groupBoxHeartRate;
        private System.Windows.Forms.CheckBox checkBoxDoseResponseBeatRate;
        private System.Windows.Forms.CheckBox checkBoxDoseResponseIBI;
        private System.Windows.Forms.GroupBox groupBoxDoseResponseAverages;
        private System.Windows.Forms.CheckBox checkBoxDoseResponseQTAmp;
        private System.Windows.Forms.CheckBox checkBoxDoseResponseQT;
        /// <summary>
        /// Page order defines the SelectedIndex values switched on in
        /// OnTabControlSelectCategorySelectedIndexChanged.
        /// </summary>
        private System.Windows.Forms.TabControl tabControlSelectCategory;
        private System.Windows.Forms.TabPage tabPageHB;
        private System.Windows.Forms.TabPage tabPageHB2D;
        private System.Windows.Forms.TabPage tabPageAverageHB;
        private System.Windows.Forms.TabPage tabPageDoseResponse;
        private System.Windows.Forms.Button buttonExportDoseResponse;
        private System.Windows.Forms.Button buttonClose;
        private System.Windows.Forms.Button buttonExportHB2DData;
        private System.Windows.Forms.Button buttonExportHBSingle;
        private System.Windows.Forms.Button buttonExportAverage;
        private System.Windows.Forms.Label labelSelectRecording;
        private System.Windows.Forms.Panel panelMEA;
        private System.Windows.Forms.ComboBox comboBoxRecording;
        private System.Windows.Forms.CheckBox checkBox2DTimeStamps;
        private System.Windows.Forms.CheckBox checkBox2DFirstEl;
        private System.Windows.Forms.CheckBox checkBox2DLastEl;
        private System.Windows.Forms.GroupBox groupBoxDoseRepsonse2D;
        private System.Windows.Forms.CheckBox checkBoxDoseResponse2DLatency;
        private System.Windows.Forms.CheckBox checkBoxDoseResponse2DVelocity;
        private System.Windows.Forms.Button buttonExportDoseResponse2D;
        /// <summary>
        /// Holds the dose-response inter-beat-interval and beat-rate options. Enable ORs them with
        /// the other dose-response boxes.
        /// </summary>
        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.TabPage tabPageDoseResponse2D;
        private System.Windows.Forms.CheckBox checkBox2DActiveElectrodes;
        private System.Windows.Forms.CheckBox checkBoxDoseResponse2DActiveElectrodes;
    }
}
