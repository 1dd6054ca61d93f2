/*
 * Main window of the application: a full-window browser that loads the local site's launch URL on
 * Load and gives its pages this form as window.external. New-window requests from pages open in a
 * ChildForm, which keeps this form disabled until it closes, unless page script has called
 * OpenDefaultBrowser, which sends the next request to the default handler once. SetWindowSize and
 * ClosingIntrmediateWindow shape the next child in the same one-shot way. ValidateUser lets
 * main-page script close the open child and reload registration data. The parameterless
 * constructor relies on Program having started the server first.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Security.Permissions;
using System.Windows.Forms;


namespace PritaVik
{
    [ComVisible(true), PermissionSet(SecurityAction.Demand, Name = "FullTrust")]
    public partial class DalraTor : Form
    {
        #region variables/members
        
        /// <summary>
        /// Reference to the local web server that Program started, copied in the parameterless
        /// constructor.
        /// </summary>
        private Cassini.Server m_oServer;
        /// <summary>
        /// Set from the first command-line argument, or false; the launch URL built by Program
        /// carries its own copy of this value.
        /// </summary>
        private bool bLaunchedFromInstaller;
        public ChildForm m_oForm = null;
        private IContainer components;
        private TFBrowser m_oMainWebBrowser;

        private bool m_bClosingIntermediateWindow;
        private bool m_bMaximizeChildForm;
        private bool m_bOpenNewIE;
        /// <summary>
        /// Launch page address copied from Program.m_strURL; SetupDalratorLocalWebsite navigates to
        /// it.
        /// </summary>
        private string m_strURL;
        private int m_nWidth;
        private int m_nHeight;
        private string m_strNewWindowURL;

        //For failure-scenario, if NewWindow in JS fails then it will open
        //failure/error - page in a new IE.
        [DllImport("shell32.dll")]
        private static extern IntPtr ShellExecute(IntPtr hwnd, string lpOperation, string lpFile, string lpParameters, string lpDirectory, ShowCommands nShowCmd);

        #endregion

        /// <summary>
        /// Only the installer flag and new-window defaults are set here; m_oServer and m_strURL are
        /// left unset, unlike in the parameterless constructor.
        /// </summary>
        public DalraTor(string[] args)
        {
            if (args.Length > 0)
            {
                this.bLaunchedFromInstaller = Convert.ToBoolean(args[0]);
            }
            else
            {
                this.bLaunchedFromInstaller = false;
            }
            this.m_bOpenNewIE = false;
            this.m_strNewWindowURL = string.Empty;
            this.m_bMaximizeChildForm = true;
            this.m_nWidth = 0;
            this.m_nHeight = 0;

            this.InitializeComponent();
        }


        /// <summary>
        /// Reads the server and URL from Program, so it must run after
        /// Program.SetupDalratorLocalWebsite has set them.
        /// </summary>
        public DalraTor()
        {
            this.m_oServer = Program.m_oServer;
            this.m_strURL = Program.m_strURL;
            this.bLaunchedFromInstaller = false;
            this.m_strNewWindowURL = string.Empty;
            this.m_bOpenNewIE = false;
            this.m_bMaximizeChildForm = true;
            this.m_nWidth = 0;
            this.m_nHeight = 0;

            this.InitializeComponent();
        }

        #region Event Handlers

        /// <summary>
        /// This form is disabled while a child is open, so activation is passed on to the child;
        /// otherwise the main browser gets focus and any error from that is ignored.
        /// </summary>
        private void DalraTor_Activated(object sender, EventArgs e)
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
                    this.m_oMainWebBrowser.Focus();
                }
                catch (System.Exception) { }
            }
        }

        /// <summary>
        /// Gives the pages this window as window.external, hooks IE's new-window events and
        /// loads the launch page.
        /// </summary>
        private void DalraTor_Load(object sender, EventArgs e)
        {
            // Set before the first navigation so the launch page already sees window.external, and
            // the hooks are in place before that page can open a window.
            this.m_oMainWebBrowser.ObjectForScripting = this;
            this.m_oMainWebBrowser.HookNewWindow(this.swd_NewWindow2, this.swd_NewWindow3);
            this.SetupDalratorLocalWebsite();
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Arms the handoff with a URL: the next new-window request is cancelled and
        /// strNewWindowURL is launched if it is an absolute http or https URL; swd_NewWindow3
        /// replaces it with the URL IE was opening.
        /// </summary>
        public void OpenDefaultBrowser(bool bOpenNewIE, string strNewWindowURL)
        {
            this.m_strNewWindowURL = strNewWindowURL;
            this.m_bOpenNewIE = bOpenNewIE;
        }

        /// <summary>
        /// Arms the handoff without a URL, so swd_NewWindow3 supplies the address while
        /// swd_NewWindow2 uses whatever URL is still stored.
        /// </summary>
        public void OpenDefaultBrowser(bool bOpenNewIE)
        {
            this.m_bOpenNewIE = bOpenNewIE;
        }

        /// <summary>
        /// Both sizes must be positive; for example, SetWindowSize(640, 480) makes only the next
        /// child 640x480, and a zero or negative size leaves the next child maximized.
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
        /// Makes m_oChildWebBrowser_Quit ignore the next Quit from the child's browser instead of
        /// closing the child.
        /// </summary>
        public void ClosingIntrmediateWindow()
        {
            this.m_bClosingIntermediateWindow = true;
        }

        #endregion

        #region Methods

        //after successful payment transactions and for force-opening page in IE then need to 
        //   open in a new default browser.. IE
        private void OpenBrowser()
        {
            // Cleared before anything else so the handoff covers a single request even if the
            // launch throws.
            this.m_bOpenNewIE = false;
            try
            {
                if (IsWebUrl(this.m_strNewWindowURL))
                {
                    ShellExecute(IntPtr.Zero, "open", this.m_strNewWindowURL, "", "", ShowCommands.SW_SHOWDEFAULT); // Opens in a new tab usually
                }
                this.m_strNewWindowURL = string.Empty;
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error Occured while opening Browser: Error: " + ex.Message);
            }
        }

        private static bool IsWebUrl(string strURL)
        {
            Uri oUri;
            return Uri.TryCreate(strURL, UriKind.Absolute, out oUri) &&
                (oUri.Scheme == Uri.UriSchemeHttp || oUri.Scheme == Uri.UriSchemeHttps);
        }
        #endregion


        /// <summary>
        /// NewWindow2 has no URL argument, so the default-browser path relies on a URL set earlier
        /// through OpenDefaultBrowser(bool, string).
        /// </summary>
        private void swd_NewWindow2(ref object ppDisp, ref bool Cancel)
        {
            if (m_bOpenNewIE == true)
            {
                Cancel = true;
                this.OpenBrowser();
                return;
            }


            this.m_oForm = new ChildForm();
            this.m_oForm.Icon = this.Icon;
            // Stays disabled until m_oForm_FormClosed runs, which gives the child modal behaviour.
            this.Enabled = false;

            if (this.m_bMaximizeChildForm)
            {
                this.m_oForm.WindowState = FormWindowState.Maximized;
                this.m_oForm.MinimumSize = this.Size;
            }
            else
            {
                // Resets so the custom size is used for this child only.
                this.m_bMaximizeChildForm = true;

                this.m_oForm.ClientSize = new Size(this.m_nWidth, this.m_nHeight);
            }
            this.m_oForm.FormClosed += new FormClosedEventHandler(this.m_oForm_FormClosed);
            
            //Goback to the recently loaded url (Since we are intercepting newWindow)
            m_oForm.browser.GoBack();

            //Must Show the form after navigating History Back - so that you can see it
            this.m_oForm.Show();

            // Returning the child browser's ActiveX object makes IE load the page there; it is
            // read after Show, whose Load handler puts the browser on the child form.
            ppDisp = this.m_oForm.browser.ActiveXInstance;

            // These handlers track the child's title and close it on Quit, always through m_oForm.
            m_oForm.browser.Navigated += new WebBrowserNavigatedEventHandler(this.ChildWebBrowser_Navigated);
            m_oForm.browser.DocumentTitleChanged += new EventHandler(this.m_oChildWebBrowser_DocumentTitleChanged);
            m_oForm.browser.Quit += new EventHandler(this.m_oChildWebBrowser_Quit);
        }

        /// <summary>
        /// Same as swd_NewWindow2, but the handoff path first stores bstrUrl, the address IE was
        /// about to open.
        /// </summary>
        private void swd_NewWindow3(ref object pDisp, ref bool Cancel,
            uint dwFlags, string bstrUrlContext, string bstrUrl)
        {
            if (m_bOpenNewIE == true)
            {
                Cancel = true;
                this.m_strNewWindowURL = bstrUrl;
                this.OpenBrowser();
                return;
            }

            this.m_oForm = new ChildForm();
            this.m_oForm.Icon = this.Icon;
            this.Enabled = false;

            if (this.m_bMaximizeChildForm)
            {
                this.m_oForm.WindowState = FormWindowState.Maximized;
                this.m_oForm.MinimumSize = this.Size;
            }
            else
            {
                this.m_bMaximizeChildForm = true;

                this.m_oForm.ClientSize = new Size(this.m_nWidth, this.m_nHeight);
            }
            this.m_oForm.FormClosed += new FormClosedEventHandler(this.m_oForm_FormClosed);

            //Goback to the recently loaded url (Since we are intercepting newWindow)
            m_oForm.browser.GoBack();

            //Must Show the form after navigating History Back - so that you can see it
            this.m_oForm.Show();

            pDisp = this.m_oForm.browser.ActiveXInstance;

            m_oForm.browser.Navigated += new WebBrowserNavigatedEventHandler(this.ChildWebBrowser_Navigated);
            m_oForm.browser.DocumentTitleChanged += new EventHandler(this.m_oChildWebBrowser_DocumentTitleChanged);
            m_oForm.browser.Quit += new EventHandler(this.m_oChildWebBrowser_Quit);
        }


        //Window Callbacks
        private void m_oChildWebBrowser_Quit(object sender, EventArgs e)
        {
            // A Quit armed by ClosingIntrmediateWindow is swallowed once and the flag reset; any
            // other Quit closes the child.
            if (this.m_bClosingIntermediateWindow)
            {
                m_bClosingIntermediateWindow = false;
                return;
            }

            this.m_oForm.Close();
        }

        private void m_oChildWebBrowser_DocumentTitleChanged(object sender, EventArgs e)
        {
            // Keeps the child's caption equal to its page title after each title change and
            // navigation.
            this.m_oForm.Text = this.m_oForm.browser.DocumentTitle;
        }

        private void ChildWebBrowser_Navigated(object sender, WebBrowserNavigatedEventArgs e)
        {
            this.m_oForm.Text = this.m_oForm.browser.DocumentTitle;
        }

        private void m_oForm_FormClosed(object sender, FormClosedEventArgs e)
        {
            // Re-enables this form and drops the child so a later request can open a new one.
            this.Enabled = true;
            m_oForm = null;
        }


        #region JS Call to C#

        /// <summary>
        /// Called from main-page script through window.external, and expects a child to be open,
        /// since m_oForm is used without a check. Close runs FormClosed first, which re-enables
        /// this form and clears m_oForm, and only then is LoadUsersRegistrationData invoked on the
        /// main page with both strings.
        /// </summary>
        public void ValidateUser(string strMessage, string bRegistrationStatus)
        {
            // Code to do the popup before refreshing
            MessageBox.Show(strMessage);

            //close the registration form now
            this.m_oForm.Close();

            //// To call the function on main homepage to reload the user-reg-data
            m_oMainWebBrowser.Document.InvokeScript("LoadUsersRegistrationData", new string[]{ strMessage, bRegistrationStatus });
        }
        #endregion

        /// <summary>
        /// By this point Program has started the server and requested the page once, so the main
        /// browser only has to load m_strURL.
        /// </summary>
        private void SetupDalratorLocalWebsite()
        {
            this.m_oMainWebBrowser.Navigate(this.m_strURL);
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
        /// The browser fills the 792x573 client area with its context menu, shortcuts and drag-drop
        /// off, and the form starts maximized and centered on screen.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DalraTor));
            this.m_oMainWebBrowser = new PritaVik.TFBrowser();
            this.SuspendLayout();
            // 
            // m_oMainWebBrowser
            // 
            this.m_oMainWebBrowser.AllowWebBrowserDrop = false;
            this.m_oMainWebBrowser.Dock = System.Windows.Forms.DockStyle.Fill;
            this.m_oMainWebBrowser.IsWebBrowserContextMenuEnabled = false;
            this.m_oMainWebBrowser.Location = new System.Drawing.Point(0, 0);
            this.m_oMainWebBrowser.MinimumSize = new System.Drawing.Size(20, 20);
            this.m_oMainWebBrowser.Name = "m_oMainWebBrowser";
            this.m_oMainWebBrowser.Size = new System.Drawing.Size(792, 573);
            this.m_oMainWebBrowser.TabIndex = 1;
            this.m_oMainWebBrowser.WebBrowserShortcutsEnabled = false;
            // 
            // DalraTor
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoValidate = System.Windows.Forms.AutoValidate.EnableAllowFocusChange;
            this.ClientSize = new System.Drawing.Size(792, 573);
            this.Controls.Add(this.m_oMainWebBrowser);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Name = "DalraTor";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "DalraTor Courseware";
            this.WindowState = System.Windows.Forms.FormWindowState.Maximized;
            this.Load += new System.EventHandler(this.DalraTor_Load);
            this.Activated += new System.EventHandler(this.DalraTor_Activated);
            this.ResumeLayout(false);
        }

    }
}
