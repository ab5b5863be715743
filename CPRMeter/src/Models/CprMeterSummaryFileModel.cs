using Realms;

namespace CPRMeter.Models
{
    /// <summary>
    /// Stored copy of a session summary file of the meter, as IStorageManager names it; the app
    /// keeps none.
    /// </summary>
    public class CprMeterSummaryFileModel : RealmObject { }
}
