namespace Mivotor.DDK.V2.FractionCollection.Components
{
	partial class FractionCollectionPageBase
	{
		private System.ComponentModel.IContainer components = null;

		protected override void Dispose( bool disposing )
		{
			if ( disposing && ( components != null ) )
			{
				components.Dispose();
			}
			base.Dispose( disposing );
		}

		#region Component Designer generated code

		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FractionCollectionPageBase));
			this.splitContainer = new Syncfusion.Windows.Forms.Tools.SplitContainerAdv();
			this.m_ProgressAnimatorPanel = new System.Windows.Forms.Panel();
			this.groupBar = new Syncfusion.Windows.Forms.Tools.GroupBar();
			this.tableLayoutPanelPreview = new System.Windows.Forms.TableLayoutPanel();
			this.buttonBrowseInjection = new System.Windows.Forms.Button();
			this.m_LabelErrorMessages = new System.Windows.Forms.Label();
			this.plotViewer = new Mivotor.Chromeleon.UserInterface.VisualComponents.ChromatogramView.Controls.ChromatogramPlotViewer();
			this.m_PictureBoxSimulationStatus = new System.Windows.Forms.PictureBox();
			this.groupBarItemPreview = new Syncfusion.Windows.Forms.Tools.GroupBarItem();
			((System.ComponentModel.ISupportInitialize)(this.splitContainer)).BeginInit();
			this.splitContainer.Panel2.SuspendLayout();
			this.splitContainer.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.groupBar)).BeginInit();
			this.groupBar.SuspendLayout();
			this.tableLayoutPanelPreview.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.m_PictureBoxSimulationStatus)).BeginInit();
			this.SuspendLayout();
			// 
			// splitContainer
			// 
			resources.ApplyResources(this.splitContainer, "splitContainer");
			this.splitContainer.HotExpandLine = System.Drawing.Color.FromArgb(((int)(((byte)(101)))), ((int)(((byte)(107)))), ((int)(((byte)(207)))));
			this.splitContainer.Name = "splitContainer";
			// 
			// splitContainer.Panel2
			// 
			this.splitContainer.Panel2.Controls.Add(this.m_ProgressAnimatorPanel);
			this.splitContainer.Panel2.Controls.Add(this.groupBar);
			this.splitContainer.SplitterDistance = 500;
			this.splitContainer.Style = Syncfusion.Windows.Forms.Tools.Enums.Style.Office2007Black;
			this.splitContainer.SplitterMoved += new Syncfusion.Windows.Forms.Tools.Events.SplitterMoveEventHandler(this.SplitContainerSplitterMoved);
			// 
			// m_ProgressAnimatorPanel
			// 
			resources.ApplyResources(this.m_ProgressAnimatorPanel, "m_ProgressAnimatorPanel");
			this.m_ProgressAnimatorPanel.BackColor = System.Drawing.Color.White;
			this.m_ProgressAnimatorPanel.Name = "m_ProgressAnimatorPanel";
			// 
			// groupBar
			// 
			this.groupBar.AllowCollapse = true;
			this.groupBar.AllowDrop = true;
			this.groupBar.AnimatedSelection = false;
			this.groupBar.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(99)))), ((int)(((byte)(146)))), ((int)(((byte)(206)))));
			this.groupBar.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.groupBar.CollapsedText = "Preview";
			this.groupBar.CollapseImage = ((System.Drawing.Image)(resources.GetObject("groupBar.CollapseImage")));
			this.groupBar.Controls.Add(this.tableLayoutPanelPreview);
			resources.ApplyResources(this.groupBar, "groupBar");
			this.groupBar.ExpandButtonToolTip = "Expand the Preview";
			this.groupBar.ExpandedWidth = 283;
			this.groupBar.ExpandImage = ((System.Drawing.Image)(resources.GetObject("groupBar.ExpandImage")));
			this.groupBar.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(33)))), ((int)(((byte)(77)))), ((int)(((byte)(140)))));
			this.groupBar.GroupBarDropDownToolTip = null;
			this.groupBar.GroupBarItems.AddRange(new Syncfusion.Windows.Forms.Tools.GroupBarItem[] {
			this.groupBarItemPreview});
			this.groupBar.IndexOnVisibleItems = true;
			this.groupBar.MinimizeButtonToolTip = "Minimize the Preview";
			this.groupBar.Name = "groupBar";
			this.groupBar.NavigationPaneTooltip = "Click to expand Preview";
			this.groupBar.Office2007Theme = Syncfusion.Windows.Forms.Office2007Theme.Default;
			this.groupBar.PopupClientSize = new System.Drawing.Size(0, 0);
			this.groupBar.SelectedItem = 0;
			this.groupBar.StackedMode = true;
			this.groupBar.VisualStyle = Syncfusion.Windows.Forms.VisualStyle.Office2007;
			this.groupBar.StateChanged += new System.EventHandler(this.GroupBarStateChanged);
			// 
			// tableLayoutPanelPreview
			// 
			resources.ApplyResources(this.tableLayoutPanelPreview, "tableLayoutPanelPreview");
			this.tableLayoutPanelPreview.Controls.Add(this.buttonBrowseInjection, 0, 2);
			this.tableLayoutPanelPreview.Controls.Add(this.m_LabelErrorMessages, 1, 1);
			this.tableLayoutPanelPreview.Controls.Add(this.plotViewer, 0, 0);
			this.tableLayoutPanelPreview.Controls.Add(this.m_PictureBoxSimulationStatus, 0, 1);
			this.tableLayoutPanelPreview.Name = "tableLayoutPanelPreview";
			// 
			// buttonBrowseInjection
			// 
			resources.ApplyResources(this.buttonBrowseInjection, "buttonBrowseInjection");
			this.tableLayoutPanelPreview.SetColumnSpan(this.buttonBrowseInjection, 2);
			this.buttonBrowseInjection.ForeColor = System.Drawing.SystemColors.ControlText;
			this.buttonBrowseInjection.Name = "buttonBrowseInjection";
			this.buttonBrowseInjection.UseVisualStyleBackColor = true;
			this.buttonBrowseInjection.Click += new System.EventHandler(this.OnButtonBrowseInjectionClick);
			// 
			// m_LabelErrorMessages
			// 
			resources.ApplyResources(this.m_LabelErrorMessages, "m_LabelErrorMessages");
			this.m_LabelErrorMessages.Name = "m_LabelErrorMessages";
			// 
			// plotViewer
			// 
			resources.ApplyResources(this.plotViewer, "plotViewer");
			this.plotViewer.BackColor = System.Drawing.Color.AliceBlue;
			this.plotViewer.BackgroundGradientColor1 = System.Drawing.Color.FromArgb(((int)(((byte)(229)))), ((int)(((byte)(239)))), ((int)(((byte)(252)))));
			this.plotViewer.BackgroundGradientColor2 = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(255)))), ((int)(((byte)(255)))));
			this.tableLayoutPanelPreview.SetColumnSpan(this.plotViewer, 2);
			this.plotViewer.HelpTopic = Mivotor.Chromeleon.Help.HelpTopicId.FractionCollectionPreview;
			this.plotViewer.Name = "plotViewer";
			this.plotViewer.Paint += new System.Windows.Forms.PaintEventHandler(this.OnPlotViewerPaint);
			// 
			// m_PictureBoxSimulationStatus
			// 
			resources.ApplyResources(this.m_PictureBoxSimulationStatus, "m_PictureBoxSimulationStatus");
			this.m_PictureBoxSimulationStatus.Name = "m_PictureBoxSimulationStatus";
			this.m_PictureBoxSimulationStatus.TabStop = false;
			// 
			// groupBarItemPreview
			// 
			this.groupBarItemPreview.Client = this.tableLayoutPanelPreview;
			resources.ApplyResources(this.groupBarItemPreview, "groupBarItemPreview");
			// 
			// FractionCollectionPageBase
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.splitContainer);
			this.Name = "FractionCollectionPageBase";
			this.SizeChanged += new System.EventHandler(this.FractionCollectionPageBaseSizeChanged);
			this.splitContainer.Panel2.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.splitContainer)).EndInit();
			this.splitContainer.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.groupBar)).EndInit();
			this.groupBar.ResumeLayout(false);
			this.tableLayoutPanelPreview.ResumeLayout(false);
			this.tableLayoutPanelPreview.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.m_PictureBoxSimulationStatus)).EndInit();
			this.ResumeLayout(false);
		}

		#endregion

		protected Syncfusion.Windows.Forms.Tools.SplitContainerAdv splitContainer;
		protected Syncfusion.Windows.Forms.Tools.GroupBar groupBar;
		protected Syncfusion.Windows.Forms.Tools.GroupBarItem groupBarItemPreview;
		private System.Windows.Forms.TableLayoutPanel tableLayoutPanelPreview;
		private Mivotor.Chromeleon.UserInterface.VisualComponents.ChromatogramView.Controls.ChromatogramPlotViewer plotViewer;
		private System.Windows.Forms.Panel m_ProgressAnimatorPanel;
		private System.Windows.Forms.Label m_LabelErrorMessages;
		private System.Windows.Forms.Button buttonBrowseInjection;
		private System.Windows.Forms.PictureBox m_PictureBoxSimulationStatus;
	}
}
