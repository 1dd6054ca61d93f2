/*
 * Builds a borderless white 400 by 160 window, centred and kept off the taskbar, with a bold title
 * above a loading line.
 */
using System.Windows.Forms;

namespace PritaVik
{
    /// <summary>
    /// Shown by PritaVikApp while the local website starts.
    /// </summary>
    public class frmSplashScreen : Form
    {
        #region variables/members

        private Label m_lblTitle;
        private Label m_lblLoading;

        #endregion

        public frmSplashScreen()
        {
            this.InitializeComponent();
        }

        private void InitializeComponent()
        {
            this.m_lblTitle = new System.Windows.Forms.Label();
            this.m_lblLoading = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // m_lblTitle
            // 
            this.m_lblTitle.Font = new System.Drawing.Font(this.Font.FontFamily, 18F, System.Drawing.FontStyle.Bold);
            this.m_lblTitle.Location = new System.Drawing.Point(12, 40);
            this.m_lblTitle.Name = "m_lblTitle";
            this.m_lblTitle.Size = new System.Drawing.Size(376, 40);
            this.m_lblTitle.Text = "DalraTor Courseware";
            this.m_lblTitle.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // m_lblLoading
            // 
            this.m_lblLoading.Location = new System.Drawing.Point(12, 100);
            this.m_lblLoading.Name = "m_lblLoading";
            this.m_lblLoading.Size = new System.Drawing.Size(376, 20);
            this.m_lblLoading.Text = "Loading...";
            this.m_lblLoading.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // frmSplashScreen
            // 
            this.BackColor = System.Drawing.Color.White;
            this.ClientSize = new System.Drawing.Size(400, 160);
            this.Controls.Add(this.m_lblTitle);
            this.Controls.Add(this.m_lblLoading);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.Name = "frmSplashScreen";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.ResumeLayout(false);
        }
    }
}
