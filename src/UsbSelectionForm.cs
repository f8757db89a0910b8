/*
 * Lets the user pick one USB drive from a list built from the drive strings passed to the
 * constructor, and keeps that list current as drives are plugged in or removed. The form passes
 * its window messages to a DriveDetector, whose arrival and removal events add or drop list rows.
 * Each row looks up whether its drive holds backup data and what model it is. UpdateForm re-checks
 * the OK button and the empty-list alert after every change. On OK the chosen drive id goes into
 * the static USBDrive, which the caller reads after the dialog closes.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using OutlookSyncback.Core;

namespace OutlookSyncback
{
    public partial class UsbSelectionForm : Form
    {
        /// <summary>
        /// This is static, so it outlives the form. It is written only when OK is clicked with
        /// exactly one row selected; otherwise it keeps any earlier value.
        /// </summary>
        public static string USBDrive;

        private DriveDetector _detector;

        public UsbSelectionForm(string[] drives)
        {
            this.InitializeComponent();
            this.InitializeWindowTitle();
            this.InitializeDetector();
            this.PopulateDrives(drives);
        }

        private void InitializeDetector()
        {
            _detector = new DriveDetector(this);
            _detector.DeviceArrived += DeviceArrived;
            _detector.DeviceRemoved += DeviceRemoved;
        }

        private void DeviceRemoved(object sender, DriveDetectorEventArgs e)
        {
            foreach (UsbDriveListViewItem item in this.listViewDrives.Items)
            {
                // The match is a case-insensitive prefix test because arrival strips backslashes,
                // so a removal reported as "E:\" still matches the row "E:". Only the first match
                // is removed, and breaking out of the loop also avoids changing the collection
                // while it is being iterated.
                if (e.Drive.ToLower().StartsWith(item.DriveId.ToLower()))
                {
                    listViewDrives.Items.Remove(item);
                    break;
                }
            }
            this.UpdateForm();
        }

        private void DeviceArrived(object sender, DriveDetectorEventArgs e)
        {
            var item = new UsbDriveListViewItem(e.Drive.Replace(@"\", string.Empty));
            listViewDrives.Items.Add(item);
            item.Selected = true;
            this.UpdateForm();
        }

        private void InitializeWindowTitle()
        {
            if (Properties.Settings.Default.Portable)
            {
                this.Text = Application.ProductName + " Portable by " + Application.CompanyName + " - Select USB Device";
                return;
            }
            this.Text = Application.ProductName + " by " + Application.CompanyName + " - Select USB Device";
        }

        private void PopulateDrives(string[] drives)
        {
            UsbDriveListViewItem item;
            foreach (var drive in drives)
            {
                if (drive == null) continue;
                item = new UsbDriveListViewItem(drive);
                listViewDrives.Items.Add(item);
                // Only the first drive with backup data gets selected. If no drive has a backup,
                // nothing is selected and OK stays disabled.
                if (item.BackupFound && listViewDrives.SelectedItems.Count < 1)
                    item.Selected = true;
            }
            this.UpdateForm();
        }

        private void listViewDrives_SelectedIndexChanged(object sender, EventArgs e)
        {
            this.UpdateForm();
        }

        class UsbDriveListViewItem : ListViewItem
        {
            private string _driveId;
            private bool _backupFound;

            public UsbDriveListViewItem(string id)
            {
                _driveId = id;
                _backupFound = StartUpManager.HasBackUpData(_driveId);

                this.Text = _driveId;
                this.SubItems.Add(_backupFound ? "Backup Found" : string.Empty);
                this.SubItems.Add(StartUpManager.GetDriveModel(_driveId));

                this.ImageIndex = _backupFound ? 1 : 0;
            }

            public string DriveId { get { return _driveId; } }

            public bool BackupFound { get { return _backupFound; } }
        }

        private void UpdateForm()
        {
            // The list is not limited to a single selection, so OK is enabled only when exactly
            // one row is selected.
            buttonOk.Enabled = (listViewDrives.SelectedItems.Count == 1);
            panelAlert.Visible = listViewDrives.Items.Count == 0;
        }

        private void buttonOk_Click(object sender, EventArgs e)
        {
            if (listViewDrives.SelectedItems.Count == 1)
            {
                USBDrive = ((UsbDriveListViewItem) listViewDrives.SelectedItems[0]).DriveId;
            }
            this.DialogResult = DialogResult.OK;
        }

        private void buttonCancel_Click(object sender, EventArgs e)
        {
            this.DialogResult = DialogResult.Cancel;
        }

        protected override void WndProc(ref Message m)
        {
            base.WndProc(ref m);
            // The detector sees each message after the form's own handling. The null check covers
            // messages that arrive before InitializeDetector has run.
            if (_detector != null) _detector.WndProc(ref m);
        }
    }
}
