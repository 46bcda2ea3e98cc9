/*
 * Shows a fixed tool window with a resource image beside a read-only, borderless text box, taking
 * text and layout from the form's localized resources.
 */
using System.Windows.Forms;

namespace Mivotor.DDK.V2.FLD3000.EditorPlugIn
{
  public class SignalParameterHelpForm : Form
  {
    private System.ComponentModel.IContainer components;
    private PictureBox pictureBox1;
    private TextBox textBox1;

    public SignalParameterHelpForm()
    {
      InitializeComponent();
    }

    protected override void Dispose(bool disposing)
    {
      if (disposing && components != null)
      {
        components.Dispose();
      }
      base.Dispose(disposing);
    }

    private void InitializeComponent()
    {
      var resources = new System.ComponentModel.ComponentResourceManager(typeof(SignalParameterHelpForm));
      pictureBox1 = new PictureBox();
      textBox1 = new TextBox();
      ((System.ComponentModel.ISupportInitialize)pictureBox1).BeginInit();
      SuspendLayout();

      resources.ApplyResources(pictureBox1, "pictureBox1");
      pictureBox1.Image = Properties.Resources.PeakWidth;
      pictureBox1.InitialImage = Properties.Resources.PeakWidth;
      pictureBox1.Name = "pictureBox1";
      pictureBox1.TabStop = false;

      resources.ApplyResources(textBox1, "textBox1");
      textBox1.BorderStyle = BorderStyle.None;
      textBox1.Name = "textBox1";
      textBox1.ReadOnly = true;
      textBox1.TabStop = false;

      resources.ApplyResources(this, "$this");
      AutoScaleMode = AutoScaleMode.Font;
      Controls.Add(textBox1);
      Controls.Add(pictureBox1);
      FormBorderStyle = FormBorderStyle.FixedToolWindow;
      Name = "SignalParameterHelpForm";
      ShowInTaskbar = false;
      ((System.ComponentModel.ISupportInitialize)pictureBox1).EndInit();
      ResumeLayout(false);
      PerformLayout();
    }
  }
}
