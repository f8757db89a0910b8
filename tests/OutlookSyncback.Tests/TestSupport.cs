using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.ExceptionServices;
using System.Threading;
using System.Windows.Forms;
using System.Xml.Linq;
using OutlookSyncback.Core;
using OutlookSyncback.Properties;
using Xunit;

// The program keeps its state in statics (SyncbackApplication, OutlookManager.Instance, one
// BackgroundWorker), so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace OutlookSyncback.Tests
{
    /// <summary>
    /// Starts the program's own way in its portable edition: the data folder is BackupData beside
    /// the running program, and OUTLOOK_STORE names a store file written by the test.
    /// </summary>
    internal static class TestProgram
    {
        internal static readonly string Sample = File.ReadAllText(Path.Combine(Path.GetDirectoryName(typeof(TestProgram).Assembly.Location), "sample-store.xml"));

        internal static string PcStore
        {
            get { return Path.Combine(Path.GetTempPath(), "syncback-test-store.xml"); }
        }

        internal static string DataPath
        {
            get { return StartUpManager.GetCurrentPath(); }
        }

        internal static string BackupFolder(string name)
        {
            return Path.Combine(DataPath, "Outlook", name);
        }

        /// <summary>
        /// A fresh data folder and PC store (none when storeXml is null), then LoadManagers; true when the start succeeded.
        /// </summary>
        internal static bool Start(string storeXml)
        {
            Settings.Default["Portable"] = true;
            if (Directory.Exists(DataPath))
            {
                Directory.Delete(DataPath, true);
            }
            string store = null;
            if (storeXml != null)
            {
                store = PcStore;
                File.WriteAllText(store, storeXml);
            }
            Environment.SetEnvironmentVariable("OUTLOOK_STORE", store);
            return SyncbackApplication.LoadManagers();
        }

        /// <summary>
        /// Starts and builds the folder tree as the Outlook page does.
        /// </summary>
        internal static OutlookManager StartWithTree(string storeXml)
        {
            Assert.True(Start(storeXml));
            OutlookManager manager = SyncbackApplication.OutlookManager;
            manager.BuildTree();
            manager.QuitApplication(true);
            manager.ReleaseMAPISession();
            return manager;
        }

        /// <summary>
        /// Writes a backup as the program leaves it: a store file in its own folder.
        /// </summary>
        internal static void WriteBackup(string name, string storeXml)
        {
            Directory.CreateDirectory(BackupFolder(name));
            File.WriteAllText(Path.Combine(BackupFolder(name), "talvolixbup.pst"), storeXml);
        }

        internal static void FullBackup(OutlookManager manager, string name)
        {
            manager.IsFullBackupOrRestore = true;
            manager.IsFullBackup = true;
            manager.CreateNewBackup(name, SyncRule.USBRepl(), new DoWorkEventArgs(null));
        }

        internal static void Synchronize(OutlookManager manager)
        {
            manager.IsFullBackupOrRestore = false;
            manager.IsFullBackup = false;
            manager.StartSynchronize(SyncRule.None(), new DoWorkEventArgs(null));
        }

        internal static OutlookTreeNode Node(OutlookManager manager, string path)
        {
            OutlookTreeNode node = manager.Root;
            foreach (string name in path.Split('/'))
            {
                node = node.ChildNodes.SingleOrDefault(child => child.DisplayName == name);
                if (node == null)
                {
                    return null;
                }
            }
            return node;
        }
    }

    /// <summary>
    /// Store files in the MAPI stand-in's format, written and read by the tests.
    /// </summary>
    internal static class StoreXml
    {
        internal static string Store(params string[] folders)
        {
            return "<store name=\"Personal Folders\"><folder name=\"Top of Personal Folders\" type=\"0\">" + string.Concat(folders) + "</folder></store>";
        }

        internal static string Folder(string name, int type, params string[] content)
        {
            return "<folder name=\"" + name + "\" type=\"" + type + "\">" + string.Concat(content) + "</folder>";
        }

        internal static string Mail(string sender, string received, string subject = "Hello")
        {
            return "<item class=\"IPM.Note\"><date name=\"ReceivedTime\">" + received + "</date><text name=\"To\">me@example.com</text>"
                + "<text name=\"SenderEmailAddress\">" + sender + "</text><text name=\"Subject\">" + subject + "</text></item>";
        }

        internal static string Note(string subject)
        {
            return "<item class=\"IPM.StickyNote\"><text name=\"Subject\">" + subject + "</text></item>";
        }

        /// <summary>
        /// The senders of the mail, or else the subjects or names, of the items in the folder at path in the store file, sorted; null
        /// when the folder is absent.
        /// </summary>
        internal static List<string> Items(string file, string path)
        {
            XElement folder = XDocument.Load(file).Root.Element("folder");
            foreach (string name in path.Split('/'))
            {
                folder = folder.Elements("folder").SingleOrDefault(f => (string)f.Attribute("name") == name);
                if (folder == null)
                {
                    return null;
                }
            }
            return folder.Elements("item")
                .Select(item => item.Elements().First(p => new[] { "SenderEmailAddress", "Subject", "DisplayName" }.Contains((string)p.Attribute("name"))).Value)
                .OrderBy(s => s).ToList();
        }
    }

    internal static class Ui
    {
        private static readonly BlockingCollection<Action> Work = new BlockingCollection<Action>();

        static Ui()
        {
            // One thread for every window: Windows Forms delivers a window's messages to the thread
            // that made it.
            var thread = new Thread(() =>
            {
                foreach (Action action in Work.GetConsumingEnumerable())
                {
                    action();
                }
            }) { IsBackground = true };
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
        }

        /// <summary>
        /// Runs action on the window thread and waits for it.
        /// </summary>
        internal static void Run(Action action)
        {
            ExceptionDispatchInfo error = null;
            var done = new ManualResetEventSlim();
            Work.Add(() =>
            {
                try
                {
                    action();
                }
                catch (Exception e)
                {
                    error = ExceptionDispatchInfo.Capture(e);
                }
                done.Set();
            });
            done.Wait();
            if (error != null)
            {
                error.Throw();
            }
        }

        /// <summary>
        /// A mouse press at x, y on the control, as the user makes it.
        /// </summary>
        internal static void Press(Control control, int x, int y)
        {
            typeof(Control).GetMethod("OnMouseDown", BindingFlags.NonPublic | BindingFlags.Instance)
                .Invoke(control, new object[] { new MouseEventArgs(MouseButtons.Left, 1, x, y, 0) });
        }

        /// <summary>
        /// Runs the message loop until done says so.
        /// </summary>
        internal static void Pump(Func<bool> done, [CallerFilePath] string file = "", [CallerLineNumber] int line = 0)
        {
            DateTime end = DateTime.Now.AddSeconds(60);
            while (!done())
            {
                Assert.True(DateTime.Now < end, "timed out at " + Path.GetFileName(file) + ":" + line);
                Application.DoEvents();
                Thread.Sleep(10);
            }
        }

        internal static T Find<T>(Control root, string name = null) where T : Control
        {
            foreach (Control child in root.Controls)
            {
                if (child is T && (name == null || child.Name == name))
                {
                    return (T)child;
                }
                T found = Find<T>(child, name);
                if (found != null)
                {
                    return found;
                }
            }
            return null;
        }

        /// <summary>
        /// Runs action and answers the message box it shows; returns the box's caption.
        /// </summary>
        internal static string Answer(DialogResult answer, Action action)
        {
            string caption = null;
            var timer = new System.Windows.Forms.Timer { Interval = 50 };
            timer.Tick += delegate
            {
                foreach (Form form in Application.OpenForms.Cast<Form>().ToList())
                {
                    if (form.GetType().Name.Contains("MessageBox"))
                    {
                        caption = form.Text;
                        form.DialogResult = answer;
                        timer.Stop();
                    }
                }
            };
            timer.Start();
            action();
            timer.Dispose();
            return caption;
        }
    }
}
