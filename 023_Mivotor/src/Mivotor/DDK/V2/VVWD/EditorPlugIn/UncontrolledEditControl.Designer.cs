namespace Mivotor.DDK.V2.VVWD.EditorPlugIn
{
    partial class UncontrolledEditControl
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Label laPropertyName;
        private System.Windows.Forms.FlowLayoutPanel flowLayoutPanel1;
        private System.Windows.Forms.TextBox propertyValue;
        private System.Windows.Forms.Label laRange;
        private System.Windows.Forms.ErrorProvider m_ErrorProvider;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(UncontrolledEditControl));
            this.laPropertyName = new System.Windows.Forms.Label();
            this.flowLayoutPanel1 = new System.Windows.Forms.FlowLayoutPanel();
            this.propertyValue = new System.Windows.Forms.TextBox();
            this.laRange = new System.Windows.Forms.Label();
            this.m_ErrorProvider = new System.Windows.Forms.ErrorProvider(this.components);
            this.flowLayoutPanel1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.m_ErrorProvider)).BeginInit();
            this.SuspendLayout();
            // 
            // laPropertyName
            // 
            resources.ApplyResources(this.laPropertyName, "laPropertyName");
            this.laPropertyName.Name = "laPropertyName";
            // 
            // flowLayoutPanel1
            // 
            resources.ApplyResources(this.flowLayoutPanel1, "flowLayoutPanel1");
            this.flowLayoutPanel1.Controls.Add(this.laPropertyName);
            this.flowLayoutPanel1.Controls.Add(this.propertyValue);
            this.flowLayoutPanel1.Controls.Add(this.laRange);
            this.flowLayoutPanel1.Name = "flowLayoutPanel1";
            // 
            // propertyValue
            // 
            resources.ApplyResources(this.propertyValue, "propertyValue");
            this.propertyValue.Name = "propertyValue";
            // 
            // laRange
            // 
            resources.ApplyResources(this.laRange, "laRange");
            this.laRange.Name = "laRange";
            // 
            // m_ErrorProvider
            // 
            this.m_ErrorProvider.BlinkStyle = System.Windows.Forms.ErrorBlinkStyle.NeverBlink;
            this.m_ErrorProvider.ContainerControl = this;
            // 
            // UncontrolledEditControl
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.flowLayoutPanel1);
            this.Name = "UncontrolledEditControl";
            this.flowLayoutPanel1.ResumeLayout(false);
            this.flowLayoutPanel1.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.m_ErrorProvider)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion
    }
}
