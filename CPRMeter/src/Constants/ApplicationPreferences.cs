namespace CPRMeter.Constants
{
    /// <summary>
    /// Keys shared by Preferences, MessagingCenter message names and navigation parameters; each
    /// value equals its name, so one key can serve all three.
    /// </summary>
    public static class ApplicationPreferences
    {
        public const string AppAnalyticSerialNumber = "AppAnalyticSerialNumber";
        public const string BatteryLevelPercent = "BatteryLevelPercent";
        public const string CPRmeterSerialNumber = "CPRmeterSerialNumber";
        public const string ConnectPage = "ConnectPage";
        public const string ConnectionFailedTitle = "ConnectionFailedTitle";
        public const string CurrentSessionId = "CurrentSessionId";
        public const string DeviceName = "DeviceName";
        public const string FirmwareVersion = "FirmwareVersion";
        public const string HasIncidentNumber = "HasIncidentNumber";
        public const string IsAnalyticsEnable = "IsAnalyticsEnable";
        public const string IsBluetoothOn = "IsBluetoothOn";
        public const string IsChineseConfiguration = "IsChineseConfiguration";
        public const string IsDataProtectionEnabled = "IsDataProtectionEnabled";
        public const string IsEditionSessionMode = "IsEditionSessionMode";
        public const string IsLocalSessionDeleted = "IsLocalSessionDeleted";
        public const string IsPermissionPopupShowed = "IsPermissionPopupShowed";
        public const string IsUserManuallyAllowBatteryPopup = "IsUserManuallyAllowBatteryPopup";
        public const string LaunchAppTime = "LaunchAppTime";
        public const string LocationChanged = "LocationChanged";
        public const string OpenHelpPageFromSessionDetails = "OpenHelpPageFromSessionDetails";
        public const string OpenHelpPageFromSessions = "OpenHelpPageFromSessions";
        public const string OpenSessionsPageFromHelp = "OpenSessionsPageFromHelp";
        public const string PageIndex = "PageIndex";
        public const string Reconnect = "Reconnect";
        public const string SessionNameAsDate = "SessionNameAsDate";
        public const string SessionsLoaded = "SessionsLoaded";
        public const string SoftwareRevision = "SoftwareRevision";

        /// <summary>
        /// Not a preference key: the help site opened by the help links.
        /// </summary>
        public const string HelpSiteUrl = "https://www.cprmeter-help.example/help";

        /// <summary>
        /// Not a preference key: the file name of the downloaded app update in the cache folder.
        /// </summary>
        public const string ExecutiveFileAsApk = "CPRMeter.apk";
    }
}
