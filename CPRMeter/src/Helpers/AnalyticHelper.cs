/*
 * Translates the keys that pages and popups identify themselves by into the readable page names
 * sent with analytics events, through one fixed lookup table.
 */
using System.Collections.Generic;

namespace CPRMeter.Helpers
{
    /// <summary>
    /// Maps a page or popup key to the page name sent with analytics events.
    /// </summary>
    public static class AnalyticHelper
    {
        /// <summary>
        /// Keys match exactly, case included, because the dictionary uses the default string
        /// comparer. For example, "SimplePopup" gives "Simple Popup", but "simplepopup" is not
        /// found.
        /// </summary>
        private static readonly Dictionary<string, string> PageNames = new Dictionary<string, string>
        {
            { "SessionsPage", "Sessions" },
            { "SessionDetailsPage", "Session Details" },
            { "BatteryLowPopup", "Battery Low Popup" },
            { "BeCarefulPopup", "Be Careful Popup" },
            { "CollectDataPopup", "Collect Data Popup" },
            { "DeleteConfirmationPopup", "Delete Confirmation Popup" },
            { "DisconnectPopup", "Disconnect Popup" },
            { "FirmwareIssueConnectPopup", "Firmware Issue Connect Popup" },
            { "FirmwareUpdatePopup", "Firmware Update Popup" },
            { "PasswordPopup", "Password Popup" },
            { "PermissionsPopup", "Permissions Popup" },
            { "ReconnectPopup", "Reconnect Popup" },
            { "SessionDeleteConfirmationPopup", "Session Delete Confirmation Popup" },
            { "SimplePopup", "Simple Popup" },
            { "UpdateNewAppVersionPopup", "Update New App Version Popup" },
            { "SessionEditPopup", "Session Edit Popup" }
        };

        /// <summary>
        /// An unknown key is sent as it is.
        /// </summary>
        public static string GetStringByKey(string key)
        {
            // The null check comes first because TryGetValue throws on a null key, so a null key
            // comes back as null.
            return key != null && PageNames.TryGetValue(key, out var name) ? name : key;
        }
    }
}
