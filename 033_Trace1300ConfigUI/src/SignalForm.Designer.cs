namespace Trace1300.ConfigUI
{
    public partial class SignalForm
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        private System.Windows.Forms.ComboBox comboBoxUnit;
        private System.Windows.Forms.NumericUpDown numericUpDownFactor;
        private System.Windows.Forms.NumericUpDown numericUpDownOffset;
        private System.Windows.Forms.Label labelUnit;
        private System.Windows.Forms.Label labelFactor;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Button buttonOk;
        private System.Windows.Forms.Button buttonCancel;
        private System.Windows.Forms.TextBox textboxUnitString;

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

        /// <summary>
        /// Required method for Designer support.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SignalForm));
            this.comboBoxUnit = new System.Windows.Forms.ComboBox();
            this.numericUpDownFactor = new System.Windows.Forms.NumericUpDown();
            this.numericUpDownOffset = new System.Windows.Forms.NumericUpDown();
            this.labelUnit = new System.Windows.Forms.Label();
            this.labelFactor = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            this.buttonOk = new System.Windows.Forms.Button();
            this.buttonCancel = new System.Windows.Forms.Button();
            this.textboxUnitString = new System.Windows.Forms.TextBox();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownFactor)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownOffset)).BeginInit();
            this.SuspendLayout();
            // 
            // comboBoxUnit
            // 
            this.comboBoxUnit.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxUnit.FormattingEnabled = true;
            resources.ApplyResources(this.comboBoxUnit, "comboBoxUnit");
            this.comboBoxUnit.Name = "comboBoxUnit";
            // 
            // numericUpDownFactor
            // 
            this.numericUpDownFactor.DecimalPlaces = 2;
            resources.ApplyResources(this.numericUpDownFactor, "numericUpDownFactor");
            this.numericUpDownFactor.Name = "numericUpDownFactor";
            // 
            // numericUpDownOffset
            // 
            resources.ApplyResources(this.numericUpDownOffset, "numericUpDownOffset");
            this.numericUpDownOffset.Name = "numericUpDownOffset";
            // 
            // labelUnit
            // 
            resources.ApplyResources(this.labelUnit, "labelUnit");
            this.labelUnit.Name = "labelUnit";
            // 
            // labelFactor
            // 
            resources.ApplyResources(this.labelFactor, "labelFactor");
            this.labelFactor.Name = "labelFactor";
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // buttonOk
            // 
            resources.ApplyResources(this.buttonOk, "buttonOk");
            this.buttonOk.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.buttonOk.Name = "buttonOk";
            this.buttonOk.UseVisualStyleBackColor = true;
            // 
            // buttonCancel
            // 
            resources.ApplyResources(this.buttonCancel, "buttonCancel");
            this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.UseVisualStyleBackColor = true;
            // 
            // textboxUnitString
            // 
            resources.ApplyResources(this.textboxUnitString, "textboxUnitString");
            this.textboxUnitString.Name = "textboxUnitString";
            // 
            // SignalForm
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.textboxUnitString);
            this.Controls.Add(this.buttonCancel);
            this.Controls.Add(this.buttonOk);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.labelFactor);
            this.Controls.Add(this.labelUnit);
            this.Controls.Add(this.numericUpDownOffset);
            this.Controls.Add(this.numericUpDownFactor);
            this.Controls.Add(this.comboBoxUnit);
            this.Name = "SignalForm";
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownFactor)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownOffset)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
