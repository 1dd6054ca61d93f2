/*
 * Runs the uninstaller's dialog and entry point in this process and checks the files, logs and
 * controls that they leave behind. Main starts the entry point, and Run.Closing closes each window
 * that it opens so that its title can be compared. Uninstall sets a temporary folder as the
 * current folder for one press of the button. It then pumps messages until the dialog shows its
 * end state. The website test writes files beside the test runner and deletes them afterwards.
 */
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
            // Passing null for the arguments works only because the entry point takes no
            // parameters.
            typeof(TorreMex.TorreMex).Assembly.EntryPoint.Invoke(null, null);
        };

        [Fact]
        public void StartOpensTheDialogUnlessTheCoursewareRuns()
        {
            using (Process oCourseware = Run.Start(typeof(PritaVik.DalraTor).Assembly, Run.TempDir()))
            {
                // While a courseware process runs, the uninstaller shows a window with this title
                // instead of the usual dialog.
                Assert.Equal(new[] { "DalraTor Courseware Uninstaller" }, Run.Closing(Main));
                oCourseware.Kill();
                // Waiting for the exit removes the process from the process list before the second
                // check runs.
                oCourseware.WaitForExit();
            }
            Assert.Equal(new[] { "DalraTor MBA Prep Courseware Uninstaller" }, Run.Closing(Main));
        }

        [Fact]
        public void SecondCopyExitsQuietly()
        {
            // Unlike the courseware's second copy, this one must exit with code 0.
            Assert.Equal(0, Run.SecondCopy(typeof(TorreMex.TorreMex).Assembly));
        }

        [Fact]
        public void UninstallEmptiesTheWebsiteButItsUsersFolders()
        {
            // The website beside the uninstaller is emptied, not one in the current folder.
            string strWebsite = Path.Combine(Application.StartupPath, "website");
            string strDir = Run.TempDir();
            // This decoy website folder in the current folder must survive the uninstall.
            Directory.CreateDirectory(strDir + "/website/lessons");
            Directory.CreateDirectory(strWebsite + "/lessons/images");
            Directory.CreateDirectory(strWebsite + "/users");
            for (int i = 0; i < 40; ++i)
            {
                File.WriteAllText(strWebsite + "/lessons/page" + i + ".htm", "");
            }
            File.WriteAllText(strWebsite + "/lessons/images/logo.gif", "");
            File.WriteAllText(strWebsite + "/users/progress.xml", "kept");

            TorreMex.TorreMex oForm = Uninstall(strDir);

            Assert.True(Directory.Exists(strDir + "/website/lessons"));
            // Only the users folder and its one file may remain anywhere below the website folder.
            Assert.Equal(new[] { strWebsite + "/users" }, Directory.GetDirectories(strWebsite, "*", SearchOption.AllDirectories));
            Assert.Equal(new[] { strWebsite + "/users/progress.xml" }, Directory.GetFiles(strWebsite, "*", SearchOption.AllDirectories));
            // The users folder that was kept lies beside the test runner, so it is deleted here
            // before later runs.
            Directory.Delete(strWebsite, true);
            string strLog = File.ReadAllText(strDir + "/uninstall.log");
            Assert.Contains("website/users is required after Uninstall", strLog);
            Assert.Contains("Uninstaller returned: 0", strLog);
            // msiexec.log in the current folder must hold exactly this uninstall command with the
            // passive switch.
            Assert.Equal("/uninstall {3a747f59-c6a4-461f-8355-572732bc111f} /passive",
                File.ReadAllText(strDir + "/msiexec.log").Trim());
            // The progress bar ends at 1 while the label reads 100 %.
            Assert.Equal(1, ((ProgressBar)oForm.Controls["m_progDeleteFiles"]).Value);
            Assert.Equal("100 %", oForm.Controls["m_lblPercentage"].Text);
            Assert.Equal("Dalrator MBA Prep Courseware has been uninstalled successfully.", oForm.Controls["m_lblConfirmMsg"].Text);
            Assert.True(oForm.Visible);
            oForm.Dispose();

            // Without a cmd on the PATH msiexec cannot run, and the dialog says so.
            string strPath = Environment.GetEnvironmentVariable("PATH");
            // With PATH narrowed to the temporary folder, no cmd can be found, and the finally
            // block restores PATH even if Uninstall times out.
            Environment.SetEnvironmentVariable("PATH", strDir);
            try
            {
                oForm = Uninstall(strDir);
            }
            finally
            {
                Environment.SetEnvironmentVariable("PATH", strPath);
            }
            Assert.Contains("Failed to execute uninstaller", File.ReadAllText(strDir + "/uninstall.log"));
            // On failure, the confirmation label switches to this two-line text.
            Assert.Equal("Dalrator MBA Prep Courseware could not be uninstalled.\nSee uninstall.log for details.", oForm.Controls["m_lblConfirmMsg"].Text);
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
            // Once an uninstall has run, Close is refused and the form stays alive, and only the
            // Cancel button disposes it.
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
            // Both logs land in the current folder, which the whole test process shares, so it is
            // restored in finally.
            Environment.CurrentDirectory = strDir;
            try
            {
                TorreMex.TorreMex oForm = new TorreMex.TorreMex();
                oForm.Show();
                ((Button)oForm.Controls["btnUninstall"]).PerformClick();
                // The end state is a Cancel button that reads Close on an enabled form.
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
