namespace ZendaVik.SqlScriptGenerator
{
    partial class ServerExplorerWindow
    {
        /// <summary>
        /// Designer variable used to keep track of non-visual components.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Disposes resources used by the control.
        /// </summary>
        /// <param name="disposing">
        /// true to release both managed and unmanaged resources; false to release
        /// only unmanaged resources.
        /// </param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// This method is required for Windows Forms designer support.
        /// Do not change the method contents inside the source code editor. The Forms designer might
        /// not be able to load this method if it was changed manually.
        /// </summary>
        private void InitializeComponent()
        {
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ServerExplorerWindow));
			this.ServerPanel = new WeifenLuo.WinFormsUI.Docking.DockPanel();
			this.SuspendLayout();
			// 
			// ServerPanel
			// 
			this.ServerPanel.ActiveAutoHideContent = null;
			this.ServerPanel.Dock = System.Windows.Forms.DockStyle.Fill;
			this.ServerPanel.Location = new System.Drawing.Point(0, 0);
			this.ServerPanel.Name = "ServerPanel";
			this.ServerPanel.Size = new System.Drawing.Size(292, 266);
			this.ServerPanel.TabIndex = 8;
			// 
			// ServerExplorerWindow
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(292, 266);
			this.Controls.Add(this.ServerPanel);
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.Name = "ServerExplorerWindow";
			this.ShowHint = WeifenLuo.WinFormsUI.Docking.DockState.DockLeft;
			this.ShowInTaskbar = false;
			this.TabText = "Server Explorer";
			this.Text = "Server Explorer";
			this.Load += new System.EventHandler(this.ServerExplorerForm_Load);
			this.ResumeLayout(false);

        }

        #endregion

		private WeifenLuo.WinFormsUI.Docking.DockPanel ServerPanel;
		private System.Windows.Forms.ImageList imageList;
        private System.Windows.Forms.TreeView serversExplorer;
    }
}
