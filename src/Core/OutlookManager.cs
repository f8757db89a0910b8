/*
 * Manages Outlook data through a Redemption MAPI session. It builds a tree of folders from the
 * default store's IPM root, overlays the contents of a backup PST onto that tree, and synchronizes
 * the default store with a backup PST kept in a named folder under the destination. Create sets
 * the static Instance, which CreateTree and the progress code use, and the session in
 * _namespaceMapi is made lazily by GetApplicationAndNamespace. BuildTree must run before
 * LoadBackupInTree or StartSynchronize, because both work on _root. An encrypted backup is copied
 * to a plain working file in the temp folder through CryptoManager.CopyFile, and after
 * synchronization that file is written back into the backup folder.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Redemption;
using Aga.Controls.Tree;
using System.ComponentModel;
using Microsoft.Win32;
using OutlookSyncback.Forms;
using System.IO;
using System.Threading;
using OutlookSyncback.Core.Helper;

namespace OutlookSyncback.Core
{
    /// <summary>
    /// The constructors are private, so Create is the way to get an instance, and each call
    /// replaces Instance. The class also serves as the ITreeModel for the tree view.
    /// </summary>
    internal class OutlookManager : ITreeModel
    {
        #region Fields

        /// <summary>
        /// Every backup folder holds one of these two files. AddPSTStore attaches a backup using
        /// BACKUPFILENAME as the store's display name, and UnloadStores finds stores to detach by
        /// matching their lower-cased names against both names.
        /// </summary>
        private const string BACKUPFILENAME = "talvolixbup.pst";
        private const string BACKUPENCRYPTEDFILENAME = "talvolixbup.epst";

        // Reference to current instance
        internal static OutlookManager Instance;
        /// <summary>
        /// Static, so the same worker outlives each Create. Only cancellation support is switched
        /// on here.
        /// </summary>
        private static BackgroundWorker _bWorker = new BackgroundWorker() {WorkerSupportsCancellation = true};

        // Store operation stage
        private string _stage = "Test Outlook Operation";

        /// <summary>
        /// Location of the plain working copy of an encrypted backup; set by the constructor.
        /// </summary>
        private string _tmpFilePath = null;
        /// <summary>
        /// True while _tmpFilePath is known to hold a decrypted copy. LoadBackupInTree and
        /// GetPathToUSBData check it, together with the file's existence, to skip decrypting again.
        /// </summary>
        private bool _decryptedFileExists = false;

        /// <summary>
        /// Ends with "\Outlook\"; each subdirectory of it is one backup set, named by _backupName.
        /// </summary>
        private string _destination;
        private string _backupName;

        // Store max items to process count
        private int _maxProgress = 100;

        // Store current progress
        private int _currentProgress = 0;

        // Hold dictionary with COM objects
        private Dictionary<string, object> _COMOBJECTS = new Dictionary<string, object>();

        //Contains our Outlook Redemption mailbox namespace object
        internal RDOSession _namespaceMapi = null;
        /// <summary>
        /// Created lazily by GetApplicationAndNamespace. UnloadStores and QuitApplication clean it
        /// up and set it to null, so the next GetApplicationAndNamespace call creates a fresh one.
        /// </summary>
        internal MAPIUtils _mapiUtils = null;

        /// <summary>
        /// Null until BuildTree runs; LoadBackupInTree returns early while it is null.
        /// </summary>
        private OutlookTreeNode _root;

        // Time
        private bool _showTime = false;
        /// <summary>
        /// Set to DateTime.Now when synchronization starts copying items.
        /// </summary>
        private DateTime _startTime;
        private DateTime _endTime;

        /// <summary>
        /// When set, StartSynchronize takes the whole-tree count from the root instead of counting
        /// only checked nodes; IsFullBackup then picks the PC count (true) or the USB count
        /// (false).
        /// </summary>
        private bool _isFullBackupOrRestore;
        private bool _isFullBackup;


        /// <summary>
        /// Native entry point; BuildTree calls it with the profile name and the default store name,
        /// and ReleaseMAPISession calls EndMAPISession.
        /// </summary>
        [DllImport("maildemo.dll")]
        public static extern void InitializeMAPISession(string profile, string storename);

        [DllImport("maildemo.dll")]
        public static extern void EndMAPISession();

        

        #endregion

        #region Properties

        internal OutlookTreeNode Root
        {
            get { return _root; }
        }


        internal bool IsFullBackupOrRestore
        {
            get { return _isFullBackupOrRestore; }
            set { _isFullBackupOrRestore = value; }
        }

        internal bool IsFullBackup
        {
            get { return _isFullBackup; }
            set { _isFullBackup = value; }
        }

        /// <summary>
        /// StartSynchronize sets it to CurrentProgress when it turns on ShowEstimateTime.
        /// </summary>
        public int ProcItemsAtLastEstimate { get; set; }

        internal DateTime StartTime
        {
            get { return _startTime; }
            set { _startTime = value; }
        }
        internal DateTime EndTime
        {
            get { return _endTime; }
            set { _endTime = value; }
        }
        
        internal int CurrentProgress
        {
            get { return _currentProgress; }
            set { _currentProgress = value; }
        }

        internal int MaxProgress
        {
            get { return _maxProgress; }
            set { _maxProgress = value; }
        }

        internal bool ShowEstimateTime
        {
            get { return _showTime; }
            set { _showTime = value; }
        }

        internal string Stage
        {
            get { return _stage; }
            set { _stage = value; }
        }
        

        // Calculate the progress percentage
        internal int Progress
        {
            get
            {
                // Integer division truncates, and the result is capped at 99. Example: current 45
                // of max 200 gives 4500 / 200 = 22; current 200 of max 200 gives 100, which is
                // returned as 99.
                int percProgress = (100 * _currentProgress) / _maxProgress;
                return (percProgress < 100 ? percProgress : 99);
            }
        }

        private string _processedFolder = null;
        public string CurrentProcessedFolder
        {
            get { return _processedFolder; }
            // Each assignment raises CurrentFolderChanged, even when the value has not changed;
            // the two properties below work the same way.
            set 
            {
                _processedFolder = value;
                OnCurrentFolderChanged(new EventArgs());
            }
        }

        private string _processedItem = null;
        public string CurrentProcessedItem
        {
            get { return _processedItem; }
            set 
            {
                _processedItem = value;
                OnCurrentItemChanged(new EventArgs());
            }
        }

        private string _procItemProgress = null;
        public string CurrentProcItemProgress
        {
            get { return _procItemProgress; }
            set
            {
                _procItemProgress = value;
                OnCurrentItemProgressChanged(new EventArgs());
            }
        }

        /// <summary>
        /// Exposes the static worker, so all instances return the same object.
        /// </summary>
        public BackgroundWorker BackgroundWorker
        {
            get { return _bWorker; }
        }

        #endregion

        #region Constructors

        private OutlookManager()
        {
        }

        private OutlookManager(string destination)
        {
            // For example, a destination of "E:" gives "E:\Outlook\".
            _destination = destination + "\\Outlook\\";
            _tmpFilePath = Path.GetTempPath() + "\\" + BACKUPFILENAME;
        }

        /// <summary>
        /// Create new instance of OutlookManager
        /// </summary>
        /// <returns>OutlookManager instance</returns>
        internal static OutlookManager Create(string destination)
        {
            Instance = new OutlookManager(destination);

            return Instance;
        }

        /// <summary>
        /// Uses the static Instance for progress, so Create must have run first. The maximum is the
        /// number of top-level folders under the IPM root, and the COM root folder is released once
        /// the nodes have been read.
        /// </summary>
        internal static OutlookTreeNode CreateTree(RDOSession namespaceMapi)
        {
            RDOFolder rootFolder = namespaceMapi.Stores.DefaultStore.IPMRootFolder;

            Instance.CurrentProgress = 0;
            Instance.MaxProgress = rootFolder.Folders.Count;

            OutlookTreeNode root = new OutlookTreeNode(rootFolder.Name);

            root.ReadContents(rootFolder.Folders, true, true);

            Marshal.ReleaseComObject(rootFolder);
            rootFolder = null;

            return root;
        }

        #endregion

        #region Public methods

        /// <summary>
        /// Order matters: the session must exist before backup stores left attached from an earlier
        /// run are detached, then the native session is started and the tree is read from the
        /// default store.
        /// </summary>
        internal void BuildTree()
        {
            _stage = string.Empty;

            // Get hold of Outlook Redemption MAPI application object and namespace
            GetApplicationAndNamespace();

            // Remove temporary stores if any
            UnloadStores();

            InitializeMAPISession(_namespaceMapi.ProfileName.ToString(), _namespaceMapi.Stores.DefaultStore.Name.ToString());

            _root = CreateTree(_namespaceMapi);
        }

        internal void LoadBackupInTree(string backupName)
        {
            _stage = "Loading backup " + backupName + "...";

            // The old flag is kept before the field is cleared. It decides below whether an
            // existing decrypted copy may be reused, and an early return on a null root leaves the
            // field false.
            bool decryptedFileExists = _decryptedFileExists;
            _decryptedFileExists = false;

            if (_root == null)
                return;

            _backupName = backupName;

            // Get hold of Outlook Redemption MAPI application object and namespace
            GetApplicationAndNamespace();

            // The plain PST is tried first; the encrypted file is used only when no plain file
            // exists.
            string backupFile = _destination + _backupName + "\\" + BACKUPFILENAME;
            if (!File.Exists(backupFile))
            {
                backupFile = _destination + _backupName + "\\" + BACKUPENCRYPTEDFILENAME;
                if (File.Exists(backupFile))
                {
                    // Decrypts again unless an earlier run left its decrypted copy, as a failed
                    // write-back does, and that copy still exists.
                    if (!decryptedFileExists || !File.Exists(_tmpFilePath))
                    {
                        _stage = "Decryption is in progress...";
                        CryptoManager.CopyFile(backupFile, _tmpFilePath, true);
                    }

                    backupFile = _tmpFilePath;
                    _decryptedFileExists = true;
                }
                else
                    backupFile = null;
            }

            // When neither file exists, backupFile is null and the tree is not changed, but stores
            // are still detached and the view is still notified.
            if (!string.IsNullOrEmpty(backupFile))
            {

                RDOPstStore pst = _namespaceMapi.Stores.AddPSTStore(backupFile, 1, BACKUPFILENAME);
                RDOFolder folder = pst.IPMRootFolder;

                int progressBeforeLoad = 0;

                // With progressBeforeLoad at zero, a backup root with 7 top-level folders gives a
                // maximum of 7 and a current value of 0.
                Instance.MaxProgress = folder.Folders.Count + progressBeforeLoad;
                Instance.CurrentProgress = progressBeforeLoad;

                // The backup's IPM root is merged into the existing tree before the store is
                // released and detached below.
                _root.LoadBackupItems(folder, true);

                Marshal.ReleaseComObject(folder);
                folder = null;

                Marshal.ReleaseComObject(pst);
                pst = null;
            }

            // Remove created pst files
            UnloadStores();

            // The decrypted copy is not kept once its store is detached.
            if (_decryptedFileExists)
            {
                File.Delete(_tmpFilePath);
                _decryptedFileExists = false;
            }

            NotifyModelUpdate();
        }

        /// <summary>
        /// Removes the backup items from the nodes and detaches the backup stores. Clearing the
        /// flag without deleting the temp file makes the next load decrypt again.
        /// </summary>
        internal void UnloadBackupFromTree()
        {
            List<OutlookTreeNode> toremove = new List<OutlookTreeNode>();
            _root.UnloadBackupFromTree(toremove);
            UnloadStores();

            _decryptedFileExists = false;

            NotifyModelUpdate();
        }

        /// <summary>
        /// Counts recursively, and a node's children are counted whether or not the node itself is
        /// checked. For a checked node, the PCInc and PCRepl rules count CountUSB, the USBInc and
        /// USBRepl rules count CountPC, and any other rule counts both; negative counts add zero.
        /// Example: a checked PCRepl node with CountUSB 5 and CountPC 8 adds 5, and an unchecked
        /// child adds only what its own children add.
        /// </summary>
        private int GetMaxItemsToProcess(OutlookTreeNode node)
        {
            List<OutlookTreeNode> children = node.ChildNodes;

            int count = 0;
            if (node.IsChecked)
            {
                if (node.SyncRule == SyncRule.PCInc() || node.SyncRule == SyncRule.PCRepl())
                {
                    count += (node.CountUSB > 0 ? node.CountUSB : 0);
                }
                else if (node.SyncRule == SyncRule.USBInc() || node.SyncRule == SyncRule.USBRepl())
                {
                    count += (node.CountPC > 0 ? node.CountPC : 0);
                }
                else
                {
                    count += (node.CountPC > 0 ? node.CountPC : 0);
                    count += (node.CountUSB > 0 ? node.CountUSB : 0);
                }
            }
            if (children != null)
            {
                foreach (OutlookTreeNode child in children)
                {
                    count += GetMaxItemsToProcess(child);
                }
            }

            return count;
        }

        /// <summary>
        /// Checks three steps in order: creating an RDOSession, logging on and off, and creating
        /// MAPIUtils and calling Cleanup on it. The first failure shows a message box and returns
        /// false; on success each object has been released.
        /// </summary>
        public bool CheckValidSystem()
        {
            RDOSession namespaceMapi;
            try
            {
                namespaceMapi = RedemptionLoader.new_RDOSession();
            }
            catch (Exception)
            {
                MessageBox.Show("Outlook is not installed, please install Outlook and then run the program again.", "Install Outlook", MessageBoxButtons.OK, MessageBoxIcon.Information);

                return false;
            }

            // If Outlook is not configured for MAPI return false
            try
            {
                namespaceMapi.Logon();
                namespaceMapi.Logoff();
                Marshal.ReleaseComObject(namespaceMapi);
            }
            catch(Exception)
            {
                // Releasing is wrapped on its own so that a failure there still lets the message
                // be shown and false returned.
                try
                {
                    Marshal.ReleaseComObject(namespaceMapi);
                }
                catch { }

                MessageBox.Show("Outlook is not configured for this user, please setup an Outlook account and then run the program again.", "Outlook Account Needed", MessageBoxButtons.OK, MessageBoxIcon.Information);

                return false;
            }


            MAPIUtils mapiUtils;
            try
            {
                mapiUtils = RedemptionLoader.new_MAPIUtils();
                mapiUtils.Cleanup();
                Marshal.ReleaseComObject(mapiUtils);
            }
            catch(Exception)
            {
                MessageBox.Show("Outlook utils are not installed, please install Outlook and then run the program again.", "Install Outlook", MessageBoxButtons.OK, MessageBoxIcon.Information);

                return false;
            }

            // Forces a collection and waits for finalizers before returning, after the COM objects
            // have been released.
            GC.Collect();
            GC.WaitForPendingFinalizers();

            return true;
        }

        #endregion

        #region MAPI objects methods

        ///<summary>
        ///Get hold of Outlook Redemption MAPI application object and namespace
        ///</summary>
        public void GetApplicationAndNamespace()
        {
            // Repeated calls reuse the session, log on only when it is not already logged on, and
            // recreate MAPIUtils only after it was set to null.
            if (_namespaceMapi == null)
                _namespaceMapi = RedemptionLoader.new_RDOSession();

            // If the Outlook Redemption object is created OK, get hold of a MAPI session
            if (_namespaceMapi != null && !_namespaceMapi.LoggedOn)
                _namespaceMapi.Logon();

            //Get hold of a Outlook Redemption MAPIUtils object for later use
            if (_mapiUtils == null)
                _mapiUtils = RedemptionLoader.new_MAPIUtils();
        }

        /// <summary>
        /// Unload backup from Outlook if any
        /// </summary>
        internal void UnloadStores()
        {
            // With no session there is nothing to detach, and MAPIUtils is not cleaned up either.
            if (_namespaceMapi == null)
                return;

            List<RDOStore> storesToDel = new List<RDOStore>();

            // Get all backup new stores
            try
            {
                // Matching stores are gathered first and removed in a second loop, so the Stores
                // collection is not changed while it is being enumerated. A store whose name
                // cannot be read is skipped.
                if (_namespaceMapi.Stores != null)
                {
                    foreach (RDOStore store in _namespaceMapi.Stores)
                    {
                        try
                        {
                            string storename = store.Name.ToLower();
                            if (storename.Contains(BACKUPFILENAME) || storename.Contains(BACKUPENCRYPTEDFILENAME))
                            {
                                storesToDel.Add(store);
                            }
                        }
                        catch (Exception) { }
                    }
                }
            }
            catch (Exception) { }

            // Remove backup files from Outlook
            foreach (RDOStore store in storesToDel)
            {
                store.Remove();
                Marshal.ReleaseComObject(store);
            }

            if (storesToDel != null)
                storesToDel.Clear();
            storesToDel = null;

            //Clean up the MAPIUtils object
            try
            {
                // If Cleanup fails, the object is still released and set to null, so the next
                // GetApplicationAndNamespace call creates a new one.
                if (_mapiUtils != null)
                {
                    _mapiUtils.Cleanup();
                    Marshal.ReleaseComObject(_mapiUtils);
                    _mapiUtils = null;
                }
            }
            catch (Exception)
            {
                try
                {
                    Marshal.ReleaseComObject(_mapiUtils);
                }
                catch { }
                _mapiUtils = null;
            }

            GC.Collect();
            GC.WaitForPendingFinalizers();
        }

        #endregion

        #region Synchronization

        /// <summary>
        /// Runs with the DoWorkEventArgs of a BackgroundWorker. It attaches the backup PST next to
        /// the default store, counts the items to process, synchronizes the two roots with the
        /// rule, and in the finally block detaches the store and writes a working copy back to the
        /// backup folder.
        /// </summary>
        internal void StartSynchronize(SyncRule rule, DoWorkEventArgs e)
        {
            _stage = "Synchronization in progress...";
            _currentProgress = 0;

            GetApplicationAndNamespace();

            RDOFolder rootFolder = _namespaceMapi.Stores.DefaultStore.IPMRootFolder;

            bool deleteTemp;
            string srcUSBData = GetPathToUSBData(out deleteTemp);

            // Taken before AddPSTStore is called, so it records whether the file already existed.
            // When it did not, the new store's root is loaded into the tree before the counts are
            // taken.
            bool loadFirstTime = !File.Exists(srcUSBData);
            RDOPstStore pst = _namespaceMapi.Stores.AddPSTStore(srcUSBData, 1, BACKUPFILENAME);
            RDOFolder usbRootFolder = pst.IPMRootFolder;

            if (loadFirstTime)
            {
                _root.LoadBackupItems(usbRootFolder, false);
            }

            // A full backup uses the PC total and a full restore the USB total; otherwise only
            // checked nodes count, as GetMaxItemsToProcess shows.
            int maxItems = 0;

            if (IsFullBackupOrRestore)
            {
                if (IsFullBackup)
                    maxItems = _root.FullCountPC;
                else
                    maxItems = _root.FullCountUSB;
            }
            else
                maxItems = GetMaxItemsToProcess(_root);

            try
            {
                // When there is nothing to copy, the method returns here; the finally block still
                // detaches the store and saves the file.
                if (maxItems <= 0)
                    return;

                _maxProgress = maxItems;

                if (_root == null)
                    return;

                // The progress value at this point is kept as the baseline for the time estimate
                // before the tree is walked.
                Instance.StartTime = DateTime.Now;
                Instance.Stage = "Synchronizing...";
                Instance.ProcItemsAtLastEstimate = Instance.CurrentProgress;
                Instance.ShowEstimateTime = true;

                _root.SynchronizeMapi(rootFolder, usbRootFolder, rule);
            }
            catch (OpCancelledException)
            {
                // Setting Cancel lets the BackgroundWorker report the run as cancelled rather than
                // failed.
                e.Cancel = true;
                return;
            }
            catch (COMException exc)
            {
                throw exc;
            }
            catch (Exception exc)
            {
                throw exc;
            }
            finally
            {
                // Runs on every exit, including the early returns and rethrown errors, so the
                // store is always detached and released before the file is copied or deleted
                // below.
                _stage = "Completing operation...";

                pst.Remove();

                Marshal.ReleaseComObject(pst);
                pst = null;

                GC.Collect();
                GC.WaitForPendingFinalizers();

                // deleteTemp is true only when the working file is the temp path from
                // GetPathToUSBData, which must then be written back into the backup folder.
                if (deleteTemp)
                {
                    // if the temp file was the USBData file, copy it into the backup dir
                    if (SyncbackApplication.Encrypt())
                    {
                        _stage = "Encryption in progress...";

                        // The shown progress during this stage is 20%, then 30%; at 100 of 100,
                        // Progress reports 99.
                        _currentProgress = 2;
                        _maxProgress = 100;
                        _currentProgress = 20;

                        // For example, destination "E:\Outlook\" and backup name "Mon" give
                        // "E:\Outlook\Mon\" followed by the encrypted file name, with ".new" added
                        // for the file being written.
                        string epstUSBData = _destination + _backupName + "\\" + BACKUPENCRYPTEDFILENAME;
                        string newEpstUSBData = epstUSBData + ".new";
                        Thread.Sleep(1000);
                        _currentProgress = 30;
                        // The new file is written beside the old one, which is replaced only once
                        // the copy has succeeded; a failed copy is reported.
                        CryptoManager.CopyFile(srcUSBData, newEpstUSBData);
                        if (File.Exists(epstUSBData))
                        {
                            File.Delete(epstUSBData);
                        }
                        File.Move(newEpstUSBData, epstUSBData);
                        _currentProgress = 100;
                    }
                    else
                    {
                        string pstUSBData = _destination + _backupName + "\\" + BACKUPFILENAME;
                        // When encryption is off, any existing plain backup is overwritten.
                        File.Copy(srcUSBData, pstUSBData, true);
                    }

                    // The decrypted copy is not kept once it is written back.
                    File.Delete(srcUSBData);
                    _decryptedFileExists = false;
                }
            }
        }

        /// <summary>
        /// Picks the PST to attach. An existing plain file is used as it is, with deleteTemp false.
        /// An encrypted file is decrypted to the temp path unless a flagged copy is still there,
        /// with deleteTemp true. When neither exists, the plain path is returned if encryption is
        /// off, and otherwise the temp path is returned with deleteTemp true.
        /// </summary>
        private string GetPathToUSBData(out bool deleteTemp)
        {
            string epstFile = _destination + _backupName + "\\" + BACKUPENCRYPTEDFILENAME;
            string dataFile = _destination + _backupName + "\\" + BACKUPFILENAME;
            deleteTemp = false;
            if (File.Exists(dataFile))
            {
                // The plain file is used directly, so no decrypted copy is in play.
                _decryptedFileExists = false;
                return dataFile;
            }

            if (File.Exists(epstFile))
            {
                deleteTemp = true;
                if (!_decryptedFileExists || !File.Exists(_tmpFilePath))
                {
                    _stage = "Decryption is in progress...";
                    CryptoManager.CopyFile(epstFile, _tmpFilePath, true);
                    _decryptedFileExists = true;
                }
                return _tmpFilePath;
            }
            //file is neither present
            bool encrypted = SyncbackApplication.Encrypt();
            if (!encrypted)
            {
                _decryptedFileExists = false;

                return _destination + _backupName + "\\" + BACKUPFILENAME;
            }
            // Any old temp file is removed, so the store attached next starts from no file;
            // File.Delete does not throw when the file is missing.
            File.Delete(_tmpFilePath);
            //do not copy the EPST file into the backup dir, because it does not exist.
            _decryptedFileExists = true;
            deleteTemp = true;
            return _tmpFilePath;
        }

        /// <summary>
        /// Release the session without the MAPI session object
        /// </summary>
        internal void QuitApplication()
        {
            QuitApplication(false);
        }

        /// <summary>
        /// Release the session without the MAPI session object
        /// </summary>
        internal void QuitApplication(bool waitForExit)
        {           
            // Logoff and release failures on the session are ignored, so the field is still set to
            // null and the next GetApplicationAndNamespace call starts a new session.
            if (_mapiUtils != null)
            {
                _mapiUtils.Cleanup();
                Marshal.ReleaseComObject(_mapiUtils);
                _mapiUtils = null;
            }

            if (_namespaceMapi != null)
            {
                try
                {
                    _namespaceMapi.Logoff();
                }
                catch { }

                try
                {
                    Marshal.ReleaseComObject(_namespaceMapi);
                }
                catch { }

                _namespaceMapi = null;
            }

            GC.Collect();
            GC.WaitForPendingFinalizers();
        }

        /// <summary>
        /// Kills each running process named "OUTLOOK" that has not exited; a failed kill is
        /// ignored.
        /// </summary>
        private void StopOutlookProcess()
        {
            Process[] pList = Process.GetProcessesByName("OUTLOOK");
            if (pList.Length > 0)
            {
                foreach (Process _proc in pList)
                {
                    if (!_proc.HasExited)
                        try
                        {
                            _proc.Kill();
                        }
                        catch { }
                }
            }
        }

        /// <summary>
        /// True when at least one process named "OUTLOOK" is running.
        /// </summary>
        internal bool ProgramIsLaunched()
        {
            Process[] pList = Process.GetProcessesByName("OUTLOOK");
            if (pList.Length > 0)
                return true;
            return false;
        }

        #endregion

        #region Backup and Restore (Get name)

        /// <summary>
        /// The new backup folder is empty, so GetPathToUSBData takes its case where neither file
        /// exists, and synchronization writes a new PST for this backup.
        /// </summary>
        internal void CreateNewBackup(string name, SyncRule rule, DoWorkEventArgs e)
        {
            _stage = "Creating backup " + name + "...";

            string path = _destination;
            if (!path.EndsWith("\\"))
                path += "\\";
            path += name;
            // An existing backup set with the same name is replaced. An error stops the run, so
            // synchronization never continues into a folder that is only partly cleared.
            if (Directory.Exists(path))
                Utils.DeleteDirectory(path, true, null);
            Directory.CreateDirectory(path);

            _backupName = name;

            // Synchronize Outlook
            StartSynchronize(rule, e);
        }

        /// <summary>
        /// Lists the subdirectory names of _destination, one per backup set; the list is empty if
        /// the destination folder does not exist.
        /// </summary>
        internal List<string> GetBackupNames()
        {
            List<string> backnames = new List<string>();

            if (Directory.Exists(_destination))
            {
                DirectoryInfo dirInfo = new DirectoryInfo(_destination);
                DirectoryInfo[] dirs = dirInfo.GetDirectories();

                foreach (DirectoryInfo info in dirs)
                {
                    backnames.Add(info.Name);
                }
            }

            return backnames;
        }

        internal void FindProc(string path)
        {
            Process[] processes = Process.GetProcesses();
            for (int i = 0; i <= processes.GetUpperBound(0) - 1; i++)
            {
                if (processes[i].Threads.Count > 0)
                {
                    try
                    {
                        ProcessModuleCollection moduleCollection = processes[i].Modules;
                        for (int j = 0; j < processes[i].Modules.Count; j++)
                        {
                        }
                    }
                    catch (Exception)
                    {
                    }
                }
            }
        }

        /// <summary>
        /// Deletes the whole backup folder recursively; a missing folder is left as it is.
        /// </summary>
        internal void DeleteBackup(string backupName)
        {
            string path = _destination;
            if (!path.EndsWith("\\"))
                path += "\\";
            path += backupName;

            if (Directory.Exists(path))
                Directory.Delete(path, true);
        }

        /// <summary>
        /// Size in bytes of the current backup folder, or 0 when it does not exist. Example: files
        /// of 10 and 20 bytes plus a subfolder holding 5 bytes give 35.
        /// </summary>
        internal long GetBackupDirSize()
        {
            string path = _destination;
            if (!path.EndsWith("\\"))
                path += "\\";
            path += _backupName;

            if (Directory.Exists(path))
            {
                DirectoryInfo dirInfo = new DirectoryInfo(path);
                return GetSize(dirInfo);
            }
            return 0;
        }

        private long GetSize(DirectoryInfo dir)
        {
            long totalSize = 0;

            FileInfo[] fileInfos = dir.GetFiles();
            for (int i = 0; i < fileInfos.Length; i++)
            {
                totalSize += fileInfos[i].Length;
            }

            DirectoryInfo[] dirInfos = dir.GetDirectories();
            for (int i = 0; i < dirInfos.Length; i++)
            {
                totalSize += GetSize(dirInfos[i]);
            }

            return totalSize;
        }
        #endregion

        #region ITreeModel Members

        /// <summary>
        /// Counterpart of the InitializeMAPISession call in BuildTree.
        /// </summary>
        internal void ReleaseMAPISession()
        {
            EndMAPISession();
        }
        
        /// <summary>
        /// An empty path yields only the root, so the view shows a single top node; any other path
        /// yields the children of its last node.
        /// </summary>
        public System.Collections.IEnumerable GetChildren(TreePath treePath)
        {
            if (treePath.IsEmpty())
            {
                yield return _root;
            }
            else
            {
                OutlookTreeNode node = treePath.LastNode as OutlookTreeNode;
                if (node != null)
                    foreach (OutlookTreeNode o in node.ChildNodes)
                        yield return o;
            }
        }

        public bool IsLeaf(TreePath treePath)
        {
            OutlookTreeNode node = treePath.LastNode as OutlookTreeNode;
            // A node without a child list, or with an empty one, is shown as a leaf.
            return (node == null || node.ChildNodes == null || node.ChildNodes.Count == 0);
        }


        public event System.EventHandler<TreeModelEventArgs> NodesChanged;
        public event System.EventHandler<TreeModelEventArgs> NodesInserted;
        public event System.EventHandler<TreeModelEventArgs> NodesRemoved;
        public event System.EventHandler<TreePathEventArgs> StructureChanged;

        /// <summary>
        /// Raises StructureChanged with a path holding only the root, so a listening view reloads
        /// the whole tree.
        /// </summary>
        public void NotifyModelUpdate()
        {
            TreePathEventArgs e = new TreePathEventArgs(new TreePath(_root));
            if(this.StructureChanged != null)
                StructureChanged(this, e);   
        }

        #endregion

        #region Update Current Processed Item

        public event EventHandler<EventArgs> CurrentFolderChanged;
        public event EventHandler<EventArgs> CurrentItemChanged;
        public event EventHandler<EventArgs> CurrentItemProgressChanged;

        /// <summary>
        /// These three methods pass a new object as the sender, not this manager, so handlers
        /// cannot use the sender to reach the manager.
        /// </summary>
        public void OnCurrentFolderChanged(EventArgs e)
        {
            if (CurrentFolderChanged != null)
                CurrentFolderChanged(new object(), e);
        }

        public void OnCurrentItemChanged(EventArgs e)
        {
            if (CurrentItemChanged != null)
                CurrentItemChanged(new object(), e);
        }

        public void OnCurrentItemProgressChanged(EventArgs e)
        {
            if (CurrentItemProgressChanged != null)
                CurrentItemProgressChanged(new object(), e);
        }

        #endregion
    }
}

internal class SharedCounters
{
    /// <summary>
    /// Has no initializer here, so it stays null until something assigns it.
    /// </summary>
    internal static System.Collections.Generic.Dictionary<string, int> counters;
}
