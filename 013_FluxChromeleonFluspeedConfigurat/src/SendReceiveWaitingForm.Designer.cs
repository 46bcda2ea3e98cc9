namespace Flux.Chromeleon.Fluspeed.Configuration
{
	partial class SendReceiveWaitingForm
	{
		private System.ComponentModel.IContainer components;

		public System.Windows.Forms.Label TopLabel;
		public System.Windows.Forms.Label BottomLabel;
		private System.Windows.Forms.PictureBox pictureBox1;

		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SendReceiveWaitingForm));
			this.TopLabel = new System.Windows.Forms.Label();
			this.BottomLabel = new System.Windows.Forms.Label();
			this.pictureBox1 = new System.Windows.Forms.PictureBox();
			((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
			this.SuspendLayout();
			// 
			// TopLabel
			// 
			resources.ApplyResources(this.TopLabel, "TopLabel");
			this.TopLabel.Name = "TopLabel";
			// 
			// BottomLabel
			// 
			resources.ApplyResources(this.BottomLabel, "BottomLabel");
			this.BottomLabel.Name = "BottomLabel";
			// 
			// pictureBox1
			// 
			this.pictureBox1.Image = global::Flux.Chromeleon.Fluspeed.Configuration.Properties.Resources.update2_00;
			resources.ApplyResources(this.pictureBox1, "pictureBox1");
			this.pictureBox1.Name = "pictureBox1";
			this.pictureBox1.TabStop = false;
			// 
			// SendReceiveWaitingForm
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ControlBox = false;
			this.Controls.Add(this.pictureBox1);
			this.Controls.Add(this.BottomLabel);
			this.Controls.Add(this.TopLabel);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.Name = "SendReceiveWaitingForm";
			this.Load += new System.EventHandler(this.SendReceiveWaitingForm_Load);
			((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();
		}
	}
}
