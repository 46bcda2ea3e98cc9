using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing;

namespace Mivotor.DDK.V2.VVWD.EditorPlugIn.MethodTransfer
{
    partial class PropertyRangeAdaptor
    {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private IContainer components = null;

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        private System.Windows.Forms.Label m_lblTime;
        private System.Windows.Forms.Label m_lblTargetPath;
        private System.Windows.Forms.Label m_lblNewRange;
        private Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor.Components.PropertyStepTextBox m_teboNewValue;
        private System.Windows.Forms.Label m_lblOldValue;
        private ErrorProvider errorProvider1;


        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PropertyRangeAdaptor));
            this.m_lblTime = new System.Windows.Forms.Label();
            this.m_lblTargetPath = new System.Windows.Forms.Label();
            this.m_lblNewRange = new System.Windows.Forms.Label();
            this.m_teboNewValue = new Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor.Components.PropertyStepTextBox();
            this.m_lblOldValue = new System.Windows.Forms.Label();
            this.errorProvider1 = new System.Windows.Forms.ErrorProvider(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.errorProvider1)).BeginInit();
            this.SuspendLayout();
            // 
            // m_lblTime
            // 
            resources.ApplyResources(this.m_lblTime, "m_lblTime");
            this.m_lblTime.Name = "m_lblTime";
            // 
            // m_lblTargetPath
            // 
            resources.ApplyResources(this.m_lblTargetPath, "m_lblTargetPath");
            this.m_lblTargetPath.Name = "m_lblTargetPath";
            // 
            // m_lblNewRange
            // 
            resources.ApplyResources(this.m_lblNewRange, "m_lblNewRange");
            this.m_lblNewRange.Name = "m_lblNewRange";
            // 
            // m_teboNewValue
            // 
            resources.ApplyResources(this.m_teboNewValue, "m_teboNewValue");
            this.m_teboNewValue.Name = "m_teboNewValue";
            this.m_teboNewValue.SymbolPath = "";
            this.m_teboNewValue.Validating += new System.ComponentModel.CancelEventHandler(this.m_teboNewValue_Validating);
            // 
            // m_lblOldValue
            // 
            resources.ApplyResources(this.m_lblOldValue, "m_lblOldValue");
            this.m_lblOldValue.Name = "m_lblOldValue";
            // 
            // errorProvider1
            // 
            this.errorProvider1.ContainerControl = this;
            // 
            // PropertyRangeAdaptor
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.m_lblTime);
            this.Controls.Add(this.m_lblTargetPath);
            this.Controls.Add(this.m_lblNewRange);
            this.Controls.Add(this.m_teboNewValue);
            this.Controls.Add(this.m_lblOldValue);
            this.Name = "PropertyRangeAdaptor";
            ((System.ComponentModel.ISupportInitialize)(this.errorProvider1)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }


        #endregion

    }
}
