/*
 * Exercises the program's start through its windows and settings. It covers the USB selection
 * dialog, built from a list of drive paths or fed device-change messages, and the settings file
 * written on first start and read again by LoadManagers. It also covers the configuration page's
 * toggle buttons and the message shown when no Outlook store is named. Window work runs on the
 * single window thread through Ui.Run, which rethrows a failed assertion on the test thread, and
 * controls are found by type and name with Ui.Find.
 */
using System;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Crownwood.DotNetMagic.Controls;
using OutlookSyncback.Controls;
using OutlookSyncback.Core;
using OutlookSyncback.Properties;
using Xunit;

namespace OutlookSyncback.Tests
{
    /// <summary>
    /// The start: the USB selection dialog, the settings file and page, and a missing profile.
    /// </summary>
    public class StartTests
    {
        /// <summary>
        /// A PC store with only an empty Inbox, enough for the start to succeed.
        /// </summary>
        private static readonly string Store = StoreXml.Store(StoreXml.Folder("Inbox", 0));

        private static string SettingsFile
        {
            get { return Path.Combine(TestProgram.DataPath, "OutlookSyncbackSettings.xml"); }
        }

        [Fact]
        public void TheDialogListsTheDrivesAndOkTakesTheSelectedOne()
        {
            // Drives are given as folder paths, and the one with a BackupData folder inside is
            // listed as holding a backup.
            string drives = Path.Combine(Path.GetTempPath(), "syncback-drives");
            Directory.CreateDirectory(Path.Combine(drives, "plain"));
            Directory.CreateDirectory(Path.Combine(drives, "synced", "BackupData"));
            Ui.Run(() =>
            {
                // The null entry is skipped, so the list shows two rows.
                var form = new UsbSelectionForm(new[] { Path.Combine(drives, "plain"), Path.Combine(drives, "synced"), null });
                form.Show();
                ListView list = Ui.Find<ListView>(form);
                ButtonWithStyle ok = Ui.Find<ButtonWithStyle>(form, "buttonOk");

                Assert.Equal(2, list.Items.Count);
                Assert.Equal("", list.Items[0].SubItems[1].Text);
                Assert.Equal("Backup Found", list.Items[1].SubItems[1].Text);
                Assert.False(list.Items[0].Selected);
                // The drive holding a backup is the one selected at first.
                Assert.True(list.Items[1].Selected);
                Assert.False(Ui.Find<Panel>(form, "panelAlert").Visible);
                list.Items[0].Selected = true;
                // With both rows selected, OK is disabled; deselecting the second row leaves plain
                // as the choice.
                Assert.False(ok.Enabled);
                list.Items[1].Selected = false;
                ok.PerformClick();
                // OK stores the chosen path in the static USBDrive and closes the form with the OK
                // result.
                Assert.Equal(Path.Combine(drives, "plain"), UsbSelectionForm.USBDrive);
                Assert.Equal(DialogResult.OK, form.DialogResult);
                form.Dispose();

                var empty = new UsbSelectionForm(new string[0]);
                empty.Show();
                Assert.True(Ui.Find<Panel>(empty, "panelAlert").Visible);
                empty.Dispose();
            });
        }

        [Fact]
        public void ADriveArrivingOrLeavingUpdatesTheList()
        {
            const int DBT_DEVICEARRIVAL = 0x8000, DBT_DEVICEREMOVECOMPLETE = 0x8004;
            // DEV_BROADCAST_VOLUME for drive E: (bit 4 of the unit mask).
            IntPtr volume = Marshal.AllocHGlobal(20);
            // Fills the 20-byte record as five 32-bit values at offsets 0 to 16: the size, 20,
            // comes first, and the unit mask 1 << 4, which is 16, sits at offset 12.
            foreach (var field in new[] { new[] { 0, 20 }, new[] { 4, 2 }, new[] { 8, 0 }, new[] { 12, 1 << 4 }, new[] { 16, 0 } })
            {
                Marshal.WriteInt32(volume, field[0], field[1]);
            }
            Ui.Run(() =>
            {
                var form = new UsbSelectionForm(new string[0]);
                form.Show();
                ListView list = Ui.Find<ListView>(form);

                // The arrival of E: adds a row, selects it and hides the alert panel.
                DeviceChange(form, DBT_DEVICEARRIVAL, volume);
                Assert.Equal("E:", list.Items[0].Text);
                Assert.True(list.Items[0].Selected);
                Assert.False(Ui.Find<Panel>(form, "panelAlert").Visible);

                // Removing the same volume empties the list and shows the alert again.
                DeviceChange(form, DBT_DEVICEREMOVECOMPLETE, volume);
                Assert.Empty(list.Items);
                Assert.True(Ui.Find<Panel>(form, "panelAlert").Visible);
                form.Dispose();
            });
            // The record is freed only after Ui.Run returns, because Run waits until the window
            // thread has finished the block.
            Marshal.FreeHGlobal(volume);
        }

        private static void DeviceChange(Form form, int change, IntPtr volume)
        {
            // The message carries the change kind in WParam and the volume record in LParam;
            // WndProc is protected, so it is invoked on the form by reflection.
            Message message = Message.Create(form.Handle, 0x0219, (IntPtr)change, volume);
            typeof(UsbSelectionForm).GetMethod("WndProc", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(form, new object[] { message });
        }

        [Fact]
        public void TheSettingsFileIsWrittenWithDefaultsAndReadBackOnTheNextStart()
        {
            // Start deletes the data folder first, so this LoadManagers writes the defaults, with
            // both values False.
            Assert.True(TestProgram.Start(Store));
            Assert.EndsWith("<Settings><AutoStart>False</AutoStart><Encrypt>False</Encrypt></Settings>", File.ReadAllText(SettingsFile));

            SyncbackApplication.ToggleEncryption();
            // A second LoadManagers, without Start's cleanup, reads back the saved file, so
            // Encrypt is now true.
            Assert.True(SyncbackApplication.LoadManagers());

            Assert.True(SyncbackApplication.Encrypt());
            Assert.False(SyncbackApplication.AutoStart());
        }

        [Fact]
        public void TheSettingsPageTogglesAndSavesItsValues()
        {
            Ui.Run(() =>
            {
                Assert.True(TestProgram.Start(Store));
                // The page is built while Portable is false, then Portable is set back, so this
                // page's Autostart group is enabled while the one built later in portable mode is
                // disabled.
                Settings.Default["Portable"] = false;
                var page = new ConfigurationControl();
                Settings.Default["Portable"] = true;
                string info = null;
                page.InfoOccured += (sender, message) => info = message;
                ButtonWithStyle autostart = Ui.Find<ButtonWithStyle>(page, "buttonAutostart");
                ButtonWithStyle encryption = Ui.Find<ButtonWithStyle>(page, "buttonEncryption");
                Assert.Equal("Enable Autostart", autostart.Text);

                autostart.PerformClick();
                Assert.Equal("Disable Autostart", autostart.Text);
                Assert.Contains("<AutoStart>True</AutoStart><Encrypt>False</Encrypt>", File.ReadAllText(SettingsFile));
                // The autostart toggle saves at once and raises no info message; only the
                // encryption change reports that it affects new backups.
                Assert.Null(info);

                encryption.PerformClick();
                Assert.Equal("Disable Encryption", encryption.Text);
                Assert.Contains("<AutoStart>True</AutoStart><Encrypt>True</Encrypt>", File.ReadAllText(SettingsFile));
                Assert.StartsWith("This change only effects newly created backups", info);

                Assert.True(Ui.Find<GroupBox>(page, "groupBoxAutostart").Enabled);
                Assert.False(Ui.Find<GroupBox>(new ConfigurationControl(), "groupBoxAutostart").Enabled);
            });
        }

        [Fact]
        public void WithoutAnOutlookProfileTheStartSaysSoAndEnds()
        {
            string caption = null;
            bool started = true;
            // Start(null) names no store, and Ui.Answer clicks OK on the resulting message box so
            // that Start can return false.
            Ui.Run(() => caption = Ui.Answer(DialogResult.OK, () => started = TestProgram.Start(null)));

            Assert.False(started);
            Assert.Equal("Outlook Account Needed", caption);
        }
    }
}
