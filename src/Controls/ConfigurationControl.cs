/*
 * Shows an autostart setting and an encryption setting, each with one button that flips it through
 * SyncbackApplication. After any click, UpdateControl rereads both settings and relabels the
 * buttons. When the Portable setting is on, the autostart group is disabled.
 */
using System;
using System.Windows.Forms;

using OutlookSyncback.Forms;

using OutlookSyncback.Core;

namespace OutlookSyncback.Controls
{
	public partial class ConfigurationControl : UserControl
	{
		public event SyncbackInfoEventHandler InfoOccured;

		public ConfigurationControl()
		{
			InitializeComponent();
			UpdateControl();

			if (Properties.Settings.Default.Portable)
			{
				groupBoxAutostart.Enabled = false;
			}
		}

		void UpdateControl()
		{
			// Each label names the action a click will take, which is the opposite of the current
			// state.
			buttonAutostart.Text = SyncbackApplication.AutoStart() ? "Disable Autostart" : "Enable Autostart";
			buttonEncryption.Text = SyncbackApplication.Encrypt() ? "Disable Encryption" : "Enable Encryption";
		}

		void ButtonClick(object sender, EventArgs e)
		{
			if (sender == buttonAutostart)
			{
				SyncbackApplication.ToggleAutostart();
			}
			if (sender == buttonEncryption)
			{
				SyncbackApplication.ToggleEncryption();
				InfoOccured(this, "This change only effects newly created backups, old backups will not be changes.");
			}
			
			UpdateControl();
		}
	}
}
