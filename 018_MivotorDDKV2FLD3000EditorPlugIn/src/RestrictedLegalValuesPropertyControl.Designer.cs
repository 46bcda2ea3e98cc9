namespace Mivotor.DDK.V2.FLD3000.EditorPlugIn
{
    partial class RestrictedLegalValuesPropertyControl
    {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose( bool disposing )
        {
            if ( disposing && ( components != null ) )
            {
                components.Dispose();
            }
            base.Dispose( disposing );
        }

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager( typeof( RestrictedLegalValuesPropertyControl ) );
            this.flowLayoutPanel1 = new System.Windows.Forms.FlowLayoutPanel();
            this.laPropertyName = new System.Windows.Forms.Label();
            this.propertyValue = new System.Windows.Forms.ComboBox();
            this.label1 = new System.Windows.Forms.Label();
            this.m_ErrorProvider = new System.Windows.Forms.ErrorProvider( this.components );
            this.flowLayoutPanel1.SuspendLayout();
            ( (System.ComponentModel.ISupportInitialize)( this.m_ErrorProvider ) ).BeginInit();
            this.SuspendLayout();
            // 
            // flowLayoutPanel1
            // 
            resources.ApplyResources( this.flowLayoutPanel1, "flowLayoutPanel1" );
            this.flowLayoutPanel1.Controls.Add( this.laPropertyName );
            this.flowLayoutPanel1.Controls.Add( this.propertyValue );
            this.flowLayoutPanel1.Controls.Add( this.label1 );
            this.flowLayoutPanel1.Name = "flowLayoutPanel1";
            // 
            // laPropertyName
            // 
            resources.ApplyResources( this.laPropertyName, "laPropertyName" );
            this.laPropertyName.Name = "laPropertyName";
            // 
            // propertyValue
            // 
            this.propertyValue.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.propertyValue.FormattingEnabled = true;
            resources.ApplyResources( this.propertyValue, "propertyValue" );
            this.propertyValue.Name = "propertyValue";
            this.propertyValue.SelectedIndexChanged += new System.EventHandler( this.propertyValue_SelectedIndexChanged );
            // 
            // label1
            // 
            resources.ApplyResources( this.label1, "label1" );
            this.label1.Name = "label1";
            // 
            // m_ErrorProvider
            // 
            this.m_ErrorProvider.BlinkStyle = System.Windows.Forms.ErrorBlinkStyle.NeverBlink;
            this.m_ErrorProvider.ContainerControl = this;
            // 
            // RestrictedLegalValuesPropertyControl
            // 
            resources.ApplyResources( this, "$this" );
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add( this.flowLayoutPanel1 );
            this.Name = "RestrictedLegalValuesPropertyControl";
            this.EnabledChanged += new System.EventHandler( this.EnabledChangedEvent );
            this.flowLayoutPanel1.ResumeLayout( false );
            this.flowLayoutPanel1.PerformLayout();
            ( (System.ComponentModel.ISupportInitialize)( this.m_ErrorProvider ) ).EndInit();
            this.ResumeLayout( false );
            this.PerformLayout();
        }

        #endregion

        private System.Windows.Forms.FlowLayoutPanel flowLayoutPanel1;
        private System.Windows.Forms.Label laPropertyName;
        private System.Windows.Forms.ComboBox propertyValue;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.ErrorProvider m_ErrorProvider;
    }
}
