using System.Windows.Forms;
using Microsoft.Win32.SafeHandles;

namespace OutlookSyncback.Core
{
    /// <summary>
    /// Signature for handlers of drive detector events; the arguments carry the details of the
    /// detected drive change.
    /// </summary>
    public delegate void DriveDetectorEventHandler(object sender, DriveDetectorEventArgs e);
}

namespace OutlookSyncback.Core
{
    /// <summary>
    /// The drive that arrived or was removed, such as "E:\".
    /// </summary>
    public class DriveDetectorEventArgs : System.EventArgs
    {
        public string Drive;
    }

    /// <summary>
    /// Raises DeviceArrived and DeviceRemoved for the volumes in the WM_DEVICECHANGE messages that
    /// the form it serves passes to WndProc.
    /// </summary>
    public class DriveDetector
    {
        private const int WM_DEVICECHANGE = 0x0219;
        private const int DBT_DEVICEARRIVAL = 0x8000;
        private const int DBT_DEVICEREMOVECOMPLETE = 0x8004;
        private const int DBT_DEVTYP_VOLUME = 0x00000002;

        public event DriveDetectorEventHandler DeviceArrived;
        public event DriveDetectorEventHandler DeviceRemoved;

        public DriveDetector(Control control)
        {
        }

        public void WndProc(ref Message m)
        {
            int change = m.WParam.ToInt32();
            if (m.Msg != WM_DEVICECHANGE || (change != DBT_DEVICEARRIVAL && change != DBT_DEVICEREMOVECOMPLETE))
                return;

            // DEV_BROADCAST_VOLUME: size, device type, reserved, then the unit mask.
            if (System.Runtime.InteropServices.Marshal.ReadInt32(m.LParam, 4) != DBT_DEVTYP_VOLUME)
                return;
            int unitMask = System.Runtime.InteropServices.Marshal.ReadInt32(m.LParam, 12);
            int letter = 0;
            while (letter < 26 && (unitMask & (1 << letter)) == 0)
                letter++;

            var e = new DriveDetectorEventArgs { Drive = (char)('A' + letter) + ":\\" };
            DriveDetectorEventHandler handler = change == DBT_DEVICEARRIVAL ? DeviceArrived : DeviceRemoved;
            if (handler != null)
                handler(this, e);
        }
    }
}
