/*
 * Shows a fixed-border tool window, kept out of the taskbar, with a read-only text box and a
 * peak-width picture, both laid out from the form's resources; Dispose also releases the
 * components container.
 */
using System.ComponentModel;
using System.Windows.Forms;
using Mivotor.DDK.V2.VVWD.EditorPlugIn.Properties;

namespace Mivotor.DDK.V2.VVWD.EditorPlugIn
{
   public partial class SignalParameterHelpForm : Form
   {
      private IContainer components;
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
         ComponentResourceManager resources =
            new ComponentResourceManager(typeof (SignalParameterHelpForm));
         pictureBox1 = new PictureBox();
         textBox1 = new TextBox();
         ((ISupportInitialize) (pictureBox1)).BeginInit();
         SuspendLayout();

         resources.ApplyResources(pictureBox1, "pictureBox1");
         pictureBox1.Image = Resources.PeakWidth;
         pictureBox1.InitialImage = Resources.PeakWidth;
         pictureBox1.Name = "pictureBox1";
         pictureBox1.TabStop = false;

         resources.ApplyResources(textBox1, "textBox1");
         textBox1.BorderStyle = BorderStyle.None;
         textBox1.Name = "textBox1";
         textBox1.ReadOnly = true;
         textBox1.TabStop = false;

         resources.ApplyResources(this, "$this");
         this.AutoScaleMode = AutoScaleMode.Font;
         Controls.Add(textBox1);
         Controls.Add(pictureBox1);
         FormBorderStyle = FormBorderStyle.FixedToolWindow;
         Name = "SignalParameterHelpForm";
         ShowInTaskbar = false;
         ((ISupportInitialize) (pictureBox1)).EndInit();
         ResumeLayout(false);
         PerformLayout();
      }
   }
}
