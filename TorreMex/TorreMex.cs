/*
 * Runs the uninstall from a confirm dialog and one worker thread. Clicking Uninstall starts clean
 * on a new thread, which empties the website folder beside the executable while a progress bar
 * advances. It then hides the dialog, runs msiexec to remove the product by its code, waits for
 * it, and shows the dialog again with a result message. UI changes from the worker go through
 * Invoke onto the form's thread. Once deletion starts, the close box is blocked, and the Close
 * button is the way out.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Threading;
using System.Windows.Forms;

namespace TorreMex {
    public partial class TorreMex : Form {
        /// <summary>
        /// This is a relative path, so the log lands in the process's current working directory,
        /// which need not be the executable's folder.
        /// </summary>
        static string g_strLogFile = ".\\uninstall.log";
        private static string g_strDirectoryToClean;

        delegate void SetProcessingVisibleCallback(bool bVisible);
        delegate void IncrementProgressCallback();
        delegate void ChangeDlgCallback(Boolean value);

        private bool m_bWIP;
        private bool m_bDeleted;
        private int m_nDotCount;


        /// <summary>
        /// This is the number of deleted files per progress bar step; the bar's Maximum is the
        /// total file count divided by this.
        /// </summary>
        private int PROGRESS_STEP = 30;
        private int m_nFileCounter;
        private int m_nTotalFiles;
        private int m_nUninstallerExitCode;

        // background task to clear the directory and uninstall active MSI
        private Thread m_thCleaner;
        private String DALRATOR_PRODUCT_CODE = "{3a747f59-c6a4-461f-8355-572732bc111f}";

        public TorreMex() {
            m_bWIP = false;
            m_bDeleted = false;
            m_nDotCount = 0;
            m_nFileCounter = 1;

            // The website folder lies beside the uninstaller, wherever it was started from.
            g_strDirectoryToClean = Path.Combine(Application.StartupPath, "website");

            InitializeComponent();

            this.m_lblProcessing.Visible = false;
            this.m_progDeleteFiles.Visible = false;
            this.m_lblPercentage.Visible = false;

            m_lblConfirmMsg.Text = "Are you sure you want to uninstall DalraTor MBA Prep Courseware?\nThis process will take a few minutes.";

            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.OnTFUninstallerFormClosing);
        }

        /**
       * To catch Close button click
       * @param   sender, e   FormClosingEvenHandler params
       */
        private void OnTFUninstallerFormClosing(object sender, System.Windows.Forms.FormClosingEventArgs e) {
            // While m_bWIP is true, every close request is cancelled. The flag is set when
            // progress is first shown and is cleared only by OnCancelClick, just before it closes
            // the form.
            e.Cancel = this.m_bWIP;
        }

        /**
       * To catch Uninstall button click
       * @param   sender, e   Click event params
       */
        private void OnUninstallClick(object sender, System.EventArgs e) {
            // Disable buttons
            this.btnCancel.Enabled = false;
            this.btnUninstall.Enabled = false;
            this.m_lblConfirmMsg.Text = "Uninstalling DalraTor MBA Prep Courseware...";

            m_thCleaner = new Thread(new ThreadStart(clean));
            m_thCleaner.Start();
        }

        /**
       * To catch Cancel button click
       * @param   sender, e   Click event params
       */
        private void OnCancelClick(object sender, System.EventArgs e) {
            // Clearing the flag first lets the FormClosing handler allow this close; after the
            // uninstall, this button is relabelled Close.
            this.m_bWIP = false;
            this.Close();
        }

        /*
       * everythign in a different thread therwise the form is unresponsive
       */
        public void clean() {
            // show progress bar
            ShowProcessingProgress(true);

            // clean the directory
            EmptyDirectory(g_strDirectoryToClean);
            
            // hide show progress bar
            ShowProcessingProgress(false);

            // uninstall the product
            ChangeDialogState(true);

            // uninstall by product code
            List<String> lsParams = new List<string>();
            // These become msiexec /uninstall <product code> /passive, which removes the product
            // unattended and shows only msiexec's own progress bar.
            lsParams.Add("/uninstall");
            lsParams.Add(DALRATOR_PRODUCT_CODE);
            lsParams.Add("/passive");
            // The exit code is kept in a field because ChangeDialogState(false), marshalled to the
            // UI thread next, reads it to pick the result message.
            m_nUninstallerExitCode = StartMSIUninstaller("msiexec", lsParams);

            ChangeDialogState(false);
        }

        /**
       * To update the progress after a file is deleted
       * @param   none  
       */
        private void IncrementProgress() {
            // This is called from the worker for each deleted file and re-enters itself on the UI
            // thread through a synchronous Invoke, so deletion waits until the label is updated.
            if (this.m_lblProcessing.InvokeRequired) {
                IncrementProgressCallback d = new IncrementProgressCallback(IncrementProgress);
                this.Invoke(d, null);
                return;
            }

            ++m_nFileCounter;
            // Percent done is the counter plus the full steps already taken. With 90 files, the
            // first deletion raises the counter from 1 to 2, giving 100 * 2 / 90 = 2.22. Just
            // after one step (Value 1, counter 2), it gives 100 * (2 + 30) / 90 = 35.55.
            double dPercentage = (100.0 * ((m_nFileCounter) + (this.m_progDeleteFiles.Value * PROGRESS_STEP)) / m_nTotalFiles);
            dPercentage = (dPercentage > 100) ? 100 : dPercentage;
            String strPercentage = dPercentage.ToString();

            // format
            int nIdx = strPercentage.IndexOf(".");
            if (-1 != nIdx) {
                // This keeps at most two digits after the point: for "33.3333" the point is at
                // index 2, so 7 - 2 - 3 = 2 characters are removed from index 5, leaving "33.33".
                // Trimming happens only if the text contains a period.
                int nRemove = strPercentage.Length - nIdx - 3;
                if (nRemove > 0) {
                    strPercentage = strPercentage.Remove(nIdx + 3, nRemove);
                }
            }

            this.m_lblPercentage.Text = strPercentage + " %";

            // update progress bar
            if (0 == (m_nFileCounter % this.PROGRESS_STEP)) {
                m_nFileCounter = 1;
                this.m_progDeleteFiles.PerformStep();
                this.m_progDeleteFiles.Invalidate();
            }
        }

        /**
       * To show/hide progress bar
       * @param     true to show/false to hide
       */
        private void ShowProcessingProgress(Boolean value) {
            if (this.m_lblProcessing.InvokeRequired) {
                SetProcessingVisibleCallback d = new SetProcessingVisibleCallback(ShowProcessingProgress);
                this.Invoke(d, new object[] { value });
                return;
            }

            // The flag is set on both show and hide, so once deletion starts, closing stays
            // blocked for the rest of the run.
            m_bWIP = true;

            m_lblProcessing.Visible = value;
            m_progDeleteFiles.Visible = value;
            this.m_lblPercentage.Visible = value;

            if (value) {
                if (System.IO.Directory.Exists(g_strDirectoryToClean)) {
                    // The total is counted recursively before any deletion and sizes the bar: 90
                    // files give a Maximum of 90 / 30 = 3 steps, and fewer than 30 files give a
                    // Maximum of 0.
                    m_nTotalFiles = Directory.GetFiles(g_strDirectoryToClean, "*.*", SearchOption.AllDirectories).Length;
                } else {
                    m_nTotalFiles = 0;
                }

                m_progDeleteFiles.Minimum = 0;
                m_progDeleteFiles.Maximum = m_nTotalFiles / PROGRESS_STEP;
                m_progDeleteFiles.Value = 0;
            }

            m_bDeleted = !value;
        }

        private void ChangeDialogState(Boolean value) {
            if (this.InvokeRequired) {
                ChangeDlgCallback d = new ChangeDlgCallback(ChangeDialogState);
                this.Invoke(d, new object[] { value });
                return;
            }

            // True hides and disables the whole dialog while msiexec runs; false shows it again
            // with the outcome, and only exit code 0 counts as success.
            if (value) {
                this.Enabled = false;
                this.Visible = false;
            } else {
                // show the result
                m_lblConfirmMsg.Text = (0 == m_nUninstallerExitCode) ?
                    "Dalrator MBA Prep Courseware has been uninstalled successfully." :
                    "Dalrator MBA Prep Courseware could not be uninstalled.\nSee uninstall.log for details.";
                this.btnUninstall.Visible = false;
                this.btnCancel.Text = "Close";
                this.btnCancel.Enabled = true;

                this.Enabled = true;
                this.Visible = true;
            }
        }

        /**
       * Deletes files under a given directory tree (recursively)
       * @return      none
       */
        private void EmptyDirectory(string strDirectory) {
            if (Directory.Exists(strDirectory)) {

                // A directory whose path ends in users or Users is kept with its contents, so its
                // parent directories stay non-empty, and their removal below fails and is logged.
                if (strDirectory.EndsWith("users") || strDirectory.EndsWith("Users")) {
                    LogEntry("Directory: " + strDirectory + " is required after Uninstall");
                    return;
                }


                string[] astrFiles = System.IO.Directory.GetFiles(strDirectory, "*.*", SearchOption.TopDirectoryOnly);
                for (int i = 0; i < astrFiles.Length; ++i) {
                    try {
                        System.IO.File.Delete(astrFiles[i]);
                        IncrementProgress();
                    } catch (Exception exp) {
                        LogEntry("\nUnable to delete file: " + astrFiles[i] + "\nError: " + exp.Message);
                    }
                }

                string[] astrDirs = System.IO.Directory.GetDirectories(strDirectory);
                for (int j = 0; j < astrDirs.Length; ++j) {
                    EmptyDirectory(astrDirs[j]);
                }

                try {
                    // This is a non-recursive delete, so it succeeds only if every file and
                    // subdirectory above was removed.
                    System.IO.Directory.Delete(strDirectory, false);
                } catch (Exception exp) {
                    LogEntry("\nUnable to delete Directory: " + strDirectory + "\nError: " + exp.Message);
                }
            }
        }

        private static int StartMSIUninstaller(String strCommand, List<String> listParam) {
            int nExitCode = 0;
            try {
                string strArgument = "";
                foreach (string param in listParam) {
                    strArgument += param + " ";
                }

                // The command runs through cmd; with the three parameters it becomes "@/c msiexec
                // /uninstall <product code> /passive ", and the trailing space comes from the join
                // loop.
                strCommand = "@/c " + strCommand + " " + strArgument;
                ProcessStartInfo startInfo = new ProcessStartInfo("cmd");
                startInfo.Arguments = strCommand;
                startInfo.UseShellExecute = true;
                startInfo.RedirectStandardOutput = false;
                startInfo.RedirectStandardError = false;
                startInfo.CreateNoWindow = true;
                startInfo.WindowStyle = ProcessWindowStyle.Hidden;

                Process process = Process.Start(startInfo);
                // This blocks the worker until the uninstall ends; cmd /c reports the exit code of
                // the command it ran.
                process.WaitForExit();
                nExitCode = process.ExitCode;
                process.Close();
                LogEntry("\nUninstaller returned: " + nExitCode);

                GC.Collect();
                GC.WaitForPendingFinalizers();
                
            } catch (Exception e) {
                LogEntry("Failed to execute uninstaller. Error: " + e.Message);
                // A launch failure is reported as exit code 1, so the dialog shows the failure
                // message.
                return 1;
            }

            return nExitCode;
        }

        /**
       * writes log entry to console and file
       * @param   strData     entry that needs to be logged
       * @return  none   
       */
        private static void LogEntry(String strData) {
            Console.WriteLine(strData);
            try {
                // Entries are appended with no separator added here; only messages that begin with
                // a newline start on a new line. A failure to write the file is only echoed to the
                // console.
                File.AppendAllText(g_strLogFile, strData);
            } catch (Exception exp) {
                Console.WriteLine("Can not log the Entry: " + exp.ToString());
            }
        }
    }
}
