using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Xunit;

// The programs share the current folder, the process list and port 2000: one test at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    static class Run
    {
        public static string TempDir()
        {
            return Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName())).FullName;
        }

        /// <summary>
        /// Pumps the window messages until fnDone holds, for 30 seconds at most.
        /// </summary>
        public static void Until(Func<bool> fnDone)
        {
            DateTime dtEnd = DateTime.Now.AddSeconds(30);
            while (!fnDone())
            {
                Assert.True(DateTime.Now < dtEnd, "timed out");
                Application.DoEvents();
                Thread.Sleep(20);
            }
        }

        /// <summary>
        /// Runs oAction, closing each form that it opens (message boxes too), and returns their titles.
        /// </summary>
        public static List<string> Closing(Action oAction)
        {
            List<Form> lsBefore = Application.OpenForms.Cast<Form>().ToList();
            List<string> lsTitles = new List<string>();
            using (System.Windows.Forms.Timer oTimer = new System.Windows.Forms.Timer())
            {
                oTimer.Interval = 200;
                oTimer.Tick += delegate
                {
                    foreach (Form oForm in Application.OpenForms.Cast<Form>().Except(lsBefore).ToList())
                    {
                        lsTitles.Add(oForm.Text);
                        oForm.Close();
                    }
                };
                oTimer.Start();
                oAction();
            }
            return lsTitles;
        }

        /// <summary>
        /// Starts a program as its start command does: through a copy of the Mono executable named
        /// after it, so that other processes see it under that name.
        /// </summary>
        public static Process Start(Assembly oProgram, string strWorkDir)
        {
            // CodeBase, not Location: the test runner loads shadow copies.
            string strExe = new Uri(oProgram.CodeBase).LocalPath;
            string strHost = Path.Combine(Path.GetDirectoryName(strExe), oProgram.GetName().Name);
            if (!File.Exists(strHost))
            {
                File.Copy(Process.GetCurrentProcess().MainModule.FileName, strHost);
            }
            ProcessStartInfo oInfo = new ProcessStartInfo(strHost, "\"" + strExe + "\"");
            oInfo.UseShellExecute = false;
            oInfo.WorkingDirectory = strWorkDir;
            return Process.Start(oInfo);
        }

        /// <summary>
        /// Starts a second copy while a first one runs, and returns the second's exit code once it has
        /// ended on its own with the first still running.
        /// </summary>
        public static int SecondCopy(Assembly oProgram)
        {
            string strDir = TempDir();
            using (Process oFirst = Start(oProgram, strDir))
            {
                Thread.Sleep(3000);
                using (Process oSecond = Start(oProgram, strDir))
                {
                    Assert.True(oSecond.WaitForExit(20000));
                    Assert.False(oFirst.HasExited);
                    oFirst.Kill();
                    return oSecond.ExitCode;
                }
            }
        }

        public static void Call(object oTarget, string strMethod, params object[] aoArgs)
        {
            try
            {
                oTarget.GetType().GetMethod(strMethod, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(oTarget, aoArgs);
            }
            catch (TargetInvocationException e)
            {
                throw e.InnerException;
            }
        }
    }
}
