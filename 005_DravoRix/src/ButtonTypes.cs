namespace DravoRix
{
    public enum ButtonTypes
    {
        connect = 1,
        CalibrationPairing,
        OrderVALREVIODevice,
        UserGuide,
        VALREVIOToolkit,
        FAQ,
        Setting,
        /// <summary>
        /// Values jump from Setting (7) to 9, so 8 is unused; later members count up from 9.
        /// </summary>
        uninstall = 9,
        hangmode,
        usersetting,
        MoreInfo,
        OnSale,
        ValrevioUpdate,
        AdStatistics,
        ScreenProjection,
        Accelerate,
        NetworkEnvironment,
        Recenter,
        TurnArround,

        /// <summary>
        /// Restarting at 31 leaves 21 to 30 unused after TurnArround (20).
        /// </summary>
        PCInfo = 31,
        NolohardwareInfo,
    }

}
