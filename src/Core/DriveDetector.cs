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
