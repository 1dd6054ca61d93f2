using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Windows.Forms;
using PritaVik;
using Xunit;

namespace Tests
{
    public class CoursewareTests
    {
        [Fact]
        public void StartServesTheLaunchPageToTheMainWindow()
        {
            object oApp = Activator.CreateInstance(typeof(Program).GetNestedType("PritaVikApp", BindingFlags.NonPublic), true);
            // A busy port shows a message and the next one is tried.
            Run.Closing(() => Run.Call(oApp, "OnCreateMainForm"));

            Assert.Matches(@"^http://localhost:\d+/DesktopApp/Launch\.aspx\?bInstallerLaunch=False$", Program.m_strURL);
            Assert.Equal(File.ReadAllText(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) +
                "/DalraTor/WebSite/DesktopApp/Launch.aspx"), new WebClient().DownloadString(Program.m_strURL));

            DalraTor oMain = (DalraTor)oApp.GetType().GetProperty("MainForm", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(oApp);
            oMain.Show();
            Assert.Same(oMain, oMain.Controls.OfType<TFBrowser>().Single().ObjectForScripting);
            oMain.Close();

            ChildForm oChild = new ChildForm();
            oChild.Show();
            Assert.Same(oChild.browser, oChild.Controls.OfType<TFBrowser>().Single());
            Assert.Same(oChild, oChild.browser.ObjectForScripting);
            oChild.Close();
        }

        [Fact]
        public void SecondCopyExitsAndLeavesTheFirstRunning()
        {
            // Bringing the first copy's window to the front needs user32, which Mono lacks.
            Assert.NotEqual(0, Run.SecondCopy(typeof(DalraTor).Assembly));
        }

        [Fact]
        public void NewWindowOpensAChildThatHoldsItsOpenerUntilItCloses()
        {
            DalraTor oMain = new DalraTor();
            oMain.Show();
            Assert.False(NewWindow(oMain));
            ChildForm oChild = oMain.m_oForm;
            Assert.True(oChild.Visible);
            // Xvfb has no window manager to report a window maximized; the maximized branch also
            // keeps the child no smaller than its opener.
            Assert.Equal(oMain.Size, oChild.MinimumSize);
            Assert.False(oMain.Enabled);

            // A child opens its own children the same way, once at the size that its page set.
            oChild.SetWindowSize(400, 300);
            NewWindow(oChild);
            ChildForm oGrandChild = oChild.m_oForm;
            Assert.Equal(new Size(400, 300), oGrandChild.ClientSize);
            Assert.False(oChild.Enabled);
            oGrandChild.Text = "old";
            Run.Call(oChild, "browser_DocumentTitleChanged", null, EventArgs.Empty);
            Assert.Equal(oGrandChild.browser.DocumentTitle, oGrandChild.Text);

            // The page closing its window closes the child, but not once after ClosingIntrmediateWindow.
            oChild.ClosingIntrmediateWindow();
            Run.Call(oChild, "browser_Quit", null, EventArgs.Empty);
            Assert.False(oGrandChild.IsDisposed);
            Run.Call(oChild, "browser_Quit", null, EventArgs.Empty);
            Assert.True(oGrandChild.IsDisposed);
            Assert.True(oChild.Enabled);
            Assert.Null(oChild.m_oForm);
            NewWindow(oChild);
            Assert.Equal(oChild.Size, oChild.m_oForm.MinimumSize);
            oChild.m_oForm.Close();

            Run.Call(oMain, "m_oChildWebBrowser_Quit", null, EventArgs.Empty);
            Assert.True(oChild.IsDisposed);
            Assert.True(oMain.Enabled);
            oMain.Close();
        }

        [Fact]
        public void ScriptCallsSteerTheNextWindow()
        {
            DalraTor oMain = new DalraTor();
            oMain.Show();

            // The next new window goes to the system browser instead, which Mono's missing shell32
            // turns into the error message.
            oMain.OpenDefaultBrowser(true, "http://localhost/payment");
            Assert.Single(Run.Closing(() => Assert.True(NewWindow(oMain))));
            Assert.Null(oMain.m_oForm);
            Assert.True(oMain.Enabled);

            oMain.SetWindowSize(0, 300);
            Assert.False(NewWindow(oMain));
            Assert.Equal(oMain.Size, oMain.m_oForm.MinimumSize);
            oMain.m_oForm.Close();
            oMain.SetWindowSize(640, 480);
            NewWindow(oMain);
            Assert.Equal(new Size(640, 480), oMain.m_oForm.ClientSize);

            // ValidateUser shows the message and closes the registration child; Mono's browser then
            // has no document whose LoadUsersRegistrationData it could call.
            ChildForm oChild = oMain.m_oForm;
            Assert.Single(Run.Closing(() => Assert.Throws<NullReferenceException>(() => oMain.ValidateUser("Registered", "True"))));
            Assert.True(oChild.IsDisposed);
            Assert.True(oMain.Enabled);
            oMain.Close();
        }

        /// <summary>
        /// Raises IE's NewWindow3 on a form's handler and returns whether it cancelled the window. Mono's
        /// browser has no ActiveXInstance to hand back for the child.
        /// </summary>
        private static bool NewWindow(Form oOpener)
        {
            object[] aoArgs = { null, false, 0u, "", "http://localhost/popup" };
            try
            {
                Run.Call(oOpener, "swd_NewWindow3", aoArgs);
            }
            catch (NotSupportedException)
            {
            }
            return (bool)aoArgs[1];
        }
    }
}
