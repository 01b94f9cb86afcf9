namespace LanotaliumLauncher
{
    partial class LL
    {
        /// <summary>
        /// 必需的设计器变量。
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// 清理所有正在使用的资源。
        /// </summary>
        /// <param name="disposing">如果应释放托管资源，为 true；否则为 false。</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows 窗体设计器生成的代码

        /// <summary>
        /// 设计器支持所需的方法 - 不要
        /// 使用代码编辑器修改此方法的内容。
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(LL));
            this.LLTitle = new System.Windows.Forms.Label();
            this.LLLaunch = new System.Windows.Forms.Button();
            this.LLStatus = new System.Windows.Forms.Label();
            this.LLRedownload = new System.Windows.Forms.Button();
            this.LLGitSelect = new System.Windows.Forms.ComboBox();
            this.LLGitSource = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // LLTitle
            // 
            resources.ApplyResources(this.LLTitle, "LLTitle");
            this.LLTitle.BackColor = System.Drawing.Color.Transparent;
            this.LLTitle.ForeColor = System.Drawing.Color.Black;
            this.LLTitle.Name = "LLTitle";
            // 
            // LLLaunch
            // 
            resources.ApplyResources(this.LLLaunch, "LLLaunch");
            this.LLLaunch.BackColor = System.Drawing.Color.Transparent;
            this.LLLaunch.FlatAppearance.BorderColor = System.Drawing.SystemColors.HotTrack;
            this.LLLaunch.FlatAppearance.MouseDownBackColor = System.Drawing.Color.Silver;
            this.LLLaunch.FlatAppearance.MouseOverBackColor = System.Drawing.Color.Gainsboro;
            this.LLLaunch.ForeColor = System.Drawing.SystemColors.ControlText;
            this.LLLaunch.Name = "LLLaunch";
            this.LLLaunch.UseVisualStyleBackColor = false;
            this.LLLaunch.Click += new System.EventHandler(this.LLLaunch_Click);
            // 
            // LLStatus
            // 
            resources.ApplyResources(this.LLStatus, "LLStatus");
            this.LLStatus.BackColor = System.Drawing.Color.Transparent;
            this.LLStatus.Name = "LLStatus";
            // 
            // LLRedownload
            // 
            resources.ApplyResources(this.LLRedownload, "LLRedownload");
            this.LLRedownload.BackColor = System.Drawing.Color.Transparent;
            this.LLRedownload.ForeColor = System.Drawing.SystemColors.ControlText;
            this.LLRedownload.Name = "LLRedownload";
            this.LLRedownload.UseVisualStyleBackColor = false;
            this.LLRedownload.Click += new System.EventHandler(this.LLRedownload_Click);
            // 
            // LLGitSelect
            // 
            resources.ApplyResources(this.LLGitSelect, "LLGitSelect");
            this.LLGitSelect.FormattingEnabled = true;
            this.LLGitSelect.Items.AddRange(new object[] {
            resources.GetString("LLGitSelect.Items"),
            resources.GetString("LLGitSelect.Items1")});
            this.LLGitSelect.Name = "LLGitSelect";
            // 
            // LLGitSource
            // 
            resources.ApplyResources(this.LLGitSource, "LLGitSource");
            this.LLGitSource.BackColor = System.Drawing.Color.Transparent;
            this.LLGitSource.Name = "LLGitSource";
            // 
            // LL
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.SystemColors.Control;
            this.Controls.Add(this.LLGitSource);
            this.Controls.Add(this.LLGitSelect);
            this.Controls.Add(this.LLRedownload);
            this.Controls.Add(this.LLStatus);
            this.Controls.Add(this.LLLaunch);
            this.Controls.Add(this.LLTitle);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "LL";
            this.Shown += new System.EventHandler(this.LL_Shown);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.Label LLTitle;
        private System.Windows.Forms.Button LLLaunch;
        private System.Windows.Forms.Label LLStatus;
        private System.Windows.Forms.Button LLRedownload;
        private System.Windows.Forms.ComboBox LLGitSelect;
        private System.Windows.Forms.Label LLGitSource;
    }
}
