/*
 * Starts the uninstaller window only when three checks pass in order: no other copy of this
 * executable is running, the user holds the Administrator role, and no process named DalraTor is
 * running. Each failed check ends Main before any visual style or form is set up, and the last two
 * show a message box first.
 */
using System;
using System.Windows.Forms;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Security.Principal;

namespace TorreMex
{
    static class Program {
        [DllImport("User32.dll", CharSet = CharSet.Unicode)]
        static extern bool SetForegroundWindow(IntPtr hWnd);

        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        [STAThread]
        static void Main() {
            String strProcName = Process.GetCurrentProcess().ProcessName;
            // The list includes this process itself, so a count of two or more means another
            // instance with the same name is already open, and this one quits silently.
            Process[] arrProc = Process.GetProcessesByName(strProcName);
            if (arrProc.Length >= 2) {
                return;
            }

            if (!IsUserAdministrator()) {
                MessageBox.Show("Please login as an administrator to uninstall DalraTor Courseware.");
                return;
            }
            
            strProcName = "DalraTor";
            arrProc = Process.GetProcessesByName(strProcName);
            if (arrProc.Length > 0) {
                String strMsg = "Dalrator Courseware is running on your machine." +
                    "\n Please exit the application first.";

                MessageBox.Show(strMsg, "DalraTor Courseware Uninstaller");
                return;
            }

            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            Application.Run(new TorreMex());
        }

        /// <summary>
        /// Helper to determine whether user is admin or not
        /// </summary>
        public static bool IsUserAdministrator() {
            // Any exception while reading the identity or checking the role is treated as not an
            // administrator.
            bool isAdmin;
            try {
                //get the currently logged in user
                WindowsIdentity user = WindowsIdentity.GetCurrent();
                WindowsPrincipal principal = new WindowsPrincipal(user);
                isAdmin = principal.IsInRole(WindowsBuiltInRole.Administrator);
            } catch (UnauthorizedAccessException) {
                isAdmin = false;
            } catch (Exception) {
                isAdmin = false;
            }
            return isAdmin;
        }
    }
}
