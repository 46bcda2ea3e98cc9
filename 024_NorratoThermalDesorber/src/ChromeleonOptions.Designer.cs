namespace Norrato.ThermalDesorber
{
    partial class ChromeleonOptions
    {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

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
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ChromeleonOptions));
            this.checkBoxEnableLogging = new System.Windows.Forms.CheckBox();
            this.label1 = new System.Windows.Forms.Label();
            this.textBoxDeviceName = new System.Windows.Forms.TextBox();
            this.labelPressureUnit = new System.Windows.Forms.Label();
            this.comboBoxPressureUnit = new System.Windows.Forms.ComboBox();
            this.labelLoadTemperature = new System.Windows.Forms.Label();
            this.labelUnloadTemperature = new System.Windows.Forms.Label();
            this.numericUpDownLoadTemperature = new System.Windows.Forms.NumericUpDown();
            this.numericUpDownUnloadTemperature = new System.Windows.Forms.NumericUpDown();
            this.labelRangeLoadTemp = new System.Windows.Forms.Label();
            this.labelRangeUnloadTemp = new System.Windows.Forms.Label();
            this.groupBoxChromeleonOptions = new System.Windows.Forms.GroupBox();
            this.groupBoxLoadTemperature = new System.Windows.Forms.GroupBox();
            this.errorProvider1 = new System.Windows.Forms.ErrorProvider(this.components);
            this.groupBoxDebugOptions = new System.Windows.Forms.GroupBox();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownLoadTemperature)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownUnloadTemperature)).BeginInit();
            this.groupBoxChromeleonOptions.SuspendLayout();
            this.groupBoxLoadTemperature.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.errorProvider1)).BeginInit();
            this.groupBoxDebugOptions.SuspendLayout();
            this.SuspendLayout();
            // 
            // checkBoxEnableLogging
            // 
            resources.ApplyResources(this.checkBoxEnableLogging, "checkBoxEnableLogging");
            this.checkBoxEnableLogging.Name = "checkBoxEnableLogging";
            this.checkBoxEnableLogging.UseVisualStyleBackColor = true;
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // textBoxDeviceName
            // 
            resources.ApplyResources(this.textBoxDeviceName, "textBoxDeviceName");
            this.textBoxDeviceName.Name = "textBoxDeviceName";
            // 
            // labelPressureUnit
            // 
            resources.ApplyResources(this.labelPressureUnit, "labelPressureUnit");
            this.labelPressureUnit.Name = "labelPressureUnit";
            // 
            // comboBoxPressureUnit
            // 
            this.comboBoxPressureUnit.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxPressureUnit.FormattingEnabled = true;
            resources.ApplyResources(this.comboBoxPressureUnit, "comboBoxPressureUnit");
            this.comboBoxPressureUnit.Name = "comboBoxPressureUnit";
            // 
            // labelLoadTemperature
            // 
            resources.ApplyResources(this.labelLoadTemperature, "labelLoadTemperature");
            this.labelLoadTemperature.Name = "labelLoadTemperature";
            // 
            // labelUnloadTemperature
            // 
            resources.ApplyResources(this.labelUnloadTemperature, "labelUnloadTemperature");
            this.labelUnloadTemperature.Name = "labelUnloadTemperature";
            // 
            // numericUpDownLoadTemperature
            // 
            resources.ApplyResources(this.numericUpDownLoadTemperature, "numericUpDownLoadTemperature");
            this.numericUpDownLoadTemperature.Name = "numericUpDownLoadTemperature";
            // 
            // numericUpDownUnloadTemperature
            // 
            resources.ApplyResources(this.numericUpDownUnloadTemperature, "numericUpDownUnloadTemperature");
            this.numericUpDownUnloadTemperature.Name = "numericUpDownUnloadTemperature";
            // 
            // labelRangeLoadTemp
            // 
            resources.ApplyResources(this.labelRangeLoadTemp, "labelRangeLoadTemp");
            this.labelRangeLoadTemp.Name = "labelRangeLoadTemp";
            // 
            // labelRangeUnloadTemp
            // 
            resources.ApplyResources(this.labelRangeUnloadTemp, "labelRangeUnloadTemp");
            this.labelRangeUnloadTemp.Name = "labelRangeUnloadTemp";
            // 
            // groupBoxChromeleonOptions
            // 
            resources.ApplyResources(this.groupBoxChromeleonOptions, "groupBoxChromeleonOptions");
            this.groupBoxChromeleonOptions.Controls.Add(this.comboBoxPressureUnit);
            this.groupBoxChromeleonOptions.Controls.Add(this.textBoxDeviceName);
            this.groupBoxChromeleonOptions.Controls.Add(this.label1);
            this.groupBoxChromeleonOptions.Controls.Add(this.labelPressureUnit);
            this.groupBoxChromeleonOptions.Name = "groupBoxChromeleonOptions";
            this.groupBoxChromeleonOptions.TabStop = false;
            // 
            // groupBoxLoadTemperature
            // 
            resources.ApplyResources(this.groupBoxLoadTemperature, "groupBoxLoadTemperature");
            this.groupBoxLoadTemperature.Controls.Add(this.labelLoadTemperature);
            this.groupBoxLoadTemperature.Controls.Add(this.numericUpDownLoadTemperature);
            this.groupBoxLoadTemperature.Controls.Add(this.labelRangeUnloadTemp);
            this.groupBoxLoadTemperature.Controls.Add(this.labelRangeLoadTemp);
            this.groupBoxLoadTemperature.Controls.Add(this.numericUpDownUnloadTemperature);
            this.groupBoxLoadTemperature.Controls.Add(this.labelUnloadTemperature);
            this.groupBoxLoadTemperature.Name = "groupBoxLoadTemperature";
            this.groupBoxLoadTemperature.TabStop = false;
            // 
            // errorProvider1
            // 
            this.errorProvider1.ContainerControl = this;
            // 
            // groupBoxDebugOptions
            // 
            this.groupBoxDebugOptions.Controls.Add(this.checkBoxEnableLogging);
            resources.ApplyResources(this.groupBoxDebugOptions, "groupBoxDebugOptions");
            this.groupBoxDebugOptions.Name = "groupBoxDebugOptions";
            this.groupBoxDebugOptions.TabStop = false;
            // 
            // ChromeleonOptions
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.groupBoxDebugOptions);
            this.Controls.Add(this.groupBoxLoadTemperature);
            this.Controls.Add(this.groupBoxChromeleonOptions);
            this.Name = "ChromeleonOptions";
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownLoadTemperature)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownUnloadTemperature)).EndInit();
            this.groupBoxChromeleonOptions.ResumeLayout(false);
            this.groupBoxChromeleonOptions.PerformLayout();
            this.groupBoxLoadTemperature.ResumeLayout(false);
            this.groupBoxLoadTemperature.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.errorProvider1)).EndInit();
            this.groupBoxDebugOptions.ResumeLayout(false);
            this.groupBoxDebugOptions.PerformLayout();
            this.ResumeLayout(false);
        }

        #endregion

        private System.Windows.Forms.CheckBox checkBoxEnableLogging;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.TextBox textBoxDeviceName;
        private System.Windows.Forms.Label labelPressureUnit;
        private System.Windows.Forms.ComboBox comboBoxPressureUnit;
        private System.Windows.Forms.Label labelLoadTemperature;
        private System.Windows.Forms.Label labelUnloadTemperature;
        private System.Windows.Forms.NumericUpDown numericUpDownLoadTemperature;
        private System.Windows.Forms.NumericUpDown numericUpDownUnloadTemperature;
        private System.Windows.Forms.Label labelRangeLoadTemp;
        private System.Windows.Forms.Label labelRangeUnloadTemp;
        private System.Windows.Forms.GroupBox groupBoxChromeleonOptions;
        private System.Windows.Forms.GroupBox groupBoxLoadTemperature;
        private System.Windows.Forms.ErrorProvider errorProvider1;
        private System.Windows.Forms.GroupBox groupBoxDebugOptions;
    }
}
