using System;

namespace Veldevik.Common.UI
{
    /// <summary>
    /// Options of an editor's scrolling.
    /// </summary>
    [Flags]
    public enum ScrollingOptions
    {
        None = 0,
        /// <summary>
        /// The system's scroll bars are used instead of the editor's own.
        /// </summary>
        SystemScrollbars = 0x1,
        /// <summary>
        /// Annotations are drawn on the editor's own vertical scroll bar.
        /// </summary>
        VerticalScrollBarAnnotations = 0x2,
    }
}
