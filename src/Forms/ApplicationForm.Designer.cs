using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Crownwood.DotNetMagic.Common;
using Crownwood.DotNetMagic.Controls;
using OutlookSyncback.Controls;
using OutlookSyncback.Core;
using OutlookSyncback.Properties;

namespace OutlookSyncback.Forms
{
    public partial class ApplicationForm : Form
    {
        private IContainer components;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null)) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ApplicationForm));
            this.panelToolbar = new System.Windows.Forms.Panel();
            this.flowLayoutRightToolbar = new System.Windows.Forms.FlowLayoutPanel();
            this.flowLayoutLeftToolbar = new System.Windows.Forms.FlowLayoutPanel();
            this.panelTopArea = new System.Windows.Forms.Panel();
            this.panelErrorArea = new System.Windows.Forms.Panel();
            this.panelError = new System.Windows.Forms.Panel();
            this.labelError = new System.Windows.Forms.Label();
            this.panelErrorRight = new System.Windows.Forms.Panel();
            this.panelMainArea = new System.Windows.Forms.Panel();
            this.errorTimer = new System.Windows.Forms.Timer(this.components);
            this.notifyIconMenu = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.menuItemRestore = new System.Windows.Forms.ToolStripMenuItem();
            this.menuSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.menuItemExit = new System.Windows.Forms.ToolStripMenuItem();
            this.notifyIcon = new System.Windows.Forms.NotifyIcon(this.components);
            this.pictureBoxError = new System.Windows.Forms.PictureBox();
            this.buttonCloseError = new Crownwood.DotNetMagic.Controls.ButtonWithStyle();
            this.buttonAbout = new Crownwood.DotNetMagic.Controls.ButtonWithStyle();
            this.buttonSettings = new Crownwood.DotNetMagic.Controls.ButtonWithStyle();
            this.buttonOutlook = new Crownwood.DotNetMagic.Controls.ButtonWithStyle();
            this.panelToolbar.SuspendLayout();
            this.flowLayoutRightToolbar.SuspendLayout();
            this.flowLayoutLeftToolbar.SuspendLayout();
            this.panelTopArea.SuspendLayout();
            this.panelErrorArea.SuspendLayout();
            this.panelError.SuspendLayout();
            this.panelErrorRight.SuspendLayout();
            this.notifyIconMenu.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize) (this.pictureBoxError)).BeginInit();
            this.SuspendLayout();
            // 
            // panelToolbar
            // 
            this.panelToolbar.BackColor = System.Drawing.SystemColors.Info;
            this.panelToolbar.Controls.Add(this.flowLayoutRightToolbar);
            this.panelToolbar.Controls.Add(this.flowLayoutLeftToolbar);
            this.panelToolbar.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panelToolbar.Location = new System.Drawing.Point(6, 6);
            this.panelToolbar.Name = "panelToolbar";
            this.panelToolbar.Size = new System.Drawing.Size(933, 93);
            this.panelToolbar.TabIndex = 5;
            // 
            // flowLayoutRightToolbar
            // 
            this.flowLayoutRightToolbar.Controls.Add(this.buttonAbout);
            this.flowLayoutRightToolbar.Controls.Add(this.buttonSettings);
            this.flowLayoutRightToolbar.Dock = System.Windows.Forms.DockStyle.Right;
            this.flowLayoutRightToolbar.FlowDirection = System.Windows.Forms.FlowDirection.RightToLeft;
            this.flowLayoutRightToolbar.Location = new System.Drawing.Point(738, 0);
            this.flowLayoutRightToolbar.Name = "flowLayoutRightToolbar";
            this.flowLayoutRightToolbar.Size = new System.Drawing.Size(195, 93);
            this.flowLayoutRightToolbar.TabIndex = 6;
            // 
            // flowLayoutLeftToolbar
            // 
            this.flowLayoutLeftToolbar.BackColor = System.Drawing.SystemColors.Info;
            this.flowLayoutLeftToolbar.Controls.Add(this.buttonOutlook);
            this.flowLayoutLeftToolbar.Dock = System.Windows.Forms.DockStyle.Left;
            this.flowLayoutLeftToolbar.Location = new System.Drawing.Point(0, 0);
            this.flowLayoutLeftToolbar.Name = "flowLayoutLeftToolbar";
            this.flowLayoutLeftToolbar.Size = new System.Drawing.Size(364, 93);
            this.flowLayoutLeftToolbar.TabIndex = 6;
            // 
            // panelTopArea
            // 
            this.panelTopArea.BackColor = System.Drawing.SystemColors.ControlDark;
            this.panelTopArea.Controls.Add(this.panelToolbar);
            this.panelTopArea.Dock = System.Windows.Forms.DockStyle.Top;
            this.panelTopArea.Location = new System.Drawing.Point(0, 0);
            this.panelTopArea.Name = "panelTopArea";
            this.panelTopArea.Padding = new System.Windows.Forms.Padding(6);
            this.panelTopArea.Size = new System.Drawing.Size(945, 105);
            this.panelTopArea.TabIndex = 6;
            // 
            // panelErrorArea
            // 
            this.panelErrorArea.BackColor = System.Drawing.SystemColors.ControlDark;
            this.panelErrorArea.Controls.Add(this.panelError);
            this.panelErrorArea.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.panelErrorArea.Location = new System.Drawing.Point(0, 493);
            this.panelErrorArea.Name = "panelErrorArea";
            this.panelErrorArea.Padding = new System.Windows.Forms.Padding(6);
            this.panelErrorArea.Size = new System.Drawing.Size(945, 90);
            this.panelErrorArea.TabIndex = 8;
            this.panelErrorArea.Visible = false;
            // 
            // panelError
            // 
            this.panelError.BackColor = System.Drawing.Color.MistyRose;
            this.panelError.Controls.Add(this.labelError);
            this.panelError.Controls.Add(this.pictureBoxError);
            this.panelError.Controls.Add(this.panelErrorRight);
            this.panelError.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panelError.Location = new System.Drawing.Point(6, 6);
            this.panelError.Name = "panelError";
            this.panelError.Size = new System.Drawing.Size(933, 78);
            this.panelError.TabIndex = 0;
            // 
            // labelError
            // 
            this.labelError.BackColor = System.Drawing.Color.MistyRose;
            this.labelError.Dock = System.Windows.Forms.DockStyle.Fill;
            this.labelError.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte) (204)));
            this.labelError.ForeColor = System.Drawing.Color.Maroon;
            this.labelError.Location = new System.Drawing.Point(76, 0);
            this.labelError.Name = "labelError";
            this.labelError.Padding = new System.Windows.Forms.Padding(16, 4, 16, 4);
            this.labelError.Size = new System.Drawing.Size(828, 78);
            this.labelError.TabIndex = 11;
            this.labelError.Text = "<...error text...>";
            this.labelError.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // panelErrorRight
            // 
            this.panelErrorRight.Controls.Add(this.buttonCloseError);
            this.panelErrorRight.Dock = System.Windows.Forms.DockStyle.Right;
            this.panelErrorRight.Location = new System.Drawing.Point(904, 0);
            this.panelErrorRight.Name = "panelErrorRight";
            this.panelErrorRight.Size = new System.Drawing.Size(29, 78);
            this.panelErrorRight.TabIndex = 9;
            // 
            // panelMainArea
            // 
            this.panelMainArea.BackColor = System.Drawing.SystemColors.ControlDark;
            this.panelMainArea.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panelMainArea.Location = new System.Drawing.Point(0, 105);
            this.panelMainArea.Name = "panelMainArea";
            this.panelMainArea.Padding = new System.Windows.Forms.Padding(6);
            this.panelMainArea.Size = new System.Drawing.Size(945, 388);
            this.panelMainArea.TabIndex = 9;
            // 
            // errorTimer
            // 
            this.errorTimer.Interval = 220;
            this.errorTimer.Tick += new System.EventHandler(this.errorTimer_Tick);
            // 
            // notifyIconMenu
            // 
            this.notifyIconMenu.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.menuItemRestore,
            this.menuSeparator1,
            this.menuItemExit});
            this.notifyIconMenu.Name = "notifyIconMenu";
            this.notifyIconMenu.Size = new System.Drawing.Size(101, 54);
            this.notifyIconMenu.ItemClicked += new System.Windows.Forms.ToolStripItemClickedEventHandler(this.notifyIconMenu_ItemClicked);
            // 
            // menuItemRestore
            // 
            this.menuItemRestore.Name = "menuItemRestore";
            this.menuItemRestore.Size = new System.Drawing.Size(100, 22);
            this.menuItemRestore.Text = "Show";
            // 
            // menuSeparator1
            // 
            this.menuSeparator1.Name = "menuSeparator1";
            this.menuSeparator1.Size = new System.Drawing.Size(97, 6);
            // 
            // menuItemExit
            // 
            this.menuItemExit.Name = "menuItemExit";
            this.menuItemExit.Size = new System.Drawing.Size(100, 22);
            this.menuItemExit.Text = "Exit";
            // 
            // notifyIcon
            // 
            this.notifyIcon.ContextMenuStrip = this.notifyIconMenu;
            this.notifyIcon.Icon = ((System.Drawing.Icon) (resources.GetObject("notifyIcon.Icon")));
            this.notifyIcon.Visible = true;
            this.notifyIcon.DoubleClick += new System.EventHandler(this.notifyIcon_DoubleClick);
            // 
            // pictureBoxError
            // 
            this.pictureBoxError.Dock = System.Windows.Forms.DockStyle.Left;
            this.pictureBoxError.Image = global::OutlookSyncback.Properties.Resources.Error;
            this.pictureBoxError.InitialImage = global::OutlookSyncback.Properties.Resources.Error;
            this.pictureBoxError.Location = new System.Drawing.Point(0, 0);
            this.pictureBoxError.Name = "pictureBoxError";
            this.pictureBoxError.Padding = new System.Windows.Forms.Padding(6);
            this.pictureBoxError.Size = new System.Drawing.Size(76, 78);
            this.pictureBoxError.TabIndex = 10;
            this.pictureBoxError.TabStop = false;
            // 
            // buttonCloseError
            // 
            this.buttonCloseError.Anchor = ((System.Windows.Forms.AnchorStyles) ((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonCloseError.BackColor = System.Drawing.SystemColors.Info;
            this.buttonCloseError.ButtonStyle = Crownwood.DotNetMagic.Common.ButtonStyle.ToolBarButton;
            this.buttonCloseError.Image = ((System.Drawing.Image) (resources.GetObject("buttonCloseError.Image")));
            this.buttonCloseError.Location = new System.Drawing.Point(9, 3);
            this.buttonCloseError.Name = "buttonCloseError";
            this.buttonCloseError.Size = new System.Drawing.Size(14, 14);
            this.buttonCloseError.Style = Crownwood.DotNetMagic.Common.VisualStyle.IDE2005;
            this.buttonCloseError.TabIndex = 7;
            this.buttonCloseError.TextEdge = Crownwood.DotNetMagic.Common.TextEdge.Bottom;
            this.buttonCloseError.Click += new System.EventHandler(this.buttonCloseError_Click);
            // 
            // buttonAbout
            // 
            this.buttonAbout.BackColor = System.Drawing.SystemColors.Info;
            this.buttonAbout.ButtonStyle = Crownwood.DotNetMagic.Common.ButtonStyle.ToolBarButton;
            this.buttonAbout.Image = global::OutlookSyncback.Properties.Resources.About;
            this.buttonAbout.Location = new System.Drawing.Point(103, 3);
            this.buttonAbout.Name = "buttonAbout";
            this.buttonAbout.Size = new System.Drawing.Size(89, 87);
            this.buttonAbout.Style = Crownwood.DotNetMagic.Common.VisualStyle.IDE2005;
            this.buttonAbout.TabIndex = 7;
            this.buttonAbout.Text = "About";
            this.buttonAbout.TextEdge = Crownwood.DotNetMagic.Common.TextEdge.Bottom;
            this.buttonAbout.Click += new System.EventHandler(this.toolbarButton_Click);
            // 
            // buttonSettings
            // 
            this.buttonSettings.BackColor = System.Drawing.SystemColors.Info;
            this.buttonSettings.ButtonStyle = Crownwood.DotNetMagic.Common.ButtonStyle.ToolBarButton;
            this.buttonSettings.Image = global::OutlookSyncback.Properties.Resources.Config;
            this.buttonSettings.Location = new System.Drawing.Point(8, 3);
            this.buttonSettings.Name = "buttonSettings";
            this.buttonSettings.Size = new System.Drawing.Size(89, 87);
            this.buttonSettings.Style = Crownwood.DotNetMagic.Common.VisualStyle.IDE2005;
            this.buttonSettings.TabIndex = 9;
            this.buttonSettings.Text = "Settings";
            this.buttonSettings.TextEdge = Crownwood.DotNetMagic.Common.TextEdge.Bottom;
            this.buttonSettings.Click += new System.EventHandler(this.toolbarButton_Click);
            // 
            // buttonOutlook
            // 
            this.buttonOutlook.BackColor = System.Drawing.SystemColors.Info;
            this.buttonOutlook.ButtonStyle = Crownwood.DotNetMagic.Common.ButtonStyle.ToolBarButton;
            this.buttonOutlook.Image = global::OutlookSyncback.Properties.Resources.Outlook;
            this.buttonOutlook.Location = new System.Drawing.Point(3, 3);
            this.buttonOutlook.Name = "buttonOutlook";
            this.buttonOutlook.Size = new System.Drawing.Size(102, 87);
            this.buttonOutlook.Style = Crownwood.DotNetMagic.Common.VisualStyle.IDE2005;
            this.buttonOutlook.TabIndex = 8;
            this.buttonOutlook.Text = "Microsoft Outlook";
            this.buttonOutlook.TextEdge = Crownwood.DotNetMagic.Common.TextEdge.Bottom;
            this.buttonOutlook.Click += new System.EventHandler(this.toolbarButton_Click);
            // 
            // ApplicationForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(945, 583);
            this.Controls.Add(this.panelMainArea);
            this.Controls.Add(this.panelErrorArea);
            this.Controls.Add(this.panelTopArea);
            this.Icon = ((System.Drawing.Icon) (resources.GetObject("$this.Icon")));
            this.MinimumSize = new System.Drawing.Size(700, 500);
            this.Name = "ApplicationForm";
            this.Text = "<...dynamic text...>";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.ApplicationForm_FormClosing);
            this.Resize += new System.EventHandler(this.ApplicationForm_Resize);
            this.panelToolbar.ResumeLayout(false);
            this.flowLayoutRightToolbar.ResumeLayout(false);
            this.flowLayoutLeftToolbar.ResumeLayout(false);
            this.panelTopArea.ResumeLayout(false);
            this.panelErrorArea.ResumeLayout(false);
            this.panelError.ResumeLayout(false);
            this.panelErrorRight.ResumeLayout(false);
            this.notifyIconMenu.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize) (this.pictureBoxError)).EndInit();
            this.ResumeLayout(false);
        }

        #endregion

        private Panel panelToolbar;
        private ButtonWithStyle buttonOutlook;
        private FlowLayoutPanel flowLayoutLeftToolbar;
        private FlowLayoutPanel flowLayoutRightToolbar;
        private ButtonWithStyle buttonAbout;
        private ButtonWithStyle buttonSettings;
        private Panel panelTopArea;
        private Panel panelErrorArea;
        private Panel panelMainArea;
        private Panel panelError;
        private ButtonWithStyle buttonCloseError;
        private Panel panelErrorRight;
        private PictureBox pictureBoxError;
        private Label labelError;
        private Timer errorTimer;
        private ContextMenuStrip notifyIconMenu;
        private ToolStripMenuItem menuItemRestore;
        private ToolStripSeparator menuSeparator1;
        private ToolStripMenuItem menuItemExit;
        private NotifyIcon notifyIcon;

        private List<ButtonWithStyle> _toolbarButtons;
        private AboutControl _aboutControl;
        private ConfigurationControl _configurationControl;
        private OutlookControl _outlookControl;
        private bool _isExiting;
        private bool _infoShowing;
    }
}
