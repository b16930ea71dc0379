using System;

namespace Veldevik.Common.License
{
    /// <summary>
    /// License kind.
    /// </summary>
    [Flags]
    public enum LicenseKind
    {
        /// <summary>
        /// No license.
        /// </summary>
        None = 0,

        /// <summary>
        /// Code editor WinForms.
        /// </summary>
        CodeEditor_WinForms = 0x1,

        /// <summary>
        /// Code editor Wpf.
        /// </summary>
        CodeEditor_Wpf = 0x2,

        /// <summary>
        /// Code editor.
        /// </summary>
        CodeEditor = 0x4,

        /// <summary>
        /// Scripter WinForms.
        /// </summary>
        Scripter_WinForms = 0x10,

        /// <summary>
        /// Scripter Wpf.
        /// </summary>
        Scripter_Wpf = 0x20,

        /// <summary>
        /// Scripter.
        /// </summary>
        Scripter = 0x40,

        /// <summary>
        /// Designer WinForms.
        /// </summary>
        Designer_WinForms = 0x100,

        /// <summary>
        /// Designer Wpf.
        /// </summary>
        Designer_Wpf = 0x200,

        /// <summary>
        /// Designer.
        /// </summary>
        Designer = 0x400,

        /// <summary>
        /// Studio WinForms.
        /// </summary>
        Studio_WinForms = 0x1000,

        /// <summary>
        /// Studio Wpf.
        /// </summary>
        Studio_Wpf = 0x2000,

        /// <summary>
        /// Studio.
        /// </summary>
        Studio = 0x4000,
    }
}
