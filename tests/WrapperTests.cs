/*
 * Tests Wrapper against the FirstUse value kept under TrialKey in the current user's registry.
 * They cover a new trial, an expired trial, the Confirm mapping, and the dialog's Register button.
 * Each trial test sets or removes that value before it creates a Wrapper.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using Microsoft.Win32;
using Xunit;

namespace RegWrapper.Tests
{
    /// <summary>
    /// One class, so that xunit runs these one at a time: they share the per-user trial record.
    /// </summary>
    public class WrapperTests
    {
        const string TrialKey = @"Software\{fdf70b0f-49c3-9db7-3e3b-287397a4a798}";

        [Fact]
        public void NewTrialReportsFirstUseAndThirtyDaysLeft()
        {
            // With false passed, a missing key does not throw, so every run starts from a first
            // use.
            Registry.CurrentUser.DeleteSubKeyTree(TrialKey, false);
            IMyManagedInterface w = new Wrapper();
            Assert.True(w.FirstTime());
            Assert.False(w.IsExpired());
            Assert.False(w.IsRegistered());
            Assert.Equal("", w.RegisteredUser());
            Assert.Contains("30 days left", w.RegistrationStatusText());
            // The first Wrapper wrote FirstUse, so a second one no longer reports a first use.
            Assert.False(new Wrapper().FirstTime());
        }

        [Fact]
        public void TrialExpiresAfterThirtyDays()
        {
            RegistryKey key = Registry.CurrentUser.CreateSubKey(TrialKey);
            // Back-dating thirty days with a thirty-day trial leaves 30 − 30 = 0 days, and zero
            // days left counts as expired.
            key.SetValue("FirstUse", DateTime.Today.AddDays(-30).Ticks.ToString());
            key.Close();
            Assert.True(new Wrapper().IsExpired());
            Registry.CurrentUser.DeleteSubKeyTree(TrialKey, false);
        }

        [Fact]
        public void ConfirmReversesItself()
        {
            IMyManagedInterface w = new Wrapper();
            Assert.Equal(3141592653L, w.Confirm(0));
            // Applying Confirm twice returns the input.
            Assert.Equal(123456789L, w.Confirm(w.Confirm(123456789L)));
        }

        /// <summary>
        /// Mono starts the URL as a path under the working directory, so a script there stands
        /// in for the browser.
        /// </summary>
        [Fact]
        public void RegisterButtonOpensPurchasePage()
        {
            string dir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
            // Starting the purchase URL resolves to this file under dir, and the script creates
            // "opened" in its working directory.
            string browser = Path.Combine(dir, "http:/www.belvelix.example/buy");
            Directory.CreateDirectory(Path.GetDirectoryName(browser));
            File.WriteAllText(browser, "#!/bin/sh\ntouch opened\n");
            // Waiting ensures the script is executable before Show starts it.
            Process.Start("chmod", "+x " + browser).WaitForExit();
            string before = Environment.CurrentDirectory;
            Environment.CurrentDirectory = dir;
            try
            {
                // Show blocks in a modal dialog, and the Idle handler clicks Register and closes
                // it from inside that loop.
                Application.Idle += ClickRegisterAndClose;
                Assert.True(new Wrapper().Show());
            }
            finally
            {
                Environment.CurrentDirectory = before;
            }
            string opened = Path.Combine(dir, "opened");
            // The script runs in another process, so this polls up to 100 × 100 ms.
            for (int i = 0; i < 100 && !File.Exists(opened); i++)
            {
                Thread.Sleep(100);
            }
            Assert.True(File.Exists(opened));
        }

        static void ClickRegisterAndClose(object sender, EventArgs e)
        {
            // Unsubscribing first makes the handler act only once, although the loop goes idle
            // again.
            Application.Idle -= ClickRegisterAndClose;
            Form dialog = Application.OpenForms[0];
            foreach (Control c in dialog.Controls)
            {
                if (c is Button)
                {
                    ((Button)c).PerformClick();
                }
            }
            dialog.Close();
        }
    }
}
