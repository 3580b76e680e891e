/*
 * Numeric codes for UI buttons and web-home events; the later names are aliases that reuse the
 * values of earlier members.
 */
namespace DravoRix
{
    public enum ButtonTypes
    {
        connect = 1,
        /// <summary>
        /// Members without a value count up from the one before, so CalibrationPairing is 2 and
        /// Setting is 7.
        /// </summary>
        CalibrationPairing,
        OrderVALREVIODevice,
        UserGuide,
        VALREVIOToolkit,
        FAQ,
        Setting,
        /// <summary>
        /// The value 8 is skipped, so hangmode is 10 and the run ends with TurnArround at 20.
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
        /// Numbering restarts at 31, so NolohardwareInfo is 32.
        /// </summary>
        PCInfo = 31,
        NolohardwareInfo,

        /// <summary>
        /// Each alias equals an earlier member, so ToString on that value may return either name,
        /// and Enum.GetValues lists the value more than once.
        /// </summary>
        screensprojection = ScreenProjection,
        hadshowad = AdStatistics,
        usetool = VALREVIOToolkit,
        networktest = NetworkEnvironment,
        noloinfo = NolohardwareInfo,
        pcreport = PCInfo,
        user_manual = UserGuide,
        YunJiasu = Accelerate,
        SetupButton = Setting,
        HelpButton = FAQ,

        AppStartup = connect,
        InstallValrevioTool = VALREVIOToolkit,
        BrowseUserPCGalvafenSetFunction = usersetting,
        NotifyUninstall = uninstall,
        WebEnvironment = NetworkEnvironment,
        BrowseFirmwareUpgradeOfUserValrevioDevice = ValrevioUpdate,
        BrowseUserValrevioDeviceRunInfo = NolohardwareInfo,
        BrowseUserPCInfo = PCInfo,
        BrowseUserSendScreenHistory = ScreenProjection,

        /// <summary>
        /// The WebHome names reuse the same codes; for example, WebHomeClosePopup is 19, the same
        /// as Recenter.
        /// </summary>
        WebHomeButtonClick = UserGuide,
        WebHomeHelpClick = FAQ,
        WebHomeSettingClick = Setting,
        WebHomeShowPopup = AdStatistics,
        WebHomeGameClick = Accelerate,
        WebHomeInitData = CalibrationPairing,
        WebHomeStoreClick = OrderVALREVIODevice,
        WebHomeFeedbackClick = hangmode,
        WebHomeNewsClick = MoreInfo,
        WebHomeBannerClick = OnSale,
        WebHomeClosePopup = Recenter,
        WebHomeVideoClick = TurnArround,
    }

}
