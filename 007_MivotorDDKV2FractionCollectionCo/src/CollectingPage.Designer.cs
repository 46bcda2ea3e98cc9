using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor.Components;
using Mivotor.DDK.V2.FractionCollection.Components.Properties;
using PropertyStepCheckBox = Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor.Components.PropertyStepCheckBox;
using PropertyStepTextBox = Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor.Components.PropertyStepTextBox;

namespace Mivotor.DDK.V2.FractionCollection.Components
{
    partial class CollectingPage
    {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private IContainer components;
        private SeparatorLine m_SeparatorLineCollectingPump;
        private Panel m_PanelCollectingPump;
        private Label m_LabelPumpDevice;
        private ComboBox m_comboBoxPumpDevice;
        private CheckBox m_CheckBoxSyncWithPumpDummy;
        private SeparatorLine m_SeparatorLineCollectingDeviceParameters;
        private Panel m_PanelCollectingDeviceParameters;
        private Label m_LabelTubeMaxVolume;
        private PropertyStepTextBox m_TextBoxTubeMaxVolume;
        private Label m_RangeLabelTubeMaxVolume;
        private Label m_LabelMaxTubesPerFraction;
        private PropertyStepTextBox m_TextBoxMaxTubesPerFraction;
        private Label m_RangeLabelMaxTubesPerFraction;
        private Label m_LabelTotalNumberInstalled;
        private PropertyStepTextBox m_TextBoxTotalNumberInstalled;
        private Label m_RangeLabelTotalNumberInstalled;
        private Label m_LabelTubeChangeDuration;
        private PropertyStepTextBox m_TextBoxTubeChangeDuration;
        private PropertyRangeLabel m_RangeLabelTubeChangeDuration;
        private PropertyStepCheckBox m_TubeWrappingCheckBox;
        private CheckBox m_PerformFractionPoolingCheckBox;
        private SeparatorLine m_SeparatorLineDelay;
        private Panel m_PanelDelay;
        private TextBox m_TextBoxDelayVolumeSimulation;
        private TextBox m_TextBoxDelayTimeSimulation;
        private RadioButton m_RadioButtonDelayTime;
        private PropertyStepTextBox m_TextBoxDelayTime;
        private PropertyRangeLabel m_RangeLabelDelayTime;
        private RadioButton m_RadioButtonDelayVolume;
        private PropertyStepTextBox m_TextBoxDelayVolume;
        private PropertyRangeLabel m_RangeLabelDelayVolume;

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            var resources = new ComponentResourceManager(typeof(CollectingPage));
            m_SeparatorLineCollectingPump = new SeparatorLine();
            m_PanelCollectingPump = new Panel();
            m_LabelPumpDevice = new Label();
            m_comboBoxPumpDevice = new ComboBox();
            m_CheckBoxSyncWithPumpDummy = new CheckBox();
            m_SeparatorLineCollectingDeviceParameters = new SeparatorLine();
            m_PanelCollectingDeviceParameters = new Panel();
            m_LabelTubeMaxVolume = new Label();
            m_TextBoxTubeMaxVolume = new PropertyStepTextBox();
            m_RangeLabelTubeMaxVolume = new Label();
            m_LabelMaxTubesPerFraction = new Label();
            m_TextBoxMaxTubesPerFraction = new PropertyStepTextBox();
            m_RangeLabelMaxTubesPerFraction = new Label();
            m_LabelTotalNumberInstalled = new Label();
            m_TextBoxTotalNumberInstalled = new PropertyStepTextBox();
            m_RangeLabelTotalNumberInstalled = new Label();
            m_LabelTubeChangeDuration = new Label();
            m_TextBoxTubeChangeDuration = new PropertyStepTextBox();
            m_RangeLabelTubeChangeDuration = new PropertyRangeLabel();
            m_TubeWrappingCheckBox = new PropertyStepCheckBox();
            m_PerformFractionPoolingCheckBox = new CheckBox();
            m_SeparatorLineDelay = new SeparatorLine();
            m_PanelDelay = new Panel();
            m_TextBoxDelayVolumeSimulation = new TextBox();
            m_TextBoxDelayTimeSimulation = new TextBox();
            m_RadioButtonDelayTime = new RadioButton();
            m_TextBoxDelayTime = new PropertyStepTextBox();
            m_RangeLabelDelayTime = new PropertyRangeLabel();
            m_RadioButtonDelayVolume = new RadioButton();
            m_TextBoxDelayVolume = new PropertyStepTextBox();
            m_RangeLabelDelayVolume = new PropertyRangeLabel();
            ((ISupportInitialize)(splitContainer)).BeginInit();
            splitContainer.Panel1.SuspendLayout();
            splitContainer.Panel2.SuspendLayout();
            splitContainer.SuspendLayout();
            ((ISupportInitialize)(groupBar)).BeginInit();
            m_PanelCollectingPump.SuspendLayout();
            m_PanelCollectingDeviceParameters.SuspendLayout();
            m_PanelDelay.SuspendLayout();
            SuspendLayout();
            // 
            // splitContainer.Panel1
            // 
            resources.ApplyResources(splitContainer.Panel1, "splitContainer.Panel1");
            splitContainer.Panel1.BackgroundColor = new Syncfusion.Drawing.BrushInfo();
            splitContainer.Panel1.Controls.Add(m_SeparatorLineCollectingPump);
            splitContainer.Panel1.Controls.Add(m_PanelCollectingPump);
            splitContainer.Panel1.Controls.Add(m_SeparatorLineCollectingDeviceParameters);
            splitContainer.Panel1.Controls.Add(m_PanelCollectingDeviceParameters);
            splitContainer.Panel1.Controls.Add(m_SeparatorLineDelay);
            splitContainer.Panel1.Controls.Add(m_PanelDelay);
            // 
            // groupBar
            // 
            groupBar.ExpandedWidth = 243;
            // 
            // m_SeparatorLineCollectingPump
            // 
            m_SeparatorLineCollectingPump.BackColor = Color.Transparent;
            m_SeparatorLineCollectingPump.ForeColor = SystemColors.Desktop;
            m_SeparatorLineCollectingPump.LineColor = SystemColors.ControlDark;
            resources.ApplyResources(m_SeparatorLineCollectingPump, "m_SeparatorLineCollectingPump");
            m_SeparatorLineCollectingPump.Name = "m_SeparatorLineCollectingPump";
            m_SeparatorLineCollectingPump.TabStop = false;
            // 
            // m_PanelCollectingPump
            // 
            m_PanelCollectingPump.Controls.Add(m_LabelPumpDevice);
            m_PanelCollectingPump.Controls.Add(m_comboBoxPumpDevice);
            m_PanelCollectingPump.Controls.Add(m_CheckBoxSyncWithPumpDummy);
            resources.ApplyResources(m_PanelCollectingPump, "m_PanelCollectingPump");
            m_PanelCollectingPump.Name = "m_PanelCollectingPump";
            // 
            // m_LabelPumpDevice
            // 
            resources.ApplyResources(m_LabelPumpDevice, "m_LabelPumpDevice");
            m_LabelPumpDevice.Name = "m_LabelPumpDevice";
            // 
            // m_comboBoxPumpDevice
            // 
            m_comboBoxPumpDevice.FormattingEnabled = true;
            resources.ApplyResources(m_comboBoxPumpDevice, "m_comboBoxPumpDevice");
            m_comboBoxPumpDevice.Name = "m_comboBoxPumpDevice";
            // 
            // m_CheckBoxSyncWithPumpDummy
            // 
            resources.ApplyResources(m_CheckBoxSyncWithPumpDummy, "m_CheckBoxSyncWithPumpDummy");
            m_CheckBoxSyncWithPumpDummy.Name = "m_CheckBoxSyncWithPumpDummy";
            m_CheckBoxSyncWithPumpDummy.UseVisualStyleBackColor = true;
            // 
            // m_SeparatorLineCollectingDeviceParameters
            // 
            m_SeparatorLineCollectingDeviceParameters.BackColor = Color.Transparent;
            m_SeparatorLineCollectingDeviceParameters.ForeColor = SystemColors.Desktop;
            m_SeparatorLineCollectingDeviceParameters.LineColor = SystemColors.ControlDark;
            resources.ApplyResources(m_SeparatorLineCollectingDeviceParameters, "m_SeparatorLineCollectingDeviceParameters");
            m_SeparatorLineCollectingDeviceParameters.Name = "m_SeparatorLineCollectingDeviceParameters";
            m_SeparatorLineCollectingDeviceParameters.TabStop = false;
            // 
            // m_PanelCollectingDeviceParameters
            // 
            m_PanelCollectingDeviceParameters.Controls.Add(m_LabelTubeMaxVolume);
            m_PanelCollectingDeviceParameters.Controls.Add(m_TextBoxTubeMaxVolume);
            m_PanelCollectingDeviceParameters.Controls.Add(m_RangeLabelTubeMaxVolume);
            m_PanelCollectingDeviceParameters.Controls.Add(m_LabelMaxTubesPerFraction);
            m_PanelCollectingDeviceParameters.Controls.Add(m_TextBoxMaxTubesPerFraction);
            m_PanelCollectingDeviceParameters.Controls.Add(m_RangeLabelMaxTubesPerFraction);
            m_PanelCollectingDeviceParameters.Controls.Add(m_LabelTotalNumberInstalled);
            m_PanelCollectingDeviceParameters.Controls.Add(m_TextBoxTotalNumberInstalled);
            m_PanelCollectingDeviceParameters.Controls.Add(m_RangeLabelTotalNumberInstalled);
            m_PanelCollectingDeviceParameters.Controls.Add(m_LabelTubeChangeDuration);
            m_PanelCollectingDeviceParameters.Controls.Add(m_TextBoxTubeChangeDuration);
            m_PanelCollectingDeviceParameters.Controls.Add(m_RangeLabelTubeChangeDuration);
            m_PanelCollectingDeviceParameters.Controls.Add(m_TubeWrappingCheckBox);
            m_PanelCollectingDeviceParameters.Controls.Add(m_PerformFractionPoolingCheckBox);
            resources.ApplyResources(m_PanelCollectingDeviceParameters, "m_PanelCollectingDeviceParameters");
            m_PanelCollectingDeviceParameters.Name = "m_PanelCollectingDeviceParameters";
            // 
            // m_LabelTubeMaxVolume
            // 
            resources.ApplyResources(m_LabelTubeMaxVolume, "m_LabelTubeMaxVolume");
            m_LabelTubeMaxVolume.Name = "m_LabelTubeMaxVolume";
            // 
            // m_TextBoxTubeMaxVolume
            // 
            resources.ApplyResources(m_TextBoxTubeMaxVolume, "m_TextBoxTubeMaxVolume");
            m_TextBoxTubeMaxVolume.Name = "m_TextBoxTubeMaxVolume";
            m_TextBoxTubeMaxVolume.SymbolPath = "TubeMaxVolume";
            // 
            // m_RangeLabelTubeMaxVolume
            // 
            resources.ApplyResources(m_RangeLabelTubeMaxVolume, "m_RangeLabelTubeMaxVolume");
            m_RangeLabelTubeMaxVolume.Name = "m_RangeLabelTubeMaxVolume";
            // 
            // m_LabelMaxTubesPerFraction
            // 
            resources.ApplyResources(m_LabelMaxTubesPerFraction, "m_LabelMaxTubesPerFraction");
            m_LabelMaxTubesPerFraction.Name = "m_LabelMaxTubesPerFraction";
            // 
            // m_TextBoxMaxTubesPerFraction
            // 
            resources.ApplyResources(m_TextBoxMaxTubesPerFraction, "m_TextBoxMaxTubesPerFraction");
            m_TextBoxMaxTubesPerFraction.Name = "m_TextBoxMaxTubesPerFraction";
            m_TextBoxMaxTubesPerFraction.SymbolPath = "MaxTubesPerFraction";
            // 
            // m_RangeLabelMaxTubesPerFraction
            // 
            resources.ApplyResources(m_RangeLabelMaxTubesPerFraction, "m_RangeLabelMaxTubesPerFraction");
            m_RangeLabelMaxTubesPerFraction.Name = "m_RangeLabelMaxTubesPerFraction";
            // 
            // m_LabelTotalNumberInstalled
            // 
            resources.ApplyResources(m_LabelTotalNumberInstalled, "m_LabelTotalNumberInstalled");
            m_LabelTotalNumberInstalled.Name = "m_LabelTotalNumberInstalled";
            // 
            // m_TextBoxTotalNumberInstalled
            // 
            resources.ApplyResources(m_TextBoxTotalNumberInstalled, "m_TextBoxTotalNumberInstalled");
            m_TextBoxTotalNumberInstalled.Name = "m_TextBoxTotalNumberInstalled";
            m_TextBoxTotalNumberInstalled.SymbolPath = "TotalNumberInstalled";
            // 
            // m_RangeLabelTotalNumberInstalled
            // 
            resources.ApplyResources(m_RangeLabelTotalNumberInstalled, "m_RangeLabelTotalNumberInstalled");
            m_RangeLabelTotalNumberInstalled.Name = "m_RangeLabelTotalNumberInstalled";
            // 
            // m_LabelTubeChangeDuration
            // 
            resources.ApplyResources(m_LabelTubeChangeDuration, "m_LabelTubeChangeDuration");
            m_LabelTubeChangeDuration.Name = "m_LabelTubeChangeDuration";
            // 
            // m_TextBoxTubeChangeDuration
            // 
            resources.ApplyResources(m_TextBoxTubeChangeDuration, "m_TextBoxTubeChangeDuration");
            m_TextBoxTubeChangeDuration.Name = "m_TextBoxTubeChangeDuration";
            m_TextBoxTubeChangeDuration.SymbolPath = "TubeChangeDuration";
            // 
            // m_RangeLabelTubeChangeDuration
            // 
            resources.ApplyResources(m_RangeLabelTubeChangeDuration, "m_RangeLabelTubeChangeDuration");
            m_RangeLabelTubeChangeDuration.Name = "m_RangeLabelTubeChangeDuration";
            m_RangeLabelTubeChangeDuration.SymbolPath = "TubeChangeDuration";
            // 
            // m_TubeWrappingCheckBox
            // 
            resources.ApplyResources(m_TubeWrappingCheckBox, "m_TubeWrappingCheckBox");
            m_TubeWrappingCheckBox.Name = "m_TubeWrappingCheckBox";
            m_TubeWrappingCheckBox.SymbolPath = "TubeWrapping";
            m_TubeWrappingCheckBox.UseVisualStyleBackColor = true;
            // 
            // m_PerformFractionPoolingCheckBox
            // 
            resources.ApplyResources(m_PerformFractionPoolingCheckBox, "m_PerformFractionPoolingCheckBox");
            m_PerformFractionPoolingCheckBox.Name = "m_PerformFractionPoolingCheckBox";
            m_PerformFractionPoolingCheckBox.UseVisualStyleBackColor = true;
            m_PerformFractionPoolingCheckBox.CheckedChanged += PerformFractionPoolingCheckBox_CheckedChanged;
            // 
            // m_SeparatorLineDelay
            // 
            m_SeparatorLineDelay.BackColor = Color.Transparent;
            m_SeparatorLineDelay.ForeColor = SystemColors.Desktop;
            m_SeparatorLineDelay.LineColor = SystemColors.ControlDark;
            resources.ApplyResources(m_SeparatorLineDelay, "m_SeparatorLineDelay");
            m_SeparatorLineDelay.Name = "m_SeparatorLineDelay";
            m_SeparatorLineDelay.TabStop = false;
            // 
            // m_PanelDelay
            // 
            m_PanelDelay.Controls.Add(m_TextBoxDelayVolumeSimulation);
            m_PanelDelay.Controls.Add(m_TextBoxDelayTimeSimulation);
            m_PanelDelay.Controls.Add(m_RadioButtonDelayTime);
            m_PanelDelay.Controls.Add(m_TextBoxDelayTime);
            m_PanelDelay.Controls.Add(m_RangeLabelDelayTime);
            m_PanelDelay.Controls.Add(m_RadioButtonDelayVolume);
            m_PanelDelay.Controls.Add(m_TextBoxDelayVolume);
            m_PanelDelay.Controls.Add(m_RangeLabelDelayVolume);
            resources.ApplyResources(m_PanelDelay, "m_PanelDelay");
            m_PanelDelay.Name = "m_PanelDelay";
            // 
            // m_TextBoxDelayVolumeSimulation
            // 
            resources.ApplyResources(m_TextBoxDelayVolumeSimulation, "m_TextBoxDelayVolumeSimulation");
            m_TextBoxDelayVolumeSimulation.Name = "m_TextBoxDelayVolumeSimulation";
            // 
            // m_TextBoxDelayTimeSimulation
            // 
            resources.ApplyResources(m_TextBoxDelayTimeSimulation, "m_TextBoxDelayTimeSimulation");
            m_TextBoxDelayTimeSimulation.Name = "m_TextBoxDelayTimeSimulation";
            // 
            // m_RadioButtonDelayTime
            // 
            resources.ApplyResources(m_RadioButtonDelayTime, "m_RadioButtonDelayTime");
            m_RadioButtonDelayTime.Name = "m_RadioButtonDelayTime";
            m_RadioButtonDelayTime.TabStop = true;
            m_RadioButtonDelayTime.UseVisualStyleBackColor = true;
            m_RadioButtonDelayTime.CheckedChanged += RadioButtonDelayTime_CheckedChanged;
            // 
            // m_TextBoxDelayTime
            // 
            resources.ApplyResources(m_TextBoxDelayTime, "m_TextBoxDelayTime");
            m_TextBoxDelayTime.Name = "m_TextBoxDelayTime";
            m_TextBoxDelayTime.SymbolPath = "DelayTime";
            m_TextBoxDelayTime.TextChanged += TextBoxDelayTimeOrVolume_TextChanged;
            // 
            // m_RangeLabelDelayTime
            // 
            resources.ApplyResources(m_RangeLabelDelayTime, "m_RangeLabelDelayTime");
            m_RangeLabelDelayTime.Name = "m_RangeLabelDelayTime";
            m_RangeLabelDelayTime.SymbolPath = "DelayTime";
            // 
            // m_RadioButtonDelayVolume
            // 
            resources.ApplyResources(m_RadioButtonDelayVolume, "m_RadioButtonDelayVolume");
            m_RadioButtonDelayVolume.Name = "m_RadioButtonDelayVolume";
            m_RadioButtonDelayVolume.TabStop = true;
            m_RadioButtonDelayVolume.UseVisualStyleBackColor = true;
            m_RadioButtonDelayVolume.CheckedChanged += RadioButtonDelayVolume_CheckedChanged;
            // 
            // m_TextBoxDelayVolume
            // 
            resources.ApplyResources(m_TextBoxDelayVolume, "m_TextBoxDelayVolume");
            m_TextBoxDelayVolume.Name = "m_TextBoxDelayVolume";
            m_TextBoxDelayVolume.SymbolPath = DelayVolume;
            m_TextBoxDelayVolume.TextChanged += TextBoxDelayTimeOrVolume_TextChanged;
            // 
            // m_RangeLabelDelayVolume
            // 
            resources.ApplyResources(m_RangeLabelDelayVolume, "m_RangeLabelDelayVolume");
            m_RangeLabelDelayVolume.Name = "m_RangeLabelDelayVolume";
            m_RangeLabelDelayVolume.SymbolPath = DelayVolume;
            // 
            // CollectingPage
            // 
            resources.ApplyResources(this, "$this");
            AutoScaleMode = AutoScaleMode.Font;
            Name = "CollectingPage";
            splitContainer.Panel1.ResumeLayout(false);
            splitContainer.Panel2.ResumeLayout(false);
            ((ISupportInitialize)(splitContainer)).EndInit();
            splitContainer.ResumeLayout(false);
            ((ISupportInitialize)(groupBar)).EndInit();
            m_PanelCollectingPump.ResumeLayout(false);
            m_PanelCollectingPump.PerformLayout();
            m_PanelCollectingDeviceParameters.ResumeLayout(false);
            m_PanelCollectingDeviceParameters.PerformLayout();
            m_PanelDelay.ResumeLayout(false);
            m_PanelDelay.PerformLayout();
            ResumeLayout(false);
        }

        #endregion
    }
}
