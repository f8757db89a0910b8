// Stand-in for an Outlook message store (the PC's profile store or a PST file): here an XML file
// holding the IPM root folder with nested folders and their items. Plain classes, so that the
// COM-wrapped Redemption stand-ins can reach the data through methods and properties.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Xml;

namespace Redemption
{
    internal class StoreFile
    {
        private static readonly Dictionary<string, StoreFile> _attached = new Dictionary<string, StoreFile>();
        private DateTime _lastWrite;

        internal string Path { get; private set; }
        internal string Name { get; private set; }
        internal string StoreID { get; private set; }
        internal FolderData Root { get; private set; }

        /// <summary>
        /// Reads the store at path, or creates it empty (an IPM root and nothing else) when absent.
        /// </summary>
        internal static StoreFile Open(string path, string displayName)
        {
            // Each Open gives the store a fresh StoreID, and Read and Save neither read nor write
            // one, so a StoreID kept from an earlier Open finds nothing in FindItem once the store
            // is opened again; Outlook keeps the same StoreID for a store from one session to the
            // next.
            var file = new StoreFile { Path = path, StoreID = NewId() };
            if (File.Exists(path))
            {
                file.Read();
                file.Name = displayName ?? file.Name;
            }
            else
            {
                file.Name = displayName;
                file.Root = new FolderData(file, null, "Top of " + displayName, 0);
                file.Save();
            }
            lock (_attached)
            {
                _attached[file.StoreID] = file;
            }
            return file;
        }

        /// <summary>
        /// Reads the file again when it has changed on disk since it was last read or written, as
        /// Outlook's own store shows mail that arrived while the session stayed open.
        /// </summary>
        internal void Refresh()
        {
            lock (this)
            {
                if (File.GetLastWriteTimeUtc(Path) != _lastWrite)
                {
                    Read();
                }
            }
        }

        private void Read()
        {
            _lastWrite = File.GetLastWriteTimeUtc(Path);
            var doc = new XmlDocument();
            doc.Load(Path);
            XmlElement store = doc.DocumentElement;
            Name = store.GetAttribute("name");
            Root = ReadFolder((XmlElement)store.SelectSingleNode("folder"), null);
        }

        internal void Detach()
        {
            lock (_attached)
            {
                _attached.Remove(StoreID);
            }
        }

        /// <summary>
        /// Finds an item by its EntryID in an attached store; null when there is none.
        /// </summary>
        internal static ItemData FindItem(string entryID, string storeID)
        {
            StoreFile file;
            lock (_attached)
            {
                _attached.TryGetValue(storeID, out file);
            }
            return file == null ? null : file.Root.FindItem(entryID);
        }

        private FolderData ReadFolder(XmlElement element, FolderData parent)
        {
            var folder = new FolderData(this, parent, element.GetAttribute("name"), int.Parse(element.GetAttribute("type")));
            folder.EntryID = IdOf(element);
            foreach (XmlElement child in element.ChildNodes)
            {
                if (child.Name == "folder")
                {
                    folder.Folders.Add(ReadFolder(child, folder));
                    continue;
                }
                var item = new ItemData(IdOf(child), child.GetAttribute("class"));
                foreach (XmlElement property in child.ChildNodes)
                {
                    string value = property.InnerText;
                    item.Properties[property.GetAttribute("name")] = property.Name == "date"
                        ? (object)DateTime.Parse(value, CultureInfo.InvariantCulture)
                        : value;
                }
                folder.Items.Add(item);
            }
            return folder;
        }

        /// <summary>
        /// A new EntryID or StoreID.
        /// </summary>
        internal static string NewId()
        {
            return Guid.NewGuid().ToString("N").ToUpper();
        }

        private static string IdOf(XmlElement element)
        {
            string id = element.GetAttribute("id");
            return id.Length > 0 ? id : NewId();
        }

        /// <summary>
        /// Writes the whole store back to its file; every change calls it.
        /// </summary>
        internal void Save()
        {
            lock (this)
            {
                var settings = new XmlWriterSettings { Indent = true };
                using (XmlWriter writer = XmlWriter.Create(Path, settings))
                {
                    writer.WriteStartElement("store");
                    writer.WriteAttributeString("name", Name);
                    WriteFolder(writer, Root);
                    writer.WriteEndElement();
                }
                _lastWrite = File.GetLastWriteTimeUtc(Path);
            }
        }

        private static void WriteFolder(XmlWriter writer, FolderData folder)
        {
            writer.WriteStartElement("folder");
            writer.WriteAttributeString("name", folder.Name);
            writer.WriteAttributeString("type", folder.DefaultItemType.ToString());
            writer.WriteAttributeString("id", folder.EntryID);
            foreach (ItemData item in folder.Items)
            {
                writer.WriteStartElement("item");
                writer.WriteAttributeString("id", item.EntryID);
                writer.WriteAttributeString("class", item.MessageClass);
                foreach (KeyValuePair<string, object> property in item.Properties)
                {
                    bool isDate = property.Value is DateTime;
                    writer.WriteStartElement(isDate ? "date" : "text");
                    writer.WriteAttributeString("name", property.Key);
                    writer.WriteString(isDate
                        ? ((DateTime)property.Value).ToString("s", CultureInfo.InvariantCulture)
                        : (string)property.Value);
                    writer.WriteEndElement();
                }
                writer.WriteEndElement();
            }
            foreach (FolderData child in folder.Folders)
            {
                WriteFolder(writer, child);
            }
            writer.WriteEndElement();
        }
    }

    internal class FolderData
    {
        internal FolderData(StoreFile store, FolderData parent, string name, int defaultItemType)
        {
            Store = store;
            Parent = parent;
            Name = name;
            DefaultItemType = defaultItemType;
            EntryID = StoreFile.NewId();
            Folders = new List<FolderData>();
            Items = new List<ItemData>();
        }

        internal StoreFile Store { get; private set; }
        internal FolderData Parent { get; private set; }
        internal string Name { get; private set; }
        internal int DefaultItemType { get; private set; }
        internal string EntryID { get; set; }
        internal List<FolderData> Folders { get; private set; }
        internal List<ItemData> Items { get; private set; }

        internal FolderData AddFolder(string name, int defaultItemType)
        {
            var folder = new FolderData(Store, this, name, defaultItemType);
            Folders.Add(folder);
            Store.Save();
            return folder;
        }

        internal void Delete()
        {
            Parent.Folders.Remove(this);
            Store.Save();
        }

        /// <summary>
        /// Adds a copy of item with a new EntryID.
        /// </summary>
        internal void AddCopy(ItemData item)
        {
            var copy = new ItemData(StoreFile.NewId(), item.MessageClass);
            foreach (KeyValuePair<string, object> property in item.Properties)
            {
                copy.Properties[property.Key] = property.Value;
            }
            Items.Add(copy);
            Store.Save();
        }

        internal ItemData FindItem(string entryID)
        {
            ItemData found = Items.Find(item => item.EntryID == entryID);
            for (int i = 0; found == null && i < Folders.Count; i++)
            {
                found = Folders[i].FindItem(entryID);
            }
            return found;
        }
    }

    internal class ItemData
    {
        internal ItemData(string entryID, string messageClass)
        {
            EntryID = entryID;
            MessageClass = messageClass;
            Properties = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
        }

        internal string EntryID { get; private set; }
        internal string MessageClass { get; private set; }
        /// <summary>
        /// Named properties: text as string, date/time as DateTime.
        /// </summary>
        internal Dictionary<string, object> Properties { get; private set; }
    }
}
