using Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor.Components;

namespace Mivotor.DDK.V2.FLD3000.EditorPlugIn
{
    partial class GeneralSettingsPage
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(GeneralSettingsPage));
            this.la_FlowCellReadyTemperature = new System.Windows.Forms.Label();
            this.la_FlowCellTemperature = new System.Windows.Forms.Label();
            this.laTemperature = new System.Windows.Forms.Label();
            this.laRedyTempDelta = new System.Windows.Forms.Label();
            this.separatorLine2 = new Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor.Components.SeparatorLine();
            this.separatorLine1 = new Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor.Components.SeparatorLine();
            this.m_ErrProvider = new System.Windows.Forms.ErrorProvider(this.components);
            this.rb2dData = new System.Windows.Forms.RadioButton();
            this.rb3dData = new System.Windows.Forms.RadioButton();
            this.rbNoDataAcq = new System.Windows.Forms.RadioButton();
            this.tebo_flowCellTemp = new Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor.Components.PropertyStepTextBox();
            this.tebo_flowCellReadyTempDelta = new Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor.Components.PropertyStepTextBox();
            this.m_tempCtrlCheckBo = new Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor.Components.PropertyStepCheckBox();
            ((System.ComponentModel.ISupportInitialize)(this.m_ErrProvider)).BeginInit();
            this.SuspendLayout();
            // 
            // la_FlowCellReadyTemperature
            // 
            resources.ApplyResources(this.la_FlowCellReadyTemperature, "la_FlowCellReadyTemperature");
            this.la_FlowCellReadyTemperature.Name = "la_FlowCellReadyTemperature";
            // 
            // la_FlowCellTemperature
            // 
            resources.ApplyResources(this.la_FlowCellTemperature, "la_FlowCellTemperature");
            this.la_FlowCellTemperature.Name = "la_FlowCellTemperature";
            // 
            // laTemperature
            // 
            resources.ApplyResources(this.laTemperature, "laTemperature");
            this.laTemperature.Name = "laTemperature";
            // 
            // laRedyTempDelta
            // 
            resources.ApplyResources(this.laRedyTempDelta, "laRedyTempDelta");
            this.laRedyTempDelta.Name = "laRedyTempDelta";
            // 
            // separatorLine2
            // 
            this.separatorLine2.BackColor = System.Drawing.Color.Transparent;
            this.separatorLine2.ForeColor = System.Drawing.SystemColors.Desktop;
            this.separatorLine2.LineColor = System.Drawing.Color.LightGray;
            resources.ApplyResources(this.separatorLine2, "separatorLine2");
            this.separatorLine2.Name = "separatorLine2";
            this.separatorLine2.TabStop = false;
            // 
            // separatorLine1
            // 
            this.separatorLine1.BackColor = System.Drawing.Color.Transparent;
            this.separatorLine1.ForeColor = System.Drawing.SystemColors.Desktop;
            this.separatorLine1.LineColor = System.Drawing.Color.LightGray;
            resources.ApplyResources(this.separatorLine1, "separatorLine1");
            this.separatorLine1.Name = "separatorLine1";
            this.separatorLine1.TabStop = false;
            // 
            // m_ErrProvider
            // 
            this.m_ErrProvider.ContainerControl = this;
            // 
            // rb2dData
            // 
            resources.ApplyResources(this.rb2dData, "rb2dData");
            this.rb2dData.Name = "rb2dData";
            this.rb2dData.TabStop = true;
            this.rb2dData.UseVisualStyleBackColor = true;
            this.rb2dData.CheckedChanged += new System.EventHandler(this.rb2dData_CheckedChanged);
            // 
            // rb3dData
            // 
            resources.ApplyResources(this.rb3dData, "rb3dData");
            this.rb3dData.Name = "rb3dData";
            this.rb3dData.TabStop = true;
            this.rb3dData.UseVisualStyleBackColor = true;
            this.rb3dData.CheckedChanged += new System.EventHandler(this.rb3dData_CheckedChanged);
            // 
            // rbNoDataAcq
            // 
            resources.ApplyResources(this.rbNoDataAcq, "rbNoDataAcq");
            this.rbNoDataAcq.Name = "rbNoDataAcq";
            this.rbNoDataAcq.TabStop = true;
            this.rbNoDataAcq.UseVisualStyleBackColor = true;
            this.rbNoDataAcq.CheckedChanged += new System.EventHandler(this.rbNoDataAcq_CheckedChanged);
            // 
            // tebo_flowCellTemp
            // 
            resources.ApplyResources(this.tebo_flowCellTemp, "tebo_flowCellTemp");
            this.tebo_flowCellTemp.Name = "tebo_flowCellTemp";
            this.tebo_flowCellTemp.SymbolPath = "";
            // 
            // tebo_flowCellReadyTempDelta
            // 
            resources.ApplyResources(this.tebo_flowCellReadyTempDelta, "tebo_flowCellReadyTempDelta");
            this.tebo_flowCellReadyTempDelta.Name = "tebo_flowCellReadyTempDelta";
            this.tebo_flowCellReadyTempDelta.SymbolPath = "";
            // 
            // m_tempCtrlCheckBo
            // 
            resources.ApplyResources(this.m_tempCtrlCheckBo, "m_tempCtrlCheckBo");
            this.m_tempCtrlCheckBo.Checked = true;
            this.m_tempCtrlCheckBo.CheckState = System.Windows.Forms.CheckState.Checked;
            this.m_tempCtrlCheckBo.Name = "m_tempCtrlCheckBo";
            this.m_tempCtrlCheckBo.SymbolPath = "";
            this.m_tempCtrlCheckBo.UseVisualStyleBackColor = true;
            // 
            // GeneralSettingsPage
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.m_tempCtrlCheckBo);
            this.Controls.Add(this.tebo_flowCellReadyTempDelta);
            this.Controls.Add(this.tebo_flowCellTemp);
            this.Controls.Add(this.rbNoDataAcq);
            this.Controls.Add(this.rb3dData);
            this.Controls.Add(this.rb2dData);
            this.Controls.Add(this.separatorLine1);
            this.Controls.Add(this.la_FlowCellReadyTemperature);
            this.Controls.Add(this.la_FlowCellTemperature);
            this.Controls.Add(this.laTemperature);
            this.Controls.Add(this.laRedyTempDelta);
            this.Controls.Add(this.separatorLine2);
            this.Name = "GeneralSettingsPage";
            ((System.ComponentModel.ISupportInitialize)(this.m_ErrProvider)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private PropertyStepTextBox tebo_flowCellReadyTempDelta;
        private PropertyStepTextBox tebo_flowCellTemp;
        private System.Windows.Forms.Label la_FlowCellReadyTemperature;
        private System.Windows.Forms.Label la_FlowCellTemperature;
        private System.Windows.Forms.Label laTemperature;
        private System.Windows.Forms.Label laRedyTempDelta;
        private SeparatorLine separatorLine2;
        private SeparatorLine separatorLine1;
        private System.Windows.Forms.ErrorProvider m_ErrProvider;
        private System.Windows.Forms.RadioButton rbNoDataAcq;
        private System.Windows.Forms.RadioButton rb3dData;
        private System.Windows.Forms.RadioButton rb2dData;
        private PropertyStepCheckBox m_tempCtrlCheckBo;
    }
}
