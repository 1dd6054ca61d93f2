/*
 * WebBrowser subclass with the context menu and browser shortcuts turned off. It lets a form
 * attach IE's new-window events, and it raises Quit when a child window of the control is
 * destroyed.
 */
using System;
using System.Windows.Forms;

namespace PritaVik
{
    public class TFBrowser : WebBrowser
    {
        public TFBrowser()
        {
            IsWebBrowserContextMenuEnabled = false;
            WebBrowserShortcutsEnabled = false;
        }

        /// <summary>
        /// Hooks IE's new-window events on the browser's ActiveX instance, which Mono's WebBrowser
        /// lacks.
        /// </summary>
        public void HookNewWindow(SHDocVw.DWebBrowserEvents2_NewWindow2EventHandler oNewWindow2,
            SHDocVw.DWebBrowserEvents2_NewWindow3EventHandler oNewWindow3)
        {
            try
            {
                // A NotSupportedException here is swallowed, which leaves both handlers unattached
                // without any error.
                SHDocVw.WebBrowser swd = (SHDocVw.WebBrowser)this.ActiveXInstance;
                swd.NewWindow2 += oNewWindow2;
                swd.NewWindow3 += oNewWindow3;
            }
            catch (NotSupportedException) { }
        }

        #region QUIT Callback Code

        /// <summary>
        /// The delegate is copied first, so the null check and the call both use the same handler
        /// list.
        /// </summary>
        protected void OnQuit()
        {
            EventHandler tfEvent = Quit;
            if (tfEvent != null)
            {
                tfEvent(this, EventArgs.Empty);
            }
        }

        public event EventHandler Quit;

        /// Callbacks for QUIT event 
        protected override void WndProc(ref Message m)
        {
            // The low 16 bits of WParam name the child event; for example, WParam 0x00010002 gives
            // 2.
            int nLowWord = (int)(m.WParam.ToInt64() & 0xffff);

            const int WM_PARENTNOTIFY = 0x0210;

            if (m.Msg == WM_PARENTNOTIFY)
            {
                //If the child window is being destroyed (WM_DESTROY) then call QUIT
                if (nLowWord == 0x2)
                {
                    OnQuit();
                }
            }

            // Every message, including WM_PARENTNOTIFY, still reaches the base handler after Quit
            // is raised.
            base.WndProc(ref m);
        }

        #endregion
    }
}
