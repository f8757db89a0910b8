using System;
using System.Windows.Forms;
using System.Drawing.Drawing2D;

namespace OutlookSyncback.Controls
{
    /// <summary>
    /// Specifies the direction that progress bar graphics are rotated.
    /// </summary>
    public enum RotationType
    {
        /// <summary>
        /// The numeric values give the sign of the rotation, so a value can multiply an angle
        /// directly.
        /// </summary>
        Clockwise = 1,
        CounterClockwise = -1
    }

    /// <summary>
    /// Specifies a set of flags that may be displayed on a progress bar.
    /// </summary>
    [Flags()]
    public enum TextDisplayModes
    {
        /// <summary>
        /// No progress information will be displayed.
        /// </summary>
        None = 0,

        /// <summary>
        /// Progress will be displayed as a percentage value.
        /// </summary>
        Percentage = 1,

        /// <summary>
        /// Progress will be displayed as a text value.
        /// </summary>
        Text = 2,

        /// <summary>
        /// Progress will be displayed as a percentage and text value.
        /// </summary>
        Both = 3
    }
}
