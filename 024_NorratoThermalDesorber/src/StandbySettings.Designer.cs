namespace Norrato.ThermalDesorber
{
    partial class StandbySettings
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(StandbySettings));
            this.groupBoxStandbySettings = new System.Windows.Forms.GroupBox();
            this.desorbFlowModeGroupBox = new System.Windows.Forms.GroupBox();
            this.radioButtonDesorbFlowGC = new System.Windows.Forms.RadioButton();
            this.radioButtonDesorbFlowMultiport = new System.Windows.Forms.RadioButton();
            this.textBoxDesorbFlow = new System.Windows.Forms.Label();
            this.textBoxTrapFlow = new System.Windows.Forms.Label();
            this.numericUpDownTrapFlow = new System.Windows.Forms.NumericUpDown();
            this.checkBoxDesorbFlow = new System.Windows.Forms.CheckBox();
            this.checkBoxTrapFlow = new System.Windows.Forms.CheckBox();
            this.numericUpDownDesorbFlow = new System.Windows.Forms.NumericUpDown();
            this.numericUpDownTrap = new System.Windows.Forms.NumericUpDown();
            this.numericUpDownDesorb = new System.Windows.Forms.NumericUpDown();
            this.checkBoxTrap = new System.Windows.Forms.CheckBox();
            this.checkBoxDesorb = new System.Windows.Forms.CheckBox();
            this.buttonHelp = new System.Windows.Forms.Button();
            this.groupBoxStandbySettings.SuspendLayout();
            this.desorbFlowModeGroupBox.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownTrapFlow)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownDesorbFlow)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownTrap)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownDesorb)).BeginInit();
            this.SuspendLayout();
            // 
            // groupBoxStandbySettings
            // 
            resources.ApplyResources(this.groupBoxStandbySettings, "groupBoxStandbySettings");
            this.groupBoxStandbySettings.Controls.Add(this.desorbFlowModeGroupBox);
            this.groupBoxStandbySettings.Controls.Add(this.textBoxDesorbFlow);
            this.groupBoxStandbySettings.Controls.Add(this.textBoxTrapFlow);
            this.groupBoxStandbySettings.Controls.Add(this.numericUpDownTrapFlow);
            this.groupBoxStandbySettings.Controls.Add(this.checkBoxDesorbFlow);
            this.groupBoxStandbySettings.Controls.Add(this.checkBoxTrapFlow);
            this.groupBoxStandbySettings.Controls.Add(this.numericUpDownDesorbFlow);
            this.groupBoxStandbySettings.Controls.Add(this.numericUpDownTrap);
            this.groupBoxStandbySettings.Controls.Add(this.numericUpDownDesorb);
            this.groupBoxStandbySettings.Controls.Add(this.checkBoxTrap);
            this.groupBoxStandbySettings.Controls.Add(this.checkBoxDesorb);
            this.groupBoxStandbySettings.Name = "groupBoxStandbySettings";
            this.groupBoxStandbySettings.TabStop = false;
            // 
            // desorbFlowModeGroupBox
            // 
            this.desorbFlowModeGroupBox.Controls.Add(this.radioButtonDesorbFlowGC);
            this.desorbFlowModeGroupBox.Controls.Add(this.radioButtonDesorbFlowMultiport);
            resources.ApplyResources(this.desorbFlowModeGroupBox, "desorbFlowModeGroupBox");
            this.desorbFlowModeGroupBox.Name = "desorbFlowModeGroupBox";
            this.desorbFlowModeGroupBox.TabStop = false;
            // 
            // radioButtonDesorbFlowGC
            // 
            this.radioButtonDesorbFlowGC.AccessibleName = "GC";
            resources.ApplyResources(this.radioButtonDesorbFlowGC, "radioButtonDesorbFlowGC");
            this.radioButtonDesorbFlowGC.AutoCheck = false;
            this.radioButtonDesorbFlowGC.Name = "radioButtonDesorbFlowGC";
            this.radioButtonDesorbFlowGC.Tag = ((System.Enum)(Norrato.ThermalDesorber.NorratoTDConfig.FlowMode.GC));
            // 
            // radioButtonDesorbFlowMultiport
            // 
            this.radioButtonDesorbFlowMultiport.AccessibleName = "Multiport";
            resources.ApplyResources(this.radioButtonDesorbFlowMultiport, "radioButtonDesorbFlowMultiport");
            this.radioButtonDesorbFlowMultiport.Name = "radioButtonDesorbFlowMultiport";
            this.radioButtonDesorbFlowMultiport.Tag = ((System.Enum)(Norrato.ThermalDesorber.NorratoTDConfig.FlowMode.Multiport));
            // 
            // textBoxDesorbFlow
            // 
            resources.ApplyResources(this.textBoxDesorbFlow, "textBoxDesorbFlow");
            this.textBoxDesorbFlow.Name = "textBoxDesorbFlow";
            // 
            // textBoxTrapFlow
            // 
            resources.ApplyResources(this.textBoxTrapFlow, "textBoxTrapFlow");
            this.textBoxTrapFlow.Name = "textBoxTrapFlow";
            // 
            // numericUpDownTrapFlow
            // 
            resources.ApplyResources(this.numericUpDownTrapFlow, "numericUpDownTrapFlow");
            this.numericUpDownTrapFlow.Minimum = new decimal(new int[] {
            40,
            0,
            0,
            65536});
            this.numericUpDownTrapFlow.Name = "numericUpDownTrapFlow";
            this.numericUpDownTrapFlow.Value = new decimal(new int[] {
            40,
            0,
            0,
            65536});
            // 
            // checkBoxDesorbFlow
            // 
            resources.ApplyResources(this.checkBoxDesorbFlow, "checkBoxDesorbFlow");
            this.checkBoxDesorbFlow.Name = "checkBoxDesorbFlow";
            this.checkBoxDesorbFlow.UseVisualStyleBackColor = true;
            // 
            // checkBoxTrapFlow
            // 
            resources.ApplyResources(this.checkBoxTrapFlow, "checkBoxTrapFlow");
            this.checkBoxTrapFlow.Name = "checkBoxTrapFlow";
            this.checkBoxTrapFlow.UseVisualStyleBackColor = true;
            // 
            // numericUpDownDesorbFlow
            // 
            resources.ApplyResources(this.numericUpDownDesorbFlow, "numericUpDownDesorbFlow");
            this.numericUpDownDesorbFlow.Maximum = new decimal(new int[] {
            100,
            0,
            0,
            65536});
            this.numericUpDownDesorbFlow.Name = "numericUpDownDesorbFlow";
            this.numericUpDownDesorbFlow.Value = new decimal(new int[] {
            100,
            0,
            0,
            65536});
            // 
            // numericUpDownTrap
            // 
            resources.ApplyResources(this.numericUpDownTrap, "numericUpDownTrap");
            this.numericUpDownTrap.Minimum = new decimal(new int[] {
            -30,
            0,
            0,
            -2147483648});
            this.numericUpDownTrap.Name = "numericUpDownTrap";
            // 
            // numericUpDownDesorb
            // 
            resources.ApplyResources(this.numericUpDownDesorb, "numericUpDownDesorb");
            this.numericUpDownDesorb.Minimum = new decimal(new int[] {
            25,
            0,
            0,
            0});
            this.numericUpDownDesorb.Name = "numericUpDownDesorb";
            this.numericUpDownDesorb.Value = new decimal(new int[] {
            25,
            0,
            0,
            0});
            // 
            // checkBoxTrap
            // 
            resources.ApplyResources(this.checkBoxTrap, "checkBoxTrap");
            this.checkBoxTrap.Name = "checkBoxTrap";
            this.checkBoxTrap.UseVisualStyleBackColor = true;
            // 
            // checkBoxDesorb
            // 
            resources.ApplyResources(this.checkBoxDesorb, "checkBoxDesorb");
            this.checkBoxDesorb.Name = "checkBoxDesorb";
            this.checkBoxDesorb.UseVisualStyleBackColor = true;
            // 
            // buttonHelp
            // 
            resources.ApplyResources(this.buttonHelp, "buttonHelp");
            this.buttonHelp.Name = "buttonHelp";
            this.buttonHelp.UseVisualStyleBackColor = true;
            // 
            // StandbySettings
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.buttonHelp);
            this.Controls.Add(this.groupBoxStandbySettings);
            this.Name = "StandbySettings";
            this.groupBoxStandbySettings.ResumeLayout(false);
            this.groupBoxStandbySettings.PerformLayout();
            this.desorbFlowModeGroupBox.ResumeLayout(false);
            this.desorbFlowModeGroupBox.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownTrapFlow)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownDesorbFlow)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownTrap)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownDesorb)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion
        private System.Windows.Forms.GroupBox groupBoxStandbySettings;
        private System.Windows.Forms.CheckBox checkBoxTrap;
        private System.Windows.Forms.CheckBox checkBoxDesorb;
        private System.Windows.Forms.NumericUpDown numericUpDownDesorb;
        private System.Windows.Forms.NumericUpDown numericUpDownTrap;
        private System.Windows.Forms.CheckBox checkBoxTrapFlow;
        private System.Windows.Forms.NumericUpDown numericUpDownDesorbFlow;
        private System.Windows.Forms.CheckBox checkBoxDesorbFlow;
        private System.Windows.Forms.NumericUpDown numericUpDownTrapFlow;
        private System.Windows.Forms.Label textBoxDesorbFlow;
        private System.Windows.Forms.Label textBoxTrapFlow;
        private System.Windows.Forms.Button buttonHelp;
        private System.Windows.Forms.GroupBox desorbFlowModeGroupBox;
        private System.Windows.Forms.RadioButton radioButtonDesorbFlowGC;
        private System.Windows.Forms.RadioButton radioButtonDesorbFlowMultiport;
    }
}
