/*
 * Builds a tree of mail folders that mirrors a PC store and a backup (drive) store, keeps item
 * counts and sizes for each side, and copies items between the two stores according to sync rules.
 * The tree is first read from the PC side through ReadContents and the private folder constructor,
 * which recurse down the folder hierarchy. LoadBackupItems then merges backup folders into the
 * tree by display name, and UnloadBackupFromTree takes them out again. SynchronizeMapi is the
 * entry point for copying: it walks either the whole tree with one rule (FullBackupOrRestore) or
 * only checked nodes with each node's own rule (SynchronizeCheckedNodes), ending in FullSync
 * (delete and recopy) or IncrementalSync (copy items whose keys are missing). Progress text, the
 * current folder and cancellation go through OutlookManager.Instance, and IsOpCancelled throws
 * OpCancelledException to unwind a walk.
 */
using System;
using System.Reflection;
using System.Collections.Generic;
using System.Text;
using Redemption;
using ADODB;
using System.Runtime.InteropServices;
using System.Drawing;

namespace OutlookSyncback.Core
{
    /// <summary>
    /// Only the display name, PC size, both counts, the checked flag, the sync rule and the folder
    /// path are serialized. Children, the name index, item type, icon and root flag are not, so a
    /// deserialized node has no children, and field initializers may not have run; this is why the
    /// child collections are null-checked before use.
    /// </summary>
    [Serializable]
    public class OutlookTreeNode
    {
        /// <summary>
        /// Stays null until the first child is added, and every walker treats null as having no
        /// children. Kept in step with _childNodesByName: each add or remove touches both.
        /// </summary>
        [NonSerialized]
        private List<OutlookTreeNode> _childNodes;
        /// <summary>
        /// Indexes the children by display name so backup folders can be matched to existing nodes.
        /// Dictionary.Add throws ArgumentException on a repeated name, so two sibling folders with
        /// the same name stop ReadContents or LoadBackupItems.
        /// </summary>
        [NonSerialized]
        private Dictionary<string, OutlookTreeNode> _childNodesByName = new Dictionary<string, OutlookTreeNode>();
        private readonly string _displayName;
        /// <summary>
        /// Holds -1 when the node was not read from the PC store. Otherwise it holds the folder
        /// size in bytes, or 0 for a folder with no items.
        /// </summary>
        private double _sizePC = -1;
        /// <summary>
        /// Holds -1 when the node has no PC folder; otherwise it is the PC item count.
        /// UnloadBackupFromTree and the FullCount properties depend on -1 meaning absent.
        /// </summary>
        private int _countPC = -1;
        [NonSerialized]
        private rdoItemType _defaultItemType;
        [NonSerialized]
        private Image _icon;
        /// <summary>
        /// True only for a node built by the name constructor, which UnloadBackupFromTree never
        /// removes.
        /// </summary>
        [NonSerialized]
        private bool _default;
        /// <summary>
        /// Holds -1 when the node has no backup folder; otherwise it is the backup item count.
        /// </summary>
        private int _countUSB = -1;
        /// <summary>
        /// Set directly by sync code and through CheckState. Only checked nodes are copied in
        /// SynchronizeCheckedNodes.
        /// </summary>
        internal bool _checked = false;
        /// <summary>
        /// New nodes start with the None rule, so nothing is copied for them until a rule is set.
        /// </summary>
        private SyncRule _syncRule = SyncRule.None();
        [NonSerialized]
        private object _missing = Missing.Value;
        private string _folderFQN = string.Empty; //path of folder

        /// <summary>
        /// Native size query used by GetSize(RDOFolder), which passes the folder EntryID split into
        /// two strings and reads the size back through the out parameter.
        /// </summary>
        [DllImport("maildemo.dll", EntryPoint = "GetFolderSize")]
        public static extern void GetFolderSize(string entryID, string flags, out ulong outvar);

        /// <summary>
        /// constructor used when reading from other stores than PC or USB
        /// </summary>
        public OutlookTreeNode(string displayName, string folderFQN, rdoItemType rdoType, int countUSB)
        {
            // No PC data is read here, so _countPC and _sizePC stay -1. UnloadBackupFromTree
            // treats that as a node that exists only in the backup.
            _default = false;
            _displayName = displayName;
            _folderFQN = folderFQN;
            _countUSB = countUSB;
            _defaultItemType = rdoType;
            // Called last because GetIcon reads both _defaultItemType and _displayName.
            _icon = GetIcon();
        }

        /// <summary>
        /// constructor used only for PE PC outlook
        /// </summary>
        public OutlookTreeNode(string name)
        {
            _displayName = name;
            if (_displayName.ToLower().StartsWith("top of"))
            {
                // The prefix is matched without regard to case, and Substring(6) removes six
                // characters. For example, "Top of Personal Folders" becomes " Personal Folders",
                // keeping the leading space.
                _displayName = _displayName.Substring(6);
            }
            _icon = Properties.Resources.OutlookIdentity;
            // Marks the root, which has no folder path, no item type and counts of -1.
            _default = true;
        }

        /// <summary>
        /// Defaults to reading the folder as a PC folder, so both count and size are filled in.
        /// </summary>
        private OutlookTreeNode(RDOFolder folder) : this(folder, true)
        {

        }

        private OutlookTreeNode(RDOFolder folder, bool isPC)
        {
            _displayName = folder.Name;
            _folderFQN = GetFolderFQN(folder);
            _defaultItemType = (rdoItemType)folder.DefaultItemType;

            // A PC read fills count and size, while a backup read fills only _countUSB. The other
            // side's fields stay at -1.
            if (isPC)
            {
                //get size of folder
                _sizePC = 0;
                // The size is only queried when the folder has items, so an empty PC folder ends
                // with size 0 and count 0.
                _countPC = folder.Items.Count;
                if (_countPC > 0)
                {
                    _sizePC = 0;
                    // Tries the native size first. GetSize returns 0 when the call fails, and that
                    // falls through to summing the items one by one. For example, 3 items with a
                    // failed native call give the sum of the three item sizes.
                    ulong length = GetSize(folder);
                    if (length > 0)
                    {
                        _sizePC = length;
                    }
                    else
                    {
                        _sizePC = GetSize(folder.Items, folder.Items.Count);
                    }
                }
            }
            else
            {
                // Backup folders get only a count; _sizePC and _countPC stay -1.
                _countUSB = folder.Items.Count;
            }

            _default = false;
            _icon = GetIcon();
            // Builds the whole subtree before this folder is released. updateProgress is true, so
            // each descendant folder adds one to CurrentProgress.
            ReadContents(folder.Folders, isPC, true);
            // Releases the RDOFolder passed in, so callers such as ReadContents must not use that
            // folder object after constructing a node from it.
            Marshal.ReleaseComObject(folder);
            folder = null;
        }

        /// <summary>
        /// folderMAPI is the PC parent folder and backupMAPI is the backup parent folder. The
        /// global IsFullBackupOrRestore flag picks the whole-tree walk with one rule or the
        /// checked-node walk with each node's own rule. Both folders are released in the finally
        /// block, so the caller must not use them afterwards.
        /// </summary>
        internal void SynchronizeMapi(RDOFolder folderMAPI, RDOFolder backupMAPI, SyncRule rule)
        {
            try
            {

                if (OutlookManager.Instance.IsFullBackupOrRestore)
                {
                    //Full backup or restore
                    List<OutlookTreeNode> trashNodes = new List<OutlookTreeNode>();
                    // FullBackupOrRestore takes the backup folder first. The new list collects
                    // child nodes to drop from the tree after a PCRepl pass.
                    FullBackupOrRestore(backupMAPI, folderMAPI, rule, trashNodes);
                }
                else
                {
                    // The argument order here is PC first, then backup, which matches the
                    // parameters of SynchronizeCheckedNodes.
                    SynchronizeCheckedNodes(folderMAPI, backupMAPI);
                }
            }
            catch (OpCancelledException ex)
            {
                throw ex;
            }
            catch (COMException ex)
            {
                throw ex;
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                // Runs after success, cancellation or a COM failure alike, so the progress display
                // always moves to the validation stage.
                OutlookManager.Instance.ShowEstimateTime = false;
                OutlookManager.Instance.Stage = "Validating stores...";
                // The PC folder's store is the one validated, when it is a PST store. The backup
                // store is not touched here.
                RDOPstStore store = folderMAPI == null ? null : folderMAPI.Store as RDOPstStore;
                if (store != null)
                {
                    store.ValidateIPMTree();
                }
                if (folderMAPI != null)
                {
                    // Release happens last, after the PST store obtained from folderMAPI has been
                    // used.
                    Marshal.ReleaseComObject(folderMAPI);
                }
                if (backupMAPI != null)
                {
                    Marshal.ReleaseComObject(backupMAPI);
                }
                folderMAPI = null;
                backupMAPI = null;
            }
        }

        /// <summary>
        /// Walks every child, checked or not, and applies one rule to all of them. USBRepl
        /// recreates each backup folder from its PC folder. PCRepl recreates each PC folder from
        /// its backup folder, and deletes PC folders that have no backup folder. The other rules
        /// copy nothing but still recurse. Note the parameter order: the backup parent comes first.
        /// </summary>
        private void FullBackupOrRestore(RDOFolder parentUSB, RDOFolder parentPC, SyncRule rule, List<OutlookTreeNode> trashNodesList)
        {
            // IsOpCancelled either returns false or throws, so this check works as a cancellation
            // point rather than a branch.
            if (_childNodes != null && !IsOpCancelled)
            {
                RDOFolders foldersPC = null;
                RDOFolders foldersUSB = null;
                if (parentPC != null)
                {
                    foldersPC = parentPC.Folders;
                }
                if (parentUSB != null)
                {
                    foldersUSB = parentUSB.Folders;
                }

                RDOFolder folderPC = null;
                RDOFolder folderUSB = null;

                try
                {
                    foreach (OutlookTreeNode node in _childNodes)
                    {
                        OutlookManager.Instance.CurrentProcessedFolder = node.FolderFQN;
                        folderPC = null;
                        folderUSB = null;
                        // These totals include descendants. A value of -1 means neither the node
                        // nor any descendant has a folder on that side, so no name lookup is
                        // tried. For example, a backup-only subtree gives FullCountPC -1 and
                        // folderPC stays null.
                        int countPC = node.FullCountPC;
                        int countUSB = node.FullCountUSB;

                        if (countPC > -1 && foldersPC != null && !IsOpCancelled)
                        {
                            folderPC = foldersPC[node.DisplayName];
                        }

                        if (countUSB > -1 && foldersUSB != null)
                        {
                            folderUSB = foldersUSB[node.DisplayName];
                        }

                        // The rule is the single rule passed in for the whole walk; the node's own
                        // SyncRule is not consulted here.
                        switch (rule.getValue())
                        {
                            case SyncRule.SyncEnumRule.USBRepl:
                                // Copies PC to backup: FullSync deletes any existing backup
                                // folder, adds a new one under parentUSB, and copies the PC items.
                                // folderUSB and _countUSB are updated by ref, so the recursion
                                // below sees the new folder. When folderPC is null, nothing
                                // changes.
                                node.FullSync(folderPC, ref folderUSB, parentUSB, ref node._countUSB);
                                break;
                            case SyncRule.SyncEnumRule.PCRepl:
                                // A PC folder with no backup folder is deleted and its node is
                                // queued for removal. FullSync then does nothing because its
                                // source is null, and the recursion below gets a null PC parent.
                                if (folderUSB == null)
                                {
                                    if (folderPC != null)
                                    {
                                        folderPC.Delete();
                                        Marshal.ReleaseComObject(folderPC);
                                        folderPC = null;
                                    }
                                    trashNodesList.Add(node);
                                }
                                // Copies backup to PC into a fresh folder under parentPC, and
                                // counts the copied items into the node's _countPC.
                                node.FullSync(folderUSB, ref folderPC, parentPC, ref node._countPC);
                                break;
                            // None, USBInc and Both copy nothing in a full run, but the recursion
                            // below still visits the children.
                            case SyncRule.SyncEnumRule.None:
                                break;
                            case SyncRule.SyncEnumRule.USBInc:
                                break;
                            case SyncRule.SyncEnumRule.Both:
                                break;
                            default:
                                break;
                        }

                        // Recursion runs after this level's copy, so the children are looked up
                        // inside the newly created folders. The children get a list of their own.
                        node.FullBackupOrRestore(folderUSB, folderPC, rule, new List<OutlookTreeNode>());
                        // Released only after the recursion, because the children look up their
                        // folders through these folders' Folders collections.
                        if (folderPC != null)
                        {
                            Marshal.ReleaseComObject(folderPC);
                        }
                        if (folderUSB != null)
                        {
                            Marshal.ReleaseComObject(folderUSB);
                        }
                        folderPC = null;
                        folderUSB = null;

                    }
                    // Removal waits until the loop ends, because removing from _childNodes while
                    // the foreach runs over it would throw InvalidOperationException.
                    foreach (OutlookTreeNode node in trashNodesList)
                    {
                        _childNodes.Remove(node);
                        _childNodesByName.Remove(node._displayName);
                    }
                    trashNodesList.Clear();
                }
                catch (OpCancelledException ex)
                {
                    throw ex;
                }
                finally
                {
                    // Covers the path where an exception left the loop early. On the normal path
                    // the list is already empty, so this does nothing.
                    if (trashNodesList.Count > 0)
                    {
                        foreach (OutlookTreeNode node in trashNodesList)
                        {
                            _childNodes.Remove(node);
                            _childNodesByName.Remove(node._displayName);
                        }
                        trashNodesList.Clear();
                    }
                    if (folderPC != null)
                    {
                        Marshal.ReleaseComObject(folderPC);
                    }
                    if (folderUSB != null)
                    {
                        Marshal.ReleaseComObject(folderUSB);
                    }
                    folderPC = null;
                    folderUSB = null;
                    // The folder collections are released last, after every child folder taken
                    // from them.
                    if (foldersPC != null)
                    {
                        Marshal.ReleaseComObject(foldersPC);
                    }
                    if (foldersUSB != null)
                    {
                        Marshal.ReleaseComObject(foldersUSB);
                    }
                    foldersPC = null;
                    foldersUSB = null;
                }
            }
        }

        /// <summary>
        /// Walks the tree for a selective sync. Unchecked nodes are only descended into, to reach
        /// checked descendants. Checked nodes are synced with their own SyncRule and then descended
        /// into. A missing folder is created on a side only when the node's rule covers that side
        /// and some descendant is checked.
        /// </summary>
        private void SynchronizeCheckedNodes(RDOFolder parentPC, RDOFolder parentUSB)
        {
            //can be null if intersection doesn't exist in any of the folders but was in the list
            if (_childNodes != null)
            {
                // Unlike FullBackupOrRestore, this walk has no cancellation check at the level of
                // the folder lookup.
                RDOFolders foldersPC = null;
                RDOFolders foldersUSB = null;
                if (parentPC != null)
                {
                    foldersPC = parentPC.Folders;
                }
                if (parentUSB != null)
                {
                    foldersUSB = parentUSB.Folders;
                }
               
                try
                {

                    foreach (OutlookTreeNode node in _childNodes)
                    {
                        OutlookManager.Instance.CurrentProcessedFolder = node.FolderFQN;

                        RDOFolder folderPC = null;
                        RDOFolder folderUSB = null;
                        int countPC = node.FullCountPC;
                        int countUSB = node.FullCountUSB;

                        if (countPC > -1 && foldersPC != null)
                        {
                            folderPC = foldersPC[node.DisplayName];
                        }

                        if (countUSB > -1 && foldersUSB != null)
                        {
                            folderUSB = foldersUSB[node.DisplayName];
                        }

                        //try to create a folder if nonexistent but rule specifies it is needed
                        if (folderPC == null)
                        {
                            // The PC folder is created with the backup folder's name and item
                            // type, and its count starts at 0. This happens only when a child or
                            // deeper node is checked, because HasCheckedChilds skips the node
                            // itself. A checked node with no checked children gets its folder from
                            // FullSync instead.
                            if (node.SyncRule == SyncRule.PCInc() || node.SyncRule == SyncRule.None() || node.SyncRule == SyncRule.PCRepl() || node.SyncRule == SyncRule.Both())
                            {
                                bool hasCheckedChilds = node.HasCheckedChilds(node.ChildNodes);

                                if (hasCheckedChilds)
                                {
                                    folderPC = parentPC.Folders.Add(folderUSB.Name, folderUSB.DefaultItemType);
                                    node._countPC = 0;
                                }
                            }
                        }

                        if (folderUSB == null)
                        {
                            // This is the same rule for the backup side: the folder is named and
                            // typed after the PC folder, and _countUSB starts at 0.
                            if (node.SyncRule == SyncRule.USBRepl() || node.SyncRule == SyncRule.USBInc() || node.SyncRule == SyncRule.None() || node.SyncRule == SyncRule.Both())
                            {
                                bool hasCheckedChilds = node.HasCheckedChilds(node.ChildNodes);

                                if (hasCheckedChilds)
                                {
                                    folderUSB = parentUSB.Folders.Add(folderPC.Name, folderPC.DefaultItemType);
                                    node._countUSB = 0;
                                }

                            }
                        }


                        // An unchecked node copies nothing itself. It passes its folders on so
                        // checked descendants can be found and synced.
                        if (node._checked == false)
                        {
                            node.SynchronizeCheckedNodes(folderPC, folderUSB);
                        }
                        else
                        {
                            try
                            {
                                switch (node.SyncRule.getValue())
                                {
                                    case SyncRule.SyncEnumRule.USBInc:
                                        // USBInc: a missing backup folder gets a full copy from
                                        // the PC folder. Otherwise only PC items whose keys are
                                        // missing from the backup folder are copied.
                                        if (folderUSB == null)
                                        {
                                            node.FullSync(folderPC, ref folderUSB, parentUSB, ref node._countUSB);
                                        }
                                        else
                                        {
                                            // The PC folder is the source and the backup folder
                                            // the destination. Copies add to _countUSB, and
                                            // _countPC changes only in a two-way run.
                                            node.IncrementalSync(ref folderPC, ref folderUSB, ref node._countUSB, ref node._countPC, false);
                                        }
                                        break;
                                    case SyncRule.SyncEnumRule.USBRepl:
                                        node.FullSync(folderPC, ref folderUSB, parentUSB, ref node._countUSB);
                                        break;
                                    // PCInc mirrors USBInc, with the backup folder as the source
                                    // and the PC folder as the destination.
                                    case SyncRule.SyncEnumRule.PCInc:
                                        if (folderPC == null)
                                        {
                                            node.FullSync(folderUSB, ref folderPC, parentPC, ref node._countPC);
                                        }
                                        else
                                        {
                                            node.IncrementalSync(ref folderUSB, ref folderPC, ref node._countPC, ref node._countUSB, false);
                                        }
                                        break;
                                    case SyncRule.SyncEnumRule.PCRepl:
                                        node.FullSync(folderUSB, ref folderPC, parentPC, ref node._countPC);
                                        break;
                                    // Both: if either side is missing, it gets a full copy from
                                    // the other side. With both folders present, the incremental
                                    // copy runs in both directions.
                                    case SyncRule.SyncEnumRule.Both:
                                        if (folderPC == null)
                                        {
                                            node.FullSync(folderUSB, ref folderPC, parentPC, ref node._countPC);
                                        }
                                        else
                                        {
                                            if (folderUSB == null)
                                            {
                                                node.FullSync(folderPC, ref folderUSB, parentUSB, ref node._countUSB);
                                            }
                                            else
                                            {
                                                node.IncrementalSync(ref folderPC, ref folderUSB, ref node._countUSB, ref node._countPC, true);
                                            }
                                        }
                                        break;
                                    case SyncRule.SyncEnumRule.None:
                                    default:
                                        break;
                                }
                                // FullSync and IncrementalSync copy only the folder's own items.
                                // Subfolders are handled by this recursion, which runs after the
                                // copy so it works on the folders that FullSync may just have
                                // replaced.
                                node.SynchronizeCheckedNodes(folderPC, folderUSB);
                            }
                            catch (OpCancelledException ex)
                            {
                                throw ex;
                            }
                            finally
                            {
                                // Released after the node's subtree has been walked, whether the
                                // walk ends normally or by cancellation.
                                if (folderPC != null)
                                {
                                    Marshal.ReleaseComObject(folderPC);
                                }
                                if (folderUSB != null)
                                {
                                    Marshal.ReleaseComObject(folderUSB);
                                }
                                folderPC = null;
                                folderUSB = null;
                            }
                        }                      

                    }
                }
                catch (OpCancelledException ex)
                {
                    throw ex;
                }
                finally
                {
                    if (foldersPC != null)
                    {
                        Marshal.ReleaseComObject(foldersPC);
                    }
                    if (foldersUSB != null)
                    {
                        Marshal.ReleaseComObject(foldersUSB);
                    }
                    foldersPC = null;
                    foldersUSB = null;
                }
            }
        }


        /// <summary>
        /// Reads one key per destination item into destItems, then reads the source items and
        /// copies each one whose key is not already in the destination. When bothWay is set, each
        /// destination item whose Name is not a source key is copied back to the source. Each copy
        /// adds one to the matching count passed by ref.
        /// </summary>
        private void IncrementalSync(ref RDOFolder source, ref RDOFolder destination, ref int destItemsCount, ref int srcItemsCount, bool bothWay)
        {
            if (source != null && destination != null)
            {
                Dictionary<string, OutlookItem> destItems = new Dictionary<string, OutlookItem>();
                Dictionary<string, OutlookItem> sourceItems = new Dictionary<string, OutlookItem>();
                // The per-folder progress text is reset before any item is read.
                OutlookManager.Instance.CurrentProcItemProgress = "0"; 
                // The columns depend on the folder; a mail folder, for example, gives "SELECT
                // EntryID, MessageClass, ReceivedTime, SenderEmailAddress, To,Subject from
                // Folder".
                string sql = string.Format(@"SELECT {0} from Folder", AddColumns());
                Recordset rs = null;
                // IsOpCancelled throws when cancellation is pending, so this exits through
                // OpCancelledException, not through the return.
                if (IsOpCancelled)
                {
                    return;
                }
                // A failed query is reported; an empty result would copy every item again.
                rs = destination.Items.MAPITable.ExecSQL(sql) as Recordset;
                while (rs != null && !rs.EOF && !IsOpCancelled)
                {
                    OutlookItem item = new OutlookItem(rs, destination.StoreID);
                    string eName = item.GetName(rs, destItems);
                    // GetName receives the dictionary built so far. Add throws ArgumentException
                    // if the key it returns is already present.
                    destItems.Add(eName, item);
                    rs.MoveNext();
                }

                Recordset rs2 = null;
                if (IsOpCancelled)
                {
                    return;
                }
                rs2 = source.Items.MAPITable.ExecSQL(sql) as Recordset;
                // The progress divisor counts the source rows, plus the destination items when a
                // second pass will run. For example, 40 source and 10 destination items in a
                // two-way run give 50.
                int itemsCount = rs2.RecordCount;
                if (bothWay)
                {
                    itemsCount += destItems.Count;
                }
                int itemNumber = 0;
                while (rs2 != null && !rs2.EOF && !IsOpCancelled)
                {
                    OutlookItem item = new OutlookItem(rs2, source.StoreID);
                    string eName = item.GetName(rs2, sourceItems);
                    sourceItems.Add(eName, item);
                    itemNumber += 1;
                    OutlookManager.Instance.CurrentProcessedItem = @"\" + (item.Subject == string.Empty ? @"[Unknown item]" : item.Subject);
                    // The value is an integer percentage scaled by 99, so it reaches 99 at the
                    // last item, never 100. For example, item 25 of 50 gives 25*99/50 = 49.
                    OutlookManager.Instance.CurrentProcItemProgress = ((itemNumber * 99) / itemsCount).ToString();
                    OutlookManager.Instance.CurrentProgress += 1;
                    // The copy depends only on whether the key is present; an item whose key
                    // already exists in the destination is never updated.
                    if (!destItems.ContainsKey(eName))
                    {
                        // Opens the message by entry ID and source store ID, then copies it into
                        // the destination folder.
                        source.Session.GetMessageFromID(item.EntryID, source.StoreID, null).CopyTo(destination);
                        destItemsCount += 1;
                    }                
                    rs2.MoveNext();
                }
                // The second pass compares against sourceItems, which holds every source key read
                // above, so items just copied to the destination are not copied back.
                if (bothWay)
                {
                    foreach (OutlookItem item in destItems.Values)
                    {
                        itemNumber += 1;
                        OutlookManager.Instance.CurrentProcessedItem = @"\" + (item.Subject == string.Empty ? @"[Unknown item]" : item.Subject);
                        OutlookManager.Instance.CurrentProcItemProgress = ((itemNumber * 99) / itemsCount).ToString();
                        OutlookManager.Instance.CurrentProgress += 1;
                        if (!sourceItems.ContainsKey(item.Name))
                        {
                            destination.Session.GetMessageFromID(item.EntryID, destination.StoreID, null).CopyTo(source);
                            srcItemsCount += 1;
                        }
                        if (IsOpCancelled)
                        {
                            return;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Replaces the destination with a new folder that has the source folder's name and item
        /// type, then copies every source item into it. Subfolders are not copied here. Nothing
        /// happens when source is null, so destination and itemsCount then keep their values.
        /// parentDestination must be non-null when source is non-null.
        /// </summary>
        private void FullSync(RDOFolder source, ref RDOFolder destination, RDOFolder parentDestination, ref int itemsCount)
        {
            if (source != null)
            {
                if (destination != null && !IsOpCancelled)
                {
                    // Deleting the existing destination first means its old items and subfolders
                    // are gone before the copy. Setting the count to -1 marks the folder as absent
                    // until a new one exists.
                    destination.Delete();
                    Marshal.ReleaseComObject(destination);
                    destination = null;
                    itemsCount = -1;
                }
                destination = parentDestination.Folders.Add(source.Name, source.DefaultItemType);
                // The count starts from the new folder's item count and then grows by one per
                // copied item.
                itemsCount = destination.Items.Count;
                int itemNumber = 0;
                // Used only for the progress percentage. For example, with 200 source items, 100
                // copies give 100*99/200 = 49.
                int itemCount = source.Items.Count;
                OutlookManager.Instance.CurrentProcItemProgress = itemNumber.ToString();
                if (destination != null && !IsOpCancelled)
                {                  
                    foreach (RDOMail ritem in source.Items)
                    {
                        // A null subject shows "[No subject]", whereas IncrementalSync shows
                        // "[Unknown item]" for an empty subject.
                        OutlookManager.Instance.CurrentProcessedItem = @"\" + (ritem.Subject == null ? "[No subject]" : ritem.Subject);
                        ritem.CopyTo(destination);
                        itemsCount += 1;
                        OutlookManager.Instance.CurrentProgress += 1;
                        itemNumber += 1;
                        OutlookManager.Instance.CurrentProcItemProgress = ((itemNumber * 99)/itemCount).ToString();
                        // Checked after each copy, so a cancel throws OpCancelledException after
                        // at most one more item and leaves the new folder partly filled.
                        if (IsOpCancelled)
                        {
                            break;
                        }
                    }
                }
            }

        }



        /// <summary>
        /// Returns true if any node in the list, or any descendant of one, is checked. The node
        /// that owns the list is not itself tested. A null or empty list gives false. After the
        /// first hit, the loop still runs over the remaining siblings but no longer recurses.
        /// </summary>
        public bool HasCheckedChilds(List<OutlookTreeNode> nodes)
        {
            bool isChild = false;
            if (nodes != null)
            {
                foreach (OutlookTreeNode node in nodes)
                {
                    if (node._checked)
                    {
                        isChild = true;
                    }
                    if (!isChild)
                    {
                        isChild = HasCheckedChilds(node._childNodes);
                    }
                }
            }
            return isChild;
        }

        /// <summary>
        /// Same walk as HasCheckedChilds, but it tests for any rule other than None.
        /// </summary>
        public bool HasSelectedRule(List<OutlookTreeNode> nodes)
        {
            bool isChild = false;
            if (nodes != null)
            {
                foreach (OutlookTreeNode node in nodes)
                {
                    if (node._syncRule.getValue() != SyncRule.SyncEnumRule.None)
                    {
                        isChild = true;
                    }
                    if (!isChild)
                    {
                        isChild = HasSelectedRule(node._childNodes);
                    }
                }
            }
            return isChild;
        }

        /// <summary>
        /// Sets the backup count to -1 across the whole subtree and drops nodes that exist only in
        /// the backup. The caller's list collects this level's removals and is cleared before
        /// returning.
        /// </summary>
        internal void UnloadBackupFromTree(List<OutlookTreeNode> deleteList)
        {
            // This happens before the children are visited, so by the time a parent tests a node,
            // that node's _countUSB is already -1.
            _countUSB = -1;
            if (_childNodes != null)
            {
                foreach (OutlookTreeNode node in _childNodes)
                {
                    // The subtree is unloaded first, with a list of its own, so the drive count is
                    // cleared. This drops nodes that exist only in the backup: not the root, no PC
                    // folder, and no counted drive items. Removal happens after the loop.
                    node.UnloadBackupFromTree(new List<OutlookTreeNode>());
                    // Because the recursion has just set _countUSB to -1, this test in effect
                    // keeps the root and any node read from the PC. For example, a node built by
                    // the backup constructor has _countPC -1 and is removed.
                    if (node._default == false && node._countUSB <= 0 && node._countPC == -1)
                    {
                        deleteList.Add(node);
                    }
                }
                // Removal happens outside the loop over _childNodes so that list is not changed
                // while it is being walked.
                foreach (OutlookTreeNode node in deleteList)
                {
                    _childNodes.Remove(node);
                    _childNodesByName.Remove(node._displayName);
                }
                deleteList.Clear();
            }
        }

        /// <summary>
        /// Matches each backup subfolder to a child node by display name. A match gets the backup
        /// item count and is descended into. A name not in the tree gets a new node from the backup
        /// constructor and is added to both child collections. Matched subtrees recurse with
        /// updateProgress false, while new subtrees recurse with true.
        /// </summary>
        internal void LoadBackupItems(RDOFolder folderUSB, bool updateProgress)
        {
            if (folderUSB != null)
            {
                foreach (RDOFolder rfolder in folderUSB.Folders)
                {
                    // The name index may be null on a deserialized node, so it is checked before
                    // lookup and created before the first add.
                    if (_childNodesByName != null && _childNodesByName.ContainsKey(rfolder.Name))
                    {
                        OutlookTreeNode node = _childNodesByName[rfolder.Name];
                        // A PC-read node gains its backup count here, which is what lets
                        // FullCountUSB and the sync walks find its backup folder.
                        node._countUSB = rfolder.Items.Count;
                        OutlookManager.Instance.CurrentProcessedFolder = node.FolderFQN;
                        node.LoadBackupItems(rfolder, false);
                    }
                    else
                    {
                        // The path comes from the backup folder's own parent chain, so it is
                        // relative to the backup store.
                        OutlookTreeNode node = new OutlookTreeNode(rfolder.Name, GetFolderFQN(rfolder), (rdoItemType)rfolder.DefaultItemType, rfolder.Items.Count);
                        OutlookManager.Instance.CurrentProcessedFolder = node.FolderFQN;
                        if (_childNodes == null)
                        {
                            _childNodes = new List<OutlookTreeNode>();
                        }
                        if (_childNodesByName == null)
                        {
                            _childNodesByName = new Dictionary<string, OutlookTreeNode>();
                        }
                        _childNodes.Add(node);
                        _childNodesByName.Add(node._displayName, node);
                        // The new node's descendants are all new as well, so each of them adds to
                        // progress.
                        node.LoadBackupItems(rfolder, true); //recursively
                    }
                    //Used when updating progress bar while loading items
                    if (updateProgress)
                    {
                        // Each backup folder at this level, matched or new, adds one step when the
                        // caller asks for it.
                        OutlookManager.Instance.CurrentProgress += 1;
                    }
                    // Released after its subtree has been read.
                    Marshal.ReleaseComObject(rfolder);
                }
            }
        }

        public List<OutlookTreeNode> ChildNodes
        {
            get
            {
                return _childNodes;
            }
        }

        public string DisplayName
        {
            get
            {
                return _displayName;
            }
        }

        internal double SizePC
        {
            get
            {
                return _sizePC;
            }
        }

        /// <summary>
        /// Setting a rule also sets it on every descendant through their own setters. Propagation
        /// stops at any child whose rule already equals the new value, so that child's descendants
        /// are left as they are.
        /// </summary>
        public SyncRule SyncRule
        {
            get
            {
                return _syncRule;
            }
            set
            {
                // The value is compared with the != operator, so whether two rules count as equal
                // depends on how SyncRule defines that operator.
                if (_syncRule != value)
                {
                    _syncRule = value;
                    if (ChildNodes != null)
                    {
                        foreach (OutlookTreeNode node in ChildNodes)
                        {
                            node.SyncRule = value;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Applies the rule to the direct children through their setters, which carries it down
        /// their subtrees, but leaves this node's own rule unchanged.
        /// </summary>
        private void PropagateSyncRule(SyncRule newRule)
        {
            if (ChildNodes != null)
            {
                for (int i = 0; i < ChildNodes.Count; i++)
                {
                    ChildNodes[i].SyncRule = newRule;
                }
            }
        }

        /// <summary>
        /// True when any descendant has a rule that writes to the PC side: PCInc, PCRepl or Both.
        /// The node's own rule is not tested. Synchronize uses it to create an empty PC folder so
        /// those descendants have a parent.
        /// </summary>
        internal bool CreateOnPCIfNull
        {
            get
            {
                if (_childNodes != null)
                {
                    foreach (OutlookTreeNode node in _childNodes)
                    {
                        if (node.SyncRule == SyncRule.PCInc() || node.SyncRule == SyncRule.PCRepl() || node.SyncRule == SyncRule.Both() || node.CreateOnPCIfNull)
                        {
                            return true;
                        }
                    }
                }
                return false;
            }
        }

        /// <summary>
        /// The backup-side counterpart, true when any descendant has USBInc, USBRepl or Both.
        /// </summary>
        internal bool CreateOnUSBIfNull
        {
            get
            {
                if (_childNodes != null)
                {
                    foreach (OutlookTreeNode node in _childNodes)
                    {
                        if (node.SyncRule == SyncRule.USBInc() || node.SyncRule == SyncRule.USBRepl() || node.SyncRule == SyncRule.Both() || node.CreateOnUSBIfNull)
                        {
                            return true;
                        }
                    }
                }
                return false;
            }
        }

        internal int CountPC
        {
            get
            {
                return _countPC;
            }
        }

        internal int CountUSB
        {
            get
            {
                return _countUSB;
            }
        }

        /// <summary>
        /// Adds this node's count to every descendant total, counting -1 as 0. It returns -1 only
        /// when the total is 0 and this node's own count is -1. For example, own -1 with children 5
        /// and -1 gives 5, but own -1 with children 0 and -1 gives -1 even though one child has a
        /// PC folder.
        /// </summary>
        internal int FullCountPC
        {
            get
            {
                int count = _countPC > 0 ? _countPC : 0;
                if (_childNodes != null)
                {
                    foreach (OutlookTreeNode node in _childNodes)
                    {
                        int childCount = node.FullCountPC;
                        count += childCount > 0 ? childCount : 0;
                    }
                }
                if (count == 0 && _countPC == -1)
                {
                    count = -1;
                }
                return count;
            }
        }

        /// <summary>
        /// Same calculation as FullCountPC, applied to the backup counts.
        /// </summary>
        internal int FullCountUSB
        {
            get
            {
                int count = _countUSB > 0 ? _countUSB : 0;
                if (_childNodes != null)
                {
                    foreach (OutlookTreeNode node in _childNodes)
                    {
                        int childCount = node.FullCountUSB;
                        count += childCount > 0 ? childCount : 0;
                    }
                }
                if (count == 0 && _countUSB == -1)
                {
                    count = -1;
                }
                return count;
            }
        }

        public Image Icon
        {
            get
            {
                return _icon;
            }
        }

        /// <summary>
        /// Both 0 and -1 show as empty text, so an empty folder cannot be told apart from a missing
        /// one here.
        /// </summary>
        public string FullSizeStringPc
        {
            get
            {
                if (FullCountPC <= 0)
                {
                    return string.Empty;
                }
                return FullCountPC.ToString();
            }
        }

        public string FullSizeStringUsb
        {
            get
            {
                if (FullCountUSB <= 0)
                {
                    return string.Empty;
                }
                return FullCountUSB.ToString();
            }
        }

        /// <summary>
        /// Setting the flag also sets it on every descendant, stopping at any child that already
        /// has the value. Writes made directly to _checked skip this propagation.
        /// </summary>
        private bool CheckState
        {
            get
            {
                return _checked;
            }
            set
            {
                if (_checked != value)
                {
                    _checked = value;
                    if (ChildNodes != null)
                    {
                        foreach (OutlookTreeNode node in ChildNodes)
                        {
                            node.CheckState = value;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// The public way to check or uncheck a node; it passes the value to CheckState, so the
        /// whole subtree follows.
        /// </summary>
        public bool IsChecked
        {
            get
            {
                return CheckState;
            }
            set
            {
                if (value)
                {
                    CheckState = true;
                }
                else
                {
                    CheckState = false;
                }
            }
        }

        /// <summary>
        /// Adds the raw sizes, including -1 values. For example, a node and two children with no PC
        /// size give -3, which FullFolderSizeStringPc shows as "n/a".
        /// </summary>
        internal double FullSizePC
        {
            get
            {
                double size = _sizePC;
                if (_childNodes != null)
                {
                    foreach (OutlookTreeNode node in _childNodes)
                    {
                        size += node.FullSizePC;
                    }
                }
                return size;
            }
        }

        /// <summary>
        /// Shows KB below one megabyte and MB from there, with up to two decimals. For example,
        /// 1536 bytes show as "1.5 KB" and 3145728 bytes as "3 MB". Totals of 0 or less show as
        /// "n/a".
        /// </summary>
        public string FullFolderSizeStringPc
        {
            get
            {
                if (FullSizePC > 0)
                {
                    if (FullSizePC / 1048576d < 1)
                    {
                        return string.Format("{0:0.##}", FullSizePC / 1024d) + " KB";
                    }
                    return string.Format("{0:0.##}", FullSizePC / 1048576d) + " MB";
                }
                return "n/a";
            }
        }

        public string FolderFQN
        {
            get
            {
                return _folderFQN;
            }
            set
            {
                _folderFQN = value;
            }
        }

        /// <summary>
        /// Never returns true: it returns false, or throws OpCancelledException when the background
        /// worker has a cancellation pending. Callers use it as a checkpoint that unwinds the whole
        /// walk.
        /// </summary>
        public bool IsOpCancelled
        {
            get
            {
                if (OutlookManager.Instance.BackgroundWorker.CancellationPending)
                {
                    throw new OpCancelledException();
                }
                return false;
            }
        }

        /// <summary>
        /// Picks the columns that IncrementalSync reads for each item, which GetName then uses to
        /// build item keys. A folder named "deleted items", matched without regard to case, gets
        /// the columns of every type because it is checked before the item type. Types not listed
        /// get only EntryID and MessageClass.
        /// </summary>
        private string AddColumns()
        {
            if (this._displayName.ToLower().Equals("deleted items"))
            {
                return "EntryID, MessageClass, ReceivedTime, SenderEmailAddress, To, Location, Start, End, Subject, \"http://schemas.microsoft.com/mapi/proptag/0x3001001F\" as DisplayName, StartDate, DueDate";
            }
            switch (this._defaultItemType)
            {
                case rdoItemType.olMailItem:
                    return "EntryID, MessageClass, ReceivedTime, SenderEmailAddress, To,Subject";

                case rdoItemType.olAppointmentItem:
                    return "EntryID, MessageClass, Location, Start, End, Subject";

                case rdoItemType.olContactItem:
                case rdoItemType.olDistributionListItem:
                    return "EntryID, MessageClass, \"http://schemas.microsoft.com/mapi/proptag/0x3001001F\" as DisplayName";

                case rdoItemType.olTaskItem:
                    return "EntryID, MessageClass, StartDate, DueDate, Subject";

                case rdoItemType.olJournalItem:
                    return "EntryID, MessageClass, Start, Type, Subject";

                case rdoItemType.olNoteItem:
                    return "EntryID, MessageClass, Subject";

                case rdoItemType.olPostItem:
                    return "EntryID, MessageClass, ReceivedTime, SenderEmailAddress";
            }
            return "EntryID, MessageClass";
        }

        /// <summary>
        /// Sums item sizes for items 1 to n using 1-based indexing.
        /// </summary>
        private long GetSize(RDOItems col, int n) {
          long size = 0;
          for (int i = 1; i <= n; i++) {
            // Each item is fetched by its 1-based index and its Size added. For example, n = 3
            // sums items 1, 2 and 3, and n = 0 returns 0.
            size += col.get__Item(i).Size;
          }
          return size;
        }

        private ulong GetSize(RDOFolder folder)
        {
            ulong size = 0;
            string id = string.Empty;
            string store = string.Empty;
            try
            {
                // The EntryID is split at character 8: the remainder goes in the first argument
                // and the first eight characters in the second. For example, a 20-character
                // EntryID gives strings of 12 and 8 characters.
                id = folder.EntryID.Substring(8);
                store = folder.EntryID.Substring(0, 8);
                GetFolderSize(id, store, out size);
            }
            catch (Exception)
            {
                
            }
            
            // Any exception, such as an EntryID shorter than 8 characters or a failed native call,
            // leaves size at 0. The folder constructor treats 0 as a signal to sum the item sizes
            // instead.
            return size;
        }

        /// <summary>
        /// Builds the path by recursing up the Parent chain. A folder with no parent gives an empty
        /// string, and each level below it adds a backslash and its name. For example, a chain A,
        /// B, C, where A has no parent, gives "\B\C".
        /// </summary>
        private string GetFolderFQN(RDOFolder folder)
        {
            if (folder.Parent == null)
            {
                return string.Empty;
            }
            return GetFolderFQN(folder.Parent) + @"\" + folder.Name;
        }

        /// <summary>
        /// Adds one node per subfolder. Each node constructor reads that folder's whole subtree and
        /// releases the folder. A null or empty collection returns at once without being released;
        /// otherwise the collection is released after the loop.
        /// </summary>
        internal void ReadContents(RDOFolders folders, bool isPC, bool updateProgress)
        {

            if (folders == null || folders.Count == 0)
            {
                return;
            }

            foreach (RDOFolder folder in folders)
            {
                try
                {
                    OutlookManager.Instance.CurrentProcessedFolder = GetFolderFQN(folder);
                    // Any failure while reading a subtree, including a repeated name on Add, is
                    // rethrown and stops the whole read.
                    OutlookTreeNode node = new OutlookTreeNode(folder, isPC);
                    if (_childNodes == null)
                    {
                        _childNodes = new List<OutlookTreeNode>();
                    }
                    if (_childNodesByName == null)
                    {
                        _childNodesByName = new Dictionary<string, OutlookTreeNode>();
                    }
                    _childNodes.Add(node);
                    // Both child collections get the node together, so name lookups in
                    // LoadBackupItems match the list.
                    _childNodesByName.Add(node._displayName, node);
                    //Used when updating progress bar while loading items
                    if (updateProgress)
                    {
                        OutlookManager.Instance.CurrentProgress += 1;
                    }
                }
                catch (Exception ex)
                {
                    throw ex;
                }
            }
            Marshal.ReleaseComObject(folders);
            folders = null;
        }

        private Image GetIcon()
        {
            // The item type is tested before the name, so a contacts folder named "Inbox" still
            // gets the contacts icon. Names are compared in lower case, and any other folder gets
            // the generic folder icon.
            if (_defaultItemType == rdoItemType.olContactItem)
            {
                return Properties.Resources.OutlookContacts;
            }
            if (_defaultItemType == rdoItemType.olAppointmentItem)
            {
                return Properties.Resources.OutlookCalendar;
            }
            if (_defaultItemType == rdoItemType.olNoteItem)
            {
                return Properties.Resources.OutlookNotes;
            }
            if (_defaultItemType == rdoItemType.olTaskItem)
            {
                return Properties.Resources.OutlookTasks;
            }
            if (_defaultItemType == rdoItemType.olJournalItem)
            {
                return Properties.Resources.OutlookJournal;
            }
            if (_displayName.ToLower() == "deleted items")
            {
                return Properties.Resources.OutlookDeleted;
            }
            if (_displayName.ToLower() == "drafts")
            {
                return Properties.Resources.OutlookDrafts;
            }
            if (_displayName.ToLower() == "inbox")
            {
                return Properties.Resources.OutlookInbox;
            }
            if (_displayName.ToLower() == "junk e-mail")
            {
                return Properties.Resources.OutlookJunk;
            }
            if (_displayName.ToLower() == "outbox")
            {
                return Properties.Resources.OutlookOutbox;
            }
            if (_displayName.ToLower() == "rss feeds")
            {
                return Properties.Resources.OutlookRSS;
            }
            if (_displayName.ToLower() == "sent items")
            {
                return Properties.Resources.OutlookSent;
            }
            if (_displayName.ToLower() == "archive folders")
            {
                return Properties.Resources.OutlookArchive;
            }
            if (_displayName.ToLower() == "personal folders")
            {
                return Properties.Resources.OutlookPersonal;
            }
            return Properties.Resources.OutlookFolder;
        }

        /// <summary>
        /// Turns a byte count into text, rounding down in whole units. For example, -1 gives "N/A",
        /// 500 gives "1 Kb", 5000 gives "4 Kb", and 3000000 gives "2 Mb".
        /// </summary>
        private string SizeToString(int size)
        {
            if (size < 0)
            {
                return "N/A";
            }
            if (size == 0)
            {
                return string.Empty;
            }
            if (size < 1024)
            {
                return "1 Kb";
            }
            if (size < 1048576)
            {
                int num = size/1024;
                return num + " Kb";
            }
            return (size/1024/1024) + " Mb";
        }

        

        /// <summary>
        /// Walks the children once, first setting each node's rule to the given rule unless that
        /// rule is None. In a selective run, unchecked nodes are only descended into. For the rest,
        /// a folder that is to be replaced, or is empty while the other side has items, is deleted
        /// and recopied whole. Otherwise the items are merged through the three-argument overload.
        /// The node's own rule is restored afterwards.
        /// </summary>
        private void Synchronize(RDOFolders foldersPC, RDOFolders foldersUSB, RDOFolder parentPC, RDOFolder parentUSB, SyncRule rule)
        {
            if (_childNodes != null)
            {
                foreach (OutlookTreeNode node in _childNodes)
                {
                    OutlookManager.Instance.CurrentProcessedFolder = node.FolderFQN;
                    // The saved rule is put back at the end of this branch, so the override lasts
                    // only for this node's own sync.
                    SyncRule tmpRule = node._syncRule;
                    node._syncRule = rule == SyncRule.None() ? node._syncRule : rule;
                    RDOFolder folderPC = null;
                    RDOFolder folderUSB = null;
                    int countPC = node.FullCountPC;
                    int countUSB = node.FullCountUSB;
                    if (countPC > -1 && foldersPC != null)
                    {
                        folderPC = foldersPC[node.DisplayName];
                    }

                    if (countUSB > -1 && foldersUSB != null)
                    {
                        folderUSB = foldersUSB[node.DisplayName];
                    }


                    // In a full run every node takes the sync branch below, whether checked or
                    // not.
                    if (!node._checked && !OutlookManager.Instance.IsFullBackupOrRestore)
                    {
                        node.Synchronize(folderPC != null ? folderPC.Folders : null, folderUSB != null ? folderUSB.Folders : null, folderPC, folderUSB, rule);
                    }
                    else
                    {
                        bool syncNode = false;
                        if (folderPC != null && folderUSB != null)
                        {
                            // Deletes the PC folder for PCRepl, or when the PC subtree is empty
                            // but the backup has items under PCInc or Both. For example, PC total
                            // 0, backup total 12 and Both deletes it so FullSync can rebuild it
                            // from the backup.
                            if (node.SyncRule == SyncRule.PCRepl() || (countPC == 0 && countUSB > 0 && (node.SyncRule == SyncRule.PCInc() || node.SyncRule == SyncRule.Both())))
                            {
                                folderPC.Delete();
                                folderPC = null;
                                node._countPC = -1;
                            }
                            // Mirror test for the backup side. Because both tests can pass, both
                            // folders may be gone afterwards, and neither full copy below then has
                            // a source.
                            if (node.SyncRule == SyncRule.USBRepl() || (countUSB == 0 && countPC > 0 && (node.SyncRule == SyncRule.USBInc() || node.SyncRule == SyncRule.Both())))
                            {
                                folderUSB.Delete();
                                folderUSB = null;
                                node._countUSB = -1;
                            }
                            
                        }                        

                        bool fullPc = false;
                        bool fullUsb = false;
                        bool fullSyncAttempted = false;

                        // The else-if means at most one side gets a full copy for each node. If
                        // the PC side was copied, a missing backup folder is left to the
                        // create-if-null step.
                        if (folderPC == null && (node.SyncRule == SyncRule.PCInc() || node.SyncRule == SyncRule.PCRepl() || node.SyncRule == SyncRule.Both()))
                        {
                            fullSyncAttempted = true;
                            if (folderUSB != null && parentPC != null)
                            {
                                node.FullSync(folderUSB, ref folderPC, parentPC, ref node._countPC);
                                fullPc = true;
                            }
                        }
                        else if (folderUSB == null && (node.SyncRule == SyncRule.USBInc() || node.SyncRule == SyncRule.USBRepl() || node.SyncRule == SyncRule.Both()))
                        {
                            // A COMException from this copy is swallowed, so fullUsb stays false
                            // and the create-if-null step below may still add an empty backup
                            // folder.
                            fullSyncAttempted = true;
                            if (folderPC != null && parentUSB != null)
                            {
                                try
                                {
                                    node.FullSync(folderPC, ref folderUSB, parentUSB, ref node._countUSB);
                                    fullUsb = true;
                                }
                                catch (COMException)
                                {
                                }
                            }
                        }

                        // A merge runs only when no full copy was tried and at least one side has
                        // items in its subtree.
                        if (!fullSyncAttempted && (countUSB > 0 || countPC > 0))
                        {
                            syncNode = true;
                        }

                        // Creates an empty folder so that descendants with a PC-writing rule have
                        // a parent to copy into.
                        if (folderPC == null && !fullPc && node.CreateOnPCIfNull && foldersPC != null && folderUSB != null)
                        {
                            folderPC = foldersPC.Add(node.DisplayName, folderUSB.DefaultItemType);
                        }
                        if (folderUSB == null && !fullUsb && node.CreateOnUSBIfNull && foldersUSB != null && folderPC != null)
                        {
                            folderUSB = foldersUSB.Add(node.DisplayName, folderPC.DefaultItemType);
                        }

                        if (syncNode)
                        {
                            // With a rule set, the item merge also recurses into subfolders at its
                            // end. With None, only the subfolders are walked, and this node's
                            // items are counted as done.
                            if (node.SyncRule != SyncRule.None())
                            {
                                node.Synchronize(folderPC, folderUSB, rule);
                            }
                            else
                            {
                                node.Synchronize(folderPC != null ? folderPC.Folders : null, folderUSB != null ? folderUSB.Folders : null, folderPC, folderUSB, rule);
                                OutlookManager.Instance.CurrentProgress += node._countPC + (node._countUSB > 0 ? node._countUSB : 0);
                            }                           
                        }
                        else
                        {
                            // Items that are neither merged nor copied still move the progress
                            // bar, so its total stays reachable.
                            OutlookManager.Instance.CurrentProgress += countPC + (countUSB > 0 ? countUSB : 0);
                        }
                        
                        node._syncRule = tmpRule;                        
                        if (folderPC != null)
                        {
                            Marshal.ReleaseComObject(folderPC);                            
                        }
                        if (folderUSB != null)
                        {
                            Marshal.ReleaseComObject(folderUSB);                            
                        }
                        folderPC = null;
                        folderUSB = null;
                    }
                }
            }
            if (foldersPC != null)
            {
                Marshal.ReleaseComObject(foldersPC);
            }
            if (foldersUSB != null)
            {
                Marshal.ReleaseComObject(foldersUSB);
            }
            foldersPC = null;
            foldersUSB = null;
        }

        /// <summary>
        /// Lists the EntryIDs in both folders and keys each item with GetName. PC items missing
        /// from the backup are copied there when this node's rule is USBInc or Both, and backup
        /// items missing from the PC are copied there when it is PCInc or Both. Then the subfolders
        /// are walked through the five-argument overload. The rule read is this node's _syncRule,
        /// which the caller may have overridden.
        /// </summary>
        private void Synchronize(RDOFolder folderPC, RDOFolder folderUSB, SyncRule rule)
        {
            Dictionary<string, OutlookItem> USBItemDict = new Dictionary<string, OutlookItem>();
            Dictionary<string, OutlookItem> PCItemDict = new Dictionary<string, OutlookItem>();
            List<OutlookItem> newUSBList = new List<OutlookItem>();

            // Only the EntryID column is selected here, unlike IncrementalSync, which selects
            // type-specific columns.
            string sql = string.Format(@"SELECT {0} from Folder", "EntryID");

            Recordset recordsetUsb = null;
            try
            {
                // A failed query leaves the recordset null, and the loop below then treats the
                // backup folder as empty.
                recordsetUsb = folderUSB.Items.MAPITable.ExecSQL(sql) as Recordset;
            }
            catch (Exception)
            {
                
            }
            
#region GetUSBContentsloop through usb items and add them to usbItemDict
            StringBuilder sb = new StringBuilder();
            while (recordsetUsb != null && !recordsetUsb.EOF)
            {
                OutlookItem item = new OutlookItem(recordsetUsb, folderUSB.StoreID);
                string usbName = item.GetName(recordsetUsb, USBItemDict);
                // Add throws ArgumentException if GetName returns a key that is already in the
                // dictionary.
                USBItemDict.Add(usbName, item);
                sb.Append("EntryID='" + item.EntryID + "' OR ");
                recordsetUsb.MoveNext();
            }
            if (sb.Length >= 4)
            {
                sb.Remove(sb.Length - 4, 3);
            }
            MAPITable mapiTable = new MAPITable();
            mapiTable.Item = folderPC.Items;
#endregion

            Recordset recordsetPC = null;
            try
            {
                // As with the backup query, a failure here means no PC items are read.
                recordsetPC = folderPC.Items.MAPITable.ExecSQL(sql) as Recordset;
            }
            catch (Exception)
            {
                
            }
            

#region check against USB items
            StringBuilder sb2 = new StringBuilder("SELECT EntryID FROM Folder WHERE ");
            while (recordsetPC != null && !recordsetPC.EOF)
            {
                OutlookItem item = new OutlookItem(recordsetPC, folderPC.StoreID);
                string eName = item.GetName(recordsetPC, PCItemDict);
                PCItemDict.Add(eName, item);
                // Items that will not be copied are counted toward progress here. Those queued for
                // copying are counted when they are copied.
                if (!USBItemDict.ContainsKey(eName) && (_syncRule == SyncRule.USBInc() || _syncRule == SyncRule.Both()))
                {
                    // The first entry has no separator and later ones are prefixed with " OR ".
                    // For example, two items give "SELECT EntryID FROM Folder WHERE EntryID='a' OR
                    // EntryID='b'".
                    sb2.Append(string.Format("{1}EntryID='{0}'", item.EntryID, newUSBList.Count > 0 ? " OR " : ""));
                    newUSBList.Add(item);
                }
                else
                {
                    OutlookManager.Instance.CurrentProgress += 1;
                }              
                recordsetPC.MoveNext();
            }
            if (newUSBList.Count > 0)
            {
                RDOItems copyItems = null;
                try
                {
                    // The restriction fetches only the queued PC items. If it throws, copyItems
                    // stays null and nothing is copied.
                    copyItems = folderPC.Items.Restrict(sb2.ToString());
                }
                catch (Exception)
                {
                    
                }
                if (copyItems != null)
                {
                    foreach(RDOMail rmail in copyItems)
                    {
                        rmail.CopyTo(folderUSB);
                        _countUSB += 1;
                        OutlookManager.Instance.CurrentProgress += 1;
                    }
                }                
            }
            // The backup-to-PC direction is built in the same way from USBItemDict keys that are
            // missing from PCItemDict.
            if (_syncRule == SyncRule.PCInc() || _syncRule == SyncRule.Both())
            {
                sb2 = new StringBuilder("SELECT EntryID FROM Folder WHERE ");
                bool first = true;
                foreach (string eName in USBItemDict.Keys)
                {
                    if (!PCItemDict.ContainsKey(eName))
                    {
                        sb2.Append(string.Format("{1}EntryID='{0}'", USBItemDict[eName].EntryID, !first ? " OR " : ""));
                        first = false;
                        // The PC count grows when an item is queued, before the copy runs, whereas
                        // the backup count above grows per item actually copied.
                        _countPC += 1;
                    }
                    
                }
                // first stays true when no backup item is missing from the PC, and then no query
                // is run.
                if (!first)
                {
                    RDOItems copyItems = null;
                    try
                    {
                        copyItems = folderUSB.Items.Restrict(sb2.ToString());
                    }
                    catch (Exception)
                    {
                        
                    }                    
                    if (copyItems != null)
                    {
                        foreach(RDOMail rmail in copyItems)
                        {
                            rmail.CopyTo(folderPC);
                            OutlookManager.Instance.CurrentProgress += 1;
                        }
                    }
                }                
            }
            else
            {
                // Without a PC-writing rule, all backup items are counted as done.
                OutlookManager.Instance.CurrentProgress += USBItemDict.Count;
            }
            #endregion
            
            // Descends into the subfolders of both folders. The five-argument overload releases
            // these Folders collections when it finishes.
            Synchronize(folderPC.Folders, folderUSB.Folders, folderPC, folderUSB, rule);
        }
    }
}
