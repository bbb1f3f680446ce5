/*
 * Keeps the configurator to one running instance per machine by taking a mutex in the Global
 * namespace, named after the product, without waiting. A second launch shows a message instead of
 * a window. Any exception during startup or while the form runs is caught and dropped.
 */
using MELVIRIX.FDConfigurator.Properties;
using System;
using System.Windows.Forms;
using System.Reflection;
using System.IO;
using System.Security.AccessControl;
using System.Security.Principal;
using System.Threading;

namespace FDConfigurator
{
    /// <summary>
    /// Main from process
    /// </summary>
    internal static class Program
    {
        //mutex
        private static System.Threading.Mutex mutex;

        /// <summary>
        /// Main
        /// </summary>
        [STAThread]
        private static void Main()
        {
            try 
            {

                // Create a security object that lets everyone synchronize with and modify the mutex.
                MutexSecurity mSec = new MutexSecurity();
                // WorldSid gives every account Synchronize and Modify rights, so processes in
                // other user sessions can open and wait on the same mutex.
                MutexAccessRule rule = new MutexAccessRule(new SecurityIdentifier(WellKnownSidType.WorldSid, null),
                    MutexRights.Synchronize | MutexRights.Modify, AccessControlType.Allow);
                mSec.AddAccessRule(rule);

                bool createdNew;
                //create mutex
                using (mutex = new Mutex(false, @"Global\" + Application.ProductName, out createdNew, mSec))
                {
                    // A zero timeout returns at once, false while another process holds the mutex.
                    if (mutex.WaitOne(0, false))
                    {
                        // Relative paths then resolve against the executable's folder, however the
                        // program was launched.
                        Environment.CurrentDirectory = Path.GetDirectoryName(Assembly.GetEntryAssembly().Location);

                        Application.EnableVisualStyles();
                        Application.SetCompatibleTextRenderingDefault(false);
                        Application.Run(new FDCMainFrame());

                        // Runs only after Run returns when the main form closes, so the lock
                        // covers the whole session.
                        mutex.ReleaseMutex();
                    }
                    else
                    {
                        //error display
                        MessageBox.Show(MELVIRIX.FDConfigurator.Properties.MessageResources.DoubleStart,
                            MELVIRIX.FDConfigurator.Properties.Resources.ProductName,
                            MessageBoxButtons.OK,
                            MessageBoxIcon.Information,
                            MessageBoxDefaultButton.Button1);
                    }
                }
            }
            catch (System.Exception)
            {
            }
        }
    }
}
