using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using FDConfigurator;
using Jigfdt.Fdt100;
using MELVIRIX.FDConfigurator;
using MELVIRIX.FDConfigurator.Forms;
using Microsoft.Win32;
using OEMFDTContainer.Runtime;
using OEMFDTContainer.Utility;
using StandInDtm;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace FDConfigurator.Tests
{
    // Needs an X display (DISPLAY, e.g. Xvfb :99) and, for the start test, xwininfo (x11-utils).
    public class FDConfiguratorTests : IDisposable
    {
        private static readonly string OutputDir = AppDomain.CurrentDomain.BaseDirectory;
        /// <summary>
        /// One registry folder per test process. The static constructor sends HKLM writes here, and
        /// the started program gets the same folder, so it sees the WorkingPlace the constructor
        /// writes.
        /// </summary>
        private static readonly string RegistryDir = Path.Combine(Path.GetTempPath(), "fdc-tests-registry-" + Process.GetCurrentProcess().Id);
        /// <summary>
        /// Passed to the forms that take a culture.
        /// </summary>
        private static readonly CultureInfo Culture = new CultureInfo("ja-JP");
        /// <summary>
        /// xUnit builds a new instance for every test, so each test gets its own empty data folder.
        /// </summary>
        private readonly string dataDir = Path.Combine(Path.GetTempPath(), "fdc-tests-" + Guid.NewGuid().ToString("N"));

        static FDConfiguratorTests()
        {
            // Mono keeps HKLM in files below this folder.
            Environment.SetEnvironmentVariable("MONO_REGISTRY_PATH", RegistryDir);
            // Shared by every test in the process, so it is removed only when the AppDomain
            // unloads.
            AppDomain.CurrentDomain.DomainUnload += (s, e) => Directory.Delete(RegistryDir, true);
        }

        public FDConfiguratorTests()
        {
            // Two projects, so the list test sees both and the delete test has one to remove and
            // one to keep.
            Directory.CreateDirectory(Path.Combine(dataDir, "Project", "Sample1"));
            Directory.CreateDirectory(Path.Combine(dataDir, "Project", "Sample2"));
            // The static constructor always runs first, so this write lands in the per-process
            // registry folder.
            SetWorkingPlace(dataDir);
            // FDCAppConfigReader opens FDC.exe.config in the working directory, as the program does.
            Environment.CurrentDirectory = OutputDir;
        }

        public void Dispose()
        {
            // Also removes the logs and the empty registry folder that some tests create inside
            // it.
            Directory.Delete(dataDir, true);
        }

        private static void SetWorkingPlace(string folder)
        {
            using (RegistryKey key = Registry.LocalMachine.CreateSubKey(@"Software\MELVIRIX\FDConfigurator\APP"))
            {
                // A null folder removes the value, so a test can cover the unset case. Passing
                // false means a missing value does not throw.
                if (folder == null) key.DeleteValue("WorkingPlace", false); else key.SetValue("WorkingPlace", folder);
            }
        }

        // Runs the action on its own UI thread and passes on what it throws.
        private static void RunUi(Action action)
        {
            Exception error = null;
            // The exception is caught and rethrown on the test thread. An unhandled exception on
            // this thread would end the whole test process instead of failing one test.
            Thread thread = new Thread(() => { try { action(); } catch (Exception ex) { error = ex; } });
            // Windows Forms expects a single-threaded apartment.
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
            // A dialog that never closes fails the test after 60 s instead of blocking the run.
            Assert.True(thread.Join(60000), "UI thread hung");
            // The original exception stays as the inner exception, with its stack trace.
            if (error != null) throw new Exception("UI thread failed", error);
        }

        // Acts on the first open form of type T once a modal loop shows it.
        private static void WhenShown<T>(Action<T> action) where T : Form
        {
            // A Forms timer ticks through the message loop, including a modal dialog's loop. So
            // the action runs while ShowDialog or PerformClick still blocks the caller.
            System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer { Interval = 200 };
            timer.Tick += (s, e) =>
            {
                // Only a visible form counts, so the action waits until the dialog is really up.
                T form = Application.OpenForms.OfType<T>().FirstOrDefault(f => f.Visible);
                if (form == null) return;
                // The timer is stopped before the action, so its ticks cannot run the action a
                // second time while the action is still working.
                timer.Stop();
                action(form);
            };
            // This must be started before the click that opens the dialog, because that click does
            // not return until the dialog closes.
            timer.Start();
        }

        private static ToolStripMenuItem MenuItem(FDCMainFrame frame, string text)
        {
            // Only the drop-down items directly under each top-level menu are searched. The text
            // must match exactly, and First throws if there is no match.
            return frame.MainMenuStrip.Items.OfType<ToolStripMenuItem>().SelectMany(m => m.DropDownItems.OfType<ToolStripMenuItem>()).First(i => i.Text == text);
        }

        private static void SelectProject(Form form, string name)
        {
            ListView list = (ListView)form.Controls["projectListView"];
            // First throws if the name is not listed.
            list.Items.Cast<ListViewItem>().First(i => i.Text == name).Selected = true;
        }

        [Fact]
        public void ProgramStartsToItsMainWindow()
        {
            // Runs from the output folder, so the program finds FDC.exe.config there.
            ProcessStartInfo info = new ProcessStartInfo("mono", "FDC.exe") { WorkingDirectory = OutputDir, UseShellExecute = false };
            info.EnvironmentVariables["MONO_REGISTRY_PATH"] = RegistryDir;
            using (Process fdc = Process.Start(info))
            {
                try
                {
                    bool shown = false;
                    // Up to 60 polls of 500 ms, which is 30 s. The loop stops early once the
                    // window appears or the program exits.
                    for (int i = 0; i < 60 && !shown && !fdc.HasExited; i++)
                    {
                        Thread.Sleep(500);
                        Process xwininfo = Process.Start(new ProcessStartInfo("xwininfo", "-root -tree") { UseShellExecute = false, RedirectStandardOutput = true });
                        // Includes the quotes, so only a window titled exactly "FDConfigurator"
                        // matches.
                        shown = xwininfo.StandardOutput.ReadToEnd().Contains("\"FDConfigurator\"");
                        // The output is read to the end before waiting, so a full pipe cannot
                        // block xwininfo.
                        xwininfo.WaitForExit();
                    }
                    Assert.True(shown, "no FDConfigurator window");
                }
                finally
                {
                    // Runs in finally, so a failed assert does not leave the program running into
                    // the next test.
                    if (!fdc.HasExited) fdc.Kill();
                }
            }
        }

        [Fact]
        public void ProgramEndsSilentlyWithoutDataFolder()
        {
            ProcessStartInfo info = new ProcessStartInfo("mono", "FDC.exe") { WorkingDirectory = OutputDir, UseShellExecute = false };
            // A registry folder with nothing in it means WorkingPlace is unset. The folder sits
            // inside dataDir, so Dispose removes it.
            info.EnvironmentVariables["MONO_REGISTRY_PATH"] = Path.Combine(dataDir, "empty-registry");
            using (Process fdc = Process.Start(info))
            {
                bool exited = fdc.WaitForExit(30000);
                // A program that hangs, for example on a dialog, is killed rather than outliving
                // the test.
                if (!exited) fdc.Kill();
                Assert.True(exited);
                Assert.Equal(0, fdc.ExitCode);
            }
        }

        [Fact]
        public void OpenProjectListsProjectsAndOpensTheChosenOneTwiceWithLoggedDtm()
        {
            string[] listed = null;
            string[] titles = new string[2];
            RunUi(() =>
            {
                using (FDCMainFrame frame = new FDCMainFrame())
                {
                    frame.Show();
                    // The same project twice in one run: the first open's recorder on the log file is still alive.
                    for (int open = 0; open < 2; open++)
                    {
                        // Registered before every open, because the handler stops its timer after
                        // the first form it finds.
                        WhenShown<OpenProjectForm>(form =>
                        {
                            // Sorted, because the dialog's order is not what is being checked.
                            listed = ((ListView)form.Controls["projectListView"]).Items.Cast<ListViewItem>().Select(i => i.Text).OrderBy(t => t).ToArray();
                            SelectProject(form, "Sample2");
                            ((Button)form.Controls["okButton"]).PerformClick();
                        });
                        // Returns only after the dialog closes, so the title read next is the one
                        // set by this open.
                        MenuItem(frame, "プロジェクトを開く").PerformClick();
                        titles[open] = frame.Text;
                    }
                }
            });
            Assert.Equal(new[] { "Sample1", "Sample2" }, listed);
            Assert.Equal(new[] { "FDConfigurator - Sample2", "FDConfigurator - Sample2" }, titles);
            // EnableLogging is set: the stand-in DTM got an InterceptingFdtContainer whose recorder wrote its calls, for both opens.
            string[] log = File.ReadAllLines(Path.Combine(dataDir, "Log", "Sample2_DTM1.log"));
            // Exactly two, one per open: the second open adds to the same file rather than
            // replacing it.
            Assert.Equal(2, log.Count(l => l.EndsWith("Returned from Jigfdt.Fdt100.IFdtContainer.SaveRequest with return value True")));
        }

        [Fact]
        public void DeleteProjectDeletesTheChosenOne()
        {
            RunUi(() =>
            {
                using (FDCMainFrame frame = new FDCMainFrame())
                {
                    frame.Show();
                    WhenShown<DeleteProjectForm>(form =>
                    {
                        SelectProject(form, "Sample1");
                        ((Button)form.Controls["okButton"]).PerformClick();
                        // The dialog stays open after a delete, showing what is left, with OK
                        // disabled.
                        Assert.Equal(new[] { "Sample2" }, ((ListView)form.Controls["projectListView"]).Items.Cast<ListViewItem>().Select(i => i.Text));
                        Assert.False(form.Controls["okButton"].Enabled);
                        // Closing the dialog ends its modal loop. Without this, the menu click
                        // below never returns.
                        form.Close();
                    });
                    MenuItem(frame, "プロジェクト削除").PerformClick();
                }
            });
            Assert.False(Directory.Exists(Path.Combine(dataDir, "Project", "Sample1")));
            Assert.True(Directory.Exists(Path.Combine(dataDir, "Project", "Sample2")));
        }

        [Fact]
        public void ProductInfoShowsProductNameAndVersion()
        {
            string version = null;
            RunUi(() =>
            {
                // The form is never shown. The label must already hold its text after
                // construction.
                using (ProductInfoForm form = new ProductInfoForm(Culture))
                {
                    version = form.Controls["productVersionLabel"].Text;
                }
            });
            Assert.Equal("FDConfiguratorVersion1.00A", version);
        }

        [Fact]
        public void ProgressFormRunsItsProcessingAndReportsTheResult()
        {
            // Starts at None, so a handler that never sets a result fails the assert.
            RequestResult result = RequestResult.None;
            RunUi(() =>
            {
                using (ProgressForm form = new ProgressForm(true, "title", Culture))
                {
                    form.ExecuteProcessingEvent += () =>
                    {
                        form.RequestResult = RequestResult.Success;
                        form.Close();
                    };
                    form.ShowDialog();
                    result = form.RequestResult;
                }
            });
            Assert.Equal(RequestResult.Success, result);
        }

        [Fact]
        public void InterceptingContainerForwardsDriverCallsAndRecordsThem()
        {
            string logFile = Path.Combine(dataDir, "Log", "dtm.log");
            // "schemas" is the value GetXmlSchemaPath must return in the log.
            FdtContainer container = new FdtContainer("schemas");
            // The recorder is disposed before the log is read, so the file is closed when it is
            // read.
            using (EventFileRecorder recorder = new EventFileRecorder(logFile, 1))
            {
                InterceptingFdtContainer intercepting = new InterceptingFdtContainer("dtm", container, recorder);
                Assert.True(new DeviceDtm().Environment("tag1", intercepting));
                // Locked and unlocked through the wrapper, so the data set is free again.
                Assert.True(container.LockDataSet("tag1"));
                // A call the container does not offer is logged, not thrown.
                ((IDtmEvents)intercepting).OnErrorMessage("tag1", "boom");
            }
            string[] log = File.ReadAllLines(logFile);
            Assert.Contains(log, l => l.EndsWith("MESSAGE\tDtmCallbackInterceptor\tCalling Jigfdt.Fdt100.IFdtContainer.LockDataSet (systemTag=tag1)"));
            Assert.Contains(log, l => l.EndsWith("Returned from Jigfdt.Fdt100.IFdtContainer.GetXmlSchemaPath with return value schemas"));
            Assert.Contains(log, l => l.Contains("Calling Jigfdt.Fdt100.IDtmEvents.OnErrorMessage (systemTag=tag1, errorMessage=boom)"));
            // The call is not forwarded, so it logs only its Calling line.
            Assert.DoesNotContain(log, l => l.Contains("Returned from Jigfdt.Fdt100.IDtmEvents.OnErrorMessage"));
        }

        [Fact]
        public void ConfigReaderReadsTypedValuesAndThrowsWithoutConfig()
        {
            // Created by name. Its constructor reads FDC.exe.config from the working directory, so
            // a missing file surfaces as TargetInvocationException wrapping FileNotFoundException.
            Type readerType = typeof(FDCMainFrame).Assembly.GetType("MELVIRIX.FDConfigurator.FDCAppConfigReader");
            object reader = Activator.CreateInstance(readerType);
            MethodInfo getValue = readerType.GetMethod("GetAppConfigValue");
            // These values come from FDC.exe.config in the output folder.
            Assert.Equal(-1, getValue.MakeGenericMethod(typeof(int)).Invoke(reader, new object[] { "FilterErrorLogs" }));
            Assert.Equal("Project", getValue.MakeGenericMethod(typeof(string)).Invoke(reader, new object[] { "ProjectPath" }));

            // dataDir holds no config file. The next test's constructor sets the directory back.
            Environment.CurrentDirectory = dataDir;
            TargetInvocationException missing = Assert.Throws<TargetInvocationException>(() => Activator.CreateInstance(readerType));
            Assert.IsType<FileNotFoundException>(missing.InnerException);
        }

        [Fact]
        public void DataFolderThrowsWhenMissing()
        {
            // A folder that does not exist, then an unset value: both must throw.
            SetWorkingPlace(Path.Combine(dataDir, "gone"));
            Assert.ThrowsAny<Exception>(() => FDCUtility.GetApplicationDataFolder());
            SetWorkingPlace(null);
            Assert.ThrowsAny<Exception>(() => FDCUtility.GetApplicationDataFolder());
        }
    }
}
