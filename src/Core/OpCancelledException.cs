using System;

namespace OutlookSyncback.Core
{
    /// <summary>
    /// This happen when operation is cancelled.
    /// </summary>
    public class OpCancelledException : Exception
    {
        /// <summary>
        /// Creates a new exception.
        /// </summary>
        public OpCancelledException()
        {
        }
    }
}
