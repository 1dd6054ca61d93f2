using System;
using System.Diagnostics;
using System.Windows.Forms;
using System.Net;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.Threading;
using Microsoft.VisualBasic.ApplicationServices;

namespace PritaVik
{
    static class Program
    {
        #region Variables/Member

        public static string m_strURL;
        public static Cassini.Server m_oServer;
        public static bool m_bLaunchedFromInstaller;

        // Import the Dll for this API

        //Code to bring running instance to foreground
        [DllImport("user32.dll")]
        static extern bool SetForegroundWindow(IntPtr hWnd);

        #endregion

        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        [STAThread]
        static void Main(string[] args)
        {
            if (args.Length > 0)
            {
                // Same parsing as DalraTor(string[]): "true" or "false" in any case, and other text
                // throws.
                m_bLaunchedFromInstaller = Convert.ToBoolean(args[0]);
            }
            else
            {
                m_bLaunchedFromInstaller = false;
            }

            string thisprocessname = Process.GetCurrentProcess().ProcessName;
            Process[] processes = Process.GetProcessesByName(thisprocessname);
            // The count includes this process, so 2 means one other copy is running. This copy has
            // no window yet, so the non-zero handle belongs to the other one. The new copy then
            // exits.
            if (processes.Length == 2)
            {
                IntPtr hWnd = processes[0].MainWindowHandle == IntPtr.Zero ? 
                    processes[1].MainWindowHandle : processes[0].MainWindowHandle;

                //Bring the child-form to foreground
                SetForegroundWindow(hWnd);
                return;
            }
            else if (processes.Length > 2)
            {
                // With more than one other copy running, exit without activating any.
                return;
            }

            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);

            PritaVikApp objApp = new PritaVikApp();
            objApp.Run(args);
        }

        #region HELPER_METHODS

        private static void SetupDalratorLocalWebsite()
        {
            //To Setup Local Website/Server
            {
                // Ports are tried upward from 2000 until one can be bound. Each busy port shows a
                // message first, and there is no upper limit.
                int nPort = 2000;
                bool bPortFound = false;

                while (!bPortFound)
                {
                    // Choose the same IP address the server uses for binding
                    IPAddress addr = Dns.GetHostEntry("localhost").AddressList[0];
                    try
                    {
                        TcpListener lstnr = new TcpListener(addr, nPort);
                        // Starting and stopping the listener only tests the port and releases it
                        // for Cassini.
                        lstnr.Start();
                        lstnr.Stop();

                        bPortFound = true;
                    }
                    catch (SocketException se)
                    {
                        MessageBox.Show(se.Message, "kaboom");
                        nPort++;
                    }
                }


                string physicalPath = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) +
                    "\\DalraTor\\WebSite\\";
                string appVPath = "/";

                m_oServer = new Cassini.Server(nPort, appVPath, physicalPath);
                m_oServer.Start();

                m_strURL = m_oServer.RootUrl + "DesktopApp/Launch.aspx?bInstallerLaunch=" +
                m_bLaunchedFromInstaller.ToString();
            }

            // Requests the launch page once and blocks three seconds for the server to serve it
            // while the splash screen shows.
            WebBrowser oWebBrowser = new WebBrowser();
            oWebBrowser.Navigate(m_strURL);
            Thread.Sleep(3000);//To give time for the Web-Page to be served by local Cassini
            oWebBrowser.Dispose();
        }
        #endregion


        #region VisualBasicClass



        /// <summary>
        /// Application model that shows a splash screen at startup, starts the
        /// local website and then creates the main application window.
        /// </summary>
        private class PritaVikApp : WindowsFormsApplicationBase
        {
            #region Overriden Methods

            /// <summary>
            /// Called when the application starts. Creates the 
            /// splash screen, which is shown when the application first launches.
            /// </summary>
            protected override void OnCreateSplashScreen()
            {
                this.SplashScreen = new frmSplashScreen();
            }


            /// <summary>
            /// Called when the application starts. Creates the 
            /// main form for the application.
            /// </summary>
            protected override void OnCreateMainForm()
            {
                //To setup web app
                SetupDalratorLocalWebsite();

                // Must follow SetupDalratorLocalWebsite, since the parameterless DalraTor
                // constructor copies the server and URL set there.
                this.MainForm = new DalraTor();//Application MainForm
            }
            #endregion
        }

        #endregion

    }
}
