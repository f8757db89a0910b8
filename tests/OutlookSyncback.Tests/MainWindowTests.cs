/*
 * Starts the program once, shows its main window and drives it the way a user would, to check page
 * switching, the info pane, the tray menu and the backup, sync, cancel, restore and remove jobs.
 * RunningProgram is the xUnit class fixture: it starts the program and reads the private _isLoaded
 * flag to tell when the Outlook page has loaded. It then gives every test the same form, tree and
 * manager, along with helpers to find buttons, read the shown error and run a job. The tests share
 * that one program and its folder tree. So the tests that check or uncheck folders begin with
 * ClearChecks, and several of them close the error pane or clear the checks again before they end.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Aga.Controls.Tree;
using Crownwood.DotNetMagic.Controls;
using OutlookSyncback.Controls;
using OutlookSyncback.Core;
using OutlookSyncback.Forms;
using Xunit;

namespace OutlookSyncback.Tests
{
    /// <summary>
    /// The program started as Main starts it, in the portable edition, with its main window shown
    /// and the Outlook page's tree loaded; one for all the main window's tests.
    /// </summary>
    public class RunningProgram
    {
        /// <summary>
        /// xUnit builds this fixture once for MainWindowTests and hands the same instance to every
        /// test, so the window and tree here are shared. If Start returns false, the fixture fails
        /// and so does every test in the class.
        /// </summary>
        public RunningProgram()
        {
            Ui.Run(() =>
            {
                Assert.True(TestProgram.Start(TestProgram.Sample));
                Form = SyncbackApplication.ApplicationForm;
                Form.Show();
                Tree = Ui.Find<TreeViewAdv>(Form);
                // The tree loads on a thread of its own and finishes the page on the UI thread;
                // the page is loaded once it sets _isLoaded, its last step.
                FieldInfo isLoaded = typeof(OutlookControl).GetField("_isLoaded", BindingFlags.NonPublic | BindingFlags.Instance);
                OutlookControl page = Ui.Find<OutlookControl>(Form);
                Ui.Pump(() => (bool)isLoaded.GetValue(page));
            });
        }

        internal ApplicationForm Form { get; private set; }
        internal TreeViewAdv Tree { get; private set; }

        /// <summary>
        /// This is read from SyncbackApplication on each use rather than kept, so it follows the
        /// program's current manager.
        /// </summary>
        internal OutlookManager Manager
        {
            get { return SyncbackApplication.OutlookManager; }
        }

        internal ButtonWithStyle Button(string name)
        {
            return Ui.Find<ButtonWithStyle>(Form, name);
        }

        /// <summary>
        /// This is null while panelErrorArea is hidden and the label's text while it is shown.
        /// Tests can therefore use Assert.Null after closing the pane, or use Error != null as a
        /// condition.
        /// </summary>
        internal string Error
        {
            get { return Ui.Find<Panel>(Form, "panelErrorArea").Visible ? Ui.Find<Label>(Form, "labelError").Text : null; }
        }

        /// <summary>
        /// Clicks a button of the Outlook page and waits until the job it starts has ended.
        /// </summary>
        internal void RunJob(string button)
        {
            // The Outlook page comes first so that the job button is on the page shown in
            // panelMainArea.
            Button("buttonOutlook").PerformClick();
            Button(button).PerformClick();
            // The condition needs both the worker to be idle and Full Backup to be enabled again,
            // so the page's buttons can be used by the next step.
            Ui.Pump(() => !Manager.BackgroundWorker.IsBusy && Button("buttonFullBackup").Enabled);
        }

        /// <summary>
        /// Unchecks every folder and clears its rule, as a fresh start leaves them.
        /// </summary>
        internal void ClearChecks()
        {
            // A node passes a value down only when its own changes.
            Manager.Root.IsChecked = true;
            // Setting true and then false forces a change even when Root is already false, so the
            // false reaches every child; assigning false alone would leave a checked
            // Inbox/Projects checked. The rule goes through Both to None for the same reason.
            Manager.Root.IsChecked = false;
            Manager.Root.SyncRule = SyncRule.Both();
            Manager.Root.SyncRule = SyncRule.None();
        }
    }

    /// <summary>
    /// xUnit fixes no order for these facts, and all of them work on the one shared window. Each
    /// test therefore leaves the checks and the error pane in a state that any later test can start
    /// from.
    /// </summary>
    public class MainWindowTests : IClassFixture<RunningProgram>
    {
        private readonly RunningProgram _program;

        public MainWindowTests(RunningProgram program)
        {
            _program = program;
        }

        [Fact]
        public void TheMainWindowOpensOnTheOutlookPageAndTheToolbarSwitchesPages()
        {
            Ui.Run(() =>
            {
                // The names are those of the running program: here the test host.
                Assert.Equal(Application.ProductName + " Portable by " + Application.CompanyName, _program.Form.Text);
                Assert.Same(_program.Manager, _program.Tree.Model);
                Panel main = Ui.Find<Panel>(_program.Form, "panelMainArea");
                string[] toolbar = { "buttonOutlook", "buttonSettings", "buttonAbout" };
                // Settings and About are visited first, and the loop ends back on the Outlook
                // page, where the window opened.
                foreach (var page in new[] { Tuple.Create("buttonSettings", typeof(ConfigurationControl)), Tuple.Create("buttonAbout", typeof(AboutControl)), Tuple.Create("buttonOutlook", typeof(OutlookControl)) })
                {
                    _program.Button(page.Item1).PerformClick();

                    // Single requires exactly one control in panelMainArea, so a switch must
                    // replace the page rather than add to it.
                    Assert.IsType(page.Item2, main.Controls.Cast<Control>().Single());
                    // Only the clicked toolbar button may show as pushed; the other two must not.
                    Assert.All(toolbar, name => Assert.Equal(name == page.Item1, _program.Button(name).Pushed));
                    if (page.Item2 == typeof(AboutControl))
                    {
                        // The About page's label texts are joined into one string, so each value
                        // only has to appear in some label.
                        string about = string.Join(" ", main.Controls[0].Controls.Cast<Control>().Select(label => label.Text));
                        Assert.Contains(Application.ProductName, about);
                        Assert.Contains(Application.ProductVersion, about);
                        Assert.Contains(Application.CompanyName, about);
                    }
                }
            });
        }

        [Fact]
        public void TheInfoPaneClosesAndTheTrayMenuShowsTheWindow()
        {
            Ui.Run(() =>
            {
                _program.Button("buttonSettings").PerformClick();
                // The numbers are not used; the loop clicks the encryption button twice, so the
                // setting ends as it started while each click shows the info message.
                foreach (int toggle in new[] { 1, 2 })
                {
                    Ui.Find<ButtonWithStyle>(_program.Form, "buttonEncryption").PerformClick();
                    // The spelling "effects" is matched as the program shows it.
                    Assert.StartsWith("This change only effects", _program.Error);
                    _program.Button("buttonCloseError").PerformClick();
                    Assert.Null(_program.Error);
                }

                // Minimizing hides the window (under a window manager; Xvfb alone reports no
                // minimized state); the tray menu's Show brings it back.
                _program.Form.Hide();
                // The tray menu is a private field, reached by reflection by its name.
                var menu = (ContextMenuStrip)typeof(ApplicationForm).GetField("notifyIconMenu", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(_program.Form);
                // A click on the tray menu's Show item.
                typeof(ToolStrip).GetMethod("OnItemClicked", BindingFlags.NonPublic | BindingFlags.Instance)
                    .Invoke(menu, new object[] { new ToolStripItemClickedEventArgs(menu.Items["menuItemRestore"]) });
                // The window is shown again before failing, so the tests that share it after this
                // one still have a visible window.
                if (!_program.Form.Visible)
                {
                    _program.Form.Show();
                    Assert.Fail("Show did not show the window");
                }
                Assert.True(_program.Form.Visible);
                Assert.Equal(FormWindowState.Normal, _program.Form.WindowState);
            });
        }

        [Fact]
        public void SynchronizingNeedsACheckedFolderAndARuleChosenWithTheMouse()
        {
            Ui.Run(() =>
            {
                // With no folder checked, the first Sync must be refused with the no-folder error.
                _program.ClearChecks();
                _program.RunJob("buttonFullBackup");
                // The PC store is read after the backup. Comparing it again after the refused
                // syncs shows they wrote nothing to it.
                string pcStore = File.ReadAllText(TestProgram.PcStore);

                _program.RunJob("buttonSync");
                Ui.Pump(() => _program.Error != null);
                Assert.Equal("No folder is selected. Please select at least one folder before synchronizing.", _program.Error);

                // Rows: the store, Inbox, Projects. Inbox's check box follows its expander.
                Ui.Press(_program.Tree, 36, 20 + 18 + 9);
                Assert.True(TestProgram.Node(_program.Manager, "Inbox/Projects").IsChecked);
                _program.Button("buttonCloseError").PerformClick();
                _program.RunJob("buttonSync");
                Ui.Pump(() => _program.Error != null);
                Assert.Equal("Please select a Sync Rule before synchronizing.", _program.Error);
                Assert.Equal(pcStore, File.ReadAllText(TestProgram.PcStore));

                // The Sync Rule column follows Data Folder, Local Items and Items on Device.
                Ui.Press(_program.Tree, 225 + 90 + 90 + 20, 20 + 18 + 9);
                ComboBox rules = Ui.Find<ComboBox>(_program.Tree);
                Assert.True(rules.Visible);
                rules.SelectedItem = SyncRule.USBInc();
                // Choosing an item both hides the combo box and writes the rule to the node, as
                // the next assertion checks.
                Assert.False(rules.Visible);
                Assert.Equal(SyncRule.USBInc(), TestProgram.Node(_program.Manager, "Inbox/Projects").SyncRule);
                _program.Button("buttonCloseError").PerformClick();
                // The error pane is closed and the checks are cleared so that later tests start
                // from a fresh state.
                _program.ClearChecks();
            });
        }

        [Fact]
        public void CancelStopsAFullBackupAndTheBackupWrittenSoFarIsLoaded()
        {
            Ui.Run(() =>
            {
                _program.ClearChecks();
                // reached makes the handler hold only the first time Sent Items comes up.
                bool reached = false;
                EventHandler<EventArgs> holdAtSentItems = (sender, e) =>
                {
                    // The worker waits here, at the second folder, until the user has cancelled.
                    if (_program.Manager.CurrentProcessedFolder == @"\Sent Items" && !reached)
                    {
                        reached = true;
                        // Holding the worker keeps the job at Sent Items, so the progress panel
                        // can be checked while the job is still running. The loop ends only once
                        // the cancel sets CancellationPending.
                        while (!_program.Manager.BackgroundWorker.CancellationPending)
                        {
                            System.Threading.Thread.Sleep(10);
                        }
                    }
                };
                _program.Manager.CurrentFolderChanged += holdAtSentItems;
                _program.Button("buttonOutlook").PerformClick();
                _program.Button("buttonFullBackup").PerformClick();
                Ui.Pump(() => reached);
                // The progress panel shows the percentage, the stage, the folder and the item.
                Ui.Pump(() => Ui.Find<Label>(_program.Form, "labelProgress").Text.StartsWith("23%  Synchronizing..."));
                Assert.True(Ui.Find<Panel>(_program.Form, "panelProgress").Visible);
                Assert.Equal(@"\Sent Items", Ui.Find<Label>(_program.Form, "lblCurProcessedFolder").Text);
                Assert.StartsWith(@"\", Ui.Find<Label>(_program.Form, "lblCurProcessedItem").Text);
                Ui.Answer(DialogResult.Yes, () => _program.Button("btnCancel").PerformClick());
                Ui.Pump(() => !_program.Manager.BackgroundWorker.IsBusy && _program.Button("buttonFullBackup").Enabled);
                // The handler is removed so that the shared manager does not keep this test's hook
                // for later jobs.
                _program.Manager.CurrentFolderChanged -= holdAtSentItems;

                ListView backups = Ui.Find<ListView>(_program.Form, "listViewBackups");
                // After the cancel, the backup selected in the list is the one loaded: Inbox, done
                // before Sent Items, has a size of 5, while Sent Items, where the job stopped, has
                // none.
                Assert.Contains("<-> " + backups.SelectedItems[0].Text, Ui.Find<Label>(_program.Form, "labelLeft").Text);
                Assert.Equal("5", TestProgram.Node(_program.Manager, "Inbox").FullSizeStringUsb);
                Assert.Equal("", TestProgram.Node(_program.Manager, "Sent Items").FullSizeStringUsb);
                Assert.False(Ui.Find<Panel>(_program.Form, "panelProgress").Visible);

                // The next job runs to its end.
                OutlookTreeNode notes = TestProgram.Node(_program.Manager, "Notes");
                // The check and the rule are set on the node directly here, not with the mouse as
                // in the sync test.
                notes.IsChecked = true;
                notes.SyncRule = SyncRule.USBInc();
                _program.RunJob("buttonSync");
                Assert.Equal("2", notes.FullSizeStringUsb);
                _program.ClearChecks();
            });
        }

        [Fact]
        public void ABackupThatFailsToLoadIsReportedAndNotShownAsLoaded()
        {
            Ui.Run(() =>
            {
                _program.ClearChecks();
                // The "broken" backup holds only the text "damaged", while "another" holds the
                // sample store.
                TestProgram.WriteBackup("broken", "damaged");
                TestProgram.WriteBackup("another", TestProgram.Sample);
                _program.RunJob("buttonFullBackup");
                ListView backups = Ui.Find<ListView>(_program.Form, "listViewBackups");
                Label loaded = Ui.Find<Label>(_program.Form, "labelLeft");
                // The buttons come back while a load unloads the backup before it, so the test waits
                // for the load's own worker.
                var loader = (System.ComponentModel.BackgroundWorker)typeof(OutlookControl).GetField("loadUSBBackupWorker", BindingFlags.NonPublic | BindingFlags.Instance)
                    .GetValue(Ui.Find<OutlookControl>(_program.Form));
                Action<string> load = name =>
                {
                    backups.Items.Cast<ListViewItem>().Single(item => item.Text == name).Selected = true;
                    _program.Button("btnLoadBackup").PerformClick();
                    // The condition waits on the load worker rather than on the buttons, for the
                    // reason given above.
                    Ui.Pump(() => !loader.IsBusy);
                };

                load("broken");
                Assert.NotNull(_program.Error);
                // A failed load leaves the heading at its default text, with no backup named.
                Assert.Equal("Microsoft Outlook data folders", loaded.Text);

                // The load ends with an empty info, which leaves the error shown.
                string error = _program.Error;
                load("another");
                // The error shown by the broken load is still shown after the good load.
                Assert.Equal(error, _program.Error);
                Assert.EndsWith("<-> another", loaded.Text);
                Assert.Equal("5", TestProgram.Node(_program.Manager, "Inbox").FullSizeStringUsb);
                _program.Button("buttonCloseError").PerformClick();
            });
        }

        [Fact]
        public void FullRestoreAndRemoveBackupFileAskFirst()
        {
            Ui.Run(() =>
            {
                _program.ClearChecks();
                TestProgram.WriteBackup("another", TestProgram.Sample);
                _program.RunJob("buttonFullBackup");
                string pcStore = File.ReadAllText(TestProgram.PcStore);

                Assert.Equal("Please confirm Full Restore", Ui.Answer(DialogResult.No, () => _program.RunJob("buttonFullRestore")));
                // Answering No to the full-restore confirmation leaves the PC store file
                // unchanged.
                Assert.Equal(pcStore, File.ReadAllText(TestProgram.PcStore));

                ListView backups = Ui.Find<ListView>(_program.Form, "listViewBackups");
                backups.Items.Cast<ListViewItem>().Single(item => item.Text == "another").Selected = true;
                // Answering No keeps the backup folder, while Yes deletes both the folder and its
                // entry in the list.
                Ui.Answer(DialogResult.No, () => _program.Button("buttonRemoveBackup").PerformClick());
                Assert.True(Directory.Exists(TestProgram.BackupFolder("another")));
                Ui.Answer(DialogResult.Yes, () => _program.Button("buttonRemoveBackup").PerformClick());
                Assert.False(Directory.Exists(TestProgram.BackupFolder("another")));
                Assert.DoesNotContain("another", backups.Items.Cast<ListViewItem>().Select(item => item.Text));
            });
        }
    }
}
