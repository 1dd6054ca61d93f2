using System;
using System.Diagnostics;
using System.IO;
using System.Windows.Forms;
using Xunit;

namespace Tests
{
    public class UninstallerTests
    {
        private static readonly Action Main = delegate
        {
            typeof(TorreMex.TorreMex).Assembly.EntryPoint.Invoke(null, null);
        };

        [Fact]
        public void StartOpensTheDialogUnlessTheCoursewareRuns()
        {
            using (Process oCourseware = Run.Start(typeof(PritaVik.DalraTor).Assembly, Run.TempDir()))
            {
                Assert.Equal(new[] { "DalraTor Courseware Uninstaller" }, Run.Closing(Main));
                oCourseware.Kill();
                oCourseware.WaitForExit();
            }
            Assert.Equal(new[] { "DalraTor MBA Prep Courseware Uninstaller" }, Run.Closing(Main));
        }

        [Fact]
        public void SecondCopyExitsQuietly()
        {
            Assert.Equal(0, Run.SecondCopy(typeof(TorreMex.TorreMex).Assembly));
        }

        [Fact]
        public void UninstallEmptiesTheWebsiteButItsUsersFolders()
        {
            string strDir = Run.TempDir();
            Directory.CreateDirectory(strDir + "/website/lessons/images");
            Directory.CreateDirectory(strDir + "/website/users");
            for (int i = 0; i < 40; ++i)
            {
                File.WriteAllText(strDir + "/website/lessons/page" + i + ".htm", "");
            }
            File.WriteAllText(strDir + "/website/lessons/images/logo.gif", "");
            File.WriteAllText(strDir + "/website/users/progress.xml", "kept");

            TorreMex.TorreMex oForm = Uninstall(strDir);

            Assert.Equal(new[] { strDir + "/website/users" }, Directory.GetDirectories(strDir + "/website", "*", SearchOption.AllDirectories));
            Assert.Equal(new[] { strDir + "/website/users/progress.xml" }, Directory.GetFiles(strDir + "/website", "*", SearchOption.AllDirectories));
            string strLog = File.ReadAllText(strDir + "/uninstall.log");
            Assert.Contains("website/users is required after Uninstall", strLog);
            Assert.Contains("Uninstaller returned: 0", strLog);
            Assert.Equal("/uninstall {3a747f59-c6a4-461f-8355-572732bc111f} /passive",
                File.ReadAllText(strDir + "/msiexec.log").Trim());
            Assert.Equal(1, ((ProgressBar)oForm.Controls["m_progDeleteFiles"]).Value);
            Assert.Equal("100 %", oForm.Controls["m_lblPercentage"].Text);
            Assert.Equal("Dalrator MBA Prep Courseware has been uninstalled successfully.", oForm.Controls["m_lblConfirmMsg"].Text);
            Assert.True(oForm.Visible);
            oForm.Dispose();
        }

        [Fact]
        public void CloseIsRefusedOnceTheUninstallHasStarted()
        {
            TorreMex.TorreMex oForm = new TorreMex.TorreMex();
            oForm.Show();
            ((Button)oForm.Controls["btnCancel"]).PerformClick();
            Assert.True(oForm.IsDisposed);

            oForm = Uninstall(Run.TempDir());
            oForm.Close();
            Assert.False(oForm.IsDisposed);
            ((Button)oForm.Controls["btnCancel"]).PerformClick();
            Assert.True(oForm.IsDisposed);
        }

        /// <summary>
        /// Presses Uninstall with strDir as the current folder, and waits for the dialog's end state.
        /// </summary>
        private static TorreMex.TorreMex Uninstall(string strDir)
        {
            string strOldDir = Environment.CurrentDirectory;
            Environment.CurrentDirectory = strDir;
            try
            {
                TorreMex.TorreMex oForm = new TorreMex.TorreMex();
                oForm.Show();
                ((Button)oForm.Controls["btnUninstall"]).PerformClick();
                Run.Until(() => oForm.Controls["btnCancel"].Text == "Close" && oForm.Enabled);
                return oForm;
            }
            finally
            {
                Environment.CurrentDirectory = strOldDir;
            }
        }
    }
}
