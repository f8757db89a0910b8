namespace OutlookSyncback
{
    partial class UsbSelectionForm
    {
        private System.ComponentModel.IContainer components;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(UsbSelectionForm));
            this.panelUnderlying = new System.Windows.Forms.Panel();
            this.listViewDrives = new System.Windows.Forms.ListView();
            this.columnDrive = new System.Windows.Forms.ColumnHeader();
            this.columnBackupStatus = new System.Windows.Forms.ColumnHeader();
            this.columnDriveModel = new System.Windows.Forms.ColumnHeader();
            this.imageListDrives = new System.Windows.Forms.ImageList(this.components);
            this.panelBottom = new System.Windows.Forms.Panel();
            this.panelAlert = new System.Windows.Forms.Panel();
            this.labelAlert = new System.Windows.Forms.Label();
            this.pictureBoxAlert = new System.Windows.Forms.PictureBox();
            this.buttonCancel = new Crownwood.DotNetMagic.Controls.ButtonWithStyle();
            this.buttonOk = new Crownwood.DotNetMagic.Controls.ButtonWithStyle();
            this.panelUnderlying.SuspendLayout();
            this.panelBottom.SuspendLayout();
            this.panelAlert.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxAlert)).BeginInit();
            this.SuspendLayout();
            // 
            // panelUnderlying
            // 
            this.panelUnderlying.BackColor = System.Drawing.SystemColors.Info;
            this.panelUnderlying.Controls.Add(this.listViewDrives);
            this.panelUnderlying.Controls.Add(this.panelBottom);
            this.panelUnderlying.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panelUnderlying.Location = new System.Drawing.Point(6, 6);
            this.panelUnderlying.Name = "panelUnderlying";
            this.panelUnderlying.Padding = new System.Windows.Forms.Padding(6);
            this.panelUnderlying.Size = new System.Drawing.Size(490, 184);
            this.panelUnderlying.TabIndex = 2;
            // 
            // listViewDrives
            // 
            this.listViewDrives.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.columnDrive,
            this.columnBackupStatus,
            this.columnDriveModel});
            this.listViewDrives.Dock = System.Windows.Forms.DockStyle.Fill;
            this.listViewDrives.FullRowSelect = true;
            this.listViewDrives.HideSelection = false;
            this.listViewDrives.LargeImageList = this.imageListDrives;
            this.listViewDrives.Location = new System.Drawing.Point(6, 6);
            this.listViewDrives.Name = "listViewDrives";
            this.listViewDrives.Size = new System.Drawing.Size(478, 131);
            this.listViewDrives.SmallImageList = this.imageListDrives;
            this.listViewDrives.StateImageList = this.imageListDrives;
            this.listViewDrives.TabIndex = 1;
            this.listViewDrives.UseCompatibleStateImageBehavior = false;
            this.listViewDrives.View = System.Windows.Forms.View.Details;
            this.listViewDrives.SelectedIndexChanged += new System.EventHandler(this.listViewDrives_SelectedIndexChanged);
            // 
            // columnDrive
            // 
            this.columnDrive.Text = "Drive";
            this.columnDrive.Width = 100;
            // 
            // columnBackupStatus
            // 
            this.columnBackupStatus.Text = "Backup Status";
            this.columnBackupStatus.Width = 119;
            // 
            // columnDriveModel
            // 
            this.columnDriveModel.Text = "Drive Model";
            this.columnDriveModel.Width = 198;
            // 
            // imageListDrives
            // 
            this.imageListDrives.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageListDrives.ImageStream")));
            this.imageListDrives.TransparentColor = System.Drawing.Color.Transparent;
            this.imageListDrives.Images.SetKeyName(0, "Drive24.png");
            this.imageListDrives.Images.SetKeyName(1, "DriveSyncback24.png");
            // 
            // panelBottom
            // 
            this.panelBottom.Controls.Add(this.panelAlert);
            this.panelBottom.Controls.Add(this.buttonCancel);
            this.panelBottom.Controls.Add(this.buttonOk);
            this.panelBottom.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.panelBottom.Location = new System.Drawing.Point(6, 137);
            this.panelBottom.Name = "panelBottom";
            this.panelBottom.Size = new System.Drawing.Size(478, 41);
            this.panelBottom.TabIndex = 0;
            // 
            // panelAlert
            // 
            this.panelAlert.Controls.Add(this.labelAlert);
            this.panelAlert.Controls.Add(this.pictureBoxAlert);
            this.panelAlert.Dock = System.Windows.Forms.DockStyle.Left;
            this.panelAlert.Location = new System.Drawing.Point(0, 0);
            this.panelAlert.Name = "panelAlert";
            this.panelAlert.Size = new System.Drawing.Size(290, 41);
            this.panelAlert.TabIndex = 11;
            this.panelAlert.Visible = false;
            // 
            // labelAlert
            // 
            this.labelAlert.Dock = System.Windows.Forms.DockStyle.Fill;
            this.labelAlert.Location = new System.Drawing.Point(46, 0);
            this.labelAlert.Name = "labelAlert";
            this.labelAlert.Padding = new System.Windows.Forms.Padding(6);
            this.labelAlert.Size = new System.Drawing.Size(244, 41);
            this.labelAlert.TabIndex = 1;
            this.labelAlert.Text = "No USB storage devices found. Please connect some device to continue.";
            // 
            // pictureBoxAlert
            // 
            this.pictureBoxAlert.Dock = System.Windows.Forms.DockStyle.Left;
            this.pictureBoxAlert.Image = OutlookSyncback.Properties.Resources.Alert;
            this.pictureBoxAlert.Location = new System.Drawing.Point(0, 0);
            this.pictureBoxAlert.Name = "pictureBoxAlert";
            this.pictureBoxAlert.Padding = new System.Windows.Forms.Padding(6);
            this.pictureBoxAlert.Size = new System.Drawing.Size(46, 41);
            this.pictureBoxAlert.TabIndex = 0;
            this.pictureBoxAlert.TabStop = false;
            // 
            // buttonCancel
            // 
            this.buttonCancel.AlwaysDrawBorder = true;
            this.buttonCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonCancel.BackColor = System.Drawing.SystemColors.Info;
            this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.buttonCancel.Location = new System.Drawing.Point(395, 13);
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.Size = new System.Drawing.Size(80, 24);
            this.buttonCancel.Style = Crownwood.DotNetMagic.Common.VisualStyle.Office2007Blue;
            this.buttonCancel.TabIndex = 10;
            this.buttonCancel.Text = "Cancel";
            this.buttonCancel.TextEdge = Crownwood.DotNetMagic.Common.TextEdge.Right;
            this.buttonCancel.Click += new System.EventHandler(this.buttonCancel_Click);
            // 
            // buttonOk
            // 
            this.buttonOk.AlwaysDrawBorder = true;
            this.buttonOk.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonOk.BackColor = System.Drawing.SystemColors.Info;
            this.buttonOk.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.buttonOk.Location = new System.Drawing.Point(311, 13);
            this.buttonOk.Name = "buttonOk";
            this.buttonOk.Size = new System.Drawing.Size(80, 24);
            this.buttonOk.Style = Crownwood.DotNetMagic.Common.VisualStyle.Office2007Blue;
            this.buttonOk.TabIndex = 9;
            this.buttonOk.Text = "OK";
            this.buttonOk.TextEdge = Crownwood.DotNetMagic.Common.TextEdge.Right;
            this.buttonOk.Click += new System.EventHandler(this.buttonOk_Click);
            // 
            // UsbSelectionForm
            // 
            this.AcceptButton = this.buttonOk;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.SystemColors.ControlDark;
            this.CancelButton = this.buttonCancel;
            this.ClientSize = new System.Drawing.Size(502, 196);
            this.Controls.Add(this.panelUnderlying);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.Name = "UsbSelectionForm";
            this.Padding = new System.Windows.Forms.Padding(6);
            this.Text = "SyncWizard - Select USB to use";
            this.panelUnderlying.ResumeLayout(false);
            this.panelBottom.ResumeLayout(false);
            this.panelAlert.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxAlert)).EndInit();
            this.ResumeLayout(false);
        }

        private System.Windows.Forms.Panel panelUnderlying;
        private System.Windows.Forms.ListView listViewDrives;
        private System.Windows.Forms.Panel panelBottom;
        private Crownwood.DotNetMagic.Controls.ButtonWithStyle buttonOk;
        private Crownwood.DotNetMagic.Controls.ButtonWithStyle buttonCancel;
        private System.Windows.Forms.ColumnHeader columnDrive;
        private System.Windows.Forms.ColumnHeader columnBackupStatus;
        private System.Windows.Forms.ColumnHeader columnDriveModel;
        private System.Windows.Forms.ImageList imageListDrives;
        private System.Windows.Forms.Panel panelAlert;
        private System.Windows.Forms.PictureBox pictureBoxAlert;
        private System.Windows.Forms.Label labelAlert;
    }
}
