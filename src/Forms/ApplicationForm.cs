/*
 * Drives the main window. Toolbar buttons swap one page control into the main area. A bottom pane
 * shows error or info messages with a brief colour highlight, and a tray icon hides and restores
 * the window. Pages raise ErrorOccured and InfoOccured events that end in that pane. Outlook
 * errors first unload the stores and quit Outlook through the shared manager. Minimizing hides the
 * window to the tray, and the tray Exit item ends the application.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Crownwood.DotNetMagic.Controls;
using OutlookSyncback.Controls;
using OutlookSyncback.Core;
using OutlookSyncback.Properties;
using Application=System.Windows.Forms.Application;
using Control=System.Windows.Forms.Control;

namespace OutlookSyncback.Forms
{
    public partial class ApplicationForm : Form
    {
        public ApplicationForm()
        {
            _isExiting = false;

            // Order matters: the designer controls must exist before the button list is built. The
            // list and the page controls must both exist before the first selection clicks the
            // Outlook button.
            InitializeComponent();
            InitializeWindowTitle();
            InitializeToolbar();
            InitializeInternalControls();
            PerformInitialSelection();
        }

        private void InitializeWindowTitle()
        {
            // The Portable setting, false by default, changes only the title text, which the tray
            // tooltip then copies.
            Text = Settings.Default.Portable 
                ? $@"{Application.ProductName} Portable by {Application.CompanyName}" 
                : $@"{Application.ProductName} by {Application.CompanyName}";
            notifyIcon.Text = Text;
        }

        private void InitializeInternalControls()
        {
            _aboutControl = new AboutControl();
            _configurationControl = new ConfigurationControl();
            _outlookControl = new OutlookControl();

            _outlookControl.ErrorOccured += OutlookErrorOccured;
            _outlookControl.InfoOccured += InfoOccured;

            _configurationControl.InfoOccured += InfoOccured;
        }

        private void InitializeToolbar()
        {
            // The final order is Outlook, Settings, About, because the Outlook button is inserted
            // at the front afterwards.
            _toolbarButtons = new List<ButtonWithStyle>
            {
                buttonSettings, 
                buttonAbout
            };

            // Normal Controls
            _toolbarButtons.Insert(0, buttonOutlook);
        }

        private void PerformInitialSelection()
        {
            toolbarButton_Click(buttonOutlook, null);
        }

        private void toolbarButton_Click(object sender, EventArgs e)
        {
            // This also guards the direct call from PerformInitialSelection, which passes a null
            // EventArgs that is never read.
            if (!(sender is Crownwood.DotNetMagic.Controls.ButtonWithStyle))
                return;

            var pushedButton = sender as Crownwood.DotNetMagic.Controls.ButtonWithStyle;

            // Clearing every listed button first leaves only the clicked button pushed.
            foreach (var toolbarButton in _toolbarButtons)
                toolbarButton.Pushed = false;

            pushedButton.Pushed = true;

            Control page = GetControlForButton(pushedButton);
            // The page is replaced only when it is not already shown, so a repeated click does not
            // clear and re-add the same control. A button with no page gets null and leaves the
            // page unchanged, while still showing as pushed.
            if (page != null && !panelMainArea.Contains(page))
            {
                panelMainArea.Controls.Clear();
                page.Dock = DockStyle.Fill;
                panelMainArea.Controls.Add(page);
            }
        }
 
        private Control GetControlForButton(Crownwood.DotNetMagic.Controls.ButtonWithStyle button)
        {
            if (button == buttonOutlook)
            {
                return _outlookControl;
            }

            if (button == buttonAbout)
            {
                return _aboutControl;
            }

            if (button == buttonSettings)
            {
                return _configurationControl;
            }

            return null;
        }

        private void buttonCloseError_Click(object sender, EventArgs e)
        {
            HideErrorPane();
        }

        private void InfoOccured(object sender, string message)
        {
            ShowInfoPane(message);
        }

        private void GenericErrorOccured(object sender, Exception e)
        {
            ShowErrorPane(e);
        }

        private void OutlookErrorOccured(object sender, Exception e)
        {
            // The stores are unloaded before Outlook quits, and then the error goes to the shared
            // pane.
            SyncbackApplication.OutlookManager.UnloadStores();
            SyncbackApplication.OutlookManager.QuitApplication();
            GenericErrorOccured(sender, e);
        }

        private void HideErrorPane()
        {
            panelErrorArea.Visible = false;
        }

        private void ShowErrorPane(Exception x)
        {
            // Events may arrive on another thread, so the call is re-sent to the UI thread through
            // Invoke before any control is touched. The string overload below is reached only from
            // here.
            if (InvokeRequired)
            {
                Invoke(new MethodInvoker(() => ShowErrorPane(x)));
                return;
            }

            ShowErrorPane(x.Message);
        }

        private void ShowInfoPane(string s)
        {
            if (InvokeRequired)
            {
                Invoke(new MethodInvoker(() => ShowInfoPane(s)));
                return;
            }

            // An empty message hides the pane only while it shows info, so clearing info never
            // hides a pending error.
            if ("" == s)
            {
                if (_infoShowing)
                {
                    HideErrorPane();
                }
                return;
            }

            _infoShowing = true;
            panelErrorArea.Visible = true;
            labelError.Text = s;
            // These lines set the highlight colour. errorTimer, set to 220 ms in the designer,
            // restores MistyRose on its first tick.
            labelError.BackColor = System.Drawing.Color.LightCoral;
            panelErrorRight.BackColor = System.Drawing.Color.LightCoral;
            pictureBoxError.BackColor = System.Drawing.Color.LightCoral;
            pictureBoxError.Image = Resources.tips;
            errorTimer.Start();
        }

        private void ShowErrorPane(string s)
        {
            _infoShowing = false;
            panelErrorArea.Visible = true;
            labelError.Text = s;
            labelError.BackColor = System.Drawing.Color.LightCoral;
            panelErrorRight.BackColor = System.Drawing.Color.LightCoral;
            pictureBoxError.BackColor = System.Drawing.Color.LightCoral;
            pictureBoxError.Image = Resources.Error;
            errorTimer.Start();
        }

        private void errorTimer_Tick(object sender, EventArgs e)
        {
            // Stopping on the first tick makes the timer a one-shot that ends the highlight.
            labelError.BackColor = System.Drawing.Color.MistyRose;
            panelErrorRight.BackColor = System.Drawing.Color.MistyRose;
            pictureBoxError.BackColor = System.Drawing.Color.MistyRose;
            errorTimer.Stop();
        }

        private void notifyIconMenu_ItemClicked(object sender, ToolStripItemClickedEventArgs e)
        {
            if (e.ClickedItem == menuItemRestore)
            {
                ShowWindow();
            }
            
            if (e.ClickedItem == menuItemExit)
            {

                // The icon is hidden before exiting so it is removed from the tray, and _isExiting
                // marks the exit as deliberate.
                notifyIcon.Visible = false;
                _isExiting = true;
                Application.Exit();
            }
        }

        private void notifyIcon_DoubleClick(object sender, EventArgs e)
        {
            ShowWindow();
        }

        private void ShowWindow()
        {
            Show();
            BringToFront();
            // Normal state is set after Show, so a window that was hidden while minimized comes
            // back restored.
            WindowState = FormWindowState.Normal;
        }

        private void ApplicationForm_Resize(object sender, EventArgs e)
        {
            // Minimizing hides the form entirely, which leaves the tray icon as the way back.
            if (FormWindowState.Minimized == WindowState)
            {
                Hide();
            }
        }

        private void ApplicationForm_FormClosing(object sender, FormClosingEventArgs e)
        { 
        }

    }
}
