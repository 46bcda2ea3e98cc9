/*
 * A fixed tool window, not shown in the taskbar, that displays a read-only text box beside the
 * Resource.PeakWidth picture; the form's resources supply its layout and text.
 */
using System.ComponentModel;
using System.Windows.Forms;

namespace Mivotor.DDK.V2.VWD3x00.EditorPlugIn
{
    public class SignalParameterHelpForm : Form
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
            var resources = new System.ComponentModel.ComponentResourceManager(typeof(SignalParameterHelpForm));
            this.pictureBox1 = new PictureBox();
            this.textBox1 = new TextBox();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
            this.SuspendLayout();

            // 
            // pictureBox1
            // 
            resources.ApplyResources(this.pictureBox1, "pictureBox1");
            this.pictureBox1.Image = Resource.PeakWidth;
            this.pictureBox1.Name = "pictureBox1";
            this.pictureBox1.TabStop = false;
            // 
            // textBox1
            // 
            resources.ApplyResources(this.textBox1, "textBox1");
            this.textBox1.BorderStyle = BorderStyle.None;
            this.textBox1.Name = "textBox1";
            this.textBox1.ReadOnly = true;
            this.textBox1.TabStop = false;
            // 
            // SignalParameterHelpForm
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = AutoScaleMode.Font;
            this.Controls.Add(this.textBox1);
            this.Controls.Add(this.pictureBox1);
            // HINT: In comparison to MSDN we do not set ControlBox=false since this
            //       results in a form without a title bar and a move option is thus
            //       not available anymore.
            this.FormBorderStyle = FormBorderStyle.FixedToolWindow;
            this.Name = "SignalParameterHelpForm";
            this.ShowInTaskbar = false;
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
