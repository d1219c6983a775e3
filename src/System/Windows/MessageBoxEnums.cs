/*
 * Defines message-box button flags and result codes, where OKCancel is OK|Cancel (3) and YesNo is
 * Yes|No (12).
 */
using System;

namespace System.Windows
{
    [Flags]
    public enum MessageBoxButton
    {
        OK = 1,
        Cancel = 2,
        OKCancel = 3,
        Yes = 4,
        No = 8,
        YesNo = 12
    }

    public enum MessageBoxResult
    {
        None = 0,
        OK = 1,
        Cancel = 2,
        /// <summary>
        /// Result codes are not flags, so Yes is 6 and No is 7, unlike the button values 4 and 8.
        /// </summary>
        Yes = 6,
        No = 7
    }
}
