namespace Mivotor.DDK.V2.VVWD.EditorPlugIn.MethodTransfer
{
  partial class TranslatePageVvwd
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
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(TranslatePageVvwd));
      this.labelHint = new System.Windows.Forms.Label();
      this.label1 = new System.Windows.Forms.Label();
      this.m_LabelOriginalMehod = new System.Windows.Forms.Label();
      this.m_LabelTransferredMethod = new System.Windows.Forms.Label();
      this.m_LabelProperty = new System.Windows.Forms.Label();
      this.panel1 = new System.Windows.Forms.Panel();
      this.label2 = new System.Windows.Forms.Label();
      this.SuspendLayout();
      // 
      // labelHint
      // 
      resources.ApplyResources(this.labelHint, "labelHint");
      this.labelHint.Name = "labelHint";
      // 
      // label1
      // 
      resources.ApplyResources(this.label1, "label1");
      this.label1.Name = "label1";
      // 
      // m_LabelOriginalMehod
      // 
      resources.ApplyResources(this.m_LabelOriginalMehod, "m_LabelOriginalMehod");
      this.m_LabelOriginalMehod.Name = "m_LabelOriginalMehod";
      // 
      // m_LabelTransferredMethod
      // 
      resources.ApplyResources(this.m_LabelTransferredMethod, "m_LabelTransferredMethod");
      this.m_LabelTransferredMethod.Name = "m_LabelTransferredMethod";
      // 
      // m_LabelProperty
      // 
      resources.ApplyResources(this.m_LabelProperty, "m_LabelProperty");
      this.m_LabelProperty.Name = "m_LabelProperty";
      // 
      // panel1
      // 
      resources.ApplyResources(this.panel1, "panel1");
      this.panel1.Name = "panel1";
      // 
      // label2
      // 
      resources.ApplyResources(this.label2, "label2");
      this.label2.Name = "label2";
      // 
      // TranslatePageVvwd
      // 
      resources.ApplyResources(this, "$this");
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.Controls.Add(this.label1);
      this.Controls.Add(this.m_LabelOriginalMehod);
      this.Controls.Add(this.m_LabelTransferredMethod);
      this.Controls.Add(this.m_LabelProperty);
      this.Controls.Add(this.panel1);
      this.Controls.Add(this.label2);
      this.Name = "TranslatePageVvwd";
      this.ResumeLayout(false);
      this.PerformLayout();
    }

    #endregion

    private System.Windows.Forms.Label labelHint;
    private System.Windows.Forms.Label label1;
    private System.Windows.Forms.Label m_LabelOriginalMehod;
    private System.Windows.Forms.Label m_LabelTransferredMethod;
    private System.Windows.Forms.Label m_LabelProperty;
    private System.Windows.Forms.Panel panel1;
    private System.Windows.Forms.Label label2;
  }
}
