/*
 * Delegate signatures for reporting errors as an Exception and messages as strings.
 */
using System;

namespace OutlookSyncback.Forms
{
    public delegate void SyncbackErrorEventHandler(object sender, Exception e);

    public delegate void SyncbackInfoEventHandler(object sender, string m);
}
