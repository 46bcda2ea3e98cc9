namespace Trace1300.ConfigUI
{
    public partial class SignalsControl
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        private System.Windows.Forms.Label labelRemoteStartIn;
        private System.Windows.Forms.ComboBox comboBoxRemoteStartIn;
        private System.Windows.Forms.Label labelEndOfRunOut;
        private System.Windows.Forms.ComboBox comboBoxEndRunOut;
        private System.Windows.Forms.Label labelInhibitReady;
        private System.Windows.Forms.ComboBox comboBoxInhibitReady;
        private System.Windows.Forms.Label labelGCReadyOut;
        private System.Windows.Forms.ComboBox comboBoxGCReadyOutSignal;
        private System.Windows.Forms.Label labelStartOfRunOut;
        private System.Windows.Forms.ComboBox comboBoxStartRunOut;
        private System.Windows.Forms.Label labelPrepRunOut;
        private System.Windows.Forms.ComboBox comboBoxPrepRunOut;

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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SignalsControl));
            this.labelRemoteStartIn = new System.Windows.Forms.Label();
            this.comboBoxRemoteStartIn = new System.Windows.Forms.ComboBox();
            this.labelEndOfRunOut = new System.Windows.Forms.Label();
            this.comboBoxEndRunOut = new System.Windows.Forms.ComboBox();
            this.labelInhibitReady = new System.Windows.Forms.Label();
            this.comboBoxInhibitReady = new System.Windows.Forms.ComboBox();
            this.labelGCReadyOut = new System.Windows.Forms.Label();
            this.comboBoxGCReadyOutSignal = new System.Windows.Forms.ComboBox();
            this.labelStartOfRunOut = new System.Windows.Forms.Label();
            this.comboBoxStartRunOut = new System.Windows.Forms.ComboBox();
            this.labelPrepRunOut = new System.Windows.Forms.Label();
            this.comboBoxPrepRunOut = new System.Windows.Forms.ComboBox();
            this.SuspendLayout();
            // 
            // labelRemoteStartIn
            // 
            resources.ApplyResources(this.labelRemoteStartIn, "labelRemoteStartIn");
            this.labelRemoteStartIn.Name = "labelRemoteStartIn";
            // 
            // comboBoxRemoteStartIn
            // 
            this.comboBoxRemoteStartIn.FormattingEnabled = true;
            resources.ApplyResources(this.comboBoxRemoteStartIn, "comboBoxRemoteStartIn");
            this.comboBoxRemoteStartIn.Name = "comboBoxRemoteStartIn";
            // 
            // labelEndOfRunOut
            // 
            resources.ApplyResources(this.labelEndOfRunOut, "labelEndOfRunOut");
            this.labelEndOfRunOut.Name = "labelEndOfRunOut";
            // 
            // comboBoxEndRunOut
            // 
            this.comboBoxEndRunOut.FormattingEnabled = true;
            resources.ApplyResources(this.comboBoxEndRunOut, "comboBoxEndRunOut");
            this.comboBoxEndRunOut.Name = "comboBoxEndRunOut";
            // 
            // labelInhibitReady
            // 
            resources.ApplyResources(this.labelInhibitReady, "labelInhibitReady");
            this.labelInhibitReady.Name = "labelInhibitReady";
            // 
            // comboBoxInhibitReady
            // 
            this.comboBoxInhibitReady.FormattingEnabled = true;
            resources.ApplyResources(this.comboBoxInhibitReady, "comboBoxInhibitReady");
            this.comboBoxInhibitReady.Name = "comboBoxInhibitReady";
            // 
            // labelGCReadyOut
            // 
            resources.ApplyResources(this.labelGCReadyOut, "labelGCReadyOut");
            this.labelGCReadyOut.Name = "labelGCReadyOut";
            // 
            // comboBoxGCReadyOutSignal
            // 
            this.comboBoxGCReadyOutSignal.FormattingEnabled = true;
            resources.ApplyResources(this.comboBoxGCReadyOutSignal, "comboBoxGCReadyOutSignal");
            this.comboBoxGCReadyOutSignal.Name = "comboBoxGCReadyOutSignal";
            // 
            // labelStartOfRunOut
            // 
            resources.ApplyResources(this.labelStartOfRunOut, "labelStartOfRunOut");
            this.labelStartOfRunOut.Name = "labelStartOfRunOut";
            // 
            // comboBoxStartRunOut
            // 
            this.comboBoxStartRunOut.FormattingEnabled = true;
            resources.ApplyResources(this.comboBoxStartRunOut, "comboBoxStartRunOut");
            this.comboBoxStartRunOut.Name = "comboBoxStartRunOut";
            // 
            // labelPrepRunOut
            // 
            resources.ApplyResources(this.labelPrepRunOut, "labelPrepRunOut");
            this.labelPrepRunOut.Name = "labelPrepRunOut";
            // 
            // comboBoxPrepRunOut
            // 
            this.comboBoxPrepRunOut.FormattingEnabled = true;
            resources.ApplyResources(this.comboBoxPrepRunOut, "comboBoxPrepRunOut");
            this.comboBoxPrepRunOut.Name = "comboBoxPrepRunOut";
            // 
            // SignalsControl
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.labelPrepRunOut);
            this.Controls.Add(this.comboBoxPrepRunOut);
            this.Controls.Add(this.labelStartOfRunOut);
            this.Controls.Add(this.comboBoxStartRunOut);
            this.Controls.Add(this.labelGCReadyOut);
            this.Controls.Add(this.comboBoxGCReadyOutSignal);
            this.Controls.Add(this.labelInhibitReady);
            this.Controls.Add(this.comboBoxInhibitReady);
            this.Controls.Add(this.labelEndOfRunOut);
            this.Controls.Add(this.comboBoxEndRunOut);
            this.Controls.Add(this.labelRemoteStartIn);
            this.Controls.Add(this.comboBoxRemoteStartIn);
            this.Name = "SignalsControl";
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
