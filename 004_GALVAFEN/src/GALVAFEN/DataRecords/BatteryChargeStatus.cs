using System;

namespace GALVAFEN.DataRecords
{
    /// <summary>
    /// Flags combine by OR: Low | Charging = 10. Unknown is 255, all bits set, so HasFlag returns
    /// true for every flag on it; test Unknown by equality.
    /// </summary>
    [Flags]
    public enum BatteryChargeStatus : byte
    {
        // Summary: Battery has a high level of charge.
        High = 1,
        //
        // Summary: Battery has a low level of charge.
        Low = 2,
        //
        // Summary: Battery has a critically low level of charge
        Critical = 4,
        //
        // Summary: Battery is charging.
        Charging = 8,
        //
        // Summary: No system battery is installed
        NoSystemBattery = 128,
        //
        // Summary: Unknown battery condition.
        Unknown = 255,
    }

}
