/*
 * Defines share categories as integer flags, with Special set to only the sign bit.
 */
using System;

namespace CMDB.Controls
{
    [Flags]
    public enum ShareType : int
    {
        Disk = 0,
        Printer = 1,
        Device = 2,
        IPC = 3,
        Special = int.MinValue
    }
}
