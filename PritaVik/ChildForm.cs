/*
 * Hosts a browser in a secondary window that opens when a page tries to open a new window, and
 * handles the same requests from its own pages by opening a further ChildForm. Pages reach the
 * public methods through window.external. OpenDefaultBrowser arms a one-shot handoff of the next
 * new window to the default handler, SetWindowSize sizes only the next child, and
 * ClosingIntrmediateWindow lets one browser Quit pass without closing the child. While a child is
 * open this form stays disabled and forwards activation to it, and the child's FormClosed
 * re-enables it and clears m_oForm.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Security.Permissions;
using System.Windows.Forms;

namespace PritaVik
{
    [ComVisible(true), PermissionSet(SecurityAction.Demand, Name = "FullTrust")]
    public partial class ChildForm : Form
    {
        /// <summary>
        /// The child window currently open from this one, or null; m_oForm_FormClosed sets it back
        /// to null.
        /// </summary>
        public ChildForm m_oForm = null;
        /// <summary>
        /// One-shot flag set by ClosingIntrmediateWindow and used up by browser_Quit, which then
        /// skips closing the child once.
        /// </summary>
        private bool m_bClosingIntermediateWindow;
        private IContainer components;
        /// <summary>
        /// True means the next child opens maximized; SetWindowSize clears it and the next
        /// new-window handler sets it back after using the size.
        /// </summary>
        private bool m_bMaximizeChildForm;
        /// <summary>
        /// One-shot flag: when true, the next new-window request is cancelled and sent to
        /// OpenBrowser, which clears it.
        /// </summary>
        private bool m_bOpenNewIE;
        private TFBrowser m_oBrowser;
        private int m_nWidth;
        private int m_nHeight;
        private string m_strNewWindowURL;

        //For failure-scenario, if NewWindow in JS fails then it will open
        //failure/error - page in a new IE.
        [DllImport("shell32.dll")]
        private static extern IntPtr ShellExecute(IntPtr hwnd, string lpOperation, string lpFile, string lpParameters, string lpDirectory, ShowCommands nShowCmd);

        #region Constructor

        public ChildForm()
        {
            this.InitializeComponent();

            this.m_bOpenNewIE = false;
            this.m_bMaximizeChildForm = true;
            this.m_nWidth = 0;
            this.m_nHeight = 0;
            this.m_strNewWindowURL = string.Empty;

            // The browser is created here but only placed on the form in ChildForm_Load, when the
            // form is first shown.
            this.m_oBrowser = new TFBrowser();
        }

        #endregion

        #region Properties

        public TFBrowser browser
        {
            get
            {
                return m_oBrowser;
            }
            private set
            {
                this.m_oBrowser = value;
            }
        }

        #endregion

        #region Public Methods

        public void OpenDefaultBrowser(bool bOpenNewIE, string strNewWindowURL)
        {
            this.m_strNewWindowURL = strNewWindowURL;
            this.m_bOpenNewIE = bOpenNewIE;
        }

        public void OpenDefaultBrowser(bool bOpenNewIE)
        {
            this.m_bOpenNewIE = bOpenNewIE;
        }

        /// <summary>
        /// Both sizes must be positive or the call is ignored. For example, SetWindowSize(800, 600)
        /// makes the next child open with an 800x600 client area and the one after that maximized
        /// again, while SetWindowSize(0, 600) changes nothing.
        /// </summary>
        public void SetWindowSize(int nWidth, int nHeight)
        {
            if (nWidth > 0 && nHeight > 0)
            {
                this.m_bMaximizeChildForm = false;
                this.m_nWidth = nWidth;
                this.m_nHeight = nHeight;
            }
        }

        /// <summary>
        /// Makes browser_Quit ignore the next Quit event from the child's browser instead of
        /// closing the child.
        /// </summary>
        public void ClosingIntrmediateWindow()
        {
            m_bClosingIntermediateWindow = true;
        }

        #endregion

        #region Event Handlers

        /// <summary>
        /// This form is disabled while a child is open, so activating it hands activation to the
        /// child to keep the child in front; otherwise focus goes to the browser and any error from
        /// that is ignored.
        /// </summary>
        private void ChildForm_Activated(object sender, EventArgs e)
        {
            if (m_oForm != null)
            {
                m_oForm.Activate();
            }
            else
            {
                try
                {
                    //Code to set focus on browser conrols
                    this.browser.Focus();
                }
                catch (System.Exception) { }
            }
        }

        /// <summary>
        /// Puts the browser on the form, gives its pages this window as window.external and hooks
        /// IE's new-window events.
        /// </summary>
        private void ChildForm_Load(object sender, EventArgs e)
        {
            this.browser.Dock = DockStyle.Fill;
            this.Controls.Add(this.browser);
            this.browser.ObjectForScripting = this;
            this.browser.HookNewWindow(this.swd_NewWindow2, this.swd_NewWindow3);
        }
        #endregion

   
  
        #region Methods

        //after successful payment transactions and for force-opening page in IE then need to 
        //   open in a new default browser.. IE
        private void OpenBrowser()
        {
            // Cleared first so the handoff applies to one request only, even if the launch throws.
            this.m_bOpenNewIE = false;
            try
            {
                // Only absolute http or https URLs are launched; anything else is dropped without
                // a message, and the stored URL is then cleared.
                if (IsWebUrl(this.m_strNewWindowURL))
                {
                    ShellExecute(IntPtr.Zero, "open", this.m_strNewWindowURL, "", "", ShowCommands.SW_SHOWDEFAULT); // Opens in a new tab usually
                }
                this.m_strNewWindowURL = string.Empty;
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error Occured while opening Browser:\n" + 
                    "For the URL: " + this.m_strNewWindowURL + "\n" + 
                    "Error: " + ex.Message, "DalraTor MBA Prep Courseware");
            }
        }

        /// <summary>
        /// Uri.TryCreate rejects relative text, so "page.aspx" gives false; an absolute URL with
        /// another scheme, such as mailto, also gives false.
        /// </summary>
        private static bool IsWebUrl(string strURL)
        {
            Uri oUri;
            return Uri.TryCreate(strURL, UriKind.Absolute, out oUri) &&
                (oUri.Scheme == Uri.UriSchemeHttp || oUri.Scheme == Uri.UriSchemeHttps);
        }

        #endregion





        /// <summary>
        /// NewWindow2 carries no target URL, so the default-browser path here launches whatever URL
        /// OpenDefaultBrowser(bool, string) stored earlier.
        /// </summary>
        private void swd_NewWindow2(ref object ppDisp, ref bool Cancel)
        {
            if (m_bOpenNewIE)
            {
                Cancel = true;
                this.OpenBrowser();
                return;
            }

            this.m_oForm = new ChildForm();
            this.m_oForm.Icon = this.Icon;
            // Stays disabled until m_oForm_FormClosed runs, so the child behaves like a modal
            // dialog.
            this.Enabled = false;

            if (m_bMaximizeChildForm)
            {
                m_oForm.WindowState = FormWindowState.Maximized;
                // The maximized child can't be restored to a size smaller than this form.
                m_oForm.MinimumSize = this.Size;
            }
            else
            {
                // Reset so the size from SetWindowSize applies to this one child only.
                m_bMaximizeChildForm = true;

                m_oForm.ClientSize = new Size(m_nWidth, m_nHeight);
            }
            m_oForm.FormClosed += new FormClosedEventHandler(m_oForm_FormClosed);


            //Goback to the recently loaded url (Since we are intercepting newWindow)
            m_oForm.browser.GoBack();

            //Must Show the form after navigating History Back - so that you can see it
            this.m_oForm.Show();
       
            // Handing back the new browser's ActiveX object makes IE load the requested page in
            // this child instead of a window of its own. It is read after Show because Show runs
            // ChildForm_Load, which puts the browser on the form and so creates the control.
            ppDisp = m_oForm.browser.ActiveXInstance;

            // Hooked on the child's browser so the child's title follows its page and its Quit
            // closes the child.
            m_oForm.browser.Navigated += new WebBrowserNavigatedEventHandler(browser_Navigated);
            m_oForm.browser.DocumentTitleChanged += new EventHandler(browser_DocumentTitleChanged);
            m_oForm.browser.Quit += new EventHandler(browser_Quit);
        }

        /// <summary>
        /// Same steps as swd_NewWindow2, except that the default-browser path stores bstrUrl, the
        /// URL IE was about to open, replacing any URL set through OpenDefaultBrowser.
        /// </summary>
        private void swd_NewWindow3(ref object ppDisp, ref bool Cancel, 
            uint dwFlags, string bstrUrlContext, string bstrUrl)
        {
            if (m_bOpenNewIE)
            {
                Cancel = true;
                this.m_strNewWindowURL = bstrUrl;
                this.OpenBrowser();
                return;
            }

            this.m_oForm = new ChildForm();
            this.m_oForm.Icon = this.Icon;
            this.Enabled = false;

            if (m_bMaximizeChildForm)
            {
                m_oForm.WindowState = FormWindowState.Maximized;
                m_oForm.MinimumSize = this.Size;
            }
            else
            {
                m_bMaximizeChildForm = true;

                m_oForm.ClientSize = new Size(m_nWidth, m_nHeight);
            }
            m_oForm.FormClosed += new FormClosedEventHandler(m_oForm_FormClosed);

            //Goback to the recently loaded url (Since we are intercepting newWindow)
            m_oForm.browser.GoBack();

            //Must Show the form after navigating History Back - so that you can see it
            this.m_oForm.Show();

            ppDisp = m_oForm.browser.ActiveXInstance;

            m_oForm.browser.Navigated += new WebBrowserNavigatedEventHandler(browser_Navigated);
            m_oForm.browser.DocumentTitleChanged += new EventHandler(browser_DocumentTitleChanged);
            m_oForm.browser.Quit += new EventHandler(browser_Quit);
        }

        //Window Callbacks
        private void browser_DocumentTitleChanged(object sender, EventArgs e)
        {
            // Both title handlers read m_oForm, the child most recently opened from this form.
            m_oForm.Text = m_oForm.browser.DocumentTitle;
        }

        private void browser_Navigated(object sender, WebBrowserNavigatedEventArgs e)
        {
            m_oForm.Text = m_oForm.browser.DocumentTitle;
        }

        private void m_oForm_FormClosed(object sender, FormClosedEventArgs e)
        {
            // Re-enables this form and forgets the child so the next new-window request can create
            // another one.
            this.Enabled = true;
            m_oForm = null;
        }

        /// <summary>
        /// TFBrowser raises this when a child window of the browser control is destroyed. It closes
        /// the child unless ClosingIntrmediateWindow armed the skip, which is used up here.
        /// </summary>
        private void browser_Quit(object sender, EventArgs e)
        {
            if (m_bClosingIntermediateWindow)
            {
                m_bClosingIntermediateWindow = false;
                return;
            }

            this.m_oForm.Close();
        }

        #region IDisposable Members

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #endregion

        /// <summary>
        /// Gives a fixed dialog frame with no maximize or minimize box and no taskbar button,
        /// centered on its parent; Load and Activated are wired here.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ChildForm));
            this.SuspendLayout();
            // 
            // ChildForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(579, 311);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.KeyPreview = true;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ChildForm";
            this.ShowInTaskbar = false;
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Load += new System.EventHandler(this.ChildForm_Load);
            this.Activated += new System.EventHandler(this.ChildForm_Activated);
            this.ResumeLayout(false);
        }
    }
}
