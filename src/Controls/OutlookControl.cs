/*
 * A WinForms user control that shows the local Outlook folder tree beside a list of backup
 * archives and runs full backup, full restore and sync operations between them. When the control
 * loads, it builds the folder tree on its own STA thread, attaches the tree as the view's model
 * and then fills the backup list. The three action buttons go through btnSynchronize_Click, which
 * sets flags on the application's OutlookManager and starts that manager's BackgroundWorker, whose
 * DoWork and RunWorkerCompleted are handled here. A 250 ms timer polls the manager's progress and
 * stage to drive the progress bars and a remaining-time estimate, while manager events update the
 * current folder, item and item-progress display. The loaded backup item and the USB-loaded flag
 * are read from both worker and UI threads, so they sit behind one static lock, and button states
 * are recomputed from the processing flag, the current mode, the list selection and the loaded
 * backup.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Aga.Controls.Tree;
using OutlookSyncback.Core;
using OutlookSyncback.Forms;
using OutlookSyncback.Properties;

namespace OutlookSyncback.Controls
{
    /// <summary>
    /// Hosts report failures through ErrorOccured and status hints through InfoOccured. Some of
    /// these are raised on worker threads, so subscribers must marshal to their own UI thread.
    /// </summary>
    public class OutlookControl : UserControl
    {
        #region Constructor with initializations

        /// <summary>
        /// Holds the name of the backup that the current full backup is creating. It is cleared at
        /// the start of every DoSynchronization run. OnSyncCompleted reads it only when the run was
        /// cancelled, because RunWorkerCompletedEventArgs.Result throws when Cancelled is set.
        /// </summary>
        private string _newBackupName = string.Empty;

        public OutlookControl()
        {
            // Controls must exist before the rule list is filled and before UpdateControl reads
            // the list view and buttons.
            InitializeComponent();

            PopulateRulesComboBox();
            // No handler can be attached to InfoOccured while the constructor runs, so
            // UpdateBackups skips its hint here and only the button and label state is applied.
            UpdateControl(true);
            _loadedBackupItem = null;
            // These events can be raised from the manager's worker threads, which is why each
            // handler first marshals itself onto the UI thread with Invoke.
            SyncbackApplication.OutlookManager.CurrentFolderChanged += new EventHandler<EventArgs>(OutlookManager_CurrentFolderChanged);
            SyncbackApplication.OutlookManager.CurrentItemChanged += new EventHandler<EventArgs>(OutlookManager_CurrentItemChanged);
            SyncbackApplication.OutlookManager.CurrentItemProgressChanged += new EventHandler<EventArgs>(OutlookManager_CurrentItemProgressChanged);
            // The worker belongs to the shared manager, but this control supplies the work and the
            // completion step for every backup, restore and sync run.
            SyncbackApplication.OutlookManager.BackgroundWorker.DoWork += DoSynchronization;
            SyncbackApplication.OutlookManager.BackgroundWorker.RunWorkerCompleted += OnSyncCompleted;
        }

        private void PopulateRulesComboBox()
        {
            // These six rules are what the per-folder Sync Rule column offers when a cell is
            // clicked for editing.
            ruleOption.DropDownItems.Add(SyncRule.None());
            ruleOption.DropDownItems.Add(SyncRule.USBInc());
            ruleOption.DropDownItems.Add(SyncRule.USBRepl());
            ruleOption.DropDownItems.Add(SyncRule.PCInc());
            ruleOption.DropDownItems.Add(SyncRule.PCRepl());
            ruleOption.DropDownItems.Add(SyncRule.Both());
        }

        /// <summary>
        /// Rebuilds the backup list from the manager's backup names, choosing an icon for each
        /// entry, and then posts a hint through InfoOccured. An empty hint clears the message once
        /// a backup is loaded. It re-invokes itself on the UI thread when called from elsewhere.
        /// </summary>
        private void PopulateBackupsListView()
        {
            if (InvokeRequired)
            {
                Invoke(new MethodInvoker(delegate()
                                             {
                                                 PopulateBackupsListView();
                                             }));
                return;
            }

            listViewBackups.Items.Clear();

            var backupNames = SyncbackApplication.OutlookManager.GetBackupNames();
            foreach (string name in backupNames)
            {
                var item = new ListViewItem(name);

                if (_loadedBackupItem == null)
                {
                    item.ImageKey = "backup_alpha";
                }
                else
                {
                    item.ImageKey = (_loadedBackupItem == item) ? "backup" : "backup_alpha";
                }

                listViewBackups.Items.Add(item);
            }

            if (backupNames.Count == 0) //list loaded?
            {
                InfoOccured.Invoke(this, "To create a new full backup file please click the 'Full Backup' button, if you want to backup\\sync only specific folders, such as the Inbox folder, the Task folder, select the folders and Sync Rule, then click the 'Synchronize' button.");
            }
            else
            {
                if (_loadedBackupItem == null) //load backup?
                {
                    // The hint is held back while a backup load is running, because that load is
                    // about to set the loaded item.
                    if (!loadUSBBackupWorker.IsBusy)
                    {
                        InfoOccured.Invoke(this, "Before synchronizing first select the backup you want to synchronize and load it by clicking 'Load Backup File'.");
                    }
                }
                else
                {
                    InfoOccured.Invoke(this, "");
                }
            }
        }



        #endregion

        #region Event raising monitor

        /// <summary>
        /// Compared with _ticksPassed times the timer interval in ms. With the 250 ms interval the
        /// estimate is recomputed every 4th tick.
        /// </summary>
        private const int _MILLISECONDS_PER_SECOND = 1000;
        /// <summary>
        /// Counts timer ticks since the last estimate pass and is reset to 0 after each pass.
        /// </summary>
        private int _ticksPassed;
        /// <summary>
        /// Items per second from the last estimate. It starts at 1 and is forced back to 1 whenever
        /// it computes to 0, so it can always be used as a divisor.
        /// </summary>
        private int averageItemsPerSec = 1;
        public event SyncbackErrorEventHandler ErrorOccured;
        public event SyncbackInfoEventHandler InfoOccured;

        /// <summary>
        /// Moves the UI in or out of a running operation. It starts or stops the polling timer,
        /// resets the progress widgets for every mode except Cancel, and recomputes the buttons. In
        /// Load mode the per-item bar and label are hidden, because loading reports only overall
        /// progress.
        /// </summary>
        private void GoToProcessingMode(bool processingMode, SynchronizationMode synchronizationMode)
        {
            // This is stored first because UpdateButtons reads it to decide whether Cancel can be
            // pressed.
            _synchronizationMode = synchronizationMode;
            if (processingMode)
            {
                progressTimer.Start();
            }
            else
            {
                progressTimer.Stop();
            }

            // The panel stays visible in Cancel mode so the cancelling stage stays on screen.
            // Otherwise it is hidden, and the timer's first tick shows it again.
            if (!processingMode && synchronizationMode != SynchronizationMode.Cancel)
            {
                panelProgress.Visible = false;
            }

            UpdateButtons(processingMode);

            if (synchronizationMode != SynchronizationMode.Cancel)
            {
                if (synchronizationMode == SynchronizationMode.Load)
                {
                    lblCurProcessedItem.Visible = progressBarItem.Visible = false;
                }
                else
                {
                    lblCurProcessedItem.Visible = progressBarItem.Visible = true;
                    progressBarItem.Value = 0;
                    progressBarItem.Update();
                    progressBarItem.Refresh();
                    lblCurProcessedItem.Text = string.Empty;
                }
                progressBarTotal.Value = 0;
                progressBarTotal.Update();
                progressBarTotal.Refresh();
                labelProgress.Text = @"Loading...";
                lblCurProcessedFolder.Text = string.Empty;
            }
            else
            {
                // In Cancel mode the timer ends up stopped even though processingMode started it a
                // few lines earlier. The label is then frozen on the manager's Stage, which
                // btnCancel_Click sets to "Cancelling..." before calling this method.
                progressTimer.Stop();
                labelProgress.Text = SyncbackApplication.OutlookManager.Stage;
            }
        }

        /// <summary>
        /// Runs on the UI thread because this is a WinForms Timer. It mirrors the manager's
        /// percentage and stage and, when the manager asks for it, adds an estimate of remaining
        /// time, speed and remaining items.
        /// </summary>
        private void progressTimer_Tick(object sender, EventArgs e)
        {
            // The panel starts hidden, so it appears on the first tick, about 250 ms after an
            // operation starts.
            if (!panelProgress.Visible)
            {
                panelProgress.Visible = true;
            }

            var progress = SyncbackApplication.OutlookManager.Progress;
            var stage = SyncbackApplication.OutlookManager.Stage;

            // The bar and label are touched only when the percentage changes. Once the stage
            // mentions "Completing", Cancel is disabled for the rest of the run.
            if (progress != progressBarTotal.Value)
            {
                progressBarTotal.Value = progress;
                string msg = OutlookManager.Instance.Progress + @"%" + @"  " + stage;
                if (stage.Contains("Completing"))
                {
                    btnCancel.Enabled = false;
                }

                if (labelProgress.Text != msg)
                {
                    labelProgress.Text = msg;
                }
            }
            if (SyncbackApplication.OutlookManager.ShowEstimateTime)
            {
                _ticksPassed++;
                if (_ticksPassed * progressTimer.Interval >= _MILLISECONDS_PER_SECOND)
                {
                    int currentCount = OutlookManager.Instance.CurrentProgress;
                    // The estimate is only redone when the count has moved on since the last one,
                    // otherwise EndTime is kept.
                    if (OutlookManager.Instance.ProcItemsAtLastEstimate < currentCount)
                    {
                        DateTime startTime = OutlookManager.Instance.StartTime;
                        var dt = DateTime.Now.Subtract(startTime);
                        // Whole seconds elapsed since StartTime. During the first second this
                        // truncates to 0, so it is raised to 1 to keep the division below defined.
                        int currentTimeInSeconds = (int)dt.TotalSeconds == 0 ? 1 : (int)dt.TotalSeconds;

                        // Integer division, for example 1200 items after 60 s gives 20 items/sec.
                        // With MaxProgress 3000, (3000 - 1200) / 20 = 90, so EndTime becomes now
                        // plus 90 s.
                        averageItemsPerSec = currentCount / currentTimeInSeconds;

                        if (averageItemsPerSec == 0)
                        {
                            // With 30 items after 60 s the division gives 0. Clamping to 1 makes
                            // the estimate equal the remaining item count in seconds.
                            averageItemsPerSec = 1;
                        }
                        int estimatedRemainingTime = (OutlookManager.Instance.MaxProgress - currentCount) / averageItemsPerSec;
                        SyncbackApplication.OutlookManager.EndTime = DateTime.Now.AddSeconds(estimatedRemainingTime);
                        // Recording the count makes the next pass skip re-estimating unless more
                        // items have been processed by then.
                        OutlookManager.Instance.ProcItemsAtLastEstimate = currentCount;
                    }
                    _ticksPassed = 0;
                    // Reached once per estimate pass, roughly every second, whether or not EndTime
                    // was recalculated.
                    SyncbackApplication.OutlookManager.NotifyModelUpdate();
                }

                // Counts down every tick against the stored EndTime, so the displayed time keeps
                // moving between estimate passes.
                var remainingTime = SyncbackApplication.OutlookManager.EndTime.Subtract(DateTime.Now);

                // Once EndTime has been reached or passed, the label shows a calculating message
                // instead of a negative time.
                if (remainingTime.TotalSeconds <= 0)
                {
                    labelProgress.Text = OutlookManager.Instance.Progress + @"%" + @"  " + stage;
                    labelProgress.Text += @" Calculating remaining time...";
                }
                else
                {
                    labelProgress.Text = OutlookManager.Instance.Progress + @"%" + @"  " + stage;
                    // Each part is zero-padded to two digits, so 1 h 5 m 9 s shows as 01:05:09.
                    // TimeSpan.Hours covers only the part below whole days.
                    labelProgress.Text += @" Remaining Time - " + string.Format("{0}:{1}:{2}", (remainingTime.Hours >= 10 ? remainingTime.Hours.ToString() : "0" + remainingTime.Hours), (remainingTime.Minutes >= 10 ? remainingTime.Minutes.ToString() : "0" + remainingTime.Minutes), (remainingTime.Seconds >= 10 ? remainingTime.Seconds.ToString() : "0" + remainingTime.Seconds));
                }

                // This shows the last computed average, which may be older than the countdown next
                // to it.
                labelProgress.Text += @"    Speed: " + averageItemsPerSec + @" items/sec";
                labelProgress.Text += @"    Remaining items: " + (OutlookManager.Instance.MaxProgress - OutlookManager.Instance.CurrentProgress);
            }
        }

        #endregion

        #region User Interface control

        /// <summary>
        /// Refreshes the control on the UI thread. With updateBackups it re-marks the loaded
        /// backup, re-posts the hint and rewrites the left caption. In every case it recomputes the
        /// buttons as if no operation were running.
        /// </summary>
        private void UpdateControl(bool updateBackups)
        {
            if (InvokeRequired)
            {
                Invoke(new MethodInvoker(delegate()
                                             {
                                                 UpdateControl(updateBackups);
                                             }));
                return;
            }

            if (updateBackups)
            {
                UpdateBackups();
                UpdateLabels();
            }

            UpdateButtons(false);
        }

        /// <summary>
        /// Marks the loaded backup with the "backup" image and all other entries with
        /// "backup_alpha". Entries are matched by text, so the loaded backup is still highlighted
        /// after PopulateBackupsListView has replaced every item.
        /// </summary>
        private void UpdateBackups()
        {
            foreach (ListViewItem item in listViewBackups.Items)
            {
                if (_loadedBackupItem == null)
                {
                    item.ImageKey = "backup_alpha";
                }
                else
                {
                    item.ImageKey = _loadedBackupItem.Text.CompareTo(item.Text) == 0 ? "backup" : "backup_alpha";
                }
            }
            // The hint is raised only when a handler is attached.
            if (InfoOccured != null)
            {
                if (listViewBackups.Items.Count == 0) //list loaded?
                {
                    InfoOccured.Invoke(this, "To create a new full backup file please click the 'Full Backup' button, if you want to backup\\sync only specific folders, such as the Inbox folder, the Task folder, select the folders and Sync Rule, then click the 'Synchronize' button.");
                }
                else
                {
                    if (_loadedBackupItem == null) //load backup?
                    {
                        if (!loadUSBBackupWorker.IsBusy)
                        {
                            InfoOccured.Invoke(this, "Before synchronizing first select the backup you want to synchronize and load it by clicking 'Load Backup File'.");
                        }
                    }
                    else
                    {
                        InfoOccured.Invoke(this, "");
                    }
                }
            }
        }

        /// <summary>
        /// Button rules. Cancel works only while processing and only outside the Load and Cancel
        /// modes. Full Restore and Unload need a loaded backup. Load and Remove need one selected
        /// backup that is not the loaded one, so with "A" both selected and loaded, both stay
        /// disabled.
        /// </summary>
        private void UpdateButtons(bool processingMode)
        {
            buttonSync.Enabled = !processingMode;
            btnCancel.Enabled = processingMode && _synchronizationMode != SynchronizationMode.Cancel && !(_synchronizationMode == SynchronizationMode.Load);
            buttonFullBackup.Enabled = !processingMode;
            buttonFullRestore.Enabled = !processingMode && LoadedBackupLvItemName != string.Empty;
            buttonUnloadBackup.Enabled = !processingMode && LoadedBackupLvItemName != string.Empty;
            btnLoadBackup.Enabled = !processingMode && SelectedBackupName != string.Empty && SelectedBackupName != LoadedBackupLvItemName;
            buttonRemoveBackup.Enabled = !processingMode && SelectedBackupName != string.Empty && SelectedBackupName != LoadedBackupLvItemName;
        }

        /// <summary>
        /// The caption names the loaded backup after a " &lt;-&gt; " separator, or shows only the
        /// base text when nothing is loaded.
        /// </summary>
        private void UpdateLabels()
        {
            labelLeft.Text = @"Microsoft Outlook data folders";
            if (_loadedBackupItem != null)
            {
                labelLeft.Text += " <-> " + LoadedBackupLvItemName;
            }
        }

        #endregion

        #region Synchronization logic

        /// <summary>
        /// The list entry whose backup is currently merged into the tree, or null. Code off the UI
        /// thread goes through LoadedBackupLvItem and LoadedBackupLvItemName, which take the lock.
        /// </summary>
        private ListViewItem _loadedBackupItem = null;
        /// <summary>
        /// Together with _isLoading, this makes StartLoadingLocalOutlookTree start the tree load
        /// only once.
        /// </summary>
        private bool _isLoaded = false;
        private bool _isLoading = false;
        /// <summary>
        /// Set once a backup has been loaded into the tree. The load worker checks it to unload the
        /// previous backup first.
        /// </summary>
        private bool _isUSBBackupLoaded = false;
        /// <summary>
        /// Written on the UI thread by GoToProcessingMode and read on the worker thread by
        /// DoSynchronization to choose which operation to run.
        /// </summary>
        private SynchronizationMode _synchronizationMode;

        /// <summary>
        /// Invoke is synchronous, so the raising thread waits until the label shows the new folder.
        /// Refresh repaints the label at once.
        /// </summary>
        private void OutlookManager_CurrentFolderChanged(object sender, EventArgs e)
        {
            if (InvokeRequired)
            {
                Invoke(new MethodInvoker(delegate()
                {
                    OutlookManager_CurrentFolderChanged(sender, e);
                }));
                return;
            }
            lblCurProcessedFolder.Text = SyncbackApplication.OutlookManager.CurrentProcessedFolder;
            lblCurProcessedFolder.Refresh();
        }

        private void OutlookManager_CurrentItemChanged(object sender, EventArgs e)
        {
            if (InvokeRequired)
            {
                Invoke(new MethodInvoker(delegate()
                {
                    OutlookManager_CurrentItemChanged(sender, e);
                }));
                return;
            }
            lblCurProcessedItem.Text = SyncbackApplication.OutlookManager.CurrentProcessedItem;
            lblCurProcessedItem.Refresh();
        }

        private void OutlookManager_CurrentItemProgressChanged(object sender, EventArgs e)
        {
            if (InvokeRequired)
            {
                Invoke(new MethodInvoker(delegate()
                                             {
                                                 OutlookManager_CurrentItemProgressChanged(sender, e);
                                             }));
                return;
            }
            // The manager reports item progress as a string. int.Parse throws on text that is not
            // a number, and ProgressBar.Value throws outside 0 to 100, which is the bar's default
            // range here.
            progressBarItem.Value = int.Parse(SyncbackApplication.OutlookManager.CurrentProcItemProgress);
            progressBarItem.Update();
            progressBarItem.Refresh();
        }

        /// <summary>
        /// starts loading the tree - when user first time check the synchronization tab
        /// </summary>
        private void StartLoadingLocalOutlookTree(object sender, EventArgs e)
        {
            // Loading happens once per control, from its Load event, so the control's window
            // exists and the finish is marshalled to the UI thread.
            if (!_isLoaded && !_isLoading)
            {
                // The flag is set before the thread starts, so a repeated Load event cannot start
                // a second build.
                _isLoading = true;
                // Load mode keeps Cancel disabled and hides the per-item bar while the tree is
                // built.
                GoToProcessingMode(true, SynchronizationMode.Load);
                var loadThread = new System.Threading.Thread(PerformLoadingLocalOutlookTree);
                // The apartment state must be set before Start. A background thread does not keep
                // the process alive at exit.
                loadThread.SetApartmentState(System.Threading.ApartmentState.STA);
                loadThread.IsBackground = true;
                loadThread.Start();
            }
        }

        /// <summary>
        /// starts populating the outlook tree at "Loading Outlook Tree"
        /// </summary>
        private void PerformLoadingLocalOutlookTree()
        {
            // Runs on the loader thread. The finishing step then marshals itself onto the UI
            // thread.
            SyncbackApplication.OutlookManager.BuildTree();
            FinishLoadingLocalOutlookTree();
        }

        private void FinishLoadingLocalOutlookTree()
        {
            if (InvokeRequired)
            {
                Invoke(new MethodInvoker(delegate()
                                             {
                                                 FinishLoadingLocalOutlookTree();
                                             }));
                return;
            }
            // The Outlook application and MAPI session used for building are released once the
            // tree is built, before the view and backup list are filled.
            OutlookManager.Instance.QuitApplication(true);
            SyncbackApplication.OutlookManager.ReleaseMAPISession();

            GoToProcessingMode(false, SynchronizationMode.Idle);
            // The model is attached only after BuildTree returns, so the view never shows a partly
            // built tree.
            treeViewOutlook.Model = SyncbackApplication.OutlookManager;

            // after loading the data tree, we can load the backup files.
            PopulateBackupsListView();
            // Set last, after the backup list has been filled from the finished tree.
            _isLoaded = true;
        }

        /// <summary>
        /// Creates a new backup or synch with the current loaded backup. No loaded backup means to create a new backup.
        /// </summary>
        private void btnSynchronize_Click(object sender, EventArgs e)
        {
            // Nothing starts while Outlook is running. The user is told, and the mode and buttons
            // stay as they are.
            if (CheckOutlookIsRunning())
            {
                return;
            }
            // Reset on every click and set back to true only by Full Backup.
            SyncbackApplication.OutlookManager.IsFullBackup = false;

            // user clicked on the "Synchronize" button.
            if (sender == buttonSync)
            {
                SyncbackApplication.OutlookManager.IsFullBackupOrRestore = false;
                GoToProcessingMode(true, SynchronizationMode.Synchronize);
            }

            // user clicked on the "Full Backup" button.
            if (sender == buttonFullBackup)
            {
                // A full backup always produces a new archive, so any loaded backup is detached
                // first. UnloadBackup re-enables the buttons, and GoToProcessingMode right after
                // disables them again, so this order matters.
                UnloadBackup();
                SyncbackApplication.OutlookManager.IsFullBackupOrRestore = true;
                SyncbackApplication.OutlookManager.IsFullBackup = true;
                GoToProcessingMode(true, SynchronizationMode.FullBackup);
            }

            // user clicked on the "Full Restore" (Clone to PC) button.
            if (sender == buttonFullRestore)
            {
                DialogResult dr =
                    MessageBox.Show(this, "This will erase all of your current Outlook data. Are you sure you want to proceed?",
                    "Please confirm Full Restore",
                    MessageBoxButtons.YesNo, MessageBoxIcon.Warning);

                if (dr == DialogResult.Yes)
                {
                    SyncbackApplication.OutlookManager.IsFullBackupOrRestore = true;
                    GoToProcessingMode(true, SynchronizationMode.FullRestore);
                }
                else
                {
                    // Declining returns before any mode change or worker start.
                    return;
                }

            }
            //Start the sync
            OutlookManager.Instance.BackgroundWorker.RunWorkerAsync();
        }

        /// <summary>
        /// This is the thread that carries the backup and sync operations.
        /// </summary>
        private void DoSynchronization(object sender, DoWorkEventArgs e)
        {
            try
            {
                // The tree is locked so check boxes and rules cannot change while the manager
                // reads them.
                EnableTreeView(false);
                _newBackupName = string.Empty;
                // sync mode
                if (_synchronizationMode == SynchronizationMode.Synchronize)
                {
                    // A loaded backup means syncing into it. With none loaded, the checked folders
                    // go into a new backup instead.
                    if (LoadedBackupLvItemName.CompareTo(string.Empty) != 0)
                    {
                        //has user checked subfolders?
                        bool checkedChilds = SyncbackApplication.OutlookManager.Root.HasCheckedChilds(SyncbackApplication.OutlookManager.Root.ChildNodes);
                        if (!checkedChilds)
                        {
                            // This and the other validation exceptions are caught below and
                            // reported through ErrorOccured on the worker thread. The worker then
                            // completes without error and with a null Result, so the completion
                            // step just returns to Idle.
                            throw new Exception("No folder is selected. Please select at least one folder before synchronizing.");
                        }

                        //did the user chose any sync rule?
                        bool hasSyncRule = SyncbackApplication.OutlookManager.Root.HasSelectedRule(SyncbackApplication.OutlookManager.Root.ChildNodes);
                        if (!hasSyncRule)
                        {
                            throw new Exception("Please select a Sync Rule before synchronizing.");
                        }

                        //start the sync
                        SyncbackApplication.OutlookManager.StartSynchronize(SyncRule.None(), e);
                    }
                    else //no backups - let's create one
                    {
                        //has user checked subfolders?
                        bool checkedChilds = SyncbackApplication.OutlookManager.Root.HasCheckedChilds(SyncbackApplication.OutlookManager.Root.ChildNodes);
                        if (!checkedChilds)
                        {
                            throw new Exception("No folder is selected. Please select at least one folder before synchronizing.");
                        }

                        string newBackupName = NewBackupName;

                        //create a new backup and select it as loaded
                        SyncbackApplication.OutlookManager.CreateNewBackup(newBackupName, SyncRule.None(), e);
                        // Handed to OnSyncCompleted so the new backup can be listed, selected and
                        // marked as loaded.
                        e.Result = newBackupName;
                    }
                }

                // restore mode
                if (_synchronizationMode == SynchronizationMode.FullRestore && LoadedBackupLvItemName != string.Empty)
                {
                    SyncbackApplication.OutlookManager.StartSynchronize(SyncRule.PCRepl(), e);
                }

                // full backup mode
                if (_synchronizationMode == SynchronizationMode.FullBackup)
                {
                    string newBackupName = NewBackupName;
                    // Stored before creation starts so that a cancelled full backup can still be
                    // listed and selected, since Result cannot be read after cancellation.
                    _newBackupName = newBackupName;
                    //prepair for full backup
                    SyncbackApplication.OutlookManager.CreateNewBackup(newBackupName, SyncRule.USBRepl(), e);
                    e.Result = newBackupName;
                }
            }
            catch (Exception ex)
            {
                if (ErrorOccured != null)
                {
                    // Raised with the worker as sender and on the worker thread. The exception
                    // does not reach RunWorkerCompleted's Error.
                    ErrorOccured(sender, ex);
                }

            }
        }

        /// <summary>
        /// synchronization completed
        /// </summary>
        public void OnSyncCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // The tree is unlocked before branching, so it is re-enabled after error, cancellation
            // and success alike.
            EnableTreeView(true);
            if (e.Error != null)
            {
                if (ErrorOccured != null)
                {
                    ErrorOccured(this, e.Error);
                }

                return;
            }

            if (e.Cancelled)
            {
                // A backup name is passed on only when a full backup had already recorded one, so
                // that DoCancel lists and selects it.
                object o = null;
                if(!string.IsNullOrEmpty(_newBackupName))
                {
                    o = _newBackupName;
                }
                // DoCancel runs on its own background thread. Each UI step it calls marshals
                // itself back.
                var thread = new System.Threading.Thread(DoCancel) {IsBackground = true};
                thread.Start(o);
                return;
            }

            // Null for syncs into a loaded backup, for restores and after failed validation. In
            // those cases only the mode and model are refreshed.
            var newBackupName = (string)e.Result;

            GoToProcessingMode(false, SynchronizationMode.Idle);

            // A new backup is listed, then selected and recorded as loaded, and only then are the
            // icons and buttons refreshed to reflect it.
            if (!string.IsNullOrEmpty(newBackupName))
            {
                PopulateBackupsListView();
                SelectCurrentLvBackupItem(newBackupName);
                UpdateControl(true);
                IsUSBBackupLoaded = true;
            }

            SyncbackApplication.OutlookManager.NotifyModelUpdate();
        }

        /// <summary>
        /// terminate the backup/sync process of errors or user request
        /// </summary>
        private void btnCancel_Click(object sender, EventArgs e)
        {
            DialogResult dr = MessageBox.Show(this, "This will stop the current operation. You might loose data or leave the system in an inconsistent state.\r\n                    Are you sure you want to proceed?", "You are going to cancel the current operation...",
                MessageBoxButtons.YesNo, MessageBoxIcon.Warning);

            if (dr == DialogResult.Yes)
            {
                //cancel pending?
                if (!OutlookManager.Instance.BackgroundWorker.CancellationPending)
                {
                    // Set before GoToProcessingMode, whose Cancel branch copies Stage into the
                    // progress label.
                    OutlookManager.Instance.Stage = "Cancelling...";
                    GoToProcessingMode(true, SynchronizationMode.Cancel);
                    OutlookManager.Instance.BackgroundWorker.CancelAsync();
                }
                else
                {
                    //cancel is already peding
                    btnCancel.Enabled = false;
                }
            }
        }

        /// <summary>
        /// this are the completing tasks if the backup or synch have been cancelled
        /// </summary>
        private void DoCancel(object o)
        {
                if (o != null)
                {
                    string newBackupName = (string)o;

                    PopulateBackupsListView();
                    SelectCurrentLvBackupItem(newBackupName);
                    UpdateControl(true);
                    // Takes the lock only, so it is allowed on this thread.
                    IsUSBBackupLoaded = true;
                }

                OnCancelCompleted();
        }

        /// <summary>
        /// cancelling has completed
        /// </summary>
        private void OnCancelCompleted()
        {
            if (InvokeRequired)
            {
                Invoke(new MethodInvoker(delegate()
                                             {
                                                 OnCancelCompleted();
                                             }));
                return;
            }

            SyncbackApplication.OutlookManager.NotifyModelUpdate();
            GoToProcessingMode(false, SynchronizationMode.Idle);
        }


        /// <summary>
        /// starts loading the backup file selected in the backup tree
        /// </summary>
        private void btnLoadBackup_Click(object sender, EventArgs e)
        {
            // SelectedItems[0] needs a selection. The button is enabled only when exactly one
            // backup is selected.
            LoadBackup(listViewBackups.SelectedItems[0]);
        }

        /// <summary>
        /// starts loading the selected backup in the outlook synchronization tree
        /// </summary>
        private void LoadBackup(ListViewItem backupName)
        {
            // Ignored while a load is already running or unless exactly one entry is selected. The
            // item is recorded as loaded before the worker starts and is passed to it as the
            // argument.
            if (!loadUSBBackupWorker.IsBusy)
            {
                if (listViewBackups.SelectedItems.Count != 1)
                {
                    return;
                }
                LoadedBackupLvItem = backupName;
                GoToProcessingMode(true, SynchronizationMode.Load);
                loadUSBBackupWorker.RunWorkerAsync(backupName);
            }
        }

        /// <summary>
        /// load the backup on a background thread
        /// </summary>
        private void loadUSBBackupWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            // Runs on the load worker. If a backup was already loaded, UnloadBackup clears the
            // tree and the loaded item, which LoadBackup had already set to the new entry, so the
            // item is taken again from the argument.
            SyncbackApplication.OutlookManager.CurrentProgress = 0;
            if (IsUSBBackupLoaded)
            {
                UnloadBackup();
            }

            LoadedBackupLvItem = (ListViewItem)e.Argument;
            // The backup is identified to the manager by the entry's text.
            SyncbackApplication.OutlookManager.LoadBackupInTree(LoadedBackupLvItemName);
        }

        /// <summary>
        /// BackupWorker has completed
        /// </summary>
        private void loadUSBBackupWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // update the state machine
            GoToProcessingMode(false, SynchronizationMode.Idle);
            // A backup that failed to load is unloaded again and the error reported.
            if (e.Error != null)
            {
                UnloadBackup();
                if (ErrorOccured != null)
                {
                    ErrorOccured(this, e.Error);
                }
                return;
            }
            UpdateControl(true);
            IsUSBBackupLoaded = true;
        }

        /// <summary>
        /// user clicked on the toggle button for USB
        /// </summary>
        private void btnUnloadBackup_Click(object sender, EventArgs e)
        {
            UnloadBackup();
        }

        /// <summary>
        /// removes the loaded backup from the outlook tree
        /// </summary>
        private void UnloadBackup()
        {
            if (_loadedBackupItem != null)
            {
                // clear
                SyncbackApplication.OutlookManager.UnloadBackupFromTree();
                _loadedBackupItem = null;
                IsUSBBackupLoaded = false;
                UpdateControl(true);
            }
        }

        /// <summary>
        /// delete the backup archive selected in the tree control
        /// </summary>
        private void DeleteBackup(object sender, EventArgs e)
        {
            if (listViewBackups.SelectedItems.Count != 1)
            {
                return;
            }

            DialogResult dr = MessageBox.Show(SyncbackApplication.ApplicationForm, "Once the backup is deleted, all of its data is permanently lost. Are you sure you want to continue?",
                                               "Delete backup?",
                                               MessageBoxButtons.YesNo, MessageBoxIcon.Question);
            if (dr != DialogResult.Yes)
            {
                return;
            }

            try
            {
                if (SelectedBackupName != string.Empty)
                {
                    SyncbackApplication.OutlookManager.DeleteBackup(SelectedBackupName);
                }
            }
            catch (Exception ex)
            {
                if (ErrorOccured != null)
                {
                    ErrorOccured(this, ex);
                }
            }
            finally
            {
                PopulateBackupsListView();
                UpdateControl(true);
            }
        }

        /// <summary>
        /// occurs when selecting a different backup in the backup tree control
        /// </summary>
        private void listViewBackups_SelectedIndexChanged(object sender, EventArgs e)
        {
            // A selection change only recomputes the buttons. Icons and hints stay as they are.
            UpdateControl(false);
        }

        /// <summary>
        /// disables the outlook tree control - during synchronization
        /// </summary>
        private void EnableTreeView(bool isEnabled)
        {
            if (InvokeRequired)
            {
                Invoke(new MethodInvoker(delegate()
                                             {
                                                 EnableTreeView(isEnabled);
                                             }));
                return;
            }

            if (treeViewOutlook.Enabled != isEnabled)
            {
                treeViewOutlook.Enabled = isEnabled;
            }
        }

        /// <summary>
        /// Check and display a message is outlook is launched
        /// </summary>
        private bool CheckOutlookIsRunning()
        {
            if (SyncbackApplication.OutlookManager.ProgramIsLaunched())
            {
                MessageBox.Show(this, "Microsoft Outlook is running. Please close all instances of Outlook before backing up or restoring your data.", "Microsoft Outlook is running", MessageBoxButtons.OK, MessageBoxIcon.Information);
                return true;
            }
            return false;
        }

        /// <summary>
        /// select a new item in the backup archive tree
        /// </summary>
        /// <param name="itemText">the name of this backup item</param>
        private void SelectCurrentLvBackupItem(string itemText)
        {
            if (InvokeRequired)
            {
                Invoke(new MethodInvoker(delegate()
                                             {
                                                 SelectCurrentLvBackupItem(itemText);
                                             }));
                return;
            }

            foreach (ListViewItem item in listViewBackups.Items)
            {
                if (item.Text.CompareTo(itemText) == 0)
                {
                    item.Selected = true;
                    LoadedBackupLvItem = item;
                    break;
                }
            }
        }

        /// <summary>
        /// The lock is static, so every instance of this control shares it. It guards the loaded
        /// entry and the USB-loaded flag, which worker and UI threads both touch.
        /// </summary>
        private static object m_sync = new object();

        private ListViewItem LoadedBackupLvItem
        {
            get
            {
                ListViewItem backup;
                lock (m_sync)
                {
                    backup = _loadedBackupItem;
                }

                return backup;
            }
            set
            {
                lock (m_sync)
                {
                    _loadedBackupItem = value;
                }
            }
        }

        /// <summary>
        /// An empty string means nothing is loaded. UpdateButtons and DoSynchronization both test
        /// for loading this way.
        /// </summary>
        private string LoadedBackupLvItemName
        {
            get
            {
                lock (m_sync)
                {
                    return _loadedBackupItem != null ? _loadedBackupItem.Text : string.Empty;
                }
            }
        }

        private bool IsUSBBackupLoaded
        {
            get
            {
                bool usbBackupLoaded;
                lock (m_sync)
                {
                    usbBackupLoaded = _isUSBBackupLoaded;
                }

                return usbBackupLoaded;
            }
            set
            {
                lock (m_sync)
                {
                    _isUSBBackupLoaded = value;
                }
            }
        }

        /// <summary>
        /// The text of the single selected entry, or empty otherwise. It reads the ListView, so it
        /// belongs on the UI thread.
        /// </summary>
        private string SelectedBackupName
        {
            get
            {
                return (listViewBackups.SelectedItems.Count == 1) ? listViewBackups.SelectedItems[0].Text : string.Empty;
            }
        }

        /// <summary>
        /// The computer name followed by the local time in the yyyy-MM-dd - HH-mm-ss pattern. Two
        /// backups started within the same second get the same name.
        /// </summary>
        private static string NewBackupName
        {
            get
            {
                return SystemInformation.ComputerName + " (" + DateTime.Now.ToString("yyyy-MM-dd - HH-mm-ss") + ")";
            }
        }

        #endregion

        /// <summary>
        /// Load and Cancel keep the Cancel button disabled. Idle is the mode set when an operation
        /// ends.
        /// </summary>
        private enum SynchronizationMode
        {
            Synchronize, FullBackup, FullRestore, Load, Idle, Cancel
        }

        #region Component Designer generated code

        /// <summary>
        /// Owns the components created with it, such as imagesBackup and progressTimer, and is
        /// disposed in Dispose.
        /// </summary>
        private IContainer components;
        private Aga.Controls.Tree.NodeControls.NodeTextBox dataFolderText;
        private Aga.Controls.Tree.NodeControls.NodeIcon dataFolderIcon;
        private Aga.Controls.Tree.NodeControls.NodeTextBox localSizeTextBox;
        private Aga.Controls.Tree.NodeControls.NodeTextBox deviceSizeTextBox;
        private Aga.Controls.Tree.NodeControls.NodeTextBox folderSizeTextBox;
        private Aga.Controls.Tree.NodeControls.NodeCheckBox folderCheckBox;
        private Panel panelProgress;
        private Label labelProgress;
        private TableLayoutPanel tableLayoutPanel1;
        private Label labelRight;
        private Label labelLeft;
        private TreeViewAdv treeViewOutlook;
        private ListView listViewBackups;
        private Panel panelBottomLeft;
        private FlowLayoutPanel flowLayoutPanelLeft2;
        private Crownwood.DotNetMagic.Controls.ButtonWithStyle buttonFullRestore;
        private Crownwood.DotNetMagic.Controls.ButtonWithStyle buttonFullBackup;
        private FlowLayoutPanel flowLayoutPanelLeft1;
        private Crownwood.DotNetMagic.Controls.ButtonWithStyle buttonSync;
        private Panel panelBottomRight;
        private FlowLayoutPanel flowLayoutPanelRight2;
        private Crownwood.DotNetMagic.Controls.ButtonWithStyle buttonRemoveBackup;
        private FlowLayoutPanel flowLayoutPanelRight1;
        private Crownwood.DotNetMagic.Controls.ButtonWithStyle btnLoadBackup;
        private Crownwood.DotNetMagic.Controls.ButtonWithStyle buttonUnloadBackup;
        private BackgroundWorker syncroWorker;
        private Timer progressTimer;
        private ImageList imagesBackup;
        private ColumnHeader columnBackups;
        private Panel panelInnerProgress;
        private ProgressBar progressBarTotal;
        private Crownwood.DotNetMagic.Controls.ButtonWithStyle btnCancel;
        /// <summary>
        /// Edits each node's SyncRule property. Its choices are filled by PopulateRulesComboBox.
        /// </summary>
        private Aga.Controls.Tree.NodeControls.NodeComboBox ruleOption;
        private TreeColumn treeColumn1;
        private TreeColumn treeColumn2;
        private TreeColumn treeColumn3;
        private TreeColumn treeColumn4;
        private TreeColumn treeColumn5;
        private Label lblCurProcessedFolder;
        private BackgroundWorker loadUSBBackupWorker;
        private BackgroundWorker backgroundWorker1;
        private ProgressIndicator progressCircular;
        private Label lblCurProcessedItem;
        private Panel panel1;
        private ProgressBar progressBarItem;

        /// <summary>
        /// Disposes the designer's component container. The base class disposes the child controls.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds the layout: the tree and the backup list side by side, each with a button row,
        /// and the progress panel docked at the bottom. The node controls bind to the model's
        /// IsChecked, Icon, DisplayName, FullSizeStringPc, FullSizeStringUsb, SyncRule and
        /// FullFolderSizeStringPc properties. The image keys set here are the ones the icon code
        /// uses, and the control's Load event starts the tree build.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new Container();
            ComponentResourceManager resources = new ComponentResourceManager(typeof(OutlookControl));
            this.treeColumn1 = new TreeColumn();
            this.treeColumn2 = new TreeColumn();
            this.treeColumn3 = new TreeColumn();
            this.treeColumn4 = new TreeColumn();
            this.treeColumn5 = new TreeColumn();
            this.panelProgress = new Panel();
            this.panel1 = new Panel();
            this.progressBarItem = new ProgressBar();
            this.panelInnerProgress = new Panel();
            this.progressBarTotal = new ProgressBar();
            this.lblCurProcessedFolder = new Label();
            this.lblCurProcessedItem = new Label();
            this.labelProgress = new Label();
            this.tableLayoutPanel1 = new TableLayoutPanel();
            this.labelRight = new Label();
            this.labelLeft = new Label();
            this.treeViewOutlook = new TreeViewAdv();
            this.folderCheckBox = new Aga.Controls.Tree.NodeControls.NodeCheckBox();
            this.dataFolderIcon = new Aga.Controls.Tree.NodeControls.NodeIcon();
            this.dataFolderText = new Aga.Controls.Tree.NodeControls.NodeTextBox();
            this.localSizeTextBox = new Aga.Controls.Tree.NodeControls.NodeTextBox();
            this.deviceSizeTextBox = new Aga.Controls.Tree.NodeControls.NodeTextBox();
            this.ruleOption = new Aga.Controls.Tree.NodeControls.NodeComboBox();
            this.folderSizeTextBox = new Aga.Controls.Tree.NodeControls.NodeTextBox();
            this.listViewBackups = new ListView();
            this.columnBackups = new ColumnHeader();
            this.imagesBackup = new ImageList(this.components);
            this.panelBottomLeft = new Panel();
            this.flowLayoutPanelLeft2 = new FlowLayoutPanel();
            this.buttonFullRestore = new Crownwood.DotNetMagic.Controls.ButtonWithStyle();
            this.buttonFullBackup = new Crownwood.DotNetMagic.Controls.ButtonWithStyle();
            this.flowLayoutPanelLeft1 = new FlowLayoutPanel();
            this.buttonSync = new Crownwood.DotNetMagic.Controls.ButtonWithStyle();
            this.btnCancel = new Crownwood.DotNetMagic.Controls.ButtonWithStyle();
            this.panelBottomRight = new Panel();
            this.flowLayoutPanelRight2 = new FlowLayoutPanel();
            this.buttonRemoveBackup = new Crownwood.DotNetMagic.Controls.ButtonWithStyle();
            this.flowLayoutPanelRight1 = new FlowLayoutPanel();
            this.btnLoadBackup = new Crownwood.DotNetMagic.Controls.ButtonWithStyle();
            this.buttonUnloadBackup = new Crownwood.DotNetMagic.Controls.ButtonWithStyle();
            this.syncroWorker = new BackgroundWorker();
            this.progressTimer = new Timer(this.components);
            this.loadUSBBackupWorker = new BackgroundWorker();
            this.backgroundWorker1 = new BackgroundWorker();
            this.progressCircular = new ProgressIndicator();
            this.panelProgress.SuspendLayout();
            this.panel1.SuspendLayout();
            this.panelInnerProgress.SuspendLayout();
            this.tableLayoutPanel1.SuspendLayout();
            this.panelBottomLeft.SuspendLayout();
            this.flowLayoutPanelLeft2.SuspendLayout();
            this.flowLayoutPanelLeft1.SuspendLayout();
            this.panelBottomRight.SuspendLayout();
            this.flowLayoutPanelRight2.SuspendLayout();
            this.flowLayoutPanelRight1.SuspendLayout();
            this.SuspendLayout();
            // 
            // treeColumn1
            // 
            this.treeColumn1.Header = "Data Folder";
            this.treeColumn1.SortOrder = SortOrder.None;
            this.treeColumn1.TooltipText = null;
            this.treeColumn1.Width = 225;
            // 
            // treeColumn2
            // 
            this.treeColumn2.Header = "Local Items";
            this.treeColumn2.SortOrder = SortOrder.None;
            this.treeColumn2.TooltipText = null;
            this.treeColumn2.Width = 90;
            // 
            // treeColumn3
            // 
            this.treeColumn3.Header = "Items on Device";
            this.treeColumn3.SortOrder = SortOrder.None;
            this.treeColumn3.TooltipText = null;
            this.treeColumn3.Width = 90;
            // 
            // treeColumn4
            // 
            this.treeColumn4.Header = "Sync Rule";
            this.treeColumn4.SortOrder = SortOrder.None;
            this.treeColumn4.TooltipText = null;
            this.treeColumn4.Width = 100;
            // 
            // treeColumn5
            // 
            this.treeColumn5.Header = "Folder Size";
            this.treeColumn5.SortOrder = SortOrder.None;
            this.treeColumn5.TooltipText = null;
            this.treeColumn5.Width = 75;
            // 
            // panelProgress
            // 
            this.panelProgress.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            this.panelProgress.Controls.Add(this.progressCircular);
            this.panelProgress.Controls.Add(this.panel1);
            this.panelProgress.Controls.Add(this.panelInnerProgress);
            this.panelProgress.Controls.Add(this.lblCurProcessedFolder);
            this.panelProgress.Controls.Add(this.lblCurProcessedItem);
            this.panelProgress.Controls.Add(this.labelProgress);
            this.panelProgress.Dock = DockStyle.Bottom;
            this.panelProgress.Location = new Point(0, 408);
            this.panelProgress.Name = "panelProgress";
            this.panelProgress.Padding = new Padding(6);
            this.panelProgress.Size = new Size(843, 116);
            this.panelProgress.TabIndex = 3;
            this.panelProgress.Visible = false;
            // 
            // panel1
            // 
            this.panel1.Anchor = AnchorStyles.Left | AnchorStyles.Right;
            this.panel1.Controls.Add(this.progressBarItem);
            this.panel1.Location = new Point(6, 71);
            this.panel1.Name = "panel1";
            this.panel1.Size = new Size(831, 19);
            this.panel1.TabIndex = 14;
            // 
            // progressBarItem
            // 
            this.progressBarItem.Dock = DockStyle.Fill;
            this.progressBarItem.Location = new Point(0, 0);
            this.progressBarItem.Margin = new Padding(3, 3, 3, 6);
            this.progressBarItem.Name = "progressBarItem";
            this.progressBarItem.Size = new Size(831, 19);
            this.progressBarItem.TabIndex = 13;
            // 
            // panelInnerProgress
            // 
            this.panelInnerProgress.Controls.Add(this.progressBarTotal);
            this.panelInnerProgress.Dock = DockStyle.Bottom;
            this.panelInnerProgress.Location = new Point(6, 91);
            this.panelInnerProgress.Name = "panelInnerProgress";
            this.panelInnerProgress.Size = new Size(831, 19);
            this.panelInnerProgress.TabIndex = 2;
            // 
            // progressBarTotal
            // 
            this.progressBarTotal.Dock = DockStyle.Bottom;
            this.progressBarTotal.Location = new Point(0, 0);
            this.progressBarTotal.Name = "progressBarTotal";
            this.progressBarTotal.Size = new Size(831, 19);
            this.progressBarTotal.TabIndex = 13;
            // 
            // lblCurProcessedFolder
            // 
            this.lblCurProcessedFolder.AutoEllipsis = true;
            this.lblCurProcessedFolder.AutoSize = true;
            this.lblCurProcessedFolder.Font = new Font("Arial", 9.75F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(204)));
            this.lblCurProcessedFolder.Location = new Point(3, 3);
            this.lblCurProcessedFolder.Name = "lblCurProcessedFolder";
            this.lblCurProcessedFolder.Size = new Size(0, 16);
            this.lblCurProcessedFolder.TabIndex = 3;
            // 
            // lblCurProcessedItem
            // 
            this.lblCurProcessedItem.AutoEllipsis = true;
            this.lblCurProcessedItem.AutoSize = true;
            this.lblCurProcessedItem.Font = new Font("Arial", 9.75F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.lblCurProcessedItem.Location = new Point(3, 24);
            this.lblCurProcessedItem.Name = "lblCurProcessedItem";
            this.lblCurProcessedItem.Size = new Size(0, 16);
            this.lblCurProcessedItem.TabIndex = 5;
            this.lblCurProcessedItem.Tag = "";
            // 
            // labelProgress
            // 
            this.labelProgress.Font = new Font("Arial", 9.75F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(204)));
            this.labelProgress.Location = new Point(30, 45);
            this.labelProgress.Name = "labelProgress";
            this.labelProgress.Size = new Size(804, 21);
            this.labelProgress.TabIndex = 0;
            this.labelProgress.Text = "Loading...";
            // 
            // tableLayoutPanel1
            // 
            this.tableLayoutPanel1.ColumnCount = 2;
            this.tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
            this.tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 343F));
            this.tableLayoutPanel1.Controls.Add(this.labelRight, 1, 0);
            this.tableLayoutPanel1.Controls.Add(this.labelLeft, 0, 0);
            this.tableLayoutPanel1.Controls.Add(this.treeViewOutlook, 0, 1);
            this.tableLayoutPanel1.Controls.Add(this.listViewBackups, 1, 1);
            this.tableLayoutPanel1.Controls.Add(this.panelBottomLeft, 0, 2);
            this.tableLayoutPanel1.Controls.Add(this.panelBottomRight, 1, 2);
            this.tableLayoutPanel1.Dock = DockStyle.Fill;
            this.tableLayoutPanel1.Location = new Point(0, 0);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            this.tableLayoutPanel1.RowCount = 3;
            this.tableLayoutPanel1.RowStyles.Add(new RowStyle(SizeType.Absolute, 32F));
            this.tableLayoutPanel1.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
            this.tableLayoutPanel1.RowStyles.Add(new RowStyle(SizeType.Absolute, 96F));
            this.tableLayoutPanel1.Size = new Size(843, 408);
            this.tableLayoutPanel1.TabIndex = 4;
            // 
            // labelRight
            // 
            this.labelRight.Dock = DockStyle.Fill;
            this.labelRight.Font = new Font("Microsoft Sans Serif", 12F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(204)));
            this.labelRight.Location = new Point(503, 0);
            this.labelRight.Name = "labelRight";
            this.labelRight.Size = new Size(337, 32);
            this.labelRight.TabIndex = 5;
            this.labelRight.Text = "Backup files on the USB device";
            this.labelRight.TextAlign = ContentAlignment.MiddleLeft;
            // 
            // labelLeft
            // 
            this.labelLeft.AutoEllipsis = true;
            this.labelLeft.Dock = DockStyle.Fill;
            this.labelLeft.Font = new Font("Microsoft Sans Serif", 12F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(204)));
            this.labelLeft.Location = new Point(3, 0);
            this.labelLeft.Name = "labelLeft";
            this.labelLeft.Size = new Size(494, 32);
            this.labelLeft.TabIndex = 4;
            this.labelLeft.Text = "Microsoft Outlook data folders";
            this.labelLeft.TextAlign = ContentAlignment.MiddleLeft;
            // 
            // treeViewOutlook
            // 
            this.treeViewOutlook.BackColor = SystemColors.Window;
            this.treeViewOutlook.BorderStyle = BorderStyle.FixedSingle;
            this.treeViewOutlook.Columns.Add(this.treeColumn1);
            this.treeViewOutlook.Columns.Add(this.treeColumn2);
            this.treeViewOutlook.Columns.Add(this.treeColumn3);
            this.treeViewOutlook.Columns.Add(this.treeColumn4);
            this.treeViewOutlook.Columns.Add(this.treeColumn5);
            this.treeViewOutlook.Cursor = Cursors.Default;
            this.treeViewOutlook.DefaultToolTipProvider = null;
            this.treeViewOutlook.Dock = DockStyle.Fill;
            this.treeViewOutlook.DragDropMarkColor = Color.Black;
            this.treeViewOutlook.FullRowSelect = true;
            this.treeViewOutlook.LineColor = SystemColors.ControlDark;
            this.treeViewOutlook.Location = new Point(3, 35);
            this.treeViewOutlook.Model = null;
            this.treeViewOutlook.Name = "treeViewOutlook";
            this.treeViewOutlook.NodeControls.Add(this.folderCheckBox);
            this.treeViewOutlook.NodeControls.Add(this.dataFolderIcon);
            this.treeViewOutlook.NodeControls.Add(this.dataFolderText);
            this.treeViewOutlook.NodeControls.Add(this.localSizeTextBox);
            this.treeViewOutlook.NodeControls.Add(this.deviceSizeTextBox);
            this.treeViewOutlook.NodeControls.Add(this.ruleOption);
            this.treeViewOutlook.NodeControls.Add(this.folderSizeTextBox);
            this.treeViewOutlook.SelectedNode = null;
            this.treeViewOutlook.Size = new Size(494, 274);
            this.treeViewOutlook.TabIndex = 0;
            this.treeViewOutlook.UseColumns = true;
            // 
            // folderCheckBox
            // 
            this.folderCheckBox.DataPropertyName = "IsChecked";
            this.folderCheckBox.EditEnabled = true;
            this.folderCheckBox.IncrementalSearchEnabled = true;
            this.folderCheckBox.LeftMargin = 0;
            this.folderCheckBox.ParentColumn = this.treeColumn1;
            // 
            // dataFolderIcon
            // 
            this.dataFolderIcon.DataPropertyName = "Icon";
            this.dataFolderIcon.LeftMargin = 1;
            this.dataFolderIcon.ParentColumn = this.treeColumn1;
            this.dataFolderIcon.ScaleMode = ImageScaleMode.Clip;
            // 
            // dataFolderText
            // 
            this.dataFolderText.DataPropertyName = "DisplayName";
            this.dataFolderText.IncrementalSearchEnabled = true;
            this.dataFolderText.LeftMargin = 3;
            this.dataFolderText.ParentColumn = this.treeColumn1;
            // 
            // localSizeTextBox
            // 
            this.localSizeTextBox.DataPropertyName = "FullSizeStringPc";
            this.localSizeTextBox.IncrementalSearchEnabled = true;
            this.localSizeTextBox.LeftMargin = 3;
            this.localSizeTextBox.ParentColumn = this.treeColumn2;
            // 
            // deviceSizeTextBox
            // 
            this.deviceSizeTextBox.DataPropertyName = "FullSizeStringUsb";
            this.deviceSizeTextBox.IncrementalSearchEnabled = true;
            this.deviceSizeTextBox.LeftMargin = 3;
            this.deviceSizeTextBox.ParentColumn = this.treeColumn3;
            // 
            // ruleOption
            // 
            this.ruleOption.DataPropertyName = "SyncRule";
            this.ruleOption.EditEnabled = true;
            this.ruleOption.EditOnClick = true;
            this.ruleOption.IncrementalSearchEnabled = true;
            this.ruleOption.LeftMargin = 3;
            this.ruleOption.ParentColumn = this.treeColumn4;
            // 
            // folderSizeTextBox
            // 
            this.folderSizeTextBox.DataPropertyName = "FullFolderSizeStringPc";
            this.folderSizeTextBox.IncrementalSearchEnabled = true;
            this.folderSizeTextBox.LeftMargin = 3;
            this.folderSizeTextBox.ParentColumn = this.treeColumn5;
            // 
            // listViewBackups
            // 
            this.listViewBackups.Columns.AddRange(new ColumnHeader[] {
            this.columnBackups});
            this.listViewBackups.Dock = DockStyle.Fill;
            this.listViewBackups.FullRowSelect = true;
            this.listViewBackups.HeaderStyle = ColumnHeaderStyle.None;
            this.listViewBackups.HideSelection = false;
            this.listViewBackups.LargeImageList = this.imagesBackup;
            this.listViewBackups.Location = new Point(503, 35);
            this.listViewBackups.MultiSelect = false;
            this.listViewBackups.Name = "listViewBackups";
            this.listViewBackups.Size = new Size(337, 274);
            this.listViewBackups.SmallImageList = this.imagesBackup;
            this.listViewBackups.TabIndex = 1;
            this.listViewBackups.UseCompatibleStateImageBehavior = false;
            this.listViewBackups.View = View.Details;
            this.listViewBackups.SelectedIndexChanged += new EventHandler(this.listViewBackups_SelectedIndexChanged);
            // 
            // columnBackups
            // 
            this.columnBackups.Text = "Archive Name";
            this.columnBackups.Width = 250;
            // 
            // imagesBackup
            // 
            this.imagesBackup.ImageStream = ((ImageListStreamer)(resources.GetObject("imagesBackup.ImageStream")));
            this.imagesBackup.TransparentColor = Color.Transparent;
            this.imagesBackup.Images.SetKeyName(0, "backup_alpha");
            this.imagesBackup.Images.SetKeyName(1, "backup");
            // 
            // panelBottomLeft
            // 
            this.panelBottomLeft.Controls.Add(this.flowLayoutPanelLeft2);
            this.panelBottomLeft.Controls.Add(this.flowLayoutPanelLeft1);
            this.panelBottomLeft.Dock = DockStyle.Fill;
            this.panelBottomLeft.Location = new Point(0, 312);
            this.panelBottomLeft.Margin = new Padding(0);
            this.panelBottomLeft.Name = "panelBottomLeft";
            this.panelBottomLeft.Size = new Size(500, 96);
            this.panelBottomLeft.TabIndex = 8;
            // 
            // flowLayoutPanelLeft2
            // 
            this.flowLayoutPanelLeft2.Controls.Add(this.buttonFullRestore);
            this.flowLayoutPanelLeft2.Controls.Add(this.buttonFullBackup);
            this.flowLayoutPanelLeft2.Dock = DockStyle.Right;
            this.flowLayoutPanelLeft2.FlowDirection = FlowDirection.RightToLeft;
            this.flowLayoutPanelLeft2.Location = new Point(324, 0);
            this.flowLayoutPanelLeft2.Name = "flowLayoutPanelLeft2";
            this.flowLayoutPanelLeft2.Padding = new Padding(0, 4, 0, 0);
            this.flowLayoutPanelLeft2.Size = new Size(176, 96);
            this.flowLayoutPanelLeft2.TabIndex = 1;
            // 
            // buttonFullRestore
            // 
            this.buttonFullRestore.BackColor = SystemColors.Info;
            this.buttonFullRestore.Image = Resources.SyncFromDeviceA;
            this.buttonFullRestore.Location = new Point(93, 7);
            this.buttonFullRestore.Name = "buttonFullRestore";
            this.buttonFullRestore.Size = new Size(80, 82);
            this.buttonFullRestore.Style = Crownwood.DotNetMagic.Common.VisualStyle.Office2007Blue;
            this.buttonFullRestore.TabIndex = 10;
            this.buttonFullRestore.Text = "Full Restore";
            this.buttonFullRestore.TextEdge = Crownwood.DotNetMagic.Common.TextEdge.Bottom;
            this.buttonFullRestore.Click += new EventHandler(this.btnSynchronize_Click);
            // 
            // buttonFullBackup
            // 
            this.buttonFullBackup.BackColor = SystemColors.Info;
            this.buttonFullBackup.Image = Resources.SyncToDeviceA;
            this.buttonFullBackup.Location = new Point(7, 7);
            this.buttonFullBackup.Name = "buttonFullBackup";
            this.buttonFullBackup.Size = new Size(80, 82);
            this.buttonFullBackup.Style = Crownwood.DotNetMagic.Common.VisualStyle.Office2007Blue;
            this.buttonFullBackup.TabIndex = 11;
            this.buttonFullBackup.Text = "Full Backup";
            this.buttonFullBackup.TextEdge = Crownwood.DotNetMagic.Common.TextEdge.Bottom;
            this.buttonFullBackup.Click += new EventHandler(this.btnSynchronize_Click);
            // 
            // flowLayoutPanelLeft1
            // 
            this.flowLayoutPanelLeft1.Controls.Add(this.buttonSync);
            this.flowLayoutPanelLeft1.Controls.Add(this.btnCancel);
            this.flowLayoutPanelLeft1.Dock = DockStyle.Left;
            this.flowLayoutPanelLeft1.Location = new Point(0, 0);
            this.flowLayoutPanelLeft1.Name = "flowLayoutPanelLeft1";
            this.flowLayoutPanelLeft1.Padding = new Padding(0, 4, 0, 0);
            this.flowLayoutPanelLeft1.Size = new Size(174, 96);
            this.flowLayoutPanelLeft1.TabIndex = 0;
            // 
            // buttonSync
            // 
            this.buttonSync.BackColor = SystemColors.Info;
            this.buttonSync.Image = Resources.Sync;
            this.buttonSync.Location = new Point(3, 7);
            this.buttonSync.Name = "buttonSync";
            this.buttonSync.Size = new Size(80, 82);
            this.buttonSync.Style = Crownwood.DotNetMagic.Common.VisualStyle.Office2007Blue;
            this.buttonSync.TabIndex = 9;
            this.buttonSync.Text = "Synchronize";
            this.buttonSync.TextEdge = Crownwood.DotNetMagic.Common.TextEdge.Bottom;
            this.buttonSync.Click += new EventHandler(this.btnSynchronize_Click);
            // 
            // btnCancel
            // 
            this.btnCancel.BackColor = SystemColors.Info;
            this.btnCancel.Image = ((Image)(resources.GetObject("btnCancel.Image")));
            this.btnCancel.Location = new Point(89, 7);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new Size(80, 82);
            this.btnCancel.Style = Crownwood.DotNetMagic.Common.VisualStyle.Office2007Blue;
            this.btnCancel.TabIndex = 10;
            this.btnCancel.Text = "Cancel";
            this.btnCancel.TextEdge = Crownwood.DotNetMagic.Common.TextEdge.Bottom;
            this.btnCancel.Click += new EventHandler(this.btnCancel_Click);
            // 
            // panelBottomRight
            // 
            this.panelBottomRight.Controls.Add(this.flowLayoutPanelRight2);
            this.panelBottomRight.Controls.Add(this.flowLayoutPanelRight1);
            this.panelBottomRight.Dock = DockStyle.Fill;
            this.panelBottomRight.Location = new Point(500, 312);
            this.panelBottomRight.Margin = new Padding(0);
            this.panelBottomRight.Name = "panelBottomRight";
            this.panelBottomRight.Size = new Size(343, 96);
            this.panelBottomRight.TabIndex = 9;
            // 
            // flowLayoutPanelRight2
            // 
            this.flowLayoutPanelRight2.Controls.Add(this.buttonRemoveBackup);
            this.flowLayoutPanelRight2.Dock = DockStyle.Right;
            this.flowLayoutPanelRight2.FlowDirection = FlowDirection.RightToLeft;
            this.flowLayoutPanelRight2.Location = new Point(221, 0);
            this.flowLayoutPanelRight2.Name = "flowLayoutPanelRight2";
            this.flowLayoutPanelRight2.Padding = new Padding(0, 4, 0, 0);
            this.flowLayoutPanelRight2.Size = new Size(122, 96);
            this.flowLayoutPanelRight2.TabIndex = 2;
            // 
            // buttonRemoveBackup
            // 
            this.buttonRemoveBackup.BackColor = SystemColors.Info;
            this.buttonRemoveBackup.Image = Resources.Trash;
            this.buttonRemoveBackup.Location = new Point(9, 7);
            this.buttonRemoveBackup.Name = "buttonRemoveBackup";
            this.buttonRemoveBackup.Size = new Size(110, 82);
            this.buttonRemoveBackup.Style = Crownwood.DotNetMagic.Common.VisualStyle.Office2007Blue;
            this.buttonRemoveBackup.TabIndex = 10;
            this.buttonRemoveBackup.Text = "Remove Backup File";
            this.buttonRemoveBackup.TextEdge = Crownwood.DotNetMagic.Common.TextEdge.Bottom;
            this.buttonRemoveBackup.Click += new EventHandler(this.DeleteBackup);
            // 
            // flowLayoutPanelRight1
            // 
            this.flowLayoutPanelRight1.Controls.Add(this.btnLoadBackup);
            this.flowLayoutPanelRight1.Controls.Add(this.buttonUnloadBackup);
            this.flowLayoutPanelRight1.Dock = DockStyle.Left;
            this.flowLayoutPanelRight1.Location = new Point(0, 0);
            this.flowLayoutPanelRight1.Name = "flowLayoutPanelRight1";
            this.flowLayoutPanelRight1.Padding = new Padding(0, 4, 0, 0);
            this.flowLayoutPanelRight1.Size = new Size(222, 96);
            this.flowLayoutPanelRight1.TabIndex = 1;
            // 
            // btnLoadBackup
            // 
            this.btnLoadBackup.BackColor = SystemColors.Info;
            this.btnLoadBackup.Image = Resources.RightArrowPlusA;
            this.btnLoadBackup.Location = new Point(3, 7);
            this.btnLoadBackup.Name = "btnLoadBackup";
            this.btnLoadBackup.Size = new Size(100, 82);
            this.btnLoadBackup.Style = Crownwood.DotNetMagic.Common.VisualStyle.Office2007Blue;
            this.btnLoadBackup.TabIndex = 9;
            this.btnLoadBackup.Text = "Load Backup File";
            this.btnLoadBackup.TextEdge = Crownwood.DotNetMagic.Common.TextEdge.Bottom;
            this.btnLoadBackup.Click += new EventHandler(this.btnLoadBackup_Click);
            // 
            // buttonUnloadBackup
            // 
            this.buttonUnloadBackup.BackColor = SystemColors.Info;
            this.buttonUnloadBackup.Image = Resources.RightArrowMinus;
            this.buttonUnloadBackup.Location = new Point(109, 7);
            this.buttonUnloadBackup.Name = "buttonUnloadBackup";
            this.buttonUnloadBackup.Size = new Size(110, 82);
            this.buttonUnloadBackup.Style = Crownwood.DotNetMagic.Common.VisualStyle.Office2007Blue;
            this.buttonUnloadBackup.TabIndex = 10;
            this.buttonUnloadBackup.Text = "Unload Backup File";
            this.buttonUnloadBackup.TextEdge = Crownwood.DotNetMagic.Common.TextEdge.Bottom;
            this.buttonUnloadBackup.Click += new EventHandler(this.btnUnloadBackup_Click);
            // 
            // progressTimer
            // 
            this.progressTimer.Interval = 250;
            this.progressTimer.Tick += new EventHandler(this.progressTimer_Tick);
            // 
            // loadUSBBackupWorker
            // 
            this.loadUSBBackupWorker.DoWork += new DoWorkEventHandler(this.loadUSBBackupWorker_DoWork);
            this.loadUSBBackupWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(this.loadUSBBackupWorker_RunWorkerCompleted);
            // 
            // progressCircular
            // 
            this.progressCircular.AnimationSpeed = 90;
            this.progressCircular.AutoStart = true;
            this.progressCircular.CircleColor = Color.FromArgb(66, 178, 87);
            this.progressCircular.CircleSize = 0.9F;
            this.progressCircular.Font = new Font("Microsoft Sans Serif", 8F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.progressCircular.Location = new Point(6, 42);
            this.progressCircular.Margin = new Padding(0);
            this.progressCircular.Name = "progressCircular";
            this.progressCircular.NumberOfCircles = 24;
            this.progressCircular.NumberOfVisibleCircles = 24;
            this.progressCircular.Percentage = 87F;
            this.progressCircular.Size = new Size(24, 24);
            this.progressCircular.TabIndex = 4;
            this.progressCircular.Text = "progressIndicator1";
            // 
            // OutlookControl
            // 
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.BackColor = SystemColors.Info;
            this.Controls.Add(this.tableLayoutPanel1);
            this.Controls.Add(this.panelProgress);
            this.Name = "OutlookControl";
            this.Size = new Size(843, 524);
            this.Load += new EventHandler(this.StartLoadingLocalOutlookTree);
            this.panelProgress.ResumeLayout(false);
            this.panelProgress.PerformLayout();
            this.panel1.ResumeLayout(false);
            this.panelInnerProgress.ResumeLayout(false);
            this.tableLayoutPanel1.ResumeLayout(false);
            this.panelBottomLeft.ResumeLayout(false);
            this.flowLayoutPanelLeft2.ResumeLayout(false);
            this.flowLayoutPanelLeft1.ResumeLayout(false);
            this.panelBottomRight.ResumeLayout(false);
            this.flowLayoutPanelRight2.ResumeLayout(false);
            this.flowLayoutPanelRight1.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        #endregion
    }
}
