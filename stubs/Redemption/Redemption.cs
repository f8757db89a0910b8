// Stand-in for the Redemption library (Outlook's MAPI session), which cannot run here. Stores are
// XML files (StoreFile.cs): the PC's default store is the file named by the environment variable
// OUTLOOK_STORE, and a PST store is the XML file at its path.
//
// The program releases sessions, MAPIUtils, stores, folders and folder collections with
// Marshal.ReleaseComObject, which Mono allows on COM objects alone. Those classes therefore derive
// from ComWrapper below and register an object creation callback in their own static
// constructors, so Mono builds them as COM wrappers whose managed members still run. Mono then
// prints one "cant resolve internal call to ...::.ctor" line and an "out of sync" notice once per
// run: both are harmless. Mono cannot touch a field of another such instance, so they keep their
// data in plain classes and reach each other through properties and methods only.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using System.Text.RegularExpressions;

namespace Redemption
{
    [ComImport, Guid("5C6E7B3A-2D41-4F0B-9A8E-1B7C2D3E4F50")]
    public class ComObjectRoot
    {
    }

    public abstract class ComWrapper : ComObjectRoot
    {
        protected ComWrapper()
        {
        }

        /// <summary>
        /// The object creation callback: the managed identity Mono wraps.
        /// </summary>
        protected static IntPtr CreateIdentity(IntPtr aggregator)
        {
            return Marshal.GetIUnknownForObject(new ComIdentity());
        }
    }

    [ComVisible(true)]
    public class ComIdentity
    {
    }

    public enum rdoItemType
    {
        olMailItem = 0,
        olAppointmentItem = 1,
        olContactItem = 2,
        olTaskItem = 3,
        olJournalItem = 4,
        olNoteItem = 5,
        olPostItem = 6,
        olDistributionListItem = 7
    }

    public static class RedemptionLoader
    {
        public static RDOSession new_RDOSession()
        {
            return new RDOSession();
        }

        public static MAPIUtils new_MAPIUtils()
        {
            return new MAPIUtils();
        }
    }

    public class RDOSession : ComWrapper
    {
        static RDOSession()
        {
            ExtensibleClassFactory.RegisterObjectCreationCallback(CreateIdentity);
        }

        private RDOStores _stores;

        public bool LoggedOn
        {
            get { return _stores != null; }
        }

        public string ProfileName
        {
            get { return Path.GetFileNameWithoutExtension(Environment.GetEnvironmentVariable("OUTLOOK_STORE")); }
        }

        public RDOStores Stores
        {
            get { return _stores; }
        }

        /// <summary>
        /// Opens the profile's store, the file named by OUTLOOK_STORE; without it there is no profile.
        /// </summary>
        public void Logon()
        {
            string path = Environment.GetEnvironmentVariable("OUTLOOK_STORE");
            if (string.IsNullOrEmpty(path) || !File.Exists(path))
            {
                throw new COMException("No MAPI profile is configured (OUTLOOK_STORE names no store file).");
            }
            _stores = new RDOStores(this, StoreFile.Open(path, null));
        }

        public void Logoff()
        {
            if (_stores != null)
            {
                _stores.DetachAll();
            }
            _stores = null;
        }

        public RDOMail GetMessageFromID(string entryID, string storeID, object flags)
        {
            ItemData item = StoreFile.FindItem(entryID, storeID);
            if (item == null)
            {
                throw new COMException("The message " + entryID + " was not found.");
            }
            return new RDOMail(item);
        }
    }

    public class MAPIUtils : ComWrapper
    {
        static MAPIUtils()
        {
            ExtensibleClassFactory.RegisterObjectCreationCallback(CreateIdentity);
        }

        /// <summary>
        /// Releases cached MAPI objects; the stand-in caches none.
        /// </summary>
        public void Cleanup()
        {
        }

        public object GetItemFromID(string entryID, string storeID)
        {
            ItemData item = StoreFile.FindItem(entryID, storeID);
            return item == null ? null : new RDOMail(item);
        }
    }

    public class RDOStores : IEnumerable
    {
        private readonly RDOSession _session;
        private readonly List<StoreFile> _files = new List<StoreFile>();

        internal RDOStores(RDOSession session, StoreFile defaultStore)
        {
            _session = session;
            _files.Add(defaultStore);
        }

        /// <summary>
        /// The profile's store, as its file is now.
        /// </summary>
        public RDOStore DefaultStore
        {
            get
            {
                _files[0].Refresh();
                return new RDOPstStore(_files[0], _session);
            }
        }

        /// <summary>
        /// Attaches the store file at path, created empty when absent; a store already attached
        /// from that path is returned as it is.
        /// </summary>
        public RDOPstStore AddPSTStore(string path, int format, string displayName)
        {
            StoreFile file = _files.Find(f => f.Path == path);
            if (file == null)
            {
                file = StoreFile.Open(path, displayName);
                _files.Add(file);
            }
            return new RDOPstStore(file, _session);
        }

        internal void Detach(StoreFile file)
        {
            _files.Remove(file);
            file.Detach();
        }

        internal void DetachAll()
        {
            foreach (StoreFile file in _files.ToArray())
            {
                Detach(file);
            }
        }

        public IEnumerator GetEnumerator()
        {
            foreach (StoreFile file in _files.ToArray())
            {
                yield return new RDOPstStore(file, _session);
            }
        }
    }

    public abstract class RDOStore : ComWrapper
    {
        public abstract string Name { get; }
        public abstract RDOFolder IPMRootFolder { get; }
        public abstract void Remove();
    }

    public class RDOPstStore : RDOStore
    {
        static RDOPstStore()
        {
            ExtensibleClassFactory.RegisterObjectCreationCallback(CreateIdentity);
        }

        private readonly StoreFile _file;
        private readonly RDOSession _session;

        internal RDOPstStore(StoreFile file, RDOSession session)
        {
            _file = file;
            _session = session;
        }

        public override string Name
        {
            get { return _file.Name; }
        }

        public override RDOFolder IPMRootFolder
        {
            get { return new RDOFolder(_file.Root, _session); }
        }

        /// <summary>
        /// Detaches the store from the session; its file stays.
        /// </summary>
        public override void Remove()
        {
            _session.Stores.Detach(_file);
        }

        /// <summary>
        /// Checks the store's IPM folder tree. The stand-in's tree is valid whenever its file reads.
        /// </summary>
        public void ValidateIPMTree()
        {
        }
    }

    public class RDOFolder : ComWrapper
    {
        static RDOFolder()
        {
            ExtensibleClassFactory.RegisterObjectCreationCallback(CreateIdentity);
        }

        private readonly FolderData _data;
        private readonly RDOSession _session;

        internal RDOFolder(FolderData data, RDOSession session)
        {
            _data = data;
            _session = session;
        }

        internal FolderData Data
        {
            get { return _data; }
        }

        public string Name
        {
            get { return _data.Name; }
        }

        public string EntryID
        {
            get { return _data.EntryID; }
        }

        public string StoreID
        {
            get { return _data.Store.StoreID; }
        }

        public int DefaultItemType
        {
            get { return _data.DefaultItemType; }
        }

        /// <summary>
        /// Null for the IPM root.
        /// </summary>
        public RDOFolder Parent
        {
            get { return _data.Parent == null ? null : new RDOFolder(_data.Parent, _session); }
        }

        public RDOFolders Folders
        {
            get { return new RDOFolders(_data, _session); }
        }

        public RDOItems Items
        {
            get { return new RDOItems(_data.Items); }
        }

        public RDOSession Session
        {
            get { return _session; }
        }

        public RDOStore Store
        {
            get { return new RDOPstStore(_data.Store, _session); }
        }

        public void Delete()
        {
            _data.Delete();
        }
    }

    public class RDOFolders : ComWrapper, IEnumerable
    {
        static RDOFolders()
        {
            ExtensibleClassFactory.RegisterObjectCreationCallback(CreateIdentity);
        }

        private readonly FolderData _parent;
        private readonly RDOSession _session;

        internal RDOFolders(FolderData parent, RDOSession session)
        {
            _parent = parent;
            _session = session;
        }

        public int Count
        {
            get { return _parent.Folders.Count; }
        }

        /// <summary>
        /// The subfolder of that name, or null.
        /// </summary>
        public RDOFolder this[string name]
        {
            get
            {
                FolderData folder = _parent.Folders.Find(f => f.Name == name);
                return folder == null ? null : new RDOFolder(folder, _session);
            }
        }

        public RDOFolder Add(string name, int type)
        {
            return new RDOFolder(_parent.AddFolder(name, type), _session);
        }

        public IEnumerator GetEnumerator()
        {
            foreach (FolderData folder in _parent.Folders.ToArray())
            {
                yield return new RDOFolder(folder, _session);
            }
        }
    }

    public class RDOItems : IEnumerable
    {
        private readonly List<ItemData> _items;

        internal RDOItems(List<ItemData> items)
        {
            _items = items;
        }

        public int Count
        {
            get { return _items.Count; }
        }

        /// <summary>
        /// Items count from 1.
        /// </summary>
        public RDOMail get__Item(int index)
        {
            return new RDOMail(_items[index - 1]);
        }

        public MAPITable MAPITable
        {
            get { return new MAPITable { Item = this }; }
        }

        internal List<ItemData> Data
        {
            get { return _items; }
        }

        /// <summary>
        /// Reads "SELECT EntryID FROM Folder WHERE EntryID='a' OR EntryID='b'": the items named.
        /// </summary>
        public RDOItems Restrict(string filter)
        {
            var ids = new HashSet<string>();
            string where = filter.Substring(filter.IndexOf(" WHERE ", StringComparison.OrdinalIgnoreCase));
            foreach (Match match in Regex.Matches(where, @"EntryID\s*=\s*'([^']*)'", RegexOptions.IgnoreCase))
            {
                ids.Add(match.Groups[1].Value);
            }
            return new RDOItems(_items.FindAll(item => ids.Contains(item.EntryID)));
        }

        public IEnumerator GetEnumerator()
        {
            foreach (ItemData item in _items.ToArray())
            {
                yield return new RDOMail(item);
            }
        }
    }

    public class RDOMail
    {
        private readonly ItemData _item;

        internal RDOMail(ItemData item)
        {
            _item = item;
        }

        public string Subject
        {
            get
            {
                object subject;
                return _item.Properties.TryGetValue("Subject", out subject) ? subject as string : null;
            }
        }

        /// <summary>
        /// The bytes of its message class and properties.
        /// </summary>
        public int Size
        {
            get
            {
                int size = Encoding.UTF8.GetByteCount(_item.MessageClass);
                foreach (KeyValuePair<string, object> property in _item.Properties)
                {
                    size += Encoding.UTF8.GetByteCount(property.Key + property.Value);
                }
                return size;
            }
        }

        /// <summary>
        /// Copies the item, with a new EntryID, into the folder (an RDOFolder) and its store.
        /// </summary>
        public void CopyTo(object destination)
        {
            ((RDOFolder)destination).Data.AddCopy(_item);
        }
    }

    public class MAPITable
    {
        public object Item { get; set; }

        /// <summary>
        /// Reads "SELECT col, col, "..." as Alias from Folder": one row per item of Item, one field
        /// per column. EntryID and MessageClass are the item's own; any other column, or an
        /// aliased one under its alias, is the item's property of that name.
        /// </summary>
        public object ExecSQL(string sql)
        {
            Match select = Regex.Match(sql, @"^\s*SELECT\s+(.*?)\s+FROM\s+Folder\s*$", RegexOptions.IgnoreCase | RegexOptions.Singleline);
            if (!select.Success)
            {
                throw new COMException("Unsupported SQL: " + sql);
            }
            var columns = new List<string>();
            foreach (string column in select.Groups[1].Value.Split(','))
            {
                Match alias = Regex.Match(column, @"\sas\s+(\w+)\s*$", RegexOptions.IgnoreCase);
                columns.Add(alias.Success ? alias.Groups[1].Value : column.Trim());
            }
            var rows = new List<object[]>();
            foreach (ItemData item in ((RDOItems)Item).Data)
            {
                var row = new object[columns.Count];
                for (int i = 0; i < columns.Count; i++)
                {
                    object value;
                    if (columns[i].Equals("EntryID", StringComparison.OrdinalIgnoreCase))
                        value = item.EntryID;
                    else if (columns[i].Equals("MessageClass", StringComparison.OrdinalIgnoreCase))
                        value = item.MessageClass;
                    else if (!item.Properties.TryGetValue(columns[i], out value))
                        value = DBNull.Value;
                    row[i] = value;
                }
                rows.Add(row);
            }
            return new ADODB.Recordset(columns, rows);
        }
    }
}
