/*
 * Runs the Outlook page's jobs end to end against XML store files. Each test starts the program on
 * a PC store, builds the folder tree, and often writes a named backup store and loads it into the
 * tree. It then sets check marks and rules on nodes and runs a backup, sync, restore or delete.
 * Finally it reads both store files back and compares item lists, which hold the senders of mail
 * or else the subjects or names of the items, sorted, so order within a folder does not matter.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using OutlookSyncback.Core;
using Xunit;
using static OutlookSyncback.Tests.StoreXml;

namespace OutlookSyncback.Tests
{
    /// <summary>
    /// The Outlook page's jobs, through OutlookManager and the tree as OutlookControl drives them.
    /// </summary>
    public class OutlookJobTests
    {
        /// <summary>
        /// Every test shares this PC store path, and StartWithTree rewrites the file, so assertions
        /// on it see only the current test's store.
        /// </summary>
        private static readonly string PcStore = TestProgram.PcStore;

        private static string BackupFile(string name)
        {
            // This is where a plain backup named name keeps its store file; the encryption test
            // expects a different extension in the same folder.
            return Path.Combine(TestProgram.BackupFolder(name), "talvolixbup.pst");
        }

        [Fact]
        public void TheTreeShowsTheStoresFoldersWithCountsAndSizes()
        {
            OutlookManager manager = TestProgram.StartWithTree(TestProgram.Sample);

            Assert.Equal(new[] { "Inbox", "Sent Items", "Deleted Items", "Drafts", "Calendar", "Contacts", "Tasks", "Notes", "Journal" },
                manager.Root.ChildNodes.Select(node => node.DisplayName));
            // Full sizes count a folder's items plus those of its subfolders: the Inbox's 5
            // includes the 2 in Projects, which leaves 3 directly in Inbox.
            Assert.Equal("5", TestProgram.Node(manager, "Inbox").FullSizeStringPc);
            Assert.Equal("2", TestProgram.Node(manager, "Inbox/Projects").FullSizeStringPc);
            Assert.Equal("21", manager.Root.FullSizeStringPc);
            // With no backup loaded, the device column is empty text rather than 0.
            Assert.Equal("", manager.Root.FullSizeStringUsb);
            Assert.EndsWith(" KB", TestProgram.Node(manager, "Contacts").FullFolderSizeStringPc);
            Assert.NotNull(TestProgram.Node(manager, "Calendar").Icon);
            // The tree is read leaf by leaf as the tree view asks for it.
            Assert.True(manager.IsLeaf(new Aga.Controls.Tree.TreePath(TestProgram.Node(manager, "Notes"))));
        }

        [Fact]
        public void AFullBackupHoldsEveryFolderAndItem()
        {
            OutlookManager manager = TestProgram.StartWithTree(TestProgram.Sample);

            TestProgram.FullBackup(manager, "full");

            // Only the store file ends up in the backup folder, under the fixed name that
            // BackupFile builds.
            Assert.Equal(new[] { "talvolixbup.pst" }, Directory.GetFiles(TestProgram.BackupFolder("full")).Select(Path.GetFileName));
            Assert.Equal(StoreXml.Items(PcStore, "Inbox/Projects"), StoreXml.Items(BackupFile("full"), "Inbox/Projects"));
            Assert.Equal(StoreXml.Items(PcStore, "Contacts"), StoreXml.Items(BackupFile("full"), "Contacts"));
            // This covers the top folders and the Inbox's subfolders; after a full backup every
            // one of them shows equal PC and device counts.
            foreach (OutlookTreeNode node in manager.Root.ChildNodes.Concat(TestProgram.Node(manager, "Inbox").ChildNodes))
            {
                Assert.Equal(node.FullCountPC, node.FullCountUSB);
            }
            // Progress counts items processed, so it ends at 21, the root's full count of every
            // item in the sample.
            Assert.Equal(21, manager.CurrentProgress);
            Assert.Equal(new[] { "full" }, manager.GetBackupNames());
            // The backup store is detached when the run ends.
            Assert.Single(manager._namespaceMapi.Stores.Cast<object>());
        }

        [Fact]
        public void LoadingABackupShowsItsCountsAndFoldersAndUnloadingClearsThem()
        {
            // The PC's Inbox has 1 mail; the backup's Inbox has 2, and Archive with its 2024
            // subfolder exists only in the backup.
            OutlookManager manager = TestProgram.StartWithTree(Store(Folder("Inbox", 0, Mail("a@x", "2026-01-01T10:00:00"))));
            TestProgram.WriteBackup("old", Store(
                Folder("Inbox", 0, Mail("a@x", "2026-01-01T10:00:00"), Mail("b@x", "2026-01-02T10:00:00")),
                Folder("Archive", 0, Mail("c@x", "2025-01-01T10:00:00"), Folder("2024", 0, Mail("d@x", "2024-01-01T10:00:00")))));

            manager.LoadBackupInTree("old");

            Assert.Equal("2", TestProgram.Node(manager, "Inbox").FullSizeStringUsb);
            // Archive's full size of 2 is c in Archive plus d in Archive/2024; with no PC folder,
            // its PC column stays empty.
            Assert.Equal("2", TestProgram.Node(manager, "Archive").FullSizeStringUsb);
            Assert.Equal("", TestProgram.Node(manager, "Archive").FullSizeStringPc);
            Assert.Equal("1", TestProgram.Node(manager, "Archive/2024").FullSizeStringUsb);
            // Loading reads the backup's counts, yet only one store remains attached to the
            // namespace afterwards.
            Assert.Single(manager._namespaceMapi.Stores.Cast<object>());

            manager.UnloadBackupFromTree();

            // Unloading drops device-only folders such as Archive and clears the device column,
            // while the PC count of 1 stays.
            Assert.Equal(new[] { "Inbox" }, manager.Root.ChildNodes.Select(node => node.DisplayName));
            Assert.Equal("", TestProgram.Node(manager, "Inbox").FullSizeStringUsb);
            Assert.Equal("1", TestProgram.Node(manager, "Inbox").FullSizeStringPc);
        }

        /// <summary>
        /// The PC's Inbox holds a and b, the device's b and c; only the Inbox is checked, with the
        /// rule given, and the Notes folders differ but stay unchecked.
        /// </summary>
        [Theory]
        [InlineData(SyncRule.SyncEnumRule.USBInc, "a@x b@x", "a@x b@x c@x", 2)]
        [InlineData(SyncRule.SyncEnumRule.USBRepl, "a@x b@x", "a@x b@x", 2)]
        [InlineData(SyncRule.SyncEnumRule.PCInc, "a@x b@x c@x", "b@x c@x", 2)]
        [InlineData(SyncRule.SyncEnumRule.PCRepl, "b@x c@x", "b@x c@x", 2)]
        [InlineData(SyncRule.SyncEnumRule.Both, "a@x b@x c@x", "a@x b@x c@x", 4)]
        public void SynchronizingCopiesByTheRuleOfEachCheckedFolder(SyncRule.SyncEnumRule rule, string pc, string device, int itemsToProcess)
        {
            // Worked cases: USBInc adds a to the device, giving a b c; USBRepl makes the device a
            // b and drops c; PCRepl makes the PC b c and drops a. Both gives each side a b c, with
            // MaxProgress 4, two items per side, while the one-way rules count 2.
            OutlookManager manager = TestProgram.StartWithTree(Store(
                Folder("Inbox", 0, Mail("a@x", "2026-01-01T10:00:00"), Mail("b@x", "2026-01-02T10:00:00", "Hi")),
                Folder("Notes", 5, Note("pc note"))));
            TestProgram.WriteBackup("b", Store(
                // b has another subject on the device: mail is matched by time, recipient and sender.
                Folder("Inbox", 0, Mail("b@x", "2026-01-02T10:00:00", "Hello again"), Mail("c@x", "2026-01-03T10:00:00")),
                Folder("Notes", 5, Note("device note"))));
            manager.LoadBackupInTree("b");
            OutlookTreeNode inbox = TestProgram.Node(manager, "Inbox");
            inbox.IsChecked = true;
            // The rule is picked from AllRules by its enum value, so the node gets an instance
            // made by the SyncRule factory methods.
            inbox.SyncRule = AllRules.Single(r => r.getValue() == rule);

            TestProgram.Synchronize(manager);

            Assert.Equal(pc.Split(' '), StoreXml.Items(PcStore, "Inbox"));
            Assert.Equal(device.Split(' '), StoreXml.Items(BackupFile("b"), "Inbox"));
            Assert.Equal(pc.Split(' ').Length, inbox.CountPC);
            Assert.Equal(device.Split(' ').Length, inbox.CountUSB);
            // The Notes folders differ between the sides but are unchecked, so the run leaves both
            // untouched.
            Assert.Equal(new[] { "pc note" }, StoreXml.Items(PcStore, "Notes"));
            Assert.Equal(new[] { "device note" }, StoreXml.Items(BackupFile("b"), "Notes"));
            Assert.Equal(itemsToProcess, manager.MaxProgress);
            Assert.True(manager.Progress <= 99);
        }

        /// <summary>
        /// There is one instance of each of the five rules named in the theory's data; the Single
        /// lookup needs exactly one per enum value.
        /// </summary>
        private static readonly SyncRule[] AllRules = { SyncRule.USBInc(), SyncRule.USBRepl(), SyncRule.PCInc(), SyncRule.PCRepl(), SyncRule.Both() };

        [Fact]
        public void ARuleComparedWithNullIsNotEqual()
        {
            // The equality operators must give false for == and true for != when null is on either
            // side.
            Assert.False(SyncRule.Both() == null);
            Assert.True(null != SyncRule.Both());
        }

        [Fact]
        public void AFolderOnOneSideOnlyIsCopiedToTheOtherByItsRule()
        {
            // Tasks exists only on the PC and Archive, with its 2024 subfolder, only on the
            // device, so each rule has to create the folder on the far side.
            OutlookManager manager = TestProgram.StartWithTree(Store(Folder("Tasks", 3, Note("t1")), Folder("Inbox", 0)));
            TestProgram.WriteBackup("b", Store(Folder("Inbox", 0), Folder("Archive", 0, Mail("c@x", "2025-01-01T10:00:00"), Folder("2024", 0, Mail("d@x", "2024-01-01T10:00:00")))));
            manager.LoadBackupInTree("b");
            foreach (var check in new[] { new { Path = "Tasks", Rule = SyncRule.USBInc() }, new { Path = "Archive", Rule = SyncRule.PCInc() } })
            {
                TestProgram.Node(manager, check.Path).IsChecked = true;
                TestProgram.Node(manager, check.Path).SyncRule = check.Rule;
            }

            TestProgram.Synchronize(manager);

            Assert.Equal(new[] { "t1" }, StoreXml.Items(BackupFile("b"), "Tasks"));
            Assert.Equal(new[] { "c@x" }, StoreXml.Items(PcStore, "Archive"));
            Assert.Equal(new[] { "d@x" }, StoreXml.Items(PcStore, "Archive/2024"));
            // Archive's PC column now reads 2, which is c plus d, so the tree's counts are
            // refreshed after the folders are made.
            Assert.Equal("2", TestProgram.Node(manager, "Archive").FullSizeStringPc);
        }

        [Fact]
        public void BothWaysMakesAFolderMissingOnOneSideForItsCheckedSubfolder()
        {
            OutlookManager manager = TestProgram.StartWithTree(Store(Folder("Work", 0, Folder("Docs", 5, Note("pc doc")))));
            TestProgram.WriteBackup("b", Store(Folder("Archive", 0, Folder("2024", 0, Mail("d@x", "2024-01-01T10:00:00")))));
            manager.LoadBackupInTree("b");
            // The rule is chosen on the folder and only its subfolder is checked.
            foreach (string path in new[] { "Work/Docs", "Archive/2024" })
            {
                // path.Split('/')[0] is the top folder, Work or Archive, and neither exists on the
                // other side until the run makes it.
                TestProgram.Node(manager, path.Split('/')[0]).SyncRule = SyncRule.Both();
                TestProgram.Node(manager, path).IsChecked = true;
            }

            TestProgram.Synchronize(manager);

            Assert.Equal(new[] { "d@x" }, StoreXml.Items(PcStore, "Archive/2024"));
            Assert.Equal(new[] { "pc doc" }, StoreXml.Items(BackupFile("b"), "Work/Docs"));
        }

        [Fact]
        public void SynchronizingWithNoBackupLoadedCreatesOneFromTheCheckedFolders()
        {
            OutlookManager manager = TestProgram.StartWithTree(TestProgram.Sample);
            // Inbox is made on the device for its checked subfolder, then filled by its own rule.
            foreach (string path in new[] { "Inbox", "Notes" })
            {
                TestProgram.Node(manager, path).IsChecked = true;
                TestProgram.Node(manager, path).SyncRule = SyncRule.USBInc();
            }
            // With IsFullBackupOrRestore false, CreateNewBackup copies only checked folders, and
            // each node keeps its own USBInc rule although None is passed in.
            manager.IsFullBackupOrRestore = false;

            manager.CreateNewBackup("new", SyncRule.None(), new DoWorkEventArgs(null));

            Assert.Equal(new[] { "Buy printer paper", "Call the bank" }, StoreXml.Items(BackupFile("new"), "Notes"));
            Assert.Equal(StoreXml.Items(PcStore, "Inbox/Projects"), StoreXml.Items(BackupFile("new"), "Inbox/Projects"));
            // Sent Items was left unchecked, so the new backup has no such folder and Items
            // returns null.
            Assert.Null(StoreXml.Items(BackupFile("new"), "Sent Items"));
            Assert.Equal(2, TestProgram.Node(manager, "Notes").CountUSB);
            Assert.Equal(3, TestProgram.Node(manager, "Inbox").CountUSB);
            // The Inbox's own count is 3 while its full size is 5, the extra 2 being the items
            // copied into Inbox/Projects.
            Assert.Equal("5", TestProgram.Node(manager, "Inbox").FullSizeStringUsb);
        }

        [Fact]
        public void AFullRestoreMakesThePcFoldersThoseOfTheBackup()
        {
            OutlookManager manager = TestProgram.StartWithTree(Store(
                Folder("Inbox", 0, Mail("a@x", "2026-01-01T10:00:00")),
                Folder("Old", 0, Folder("Older", 0, Note("gone")))));
            TestProgram.WriteBackup("b", Store(Folder("Inbox", 0, Mail("b@x", "2026-01-02T10:00:00"), Folder("Sub", 0, Note("sub")))));
            manager.LoadBackupInTree("b");

            // IsFullBackupOrRestore set with IsFullBackup false, run with PCRepl, makes the PC
            // match the backup, so Old and its Older subfolder are removed.
            manager.IsFullBackupOrRestore = true;
            manager.IsFullBackup = false;
            manager.StartSynchronize(SyncRule.PCRepl(), new DoWorkEventArgs(null));

            Assert.Equal(new[] { "b@x" }, StoreXml.Items(PcStore, "Inbox"));
            Assert.Equal(new[] { "sub" }, StoreXml.Items(PcStore, "Inbox/Sub"));
            Assert.Null(StoreXml.Items(PcStore, "Old"));
            Assert.Equal(new[] { "Inbox" }, manager.Root.ChildNodes.Select(node => node.DisplayName));
            // The 2 is b in Inbox plus the note in Inbox/Sub.
            Assert.Equal("2", TestProgram.Node(manager, "Inbox").FullSizeStringPc);
        }

        [Fact]
        public void RemovingABackupDeletesItsFolder()
        {
            OutlookManager manager = TestProgram.StartWithTree(TestProgram.Sample);
            TestProgram.WriteBackup("one", TestProgram.Sample);
            TestProgram.WriteBackup("two", TestProgram.Sample);

            // Deleting removes the whole folder of the named backup and leaves the other one
            // listed.
            manager.DeleteBackup("one");

            Assert.False(Directory.Exists(TestProgram.BackupFolder("one")));
            Assert.Equal(new[] { "two" }, manager.GetBackupNames());
        }

        [Fact]
        public void AnEncryptedBackupLoadsSynchronizesAndIsReplacedUnderItsName()
        {
            OutlookManager manager = TestProgram.StartWithTree(TestProgram.Sample);
            // ToggleEncryption flips the program-wide setting, so the full backup below writes
            // encrypted and replaces the plain Stale store already kept under the same name.
            SyncbackApplication.ToggleEncryption();
            TestProgram.WriteBackup("enc", Store(Folder("Stale", 0)));

            TestProgram.FullBackup(manager, "enc");

            string epst = Path.Combine(TestProgram.BackupFolder("enc"), "talvolixbup.epst");
            Assert.Equal(new[] { epst }, Directory.GetFiles(TestProgram.BackupFolder("enc")));
            // The encrypted file holds no readable folder name, so it is not plain store XML.
            Assert.DoesNotContain("Inbox", File.ReadAllText(epst));
            // No decrypted copy is left in the temp folder.
            string plainCopy = Path.Combine(Path.GetTempPath(), "talvolixbup.pst");
            Assert.False(File.Exists(plainCopy));

            manager.UnloadBackupFromTree();
            manager.LoadBackupInTree("enc");
            Assert.Null(TestProgram.Node(manager, "Stale"));
            // The reloaded backup shows all 21 sample items and no Stale folder, so the full
            // backup replaced the old content.
            Assert.Equal("21", manager.Root.FullSizeStringUsb);
            Assert.False(File.Exists(plainCopy));

            // A new PC note goes to the device by Update USB, written back encrypted.
            File.WriteAllText(PcStore, File.ReadAllText(PcStore).Replace("<text name=\"Subject\">Call the bank</text>", "<text name=\"Subject\">Call the bank</text></item><item class=\"IPM.StickyNote\"><text name=\"Subject\">Water the plants</text>"));
            manager.QuitApplication();
            OutlookTreeNode notes = TestProgram.Node(manager, "Notes");
            notes.IsChecked = true;
            notes.SyncRule = SyncRule.USBInc();
            TestProgram.Synchronize(manager);
            manager.UnloadBackupFromTree();
            manager.LoadBackupInTree("enc");

            // Notes held Buy printer paper and Call the bank, so with the new note the device
            // shows 3. The node fetched before unloading still reads the reloaded count, as PC
            // folders keep their nodes across unload and load.
            Assert.Equal("3", notes.FullSizeStringUsb);
            Assert.False(File.Exists(plainCopy));
        }
    }
}
