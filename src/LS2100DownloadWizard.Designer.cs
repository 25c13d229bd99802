namespace QuataTro.UI.LS2100
{
    partial class LS2100DownloadWizard
    {
        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.SuspendLayout();
            // 
            // buttonFinish
            // 
            this.m_FinishButton.Location = new System.Drawing.Point(329, 12);
            this.m_FinishButton.Name = "buttonFinish";
            // 
            // labelTitle
            // 
            this.labelTitle.Name = "labelTitle";
            this.labelTitle.Size = new System.Drawing.Size(498, 18);
            // 
            // LS2100DeviceDownloadWizard
            // 
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.ClientSize = new System.Drawing.Size(498, 405);
            this.ControlBox = false;
            this.Name = "LS2100DownloadWizard";
            this.Text = "Download LS2100 Controller";
            this.Load += new System.EventHandler(this.LS2100DeviceDownloadWizard_Load);
            this.ResumeLayout(false);
        }
        #endregion
    }
}
