using Realms;

namespace CPRMeter.Models
{
    /// <summary>
    /// Stored copy of one record of the meter's session file, as CprSession and CprSessionTable
    /// name it; the app keeps none.
    /// </summary>
    public class CprMeterSessionFileRecordTable : RealmObject { }
}
